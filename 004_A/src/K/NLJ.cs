/*
 * Entry of a circular doubly linked list built around a sentinel (see NLk): N is the element, q
 * the next entry and r the previous one.
 */
namespace K
{
    internal sealed class NLJ
    {
        internal NLe N;
        internal NLJ q;
        internal NLJ r;

        internal NLJ(NLe element, NLJ next, NLJ previous)
        {
            N = element;
            q = next;
            r = previous;
        }

        internal NLe j()
        {
            return N;
        }

        internal void dc(NLJ next)
        {
            q = next;
        }

        internal void M(NLJ previous)
        {
            r = previous;
        }

        internal NLJ t()
        {
            return q;
        }

        internal NLJ S() 
        {
            return r;
        }

        /// <summary>
        /// Unlinks by joining the two neighbours; this entry's own q and r are left unchanged.
        /// </summary>
        internal void P()
        {
            q.M(r);
            r.dc(q);
        }

        internal void G(NLJ entry) 
        {
            entry.dc(q);
            entry.M(this);
            q.M(entry);
            dc(entry);
        }

        /// <summary>
        /// Splices all entries of list between this entry and its successor. An empty list changes
        /// nothing, and list's sentinel keeps its old links.
        /// </summary>
        internal void dc(NLk list) 
        {
            if (!list.v()) 
            {
                q.M(list.D());
                list.D().dc(q);
                dc(list.S());
                list.S().M(this);
            }
        }

        internal NLJ dc(NLe element)
        {
            NLJ entry = new NLJ(element, q, this);
            q.M(entry);
            dc(entry);
            return entry;
        }
    }
}
