using System;

namespace y.layout.organic.circular
{
	/// <summary>
	/// Base class for all kinds of separation algorithms.
	/// </summary>
	internal abstract class SeparationAlgorithm
	{
		/// <summary>
		/// left bound of cell grid raster
		/// </summary>
		protected double left = 0.0;
		/// <summary>
		/// top bound of cell grid raster
		/// </summary>
		protected double top = 0.0;
		/// <summary>
		/// Grid, representing all cells
		/// </summary>
		protected RasteredCell[][] cells;
		/// <summary>
		/// number of cells in the grid
		/// </summary>
		private int capacity = 0;
		/// <summary>
		/// cell width
		/// </summary>
		protected double cellWidth;
		/// <summary>
		/// cell height
		/// </summary>
		protected double cellHeight;

		//-----------------------------------------------------------------------------
		/// <summary>
		/// Map the given node to its corresponding cell in the cell grid, adapting
		/// the grid if necessary.
		/// </summary>
		public abstract void placed(Node n, ILayout layout);
		/// <summary>
		/// Unmap the given node.
		/// </summary>
		public abstract void uplaced(Node n, ILayout layout);
		//-----------------------------------------------------------------------------
		/// <summary>
		/// non public constructor
		/// </summary>
		protected SeparationAlgorithm(double cellWidth, double cellHeight)
		{
			// The grid starts empty; drop() builds the first cell on demand, so cells[0] exists
			// only once Length is above zero.
			this.cells = new y.layout.organic.circular.RasteredCell[0][];
			this.cellHeight = cellHeight;
			this.cellWidth = cellWidth;
		}
		/// <summary>
		/// Clear all occupied cells in the grid and prepare
		/// the separation algorithm for the next separation phase.
		/// </summary>
		public virtual void clear()
		{
			// Reset the origin as well as the grid, otherwise the next first drop would index
			// against stale bounds.
			left = 0.0;
			top = 0.0;
			cells = new y.layout.organic.circular.RasteredCell[0][];
			capacity = cells.Length;
		}
		/// <summary>
		/// Decides wich cell contains the given coordinate values.
		/// </summary>
		public virtual RasteredCell drop(double x, double y)
		{
			int i, j;
			//beim ersten mal Grid aufbauen
			if (cells.Length == 0)
			{
				// The first cell is centred on the first dropped point, so it fixes the grid
				// origin: for x=10 and width 4 the left bound becomes that cell's Left().
				cells = new RasteredCell[1][];
				cells[0] = new RasteredCell[1];
				cells[0][0] = create(x, y);
				// Capacity must be set before updateBounds(), which returns early while capacity
				// is zero.
				updateCapacity();
				updateBounds();
				return cells[0][0];
			}
			//schon mindestens ein Node plaziert
			else
			{
				//Ermittle Spalte und Zeile des Nodes
				i = getColumn(x);
				// Indices may be negative or beyond the grid; get() extends the grid to cover
				// them.
				j = getRow(y);
				return get(i, j);
			}

		}
		/// <summary>
		/// Increase vertical size of the grid
		/// </summary>
		private void extendDown(int i)
		{
			int w = cells[0].Length;
			// Row index i must exist afterwards, so the new height is i + 1.
			int j = i + 1;
			RasteredCell[][] ncells = (RasteredCell[][])
				Conversions.createArray(typeof(RasteredCell), j, w);
			Array.Copy(cells, 0, ncells, 0, cells.Length);
			double y;
			RasteredCell[] row;
			for (int ii = cells.Length; ii < ncells.Length; ii++)
			{
				// New rows continue below the current top; top is unchanged because rows are only
				// appended.
				y = ii * cellHeight + top + cellHeight / 2;
				row = ncells[ii];
				for (int jj = 0; jj < w; jj++)
				{
					// Each new cell reuses the x centre of the column in row 0, so columns stay
					// aligned.
					double x = cells[0][jj].X();
					row[jj] = create(x, y);
				}
			}
			cells = ncells;
			updateCapacity();
		}
		/// <summary>
		/// Increase vertical size of the grid upwards.
		/// </summary>
		private void extendUp(int i)
		{
			int h = cells.Length;
			// i is negative, so oh = h - i is the new height; with h=3 and i=-2 the old rows move
			// down by oh - h = 2.
			int oh = h - i;
			int w = cells[0].Length;
			RasteredCell[][] ncells = (RasteredCell[][])
				Conversions.createArray(typeof(RasteredCell), oh, w);
			Array.Copy(cells, 0, ncells, oh - h, cells.Length);
			double y;
			RasteredCell[] row;
			//neue Matrix mit Zeigern auf zu erzeugende Zellen befüllen
			for (int ii = -1; ii >= i; ii--)
			{
				// Row ii (from -1 down to i) lands at ncells[ii - i]; for i=-2, ii=-1 goes to row
				// 1 and ii=-2 to row 0.
				row = ncells[ii-i];
				// Centres are computed against the old top before updateBounds() shifts it, so new
				// rows sit exactly above the old ones.
				y = ii * cellHeight + top + cellHeight / 2;
				for (int jj = 0; jj < w; jj++)
				{
					double x = cells[0][jj].X();
					row[jj] = create(x, y);
				}
			}
			cells = ncells;
			// Row 0 now holds a new cell, so top must be reread, otherwise later row indices are
			// offset.
			updateBounds();
			updateCapacity();
		}
		/// <summary>
		/// Increase size of the grid.
		/// </summary>
		private void extendRight(int i)
		{
			int h = cells.Length;
			int w1 = i + 1;
			RasteredCell[][] ncells = (RasteredCell[][])Conversions.createArray(typeof(RasteredCell), h, w1);
			//in Zellenmatrix neue Werte einfügen ("ausdehnen")
			//alle Zellen neu in ncell kopieren
			for (int ii = 0; ii < h; ii++)
			{
				RasteredCell[] row = cells[ii];
				RasteredCell[] nrow = ncells[ii];
				Array.Copy(row, 0, nrow, 0, row.Length);
				// All cells of a row share the y centre of its first cell.
				double y = row[0].Y();
				//alle neuen Zellen erstellen
				for (int jj = row.Length; jj < nrow.Length; jj++)
				{
					double x = jj * cellWidth + left + cellWidth / 2;
					nrow[jj] = create(x, y);
				}
			}
			cells = ncells;
			updateCapacity();
		}
		/// <summary>
		/// Increase size of the grid.
		/// </summary>
		private void extendLeft(int i)
		{
			int w = cells[0].Length;
			int h = cells.Length;
			// Same shift rule as extendUp: with w=4 and i=-1 the old columns move right by one.
			int nw = w - i;
			RasteredCell[][] ncells = (RasteredCell[][])Conversions.createArray(typeof(RasteredCell), h, nw);
			//in Zellenmatrix neue Werte einfügen ("ausdehnen")
			//alle Zellen neu in ncell kopieren
			for (int ii = 0; ii < h; ii++)
			{
				RasteredCell[] row = cells[ii];
				RasteredCell[] nrow = ncells[ii];
				Array.Copy(row, 0, nrow, nw-w, row.Length);
				double y = row[0].Y();
				//alle neuen Zellen erstellen
				for (int jj = - 1; jj >= i; jj--)
				{
					// Uses the old left before updateBounds(), so new columns adjoin the existing
					// grid.
					double x = jj * cellWidth + left + cellWidth / 2;
					nrow[jj-i] = create(x, y);
				}
			}
			cells = ncells;
			// Column 0 changed, so left must be refreshed before any further getColumn() call.
			updateBounds();
			updateCapacity();
		}
		/// <summary>
		/// Update capacity value.
		/// </summary>
		private void updateCapacity()
		{
			if (cells.Length == 0)
			{
				capacity = 0;
				return;
			}
			capacity = cells.Length*cells[0].Length;
		}
		///<summary>
		///  <para>For a given real valued coordinate value, the corresponding index
		///   value is calculated by equation:</para>
		///  <blockquote>floor (x / width)</blockquote>
		///  <para>
		///   Where the function <code>floor</code> maps to a real number to the largest
		///   previous integer value.</para>
		///</summary>
		internal virtual int getIndex( double x, double width)
		{
			double division = x / width;
			// A plain integer conversion of a negative quotient would round toward zero (-0.5 to
			// 0), so floor is used there: -0.5 gives -1.
			if (division < 0.0)
				return Conversions.toInt(Math.Floor(division));

			return Conversions.toInt(division);
		}
		/// <summary>
		/// Update left and top bound of the grid.
		/// </summary>
		private void updateBounds()
		{
			// Without any cell there is no origin to read.
			if (capacity == 0) return;
			left = cells[0][0].Left();
			top = cells[0][0].Top();
		}
		/// <summary>
		/// Instantiate a new cell.
		/// </summary>
		protected virtual RasteredCell create(double x, double y)
		{
			return new RasteredCell(x, y, cellWidth, cellHeight);
		}
		/// <summary>
		/// Return stored capacity value.
		/// </summary>
		public virtual int Capacity
		{
			get { return capacity; }
		}
		/// <summary>
		/// Return cell grid.
		/// </summary>
		public virtual RasteredCell[][] Cells
		{
			get { return cells; }
		}
		///<summary>
		/// Traverse all nodes and invoke <code>placed()</code> for each one.
		/// </summary>
		public virtual void init(LayoutGraph graph)
		{
			INodeCursor nc = graph.getNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				placed(node, graph.getLayout(node));
				nc.Next();
			}
		}

