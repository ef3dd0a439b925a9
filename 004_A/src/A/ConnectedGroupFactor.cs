using System;

namespace A
{
	/// <summary>
	/// Punishes routes that violate the minimal distance between group nodes and edges.
	/// </summary>
	internal class ConnectedGroupFactor : GroupFactor
	{
		private double penalty;
		private Node sourceNode;
		private Node targetNode;
		private RectD sourceArea;
		private RectD targetArea;
		private Grouping grouping;
		private bool enabled;

		public ConnectedGroupFactor()
		{
		}

		/// <summary>
		/// Resets all references that are valid only during the run.
		/// </summary>
		protected internal override void ResetReferences()
		{
			base.ResetReferences();
			this.sourceNode = null;
			this.targetNode = null;
			this.sourceArea = null;
			this.targetArea = null;
			this.grouping = null;
		}

		protected internal override void InitReferences(LayoutSession session)
		{
			base.InitReferences(session);
			this.grouping = session.Grouping;
		}

		protected internal override void InitRoutingReferences(RoutingContext context)
		{
			base.InitRoutingReferences(context);
			this.sourceNode = context.Path.Source;
			this.targetNode = context.Path.Target;
			this.sourceArea = context.SourceArea.Bounds;
			this.targetArea = context.TargetArea.Bounds;
			this.penalty = context.Configuration.Penalties.GroupNodeDistance;
			this.enabled = this.penalty > 0;
		}

		/// <summary>
		/// Charges the penalty once if the start cell of this segment or of the next one lies
		/// inside a group other than the source node. The last segment, whose Next is null, always
		/// costs 0.
		/// </summary>
		protected internal override double CalculateCost(RouteSegment segment)
		{
			if (!this.enabled)
			{
				return 0;
			}
			double cost = 0;
			if (segment.Next != null)
			{
				GridCell start = segment.Start;
				GridCell nextStart = segment.Next.Start;
				bool startInside = this.IsInsideOtherGroup(start);
				bool nextInside = this.IsInsideOtherGroup(nextStart);
				if (startInside || nextInside)
				{
					cost += this.penalty;
				}
			}
			return cost;
		}

		/// <summary>
		/// Adds one penalty to every entry of costs, but not to extraCosts, when the step from the
		/// segment start into cell crosses a group border in a way ViolatesGroupDistance rejects.
		/// It logs the cost even when it is zero.
		/// </summary>
		internal override void CalculateCosts(RouteSegment segment, GridCell cell, CandidateCell[] candidates, Orientation[] orientations, double[] costs, double[] extraCosts)
		{
			if (!this.enabled)
			{
				this.LogCost("punish minimal group node to edge distance", 0, false);
				return;
			}
			double cost = 0;
			if (this.ViolatesGroupDistance(segment, cell))
			{
				cost = this.penalty;
			}
			if (cost > 0)
			{
				ArrayUtils.AddToEach(costs, cost);
			}
			this.LogCost("punish minimal group node to edge distance", cost, false);
		}

