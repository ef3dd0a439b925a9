using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph.Styles;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// A row or a column of a <see cref="ITable"/>. Stripes nest: a stripe with children is as
  /// large as its children together.
  /// </summary>
  public interface IStripe : ILabelOwner
  {
    /// <summary>Gets the insets of the stripe, which its content keeps free.</summary>
    InsetsD Insets { get; }

    /// <summary>Gets the size of the stripe across its direction (height of a row, width of a column).</summary>
    double Size { get; }

    /// <summary>Gets the size the stripe never goes below.</summary>
    double MinimumSize { get; }

    /// <summary>Gets the bounds of the stripe, relative to the upper left corner of its table.</summary>
    [NotNull]
    IRectangle Layout { get; }

    /// <summary>Gets the style.</summary>
    [NotNull]
    IStripeStyle Style { get; }

    /// <summary>Gets the table of the stripe, or <c>null</c> for a stripe of none.</summary>
    [CanBeNull]
    ITable Table { get; }
  }

  /// <summary>
  /// A row of a table.
  /// </summary>
  public interface IRow : IStripe
  {
    /// <summary>Gets the rows nested in this row, top to bottom.</summary>
    [NotNull]
    IEnumerable<IRow> ChildRows { get; }

    /// <summary>Gets the row this row is nested in, or <c>null</c> for the root row.</summary>
    [CanBeNull]
    IRow ParentRow { get; }
  }

  /// <summary>
  /// A column of a table.
  /// </summary>
  public interface IColumn : IStripe
  {
    /// <summary>Gets the columns nested in this column, left to right.</summary>
    [NotNull]
    IEnumerable<IColumn> ChildColumns { get; }

    /// <summary>Gets the column this column is nested in, or <c>null</c> for the root column.</summary>
    [CanBeNull]
    IColumn ParentColumn { get; }
  }

  /// <summary>
  /// A table of nested rows and columns, e.g. the content of a group node (see
  /// <see cref="TableNodeStyle"/>). The root row and column stand for the whole table; the
  /// stripes users see are their children.
  /// </summary>
  public interface ITable : ILookup
  {
    /// <summary>Gets the row that holds all rows.</summary>
    [NotNull]
    IRow RootRow { get; }

    /// <summary>Gets the column that holds all columns.</summary>
    [NotNull]
    IColumn RootColumn { get; }

    /// <summary>Gets the insets of the table around all stripes.</summary>
    InsetsD Insets { get; }

    /// <summary>Gives <paramref name="stripe"/> a new size.</summary>
    void SetSize([NotNull] IStripe stripe, double size);
  }

  /// <summary>
  /// The plain <see cref="ITable"/>.
  /// </summary>
  public class Table : ITable
  {
    private readonly Row rootRow;
    private readonly Column rootColumn;

    /// <summary>
    /// Creates a table without rows and columns.
    /// </summary>
    public Table()
    {
      rootRow = new Row(this, null);
      rootColumn = new Column(this, null);
    }

    /// <inheritdoc/>
    public IRow RootRow
    {
      get { return rootRow; }
    }

    /// <inheritdoc/>
    public IColumn RootColumn
    {
      get { return rootColumn; }
    }

    /// <summary>Gets or sets the insets of the table around all stripes.</summary>
    public InsetsD Insets { get; set; }

    /// <summary>Adds a row at the bottom of the table.</summary>
    [NotNull]
    public IRow CreateRow()
    {
      return CreateRow(rootRow);
    }

    /// <summary>Adds a row at the bottom of <paramref name="parent"/>.</summary>
    [NotNull]
    public IRow CreateRow([NotNull] IRow parent)
    {
      var row = new Row(this, Own<Row>(parent));
      ((Row) parent).Children.Add(row);
      return row;
    }

    /// <summary>Adds a column at the right of the table.</summary>
    [NotNull]
    public IColumn CreateColumn()
    {
      return CreateColumn(rootColumn);
    }

    /// <summary>Adds a column at the right of <paramref name="parent"/>.</summary>
    [NotNull]
    public IColumn CreateColumn([NotNull] IColumn parent)
    {
      var column = new Column(this, Own<Column>(parent));
      ((Column) parent).Children.Add(column);
      return column;
    }

    /// <inheritdoc/>
    public void SetSize(IStripe stripe, double size)
    {
      Own<Stripe>(stripe).Size = size;
    }

    /// <summary>Gives <paramref name="stripe"/> a new minimum size.</summary>
    public void SetMinimumSize([NotNull] IStripe stripe, double minimumSize)
    {
      Own<Stripe>(stripe).MinimumSize = minimumSize;
    }

    /// <summary>Gives <paramref name="stripe"/> new insets.</summary>
    public void SetStripeInsets([NotNull] IStripe stripe, InsetsD insets)
    {
      Own<Stripe>(stripe).Insets = insets;
    }

    /// <summary>Returns this table for the types it implements, otherwise <c>null</c>.</summary>
    public object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }

    private T Own<T>(IStripe stripe) where T : Stripe
    {
      if (stripe == null)
      {
        throw new ArgumentNullException("stripe");
      }
      var own = stripe as T;
      if (own == null || own.Table != this)
      {
        throw new ArgumentException("The stripe does not belong to this table.", "stripe");
      }
      return own;
    }

    private abstract class Stripe : IStripe
    {
      private readonly Table table;

      protected Stripe(Table table)
      {
        this.table = table;
        Style = VoidStripeStyle.Instance;
      }

      public InsetsD Insets { get; set; }

      public double Size { get; set; }

      public double MinimumSize { get; set; }

      public IStripeStyle Style { get; set; }

      public ITable Table
      {
        get { return table; }
      }

      public object Tag { get; set; }

      public IListEnumerable<ILabel> Labels
      {
        get { return ListEnumerable<ILabel>.Empty; }
      }

      public abstract IRectangle Layout { get; }

      public object Lookup(Type type)
      {
        return type.IsInstanceOfType(this) ? this : null;
      }

      /// <summary>
      /// The offset of the stripe along its direction from the table's corner: the parent's
      /// offset and leading inset, then the sizes of the siblings before it.
      /// </summary>
      protected static double Offset<TS>(TS stripe, Func<TS, TS> parentOf, Func<TS, IEnumerable<TS>> childrenOf,
                                         Func<InsetsD, double> leading, double tableInset) where TS : class, IStripe
      {
        TS parent = parentOf(stripe);
        if (parent == null)
        {
          return tableInset;
        }
        double offset = Offset(parent, parentOf, childrenOf, leading, tableInset) + leading(parent.Insets);
        foreach (TS sibling in childrenOf(parent))
        {
          if (sibling == stripe)
          {
            break;
          }
          offset += sibling.GetSize();
        }
        return offset;
      }
    }

    private sealed class Row : Stripe, IRow
    {
      private readonly Row parent;

      public Row(Table table, Row parent) : base(table)
      {
        this.parent = parent;
        Children = new List<Row>();
      }

      public List<Row> Children { get; private set; }

      public IEnumerable<IRow> ChildRows
      {
        get { return Children.Cast<IRow>(); }
      }

      public IRow ParentRow
      {
        get { return parent; }
      }

      public override IRectangle Layout
      {
        get
        {
          var table = (Table) Table;
          double y = Offset<IRow>(this, r => r.ParentRow, r => r.ChildRows, i => i.Top, table.Insets.Top);
          return new RectD(table.Insets.Left, y, table.RootColumn.GetSize(), this.GetSize());
        }
      }
    }

    private sealed class Column : Stripe, IColumn
    {
      private readonly Column parent;

      public Column(Table table, Column parent) : base(table)
      {
        this.parent = parent;
        Children = new List<Column>();
      }

      public List<Column> Children { get; private set; }

      public IEnumerable<IColumn> ChildColumns
      {
        get { return Children.Cast<IColumn>(); }
      }

      public IColumn ParentColumn
      {
        get { return parent; }
      }

      public override IRectangle Layout
      {
        get
        {
          var table = (Table) Table;
          double x = Offset<IColumn>(this, c => c.ParentColumn, c => c.ChildColumns, i => i.Left, table.Insets.Left);
          return new RectD(x, table.Insets.Top, this.GetSize(), table.RootRow.GetSize());
        }
      }
    }
  }

  /// <summary>
  /// Queries on tables and their stripes.
  /// </summary>
  public static class TableExtensions
  {
    /// <summary>
    /// Returns the stripes nested directly in <paramref name="stripe"/>.
    /// </summary>
    [NotNull]
    public static IEnumerable<IStripe> GetChildStripes([NotNull] this IStripe stripe)
    {
      var row = stripe as IRow;
      if (row != null)
      {
        return row.ChildRows.Cast<IStripe>();
      }
      var column = stripe as IColumn;
      return column != null ? column.ChildColumns.Cast<IStripe>() : Enumerable.Empty<IStripe>();
    }

    /// <summary>
    /// Returns the stripes without children below <paramref name="stripe"/>, in order (the stripe
    /// itself if it has none).
    /// </summary>
    [NotNull]
    public static IEnumerable<IStripe> GetLeafStripes([NotNull] this IStripe stripe)
    {
      bool hasChildren = false;
      foreach (IStripe child in stripe.GetChildStripes())
      {
        hasChildren = true;
        foreach (IStripe leaf in child.GetLeafStripes())
        {
          yield return leaf;
        }
      }
      if (!hasChildren)
      {
        yield return stripe;
      }
    }

    /// <summary>
    /// Returns the smallest size the stripe can have: at least its minimum size and its own
    /// insets along its direction, and for a stripe with children at least their smallest sizes
    /// together with those insets.
    /// </summary>
    public static double GetActualMinSize([NotNull] this IStripe stripe)
    {
      double insets = stripe is IRow ? stripe.Insets.Top + stripe.Insets.Bottom : stripe.Insets.Left + stripe.Insets.Right;
      double children = 0;
      bool hasChildren = false;
      foreach (IStripe child in stripe.GetChildStripes())
      {
        hasChildren = true;
        children += child.GetActualMinSize();
      }
      return Math.Max(stripe.MinimumSize, hasChildren ? children + insets : insets);
    }

    /// <summary>
    /// Returns the size the stripe takes: a stripe with children is as large as its children
    /// together, a leaf has its own size but not less than its smallest size.
    /// </summary>
    public static double GetSize([NotNull] this IStripe stripe)
    {
      double children = 0;
      bool hasChildren = false;
      foreach (IStripe child in stripe.GetChildStripes())
      {
        hasChildren = true;
        children += child.GetSize();
      }
      return hasChildren ? children : Math.Max(stripe.Size, stripe.GetActualMinSize());
    }

    /// <summary>
    /// Returns the size the stripe takes, like <see cref="GetSize"/>.
    /// </summary>
    internal static double GetSizeInternal([NotNull] this IStripe stripe)
    {
      return stripe.GetSize();
    }

    /// <summary>
    /// Returns the insets of the table together with the insets of its root row and column,
    /// i.e. what lies between the table's border and its stripes.
    /// </summary>
    public static InsetsD GetAccumulatedInsets([NotNull] this ITable table)
    {
      return table.Insets.GetEnlarged(new InsetsD(table.RootColumn.Insets.Left, table.RootRow.Insets.Top,
                                                  table.RootColumn.Insets.Right, table.RootRow.Insets.Bottom));
    }
  }
}
