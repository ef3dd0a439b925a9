using System;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Queries on graphs and their items that follow from the interfaces alone.
  /// </summary>
  public static class GraphExtensions
  {
    /// <summary>
    /// Returns the implementation of <typeparamref name="T"/> that <paramref name="lookup"/> gives,
    /// or <c>null</c>.
    /// </summary>
    [CanBeNull]
    public static T Lookup<T>([NotNull] this ILookup lookup) where T : class
    {
      return lookup.Lookup(typeof(T)) as T;
    }

    /// <summary>
    /// Returns the node that owns the source port, or <c>null</c> if the edge starts at an edge.
    /// </summary>
    [CanBeNull]
    public static INode GetSourceNode([NotNull] this IEdge edge)
    {
      return edge.SourcePort.Owner as INode;
    }

    /// <summary>
    /// Returns the node that owns the target port, or <c>null</c> if the edge ends at an edge.
    /// </summary>
    [CanBeNull]
    public static INode GetTargetNode([NotNull] this IEdge edge)
    {
      return edge.TargetPort.Owner as INode;
    }

    /// <summary>
    /// Returns whether source and target port have the same owner.
    /// </summary>
    public static bool IsSelfloop([NotNull] this IEdge edge)
    {
      return edge.SourcePort.Owner == edge.TargetPort.Owner;
    }

    /// <summary>
    /// Returns the owner at the other end of <paramref name="edge"/> seen from
    /// <paramref name="owner"/>: the target's for the source's owner, else the source's.
    /// </summary>
    [NotNull]
    public static IPortOwner Opposite([NotNull] this IEdge edge, [NotNull] IPortOwner owner)
    {
      IPortOwner sourceOwner = edge.SourcePort.Owner;
      return sourceOwner == owner ? edge.TargetPort.Owner : sourceOwner;
    }

    /// <summary>
    /// Returns the port at the other end of <paramref name="edge"/> seen from <paramref name="port"/>.
    /// </summary>
    [NotNull]
    public static IPort Opposite([NotNull] this IEdge edge, [NotNull] IPort port)
    {
      return edge.SourcePort == port ? edge.TargetPort : edge.SourcePort;
    }

    /// <summary>
    /// Returns the location of the port in world coordinates.
    /// </summary>
    public static PointD GetLocation([NotNull] this IPort port)
    {
      return port.LocationParameter.Model.GetLocation(port, port.LocationParameter);
    }

    /// <summary>
    /// Returns the geometry of the label, as its layout parameter places it.
    /// </summary>
    [NotNull]
    public static IOrientedRectangle GetLayout([NotNull] this ILabel label)
    {
      return label.LayoutParameter.Model.GetGeometry(label, label.LayoutParameter);
    }

    /// <summary>
    /// Places <paramref name="port"/> at <paramref name="relativeLocation"/>, an offset from the
    /// center of its node (from the origin for a port of an edge).
    /// </summary>
    public static void SetRelativePortLocation([NotNull] this IGraph graph, [NotNull] IPort port, PointD relativeLocation)
    {
      var node = port.Owner as INode;
      PointD location = node != null ? node.Layout.GetCenter() + relativeLocation : relativeLocation;
      graph.SetPortLocationParameter(port, port.LocationParameter.Model.CreateParameter(port.Owner, location));
    }

    /// <summary>Returns the edges that end at <paramref name="owner"/>.</summary>
    [NotNull]
    public static IListEnumerable<IEdge> InEdgesAt([NotNull] this IGraph graph, [NotNull] IPortOwner owner)
    {
      return graph.EdgesAt(owner, AdjacencyTypes.Incoming);
    }

    /// <summary>Returns the edges that end at <paramref name="port"/>.</summary>
    [NotNull]
    public static IListEnumerable<IEdge> InEdgesAt([NotNull] this IGraph graph, [NotNull] IPort port)
    {
      return graph.EdgesAt(port, AdjacencyTypes.Incoming);
    }

    /// <summary>Returns the edges that start at <paramref name="owner"/>.</summary>
    [NotNull]
    public static IListEnumerable<IEdge> OutEdgesAt([NotNull] this IGraph graph, [NotNull] IPortOwner owner)
    {
      return graph.EdgesAt(owner, AdjacencyTypes.Outgoing);
    }

    /// <summary>Returns the edges that start at <paramref name="port"/>.</summary>
    [NotNull]
    public static IListEnumerable<IEdge> OutEdgesAt([NotNull] this IGraph graph, [NotNull] IPort port)
    {
      return graph.EdgesAt(port, AdjacencyTypes.Outgoing);
    }

    /// <summary>Returns the number of edges that end at <paramref name="owner"/>.</summary>
    public static int InDegree([NotNull] this IGraph graph, [NotNull] IPortOwner owner)
    {
      return graph.EdgesAt(owner, AdjacencyTypes.Incoming).Count;
    }

    /// <summary>Returns the number of edges that end at <paramref name="port"/>.</summary>
    public static int InDegree([NotNull] this IGraph graph, [NotNull] IPort port)
    {
      return graph.EdgesAt(port, AdjacencyTypes.Incoming).Count;
    }

    /// <summary>Returns the number of edges that start at <paramref name="owner"/>.</summary>
    public static int OutDegree([NotNull] this IGraph graph, [NotNull] IPortOwner owner)
    {
      return graph.EdgesAt(owner, AdjacencyTypes.Outgoing).Count;
    }

    /// <summary>Returns the number of edges that start at <paramref name="port"/>.</summary>
    public static int OutDegree([NotNull] this IGraph graph, [NotNull] IPort port)
    {
      return graph.EdgesAt(port, AdjacencyTypes.Outgoing).Count;
    }

    /// <summary>
    /// Returns the number of edge ends at <paramref name="owner"/>: a self-loop counts twice.
    /// </summary>
    public static int Degree([NotNull] this IGraph graph, [NotNull] IPortOwner owner)
    {
      return graph.InDegree(owner) + graph.OutDegree(owner);
    }

    /// <summary>
    /// Returns the grouping queries of <paramref name="graph"/>.
    /// </summary>
    [NotNull]
    public static GroupingSupport GetGroupingSupport([NotNull] this IGraph graph)
    {
      if (graph == null)
      {
        throw new ArgumentNullException("graph");
      }
      return new GroupingSupport(graph);
    }
  }
}
