/*
 * Works on node boxes using target positions held by the layouter. TjH moves every node that has a
 * target straight onto it. TjD moves each such node part of the way and reports the largest step
 * it took, so a caller can repeat it until the steps get small. Both pick their node cursor and
 * box source the same way: from the WA's view `x` and coordinates `X` when the graph is a WA, and
 * from the graph itself otherwise.
 */
using p;

namespace p {
    abstract internal class Lyj {
        public sealed class TjH : p.Lyj {
            public TjH(p.Lgv layouter, p.aq graph) : base(layouter, graph) {}

            /// <summary>
            /// Nodes without layouter info are skipped. For the others, the box's corner is set so
            /// that its centre lands on the target. For example, target (100, 40) with width 30 and
            /// height 10 gives O(85, 35).
            /// </summary>
            public void e() {
                nU nodes;
                yc coordinates;
                if (this.u is WA) {
                    yh view = ((WA) (object) this.u).x;
                    coordinates = ((WA) (object) this.u).X;
                    nodes = view.nP();
                }
                else {
                    nodes = this.u.nP();
                    coordinates = this.u;
                }

                while (nodes.u) {
                    object node = nodes.m();
                    LLB target = this.P.a(node);
                    if ((target == null)) {
                        continue;
                    }

                    yn box = coordinates.nv(node);
                    double height = box.R;
                    double width = box.h;
                    box.O(target.h1() - width / 2.0, target.h2() - height / 2.0);
                }
            }
        }

        public sealed class TjD : p.Lyj {
            internal static byte[] Ax;

            public TjD(p.Lgv layouter, p.aq graph) : base(layouter, graph) {}

            /// <summary>
            /// Each node more than 1.5 from its target moves along the line toward it by a step
            /// taken through vE.oU.n from `limit` and distance times `factor`. Nodes at 1.5 or
            /// closer do not move and do not count toward the result. The return value is 0 when no
            /// node moves.
            /// </summary>
            public double Gy(double limit, double factor) {
                if (this.u is WA) {
                    yh view = ((WA) (object) this.u).x;
                    yc coordinates = ((WA) (object) this.u).X;
                    nU nodes = view.nP();
                    double largestStep = 0.0d;
                    while (nodes.u) {
                        object node = nodes.m();
                        LLB target = this.P.a(node);
                        if ((target == null)) {
                            continue;
                        }

                        yn box = coordinates.nv(node);
                        double centerX = box.u + box.h / 2.0;
                        double centerY = box.V + box.R / 2.0;
                        double targetX = target.h1();
                        double targetY = target.h2();
                        double dx = targetX - centerX;
                        double dy = targetY - centerY;
                        double distance = jU.u(dx * dx + dy * dy, 'μ', 'λ');
                        if (!(distance > 1.5d)) {
                            continue;
                        }

                        double step = vE.oU.n(limit, distance * factor, 'Ϛ', 927);
                        largestStep = vE.oU.n(largestStep, step, '\u034F', 777);
                        // The unit direction (dx, dy) / distance is scaled by step, and half the
                        // box size is taken off to get the corner. For example, dx 30, dy 40,
                        // distance 50 and step 5 move the centre by (3, 4).
                        double newX = centerX + (step * dx) / distance - box.h / 2.0;
                        double newY = centerY + (step * dy) / distance - box.R / 2.0;
                        box.O(newX, newY);
                    }

                    return largestStep;
                }
                else {
                    // Matches the WA branch step for step; only the node cursor and the coordinate
                    // source differ.
                    nU nodes = this.u.nP();
                    yc coordinates = this.u;
                    double largestStep = 0.0d;
                    while (nodes.u) {
                        object node = nodes.m();
                        LLB target = this.P.a(node);
                        if ((target == null)) {
                            continue;
                        }

                        yn box = coordinates.nv(node);
                        double centerX = box.u + box.h / 2.0;
                        double centerY = box.V + box.R / 2.0;
                        double targetX = target.h1();
                        double targetY = target.h2();
                        double dx = targetX - centerX;
                        double dy = targetY - centerY;
                        double distance = jU.u(dx * dx + dy * dy, 'μ', 'λ');
                        if (!(distance > 1.5d)) {
                            continue;
                        }

                        double step = vE.oU.n(limit, distance * factor, 'Ϛ', 927);
                        largestStep = vE.oU.n(largestStep, step, '\u034F', 777);
                        double newX = centerX + (step * dx) / distance - box.h / 2.0;
                        double newY = centerY + (step * dy) / distance - box.R / 2.0;
                        box.O(newX, newY);
                    }

                    return largestStep;
                }
            }
        }

        protected Lgv P;

        protected aq u;

        /// <summary>
        /// Checks graph before layouter, so when both are null the message names the LayoutGraph.
        /// </summary>
        protected Lyj(Lgv layouter, aq graph) {
            if (graph == null) {
                throw new System.ArgumentException("LayoutGraph must not be null");
            }

            if (layouter == null) {
                throw new System.ArgumentException("Layouter must not be null");
            }

            this.P = layouter;
            this.u = graph;
        }
    }
}
