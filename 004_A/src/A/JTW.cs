namespace A
{
	/// <summary>
	/// Computes the reweighted betweenness measure for each node.
	/// The betweenness of a node is high if it is a part of many shortest paths.
	/// A reweighting function specifies the edge weight which is used in the shortest path computation.
	/// </summary>
	public class JTW : A.MV
	{
		/// <summary>
		/// Instantiates this class creating an <see cref="EIW"/> 
		/// internally to compute the shortest path.
		/// </summary>
		public JTW() : this(new EIW())
		{
		}

		/// <summary>
		/// Instantiates this class using a given shortest path algorithm.
		/// </summary>
		/// <param name="shortestPath">
		/// The shortest path algorithm to be used.
		/// </param>
		public JTW(A.CWX shortestPath)
		{
			// This must come before the shortest path is assigned, because the RGX setter writes
			// into betweenness and would fail on a null field.
			betweenness = new PTW();
			RGX = shortestPath;
		}

		/// <summary>
		/// Checks whether this module can run.
		/// </summary>
		/// <returns>
		/// <code>true</code> if the results can be calculated.
		/// </returns>
		public override bool WL(A.TTX graph)
		{
			// The upstream module only has to accept the graph when one is set. A null graph or an
			// unset shortest path always yields false.
			if (graph != null && (ON == null || ON.WL(graph)))
			{
				if (null != RGX)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the source module, if one is set, and then the betweenness calculation on the graph.
		/// </summary>
		public override void XL(A.TTX graph)
		{
			// The upstream module runs first so that its results are in place before the
			// betweenness calculation reads the graph.
			A.CWX source = ON;
			if (null != source)
			{
				source.XL(graph);
			}
			betweenness.XL(graph);
		}

		/// <summary>
		/// Sets or gets the reweighting function that is used while computing the shortest path.
		/// </summary>
		/// <remarks>
		/// It is responsible for providing the edge weights which are necessary for computing
		/// the shortest paths.
		/// </remarks>
		public virtual A.WTW RQ
		{
			get
			{
				return betweenness.RQ;
			}
			set
			{
				betweenness.RQ = value;
			}
		}

		/// <summary>
		/// Sets or gets the shortest path algorithm
		/// </summary>
		/// <remarks>
		/// This algorithm is used to compute the shortest path between nodes
		/// which are involved in the node betweenness calculation.
		/// </remarks>
		public virtual A.CWX RGX
		{
			get
			{
				// The shortest path algorithm lives in the inner calculator's ON, separate from
				// this module's own ON, which is the upstream source.
				return betweenness.ON;
			}
			set
			{
				betweenness.ON = value;
			}
		}

		private A.PTW betweenness;
	}
}
