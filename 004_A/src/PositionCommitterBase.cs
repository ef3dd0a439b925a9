/*
 * Copies node positions computed by the layouter onto the graph's node layouts, either at once or
 * in bounded steps. Both committers choose their source the same way: for a CopiedLayoutGraph the
 * node objects and layouts come from the original graph, otherwise from the graph itself. Each
 * node's data is found through the layouter, and nodes without it are left alone. Layout locations
 * are top-left corners while the layouter reports centers, so half the width and height is
 * converted.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal abstract class PositionCommitterBase {
  protected ThrottledOrganicLayout layouter;
  
  protected LayoutGraph graph;

  /// <summary>
  /// Both arguments are required; a null one throws ArgumentException before any field is set.
  /// </summary>
  protected PositionCommitterBase(ThrottledOrganicLayout layouter, LayoutGraph graph) {
    if (graph == null) {
      throw new ArgumentException("LayoutGraph must not be null");
    }
    if (layouter == null) {
      throw new ArgumentException("Layouter must not be null");
    }
    this.layouter = layouter;
    this.graph = graph;
  }
  
  public class SmoothPositionCommitter : PositionCommitterBase {
    public SmoothPositionCommitter(ThrottledOrganicLayout layouter, LayoutGraph graph) 
        : base(layouter, graph) {
    }

    /// <summary>
    /// Returns the largest step taken in this call, or 0 when no node moved.
    /// </summary>
    public virtual double CommitSmoothly(double maxMovement, double factor) {
      IToggleable iterator;
      ILayoutProvider layoutProvider;
      if (graph is CopiedLayoutGraph) {
        IGraphAdapter originalGraph = ((CopiedLayoutGraph) graph).OriginalGraph;
        layoutProvider = ((CopiedLayoutGraph) graph).OriginalLayout;
        iterator = CollectionExtensions.NodeObjectIterator(originalGraph);
      }
      else {
        iterator = CollectionExtensions.NodeObjectIterator(graph);
        layoutProvider = graph;
      }
      double result = 0.0;
      while (iterator.IsEnabled()) {
        object node = iterator.GetValue();
        INodeView nodeView = layouter.FindNodeData(node);
        if (nodeView != null) {
          zaldaNia.Layout.INodeLayout nodeLayout = layoutProvider.GetNodeLayout(node);
          double x = nodeLayout.X + nodeLayout.Width/2.0;
          double y = nodeLayout.Y + nodeLayout.Height/2.0;
          double targetX = nodeView.GetX();
          double targetY = nodeView.GetY();
          double dx = targetX - x;
          double dy = targetY - y;
          double distance = Math.Sqrt((dx *dx)+(dy*dy));
          // Example: center (0, 0), target (30, 40), factor 0.5 and maxMovement 10 give distance
          // 50, step min(10, 25) = 10 and new center (6, 8).
          if (distance > 1.5) {
            double step = Math.Min(maxMovement, distance*factor);
            result = Math.Max(result, step);
            // Moves the center step units along the unit direction, then converts it back to a
            // top-left corner.
            double newX = x + step*dx/distance-nodeLayout.Width/2.0;
            double newY = y + step*dy/distance-nodeLayout.Height/2.0;
            nodeLayout.SetLocation(newX, newY);
          }
        }
      }
      return result;
    }
  }

  public class PositionCommitter : PositionCommitterBase {
    public PositionCommitter(ThrottledOrganicLayout layouter, LayoutGraph graph) 
        : base(layouter, graph) {
    }

    public virtual void Commit() {
      IToggleable iterator;
      ILayoutProvider layoutProvider;
      if (graph is CopiedLayoutGraph) {
        IGraphAdapter originalGraph = ((CopiedLayoutGraph) graph).OriginalGraph;
        layoutProvider = ((CopiedLayoutGraph) graph).OriginalLayout;
        iterator = CollectionExtensions.NodeObjectIterator(originalGraph);
      }
      else {
        iterator = CollectionExtensions.NodeObjectIterator(graph);
        layoutProvider = graph;
      }
      while (iterator.IsEnabled()) {
        object node = iterator.GetValue();
        INodeView nodeView = layouter.FindNodeData(node);
        if (nodeView != null) {
          zaldaNia.Layout.INodeLayout nodeLayout = layoutProvider.GetNodeLayout(node);
          double height = nodeLayout.Height;
          double width = nodeLayout.Width;
          // Places the node so its center lands exactly on the layouter's center, with no distance
          // threshold.
          nodeLayout.SetLocation(nodeView.GetX()-width/2.0,
                                 nodeView.GetY()-height/2.0);
        }
      }
    }
  }
}
