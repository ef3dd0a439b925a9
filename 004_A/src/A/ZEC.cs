/*
 * Places a set of moving graph nodes, together with their edges and edge labels, where they
 * overlap nothing that already exists. S wraps the moving nodes and the nodes accepted by
 * fixedNodes into two VEC components. Each component that is not fixed is then turned into an IEC
 * occupancy grid. That grid is walked outward from the component's current center, in rings, until
 * its marked cells no longer meet the obstacle grid built from the other component. The node and
 * edge coordinates are then shifted by the offset that was found. When segments are passed,
 * candidate centers are limited to points on grid-snapped horizontal or vertical KEC segments and
 * to their pairwise intersections; REC collects these as LEC and TEC ranks them. gridSize is
 * shared state that Place and PlaceAtSegments overwrite for one component, and every search loop
 * stops once V reports that the time budget set by S has run out.
 */
using System;
using System.Collections;
using JY = Y.TJC;
using A.YUE;

namespace A
{
    internal class ZEC
    {
        /// <summary>
        /// Cell-count limit for a component grid: a grid with fewer than this many cells (width
        /// times height) lets both placement methods fall back to the least-overlapping position
        /// when no free one is found.
        /// </summary>
        private const int AreaThreshold = 150;
        private const int SmallAreaThreshold = 100;
        private const int NodeType = 0;
        private const int EdgeType = 1;
        /// <summary>
        /// CollectSegments increments its counter before this comparison, so at most 99 segments of
        /// each orientation are kept. The 100th makes the counter equal 100 and is rejected.
        /// </summary>
        private const int MaxSegmentsPerDirection = 100;

        /// <summary>
        /// Edge length of one grid cell in layout units: a coordinate c falls in cell floor(c /
        /// gridSize), so 25 with size 10 is cell 2. Place and PlaceAtSegments raise it to at least
        /// CalculateMinimalGridSize, and replace it with a per-component value while
        /// adaptiveGridSize is set.
        /// </summary>
        private double gridSize = 10;
        /// <summary>
        /// Movement limit in layout units. int.MaxValue stands for no limit, and
        /// GetMaximalGridDistance turns any other value into a count of cells.
        /// </summary>
        private int maximalDistance = int.MaxValue;
        /// <summary>
        /// Ring spacing in layout units. It becomes ceil(searchStep / gridSize) cells, at least 1,
        /// so 10 with gridSize 9 gives a ring step of 2 cells.
        /// </summary>
        private int searchStep = 10;
        /// <summary>
        /// Padding in layout units added around every node rectangle in the component's own grid,
        /// so placed nodes keep at least this gap from obstacles. It also enters the adaptive
        /// gridSize formula twice per axis.
        /// </summary>
        private int spacing = 15;
        /// <summary>
        /// Radius in layout units for gathering segments into the second set that feeds
        /// intersection search. It also sets how far from the start an intersection may lie and
        /// still replace a found segment point.
        /// </summary>
        private int segmentSearchRadius = 200;

        /// <summary>
        /// Set on each call to S and read by AEC and CreateGrid to get node boxes, edge paths and
        /// label layouts, so nested classes only work after S has stored it.
        /// </summary>
        private FZE graph;
        private bool ignoreRegion;
        private bool ignoreLabels = true;
        /// <summary>
        /// Created only when graph.RE(GIC.L) is non-null. S calls W on it at the end and clears it.
        /// </summary>
        private OIC graphState;
        /// <summary>
        /// Holds the two components built by S, the moving one first and the fixed one second.
        /// Obstacle collection and the minimal grid size both iterate it while skipping the
        /// component being placed.
        /// </summary>
        private MBE components;

        /// <summary>
        /// Budget compared by V against the value of MAC.T minus startTime. It is checked before
        /// each component and before each ring of every search.
        /// </summary>
        private long maximalDuration = 1000;
        private bool ignoreNodes;
        private bool ignoreEdges;
        private long startTime;

        private bool adjustPositions = true;
        private bool reservedOption;
        private bool adaptiveGridSize = true;
        private bool skipFill = true;

        /// <summary>
        /// Floor of the square root of int.MaxValue, which is 46340. CalculateMinimalGridSize
        /// divides extents by it so the cell count along each axis stays near or below 46340,
        /// keeping width times height for the HVC cell array under int.MaxValue.
        /// </summary>
        private static readonly int SqrtOfMaxInt = MAC.S(System.Math.Floor(System.Math.Sqrt(int.MaxValue)));

        /// <summary>
        /// The accessor pairs below each map one field. Overloads share names across types, so
        /// T(bool) sets ignoreNodes while T(int) sets segmentSearchRadius, and S(bool), S(int),
        /// S(long) and S(double) set four different fields.
        /// </summary>
        public virtual bool T()
        {
            return skipFill;
        }

        public virtual void R(bool value)
        {
            skipFill = value;
        }

        public virtual bool Q()
        {
            return adaptiveGridSize;
        }

        public virtual void L(bool value)
        {
            adaptiveGridSize = value;
        }

        public virtual bool D()
        {
            return reservedOption;
        }

        public virtual void K(bool value)
        {
            reservedOption = value;
        }

        public virtual int Z()
        {
            return segmentSearchRadius;
        }

        public virtual void T(int value)
        {
            segmentSearchRadius = value;
        }

        public virtual bool K()
        {
            return adjustPositions;
        }

        public virtual void P(bool value)
        {
            adjustPositions = value;
        }

        public virtual bool P()
        {
            return ignoreLabels;
        }

        public virtual void V(bool value)
        {
            ignoreLabels = value;
        }

        public virtual long L()
        {
            return maximalDuration;
        }

        public virtual void S(long value)
        {
            maximalDuration = value;
        }

        public virtual bool H()
        {
            return ignoreNodes;
        }

        public virtual void T(bool value)
        {
            ignoreNodes = value;
        }

        public virtual bool F()
        {
            return ignoreEdges;
        }

        public virtual void S(bool value)
        {
            ignoreEdges = value;
        }

        public virtual int J()
        {
            return spacing;
        }

        public virtual void S(int value)
        {
            spacing = value;
        }

        public virtual int M()
        {
            return searchStep;
        }

        public virtual void P(int value)
        {
            searchStep = value;
        }

        public virtual bool I()
        {
            return ignoreRegion;
        }

        public virtual void F(bool value)
        {
            ignoreRegion = value;
        }

        public virtual int R()
        {
            return maximalDistance;
        }

        public virtual void L(int value)
        {
            maximalDistance = value;
        }

        public virtual double S()
        {
            return gridSize;
        }

        public virtual void S(double value)
        {
            gridSize = value;
        }

        /// <summary>
        /// Converts maximalDistance to cells by flooring, so 95 with gridSize 10 allows 9 cells. It
        /// keeps int.MaxValue as unlimited, and when a region is given the result is lowered to
        /// region.S() if that is smaller.
        /// </summary>
        private int GetMaximalGridDistance(XEC region)
        {
            int limit;
            if (maximalDistance != int.MaxValue)
                limit = MAC.S(System.Math.Floor(maximalDistance / gridSize));
            else
                limit = int.MaxValue;
            int result = limit;
            if (region != null)
                result = System.Math.Min(result, region.S());
            return result;
        }

        /// <summary>
        /// Bounds how far a ring search needs to go: it adds the largest x gap to the largest y gap
        /// between (x, y) and any endpoint in either set. Every point of every segment lies within
        /// that Euclidean distance. Endpoints (3,-4) and (-5,2) seen from (0,0) give 5 + 4 = 9.
        /// </summary>
        private static int GetSegmentDistance(MBE[] segmentSets, int x, int y)
        {
            int result = int.MaxValue;
            // When G holds for both sets there is nothing to bound, and int.MaxValue leaves the
            // caller's distance unchanged.
            if (segmentSets[0].G && segmentSets[1].G)
                return result;
            double maxDx = 0.0;
            double maxDy = 0.0;
            for (int i = 0; i < segmentSets.Length; i++)
            {
                for (JU cursor = segmentSets[i].JE(); cursor.O; cursor.G())
                {
                    ZEC.KEC segment = (ZEC.KEC) cursor.SE;
                    RY start = segment.W;
                    RY end = segment.BE;
                    maxDx = System.Math.Max(maxDx, System.Math.Abs(x - start.S));
                    maxDx = System.Math.Max(maxDx, System.Math.Abs(x - end.S));
                    maxDy = System.Math.Max(maxDy, System.Math.Abs(y - start.P));
                    maxDy = System.Math.Max(maxDy, System.Math.Abs(y - end.P));
                }
            }
            return MAC.S(maxDx + maxDy);
        }

