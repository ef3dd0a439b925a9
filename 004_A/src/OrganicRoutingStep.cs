/*
 * Runs an organic edge router on the context graph, limited to the edges passed in as the data
 * provider.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

internal class OrganicRoutingStep : ILayoutRunner {
  private readonly OrganicEdgeRouter organicEdgeRouter;

  public virtual void Configure(PartialRoutingContext context) {
  }

  public virtual void ConfigureWithData(PartialRoutingContext context, IDataProvider affectedEdges) {
    LayoutGraph layoutGraph = context.Graph();
    // Any provider already registered under the affected-edges key is saved first, so the passed
    // edges are seen by the router only during this run.
    IDataProvider dataProvider = layoutGraph.GetDataProvider(OrganicEdgeRouter.AffectedEdgesDpKey);
    layoutGraph.AddDataProvider(OrganicEdgeRouter.AffectedEdgesDpKey, affectedEdges);
    this.organicEdgeRouter.ApplyLayout(layoutGraph);
    layoutGraph.RemoveDataProvider(OrganicEdgeRouter.AffectedEdgesDpKey);
    // If nothing was registered before, the key stays empty afterwards.
    if (dataProvider == null)
      return;
    layoutGraph.AddDataProvider(OrganicEdgeRouter.AffectedEdgesDpKey, dataProvider);
  }

  public virtual ILayoutAlgorithm CreateAlgorithm() {
    return this.organicEdgeRouter;
  }

  internal OrganicRoutingStep() {
    this.organicEdgeRouter = new OrganicEdgeRouter();
  }
}
