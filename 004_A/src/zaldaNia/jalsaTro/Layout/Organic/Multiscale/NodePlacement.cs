/*
 * Assigns groups of nodes to horizontal rows and builds the candidate positions for placing a
 * group among nodes that are already placed. AssignRows handles the groups in array order. For
 * each group it rebuilds the row data from the placed nodes, picks rows between the group's placed
 * predecessors and successors, and moves the group onto the first one. Each group then counts as
 * placed for every later group. The shared fields rowIndices and rowCoordinates are rebuilt by
 * AssignRowIndices and extended by InsertRow, so InsertRow is only meaningful after
 * AssignRowIndices has run. CalculatePlacementArea derives a vertical band from edges to fixed
 * nodes. LayoutCheckRectangle tests candidate centers in grid units against a feasible area and
 * forbidden areas.
 */
using System.Collections;

namespace zaldaNia.jalsaTro.Layout.Organic.Multiscale
{
  /// <summary>
  /// Places groups of nodes into rows between the rows of already placed nodes.
  /// </summary>
  internal sealed class NodePlacement
  {
    /// <summary>
    /// Row spacing InsertRow falls back to when fewer than two rows exist to measure the spacing
    /// from.
    /// </summary>
    private static double defaultRowDistance = 30d;

    /// <summary>
    /// Lower clamp for the padded height or width computed by GetTop, GetBottom, GetLeft and
    /// GetRight.
    /// </summary>
    private double minimumSize;
    /// <summary>
    /// Padding added on both sides of a node's scaled extent in the padded-extent getters.
    /// </summary>
    private double margin;
    /// <summary>
    /// Row index of each placed node. It is recreated by AssignRowIndices and shifted up by one for
    /// every node when InsertRow adds a row at the top.
    /// </summary>
    private INodeMap rowIndices;
    private ObjectList rowCoordinates;
    /// <summary>
    /// Vertical clearance CalculatePlacementArea keeps between the group and the fixed nodes it is
    /// connected to.
    /// </summary>
    private double distance;
    internal EdgeRouting edgeRouting;
    /// <summary>
    /// Multiplier applied to a node's height or width before margin and clamping in the
    /// padded-extent getters.
    /// </summary>
    private double sizeFactor = 1d;
    private double maximumSize = double.MaxValue;

    public NodePlacement()
    {
      distance = 30d;
      edgeRouting = new EdgeRouting();
    }

    /// <summary>
    /// The distance between a placed node and its neighbors.
    /// </summary>
    public double Distance
    {
      get { return distance; }
      set { distance = value; }
    }

    /// <summary>
    /// Moves each group onto its first candidate row and returns the candidate segments of each group.
    /// </summary>
    public IDataMap AssignRows(LayoutGraph graph, NodeList[] groups, NodeList placedNodes)
    {
      // Each group is appended to this list at the end of its iteration, so later groups treat
      // earlier ones as placed and the order of groups affects the result.
      var placed = new NodeList(placedNodes);
      IDataMap result = new HashedDataMap();
      for (int i = 0; i < groups.Length; i++)
      {
        var group = groups[i];
        var segments = GetCandidateSegments(graph, group, placed);
        result.Set(group, segments);
        // Only the first candidate is used for moving; all of them are still returned in the map.
        // Example: first node center y=40, first segment y=100 gives dy=60, so every node of the
        // group moves down 60 and keeps its relative position.
        var first = (LineSegment) segments.First;
        double dy = first.FirstEndPoint.Y - graph.GetCenterY(group.FirstNode());
        LayoutTool.MoveNodes(graph, group.Nodes(), 0d, dy);
        placed.AddAll(group);
      }
      return result;
    }

