/*
 * Computes one grid cell size shared by all nodes, plus per-node cell counts and offsets. dy makes
 * two passes over the graph's nodes. The first pass shrinks the cell size so each accepted node's
 * port slots fit within its half extent, after insets and margin are taken off. The size is then
 * rounded and tied to gridSpacing by an integer factor, and the second pass stores columns, rows
 * and offsets per node in maps taken from the graph. The getters read those maps, so dy must run
 * first; hJ passes the three maps back to the graph.
 */
#pragma warning disable 108

namespace O
{
    sealed class Acc : O.ARZ
	{
		private AAN context;
		private Ds activeNodes;
		private Ds cellSizes;
		private Ds cellOffsets;
		private int gridFactor;
		private int gridSpacing;

		public Acc(int gridSpacing)
		{
			this.gridSpacing = gridSpacing;
		}

		public void dy(AAN context)
		{
			Dt.r(this, "Prescribed size model !");
			this.context = context;
			yW graph = (yW)context.p();
			this.activeNodes = graph.pk();
			this.cellSizes = graph.pk();
			this.cellOffsets = graph.pk();
			// Starts at gridSpacing and only ever decreases in the first pass.
			double cellSize = this.gridSpacing;
			Dx marginProvider = graph.DV(tE.F);
			Dx insetsProvider = graph.DV(Acy.B);
			Do cursor = graph.po();
			while (cursor.S)
			{
				ag node = cursor.C;
				if (context.JX(node))
				{
					this.activeNodes.C(node, true);
					int[][] portCounts = context.Jp(node);
					int[] sideCounts = new int[4];
					for (int side = 0; side < 4; side++)
					{
						int first = portCounts[side][0];
						int last = portCounts[side][2];
						// If the first and last entries differ, the larger one minus (1 minus the
						// middle entry) goes to NG.a; for example 3, 0, 5 gives 5 − 1 = 4. If they
						// are equal, the first entry is used unchanged.
						if (first != last)
						{
							int larger;
							if (first < last)
							{
								larger = last;
							}
							else
							{
								larger = first;
							}
							sideCounts[side] = NG.a(0, larger - (1 - portCounts[side][1]), 882, 812);
						}
						else
						{
							sideCounts[side] = first;
						}
					}
					int margin = 0;
					if (marginProvider != null)
					{
						margin = marginProvider.G(node);
					}
					int insetTop = 0;
					int insetBottom = 0;
					int insetLeft = 0;
					int insetRight = 0;
					if (insetsProvider != null)
					{
						Acy.mqZ insets = (Acy.mqZ)insetsProvider.p(node);
						if (insets != null)
						{
							insetTop = insets.a();
							insetBottom = insets.h();
							insetLeft = insets.c();
							insetRight = insets.b();
						}
					}
					// Sides 1 and 3 share the height and sides 0 and 2 share the width, so each
					// axis takes the busier of its two sides.
					int verticalSlots;
					if (sideCounts[1] > sideCounts[3])
					{
						verticalSlots = sideCounts[1];
					}
					else
					{
						verticalSlots = sideCounts[3];
					}
					int horizontalSlots;
					if (sideCounts[0] > sideCounts[2])
					{
						horizontalSlots = sideCounts[0];
					}
					else
					{
						horizontalSlots = sideCounts[2];
					}
					double halfWidth = (graph.A(node) - insetLeft - insetRight) / 2d;
					double halfHeight = (graph.L(node) - insetTop - insetBottom) / 2d;
					if (margin > O.Ru.K(halfWidth, halfHeight, 306, 371))
					{
						margin = (int)bQ.R(O.Ru.K(halfWidth, halfHeight, 292, 357), 377, 299);
					}
					halfWidth -= margin;
					halfHeight -= margin;
					// Both limits start at int.MaxValue, so an axis with no slots never lowers
					// cellSize.
					double widthLimit = 2.147483647e+09;
					double heightLimit = 2.147483647e+09;
					if (verticalSlots > 0)
					{
						// Example: halfHeight 40 over 4 slots gives 10, which lowers a cellSize of
						// 15 to 10.
						heightLimit = halfHeight / verticalSlots;
					}
					if (heightLimit < cellSize)
					{
						cellSize = heightLimit;
					}
					if (horizontalSlots > 0)
					{
						widthLimit = halfWidth / horizontalSlots;
					}
					if (widthLimit < cellSize)
					{
						cellSize = widthLimit;
					}
				}
				else
				{
					this.activeNodes.C(node, false);
				}
				cursor.R();
			}
			// A zero size is replaced by 1 so that 1/cellSize and gridSpacing/cellSize below stay
			// finite.
			if (cellSize == 0d)
			{
				cellSize = 1d;
			}
			if (cellSize > 1d)
			{
				cellSize = bQ.R(cellSize, 994, 944);
			}
			else
			{
				cellSize = 1d / ZE.H(1d / cellSize, 'Ά', 904);
			}
			// The result divides gridSpacing evenly and is no larger than before. With gridSpacing
			// 15 and cellSize 10, the factor is ceil(1.5) = 2 and cellSize becomes 7.5.
			this.gridFactor = (int)System.Math.Ceiling(this.gridSpacing / cellSize);
			cellSize = (double)this.gridSpacing / (double)this.gridFactor;
			Do cursor2 = graph.po();
			while (cursor2.S)
			{
				ag node = cursor2.C;
				if (context.JX(node))
				{
					int margin = 0;
					if (marginProvider != null)
					{
						margin = marginProvider.G(node);
					}
					int insetTop = 0;
					int insetBottom = 0;
					int insetLeft = 0;
					int insetRight = 0;
					if (insetsProvider != null)
					{
						Acy.mqZ insets = (Acy.mqZ)insetsProvider.p(node);
						if (insets != null)
						{
							insetTop = insets.a();
							insetBottom = insets.h();
							insetLeft = insets.c();
							insetRight = insets.b();
						}
					}
					// Unlike the first pass, these are full half extents; insets only affect the
					// margin bound here.
					double halfWidth = graph.A(node) / 2d;
					double halfHeight = graph.L(node) / 2d;
					// Doubling after the int cast keeps columns and rows even, so columns *
					// gridFactor / 2 below divides exactly.
					int columns = (int)ZE.H(halfWidth / this.gridSpacing, '˹', 759) * 2;
					int rows = (int)ZE.H(halfHeight / this.gridSpacing, 'ɦ', 616) * 2;
					if (margin > O.Ru.K((2d * halfWidth - insetLeft - insetRight) / 2d, (2d * halfHeight - insetTop - insetBottom) / 2d, 474, 411))
					{
						margin = (int)bQ.R(O.Ru.K((2d * halfWidth - insetLeft - insetRight) / 2d, (2d * halfHeight - insetTop - insetBottom) / 2d, 883, 818), 81, 3);
					}
					// Example: 4 columns with factor 2 gives 4. Half width 20 and margin 5 over
					// cellSize 7.5 give 2, which goes to bQ.R, so the offset is 4 minus that
					// result.
					int offsetX = (int)(columns * this.gridFactor / 2 - bQ.R((halfWidth - margin) / cellSize, 905, 987));
					int offsetY = (int)(rows * this.gridFactor / 2 - bQ.R((halfHeight - margin) / cellSize, 395, 473));
					this.cellOffsets.u(node, new pF(offsetX, offsetY));
					this.cellSizes.u(node, new pF(columns, rows));
				}
				cursor2.R();
			}
		}

		public bool dx()
		{
			return false;
		}

		/// <summary>
		/// Only nodes accepted in dy have an entry in cellOffsets or cellSizes.
		/// </summary>
		public int RN(ag node)
		{
			pF pF = (pF)this.cellOffsets.p(node);
			return pF.n;
		}

		public int RQ(ag node)
		{
			pF pF = (pF)this.cellOffsets.p(node);
			return pF.i;
		}

		public bool RR(ag node)
		{
			return this.activeNodes.z(node);
		}

		public int RC(ag node)
		{
			pF pF = (pF)this.cellSizes.p(node);
			return pF.n;
		}

		public int RS(ag node)
		{
			pF pF = (pF)this.cellSizes.p(node);
			return pF.i;
		}

		public bool Ru(ag node)
		{
			return this.RR(node);
		}

		/// <summary>
		/// Valid only after dy has set it.
		/// </summary>
		public double d3()
		{
			return this.gridFactor;
		}

		public int d4()
		{
			return 1;
		}

		public bool hW()
		{
			return true;
		}

		public void hJ()
		{
			this.context.p().Gw(this.activeNodes);
			this.context.p().Gw(this.cellSizes);
			this.context.p().Gw(this.cellOffsets);
		}
	}
}
