/*
 * Gives nodes force lists built from fixed groups and sets edge lengths around those groups. ia
 * gives each fixed group an inner GQe over its inset area and an outer GQe, built on
 * RectangleForce, over its box grown by a margin. It then adds each group's outer force to the
 * list of its nearest fixed ancestor, or to one shared top-level list. Each node is mapped in
 * nodeForces to one of those lists, and a ForceProvider over that map is registered with the
 * layout. Cleanup later unregisters the provider and hands nodeForces to Uj.
 */
namespace p {
    sealed class FixedGroupForceStage : Guy {
        /// <summary>
        /// ia registers the ForceProvider with layout and Cleanup removes it, so both calls must
        /// work on the same instance.
        /// </summary>
        readonly GQu layout;
        /// <summary>
        /// Kept from ia until Cleanup. Each value is a WX list shared with other nodes, not a copy
        /// per node.
        /// </summary>
        WQ nodeForces;
        FixedGroupForceStage.ForceProvider forceProvider;

        internal FixedGroupForceStage(GQu layout) {
            this.layout = layout;
        }

        /// <summary>
        /// Returns us.o(true) instead of null, so ia never tests a null fixedGroups.
        /// </summary>
        Gt GetFixedGroups(WO graph) {
            Gt fixedGroups = graph.lm(FixedGroupingFeature.FixedGroupNodeDpKey);

            if (fixedGroups == null) {
                fixedGroups = us.o((object) true);
            } 

            return fixedGroups;
        }

        public void ia(GuO context, Gut graphInfo) {
            WO graph = graphInfo.@do();

            // Returns before allocating anything when fZ.YY(graph) is true, the same case in which
            // FixedGroupBoundsStage skips its work.
            if (fZ.YY(graph)) {
                return;
            } 

            Gt insetsProvider = graph.lm(QX.J);
            // nodeForces is kept on the instance for Cleanup. innerForces and outerForces are
            // local and go to Uj at the end of ia.
            this.nodeForces = graph.Uk();
            fZ hierarchy = new fZ(graph);
            WQ innerForces = graph.Uk();
            WQ outerForces = graph.Uk();
            WX topLevelForces = new WX();
            Wb defaultInsets = new Wb(5d, 5d, 5d, 5d);
            Gt fixedGroups = this.GetFixedGroups(graph);
            int fixedGroupCount = 0;

            for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                Wc node = nodes.h;

                if (!hierarchy.I(node) || !fixedGroups.z(node)) {
                    continue;
                } 

                fixedGroupCount++;
                Wb insets = defaultInsets;

                if (insetsProvider != null) {
                    Wb providedInsets = We.WX(insetsProvider.g(node));

                    if (providedInsets != null) {
                        insets = providedInsets;
                    } 
                } 

                double x = graph.B(node) + insets.n;
                double y = graph.t(node) + insets.d;
                double width = graph.h(node) - insets.n - insets.o;
                double height = graph.u(node) - insets.d - insets.q;
                // margin is GsV.l of the inset width and height divided by 10. It also sets how
                // far the outer rectangle reaches past the group box on each side.
                double margin = GsV.l(width, height, 946, 989) / 10d;

                // innerForce starts the group's own WX list with capacity 1; the outer forces of
                // nested fixed groups are appended to that list in the next loop.
                GQe innerForce = new GQe(new GcA(x, y, width, height, margin), GQe.W, 0d, 1d);
                innerForce.b(10d);
                WX forces = new WX(1);
                forces.Add(innerForce);
                innerForces.V(node, forces);

                // The outer rectangle is the box read by B, t, h and u, grown by margin on every
                // side. With margin 10, a 200 by 100 box becomes 220 by 120, and its x and y move
                // back by 10.
                GQe outerForce = new GQe(new FixedGroupForceStage.RectangleForce(graph.B(node) - margin, graph.t(node) - margin, graph.h(node) + 2d * margin, graph.u(node) + 2d * margin, margin), GQe.A, 0d, 1d);
                outerForce.a(GQe.S);
                outerForce.b(10d);

                outerForces.V(node, outerForce);
                graphInfo.WK(node).d(1d);
                graphInfo.WK(node).b(true);
            }

            // Linking, edge lengths and provider registration all happen only when at least one
            // fixed group was found; innerForces and outerForces go to Uj in either case.
            if (fixedGroupCount > 0) {
                // This pass relies on the first loop having already created a list in innerForces
                // for each fixed group, which is why the two are separate loops.
                for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                    Wc node = nodes.h;

                    if (!hierarchy.I(node) || !fixedGroups.z(node)) {
                        continue;
                    } 

                    Wc ancestor = hierarchy.G(node);

                    // Intermediate groups that are not fixed are skipped. A fixed group nested in
                    // another fixed group adds its outer force to its nearest fixed ancestor's
                    // list, so its siblings get pushed out of it. Outer forces of fixed groups with
                    // no fixed ancestor go into one shared list for nodes without a fixed ancestor.
                    while (ancestor != hierarchy.N && !fixedGroups.z(ancestor)) {
                        ancestor = hierarchy.G(ancestor);
                    }

                    if (ancestor != hierarchy.N) {
                        ((WX) innerForces.g(ancestor)).Add(outerForces.g(node));
                    } else {
                        topLevelForces.Add(outerForces.g(node));
                    } 
                }