    /// <summary>
    /// Returns the candidate segments for the given group, either routed or as a single horizontal segment.
    /// </summary>
    public ISegmentCollection CalculateSegments(LayoutGraph graph, NodeList group, NodeList otherNodes,
                                                INodeMap fixedNodes, IDataMap groupEdges, YPoint reference,
                                                bool route, LayoutCheckRectangle check,
                                                INodeMap singleNodeGroups, INodeMap nodeSizes)
    {
      // The graph bounds only set the length of the fallback segment.
      var bounds = graph.GetBoundingBox();
      double minX = bounds.MinX;
      double maxX = bounds.MaxX;
      var edges = (EdgeList) groupEdges.Get(group);
      // The area depends on edges stored per group in groupEdges, so groupEdges must hold an
      // EdgeList for this group.
      var area = CalculatePlacementArea(graph, group, fixedNodes, edges, reference, check, singleNodeGroups, nodeSizes);
      ISegmentCollection segments;
      if (route)
      {
        // Passing true makes EdgeRouting weight horizontal segments by vertical distance and add
        // an anchor-row segment when no horizontal segment fits the area.
        segments = edgeRouting.CalculateSegments(graph, otherNodes, group, area, reference, true);
      }
      else
      {
        segments = new SortedSegmentCollection(ChannelRouting.Segment.WeightComparer);
        // A single weight-0 segment at the anchor's y, reaching one graph width past each side.
        // Example: minX=0, maxX=100 gives a segment from x=-100 to x=200.
        var segment = new ChannelRouting.Segment(new YPoint(minX - (maxX - minX), area.Anchor.Y),
                                                 new YPoint(maxX + (maxX - minX), area.Anchor.Y), 0);
        segments.Add(segment);
      }
      return segments;
    }

