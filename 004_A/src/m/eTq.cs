/*
 * Attaches extra force handlers to nodes for fixed groups during a layout run and detaches them
 * afterwards. dg gives each fixed group an inner force over its inset rectangle and a border force
 * over its bounds widened by a margin. Each border force is linked into the list of the nearest
 * fixed ancestor, or into one list shared by top-level nodes, and every other node is mapped to
 * its nearest fixed ancestor's list. dg also sets lengths for edges that cross fixed-group
 * boundaries and passes an RGY over the node map to layout.a. The nodeForces and forceHandler
 * fields hold that state until Y, which must follow dg, releases the map and passes the handler to
 * layout.b.
 */
namespace m {
    internal sealed class eTq : eeB {
        internal static byte[] yw;
        private readonly eeN layout;
        /// <summary>
        /// Maps each node to the shared Wz force list of its nearest fixed ancestor. It is created
        /// in dg and released in Y.
        /// </summary>
        private WR nodeForces;
        private RGY forceHandler;

        internal eTq(eeN layout) {
            this.layout = layout;
        }

        private WH GetFixedGroups(TK graph) {
            // When the graph has no provider under eTU.S, the provider from Ty.VE(true) is used
            // instead.
            WH n = graph.Pt(eTU.S);
            if (n == null) {
                n = Ty.VE((object) true);
            }
            return n;
        }

