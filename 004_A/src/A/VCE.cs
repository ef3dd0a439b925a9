using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> A two-dimensional grid structure used to arrange nodes. Collaborating
	/// algorithms obtain the grid through the data provider registered under
	/// <see cref="S"/> for the graph, so that the individual algorithms are not
	/// required to create grids themselves.
	/// </summary>
	public class VCE
	{
		/// <summary> The data provider key used for algorithms that either provide or
		/// expect a Partition-Grid.
		/// </summary>
		public static readonly object S = "y.layout.grid.PartitionGrid.PARTITION_DPKEY";
		private MBE columns;
		private MBE rows;
		private bool rowOrderEnabled = true;
		private bool columnOrderEnabled = true;
		/// <summary>
		/// The data provider key used for algorithms that either provide or
		/// expect a mapping of Nodes to cells of a Partition-Grid.
		/// </summary>
		public static readonly object P = "y.layout.grid.PartitionGrid.PARTITION_CELL_DPKEY";
        
        public VCE()
		{
			columns = new MBE();
			rows = new MBE();
		}
		
		/// <summary>
		/// Creates a new grid with the given number of columns and rows.
		/// 
		/// </summary>
		/// <param name="columnCount">number of columns
		/// </param>
		/// <param name="rowCount">number of rows
		/// </param>
		public VCE(int columnCount, int rowCount):this(columnCount, rowCount, 0.0, 0.0, 0.0, 0.0)
		{
		}

		
		/// <summary>
		/// Creates a new grid with the given number of columns and rows, using the given
		/// insets and minimum sizes for each column and row.
		/// 
		/// </summary>
		/// <param name="columnCount">number of columns
		/// </param>
		/// <param name="rowCount">number of rows
		/// </param>
		/// <param name="columnInset">inset on both sides of each column
		/// </param>
		/// <param name="rowInset">inset on both sides of each row
		/// </param>
		/// <param name="minColumnWidth">minimum width of each column
		/// </param>
		/// <param name="minRowHeight">minimum height of each row
		/// </param>
		public VCE(int columnCount, int rowCount, double columnInset, double rowInset, double minColumnWidth, double minRowHeight)
		{
			columns = new MBE();
			rows = new MBE();
			for (int i = 0; i < columnCount; ++i)
			{
				// The inset applies to both sides of each column. For example, an inset of 5
				// leaves 5 on the left and 5 on the right.
				ACE columnEdge = M();
				columnEdge.J = minColumnWidth;
				columnEdge.U = columnInset;
				columnEdge.H = columnInset;
			}
			for (int j = 0; j < rowCount; ++j)
			{
				LCE rowEdge = D();
				rowEdge.J = minRowHeight;
				rowEdge.U = rowInset;
				rowEdge.H = rowInset;
			}
		}

		/// <summary>Specifies whether the order of the rows is recomputed.</summary>
		public virtual bool F
		{
			set
			{
				
				rowOrderEnabled = value;
			}
			
			get
			{
				return rowOrderEnabled;
			}
			
		}
		/// <summary>Specifies whether the order of the columns is recomputed.</summary>
		public virtual bool V
		{
			set
			{
				
				columnOrderEnabled = value;
			}
			
			get
			{
				return columnOrderEnabled;
			}
			
		}

		/// <summary> Gets the Grid-cell spanning the specified row, i.e. starting at the left
		/// of this grid and ending at the right of this grid.
		/// 
		/// </summary>
		/// <param name="row">the specified row
		/// 
		/// </param>
		/// <returns> the RectangleCell for the specified row of this grid
		/// </returns>
		/// <seealso cref="RCE">
		/// </seealso>
		public virtual RCE I(int row)
		{
			IES rowSet = new IES();
			rowSet.M(H(row));
			// The cell covers every column of this grid and only the given row.
			return new RCE((DES)U, (DES)rowSet);
		}
		
		/// <summary> Gets the Grid-cell having the specified coordinates, i.e. starting at
		/// column startColumn, row startRow, and ending at column endColumn and
		/// row endRow.
		/// 
		/// </summary>
		/// <param name="startColumn">the leftmost column of the specified cell
		/// </param>
		/// <param name="startRow">the top row of the specified cell
		/// </param>
		/// <param name="endColumn">the rightmost column of the specified cell
		/// </param>
		/// <param name="endRow">the bottom row of the specified cell
		/// 
		/// </param>
		/// <returns> the RectangleCell for the specified area of this grid
		/// </returns>
		/// <seealso cref="RCE">
		/// </seealso>
		public virtual RCE Z(int startColumn, int startRow, int endColumn, int endRow)
		{
			IES rowSet = new IES();
			// Both bounds are inclusive. If start is greater than end, the loop adds nothing and
			// the set stays empty.
			for (int j = startRow; j <= endRow; j++)
			{
				rowSet.M(H(j));
			}
			IES columnSet = new IES();
			for (int i = startColumn; i <= endColumn; i++)
			{
				columnSet.M(J(i));
			}
			return new RCE((DES)columnSet, (DES)rowSet);
		}
		
		/// <summary> Gets the Grid-cell spanned by the given sets of columns and rows.
		/// 
		/// </summary>
		/// <param name="columnSet">the columns of the specified cell
		/// </param>
		/// <param name="rowSet">the rows of the specified cell
		/// 
		/// </param>
		/// <returns> the RectangleCell for the specified area of this grid
		/// </returns>
		/// <seealso cref="RCE">
		/// </seealso>
		public virtual RCE Z(DES columnSet, DES rowSet)
		{
			return new RCE(columnSet, rowSet);
		}

		/// <summary> Gets the Grid-cell starting at the given column and row and ending
		/// at the given column and row.
		/// 
		/// </summary>
		/// <param name="startColumn">the leftmost column of the specified cell
		/// </param>
		/// <param name="startRow">the top row of the specified cell
		/// </param>
		/// <param name="endColumn">the rightmost column of the specified cell
		/// </param>
		/// <param name="endRow">the bottom row of the specified cell
		/// 
		/// </param>
		/// <returns> the RectangleCell for the specified area of this grid
		/// </returns>
		/// <seealso cref="RCE">
		/// </seealso>
		public virtual RCE Z(ACE startColumn, LCE startRow, ACE endColumn, LCE endRow)
		{
			return Z(startColumn.M, startRow.M, endColumn.M, endRow.M);
		}

		/// <summary> Gets the Grid-cell spanning the specified column, i.e. starting at
		/// the top of the graph and ending at the bottom of the graph.
		/// 
		/// </summary>
		/// <param name="column">the specified column
		/// 
		/// </param>
		/// <returns> the RectangleCell for the specified column of this grid
		/// </returns>
		/// <seealso cref="RCE">
		/// </seealso>
		public virtual RCE Q(int column)
		{
			IES columnSet = new IES();
			columnSet.M(J(column));
			return new RCE((DES)columnSet, (DES)O);
		}

		/// <summary> Gets the Grid from the given graph. The grid is supplied
		/// by a provider registered for the <see cref="S"/> key; a provider
		/// for the <see cref="P"/> key must be registered as well.
		/// 
		/// </summary>
		/// <param name="graph">Graph object to access.
		/// </param>
		/// <returns> the Grid for the graph, or null.
		/// 
		/// </returns>
		public static VCE CE(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			OBE gridProvider = graph.RE(S);
			// The grid is returned only when both the grid provider and the node-to-cell provider
			// are registered. Otherwise the result is null.
			if (gridProvider != null && graph.RE(P) != null)
			{
				return (VCE) gridProvider.Q(graph);
			}
			return null;
		}

		/// <summary>
		/// Adds a new column to this grid.
		/// 
		/// </summary>
		/// <returns> the new column
		/// </returns>
		public virtual ACE M()
		{
			// The new column takes the current count as its index. It lands after existing ones
			// only while the indices stay 0..n-1.
			ACE column = new ACE(columns.Count, this);
			columns.M(column);
			return column;
		}
		
		/// <summary>
		/// Adds a new row to this grid.
		/// 
		/// </summary>
		/// <returns> the new row
		/// </returns>
		public virtual LCE D()
		{
			LCE row = new LCE(rows.Count, this);
			rows.M(row);
			return row;
		}

		/// <summary>
		/// Determines whether the nodes of the given graph are placed in more than one
		/// column of the graph's grid.
		/// 
		/// </summary>
		/// <param name="graph">the graph
		/// </param>
		/// <returns> true if the grid has more than one column and the nodes lie in
		/// different columns, false otherwise
		/// </returns>
		public static bool NE(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			VCE grid = CE(graph);
			if (grid != null)
			{
				OIC nodeFilter = new OIC(graph);
				// With zero or one column the answer is always false, and no node is inspected.
				if (grid.U.Count > 1)
				{
					// -2 marks that no node has been seen yet. It is kept distinct from -1, which
					// stands for a node without a cell. A mix of nodes with and without cells
					// therefore counts as lying in different columns.
					int firstColumn = -2;
					OBE cellProvider = graph.RE(P);
					for (REE cursor = graph.IS(); cursor.O; cursor.G())
					{
						KSE node = cursor.RE;
						// Nodes accepted by the filter are ignored and don't count toward the
						// column check.
						if (nodeFilter.D(node))
						{
							continue;
						}
						RCE cell = (RCE) cellProvider.Q(node);
						int column = -1;
						if (cell != null)
						{
							column = cell.R.M;
						}
						if (firstColumn == -2)
						{
							firstColumn = column;
						}
						else if (firstColumn != column)
						{
							// The filter is released on both exit paths before returning.
							nodeFilter.W();
							return true;
						}
					}
				}
				nodeFilter.W();
			}
			return false;
		}

		

		/// <summary>
		/// Gets the column of this grid which is associated with the given index.
		/// 
		/// </summary>
		/// <returns> the specified column or null if there is no such column
		/// </returns>
		public virtual ACE J(int index)
		{
			// This searches by the stored index rather than by position, because FinalizeOrder can
			// reassign indices so they no longer match list order. The cost is linear in the
			// number of columns.
			JU cursor = columns.JE();
			while (cursor.O)
			{
				ACE edge = (ACE) cursor.SE;
				if (edge.M == index)
				{
					return edge;
				}
				cursor.G();
			}
			return null;
		}
		
		/// <summary>
		/// Gets the row of this grid which is associated with the given index.
		/// 
		/// </summary>
		/// <returns> the specified row or null
		/// </returns>
		public virtual LCE H(int index)
		{
			JU cursor = rows.JE();
			while (cursor.O)
			{
				LCE edge = (LCE) cursor.SE;
				if (edge.M == index)
				{
					return edge;
				}
				cursor.G();
			}
			return null;
		}
		
		/// <summary>
		/// Gets the collection of the columns managed by this grid.
		/// 
		/// </summary>
		/// <returns> collection containing all columns
		/// </returns>
		public virtual MBE U
		{
			get
			{
				return columns;
			}
			
		}
		/// <summary>
		/// Gets the collection of the rows managed by this grid.
		/// 
		/// </summary>
		/// <returns> collection containing all rows
		/// </returns>
		public virtual MBE O
		{
			get
			{
				return rows;
			}
			
		}

		/// <summary> Creates a cell based on the given column and row.
		/// 
		/// </summary>
		/// <returns> a new cell
		/// </returns>
		/// <exception cref="System.ArgumentException">if the given column or row is null</exception>
		public virtual RCE G(ACE column, LCE row)
		{
			// Either argument being null raises ArgumentException instead of creating a cell with
			// a missing side.
			if (column != null && row != null)
			{
				return new RCE(column, row);
			}
			else
			{
				throw new System.ArgumentException();
			}
		}
		
		/// <summary> Creates a cell based on the column and row with the given indices.
		/// 
		/// </summary>
		/// <returns> a new cell
		/// </returns>
		/// <exception cref="System.ArgumentException">if the column or row does not exist</exception>
		public virtual RCE G(int columnIndex, int rowIndex)
		{
			ACE column = J(columnIndex);
			LCE row = H(rowIndex);
			// An index with no matching column or row leads to ArgumentException.
			if (column != null && row != null)
			{
				return new RCE(column, row);
			}
			else
			{
				throw new System.ArgumentException();
			}
		}

		/// <summary>Recomputes the order of the columns of this grid for the nodes of the
		/// given graph, if enabled.
		/// </summary>
		/// <param name="graph">
		/// </param>
		internal virtual void W(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			if (columnOrderEnabled)
			{
				FinalizeOrder(graph, true);
			}
		}
		
		/// <summary>Recomputes the order of the rows of this grid for the nodes of the
		/// given graph, if enabled.
		/// </summary>
		/// <param name="graph">
		/// </param>
		internal virtual void BE(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			if (rowOrderEnabled)
			{
				FinalizeOrder(graph, false);
			}
		}
		
		/// <summary> Projects the dividing lines defined by this grid using the specified
		/// map projector.
		/// 
		/// </summary>
		/// <param name="layouter">the layouter that defines the orientation
		/// </param>
		/// <param name="mapProjector">defines the respective spacings and borders
		/// </param>
		public virtual void EE(AJE layouter, AJE.VJE mapProjector)
		{
			// The orientation decides which axis carries the divider. Rows and columns are placed
			// on opposite axes, and the result is read back from one fixed component per kind: T
			// for rows, R for columns.
			bool vertical = layouter.DW;
			JU dIu = O.JE();
			while (dIu.O)
			{
				LCE rowEdge = (LCE) dIu.SE;
				RY projectRow = mapProjector.P(ToPoint(rowEdge, vertical));
				rowEdge.BE = projectRow.T;
				dIu.G();
			}
			JU kIu = U.JE();
			while (kIu.O)
			{
				ACE columnEdge = (ACE) kIu.SE;
				RY projectCol = mapProjector.P(ToPoint(columnEdge, vertical));
				columnEdge.BE = projectCol.R;
				kIu.G();
			}
		}

		/// <summary> Unprojects the dividing lines defined by this grid using the specified
		/// map projector.
		/// 
		/// </summary>
		/// <param name="layouter">the layouter that defines the orientation
		/// </param>
		/// <param name="mapProjector">defines the respective spacings and borders
		/// </param>
		public virtual void SE(AJE layouter, AJE.VJE mapProjector)
		{
			// This is the reverse of EE. The component read back depends on the orientation, so
			// the divider returns to the coordinate system it was in before projecting.
			bool vertical = layouter.DW;
			JU jIu = O.JE();
			while (jIu.O)
			{
				LCE rowEdge = (LCE) jIu.SE;
				RY unprojectRow = mapProjector.L(new RY(rowEdge.BE, 0));
				rowEdge.BE = vertical ? unprojectRow.R : unprojectRow.T;
				jIu.G();
			}
			JU iIu = U.JE();
			while (iIu.O)
			{
				ACE columnEdge = (ACE) iIu.SE;
				RY unprojectCol = mapProjector.L(new RY(0, columnEdge.BE));
				columnEdge.BE = vertical ? unprojectCol.T : unprojectCol.R;
				iIu.G();
			}
		}
		
		/// <summary> Creates the point to project for the given row.
		/// 
		/// </summary>
		private RY ToPoint(LCE rowEdge, bool vertical)
		{
			if (vertical)
			{
				return new RY(0, rowEdge.BE);
			}
			else
			{
				return new RY(rowEdge.BE, 0);
			}
		}

		/// <summary> Creates the point to project for the given column.
		/// 
		/// </summary>
		private RY ToPoint(ACE columnEdge, bool vertical)
		{
			if (vertical)
			{
				return new RY(columnEdge.BE, 0);
			}
			else
			{
				return new RY(0, columnEdge.BE);
			}
		}
		
		/// <summary>
		/// Computes new indices for columns (ofColumns true) or rows. It does nothing unless the
		/// graph has a cell provider under P and at least one node lies in a fixed (non-flexible)
		/// column or row. The temporary node map is always released at the end.
		/// </summary>
		void  FinalizeOrder(zaldaNia.jalsaTro.Algorithms.Graph graph, bool ofColumns)
		{
			OBE cellProvider = graph.RE(P);
			if (cellProvider != null)
			{
				// Nodes in the same column or row share one wrapper object, so the ordering step
				// sees them as a single entry. entries keeps each distinct column or row once, in
				// the order it is first met.
				IEE nodeMap = graph.XS();
				IVC wrappers = new VAC();
				MBE entries = new MBE();
				bool hasFixed = false;
				REE nodeCursor = graph.IS();
				while (nodeCursor.O)
				{
					KSE node = nodeCursor.RE;
					RCE cell = (RCE) cellProvider.Q(node);
					if (cell != null)
					{
						if (ofColumns)
						{
							ACE column = cell.R;
							if (wrappers.Q(column))
							{
								XHE.GHE wrapper = (XHE.GHE) wrappers.M(column);
								nodeMap.H(node, wrapper);
							}
							else
							{
								entries.M(column);
								// The second argument is true for fixed columns, since SE means
								// flexible.
								XHE.GHE wrapper = new XHE.GHE(0, ! column.SE);
								nodeMap.H(node, wrapper);
								wrappers.D(column, wrapper);
							}
							// Once any fixed column is seen, the reordering below runs. With only
							// flexible columns, the existing indices stay as they are.
							hasFixed = hasFixed || ! column.SE;
						}
						else
						{
							LCE row = cell.K;
							if (wrappers.Q(row))
							{
								XHE.GHE wrapper = (XHE.GHE) wrappers.M(row);
								nodeMap.H(node, wrapper);
							}
							else
							{
								entries.M(row);
								XHE.GHE wrapper = new XHE.GHE(0, ! row.SE);
								nodeMap.H(node, wrapper);
								wrappers.D(row, wrapper);
							}
							hasFixed = hasFixed || ! row.SE;
						}
					}
					nodeCursor.G();
				}
				if (hasFixed)
				{
					System.Collections.IComparer comparer;
					if (ofColumns)
					{
						comparer = new ColumnComparer();
					}
					else
					{
						comparer = new RowComparer();
					}
					// After sorting, fixed entries come first and flexible entries follow. The
					// sorted position becomes each wrapper's starting index.
					entries.XE(comparer);
					int index = 0;
					JU entryCursor = entries.JE();
					while (entryCursor.O)
					{
						XHE.GHE wrapper = (XHE.GHE) wrappers.M(entryCursor.SE);
						wrapper.L = index++;
						entryCursor.G();
					}
					XHE.L(graph, nodeMap, 5, EDE.Median);
					// Columns or rows that hold no node get no wrapper. They are numbered after
					// all used ones, in collection order. For example, with 3 used and 2 unused,
					// the unused ones get 3 and 4.
					int nextIndex = entries.Count;
					if (ofColumns)
					{
						JU columnCursor = U.JE();
						while (columnCursor.O)
						{
							ACE columnEdge = (ACE) columnCursor.SE;
							XHE.GHE firstEdgeWrapper = (XHE.GHE) wrappers.M(columnEdge);
							if (firstEdgeWrapper == null)
							{
								// Indices set here are what J and H search for, so lookups by
								// index reflect the new order.
								columnEdge.D(nextIndex++);
							}
							else
							{
								columnEdge.D(firstEdgeWrapper.L);
							}
							columnCursor.G();
						}
					}
					else
					{
						JU rowCursor = O.JE();
						while (rowCursor.O)
						{
							LCE rowEdge = (LCE) rowCursor.SE;
							XHE.GHE firstEdgeWrapper = (XHE.GHE) wrappers.M(rowEdge);
							if (firstEdgeWrapper == null)
							{
								rowEdge.D(nextIndex++);
							}
							else
							{
								rowEdge.D(firstEdgeWrapper.L);
							}
							rowCursor.G();
						}
					}
				}
				graph.EC(nodeMap);
			}
		}
		
		/// <summary> Sorts columns so that flexible columns come after fixed ones; fixed
		/// columns are ordered by their index.
		/// 
		/// </summary>
		private sealed class ColumnComparer : System.Collections.IComparer
		{
			public int Compare(System.Object o1, System.Object o2)
			{
				ACE c1 = (ACE) o1;
				ACE c2 = (ACE) o2;
				// A flexible column sorts after a fixed one. Two flexible columns compare equal,
				// and two fixed columns compare by index.
				if (c1.SE && ! c2.SE)
				{
					return 1;
				}
				else if (!c1.SE && c2.SE)
				{
					return - 1;
				}
				else if (c1.SE)
				{
					return 0;
				}
				else
				{
					return c1.CompareTo(o2);
				}
			}
		}

        /// <summary> Sorts rows so that flexible rows come after fixed ones; fixed
        /// rows are ordered by their index.
        /// 
        /// </summary>
        private sealed class RowComparer : System.Collections.IComparer
        {
            public int Compare(System.Object o1, System.Object o2)
            {
                LCE r1 = (LCE)o1;
                LCE r2 = (LCE)o2;
                // The rule is the same as for columns: flexible rows come last, and fixed rows are
                // ordered by index.
                if (r1.SE && !r2.SE)
                {
                    return 1;
                }
                else if (!r1.SE && r2.SE)
                {
                    return -1;
                }
                else if (r1.SE)
                {
                    return 0;
                }
                else
                {
                    return r1.CompareTo(o2);
                }
            }
        }
	}
}
