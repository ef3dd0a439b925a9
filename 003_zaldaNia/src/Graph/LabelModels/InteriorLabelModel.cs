using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.LabelModels
{
  /// <summary>
  /// Places a label of a node inside the node's bounds: in the center, at a side or in a corner,
  /// upright.
  /// </summary>
  /// <remarks>
  /// It offers all its places (<see cref="ILabelModelParameterProvider"/>) and finds the nearest
  /// (<see cref="ILabelModelParameterFinder"/>) through <see cref="Lookup"/>.
  /// </remarks>
  public sealed class InteriorLabelModel : ILabelModel, ILabelModelParameterProvider, ILabelModelParameterFinder
  {
    /// <summary>The shared instance.</summary>
    [NotNull]
    public static readonly InteriorLabelModel Instance = new InteriorLabelModel();

    /// <summary>The label in the center of the node.</summary>
    [NotNull]
    public static readonly ILabelModelParameter Center = new Parameter(Instance, 0.5, 0.5);
    /// <summary>The label at the top of the node, centered horizontally.</summary>
    [NotNull]
    public static readonly ILabelModelParameter North = new Parameter(Instance, 0.5, 0);
    /// <summary>The label at the bottom of the node, centered horizontally.</summary>
    [NotNull]
    public static readonly ILabelModelParameter South = new Parameter(Instance, 0.5, 1);
    /// <summary>The label at the right side of the node, centered vertically.</summary>
    [NotNull]
    public static readonly ILabelModelParameter East = new Parameter(Instance, 1, 0.5);
    /// <summary>The label at the left side of the node, centered vertically.</summary>
    [NotNull]
    public static readonly ILabelModelParameter West = new Parameter(Instance, 0, 0.5);
    /// <summary>The label in the upper left corner.</summary>
    [NotNull]
    public static readonly ILabelModelParameter NorthWest = new Parameter(Instance, 0, 0);
    /// <summary>The label in the upper right corner.</summary>
    [NotNull]
    public static readonly ILabelModelParameter NorthEast = new Parameter(Instance, 1, 0);
    /// <summary>The label in the lower left corner.</summary>
    [NotNull]
    public static readonly ILabelModelParameter SouthWest = new Parameter(Instance, 0, 1);
    /// <summary>The label in the lower right corner.</summary>
    [NotNull]
    public static readonly ILabelModelParameter SouthEast = new Parameter(Instance, 1, 1);

    private static readonly ILabelModelParameter[] All =
    {
      Center, North, South, East, West, NorthWest, NorthEast, SouthWest, SouthEast
    };

    private InteriorLabelModel()
    {
    }

    /// <inheritdoc/>
    public IOrientedRectangle GetGeometry(ILabel label, ILabelModelParameter parameter)
    {
      var p = (Parameter) parameter;
      SizeD size = label.PreferredSize;
      var node = label.Owner as INode;
      RectD bounds = node != null ? node.Layout.ToRectD() : new RectD(0, 0, 0, 0);
      // the free space inside the node; a label wider than the node overhangs on both sides
      double x = bounds.X + (bounds.Width - size.Width) * p.RatioX;
      double y = bounds.Y + (bounds.Height - size.Height) * p.RatioY;
      // upright: the anchor is the lower left corner
      return OrientedRectangle.CreateImmutable(x, y + size.Height, size.Width, size.Height, 0, -1);
    }

    /// <inheritdoc/>
    public ILookup GetContext(ILabel label, ILabelModelParameter parameter)
    {
      return new LabelContext(label, this);
    }

    /// <inheritdoc/>
    public ILabelModelParameter CreateDefaultParameter()
    {
      return Center;
    }

    /// <inheritdoc/>
    public IEnumerable<ILabelModelParameter> GetParameters(ILabel label, ILabelModel model)
    {
      return All;
    }

    /// <inheritdoc/>
    public ILabelModelParameter FindBestParameter(ILabel label, ILabelModel model, IOrientedRectangle layout)
    {
      PointD wanted = layout.GetBounds().GetCenter();
      return All.OrderBy(p => GetGeometry(label, p).GetBounds().GetCenter().DistanceTo(wanted)).First();
    }

    /// <summary>
    /// Returns this model for the interfaces it implements, otherwise <c>null</c>.
    /// </summary>
    public object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }

    private sealed class Parameter : ILabelModelParameter
    {
      private readonly ILabelModel model;

      public Parameter(ILabelModel model, double ratioX, double ratioY)
      {
        this.model = model;
        RatioX = ratioX;
        RatioY = ratioY;
      }

      public double RatioX { get; private set; }

      public double RatioY { get; private set; }

      public ILabelModel Model
      {
        get { return model; }
      }
    }
  }

  /// <summary>
  /// The lookup a label model hands out as context: the label first, then the model.
  /// </summary>
  internal sealed class LabelContext : ILookup
  {
    private readonly ILabel label;
    private readonly ILabelModel model;

    public LabelContext(ILabel label, ILabelModel model)
    {
      this.label = label;
      this.model = model;
    }

    public object Lookup(Type type)
    {
      return label.Lookup(type) ?? model.Lookup(type);
    }
  }
}
