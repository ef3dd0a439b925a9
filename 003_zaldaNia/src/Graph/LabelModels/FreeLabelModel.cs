using System;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.LabelModels
{
  /// <summary>
  /// Places a label at a fixed offset from a point of its owner, upright: from the location of a
  /// port (<see cref="FreePortLabelModel"/>), or from the middle between the ends of an edge or the
  /// center of a node (<see cref="FreeLabelModel"/>). The offset is that of the label's center.
  /// </summary>
  public class FreeLabelModel : ILabelModel, ILabelModelParameterFinder
  {
    /// <summary>The shared instance.</summary>
    [NotNull]
    public static readonly FreeLabelModel Instance = new FreeLabelModel();

    /// <summary>
    /// Creates a model; use <see cref="Instance"/>.
    /// </summary>
    protected FreeLabelModel()
    {
    }

    /// <summary>
    /// Returns a parameter that puts the label's center at <paramref name="offset"/> from the
    /// owner's reference point.
    /// </summary>
    [NotNull]
    public ILabelModelParameter CreateParameter(PointD offset)
    {
      return new Parameter(this, offset);
    }

    /// <inheritdoc/>
    public IOrientedRectangle GetGeometry(ILabel label, ILabelModelParameter parameter)
    {
      var p = (Parameter) parameter;
      SizeD size = label.PreferredSize;
      PointD center = GetReferencePoint(label.Owner) + p.Offset;
      return OrientedRectangle.CreateImmutable(center.X - size.Width * 0.5, center.Y + size.Height * 0.5,
                                               size.Width, size.Height, 0, -1);
    }

    /// <inheritdoc/>
    public ILookup GetContext(ILabel label, ILabelModelParameter parameter)
    {
      return new LabelContext(label, this);
    }

    /// <summary>
    /// Returns the parameter that puts the label's center at the center of <paramref name="layout"/>.
    /// </summary>
    public ILabelModelParameter FindBestParameter(ILabel label, ILabelModel model, IOrientedRectangle layout)
    {
      return CreateParameter(layout.GetBounds().GetCenter() - GetReferencePoint(label.Owner));
    }

    /// <summary>
    /// Returns a parameter with offset 0.
    /// </summary>
    public ILabelModelParameter CreateDefaultParameter()
    {
      return new Parameter(this, PointD.Origin);
    }

    /// <summary>
    /// Returns this model for the interfaces it implements, otherwise <c>null</c>.
    /// </summary>
    public object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }

    private static PointD GetReferencePoint(ILabelOwner owner)
    {
      var port = owner as IPort;
      if (port != null)
      {
        return port.GetLocation();
      }
      var node = owner as INode;
      if (node != null)
      {
        return node.Layout.GetCenter();
      }
      var edge = owner as IEdge;
      if (edge != null)
      {
        PointD source = edge.SourcePort.GetLocation();
        PointD target = edge.TargetPort.GetLocation();
        return new PointD((source.X + target.X) * 0.5, (source.Y + target.Y) * 0.5);
      }
      return PointD.Origin;
    }

    private sealed class Parameter : ILabelModelParameter
    {
      private readonly ILabelModel model;

      public Parameter(ILabelModel model, PointD offset)
      {
        this.model = model;
        Offset = offset;
      }

      public PointD Offset { get; private set; }

      public ILabelModel Model
      {
        get { return model; }
      }
    }
  }

  /// <summary>
  /// Places a label of a port at a fixed offset from the port's location.
  /// </summary>
  public sealed class FreePortLabelModel : FreeLabelModel
  {
    /// <summary>The shared instance.</summary>
    [NotNull]
    public new static readonly FreePortLabelModel Instance = new FreePortLabelModel();

    private FreePortLabelModel()
    {
    }
  }
}
