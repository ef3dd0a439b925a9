using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the invalid edge grouping penalty for a grouped edge that leaves its source cells
/// through another cell than the first routed edge of its source group did, or enters its target
/// cells from another cell than the first routed edge of its target group: the edges of a group
/// are meant to share their first (last) segments.
/// </summary>
internal class Class584 : PathSearchExtension
{
	private double penalty;
	private object sourceGroup;
	private object targetGroup;
	private HashMap sourceExitCells;
	private HashMap targetEntryCells;

	protected internal override void InitializeEdges(PathSearchContext context)
	{
		base.InitializeEdges(context);
		sourceExitCells = new HashMap();
		targetEntryCells = new HashMap();
	}

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.InvalidEdgeGroupingPenalty;
		PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
		Edge edge = context.CurrentEdge;
		sourceGroup = GroupKey(routingContext.GetGroupId(edge, true), context.CurrentRequest.Source.Data);
		targetGroup = GroupKey(routingContext.GetGroupId(edge, false), context.CurrentRequest.Target.Data);
	}

	private static object GroupKey(object groupId, object node)
	{
		return groupId == null ? null : new Pair(node, groupId);
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0)
		{
			if (sourceGroup != null && Context.IsSourceCell(currentEntrance.Cell) && !Context.IsSourceCell(enteredCell))
			{
				object cell = sourceExitCells[sourceGroup];
				if (cell != null && cell != enteredCell)
				{
					cost = penalty;
				}
			}
			if (targetGroup != null && Context.IsTargetCell(enteredCell) && !Context.IsTargetCell(currentEntrance.Cell))
			{
				object cell = targetEntryCells[targetGroup];
				if (cell != null && cell != currentEntrance.Cell)
				{
					cost = System.Math.Max(cost, penalty);
				}
			}
		}
		AddCostToVisualizationData("invalid edge grouping cost", cost, false);
		return cost;
	}

	protected internal override void FinalizePath(Path path)
	{
		base.FinalizePath(path);
		if (path == null)
		{
			return;
		}
		// The first routed edge of a group sets where the group leaves and enters.
		for (int i = 1; i < path.Length(); i++)
		{
			PartitionCell previous = path.GetEntrance(i - 1).Cell;
			PartitionCell cell = path.GetEntrance(i).Cell;
			if (sourceGroup != null && sourceExitCells[sourceGroup] == null && Context.IsSourceCell(previous) && !Context.IsSourceCell(cell))
			{
				sourceExitCells[sourceGroup] = cell;
			}
			if (targetGroup != null && targetEntryCells[targetGroup] == null && Context.IsTargetCell(cell) && !Context.IsTargetCell(previous))
			{
				targetEntryCells[targetGroup] = previous;
			}
		}
	}

	protected internal override void CleanUp()
	{
		base.CleanUp();
		sourceExitCells = null;
		targetEntryCells = null;
		sourceGroup = null;
		targetGroup = null;
	}

	/// <summary>An end node together with a group id, equal when both are.</summary>
	private sealed class Pair
	{
		private readonly object node;
		private readonly object id;

		internal Pair(object node, object id)
		{
			this.node = node;
			this.id = id;
		}

		public override bool Equals(object obj)
		{
			Pair other = obj as Pair;
			return other != null && Equals(node, other.node) && Equals(id, other.id);
		}

		public override int GetHashCode()
		{
			return (node != null ? node.GetHashCode() * 31 : 0) ^ (id != null ? id.GetHashCode() : 0);
		}
	}
}
