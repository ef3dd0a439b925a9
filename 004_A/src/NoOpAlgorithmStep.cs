/*
 * Runner step that ignores both configuration calls and supplies no algorithm, returning null.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class NoOpAlgorithmStep : ILayoutRunner {
  public virtual void Configure(PartialRoutingContext context) {
  }

  public virtual void ConfigureWithData(PartialRoutingContext context, IDataProvider dataProvider) {
  }

  public virtual ILayoutAlgorithm CreateAlgorithm() {
    return null;
  }
}
