using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// An item that can carry labels: nodes, edges and ports.
  /// </summary>
  public interface ILabelOwner : IModelItem
  {
    /// <summary>Gets the labels of this item.</summary>
    [NotNull]
    IListEnumerable<ILabel> Labels { get; }
  }

  /// <summary>
  /// An item that can carry ports: nodes and edges.
  /// </summary>
  public interface IPortOwner : IModelItem
  {
    /// <summary>Gets the ports of this item.</summary>
    [NotNull]
    IListEnumerable<IPort> Ports { get; }
  }

  /// <summary>
  /// A node of an <see cref="IGraph"/>.
  /// </summary>
  public interface INode : IPortOwner, ILabelOwner
  {
    /// <summary>
    /// Gets the bounds of the node in world coordinates; a graph may change them later.
    /// </summary>
    [NotNull]
    IRectangle Layout { get; }

    /// <summary>Gets the style; what layout needs of it is the node's outline.</summary>
    [NotNull]
    INodeStyle Style { get; }
  }

  /// <summary>
  /// An edge of an <see cref="IGraph"/>: it runs from a port to a port, along its bends.
  /// </summary>
  /// <remarks>
  /// The ports usually belong to nodes (<see cref="GraphExtensions.GetSourceNode"/>); a port that
  /// belongs to an edge makes an edge-to-edge connection.
  /// </remarks>
  public interface IEdge : IPortOwner, ILabelOwner
  {
    /// <summary>Gets the port where the edge starts.</summary>
    [NotNull]
    IPort SourcePort { get; }

    /// <summary>Gets the port where the edge ends.</summary>
    [NotNull]
    IPort TargetPort { get; }

    /// <summary>Gets the bends, from source to target.</summary>
    [NotNull]
    IListEnumerable<IBend> Bends { get; }

    /// <summary>Gets the style.</summary>
    [NotNull]
    IEdgeStyle Style { get; }
  }

  /// <summary>
  /// A point where edges connect to a node or to an edge.
  /// </summary>
  public interface IPort : ILabelOwner
  {
    /// <summary>Gets the node or edge the port belongs to.</summary>
    [NotNull]
    IPortOwner Owner { get; }

    /// <summary>
    /// Gets the parameter that places the port relative to its owner
    /// (see <see cref="GraphExtensions.GetLocation"/>).
    /// </summary>
    [NotNull]
    IPortLocationModelParameter LocationParameter { get; }

    /// <summary>Gets the style.</summary>
    [NotNull]
    IPortStyle Style { get; }
  }

  /// <summary>
  /// A text attached to a node, an edge or a port.
  /// </summary>
  public interface ILabel : IModelItem
  {
    /// <summary>Gets the item the label belongs to.</summary>
    [NotNull]
    ILabelOwner Owner { get; }

    /// <summary>Gets the text.</summary>
    [NotNull]
    string Text { get; }

    /// <summary>Gets the size the label would like to have.</summary>
    SizeD PreferredSize { get; }

    /// <summary>
    /// Gets the parameter that places the label relative to its owner
    /// (see <see cref="GraphExtensions.GetLayout"/>).
    /// </summary>
    [NotNull]
    ILabelModelParameter LayoutParameter { get; }

    /// <summary>Gets the style.</summary>
    [NotNull]
    ILabelStyle Style { get; }
  }

  /// <summary>
  /// A control point of an edge's path between its ports.
  /// </summary>
  public interface IBend : IModelItem
  {
    /// <summary>Gets the edge the bend belongs to.</summary>
    [NotNull]
    IEdge Owner { get; }

    /// <summary>Gets the location in world coordinates; a graph may change it later.</summary>
    [NotNull]
    IPoint Location { get; }
  }

  /// <summary>
  /// Which edges at a node or port count: those that end there, those that start there, or all.
  /// </summary>
  [System.Flags]
  public enum AdjacencyTypes
  {
    /// <summary>No edges.</summary>
    None = 0,
    /// <summary>Edges whose target is the node or port.</summary>
    Incoming = 1,
    /// <summary>Edges whose source is the node or port.</summary>
    Outgoing = 2,
    /// <summary>Incoming and outgoing edges; a self-loop counts once.</summary>
    All = Incoming | Outgoing
  }
}
