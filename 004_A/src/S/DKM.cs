/*
 * Keeps nodes of fixed groups inside their group, and other nodes away from those groups, during a
 * force run. wR builds two forces for each fixed group: a containment force over the group's inset
 * interior and an NFP border around its bounds. It then gives each node the force list of its
 * nearest fixed ancestor, or a shared top-level list, and adjusts the lengths of edges that touch
 * fixed groups. The node map is registered with the algorithm through NFr. Q must run after the
 * layout to unregister that provider and dispose the map; DKs wires both calls in that order.
 */
namespace S {
    internal sealed class DKM : DDD {
        private readonly DDX algorithm;
        /// <summary>
        /// Map from node to its force list, built in wR. It is kept as a field so Q can dispose it
        /// after the run, and it is created even when no fixed group exists.
        /// </summary>
        private eX nodeForces;
        /// <summary>
        /// Non-null only while registered with algorithm, so Q unregisters exactly the instance
        /// that wR added.
        /// </summary>
        private NFr forcesProvider;
        internal DKM(DDX algorithm) {
            this.algorithm = algorithm;
        }
        /// <summary>
        /// Reads the fixed-group marker stored under DKs.N. Without one it falls back to
        /// KI.je(true), and every q test below is answered by that fallback.
        /// </summary>
        private Db GetFixedGroups(KX graph) {
            Db fixedGroups = graph.Od(DKs.N);
            if (fixedGroups == null) {
                fixedGroups = KI.je((object)true);
            }
            return fixedGroups;
        }
        public void wR(DDe context, DDK layoutData) {
            KX graph = layoutData.@do();
            // Returns before creating anything; nodeForces then keeps whatever value it held
            // before.
            if (jH.DL(graph)) {
                return;
            }
            Db insetsProvider = graph.Od(uD.x);
            nodeForces = graph.pN();
            jH grouping = new jH(graph);
            eX groupForces = graph.pN();
            eX groupBorders = graph.pN();
            KD topLevelBorders = new KD();
            // Used when no insets provider is registered, or when it has no entry for a group.
            ey defaultInsets = new ey(5, 5, 5, 5);
            Db fixedGroups = GetFixedGroups(graph);
            int fixedGroupCount = 0;
            // First pass: for every node that is both a group and marked fixed, build its
            // containment force list and its border force.
            for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                eP node = nodes.A;
                if (!grouping.P(node) || !fixedGroups.q(node)) {
                    continue;
                }
                fixedGroupCount++;
                ey insets = defaultInsets;
                if (insetsProvider != null) {
                    ey providedInsets = eC.DR(insetsProvider.u(node));
                    if (providedInsets != null) {
                        insets = providedInsets;
                    }
                }
                // The inner rectangle is the group bounds shrunk by the insets. For example, a
                // group at x 0 with width 100 and default insets 5 gives x 5 and width 90.
                double x = graph.g(node) + insets.n;
                double y = graph.M(node) + insets.O;
                double width = graph.J(node) - insets.n - insets.S;
                double height = graph.Y(node) - insets.O - insets.F;
                // The margin is a tenth of the value DXH.S derives from the inner width and
                // height. It sizes both the containment band and how far the border extends past
                // the group.
                double margin = DXH.S(width, height, 'ƃ', 390) / 10d;
                DDf containment = new DDf(new Dew(x, y, width, height, margin), DDf.P, 0d, 1d);
                containment.b(10d);
                // Each fixed group's list starts with its own containment force; the borders of
                // fixed child groups are appended in the second pass.
                KD forces = new KD(1);
                forces.Add(containment);
                groupForces.h(node, forces);
                // The border rectangle is the full group bounds grown by margin on every side.
                // With x 0, width 100 and margin 9 it spans -9 to 109, width 118, so NFP's inner
                // zone (118 - 2·9 = 100) matches the group bounds exactly.
                DDf border = new DDf(new NFP(graph.g(node) - margin, graph.M(node) - margin, graph.J(node) + 2d * margin, graph.Y(node) + 2d * margin, margin), DDf.E, 0d, 1d);
                border.a(DDf.x);
                border.b(10d);
                groupBorders.h(node, border);
                // Each fixed group's node data is set through d(1d) and b(true); the third pass
                // reads hz on this data to skip these group nodes.
                layoutData.Aj(node).d(1d);
                layoutData.Aj(node).b(true);
            }
            // With no fixed group nothing is registered, and only the temporary maps below are
            // disposed.
            if (fixedGroupCount > 0) {
                for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                    eP group = nodes.A;
                    if (!grouping.P(group) || !fixedGroups.q(group)) {
                        continue;
                    }
                    // Each fixed group's border is added to the force list of its nearest fixed
                    // ancestor, so sibling groups repel each other inside it, or, with no fixed
                    // ancestor, to the shared list used for nodes outside every fixed group.
                    eP ancestor = grouping.K(group);
                    while (ancestor != grouping.o && !fixedGroups.q(ancestor)) {
                        ancestor = grouping.K(ancestor);
                    }
                    if (ancestor != grouping.o) {
                        ((KD)groupForces.u(ancestor)).Add(groupBorders.u(group));
                    } else {
                        topLevelBorders.Add(groupBorders.u(group));
                    }
                }
                // Third pass: every other node gets the list of its nearest fixed ancestor, so it
                // sees that group's containment plus the borders of the fixed groups nested in it.
                // Nodes with no fixed ancestor share topLevelBorders.
                for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                    eP node = nodes.A;
                    DDK.NXz nodeData = layoutData.Aj(node);
                    if (nodeData.hz() && fixedGroups.q(node)) {
                        continue;
                    }
                    eP ancestor = grouping.K(node);
                    while (ancestor != grouping.o && !fixedGroups.q(ancestor)) {
                        ancestor = grouping.K(ancestor);
                    }
                    if (ancestor == grouping.o) {
                        nodeForces.h(node, topLevelBorders);
                    } else {
                        nodeForces.h(node, groupForces.u(ancestor));
                    }
                }
                // Edge lengths. Edges flagged by grouping.M are skipped, and only each endpoint's
                // direct parent is checked here, not its nearest fixed ancestor.
                for (eD edges = graph.pj(); edges.L; ((Df)edges).h()) {
                    Dz edge = edges.h;
                    if (grouping.M(edge)) {
                        continue;
                    }
                    eP source = edge.c;
                    eP target = edge.J;
                    eP sourceGroup = grouping.K(source);
                    eP targetGroup = grouping.K(target);
                    bool sourceFixed = sourceGroup != grouping.o && fixedGroups.q(sourceGroup);
                    bool targetFixed = targetGroup != grouping.o && fixedGroups.q(targetGroup);
                    // An edge between members of two different fixed groups gets a length derived
                    // through aL.S from the squared distance between the two group centers. An
                    // edge inside a single group keeps its length.
                    if (sourceFixed && targetFixed) {
                        if (targetGroup != sourceGroup) {
                            double sourceX = graph.U(sourceGroup);
                            double sourceY = graph.Q(sourceGroup);
                            double targetX = graph.U(targetGroup);
                            double targetY = graph.Q(targetGroup);
                            double distance = aL.S((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 365, 265);
                            layoutData.Aj(edge).a(distance);
                        }
                    } else if (targetFixed && sourceGroup == grouping.o) {
                        double halfWidth = graph.J(targetGroup) / 2d;
                        double halfHeight = graph.Y(targetGroup) / 2d;
                        double radius = aL.S(halfWidth * halfWidth + halfHeight * halfHeight, 801, 837);
                        layoutData.Aj(edge).a(radius * 0.3);
                    } else if (sourceFixed && targetGroup == grouping.o) {
                        double halfWidth = graph.J(sourceGroup) / 2d;
                        double halfHeight = graph.Y(sourceGroup) / 2d;
                        double radius = aL.S(halfWidth * halfWidth + halfHeight * halfHeight, 998, 898);
                        layoutData.Aj(edge).a(radius * 0.3);
                    }
                }
                // Registered only after nodeForces is complete; Q removes it again.
                forcesProvider = new NFr(nodeForces);
                algorithm.a((DDH)forcesProvider);
            }
            // Disposing these maps does not end the KD lists they held, because nodeForces still
            // refers to them.
            graph.DX(groupForces);
            graph.DX(groupBorders);
            grouping.X();
        }
        /// <summary>
        /// Cleanup after the layout: disposes the node map on the graph and unregisters the
        /// provider. Both fields are then nulled, so a second call does nothing.
        /// </summary>
        internal void Q(DDK layoutData) {
            if (nodeForces != null) {
                layoutData.@do().DX(nodeForces);
                nodeForces = null;
            }
            if (forcesProvider != null) {
                algorithm.b((DDH)forcesProvider);
                forcesProvider = null;
            }
        }
        /// <summary>
        /// Hands the algorithm the map it was built with and ignores the graph passed to CS.
        /// </summary>
        internal sealed class NFr : DKL {
            private Db provider;
            internal NFr(Db provider) {
                this.provider = provider;
            }
            override protected Db CS(KX graph) {
                return provider;
            }
        }
        /// <summary>
        /// Rectangular border force. The outer rectangle is left, top, width and height; the inner
        /// zone is that rectangle shrunk by margin on each side. Every setter recomputes the
        /// matching center, so centerX and centerY stay consistent with the bounds.
        /// </summary>
        internal sealed class NFP : DDH {
            private double width;
            private double height;
            private double left;
            private double top;
            private double centerX;
            private double centerY;
            public void M(double x, double y, double w, double h) {
                left = x;
                top = y;
                width = w;
                height = h;
                centerX = left + width / 2;
                centerY = top + height / 2;
            }
            public double e() {
                return margin;
            }
            public void d(double value) {
                margin = value;
            }
            public double b() {
                return height;
            }
            public void b(double value) {
                height = value;
                centerY = top + value / 2;
            }
            public double c() {
                return width;
            }
            public void e(double value) {
                width = value;
                centerX = left + value / 2;
            }
            public double a() {
                return left;
            }
            public void a(double value) {
                left = value;
                centerX = value + width / 2;
            }
            public double d() {
                return top;
            }
            public void c(double value) {
                top = value;
                centerY = value + height / 2;
            }
            /// <summary>
            /// Margin used when the parameterless constructor builds the force.
            /// </summary>
            private double margin = 50;
            public NFP() {
                centerX = left + width / 2;
                centerY = top + height / 2;
            }
            /// <summary>
            /// The first two lines compute centers from still-zero fields; M then sets the real
            /// bounds and centers.
            /// </summary>
            public NFP(double x, double y, double w, double h, double margin) {
                centerX = left + width / 2;
                centerY = top + height / 2;
                M(x, y, w, h);
                this.margin = margin;
            }
            /// <summary>
            /// Maps a node position, taken relative to centerX and centerY, onto result. Outside
            /// the outer rectangle the result is cleared through ei. Inside the inner zone it is
            /// the raw offset. In the bands and corners it is scaled by the gap that remains to the
            /// outer edge.
            /// </summary>
            public DDu SS(DDj nodeData, DDe context, DDn result) {
                DDu position = nodeData.h0();
                // A degenerate rectangle leaves result exactly as passed in.
                if (width <= 0 || height <= 0) {
                    return result;
                }
                double innerWidth = width - 2 * margin;
                double innerHeight = height - 2 * margin;
                double dx = position.ex() - centerX;
                double dy = position.ez() - centerY;
                // Offsets beyond half the outer width or height, as measured by DLP.NXB.b, clear
                // the result.
                if (DLP.NXB.b(dx, 402, 413) > width / 2) {
                    result.ei();
                    return result;
                }
                if (DLP.NXB.b(dy, 182, 185) > height / 2) {
                    result.ei();
                    return result;
                }
                if (DLP.NXB.b(dx, 915, 924) <= innerWidth / 2 && DLP.NXB.b(dy, 196, 203) <= innerHeight / 2) {
                    result.Sx(dx, dy, 0);
                    result.eb();
                    return result;
                }
                // Side bands: distanceX is the gap to the outer edge, divided by margin. For
                // example, width 118, margin 9 and dx 55 give 59 - 55 = 4, so about 0.44; dx -55
                // gives -4/9.
                double distanceX = 0;
                double distanceY = 0;
                if (dx > innerWidth / 2) {
                    distanceX = width / 2 - dx;
                    if (DLP.NXB.b(dy, 905, 902) <= innerHeight / 2) {
                        result.Sx(distanceX / margin, 0, 0);
                        return result;
                    }
                } else if (dx < -innerWidth / 2) {
                    distanceX = -width / 2 - dx;
                    if (DLP.NXB.b(dy, 996, 1003) <= innerHeight / 2) {
                        result.Sx(distanceX / margin, 0, 0);
                        return result;
                    }
                }
                // Top and bottom bands follow the same rule. This branch is also reached when dx
                // lay in a side band but dy was outside the inner height.
                if (dy > innerHeight / 2) {
                    distanceY = height / 2 - dy;
                    if (DLP.NXB.b(dx, 966, 969) <= innerWidth / 2) {
                        result.Sx(0, distanceY / margin, 0);
                        return result;
                    }
                } else if (dy < -innerHeight / 2) {
                    distanceY = -height / 2 - dy;
                    if (DLP.NXB.b(dx, 324, 331) <= innerWidth / 2) {
                        result.Sx(0, distanceY / margin, 0);
                        return result;
                    }
                }
                // Reached when neither band test returned, with both distances possibly set. A
                // corner distance beyond margin clears the result; otherwise the strength falls
                // linearly from 1 at distance 0 to 0 at margin.
                double cornerX = margin - DLP.NXB.b(distanceX, 834, 845);
                double cornerY = margin - DLP.NXB.b(distanceY, 458, 453);
                double cornerDistance = aL.S(cornerX * cornerX + cornerY * cornerY, 229, 129);
                if (cornerDistance > margin) {
                    result.ei();
                    return result;
                }
                double strength = 1 - cornerDistance / margin;
                result.Sx(distanceX, distanceY, 0);
                result.eb();
                result.hS(strength);
                return result;
            }
        }
    }
}
