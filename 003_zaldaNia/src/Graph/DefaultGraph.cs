using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Utils;

namespace zaldaNia.Graph
{
  /// <summary>
  /// The plain <see cref="IGraph"/> to build graphs with: nodes with a layout, edges between nodes
  /// or ports, ports, labels, bends, group nodes with their children, tags and a mapper registry.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Items are <see cref="SimpleNode"/>, <see cref="SimpleEdge"/>, <see cref="SimplePort"/>,
  /// <see cref="SimpleLabel"/> and <see cref="SimpleBend"/> instances; change them through the
  /// graph's methods only. Every method that takes an item throws an
  /// <see cref="ArgumentException"/> for an item of another graph.
  /// </para>
  /// <para>
  /// Inside <see cref="IGraph.BeginEdit"/>, the changes of node layouts, bends, label sizes and
  /// port locations are recorded, and <see cref="ICompoundEdit.Cancel"/> takes them back; new items
  /// stay.
  /// </para>
  /// </remarks>
  public class DefaultGraph : IGraph
  {
    private readonly List<INode> nodes = new List<INode>();
    private readonly List<IEdge> edges = new List<IEdge>();
    private readonly List<IPort> ports = new List<IPort>();
    private readonly HashSet<IModelItem> items = new HashSet<IModelItem>();
    private readonly Dictionary<IPort, List<IEdge>> edgesAtPort = new Dictionary<IPort, List<IEdge>>();

    private readonly Dictionary<INode, INode> parents = new Dictionary<INode, INode>();
    private readonly Dictionary<INode, List<INode>> children = new Dictionary<INode, List<INode>>();
    private readonly List<INode> topLevelNodes = new List<INode>();
    private readonly HashSet<INode> groupNodes = new HashSet<INode>();

    private readonly IMapperRegistry mapperRegistry = new MapperRegistry();

    private readonly List<Action> undoLog = new List<Action>();
    private int openEdits;

    /// <summary>
    /// Creates an empty graph.
    /// </summary>
    public DefaultGraph()
    {
    }

    #region IGraph

    /// <inheritdoc/>
    public IListEnumerable<INode> Nodes
    {
      get { return new ListEnumerable<INode>(nodes.AsReadOnly()); }
    }

    /// <inheritdoc/>
    public IListEnumerable<IEdge> Edges
    {
      get { return new ListEnumerable<IEdge>(edges.AsReadOnly()); }
    }

    /// <inheritdoc/>
    public IListEnumerable<IPort> Ports
    {
      get { return new ListEnumerable<IPort>(ports.AsReadOnly()); }
    }

    /// <inheritdoc/>
    public IMapperRegistry MapperRegistry
    {
      get { return mapperRegistry; }
    }

    /// <inheritdoc/>
    public bool Contains(IModelItem item)
    {
      return item != null && items.Contains(item);
    }

    /// <inheritdoc/>
    public IListEnumerable<IEdge> EdgesAt(IPortOwner owner, AdjacencyTypes types)
    {
      CheckOwned(owner, "owner");
      var result = new List<IEdge>();
      var seen = new HashSet<IEdge>();
      foreach (IPort port in owner.Ports)
      {
        foreach (IEdge edge in EdgesAtPort(port, types))
        {
          if (seen.Add(edge))
          {
            result.Add(edge);
          }
        }
      }
      return new ListEnumerable<IEdge>(result);
    }

    /// <inheritdoc/>
    public IListEnumerable<IEdge> EdgesAt(IPort port, AdjacencyTypes types)
    {
      CheckOwned(port, "port");
      return new ListEnumerable<IEdge>(EdgesAtPort(port, types).ToList());
    }

    /// <inheritdoc/>
    public INode GetParent(INode node)
    {
      CheckOwned(node, "node");
      INode parent;
      parents.TryGetValue(node, out parent);
      return parent;
    }

