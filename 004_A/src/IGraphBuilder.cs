/// <summary>
/// Collects changes to a running force-directed layout (commands, node moves, size changes,
/// removals) from other threads, and hands them to the layout between its steps.
/// </summary>
/// <remarks>
/// <see cref="ChangeRecorder"/> implements it.
/// </remarks>
internal interface IGraphBuilder
{
    /// <summary>Queues a command to run before the next step.</summary>
    void SetCommand(IExecutable command);

    /// <summary>Runs the queued commands on the layout.</summary>
    void SetLayer(LayoutContext2 layoutContext);

    /// <summary>Returns <c>true</c> while commands are queued.</summary>
    bool IsEmpty();

    /// <summary>Returns <c>true</c> while per-element changes are pending.</summary>
    bool IsBuilt();

    /// <summary>Applies the pending per-element changes to the layout.</summary>
    void RemoveLayer(LayoutContext2 layoutContext);

    /// <summary>Creates the layout state of a node added while the layout runs.</summary>
    OrganicLayoutState.NodeData CreateLayerEdge(OrganicLayoutState state, object item);
}
