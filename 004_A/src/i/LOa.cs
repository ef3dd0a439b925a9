/*
 * Runs the wrapped stage d first. Then, unless wI.ue holds for the graph or nothing is registered
 * under LOx.u, it fits each fixed group's content into the group's rectangle minus its insets.
 * Every node that is not itself a fixed group is mapped to its nearest fixed ancestor, or to the
 * hierarchy root w. A DO subgraph built from that map is narrowed to one group at a time with z,
 * and QO.C places the content. Afterwards the subgraph is undone with Yo, and the map and
 * hierarchy are released.
 */
namespace i {
	/// <summary>
	/// Layout stage that, after the core layout, fits the content of each fixed group into the bounds of the group.
	/// </summary>
	internal sealed class LOa : OB {
		public LOa() {}

		public override bool kS(BI graph) {
			return true;
		}

		public override void kn(BI graph) {
			if (d != null) {
				d.kn(graph);
			}
			Lh insetsProvider = graph.PW(MM.K);
			Lh fixedGroups = graph.PW(LOx.u);
			if (wI.ue(graph)) {
				return;
			}
			if (fixedGroups == null) {
				return;
			}
			Bg defaultInsets = new Bg(5d, 5d, 5d, 5d);
			wI hierarchy = new wI(graph);
			Nw groupMap = graph.xd();
			Br seen = new Br();
			NB groups = new NB();
			for (NM nodeCursor = graph.xm(); nodeCursor.D; nodeCursor.Ph()) {
				NF node = nodeCursor.O;
				if (hierarchy.uu(node) && fixedGroups.m(node)) {
					// The set keeps a group from being listed and fitted twice.
					if (seen.Add(node)) {
						groups.Add(node);
					}
					continue;
				}
				NF group = hierarchy.X(node);
				while ((object)group != (object)hierarchy.w && !fixedGroups.m(group)) {
					group = hierarchy.X(group);
				}
				groupMap.N((object)node, (object)group);
			}
			DO subgraph = new DO(graph, groupMap);
			for (NM groupCursor = groups.w(); groupCursor.D; groupCursor.Ph()) {
				NF group = groupCursor.O;
				subgraph.z(group);
				Bg insets = defaultInsets;
				if (insetsProvider != null) {
					Bg groupInsets = NP.Fi(insetsProvider.N(group));
					if (groupInsets != null) {
						insets = groupInsets;
					}
				}
				// With the default insets, a group at x 100 that is 200 wide yields an area that
				// starts at 105 and is 190 wide.
				double x = graph.X(group) + insets.w;
				double y = graph.K(group) + insets.em;
				double width = graph.uu(group) - insets.w - insets.e;
				double height = graph.ua(group) - insets.em - insets.N;
				ON hider = new ON(graph);
				Lh selection = graph.PW(LOU.S);
				if (selection != null) {
					for (NM nodeCursor = graph.xm(); nodeCursor.D; nodeCursor.Ph()) {
						NF node = nodeCursor.O;
						if (!selection.m(node)) {
							hider.kD(node);
						}
					}
				}
				QO.C(graph, x, y, width, height);
				if (selection != null) {
					hider.p();
				}
			}
			subgraph.Yo();
			graph.KQ(groupMap);
			hierarchy.X();
		}
	}
}
