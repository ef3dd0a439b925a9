using zaldaNia.Algorithms;

/// <summary>
/// A queue of nodes ordered by a priority that can change while they wait, as a greedy selection
/// takes them one by one.
/// </summary>
internal interface INodeQueue
{
    /// <summary>
    /// Puts all nodes of the list into the queue.
    /// </summary>
    void SetNodes(NodeList nodes);

    /// <summary>
    /// Returns <c>true</c> if the queue holds no node.
    /// </summary>
    bool IsEmpty();

    /// <summary>
    /// Removes the node that comes first and returns it.
    /// </summary>
    Node FirstNode();

    /// <summary>
    /// Removes the node from the queue.
    /// </summary>
    void RemoveNode(Node node);

    /// <summary>
    /// Sets the priority of a node in the queue.
    /// </summary>
    void SetPriority(Node node, double priority);
}