        /// <summary>
        /// Entry point. It records the start time, builds the moving and fixed components, places
        /// each non-fixed component, and releases graphState. fixedNodes is tested against every
        /// node of the graph, and edgeFilter decides which edges count as part of a component.
        /// </summary>
        public virtual void S(FZE graph, OBE fixedNodes, OBE edgeFilter, VSE movingNodes, XEC region, QAC segments, bool horizontalOnly)
        {
            startTime = MAC.T();
            this.graph = graph;
            if (graph.RE(GIC.L) != null)
                graphState = new OIC(graph);

            components = new MBE();
            // The moving node set is passed both as the component's tag and as its node set, with
            // isFixed false, so this component is the one the loop below moves.
            components.M((object) new ZEC.VEC(this, movingNodes, movingNodes, false, edgeFilter));

            VSE fixedNodeSet = new VSE();
            for (REE nodeCursor = graph.IS(); nodeCursor.O; nodeCursor.G())
            {
                KSE node = nodeCursor.RE;
                if (fixedNodes.M(node))
                    fixedNodeSet.M(node);
            }
            // The fixed component is built with isFixed true. It is skipped in the loop and only
            // ever serves as an obstacle source.
            components.M((object) new ZEC.VEC(this, fixedNodeSet, fixedNodeSet, true, edgeFilter));

            // F, P and H read ignoreEdges, ignoreLabels and ignoreNodes. When all three are set no
            // element would be rasterized, so no placement is tried.
            if (!(F() && P() && H()))
            {
                for (JU cursor = components.JE(); cursor.O; cursor.G())
                {
                    // The time budget is checked once per component. Components reached after it
                    // expires keep their positions.
                    if (!V())
                        break;
                    ZEC.VEC component = (ZEC.VEC) cursor.SE;
                    if (component.P())
                        continue;

                    // Without usable segments the plain ring search runs. Otherwise segment
                    // placement is tried first, and Place runs as a fallback whenever it returns
                    // null.
                    if (segments == null || segments.G)
                    {
                        Place(component, region);
                    }
                    else
                    {
                        ZEC.LEC location = PlaceAtSegments(component, region, segments, horizontalOnly);
                        if (location == null)
                            Place(component, region);
                        else if (adjustPositions)
                            AlignToSegments(component, location);
                    }

                    // Runs after either placement path, so a component moved by AlignToSegments
                    // can still be pulled back into the region bounds.
                    if (adjustPositions && !ignoreRegion)
                        MoveIntoRegion(component, region);
                }
            }

            if (graphState != null)
            {
                graphState.W();
                graphState = null;
            }
        }

        /// <summary>
        /// Moves the component so its bounding-box center lies exactly on the unsnapped original of
        /// each segment in the location. A line whose endpoints share W.T is treated as vertical
        /// and shifts only x; any other line shifts only y. Each shift touches one axis, so the
        /// center computed once before the loop stays valid for the other axis.
        /// </summary>
        private void AlignToSegments(ZEC.VEC component, ZEC.LEC location)
        {
            AY bounds = component.T();
            RY center = new RY(bounds.S + 0.5 * ((LY) bounds).S, bounds.P + 0.5 * ((LY) bounds).P);

            if (!location.T.G)
            {
                for (JU cursor = location.T.JE(); cursor.O; cursor.G())
                {
                    ZEC.KEC segment = (ZEC.KEC) cursor.SE;
                    CY original = segment.P();
                    if (original.W.T == original.BE.T)
                        component.S(original.W.T - center.T, 0.0);
                    else
                        component.S(0.0, original.W.R - center.R);
                }
            }
        }

        /// <summary>
        /// Nudges the component back into region.bnn along each axis independently. When the region
        /// is narrower or shorter than the component, the component is centered on that axis.
        /// Otherwise the edge that sticks out is aligned: with the region at x 0..100 and the
        /// component at x -20..30, the shift is +20.
        /// </summary>
        private void MoveIntoRegion(ZEC.VEC component, XEC region)
        {
            // No region, no region bounds, or the bnp flag on the region means there is nothing to
            // move into.
            if (region == null || region.bnn == null || region.bnp)
                return;

            AY regionBounds = region.bnn;
            RY regionCenter = new RY(regionBounds.S + 0.5 * ((LY) regionBounds).S, regionBounds.P + 0.5 * ((LY) regionBounds).P);
            AY bounds = component.T();
            RY center = new RY(bounds.S + 0.5 * ((LY) bounds).S, bounds.P + 0.5 * ((LY) bounds).P);
            // TE of the region bounds on the component bounds ends the method before any axis is
            // adjusted.
            if (regionBounds.TE(bounds))
                return;

            if (regionBounds.HE < bounds.HE)
                component.S(regionCenter.S - center.S, 0.0);
            else if (regionBounds.S > bounds.S)
                component.S(regionBounds.S - bounds.S, 0.0);
            else if (regionBounds.S + ((LY) regionBounds).S < bounds.S + ((LY) bounds).S)
                component.S(regionBounds.S + ((LY) regionBounds).S - bounds.S - ((LY) bounds).S, 0.0);

            if (regionBounds.UE < bounds.UE)
                component.S(0.0, regionCenter.P - center.P);
            else if (regionBounds.P > bounds.P)
                component.S(0.0, regionBounds.P - bounds.P);
            else if (regionBounds.P + ((LY) regionBounds).P < bounds.P + ((LY) bounds).P)
                component.S(0.0, regionBounds.P + ((LY) regionBounds).P - bounds.P - ((LY) bounds).P);
        }

        /// <summary>
        /// Time-budget test shared by S and the grid searches through the owner reference. It stays
        /// true while fewer than maximalDuration units of MAC.T have passed since S started.
        /// </summary>
        internal bool V()
        {
            return MAC.T() - startTime < maximalDuration;
        }

        /// <summary>
        /// Returns a lower bound for gridSize. It takes the bounding box of all other components,
        /// grows it by this component's width and height, and divides by SqrtOfMaxInt with a factor
        /// of six on the larger side. A width of 1,000,000 gives floor(6,000,000 / 46340) = 129.
        /// Ordinary layouts give 0, so gridSize is kept.
        /// </summary>
        private int CalculateMinimalGridSize(ZEC.VEC component)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            JU cursor = components.JE();
            while (cursor.O)
            {
                ZEC.VEC other = (ZEC.VEC) cursor.SE;
                if (other != component)
                {
                    AY otherBounds = other.T();
                    minX = System.Math.Min(minX, otherBounds.S);
                    minY = System.Math.Min(minY, otherBounds.P);
                    maxX = System.Math.Max(maxX, otherBounds.S + ((LY) otherBounds).S);
                    maxY = System.Math.Max(maxY, otherBounds.P + ((LY) otherBounds).P);
                }
                cursor.G();
            }

            AY bounds = component.T();
            double width = maxX - minX + ((LY) bounds).S;
            double height = maxY - minY + ((LY) bounds).P;
            double cellSize = System.Math.Max(width / SqrtOfMaxInt, height / SqrtOfMaxInt);
            return MAC.S(System.Math.Floor(System.Math.Max((5.0 * cellSize + width / SqrtOfMaxInt), (5.0 * cellSize + height / SqrtOfMaxInt))));
        }

        /// <summary>
        /// Segment-constrained placement. It sizes the grid, rasterizes obstacles and the
        /// component, gathers nearby segments and their intersections, and searches ring by ring
        /// for a free point on a segment. On success the component is moved by the grid offset, and
        /// the LEC is returned so the caller can align to its segments. A null result makes the
        /// caller use Place.
        /// </summary>
        private ZEC.LEC PlaceAtSegments(ZEC.VEC component, XEC region, QAC segments, bool horizontalOnly)
        {
            AY bounds = component.T();

            double oldGridSize = gridSize;
            // Chooses a cell size that makes the padded component about 150 cells. A 100 by 50 box
            // with spacing 15 gives sqrt(130 * 80 / 150) = 8.33, rounded up to 9.
            if (adaptiveGridSize)
                gridSize = MAC.S(System.Math.Ceiling(System.Math.Sqrt((bounds.UE + 2 * spacing) * (bounds.HE + 2 * spacing) / 150.0)));
            gridSize = System.Math.Max(gridSize, CalculateMinimalGridSize(component));

            if (region != null)
            {
                // Region.S is given the component bounds and cell size before L is queried. When
                // the region is honored and L reports true, no segment search is attempted.
                region.S(bounds, gridSize);
                if (!ignoreRegion && !region.bnp && region.L())
                    return null;
            }

            RY center = new RY(bounds.S + 0.5 * ((LY) bounds).S, bounds.P + 0.5 * ((LY) bounds).P);
            // Obstacles here are not clipped to the region, unlike in Place.
            MBE obstacles = CollectObstacles(null, component);
            ZEC.IEC obstacleGrid = CreateGrid(obstacles, 0.0);
            MBE elements = CollectComponentElements(component);

            double padding = spacing;
            // The caller only reaches this method when segments.G is false, so the extra term is
            // one cell exactly when adjustPositions is set. That cell of additional padding leaves
            // room for the later sub-cell shift made by AlignToSegments.
            double extra = (segments.G || !adjustPositions) ? 0.0 : gridSize;
            ZEC.IEC componentGrid = CreateGrid(elements, padding + extra);
            // The search starts from the cell containing the bounding-box center, and the grid is
            // first translated so its own center sits there.
            int x = MAC.S(System.Math.Floor(center.S / gridSize));
            int y = MAC.S(System.Math.Floor(center.P / gridSize));
            int step = MAC.S(System.Math.Max(1.0, System.Math.Ceiling(searchStep / gridSize)));
            int maxDistance = GetMaximalGridDistance(region);
            MBE[] segmentSets = CollectSegments(maxDistance, segments, x, y);

            // The search radius is capped so rings never grow past every collected segment
            // endpoint.
            maxDistance = System.Math.Min(maxDistance, GetSegmentDistance(segmentSets, x, y));
            // Only segments within segmentSearchRadius take part in intersections, while the
            // broader first set supplies the candidate lines.
            MBE intersections = CalculateIntersections(segmentSets[1]);

            // Least-overlap fallback is off when the region is ignored or flagged bnp. It is on
            // for grids under AreaThreshold cells, and otherwise follows adaptiveGridSize.
            bool acceptBest;
            if (ignoreRegion || (region != null && region.bnp))
                acceptBest = false;
            else if (componentGrid.bnd * componentGrid.bne < AreaThreshold)
                acceptBest = true;
            else
                acceptBest = adaptiveGridSize;

            // The grid search leaves its accumulated cell offset in P() and S(). Multiplying by
            // gridSize converts it back to layout units for moving the component.
            ZEC.LEC location = componentGrid.S(obstacleGrid, x, y, step, maxDistance, acceptBest, region, segmentSets[0], intersections, horizontalOnly);
            if (location != null)
                component.S(componentGrid.P() * gridSize, componentGrid.S() * gridSize);

            // Restores the caller's cell size, since the adaptive value belongs to this component
            // only. The increase from CalculateMinimalGridSize is not part of what is restored
            // here.
            if (adaptiveGridSize)
                gridSize = oldGridSize;
            return location;
        }

