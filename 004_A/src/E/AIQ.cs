/*
 * Moves groups of nodes, with their edges, until they no longer share cells with other groups,
 * working on coarse occupancy grids whose cell size is gridSpacing. An entry point (K or r) splits
 * the graph into SoH components. Then, for each non-fixed component and while F reports time left,
 * CreateGrid rasterises the component's own elements and the other components' elements into SoE
 * grids. The SoE search then tests shifts on rings of growing radius around the component's
 * current center. When line segments are supplied, PlaceNearLines first looks for a shift that
 * puts the center on a line or on a line intersection, and PlaceComponent is the fallback. graph,
 * startTime, gridSpacing and the component list cjw are instance state read by these calls, so
 * runs on one instance must not overlap.
 */
using System;
using System.Collections;
using System.Text;

namespace E
{
    internal sealed partial class AIQ
    {
        /// <summary>
        /// Graph of the run in progress. Each entry point sets it, and Soq, SoH and CreateGrid read
        /// and write node and edge layouts through it.
        /// </summary>
        private hY graph;
        /// <summary>
        /// When true, overlapping placements are never accepted, the early return after bounds.F()
        /// is skipped, and a failed bounded search in PlaceComponent is retried without the radius
        /// limit and the area filter.
        /// </summary>
        private bool strictPlacement;
        /// <summary>
        /// Created only when the graph holds data under nI.A. It is released with h() and cleared
        /// at the end of each entry point.
        /// </summary>
        private oG graphHelper;
        /// <summary>
        /// When set, node elements are left out of both the component's own grid and its obstacle
        /// grid.
        /// </summary>
        private bool ignoreNodes;
        private bool ignoreEdges;
        /// <summary>
        /// Time stamp from jA.A() taken when an entry point starts. F measures the budget from
        /// here, so the budget covers the whole run rather than each component.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Read only by the list-based K. There, centers of components placed earlier that lie near
        /// the next component become extra guide lines before its line search.
        /// </summary>
        private bool useAlignmentLines;

        public bool d()
        {
            return keepShapeHoles;
        }

        public void e(bool value)
        {
            keepShapeHoles = value;
        }

        public bool k()
        {
            return autoGridSpacing;
        }

        /// <summary>
        /// When true, each placement picks its own cell size from the component's area and restores
        /// the previous spacing afterwards. It also decides whether overlaps are allowed on grids
        /// of 150 cells or more.
        /// </summary>
        public void c(bool value)
        {
            autoGridSpacing = value;
        }

        public bool m()
        {
            return useAlignmentLines;
        }

        public void f(bool value)
        {
            useAlignmentLines = value;
        }

        public int j()
        {
            return preferredDistance;
        }

        public void d(int value)
        {
            preferredDistance = value;
        }

        public bool f()
        {
            return snapToLines;
        }

        public void b(bool value)
        {
            snapToLines = value;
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

        /// <summary>
        /// Budget shared by every component of a run. Once jA.A() has advanced this far past
        /// startTime, F turns false and the remaining components keep their positions.
        /// </summary>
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
            return componentSpacing;
        }

        /// <summary>
        /// Margin in layout units added around the component's own nodes when its grid is built. It
        /// is also part of the automatic cell-size estimate.
        /// </summary>
        public void a(int value)
        {
            componentSpacing = value;
        }

        public int l()
        {
            return searchStep;
        }

        /// <summary>
        /// Ring step in layout units. It is divided by gridSpacing and rounded up to give the step
        /// in cells, and the step is never below one.
        /// </summary>
        public void b(int value)
        {
            searchStep = value;
        }

        public bool i()
        {
            return strictPlacement;
        }

        public void g(bool value)
        {
            strictPlacement = value;
        }

        public int e()
        {
            return maximumDistance;
        }

        /// <summary>
        /// Search limit in layout units. int.MaxValue means no limit; any other value is divided by
        /// gridSpacing to give the radius in cells.
        /// </summary>
        public void c(int value)
        {
            maximumDistance = value;
        }

        public double a()
        {
            return gridSpacing;
        }

        /// <summary>
        /// Cell size in layout units. A placement may raise it to the minimum from
        /// ComputeMinimumGridSpacing, and without autoGridSpacing the raised value is kept
        /// afterwards.
        /// </summary>
        public void a(double value)
        {
            gridSpacing = value;
        }

        /// <summary>
        /// Converts maximumDistance into cells at the current gridSpacing and caps the result by
        /// bounds.D() when bounds exist. Example: maximumDistance 200 with gridSpacing 10 gives 20
        /// cells, and a bounds.D() of 12 lowers that to 12. The int.MaxValue case skips the
        /// division, so an unlimited search stays unlimited.
        /// </summary>
        private int GetSearchRadius(AIv bounds)
        {
            int radius;
            if (maximumDistance == int.MaxValue)
            {
                radius = int.MaxValue;
            }
            else
            {
                radius = (int)Math.Floor(maximumDistance / gridSpacing);
            }
            int result = radius;
            if (bounds != null)
            {
                result = Math.Min(result, bounds.D());
            }
            return result;
        }

        /// <summary>
        /// Each node listed in components[i] gets that YM object itself as its id. Every other node
        /// of the graph gets the string "fixed component", which the overload below turns into one
        /// fixed obstacle component. A node listed twice keeps the id of the later list. The id map
        /// comes from SP and is passed to SF once placement ends.
        /// </summary>
        public void K(hY layoutGraph, YM[] components, hF boundsMap, hF linesMap)
        {
            Yv componentIds = layoutGraph.SP();
            string fixedId = "fixed component";
            for (int index = 0; index < components.Length; index++)
            {
                YM component = components[index];
                for (Yu cursor = component.r(); cursor.r; cursor.v())
                {
                    YG node = cursor.y;
                    componentIds.v(node, component);
                }
            }
            for (Yu cursor = layoutGraph.SK(); cursor.r; cursor.v())
            {
                YG node = cursor.y;
                // Only nodes without a list are tagged here, so listed nodes keep their own
                // component.
                if (componentIds.E(node) == null)
                {
                    componentIds.v(node, fixedId);
                }
            }
            K(layoutGraph, (Ax)componentIds, fixedId, boundsMap, linesMap);
            layoutGraph.SF(componentIds);
        }

        /// <summary>
        /// Groups the nodes by id and builds one SoH per id in first-seen order, marking the group
        /// whose id equals fixedId as fixed. Non-fixed components are then placed in that order.
        /// Obstacle grids are built from current layouts, so components placed earlier block later
        /// ones at their new positions. Throws when any node has no id.
        /// </summary>
        public void K(hY layoutGraph, Ax componentIds, object fixedId, hF boundsMap, hF linesMap)
        {
            startTime = jA.A();
            graph = layoutGraph;
            if (layoutGraph.Mf(nI.A) != null)
            {
                graphHelper = new oG(layoutGraph);
            }
            // ids records each id once, at its first node, which fixes the placement order.
            // nodesById gathers the nodes of each id into one YM.
            AI ids = new AI();
            hM nodesById = new hM();
            for (Yu cursor = layoutGraph.SK(); cursor.r; cursor.v())
            {
                YG node = cursor.y;
                object id = componentIds.E(node);
                if (id == null)
                {
                    throw new Exception("found node without component id");
                }
                if (!nodesById.Mi(id))
                {
                    YM nodes = new YM();
                    nodes.Add(node);
                    nodesById.u(id, nodes);
                    ids.Add(id);
                }
                else
                {
                    ((YM)nodesById.MN(id)).Add(node);
                }
            }
            // cjw holds every component of the run, fixed ones included. CollectObstacles and
            // ComputeMinimumGridSpacing read it, so it must be complete before the first
            // placement.
            cjw = new AI();
            for (Av it = ids.g(); it.r; it.v())
            {
                object id = it.P;
                YM nodes = (YM)nodesById.MN(id);
                SoH component = new SoH(this, id, nodes, id.Equals(fixedId), null);
                cjw.Add(component);
            }
            // Placement runs unless labels, edges and nodes are all ignored, because then no
            // element would reach either grid.
            if (!g() || !b() || !o())
            {
                AI placedCenters = new AI();
                for (Av it = cjw.g(); it.r; it.v())
                {
                    SoH component = (SoH)it.P;
                    // Fixed components are never moved. Once the time budget is spent the loop
                    // still runs to the end but skips every remaining component.
                    if (component.b() || !F())
                    {
                        continue;
                    }
                    // Both maps are keyed by component.a(), the YM for list-based components. A
                    // missing map or entry means no lines or no bounds for that component.
                    AIG lines = linesMap == null ? null : (AIG)linesMap.MN(component.a());
                    AIv bounds = boundsMap == null ? null : (AIv)boundsMap.MN(component.a());
                    if (lines == null)
                    {
                        PlaceComponent(component, bounds);
                    }
                    else
                    {
                        // The box is taken before any move, so alignment distances are measured
                        // from the unplaced position.
                        Ak box = component.d();
                        if (useAlignmentLines)
                        {
                            // The new guide lines go into the same line collection that is
                            // searched next.
                            AddAlignmentLines(box, lines, placedCenters);
                        }
                        // If no line position is found, the plain ring search runs instead. When a
                        // line match is found and snapToLines is on, SnapToLines then removes the
                        // remaining offset from the line.
                        Son match = PlaceNearLines(component, bounds, lines, false);
                        if (match == null)
                        {
                            PlaceComponent(component, bounds);
                        }
                        else if (snapToLines)
                        {
                            SnapToLines(component, match);
                        }
                    }
                    // The center of the final position joins placedCenters, so later components
                    // can align to it.
                    Ak placedBox = component.d();
                    Ah center = new Ah(placedBox.cy + 0.5 * placedBox.m, placedBox.A + 0.5 * ((As)placedBox).N);
                    placedCenters.Add(center);
                }
            }
            if (graphHelper != null)
            {
                graphHelper.h();
                graphHelper = null;
            }
        }

