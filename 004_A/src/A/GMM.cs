namespace A
{
	/// <summary>
	/// Creates different groupings of the nodes of a given graph.
	/// </summary>
	public class GMM
	{
		private GMM()
            : base()
		{
		}

		/// <summary>
		/// Computes a partition with at least <em>minGroupCount</em> and at most <em>maxGroupCount</em> groups.
		/// </summary>
		/// <param name="graph">The graph to analyze.</param>
		/// <param name="nodeToGroupIdx">Provides the initial value of each node and receives the group index
		/// of each node.</param>
		/// <param name="useDirection">Determines whether to take edge direction into account or not</param>
		/// <param name="minGroupCount">Specifies the minimum number of groups that should be created</param>
		/// <param name="maxGroupCount">Specifies the maximum number of groups that should be created</param>
		/// <param name="edgeData">Optional values for the edges; may be <code>null</code></param>
		/// <returns>The number of groups created</returns>
		public static int M(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM nodeToGroupIdx, bool useDirection, int minGroupCount, int maxGroupCount, LMM edgeData)
		{
			if (graph.OL)
				return 0;
			if (minGroupCount > maxGroupCount)
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than maxGroupCount (" + maxGroupCount + ")");
			if (minGroupCount > graph.WM)
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than graph.N() (" + graph.WM + ")");
			if (maxGroupCount <= 0)
				throw new System.ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");

			// The work is done on a copy, so the caller's graph is never changed; group indices
			// are copied back at the end.
			INL nai = new INL(graph);
			CW.LM(graph, nai);
			TMM edgeValues = null;
			if (edgeData != null)
			{
				edgeValues = nai.NO();
				// The edge values are only read from the copy's edges, so they are copied through
				// first.
				nai.L(nai.IL(), edgeData, edgeValues);
			}
			VMM nodeToGroup = nai.WL();
			nai.M(nai.KL(), nodeToGroupIdx, nodeToGroup);
			SNL ngb = new SNL();
			int numGroupsCreated = ngb.M(nai, nodeToGroup, minGroupCount, maxGroupCount, useDirection, edgeValues);
			nai.O(graph.KL(), nodeToGroup, nodeToGroupIdx);
			return numGroupsCreated;
		}

		/// <summary>
		/// Computes a partition with at least <em>minGroupCount</em> and at most <em>maxGroupCount</em> groups,
		/// weighted by the given group size factor.
		/// </summary>
		/// <param name="graph">the graph to analyze</param>
		/// <param name="nodeToGroupIdx">Provides the initial value of each node and receives the group index
		/// of each node.</param>
		/// <param name="groupSizeFactor">a factor between 0 and 1; values outside this range are replaced by 0.5</param>
		/// <param name="minGroupCount">Specifies the minimum number of groups that should be created</param>
		/// <param name="maxGroupCount">Specifies the maximum number of groups that should be created</param>
		/// <param name="separateInitialGroups">true if edges between nodes with different initial values should be
		/// ignored</param>
		/// <returns>The number of groups created</returns>
		public static int M(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM nodeToGroupIdx, double groupSizeFactor, int minGroupCount, int maxGroupCount, bool separateInitialGroups)
		{
			if (graph.OL)
				return 0;
			if (minGroupCount > maxGroupCount)
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than maxGroupCount (" + maxGroupCount + ")");
			if (minGroupCount > graph.WM)
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than graph.N() (" + graph.WM + ")");
			if (maxGroupCount <= 0)
				throw new System.ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");
			
			INL nai = new INL(graph);
			CW.LM(graph, nai);
			VMM nodeToGroup = nai.WL();
            nai.M(nai.KL(), nodeToGroupIdx, nodeToGroup);
            
            // A factor below 0 or above 1 falls back to 0.5, not to the nearest bound.
            if (groupSizeFactor < 0)
            {
                groupSizeFactor = 0.5;
            }

            if (groupSizeFactor > 1)
            {
                groupSizeFactor = 0.5;
            }

			AAO sag = new AAO(nai);
			sag.Q();

			// Edges that join nodes with different initial values are passed to sag.G before
			// grouping.
			if (separateInitialGroups)
			{
				MMM nai2 = nai.IL();
				while (nai2.R)
				{
					PNM edge = nai2.TM;
					if (nodeToGroup.G(edge.R) != nodeToGroup.G(edge.H))
					{
						sag.G(edge);
					}
					nai2.H();
				}
			}

			RNL bsg = new RNL();
			bsg.M(groupSizeFactor);
			bsg.T(minGroupCount);
			bsg.S(maxGroupCount);

			int numGroupsCreated = bsg.M(nai, nodeToGroup);
			nai.O(graph.KL(), nodeToGroup, nodeToGroupIdx);
			return numGroupsCreated;
		}

		/// <summary>
		/// Computes a grouping for each part determined by FMM.M separately and numbers the groups
		/// consecutively over all parts. Each part yields at least one group.
		/// </summary>
		/// <param name="graph">The graph to analyze</param>
		/// <param name="nodeToGroupIdx">Receives the group index of each node.</param>
		/// <returns>The number of groups created</returns>
		public static int L(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM nodeToGroupIdx)
		{
			// An acyclic graph is grouped at once, without splitting it into parts.
			if (ZMM.T(graph))
				return O(graph, nodeToGroupIdx);
			INL nai = new INL(graph);
            VMM nodeToGroup = nai.WL();
            VMM nodeToPart = nai.WL();
			int numParts = FMM.M(nai, nodeToPart);
            VAO partHider = new VAO(nai, nodeToPart);
			// All parts are hidden first; each loop pass then shows just one part, so O sees only
			// that part's nodes.
			partHider.D();
			int groupCount = 0;
			int offset = 0;
			for (int part = 0; part < numParts; part++)
			{
				partHider.K(part);
				int partGroups = O(nai, nodeToGroup);
				// A part with no group still counts one, so numbering stays in step with the
				// offsets.
				if (partGroups == 0)
				{
					partGroups = 1;
				}
				groupCount += partGroups;
				for (IMM nai2 = nai.KL(); nai2.R; nai2.H())
				{
					DLM node = nai2.JM;
					// Shifts this part's indices past the groups of earlier parts, e.g. with
					// offset 3 the part's groups 0 and 1 become 3 and 4.
					nodeToGroup.H(node, nodeToGroup.G(node) + offset);
				}
				offset = groupCount;
			}
			partHider.H();
			nai.O(graph.KL(), nodeToGroup, nodeToGroupIdx);
            return groupCount;
		}

		/// <summary>
		/// Groups the nodes by the trees computed by FMM.U. All nodes of a tree with more than one
		/// element get the same group; every other node gets a group of its own.
		/// </summary>
		/// <param name="graph">The graph to analyze</param>
		/// <param name="nodeToGroup">Receives the group index of each node.</param>
		/// <returns>The number of groups created</returns>
		private static int O(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM nodeToGroup)
		{
			VMM node2tree = KPO.M(new System.Object[graph.WM]);
			VMM nodeVisited = KPO.M(new System.Boolean[graph.WM]);
			TMM edge2tIdx = KPO.L(new System.Int32[graph.ML]);
            int numtrees = FMM.U(graph, edge2tIdx, nodeVisited);
			// Zero trees means no node gets a group and 0 is returned.
			if (numtrees < 1)
			{
				return 0;
			}
			NMM[] trees = FMM.J(graph, edge2tIdx, numtrees);
    
			// Sort the trees by size, smallest first
			NYO.M(trees, new SizeComparer());
    
			// Assign the representative of its tree to each node
			for (int i = 0; i < trees.Length; i++)
			{
				NMM tree = trees[i];
				// A tree of one element gives no shared representative; its nodes get their own
				// group below.
				if (tree.Count <= 1)
					continue;
				for (MMM treeEdges = tree.AL(); treeEdges.R; treeEdges.H())
				{
					PNM edge = treeEdges.TM;
					System.Object representative = tree.PL();
					node2tree.P(edge.R, representative);
					node2tree.P(edge.H, representative);
				}
			}
    
			// Number the groups consecutively
			CFO cluster2Idx = new VYO();
			int cluster = 0;
			for (IMM nai = graph.KL(); nai.R; nai.H())
			{
				System.Object st = node2tree.K(nai.JM);
				int? groupIdx;
				// A node in no tree with more than one element gets a fresh group of its own.
				if (st == null)
				{
					groupIdx = cluster++;
				}
				else
				{
					// Nodes with the same representative share one group index, taken the first
					// time the representative is met.
					groupIdx = (int?) cluster2Idx.I(st);
					if (!groupIdx.HasValue)
					{
						groupIdx = cluster++;
						cluster2Idx.D(st, groupIdx);
					}
				}
				nodeToGroup.H(nai.JM, HYO.L(groupIdx.Value));
			}
    
			return cluster;
		}


		private sealed class SizeComparer : System.Collections.IComparer
		{
			public SizeComparer()
                : base()
			{
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				// Subtraction of counts; counts are not negative, so it cannot overflow.
				return ((NMM) o1).Count - ((NMM) o2).Count;
			}
		}
	}
}
