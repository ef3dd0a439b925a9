using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Grid
{
	/// <summary>
	/// A grid of rows and columns into which the nodes of a graph can be partitioned.
	/// </summary>
	/// <remarks>
	/// Rows and columns have insets and minimum sizes. The order of rows and columns whose
	/// index is not fixed may be rearranged by the layout algorithm.
	/// </remarks>
	public class PartitionGrid
	{
		/// <summary>
		/// A graph data provider key under which the partition grid of a graph is stored.
		/// </summary>
		public static readonly GraphDpKey<PartitionGrid> PartitionGridDpKey = new GraphDpKey<PartitionGrid>(typeof(PartitionGrid), "PartitionGridDpKey");
		
		/// <summary>
		/// A node data provider key under which the <see cref="PartitionCellId"/>s
		/// for all nodes are stored.
		/// </summary>
		public static readonly NodeDpKey<PartitionCellId> PartitionCellIdDpKey = new NodeDpKey<PartitionCellId>(typeof(PartitionGrid), "PartitionCellIdDpKey");
		
		/// <summary>
		/// Creates an empty grid.
		/// </summary>
		public PartitionGrid()
		{
			topRow = new YList();
			topColumn = new YList();
		}
		
		/// <summary>
		/// Creates a grid with the given number of rows and columns.
		/// </summary>
		/// <param name="rowCount">number of rows</param>
		/// <param name="columnCount">number of columns</param>
		public PartitionGrid(int rowCount, int columnCount) : this(rowCount, columnCount, 0, 0, 0, 0)
		{
		}
		
		/// <summary>
		/// Creates a grid with the given number of rows and columns, insets between the rows and columns, and a minimum
		/// row and column size.
		/// </summary>
		/// <param name="rowCount">number of rows</param>
		/// <param name="columnCount">number of columns</param>
		/// <param name="rowInsets">inset before and after each row</param>
		/// <param name="columnInsets">inset before and after each column</param>
		/// <param name="minRowSize">minimum row size</param>
		/// <param name="minColumnSize">minimum column size</param>
		public PartitionGrid(int rowCount, int columnCount, double rowInsets, double columnInsets, double minRowSize, double minColumnSize)
		{
			topRow = new YList();
			topColumn = new YList();
			for (int i = 0; i < rowCount; i++)
			{
				RowDescriptor rows = AddRow();
				rows.MinimumHeight = minRowSize;
				rows.BottomInset = rowInsets;
				rows.TopInset = rowInsets;
			}
			for (int i = 0; i < columnCount; i++)
			{
				ColumnDescriptor columns = AddColumn();
				columns.MinimumWidth = minColumnSize;
				columns.RightInset = columnInsets;
				columns.LeftInset = columnInsets;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the order of the columns may be optimized.
		/// </summary>
		public virtual bool OptimizeColumnOrder
		{
			get
			{
				return optimizeColumnOrder;
			}
			set
			{
				optimizeColumnOrder = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the order of the rows may be optimized.
		/// </summary>
		public virtual bool OptimizeRowOrder
		{
			get
			{
				return optimizeRowOrder;
			}
			set
			{
				optimizeRowOrder = value;
			}
		}
		
		/// <summary>
		/// Factory method to create a <see cref="PartitionCellId"/> for a column span.
		/// </summary>
		/// <returns>
		/// A <see cref="PartitionCellId"/> describing the cells of all rows in the specified column
		/// </returns>
		public virtual PartitionCellId CreateColumnSpanId(int columnIndex)
		{
			// A column span covers every row, so the list of all rows is passed directly and the
			// id spans all of them.
			YList columnList = new YList();
			columnList.Add(GetColumn(columnIndex));
			return new PartitionCellId(GetRowsInternal(), columnList);
		}
		
		/// <summary>
		/// Factory method to create a <see cref="PartitionCellId"/> for a cell span.
		/// </summary>
		/// <returns>
		/// A <see cref="PartitionCellId"/> representing the cell range with the cell at
		/// <paramref name="fromRowIndex"/> and <paramref name="fromColIndex"/> as its top left
		/// and the cell at <paramref name="toRowIndex"/> and <paramref name="toColIndex"/> as its
		/// bottom right corner.
		/// </returns>
		public virtual PartitionCellId CreateCellSpanId(int fromRowIndex, int fromColIndex, int toRowIndex, int toColIndex)
		{
			// Both ranges are inclusive; an index without a descriptor adds null, and a "from"
			// above "to" gives an empty list.
			YList columnList = new YList();
			for (int col = fromColIndex; col <= toColIndex; col++)
			{
				columnList.Add(GetColumn(col));
			}
			YList rowList = new YList();
			for (int row = fromRowIndex; row <= toRowIndex; row++)
			{
				rowList.Add(GetRow(row));
			}
			return new PartitionCellId(rowList, columnList);
		}
		
		/// <summary>
		/// Factory method to create a <see cref="PartitionCellId"/> for a cell span given a collection of row
		/// descriptors and a collection of column descriptors.
		/// </summary>
		/// <returns>A <see cref="PartitionCellId"/> representing the cell span including the cells of the given collections.</returns>
		public virtual PartitionCellId CreateCellSpanId(ICollection<object> rowList, ICollection<object> columnList)
		{
			return new PartitionCellId(rowList, columnList);
		}
		
		/// <summary>
		/// Factory method to create a <see cref="PartitionCellId"/> for a cell span.
		/// </summary>
		/// <param name="fromRow">row to start from</param>
		/// <param name="fromCol">column to start from</param>
		/// <param name="toRow">row to end in</param>
		/// <param name="toCol">column to end in</param>
		/// <returns>
		/// A <see cref="PartitionCellId"/> representing the cell range with the cell at
		/// <paramref name="fromRow"/> and <paramref name="fromCol"/> as its top left
		/// and the cell at <paramref name="toRow"/> and <paramref name="toCol"/> as its
		/// bottom right corner.
		/// </returns>
		public virtual PartitionCellId CreateCellSpanId(RowDescriptor fromRow, ColumnDescriptor fromCol, RowDescriptor toRow, ColumnDescriptor toCol)
		{
			return CreateCellSpanId(fromRow.Index, fromCol.Index, toRow.Index, toCol.Index);
		}
		
		/// <summary>
		/// Factory method to create a <see cref="PartitionCellId"/> for a row span.
		/// </summary>
		/// <returns>
		/// A <see cref="PartitionCellId"/> describing the cells of all columns in the specified row
		/// </returns>
		public virtual PartitionCellId CreateRowSpanId(int rowIndex)
		{
			// A row span covers every column, so the list of all columns is passed directly.
			YList rowList = new YList();
			rowList.Add(GetRow(rowIndex));
			return new PartitionCellId(rowList, GetColumnsInternal());
		}
		
		/// <summary>
		/// Returns the <see cref="PartitionGrid"/> registered for the given graph.
		/// </summary>
		/// <param name="graph">graph to get partition grid from</param>
		/// <returns>The <see cref="PartitionGrid"/> of the graph or
		/// <see langword="null"/> if there is none or no cell ids are registered</returns>
		public static PartitionGrid GetPartitionGrid(Graph graph)
		{
			// A grid is returned only when both the grid provider and the cell id provider are
			// registered; a grid without cell ids counts as no grid.
			IDataProvider pgp = graph.GetDataProvider(PartitionGridDpKey);
			IDataProvider pcip = graph.GetDataProvider(PartitionCellIdDpKey);
			if (pgp != null && pcip != null)
			{
				return (PartitionGrid) pgp.Get(graph);
			}
			return null;
		}
		
		/// <summary>
		/// Creates a new row and adds it to this grid.
		/// </summary>
		public virtual RowDescriptor AddRow()
		{
			// The new row's index is the current row count, so indices stay consecutive from 0
			// until a reordering assigns new ones.
			RowDescriptor r = new RowDescriptor(topRow.Count,this);
			topRow.Add(r);
			return r;
		}
		
		/// <summary>
		/// Creates a new column and adds it to this grid.
		/// </summary>
		public virtual ColumnDescriptor AddColumn()
		{
			// The new column's index is the current column count, so indices stay consecutive from
			// 0 until a reordering assigns new ones.
			ColumnDescriptor r = new ColumnDescriptor(topColumn.Count,this);
			topColumn.Add(r);
			return r;
		}
		
		/// <summary>
		/// Returns true if the graph has a partition grid with more than one row and
		/// its non-group nodes are placed in different rows.
		/// </summary>
		internal static bool HasMultipleRows(Graph graph)
		{
			PartitionGrid pg = GetPartitionGrid(graph);
			if (pg != null)
			{
				GroupingSupport grouping = new GroupingSupport(graph);
				//is there more than one row?
				if (pg.GetRowsInternal().Count > 1)
				{
					//are the nodes in different rows?
					int lastRow = -2;
					IDataProvider cell = graph.GetDataProvider(PartitionCellIdDpKey);
					for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
					{
						Node cur = nc.Node;
						if (grouping.IsGroupNode(cur))
						{
							continue;
						}
						PartitionCellId pci = (PartitionCellId) cell.Get(cur);
						int curRow = pci != null ? pci.Row.Index : -1;
						// Two non-group nodes with different rows are enough to answer true, so
						// the loop stops early and the grouping support is released first.
						if (lastRow != -2 && lastRow != curRow)
						{
							grouping.Dispose();
							return true;
						}
						lastRow = curRow;
					}
				}
				// Reached when all non-group nodes share one row or there is at most one row; the
				// grouping support must still be released.
				grouping.Dispose();
			}
			return false;
		}
		
		/// <summary>
		/// Gets the row with the specified index.
		/// </summary>
		/// <param name="index">row index</param>
		/// <returns>The descriptor representing the specified row</returns>
		public virtual RowDescriptor GetRow(int index)
		{
			// The lookup compares each descriptor's Index and not its list position, because
			// reordering changes indices without moving descriptors in the list; it returns null
			// for an unknown index.
			ICursor ic = topRow.Cursor();
			while (ic.Ok)
			{
				RowDescriptor rd = (RowDescriptor) ic.Current;
				if (rd.Index == index)
				{
					return rd;
				}
				ic.Next();
			}
			return null;
		}
		
		/// <summary>
		/// Gets the column with the specified index.
		/// </summary>
		/// <param name="index">column index</param>
		/// <returns>The descriptor representing the specified column</returns>
		public virtual ColumnDescriptor GetColumn(int index)
		{
			// The lookup compares each descriptor's Index and not its list position, because
			// reordering changes indices without moving descriptors in the list; it returns null
			// for an unknown index.
			ICursor ic = topColumn.Cursor();
			while (ic.Ok)
			{
				ColumnDescriptor cd = (ColumnDescriptor) ic.Current;
				if (cd.Index == index)
				{
					return cd;
				}
				ic.Next();
			}
			return null;
		}
		
		/// <summary>
		/// Gets the rows of this grid.
		/// </summary>
		public IEnumerable<RowDescriptor> Rows => topRow.Cast<RowDescriptor>();

        internal virtual YList GetRowsInternal()
		{
			return topRow;
		}
		
		/// <summary>
		/// Gets the columns of this grid.
		/// </summary>
		public IEnumerable<ColumnDescriptor> Columns => topColumn.Cast<ColumnDescriptor>();

        internal virtual YList GetColumnsInternal()
		{
			return topColumn;
		}

	    /// <summary>
	    /// Creates a cell id for the given row and column descriptors.
	    /// </summary>
	    /// <param name="rowDescriptor">The given row descriptor.</param>
	    /// <param name="columnDescriptor">The given column descriptor.</param>
	    /// <returns>The cell id for the specified arguments.</returns>
	    /// <exception cref="ArgumentException">Thrown if either of the arguments is null.</exception>
	    public virtual PartitionCellId CreateCellId(RowDescriptor rowDescriptor, ColumnDescriptor columnDescriptor)
	    {
	        if (rowDescriptor == null)
	        {
	            throw new ArgumentException("RowDescriptor is null!");
	        }
	        if (columnDescriptor == null)
	        {
	            throw new ArgumentException("ColumnDescriptor is null!");
	        }
	        return new PartitionCellId(rowDescriptor, columnDescriptor);
	    }

	    /// <summary>
	    /// Creates a <see cref="PartitionCellId"/> with the given row and column indices.
	    /// </summary>
	    /// <param name="rowIndex">The given row index.</param>
	    /// <param name="columnIndex">The given column index.</param>
	    /// <returns>The cell id for the specified arguments.</returns>
	    /// <exception cref="ArgumentException">Thrown if there is no row or column with the given index.</exception>
	    public virtual PartitionCellId CreateCellId(int rowIndex, int columnIndex)
		{
		    // Both lookups run before any check, so an unknown row index is reported even when the
		    // column index is also unknown.
		    RowDescriptor rd = GetRow(rowIndex);
		    ColumnDescriptor cd = GetColumn(columnIndex);
		    if (rd == null)
			{
				throw new System.ArgumentException("No row with index " + rowIndex);
			}
			if (cd == null)
			{
				throw new System.ArgumentException("No column with index " + columnIndex);
			}
			return new PartitionCellId(rd, cd);
		}
		
		/// <summary>
		/// Does reordering of the rows.
		/// </summary>
		internal virtual void  OptimizeRows(Graph graph)
		{
			if (optimizeRowOrder)
				Permute(graph, true);
		}

		/// <summary>
		/// Does reordering of the columns.
		/// </summary>
		internal virtual void  OptimizeColumns(Graph graph)
		{
			if (optimizeColumnOrder)
				Permute(graph, false);
		}

		/// <summary>
		/// Sets the positions of this grid after a transition to another orientation.
		/// </summary>
		public virtual void  FinalizeOrientationChange(OrientationLayout orientationLayouter)
		{
			// Columns take the X coordinate and rows the Y coordinate of the fully transformed
			// point, undoing the swap made in PrepareOrientationChange.
			bool horizontal = orientationLayouter.HorizontalOrientation;
			ICursor columnsIt = GetColumnsInternal().Cursor();
			while (columnsIt.Ok)
			{
				ColumnDescriptor column = (ColumnDescriptor) columnsIt.Current;
				YPoint p = orientationLayouter.CompleteTransform(CreateColumnPoint(column, horizontal));
				column.ComputedPosition = p.X;
				columnsIt.Next();
			}
			ICursor rowsIt = GetRowsInternal().Cursor();
			while (rowsIt.Ok)
			{
				RowDescriptor row = (RowDescriptor) rowsIt.Current;
				YPoint p = orientationLayouter.CompleteTransform(CreateRowPoint(row, horizontal));
				row.ComputedPosition = p.Y;
				rowsIt.Next();
			}
		}
		
		/// <summary>
		/// Sets the positions of this grid in another orientation.
		/// </summary>
		public virtual void  PrepareOrientationChange(OrientationLayout orientationLayouter)
		{
			bool horizontal = orientationLayouter.HorizontalOrientation;
			ICursor columnsIt = GetColumnsInternal().Cursor();
			while (columnsIt.Ok)
			{
				ColumnDescriptor column = (ColumnDescriptor) columnsIt.Current;
				// In a horizontal orientation rows and columns trade axes, so a column's
				// transformed position is read from Y and a row's from X.
				YPoint p = orientationLayouter.PrepareTransform(CreateColumnPoint(column, horizontal));
				column.ComputedPosition = horizontal?p.Y:p.X;
				columnsIt.Next();
			}
			ICursor rowsIt = GetRowsInternal().Cursor();
			while (rowsIt.Ok)
			{
				RowDescriptor row = (RowDescriptor) rowsIt.Current;
				YPoint p = orientationLayouter.PrepareTransform(CreateRowPoint(row, horizontal));
				row.ComputedPosition = horizontal?p.X:p.Y;
				rowsIt.Next();
			}
		}

        private static YPoint CreateColumnPoint(ColumnDescriptor column, bool hor)
        {
            // In a horizontal orientation a column's position lies on the Y axis; the other
            // coordinate is 0 and is not read back.
            if (hor)
            {
                return new YPoint(0, column.ComputedPosition);
            }
            return new YPoint(column.ComputedPosition, 0);
        }

        private static YPoint CreateRowPoint(RowDescriptor rowdescriptor, bool hor)
        {
            // In a horizontal orientation a row's position lies on the X axis; the other
            // coordinate is 0 and is not read back.
            if (hor)
            {
                return new YPoint(rowdescriptor.ComputedPosition, 0);
            }
            return new YPoint(0, rowdescriptor.ComputedPosition);
        }

        /// <summary>
        /// Does reordering of the rows or columns, depending on the given argument.
        /// </summary>
        private void Permute(Graph graph, bool doRows)
		{
		    // Without cell ids there is nothing to reorder, and the indices stay as they are.
		    IDataProvider idp = graph.GetDataProvider(PartitionCellIdDpKey);
			if (idp != null)
			{
				// Every node of one row or column shares a single swimlane representative, so the
				// swimlane arrangement moves whole rows or columns. Only the first cell of a
				// spanning id is used.
				INodeMap nodeMap = graph.CreateNodeMap();
				IDictionary clusters = new Hashtable();
				YList swimlanes = new YList();
				bool rowsRearranged = false;
				for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node cur = nc.Node;
					PartitionCellId pci = (PartitionCellId) idp.Get(cur);
					if (pci != null)
					{
						if (doRows)
						{
							RowDescriptor rd = pci.Row;
							if (!clusters.Contains(rd))
							{
								swimlanes.Add(rd);
								// The representative may be moved only when the row's index is not
								// fixed.
								Swimlanes.SwimlaneRepresentative swimlane = new Swimlanes.SwimlaneRepresentative(0, !rd.IndexFixed);
								nodeMap.Set(cur, swimlane);
								clusters[rd] = swimlane;
							}
							else
							{
								Swimlanes.SwimlaneRepresentative swimlane = (Swimlanes.SwimlaneRepresentative) clusters[rd];
								nodeMap.Set(cur, swimlane);
							}
							// Despite its name, this flag is also used for columns; reordering is
							// skipped entirely when every occupied row or column is fixed.
							rowsRearranged = rowsRearranged || !rd.IndexFixed;
						}
						else
						{
							ColumnDescriptor cd = pci.Column;
							if (!clusters.Contains(cd))
							{
								swimlanes.Add(cd);
								Swimlanes.SwimlaneRepresentative swimlane = new Swimlanes.SwimlaneRepresentative(0, !cd.IndexFixed);
								nodeMap.Set(cur, swimlane);
								clusters[cd] = swimlane;
							}
							else
							{
								Swimlanes.SwimlaneRepresentative swimlane = (Swimlanes.SwimlaneRepresentative) clusters[cd];
								nodeMap.Set(cur, swimlane);
							}
							rowsRearranged = rowsRearranged || !cd.IndexFixed;
						}
					}
				}
				if (rowsRearranged)
				{
					if (doRows)
                    {
						// The sort puts free descriptors before fixed ones, and free ones keep
						// their order by current index. The sorted order gives the starting
						// swimlane positions.
						swimlanes.Sort(new RowOrderComparer());
                    }
					else
                    {
						swimlanes.Sort(new ColumnOrderComparer());
                    }
					int pos = 0;
					ICursor ic = swimlanes.Cursor();
					while (ic.Ok)
					{
						((Swimlanes.SwimlaneRepresentative) clusters[ic.Current]).SwimlanePos = pos++;
						ic.Next();
					}
					// 5 is the value passed as the swimlane spacing argument; all edge directions
					// are taken into account when arranging.
					Swimlanes.ArrangeSwimlanes(graph, nodeMap, 5, SwimlanesMode.AllEdgeDirections);
					// Rows or columns that hold no node get the indices after the occupied ones,
					// in list order. For example, with 3 occupied rows the empty ones become 3, 4
					// and so on.
					int firstFreeIndex = swimlanes.Count;
					if (doRows)
					{
						ICursor rc = GetRowsInternal().Cursor();
						while (rc.Ok)
						{
							RowDescriptor rd = (RowDescriptor) rc.Current;
							Swimlanes.SwimlaneRepresentative swimlane = (Swimlanes.SwimlaneRepresentative) clusters[rd];
							if (swimlane != null)
							{
								rd.SetIndex(swimlane.SwimlanePos);
							}
							else
							{
								rd.SetIndex(firstFreeIndex++);
							}
							rc.Next();
						}
					}
					else
					{
						ICursor rc = GetColumnsInternal().Cursor();
						while (rc.Ok)
						{
							ColumnDescriptor rd = (ColumnDescriptor) rc.Current;
							Swimlanes.SwimlaneRepresentative swimlane = (Swimlanes.SwimlaneRepresentative) clusters[rd];
							if (swimlane != null)
							{
								rd.SetIndex(swimlane.SwimlanePos);
							}
							else
							{
								rd.SetIndex(firstFreeIndex++);
							}
							rc.Next();
						}
					}
				}
				graph.DisposeNodeMap(nodeMap);
			}
		}
		
		private YList topRow;
		private YList topColumn;

	    /// <summary>
	    /// Both reorderings are enabled by default, but they change nothing while every descriptor
	    /// keeps its default fixed index.
	    /// </summary>
	    private bool optimizeColumnOrder = true;
        private bool optimizeRowOrder = true;
	    
	    private sealed class RowOrderComparer : IComparer<object>
	    {
	        public RowOrderComparer()
	        {
	        }
	        /// <summary>
	        /// Compares two RowDescriptors
	        /// </summary>
	        public int Compare(object edge1, object edge2)
	        {
	            RowDescriptor rd1 = (RowDescriptor) edge1;
	            RowDescriptor rd2 = (RowDescriptor) edge2;
	            // Fixed descriptors sort after free ones; two fixed descriptors compare as equal,
	            // so their relative order depends on the sort.
	            if (rd1.IndexFixed)
	            {
	                if (rd2.IndexFixed)
	                {
	                    return 0;
	                }
	                else
	                {
	                    return 1;
	                }
	            }
	            else if (rd2.IndexFixed)
	            {
	                return -1;
	            }
	            // Both descriptors are free, so they are ordered by their current index.
	            return rd1.CompareTo(edge2);
	        }
	    }
	    
	    private sealed class ColumnOrderComparer : IComparer<object>
	    {
	        public ColumnOrderComparer()
	        {
	        }
	        /// <summary>
	        /// Compares two ColumnDescriptors
	        /// </summary>
	        public int Compare(object edge1, object edge2)
	        {
	            ColumnDescriptor cd1 = (ColumnDescriptor) edge1;
	            ColumnDescriptor cd2 = (ColumnDescriptor) edge2;
	            // Fixed descriptors sort after free ones; two fixed descriptors compare as equal,
	            // so their relative order depends on the sort.
	            if (cd1.IndexFixed)
	            {
	                if (cd2.IndexFixed)
	                {
	                    return 0;
	                }
	                else
	                {
	                    return 1;
	                }
	            }
	            else if (cd2.IndexFixed)
	            {
	                return -1;
	            }
	            // Both descriptors are free, so they are ordered by their current index.
	            return cd1.CompareTo(edge2);
	        }
	    }
	}
}
