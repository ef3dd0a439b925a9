using System;
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// A node model that gives nodes with many ports on a side a size of several grid cells.
	/// </summary>
	internal sealed class oBi : oBM
	{
		private ofk layoutData;
		private YB cellSizes;
		private int gridSpacing;

		/// <summary>
		/// Creates a new instance of the model.
		/// </summary>
		/// <param name="separation">The grid spacing used to compute the node sizes.</param>
		public oBi(int separation) 
		{
			this.gridSpacing = separation;
		}

		/// <summary>
		/// Assigns a size in grid cells to every node that the layout data covers.
		/// </summary>
		[SpecialName]
		public void a8(ofk a) 
		{
			// Nodes that the layout data does not cover keep no size entry, so the size getters
			// must only be asked for covered nodes.
			Yl.n(this, "Big Node Model !");
			this.layoutData = a;
			kJ graph = (kJ) a.p();
			this.cellSizes = a.p().wx();
			Yg nodes = a.p().wo();			
			while (nodes.D)
			{
				YM node = nodes.x;
				if (!a.QG(node))
				{
					nodes.h();
					continue;
				}

				int[] sideCounts = a.QZ(node);
				oBn size;
				// A node with at most one port on every side stays a single cell; otherwise three
				// ports on the widest side give two extra cells.
				if (sideCounts[0] > 1 || sideCounts[1] > 1 || sideCounts[2] > 1 || sideCounts[3] > 1)
				{
					int height = System.Math.Max(sideCounts[1], sideCounts[3]);
					int width = System.Math.Max(sideCounts[0], sideCounts[2]);
					if (height > 0)
					{
						height--;
					}

					if (width > 0)
					{
						width--;
					}

					size = new oBn(width, height);
				}
				else
				{
					size = new oBn(0, 0);
				}

				this.cellSizes.s(node, size);
				// The node is resized to its cells plus half a spacing, so with spacing 10 and
				// size (2, 1) it becomes 25 by 15.
				graph.U(node, size.W * this.gridSpacing + this.gridSpacing / 2, size.t * this.gridSpacing + this.gridSpacing / 2);
				nodes.h();
			}
		}

		[SpecialName]
		public bool a9() 
		{
			return false;
		}

		public bool DK(YM a) 
		{
			return layoutData.QG(a);
		}

		public int DI(YM a) 
		{
			oBn size = (oBn) this.cellSizes.s(a);
			return size.W;
		}

		public int Dh(YM a) 
		{
			oBn size = (oBn) this.cellSizes.s(a);
			return size.t;
		}

		public bool Dy(YM a) 
		{
			return DK(a);
		}

		[SpecialName]
		public double bg() 
		{
			return 1.0;
		}

		[SpecialName]
		public int bh() 
		{
			return 1;
		}

		public bool tD() 
		{
			return false;
		}

		public int DN(YM a) 
		{
			return 0;
		}

		public int DG(YM a) 
		{
			return 0;
		}

		public void tK() 
		{
			// Frees the size map created in a8, after which the size getters can no longer be
			// used.
			layoutData.p().cR(cellSizes);
		}
	}
}
