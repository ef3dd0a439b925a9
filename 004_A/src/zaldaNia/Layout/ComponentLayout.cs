using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Organic;
using Math = System.Math;
namespace zaldaNia.Layout
{

	/// <summary>
	/// 	<para>
	/// This layout stage separates the components of a graph, lays out each component with the core layout algorithm
	/// and arranges the components afterwards in one of several styles.
	/// </para>
	/// 	<para>
	/// By default, the components are the connected components of the graph. If <see cref="ConsiderGrouping"/> is enabled,
	/// a group node and its descendants always belong to the same component. If a data provider is registered with the
	/// <see cref="ComponentIdDpKey"/> key, its values determine the component of each node; nodes without a value are
	/// assigned according to the connected components they belong to.
	/// </para>
	/// 	<para>
	/// If a data provider is registered with the <see cref="AffectedComponentsDpKey"/> key, only the components that contain
	/// a node marked with <b>true</b> are laid out by the core layout algorithm.
	/// </para>
	/// </summary>
	/// <seealso cref="ComponentLayout.ComponentSpacing"/>
	/// <seealso cref="ComponentLayout.Style"/>
	/// <seealso cref="ComponentLayout.PreferredSize"/>
	/// <seealso cref="ComponentLayout.GridSpacing"/>
	/// <seealso cref="ComponentLayout.AffectedComponentsDpKey"/>
	/// <seealso cref="ComponentLayout.ComponentIdDpKey"/>
	public class ComponentLayout : LayoutStageBase
	{
		private double m_preferredWidth;
		private double m_preferredHeight;
		private double m_gridSpacing;
		private ComponentData[] data;


		/// <summary>
		/// 	<para>
		/// Key to determine affected components for partial layout.
		/// </para>
		/// 	<para>
		/// Data providers registered for this key should provide <see cref="bool"/> instances
		/// for the nodes of the input graph. Nodes that have <b>true</b> specified for this data
		/// are considered to be part of a component that needs to be (re)layouted.
		/// </para>
		/// </summary>
		public static readonly NodeDpKey<bool> AffectedComponentsDpKey = new NodeDpKey<bool>(typeof(ComponentLayout), "AffectedComponentsDpKey");

		/// <summary>
		/// 	<para>
		/// Key to determine component ids for the individual nodes.
		/// </para>
		/// 	<para>
		/// If this key is not bound to a data provider the algorithm will divert to the
		/// <see cref="GraphConnectivity"/><b>.ConnectedComponents</b> method to determine the existing
		/// components.
		/// </para>
		/// 	<para>
		/// If this key is bound to a data provider, nodes with the same value belong to the same component.
		/// </para>
		/// </summary>
		public static readonly NodeDpKey<IComparable> ComponentIdDpKey = new NodeDpKey<IComparable>(typeof(ComponentLayout), "ComponentIdDpKey");

		private double m_componentSpacing = 45.0;
		//remember standard values
		private bool m_considerGrouping = true;
		private sbyte m_style = 1;

		private bool m_componentArrangement = true;
		private bool m_considerLabels = true;


		/// <summary>
		/// Creates a new instance with the given core layout algorithm.
		/// </summary>
		public ComponentLayout(ILayoutAlgorithm coreLayouter = null) : base(null)
		{
			CoreLayout = coreLayouter;
			setPreferredSize(400.0, 400.0);
		}

		private void setPreferredSize(double preferredWidth, double preferredHeight)
		{
			// The negated greater-than also rejects NaN for the width.
			if (!(preferredWidth > 0.0) || preferredHeight <= 0.0)
			{
				throw new ArgumentException("Width (" + preferredWidth + ") and height (" + preferredHeight + ") must be greater than 0.");
			}
			m_preferredWidth = preferredWidth;
			m_preferredHeight = preferredHeight;
		}

		/// <summary>
		/// Gets or sets the preferred size of the component arrangement.
		/// The ratio of width and height affects the arrangement of the components in rows and
		/// the packed arrangements.
		/// </summary>
		/// <value>
		/// 	<para>
		/// Preferred width and preferred height. Both dimensions must be positive (&gt;0),
		/// otherwise an <see cref="ArgumentException"/> is thrown.
		/// </para>
		/// </value>
		/// <remarks>
		/// Default <code>YDimension(400, 400)</code>.
		/// </remarks>
		/// <seealso cref="ComponentLayout.Style"/>
		public virtual YDimension PreferredSize
		{
			set
			{
				if (!(value.Width > 0.0) || value.Height <= 0.0)
				{
					throw new ArgumentException("Width (" + value.Width + ") and height (" + value.Height + ") must be greater than 0.");
				}
				m_preferredWidth = value.Width;
				m_preferredHeight = value.Height;
			}
			get
			{
				return new YDimension(m_preferredWidth, m_preferredHeight);
			}
		}

		/// <summary>
		/// Finds the different components of the input graph and returns the number of components.
		/// </summary>
		/// <param name="graph"> The graph to arrange. </param>
		/// <param name="compNumber"> The node map that maps the nodes to the component index. </param>
		/// <returns> The number of components. </returns>
		protected virtual int FindGraphComponents(LayoutGraph graph, INodeMap compNumber)
		{
			//Obtain the data provider that stores components ids.
			IDataProvider componentIdDp = graph.GetDataProvider(ComponentIdDpKey);
			if (componentIdDp != null)
			{
				ObjectArrayList compCounter = new ObjectArrayList();
				
				//Group the nodes according to their component ids in a map.
				IDictionary<object, object> groups = new HashMap();
				
				//Nodes without a component id are collected in a separate group
				groups[null] = new ObjectArrayList();
				
				//iterate over the nodes and group them according to their component ids
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node currentNode = nodeCursor.Node;
					object currentCompId = componentIdDp.Get(currentNode);
					IList<object> currentNodes = (IList<object>) groups[currentCompId]; 
					if (currentNodes == null)
					{
						currentNodes = new ObjectArrayList();
						groups[currentCompId] = currentNodes;
						//keep track of the component ids
						compCounter.Add(currentCompId);
					} 
					currentNodes.Add(currentNode); 
					nodeCursor.Next();
				}
				
				//Get the group of nodes with undefined component id and remove it from the groups map
				IList<object> undefinedGroup = (IList<object>) groups[null]; 
				groups.Remove(null);
				if (undefinedGroup.Count == 0)
				{
					//all nodes have specified component ids
					if (groups.Count < 2)
					{
						//all nodes have the same component id, return a single group containing all nodes
						INodeCursor nc = graph.GetNodeCursor();
						while (nc.Ok)
						{
							Node n = nc.Node;
							compNumber.SetInt(n, 0);
							nc.Next();
						}
						return 1;
					}
					else 
					{
						//more than one group exists, sort the component ids
						ListUtilities.SortWithComparer(compCounter, null);
						for (int i = 0; i < compCounter.Count; i++)
						{
							IToggleable groupCursor = CollectionExtensions.AsIterator<object>((IList<object>) groups[compCounter[i]]);
							while (groupCursor.IsEnabled())
							{
								Node n = (Node) groupCursor.GetValue();
								compNumber.SetInt(n, i);
							}
						}
						return compCounter.Count;
					}
				}
				else 
				{
					// there are some nodes with unspecified component ids, they are assigned according to the
					// connected components they belong to
					if (!CollectionExtensions.IsEmptyDictionary<object, object>(groups))
					{
						// Connected components are computed first, ignoring the ids. Each
						// component is then mapped to the group index of any id-carrying node in
						// it, and the last node seen wins.
						int[] groupMapping = new int[findComponentsWithUndefinedComponentIndex(graph, compNumber)];
						//initialize groupMapping
						for (int iter = 0; iter < groupMapping.Length; iter++)
						{
							groupMapping[iter] = -1;
						}
						int i;
						//store the mapping from group to index
						for (i = 0; i < compCounter.Count; i++)
						{
							IToggleable groupCursor = CollectionExtensions.AsIterator<object>((IList<object>) groups[compCounter[i]]);
							while (groupCursor.IsEnabled())
							{
								Node n = (Node) groupCursor.GetValue();
								// compNumber still holds the connected-component index here. It is
								// overwritten only in the two loops below.
								groupMapping[compNumber.GetInt(n)] = i;
							}
						}
						// components without a known group get new indices
						int notMappedIndex = compCounter.Count;
						for (int iter = 0; iter < groupMapping.Length; iter++)
						{
							if (groupMapping[iter] < 0)
							{
								groupMapping[iter] = notMappedIndex++;
							}
						}
						//first reassign components of nodes with undefined component ids
						IToggleable compIter = CollectionExtensions.AsIterator<object>(undefinedGroup);
						while (compIter.IsEnabled())
						{
							Node n = (Node) compIter.GetValue();
							// Nodes without an id are handled before the id nodes are reassigned,
							// because groupMapping is indexed by the old connected-component
							// number.
							compNumber.SetInt(n, groupMapping[compNumber.GetInt(n)]);
						}
						//now set all nodes of group compCounter[i] to i
						for (i = 0; i < compCounter.Count; i++)
						{
							IToggleable groupCursor = CollectionExtensions.AsIterator<object>((IList<object>) groups[compCounter[i]]);
							while (groupCursor.IsEnabled())
							{
								Node n = (Node) groupCursor.GetValue();
								compNumber.SetInt(n, i);
							}
						}
						// The count is the id groups plus the unmapped connected components.
						return notMappedIndex;
					}
					else 
					{
						//no node has a component id
						return findComponentsWithUndefinedComponentIndex(graph, compNumber);
					}
				}
			}
			else 
			{
				return findComponentsWithUndefinedComponentIndex(graph, compNumber);
			}
		}


