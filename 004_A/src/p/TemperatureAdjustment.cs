/*
 * Computes a node's next heat as its current heat plus an adjustment driven by how its h7() vector
 * turns between calls. A History per node, keyed by the nodeInfo object, keeps the previous and
 * current vectors and the cosine between them. GetAdjustment feeds in the new vector and picks one
 * of four rates, by whether the cosine changed sign and whether it is positive. qe then bounds the
 * sum with GsV.l against 1 and Math.Max against 0.
 */
using System;

namespace p {
    sealed class TemperatureAdjustment : Gcf {
        internal double steadyIncrease;
        internal double oscillationIncrease;
        internal double steadyDecrease;
        internal double oscillationDecrease;
        private Wt histories;

        internal TemperatureAdjustment() : this(0.009000000000000001, 0.039, 0.01, 0.04) {
        }

        /// <summary>
        /// a goes to oscillationIncrease, b to steadyIncrease, c to oscillationDecrease and d to
        /// steadyDecrease, so the defaults give 0.009, 0.039, 0.01 and 0.04 respectively.
        /// </summary>
        internal TemperatureAdjustment(double a, double b, double c, double d) {
            this.histories = new uV();
            this.oscillationDecrease = c;
            this.steadyIncrease = b;
            this.oscillationIncrease = a;
            this.steadyDecrease = d;
        }

        public double qe(GQG nodeInfo, GuO context) {
            // GetAdjustment is not called here, so these nodes leave their History untouched.
            if (nodeInfo.h9() == 1d) {
                return 0d;
            } 

            double adjustment = this.GetAdjustment(nodeInfo);
            double heat = nodeInfo.h6() + adjustment;

            return Math.Max(0d, GsV.l(heat, 1d, 527, 608));
        }

        internal double GetAdjustment(GQG nodeInfo) {
            TemperatureAdjustment.History history = this.GetHistory(nodeInfo);
            history.Current = nodeInfo.h7();

            double cosine = history.Cosine;
            double previousCosine = history.PreviousCosine;

            // A negative product means the cosine changed sign since the last call, and NaN lands
            // here too. Each rate is multiplied by the cosine. With the defaults, a steady cosine
            // of -0.5 gives 0.04 * -0.5 = -0.02, and a flip to 0.5 gives 0.009 * 0.5 = 0.0045.
            if (!(previousCosine * cosine >= 0d)) {
                if (cosine > 0d) {
                    return this.oscillationIncrease * cosine;
                }
                return this.oscillationDecrease * cosine;
            }
            if (cosine > 0d) {
                return this.steadyIncrease * cosine;
            }
            return this.steadyDecrease * cosine;
        }

        internal TemperatureAdjustment.History GetHistory(GQG nodeInfo) {
            // Created on first use. On that first call previousCosine is still 0, so the product
            // is 0 and a steady rate applies.
            TemperatureAdjustment.History history = (TemperatureAdjustment.History) this.histories.lf((object) nodeInfo);
            if (history == null) {
                history = new TemperatureAdjustment.History();
                this.histories.S(nodeInfo, history);
            }

            return history;
        }

        internal sealed class History {
            private GQW current;
            private GQW previous;
            private double cosine;
            private double previousCosine;

            public double LastCosine {
                get {
                    return this.previousCosine;
                }
            }

            public GQV Previous {
                get {
                    return this.previous;
                }
            }

            public GQV Current {
                get {
                    return this.current;
                }
                set {
                    // Components are copied through ey, e0 and e2 into History's own GQi objects,
                    // so the object passed in is never stored.
                    this.previous.ey(this.current.ex());
                    this.previous.e0(this.current.ez());
                    this.previous.e2(this.current.e1());

                    this.current.ey(value.ex());
                    this.current.e0(value.ez());
                    this.current.e2(value.e1());

                    this.UpdateCosine();
                }
            }

            /// <summary>
            /// The old cosine moves to previousCosine first. The new one is the dot product divided
            /// by the two qr() values, and it is 0 whenever either of them is 0.
            /// </summary>
            void UpdateCosine() {
                this.previousCosine = this.cosine;
                double currentLength = this.current.qr();
                double previousLength = this.previous.qr();
                
                if (currentLength == 0d || previousLength == 0d) {
                    this.cosine = 0d;
                    return;
                } 

                this.cosine = (this.current.ex() * this.previous.ex() + this.current.ez() * this.previous.ez() + this.current.e1() * this.previous.e1()) / (currentLength * previousLength);
            }

            public double Cosine {
                get {
                    return this.cosine;
                }
            }

            public double PreviousCosine {
                get {
                    return this.previousCosine;
                }
            }

            public History() {
                this.current = new GQi();
                this.previous = new GQi();
            }
        }
    }
}
