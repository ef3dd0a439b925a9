/*
 * Derives grid cell counts and offsets for nodes from their current sizes and port counts. It also
 * uses an inset found under ovh.t and the margins oBQ publishes under its key. a8 runs two passes.
 * The first finds the smallest cell size obtained by dividing each covered node's half width and
 * half height by its port counts, and turns it into a whole number of subdivisions of gridSize.
 * The second converts each node's size into an even number of grid cells plus offsets in
 * subdivision units. The queries read the three maps a8 fills, so they are valid only between a8
 * and tK.
 */
using System;
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// Node model that derives the grid sizes of nodes from their given sizes.
	/// </summary>
	internal sealed class oBx : oBM
	{
		private ofk layoutData;
		private YB includedNodes;
		private YB cellSizes;
		private YB cellOffsets;
		private int subdivisions;
		private int gridSize;

		/// <summary>
		/// Creates a new instance of the model.
		/// </summary>
		/// <param name="desiredPlacementGridSizeSource">The size of grid cells.</param>
		public oBx(int desiredPlacementGridSizeSource) 
		{
			this.gridSize = desiredPlacementGridSizeSource;
		}

		/// <summary>
		/// Assigns grid sizes and offsets to the nodes that the layout data covers.
		/// </summary>
		[SpecialName]
		public void a8(ofk a) 
		{
			Yl.n(this, "Prescribed size model !");
			this.layoutData = a;
			kJ graph = (kJ) a.p();
			this.includedNodes = graph.wx();
			this.cellSizes = graph.wx();
			this.cellOffsets = graph.wx();
			// Running minimum over all covered nodes, starting at gridSize so it never exceeds it.
			double cellSize = this.gridSize;
			Yk insetProvider = graph.py(ovh.t);
			Yk marginProvider = graph.py(oBQ.j);
			Yg nodes = graph.wo();
			while (nodes.D)
			{
				YM node = nodes.x;
				if (!a.QG(node))
				{
					// Every node gets an entry, true or false, so DK can answer for any node.
					this.includedNodes.X(node, false);
					nodes.h();
					continue;
				}

				this.includedNodes.X(node, true);
				int[][] portCounts = a.QE(node);
				int[] sideCounts = new int[4];
				for (int side = 0; side < 4; ++side)
				{
					int firstCount = portCounts[side][0];
					int secondCount = portCounts[side][2];
					// When the two counts of a side differ, the larger one minus (1 − middle
					// count) is combined with 0 by a helper. When they are equal, that count is
					// used directly.
					if (firstCount != secondCount)
					{
						int larger = firstCount < secondCount ? secondCount : firstCount;
						sideCounts[side] = Cw.aaj.t(0, larger - (1 - portCounts[side][1]), 742, 756);
					}
					else
					{
						sideCounts[side] = firstCount;
					}
				}

				int inset = 0;
				if (insetProvider != null)
				{
					inset = insetProvider.A(node);
				}

				int topMargin = 0;
				int bottomMargin = 0;
				int leftMargin = 0;
				int rightMargin = 0;
				if (marginProvider != null)
				{
					oBQ.apj margins = (oBQ.apj) marginProvider.s(node);
					if (margins != null)
					{
						topMargin = margins.a();
						bottomMargin = margins.h();
						leftMargin = margins.c();
						rightMargin = margins.b();
					}
				}

				int verticalCount = System.Math.Max(sideCounts[1], sideCounts[3]);
				int horizontalCount = System.Math.Max(sideCounts[0], sideCounts[2]);
				// These half extents exclude the oBQ margins, which had been added to the node's
				// size.
				double halfWidth = (graph.Un(node) - leftMargin - rightMargin) / 2.0;
				double halfHeight = (graph.UU(node) - topMargin - bottomMargin) / 2.0;
				// An inset larger than a helper value of the two half extents is replaced by a
				// rounded helper value of them.
				if (inset > dC.X(halfWidth, halfHeight, 272, 283))
				{
					inset = YR.th(olx.D(dC.X(halfWidth, halfHeight, 181, 190), 184, 'É'));
				}

				halfWidth -= inset;
				halfHeight -= inset;
				// Stands for no limit when the matching count is 0, so that side never lowers
				// cellSize.
				double widthCellSize = 2147483647.0;
				double heightCellSize = 2147483647.0;
				if (verticalCount > 0)
				{
					// Example: a half height of 30 after the inset, with 3 ports on the busier
					// vertical side, gives 10.
					heightCellSize = halfHeight / verticalCount;
				}

				if (heightCellSize < cellSize)
				{
					cellSize = heightCellSize;
				}

				if (horizontalCount > 0)
				{
					widthCellSize = halfWidth / horizontalCount;
				}

				if (widthCellSize < cellSize)
				{
					cellSize = widthCellSize;
				}

				nodes.h();
			}

			// Zero is replaced by 1 so the divisions below stay finite.
			if (cellSize == 0)
			{
				cellSize = 1;
			}

			if (cellSize > 1)
			{
				cellSize = olx.D(cellSize, 157, 'ì');
			}
			else
			{
				// Values up to 1 are processed through their reciprocal and inverted back.
				cellSize = 1 / ong.F(1 / cellSize, 106, 63);
			}

			// Takes the smallest subdivision count whose cells are no bigger than cellSize, then
			// recomputes cellSize so the cells split gridSize exactly. For example, gridSize 10
			// and cellSize 3 give 4 subdivisions of 2.5.
			this.subdivisions = YR.th(System.Math.Ceiling(this.gridSize / cellSize));
			cellSize = System.Convert.ToDouble(this.gridSize) / this.subdivisions;
			Yg allNodes = graph.wo();
			while (allNodes.D)
			{
				YM node = allNodes.x;
				if (!a.QG(node))
				{
					allNodes.h();
					continue;
				}

				int inset = 0;
				if (insetProvider != null)
				{
					inset = insetProvider.A(node);
				}

				int topMargin = 0;
				int bottomMargin = 0;
				int leftMargin = 0;
				int rightMargin = 0;
				if (marginProvider != null)
				{
					oBQ.apj margins = (oBQ.apj) marginProvider.s(node);
					if (margins != null)
					{
						topMargin = margins.a();
						bottomMargin = margins.h();
						leftMargin = margins.c();
						rightMargin = margins.b();
					}
				}

				// Unlike in the first pass, these half extents include the margins.
				double halfWidth = graph.Un(node) / 2.0;
				double halfHeight = graph.UU(node) / 2.0;
				// Doubling makes the cell counts even, so widthCells·subdivisions/2 below is exact
				// in integer arithmetic.
				int widthCells = YR.th(ong.F(halfWidth / this.gridSize, 766, 683)) * 2;
				int heightCells = YR.th(ong.F(halfHeight / this.gridSize, 556, 633)) * 2;
				if (inset > dC.X((2.0 * halfWidth - leftMargin - rightMargin) / 2.0, (2.0 * halfHeight - topMargin - bottomMargin) / 2.0, 678, 685))
				{
					inset = YR.th(olx.D(dC.X((2.0 * halfWidth - leftMargin - rightMargin) / 2.0, (2.0 * halfHeight - topMargin - bottomMargin) / 2.0, 64, 75), 81, ' '));
				}

				// The offset is half the node's span in subdivisions, minus the inset-reduced half
				// width measured in subdivision cells.
				int offsetX = YR.th(widthCells * this.subdivisions / 2 - olx.D((halfWidth - inset) / cellSize, 166, '×'));
				int offsetY = YR.th(heightCells * this.subdivisions / 2 - olx.D((halfHeight - inset) / cellSize, 932, 'ϕ'));
				this.cellOffsets.s(node, new oBn(offsetX, offsetY));
				this.cellSizes.s(node, new oBn(widthCells, heightCells));
				allNodes.h();
			}
		}

		[SpecialName]
		public bool a9() 
		{
			return false;
		}

		public int DN(YM a) 
		{
			// Only nodes with DK true have entries in cellOffsets and cellSizes.
			oBn offset = (oBn) this.cellOffsets.s(a);
			return offset.W;
		}

		public int DG(YM a) 
		{
			oBn offset = (oBn) this.cellOffsets.s(a);
			return offset.t;
		}

		public bool DK(YM a) 
		{
			// Read from the boolean map that a8 filled for every node.
			return this.includedNodes.X(a);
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
			// The number of subdivisions per grid cell chosen in a8.
			return this.subdivisions;
		}

		[SpecialName]
		public int bh() 
		{
			return 1;
		}

		public bool tD() 
		{
			return true;
		}

		public void tK() 
		{
			// Disposes the three maps, after which the per-node queries must not be called.
			layoutData.p().cR(this.includedNodes);
			layoutData.p().cR(this.cellSizes);
			layoutData.p().cR(this.cellOffsets);
		}

	}
}
