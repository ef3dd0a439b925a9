/// <summary>
/// Pairs a graph node with its index, giving each node one reusable entry in the shortest-path
/// heap.
/// </summary>
internal class HeapEntry {
    internal int HeapPosition;
    internal zaldaNia.Algorithms.Node GraphNode;
    internal int NodeIndex;
    internal int Distance;
    internal HeapEntry(zaldaNia.Algorithms.Node node, int index) {
        GraphNode = node;
        NodeIndex = index;
    }
}
