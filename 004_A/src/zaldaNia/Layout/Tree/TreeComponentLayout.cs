/*
 * Lays out a graph whose tree-shaped parts are placed separately. When the graph is not a tree,
 * each tree node list with more than two nodes is laid out alone by the tree core layout. It is
 * then replaced by a dummy node of the tree's size, joined to the tree's first node. The rest of
 * the graph is laid out by the core layout, with the dummies marked through DummyNodeDpKey. Each
 * tree is then moved onto its dummy's place, mirrored where the dummy lies left of or above the
 * first node, and its edges at the first node get a bend toward the connector direction. A graph
 * that already is a tree goes straight to the tree core layout.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Tree
{
	public class TreeComponentLayout : ILayoutAlgorithm,ILayoutStage
	{
		/// <summary>
		/// Registered only for the duration of the core layout call in ApplyLayoutUsingDummies;
		/// true exactly for the dummy nodes that stand in for trees.
		/// </summary>
		public static readonly NodeDpKey<bool> DummyNodeDpKey = new NodeDpKey<bool>(typeof(TreeComponentLayout),"DummyNodeDpKey");
		/// <summary>
		/// Not set by the constructor, so it has to be assigned through CoreLayout before
		/// ApplyLayout reaches the non-tree case.
		/// </summary>
		private ILayoutAlgorithm coreLayout;
		/// <summary>
		/// Lays out each tree component alone, and also the whole graph when the graph already is a
		/// tree.
		/// </summary>
		private ILayoutAlgorithm treeComponentCoreLayout;
		/// <summary>
		/// When true, ApplyLayout may flip the finished drawing on either axis, depending on the
		/// node-count balance of mirrored trees.
		/// </summary>
		private bool optimizeOrientation;
		/// <summary>
		/// Switches the tree test and tree splitting to the undirected variants, which also makes
		/// ApplyLayout supply roots through SelectedRootDpKey.
		/// </summary>
		private bool considerUndirectedTrees;
		
		public TreeComponentLayout(ILayoutAlgorithm treeCoreLayouter)
		{
			if (treeCoreLayouter == null)
			{
				throw new ArgumentException();
			}
			treeComponentCoreLayout = treeCoreLayouter;
		}
		
		public virtual void ApplyLayout(LayoutGraph graph)
		{
			// Created only when a self-loop exists; later, being non-null is what tells
			// ApplyLayout that self-loops were hidden.
			LayoutGraphHider layoutGraphHider = null;
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (edge.SelfLoop)
				{
					if (layoutGraphHider == null)
					{
						layoutGraphHider = new LayoutGraphHider(graph);
					}
					layoutGraphHider.Hide(edge);
				}
				edgeCursor.Next();
			}
			// Self-loops are hidden first so they do not stop the graph from counting as a tree.
			if ((!considerUndirectedTrees) ? !Trees.IsRootedTree(graph) : !Trees.IsTree(graph))
			{
				if (layoutGraphHider != null)
				{
					layoutGraphHider.UnhideAll();
				}
				INodeMap nodeMap = null;
				NodeList[] array;
				if (considerUndirectedTrees)
				{
					array = Trees.GetUndirectedTreeNodes(graph);
					// A temporary root map is added only when the caller supplied none; it marks
					// each component's first node as root and is removed at the end.
					if (graph.GetDataProvider(TreeLayout.SelectedRootDpKey)==null)
					{
						nodeMap = graph.CreateNodeMap();
						graph.AddDataProvider(TreeLayout.SelectedRootDpKey,nodeMap);
					}
				}
				else
				{
					array = Trees.GetTreeNodes(graph);
				}
				// Everything is hidden so that each tree can be unhidden and laid out alone by the
				// tree core layout.
				LayoutGraphHider nodesHider = new LayoutGraphHider(graph);
				IObjectSet dummyNodes = new HashSet();
				EdgeList[] edgeListArray = Trees.GetTreeEdges(graph,array);
				System.Collections.Generic.IList<object> subgraphs = new ObjectArrayList();
				nodesHider.HideAll();
				for (int i = 0; i < array.Length; i++)
				{
					NodeList nodes = array[i];
					EdgeList edgeList = edgeListArray[i];
					// Lists of two nodes or fewer get no dummy and stay in the graph for the core
					// layout.
					if (nodes.Count > 2)
					{
						LayoutGraphHider.UnhideSubgraph(graph,edgeList.Edges());
						// Taken before the tree layout runs; the dummy is placed at this box's
						// top-left corner.
						IntRectangle subGraphBBox = graph.GetBoundingBoxInternal();
						if (nodeMap != null)
						{
							nodeMap.SetBool(nodes.FirstNode(),true);
						}
						treeComponentCoreLayout.ApplyLayout(graph);
						// x1 and y2 collect minimum X and Y, y1 and y2D maximum X and Y. The
						// cursor is advanced once first, so the first node, which stays in the
						// remaining graph, is left out of the bounds.
						double x2 = double.MaxValue;
						double y2 = double.MaxValue;
						double x1 = x2;
						double x2D = double.MinValue;
						double y2D = double.MinValue;
						double y1 = x2D;
						INodeCursor nodesCursor = nodes.Nodes();
						nodesCursor.Next();
						while (nodesCursor.Ok)
						{
							INodeLayout nodeLayout = graph.GetNodeLayout(nodesCursor.Node);
							x1 = Math.Min(x1,nodeLayout.X);
							y2 = Math.Min(y2,nodeLayout.Y);
							y1 = Math.Max(y1,nodeLayout.X + nodeLayout.Width);
							y2D = Math.Max(y2D,nodeLayout.Y + nodeLayout.Height);
							nodesCursor.Next();
						}
						// Bends count toward the bounds, so the dummy covers the edge routes as
						// well as the nodes.
						IEdgeCursor cursor = edgeList.Edges();
						while (cursor.Ok)
						{
							IEdgeLayout edgeLayout = graph.GetEdgeLayout(cursor.Edge);
							for (int j = 0; j < edgeLayout.PointCount(); j++)
							{
								YPoint point = edgeLayout.GetPoint(j);
								x1 = Math.Min(x1,point.XValue);
								y2 = Math.Min(y2,point.YValue);
								y1 = Math.Max(y1,point.XValue);
								y2D = Math.Max(y2D,point.YValue);
							}
							cursor.Next();
						}
						// Example: bounds from X 10 to 110 and Y 0 to 40 give a dummy of 100 by
						// 40.
						Node newNode = graph.CreateNode();
						dummyNodes.TryAdd(newNode);
						INodeLayout newNodeLayout = graph.GetNodeLayout(newNode);
						newNodeLayout.SetSize(y1 - x1,y2D - y2);
						newNodeLayout.SetLocation(subGraphBBox.left2,subGraphBBox.top2);
						// The connector keeps the dummy attached to the first node, so the core
						// layout places the dummy next to that node.
						Edge newEdge = graph.CreateEdge(nodes.FirstNode(),newNode);
						nodesHider.Hide(nodes);
						// HideAll also hides the new dummy and connector, leaving nothing shown
						// before the next tree is unhidden.
						nodesHider.HideAll();
						ComponentInfo subGraph = new ComponentInfo();
						subGraph.ConnectorEdge = newEdge;
						subGraph.DummyNode = newNode;
						subGraph.Bounds = new Rectangle2D(x1,y2,y1 - x1,y2D - y2);
						subGraph.ComponentNodes = nodes;
						subGraph.ComponentEdges = edgeListArray[i];
						subgraphs.Add(subGraph);
					}
				}
				// After this, only the tree nodes beyond each first node are hidden, so the core
				// layout sees the rest of the graph plus the dummies.
				nodesHider.UnhideAll();
				int horizontalBalance;
				int verticalBalance;
				// horizontalBalance serves only as a loop index here and is reset to zero before
				// it is used as a balance.
				for (horizontalBalance = 0; horizontalBalance < subgraphs.Count; horizontalBalance++)
				{
					INodeCursor nodesCursor = ((ComponentInfo)subgraphs[horizontalBalance]).ComponentNodes.Nodes();
					nodesCursor.Next();
					while (nodesCursor.Ok)
					{
						nodesHider.Hide(nodesCursor.Node);
						nodesCursor.Next();
					}
				}
				IDataProvider dummyDp = new DummyNodeDataProvider(dummyNodes);
				ApplyLayoutUsingDummies(graph,dummyDp);
				nodesHider.UnhideAll();
				horizontalBalance = 0;
				verticalBalance = 0;
				for (int k = 0; k < subgraphs.Count; k++)
				{
					ComponentInfo subGraph = (ComponentInfo)subgraphs[k];
					// The connector's source port is kept and becomes the first node's port on the
					// tree's edges.
					YPoint sourcePoint = graph.GetEdgeLayout(subGraph.ConnectorEdge).SourcePoint;
					IEdgeLayout edgeLayout = graph.GetEdgeLayout(subGraph.ConnectorEdge);
					bool horizontalConnector;
					// The connector counts as horizontal when its first segment spans more in X
					// than in Y. Example: source (0,0) and first bend (50,10) give horizontal.
					if (edgeLayout.PointCount() > 0)
					{
						YPoint sourcePointAbs = graph.GetSourcePointAbs(subGraph.ConnectorEdge);
						YPoint point3 = edgeLayout.GetPoint(0);
						horizontalConnector = Math.Abs(sourcePointAbs.XValue - point3.XValue) > Math.Abs(sourcePointAbs.YValue - point3.YValue);
					}
					else
					{
						YPoint sourcePointAbs2 = graph.GetSourcePointAbs(subGraph.ConnectorEdge);
						YPoint targetPointAbs = graph.GetTargetPointAbs(subGraph.ConnectorEdge);
						horizontalConnector = Math.Abs(sourcePointAbs2.XValue - targetPointAbs.XValue) > Math.Abs(sourcePointAbs2.YValue - targetPointAbs.YValue);
					}
					INodeLayout nodeLayout = graph.GetNodeLayout(subGraph.DummyNode);
					// Each point p maps to newCenter plus or minus (p minus oldCenter), which
					// moves the tree and mirrors it where needed.
					double oldCenterX = subGraph.Bounds.CenterX;
					double oldCenterY = subGraph.Bounds.CenterY;
					double newCenterX = nodeLayout.X + nodeLayout.Width / 2;
					double newCenterY = nodeLayout.Y + nodeLayout.Height / 2;
					// An axis is mirrored when the dummy end of the connector lies left of, or
					// above, the first node's end.
					bool mirrorX = graph.GetTargetPointAbs(subGraph.ConnectorEdge).XValue < graph.GetSourcePointAbs(subGraph.ConnectorEdge).XValue;
					bool mirrorY = graph.GetTargetPointAbs(subGraph.ConnectorEdge).YValue < graph.GetSourcePointAbs(subGraph.ConnectorEdge).YValue;
					graph.RemoveEdge(subGraph.ConnectorEdge);
					// Weighted by node count. Example: a 5-node tree mirrored in X subtracts 5
					// from horizontalBalance, while an unmirrored one adds 5.
					horizontalBalance += mirrorX ? -subGraph.ComponentNodes.Count : subGraph.ComponentNodes.Count;
					verticalBalance += mirrorY ? -subGraph.ComponentNodes.Count : subGraph.ComponentNodes.Count;
					INodeCursor nodesCursor = subGraph.ComponentNodes.Nodes();
					nodesCursor.Next();
					while (nodesCursor.Ok)
					{
						INodeLayout layout = graph.GetNodeLayout(nodesCursor.Node);
						double centerX = layout.X + layout.Width / 2;
						double centerY = layout.Y + layout.Height / 2;
						// Example: oldCenterX 100, newCenterX 300 and a node center of 130 give
						// 270 when mirrored and 330 otherwise.
						if (mirrorX)
						{
							centerX = newCenterX - (centerX - oldCenterX);
						}
						else
						{
							centerX = newCenterX + (centerX - oldCenterX);
						}
						if (mirrorY)
						{
							centerY = newCenterY - (centerY - oldCenterY);
						}
						else
						{
							centerY = newCenterY + (centerY - oldCenterY);
						}
						layout.SetLocation(centerX - layout.Width / 2,centerY - layout.Height / 2);
						nodesCursor.Next();
					}
					// Bends are transformed into a separate list first and then written back after
					// ClearPoints.
					System.Collections.Generic.IList<object> list = new ObjectArrayList(6);
					IEdgeCursor cursor = subGraph.ComponentEdges.Edges();
					while (cursor.Ok)
					{
						list.Clear();
						Edge edge = cursor.Edge;
						IEdgeLayout layout2 = graph.GetEdgeLayout(edge);
						for (int l = 0; l < layout2.PointCount(); l++)
						{
							YPoint point2 = layout2.GetPoint(l);
							double x = point2.XValue;
							double y = point2.YValue;
							if (mirrorX)
							{
								x = newCenterX - (x - oldCenterX);
							}
							else
							{
								x = newCenterX + (x - oldCenterX);
							}
							if (mirrorY)
							{
								y = newCenterY - (y - oldCenterY);
							}
							else
							{
								y = newCenterY + (y - oldCenterY);
							}
							list.Add(new YPoint(x,y));
						}
						layout2.ClearPoints();
						for (int m = 0; m < list.Count; m++)
						{
							YPoint yPoint = (YPoint)list[m];
							layout2.AddPoint(yPoint.XValue,yPoint.YValue);
						}
						// The port at the first node takes the connector's source port, and the
						// far port is mirrored. A bend is inserted so the edge leaves along the
						// connector direction. Example: horizontal, source (0,0) and next point
						// (50,30) insert (50,0).
						if (edge.Source == subGraph.ComponentNodes.FirstNode())
						{
							YPoint targetPoint = layout2.TargetPoint;
							layout2.TargetPoint = new YPoint(mirrorX ? -targetPoint.XValue : targetPoint.XValue,mirrorY ? -targetPoint.YValue : targetPoint.YValue);
							layout2.SourcePoint = sourcePoint;
							YPoint sourcePointAbs3 = graph.GetSourcePointAbs(edge);
							YPoint targetPointAbs2 = layout2.PointCount() > 0 ? layout2.GetPoint(0) : graph.GetTargetPointAbs(edge);
							YList pointList = graph.GetPointList(edge);
							if (horizontalConnector)
							{
								pointList.AddFirst(new YPoint(targetPointAbs2.XValue,sourcePointAbs3.YValue));
							}
							else
							{
								pointList.AddFirst(new YPoint(sourcePointAbs3.XValue,targetPointAbs2.YValue));
							}
							graph.SetPoints(edge,pointList);
						}
						else if (edge.Target == subGraph.ComponentNodes.FirstNode())
						{
							YPoint yPoint2 = layout2.SourcePoint;
							layout2.SourcePoint = new YPoint(mirrorX ? -yPoint2.XValue : yPoint2.XValue,mirrorY ? -yPoint2.YValue : yPoint2.YValue);
							layout2.TargetPoint = sourcePoint;
							YPoint targetPointAbs3 = graph.GetTargetPointAbs(edge);
							YPoint sourcePointAbs4 = layout2.PointCount() > 0 ? layout2.GetPoint(layout2.PointCount() - 1) : graph.GetSourcePointAbs(edge);
							YList pointList2 = graph.GetPointList(edge);
							if (horizontalConnector)
							{
								pointList2.AddLast(new YPoint(sourcePointAbs4.XValue,targetPointAbs3.YValue));
							}
							else
							{
								pointList2.AddLast(new YPoint(targetPointAbs3.XValue,sourcePointAbs4.YValue));
							}
							graph.SetPoints(edge,pointList2);
						}
						else
						{
							// Ports are offsets from the node center, so negating them mirrors
							// them along with the node.
							YPoint yPoint3 = layout2.SourcePoint;
							layout2.SourcePoint = new YPoint(mirrorX ? -yPoint3.XValue : yPoint3.XValue,mirrorY ? -yPoint3.YValue : yPoint3.YValue);
							YPoint yPoint4 = layout2.TargetPoint;
							layout2.TargetPoint = new YPoint(mirrorX ? -yPoint4.XValue : yPoint4.XValue,mirrorY ? -yPoint4.YValue : yPoint4.YValue);
						}
						cursor.Next();
					}
					// The connector was already removed above; removing the dummy leaves only the
					// original graph.
					graph.RemoveNode(subGraph.DummyNode);
				}
				// A negative balance means more tree nodes were mirrored than not, so the whole
				// drawing is flipped on that axis.
				if (OptimizeOrientation && (horizontalBalance < 0 || verticalBalance < 0))
				{
					INodeCursor nodesCursor2 = graph.GetNodeCursor();
					while (nodesCursor2.Ok)
					{
						Node node = nodesCursor2.Node;
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						if (horizontalBalance < 0)
						{
							// X becomes -X - width, so the box is mirrored about zero. Example: X
							// 10 with width 20 becomes -30, spanning -30 to -10.
							nodeLayout.SetLocation(-nodeLayout.X - nodeLayout.Width,nodeLayout.Y);
						}
						if (verticalBalance < 0)
						{
							nodeLayout.SetLocation(nodeLayout.X,-nodeLayout.Y - nodeLayout.Height);
						}
						// Only out-edges are visited, so each edge is flipped once. Its port
						// offsets and bends are negated like the nodes.
						IEdgeCursor seCursor2 = node.GetOutEdgeCursor(null);
						while (seCursor2.Ok)
						{
							Edge edge2 = seCursor2.Edge;
							IEdgeLayout edgeLayout2 = graph.GetEdgeLayout(edge2);
							YPoint sourcePoint2 = edgeLayout2.SourcePoint;
							edgeLayout2.SourcePoint = new YPoint(horizontalBalance < 0 ? -sourcePoint2.XValue : sourcePoint2.XValue,verticalBalance < 0 ? -sourcePoint2.YValue : sourcePoint2.YValue);
							sourcePoint2 = edgeLayout2.TargetPoint;
							edgeLayout2.TargetPoint = new YPoint(horizontalBalance < 0 ? -sourcePoint2.XValue : sourcePoint2.XValue,verticalBalance < 0 ? -sourcePoint2.YValue : sourcePoint2.YValue);
							YList pointList = graph.GetPointList(edge2);
							for (ListCell cell = pointList.FirstCell; cell != null; cell = cell.Succ())
							{
								YPoint yPoint3 = (YPoint)cell.Info;
								cell.Info = new YPoint(horizontalBalance < 0 ? -yPoint3.XValue : yPoint3.XValue,verticalBalance < 0 ? -yPoint3.YValue : yPoint3.YValue);
							}
							graph.SetPoints(edge2,pointList);
							seCursor2.Next();
						}
						nodesCursor2.Next();
					}
				}
				// The temporary root map exists only if ApplyLayout created it, so a caller's own
				// map is kept.
				if (nodeMap!=null)
				{
					graph.RemoveDataProvider(TreeLayout.SelectedRootDpKey);
					graph.DisposeNodeMap(nodeMap);
				}
				subgraphs.Clear();
			}
			else
			{
				// Graph is a tree: with no self-loops it goes straight to the tree core layout;
				// otherwise the loops are restored and SelfLoopRouter wraps that layout.
				if (layoutGraphHider == null)
				{
					treeComponentCoreLayout.ApplyLayout(graph);
					return;
				}
				layoutGraphHider.UnhideAll();
				new SelfLoopRouter(treeComponentCoreLayout).ApplyLayout(graph);
			}
		}
		
		protected virtual void ApplyLayoutUsingDummies(LayoutGraph graph, IDataProvider dummyDp)
		{
			// The dummy provider is registered only around the core layout call and removed right
			// after it.
			ILayoutAlgorithm coreLayout = CoreLayout;
			graph.AddDataProvider(DummyNodeDpKey,dummyDp);
			coreLayout.ApplyLayout(graph);
			graph.RemoveDataProvider(DummyNodeDpKey);
		}
		
		public virtual ILayoutAlgorithm CoreLayout
		{
			get
			{
				return coreLayout;
			}
			set
			{
				coreLayout = value;
			}
		}
		
		public virtual ILayoutAlgorithm TreeComponentCoreLayout
		{
			get
			{
				return treeComponentCoreLayout;
			}
			set
			{
				treeComponentCoreLayout = value;
			}
		}
		
		public virtual bool OptimizeOrientation
		{
			get
			{
				return optimizeOrientation;
			}
			set
			{
				optimizeOrientation = value;
			}
		}
		
		public virtual bool ConsiderUndirectedTrees
		{
			get
			{
				return considerUndirectedTrees;
			}
			set
			{
				considerUndirectedTrees = value;
			}
		}
		
		/// <summary>
		/// Per-tree record that links the dummy and connector to the tree's bounds before the move
		/// and to its node and edge lists.
		/// </summary>
		internal sealed class ComponentInfo
		{
			public Node DummyNode;
			public Edge ConnectorEdge;
			public Rectangle2D Bounds;
			public NodeList ComponentNodes;
			public EdgeList ComponentEdges;
		}
		
		/// <summary>
		/// Answers only boolean queries, true for nodes in the dummy set; every other accessor
		/// throws NotSupportedException.
		/// </summary>
		internal sealed class DummyNodeDataProvider : IDataProvider
		{
			private IObjectSet dummyNodes;
			
			internal DummyNodeDataProvider(IObjectSet dummyNodes)
			{
				this.dummyNodes = dummyNodes;
			}
			
			public object Get(object dataHolder)
			{
				throw new NotSupportedException("Objects not supported!");
			}
			
			public bool GetBool(object dataHolder)
			{
				return dummyNodes.Contains(dataHolder);
			}
			
			public double GetDouble(object dataHolder)
			{
				throw new NotSupportedException("doubles not supported!");
			}
			
			public int GetInt(object dataHolder)
			{
				throw new NotSupportedException("ints not supported!");
			}
		}
	}
}
