/*
 * Lays out the contents of every group node that the AjQ.E data accepts, placing them in the
 * group's rectangle minus its insets, after R's ML has run when R is set. Every other node is
 * first mapped in parentGroups to its nearest selected ancestor. An Io built on that map is
 * pointed at one selected group at a time, and the maps are released after the last group.
 */
using E;

namespace zaldaNia.Layout.LabelLayout
{
	/// <summary>
	/// After the core layout has run, arranges the content of each selected group node
	/// within the group's bounds reduced by its insets.
	/// </summary>
	internal sealed class LabelModelLayouterModule : Fn
	{
		public LabelModelLayouterModule()
		{
		}

		public override bool MC(hY graph)
		{
			return true;
		}

		public override void ML(hY graph)
		{
			if (R != null)
				R.ML(graph);

			// The early returns come before any map or oG instance is created, so nothing needs
			// releasing on those paths.
			Ax insetsProvider = graph.Mf(nI.L);
			Ax groupSelection = graph.Mf(AjQ.E);
			if (oG.o(graph))
				return;
			if (groupSelection == null)
				return;

			jh defaultInsets = new jh(5d, 5d, 5d, 5d);
			oG groupings = new oG(graph);
			Yv parentGroups = graph.SP();
			hW visited = new hW();
			YM selectedGroups = new YM();
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				YG node = nodeCursor.y;
				if (groupings.B(node) && groupSelection.Z(node))
				{
					// visited keeps a group from entering selectedGroups twice.
					if (visited.Add(node))
						selectedGroups.Add(node);
				}
				else
				{
					YG parent = groupings.V(node);
					// Walks up until groupings.N or a selected group, so a node inside an
					// unselected group within selected group G is mapped to G.
					while (parent != groupings.N && !groupSelection.Z(parent))
						parent = groupings.V(parent);
					parentGroups.v(node, parent);
				}
			}

			Io subgraph = new Io(graph, parentGroups);
			for (Yu groupCursor = selectedGroups.r(); groupCursor.r; groupCursor.v())
			{
				YG group = groupCursor.y;
				subgraph.P((object)group);

				jh insets = defaultInsets;
				if (insetsProvider != null)
				{
					jh groupInsets = jA.sD(insetsProvider.E(group));
					if (groupInsets != null)
						insets = groupInsets;
				}

				// With the default insets of 5 and a group at (0, 0) sized 100 by 60, the area is
				// (5, 5) sized 90 by 50.
				double x = graph.n(group) + insets.q;
				double y = graph.W(group) + insets.l;
				double width = graph.A(group) - insets.q - insets.H;
				double height = graph.m(group) - insets.l - insets.a;

				FF hider = new FF(graph);
				Ax affectedNodes = graph.Mf(Ajk.C);
				if (affectedNodes != null)
				{
					// When Ajk.C data exists, the nodes it rejects go to hider before Bs.A runs,
					// and hider.h() is called after it.
					for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
					{
						YG node = nodeCursor.y;
						if (!affectedNodes.Z(node))
							hider.bM(node);
					}
				}

				Bs.A(graph, x, y, width, height);
				if (affectedNodes != null)
					hider.h();
			}

			subgraph.A();
			graph.SF(parentGroups);
			groupings.h();
		}
	}
}