		/// <summary>
		/// Return grid value at the given coordinate positions. The coordinates are
		/// interpreted as being grid coordinates. The grid is extended if necessary.
		/// </summary>
		protected virtual RasteredCell get(int i, int j)
		{
			// After extending left or up the requested cell is at index 0; right and down need no
			// remap since the origin stays put.
			if (i < 0)
			{
				extendLeft(i);
				i = 0;
			}
			if (j < 0)
			{
				extendUp(j);
				j = 0;
			}
			if (i >= cells[0].Length)
			{
				extendRight(i);
			}
			if (j >= cells.Length)
			{
				extendDown(j);
			}
			return cells[j][i];
		}
		/// <summary>
		/// Calculate corresponding column index for the given x-axis value.
		/// </summary>
		protected virtual int getColumn(double x)
		{
			return getIndex(x - left, cellWidth);
		}
		/// <summary> 
		/// Calculate corresponding row index for the given y-axis value. 
		/// </summary> 
		protected virtual int getRow(double y)
		{
			return getIndex(y - top, cellHeight);
		}
		/// <summary>
		/// Return all occupied cells that are not adjacent to the given cell.
		/// </summary>
		public virtual DPtrQueue getSortedNeighboursOf(RasteredCell cell)
		{
			// Capacity minus the eight surrounding cells and the cell itself bounds the result
			// size; Max keeps the queue size at least 1.
			DPtrQueue queue = new DPtrQueueImpl(System.Math.Max(1, capacity-4));
			for (int i = 0; i < cells.Length; i++)
			{
				for (int j = 0; j < cells[i].Length; j++)
				{
				    RasteredCell c = cells[i][j];
					// Skips empty cells, the cell itself and any cell whose centre is within one
					// cell size on both axes, i.e. the eight neighbours.
					if (c.Count() == 0 || c == cell ||
						(Math.Abs(c.X()-cell.X())<= cellWidth && 
						Math.Abs(c.Y()-cell.Y())<= cellHeight)) continue;
					queue.push(c);
				}
			}
			return queue;
		}
		///<summary>
		/// Return the cells surrounding the given cell.
		///</summary>
		public virtual DPtrQueue getNeighboursOf(RasteredCell cell)
		{
			// Grid indices of the cell are rederived from its centre coordinates.
			int i = getColumn(cell.X());
			int j = getRow(cell.Y());
			DPtrQueue queue = new DPtrQueueImpl(8);
			addToQueue(queue, i-1, j-1);
			addToQueue(queue, i, j-1);
			addToQueue(queue, i+1, j-1);
			addToQueue(queue, i-1, j);
			addToQueue(queue, i+1, j);
			addToQueue(queue, i-1, j+1);
			addToQueue(queue, i, j+1);
			addToQueue(queue, i+1, j+1);
			return queue;
		}
		/// <summary>
		/// Add cell with the given coordinates to the given queue.
		/// </summary>
		private void addToQueue(DPtrQueue queue, int i, int j)
		{
			// Neighbours outside the grid are dropped rather than created, so this never extends
			// the grid.
			if (i < 0 || i >= cells[0].Length)
				return;
			if (j < 0 || j >= cells.Length)
				return;
			queue.push(cells[j][i]);
		}
	}
}
