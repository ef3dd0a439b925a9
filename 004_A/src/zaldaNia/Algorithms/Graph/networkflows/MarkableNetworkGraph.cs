/*
 * Adds marking to a LyP graph: each edge keeps a bool flag in the EdgeInfo object that the base
 * creates through mG, and a node counts as marked when xI returns 3, the value that Mark writes
 * with Gy.
 */
using p;

namespace zaldaNia.Algorithms.Graph.networkflows
{
    internal sealed class MarkableNetworkGraph : LyP
    {
        public MarkableNetworkGraph(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        public bool IsMarked(LZ edge)
        {
            // This cast works only if xy returns the object built by mG below; any other Tje type
            // would throw InvalidCastException.
            return ((EdgeInfo) xy(edge)).Marked;
        }

        public void Mark(LZ edge)
        {
            ((EdgeInfo) xy(edge)).Marked = true;
        }

        protected override LyP.Tje mG()
        {
            return new EdgeInfo(this);
        }

        public bool IsMarked(nD node)
        {
            // Both node methods must use the same value, 3.
            return xI(node) == 3;
        }

        public void Mark(nD node)
        {
            Gy(node, 3);
        }

        public sealed class EdgeInfo : LyP.Tje
        {
            private bool marked;
            private readonly MarkableNetworkGraph owner;

            public bool Marked
            {
                get { return marked; }
                set { marked = value; }
            }

            internal EdgeInfo(MarkableNetworkGraph owner) : base(owner)
            {
                this.owner = owner;
            }
        }
    }
}
