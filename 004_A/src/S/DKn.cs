/*
 * Adds a vector along the node's h7 direction, scaled by (1 - h9) × aL.S(h6) × factor, and hands
 * it to the node through b. For example, factor 100 and h9 0.25 give a scale of 75 × aL.S(h6).
 */
namespace S {
    internal sealed class DKn : Deq {
        private double factor;
        internal DKn() : this(100) {
        }
        internal DKn(double factor) {
            this.factor = factor;
        }
        public double a() {
            return factor;
        }
        public void a(double value) {
            factor = value;
        }
        public void SN(DDK.NXz node, DDe context, DDn result) {
            // Nodes with h6 0, h9 1, zero strength, or a direction for which eu() is true are
            // skipped, and result is left untouched.
            if (node.h6() == 0d) {
                return;
            }
            if (node.h9() == 1d) {
                return;
            }
            double strength = aL.S(node.h6(), 859, 831);
            if (strength == 0d) {
                return;
            }
            DDu direction = node.h7();
            if (direction.eu()) {
                return;
            }
            result.Sx(direction.ex(), direction.ez(), direction.e1());
            result.eb();
            result.hS((1d - node.h9()) * strength * factor);
            node.b((DDu)result);
        }
    }
}
