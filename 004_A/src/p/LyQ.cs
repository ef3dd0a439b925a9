/*
 * Keeps the laid-out nodes inside the rectangle `bounds`. When some node lies too far from the
 * centre of the current layout box, the layout is scaled about that box. The whole layout is then
 * shifted unless `bounds.nr` accepts the resulting box. cB hides the nodes whose info h9 equals
 * 1.0 before running this work and restores them afterwards, so those nodes are neither scaled nor
 * moved.
 */
using p;

namespace p {
    internal sealed class LyQ : LLx {
        private Lj.Ae bounds;

        public LyQ(Lj.Ae bounds) {
            this.bounds = bounds;
        }

        /// <summary>
        /// Nodes with h9 exactly 1.0 are collected first and hidden with `hider.rf`. `hider.N` runs
        /// after `p`, so `p` sees only the other nodes.
        /// </summary>
        public void cB(LLM context, LLF layout) {
            aq graph = layout.@do();
            gW hider = new gW(graph);
            nn fixedNodes = new nn();
            ng nodes = graph.gp();
            while (((LU) nodes).u) {
                nD node = nodes.u;
                if (layout.jn(node).h9() == 1.0d) {
                    fixedNodes.Add(node);
                }

                nodes.s();
            }

            hider.rf(fixedNodes);
            this.p(context, layout);
            hider.N();
        }

        /// <summary>
        /// Returns with nothing changed when the graph has no nodes, or when any node's h5 exceeds
        /// `bounds.E` or its h4 exceeds `bounds.r`.
        /// </summary>
        internal void p(LLM context, LLF layout) {
            aq graph = layout.@do();
            if (((zaldaNia.jalsaTro.Algorithms.Graph) graph).e == 0) {
                return;
            }

            ng sizeCheck = graph.gp();
            while (((LU) sizeCheck).u) {
                LLF.TKv info = layout.jn(sizeCheck.u);
                if (info.h5() > this.bounds.E) {
                    return;
                }

                if (info.h4() > ((Lj) this.bounds).r) {
                    return;
                }

                sizeCheck.s();
            }

            // Each node limits the scale factors by the room left for half its size inside half
            // the bounds, divided by its vE.oU.K distance from the current box.
            Lj current = this.T(context, layout);
            double halfWidth = this.bounds.E / 2.0d;
            double halfHeight = ((Lj) this.bounds).r / 2.0d;
            double scaleX = 1.0d;
            double scaleY = 1.0d;
            ng scaleCheck = graph.gp();
            while (((LU) scaleCheck).u) {
                LLF.TKv info = layout.jn(scaleCheck.u);
                double distanceX = vE.oU.K(current.t - info.h1(), 'à', 165);
                double distanceY = vE.oU.K(current.V - info.h2(), 'ţ', 294);
                double roomX = halfWidth - (info.h5() / 2.0d);
                double roomY = halfHeight - (info.h4() / 2.0d);
                scaleX = vE.oU.n(scaleX, roomX / distanceX, 'Œ', 279);
                scaleY = vE.oU.n(scaleY, roomY / distanceY, 'ą', 320);
                scaleCheck.s();
            }

            // Scaling happens only when a factor ends below 1.0. The origin passed is the current
            // box's t and V.
            if (scaleX < 1.0d || scaleY < 1.0d) {
                this.V(context, layout, current.t, current.V, scaleX, scaleY);
            }

            // The box is measured again after scaling because the shift is taken from the scaled
            // box. The shift is computed before the nr check, but it is applied only when nr
            // rejects the box.
            Lj scaled = this.T(context, layout);
            double shiftX = ((Lj) this.bounds).t - scaled.t;
            double shiftY = ((Lj) this.bounds).V - scaled.V;
            if (this.bounds.nr(scaled)) {
                return;
            }

            ng moveNodes = graph.gp();
            while (((LU) moveNodes).u) {
                LLF.TKv info = layout.jn(moveNodes.u);
                info.g(info.h1() + shiftX);
                info.f(info.h2() + shiftY);
                moveNodes.s();
            }
        }

        /// <summary>
        /// Starts from double.MaxValue and double.MinValue (the most negative double), then folds
        /// in every node's h1 and h2 through vE.oU.n. Callers in this file reach it only for a
        /// graph with at least one node.
        /// </summary>
        internal Lj T(LLM context, LLF layout) {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            ng nodes = layout.@do().gp();
            while (((LU) nodes).u) {
                LLF.TKv info = layout.jn(nodes.u);
                minX = vE.oU.n(minX, info.h1(), '\u009D', 216);
                minY = vE.oU.n(minY, info.h2(), '͋', 782);
                maxX = vE.oU.n(maxX, info.h1(), 'ǯ', 425);
                maxY = vE.oU.n(maxY, info.h2(), 'ʵ', 755);
                nodes.s();
            }

            return new Lj.Ae(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// The transform is built from three calls in order: e with the origin, y with the scale
        /// factors, then e with the negated origin. One point object is reused for each node; its
        /// h1 and h2 go through transform.t and are written back with g and f.
        /// </summary>
        internal void V(LLM context, LLF layout, double originX, double originY, double scaleX, double scaleY) {
            aq graph = layout.@do();
            Lv transform = new Lv();
            nO point = new nO.vQ();
            transform.e(originX, originY);
            transform.y(scaleX, scaleY);
            transform.e(-originX, -originY);
            ng nodes = graph.gp();
            while (((LU) nodes).u) {
                nD node = nodes.u;
                LLF.TKv info = layout.jn(node);
                point.s(info.h1(), info.h2());
                transform.t(point, point);
                info.g(point.u);
                info.f(point.E);
                nodes.s();
            }
        }
    }
}
