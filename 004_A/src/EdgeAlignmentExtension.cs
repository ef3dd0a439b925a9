/*
 * Straightens and aligns the routes of edges that share an edge block, handling each block once,
 * when the router starts on one of its edges. InitializeCurrentEdge collects the block's unflagged
 * orthogonal edges and, if the block has a pending node, rebuilds each path from that node's
 * center. It then wraps every edge's segments in an EdgeSegmentInfo. AlignGroups groups these
 * infos by matching segments at index 0, 1, 2 and so on, and gives each group one shared interval
 * for its non-axis-parallel segment at that index. CreateEdgeInfo turns each info back into an
 * axis-parallel path for the path search result.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class EdgeAlignmentExtension : PathSearchExtension
{

  /// <summary>
  /// Blocks already handled between Initialize and CleanUp; work on a block happens only when
  /// TryAdd accepts it, so later edges of the same block leave the results alone.
  /// </summary>
  private HashSet processedBlocks;
  /// <inheritdoc/>
  protected internal override void Initialize(PathSearchConfiguration configuration) {
    base.Initialize(configuration);
    // Created here and dropped in CleanUp, so InitializeCurrentEdge depends on Initialize having
    // run first.
    processedBlocks = new HashSet();
  }

  /// <inheritdoc/>
  protected internal override void CleanUp() {
    base.CleanUp();
    processedBlocks = null;
  }

  /// <inheritdoc/>
  protected internal override void InitializeCurrentEdge(PathSearchContext context) {
    PathSearchConfiguration configuration = context.Configuration;

      PolylineRoutingContext layoutDataProvider = configuration.GetLayoutDataProvider();
      // Without blocks there is nothing to align, and the edge's routing state stays untouched.
      if (!layoutDataProvider.HasBlocks()) {
        return;
      }
      NodeRoutingState edgeBundleDescriptor = layoutDataProvider.GetEdgeBlock(context.CurrentEdge);
      // Edges outside any block and secondary blocks are skipped.
      if (edgeBundleDescriptor != null && !edgeBundleDescriptor.IsSecondary()) {
        if (processedBlocks.TryAdd(edgeBundleDescriptor)) {
          EdgeList edges = new EdgeList();
          LayoutGraph graph = configuration.Graph;
          IEdgeCursor edges2 = edgeBundleDescriptor.Edges().Edges();
          while (edges2.Ok) {
            Edge edge = edges2.Edge;
            // An edge qualifies only if it is not flagged, its block is this very block, and its
            // current distinct path points form an orthogonal polyline.
            if (!layoutDataProvider.IsEdgeFlagged(edge) && layoutDataProvider.GetEdgeBlock(edge) == edgeBundleDescriptor && EdgeRouter.IsOrthogonalPolyline(EdgeRouter.GetDistinctPathPoints(edge, graph), true)) {
              edges.Add(edge);
              if (edgeBundleDescriptor.HasPendingNode()) {
                // fromSource is true when the edge starts at the block's owner node; the path is
                // cut to begin at the pending node's center, and segments taken from the target
                // end are reversed so they run away from that center.
                LineSegment[] path = GetSegmentsFrom(edge, graph, edge.Source == edgeBundleDescriptor.OwnerNode(), graph.GetCenter(edgeBundleDescriptor.PendingNode()));
                // EdgeSegmentInfo reads the orientation of the segment before each
                // non-axis-parallel segment, so segment 0 is forced to be horizontal or vertical
                // first.
                if (!EdgeRouter.IsHorizontalSegment(path[0]) && !EdgeRouter.IsVerticalSegment(path[0])) {
                  MakeFirstSegmentOrthogonal(path);
                }
                EdgeInfo edgeInfo = new EdgeSegmentInfo(edge, path).CreateEdgeInfo(configuration);
                // The rebuilt path is stored on the block, not in the path search result.
                edgeBundleDescriptor.SetPath(edge, edgeInfo.path);
              }
            }
            edges2.Next();
          }
          // Alignment needs at least two edges; a single qualifying edge gets no edge info here.
          if (edges.Count > 1) {
            ObjectArrayList segmentInfos = new ObjectArrayList(edges.Count);
            IEdgeCursor edgeCursor4 = edges.Edges();
            while (edgeCursor4.Ok) {
              Edge edge2 = edgeCursor4.Edge;
              // These infos use each edge's current segments from the graph, not the paths rebuilt
              // from the pending node above.
              segmentInfos.Add(new EdgeSegmentInfo(edge2, EdgeRouter.GetLineSegments(edge2, graph)));
              edgeCursor4.Next();
            }
            AlignGroups(segmentInfos, 0);
            PathSearchResult pathSearchResult = base.Context.PathSearchResult;
            // Every collected edge gets an edge info, including those whose segments joined no
            // group.
            for (int i = 0; i < segmentInfos.Count; i++) {
              EdgeSegmentInfo @class = (EdgeSegmentInfo) segmentInfos[i];
              EdgeInfo edgeInfo2 = @class.CreateEdgeInfo(configuration);
              pathSearchResult.SetEdgeInfo(@class.Edge, edgeInfo2);
            }
          }
        }
        return;
      }
  }

  /// <summary>
  /// Edges that agree at segmentIndex share one interval there and are then split again by the next
  /// segment, so only edges with a common run of matching segments from index 0 on are aligned
  /// further down. Recursion stops once no group of two or more remains, since GroupBySegment drops
  /// infos that have too few segments.
  /// </summary>
  private void AlignGroups(ObjectArrayList segmentInfos, int segmentIndex) {
    IToggleable enumerator = GroupBySegment(segmentInfos, segmentIndex).GetIterator();
    while (enumerator.IsEnabled()) {
      ObjectArrayList group = (ObjectArrayList) enumerator.GetValue();
      UnifyIntervals(group, segmentIndex);
      AlignGroups(group, segmentIndex + 1);
    }
  }

  /// <summary>
  /// Returns groups of at least two infos with the same orientation and, within 1e-6, the same
  /// coordinate at segmentIndex. Example: orientation and coordinate pairs (0,10), (0,10), (0,20),
  /// (1,10) sort in that order and give one group made of the first two; the lone (0,20) and (1,10)
  /// are dropped. Each info is compared with its neighbor, not with the first member of its group.
  /// </summary>
  private ObjectArrayList GroupBySegment(ObjectArrayList segmentInfos, int segmentIndex) {
    ObjectArrayList infos = new ObjectArrayList(segmentInfos.Count);
    int num = 0;
    while (num < segmentInfos.Count) {
      EdgeSegmentInfo @class = (EdgeSegmentInfo) segmentInfos[num];
      if (@class.Segments.Length > segmentIndex) {
        infos.Add(@class);
      }
      num++;
    }
    ListUtilities.SortWithComparer(infos, new SegmentComparer(segmentIndex));
    ObjectArrayList groups = new ObjectArrayList();
    EdgeSegmentInfo previous = null;
    ObjectArrayList group = new ObjectArrayList();
    IToggleable enumerator = infos.GetIterator();
    while (enumerator.IsEnabled()) {
      EdgeSegmentInfo info = (EdgeSegmentInfo) enumerator.GetValue();
      if (previous != null) {
        // A change of orientation or a coordinate gap of 1e-6 or more closes the current run.
        bool flag = info.Orientations[segmentIndex] != previous.Orientations[segmentIndex] || System.Math.Abs(info.Coordinates[segmentIndex] - previous.Coordinates[segmentIndex]) >= 1E-06;
        if (flag) {
          if (group.Count >= 2) {
            groups.Add(group);
            group = new ObjectArrayList();
          } else {
            // A run of one is discarded, and the same list is reused for the next run.
            group.Clear();
          }
        }
      }
      group.Add(info);
      previous = info;
    }
    if (group.Count >= 2) {
      groups.Add(group);
    }
    return groups;
  }

  /// <summary>
  /// Applies only when the segment at segmentIndex is non-axis-parallel, judged by the first info,
  /// since grouping gave all members the same orientation. The common interval shrinks to the
  /// narrowest overlap: [0,10] then [2,8] gives [2,8], then [5,12] gives [5,8]. Every info then
  /// holds that one Interval object.
  /// </summary>
  private void UnifyIntervals(ObjectArrayList segmentInfos, int segmentIndex) {
    if (!((EdgeSegmentInfo)segmentInfos[0]).IsFreeAt(segmentIndex)) {
      return;
    }
    Interval common = null;
    for (int i = 0; i < segmentInfos.Count; i++) {
      Interval interval = ((EdgeSegmentInfo)segmentInfos[i]).Intervals[segmentIndex];
      if (common != null && !interval.CoveredBy(common, 1E-06)) {
        if (!common.CoveredBy(interval, 1E-06)) {
          common = Interval.CalculateIntersection(common, interval);
        }
      } else {
        common = interval;
      }
    }
    for (int j = 0; j < segmentInfos.Count; j++) {
      ((EdgeSegmentInfo)segmentInfos[j]).Intervals[segmentIndex] = common;
    }
  }

  /// <summary>
  /// Describes each segment of one edge path by an orientation code, the fixed coordinate of
  /// axis-parallel segments, and an interval for a non-axis-parallel segment lying between two
  /// axis-parallel ones.
  /// </summary>
  internal class EdgeSegmentInfo {

    /// <summary>
    /// Codes 0 and 1 mark horizontal and vertical segments, 2 and 3 non-axis-parallel ones; the
    /// rest of the class uses the bare numbers.
    /// </summary>
    internal const sbyte OrientationX = 0;
    internal const sbyte OrientationY = 1;
    internal const sbyte OrientationFreeX = 2;
    internal const sbyte OrientationFreeY = 3;
    internal readonly zaldaNia.Algorithms.Edge Edge;
    internal readonly LineSegment[] Segments;
    internal readonly sbyte[] Orientations;
    internal readonly Interval[] Intervals;
    internal readonly double[] Coordinates;
    /// <summary>
    /// A non-axis-parallel segment reads the orientation of the segment before it, so segment 0
    /// must be horizontal or vertical.
    /// </summary>
    internal EdgeSegmentInfo(zaldaNia.Algorithms.Edge edge, LineSegment[] segments) {
      Edge = edge;
      Segments = segments;
      Orientations = new sbyte[segments.Length];
      Intervals = new Interval[segments.Length];
      Coordinates = new double[segments.Length];
      for (int i = 0; i < segments.Length; i++) {
        LineSegment lineSegment = segments[i];
        bool flag = EdgeRouter.IsHorizontalSegment(lineSegment);
        if (flag || EdgeRouter.IsVerticalSegment(lineSegment)) {
          Orientations[i] = (flag ? (sbyte)0 : ((sbyte)1));
          // A horizontal segment is identified by its Y, a vertical one by its X.
          Coordinates[i] = (flag ? lineSegment.FirstEndPoint.Y : lineSegment.FirstEndPoint.X);
          InitializeInterval(i);
        } else {
          if (EdgeRouter.IsOppositeDirection(lineSegment.Slope)) {
            Orientations[i] = 2;
          } else {
            Orientations[i] = 3;
          }
          // After a horizontal segment the X of this segment's start is kept, otherwise its Y.
          Coordinates[i] = (Orientations[i - 1] == 0 ? lineSegment.FirstEndPoint.X : lineSegment.FirstEndPoint.Y);
        }
      }
    }

    /// <summary>
    /// Runs for each axis-parallel segment and sets the interval of a non-axis-parallel segment
    /// just before it, when that one follows another axis-parallel segment. Between two
    /// horizontals, such as (0,0)-(4,0), (4,0)-(6,3), (6,3)-(10,3), the diagonal gets its X range
    /// [4,6]. Between segments of different orientation it gets a one-point interval at the new
    /// segment's coordinate, e.g. [6,6] for vertical (0,0)-(0,4), diagonal to (3,6), horizontal at
    /// y=6.
    /// </summary>
    private void InitializeInterval(int index) {
      if (index > 1 && IsFreeAt(index - 1) && !IsFreeAt(index - 2)) {
        if (Orientations[index] == Orientations[index - 2]) {
          LineSegment lineSegment = Segments[index - 1];
          if (Orientations[index] == 0) {
            Intervals[index - 1] = new Interval(lineSegment.FirstEndPoint.X, lineSegment.SecondEndPoint.X);
          } else {
            Intervals[index - 1] = new Interval(lineSegment.FirstEndPoint.Y, lineSegment.SecondEndPoint.Y);
          }
        } else {
          double v = Orientations[index] == 0 ? Segments[index].FirstEndPoint.Y : Segments[index].FirstEndPoint.X;
          Intervals[index - 1] = new Interval(v, v);
        }
      }
    }

    public virtual bool IsFreeAt(int index) {
      return Orientations[index] == 2 || Orientations[index] == 3;
    }

    /// <summary>
    /// Rebuilds an axis-parallel path by carrying the preceding direction of each diagonal to its
    /// interval center and turning there; each list entry is an absolute coordinate offset.
    /// Horizontals at y=0 and y=3 with a diagonal over [4,6] give (0,0)-(5,0)-(5,3)-(10,3) with
    /// entries 1 and 1. Vertical, diagonal, then horizontal at y=6 give (0,0)-(0,6)-(8,6) with the
    /// single entry 2.
    /// </summary>
    internal EdgeInfo CreateEdgeInfo(PathSearchConfiguration configuration) {
      IList<object> list = new ObjectArrayList(Segments.Length);
      IList<object> list2 = new ObjectArrayList(Segments.Length);
      YPoint firstEndPoint = Segments[0].FirstEndPoint;
      for (int i = 1; i < Segments.Length; i++) {
        YPoint firstEndPoint2 = Segments[i].FirstEndPoint;
        sbyte b = Orientations[i];
        switch (b) {
          case 0:
          {
            // After a diagonal that follows a vertical, the free step already reached this
            // segment's Y, so no extra corner is emitted.
            if (IsFreeAt(i - 1) && Orientations[i - 2] == 1) {
              continue;
            }
            // Moves vertically from the current point to the Y of segment i, closing the previous
            // vertical run there.
            YPoint cornerPoint = new YPoint(firstEndPoint.X, firstEndPoint2.Y);
            list2.Add(new LineSegment(firstEndPoint, cornerPoint));
            list.Add(System.Math.Abs(firstEndPoint.X - firstEndPoint2.X));
            firstEndPoint = cornerPoint;
            continue;
          }
          case 1:
          {
            // After a diagonal that follows a horizontal, the free step already reached this
            // segment's X, so no extra corner is emitted.
            if (IsFreeAt(i - 1) && Orientations[i - 2] == 0) {
              continue;
            }
            YPoint cornerPoint = new YPoint(firstEndPoint2.X, firstEndPoint.Y);
            list2.Add(new LineSegment(firstEndPoint, cornerPoint));
            list.Add(System.Math.Abs(firstEndPoint.Y - firstEndPoint2.Y));
            firstEndPoint = cornerPoint;
            continue;
          }
        }
        // Non-axis-parallel segment: extends the preceding direction up to the interval center.
        double center = Intervals[i].Center;
        bool flag = Orientations[i - 1] == 0;
        YPoint secondPoint = flag ? new YPoint(center, firstEndPoint.Y) : new YPoint(firstEndPoint.X, center);
        list2.Add(new LineSegment(firstEndPoint, secondPoint));
        double value = flag ? center - firstEndPoint2.X : center - firstEndPoint2.Y;
        list.Add(System.Math.Abs(value));
        firstEndPoint = secondPoint;
      }
      // The path always ends at the original end point of the last segment.
      list2.Add(new LineSegment(firstEndPoint, Segments[Segments.Length - 1].SecondEndPoint));
      LineSegment[] path = (LineSegment[]) CollectionExtensions.CopyToArray(list2, new LineSegment[list2.Count]);
      return new EdgeInfo(Edge, path, list, configuration);
    }
  }
  /// <summary>
  /// Orders by orientation code first and then by exact coordinate at segmentIndex; the 1e-6
  /// tolerance is applied only afterwards in GroupBySegment.
  /// </summary>
  private sealed class SegmentComparer : IComparer<object> {

    private readonly int segmentIndex;
    public SegmentComparer(int segmentIndex) {
      this.segmentIndex = segmentIndex;
    }

    public int Compare(object edge1, object edge2) {
      EdgeSegmentInfo edgeClass = (EdgeSegmentInfo) edge1;
      EdgeSegmentInfo edgeClass2 = (EdgeSegmentInfo) edge2;
      int num = edgeClass.Orientations[segmentIndex] - edgeClass2.Orientations[segmentIndex];
      if (num != 0) {
        return num;
      }
      double num2 = edgeClass.Coordinates[segmentIndex] - edgeClass2.Coordinates[segmentIndex];
      if (num2 != 0) {
        if (num2 < 0) {
          return -1;
        } else {
          return 1;
        }
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Walks the segments from the source end when fromSource is set, otherwise from the target end.
  /// It drops everything before the first segment passing through startPoint and replaces that
  /// segment with an axis-parallel piece ending at its far end point. Later segments follow,
  /// flipped when walking from the target. If no segment contains startPoint, the result is only
  /// the last segment when fromSource, otherwise the first.
  /// </summary>
  private static LineSegment[] GetSegmentsFrom(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.LayoutGraph graph, bool fromSource, YPoint startPoint) {
    LineSegment[] lineSegments = EdgeRouter.GetLineSegments(edge, graph);
    IList<object> list = new ObjectArrayList();
    bool flag = false;
    for (int i = 0; i < lineSegments.Length; i++) {
      LineSegment lineSegment = (!fromSource) ? lineSegments[lineSegments.Length - 1 - i] : lineSegments[i];
      if (flag) {
        if (fromSource) {
          list.Add(lineSegment);
        } else {
          list.Add(new LineSegment(lineSegment.SecondEndPoint, lineSegment.FirstEndPoint));
        }
      } else if (lineSegment.Intersects(startPoint)) {
        flag = true;
        LineSegment lineSegment2 = !fromSource ? CreateOrthogonalSegment(startPoint, lineSegment.FirstEndPoint) : CreateOrthogonalSegment(startPoint, lineSegment.SecondEndPoint);
        // A zero-length piece, when startPoint already sits at the far end, is left out.
        if (lineSegment2.Length() > 0.0) {
          list.Add(lineSegment2);
        }
      }
    }
    if (CollectionExtensions.IsEmptyCollection(list)) {
      list.Add(fromSource ? lineSegments[lineSegments.Length - 1] : lineSegments[0]);
    }
    return (LineSegment[]) CollectionExtensions.CopyToArray(list, new LineSegment[list.Count]);
  }

  /// <summary>
  /// Returns the axis-parallel segment from a corner to end, where the corner shares one coordinate
  /// with start; the leg from start to the corner is not included. For start (0,0) and end (10,2)
  /// the Y gap is smaller, giving horizontal (0,2)-(10,2); equal gaps give a vertical segment.
  /// </summary>
  private static LineSegment CreateOrthogonalSegment(YPoint start, YPoint end) {
    YPoint secondPoint;
    if (System.Math.Abs(start.Y - end.Y) < System.Math.Abs(start.X - end.X)) {
        secondPoint = new YPoint(start.X, end.Y);
    } else {
        secondPoint = new YPoint(end.X, start.Y);
    }
    return new LineSegment(secondPoint, end);
  }

  /// <summary>
  /// Replaces the first segment in place with an axis-parallel one and moves the start of the
  /// second segment to the new corner so the two still meet. A lone segment becomes horizontal at
  /// the start's Y. If the second segment is vertical, the first turns horizontal toward its X;
  /// otherwise the first turns vertical toward the second's Y.
  /// </summary>
  private static void MakeFirstSegmentOrthogonal(LineSegment[] segments) {
    LineSegment lineSegment = segments[0];
    YPoint firstEndPoint = lineSegment.FirstEndPoint;
    YPoint secondEndPoint = lineSegment.SecondEndPoint;
    if (segments.Length == 1) {
      segments[0] = new LineSegment(firstEndPoint, new YPoint(secondEndPoint.X, firstEndPoint.Y));
      return;
    }
    LineSegment lineSegment2 = segments[1];
    double v;
    double v2;
    if (EdgeRouter.IsVerticalSegment(lineSegment2)) {
      v = lineSegment2.FirstEndPoint.X;
      v2 = lineSegment.FirstEndPoint.Y;
    } else {
      v = lineSegment.FirstEndPoint.X;
      v2 = lineSegment2.FirstEndPoint.Y;
    }
    YPoint corner = new YPoint(v, v2);
    segments[0] = new LineSegment(firstEndPoint, corner);
    segments[1] = new LineSegment(corner, lineSegment2.SecondEndPoint);
  }
}
