/*
 * Circular doubly linked list of NLe elements made of NLJ entries around a sentinel N with a null
 * element; an empty list is the sentinel pointing at itself. Elements or existing entries are
 * added at either end: dQ appends, dV prepends. Whole lists are spliced in with v and dQ(NLk), or
 * reversed first through dV(NLk) and dK. S and D give the first and last entries, U and Z their
 * elements.
 */
using System;
using System.Collections.Generic;

namespace K
{
    internal sealed class NLk
    {
        internal NLJ N;

        internal NLk()
        {
            N = new NLJ(null, null, null);
            N.dc(N);
            N.M(N);
        }

        internal bool v()
        {
            return N.t() == N;
        }

        public AP n()
        {
            return new EntryIterator(this);
        }

        /// <summary>
        /// Inserting after the last entry (N.r) appends.
        /// </summary>
        internal NLJ dQ(NLe element)
        {
            return N.r.dc(element);
        }

        internal void dQ(NLJ entry) 
        {
            N.r.G(entry);
        }

        internal NLJ dV(NLe element) 
        {
            return N.dc(element);
        }

        internal void dV(NLJ entry) 
        {
            N.G(entry);
        }

        /// <summary>
        /// Appends other's entries after the last one; other's sentinel is not reset.
        /// </summary>
        internal void v(NLk other) 
        {
            D().dc(other);
        }

        internal void dQ(NLk other) 
        {
            N.dc(other);
        }

        internal void dV(NLk other) 
        {
            other.vc();
            v(other);
        }

        internal void dK(NLk other) 
        {
            other.vc();
            dQ(other);
        }

        internal NLJ S()
        {
            return N.q;
        }

        internal NLJ D()
        {
            return N.r;
        }

        internal NLe w()
        {
            NLJ entry = N.q;
            if (entry != N) 
            {
                NLe element = entry.j();
                entry.P();
                return element;
            }
            throw new Exception("List is empty! Cannot remove any elements!");
        }

        internal NLe X()
        {
            NLJ entry = N.r;
            if (entry != N) 
            {
                NLe element = entry.j();
                entry.P();
                return element;
            }
            throw new Exception("List is empty! Cannot remove any elements!");
        }

        /// <summary>
        /// On an empty list this yields the sentinel's null element instead of throwing; NLf's
        /// tests check for that null.
        /// </summary>
        internal NLe U()
        {
            return N.q.j();
        }

        internal NLe Z()
        {
            return N.r.j();
        }

        /// <summary>
        /// Reverses in place by swapping q and r on every entry, sentinel included. After the swap,
        /// r holds the old next, so entry.S() moves on in the original order until the walk returns
        /// to the sentinel. Example: N&lt;-&gt;A&lt;-&gt;B becomes N&lt;-&gt;B&lt;-&gt;A.
        /// </summary>
        internal void vc()
        {
            NLJ next = null;
            NLJ entry = N;
            do
            {
                next = entry.t();
                entry.dc(entry.S());
                entry.M(next);
                entry = entry.S();
            }
            while (entry != N);
        }

        public override String ToString()
        {
            String str = "[";
            AP iterator = n();
            while (iterator.X) 
            {
                if (str != "[")
                {
                    str = str + ", ";
                }
                str = str + "(" + iterator.x() + ")";
            }
            return str + "]";
        }

        /// <summary>
        /// Starts at the sentinel. x advances and returns the element; y unlinks the current entry
        /// and steps back to its predecessor, so the next x continues with the following entry.
        /// </summary>
        private sealed class EntryIterator : AP
        {
            internal NLJ current;
            private readonly NLk list;

            public EntryIterator(NLk owner) 
            {
                list = owner;
                current = list.N;
            }

            public bool HasNext
            {
                get {
                    return current.q != list.N;
                }
            }

            bool AP.X
            {
                get {
                    return HasNext;
                }
            }

            public object x()
            {
                current = current.q;
                return current.j();
            }

            public void y()
            {
                NLJ previous = current.r;
                current.P();
                current = previous;
            }

        }

    }
}
