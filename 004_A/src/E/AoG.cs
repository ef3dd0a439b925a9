namespace E{
	/// <summary>
	/// Summary description for PointNodeModel.
	/// </summary>
	internal sealed class AoG:AoM
	{
		// Direct access to Graph.
		AhY graph;
		
		/// <summary>
		/// Returns true.
		/// </summary>
		public bool a9()
		{
			// Point nodes report no grid size; OS and Oa always return 0.
			return true;
		}
		/// <summary>
		/// Initialize the model with a Graph.
		/// </summary>
		public void a8(AhY G)
		{
			Yt.F(this, "Point Node Model !");
			// Only the graph is kept; no placements or maps are created, so fR has nothing to
			// remove.
			this.graph = G;
		}

		/// <summary>
		/// Returns true for nodes with domain styel GroupNodeStyle.
		/// </summary>
		public bool Og(YG n)
		{
			return graph.qp(n);
		}

		/// <summary>
		/// Returns 0.
		/// </summary>
		public int OS(YG n)
		{
			return 0;
		}

		/// <summary>
		/// Returns 0.
		/// </summary>
		public int Oa(YG n)
		{
			return 0;
		}

		/// <summary>
		/// Returns true if n has node style GroupNodeStyle.
		/// </summary>
		public bool Of(YG n)
		{
			// Of gives the same answer as Og for every node.
			return graph.qp(n); 
		}		
		

		/// <summary>
		/// Returns 1.
		/// </summary>
		public double bg()
		{
			return 1;
		}

		/// <summary>
		/// Returns 1.
		/// </summary>
		public int bh()
		{
			return 1;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		public bool fJ()
		{
			// fJ returns true here, unlike the big node model, which returns false.
			return true;
		}
		
		/// <summary>
		/// Returns 0.
		/// </summary>
		public int Ok(YG n)
		{
			return 0;
		}

		/// <summary>
		/// Returns 0.
		/// </summary>
		public int Op(YG n)
		{
			return 0;
		}	

		/// <summary>
		/// Removes the node model from the specified Graph.
		/// </summary>
		public void fR()
		{
		}
	}//class PointNodeModel
}//namespace
