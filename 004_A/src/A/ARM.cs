/*
 * Keeps an ordered KSG of SYM elements that S(SYM) appends to and G() walks through a KZ iterator.
 * S() returns the element that a fresh iterator points at first. The static S hands every cross
 * pair of two ARM instances to a JNM together with a distance.
 */
namespace A
{
    /// <summary>
    /// This is just the ordered list of elements from the graph
    /// Used in the compaction of bends
    /// </summary>
    internal class ARM {
        private KSG _queue;
        
        public ARM() {
            _queue = new KSG();
        }
        
        public ARM(SYM element)
            : this() {
            S(element);
        }
        
        public virtual void  S(SYM element) {
            _queue.Q(element);
        }
        
        public virtual KZ G() {
            return _queue.AG();
        }

        public virtual SYM S() {
            KZ it = G();
            SYM first = (SYM) it.MG;
            return first;
        }
        
        /// <summary>
        /// For each element of first, this takes a fresh iterator over second, because the inner
        /// loop runs the previous one to its end. It calls constraints.S once per ordered pair, so
        /// sizes 2 and 3 give 6 calls, each with the first-side element before the second-side one.
        /// </summary>
        public static void  S(JNM constraints, ARM first, ARM second, int distance) {
            KZ i = first.G();
            while (i.Z) {
                SYM s1 = (SYM) (i.MG);
                KZ j = second.G();
                while (j.Z) {
                    SYM s2 = (SYM) (j.MG);
                    constraints.S(s1, s2, distance);
                    j.R();
                }
                i.R();
            }
        }
        
        /// <summary>
        /// Each element's text is followed by two spaces, so a non-empty result ends with trailing
        /// spaces and an empty ARM gives "".
        /// </summary>
        public override string ToString() {
            var s = new System.Text.StringBuilder();
            var k = G();
            while (k.Z) {
                var ss = (SYM) k.MG;
                s.Append(ss.ToString() + "  ");
                k.R();
            }
            return s.ToString();
        }
    }
}
