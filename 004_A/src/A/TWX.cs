namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;


	/// <summary>
	/// A partition grid keeps track of the rows and columns of a
	/// <seealso cref="Graph"/>.
	/// </summary>
	/// <seealso cref="NWX"/>
	/// <seealso cref="IWX"/>
	/// <seealso cref="AWX"/>
	public class TWX
	{
		private MRX rows;
		private MRX columns;
		private bool columnOrderChangeable = true;
		private bool rowOrderChangeable = true;
		public TWX()
		{
			rows = new MRX();
			columns = new MRX();
		}
		public TWX(int rowCount, int columnCount) : this(rowCount, columnCount, 0d, 0d, 0d, 0d)
		{
		}
		/// <summary>
		/// Creates a grid with the given number of rows and columns, each with the given
		/// insets and minimum size.
		/// </summary>
		public TWX(int rowCount, int columnCount, double rowInsets, double columnInsets, double minimumRowSize, double minimumColumnSize)
		{
			rows = new MRX();
			columns = new MRX();
			// Both insets of each row get the same value. A negative size or inset throws through
			// the row setters.
			for (int i = 0; i < rowCount; i++)
			{
				IWX row = I();
				row.K = minimumRowSize;
				row.M = rowInsets;
				row.Z = rowInsets;
			}
			for (int i = 0; i < columnCount; i++)
			{
				AWX column = Q();
				column.K = minimumColumnSize;
				column.M = columnInsets;
				column.Z = columnInsets;
			}
		}
		public static readonly object R = "y.layout.grid.PartitionGrid.PARTITION_DPKEY";
		public static readonly object W = "y.layout.grid.PartitionGrid.PARTITION_CELL_DPKEY";
		/// <summary>
		/// Flag indicating whether the order of the columns may be changed.
		/// Enabled by default.
		/// </summary>
		public virtual bool G
		{
			get
			{
				return columnOrderChangeable;
			}
			set
			{
				columnOrderChangeable = value;
			}
		}
		/// <summary>
		/// Flag indicating whether the order of the rows may be changed.
		/// Enabled by default.
		/// </summary>
		public virtual bool L
		{
			get
			{
				return rowOrderChangeable;
			}
			set
			{
				rowOrderChangeable = value;
			}
		}
		/// <summary>
		/// A span over one column across all rows of the grid.
		/// </summary>
		public virtual NWX F(int columnIndex)
		{
			KXY columnSpan=new KXY();
			columnSpan.I(Z(columnIndex));
			return new NWX((BXY) M, (BXY) columnSpan);
		}
		/// <summary>
		/// Creates a new <seealso cref="NWX"/> that spans from the cell
		/// <code>(fromRow, fromColumn)</code> to the cell <code>(toRow, toColumn)</code>.
		/// </summary>
		/// <param name="fromRow"> The zero-based index of the first row of the span. </param>
		/// <param name="fromColumn"> The zero-based index of the first column of the span. </param>
		/// <param name="toRow"> The zero-based index of the last row of the span. </param>
		/// <param name="toColumn"> The zero-based index of the last column of the span. </param>
		public virtual NWX P(int fromRow, int fromColumn, int toRow, int toColumn)
		{
			KXY columnSpan=new KXY();
			for (int column=fromColumn; column<= toColumn;column++)
			{
				columnSpan.I(Z(column));
			}
			KXY rowSpan=new KXY();
			for(int row=fromRow ; row<=toRow; row++)
			{
				rowSpan.I(K(row));
			}
			return new NWX((BXY) rowSpan, (BXY) columnSpan);
		}
		/// <summary>
		/// Factory method allowing to create customized <see cref="NWX"/> instances.
		/// </summary>
		/// <param name="rowSpan"> the rows to range through </param>
		/// <param name="columnSpan"> the columns to range over </param>
		/// <returns> a new instance of NWX </returns>
		public virtual NWX P(BXY rowSpan, BXY columnSpan)
		{
			return new NWX(rowSpan, columnSpan);
		}
		/// <summary>
		/// Creates a new <seealso cref="NWX"/> that spans from the given first row and
		/// column to the given last row and column.
		/// </summary>
		/// <param name="fromRow"> the first row of the span </param>
		/// <param name="fromColumn"> the first column of the span </param>
		/// <param name="toRow"> the last row of the span </param>
		/// <param name="toColumn"> the last column of the span </param>
		public virtual NWX P(IWX fromRow, AWX fromColumn, IWX toRow, AWX toColumn)
		{
			return P(fromRow.I, fromColumn.I, toRow.I, toColumn.I);
		}
		/// <summary>
		/// A span over one row across all columns of the grid.
		/// </summary>
		public virtual NWX T(int rowIndex)
		{
			KXY rowSpan=new KXY();
			rowSpan.I(K(rowIndex));
			return new NWX((BXY) rowSpan, (BXY) D);
		}
		/// <summary>
		/// Returns null unless the graph has both the grid key and the cell key registered. A grid
		/// without cell assignments is treated as absent.
		/// </summary>
		public static TWX WX(Graph graph)
		{
			JRX gridProvider=graph.GX(TWX.R);
			if (gridProvider == null)
			{
				return null;
			}
			if (graph.GX(TWX.W) == null)
			{
				return null;
			}
			return (TWX) gridProvider.T(graph);
		}
		/// <summary>
		/// Creates a new row and appends it to this grid.
		/// </summary>
		/// <returns> the new row </returns>
		public virtual IWX I()
		{
			// The new row gets the current row count as its index, so indexes stay consecutive as
			// long as rows are only appended.
			IWX row=new IWX(rows.Count, this);
			rows.I(row);
			return row;
		}
		/// <summary>
		/// Creates a new column and appends it to this grid.
		/// </summary>
		/// <returns> the new column </returns>
		public virtual AWX Q()
		{
			AWX column=new AWX(columns.Count, this);
			columns.I(column);
			return column;
		}
		/// <summary>
		/// True only when the nodes that pass the filter fall into at least two different rows.
		/// Nodes without a cell count as row -1, so a mix of placed and unplaced nodes also returns
		/// true.
		/// </summary>
		public static bool UX(Graph graph)
		{
			TWX grid=WX(graph);
			if (grid != null)
			{
				RTW filter=new RTW(graph);
				if (grid.M.Count > 1)
				{
					// -2 marks that no node has been seen yet, kept apart from -1, which means a
					// node without a cell.
					int firstRow= -2;
						JRX cells=graph.GX(TWX.W);
					for(NXX nodes=graph.PY();nodes.D;nodes.V())
					{
					   FYX node=nodes.GX;
					   if(filter.Q(node))
					   {
						 continue;
					   }
					   NWX cell=(NWX) cells.T(node);
					   int row= -1;
					   if(cell!=null)
					   {
						 row=cell.H.I;
					   }
					   if(firstRow== -2)
					   {
						 firstRow=row;
					   }
					   else if(firstRow!=row)
					   {
						  // The filter is released on every path that returns after creating it.
						  filter.J();
						  return true;
					   }
					}
				}
				filter.J();
			}
			return false;
		}
		/// <summary>
		/// A linear search by the stored index, not by list position, because reordering changes
		/// indexes without moving rows. Returns null when no row has the index.
		/// </summary>
		public virtual IWX K(int index)
		{
			MD iterator=rows.ZX();
			while (iterator.D)
			{
				IWX row=(IWX) iterator.YX;
				iterator.V();
				if (row.I == index)
				{
					return row;
				}
			}
			return null;
		}
		public virtual AWX Z(int index)
		{
			MD iterator=columns.ZX();
			while (iterator.D)
			{
				AWX column=(AWX) iterator.YX;
				iterator.V();
				if (column.I == index)
				{
					return column;
				}
			}
			return null;
		}
		public virtual MRX M
		{
			get
			{
				return rows;
			}
		}
		public virtual MRX D
		{
			get
			{
				return columns;
			}
		}
		/// <summary>
		/// Creates a new <seealso cref="NWX"/> for the cell at the given row and column.
		/// </summary>
		/// <param name="row"> the row of the cell. Must be nonnull or
		/// <code>ArgumentException</code> is thrown </param>
		/// <param name="column"> the column of the cell. Must be nonnull or
		/// <code>ArgumentException</code> is thrown </param>
		/// <exception cref="System.ArgumentException"> if either value is <code>null</code>
		/// </exception>
		public virtual NWX V(IWX row, AWX column)
		{
			if (row == null)
			{
				throw new System.ArgumentException();
			}
			if (column == null)
			{
				throw new System.ArgumentException();
			}
			return new NWX(row, column);
		}
		/// <summary>
		/// Creates a new <seealso cref="NWX"/> for the cell at the given row and column index.
		/// </summary>
		/// <param name="rowIndex"> the zero-based index of the row </param>
		/// <param name="columnIndex"> the zero-based index of the column </param>
		/// <returns> a <seealso cref="NWX"/> for the specified grid cell.
		/// </returns>
		/// <exception cref="System.ArgumentException"> if there is no row or no column with
		/// the given index. </exception>
		public virtual NWX V(int rowIndex, int columnIndex)
		{
			IWX row=K(rowIndex);
			AWX column=Z(columnIndex);
			if (row == null)
			{
				throw new System.ArgumentException();
			}
			if (column == null)
			{
				throw new System.ArgumentException();
			}
			return new NWX(row, column);
		}
		internal virtual void J(Graph graph)
		{
			if (rowOrderChangeable)
			{
				UpdateOrder(graph, true);
			}
		}
		internal virtual void RX(Graph graph)
		{
			if (columnOrderChangeable)
			{
				UpdateOrder(graph, false);
			}
		}
		public virtual void XX(QZX layout, QZX.IZX transform)
		{
			bool transposed=layout.IC;
			for(MD iterator=D.ZX(); iterator.D; iterator.V())
			{
				AWX column=(AWX) iterator.YX;
				// Maps each column position into the layout space. Columns keep only the x part
				// and rows only the y part; the transposed flag swaps which axis each one sits on.
				AB point=transform.W(ToPoint(column, transposed));
				column.RX = point.S;
			}
			for(MD iterator=M.ZX(); iterator.D; iterator.V())
			{
				IWX row=(IWX) iterator.YX;
				AB point=transform.W(ToPoint(row, transposed));
				row.RX = point.H;
			}
		}
		/// <summary>
		/// Reverse of the forward mapping above. When transposed, the coordinates are read back
		/// from the swapped axis.
		/// </summary>
		public virtual void YX(QZX layout, QZX.IZX transform)
		{
			bool transposed=layout.IC;
			for(MD iterator=D.ZX(); iterator.D;)
			{
				AWX column=(AWX) iterator.YX;
				AB point=transform.U(new AB(column.RX, 0d));
				column.RX = transposed ? point.H : point.S;
				iterator.V();
			}
			for(MD iterator=M.ZX(); iterator.D; iterator.V())
			{
				IWX row=(IWX) iterator.YX;
				AB point=transform.U(new AB(0d, row.RX));
				row.RX = transposed ? point.S : point.H;
			}
		}
		private AB ToPoint(AWX column, bool transposed)
		{
			return transposed ? new AB(0d, column.RX) : new AB(column.RX, 0d);
		}
		private AB ToPoint(IWX row, bool transposed)
		{
			return transposed ? new AB(row.RX, 0d) : new AB(0d, row.RX);
		}
		/// <summary>
		/// Assigns new indexes to rows or columns from the order of the nodes placed in them, and
		/// only when at least one row or column in use may not be reordered. The temporary node map
		/// is always disposed at the end.
		/// </summary>
		private void UpdateOrder(Graph graph, bool forRows)
		{
			JRX cells=graph.GX(TWX.W);
			if (cells == null)
			{
				return;
			}
			QXX nodeMap=graph.JY();
			KNW itemMap=new IFW();
			MRX descriptors=new MRX();
			bool needsReorder=false;
			for(NXX nodes=graph.PY();nodes.D;nodes.V())
			{
				FYX node=nodes.GX;
				NWX cell=(NWX) cells.T(node);
				if(cell==null)
				{
					continue;
				}
				object descriptor;
				bool changeable;
				if(forRows)
				{
					IWX row=cell.H;
					descriptor=row;
					changeable=row.YX;
				}
				else
				{
					AWX column=cell.O;
					descriptor=column;
					changeable=column.YX;
				}
				if(itemMap.T(descriptor))
				{
					WDX.XDX item=(WDX.XDX) itemMap.I(descriptor);
					nodeMap.Z(node, item);
				}
				else
				{
					descriptors.I(descriptor);
					// One item per distinct row or column, shared by all nodes in it. The flag is
					// set when the row or column must keep its place.
					WDX.XDX item=new WDX.XDX(0,!changeable);
					nodeMap.Z(node, item);
					itemMap.Q(descriptor, item);
				}
				// One fixed row or column is enough to trigger reordering. If every row or column
				// in use may be reordered, the indexes stay as they are.
				needsReorder = needsReorder || !changeable;
			}
			if (needsReorder)
			{
				if (forRows)
				{
					descriptors.JX(new RowComparer());
				}
				else
				{
					descriptors.JX(new ColumnComparer());
				}
				// Numbers the sorted rows or columns 0, 1, 2 and so on. This order is written into
				// the shared items before the nodes are handed over, so nodes in the same row or
				// column carry the same value.
				int order=0;
				for(MD iterator=descriptors.ZX(); iterator.D; iterator.V())
				{
					WDX.XDX item=(WDX.XDX) itemMap.I(iterator.YX);
					item.U = order++;
				}
				WDX.U(graph, (JRX) nodeMap, 5, (SKX) 2);
				// Rows or columns that hold no node are numbered after the used ones, in their
				// current order. With three used rows and two empty ones, the empty rows get 3 and
				// 4.
				int nextIndex=descriptors.Count;
				if (forRows)
				{
					for(MD iterator=M.ZX(); iterator.D; iterator.V())
					{
						IWX row=(IWX) iterator.YX;
						WDX.XDX item=(WDX.XDX) itemMap.I(row);
						if (item == null)
						{
							row.Q(nextIndex++);
						}
						else
						{
							row.Q(item.U);
						}
					}
				}
				else
				{
					for(MD iterator=D.ZX(); iterator.D; iterator.V())
					{
						AWX column=(AWX) iterator.YX;
						WDX.XDX item=(WDX.XDX) itemMap.I(column);
						if (item == null)
						{
							column.Q(nextIndex++);
						}
						else
						{
							column.Q(item.U);
						}
					}
				}
			}
			graph.XW(nodeMap);
		}
		private sealed class RowComparer : System.Collections.IComparer
		{
			public RowComparer()
			{
			}
			/// <summary>
			/// Rows that may be reordered sort after fixed rows and count as equal among
			/// themselves. Fixed rows keep their relative order by index.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				IWX first = (IWX) o1;
				IWX second = (IWX) o2;
				if (first.YX)
				{
					if (!second.YX)
					{
						return 1;
					}
					return 0;
				}
				else if (second.YX)
				{
					return -1;
				}
				return first.CompareTo(o2);
			}
		}
		private sealed class ColumnComparer : System.Collections.IComparer
		{
			public ColumnComparer()
			{
			}
			/// <summary>
			/// Columns that may be reordered sort after fixed columns and count as equal among
			/// themselves. Fixed columns keep their relative order by index.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				AWX first = (AWX) o1;
				AWX second = (AWX) o2;
				if (first.YX)
				{
					if (!second.YX)
					{
						return 1;
					}
					return 0;
				}
				else if (second.YX)
				{
					return -1;
				}
				return first.CompareTo(o2);
			}
		}
	}
}
