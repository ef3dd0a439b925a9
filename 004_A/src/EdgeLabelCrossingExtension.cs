using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the edge label crossing penalty, times the labels' factor, for every step into a cell
/// that lies in an edge label obstacle (labels of fixed edges and labels already placed by the
/// integrated labeling).
/// </summary>
internal class EdgeLabelCrossingExtension : PathSearchExtension
{
	private double penalty;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.EdgeLabelCrossingPenalty;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0)
		{
			IList<object> obstacles = Configuration.EdgeRouter.Partition.GetObstacles(enteredCell);
			for (int i = 0; i < obstacles.Count; i++)
			{
				EdgeLabelBounds.EdgeLabelData data = ((Obstacle)obstacles[i]).Data as EdgeLabelBounds.EdgeLabelData;
				if (data != null)
				{
					cost = System.Math.Max(cost, penalty * data.GetPenaltyFactor());
				}
			}
		}
		AddCostToVisualizationData("edge label crossing cost", cost, false);
		return cost;
	}
}
