/*
 * Hands the inset interior of each fixed group node to ti.t, once the graph has been regrouped by
 * fixed ancestors. ld first delegates to d when d is set. It then stops unless fZ.YY is false and
 * data is registered under FixedGroupNodeDpKey. It maps each other node to its nearest fixed
 * ancestor, builds a dP view over that map, and, when a Gfl.k selection exists, limits each ti.t
 * call to the selected nodes.
 */
namespace p {
    sealed class FixedGroupBoundsStage : uA {
        public FixedGroupBoundsStage() {
        }

        /// <summary>
        /// Always true, so ld runs for any graph.
        /// </summary>
        public override bool lU(WO graph) {
            return true;
        }

        public override void ld(WO graph) {
            if (d != null) {
                d.ld(graph);
            } 

            Gt insetsProvider = graph.lm(QX.J);
            Gt fixedGroups = graph.lm(FixedGroupingFeature.FixedGroupNodeDpKey);
            bool grouped = !fZ.YY(graph);

            if (!grouped) {
                return;
            } 

            if (fixedGroups == null) {
                return;
            } 

            Wb defaultInsets = new Wb(5d, 5d, 5d, 5d);
            fZ hierarchy = new fZ(graph);
            WQ fixedAncestors = graph.Uk();
            // seen keeps each fixed group to at most one entry in fixedGroupNodes.
            uQ seen = new uQ();
            WW fixedGroupNodes = new WW();

            for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                Wc node = nodes.h;

                if (hierarchy.I(node) && fixedGroups.z(node)) {
                    if (seen.Add(node)) {
                        fixedGroupNodes.Add(node);
                    } 
                } else {
                    // The walk climbs with hierarchy.G until it reaches hierarchy.N or the first
                    // ancestor that fixedGroups.z accepts; hierarchy.N is stored when the node has
                    // no fixed ancestor.
                    Wc ancestor = hierarchy.G(node);

                    while (ancestor != hierarchy.N && !fixedGroups.z(ancestor)) {
                        ancestor = hierarchy.G(ancestor);
                    }

                    fixedAncestors.V(node, ancestor);
                }
            }

            dP groupedView = new dP(graph, fixedAncestors);

            for (Wu groups = fixedGroupNodes.s(); groups.e; groups.V()) {
                Wc group = groups.h;
                groupedView.h((object) group);
                Wb insets = defaultInsets;

                if (insetsProvider != null) {
                    Wb providedInsets = We.WX(insetsProvider.g(group));

                    if (providedInsets != null) {
                        insets = providedInsets;
                    } 
                } 

                // x and y grow by the n and d insets, and width and height shrink by both insets
                // on their axis. With the default 5 on every side, a 100 by 80 group gives a 90 by
                // 70 area.
                double x = graph.B(group) + insets.n;
                double y = graph.t(group) + insets.d;
                double width = graph.h(group) - insets.n - insets.o;
                double height = graph.u(group) - insets.d - insets.q;
                ui hider = new ui(graph);
                Gt selection = graph.lm(Gfl.k);

                // Nodes outside the selection go to hider.Xl before ti.t and come back through
                // hider.y after it. This repeats once for each group.
                if (selection != null) {
                    for (Wu candidates = graph.Ug(); candidates.e; candidates.V()) {
                        Wc candidate = candidates.h;

                        if (!selection.z(candidate)) {
                            hider.Xl(candidate);
                        } 
                    }
                } 

                ti.t(graph, x, y, width, height);

                if (selection != null) {
                    hider.y();
                } 
            }

            // Teardown runs in the reverse of creation order: groupedView.M, then the map from Uk
            // goes to Uj, then hierarchy.P.
            groupedView.M();
            graph.Uj(fixedAncestors);
            hierarchy.P();
        }
    }
}
