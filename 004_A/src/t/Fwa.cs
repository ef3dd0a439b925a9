/*
 * Moves groups of graph nodes, with their edges and edge labels, to positions where they do not
 * collide with the other groups, optionally landing their centers on guide lines. W tags each node
 * with a group and calls v, which builds one GVZ per group and, while time is left, places each
 * non-fixed group in one of two ways: through FindLineCandidate followed by Snap, or through
 * PlaceFreely. Both searches draw elements into Grid occupancy bitmaps whose cells are gridSpacing
 * layout units wide. They slide the group's grid outward ring by ring from its current center and
 * apply the accepted cell shift to the real layout through GVZ.Y. The fields graph, cel,
 * gridSpacing and startTime are shared by all these helpers for the length of one v call.
 */
using System;
using System.Text;

namespace t
{
    internal sealed partial class Fwa
    {
        /// <summary>
        /// Computed once, through helper calls, from int.MaxValue's magnitude. GetMinimumSpacing
        /// divides the combined width and height of the drawing by it, so the minimum cell size it
        /// returns depends on the size of the whole layout.
        /// </summary>
        private static readonly int SqrtMaxValue = ru.vx(FQt.i(Ft.b(2.147483647e+09, 148, 130), 86, 102));

        /// <summary>
        /// Assigned at the start of each v call before any GVZ is built, because GVZ construction
        /// and Element read edge labels, paths and node layouts from it.
        /// </summary>
        private rt graph;
        private bool strictMode;
        /// <summary>
        /// Created only when graph.tM(YZ.X) returns something. At the end of each v call it is
        /// released through HH and set back to null.
        /// </summary>
        private ss groupingSupport;
        /// <summary>
        /// Together with ignoreEdges and ignoreLabels, this decides which element types go into
        /// obstacle and component grids. When all three are true, v builds the groups but moves
        /// nothing.
        /// </summary>
        private bool ignoreNodes;
        private bool ignoreEdges;
        /// <summary>
        /// The ru.G() value taken when v starts; HasTimeLeft measures the budget from it.
        /// </summary>
        private long startTime;
        private bool centerLinesEnabled;
        /// <summary>
        /// Side of one grid cell in layout units; every Grid coordinate is a layout coordinate
        /// divided by this value. With adaptiveGrid the searches overwrite it for each group and
        /// write the saved value back when they finish. Without adaptiveGrid, the value raised by
        /// GetMinimumSpacing stays in place for later groups.
        /// </summary>
        private double gridSpacing = 10d;
        /// <summary>
        /// int.MaxValue is the no-limit sentinel that GetSearchRadius passes through without
        /// dividing.
        /// </summary>
        private int maximumRadius = int.MaxValue;
        /// <summary>
        /// Step between search rings in layout units, turned into cells by dividing by gridSpacing.
        /// </summary>
        private int radiusStep = 10;
        /// <summary>
        /// Layout-unit padding drawn around node boxes in a group's own grid; it is also part of
        /// the adaptive cell-size formula.
        /// </summary>
        private int spacing = 15;
        /// <summary>
        /// Layout-unit range that decides which lines take part in intersections in SplitLines, and
        /// which intersections count as near in FindCandidate.
        /// </summary>
        private int lineDistance = 200;
        private bool ignoreLabels = true;
        /// <summary>
        /// Budget compared with the ru.G() difference since startTime; once it is used up,
        /// remaining groups are skipped and ring searches stop early.
        /// </summary>
        private long maximumDuration = 1000L;
        private bool snapToLines = true;
        private bool adaptiveGrid = true;
        /// <summary>
        /// When false, CreateGrid runs FillGaps on each grid it builds.
        /// </summary>
        private bool skipGapFilling = true;

        public Fwa()
        {
        }