    /// <inheritdoc/>
    public IListEnumerable<INode> GetChildren(INode group)
    {
      if (group == null)
      {
        return new ListEnumerable<INode>(topLevelNodes.AsReadOnly());
      }
      CheckOwned(group, "group");
      List<INode> list;
      return children.TryGetValue(group, out list)
        ? new ListEnumerable<INode>(list.AsReadOnly())
        : ListEnumerable<INode>.Empty;
    }

    /// <inheritdoc/>
    public bool IsGroupNode(INode node)
    {
      CheckOwned(node, "node");
      return groupNodes.Contains(node);
    }

    /// <inheritdoc/>
    public IBend AddBend(IEdge edge, PointD location, int index)
    {
      CheckOwned(edge, "edge");
      List<IBend> bends = BackingList(edge.Bends);
      if (index < 0 || index > bends.Count)
      {
        throw new ArgumentOutOfRangeException("index");
      }
      var bend = new SimpleBend(edge, location.ToMutablePoint());
      bends.Insert(index, bend);
      items.Add(bend);
      Record(() =>
      {
        bends.Remove(bend);
        items.Remove(bend);
      });
      return bend;
    }

    /// <inheritdoc/>
    public void ClearBends(IEdge edge)
    {
      CheckOwned(edge, "edge");
      List<IBend> bends = BackingList(edge.Bends);
      IBend[] old = bends.ToArray();
      foreach (IBend bend in old)
      {
        items.Remove(bend);
      }
      bends.Clear();
      Record(() =>
      {
        bends.AddRange(old);
        items.UnionWith(old);
      });
    }

    /// <inheritdoc/>
    public void SetBendLocation(IBend bend, PointD location)
    {
      CheckOwned(bend, "bend");
      var point = (IMutablePoint) bend.Location;
      double oldX = point.X;
      double oldY = point.Y;
      point.X = location.X;
      point.Y = location.Y;
      Record(() =>
      {
        point.X = oldX;
        point.Y = oldY;
      });
    }

    /// <inheritdoc/>
    public void SetLabelPreferredSize(ILabel label, SizeD size)
    {
      CheckOwned(label, "label");
      var simpleLabel = (SimpleLabel) label;
      SizeD old = simpleLabel.PreferredSize;
      simpleLabel.PreferredSize = size;
      Record(() => simpleLabel.PreferredSize = old);
    }

    /// <inheritdoc/>
    public void SetLabelLayoutParameter(ILabel label, ILabelModelParameter parameter)
    {
      CheckOwned(label, "label");
      if (parameter == null)
      {
        throw new ArgumentNullException("parameter");
      }
      var simpleLabel = (SimpleLabel) label;
      ILabelModelParameter old = simpleLabel.LayoutParameter;
      simpleLabel.LayoutParameter = parameter;
      Record(() => simpleLabel.LayoutParameter = old);
    }

    /// <inheritdoc/>
    public void SetPortLocationParameter(IPort port, IPortLocationModelParameter parameter)
    {
      CheckOwned(port, "port");
      if (parameter == null)
      {
        throw new ArgumentNullException("parameter");
      }
      var simplePort = (SimplePort) port;
      IPortLocationModelParameter old = simplePort.LocationParameter;
      simplePort.LocationParameter = parameter;
      Record(() => simplePort.LocationParameter = old);
    }

    /// <inheritdoc/>
    public ICompoundEdit BeginEdit(string undoName, string redoName)
    {
      openEdits++;
      return new CompoundEdit(this, undoLog.Count, undoName);
    }

    /// <summary>
    /// Returns this graph for the types it implements and its <see cref="MapperRegistry"/> for
    /// <see cref="IMapperRegistry"/>; otherwise <c>null</c>.
    /// </summary>
    public virtual object Lookup(Type type)
    {
      if (type == null)
      {
        throw new ArgumentNullException("type");
      }
      if (type.IsInstanceOfType(this))
      {
        return this;
      }
      if (type.IsInstanceOfType(mapperRegistry))
      {
        return mapperRegistry;
      }
      return null;
    }

    #endregion

    #region Building

