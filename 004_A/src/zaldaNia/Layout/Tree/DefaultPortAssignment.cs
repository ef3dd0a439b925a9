using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// The port assignment TreeLayout uses by default. The parent edge of a node and its edges to
	/// the children get their ports at the node center (<see cref="PortAssignmentMode.None"/>), at
	/// the side a port constraint names (<see cref="PortAssignmentMode.PortConstraint"/>), or
	/// distributed along one side of the node (the Distributed modes).
	/// </summary>
	/// <remarks>
	/// Out-edges with the same source group id (PortConstraintKeys.SourceGroupIdDpKey) share one
	/// port. In the distributed modes the gap between the node border and the first port is
	/// <see cref="BorderGapToPortGapRatio"/> times the gap between two ports.
	/// </remarks>
	public class DefaultPortAssignment : IPortAssignment
	{
		private PortAssignmentMode mode;

		private double borderGapToPortGapRatio;

		private bool reversedPortOrder;

		public DefaultPortAssignment() : this(PortAssignmentMode.None, 0.5)
		{
		}

		public DefaultPortAssignment(PortAssignmentMode mode) : this(mode, 0.5)
		{
		}

		public DefaultPortAssignment(PortAssignmentMode mode, double ratio)
		{
			Mode = mode;
			BorderGapToPortGapRatio = ratio;
		}

		/// <summary>
		/// Assigns the target port of the node's parent edge and the source ports of the edges to
		/// its children. The out-edges are numbered in their order (grouped edges share a
		/// number), and that number sets their position along a distributed side.
		/// </summary>
		public virtual void AssignPorts(LayoutGraph graph, Node node)
		{
			Edge inEdge = node.FirstInEdge;
			if (inEdge != null)
			{
				AssignTargetPort(graph, node, inEdge);
			}
			if (node.OutDegree == 0)
			{
				return;
			}
			IDataProvider groupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			EdgeList edges = GetGroupedOutEdges(node, groupIds);
			// The index of each edge's port and the number of ports; a null id never joins a group.
			Dictionary<Edge, int> portIndex = new Dictionary<Edge, int>();
			int portCount = 0;
			object currentId = null;
			for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
			{
				object id = GetGroupId(ec.Edge, groupIds);
				if (portCount == 0 || id == null || !id.Equals(currentId))
				{
					portCount++;
					currentId = id;
				}
				portIndex[ec.Edge] = portCount - 1;
			}
			for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
			{
				AssignSourcePort(graph, node, ec.Edge, portIndex[ec.Edge], portCount);
			}
		}

		protected virtual void AssignTargetPort(LayoutGraph graph, Node node, Edge edge)
		{
			if (mode == PortAssignmentMode.PortConstraint)
			{
				PortConstraint constraint = GetTargetPortConstraint(graph, edge);
				if (constraint != null && constraint.Strong)
				{
					// A strong constraint keeps the port where it is.
					return;
				}
				graph.SetTargetPointRel(edge, GetSidePoint(graph, node, constraint));
				return;
			}
			graph.SetTargetPointRel(edge, YPoint.Origin);
		}

		/// <summary>
		/// Sets the source port of one out-edge: index is the number of its port and portCount
		/// the number of ports along the side.
		/// </summary>
		protected virtual void AssignSourcePort(LayoutGraph graph, Node node, Edge edge, int index, int portCount)
		{
			INodeLayout layout = graph.GetNodeLayout(node);
			double width = layout.Width;
			double height = layout.Height;
			// With a reversed order the ports are mirrored through the center.
			double direction = reversedPortOrder ? -1 : 1;
			switch (mode)
			{
				case PortAssignmentMode.PortConstraint:
				{
					PortConstraint constraint = GetSourcePortConstraint(graph, edge, index);
					if (constraint != null && constraint.Strong)
					{
						return;
					}
					graph.SetSourcePointRel(edge, GetSidePoint(graph, node, constraint));
					break;
				}
				case PortAssignmentMode.DistributedNorth:
					graph.SetSourcePointRel(edge, new YPoint(direction * GetDistributedOffset(width, index, portCount), -height * 0.5));
					break;
				case PortAssignmentMode.DistributedSouth:
					graph.SetSourcePointRel(edge, new YPoint(direction * GetDistributedOffset(width, index, portCount), height * 0.5));
					break;
				case PortAssignmentMode.DistributedEast:
					graph.SetSourcePointRel(edge, new YPoint(width * 0.5, direction * GetDistributedOffset(height, index, portCount)));
					break;
				case PortAssignmentMode.DistributedWest:
					graph.SetSourcePointRel(edge, new YPoint(-width * 0.5, direction * GetDistributedOffset(height, index, portCount)));
					break;
				default:
					graph.SetSourcePointRel(edge, YPoint.Origin);
					break;
			}
		}

		/// <summary>
		/// The offset from the center of the port with the given index along a side of the given
		/// length. For example, length 100, three ports and ratio 0.5 give the border gap
		/// 0.5 * 100 / 3 = 16.7 and the port gap 33.3, so the offsets are -33.3, 0 and 33.3.
		/// </summary>
		private double GetDistributedOffset(double length, int index, int portCount)
		{
			if (portCount <= 1)
			{
				return 0;
			}
			double borderGap = borderGapToPortGapRatio * length / (portCount - 1 + 2 * borderGapToPortGapRatio);
			double portGap = (length - 2 * borderGap) / (portCount - 1);
			return borderGap + index * portGap - length * 0.5;
		}

		/// <summary>
		/// The center of the side the constraint names, relative to the node center; without a
		/// constraint or side the node center.
		/// </summary>
		private static YPoint GetSidePoint(LayoutGraph graph, Node node, PortConstraint constraint)
		{
			if (constraint == null || constraint.AtAnySide)
			{
				return YPoint.Origin;
			}
			INodeLayout layout = graph.GetNodeLayout(node);
			if (constraint.AtNorth)
			{
				return new YPoint(0, -layout.Height * 0.5);
			}
			if (constraint.AtSouth)
			{
				return new YPoint(0, layout.Height * 0.5);
			}
			if (constraint.AtEast)
			{
				return new YPoint(layout.Width * 0.5, 0);
			}
			return new YPoint(-layout.Width * 0.5, 0);
		}

		protected virtual PortConstraint GetSourcePortConstraint(LayoutGraph graph, Edge edge, int index)
		{
			return PortConstraint.GetSPC(graph, edge);
		}

		protected virtual PortConstraint GetTargetPortConstraint(LayoutGraph graph, Edge edge)
		{
			return PortConstraint.GetTPC(graph, edge);
		}

		/// <summary>
		/// The out-edges of the node such that edges with the same group id follow each other: the
		/// groups keep the order of their first edge, the edges within a group their own order.
		/// Edges without a group id stay alone.
		/// </summary>
		public static EdgeList GetGroupedOutEdges(Node node, IDataProvider groupIds)
		{
			EdgeList result = new EdgeList();
			if (groupIds == null)
			{
				for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
				{
					result.AddLast(ec.Edge);
				}
				return result;
			}
			List<object> order = new List<object>();
			Dictionary<object, List<Edge>> groups = new Dictionary<object, List<Edge>>();
			for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				object id = GetGroupId(edge, groupIds);
				if (id == null)
				{
					order.Add(edge);
					continue;
				}
				List<Edge> group;
				if (!groups.TryGetValue(id, out group))
				{
					group = new List<Edge>();
					groups[id] = group;
					order.Add(group);
				}
				group.Add(edge);
			}
			foreach (object item in order)
			{
				List<Edge> group = item as List<Edge>;
				if (group == null)
				{
					result.AddLast((Edge)item);
				}
				else
				{
					foreach (Edge edge in group)
					{
						result.AddLast(edge);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The group id of the edge, or null without a provider.
		/// </summary>
		public static object GetGroupId(Edge edge, IDataProvider groupIds)
		{
			return groupIds == null ? null : groupIds.Get(edge);
		}

		public virtual PortAssignmentMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				switch (value)
				{
					case PortAssignmentMode.None:
					case PortAssignmentMode.PortConstraint:
					case PortAssignmentMode.DistributedNorth:
					case PortAssignmentMode.DistributedSouth:
					case PortAssignmentMode.DistributedEast:
					case PortAssignmentMode.DistributedWest:
						mode = value;
						break;
					default:
						throw new ArgumentException("Unknown mode: " + value);
				}
			}
		}

		/// <summary>
		/// The gap between the node border and the first port relative to the gap between two
		/// ports; must not be negative.
		/// </summary>
		public virtual double BorderGapToPortGapRatio
		{
			get
			{
				return borderGapToPortGapRatio;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("Ratio must not be negative: " + value);
				}
				borderGapToPortGapRatio = value;
			}
		}

		public virtual bool ReversedPortOrder
		{
			get
			{
				return reversedPortOrder;
			}
			set
			{
				reversedPortOrder = value;
			}
		}
	}
}
