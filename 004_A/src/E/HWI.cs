namespace E {
    /// <summary> Support class for all direction algorithms. Holds a list of segments.
    /// </summary>
    internal sealed partial class HWI {
        public HWI() {
            i = new ai();
        }
        public HWI(HWC seg) : this() {
            add(seg);
        }
        public void add(HWC s) {
            i.Add(s);
        }
        public HI segCursor() {
            return i.f();
        }
        /// <summary> Getting the first segment in the list.
        /// <p>
        /// Warning: Should only used, if you are sure that
        /// there are only one or no segments in the list.
        /// </p>
        /// </summary>
        /// <returns> first segment
        /// </returns>
        public HWC FirstSegment {
            get {
                HI c = this.segCursor();
                // Reads the cursor's current element without checking whether the list is empty.
                HWC result = (HWC)c.G;
                return result;
            }
        }
        /// <summary> Applies the penalty factor to every pair of segments of both lists.
        /// </summary>
        /// <param name="scl">segment container
        /// </param>
        /// <param name="cs">horizontal segments
        /// </param>
        /// <param name="cs2">vertical segments
        /// </param>
        /// <param name="factor">difference is the penalty factor for bends
        /// </param>
        public static void changeDirLinkedSegments(HWu scl, HWI cs, HWI cs2, int factor) {
            // Every segment of cs is paired with every segment of cs2, so the cost is the product
            // of both list sizes.
            HI cursor1 = cs.segCursor();
            for (; cursor1.m; cursor1.J()) {
                HWC s1 = (HWC)cursor1.G;
                HI cursor2 = cs2.segCursor();
                for (; cursor2.m; cursor2.J()) {
                    HWC s2 = (HWC)cursor2.G;
                    scl.t(s1, s2, factor);
                }
            }
        }
        public override string ToString() {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            HI c = this.segCursor();
            for (; c.m; c.J()) {
                HWC item = (HWC)c.G;
                // Line breaks inside a segment's text are replaced so each segment stays on one
                // output line.
                result.Append(item.ToString().Replace("\n", "  ") + "\n");
            }
            return result.ToString();
        }
    }
}
