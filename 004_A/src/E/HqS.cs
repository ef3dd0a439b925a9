using System;
using System.Collections;
using System.Text;

namespace E
{
  internal sealed partial class HqS
  {
    /// <summary>
    /// Graph currently being processed; set at the start of O and s, and used by CreateGrid and by
    /// every pKG to read and write node locations, edge paths and label boxes.
    /// </summary>
    private Sk graph;
    private bool ignoreHints;
    /// <summary>
    /// Non-null only during an O or s call, and only when inputGraph.gJ(NH.h) returned a value;
    /// both entry points call fR on it and reset it to null before returning normally.
    /// </summary>
    private Wq workArea;
    private bool ignoreNodes;
    private bool ignoreEdges;
    /// <summary>
    /// SC.Q() value taken when O or s starts; w() measures against it, so the budget covers a whole
    /// run rather than each region.
    /// </summary>
    private long startTime;
    private bool addGuideLines;

    /// <summary>
    /// Cell edge length in graph units; all grids, cell-scaled segments and thresholds divide by
    /// it, and RouteRegion and PlaceRegion overwrite it for the region being handled.
    /// </summary>
    private double gridSize = 10d;
    /// <summary>
    /// int.MaxValue stands for no limit and makes GetPathThreshold return int.MaxValue; other
    /// values are divided by gridSize to cap the search radius.
    /// </summary>
    private int maximumPathLength = int.MaxValue;
    /// <summary>
    /// Ring spacing in graph units; RouteRegion and PlaceRegion divide it by gridSize to get the
    /// radius step in cells.
    /// </summary>
    private int searchStep = 10;
    /// <summary>
    /// Padding around the region's own node boxes when its grid is built, also added on each side
    /// of the region box before the adaptive cell size is computed.
    /// </summary>
    private int obstacleDistance = 15;
    /// <summary>
    /// Graph-unit reach used by CollectSegments to pick segments for crossings and by pKV.w to
    /// bound how far a crossing may lie from the grid center.
    /// </summary>
    private int sightDistance = 200;
    private bool ignoreLabels = true;
    /// <summary>
    /// Time budget compared with the SC.Q() difference in w().
    /// </summary>
    private long maximumDuration = 1000L;
    private bool moveRegions = true;
    private bool adaptiveGridSize = true;
    /// <summary>
    /// While true, CreateGrid leaves the grid as rasterized; when false, pKV.D fills enclosed gaps
    /// after rasterizing.
    /// </summary>
    private bool skipGapFilling = true;

    /// <summary>
    /// Divisor applied to the drawing's extent in EstimateGridSize; the conversion calls around it
    /// run once when the type initializes.
    /// </summary>
    private static readonly int MaximumGridSide = SC.Eb(Hor.pOp.B(HHM.n(2147483647d, 44, 93), 'ʪ', 708));

    /// <summary>
    /// Each setting has a getter and a setter, both with short names told apart by parameter type:
    /// d() reads skipGapFilling while d(int) writes sightDistance and d(bool) writes ignoreNodes;
    /// O, s and the obstacle collectors read the ignore flags through g(), b() and o().
    /// </summary>
    public bool d()
    {
      return skipGapFilling;
    }

    public void e(bool value)
    {
      skipGapFilling = value;
    }

    public bool k()
    {
      return adaptiveGridSize;
    }

    public void c(bool value)
    {
      adaptiveGridSize = value;
    }

    public bool m()
    {
      return addGuideLines;
    }

    public void f(bool value)
    {
      addGuideLines = value;
    }

    public int j()
    {
      return sightDistance;
    }

    public void d(int value)
    {
      sightDistance = value;
    }

    public bool f()
    {
      return moveRegions;
    }

    public void b(bool value)
    {
      moveRegions = value;
    }

    public bool b()
    {
      return ignoreLabels;
    }

    public void h(bool value)
    {
      ignoreLabels = value;
    }

    public long c()
    {
      return maximumDuration;
    }

    public void a(long value)
    {
      maximumDuration = value;
    }

    public bool o()
    {
      return ignoreNodes;
    }

    public void d(bool value)
    {
      ignoreNodes = value;
    }

    public bool g()
    {
      return ignoreEdges;
    }

    public void a(bool value)
    {
      ignoreEdges = value;
    }

    public int n()
    {
      return obstacleDistance;
    }

    public void a(int value)
    {
      obstacleDistance = value;
    }

    public int l()
    {
      return searchStep;
    }

    public void b(int value)
    {
      searchStep = value;
    }

    public bool i()
    {
      return ignoreHints;
    }

    public void g(bool value)
    {
      ignoreHints = value;
    }

    public int e()
    {
      return maximumPathLength;
    }

    public void c(int value)
    {
      maximumPathLength = value;
    }

    public double a()
    {
      return gridSize;
    }

    public void a(double value)
    {
      gridSize = value;
    }

    /// <summary>
    /// Converts maximumPathLength into a ring radius in cells using the current gridSize, which
    /// RouteRegion and PlaceRegion may have just changed; e.g. 200 with gridSize 10 gives 200 / 10
    /// = 20 before Hor.pOp.B and SC.Eb are applied. With hints, the value is combined with
    /// hints.w() through NI.AG.q.
    /// </summary>
    private int GetPathThreshold(Hqo hints)
    {
      int threshold = maximumPathLength == int.MaxValue
        ? int.MaxValue
        : SC.Eb(Hor.pOp.B(maximumPathLength / gridSize, '¹', 215));
      if (hints != null)
      {
        threshold = NI.AG.q(threshold, hints.w(), 778, 'ͤ');
      }
      return threshold;
    }

    /// <summary>
    /// Builds a node-to-component map from the given node sets and forwards it to O; the map comes
    /// from inputGraph.RY and is passed to inputGraph.oc after O returns, so it is only in use
    /// during this call.
    /// </summary>
    public void E(Sk inputGraph, SS[] components, SF hintMap, SF segmentMap)
    {
      Sa componentMap = inputGraph.RY();

      // used to mark nodes that belong to none of the given components
      string fixedComponentId = "fixed component";

      // Each node of a component is keyed to that component's SS object, which becomes the region
      // id in O; a node listed in two components is written twice.
      for (int i = 0; i < components.Length; i++)
      {
        SS component = components[i];
        So nodeCursor = component.D();
        while (nodeCursor.m)
        {
          SN node = nodeCursor.w;
          componentMap.q(node, component);
          nodeCursor.J();
        }
      }

      // Nodes not covered by any component get the marker string, so O finds an id for every node
      // and does not throw; all of them end up in one region.
      So allNodes = inputGraph.Rt();
      while (allNodes.m)
      {
        SN node = allNodes.w;
        if (componentMap.q(node) == null)
        {
          componentMap.q(node, fixedComponentId);
        }
        allNodes.J();
      }

      // The marker string is passed as fixedComponentId; O gives it together with each id to HHM.X
      // to compute that region's fixed flag.
      O(inputGraph, componentMap, fixedComponentId, hintMap, segmentMap);

      inputGraph.oc(componentMap);
    }

    /// <summary>
    /// Groups the nodes by the id componentMap gives them, builds one pKX region per id in the
    /// order the ids are first met, and then places or routes each region whose fixed flag is clear
    /// while the time budget lasts. Regions with the fixed flag stay where they are but still count
    /// as obstacles for the others, since every region stays in cat.
    /// </summary>
    public void O(Sk inputGraph, HF componentMap, object fixedComponentId, SF hintMap, SF segmentMap)
    {
      // for timeout checks
      this.startTime = SC.Q();

      this.graph = inputGraph;

      // The work area exists only for the length of this call and is released at the end.
      if (inputGraph.gJ(NH.h) != null)
      {
        this.workArea = new Wq(inputGraph);
      }

      // group the nodes by their component id
      ai componentIds = new ai();
      // componentIds keeps first-seen order while componentNodes holds the node list per id; that
      // order decides which regions have already moved when a later one is placed.
      oB componentNodes = new oB();
      So nodeCursor = inputGraph.Rt();
      while (nodeCursor.m)
      {
        SN node = nodeCursor.w;
        object componentId = componentMap.q(node);
        if (componentId == null)
        {
          // Every node needs an id; E ensures this by assigning the fixed marker, but a map passed
          // directly to O must cover all nodes.
          throw new System.Exception("found node without component id");
        }

        if (!componentNodes.gb(componentId))
        {
          SS nodes = new SS();
          nodes.Add(node);
          componentNodes.U(componentId, nodes);
          componentIds.Add(componentId);
        }
        else
        {
          ((SS)componentNodes.gl(componentId)).Add(node);
        }

        nodeCursor.J();
      }

      cat = new ai();
      HI idReader = componentIds.f();
      while (idReader.m)
      {
        object componentId = idReader.G;
        SS nodes = (SS)componentNodes.gl(componentId);
        // The fourth argument becomes the region's fixed flag, computed by HHM.X from the id and
        // fixedComponentId; the null edge filter lets pKX accept every edge between the region's
        // nodes.
        cat.Add(new HqS.pKX(this, componentId, nodes, HHM.X<object, object>(componentId, fixedComponentId, 507, 394), null));
        idReader.J();
      }

      // Skips all work when edges, labels and nodes are all ignored, because the collectors would
      // then filter out every obstacle.
      if (!g() || !b() || !o())
      {
        // Centers of regions already handled in this loop; AddGuideLines turns nearby ones into
        // extra segments for the next region.
        ai placedCenters = new ai();
        HI regionReader = cat.f();
        while (regionReader.m)
        {
          HqS.pKX region = (HqS.pKX)regionReader.G;
          // Fixed regions are skipped, and once w() reports the budget spent, each remaining
          // region keeps its position.
          if (!region.b() && this.w())
          {
            // Both maps are looked up by the region id, which is the id taken from componentMap.
            Hqa segments = segmentMap == null ? null : (Hqa)segmentMap.gl(region.a());
            Hqo hints = hintMap == null ? null : (Hqo)hintMap.gl(region.a());

            if (segments == null)
            {
              PlaceRegion(region, hints);
            }
            else
            {
              Hj regionBounds = region.d();
              if (addGuideLines)
              {
                // The guide segments are added to the Hqa taken from segmentMap, so they remain in
                // the caller's map entry after this call.
                AddGuideLines(regionBounds, segments, placedCenters);
              }

              // horizontalOnly is false here, so segments of either orientation are used.
              HqS.pUJ route = RouteRegion(region, hints, segments, false);
              if (route == null)
              {
                // A null route means no fitting spot on a segment was found or the hint check
                // stopped routing, so the region is placed freely instead.
                PlaceRegion(region, hints);
              }
              else if (moveRegions)
              {
                // RouteRegion already shifted the region by whole cells; MoveToRoute then lines
                // its center up with the chosen segment's graph-unit coordinates.
                MoveToRoute(region, route);
              }
            }

            Hj placedBounds = region.d();
            // The center is recorded whether the region moved or not, so it can feed guide lines
            // for later regions.
            placedCenters.Add(new Ha(placedBounds.U + 0.5 * placedBounds.s, placedBounds.cn + 0.5 * placedBounds.x));
          }
          regionReader.J();
        }
      }

      if (this.workArea != null)
      {
        this.workArea.fR();
        this.workArea = null;
      }
    }

