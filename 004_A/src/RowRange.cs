/// <summary>
/// Holds a pair of row indices and computes which partition-grid rows a node spans. GetRowRange
/// reads the graph's partition grid and the node's cell id from the graph's data provider. With no
/// grid it returns 0..0, with cells it returns their lowest and highest row index, and otherwise it
/// returns every row of the grid.
/// </summary>
internal class RowRange
{
    private readonly int min;
    private readonly int max;

    internal RowRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetMax()
    {
        return this.max;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetMin()
    {
        return this.min;
    }

    public static RowRange GetRowRange(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph layoutGraph)
    {
        zaldaNia.Layout.Grid.PartitionGrid grid = zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(layoutGraph);
        if (grid == null)
        {
            return new RowRange(0, 0);
        }
        else
        {
            zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) layoutGraph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey).Get(node);
            if (cellId != null && !CollectionExtensions.IsEmptyEnumerable(cellId.Cells))
            {
                // The bounds start at opposite extremes so the first cell sets both; cells in rows
                // 3 and 1 give 1..3.
                int minRow = int.MaxValue;
                int maxRow = int.MinValue;
                IToggleable iterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
                while (iterator.IsEnabled())
                {
                    int rowIndex = ((zaldaNia.Layout.Grid.PartitionCellId.Cell) iterator.GetValue()).Row.Index;
                    minRow = System.Math.Min(minRow, rowIndex);
                    maxRow = System.Math.Max(maxRow, rowIndex);
                }

                return new RowRange(minRow, maxRow);
            }
            else
            {
                // A node without cells spans all rows, so 4 rows give 0..3; an empty grid gives
                // 0..-1.
                return new RowRange(0, grid.GetRowsInternal().Count - 1);
            }
        }
    }
}
