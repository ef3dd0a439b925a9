/*
 * Runs UG.C once for each fixed group, on a rectangle inside that group's bounds. kL first calls
 * X.kL when X is set. It continues only when Kx.Cd(graph) is false and the graph has a YNq.v
 * provider. Each node is either collected as a fixed group or mapped to its nearest fixed-group
 * ancestor (or to hierarchy.C). Each group is then passed to grouping.z, and when a YNM.bwu
 * provider exists, non-members go to hider.kn around the UG.C call.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout.Organic;

namespace r {
    sealed class YNj : EG {
        public override bool kh(tx graph) {
            // This always returns true, for every graph.
            return true;
        }
        public override void kL(tx graph) {
            if (this.X != null) {
                this.X.kL(graph);
            }

            Yo insetsProvider = graph.QA(NB.h);
            Yo fixedGroups = graph.QA(YNq.v);
            bool isFlat = !Kx.Cd(graph);

            if (!isFlat) {
                return;
            }
            if (fixedGroups == null) {
                return;
            }

            tC defaultInsets = new tC(5.0d, 5.0d, 5.0d, 5.0d);
            Kx hierarchy = new Kx(graph);
            tN groupMap = graph.xm();
            EN seen = new EN();
            tt groups = new tt();
            tE nodes = graph.xh();
            while (nodes.I) {
                tK node = nodes.J;

                // A node counts as a group only when hierarchy.CT is true and the provider marks
                // it. Every other node, including a marked node that fails CT, is mapped instead.
                if (hierarchy.CT(node) && fixedGroups.w(node)) {
                    if (seen.Add(node)) {
                        groups.Add(node);
                    }
                } else {
                    tK ancestor = hierarchy.z(node);
                    // The walk climbs through hierarchy.z until it reaches hierarchy.C or a marked
                    // ancestor, so nested nodes map to the nearest fixed group above them.
                    while (ancestor != hierarchy.C && !fixedGroups.w(ancestor)) {
                        ancestor = hierarchy.z(ancestor);
                    }
                    groupMap.g(node, ancestor);
                }

                nodes.X();
            }

            st grouping = new st(graph, groupMap);
            tE groupCursor = groups.j();
            while (groupCursor.I) {
                tK group = groupCursor.J;
                grouping.z(group);

                tC insets = defaultInsets;
                if (insetsProvider != null) {
                    // When tP.MN gives null, the default insets of 5 on each side are kept.
                    tC customInsets = tP.MN(insetsProvider.g(group));
                    if (customInsets != null) {
                        insets = customInsets;
                    }
                }

                // The insets shrink the group box. A group at Ca 100 with CJ 300 and 5-unit insets
                // gives left 105 and width 300 - 5 - 5 = 290.
                double left = graph.Ca(group) + insets.F;
                double top = graph.CC(group) + insets.I;
                double width = graph.CJ(group) - insets.F - insets.B;
                double height = graph.Cw(group) - insets.I - insets.W;
                EV hider = new EV(graph);
                Yo members = graph.QA(YNM.bwu);
                if (members != null) {
                    tE all = graph.xh();
                    while (all.I) {
                        tK other = all.J;
                        if (!members.w(other)) {
                            hider.kn(other);
                        }
                        all.X();
                    }
                }
                UG.C(graph, left, top, width, height);
                // A new hider is made for each group, and hider.e runs only when members exist,
                // which is the same condition under which hider.kn was used.
                if (members != null) {
                    hider.e();
                }

                groupCursor.X();
            }

            grouping.xU();
            graph.Pr(groupMap);
            hierarchy.Ca();
        }
    }
}
