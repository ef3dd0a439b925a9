/*
 * Wraps the base edge collection so that callers see typed Edge values: the constructors fill the
 * list from an array, a single edge, a cursor (optionally with an EdgeComparer), a store or
 * another EdgeList, and the accessors cast base values to Edge. Copying another EdgeList goes
 * through that list's virtual ToEdgeCursor, so a subclass overriding it changes what gets copied.
 * The nested EdgeCursor and GetEnumerator give cursor-style and foreach traversal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace App.Nodes
{
    public class EdgeList : EdgeListBase, IEnumerable<Edge>
    {
        public EdgeList()
        {
        }
        public EdgeList(Edge[] a)
        {
// Elements are passed to U in array order, index 0 first; an empty array leaves the list as the
// parameterless constructor does, and a null array throws at a.Length.
for (Int32 d=0; (d < a.Length); ++d) 
            {
                U(a[d]);
            }
        }
        public EdgeList(IEdgeCursor a)
            : base(a)
        {
        }
        public EdgeList(IEdgeCursor a, EdgeComparer d)
            : base(a, d)
        {
        }
        public EdgeList(IEdgeStore a)
            : base(a)
        {
        }
        public EdgeList(Edge a)
        {
            U(a);
        }
        public EdgeList(EdgeList a)
            : this(a.ToEdgeCursor())
        {
        }
        public virtual IEdgeCursor ToEdgeCursor()
        {
            return new EdgeCursor(this);
        }
        public virtual Edge Head()
        {
            return ((Edge)(t));
        }
        public virtual Edge Tail()
        {
            return ((Edge)(Y));
        }
        public virtual Edge CountEdges()
        {
            return ((Edge)(w()));
        }
        public virtual Edge[] ToArray()
        {
            return ((Edge[])(q(new Edge[w])));
        }
        public IEnumerator<Edge> GetEnumerator()
        {
            // Enumeration is forward-only through ForwardEnumerator, built from what l() returns.
            return new Enumerators.ForwardEnumerator<Edge>(l());
        }
        /// <summary>
        /// Internal, so outside code reaches it only through the IEdgeCursor that ToEdgeCursor
        /// returns.
        /// </summary>
        internal sealed class EdgeCursor : BaseCursor, IEdgeCursor
        {
            public Edge Edge
            {
                get
                {
                    return ((Edge)(s));
                }
            }
            public void StepForward()
            {
                V();
                if (!(e))
                {
                    N();
                }
            }
            public void StepBack()
            {
                Y();
                if (!(e))
                {
                    J();
                }
            }
            internal EdgeCursor(EdgeList a)
                : base(a)
            {
                e = a;
            }
        }
    }
}
