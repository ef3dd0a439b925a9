/*
 * Routes self-loop edges as small nested loops around one corner of their node. It can first run a
 * wrapped core layout with the self-loops hidden. ApplyLayout records node centers when any loop
 * route must be kept, hides every self-loop, runs the core layout, restores the loops and then
 * calls LayoutSelfLoops. LayoutSelfLoops first shifts each kept loop by the distance its node
 * moved. It then gathers, for each node, the loops ShouldLayout accepts, picks a corner with
 * chooseGoodEdgePosi and builds one path per loop, either as five straight points or with arcs
 * from createRoundedCorner and createCorner. The selfLoops stack is emptied by UnhideAllSelfLoops
 * and originalNodeCenters is reset at the end of ApplyLayout.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout {
/// <summary>
/// Can run on its own or wrap a core layout through the inherited CoreLayout property.
/// </summary>
public class SelfLoopRouter : LayoutStageBase {
    /// <summary>
    /// Target length of one arc segment when createCorner picks its own resolution; e.g. arm 20
    /// gives ceil(π·20·0.5/5) = 7 points.
    /// </summary>
    private const Double CORNER_SEGMENT_LENGTH = 5.0d;
    /// <summary>
    /// Added to each side of the node halo to get the minimum clearance between a loop and its node
    /// in both styles.
    /// </summary>
    private const Double MINIMUM_NODE_PADDING = 15.0d;
    /// <summary>
    /// Lower bound, before the fixed inner size is added, for the Nice paddings; it wins over the
    /// halo when the first port is close to the corner, e.g. a start gap of 12.5 gives 18 - 12.5 =
    /// 5.5.
    /// </summary>
    private const Double MINIMUM_CORNER_DISTANCE = 18.0d;
    /// <summary>
    /// Quadrant codes: they index the counters array in chooseGoodEdgePosi and select the arc angle
    /// range in createCorner, with y growing downward so that upper means smaller y.
    /// </summary>
    private const int UPPER_RIGHT = 0;
    private const int UPPER_LEFT = 1;
    private const int LOWER_LEFT = 2;
    private const int LOWER_RIGHT = 3;
    /// <summary>
    /// The only codes the LayoutStyle setter accepts; any other code throws.
    /// </summary>
    private const sbyte LayoutStyle_Fast = 0;
    private const sbyte LayoutStyle_Nice = 1;
    /// <summary>
    /// Edge data key whose provider returns a bool per edge; true keeps that self-loop's current
    /// route, which is then only translated with its node. Registering a provider at all also makes
    /// ApplyLayout record node centers.
    /// </summary>
    public static readonly EdgeDpKey<System.Boolean> KeepSelfLoopLayoutDpKey = new EdgeDpKey<bool>(typeof(SelfLoopRouter), "KeepSelfLoopLayoutDpKey");
    /// <summary>
    /// Stack of hidden self-loops, filled by HideAllSelfLoops and drained by UnhideAllSelfLoops.
    /// </summary>
    private EdgeList selfLoops;
    private sbyte layoutStyle;
    /// <summary>
    /// Maps each node to its center before the core layout ran; it is non-null only during
    /// ApplyLayout when some route is to be kept, and while it is set ShouldLayout consults the
    /// data provider.
    /// </summary>
    private IDictionary<object, object> originalNodeCenters;
    private bool keepAllSelfLoopRoutes;
    private bool smartSelfLoopPlacement = true;
    private double lineDistance = 5d;
    /// <summary>
    /// Points per rounded corner in the Nice style; see createRoundedCorner for the value 1.
    /// </summary>
    private int cornerApproximationPointsCount = 2;

    private void InitInstanceFields()
    {
        selfLoops = new EdgeList();
    }
    /// <summary>
    /// The base receives null and the core layout is assigned afterwards through CoreLayout; with a
    /// null core, ApplyLayout only routes loops.
    /// </summary>
    public SelfLoopRouter(ILayoutAlgorithm coreLayouter = null) : base(null)
    {
        InitInstanceFields();
        CoreLayout = coreLayouter;
    }

    public virtual System.Int32 CornerApproximationPointsCount
    {
        set
        {
            // Values below 1 are rejected. The value 1 yields sharp corners, because
            // createRoundedCorner returns the bare corner for any resolution under 2.
            if (value < 1)
                throw new System.ArgumentException();

            cornerApproximationPointsCount = value;
        }

        get
        {
            return cornerApproximationPointsCount;
        }
    }

    public virtual System.Double LineDistance
    {
        set
        {
            // Zero is allowed. The value caps the spacing between nested loops and sets the
            // outward step between them in the Nice style.
            if (value < 0.0d)
                throw new System.ArgumentException("Negative line distance: " + value);

            lineDistance = value;
        }

        get
        {
            return lineDistance;
        }
    }

    /// <summary>
    /// When false, or when the chosen corner is upper left, every loop goes around the upper-left
    /// corner.
    /// </summary>
    public virtual System.Boolean SmartSelfLoopPlacement
    {
        set
        {
            smartSelfLoopPlacement = value;
        }

        get
        {
            return smartSelfLoopPlacement;
        }
    }

    public virtual SelfLoopStyle LayoutStyle
    {
        set
        {
            // The enum is stored as its numeric code; only the Fast and Nice codes pass the check.
            sbyte code = (sbyte) value;
            if (code != SelfLoopRouter.LayoutStyle_Fast && code != LayoutStyle_Nice)
                throw new System.ArgumentException("Unknown layout style: " + code);

            layoutStyle = (sbyte) value;
        }

        get
        {
            return (SelfLoopStyle)layoutStyle;
        }
    }

    public override void ApplyLayout(LayoutGraph graph)
    {
      // Centers are recorded before the core layout runs so that LayoutSelfLoops can later move
      // kept loops by exactly their node's displacement.
      if (graph.GetDataProvider(KeepSelfLoopLayoutDpKey) != null || keepAllSelfLoopRoutes)
      {
        originalNodeCenters = new ReferenceDictionary();
        for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
        {
          originalNodeCenters[nc.Node] = graph.GetCenter(nc.Node);
        }
      }
      if (CoreLayout != null)
      {
        // Loops are hidden so the core layout never sees them, and restored before routing because
        // LayoutSelfLoops needs them back in the graph.
        HideAllSelfLoops(graph);
        ApplyLayoutCore(graph);
        UnhideAllSelfLoops(graph);
        LayoutSelfLoops(graph);
      }
      else 
        LayoutSelfLoops(graph);
      
      // Cleared so that ShouldLayout and later runs do not see the centers of this run.
      originalNodeCenters = null;
    }

    /// <summary>
    /// Seeds min and max with the first point, scans all points and returns their axis-aligned
    /// bounding rectangle; a single point gives a rectangle of zero width and height.
    /// </summary>
    private YRectangle calculateBoundingBox(YList pointList)
    {
        YPoint point = (YPoint) pointList.First;
        System.Double xMin = point.X;
        System.Double xMax = point.X;
        System.Double yMin = point.Y;
        System.Double yMax = point.Y;

        for (ICursor pc = pointList.Cursor(); pc.Ok; pc.Next())
        {
            point = (YPoint )pc.Current;
            xMin = Math.Min(xMin, point.X);
            xMax = Math.Max(xMax, point.X);
            yMin = Math.Min(yMin, point.Y);
            yMax = Math.Max(yMax, point.Y);
        }
        return new YRectangle(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// Samples a quarter circle of radius arm around the center point corner with resolution
    /// points, both ends included. Each quadrant covers the angles offset·step to
    /// (offset+resolution-1)·step, where step is π/(2(resolution-1)). For example, resolution 3
    /// gives step π/4, and UPPER_RIGHT with offset 6 covers 270° to 360°, the arc above and to the
    /// right of the center. With reverse the angles are walked upward, otherwise downward.
    /// </summary>
    private YList createCorner(int cornerType, YPoint corner, double arm, bool reverse, int resolution)
    {
        YList cornerPoints = new YList();
        int angleOffset;
        if (cornerType == SelfLoopRouter.UPPER_RIGHT)
        {
            angleOffset = 3*(resolution - 1);
        }
        else if (cornerType == SelfLoopRouter.UPPER_LEFT)
        {
            angleOffset = 2*(resolution - 1);
        }
        else if (cornerType == SelfLoopRouter.LOWER_LEFT)
        {
            angleOffset = resolution - 1;
        }
        else
        {
            angleOffset = 0;
        }

        // Resolution must be at least 2 here, since 1 would divide by zero; the automatic overload
        // uses at least 3 and createRoundedCorner handles values under 2 itself.
        double resolutionStep = Math.PI/(2*(resolution - 1));
        if (reverse)
        {
            for (int pointNr = angleOffset; pointNr < angleOffset + resolution; pointNr++)
            {
                double posX = Math.Cos(pointNr*resolutionStep)*arm + corner.X;
                double posY = Math.Sin(pointNr*resolutionStep)*arm + corner.Y;
                cornerPoints.Add(new YPoint(posX, posY));
            }
        }
        else
        {
            for (int pointNr = angleOffset + resolution - 1; pointNr >= angleOffset; pointNr--)
            {
                double posX = Math.Cos(pointNr*resolutionStep)*arm + corner.X;
                double posY = Math.Sin(pointNr*resolutionStep)*arm + corner.Y;
                cornerPoints.Add(new YPoint(posX, posY));
            }
        }
        return cornerPoints;
    }

    /// <summary>
    /// Picks the resolution from the arc length so that segments are about CORNER_SEGMENT_LENGTH
    /// long, with a minimum of 3; e.g. arm 6 gives ceil(1.88) = 2, which is raised to 3.
    /// </summary>
    private YList createCorner(int cornerType, YPoint corner, double arm, bool reverse)
    {
        int resolution = Math.Max(3, MathHelper.TruncateToInt(Math.Ceiling(Math.PI*arm*0.5/CORNER_SEGMENT_LENGTH)));
        return createCorner(cornerType, corner, arm, reverse, resolution);
    }

    /// <summary>
    /// Appends, in array order, the arcs for the listed corners of rectangle nbb. Each arc is
    /// centered arm in from its rectangle corner, so it touches both adjacent sides.
    /// </summary>
    private YList createPath(int[] layoutStyle, YRectangle nbb, double arm, bool reverse)
    {
        YList path = new YList();

        for (int i = 0; i < layoutStyle.Length; i++)
        {
            if (layoutStyle[i] == SelfLoopRouter.UPPER_RIGHT)
            {
                YPoint corner = new YPoint(nbb.X + nbb.Width - arm, nbb.Y + arm);
                YList cornerPoints = createCorner(SelfLoopRouter.UPPER_RIGHT, corner, arm, reverse);
                path.Splice(cornerPoints);
            }
            else if (layoutStyle[i] == SelfLoopRouter.UPPER_LEFT)
            {
                YPoint corner = new YPoint(nbb.X + arm, nbb.Y + arm);
                YList cornerPoints = createCorner(SelfLoopRouter.UPPER_LEFT, corner, arm, reverse);
                path.Splice(cornerPoints);
            }
            else if (layoutStyle[i] == SelfLoopRouter.LOWER_LEFT)
            {
                YPoint corner = new YPoint(nbb.X + arm, nbb.Y + nbb.Height - arm);
                YList cornerPoints = createCorner(SelfLoopRouter.LOWER_LEFT, corner, arm, reverse);
                path.Splice(cornerPoints);
            }
            else if (layoutStyle[i] == SelfLoopRouter.LOWER_RIGHT)
            {
                YPoint corner = new YPoint(nbb.X + nbb.Width - arm, nbb.Y + nbb.Height - arm);
                YList cornerPoints = createCorner(SelfLoopRouter.LOWER_RIGHT, corner, arm, reverse);
                path.Splice(cornerPoints);
            }
        }
        return path;
    }

    /// <summary>
    /// Layouts all self loops of the graph.
    /// </summary>
    /// <param name="graph">The graph to layout.</param>
    protected virtual void LayoutSelfLoops(LayoutGraph graph)
    {
      // Kept loops are not rerouted, so their bends are shifted by the node's move; e.g. a node
      // moved from (100,50) to (130,40) adds (30,-10) to each bend.
      if (originalNodeCenters != null || keepAllSelfLoopRoutes)
      {
        for (INodeCursor nc1 = graph.GetNodeCursor(); nc1.Ok; nc1.Next())
        {
          Node node = nc1.Node;
          YPoint newCenter = graph.GetCenter(node);
          YPoint oldCenter = (YPoint) originalNodeCenters[node];
          if (!newCenter.Equals(oldCenter) && oldCenter != null)
          {
            double deltaX1 = newCenter.X - oldCenter.X;
            double deltaY1 = newCenter.Y - oldCenter.Y;
            // In-edges alone are enough, since every self-loop is an in-edge of its node; each
            // loop is therefore moved once.
            for (IEdgeCursor ec = node.GetInEdgeCursor(null); ec.Ok; ec.Next())
            {
              if (ec.Edge.SelfLoop && !ShouldLayout(graph, ec.Edge))
              {
                YList path = graph.GetPointList(ec.Edge);
                // A loop without bend points is left unchanged.
                if (path.Count > 0)
                {
                  for (ListCell cell = path.FirstCell; cell != null; cell = cell.Succ())
                  {
                    YPoint bend = (YPoint) cell.Info;
                    bend = (bend.MoveBy(deltaX1, deltaY1));
                    cell.Info = bend;
                  }
                  graph.SetPoints(ec.Edge, path);
                }
              }
            }
          }
        }
      }
      // Second phase: for each node, routes the loops that ShouldLayout accepts, nesting them by
      // their index i.
      for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
        Node node = nc.Node;
        EdgeList edges = new EdgeList();
        for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next()) {
          Edge e = ec.Edge;
          if (e.SelfLoop && ShouldLayout(graph, e)) {
            edges.Add(e);
          }
        }

        if (!edges.IsEmpty()) {
          int numberOfEdgesAtNode = edges.Count;
          Edge[] edgeArray = edges.ToEdgeArray();

          INodeLayout layout = graph.GetLayout(node);
          double layoutUpperLeftX = layout.X;
          double layoutUpperLeftY = layout.Y;
          double layoutLowerRightX = layout.X + layout.Width;
          double layoutLowerRightY = layout.Y + layout.Height;
          double l2 = layout.Width * 0.5;
          double l1 = layout.Height * 0.5;
          // The gap between successive ports on a side is capped by lineDistance and by an even
          // split of half that side. Example: a 60×40 node with 2 loops and lineDistance 5 gives
          // l2 30 and l1 20, both gaps 5, horizStartGapX (30-5)/2 = 12.5 and vertStartGapX
          // (20-5)/2 = 7.5. Loop 0 therefore leaves the top 12.5 in from the corner and enters the
          // side 7.5 in.
          double vertGapSX = Math.Min(l1 / (numberOfEdgesAtNode + 1), lineDistance);
          double horizGapSX = Math.Min(l2 / (numberOfEdgesAtNode + 1), lineDistance);
          // Fast uses one common gap, the smaller of the two, so each loop's offset along the
          // sides and outward is the same value i·horizGapX.
          double horizGapX = Math.Min(horizGapSX, vertGapSX);
          double horizStartGapX = (l2 - (numberOfEdgesAtNode - 1)*horizGapX)/2.0;
          double vertStartGapX = (l1 - (numberOfEdgesAtNode - 1)*horizGapX)/2.0;
          // Nice instead centers the ports with the separate gap of each side.
          if (this.layoutStyle == LayoutStyle_Nice) {
            horizStartGapX = (l2 - (numberOfEdgesAtNode - 1)*horizGapSX)/2.0;
            vertStartGapX = (l1 - (numberOfEdgesAtNode - 1)*vertGapSX)/2.0;
          }

          // Fixed extra clearance used in the Nice paddings and as the base arc radius.
          double nodeInnerSize = 6.0;
          NodeHalo nh = NodeHalo.GetHalo(graph, node);
          double leftHaloTrue = MINIMUM_NODE_PADDING + nh.left;
          double topHaloTrue = MINIMUM_NODE_PADDING + nh.Top;
          double rightHaloTrue = MINIMUM_NODE_PADDING + nh.right;
          double bottomHaloTrue = MINIMUM_NODE_PADDING + nh.bottom;
          // These paddings are used only by Nice; Fast places its outer points at the halo
          // distances directly.
          double leftPadding = nodeInnerSize + Math.Max(leftHaloTrue, MINIMUM_CORNER_DISTANCE - horizStartGapX);
          double rightPadding = nodeInnerSize + Math.Max(rightHaloTrue, MINIMUM_CORNER_DISTANCE - horizStartGapX);
          double topPadding = nodeInnerSize + Math.Max(topHaloTrue, MINIMUM_CORNER_DISTANCE - vertStartGapX);
          double bottomPadding = nodeInnerSize + Math.Max(bottomHaloTrue, MINIMUM_CORNER_DISTANCE - vertStartGapX);

          // The quadrant with the fewest other edges leaving it; it is only used when smart
          // placement is on.
          int edgePosi = chooseGoodEdgePosi(graph, node);
          // The three other quadrants are routed inside this block and end with continue; upper
          // left, whether chosen or by default, falls through to the loop after the block.
          if (smartSelfLoopPlacement && edgePosi != SelfLoopRouter.UPPER_LEFT) {
            if (edgePosi == SelfLoopRouter.UPPER_RIGHT) {
              for (int i = 0; i < edgeArray.Length; i++) {
                Edge edge = edgeArray[i];
                if (layoutStyle == LayoutStyle_Nice) {
                  // Points 0 and 4 lie on the node border (top and right), and points 1 to 3 are
                  // the outer corners pushed out by padding plus i·lineDistance, so loop i
                  // encloses loop i-1. The points are filled out of order because point 3 depends
                  // on point 4, and point 2 on points 1 and 3.
                  YPoint[] xpoints = new YPoint[5];
                  xpoints[0] = new YPoint(layoutLowerRightX - horizStartGapX - i*horizGapSX, layoutUpperLeftY);
                  xpoints[1] = new YPoint(xpoints[0].X, layoutUpperLeftY - topPadding - i*lineDistance);
                  xpoints[4] = new YPoint(layoutLowerRightX, layoutUpperLeftY + vertStartGapX + i*vertGapSX);
                  xpoints[3] = new YPoint(layoutLowerRightX + rightPadding + i*lineDistance, xpoints[4].Y);
                  xpoints[2] = new YPoint(xpoints[3].X, xpoints[1].Y);

                  // The arc radius grows with the loop index; with both gaps at 5, loop 1 gets 6 +
                  // 0.25·1·10 = 8.5.
                  double distance = nodeInnerSize + 0.25*i*(horizGapSX + vertGapSX);
                  YList edgePath = new YList();
                  edgePath.Add(xpoints[0]);
                  // Each rounded corner replaces one outer corner point. The corner type names
                  // which corner of the loop's rectangle that point is, and reverse orders the arc
                  // points so that they follow the path from source to target.
                  edgePath.Splice(createRoundedCorner(xpoints[1], distance, SelfLoopRouter.UPPER_LEFT, true, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[2], distance, SelfLoopRouter.UPPER_RIGHT, true, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[3], distance, SelfLoopRouter.LOWER_RIGHT, true, cornerApproximationPointsCount));
                  edgePath.Add(xpoints[4]);
                  graph.SetPath(edge, edgePath);
                }
                else {
                  // Fast draws a plain five-point rectangle, shifting each loop out and along the
                  // sides by i·horizGapX.
                  double distanceX = i*horizGapX;
                  YList edgePath = new YList();
                  YPoint p = new YPoint(layoutLowerRightX - horizStartGapX - distanceX, layoutUpperLeftY);
                  edgePath.Add(p);
                  edgePath.Add(new YPoint(layoutLowerRightX - horizStartGapX - distanceX, layoutUpperLeftY - topHaloTrue - distanceX));
                  edgePath.Add(new YPoint(layoutLowerRightX + rightHaloTrue + distanceX, layoutUpperLeftY - topHaloTrue - distanceX));
                  edgePath.Add(new YPoint(layoutLowerRightX + rightHaloTrue + distanceX, layoutUpperLeftY + vertStartGapX + distanceX));
                  YPoint q = new YPoint(layoutLowerRightX, layoutUpperLeftY + vertStartGapX + distanceX);
                  edgePath.Add(q);
                  graph.SetPath(edge, edgePath);
                }
              }
            }
            else if (edgePosi == SelfLoopRouter.LOWER_RIGHT) {
              for (int i = 0; i < edgeArray.Length; i++) {
                Edge edge = edgeArray[i];
                if (layoutStyle == LayoutStyle_Nice) {
                  YPoint[] xpoints = new YPoint[5];
                  xpoints[0] = new YPoint(layoutLowerRightX - horizStartGapX - i*horizGapSX, layoutLowerRightY);
                  xpoints[1] = new YPoint(xpoints[0].X, layoutLowerRightY + bottomPadding + i*lineDistance);
                  xpoints[4] = new YPoint(layoutLowerRightX, layoutLowerRightY - vertStartGapX - i*vertGapSX);
                  xpoints[3] = new YPoint(layoutLowerRightX + rightPadding + i*lineDistance, xpoints[4].Y);
                  xpoints[2] = new YPoint(xpoints[3].X, xpoints[1].Y);

                  double distance = nodeInnerSize + 0.25*i*(horizGapSX + vertGapSX);
                  YList edgePath = new YList();
                  edgePath.Add(xpoints[0]);
                  edgePath.Splice(createRoundedCorner(xpoints[1], distance, SelfLoopRouter.LOWER_LEFT, false, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[2], distance, SelfLoopRouter.LOWER_RIGHT, false, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[3], distance, SelfLoopRouter.UPPER_RIGHT, false, cornerApproximationPointsCount));
                  edgePath.Add(xpoints[4]);
                  graph.SetPath(edge, edgePath);
                }
                else {
                  double distanceX = i*horizGapX;
                  YList edgePath = new YList();
                  YPoint p = new YPoint(layoutLowerRightX - horizStartGapX - distanceX, layoutLowerRightY);
                  edgePath.Add(p);
                  edgePath.Add(new YPoint(layoutLowerRightX - horizStartGapX - distanceX, layoutLowerRightY + bottomHaloTrue + distanceX));
                  edgePath.Add(new YPoint(layoutLowerRightX + rightHaloTrue + distanceX, layoutLowerRightY + bottomHaloTrue + distanceX));
                  edgePath.Add(new YPoint(layoutLowerRightX + rightHaloTrue + distanceX, layoutLowerRightY - vertStartGapX - distanceX));
                  YPoint q = new YPoint(layoutLowerRightX, layoutLowerRightY - vertStartGapX - distanceX);
                  edgePath.Add(q);
                  graph.SetPath(edge, edgePath);
                }
              }
            }
            else if (edgePosi == SelfLoopRouter.LOWER_LEFT) {
              for (int i = 0; i < edgeArray.Length; i++) {
                Edge edge = edgeArray[i];
                if (layoutStyle == LayoutStyle_Nice) {
                  YPoint[] xpoints = new YPoint[5];
                  xpoints[0] = new YPoint(layoutUpperLeftX + horizStartGapX + i*horizGapSX, layoutLowerRightY);
                  xpoints[1] = new YPoint(xpoints[0].X, layoutLowerRightY + bottomPadding + i*lineDistance);
                  xpoints[4] = new YPoint(layoutUpperLeftX, layoutLowerRightY - vertStartGapX - i*vertGapSX);
                  xpoints[3] = new YPoint(layoutUpperLeftX - leftPadding - i*lineDistance, xpoints[4].Y);
                  xpoints[2] = new YPoint(xpoints[3].X, xpoints[1].Y);

                  double distance = nodeInnerSize + 0.25*i*(horizGapSX + vertGapSX);
                  YList edgePath = new YList();
                  edgePath.Add(xpoints[0]);
                  edgePath.Splice(createRoundedCorner(xpoints[1], distance, SelfLoopRouter.LOWER_RIGHT, true, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[2], distance, SelfLoopRouter.LOWER_LEFT, true, cornerApproximationPointsCount));
                  edgePath.Splice(createRoundedCorner(xpoints[3], distance, SelfLoopRouter.UPPER_LEFT, true, cornerApproximationPointsCount));
                  edgePath.Add(xpoints[4]);
                  graph.SetPath(edge, edgePath);
                }
                else {
                  double distanceX = i*horizGapX;
                  YList edgePath = new YList();
                  YPoint p = new YPoint(layoutUpperLeftX + horizStartGapX + distanceX, layoutLowerRightY);
                  edgePath.Add(p);
                  edgePath.Add(new YPoint(layoutUpperLeftX + horizStartGapX + distanceX, layoutLowerRightY + bottomHaloTrue + distanceX));
                  edgePath.Add(new YPoint(layoutUpperLeftX - leftHaloTrue - distanceX, layoutLowerRightY + bottomHaloTrue + distanceX));
                  edgePath.Add(new YPoint(layoutUpperLeftX - leftHaloTrue - distanceX, layoutLowerRightY - vertStartGapX - distanceX));
                  YPoint q = new YPoint(layoutUpperLeftX, layoutLowerRightY - vertStartGapX - distanceX);
                  edgePath.Add(q);
                  graph.SetPath(edge, edgePath);
                }
              }
            }
            // Skips the upper-left routing for a node that was already routed above.
            continue;
          }
          // Default routing around the upper-left corner, with ports on the top and left sides.
          for (int i = 0; i < edgeArray.Length; i++) {
            Edge edge = edgeArray[i];
            if (layoutStyle == LayoutStyle_Nice) {
              YPoint[] xpoints = new YPoint[5];
              xpoints[0] = (new YPoint(layoutUpperLeftX + horizStartGapX + i*horizGapSX, layoutUpperLeftY));
              xpoints[1] = (new YPoint(xpoints[0].X, layoutUpperLeftY - topPadding - i*lineDistance));
              xpoints[4] = (new YPoint(layoutUpperLeftX, layoutUpperLeftY + vertStartGapX + i*vertGapSX));
              xpoints[3] = (new YPoint(layoutUpperLeftX - leftPadding - i*lineDistance, xpoints[4].Y));
              xpoints[2] = (new YPoint(xpoints[3].X, xpoints[1].Y));

              double distance = nodeInnerSize + 0.25*i*(horizGapSX + vertGapSX);
              YList edgePath = new YList();
              edgePath.Add(xpoints[0]);
              edgePath.Splice(createRoundedCorner(xpoints[1], distance, SelfLoopRouter.UPPER_RIGHT, false, cornerApproximationPointsCount));
              edgePath.Splice(createRoundedCorner(xpoints[2], distance, SelfLoopRouter.UPPER_LEFT, false, cornerApproximationPointsCount));
              edgePath.Splice(createRoundedCorner(xpoints[3], distance, SelfLoopRouter.LOWER_LEFT, false, cornerApproximationPointsCount));
              edgePath.Add(xpoints[4]);
              graph.SetPath(edge, edgePath);
            }
            else {
              double distanceX = i*horizGapX;
              YList edgePath = new YList();
              YPoint p = new YPoint(layoutUpperLeftX + horizStartGapX + distanceX, layoutUpperLeftY);
              edgePath.Add(p);
              edgePath.Add(new YPoint(layoutUpperLeftX + horizStartGapX + distanceX, layoutUpperLeftY - topHaloTrue - distanceX));
              edgePath.Add(new YPoint(layoutUpperLeftX - leftHaloTrue - distanceX, layoutUpperLeftY - topHaloTrue - distanceX));
              edgePath.Add(new YPoint(layoutUpperLeftX - leftHaloTrue - distanceX, layoutUpperLeftY + vertStartGapX + distanceX));
              YPoint q = new YPoint(layoutUpperLeftX, layoutUpperLeftY + vertStartGapX + distanceX);
              edgePath.Add(q);
              graph.SetPath(edge, edgePath);
            }
          }
        }
      }
    }

    /// <summary>
    /// Rounds a sharp path corner with a quarter arc of radius arm. The center is moved arm inward
    /// along both axes, so the arc touches both adjacent legs. For example, an UPPER_LEFT corner
    /// (10,10) with arm 6 and resolution 2 gives center (16,16) and the points (10,16) and (16,10).
    /// Resolutions under 2 return the bare corner.
    /// </summary>
    private YList createRoundedCorner(YPoint corner, Double arm, int cornerType, Boolean reverse, int resolution)
    {
      YList cornerPoints = new YList();
      if (resolution < 2)
      {
        cornerPoints.Add(corner);
        return cornerPoints;
      }
      if (
        cornerType == SelfLoopRouter.UPPER_RIGHT)
      {
        return createCorner(SelfLoopRouter.UPPER_RIGHT, corner.MoveBy(-arm, arm), arm, reverse, resolution);
      }
      if (cornerType == SelfLoopRouter.UPPER_LEFT)
      {
        return createCorner(SelfLoopRouter.UPPER_LEFT, corner.MoveBy(arm, arm), arm, reverse, resolution);
      }
      else if (cornerType == SelfLoopRouter.LOWER_LEFT)
      {
        return createCorner(SelfLoopRouter.LOWER_LEFT, corner.MoveBy(arm, -arm), arm, reverse, resolution);
      }
      else if (cornerType == SelfLoopRouter.LOWER_RIGHT)
      {
        return createCorner(SelfLoopRouter.LOWER_RIGHT, corner.MoveBy(-arm, -arm), arm, reverse, resolution);
      }
      else if (reverse)
        cornerPoints.Reverse();

      return cornerPoints;
    }

    /// <summary>
    /// Counts, for each quadrant around the node center, the other edges and kept self-loops that
    /// leave the node there, and returns the quadrant with the fewest. The comparisons are strict,
    /// so ties keep the earlier of UPPER_RIGHT, UPPER_LEFT, LOWER_LEFT and LOWER_RIGHT.
    /// </summary>
    private int chooseGoodEdgePosi(LayoutGraph graph, Node node)
    {
      YPoint nodeCenter = graph.GetCenter(node);
      YRectangle nodeRect = graph.GetBoundingBox(node);
      int[] counters = new int[4];
      for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
      {
        Edge e = ec.Edge;
        if (!e.SelfLoop || !ShouldLayout(graph, e))
        {
          // Uses this node's path end and its neighbor on the path to find where the edge crosses
          // the node border. If the end lies outside the box or the neighbor lies inside it, the
          // end point itself is used.
          YList path = graph.GetPathList(e);
          YPoint p2In = (YPoint) (e.Source == node ? path.First : path.Last);
          YPoint nextP2In = (YPoint) (e.Source == node ? path[1] : path[path.Count - 2]);
          YPoint p2 = findIntersection(nodeRect, p2In, nextP2In);
          if (p2 == null)
            p2 = p2In;
          Double dx = p2.X - nodeCenter.X;
          Double dy = p2.Y - nodeCenter.Y;
          // Everything not matched by the first three tests, including points with dx or dy
          // exactly zero, counts as LOWER_LEFT.
          if ((dx > 0.0d) && (dy > 0.0d))
            counters[SelfLoopRouter.LOWER_RIGHT]++;
          else if ((dx > 0.0d) && (dy < 0.0d))
            counters[SelfLoopRouter.UPPER_RIGHT]++;
          else if ((dx < 0.0d) && (dy < 0.0d))
            counters[SelfLoopRouter.UPPER_LEFT]++;
          else
            counters[SelfLoopRouter.LOWER_LEFT]++;
        }
      }

      int targetIndex = SelfLoopRouter.UPPER_RIGHT;

      if (counters[SelfLoopRouter.UPPER_LEFT] < counters[targetIndex])
        targetIndex = SelfLoopRouter.UPPER_LEFT;
      if (counters[SelfLoopRouter.LOWER_LEFT] < counters[targetIndex])
        targetIndex = SelfLoopRouter.LOWER_LEFT;
      if (counters[SelfLoopRouter.LOWER_RIGHT] < counters[targetIndex])
        targetIndex = SelfLoopRouter.LOWER_RIGHT;
      return targetIndex;
    }

    /// <summary>
    /// Returns where the segment from p1 toward p2 leaves yrect, but only when p1 is inside and p2
    /// outside; otherwise it returns null.
    /// </summary>
    static private YPoint findIntersection(YRectangle yrect, YPoint p1, YPoint p2)
    {
      if (yrect.Contains(p1) && !yrect.Contains(p2))
      {
        Point2D intersection = FindAABBIntersection(
          yrect.OriginX,
          yrect.OriginY,
          yrect.Width,
          yrect.Height,
          p1.X, p1.Y,
          p2.X, p2.Y,
          null
        );
        return new YPoint(intersection.xCoord, intersection.yCoord);
      }
      return null;
    }

    /// <summary>
    /// Finds where a ray from an inside point p1 toward p2 leaves an axis-aligned box, writing into
    /// pointHit or into a new Point2D. Example: box (0,0,10,10), p1 (5,5) and p2 (20,8) give slope
    /// 0.2 and y at the right edge 5 + 0.2·5 = 6, which is within the height, so the result is
    /// (10,6).
    /// </summary>
    static private Point2D FindAABBIntersection(
      Double xMin, Double yMin, Double width, Double height,
      Double p1x, Double p1y, Double p2x, Double p2y, Point2D pointHit)
    {
      if (pointHit == null)
        pointHit = new Point2D();

      // Only do this if the first point is inside the rectangle.
      if ((p1x >= xMin) && (p1y >= yMin) && (p1x <= xMin + width) && (p1y <= yMin + height))
      {
        Double xDiff = p2x - p1x;
        Double yDiff = p2y - p1y;
        if (xDiff == 0.0d) // Vertical line
        {
          if (yDiff < 0.0d) // Upward heading line exits from the top.
          {
            pointHit.xCoord = p1x;
            pointHit.yCoord = yMin;
            return pointHit;
          }
          else // Downward heading line exits from the bottom
          {
            pointHit.xCoord = p1x;
            pointHit.yCoord = yMin + height;
            return pointHit;
          }
        }
        else if (yDiff == 0.0d)// Horizontal line
        {
          if (xDiff < 0.0d) // Leftward heading line exits from the left
          {
            pointHit.xCoord = xMin;
            pointHit.yCoord = p1y;
            return pointHit;
          }
          else // Rightward heading line exits from the right
          {
            pointHit.xCoord = xMin + width;
            pointHit.yCoord = p1y;
            return pointHit;
          }
        }
        // Not vertical or horizontal therefore XRngeRatio must be defined!
        Double XRngeRatio = yDiff/xDiff;
        if (xDiff > 0.0) // Rightward going, exits through the top, the right or the bottom edge.
        {
          Double yn = p1y + XRngeRatio*(xMin + width - p1x);
          if (yn < yMin) // Exits through the top edge
          {
            pointHit.xCoord = (p1x + (yMin - p1y)/XRngeRatio);
            pointHit.yCoord = yMin;
            return pointHit;
          }
          else if (yn <= yMin + height) // Within the heights of the right edge!  
          {
            pointHit.xCoord = xMin + width;
            pointHit.yCoord = yn;
            return pointHit;
          }
          pointHit.xCoord = (p1x + (yMin + height - p1y)/XRngeRatio);
          pointHit.yCoord = yMin + height;
          return pointHit;
        }
        // Leftward case: the y where the line meets the left edge decides whether the ray exits
        // through the top, the left or the bottom.
        Double ym = p1y + XRngeRatio*(xMin - p1x);
        if (ym < yMin) // Exits through the top edge
        {
          pointHit.xCoord = (p1x + (yMin - p1y)/XRngeRatio);
          pointHit.yCoord = yMin;
          return pointHit;
        }
        if (ym <= yMin + height) // Hits the left edge
        {
          pointHit.xCoord = xMin;
          pointHit.yCoord = ym;
          return pointHit;
        }
        pointHit.xCoord = (p1x + (yMin + height - p1y)/XRngeRatio);
        pointHit.yCoord = yMin + height;
        return pointHit;
      }
      // When p1 lies outside the box, p1 itself is returned.
      pointHit.xCoord = p1x;
      pointHit.yCoord = p1y;
      return pointHit;
    }

    /// <summary>
    /// Decides whether a self-loop gets a new route. The answer is never when all routes are kept.
    /// Otherwise a loop is skipped when the key's provider reports true for it, and is always
    /// routed when no centers were recorded.
    /// </summary>
    private Boolean ShouldLayout(LayoutGraph graph, Edge edge)
    {
      if (keepAllSelfLoopRoutes)
        return false;
      if (originalNodeCenters != null) {
        IDataProvider dp = graph.GetDataProvider(KeepSelfLoopLayoutDpKey);
        return dp == null || !dp.GetBool(edge);
      }
      return true;
    }

    /// <summary>
    /// Pushes every self-loop onto selfLoops and hides it from the graph.
    /// </summary>
    private void HideAllSelfLoops(LayoutGraph graph)
    {
        IEdgeCursor ec = graph.GetEdgeCursor();
        for (; ec.Ok; ec.Next())
        {
            if (ec.Edge.SelfLoop)
            {
                selfLoops.Push(ec.Edge);
                graph.Hide(ec.Edge);
            }
        }
    }

    /// <summary>
    /// Pops until the stack is empty, restoring loops in the reverse order of hiding and leaving
    /// the stack empty for the next run.
    /// </summary>
    private void UnhideAllSelfLoops(LayoutGraph layoutGraph)
    {
        while (!selfLoops.IsEmpty())
            layoutGraph.Unhide(selfLoops.PopEdge());
    }

    /// <summary>
    /// Gets or sets a flag that determines whether to try to keep as much as possible of the exact routes of self-loops 
    /// that are not routed by this stage.
    /// </summary>
    public virtual Boolean KeepAllSelfLoopRoutes
    {
        get
        {
            return keepAllSelfLoopRoutes;
        }
        set
        {
            // When true, ShouldLayout rejects every loop and ApplyLayout records centers, so every
            // loop is only translated with its node.
            keepAllSelfLoopRoutes = value;
        }
    }
}
}