		/// <summary>
		/// Only the source node is excluded, so a target group still counts. If any parent group of
		/// the cell is a group node other than the source, the result is true.
		/// </summary>
		private bool IsInsideOtherGroup(GridCell cell)
		{
			ItemIterator it = this.GetParentGroups(cell).Iterator();
			while (it.HasNext)
			{
				Node node = (Node)it.Next();
				if (this.grouping.IsGroupNode(node) && node != this.sourceNode)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks entering first. A group that is a parent of cell, but neither a parent nor a
		/// containing group of start, is being entered, and this is allowed only if the group
		/// covers the target area. It then checks leaving, using a parent of start that neither is
		/// a parent of cell nor contains cell. Only the first group found in each direction is
		/// judged.
		/// </summary>
		private bool ViolatesGroupDistance(RouteSegment segment, GridCell cell)
		{
			GridCell start = segment.Start;
			GroupSet startContaining = this.GetContainingGroups(start);
			GroupSet startParents = this.GetParentGroups(start);
			GroupSet cellParents = this.GetParentGroups(cell);
			Node enteredGroup = this.FindGroupInSecond(startParents, cellParents, startContaining);
			if (enteredGroup != null && !this.IsCoveringTargetArea(enteredGroup))
			{
				return true;
			}
			GroupSet cellContaining = this.GetContainingGroups(cell);
			Node leftGroup = this.FindGroupInFirst(startParents, cellParents, cellContaining);
			if (leftGroup == null)
			{
				return false;
			}
			bool coversSource = this.IsCoveringSourceArea(leftGroup);
			bool coversTarget = this.IsCoveringTargetArea(leftGroup);
			bool notBend = !segment.IsBend();
			// Leaving is allowed in three cases: the group does not cover the target area; or the
			// segment is straight and the group is the source node; or the segment is straight,
			// the group covers the source area and the group is the target node.
			bool allowed;
			if (!coversTarget)
			{
				allowed = true;
			}
			else if (notBend && coversTarget && leftGroup == this.sourceNode)
			{
				allowed = true;
			}
			else
			{
				allowed = notBend && coversSource && leftGroup == this.targetNode;
			}
			return !allowed;
		}

		private bool IsCoveringTargetArea(Node group)
		{
			return this.GroupBoundsContain(this.targetArea, group);
		}

		private bool IsCoveringSourceArea(Node group)
		{
			return this.GroupBoundsContain(this.sourceArea, group);
		}

		/// <summary>
		/// Grows the group bounds by the minimum distance plus the insets on each side. For
		/// example, bounds (10,10,100,50), distance 5 and all insets 2 give (3,3,114,64), which
		/// must contain the whole area.
		/// </summary>
		private bool GroupBoundsContain(RectD area, Node group)
		{
			double distance = this.Session.Settings.MinimumGroupDistance;
			RectD bounds = this.Session.Graph.GetBounds(group);
			GroupInsets insets = GroupInsets.Of(this.Session.Graph, group);
			RectD enlarged = new RectD(bounds.X - distance - insets.Left, bounds.Y - distance - insets.Top, bounds.Width + 2 * distance + insets.Left + insets.Right, bounds.Height + 2 * distance + insets.Top + insets.Bottom);
			return enlarged.Contains(area);
		}

		/// <summary>
		/// Returns the first group node in the iteration order of second that is absent from both
		/// first and third, or null if there is none.
		/// </summary>
		private Node FindGroupInSecond(GroupSet first, GroupSet second, GroupSet third)
		{
			ItemIterator it = second.Iterator();
			while (it.HasNext)
			{
				Node node = (Node)it.Next();
				if (this.grouping.IsGroupNode(node) && !first.Contains(node) && !third.Contains(node))
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors FindGroupInSecond but scans first, excluding nodes in second and third.
		/// </summary>
		private Node FindGroupInFirst(GroupSet first, GroupSet second, GroupSet third)
		{
			ItemIterator it = first.Iterator();
			while (it.HasNext)
			{
				Node node = (Node)it.Next();
				if (this.grouping.IsGroupNode(node) && !second.Contains(node) && !third.Contains(node))
				{
					return node;
				}
			}
			return null;
		}

		private GroupSet GetParentGroups(GridCell cell)
		{
			return (GroupSet)cell.Get(CellKeys.ParentGroups);
		}

		private GroupSet GetContainingGroups(GridCell cell)
		{
			return (GroupSet)cell.Get(CellKeys.ContainingGroups);
		}
	}

	/// <summary>
	/// Indexes each node of the graph, whether or not it is a group, by a rectangle of GetNodeSize
	/// centred on the node's center.
	/// </summary>
	internal class NodeGroupBoundsAdapter : GroupBoundsAdapter
	{
		public NodeGroupBoundsAdapter()
		{
		}

		public override void Initialize(LayoutSession session, RoutingSettings settings)
		{
			base.Initialize(session, settings);
			LayoutGraph graph = session.Graph;
			NodeCursor nc = graph.Nodes();
			while (nc.Ok)
			{
				Node node = nc.Node;
				SizeD size = this.GetNodeSize(graph, node);
				PointD center = graph.GetCenter(node);
				double x = center.X - size.Width * 0.5;
				// For a center of (50,40) and a size of 20x10, the rectangle is (40,35,20,10).
				double y = center.Y - size.Height * 0.5;
				this.GroupIndex.Add(new RectD(x, y, size.Width, size.Height), node);
				nc.Next();
			}
		}

		public override void InitCell(GridCell cell)
		{
			// Stores the groups found at the cell under ContainingGroups, the key that
			// ConnectedGroupFactor reads back.
			cell.Set(CellKeys.ContainingGroups, this.GroupIndex.GetGroupsAt(cell));
		}

		/// <summary>
		/// The size used for indexing, which defaults to the graph size of the node. Subclasses can
		/// override it to index a different extent.
		/// </summary>
		protected virtual SizeD GetNodeSize(LayoutGraph graph, Node node)
		{
			return graph.GetSize(node);
		}
	}
}
