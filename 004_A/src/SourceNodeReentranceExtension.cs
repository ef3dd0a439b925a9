using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the node crossing penalty when a route, after it has left the cells of its source node,
/// enters them again: a route that passes back through its own source node.
/// </summary>
internal class SourceNodeReentranceExtension : PathSearchExtension
{
	private double penalty;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.NodeCrossingPenalty;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0 && Context.IsSourceCell(enteredCell) && !Context.IsTargetCell(enteredCell) && !Context.IsSourceCell(currentEntrance.Cell))
		{
			cost = penalty;
		}
		AddCostToVisualizationData("source node reentrance cost", cost, false);
		return cost;
	}
}