        /// <summary>
        /// The SpecialName methods below each read or write one setting field. The placement code
        /// reads the fields directly at call time, so a change takes effect on the next v call.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool d()
        {
            return skipGapFilling;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void e(bool p)
        {
            skipGapFilling = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool k()
        {
            return adaptiveGrid;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(bool p)
        {
            adaptiveGrid = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool m()
        {
            return centerLinesEnabled;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void f(bool p)
        {
            centerLinesEnabled = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int j()
        {
            return lineDistance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void d(int p)
        {
            lineDistance = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool f()
        {
            return snapToLines;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(bool p)
        {
            snapToLines = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            return ignoreLabels;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void h(bool p)
        {
            ignoreLabels = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long c()
        {
            return maximumDuration;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(long p)
        {
            maximumDuration = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool o()
        {
            return ignoreNodes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void d(bool p)
        {
            ignoreNodes = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool g()
        {
            return ignoreEdges;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool p)
        {
            ignoreEdges = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int n()
        {
            return spacing;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int p)
        {
            spacing = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int l()
        {
            return radiusStep;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(int p)
        {
            radiusStep = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool i()
        {
            return strictMode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void g(bool p)
        {
            strictMode = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int e()
        {
            return maximumRadius;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(int p)
        {
            maximumRadius = p;
        }

        /// <summary>
        /// Returns the cell size as it is now; during a search with adaptiveGrid this is the
        /// per-group value, not the configured one.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return gridSpacing;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double p)
        {
            gridSpacing = p;
        }

        /// <summary>
        /// Turns maximumRadius into a radius in cells. The int.MaxValue sentinel stays unbounded;
        /// otherwise the value comes from maximumRadius / gridSpacing, for example 200 / 10 = 20
        /// before the helper calls. With an area, the result is combined with area.q() through
        /// Cd.ZF.o.
        /// </summary>
        private int GetSearchRadius(Fwd area)
        {
            int radius;
            if (maximumRadius == int.MaxValue)
            {
                radius = int.MaxValue;
            }
            else
            {
                radius = ru.vx(FQt.i(maximumRadius / gridSpacing, 218, 234));
            }
            int result = radius;
            if (area != null)
            {
                result = Cd.ZF.o(result, area.q(), 266, 325);
            }
            return result;
        }

        /// <summary>
        /// Builds the node-to-group map that v needs. Nodes in components map to their rr, and
        /// every other node the graph yields maps to one shared fixedId string, which v then treats
        /// as the fixed group. The map comes from graph.ah() and is handed to graph.sU once v
        /// returns.
        /// </summary>
        public void W(rt graph, rr[] components, rJ areas, rJ lines)
        {
            rY componentIds = graph.ah();
            string fixedId = "fixed component";
            for (int i = 0; i < components.Length; i++)
            {
                rr component = components[i];
                for (rl cursor = component.m(); cursor.V; cursor.l())
                {
                    rB node = cursor.D;
                    componentIds.t((object)node, (object)component);
                }
            }
            for (rl cursor = graph.aL(); cursor.V; cursor.l())
            {
                rB node = cursor.D;
                // Untagged nodes get the shared marker, because v throws on any node without an
                // id.
                if (componentIds.t((object)node) == null)
                {
                    componentIds.t((object)node, (object)fixedId);
                }
            }
            v(graph, (FJ)componentIds, (object)fixedId, areas, lines);
            graph.sU(componentIds);
        }

        /// <summary>
        /// Groups the graph's nodes by their id in componentIds, keeping first-seen order in ids.
        /// It then creates one GVZ per group whose fixed flag is MV.O's result for that id and
        /// fixedId. Unless all three ignore flags are set, it visits the groups in that order and
        /// places each non-fixed one while time is left. Guide lines and area are looked up by
        /// group id in lines and areas, and either map may be null.
        /// </summary>
        public void v(rt graph, FJ componentIds, object fixedId, rJ areas, rJ lines)
        {
            // Resetting startTime here gives every call its own maximumDuration budget.
            startTime = ru.G();
            this.graph = graph;
            if (graph.tM(YZ.X) != null)
            {
                groupingSupport = new ss(graph);
            }
            Fw ids = new Fw();
            lQ nodesById = new lQ();
            for (rl cursor = graph.aL(); cursor.V; cursor.l())
            {
                rB node = cursor.D;
                object id = componentIds.t(node);
                if (id == null)
                {
                    // Every node must carry an id; a null id aborts the run before anything is
                    // moved.
                    throw new System.Exception("found node without component id");
                }
                // The first node with a given id creates the group list and records the id, so
                // groups are placed in the order their first nodes appear.
                if (!nodesById.tv(id))
                {
                    rr nodes = new rr();
                    nodes.Add(node);
                    nodesById.J(id, nodes);
                    ids.Add(id);
                }
                else
                {
                    ((rr)nodesById.tZ(id)).Add(node);
                }
            }
            cel = new Fw();
            for (FN cursor = ids.X(); cursor.V; cursor.l())
            {
                object id = cursor.d;
                rr nodes = (rr)nodesById.tZ(id);
                // Edge filter is null here, so every edge whose two endpoints both lie in the
                // group becomes an element.
                GVZ component = new GVZ(this, id, nodes, MV.O<object, object>(id, fixedId, 657, 673), null);
                cel.Add(component);
            }
            if (!ignoreEdges || !ignoreLabels || !ignoreNodes)
            {
                // Centers of groups already handled in this loop; AddCenterLines offers guide
                // lines through the ones near the current group.
                Fw centers = new Fw();
                for (FN cursor = cel.X(); cursor.V; cursor.l())
                {
                    GVZ component = (GVZ)cursor.d;
                    // This continues rather than breaks: once time runs out, the remaining groups
                    // are still visited but are neither moved nor added to centers.
                    if (component.b() || !HasTimeLeft())
                    {
                        continue;
                    }
                    FwK componentLines = lines == null ? null : (FwK)lines.tZ(component.a());
                    Fwd area = areas == null ? null : (Fwd)areas.tZ(component.a());
                    // A group without a line list is placed freely. A group with one tries a line
                    // position first, and falls back to free placement when no candidate comes
                    // back.
                    if (componentLines == null)
                    {
                        PlaceFreely(component, area);
                    }
                    else
                    {
                        FC bounds = component.d();
                        if (centerLinesEnabled)
                        {
                            // Appends to the line list object taken from the lines map, so the
                            // extra lines stay in that map after v returns.
                            AddCenterLines(bounds, componentLines, centers);
                        }
                        GVW candidate = FindLineCandidate(component, area, componentLines, false);
                        if (candidate == null)
                        {
                            PlaceFreely(component, area);
                        }
                        else if (snapToLines)
                        {
                            // Only with snapToLines is the group aligned exactly to the
                            // candidate's lines. FindLineCandidate has already applied the
                            // cell-level shift in either case.
                            Snap(component, candidate);
                        }
                    }
                    // Center taken after placement, so later groups get guide lines through where
                    // this one ended up.
                    FC placed = component.d();
                    FY center = new FY(placed.V + 0.5 * placed.e, placed.O + 0.5 * ((Fe)placed).C);
                    centers.Add(center);
                }
            }
            // Released even when nothing was placed, so the next call starts without grouping
            // support unless the graph still provides YZ.X data.
            if (groupingSupport != null)
            {
                groupingSupport.HH();
                groupingSupport = null;
            }
        }

        /// <summary>
        /// Variant for one movable node set. nodes forms a non-fixed group whose id is the list
        /// itself, and the nodes accepted by fixedNodes form a second, fixed group that only acts
        /// as obstacles. edgeFilter limits which edges of both groups become elements. A node that
        /// is in nodes and is also accepted by fixedNodes belongs to both groups.
        /// </summary>
        public void v(rt graph, FJ fixedNodes, FJ edgeFilter, rr nodes, Fwd area, FwK lines, bool restricted)
        {
            startTime = ru.G();
            this.graph = graph;
            if (graph.tM(YZ.X) != null)
            {
                groupingSupport = new ss(graph);
            }
            cel = new Fw();
            cel.Add(new GVZ(this, nodes, nodes, false, edgeFilter));
            rr fixedComponent = new rr();
            for (rl cursor = graph.aL(); cursor.V; cursor.l())
            {
                rB node = cursor.D;
                if (fixedNodes.p(node))
                {
                    fixedComponent.Add(node);
                }
            }
            cel.Add(new GVZ(this, fixedComponent, fixedComponent, true, edgeFilter));
            if (!ignoreEdges || !ignoreLabels || !ignoreNodes)
            {
                for (FN cursor = cel.X(); cursor.V; cursor.l())
                {
                    GVZ component = (GVZ)cursor.d;
                    if (component.b() || !HasTimeLeft())
                    {
                        continue;
                    }
                    // A null line list, or one with its s flag set, sends the group to free
                    // placement. Otherwise restricted is passed on, so that only lines with the M
                    // flag are used when it is true.
                    if (lines == null || lines.s)
                    {
                        PlaceFreely(component, area);
                    }
                    else
                    {
                        GVW candidate = FindLineCandidate(component, area, lines, restricted);
                        if (candidate == null)
                        {
                            PlaceFreely(component, area);
                        }
                        else if (snapToLines)
                        {
                            Snap(component, candidate);
                        }
                    }
                    // In a non-strict run with snapping, the group's bounds are pushed back within
                    // area.r afterwards; MoveIntoArea returns at once for a null area.
                    if (snapToLines && !strictMode)
                    {
                        MoveIntoArea(component, area);
                    }
                }
            }
            if (groupingSupport != null)
            {
                groupingSupport.HH();
                groupingSupport = null;
            }
        }

        /// <summary>
        /// Looks at each earlier center that lies closer than 500 layout units to bounds, measured
        /// with Distance. For each one it adds two GridLines through that center, each reaching
        /// 5000 units to either side, one varying center.bf and one varying center.bi. The
        /// distance, passed through ru.vx, becomes the priority. For a center with bf = 100 and bi
        /// = 50, the first line runs from bf -4900 to 5100 at bi 50.
        /// </summary>
        private void AddCenterLines(FC bounds, FwK lines, Fw centers)
        {
            for (FN cursor = centers.X(); cursor.V; cursor.l())
            {
                FY center = (FY)cursor.d;
                double distance = Distance(bounds, center);
                if (distance < 500d)
                {
                    lines.Add(new GridLine(new FY(center.bf - 5000d, center.bi), new FY(center.bf + 5000d, center.bi), ru.vx(distance)));
                    lines.Add(new GridLine(new FY(center.bf, center.bi - 5000d), new FY(center.bf, center.bi + 5000d), ru.vx(distance)));
                }
            }
        }

        /// <summary>
        /// Sorts in place with CandidateComparer.
        /// </summary>
        internal void SortCandidates(Fw candidates)
        {
            candidates.aP(new CandidateComparer());
        }

        /// <summary>
        /// Returns 0 when rectangle.G accepts the point. Otherwise it builds the four side segments
        /// from the corner (b_, c_) and the extents N and G, and folds the point's SegmentDistance
        /// to each side into one running value; the last fold uses Math.Min.
        /// </summary>
        internal static double Distance(FC rectangle, FY point)
        {
            if (rectangle.G(point.bf, point.bi))
            {
                return 0d;
            }
            FY topLeft = new FY(rectangle.b_, rectangle.c_);
            FY bottomLeft = new FY(topLeft.bf, topLeft.bi + rectangle.N);
            FY bottomRight = new FY(bottomLeft.bf + ((Fe)rectangle).G, bottomLeft.bi);
            FY topRight = new FY(bottomRight.bf, topLeft.bi);
            double distance = double.MaxValue;
            FG leftSide = new FG(topLeft, bottomLeft);
            distance = MV.g(distance, SegmentDistance(leftSide, point), 326, 374);
            FG rightSide = new FG(topRight, bottomRight);
            distance = MV.g(distance, SegmentDistance(rightSide, point), 40, 24);
            FG topSide = new FG(topLeft, topRight);
            distance = MV.g(distance, SegmentDistance(topSide, point), 772, 820);
            FG bottomSide = new FG(bottomLeft, bottomRight);
            distance = System.Math.Min(distance, SegmentDistance(bottomSide, point));
            return distance;
        }

        /// <summary>
        /// Aligns the group's center with the layout-space lines behind a candidate. For each
        /// GridLine in candidate.r it reads the original segment kept by ToGridSegment and shifts
        /// along one axis only, by the gap between that segment's coordinate and the center's. An
        /// intersection candidate carries two lines and so is aligned on both axes. The center is
        /// computed once, before any shift.
        /// </summary>
        private void Snap(GVZ component, GVW candidate)
        {
            FC bounds = component.d();
            FY center = new FY(bounds.V + 0.5 * bounds.e, bounds.O + 0.5 * ((Fe)bounds).C);
            if (!candidate.r.s)
            {
                for (FN cursor = candidate.r.X(); cursor.V; cursor.l())
                {
                    GridLine line = (GridLine)cursor.d;
                    FG original = line.b();
                    // Equal b values at both ends select a shift of the first offset only;
                    // otherwise the second offset is used. For an original line at b = 120 and a
                    // center at b = 113, the group moves by 7 along that axis.
                    if (original.Q.b == original.G.b)
                    {
                        component.Y(original.Q.b - center.b, 0d);
                    }
                    else
                    {
                        component.Y(0d, original.Q.a_ - center.a_);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the group's bounds back inside area.r, one axis at a time. It does nothing when
        /// there is no area, no area bounds, area.cey is set, or areaBounds.ts(bounds) holds.
        /// </summary>
        private void MoveIntoArea(GVZ component, Fwd area)
        {
            if (area == null || area.r == null || area.cey)
            {
                return;
            }
            FC areaBounds = area.r;
            FY areaCenter = new FY(areaBounds.V + 0.5 * areaBounds.e, areaBounds.O + 0.5 * ((Fe)areaBounds).C);
            FC bounds = component.d();
            FY center = new FY(bounds.V + 0.5 * bounds.e, bounds.O + 0.5 * ((Fe)bounds).C);
            if (areaBounds.ts(bounds))
            {
                return;
            }
            // Per axis, an area smaller than the group centers the group on it; otherwise the side
            // that sticks out is pulled back in. Example on the first axis: area V = 0, e = 100
            // and group V = 90, e = 30. The test 0 > 90 fails and 100 < 120 holds, so the shift is
            // 100 - 90 - 30 = -20 and the group ends up at V = 70.
            if (((Fe)areaBounds).G < ((Fe)bounds).G)
            {
                component.Y(areaCenter.bf - center.bf, 0d);
            }
            else if (areaBounds.V > bounds.V)
            {
                component.Y(areaBounds.V - bounds.V, 0d);
            }
            else if (areaBounds.V + areaBounds.e < bounds.V + bounds.e)
            {
                component.Y(areaBounds.V + areaBounds.e - bounds.V - bounds.e, 0d);
            }
            // The second axis is tested against the bounds taken before the first shift; the first
            // shift does not change them.
            if (areaBounds.N < bounds.N)
            {
                component.Y(0d, areaCenter.bi - center.bi);
            }
            else if (areaBounds.O > bounds.O)
            {
                component.Y(0d, areaBounds.O - bounds.O);
            }
            else if (areaBounds.O + ((Fe)areaBounds).C < bounds.O + ((Fe)bounds).C)
            {
                component.Y(0d, areaBounds.O + ((Fe)areaBounds).C - bounds.O - ((Fe)bounds).C);
            }
        }

        /// <summary>
        /// Works with squared lengths. It moves the segment start to the origin, and if the point
        /// projects beyond the end it measures to the end instead, else it subtracts the squared
        /// projection to keep only the perpendicular part. Example: segment (0,0)-(10,0) and point
        /// (5,3) give dot 50, then dot 50 again from the end, projection 2500 / 100 = 25, and
        /// squared 25 + 9 - 25 = 9, which is then passed to Ft.b.
        /// </summary>
        internal static double SegmentDistance(FG segment, FY point)
        {
            double x1 = segment.Q.bf;
            double x2 = segment.G.bf;
            double y1 = segment.Q.bi;
            double y2 = segment.G.bi;
            double px = point.b;
            double py = point.a_;
            x2 -= x1;
            y2 -= y1;
            px -= x1;
            py -= y1;
            double projection = 0d;
            double dot = px * x2 + py * y2;
            // A dot of 0 or less means the point lies behind the start, so projection stays 0 and
            // the squared length from the start is used.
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
            double squared = px * px + py * py - projection;
            // Rounding can make the difference slightly negative, so it is clamped to 0.
            if (squared < 0d)
            {
                return 0d;
            }
            return Ft.b(squared, 635, 621);
        }

        /// <summary>
        /// True while the ru.G() difference since the last v start is below maximumDuration; both
        /// searches and both v loops test it before doing more work.
        /// </summary>
        internal bool HasTimeLeft()
        {
            return ru.G() - startTime < maximumDuration;
        }

        /// <summary>
        /// Lower bound for the cell size. It takes the box spanning every other group in cel, adds
        /// this group's own extents to get total width and height, and divides each by
        /// SqrtMaxValue. The result is the floor of the larger of 5 × margin plus each quotient,
        /// where margin is Vh.b of the two quotients.
        /// </summary>
        private int GetMinimumSpacing(GVZ component)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            for (FN cursor = cel.X(); cursor.V; cursor.l())
            {
                GVZ other = (GVZ)cursor.d;
                if (other == component)
                {
                    continue;
                }
                FC bounds = other.d();
                minX = MV.g(minX, bounds.V, 622, 606);
                minY = MV.g(minY, bounds.O, 590, 638);
                maxX = Vh.b(maxX, bounds.V + bounds.e, 684, 727);
                maxY = Vh.b(maxY, bounds.O + ((Fe)bounds).C, 240, 139);
            }
            FC componentBounds = component.d();
            double totalWidth = maxX - minX + componentBounds.e;
            double totalHeight = maxY - minY + ((Fe)componentBounds).C;
            double margin = Vh.b(totalWidth / SqrtMaxValue, totalHeight / SqrtMaxValue, 540, 615);
            return ru.vx(System.Math.Floor(System.Math.Max(5d * margin + totalWidth / SqrtMaxValue, 5d * margin + totalHeight / SqrtMaxValue)));
        }

        /// <summary>
        /// Tries to put the group's center onto one of the guide lines, or onto an intersection of
        /// two lines, near where the group now is. It builds the cell size, the obstacle grid and
        /// the group grid, hands the ring search to Grid.FindCandidate, and applies the resulting
        /// cell shift to the layout. It returns the candidate so that v can call Snap, or null so
        /// that v falls back to PlaceFreely.
        /// </summary>
        private GVW FindLineCandidate(GVZ component, Fwd area, FwK lines, bool restricted)
        {
            FC bounds = component.d();
            // Saved so that the adaptive value can be written back at the end; the early return
            // after the area check returns before that write-back.
            double previousSpacing = gridSpacing;
            if (adaptiveGrid)
            {
                // Adaptive cell size from the padded group area divided by 150, through helper
                // calls. For a 100 by 50 group with spacing 15 the product is 80 × 130 / 150,
                // about 69.3, before the helpers.
                gridSpacing = ru.vx(MP.KH.I(Ft.b((bounds.N + 2 * spacing) * (((Fe)bounds).G + 2 * spacing) / 150d, 53, 35), 663, 'ʀ'));
            }
            // Combined with the bound from GetMinimumSpacing. The result is stored in the shared
            // field before any grid is built, because CreateGrid and MarkSegment divide by it.
            gridSpacing = Vh.b(gridSpacing, GetMinimumSpacing(component), 697, 706);
            if (area != null)
            {
                // area.G receives the bounds and cell size before it is asked. In a non-strict run
                // with area.cey unset, a true area.G() ends the search with null.
                area.G(bounds, gridSpacing);
                if (!strictMode && !area.cey && area.G())
                {
                    return null;
                }
            }
            FY center = new FY(bounds.V + 0.5 * bounds.e, bounds.O + 0.5 * ((Fe)bounds).C);
            // Obstacles come from every other group, fixed groups included, with no area filter;
            // PlaceFreely filters by area instead.
            Fw obstacles = CollectObstacles(null, component);
            Grid obstacleGrid = CreateGrid(obstacles, 0d);
            Fw elements = CollectElements(component);
            double padding = spacing;
            double lineMargin;
            // With snapping on and the line list's s flag unset, node padding grows by one cell
            // width. With spacing 15 and gridSpacing 10, that gives 25 layout units of padding
            // around each node.
            if (lines.s)
            {
                lineMargin = 0d;
            }
            else if (snapToLines)
            {
                lineMargin = gridSpacing;
            }
            else
            {
                lineMargin = 0d;
            }
            Grid componentGrid = CreateGrid(elements, padding + lineMargin);
            // Cell position of the group's center; the search rings are drawn around it.
            int column = ru.vx(FQt.i(center.bf / gridSpacing, 689, 641));
            int row = ru.vx(FQt.i(center.bi / gridSpacing, 952, 904));
            int step = ru.vx(Vh.b(1d, MP.KH.I(radiusStep / gridSpacing, 375, 'Š'), 331, 304));
            int radius = GetSearchRadius(area);
            // Element 0 holds lines that reach the search square, and element 1 those within
            // lineDistance. Only element 1 is intersected.
            Fw[] splitLines = SplitLines(radius, lines, column, row);
            Fw intersections = CollectIntersections(splitLines[1]);
            bool allowOverlaps;
            // Overlap is never accepted in strict mode or with area.cey set. A group grid under
            // 150 cells may always settle for its least-overlapping spot; a larger one may do so
            // only with adaptiveGrid.
            if (strictMode || (area != null && area.cey))
            {
                allowOverlaps = false;
            }
            else if (componentGrid.width * componentGrid.height < 150)
            {
                allowOverlaps = true;
            }
            else
            {
                allowOverlaps = adaptiveGrid;
            }
            GVW candidate = componentGrid.FindCandidate(obstacleGrid, column, row, step, radius, allowOverlaps, area, splitLines[0], intersections, restricted);
            if (candidate != null)
            {
                // Moves every node and edge by the grid's total cell shift times the cell size;
                // shifts (3, -2) with gridSpacing 10 move the group by (30, -20).
                component.Y(componentGrid.GetShiftX() * gridSpacing, componentGrid.GetShiftY() * gridSpacing);
            }
            if (adaptiveGrid)
            {
                gridSpacing = previousSpacing;
            }
            return candidate;
        }

        /// <summary>
        /// Converts the lines to cell coordinates and splits them into two lists. The first holds
        /// lines whose cell box reaches the square of the search radius around (column, row), or
        /// every line when the radius is unbounded. The second holds lines whose cell box lies
        /// within lineDistance / gridSpacing cells of that point, and CollectIntersections works on
        /// it. A line can be in both lists.
        /// </summary>
        private Fw[] SplitLines(int radius, FwK lines, int column, int row)
        {
            Fw[] result = new Fw[2];
            result[0] = new Fw();
            result[1] = new Fw();
            int horizontalCount = 0;
            int verticalCount = 0;
            rN cursor = ((rG)lines).y();
            while (cursor.V)
            {
                FG line = (FG)cursor.I();
                bool accepted;
                // Equal b values at both ends are counted as vertical; otherwise the a_ values
                // must match, or the run throws. The counter rises before the test, so the 100th
                // and later lines of either kind are dropped.
                if (line.Q.b == line.G.b)
                {
                    verticalCount++;
                    accepted = verticalCount < 100;
                }
                else
                {
                    if (line.Q.a_ != line.G.a_)
                    {
                        throw new System.Exception("found non horizontal/vertical line segment!");
                    }
                    horizontalCount++;
                    accepted = horizontalCount < 100;
                }
                if (!accepted)
                {
                    continue;
                }
                GridLine segment = ToGridSegment(line, gridSpacing);
                double minX = MV.g(segment.Q.bf, segment.G.bf, 972, 1020);
                double maxX = Vh.b(segment.Q.bf, segment.G.bf, 994, 921);
                double minY = MV.g(segment.Q.bi, segment.G.bi, 708, 756);
                double maxY = Vh.b(segment.Q.bi, segment.G.bi, 959, 964);
                if (radius >= int.MaxValue)
                {
                    result[0].Add(segment);
                }
                else
                {
                    // A line is outside when its cell box ends before the square starts on either
                    // axis, or starts after it ends. Example: column 5, radius 20 and a segment
                    // with maxX -20 give 5 - 20 = -15 > -20, so the line is left out.
                    bool outside = column - radius > maxX || column + radius < minX || row - radius > maxY || row + radius < minY;
                    if (!outside)
                    {
                        result[0].Add(segment);
                    }
                }
                double distance = FQt.i(lineDistance / gridSpacing, 444, 396);
                bool far = column - distance > maxX || column + distance < minX || row - distance > maxY || row + distance < minY;
                if (!far)
                {
                    result[1].Add(segment);
                }
            }
            return result;
        }

        /// <summary>
        /// Hands the lines and a GVq to FM.V. Each pair passed to GVq.O that has an intersection
        /// point ends up in the returned list as a GVW holding both lines.
        /// </summary>
        private Fw CollectIntersections(Fw lines)
        {
            GVq collector = new GVq();
            FM.V(lines, collector);
            return collector.a();
        }

        /// <summary>
        /// Places the group without lines. It builds the same cell size and grids as
        /// FindLineCandidate, but the obstacles are limited to the area and the padding is only
        /// spacing, and then it searches rings with Grid.FindFreePlace. It returns whether the
        /// group was moved; a fit at distance 0 reports false, and the group keeps its position.
        /// </summary>
        private bool PlaceFreely(GVZ component, Fwd area)
        {
            double previousSpacing = gridSpacing;
            FC bounds = component.d();
            if (adaptiveGrid)
            {
                gridSpacing = ru.vx(MP.KH.I(Ft.b((bounds.N + 2 * spacing) * (((Fe)bounds).G + 2 * spacing) / 150d, 809, 831), 801, '\u0336'));
            }
            // Unlike FindLineCandidate, this step uses Math.Max, so the cell size never drops
            // below GetMinimumSpacing's bound.
            gridSpacing = System.Math.Max(gridSpacing, (double)GetMinimumSpacing(component));
            if (area != null)
            {
                area.G(bounds, gridSpacing);
                if (!strictMode && !area.cey && area.G())
                {
                    return false;
                }
            }
            FY center = new FY(bounds.V + 0.5 * bounds.e, bounds.O + 0.5 * ((Fe)bounds).C);
            // Only obstacles for which element.j accepts the area bounds are drawn, when an area
            // is given.
            Fw obstacles = CollectObstacles(area, component);
            Grid obstacleGrid = CreateGrid(obstacles, 0d);
            Fw elements = CollectElements(component);
            Grid componentGrid = CreateGrid(elements, spacing);
            int column = ru.vx(FQt.i(center.bf / gridSpacing, 558, 542));
            int row = ru.vx(FQt.i(center.bi / gridSpacing, 714, 762));
            int step = ru.vx(Vh.b(1d, MP.KH.I(radiusStep / gridSpacing, 437, 'Ƣ'), 194, 185));
            int radius = GetSearchRadius(area);
            // Same overlap rules as FindLineCandidate; the 150-cell test is only written the other
            // way round.
            bool allowOverlaps;
            if (strictMode || (area != null && area.cey))
            {
                allowOverlaps = false;
            }
            else if (componentGrid.width * componentGrid.height >= 150)
            {
                allowOverlaps = adaptiveGrid;
            }
            else
            {
                allowOverlaps = true;
            }
            bool placed = componentGrid.FindFreePlace(obstacleGrid, column, row, step, radius, area, allowOverlaps);
            if (placed)
            {
                component.Y(componentGrid.GetShiftX() * gridSpacing, componentGrid.GetShiftY() * gridSpacing);
            }
            else if (area != null && (strictMode || area.cey))
            {
                radius = GetSearchRadius(null);
                obstacles = CollectObstacles(null, component);
                obstacleGrid = CreateGrid(obstacles, 0d);
                // area.a(false) is in force only for the retry and is set to true afterwards,
                // whatever its state was before.
                area.a(false);
                placed = componentGrid.FindFreePlace(obstacleGrid, column, row, step, radius, area, false);
                area.a(true);
                if (placed)
                {
                    component.Y(componentGrid.GetShiftX() * gridSpacing, componentGrid.GetShiftY() * gridSpacing);
                }
            }
            if (adaptiveGrid)
            {
                gridSpacing = previousSpacing;
            }
            return placed;
        }

        /// <summary>
        /// Divides both endpoints by cellSize, through helper calls, to get cell coordinates; for
        /// example, endpoints (25, 40) and (25, 90) with cell size 10 give quotients (2.5, 4) and
        /// (2.5, 9). The priority is copied from a GridLine, or set to 100 for a plain FG. The
        /// source line is kept as original so that Snap can align to exact layout coordinates
        /// later.
        /// </summary>
        internal static GridLine ToGridSegment(FG line, double cellSize)
        {
            int priority;
            if (line is GridLine)
            {
                priority = ((GridLine)line).a();
            }
            else
            {
                priority = 100;
            }
            FY start = line.Q;
            FY end = line.G;
            FY gridStart = new FY((double)ru.vx(FQt.i(start.bf / cellSize, 1002, 986)), (double)ru.vx(FQt.i(start.bi / cellSize, 165, 149)));
            FY gridEnd = new FY((double)ru.vx(FQt.i(end.bf / cellSize, 766, 718)), (double)ru.vx(FQt.i(end.bi / cellSize, 685, 669)));
            return new GridLine(gridStart, gridEnd, priority, line);
        }

        /// <summary>
        /// Collects the elements of every group other than component whose type is active: labels
        /// (type 2 or 3) unless ignoreLabels, edges (type 1) unless ignoreEdges, and nodes (type 0)
        /// unless ignoreNodes. With an area that has bounds, an element also needs element.j to
        /// accept those bounds.
        /// </summary>
        private Fw CollectObstacles(Fwd area, GVZ component)
        {
            Fw result = new Fw();
            FC areaBounds = area == null ? null : area.r;
            for (FN componentCursor = cel.X(); componentCursor.V; componentCursor.l())
            {
                GVZ other = (GVZ)componentCursor.d;
                if (other == component)
                {
                    continue;
                }
                for (FN cursor = other.c().X(); cursor.V; cursor.l())
                {
                    Element element = (Element)cursor.d;
                    bool relevant;
                    if (!ignoreLabels && element.a())
                    {
                        relevant = true;
                    }
                    else if (!ignoreEdges && element.type == 1)
                    {
                        relevant = true;
                    }
                    else
                    {
                        relevant = !ignoreNodes && element.type == 0;
                    }
                    if (relevant && (areaBounds == null || element.j(areaBounds)))
                    {
                        result.Add(element);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same type filter as CollectObstacles, applied to this group's own elements, with no area
        /// test.
        /// </summary>
        private Fw CollectElements(GVZ component)
        {
            Fw result = new Fw();
            for (FN cursor = component.c().X(); cursor.V; cursor.l())
            {
                Element element = (Element)cursor.d;
                if (!ignoreLabels && element.a())
                {
                    result.Add(element);
                }
                else if (!ignoreEdges && element.type == 1)
                {
                    result.Add(element);
                }
                else if (!ignoreNodes && element.type == 0)
                {
                    result.Add(element);
                }
            }
            return result;
        }

        /// <summary>
        /// Rasterizes elements into a new Grid in two passes. The first pass finds the cell range
        /// covered by edge segment endpoints and by element boxes, and widens it by two cells on
        /// every side. The second pass marks cells: edges through MarkSegment, and boxes as
        /// rectangles. Only node boxes (type 0) get padding; labels always use their plain box.
        /// </summary>
        private Grid CreateGrid(Fw elements, double padding)
        {
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            int minRow = int.MaxValue;
            int maxRow = int.MinValue;
            Fa.sK rect = new Fa.sK();
            for (FN cursor = elements.X(); cursor.V; cursor.l())
            {
                Element element = (Element)cursor.d;
                // For edges, only segment endpoints set the range, which is enough because
                // MarkSegment only marks cells between the two ends.
                if (element.type == 1)
                {
                    rd path = graph.Yq((FZ)element.item);
                    for (FK segments = path.Ue(); segments.V; segments.l())
                    {
                        FG segment = segments.Q;
                        minColumn = Cd.ZF.o(minColumn, ru.vx(FQt.i(segment.Q.bf / gridSpacing, 87, 103)), 360, 295);
                        maxColumn = wK.J(maxColumn, ru.vx(FQt.i(segment.Q.bf / gridSpacing, 585, 633)), 'ĝ', 318);
                        minRow = Cd.ZF.o(minRow, ru.vx(FQt.i(segment.Q.bi / gridSpacing, 538, 554)), 401, 478);
                        maxRow = wK.J(maxRow, ru.vx(FQt.i(segment.Q.bi / gridSpacing, 509, 461)), 'Ũ', 331);
                        minColumn = Cd.ZF.o(minColumn, ru.vx(FQt.i(segment.G.bf / gridSpacing, 6, 54)), 10, 69);
                        maxColumn = wK.J(maxColumn, ru.vx(FQt.i(segment.G.bf / gridSpacing, 611, 595)), '\u0096', 181);
                        minRow = Cd.ZF.o(minRow, ru.vx(FQt.i(segment.G.bi / gridSpacing, 643, 691)), 699, 756);
                        maxRow = wK.J(maxRow, ru.vx(FQt.i(segment.G.bi / gridSpacing, 574, 526)), 'π', 995);
                    }
                }
                else if (padding > 0d && element.type == 0)
                {
                    FC box = element.BoundingBox;
                    rect.Q(box.b_ - padding, box.c_ - padding, ((Fe)box).G + 2d * padding, box.N + 2d * padding);
                    minColumn = Cd.ZF.o(ru.vx(FQt.i(rect.bw / gridSpacing, 188, 140)), minColumn, 452, 395);
                    minRow = Cd.ZF.o(ru.vx(FQt.i(rect.E / gridSpacing, 748, 732)), minRow, 998, 937);
                    maxColumn = wK.J(ru.vx(FQt.i((rect.bw + rect.bx) / gridSpacing, 872, 856)), maxColumn, '6', 21);
                    maxRow = System.Math.Max(ru.vx(FQt.i((rect.E + rect.q) / gridSpacing, 113, 65)), maxRow);
                }
                else
                {
                    FC box = element.BoundingBox;
                    rect.Q(box.b_, box.c_, ((Fe)box).G, box.N);
                    minColumn = Cd.ZF.o(ru.vx(FQt.i(rect.bw / gridSpacing, 129, 177)), minColumn, 486, 425);
                    minRow = Cd.ZF.o(ru.vx(FQt.i(rect.E / gridSpacing, 326, 374)), minRow, 213, 154);
                    maxColumn = wK.J(ru.vx(FQt.i((rect.bw + rect.bx) / gridSpacing, 567, 519)), maxColumn, 'Â', 225);
                    maxRow = wK.J(ru.vx(FQt.i((rect.E + rect.q) / gridSpacing, 262, 310)), maxRow, '\u0381', 930);
                }
            }
            // Grid.R and Grid.m throw for cells outside the grid, so every cell marked below must
            // fall inside this range plus the two-cell margin.
            minColumn -= 2;
            minRow -= 2;
            maxColumn += 2;
            maxRow += 2;
            Grid grid = new Grid(this, minColumn, minRow, maxColumn - minColumn, maxRow - minRow);
            for (FN cursor = elements.X(); cursor.V; cursor.l())
            {
                Element element = (Element)cursor.d;
                if (element.type == 1)
                {
                    rd path = graph.Yq((FZ)element.item);
                    for (FK segments = path.Ue(); segments.V; segments.l())
                    {
                        FG segment = segments.Q;
                        MarkSegment(grid, segment.Q.bf, segment.Q.bi, segment.G.bf, segment.G.bi, gridSpacing);
                    }
                }
                else if (padding > 0d && element.type == 0)
                {
                    FC box = element.BoundingBox;
                    rect.Q(box.b_ - padding, box.c_ - padding, ((Fe)box).G + 2d * padding, box.N + 2d * padding);
                    // Math.Floor here, with an exclusive end one past the last cell. Example: a
                    // box starting at 20 with extent 30 and padding 15 gives 5 and 60, so cells
                    // from floor(0.5) = 0 up to 1 + floor(6.5) = 7 are marked, covering cells 0 to
                    // 6.
                    grid.SetRectangle(ru.vx(System.Math.Floor(rect.bw / gridSpacing)), ru.vx(System.Math.Floor(rect.E / gridSpacing)), 1 + ru.vx(System.Math.Floor((rect.bw + rect.bx) / gridSpacing)), 1 + ru.vx(System.Math.Floor((rect.E + rect.q) / gridSpacing)));
                }
                else
                {
                    FC box = element.BoundingBox;
                    rect.Q(box.b_, box.c_, ((Fe)box).G, box.N);
                    grid.SetRectangle(ru.vx(FQt.i(rect.bw / gridSpacing, 576, 624)), ru.vx(FQt.i(rect.E / gridSpacing, 157, 173)), 1 + ru.vx(FQt.i((rect.bw + rect.bx) / gridSpacing, 762, 714)), 1 + ru.vx(FQt.i((rect.E + rect.q) / gridSpacing, 832, 880)));
                }
            }
            // Gap filling is off by default, because skipGapFilling starts true.
            if (!skipGapFilling)
            {
                grid.FillGaps();
            }
            return grid;
        }

        /// <summary>
        /// Marks every cell a segment passes through. Segments that are flat on one axis become a
        /// one-cell-wide run. Other segments are walked cell by cell along their longer axis,
        /// marking the cell where the line enters and the cell where it leaves each column or row.
        /// Both ends are always marked, and every walk runs from the lower cell index upward, so a
        /// reversed segment starts from its second endpoint.
        /// </summary>
        internal static void MarkSegment(Grid grid, double x1, double y1, double x2, double y2, double cellSize)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double epsilonX = 0.1;
            if (cellSize > 1d)
            {
                // The epsilon is divided by 10 once per decimal digit of digits: digits 3 gives
                // 0.01, and digits 12 gives 0.001. The result is then folded with 1e-05 through
                // MV.g. The y epsilon below repeats the same steps.
                int digits = 1 + ru.vx(ru.vR(cellSize));
                while (digits > 0)
                {
                    epsilonX /= 10d;
                    digits /= 10;
                }
            }
            epsilonX = MV.g(epsilonX, 1e-05, 313, 265);
            double epsilonY = 0.1;
            if (cellSize > 1d)
            {
                int digits = 1 + ru.vx(ru.vR(cellSize));
                while (digits > 0)
                {
                    epsilonY /= 10d;
                    digits /= 10;
                }
            }
            epsilonY = MV.g(epsilonY, 1e-05, 287, 303);
            int startColumn = ru.vx(FQt.i(x1 / cellSize, 614, 598));
            int startRow = ru.vx(FQt.i(y1 / cellSize, 795, 811));
            int endColumn = ru.vx(FQt.i(x2 / cellSize, 555, 539));
            int endRow = ru.vx(FQt.i(y2 / cellSize, 89, 105));
            int columnCount = endColumn - startColumn;
            int rowCount = endRow - startRow;
            // No column change, or a tiny first difference, makes a single-column run from the
            // smaller row to the larger one, inclusive.
            if (columnCount == 0 || FQt.i(dx, 217, 246) < epsilonX)
            {
                grid.SetRectangle(startColumn, Cd.ZF.o(startRow, endRow, 613, 554), startColumn + 1, wK.J(startRow, endRow, 'Ǔ', 496) + 1);
                return;
            }
            // Likewise, no row change or a tiny second difference gives a single-row run.
            if (rowCount == 0 || FQt.i(dy, 816, 799) < epsilonY)
            {
                grid.SetRectangle(Cd.ZF.o(startColumn, endColumn, 562, 637), startRow, wK.J(startColumn, endColumn, 'Ν', 958) + 1, startRow + 1);
                return;
            }
            // The first difference dominates, so the walk goes column by column. In each column it
            // marks the row where the line enters and, if different, the row where it leaves;
            // nextY is the second coordinate where the line reaches the next column boundary.
            if (FQt.i(dx, 103, 72) > FQt.i(dy, 236, 195))
            {
                if (startColumn <= endColumn)
                {
                    double slope = dy / dx;
                    double currentY = y1;
                    // For x1 = 0, cellSize 10 and slope 1/3, the first boundary is at 10, so nextY
                    // = 10 × 1/3 + y1, and each later boundary adds stepY = 10/3.
                    double nextY = ((FQt.i(x1 / cellSize, 855, 871) + 1d) * cellSize - x1) * slope + y1;
                    double stepY = cellSize * slope;
                    for (int column = startColumn; column < endColumn; column++)
                    {
                        int row = ru.vx(FQt.i(currentY / cellSize, 972, 1020));
                        int nextRow = ru.vx(FQt.i(nextY / cellSize, 280, 296));
                        grid.R(column, row, true);
                        if (row != nextRow)
                        {
                            grid.R(column, nextRow, true);
                        }
                        currentY = nextY;
                        nextY += stepY;
                    }
                    // After the loop currentY is where the line enters the last column; the end
                    // cell itself is also marked in case rounding left it out.
                    int lastRow = ru.vx(FQt.i(currentY / cellSize, 499, 451));
                    grid.R(endColumn, lastRow, true);
                    if (lastRow != endRow)
                    {
                        grid.R(endColumn, endRow, true);
                    }
                }
                else
                {
                    double slope = dy / dx;
                    double currentY = y2;
                    double nextY = ((FQt.i(x2 / cellSize, 566, 518) + 1d) * cellSize - x2) * slope + y2;
                    double stepY = cellSize * slope;
                    for (int column = endColumn; column < startColumn; column++)
                    {
                        int row = ru.vx(FQt.i(currentY / cellSize, 98, 82));
                        int nextRow = ru.vx(FQt.i(nextY / cellSize, 678, 662));
                        grid.R(column, row, true);
                        if (row != nextRow)
                        {
                            grid.R(column, nextRow, true);
                        }
                        currentY = nextY;
                        nextY += stepY;
                    }
                    int lastRow = ru.vx(FQt.i(currentY / cellSize, 549, 533));
                    grid.R(startColumn, lastRow, true);
                    if (lastRow != startRow)
                    {
                        grid.R(startColumn, startRow, true);
                    }
                }
            }
            else if (startRow <= endRow)
            {
                // The second difference dominates, so the walk goes row by row, marking the entry
                // and exit column of each row.
                double slope = dx / dy;
                double currentX = x1;
                double nextX = ((System.Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
                double stepX = cellSize * slope;
                for (int row = startRow; row < endRow; row++)
                {
                    int column = ru.vx(FQt.i(currentX / cellSize, 435, 387));
                    int nextColumn = ru.vx(FQt.i(nextX / cellSize, 602, 618));
                    grid.R(column, row, true);
                    if (column != nextColumn)
                    {
                        grid.R(nextColumn, row, true);
                    }
                    currentX = nextX;
                    nextX += stepX;
                }
                int lastColumn = ru.vx(FQt.i(currentX / cellSize, 885, 837));
                grid.R(lastColumn, endRow, true);
                if (lastColumn != endColumn)
                {
                    grid.R(endColumn, endRow, true);
                }
            }
            else
            {
                // Same row walk from the second endpoint, so the row index always increases.
                double slope = dx / dy;
                double currentX = x2;
                double nextX = ((FQt.i(y2 / cellSize, 795, 811) + 1d) * cellSize - y2) * slope + x2;
                double stepX = cellSize * slope;
                for (int row = endRow; row < startRow; row++)
                {
                    int column = ru.vx(System.Math.Floor(currentX / cellSize));
                    int nextColumn = ru.vx(System.Math.Floor(nextX / cellSize));
                    grid.R(column, row, true);
                    if (column != nextColumn)
                    {
                        grid.R(nextColumn, row, true);
                    }
                    currentX = nextX;
                    nextX += stepX;
                }
                int lastColumn = ru.vx(FQt.i(currentX / cellSize, 547, 531));
                grid.R(lastColumn, startRow, true);
                if (lastColumn != startColumn)
                {
                    grid.R(startColumn, startRow, true);
                }
            }
        }

        private sealed class CandidateComparer : System.Collections.IComparer
        {
            public CandidateComparer()
            {
            }

            /// <summary>
            /// Compares the r.I values with the arguments swapped, so the order on that key is the
            /// reverse of what FP.K gives. Priority, compared the normal way round, breaks ties.
            /// </summary>
            public int Compare(object first, object second)
            {
                int result = FP.K(((GVW)second).r.I, ((GVW)first).r.I);
                if (result != 0)
                {
                    return result;
                }
                return FP.K(((GVW)first).Priority, ((GVW)second).Priority);
            }
        }

        internal sealed partial class GVW
        {
            /// <summary>
            /// Cell position of the candidate, taken from the point through ru.vx; both comparers
            /// and FindCandidate measure distances with it.
            /// </summary>
            internal readonly int X;
            internal readonly int Y;
            /// <summary>
            /// Priority of the single line, or the sum of both lines' priorities for an
            /// intersection (see GVq.O).
            /// </summary>
            internal readonly int Priority;

            /// <summary>
            /// r starts as a new list; the public constructors put one line (a point on a line) or
            /// two lines (an intersection) into it, and Snap aligns to each.
            /// </summary>
            private GVW(FY position, int priority)
            {
                X = ru.vx(position.bf);
                Y = ru.vx(position.bi);
                Priority = priority;
                r = new Fw();
            }

            internal GVW(FY position, int priority, GridLine line) : this(position, priority)
            {
                r.Add(line);
            }

            internal GVW(FY position, int priority, GridLine first, GridLine second) : this(position, priority)
            {
                r.Add(first);
                r.Add(second);
            }
        }

        internal sealed class GridLine : FG
        {
            /// <summary>
            /// LineComparer instance: lines with the M flag come first, then lower priority.
            /// </summary>
            internal static readonly System.Collections.IComparer Order = new LineComparer();

            private readonly int priority;
            /// <summary>
            /// Layout-space line this cell-space line came from; ToGridSegment sets it, and Snap
            /// reads it. The three-argument constructor leaves it null.
            /// </summary>
            private readonly FG original;

            internal GridLine(FY start, FY end, int priority) : base(start, end)
            {
                original = null;
                this.priority = priority;
            }

            internal GridLine(FY start, FY end, int priority, FG original) : base(start, end)
            {
                this.priority = priority;
                this.original = original;
            }

            public override bool IsHorizontal
            {
                get
                {
                    // Horizontal means equal bi at both ends, which is a different test from the b
                    // comparison SplitLines and Snap use.
                    return Q.bi == G.bi;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int a()
            {
                return priority;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public FG b()
            {
                return original;
            }

            public override string ToString()
            {
                object[] parts = new object[5];
                parts[0] = Q;
                parts[1] = " ";
                parts[2] = G;
                parts[3] = " priority: ";
                parts[4] = priority;
                return MV.V(parts, 29, 45);
            }

            /// <summary>
            /// Equal only for the exact same runtime type with the same priority and equal
            /// endpoints; original is not compared, so lines from different sources can be equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if ((object)this == obj)
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                if ((object)lN.YG.d<object>(this, 'Ƹ', 511) != (object)obj.GetType())
                {
                    return false;
                }
                GridLine other = (GridLine)obj;
                if (priority != other.priority)
                {
                    return false;
                }
                if (!MV.O<object, object>(Q, other.Q, 69, 117))
                {
                    return false;
                }
                return MV.O<object, object>(G, other.G, 754, 706);
            }

            public override int GetHashCode()
            {
                // Uses the same three parts as Equals, combined with the usual multiply-by-31
                // scheme, so equal lines hash alike.
                int hash = priority;
                hash = 31 * hash + Kh.R<object>(Q, 'ê', 192);
                hash = 31 * hash + Kh.R<object>(G, 'ç', 205);
                return hash;
            }
        }

        /// <summary>
        /// Orders candidates by distance from an optional reference point in buckets, then by the
        /// same keys as CandidateComparer. Without a reference every distance is 0, so all
        /// candidates share one bucket and only the later keys decide.
        /// </summary>
        internal sealed class DistanceComparer : System.Collections.IComparer, FP.Ts
        {
            private FY reference;
            private readonly Fwa owner;

            internal DistanceComparer(Fwa owner)
            {
                this.owner = owner;
                reference = null;
            }

            internal DistanceComparer(Fwa owner, double x, double y)
            {
                this.owner = owner;
                reference = new FY(x, y);
            }

            public int Compare(object p, object r)
            {
                // Buckets are 50 layout units expressed in cells: gridSpacing 10 gives 5 cells per
                // bucket, so distances 3 and 4.9 tie, while 5 falls in the next bucket.
                // gridSpacing is read on every comparison, so it must not change during a sort.
                double bucketSize = 50d / owner.gridSpacing;
                GVW first = (GVW)p;
                GVW second = (GVW)r;
                double firstDistance = reference != null ? FY.r(reference.bf, reference.bi, (double)first.X, (double)first.Y) : 0d;
                double secondDistance = reference != null ? FY.r(reference.bf, reference.bi, (double)second.X, (double)second.Y) : 0d;
                int firstBucket = ru.vx(FQt.i(firstDistance / bucketSize, 951, 903));
                int secondBucket = ru.vx(FQt.i(secondDistance / bucketSize, 110, 94));
                if (firstBucket < secondBucket)
                {
                    return -1;
                }
                if (firstBucket > secondBucket)
                {
                    return 1;
                }
                // Within one bucket the r.I values are compared with the arguments swapped, and
                // then Priority in the normal order.
                int result = FP.K(second.r.I, first.r.I);
                if (result != 0)
                {
                    return result;
                }
                return FP.K(first.Priority, second.Priority);
            }
        }

        internal sealed partial class GVq : FM.sm
        {
            public GVq()
            {
                K = new Fw();
            }

            /// <summary>
            /// For one pair of lines, adds a GVW at their intersection point carrying both lines
            /// and the sum of their priorities; the pair is skipped when FG.b returns null.
            /// </summary>
            public void O(object p, object r)
            {
                GridLine first = (GridLine)p;
                GridLine second = (GridLine)r;
                int priority = first.a() + second.a();
                FY intersection = FG.b((FG)first, (FG)second);
                if (intersection != null)
                {
                    K.Add(new GVW(intersection, priority, first, second));
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public Fw a()
            {
                return K;
            }
        }

        private sealed class LineComparer : System.Collections.IComparer
        {
            public LineComparer()
            {
            }

            /// <summary>
            /// Lines with the M flag sort before lines without it; within each group a lower
            /// priority comes first, and equal priorities compare as 0.
            /// </summary>
            public int Compare(object p, object r)
            {
                GridLine first = (GridLine)p;
                GridLine second = (GridLine)r;
                if (first.M && !second.M)
                {
                    return -1;
                }
                if (!first.M && second.M)
                {
                    return 1;
                }
                int firstPriority = first.a();
                int secondPriority = second.a();
                if (firstPriority < secondPriority)
                {
                    return -1;
                }
                if (firstPriority == secondPriority)
                {
                    return 0;
                }
                return 1;
            }
        }

        internal sealed partial class GVZ
        {
            /// <summary>
            /// Fixed groups are never moved by v; they take part only as obstacles and in
            /// GetMinimumSpacing.
            /// </summary>
            private bool isFixed;
            private object id;
            private readonly Fwa owner;

            /// <summary>
            /// Marks every node of the group in a set and builds the group's elements from it.
            /// edgeFilter may be null, in which case no edge is filtered out.
            /// </summary>
            internal GVZ(Fwa owner, object id, rr nodes, bool isFixed, FJ edgeFilter)
            {
                this.owner = owner;
                this.id = id;
                F = nodes;
                this.isFixed = isFixed;
                rY nodeSet = lN.b();
                for (rl cursor = nodes.m(); cursor.V; cursor.l())
                {
                    rB node = cursor.D;
                    nodeSet.p((object)node, true);
                }
                CreateElements(nodeSet, edgeFilter);
            }

            /// <summary>
            /// Creates one node element (type 0) per node and collects each incident edge once,
            /// using the seen set. An edge becomes an element (type 1) only if edgeFilter accepts
            /// it and both of its ends lie in this group; each such edge also brings one element
            /// (type 3) per label from graph.tw. No type 2 elements are made here.
            /// </summary>
            private void CreateElements(FJ nodeSet, FJ edgeFilter)
            {
                o = new Fw();
                rs edges = new rs();
                rQ seen = lN.G();
                for (rl cursor = F.m(); cursor.V; cursor.l())
                {
                    rB node = cursor.D;
                    for (rF edgeCursor = node.jY(); edgeCursor.V; edgeCursor.l())
                    {
                        FZ edge = edgeCursor.J;
                        if (!seen.p((object)edge))
                        {
                            edges.Add(edge);
                            seen.p((object)edge, true);
                        }
                    }
                    Element nodeElement = new Element(owner, node, node, 0);
                    o.Add(nodeElement);
                }
                for (rF cursor = edges.m(); cursor.V; cursor.l())
                {
                    FZ edge = cursor.J;
                    if (edgeFilter != null && !edgeFilter.p(edge))
                    {
                        continue;
                    }
                    if (!nodeSet.p(edge.o) || !nodeSet.p(edge.X))
                    {
                        continue;
                    }
                    Element edgeElement = new Element(owner, edge, edge, 1);
                    o.Add(edgeElement);
                    hF[] labels = owner.graph.tw(edge);
                    for (int i = 0; i < labels.Length; i++)
                    {
                        hF label = labels[i];
                        Element labelElement = new Element(owner, label, edge, 3);
                        o.Add(labelElement);
                    }
                }
            }

            /// <summary>
            /// Moves every element of the group by the same layout offset. A zero offset returns at
            /// once; label elements are left to Element.H, which changes nothing for them.
            /// </summary>
            public void Y(double dx, double dy)
            {
                if (dx == 0d && dy == 0d)
                {
                    return;
                }
                for (FN cursor = o.X(); cursor.V; cursor.l())
                {
                    Element element = (Element)cursor.d;
                    element.H(dx, dy);
                }
            }

            /// <summary>
            /// Spans the bounding boxes of all elements, including edge paths and label boxes, so a
            /// group's bounds can exceed its node boxes.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public FC d()
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                for (FN cursor = o.X(); cursor.V; cursor.l())
                {
                    Element element = (Element)cursor.d;
                    FC box = element.BoundingBox;
                    minX = MV.g(minX, box.V, 761, 713);
                    minY = MV.g(minY, box.O, 341, 357);
                    maxX = Vh.b(maxX, box.V + box.e, 677, 734);
                    maxY = Vh.b(maxY, box.O + ((Fe)box).C, 691, 712);
                }
                return new FC(minX, minY, maxX - minX, maxY - minY);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public object a()
            {
                return id;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public bool b()
            {
                return isFixed;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public rr e()
            {
                return F;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public Fw c()
            {
                return o;
            }
        }

        internal sealed class Element : FO
        {
            /// <summary>
            /// Node (rB) for type 0, edge (FZ) for type 1, node label (BQ) for type 2, edge label
            /// (hF) for type 3.
            /// </summary>
            internal object item;
            /// <summary>
            /// The element itself for nodes and edges; the owning node or edge for labels, which
            /// BoundingBox needs to place the label.
            /// </summary>
            internal object context;
            internal sbyte type;
            private readonly Fwa owner;

            internal Element(Fwa owner, object item, object context, sbyte type)
            {
                this.owner = owner;
                this.item = item;
                this.context = context;
                this.type = type;
            }

            /// <summary>
            /// True for both label types.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public bool a()
            {
                return type == 2 || type == 3;
            }

            /// <summary>
            /// Edges are moved by writing a shifted copy of every path point back through graph.r;
            /// nodes by writing their shifted location through graph.W. Labels are not moved here;
            /// their boxes are recomputed from the edge and end-node layouts whenever BoundingBox
            /// is read.
            /// </summary>
            public void H(double dx, double dy)
            {
                if (type == 1)
                {
                    rd path = owner.graph.YK((FZ)item);
                    Fw points = new Fw();
                    for (FX cursor = path.V(); cursor.V; cursor.l())
                    {
                        FY point = cursor.J;
                        points.Add(new FY(point.bf + dx, point.bi + dy));
                    }
                    owner.graph.r((FZ)item, points);
                }
                else if (type == 0)
                {
                    FY location = owner.graph.YG((rB)item);
                    owner.graph.W((rB)item, new FY(location.bf + dx, location.bi + dy));
                }
            }

            public FC BoundingBox
            {
                get
                {
                    // Edge box spans all path points, so a bent edge reserves its whole bounding
                    // rectangle.
                    if (type == 1)
                    {
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        rd path = owner.graph.Yq((FZ)item);
                        for (FX cursor = path.V(); cursor.V; cursor.l())
                        {
                            FY point = cursor.J;
                            minX = MV.g(minX, point.bf, 810, 794);
                            minY = MV.g(minY, point.bi, 408, 424);
                            maxX = Vh.b(maxX, point.bf, 503, 396);
                            maxY = Vh.b(maxY, point.bi, 205, 182);
                        }
                        return new FC(minX, minY, maxX - minX, maxY - minY);
                    }
                    // Label boxes are computed from the current layout each time they are read, so
                    // they follow any move of their owner.
                    if (type == 3)
                    {
                        FZ edge = (FZ)context;
                        hF label = (hF)item;
                        rh edgeLabelLayout = label.k.A(label.g.m, owner.graph.tB(edge), owner.graph.tU(edge.o), owner.graph.tU(edge.X), label.V);
                        return edgeLabelLayout.K;
                    }
                    if (type == 2)
                    {
                        rB node = (rB)context;
                        BQ label = (BQ)item;
                        rh nodeLabelLayout = label.R.g(label.g.m, owner.graph.tU(node), label.V);
                        return nodeLabelLayout.K;
                    }
                    // Anything else is treated as a node and boxed from its layout rectangle.
                    Yr nodeLayout = owner.graph.tU(item);
                    return new FC(nodeLayout.m, nodeLayout.W, nodeLayout.o, nodeLayout.O);
                }
            }

            /// <summary>
            /// An edge passes when any of its path segments passes segment.th for the area; other
            /// elements use FC.J on the area and their bounding box.
            /// </summary>
            public bool j(FC area)
            {
                if (type == 1)
                {
                    rd path = owner.graph.Yq((FZ)item);
                    for (FK cursor = path.Ue(); cursor.V; cursor.l())
                    {
                        FG segment = cursor.Q;
                        if (segment.th(area))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return FC.J(area, BoundingBox);
            }
        }

        /// <summary>
        /// Occupancy bitmap in cell coordinates. Cells are stored row-major as (row - top) × width
        /// + (column - left), so moving a grid only changes left and top and never touches the
        /// bits. shiftX and shiftY add up the moves that have been accepted, while bestOverlap and
        /// the best shifts track the least-overlapping spot seen during one search.
        /// </summary>
        internal sealed class Grid
        {
            internal int width;
            internal int height;
            internal int left;
            internal int top;
            internal int shiftX;
            internal int shiftY;
            private XF cells;
            private int bestOverlap;
            private int bestShiftX;
            private int bestShiftY;
            private readonly Fwa owner;

            internal Grid(Fwa owner, int left, int top, int width, int height)
            {
                this.owner = owner;
                this.width = width;
                this.height = height;
                this.left = left;
                shiftX = 0;
                this.top = top;
                shiftY = 0;
                // One bit per cell, width × height in total.
                cells = new XF(width * height);
            }

            internal int GetShiftX()
            {
                return shiftX;
            }

            internal int GetShiftY()
            {
                return shiftY;
            }

            /// <summary>
            /// Marks columns fromColumn up to toColumn and rows fromRow up to toRow, both ends
            /// exclusive, so (2, 3, 5, 4) marks three cells in row 3.
            /// </summary>
            internal void SetRectangle(int fromColumn, int fromRow, int toColumn, int toRow)
            {
                for (int row = fromRow; row < toRow; row++)
                {
                    m(fromColumn, toColumn, row, true);
                }
            }

            /// <summary>
            /// Fills every cell that lies between the first and last set cell of its row and also
            /// between the first and last set cell of its column. The extremes are gathered in one
            /// pass over the set bits, whose indices come from cells.aq. Empty rows start with
            /// rowStart = width and rowEnd = -1, so their inner loop never runs.
            /// </summary>
            internal void FillGaps()
            {
                int[] rowStart = new int[height];
                int[] rowEnd = new int[height];
                int[] columnStart = new int[width];
                int[] columnEnd = new int[width];
                for (int i = 0; i < rowStart.Length; i++)
                {
                    rowStart[i] = width;
                    rowEnd[i] = -1;
                }
                for (int i = 0; i < columnStart.Length; i++)
                {
                    columnStart[i] = height;
                    columnEnd[i] = -1;
                }
                for (int index = cells.aq(0); index >= 0; index = cells.aq(index + 1))
                {
                    int column = index % width;
                    int row = index / width;
                    rowStart[row] = Cd.ZF.o(rowStart[row], column, 111, 32);
                    columnStart[column] = Cd.ZF.o(columnStart[column], row, 156, 211);
                    rowEnd[row] = wK.J(rowEnd[row], column, '\u0095', 182);
                    columnEnd[column] = wK.J(columnEnd[column], row, 'ξ', 925);
                }
                int offset = 0;
                for (int row = 0; row < height; row++)
                {
                    for (int column = rowStart[row]; column < rowEnd[row]; column++)
                    {
                        if (columnStart[column] > row || columnEnd[column] < row)
                        {
                            continue;
                        }
                        int end = column + 1;
                        // Stretches the run to the right while the next column's vertical span
                        // still covers this row, and then sets the whole run at once.
                        while (columnStart[end] <= row && columnEnd[end] >= row)
                        {
                            end++;
                        }
                        cells.x(offset + column, offset + end);
                    }
                    offset += width;
                }
            }

            /// <summary>
            /// Centers the group grid on (column, row) and searches rings of growing cell distance,
            /// in step increments up to radius, for a point on the lines where the grid fits. A
            /// point found this way may be replaced by a near intersection that also fits. A point
            /// found at distance 0 is reported as null, so the caller falls back to free placement.
            /// </summary>
            internal GVW FindCandidate(Grid obstacles, int column, int row, int step, int radius, bool allowOverlaps, Fwd area, Fw lines, Fw intersections, bool restricted)
            {
                bestOverlap = int.MaxValue;
                bestShiftX = 0;
                bestShiftY = 0;
                int centerX = left + width / 2;
                int centerY = top + height / 2;
                // Recenters the grid and counts the move into shiftX and shiftY, so later shifts
                // are relative to this centered position.
                C(column - centerX, row - centerY);
                centerX = left + width / 2;
                centerY = top + height / 2;
                GVW candidate = null;
                for (int distance = 0; distance < radius; distance += step)
                {
                    if (!owner.HasTimeLeft())
                    {
                        break;
                    }
                    candidate = FindOnLines(obstacles, distance, area, lines, allowOverlaps, restricted);
                    if (candidate == null)
                    {
                        continue;
                    }
                    // Cell distance from the start center to the found point, through Ft.b, which
                    // serves as the nearness limit below.
                    double candidateDistance = Ft.b((centerX - candidate.X) * (centerX - candidate.X) + (centerY - candidate.Y) * (centerY - candidate.Y), 143, 153);
                    if (intersections != null && !intersections.s)
                    {
                        // Moves the grid back to the start center before testing intersections;
                        // the moves are undone further down if no intersection is taken.
                        int dx = centerX - candidate.X;
                        int dy = centerY - candidate.Y;
                        left += dx;
                        top += dy;
                        shiftX += dx;
                        shiftY += dy;
                        System.Collections.IComparer comparer = new DistanceComparer(owner, (double)centerX, (double)centerY);
                        intersections.aP(comparer);
                        for (FN cursor = intersections.X(); cursor.V; cursor.l())
                        {
                            GVW intersection = (GVW)cursor.d;
                            if (comparer.Compare(intersection, candidate) >= 0)
                            {
                                continue;
                            }
                            // An intersection that sorts before the candidate is taken if it fits
                            // and lies either within the lineDistance and candidate-distance limit
                            // (through Vh.b) of the start center, or within 15 layout units of the
                            // candidate.
                            bool near = FY.r((double)centerX, (double)centerY, (double)intersection.X, (double)intersection.Y) < Vh.b(owner.lineDistance / owner.gridSpacing, candidateDistance, 19, 104)
                                || FY.r((double)candidate.X, (double)candidate.Y, (double)intersection.X, (double)intersection.Y) < 15d / owner.gridSpacing;
                            if (near && TryShift(obstacles, intersection.X - centerX, intersection.Y - centerY, area, allowOverlaps))
                            {
                                return intersection;
                            }
                        }
                        left -= dx;
                        top -= dy;
                        shiftX -= dx;
                        shiftY -= dy;
                    }
                    if (distance == 0)
                    {
                        return null;
                    }
                    return candidate;
                }
                // Any non-null candidate has returned inside the loop, so candidate is null here;
                // the least-overlapping shift is still applied to the grid's position and shift
                // counters.
                if (!allowOverlaps)
                {
                    return null;
                }
                left += bestShiftX;
                top += bestShiftY;
                shiftX += bestShiftX;
                shiftY += bestShiftY;
                return candidate;
            }

            /// <summary>
            /// Centers the grid on (column, row) and tries ring after ring until one fits. A fit at
            /// distance 0 returns false, which leaves the group where it is. When overlaps are
            /// allowed and nothing fits, the least-overlapping shift is applied and true is
            /// returned.
            /// </summary>
            internal bool FindFreePlace(Grid obstacles, int column, int row, int step, int radius, Fwd area, bool allowOverlaps)
            {
                bestOverlap = int.MaxValue;
                bestShiftX = 0;
                bestShiftY = 0;
                int centerX = left + width / 2;
                int centerY = top + height / 2;
                C(column - centerX, row - centerY);
                for (int distance = 0; distance < radius && owner.HasTimeLeft(); distance += step)
                {
                    if (TryCircle(obstacles, 0, 0, distance, area, allowOverlaps))
                    {
                        if (distance == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                if (!allowOverlaps)
                {
                    return false;
                }
                left += bestShiftX;
                top += bestShiftY;
                shiftX += bestShiftX;
                shiftY += bestShiftY;
                return true;
            }

            /// <summary>
            /// At distance 0 it checks whether the current center lies on a line and fits
            /// unshifted. Otherwise it intersects a ring of that radius around the center with each
            /// line, collects the points that fall on the segment, sorts them with a
            /// DistanceComparer that has no reference point, and returns the first one where the
            /// grid fits. With restricted, lines without the M flag are skipped.
            /// </summary>
            internal GVW FindOnLines(Grid obstacles, int distance, Fwd area, Fw lines, bool allowOverlaps, bool restricted)
            {
                int centerX = left + width / 2;
                int centerY = top + height / 2;
                if (distance == 0)
                {
                    for (FN cursor = lines.X(); cursor.V; cursor.l())
                    {
                        GridLine line = (GridLine)cursor.d;
                        if (restricted && !line.M)
                        {
                            continue;
                        }
                        FY center = new FY((double)centerX, (double)centerY);
                        if (line.pt(center) && TryShift(obstacles, 0, 0, area, allowOverlaps))
                        {
                            return new GVW(center, line.a(), line);
                        }
                    }
                    return null;
                }
                FQd ring = new FQd(new FY((double)centerX, (double)centerY), distance);
                Fw candidates = new Fw();
                for (FN cursor = lines.X(); cursor.V; cursor.l())
                {
                    GridLine line = (GridLine)cursor.d;
                    if (restricted && !line.M)
                    {
                        continue;
                    }
                    FY[] points;
                    // Lines with different b values at their ends are met through ring.OX at their
                    // a_ value, the others through ring.q at their b value; a null result means no
                    // crossing.
                    if (line.Q.b != line.G.b)
                    {
                        points = ring.OX(line.Q.a_);
                    }
                    else
                    {
                        points = ring.q(line.Q.b);
                    }
                    if (points == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (line.pt(points[i]))
                        {
                            int priority = line.a();
                            candidates.Add(new GVW(points[i], priority, line));
                        }
                    }
                }
                System.Collections.IComparer comparer = new DistanceComparer(owner);
                candidates.aP(comparer);
                for (FN cursor = candidates.X(); cursor.V; cursor.l())
                {
                    GVW candidate = (GVW)cursor.d;
                    if (TryShift(obstacles, candidate.X - centerX, candidate.Y - centerY, area, allowOverlaps))
                    {
                        return candidate;
                    }
                }
                return null;
            }

            /// <summary>
            /// Walks an integer circle of the given radius around (dx, dy) with an error term and
            /// tries the eight symmetric points of each step; the first fit wins. Radius 0 tries
            /// only the center. Example for radius 2: it tries (±2, 0) and (0, ±2) first, then the
            /// error moves from 4 to 2 and (±1, ±1) is tried, and the loop ends when minor reaches
            /// 2.
            /// </summary>
            internal bool TryCircle(Grid obstacles, int dx, int dy, int radius, Fwd area, bool allowOverlaps)
            {
                if (radius == 0)
                {
                    return TryShift(obstacles, dx, dy, area, allowOverlaps);
                }
                int major = radius;
                int minor = 0;
                int limit = radius * radius;
                int error = limit;
                while (major >= minor)
                {
                    if (TryShift(obstacles, dx + major, dy + minor, area, allowOverlaps)
                        || TryShift(obstacles, dx + major, dy - minor, area, allowOverlaps)
                        || TryShift(obstacles, dx - major, dy + minor, area, allowOverlaps)
                        || TryShift(obstacles, dx - major, dy - minor, area, allowOverlaps)
                        || TryShift(obstacles, dx + minor, dy + major, area, allowOverlaps)
                        || TryShift(obstacles, dx + minor, dy - major, area, allowOverlaps)
                        || TryShift(obstacles, dx - minor, dy + major, area, allowOverlaps)
                        || TryShift(obstacles, dx - minor, dy - major, area, allowOverlaps))
                    {
                        return true;
                    }
                    if (error >= limit)
                    {
                        error += 2 - 2 * major + 2 * minor;
                        major--;
                        minor++;
                    }
                    else
                    {
                        error += 1 + 2 * minor;
                        minor++;
                    }
                }
                return false;
            }

            /// <summary>
            /// Rejects a shift whose new center area.a refuses. Without overlaps the shift is kept
            /// only if no obstacle cell is hit. With overlaps it records the shift whenever it
            /// beats bestOverlap, but keeps it only at zero overlap. A rejected shift always leaves
            /// left and top as they were.
            /// </summary>
            private bool TryShift(Grid obstacles, int dx, int dy, Fwd area, bool allowOverlaps)
            {
                FY center = new FY(dx + left + width * 0.5, dy + top + height * 0.5);
                if (area != null && !area.a(center))
                {
                    return false;
                }
                if (!allowOverlaps)
                {
                    return TryMove(obstacles, dx, dy);
                }
                left += dx;
                top += dy;
                int overlap = CountOverlaps(obstacles);
                if (overlap < bestOverlap)
                {
                    bestOverlap = overlap;
                    bestShiftX = dx;
                    bestShiftY = dy;
                }
                if (overlap != 0)
                {
                    left -= dx;
                    top -= dy;
                    return false;
                }
                shiftX += dx;
                shiftY += dy;
                return true;
            }

            /// <summary>
            /// Moves the grid, keeps the move when q finds no shared set cell, and otherwise moves
            /// it back.
            /// </summary>
            private bool TryMove(Grid obstacles, int dx, int dy)
            {
                left += dx;
                top += dy;
                if (!q(obstacles))
                {
                    shiftX += dx;
                    shiftY += dy;
                    return true;
                }
                left -= dx;
                top -= dy;
                return false;
            }

            /// <summary>
            /// Counts cells set in both grids within a window computed from both grids' edges; k is
            /// false outside either grid, so cells beyond a grid never count.
            /// </summary>
            private int CountOverlaps(Grid obstacles)
            {
                int minColumn = wK.J(left, obstacles.left, 'ʪ', 649);
                int maxColumn = Cd.ZF.o(left + width, obstacles.left + obstacles.width, 947, 1020);
                int minRow = wK.J(top, obstacles.top, '˫', 712);
                int maxRow = Cd.ZF.o(top + height, obstacles.top + obstacles.height, 700, 755);
                int count = 0;
                for (int column = minColumn; column < maxColumn; column++)
                {
                    for (int row = minRow; row < maxRow; row++)
                    {
                        if (k(column, row) && obstacles.k(column, row))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }

            /// <summary>
            /// Returns false for cells outside the grid instead of throwing, so callers may probe
            /// any cell.
            /// </summary>
            public bool k(int column, int row)
            {
                if (column >= left && column < left + width && row >= top && row < top + height)
                {
                    int index = (row - top) * width + column - left;
                    return cells.aa(index);
                }
                return false;
            }

            /// <summary>
            /// Unlike k, throws for cells outside the grid.
            /// </summary>
            public void R(int column, int row, bool value)
            {
                if (column >= left && column < left + width && row >= top && row < top + height)
                {
                    int index = (row - top) * width + column - left;
                    if (value)
                    {
                        cells.aE(index);
                    }
                    else
                    {
                        cells.aK(index);
                    }
                    return;
                }
                throw new System.IndexOutOfRangeException();
            }

            /// <summary>
            /// Sets or clears columns fromColumn up to toColumn (exclusive) in one row; toColumn
            /// may equal left + width, but any cell outside the grid throws.
            /// </summary>
            public void m(int fromColumn, int toColumn, int row, bool value)
            {
                if (fromColumn >= left && toColumn <= left + width && row >= top && row < top + height)
                {
                    int from = (row - top) * width + fromColumn - left;
                    int to = (row - top) * width + toColumn - left;
                    if (value)
                    {
                        cells.x(from, to);
                    }
                    else
                    {
                        cells.k(from, to);
                    }
                    return;
                }
                throw new System.IndexOutOfRangeException();
            }

            public void C(int dx, int dy)
            {
                left += dx;
                top += dy;
                shiftX += dx;
                shiftY += dy;
            }

            /// <summary>
            /// Tells whether any cell is set in both grids. After an early exit for grids whose
            /// extents do not meet, it walks the set cells of both grids inside the shared window
            /// in row-major order with U. The one that is behind jumps to the other's position
            /// until both land on the same cell, which is a hit, or one runs out.
            /// </summary>
            public bool q(Grid other)
            {
                if (other.left >= left + width || other.top >= top + height || other.left + other.width <= left || other.top + other.height <= top)
                {
                    return false;
                }
                Grid first = this;
                Grid second = other;
                int minColumn = wK.J(first.left, second.left, 'ȿ', 540);
                int maxColumn = Cd.ZF.o(first.left + first.width, second.left + second.width, 533, 602);
                int minRow = wK.J(first.top, second.top, 'Η', 948);
                int maxRow = wK.J(first.top + first.height, second.top + second.height, '˽', 734);
                if (minColumn >= maxColumn || minRow >= maxRow)
                {
                    return false;
                }
                int firstIndex = first.U(minColumn, minRow, minColumn, minRow, maxColumn, maxRow);
                int secondIndex = second.U(minColumn, minRow, minColumn, minRow, maxColumn, maxRow);
                while (firstIndex >= 0 && secondIndex >= 0)
                {
                    int firstColumn = firstIndex % first.width + first.left;
                    int secondColumn = secondIndex % second.width + second.left;
                    int firstRow = firstIndex / first.width + first.top;
                    int secondRow = secondIndex / second.width + second.top;
                    if (firstRow != secondRow)
                    {
                        if (firstRow >= secondRow)
                        {
                            secondIndex = second.U(firstColumn, firstRow, minColumn, minRow, maxColumn, maxRow);
                        }
                        else
                        {
                            firstIndex = first.U(secondColumn, secondRow, minColumn, minRow, maxColumn, maxRow);
                        }
                    }
                    else if (firstColumn != secondColumn)
                    {
                        if (firstColumn >= secondColumn)
                        {
                            secondIndex = second.U(firstColumn, firstRow, minColumn, minRow, maxColumn, maxRow);
                        }
                        else
                        {
                            firstIndex = first.U(secondColumn, secondRow, minColumn, minRow, maxColumn, maxRow);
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
            /// Finds the first set cell at or after (column, row), in this grid's row-major order,
            /// that lies inside the window. A position right of the window jumps to the start of
            /// the next row, and one left of it jumps to the window's first column. Candidates come
            /// from cells.aq, and a negative result means there is none.
            /// </summary>
            public int U(int column, int row, int minColumn, int minRow, int maxColumn, int maxRow)
            {
                int index = column - left + (row - top) * width;
                minColumn -= left;
                maxColumn -= left;
                minRow -= top;
                maxRow -= top;
                bool inside = index >= 0 && index % width >= minColumn && index % width < maxColumn && index / width >= minRow && index / width < maxRow;
                while (true)
                {
                    if (!inside)
                    {
                        if (index % width >= minColumn)
                        {
                            index += width - index % width;
                        }
                        else
                        {
                            index += minColumn - index % width;
                        }
                    }
                    index = cells.aq(index);
                    if (index < 0)
                    {
                        return -1;
                    }
                    inside = index % width >= minColumn && index % width < maxColumn && index / width >= minRow && index / width < maxRow;
                    if (inside)
                    {
                        return index;
                    }
                }
            }

            /// <summary>
            /// Draws the grid as rows of '#' for set cells and '.' for clear ones, preceded by its
            /// left and top.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder(width * height + height + 1);
                int index = 0;
                for (int row = 0; row < height; row++)
                {
                    for (int column = 0; column < width; column++)
                    {
                        if (cells.aa(index))
                        {
                            FwG.V<System.Text.StringBuilder>(builder, '#', 27, 82);
                        }
                        else
                        {
                            FwG.V<System.Text.StringBuilder>(builder, '.', 991, 918);
                        }
                        index++;
                    }
                    FwG.V<System.Text.StringBuilder>(builder, '\n', 191, 246);
                }
                object[] parts = new object[6];
                parts[0] = "x: ";
                parts[1] = left;
                parts[2] = " y: ";
                parts[3] = top;
                parts[4] = "\n";
                parts[5] = builder.ToString();
                return string.Concat(parts);
            }
        }
    }
}