    /// <summary>
    /// Variant of O for one set of moved nodes: they form the only movable region, the nodes
    /// accepted by fixedNodeMap form a fixed region, and edgeMap limits which edges become
    /// obstacles in both. After placement the moved region can also be pulled toward the hint box
    /// by AlignWithHints.
    /// </summary>
    public void s(Sk inputGraph, HF fixedNodeMap, HF edgeMap, SS movedNodes, Hqo hints, Hqa segments, bool horizontalOnly)
    {
      // for timeout checks
      this.startTime = SC.Q();

      this.graph = inputGraph;

      if (inputGraph.gJ(NH.h) != null)
      {
        this.workArea = new Wq(inputGraph);
      }

      cat = new ai();
      // The node set itself is the region id; this region is added to cat first.
      cat.Add(new HqS.pKX(this, movedNodes, movedNodes, false, edgeMap));

      SS fixedNodes = new SS();
      So nodeCursor = inputGraph.Rt();
      while (nodeCursor.m)
      {
        SN node = nodeCursor.w;
        if (fixedNodeMap.V(node))
        {
          fixedNodes.Add(node);
        }
        nodeCursor.J();
      }
      // Nodes for which fixedNodeMap.V is true form the second region; it is flagged fixed, so the
      // loop below skips it and it only acts as an obstacle.
      cat.Add(new HqS.pKX(this, fixedNodes, fixedNodes, true, edgeMap));

      if (!g() || !b() || !o())
      {
        HI regionReader = cat.f();
        while (regionReader.m)
        {
          HqS.pKX region = (HqS.pKX)regionReader.G;
          if (!region.b() && this.w())
          {
            // Without segments, or when the segments' g flag is set, the region is placed freely;
            // otherwise it is routed and falls back to free placement.
            if (segments == null || segments.g)
            {
              PlaceRegion(region, hints);
            }
            else
            {
              HqS.pUJ route = RouteRegion(region, hints, segments, horizontalOnly);
              if (route == null)
              {
                PlaceRegion(region, hints);
              }
              else if (moveRegions)
              {
                MoveToRoute(region, route);
              }
            }

            // Runs after placement or routing, so the hint alignment can shift the region again.
            if (moveRegions && !ignoreHints)
            {
              AlignWithHints(region, hints);
            }
          }
          regionReader.J();
        }
      }

      if (this.workArea != null)
      {
        this.workArea.fR();
        this.workArea = null;
      }
    }

    /// <summary>
    /// For every earlier region center within 500 units of the given bounds, where E returns 0 when
    /// bounds.D accepts the center, adds a horizontal and a vertical segment through that center,
    /// each reaching 5000 units to both sides. The segment priority is computed from that distance.
    /// </summary>
    private void AddGuideLines(Hj bounds, Hqa segments, ai centers)
    {
      HI reader = centers.f();
      while (reader.m)
      {
        Ha center = (Ha)reader.G;
        double distance = E(bounds, center);
        if (distance < 500d)
        {
          // Example: a center at (100, 50) yields segments from (-4900, 50) to (5100, 50) and from
          // (100, -4950) to (100, 5050).
          segments.Add(new HqS.pUm(new Ha(center.O - 5000d, center.l), new Ha(center.O + 5000d, center.l), SC.Eb(distance)));
          segments.Add(new HqS.pUm(new Ha(center.O, center.l - 5000d), new Ha(center.O, center.l + 5000d), SC.Eb(distance)));
        }
        reader.J();
      }
    }

    /// <summary>
    /// Sorts the given crossing candidates with SegmentCountComparer.
    /// </summary>
    internal void b(ai crossings)
    {
      crossings.Hq(new SegmentCountComparer());
    }

    /// <summary>
    /// Distance from point P to rectangle r: 0 when r.D accepts the point; otherwise the four side
    /// distances from w are folded into R, starting from Double.MaxValue.
    /// </summary>
    internal static double E(Hj r, Ha P)
    {
      if (r.D(P.O, P.l))
      {
        return 0.0;
      }

      // Corners are built from r.M and r.b_ plus r's B and H extents; corner1 to corner2 and
      // corner4 to corner3 are the two sides of extent H, the other two pairs the sides of extent
      // B.
      Ha corner1 = new Ha(r.M, r.b_);
      Ha corner2 = new Ha(corner1.O, corner1.l + r.H);
      Ha corner3 = new Ha(corner2.O + ((He)r).B, corner2.l);
      Ha corner4 = new Ha(corner3.O, corner1.l);
      double R = Double.MaxValue;

      Hv segment1 = new Hv(corner1, corner2);
      R = HHM.d(R, w(segment1, P), 423, 470);

      Hv segment2 = new Hv(corner4, corner3);
      R = HHM.d(R, w(segment2, P), 229, 148);

      Hv segment3 = new Hv(corner1, corner4);
      R = HHM.d(R, w(segment3, P), 309, 324);

      Hv segment4 = new Hv(corner2, corner3);
      R = Math.Min(R, w(segment4, P));

      return R;
    }

    /// <summary>
    /// Snaps the region onto the route after RouteRegion's whole-cell move: for a segment with
    /// equal x at both ends the region moves only horizontally to that x, for any other segment
    /// only vertically to its y. A crossing with one segment of each kind adjusts both axes.
    /// </summary>
    private void MoveToRoute(HqS.pKX region, HqS.pUJ route)
    {
      Hj bb = region.d();

      // The center is taken once before the loop; since each segment moves only one axis, a second
      // segment still reads a valid coordinate for the other axis.
      Ha regionCenter = new Ha(bb.U + 0.5d * bb.s, bb.cn + 0.5d * bb.x);

      if (!route.O.g)
      {
        for (HI reader = route.O.f(); reader.m; reader.J())
        {
          HqS.pUm segment = (HqS.pUm)reader.G;
          Hv original = segment.b();
          // b() returns the segment K scaled from, so the target coordinate is in graph units, not
          // cells.
          if (original.j.m == original.p.m)
          {
            region.t(original.j.m - regionCenter.m, 0d);
          }
          else
          {
            region.t(0d, original.j.t - regionCenter.t);
          }
        }
      }
    }

    /// <summary>
    /// Moves the region so that its box lies within the hint box on each axis, or centers it on an
    /// axis where the hint is smaller; nothing happens when hints are missing, have no box, have
    /// the s flag set, or nb.a(bb) is true.
    /// </summary>
    private void AlignWithHints(HqS.pKX region, Hqo hints)
    {
      if (hints == null || hints.I == null || hints.s)
      {
        return;
      }

      Hj nb = hints.I;
      Ha hintCenter = new Ha(nb.U + 0.5 * nb.s, nb.cn + 0.5 * nb.x);

      Hj bb = region.d();
      Ha regionCenter = new Ha(bb.U + 0.5 * bb.s, bb.cn + 0.5 * bb.x);

      if (nb.a(bb))
      {
        return;
      }

      // horizontal alignment
      if (((He)nb).B < ((He)bb).B)
      {
        // Hint smaller than the region along B: the centers are matched instead of fitting the
        // region inside.
        region.t(hintCenter.O - regionCenter.O, 0d);
      }
      else if (nb.U > bb.U)
      {
        // Region starts left of the hint: align the left edges. Example: hint U 0, s 100 and
        // region U -20, s 50 shift the region by +20.
        region.t(nb.U - bb.U, 0d);
      }
      else if (nb.U + nb.s < bb.U + bb.s)
      {
        // Region ends right of the hint: align the right edges. Example: hint 0..100 and region
        // 70..130 shift by 100 - 130 = -30.
        region.t(nb.U + nb.s - bb.U - bb.s, 0d);
      }

      // vertical alignment
      if (nb.H < bb.H)
      {
        // The vertical checks mirror the horizontal ones, using H for the size test and cn and x
        // for the span.
        region.t(0d, hintCenter.l - regionCenter.l);
      }
      else if (nb.cn > bb.cn)
      {
        region.t(0d, nb.cn - bb.cn);
      }
      else if (nb.cn + nb.x < bb.cn + bb.x)
      {
        region.t(0d, nb.cn + nb.x - bb.cn - bb.x);
      }
    }

    /// <summary>
    /// Distance between point and segment by projection. With d = p1 - p0 and v = point - p0: if
    /// v·d ≤ 0 the point lies before p0 and |v|² is used; otherwise v is measured again from p1,
    /// and if that dot product is ≤ 0 the point lies past p1, else the projected part is removed to
    /// leave the squared perpendicular distance.
    /// </summary>
    internal static double w(Hv segment, Ha point)
    {
      double p0x = segment.j.O;
      double p1x = segment.p.O;
      double p0y = segment.j.l;
      double p1y = segment.p.l;
      double px = point.m;
      double py = point.t;

      // shift p0 to the origin
      p1x -= p0x;
      p1y -= p0y;
      px -= p0x;
      py -= p0y;

      double projection = 0d;
      double dot = px * p1x + py * p1y;
      if (dot > 0d)
      {
        // measure from the other end point
        px = p1x - px;
        py = p1y - py;
        dot = px * p1x + py * p1y;
        if (dot <= 0d)
        {
          // behind the end point
          projection = 0d;
        }
        else
        {
          // Squared length of v along d; subtracting it from |v|² leaves the perpendicular part.
          // Example: segment (0,0)-(10,0), point (5,3): v from p1 is (5,-3), dot 50, projection
          // 2500 / 100 = 25, result 25 + 9 - 25 = 9.
          projection = dot * dot / (p1x * p1x + p1y * p1y);
        }
      }

      double squaredDistance = px * px + py * py - projection;
      // Floating-point rounding can make the difference slightly negative; that case returns 0
      // directly.
      if (squaredDistance < 0d)
      {
        return 0d;
      }

      // For a point before p0, e.g. (-4,3) with the same segment, the first dot product is -40 and
      // the squared value is 16 + 9 = 25.
      return HHM.n(squaredDistance, 968, 953);
    }

    /// <summary>
    /// True while the run started by O or s is within maximumDuration; every ring loop and both
    /// region loops check it before doing more work.
    /// </summary>
    internal bool w()
    {
      return SC.Q() - startTime < maximumDuration;
    }

