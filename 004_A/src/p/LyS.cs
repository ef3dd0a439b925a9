/*
 * Defines output restrictions for a layouter as private nested subclasses, created through the
 * factories e, Q, X and p and through the shared instance `u`. Every restriction implements xx,
 * which looks up the layouter's Lgi stage, or adds one if none exists, and configures it with the
 * restriction's own values. The three cage variants also build stage objects in their
 * constructors. Their GE and Gt methods pass those same objects to the layouter, so GE and Gt
 * always work with the instances made when the restriction was created.
 */
using p;

namespace p {
    public abstract class LyS {
        /// <summary>
        /// A single shared instance; its xx only calls `e` on the layouter's Lgi stage.
        /// </summary>
        public static readonly LyS u = new LyS.NoRestriction();

        private sealed class NoRestriction : LyS {
            internal override void xx(LLh layouter) {
                this.V(layouter).e();
            }

            public override string ToString() {
                return "OutputRestriction.NONE";
            }
        }

        private sealed class RectangularCageRestriction : LyS {
            /// <summary>
            /// Built once, so GE and Gt see the same object.
            /// </summary>
            private LLx cageStage;

            private readonly double x;

            private readonly double y;

            private readonly double width;

            private readonly double height;

            /// <summary>
            /// The arguments are passed in the same order to Lj.Ae, the rectangle that LyQ uses as
            /// its bounds.
            /// </summary>
            public RectangularCageRestriction(double x, double y, double width, double height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                this.cageStage = new LyQ(new Lj.Ae(x, y, width, height));
            }

            internal override void xx(LLh layouter) {
                this.V(layouter).Q(this.x, this.y, this.width, this.height);
            }

            /// <summary>
            /// Passes the cage stage to both layouter.V and layouter.F.
            /// </summary>
            internal override void GE(LLh layouter, aq graph) {
                layouter.V(this.cageStage);
                layouter.F(this.cageStage);
            }

            /// <summary>
            /// Calls layouter.a and layouter.jq with the same stage object used in GE.
            /// </summary>
            internal override void Gt(LLh layouter, aq graph) {
                layouter.a(this.cageStage);
                layouter.jq(this.cageStage);
            }

            public override string ToString() {
                object[] parts = new object[8];
                parts[0] = "Rectangular Cage OutputRestriction x:";
                parts[1] = this.x;
                parts[2] = " y:";
                parts[3] = this.y;
                parts[4] = " w:";
                parts[5] = this.width;
                parts[6] = " h:";
                parts[7] = this.height;
                // The eight parts alternate between labels and values and go to LDM.P.
                return LDM.P(parts, '\u0086', 158);
            }
        }

        private sealed class CircularCageRestriction : LyS {
            private LLx boundsStage;

            private LLx circleStage;

            private readonly double centerX;

            private readonly double radius;

            private readonly double centerY;