    /// <summary>
    /// Computes the horizontal band the given group may be placed in and its anchor point.
    /// </summary>
    public PlacementArea CalculatePlacementArea(LayoutGraph graph, NodeList group, INodeMap fixedNodes,
                                                EdgeList edges, YPoint reference, LayoutCheckRectangle check,
                                                INodeMap singleNodeGroups, INodeMap nodeSizes)
    {
      var bounds = graph.GetBoundingBox();
      double minX = bounds.MinX;
      double maxX = bounds.MaxX;
      double minY = bounds.MinY;
      double maxY = bounds.MaxY;
      double height = maxY - minY;
      var groupBounds = LayoutTool.GetBoundingBox(graph, group.Nodes());
      double groupMinY = groupBounds.MinY;

      // A single-node group gets a band spanning the gap between its nearest neighbors instead of
      // the edge voting below.
      if (singleNodeGroups.GetBool(group.FirstNode()))
      {
        var edgeGroups = new EdgeGroupInfo(graph);
        var node = group.FirstNode();
        var inEdges = edgeGroups.GetIncomingEdges(node);
        var outEdges = edgeGroups.GetOutgoingEdges(node);
        // Falls back to the node's plain in-edges and out-edges only when neither edge group has
        // any entries.
        if ((inEdges == null || inEdges.Count == 0) && (outEdges == null || outEdges.Count == 0))
        {
          if (inEdges == null)
          {
            inEdges = new EdgeList();
          }
          if (outEdges == null)
          {
            outEdges = new EdgeList();
          }
          inEdges.AddAll(node.InEdges());
          outEdges.AddAll(node.OutEdges());
        }

        // above ends as the largest source center y, and hasAbove is set only if some source
        // center exceeds the graph's minY. below is found the same way with the smallest target
        // center.
        double above = minY;
        bool hasAbove = false;
        for (var edgeCursor = inEdges.Edges(); edgeCursor.Ok; edgeCursor.Next())
        {
          var edge = edgeCursor.Edge;
          if (graph.GetCenterY(edge.Source) > above)
          {
            above = graph.GetCenterY(edge.Source);
            hasAbove = true;
          }
        }

        double below = maxY;
        bool hasBelow = false;
        for (var edgeCursor = outEdges.Edges(); edgeCursor.Ok; edgeCursor.Next())
        {
          var edge = edgeCursor.Edge;
          if (graph.GetCenterY(edge.Target) < below)
          {
            below = graph.GetCenterY(edge.Target);
            hasBelow = true;
          }
        }

        // nodeSizes must map this node to a YDimension, and the enlarged size is written both to
        // the map and to the graph.
        var size = (YDimension) nodeSizes.Get(node);
        double nodeHeight = size.Height;
        double space;
        // With neighbors on both sides the node is stretched to fill the gap between them, and it
        // never shrinks. Example: above=100, below=220, height 30 gives newHeight 120 and y=160,
        // so the band runs from 100 to 220.
        if (hasAbove && hasBelow)
        {
          space = below - above;
        }
        else
        {
          space = nodeHeight;
        }
        double newHeight = System.Math.Max(nodeHeight, space);
        var newSize = new YDimension(size.Width, newHeight);
        nodeSizes.Set(node, newSize);
        graph.SetSize(node, newSize);

        // If the node has neither sources nor targets, y stays 0 and the band is centered there.
        double y = 0d;
        // The graph must provide Insets for the node under NodeInsets; only the one-sided cases
        // use them.
        var insetsProvider = graph.GetDataProvider(DataProviderKeys.NodeInsets);
        var insets = (Insets) insetsProvider.Get(node);
        if (hasAbove && hasBelow)
        {
          y = above + (below - above) / 2d;
        }
        else if (hasAbove)
        {
          // With only sources, the node's center goes half its height, plus distance and the top
          // inset, below the lowest source center.
          y = above + newSize.Height / 2d + distance + insets.Top;
        }
        else if (hasBelow)
        {
          y = below - newSize.Height / 2d - distance - insets.Bottom;
        }
        // The band reaches one graph width past each side, so it is three widths wide. The anchor
        // keeps the reference x.
        return new PlacementArea(minX - (maxX - minX), y - newHeight / 2d, (maxX - minX) * 3d, newHeight, new YPoint(reference.X, y));
      }

      // vertical offsets of the group's nodes relative to the top of the group
      var offsets = graph.CreateNodeMap();
      for (var nodeCursor = group.Nodes(); nodeCursor.Ok; nodeCursor.Next())
      {
        var node = nodeCursor.Node;
        // This is the offset of each node's top edge, since GetLocation gives the top-left corner,
        // measured from the group's top.
        offsets.SetDouble(node, graph.GetLocation(node).Y - groupMinY);
      }

      // One slot per edge. A slot stays null when neither end is fixed. When both ends are fixed,
      // the Upper bound overwrites the Lower one.
      var rowBounds = new RowBound[edges.Count];
      int index = 0;
      for (var edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
      {
        var edge = edgeCursor.Edge;
        if (fixedNodes.GetBool(edge.Source))
        {
          // Lowest allowed group top so the target sits distance below the fixed source. Example:
          // source center 100, height 20, distance 30, target offset 10 gives 100+10+30-10=130.
          double value = graph.GetCenterY(edge.Source) + graph.GetHeight(edge.Source) / 2d + distance
                         - offsets.GetDouble(edge.Target);
          rowBounds[index] = new RowBound(value, RowBound.Lower);
        }
        if (fixedNodes.GetBool(edge.Target))
        {
          double sourceHeight = graph.GetHeight(edge.Source);
          // Highest allowed group top so the source inside the group ends distance above the fixed
          // target. Example: target center 300, height 20, distance 30, source height 20, offset 0
          // gives 300-10-30-20=240.
          double value = graph.GetCenterY(edge.Target) - graph.GetHeight(edge.Target) / 2d - distance
                         - sourceHeight - offsets.GetDouble(edge.Source);
          rowBounds[index] = new RowBound(value, RowBound.Upper);
        }
        index++;
      }
      graph.DisposeNodeMap(offsets);

      // Each bound value is scored by how many bounds it satisfies: upper bounds at or above it
      // and lower bounds at or below it. The nearest of each also gives the gaps, which default to
      // the graph height. With no bounds the result is value 0 with both gaps equal to the height.
      int bestCount = 0;
      double bestValue = 0d;
      double bestUpperGap = height;
      double bestLowerGap = height;
      for (int i = 0; i < rowBounds.Length; i++)
      {
        if (rowBounds[i] == null)
        {
          continue;
        }
        double value = rowBounds[i].Value;
        int count = 0;
        double upperGap = height;
        double lowerGap = height;
        for (int j = 0; j < rowBounds.Length; j++)
        {
          var other = rowBounds[j];
          if (other == null)
          {
            continue;
          }
          if (other.Value >= value && other.Type == RowBound.Upper)
          {
            double gap = other.Value - value;
            if (gap < upperGap)
            {
              upperGap = gap;
            }
            count++;
          }
          if (other.Value <= value && other.Type == RowBound.Lower)
          {
            double gap = value - other.Value;
            if (gap < lowerGap)
            {
              lowerGap = gap;
            }
            count++;
          }
        }
        // The comparison is strict, so among equally scored values the earliest one in rowBounds
        // wins.
        if (count > bestCount)
        {
          bestCount = count;
          bestValue = value;
          bestLowerGap = lowerGap;
          bestUpperGap = upperGap;
        }
      }

      // Shifts the chosen group top to the group's center, which becomes the anchor. The gaps
      // remain those measured from the unshifted value.
      bestValue += groupBounds.Height / 2d;
      double areaX = minX - (maxX - minX);
      double areaWidth = (maxX - minX) * 3d;
      double areaY = bestValue - bestLowerGap;
      double areaHeight = bestLowerGap + bestUpperGap;
      return new PlacementArea(areaX, areaY, areaWidth, areaHeight, new YPoint(reference.X, bestValue));
    }

    private YList GetCandidateSegments(LayoutGraph graph, NodeList group, NodeList placedNodes)
    {
      // Candidate rows reach from one graph width left of minX to two widths right of it.
      double width = graph.GetBoundingBox().Width;
      double startX = graph.GetBoundingBox().MinX - width;
      double endX = graph.GetBoundingBox().MinX + 2d * width;
      var segments = new YList();
      int maxPredecessorRow = 0;
      // Rebuilds the row data from the current placed nodes, so rows inserted for an earlier group
      // are recomputed from node positions.
      int lastRow = AssignRowIndices(graph, placedNodes);
      int minSuccessorRow = lastRow;
      int predecessorCount = 0;
      int successorCount = 0;

      for (var nodeCursor = group.Nodes(); nodeCursor.Ok; nodeCursor.Next())
      {
        var node = nodeCursor.Node;
        // Every edge to a placed neighbor counts, so parallel edges raise the counts more than
        // once.
        for (var predecessors = node.Predecessors(); predecessors.Ok; predecessors.Next())
        {
          var predecessor = predecessors.Node;
          if (placedNodes.Contains(predecessor))
          {
            predecessorCount++;
            int row = rowIndices.GetInt(predecessor);
            if (row > maxPredecessorRow)
            {
              maxPredecessorRow = row;
            }
          }
        }
        for (var successors = node.Successors(); successors.Ok; successors.Next())
        {
          var successor = successors.Node;
          if (placedNodes.Contains(successor))
          {
            successorCount++;
            int row = rowIndices.GetInt(successor);
            if (row < minSuccessorRow)
            {
              minSuccessorRow = row;
            }
          }
        }
      }

      // No free row between the neighbors. Example: the highest predecessor row is 2 and the
      // lowest successor row is 3. The group then goes next to whichever side has more edges, with
      // ties going below the predecessors.
      if (maxPredecessorRow >= minSuccessorRow - 1)
      {
        // no free row between the neighbors
        if (predecessorCount < successorCount)
        {
          // Inserting at the top shifts every row index by one, so minSuccessorRow is incremented
          // to keep naming the same row and minSuccessorRow-1 becomes the new top row.
          if (minSuccessorRow <= 0)
          {
            InsertRow(placedNodes, true, group);
            minSuccessorRow++;
          }
          double y = System.Convert.ToDouble(rowCoordinates.Get(minSuccessorRow - 1));
          segments.Add(new LineSegment(new YPoint(startX, y), new YPoint(endX, y)));
        }
        else
        {
          // When the predecessors are already in the last row, a row is appended below so that
          // index maxPredecessorRow+1 exists.
          if (maxPredecessorRow >= lastRow)
          {
            InsertRow(placedNodes, false, group);
            lastRow++;
          }
          double y = System.Convert.ToDouble(rowCoordinates.Get(maxPredecessorRow + 1));
          segments.Add(new LineSegment(new YPoint(startX, y), new YPoint(endX, y)));
        }
      }
      else if (predecessorCount == 0 && successorCount == 0)
      {
        // Only reached when at least two rows lie strictly between 0 and lastRow. With fewer rows
        // and no neighbors, the first branch appends or uses row 1 instead.
        double y = System.Convert.ToDouble(rowCoordinates.Get(0));
        segments.Add(new LineSegment(new YPoint(startX, y), new YPoint(endX, y)));
      }
      else
      {
        // Every free row between the neighbors, top to bottom, so the row nearest the predecessors
        // comes first. Example: rows 1 and 4 give candidates 2 and 3. Without predecessors the
        // start is row 1, so row 0 is never offered here.
        for (int row = maxPredecessorRow + 1; row < minSuccessorRow; row++)
        {
          double y = System.Convert.ToDouble(rowCoordinates.Get(row));
          segments.Add(new LineSegment(new YPoint(startX, y), new YPoint(endX, y)));
        }
        if (predecessorCount == 0)
        {
          // the rows closest to the successors come first
          segments.Reverse();
        }
      }
      return segments;
    }

    private void InsertRow(NodeList placedNodes, bool atTop, NodeList group)
    {
      double rowDistance = defaultRowDistance;
      if (atTop)
      {
        // Only the placed nodes are renumbered; the group's own nodes have no row index.
        for (var nodeCursor = placedNodes.Nodes(); nodeCursor.Ok; nodeCursor.Next())
        {
          var node = nodeCursor.Node;
          int row = rowIndices.GetInt(node) + 1;
          rowIndices.SetInt(node, row);
        }
        double first = 0d;
        if (rowCoordinates.Count > 0)
        {
          first = System.Convert.ToDouble(rowCoordinates.Get(0));
        }
        if (rowCoordinates.Count > 1)
        {
          double second = System.Convert.ToDouble(rowCoordinates.Get(1));
          // The spacing of the first two rows is repeated. Example: rows at 50 and 90 give a new
          // top row at 10.
          rowDistance = second - first;
        }
        rowCoordinates.Insert(0, first - rowDistance);
        return;
      }

      double last = 0d;
      if (rowCoordinates.Count > 0)
      {
        last = System.Convert.ToDouble(rowCoordinates.Get(rowCoordinates.Count - 1));
      }
      if (rowCoordinates.Count > 1)
      {
        double beforeLast = System.Convert.ToDouble(rowCoordinates.Get(rowCoordinates.Count - 2));
        rowDistance = last - beforeLast;
      }
      // Likewise repeats the spacing of the last two rows, or uses the default when there are
      // fewer.
      rowCoordinates.Add(last + rowDistance);
    }

    /// <summary>
    /// Sorts the placed nodes into rows of overlapping nodes and records the center of each row.
    /// </summary>
    /// <returns>the index of the last row</returns>
    private int AssignRowIndices(LayoutGraph graph, NodeList placedNodes)
    {
      int row = 0;
      rowIndices = Maps.CreateHashedNodeMap();
      rowCoordinates = new ObjectList();
      var nodes = placedNodes.ToNodeArray();
      // Nodes are swept in order of padded top, so each row can be closed once a node starts below
      // it.
      Comparers.Sort(nodes, new TopComparer(this, graph));
      if (nodes != null && nodes.Length > 0)
      {
        // The first row starts from the first node's unpadded top and bottom, while every later
        // node is compared by its padded extent.
        double top = graph.GetY(nodes[0]);
        double bottom = graph.GetHeight(nodes[0]) + top;
        rowIndices.SetInt(nodes[0], 0);
        for (int i = 1; i < nodes.Length; i++)
        {
          var node = nodes[i];
          double nodeTop = GetTop(graph, node);
          double nodeBottom = GetBottom(graph, node);
          // A node starting strictly below the current row's bottom opens a new row, and the
          // finished row's center is recorded. Example: a row spanning 0..40 and a node top of 45
          // record center 20. A node that only touches the bottom joins the row.
          if (nodeTop > bottom)
          {
            rowCoordinates.Insert(row, top + (bottom - top) / 2d);
            row++;
            top = nodeTop;
            bottom = nodeBottom;
          }
          else if (nodeBottom > bottom)
          {
            bottom = nodeBottom;
          }
          rowIndices.SetInt(node, row);
        }
        rowCoordinates.Insert(row, top + (bottom - top) / 2d);
      }
      else
      {
        // Without placed nodes there is one row at y=0, and 0 is returned as its index.
        rowCoordinates.Insert(row, 0d);
      }
      // The last row's index, which is one less than the number of rows.
      return row;
    }

    protected double GetTop(LayoutGraph graph, Node node)
    {
      var layout = graph.GetLayout(node);
      // The padded extent is centered on the node. Example: margin 5, height 20, sizeFactor 1 and
      // no binding clamp give size 30, so top is y-5 and bottom is y+25.
      double size = System.Math.Max(minimumSize, System.Math.Min(maximumSize, margin * 2d + layout.Height * sizeFactor));
      return layout.Y + 0.5 * (layout.Height - size);
    }

    protected double GetBottom(LayoutGraph graph, Node node)
    {
      var layout = graph.GetLayout(node);
      double size = System.Math.Max(minimumSize, System.Math.Min(maximumSize, margin * 2d + layout.Height * sizeFactor));
      return layout.Y + 0.5 * (layout.Height + size);
    }

    protected double GetLeft(LayoutGraph graph, Node node)
    {
      var layout = graph.GetLayout(node);
      double size = System.Math.Max(minimumSize, System.Math.Min(maximumSize, margin * 2d + layout.Width * sizeFactor));
      return layout.X + 0.5 * (layout.Width - size);
    }

    protected double GetRight(LayoutGraph graph, Node node)
    {
      var layout = graph.GetLayout(node);
      double size = System.Math.Max(minimumSize, System.Math.Min(maximumSize, margin * 2d + layout.Width * sizeFactor));
      return layout.X + 0.5 * (layout.Width + size);
    }

    private sealed class TopComparer : IComparer
    {
      private readonly LayoutGraph graph;
      private readonly NodePlacement placement;

      public TopComparer(NodePlacement placement, LayoutGraph graph)
      {
        this.placement = placement;
        this.graph = graph;
      }

      public int Compare(object x, object y)
      {
        // Orders nodes by padded top, matching how AssignRowIndices compares the nodes after the
        // first.
        return Comparers.Compare(placement.GetTop(graph, (Node) x), placement.GetTop(graph, (Node) y));
      }
    }

    /// <summary>
    /// A bound for the vertical position of a group, caused by an edge to a fixed node.
    /// </summary>
    internal sealed class RowBound
    {
      /// <summary>
      /// Lower marks a bound from a fixed source above the group and Upper a bound from a fixed
      /// target below it.
      /// </summary>
      public static sbyte Lower = 0;
      public static sbyte Upper = 1;
      public static sbyte Left = 2;
      public static sbyte Right = 3;

      private double value;
      private sbyte type;

      internal RowBound(double value, sbyte type)
      {
        this.type = type;
        this.value = value;
      }

      public sbyte Type
      {
        get { return type; }
        set { type = value; }
      }

      public double Value
      {
        get { return value; }
        set { this.value = value; }
      }
    }

    /// <summary>
    /// A rectangle in which a group may be placed, together with its preferred anchor point.
    /// </summary>
    public sealed class PlacementArea : YRectangle
    {
      private YPoint anchor;

      public PlacementArea(double x, double y, double width, double height, YPoint anchor)
        : base(x, y, width, height)
      {
        this.anchor = anchor;
      }

      public YPoint Anchor
      {
        get { return anchor; }
        set { anchor = value; }
      }

      /// <summary>
      /// The anchor is carried over unchanged, so it can lie outside the returned rectangle.
      /// </summary>
      public PlacementArea Intersect(YRectangle other)
      {
        var rect = new Rectangle2D.Double(X, Y, Width, Height);
        var otherRect = new Rectangle2D.Double(other.X, other.Y, other.Width, other.Height);
        var intersection = rect.CreateIntersection(otherRect);
        return new PlacementArea(intersection.X, intersection.Y, intersection.Width, intersection.Height, Anchor);
      }
    }
  }

