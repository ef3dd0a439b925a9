/*
 * Holds a layouter plus cleanup state for fixed groups, along with two nested helpers. r passes
 * nodeMap to the graph's Pr and handler to layouter.b when each is set, and nulls each field
 * afterwards so repeated calls skip them. qVJ is a YNd that returns one provider for any graph.
 * qVT is a rectangle kernel whose centre is derived from its bounds.
 */
using zaldaNia.jalsaTro.Layout.Organic;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace r {
    sealed class YNh : Yts {
        private readonly YtG layouter;
        private tN nodeMap;
        private qVJ handler;
        internal static char[] OS;

        internal YNh(YtG layouter) {
            this.layouter = layouter;
        }

        private Yo GetFixedGroups(tx graph) {
            // This looks up the same YNq.v key that YNj uses. When the graph has no such provider,
            // the result of Ew.xn(true) is returned in its place.
            Yo yo = graph.QA(YNq.v);
            if (yo == null) {
                yo = Ew.xn(true);
            }
            return yo;
        }

        internal void r(YtP model) {
            // Each field is nulled after use, so calling r again does nothing until the field is
            // set anew.
            if (nodeMap != null) {
                model.@do().Pr(nodeMap);
                nodeMap = null;
            }
            if (handler != null) {
                layouter.b((YtM) handler);
                handler = null;
            }
        }

        #region Nested class: qVJ
        internal sealed class qVJ : YNd {
            private Yo provider;

            internal qVJ(Yo provider) {
                this.provider = provider;
            }

            /// <summary>
            /// The graph argument is ignored, and every call returns the provider given to the
            /// constructor.
            /// </summary>
            protected override Yo Cd(tx a) {
                return provider;
            }
        }
        #endregion
        #region Nested class: qVT
        /// <summary>
        /// Kernel of a rectangle with a margin band: in the inner area the result is the unit vector
        /// of the node's offset from the centre, within the band a push that grows toward the inner
        /// area, and outside the box the result is cleared.
        /// </summary>
        internal sealed class qVT : YtM {
            /// <summary>
            /// The margin is the band width measured in from each edge. It is also the divisor for
            /// the edge push, so the push reaches 1 at the inner border, where dx = width / 2 -
            /// margin.
            /// </summary>
            double margin = 50.0d;

            public qVT() {
                // All bounds are still 0 here, so the centre starts at (0,0) until Y or a setter
                // runs.
                this.centerX = x + (this.width / 2.0d);
                this.centerY = this.y + (this.height / 2.0d);
            }

            public qVT(double x, double y, double width, double height, double margin) {
                this.centerX = this.x + (this.width / 2.0d);
                this.centerY = this.y + (this.height / 2.0d);

                // Y stores the bounds and derives the centre from them, replacing the centre
                // computed above from the still-zero fields.
                this.Y(x, y, width, height);
                this.margin = margin;
            }

            public YtC kk(Ytw node, YtR context, YtV result) {
                YtC position = node.h0();
                // A box with no positive width or height returns result exactly as it was passed
                // in.
                if (width <= 0.0 || height <= 0.0) {
                    return result;
                }
                // The inner area is the box shrunk by margin on every side.
                double innerWidth = width - 2.0d * margin;
                double innerHeight = height - 2.0d * margin;
                double dx = position.ex() - centerX;
                double dy = position.ez() - centerY;
                if (Rq.J(dx, 576, 593) > width / 2.0d || Rq.J(dy, 1005, 1020) > height / 2.0d) {
                    result.hJ();
                    return result;
                }
                // In the inner area the raw offset (dx, dy) is written and hS is called on it.
                if (Rq.J(dx, 539, 522) <= innerWidth / 2.0d && Rq.J(dy, 569, 552) <= innerHeight / 2.0d) {
                    result.kX(dx, dy, 0.0d);
                    result.hS();
                    return result;
                }
                double pushX = 0.0d;
                double pushY = 0.0d;
                // On a side band the push is the distance to the near edge divided by margin. With
                // width 200 and margin 50, innerWidth is 100, so dx = 80 gives pushX = 100 - 80 =
                // 20 and an x component of 0.4, while dx = 60 gives 0.8. The left side mirrors
                // this with a negative pushX.
                if (dx > innerWidth / 2.0d) {
                    pushX = width / 2.0d - dx;
                    if (Rq.J(dy, 486, 503) <= innerHeight / 2.0d) {
                        result.kX(pushX / margin, 0.0d, 0.0d);
                        return result;
                    }
                } else if (dx < -innerWidth / 2.0d) {
                    pushX = -width / 2.0d - dx;
                    if (Rq.J(dy, 625, 608) <= innerHeight / 2.0d) {
                        result.kX(pushX / margin, 0.0d, 0.0d);
                        return result;
                    }
                }
                // The y bands repeat the x logic. A point in an x band that fails the inner y test
                // falls through to here with pushX still set.
                if (dy > innerHeight / 2.0d) {
                    pushY = height / 2.0d - dy;
                    if (Rq.J(dx, 427, 442) <= innerWidth / 2.0d) {
                        result.kX(0.0d, pushY / margin, 0.0d);
                        return result;
                    }
                } else if (dy < -innerHeight / 2.0d) {
                    pushY = -height / 2.0d - dy;
                    if (Rq.J(dx, 92, 77) <= innerWidth / 2.0d) {
                        result.kX(0.0d, pushY / margin, 0.0d);
                        return result;
                    }
                }
                // Only corner cells reach this point, with both pushX and pushY set. The corner is
                // measured against a radius of margin, and results beyond it are cleared. Inside
                // it, (pushX, pushY) goes through hS and then dd with 1 - len / margin.
                double cornerX = margin - Rq.J(pushX, 391, 406);
                double cornerY = margin - Rq.J(pushY, 696, 681);
                double len = Vf.g((cornerX * cornerX) + (cornerY * cornerY), 174, 216);
                if (len > margin) {
                    result.hJ();
                    return result;
                }
                double d = 1.0d - len / margin;
                result.kX(pushX, pushY, 0.0d);
                result.hS();
                result.dd(d);
                return result;
            }

            [System.Runtime.CompilerServices.SpecialName] public double e()
            {
                return margin;
            }

            [System.Runtime.CompilerServices.SpecialName] public void d(double value)
            {
                 margin = value;
            }

            private double width;

            private double height;

            private double x;

            private double y;

            /// <summary>
            /// This is the cached centre that kk reads instead of x and y. Y and every bounds
            /// setter keep it in step, while the margin setter d leaves it alone.
            /// </summary>
            private double centerX;

            private double centerY;

            [System.Runtime.CompilerServices.SpecialName] public double b()
            {
                return height;
            }

            [System.Runtime.CompilerServices.SpecialName] public void b(double value)
            {
                height = value;
                // The centre is recomputed from the current y so that kk sees the new height.
                this.centerY = this.y + (value / 2.0d);
            }

            [System.Runtime.CompilerServices.SpecialName] public double c()
            {
                return width;
            }

            [System.Runtime.CompilerServices.SpecialName] public void e(double value)
            {
                 this.width = value;
                 this.centerX = this.x + (value / 2.0d);
            }

            [System.Runtime.CompilerServices.SpecialName] public double a()
            {
                return x;
            }

            [System.Runtime.CompilerServices.SpecialName] public void a(double value)
            {
                this.x = value;
                this.centerX = value + (this.width / 2.0d);
            }

            [System.Runtime.CompilerServices.SpecialName] public double d()
            {
                return y;
            }

            [System.Runtime.CompilerServices.SpecialName] public void c(double value)
            {
                this.y = value;
                this.centerY = value + (this.height / 2.0d);
            }

            public void Y(double x, double y, double width, double height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                this.centerX = this.x + (this.width / 2.0d);
                this.centerY = this.y + (this.height / 2.0d);
            }

        }
        #endregion
    }
}
