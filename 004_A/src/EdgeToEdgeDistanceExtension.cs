using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the minimum edge to edge distance penalty for a step whose enter interval leaves no
/// room at the minimum edge to edge distance from the segments already routed through the entered
/// cell. At the edge's ends (source and target cells) the test is the looser one for ends.
/// </summary>
internal class EdgeToEdgeDistanceExtension : PathSearchExtension
{
	private double penalty;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.MinimumEdgeToEdgeDistancePenalty;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		CellSegmentManager manager = enteredCell.GetCellEdgeSegmentManager();
		if (penalty > 0.0 && manager != null)
		{
			bool atEnd = Context.IsTargetCell(enteredCell) || Context.IsSourceCell(currentEntrance.Cell);
			bool[] free = manager.TestIntervals(new OrthogonalInterval[] { enterInterval }, new bool[] { atEnd });
			if (!free[0])
			{
				cost = penalty;
			}
		}
		AddCostToVisualizationData("edge to edge distance cost", cost, false);
		return cost;
	}
}