        /// <summary>
        /// Snaps each input line to grid cells and sorts it into two sets around cell (x, y). The
        /// first holds segments whose box lies within maxDistance cells, or all of them when the
        /// distance is unlimited. The second holds those within segmentSearchRadius. A segment can
        /// belong to both.
        /// </summary>
        private MBE[] CollectSegments(int maxDistance, QAC segments, int x, int y)
        {
            MBE[] segmentSets = new MBE[2];
            segmentSets[0] = new MBE();
            segmentSets[1] = new MBE();
            int horizontalCount = 0;
            int verticalCount = 0;
            HG cursor = segments.HE();
            while (cursor.I)
            {
                CY line = (CY) cursor.Z();
                bool accept;
                // A line with equal W.T is counted as vertical and one with equal W.R as
                // horizontal. Anything else stops the whole placement with an exception, so
                // callers must pass axis-parallel lines only.
                if (line.W.T == line.BE.T)
                    accept = ++verticalCount < MaxSegmentsPerDirection;
                else if (line.W.R == line.BE.R)
                    accept = ++horizontalCount < MaxSegmentsPerDirection;
                else
                    throw new System.Exception("found non horizontal/vertical line segment!");
                if (!accept)
                    continue;

                ZEC.KEC segment = ZEC.S(line, gridSize);
                double minX = System.Math.Min(segment.W.S, segment.BE.S);
                double maxX = System.Math.Max(segment.W.S, segment.BE.S);
                double minY = System.Math.Min(segment.W.P, segment.BE.P);
                double maxY = System.Math.Max(segment.W.P, segment.BE.P);
                if (maxDistance >= int.MaxValue)
                {
                    segmentSets[0].M(segment);
                }
                else if (!(x - maxDistance > maxX
                           || x + maxDistance < minX
                           || y - maxDistance > maxY
                           || y + maxDistance < minY))
                {
                    segmentSets[0].M(segment);
                }

                // Example: a radius of 200 with gridSize 9 gives floor(22.2) = 22 cells for the
                // box test below.
                double radius = System.Math.Floor(segmentSearchRadius / gridSize);
                if (!(x - radius > maxX
                      || x + radius < minX
                      || y - radius > maxY
                      || y + radius < minY))
                    segmentSets[1].M(segment);
            }
            return segmentSets;
        }

        /// <summary>
        /// Passes the segments and a REC collector to BY.P. REC.V, the callback REC provides for
        /// BY.HU, records each crossing point as an LEC carrying both segments, and the collected
        /// list is returned.
        /// </summary>
        private MBE CalculateIntersections(MBE segments)
        {
            ZEC.REC collector = new ZEC.REC();
            BY.P(segments, collector);
            return collector.S();
        }

        /// <summary>
        /// Unconstrained placement. It sizes the grid, rasterizes obstacles clipped to the region
        /// bounds and the component padded by spacing, runs the ring search from the current
        /// center, and applies the resulting offset. It returns whether the component was moved.
        /// </summary>
        private bool Place(ZEC.VEC component, XEC region)
        {
            double oldGridSize = gridSize;
            AY bounds = component.T();
            if (adaptiveGridSize)
                gridSize = MAC.S(System.Math.Ceiling(System.Math.Sqrt((bounds.UE + 2 * spacing) * (bounds.HE + 2 * spacing) / 150.0)));
            gridSize = System.Math.Max(gridSize, CalculateMinimalGridSize(component));

            if (region != null)
            {
                region.S(bounds, gridSize);
                if (!ignoreRegion && !region.bnp && region.L())
                    return false;
            }

            RY center = new RY(bounds.S + 0.5 * ((LY) bounds).S, bounds.P + 0.5 * ((LY) bounds).P);
            // Passing the region limits obstacles to elements that reach into region.bnn, so the
            // grid only has to avoid what lies inside the area.
            MBE obstacles = CollectObstacles(region, component);
            ZEC.IEC obstacleGrid = CreateGrid(obstacles, 0.0);
            MBE elements = CollectComponentElements(component);
            ZEC.IEC componentGrid = CreateGrid(elements, (double) spacing);
            int x = MAC.S(System.Math.Floor(center.S / gridSize));
            int y = MAC.S(System.Math.Floor(center.P / gridSize));
            int step = MAC.S(System.Math.Max(1.0, System.Math.Ceiling(searchStep / gridSize)));
            int maxDistance = GetMaximalGridDistance(region);

            bool acceptBest;
            if (ignoreRegion || (region != null && region.bnp))
                acceptBest = false;
            else if (componentGrid.bnd * componentGrid.bne >= AreaThreshold)
                acceptBest = adaptiveGridSize;
            else
                acceptBest = true;

            // The ring search reports true only for a fit found beyond distance 0. A fit at the
            // start position therefore leaves the component in place, and lets the second attempt
            // below run when its region condition holds.
            bool placed = componentGrid.S(obstacleGrid, x, y, step, maxDistance, region, acceptBest);
            if (placed)
            {
                component.S(componentGrid.P() * gridSize, componentGrid.S() * gridSize);
            }
            else if (region != null && (ignoreRegion || region.bnp))
            {
                // Second attempt with no distance limit and unclipped obstacles. The region is
                // switched off with S(false) for that search and switched back on with S(true)
                // afterwards.
                maxDistance = GetMaximalGridDistance(null);
                obstacles = CollectObstacles(null, component);
                obstacleGrid = CreateGrid(obstacles, 0.0);
                region.S(false);
                placed = componentGrid.S(obstacleGrid, x, y, step, maxDistance, region, false);
                region.S(true);
                if (placed)
                    component.S(componentGrid.P() * gridSize, componentGrid.S() * gridSize);
            }

            if (adaptiveGridSize)
                gridSize = oldGridSize;
            return placed;
        }

        /// <summary>
        /// Snaps a line to cell coordinates by flooring each endpoint, and keeps the original line
        /// for later alignment. (25,7)-(25,93) with size 10 becomes (2,0)-(2,9). A plain line gets
        /// priority 100, while an existing KEC keeps its own priority.
        /// </summary>
        internal static ZEC.KEC S(CY line, double size)
        {
            int priority;
            if (!(line is ZEC.KEC))
                priority = 100;
            else
                priority = ((ZEC.KEC) line).S();
            RY start = line.W;
            RY end = line.BE;
            RY gridStart = new RY(MAC.S(System.Math.Floor(start.S / size)), MAC.S(System.Math.Floor(start.P / size)));
            RY gridEnd = new RY(MAC.S(System.Math.Floor(end.S / size)), MAC.S(System.Math.Floor(end.P / size)));
            return new ZEC.KEC(gridStart, gridEnd, priority, line);
        }

        /// <summary>
        /// Gathers elements of every other component that pass the kind filter. When region bounds
        /// exist, an element is kept only if its S test against those bounds is true.
        /// </summary>
        private MBE CollectObstacles(XEC region, ZEC.VEC component)
        {
            MBE obstacles = new MBE();
            AY regionBounds = region != null ? region.bnn : null;

            for (JU cursor = components.JE(); cursor.O; cursor.G())
            {
                ZEC.VEC other = (ZEC.VEC) cursor.SE;
                if (other == component)
                    continue;
                for (JU elementCursor = other.L().JE(); elementCursor.O; elementCursor.G())
                {
                    ZEC.AEC element = (ZEC.AEC) elementCursor.SE;
                    // Labels (types 2 and 3) count unless labels are ignored, edges (type 1)
                    // unless edges are ignored, and nodes (type 0) unless nodes are ignored.
                    bool include = (!P() && element.S())
                                   || (!F() && element.F == 1)
                                   || (!H() && element.F == 0);
                    if (include && (regionBounds == null || element.S(regionBounds)))
                        obstacles.M(element);
                }
            }
            return obstacles;
        }

