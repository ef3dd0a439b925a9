using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the minimum first/last segment length penalty for a bend that comes too close to an
/// end node: a step that turns (its direction differs from the direction the route entered the
/// current cell with) while the current cell lies nearer to the source node than the minimum
/// first segment length, or that turns into a target cell nearer to the target node than the
/// minimum last segment length.
/// </summary>
internal class MinimumFirstLastSegmentLengthExtension : PathSearchExtension
{
	private double penalty;
	private double firstLength;
	private double lastLength;
	private YRectangle sourceBounds;
	private YRectangle targetBounds;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		EdgeLayoutDescriptor descriptor = context.CurrentEdgeLayoutDescriptor;
		penalty = descriptor.PenaltySettings.MinimumFirstLastSegmentLengthPenalty;
		firstLength = descriptor.MinimumFirstSegmentLength;
		lastLength = descriptor.MinimumLastSegmentLength;
		sourceBounds = context.CurrentRequest.Source.Bounds;
		targetBounds = context.CurrentRequest.Target.Bounds;
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		Direction previous = currentEntrance.EnterDirection;
		Direction next = edgeCellInfo.EnterDirection;
		if (penalty > 0.0 && previous != null && next != null && previous != next)
		{
			if (firstLength > 0.0 && Distance(currentEntrance.Cell.Bounds, sourceBounds) < firstLength)
			{
				cost = penalty;
			}
			else if (lastLength > 0.0 && Context.IsTargetCell(enteredCell) && Distance(currentEntrance.Cell.Bounds, targetBounds) < lastLength)
			{
				cost = penalty;
			}
		}
		AddCostToVisualizationData("minimum first/last segment length cost", cost, false);
		return cost;
	}

	/// <summary>The gap between the cell and the node's bounds along the axis where it is larger; 0 where they overlap.</summary>
	private static double Distance(YRectangle cell, YRectangle node)
	{
		double dx = System.Math.Max(node.X - (cell.X + cell.Width), cell.X - (node.X + node.Width));
		double dy = System.Math.Max(node.Y - (cell.Y + cell.Height), cell.Y - (node.Y + node.Height));
		return System.Math.Max(System.Math.Max(dx, dy), 0.0);
	}

	protected internal override void CleanUp()
	{
		base.CleanUp();
		sourceBounds = null;
		targetBounds = null;
	}
}
