using zaldaNia.Algorithms;

/// <summary>
/// Takes changes to a running interactive organic layout (commands and per-node or per-edge
/// values) from any thread and writes them into the layout state between iterations
/// (<see cref="ChangeRecorder"/>).
/// </summary>
internal interface IGraphBuilder
{
    /// <summary>
    /// Returns the node data of the layout state for the given item, or <c>null</c>.
    /// </summary>
    OrganicLayoutState.NodeData CreateLayerEdge(OrganicLayoutState state, object item);

    /// <summary>
    /// Queues a command to run before the next iteration.
    /// </summary>
    void SetCommand(IExecutable command);

    /// <summary>
    /// Runs the queued commands on the layout state.
    /// </summary>
    void SetLayer(OrganicLayoutContext layoutContext);

    /// <summary>
    /// Writes the queued values into the layout state.
    /// </summary>
    void RemoveLayer(OrganicLayoutContext layoutContext);

    /// <summary>
    /// Returns whether commands are queued (the implementer's name says the opposite).
    /// </summary>
    bool IsEmpty();

    /// <summary>
    /// Returns whether values are queued to be written.
    /// </summary>
    bool IsBuilt();

    void SetEdgeWeight(Edge edge, double value);

    void SetNodeWidth(Node node, double value);

    void SetNodeHeight(Node node, double value);

    void SetNodeX(Node node, double value);

    void SetNodeY(Node node, double value);

    void SetNodeDepth(Node node, double value);

    void SetNodeBounds(Node node, double x, double y);
}
