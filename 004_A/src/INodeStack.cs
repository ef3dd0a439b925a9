using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of nodes with int keys, smallest key first.
/// </summary>
/// <remarks>
/// <see cref="NodeIndexedQueue"/>, <see cref="NodePriorityQueue"/>, <see cref="BucketNodeQueue"/>
/// and <see cref="BucketPriorityQueue"/> implement it.
/// </remarks>
internal interface INodeStack
{
    /// <summary>
    /// Adds the node, which is not in the queue yet, with the given key.
    /// </summary>
    void Assign(Node node, int key);

    /// <summary>
    /// Lowers the key of a node in the queue to the given key.
    /// </summary>
    void Push(Node node, int key);

    /// <summary>
    /// Removes the node with the smallest key and returns it.
    /// </summary>
    Node Pop();

    /// <summary>
    /// Returns <c>true</c> if the queue holds no node.
    /// </summary>
    bool IsReady();

    /// <summary>
    /// Returns <c>true</c> if the node is in the queue.
    /// </summary>
    bool Contains(Node node);

    /// <summary>
    /// Returns the current key of a node in the queue.
    /// </summary>
    int IndexOf(Node node);

    /// <summary>
    /// Removes all nodes from the queue.
    /// </summary>
    void Flush();
}