    /// <summary>
    /// Gets all labels of nodes, edges and ports.
    /// </summary>
    [NotNull]
    public IListEnumerable<ILabel> Labels
    {
      get
      {
        return new ListEnumerable<ILabel>(
          nodes.SelectMany(n => n.Labels)
            .Concat(edges.SelectMany(e => e.Labels))
            .Concat(ports.SelectMany(p => p.Labels))
            .ToList());
      }
    }

    /// <summary>
    /// Creates a top-level node with the given bounds and tag.
    /// </summary>
    [NotNull]
    public INode CreateNode(RectD layout, [CanBeNull] object tag = null)
    {
      return CreateNode(null, layout, tag);
    }

    /// <summary>
    /// Creates a node inside <paramref name="parent"/> (top-level for <c>null</c>) with the given
    /// bounds and tag; the parent becomes a group node.
    /// </summary>
    [NotNull]
    public INode CreateNode([CanBeNull] INode parent, RectD layout, [CanBeNull] object tag = null)
    {
      if (parent != null)
      {
        CheckOwned(parent, "parent");
      }
      var node = new SimpleNode
      {
        Layout = new MutableRectangle(layout),
        Ports = new ListEnumerable<IPort>(new List<IPort>()),
        Labels = new ListEnumerable<ILabel>(new List<ILabel>()),
        Tag = tag
      };
      nodes.Add(node);
      items.Add(node);
      topLevelNodes.Add(node);
      if (parent != null)
      {
        SetParent(node, parent);
      }
      return node;
    }

    /// <summary>
    /// Creates a group node inside <paramref name="parent"/> (top-level for <c>null</c>) with the
    /// given bounds and tag; it has no children yet.
    /// </summary>
    [NotNull]
    public INode CreateGroupNode([CanBeNull] INode parent, RectD layout, [CanBeNull] object tag = null)
    {
      INode node = CreateNode(parent, layout, tag);
      groupNodes.Add(node);
      return node;
    }

    /// <summary>
    /// Moves <paramref name="node"/> into <paramref name="parent"/>, or to the top level for
    /// <c>null</c>; the parent becomes a group node.
    /// </summary>
    /// <exception cref="ArgumentException">if <paramref name="parent"/> is the node itself or nested in it.</exception>
    public void SetParent([NotNull] INode node, [CanBeNull] INode parent)
    {
      CheckOwned(node, "node");
      if (parent != null)
      {
        CheckOwned(parent, "parent");
        for (INode ancestor = parent; ancestor != null; ancestor = GetParent(ancestor))
        {
          if (ancestor == node)
          {
            throw new ArgumentException("A node cannot be nested in itself.", "parent");
          }
        }
      }
      INode oldParent = GetParent(node);
      if (oldParent == null)
      {
        topLevelNodes.Remove(node);
      }
      else
      {
        children[oldParent].Remove(node);
        parents.Remove(node);
      }
      if (parent == null)
      {
        topLevelNodes.Add(node);
        return;
      }
      parents[node] = parent;
      List<INode> list;
      if (!children.TryGetValue(parent, out list))
      {
        list = new List<INode>();
        children[parent] = list;
      }
      list.Add(node);
      groupNodes.Add(parent);
    }

    /// <summary>
    /// Makes <paramref name="node"/> a group node, or a plain node again.
    /// </summary>
    /// <exception cref="InvalidOperationException">if a node with children is to become a plain node.</exception>
    public void SetIsGroupNode([NotNull] INode node, bool isGroupNode)
    {
      CheckOwned(node, "node");
      if (isGroupNode)
      {
        groupNodes.Add(node);
        return;
      }
      if (GetChildren(node).Count > 0)
      {
        throw new InvalidOperationException("A node with children stays a group node.");
      }
      groupNodes.Remove(node);
    }

