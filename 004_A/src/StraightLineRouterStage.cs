/// <summary>
/// Wraps a straight-line edge router limited to edges marked under the partial layout's route-edge
/// key. ConfigureWithData runs it on the context graph at once, CreateAlgorithm returns that same
/// router, and Configure does nothing.
/// </summary>
internal class StraightLineRouterStage : ILayoutRunner
{
	private readonly zaldaNia.Layout.Router.StraightLineEdgeRouter router;

	internal StraightLineRouterStage()
	{
		router = new zaldaNia.Layout.Router.StraightLineEdgeRouter(null);
		router.AffectedEdgesDpKey = zaldaNia.Layout.Partial.PartialLayout.RouteEdgeDpKey;
		router.Scope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
	}

	public virtual void Configure(PartialRoutingContext context)
	{
	}

	public virtual void ConfigureWithData(PartialRoutingContext context, zaldaNia.Algorithms.IDataProvider dataProvider)
	{
		router.ApplyLayout(context.Graph());
	}

	public virtual zaldaNia.Layout.ILayoutAlgorithm CreateAlgorithm()
	{
		return router;
	}
}
