/// <summary>
/// Is told of every node move of a running force-directed layout, e.g. to write positions back
/// while the layout runs.
/// </summary>
/// <remarks>
/// <see cref="OrganicLayoutState"/> notifies the appliers added to it.
/// </remarks>
internal interface IResultApplier
{
    /// <summary>
    /// Takes note of one node move, with the node's old and new position.
    /// </summary>
    void Apply(NodeStates.NodeState state);
}
