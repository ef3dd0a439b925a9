/*
 * Node and edge ordering over a graph whose pQ does nothing. pV walks the graph's nodes from
 * V.wO(), and xz walks one node's edges from jL(); both advance a cursor with u() while its U
 * holds. Neither iterator allows removal, as y throws NotSupportedException. NMg extends this
 * class to replace the node order.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace K
{
    internal class NLz : NLP
    {
        internal NLz()
        {
        }

        internal NLz(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        protected override void pQ()
        {
        }

        /// <summary>
        /// Each x returns cursor.H before calling u().
        /// </summary>
        internal override AP xz(AW node)
        {
            return new EdgeIterator(node);
        }

        /// <summary>
        /// Each call starts a fresh walk from V.wO().
        /// </summary>
        internal override AP pV()
        {
            return new NodeIterator(this);
        }

        private sealed class EdgeIterator : AP
        {
            internal AN cursor;
            private readonly AW node;

            public EdgeIterator(AW owner)
            {
                node = owner;
                cursor = owner.jL();
            }

            public bool HasNext 
            {
                get {
                    return cursor.U;
                }
            }

            public bool X
            {
                get {
                    return HasNext;
                }
            }

            /// <summary>
            /// The edge is read before u() moves the cursor, so the first edge is not skipped.
            /// </summary>
            public object x()
            {
                Nz edge = cursor.H;
                cursor.u();
                return edge;
            }

            public void y()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }

        }

        private sealed class NodeIterator : AP
        {
            internal AU cursor;
            private readonly NLz ordering;

            public NodeIterator(NLz owner) 
            {
                ordering = owner;
                cursor = ordering.V.wO();
            }

            public bool HasNext 
            {
                get {
                    return cursor.U;
                }
            }

            public bool X
            {
                get {
                    return HasNext;
                }
            }

            public object x()
            {
                AW node = cursor.I;
                cursor.u();
                return node;
            }

            public void y()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }

        }
    }
}