        public void dg(eeR context, eeC data) {
            TK graph = data.@do();
            // Returns before any map is created when KK.Ra(graph) is true.
            if (KK.Ra(graph)) {
                return;
            }
            WH insetsProvider = graph.Pt(Dz.x);
            nodeForces = graph.VP();
            KK grouping = new KK(graph);
            WR groupForces = graph.VP();
            WR borderForces = graph.VP();
            Wz topLevelForces = new Wz();
            // These insets apply to groups that have no entry of their own in the insets provider.
            Wf defaultInsets = new Wf(5, 5, 5, 5);
            WH fixedGroups = GetFixedGroups(graph);
            int fixedGroupCount = 0;
            WB wb = graph.VD();
            while (wb.Q) {
                WC group = wb.f;
                if (grouping.RR(group) && fixedGroups.O(group)) {
                    fixedGroupCount++;
                    Wf insets = defaultInsets;
                    if (insetsProvider != null) {
                        Wf t = Wi.yh(insetsProvider.U(group));
                        if (t != null) {
                            insets = t;
                        }
                    }
                    double gx = graph.wy(group) + insets.a;
                    double gy = graph.ww(group) + insets.Y;
                    double gw = graph.wd(group) - insets.a - insets.n;
                    double gh = graph.wu(group) - insets.Y - insets.x;
                    // The margin is a tenth of what eTi.m yields for the inner width and height.
                    // It is passed to the inner force and also widens the border rectangle.
                    double margin = eTi.m(gw, gh, '\u039C', '\u03A0') / 10;
                    eez innerForce = new eez(new eTD(gx, gy, gw, gh, margin), eez.G, 0d, 1d);
                    innerForce.b(10d);
                    Wz forces = new Wz(1);
                    forces.Add(innerForce);
                    groupForces.U(group, forces);
                    // The border rectangle grows the group bounds by margin on every side, so
                    // RGx's shell (its size minus twice the margin) equals the group itself. A 100
                    // by 80 group at (0, 0) with margin 9 gives RGx(-9, -9, 118, 98, 9), whose
                    // shell is 100 by 80.
                    eez borderForce = new eez(new RGx(graph.wy(group) - margin, graph.ww(group) - margin, graph.wd(group) + 2 * margin, graph.wu(group) + 2 * margin, margin), eez.Y, 0d, 1d);
                    borderForce.a(eez.I);
                    borderForce.b(10d);
                    // A group's border force is added to its nearest fixed ancestor's list, or to
                    // the list shared by ungrouped nodes, in the next pass.
                    borderForces.U(group, borderForce);
                    data.aO(group).d(1d);
                    data.aO(group).b(true);
                }
                wb.L();
            }
            // Every fixed group now owns its own list, which the cast below relies on. With no
            // fixed groups the rest is skipped and no handler is registered, though nodeForces was
            // still allocated for Y to release.
            if (fixedGroupCount > 0) {
                WB groups = graph.VD();
                while (groups.Q) {
                    WC group = groups.f;
                    if (grouping.RR(group) && fixedGroups.O(group)) {
                        WC parent = grouping.p(group);
                        while (parent != grouping.J && !fixedGroups.O(parent)) {
                            parent = grouping.p(parent);
                        }
                        if (parent != grouping.J) {
                            ((Wz) groupForces.U(parent)).Add(borderForces.U(group));
                        }
                        else {
                            topLevelForces.Add(borderForces.U(group));
                        }
                    }
                    groups.L();
                }

                // Lists are shared by reference, so all nodes under one fixed group, and all
                // top-level nodes, see the same Wz, including border forces added in the pass
                // above.
                WB nodes = graph.VD();
                while (nodes.Q) {
                    WC node = nodes.f;
                    eeC.RFp info = data.aO(node);
                    // A fixed group is skipped only when its info.hz() is also true. Every other
                    // node gets the list of its nearest fixed ancestor.
                    if (!info.hz() || !fixedGroups.O(node)) {
                        WC parent = grouping.p(node);
                        while (parent != grouping.J && !fixedGroups.O(parent)) {
                            parent = grouping.p(parent);
                        }
                        if (parent == grouping.J) {
                            nodeForces.U(node, topLevelForces);
                        }
                        else {
                            nodeForces.U(node, groupForces.U(parent));
                        }
                    }
                    nodes.L();
                }

                Wm edges = graph.VA();
                while (edges.Q) {
                    Wv edge = edges.M;
                    // source and target are the grouping parents of the edge's end nodes. Only
                    // three cases set a length. Edges whose ends share a fixed parent, or touch no
                    // fixed parent, keep theirs.
                    if (!grouping.RL(edge)) {
                        WC source = grouping.p(edge.c);
                        WC target = grouping.p(edge.M);
                        bool sourceFixed = source != grouping.J && fixedGroups.O(source);
                        bool targetFixed = target != grouping.J && fixedGroups.O(target);
                        if (sourceFixed && targetFixed && target != source) {
                            double txm = graph.w(source);
                            double tym = graph.m(source);
                            double sxm = graph.w(target);
                            double sym = graph.m(target);
                            // Between two different fixed parents, the length comes from vU.x
                            // applied to the squared distance between the two groups' w and m
                            // coordinates.
                            double dlen = vU.x((sxm - txm) * (sxm - txm) + (sym - tym) * (sym - tym), 'n', 113);
                            data.aO(edge).a(dlen);
                        }
                        else if (targetFixed && source == grouping.J) {
                            // Half the target group's width and height feed vU.x. A 100 by 80
                            // group passes 50*50 + 40*40 = 4100, and the result is scaled by 0.3.
                            double w2 = graph.wd(target) / 2;
                            double h2 = graph.wu(target) / 2;
                            double d2 = vU.x(w2 * w2 + h2 * h2, '\u03C7', 984);
                            data.aO(edge).a(d2 * 0.3);
                        }
                        else if (sourceFixed && target == grouping.J) {
                            double w1 = graph.wd(source) / 2;
                            double h1 = graph.wu(source) / 2;
                            double d1 = vU.x(w1 * w1 + h1 * h1, '\u02DA', 709);
                            data.aO(edge).a(d1 * 0.3);
                        }
                    }
                    edges.L();
                }
                // The handler is registered only when at least one fixed group exists.
                forceHandler = new RGY(nodeForces);
                this.layout.a((eWL) forceHandler);
            }
            // Releasing these two maps leaves the Wz lists alive, since nodeForces still refers to
            // them.
            graph.ra(groupForces);
            graph.ra(borderForces);
            grouping.p();
        }

        internal void Y(eeC data) {
            // Both fields are set to null, so a second call does nothing.
            if (nodeForces != null) {
                data.@do().ra(nodeForces);
                nodeForces = null;
            }
            if (forceHandler != null) {
                this.layout.b((eWL) forceHandler);
                forceHandler = null;
            }
        }

        /// <summary>
        /// Returns the node-to-forces map given at construction, whatever graph II is asked about.
        /// </summary>
        internal sealed class RGY : eTp {
            internal static char[] O;
            private WH forces;

            internal RGY(WH forces) {
                this.forces = forces;
            }

            protected override WH II(TK a) {
                return this.forces;
            }
        }

        /// <summary>
        /// A rectangle force handler with a band of width margin inside its edges. Each setter
        /// keeps centerX and centerY at the middle of the current x, y, width and height.
        /// </summary>
        internal sealed class RGx : eWL {
            private double width;
            private double height;
            private double x;
            private double y;
            private double centerX;
            private double centerY;
            private double margin = 50;

