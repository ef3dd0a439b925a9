/*
 * Runs the core layout and then, when the mode is nonzero, a scope provider is registered and time
 * remains in the budget, moves scoped nodes that sit closer to another node than the margin. Each
 * node is wrapped in a NodeBox whose bounds are grown by half the margin, and the intersection
 * sweep hands overlapping pairs to an IntersectionMarker. The marker writes each scoped node of
 * such a pair into a hashed node map. That map is registered as the affected-nodes provider for a
 * PartialLayout that gets the remaining time. Edges are hidden and partition cell ids are taken
 * off for the partial run, and both are restored afterwards.
 */
using System;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Partial;
using zaldaNia.Layout.Grid;

#pragma warning disable 108

/// <summary>
/// This stage decides which nodes should be affected by a subsequent partial layout call
/// and applies the partial layout as well as an optional time limitation
/// </summary>
internal class ScopedPartialLayoutStage : LayoutStageBase
{
    /// <summary>
    /// Boolean per node: only nodes with true here can be put into the affected set and moved by
    /// the partial layout.
    /// </summary>
    public static readonly NodeDpKey<bool> ScopeKey = new NodeDpKey<bool>(typeof (ScopedPartialLayoutStage), "ScopeDpkey");

    /// <summary>
    /// Minimum node spacing. Each box grows by half of it on every side, so two boxes meet exactly
    /// when their nodes are closer than the margin.
    /// </summary>
    private double margin;
    /// <summary>
    /// Total time in milliseconds for the whole run. The time already spent since startTime is
    /// subtracted from it before the partial layout starts.
    /// </summary>
    private long budget;
    /// <summary>
    /// Timestamp on the same clock as LangSupport.GetFixedTimeMillis, which ApplyLayout uses to
    /// measure the time spent.
    /// </summary>
    private long startTime;
    /// <summary>
    /// Zero turns off the overlap pass, so ApplyLayout then only runs the core layout.
    /// </summary>
    private sbyte mode;

    /// <summary>
    /// Creates a new instance of <see cref="ScopedPartialLayoutStage"/>.
    /// </summary>
    public ScopedPartialLayoutStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
    {
    }

    /// <summary>
    /// Builds a stage and sets all four values through the virtual setters, so a subclass that
    /// overrides them sees these calls too.
    /// </summary>
    internal static ScopedPartialLayoutStage Create(ILayoutAlgorithm coreLayout, double margin, long budget, sbyte mode, long startTime)
    {
      ScopedPartialLayoutStage stage = new ScopedPartialLayoutStage(coreLayout);
      stage.SetMargin(margin);
      stage.SetBudget(budget);
      stage.SetMode(mode);
      stage.SetStartTime(startTime);
      return stage;
    }

    /// <summary>
    /// Getter for the margin
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double Margin()
    {
      return margin;
    }

    /// <summary>
    /// Setter for the margin
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetMargin(double value)
    {
      this.margin = value;
    }

    /// <summary>
    /// Getter for the time budget
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual long Budget()
    {
      return budget;
    }

    /// <summary>
    /// Setter for the time budget
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetBudget(long value)
    {
      this.budget = value;
    }

    /// <summary>
    /// Getter for the start time
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual long StartTime()
    {
      return startTime;
    }

    /// <summary>
    /// Setter for the start time
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetStartTime(long value)
    {
      this.startTime = value;
    }

    /// <summary>
    /// Getter for the mode
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual sbyte Mode()
    {
      return mode;
    }

    /// <summary>
    /// Setter for the mode
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetMode(sbyte value)
    {
      this.mode = value;
    }

