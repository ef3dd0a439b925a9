/*
 * Places every node of a graph at a random point inside a rectangle derived from W, drawing
 * coordinates from a generator built from seed. Yb accepts every graph.
 */
namespace W {
    /// <summary>
    /// Defines an implementation for the interface <see cref="rY"/>.
    /// </summary>
    public partial class KKz : rY {
        private long seed;
        public virtual sQ W {
            get {
                return w;
            }
            set {
                w = value;
            }
        }
        /// <summary>
        /// See <see cref="Yb"/>.
        /// </summary>
        public override bool Yb(sv graph) {
            return true;
        }
        /// <summary>
        /// See <see cref="YV"/>.
        /// </summary>
        public override void YV(sv graph) {
            HM.M(graph);
            // The largest node width and height found here shrink the placement rectangle. Its
            // origin moves by half of each, and its extent drops by the full amount.
            double maxWidth = 0;
            double maxHeight = 0;
            sc nodes = graph.S();
            while (nodes.W) {
                maxWidth = Qf.aI.m(maxWidth, graph.r(nodes.I), 'ǜ', 434);
                maxHeight = Qf.aI.m(maxHeight, graph.c(nodes.I), 'ˁ', 687);
                nodes.V();
            }
            KM area = new KM.OX();
            area.W(w.ge + maxWidth / 2, w.X + maxHeight / 2, w.gh - maxWidth, w.gf - maxHeight);
            // A new generator is built from seed on every YV call rather than kept between calls.
            na random = new na(seed);
            sc placed = graph.S();
            while (placed.W) {
                Ki location = new Ki(random.o() * area.Q + area.m, random.o() * area.p + area.c);
                graph.x(placed.I, location);
                placed.V();
            }
        }
        /// <summary>
        /// The seed for a random number generator.
        /// </summary>
        public virtual long i {
            get {
                return seed;
            }
            set {
                seed = value;
            }
        }
    }
}
