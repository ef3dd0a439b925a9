using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the node crossing penalty for every step into a cell that lies in a node other than
/// the edge's own end nodes. Group nodes are left to the group node crossing costs, virtual nodes
/// of the router to their own extensions.
/// </summary>
internal class NodeCrossingExtension : PathSearchExtension
{
	private double penalty;
	private object sourceNode;
	private object targetNode;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.NodeCrossingPenalty;
		sourceNode = context.CurrentRequest.Source.Data;
		targetNode = context.CurrentRequest.Target.Data;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0 && CrossesForeignNode(enteredCell))
		{
			cost = penalty;
		}
		AddCostToVisualizationData("node crossing cost", cost, false);
		return cost;
	}

	private bool CrossesForeignNode(PartitionCell cell)
	{
		IList<object> nodes = (IList<object>)cell.GetData(PartitionCellKeys.NodesKey);
		if (nodes == null)
		{
			return false;
		}
		PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
		for (int i = 0; i < nodes.Count; i++)
		{
			Node node = (Node)nodes[i];
			if (node != sourceNode && node != targetNode && !Configuration.Grouping.IsGroupNode(node) && !routingContext.IsVirtualNode(node))
			{
				return true;
			}
		}
		return false;
	}

	protected internal override void CleanUp()
	{
		base.CleanUp();
		sourceNode = null;
		targetNode = null;
	}
}
