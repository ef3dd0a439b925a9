namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;
	
    /// <summary>
    /// Creates a planarization and collects the planarization edges.
    /// </summary>
	internal sealed class FoE : YJ, Fax
	{
        /// <summary>
        /// Filled by W each time an edge is handed over without the flag, in the order the calls
        /// arrive.
        /// </summary>
        private Bv planarizationEdges;
		/// <summary>
		/// The input graph.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
        /// <summary>
        /// Returns the collected planarization edges.
        /// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Bv g()
		{
			return planarizationEdges;
		}


        /// <summary>
        /// Creates the planarization for the supplied problem.
        /// </summary>
		public void Iy(Fan problem)
		{
			// The graph comes from the problem and is passed on to tH before any node is visited.
			graph = problem.k();
			tH(graph);

			Bh.g(0, "  Create reversed edges ...");
			
			// Every node reached by the cursor is handed to the problem once, in cursor order.
			BF nodeCursor = graph.YD();
			nodeCursor.k();
			while (nodeCursor.g)
			{
				problem.L(nodeCursor.J);
				nodeCursor.I();
			}
			problem.Hk();
			nodeCursor.k();
			problem.d(problem.GG(nodeCursor.J));
		}


        /// <summary>
        /// Collects the supplied edge and adds it to the face,
        /// unless the flag is set.
        /// </summary>
        protected override void W(Fz edge, BI face, bool flag)
        {
	        // Flagged edges are neither collected nor added to the face, so the returned list
	        // holds only unflagged ones.
	        if (!flag)
	        {
	            this.planarizationEdges.Add(edge);
	            // The edge goes into the face's own list as well as into the collected list.
	            face.K.dp((Object)edge);
	        }
        }
        public FoE()
        {
            // Starts with an empty list, so g never returns null even before Iy has run.
            this.planarizationEdges = new Bv();
            this.graph = null;
        }
	}
}
