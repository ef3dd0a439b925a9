using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// A graph of nodes, edges, their ports, labels and bends, with an optional nesting of nodes in
  /// group nodes; the input of every analysis and layout job.
  /// </summary>
  /// <remarks>
  /// <see cref="DefaultGraph"/> is the implementation to build graphs with. Degrees, end nodes and
  /// more are in <see cref="GraphExtensions"/>.
  /// </remarks>
  public interface IGraph : ILookup
  {
    /// <summary>Gets the nodes, in the order they were created.</summary>
    [NotNull]
    IListEnumerable<INode> Nodes { get; }

    /// <summary>Gets the edges, in the order they were created.</summary>
    [NotNull]
    IListEnumerable<IEdge> Edges { get; }

    /// <summary>Gets the ports of all nodes and edges.</summary>
    [NotNull]
    IListEnumerable<IPort> Ports { get; }

    /// <summary>Gets the mappers that hold data for this graph's items.</summary>
    [NotNull]
    IMapperRegistry MapperRegistry { get; }

    /// <summary>Returns whether <paramref name="item"/> belongs to this graph.</summary>
    bool Contains([NotNull] IModelItem item);

    /// <summary>
    /// Returns the edges at the ports of <paramref name="owner"/> of the given kinds; a self-loop
    /// is listed once.
    /// </summary>
    [NotNull]
    IListEnumerable<IEdge> EdgesAt([NotNull] IPortOwner owner, AdjacencyTypes types);

    /// <summary>
    /// Returns the edges at <paramref name="port"/> of the given kinds; a self-loop is listed once.
    /// </summary>
    [NotNull]
    IListEnumerable<IEdge> EdgesAt([NotNull] IPort port, AdjacencyTypes types);

    /// <summary>
    /// Returns the group node that holds <paramref name="node"/>, or <c>null</c> for a top-level node.
    /// </summary>
    [CanBeNull]
    INode GetParent([NotNull] INode node);

    /// <summary>
    /// Returns the nodes directly inside <paramref name="group"/>, or the top-level nodes for <c>null</c>.
    /// </summary>
    [NotNull]
    IListEnumerable<INode> GetChildren([CanBeNull] INode group);

    /// <summary>Returns whether <paramref name="node"/> is a group node (it may still be empty).</summary>
    bool IsGroupNode([NotNull] INode node);

    /// <summary>
    /// Inserts a bend into <paramref name="edge"/> at position <paramref name="index"/> (0 is
    /// next to the source; the bend count appends) and returns it.
    /// </summary>
    [NotNull]
    IBend AddBend([NotNull] IEdge edge, PointD location, int index);

    /// <summary>Removes all bends of <paramref name="edge"/>.</summary>
    void ClearBends([NotNull] IEdge edge);

    /// <summary>Moves <paramref name="bend"/> to <paramref name="location"/>.</summary>
    void SetBendLocation([NotNull] IBend bend, PointD location);

    /// <summary>Gives <paramref name="label"/> a new preferred size.</summary>
    void SetLabelPreferredSize([NotNull] ILabel label, SizeD size);

    /// <summary>Places <paramref name="label"/> by a new layout parameter.</summary>
    void SetLabelLayoutParameter([NotNull] ILabel label, [NotNull] ILabelModelParameter parameter);

    /// <summary>Places <paramref name="port"/> by a new location parameter.</summary>
    void SetPortLocationParameter([NotNull] IPort port, [NotNull] IPortLocationModelParameter parameter);

    /// <summary>
    /// Starts a unit of changes that ends with <see cref="ICompoundEdit.Commit"/> or
    /// <see cref="ICompoundEdit.Cancel"/>.
    /// </summary>
    [NotNull]
    ICompoundEdit BeginEdit([NotNull] string undoName, [NotNull] string redoName);
  }

  /// <summary>
  /// A unit of changes to a graph, see <see cref="IGraph.BeginEdit"/>.
  /// </summary>
  public interface ICompoundEdit
  {
    /// <summary>Ends the unit and keeps its changes.</summary>
    void Commit();

    /// <summary>Ends the unit and takes back the changes made since it began, as far as the graph records them.</summary>
    void Cancel();
  }
}
