namespace A
{
	/// <summary>
	/// This class holds a number of predicate methods.
	/// </summary>
	public sealed class ZMM
	{
		private ZMM()
            : base()
		{
		}

		/// <summary>
		/// Checks if the graph is connected.
		/// </summary>
		/// <param name="graph">the graph to test for connectedness</param>
		/// <returns><code>true</code> if the graph is connected;
		/// <code>false</code> if there are at least two disconnected node sets</returns>
		public static bool M(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			int[] nc = new int[graph.NL];
			return VLM.M(graph, nc);
		}

		/// <summary>
		/// Returns the negation of <see cref="M(zaldaNia.jalsaTro.Algorithms.Graph)"/>.
		/// </summary>
		public static bool L(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return !M(graph);
		}

		/// <summary>
		/// Returns <code>true</code> if the specified graph is biconnected.
		/// </summary>
		/// <param name="graph">the graph to test for biconnectedness</param>
        /// <returns><code>true</code> if the graph is biconnected;
		/// <code>false</code> otherwise</returns>
		public static bool O(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new KOL().M(graph);
		}

        /// <summary>
        ///  Returns <code>true</code> if the specified graph is acyclic.
        /// </summary>
        ///  <param name="graph"> the graph to test for acyclicness
        ///  </param>
        ///  <returns> true iff no cycles are contained in the graph.
        /// </returns>
		public static bool T(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return FMM.T(graph);
		}

		/// <summary>
		/// Returns <code>true</code> if the specified graph is a tree.
		/// </summary>
		/// <param name="graph">the graph to test whether it forms a tree</param>
		/// <returns><code>true</code> if the graph is a tree, <code>false</code> otherwise</returns>
		public static bool S(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return FMM.P(graph);
		}

		/// <summary>
		/// Returns <code>true</code> if the specified graph is a path.
		/// </summary>
		/// <param name="graph">the graph to test whether it forms a path</param>
		/// <returns><code>true</code> if the graph is a path, <code>false</code> otherwise</returns>
		public static bool U(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return FMM.Q(graph);
		}

        /// <summary>
        /// Returns <code>true</code> if the specified graph is outerplanar.
        /// </summary>
        /// <param name="graph">the graph to test for outerplanarity</param>
        /// <returns><code>true</code> if the graph is outerplanar; <code>false</code> otherwise</returns>
		public static bool J(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return HW.O(graph);
		}

        /// <summary>
        /// Returns <code>true</code> if the specified graph passes the planarity test of FOM.S
        /// with the given option.
        /// </summary>
        /// <param name="graph">the graph to test</param>
        /// <returns><code>true</code> if the test succeeds; <code>false</code> otherwise</returns>
		public static bool Z(zaldaNia.jalsaTro.Algorithms.Graph graph, int option)
		{
			return FOM.S(graph, option);
		}

        /// <summary>
        /// Returns <code>true</code> if the specified graph is planar. This means the graph can
        /// embedded in the plane in such a way that no edges cross each other.
        /// </summary>
        /// <param name="graph">the graph to test for planarity</param>
        /// <returns><code>true</code> if the graph is planar; <code>false</code> otherwise</returns>
		public static bool Q(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return FOM.U(graph);
		}

		/// <summary>
		/// Tests a whole graph for planarity.
		/// </summary>
		/// <param name="graph">the graph to test for planarity</param>
		/// <returns><code>true</code> if the graph is planar; <code>false</code> otherwise</returns>
        public static bool F(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
            return FOM.J(graph);
		}

        /// <summary>
        /// Returns the result of the test FOM.Z for the given graph.
        /// </summary>
        /// <param name="graph">the graph to test</param>
		public static bool K(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
            return FOM.Z(graph);
		}

        /// <summary>
		/// Returns whether the graph contains no self-loops.
		/// </summary>
		/// <param name="graph">the graph to test</param>
		/// <returns>true iff no edge of the graph is a self-loop</returns>
		public static bool I(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			MMM nai = graph.IL();
			while (nai.R)
			{
				if (nai.TM.NM)
					return false;
				nai.H();
			}
			return true;
		}

		/// <summary>
		/// Returns whether no node yields the same node twice in its <c>CM()</c> cursor,
		/// i.e., whether there are no duplicate edges in that direction.
		/// </summary>
		/// <returns>true iff no node is met twice</returns>
		public static bool D(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Sized by graph.WM and indexed by node.V, so every node index must be below WM.
			int[] nodeList2Group = new int[graph.WM];
			for (IMM nai = graph.KL(); nai.R; nai.H())
			{
                DLM aNode = nai.JM;
				int group = aNode.V + 1;
				for (IMM sai = aNode.CM(); sai.R; sai.H())
				{                
                    DLM node = sai.JM;
					if (nodeList2Group[node.V] == group)
						return false;
					nodeList2Group[node.V] = group;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns whether no node yields the same node twice in its <c>VM()</c> cursor,
		/// i.e., whether there are no duplicate edges in that direction.
		/// </summary>
		/// <returns>true iff no node is met twice</returns>
		public static bool G(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			int[] nodeList2Group = new int[graph.WM];
			for (IMM nai = graph.KL(); nai.R; nai.H())
			{
                DLM aNode = nai.JM;
				int group = aNode.V + 1;
				for (IMM sai = aNode.VM(); sai.R; sai.H())
				{                    
                    DLM node = sai.JM;
					if (nodeList2Group[node.V] == group)
						return false;
					nodeList2Group[node.V] = group;
				}
			}
			return true;
		}
	}
}