        /// <summary>
        /// Applies the same kind filter as CollectObstacles to the component's own elements, with
        /// no region test, so both grids rasterize the same kinds.
        /// </summary>
        private MBE CollectComponentElements(ZEC.VEC component)
        {
            MBE elements = new MBE();
            for (JU cursor = component.L().JE(); cursor.O; cursor.G())
            {
                ZEC.AEC element = (ZEC.AEC) cursor.SE;
                if ((!P() && element.S())
                    || (!F() && element.F == 1)
                    || (!H() && element.F == 0))
                    elements.M(element);
            }
            return elements;
        }

        /// <summary>
        /// Builds a grid in two passes. The first finds the cell range covered by all elements and
        /// adds a two-cell margin on each side. The second marks edge paths line by line and fills
        /// each box as a cell rectangle. Padding is added only to node boxes, not to labels.
        /// </summary>
        private ZEC.IEC CreateGrid(MBE elements, double padding)
        {
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;
            JY.DY box = new JY.DY();
            for (JU cursor = elements.JE(); cursor.O; cursor.G())
            {
                ZEC.AEC element = (ZEC.AEC) cursor.SE;
                // Edges contribute the cells of their path endpoints to the range, and their boxes
                // are not used.
                if (element.F == 1)
                {
                    VY path = graph.AN((ABE) element.R);
                    for (DU lines = path.D(); lines.O; lines.G())
                    {
                        CY line = lines.U;
                        minX = System.Math.Min(minX, MAC.S(System.Math.Floor(line.W.S / gridSize)));
                        maxX = System.Math.Max(maxX, MAC.S(System.Math.Floor(line.W.S / gridSize)));
                        minY = System.Math.Min(minY, MAC.S(System.Math.Floor(line.W.P / gridSize)));
                        maxY = System.Math.Max(maxY, MAC.S(System.Math.Floor(line.W.P / gridSize)));
                        minX = System.Math.Min(minX, MAC.S(System.Math.Floor(line.BE.S / gridSize)));
                        maxX = System.Math.Max(maxX, MAC.S(System.Math.Floor(line.BE.S / gridSize)));
                        minY = System.Math.Min(minY, MAC.S(System.Math.Floor(line.BE.P / gridSize)));
                        maxY = System.Math.Max(maxY, MAC.S(System.Math.Floor(line.BE.P / gridSize)));
                    }
                    continue;
                }

                AY elementBounds = element.U;
                // A node spanning x 20..50 with padding 15 and gridSize 10 becomes 5..65, which
                // covers cells 0 through 6.
                if (padding > 0.0 && element.F == 0)
                    box.V(elementBounds.KS - padding, elementBounds.FS - padding, elementBounds.HE + 2.0 * padding, elementBounds.UE + 2.0 * padding);
                else
                    box.V(elementBounds.KS, elementBounds.FS, elementBounds.HE, elementBounds.UE);
                minX = System.Math.Min(MAC.S(System.Math.Floor(box.S / gridSize)), minX);
                minY = System.Math.Min(MAC.S(System.Math.Floor(box.P / gridSize)), minY);
                maxX = System.Math.Max(MAC.S(System.Math.Floor((box.S + box.L) / gridSize)), maxX);
                maxY = System.Math.Max(MAC.S(System.Math.Floor((box.P + box.T) / gridSize)), maxY);
            }

            // Widening by two cells keeps the exclusive +1 fill end and rounding at the edges
            // inside the grid. Cells 0..6 give an origin of -2 and a width of 10.
            minX -= 2;
            minY -= 2;
            maxX += 2;
            maxY += 2;
            ZEC.IEC grid = new ZEC.IEC(this, minX, minY, maxX - minX, maxY - minY);

            for (JU cursor = elements.JE(); cursor.O; cursor.G())
            {
                ZEC.AEC element = (ZEC.AEC) cursor.SE;
                if (element.F == 1)
                {
                    VY path = graph.AN((ABE) element.R);
                    for (DU lines = path.D(); lines.O; lines.G())
                    {
                        CY line = lines.U;
                        ZEC.S(grid, line.W.S, line.W.P, line.BE.S, line.BE.P, gridSize);
                    }
                }
                else
                {
                    AY elementBounds = element.U;
                    if (padding > 0.0 && element.F == 0)
                        box.V(elementBounds.KS - padding, elementBounds.FS - padding, elementBounds.HE + 2.0 * padding, elementBounds.UE + 2.0 * padding);
                    else
                        box.V(elementBounds.KS, elementBounds.FS, elementBounds.HE, elementBounds.UE);
                    // Each fill end is one past the last covered cell, matching the half-open
                    // rectangle fill of IEC.
                    grid.S(MAC.S(System.Math.Floor(box.S / gridSize)),
                           MAC.S(System.Math.Floor(box.P / gridSize)),
                           1 + MAC.S(System.Math.Floor((box.S + box.L) / gridSize)),
                           1 + MAC.S(System.Math.Floor((box.P + box.T) / gridSize)));
                }
            }

            // When skipFill is false, interior gaps enclosed by marked cells are filled as well.
            if (!skipFill)
                grid.L();
            return grid;
        }

        /// <summary>
        /// Marks every cell that the segment from (x1,y1) to (x2,y2) passes through. Segments that
        /// stay within one column or one row are filled as a strip. Other segments are stepped one
        /// cell at a time along the axis with the larger change, marking the cells where the line
        /// enters and leaves each column or row.
        /// </summary>
        internal static void S(ZEC.IEC grid, double x1, double y1, double x2, double y2, double cellSize)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;

            // The tolerance starts at 0.1, is divided by ten once per decimal digit of the integer
            // the loop starts from, and is then capped at 1.0E-5. Differences below it are treated
            // as axis-parallel.
            double dxTolerance = 0.1;
            if (cellSize > 1.0)
            {
                for (int digits = 1 + MAC.S(MAC.I(cellSize)); digits > 0; digits /= 10)
                    dxTolerance /= 10.0;
            }
            dxTolerance = System.Math.Min(dxTolerance, 1.0E-5);

            double dyTolerance = 0.1;
            if (cellSize > 1.0)
            {
                for (int digits = 1 + MAC.S(MAC.I(cellSize)); digits > 0; digits /= 10)
                    dyTolerance /= 10.0;
            }
            dyTolerance = System.Math.Min(dyTolerance, 1.0E-5);

            int startX = MAC.S(System.Math.Floor(x1 / cellSize));
            int startY = MAC.S(System.Math.Floor(y1 / cellSize));
            int endX = MAC.S(System.Math.Floor(x2 / cellSize));
            int endY = MAC.S(System.Math.Floor(y2 / cellSize));
            int cellsX = endX - startX;
            int cellsY = endY - startY;

            // A segment within one column, or with nearly no x change, fills that column from the
            // lower row to the higher row inclusive.
            if (cellsX == 0 || System.Math.Abs(dx) < dxTolerance)
            {
                grid.S(startX, System.Math.Min(startY, endY), startX + 1, System.Math.Max(startY, endY) + 1);
                return;
            }
            if (cellsY == 0 || System.Math.Abs(dy) < dyTolerance)
            {
                grid.S(System.Math.Min(startX, endX), startY, System.Math.Max(startX, endX) + 1, startY + 1);
                return;
            }

