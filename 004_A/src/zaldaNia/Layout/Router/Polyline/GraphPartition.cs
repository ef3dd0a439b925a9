/*
 * GraphPartition wraps an obstacle partition: clients register rectangular obstacles through
 * CreateObstacle, and Init turns them into the wrapped partition's cells. Init first derives the
 * largest edge-to-edge distance and subscribes to the wrapped partition's decomposition events. It
 * then lets registered extensions prepare, computes padded bounds around the graph and all
 * obstacles, and finally calls the wrapped partition's Init. Decomposition events are forwarded to
 * the registered listeners, newest first; newly created cells get a CellSegmentManager before the
 * listeners see them. Clear releases extensions, the subscription, the edge infos and all
 * obstacles, so Init must run again before reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ya = zaldaNia.Algorithms;
using yg = zaldaNia.Algorithms.Geometry;
using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// The graph partition hides the management of the partition creation and pruning.
  /// This class creates the obstacles and its data structure. The bounds for every
  /// obstacle are provided by this class. Additional capability to extend the
  /// functionality of the partition is given to its clients: They can register
  /// for the granular phores of the partition creation and get access to
  /// the temporary obstacles, which are replaced by the corresponding cells
  /// after the creation.       
  /// </summary>
  public class GraphPartition : IPartition, IDynamicDecomposition, IDecompositionListener
  {
    /// <summary>
    /// Safety margin added on top of the largest distance requirement found in GetPadding.
    /// </summary>
    private const double pADDING = 100.0;

    private readonly IObstaclePartition obstaclePartition;
    private readonly IList<object> extensions;
    /// <summary>
    /// Keyed by an obstacle's data object; node lookups in GetCells go through this map.
    /// </summary>
    private readonly HashMap data2Obstacle;

    private readonly ObjectArrayList obstacles;
    private PathSearchConfiguration configuration;
    private double minimumEdgeEdgeDistance;

    public GraphPartition(IObstaclePartition partition)
    {
      this.obstaclePartition = partition;
      obstacles = new ObjectArrayList();
      extensions = new ObjectArrayList();
      data2Obstacle = new HashMap();
    }

    protected internal virtual IObstaclePartition Partition => obstaclePartition;

    /// <summary>
    /// @see #addDynamicDecompositionListener(zaldania.layout.router.polyline.DecompositionListener)
    /// </summary>
    public virtual void AddDynamicDecompositionListener(IDecompositionListener listener)
    {
      // Listeners that also implement IGraphPartitionExtension additionally receive
      // PreparePartition in Init and CleanUp in Clear.
      extensions.Add(listener);
    }

    /// <summary>
    /// @see #removeDynamicDecompositionListener(zaldania.layout.router.polyline.DecompositionListener)
    /// </summary>
    public virtual void RemoveDynamicDecompositionListener(IDecompositionListener listener)
    {
        extensions.Remove(listener);
    }

    /// <summary>
    /// Partitions the graph bounds recursively using the
    /// {@link PartitionGrid} as cells for the obstacles.
    /// Precondition: The nodes and their neighbor informations described in the obstacle class have to be set.  
    /// </summary>
    public virtual void Init(PathSearchConfiguration configuration)
    {
      this.configuration = configuration;
      // OnCellCreated reads this value for every cell, so it is set before obstaclePartition.Init
      // at the end of this method.
      minimumEdgeEdgeDistance = CalculateMinimumEdgeEdgeDistance();
      // Subscribing before obstaclePartition.Init lets decomposition events raised by the wrapped
      // partition reach this class and be forwarded.
      if (obstaclePartition is IDynamicDecomposition)
      {
        ((IDynamicDecomposition)obstaclePartition).AddDynamicDecompositionListener(this);
      }
      // Extensions receive this partition and run before the bounds are computed, so obstacles
      // they add through CreateObstacle are covered by the bounds and passed to Init.
      for (int i = 0; i < extensions.Count; i++)
      {
        if (extensions[i] is IGraphPartitionExtension)
        {
          ((IGraphPartitionExtension)extensions[i]).PreparePartition(configuration, this);
        }
      }

      // The bounds must enclose every obstacle, because the wrapped partition is initialized with
      // both.
      ygm.YRectangle bounds = GetGraphBounds(configuration.Graph, obstacles);
      obstaclePartition.Init(obstacles, bounds);
    }

    internal virtual yg.YRectangle GetGraphBounds(LayoutGraph graph, IList<object> obstacles)
    {
      var edges = new ya.EdgeList();
      var router = configuration.GetLayoutDataProvider();
      ya.IEdgeCursor ec = graph.GetEdgeCursor();
      while (ec.Ok)
      {
        ya.Edge e = ec.Edge;
        // Flagged edges are left out of the bounding box; GetPadding instead accounts for them
        // through their minimum first and last segment lengths.
        if (!router.IsEdgeFlagged(e))
        {
          edges.Add(e);
        }
        ec.Next();
      }
      yg.Rectangle2D bounds = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), edges.Edges());
      IEnumerator it = obstacles.GetEnumerator();
      while (it.MoveNext())
      {
        ygm.YRectangle rect = ((Obstacle)it.Current).Bounds;
        var r2d = new yg.Rectangle2D(rect.X, rect.Y, rect.Width, rect.Height);
        // Passing bounds as the destination grows it in place, so after the loop it encloses every
        // obstacle.
        yg.Rectangle2D.Union(bounds, r2d, bounds);
      }
      var padding = GetPadding();
      // Example: bounds (0, 0, 200, 100) with padding 110 give (-110, -110, 420, 320), a margin of
      // 110 on every side.
      return new ygm.YRectangle(bounds.X - padding, bounds.Y - padding, bounds.Width + 2.0 * padding,
                                bounds.Height + 2.0 * padding);
    }

    internal virtual double GetPadding()
    {
      LayoutGraph graph = configuration.Graph;
      EdgeRouter router = configuration.EdgeRouter;
      // The padding starts at the router's node-to-edge distance and only grows from there.
      double value = router.MinimumNodeToEdgeDistance;

      // respect minimum first  and last segment length
      PolylineRoutingContext idp = configuration.GetLayoutDataProvider();
      ya.IEdgeCursor edgeCursor = graph.GetEdgeCursor();

      while (edgeCursor.Ok)
      {
        ya.Edge edge = edgeCursor.Edge;
        // Only flagged edges contribute their minimum first and last segment lengths, so there is
        // room for those segments near the outer border.
        if (idp.IsEdgeFlagged(edge))
        {
          EdgeLayoutDescriptor edd = router.GetEdgeLayoutDescriptor(edge);
          value = Math.Max(value, edd.MinimumFirstSegmentLength);
          value = Math.Max(value, edd.MinimumLastSegmentLength);
        }
        edgeCursor.Next();
      }

      // Node halos are optional; without a provider this step is skipped, and nodes without a halo
      // are ignored.
      ya.IDataProvider halos = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
      if (halos != null)
      {
        ya.INodeCursor c = graph.GetNodeCursor();
        while (c.Ok)
        {
          ya.Node node = c.Node;
          NodeHalo halo = (NodeHalo)halos.Get(node);
          if (halo != null)
          {
            value = Math.Max(value, halo.Top);
            value = Math.Max(value, halo.right);
            value = Math.Max(value, halo.bottom);
            value = Math.Max(value, halo.left);
          }
          c.Next();
        }
      }

      // Example: node-to-edge distance 10, largest flagged segment length 15 and largest halo side
      // 5 give max 15, plus 100, for a padding of 115.
      return value + pADDING;
    }

    public virtual IList<object> GetNeighbors(PartitionCell cell)
    {
      return obstaclePartition.GetNeighbors(cell);
    }

    /// <summary>
    /// Returns all nodes that are included by this partition cells bounds.
    /// </summary>
    public virtual IList<object> GetNodes(PartitionCell cell)
    {
      IList<object> obstacles = obstaclePartition.GetObstacles(cell);
      var result = new ObjectArrayList();
      // A null or empty obstacle list yields an empty result rather than null.
      if ((obstacles != null) && !CollectionExtensions.IsEmptyCollection<object>(obstacles))
      {
        IEnumerator it = obstacles.GetEnumerator();
        while (it.MoveNext())
        {
          var obstacle = (Obstacle)it.Current;
          // Obstacles whose data is not a Node are skipped, so the result holds only node objects.
          if (obstacle.Data is ya.Node)
          {
            result.Add(obstacle.Data);
          }
        }
      }
      return result;
    }

    public virtual IList<object> GetObstacles(PartitionCell cell)
    {
      return obstaclePartition.GetObstacles(cell);
    }

    public virtual IList<object> GetCells(ya.Node node)
    {
      // Only nodes that were passed as data to CreateObstacle are known; any other node causes an
      // ArgumentException.
      var obstacle = (Obstacle)data2Obstacle[node];

      if (obstacle == null)
      {
        throw new ArgumentException("Unknown node");
      }
      return obstaclePartition.GetCells(obstacle);
    }

    public virtual IList<object> GetCells(ygm.YRectangle rect)
    {
      return ((IPartition)obstaclePartition).GetCells(rect);
    }

    public virtual ygm.YRectangle Bounds => obstaclePartition.Bounds;

    public virtual void Clear()
    {
      for (int i = 0; i < extensions.Count; i++)
      {
        if (extensions[i] is IGraphPartitionExtension)
        {
          ((IGraphPartitionExtension)extensions[i]).CleanUp();
        }
      }
      if (obstaclePartition is IDynamicDecomposition)
      {
        ((IDynamicDecomposition)obstaclePartition).RemoveDynamicDecompositionListener(this);
      }
      // Needs the configuration set by Init; it is nulled right after, so calling Clear without a
      // preceding Init fails here.
      PolylineRoutingContext ldp = configuration.GetLayoutDataProvider();
      ldp.ClearEdgeInfos();
      configuration = null;
      data2Obstacle.Clear();
      obstacles.Clear();
      obstaclePartition.Clear();
    }

    public virtual void OnCellSubdivided(PartitionCell cell, IList<object> subCells)
    {
      // Listeners are notified in reverse registration order, so the most recently added one goes
      // first; every entry is cast to IDecompositionListener.
      for (int i = (extensions.Count - 1); i >= 0; i--)
      {
        ((IDecompositionListener)extensions[i]).OnCellSubdivided(cell, subCells);
      }
    }

    public virtual void OnCellFinalized(PartitionCell finalizedCell)
    {
      for (int i = (extensions.Count - 1); i >= 0; i--)
      {
        ((IDecompositionListener)extensions[i]).OnCellFinalized(finalizedCell);
      }
    }

    public virtual void OnCellUnlocked(PartitionCell unlockedCell)
    {
      for (int i = (extensions.Count - 1); i >= 0; i--)
      {
        ((IDecompositionListener)extensions[i]).OnCellUnlocked(unlockedCell);
      }
    }

    public virtual void OnCellCreated(PartitionCell createdCell)
    {
      // The segment manager is attached before the listeners run, so they already find it on the
      // new cell.
      var cem = new CellSegmentManager(createdCell, minimumEdgeEdgeDistance,
                                       configuration.EdgeRouter.Grid);
      createdCell.SetCellEdgeSegmentManager(cem);

      for (int i = (extensions.Count - 1); i >= 0; i--)
      {
        ((IDecompositionListener)extensions[i]).OnCellCreated(createdCell);
      }
    }

    /// <summary>
    /// Maximum over all edges, flagged or not; a graph without edges yields 0.
    /// </summary>
    private double CalculateMinimumEdgeEdgeDistance()
    {
      double result = 0;
      var router = configuration.EdgeRouter;
      ya.IEdgeCursor ec = configuration.Graph.EdgeList.Edges();
      while (ec.Ok)
      {
        ya.Edge e = ec.Edge;
        result = Math.Max(result, router.GetEdgeLayoutDescriptor(e).MinimumEdgeToEdgeDistance);
        ec.Next();
      }
      return result;
    }

    public virtual Obstacle CreateObstacle(ygm.YRectangle bounds, object data)
    {
      var obstacle = new Obstacle(bounds, data);
      // Reusing a data object overwrites its map entry, while the obstacle list keeps both
      // obstacles.
      data2Obstacle[data] = obstacle;
      obstacles.Add(obstacle);
      return obstacle;
    }

    public virtual Obstacle GetObstacle(object data)
    {
      return (Obstacle)data2Obstacle[data];
    }
  }
}
