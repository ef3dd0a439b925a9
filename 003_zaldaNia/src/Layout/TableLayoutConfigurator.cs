/*
 * Flattens the top-level table group nodes of a graph into one PartitionGrid so that a grid-aware
 * layout can place them, then writes the resulting sizes back into the tables. Prepare runs in a
 * fixed order. LocalConfiguration collects the table nodes and classifies their descendants.
 * InitializeInsets flattens each table's stripe tree into leaf stripes that carry inherited
 * insets. PrepareColumns or PrepareRows merges those leaves into shared and per-table grid
 * stripes, PrepareGrid builds the descriptors and assigns each node a cell or cell span, and
 * PrepareCellSpans registers both on the graph. After the layout, Restore turns the computed grid
 * widths and heights back into original leaf sizes, and CleanUp reinstates the previously
 * registered mappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Graph.Styles;
using zaldaNia.Layout.Grid;
using zaldaNia.Utils;

namespace zaldaNia.Layout
{
  /// <summary>
  /// Hides the actual structure of a nested table structure and instead assigns each node the respective
  /// grid cell of a <see cref="PartitionGrid"/>.
  /// </summary>
  public class TableLayoutConfigurator
  {
    /// <summary>
    /// Node-to-cell assignments built by PrepareNodesPerCell. While the instance is prepared they
    /// are registered under the cell id key, and GetAssignedCellId reads them too.
    /// </summary>
    private IMapper<INode, PartitionCellId> oldMapper;
    /// <summary>
    /// The cell id mapper that was registered before Prepare, kept so RestoreMappers can put it
    /// back; null when there was none.
    /// </summary>
    private IMapper<INode, PartitionCellId> cellSpanMapper;
    /// <summary>
    /// The grid mapper that was registered before Prepare, kept for the same purpose as the cell id
    /// mapper above.
    /// </summary>
    private IMapper<object, PartitionGrid> gridMapper;

    /// <summary>
    /// Per-preparation state, rebuilt by each Prepare and dropped by CleanUp.
    /// </summary>
    private LocalConfiguration lc;

    /// <summary>
    /// Set only at the very end of a complete Prepare. The early returns for graphs without group
    /// nodes or tables leave it false, so Restore then does nothing but clean up.
    /// </summary>
    private bool prepared = false;

    /// <summary>
    /// Creates a new instance with default values.
    /// </summary>
    public TableLayoutConfigurator()
    {
      MinimumTableDistance = 50;
      Compaction = true;
    }


    /// <summary>
    /// Returns a read-only grid structure that represents the nested tables for a layout algorithm.
    /// </summary>
    /// <value>
    /// This property is initially <code>null</code> and will return a non-null value once the configurator
    /// has been <see cref="Prepare"/>d. After calling <see cref="Restore"/> or <see cref="CleanUp"/> this
    /// property will return <code>null</code> again.
    /// </value>
    [CanBeNull]
    public PartitionGrid Grid { get; private set; }

    /// <summary>
    /// Specifies the minimum distance between two nested tables.
    /// </summary>
    /// <value>
    /// Default is 50.0
    /// </value>
    public double MinimumTableDistance { get; set; }

    /// <summary>
    /// Specifies whether to make the generated layout more compact than the original sizes of the nested
    /// tables by taking into account the minimum sizes of rows and columns.
    /// </summary>
    /// <value>
    /// Default is <code>true</code>.
    /// </value>
    public bool Compaction { get; set; }

    /// <summary>
    /// Specifies whether the configurator assumes a horizontal layout of the nested tables or their root
    /// groups, respectively.
    /// </summary>
    /// <value>
    /// Default is <code>false</code>.
    /// </value>
    public bool HorizontalLayout { get; set; }

    /// <summary>
    /// Specifies whether the configurator tries to deduce the layout structure from the original node
    /// positions of the sketch.
    /// </summary>
    /// <value>
    /// Default is <code>false</code>.
    /// </value>
    public bool FromSketch { get; set; }


    /// <summary>
    /// Prepares the given graph for a layout algorithm, i.e., after this method has been called the given graph
    /// instance has a grid structure specifying cell indices for group nodes that represent nested tables and
    /// all other nodes the original node positions have been saved for use with <see cref="Restore"/>.
    /// </summary>
    /// <param name="graph">The graph from which to remove the nested table structure.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="graph"/> is <code>null</code>.</exception>
    public virtual void Prepare([NotNull] IGraph graph)
    {
      if (graph == null)
        throw new ArgumentNullException("graph");

      // A second Prepare is rejected until CleanUp or Restore clears the flag. Without this check,
      // PrepareCellSpans would save this instance's own registrations as the previous mappers.
      if (prepared)
        throw new ArgumentException("Instance already prepared. Call Cleanup first.");

      // Without group nodes no node can carry a table, so nothing is prepared and Grid stays null.
      if (!graph.GetGroupingSupport().HasGroupNodes())
        return;

      // The constructor fills the table list and the node classifications, sorting the tables when
      // FromSketch is set.
      lc = new LocalConfiguration(graph, this);

      // lc stays assigned on this return, but prepared remains false and CleanUp discards it.
      if (!lc.Tables.Any())
        return;
      
      // Flattening must come first, because PrepareRows and PrepareColumns read the flat tables
      // and stripe mappings it creates.
      foreach (ITable table in lc.Tables)
        InitializeInsets(table);
      
      // With HorizontalLayout every table gets its own consecutive range of rows and all tables
      // share the columns; otherwise each table gets its own range of columns and the rows are
      // shared.
      if (HorizontalLayout)
        PrepareRows();
      else
        PrepareColumns();

      // Grid dimensions and start indices come from the stripe lists built in the previous step.
      PrepareGrid(graph);

      // The grid and the cell assignments are registered on the graph only once both are complete.
      PrepareCellSpans(graph);

      prepared = true;
    }

    /// <summary>
    /// Builds a grid with one extra stripe after all table stripes: a trailing column in the
    /// vertical case, a trailing row in the horizontal case. Nodes outside every table are
    /// collected there. Example: two tables with 3 and 2 leaf columns plus one spacer give 6
    /// entries in lc.Columns, so the vertical grid has 7 columns and outside nodes go to column 6.
    /// </summary>
    private void PrepareGrid(IGraph graph)
    {
      if (HorizontalLayout)
      {
        // Row and column order optimization is switched off; the index arithmetic in this class
        // assumes that grid stripe i corresponds to entry i of lc.Rows or lc.Columns.
        PartitionGrid g = new PartitionGrid(lc.Rows.Count + 1, lc.Columns.Count)
        {
          OptimizeColumnOrder = false,
          OptimizeRowOrder = false
        };

        Grid = g;
      }
      else
      {
        PartitionGrid g = new PartitionGrid(lc.Rows.Count, lc.Columns.Count + 1)
        {
          OptimizeColumnOrder = false,
          OptimizeRowOrder = false
        };
        Grid = g;
      }

      // Receives an entry for every node except the non-empty group descendants of tables.
      oldMapper = new DictionaryMapper<INode, PartitionCellId>();

      if (HorizontalLayout)
      {
        PrepareGridForHorizontalLayout();
      }
      else
      {
        PrepareGridForVerticalLayout();
      }

      PrepareNodesPerCell(graph);
    }

    /// <summary>
    /// Assigns each node a cell according to its role. A table group node spans its own stripes
    /// across the whole shared range. A leaf or empty-group descendant gets the single cell under
    /// its center. A non-empty group descendant gets nothing, and every other node goes to the
    /// trailing stripe.
    /// </summary>
    private void PrepareNodesPerCell(IGraph graph)
    {
      // Index of the trailing extra stripe, which equals lc.Columns.Count in the vertical case and
      // lc.Rows.Count in the horizontal case.
      int tableOffset = HorizontalLayout ? Grid.GetRowsInternal().Count - 1 : Grid.GetColumnsInternal().Count - 1;
      
      foreach (INode node in graph.Nodes)
      {
        // Only top-level table group nodes are found here; their descendants are handled in the
        // else branch.
        var nodeTable = lc.GetTable(node);
        if (nodeTable != null)
        {
          var innerTable = lc.TableMapping[nodeTable];
          // In the horizontal case ColumnsPerTable holds the index of the table's first row, so
          // the span's rows start there.
          var startRow = HorizontalLayout ? lc.ColumnsPerTable[innerTable] : 0;
          var endRow = HorizontalLayout ? startRow + innerTable.RootRow.ChildRows.Count() - 1 : lc.Rows.Count - 1;
          var startColumn = HorizontalLayout ? 0 : lc.ColumnsPerTable[innerTable];
          var endColumn = HorizontalLayout ? lc.Columns.Count - 1 : startColumn + innerTable.RootColumn.ChildColumns.Count() - 1;
          // Vertical example: a table whose leaves start at column 4, with 3 leaf columns and 5
          // shared rows, spans rows 0 to 4 and columns 4 to 6.
          oldMapper[node] = Grid.CreateCellSpanId(startRow, startColumn, endRow, endColumn);
        }
        else
        {
          // Table descendants are placed by their geometry. A node that is neither a table node
          // nor a descendant goes to the trailing stripe at index 0 of the other axis, unless it
          // is a non-empty group inside a table.
          var tableParent = lc.GetTableParent(node);
          if (tableParent != null)
          {
            // Both lookups already return absolute grid indices, because each adds the table's
            // start offset on the axis where the table owns its stripes.
            var row = GetCorrespondingRowIdx(node, tableParent);
            var col = GetCorrespondingColumnIdx(node, tableParent);
            if (row < 0 || col < 0)
              throw new ArgumentException("Found no row or column for node!! " + node);
            oldMapper[node] = Grid.CreateCellId(row, col);
          }
          else if (!lc.HandledByCellSpans(node))
            oldMapper[node] = HorizontalLayout ? Grid.CreateCellId(tableOffset,0) : Grid.CreateCellId(0, tableOffset);
        }
      }
    }
    
    /// <summary>
    /// Copies lc.Rows and lc.Columns into grid descriptors, laying them out from the top-left
    /// corner of the first table in lc.Tables. Original and computed sizes include ExtraSize, while
    /// the running position advances by Size alone. Example: rows with Size 40 and 60, the first
    /// with ExtraSize 10, and a table at Y 100 give row 0 at 100 with height 50 and row 1 at 140
    /// with height 60.
    /// </summary>
    private void PrepareGridForVerticalLayout()
    {
      var currentRow = 0;
      var currentColumn = 0;

      // With FromSketch the tables are sorted by center X in this case, so this is the table whose
      // center is furthest left.
      var tableLayout = lc.GetTableNode(lc.Tables.First()).Layout;

      double rowPosition = tableLayout.Y;
      RowDescriptor lastRow = null;
      foreach (var rowInfo in lc.Rows)
      {
        lastRow = Grid.GetRow(currentRow);
        lastRow.MinimumHeight = rowInfo.MinimumSize;
        lastRow.TopInset = rowInfo.Insets.Top;
        lastRow.BottomInset = rowInfo.Insets.Bottom;
        lastRow.OriginalPosition = rowPosition;
        lastRow.ComputedPosition = rowPosition;
        lastRow.OriginalHeight = rowInfo.Size + rowInfo.ExtraSize;
        lastRow.ComputedHeight = rowInfo.Size + rowInfo.ExtraSize;
        rowPosition += rowInfo.Size;
        ++currentRow;
      }

      // lastRow is null only when lc.Rows is empty.
      if (lastRow != null)
      {
        // The largest accumulated bottom inset among all tables is added to the last shared row,
        // as both its bottom inset and its minimum height, so every table's bottom inset fits
        // below the shared rows.
        double tableInsets = lc.AccumulatedTables.Aggregate(0.0, (e, t) => Math.Max(e, t.GetAccumulatedInsets().Bottom));
        lastRow.BottomInset += tableInsets;
        lastRow.MinimumHeight += tableInsets;
      }

      var columnPosition = tableLayout.X;
      foreach (var columnInfo in lc.Columns)
      {
        var cd = Grid.GetColumn(currentColumn);
        cd.MinimumWidth = columnInfo.MinimumSize;
        cd.LeftInset = columnInfo.Insets.Left;
        cd.RightInset = columnInfo.Insets.Right;
        cd.OriginalPosition = columnPosition;
        cd.ComputedPosition = columnPosition;
        cd.OriginalWidth = columnInfo.Size + columnInfo.ExtraSize;
        cd.ComputedWidth = columnInfo.Size + columnInfo.ExtraSize;
        columnPosition += columnInfo.Size;
        ++currentColumn;
      }
      // The trailing column for outside nodes gets only a position, directly after the last table
      // column; its sizes and insets stay as the grid created them.
      var lastColumn = Grid.GetColumn(lc.Columns.Count);
      lastColumn.OriginalPosition = columnPosition;
      lastColumn.ComputedPosition = columnPosition;
    }

    /// <summary>
    /// Mirror image of the vertical case. Columns are shared and start at the first table's X, the
    /// last column receives the largest accumulated right inset, and the trailing extra row is
    /// positioned after the last table row.
    /// </summary>
    private void PrepareGridForHorizontalLayout()
    {
      var currentRow = 0;
      var currentColumn = 0;

      var tableLayout = lc.GetTableNode(lc.Tables.First()).Layout;

      double columnPosition = tableLayout.X;
      ColumnDescriptor lastColumn = null;
      foreach (var columnInfo in lc.Columns)
      {
        lastColumn = Grid.GetColumn(currentColumn);
        lastColumn.MinimumWidth = columnInfo.MinimumSize;
        lastColumn.LeftInset = columnInfo.Insets.Left;
        lastColumn.RightInset = columnInfo.Insets.Right;
        lastColumn.OriginalPosition = columnPosition;
        lastColumn.ComputedPosition = columnPosition;
        lastColumn.OriginalWidth = columnInfo.Size + columnInfo.ExtraSize;
        lastColumn.ComputedWidth = columnInfo.Size + columnInfo.ExtraSize;
        columnPosition += columnInfo.Size;
        ++currentColumn;
      }

      if (lastColumn != null)
      {
        // Largest accumulated right inset over all tables, added as both right inset and minimum
        // width.
        double tableInsets = lc.AccumulatedTables.Aggregate(0.0, (e, t) => Math.Max(e, t.GetAccumulatedInsets().Right));
        lastColumn.RightInset += tableInsets;
        lastColumn.MinimumWidth += tableInsets;
      }

      double rowPosition = tableLayout.Y;
      foreach (var rowInfo in lc.Rows)
      {
        var rowDescriptor = Grid.GetRow(currentRow);
        rowDescriptor.MinimumHeight = rowInfo.MinimumSize;
        rowDescriptor.TopInset = rowInfo.Insets.Top;
        rowDescriptor.BottomInset = rowInfo.Insets.Bottom;
        rowDescriptor.OriginalPosition = rowPosition;
        rowDescriptor.ComputedPosition = rowPosition;
        rowDescriptor.OriginalHeight = rowInfo.Size + rowInfo.ExtraSize;
        rowDescriptor.ComputedHeight = rowInfo.Size + rowInfo.ExtraSize;
        rowPosition += rowInfo.Size;
        ++currentRow;
      }
      var trailingRowDescriptor = Grid.GetRow(lc.Rows.Count);
      trailingRowDescriptor.OriginalPosition = rowPosition;
      trailingRowDescriptor.ComputedPosition = rowPosition;
    }

    /// <summary>
    /// Replaces any grid mapper and cell id mapper already registered on the graph with this
    /// configurator's constant grid mapper and its cell assignment map. The previous mappers are
    /// kept for RestoreMappers.
    /// </summary>
    private void PrepareCellSpans(IGraph graph)
    {
      var mapperRegistry = graph.MapperRegistry;

      var dpKey = PartitionGrid.PartitionGridDpKey;
      gridMapper = mapperRegistry.GetMapper<object, PartitionGrid>(dpKey);
      if (gridMapper != null)
      {
        mapperRegistry.RemoveMapper(dpKey);
      }
      // Every item queried under the grid key receives the same Grid instance.
      mapperRegistry.CreateConstantMapper<object, PartitionGrid>(dpKey, Grid);

      var cellIdDpKey = PartitionGrid.PartitionCellIdDpKey;
      // The earlier cell id mapper is removed before oldMapper takes its key; RestoreMappers
      // reverses both steps.
      cellSpanMapper = mapperRegistry.GetMapper<PartitionCellId>(cellIdDpKey);
      if (cellSpanMapper != null)
      {
        mapperRegistry.RemoveMapper(cellIdDpKey);
      }
      mapperRegistry.AddMapper(cellIdDpKey, oldMapper);
    }

    /// <summary>
    /// Produces a flat Table that holds only the leaf columns and rows of the given table. Each
    /// leaf's size, minimum size and insets are widened by the insets of its ancestor stripes, and
    /// the original-to-flat mapping is recorded. Leaves are created in depth-first order of the
    /// stripe tree.
    /// </summary>
    private void InitializeInsets(ITable table)
    {
      var accumulated = new Table();
      // Root stripes pass on zero inherited insets; the table's own insets are copied onto the
      // flat table below instead.
      ConfigureColumns(table.RootColumn, accumulated, new InsetsD(0));
      ConfigureRows(table.RootRow, accumulated, new InsetsD(0));
      accumulated.Insets = table.Insets;
      lc.AddTableMapping(table, accumulated);
    }

    /// <summary>
    /// For a row the leading inset along its axis is the top one, for a column the left one;
    /// GetSecondInset returns the opposite side.
    /// </summary>
    private static double GetFirstInset(IStripe stripe)
    {
      return stripe is IRow ? stripe.Insets.Top : stripe.Insets.Left;
    }

    private static double GetSecondInset(IStripe stripe)
    {
      return stripe is IRow ? stripe.Insets.Bottom : stripe.Insets.Right;
    }

    private static double GetFarCrossInset(IStripe stripe)
    {
      // Returns the far side across the stripe: right for a row, bottom for a column.
      return stripe is IRow ? stripe.Insets.Right : stripe.Insets.Bottom;
    }

    /// <summary>
    /// Left for a row, top for a column, mirroring GetFarCrossInset.
    /// </summary>
    private static double GetNearCrossInset(IStripe stripe)
    {
      return stripe is IRow ? stripe.Insets.Left : stripe.Insets.Top;
    }

    /// <summary>
    /// Combines a stripe's own insets with the insets it inherits from its parent. The parent's
    /// cross-axis insets always pass on, while its leading inset passes only to the first child and
    /// its trailing inset only to the last. Example: three child rows, each with insets of 1 on
    /// every side, under a parent with accumulated insets left 2, top 8, right 3, bottom 6. The
    /// first child gets (3, 9, 4, 1), the middle one (3, 1, 4, 1) and the last (3, 1, 4, 7), in the
    /// order left, top, right, bottom.
    /// </summary>
    private static InsetsD Accumulate(IStripe stripe, InsetsD insets, bool first, bool last)
    {
      var firstInset = GetFirstInset(stripe);
      var secondInset = GetSecondInset(stripe);
      var nearCrossInset = GetNearCrossInset(stripe);
      var farCrossInset = GetFarCrossInset(stripe);
      
      if (stripe is IRow)
      {
        nearCrossInset += insets.Left;
        farCrossInset += insets.Right;
        if (first)
          firstInset += insets.Top;
        if (last)
          secondInset += insets.Bottom;
        // InsetsD takes left, top, right, bottom here, so a row returns its cross insets in the
        // left and right slots.
        return new InsetsD(nearCrossInset, firstInset, farCrossInset, secondInset);
      }

      nearCrossInset += insets.Top;
      farCrossInset += insets.Bottom;
      if (first)
        firstInset += insets.Left;
      if (last)
        secondInset += insets.Right;
      return new InsetsD(firstInset, nearCrossInset, secondInset, farCrossInset);
    }

    /// <summary>
    /// Size counterpart of the method above: the inherited leading inset is added to the first
    /// child and the trailing inset to the last, while middle stripes keep their size. Example: a
    /// leaf row of height 30 that is the only child of a parent with inherited top 8 and bottom 6
    /// becomes 44.
    /// </summary>
    private static double Accumulate(IStripe stripe, double size, InsetsD insets, bool first, bool last)
    {
      double result = size;
      if (stripe is IRow)
      {
        if (first)
          result += insets.Top;
        if (last)
          result += insets.Bottom;
      }
      else
      {
        if (first)
          result += insets.Left;
        if (last)
          result += insets.Right;
      }
      return result;
    }

    /// <summary>
    /// Walks the row tree depth first and creates one flat row per leaf. Each inner row's
    /// accumulated insets are passed down as its children's inheritance.
    /// </summary>
    private void ConfigureRows(IRow parentRow, Table parentTable, InsetsD input)
    {
      int counter = 0;
      var children = parentRow.GetChildStripes();
      // A single child is both first and last, so it inherits both the leading and the trailing
      // inset.
      int lastIndex = children.Count() - 1;
      foreach (IRow row in children)
      {
        // Computed for every child, leaf or not, because inner rows pass it on as input to the
        // recursion.
        var stripeInsets = Accumulate(row, input, counter == 0, counter == lastIndex);
        
        if (row.GetChildStripes().Any())
        {
          ConfigureRows(row, parentTable, stripeInsets);
        }
        else
        {
          var firstInset = GetFirstInset(row);
          var secondInset = GetSecondInset(row);
          var oldSize = row.GetSize();
          // The minimum never falls below the row's own top plus bottom inset. With Compaction
          // off, the current size serves as the minimum. Example: insets 5 and 5, actual minimum
          // 4, size 30 give 10 with Compaction and 30 without it.
          var minSize = Math.Max(firstInset + secondInset, Compaction ? row.GetActualMinSize() : oldSize);
          // Both sizes gain the same inherited edges, so the flat row still differs from the
          // original by exactly those insets.
          minSize = Accumulate(row, minSize, input, counter == 0, counter == lastIndex);
          oldSize = Accumulate(row, oldSize, input, counter == 0, counter == lastIndex);
          
          var newRow = parentTable.CreateRow();
          parentTable.SetSize(newRow, oldSize);
          parentTable.SetMinimumSize(newRow, minSize);
          parentTable.SetStripeInsets(newRow, stripeInsets);

          // Records only the inherited part: the input's left and right always, its top only for
          // the first child and its bottom only for the last. UpdateRowSizes subtracts this to
          // turn a grid height back into the original leaf height.
          var accumulatedInsets = new InsetsD(input.Left, counter == 0 ? input.Top : 0, input.Right, counter == lastIndex ? input.Bottom : 0);
          // Also links the flat row to its original, so PrepareRows and PrepareColumns can store
          // grid indices under the original stripe.
          lc.AddMappingFromOldToNew(newRow, row, accumulatedInsets);
        }
        counter++;
      }
    }

    /// <summary>
    /// Column counterpart of ConfigureRows, with left and right as the leading and trailing sides.
    /// </summary>
    private void ConfigureColumns(IColumn parentColumn, Table parentTable, InsetsD input)
    {
      int counter = 0;
      var children = parentColumn.GetChildStripes();
      int lastIndex = children.Count() - 1;
      foreach (IColumn column in children)
      {
        var stripeInsets = Accumulate(column, input, counter == 0, counter == lastIndex);
        if (column.GetChildStripes().Any())
        {
          ConfigureColumns(column, parentTable, stripeInsets);
        }
        else
        {
          var firstInset = GetFirstInset(column);
          var secondInset = GetSecondInset(column);
          var oldSize = column.GetSizeInternal();
          var minSize = Math.Max(firstInset + secondInset, Compaction ? column.GetActualMinSize() : oldSize);

          minSize = Accumulate(column, minSize, input, counter == 0, counter == lastIndex);
          oldSize = Accumulate(column, oldSize, input, counter == 0, counter == lastIndex);
          
          var newColumn = parentTable.CreateColumn();
          parentTable.SetSize(newColumn, oldSize);
          parentTable.SetMinimumSize(newColumn, minSize);
          parentTable.SetStripeInsets(newColumn, stripeInsets);

          // Left and right are inherited only by the first and last child, top and bottom always;
          // UpdateColumnSizes subtracts the horizontal part.
          var accumulatedInsets = new InsetsD(counter == 0 ? input.Left : 0, input.Top, counter == lastIndex ? input.Right : 0, input.Bottom);
          lc.AddMappingFromOldToNew(newColumn, column, accumulatedInsets);
        }
        counter++;
      }
    }

    /// <summary>
    /// Maps a node's center to a leaf column of its table by walking the flat columns from the
    /// table's left edge. The table's accumulated left inset counts toward the first column and its
    /// right inset toward the last. Each interval is open on the left and closed on the right.
    /// Example: widths 100 and 50 with insets left 10 and right 5 give (0,110] and (110,165]. A
    /// center 120 to the right of the table's edge selects column 1, which becomes 1 plus the start
    /// column in the vertical case.
    /// </summary>
    private int GetCorrespondingColumnIdx(INode node, ITable table)
    {
      var lcTable = lc.TableMapping[table];

      var tablePosition = lc.GetTableNode(table);
      var distanceFromTL = (node.Layout.GetCenter() - tablePosition.Layout.GetTopLeft());
      var xDistance = 0d;
      var i = 0;
      var insets = lcTable.GetAccumulatedInsets();
      var lastColumn = lcTable.RootColumn.ChildColumns.Count() - 1;
      
      foreach (var stripe in lcTable.RootColumn.ChildColumns)
      {
        var size = stripe.GetSizeInternal();
        if (i == 0)
          size += insets.Left;
        if (i == lastColumn)
          size += insets.Right;
        var newDistance = xDistance + size;
        if (distanceFromTL.X > xDistance && distanceFromTL.X <= newDistance)
          return HorizontalLayout ? i : i + lc.ColumnsPerTable[lcTable];
        ++i;
        xDistance = newDistance;
      }

      // A center at or left of the table edge, or beyond its last column, falls back to index 0
      // instead of failing.
      return 0;
    }

    /// <summary>
    /// Same scan along the vertical axis, using the top and bottom insets. The table's start offset
    /// applies only in the horizontal case, where each table owns its rows.
    /// </summary>
    private int GetCorrespondingRowIdx(INode node, ITable table)
    {
      var lcTable = lc.TableMapping[table];

      var tablePosition = lc.GetTableNode(table);
      var distanceFromTL = node.Layout.GetCenter() - tablePosition.Layout.GetTopLeft();
      var yDistance = 0d;
      var i = 0;
      var insets = lcTable.GetAccumulatedInsets();
      var lastRow = lcTable.RootRow.ChildRows.Count() - 1;
      
      foreach (var yStripe in lcTable.RootRow.ChildRows)
      {
        var size = yStripe.GetSize();
        if (i == 0)
          size += insets.Top;
        if (i == lastRow)
          size += insets.Bottom;
        var newDistance = yDistance + size;
        if (distanceFromTL.Y > yDistance && distanceFromTL.Y <= newDistance)
          return HorizontalLayout ? i + lc.ColumnsPerTable[lcTable] : i;
        ++i;
        yDistance = newDistance;
      }

      return 0;
    }

    /// <summary>
    /// Builds the stripes for the vertical case. Rows are shared: each table's i-th leaf row merges
    /// into lc.Rows[i], which keeps the larger minimum size and insets. Columns belong to single
    /// tables, which are appended in lc.AccumulatedTables order with spacer columns between them.
    /// Each table's first column index is stored in ColumnsPerTable.
    /// </summary>
    private void PrepareColumns()
    {
      var configs = lc.AccumulatedTables.ToList();
      // Tables with more rows come first, so the leading table creates the shared rows and later
      // tables merge into them. Example: with tables of 3 and 2 rows, the first adds rows 0 to 2
      // and the second merges into rows 0 and 1.
      configs.Sort((table1, table2) => table2.RootRow.ChildRows.Count().CompareTo(table1.RootRow.ChildRows.Count()));

      foreach (var table in configs)
      {
        var insets = table.GetAccumulatedInsets();
        int counter = 0;
        var children = table.RootRow.ChildRows;
        var count = children.Count();
        var lastRow = children.Last();
        foreach (var leafRow in children)
        {
          var isLast = leafRow == lastRow;
          // Leaf row i of every table maps to grid row i. The index is stored under the original
          // leaf stripe, which is the key GetRowDescriptor looks up.
          lc.AddIndex(lc.GetOldStripe(leafRow), counter);
          var minSize = leafRow.MinimumSize;
          if (counter < lc.Rows.Count)
          {
            var existingRow = lc.Rows.ElementAt(counter);
            // With Compaction off, a shorter table's last row whose minimum exceeds the shared one
            // has the minimum sizes of all shared rows below it subtracted, clamped at zero.
            // Example: a minimum of 80 with rows below of minimums 30 and 20 merges as 30.
            if (!Compaction)
            if (isLast && count < lc.Rows.Count && minSize > existingRow.MinimumSize)
            {
              var enlargement = 0.0;
              for (int i = counter + 1; i < lc.Rows.Count; ++i)
              {
                enlargement += lc.Rows[i].MinimumSize;
              }
              minSize = Math.Max(0, minSize - enlargement);
            }
            double topInset;
            if (counter == 0)
            {
              // Row 0 also carries the table's accumulated top inset in its minimum size, top
              // inset and ExtraSize. ExtraSize is overwritten by each table, so the value from the
              // last table merged into this row remains.
              existingRow.MinimumSize = Math.Max(existingRow.MinimumSize, minSize + insets.Top);
              var old = existingRow.Insets.Top;
              topInset = Math.Max(old, leafRow.Insets.Top + insets.Top);
              existingRow.ExtraSize = insets.Top;
            }
            else
            {
              existingRow.MinimumSize = Math.Max(existingRow.MinimumSize, minSize);
              topInset = Math.Max(existingRow.Insets.Top, leafRow.Insets.Top);
            }

            // Merging never changes the left and right insets of a shared row.
            existingRow.Insets = new InsetsD(
              existingRow.Insets.Left,
              topInset,
              existingRow.Insets.Right,
              Math.Max(existingRow.Insets.Bottom, leafRow.Insets.Bottom)
            );
          }
          else
          {
            // A row beyond the current shared count is created from this table's leaf. Only row 0
            // gets the table's top inset; the bottom inset is applied once for all tables in
            // PrepareGridForVerticalLayout.
            var row = new LocalConfiguration.Row
            {
              MinimumSize = minSize,
              Insets = leafRow.Insets,
              Size = leafRow.GetSize()
            };
            if (counter == 0)
            {
              row.MinimumSize = row.MinimumSize + insets.Top;
              row.Insets = row.Insets.GetEnlarged(new InsetsD(0.0, insets.Top, 0.0, 0.0));
              row.ExtraSize = insets.Top;
            }

            lc.Rows.Add(row);
          }

          counter++;
        }
      }

      IRectangle lastTable = null;
      foreach (var nestedTable in lc.AccumulatedTables)
      {
        var currentRect = lc.GetTableNode(lc.GetOriginalTable(nestedTable)).Layout;
        if (lastTable != null)
        {
          // The spacer width is the original horizontal gap between the two table nodes, but never
          // less than MinimumTableDistance. Example: a table from X 0 to 200 followed by one at X
          // 260 gives 60; overlapping tables give 50 with the default distance.
          var columnSpacer = currentRect.X - (lastTable.X + lastTable.Width);
          lc.Columns.Add(new LocalConfiguration.Column
            {
              MinimumSize = MinimumTableDistance,
              Size = Math.Max(columnSpacer, MinimumTableDistance)
            });
        }
        lastTable = currentRect;

        // Remember starting column
        lc.ColumnsPerTable[nestedTable] = lc.Columns.Count;
        var insets = nestedTable.GetAccumulatedInsets();
        
        int counter = 0;
        LocalConfiguration.Column lastColumn = null;
        foreach (var column in nestedTable.RootColumn.ChildColumns)
        {
          // Grid columns are indexed globally, so the current count is the absolute index this
          // leaf will take.
          lc.AddIndex(lc.GetOldStripe(column), lc.Columns.Count);
          
          var configured = new LocalConfiguration.Column
          {
            MinimumSize = column.MinimumSize,
            Insets = column.Insets,
            Size = column.GetSizeInternal()
          };
          
          lastColumn = configured;
          lc.Columns.Add(lastColumn);


          // The table's accumulated left inset widens its first column and the right inset its
          // last; with a single column both land on the same column. Unlike shared rows, this
          // extra space goes directly into Size rather than ExtraSize.
          if (counter == 0)
          {
            lastColumn.Insets = lastColumn.Insets.GetEnlarged(new InsetsD(insets.Left, 0, 0, 0));
            lastColumn.MinimumSize += insets.Left;
            lastColumn.Size = lastColumn.Size + insets.Left;
          }
          
          counter++;
        }
        // note insets for right inset
        if (lastColumn != null)
        {
          lastColumn.Insets = lastColumn.Insets.GetEnlarged(new InsetsD(0, 0, insets.Right, 0));
          lastColumn.MinimumSize += insets.Right;
          lastColumn.Size = lastColumn.Size + insets.Right;
        }
      }
    }

    /// <summary>
    /// Horizontal counterpart of PrepareColumns. Columns are shared and merged by index, in order
    /// of decreasing column count. Each table appends its own rows in lc.AccumulatedTables order,
    /// with spacer rows between tables. ColumnsPerTable then stores each table's first row index.
    /// </summary>
    private void PrepareRows()
    {
      var configs = lc.AccumulatedTables.ToList();
      configs.Sort((table1, table2) => table2.RootColumn.ChildColumns.Count().CompareTo(table1.RootColumn.ChildColumns.Count()));

      foreach (var table in configs)
      {
        var insets = table.GetAccumulatedInsets();
        int counter = 0;
        var children = table.RootColumn.ChildColumns;
        var count = children.Count();
        var lastColumn = children.Last();
        foreach (var leafColumn in children)
        {
          var isLast = leafColumn == lastColumn;
          lc.AddIndex(lc.GetOldStripe(leafColumn), counter);
          var minSize = leafColumn.MinimumSize;
          if (counter < lc.Columns.Count)
          {
            var existingColumn = lc.Columns[counter];
            // Same Compaction-off reduction as in PrepareColumns, using the minimum widths of the
            // shared columns to the right.
            if (!Compaction)
            if (isLast && count < lc.Columns.Count && minSize > existingColumn.MinimumSize)
            {
              var enlargement = 0.0;
              for (int i = counter + 1; i < lc.Columns.Count; ++i)
              {
                enlargement += lc.Columns[i].MinimumSize;
              }
              minSize = Math.Max(0, minSize - enlargement);
            }
            double leftInset;
            if (counter == 0)
            {
              existingColumn.MinimumSize = Math.Max(existingColumn.MinimumSize, minSize + insets.Left);
              var old = existingColumn.Insets.Left;
              leftInset = Math.Max(old, leafColumn.Insets.Left + insets.Left);
              existingColumn.ExtraSize = insets.Left;
            }
            else
            {
              existingColumn.MinimumSize = Math.Max(existingColumn.MinimumSize, minSize);

              leftInset = Math.Max(existingColumn.Insets.Left, leafColumn.Insets.Left);
            }

            existingColumn.Insets = new InsetsD(
              leftInset,
              existingColumn.Insets.Top,
              Math.Max(existingColumn.Insets.Right, leafColumn.Insets.Right),
              existingColumn.Insets.Bottom
            );
          }
          else
          {
            var column = new LocalConfiguration.Column
            {
              MinimumSize = minSize,
              Insets = leafColumn.Insets,
              Size = leafColumn.GetSizeInternal()
            };
            if (counter == 0)
            {
              column.MinimumSize = column.MinimumSize + insets.Left;
              column.Insets = column.Insets.GetEnlarged(new InsetsD(insets.Left, 0.0, 0.0, 0.0));
              column.ExtraSize = insets.Left;
            }

            lc.Columns.Add(column);
          }

          counter++;
        }
      }

      IRectangle lastTable = null;
      foreach (var nestedTable in lc.AccumulatedTables)
      {
        var currentRect = lc.GetTableNode(lc.GetOriginalTable(nestedTable)).Layout;
        if (lastTable != null)
        {
          // The spacer height is the vertical gap between consecutive table nodes, but at least
          // MinimumTableDistance.
          var rowSpacer = currentRect.Y - (lastTable.Y + lastTable.Height);
          lc.Rows.Add(new LocalConfiguration.Row
            {
              MinimumSize = MinimumTableDistance,
              Size = Math.Max(rowSpacer, MinimumTableDistance),
            });
        }
        lastTable = currentRect;

        // Remember starting row
        lc.ColumnsPerTable[nestedTable] = lc.Rows.Count;
        var insets = nestedTable.GetAccumulatedInsets();
        
        int counter = 0;
        LocalConfiguration.Row lastRow = null;
        foreach (var row in nestedTable.RootRow.ChildRows)
        {
          // Absolute grid row index this leaf will take.
          lc.AddIndex(lc.GetOldStripe(row), lc.Rows.Count);
          
          var configured = new LocalConfiguration.Row
          {
            MinimumSize = row.MinimumSize,
            Insets = row.Insets,
            Size = row.GetSize()
          };
          
          lastRow = configured;
          lc.Rows.Add(lastRow);


          if (counter == 0)
          {
            lastRow.Insets = lastRow.Insets.GetEnlarged(new InsetsD(0, insets.Top, 0, 0));
            lastRow.MinimumSize += insets.Top;
            lastRow.Size = lastRow.Size + insets.Top;
          }
          
          counter++;
        }
        // note insets for bottom inset
        if (lastRow != null)
        {
          lastRow.Insets = lastRow.Insets.GetEnlarged(new InsetsD(0, 0, 0, insets.Bottom));
          lastRow.MinimumSize += insets.Bottom;
          lastRow.Size = lastRow.Size + insets.Bottom;
        }
      }
    }

    /// <summary>
    /// True from the end of a complete Prepare until CleanUp.
    /// </summary>
    internal bool Prepared
    {
      get
      {
        return prepared;
      }
    }

    /// <summary>
    /// Restores the original nested table structure and positioning of the given graph.
    /// </summary>
    /// <param name="graph">The graph to be manipulated.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="graph">is <code>null</code>.</paramref></exception>
    public virtual void Restore([NotNull] IGraph graph)
    {
      if (graph == null)
        throw new ArgumentNullException("graph");

      // When unprepared nothing is written back, but CleanUp still runs.
      if (Prepared)
      {
        // All stripe size changes for every table form one compound edit, committed after the last
        // table.
        ICompoundEdit compoundEdit = graph.BeginEdit("Undo Automatic Table Layout", "Undo Automatic Table Layout");
        foreach (var table in lc.Tables)
        {
          RestoreTableLayout(table);
        }
        compoundEdit.Commit();
      }

      // After Restore the graph has its earlier mappers again and this instance can be prepared
      // anew.
      CleanUp(graph);
    }

    /// <summary>
    /// Removes the auxiliary mapper registrations from the given graph and invalidates this instance making it
    /// usable for preparing a new graph.
    /// </summary>
    /// <param name="graph">The graph to be manipulated.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="graph">is <code>null</code>.</paramref></exception>
    /// <seealso cref="Restore"/>
    public virtual void CleanUp([NotNull] IGraph graph)
    {
      if (graph == null)
        throw new ArgumentNullException("graph");

      // Must run before prepared is cleared, because RestoreMappers does nothing for an unprepared
      // instance.
      RestoreMappers(graph);

      Grid = null;

      oldMapper = null;
      lc = null;

      prepared = false;
    }

    private void RestoreMappers(IGraph graph)
    {
      // An unprepared instance never replaced any mapper, so there is nothing to undo.
      if (!Prepared)
      {
        return;
      }

      var mapperRegistry = graph.MapperRegistry;

      // This instance's registrations are removed unconditionally; any saved mapper is then
      // re-registered and forgotten.
      mapperRegistry.RemoveMapper(PartitionGrid.PartitionGridDpKey);
      if (gridMapper != null)
      {
        mapperRegistry.AddMapper(PartitionGrid.PartitionGridDpKey, gridMapper);
        gridMapper = null;
      }
      
      mapperRegistry.RemoveMapper(PartitionGrid.PartitionCellIdDpKey);
      if (cellSpanMapper != null)
      {
        mapperRegistry.AddMapper(PartitionGrid.PartitionCellIdDpKey, cellSpanMapper);
        cellSpanMapper = null;
      }
    }

    /// <summary>
    /// Rows first, then columns. Each step writes the leaf sizes and then recomputes the parent
    /// stripe sizes.
    /// </summary>
    private void RestoreTableLayout(ITable table)
    {
      RestoreRowLayout(table);
      RestoreColumnLayout(table);
    }

    /// <summary>
    /// Returns the original column lengths for the given layout of a nested table or its root group.
    /// </summary>
    /// <param name="originalTable">The original table used to configure this instance.</param>
    /// <param name="nodeLayout">The current position of the enclosing node.</param>
    /// <returns>The original lengths of the leaf columns.</returns>
    /// <exception cref="ArgumentNullException">If <paramref name="originalTable">is <code>null</code></paramref>.</exception>
    [NotNull]
    public virtual double[] GetColumnLayout([NotNull] ITable originalTable, RectD nodeLayout)
    {
      if (originalTable == null)
        throw new ArgumentNullException("originalTable");

      // When prepared, the sizes derive from the grid's computed widths; otherwise the original
      // leaf sizes are returned unchanged. The prepared result has one entry per flat leaf column,
      // in flattening order.
      if (Prepared)
      {
        var table = lc.TableMapping[originalTable];
        var insets = table.GetAccumulatedInsets();
        var result = new double[table.RootColumn.ChildColumns.Count()];
        UpdateColumnSizes(table, insets, result, nodeLayout);
        return result;
      }
      else
      {
        return originalTable.RootColumn.GetLeafStripes().Select(e => e.Size).ToArray();
      }
    }

    /// <summary>
    /// Returns the original row heights for the given layout of a nested table or its root group.
    /// </summary>
    /// <param name="originalTable">The original table used to configure this instance.</param>
    /// <param name="nodeLayout">The current position of the enclosing node.</param>
    /// <returns>The original heights of the leaf rows.</returns>
    /// <exception cref="ArgumentNullException">If <paramref name="originalTable">is <code>null</code></paramref>.</exception>
    [NotNull]
    public virtual double[] GetRowLayout([NotNull] ITable originalTable, RectD nodeLayout)
    {
      if (originalTable == null)
        throw new ArgumentNullException("originalTable");

      // Same branching as GetColumnLayout, using row heights.
      if (Prepared)
      {
        var table = lc.TableMapping[originalTable];
        var insets = table.GetAccumulatedInsets();
        var result = new double[table.RootRow.ChildRows.Count()];
        UpdateRowSizes(table, insets, result, nodeLayout);
        return result;
      }
      else
      {
        return originalTable.RootRow.GetLeafStripes().Select(e => e.Size).ToArray();
      }
    }

    /// <summary>
    /// Leaf sizes are matched by position: the i-th entry from GetColumnLayout goes to the i-th
    /// stripe of GetLeafStripes. Afterwards each top-level column's size is rebuilt from its
    /// leaves.
    /// </summary>
    private void RestoreColumnLayout(ITable table)
    {
      var columnSizes = GetColumnLayout(table, lc.GetTableNode(table).Layout.ToRectD());
      var i = 0;
      foreach (var stripe in table.RootColumn.GetLeafStripes())
      {
        table.SetSize(stripe, columnSizes[i]);
        ++i;
      }

      foreach (var stripe in table.RootColumn.ChildColumns)
      {
        AdaptSizes(stripe, table);
      }
    }

    /// <summary>
    /// Turns grid widths into original leaf widths by subtracting each leaf's inherited insets,
    /// plus the table's accumulated left and right insets at the two ends. Example, vertical case:
    /// start column 3, computed widths 120 and 80, inherited horizontal insets 0 and 4, accumulated
    /// insets left 10 and right 6 give 110 and 70.
    /// </summary>
    private void UpdateColumnSizes(ITable nestedTable, InsetsD accumulatedInsets, double[] output, RectD nodeLayout)
    {
      int counter = 0;
      int max = nestedTable.RootColumn.ChildColumns.Count() - 1;
      double accumulatedWidths = 0;
      if (HorizontalLayout)
      {
        foreach (var stripe in nestedTable.RootColumn.ChildColumns)
        {
          var descriptor = Grid.GetColumn(counter);
          var insets = lc.InsetsMapping[stripe];
          double value;
          // Shared columns: the last one takes whatever remains of the node's width after the
          // others, so the columns fill the node exactly. Example: node width 300 with earlier
          // widths summing to 220 leaves 80 before insets are subtracted.
          if (counter == max)
          {
            value = nodeLayout.Width - accumulatedWidths;
          }
          else
          {
            value = descriptor.ComputedWidth;
            accumulatedWidths += descriptor.ComputedWidth;
          }
          value -= insets.HorizontalInsets;

          if (counter == 0)
            value -= accumulatedInsets.Left;
          if (counter == max)
            value -= accumulatedInsets.Right;
          output[counter] = value;

          ++counter;
        }
      }
      else
      {
        foreach (var stripe in nestedTable.RootColumn.ChildColumns)
        {
          // In the vertical case each table owns its columns, so its leaves start at its stored
          // offset.
          var descriptor = Grid.GetColumn(counter + lc.ColumnsPerTable[nestedTable]);
          var insets = lc.InsetsMapping[stripe];
          var value = descriptor.ComputedWidth - insets.HorizontalInsets;

          if (counter == 0)
            value -= accumulatedInsets.Left;
          if (counter == max)
            value -= accumulatedInsets.Right;
          output[counter] = value;

          ++counter;
        }
      }
    }

    private void RestoreRowLayout(ITable table)
    {
      var rowSizes = GetRowLayout(table, lc.GetTableNode(table).Layout.ToRectD());
      var i = 0;
      foreach (var stripe in table.RootRow.GetLeafStripes())
      {
        table.SetSize(stripe, rowSizes[i]);
        ++i;
      }

      foreach (var stripe in table.RootRow.ChildRows)
      {
        AdaptSizes(stripe, table);
      }
    }

    /// <summary>
    /// Row counterpart of UpdateColumnSizes. In the horizontal case each table owns its rows from
    /// its ColumnsPerTable offset on. In the vertical case the rows are shared, and the last row
    /// takes the height of the node that is left over.
    /// </summary>
    private void UpdateRowSizes(ITable nestedTable, InsetsD accumulatedInsets, double[] output, RectD nodeLayout)
    {
      int counter = 0;
      double accumulatedHeights = 0;
      int max = nestedTable.RootRow.ChildRows.Count() - 1;
      if (HorizontalLayout)
      {
        foreach (var stripe in nestedTable.RootRow.ChildRows)
        {
          var descriptor = Grid.GetRow(counter + lc.ColumnsPerTable[nestedTable]);
          var insets = lc.InsetsMapping[stripe];
          var value = descriptor.ComputedHeight - insets.VerticalInsets;

          if (counter == 0)
            value -= accumulatedInsets.Top;
          if (counter == max)
            value -= accumulatedInsets.Bottom;
          output[counter] = value;

          ++counter;
        }
      }
      else
      {
        foreach (var stripe in nestedTable.RootRow.ChildRows)
        {
          var descriptor = Grid.GetRow(counter);
          var insets = lc.InsetsMapping[stripe];
          double value;
          if (counter == max)
          {
            value = nodeLayout.Height - accumulatedHeights;
          }
          else
          {
            value = descriptor.ComputedHeight;
            accumulatedHeights += descriptor.ComputedHeight;
          }
          value -= insets.VerticalInsets;

          if (counter == 0)
            value -= accumulatedInsets.Top;
          if (counter == max)
            value -= accumulatedInsets.Bottom;
          output[counter] = value;

          ++counter;
        }
      }
    }

    /// <summary>
    /// Sets each inner column's size to the sum of its leaves, bottom up, and returns the stripe's
    /// size; leaves keep the size already written. Example: an inner column over leaves of 110 and
    /// 70 becomes 180.
    /// </summary>
    private static double AdaptSizes(IColumn stripe, ITable table)
    {
      double result = 0;
      // Tests for at least one child without counting them all.
      if (stripe.ChildColumns.GetEnumerator().MoveNext())
      {
        foreach (var child in stripe.ChildColumns)
        {
          result += AdaptSizes(child, table);
        }
        table.SetSize(stripe, result);
      }
      else
      {
        result = stripe.GetSizeInternal();
      }
      return result;
    }

    /// <summary>
    /// Row counterpart of the column version above.
    /// </summary>
    private static double AdaptSizes(IRow stripe, ITable table)
    {
      double result = 0;
      if (stripe.ChildRows.GetEnumerator().MoveNext())
      {
        foreach (var child in stripe.ChildRows)
        {
          result += AdaptSizes(child, table);
        }
        table.SetSize(stripe, result);
      }
      else
      {
        result = stripe.GetSize();
      }
      return result;
    }

    /// <summary>
    /// Checks whether the configured graph's structure denotes a table for the given node.
    /// </summary>
    /// <param name="node">A node from the configured graph.</param>
    /// <returns>True, if the node denotes an original table, false otherwise.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    public bool IsTableNode([NotNull] INode node)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");
      // True only for top-level group nodes that carry a table, not for their descendants.
      return lc.GetTable(node) != null;
    }

    /// <summary>
    /// Returns the grid cell id corresponding to the given node.
    /// </summary>
    /// <param name="node">A node from the configured graph.</param>
    /// <returns>The id of the <see cref="PartitionGrid"/> cell computed for the given node.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    [CanBeNull]
    public PartitionCellId GetAssignedCellId([NotNull] INode node)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");

      // Reads the same map that is registered under the cell id key; non-empty group descendants
      // of tables have no entry in it.
      return oldMapper[node];
    }

    /// <summary>
    /// Returns the row descriptor that is assigned to the given leaf row.
    /// </summary>
    /// <param name="leafRow">The leaf row for which to return the associated descriptor.</param>
    /// <returns>The descriptor corresponding to the given row or null if the given row is not a leaf row.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    [CanBeNull]
    public RowDescriptor GetRowDescriptor([NotNull] IRow leafRow)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");

      // Indices are stored under original leaf stripes, so inner stripes and flat-table stripes
      // yield -1 and therefore null.
      var idx = lc.GetIndex(leafRow);
      return idx >= 0 && idx <= Grid.GetRowsInternal().Count - 1 ? Grid.GetRow(idx) : null;
    }

    /// <summary>
    /// Returns the column descriptor that is assigned to the given leaf column.
    /// </summary>
    /// <param name="leafColumn">The leaf column for which to return the associated descriptor.</param>
    /// <returns>The descriptor corresponding to the given column or null if the given column is not a leaf column.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    [CanBeNull]
    public ColumnDescriptor GetColumnDescriptor([NotNull] IColumn leafColumn)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");

      // Same lookup as GetRowDescriptor, checked against the grid's column count.
      var idx = lc.GetIndex(leafColumn);
      return idx >= 0 && idx <= Grid.GetColumnsInternal().Count - 1 ? Grid.GetColumn(idx) : null;
    }

    /// <summary>
    /// Returns the table node that is associated to the given node.
    /// </summary>
    /// <param name="node">A node from the configured graph.</param>
    /// <returns>The encompassing table node or <code>null</code> if the given node is not part of a nested table.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    [CanBeNull]
    public ITable GetAssociatedTable([NotNull] INode node)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");

      // Checks table nodes first, then leaf or empty-group descendants, then non-empty group
      // descendants.
      return lc.GetEnclosingTable(node);
    }

    /// <summary>
    /// Returns the node associated to the given table.
    /// </summary>
    /// <param name="table">A table from the configured graph.</param>
    /// <returns>The enclosing table node or <code>null</code> if the given table is not part of the configured graph.</returns>
    /// <exception cref="InvalidOperationException">If this instance has not been <see cref="Prepared"/>.</exception>
    [CanBeNull]
    public INode GetTableNode([NotNull] ITable table)
    {
      if (!Prepared)
        throw new InvalidOperationException("Method may only be called when the configurator has been prepared but not restored.");

      // Works only for tables found at the top level by LocalConfiguration.
      return lc.GetTableNode(table);
    }

    /// <summary>
    /// State for one preparation: the tables found, how each node relates to them, the mapping
    /// between original and flat tables and stripes, and the row and column lists that become the
    /// grid.
    /// </summary>
    private class LocalConfiguration
    {
      /// <summary>
      /// Grid column data in grid index order, spacers included.
      /// </summary>
      private readonly IList<Column> columns = new List<Column>();
      /// <summary>
      /// Descendants of table nodes that are not non-empty groups, mapped to their top-level table;
      /// these nodes are placed by position.
      /// </summary>
      private readonly IDictionary<INode, ITable> tableParents = new Dictionary<INode, ITable>();
      /// <summary>
      /// Top-level table group nodes, mapped to the table they carry.
      /// </summary>
      private readonly IDictionary<INode, ITable> tableNodes = new Dictionary<INode, ITable>();
      private readonly List<ITable> tables = new List<ITable>();
      /// <summary>
      /// Flat leaf stripe to the insets it inherited from its ancestor stripes; the size
      /// restoration subtracts these.
      /// </summary>
      private readonly IDictionary<IStripe, InsetsD> insetsMapping = new Dictionary<IStripe, InsetsD>();
      private readonly IDictionary<IStripe, IStripe> newToOldStripes = new Dictionary<IStripe, IStripe>();
      private readonly IDictionary<IStripe, IStripe> oldToNewStripes = new Dictionary<IStripe, IStripe>();
      /// <summary>
      /// Original leaf stripe to its absolute grid index.
      /// </summary>
      private readonly IDictionary<IStripe, int> indices = new Dictionary<IStripe, int>();
      private readonly IList<Row> rows = new List<Row>();
      private readonly IMapper<ITable, INode> tableToNode = new DictionaryMapper<ITable, INode>();
      /// <summary>
      /// Flat table to the grid index of its first own stripe, which is a column or a row depending
      /// on HorizontalLayout.
      /// </summary>
      private readonly IDictionary<ITable, int> columnsPerTable = new Dictionary<ITable, int>();
      /// <summary>
      /// Original table to flat table; originalTables holds the reverse direction.
      /// </summary>
      private readonly IDictionary<ITable, ITable> tableMapping = new Dictionary<ITable, ITable>();
      private readonly IDictionary<ITable, ITable> originalTables = new Dictionary<ITable, ITable>();
      /// <summary>
      /// Flat tables in creation order, which follows the order of tables.
      /// </summary>
      private readonly IList<ITable> accumulatedTables = new List<ITable>();
      /// <summary>
      /// Non-empty group descendants of tables, which get no cell of their own.
      /// </summary>
      private readonly IDictionary<INode, ITable> cellSpanNodes = new Dictionary<INode, ITable>();

      public LocalConfiguration(IGraph graph, TableLayoutConfigurator configurator)
      {
        // Only children of the null parent are examined, so a table inside another group node is
        // not collected.
        foreach (INode node in graph.GetChildren(null))
        {
          if (graph.IsGroupNode(node))
          {
            ITable table = node.Lookup<ITable>();
            if (table != null)
            {
              tables.Add(table);
              tableToNode[table] = node;
              tableNodes[node] = table;
              foreach (INode descendant in graph.GetGroupingSupport().GetDescendants(node))
              {
                // A descendant group with children goes to cellSpanNodes; empty groups and
                // ordinary nodes are positioned like leaves.
                if (graph.IsGroupNode(descendant) && graph.GetChildren(descendant).Count != 0)
                {
                  cellSpanNodes[descendant] = table;
                }
                else
                {
                  tableParents[descendant] = table;
                }
              }
            }
          }
        }
        // Without FromSketch the tables keep discovery order. With it they are sorted by center X
        // in the vertical case and by center Y in the horizontal case, which fixes their order of
        // grid ranges.
        if (configurator.FromSketch)
        {
          if (!configurator.HorizontalLayout)
          {
            tables.Sort(CompareByCenterX);
            return;
          }
          tables.Sort(CompareByCenterY);
        }
      }

      /// <summary>
      /// Per flat table, the start index along the axis on which it owns its stripes.
      /// </summary>
      public IDictionary<ITable, int> ColumnsPerTable
      {
        get { return columnsPerTable; }
      }

      public IList<Row> Rows
      {
        get { return rows; }
      }

      public IList<Column> Columns
      {
        get { return columns; }
      }

      public IDictionary<IStripe, InsetsD> InsetsMapping
      {
        get { return insetsMapping; }
      }

      public IDictionary<ITable, ITable> TableMapping
      {
        get { return tableMapping; }
      }

      public IEnumerable<ITable> AccumulatedTables
      {
        get { return accumulatedTables; }
      }

      public IEnumerable<ITable> Tables
      {
        get { return tables; }
      }

      public INode GetTableNode(ITable table)
      {
        return tableToNode[table];
      }

      /// <summary>
      /// Null for every node that is not a top-level table node.
      /// </summary>
      public ITable GetTable(INode node)
      {
        ITable table;
        if (!tableNodes.TryGetValue(node, out table))
          return null;
        return table;
      }

      public ITable GetEnclosingTable(INode node)
      {
        ITable table;
        if (tableNodes.TryGetValue(node, out table))
          return table;
        if (tableParents.TryGetValue(node, out table))
          return table;
        if (cellSpanNodes.TryGetValue(node, out table))
          return table;
        return null;
      }

      public ITable GetOriginalTable(ITable accumulatedTable)
      {
        return originalTables[accumulatedTable];
      }

      public IStripe GetOldStripe(IStripe newStripe)
      {
        return newToOldStripes[newStripe];
      }

      public ITable GetTableParent(INode node)
      {
        ITable table;
        if (!tableParents.TryGetValue(node, out table))
          return null;
        return table;
      }

      /// <summary>
      /// Called once per table from InitializeInsets, so AccumulatedTables follows the order of
      /// Tables.
      /// </summary>
      public void AddTableMapping(ITable originalTable, ITable accumulatedTable)
      {
        accumulatedTables.Add(accumulatedTable);
        tableMapping[originalTable] = accumulatedTable;
        originalTables[accumulatedTable] = originalTable;
      }

      /// <summary>
      /// Keeps both directions of the stripe link and the inherited insets, all keyed on the stripe
      /// pair from one flattening step.
      /// </summary>
      public void AddMappingFromOldToNew(IStripe newStripe, IStripe oldStripe, InsetsD insets)
      {
        newToOldStripes[newStripe] = oldStripe;
        oldToNewStripes[oldStripe] = newStripe;
        insetsMapping[newStripe] = insets;
      }

      /// <summary>
      /// True for non-empty group descendants, which PrepareNodesPerCell leaves without a cell.
      /// </summary>
      public bool HandledByCellSpans(INode node)
      {
        return cellSpanNodes.ContainsKey(node);
      }

      /// <summary>
      /// A later call for the same stripe replaces the earlier index.
      /// </summary>
      public void AddIndex(IStripe stripe, int index)
      {
        indices[stripe] = index;
      }

      /// <summary>
      /// -1 marks stripes that never received a grid index, such as inner stripes.
      /// </summary>
      public int GetIndex(IStripe stripe)
      {
        int index;
        if (indices.TryGetValue(stripe, out index))
          return index;
        return -1;
      }

      /// <summary>
      /// Sort comparer that orders tables by the horizontal center of their nodes, ascending.
      /// </summary>
      private int CompareByCenterX(ITable table1, ITable table2)
      {
        var center = tableToNode[table1].Layout.GetCenter();
        double x = center.X;
        return x.CompareTo(tableToNode[table2].Layout.GetCenter().X);
      }

      private int CompareByCenterY(ITable table1, ITable table2)
      {
        var center = tableToNode[table1].Layout.GetCenter();
        double y = center.Y;
        return y.CompareTo(tableToNode[table2].Layout.GetCenter().Y);
      }

      /// <summary>
      /// Plain data holder for one grid column. Only Size, MinimumSize, Insets, ExtraSize and Tag
      /// carry data; it has no labels, layout, table, parent or children.
      /// </summary>
      public class Column : IModelItem, IColumn, IStripe, ILabelOwner, ILookup, ITagOwner
      {
        public object Lookup(Type type)
        {
          return null;
        }

        public object Tag { get; set; }

        public IListEnumerable<ILabel> Labels
        {
          get { return ListEnumerable<ILabel>.Empty; }
        }

        public InsetsD Insets { get; set; }

        public IRectangle Layout
        {
          get { return RectD.Empty; }
        }

        public IStripeStyle Style
        {
          get { return VoidStripeStyle.Instance; }
        }

        public double Size { get; set; }

        public double MinimumSize { get; set; }

        public ITable Table
        {
          get { return null; }
        }

        public IColumn ParentColumn
        {
          get { return null; }
        }

        public IEnumerable<IColumn> ChildColumns
        {
          get { return Enumerable.Empty<IColumn>(); }
        }

        /// <summary>
        /// Table inset carried by a shared stripe in addition to Size; it is added to the grid
        /// descriptor's size but not to the running position.
        /// </summary>
        public double ExtraSize { get; set; }
      }

      /// <summary>
      /// Row counterpart of Column, with the same set of stored values.
      /// </summary>
      public class Row : IModelItem, IRow, IStripe, ILabelOwner, ILookup, ITagOwner
      {
        public object Lookup(Type type)
        {
          return null;
        }

        public object Tag { get; set; }

        public IListEnumerable<ILabel> Labels
        {
          get { return new ListEnumerable<ILabel>(new ILabel[0]); }
        }

        public InsetsD Insets { get; set; }

        public IRectangle Layout
        {
          get { return RectD.Empty; }
        }

        public IStripeStyle Style
        {
          get { return VoidStripeStyle.Instance; }
        }

        public double Size { get; set; }

        public double MinimumSize { get; set; }

        public ITable Table
        {
          get { return null; }
        }

        public IRow ParentRow
        {
          get { return null; }
        }

        public IEnumerable<IRow> ChildRows
        {
          get { return Enumerable.Empty<IRow>(); }
        }

        /// <summary>
        /// Same role as Column.ExtraSize, along the vertical axis.
        /// </summary>
        public double ExtraSize { get; set; }
      }
    }
  }
}
