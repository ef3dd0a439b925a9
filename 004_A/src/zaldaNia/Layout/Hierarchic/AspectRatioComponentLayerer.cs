using System;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// Lays out each connected component on its own with the single-component layerer, then merges
	/// their layers so the overall drawing approaches DesiredAspectRatio. With grouping enabled the
	/// merge happens per group, so a component only shares ranks with components in the same group.
	/// </summary>
	public class AspectRatioComponentLayerer : ILayerer
	{
		private const int DEFAULT_X_SPACING = 30;
		private const int DEFAULT_Y_SPACING = 30;
		private static readonly Insets DEFAULT_BORDER = new Insets(0, 0, 0, 0);

		/// <summary>
		/// The value stored under this key is read as the group hierarchy; grouping counts as
		/// enabled only when it is present and reports grouping enabled.
		/// </summary>
		internal static readonly GraphDpKey<GroupHierarchy> GroupingSupportDpKey = new GraphDpKey<GroupHierarchy>(typeof(AspectRatioComponentLayerer), "GroupingSupportDpKey");

		private LayoutGraph graph;
		private ILayerer singleComponentLayerer;
		private double desiredAspectRatio = 1.0;
		private bool considerNodeSize = true;

		public AspectRatioComponentLayerer(ILayerer singleComponentLayerer)
		{
			SingleComponentLayerer = singleComponentLayerer;
		}

		/// <summary> Sets the layerer used for layering single components.
		/// </summary>
		/// <param name="value">the new layerer instance.
		/// </param>
		/// <seealso cref="SingleComponentLayerer">
		/// </seealso>
		public virtual ILayerer SingleComponentLayerer
		{
			get
			{
				return singleComponentLayerer;
			}
		
			set
			{
				// A null layerer is rejected here, so AssignLayers can call it without a check.
				if (value == null)
				{
					throw new System.ArgumentException();
				}
				this.singleComponentLayerer = value;
			}
		}
		
		/// <summary> Sets whether or not the size of the nodes should be considered in the layout.
		/// If disabled, every node is treated as having unit size.
		/// </summary>
		/// <param name="value">whether or not to consider node sizes
		/// </param>
		public virtual bool ConsiderNodeSize
		{
			get
			{
				return considerNodeSize;
			}
		
			set
			{
				this.considerNodeSize = value;
			}
		}
		
		/// <summary> Sets the desired aspect ratio for the layout, i.e., desirable box width over desired height. 
		/// The components of the graph are arranged so that the overall layout comes close to a box
		/// with the specified aspect ratio. The default is 1.0.
		/// </summary>
		/// <param name="value">the desired aspect ratio, with &gt; 1.0 being wider than taller and &lt; 1.0 being taller than wide.
		/// </param>
		public virtual double DesiredAspectRatio
		{
			get
			{
				return desiredAspectRatio;
			}
		
			set
			{
				// Zero passes this check; IsBetterAspectRatio then divides by it, giving
				// infinities.
				if (value < 0)
				{
					throw new System.ArgumentException("Negative aspect ration: " + value);
				}
				this.desiredAspectRatio = value;
			}
		}
		
		/// <summary> Determines whether or not grouping is enabled for the graph, by looking at the
		/// grouping data registered with the graph.
		/// </summary>
		/// <param name="graph">the graph from which to determine these settings
		/// </param>
		/// <returns> whether or not grouping is enabled
		/// </returns>
		private bool IsGroupingEnabled(LayoutGraph graph)
		{
			IDataProvider dp = graph.GetDataProvider(GroupingSupportDpKey);
			if (dp == null)
			{
				return false;
			}
			GroupHierarchy groupHierarchy = (GroupHierarchy) dp.Get(graph);
			return (groupHierarchy != null) && groupHierarchy.IsGroupingEnabled();
		}

		/// <inheritdoc/>
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			this.graph = graph;
			// Despite the name, this flag means grouping is enabled. It then decides whether
			// packing goes into a scratch layering that is later regrouped.
			bool isTree = IsGroupingEnabled(graph);
			ILayerer singleComponentLayerer = SingleComponentLayerer;
			INodeMap componentIDMap = graph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(graph, componentIDMap);

			// A connected graph needs no packing and goes straight to the single-component
			// layerer.
			if (componentCount == 1)
			{
				singleComponentLayerer.AssignLayers(graph, layers, layoutDataProvider);
			}
			else
			{
				// assign the single layers
				LayeredComponent[] compInfos = new LayeredComponent[componentCount];

				var cursor = graph.GetNodeCursor();
				while(cursor.Ok)
				{
					Node node = cursor.Node;
					int compID = componentIDMap.GetInt(node);
					// Component IDs run from 0 to componentCount - 1, so each slot is created by
					// the first node met and later nodes are appended.
					if (compInfos[compID] == null)
					{
						compInfos[compID] = new LayeredComponent(this, node, compID);
					}
					else
					{
						compInfos[compID].AddNode(node);
					}
					cursor.Next();
				}

				// Each component is layered with every other component hidden, so the
				// single-component layerer sees only that subgraph. UnhideAll must run before
				// packing, which reads the whole graph.
				GraphPartitionManager manager = new GraphPartitionManager(graph, componentIDMap);
				for (int id = 0; id < componentCount; id++)
				{
					LayeredComponent ci = compInfos[id];

					// display the component
					manager.DisplayPartition(ci.GetIndex());
					ci.SetLayers(layers.CreateInstance());
					// layer it appropriately
					singleComponentLayerer.AssignLayers(graph, ci.GetLayers(), layoutDataProvider);
				}

				manager.UnhideAll();

				// now the aspect ratio part
				global::ArrayUtilities.SortArrayWithComparer(compInfos, new ComponentAspectComparer(this));

				ComponentPacker assigner = new ComponentPacker(this);
				// With grouping, packing only serves to give each node a rank inside its
				// component. The real layers are rebuilt below from the group-aware arrangement.
				ILayers finalLayers = isTree ? layers.CreateInstance() : layers;
				for (int id = 0; id < componentCount; id++)
				{
					LayeredComponent ci = compInfos[id];
					assigner.Pack(ci, finalLayers);
				}

				if (isTree)
				{
					// Starts as the node's rank in the packed layering; the GroupLayout passes
					// overwrite it with group-relative ranks.
					INodeMap component2RankMap = Maps.CreateHashedNodeMap();
					for (int rank = 0; rank < finalLayers.Size(); rank++)
					{
						INodeCursor rankNodes = finalLayers.GetLayer(rank).List.Nodes();
						while (rankNodes.Ok)
						{
							component2RankMap.SetInt(rankNodes.Node, rank);
							rankNodes.Next();
						}
					}

					NodeList ranking = new NodeList(graph.GetNodeCursor());

					GroupHierarchy gS_sort = (GroupHierarchy)graph.GetDataProvider(GroupingSupportDpKey).Get(graph);
					// Group nodes have to be visible while GroupingSupport is built and the
					// hierarchy is walked. They are hidden again at the end, after the layers are
					// filled.
					gS_sort.UnhideGroupNodes();

					GroupingSupport groupingSupport = new GroupingSupport(graph);
					NodeList innerTreeNodes = GetInnerTreeNodes(groupingSupport);

					INodeMap innerTreeNode2Info = Maps.CreateHashedNodeMap();
					INodeCursor innerTreeNodesCursor = innerTreeNodes.Nodes();
					while (innerTreeNodesCursor.Ok)
					{
						Node innerTreeNode = innerTreeNodesCursor.Node;
						innerTreeNode2Info.Set(innerTreeNode, new GroupLayout(this, innerTreeNode, groupingSupport));
						innerTreeNodesCursor.Next();
					}

					GroupLayout rootInfo = new GroupLayout(this, groupingSupport.Root, groupingSupport);

					// Inner group nodes are arranged children-first, because GetInnerTreeNodes
					// reverses the descendant order. Each Arrange reads the min/max depth and
					// sizes of child groups that are already arranged, and the root comes last.
					AddCompInfo(compInfos, groupingSupport, rootInfo, innerTreeNode2Info);
					innerTreeNodesCursor = innerTreeNodes.Nodes();
					while (innerTreeNodesCursor.Ok)
					{
						Node treeNode = innerTreeNodesCursor.Node;
						((GroupLayout) innerTreeNode2Info.Get(treeNode)).Arrange(component2RankMap, innerTreeNode2Info);
						innerTreeNodesCursor.Next();
					}
					rootInfo.Arrange(component2RankMap, innerTreeNode2Info);
					ranking.Sort(new LayerIndexComparer(component2RankMap));

					// Compacts the sorted ranks into consecutive indices with no gaps. For
					// example, ranks 0, 0, 3, 7 become 0, 0, 1, 2.
					int currRank = 0;
					int prevComponentRank = component2RankMap.GetInt(ranking.FirstNode());
					INodeCursor rankingCursor = ranking.Nodes();
					while (rankingCursor.Ok)
					{
						Node node = rankingCursor.Node;
						int nodeComponentRank = component2RankMap.GetInt(node);
						if (nodeComponentRank != prevComponentRank)
						{
							currRank++;
							prevComponentRank = nodeComponentRank;
						}
						component2RankMap.SetInt(node, currRank);
						rankingCursor.Next();
					}

					for (int i = 0; i <= currRank; i++)
					{
						// A compacted rank beyond the packed layering takes layer type 0.
						layers.Insert(i < finalLayers.Size() ? finalLayers.GetLayer(i).Type : 0, i);
					}

					rankingCursor = ranking.Nodes();
					while (rankingCursor.Ok)
					{
						Node node = rankingCursor.Node;
						int rank = component2RankMap.GetInt(node);
						layers.GetLayer(rank).Add(node);
						rankingCursor.Next();
					}

					groupingSupport.Dispose();
					gS_sort.HideGroupNodes();
				}
			}

			graph.DisposeNodeMap(componentIDMap);
		}
		
		/// <summary>
		/// A null group node (for example, the root) or a missing insets provider gives zero
		/// insets.
		/// </summary>
		internal Insets GetGroupInsets(Node groupNode)
		{
			if (groupNode == null)
			{
				return DEFAULT_BORDER;
			}

			IDataProvider dp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
			Insets inset = (dp != null) ? LangSupport.ToInsets(dp.Get(groupNode)) : null;
			if (inset == null)
			{
				return DEFAULT_BORDER;
			}
			return inset;
		}

		private NodeList GetInnerTreeNodes(GroupingSupport groupingSupport)
		{
			NodeList innerTreeNodes = new NodeList();
			NodeList descendants = groupingSupport.GetDescendants(groupingSupport.Root);
			// Reversed, so that deeper groups come before their ancestors when they are arranged.
			descendants.Reverse();

			INodeCursor nodes = descendants.Nodes();
			while (nodes.Ok)
			{
				Node descendant = nodes.Node;
				if (groupingSupport.HasChildren(descendant))
				{
					innerTreeNodes.Add(descendant);
				}
				nodes.Next();
			}
			return innerTreeNodes;
		}

		/// <summary>
		/// A component is attached to a group only if all of its nodes share that parent.
		/// Components that span several groups are attached nowhere and keep the rank they got from
		/// packing.
		/// </summary>
		private void AddCompInfo(LayeredComponent[] compInfos, GroupingSupport groupingSupport, GroupLayout rootInfo, INodeMap innerTreeNode2Info)
		{
			for (int i = 0; i < compInfos.Length; i++)
			{
				LayeredComponent compInfo = compInfos[i];
				NodeList layoutedNodes = compInfo.GetNodes();
				Node parentLayoutNode = groupingSupport.GetParent(layoutedNodes.FirstNode());
				var nodeListInSameGroup = true;
				var nodes = layoutedNodes.Nodes();
				while (nodes.Ok)
				{
					Node layoutedNode = groupingSupport.GetParent(nodes.Node);
					if ((parentLayoutNode == null && layoutedNode != null) || (parentLayoutNode != null && !parentLayoutNode.Equals(layoutedNode)))
					{
						nodeListInSameGroup = false;
						break;
					}
					nodes.Next();
				}
				if (nodeListInSameGroup)
				{
					if ((object) parentLayoutNode == (object) groupingSupport.Root)
					{
						rootInfo.AddComponent(compInfo);
					}
					else
					{
						((GroupLayout) innerTreeNode2Info.Get(parentLayoutNode)).AddComponent(compInfo);
					}
				}
			}
		}

		internal double GetNodeWidth(Node node)
		{
			return considerNodeSize ? graph.GetWidth(node) : 1.0;
		}

		internal double GetNodeHeight(Node node)
		{
			return considerNodeSize ? graph.GetHeight(node) : 1.0;
		}

		/// <summary>
		/// Each value is scored by its factor from the desired ratio; the first value wins if its
		/// factor is smaller. For example, with a desired ratio of 2, a width of 1 scores 2 and a
		/// height of 8 scores 4, so this returns true.
		/// </summary>
		internal bool IsBetterAspectRatio(double width, double height)
		{
			double widthRatio = width > desiredAspectRatio ? width / desiredAspectRatio : desiredAspectRatio / width;
			double heightRatio = height > desiredAspectRatio ? height / desiredAspectRatio : desiredAspectRatio / height;
			return widthRatio < heightRatio;
		}
		
		private sealed class LayerIndexComparer : IComparer<object>
		{
			private readonly INodeMap rankMap;

			public LayerIndexComparer(INodeMap rankMap)
			{
				this.rankMap = rankMap;
			}

			public int Compare(object edge1, object edge2)
			{
				return Comparers.CompareInts(rankMap.GetInt(edge1), rankMap.GetInt(edge2));
			}
		}
		
		/// <summary>
		/// Holds the per-rank extents of one group's subtree. In treeDims[rank], index 0 is the
		/// extent along the layering direction (from node heights) and index 1 is the extent across
		/// it (from node widths).
		/// </summary>
		private class GroupLayout
		{
			private double[][] treeDims;
			private int minCompDepth;
			private int maxCompDepth;
			private Node groupNode;
			private double height;
			private double width;
			private YList components;
			private GroupingSupport groupingSupport;
			private int numDescendants;
			private readonly AspectRatioComponentLayerer enclosingInstance;

			public GroupLayout(AspectRatioComponentLayerer enclosingInstance, Node groupNode, GroupingSupport groupingSupport)
			{
				this.enclosingInstance = enclosingInstance;
				this.groupNode = groupNode;
				this.groupingSupport = groupingSupport;
				numDescendants = groupingSupport.GetDescendants(groupNode).Count;
				components = new YList();
			}

			/// <summary>Adds a new component to the node.</summary>
			/// <param name="compInfo">the component to add.
			/// </param>
			public virtual void  AddComponent(LayeredComponent compInfo)
			{
				components.Add(compInfo);
			}
		
			/// <summary> Determines the minimum and maximum ranking of the components associated
			/// with this tree node.
			/// </summary>
			private void  AssignMinAndMaxCompDepths(INodeMap component2RankMap, INodeMap innerTreeNode2Info)
			{
				// If the group has no children, these stay at Int32.MaxValue and 0.
				minCompDepth = System.Int32.MaxValue;
				maxCompDepth = 0;
				//For all the children of the node.
				INodeCursor chs = groupingSupport.GetChildren(groupNode).Nodes();
				while (chs.Ok)
				{
					Node child = chs.Node;
					//If the child has children then use the stored min and max
					//values.
					if (groupingSupport.HasChildren(child))
					{
						GroupLayout info = (GroupLayout) innerTreeNode2Info.Get(child);
						minCompDepth = System.Math.Min(minCompDepth, info.minCompDepth);
						maxCompDepth = System.Math.Max(maxCompDepth, info.maxCompDepth);
					}
					else
					{
						//Otherwise just use the ranking of the node
						int rank = component2RankMap.GetInt(child);
						minCompDepth = System.Math.Min(minCompDepth, rank);
						maxCompDepth = System.Math.Max(maxCompDepth, rank);
					}
					chs.Next();
				}
			}
		
			/// <summary> Estimates the width and height of the sub tree.
			/// </summary>
			/// <param name="component2RankMap">the component to rank mapping
			/// </param>
			/// <param name="layoutedNodes">marks the nodes that belong to components of this subtree.
			/// </param>
			/// <param name="innerTreeNode2Info">a map to lookup up the GroupLayout instances 
			/// associated with inner tree nodes.
			/// </param>
			private void AssignTreeDimensions(INodeMap component2RankMap, INodeMap layoutedNodes, INodeMap innerTreeNode2Info)
			{
				// Allocates one row per node plus one, so that any rank offset a component can get
				// stays in bounds.
				int rankInfoCount = enclosingInstance.graph.NodeCount + 1;
				treeDims = new double[rankInfoCount][];
				for (int i = 0; i < rankInfoCount; i++)
				{
					treeDims[i] = new double[2];
				}
				//Iterate over the subtree's root's children.
				INodeCursor chs = groupingSupport.GetChildren(groupNode).Nodes();
				while (chs.Ok)
				{
					Node child = chs.Node;
					// Nodes that belong to this group's own components are skipped; those
					// components are added through AssignComponentInfo.
					if (!layoutedNodes.GetBool(child))
					{
						if (groupingSupport.HasChildren(child))
						{
							GroupLayout info = (GroupLayout) innerTreeNode2Info.Get(child);

							// A child group's rows are shifted by how far its minimum rank lies
							// below this group's minimum rank.
							int chOffset = info.minCompDepth - minCompDepth;
							for (int i = 0; i < (info.maxCompDepth + 1 - info.minCompDepth); i++)
							{

								int listID = i + chOffset;
								double oldXMax = treeDims[listID][0];
								double subTreeXMax = info.treeDims[i][0];
								treeDims[listID][0] = System.Math.Max(oldXMax, subTreeXMax);
								bool lastWasZero = treeDims[listID][1] == 0;
								treeDims[listID][1] += info.width + (lastWasZero ? 0 : DEFAULT_Y_SPACING);
							}
						}
						else
						{
							//otherwise use the size of the node.
							int nodeDepth = component2RankMap.GetInt(child) - minCompDepth;
							double oldXMax = treeDims[nodeDepth][0];
							treeDims[nodeDepth][0] = System.Math.Max(oldXMax, enclosingInstance.GetNodeHeight(child));

							bool lastWasZero = treeDims[nodeDepth][1] == 0;
							treeDims[nodeDepth][1] += enclosingInstance.GetNodeWidth(child) + (lastWasZero ? 0 : DEFAULT_Y_SPACING);
						}
					}
					chs.Next();
				}

				//Calculate the subtrees final width and then iterate over the XMax values
				//to calculate the height of the subtree.
				for (int i = 0; i < (maxCompDepth + 1 - minCompDepth); i++)
				{
					width = System.Math.Max(width, treeDims[i][1]);
					height += treeDims[i][0] + (i == 0 ? 0 : DEFAULT_X_SPACING);
				}
			}

			/// <summary> Marks every node that is contained in a component
			/// within this subtree.
			/// </summary>
			/// <param name="layoutedNodes">the map that receives the marks
			/// </param>
			private void AssignNodeMapToBool(INodeMap layoutedNodes)
			{
				ICursor cmpCursor = components.Cursor();
				while (cmpCursor.Ok)
				{
					INodeCursor nodes = ((LayeredComponent) cmpCursor.Current).GetNodes().Nodes();
					while (nodes.Ok)
					{
						Node node = nodes.Node;
						layoutedNodes.SetBool(node, true);
						nodes.Next();
					}
					cmpCursor.Next();
				}
			}
		
			/// <summary> Assigns the rank to all the nodes contained in
			/// the components of this tree node using the specified map.
			/// </summary>
			/// <param name="component2RankMap">the map that holds the rank of each node
			/// </param>
			/// <param name="innerTreeNode2Info">a map to lookup up the GroupLayout instances
			/// associated with inner tree nodes.
			/// </param>
			public virtual void  Arrange(INodeMap component2RankMap, INodeMap innerTreeNode2Info)
			{
				INodeMap layoutedNodes = Maps.CreateHashedNodeMap();
				AssignNodeMapToBool(layoutedNodes);

				AssignMinAndMaxCompDepths(component2RankMap, innerTreeNode2Info);
				AssignTreeDimensions(component2RankMap, layoutedNodes, innerTreeNode2Info);
				if (!components.IsEmpty())
				{
					ICursor cmpCursor = components.Cursor();
					while (cmpCursor.Ok)
					{
						LayeredComponent cmpInfo = (LayeredComponent) cmpCursor.Current;

						int bestDepth = 0;
						double bestRatio = 0;

						// Tries offsets up to one rank past the current span, so a component may
						// also extend the group downward.
						int upperLimit = maxCompDepth + 2 - minCompDepth;
						int i = 0;
						for (; i < upperLimit; i++)
						{
							YDimension dims = AssignedComponentSizes(cmpInfo, i);

							//If the component fits into the current bounds, this rank is chosen.
							//Otherwise the rank with the best aspect ratio is kept.
							if (dims == null)
							{
								break;
							}
							// The first offset that does not enlarge the current bounds is taken.
							// Failing that, the offset with the best width/height ratio is kept,
							// and offset 0 is the baseline.
							if ((dims.WidthValue <= width) && !(dims.HeightValue > height))
							{
								bestDepth = i;
								break;
							}

							double ratio = dims.WidthValue / dims.HeightValue;
							if ((i == 0) || enclosingInstance.IsBetterAspectRatio(ratio, bestRatio))
							{
								bestDepth = i;
								bestRatio = ratio;
							}
						}

						AssignComponentInfo(cmpInfo, bestDepth, component2RankMap);
						cmpCursor.Next();
					}

					//Run this to recalculate the node ranking after component placement.
					AssignMinAndMaxCompDepths(component2RankMap, innerTreeNode2Info);
				}

				Insets borderInfo = enclosingInstance.GetGroupInsets(groupNode);
				width += borderInfo.left + borderInfo.right;
				height += borderInfo.Top + borderInfo.bottom;
				// The top and bottom insets widen the first and last rank. A parent group adds
				// these rows when it merges this group.
				treeDims[0][0] += borderInfo.Top;
				treeDims[maxCompDepth - minCompDepth][0] += borderInfo.bottom;
			}
		
			/// <summary>Assigns a component to a particular rank.</summary>
			/// <param name="component">the component to rank.
			/// </param>
			/// <param name="ranksToAddTo">the number of ranks below the minimum to add the
			/// component to.
			/// </param>
			private void  AssignComponentInfo(LayeredComponent component, int ranksToAddTo, INodeMap resultMap)
			{
				int rankSpan = maxCompDepth - minCompDepth;

				double[][] cmpDims = component.GetLayerDimensions();
				for (int i = 0; i < cmpDims.Length; i++)
				{
					int rank = i + ranksToAddTo;
					bool lastWasZero = treeDims[rank][1] == 0;
					treeDims[rank][1] += cmpDims[i][1] + (lastWasZero ? 0 : DEFAULT_Y_SPACING);
					width = System.Math.Max(width, treeDims[rank][1]);

					double xIncrease = cmpDims[i][0] - treeDims[rank][0];
					if (xIncrease > 0)
					{
						height += xIncrease;
						treeDims[rank][0] += xIncrease;
					}

					// Placing past the current span grows the group by one rank and adds one
					// rank's spacing.
					if (rank > rankSpan)
					{
						height += DEFAULT_X_SPACING;
						maxCompDepth++;
						rankSpan++;
					}
				}

				//Iterate through assigning the ranks to the nodes
				ILayers componentLayers = component.GetLayers();
				for (int i = 0; i < componentLayers.Size(); i++)
				{
					INodeCursor layerNodes = componentLayers.GetLayer(i).List.Nodes();
					while (layerNodes.Ok)
					{
						resultMap.SetInt(layerNodes.Node, minCompDepth + ranksToAddTo + i);
						layerNodes.Next();
					}
				}
			}

			/// <summary>Calculates the dimensions of the tree component if the component where to be 
			/// added at this sub tree's rank range.
			/// </summary>
			/// <param name="component">the potential component to add
			/// </param>
			/// <param name="ranksToAddTo">how many ranks below the subtree's minimum rank should the
			/// component be added at.
			/// </param>
			/// <returns> the new dimension of the tree with the added component.
			/// </returns>
			private YDimension AssignedComponentSizes(LayeredComponent component, int ranksToAddTo)
			{
				// Computes the same growth as AssignComponentInfo but changes no state. It returns
				// null when a rank would fall past treeDims.
				int rankSpan = maxCompDepth - minCompDepth;
				double newHeight = height;
				double newWidth = width;
				double[][] cmpSizes = component.GetLayerDimensions();
				for (int i = 0; i < cmpSizes.Length; i++)
				{
					int rank = i + ranksToAddTo;
					if (rank >= treeDims.Length)
					{
						return null;
					}
					bool lastWasZero = treeDims[rank][1] == 0;
					double potWidth = treeDims[rank][1] + cmpSizes[i][1] + (lastWasZero ? 0 : DEFAULT_Y_SPACING);
					newWidth = System.Math.Max(newWidth, potWidth);

					double xIncrease = cmpSizes[i][0] - treeDims[rank][0];
					if (xIncrease > 0)
					{
						newHeight += xIncrease;
					}

					if (rank > rankSpan)
					{
						newHeight += DEFAULT_X_SPACING;
						rankSpan++;
					}
				}
				return new YDimension(newWidth, newHeight);
			}
		}
		
		private class LayeredComponent
		{
			private NodeList nodeList;
			private object index;
			private ILayers layers;
			/// <summary>
			/// Cached per layering; SetLayers invalidates it.
			/// </summary>
			private double[][] sizeArray;
			private readonly AspectRatioComponentLayerer enclosingInstance;
			private bool needsSizeRecalc = true;

			public LayeredComponent(AspectRatioComponentLayerer enclosingInstance, Node node, int index)
			{
				this.enclosingInstance = enclosingInstance;
				nodeList = new NodeList(node);
				this.index = index;
			}

			public virtual object GetIndex()
			{
				return index;
			}

			public virtual ILayers GetLayers()
			{
				return layers;
			}

			public virtual void SetLayers(ILayers layers)
			{
				this.layers = layers; 
				needsSizeRecalc = true;
			}

			public virtual NodeList GetNodes()
			{
				return nodeList;
			}

			public virtual void AddNode(Node node)
			{
				nodeList.Add(node);
			}

			/// <summary>Returns the squared diagonal of the estimated extent of the component.</summary>
			/// <returns> the rough size measure of the component.
			/// </returns>
			public virtual double GetAspectMetric()
			{
				double sumWidth = 0;
				double sumHeight = 0;

				double[][] sizeArray = GetLayerDimensions();
				if (sizeArray != null)
				{
					// Rows are laid end to end along the layering direction with spacing between
					// them; across the layers, the widest row counts.
					for (int i = 0; i < layers.Size(); i++)
					{
						if (i > 0)
						{
							//Estimate x spacing
							sumWidth += DEFAULT_X_SPACING;
						}
						sumWidth += sizeArray[i][0];
						sumHeight = System.Math.Max(sumHeight, sizeArray[i][1]);
					}
				}
				return (sumWidth * sumWidth) + (sumHeight * sumHeight);
			}

			public virtual double[][] GetLayerDimensions()
			{
				if (layers == null)
				{
					return null;
				}
				if (!needsSizeRecalc)
				{
					return sizeArray;
				}

				sizeArray = (double[][])LangSupport.NewJaggedArray(typeof(double), layers.Size(), 2);

				for (int i = 0; i < layers.Size(); i++)
				{
					ILayer layer = layers.GetLayer(i);
					double currLayerMaxWidth = 0;
					double currLayerMaxHeight = 0;
					for (ListCell nodeCursor = layer.List.FirstCell; nodeCursor != null; nodeCursor = nodeCursor.Succ())
					{
						Node node = (Node)nodeCursor.Info;
						// For each layer, [0] is the tallest node and [1] is the sum of node
						// widths plus spacing between neighbours. For example, widths 10 and 20
						// give 10 + 20 + 30 = 60.
						currLayerMaxWidth = System.Math.Max(currLayerMaxWidth, enclosingInstance.GetNodeHeight(node));
						currLayerMaxHeight += enclosingInstance.GetNodeWidth(node);
					}
					sizeArray[i][0] = currLayerMaxWidth;
					sizeArray[i][1] = currLayerMaxHeight + ((layer.List.Count - 1) * DEFAULT_Y_SPACING);
				}
				needsSizeRecalc = false;
				return sizeArray;
			}
		}

		private class ComponentAspectComparer : IComparer<object>
		{
			private readonly AspectRatioComponentLayerer enclosingInstance;

			internal ComponentAspectComparer(AspectRatioComponentLayerer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual int Compare(object edge1, object edge2)
			{
				LayeredComponent cs1 = (LayeredComponent) edge1;
				LayeredComponent cs2 = (LayeredComponent) edge2;

				double oldRatioSum = cs2.GetAspectMetric();
				double newRatioSum = cs1.GetAspectMetric();

				return Comparers.Compare(oldRatioSum, newRatioSum);
			}
		}
		
		private class ComponentPacker
		{
			private double[] treeWidths;
			private double[] treeHeights;
			private double width;
			private double maxHeight;
			private int layersAdded;
			private readonly AspectRatioComponentLayerer enclosingInstance;

			public ComponentPacker(AspectRatioComponentLayerer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				treeWidths = new double[enclosingInstance.graph.NodeCount];
				treeHeights = new double[enclosingInstance.graph.NodeCount];
			}

			/// <summary>Gets the final dimension of the layout.</summary>
			/// <returns> the calculates assigned layout layout dimensions.
			/// </returns>
			public virtual YDimension GetBounds()
			{
				// Here maxHeight holds the extent across layers and width the extent along them,
				// so the first value is the horizontal extent.
				return new YDimension(maxHeight, width);
			}

			public virtual void Pack(LayeredComponent ci, ILayers target)
			{
				ILayers source = ci.GetLayers();
				if (source.Size() == 0)
				{
					return;
				}
				// The first component is copied in at rank 0 as is.
				if (target.Size() == 0)
				{
					AppendLayers(source, target, 0);
					return;
				}

				double[][] componentDimensions = ci.GetLayerDimensions();
				double bestRatio = 0.0;
				int bestRank = 0;

				int max = target.Size();
				// Offsets run from 0 through target.Size(), so the component can also start right
				// after the last layer.
				for (int rank = 0; rank <= max; rank++)
				{
					YDimension size = AssignedTreeSize(componentDimensions, target, rank);

					//If placing the component at this rank does not enlarge the layout, use it.
					//Otherwise keep the rank with the best aspect ratio.
					if ((size.WidthValue == maxHeight) && (size.HeightValue == width))
					{
						bestRank = rank;
						break;
					}
					double ratio = size.WidthValue / size.HeightValue;
					if ((rank == 0) || enclosingInstance.IsBetterAspectRatio(ratio, bestRatio))
					{
						bestRank = rank;
						bestRatio = ratio;
					}
				}

				AppendLayers(source, target, bestRank);
			}

			private YDimension AssignedTreeSize(double[][] componentDimensions, ILayers currentLayering, int ranksToAddTo)
			{
				double newWidth = width;
				double newHeight = maxHeight;

				int upperLimit = currentLayering.Size();
				int rankCount = componentDimensions.Length;
				for (int cmpRank = 0; cmpRank < rankCount; cmpRank++)
				{
					int rank = cmpRank + ranksToAddTo;
					// Each layer that would newly be created adds one spacing step, except the
					// very first layer.
					for (; upperLimit <= rank; upperLimit++)
					{
						if (upperLimit > 0)
						{
							newWidth += DEFAULT_X_SPACING;
						}
					}

					bool lastWasZero = treeHeights[rank] == 0 && treeWidths[rank] == 0;
					double potWidth = treeWidths[rank] + componentDimensions[cmpRank][1] + (lastWasZero ? 0 : DEFAULT_Y_SPACING);
					newHeight = System.Math.Max(newHeight, potWidth);

					double xIncrease = componentDimensions[cmpRank][0] - treeHeights[rank];
					if (xIncrease > 0)
					{
						newWidth += xIncrease;
					}
				}

				return new YDimension(newHeight, newWidth);
			}

			private void AppendLayers(ILayers source, ILayers target, int offset)
			{
				// copy layers from source to target, appending at offset
				for (int i = 0; i < source.Size(); i++)
				{
					ILayer layer = source.GetLayer(i);
					int target_i = i + offset;

					// Insert missing layers into target if necessary
					while (target.Size() <= target_i)
					{
						target.Insert(layer.Type, target.Size());
						// No spacing is added before the first layer is created.
						if (layersAdded > 0)
						{
							// add spacing once for each target layer that was introduced
							width += DEFAULT_X_SPACING;
						}
						layersAdded++;
					}

					ILayer t_layer = target.GetLayer(target_i);
					double curLayerHeight = 0;
					for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						curLayerHeight = System.Math.Max(curLayerHeight, enclosingInstance.GetNodeHeight(node));
						if (!t_layer.List.IsEmpty())
						{
							treeWidths[target_i] += DEFAULT_Y_SPACING;
						}
						treeWidths[target_i] += enclosingInstance.GetNodeWidth(node);
						t_layer.Add(node);
					}
					double xIncrease = curLayerHeight - treeHeights[target_i];
					if (xIncrease > 0)
					{
						treeHeights[target_i] += xIncrease;
						width += xIncrease;
					}
					maxHeight = System.Math.Max(maxHeight, treeWidths[target_i]);
				}
			}
		}
	}
}
