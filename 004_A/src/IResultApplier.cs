/// <summary>
/// Listens to node moves in a running force-directed layout (<see cref="OrganicLayoutState.AddApplier"/>).
/// </summary>
internal interface IResultApplier
{
    /// <summary>
    /// Called when a node has moved; the state holds its old and new position.
    /// </summary>
    void Apply(NodeStates.NodeState state);
}
