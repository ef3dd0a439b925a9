/*
 * a8 passes 1.5 times the element size in both dimensions to e for each active node, and records
 * the largest port count, which is at least 1. After that, every node reports a size of 2 by 2
 * units, an offset equal to that maximum on both axes, and a resolution of twice it.
 */
namespace k
{
	/// <summary> Size model for nodes (Kandinsky model).
	/// Every node gets a fixed size derived from the given element size.
	/// </summary>
	internal sealed class caQ:car
	{
		private cit graph;
		
		private int unitCount;
		private int elementSize;
		private int maxPortCount;
		
		public caQ(int elem_size)
		{
			this.elementSize = elem_size;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return false;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a8(cit gL)
		{
			HO.a(this, "Kandinsky Node Model !");
			this.graph = gL;
			// Starting at 1 keeps the resolution at 2 or more even when no node has ports.
			this.maxPortCount = 1;
			Xa pn = (Xa) gL.p();
			HN YD = gL.p().Hg();
			while (YD.j)
			{
				Hg fE = YD.W;
				if (gL.bG(fE))
				{
					// Example: an element size of 10 passes 15 and 15.
					pn.e(YD.W, elementSize * 1.5, elementSize * 1.5);
					int[][] con_sizes = gL.bT(fE);
					// Only entries 0 and 2 of each of the four sides are taken into account.
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[0][0], 562, 600);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[1][0], 257, 363);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[2][0], 821, 863);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[3][0], 722, 696);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[0][2], 604, 566);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[1][2], 898, 1000);
					this.maxPortCount = cyQ.D(this.maxPortCount, con_sizes[2][2], 173, 199);
					this.maxPortCount = System.Math.Max(this.maxPortCount, con_sizes[3][2]);
				}
				YD.G();
			}
			// This value is fixed after the scan, and TI and TV return it for every node.
			this.unitCount = 2;
		}
		
		public bool TX(Hg node)
		{
			return graph.bG(node);
		}
		
		public int TI(Hg node)
		{
			return unitCount;
		}
		
		public int TV(Hg node)
		{
			return unitCount;
		}
		
		public bool Tc(Hg node)
		{
			return TX(node);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			// Example: a largest port count of 3 gives a resolution of 6.
			return 2 * maxPortCount;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 2;
		}
		
		public bool cK()
		{
			return true;
		}
		
		public int Tr(Hg node)
		{
			return maxPortCount;
		}
		
		public int TG(Hg node)
		{
			return maxPortCount;
		}
		
		public void co()
		{
		}
	}
}