		private int findComponentsWithUndefinedComponentIndex(LayoutGraph layoutGraph, INodeMap inodeMap)
		{
			if (ConsiderGrouping && GroupingSupport.IsGrouped(layoutGraph))
			{
				IDataProvider nodeIdDP = layoutGraph.GetDataProvider(GroupingKeys.NodeIdDpKey);
				IDataProvider parentNodeIdDP = layoutGraph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
				IDictionary<object, object> nodesMap = new HashMap();
				INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					nodesMap[nodeIdDP.Get(nodeCursor.Node)] = nodeCursor.Node;
					nodeCursor.Next();
				}
				EdgeList groupingEdges = new EdgeList();
				nodeCursor = layoutGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					object parentObject = parentNodeIdDP.Get(node);
					if (parentObject != null)
					{
						Node parent = (Node)nodesMap[parentObject];
						if (parent != null)
						{
							// Temporary edges from each child to its group node put a group and
							// its descendants into one connected component. They are removed right
							// after, so the graph is unchanged.
							groupingEdges.Push(layoutGraph.CreateEdge(node, parent));
						}
					}
					nodeCursor.Next();
				}
				int result = GraphConnectivity.ConnectedComponents(layoutGraph, inodeMap);
				while (groupingEdges.Count > 0)
				{
					layoutGraph.RemoveEdge(groupingEdges.PopEdge());
				}
				return result;
			}
			return GraphConnectivity.ConnectedComponents(layoutGraph, inodeMap);
		}




		public override void ApplyLayout(LayoutGraph graph)
		{
			//nothing to do here
			if (graph.Empty)
			{
				return;
			}

			//calculate the node groups
			INodeMap compNumber = graph.CreateNodeMap();
			try
			{
				LayoutGraphHider hider = new LayoutGraphHider(graph);

				//Hide all edges between nodes with different component ids
				IDataProvider grouping = graph.GetDataProvider(ComponentIdDpKey);
				if (grouping != null)
				{
					// Edges between nodes with different ids are hidden before components are
					// computed, so they cannot join two id groups into one component.
					hideEdgeBetweenDifferentGroups(hider, graph, grouping);
				}

				//Calculate what nodes comprise a component
				int numberOfComponents = FindGraphComponents(graph, compNumber);
				if (grouping != null)
				{
					// After mixed assignment, edges can still cross component indices. They are
					// hidden so no edge is given to the wrong component.
					hideEdgesBetweenDifferentComponents(hider, graph, compNumber);
				}
				data = new ComponentData[numberOfComponents];
				IDataProvider affectedComponentsDP = graph.GetDataProvider(AffectedComponentsDpKey);
				//Create the data for each component
				for (int i = 0; i < numberOfComponents; i++)
				{
					data[i] = new ComponentData();
					data[i].needsLayout = affectedComponentsDP == null;
				}
				//Insert the edges in the edge list of the appropriate component
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge e = edgeCursor.Edge;
					data[compNumber.GetInt(e.Source)].edges.Add(e);
					//Hide edges until it is time to layout the component
					if (numberOfComponents > 1)
					{
						graph.Hide(e);
					}
					edgeCursor.Next();
				}
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node n = nodeCursor.Node;
					if (affectedComponentsDP != null && affectedComponentsDP.GetBool(n))
					{
						data[compNumber.GetInt(n)].needsLayout = true;
					}
					data[compNumber.GetInt(n)].nodes.Add(n);
					//Hide nodes until it is time to layout the component
					if (numberOfComponents > 1)
					{
						graph.Hide(nodeCursor.Node);
					}
					nodeCursor.Next();
				}

				AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
				// The low five bits select the base style. Bit 32 (keep order or positions) and
				// bit 64 (remove overlaps) are flags.
				int style = (sbyte) Style & 31;
				bool multiRowStyle = style == 8 || style == 9 || style == 10 || style == 11 || style == 12 || style == 13;
				for (int i = 0; i < numberOfComponents; i++)
				{
					//check for cancel request
					abortHandler.Check();
					ComponentData groupData = data[i];
					//store center point coordinates for rearrangement and unhide the nodes of this component
					groupData.sketchOrigin.xCoord = 0.0;
					groupData.sketchOrigin.yCoord = 0.0;
					INodeCursor nc = groupData.nodes.Nodes();
					while (nc.Ok)
					{
						groupData.sketchOrigin.xCoord += graph.GetCenterX(nc.Node);
						groupData.sketchOrigin.yCoord += graph.GetCenterY(nc.Node);
						if (numberOfComponents > 1)
						{
							graph.Unhide(nc.Node);
						}
						nc.Next();
					}
					// The average center of the nodes before layout. Style 0 uses it to move the
					// component back near where it was.
					groupData.sketchOrigin.xCoord /= groupData.nodes.Count;
					groupData.sketchOrigin.yCoord /= groupData.nodes.Count;
					//Unhide edges, since this component will be layouted in this run
					if (numberOfComponents > 1)
					{
						IEdgeCursor edgesIterator = groupData.edges.Edges();
						while (edgesIterator.Ok)
						{
							graph.Unhide(edgesIterator.Edge);
							edgesIterator.Next();
						}
					}
					// CalculateBounds sees only the visible component, because the other
					// components are hidden at this point.
					Rectangle2D r = CalculateBounds(graph);
					groupData.sketchBoundingBox2D = new Rectangle2D(r.X, r.Y, r.Width, r.Height);
					if (groupData.needsLayout)
					{
						ApplyLayoutCore(graph);
					}
					r = CalculateBounds(graph);

					groupData.bounds = new YRectangle(r.X, r.Y, r.Width, r.Height);
					groupData.topologyBoundingBox2D = new Rectangle2D(r.X, r.Y, r.Width, r.Height);
					if (m_gridSpacing > 0)
					{
						// With a grid, width and height are rounded up to whole grid cells plus
						// one spare cell, then spacing is added. For example, width 30, grid 10
						// and spacing 45 give 45 + (4+1)*10 = 95.
						double width = m_componentSpacing + (Math.Ceiling((r.Width + 1.0) / m_gridSpacing) + 1.0) * m_gridSpacing;
						double height = m_componentSpacing + (Math.Ceiling((r.Height + 1.0) / m_gridSpacing) + 1.0) * m_gridSpacing;
						groupData.componentArrangementBoundingBox2D.SetFrame(r.X, r.Y, width, height);
					}
					else if (multiRowStyle)
					{
						//make sure that it works with hard integers
						groupData.componentArrangementBoundingBox2D.SetFrame(r.X, r.Y, Math.Ceiling(0.5 + r.Width + m_componentSpacing), Math.Ceiling(0.5 + r.Height + m_componentSpacing));
					}
					else
					{
						groupData.componentArrangementBoundingBox2D.SetFrame(r.X, r.Y, r.Width + m_componentSpacing, r.Height + m_componentSpacing);
					}
					//Hide edges again
					if (numberOfComponents > 1)
					{
						IEdgeCursor edgesIterator = groupData.edges.Edges();
						while (edgesIterator.Ok)
						{
							graph.Hide(edgesIterator.Edge);
							edgesIterator.Next();
						}
					}
					//store center after the layout and hide the nodes again
					INodeCursor it2 = groupData.nodes.Nodes();
					while (it2.Ok)
					{
						// targetOrigin starts at zero from the constructor and is never reset. It
						// is correct only because ComponentData is created fresh on each run.
						groupData.targetOrigin.xCoord += graph.GetCenterX(it2.Node);
						groupData.targetOrigin.yCoord += graph.GetCenterY(it2.Node);
						if (numberOfComponents > 1)
						{
							graph.Hide(it2.Node);
						}
						it2.Next();
					}
					groupData.targetOrigin.xCoord /= groupData.nodes.Count;
					groupData.targetOrigin.yCoord /= groupData.nodes.Count;
				}
				//Unhide all nodes when everything is layouted
				if (numberOfComponents > 1)
				{
					for (int i = 0; i < numberOfComponents; i++)
					{
						//Unhide nodes again
						INodeCursor nodeCursor2 = data[i].nodes.Nodes();
						while (nodeCursor2.Ok)
						{
							graph.Unhide(nodeCursor2.Node);
							nodeCursor2.Next();
						}
						//Unhide edges again
						IEdgeCursor edgeCursor2 = data[i].edges.Edges();
						while (edgeCursor2.Ok)
						{
							graph.Unhide(edgeCursor2.Edge);
							edgeCursor2.Next();
						}
					}
				}
				//Rearrange components
				if (m_componentArrangement)
				{
					NodeList[] nodes = new NodeList[numberOfComponents];
					EdgeList[] edges = new EdgeList[numberOfComponents];
					YRectangle[] boundingBoxes = new YRectangle[numberOfComponents];
					Rectangle2D[] rectangle2Ds = new Rectangle2D[numberOfComponents];
					for (int i = 0; i < numberOfComponents; i++)
					{
						nodes[i] = data[i].nodes;
						edges[i] = data[i].edges;
						boundingBoxes[i] = data[i].bounds;
						rectangle2Ds[i] = data[i].componentArrangementBoundingBox2D;
					}
					ArrangeComponents(graph, nodes, edges, boundingBoxes, rectangle2Ds);
				}
				//Unhide all hidden edges again
				if (grouping != null)
				{
					hider.UnhideAll();
				}
			}
			finally
			{
				// data is shared with the comparers and ArrangeComponents, and is cleared after
				// every run.
				data = null;
				graph.DisposeNodeMap(compNumber);
			}
		}

		/// <summary>
		/// Calculates the bounds of the currently visible part of the graph, which is the component that is
		/// currently processed.
		/// </summary>
		protected virtual Rectangle2D CalculateBounds(LayoutGraph graph)
		{
			return LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), ConsiderLabels, ConsiderLabels, true);
		}

		/// <summary>
		/// 	<para>
		/// Returns whether labels are to be considered for the arrangement.
		/// </para>
		/// 	<para>
		/// If this property is <b>true</b>, labels are considered
		/// when determining the bounding box of components. Otherwise, they are ignored.
		/// </para>
		/// </summary>
		/// <value>
		/// 	<para>
		/// Whether labels are considered in the component arrangement
		/// </para>
		/// </value>
		/// <remarks>
		/// The default value is: <b>true</b>.
		/// </remarks>
		public virtual bool ConsiderLabels
		{
			get
			{
				return m_considerLabels;
			}
			set
			{
				m_considerLabels = value;
			}
		}



		/// <summary>
		/// Arranges the laid out components.
		/// </summary>
		/// <param name="graph"> The graph </param>
		/// <param name="nodes"> The nodes of the components that have to be rearranged </param>
		/// <param name="edges"> The edges of the components that have to be rearranged </param>
		/// <param name="bbox"> The bounding box of each component. </param>
		/// <param name="boxes"> The boxes that are arranged, one for each component. </param>
		protected virtual void ArrangeComponents(LayoutGraph graph, NodeList[] nodes, EdgeList[] edges, YRectangle[] bbox, Rectangle2D[] boxes)
		{
			sbyte style = (sbyte) Style;
			bool fromSketch = (style & 32) == 32;
			int realStyle = style & 31;
			switch (realStyle)
			{
				case 0:
					for (int i = 0; i < boxes.Length; i++)
					{
						ComponentData groupData = data[i];
						// The box is moved by the shift between the pre-layout and post-layout
						// node centers, so the component returns near its sketch position.
						double translateX = groupData.sketchOrigin.xCoord - groupData.targetOrigin.xCoord;
						double translateY = groupData.sketchOrigin.yCoord - groupData.targetOrigin.yCoord;
						boxes[i].SetRect(boxes[i].X + translateX, boxes[i].Y + translateY, boxes[i].Width, boxes[i].Height);
					}
					//remove overlaps between the components
					if ((style & 64) == 64)
					{
						// Each component becomes one node of a helper graph. ShuffleLayout then
						// pushes the boxes apart, so overlaps go away with little movement.
						LayoutGraph g = new DefaultLayoutGraph();
						Node[] gNodes = new Node[data.Length];
						//create a graph that contains a node for every component
						for (int i = 0; i < data.Length; i++)
						{
							gNodes[i] = g.CreateNode();
							INodeLayout l = g.GetNodeLayout(gNodes[i]);
							l.SetSize(boxes[i].Width, boxes[i].Height);
							l.SetLocation(boxes[i].X, boxes[i].Y);
						}

						ShuffleLayout shuffle = new ShuffleLayout();
						shuffle.BarycenterMode = true;
						shuffle.SimpleMode = false;
						shuffle.MinimumNodeDistance = 0.0;
						shuffle.HorizontalOverlapCriterion = HorizontalOverlapCriterion.LessMovement;
						shuffle.ApplyLayout(g);
						for (int i = 0; i < data.Length; i++)
						{
							INodeLayout l = g.GetNodeLayout(gNodes[i]);
							boxes[i].SetFrame(l.X, l.Y, l.Width, l.Height);
						}
					}
					break;
				default:
					//arrange the components in rows
					LayoutGraphUtilities.ArrangeRectangleRows(boxes, null, m_preferredWidth / m_preferredHeight, RowAlignment.Leading);
					break;
				case 2:
					//create indexation
					int?[] indices = new int?[nodes.Length];
					// Rows are centered on the tallest component's layout height. boxes include
					// spacing and topologyBoundingBox2D does not, so the offset can be negative.
					double maxHeight = double.MinValue;
					for (int i = 0; i < indices.Length; i++)
					{
						indices[i] = i;
						maxHeight = Math.Max(maxHeight, data[i].topologyBoundingBox2D.Height);
					}

					if ((style & 32) == 32)
					{
						//sort indices according to current arrangement
						ArrayUtilities.SortArrayWithComparer(indices, new ComponentXComparer(this));
					}

					double translate = 0.0;
					for (int i = 0; i < indices.Length; i++)
					{
						int id = (int)indices[i];
						boxes[id].SetFrame(translate, (maxHeight - boxes[id].Height) * 0.5, boxes[id].Width, boxes[id].Height);
						translate += boxes[id].Width;
					}
					break;
				case 3:
					//create indexation
					int?[] indices2 = new int?[nodes.Length];
					double maxWidth = double.MinValue;
					for (int i = 0; i < indices2.Length; i++)
					{
						indices2[i] = i;
						maxWidth = Math.Max(maxWidth, data[i].topologyBoundingBox2D.Width);
					}

					if ((style & 32) == 32)
					{
						//sort indices according to current arrangement
						ArrayUtilities.SortArrayWithComparer(indices2, new ComponentYComparer(this));
					}

					double translate2 = 0.0;
					for (int i = 0; i < indices2.Length; i++)
					{
						int id = (int)indices2[i];
						boxes[id].SetFrame((maxWidth - boxes[id].Width) * 0.5, translate2, boxes[id].Width, boxes[id].Height);
						translate2 += boxes[id].Height;
					}
					break;
				case 4:
					ArrangeFields(graph, nodes, edges, bbox, boxes, false, true, fromSketch);
					break;
				case 5:
					ArrangeFields(graph, nodes, edges, bbox, boxes, false, false, fromSketch);
					break;
				case 6:
					ArrangeFields(graph, nodes, edges, bbox, boxes, true, true, fromSketch);
					break;
				case 7:
					ArrangeFields(graph, nodes, edges, bbox, boxes, true, false, fromSketch);
					break;
				case 8:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, false, MultiRowConstraint.None, RowAlignment.Leading);
					break;
				case 9:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, true, MultiRowConstraint.None, RowAlignment.Leading);
					break;
				case 10:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, false, MultiRowConstraint.Height, RowAlignment.Leading);
					break;
				case 11:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, true, MultiRowConstraint.Height, RowAlignment.Leading);
					break;
				case 12:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, false, MultiRowConstraint.Width, RowAlignment.Leading);
					break;
				case 13:
					LayoutGraphUtilities.ArrangeRectangleMultiRows(boxes, null, m_preferredWidth, m_preferredHeight, true, MultiRowConstraint.Width, RowAlignment.Leading);
					break;
			}
			//move to actual topology origin
			//when using Grid arrangement, adjust origin to be on the grid
			if (m_gridSpacing <= 0)
			{
				for (int i = 0; i < boxes.Length; i++)
				{
					SetOrigin(graph, nodes[i], edges[i], new YPoint(boxes[i].X, boxes[i].Y), bbox[i]);
				}
				return;
			}
			// snap all components to the grid
			for (int i = 0; i < boxes.Length; i++)
			{
				// The box offset is rounded down to whole grid steps relative to the component's
				// own bounds, so positions inside the component keep their grid alignment.
				double x = Math.Floor((boxes[i].X - bbox[i].X) / m_gridSpacing) * m_gridSpacing;
				double y = Math.Floor((boxes[i].Y - bbox[i].Y) / m_gridSpacing) * m_gridSpacing;
				double transformedXOrigin = bbox[i].X + x;
				double transformedYOrigin = bbox[i].Y + y;
				SetOrigin(graph, nodes[i], edges[i], new YPoint(transformedXOrigin, transformedYOrigin), bbox[i]);
			}
		}

		/// <summary>
		/// Gets or sets whether the components are rearranged after they have been laid out.
		/// </summary>
		public virtual bool ComponentArrangement
		{
			get
			{
				return m_componentArrangement;
			}
			set
			{
				m_componentArrangement = value;
			}
		}

		private sealed class ComponentXComparer : IComparer<object>
		{
			private readonly ComponentLayout outerInstance;

			public ComponentXComparer(ComponentLayout outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public int Compare(object edge1, object edge2)
			{
				// The values being compared are boxed int indices into data, not edges.
				int index1 = (int) ((int?) edge1);
				int index2 = (int) ((int?) edge2);
				return Comparers.Compare(outerInstance.data[index1].sketchOrigin.xCoord, outerInstance.data[index2].sketchOrigin.xCoord);
			}
		}

		private sealed class ComponentYComparer : IComparer<object>
		{
			private readonly ComponentLayout outerInstance;

			public ComponentYComparer(ComponentLayout outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public int Compare(object edge1, object edge2)
			{
				int index1 = (int)((int?)edge1);
				int index2 = (int)((int?)edge2);
				return Comparers.Compare(outerInstance.data[index1].sketchOrigin.yCoord, outerInstance.data[index2].sketchOrigin.yCoord);
			}
		}

		/// <summary>
		/// 	<para>
		/// Moves a component such that the upper left corner of its bounding box is placed at the given origin.
		/// </para>
		/// 	<para>
		/// Nodes, bends and edge labels of the component are translated by the same amount.
		/// </para>
		/// </summary>
		/// <param name="graph"> The layouted graph. </param>
		/// <param name="nodes"> The nodes of the component. </param>
		/// <param name="edges"> The edges of the component. </param>
		/// <param name="origin"> The origin coordinate in the final layout. </param>
		/// <param name="rectangle"> The bounding box of the component. </param>
		protected virtual void SetOrigin(LayoutGraph graph, NodeList nodes, EdgeList edges, YPoint origin, YRectangle rectangle)
		{
			//calculation the correct translation for all components
			double newX = -rectangle.X + origin.X;
			double newY = -rectangle.Y + origin.Y;
			INodeCursor nc = nodes.Nodes();
			while (nc.Ok)
			{
				Node node = nc.Node;
				YPoint p = graph.GetLocation(node);
				graph.SetLocation(node, new YPoint(p.X + newX, p.Y + newY));
				nc.Next();
			}
			IEdgeCursor ec = edges.Edges();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				// Edge points are rebuilt into a new path instead of being changed in place.
				ObjectArrayList points = new ObjectArrayList();
				ICursor pc = graph.GetPoints(edge).Cursor();
				while (pc.Ok)
				{
					YPoint p = (YPoint) pc.Current;
					points.Add(new YPoint(p.X + newX, p.Y + newY));
					pc.Next();
				}
				graph.SetPoints(edge, new YPointPath(points));
				ec.Next();
			}
			// Edge labels are stored through a data provider apart from the edge paths, so they
			// must be moved separately by the same amount.
			translateLabels(graph, nodes, edges, origin, rectangle);
		}

		/// <summary>
		/// Hides the edges whose end nodes have different non-null component ids.
		/// </summary>
		/// <param name="layoutGraphHider"> the hider </param>
		/// <param name="layoutGraph"> the graph </param>
		/// <param name="groupingDP"> a data provider setting the component ids of the nodes. </param>
		private void hideEdgeBetweenDifferentGroups(LayoutGraphHider layoutGraphHider, LayoutGraph layoutGraph, IDataProvider groupingDP)
		{
			IEdgeCursor ec = layoutGraph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				if (groupingDP.Get(e.Source) != null && groupingDP.Get(e.Target) != null && !groupingDP.Get(e.Source).Equals(groupingDP.Get(e.Target)))
				{
					layoutGraphHider.Hide(e);
				}
				ec.Next();
			}
		}

		private void hideEdgesBetweenDifferentComponents(LayoutGraphHider layoutGraphHider, LayoutGraph layoutGraph, IDataProvider groupingDP)
		{
			IEdgeCursor ec = layoutGraph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				if (groupingDP.GetInt(e.Source) != groupingDP.GetInt(e.Target))
				{
					layoutGraphHider.Hide(e);
				}
				ec.Next();
			}
		}

		/// <summary>
		/// Translates the edge labels of <code>edgeList</code> by the same amount as the component.
		/// </summary>
		/// <param name="graph"> the graph </param>
		/// <param name="nodeList"> the nodes </param>
		/// <param name="edgeList"> the edges </param>
		/// <param name="ypoint"> the target point </param>
		/// <param name="rectangle"> the bounding box of the component </param>
		private void translateLabels(LayoutGraph graph, NodeList nodeList, EdgeList edgeList, YPoint ypoint, YRectangle rectangle)
		{
			IDataProvider labelDp = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			//translate edges labels
			if (labelDp != null)
			{
				double newX = -rectangle.X + ypoint.X;
				double newY = -rectangle.Y + ypoint.Y;

				IEdgeCursor edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					LabelLayoutData[] labelLayouts = (LabelLayoutData[])labelDp.Get(edgeCursor.Edge);
					if (labelLayouts != null)
					{
						for (int i = 0; i < labelLayouts.Length; i++)
						{
							labelLayouts[i].SetLocation(labelLayouts[i].X + newX, labelLayouts[i].Y + newY);
						}
					}
					edgeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Returns the grid spacing for the rearranged component positions.
		/// If the value is greater than zero, the components are placed on a grid with this spacing.
		/// Negative values are not allowed.
		/// </summary>
		/// <value>
		/// 	<para>
		/// The grid spacing for the rearranged component positions.
		/// </para>
		/// </value>
		public virtual double GridSpacing
		{
			get
			{
				return m_gridSpacing;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Negative grid spacing value: " + value);
				}
				m_gridSpacing = value;
			}
		}

		/// <summary>
		/// Returns the space between two components.
		/// </summary>
		/// <value>
		/// 	<para>
		/// The space between two components.
		/// </para>
		/// </value>
		public virtual double ComponentSpacing
		{
			get
			{
				return m_componentSpacing;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Negative component spacing: " + value);
				}
				m_componentSpacing = value;
			}
		}


		/// <summary>
		/// 	<para>
		/// Returns a flag whether this layouter uses the given information about node grouping.
		/// </para>
		/// 	<para>
		/// If the graph is grouped and this flag is true, a group node and its descendants
		/// always belong to the same component.
		/// </para>
		/// </summary>
		/// <value>
		/// 	<para>
		/// Whether the grouping information is taken into consideration
		/// </para>
		/// </value>
		public virtual bool ConsiderGrouping
		{
			get
			{
				return m_considerGrouping;
			}
			set
			{
				m_considerGrouping = value;
			}
		}

		/// <summary>
		/// 	<para>
		/// Returns the applied arrangement style that defines the way the components are arranged.
		/// </para>
		/// 	<para>
		/// The base style may be combined with the flags for keeping the original order or positions
		/// and for removing overlaps. Unknown styles cause an <see cref="ArgumentException"/>.
		/// </para>
		/// </summary>
		public virtual ComponentArrangementStyles Style
		{
			set
			{
				// mask out possible flags
				int ordinal = (sbyte)value & 31;
				// Only base styles 0 to 13 are accepted. Bits above the low five are stored
				// without being checked.
				if (ordinal > 13)
				{
					throw new System.ArgumentException("Unknown style: " + (sbyte)value);
				}
				m_style = (sbyte) value;
			}
			get
			{
				return (ComponentArrangementStyles)m_style;
			} 
		}

		private OccupancyGrid CreateGrid(LayoutGraph graph, NodeList nodes, EdgeList edges, double stepX, double stepY, bool fill)
		{
			int minx = int.MaxValue;
			int maxx = int.MinValue;
			int miny = int.MaxValue;
			int maxy = int.MinValue;

			IDataProvider labelDp = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			Rectangle2D newRect = new Rectangle2D();
			double halfSpacing = ComponentSpacing * 0.5;
			//compute the bounding box of this component
			INodeCursor nc = nodes.Nodes();
			while (nc.Ok)
			{
				//grow width and height by the spacing to keep components apart
				INodeLayout l = graph.GetNodeLayout(nc.Node);
				// Each node is grown by half the spacing on all sides. Two components placed side
				// by side on the grid are then at least ComponentSpacing apart.
				newRect.SetFrame(l.X - halfSpacing, l.Y - halfSpacing, l.Width + halfSpacing * 2.0, l.Height + halfSpacing * 2.0);

				minx = Math.Min((int) Math.Floor(newRect.X / stepX), minx);
				miny = Math.Min((int) Math.Floor(newRect.Y / stepY), miny);
				maxx = Math.Max((int) Math.Floor((newRect.X + newRect.Width) / stepX), maxx);
				maxy = Math.Max((int) Math.Floor((newRect.Y + newRect.Height) / stepY), maxy);
				nc.Next();
			}

			//Edges ( bends are also considered)
			IEdgeCursor ec = edges.Edges();
			while (ec.Ok)
			{
				// Bend points are part of the extent, but unlike nodes they are not padded by the
				// spacing.
				IPointCursor pc = graph.GetPath(ec.Edge).Points();
				while (pc.Ok)
				{
					minx = Math.Min(minx, (int) Math.Floor(pc.Point.X / stepX));
					maxx = Math.Max(maxx, (int) Math.Floor(pc.Point.X / stepX));
					miny = Math.Min(miny, (int) Math.Floor(pc.Point.Y / stepY));
					maxy = Math.Max(maxy, (int) Math.Floor(pc.Point.Y / stepY));
					pc.Next();
				}
				ec.Next();
			}

			//Edge labels
			IEdgeCursor edgeCursor;
			// These variables are shared by the extent pass and the fill pass below.
			LabelLayoutData[] labelLayouts;
			int i;
			LabelLayoutData label;
			if (labelDp != null)
			{
				edgeCursor = edges.Edges();
				while (edgeCursor.Ok)
				{
					labelLayouts = (LabelLayoutData[]) labelDp.Get(edgeCursor.Edge);
					if (labelLayouts != null)
					{
						for (i = 0; i < labelLayouts.Length; i++)
						{
							label = labelLayouts[i];
							//grow width and height by the spacing to keep components apart
							newRect.SetFrame(label.X - halfSpacing, label.Y - halfSpacing, label.Width + halfSpacing * 2.0, label.Height + halfSpacing * 2.0);

							minx = Math.Min((int) Math.Floor(newRect.X / stepX), minx);
							miny = Math.Min((int) Math.Floor(newRect.Y / stepY), miny);
							maxx = Math.Max((int) Math.Floor((newRect.X + newRect.Width) / stepX), maxx);
							maxy = Math.Max((int) Math.Floor((newRect.Y + newRect.Height) / stepY), maxy);
						}
					}
					edgeCursor.Next();
				}
			}

			// Two cells of margin on every side. Edge cells are marked with FillRectangle(..., +1)
			// and the line walk without range checks, and the margin keeps those marks inside the
			// grid.
			minx -= 2;
			miny -= 2;
			maxx += 2;
			maxy += 2;
			OccupancyGrid grid = new OccupancyGrid(minx, miny, maxx - minx, maxy - miny);
			//Nodes
			nc = nodes.Nodes();
			while (nc.Ok)
			{
				//grow width and height by the spacing to keep components apart
				INodeLayout l = graph.GetNodeLayout(nc.Node);
				newRect.SetFrame(l.X - halfSpacing, l.Y - halfSpacing, l.Width + halfSpacing * 2.0, l.Height + halfSpacing * 2.0);
				// The exclusive end is floor(max)+1, so the cell containing the right or bottom
				// edge is occupied too.
				grid.FillRectangle((int) Math.Floor(newRect.X / stepX), (int) Math.Floor(newRect.Y / stepY), 1 + (int) Math.Floor((newRect.X + newRect.Width) / stepX), 1 + (int) Math.Floor((newRect.Y + newRect.Height) / stepY));

				nc.Next();
			}
			//Edges 
			ec = edges.Edges();
			while (ec.Ok)
			{
				ILineSegmentCursor lsc = graph.GetPath(ec.Edge).LineSegments();
				while (lsc.Ok)
				{
					LineSegment ls = lsc.LineSegment;
					MarkLineSegmentCells(grid, ls.FirstEndPoint.X, ls.FirstEndPoint.Y, ls.SecondEndPoint.X, ls.SecondEndPoint.Y, stepX, stepY);
					lsc.Next();
				}
				ec.Next();
			}
			//Edge labels
			if (labelDp != null)
			{
				edgeCursor = edges.Edges();
				while (edgeCursor.Ok)
				{
					labelLayouts = (LabelLayoutData[]) labelDp.Get(edgeCursor.Edge);
					if (labelLayouts != null)
					{
						for (i = 0; i < labelLayouts.Length; i++)
						{
							label = labelLayouts[i];
							//grow width and height by the spacing to keep components apart
							newRect.SetFrame(label.X - halfSpacing, label.Y - halfSpacing, label.Width + halfSpacing * 2.0, label.Height + halfSpacing * 2.0);
							grid.FillRectangle((int) Math.Floor(newRect.X / stepX), (int) Math.Floor(newRect.Y / stepY), 1 + (int) Math.Floor((newRect.X + newRect.Width) / stepX), 1 + (int) Math.Floor((newRect.Y + newRect.Height) / stepY));
						}
					}
					edgeCursor.Next();
				}
			}
			//Fill in holes
			if (fill)
			{
				// Filling the interior stops other components from being packed into gaps inside
				// this one.
				grid.ConnectMarkedCells();
			}
			return grid;
		}

		internal static void MarkLineSegmentCells(OccupancyGrid result, double fromX, double fromY, double toX, double toY, double stepX, double stepY)
		{
			//Get deltas
			double dx = toX - fromX;
			double dy = toY - fromY;
			//the epsilon deltas decide whether a segment is treated as horizontal or vertical
			double deltaX = 0.1;

			// The epsilon is shrunk by one decimal digit for each digit of the step. For example,
			// stepX = 25 gives i = 26, 2, so 0.1 becomes 0.001, and the Min then caps it at
			// 0.00001.
			if (stepX > 1)
			{
				for (int i = 1 + (int) LangSupport.RoundToEven(stepX); i > 0; i /= 10)
				{
					deltaX /= 10;
				}
			}
			deltaX = Math.Min(deltaX, 0.00001);
			double deltaY = 0.1;

			if (stepY > 1)
			{
				for (int i = 1 + (int) LangSupport.RoundToEven(stepY); i > 0; i /= 10)
				{
					deltaY /= 10;
				}
			}
			deltaY = Math.Min(deltaY, 0.00001);

			int startx = (int) Math.Floor(fromX / stepX);
			int starty = (int) Math.Floor(fromY / stepY);
			int endx = (int) Math.Floor(toX / stepX);
			int endy = (int) Math.Floor(toY / stepY);

			int dxInt = endx - startx;
			int dyInt = endy - starty;

			// A segment that stays in one cell column, or whose x change is below the epsilon, is
			// filled as a single vertical strip.
			if (dxInt == 0 || Math.Abs(dx) < deltaX)
			{
				//connection is vertical
				result.FillRectangle(startx, Math.Min(starty, endy), startx + 1, Math.Max(starty, endy) + 1);
				return;
			}
			if (dyInt == 0 || Math.Abs(dy) < deltaY)
			{
				//connection is horizontal
				result.FillRectangle(Math.Min(startx, endx), starty, Math.Max(startx, endx) + 1, starty + 1);
				return;
			}

			// The walk runs along the longer axis one cell at a time. In each step the cell where
			// the line enters and the cell where it leaves are marked, so a diagonal leaves no
			// gaps.
			if (Math.Abs(dx) > Math.Abs(dy))
			{
				if (startx > endx)
				{
					//move from end to start
					double slope = dy / dx;
					double y1 = toY;
					// y2 is the y value where the line crosses into the next cell
					// column.
					double y2 = ((Math.Floor(toX / stepX) + 1) * stepX - toX) * slope + toY;
					double yPerStep = stepX * slope;
					for (int x = endx; x < startx; x++)
					{
						int nodeY1 = (int) Math.Floor(y1 / stepY);
						int nodeY2 = (int) Math.Floor(y2 / stepY);
						result.SetCell(x, nodeY1, true);
						if (nodeY1 != nodeY2 && x < startx)
						{
							result.SetCell(x, nodeY2, true);
						}
						y1 = y2;
						y2 += yPerStep;
					}
					// The last column is marked at the reached y, and the exact start cell is
					// marked too, so both ends of the segment are covered.
					int endCell = (int) Math.Floor(y1 / stepY);
					result.SetCell(startx, endCell, true);
					if (endCell != starty)
					{
						result.SetCell(startx, starty, true);
					}
				}
				else
				{
					//move from start to end
					double slope = dy / dx;
					double y1 = fromY;
					double y2 = ((Math.Floor(fromX / stepX) + 1) * stepX - fromX) * slope + fromY;
					double yPerStep = stepX * slope;
					for (int x = startx; x < endx; x++)
					{
						int nodeY1 = (int) Math.Floor(y1 / stepY);
						int nodeY2 = (int) Math.Floor(y2 / stepY);
						result.SetCell(x, nodeY1, true);
						if (nodeY1 != nodeY2)
						{
							result.SetCell(x, nodeY2, true);
						}
						y1 = y2;
						y2 += yPerStep;
					}
					int endCell = (int) Math.Floor(y1 / stepY);
					result.SetCell(endx, endCell, true);
					if (endCell != endy)
					{
						result.SetCell(endx, endy, true);
					}
				}
			}
			else
			{
				if (starty > endy)
				{
					//move from end to start
					double slope = dx / dy;
					double x1 = toX;
					double x2 = ((Math.Floor(toY / stepY) + 1) * stepY - toY) * slope + toX;
					double xPerStep = stepY * slope;
					for (int y = endy; y < starty; y++)
					{
						int nodeX1 = (int) Math.Floor(x1 / stepX);
						int nodeX2 = (int) Math.Floor(x2 / stepX);
						result.SetCell(nodeX1, y, true);
						if (nodeX1 != nodeX2)
						{
							result.SetCell(nodeX2, y, true);
						}
						x1 = x2;
						x2 += xPerStep;
					}
					int endCell = (int) Math.Floor(x1 / stepX);
					result.SetCell(endCell, starty, true);
					if (endCell != startx)
					{
						result.SetCell(startx, starty, true);
					}
				}
				else
				{
					//move from start to end
					double slope = dx / dy;
					double x1 = fromX;
					double x2 = ((Math.Floor(fromY / stepY) + 1) * stepY - fromY) * slope + fromX;
					double xPerStep = stepY * slope;
					for (int y = starty; y < endy; y++)
					{
						int nodeX1 = (int) Math.Floor(x1 / stepX);
						int nodeX2 = (int) Math.Floor(x2 / stepX);
						result.SetCell(nodeX1, y, true);
						if (nodeX1 != nodeX2)
						{
							result.SetCell(nodeX2, y, true);
						}
						x1 = x2;
						x2 += xPerStep;
					}
					int endCell = (int) Math.Floor(x1 / stepX);
					result.SetCell(endCell, endy, true);
					if (endCell != endx)
					{
						result.SetCell(endx, endy, true);
					}
				}
			}
		}

		protected virtual void ArrangeFields(LayoutGraph graph, NodeList[] nodes, EdgeList[] edges, YRectangle[] bbox, Rectangle2D[] boxes, bool circular, bool fill, bool fromSketch)
		{
			double stepX;
			double stepY;
			if (GridSpacing > 0)
			{
				// Steps of 10 or less are raised to the smallest multiple of GridSpacing that is
				// at least 10, which keeps cell counts down and snaps components to the grid. For
				// example, GridSpacing 3 gives factor 4 and step 12.
				if (GridSpacing > 10)
				{
					stepX = GridSpacing;
					stepY = GridSpacing;
				}
				else
				{
					int factor = (int) Math.Ceiling(10 / GridSpacing);
					if (factor < 1)
					{
						factor = 1;
					}
					stepX = stepY = GridSpacing * factor;
				}
			}
			else
			{
				// Without a grid, the cell size follows the spacing but is never below 25.
				stepX = stepY = Math.Max(ComponentSpacing, 25.0);
			}
			PackingItem[] items = new PackingItem[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
			{
				items[i] = new PackingItem();
				items[i].index = i;
				items[i].grid = CreateGrid(graph, nodes[i], edges[i], stepX, stepY, fill);
				items[i].gridArea = items[i].grid.cells.Cardinality();
			}
			// Larger components are placed first. The largest one becomes the buffer, stays where
			// it is, and gets no SetOrigin call.
			ArrayUtilities.SortArrayWithComparer(items, new PackingItemComparer());
			// Every other grid is merged into the buffer as it is placed, so the buffer is the
			// growing packed area.
			OccupancyGrid buffer = items[0].grid;
			for (int i = 1; i < items.Length; i++)
			{
				PackingItem entry = items[i];
				int x;
				int y;
				if (fromSketch)
				{
					YRectangle rec = bbox[entry.index];
					// With fromSketch, each component aims for the cell of its own laid-out
					// center. Otherwise it aims for the center of what is packed so far.
					x = (int) LangSupport.RoundToLong((rec.X + rec.Width * 0.5) / stepX);
					y = (int) LangSupport.RoundToLong((rec.Y + rec.Height * 0.5) / stepY);
				}
				else
				{
					x = buffer.originX + buffer.width / 2;
					y = buffer.originY + buffer.height / 2;
				}
				entry.grid.PlaceRelativeTo(buffer, x, y, m_preferredWidth / m_preferredHeight, circular);
				int j = entry.index;
				// The grid moved by whole cells, so the component moves by offset times step and
				// stays aligned to the cell raster.
				SetOrigin(graph, nodes[j], edges[j], new YPoint(bbox[j].X + entry.grid.GetOffsetX() * stepX, bbox[j].Y + entry.grid.GetOffsetY() * stepY), bbox[j]);
				// The grid was merged into the buffer, so the item no longer needs its own copy.
				entry.grid = null;
			}
		}

		/// <summary>
		/// Stores the nodes, edges, centers and bounding boxes of a single component.
		/// </summary>
		internal sealed class ComponentData
		{
			// stores the node collection of this component
			internal NodeList nodes;
			// stores the edge collection of this component
			internal EdgeList edges;
			internal Point2D targetOrigin;
			internal Rectangle2D topologyBoundingBox2D;
			internal Point2D sketchOrigin;
			internal Rectangle2D sketchBoundingBox2D;
			internal Rectangle2D componentArrangementBoundingBox2D;
			// stores the bounding box of this component
			internal YRectangle bounds;
			//remember whether this component is to be affected by relayout
			internal bool needsLayout = true;

			public ComponentData()
			{
				nodes = new NodeList();
				edges = new EdgeList();
				targetOrigin = new Point2D();
				topologyBoundingBox2D = new Rectangle2D();
				sketchOrigin = new Point2D();
				sketchBoundingBox2D = new Rectangle2D();
				componentArrangementBoundingBox2D = new Rectangle2D();
			}
		}

		/// <summary>
		/// 	<para>
		/// Stores the cells of a raster that are occupied by a component.
		/// </para>
		/// 	<para>
		/// The cells are stored row by row in a <code>BitVector</code>. Grids can be moved and merged
		/// into each other without overlapping occupied cells.
		/// </para>
		/// </summary>
		internal sealed class OccupancyGrid
		{

			internal int width;

			internal int height;

			internal int originX;

			internal int originY;

			internal int offsetX;

			internal int offsetY;

			internal BitVector cells;


			internal OccupancyGrid(int x, int y, int width, int height)
			{
				this.width = width;
				this.height = height;

				this.originX = x;
				this.offsetX = 0;

				this.originY = y;
				this.offsetY = 0;

				this.cells = new BitVector(width * height);
			}

			internal int GetOffsetX()
			{
				return offsetX;
			}

			internal int GetOffsetY()
			{
				return offsetY;
			}

			internal void FillRectangle(int fromX, int fromY, int toX, int toY)
			{
				for (int y = fromY; y < toY; y++)
				{
					SetCellRange(fromX, toX, y, true);
				}
			}

			internal void ConnectMarkedCells()
			{
				// Per-row horizontal extent and per-column vertical extent of the occupied cells.
				// Holes are filled only where both extents cover a cell.
				int[] xMin = new int[height];
				int[] xMax = new int[height];

				int[] yMin = new int[width];
				int[] yMax = new int[width];

				int i0;
				for (i0 = 0; i0 < xMin.Length; i0++)
				{
					xMin[i0] = width;
					xMax[i0] = -1;
				}

				int i1;
				for (i1 = 0; i1 < yMin.Length; i1++)
				{
					yMin[i1] = height;
					yMax[i1] = -1;
				}

				int i = cells.NextSetBit(0);
				int dx;
				int dy;
				while (i >= 0)
				{
					// Converts the bit index to local column and row.
					dx = i % width;
					dy = i / width;
					xMin[dy] = Math.Min(xMin[dy], dx);
					yMin[dx] = Math.Min(yMin[dx], dy);
					xMax[dy] = Math.Max(xMax[dy], dx);
					yMax[dx] = Math.Max(yMax[dx], dy);
					i = cells.NextSetBit(i + 1);
				}

				int rowStart = 0;
				for (int curY = 0; curY < height; curY++)
				{
					// Columns between the leftmost and rightmost occupied cell of the row are
					// candidates for filling. Rows without occupied cells keep xMin = width and
					// xMax = -1, so this loop is skipped for them.
					for (int curX = xMin[curY]; curX < xMax[curY]; curX++)
					{
						if (yMin[curX] <= curY && yMax[curX] >= curY)
						{
							// A column takes part in the run only where this row lies between its
							// topmost and bottommost occupied cell, so filled cells are inside the
							// component's outline in both directions.
							int nextX = curX + 1;
							// The scan stops at the first column whose vertical span no longer
							// covers this row. It has no upper bound of its own and relies on such
							// a column appearing before the end of the row.
							for (; yMin[nextX] <= curY; nextX++)
							{
								if (yMax[nextX] < curY)
								{
									break;
								}
							}
							// Rows start at multiples of width, so rowStart plus a column index
							// addresses the cell directly.
							cells.SetRange(rowStart + curX, rowStart + nextX);
						}
					}
					rowStart = rowStart + width;
				}
			}

			internal void PlaceRelativeTo(OccupancyGrid target, int middleX, int middleY, double aspectRatio, bool circle)
			{
				int centerX = originX + width / 2;
				int centerY = originY + height / 2;
				// The grid is first centered on (middleX, middleY). Every later attempt is
				// relative to that center.
				Shift(middleX - centerX, middleY - centerY);
				if (circle)
				{
					// Rings of growing radius are tried until one has a free spot. This stops
					// because a ring large enough always lies clear of the target.
					for (int spiral = 0; !TryPlaceInSpiral(target, 0, 0, spiral); spiral++)
					{
					}
				}
				else if (!TryPosition(target, 0, 0))
				{
					int dx = 0;
					int dy = 0;
					bool placed = false;
					while (!placed)
					{
						// Chooses whether to grow the search ring in x or in y by comparing how
						// far each choice would move the ring's proportions from aspectRatio. A
						// ratio below 1 is inverted so both deviations are at least 1. In the
						// first round dy is 0, so this division gives infinity and dy is grown
						// first.
						double widthDeviation = (double)(dx + 1) / (double)dy / aspectRatio;
						double heightDeviation = (double)dx / (double)(dy + 1) / aspectRatio;
						if (widthDeviation < 1)
						{
							widthDeviation = 1 / widthDeviation;
						}
						if (heightDeviation < 1)
						{
							heightDeviation = 1 / heightDeviation;
						}
						if (widthDeviation < heightDeviation)
						{
							dx++;
							// The new column at distance dx is tried on both sides, first at the
							// center row and then at rows moving outward up to dy.
							placed = TryPosition(target, -dx, 0) || TryPosition(target, dx, 0);
							for (int i = 1; i <= dy && !placed; i++)
							{
								placed = TryPosition(target, -dx, -i) || TryPosition(target, -dx, i) || TryPosition(target, dx, -i) || TryPosition(target, dx, i);
							}
						}
						else
						{
							dy++;
							// Same as above for the new row at distance dy, moving outward along x
							// up to dx.
							placed = TryPosition(target, 0, -dy) || TryPosition(target, 0, dy);
							for (int i = 1; i <= dx && !placed; i++)
							{
								placed = TryPosition(target, i, -dy) || TryPosition(target, i, dy) || TryPosition(target, -i, -dy) || TryPosition(target, -i, dy);
							}
						}
					}
				}
				// The placed grid is merged into the target, so later components avoid its cells.
				target.MergeFrom(this);
			}

			internal bool TryPlaceInSpiral(OccupancyGrid target, int x, int y, int i)
			{
				if (i == 0)
				{
					return TryPosition(target, x, y);
				}
				// A midpoint circle walk over one octant of radius i. Each step tries the 8
				// symmetric points, so about a full ring of cells around (x, y) is probed.
				int X = i;
				int Y = 0;

				int radi = i * i;
				int err = radi;
				while (X >= Y)
				{
					if (TryPosition(target, x + X, y + Y))
					{
						return true;
					}
					if (TryPosition(target, x + X, y - Y))
					{
						return true;
					}
					if (TryPosition(target, x - X, y + Y))
					{
						return true;
					}
					if (TryPosition(target, x - X, y - Y))
					{
						return true;
					}
					if (TryPosition(target, x + Y, y + X))
					{
						return true;
					}
					if (TryPosition(target, x + Y, y - X))
					{
						return true;
					}
					if (TryPosition(target, x - Y, y + X))
					{
						return true;
					}
					if (TryPosition(target, x - Y, y - X))
					{
						return true;
					}
					//mid step optimization
					if (err < radi)
					{
						err += 1 + 2 * Y;
						Y++;
					}
					else
					{
						err += 2 - 2 * X + 2 * Y;
						X--;
						Y++;
					}
				}
				return false;
			}

			private bool TryPosition(OccupancyGrid target, int dx, int dy)
			{
				// The origin is moved first so Overlaps tests the candidate position. It is rolled
				// back on failure, so a failed attempt leaves the grid unchanged.
				originX += dx;
				originY += dy;
				if (!Overlaps(target))
				{
					// offsetX and offsetY collect every accepted move. ArrangeFields multiplies
					// them by the step size to translate the component.
					offsetX += dx;
					offsetY += dy;
					return true;
				}
				originX -= dx;
				originY -= dy;
				return false;
			}

			public void SetCell(int x, int y, bool value)
			{
				int pos;
				if (x >= originX && x < originX + width && y >= originY && y < originY + height)
				{
					// Cells are stored row by row. For example, with originX = -2, originY = 3 and
					// width 10, cell (1, 4) is at (4-3)*10 + 1+2 = 13.
					pos = (y - originY) * width + x - originX;
					if (value)
					{
						cells.Set(pos);
						return;
					}
				}
				else
				{
					// Writing outside the grid throws. CreateGrid therefore sizes the grid with a
					// two-cell margin before it marks any cell.
					throw new System.IndexOutOfRangeException();
				}
				cells.Clear(pos);
			}


			public void SetCellRange(int fromX, int toX, int y, bool value)
			{
				int start;
				int end;
				// toX is exclusive, so a range may reach the right edge.
				if (fromX >= originX && toX <= originX + width && y >= originY && y < originY + height)
				{
					start = (y - originY) * width + fromX - originX;
					end = (y - originY) * width + toX - originX;
					if (value)
					{
						cells.SetRange(start, end);
						return;
					}
				}
				else
				{
					throw new System.IndexOutOfRangeException();
				}
				cells.ClearRange(start, end);
			}

			/// <summary>
			/// Moves this grid by the given amount.
			/// </summary>
			public void Shift(int dx, int dy)
			{
				originX += dx;
				originY += dy;

				offsetX += dx;
				offsetY += dy;
			}

			/// <summary>
			/// Merges the occupied cells of the given grid into this grid.
			/// </summary>
			public void MergeFrom(OccupancyGrid source)
			{
				//enlarge this grid if needed
				if (source.originX < originX || source.originX >= originX + width || source.originY < originY || source.originY >= originY + height || source.originX + source.width > originX + width || source.originY + source.height > originY + height)
				{
					int minX = Math.Min(source.originX, originX);
					int minY = Math.Min(source.originY, originY);
					int maxX = Math.Max(source.originX + source.width, originX + width);
					int maxY = Math.Max(source.originY + source.height, originY + height);
					Resize(minX, minY, maxX, maxY);
				}

				int i = source.cells.NextSetBit(0);
				while (i >= 0)
				{
					int cellX = i % source.width + source.originX;
					int cellY = i / source.width + source.originY;
					// The source cell is moved to global coordinates and then into this grid's
					// row-major index.
					int newPos = cellX - originX + (cellY - originY) * width;
					cells.Set(newPos);
					i = source.cells.NextSetBit(i + 1);
				}
			}

			internal void Resize(int minX, int minY, int maxX, int maxY)
			{
				// Bits are copied through global coordinates, so cells keep their place when the
				// origin moves.
				int newWidth = maxX - minX;
				BitVector newCells = new BitVector(newWidth * (maxY - minY));
				int i = cells.NextSetBit(0);
				while (i >= 0)
				{
					int x = i % width + originX;
					int y = i / width + originY;
					newCells.Set(x - minX + (y - minY) * newWidth);
					i = cells.NextSetBit(i + 1);
				}
				cells = newCells;
				originX = minX;
				originY = minY;
				width = newWidth;
				height = maxY - minY;
			}

			/// <summary>
			/// Returns whether an occupied cell of this grid coincides with an occupied cell of the given grid.
			/// </summary>
			public bool Overlaps(OccupancyGrid target)
			{
				if (target.originX < originX + width && target.originY < originY + height && target.originX + target.width > originX && target.originY + target.height > originY)
				{
					// The two grids are walked in parallel across their common window, each
					// jumping ahead to its next occupied cell, in row-major order. The walk ends
					// at the first cell occupied in both grids.
					OccupancyGrid first = this;
					OccupancyGrid second = target;
					int fromX = Math.Max(first.originX, second.originX);
					int toX = Math.Min(first.originX + first.width, second.originX + second.width);

					int fromY = Math.Max(first.originY, second.originY);
					// Only cells inside the shared rectangle fromX..toX, fromY..toY can collide;
					// set bits outside it are skipped by FindNextFreeCell.
					int toY = Math.Max(first.originY + first.height, second.originY + second.height);

					if (fromX < toX && fromY < toY)
					{
						int firstIndex = first.FindNextFreeCell(fromX, fromY, fromX, fromY, toX, toY);
						int secondIndex = second.FindNextFreeCell(fromX, fromY, fromX, fromY, toX, toY);
						while (firstIndex >= 0)
						{
							// Once one grid has no occupied cell left in the window, no collision
							// remains.
							if (secondIndex < 0)
							{
								return false;
							}
							int x1 = firstIndex % first.width + first.originX;
							int x2 = secondIndex % second.width + second.originX;
							int y1 = firstIndex / first.width + first.originY;
							int y2 = secondIndex / second.width + second.originY;
							if (y1 == y2)
							{
								if (x1 == x2)
								{
									return true;
								}
								// The grid that is behind in row-major order jumps to the other
								// grid's cell, so neither grid is rescanned from the start.
								if (x1 < x2)
								{
									firstIndex = first.FindNextFreeCell(x2, y2, fromX, fromY, toX, toY);
								}
								else
								{
									secondIndex = second.FindNextFreeCell(x1, y1, fromX, fromY, toX, toY);
								}
							}
							else if (y1 < y2)
							{
								firstIndex = first.FindNextFreeCell(x2, y2, fromX, fromY, toX, toY);
							}
							else
							{
								secondIndex = second.FindNextFreeCell(x1, y1, fromX, fromY, toX, toY);
							}
						}
						return false;
					}
					return false;
				}
				return false;
			}

			internal static int FindFirstCellInRange(OccupancyGrid grid, int startX, int startY, int minX, int minY, int maxX, int maxY)
			{
				// Converts the global start cell to a local row-major index. The range bounds are
				// made local as well.
				int pos = startX - grid.originX + (startY - grid.originY) * grid.width;
				minX -= grid.originX;
				maxX -= grid.originX;
				minY -= grid.originY;
				maxY -= grid.originY;
				bool inRange = pos >= 0 && pos % grid.width >= minX && pos % grid.width < maxX && pos / grid.width >= minY && pos / grid.width < maxY;
				while (true)
				{
					if (!inRange)
					{
						// A position left of the range jumps to the range's left edge in the same
						// row. A position right of it jumps to column 0 of the next row, and the
						// check on the next pass moves it on to minX.
						if (pos % grid.width < minX)
						{
							pos += minX - pos % grid.width;
						}
						else
						{
							pos += grid.width - pos % grid.width;
						}
					}
					pos = grid.cells.NextSetBit(pos);
					if (pos < 0)
					{
						return -1;
					}
					inRange = pos % grid.width >= minX && pos % grid.width < maxX && pos / grid.width >= minY && pos / grid.width < maxY;
					if (inRange)
					{
						return pos;
					}
				}
			}

			/// <summary>
			/// Returns the index of the next occupied cell at or after the given start cell that lies within the given range,
			/// or <code>-1</code> if there is none.
			/// </summary>
			public int FindNextFreeCell(int startX, int startY, int minX, int minY, int maxX, int maxY)
			{
				int pos = startX - originX + (startY - originY) * width;
				minX -= originX;
				maxX -= originX;
				minY -= originY;
				maxY -= originY;
				bool inRange = pos >= 0 && pos % width >= minX && pos % width < maxX && pos / width >= minY && pos / width < maxY;
				while (true)
				{
					if (!inRange)
					{
						// Same skip logic as FindFirstCellInRange, working on this grid.
						if (pos % width < minX)
						{
							pos += minX - pos % width;
						}
						else
						{
							pos += width - pos % width;
						}
					}
					pos = cells.NextSetBit(pos);
					if (pos < 0)
					{
						return -1;
					}
					inRange = pos % width >= minX && pos % width < maxX && pos / width >= minY && pos / width < maxY;
					if (inRange)
					{
						return pos;
					}
				}
			}


			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			public override string ToString()
			{
				StringBuilder b = new StringBuilder(width * height + height + 1);
				int pos = 0;
				for (int curY = 0; curY < height; curY++)
				{
					for (int curX = 0; curX < width; curX++)
					{
						if (cells.Get(pos))
						{
							b.Append('#');
						}
						else
						{
							b.Append('.');
						}
						pos++;
					}
					b.Append('\n');
				}
				return "x: " + originX + " y: " + originY + "\n" + b;
			}
		}

		///<summary>
		///Holds the grid of a component during packing
		///</summary>
		internal sealed class PackingItem
		{
			internal int index;

			internal OccupancyGrid grid;

			internal int gridArea;

			public PackingItem()
			{
			}
		}

		private sealed class PackingItemComparer : IComparer<object>
		{
			public PackingItemComparer()
			{
			}

			public int Compare(object edge1, object edge2)
			{
				PackingItem item1 = (PackingItem) edge1;
				// The arguments are reversed on purpose, so items sort by descending occupied-cell
				// count.
				return Comparers.CompareInts(((PackingItem) edge2).gridArea, item1.gridArea);
			}
		}

	}

}
