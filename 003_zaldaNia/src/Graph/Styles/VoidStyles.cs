using System;
using zaldaNia.Annotations;

namespace zaldaNia.Graph.Styles
{
  /// <summary>
  /// A node style that draws nothing and has no outline.
  /// </summary>
  public sealed class VoidNodeStyle : INodeStyle, INodeStyleRenderer
  {
    /// <summary>The only instance.</summary>
    [NotNull]
    public static readonly VoidNodeStyle Instance = new VoidNodeStyle();

    private VoidNodeStyle()
    {
    }

    /// <inheritdoc/>
    public INodeStyleRenderer Renderer
    {
      get { return this; }
    }

    /// <summary>Returns <c>null</c>: there is no outline.</summary>
    public IShapeGeometry GetShapeGeometry(INode node, INodeStyle style)
    {
      return null;
    }

    /// <summary>Returns this instance, which never changes.</summary>
    public object Clone()
    {
      return this;
    }
  }

  /// <summary>
  /// An edge style that draws nothing.
  /// </summary>
  public sealed class VoidEdgeStyle : IEdgeStyle
  {
    /// <summary>The only instance.</summary>
    [NotNull]
    public static readonly VoidEdgeStyle Instance = new VoidEdgeStyle();

    private VoidEdgeStyle()
    {
    }

    /// <summary>Returns this instance, which never changes.</summary>
    public object Clone()
    {
      return this;
    }
  }

  /// <summary>
  /// A port style that draws nothing.
  /// </summary>
  public sealed class VoidPortStyle : IPortStyle
  {
    /// <summary>The only instance.</summary>
    [NotNull]
    public static readonly VoidPortStyle Instance = new VoidPortStyle();

    private VoidPortStyle()
    {
    }

    /// <summary>Returns this instance, which never changes.</summary>
    public object Clone()
    {
      return this;
    }
  }

  /// <summary>
  /// A label style that draws nothing.
  /// </summary>
  public sealed class VoidLabelStyle : ILabelStyle
  {
    /// <summary>The only instance.</summary>
    [NotNull]
    public static readonly VoidLabelStyle Instance = new VoidLabelStyle();

    private VoidLabelStyle()
    {
    }

    /// <summary>Returns this instance, which never changes.</summary>
    public object Clone()
    {
      return this;
    }
  }
}

namespace zaldaNia.Graph.Styles
{
  /// <summary>
  /// The look of a row or a column of a table.
  /// </summary>
  public interface IStripeStyle : ICloneable
  {
  }

  /// <summary>
  /// A stripe style that draws nothing.
  /// </summary>
  public sealed class VoidStripeStyle : IStripeStyle
  {
    /// <summary>The only instance.</summary>
    [NotNull]
    public static readonly VoidStripeStyle Instance = new VoidStripeStyle();

    private VoidStripeStyle()
    {
    }

    /// <summary>Returns this instance, which never changes.</summary>
    public object Clone()
    {
      return this;
    }
  }
}