                // A node that is itself a fixed group and for which hz() is true gets no entry.
                // Every other node receives the list of its nearest fixed ancestor, or
                // topLevelForces when it has none. Because the lists are shared, a node sees its
                // ancestor's inner force plus the outer forces of all fixed groups that have the
                // same nearest fixed ancestor.
                for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                    Wc node = nodes.h;
                    Gut.jvC nodeInfo = graphInfo.WK(node);

                    if (nodeInfo.hz() && fixedGroups.z(node)) {
                        continue;
                    } 

                    Wc ancestor = hierarchy.G(node);

                    while (ancestor != hierarchy.N && !fixedGroups.z(ancestor)) {
                        ancestor = hierarchy.G(ancestor);
                    }

                    if (ancestor == hierarchy.N) {
                        this.nodeForces.V(node, topLevelForces);
                    } else {
                        this.nodeForces.V(node, innerForces.g(ancestor));
                    }
                }

                // Edges for which hierarchy.j is true are skipped. Only the immediate parents from
                // a single hierarchy.G call are tested here, not the nearest fixed ancestors.
                for (WG edges = graph.Ue(); ((GA) edges).e; edges.V()) {
                    GZ edge = edges.e;

                    if (hierarchy.j(edge)) {
                        continue;
                    } 

                    Wc source = edge.X;
                    Wc target = edge.s;
                    Wc sourceGroup = hierarchy.G(source);
                    Wc targetGroup = hierarchy.G(target);
                    bool sourceFixed = sourceGroup != hierarchy.N && fixedGroups.z(sourceGroup);
                    bool targetFixed = targetGroup != hierarchy.N && fixedGroups.z(targetGroup);

                    // Edges between children of two different fixed groups take the distance
                    // between the groups' E and v positions. For example, parents at (0, 0) and
                    // (300, 400) pass bQ.v(90000 + 160000) to a.
                    if (sourceFixed && targetFixed && targetGroup != sourceGroup) {
                        double sourceX = graph.E(sourceGroup);
                        double sourceY = graph.v(sourceGroup);
                        double targetX = graph.E(targetGroup);
                        double targetY = graph.v(targetGroup);
                        double distance = bQ.v((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 504, 439);
                        graphInfo.WK(edge).a(distance);
                    } else if (targetFixed && sourceGroup == hierarchy.N) {
                        double halfWidth = graph.h(targetGroup) / 2d;
                        double halfHeight = graph.u(targetGroup) / 2d;
                        double radius = bQ.v(halfWidth * halfWidth + halfHeight * halfHeight, 567, 632);
                        graphInfo.WK(edge).a(radius * 0.3);
                    } else if (targetGroup == hierarchy.N && sourceFixed) {
                        double halfWidth = graph.h(sourceGroup) / 2d;
                        double halfHeight = graph.u(sourceGroup) / 2d;
                        double radius = bQ.v(halfWidth * halfWidth + halfHeight * halfHeight, 418, 493);
                        graphInfo.WK(edge).a(radius * 0.3);
                    }
                }

                // This is the only place the provider is registered. Cleanup therefore tests
                // forceProvider for null, since ia can return early or skip this block.
                this.forceProvider = new FixedGroupForceStage.ForceProvider(this.nodeForces);
                this.layout.a((GQl) this.forceProvider);
            } 

