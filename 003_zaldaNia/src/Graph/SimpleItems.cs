using System;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// A node that stands alone, with settable properties; <see cref="DefaultGraph"/> creates its
  /// nodes of this type, and layout code uses them as stand-ins.
  /// </summary>
  public class SimpleNode : INode
  {
    /// <summary>
    /// Creates a node at the origin with size 0, a rectangular <see cref="ShapeNodeStyle"/>, no
    /// ports and no labels.
    /// </summary>
    public SimpleNode()
    {
      Layout = new MutableRectangle(0, 0, 0, 0);
      Style = new ShapeNodeStyle();
      Ports = ListEnumerable<IPort>.Empty;
      Labels = ListEnumerable<ILabel>.Empty;
    }

    /// <inheritdoc/>
    public IRectangle Layout { get; set; }

    /// <inheritdoc/>
    public INodeStyle Style { get; set; }

    /// <inheritdoc/>
    public IListEnumerable<IPort> Ports { get; set; }

    /// <inheritdoc/>
    public IListEnumerable<ILabel> Labels { get; set; }

    /// <inheritdoc/>
    public object Tag { get; set; }

    /// <summary>
    /// Returns this node for the types it implements, else what its style gives if the style is
    /// an <see cref="ILookup"/> (e.g. the table of a <see cref="TableNodeStyle"/>), otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      if (type.IsInstanceOfType(this))
      {
        return this;
      }
      var styleLookup = Style as ILookup;
      return styleLookup != null ? styleLookup.Lookup(type) : null;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return "Node " + (Tag ?? Layout.ToRectD());
    }
  }

  /// <summary>
  /// An edge that stands alone, with settable properties; <see cref="DefaultGraph"/> creates its
  /// edges of this type.
  /// </summary>
  public class SimpleEdge : IEdge
  {
    [NotNull]
    private readonly IPort sourcePort;
    [NotNull]
    private readonly IPort targetPort;

    /// <summary>
    /// Creates an edge between the given ports, without bends, ports of its own or labels.
    /// </summary>
    public SimpleEdge([NotNull] IPort sourcePort, [NotNull] IPort targetPort)
    {
      if (sourcePort == null)
      {
        throw new ArgumentNullException("sourcePort");
      }
      if (targetPort == null)
      {
        throw new ArgumentNullException("targetPort");
      }
      this.sourcePort = sourcePort;
      this.targetPort = targetPort;
      Bends = ListEnumerable<IBend>.Empty;
      Ports = ListEnumerable<IPort>.Empty;
      Labels = ListEnumerable<ILabel>.Empty;
      Style = VoidEdgeStyle.Instance;
    }

    /// <inheritdoc/>
    public IEdgeStyle Style { get; set; }

    /// <inheritdoc/>
    public IPort SourcePort
    {
      get { return sourcePort; }
    }

    /// <inheritdoc/>
    public IPort TargetPort
    {
      get { return targetPort; }
    }

    /// <inheritdoc/>
    public IListEnumerable<IBend> Bends { get; set; }

    /// <inheritdoc/>
    public IListEnumerable<IPort> Ports { get; set; }

    /// <inheritdoc/>
    public IListEnumerable<ILabel> Labels { get; set; }

    /// <inheritdoc/>
    public object Tag { get; set; }

    /// <summary>
    /// Returns this edge for the types it implements, otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return "Edge " + (Tag ?? (sourcePort.Owner + " -> " + targetPort.Owner));
    }
  }

  /// <summary>
  /// A port that stands alone, with settable properties; <see cref="DefaultGraph"/> creates its
  /// ports of this type.
  /// </summary>
  public class SimplePort : IPort
  {
    [NotNull]
    private readonly IPortOwner owner;

    /// <summary>
    /// Creates a port of <paramref name="owner"/> placed by <paramref name="locationParameter"/>.
    /// The owner's list of ports is not changed.
    /// </summary>
    public SimplePort([NotNull] IPortOwner owner, [NotNull] IPortLocationModelParameter locationParameter)
    {
      if (owner == null)
      {
        throw new ArgumentNullException("owner");
      }
      if (locationParameter == null)
      {
        throw new ArgumentNullException("locationParameter");
      }
      this.owner = owner;
      LocationParameter = locationParameter;
      Labels = ListEnumerable<ILabel>.Empty;
      Style = VoidPortStyle.Instance;
    }

    /// <inheritdoc/>
    public IPortStyle Style { get; set; }

    /// <inheritdoc/>
    public IPortOwner Owner
    {
      get { return owner; }
    }

    /// <inheritdoc/>
    public IPortLocationModelParameter LocationParameter { get; set; }

    /// <inheritdoc/>
    public IListEnumerable<ILabel> Labels { get; set; }

    /// <inheritdoc/>
    public object Tag { get; set; }

    /// <summary>
    /// Moves the port to <paramref name="location"/> (world coordinates), keeping its location model.
    /// </summary>
    public void SetLocation(PointD location)
    {
      LocationParameter = LocationParameter.Model.CreateParameter(owner, location);
    }

    /// <summary>
    /// Returns this port for the types it implements, otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }
  }

  /// <summary>
  /// A label that stands alone, with settable properties; <see cref="DefaultGraph"/> creates its
  /// labels of this type.
  /// </summary>
  public class SimpleLabel : ILabel
  {
    [NotNull]
    private readonly ILabelOwner owner;

    /// <summary>
    /// Creates a label of <paramref name="owner"/> with the given text, placed by
    /// <paramref name="layoutParameter"/>, with preferred size 0. The owner's list of labels is
    /// not changed.
    /// </summary>
    public SimpleLabel([NotNull] ILabelOwner owner, [NotNull] string text, [NotNull] ILabelModelParameter layoutParameter)
    {
      if (layoutParameter == null)
      {
        throw new ArgumentNullException("layoutParameter");
      }
      if (owner == null)
      {
        throw new ArgumentNullException("owner");
      }
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      this.owner = owner;
      Text = text;
      LayoutParameter = layoutParameter;
      Style = VoidLabelStyle.Instance;
    }

    /// <inheritdoc/>
    public ILabelModelParameter LayoutParameter { get; set; }

    /// <inheritdoc/>
    public ILabelStyle Style { get; set; }

    /// <inheritdoc/>
    public ILabelOwner Owner
    {
      get { return owner; }
    }

    /// <inheritdoc/>
    public string Text { get; set; }

    /// <inheritdoc/>
    public SizeD PreferredSize { get; set; }

    /// <inheritdoc/>
    public object Tag { get; set; }

    /// <summary>
    /// Returns this label for the types it implements, else what the model of its layout
    /// parameter gives (e.g. its <see cref="ILabelModelParameterProvider"/> and
    /// <see cref="ILabelModelParameterFinder"/>, which the layout's label adapters ask the label
    /// for), otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      if (type.IsInstanceOfType(this))
      {
        return this;
      }
      return LayoutParameter != null ? LayoutParameter.Model.Lookup(type) : null;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return Text;
    }
  }

  /// <summary>
  /// A bend that stands alone, with settable properties; <see cref="DefaultGraph"/> creates its
  /// bends of this type.
  /// </summary>
  public class SimpleBend : IBend
  {
    [NotNull]
    private readonly IEdge owner;

    /// <summary>
    /// Creates a bend of <paramref name="owner"/> at <paramref name="location"/>, which the bend
    /// keeps (a mutable point stays live). The owner's list of bends is not changed.
    /// </summary>
    public SimpleBend([NotNull] IEdge owner, [NotNull] IPoint location)
    {
      if (owner == null)
      {
        throw new ArgumentNullException("owner");
      }
      if (location == null)
      {
        throw new ArgumentNullException("location");
      }
      this.owner = owner;
      Location = location;
    }

    /// <summary>
    /// Creates a bend of <paramref name="owner"/> at <paramref name="location"/>.
    /// The owner's list of bends is not changed.
    /// </summary>
    public SimpleBend([NotNull] IEdge owner, PointD location) : this(owner, location.ToMutablePoint())
    {
    }

    /// <inheritdoc/>
    public IEdge Owner
    {
      get { return owner; }
    }

    /// <inheritdoc/>
    public IPoint Location { get; set; }

    /// <inheritdoc/>
    public object Tag { get; set; }

    /// <summary>
    /// Returns this bend for the types it implements, otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      return type.IsInstanceOfType(this) ? this : null;
    }
  }
}