    /// <summary>
    /// Lower bound for the cell size that grows with the whole drawing: the extent of all other
    /// regions' boxes plus this region's own width and height, divided by MaximumGridSide, combined
    /// into maxRat and then floored from the larger of the two 5 * maxRat + side / MaximumGridSide
    /// terms.
    /// </summary>
    private int EstimateGridSize(HqS.pKX region)
    {
      double minx = Double.MaxValue;
      double miny = Double.MaxValue;
      double maxx = Double.MinValue;
      double maxy = Double.MinValue;

      HI regionReader = cat.f();
      while (regionReader.m)
      {
        HqS.pKX neighbourArea = (HqS.pKX)regionReader.G;

        // The region itself is left out of the extent; its own size is added through boundingBox
        // below.
        if (neighbourArea != region)
        {
          Hj bb = neighbourArea.d();
          minx = HHM.d(minx, bb.U, 203, 186);
          miny = HHM.d(miny, bb.cn, 927, 1006);
          maxx = HHM.d(maxx, bb.U + bb.s, 997, 919);
          maxy = HHM.d(maxy, bb.cn + bb.x, 940, 990);
        }
        regionReader.J();
      }

      Hj boundingBox = region.d();

      double maxSide = maxx - minx + boundingBox.s;
      double maxVSide = maxy - miny + boundingBox.x;

      double maxRat = HHM.d(maxSide / MaximumGridSide, maxVSide / MaximumGridSide, 605, 559);

      return SC.Eb(Math.Floor(Math.Max(5d * maxRat + maxSide / MaximumGridSide, 5d * maxRat + maxVSide / MaximumGridSide)));
    }

    /// <summary>
    /// Finds a spot for the region on one of the segments: sizes the cells, rasterizes the other
    /// regions' obstacles and the region's padded obstacles, and lets the own grid search ring by
    /// ring for a candidate on a segment or a segment crossing that overlaps nothing. On success
    /// the region is moved by the grid's accumulated offset; null means no route, which both
    /// callers answer with PlaceRegion.
    /// </summary>
    private HqS.pUJ RouteRegion(HqS.pKX region, Hqo hints, Hqa segments, bool horizontalOnly)
    {
      Hj bb = region.d();
      // Saved so that the size computed for this region in adaptive mode can be put back at the
      // end.
      double previousGridSize = gridSize;

      if (adaptiveGridSize)
      {
        // Adaptive size: area of the region box padded by obstacleDistance on every side, divided
        // by 150, passed through HHM.n, FN.K and SC.Eb. Example: H 20 and B 40 with
        // obstacleDistance 15 give (20 + 30) * (40 + 30) / 150 = 3500 / 150 before those calls.
        gridSize = SC.Eb(FN.K(HHM.n((bb.H + 2 * obstacleDistance) * (((He)bb).B + 2 * obstacleDistance) / 150d, 427, 474), 520, 584));
      }
      // Combined through HHM.d with the drawing-wide estimate; PlaceRegion does the same step with
      // Math.Max.
      gridSize = HHM.d(gridSize, this.EstimateGridSize(region), 365, 287);

      if (hints != null)
      {
        // hints.Q(bb, gridSize) is called before the check so the hint sees the current cell size;
        // when hints are in force and hints.Q() then returns true, routing is abandoned.
        hints.Q(bb, gridSize);
        if (!ignoreHints && !hints.s && hints.Q())
        {
          return null;
        }
      }

      Ha centerC = new Ha(bb.U + 0.5 * bb.s, bb.cn + 0.5 * bb.x);

      // obstacles of the other regions
      ai foreignObstacles = CollectForeignObstacles(null, region);
      // The other regions' obstacles go in unpadded and without hint filtering; padding is applied
      // only to the own grid.
      HqS.pKV foreignGrid = CreateGrid(foreignObstacles, 0d);

      // obstacles of the region itself, enlarged by the obstacle distance
      ai ownObstacles = this.CollectOwnObstacles(region);
      double padding = obstacleDistance;
      double extraPadding;
      // One extra cell of padding is added when the segments' g flag is clear and moveRegions is
      // on, leaving room for the shift MoveToRoute applies after the whole-cell move.
      if (segments.g)
      {
        extraPadding = 0d;
      }
      else if (moveRegions)
      {
        extraPadding = gridSize;
      }
      else
      {
        extraPadding = 0d;
      }
      HqS.pKV ownGrid = CreateGrid(ownObstacles, padding + extraPadding);

      // translate to integer coordinates
      int centerGridX = SC.Eb(Hor.pOp.B(centerC.O / gridSize, 'ʂ', 748));
      // Region center in cell coordinates; the search centers the own grid on this point.
      int centerGridY = SC.Eb(Hor.pOp.B(centerC.l / gridSize, '\u008E', 224));
      // Ring step in cells from searchStep / gridSize, combined with 1 by HHM.d.
      int step = SC.Eb(HHM.d(1d, FN.K(searchStep / gridSize, 339, 275), 753, 643));

      int threshold = GetPathThreshold(hints);

      // Index 0 holds segments reachable within the threshold and is searched directly; index 1
      // holds segments within sight distance and only feeds the crossing list.
      ai[] segmentLists = CollectSegments(threshold, segments, centerGridX, centerGridY);

      ai crossings = FindCrossings(segmentLists[1]);

      bool countOverlaps;
      if (ignoreHints || (hints != null && hints.s))
      {
        countOverlaps = false;
      }
      else
      {
        // Overlap counting keeps the least-overlapping offset as a fallback; it is enabled when
        // the own grid has under 150 cells or cell sizes are adaptive, and off whenever hints are
        // ignored or have the s flag, so those cases need a position with no shared cell.
        countOverlaps = ownGrid.cbb * ownGrid.cbc < 150 || adaptiveGridSize;
      }

      HqS.pUJ result = ownGrid.w(foreignGrid, centerGridX, centerGridY, step, threshold, countOverlaps, hints, segmentLists[0], crossings, horizontalOnly);
      if (result != null)
      {
        // B() and L() hold the grid's total cell offset since it was built, so multiplying by
        // gridSize gives the move in graph units; e.g. (3, -2) cells at gridSize 10 move the
        // region by (30, -20).
        region.t(ownGrid.B() * gridSize, ownGrid.L() * gridSize);
      }

      // Adaptive mode puts the saved cell size back here.
      if (adaptiveGridSize)
      {
        gridSize = previousGridSize;
      }

      return result;
    }

    /// <summary>
    /// Splits the segments into two lists of cell-scaled pUm copies: those whose box meets the
    /// square of half-side threshold around the center, and those whose box meets the square of
    /// half-side sightDistance / gridSize. Only axis-parallel segments are accepted.
    /// </summary>
    private ai[] CollectSegments(int threshold, Hqa segments, int centerX, int centerY)
    {
      ai[] result = new ai[2];
      // segments within the path threshold
      result[0] = new ai();
      // segments within sight distance
      result[1] = new ai();

      // at most 100 segments of each orientation
      int horIndex = 0;
      // Each orientation's counter is incremented before the < 100 test, so the first 99 segments
      // of each kind in iteration order are kept and the rest are skipped.
      int verIndex = 0;

      SI segmentIterator = ((Sv)segments).g();
      while (segmentIterator.HasNext)
      {
        Hv pt = (Hv)segmentIterator.F();

        bool isInteresting = false;
        // Equal x at both ends means vertical; any other segment must have equal y, or an
        // exception is thrown.
        if (pt.j.m == pt.p.m)
        {
          ++verIndex;
          isInteresting = verIndex < 100;
        }
        else if (pt.j.t != pt.p.t)
        {
          throw new System.Exception("found non horizontal/vertical line segment!");
        }
        else
        {
          ++horIndex;
          isInteresting = horIndex < 100;
        }

        if (!isInteresting)
        {
          continue;
        }

        // The pUm keeps the source segment, which MoveToRoute later uses for exact coordinates.
        HqS.pUm segm = HqS.K(pt, this.gridSize);
        double minx = HHM.d(segm.j.O, segm.p.O, 379, 266);
        double maxx = HHM.d(segm.j.O, segm.p.O, 401, 483);
        double miny = HHM.d(segm.j.l, segm.p.l, 954, 971);
        double maxy = HHM.d(segm.j.l, segm.p.l, 958, 972);

        // An unlimited threshold accepts every segment without the box test.
        if (threshold >= int.MaxValue)
        {
          result[0].Add(segm);
        }
        else
        {
          // Example: center (20, 20) in cells and threshold 5 give the square 15..25; a segment
          // whose minx is 30 exceeds 25 and is out of reach.
          bool outOfReach = centerX - threshold > maxx || centerX + threshold < minx
            || centerY - threshold > maxy || centerY + threshold < miny;
          if (!outOfReach)
          {
            result[0].Add(segm);
          }
        }

        double sight = Hor.pOp.B(sightDistance / gridSize, '˷', 665);
        bool outOfSight = centerX - sight > maxx || centerX + sight < minx
          || centerY - sight > maxy || centerY + sight < miny;
        if (!outOfSight)
        {
          result[1].Add(segm);
        }
      }

      return result;
    }

    /// <summary>
    /// Builds pUJ crossing candidates from the given segments: the pKQ collector receives segment
    /// pairs in its M method, keeps those with a common point, and a() returns the list.
    /// </summary>
    private ai FindCrossings(ai segments)
    {
      HqS.pKQ collector = new HqS.pKQ();
      Hy.d(segments, collector);
      return collector.a();
    }

    /// <summary>
    /// Places the region at the first ring offset where its padded grid shares no cell with the
    /// other regions' grid, or with the fewest shared cells when overlaps are counted. Returns
    /// false when the hint check stops placement or no offset was accepted; the region moves only
    /// when an offset is accepted.
    /// </summary>
    private bool PlaceRegion(HqS.pKX region, Hqo hints)
    {
      double previousGridSize = gridSize;
      Hj bb = region.d();

      if (adaptiveGridSize)
      {
        gridSize = SC.Eb(FN.K(HHM.n((bb.H + 2 * obstacleDistance) * (((He)bb).B + 2 * obstacleDistance) / 150d, 446, 463), 166, 230));
      }
      // Never finer than the drawing-wide estimate.
      gridSize = Math.Max(gridSize, (double)this.EstimateGridSize(region));

      if (hints != null)
      {
        hints.Q(bb, gridSize);
        // Same hint gate as in RouteRegion; returning false leaves the region where it is.
        if (!ignoreHints && !hints.s && hints.Q())
        {
          return false;
        }
      }

      // we have to compute the center coordinates to make the search symmetric
      Ha centerC = new Ha(bb.U + 0.5 * bb.s, bb.cn + 0.5 * bb.x);

      // Unlike RouteRegion, foreign obstacles are limited to those meeting the hint box when hints
      // are given.
      ai foreignObstacles = CollectForeignObstacles(hints, region);
      HqS.pKV foreignGrid = CreateGrid(foreignObstacles, 0d);

      ai ownObstacles = this.CollectOwnObstacles(region);
      // Padding is only obstacleDistance here, since no MoveToRoute follows.
      HqS.pKV ownGrid = CreateGrid(ownObstacles, obstacleDistance);

      int centerGridX = SC.Eb(Hor.pOp.B(centerC.O / gridSize, '.', 64));
      int centerGridY = SC.Eb(Hor.pOp.B(centerC.l / gridSize, '̽', 851));
      int step = SC.Eb(HHM.d(1d, FN.K(searchStep / gridSize, 852, 788), 124, 14));

      int threshold = GetPathThreshold(hints);

      bool countOverlaps;
      if (ignoreHints || (hints != null && hints.s))
      {
        countOverlaps = false;
      }
      else
      {
        countOverlaps = ownGrid.cbb * ownGrid.cbc < 150 || adaptiveGridSize;
      }

      // A reports true for an offset found at a radius other than 0, or for the least-overlap
      // fallback.
      bool ok = ownGrid.A(foreignGrid, centerGridX, centerGridY, step, threshold, hints, countOverlaps);
      if (ok)
      {
        region.t(ownGrid.B() * gridSize, ownGrid.L() * gridSize);
      }
      else if (hints != null && (ignoreHints || hints.s))
      {
        // Retry for ignored or s-flagged hints: no hint cap on the radius, all foreign obstacles,
        // hints.a(false) set for the search and hints.a(true) restored afterwards, and no overlap
        // counting, so only a position without shared cells is accepted. A centers again relative
        // to the grid's current origin, so the retry starts from the same target.
        threshold = GetPathThreshold(null);
        foreignObstacles = CollectForeignObstacles(null, region);
        foreignGrid = CreateGrid(foreignObstacles, 0d);
        hints.a(false);
        ok = ownGrid.A(foreignGrid, centerGridX, centerGridY, step, threshold, hints, false);
        hints.a(true);
        if (ok)
        {
          region.t(ownGrid.B() * gridSize, ownGrid.L() * gridSize);
        }
      }

      if (adaptiveGridSize)
      {
        gridSize = previousGridSize;
      }

      return ok;
    }

