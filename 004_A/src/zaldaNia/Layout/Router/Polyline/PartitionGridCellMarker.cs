using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// When the graph has a <see cref="PartitionGrid" />, stores with every new cell of the partition
  /// the index of the grid row and the grid column its center lies in, under
  /// <see cref="PartitionCellKeys.PartitionGridRowIndexKey" /> and
  /// <see cref="PartitionCellKeys.PartitionGridColumnIndexKey" />, and both together (row, column)
  /// under <see cref="PartitionCellKeys.PartitionGridCellIdKey" />.
  /// </summary>
  internal class PartitionGridCellMarker : GraphPartitionExtensionAdapter
  {
    private PartitionGrid grid;

    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      IDataProvider provider = configuration.Graph.GetDataProvider(PartitionGrid.PartitionGridDpKey);
      grid = provider != null ? provider.Get(null) as PartitionGrid : null;
    }

    public override void CleanUp()
    {
      base.CleanUp();
      grid = null;
    }

    public override void OnCellCreated(PartitionCell createdCell)
    {
      if (grid == null)
      {
        return;
      }
      YRectangle bounds = createdCell.Bounds;
      double x = bounds.X + bounds.Width / 2;
      double y = bounds.Y + bounds.Height / 2;
      int row = -1;
      foreach (RowDescriptor descriptor in grid.Rows)
      {
        double height = descriptor.ComputedHeight > 0 ? descriptor.ComputedHeight : descriptor.OriginalHeight;
        double position = descriptor.ComputedHeight > 0 ? descriptor.ComputedPosition : descriptor.OriginalPosition;
        if (y >= position && y <= position + height)
        {
          row = descriptor.Index;
          break;
        }
      }
      int column = -1;
      foreach (ColumnDescriptor descriptor in grid.Columns)
      {
        double width = descriptor.ComputedWidth > 0 ? descriptor.ComputedWidth : descriptor.OriginalWidth;
        double position = descriptor.ComputedWidth > 0 ? descriptor.ComputedPosition : descriptor.OriginalPosition;
        if (x >= position && x <= position + width)
        {
          column = descriptor.Index;
          break;
        }
      }
      if (row < 0 || column < 0)
      {
        return;
      }
      createdCell.PutData(PartitionCellKeys.PartitionGridRowIndexKey, row);
      createdCell.PutData(PartitionCellKeys.PartitionGridColumnIndexKey, column);
      createdCell.PutData(PartitionCellKeys.PartitionGridCellIdKey, new int[] { row, column });
    }
  }
}
