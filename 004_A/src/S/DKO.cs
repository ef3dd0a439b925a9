/*
 * Re-lays out the content of each fixed group into the group's inset interior, after the wrapped
 * core stage H has run, when the graph is grouped and has a fixed-group marker. Each non-group
 * node is first mapped to its nearest fixed ancestor, and nO is built on that map. W is called
 * once per fixed group and J once at the end, before the map and the grouping are disposed.
 */
namespace S {
    internal sealed class DKO : Kz {
        public DKO() {
        }
        public override bool Om(KX graph) {
            return true;
        }
        public override void Ok(KX graph) {
            // The core layout runs first, so everything below works on its result.
            if (H != null) {
                H.Ok(graph);
            }
            Db insetsProvider = graph.Od(uD.x);
            Db fixedGroups = graph.Od(DKs.N);
            bool grouped = !jH.DL(graph);
            if (!grouped) {
                return;
            }
            if (fixedGroups == null) {
                return;
            }
            ey defaultInsets = new ey(5, 5, 5, 5);
            jH grouping = new jH(graph);
            eX representatives = graph.pN();
            // The visited set keeps each fixed group only once in fixedGroupList.
            KH visited = new KH();
            eK fixedGroupList = new eK();
            for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                eP node = nodes.A;
                if (grouping.P(node) && fixedGroups.q(node)) {
                    if (visited.Add(node)) {
                        fixedGroupList.Add(node);
                    }
                } else {
                    // A node with no fixed ancestor maps to grouping.o.
                    eP ancestor = grouping.K(node);
                    while (ancestor != grouping.o && !fixedGroups.q(ancestor)) {
                        ancestor = grouping.K(ancestor);
                    }
                    representatives.h(node, ancestor);
                }
            }
            nO adjuster = new nO(graph, representatives);
            for (eR groups = fixedGroupList.H(); groups.L; groups.h()) {
                eP group = groups.A;
                adjuster.W((object)group);
                ey insets = defaultInsets;
                if (insetsProvider != null) {
                    ey providedInsets = eC.DR(insetsProvider.u(group));
                    if (providedInsets != null) {
                        insets = providedInsets;
                    }
                }
                double x = graph.g(group) + insets.n;
                double y = graph.M(group) + insets.O;
                double width = graph.J(group) - insets.n - insets.S;
                double height = graph.Y(group) - insets.O - insets.F;
                Kb hider = new Kb(graph);
                // When the DKH.h marker exists, every node it does not mark, across the whole
                // graph, is hidden. ya.Q then sees only marked nodes for this group's rectangle,
                // and they are restored before the next group.
                Db contentMarker = graph.Od(DKH.h);
                if (contentMarker != null) {
                    for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                        eP node = nodes.A;
                        if (!contentMarker.q(node)) {
                            hider.SO(node);
                        }
                    }
                }
                ya.Q(graph, x, y, width, height);
                if (contentMarker != null) {
                    hider.U();
                }
            }
            adjuster.J();
            graph.DX(representatives);
            grouping.X();
        }
    }
}
