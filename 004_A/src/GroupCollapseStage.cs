/*
 * When the graph has groups and an OrthogonalEdgeRouter is found among the nested core layouts,
 * runs the core layout with group nodes hidden and then routes the edges at group nodes in rounds.
 * Otherwise it simply runs the core layout. ApplyLayout replaces the router's routing scope and
 * the provider under its affected-edges key with a filter, first EdgeVisibilityFilter and then
 * EdgeConnectivityFilter, and restores both at the end. Between rounds, routed edge ends are moved
 * from group nodes onto small temporary nodes, and edge maps remember the real endpoints for
 * reconnection.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router;
using YList = zaldaNia.Algorithms.YList;

// ReSharper disable once CheckNamespace
internal class GroupCollapseStage : LayoutStageBase
{
	/// <summary>
	/// Registered only while border nodes are in use; it marks the temporary nodes that stand for
	/// group outlines.
	/// </summary>
	internal static readonly NodeDpKey<bool> GroupBorderNodeKey = new NodeDpKey<bool>(typeof(GroupCollapseStage), "GroupBorderNodeDpKey");
	internal bool preserveGroupBorders;
	internal bool useGroupBorderNodes = true;

	public GroupCollapseStage() : base(null)
	{
	}

	public GroupCollapseStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
	{
	}

	public override void ApplyLayout(LayoutGraph graph)
	{
		var router = FindNodeClassifier();
		var dataProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
		if (!GroupingSupport.IsFlat(graph) && router != null)
		{
			var flag = useGroupBorderNodes;
			// Border nodes are skipped when the bend cost is zero or negative, even if
			// useGroupBorderNodes is set.
			if (router.BendCost <= 0.0)
			{
				flag = false;
			}
			// edgeMap1 and edgeMap2 hold an edge's original group source and target while a
			// temporary node stands in for that end.
			var edgeMap1 = graph.CreateEdgeMap();
			var edgeMap2 = graph.CreateEdgeMap();
			var list1 = new EdgeList();
			var list2 = new NodeList();
			var nodeMap = graph.CreateNodeMap();
			if (flag)
			{
				graph.AddDataProvider(GroupBorderNodeKey, nodeMap);
			}

			var groupingSupport = new GroupingSupport(graph);
			// An edge between two group nodes is met from both ends; this set keeps it in list1
			// only once.
			var visitedEdges = new HashSet();
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node1 = nodeCursor.Node;
				if (dataProvider.GetBool(node1))
				{
					var edgeCursor = node1.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						var edge = edgeCursor.Edge;
						if (visitedEdges.TryAdd(edge))
						{
							list1.Add(edge);
						}

						edgeCursor.Next();
					}

					list2.Add(node1);
					if (flag)
					{
						// The border node is a square with the router's minimum distance as side,
						// centered on the group layout's X/Y corner. Its self-loop bends through
						// the other three corners: X=0, Y=0, W=100, H=50 gives (100,0), (100,50),
						// (0,50).
						var newNode = graph.CreateNode();
						var nodeLayout = graph.GetLayout(node1);
						graph.SetSize(newNode, router.MinimumDistanceUnits, router.MinimumDistanceUnits);
						graph.SetCenter(newNode, nodeLayout.X, nodeLayout.Y);
						var yList = new YList();
						yList.Add(new YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y));
						yList.Add(new YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y + nodeLayout.Height));
						yList.Add(new YPoint(nodeLayout.X, nodeLayout.Y + nodeLayout.Height));
						var edge = graph.CreateEdge(newNode, newNode);
						graph.SetPoints(edge, yList);
						nodeMap.SetBool(newNode, true);
					}

					graph.Hide(node1);
				}

				nodeCursor.Next();
			}

			var scope = router.AffectedEdgesKey();
			var provider1 = graph.GetDataProvider(scope);
			var dataProvider1 = graph.GetDataProvider(router.AffectedNodesKey());
			// Keeps the original scope as a number so both filters can test it and it can be
			// restored afterwards.
			var num = (sbyte)router.RoutingScope;
			IDataProvider dp = new EdgeVisibilityFilter(num, provider1, dataProvider1, nodeMap);
			router.RoutingScope = Scope.RouteAffectedEdges;
			graph.AddDataProvider(scope, dp);
			CoreLayout.ApplyLayout(graph);
			dp = new EdgeConnectivityFilter(num, provider1, dataProvider1, nodeMap, dataProvider);
			graph.AddDataProvider(scope, dp);
			var list3 = new EdgeList(list1.Edges());
			IObjectSet nodeSet2 = new HashSet();
			var edgeList = new EdgeList();
			// Each round takes edges from list3 in order. It skips an edge if an endpoint is an
			// ancestor, or a GetDescendants result, of a hidden group endpoint already taken this
			// round. The blocked set starts empty, so the first remaining edge is always taken and
			// the loop ends once list3 is empty.
			while (true)
			{
				edgeList.Clear();
				nodeSet2.Clear();
				for (var cell = list3.FirstCell; cell != null; cell = cell.Succ())
				{
					var edge = (zaldaNia.Algorithms.Edge)cell.Info;
					if (!nodeSet2.Contains(edge.Source) && !nodeSet2.Contains(edge.Target))
					{
						if (!graph.Contains(edge.Source))
						{
							for (var parent = groupingSupport.GetParent(edge.Source); parent != null; parent = groupingSupport.GetParent(parent))
							{
								nodeSet2.TryAdd(parent);
							}

							CollectionExtensions.TryAddRange<object>(nodeSet2, groupingSupport.GetDescendants(edge.Source));
						}

						if (!graph.Contains(edge.Target))
						{
							for (var parent = groupingSupport.GetParent(edge.Target); parent != null; parent = groupingSupport.GetParent(parent))
							{
								nodeSet2.TryAdd(parent);
							}
							CollectionExtensions.TryAddRange<object>(nodeSet2, groupingSupport.GetDescendants(edge.Target));
						}

						edgeList.Add(edge);
						list3.RemoveCell(cell);
					}
				}

				if (edgeList.IsEmpty())
				{
					break;
				}

				// Unhides only this round's endpoints and edges; the other group nodes stay
				// hidden.
				var edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					var edge = edgeCursor.Edge;
					if (!graph.Contains(edge.Source))
					{
						graph.Unhide(edge.Source);
					}

					if (!graph.Contains(edge.Target))
					{
						graph.Unhide(edge.Target);
					}

					if (!graph.Contains(edge))
					{
						graph.Unhide(edge);
					}

					edgeCursor.Next();
				}

				CoreLayout.ApplyLayout(graph);
				var edgeCursor1 = edgeList.Edges();
				while (edgeCursor1.Ok)
				{
					var edge = edgeCursor1.Edge;
					// Moves the routed source end onto a 5x5 node at the path's first point and
					// sets the path again, so the edge no longer hangs on the group node that is
					// hidden again below.
					if (dataProvider.GetBool(edge.Source))
					{
						var node = graph.CreateNode();
						graph.SetSize(node, 5.0, 5.0);
						var pathList = graph.GetPathList(edge);
						graph.SetCenter(node, (YPoint)pathList.First);
						var source = edge.Source;
						graph.ChangeEdge(edge, node, edge.Target);
						graph.SetPath(edge, pathList);
						edgeMap1.Set(edge, source);
					}

					if (dataProvider.GetBool(edge.Target))
					{
						var node = graph.CreateNode();
						graph.SetSize(node, 5.0, 5.0);
						var pathList = graph.GetPathList(edge);
						graph.SetCenter(node, (YPoint)pathList.Last);
						var target = edge.Target;
						graph.ChangeEdge(edge, edge.Source, node);
						graph.SetPath(edge, pathList);
						edgeMap2.Set(edge, target);
					}
					edgeCursor1.Next();
				}

				var nodeCursor1 = list2.Nodes();
				while (nodeCursor1.Ok)
				{
					if (graph.Contains(nodeCursor1.Node))
					{
						graph.Hide(nodeCursor1.Node);
					}

					nodeCursor1.Next();
				}
			}

			var nodeCursor2 = list2.Nodes();
			while (nodeCursor2.Ok)
			{
				if (!graph.Contains(nodeCursor2.Node))
				{
					graph.Unhide(nodeCursor2.Node);
				}

				nodeCursor2.Next();
			}
			var edgeCursor2 = list1.Edges();
			while (edgeCursor2.Ok)
			{
				var edge = edgeCursor2.Edge;
				// A null map entry means this end was never moved, so the current endpoint is
				// kept.
				var node1 = (Node)edgeMap1.Get(edge);
				Node node2 = null;
				Node node3 = null;
				if (node1 == null)
				{
					node1 = edge.Source;
				}
				else
				{
					node2 = edge.Source;
				}

				var node4 = (Node)edgeMap2.Get(edge);
				if (node4 == null)
				{
					node4 = edge.Target;
				}
				else
				{
					node3 = edge.Target;
				}

				// The path is read before ChangeEdge and set again afterwards, so reconnecting
				// keeps the routed bends. The temporary end nodes are then removed.
				var pathList = graph.GetPathList(edge);
				graph.ChangeEdge(edge, node1, node4);
				graph.SetPath(edge, pathList);
				if (node2 != null)
				{
					graph.RemoveNode(node2);
				}

				if (node3 != null && node3 != node2)
				{
					graph.RemoveNode(node3);
				}

				edgeCursor2.Next();
			}

			// Removes the border nodes created at the start.
			var nodeCursor3 = graph.GetNodeCursor();
			while (nodeCursor3.Ok)
			{
				if (nodeMap.GetBool(nodeCursor3.Node))
				{
					graph.RemoveNode(nodeCursor3.Node);
				}

				nodeCursor3.Next();
			}

			router.RoutingScope = (Scope)num;
			graph.RemoveDataProvider(scope);
			if (flag)
			{
				graph.RemoveDataProvider(GroupBorderNodeKey);
			}

			// Puts back the provider that was registered under the scope key before, if there was
			// one.
			if (provider1 != null)
			{
				graph.AddDataProvider(scope, provider1);
			}

			graph.DisposeEdgeMap(edgeMap1);
			graph.DisposeEdgeMap(edgeMap2);
			graph.DisposeNodeMap(nodeMap);
			groupingSupport.Dispose();
		}
		else
		{
			CoreLayout.ApplyLayout(graph);
		}
	}

	internal virtual OrthogonalEdgeRouter FindNodeClassifier()
	{
		var iLayoutAlgorithm = CoreLayout;
		// Only algorithms that are ILayoutStage are inspected. The search follows each stage's
		// CoreLayout and returns null at the first algorithm that is not a stage.
		while (iLayoutAlgorithm is ILayoutStage stage)
		{
			if (iLayoutAlgorithm is OrthogonalEdgeRouter algorithm)
			{
				return algorithm;
			}
			iLayoutAlgorithm = stage.CoreLayout;
		}

		return null;
	}

	private sealed class EdgeVisibilityFilter : DataProviderAdapter
	{
		private readonly sbyte routingScope;
		private readonly IDataProvider affectedEdges;
		private readonly IDataProvider affectedNodes;
		private readonly INodeMap groupBorderNodes;

		public EdgeVisibilityFilter(sbyte routingScope, IDataProvider affectedEdges, IDataProvider affectedNodes, INodeMap groupBorderNodes)
		{
			this.routingScope = routingScope;
			this.affectedEdges = affectedEdges;
			this.affectedNodes = affectedNodes;
			this.groupBorderNodes = groupBorderNodes;
		}

		/// <summary>
		/// With saved scope 1, the edge must be among the saved affected edges. With scope 4, one
		/// endpoint must be an affected node, and the border check is skipped. Otherwise, edges
		/// starting at a border node, such as the outline self-loops, are rejected.
		/// </summary>
		public override bool GetBool(object dataHolder)
		{
			var edge = (zaldaNia.Algorithms.Edge)dataHolder;
			if (routingScope == 1 && !affectedEdges.GetBool(edge))
			{
				return false;
			}

			if (routingScope == 4)
			{
				if (!affectedNodes.GetBool(edge.Source) && !affectedNodes.GetBool(edge.Target))
				{
					return false;
				}
			}
			else if (groupBorderNodes.GetBool(edge.Source))
			{
				return false;
			}

			return true;
		}
	}

	private sealed class EdgeConnectivityFilter : DataProviderAdapter
	{
		private readonly sbyte routingScope;
		private readonly IDataProvider affectedEdges;
		private readonly IDataProvider affectedNodes;
		private readonly INodeMap groupBorderNodes;
		private readonly IDataProvider groupNodes;

		public EdgeConnectivityFilter(sbyte routingScope, IDataProvider affectedEdges, IDataProvider affectedNodes, INodeMap groupBorderNodes, IDataProvider groupNodes)
		{
			this.routingScope = routingScope;
			this.affectedEdges = affectedEdges;
			this.affectedNodes = affectedNodes;
			this.groupBorderNodes = groupBorderNodes;
			this.groupNodes = groupNodes;
		}

		public override bool GetBool(object dataHolder)
		{
			var edge = (zaldaNia.Algorithms.Edge)dataHolder;
			if (routingScope == 1 && !affectedEdges.GetBool(edge))
			{
				return false;
			}

			if (routingScope == 4)
			{
				if (!affectedNodes.GetBool(edge.Source) && !affectedNodes.GetBool(edge.Target))
				{
					return false;
				}
			}
			else if (groupBorderNodes.GetBool(edge.Source))
			{
				return false;
			}

			// After the same tests as EdgeVisibilityFilter, one end must also be a group node.
			return groupNodes.GetBool(edge.Source) || groupNodes.GetBool(edge.Target);
		}
	}
}
