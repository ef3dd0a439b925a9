using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// A step of a partial layout that configures and supplies the layout algorithm it runs.
/// </summary>
internal interface ILayoutRunner
{
    /// <summary>Sets the step up for the given context.</summary>
    void Configure(PartialRoutingContext context);

    /// <summary>Sets the step up for the given context and the items the provider marks.</summary>
    void ConfigureWithData(PartialRoutingContext context, IDataProvider dataProvider);

    /// <summary>Returns the algorithm to run, or <c>null</c> for none.</summary>
    ILayoutAlgorithm CreateAlgorithm();
}