            // Both maps reach Uj in every run that gets past the fZ.YY check, whether or not any
            // fixed group was found.
            graph.Uj(innerForces);
            graph.Uj(outerForces);
            hierarchy.P();
        }

        /// <summary>
        /// Each part is undone once and then set to null, so a repeated call, or a call with
        /// nothing registered, does nothing further.
        /// </summary>
        internal void Cleanup(Gut graphInfo) {
            if (this.nodeForces != null) {
                graphInfo.@do().Uj(this.nodeForces);
                this.nodeForces = null;
            } 

            if (this.forceProvider != null) {
                this.layout.b((GQl) this.forceProvider);
                this.forceProvider = null;
            } 
        }

        /// <summary>
        /// YX returns the same nodeForces map whatever graph it is given.
        /// </summary>
        internal sealed class ForceProvider : GcR {
            private Gt forces;

            internal ForceProvider(Gt forces) {
                this.forces = forces;
            }

            protected override Gt YX(WO graph) {
                return this.forces;
            }
        }

        /// <summary>
        /// centerX and centerY always equal x plus half the width and y plus half the height. Each
        /// setter recomputes the center on its own axis, and SetBounds recomputes both.
        /// </summary>
        internal sealed class RectangleForce : GQl {
            private double width;
            private double height;
            private double x;
            private double y;
            private double centerX;
            private double centerY;

            public void SetBounds(double x, double y, double width, double height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                this.centerX = this.x + this.width / 2d;
                this.centerY = this.y + this.height / 2d;
            }

            public double Margin {
                get {
                    return this.margin;
                }
                set {
                    this.margin = value;
                }
            }

            public double Height {
                get {
                    return this.height;
                }
                set {
                    this.height = value;
                    this.centerY = this.y + value / 2d;
                }
            }

            public double Width {
                get {
                    return this.width;
                }
                set {
                    this.width = value;
                    this.centerX = this.x + value / 2d;
                }
            }

            public double X {
                get {
                    return this.x;
                }
                set {
                    this.x = value;
                    this.centerX = value + this.width / 2d;
                }
            }

            public double Y {
                get {
                    return this.y;
                }
                set {
                    this.y = value;
                    this.centerY = value + this.height / 2d;
                }
            }

            /// <summary>
            /// The initializer runs before either constructor body, so 50 applies to the
            /// parameterless constructor and the other constructor overwrites it.
            /// </summary>
            private double margin = 50d;

            public RectangleForce() {
                this.centerX = this.x + this.width / 2d;
                this.centerY = this.y + this.height / 2d;
            }

            public RectangleForce(double x, double y, double width, double height, double margin) {
                this.centerX = this.x + this.width / 2d;
                this.centerY = this.y + this.height / 2d;
                this.SetBounds(x, y, width, height);
                this.margin = margin;
            }

            /// <summary>
            /// Compares the node position with the rectangle and with an inner rectangle shrunk by
            /// margin on each side. A position beyond either half-extent is cleared with qH. Inside
            /// the inner rectangle the result is the offset from the center, followed by qb. A
            /// strip between the two rectangles yields one scaled axis, and a corner zone yields a
            /// weighted vector.
            /// </summary>
            public GQV XX(GQG nodeInfo, GuO context, GQW result) {
                GQV position = nodeInfo.h0();

                // A rectangle with zero or negative width or height returns result exactly as it
                // was passed in, without calling qH.
                if (this.width <= 0d || this.height <= 0d) {
                    return result;
                } 

                double innerWidth = this.width - 2d * this.margin;
                double innerHeight = this.height - 2d * this.margin;
                double dx = position.ex() - this.centerX;
                double dy = position.ez() - this.centerY;

                if (nh.N(dx, 366, 292) > this.width / 2d || nh.N(dy, 710, 652) > this.height / 2d) {
                    result.qH();
                    return result;
                } 

                if (nh.N(dx, 319, 373) <= innerWidth / 2d && nh.N(dy, 546, 616) <= innerHeight / 2d) {
                    result.Xf(dx, dy, 0d);
                    result.qb();
                    return result;
                } 

                double borderX = 0d;
                double borderY = 0d;

                // In a side strip the x component is the gap to the outer edge divided by margin.
                // For example, width 200, margin 20 and dx 95 give an inner half-width of 80,
                // borderX 5 and a component of 0.25; on the left side borderX comes out negative.
                if (dx > innerWidth / 2d) {
                    borderX = this.width / 2d - dx;

                    if (nh.N(dy, 330, 256) <= innerHeight / 2d) {
                        result.Xf(borderX / this.margin, 0d, 0d);
                        return result;
                    } 
                } else if (dx < -innerWidth / 2d) {
                    borderX = -this.width / 2d - dx;

                    if (nh.N(dy, 979, 921) <= innerHeight / 2d) {
                        result.Xf(borderX / this.margin, 0d, 0d);
                        return result;
                    } 
                }

                // Top and bottom strips work the same way with borderY. When dx is also beyond the
                // inner half-width, both borderX and borderY stay set and control falls through to
                // the corner case.
                if (dy > innerHeight / 2d) {
                    borderY = this.height / 2d - dy;

                    if (nh.N(dx, 280, 338) <= innerWidth / 2d) {
                        result.Xf(0d, borderY / this.margin, 0d);
                        return result;
                    } 
                } else if (dy < -innerHeight / 2d) {
                    borderY = -this.height / 2d - dy;

                    if (nh.N(dx, 191, 245) <= innerWidth / 2d) {
                        result.Xf(0d, borderY / this.margin, 0d);
                        return result;
                    } 
                }

                // In the corner zone the position is cleared with qH when cornerDistance exceeds
                // margin. Otherwise strength falls from 1 toward 0 as cornerDistance grows to
                // margin (margin 20 and distance 5 give 0.75), and strength goes to VX after Xf
                // and qb.
                double cornerX = this.margin - nh.N(borderX, 4, 78);
                double cornerY = this.margin - nh.N(borderY, 479, 405);
                double cornerDistance = bQ.v(cornerX * cornerX + cornerY * cornerY, 380, 307);

                if (cornerDistance > this.margin) {
                    result.qH();
                    return result;
                } 

                double strength = 1d - cornerDistance / this.margin;
                result.Xf(borderX, borderY, 0d);
                result.qb();
                result.VX(strength);
                return result;
            }
        }
    }
}
