/*
 * Marks some group nodes as fixed and keeps an organic layout away from their interiors.
 * FixedGroupingFeature.DD registers a FixedGroupNodeStage and one FixedGroupingHandler. That
 * handler is registered through b and again, wrapped in CleanupHandler, through n, so Cleanup
 * clears the fields of the same object. For each fixed group, the stage shrinks the group's box by
 * its insets and passes that rectangle to Bi.u. RectangleBoundsForce turns a node's offset from a
 * rectangle that has a margin band into a vector and a strength.
 */
using System;

namespace y.layout.organic.generic {
    internal sealed class FixedGroupingFeature : cXS {
        /// <summary>
        /// The string object itself is the key. GetFixedGroupNodes treats a graph with no provider
        /// under it as all-true, while FixedGroupNodeStage.Nw returns early instead.
        /// </summary>
        public static readonly object FixedGroupNodeDpKey = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        /// <summary>
        /// Steps run in this order: base setup, Y with cFH, the stage, then the handler. Only one
        /// FixedGroupingHandler is created, so the handler registered through b and the one wrapped
        /// for n are the same object.
        /// </summary>
        public override void DD(cHp layouter) {
            base.DD(layouter);
            Y(layouter, typeof(cFH));
            layouter.O(new FixedGroupNodeStage());
            FixedGroupingHandler handler = new FixedGroupingHandler(layouter);
            layouter.b((cHN)handler);
            layouter.n((cHN)new CleanupHandler(handler));
        }

        private sealed class CleanupHandler : cHN {
            private readonly FixedGroupingHandler handler;

            public CleanupHandler(FixedGroupingHandler handler) {
                this.handler = handler;
            }

            /// <summary>
            /// Ignores the context and only forwards layoutData to the wrapped handler's Cleanup.
            /// </summary>
            public void So(cHe context, cHg layoutData) {
                handler.Cleanup(layoutData);
            }
        }
    }

    internal sealed partial class FixedGroupingHandler : cHN {
        private readonly cHp layouter;
        private He nodeMap;
        private FixedGroupsForce groupForce;

        internal FixedGroupingHandler(cHp layouter) {
            this.layouter = layouter;
        }

        /// <summary>
        /// Never returns null: without a provider it falls back to what XB.u builds from true.
        /// </summary>
        private HV GetFixedGroupNodes(Xa graph) {
            HV fixedGroupNodes = graph.Nc(FixedGroupingFeature.FixedGroupNodeDpKey);
            if (fixedGroupNodes == null) {
                fixedGroupNodes = XB.u((object)true);
            }
            return fixedGroupNodes;
        }

        /// <summary>
        /// Each field is used once and then nulled, so a second call does nothing. The cast below
        /// selects the cXH overload of b, not the cHN one used in DD.
        /// </summary>
        internal void Cleanup(cHg layoutData) {
            if (nodeMap != null) {
                layoutData.@do().Uy(nodeMap);
                nodeMap = null;
            }
            if (groupForce != null) {
                layouter.b((cXH)groupForce);
                groupForce = null;
            }
        }

        internal sealed class FixedGroupsForce : cFt {
            private HV fixedGroups;

            internal FixedGroupsForce(HV fixedGroups) {
                this.fixedGroups = fixedGroups;
            }

            protected override HV bK(Xa graph) {
                return fixedGroups;
            }
        }

        /// <summary>
        /// centerX and centerY are cached, and SetBounds and every position or size setter
        /// recompute them, so KK never reads a stale centre. The parameterless constructor leaves
        /// all bounds at zero, which gives centre (0, 0) and margin 50.
        /// </summary>
        internal sealed class RectangleBoundsForce : cXH {
            private double width;
            private double height;
            private double x;
            private double y;
            private double centerX;
            private double centerY;
            private double margin = 50d;

            public RectangleBoundsForce() {
                centerX = x + width / 2d;
                centerY = y + height / 2d;
            }

