using System;

namespace E{

	/// <summary>
	/// Summary description for BigNodeModel.
	/// </summary>
	internal sealed class Aou : AoM
	{
		// Direct access to the original graph.
		AhY graph;
		
		// Contains mapping from vertex to placement.
		Yv placements;
		
		// The maximum width/height a node can have.
		int maxDimension;
		
		
		/// <summary>
		/// Construct a new instance of BigNodeModel.
		/// </summary>
		public Aou(int maximalNodeDimension)
		{
			this.maxDimension = maximalNodeDimension;
		}
   
		
		/// <summary>
		/// Initialize the model with a Graph.
		/// </summary>
		public void a8(AhY G)
		{
			
			// Nodes for which qp is false get no placement, so OS and Oa must only be asked about
			// nodes qp accepts.
			Yt.F(this, "Big Node Model !");
			this.graph = G;
			hY h = (hY)(object) G.p(); 
			this.placements = G.p().SP();
			Yu it = G.p().SK();
         
			while (it.r)
			{
				YG n = it.y;
				if (G.qp(n))
				{
					int[] counts = G.qi(n);
					AoE p;
					// A node counts as big when any of the four side counts exceeds one; its grid
					// extent is one less than the larger count of each opposite pair.
					if (counts[0] > 1 || counts[1] > 1 || counts[2] > 1 || counts[3] > 1)
					{
						// Width comes from counts 0 and 2, height from counts 1 and 3, e.g. counts
						// {3,1,2,4} give width 2 and height 3.
						int height = Math.Max(counts[1], counts[3]);
						int width = Math.Max(counts[0], counts[2]);
						if (height > 0)
							height--;
						if (width > 0)
							width--;
						p = new AoE(width, height);
					}
					else
					{
						// Isolated simple node.
						p = new AoE(0, 0);
					}
					placements.v(n, p);
					// The node is centred in its cell block, e.g. width 2 with maxDimension 10
					// gives 2*10 + 5 = 25.
					h.g(n, p.G*maxDimension + maxDimension/2, p.V*maxDimension + maxDimension/2);
				}
				it.v();
			}
		}
		

		/// <summary>
		/// Returns false.
		/// </summary>
		public bool a9()
		{
			return false;
		}
		
		/// <summary>
		/// Returns true for nodes with domain styel GroupNodeStyle.
		/// </summary>
		public bool Og(YG n)
		{
			return graph.qp(n);
		}

		/// <summary>
		/// Returns the node column.
		/// </summary>
		public int OS(YG n)
		{
			AoE p=(AoE) placements.E(n);
			return p.G;
		}

		/// <summary>
		/// Returns the node row.
		/// </summary>
		public int Oa(YG n)
		{
			AoE p=(AoE) placements.E(n);
			return p.V;
		}

		/// <summary>
		/// Returns true if n has node style GroupNodeStyle.
		/// </summary>
		public bool Of(YG n)
		{
			return Og(n); 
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
			// The placement map was created in a8, so this must run after a8 and only once.
			graph.p().SF(this.placements);		
		}
	}//class BigNodeModel
}//namespace
