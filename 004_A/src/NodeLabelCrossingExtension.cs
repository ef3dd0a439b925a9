using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the node label crossing penalty, times the label's factor, for every step into a cell
/// that lies in a node label obstacle. The labels of the edge's own end nodes count as well.
/// </summary>
internal class NodeLabelCrossingExtension : PathSearchExtension
{
	private double penalty;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.NodeLabelCrossingPenalty;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0)
		{
			IList<object> obstacles = Configuration.EdgeRouter.Partition.GetObstacles(enteredCell);
			for (int i = 0; i < obstacles.Count; i++)
			{
				LabelHolder.LabelData data = ((Obstacle)obstacles[i]).Data as LabelHolder.LabelData;
				if (data != null)
				{
					cost = System.Math.Max(cost, penalty * data.GetPenaltyFactor());
				}
			}
		}
		AddCostToVisualizationData("node label crossing cost", cost, false);
		return cost;
	}
}
