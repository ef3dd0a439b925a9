using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{
  /// <summary>
  /// <p>
  /// Converts the bends of edges into dummy nodes before the core layout algorithm is called and converts
  /// the dummy nodes back into bends afterwards.
  /// </p>
  /// <p>
  /// Each edge with bends is replaced by a path of dummy nodes and dummy edges. All dummy nodes get the size
  /// given in the constructor. After the core layout algorithm has run, the centers of the dummy nodes become
  /// the bends of the restored edges.
  /// </p>
  /// <p>
  /// Port constraints, edge group ids and the affected edges registered for an original edge can be passed on
  /// to the dummy edges that replace it.
  /// </p>
  /// </summary>
  public class BendConverter : ILayoutAlgorithm, ILayoutStage
  {
    private ILayoutAlgorithm core;

    private double bendSize;

    private IDataProvider sourcePorts;

    private IDataProvider targetPorts;

    private IDataProvider targetGroups;

    private IDataProvider sourceGroups;

    private IDataProvider affectedEdgesDp;

    private IDictionary<object, object> dummyEdges;

    private IDictionary<object, object> paths;

    private bool adoptAffectedEdges;

    private bool adoptPortConstraints;

    private bool adoptEdgeGroups;

    internal object affectedEdgesKeyValue;

    public BendConverter()
            : this(1.0)
    {
    }

    public BendConverter(ILayoutAlgorithm core)
            : this(1.0)
    {
      this.core = core;
    }

    /// <summary>
    /// Creates a new bend converter that uses the specified size for the dummy nodes created for bends.
    /// </summary>
    /// <param name="size">
    /// The width and height of the dummy nodes created for bends.
    /// </param>
    /// <exception cref="ArgumentException" />
    public BendConverter(double size)
    {
      if (size < 0)
      {
        throw new ArgumentException("Size must be non-negative");
      }

      this.bendSize = size;

      this.adoptAffectedEdges = true;

      this.adoptPortConstraints = true;

      this.adoptEdgeGroups = true;

      this.affectedEdgesKeyValue = LayoutKeys.AffectedEdgesDpKey;
    }

    public virtual void ApplyLayout(LayoutGraph graph)
    {
      if (core != null)
      {
        Prepare(graph);
        core.ApplyLayout(graph);
        Restore(graph);
      }
    }

    /// <summary>
    /// Called in the <see cref="M:zaldaNia.Layout.BendConverter.ApplyLayout(zaldaNia.Layout.LayoutGraph)" /> method before the core layout algorithm is called.
    /// </summary>
    /// <param name="graph">
    /// The graph with the original edges.
    /// </param>
    protected virtual void Prepare(LayoutGraph graph)
    {
      // Both maps compare edges by reference, so each original edge and each dummy edge is a
      // separate key. They stay set until Restore clears them, and the wrapping providers read
      // them during the core layout.
      paths = new ReferenceDictionary();
      dummyEdges = new ReferenceDictionary();
      IDataProvider defaultAffectedEdgesDp = graph.GetDataProvider(DefaultAffectedEdgesDpKey);

      // replace each edge that has bends with a path of dummy nodes
      for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
      {
        Edge edge = ec.Edge;
        // Edges marked false by the default key are left unchanged. When that provider is absent,
        // every edge that has bends gets converted.
        if (defaultAffectedEdgesDp != null && defaultAffectedEdgesDp.GetBool(edge) == false)
        {
          continue;
        }
        IEdgeLayout el = graph.GetEdgeLayout(edge);
        // An edge with no bends keeps its place and is never added to paths, so Restore does not
        // touch it.
        if (el.PointCount() > 0)
        {
          NodeList path = new NodeList();
          paths[edge] = path;
          Node source = edge.Source;
          for (int i = 0; i < el.PointCount(); i++)
          {
            YPoint point = el.GetPoint(i);
            Node dummy = graph.CreateNode();
            INodeLayout dummyNL = graph.GetNodeLayout(dummy);
            path.Add(dummy);
            dummyNL.SetSize(bendSize, bendSize);
            // The location is the top-left corner, so the bend ends up at the node's center. For
            // example, a bend at (10, 20) with size 4 gives a node at (8, 18) to (12, 22).
            dummyNL.SetLocation(point.X - bendSize * 0.5, point.Y - bendSize * 0.5);
            Edge dummyEdge = graph.CreateEdge(source, dummy);
            // Every dummy edge maps back to the edge it replaces. The providers use this to tell
            // dummy edges from real ones.
            dummyEdges[dummyEdge] = edge;
            source = dummy;
          }
          Edge last = graph.CreateEdge(source, edge.Target);
          dummyEdges[last] = edge;
          // The end ports are copied onto the outer dummy edges so the core layout sees the same
          // port offsets as the original edge.
          graph.GetEdgeLayout(last).TargetPoint = el.TargetPoint;

          // The first dummy has exactly one in-edge, the one created from the original source.
          Edge first = path.FirstNode().FirstInEdge;
          graph.GetEdgeLayout(first).SourcePoint = el.SourcePoint;
          AddedPathForEdge(graph, edge, path);
          // The original is hidden, not removed, so that Restore can unhide it with its identity
          // and data unchanged.
          graph.Hide(edge);
        }
      }

      // The original providers are kept in fields before being wrapped, so Restore can put them
      // back and the wrappers can forward to them.
      sourcePorts = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
      if (sourcePorts != null && AdoptPortConstraints)
      {
        graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, new SourcePortConstraintProvider(this));
      }

      targetPorts = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
      if (targetPorts != null && AdoptPortConstraints)
      {
        graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, new TargetPortConstraintProvider(this));
      }

      sourceGroups = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
      if (sourceGroups != null && AdoptEdgeGroups)
      {
        graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, new SourceGroupIdProvider(this));
      }

      targetGroups = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
      if (targetGroups != null && AdoptEdgeGroups)
      {
        graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, new TargetGroupIdProvider(this));
      }

      object key = AffectedEdgesDpKey;
      affectedEdgesDp = graph.GetDataProvider(key);
      if (affectedEdgesDp != null && AdoptAffectedEdges)
      {
        graph.AddDataProvider(AffectedEdgesDpKey, new AffectedEdgesProvider(this));
      }
    }

    /// <summary>
    /// Called in the <see cref="M:zaldaNia.Layout.BendConverter.ApplyLayout(zaldaNia.Layout.LayoutGraph)" /> method after the core layout algorithm is performed.
    /// </summary>
    /// <remarks>
    /// Removes all dummy nodes from the graph and restores the original edges.
    /// </remarks>
    /// <param name="graph">
    /// The graph with the original structure.
    /// </param>
    protected virtual void Restore(LayoutGraph graph)
    {
      // Restore relies on the state that Prepare left in paths and dummyEdges, so it must run only
      // after Prepare.
      IToggleable it = CollectionExtensions.GetEntryIterator<object, object>(paths);
      while (it.IsEnabled())
      {
        IKeyValuePair entry = (IKeyValuePair)it.GetValue();
        Edge edge = (Edge)entry.Key();
        graph.Unhide(edge);
        IEdgeLayout eLayout = graph.GetEdgeLayout(entry.Key());
        NodeList path = (NodeList)entry.Value();
        YList bends = new YList();
        Node first = path.FirstNode();
        Node last = path.LastNode();
        // The end points are read before the loop runs, because the loop removes the dummy nodes
        // together with their edges.
        Edge firstInEdge = first.FirstInEdge;
        YPoint firstTargetPoint = graph.GetEdgeLayout(last.FirstOutEdge).TargetPoint;
        YPoint lastSourcePoint = graph.GetEdgeLayout(first.FirstInEdge).SourcePoint;
        // Any bends the core layout added to a dummy edge are kept. They are spliced in between
        // the dummy centers in path order.
        bends.Splice(graph.GetPointList(firstInEdge));
        for (INodeCursor nc = path.Nodes(); nc.Ok; nc.Next())
        {
          Node dummy = nc.Node;
          INodeLayout layout = graph.GetNodeLayout(dummy);
          bends.Add(new YPoint(layout.X + 0.5 * layout.Width,
                                              layout.Y + 0.5 * layout.Height));
          firstInEdge = dummy.FirstOutEdge;
          bends.Splice(graph.GetPointList(firstInEdge));
          // Removing the dummy also removes its adjacent dummy edges. That is why the next
          // out-edge is read first.
          graph.RemoveNode(dummy);
        }
        eLayout.SourcePoint = lastSourcePoint;
        eLayout.TargetPoint = firstTargetPoint;
        graph.SetPoints(edge, bends);
      }

      object affectedEdgesKey = AffectedEdgesDpKey;
      // Each key is removed and then reset to the saved original. When there was no original
      // provider, the key stays unset.
      graph.RemoveDataProvider(affectedEdgesKey);
      if (affectedEdgesDp != null)
      {
        graph.AddDataProvider(affectedEdgesKey, affectedEdgesDp);
      }

      affectedEdgesDp = null;
      graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
      if (sourcePorts != null)
      {
        graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePorts);
      }

      sourcePorts = null;
      graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
      if (targetPorts != null)
      {
        graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPorts);
      }

      targetPorts = null;
      graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
      if (sourceGroups != null)
      {
        graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroups);
      }

      sourceGroups = null;
      graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
      if (targetGroups != null)
      {
        graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroups);
      }

      targetGroups = null;
      dummyEdges = null;
      paths = null;
    }

    /// <summary>
    /// This is true when the edge's source is not a dummy with a single incoming dummy edge. That
    /// holds for the first edge of a path.
    /// </summary>
    private bool RedirectEdgePorts(Edge edge, IDictionary<object, object> dummyEdges)
    {
      // The indexer on dummyEdges is expected to return null for keys it does not hold.
      return edge.Source.InDegree != 1 || dummyEdges[edge.Source.FirstInEdge] == null;
    }

    /// <summary>
    /// This is the counterpart check used for the target side.
    /// </summary>
    private bool RedirectEdgeGroups(Edge edge, IDictionary<object, object> dummyEdges)
    {
      return edge.Target.OutDegree != 1 || dummyEdges[edge.Target.FirstOutEdge] == null;
    }

    /// <summary>
    /// Gets or sets the core layout algorithm that is run on the converted graph.
    /// </summary>
    public virtual ILayoutAlgorithm CoreLayout
    {
      get
      {
        return core;
      }
      set
      {
        core = value;
      }
    }

    /// <summary>
    /// Gets or sets whether the edge group ids of an original edge are passed on to the dummy edges that replace it.
    /// </summary>
    public virtual bool AdoptEdgeGroups
    {
      get
      {
        return adoptEdgeGroups;
      }
      set
      {
        adoptEdgeGroups = value;
      }
    }

    /// <summary>
    /// Gets or sets whether the port constraints of an original edge are passed on to the dummy edges that replace it.
    /// </summary>
    public virtual bool AdoptPortConstraints
    {
      get
      {
        return adoptPortConstraints;
      }
      set
      {
        adoptPortConstraints = value;
      }
    }

    /// <summary>
    /// Gets or sets whether the affected state of an original edge is passed on to the dummy edges that replace it.
    /// </summary>
    public virtual bool AdoptAffectedEdges
    {
      get
      {
        return adoptAffectedEdges;
      }
      set
      {
        adoptAffectedEdges = value;
      }
    }

    /// <summary>
    /// Called for each edge after it has been replaced by a path of dummy nodes.
    /// </summary>
    /// <param name="graph">
    /// The input graph  the edge and the path belongs to.
    /// </param>
    /// <param name="edge">
    /// The edge.
    /// </param>
    /// <param name="dummyNodes">
    /// One path corresponding to an edge in the input graph.
    /// </param>
    protected virtual void AddedPathForEdge(LayoutGraph graph, Edge edge, NodeList dummyNodes)
    {
    }

    /// <summary>
    /// Gets or sets the data provider key that marks the edges affected by the core layout algorithm.
    /// </summary>
    /// <exception cref="ArgumentException" />
    public virtual object AffectedEdgesDpKey
    {
      get
      {
        return affectedEdgesKeyValue;
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentException("null");
        }
        affectedEdgesKeyValue = value;
      }
    }

    /// <summary>
    /// The default <see cref="T:zaldaNia.Algorithms.EdgeDpKey" /> that specifies whether an edge should be handled by this converter
    /// if no explicit value is given in the <see cref="T:zaldaNia.Layout.LayoutGraph" />, i.e. <see cref="M:zaldaNia.Layout.LayoutGraph.GetDataProvider(System.Object)" />
    /// returns null.
    /// </summary>
    public static readonly EdgeDpKey<bool> DefaultAffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(BendConverter), "DefaultAffectedEdgesDpKey");

    /// <summary>
    /// For dummy edges, this returns the original edge's source constraint. Inner dummy edges get
    /// null.
    /// </summary>
    private sealed class SourcePortConstraintProvider : DataProviderAdapter
    {
      private readonly BendConverter converter;

      public SourcePortConstraintProvider(BendConverter converter)
      {
        this.converter = converter;
      }

      public override object Get(object dataHolder)
      {
        // A null result means dataHolder is a real edge, so the original value is returned
        // unchanged.
        object dummyEdge = converter.dummyEdges[dataHolder];
        if (dummyEdge == null)
        {
          return converter.sourcePorts.Get(dataHolder);
        }
        else
        {
          Edge edge = (Edge)dataHolder;
          if (converter.RedirectEdgePorts(edge, converter.dummyEdges))
          {
            return converter.sourcePorts.Get(dummyEdge);
          }
        }
        return null;
      }
    }

    private sealed class TargetPortConstraintProvider : DataProviderAdapter
    {
      private readonly BendConverter converter;

      public TargetPortConstraintProvider(BendConverter converter)
      {
        this.converter = converter;
      }

      public override object Get(object dataHolder)
      {
        object dummyEdge = converter.dummyEdges[dataHolder];
        if (dummyEdge == null)
        {
          return converter.targetPorts.Get(dataHolder);
        }
        else
        {
          Edge edge = (Edge)dataHolder;

          if (converter.RedirectEdgeGroups(edge, converter.dummyEdges))
          {
            return converter.targetPorts.Get(dummyEdge);
          }
        }
        return null;
      }
    }

    private sealed class SourceGroupIdProvider : DataProviderAdapter
    {
      private readonly BendConverter converter;

      public SourceGroupIdProvider(BendConverter converter)
      {
        this.converter = converter;
      }

      public override object Get(object dataHolder)
      {
        object dummyEdge = converter.dummyEdges[dataHolder];

        if (dummyEdge == null)
        {
          return converter.sourceGroups.Get(dataHolder);
        }
        else
        {
          Edge edge = (Edge)dataHolder;
          if (converter.RedirectEdgePorts(edge, converter.dummyEdges))
          {
            return converter.sourceGroups.Get(dummyEdge);
          }
        }
        return null;
      }
    }

    private sealed class TargetGroupIdProvider : DataProviderAdapter
    {
      private readonly BendConverter converter;

      public TargetGroupIdProvider(BendConverter converter)
      {
        this.converter = converter;
      }

      public override object Get(object dataHolder)
      {
        object dummyEdge = converter.dummyEdges[dataHolder];

        if (dummyEdge == null)
        {
          return converter.targetGroups.Get(dataHolder);
        }
        else
        {
          Edge edge = (Edge)dataHolder;

          if (converter.RedirectEdgeGroups(edge, converter.dummyEdges))
          {
            return converter.targetGroups.Get(dummyEdge);
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Every dummy edge inherits the affected mark of the edge it replaces.
    /// </summary>
    private sealed class AffectedEdgesProvider : DataProviderAdapter
    {
      private readonly BendConverter converter;

      public AffectedEdgesProvider(BendConverter converter)
      {
        this.converter = converter;
      }

      public override bool GetBool(object dataHolder)
      {
        object dummyEdge = converter.dummyEdges[dataHolder];

        if (dummyEdge == null)
        {
          return converter.affectedEdgesDp.GetBool(dataHolder);
        }
        else
        {
          return converter.affectedEdgesDp.GetBool(dummyEdge);
        }
      }
    }
  }
}
