using System;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.Styles
{
  /// <summary>
  /// The look of a node. This library draws nothing; what layout needs of a style is its
  /// outline, which the <see cref="Renderer"/> gives as an <see cref="IShapeGeometry"/>.
  /// </summary>
  public interface INodeStyle : ICloneable
  {
    /// <summary>Gets the renderer that knows the outline of nodes with this style.</summary>
    [NotNull]
    INodeStyleRenderer Renderer { get; }
  }

  /// <summary>
  /// Gives the outline of a node drawn with a style.
  /// </summary>
  public interface INodeStyleRenderer
  {
    /// <summary>
    /// Returns the outline of <paramref name="node"/> drawn with <paramref name="style"/>, or
    /// <c>null</c> if the style has none (e.g. <see cref="VoidNodeStyle"/>).
    /// </summary>
    [CanBeNull]
    IShapeGeometry GetShapeGeometry([NotNull] INode node, [NotNull] INodeStyle style);
  }

  /// <summary>
  /// The outline of a drawn item.
  /// </summary>
  public interface IShapeGeometry
  {
    /// <summary>Returns whether <paramref name="location"/> lies inside the outline.</summary>
    bool IsInside(PointD location);

    /// <summary>
    /// Returns where the segment from <paramref name="inner"/> (inside) to <paramref name="outer"/>
    /// (outside) crosses the outline, or <c>null</c> if it does not.
    /// </summary>
    PointD? GetIntersection(PointD inner, PointD outer);
  }

  /// <summary>
  /// The look of an edge.
  /// </summary>
  public interface IEdgeStyle : ICloneable
  {
  }

  /// <summary>
  /// The look of a port.
  /// </summary>
  public interface IPortStyle : ICloneable
  {
  }

  /// <summary>
  /// The look of a label.
  /// </summary>
  public interface ILabelStyle : ICloneable
  {
  }
}
