namespace E{
	/// <summary>
	/// Summary description for StubNodeModel.
	/// </summary>
	internal sealed class Aod : AoM
	{
		// Direct access to the original graph.
		AhY graph;
		
		/// <summary>
		/// Returns true.
		/// </summary>
		public bool a9()
		{
			// This model reports no grid size; OS and Oa always return 0.
			return true;
		}
		/// <summary>
		/// Initialize the model with a Graph.
		/// </summary>
		public void a8(AhY pG)
		{
			// a8 only stores the graph; no placements are created, so fR has nothing to release.
			this.graph = pG;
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
		/// Returns false.
		/// </summary>
		public bool Of(YG n)
		{
			// Of always returns false here, even for nodes for which Og returns true.
			return false; 
		}		
		

		/// <summary>
		/// Returns 1.
		/// </summary>
		public double bg()
		{
			// bg and bh both return 1, so this model adds no scaling.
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
		/// Returns false.
		/// </summary>
		public bool fJ()
		{
			return false;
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
	}//class StubNodeModel
}//namespace
