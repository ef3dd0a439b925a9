using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the partition grid cell reentrance penalty for a step into a partition grid cell
/// (<see cref="PartitionCellKeys.PartitionGridCellIdKey" />) that the route has already been in
/// and left before.
/// </summary>
internal class PartitionGridCellReentranceExtension : PathSearchExtension
{
	private double penalty;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.PartitionGridCellReentrancePenalty;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		int[] entered = enteredCell.GetData(PartitionCellKeys.PartitionGridCellIdKey) as int[];
		if (penalty > 0.0 && entered != null && !SameGridCell(entered, currentEntrance.Cell))
		{
			bool left = false;
			for (CellEntrance entrance = currentEntrance; entrance != null; entrance = entrance.PreviousEntrance)
			{
				if (!SameGridCell(entered, entrance.Cell))
				{
					left = true;
				}
				else if (left)
				{
					cost = penalty;
					break;
				}
			}
		}
		AddCostToVisualizationData("partition grid cell reentrance cost", cost, false);
		return cost;
	}

	private static bool SameGridCell(int[] id, PartitionCell cell)
	{
		int[] other = cell.GetData(PartitionCellKeys.PartitionGridCellIdKey) as int[];
		return other != null && other[0] == id[0] && other[1] == id[1];
	}
}
