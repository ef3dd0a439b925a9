using System;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.PortLocationModels
{
  /// <summary>
  /// Places ports relative to their owner.
  /// </summary>
  public interface IPortLocationModel
  {
    /// <summary>
    /// Returns the location in world coordinates that <paramref name="parameter"/> gives <paramref name="port"/>.
    /// </summary>
    PointD GetLocation([NotNull] IPort port, [NotNull] IPortLocationModelParameter parameter);

    /// <summary>
    /// Returns a parameter of this model that places a port of <paramref name="owner"/> at
    /// <paramref name="location"/> (world coordinates), as far as the model can.
    /// </summary>
    [NotNull]
    IPortLocationModelParameter CreateParameter([NotNull] IPortOwner owner, PointD location);
  }

  /// <summary>
  /// The location of a port in terms of an <see cref="IPortLocationModel"/>.
  /// </summary>
  public interface IPortLocationModelParameter
  {
    /// <summary>Gets the model that interprets this parameter.</summary>
    [NotNull]
    IPortLocationModel Model { get; }
  }

  /// <summary>
  /// Places a port at a fixed offset from the center of its node, so the port moves with the
  /// node. For an owner that is not a node, the offset is the location itself.
  /// </summary>
  public sealed class FreeNodePortLocationModel : IPortLocationModel
  {
    /// <summary>The shared instance.</summary>
    [NotNull]
    public static readonly FreeNodePortLocationModel Instance = new FreeNodePortLocationModel();

    /// <summary>A parameter that places a port at the center of its node.</summary>
    [NotNull]
    public static readonly IPortLocationModelParameter NodeCenterAnchored = new OffsetParameter(Instance, PointD.Origin);

    private FreeNodePortLocationModel()
    {
    }

    /// <summary>
    /// Returns a parameter for a port at <paramref name="offset"/> from its node's center.
    /// </summary>
    [NotNull]
    public IPortLocationModelParameter CreateParameterForOffset(PointD offset)
    {
      return new OffsetParameter(this, offset);
    }

    /// <inheritdoc/>
    public PointD GetLocation(IPort port, IPortLocationModelParameter parameter)
    {
      var offsetParameter = parameter as OffsetParameter;
      if (offsetParameter == null)
      {
        throw new ArgumentException("The parameter does not belong to this model.", "parameter");
      }
      return GetAnchor(port.Owner) + offsetParameter.Offset;
    }

    /// <inheritdoc/>
    public IPortLocationModelParameter CreateParameter(IPortOwner owner, PointD location)
    {
      return new OffsetParameter(this, location - GetAnchor(owner));
    }

    private static PointD GetAnchor(IPortOwner owner)
    {
      var node = owner as INode;
      return node != null ? node.Layout.GetCenter() : PointD.Origin;
    }

    private sealed class OffsetParameter : IPortLocationModelParameter
    {
      private readonly IPortLocationModel model;

      public OffsetParameter(IPortLocationModel model, PointD offset)
      {
        this.model = model;
        Offset = offset;
      }

      public PointD Offset { get; private set; }

      public IPortLocationModel Model
      {
        get { return model; }
      }
    }
  }
}
