using System;
namespace A
{
	
	/// <summary> Node model for the Kandinsky algorithm that is built from a graph model.
	/// </summary>
	internal class MHA:QEA
	{
		private VEA model;
		private int dimension;
		private int grid;
		private int maxSideCount;
		
		/// <summary> Creates a node model builder.
		/// 
		/// </summary>
		/// <param name="gridSize">the grid size that is used for the node sizes
		/// </param>
		public MHA(int gridSize)
		{
			grid = gridSize;
		}
		
		/// <summary> Implements the interface Method {@link A.QEA#V}.</summary>
		public virtual bool V()
		{
			return false;
		}
		
		/// <summary> Build </summary>
		public virtual void  I(VEA graphModel)
		{
			ZDL.U(this, "Kandinsky Node Model !");
			this.model = graphModel;
			maxSideCount = 1;
			JCR graph = (JCR)graphModel.O();
			IRR cursor = graphModel.O().CA();
			
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				
				if (graphModel.W(node))
				{
					// Each node of the model is resized to 1.5 grid units square, for example 37.5
					// by 37.5 at grid size 25.
					graph.WS(cursor.IR, grid * 1.5, grid * 1.5);
					
					int[][] sides = graphModel.S(node);
					// Only entries 0 and 2 of each of the four sides are compared; the count
					// starts at 1, so it is never below 1 even for a graph without model nodes.
					maxSideCount = System.Math.Max(maxSideCount, sides[0][0]);
					maxSideCount = System.Math.Max(maxSideCount, sides[1][0]);
					maxSideCount = System.Math.Max(maxSideCount, sides[2][0]);
					maxSideCount = System.Math.Max(maxSideCount, sides[3][0]);
					maxSideCount = System.Math.Max(maxSideCount, sides[0][2]);
					maxSideCount = System.Math.Max(maxSideCount, sides[1][2]);
					maxSideCount = System.Math.Max(maxSideCount, sides[2][2]);
					maxSideCount = System.Math.Max(maxSideCount, sides[3][2]);
				}
				cursor.P();
			}
			
			// Every node gets the same extent of 2, regardless of its own sides.
			dimension = 2;
		}
		
		
		public virtual bool G(VAR node)
		{
			return this.model.W(node);
		}
		
		public virtual int D(VAR node)
		{
			return dimension;
		}
		
		public virtual int Z(VAR node)
		{
			return dimension;
		}
		
		
		public virtual bool F(VAR node)
		{
			return G(node);
		}
		
		/// <summary> {@link A.QEA#J}.</summary>
		/// <returns> result modelwidth
		/// </returns>
		public virtual double J()
		{
			// Twice the largest side count over all nodes, for example 8 when some side reaches 4.
			return 2 * maxSideCount;
		}
		
		/// <summary> {@link A.QEA#T}.</summary>
		/// <returns> result modelheight
		/// </returns>
		public virtual int T()
		{
			return 2;
		}
		
		/// <summary> {@link A.QEA#O}.
		/// </summary>
		/// <returns> true
		/// </returns>
		public virtual bool O()
		{
			return true;
		}
		
		/// <summary> {@link A.QEA#Q}.
		/// </summary>
		/// <returns> the largest side count of all nodes
		/// </returns>
		public virtual int Q(VAR node)
		{
			// The same global maximum is returned for every node, not the count of the given node.
			return maxSideCount;
		}
		
		/// <summary> {@link A.QEA#P}.
		/// </summary>
		/// <returns> the largest side count of all nodes
		/// </returns>
		public virtual int P(VAR node)
		{
			return maxSideCount;
		}
		
		/// <summary> Implements {@link A.QEA#K}; there is nothing to free.
		/// </summary>
		public virtual void  K()
		{
		}
	}
}
