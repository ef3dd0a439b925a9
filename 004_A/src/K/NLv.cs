/*
 * Ordered list of NLY edges on NLb links between two sentinels, head and tail, each with one null
 * pointer. Because links are undirected, swapping the sentinels in D reverses the whole list in
 * constant time. Whole lists are spliced at either end with dW and dB, and dA and dy reverse the
 * other list first; each splice leaves the donor list empty. NLC uses it as a node's edge list,
 * reading and changing both ends.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
    internal sealed class NLv
    {
        private NLb head;
        private NLb tail;

        /// <summary>
        /// Sets head.cgp = tail and tail.d = head. The other pointer of each sentinel stays null,
        /// so P(null) returns its sole neighbour.
        /// </summary>
        internal NLv()
        {
            head = new NLb(null, null, null);
            tail = new NLb(null, null, head);
            head.pQ(0, tail);
        }

        internal bool w()
        {
            return head.P(null) == tail;
        }

        /// <summary>
        /// Re-links the sentinels to each other, dropping whatever links lay between them; NLb.pV
        /// calls it after moving them out.
        /// </summary>
        internal void G() 
        {
            head.pQ(0, tail);
            head.pQ(1, null);
            tail.pQ(1, head);
            tail.pQ(0, null);
        }

        internal void D() 
        {
            NLb previousHead = head;
            head = tail;
            tail = previousHead;
        }

        public AP r()
        {
            return new LinkIterator(this);
        }

        internal NLb dW(NLY element) 
        {
            NLb link = new NLb(element, null, null);
            dW(link);
            return link;
        }

        /// <summary>
        /// previous is the last link's inner neighbour, so inserting on the side away from it
        /// places link between the last link and tail. On an empty list, previous is null and head
        /// itself takes the insert.
        /// </summary>
        internal void dW(NLb link) 
        {
            NLb previous = tail.P(null).P(tail);
            tail.P(null).pQ(previous, link);
        }

        internal NLb dB(NLY element) 
        {
            NLb link = new NLb(element, null, null);
            dA(link);
            return link;
        }

        internal void dA(NLb link) 
        {
            head.pQ(null, link);
        }

        /// <summary>
        /// Finds the end the same way as the single-link append, then moves every link of other in
        /// and empties other.
        /// </summary>
        internal void dW(NLv other) 
        {
            NLb previous = tail.P(null).P(tail);
            tail.P(null).pV(previous, other);
        }

        internal void dB(NLv other) 
        {
            head.pV(null, other);
        }

        internal void dA(NLv other) 
        {
            other.D();
            dW(other);
        }

        internal void dy(NLv other) 
        {
            other.D();
            dB(other);
        }

        /// <summary>
        /// Removes the first link holding the element. If it is absent, nothing is removed.
        /// </summary>
        internal void dy(NLY element) 
        {
            AP iterator = r();
            while (iterator.X)
            {
                if (iterator.x() == element)
                {
                    iterator.y();
                    return;
                }
            }
        }

        internal NLb v()
        {
            return head.P(null);
        }

        internal NLb Kh()
        {
            return tail.P(null);
        }

        internal NLb KK()
        {
            return head;
        }

        internal NLb KM()
        {
            return tail;
        }

        /// <summary>
        /// On an empty list this returns the sentinel's null element; Kn behaves the same.
        /// </summary>
        internal NLY Ku()
        {
            return head.P(null).n();
        }

        internal NLY Kn()
        {
            return tail.P(null).n();
        }

        /// <summary>
        /// Second element, or null when the list has exactly one element.
        /// </summary>
        internal NLY Ks()
        {
            NLb link = head.P(null);
            if (link != null) 
            {
                link = link.P(head);
            }
            return link.n();
        }

        internal NLb KJ()
        {
            NLb link = head.P(null);
            if (link != null) 
            {
                link = link.P(head);
            }
            return link;
        }

        /// <summary>
        /// Second-to-last element, or null for a one-element list because the step lands on head;
        /// Kw returns the head sentinel in that case.
        /// </summary>
        internal NLY Kq()
        {
            NLb link = tail.P(null).P(tail);
            if (link != null) 
            {
                return link.n();
            }
            return null;
        }

        internal NLb Kw()
        {
            NLb link = tail.P(null).P(tail);
            if (link != null)
            {
                return link;
            }
            return null;
        }

        /// <summary>
        /// Only rewires the last link's tail-side pointer to link; tail is untouched. NLb.pV pairs
        /// it with dy when splicing.
        /// </summary>
        internal void dB(NLb link) 
        {
            tail.P(null).pV(tail, link);
        }

        internal void dy(NLb link) 
        {
            head.P(null).pV(head, link);
        }

        /// <summary>
        /// Element at the opposite end from element; for a one-element list this is element itself.
        /// </summary>
        internal NLY dA(NLY element) 
        {
            if (!w()) 
            {
                if (head.P(null).n() == element)
                {
                    return tail.P(null).n();
                }
                if (tail.P(null).n() == element) 
                {
                    return head.P(null).n();
                }
                throw new Exception("Element " + element + " is not at one of the ends of the list " + this + "!");
            }
            throw new Exception("Cannot search for the opposite element if list is empty!");
        }

        /// <summary>
        /// True when there are at least two links and the first and last hold different edges.
        /// </summary>
        internal bool KG()
        {
            return !w() && !(head.P(null).n() == tail.P(null).n());
        }

        public override String ToString()
        {
            String str = "[";
            AP iterator = r();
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

        private sealed class LinkIterator : AP
        {
            internal NLb previous;
            internal NLb current;
            private readonly NLv list;

            public LinkIterator(NLv owner) 
            {
                list = owner;
                previous = null;
                current = list.head;
            }

            public bool HasNext
            {
                get {
                    return current.P(previous) != list.tail;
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
                NLb last = current;
                current = current.P(previous);
                previous = last;
                return current.n();
            }

            /// <summary>
            /// Removes the link just returned by x. The cursor steps back to the link before it,
            /// then e() unlinks the returned one, so HasNext and x continue with the link that
            /// followed.
            /// </summary>
            public void y()
            {
                NLb last = previous;
                previous = previous.P(current);
                current = last;
                current.P(previous).e();
            }

        }
    }
}