    /// <summary>
    /// Gives <paramref name="node"/> new bounds.
    /// </summary>
    public void SetNodeLayout([NotNull] INode node, RectD layout)
    {
      CheckOwned(node, "node");
      var rectangle = (IMutableRectangle) node.Layout;
      RectD old = rectangle.ToRectD();
      rectangle.Reshape(layout.X, layout.Y, layout.Width, layout.Height);
      Record(() => rectangle.Reshape(old.X, old.Y, old.Width, old.Height));
    }

    /// <summary>
    /// Adds a port to <paramref name="owner"/> at <paramref name="location"/> (world
    /// coordinates); a port of a node keeps its offset from the node's center.
    /// </summary>
    [NotNull]
    public IPort AddPort([NotNull] IPortOwner owner, PointD location, [CanBeNull] object tag = null)
    {
      return AddPort(owner, FreeNodePortLocationModel.Instance.CreateParameter(owner, location), tag);
    }

    /// <summary>
    /// Adds a port to <paramref name="owner"/>, placed by <paramref name="locationParameter"/>.
    /// </summary>
    [NotNull]
    public IPort AddPort([NotNull] IPortOwner owner, [NotNull] IPortLocationModelParameter locationParameter, [CanBeNull] object tag = null)
    {
      CheckOwned(owner, "owner");
      var port = new SimplePort(owner, locationParameter)
      {
        Labels = new ListEnumerable<ILabel>(new List<ILabel>()),
        Tag = tag
      };
      BackingList(owner.Ports).Add(port);
      ports.Add(port);
      items.Add(port);
      edgesAtPort[port] = new List<IEdge>();
      return port;
    }

    /// <summary>
    /// Creates an edge from <paramref name="source"/> to <paramref name="target"/>, each end at a
    /// new port in the center of its node. Source and target may be the same node (a self-loop),
    /// and two nodes may have several edges.
    /// </summary>
    [NotNull]
    public IEdge CreateEdge([NotNull] INode source, [NotNull] INode target, [CanBeNull] object tag = null)
    {
      CheckOwned(source, "source");
      CheckOwned(target, "target");
      IPort sourcePort = AddPort(source, FreeNodePortLocationModel.NodeCenterAnchored);
      IPort targetPort = AddPort(target, FreeNodePortLocationModel.NodeCenterAnchored);
      return CreateEdge(sourcePort, targetPort, tag);
    }

    /// <summary>
    /// Creates an edge between two ports of this graph; a port of an edge makes an edge-to-edge
    /// connection.
    /// </summary>
    [NotNull]
    public IEdge CreateEdge([NotNull] IPort sourcePort, [NotNull] IPort targetPort, [CanBeNull] object tag = null)
    {
      CheckOwned(sourcePort, "sourcePort");
      CheckOwned(targetPort, "targetPort");
      var edge = new SimpleEdge(sourcePort, targetPort)
      {
        Bends = new ListEnumerable<IBend>(new List<IBend>()),
        Ports = new ListEnumerable<IPort>(new List<IPort>()),
        Labels = new ListEnumerable<ILabel>(new List<ILabel>()),
        Tag = tag
      };
      edges.Add(edge);
      items.Add(edge);
      edgesAtPort[sourcePort].Add(edge);
      if (targetPort != sourcePort)
      {
        edgesAtPort[targetPort].Add(edge);
      }
      return edge;
    }

    /// <summary>
    /// Adds a label with the given text and preferred size to a node (in its center), an edge
    /// (between its ends) or a port (at its location).
    /// </summary>
    [NotNull]
    public ILabel AddLabel([NotNull] ILabelOwner owner, [NotNull] string text, SizeD preferredSize, [CanBeNull] object tag = null)
    {
      ILabelModelParameter parameter = owner is INode
        ? InteriorLabelModel.Center
        : owner is IPort
          ? FreePortLabelModel.Instance.CreateDefaultParameter()
          : FreeLabelModel.Instance.CreateDefaultParameter();
      return AddLabel(owner, text, parameter, preferredSize, tag);
    }

