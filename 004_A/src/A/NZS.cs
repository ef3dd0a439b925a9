/*
 * Keeps a jagged array of cells, rows by columns, each aqh wide and K high, and extends it
 * whenever a lookup falls outside it. L(x,y) turns a point into column and row indices relative to
 * the origin aqd, aqe, and S(column,row) prepends or appends whole columns and rows until that
 * index exists. Every new cell is made by F. After each prepend the origin is re-read from the
 * first cell, so indices stay relative to the current top-left cell. Subclasses supply V and I,
 * which S(graph) calls for each node with its bounds.
 */
using System;

namespace A
{
	/// <summary> A grid of cells that grows in every direction when a point outside of it is requested.
	/// </summary>
	internal abstract class NZS
	{
		public abstract void V(KSE node, FQE bounds);
		public abstract void I(KSE node, FQE bounds);
		protected double aqd = 0;
		protected double aqe = 0;
		protected EZS[][] aqf = new EZS [ 0 ][];
		private int cellCount = 0;
		protected double aqh;
		protected double K;

		protected NZS(double cellWidth, double cellHeight)
		{
			aqh = cellWidth;
			K = cellHeight;
		}

		public virtual void R()
		{
			aqd = 0;
			aqe = 0;
			aqf = new EZS [ 0 ][];
			cellCount = 0;
		}

		public virtual EZS L(double x, double y)
		{
			if (aqf.Length == 0)
			{
				// The first point creates a one-by-one grid, and the origin is then read from that
				// cell, so it depends on how F places a cell around the point.
				aqf = new EZS [ 1 ][]; aqf[0] = new EZS [ 1 ];
				aqf[0][0] = F(x, y);
				UpdateCellCount();
				UpdateOrigin();
				return aqf[0][0];
			}
			int column = this.P(x);
			int row = this.S(y);
			return this.S(column, row);
		}

		private void AppendRows(int row)
		{
			int columnCount = aqf[0].Length;
			int rowCount = row + 1;
			var grid = (EZS[][]) MAC.S(typeof(EZS), rowCount, columnCount);
			Array.Copy(aqf, 0, grid, 0, aqf.Length);
			for (int r = aqf.Length; r < grid.Length; r++)
			{
				double centerY = r * K + aqe + K / 2;
				var cells = grid[r];
				for (int col = 0; col < columnCount; col++)
				{
					// The x values come from the top row, so new rows line up with the existing
					// columns. This only works because S extends the columns before the rows.
					double centerX = aqf[0][col].J();
					cells[col] = this.F(centerX, centerY);
				}
			}
			aqf = grid;
			UpdateCellCount();
		}

		private void PrependRows(int row)
		{
			int oldRowCount = aqf.Length;
			int rowCount = oldRowCount - row;
			int columnCount = aqf[0].Length;
			var grid = (EZS[][]) MAC.S(typeof(EZS), rowCount, columnCount);
			// Old rows are shifted down by -row. For example, row -2 with 3 old rows gives 5 rows:
			// the old ones move to 2..4, and r = -1 and r = -2 fill indices 1 and 0.
			Array.Copy(aqf, 0, grid, rowCount - oldRowCount, aqf.Length);
			for (int r = -1; r >= row; r--)
			{
				var cells = grid[r - row];
				double centerY = r * K + aqe + K / 2;
				for (int col = 0; col < columnCount; col++)
				{
					double centerX = aqf[0][col].J();
					cells[col] = this.F(centerX, centerY);
				}
			}
			aqf = grid;
			UpdateOrigin();
			UpdateCellCount();
		}

		private void AppendColumns(int column)
		{
			int rowCount = aqf.Length;
			int columnCount = column + 1;
			var grid = (EZS[][]) MAC.S(typeof(EZS), rowCount, columnCount);
			for (int r = 0; r < rowCount; r++)
			{
				var oldCells = aqf[r];
				var cells = grid[r];
				Array.Copy(oldCells, 0, cells, 0, oldCells.Length);
				double centerY = oldCells[0].D();
				for (int col = oldCells.Length; col < cells.Length; col++)
				{
					double centerX = col * aqh + aqd + aqh / 2;
					cells[col] = this.F(centerX, centerY);
				}
			}
			aqf = grid;
			UpdateCellCount();
		}