    /// <summary>
    /// Scales a segment to cell coordinates by dividing each end by q, keeping the priority of a
    /// pUm source or 100 otherwise, and the source segment itself for later exact alignment.
    /// </summary>
    internal static HqS.pUm K(Hv f, double q)
    {
      int edgePriority = 100;
      if (f is HqS.pUm)
      {
        edgePriority = ((HqS.pUm)f).a();
      }

      Ha outerMost = f.j;
      Ha outerMost2 = f.p;
      Ha outerMostrounded = new Ha(
          SC.Eb(Hor.pOp.B(outerMost.O / q, 'ʄ', 746)),
          SC.Eb(Hor.pOp.B(outerMost.l / q, '϶', 920))
          );
      Ha outerMostrounded2 = new Ha(
          SC.Eb(Hor.pOp.B(outerMost2.O / q, '¶', 216)),
          SC.Eb(Hor.pOp.B(outerMost2.l / q, 'ƛ', 501))
          );

      return new HqS.pUm(outerMostrounded, outerMostrounded2, edgePriority, f);
    }

    /// <summary>
    /// Gathers obstacles of every region but the given one: labels unless ignoreLabels, edges
    /// unless ignoreEdges, nodes unless ignoreNodes. With a hint box, only obstacles whose f
    /// accepts that box are kept; for edges f tests each path segment rather than a whole box.
    /// </summary>
    private ai CollectForeignObstacles(Hqo hints, HqS.pKX region)
    {
      ai result = new ai();

      Hj hintBounds = hints == null ? null : hints.I;

      HI regionReader = cat.f();
      while (regionReader.m)
      {
        HqS.pKX other = (HqS.pKX)regionReader.G;
        if (other != region)
        {
          HI obstacleReader = other.c().f();
          while (obstacleReader.m)
          {
            HqS.pKG obstacle = (HqS.pKG)obstacleReader.G;
            // The checks form a chain: a label with labels ignored does not pass the edge or node
            // test, since its type is 2 or 3.
            if (!b() && obstacle.a())
            {
              if (hintBounds == null || obstacle.f(hintBounds))
              {
                result.Add(obstacle);
              }
            }
            else if (!g() && obstacle.O == 1)
            {
              if (hintBounds == null || obstacle.f(hintBounds))
              {
                result.Add(obstacle);
              }
            }
            else if (!o() && obstacle.O == 0)
            {
              if (hintBounds == null || obstacle.f(hintBounds))
              {
                result.Add(obstacle);
              }
            }
            obstacleReader.J();
          }
        }
        regionReader.J();
      }

      return result;
    }

    /// <summary>
    /// Same type filter as CollectForeignObstacles, over the given region's own obstacles and
    /// without a hint box.
    /// </summary>
    private ai CollectOwnObstacles(HqS.pKX region)
    {
      ai result = new ai();
      HI reader = region.c().f();
      while (reader.m)
      {
        HqS.pKG obstacle = (HqS.pKG)reader.G;
        if (!b() && obstacle.a())
        {
          result.Add(obstacle);
        }
        else if (!g() && obstacle.O == 1)
        {
          result.Add(obstacle);
        }
        else if (!o() && obstacle.O == 0)
        {
          result.Add(obstacle);
        }
        reader.J();
      }
      return result;
    }

    /// <summary>
    /// Rasterizes obstacles into a new pKV in two passes over the same list: the first finds the
    /// cell extent, the second marks cells. Edges are drawn segment by segment with X, nodes are
    /// widened by offset on every side when offset is positive, and other obstacles use their plain
    /// bounding box.
    /// </summary>
    private HqS.pKV CreateGrid(ai obstacles, double offset)
    {
      // bounding box for entire obstacle area
      int minX = System.Int32.MaxValue;
      int maxX = System.Int32.MinValue;
      int minY = System.Int32.MaxValue;
      int maxY = System.Int32.MinValue;

      // One rectangle object is reused for every obstacle's box in both passes.
      Hl.Xl wa = new Hl.Xl();

      HI boundsReader = obstacles.f();
      while (boundsReader.m)
      {
        HqS.pKG obstacle = (HqS.pKG)boundsReader.G;
        // Both end points of every path segment count toward the extent.
        if (obstacle.O == 1)
        {
          Hr segIter = graph.wD((HZ)obstacle.cba).jF();
          while (segIter.m)
          {
            Hv vp = segIter.W;
            minX = NI.AG.q(minX, SC.Eb(Hor.pOp.B(vp.j.O / gridSize, '=', 83)), 830, '͐');
            maxX = Hor.pOp.H(maxX, SC.Eb(Hor.pOp.B(vp.j.O / gridSize, '̂', 876)), 'ȃ', 622);
            minY = NI.AG.q(minY, SC.Eb(Hor.pOp.B(vp.j.l / gridSize, 'ʊ', 740)), 634, 'Ȕ');
            maxY = Hor.pOp.H(maxY, SC.Eb(Hor.pOp.B(vp.j.l / gridSize, '͆', 808)), 'K', 38);

            minX = NI.AG.q(minX, SC.Eb(Hor.pOp.B(vp.p.O / gridSize, 'Θ', 1014)), 792, 'Ͷ');
            maxX = Hor.pOp.H(maxX, SC.Eb(Hor.pOp.B(vp.p.O / gridSize, 'Ș', 630)), 'Ğ', 371);
            minY = NI.AG.q(minY, SC.Eb(Hor.pOp.B(vp.p.l / gridSize, 'ť', 267)), 43, 'E');
            maxY = Hor.pOp.H(maxY, SC.Eb(Hor.pOp.B(vp.p.l / gridSize, '\u007F', 17)), '\u0088', 229);
            segIter.J();
          }
        }
        else if (offset > 0 && obstacle.O == 0)
        {
          // Example: offset 15 turns a node box at (100, 50) of size 30 by 20 into (85, 35) of
          // size 60 by 50.
          Hj q = obstacle.BoundingBox;
          wa.P(q.M - offset, q.b_ - offset, ((He)q).B + 2d * offset, q.H + 2d * offset);

          minX = NI.AG.q(SC.Eb(Hor.pOp.B(wa.m / gridSize, 'ƥ', 459)), minX, 991, 'α');
          minY = NI.AG.q(SC.Eb(Hor.pOp.B(wa.t / gridSize, 'Ē', 380)), minY, 1000, 'Ά');
          maxX = Hor.pOp.H(SC.Eb(Hor.pOp.B((wa.m + wa.J) / gridSize, 'Ź', 279)), maxX, '\u0383', 1006);
          maxY = System.Math.Max(SC.Eb(Hor.pOp.B((wa.t + wa.cf) / gridSize, 'Ψ', 966)), maxY);
        }
        else
        {
          Hj wve = obstacle.BoundingBox;
          wa.P(wve.M, wve.b_, ((He)wve).B, wve.H);

          minX = NI.AG.q(SC.Eb(Hor.pOp.B(wa.m / gridSize, 'Ū', 260)), minX, 238, '\u0080');
          minY = NI.AG.q(SC.Eb(Hor.pOp.B(wa.t / gridSize, '̾', 848)), minY, 771, 'ͭ');
          maxX = Hor.pOp.H(SC.Eb(Hor.pOp.B((wa.m + wa.J) / gridSize, '\u0006', 104)), maxX, 'ή', 963);
          maxY = Hor.pOp.H(SC.Eb(Hor.pOp.B((wa.t + wa.cf) / gridSize, 'Ė', 376)), maxY, '|', 17);
        }

        boundsReader.J();
      }

      // keep a margin around the obstacles
      minX -= 2;
      // Margin of 2 cells on each side, so the grid is 4 cells larger than the obstacle extent in
      // each direction.
      minY -= 2;
      maxX += 2;
      maxY += 2;

      // The grid's origin starts at the padded extent, so absolute cell (x, y) is stored at (y -
      // minY) * width + (x - minX).
      HqS.pKV target = new HqS.pKV(this, minX, minY, maxX - minX, maxY - minY);

      HI obstacleReader = obstacles.f();
      while (obstacleReader.m)
      {
        HqS.pKG element = (HqS.pKG)obstacleReader.G;
        if (element.O == 1)
        {
          Hr vertices = graph.wD((HZ)element.cba).jF();
          while (vertices.m)
          {
            Hv vertexPair = vertices.W;
            X(target, vertexPair.j.O, vertexPair.j.l, vertexPair.p.O, vertexPair.p.l, gridSize);
            vertices.J();
          }
        }
        else if (offset > 0 && element.O == 0)
        {
          Hj bounds = element.BoundingBox;
          wa.P(bounds.M - offset, bounds.b_ - offset, ((He)bounds).B + 2d * offset, bounds.H + 2d * offset);

          // Padded nodes use Math.Floor for both corners and add 1 to the far corner, because L's
          // row loop excludes its end; e.g. y from 35 to 85 at gridSize 10 gives rows 3 through 8.
          target.L(SC.Eb(System.Math.Floor(wa.m / gridSize)), SC.Eb(System.Math.Floor(wa.t / gridSize)),
            1 + SC.Eb(System.Math.Floor((wa.m + wa.J) / gridSize)),
            1 + SC.Eb(System.Math.Floor((wa.t + wa.cf) / gridSize)));
        }
        else
        {
          Hj localBounds = element.BoundingBox;
          wa.P(localBounds.M, localBounds.b_, ((He)localBounds).B, localBounds.H);

          target.L(SC.Eb(Hor.pOp.B(wa.m / gridSize, '˚', 692)), SC.Eb(Hor.pOp.B(wa.t / gridSize, 'ǝ', 435)),
            1 + SC.Eb(Hor.pOp.B((wa.m + wa.J) / gridSize, 'ŷ', 281)), 1 + SC.Eb(Hor.pOp.B((wa.t + wa.cf) / gridSize, 'ǵ', 411)));
        }

        obstacleReader.J();
      }

      // Gap filling runs only when skipGapFilling is false.
      if (!skipGapFilling)
      {
        target.D();
      }

      return target;
    }