            /// <summary>
            /// The bounds stage gets the square around the circle. For example, centre (100, 50)
            /// with radius 20 gives Lj.Ae(80, 30, 40, 40). LgZ receives the radius twice, once for
            /// each axis.
            /// </summary>
            public CircularCageRestriction(double centerX, double radius, double centerY) {
                this.centerX = centerX;
                this.radius = radius;
                this.centerY = centerY;
                this.boundsStage = new LyQ(new Lj.Ae(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
                this.circleStage = new LgZ(centerX, centerY, radius, radius);
            }

            internal override void xx(LLh layouter) {
                this.V(layouter).g(this.centerX, this.centerY, this.radius);
            }

            /// <summary>
            /// The square bounds stage goes to layouter.V and the circle stage to layouter.F.
            /// </summary>
            internal override void GE(LLh layouter, aq graph) {
                layouter.V(this.boundsStage);
                layouter.F(this.circleStage);
            }

            internal override void Gt(LLh layouter, aq graph) {
                layouter.a(this.boundsStage);
                layouter.jq(this.circleStage);
            }

            public override string ToString() {
                object[] parts = new object[6];
                parts[0] = "Circular Cage OutputRestriction center x:";
                parts[1] = this.centerX;
                parts[2] = " center y:";
                parts[3] = this.centerY;
                parts[4] = " radius:";
                parts[5] = this.radius;
                return LDM.P(parts, '˾', 742);
            }
        }

        private sealed class EllipticalCageRestriction : LyS {
            private LLx boundsStage;

            private LLx ellipseStage;

            private readonly double x;

            private readonly double y;

            private readonly double width;

            private readonly double height;

            /// <summary>
            /// The ellipse stage is given the rectangle's centre and half its sides. For example, x
            /// 0, y 0, width 200, height 100 gives LgZ(100, 50, 100, 50).
            /// </summary>
            public EllipticalCageRestriction(double x, double y, double width, double height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                this.boundsStage = new LyQ(new Lj.Ae(x, y, width, height));
                this.ellipseStage = new LgZ(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
            }

            internal override void xx(LLh layouter) {
                this.V(layouter).V(this.x, this.y, this.width, this.height);
            }

            internal override void GE(LLh layouter, aq graph) {
                layouter.V(this.boundsStage);
                layouter.F(this.ellipseStage);
            }

            internal override void Gt(LLh layouter, aq graph) {
                layouter.a(this.boundsStage);
                layouter.jq(this.ellipseStage);
            }

            public override string ToString() {
                object[] parts = new object[8];
                parts[0] = "Elliptical Cage OutputRestriction x:";
                parts[1] = this.x;
                parts[2] = " y:";
                parts[3] = this.y;
                parts[4] = " width:";
                parts[5] = this.width;
                parts[6] = " height:";
                parts[7] = this.height;
                return LDM.P(parts, 'Ǟ', 454);
            }
        }

        /// <summary>
        /// Has no GE or Gt override, so only its xx call on the Lgi stage affects the layouter.
        /// </summary>
        private sealed class AspectRatioRestriction : LyS {
            private readonly double ratio;

            public AspectRatioRestriction(double ratio) {
                this.ratio = ratio;
            }

            internal override void xx(LLh layouter) {
                this.V(layouter).a(this.ratio);
            }

            public override string ToString() {
                return SW.P<object, object>("Aspect Ratio OutputRestriction ", (object) this.ratio, 808, 859);
            }
        }

        public static LyS e(double a, double b, double c, double d) {
            return new LyS.RectangularCageRestriction(a, b, c, d);
        }

        /// <summary>
        /// The second and third arguments swap on the way to the constructor. `a` is the centre x,
        /// `b` the centre y and `c` the radius.
        /// </summary>
        public static LyS Q(double a, double b, double c) {
            return new LyS.CircularCageRestriction(a, c, b);
        }

        public static LyS X(double a, double b, double c, double d) {
            return new LyS.EllipticalCageRestriction(a, b, c, d);
        }

        public static LyS p(double a) {
            return new LyS.AspectRatioRestriction(a);
        }

        abstract internal void xx(LLh layouter);

        internal virtual void GE(LLh layouter, aq graph) {
        }

        internal virtual void Gt(LLh layouter, aq graph) {
        }

        /// <summary>
        /// Scans the layouter's stages in order and returns the first one that is an Lgi. When none
        /// is found, it creates a new Lgi, adds it with layouter.a and returns it. Repeated calls
        /// therefore reuse one stage instead of adding more.
        /// </summary>
        internal virtual Lgi V(LLh layouter) {
            nU stages = ((nP) layouter.ab()).r();
            while (true) {
                if (!stages.u) {
                    break;
                }
                // The stage is taken from the cursor before the type test, so `continue` moves on
                // to the next stage.
                Lny stage = (Lny) stages.m();
                if (!(stage is Lgi)) {
                    continue;
                }
                return (Lgi) stage;
            }

            Lgi created = new Lgi();
            layouter.a((Lny) created);
            return created;
        }

        /// <summary>
        /// The constructor is private, so only the nested classes here can extend LyS.
        /// </summary>
        private LyS() {
        }
    }
}
