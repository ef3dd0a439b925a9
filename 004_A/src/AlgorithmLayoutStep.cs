/*
 * Wraps one layout algorithm as a runner step. Configuring with data applies that algorithm to the
 * context's graph, while plain configuration does nothing.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class AlgorithmLayoutStep : ILayoutRunner {
  private readonly ILayoutAlgorithm algorithm;

  public virtual void Configure(PartialRoutingContext context) {
  }

  public virtual void ConfigureWithData(PartialRoutingContext context, IDataProvider dataProvider) {
    // With a null algorithm the step does nothing at all.
    if (this.algorithm != null)
      this.algorithm.ApplyLayout(context.Graph());
  }

  public virtual ILayoutAlgorithm CreateAlgorithm() {
    return this.algorithm;
  }

  internal AlgorithmLayoutStep(ILayoutAlgorithm algorithm) {
    this.algorithm = algorithm;
  }
}
