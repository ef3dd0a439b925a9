/*
 * Turns top-level group nodes into vertical swimlanes around a hierarchic core layout. ApplyLayout
 * treats a group as top-level when its parent ID matches no node ID, gives it a
 * NodeSwimlaneDescriptor ordered by NodeLaneOrder, hides these groups, and maps every remaining
 * node to the descriptor of its enclosing top-level group or to one shared lane for ungrouped
 * nodes. The parent-ID and swimlane-descriptor providers are swapped out while the core layout
 * runs and restored afterwards. The groups are then unhidden and stretched over their computed
 * lanes with a common top and height. Without all three grouping providers the core layout runs
 * unchanged.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Hierarchic
{
	/// A layout stage which will render top-level groups as vertical swimlanes
	/// and ungrouped nodes as horizontal swimlanes.
	/// The swimlanes will be ordered from left to right, using the top-level order of nodes/groups
	/// in the graph.
	public class TopLevelGroupToSwimlaneStage: LayoutStageBase
	{
	    /// <summary>
	    /// originalLeftInset and originalRightInset hold the insets taken from the group itself, so
	    /// anything added later (spacing, room for laneless groups) can be subtracted again when
	    /// the group node is sized.
	    /// </summary>
	    private class NodeSwimlaneDescriptor: SwimlaneDescriptor
		{
			internal double originalLeftInset = 0.0;
			internal double originalRightInset = 0.0;

		
			public NodeSwimlaneDescriptor(IComparable clientObject): base(clientObject)
			{
				
			}
		}
			
		private bool orderSwimlanesFromSketch;
		private double spacing;


		/// Instantiates a new instance.
		public TopLevelGroupToSwimlaneStage(): base(null)
		{
			
		}

		/// Gets or sets the minimum spacing between swimlane grouping nodes.
		/// Throws an ArgumentException if the given value is negative.
		public virtual double Spacing
		{
			get { return spacing; }
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("The spacing should be non-negative: " + value);
				}
				spacing = value;
			}
		}

		/// Gets or sets whether the swimlanes are sorted according to their initial order in
		/// the input graph or are rearranged/reordered freely by the placement algorithm.
		/// Whether order of swimlanes is kept. yes means, the swimlanes are ordered as they appear in
		/// the input, no means algorithm is allowed to reorder swimlanes for optimal results.
		public virtual bool OrderSwimlanesFromSketch
		{
			get { return orderSwimlanesFromSketch; }
			set
			{
				this.orderSwimlanesFromSketch = value;
			}
		}


		// ---------------------------------------------------------

		public override void ApplyLayout(LayoutGraph graph)
		{
			// An empty graph returns without running the core layout.
			if (graph.Empty)
			{
				return;
			}
			IDataProvider isGroupDP = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			IDataProvider idpKey = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			if (isGroupDP != null && idpKey != null && dataProvider != null)
			{
				// Holds the ID of every node; a parent ID missing from this set means the node has
				// no parent inside this graph.
				HashSet hashSet = new HashSet();
				INodeCursor idCursor = graph.GetNodeCursor();
				while (idCursor.Ok)
				{
					hashSet.TryAdd(idpKey.Get(idCursor.Node));
					idCursor.Next();
				}

				NodeList topLevelNodes = new NodeList();
				// clientObject2SwimlaneDescriptor is keyed by the top-level group node itself;
				// clientObjectToNode maps node IDs back to nodes.
				IDictionary<object, object> clientObject2SwimlaneDescriptor = new HashMap();
				IDictionary<object, object> clientObjectToNode = new HashMap();

				// Counts top-level groups in cursor order; NodeLaneOrder uses it only to break
				// ties between groups with equal center x.
				int sketchLaneIndex = 0;
			
				IDataProvider insetsDp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
				var minimumNodeSizeDp = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node v = nodeCursor.Node;
					clientObjectToNode[idpKey.Get(v)] = v;

					if (isGroupDP.GetBool(v))
					{
						object parentID = dataProvider.Get(v);
						// The Contains check on topLevelNodes keeps a group from getting a second
						// descriptor.
						if (!hashSet.Contains(parentID) && !topLevelNodes.Contains(v))
						{
							topLevelNodes.Add(v);

							NodeSwimlaneDescriptor laneDescriptor = new NodeSwimlaneDescriptor(new NodeLaneOrder(graph, v, sketchLaneIndex++));
							// Insets default to 0 and are replaced only when the insets provider
							// returns non-null Insets for the group.
							laneDescriptor.RightLaneInset = 0;
							laneDescriptor.LeftLaneInset = 0;
							if (insetsDp != null)
							{
								Insets insets = LangSupport.ToInsets(insetsDp.Get(v));
								if (insets != null)
								{
									laneDescriptor.LeftLaneInset = insets.left;
									laneDescriptor.RightLaneInset = insets.right;
								}
							}

							if (minimumNodeSizeDp != null)
							{
								var dimension = minimumNodeSizeDp.Get(v);
								if (dimension is YDimension)
								{
									laneDescriptor.MinimumLaneWidth = ((YDimension) dimension).Width;
								}
							}

							// Recorded before spacing is added so the difference can be removed
							// again when the group node is sized.
							laneDescriptor.originalLeftInset = laneDescriptor.LeftLaneInset;
							laneDescriptor.originalRightInset = laneDescriptor.RightLaneInset;

							// Spacing is added on the right only, so neighbouring lanes are
							// separated once. Example: group right inset 5 and spacing 20 give 25,
							// while originalRightInset stays 5.
							laneDescriptor.RightLaneInset = laneDescriptor.RightLaneInset + spacing;

							laneDescriptor.IndexFixed = orderSwimlanesFromSketch;
							
							clientObject2SwimlaneDescriptor[v] = laneDescriptor;
						}
					}
					nodeCursor.Next();
				}

				// Hiding the top-level groups also hides their edges; the paths of those edges are
				// reset before the core layout runs.
				LayoutGraphHider lgh = new LayoutGraphHider(graph);
				// Orders group nodes by comparing their descriptors, which compare the
				// NodeLaneOrder client objects: center x first, then sketch index.
				IComparer<object> clientObjectComparer = new SwimlaneOrderComparer(clientObject2SwimlaneDescriptor);
				lgh.Hide(topLevelNodes);
				IEdgeCursor hec = lgh.GetHiddenEdgeCursor();
				while (hec.Ok)
				{
					LayoutGraphUtilities.ResetPath(graph, hec.Edge, true);
					hec.Next();
				}

				// If only top-level groups existed, nothing is left after hiding and the simple
				// row placement in the else branch is used instead.
				if (!graph.Empty)
				{
					// A NodeLaneOrder with a null node compares below every group's order, so the
					// ungrouped lane sorts before all group lanes. Its index is never fixed.
					SwimlaneDescriptor ungroupedNodesLaneDescriptor = new SwimlaneDescriptor(new NodeLaneOrder(graph, null, ++sketchLaneIndex));
					ungroupedNodesLaneDescriptor.IndexFixed = false;
				
					ungroupedNodesLaneDescriptor.LeftLaneInset = 0.0;
					ungroupedNodesLaneDescriptor.RightLaneInset = this.spacing;
			
					// The replacement provider lifts nodes whose parent is a hidden top-level
					// group up to that group's parent ID, so no visible node points into a hidden
					// group.
					DataProviderAdapter parentNodeIDdp = new ParentLaneDataProvider(dataProvider, clientObjectToNode, topLevelNodes);

					graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
					graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentNodeIDdp);

					INodeMap swimlaneDescriptorMap = graph.CreateNodeMap();
				
					IObjectSet topLevelGroupRoots = new HashSet();
					
					INodeCursor laneCursor = graph.GetNodeCursor();
					while (laneCursor.Ok)
					{
						Node n = laneCursor.Node;
						// Walks up parent IDs until a top-level group is reached or the ID belongs
						// to no node. Example: a node in group B inside top-level group A gets
						// parent B, which is not top-level, then B's parent A, so its lane is A's.
						// A node with no such ancestor goes to the ungrouped lane.
						object parentID = dataProvider.Get(n);
						Node laneGroup = null;
						while (hashSet.Contains(parentID))
						{
							Node parentGroup = (Node) clientObjectToNode[parentID];
							if (topLevelNodes.Contains(parentGroup))
							{
								laneGroup = parentGroup;
								break;
							}
							parentID = dataProvider.Get(parentGroup);
						}
						if (laneGroup != null)
						{
							SwimlaneDescriptor ld = (SwimlaneDescriptor) clientObject2SwimlaneDescriptor[laneGroup];
							swimlaneDescriptorMap.Set(n, ld);
							// Records the groups that received at least one node; a group with no
							// visible content gets no lane from the core layout.
							topLevelGroupRoots.TryAdd(laneGroup);
						}
						else
						{
							swimlaneDescriptorMap.Set(n, ungroupedNodesLaneDescriptor);
						}
						laneCursor.Next();
					}
				
					// When some groups have no content and sketch order is kept, their widths are
					// reserved inside the lanes. In sorted order, empty groups before the first
					// filled lane add width plus spacing to the next filled lane's left inset.
					// Empty groups after a filled lane add it to that lane's right inset. Example:
					// an empty group of width 40 with spacing 10 before lane L adds 50 to L's left
					// inset.
					if (topLevelGroupRoots.Count != topLevelNodes.Count && orderSwimlanesFromSketch)
					{
						topLevelNodes.Sort(clientObjectComparer);
						double leftOffset = 0.0;
						SwimlaneDescriptor lastReachedLane = null;
						var nc = topLevelNodes.Nodes();
						while (nc.Ok)
						{
							Node n = nc.Node;
							SwimlaneDescriptor nld = (SwimlaneDescriptor) clientObject2SwimlaneDescriptor[n];
							if (!topLevelGroupRoots.Contains(n))
							{
								double width = graph.GetLayout(n).Width;
								if (lastReachedLane == null)
								{
									leftOffset += width + this.spacing;
								}
								else
								{
									lastReachedLane.RightLaneInset= lastReachedLane.RightLaneInset + width + this.spacing;
								}
							}
							else
							{
								nld.LeftLaneInset= nld.LeftLaneInset + leftOffset;
								leftOffset = 0.0;
								lastReachedLane = nld;
							}
							nc.Next();
						}
					}

					// The caller's descriptor provider is set aside while the computed map is
					// installed, and it is put back after the core layout. The original parent-ID
					// provider is also put back.
					IDataProvider roleGraphSwimlaneDescriptorDpKey =graph.GetDataProvider(HierarchicLayout.SwimlaneDescriptorDpKey);
					if (roleGraphSwimlaneDescriptorDpKey != null)
					{
						graph.RemoveDataProvider(roleGraphSwimlaneDescriptorDpKey);
					}
					graph.AddDataProvider(HierarchicLayout.SwimlaneDescriptorDpKey, swimlaneDescriptorMap);
					CoreLayout.ApplyLayout(graph);
					graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
					graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, dataProvider);
					graph.RemoveDataProvider(HierarchicLayout.SwimlaneDescriptorDpKey);
					if (roleGraphSwimlaneDescriptorDpKey != null)
					{
						graph.AddDataProvider(HierarchicLayout.SwimlaneDescriptorDpKey, roleGraphSwimlaneDescriptorDpKey);
					}
					graph.DisposeNodeMap(swimlaneDescriptorMap);
						
					// Bounds are taken before unhiding, so the top-level groups themselves do not
					// count.
					IntRectangle groupAreaBounds = graph.GetBoundingBoxInternal();
					
					lgh.UnhideAll();

					// The vertical extent is widened by each group's top and bottom insets,
					// keeping the minimum and maximum over all groups. Without an insets provider
					// it is widened by 10 on each side.
					double startY = groupAreaBounds.top2;
					double endY = (groupAreaBounds.top2 + groupAreaBounds.height2);

					if (insetsDp != null)
					{
						INodeCursor insetsCursor = topLevelNodes.Nodes();
						while (insetsCursor.Ok)
						{
							Node n = insetsCursor.Node;
							Insets insets = LangSupport.ToInsets(insetsDp.Get(n));
							if (insets != null)
							{
								startY = Math.Min(groupAreaBounds.top2 - insets.Top, startY);
								endY = Math.Max(groupAreaBounds.top2 + groupAreaBounds.height2 + insets.bottom, endY);
							}
							insetsCursor.Next();
						}
					}
					else
					{
						startY -= 10;
						endY += 10;
					}
					
					// Every top-level group gets the same height: the extent, raised to the
					// largest minimum height.
					double maxTopLevelNodeHeight = (endY - startY);
					if (minimumNodeSizeDp != null)
					{
						INodeCursor sizeCursor = topLevelNodes.Nodes();
						while (sizeCursor.Ok)
						{
							Node n = sizeCursor.Node;
							var dimension = minimumNodeSizeDp.Get(n);
							if(dimension is YDimension)
							{
								double height = ((YDimension) dimension).Height;
								if (maxTopLevelNodeHeight < height)
								{
									maxTopLevelNodeHeight = height;
								}
							}
							sizeCursor.Next();
						}
					}

					bool wasInsertedTightly = false;
					double lastMaxX = double.NaN;
					double maxX = double.MinValue;
					// If no group has a lane, laneless groups are placed from the right edge of
					// the ungrouped lane.
					if (CollectionExtensions.IsEmptyCollection<object>(topLevelGroupRoots))
					{
						wasInsertedTightly = true;
						lastMaxX = maxX = ungroupedNodesLaneDescriptor.ComputedLanePosition +
							ungroupedNodesLaneDescriptor.ComputedLaneWidth;
					}
						
					
					INodeCursor topLevelCursor = topLevelNodes.Nodes();
					while (topLevelCursor.Ok)
					{
						Node topLevelNode = topLevelCursor.Node;
						SwimlaneDescriptor ld = (SwimlaneDescriptor) clientObject2SwimlaneDescriptor[topLevelNode];

						INodeLayout nll = graph.GetNodeLayout(topLevelNode);

						// The group covers its lane minus the reserved additions. Example: lane at
						// 100 with width 200, left inset 5 raised to 55 and right inset 5 raised
						// to 25 give x = 150 and width = 200 - 70 = 130.
						if (ld.ComputedLaneIndex >= 0)
						{
							double additionalLeftInset = 0;
							double additionalRightInset = 0;
							if (ld is NodeSwimlaneDescriptor)
							{
								NodeSwimlaneDescriptor cld = (NodeSwimlaneDescriptor) ld;
								additionalLeftInset = ld.LeftLaneInset - cld.originalLeftInset;
								additionalRightInset = ld.RightLaneInset - cld.originalRightInset;
							}
							nll.SetSize(
								ld.ComputedLaneWidth - (additionalLeftInset + additionalRightInset),
								maxTopLevelNodeHeight);
							nll.SetLocation(ld.ComputedLanePosition + additionalLeftInset, startY);
							lastMaxX = nll.X + nll.Width;
							maxX = Math.Max(lastMaxX, maxX);
							// For the first group with a lane, the groups before it in sorted
							// order are placed right to left from its left edge, one spacing
							// apart.
							if (!wasInsertedTightly && orderSwimlanesFromSketch)
							{
								INodeCursor nc = topLevelNodes.Nodes();
								while (nc.Ok)
								{
									if (nc.Current == topLevelNode) break;
                                    nc.Next();
								}
								nc.Prev();
								// layout nodes left of group node:
								double currentPos = nll.X;
								while (nc.Ok)
								{
									Node rln = nc.Node;
									INodeLayout rlnl = graph.GetNodeLayout(rln);
									// adapt height
									rlnl.SetSize(rlnl.Width, maxTopLevelNodeHeight);
									// adapt position
									rlnl.SetLocation(currentPos - rlnl.Width - this.spacing, startY);
									// update current position
									currentPos -= rlnl.Width + this.spacing;
									nc.Prev();
								}
							}
							wasInsertedTightly = true;
						}
						else if(wasInsertedTightly && orderSwimlanesFromSketch)
						{
							nll.SetSize(nll.Width,maxTopLevelNodeHeight);
							nll.SetLocation(lastMaxX + this.spacing,startY);
							lastMaxX = (nll.X + nll.Width);
						}
						topLevelCursor.Next();
					}

					// finally, layout nodes that have undetermined order
					if (!orderSwimlanesFromSketch)
					{
						INodeCursor remainingCursor = topLevelNodes.Nodes();
						while (remainingCursor.Ok)
						{
							Node n = remainingCursor.Node;
							SwimlaneDescriptor ld = (SwimlaneDescriptor) clientObject2SwimlaneDescriptor[n];
							if ((ld.ComputedLaneIndex) < 0)
							{
								INodeLayout nll = graph.GetNodeLayout(n);
								nll.SetSize(nll.Width, maxTopLevelNodeHeight);
								nll.SetLocation(maxX + this.spacing, startY);
								maxX = (nll.X + nll.Width);
							}
							remainingCursor.Next();
						}
					}
				}
				else
				{
					// Every node was a top-level group: the groups are placed in one row from (0,
					// 0), one spacing apart, all at the tallest group's height.
					lgh.UnhideAll();
					if (orderSwimlanesFromSketch)
					{
						topLevelNodes.Sort(clientObjectComparer);
					}
					// give all top level nodes the same height
					double maxHeight = 0;
					INodeCursor heightCursor = topLevelNodes.Nodes();
					while (heightCursor.Ok)
					{
						Node n = heightCursor.Node;
						maxHeight = System.Math.Max(maxHeight, graph.GetLayout(n).Height);
						heightCursor.Next();
					}
					double leftOffset = 0.0;
					INodeCursor placeCursor = topLevelNodes.Nodes();
					while (placeCursor.Ok)
					{
						Node n = placeCursor.Node;
						INodeLayout nll = graph.GetLayout(n);
						nll.SetSize(nll.Width, maxHeight);
						nll.SetLocation(leftOffset, 0);
						leftOffset += nll.Width + this.spacing;
						placeCursor.Next();
					}
				}
			}
			else
			{
				// Without all three grouping providers, no swimlanes are built.
				CoreLayout.ApplyLayout(graph);
				return;
			}
		}

		/// <summary>
		/// Every node passed to Compare must have a descriptor in the map. Descriptors here have no
		/// comparer, so they compare their NodeLaneOrder client objects.
		/// </summary>
		private sealed class SwimlaneOrderComparer : IComparer<object>
		{
			private readonly IDictionary<object, object> nodeToDescriptor;

			public SwimlaneOrderComparer(IDictionary<object, object> nodeToDescriptor)
			{
				this.nodeToDescriptor = nodeToDescriptor;
			}

			public int Compare(object node1, object node2)
			{
				IComparable first = (IComparable) nodeToDescriptor[node1];
				IComparable second = (IComparable) nodeToDescriptor[node2];
				return first.CompareTo(second);
			}
		}

		/// <summary>
		/// Get assumes the node's parent ID is a key of idToNode. When the parent is a top-level
		/// group, it returns that group's parent ID instead.
		/// </summary>
		private sealed class ParentLaneDataProvider : DataProviderAdapter
		{
			private readonly IDataProvider parentIdProvider;
			private readonly IDictionary<object, object> idToNode;
			private readonly NodeList topLevelNodes;

			public ParentLaneDataProvider(IDataProvider parentIdProvider, IDictionary<object, object> idToNode, NodeList topLevelNodes)
			{
				this.parentIdProvider = parentIdProvider;
				this.idToNode = idToNode;
				this.topLevelNodes = topLevelNodes;
			}

			public override object Get(object dataHolder)
			{
				object parentId = parentIdProvider.Get(dataHolder);
				object parent = idToNode[parentId];
				if (topLevelNodes.Contains(parent))
				{
					return parentIdProvider.Get(parent);
				}
				return parentId;
			}
		}

		/// <summary>
		/// A null node stands for the ungrouped lane and sorts before every group. Groups compare
		/// by the horizontal center of their current layout. Example: x 0, width 100 (center 50)
		/// sorts after x 30, width 20 (center 40). Equal centers fall back to sketchIndex.
		/// </summary>
		private class NodeLaneOrder : IComparable
		{
			private readonly LayoutGraph graph;
			private readonly Node node;
			private int sketchIndex;

			public NodeLaneOrder(LayoutGraph graph, Node node, int sketchIndex)
			{
				this.graph = graph;
				this.node = node;
				this.sketchIndex = sketchIndex;
			}

			public virtual int CompareTo(object target)
			{
				NodeLaneOrder other = (NodeLaneOrder) target;
				if (node == null)
				{
					if (target != this && other.node != null)
					{
						return -1;
					}
					return 0;
				}
				if (other.node == null)
				{
					return 1;
				}
				INodeLayout layout = graph.GetLayout(node);
				INodeLayout otherLayout = graph.GetLayout(other.node);
				double centerX = layout.X + layout.Width * 0.5;
				double otherCenterX = otherLayout.X + otherLayout.Width * 0.5;
				int result = Comparers.Compare(centerX, otherCenterX);
				if (result == 0)
				{
					return Comparers.CompareInts(sketchIndex, other.sketchIndex);
				}
				return result;
			}
		}
	}
}