  /// <summary>
  /// Tracks the area in which the center of an item of a given size fits into the bounds and the
  /// areas in which it would overlap an obstacle.
  /// </summary>
  internal sealed partial class LayoutCheckRectangle
  {
    public YRectangle Bounds;
    public bool Checked;
    private YRectangle feasibleArea;
    private bool restrictToFeasibleArea;

    public LayoutCheckRectangle()
    {
      restrictToFeasibleArea = true;
      Bounds = null;
      obstacles = new YList();
      forbiddenAreas = new YList();
      feasibleArea = null;
    }

    /// <summary>
    /// Whether acceptable locations have to lie inside the feasible area.
    /// </summary>
    public bool RestrictToFeasibleArea
    {
      get { return restrictToFeasibleArea; }
      set { restrictToFeasibleArea = value; }
    }

    /// <summary>
    /// Computes the feasible area and the forbidden areas for an item of the given size, in grid units.
    /// </summary>
    internal void Update(YRectangle size, double gridSize)
    {
      // All results are in grid units, so locations passed to IsAcceptableLocation must be in grid
      // units too.
      double halfWidth = size.Width / 2d;
      double halfHeight = size.Height / 2d;
      if (Bounds != null)
      {
        // The feasible area is the set of centers at which the item fits; if it fits only in one
        // direction, that direction collapses to a line at the horizontal or vertical center.
        if (size.Width <= Bounds.Width && size.Height <= Bounds.Height)
        {
          // Example: Bounds (0,0,100,60), size 20x10 and grid 10 give area (10,5,80,50), which
          // becomes the grid rectangle (1,1,7,4).
          var area = new YRectangle(Bounds.X + halfWidth, Bounds.Y + halfHeight,
                                    Bounds.Width - size.Width, Bounds.Height - size.Height);
          feasibleArea = ToGrid(area, gridSize, false);
        }
        else if (size.Width <= Bounds.Width)
        {
          var area = new YRectangle(Bounds.X + halfWidth, Bounds.Y + Bounds.Height / 2d, Bounds.Width - size.Width, 0d);
          feasibleArea = ToGrid(area, gridSize, false);
        }
        else if (size.Height <= Bounds.Height)
        {
          var area = new YRectangle(Bounds.X + Bounds.Width / 2d, Bounds.Y + halfHeight, 0d, Bounds.Height - size.Height);
          feasibleArea = ToGrid(area, gridSize, false);
        }
        else
        {
          feasibleArea = null;
        }
      }

      // Each obstacle is grown by half the item size on every side, so a center inside the grown
      // rectangle means the item overlaps the obstacle.
      if (obstacles != null)
      {
        for (var cursor = obstacles.Cursor(); cursor.Ok; cursor.Next())
        {
          var obstacle = (YRectangle) cursor.Current;
          var area = new YRectangle(obstacle.X - halfWidth, obstacle.Y - halfHeight,
                                    obstacle.Width + size.Width, obstacle.Height + size.Height);
          forbiddenAreas.Add(ToGrid(area, gridSize, true));
        }
      }
    }

