using System;
using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.Styles
{
  /// <summary>
  /// The base of the node styles here: the outline is given by <see cref="IsInside"/> for the
  /// node's bounds, and a style is copied member by member.
  /// </summary>
  /// <remarks>
  /// Pens, brushes and images are kept as the viewer gives them (e.g. System.Drawing objects);
  /// this library only copies them.
  /// </remarks>
  public abstract class NodeStyleBase : INodeStyle, INodeStyleRenderer
  {
    /// <inheritdoc/>
    public INodeStyleRenderer Renderer
    {
      get { return this; }
    }

    /// <summary>
    /// Returns whether <paramref name="location"/> lies inside the outline of a node with the
    /// given bounds.
    /// </summary>
    protected internal abstract bool IsInside(RectD bounds, PointD location);

    /// <inheritdoc/>
    public IShapeGeometry GetShapeGeometry(INode node, INodeStyle style)
    {
      var nodeStyle = style as NodeStyleBase ?? this;
      return new ShapeGeometry(nodeStyle, node.Layout.ToRectD());
    }

    /// <summary>Returns a shallow copy.</summary>
    public virtual object Clone()
    {
      return MemberwiseClone();
    }

    /// <summary>
    /// Returns whether <paramref name="p"/> lies in the rectangle with corners rounded by
    /// <paramref name="radius"/>.
    /// </summary>
    internal static bool IsInsideRoundRectangle(RectD r, PointD p, double radius)
    {
      if (r.IsEmpty || p.X < r.X || p.Y < r.Y || p.X > r.X + r.Width || p.Y > r.Y + r.Height)
      {
        return false;
      }
      radius = Math.Max(0, Math.Min(radius, Math.Min(r.Width, r.Height) * 0.5));
      // the point is in a corner square only if it lies outside the inner cross
      double cx = Math.Min(Math.Max(p.X, r.X + radius), r.X + r.Width - radius);
      double cy = Math.Min(Math.Max(p.Y, r.Y + radius), r.Y + r.Height - radius);
      return (p - new PointD(cx, cy)).SquaredVectorLength <= radius * radius;
    }

    private sealed class ShapeGeometry : IShapeGeometry
    {
      private readonly NodeStyleBase style;
      private readonly RectD bounds;

      public ShapeGeometry(NodeStyleBase style, RectD bounds)
      {
        this.style = style;
        this.bounds = bounds;
      }

      public bool IsInside(PointD location)
      {
        return style.IsInside(bounds, location);
      }

      public PointD? GetIntersection(PointD inner, PointD outer)
      {
        if (!IsInside(inner) || IsInside(outer))
        {
          return null;
        }
        // bisection on the segment keeps one end inside and one outside
        for (int i = 0; i < 64 && (outer - inner).SquaredVectorLength > 1e-12; i++)
        {
          var middle = new PointD((inner.X + outer.X) * 0.5, (inner.Y + outer.Y) * 0.5);
          if (IsInside(middle))
          {
            inner = middle;
          }
          else
          {
            outer = middle;
          }
        }
        return inner;
      }
    }
  }

  /// <summary>
  /// The outlines <see cref="ShapeNodeStyle"/> draws.
  /// </summary>
  public enum ShapeNodeShape
  {
    /// <summary>The node's bounds.</summary>
    Rectangle,
    /// <summary>The node's bounds with rounded corners.</summary>
    RoundRectangle,
    /// <summary>The ellipse in the node's bounds.</summary>
    Ellipse
  }

  /// <summary>
  /// Draws a node as a shape, outlined with a pen and filled with a brush.
  /// </summary>
  public class ShapeNodeStyle : NodeStyleBase
  {
    /// <summary>Gets or sets the shape; a rectangle by default.</summary>
    public ShapeNodeShape Shape { get; set; }

    /// <summary>Gets or sets the pen of the outline, or <c>null</c> for none.</summary>
    [CanBeNull]
    public object Pen { get; set; }

    /// <summary>Gets or sets the brush of the fill, or <c>null</c> for none.</summary>
    [CanBeNull]
    public object Brush { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      switch (Shape)
      {
        case ShapeNodeShape.Ellipse:
          if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
          {
            return false;
          }
          PointD c = bounds.GetCenter();
          double dx = (location.X - c.X) / (bounds.Width * 0.5);
          double dy = (location.Y - c.Y) / (bounds.Height * 0.5);
          return dx * dx + dy * dy <= 1;
        case ShapeNodeShape.RoundRectangle:
          return IsInsideRoundRectangle(bounds, location, Math.Min(bounds.Width, bounds.Height) * 0.2);
        default:
          return bounds.Contains(location);
      }
    }
  }

  /// <summary>
  /// Draws a node as a plate with rounded corners.
  /// </summary>
  public class ShinyPlateNodeStyle : NodeStyleBase
  {
    /// <summary>Creates the style with corner radius 5.</summary>
    public ShinyPlateNodeStyle()
    {
      Radius = 5;
    }

    /// <summary>Gets or sets whether a shadow is drawn.</summary>
    public bool DrawShadow { get; set; }

    /// <summary>Gets or sets the insets of the content.</summary>
    public InsetsD Insets { get; set; }

    /// <summary>Gets or sets the pen of the outline, or <c>null</c> for none.</summary>
    [CanBeNull]
    public object Pen { get; set; }

    /// <summary>Gets or sets the corner radius.</summary>
    public double Radius { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      return IsInsideRoundRectangle(bounds, location, Radius);
    }
  }

  /// <summary>
  /// Draws a node as a beveled plate with rounded corners.
  /// </summary>
  public class BevelNodeStyle : NodeStyleBase
  {
    /// <summary>Creates the style with corner radius 10 and bevel inset 3.</summary>
    public BevelNodeStyle()
    {
      Radius = 10;
      Inset = 3;
    }

    /// <summary>Gets or sets whether a shadow is drawn.</summary>
    public bool DrawShadow { get; set; }

    /// <summary>Gets or sets the width of the bevel.</summary>
    public double Inset { get; set; }

    /// <summary>Gets or sets the corner radius.</summary>
    public double Radius { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      return IsInsideRoundRectangle(bounds, location, Radius);
    }
  }

  /// <summary>
  /// Draws a node as a rectangular panel, e.g. a group node with a header.
  /// </summary>
  public class PanelNodeStyle : NodeStyleBase
  {
    /// <summary>Gets or sets the insets of the content.</summary>
    public InsetsD Insets { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      return bounds.Contains(location);
    }
  }

  /// <summary>
  /// Draws a node as a closed path, stretched to the node's bounds.
  /// </summary>
  public class GeneralPathNodeStyle : NodeStyleBase
  {
    [NotNull]
    private readonly IList<PointD> path;

    /// <summary>
    /// Creates the style for the polygon <paramref name="path"/>; the polygon's bounding box is
    /// stretched to the node's bounds.
    /// </summary>
    public GeneralPathNodeStyle([NotNull] IList<PointD> path)
    {
      if (path == null)
      {
        throw new ArgumentNullException("path");
      }
      this.path = path;
    }

    /// <summary>Gets the polygon.</summary>
    [NotNull]
    public IList<PointD> Path
    {
      get { return path; }
    }

    /// <summary>Gets or sets the pen of the outline, or <c>null</c> for none.</summary>
    [CanBeNull]
    public object Pen { get; set; }

    /// <summary>Gets or sets the brush of the fill, or <c>null</c> for none.</summary>
    [CanBeNull]
    public object Brush { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      if (path.Count < 3 || !bounds.Contains(location))
      {
        return false;
      }
      var box = RectD.Empty;
      foreach (PointD p in path)
      {
        box = box.Add(new RectD(p.X, p.Y, 0, 0));
      }
      // map the location into the polygon's own coordinates
      double x = box.X + (bounds.Width > 0 ? (location.X - bounds.X) / bounds.Width * box.Width : 0);
      double y = box.Y + (bounds.Height > 0 ? (location.Y - bounds.Y) / bounds.Height * box.Height : 0);
      bool inside = false;
      for (int i = 0, j = path.Count - 1; i < path.Count; j = i++)
      {
        PointD a = path[i];
        PointD b = path[j];
        if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
        {
          inside = !inside;
        }
      }
      return inside;
    }
  }

  /// <summary>
  /// Draws a node as a picture loaded from a URI; its outline is the node's bounds.
  /// </summary>
  public class UriImageNodeStyle : NodeStyleBase
  {
    /// <summary>Gets or sets the location of the picture.</summary>
    [CanBeNull]
    public Uri Uri { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      return bounds.Contains(location);
    }
  }

  /// <summary>
  /// Draws a node as a picture held in memory; its outline is the node's bounds.
  /// </summary>
  public class MemoryImageNodeStyle : NodeStyleBase
  {
    /// <summary>Gets or sets the picture, as the viewer gives it.</summary>
    [CanBeNull]
    public object Image { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      return bounds.Contains(location);
    }
  }

  /// <summary>
  /// The base of styles that draw another style with something added; the outline is that of
  /// the wrapped style.
  /// </summary>
  public abstract class NodeStyleDecoratorBase : NodeStyleBase
  {
    /// <summary>
    /// Creates the decorator of <paramref name="wrapped"/>.
    /// </summary>
    protected NodeStyleDecoratorBase([NotNull] INodeStyle wrapped)
    {
      if (wrapped == null)
      {
        throw new ArgumentNullException("wrapped");
      }
      Wrapped = wrapped;
    }

    /// <summary>Gets the style that is drawn beneath the decoration.</summary>
    [NotNull]
    public INodeStyle Wrapped { get; private set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      var wrapped = Wrapped as NodeStyleBase;
      if (wrapped != null)
      {
        return wrapped.IsInside(bounds, location);
      }
      IShapeGeometry geometry = Wrapped.Renderer.GetShapeGeometry(
        new SimpleNode { Layout = new MutableRectangle(bounds), Style = Wrapped }, Wrapped);
      return geometry != null && geometry.IsInside(location);
    }
  }

  /// <summary>
  /// Adds a button that collapses and expands a group node.
  /// </summary>
  public class CollapsibleNodeStyleDecorator : NodeStyleDecoratorBase
  {
    /// <summary>Creates the decorator of <paramref name="wrapped"/>.</summary>
    public CollapsibleNodeStyleDecorator([NotNull] INodeStyle wrapped) : base(wrapped)
    {
    }

    /// <summary>Gets or sets the insets of the content.</summary>
    public InsetsD Insets { get; set; }

    /// <summary>Gets or sets where the button is placed, as a label parameter.</summary>
    [CanBeNull]
    public LabelModels.ILabelModelParameter ButtonPlacement { get; set; }

    /// <summary>Gets or sets the icon of the button of an expanded node, as the viewer gives it.</summary>
    [CanBeNull]
    public object ExpandedIcon { get; set; }

    /// <summary>Gets or sets the icon of the button of a collapsed node, as the viewer gives it.</summary>
    [CanBeNull]
    public object CollapsedIcon { get; set; }
  }

  /// <summary>
  /// Adds a drop shadow.
  /// </summary>
  public class ShadowNodeStyleDecorator : NodeStyleDecoratorBase
  {
    /// <summary>Creates the decorator of <paramref name="wrapped"/>.</summary>
    public ShadowNodeStyleDecorator([NotNull] INodeStyle wrapped) : base(wrapped)
    {
    }
  }

  /// <summary>
  /// Draws a node that holds a table: a background with the table's rows and columns on it; the
  /// outline is that of the background.
  /// </summary>
  public class TableNodeStyle : NodeStyleBase, ILookup
  {
    /// <summary>Creates the style with a rectangular background and a new, empty table.</summary>
    public TableNodeStyle() : this(new Table())
    {
    }

    /// <summary>Creates the style for <paramref name="table"/> with a rectangular background.</summary>
    public TableNodeStyle([NotNull] ITable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }
      Table = table;
      BackgroundStyle = new ShapeNodeStyle();
    }

    /// <summary>
    /// Gets the table the node holds; a node with this style answers a lookup of
    /// <see cref="ITable"/> with it.
    /// </summary>
    [NotNull]
    public ITable Table { get; private set; }

    /// <summary>Returns the table for <see cref="ITable"/>, this style for its own types, otherwise <c>null</c>.</summary>
    public object Lookup(Type type)
    {
      if (type.IsInstanceOfType(Table))
      {
        return Table;
      }
      return type.IsInstanceOfType(this) ? this : null;
    }

    /// <summary>Gets or sets the style of the background.</summary>
    [NotNull]
    public INodeStyle BackgroundStyle { get; set; }

    /// <inheritdoc/>
    protected internal override bool IsInside(RectD bounds, PointD location)
    {
      var background = BackgroundStyle as NodeStyleBase;
      return background != null ? background.IsInside(bounds, location) : bounds.Contains(location);
    }
  }
}