        /// <summary>
        /// Places one group, componentNodes, against the nodes that obstacleNodes.Z accepts; those
        /// nodes form one fixed component. Nodes in neither set are not obstacles. edgeFilter
        /// limits which edges of both groups become elements. When lines are given they are tried
        /// first, as in K. Afterwards, with snapToLines on and strictPlacement off, the group is
        /// pushed back inside the bounds area.
        /// </summary>
        public void r(hY layoutGraph, Ax obstacleNodes, Ax edgeFilter, YM componentNodes, AIv bounds, AIG lines, bool preferredLinesOnly)
        {
            startTime = jA.A();
            graph = layoutGraph;
            if (layoutGraph.Mf(nI.A) != null)
            {
                graphHelper = new oG(layoutGraph);
            }
            cjw = new AI();
            // The moving component uses componentNodes itself as its id and is never fixed.
            cjw.Add(new SoH(this, componentNodes, componentNodes, false, edgeFilter));
            YM obstacles = new YM();
            for (Yu cursor = layoutGraph.SK(); cursor.r; cursor.v())
            {
                YG node = cursor.y;
                if (obstacleNodes.Z(node))
                {
                    obstacles.Add(node);
                }
            }
            cjw.Add(new SoH(this, obstacles, obstacles, true, edgeFilter));
            if (!g() || !b() || !o())
            {
                for (Av it = cjw.g(); it.r; it.v())
                {
                    SoH component = (SoH)it.P;
                    if (component.b() || !F())
                    {
                        continue;
                    }
                    // Unlike K, a line collection whose O flag is set goes straight to the plain
                    // ring search here.
                    if (lines == null || lines.O)
                    {
                        PlaceComponent(component, bounds);
                    }
                    else
                    {
                        Son match = PlaceNearLines(component, bounds, lines, preferredLinesOnly);
                        if (match == null)
                        {
                            PlaceComponent(component, bounds);
                        }
                        else if (snapToLines)
                        {
                            SnapToLines(component, match);
                        }
                    }
                    // Runs after the component whatever the searches returned, so a snapped
                    // position that left the area is pulled back in.
                    if (snapToLines && !strictPlacement)
                    {
                        MoveIntoBounds(component, bounds);
                    }
                }
            }
            if (graphHelper != null)
            {
                graphHelper.h();
                graphHelper = null;
            }
        }

        /// <summary>
        /// For each earlier center within 500 units of the box (A gives 0 when the box contains
        /// it), adds a horizontal and a vertical segment 10000 units long through that center, with
        /// the truncated distance as priority. Example: a center 120 units to the right of the box
        /// adds two segments with priority 120. The segments stay in the caller's collection, so
        /// later components see them too.
        /// </summary>
        private void AddAlignmentLines(Ak box, AIG lines, AI centers)
        {
            for (Av it = centers.g(); it.r; it.v())
            {
                Ah center = (Ah)it.P;
                double distance = A(box, center);
                if (distance < 500d)
                {
                    lines.Add(new SoG(new Ah(center.n - 5000d, center.U), new Ah(center.n + 5000d, center.U), (int)distance));
                    lines.Add(new SoG(new Ah(center.n, center.U - 5000d), new Ah(center.n, center.U + 5000d), (int)distance));
                }
            }
        }

        internal void b(AI candidates)
        {
            candidates.E(new SoV());
        }

        /// <summary>
        /// Distance from a point to a rectangle. It is zero when box.U(x, y) holds, otherwise the
        /// smallest distance from X to the four sides. Example: a 10×10 box at (0,0) and the point
        /// (13,4) give 3, measured to the right side.
        /// </summary>
        internal static double A(Ak box, Ah point)
        {
            if (box.U(point.n, point.U))
            {
                return 0d;
            }
            Ah topLeft = new Ah(box.N, box.F);
            Ah bottomLeft = new Ah(topLeft.n, topLeft.U + box.H);
            Ah bottomRight = new Ah(bottomLeft.n + box.t, bottomLeft.U);
            Ah topRight = new Ah(bottomRight.n, topLeft.U);
            double distance = double.MaxValue;
            AG left = new AG(topLeft, bottomLeft);
            distance = Math.Min(distance, X(left, point));
            AG right = new AG(topRight, bottomRight);
            distance = Math.Min(distance, X(right, point));
            AG top = new AG(topLeft, topRight);
            distance = Math.Min(distance, X(top, point));
            AG bottom = new AG(bottomLeft, bottomRight);
            distance = Math.Min(distance, X(bottom, point));
            return distance;
        }

