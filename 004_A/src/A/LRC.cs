/*
 * Lays the partition grid out as a gap-free tiling of rectangles and registers each cell as an
 * area tagged with its cell id, column index and row index. ME has to run first: it sorts columns
 * and rows, derives each cell box from its predecessor and writes each row's and column's derived
 * start and size back into BE and O. QE then copies the cell data of the registered areas
 * containing a point onto that point.
 */
using System.Collections;

namespace A
{
    /// <summary>
    /// Registers the cells of the partition grid as areas so that each path point knows
    /// the grid cell, row and column it lies in.
    /// </summary>
    internal class LRC : RG
    {
        public LRC()
        {
        }

        public override void ME(AW context, OG areas)
        {
            base.ME(context, areas);
            // With no partition grid, no cell areas are registered and QE finds no cell data.
            VCE grid = VCE.CE(context.K);
            if (grid != null)
            {
                MBE columns = grid.O;
                MBE rows = grid.U;
                // The sort is required because every column and row after the first takes its
                // start from its predecessor, so out-of-order entries would produce overlapping or
                // misplaced cells.
                columns.XE(new ColumnComparer());
                rows.XE(new RowComparer());

                LCE previousColumn = null;
                int rowIndex = 0;
                int columnIndex = 0;

                for (HG columnIt = columns.HE(); columnIt.I;)
                {
                    LCE column = (LCE)columnIt.Z();
                    // Example: a first column with W = 0 and G = 100 starts at x = 0, and the next
                    // column starts at 0 + 100 = 100 whatever its own W is, so adjacent columns
                    // share a border.
                    double x = previousColumn != null ? previousColumn.BE + previousColumn.O : column.W;
                    double width = column.G;

                    ACE previousRow = null;
                    for (HG rowIt = rows.HE(); rowIt.I;)
                    {
                        ACE row = (ACE)rowIt.Z();
                        // Rows are recomputed for every column, but each pass yields the same y
                        // values because only BE and O are written and they are rebuilt in the
                        // same order.
                        double y = previousRow != null ? previousRow.BE + previousRow.O : row.G;
                        double height = row.W;

                        RCE cellId = grid.G(row, column);
                        JE.GE(new AY(x, y, width, height), new CellInfo(cellId, columnIndex, rowIndex));
                        row.BE = y;
                        row.O = height;
                        previousRow = row;
                        rowIndex++;
                    }

                    column.BE = x;
                    column.O = width;
                    previousColumn = column;
                    columnIndex++;
                    // Resetting the row counter makes each column number its rows from 0.
                    rowIndex = 0;
                }
            }
        }

        public override void QE(PW point)
        {
            // A point on a shared border can lie in several cells; each match overwrites the three
            // values, so the last matching entry decides.
            for (HG it = JE.W(point).HE(); it.I;)
            {
                SW entry = (SW)it.Z();
                if (!(entry.T is CellInfo))
                    continue;
                CellInfo info = (CellInfo)entry.T;
                point.V(EW.F, info.CellId);
                point.V(EW.V, info.RowIndex);
                point.V(EW.I, info.ColumnIndex);
            }
        }

        /// <summary>
        /// Orders columns ascending by W, and equal values compare as 0.
        /// </summary>
        private sealed class ColumnComparer : IComparer
        {
            public ColumnComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                double first = ((LCE)o1).W;
                double second = ((LCE)o2).W;
                if (first < second)
                    return -1;
                else if (first > second)
                    return +1;
                return 0;
            }
        }

        private sealed class RowComparer : IComparer
        {
            public RowComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                double first = ((ACE)o1).G;
                double second = ((ACE)o2).G;
                if (first < second)
                    return -1;
                else if (first > second)
                    return +1;
                return 0;
            }
        }

        /// <summary>
        /// Payload stored with each registered cell area and read back by QE.
        /// </summary>
        private class CellInfo
        {
            internal readonly int RowIndex;
            internal readonly int ColumnIndex;
            internal readonly RCE CellId;

            internal CellInfo(RCE cellId, int columnIndex, int rowIndex)
            {
                this.CellId = cellId;
                this.ColumnIndex = columnIndex;
                this.RowIndex = rowIndex;
            }
        }
    }
}