            public void w(double f, double g, double h, double i) {
                this.x = f;
                this.y = g;
                this.width = h;
                this.height = i;
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
            }

            public double e() {
                return margin;
            }

            public void d(double f) {
                margin = f;
            }

            public double b() {
                return height;
            }

            public void b(double f) {
                this.height = f;
                this.centerY = this.y + f / 2;
            }

            public double c() {
                return width;
            }

            public void e(double f) {
                this.width = f;
                this.centerX = this.x + f / 2;
            }

            public double a() {
                return x;
            }

            public void a(double f) {
                this.x = f;
                this.centerX = f + this.width / 2;
            }

            public double d() {
                return y;
            }

            public void c(double f) {
                this.y = f;
                this.centerY = f + this.height / 2;
            }

            public RGx() {
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
            }

            public RGx(
                    double f,
                    double g,
                    double h,
                    double i,
                    double j) {
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
                this.w(f, g, h, i);
                this.margin = j;
            }

            public eea gg(
                    eeJ f,
                    eeR g,
                    eei h) {
                eea position = f.h0();
                // A rectangle with no positive width or height returns h unchanged.
                if (this.width <= 0 || this.height <= 0) {
                    return h;
                }
                double shell_width = this.width - 2 * this.margin;
                double shell_height = this.height - 2 * this.margin;
                double distx = position.ex() - this.centerX;
                double disty = position.ez() - this.centerY;
                // When either offset, measured through iB.Wj.W, exceeds half the width or height,
                // h.RK() is called and h is returned.
                if (iB.Wj.W(distx, '\u00A3', 202) > this.width / 2 || iB.Wj.W(disty, 'a', 8) > this.height / 2) {
                    h.RK();
                    return h;
                }
                // Within the shell, the rectangle shrunk by margin on each side, h gets the raw
                // offset from the center and then Rn.
                if (iB.Wj.W(distx, '}', 20) <= shell_width / 2 && iB.Wj.W(disty, '\u03D8', 945) <= shell_height / 2) {
                    h.gu(distx, disty, 0);
                    h.Rn();
                    return h;
                }
                double dcx = 0;
                double dcy = 0;
                // In a side band, dcx is the signed gap to the outer edge. With width 118, margin
                // 9 and distx 55, the shell half-width is 50, so dcx = 59 - 55 = 4 and h gets 4/9,
                // about 0.44. This value falls to 0 at the edge, and distx = -55 gives -0.44.
                if (distx > shell_width / 2) {
                    dcx = this.width / 2 - distx;
                    if (iB.Wj.W(disty, '\u02A0', 713) <= shell_height / 2) {
                        h.gu(dcx / this.margin, 0, 0);
                        return h;
                    }
                }
                else if (distx < -shell_width / 2) {
                    dcx = -this.width / 2 - distx;
                    if (iB.Wj.W(disty, '\u0082', 235) <= shell_height / 2) {
                        h.gu(dcx / this.margin, 0, 0);
                        return h;
                    }
                }
                if (disty > shell_height / 2) {
                    dcy = this.height / 2 - disty;
                    if (iB.Wj.W(distx, '\u00E9', 128) <= shell_width / 2) {
                        h.gu(0, dcy / this.margin, 0);
                        return h;
                    }
                }
                else if (disty < -shell_height / 2) {
                    dcy = -this.height / 2 - disty;
                    if (iB.Wj.W(distx, '\u0309', 864) <= shell_width / 2) {
                        h.gu(0, dcy / this.margin, 0);
                        return h;
                    }
                }
                // Passing neither side-band test leaves the corner case. d and d_4 are margin
                // minus iB.Wj.W of each gap, and when vU.x of d*d + d_4*d_4 exceeds margin, h.RK()
                // is called.
                double d = this.margin - iB.Wj.W(dcx, '\u0351', 824);
                double d_4 = this.margin - iB.Wj.W(dcy, '\u0176', 287);
                double distToCenter = vU.x(d * d + d_4 * d_4, '\u00C7', 216);
                if (distToCenter > this.margin) {
                    h.RK();
                    return h;
                }
                // The weight drops from 1 toward 0 as distToCenter approaches margin. Unlike the
                // side bands, the unscaled gaps go into h before Rn and aa.
                double weight = 1 - distToCenter / this.margin;
                h.gu(dcx, dcy, 0);
                h.Rn();
                h.aa(weight);
                return h;
            }
        }
    }
}