		private void PrependColumns(int column)
		{
			int oldColumnCount = aqf[0].Length;
			int rowCount = aqf.Length;
			int columnCount = oldColumnCount - column;
			var grid = (EZS[][]) MAC.S(typeof(EZS), rowCount, columnCount);
			for (int r = 0; r < rowCount; r++)
			{
				var oldCells = aqf[r];
				var cells = grid[r];
				Array.Copy(oldCells, 0, cells, columnCount - oldColumnCount, oldCells.Length);
				double centerY = oldCells[0].D();
				for (int col = -1; col >= column; col--)
				{
					double centerX = col * aqh + aqd + aqh / 2;
					cells[col - column] = this.F(centerX, centerY);
				}
			}
			aqf = grid;
			UpdateOrigin();
			UpdateCellCount();
		}

		private void UpdateCellCount()
		{
			if (aqf.Length == 0)
			{
				cellCount = 0;
				return;
			}
			cellCount = aqf.Length * aqf[0].Length;
		}

		internal virtual int P(double value, double size)
		{
			double a = value / size;
			// Negative quotients are floored, so points left of or above the origin get negative
			// indices. For example, -0.5 gives -1, which makes S prepend.
			return a >= 0 ? MAC.S(a) : MAC.S(Math.Floor(a));
		}

		private void UpdateOrigin()
		{
			// Prepends call this before UpdateCellCount, so it uses the count left from earlier
			// growth, which is nonzero once the grid exists.
			if (cellCount == 0)
			{
				return;
			}
			aqd = aqf[0][0].Q();
			aqe = aqf[0][0].M();
		}

		protected virtual EZS F(double x, double y)
		{
			return new EZS(x, y, aqh, K);
		}

		public virtual int T()
		{
			return cellCount;
		}

		/// <summary>
		/// Returns the current array itself. Growth replaces aqf, so a reference held by a caller
		/// does not see cells added later.
		/// </summary>
		public virtual EZS[][] L()
		{
			return aqf;
		}

		public virtual void S(FZE graph)
		{
			REE a = graph.IS();
			while (a.O)
			{
				KSE node = a.RE;
				V(node, graph.JC(node));
				a.G();
			}
		}

		protected virtual EZS S(int column, int row)
		{
			// After a prepend the requested index becomes 0, which is the first new column or row.
			if (column < 0)
			{
				PrependColumns(column);
				column = 0;
			}
			else
			{
				if (column >= aqf[0].Length)
				{
					AppendColumns(column);
				}
			}
			if (row < 0)
			{
				PrependRows(row);
				row = 0;
			}
			else
			{
				if (row >= aqf.Length)
				{
					AppendRows(row);
				}
			}
			return aqf[row][column];
		}

		protected virtual int P(double x)
		{
			return P(x - aqd, aqh);
		}

		protected virtual int S(double y)
		{
			return P(y - aqe, K);
		}

		/// <summary>
		/// Collects occupied cells (O() nonzero), other than the given cell, whose centres lie more
		/// than one cell width or height away. This leaves out the eight surrounding cells.
		/// </summary>
		public virtual DBE S(EZS cell)
		{
			DBE a = (DBE) new IES(System.Math.Max(1, cellCount - 4));
			for (int r = 0; r < aqf.Length; r++)
			{
				EZS[] cells = aqf[r];
				for (int col = 0; col < cells.Length; col++)
				{
					EZS candidate = cells[col];
					if (candidate.O() == 0)
						continue;
					if ((object) candidate != (object) cell
						&& (!(System.Math.Abs(candidate.J() - cell.J()) <= aqh) || !(System.Math.Abs(candidate.D() - cell.D()) <= K)))
					{
						a.M(candidate);
					}
				}
			}
			return a;
		}

		public virtual DBE P(EZS cell)
		{
			// Unlike L, this never grows the grid. AddCell drops neighbour indices that fall
			// outside it, so border cells yield fewer than eight.
			int a = P(cell.J());
			int b = this.S(cell.D());
			DBE c = new IES(8);
			AddCell(c, a - 1, b - 1);
			AddCell(c, a, b - 1);
			AddCell(c, a + 1, b - 1);
			AddCell(c, a - 1, b);
			AddCell(c, a + 1, b);
			AddCell(c, a - 1, b + 1);
			AddCell(c, a, b + 1);
			AddCell(c, a + 1, b + 1);
			return c;
		}

		private void AddCell(DBE cells, int column, int row)
		{
			if (column < 0 || column >= aqf[0].Length)
			{
				return;
			}
			if (row < 0 || row >= aqf.Length)
			{
				return;
			}
			cells.M(aqf[row][column]);
		}
	}
}
