/*
 * Node model that gives each node the layout data covers a square size of 1.5 times nodeSize and
 * two cells each way. It also reports values derived from the largest port count in the graph. a8
 * must run first, because it fills layoutData and maxPortCount, which the queries read.
 */
using System;
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// A node model that gives all nodes the same size, derived from the
	/// largest number of ports on any side of a node.
	/// </summary>
	internal sealed class oBR : oBM
	{
		private ofk layoutData;
		private int cellCount;
		private int nodeSize;
		private int maxPortCount;

		/// <summary>
		/// Creates a new instance of the model.
		/// </summary>
		/// <param name="nodeSize">The size of nodes.</param>
		public oBR(int nodeSize) 
		{
			this.nodeSize = nodeSize;
		}

		[SpecialName]
		public bool a9() 
		{
			return false;
		}

		[SpecialName]
		public void a8(ofk a) 
		{
			Yl.n(this, "Kandinsky Node Model !");
			this.layoutData = a;
			// Starts at 1 on each a8 call. The first and third counts of all four sides of each
			// covered node are then folded in, the last one with Math.Max.
			this.maxPortCount = 1;
			kJ graph = (kJ) a.p();
			Yg nodes = a.p().wo();
			while (nodes.D)
			{
				YM node = nodes.x;
				if (!a.QG(node))
				{
					nodes.h();
					continue;
				}

				// Example: nodeSize 20 gives 30 by 30. Nodes not covered by the layout data keep
				// their size.
				graph.U(nodes.x, this.nodeSize * 1.5, this.nodeSize * 1.5);
				int[][] portCounts = a.QE(node);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[0][0], 597, 583);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[1][0], 811, 825);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[2][0], 376, 362);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[3][0], 829, 815);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[0][2], 879, 893);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[1][2], 312, 298);
				this.maxPortCount = Cw.aaj.t(this.maxPortCount, portCounts[2][2], 889, 875);
				this.maxPortCount = System.Math.Max(this.maxPortCount, portCounts[3][2]);
				nodes.h();
			}

			// DI and Dh report two cells for every node, whatever its port counts.
			this.cellCount = 2;
		}

		public bool DK(YM a) 
		{
			return this.layoutData.QG(a);
		}

		public int DI(YM a) 
		{
			return this.cellCount;
		}

		public int Dh(YM a) 
		{
			return this.cellCount;
		}

		public bool Dy(YM a) 
		{
			return DK(a);
		}

		[SpecialName]
		public double bg() 
		{
			// Twice the largest port count, e.g. 6 when maxPortCount is 3.
			return 2 * this.maxPortCount;
		}

		[SpecialName]
		public int bh() 
		{
			return 2;
		}

		public bool tD() 
		{
			return true;
		}

		public int DN(YM a) 
		{
			return this.maxPortCount;
		}

		public int DG(YM a) 
		{
			return this.maxPortCount;
		}

		public void tK() 
		{
		}
	}
}
