/*
 * Lays out a grouped graph in separate passes, one per qualifying top-level group plus one final
 * pass. SCU and YCU store a pass index for every node in a node map. WK then hides the whole graph
 * and reveals one pass's nodes and edges at a time. For each pass it runs the base layouter and
 * resizes the group node that holds those nodes to fit the result. Once everything is restored, SM
 * moves each earlier pass into the final place of its group node; the hierarchy field is rebuilt
 * on each WK call.
 */
namespace A
{
	public class ACO : ZCU
	{
		private QCO hierarchy;

		private KCO boundsProvider;

		public ACO(EM coreLayouter) : base(coreLayouter)
		{
			boundsProvider = new KCO();
		}

		public ACO()
		{
			boundsProvider = new KCO();
		}

		public override bool CK(NCU graph)
		{
			return base.CK(graph);
		}

		protected virtual int SCU(NCU graph, BB levelIndex)
		{
			XP roots = hierarchy.G(hierarchy.V);
			roots.LU();
			GB nodeCursor = graph.VE();
			while (nodeCursor.M)
			{
				levelIndex.L(nodeCursor.JU, -1);
				nodeCursor.L();
			}
			int index = 0;
			GB rootCursor = roots.IE();
			while (rootCursor.M)
			{
				FP node = rootCursor.JU;
				if (hierarchy.F(node) && hierarchy.I(node).L && hierarchy.M(node).L && YCU(graph, node, levelIndex, index) > 0)
				{
					index++;
				}
				rootCursor.L();
			}
			if (YCU(graph, null, levelIndex, index) > 0)
			{
				index++;
			}
			return index;
		}

		/// <summary>
		/// Depth-first walk that gives index to each still-unassigned node below node and returns
		/// how many it assigned; nodes already holding an index are skipped together with their
		/// subtrees, so no node is counted twice.
		/// </summary>
		internal virtual int YCU(zaldaNia.jalsaTro.Algorithms.Graph graph, FP node, BB levelIndex, int index)
		{
			int num = 0;
			GB children = hierarchy.R(node).IE();
			while (children.M)
			{
				FP child = children.JU;
				if (levelIndex.H(child) < 0)
				{
					levelIndex.L(child, index);
					num++;
					if (hierarchy.F(child))
					{
						num += YCU(graph, child, levelIndex, index);
					}
				}
				children.L();
			}
			return num;
		}

