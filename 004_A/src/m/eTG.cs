/*
 * After calling j.gR when j is set, a grouped graph's fixed groups are handled one at a time. Each
 * node that is not a fixed group is mapped to its nearest fixed ancestor, or to grouping.J. The
 * partition built from that map gets partition.m(group) for each fixed group, followed by UT.w on
 * that group's inset rectangle. When a movable provider exists, nodes outside it go to tu.gJ
 * before UT.w and tu.fM follows. The map and the grouping are released at the end.
 */
namespace m {
    internal sealed class eTG : Tq {
        public eTG() {
        }

        public override bool gd(TK graph) {
            return true;
        }

        public override void gR(TK graph) {
            if (j != null) {
                j.gR(graph);
            }
            WH insetsProvider = graph.Pt(Dz.x);
            WH fixedGroups = graph.Pt(eTU.S);
            // When KK.Ra(graph) is true the method returns here, after j has already run, so j's
            // result stands.
            bool grouped = !KK.Ra(graph);
            if (!grouped) {
                return;
            }
            if (fixedGroups == null) {
                return;
            }
            Wf e = new Wf(5, 5, 5, 5);
            KK grouping = new KK(graph);
            WR fixedParents = graph.VP();
            TR seen = new TR();
            Wp fixedGroupList = new Wp();
            WB nodes = graph.VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (grouping.RR(node) && fixedGroups.O(node)) {
                    if (seen.Add(node)) {
                        fixedGroupList.Add(node);
                    }
                }
                else {
                    WC parent = grouping.p(node);
                    // Climbs until a fixed group or the root grouping.J is reached. Fixed groups
                    // themselves never get an entry in fixedParents.
                    while (parent != grouping.J && !fixedGroups.O(parent)) {
                        parent = grouping.p(parent);
                    }
                    fixedParents.U(node, parent);
                }
                nodes.L();
            }
            KG partition = new KG(graph, fixedParents);
            WB groups = fixedGroupList.r();
            while (groups.Q) {
                WC group = groups.f;
                partition.m(group);
                Wf insets = e;
                if (insetsProvider != null) {
                    Wf groupInsets = Wi.yh(insetsProvider.U(group));
                    if (groupInsets != null) {
                        insets = groupInsets;
                    }
                }
                // Insets a and n shrink the width, and Y and x shrink the height. With the default
                // 5 on every side, a 100 by 80 group at (0, 0) yields a 90 by 70 rectangle at (5,
                // 5).
                double x1 = graph.wy(group) + insets.a;
                double y1 = graph.ww(group) + insets.Y;
                double w1 = graph.wd(group) - insets.a - insets.n;
                double h1 = graph.wu(group) - insets.Y - insets.x;
                TU tu = new TU(graph);
                WH movable = graph.Pt(eDL.btr);
                if (movable != null) {
                    WB all = graph.VD();
                    while (all.Q) {
                        WC candidate = all.f;
                        if (!movable.O(candidate)) {
                            tu.gJ(candidate);
                        }
                        all.L();
                    }
                }
                UT.w(graph, x1, y1, w1, h1);
                if (movable != null) {
                    tu.fM();
                }
                groups.L();
            }
            partition.kH();
            graph.ra(fixedParents);
            grouping.p();
        }
    }
}