            // x-major case. From (0,0) to (30,10) with cell size 10, the walk marks (0,0), (1,0),
            // (2,0) and (2,1), and then (3,1) as the end cell.
            if (System.Math.Abs(dx) > System.Math.Abs(dy))
            {
                if (startX <= endX)
                {
                    double slope = dy / dx;
                    double currentY = y1;
                    double nextY = ((startX + 1.0) * cellSize - x1) * slope + y1;
                    double stepY = cellSize * slope;
                    for (int x = startX; x < endX; x++)
                    {
                        int cellY = MAC.S(System.Math.Floor(currentY / cellSize));
                        int nextCellY = MAC.S(System.Math.Floor(nextY / cellSize));
                        grid.S(x, cellY, true);
                        if (cellY != nextCellY)
                            grid.S(x, nextCellY, true);
                        currentY = nextY;
                        nextY += stepY;
                    }
                    int lastCellY = MAC.S(System.Math.Floor(currentY / cellSize));
                    grid.S(endX, lastCellY, true);
                    if (lastCellY != endY)
                        grid.S(endX, endY, true);
                }
                else
                {
                    // Endpoints are swapped so that the walk always runs toward increasing x,
                    // starting from the second point.
                    double slope = dy / dx;
                    double currentY = y2;
                    double nextY = ((endX + 1.0) * cellSize - x2) * slope + y2;
                    double stepY = cellSize * slope;
                    for (int x = endX; x < startX; x++)
                    {
                        int cellY = MAC.S(System.Math.Floor(currentY / cellSize));
                        int nextCellY = MAC.S(System.Math.Floor(nextY / cellSize));
                        grid.S(x, cellY, true);
                        if (cellY != nextCellY)
                            grid.S(x, nextCellY, true);
                        currentY = nextY;
                        nextY += stepY;
                    }
                    int lastCellY = MAC.S(System.Math.Floor(currentY / cellSize));
                    grid.S(startX, lastCellY, true);
                    if (lastCellY != startY)
                        grid.S(startX, startY, true);
                }
            }
            else
            {
                // y-major case, mirroring the x-major walk with the roles of x and y exchanged.
                if (startY <= endY)
                {
                    double slope = dx / dy;
                    double currentX = x1;
                    double nextX = ((startY + 1.0) * cellSize - y1) * slope + x1;
                    double stepX = cellSize * slope;
                    for (int y = startY; y < endY; y++)
                    {
                        int cellX = MAC.S(System.Math.Floor(currentX / cellSize));
                        int nextCellX = MAC.S(System.Math.Floor(nextX / cellSize));
                        grid.S(cellX, y, true);
                        if (cellX != nextCellX)
                            grid.S(nextCellX, y, true);
                        currentX = nextX;
                        nextX += stepX;
                    }
                    int lastCellX = MAC.S(System.Math.Floor(currentX / cellSize));
                    grid.S(lastCellX, endY, true);
                    if (lastCellX != endX)
                        grid.S(endX, endY, true);
                }
                else
                {
                    double slope = dx / dy;
                    double currentX = x2;
                    double nextX = ((endY + 1.0) * cellSize - y2) * slope + x2;
                    double stepX = cellSize * slope;
                    for (int y = endY; y < startY; y++)
                    {
                        int cellX = MAC.S(System.Math.Floor(currentX / cellSize));
                        int nextCellX = MAC.S(System.Math.Floor(nextX / cellSize));
                        grid.S(cellX, y, true);
                        if (cellX != nextCellX)
                            grid.S(nextCellX, y, true);
                        currentX = nextX;
                        nextX += stepX;
                    }
                    int lastCellX = MAC.S(System.Math.Floor(currentX / cellSize));
                    grid.S(lastCellX, startY, true);
                    if (lastCellX != startX)
                        grid.S(startX, startY, true);
                }
            }
        }

        /// <summary>
        /// A candidate placement: a grid cell (S, P), a priority L, and the one or two KEC segments
        /// it lies on in T. Two segments mark an intersection.
        /// </summary>
        internal class LEC
        {
            internal readonly int S;
            internal readonly int P;
            internal readonly int L;

            internal readonly MBE T;

            private LEC(RY point, int priority)
            {
                S = MAC.S(point.S);
                P = MAC.S(point.P);
                L = priority;
                T = new MBE();
            }


            internal LEC(RY point, int priority, ZEC.KEC segment) : this(point, priority)
            {
                T.M((object) segment);
            }


            internal LEC(RY point, int priority, ZEC.KEC first, ZEC.KEC second) : this(point, priority)
            {
                T.M((object) first);
                T.M((object) second);
            }
        }


        /// <summary>
        /// Orders LEC candidates. The first key is distance from an optional reference point,
        /// grouped into buckets of 50 layout units. Next comes segment count, then priority.
        /// Without a reference every candidate falls in bucket 0, so only the last two keys decide.
        /// </summary>
        internal class TEC : IComparer, TLE.GPE
        {
            private RY reference;
            private readonly ZEC owner;


            internal TEC(ZEC owner)
            {
                this.owner = owner;
                reference = null;
            }


            internal TEC(ZEC owner, double x, double y)
            {
                this.owner = owner;
                reference = new RY(x, y);
            }


            public virtual int Compare(object o1, object o2)
            {
                // With gridSize 10 a bucket spans 5 cells, so distances 4.9 and 7 land in buckets
                // 0 and 1 and the nearer one sorts first regardless of the other keys.
                double bucketSize = 50.0 / owner.gridSize;
                ZEC.LEC first = (ZEC.LEC) o1;
                ZEC.LEC second = (ZEC.LEC) o2;
                double firstDistance = reference != null ? RY.F(reference.S, reference.P, first.S, first.P) : 0.0;
                double secondDistance = reference != null ? RY.F(reference.S, reference.P, second.S, second.P) : 0.0;
                int firstBucket = MAC.S(System.Math.Floor(firstDistance / bucketSize));
                int secondBucket = MAC.S(System.Math.Floor(secondDistance / bucketSize));
                if (firstBucket < secondBucket)
                    return -1;
                if (firstBucket > secondBucket)
                    return 1;
                // The counts are passed to TLE.I in the reverse order from the priorities below,
                // so the segment count and the priority sort in opposite directions.
                int result = TLE.I(second.T.Count, first.T.Count);
                if (result != 0)
                    return result;
                return TLE.I(first.L, second.L);
            }
        }


        /// <summary>
        /// Collector handed to BY.P. Each V call tests one pair of segments and records an LEC
        /// whenever CY.BC yields a crossing point.
        /// </summary>
        internal class REC : BY.HU
        {
            private MBE intersections;


            public REC()
            {
                intersections = new MBE();
            }


            public virtual void V(object first, object second)
            {
                ZEC.KEC firstSegment = (ZEC.KEC) first;
                ZEC.KEC secondSegment = (ZEC.KEC) second;
                // An intersection's priority is the sum of its two segments' priorities, so two
                // default lines give 200.
                int priority = firstSegment.S() + secondSegment.S();
                RY point = CY.BC(firstSegment, secondSegment);
                if (point != null)
                    intersections.M((object) new ZEC.LEC(point, priority, firstSegment, secondSegment));
            }


            [System.Runtime.CompilerServices.SpecialName]
            public virtual MBE S()
            {
                return intersections;
            }
        }

        /// <summary>
        /// A segment in cell coordinates with a priority and the line it was snapped from. G counts
        /// it as horizontal when both endpoints share P.
        /// </summary>
        internal class KEC : CY
        {
            /// <summary>
            /// Ordering that puts horizontal segments first and then sorts by increasing priority.
            /// </summary>
            internal static readonly IComparer bmv = new ZEC.SegmentComparer();

            private readonly int priority;
            private readonly CY original;


            internal KEC(RY start, RY end, int priority)
                : base(start, end)
            {
                original = null;
                this.priority = priority;
            }

            internal KEC(RY start, RY end, int priority, CY original)
                : base(start, end)
            {
                this.priority = priority;
                this.original = original;
            }

            public override bool G => W.P == BE.P;

            [System.Runtime.CompilerServices.SpecialName]
            public virtual int S()
            {
                return priority;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual CY P()
            {
                return original;
            }


            public override string ToString()
            {
                return string.Concat(new object[] {W, " ", BE, " priority: ", priority});
            }


            /// <summary>
            /// Equality and hashing use priority and both endpoints only, so two segments snapped
            /// from different original lines are equal if they land on the same cells.
            /// </summary>
            public override bool Equals(object o)
            {
                if (ReferenceEquals(this, o))
                    return true;
                if (o == null || !ReferenceEquals(GetType(), o.GetType()))
                    return false;
                ZEC.KEC kec = (ZEC.KEC) o;
                if (priority != kec.priority || !W.Equals(kec.W) || !BE.Equals(kec.BE))
                    return false;
                return true;
            }


            public override int GetHashCode()
            {
                int result = priority;
                result = 31 * result + W.GetHashCode();
                result = 31 * result + BE.GetHashCode();
                return result;
            }
        }


        private class SegmentComparer : IComparer
        {
            public virtual int Compare(object o1, object o2)
            {
                ZEC.KEC first = (ZEC.KEC) o1;
                ZEC.KEC second = (ZEC.KEC) o2;
                if (first.G && !second.G) return -1;
                if (!first.G && second.G) return 1;
                int firstPriority = first.S();
                int secondPriority = second.S();
                if (firstPriority < secondPriority) return -1;
                if (firstPriority > secondPriority) return 1;
                return 0;
            }
        }


        /// <summary>
        /// A group of nodes placed as one unit, together with the graph elements that move with it.
        /// The tag is stored and returned unchanged, and isFixed marks the group as an obstacle
        /// only.
        /// </summary>
        internal class VEC
        {
            private VSE nodes;
            private MBE elements;
            private bool isFixed;
            private object tag;
            private readonly ZEC owner;


            internal VEC(ZEC owner, object tag, VSE nodes, bool isFixed, OBE edgeFilter)
            {
                this.owner = owner;
                this.tag = tag;
                this.nodes = nodes;
                this.isFixed = isFixed;
                // The node map answers membership tests in CollectElements, so an edge is kept
                // only when both of its end nodes belong to this group.
                IEE nodeMap = TJC.L();
                for (REE reE = nodes.OS(); reE.O; reE.G())
                {
                    KSE node = reE.RE;
                    nodeMap.U(node, true);
                }

                CollectElements(nodeMap, edgeFilter);
            }


            /// <summary>
            /// Adds one node element per node and collects each incident edge once, using the
            /// visited map. It then adds an edge element and one label element per label, for each
            /// edge that passes the filter and has both ends inside the group. Edges leading out of
            /// the group are left out entirely.
            /// </summary>
            private void CollectElements(OBE nodeMap, OBE edgeFilter)
            {
                elements = new MBE();
                UBE edges = new UBE();
                XBE visited = TJC.R();
                for (REE nodeCursor = nodes.OS(); nodeCursor.O; nodeCursor.G())
                {
                    KSE node = nodeCursor.RE;
                    for (YBE edgeCursor = node.ME(); edgeCursor.O; edgeCursor.G())
                    {
                        ABE edge = edgeCursor.PE;
                        if (!visited.M(edge))
                        {
                            edges.M(edge);
                            visited.U(edge, true);
                        }
                    }
                    elements.M(new ZEC.AEC(owner, node, node, (sbyte) 0));
                }

                for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
                {
                    ABE edge = edgeCursor.PE;
                    if (edgeFilter != null && !edgeFilter.M(edge))
                        continue;
                    if (!nodeMap.M(edge.O) || !nodeMap.M(edge.G))
                        continue;
                    elements.M(new ZEC.AEC(owner, edge, edge, (sbyte) 1));
                    UQE[] labels = owner.graph.MC(edge);
                    for (int i = 0; i < labels.Length; i++)
                    {
                        elements.M(new ZEC.AEC(owner, labels[i], edge, (sbyte) 3));
                    }
                }
            }


            /// <summary>
            /// Shifts every element. A zero shift is skipped, so no path is rewritten when nothing
            /// moves.
            /// </summary>
            public virtual void S(double dx, double dy)
            {
                if (dx != 0.0 || dy != 0.0)
                {
                    for (JU jU = elements.JE(); jU.O; jU.G())
                    {
                        ZEC.AEC element = (ZEC.AEC) jU.SE;
                        element.S(dx, dy);
                    }
                }
            }


            /// <summary>
            /// Union of all element boxes. With no elements, the initial extremes stay unchanged
            /// and produce a box with negative size.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual AY T()
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                for (JU jU = elements.JE(); jU.O; jU.G())
                {
                    ZEC.AEC element = (ZEC.AEC) jU.SE;
                    AY bounds = element.U;
                    minX = System.Math.Min(minX, bounds.S);
                    minY = System.Math.Min(minY, bounds.P);
                    maxX = System.Math.Max(maxX, bounds.S + ((LY) bounds).S);
                    maxY = System.Math.Max(maxY, bounds.P + ((LY) bounds).P);
                }

                return new AY(minX, minY, maxX - minX, maxY - minY);
            }


            [System.Runtime.CompilerServices.SpecialName]
            public virtual object S()
            {
                return tag;
            }


            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool P()
            {
                return isFixed;
            }


            [System.Runtime.CompilerServices.SpecialName]
            public virtual VSE R()
            {
                return nodes;
            }


            [System.Runtime.CompilerServices.SpecialName]
            public virtual MBE L()
            {
                return elements;
            }
        }


        /// <summary>
        /// Wraps one graph item for rasterizing and moving. R is the item itself and K its context:
        /// the edge for an edge label, and the item itself for nodes and edges. F holds the kind,
        /// with 0 node, 1 edge, 2 node label and 3 edge label.
        /// </summary>
        internal class AEC : EY
        {
            internal const sbyte bnc = 0;

            internal const sbyte P = 1;

            internal const sbyte L = 2;

            internal const sbyte T = 3;

            internal object R;

            internal object K;

            internal sbyte F;

            private readonly ZEC owner;


            internal AEC(ZEC owner, object item, object context, sbyte type)
            {
                this.owner = owner;
                R = item;
                K = context;
                F = type;
            }


            /// <summary>
            /// True for both label kinds, which CollectObstacles and CollectComponentElements
            /// include unless labels are ignored.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool S()
            {
                return F == 2 || F == 3;
            }


            /// <summary>
            /// Nodes move by resetting their location and edges by rewriting every path point
            /// shifted by (dx, dy). Label kinds return without changing anything.
            /// </summary>
            public virtual void S(double dx, double dy)
            {
                if (F != 1)
                {
                    if (F != 0)
                    {
                        return;
                    }
                    RY location = owner.graph.EN((KSE) R);
                    owner.graph.RN((KSE) R, new RY(location.S + dx, location.P + dy));
                }
                else
                {
                    VY path = owner.graph.FN((ABE) R);
                    MBE points = new MBE();
                    for (SY sy = path.T(); sy.O; sy.G())
                    {
                        RY point = sy.NE;
                        points.M((object) new RY(point.S + dx, point.P + dy));
                    }

                    owner.graph.QN((ABE) R, points);
                }
            }


            /// <summary>
            /// Box of the element. For an edge it spans all path points; for a label it comes from
            /// the label's layout computed from the current edge or node geometry; for a node it
            /// comes from its layout.
            /// </summary>
            public virtual AY U
            {
                get
                {
                    if (F == 1)
                    {
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        VY path = owner.graph.AN((ABE) R);
                        for (SY sy = path.T(); sy.O; sy.G())
                        {
                            RY point = sy.NE;
                            minX = System.Math.Min(minX, point.S);
                            minY = System.Math.Min(minY, point.P);
                            maxX = System.Math.Max(maxX, point.S);
                            maxY = System.Math.Max(maxY, point.P);
                        }

                        return new AY(minX, minY, maxX - minX, maxY - minY);
                    }
                    if (F == 3)
                    {
                        ABE edge = (ABE) K;
                        UQE edgeLabel = (UQE) R;
                        TY edgeLabelLayout = edgeLabel.V.U(edgeLabel.K.DE, owner.graph.ZC(edge),
                                                owner.graph.IC(edge.O), owner.graph.IC(edge.G),
                                                edgeLabel.F);
                        return edgeLabelLayout.U;
                    }
                    if (F == 2)
                    {
                        KSE node = (KSE) K;
                        RQE nodeLabel = (RQE) R;
                        TY nodeLabelLayout = nodeLabel.V.I(nodeLabel.K.DE, owner.graph.IC(node), nodeLabel.F);
                        return nodeLabelLayout.U;
                    }
                    FQE nodeLayout = owner.graph.IC(R);
                    return new AY(nodeLayout.R, nodeLayout.K, nodeLayout.F, nodeLayout.V);
                }
            }


            /// <summary>
            /// Edges test each path line against the area, so a long edge whose box overlaps the
            /// area but whose lines do not is excluded. Other kinds use the box test.
            /// </summary>
            public virtual bool S(AY area)
            {
                if (F == 1)
                {
                    VY path = owner.graph.AN((ABE) R);
                    for (DU du = path.D(); du.O; du.G())
                    {
                        CY line = du.U;
                        if (line.LE(area))
                            return true;
                    }

                    return false;
                }
                return AY.LE(area, U);
            }
        }


        /// <summary>
        /// A bitset occupancy grid that can be translated. bnd and bne are its width and height in
        /// cells, bnf and T its origin cell. A cell (x, y) is stored at index (y - T) * bnd + (x -
        /// bnf). R and K add up every successful translation, giving the offset the caller applies
        /// to the component.
        /// </summary>
        internal sealed class IEC
        {
            internal int bnd;

            internal int bne;

            internal int bnf;

            internal int T;

            internal int R;

            internal int K;

            /// <summary>
            /// Throughout the code, cells.V(i) serves as the search for the next marked index at or
            /// after i, with a negative result ending the search.
            /// </summary>
            private HVC cells;

            /// <summary>
            /// Least overlap count seen during the current search and the translation that produced
            /// it. They are reset at the start of each search and applied only when acceptBest lets
            /// a search end without a free spot.
            /// </summary>
            private int minimalOverlap;

            private int bestDx;

            private int bestDy;

            private readonly ZEC owner;


            internal IEC(ZEC owner, int x, int y, int width, int height)
            {
                this.owner = owner;
                bnd = width;
                bne = height;
                bnf = x;
                R = 0;
                T = y;
                K = 0;
                cells = new HVC(width * height);
            }


            internal int P()
            {
                return R;
            }


            internal int S()
            {
                return K;
            }


            /// <summary>
            /// Fills the rectangle of columns x1 up to x2 and rows y1 up to y2, both ends
            /// exclusive.
            /// </summary>
            internal void S(int x1, int y1, int x2, int y2)
            {
                for (int y = y1; y < y2; y++)
                    this.S(x1, x2, y, true);
            }


            /// <summary>
            /// Fills enclosed gaps. It records, for each row and each column, the first and last
            /// marked cell. In each row it then fills runs of columns whose vertical marked span
            /// includes that row, so a cell is set when marked cells surround it horizontally and
            /// vertically.
            /// </summary>
            internal void L()
            {
                int[] rowMin = new int[bne];
                int[] rowMax = new int[bne];
                int[] columnMin = new int[bnd];
                int[] columnMax = new int[bnd];
                for (int i = 0; i < rowMin.Length; i++)
                {
                    rowMin[i] = bnd;
                    rowMax[i] = -1;
                }

                for (int i = 0; i < columnMin.Length; i++)
                {
                    columnMin[i] = bne;
                    columnMax[i] = -1;
                }

                for (int i = cells.V(0); i >= 0; i = cells.V(i + 1))
                {
                    int column = i % bnd;
                    int row = i / bnd;
                    rowMin[row] = System.Math.Min(rowMin[row], column);
                    columnMin[column] = System.Math.Min(columnMin[column], row);
                    rowMax[row] = System.Math.Max(rowMax[row], column);
                    columnMax[column] = System.Math.Max(columnMax[column], row);
                }

                int offset = 0;
                for (int row = 0; row < bne; row++)
                {
                    for (int column = rowMin[row]; column < rowMax[row]; column++)
                    {
                        if (columnMin[column] > row || columnMax[column] < row)
                            continue;
                        int end = column + 1;
                        while (columnMin[end] <= row && columnMax[end] >= row)
                            end++;
                        cells.S(offset + column, offset + end);
                    }
                    offset += bnd;
                }
            }


            /// <summary>
            /// Segment-constrained search. The grid is moved so its center sits on cell (x, y),
            /// then rings from distance 0 outward are searched for free points on segments. After a
            /// hit, nearby intersections that rank before the hit are tried first. Without a hit,
            /// acceptBest applies the least-overlapping offset.
            /// </summary>
            internal ZEC.LEC S(ZEC.IEC obstacles, int x, int y, int step, int maxDistance, bool acceptBest, XEC region, MBE segments, MBE intersections, bool horizontalOnly)
            {
                minimalOverlap = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                int centerX = bnf + bnd / 2;
                int centerY = T + bne / 2;
                this.S(x - centerX, y - centerY);
                // The center is read again after the translation, so it is the search's start
                // cell, against which later distances and offsets are measured.
                centerX = bnf + bnd / 2;
                centerY = T + bne / 2;
                ZEC.LEC location = null;
                for (int distance = 0; distance < maxDistance; distance += step)
                {
                    if (!owner.V())
                        break;
                    location = this.S(obstacles, distance, region, segments, acceptBest, horizontalOnly);
                    if (location != null)
                    {
                        double foundDistance = System.Math.Sqrt((double) ((centerX - location.S) * (centerX - location.S) + (centerY - location.P) * (centerY - location.P)));
                        if (intersections != null && !intersections.G)
                        {
                            // The successful move already put the grid center on the hit. Adding
                            // the start-minus-hit difference takes the grid back to the start, so
                            // intersections can be tried relative to it. The same difference is
                            // subtracted again if none of them fits.
                            int dx = centerX - location.S;
                            int dy = centerY - location.P;
                            bnf += dx;
                            T += dy;
                            R += dx;
                            K += dy;
                            IComparer comparer = new ZEC.TEC(owner, centerX, centerY);
                            intersections.XE(comparer);
                            for (JU jU = intersections.JE(); jU.O; jU.G())
                            {
                                ZEC.LEC intersection = (ZEC.LEC) jU.SE;
                                if (comparer.Compare(intersection, location) >= 0)
                                    continue;
                                // An intersection qualifies when it lies within
                                // max(segmentSearchRadius / gridSize, the hit's distance) of the
                                // start, or within 15 layout units of the hit itself.
                                if (RY.F(centerX, centerY, intersection.S, intersection.P)
                                    < System.Math.Max(owner.segmentSearchRadius / owner.gridSize, foundDistance)
                                    || RY.F(location.S, location.P, intersection.S, intersection.P) < 15.0 / owner.gridSize)
                                {
                                    if (TryMove(obstacles, intersection.S - centerX, intersection.P - centerY, region, acceptBest))
                                        return intersection;
                                }
                            }
                            bnf -= dx;
                            T -= dy;
                            R -= dx;
                            K -= dy;
                        }
                        // A hit at distance 0 returns null even though the grid has moved, so the
                        // caller does not move the component from this result.
                        if (distance == 0)
                            return null;
                        return location;
                    }
                }

                if (!acceptBest)
                    return null;
                bnf += bestDx;
                T += bestDy;
                R += bestDx;
                K += bestDy;
                return location;
            }


            /// <summary>
            /// Ring search without segments, used by Place. It starts by centering the grid on (x,
            /// y), then tries each ring of the given radius step until one position fits or the
            /// distance limit or time runs out.
            /// </summary>
            internal bool S(ZEC.IEC obstacles, int x, int y, int step, int maxDistance, XEC region, bool acceptBest)
            {
                minimalOverlap = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                int centerX = bnf + bnd / 2;
                int centerY = T + bne / 2;
                this.S(x - centerX, y - centerY);
                for (int distance = 0; distance < maxDistance; distance += step)
                {
                    if (!owner.V())
                        break;
                    if (this.S(obstacles, 0, 0, distance, region, acceptBest))
                        return distance != 0;
                }

                if (!acceptBest)
                    return false;
                bnf += bestDx;
                T += bestDy;
                R += bestDx;
                K += bestDy;
                return true;
            }


            /// <summary>
            /// Tries one ring of candidates on segments. At distance 0 only the current center is
            /// tested, against each segment containing it. At larger distances each segment's line
            /// is intersected with a circle of that radius around the center, points lying on the
            /// segment are kept, and they are tried in TEC order without a reference point.
            /// </summary>
            internal ZEC.LEC S(ZEC.IEC obstacles, int distance, XEC region, MBE segments, bool acceptBest, bool horizontalOnly)
            {
                int centerX = bnf + bnd / 2;
                int centerY = T + bne / 2;
                if (distance == 0)
                {
                    for (JU jU = segments.JE(); jU.O; jU.G())
                    {
                        ZEC.KEC segment = (ZEC.KEC) jU.SE;
                        // With horizontalOnly, segments for which G is false are skipped in both
                        // branches.
                        if (horizontalOnly && !segment.G)
                            continue;
                        RY center = new RY((double) centerX, (double) centerY);
                        if (segment.TE(center) && TryMove(obstacles, 0, 0, region, acceptBest))
                            return new ZEC.LEC(center, segment.S(), segment);
                    }
                    return null;
                }

                KSS circle = new KSS(new RY((double) centerX, (double) centerY), (double) distance);
                MBE candidates = new MBE();
                for (JU jU = segments.JE(); jU.O; jU.G())
                {
                    ZEC.KEC segment = (ZEC.KEC) jU.SE;
                    if (horizontalOnly && !segment.G)
                        continue;
                    RY[] points;
                    // A segment whose endpoints share W.T is treated as vertical, and the circle
                    // is cut at that coordinate through P. Any other segment is cut at W.R through
                    // S. A null result means the circle misses the line.
                    if (segment.W.T == segment.BE.T)
                        points = circle.P(segment.W.T);
                    else
                        points = circle.S(segment.W.R);
                    if (points == null)
                        continue;
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (segment.TE(points[i]))
                            candidates.M(new ZEC.LEC(points[i], segment.S(), segment));
                    }
                }

                IComparer comparer = new ZEC.TEC(owner);
                candidates.XE(comparer);
                for (JU jU = candidates.JE(); jU.O; jU.G())
                {
                    ZEC.LEC candidate = (ZEC.LEC) jU.SE;
                    if (TryMove(obstacles, candidate.S - centerX, candidate.P - centerY, region, acceptBest))
                        return candidate;
                }

                return null;
            }


            /// <summary>
            /// Tries offsets on a ring of the given radius around (x, y), eight symmetric points
            /// per step, stopping at the first one that fits. For radius 2 it tries (±2,0) and
            /// (0,±2), with each repeated once because inner starts at 0, then (±1,±1), and stops
            /// when inner passes outer.
            /// </summary>
            internal bool S(ZEC.IEC obstacles, int x, int y, int radius, XEC region, bool acceptBest)
            {
                if (radius == 0)
                    return TryMove(obstacles, x, y, region, acceptBest);

                int outer = radius;
                int inner = 0;
                int squaredRadius = radius * radius;
                int error = squaredRadius;
                while (outer >= inner)
                {
                    if (TryMove(obstacles, x + outer, y + inner, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x + outer, y - inner, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x - outer, y + inner, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x - outer, y - inner, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x + inner, y + outer, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x + inner, y - outer, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x - inner, y + outer, region, acceptBest))
                        return true;
                    if (TryMove(obstacles, x - inner, y - outer, region, acceptBest))
                        return true;

                    // The error term decides whether a step moves diagonally, reducing outer, or
                    // only increases inner. Radius 2 starts at error 4, goes to 2 after the
                    // diagonal step, then to 5, and the loop ends.
                    if (error >= squaredRadius)
                    {
                        error += 2 - (2 * outer) + (2 * inner);
                        outer--;
                        inner++;
                    }
                    else
                    {
                        error += 1 + (2 * inner);
                        inner++;
                    }
                }
                return false;
            }


            /// <summary>
            /// Tests the translation (dx, dy). A prospective center outside the region fails at
            /// once. Without acceptBest the bitset intersection test decides. With acceptBest the
            /// overlap count is recorded as a new best when lower, and only zero overlap counts as
            /// success. A failed try undoes the move, and R and K change only on success.
            /// </summary>
            private bool TryMove(ZEC.IEC obstacles, int dx, int dy, XEC region, bool acceptBest)
            {
                RY center = new RY(dx + bnf + (bnd * 0.5), dy + T + (bne * 0.5));

                if (region != null && !region.S(center))
                    return false;

                if (!acceptBest)
                    return TryMoveWithoutOverlap(obstacles, dx, dy);

                bnf += dx;
                T += dy;
                int overlap = CountOverlaps(obstacles);
                if (overlap < minimalOverlap)
                {
                    minimalOverlap = overlap;
                    bestDx = dx;
                    bestDy = dy;
                }
                if (overlap == 0)
                {
                    R += dx;
                    K += dy;
                    return true;
                }
                bnf -= dx;
                T -= dy;
                return false;
            }

            /// <summary>
            /// Moves the origin, tests for any shared marked cell with the obstacles, and either
            /// keeps the move and adds it to R and K or moves back.
            /// </summary>
            private bool TryMoveWithoutOverlap(ZEC.IEC obstacles, int dx, int dy)
            {
                bnf += dx;
                T += dy;
                if (!this.P(obstacles))
                {
                    R += dx;
                    K += dy;
                    return true;
                }
                bnf -= dx;
                T -= dy;
                return false;
            }


            /// <summary>
            /// Counts cells marked in both grids within their overlapping rectangle, so the cost
            /// grows with the overlap area rather than with the number of marked cells.
            /// </summary>
            private int CountOverlaps(ZEC.IEC other)
            {
                int minX = System.Math.Max(bnf, other.bnf);
                int maxX = System.Math.Min(bnf + bnd, other.bnf + other.bnd);
                int minY = System.Math.Max(T, other.T);
                int maxY = System.Math.Min(T + bne, other.T + other.bne);
                int count = 0;
                for (int x = minX; x < maxX; x++)
                {
                    for (int y = minY; y < maxY; y++)
                    {
                        if (P(x, y) && other.P(x, y))
                            ++count;
                    }
                }

                return count;
            }


            /// <summary>
            /// Cells outside the grid read as unmarked, which lets overlap tests run past the edges
            /// of either grid.
            /// </summary>
            public bool P(int x, int y)
            {
                if (x < bnf
                    || x >= bnf + bnd
                    || y < T
                    || y >= T + bne)
                    return false;
                int i = (y - T) * bnd + x - bnf;
                return cells.K(i);
            }


            /// <summary>
            /// Unlike the reader, the writer throws for cells outside the grid, so callers must
            /// build the grid large enough first, as CreateGrid does with its margin.
            /// </summary>
            public void S(int x, int y, bool value)
            {
                if (x < bnf
                    || x >= bnf + bnd
                    || y < T
                    || y >= T + bne)
                    throw new System.IndexOutOfRangeException();
                int i = (y - T) * bnd + x - bnf;
                if (value)
                    cells.F(i);
                else
                    cells.R(i);
            }


            /// <summary>
            /// Sets the half-open range [x1, x2) in row y. The bounds check accepts x2 equal to the
            /// right edge, as that end is exclusive.
            /// </summary>
            public void S(int x1, int x2, int y, bool value)
            {
                if (x1 < bnf
                    || x2 > bnf + bnd
                    || y < T
                    || y >= T + bne)
                    throw new System.IndexOutOfRangeException();
                // With width 10, origin (0,0) and y = 3, the range x1 = 2 to x2 = 5 maps to
                // indices 32 up to 35.
                int start = (y - T) * bnd + x1 - bnf;
                int end = (y - T) * bnd + x2 - bnf;
                if (value)
                    cells.S(start, end);
                else
                    cells.P(start, end);
            }


            /// <summary>
            /// Translating changes only the origin and the accumulated offset. The bitset itself is
            /// untouched, because indices are relative to the origin.
            /// </summary>
            public void S(int dx, int dy)
            {
                bnf += dx;
                T += dy;
                R += dx;
                K += dy;
            }


            /// <summary>
            /// Merges another grid's marked cells into this one. If the other grid is not fully
            /// inside, this grid is first enlarged to cover both, and each of the other's cells is
            /// then mapped to this grid's index.
            /// </summary>
            public void L(ZEC.IEC other)
            {
                if (other.bnf < bnf
                    || other.bnf >= bnf + bnd
                    || other.T < T
                    || other.T >= T + bne
                    || other.bnf + other.bnd > bnf + bnd
                    || other.T + other.bne > T + bne)
                {
                    P(System.Math.Min(other.bnf, bnf), System.Math.Min(other.T, T), System.Math.Max(other.bnf + other.bnd, bnf + bnd),
                        System.Math.Max(other.T + other.bne, T + bne));
                }

                for (int i = other.cells.V(0); i >= 0; i = other.cells.V(i + 1))
                {
                    int x = (i % other.bnd) + other.bnf;
                    int y = (i / other.bnd) + other.T;
                    int index = x - bnf + (y - T) * bnd;
                    cells.F(index);
                }
            }


            /// <summary>
            /// Rebuilds the bitset for a new bounding rectangle by moving every marked cell to its
            /// index under the new width and origin. R and K are left as they were.
            /// </summary>
            internal void P(int minX, int minY, int maxX, int maxY)
            {
                int width = maxX - minX;
                HVC resized = new HVC(width * (maxY - minY));
                for (int i = cells.V(0); i >= 0; i = cells.V(i + 1))
                {
                    int x = (i % bnd) + bnf;
                    int y = (i / bnd) + T;
                    int index = x - minX + (y - minY) * width;
                    resized.F(index);
                }

                cells = resized;
                bnf = minX;
                T = minY;
                bnd = width;
                bne = maxY - minY;
            }


            /// <summary>
            /// Tests whether any cell is marked in both grids. After a bounding-box check, it
            /// repeatedly advances whichever grid's next marked cell lies earlier, in
            /// row-then-column order, to the other's position within the shared window. It returns
            /// true as soon as both land on the same cell.
            /// </summary>
            public bool P(ZEC.IEC other)
            {
                if (other.bnf >= bnf + bnd
                    || other.T >= T + bne
                    || other.bnf + other.bnd <= bnf
                    || other.T + other.bne <= T)
                    return false;
                int minX = System.Math.Max(bnf, other.bnf);
                int maxX = System.Math.Min(bnf + bnd, other.bnf + other.bnd);
                int minY = System.Math.Max(T, other.T);
                int maxY = System.Math.Max(T + bne, other.T + other.bne);
                if (minX >= maxX || minY >= maxY)
                    return false;

                int index = this.S(minX, minY, minX, minY, maxX, maxY);
                int otherIndex = other.S(minX, minY, minX, minY, maxX, maxY);
                while (index >= 0 && otherIndex >= 0)
                {
                    int x = (index % bnd) + bnf;
                    int otherX = (otherIndex % other.bnd) + other.bnf;
                    int y = (index / bnd) + T;
                    int otherY = (otherIndex / other.bnd) + other.T;
                    if (y != otherY)
                    {
                        if (y > otherY)
                            otherIndex = other.S(x, y, minX, minY, maxX, maxY);
                        else
                            index = this.S(otherX, otherY, minX, minY, maxX, maxY);
                    }
                    else
                    {
                        if (x == otherX)
                            return true;
                        if (x > otherX)
                            otherIndex = other.S(x, y, minX, minY, maxX, maxY);
                        else
                            index = this.S(otherX, otherY, minX, minY, maxX, maxY);
                    }
                }
                return false;
            }


            /// <summary>
            /// Returns the index of the first marked cell at or after (x, y) inside the window from
            /// left to right and top to bottom, or -1. A cell right of the window jumps to the
            /// start of the next row, and one left of it jumps to the left column. With width 10
            /// and window columns 3 to 6, index 27 jumps to 30 and a hit at 31 jumps to 33.
            /// </summary>
            public int S(int x, int y, int left, int top, int right, int bottom)
            {
                int index = x - bnf + (y - T) * bnd;
                left -= bnf;
                right -= bnf;
                top -= T;
                bottom -= T;
                bool inside = index >= 0
                              && index % bnd >= left
                              && index % bnd < right
                              && index / bnd >= top
                              && index / bnd < bottom;
                while (true)
                {
                    if (!inside)
                    {
                        if (index % bnd >= left)
                            index += bnd - index % bnd;
                        else
                            index += left - index % bnd;
                    }
                    index = cells.V(index);
                    if (index < 0)
                        return -1;
                    inside = index % bnd >= left
                             && index % bnd < right
                             && index / bnd >= top
                             && index / bnd < bottom;
                    if (inside)
                        return index;
                }
            }


            /// <summary>
            /// Draws the grid with '#' for marked and '.' for free cells, one line per row,
            /// preceded by the origin.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder(bnd * bne + bne + 1);
                for (int y = 0; y < bne; y++)
                {
                    for (int x = 0; x < bnd; x++)
                    {
                        if (cells.K(x + y * bnd))
                            builder.Append('#');
                        else
                            builder.Append('.');
                    }

                    builder.Append('\n');
                }

                return string.Concat(new[]
                    {"x: ", bnf.ToString(), " y: ", T.ToString(), "\n", builder.ToString()});
            }
        }
    }
}