    /// <summary>
    /// Adds a label with the given text and preferred size to a node, an edge or a port, placed
    /// by <paramref name="layoutParameter"/>.
    /// </summary>
    [NotNull]
    public ILabel AddLabel([NotNull] ILabelOwner owner, [NotNull] string text, [NotNull] ILabelModelParameter layoutParameter, SizeD preferredSize, [CanBeNull] object tag = null)
    {
      CheckOwned(owner, "owner");
      var label = new SimpleLabel(owner, text, layoutParameter) { PreferredSize = preferredSize, Tag = tag };
      BackingList(owner.Labels).Add(label);
      items.Add(label);
      return label;
    }

    /// <summary>Gives <paramref name="node"/> a new style.</summary>
    public void SetStyle([NotNull] INode node, [NotNull] INodeStyle style)
    {
      CheckOwned(node, "node");
      ((SimpleNode) node).Style = CheckStyle(style);
    }

    /// <summary>Gives <paramref name="edge"/> a new style.</summary>
    public void SetStyle([NotNull] IEdge edge, [NotNull] IEdgeStyle style)
    {
      CheckOwned(edge, "edge");
      ((SimpleEdge) edge).Style = CheckStyle(style);
    }

    /// <summary>Gives <paramref name="port"/> a new style.</summary>
    public void SetStyle([NotNull] IPort port, [NotNull] IPortStyle style)
    {
      CheckOwned(port, "port");
      ((SimplePort) port).Style = CheckStyle(style);
    }

    /// <summary>Gives <paramref name="label"/> a new style.</summary>
    public void SetStyle([NotNull] ILabel label, [NotNull] ILabelStyle style)
    {
      CheckOwned(label, "label");
      ((SimpleLabel) label).Style = CheckStyle(style);
    }

    /// <summary>
    /// Sets the tag of <paramref name="item"/>.
    /// </summary>
    public void SetTag([NotNull] IModelItem item, [CanBeNull] object tag)
    {
      CheckOwned(item, "item");
      item.Tag = tag;
    }

    #endregion

    #region Helpers

    private IEnumerable<IEdge> EdgesAtPort(IPort port, AdjacencyTypes types)
    {
      foreach (IEdge edge in edgesAtPort[port])
      {
        if ((types & AdjacencyTypes.Outgoing) != 0 && edge.SourcePort == port
            || (types & AdjacencyTypes.Incoming) != 0 && edge.TargetPort == port)
        {
          yield return edge;
        }
      }
    }

    private static T CheckStyle<T>(T style) where T : class
    {
      if (style == null)
      {
        throw new ArgumentNullException("style");
      }
      return style;
    }

    private void CheckOwned(IModelItem item, string name)
    {
      if (item == null)
      {
        throw new ArgumentNullException(name);
      }
      if (!items.Contains(item))
      {
        throw new ArgumentException("The item does not belong to this graph.", name);
      }
    }

    /// <summary>
    /// The lists of ports, labels and bends of this graph's items are ListEnumerables over lists.
    /// </summary>
    private static List<T> BackingList<T>(IListEnumerable<T> list)
    {
      return (List<T>) ((ListEnumerable<T>) list).BackingEnumerable;
    }

    private void Record(Action undo)
    {
      if (openEdits > 0)
      {
        undoLog.Add(undo);
      }
    }

    private sealed class CompoundEdit : ICompoundEdit
    {
      private readonly DefaultGraph graph;
      private readonly int start;
      private bool done;

      public CompoundEdit(DefaultGraph graph, int start, string name)
      {
        this.graph = graph;
        this.start = start;
        Name = name;
      }

      public string Name { get; private set; }

      public void Commit()
      {
        End();
      }

      public void Cancel()
      {
        if (done)
        {
          return;
        }
        List<Action> log = graph.undoLog;
        for (int i = log.Count - 1; i >= start; i--)
        {
          log[i]();
        }
        log.RemoveRange(start, log.Count - start);
        End();
      }

      private void End()
      {
        if (done)
        {
          return;
        }
        done = true;
        graph.openEdits--;
        if (graph.openEdits == 0)
        {
          graph.undoLog.Clear();
        }
      }
    }

    #endregion
  }
}
