/*
 * Heap entry for a node, holding its distance key, its level and its current slot, which PQHeap
 * keeps up to date.
 */
namespace y.layout.orthogonal.general
{
    sealed class PQEntry
    {
        internal int dist;
        internal Node node;
        internal int level;
        internal int heapIndex;
        internal PQEntry(Node n, int level)
        {
            this.node = n;
            this.level = level;
        }
    }
}
