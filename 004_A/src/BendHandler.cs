/*
 * Carries edge labels through the edge splits and merges of a planarized orthogonal layout, turns
 * each label into a label-sized node on its edge, and then slides those nodes toward neighbouring
 * nodes without hitting obstacles. Install collects each edge's labels sorted as source, center,
 * target, sets a per-label movable flag and registers the router as a listener on the embedding.
 * RouteToEdges spreads labels over the split path until CommitEdgeLabels sets IsCommitting; from
 * then on it binds each label to a node and sizes that node. ArrangeNodeLabels moves those nodes
 * and writes the final label centers, and PostProcessLabels and ResetOrientation undo the
 * orientation changes. EdgeLabelMap, NodeLabelMap and LabelPlacementFlags are the state shared
 * across these calls, and Uninstall releases them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using Direction = zaldaNia.Layout.Direction;

/// <summary>
/// The embedding calls the IEdgeRouter methods RouteToEdges, RouteFromEdges, ApplyBends and
/// ApplyPorts once Install has added this object as a listener.
/// </summary>
internal class BendHandler : IEdgeRouter
{
  /// <summary>
  /// Gap between a moved label node and the obstacle it stops against; the moves in
  /// ArrangeNodeLabels and the padding in EnlargeToInclude use the same value 5.0 as a literal.
  /// </summary>
  private const double LabelSpacing = 5;
  /// <summary>
  /// Side codes 0 to 4. GetLabelSide returns these numbers and GetLabelCenter switches on them: 0
  /// puts the label above the source point, 1 below it, 2 to its right, 3 to its left, and 4 keeps
  /// the node location.
  /// </summary>
  private const int SideTop = 0;
  private const int SideBottom = 1;
  private const int SideRight = 2;
  private const int SideLeft = 3;
  private const int SideNone = 4;
  /// <summary>
  /// Install publishes NodeLabelMap on the layout graph under this key, so other stages can read
  /// the label each label node stands for; Uninstall removes it.
  /// </summary>
  public static readonly NodeDpKey<LabelLayoutData> EdgeLabelRefDpKey = new NodeDpKey<LabelLayoutData>(typeof (BendHandler), "EdgeLabelRefDpKey");
  /// <summary>
  /// Supplies direction symbols, shape strings, inserted-edge checks, dual edges, ExpandEdge and
  /// MarkBend. It must be set through SetEdgeInfo before CommitEdgeLabels, ArrangeNodeLabels or any
  /// routing callback runs.
  /// </summary>
  protected OrthogonalShapeGraph EdgeInfo;
  protected PlanarizedEmbedding LayoutContext;
  protected LayoutGraph LayoutGraph;
  /// <summary>
  /// Maps each edge to an ObjectArrayList of LabelLayoutData. Entries are rewritten as edges are
  /// split and merged, so one list can sit under more than one edge.
  /// </summary>
  internal protected IEdgeMap EdgeLabelMap;
  /// <summary>
  /// Maps each label node, which is the target of a split edge, to the single label it carries.
  /// </summary>
  protected INodeMap NodeLabelMap;
  /// <summary>
  /// Label model of the first edge label layout Install meets on a labelled edge; it stays null if
  /// no such edge has label layouts.
  /// </summary>
  protected IEdgeLabelLayoutModel LabelModel;
  /// <summary>
  /// Optional per-edge descriptors. When one exists for the original edge, AssignSegmentLayouts
  /// replaces the entries of its split edges with minimum-length descriptors.
  /// </summary>
  protected IEdgeMap EdgeLayoutDescriptors;
  /// <summary>
  /// Boolean per label: true lets ArrangeNodeLabels move the label's node. Install writes false for
  /// labels on edges that touch a dummy group node.
  /// </summary>
  protected IDataMap LabelPlacementFlags;
  /// <summary>
  /// True only while CommitEdgeLabels runs. It switches RouteToEdges from redistributing labels to
  /// binding them to nodes.
  /// </summary>
  protected bool IsCommitting;
  /// <summary>
  /// Granularity for the segment lengths computed in AssignSegmentLayouts; every segment gets a
  /// multiple of it, and the remainder goes to the first segment.
  /// </summary>
  protected int SegmentUnit;
  protected EdgeLabelOrientationSupport OrientationSupport;
  /// <summary>
  /// Every label gathered by Install; PostProcessLabels walks this list.
  /// </summary>
  internal protected IList<object> LabelLayouts;
  /// <summary>
  /// Becomes true once Install has replaced ambiguous descriptors, so ResetOrientation restores
  /// them only after that replacement.
  /// </summary>
  private bool descriptorsReplaced;
  /// <summary>
  /// Labels taken from label nodes removed by a split, keyed by the two edges that replace them;
  /// both keys share one list object.
  /// </summary>
  private IEdgeMap pendingLabels;
  /// <summary>
  /// Optional sink for label centers computed just before a label node is moved; when it is null
  /// nothing is recorded.
  /// </summary>
  private IDictionary<object, object> labelPoints;

  /// <summary>
  /// A null provider counts as no mark; otherwise any non-null value at either end node counts.
  /// </summary>
  private static bool TouchesMarkedNode(Edge edge, IDataProvider markProvider)
  {
    if (markProvider != null)
    {
      if (markProvider.Get(edge.Source) != null || 
          markProvider.Get(edge.Target) != null)
      {
        return true;
      }
    }
    return false;
  }

  
  public virtual IDictionary<object, object> GetLabelPoints()
  {
    return this.labelPoints;
  }

  
  public virtual void SetLabelPoints(IDictionary<object, object> points)
  {
    this.labelPoints = points;
  }

  // The layouts hand the router's label positions over under this name.
  public virtual void SetLabelPositions(IDictionary<object, object> points) => this.SetLabelPoints(points);

  /// <summary>
  /// The embedding's graph must be a LayoutGraph, or the cast throws. labelProvider must return a
  /// LabelLayoutData[] or null for each edge. Each call creates fresh maps and replaces ambiguous
  /// descriptors before any label is read, so the categories and sides used later come from
  /// concrete descriptors.
  /// </summary>
  public virtual void Install(PlanarizedEmbedding layoutContext, IDataProvider labelProvider, int segmentUnit)
  {
    this.LayoutContext = layoutContext;
    this.SegmentUnit = segmentUnit;
    this.LayoutGraph = (LayoutGraph) layoutContext.Graph();
    this.EdgeLabelMap = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
    this.NodeLabelMap = this.LayoutGraph.CreateNodeMap();
    this.LabelModel = null;
    this.LabelPlacementFlags = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
    this.LayoutGraph.AddDataProvider(BendHandler.EdgeLabelRefDpKey, this.NodeLabelMap);
    this.pendingLabels = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
    this.OrientationSupport = this.CreateOrientationSupport();
    this.OrientationSupport.ReplaceAmbiguousLabelDescriptors(this.LayoutGraph);
    this.descriptorsReplaced = true;
    // The provider keyed by DummyNodeGroupDpKey marks the dummy nodes of edge grouping; labels on
    // edges touching them are flagged as immovable.
    IDataProvider dManager = this.LayoutGraph.GetDataProvider(EdgeGroupingLayout.DummyNodeGroupDpKey);
    IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      bool usingTerminalPorts = BendHandler.TouchesMarkedNode(edge, dManager);
      LabelLayoutData[] labelLayoutDataArray1 = (LabelLayoutData[]) labelProvider.Get(edge);
      if (labelLayoutDataArray1 != null)
      {
        ObjectArrayList labels = new ObjectArrayList(labelLayoutDataArray1.Length);
        for (int index = 0; index < labelLayoutDataArray1.Length; ++index)
        {
          // The flag belongs to each label, not to the edge, so ClearEdgeLabelFlags and
          // ArrangeNodeLabels look it up per label.
          this.LabelPlacementFlags.SetBool(labelLayoutDataArray1[index], !usingTerminalPorts);
          labels.Add(labelLayoutDataArray1[index]);
        }
        // The unsorted labels go into LabelLayouts; only the per-edge list is reordered.
        CollectionExtensions.TryAddRange<object>(this.LabelLayouts, labels);
        // Category order is source 0, center 1, target 2, so [target, source, center] becomes
        // [source, center, target]. AssignSegmentLayouts gives labels to split edges in this
        // order.
        ListUtilities.SortWithComparer(labels, new BendHandler.PlacementCategoryComparer());
        this.EdgeLabelMap.Set(edge, labels);
        // Only the first labelled edge that has label layouts sets LabelModel.
        if (this.LabelModel == null)
        {
          IEdgeLabelLayout[] edgeLabelLayouts = this.LayoutGraph.GetEdgeLabelLayout(edge);
          if (edgeLabelLayouts != null && edgeLabelLayouts.Length != 0)
          {
            IEdgeLabelLayout edgeLabelLayout = edgeLabelLayouts[0];
            this.LabelModel = edgeLabelLayout.LabelModel;
          }
        }
      }
      edgeCursor.Next();
    }
    // Registration comes last, so callbacks already find filled maps.
    layoutContext.AddListener(this);
  }

  protected virtual EdgeLabelOrientationSupport CreateOrientationSupport()
  {
    return new BendHandler.PortAwareOrientationSupport();
  }

  
  public virtual void SetEdgeLayoutDescriptors(IEdgeMap descriptors)
  {
    this.EdgeLayoutDescriptors = descriptors;
  }

  
  public virtual void SetEdgeInfo(OrthogonalShapeGraph edgeInfo)
  {
    this.EdgeInfo = edgeInfo;
  }

  /// <summary>
  /// Marks every label on the given edges as immovable for ArrangeNodeLabels.
  /// </summary>
  internal virtual void ClearEdgeLabelFlags(EdgeList edges)
  {
    // Does nothing without edges or after Uninstall has nulled the flags.
    if (edges == null || this.LabelPlacementFlags == null)
      return;
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      IList<object> labels = (IList<object>) this.EdgeLabelMap.Get(edge);
      if (labels != null)
      {
        IToggleable iterator = CollectionExtensions.AsIterator<object>(labels);
        while (iterator.IsEnabled())
          this.LabelPlacementFlags.SetBool(iterator.GetValue(), false);
      }
      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Reverses Install: removes the data provider, disposes both label maps and detaches the
  /// listener. Nulling the flags makes ClearEdgeLabelFlags return early.
  /// </summary>
  public virtual void Uninstall()
  {
    this.LayoutGraph.RemoveDataProvider(BendHandler.EdgeLabelRefDpKey);
    this.LayoutGraph.DisposeEdgeMap(this.EdgeLabelMap);
    this.LayoutGraph.DisposeNodeMap(this.NodeLabelMap);
    this.LabelPlacementFlags = null;
    this.LayoutContext.RemoveListener(this);
  }

  /// <summary>
  /// For each edge that the embedding has not flagged and that has n labels, asks the shape graph
  /// to expand the edge by n. IsCommitting is set around the loop, so any RouteToEdges callback
  /// made during expansion goes to AssignSegmentLayouts.
  /// </summary>
  public virtual void CommitEdgeLabels()
  {
    this.IsCommitting = true;
    foreach (Edge key in this.LayoutGraph.GetEdgeArray())
    {
      if (!this.LayoutContext.IsEdgeFlagged(key))
      {
        ObjectArrayList labels = (ObjectArrayList) this.EdgeLabelMap.Get(key);
        if (labels != null)
        {
          int num = labels.Count;
          if (num != 0)
            this.EdgeInfo.ExpandEdge(key, num);
        }
      }
    }
    this.IsCommitting = false;
  }

  
  /// <summary>
  /// Returns false before Install and for edges with no list or an empty list.
  /// </summary>
  public virtual bool HasLabels(Edge edge)
  {
    if (this.EdgeLabelMap == null)
      return false;
    ObjectArrayList labels = (ObjectArrayList) this.EdgeLabelMap.Get(edge);
    if (labels != null)
      return labels.Count > 0;
    return false;
  }

  /// <summary>
  /// Stops at the first edge that has labels.
  /// </summary>
  public virtual bool AnyEdgeHasLabels(EdgeList edges)
  {
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      if (this.HasLabels(edge))
        return true;
      edgeCursor.Next();
    }
    return false;
  }

  /// <summary>
  /// Pads the rectangle by 5 on every side, then stretches it to cover the point. Example:
  /// (10,10,20,20) padded is (5,5,30,30); including point (50,15) gives (5,5,45,30).
  /// </summary>
  private static YRectangle EnlargeToInclude(YRectangle rectangle, YPoint point)
  {
    YRectangle yrectangle = new YRectangle(rectangle.X - 5.0, rectangle.Y - 5.0, rectangle.Width + 10.0, rectangle.Height + 10.0);
    double x1 = Math.Min(yrectangle.X, point.X);
    double y1 = Math.Min(yrectangle.Y, point.Y);
    double x2 = Math.Max(yrectangle.X + yrectangle.Width, point.X);
    double y2 = Math.Max(yrectangle.Y + yrectangle.Height, point.Y);
    return new YRectangle(x1, y1, x2 - x1, y2 - y1);
  }

  /// <summary>
  /// Does nothing when no point map is set; a later call for the same label overwrites the earlier
  /// point.
  /// </summary>
  private void StoreLabelPoint(LabelLayoutData labelLayoutData, YPoint point)
  {
    if (this.labelPoints == null)
      return;
    this.labelPoints[labelLayoutData] = point;
  }

  /// <summary>
  /// Uses every node's bounds as obstacles, then runs four passes over label nodes. Horizontal
  /// nodes are sorted by X and vertical ones by Y; the ascending passes pull nodes left or up, the
  /// descending passes push them right or down. Each move stops 5 units short of the nearest
  /// obstacle in the swept region and never passes the node's current position. A moved node's
  /// obstacle rectangle is replaced, so later nodes avoid it.
  /// </summary>
  public virtual void ArrangeNodeLabels(NodeBoundsBuilder boundsBuilder)
  {
    NodeList nodeList1 = new NodeList();
    NodeList nodeList2 = new NodeList();
    YList ylist = new YList();
    INodeMap map1 = this.LayoutGraph.CreateNodeMap();
    INodeMap map2 = this.LayoutGraph.CreateNodeMap();
    NodeList nodeList3 = new NodeList();

    INodeCursor nodeCursor1 = this.LayoutGraph.GetNodeCursor();
    while (nodeCursor1.Ok)
    {
      Node node = nodeCursor1.Node;
      ICursor cursor = boundsBuilder.GetNodeBounds(this.LayoutGraph, node).Cursor();
      while (cursor.Ok)
      {
        YRectangle yrectangle = (YRectangle) cursor.Current;
        ListCell listCell = ylist.AddLast(yrectangle);
        // A node with several bounds rectangles keeps only its last cell in map1, and that is the
        // cell a move removes and replaces.
        map1.Set(node, listCell);
        cursor.Next();
      }
      if (this.GetNodeLabel(node) != null)
      {
        // The direction of the first out edge decides whether a label node is handled in the X
        // passes or the Y passes; map2 stores the matching coordinate as the sort key.
        if (this.EdgeInfo.GetEdgeDirectionSymbol(node.FirstOutEdge).IsHorizontal())
        {
          nodeList2.Add(node);
          map2.SetDouble(node, this.LayoutGraph.GetX(node));
        }
        else
        {
          nodeList1.Add(node);
          map2.SetDouble(node, this.LayoutGraph.GetY(node));
        }
        nodeList3.Add(node);
      }
      nodeCursor1.Next();
    }
    // With no label nodes, only the temporary maps are disposed and nothing moves.
    if (nodeList3.IsEmpty())
    {
      this.LayoutGraph.DisposeNodeMap(map2);
      this.LayoutGraph.DisposeNodeMap(map1);
    }
    else
    {
      // Halo rectangles of original edges become extra obstacles. Each one spans the edge's end
      // points and a corner pushed out by the halo on one side. Example: an Up edge from (100,200)
      // to (100,150) with left 10 and bottom 5 gives (90,150,10,55).
      IDataProvider dataProvider = this.LayoutGraph.GetDataProvider(GroupFlattener.HaloDpKey);
      if (dataProvider != null)
      {
        IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
          Edge edge = edgeCursor.Edge;
          if (!this.EdgeInfo.IsInserted(edge))
          {
            YPoint sourcePointAbs = this.LayoutGraph.GetSourcePointAbs(edge);
            YPoint targetPointAbs = this.LayoutGraph.GetTargetPointAbs(edge);
            OrthogonalDirection direction = this.EdgeInfo.GetEdgeDirectionSymbol(edge);
            NodeHalo nodeHalo = (NodeHalo) dataProvider.Get(edge);
            if (nodeHalo != null)
            {
              YRectangle yrectangle = null;
              if (OrthogonalDirection.Up.IsSameDirection(direction))
                yrectangle = BendHandler.BoundsOf(sourcePointAbs, targetPointAbs, sourcePointAbs.X - nodeHalo.left, sourcePointAbs.Y + nodeHalo.bottom);
              else if (OrthogonalDirection.Right.IsSameDirection(direction))
                yrectangle = BendHandler.BoundsOf(sourcePointAbs, targetPointAbs, sourcePointAbs.X - nodeHalo.left, sourcePointAbs.Y - nodeHalo.Top);
              else if (OrthogonalDirection.Down.IsSameDirection(direction))
                yrectangle = BendHandler.BoundsOf(sourcePointAbs, targetPointAbs, sourcePointAbs.X + nodeHalo.right, sourcePointAbs.Y - nodeHalo.Top);
              else if (OrthogonalDirection.Left.IsSameDirection(direction))
                yrectangle = BendHandler.BoundsOf(sourcePointAbs, targetPointAbs, sourcePointAbs.X + nodeHalo.right, sourcePointAbs.Y + nodeHalo.bottom);
              // Zero-width or zero-height rectangles are skipped. Halo rectangles have no map1
              // cell, so they are never removed.
              if (yrectangle != null && yrectangle.Height > 0.0 && yrectangle.Width > 0.0)
                ylist.Add(yrectangle);
            }
          }
          edgeCursor.Next();
        }
      }
      // Ascending by the stored coordinate; comparer2 below reverses it.
      BendHandler.NodeCoordinateComparer comparer1 = new BendHandler.NodeCoordinateComparer(map2, false);
      nodeList2.Sort(comparer1);
      INodeCursor nodeCursor2 = nodeList2.Nodes();
      while (nodeCursor2.Ok)
      {
        Node node = nodeCursor2.Node;
        LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
        // Without flags every label node may move.
        if (this.LabelPlacementFlags == null || this.LabelPlacementFlags.GetBool(labelLayoutData))
        {
          int num1 = (int) labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge;
          // edge1 is the first out edge unless the shape graph inserted it, in which case it is
          // the last; edge2 is the other edge of that pair.
          Edge edge1 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.LastOutEdge : node.FirstOutEdge;
          Edge edge2 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.FirstOutEdge : node.LastOutEdge;
          if (num1 == (int) LabelPlacements.AtSource)
          {
            if (this.EdgeInfo.GetEdgeShape(edge1).Equals(">"))
            {
              // The node's own rectangle is removed first so it cannot block itself. The region
              // runs from the right side of edge2's target to the right side of the padded
              // rectangle. Example: node X=200, num2=120, widest obstacle right edge 150 gives new
              // X min(155,200)=155.
              ListCell listCell1 = (ListCell) map1.Get(node);
              YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
              double num2 = this.LayoutGraph.GetX(edge2.Target) + this.LayoutGraph.GetWidth(edge2.Target);
              YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
              YRectangle yrectangle3 = new YRectangle(num2, yrectangle2.Y, yrectangle2.X + yrectangle2.Width - num2, yrectangle2.Height);
              YList list = this.GetIntersecting(yrectangle3, ylist);
              double x = num2;
              ICursor cursor = list.Cursor();
              while (cursor.Ok)
              {
                YRectangle yrectangle4 = (YRectangle) cursor.Current;
                x = Math.Max(x, yrectangle4.X + yrectangle4.Width);
                cursor.Next();
              }
              YRectangle yrectangle5 = new YRectangle(Math.Min(x + 5.0, yrectangle1.X), yrectangle1.Y, yrectangle1.Width, yrectangle1.Height);
              listCell1 = ylist.AddLast(yrectangle5);
              map1.Set(node, listCell1);
              // The center is stored from the location before SetLocation, so labelPoints holds
              // the position the node had before this move.
              this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
              this.LayoutGraph.SetLocation(node, yrectangle5.Location);
            }
          }
          else if (num1 == (int) LabelPlacements.AtTarget && this.EdgeInfo.GetEdgeShape(edge1).Equals("<"))
          {
            ListCell listCell1 = (ListCell) map1.Get(node);
            YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
            // Same leftward move as above, but measured from the right side of edge1's target.
            double num2 = this.LayoutGraph.GetX(edge1.Target) + this.LayoutGraph.GetWidth(edge1.Target);
            YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
            YRectangle yrectangle3 = new YRectangle(num2, yrectangle2.Y, yrectangle2.X + yrectangle2.Width - num2, yrectangle2.Height);
            YList list = this.GetIntersecting(yrectangle3, ylist);
            double x = num2;
            ICursor cursor = list.Cursor();
            while (cursor.Ok)
            {
              YRectangle yrectangle4 = (YRectangle) cursor.Current;
              x = Math.Max(x, yrectangle4.X + yrectangle4.Width);
              cursor.Next();
            }
            YRectangle yrectangle5 = new YRectangle(Math.Min(x + 5.0, yrectangle1.X), yrectangle1.Y, yrectangle1.Width, yrectangle1.Height);
            listCell1 = ylist.AddLast(yrectangle5);
            map1.Set(node, listCell1);
            this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
            this.LayoutGraph.SetLocation(node, yrectangle5.Location);
          }
        }
        nodeCursor2.Next();
      }
      // Vertical nodes in ascending Y are pulled up toward the bottom of the neighbouring target.
      nodeList1.Sort(comparer1);
      INodeCursor nodeCursor3 = nodeList1.Nodes();
      while (nodeCursor3.Ok)
      {
        Node node = nodeCursor3.Node;
        LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
        if (this.LabelPlacementFlags == null || this.LabelPlacementFlags.GetBool(labelLayoutData))
        {
          int num1 = (int) labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge;
          Edge edge1 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.LastOutEdge : node.FirstOutEdge;
          Edge edge2 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.FirstOutEdge : node.LastOutEdge;
          if (num1 == (int) LabelPlacements.AtSource)
          {
            if (this.EdgeInfo.GetEdgeShape(edge1).Equals("_"))
            {
              ListCell listCell1 = (ListCell) map1.Get(node);
              YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
              // The region runs from the bottom of edge2's target to the bottom of the padded
              // rectangle; the lowest obstacle bottom inside it sets the new top.
              double num2 = this.LayoutGraph.GetY(edge2.Target) + this.LayoutGraph.GetHeight(edge2.Target);
              YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
              YRectangle yrectangle3 = new YRectangle(yrectangle2.X, num2, yrectangle2.Width, yrectangle2.Y + yrectangle2.Height - num2);
              YList list = this.GetIntersecting(yrectangle3, ylist);
              double y = num2;
              ICursor cursor = list.Cursor();
              while (cursor.Ok)
              {
                YRectangle yrectangle4 = (YRectangle) cursor.Current;
                y = Math.Max(y, yrectangle4.Y + yrectangle4.Height);
                cursor.Next();
              }
              // Example: node Y=300, num2=220, lowest obstacle bottom 260 gives 265, and
              // min(265,300)=265. The node can only move up.
              double num3 = y + 5.0;
              double num4 = Math.Min(num3, yrectangle1.Y);
              YRectangle yrectangle5 = new YRectangle(yrectangle1.X, num4, yrectangle1.Width, yrectangle1.Height);
              listCell1 = ylist.AddLast(yrectangle5);
              map1.Set(node, listCell1);
              this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
              this.LayoutGraph.SetLocation(node, yrectangle5.Location);
            }
          }
          else if (num1 == (int) LabelPlacements.AtTarget && this.EdgeInfo.GetEdgeShape(edge1).Equals("^"))
          {
            ListCell listCell1 = (ListCell) map1.Get(node);
            YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
            double num2 = this.LayoutGraph.GetY(edge1.Target) + this.LayoutGraph.GetHeight(edge1.Target);
            YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
            YRectangle yrectangle3 = new YRectangle(yrectangle2.X, num2, yrectangle2.Width, yrectangle2.Y + yrectangle2.Height - num2);
            YList list = this.GetIntersecting(yrectangle3, ylist);
            double y = num2;
            ICursor cursor = list.Cursor();
            while (cursor.Ok)
            {
              YRectangle yrectangle4 = (YRectangle) cursor.Current;
              y = Math.Max(y, yrectangle4.Y + yrectangle4.Height);
              cursor.Next();
            }
            double num3 = y + 5.0;
            double num4 = Math.Min(num3, yrectangle1.Y);
            YRectangle yrectangle5 = new YRectangle(yrectangle1.X, num4, yrectangle1.Width, yrectangle1.Height);
            listCell1 = ylist.AddLast(yrectangle5);
            map1.Set(node, listCell1);
            this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
            this.LayoutGraph.SetLocation(node, yrectangle5.Location);
          }
        }
        nodeCursor3.Next();
      }
      // Descending order: the nodes with the largest coordinates move first and are pushed right
      // or down.
      BendHandler.NodeCoordinateComparer comparer2 = new BendHandler.NodeCoordinateComparer(map2, true);
      nodeList2.Sort(comparer2);
      INodeCursor nodeCursor4 = nodeList2.Nodes();
      while (nodeCursor4.Ok)
      {
        Node node = nodeCursor4.Node;
        LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
        if (this.LabelPlacementFlags == null || this.LabelPlacementFlags.GetBool(labelLayoutData))
        {
          int num1 = (int) labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge;
          Edge edge1 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.LastOutEdge : node.FirstOutEdge;
          Edge edge2 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.FirstOutEdge : node.LastOutEdge;
          if (num1 == (int) LabelPlacements.AtTarget)
          {
            if (this.EdgeInfo.GetEdgeShape(edge1).Equals(">"))
            {
              ListCell listCell1 = (ListCell) map1.Get(node);
              YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
              // The region runs from the left side of the padded rectangle to the left side of
              // edge1's target; the smallest obstacle X inside it bounds the move.
              double num2 = this.LayoutGraph.GetX(edge1.Target);
              YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
              YRectangle yrectangle3 = new YRectangle(yrectangle2.X, yrectangle2.Y, num2 - yrectangle2.X, yrectangle2.Height);
              YList list = this.GetIntersecting(yrectangle3, ylist);
              double x = num2;
              ICursor cursor = list.Cursor();
              while (cursor.Ok)
              {
                YRectangle yrectangle4 = (YRectangle) cursor.Current;
                x = Math.Min(x, yrectangle4.X);
                cursor.Next();
              }
              // Example: node X=100, width 30, nearest obstacle X=180 gives 180-5-30=145, and
              // max(145,100)=145. The node can only move right.
              YRectangle yrectangle5 = new YRectangle(Math.Max(x - 5.0 - yrectangle1.Width, yrectangle1.X), yrectangle1.Y, yrectangle1.Width, yrectangle1.Height);
              listCell1 = ylist.AddLast(yrectangle5);
              map1.Set(node, listCell1);
              this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
              this.LayoutGraph.SetLocation(node, yrectangle5.Location);
            }
          }
          else if (num1 == (int) LabelPlacements.AtSource && this.EdgeInfo.GetEdgeShape(edge1).Equals("<"))
          {
            ListCell listCell1 = (ListCell) map1.Get(node);
            YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
            // Same rightward move, limited by the left side of edge2's target.
            double num2 = this.LayoutGraph.GetX(edge2.Target);
            YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
            YRectangle yrectangle3 = new YRectangle(yrectangle2.X, yrectangle2.Y, num2 - yrectangle2.X, yrectangle2.Height);
            YList list = this.GetIntersecting(yrectangle3, ylist);
            double x = num2;
            ICursor cursor = list.Cursor();
            while (cursor.Ok)
            {
              YRectangle yrectangle4 = (YRectangle) cursor.Current;
              x = Math.Min(x, yrectangle4.X);
              cursor.Next();
            }
            YRectangle yrectangle5 = new YRectangle(Math.Max(x - 5.0 - yrectangle1.Width, yrectangle1.X), yrectangle1.Y, yrectangle1.Width, yrectangle1.Height);
            listCell1 = ylist.AddLast(yrectangle5);
            map1.Set(node, listCell1);
            this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
            this.LayoutGraph.SetLocation(node, yrectangle5.Location);
          }
        }
        nodeCursor4.Next();
      }
      // Vertical nodes in descending Y are pushed down toward the top of the neighbouring target.
      nodeList1.Sort(comparer2);
      INodeCursor nodeCursor5 = nodeList1.Nodes();
      while (nodeCursor5.Ok)
      {
        Node node = nodeCursor5.Node;
        LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
        if (this.LabelPlacementFlags == null || this.LabelPlacementFlags.GetBool(labelLayoutData))
        {
          int num1 = (int) labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge;
          Edge edge1 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.LastOutEdge : node.FirstOutEdge;
          Edge edge2 = this.EdgeInfo.IsInserted(node.FirstOutEdge) ? node.FirstOutEdge : node.LastOutEdge;
          if (num1 == (int) LabelPlacements.AtSource)
          {
            if (this.EdgeInfo.GetEdgeShape(edge1).Equals("^"))
            {
              ListCell listCell1 = (ListCell) map1.Get(node);
              YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
              double num2 = this.LayoutGraph.GetY(edge2.Target);
              YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
              YRectangle yrectangle3 = new YRectangle(yrectangle2.X, yrectangle2.Y, yrectangle2.Width, num2 - yrectangle2.Y);
              YList list = this.GetIntersecting(yrectangle3, ylist);
              double y = num2;
              ICursor cursor = list.Cursor();
              while (cursor.Ok)
              {
                YRectangle yrectangle4 = (YRectangle) cursor.Current;
                y = Math.Min(y, yrectangle4.Y);
                cursor.Next();
              }
              // Example: node Y=100, height 20, highest obstacle top 170 gives 145, and
              // max(145,100)=145. The node can only move down.
              double num3 = y - 5.0 - yrectangle1.Height;
              double num4 = Math.Max(num3, yrectangle1.Y);
              YRectangle yrectangle5 = new YRectangle(yrectangle1.X, num4, yrectangle1.Width, yrectangle1.Height);
              listCell1 = ylist.AddLast(yrectangle5);
              map1.Set(node, listCell1);
              this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
              this.LayoutGraph.SetLocation(node, yrectangle5.Location);
            }
          }
          else if (num1 == (int) LabelPlacements.AtTarget && this.EdgeInfo.GetEdgeShape(edge1).Equals("_"))
          {
            ListCell listCell1 = (ListCell) map1.Get(node);
            YRectangle yrectangle1 = (YRectangle) ylist.RemoveCell(listCell1);
            double num2 = this.LayoutGraph.GetY(edge1.Target);
            YRectangle yrectangle2 = BendHandler.EnlargeToInclude(yrectangle1, this.LayoutGraph.GetSourcePointAbs(edge1));
            YRectangle yrectangle3 = new YRectangle(yrectangle2.X, yrectangle2.Y, yrectangle2.Width, num2 - yrectangle2.Y);
            YList list = this.GetIntersecting(yrectangle3, ylist);
            double y = num2;
            ICursor cursor = list.Cursor();
            while (cursor.Ok)
            {
              YRectangle yrectangle4 = (YRectangle) cursor.Current;
              y = Math.Min(y, yrectangle4.Y);
              cursor.Next();
            }
            double num3 = y - 5.0 - yrectangle1.Height;
            double num4 = Math.Max(num3, yrectangle1.Y);
            YRectangle yrectangle5 = new YRectangle(yrectangle1.X, num4, yrectangle1.Width, yrectangle1.Height);
            listCell1 = ylist.AddLast(yrectangle5);
            map1.Set(node, listCell1);
            this.StoreLabelPoint(labelLayoutData, this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node)));
            this.LayoutGraph.SetLocation(node, yrectangle5.Location);
          }
        }
        nodeCursor5.Next();
      }
      // Every label node, moved or not, gets its label centered from its final location and
      // original edge, and the shape graph marks it as a bend.
      INodeCursor nodeCursor6 = nodeList3.Nodes();
      while (nodeCursor6.Ok)
      {
        Node node = nodeCursor6.Node;
        LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
        YPoint ypoint = this.GetLabelCenter(labelLayoutData, this.LayoutGraph.GetLocation(node), this.GetOriginalEdge(node));
        labelLayoutData.Bounds.Center = ypoint;
        this.EdgeInfo.MarkBend(node);
        nodeCursor6.Next();
      }
      this.LayoutGraph.DisposeNodeMap(map2);
      this.LayoutGraph.DisposeNodeMap(map1);
    }
  }

  /// <summary>
  /// Joins the node's label with any pending labels of the two old edges, clears those old entries
  /// and stores one shared list under both new edges. Example: label L and pending [A] on
  /// oldFirstEdge give [L, A] for both new edges. A node without a label changes nothing.
  /// </summary>
  internal virtual void TransferLabelsOnSplit(Node node, Edge firstEdge, Edge secondEdge, Edge oldFirstEdge, Edge oldSecondEdge)
  {
    LabelLayoutData labelLayoutData = this.GetNodeLabel(node);
    if (labelLayoutData == null)
      return;
    ObjectArrayList labels = new ObjectArrayList();
    labels.Add(labelLayoutData);
    IList<object> list1 = (IList<object>) this.pendingLabels.Get(oldFirstEdge);
    if (list1 != null)
    {
      labels.AddAll(list1);
      this.pendingLabels.Set(oldFirstEdge, null);
    }
    IList<object> list2 = (IList<object>) this.pendingLabels.Get(oldSecondEdge);
    if (list2 != null)
    {
      labels.AddAll(list2);
      this.pendingLabels.Set(oldSecondEdge, null);
    }
    this.pendingLabels.Set(firstEdge, labels);
    this.pendingLabels.Set(secondEdge, labels);
  }

  internal virtual IList<object> GetPendingLabels(Edge edge)
  {
    return (IList<object>) this.pendingLabels.Get(edge);
  }

  /// <summary>
  /// Smallest rectangle covering both points and (x, y). Example: (0,0), (10,0) and (5,-4) give
  /// (0,-4,10,4).
  /// </summary>
  private static YRectangle BoundsOf(YPoint first, YPoint second, double x, double y)
  {
    double x1 = Math.Min(Math.Min(first.X, second.X), x);
    double x2 = Math.Max(Math.Max(first.X, second.X), x);
    double y1 = Math.Min(Math.Min(first.Y, second.Y), y);
    double y2 = Math.Max(Math.Max(first.Y, second.Y), y);
    return new YRectangle(x1, y1, x2 - x1, y2 - y1);
  }

  /// <summary>
  /// Reads each obstacle's BoundingBox through IPlaneObject. Keeps boxes that overlap the area,
  /// contain it or lie inside it, and collects them in a new list; the obstacle list is not
  /// changed.
  /// </summary>
  private YList GetIntersecting(YRectangle area, YList obstacles)
  {
    YList ylist = new YList();
    ICursor cursor = obstacles.Cursor();
    while (cursor.Ok)
    {
      YRectangle boundingBox = ((IPlaneObject) cursor.Current).BoundingBox;
      if (YRectangle.Intersects(boundingBox, area) || boundingBox.Contains(area) || area.Contains(boundingBox))
        ylist.Add(boundingBox);
      cursor.Next();
    }
    return ylist;
  }

  
  public virtual void RouteToEdges(Edge edge, Edge[] edges)
  {
    if (this.IsCommitting)
      this.AssignSegmentLayouts(edge, edges);
    else
      this.DistributeLabelsAcrossPath(edge, edges);
  }

  /// <summary>
  /// Splits the original edge's labels by category. With 2 edges, source labels go to the first and
  /// center plus target labels to the second. With more, the middle index is (n+1)/2-1, so 5 edges
  /// give index 2 and 4 give index 1. With fewer than 2 edges or no labels, nothing changes.
  /// </summary>
  public virtual void DistributeLabelsAcrossPath(Edge edge, Edge[] edges)
  {
    ObjectArrayList labels = (ObjectArrayList) this.EdgeLabelMap.Get(edge);
    if (labels == null || labels.IsEmpty() || edges.Length < 2)
      return;
    ObjectArrayList sourceLabels = new ObjectArrayList();
    ObjectArrayList centerLabels = new ObjectArrayList();
    ObjectArrayList targetLabels = new ObjectArrayList();
    IToggleable iterator = labels.GetIterator();
    while (iterator.IsEnabled())
    {
      LabelLayoutData labelLayoutData = (LabelLayoutData) iterator.GetValue();
      PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
      // IsAtCenter is checked first, so a descriptor that is both at center and at source counts
      // as center.
      if (preferredPlacementDescriptor.IsAtCenter)
        centerLabels.Add(labelLayoutData);
      else if (!preferredPlacementDescriptor.IsAtSource && !preferredPlacementDescriptor.IsAtCenter)
        targetLabels.Add(labelLayoutData);
      else
        sourceLabels.Add(labelLayoutData);
    }
    if (edges.Length == 2)
    {
      this.EdgeLabelMap.Set(edges[0], sourceLabels);
      centerLabels.AddAll(targetLabels);
      this.EdgeLabelMap.Set(edges[1], centerLabels);
    }
    else
    {
      Edge key1 = edges[0];
      Edge key2 = edges[edges.Length - 1];
      int index = (edges.Length + 1) / 2 - 1;
      Edge key3 = edges[index];
      this.EdgeLabelMap.Set(key1, sourceLabels);
      this.EdgeLabelMap.Set(key2, targetLabels);
      this.EdgeLabelMap.Set(key3, centerLabels);
    }
  }

  /// <summary>
  /// Zero first and last minimums leave only the overall minimum in force on each segment.
  /// </summary>
  private static EdgeLayoutDescriptor CreateSegmentDescriptor(double minimumSegmentLength)
  {
    EdgeLayoutDescriptor edgeLayoutDescriptor = new EdgeLayoutDescriptor();
    edgeLayoutDescriptor.MinimumFirstSegmentLength = 0.0;
    edgeLayoutDescriptor.MinimumLastSegmentLength = 0.0;
    edgeLayoutDescriptor.MinimumSegmentLength = minimumSegmentLength;
    return edgeLayoutDescriptor;
  }

  /// <summary>
  /// Expects a label list for edge, since Count is read without a null check, and needs at least as
  /// many split edges as labels. Orientation preprocessing runs before label sizes are summed.
  /// </summary>
  public virtual void AssignSegmentLayouts(Edge edge, Edge[] edges)
  {
    ObjectArrayList labels = (ObjectArrayList) this.EdgeLabelMap.Get(edge);
    Direction direction = this.GetDirection(edge);
    if (this.EdgeLayoutDescriptors != null && this.EdgeLayoutDescriptors.Get(edge) != null)
    {
      EdgeLayoutDescriptor edgeLayoutDescriptor = (EdgeLayoutDescriptor) this.EdgeLayoutDescriptors.Get(edge);
      int num1 = 0;
      for (int index = 0; index < labels.Count; ++index)
      {
        LabelLayoutData labelLayoutData = (LabelLayoutData) labels[index];
        if (this.OrientationSupport != null)
          this.OrientationSupport.PreProcessLabel(this.LayoutGraph, labelLayoutData, direction);
        // Sums floored label extents along the edge: height for vertical directions, width
        // otherwise.
        num1 += LangSupport.TruncateToInt(Math.Floor(direction.Vertical ? labelLayoutData.Height : labelLayoutData.Width));
      }
      // Required length is the ceiling of the larger of first plus last minimum and the overall
      // minimum.
      int num2 = LangSupport.TruncateToInt(Math.Ceiling(Math.Max(edgeLayoutDescriptor.MinimumFirstSegmentLength + edgeLayoutDescriptor.MinimumLastSegmentLength, edgeLayoutDescriptor.MinimumSegmentLength)));
      if (num2 > num1)
      {
        // Spreads the missing length over labels+1 gaps in whole units; SegmentUnit must be
        // nonzero. Example: required 100, labels 30, two labels, unit 10: 70/(3*10)=2, so 20 per
        // segment and 40 left over. The first segment gets 60.
        int num3 = this.SegmentUnit * ((num2 - num1) / ((labels.Count + 1) * this.SegmentUnit));
        int num4 = num2 - num3 * (labels.Count + 1);
        for (int index = 0; index < edges.Length; ++index)
        {
          int segmentLength = index == 0 ? num3 + num4 : num3;
          this.EdgeLayoutDescriptors.Set(edges[index], BendHandler.CreateSegmentDescriptor(segmentLength));
        }
      }
    }
    // Label i is bound to the target of edges[i], so in sorted order source labels sit nearest the
    // source. The node is then sized to hold the label.
    for (int index = 0; index < labels.Count; ++index)
    {
      Node target = edges[index].Target;
      this.LayoutContext.Unmark(target);
      LabelLayoutData labelLayoutData = (LabelLayoutData) labels[index];
      this.NodeLabelMap.Set(target, labelLayoutData);
      YDimension ydimension = this.GetLabelNodeSize(labelLayoutData, edge);
      this.LayoutGraph.SetSize(target, ydimension);
    }
  }

  /// <summary>
  /// Returns null when the shape graph's symbol matches none of the four directions.
  /// </summary>
  private Direction GetDirection(Edge edge)
  {
    OrthogonalDirection direction = this.EdgeInfo.GetEdgeDirectionSymbol(edge);
    if (OrthogonalDirection.Up.IsSameDirection(direction))
      return Direction.Up;
    if (OrthogonalDirection.Right.IsSameDirection(direction))
      return Direction.Right;
    if (OrthogonalDirection.Down.IsSameDirection(direction))
      return Direction.Down;
    if (OrthogonalDirection.Left.IsSameDirection(direction))
      return Direction.Left;
    return null;
  }

  /// <summary>
  /// Adds a non-negative distance to edge across the edge direction for labels not on the edge.
  /// Example: a vertical edge, width 40 and distance 3 give width 43 with the height unchanged.
  /// </summary>
  private YDimension GetLabelNodeSize(LabelLayoutData labelLayoutData, Edge edge)
  {
    Direction direction = this.GetDirection(edge);
    PreferredPlacementDescriptor placementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
    double a1 = labelLayoutData.Width;
    double a2 = labelLayoutData.Height;
    if (!placementDescriptor.IsOnEdge)
    {
      if (direction == Direction.Down || direction == Direction.Up)
        a1 += Math.Max(0.0, placementDescriptor.DistanceToEdge);
      else if (direction == Direction.Left || direction == Direction.Right)
        a2 += Math.Max(0.0, placementDescriptor.DistanceToEdge);
    }
    return new YDimension(a1, a2);
  }

  /// <summary>
  /// Starts from the node location and, for sides 0 to 3, replaces one coordinate with an offset
  /// from the edge's source point. Example: side 0, source y=100, distance 2, height 10 gives top
  /// 88 and center y 93, with x taken from the location.
  /// </summary>
  private YPoint GetLabelCenter(
    LabelLayoutData labelLayoutData,
    YPoint location,
    Edge edge)
  {
    double x1 = this.LayoutGraph.GetSourcePointAbs(edge).X;
    double y1 = this.LayoutGraph.GetSourcePointAbs(edge).Y;
    PreferredPlacementDescriptor placementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
    int num = this.GetLabelSide(edge, placementDescriptor);
    double width = labelLayoutData.Width;
    double height = labelLayoutData.Height;
    double x2 = location.X;
    double y2 = location.Y;
    double a = Math.Max(0.0, placementDescriptor.DistanceToEdge);
    switch (num)
    {
      case 0:
        y2 = y1 - a - height;
        break;
      case 1:
        y2 = y1 + a;
        break;
      case 2:
        x2 = x1 + a;
        break;
      case 3:
        x2 = x1 - a - width;
        break;
    }
    return new YPoint(x2 + width * 0.5, y2 + height * 0.5);
  }

  /// <summary>
  /// Uses the first in edge, or its dual when the shape graph inserted that edge.
  /// </summary>
  private Edge GetOriginalEdge(Node node)
  {
    Edge edge = node.FirstInEdge;
    if (this.EdgeInfo.IsInserted(edge))
      edge = this.EdgeInfo.GetDualEdge(edge);
    return edge;
  }

  /// <summary>
  /// Lets orientation support adjust every gathered label after the layout.
  /// </summary>
  public virtual void PostProcessLabels()
  {
    if (this.OrientationSupport == null)
      return;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(this.LabelLayouts);
    while (iterator.IsEnabled())
      this.OrientationSupport.PostProcessLabel(this.LayoutGraph, (LabelLayoutData) iterator.GetValue());
  }

  /// <summary>
  /// Runs only after Install has replaced descriptors.
  /// </summary>
  public virtual void ResetOrientation()
  {
    if (!this.descriptorsReplaced || this.OrientationSupport == null)
      return;
    this.OrientationSupport.ResetAmbiguousLabelDescriptors(this.LayoutGraph);
  }

  /// <summary>
  /// Example: an Up edge with LeftOfEdge gives 3 (left); a Right edge with LeftOfEdge gives 0
  /// (top). On-edge labels, or edges without a direction, give 4.
  /// </summary>
  private int GetLabelSide(Edge edge, PreferredPlacementDescriptor descriptor)
  {
    sbyte int8 = (sbyte) descriptor.SideOfEdge;
    Direction direction = this.GetDirection(edge);
    if (int8 != (sbyte) LabelPlacements.OnEdge)
    {
      if (direction == Direction.Up && int8 == (sbyte) LabelPlacements.LeftOfEdge || direction == Direction.Down && int8 == (sbyte) LabelPlacements.RightOfEdge)
        return 3;
      if (direction == Direction.Up && int8 == (sbyte) LabelPlacements.RightOfEdge || direction == Direction.Down && int8 == (sbyte) LabelPlacements.LeftOfEdge)
        return 2;
      if (direction == Direction.Left && int8 == (sbyte) LabelPlacements.RightOfEdge || direction == Direction.Right && int8 == (sbyte) LabelPlacements.LeftOfEdge)
        return 0;
      if (direction == Direction.Left && int8 == (sbyte) LabelPlacements.LeftOfEdge || direction == Direction.Right && int8 == (sbyte) LabelPlacements.RightOfEdge)
        return 1;
    }
    return 4;
  }

  
  /// <summary>
  /// Appends the other lists into the first non-null one, so that list object now holds all labels
  /// and is stored under mergedEdge. If no edge has labels, mergedEdge maps to null.
  /// </summary>
  public virtual void RouteFromEdges(Edge[] edges, Edge mergedEdge)
  {
    ObjectArrayList labels = null;
    for (int index = 0; index < edges.Length; ++index)
    {
      ObjectArrayList edgeLabels = (ObjectArrayList) this.EdgeLabelMap.Get(edges[index]);
      if (edgeLabels != null)
      {
        if (labels == null)
          labels = edgeLabels;
        else
          labels.AddAll(edgeLabels);
      }
    }
    this.EdgeLabelMap.Set(mergedEdge, labels);
  }

  
  /// <summary>
  /// No label work on bend changes; labels follow edges only through RouteToEdges and
  /// RouteFromEdges.
  /// </summary>
  public virtual void ApplyBends(Edge edge, Face[] oldFaces, Face[] newFaces)
  {
  }

  
  public virtual void ApplyPorts(Edge edge, Face[] oldFaces, Face[] newFaces)
  {
  }

  /// <summary>
  /// Returns null for nodes that carry no label.
  /// </summary>
  internal virtual LabelLayoutData GetNodeLabel(Node node)
  {
    return (LabelLayoutData) this.NodeLabelMap.Get(node);
  }

  /// <summary>
  /// LabelLayouts is created only here; each Install appends to it.
  /// </summary>
  public BendHandler()
  {
    this.LabelLayouts = new ObjectArrayList();
  }

  /// <summary>
  /// Compares the doubles stored per node in the map; the descending flag flips the sign, and equal
  /// values give 0.
  /// </summary>
  internal class NodeCoordinateComparer : IComparer<object>
  {
    private INodeMap coordinates;
    private bool descending;

    internal NodeCoordinateComparer(INodeMap coordinates, bool descending)
    {
      this.coordinates = coordinates;
      this.descending = descending;
    }

    
    public virtual int Compare(object edge1, object edge2)
    {
      double num1 = this.coordinates.GetDouble(edge1);
      double num2 = this.coordinates.GetDouble(edge2);
      if (num1 < num2)
      {
        if (!this.descending)
          return -1;
        return 1;
      }
      if (num1 > num2)
      {
        if (!this.descending)
          return 1;
        return -1;
      }
      return 0;
    }
  }

  /// <summary>
  /// Orders labels source (0), then center (1), then target (2); labels in the same category
  /// compare as equal.
  /// </summary>
  internal class PlacementCategoryComparer : IComparer<object>
  {
    private const int SourceCategory = 0;
    private const int CenterCategory = 1;
    private const int TargetCategory = 2;

    public virtual int Compare(object edge1, object edge2)
    {
      LabelLayoutData labelLayoutData1 = (LabelLayoutData) edge1;
      LabelLayoutData labelLayoutData2 = (LabelLayoutData) edge2;
      int num1 = this.GetCategory(labelLayoutData1.PreferredPlacementDescriptor);
      int num2 = this.GetCategory(labelLayoutData2.PreferredPlacementDescriptor);
      if (num1 < num2)
        return -1;
      if (num1 <= num2)
        return 0;
      return 1;
    }

    private int GetCategory(PreferredPlacementDescriptor descriptor)
    {
      if (descriptor.IsAtCenter)
        return 1;
      if (!descriptor.IsAtSource && !descriptor.IsAtCenter)
        return 2;
      return 0;
    }
  }

  /// <summary>
  /// After the base conversion, source-port placement becomes AtSource and target-port placement
  /// AtTarget. The category sort and the AtSource/AtTarget checks in ArrangeNodeLabels then treat
  /// port labels as end labels.
  /// </summary>
  private class PortAwareOrientationSupport : EdgeLabelOrientationSupport
  {
    protected override PreferredPlacementDescriptor CreateNonAmbiguous(PreferredPlacementDescriptor ambiguous)
    {
      PreferredPlacementDescriptor placementDescriptor = base.CreateNonAmbiguous(ambiguous);
      if (placementDescriptor.IsAtSourcePort)
        placementDescriptor.PlaceAlongEdge = LabelPlacements.AtSource;
      else if (placementDescriptor.IsAtTargetPort)
        placementDescriptor.PlaceAlongEdge = LabelPlacements.AtTarget;
      return placementDescriptor;
    }
  }
}
