using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Queries on the nesting of nodes in group nodes, see <see cref="GraphExtensions.GetGroupingSupport"/>.
  /// </summary>
  public class GroupingSupport
  {
    [NotNull]
    private readonly IGraph graph;

    /// <summary>
    /// Creates the queries for <paramref name="graph"/>.
    /// </summary>
    public GroupingSupport([NotNull] IGraph graph)
    {
      if (graph == null)
      {
        throw new ArgumentNullException("graph");
      }
      this.graph = graph;
    }

    /// <summary>
    /// Gets the graph that is queried.
    /// </summary>
    [NotNull]
    public IGraph Graph
    {
      get { return graph; }
    }

    /// <summary>
    /// Returns whether layouts have to treat the graph as grouped: a flat graph, one without
    /// group nodes, is not.
    /// </summary>
    public bool IsGroupingSupported()
    {
      return HasGroupNodes();
    }

    /// <summary>
    /// Returns whether some node of the graph is a group node.
    /// </summary>
    public bool HasGroupNodes()
    {
      return graph.Nodes.Any(graph.IsGroupNode);
    }

    /// <summary>
    /// Returns all nodes nested in <paramref name="group"/> at any depth, each before its own
    /// children; for <c>null</c>, all nodes of the graph.
    /// </summary>
    [NotNull]
    public IEnumerable<INode> GetDescendants([CanBeNull] INode group)
    {
      var stack = new Stack<INode>(graph.GetChildren(group).Reverse());
      while (stack.Count > 0)
      {
        INode node = stack.Pop();
        yield return node;
        foreach (INode child in graph.GetChildren(node).Reverse())
        {
          stack.Push(child);
        }
      }
    }

    /// <summary>
    /// Returns the group nodes that hold <paramref name="node"/>, innermost first.
    /// </summary>
    [NotNull]
    public IEnumerable<INode> GetAncestors([NotNull] INode node)
    {
      for (INode parent = graph.GetParent(node); parent != null; parent = graph.GetParent(parent))
      {
        yield return parent;
      }
    }

    /// <summary>
    /// Returns whether <paramref name="node"/> is nested in <paramref name="ancestor"/> at any depth.
    /// </summary>
    public bool IsDescendant([NotNull] INode node, [NotNull] INode ancestor)
    {
      return GetAncestors(node).Contains(ancestor);
    }
  }
}
