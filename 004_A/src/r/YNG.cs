/*
 * Computes a per-node step value that is corrected by how the node's h7() vector turns from call
 * to call. hv takes h6(), adds the correction from j, passes the sum through sq.d with 1.0 and
 * keeps the result at or above 0.0. j records the new vector in the per-node qVs history that l
 * supplies. It then picks one of four factors by whether the last two cosines share a sign.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace r {
    sealed class YNG : YEq {
        internal double Y;
        internal double U;
        internal double t;
        internal double E;
        private to histories;

        /// <summary>
        /// The defaults follow the constructor order: oscillating positive, steady positive,
        /// oscillating negative, steady negative.
        /// </summary>
        internal YNG() : this(0.009000000000000001d, 0.039d, 0.01d, 0.04d) {
        }
        internal YNG(double oscillatingPositiveFactor, double steadyPositiveFactor, double oscillatingNegativeFactor, double steadyNegativeFactor) {
            histories = new EL();
            E = oscillatingNegativeFactor;
            Y = steadyPositiveFactor;
            U = oscillatingPositiveFactor;
            t = steadyNegativeFactor;
        }

        public double hv(Ytw node, YtR context) {
            if (node.h9() == 1.0) {
                // A node whose h9() is exactly 1.0 gets 0.0, and its history is not updated.
                return 0.0;
            }
            double adjustment = this.j(node);
            double value = node.h6() + adjustment;
            return Math.Max(0.0, sq.d(value, 1.0, 900, 973));
        }

        internal double j(Ytw node) {
            qVs history = l(node);
            history.a(node.h7());
            double current = history.e();
            double previous = history.c();
            // A product of at least 0.0 (same sign or a zero) uses the steady factor Y or t;
            // otherwise U or E is used. With the defaults, cosines 0.2 then 0.5 give 0.039 * 0.5 =
            // 0.0195, while -0.2 then 0.5 give 0.009 * 0.5 = 0.0045.
            if ((previous * current) >= 0.0) {
                if (current > 0.0) {
                    return Y * current;
                }
                return t * current;
            }
            if (current > 0.0) {
                return U * current;
            }
            return E * current;
        }

        internal qVs l(Ytw node) {
            // A history is created on first request and stored under the node, so each node keeps
            // one qVs across calls.
            qVs history = (qVs) histories.kP(node);
            if (history == null) {
                history = new qVs();
                histories.A(node, history);
            }
            return history;
        }

        internal sealed class qVs {
            private YtV current;
            private YtV previous;
            private double cosine;
            private double previousCosine;

            [System.Runtime.CompilerServices.SpecialName]
            public double f() {
                return previousCosine;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public YtC b() {
                return previous;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public YtC d() {
                return current;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(YtC vector) {
                // Components are copied, not the vector object, so later changes to the caller's
                // vector do not reach the history. current is moved into previous before the new
                // value is written.
                previous.ey(current.ex());
                previous.e0(current.ez());
                previous.e2(current.e1());
                current.ey(vector.ex());
                current.e0(vector.ez());
                current.e2(vector.e1());
                this.UpdateCosine();
            }

            private void UpdateCosine() {
                // The old cosine is saved first so that c() returns the cosine of the step before.
                // A zero hF() on either vector gives a cosine of 0.0 instead of a division by
                // zero.
                previousCosine = this.cosine;
                double num = current.hF();
                double num2 = previous.hF();
                if ((num == 0.0) || (num2 == 0.0)) {
                    this.cosine = 0.0;
                } else {
                    this.cosine = ((current.ex() * previous.ex()) + (current.ez() * previous.ez()) + (current.e1() * previous.e1())) / (num * num2);
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double e() {
                return this.cosine;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double c() {
                return this.previousCosine;
            }

            public qVs() {
                current = new Yto();
                previous = new Yto();
            }
        }
    }
}
