/*
 * Supplies a PCC with its node and edge order. R lists nodes from bpa.IS(), and T lists a node's
 * edges from its ME(). Each goes through an HG enumerator that reads the cursor's current element
 * and then calls G() on it. Both enumerators reject removal with NotSupportedException, and L does
 * nothing.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    internal class TreeOrdering : PCC
    {
        internal TreeOrdering()
        {
        }

        internal TreeOrdering(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        protected override void L()
        {
        }

        internal override HG T(KSE node)
        {
            return new EdgeEnumerator(node);
        }

        internal override HG R()
        {
            return new NodeEnumerator(this);
        }

        private sealed class EdgeEnumerator : HG
        {
            internal YBE cursor;
            private readonly KSE node;

            public EdgeEnumerator(KSE node)
            {
                this.node = node;
                cursor = node.ME();
            }

            public bool I
            {
                get { return cursor.O; }
            }

            public object Z()
            {
                ABE edge = cursor.PE;
                cursor.G();
                return edge;
            }

            public void Q()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }

        private sealed class NodeEnumerator : HG
        {
            internal REE cursor;
            private readonly TreeOrdering owner;

            public NodeEnumerator(TreeOrdering owner)
            {
                this.owner = owner;
                // The node cursor is taken once, when R creates the enumerator.
                cursor = owner.bpa.IS();
            }

            public bool I
            {
                get { return cursor.O; }
            }

            public object Z()
            {
                // Same read-then-G() order as the edge enumerator, yielding nodes in IS() order.
                KSE node = cursor.RE;
                cursor.G();
                return node;
            }

            public void Q()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
    }
}