    /// <summary>
    /// Converts the rectangle to grid units, enlarging or shrinking it to whole cells.
    /// </summary>
    internal static YRectangle ToGrid(YRectangle rect, double gridSize, bool enlarge)
    {
      if (rect == null)
      {
        return null;
      }
      if (enlarge)
      {
        // Forbidden areas round outward: the origin is floored and the size is ceiled plus one
        // cell. Example: (-5,-5,30,30) with grid 10 gives (-1,-1,4,4).
        return new YRectangle((int) System.Math.Floor(rect.X / gridSize),
                              (int) System.Math.Floor(rect.Y / gridSize),
                              (int) System.Math.Ceiling(rect.Width / gridSize) + 1,
                              (int) System.Math.Ceiling(rect.Height / gridSize) + 1);
      }
      // Feasible areas round inward but keep at least one cell per side, so a collapsed direction
      // still has width or height 1.
      return new YRectangle((int) System.Math.Ceiling(rect.X / gridSize),
                            (int) System.Math.Ceiling(rect.Y / gridSize),
                            System.Math.Max(1, (int) System.Math.Floor(rect.Width / gridSize) - 1),
                            System.Math.Max(1, (int) System.Math.Floor(rect.Height / gridSize) - 1));
    }

    /// <summary>
    /// Returns <see langword="true"/> if bounds are set but the item fits into them in neither direction.
    /// </summary>
    internal bool IsLayoutNotFeasible()
    {
      return Bounds != null && feasibleArea == null;
    }

