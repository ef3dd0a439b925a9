using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Grid
{
    /// <summary>
    /// Identifies the cell or the range of cells of a <see cref="PartitionGrid"/>
    /// to which a node belongs.
    /// </summary>
    public class PartitionCellId
    {
        /// <summary>
        /// Creates a PartitionCellId that represents a single cell.
        /// </summary>
        /// <param name="rowDescriptor">
        /// The row descriptor for this id to use.
        /// </param>
        /// <param name="columnDescriptor">
        /// The column descriptor for this id to use.
        /// </param>
        internal PartitionCellId(RowDescriptor rowDescriptor, ColumnDescriptor columnDescriptor)
        {
            _cells = new ObjectArrayList();
            _cells.Add(new Cell(rowDescriptor, columnDescriptor));
            _isSpanning = false;
        }
        
        /// <summary>
        /// Creates a PartitionCellId that takes up several cells.
        /// </summary>
        /// <param name="rowList">
        /// The range of row descriptors
        /// </param>
        /// <param name="columnList">
        /// The range of column descriptors
        /// </param>
        internal PartitionCellId(ICollection<object> rowList, ICollection<object> columnList)
        {
            _cells = new ObjectArrayList();
            // The product of both lists is built: 2 rows and 3 columns give 6 cells. An empty list
            // on either side leaves no cells, and Row and Column then fail.
            foreach (ColumnDescriptor column in columnList)
            {
                foreach (RowDescriptor row in rowList)
                {
                    _cells.Add(new Cell(row, column));
                }
            }
            // make sure that the cells are always sorted
            CellCollectionHelper.Sort(_cells);
            // Any id made from lists counts as spanning, even one that covers a single cell, so it
            // is never equal to the id from the single-cell constructor.
            _isSpanning = true;
        }
        
        /// <summary>
        /// Returns the cells associated with this id, sorted primarily by row and secondarily
        /// by column.
        /// </summary>
        public virtual IEnumerable<Cell> Cells
        {
            get
            {
                return _cells.Cast<Cell>();
            }
        }
        
        /// <summary>
        /// Returns whether or not this id represents several cells rather than a single one.
        /// </summary>
        public virtual bool IsSpanning
        {
            get
            {
                return _isSpanning;
            }
        }
        
        /// <summary>
        /// Returns the row of the first cell of this id.
        /// </summary>
        public virtual RowDescriptor Row
        {
            get
            {
                // The cells are sorted by row index, then column index, so this is the top-left
                // cell. Indices change when rows are reordered, so this holds only for the order
                // at construction time.
                return ((Cell) _cells[0]).row;
            }
        }
        
        /// <summary>
        /// Returns the column of the first cell of this id.
        /// </summary>
        public virtual ColumnDescriptor Column
        {
            get
            {
                return ((Cell) _cells[0]).column;
            }
        }
        
        /// <summary>
        /// Two ids are equal if they have the same spanning state and equal cells.
        /// </summary>
        public override bool Equals(System.Object other)
        {
            if (this == other)
                return true;
            if (other == null || this.GetType() != other.GetType())
                return false;
            PartitionCellId pci = (PartitionCellId) other;
            if (_isSpanning != pci._isSpanning)
                return false;
            // Equality depends on how the cell list compares; equal cells in the same order are
            // required for two ids to match.
            if (_cells != null?!_cells.Equals(pci._cells):pci._cells != null)
                return false;
            return true;
        }
        
        /// <summary>
        /// Returns the hashcode of this id.
        /// </summary>
        public override int GetHashCode()
        {
            int result;
            result = (_cells != null?_cells.GetHashCode():0);
            // 31 mixes the cell hash with the spanning flag, in line with Equals, which checks
            // both.
            result = 31 * result + (_isSpanning?1:0);
            return result;
        }
        
        /// <summary>
        /// A cell of a <see cref="PartitionGrid"/>, given by a
        /// <see cref="RowDescriptor"/> and a <see cref="ColumnDescriptor"/>.
        /// </summary>
        /// <remarks>
        /// Instances are immutable and may thus be shared among different
        /// <see cref="PartitionCellId"/> instances.
        /// </remarks>
        public sealed class Cell : IComparable
        {
            /// <summary>
            /// Gets the row descriptor of this cell.
            /// </summary>
            public RowDescriptor Row
            {
                get
                {
                    return row;
                }
                
            }
            /// <summary>
            /// Gets the column descriptor of this cell.
            /// </summary>
            public ColumnDescriptor Column
            {
                get
                {
                    return column;
                }
                
            }
            
            /// <summary>
            /// Compares cells by the row indices of their row descriptors as primary
            /// ordering criterion and the column indices of their column descriptors as secondary ordering
            /// criterion.
            /// </summary>
            public int CompareTo(System.Object target)
            {
                Cell targetcell = (Cell) target;
                // Ordering uses the current indices, so after a reordering an existing sorted cell
                // list may no longer be in order.
                int cmp = Comparers.CompareInts(row.Index, targetcell.row.Index);
                if (cmp != 0)
                    return cmp;
                return Comparers.CompareInts(column.Index, targetcell.column.Index);
            }
            
            /// <summary>
            /// Compares cells by comparing their row descriptors and column descriptors.
            /// </summary>
            public override bool Equals(System.Object other)
            {
                if (this == other)
                    return true;
                if (other == null || this.GetType() != other.GetType())
                    return false;
                Cell c = (Cell) other;
                // Descriptors are compared with their own Equals, and null descriptors are matched
                // only with null.
                if (column != null?!column.Equals(c.column):c.column != null)
                    return false;
                if (row != null?!row.Equals(c.row):c.row != null)
                    return false;
                return true;
            }
            
            /// <summary>
            /// Returns the hashcode of this cell.
            /// </summary>
            public override int GetHashCode()
            {
                int result;
                result = (row != null?row.GetHashCode():0);
                result = 31 * result + (column != null?column.GetHashCode():0);
                return result;
            }
            internal Cell(RowDescriptor rowDescriptor, ColumnDescriptor columnDescriptor)
            {
                this.row = rowDescriptor;
                this.column = columnDescriptor;
            }

            internal readonly RowDescriptor row;
            internal readonly ColumnDescriptor column;
        }

        private ObjectArrayList _cells;
        private readonly bool _isSpanning;
    }
}
