using System.Collections.Generic;

/// <summary>
/// The stepper of a force-directed layout: it is handed the forces, the metric and the movement
/// model, and then runs one step of the layout at a time.
/// </summary>
/// <remarks>
/// <see cref="LayoutStage"/> implements it.
/// </remarks>
internal interface ILayoutVisitor
{
    /// <summary>Sets the forces (each an <see cref="IPathCalculator"/>) to apply.</summary>
    void VisitList(IList<object> list);

    /// <summary>Sets the metric that rates the nodes.</summary>
    void VisitMetric(IMetric metric);

    /// <summary>Sets the movement model.</summary>
    void VisitHandler(ILayerHandler handler);

    /// <summary>Ends the setup.</summary>
    void Complete();

    /// <summary>Runs one step of the layout.</summary>
    void VisitLayer(LayoutContext2 layoutContext);
}
