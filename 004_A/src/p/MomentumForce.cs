/*
 * Turns a node's h7() vector into a result weighted by (1 - h9()) times bQ.v of its heat times
 * factor, then passes that result to nodeInfo.b.
 */
namespace p {
    sealed class MomentumForce : Gcc {
        double factor;

        internal MomentumForce() : this(100d) {
        }

        internal MomentumForce(double factor) {
            this.factor = factor;
        }

        public double Factor {
            get {
                return this.factor;
            }
            set {
                this.factor = value;
            }
        }

        public void XS(Gut.jvC nodeInfo, GuO context, GQW result) {
            // Nothing is written when heat is 0, h9() equals 1, bQ.v(heat) is 0 or velocity.eu()
            // is true. For example, h9() 0.5, bQ.v(heat) 0.2 and the default factor 100 give a VX
            // argument of 0.5 * 0.2 * 100 = 10.
            if (nodeInfo.h6() == 0d) {
                return;
            } 

            if (nodeInfo.h9() == 1d) {
                return;
            } 

            double heat = bQ.v(nodeInfo.h6(), 802, 877);

            if (heat == 0d) {
                return;
            } 

            GQV velocity = nodeInfo.h7();

            if (velocity.eu()) {
                return;
            } 

            result.Xf(velocity.ex(), velocity.ez(), velocity.e1());
            result.qb();
            result.VX((1d - nodeInfo.h9()) * heat * this.factor);
            nodeInfo.b((GQV) result);
        }
    }
}
