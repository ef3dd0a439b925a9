using System;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.LabelModels
{
  /// <summary>
  /// Places a label at a fixed offset from a point of its owner, turned by a fixed up vector: from
  /// the location of a port (<see cref="FreePortLabelModel"/>), or from the middle between the ends
  /// of an edge or the center of a node (<see cref="FreeLabelModel"/>). The offset is that of the
  /// label's center.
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
    /// owner's reference point, upright.
    /// </summary>
    [NotNull]
    public ILabelModelParameter CreateParameter(PointD offset)
    {
      return new Parameter(this, offset, 0, -1);
    }

    /// <inheritdoc/>
    public IOrientedRectangle GetGeometry(ILabel label, ILabelModelParameter parameter)
    {
      var p = (Parameter) parameter;
      SizeD size = label.PreferredSize;
      PointD center = GetReferencePoint(label.Owner) + p.Offset;
      // the anchor lies half the height against the up vector and half the width against its
      // right-hand side (-upY, upX) from the center
      return OrientedRectangle.CreateImmutable(center.X - (p.UpX * size.Height - p.UpY * size.Width) * 0.5,
                                               center.Y - (p.UpY * size.Height + p.UpX * size.Width) * 0.5,
                                               size.Width, size.Height, p.UpX, p.UpY);
    }

    /// <inheritdoc/>
    public ILookup GetContext(ILabel label, ILabelModelParameter parameter)
    {
      return new LabelContext(label, this);
    }

    /// <summary>
    /// Returns the parameter that puts the label's center at the center of <paramref name="layout"/>,
    /// turned as <paramref name="layout"/>.
    /// </summary>
    public ILabelModelParameter FindBestParameter(ILabel label, ILabelModel model, IOrientedRectangle layout)
    {
      return new Parameter(this, layout.GetBounds().GetCenter() - GetReferencePoint(label.Owner), layout.UpX, layout.UpY);
    }

    /// <summary>
    /// Returns an upright parameter with offset 0.
    /// </summary>
    public ILabelModelParameter CreateDefaultParameter()
    {
      return CreateParameter(PointD.Origin);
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

      public Parameter(ILabelModel model, PointD offset, double upX, double upY)
      {
        this.model = model;
        Offset = offset;
        UpX = upX;
        UpY = upY;
      }

      public PointD Offset { get; private set; }

      public double UpX { get; private set; }

      public double UpY { get; private set; }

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
