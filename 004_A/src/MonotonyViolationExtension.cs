using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Charges the monotony violation penalty for every step that moves away from the target in a
/// direction the edge's monotonic path restriction covers: with a horizontal restriction a step
/// left while the target lies to the right (or the other way round), with a vertical one a step up
/// or down against the target, with both restrictions either.
/// </summary>
internal class MonotonyViolationExtension : PathSearchExtension
{
	private double penalty;
	private bool horizontal;
	private bool vertical;
	private double dx;
	private double dy;

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		EdgeLayoutDescriptor descriptor = context.CurrentEdgeLayoutDescriptor;
		penalty = descriptor.PenaltySettings.MonotonyViolationPenalty;
		MonotonicPathRestriction restriction = descriptor.MonotonicPathRestriction;
		horizontal = restriction == MonotonicPathRestriction.Horizontal || restriction == MonotonicPathRestriction.Both;
		vertical = restriction == MonotonicPathRestriction.Vertical || restriction == MonotonicPathRestriction.Both;
		YRectangle source = context.CurrentRequest.Source.Bounds;
		YRectangle target = context.CurrentRequest.Target.Bounds;
		dx = (target.X + target.Width / 2) - (source.X + source.Width / 2);
		dy = (target.Y + target.Height / 2) - (source.Y + source.Height / 2);
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0 && (horizontal || vertical))
		{
			Direction direction = edgeCellInfo.EnterDirection;
			if ((horizontal && ((direction == Direction.Left && dx > 0) || (direction == Direction.Right && dx < 0)))
				|| (vertical && ((direction == Direction.Up && dy > 0) || (direction == Direction.Down && dy < 0))))
			{
				cost = penalty;
			}
		}
		AddCostToVisualizationData("monotony violation cost", cost, false);
		return cost;
	}
}