            public RectangleBoundsForce(double x, double y, double width, double height, double margin) : this() {
                SetBounds(x, y, width, height);
                this.margin = margin;
            }

            public void SetBounds(double x, double y, double width, double height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                centerX = this.x + this.width / 2d;
                centerY = this.y + this.height / 2d;
            }

            public double Margin {
                get { return margin; }
                set { margin = value; }
            }

            public double Height {
                get { return height; }
                set {
                    height = value;
                    centerY = y + value / 2d;
                }
            }

            public double Width {
                get { return width; }
                set {
                    width = value;
                    centerX = x + value / 2d;
                }
            }

            public double X {
                get { return x; }
                set {
                    x = value;
                    centerX = value + width / 2d;
                }
            }

            public double Y {
                get { return y; }
                set {
                    y = value;
                    centerY = value + height / 2d;
                }
            }

            /// <summary>
            /// A zero or negative width or height returns result unchanged. Outside the rectangle
            /// the node gets XV. Inside the inner rectangle (margin removed on each side) it gets
            /// its raw offset. In a side band it gets the distance to that edge divided by margin,
            /// and in a corner band a strength that fades with distance from the inner corner.
            /// </summary>
            public cHS KK(cHO node, cHe context, cHr result) {
                cHS position = node.h0();
                if (width <= 0d) {
                    return result;
                }
                if (height <= 0d) {
                    return result;
                }
                // With width 200 and margin 50 the inner half-width is 50, while the outer
                // half-width is 100.
                double innerWidth = width - 2d * margin;
                double innerHeight = height - 2d * margin;
                double dx = position.ex() - centerX;
                double dy = position.ez() - centerY;
                if (Math.Abs(dx) > width / 2d) {
                    result.XV();
                    return result;
                }
                if (Math.Abs(dy) > height / 2d) {
                    result.XV();
                    return result;
                }
                if (Math.Abs(dx) <= innerWidth / 2d && Math.Abs(dy) <= innerHeight / 2d) {
                    result.KA(dx, dy, 0d);
                    result.Xr();
                    return result;
                }
                double offsetX = 0d;
                double offsetY = 0d;
                // offsetX is the distance left to the edge on this side. With width 200, margin 50
                // and dx 80 it is 20, and if dy is inside the inner half-height the result is
                // (0.4, 0, 0).
                if (dx > innerWidth / 2d) {
                    offsetX = width / 2d - dx;
                    if (Math.Abs(dy) <= innerHeight / 2d) {
                        result.KA(offsetX / margin, 0d, 0d);
                        return result;
                    }
                } else if (dx < -innerWidth / 2d) {
                    // Mirrors the branch above, so offsetX is negative: dx -80 gives -20.
                    offsetX = -width / 2d - dx;
                    if (Math.Abs(dy) <= innerHeight / 2d) {
                        result.KA(offsetX / margin, 0d, 0d);
                        return result;
                    }
                }
                // The y bands mirror the x bands. When both axes lie in a band, both offsets are
                // kept and control reaches the corner case.
                if (dy > innerHeight / 2d) {
                    offsetY = height / 2d - dy;
                    if (Math.Abs(dx) <= innerWidth / 2d) {
                        result.KA(0d, offsetY / margin, 0d);
                        return result;
                    }
                } else if (dy < -innerHeight / 2d) {
                    offsetY = -height / 2d - dy;
                    if (Math.Abs(dx) <= innerWidth / 2d) {
                        result.KA(0d, offsetY / margin, 0d);
                        return result;
                    }
                }
                // cornerX and cornerY measure how far past the inner corner the node lies. Beyond
                // a quarter circle of radius margin around that corner, the node gets XV.
                double cornerX = margin - Math.Abs(offsetX);
                double cornerY = margin - Math.Abs(offsetY);
                double cornerDistance = Math.Sqrt(cornerX * cornerX + cornerY * cornerY);
                if (cornerDistance > margin) {
                    result.XV();
                    return result;
                }
                // Example: size 200 by 200, margin 50, dx 80 and dy -70 give offsets 20 and -30,
                // corner parts 30 and 20, a distance of about 36.06 and a strength of about 0.28.
                double strength = 1d - cornerDistance / margin;
                result.KA(offsetX, offsetY, 0d);
                result.Xr();
                result.DK(strength);
                return result;
            }
        }
    }