		public override void WK(NCU graph)
		{
			if (graph.OE)
			{
				return;
			}
			double gridSpacing = this.YM;
			this.hierarchy = new QCO(graph);
			boundsProvider.V = JM;
			BB levelIndex = graph.ZE();
			int levelCount = SCU(graph, levelIndex);
			XP[] levelNodes = new XP[levelCount];
			UB[] levelEdges = new UB[levelCount];
			XR[] levelBounds = new XR[levelCount];
			FP[] groupNodes = new FP[levelCount];
			int count = 0;
			while (count < levelCount)
			{
				levelNodes[count] = new XP();
				levelEdges[count] = new UB();
				count++;
			}
			EB edgeCursor = graph.RE();
			while (edgeCursor.M)
			{
				HH edge = edgeCursor.WU;
				levelEdges[levelIndex.H(edge.M)].G(edge);
				graph.PU(edge);
				edgeCursor.L();
			}
			GB nodeCursor = graph.VE();
			while (nodeCursor.M)
			{
				FP node = nodeCursor.JU;
				levelNodes[levelIndex.H(node)].G(node);
				graph.PU(nodeCursor.JU);
				nodeCursor.L();
			}
			for (int level = 0; level < levelCount; level++)
			{
				GB shownNodes = levelNodes[level].IE();
				while (shownNodes.M)
				{
					graph.IU(shownNodes.JU);
					shownNodes.L();
				}
				EB shownEdges = levelEdges[level].NE();
				while (shownEdges.M)
				{
					graph.IU(shownEdges.WU);
					shownEdges.L();
				}
				base.WK(graph);
				GB candidates = graph.VE();
				while (candidates.M)
				{
					// The first node whose hierarchy parent sits in a later pass names the group
					// node for this pass; the last pass cannot find such a parent and keeps null.
					FP parent = hierarchy.S(candidates.JU);
					if (parent != null && levelIndex.H(parent) > level)
					{
						groupNodes[level] = parent;
						break;
					}
					candidates.L();
				}
				if (groupNodes[level] != null)
				{
					ZR layoutBounds = graph.FO();
					LR groupBounds = boundsProvider.S(graph, groupNodes[level], hierarchy.R(groupNodes[level]));
					double deltaX = gridSpacing > 0 ? LWO.Q(groupBounds.DU / gridSpacing) * gridSpacing - groupBounds.DU : 0;
					double deltaY = gridSpacing > 0 ? LWO.Q(groupBounds.CU / gridSpacing) * gridSpacing - groupBounds.CU : 0;
					// Each axis grows by twice the rounding gap: with spacing 10 and width 25 the
					// width becomes 35 whether LWO.Q lands on 20 (the origin also moves 10 left)
					// or on 30.
					if (deltaX < 0)
					{
						groupBounds.K(groupBounds.M + 2 * deltaX, groupBounds.L, groupBounds.Z - 2 * deltaX, groupBounds.TU);
					}
					else
					{
						groupBounds.K(groupBounds.M, groupBounds.L, groupBounds.Z + 2 * deltaX, groupBounds.TU);
					}
					if (deltaY < 0)
					{
						groupBounds.K(groupBounds.M, groupBounds.L + 2 * deltaY, groupBounds.Z, groupBounds.TU - 2 * deltaY);
					}
					else
					{
						groupBounds.K(groupBounds.M, groupBounds.L, groupBounds.Z, groupBounds.TU + 2 * deltaY);
					}
					// Pairs the group's origin with the Q and O extents of the pass layout; SM
					// later uses this as the frame the pass is moved out of.
					levelBounds[level] = new XR(groupBounds.M, groupBounds.L, layoutBounds.Q, layoutBounds.O);
					graph.WQ(groupNodes[level], groupBounds.Z, groupBounds.TU);
				}
				EB hiddenEdges = levelEdges[level].NE();
				while (hiddenEdges.M)
				{
					graph.PU(hiddenEdges.WU);
					hiddenEdges.L();
				}
				GB hiddenNodes = levelNodes[level].IE();
				while (hiddenNodes.M)
				{
					graph.PU(hiddenNodes.JU);
					hiddenNodes.L();
				}
			}
			// Nodes are reinserted in their own loop ahead of all edges, so every edge comes back
			// after both of its end nodes.
			for (count = 0; count < levelCount; count++)
			{
				GB restoredNodes = levelNodes[count].IE();
				while (restoredNodes.M)
				{
					graph.IU(restoredNodes.JU);
					restoredNodes.L();
				}
			}
			for (count = 0; count < levelCount; count++)
			{
				EB restoredEdges = levelEdges[count].NE();
				while (restoredEdges.M)
				{
					graph.IU(restoredEdges.WU);
					restoredEdges.L();
				}
			}
			if (gridSpacing <= 0)
			{
				// Starts below the last index, since the final pass has no group node to be moved
				// into.
				for (count = levelCount - 2; count >= 0; count--)
				{
					FP groupNode = groupNodes[count];
					this.SM(graph, levelNodes[count], levelEdges[count], graph.ZO(groupNode), levelBounds[count]);
				}
			}
			else
			{
				for (count = levelCount - 2; count >= 0; count--)
				{
					FP groupNode = groupNodes[count];
					// The gap between the pass frame's corner and the group node's MO/LO position
					// is rounded by LWO.Q to whole grid steps, so each pass moves by a multiple of
					// the spacing.
					double offsetX = LWO.Q((graph.MO(groupNode) - levelBounds[count].AE) / gridSpacing) * gridSpacing;
					double offsetY = LWO.Q((graph.LO(groupNode) - levelBounds[count].KE) / gridSpacing) * gridSpacing;
					double x = levelBounds[count].AE + offsetX;
					double y = levelBounds[count].KE + offsetY;
					this.SM(graph, levelNodes[count], levelEdges[count], new RR(x, y), levelBounds[count]);
				}
			}
			// Releases the hierarchy and hands the node map from graph.ZE back to the graph.
			this.hierarchy.Z();
			graph.UO(levelIndex);
		}
	}
}
