using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Utils;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Layout
{
  /// <summary>
  /// Abstract base class for graphs with layout information.
  /// </summary>
  /// <remarks>
  /// This graph is intended to simplify implementation of layout algorithms. This class
  /// provides default implementations for geometry queries on nodes and edges. These
  /// implementations use {@link LayoutGraph#getLayout(Node)} and 
  /// {@link LayoutGraph#getLayout(Edge)} to access the layout information of nodes
  /// and edges. Implementors therefore only have tell how they obtain the layout information
  /// from their graph structure.
  /// </remarks>
  public abstract class LayoutGraph : zaldaNia.Algorithms.Graph, ILayoutProvider
  {
    private ILabelLayoutFactory labelFactory;

    /// <summary>
    /// Creates a factory for node and edge labels.
    /// </summary>
    /// <seealso cref="LayoutGraph.GetLabelFactory()"/>
    protected abstract ILabelLayoutFactory CreateLabelFactory();

    /// <summary>
    /// Return the layout information for the given node.
    /// </summary>
    public abstract INodeLayout GetLayout([NotNull] zaldaNia.Algorithms.Node node);

    /// <summary>
    /// Return the layout information for the given edge.
    /// </summary>
    public abstract IEdgeLayout GetLayout([NotNull] zaldaNia.Algorithms.Edge edge);

    /// <summary>
    /// Returns the label layout objects for the given node.
    /// </summary>
    public abstract INodeLabelLayout[] GetLabelLayout([NotNull] zaldaNia.Algorithms.Node node);

    /// <summary>
    /// Returns the label layout objects for the given edge.
    /// </summary>
    public abstract IEdgeLabelLayout[] GetLabelLayout([NotNull] zaldaNia.Algorithms.Edge edge);

    /// <summary>
    /// Returns the node that owns the given label layout.
    /// </summary>
    /// <remarks>
    /// The result node must be registered in this graph.
    /// </remarks>
    /// <seealso cref="LayoutGraph.GetLabelLayout(Node)"/>
    public abstract zaldaNia.Algorithms.Node GetOwner(INodeLabelLayout labelLayout);

    /// <summary>
    /// Returns the edge that owns the given label layout.
    /// </summary>
    /// <remarks>
    /// The result edge must be registered in this graph.
    /// </remarks>
    /// <seealso cref="LayoutGraph.GetLabelLayout(Edge)"/>
    public abstract zaldaNia.Algorithms.Edge GetOwner(IEdgeLabelLayout labelLayout);

    /// <summary>
    /// Instantiates a new LayoutGraph object.
    /// </summary>
    public LayoutGraph()
      : base()
    {
    }

    /// <summary>
    /// Instantiates a new LayoutGraph object as a copy of the given graph.
    /// </summary>
    /// <remarks>
    /// This new graph will contain new nodes in an identical topological structure. The nodes
    /// will be linked to the old nodes by a mapping maintained by the new graph.
    /// </remarks>
    public LayoutGraph(LayoutGraph subgraph) : this(subgraph, subgraph.GetNodeCursor())
    {
    }

    /// <summary>
    /// Instantiates a new LayoutGraph object as a subgraph of the given graph
    /// consisting of the nodes contained in the given ICursor.
    /// </summary>
    public LayoutGraph(LayoutGraph graph, zaldaNia.Algorithms.ICursor nodeSubset) : base(graph, nodeSubset)
    {
    }

    /// <summary>
    /// The factory is created lazily on first use, and the same instance is returned from then on.
    /// </summary>
    internal virtual ILabelLayoutFactory GetLabelFactory()
    {
      if (labelFactory == null)
      {
        labelFactory = CreateLabelFactory();
      }
      return labelFactory;
    }

    /// <summary>
    /// The object must be a Node of this graph; any other type fails the cast.
    /// </summary>
    internal virtual INodeLayout GetNodeLayout(object node)
    {
      return GetLayout((zaldaNia.Algorithms.Node) node);
    }

    /// <summary>
    /// Interface calls are routed through the internal virtual method, so a subclass override also
    /// applies to callers that use ILayoutProvider.
    /// </summary>
    INodeLayout ILayoutProvider.GetNodeLayout(object node)
    {
      return GetNodeLayout(node);
    }

    /// <summary>
    /// The object must be an Edge; any other type fails the cast.
    /// </summary>
    internal virtual IEdgeLayout GetEdgeLayout(object edge)
    {
      return GetLayout((zaldaNia.Algorithms.Edge) edge);
    }

    IEdgeLayout ILayoutProvider.GetEdgeLayout(object edge)
    {
      return GetEdgeLayout(edge);
    }

    internal virtual INodeLabelLayout[] GetNodeLabelLayout(object node)
    {
      return GetLabelLayout((zaldaNia.Algorithms.Node) node);
    }

    INodeLabelLayout[] ILayoutProvider.GetNodeLabelLayout(object node)
    {
      return GetNodeLabelLayout(node);
    }

    internal virtual IEdgeLabelLayout[] GetEdgeLabelLayout(object edge)
    {
      return GetLabelLayout((zaldaNia.Algorithms.Edge) edge);
    }

    IEdgeLabelLayout[] ILayoutProvider.GetEdgeLabelLayout(object edge)
    {
      return GetEdgeLabelLayout(edge);
    }

    /// <summary>
    /// Returns the center x coordinate  of a node's bounding box in the drawing.
    /// </summary>
    public virtual double GetCenterX(zaldaNia.Algorithms.Node node)
    {
      INodeLayout layout = GetLayout(node);
      // The center is the top-left corner plus half the size. For example, X = 80 with Width = 40
      // gives 100.
      return layout.X + layout.Width / 2d;
    }

    /// <summary>
    /// Returns the center y coordinate of a node's bounding box in the drawing.
    /// </summary>
    public virtual double GetCenterY(zaldaNia.Algorithms.Node node)
    {
      INodeLayout layout = GetLayout(node);
      return layout.Y + layout.Height / 2d;
    }

    /// <summary>
    /// Returns the center of a node's bounding box in the drawing.
    /// </summary>
    public virtual YPoint GetCenter(zaldaNia.Algorithms.Node node)
    {
      return new YPoint(GetCenterX(node), GetCenterY(node));
    }

    /// <summary>
    /// Returns the X-coordinate of the given node in the drawing.
    /// </summary>
    public virtual double GetX(zaldaNia.Algorithms.Node node)
    {
      return GetLayout(node).X;
    }

    /// <summary>
    /// Returns the Y-coordinate of the given node in the drawing.
    /// </summary>
    public virtual double GetY(zaldaNia.Algorithms.Node node)
    {
      return GetLayout(node).Y;
    }

    /// <summary>
    /// Returns the upper left corner of a node in the drawing.
    /// </summary>
    /// <remarks>
    /// Note that this convenience method creates a new instance of <see cref="YPoint"/>.
    /// </remarks>
    public virtual YPoint GetLocation(zaldaNia.Algorithms.Node node)
    {
      INodeLayout layout = GetLayout(node);
      return new YPoint(layout.X, layout.Y);
    }

    /// <summary>
    /// Returns the width of a node in the drawing.
    /// </summary>
    public virtual double GetWidth(zaldaNia.Algorithms.Node node)
    {
      return GetLayout(node).Width;
    }

    /// <summary>
    /// Returns the height of a node in the drawing.
    /// </summary>
    public virtual double GetHeight(zaldaNia.Algorithms.Node node)
    {
      return GetLayout(node).Height;
    }

    /// <summary>
    /// Returns the dimensions of a node in the drawing.
    /// </summary>
    /// <remarks>
    /// Note that this convenience method creates a new instance of <see cref="YDimension"/>.
    /// </remarks>
    public virtual YDimension GetSize(zaldaNia.Algorithms.Node node)
    {
      return new YDimension(GetWidth(node), GetHeight(node));
    }

    /// <summary>
    /// Gets the bounding box of the given node's current layout in world coordinates.
    /// </summary>
    /// <param name="node">the node</param>
    /// <returns>A new instance of type <see cref="YRectangle"/> representing the bounding box of the given node.</returns>
    public virtual YRectangle GetBoundingBox(zaldaNia.Algorithms.Node node)
    {
      return new YRectangle(GetLocation(node), GetSize(node));
    }

    /// <summary>
    /// Sets the center of the given node's bounding box in world coordinates.
    /// </summary>
    public virtual void SetCenter(zaldaNia.Algorithms.Node node, YPoint position)
    {
      SetCenter(node, position.X, position.Y);
    }

    /// <summary>
    /// Sets the center of the given node's bounding box in world coordinates.
    /// </summary>
    public virtual void SetCenter(zaldaNia.Algorithms.Node node, double x, double y)
    {
      INodeLayout layout = GetLayout(node);
      // Converts a center into the top-left corner using the current size. For example, width 40
      // and center x 100 give X = 80. Call SetSize first if the size is also changing, or the
      // center will shift.
      layout.SetLocation(x - layout.Width / 2d, y - layout.Height / 2d);
    }

    /// <summary>
    /// Sets the size in world coordinates of the given node's layout given in
    /// width and height.
    /// </summary>
    public virtual void SetSize(zaldaNia.Algorithms.Node node, double width, double height)
    {
      GetLayout(node).SetSize(width, height);
    }

    /// <summary>
    /// Sets the size in world coordinates of the given node's layout to the given
    /// size.
    /// </summary>
    public virtual void SetSize(zaldaNia.Algorithms.Node node, YDimension size)
    {
      SetSize(node, size.Width, size.Height);
    }

    /// <summary>
    /// Sets the location in world coordinates of the given node's bounding box.
    /// </summary>
    public virtual void SetLocation(zaldaNia.Algorithms.Node node, double x, double y)
    {
      GetLayout(node).SetLocation(x, y);
    }

    /// <summary>
    /// Sets the location in world coordinates of the given node's bounding box.
    /// </summary>
    public virtual void SetLocation(zaldaNia.Algorithms.Node node, YPoint position)
    {
      SetLocation(node, position.X, position.Y);
    }

    /// <summary>
    /// Sets the location in world coordinates of the given node's bounding box by a relative amount.
    /// </summary>
    public virtual void MoveBy(zaldaNia.Algorithms.Node node, double dx, double dy)
    {
      INodeLayout layout = GetLayout(node);
      // Shifts the node relative to its current top-left corner; the size is unchanged.
      layout.SetLocation(layout.X + dx, layout.Y + dy);
    }

    /// <summary>
    /// Returns the bend points associated with the given edge.
    /// </summary>
    /// <remarks>
    /// Note that this convenience method creates new instances of type <see cref="YPointPath"/>.
    /// </remarks>
    public virtual YPointPath GetPoints(zaldaNia.Algorithms.Edge edge)
    {
      IEdgeLayout layout = GetLayout(edge);
      // Copies the bend points into a new list, so changing the result does not change the edge
      // layout.
      PointList list = new PointList(layout.PointCount());
      for (int i = 0; i < layout.PointCount(); i++)
      {
        list.Add(layout.GetPoint(i));
      }
      return new YPointPath(list);
    }

    /// <summary>
    /// Returns the bend points associated with the given edge.
    /// </summary>
    /// <remarks>
    /// Note that this convenience method creates new instances of type <see cref="YList"/>.
    /// </remarks>
    public virtual zaldaNia.Algorithms.YList GetPointList(zaldaNia.Algorithms.Edge edge)
    {
      IEdgeLayout layout = GetLayout(edge);
      // Copies bends into a new list on each call.
      var list = new zaldaNia.Algorithms.YList();
      for (int i = 0; i < layout.PointCount(); i++)
      {
        list.Add(layout.GetPoint(i));
      }
      return list;
    }

    /// <summary>
    /// Returns the path of the given edge, i.e., the polyline consisting of
    /// the start/source point, all bends and the end/target point.
    /// </summary>
    /// <remarks>
    /// This method returns the resulting polyline as a world coordinates data structure
    /// of type <see cref="YPointPath"/>.
    /// 
    /// Note that this convenience method creates new instances of type <see cref="YPointPath"/>.
    /// </remarks>
    public virtual YPointPath GetPath(zaldaNia.Algorithms.Edge edge)
    {
      // Builds source end point, then bends, then target end point, all in absolute coordinates.
      // The list is new on each call.
      PointList list = new PointList();
      list.Add(GetSourcePointAbs(edge));
      zaldaNia.Algorithms.ICursor bends = GetPoints(edge).Points();
      while (bends.Ok)
      {
        list.Add(bends.Current);
        bends.Next();
      }
      list.Add(GetTargetPointAbs(edge));
      return new YPointPath(list);
    }

    /// <summary>
    /// Returns the {@link zaldaNia.util.YList} of {@link zaldaNia.geom.YPoint} instances
    /// describing the path of the given edge, i.e., the polyline consisting of
    /// the start/source point, all bends and the end/target point.
    /// </summary>
    /// <remarks>
    /// This method returns the resulting polyline as a list of world coordinates.
    ///
    /// Note that this convenience method creates new instances of type <see cref="zaldaNia.Algorithms.YList"/> and
    ///  <see cref="YPoint"/>.
    /// </remarks>
    public virtual zaldaNia.Algorithms.YList GetPathList(zaldaNia.Algorithms.Edge edge)
    {
      // Same order as GetPath: absolute source point, bends, absolute target point, in a new list
      // on each call.
      var list = new zaldaNia.Algorithms.YList();
      list.Add(GetSourcePointAbs(edge));
      zaldaNia.Algorithms.ICursor bends = GetPoints(edge).Points();
      while (bends.Ok)
      {
        list.Add(bends.Current);
        bends.Next();
      }
      list.Add(GetTargetPointAbs(edge));
      return list;
    }

    /// <summary>
    /// Sets the path of the given edge in world coordinates, i.e., the polyline consisting of
    /// the start/source point, all bends and the end/target point.
    /// </summary>
    public virtual void SetPath([NotNull] zaldaNia.Algorithms.Edge edge, [NotNull] YPointPath path)
    {
      // The first path point becomes the source end point and the last becomes the target end
      // point. Only the points between them become bends. End points are stored relative to the
      // node centers, so nodes should be placed before the path is set.
      IEdgeLayout layout = GetLayout(edge);
      layout.ClearPoints();
      IPointCursor pc = path.Points();
      YPoint point = pc.Point;
      SetSourcePointAbs(edge, point);
      YPoint last = path.Last;
      pc.Next();
      // Iteration stops when the cursor reaches the object held by path.Last. Earlier points are
      // added as bends in path order.
      while (pc.Current != last)
      {
        point = pc.Point;
        layout.AddPoint(point.X, point.Y);
        pc.Next();
      }
      SetTargetPointAbs(edge, last);
    }

    /// <summary>
    /// Sets the path of the given edge in world coordinates, i.e., the polyline consisting of
    /// the start/source point, all bends and the end/target point.
    /// </summary>
    public virtual void SetPath([NotNull] zaldaNia.Algorithms.Edge edge, [NotNull] zaldaNia.Algorithms.YList path)
    {
      // Same rule as the YPointPath overload: first and last list entries are the end points, and
      // the entries between them are bends. Every entry must be a YPoint.
      IEdgeLayout layout = GetLayout(edge);
      layout.ClearPoints();
      zaldaNia.Algorithms.ICursor pc = path.Cursor();
      YPoint point = (YPoint) pc.Current;
      SetSourcePointAbs(edge, point);
      YPoint last = (YPoint) path.Last;
      pc.Next();
      while (pc.Current != last)
      {
        point = (YPoint) pc.Current;
        layout.AddPoint(point.X, point.Y);
        pc.Next();
      }
      SetTargetPointAbs(edge, last);
    }

    /// <summary>
    /// Sets the bend points in world coordinates associated with the given edge.
    /// </summary>
    public virtual void SetPoints([NotNull] zaldaNia.Algorithms.Edge edge, [NotNull] YPointPath points)
    {
      // Replaces all bends with the given points in order. The source and target end points are
      // left as they are.
      IEdgeLayout layout = GetLayout(edge);
      layout.ClearPoints();
      IPointCursor pc = points.Points();
      while (pc.Ok)
      {
        YPoint point = pc.Point;
        layout.AddPoint(point.X, point.Y);
        pc.Next();
      }
    }

    /// <summary>
    /// Sets the bend points in world coordinates associated with the given edge.
    /// </summary>
    public virtual void SetPoints([NotNull] zaldaNia.Algorithms.Edge edge, [NotNull] zaldaNia.Algorithms.YList points)
    {
      // Walks the list cells in order. Each cell's Info must be a YPoint, and existing bends are
      // dropped first.
      IEdgeLayout layout = GetLayout(edge);
      layout.ClearPoints();
      for (zaldaNia.Algorithms.ListCell cell = points.FirstCell; cell != null; cell = cell.Succ())
      {
        YPoint point = (YPoint) cell.Info;
        layout.AddPoint(point.X, point.Y);
      }
    }

    /// <summary>
    /// Sets the start/source point and the end/target point of the given edge in world coordinates.
    /// </summary>
    /// <param name="edge">the edge</param>
    /// <param name="source">the new start point in absolute coordinates</param>
    /// <param name="target">the new end point in absolute coordinates</param>
    public virtual void SetEndPointsAbs(zaldaNia.Algorithms.Edge edge, YPoint source, YPoint target)
    {
      SetSourcePointAbs(edge, source);
      SetTargetPointAbs(edge, target);
    }

    /// <summary>
    /// Returns the start/source point of the given edge in world coordinates relative to the
    /// source node.
    /// </summary>
    /// <returns>
    /// A <see cref="YPoint"/> instance containing relative coordinates.
    /// </returns>
    public virtual YPoint GetSourcePointRel(zaldaNia.Algorithms.Edge edge)
    {
      return GetLayout(edge).SourcePoint;
    }

    /// <summary>
    /// Returns the end/target point of the given edge in world coordinates relative to the
    /// target node.
    /// </summary>
    /// <returns>A <see cref="YPoint"/> instance containing relative coordinates</returns>
    public virtual YPoint GetTargetPointRel(zaldaNia.Algorithms.Edge edge)
    {
      return GetLayout(edge).TargetPoint;
    }

    /// <summary>
    /// Sets the start/source point of the given edge relative to the source node in
    /// World coordinates.
    /// </summary>
    public virtual void SetSourcePointRel(zaldaNia.Algorithms.Edge edge, YPoint point)
    {
      GetLayout(edge).SourcePoint = point;
    }

    /// <summary>
    /// Sets the end/target point of the given edge relative to the target node in
    /// World coordinates.
    /// </summary>
    public virtual void SetTargetPointRel(zaldaNia.Algorithms.Edge edge, YPoint point)
    {
      GetLayout(edge).TargetPoint = point;
    }

    /// <summary>
    /// Returns the start/source point of the given edge in world coordinates relative to the
    /// origin.
    /// </summary>
    public virtual YPoint GetSourcePointAbs(zaldaNia.Algorithms.Edge edge)
    {
      // A null relative source point means the edge starts at the source node's center. Otherwise
      // the stored offset is added to that center; for example, center (50,30) with offset (10,-5)
      // gives (60,25).
      YPoint relativeLocation = GetLayout(edge).SourcePoint;
      if (relativeLocation == null)
      {
        return GetCenter(edge.Source);
      }
      else
      {
        return new YPoint(GetCenterX(edge.Source) + relativeLocation.X, GetCenterY(edge.Source) + relativeLocation.Y);
      }
    }

    /// <summary>
    /// Returns the end/target point of the given edge in world coordinates relative to the
    /// origin.
    /// </summary>
    public virtual YPoint GetTargetPointAbs(zaldaNia.Algorithms.Edge edge)
    {
      // A null relative target point means the edge ends at the target node's center. Otherwise
      // the stored offset is added to that center.
      YPoint relativeLocation = GetLayout(edge).TargetPoint;
      if (relativeLocation == null)
      {
        return GetCenter(edge.Target);
      }
      else
      {
        return new YPoint(GetCenterX(edge.Target) + relativeLocation.X, GetCenterY(edge.Target) + relativeLocation.Y);
      }
    }

    /// <summary>
    /// Sets the start/source point of the given edge in world coordinates relative to the
    /// origin.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that using this method does not affect the center of the source node
    /// in any way.
    /// </para>
    /// </remarks>
    public virtual void SetSourcePointAbs(zaldaNia.Algorithms.Edge edge, YPoint point)
    {
      // Stores the offset from the source node's current center, so moving the node later moves
      // this end point with it. For example, center (50,30) and point (60,30) store (10,0).
      YPoint newRelativePoint = new YPoint(point.X - GetCenterX(edge.Source), point.Y - GetCenterY(edge.Source));
      GetLayout(edge).SourcePoint = newRelativePoint;
    }

    /// <summary>
    /// Sets the end/target point of the given edge in world coordinates relative to the
    /// origin.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that using this method does not affect the center of the target node
    /// in any way.
    /// </para>
    /// </remarks>
    public virtual void SetTargetPointAbs(zaldaNia.Algorithms.Edge edge, YPoint point)
    {
      // Stores the offset from the target node's current center, so later node moves carry the end
      // point along.
      YPoint newRelativePoint = new YPoint(point.X - GetCenterX(edge.Target), point.Y - GetCenterY(edge.Target));
      GetLayout(edge).TargetPoint = newRelativePoint;
    }

    /// <summary>
    /// Returns the edges of this graph in an EdgeList data structure.
    /// </summary>
    public virtual zaldaNia.Algorithms.EdgeList EdgeList
    {
      get
      {
        // A new EdgeList is built from the edge cursor on every access.
        return new zaldaNia.Algorithms.EdgeList(GetEdgeCursor());
      }
    }

    /// <summary>
    /// Computes the integer box enclosing every node's box and every edge bend point. Edge end
    /// points and labels are not included. Coordinates are floored at the low side and ceiled at
    /// the high side, so the result always covers the real extent. For example, a left edge of 10.4
    /// and a right edge of 20.2 give x = 10 and width = 21 - 10 = 11.
    /// </summary>
    internal virtual IntRectangle GetBoundingBoxInternal()
    {
      var xMin = double.MaxValue;
      var yMin = double.MaxValue;
      var yMax = double.MinValue;
      var yMax2 = double.MinValue;
      zaldaNia.Algorithms.INodeCursor nodeCursor = GetNodeCursor();
      while (nodeCursor.Ok)
      {
        YPoint location = GetLocation(nodeCursor.Node);
        YDimension size = GetSize(nodeCursor.Node);
        // Node boxes add their full extent: the near side comes from X/Y, the far side from
        // X+Width and Y+Height.
        xMin = Math.Min(location.X, xMin);
        yMin = Math.Min(location.Y, yMin);
        yMax = Math.Max(location.X + size.Width, yMax);
        yMax2 = Math.Max(location.Y + size.Height, yMax2);
        nodeCursor.Next();
      }
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        // Bends are points, so each one moves the minimum and the maximum by its own coordinates.
        zaldaNia.Algorithms.ICursor pointsCursor = GetPoints(edgeCursor.Edge).Cursor();
        while (pointsCursor.Ok)
        {
          YPoint point = (YPoint) pointsCursor.Current;
          xMin = Math.Min(point.X, xMin);
          yMin = Math.Min(point.Y, yMin);
          yMax = Math.Max(point.X, yMax);
          yMax2 = Math.Max(point.Y, yMax2);
          pointsCursor.Next();
        }
        edgeCursor.Next();
      }
      // Both minima are still at their start values only when there were no nodes and no bends. An
      // empty graph therefore yields a box at (0,0) with width and height -1.
      if (xMin == double.MaxValue && yMin == double.MaxValue)
      {
        return new IntRectangle(0, 0, -1, -1);
      }
      xMin = Math.Floor(xMin);
      yMin = Math.Floor(yMin);
      yMax = Math.Ceiling(yMax);
      yMax2 = Math.Ceiling(yMax2);
      // Width and height are the rounded far sides minus the rounded near sides, so rounding on
      // both sides is already in them.
      return new IntRectangle(MathHelper.TruncateToInt(xMin), MathHelper.TruncateToInt(yMin), MathHelper.TruncateToInt(yMax - xMin), MathHelper.TruncateToInt(yMax2 - yMin));
    }

    zaldaNia.Algorithms.Geometry.Rectangle2D ILayoutProvider.GetBounds()
    {
      return GetBoundingBoxInternal();
    }

    internal abstract class LabelLayoutFactoryBase : ILabelLayoutFactory
    {
      protected LabelLayoutFactoryBase()
      {
      }

      internal abstract void SetNodeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Node node, INodeLabelLayout[] labelLayouts);
      
      internal abstract INodeLabelLayout[] GetNodeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Node node);

      internal abstract void ClearNodeLabelLayout(LayoutGraph graph, INodeLabelLayout labelLayout);

      internal abstract void SetEdgeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout[] labelLayouts);

      internal abstract IEdgeLabelLayout[] GetEdgeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Edge edge);

      internal abstract void ClearEdgeLabelLayout(LayoutGraph graph, IEdgeLabelLayout labelLayout);

      /// <summary>
      /// Adds the given node label layout to the given node.
      /// </summary>
      public abstract void AddLabelLayout(zaldaNia.Algorithms.Node node, INodeLabelLayout labelLayout);

      /// <summary>
      /// Adds the given edge label layout to the given edge.
      /// </summary>
      public abstract void AddLabelLayout(zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout labelLayout);

      /// <summary>
      /// The graph whose labels this factory manages.
      /// </summary>
      public abstract LayoutGraph Graph { get; }

      /// <summary>
      /// Removes the given node label layout from the owner.
      /// <para>
      /// Node can be looked up
      /// with <see cref="LayoutGraph.GetOwner(INodeLabelLayout)"/>.
      /// </para>
      /// </summary>
      public virtual void RemoveLabelLayout(zaldaNia.Algorithms.Node node, INodeLabelLayout labelLayout)
      {
        // Only the first occurrence of labelLayout is cleared and dropped. The remaining labels
        // keep their order in an array one shorter. A null or empty label array leaves the node
        // unchanged.
        LayoutGraph layoutGraph = Graph;
        INodeLabelLayout[] array = GetNodeLabelLayouts(layoutGraph, node);
        if (array != null && array.Length != 0)
        {
          INodeLabelLayout[] array2 = new INodeLabelLayout[array.Length - 1];
          int num = 0;
          bool num2 = false;
          for (int i = 0; i < array.Length; i++)
          {
            if (!num2 && array[i] == labelLayout)
            {
              ClearNodeLabelLayout(layoutGraph, labelLayout);
              num2 = true;
              continue;
            }
            // When no element matched, the copy fills the shorter array before the loop ends. The
            // method then returns here without clearing anything or changing the node's labels.
            if (num >= array2.Length)
            {
              return;
            }
            array2[num++] = array[i];
          }
          if (num2)
          {
            // The new array is stored only after a match, so a label not owned by this node never
            // changes the stored array.
            SetNodeLabelLayouts(layoutGraph, node, array2);
          }
        }
      }

      /// <summary>
      /// Creates a new node label layout and associates it with the given node.
      /// </summary>
      /// <remarks>
      /// uses a default layout model, which is a <see cref="FreeNodeLabelLayoutModel"/>.
      /// </remarks>
      /// <returns>
      /// The new registered node label.
      /// </returns>
      public virtual INodeLabelLayout CreateLabelLayout(zaldaNia.Algorithms.Node node,
        YOrientedRectangle orientedBox)
      {
        // Uses a new FreeNodeLabelLayoutModel for each label.
        return CreateLabelLayout(node, orientedBox, new FreeNodeLabelLayoutModel());
      }

      /// <summary>
      /// Creates a new node label layout and associates it with the given node.
      /// The given layout model specifies how the location and geometry of the label relates to
      /// the owner node.
      /// </summary>
      /// <remarks>
      /// The model is asked to create an appropriate model parameter for the given box
      /// and to compute the label placement for the box's size.
      /// </remarks>
      /// <returns>
      /// The new registered node label.
      /// </returns>
      public virtual INodeLabelLayout CreateLabelLayout(zaldaNia.Algorithms.Node node, YOrientedRectangle orientedBox, INodeLabelLayoutModel model)
      {
        // The model parameter is created first because the placement computation needs it. The
        // oriented box supplies the parameter, but only its size is used for the placement.
        LayoutGraph graph = Graph;
        NodeLabelLayout layout = new NodeLabelLayout();
        layout.SetLabelModel(model);
        object parameter = model.CreateModelParameter(orientedBox, graph.GetNodeLayout(node));
        layout.ModelParameter = parameter;
        YOrientedRectangle size = model.GetLabelPlacement(orientedBox.Size, 
          graph.GetNodeLayout(node), parameter);
        layout.OrientedBox = size;
        return layout;
      }

      /// <summary>
      /// Removes the given edge label layout from the owner.
      /// <para>
      /// Edge can be looked up
      /// with <see cref="LayoutGraph.GetOwner(IEdgeLabelLayout)"/>.
      /// </para>
      /// </summary>
      public virtual void RemoveLabelLayout(zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout labelLayout)
      {
        // Mirrors the node version: the first matching label is cleared and dropped, order is
        // kept, and a null or empty array means nothing happens.
        LayoutGraph graph = Graph;
        IEdgeLabelLayout[] a = GetEdgeLabelLayouts(graph, edge);
        if (a != null && a.Length != 0)
        {
          IEdgeLabelLayout[] array2 = new IEdgeLabelLayout[a.Length - 1];
          int num = 0;
          bool notFound = false;
          for (int i = 0; i < a.Length; i++)
          {
            if (!notFound && a[i] == labelLayout)
            {
              ClearEdgeLabelLayout(graph, labelLayout);
              notFound = true;
              continue;
            }
            // With no match the shorter array fills before the end and the method returns with the
            // edge's labels unchanged.
            if (num >= array2.Length)
            {
              return;
            }
            array2[num++] = a[i];
          }
          if (notFound)
          {
            SetEdgeLabelLayouts(graph, edge, array2);
          }
        }
      }

      /// <summary>
      /// Creates a new edge label layout and associates it with the given edge.
      /// </summary>
      /// <remarks>
      /// uses a default layout model, which is a <see cref="FreeEdgeLabelLayoutModel"/>.
      /// </remarks>
      /// <returns>
      /// The new registered edge label.
      /// </returns>
      public virtual IEdgeLabelLayout CreateLabelLayout(zaldaNia.Algorithms.Edge edge,
        YOrientedRectangle orientedBox)
      {
        // Uses a new FreeEdgeLabelLayoutModel for each label and passes no placement descriptor.
        return CreateLabelLayout(edge, orientedBox, new FreeEdgeLabelLayoutModel(), null);
      }

      /// <summary>
      /// Creates a new edge label layout and associates it with the given edge.
      /// The given layout model specifies how the location and geometry of the e-label relates to
      /// the owner edge and its source- and target node.
      /// </summary>
      /// <remarks>
      /// The model is asked to create an appropriate model parameter for the given box
      /// and to compute the label placement for the box's size.
      /// 
      /// The descriptor is assigned to the new label if it is not null.
      /// </remarks>
      /// <returns>
      /// The new registered edge label.
      /// </returns>
      public virtual IEdgeLabelLayout CreateLabelLayout(zaldaNia.Algorithms.Edge edge, YOrientedRectangle orientedBox, IEdgeLabelLayoutModel model, PreferredPlacementDescriptor descriptor)
      {
        // The model parameter is created from the edge and both end node layouts before the
        // placement, which depends on it. Only the box size is passed on to the placement.
        LayoutGraph graph = Graph;
        EdgeLabelLayout layout = new EdgeLabelLayout();
        layout.SetLabelModel(model);
        object parameter = model.CreateModelParameter(orientedBox, 
          graph.GetLayout(edge), graph.GetLayout(edge.Source), 
          graph.GetLayout(edge.Target));
        layout.ModelParameter = parameter;
        YOrientedRectangle size = model.GetLabelPlacement(orientedBox.Size, 
          graph.GetLayout(edge), graph.GetLayout(edge.Source), 
          graph.GetLayout(edge.Target), parameter);
        layout.OrientedBox = size;
        // A null descriptor leaves the label's preferred placement descriptor unset.
        if (descriptor != null)
        {
          layout.SetPreferredPlacementDescriptor(descriptor);
        }
        return layout;
      }
    }
  }
}