    /// <summary>
    /// Returns the squared diagonal of the feasible area, or <see cref="int.MaxValue"/> if there is none.
    /// </summary>
    internal int LayoutFeasibilityMetric()
    {
      if (feasibleArea != null)
      {
        // The squared diagonal in grid units, rounded up to an int, so smaller values mean less
        // room to move.
        return (int) System.Math.Ceiling(System.Math.Abs(feasibleArea.Width * feasibleArea.Width
                                                         + feasibleArea.Height * feasibleArea.Height));
      }
      return int.MaxValue;
    }

    /// <summary>
    /// Forbidden areas are checked first. The feasible area only restricts locations when
    /// RestrictToFeasibleArea is set and the area exists; otherwise any location outside forbidden
    /// areas passes.
    /// </summary>
    internal bool IsAcceptableLocation(YPoint location)
    {
      if (forbiddenAreas != null)
      {
        for (var cursor = forbiddenAreas.Cursor(); cursor.Ok; cursor.Next())
        {
          var area = (YRectangle) cursor.Current;
          if (Contains(area, location))
          {
            return false;
          }
        }
      }
      if (RestrictToFeasibleArea && feasibleArea != null)
      {
        return Contains(feasibleArea, location);
      }
      return true;
    }

    private static bool Contains(YRectangle rect, YPoint point)
    {
      // Edges are inclusive, so a point on a border counts as inside.
      if (point.X >= rect.X && point.X - rect.X <= rect.Width)
      {
        if (point.Y >= rect.Y)
        {
          return point.Y - rect.Y <= rect.Height;
        }
      }
      return false;
    }
  }
}
