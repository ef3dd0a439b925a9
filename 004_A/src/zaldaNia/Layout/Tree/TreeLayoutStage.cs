using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// The plain layered tree arrangement ClassicTreeLayout uses for an unrotated tree without
	/// labels, groups or several parents: children in one row below their parent, the parent over
	/// the median of its children, layers <see cref="SetMinimumLayerDistance"/> and neighbouring
	/// subtrees <see cref="SetMinimumNodeDistance"/> apart. Only the core is run, on a graph that is
	/// already a directed tree.
	/// </summary>
	internal class TreeLayoutStage
	{
		private IComparer<object> comparer;
		private int edgeRoutingStyle = (int)EdgeRoutingStyle.Orthogonal;
		private double minimumLayerDistance = 20;
		private double minimumNodeDistance = 20;
		private int portStyle;

		internal virtual void SetComparer(IComparer<object> comparer)
		{
			this.comparer = comparer;
		}

		/// <summary>
		/// 0 (EdgeRoutingStyle.Plain) routes edges straight, 1 (Orthogonal) as a fork.
		/// </summary>
		internal virtual void SetEdgeRoutingStyle(int style)
		{
			edgeRoutingStyle = style;
		}

		internal virtual void SetMinimumLayerDistance(double distance)
		{
			minimumLayerDistance = distance;
		}

		internal virtual void SetMinimumNodeDistance(double distance)
		{
			minimumNodeDistance = distance;
		}

		/// <summary>
		/// The values of PortStyle: 0 node center, 1 border center, 2 distributed along the border,
		/// 3 as the port constraints say.
		/// </summary>
		internal virtual void SetPortStyle(int style)
		{
			portStyle = style;
		}

		internal virtual void ApplyLayoutCore(LayoutGraph graph)
		{
			RoutingStyle routing = edgeRoutingStyle == (int)EdgeRoutingStyle.Plain ? RoutingStyle.Straight : RoutingStyle.Fork;
			DefaultNodePlacer placer = new DefaultNodePlacer(ChildPlacement.HorizontalDownward, RootAlignment.Median, routing, minimumLayerDistance, minimumNodeDistance);
			TreeLayout treeLayout = new TreeLayout();
			treeLayout.DefaultNodePlacer = placer;
			treeLayout.DefaultLeafPlacer = placer;
			treeLayout.DefaultPortAssignment = new BorderPortAssignment(portStyle);
			if (comparer != null)
			{
				treeLayout.DefaultOutEdgeComparer = comparer;
			}
			treeLayout.ApplyLayoutCore(graph);
		}

		/// <summary>
		/// Ports for the port styles: the parent edge enters at the top center (or the center),
		/// the edges to the children leave at the bottom center, distributed along the bottom, or
		/// at the center.
		/// </summary>
		private sealed class BorderPortAssignment : IPortAssignment
		{
			private readonly int style;

			internal BorderPortAssignment(int style)
			{
				this.style = style;
			}

			public void AssignPorts(LayoutGraph graph, Node node)
			{
				switch (style)
				{
					case 1:
						new DefaultPortAssignment(PortAssignmentMode.DistributedSouth, 0.5).AssignPorts(graph, node);
						// One port for all out-edges: the bottom center.
						for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
						{
							graph.SetSourcePointRel(ec.Edge, new YPoint(0, graph.GetNodeLayout(node).Height * 0.5));
						}
						break;
					case 2:
						new DefaultPortAssignment(PortAssignmentMode.DistributedSouth, 0.5).AssignPorts(graph, node);
						break;
					case 3:
						new DefaultPortAssignment(PortAssignmentMode.PortConstraint, 0.5).AssignPorts(graph, node);
						return;
					default:
						new DefaultPortAssignment(PortAssignmentMode.None, 0.5).AssignPorts(graph, node);
						return;
				}
				Edge inEdge = node.FirstInEdge;
				if (inEdge != null)
				{
					graph.SetTargetPointRel(inEdge, new YPoint(0, -graph.GetNodeLayout(node).Height * 0.5));
				}
			}
		}
	}
}
