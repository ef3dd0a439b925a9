/*
 * Runs the core layout AV first and stops if OIC.SE reports the graph should be skipped. Otherwise
 * it collects the group nodes that are marked and maps every other node to its nearest marked
 * ancestor, or to hierarchy.Z if none is marked. For each group it calls groupState.Q and takes
 * the group's insets, which are 5 on each side unless the GIC.T provider gives others. It then
 * calls FOC.CAE on the inner rectangle. After all groups are done, groupState.G, graph.EC and
 * hierarchy.W run.
 */
namespace A
{
	/// <summary> A layout stage that arranges the content of each marked group node
	/// inside the bounds of the group, less its insets.
	/// </summary>
	internal class VZS : JG
	{
		public VZS(YCE coreLayout) : base(coreLayout)
		{
		}
		public VZS() : base()
		{
		}

		public override bool RF(FZE graph)
		{
			return true;
		}

		public override void PF(FZE graph)
		{
			if (AV != null)
			{
				AV.PF(graph);
			}
			OBE insetsProvider = graph.RE(GIC.T);
			OBE marked = graph.RE(KIS.S);
			bool skip = OIC.SE(graph);
			if (skip)
			{
				return;
			}
			if (marked != null)
			{
				MY defaultInsets = new MY(5, 5, 5, 5);
				OIC hierarchy = new OIC(graph);
				IEE nodeMap = graph.XS();
				IAC visitedGroups = new IAC();
				VSE groups = new VSE();
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (hierarchy.D(node) && marked.M(node))
					{
						if (visitedGroups.M(node))
						{
							groups.M(node);
						}
					}
					else
					{
						KSE ancestor = hierarchy.I(node);
						// The walk stops at hierarchy.Z, so nodes with no marked ancestor map to
						// that node.
						while ((object) ancestor != (object) hierarchy.Z && !marked.M(ancestor))
						{
							ancestor = hierarchy.I(ancestor);
						}
						nodeMap.H(node, ancestor);
					}
					nodes.G();
				}
				VDC groupState = new VDC(graph, nodeMap);
				REE groupCursor = groups.OS();
				while (groupCursor.O)
				{
					KSE groupNode = groupCursor.RE;
					groupState.Q(groupNode);
					MY insets = defaultInsets;
					if (insetsProvider != null)
					{
						MY customInsets = MAC.S(insetsProvider.Q(groupNode));
						if (customInsets != null)
						{
							insets = customInsets;
						}
					}
					double x = graph.XC(groupNode) + insets.P;
					double y = graph.BN(groupNode) + insets.S;
					// Width loses both the left and right insets. For example, 100 with insets of
					// 5 gives 90, starting 5 in from the group's x.
					double width = graph.SN(groupNode) - insets.P - insets.T;
					double height = graph.CN(groupNode) - insets.S - insets.L;
					KDC hider = new KDC(graph);
					OBE included = graph.RE(EQC.WT);
					if (included != null)
					{
						// When EQC.WT is present, nodes it does not include are passed to hider.J
						// before the layout call and hider.Q runs after it, separately for each
						// group.
						REE nodeCursor = graph.IS();
						while (nodeCursor.O)
						{
							KSE other = nodeCursor.RE;
							if (!included.M(other))
							{
								hider.J(other);
							}
							nodeCursor.G();
						}
					}
					FOC.CAE(graph, x, y, width, height);
					if (included != null)
					{
						hider.Q();
					}
					groupCursor.G();
				}
				groupState.G();
				graph.EC(nodeMap);
				hierarchy.W();
			}
		}
	}
}