    internal sealed class FixedGroupNodeStage : Xz {
        public override bool NM(Xa graph) {
            return true;
        }

        /// <summary>
        /// Runs t.Nw first when t is set. Its own work is done only when ya.Z returns false and the
        /// fixed-group provider exists.
        /// </summary>
        public override void Nw(Xa graph) {
            if (t != null) {
                t.Nw(graph);
            }
            HV groupInsets = graph.Nc(iH.H);
            HV fixedGroupNodes = graph.Nc(FixedGroupingFeature.FixedGroupNodeDpKey);
            bool grouped = !ya.Z(graph);
            if (!grouped) {
                return;
            }
            if (fixedGroupNodes == null) {
                return;
            }

            HM defaultInsets = new HM(5d, 5d, 5d, 5d);
            ya grouping = new ya(graph);
            He parentMap = graph.HK();
            Xe visited = new Xe();
            Ht fixedGroups = new Ht();
            // Nodes for which grouping.k is true and the provider marks them are collected once
            // each. Every other node maps in parentMap to the first marked node reached by
            // repeated grouping.W calls, or to grouping.U if that comes first.
            for (HN nodes = graph.Hg(); nodes.j; nodes.G()) {
                Hg node = nodes.W;
                if (grouping.k(node) && fixedGroupNodes.J(node)) {
                    if (visited.Add(node)) {
                        fixedGroups.Add(node);
                    }
                } else {
                    Hg parent = grouping.W(node);
                    while (parent != grouping.U && !fixedGroupNodes.J(parent)) {
                        parent = grouping.W(parent);
                    }
                    parentMap.D(node, parent);
                }
            }

            // groupBounds is built over parentMap, receives L for each group before its rectangle
            // is computed, and receives n once after the loop.
            aW groupBounds = new aW(graph, parentMap);
            for (HN groups = fixedGroups.R(); groups.j; groups.G()) {
                Hg group = groups.W;
                groupBounds.L(group);
                // Insets start at 5 on every side. When Hr.Ge yields null, the default is kept.
                HM insets = defaultInsets;
                if (groupInsets != null) {
                    HM value = Hr.Ge(groupInsets.F(group));
                    if (value != null) {
                        insets = value;
                    }
                }
                // The box from g, W, t and e is shrunk by the insets: s and Q move the origin in,
                // and s+W and Q+y come off the size, so with default insets a size of 300 becomes
                // 290.
                double x = graph.g(group) + insets.s;
                double y = graph.W(group) + insets.Q;
                double width = graph.t(group) - insets.s - insets.W;
                double height = graph.e(group) - insets.Q - insets.y;
                // A new XQ is made for each group. When a selection provider exists, each
                // unselected node goes to KN before Bi.u and d runs right after, so each pair of
                // calls brackets exactly one Bi.u call.
                XQ hider = new XQ(graph);
                HV selectedNodes = graph.Nc(ciH.J);
                if (selectedNodes != null) {
                    for (HN nodes = graph.Hg(); nodes.j; nodes.G()) {
                        Hg node = nodes.W;
                        if (!selectedNodes.J(node)) {
                            hider.KN(node);
                        }
                    }
                }
                Bi.u(graph, x, y, width, height);
                if (selectedNodes != null) {
                    hider.d();
                }
            }
            // Teardown order: groupBounds.n, then the map from HK goes back through Uy, then
            // grouping.d.
            groupBounds.n();
            graph.Uy(parentMap);
            grouping.d();
        }
    }
}
