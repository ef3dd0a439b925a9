using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// Placeholder step that runs nothing and offers no algorithm.
/// </summary>
internal class NoOpAlgorithmStep : ILayoutRunner {
  public virtual void Configure(LayoutContext4 context) {
  }

  public virtual void ConfigureWithData(LayoutContext4 context, IDataProvider dataProvider) {
  }

  public virtual ILayoutAlgorithm CreateAlgorithm() {
    return null;
  }
}