    /// <summary>
    /// Boxes every node with its scope flag and runs the intersection sweep. Returns true once any
    /// scoped node has been written into affectedNodes. A pair of two unscoped nodes marks nothing.
    /// ApplyLayout checks that the scope provider exists before calling this.
    /// </summary>
    private bool MarkScopedOverlaps(zaldaNia.Layout.LayoutGraph layoutGraph, zaldaNia.Algorithms.INodeMap affectedNodes)
    {
      zaldaNia.Algorithms.IDataProvider scopeProvider = layoutGraph.GetDataProvider(ScopeKey);
      zaldaNia.Algorithms.YList list = new zaldaNia.Algorithms.YList();
      zaldaNia.Algorithms.INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        zaldaNia.Algorithms.Node node = nodeCursor.Node;
        list.Add(new NodeBox(this, node, layoutGraph, scopeProvider.GetBool(node)));
        nodeCursor.Next();
      }
      IntersectionMarker marker = new IntersectionMarker(affectedNodes);
      zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(list, marker);
      return marker.HasMarked();
    }

    /// <summary>
    /// Applies the stage layout.
    /// </summary>
    /// <param name="graph">The graph to be layouted.</param>
    public override void ApplyLayout(LayoutGraph graph)
    {
      // The core layout always runs first, so the overlap pass works on its result.
      ApplyLayoutCore(graph);
      if ((mode != 0) && (graph.GetDataProvider(ScopeKey) != null))
      {
        // Example: a budget of 1000 with 300 ms already spent since startTime leaves 700 for the
        // partial layout. Zero or less skips the pass.
        long remaining = ((budget) - (LangSupport.GetFixedTimeMillis() - startTime));
        if (remaining > 0)
        {
          zaldaNia.Algorithms.INodeMap map = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
          if (MarkScopedOverlaps(graph, map) == false)
          {
            // Nothing has been registered or hidden yet at this point, so returning leaves the
            // graph as the core layout left it.
            return;
          }
          graph.AddDataProvider(PartialLayout.AffectedNodesDpKey, map);
          // Edges are hidden so the partial layout sees only nodes. UnhideAll brings them back at
          // the end.
          LayoutGraphHider lghider = new LayoutGraphHider(graph);
          lghider.HideEdges();
          // The partition cell ids are taken off for the partial run and put back afterwards under
          // the same key.
          zaldaNia.Algorithms.IDataProvider dpPartitionId = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
          if (dpPartitionId != null)
          {
            graph.RemoveDataProvider(PartitionGrid.PartitionCellIdDpKey);
          }
          PartialLayout ar = new PartialLayout(null);
          ar.MaximumDuration = remaining;
          ar.SubgraphPlacement = zaldaNia.Layout.Partial.SubgraphPlacement.FromSketch;
          // The margin is rounded up to a whole distance, so for example 7.2 becomes 8.
          ar.MinimumNodeDistance = LangSupport.TruncateToInt(Math.Ceiling(Margin()));
          ar.ComponentAssignmentStrategy = ComponentAssignmentStrategy.Single;
          ar.EdgeRoutingStrategy = EdgeRoutingStrategy.Straightline;
          ar.ConsiderNodeAlignment = false;
          ar.ApplyLayout(graph);
          if (dpPartitionId != null)
          {
            graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, dpPartitionId);
          }
          // Removes the affected-nodes provider added above so later stages do not see it.
          graph.RemoveDataProvider(PartialLayout.AffectedNodesDpKey);
          lghider.UnhideAll();
        }
      }
    }

    /// <summary>
    /// Plane object for the intersection sweep. It holds a node, its margin-enlarged bounds and its
    /// scope flag.
    /// </summary>
    private class NodeBox : zaldaNia.Algorithms.Geometry.IPlaneObject
    {
      private readonly zaldaNia.Algorithms.Node node;
            private readonly zaldaNia.Algorithms.Geometry.YRectangle bounds;
      private readonly bool scoped;
            private readonly ScopedPartialLayoutStage stage;

        internal  NodeBox(ScopedPartialLayoutStage owner, zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph layoutGraph, bool scoped)
        {
        stage = owner;
        this.node = node;
        // Half the margin on each box means two boxes overlap when the gap between the nodes is
        // below the full margin. For example, margin 10 with nodes 8 apart gives 5 + 5 > 8.
        bounds = Enlarge(layoutGraph.GetBoundingBox(node), stage.margin*.5D);
        this.scoped = scoped;
        }

      public virtual zaldaNia.Algorithms.Geometry.YRectangle BoundingBox
      {
        get
        {
          return bounds;
        }
      }

      /// <summary>
      /// Whether the node is higher prioritized as far as moving is concerned
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool IsScoped()
      {
        return scoped;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual zaldaNia.Algorithms.Node GetNode()
      {
        return node;
      }

      private zaldaNia.Algorithms.Geometry.YRectangle Enlarge(zaldaNia.Algorithms.Geometry.YRectangle rectangle, double inset)
      {
        zaldaNia.Algorithms.Geometry.YPoint point1 = rectangle.Location;
        // Example: a rectangle at (10,20), 30 by 40, with inset 5 becomes (5,15), 40 by 50.
        return new zaldaNia.Algorithms.Geometry.YRectangle(point1.X - inset, point1.Y - inset, rectangle.Width + 2D*inset, rectangle.Height + 2D*inset);
      }
    }

    /// <summary>
    /// Receives pairs from the intersection sweep and writes every scoped node of a truly
    /// overlapping pair into the shared node map.
    /// </summary>
    private class IntersectionMarker : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler
    {
        private bool marked;
      private readonly zaldaNia.Algorithms.INodeMap affectedNodes;

        internal  IntersectionMarker(zaldaNia.Algorithms.INodeMap nodeMap)
        {
        affectedNodes = nodeMap;
        }

        public virtual bool HasMarked()
        {
            return marked;
        }

        public virtual void CheckIntersection(object object1, object object2)
        {
          ScopedPartialLayoutStage.NodeBox first = (ScopedPartialLayoutStage.NodeBox) object1;
          ScopedPartialLayoutStage.NodeBox second = (ScopedPartialLayoutStage.NodeBox) object2;
            // Only pairs whose enlarged boxes really intersect count.
            if (!zaldaNia.Algorithms.Geometry.YRectangle.Intersects(first.BoundingBox, second.BoundingBox))
            {
            return;
            }
          // Either node, both or neither may be marked. The unscoped side of a pair stays out of
          // the map, so it is not moved.
          if (first.IsScoped())
          {
            marked = true;
            affectedNodes.SetBool(first.GetNode(), true);
          }
          if (second.IsScoped())
          {
            marked = true;
            affectedNodes.SetBool(second.GetNode(), true);
          }
        }
    }
}
