using System;

namespace E{

	/// <summary>
	/// Summary description for KandinskyNodeModel.
	/// </summary>
	internal sealed class AoQ: AoM
	{
		// Direct access to the original graph.
		AhY graph;
		
		// An integer parameter describing the size of a size unit.
		int sizeUnit;
		
		// The minimal space between nodes.
		int minimalSpace;
		
		// The number of ports on each side of a node.
		int portsPerSide;
		
		
		/// <summary>
		/// Construct a new instance of KandinskyNodeModel with the specified minimal
		/// space between two nodes.
		/// </summary>
		public AoQ(int space)
		{
			
			this.minimalSpace = space;
		}


		/// <summary>
		/// Returns false.
		/// </summary>
		public bool a9()
		{
			return false;
		}
		
		/// <summary>
		/// Initialize the model with the specified Graph.
		/// </summary>
		public void a8(AhY G)
		{
			
			Yt.F(this, "Kandinsky Node Model !");
			this.graph = G;
			portsPerSide = 1;
			hY h = (hY)(object)G.p();
         
           
			Yu it = G.p().SK();
			while (it.r)
			{
				YG n = it.y;
				if (!(G.qp(n)))
				{
					it.v();
					continue;
				}
				
				// Every node accepted by qp is given a size of 1.5 times the minimal space in both
				// directions.
				h.g(n, this.minimalSpace*1.5,this.minimalSpace*1.5);
				
				int[][] r = G.qO(n);
				// portsPerSide is the largest of entries 0 and 2 across all four sides of all
				// accepted nodes, and never falls below 1.
				portsPerSide = System.Math.Max(portsPerSide, r[0][0]);
				portsPerSide = System.Math.Max(portsPerSide, r[1][0]);
				portsPerSide = System.Math.Max(portsPerSide, r[2][0]);
				portsPerSide = System.Math.Max(portsPerSide, r[3][0]);
				portsPerSide = System.Math.Max(portsPerSide, r[0][2]);
				portsPerSide = System.Math.Max(portsPerSide, r[1][2]);
				portsPerSide = System.Math.Max(portsPerSide, r[2][2]);
				portsPerSide = System.Math.Max(portsPerSide, r[3][2]);
				it.v();
			}
			// sizeUnit is set only at the end of a8, so OS and Oa return 0 if called before a8.
			sizeUnit = 2;
		}
		

		/// <summary>
		/// Returns true for nodes with domain style KandinskyNodeStyle.
		/// </summary>
		public bool Og(YG n)
		{
			return graph.qp(n);
		}

		/// <summary>
		/// Always returns the size unit.
		/// </summary>
		public int OS(YG n)
		{
			return sizeUnit;
		}

		/// <summary>
		/// Always returns the size unit.
		/// </summary>
		public int Oa(YG n)
		{
			return sizeUnit;
		}

		/// <summary>
		/// Returns true if n has node style KandinskyNodeStyle.
		/// </summary>
		public bool Of(YG n)
		{
			return Og(n);
		}


		/// <summary>
		/// Returns twice the number of ports per side.
		/// </summary>
		public double bg()
		{
			// With portsPerSide 3 this yields 6.
			return 2*portsPerSide;
		}

		/// <summary>
		/// Returns 2.
		/// </summary>
		public int bh()
		{
			return 2;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		public bool fJ()
		{
			return true;
		}
		
		/// <summary>
		/// Always returns the number of ports per side.
		/// </summary>
		public int Ok(YG n)
		{
			// The same port count is reported for every node, whatever n is.
			return portsPerSide;
		}

		/// <summary>
		/// Always returns the number of ports per side.
		/// </summary>
		public int Op(YG n)
		{
			return portsPerSide;
		}

		/// <summary>
		/// Removes the node model from the specified graph.
		/// </summary>
		public void fR()
		{
		}
	}//class KandinskyNodeModel
}//namespace