    /// <summary>
    /// Marks the cells a straight segment from (x1, y1) to (x2, y2) passes through, in cell units
    /// of cellSize. Nearly vertical or horizontal segments become one run one cell wide; others are
    /// walked along the axis with the larger change, which moves the other coordinate by less than
    /// one cell per step, so each step marks at most two cells.
    /// </summary>
    internal static void X(HqS.pKV grid, double x1, double y1, double x2, double y2, double cellSize)
    {
      double deltaX = x2 - x1;
      double deltaY = y2 - y1;

      // The tolerance starts at 0.1 and is divided by 10 once per decimal digit of 1 +
      // SC.Eb(SC.Eu(cellSize)); e.g. a value of 11 there divides twice, giving 0.001, before HHM.d
      // combines it with 0.00001.
      double epsilonX = 0.1;
      if (cellSize > 1d)
      {
        for (int digits = 1 + SC.Eb(SC.Eu(cellSize)); digits > 0; digits /= 10)
        {
          epsilonX /= 10d;
        }
      }
      epsilonX = HHM.d(epsilonX, 0.00001, 415, 494);

      double epsilonY = 0.1;
      if (cellSize > 1d)
      {
        for (int digits = 1 + SC.Eb(SC.Eu(cellSize)); digits > 0; digits /= 10)
        {
          epsilonY /= 10d;
        }
      }
      epsilonY = HHM.d(epsilonY, 0.00001, 552, 601);

      int startX = SC.Eb(Hor.pOp.B(x1 / cellSize, 'Ͷ', 792));
      int startY = SC.Eb(Hor.pOp.B(y1 / cellSize, '-', 67));
      int endX = SC.Eb(Hor.pOp.B(x2 / cellSize, '0', 94));
      int endY = SC.Eb(Hor.pOp.B(y2 / cellSize, 'Ǭ', 386));

      int cellsX = endX - startX;
      int cellsY = endY - startY;

      // Start and end in the same column, or an x change under the tolerance, is drawn as a column
      // run from startY to endY with the far end made exclusive by + 1.
      if (cellsX == 0 || HNu.pRD.J(deltaX, 'Ģ', 320) < epsilonX)
      {
        // vertical
        grid.L(startX, NI.AG.q(startY, endY, 923, 'ϵ'), startX + 1, Hor.pOp.H(startY, endY, '\u008E', 227) + 1);
        return;
      }

      // The same for rows when the y change is negligible.
      if (cellsY == 0 || HNu.pRD.J(deltaY, 'į', 333) < epsilonY)
      {
        // horizontal
        grid.L(NI.AG.q(startX, endX, 337, 'Ŀ'), startY, Hor.pOp.H(startX, endX, 'ΰ', 989) + 1, startY + 1);
        return;
      }

      // x changes more than y: walk columns; |slope| < 1 keeps the y change per column below one
      // cell.
      if (HNu.pRD.J(deltaX, 'ņ', 292) > HNu.pRD.J(deltaY, 'Ɣ', 502))
      {
        // one or two cells per column
        if (startX <= endX)
        {
          double slope = deltaY / deltaX;
          double currentY = y1;
          // nextY is y where the line reaches the right border of the start column; stepY is the y
          // change across one full column.
          double nextY = ((Hor.pOp.B(x1 / cellSize, 'ʞ', 752) + 1d) * cellSize - x1) * slope + y1;
          double stepY = cellSize * slope;

          int column = startX;
          // Each column marks the row at its entry and, if different, the row at its exit; the end
          // column is handled after the loop.
          while (column < endX)
          {
            int fromRow = SC.Eb(Hor.pOp.B(currentY / cellSize, 'Ɯ', 498));
            int toRow = SC.Eb(Hor.pOp.B(nextY / cellSize, '̉', 871));
            grid.w(column, fromRow, true);
            if (fromRow != toRow)
            {
              grid.w(column, toRow, true);
            }

            currentY = nextY;
            nextY += stepY;
            column++;
          }

          // last point
          int lastRow = SC.Eb(Hor.pOp.B(currentY / cellSize, 'Ƅ', 490));
          // The end column gets the row reached by the walk and, if that differs, the end cell
          // itself, so the segment's end point is covered.
          grid.w(endX, lastRow, true);
          if (lastRow != endY)
          {
            grid.w(endX, endY, true);
          }
        }
        else
        {
          // startX greater than endX: the same walk runs from (x2, y2) so columns still increase.
          double slope = deltaY / deltaX;
          double currentY = y2;
          double nextY = ((Hor.pOp.B(x2 / cellSize, 'ʩ', 711) + 1d) * cellSize - x2) * slope + y2;
          double stepY = cellSize * slope;

          int column = endX;
          while (column < startX)
          {
            int fromRow = SC.Eb(Hor.pOp.B(currentY / cellSize, 'Ȩ', 582));
            int toRow = SC.Eb(Hor.pOp.B(nextY / cellSize, 'ʅ', 747));
            grid.w(column, fromRow, true);
            if (fromRow != toRow && column < startX)
            {
              grid.w(column, toRow, true);
            }

            currentY = nextY;
            nextY += stepY;
            column++;
          }

          // last point
          int lastRow = SC.Eb(Hor.pOp.B(currentY / cellSize, 'ɴ', 538));
          grid.w(startX, lastRow, true);
          if (lastRow != startY)
          {
            grid.w(startX, startY, true);
          }
        }
      }
      else
      {
        // one or two cells per row
        if (startY <= endY)
        {
          // y changes at least as much as x: the same scheme with rows and columns swapped.
          double slope = deltaX / deltaY;
          double currentX = x1;
          double nextX = ((System.Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
          double stepX = cellSize * slope;

          int row = startY;
          while (row < endY)
          {
            int fromColumn = SC.Eb(Hor.pOp.B(currentX / cellSize, 'Ȉ', 614));
            int toColumn = SC.Eb(Hor.pOp.B(nextX / cellSize, 'ϟ', 945));
            grid.w(fromColumn, row, true);
            if (fromColumn != toColumn)
            {
              grid.w(toColumn, row, true);
            }

            currentX = nextX;
            nextX += stepX;
            row++;
          }

          // last point
          int lastColumn = SC.Eb(Hor.pOp.B(currentX / cellSize, '\u008F', 225));
          grid.w(lastColumn, endY, true);
          if (lastColumn != endX)
          {
            grid.w(endX, endY, true);
          }
        }
        else
        {
          // startY greater than endY: walks from (x2, y2) so rows still increase.
          double slope = deltaX / deltaY;
          double currentX = x2;
          double nextX = ((Hor.pOp.B(y2 / cellSize, 'ʱ', 735) + 1d) * cellSize - y2) * slope + x2;
          double stepX = cellSize * slope;

          int row = endY;
          while (row < startY)
          {
            int fromColumn = SC.Eb(System.Math.Floor(currentX / cellSize));
            int toColumn = SC.Eb(System.Math.Floor(nextX / cellSize));
            grid.w(fromColumn, row, true);
            if (fromColumn != toColumn)
            {
              grid.w(toColumn, row, true);
            }

            currentX = nextX;
            nextX += stepX;
            row++;
          }

          // last point
          int lastColumn = SC.Eb(Hor.pOp.B(currentX / cellSize, 'ĕ', 379));
          grid.w(lastColumn, startY, true);
          if (lastColumn != startX)
          {
            grid.w(startX, startY, true);
          }
        }
      }
    }

    /// <summary>
    /// Orders crossings by their segment lists' i, passed as (second, first) so that key runs
    /// opposite to the priority key, which is passed as (first, second) and only breaks ties.
    /// </summary>
    private sealed class SegmentCountComparer : System.Collections.IComparer
    {
      public SegmentCountComparer()
      {
      }

      public int Compare(object obj, object obj2)
      {
        int num = HM.E(((HqS.pUJ)obj2).O.i, ((HqS.pUJ)obj).O.i);

        if (num != 0)
        {
          return num;
        }

        return HM.E(((HqS.pUJ)obj).l, ((HqS.pUJ)obj2).l);
      }
    }

    internal sealed partial class pUJ
    {
      internal readonly int P; // x - midpoint
      internal readonly int o; // y - midpoint
      /// <summary>
      /// Priority: the segment's priority for a ring candidate, the sum of both segments'
      /// priorities for a crossing.
      /// </summary>
      internal readonly int l;

      /// <summary>
      /// Coordinates pass through SC.Eb into the int fields; the private constructor is shared by
      /// the one-segment and two-segment forms.
      /// </summary>
      private pUJ(Ha midpoint, int priority)
      {
        this.P = SC.Eb(midpoint.O);
        this.o = SC.Eb(midpoint.l);
        this.l = priority;

        // O lists the one or two segments behind the point; the comparers read O.i, and
        // MoveToRoute aligns with each entry.
        this.O = new ai();
      }

      internal pUJ(Ha midpoint, int priority, HqS.pUm h)
          : this(midpoint, priority)
      {
        O.Add(h);
      }

      internal pUJ(Ha midpoint, int priority, HqS.pUm h, HqS.pUm h1)
          : this(midpoint, priority)
      {
        O.Add(h);
        O.Add(h1);
      }
    }

    /// <summary>
    /// Segment in cell coordinates with a priority and, when built by K, the graph-unit segment it
    /// was scaled from.
    /// </summary>
    internal sealed class pUm : Hv
    {
      private readonly int priority;
      private readonly Hv original;

      internal pUm(Ha first, Ha second, int weight)
          : base(first, second)
      {
        original = null;
        priority = weight;
      }

      internal pUm(Ha first, Ha second, int weight, Hv source)
          : base(first, second)
      {
        this.priority = weight;
        this.original = source;
      }

      /// <summary>
      /// Horizontal means both end points share the l coordinate.
      /// </summary>
      public override bool IsHorizontal
      {
        get
        {
          return this.j.l == this.p.l;
        }
      }

      public int a()
      {
        return priority;
      }

      public Hv b()
      {
        return original;
      }

      public override string ToString()
      {
        return this.j + " " + this.p + " priority: " + priority;
      }

      /// <summary>
      /// Equality checks the type, the priority and both end points in order; the source segment is
      /// not compared.
      /// </summary>
      public override bool Equals(Object obj)
      {
        if (object.ReferenceEquals(this, obj)) return true;
        if (obj == null || GetType() != obj.GetType()) return false;

        HqS.pUm other = (HqS.pUm)obj;

        if (((this.priority != other.priority) || !HHM.X<object, object>(this.j, other.j, 540, 621)))
        {
          return false;
        }

        if (!HHM.X<object, object>(this.p, other.p, 74, 59)) return false;
        return true;
      }

      /// <summary>
      /// Uses the same three fields as Equals, combined with the factor 31, so equal segments hash
      /// alike.
      /// </summary>
      public override int GetHashCode()
      {
        int result = this.priority;
        result = 31 * result + HuT.t<object>(this.j, 457, 'ǭ');
        result = 31 * result + HuT.t<object>(this.p, 484, 'ǀ');
        return result;
      }

      /// <summary>
      /// Shared SegmentOrderComparer instance.
      /// </summary>
      internal static readonly System.Collections.IComparer Q = new SegmentOrderComparer();
    }

    /// <summary>
    /// Ranks candidate points: by distance band from center, then by the segment lists' i with the
    /// arguments swapped, then by priority. Without a center every distance is 0, so all points
    /// share one band and only the other two keys decide.
    /// </summary>
    internal sealed class pUz : System.Collections.IComparer, HM.GX
    {
      private Ha center;
      private readonly HqS router;

      internal pUz(HqS p)
      {
        router = p;
        center = null;
      }

      internal pUz(HqS p, double q, double r)
      {
        router = p;
        center = new Ha(q, r);
      }

      public int Compare(Object o1, Object o2)
      {
        // Band width is 50 graph units expressed in cells; e.g. gridSize 10 gives 5 cells, so
        // distances 2 and 12 are divided to 0.4 and 2.4 before the band conversion.
        double bucketSize = 50d / router.gridSize;

        HqS.pUJ first = (HqS.pUJ)o1;
        HqS.pUJ second = (HqS.pUJ)o2;

        double firstDistance = center != null ? Ha.M(center.O, center.l, (double)first.P, (double)first.o) : 0d;
        double secondDistance = center != null ? Ha.M(center.O, center.l, (double)second.P, (double)second.o) : 0d;

        int c1 = SC.Eb(Hor.pOp.B(firstDistance / bucketSize, 'ņ', 296));
        int c2 = SC.Eb(Hor.pOp.B(secondDistance / bucketSize, 'ϸ', 918));

        if (c1 < c2)
        {
          return -1;
        }
        if (c1 > c2)
        {
          return 1;
        }

        int zt = HM.E(second.O.i, first.O.i);
        if (zt != 0)
        {
          return zt;
        }
        // tie-break by priority
        return HM.E(first.l, second.l);
      }
    }

    internal sealed partial class pKQ : Hy.Xw
    {
      /// <summary>
      /// Called with a pair of segments; a common point from Hv.G becomes a two-segment pUJ whose
      /// priority is the sum of both, while a null result adds nothing.
      /// </summary>
      public void M(Object left, Object right)
      {
        HqS.pUm seg1 = (HqS.pUm)left;
        HqS.pUm seg2 = (HqS.pUm)right;

        int priority = seg1.a() + seg2.a();

        // common point of both segments
        Ha crossing = Hv.G(seg1, seg2);

        if (crossing != null)
        {
          caz.Add(new HqS.pUJ(crossing, priority, seg1, seg2));
        }
      }

      public ai a()
      {
        return caz;
      }

      public pKQ()
      {
        this.caz = new ai();
      }
    }

    /// <summary>
    /// Puts segments whose F is set before those without, and otherwise orders by ascending
    /// priority.
    /// </summary>
    private sealed class SegmentOrderComparer : System.Collections.IComparer
    {
      public int Compare(Object o1, Object o2)
      {
        HqS.pUm c1 = (HqS.pUm)o1;
        HqS.pUm c2 = (HqS.pUm)o2;

        if (c1.F && !c2.F)
        {
          // precedes
          return -1;
        }
        if (c2.F && !c1.F)
        {
          // follows
          return 1;
        }

        int ca = c1.a();
        int cb = c2.a();

        return (ca < cb) ? -1 : (ca == cb) ? 0 : 1;
      }

      public SegmentOrderComparer()
      {
      }
    }

    internal sealed partial class pKX
    {
      /// <summary>
      /// Fixed regions are never moved by the loops in O and s, only used as obstacles.
      /// </summary>
      private bool isFixed;
      private object id;

      private readonly HqS router;

      /// <summary>
      /// Region made of the given nodes; the node set is copied into the regionNodes lookup so
      /// edges can be tested for having both ends inside.
      /// </summary>
      internal pKX(HqS p, object regionId, SS nodes, bool fixedRegion, HF edgeFilter)
      {
        router = p;
        id = regionId;
        H = nodes;
        isFixed = fixedRegion;
        Sa regionNodes = oq.u();
        So nodeCursor = nodes.D();
        while (nodeCursor.m)
        {
          SN node = nodeCursor.w;
          regionNodes.V(node, true);
          nodeCursor.J();
        }

        // Obstacles are collected once here; later moves translate these same objects.
        CollectObstacles(regionNodes, edgeFilter);
      }

      /// <summary>
      /// Fills D with one type-0 obstacle per node, then one type-1 obstacle per edge whose both
      /// ends are region nodes and which edgeFilter accepts, or any such edge when the filter is
      /// null, followed by one type-3 obstacle per label of that edge.
      /// </summary>
      private void CollectObstacles(HF regionNodes, HF edgeFilter)
      {
        D = new ai();
        // Edges adjacent to the region's nodes, each added once through the visited map, since an
        // edge between two region nodes is reached from both ends.
        SW adjacentEdges = new SW();
        SB visited = oq.h();

        // the nodes and their adjacent edges
        So nodes = H.D();
        while (nodes.m)
        {
          SN node = nodes.w;
          SH n = node.pe();
          while (n.m)
          {
            HZ e = n.s;
            if (!visited.V(e))
            {
              adjacentEdges.Add(e);
              visited.V(e, true);
            }
            n.J();
          }

          D.Add(new HqS.pKG(router, node, node, 0));
          nodes.J();
        }

        // the edges inside the region and their labels
        SH edges = adjacentEdges.u();
        while (edges.m)
        {
          HZ e = edges.s;
          if ((edgeFilter == null || edgeFilter.V(e)) && regionNodes.V(e.j) && regionNodes.V(e.L))
          {
            D.Add(new HqS.pKG(router, e, e, 1));
            // Labels are fetched from the graph through gc when the region is built.
            Po[] labels = router.graph.gc(e);
            for (int i = 0; i < labels.Length; i++)
            {
              D.Add(new HqS.pKG(router, labels[i], e, 3));
            }
          }
          edges.J();
        }
      }

      /// <summary>
      /// Moves every obstacle by (p, q) in graph units; a zero move returns at once. pKG.Y moves
      /// nodes and edge bends and changes nothing for label obstacles.
      /// </summary>
      public void t(double p, double q)
      {
        if (p == 0 && q == 0)
        {
          return;
        }

        HI i = D.f();

        while (i.m)
        {
          HqS.pKG node = (HqS.pKG)i.G;
          node.Y(p, q);
          i.J();
        }
      }

      /// <summary>
      /// Box enclosing all obstacle boxes, computed on each call so it reflects earlier moves.
      /// </summary>
      public Hj d()
      {
        double minX = Double.MaxValue;
        double minY = Double.MaxValue;
        double maxX = Double.MinValue;
        double maxY = Double.MinValue;

        HI reader = D.f();
        while (reader.m)
        {
          HqS.pKG node = (HqS.pKG)reader.G;
          Hj nodebb = node.BoundingBox;
          minX = HHM.d(minX, nodebb.U, 250, 139);
          minY = HHM.d(minY, nodebb.cn, 719, 702);
          maxX = HHM.d(maxX, nodebb.U + nodebb.s, 571, 585);
          maxY = HHM.d(maxY, nodebb.cn + nodebb.x, 155, 233);
          reader.J();
        }

        Hj bb = new Hj(minX, minY, maxX - minX, maxY - minY);
        return bb;
      }

      public object a()
      {
        return id;
      }

      public bool b()
      {
        return this.isFixed;
      }

      public SS e()
      {
        return H;
      }

      public ai c()
      {
        return D;
      }
    }

    /// <summary>
    /// One obstacle: cba is the graph item, b its owner, and O its type: 0 node, 1 edge, 2 node
    /// label, 3 edge label, as the BoundingBox branches show.
    /// </summary>
    internal sealed class pKG : HX
    {
      internal object cba;
      internal object b;
      internal sbyte O;
      private readonly HqS router;

      internal pKG(HqS p, object q, object r, sbyte t)
      {
        this.router = p;
        this.cba = q;
        this.b = r;
        this.O = t;
      }

      /// <summary>
      /// True for the two label types.
      /// </summary>
      public bool a()
      {
        return O == 2 || O == 3;
      }

      /// <summary>
      /// Applies a move: an edge's bends are rebuilt shifted by (p, q) and written back with W, a
      /// node's location is shifted through E; label types are not changed here.
      /// </summary>
      public void Y(double p, double q)
      {
        if (O == 1)
        {
          SG path = router.graph.wN((HZ)cba);
          ai bends = new ai();
          HT points = path.w();
          while (points.m)
          {
            Ha ef = points.q;
            bends.Add(new Ha(ef.O + p, ef.l + q));
            points.J();
          }

          router.graph.W((HZ)cba, bends);
        }
        else if (O == 0)
        {
          Ha location = router.graph.wc((SN)cba);
          router.graph.E((SN)cba, new Ha(location.O + p, location.l + q));
        }
      }

      /// <summary>
      /// Box of the obstacle in graph units: an edge spans all points of its path, a label asks its
      /// model for the box given the current owner geometry, and a node uses its layout's four
      /// values.
      /// </summary>
      public Hj BoundingBox
      {
        get
        {
          if (O == 1)
          {
            // edge path
            double minX = Double.MaxValue;
            double minY = Double.MaxValue;
            double maxX = Double.MinValue;
            double maxY = Double.MinValue;

            SG path = router.graph.wD((HZ)cba);
            HT points = path.w();
            while (points.m)
            {
              Ha point = points.q;
              minX = HHM.d(minX, point.O, 994, 915);
              minY = HHM.d(minY, point.l, 153, 232);
              maxX = HHM.d(maxX, point.O, 768, 882);
              maxY = HHM.d(maxY, point.l, 953, 971);

              points.J();
            }

            return new Hj(minX, minY, maxX - minX, maxY - minY);
          }
          else if (O == 3)
          {
            // edge label
            HZ edge = (HZ)b;
            Po label = (Po)cba;
            // Edge-label box from its model parameter, the edge path and the layouts of both end
            // nodes, so it follows any move of the edge or its end nodes.
            SP box = label.y.F(label.x.O, router.graph.gX(edge), router.graph.gU(edge.j), router.graph.gU(edge.L), label.c);
            return box.K;
          }
          else if (O == 2)
          {
            // node label
            SN node = (SN)b;
            NS label = (NS)cba;
            SP box = label.m.M(label.x.O, router.graph.gU(node), label.c);
            return box.K;
          }
          else
          {
            oX layout = router.graph.gU(cba);
            return new Hj(layout.G, layout.j, layout.P, layout.V);
          }
        }
      }

      /// <summary>
      /// Tests whether the obstacle meets h: an edge checks each path segment with ge and stops at
      /// the first that returns true; every other type uses Hj.k with its box.
      /// </summary>
      public bool f(Hj h)
      {
        if (O == 1)
        {
          // only the path segments
          SG path = router.graph.wD((HZ)cba);

          Hr segments = path.jF();
          while (segments.m)
          {
            Hv segment = segments.W;

            if (segment.ge(h))
            {
              return true;
            }

            segments.J();
          }

          return false;
        }

        return Hj.k(h, BoundingBox);
      }
    }

    /// <summary>
    /// Bit grid of obstacle cells with a movable origin: l and cbd are the origin in absolute cell
    /// coordinates, cbb and cbc the width and height, M and q the offset accumulated since
    /// construction, and bestOverlap with bestOffsetX/Y the least-overlap fallback of the current
    /// search.
    /// </summary>
    internal sealed class pKV
    {
      internal int cbb;
      internal int cbc;
      internal int l;
      internal int cbd;
      internal int M;
      internal int q;
      /// <summary>
      /// Row-major storage: absolute cell (x, y) is at (y - cbd) * cbb + (x - l), so moving the
      /// origin moves all cells without touching the bits.
      /// </summary>
      private MW cells;
      private int bestOverlap;
      private int bestOffsetX;
      private int bestOffsetY;

      private readonly HqS router;

      internal pKV(HqS p, int obstaclePositionX, int obstaclePositionY, int width_c, int height_d)
      {
        router = p;
        cbb = width_c;
        cbc = height_d;
        l = obstaclePositionX;
        M = 0;
        cbd = obstaclePositionY;
        q = 0;
        cells = new MW(width_c * height_d);
      }

      internal int B()
      {
        return M;
      }

      internal int L()
      {
        return q;
      }

      /// <summary>
      /// Fills rows y1 to y2 - 1 with the column range x1..x2 through r.
      /// </summary>
      internal void L(int x1, int y1, int x2, int y2)
      {
        for (int y = y1; y < y2; y++)
        {
          r(x1, x2, y, true);
        }
      }

      /// <summary>
      /// Closes holes: a cell that lies between the first and last set cell of its row and also
      /// between the first and last set cell of its column is filled. Example: a ring of eight set
      /// cells around one empty cell has that cell inside both spans, so it is filled.
      /// </summary>
      internal void D()
      {
        // Initial values cbb and -1 mark a row with no set cell, so its column loop does not run.
        int[] rowMin = new int[cbc];
        int[] rowMax = new int[cbc];
        int[] columnMin = new int[cbb];
        int[] columnMax = new int[cbb];

        for (int row = 0; row < rowMin.Length; row++)
        {
          rowMin[row] = cbb;
          rowMax[row] = -1;
        }

        for (int column = 0; column < columnMin.Length; column++)
        {
          columnMin[column] = cbc;
          columnMax[column] = -1;
        }

        // extent of the set cells per row and per column
        int position = cells.Lx(0);
        // Walks the positions returned by cells.Lx from 0 until it gives a negative value, turning
        // each into x = position % cbb and y = position / cbb.
        while (position >= 0)
        {
          int x = position % cbb;
          int y = position / cbb;

          rowMin[y] = NI.AG.q(rowMin[y], x, 210, '¼');
          columnMin[x] = NI.AG.q(columnMin[x], y, 130, 'ì');

          rowMax[y] = Hor.pOp.H(rowMax[y], x, 'ʼ', 721);
          columnMax[x] = Hor.pOp.H(columnMax[x], y, 'ʽ', 720);

          position = cells.Lx(position + 1);
        }

        // close the gaps where rows and columns overlap
        int rowOffset = 0;
        for (int row = 0; row < cbc; row++)
        {
          for (int column = rowMin[row]; column < rowMax[row]; column++)
          {
            // Columns whose span does not include this row are left alone.
            if (columnMin[column] > row || columnMax[column] < row)
            {
              continue;
            }

            // Extends the run over neighbouring columns whose span also covers the row, then hands
            // the run to cells.C.
            int end = column + 1;
            while (columnMin[end] <= row && columnMax[end] >= row)
            {
              end++;
            }

            cells.C(rowOffset + column, rowOffset + end);
          }

          rowOffset += cbb;
        }
      }

      /// <summary>
      /// Route search: centers the grid on the target and tries rings of growing radius through
      /// y(); the first ring with a fitting candidate ends the search. A fitting spot can be
      /// replaced by a segment crossing that ranks before it and lies close enough. When no ring
      /// fits and overlaps are counted, the least-overlap offset is applied.
      /// </summary>
      internal HqS.pUJ w(HqS.pKV obstacles, int targetX, int targetY, int step, int threshold, bool countOverlaps, Hqo hints, ai segments, ai crossings, bool horizontalOnly)
      {
        bestOverlap = System.Int32.MaxValue;
        bestOffsetX = 0;
        bestOffsetY = 0;

        // node positions to center from upper left corner
        int halfCellWidth = l + cbb / 2;
        int halfCellHeight = cbd + cbc / 2;

        // Moves the grid so that its center column and row, l + cbb / 2 and cbd + cbc / 2, land on
        // the target.
        n(targetX - halfCellWidth, targetY - halfCellHeight);

        // Recomputed after the move; these now give the target cell used by y() and the distance
        // checks.
        halfCellWidth = l + cbb / 2;
        halfCellHeight = cbd + cbc / 2;

        HqS.pUJ best = null;
        // Rings run from 0 in steps of step cells, stopping before threshold.
        for (int radius = 0; radius < threshold; radius += step)
        {
          // Once the time limit is reached, the loop is left, so the fallback below still runs.
          if (!router.w())
          {
            break;
          }

          best = this.y(obstacles, radius, hints, segments, countOverlaps, horizontalOnly);
          if (best == null)
          {
            continue;
          }

          // Distance from the grid center to the found candidate, passed through HHM.n.
          double bestDistance = HHM.n((halfCellWidth - best.P) * (halfCellWidth - best.P) + (halfCellHeight - best.o) * (halfCellHeight - best.o), 520, 633);
          if (crossings != null && !crossings.g)
          {
            // try the crossings of the segments close to the found position
            int dx = halfCellWidth - best.P;
            int dy = halfCellHeight - best.o;

            // Temporarily moves the grid to the found candidate so crossing offsets are tried from
            // there; the move is undone below if no crossing fits.
            l += dx;
            cbd += dy;
            M += dx;
            q += dy;

            // Crossings are sorted again around the grid center for this search.
            System.Collections.IComparer comparer = new HqS.pUz(router, halfCellWidth, halfCellHeight);
            crossings.Hq(comparer);

            HI it = crossings.f();
            while (it.m)
            {
              HqS.pUJ cPath = (HqS.pUJ)it.G;
              // A crossing is accepted when it ranks before the found candidate, lies closer than
              // the HHM.d combination of sight distance in cells and bestDistance or within 15
              // graph units of the candidate, and the grid fits there.
              if (comparer.Compare(cPath, best) < 0
                  && (Ha.M(halfCellWidth, halfCellHeight, cPath.P, cPath.o) < HHM.d(router.sightDistance / router.gridSize, bestDistance, 611, 529)
                      || Ha.M(best.P, best.o, cPath.P, cPath.o) < 15d / router.gridSize)
                  && this.TryOffset(obstacles, cPath.P - halfCellWidth, cPath.o - halfCellHeight, hints, countOverlaps))
              {
                return cPath;
              }

              it.J();
            }

            l -= dx;
            cbd -= dy;
            M -= dx;
            q -= dy;
          }

          // A fit found at radius 0 is reported as null; otherwise the ring candidate is returned.
          return radius == 0 ? null : best;
        }

        // Without overlap counting there is no fallback.
        if (!countOverlaps)
        {
          return null;
        }

        // Applies the offset with the fewest shared cells found in any ring.
        l += bestOffsetX;
        cbd += bestOffsetY;

        M += bestOffsetX;
        q += bestOffsetY;

        return best;
      }

      /// <summary>
      /// Free placement search: centers the grid on the target and tries the midpoint-circle
      /// offsets of each ring through i() until one fits. Returns false when the fit is at radius
      /// 0, or when nothing fits and overlaps are not counted; with overlap counting and no fit it
      /// applies the least-overlap offset and returns true.
      /// </summary>
      internal bool A(HqS.pKV obstacles, int targetX, int targetY, int step, int threshold, Hqo hints, bool countOverlaps)
      {
        bestOverlap = System.Int32.MaxValue;
        bestOffsetX = 0;
        bestOffsetY = 0;

        // node positions to center from upper left corner
        int halfCellWidth = l + cbb / 2;
        int halfCellHeight = cbd + cbc / 2;

        n(targetX - halfCellWidth, targetY - halfCellHeight);

        for (int radius = 0; radius < threshold; radius += step)
        {
          // After the time limit, w() is false and the loop is left, so the search falls through
          // to the fallback below.
          if (!router.w())
          {
            break;
          }
          // Offsets are relative to the centered origin, so (0, 0) is the target itself.
          if (i(obstacles, 0, 0, radius, hints, countOverlaps))
          {
            return radius != 0;
          }
        }

        if (!countOverlaps)
        {
          return false;
        }

        l += bestOffsetX;
        cbd += bestOffsetY;

        M += bestOffsetX;
        q += bestOffsetY;
        return true;
      }

      /// <summary>
      /// Ring candidates on segments: at radius 0 the grid center itself when a segment's Q accepts
      /// it; otherwise the points where each segment's line meets a circle of that radius, kept if
      /// the segment's Q accepts them. Candidates are sorted by pUz and the first that fits is
      /// returned.
      /// </summary>
      internal HqS.pUJ y(HqS.pKV obstacles, int radius, Hqo hints, ai segments, bool countOverlaps, bool horizontalOnly)
      {
        int halfCellWidth = l + cbb / 2;
        int halfCellHeight = cbd + cbc / 2;

        if (radius == 0)
        {
          HI reader = segments.f();
          while (reader.m)
          {
            HqS.pUm edge = (HqS.pUm)reader.G;
            // With horizontalOnly set, only segments whose F is true take part.
            if (!horizontalOnly || edge.F)
            {
              Ha center = new Ha(halfCellWidth, halfCellHeight);
              if (edge.Q(center) && this.TryOffset(obstacles, 0, 0, hints, countOverlaps))
              {
                return new HqS.pUJ(center, edge.a(), edge);
              }
            }
            reader.J();
          }

          return null;
        }

        // crossings of the segments with the circle around the center
        HBo circle = new HBo(new Ha(halfCellWidth, halfCellHeight), radius);
        // Candidates from all segments are collected before testing, so the test order comes from
        // pUz and not from the segment list.
        ai candidates = new ai();
        HI segmentReader = segments.f();
        while (segmentReader.m)
        {
          HqS.pUm edge = (HqS.pUm)segmentReader.G;
          if (!horizontalOnly || edge.F)
          {
            // Segments with differing x ends are intersected with the circle at their y through
            // aJ, the others at their x through D.
            Ha[] points = edge.j.m != edge.p.m ? circle.aJ(edge.j.t) : circle.D(edge.j.m);
            if (points != null)
            {
              for (int i = 0; i < points.Length; i++)
              {
                if (edge.Q(points[i]))
                {
                  candidates.Add(new HqS.pUJ(points[i], edge.a(), edge));
                }
              }
            }
          }
          segmentReader.J();
        }

        // No center is given, so all candidates share one band and are ordered by segment count,
        // then priority.
        System.Collections.IComparer cmp = new HqS.pUz(this.router);
        candidates.Hq(cmp);
        HI candidateReader = candidates.f();
        while (candidateReader.m)
        {
          HqS.pUJ candidate = (HqS.pUJ)candidateReader.G;
          // The offset is the candidate point minus the grid center, in cells.
          if (this.TryOffset(obstacles, candidate.P - halfCellWidth, candidate.o - halfCellHeight, hints, countOverlaps))
          {
            return candidate;
          }

          candidateReader.J();
        }

        return null;
      }

      /// <summary>
      /// Tries the points of one ring around (centerX, centerY) with the midpoint circle method,
      /// eight symmetric points per step, returning at the first offset that fits. Example: radius
      /// 2 tries (±2, 0) and (0, ±2), then error goes from 4 to 2 and (±1, ±1) are tried, after
      /// which dy becomes 2 and the loop ends.
      /// </summary>
      internal bool i(HqS.pKV obstacles, int centerX, int centerY, int radius, Hqo hints, bool countOverlaps)
      {
        if (radius == 0)
        {
          return TryOffset(obstacles, centerX, centerY, hints, countOverlaps);
        }

        // midpoint circle
        int dx = radius;
        int dy = 0;
        int limit = radius * radius;
        int error = limit;
        while (dx >= dy)
        {
          if (TryOffset(obstacles, centerX + dx, centerY + dy, hints, countOverlaps)
              || TryOffset(obstacles, centerX + dx, centerY - dy, hints, countOverlaps)
              || TryOffset(obstacles, centerX - dx, centerY + dy, hints, countOverlaps)
              || TryOffset(obstacles, centerX - dx, centerY - dy, hints, countOverlaps)
              || TryOffset(obstacles, centerX + dy, centerY + dx, hints, countOverlaps)
              || TryOffset(obstacles, centerX + dy, centerY - dx, hints, countOverlaps)
              || TryOffset(obstacles, centerX - dy, centerY + dx, hints, countOverlaps)
              || TryOffset(obstacles, centerX - dy, centerY - dx, hints, countOverlaps))
          {
            return true;
          }

          // When error is at least radius², the next point steps diagonally to (dx - 1, dy + 1);
          // otherwise only dy grows.
          if (error >= limit)
          {
            error += 2 - 2 * dx + 2 * dy;
            dx--;
            dy++;
          }
          else
          {
            error += 1 + 2 * dy;
            dy++;
          }
        }

        return false;
      }

      /// <summary>
      /// Tests the grid moved by (dx, dy) from its current origin. A success leaves the grid there
      /// and adds the offset to M and q; a failure restores the origin.
      /// </summary>
      private bool TryOffset(HqS.pKV obstacles, int dx, int dy, Hqo hints, bool countOverlaps)
      {
        // Grid center after the offset, checked against the hint first.
        Ha pt = new Ha(dx + l + cbb * 0.5d, dy + cbd + cbc * 0.5d);

        if (hints != null && !hints.a(pt))
        {
          return false;
        }

        if (!countOverlaps)
        {
          return TryOffsetWithoutOverlap(obstacles, dx, dy);
        }

        l += dx;
        cbd += dy;

        // Each counted try may become the fallback; only zero overlap is accepted as a fit.
        int overlap = CountOverlaps(obstacles);
        if (overlap < bestOverlap)
        {
          bestOverlap = overlap;
          bestOffsetX = dx;
          bestOffsetY = dy;
        }

        if (overlap == 0)
        {
          M += dx;
          q += dy;
          return true;
        }

        l -= dx;
        cbd -= dy;
        return false;
      }

      /// <summary>
      /// Exact test without counting: any shared set cell rejects the offset.
      /// </summary>
      private bool TryOffsetWithoutOverlap(HqS.pKV obstacles, int dx, int dy)
      {
        this.l += dx;
        this.cbd += dy;

        if (!B(obstacles))
        {
          this.M += dx;
          this.q += dy;
          return true;
        }

        this.l -= dx;
        this.cbd -= dy;
        return false;
      }

      /// <summary>
      /// Counts cells set in both grids within their common rectangle; the cost grows with that
      /// area.
      /// </summary>
      private int CountOverlaps(HqS.pKV obstacles)
      {
        int startX = Hor.pOp.H(this.l, obstacles.l, '̥', 840);
        int endX = NI.AG.q(l + cbb, obstacles.l + obstacles.cbb, 634, 'Ȕ');
        int startY = Hor.pOp.H(cbd, obstacles.cbd, '·', 218);
        int endY = NI.AG.q(cbd + cbc, obstacles.cbd + obstacles.cbc, 411, 'ǵ');
        int count = 0;
        for (int x = startX; x < endX; x++)
        {
          for (int y = startY; y < endY; y++)
          {
            if (O(x, y) && obstacles.O(x, y))
            {
              count++;
            }
          }
        }

        return count;
      }

      /// <summary>
      /// Lookup by absolute cell; cells outside the grid read as free.
      /// </summary>
      public bool O(int p, int t)
      {
        if (p < this.l | p >= this.l + this.cbb)
        {
          // x out of range
          return false;
        }
        if (t < this.cbd | t >= this.cbd + this.cbc)
        {
          // y out of range
          return false;
        }

        int position = (t - this.cbd) * cbb + p - l;
        return this.cells.Q(position);
      }

      /// <summary>
      /// Write by absolute cell; outside the grid it throws instead of growing.
      /// </summary>
      public void w(int p, int t, bool v)
      {
        if (p < this.l | p >= this.l + this.cbb)
        {
          // x out of range
          throw new System.IndexOutOfRangeException();
        }
        if (t < this.cbd | t >= this.cbd + this.cbc)
        {
          // y out of range
          throw new System.IndexOutOfRangeException();
        }

        int position = (t - this.cbd) * cbb + p - l;
        if (v)
        {
          cells.Lw(position);
        }
        else
        {
          cells.K(position);
        }
      }

      /// <summary>
      /// Writes columns p to t of row v; z chooses between cells.C and cells.j.
      /// </summary>
      public void r(int p, int t, int v, bool z)
      {
        if (p < this.l | t > this.l + this.cbb)
        {
          // x out of range
          throw new System.IndexOutOfRangeException();
        }
        if (v < this.cbd | v >= this.cbd + this.cbc)
        {
          // y out of range
          throw new System.IndexOutOfRangeException();
        }

        int localXIndex1 = (v - this.cbd) * cbb + p - l;
        int localXIndex2 = (v - this.cbd) * cbb + t - l;

        if (z)
        {
          cells.C(localXIndex1, localXIndex2);
        }
        else
        {
          cells.j(localXIndex1, localXIndex2);
        }
      }

      /// <summary>
      /// Moves the origin and adds the move to the accumulated offset read by B() and L().
      /// </summary>
      public void n(int p, int t)
      {
        l += p;
        cbd += t;

        M += p;
        q += t;
      }

      /// <summary>
      /// Reports whether the two grids share a set cell: disjoint rectangles return early, then the
      /// cells of both grids inside the common rectangle are walked in row-major order, always
      /// advancing the one that is behind, until they meet or one runs out.
      /// </summary>
      public bool B(HqS.pKV p)
      {
        // intersecting?
        if (p.l >= l + cbb)
        {
          return false;
        }
        if (p.cbd >= cbd + cbc)
        {
          return false;
        }
        if (p.l + p.cbb <= l)
        {
          return false;
        }
        if (p.cbd + p.cbc <= cbd)
        {
          return false;
        }

        HqS.pKV self = this;
        HqS.pKV other = p;

        int xl1 = Hor.pOp.H(self.l, other.l, 'ʧ', 714);
        int xr1 = NI.AG.q(self.l + self.cbb, other.l + other.cbb, 561, 'ɟ');
        int yt1 = Hor.pOp.H(self.cbd, other.cbd, 'ϩ', 900);
        int yb1 = Hor.pOp.H(self.cbd + self.cbc, other.cbd + other.cbc, 'Ȇ', 619);

        if (xl1 >= xr1)
        {
          return false;
        }
        if (yt1 >= yb1)
        {
          return false;
        }

        // l1 and l2 are local indices in their own grids; they are turned back into absolute x and
        // y below for comparison.
        int l1 = self.B(xl1, yt1, xl1, yt1, xr1, yb1);
        int l2 = other.B(xl1, yt1, xl1, yt1, xr1, yb1);

        while (l1 >= 0 && l2 >= 0)
        {
          int x0 = l1 % self.cbb + self.l;
          int x1 = l2 % other.cbb + other.l;

          int y0 = l1 / self.cbb + self.cbd;
          int y1 = l2 / other.cbb + other.cbd;

          if (y0 == y1 && x0 == x1)
          {
            return true;
          }

          // The grid whose cell comes earlier in absolute row-major order is advanced to the
          // other's position.
          if (y0 > y1 || (y0 == y1 && x0 > x1))
          {
            l2 = other.B(x0, y0, xl1, yt1, xr1, yb1);
          }
          else
          {
            l1 = self.B(x1, y1, xl1, yt1, xr1, yb1);
          }
        }

        return false;
      }

      /// <summary>
      /// Returns the local index of the next cell at or after absolute (p, t) inside the absolute
      /// rectangle [v, aa) by [z, ab), or -1. Positions left of the rectangle jump to its left
      /// border and those right of it to the start of the next row before cells.Lx is asked.
      /// </summary>
      public int B(int p, int t, int v, int z, int aa, int ab)
      {
        // The start point and the rectangle bounds are converted to local coordinates so the loop
        // works on local rows and columns.
        int h = p - l + (t - cbd) * cbb;

        v -= l;
        aa -= l;
        z -= cbd;
        ab -= cbd;

        bool inside = h >= 0 && h % cbb >= v && h % cbb < aa && h / cbb >= z && h / cbb < ab;
        while (true)
        {
          if (!inside)
          {
            // Example: cbb 10, origin 0 and columns 2 to 5: h 7 lies right of the span, so h
            // becomes 10, the next row's start; h 11 lies left of it, so h becomes 12.
            if (h % cbb >= v)
            {
              // move to the next row
              h += cbb - h % cbb;
            }
            else
            {
              // move to the left border
              h += v - h % cbb;
            }
          }

          h = cells.Lx(h);
          if (h < 0)
          {
            return -1;
          }

          inside = h % cbb >= v && h % cbb < aa && h / cbb >= z && h / cbb < ab;
          if (inside)
          {
            return h;
          }
        }
      }

      /// <summary>
      /// Debug view: origin, then one line per row with # where cells.Q is true and . otherwise.
      /// </summary>
      public override String ToString()
      {
        StringBuilder localDY = new StringBuilder(this.cbb * cbc + cbc + 1);
        for (int bl = 0, n = 0; n < this.cbc; ++n, localDY.Append('\n'))
        {
          for (int pr = 0; pr < this.cbb; ++pr, ++bl)
          {
            if (this.cells.Q(bl))
            {
              localDY.Append('#');
            }
            else
            {
              localDY.Append('.');
            }
          }
        }

        return "x: " + l + " y: " + cbd + "\n" + localDY.ToString();
      }
    }
  }
}
