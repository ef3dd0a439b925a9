using System.Collections.Generic;

/// <summary>
/// The stepper of a force-directed layout run: it is configured with the force models, the
/// position metric and the movement model, then performs one iteration per call.
/// </summary>
internal interface ILayoutVisitor
{
    /// <summary>
    /// Performs one iteration: sums up the forces and moves the nodes.
    /// </summary>
    void VisitLayer(OrganicLayoutContext layoutContext);

    /// <summary>
    /// Sets the force models (<see cref="IPathCalculator"/>s) to sum up.
    /// </summary>
    void VisitList(IList<object> list);

    /// <summary>
    /// Sets the movement model.
    /// </summary>
    void VisitHandler(ILayerHandler newHandler);

    /// <summary>
    /// Sets the metric that rates each node before it moves.
    /// </summary>
    void VisitMetric(IMetric newMetric);

    /// <summary>
    /// Called once the configuration is complete.
    /// </summary>
    void Complete();
}