        /// <summary>
        /// Grid placement only brings the center to within a cell of a line, so this shifts the
        /// component by the exact remaining offset to the layout-space line kept in each matched
        /// segment. A vertical line moves it along x, any other line along y. An intersection match
        /// carries two segments, one for each axis. Example: a vertical line at x=105 and a center
        /// at x=101 give a shift of 4.
        /// </summary>
        private void SnapToLines(SoH component, Son match)
        {
            Ak box = component.d();
            Ah center = new Ah(box.cy + 0.5 * box.m, box.A + 0.5 * ((As)box).N);
            if (!match.r.O)
            {
                for (Av it = match.r.g(); it.r; it.v())
                {
                    SoG segment = (SoG)it.P;
                    AG line = segment.b();
                    if (line.U.W == line.s.W)
                    {
                        component.B(line.U.W - center.W, 0d);
                    }
                    else
                    {
                        component.B(0d, line.U.O - center.O);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the component back inside bounds.W when the area does not contain it. On each
        /// axis, an area smaller than the box centers the box on the area; otherwise the box moves
        /// by the amount it sticks out on one side. Example: area x 0..100 and box x 90..120 give a
        /// shift of -20. Nothing happens without bounds or area, or when bounds.ckg is set.
        /// </summary>
        private void MoveIntoBounds(SoH component, AIv bounds)
        {
            if (bounds == null || bounds.W == null || bounds.ckg)
            {
                return;
            }
            Ak area = bounds.W;
            Ah areaCenter = new Ah(area.cy + 0.5 * area.m, area.A + 0.5 * ((As)area).N);
            Ak box = component.d();
            Ah boxCenter = new Ah(box.cy + 0.5 * box.m, box.A + 0.5 * ((As)box).N);
            if (area.a(box))
            {
                return;
            }
            if (area.t < box.t)
            {
                component.B(areaCenter.n - boxCenter.n, 0d);
            }
            else if (area.cy > box.cy)
            {
                component.B(area.cy - box.cy, 0d);
            }
            else if (area.cy + area.m < box.cy + box.m)
            {
                component.B(area.cy + area.m - box.cy - box.m, 0d);
            }
            if (area.H < box.H)
            {
                component.B(0d, areaCenter.U - boxCenter.U);
                return;
            }
            if (area.A > box.A)
            {
                component.B(0d, area.A - box.A);
                return;
            }
            if (area.A + ((As)area).N < box.A + ((As)box).N)
            {
                component.B(0d, area.A + ((As)area).N - box.A - ((As)box).N);
            }
        }

        /// <summary>
        /// Distance from a point to a segment. Both are translated so the segment starts at the
        /// origin. A non-positive dot product means the point lies behind the start; otherwise the
        /// vector is mirrored to the end, where a non-positive dot product means the point lies
        /// past the end. Otherwise the squared projection is subtracted to leave the perpendicular
        /// part. Example: segment (0,0)-(10,0) and point (4,3): dot 40, mirrored (6,-3), dot 60,
        /// projection 3600/100=36, 45-36=9, result 3. A zero-length segment gives the distance to
        /// its start.
        /// </summary>
        internal static double X(AG segment, Ah point)
        {
            double x1 = segment.U.n;
            double x2 = segment.s.n;
            double y1 = segment.U.U;
            double y2 = segment.s.U;
            double px = point.W;
            double py = point.O;
            x2 -= x1;
            y2 -= y1;
            px -= x1;
            py -= y1;
            double projection = 0d;
            double dot = px * x2 + py * y2;
            if (dot > 0d)
            {
                px = x2 - px;
                py = y2 - py;
                dot = px * x2 + py * y2;
                if (dot <= 0d)
                {
                    projection = 0d;
                }
                else
                {
                    projection = dot * dot / (x2 * x2 + y2 * y2);
                }
            }
            double squaredDistance = px * px + py * py - projection;
            // Rounding can leave a tiny negative value for points on the line, so it is clamped to
            // zero before the square root.
            if (squaredDistance < 0d)
            {
                return 0d;
            }
            return Math.Sqrt(squaredDistance);
        }

        /// <summary>
        /// True while the elapsed time is below maximumDuration. Every placement loop and every
        /// ring loop checks it.
        /// </summary>
        internal bool F()
        {
            return jA.A() - startTime < maximumDuration;
        }

        /// <summary>
        /// Lowest cell size that keeps the combined extent of the other components plus this one's
        /// size at about MaximumGridDimension/6 cells or fewer per axis, so grid cell counts stay
        /// far below int.MaxValue. The expression reduces to floor(6 × max(width, height) /
        /// MaximumGridDimension). Example: a 1,000,000-unit width gives ratio 21.58 and spacing
        /// 129, about 7,750 cells. A 10,000-unit width gives 1.
        /// </summary>
        private int ComputeMinimumGridSpacing(SoH component)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            for (Av it = cjw.g(); it.r; it.v())
            {
                SoH other = (SoH)it.P;
                if (other == component)
                {
                    continue;
                }
                Ak box = other.d();
                minX = Math.Min(minX, box.cy);
                minY = Math.Min(minY, box.A);
                maxX = Math.Max(maxX, box.cy + box.m);
                maxY = Math.Max(maxY, box.A + ((As)box).N);
            }
            Ak ownBox = component.d();
            double width = maxX - minX + ownBox.m;
            double height = maxY - minY + ((As)ownBox).N;
            double ratio = Math.Max(width / MaximumGridDimension, height / MaximumGridDimension);
            return (int)Math.Floor(Math.Max(5d * ratio + width / MaximumGridDimension, 5d * ratio + height / MaximumGridDimension));
        }

        /// <summary>
        /// Searches for a shift that puts the component's grid center on a selected line or line
        /// intersection and moves the component there. It returns the matched Son, or null when
        /// nothing was found or bounds end the search early. In both null cases the callers fall
        /// back to PlaceComponent. gridSpacing may change for the duration of the call.
        /// </summary>
        private Son PlaceNearLines(SoH component, AIv bounds, AIG lines, bool preferredLinesOnly)
        {
            Ak box = component.d();
            double previousSpacing = gridSpacing;
            if (autoGridSpacing)
            {
                // Aims for about 150 cells over the component and its spacing. Example: a 100×200
                // box with spacing 15 gives sqrt(130×230/150) ≈ 14.1, rounded up to 15.
                gridSpacing = (int)Math.Ceiling(Math.Sqrt((box.H + 2 * componentSpacing) * (box.t + 2 * componentSpacing) / 150d));
            }
            // The larger value wins, so the grid never grows past what ComputeMinimumGridSpacing
            // allows.
            gridSpacing = Math.Max(gridSpacing, ComputeMinimumGridSpacing(component));
            if (bounds != null)
            {
                // bounds.U receives the box and the cell size before the check. Unless placement
                // is strict, a bounds object with ckg clear and F() true ends the line search
                // here.
                bounds.U(box, gridSpacing);
                if (!strictPlacement && !bounds.ckg && bounds.F())
                {
                    return null;
                }
            }
            Ah center = new Ah(box.cy + 0.5 * box.m, box.A + 0.5 * ((As)box).N);
            // Obstacles are not limited to the bounds area here, unlike in PlaceComponent.
            AI obstacles = CollectObstacles(null, component);
            SoE obstacleGrid = CreateGrid(obstacles, 0d);
            AI ownElements = CollectOwnElements(component);
            double spacing = componentSpacing;
            double lineMargin = 0d;
            // With snapping on and the lines' O flag clear, the margin grows by one cell. This
            // leaves clearance for the shift SnapToLines applies after the grid match.
            if (!lines.O && snapToLines)
            {
                lineMargin = gridSpacing;
            }
            double margin = spacing + lineMargin;
            SoE componentGrid = CreateGrid(ownElements, margin);
            // Floor, not truncation: a center at x=-5 with cell size 10 lands in cell -1.
            int centerX = (int)Math.Floor(center.n / gridSpacing);
            int centerY = (int)Math.Floor(center.U / gridSpacing);
            // Example: searchStep 10 with cell size 15 gives a step of 1, with cell size 4 a step
            // of 3.
            int step = (int)Math.Max(1d, Math.Ceiling(searchStep / gridSpacing));
            int radius = GetSearchRadius(bounds);
            // Index 0 holds the lines that reach the search square and are used for ring matches.
            // Index 1 holds the lines within preferredDistance, and only these are intersected.
            AI[] selectedLines = SelectLines(radius, lines, centerX, centerY);
            AI intersections = ComputeIntersections(selectedLines[1]);
            bool allowOverlaps;
            // Strict placement or a bounds object with ckg set forbids overlaps. A component grid
            // under 150 cells allows them, and any other grid follows autoGridSpacing.
            if (strictPlacement || (bounds != null && bounds.ckg))
            {
                allowOverlaps = false;
            }
            else if (componentGrid.ckc * componentGrid.ckd < 150)
            {
                allowOverlaps = true;
            }
            else
            {
                allowOverlaps = autoGridSpacing;
            }
            Son match = componentGrid.W(obstacleGrid, centerX, centerY, step, radius, allowOverlaps, bounds, selectedLines[0], intersections, preferredLinesOnly);
            if (match != null)
            {
                // The grid's accumulated offset in cells, multiplied by the cell size, moves every
                // element of the component.
                component.B(componentGrid.t() * gridSpacing, componentGrid.e() * gridSpacing);
            }
            // The spacing is restored only when it was chosen automatically; a value raised by the
            // minimum check is kept otherwise.
            if (autoGridSpacing)
            {
                gridSpacing = previousSpacing;
            }
            return match;
        }

        /// <summary>
        /// Splits the lines into the two sets used by PlaceNearLines, converting each to cell
        /// coordinates with P. Any segment that is neither vertical nor horizontal throws. Each
        /// counter is raised before its test against 100, so only the first 99 horizontal and the
        /// first 99 vertical segments are used.
        /// </summary>
        private AI[] SelectLines(int radius, AIG lines, int centerX, int centerY)
        {
            AI[] result = new AI[2];
            result[0] = new AI();
            result[1] = new AI();
            int horizontalCount = 0;
            int verticalCount = 0;
            jM cursor = ((jE)lines).M();
            while (cursor.P)
            {
                AG line = (AG)cursor.g();
                bool accepted;
                if (line.U.W != line.s.W)
                {
                    if (line.U.O != line.s.O)
                    {
                        throw new Exception("found non horizontal/vertical line segment!");
                    }
                    horizontalCount++;
                    accepted = horizontalCount < 100;
                }
                else
                {
                    verticalCount++;
                    accepted = verticalCount < 100;
                }
                if (!accepted)
                {
                    continue;
                }
                SoG segment = P(line, gridSpacing);
                double minX = Math.Min(segment.U.n, segment.s.n);
                double maxX = Math.Max(segment.U.n, segment.s.n);
                double minY = Math.Min(segment.U.U, segment.s.U);
                double maxY = Math.Max(segment.U.U, segment.s.U);
                // With an unlimited radius every accepted segment is a ring candidate.
                if (radius >= int.MaxValue)
                {
                    result[0].Add(segment);
                }
                else
                {
                    // A segment is dropped when its cell bounding box misses the square of side
                    // 2×radius around the center. Example: center x 5 and radius 20 reach x 25, so
                    // a segment spanning x 30..40 is out.
                    bool outOfRange = centerX - radius > maxX
                        || centerX + radius < minX
                        || centerY - radius > maxY
                        || centerY + radius < minY;
                    if (!outOfRange)
                    {
                        result[0].Add(segment);
                    }
                }
                // Example: preferredDistance 200 with cell size 10 gives a 20-cell half-width for
                // the preferred square. This test is independent of the radius test above.
                double preferred = Math.Floor(preferredDistance / gridSpacing);
                bool tooFar = centerX - preferred > maxX
                    || centerX + preferred < minX
                    || centerY - preferred > maxY
                    || centerY + preferred < minY;
                if (!tooFar)
                {
                    result[1].Add(segment);
                }
            }
            return result;
        }

        /// <summary>
        /// AW.U reports segment pairs to the Sop collector. Sop.S turns each pair with a crossing
        /// point into a Son whose priority is the sum of the two priorities.
        /// </summary>
        private AI ComputeIntersections(AI segments)
        {
            Sop collector = new Sop();
            AW.U(segments, collector);
            return collector.a();
        }

        /// <summary>
        /// Ring search without lines. It returns true when the component was moved. A free position
        /// at ring 0 returns false and leaves the component where it is. When bounds are strict or
        /// have ckg set and the bounded search fails, the search is repeated once with a radius
        /// taken from maximumDistance alone, all obstacles, and overlaps forbidden. The callers
        /// ignore the result.
        /// </summary>
        private bool PlaceComponent(SoH component, AIv bounds)
        {
            double previousSpacing = gridSpacing;
            Ak box = component.d();
            if (autoGridSpacing)
            {
                gridSpacing = (int)Math.Ceiling(Math.Sqrt((box.H + 2 * componentSpacing) * (box.t + 2 * componentSpacing) / 150d));
            }
            gridSpacing = Math.Max(gridSpacing, (double)ComputeMinimumGridSpacing(component));
            if (bounds != null)
            {
                bounds.U(box, gridSpacing);
                if (!strictPlacement && !bounds.ckg && bounds.F())
                {
                    return false;
                }
            }
            Ah center = new Ah(box.cy + 0.5 * box.m, box.A + 0.5 * ((As)box).N);
            // With bounds, only elements that touch the bounds area become obstacles.
            AI obstacles = CollectObstacles(bounds, component);
            SoE obstacleGrid = CreateGrid(obstacles, 0d);
            AI ownElements = CollectOwnElements(component);
            SoE componentGrid = CreateGrid(ownElements, componentSpacing);
            int centerX = (int)Math.Floor(center.n / gridSpacing);
            int centerY = (int)Math.Floor(center.U / gridSpacing);
            int step = (int)Math.Max(1d, Math.Ceiling(searchStep / gridSpacing));
            int radius = GetSearchRadius(bounds);
            bool allowOverlaps;
            // Same overlap rule as PlaceNearLines, with the 150-cell test written the other way
            // round.
            if (strictPlacement || (bounds != null && bounds.ckg))
            {
                allowOverlaps = false;
            }
            else if (componentGrid.ckc * componentGrid.ckd >= 150)
            {
                allowOverlaps = autoGridSpacing;
            }
            else
            {
                allowOverlaps = true;
            }
            // At ring 0 the grid test counts as not placed, so no move is applied.
            bool placed = componentGrid.W(obstacleGrid, centerX, centerY, step, radius, bounds, allowOverlaps);
            if (placed)
            {
                component.B(componentGrid.t() * gridSpacing, componentGrid.e() * gridSpacing);
            }
            else if (bounds != null && (strictPlacement || bounds.ckg))
            {
                radius = GetSearchRadius(null);
                obstacles = CollectObstacles(null, component);
                obstacleGrid = CreateGrid(obstacles, 0d);
                // The bounds flag is turned off for the retry and then set to true, whatever it
                // was before.
                bounds.a(false);
                placed = componentGrid.W(obstacleGrid, centerX, centerY, step, radius, bounds, false);
                bounds.a(true);
                if (placed)
                {
                    component.B(componentGrid.t() * gridSpacing, componentGrid.e() * gridSpacing);
                }
            }
            if (autoGridSpacing)
            {
                gridSpacing = previousSpacing;
            }
            return placed;
        }

        /// <summary>
        /// Maps a line to cell coordinates by flooring each endpoint and keeps the line as the
        /// original for SnapToLines. A line that is not an SoG gets priority 100. Example:
        /// (25,7)-(25,93) with cell size 10 becomes (2,0)-(2,9).
        /// </summary>
        internal static SoG P(AG line, double cellSize)
        {
            int priority;
            if (line is SoG)
            {
                priority = ((SoG)line).a();
            }
            else
            {
                priority = 100;
            }
            Ah start = line.U;
            Ah end = line.s;
            Ah gridStart = new Ah((double)(int)Math.Floor(start.n / cellSize), (double)(int)Math.Floor(start.U / cellSize));
            Ah gridEnd = new Ah((double)(int)Math.Floor(end.n / cellSize), (double)(int)Math.Floor(end.U / cellSize));
            return new SoG(gridStart, gridEnd, priority, line);
        }

        /// <summary>
        /// Gathers the elements of every other component, fixed ones included, that the ignore
        /// flags let through. The label test comes first, so with ignoreLabels set a label matches
        /// neither later branch and is skipped. With an area, only elements for which o(area) is
        /// true are kept.
        /// </summary>
        private AI CollectObstacles(AIv bounds, SoH component)
        {
            AI result = new AI();
            Ak area = bounds == null ? null : bounds.W;
            for (Av components = cjw.g(); components.r; components.v())
            {
                SoH other = (SoH)components.P;
                if (other == component)
                {
                    continue;
                }
                for (Av elements = other.c().g(); elements.r; elements.v())
                {
                    Soq element = (Soq)elements.P;
                    if (!b() && element.a())
                    {
                        if (area == null || element.o(area))
                        {
                            result.Add(element);
                        }
                    }
                    else if (!g() && element.F == 1)
                    {
                        if (area == null || element.o(area))
                        {
                            result.Add(element);
                        }
                    }
                    else if (!o() && element.F == 0)
                    {
                        if (area == null || element.o(area))
                        {
                            result.Add(element);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same kind filter as CollectObstacles, applied to the component's own elements and
        /// without any area test.
        /// </summary>
        private AI CollectOwnElements(SoH component)
        {
            AI result = new AI();
            for (Av it = component.c().g(); it.r; it.v())
            {
                Soq element = (Soq)it.P;
                if (!b() && element.a())
                {
                    result.Add(element);
                }
                else if (!g() && element.F == 1)
                {
                    result.Add(element);
                }
                else if (!o() && element.F == 0)
                {
                    result.Add(element);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an occupancy grid in two passes. The first pass finds the cell extent, using edge
        /// path endpoints, node boxes grown by the margin, and plain boxes for labels and for nodes
        /// when the margin is zero. The second pass marks cells: edges are rasterised segment by
        /// segment with N, and boxes are filled up to an exclusive bound one past their last cell.
        /// Example: a 30×20 node at (100,100) with margin 15 and cell size 10 fills columns 8..14
        /// and rows 8..13.
        /// </summary>
        private SoE CreateGrid(AI elements, double margin)
        {
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;
            AE.SV rect = new AE.SV();
            for (Av it = elements.g(); it.r; it.v())
            {
                Soq element = (Soq)it.P;
                if (element.F == 1)
                {
                    jF path = graph.U((Az)element.M);
                    for (AQ segments = path.W(); segments.r; segments.v())
                    {
                        AG segment = segments.O;
                        minX = Math.Min(minX, (int)Math.Floor(segment.U.n / gridSpacing));
                        maxX = Math.Max(maxX, (int)Math.Floor(segment.U.n / gridSpacing));
                        minY = Math.Min(minY, (int)Math.Floor(segment.U.U / gridSpacing));
                        maxY = Math.Max(maxY, (int)Math.Floor(segment.U.U / gridSpacing));
                        minX = Math.Min(minX, (int)Math.Floor(segment.s.n / gridSpacing));
                        maxX = Math.Max(maxX, (int)Math.Floor(segment.s.n / gridSpacing));
                        minY = Math.Min(minY, (int)Math.Floor(segment.s.U / gridSpacing));
                        maxY = Math.Max(maxY, (int)Math.Floor(segment.s.U / gridSpacing));
                    }
                }
                else if (margin > 0d && element.F == 0)
                {
                    Ak box = element.BoundingBox;
                    rect.w(box.N - margin, box.F - margin, box.t + 2d * margin, box.H + 2d * margin);
                    minX = Math.Min((int)Math.Floor(rect.K / gridSpacing), minX);
                    minY = Math.Min((int)Math.Floor(rect.S / gridSpacing), minY);
                    maxX = Math.Max((int)Math.Floor((rect.K + rect.cn) / gridSpacing), maxX);
                    maxY = Math.Max((int)Math.Floor((rect.S + rect.y) / gridSpacing), maxY);
                }
                else
                {
                    Ak box = element.BoundingBox;
                    rect.w(box.N, box.F, box.t, box.H);
                    minX = Math.Min((int)Math.Floor(rect.K / gridSpacing), minX);
                    minY = Math.Min((int)Math.Floor(rect.S / gridSpacing), minY);
                    maxX = Math.Max((int)Math.Floor((rect.K + rect.cn) / gridSpacing), maxX);
                    maxY = Math.Max((int)Math.Floor((rect.S + rect.y) / gridSpacing), maxY);
                }
            }
            // The two-cell padding keeps the outer columns unmarked, so the run scan in SoE.U
            // stops at an empty column before it can pass the grid edge.
            minX -= 2;
            minY -= 2;
            maxX += 2;
            maxY += 2;
            SoE grid = new SoE(this, minX, minY, maxX - minX, maxY - minY);
            for (Av it = elements.g(); it.r; it.v())
            {
                Soq element = (Soq)it.P;
                if (element.F == 1)
                {
                    jF path = graph.U((Az)element.M);
                    for (AQ segments = path.W(); segments.r; segments.v())
                    {
                        AG segment = segments.O;
                        N(grid, segment.U.n, segment.U.U, segment.s.n, segment.s.U, gridSpacing);
                    }
                }
                else if (margin > 0d && element.F == 0)
                {
                    Ak box = element.BoundingBox;
                    rect.w(box.N - margin, box.F - margin, box.t + 2d * margin, box.H + 2d * margin);
                    grid.n((int)Math.Floor(rect.K / gridSpacing), (int)Math.Floor(rect.S / gridSpacing), 1 + (int)Math.Floor((rect.K + rect.cn) / gridSpacing), 1 + (int)Math.Floor((rect.S + rect.y) / gridSpacing));
                }
                else
                {
                    Ak box = element.BoundingBox;
                    rect.w(box.N, box.F, box.t, box.H);
                    grid.n((int)Math.Floor(rect.K / gridSpacing), (int)Math.Floor(rect.S / gridSpacing), 1 + (int)Math.Floor((rect.K + rect.cn) / gridSpacing), 1 + (int)Math.Floor((rect.S + rect.y) / gridSpacing));
                }
            }
            // Unless holes are kept, cells enclosed both horizontally and vertically by marked
            // cells are filled, so nothing can be placed inside a ring-shaped component.
            if (!keepShapeHoles)
            {
                grid.U();
            }
            return grid;
        }

        /// <summary>
        /// Marks every cell a segment passes through. Endpoints must lie inside the grid, because s
        /// throws outside it.
        /// </summary>
        internal static void N(SoE grid, double x1, double y1, double x2, double y2, double cellSize)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double epsilonX = 0.1;
            if (cellSize > 1d)
            {
                // The loop divides epsilon by 10 once for each decimal digit of 1 +
                // jA.I(cellSize). The Min afterwards caps it at 1e-5 whatever the loop gives.
                int digits = 1 + (int)jA.I(cellSize);
                while (digits > 0)
                {
                    epsilonX /= 10d;
                    digits /= 10;
                }
            }
            epsilonX = Math.Min(epsilonX, 1e-05);
            double epsilonY = 0.1;
            if (cellSize > 1d)
            {
                int digits = 1 + (int)jA.I(cellSize);
                while (digits > 0)
                {
                    epsilonY /= 10d;
                    digits /= 10;
                }
            }
            epsilonY = Math.Min(epsilonY, 1e-05);
            int startX = (int)Math.Floor(x1 / cellSize);
            int startY = (int)Math.Floor(y1 / cellSize);
            int endX = (int)Math.Floor(x2 / cellSize);
            int endY = (int)Math.Floor(y2 / cellSize);
            int columns = endX - startX;
            int rows = endY - startY;
            // A segment within one column, or with almost no x extent, fills the column between
            // its two rows, inclusive.
            if (columns == 0 || Math.Abs(dx) < epsilonX)
            {
                grid.n(startX, Math.Min(startY, endY), startX + 1, Math.Max(startY, endY) + 1);
                return;
            }
            // A segment within one row, or with almost no y extent, fills the row between its two
            // columns, inclusive.
            if (rows == 0 || Math.Abs(dy) < epsilonY)
            {
                grid.n(Math.Min(startX, endX), startY, Math.Max(startX, endX) + 1, startY + 1);
                return;
            }
            // x-major walk: in each column the cell at the entry height is marked, plus the cell
            // at the exit height when the row changes. Example: cell size 10 and (0,0)-(30,10)
            // mark (0,0), (1,0), (2,0), (2,1) and (3,1).
            if (Math.Abs(dx) > Math.Abs(dy))
            {
                if (startX <= endX)
                {
                    double slope = dy / dx;
                    double currentY = y1;
                    // The minor-axis value at the far border of the first cell: the distance from x1
                    // to that border times the slope, added to y1. Later steps add a full
                    // cellSize × slope.
                    double nextY = ((Math.Floor(x1 / cellSize) + 1d) * cellSize - x1) * slope + y1;
                    double increment = cellSize * slope;
                    for (int column = startX; column < endX; column++)
                    {
                        int row = (int)Math.Floor(currentY / cellSize);
                        int nextRow = (int)Math.Floor(nextY / cellSize);
                        grid.s(column, row, true);
                        if (row != nextRow)
                        {
                            grid.s(column, nextRow, true);
                        }
                        currentY = nextY;
                        nextY += increment;
                    }
                    int lastRow = (int)Math.Floor(currentY / cellSize);
                    grid.s(endX, lastRow, true);
                    if (lastRow != endY)
                    {
                        grid.s(endX, endY, true);
                    }
                }
                else
                {
                    // For a leftward segment the walk starts from the second endpoint, so columns
                    // still increase.
                    double slope = dy / dx;
                    double currentY = y2;
                    double nextY = ((Math.Floor(x2 / cellSize) + 1d) * cellSize - x2) * slope + y2;
                    double increment = cellSize * slope;
                    for (int column = endX; column < startX; column++)
                    {
                        int row = (int)Math.Floor(currentY / cellSize);
                        int nextRow = (int)Math.Floor(nextY / cellSize);
                        grid.s(column, row, true);
                        if (row != nextRow)
                        {
                            grid.s(column, nextRow, true);
                        }
                        currentY = nextY;
                        nextY += increment;
                    }
                    int lastRow = (int)Math.Floor(currentY / cellSize);
                    grid.s(startX, lastRow, true);
                    if (lastRow != startY)
                    {
                        grid.s(startX, startY, true);
                    }
                }
            }
            else
            {
                // y-major walk, mirroring the x-major case with rows and columns swapped.
                if (startY <= endY)
                {
                    double slope = dx / dy;
                    double currentX = x1;
                    double nextX = ((Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
                    double increment = cellSize * slope;
                    for (int row = startY; row < endY; row++)
                    {
                        int column = (int)Math.Floor(currentX / cellSize);
                        int nextColumn = (int)Math.Floor(nextX / cellSize);
                        grid.s(column, row, true);
                        if (column != nextColumn)
                        {
                            grid.s(nextColumn, row, true);
                        }
                        currentX = nextX;
                        nextX += increment;
                    }
                    int lastColumn = (int)Math.Floor(currentX / cellSize);
                    grid.s(lastColumn, endY, true);
                    if (lastColumn != endX)
                    {
                        grid.s(endX, endY, true);
                    }
                }
                else
                {
                    double slope = dx / dy;
                    double currentX = x2;
                    double nextX = ((Math.Floor(y2 / cellSize) + 1d) * cellSize - y2) * slope + x2;
                    double increment = cellSize * slope;
                    for (int row = endY; row < startY; row++)
                    {
                        int column = (int)Math.Floor(currentX / cellSize);
                        int nextColumn = (int)Math.Floor(nextX / cellSize);
                        grid.s(column, row, true);
                        if (column != nextColumn)
                        {
                            grid.s(nextColumn, row, true);
                        }
                        currentX = nextX;
                        nextX += increment;
                    }
                    int lastColumn = (int)Math.Floor(currentX / cellSize);
                    grid.s(lastColumn, startY, true);
                    if (lastColumn != startX)
                    {
                        grid.s(startX, startY, true);
                    }
                }
            }
        }

        private double gridSpacing = 10d;
        private int maximumDistance = 2147483647;
        private int searchStep = 10;
        private int componentSpacing = 15;
        private int preferredDistance = 200;
        private bool ignoreLabels = true;
        private long maximumDuration = 1000L;
        private bool snapToLines = true;
        private bool autoGridSpacing = true;
        private bool keepShapeHoles = true;

        public AIQ()
        {
        }

        /// <summary>
        /// floor(sqrt(int.MaxValue)) = 46340, whose square, 2,147,395,600, still fits in an int.
        /// </summary>
        private static readonly int MaximumGridDimension = (int)Math.Floor(Math.Sqrt(2.147483647e+09));

        /// <summary>
        /// Orders candidates by AB.m on their segment counts, with q before p, then by AB.m on
        /// their priorities in p, q order. The two keys are therefore compared in opposite argument
        /// orders.
        /// </summary>
        private sealed class SoV : IComparer
        {
            public int Compare(object p, object q)
            {
                int result = AB.m(((Son)q).r.m, ((Son)p).r.m);
                if (result != 0)
                {
                    return result;
                }
                return AB.m(((Son)p).i, ((Son)q).i);
            }
        }

        internal sealed partial class Son
        {
            /// <summary>
            /// Cell coordinates of the candidate, cut from the point by an int cast, which
            /// truncates toward zero: -3.7 becomes -3, not -4. i is the priority, and r holds the
            /// one or two segments that produced the candidate.
            /// </summary>
            internal readonly int X;
            internal readonly int B;
            internal readonly int i;

            private Son(Ah point, int priority)
            {
                X = (int)point.n;
                B = (int)point.U;
                i = priority;
                r = new AI();
            }

            internal Son(Ah point, int priority, SoG segment) : this(point, priority)
            {
                r.Add(segment);
            }

            internal Son(Ah point, int priority, SoG first, SoG second) : this(point, priority)
            {
                r.Add(first);
                r.Add(second);
            }
        }

        /// <summary>
        /// Axis-parallel segment with a priority and, after P, the line it was converted from.
        /// Equality and the hash use only the priority and the two endpoints, never the original,
        /// so converted copies of different lines with equal cells and priority compare equal.
        /// </summary>
        internal sealed class SoG : AG
        {
            private readonly int priority;
            private readonly AG original;

            internal SoG(Ah start, Ah end, int priority) : base(start, end)
            {
                original = null;
                this.priority = priority;
            }

            internal SoG(Ah start, Ah end, int priority, AG original) : base(start, end)
            {
                this.priority = priority;
                this.original = original;
            }

            /// <summary>
            /// A zero-length segment also counts as horizontal.
            /// </summary>
            public override bool IsHorizontal
            {
                get
                {
                    return U.U == s.U;
                }
            }

            public int a()
            {
                return priority;
            }

            public AG b()
            {
                return original;
            }

            public override string ToString()
            {
                object[] parts = new object[5];
                parts[0] = U;
                parts[1] = " ";
                parts[2] = s;
                parts[3] = " priority: ";
                parts[4] = priority;
                return string.Concat(parts);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                if (GetType() != obj.GetType())
                {
                    return false;
                }
                SoG other = (SoG)obj;
                if (priority != other.priority)
                {
                    return false;
                }
                if (!object.Equals(U, other.U))
                {
                    return false;
                }
                if (!object.Equals(s, other.s))
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                int hash = priority;
                hash = 31 * hash + U.GetHashCode();
                hash = 31 * hash + s.GetHashCode();
                return hash;
            }

            /// <summary>
            /// Shared Soi instance; it holds no state.
            /// </summary>
            internal static readonly IComparer i = new Soi();
        }

        /// <summary>
        /// Orders candidates first by distance from the origin in 50-unit rings, then by the SoV
        /// keys. Without an origin every distance is 0, so only the SoV keys decide.
        /// </summary>
        internal sealed class Soo : IComparer, AB.Sq
        {
            private Ah origin;
            private readonly AIQ owner;

            internal Soo(AIQ owner)
            {
                this.owner = owner;
                origin = null;
            }

            internal Soo(AIQ owner, double x, double y)
            {
                this.owner = owner;
                origin = new Ah(x, y);
            }

            public int Compare(object p, object q)
            {
                // Ring width in cells. Example: cell size 10 gives 5, so values 4.9 and 9.9 fall
                // in rings 0 and 1.
                double bucketSize = 50d / owner.gridSpacing;
                Son first = (Son)p;
                Son second = (Son)q;
                double firstDistance = origin != null ? Ah.r(origin.n, origin.U, first.X, first.B) : 0d;
                double secondDistance = origin != null ? Ah.r(origin.n, origin.U, second.X, second.B) : 0d;
                int firstBucket = (int)Math.Floor(firstDistance / bucketSize);
                int secondBucket = (int)Math.Floor(secondDistance / bucketSize);
                if (firstBucket < secondBucket)
                {
                    return -1;
                }
                if (firstBucket > secondBucket)
                {
                    return 1;
                }
                int result = AB.m(((Son)q).r.m, ((Son)p).r.m);
                if (result != 0)
                {
                    return result;
                }
                return AB.m(((Son)p).i, ((Son)q).i);
            }
        }

        internal sealed partial class Sop : AW.Sn
        {
            /// <summary>
            /// Called for each segment pair that AW.U reports. Pairs without a crossing point add
            /// nothing.
            /// </summary>
            public void S(object p, object q)
            {
                SoG first = (SoG)p;
                SoG second = (SoG)q;
                int priority = first.a() + second.a();
                Ah intersection = AG.U(first, second);
                if (intersection != null)
                {
                    L.Add(new Son(intersection, priority, first, second));
                }
            }

            public AI a()
            {
                return L;
            }

            public Sop()
            {
                L = new AI();
            }
        }

        /// <summary>
        /// Sorts segments whose E is true before those whose E is false, then by lower priority
        /// first. Equal keys return 0, so the sort gives no further order.
        /// </summary>
        private sealed class Soi : IComparer
        {
            public int Compare(object p, object q)
            {
                SoG first = (SoG)p;
                SoG second = (SoG)q;
                if (first.E && !second.E)
                {
                    return -1;
                }
                if (!first.E && second.E)
                {
                    return 1;
                }
                int firstPriority = first.a();
                int secondPriority = second.a();
                if (firstPriority < secondPriority)
                {
                    return -1;
                }
                if (firstPriority > secondPriority)
                {
                    return 1;
                }
                return 0;
            }
        }

        internal sealed partial class SoH
        {
            private bool isFixed;
            private object componentId;
            private readonly AIQ owner;

            /// <summary>
            /// Builds a node selection from the group for the edge test in CollectElements. The
            /// group list j is kept as given.
            /// </summary>
            internal SoH(AIQ owner, object componentId, YM nodes, bool isFixed, Ax edgeFilter)
            {
                this.owner = owner;
                this.componentId = componentId;
                j = nodes;
                this.isFixed = isFixed;
                Yv nodeSelection = Fc.I();
                for (Yu cursor = nodes.r(); cursor.r; cursor.v())
                {
                    YG node = cursor.y;
                    nodeSelection.q(node, true);
                }
                CollectElements(nodeSelection, edgeFilter);
            }

            /// <summary>
            /// Adds one element per node, then considers each edge reached from the nodes through
            /// z() once. An edge is kept only when edgeFilter accepts it (or there is no filter)
            /// and both of its end nodes are in the group, so edges that leave the group are never
            /// moved with it. Each kept edge also adds one element per label returned by MO.
            /// </summary>
            private void CollectElements(Ax nodeSelection, Ax edgeFilter)
            {
                S = new AI();
                YW edges = new YW();
                Yj visitedEdges = Fc.P();
                for (Yu nodes = j.r(); nodes.r; nodes.v())
                {
                    YG node = nodes.y;
                    for (Yo incoming = node.z(); incoming.r; incoming.v())
                    {
                        Az edge = incoming.l;
                        if (!visitedEdges.Z(edge))
                        {
                            edges.Add(edge);
                            visitedEdges.q(edge, true);
                        }
                    }
                    Soq nodeElement = new Soq(owner, node, node, 0);
                    S.Add(nodeElement);
                }
                for (Yo cursor = edges.s(); cursor.r; cursor.v())
                {
                    Az edge = cursor.l;
                    if ((edgeFilter == null || edgeFilter.Z(edge)) && nodeSelection.Z(edge.m) && nodeSelection.Z(edge.N))
                    {
                        Soq edgeElement = new Soq(owner, edge, edge, 1);
                        S.Add(edgeElement);
                        Eu[] labels = owner.graph.MO(edge);
                        for (int index = 0; index < labels.Length; index++)
                        {
                            Eu label = labels[index];
                            Soq labelElement = new Soq(owner, label, edge, 3);
                            S.Add(labelElement);
                        }
                    }
                }
            }

            /// <summary>
            /// Moves every element by the same offset; a zero offset is skipped. Label elements do
            /// not move themselves; their boxes are recomputed from the moved edge and node
            /// layouts.
            /// </summary>
            public void B(double dx, double dy)
            {
                if (dx != 0d || dy != 0d)
                {
                    for (Av it = S.g(); it.r; it.v())
                    {
                        Soq element = (Soq)it.P;
                        element.j(dx, dy);
                    }
                }
            }

            /// <summary>
            /// Union of the element boxes, computed fresh on each call, so it reflects the current
            /// layout.
            /// </summary>
            public Ak d()
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                for (Av it = S.g(); it.r; it.v())
                {
                    Soq element = (Soq)it.P;
                    Ak box = element.BoundingBox;
                    minX = Math.Min(minX, box.cy);
                    minY = Math.Min(minY, box.A);
                    maxX = Math.Max(maxX, box.cy + box.m);
                    maxY = Math.Max(maxY, box.A + ((As)box).N);
                }
                return new Ak(minX, minY, maxX - minX, maxY - minY);
            }

            public object a()
            {
                return componentId;
            }

            public bool b()
            {
                return isFixed;
            }

            public YM e()
            {
                return j;
            }

            public AI c()
            {
                return S;
            }
        }

        /// <summary>
        /// One placeable item. F is its kind: 0 for a node, 1 for an edge, 3 for an edge label and
        /// 2 for a node label. M is the item itself, and q is the item it belongs to (the edge for
        /// an edge label, the node for a node label, otherwise M itself).
        /// </summary>
        internal sealed class Soq : At
        {
            internal object M;
            internal object q;
            internal sbyte F;
            private readonly AIQ owner;

            internal Soq(AIQ owner, object element, object reference, sbyte kind)
            {
                this.owner = owner;
                M = element;
                q = reference;
                F = kind;
            }

            /// <summary>
            /// Kinds 2 and 3 are labels.
            /// </summary>
            public bool a()
            {
                return F == 2 || F == 3;
            }

            /// <summary>
            /// Edges are moved by shifting every point of the path from graph.X and writing the new
            /// points back with graph.Y. Nodes are moved by resetting their location. Label kinds
            /// are left alone.
            /// </summary>
            public void j(double dx, double dy)
            {
                if (F == 1)
                {
                    jF path = owner.graph.X((Az)M);
                    AI points = new AI();
                    for (AR cursor = path.t(); cursor.r; cursor.v())
                    {
                        Ah point = cursor.g;
                        points.Add(new Ah(point.n + dx, point.U + dy));
                    }
                    owner.graph.Y((Az)M, points);
                }
                else if (F == 0)
                {
                    Ah location = owner.graph.F((YG)M);
                    owner.graph.D((YG)M, new Ah(location.n + dx, location.U + dy));
                }
            }

            /// <summary>
            /// Edge boxes cover all path points. Label boxes come from the placement the label
            /// model computes for the current edge or node layout. Nodes use their layout
            /// rectangle.
            /// </summary>
            public Ak BoundingBox
            {
                get
                {
                    if (F == 1)
                    {
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        jF path = owner.graph.U((Az)M);
                        for (AR cursor = path.t(); cursor.r; cursor.v())
                        {
                            Ah point = cursor.g;
                            minX = Math.Min(minX, point.n);
                            minY = Math.Min(minY, point.U);
                            maxX = Math.Max(maxX, point.n);
                            maxY = Math.Max(maxY, point.U);
                        }
                        return new Ak(minX, minY, maxX - minX, maxY - minY);
                    }
                    if (F == 3)
                    {
                        Az edge = (Az)q;
                        Eu label = (Eu)M;
                        jY placement = label.j.f(label.i.K, owner.graph.Mq(edge), owner.graph.Mv(edge.m), owner.graph.Mv(edge.N), label.h);
                        return placement.f;
                    }
                    if (F == 2)
                    {
                        YG node = (YG)q;
                        nM label = (nM)M;
                        jY placement = label.V.S(label.i.K, owner.graph.Mv(node), label.h);
                        return placement.f;
                    }
                    FE layout = owner.graph.Mv(M);
                    return new Ak(layout.H, layout.b, layout.R, layout.c);
                }
            }

            /// <summary>
            /// An edge touches the area when any of its path segments does. Every other kind is
            /// tested through its bounding box with Ak.s.
            /// </summary>
            public bool o(Ak area)
            {
                if (F == 1)
                {
                    jF path = owner.graph.U((Az)M);
                    for (AQ segments = path.W(); segments.r; segments.v())
                    {
                        AG segment = segments.O;
                        if (segment.Y(area))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return Ak.s(area, BoundingBox);
            }
        }

        /// <summary>
        /// Occupancy bitmap in cell coordinates. ckc×ckd cells are stored row-major in cells. The
        /// top-left cell (R, B) moves as the grid is shifted, while S and p add up the total shift
        /// that the caller applies to the component.
        /// </summary>
        internal sealed class SoE
        {
            internal int ckc;
            internal int ckd;
            internal int R;
            internal int B;
            internal int S;
            internal int p;
            private Rj cells;
            /// <summary>
            /// Lowest overlap count seen in the current search and the shift that produced it, used
            /// when overlaps are allowed and no free position is found.
            /// </summary>
            private int bestOverlap;
            private int bestOffsetX;
            private int bestOffsetY;
            private readonly AIQ owner;

            /// <summary>
            /// The cell count width×height must fit in an int, which ComputeMinimumGridSpacing
            /// keeps true.
            /// </summary>
            internal SoE(AIQ owner, int left, int top, int width, int height)
            {
                this.owner = owner;
                ckc = width;
                ckd = height;
                R = left;
                S = 0;
                B = top;
                p = 0;
                cells = new Rj(width * height);
            }

            internal int t()
            {
                return S;
            }

            internal int e()
            {
                return p;
            }

            /// <summary>
            /// Fills the rectangle [left, right) × [top, bottom), row by row.
            /// </summary>
            internal void n(int left, int top, int right, int bottom)
            {
                for (int row = top; row < bottom; row++)
                {
                    U(left, right, row, true);
                }
            }

            /// <summary>
            /// Hole filling. A cell is marked when it lies between the first and last marked cells
            /// of its row and of its column. For each row, runs start at any enclosed column and
            /// extend while the following columns also enclose the row vertically. Example: a
            /// hollow square outline becomes a solid square.
            /// </summary>
            internal void U()
            {
                int[] rowMin = new int[ckd];
                int[] rowMax = new int[ckd];
                int[] columnMin = new int[ckc];
                int[] columnMax = new int[ckc];
                for (int row = 0; row < rowMin.Length; row++)
                {
                    rowMin[row] = ckc;
                    rowMax[row] = -1;
                }
                for (int column = 0; column < columnMin.Length; column++)
                {
                    columnMin[column] = ckd;
                    columnMax[column] = -1;
                }
                for (int index = cells.V(0); index >= 0; index = cells.V(index + 1))
                {
                    int column = index % ckc;
                    int row = index / ckc;
                    rowMin[row] = Math.Min(rowMin[row], column);
                    columnMin[column] = Math.Min(columnMin[column], row);
                    rowMax[row] = Math.Max(rowMax[row], column);
                    columnMax[column] = Math.Max(columnMax[column], row);
                }
                int offset = 0;
                for (int row = 0; row < ckd; row++)
                {
                    for (int column = rowMin[row]; column < rowMax[row]; column++)
                    {
                        if (columnMin[column] <= row && columnMax[column] >= row)
                        {
                            int end = column + 1;
                            while (columnMin[end] <= row && columnMax[end] >= row)
                            {
                                end++;
                            }
                            cells.Q(offset + column, offset + end);
                        }
                    }
                    offset += ckc;
                }
            }

            /// <summary>
            /// Line search. The grid is first shifted so that its center cell is the target cell.
            /// Rings of growing distance are then tried; the first ring with a line match ends the
            /// loop. Closer-ranked intersections near that match are tried before it is accepted. A
            /// match in ring 0 is reported as null, so callers treat it as no match.
            /// </summary>
            internal Son W(SoE obstacles, int targetX, int targetY, int step, int radius, bool allowOverlaps, AIv bounds, AI lines, AI intersections, bool preferredLinesOnly)
            {
                bestOverlap = int.MaxValue;
                bestOffsetX = 0;
                bestOffsetY = 0;
                // Example: R=3 and ckc=10 give center column 8; a target of 20 shifts the grid by
                // 12.
                int centerX = R + ckc / 2;
                int centerY = B + ckd / 2;
                t(targetX - centerX, targetY - centerY);
                centerX = R + ckc / 2;
                centerY = B + ckd / 2;
                Son match = null;
                for (int distance = 0; distance < radius; distance += step)
                {
                    // Once the time budget is spent, the remaining rings are skipped without
                    // trying any cell, so the loop ends with no match.
                    if (!owner.F())
                    {
                        break;
                    }
                    match = W(obstacles, distance, bounds, lines, allowOverlaps, preferredLinesOnly);
                    if (match == null)
                    {
                        continue;
                    }
                    // Cell distance from the search center to the match, used below as the lower
                    // bound for intersection reach.
                    double matchDistance = Math.Sqrt((centerX - match.X) * (centerX - match.X) + (centerY - match.B) * (centerY - match.B));
                    if (intersections != null && !intersections.O)
                    {
                        // The grid is moved back to the search center so that intersection offsets
                        // are measured from there. The match shift is restored if no intersection
                        // wins.
                        int dx = centerX - match.X;
                        int dy = centerY - match.B;
                        R += dx;
                        B += dy;
                        S += dx;
                        p += dy;
                        IComparer comparer = new Soo(owner, centerX, centerY);
                        intersections.E(comparer);
                        for (Av it = intersections.g(); it.r; it.v())
                        {
                            Son candidate = (Son)it.P;
                            // Only intersections that the Soo order puts strictly ahead of the
                            // line match are tried.
                            if (comparer.Compare(candidate, match) >= 0)
                            {
                                continue;
                            }
                            // Nearby means within max(preferredDistance in cells, the match
                            // distance) of the center, or within 15 layout units of the match.
                            // Example: preferredDistance 200 at cell size 10 allows 20 cells.
                            bool nearby = Ah.r(centerX, centerY, candidate.X, candidate.B) < Math.Max(owner.preferredDistance / owner.gridSpacing, matchDistance)
                                || Ah.r(match.X, match.B, candidate.X, candidate.B) < 15d / owner.gridSpacing;
                            if (nearby && TryPlaceAt(obstacles, candidate.X - centerX, candidate.B - centerY, bounds, allowOverlaps))
                            {
                                return candidate;
                            }
                        }
                        R -= dx;
                        B -= dy;
                        S -= dx;
                        p -= dy;
                    }
                    if (distance == 0)
                    {
                        return null;
                    }
                    return match;
                }
                // After a fruitless search, a grid that allows overlaps takes the lowest-overlap
                // shift. The returned match is still null, so PlaceNearLines does not move the
                // component.
                if (!allowOverlaps)
                {
                    return null;
                }
                R += bestOffsetX;
                B += bestOffsetY;
                S += bestOffsetX;
                p += bestOffsetY;
                return match;
            }

            /// <summary>
            /// Ring search without lines, used by PlaceComponent. It returns true when the grid
            /// ends on a new shift, and false when it stays at ring 0 or no allowed shift exists.
            /// </summary>
            internal bool W(SoE obstacles, int targetX, int targetY, int step, int radius, AIv bounds, bool allowOverlaps)
            {
                bestOverlap = int.MaxValue;
                bestOffsetX = 0;
                bestOffsetY = 0;
                int centerX = R + ckc / 2;
                int centerY = B + ckd / 2;
                t(targetX - centerX, targetY - centerY);
                for (int distance = 0; distance < radius && owner.F(); distance += step)
                {
                    // The time check in the loop condition comes first, so after the budget is
                    // spent no ring is tested and the loop ends.
                    if (O(obstacles, 0, 0, distance, bounds, allowOverlaps))
                    {
                        // A free cell at ring 0 needs no move, so false tells the caller to leave
                        // the component.
                        if (distance == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                // When overlaps are allowed, the least-overlapping shift seen is taken as the
                // result, even if it still overlaps.
                if (!allowOverlaps)
                {
                    return false;
                }
                R += bestOffsetX;
                B += bestOffsetY;
                S += bestOffsetX;
                p += bestOffsetY;
                return true;
            }

            /// <summary>
            /// Finds line candidates on one ring. At distance 0 the grid center itself is tested
            /// against each line. Otherwise the points where a circle of that radius meets each
            /// line become candidates, sorted by priority keys without a distance origin. The first
            /// candidate that TryPlaceAt accepts is returned and stays applied to the grid.
            /// </summary>
            internal Son W(SoE obstacles, int distance, AIv bounds, AI lines, bool allowOverlaps, bool preferredLinesOnly)
            {
                int centerX = R + ckc / 2;
                int centerY = B + ckd / 2;
                if (distance == 0)
                {
                    for (Av it = lines.g(); it.r; it.v())
                    {
                        SoG line = (SoG)it.P;
                        // With preferredLinesOnly, only segments whose E is true are considered.
                        if (preferredLinesOnly && !line.E)
                        {
                            continue;
                        }
                        Ah center = new Ah(centerX, centerY);
                        if (line.U(center) && TryPlaceAt(obstacles, 0, 0, bounds, allowOverlaps))
                        {
                            return new Son(center, line.a(), line);
                        }
                    }
                    return null;
                }
                Acv circle = new Acv(new Ah(centerX, centerY), distance);
                AI candidates = new AI();
                for (Av it = lines.g(); it.r; it.v())
                {
                    SoG line = (SoG)it.P;
                    if (preferredLinesOnly && !line.E)
                    {
                        continue;
                    }
                    Ah[] points;
                    // Horizontal lines ask the circle for points at their y, and vertical lines
                    // for points at their x. Only points that line.U accepts become candidates.
                    if (line.U.W != line.s.W)
                    {
                        points = circle.pg(line.U.O);
                    }
                    else
                    {
                        points = circle.G(line.U.W);
                    }
                    if (points != null)
                    {
                        for (int index = 0; index < points.Length; index++)
                        {
                            if (line.U(points[index]))
                            {
                                int priority = line.a();
                                candidates.Add(new Son(points[index], priority, line));
                            }
                        }
                    }
                }
                IComparer comparer = new Soo(owner);
                candidates.E(comparer);
                for (Av it = candidates.g(); it.r; it.v())
                {
                    Son candidate = (Son)it.P;
                    if (TryPlaceAt(obstacles, candidate.X - centerX, candidate.B - centerY, bounds, allowOverlaps))
                    {
                        return candidate;
                    }
                }
                return null;
            }

            /// <summary>
            /// Tries the cells of one ring, returning as soon as TryPlaceAt accepts one, which
            /// leaves that shift applied. error always equals x²+y²: while the point is on or
            /// outside the circle it steps diagonally inward, otherwise it steps up. Eight mirrored
            /// cells are tested per point. Example: distance 2 tests (±2,0), (0,±2) and (±1,±1),
            /// some of them twice.
            /// </summary>
            internal bool O(SoE obstacles, int offsetX, int offsetY, int distance, AIv bounds, bool allowOverlaps)
            {
                if (distance == 0)
                {
                    return TryPlaceAt(obstacles, offsetX, offsetY, bounds, allowOverlaps);
                }
                int x = distance;
                int y = 0;
                int squaredRadius = distance * distance;
                int error = squaredRadius;
                while (x >= y)
                {
                    if (TryPlaceAt(obstacles, offsetX + x, offsetY + y, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX + x, offsetY - y, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX - x, offsetY + y, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX - x, offsetY - y, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX + y, offsetY + x, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX + y, offsetY - x, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX - y, offsetY + x, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (TryPlaceAt(obstacles, offsetX - y, offsetY - x, bounds, allowOverlaps))
                    {
                        return true;
                    }
                    if (error >= squaredRadius)
                    {
                        error += 2 - 2 * x + 2 * y;
                        x--;
                        y++;
                    }
                    else
                    {
                        error += 1 + 2 * y;
                        y++;
                    }
                }
                return false;
            }

            /// <summary>
            /// Tests one shift. The shifted grid center must pass bounds.a. Without overlaps the
            /// shift must share no cell with the obstacles. With overlaps allowed, the overlap
            /// count is recorded for the fallback and only a count of zero is accepted. An accepted
            /// shift updates both the position and the S, p total; a rejected one leaves both
            /// unchanged.
            /// </summary>
            private bool TryPlaceAt(SoE obstacles, int dx, int dy, AIv bounds, bool allowOverlaps)
            {
                // The center uses half-cell offsets, so a grid with 10 columns at R=0 has its
                // center at x 5.0.
                Ah center = new Ah(dx + R + ckc * 0.5, dy + B + ckd * 0.5);
                if (bounds != null && !bounds.a(center))
                {
                    return false;
                }
                if (!allowOverlaps)
                {
                    return TryPlaceWithoutOverlap(obstacles, dx, dy);
                }
                R += dx;
                B += dy;
                int overlap = CountOverlaps(obstacles);
                if (overlap < bestOverlap)
                {
                    bestOverlap = overlap;
                    bestOffsetX = dx;
                    bestOffsetY = dy;
                }
                if (overlap != 0)
                {
                    R -= dx;
                    B -= dy;
                    return false;
                }
                S += dx;
                p += dy;
                return true;
            }

            /// <summary>
            /// Commits the shift only when A finds no shared marked cell; otherwise the position is
            /// restored.
            /// </summary>
            private bool TryPlaceWithoutOverlap(SoE obstacles, int dx, int dy)
            {
                R += dx;
                B += dy;
                if (!A(obstacles))
                {
                    S += dx;
                    p += dy;
                    return true;
                }
                R -= dx;
                B -= dy;
                return false;
            }

            /// <summary>
            /// Counts the cells in the overlap of the two grid rectangles that are marked in both.
            /// A cell outside either grid counts as unmarked in h.
            /// </summary>
            private int CountOverlaps(SoE other)
            {
                int left = Math.Max(R, other.R);
                int right = Math.Min(R + ckc, other.R + other.ckc);
                int top = Math.Max(B, other.B);
                int bottom = Math.Min(B + ckd, other.B + other.ckd);
                int count = 0;
                for (int x = left; x < right; x++)
                {
                    for (int y = top; y < bottom; y++)
                    {
                        if (h(x, y) && other.h(x, y))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }

            /// <summary>
            /// Cells outside the grid read as unmarked instead of throwing.
            /// </summary>
            public bool h(int x, int y)
            {
                if (x >= R && x < R + ckc && y >= B && y < B + ckd)
                {
                    int index = (y - B) * ckc + x - R;
                    return cells.j(index);
                }
                return false;
            }

            /// <summary>
            /// Throws IndexOutOfRangeException for a cell outside the grid.
            /// </summary>
            public void s(int x, int y, bool value)
            {
                if (x < R || x >= R + ckc || y < B || y >= B + ckd)
                {
                    throw new IndexOutOfRangeException();
                }
                int index = (y - B) * ckc + x - R;
                if (value)
                {
                    cells.X(index);
                }
                else
                {
                    cells.K(index);
                }
            }

            /// <summary>
            /// Sets or clears a run of cells on one row. The range must lie inside the grid, or
            /// IndexOutOfRangeException is thrown. The right bound is exclusive, so right may
            /// equal the grid's right edge.
            /// </summary>
            public void U(int left, int right, int y, bool value)
            {
                if (left < R || right > R + ckc || y < B || y >= B + ckd)
                {
                    throw new IndexOutOfRangeException();
                }
                int start = (y - B) * ckc + left - R;
                int end = (y - B) * ckc + right - R;
                if (value)
                {
                    cells.Q(start, end);
                }
                else
                {
                    cells.V(start, end);
                }
            }

            /// <summary>
            /// Moves the grid and adds the same shift to the S, p total the caller applies.
            /// </summary>
            public void t(int dx, int dy)
            {
                R += dx;
                B += dy;
                S += dx;
                p += dy;
            }

            /// <summary>
            /// Tests whether the two grids share a marked cell. It rejects at once when their
            /// rectangles do not meet. Otherwise it walks both grids through the overlap window in
            /// row-major order: whichever position is earlier jumps to the other's position through
            /// s, equal positions return true, and -1 from either side returns false.
            /// </summary>
            public bool A(SoE other)
            {
                if (other.R >= R + ckc)
                {
                    return false;
                }
                if (other.B >= B + ckd)
                {
                    return false;
                }
                if (other.R + other.ckc <= R)
                {
                    return false;
                }
                if (other.B + other.ckd <= B)
                {
                    return false;
                }
                SoE first = this;
                SoE second = other;
                int left = Math.Max(first.R, second.R);
                int right = Math.Min(first.R + first.ckc, second.R + second.ckc);
                int top = Math.Max(first.B, second.B);
                int bottom = Math.Min(first.B + first.ckd, second.B + second.ckd);
                if (left >= right)
                {
                    return false;
                }
                if (top >= bottom)
                {
                    return false;
                }
                int firstIndex = first.s(left, top, left, top, right, bottom);
                int secondIndex = second.s(left, top, left, top, right, bottom);
                while (firstIndex >= 0 && secondIndex >= 0)
                {
                    int firstX = firstIndex % first.ckc + first.R;
                    int secondX = secondIndex % second.ckc + second.R;
                    int firstY = firstIndex / first.ckc + first.B;
                    int secondY = secondIndex / second.ckc + second.B;
                    if (firstY != secondY)
                    {
                        if (firstY >= secondY)
                        {
                            secondIndex = second.s(firstX, firstY, left, top, right, bottom);
                        }
                        else
                        {
                            firstIndex = first.s(secondX, secondY, left, top, right, bottom);
                        }
                    }
                    else if (firstX != secondX)
                    {
                        if (firstX >= secondX)
                        {
                            secondIndex = second.s(firstX, firstY, left, top, right, bottom);
                        }
                        else
                        {
                            firstIndex = first.s(secondX, secondY, left, top, right, bottom);
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the grid index of the first position at or after (x, y), in row-major order,
            /// that cells.V yields inside the window [left, right) × [top, bottom), or -1. Outside
            /// positions jump ahead: from the window's left edge onward to the next row start,
            /// before it to the left edge. Example: 10 columns, left 3, and index 27 (column 7)
            /// jumps to 30.
            /// </summary>
            public int s(int x, int y, int left, int top, int right, int bottom)
            {
                int index = x - R + (y - B) * ckc;
                left -= R;
                right -= R;
                top -= B;
                bottom -= B;
                bool inside = index >= 0
                    && index % ckc >= left
                    && index % ckc < right
                    && index / ckc >= top
                    && index / ckc < bottom;
                while (true)
                {
                    if (!inside)
                    {
                        if (index % ckc >= left)
                        {
                            index += ckc - index % ckc;
                        }
                        else
                        {
                            index += left - index % ckc;
                        }
                    }
                    index = cells.V(index);
                    if (index < 0)
                    {
                        return -1;
                    }
                    inside = index % ckc >= left
                        && index % ckc < right
                        && index / ckc >= top
                        && index / ckc < bottom;
                    if (inside)
                    {
                        return index;
                    }
                }
            }

            /// <summary>
            /// Prints the position, then one line per row with '#' where cells.j is true and '.'
            /// elsewhere.
            /// </summary>
            public override string ToString()
            {
                StringBuilder text = new StringBuilder(ckc * ckd + ckd + 1);
                int index = 0;
                for (int row = 0; row < ckd; row++)
                {
                    for (int column = 0; column < ckc; column++)
                    {
                        if (cells.j(index))
                        {
                            text.Append('#');
                        }
                        else
                        {
                            text.Append('.');
                        }
                        index++;
                    }
                    text.Append('\n');
                }
                object[] parts = new object[6];
                parts[0] = "x: ";
                parts[1] = R;
                parts[2] = " y: ";
                parts[3] = B;
                parts[4] = "\n";
                parts[5] = text.ToString();
                return string.Concat(parts);
            }
        }
    }
}
