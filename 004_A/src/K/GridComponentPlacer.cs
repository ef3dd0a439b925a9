/*
 * Moves groups of graph nodes, together with the edges between them and those edges' labels, to
 * free space on a cell grid so that they do not collide with the rest of the layout, and can pull
 * them onto given horizontal and vertical lines. Each entry point splits the nodes into Component
 * objects held in A and leaves fixed components where they are. For every other component it
 * rasterizes that component's elements and all other components' elements into two GridShape
 * bitmaps. It then searches rings of growing radius around the component's current cell for an
 * offset where the bitmaps do not collide. The winning cell offset times gridSpacing is written
 * back to every node location and edge path through the graph. The graph, the start time, the
 * component list and a gridSpacing that each placement may adapt are shared fields, so calls on
 * one instance are not independent of each other.
 */
using System;
using System.Collections;
using System.Text;

namespace k
{
    internal sealed partial class GridComponentPlacer
    {
        /// <summary>
        /// Graph of the current call. Component construction reads edge labels through it, and
        /// PlacedElement reads and writes positions through it, so it must be set before any
        /// Component is built.
        /// </summary>
        private Ty graph;
        private bool strictMode;
        /// <summary>
        /// Created only when graph.ns(jE.Y) is non-null; e() is called on it and the field is set
        /// back to null at the end of each placement call.
        /// </summary>
        private xP groupingHelper;
        private bool ignoreNodes;
        private bool ignoreEdges;
        /// <summary>
        /// TP.G() value taken when the current call began; HasTimeLeft measures the time budget
        /// from here.
        /// </summary>
        private long startTime;
        /// <summary>
        /// When set, PlaceComponents adds lines through the centers of components already placed in
        /// the same call to each later component's line list.
        /// </summary>
        private bool alignToPlacedComponents;

        /// <summary>
        /// Edge length of one grid cell in graph units, default 10. PlaceFree and PlaceOnLines may
        /// replace it while they handle one component. Every conversion between graph units and
        /// cells reads the current value, and so does DistanceComparer.
        /// </summary>
        private double gridSpacing = 10d;
        /// <summary>
        /// Limit in graph units on how far a component may move; int.MaxValue means no limit, as
        /// GetSearchRadius shows.
        /// </summary>
        private int maximumDisplacement = int.MaxValue;
        /// <summary>
        /// Ring step in graph units; the searches convert it to at least one cell per ring.
        /// </summary>
        private int searchStep = 10;
        /// <summary>
        /// Padding in graph units drawn around each of the component's own nodes before
        /// rasterizing, so placed components keep this gap from others.
        /// </summary>
        private int componentSpacing = 15;
        /// <summary>
        /// Reach in graph units within which lines are used to compute crossings; SelectLines
        /// converts it to cells.
        /// </summary>
        private int lineSearchDistance = 200;
        private bool ignoreLabels = true;
        /// <summary>
        /// Budget compared with the difference of TP.G() values in HasTimeLeft. Once it is spent,
        /// no further component is placed and the ring searches stop.
        /// </summary>
        private long maximumDuration = 1000L;
        private bool snapToLines = true;
        private bool adaptiveGridSpacing = true;
        /// <summary>
        /// When false, CreateShape fills the inside of each rasterized shape, so space enclosed by
        /// edges counts as occupied.
        /// </summary>
        private bool exactShapes = true;

        /// <summary>
        /// floor(sqrt(int.MaxValue)), so a square grid of this many cells per side still has a cell
        /// count within int range; GetMinimumGridSpacing sizes cells so that no side exceeds it.
        /// </summary>
        private static readonly int MaxCellsPerDimension = TP.Hn(Math.Floor(Math.Sqrt(2.147483647e+09)));

        public bool ExactShapes
        {
            get { return exactShapes; }
            set { exactShapes = value; }
        }

        public bool AdaptiveGridSpacing
        {
            get { return adaptiveGridSpacing; }
            set { adaptiveGridSpacing = value; }
        }

        public bool AlignToPlacedComponents
        {
            get { return alignToPlacedComponents; }
            set { alignToPlacedComponents = value; }
        }

        public int LineSearchDistance
        {
            get { return lineSearchDistance; }
            set { lineSearchDistance = value; }
        }

        public bool SnapToLines
        {
            get { return snapToLines; }
            set { snapToLines = value; }
        }

        public bool IgnoreLabels
        {
            get { return ignoreLabels; }
            set { ignoreLabels = value; }
        }

        public long MaximumDuration
        {
            get { return maximumDuration; }
            set { maximumDuration = value; }
        }

        public bool IgnoreNodes
        {
            get { return ignoreNodes; }
            set { ignoreNodes = value; }
        }

        public bool IgnoreEdges
        {
            get { return ignoreEdges; }
            set { ignoreEdges = value; }
        }

        public int ComponentSpacing
        {
            get { return componentSpacing; }
            set { componentSpacing = value; }
        }

        public int SearchStep
        {
            get { return searchStep; }
            set { searchStep = value; }
        }

        public bool StrictMode
        {
            get { return strictMode; }
            set { strictMode = value; }
        }

        public int MaximumDisplacement
        {
            get { return maximumDisplacement; }
            set { maximumDisplacement = value; }
        }

        public double GridSpacing
        {
            get { return gridSpacing; }
            set { gridSpacing = value; }
        }

        /// <summary>
        /// Converts the maximum displacement into a ring radius in cells and caps it further by
        /// restriction.G() when a restriction is given. For example, maximumDisplacement 95 with
        /// gridSpacing 10 gives floor(9.5) = 9 cells. The int.MaxValue default stays unbounded, so
        /// the ring loops run until they find a fit or time runs out.
        /// </summary>
        private int GetSearchRadius(cVy restriction)
        {
            int radius = maximumDisplacement == int.MaxValue
                ? int.MaxValue
                : TP.Hn(Math.Floor(maximumDisplacement / gridSpacing));
            if (restriction != null)
                radius = Math.Min(radius, restriction.G());
            return radius;
        }

        /// <summary>
        /// Turns an array of node lists into a node-to-id map, using each list object itself as the
        /// id of its nodes; a node listed twice ends up with the later list. All nodes in no list
        /// share the fixedComponentId string, so they form one fixed component that is never moved
        /// but still acts as an obstacle. The map comes from graph.RP() and is passed to graph.vK
        /// after placement.
        /// </summary>
        public void PlaceComponents(Ty graph, My[] components, Tr restrictions, Tr lines)
        {
            ME componentIds = graph.RP();
            string fixedComponentId = "fixed component";
            for (int i = 0; i < components.Length; i++)
            {
                My component = components[i];
                for (Mr cursor = component.D(); cursor.o; cursor.s())
                {
                    componentIds.k(cursor.A, component);
                }
            }
            for (Mr cursor = graph.Rs(); cursor.o; cursor.s())
            {
                Mi node = cursor.A;
                if (componentIds.k(node) == null)
                    componentIds.k(node, fixedComponentId);
            }
            PlaceComponents(graph, componentIds, fixedComponentId, restrictions, lines);
            graph.vK(componentIds);
        }

        /// <summary>
        /// Groups nodes by id and builds one Component per distinct id, in first-seen order. It
        /// then places the non-fixed components one after another, so each later component treats
        /// the earlier, already moved ones as obstacles. A lines entry keyed by the component id
        /// leads to PlaceOnLines with PlaceFree as fallback; without an entry the component goes
        /// straight to PlaceFree. Restrictions are looked up by the same key and may be absent.
        /// </summary>
        public void PlaceComponents(Ty graph, MO componentIds, object fixedComponentId, Tr restrictions, Tr lines)
        {
            // The time budget starts here, and the graph must be set before the Component
            // constructors below, because they read owner.graph for edge labels.
            startTime = TP.G();
            this.graph = graph;
            if (graph.ns(jE.Y) != null)
                groupingHelper = new xP(graph);

            Mc ids = new Mc();
            Ti nodesById = new Ti();
            for (Mr cursor = graph.Rs(); cursor.o; cursor.s())
            {
                Mi node = cursor.A;
                object id = componentIds.k(node);
                // Every node must carry an id; one null id aborts the whole call before anything
                // has moved.
                if (id == null)
                    throw new Exception("found node without component id");
                if (!nodesById.nZ(id))
                {
                    My nodes = new My();
                    nodes.Add(node);
                    nodesById.s(id, nodes);
                    ids.Add(id);
                }
                else
                {
                    ((My)nodesById.vn(id)).Add(node);
                }
            }

            // A is rebuilt on every call. CollectObstacles and GetMinimumGridSpacing scan it, so
            // it holds every component, fixed ones included, before the first placement starts.
            A = new Mc();
            for (Mj cursor = ids.i(); cursor.o; cursor.s())
            {
                object id = cursor.b;
                My nodes = (My)nodesById.vn(id);
                // The static Equals compares with the id's own Equals, so a fixed id that is equal
                // but not the same object still marks the component fixed.
                A.Add(new Component(this, id, nodes, Equals(id, fixedComponentId), null));
            }

            // With nodes, edges and labels all ignored, no element would be rasterized, so no
            // component is placed at all.
            if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
            {
                Mc placedCenters = new Mc();
                for (Mj cursor = A.i(); cursor.o; cursor.s())
                {
                    Component component = (Component)cursor.b;
                    // Fixed components stay where they are; once the time budget is spent, the
                    // remaining components are skipped and keep their positions.
                    if (component.IsFixed || !HasTimeLeft())
                        continue;

                    cVr componentLines = lines != null ? (cVr)lines.vn(component.Id) : null;
                    cVy restriction = restrictions != null ? (cVy)restrictions.vn(component.Id) : null;
                    if (componentLines == null)
                    {
                        PlaceFree(component, restriction);
                    }
                    else
                    {
                        MV bounds = component.Bounds;
                        // Alignment lines are appended to this component's own list from the lines
                        // table, so they stay in that list after the call.
                        if (alignToPlacedComponents)
                            AddAlignmentLines(bounds, componentLines, placedCenters);
                        // onlyMarkedLines is false here, so segments are not filtered by A. A null
                        // result falls back to PlaceFree. A hit with snapToLines on is refined by
                        // AlignToIntersection, because the grid search only lands on whole cells.
                        Intersection intersection = PlaceOnLines(component, restriction, componentLines, false);
                        if (intersection == null)
                            PlaceFree(component, restriction);
                        else if (snapToLines)
                            AlignToIntersection(component, intersection);
                    }

                    // The center is taken after any move, however the component was placed, so
                    // later components can align to where it now is.
                    MV placedBounds = component.Bounds;
                    placedCenters.Add(new NE(placedBounds.M + 0.5 * ((MS)placedBounds).S, placedBounds.I + 0.5 * ((MS)placedBounds).i));
                }
            }

            if (groupingHelper != null)
            {
                groupingHelper.e();
                groupingHelper = null;
            }
        }

        /// <summary>
        /// Places one given node list against all nodes marked in fixedNodes, which together form a
        /// single fixed component. The node list also serves as the moving component's id. When
        /// includedEdges is given, it limits which edges either component owns. With
        /// onlyMarkedLines, only segments with A set are used. Unlike PlaceComponents, an empty
        /// line list also goes straight to PlaceFree, and afterwards MoveIntoArea may push the
        /// component into the restriction's area.
        /// </summary>
        public void PlaceSubgraph(Ty graph, MO fixedNodes, MO includedEdges, My nodes, cVy restriction, cVr lines, bool onlyMarkedLines)
        {
            startTime = TP.G();
            this.graph = graph;
            if (graph.ns(jE.Y) != null)
                groupingHelper = new xP(graph);

            A = new Mc();
            A.Add(new Component(this, nodes, nodes, false, includedEdges));
            My fixedNodeList = new My();
            // A node that is both in nodes and marked in fixedNodes ends up in both components.
            for (Mr cursor = graph.Rs(); cursor.o; cursor.s())
            {
                Mi node = cursor.A;
                if (fixedNodes.l(node))
                    fixedNodeList.Add(node);
            }
            A.Add(new Component(this, fixedNodeList, fixedNodeList, true, includedEdges));

            if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
            {
                for (Mj cursor = A.i(); cursor.o; cursor.s())
                {
                    Component component = (Component)cursor.b;
                    if (component.IsFixed || !HasTimeLeft())
                        continue;

                    if (lines == null || lines.O)
                    {
                        PlaceFree(component, restriction);
                    }
                    else
                    {
                        Intersection intersection = PlaceOnLines(component, restriction, lines, onlyMarkedLines);
                        if (intersection == null)
                            PlaceFree(component, restriction);
                        else if (snapToLines)
                            AlignToIntersection(component, intersection);
                    }

                    // Runs after either way of placing, and only when snapping is on and strict
                    // mode is off.
                    if (snapToLines && !strictMode)
                        MoveIntoArea(component, restriction);
                }
            }

            if (groupingHelper != null)
            {
                groupingHelper.e();
                groupingHelper = null;
            }
        }

        /// <summary>
        /// For each earlier center less than 500 units from the component's box (0 if the box holds
        /// it), adds a horizontal and a vertical segment 10000 units long through that center.
        /// Their priority is TP.Hn of that distance, so a center 120 units away yields priority
        /// 120. SegmentComparer orders lower priorities first, so nearer centers are preferred.
        /// </summary>
        private void AddAlignmentLines(MV bounds, cVr lines, Mc centers)
        {
            for (Mj cursor = centers.i(); cursor.o; cursor.s())
            {
                NE center = (NE)cursor.b;
                double distance = DistanceToRectangle(bounds, center);
                if (distance < 500d)
                {
                    lines.Add(new PrioritySegment(new NE(center.t - 5000d, center.o), new NE(center.t + 5000d, center.o), TP.Hn(distance)));
                    lines.Add(new PrioritySegment(new NE(center.t, center.o - 5000d), new NE(center.t, center.o + 5000d), TP.Hn(distance)));
                }
            }
        }

        /// <summary>
        /// Orders by IntersectionCountComparer: first the two K.X values passed to Mf.L in swapped
        /// order, then Priority.
        /// </summary>
        internal void SortIntersections(Mc intersections)
        {
            intersections.Iy(new IntersectionCountComparer());
        }

        /// <summary>
        /// Returns 0 when rectangle.S accepts the point. Otherwise it returns the smallest
        /// DistanceToSegment to the four sides, which are built from the corner (U, D) and the
        /// extents k and L.
        /// </summary>
        internal static double DistanceToRectangle(MV rectangle, NE point)
        {
            if (rectangle.S(point.t, point.o))
                return 0d;
            NE topLeft = new NE(rectangle.U, rectangle.D);
            NE bottomLeft = new NE(topLeft.t, topLeft.o + rectangle.L);
            NE bottomRight = new NE(bottomLeft.t + rectangle.k, bottomLeft.o);
            NE topRight = new NE(bottomRight.t, topLeft.o);
            double distance = double.MaxValue;
            distance = Math.Min(distance, DistanceToSegment(new MH(topLeft, bottomLeft), point));
            distance = Math.Min(distance, DistanceToSegment(new MH(topRight, bottomRight), point));
            distance = Math.Min(distance, DistanceToSegment(new MH(topLeft, topRight), point));
            distance = Math.Min(distance, DistanceToSegment(new MH(bottomLeft, bottomRight), point));
            return distance;
        }

        /// <summary>
        /// Uses each segment's Original, the graph-unit line before ToGridSegment rounded it to
        /// cells. A segment whose endpoints share m counts as vertical and shifts the component
        /// along m onto the segment's m; any other segment shifts it along N. The center is
        /// computed once, before the moves. Nothing moves when intersection.K.O holds.
        /// </summary>
        private void AlignToIntersection(Component component, Intersection intersection)
        {
            MV bounds = component.Bounds;
            NE center = new NE(bounds.M + 0.5 * ((MS)bounds).S, bounds.I + 0.5 * ((MS)bounds).i);
            if (!intersection.K.O)
            {
                for (Mj cursor = intersection.K.i(); cursor.o; cursor.s())
                {
                    PrioritySegment segment = (PrioritySegment)cursor.b;
                    MH original = segment.Original;
                    if (original.s.m == original.q.m)
                        component.Move(original.s.m - center.m, 0d);
                    else
                        component.Move(0d, original.s.N - center.N);
                }
            }
        }

        /// <summary>
        /// Does nothing without a restriction area, when restriction.cam is set, or when
        /// area.nM(bounds) holds. On each axis, a component larger than the area is centered on it.
        /// Otherwise it is pushed in by the amount it sticks out on the low side, or else on the
        /// high side. Example with area extent 100 starting at 0 and box extent 50: a box starting
        /// at -20 moves by +20, and one starting at 70 moves by 100 - 120 = -20.
        /// </summary>
        private void MoveIntoArea(Component component, cVy restriction)
        {
            if (restriction == null || restriction.M == null || restriction.cam)
                return;

            MV area = restriction.M;
            NE areaCenter = new NE(area.M + 0.5 * ((MS)area).S, area.I + 0.5 * ((MS)area).i);
            MV bounds = component.Bounds;
            NE center = new NE(bounds.M + 0.5 * ((MS)bounds).S, bounds.I + 0.5 * ((MS)bounds).i);
            if (area.nM(bounds))
                return;

            if (area.k < bounds.k)
                component.Move(areaCenter.t - center.t, 0d);
            else if (area.M > bounds.M)
                component.Move(area.M - bounds.M, 0d);
            else if (area.M + ((MS)area).S < bounds.M + ((MS)bounds).S)
                component.Move(area.M + ((MS)area).S - bounds.M - ((MS)bounds).S, 0d);

            // Each vertical branch returns after moving, so at most one vertical move happens,
            // matching the horizontal else-chain above.
            if (area.L < bounds.L)
            {
                component.Move(0d, areaCenter.o - center.o);
                return;
            }
            if (area.I > bounds.I)
            {
                component.Move(0d, area.I - bounds.I);
                return;
            }
            if (area.I + ((MS)area).i < bounds.I + ((MS)bounds).i)
                component.Move(0d, area.I + ((MS)area).i - bounds.I - ((MS)bounds).i);
        }

        /// <summary>
        /// Shortest distance from the point to the segment. After shifting so the segment starts at
        /// the origin, a non-positive dot product means the point lies before the start, and the
        /// plain distance to the start is used. Otherwise the point is measured from the end: a
        /// positive dot there means it lies alongside, and the squared projection is subtracted.
        /// Example with segment (0,0)-(10,0) and point (5,3): dots 50 and 50, projection 2500/100 =
        /// 25, result sqrt(25 + 9 - 25) = 3. For point (13,4) the second dot is -30, so the result
        /// is 5.
        /// </summary>
        internal static double DistanceToSegment(MH segment, NE point)
        {
            double x1 = segment.s.t;
            double x2 = segment.q.t;
            double y1 = segment.s.o;
            double y2 = segment.q.o;
            double px = point.m;
            double py = point.N;
            x2 -= x1;
            y2 -= y1;
            px -= x1;
            py -= y1;
            double projectionLengthSquared = 0d;
            double dot = px * x2 + py * y2;
            if (dot > 0d)
            {
                px = x2 - px;
                py = y2 - py;
                dot = px * x2 + py * y2;
                if (dot <= 0d)
                    projectionLengthSquared = 0d;
                else
                    projectionLengthSquared = dot * dot / (x2 * x2 + y2 * y2);
            }
            double distanceSquared = px * px + py * py - projectionLengthSquared;
            // Rounding can make the difference slightly negative for points on the line; these
            // count as distance 0.
            if (distanceSquared < 0d)
                return 0d;
            return Math.Sqrt(distanceSquared);
        }

        /// <summary>
        /// Checked before each component and each search ring; a maximumDuration of 0 or less makes
        /// it false from the start, so nothing moves.
        /// </summary>
        internal bool HasTimeLeft()
        {
            return TP.G() - startTime < maximumDuration;
        }

        /// <summary>
        /// Smallest cell size that keeps each grid side within MaxCellsPerDimension. It is based on
        /// the box around all other components, widened by this component's own S and i, since the
        /// shape may be moved anywhere in that span. Example: a span of 92680 by 46340 gives ratios
        /// 2 and 1, so floor(max(5*2+2, 5*2+1)) = 12, and 92680 / 12 is about 7723 cells. For small
        /// layouts the floored value is 0, and the callers' Math.Max keeps their own spacing.
        /// </summary>
        private int GetMinimumGridSpacing(Component component)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            for (Mj cursor = A.i(); cursor.o; cursor.s())
            {
                Component other = (Component)cursor.b;
                if (other == component)
                    continue;
                MV bounds = other.Bounds;
                minX = Math.Min(minX, bounds.M);
                minY = Math.Min(minY, bounds.I);
                maxX = Math.Max(maxX, bounds.M + ((MS)bounds).S);
                maxY = Math.Max(maxY, bounds.I + ((MS)bounds).i);
            }
            MV ownBounds = component.Bounds;
            double width = maxX - minX + ((MS)ownBounds).S;
            double height = maxY - minY + ((MS)ownBounds).i;
            double ratio = Math.Max(width / MaxCellsPerDimension, height / MaxCellsPerDimension);
            return TP.Hn(Math.Floor(Math.Max(5d * ratio + width / MaxCellsPerDimension, 5d * ratio + height / MaxCellsPerDimension)));
        }

        /// <summary>
        /// Grid search that prefers spots on the given lines and on their crossings. It picks the
        /// cell size and lets the restriction see the box and possibly end the attempt. It then
        /// rasterizes every other component as obstacles (not limited to the restriction area) and
        /// this component with padding. Next it converts the center to a cell, selects nearby lines
        /// in cell coordinates, computes the crossings of lines within lineSearchDistance and runs
        /// the ring search. On success it moves the component and returns the Intersection used for
        /// snapping; null sends the caller to PlaceFree.
        /// </summary>
        private Intersection PlaceOnLines(Component component, cVy restriction, cVr lines, bool onlyMarkedLines)
        {
            MV bounds = component.Bounds;
            double savedSpacing = gridSpacing;
            // Picks a cell size so the padded box covers about 150 cells. A 120 by 120 box with
            // componentSpacing 15 gives sqrt(150 * 150 / 150) = 12.25, floored to 12, about 156
            // cells.
            if (adaptiveGridSpacing)
                gridSpacing = TP.Hn(Math.Floor(Math.Sqrt((bounds.L + 2 * componentSpacing) * (bounds.k + 2 * componentSpacing) / 150d)));
            // Raised further when the layout is so large that a grid side would exceed
            // MaxCellsPerDimension.
            gridSpacing = Math.Max(gridSpacing, GetMinimumGridSpacing(component));
            if (restriction != null)
            {
                // restriction.D receives the box and cell size before the search. restriction.l()
                // may then end the attempt early, unless strict mode or restriction.cam forces a
                // search.
                restriction.D(bounds, gridSpacing);
                if (!strictMode && !restriction.cam && restriction.l())
                    return null;
            }

            NE center = new NE(bounds.M + 0.5 * ((MS)bounds).S, bounds.I + 0.5 * ((MS)bounds).i);
            Mc obstacles = CollectObstacles(null, component);
            GridShape obstacleShape = CreateShape(obstacles, 0d);
            Mc ownElements = CollectOwnElements(component);
            double padding = componentSpacing;
            // With lines present and snapping on, each node gets one more cell of padding, leaving
            // room for the later snap shift.
            double linePadding = !lines.O && snapToLines ? gridSpacing : 0d;
            GridShape shape = CreateShape(ownElements, padding + linePadding);
            int x = TP.Hn(Math.Floor(center.t / gridSpacing));
            int y = TP.Hn(Math.Floor(center.o / gridSpacing));
            // searchStep is in graph units and becomes at least one cell per ring; 10 units on a
            // 4-unit grid gives floor(2.5) = 2 cells.
            int step = TP.Hn(Math.Max(1d, Math.Floor(searchStep / gridSpacing)));
            int radius = GetSearchRadius(restriction);
            // Element 0 holds lines near enough for this search radius; element 1 holds lines
            // within lineSearchDistance, and only these feed the crossings.
            Mc[] selectedLines = SelectLines(radius, lines, x, y);
            Mc intersections = FindIntersections(selectedLines[1]);

            bool allowOverlaps;
            // Overlap fallback is never used in strict mode or with restriction.cam, is always
            // used for shapes under 150 cells, and otherwise is used only with adaptive spacing.
            if (strictMode || (restriction != null && restriction.cam))
                allowOverlaps = false;
            else if (shape.Width * shape.Height < 150)
                allowOverlaps = true;
            else
                allowOverlaps = adaptiveGridSpacing;

            Intersection result = shape.FindPlacementOnLines(obstacleShape, x, y, step, radius, allowOverlaps, restriction, selectedLines[0], intersections, onlyMarkedLines);
            if (result != null)
                component.Move(shape.GetShiftX() * gridSpacing, shape.GetShiftY() * gridSpacing);
            if (adaptiveGridSpacing)
                gridSpacing = savedSpacing;
            return result;
        }

        /// <summary>
        /// Every line must be axis-parallel; one whose endpoints differ in both coordinates throws.
        /// Only the first 99 vertical and the first 99 horizontal lines are used, because the count
        /// is raised before the &lt; 100 test. Each accepted line is turned into cells and compared
        /// by its box with the square of half-width radius around (x, y) for element 0, and with
        /// lineSearchDistance in cells for element 1. For example, 200 units on a 10-unit grid
        /// keeps lines within 20 cells.
        /// </summary>
        private Mc[] SelectLines(int radius, cVr lines, int x, int y)
        {
            Mc[] result = new Mc[2];
            result[0] = new Mc();
            result[1] = new Mc();
            int horizontalCount = 0;
            int verticalCount = 0;
            Tk cursor = ((TS)lines).n();
            while (cursor.HasNext)
            {
                MH line = (MH)cursor.A();
                bool accepted;
                if (line.s.m == line.q.m)
                {
                    verticalCount++;
                    accepted = verticalCount < 100;
                }
                else
                {
                    if (line.s.N != line.q.N)
                        throw new Exception("found non horizontal/vertical line segment!");
                    horizontalCount++;
                    accepted = horizontalCount < 100;
                }
                if (!accepted)
                    continue;

                PrioritySegment segment = ToGridSegment(line, gridSpacing);
                double minX = Math.Min(segment.s.t, segment.q.t);
                double maxX = Math.Max(segment.s.t, segment.q.t);
                double minY = Math.Min(segment.s.o, segment.q.o);
                double maxY = Math.Max(segment.s.o, segment.q.o);
                if (radius >= int.MaxValue)
                {
                    result[0].Add(segment);
                }
                else
                {
                    bool outOfRange = x - radius > maxX || x + radius < minX || y - radius > maxY || y + radius < minY;
                    if (!outOfRange)
                        result[0].Add(segment);
                }

                double distance = Math.Floor(lineSearchDistance / gridSpacing);
                bool farAway = x - distance > maxX || x + distance < minX || y - distance > maxY || y + distance < minY;
                if (!farAway)
                    result[1].Add(segment);
            }
            return result;
        }

        /// <summary>
        /// Mx.M hands the segments to the collector, whose M takes them two at a time. An
        /// Intersection is kept only where MH.u returns a point, with the sum of both segment
        /// priorities.
        /// </summary>
        private Mc FindIntersections(Mc segments)
        {
            IntersectionCollector collector = new IntersectionCollector();
            Mx.M(segments, collector);
            return collector.Intersections;
        }

        /// <summary>
        /// Grid search without lines. It uses the same cell size choice and restriction check as
        /// PlaceOnLines. The obstacles, however, are only the other components' elements that meet
        /// the restriction area, and the own shape is padded by componentSpacing alone. It returns
        /// whether the component was moved.
        /// </summary>
        private bool PlaceFree(Component component, cVy restriction)
        {
            double savedSpacing = gridSpacing;
            MV bounds = component.Bounds;
            if (adaptiveGridSpacing)
                gridSpacing = TP.Hn(Math.Floor(Math.Sqrt((bounds.L + 2 * componentSpacing) * (bounds.k + 2 * componentSpacing) / 150d)));
            gridSpacing = Math.Max(gridSpacing, GetMinimumGridSpacing(component));
            if (restriction != null)
            {
                restriction.D(bounds, gridSpacing);
                if (!strictMode && !restriction.cam && restriction.l())
                    return false;
            }

            NE center = new NE(bounds.M + 0.5 * ((MS)bounds).S, bounds.I + 0.5 * ((MS)bounds).i);
            Mc obstacles = CollectObstacles(restriction, component);
            GridShape obstacleShape = CreateShape(obstacles, 0d);
            Mc ownElements = CollectOwnElements(component);
            GridShape shape = CreateShape(ownElements, componentSpacing);
            int x = TP.Hn(Math.Floor(center.t / gridSpacing));
            int y = TP.Hn(Math.Floor(center.o / gridSpacing));
            int step = TP.Hn(Math.Max(1d, Math.Floor(searchStep / gridSpacing)));
            int radius = GetSearchRadius(restriction);

            bool allowOverlaps;
            if (strictMode || (restriction != null && restriction.cam))
                allowOverlaps = false;
            else if (shape.Width * shape.Height >= 150)
                allowOverlaps = adaptiveGridSpacing;
            else
                allowOverlaps = true;

            bool placed = shape.FindPlacement(obstacleShape, x, y, step, radius, restriction, allowOverlaps);
            if (placed)
            {
                component.Move(shape.GetShiftX() * gridSpacing, shape.GetShiftY() * gridSpacing);
            }
            else if (restriction != null && (strictMode || restriction.cam))
            {
                // In strict mode or with restriction.cam, a failed search runs once more without
                // the displacement limit, against obstacles from the whole layout and without
                // overlaps. restriction.a(false) is set for this search and a(true) afterwards.
                // FindPlacement centers the shape again itself, so the first attempt leaves
                // nothing to undo.
                radius = GetSearchRadius(null);
                obstacles = CollectObstacles(null, component);
                obstacleShape = CreateShape(obstacles, 0d);
                restriction.a(false);
                placed = shape.FindPlacement(obstacleShape, x, y, step, radius, restriction, false);
                restriction.a(true);
                if (placed)
                    component.Move(shape.GetShiftX() * gridSpacing, shape.GetShiftY() * gridSpacing);
            }

            if (adaptiveGridSpacing)
                gridSpacing = savedSpacing;
            return placed;
        }

        /// <summary>
        /// Floors each endpoint to a cell index and keeps the input as Original for later snapping.
        /// A plain MH gets priority 100; a PrioritySegment keeps its own. With cell size 10, an
        /// endpoint at (25, -3) becomes (2, -1).
        /// </summary>
        internal static PrioritySegment ToGridSegment(MH segment, double cellSize)
        {
            int priority = segment is PrioritySegment ? ((PrioritySegment)segment).Priority : 100;
            NE start = segment.s;
            NE end = segment.q;
            NE gridStart = new NE((double)TP.Hn(Math.Floor(start.t / cellSize)), (double)TP.Hn(Math.Floor(start.o / cellSize)));
            NE gridEnd = new NE((double)TP.Hn(Math.Floor(end.t / cellSize)), (double)TP.Hn(Math.Floor(end.o / cellSize)));
            return new PrioritySegment(gridStart, gridEnd, priority, segment);
        }

        /// <summary>
        /// Takes elements of every other component, fixed ones included, whose kind is not ignored.
        /// With a restriction area, only elements for which PlacedElement.Intersects accepts the
        /// area are kept.
        /// </summary>
        private Mc CollectObstacles(cVy restriction, Component component)
        {
            Mc obstacles = new Mc();
            MV area = restriction != null ? restriction.M : null;
            for (Mj cursor = A.i(); cursor.o; cursor.s())
            {
                Component other = (Component)cursor.b;
                if (other == component)
                    continue;
                for (Mj elements = other.Elements.i(); elements.o; elements.s())
                {
                    PlacedElement element = (PlacedElement)elements.b;
                    bool considered = (!IgnoreLabels && element.IsLabel)
                        || (!IgnoreEdges && element.Kind == PlacedElement.EdgeKind)
                        || (!IgnoreNodes && element.Kind == PlacedElement.NodeKind);
                    if (considered && (area == null || element.Intersects(area)))
                        obstacles.Add(element);
                }
            }
            return obstacles;
        }

        /// <summary>
        /// Same kind filter as CollectObstacles, applied to the component's own elements.
        /// </summary>
        private Mc CollectOwnElements(Component component)
        {
            Mc result = new Mc();
            for (Mj cursor = component.Elements.i(); cursor.o; cursor.s())
            {
                PlacedElement element = (PlacedElement)cursor.b;
                bool considered = (!IgnoreLabels && element.IsLabel)
                    || (!IgnoreEdges && element.Kind == PlacedElement.EdgeKind)
                    || (!IgnoreNodes && element.Kind == PlacedElement.NodeKind);
                if (considered)
                    result.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Makes two passes over the elements: the first finds the cell range they cover, and the
        /// second rasterizes them into a GridShape of that range. Edges are traced segment by
        /// segment with RasterizeLine and never padded. Nodes are padded on every side when padding
        /// is positive. Labels, and nodes without padding, are filled as plain boxes.
        /// </summary>
        private GridShape CreateShape(Mc elements, double padding)
        {
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;
            MM.Ai box = new MM.Ai();
            for (Mj cursor = elements.i(); cursor.o; cursor.s())
            {
                PlacedElement element = (PlacedElement)cursor.b;
                if (element.Kind == PlacedElement.EdgeKind)
                {
                    Tx path = graph.NK((MU)element.Element);
                    for (MP segments = path.vC(); segments.o; segments.s())
                    {
                        MH segment = segments.k;
                        minX = Math.Min(minX, TP.Hn(Math.Floor(segment.s.t / gridSpacing)));
                        maxX = Math.Max(maxX, TP.Hn(Math.Floor(segment.s.t / gridSpacing)));
                        minY = Math.Min(minY, TP.Hn(Math.Floor(segment.s.o / gridSpacing)));
                        maxY = Math.Max(maxY, TP.Hn(Math.Floor(segment.s.o / gridSpacing)));
                        minX = Math.Min(minX, TP.Hn(Math.Floor(segment.q.t / gridSpacing)));
                        maxX = Math.Max(maxX, TP.Hn(Math.Floor(segment.q.t / gridSpacing)));
                        minY = Math.Min(minY, TP.Hn(Math.Floor(segment.q.o / gridSpacing)));
                        maxY = Math.Max(maxY, TP.Hn(Math.Floor(segment.q.o / gridSpacing)));
                    }
                }
                else if (padding > 0d && element.Kind == PlacedElement.NodeKind)
                {
                    MV bounds = element.BoundingBox;
                    // box.Q receives the node box grown by padding on every side. A node 30 wide
                    // starting at 0 with padding 15 spans -15 to 45, which on a 10-unit grid
                    // covers cells floor(-1.5) = -2 through floor(4.5) = 4.
                    box.Q(bounds.U - padding, bounds.D - padding, bounds.k + 2d * padding, bounds.L + 2d * padding);
                    minX = Math.Min(TP.Hn(Math.Floor(box.bt / gridSpacing)), minX);
                    minY = Math.Min(TP.Hn(Math.Floor(box.R / gridSpacing)), minY);
                    maxX = Math.Max(TP.Hn(Math.Floor((box.bt + box.Y) / gridSpacing)), maxX);
                    maxY = Math.Max(TP.Hn(Math.Floor((box.R + box.k) / gridSpacing)), maxY);
                }
                else
                {
                    MV bounds = element.BoundingBox;
                    box.Q(bounds.U, bounds.D, bounds.k, bounds.L);
                    minX = Math.Min(TP.Hn(Math.Floor(box.bt / gridSpacing)), minX);
                    minY = Math.Min(TP.Hn(Math.Floor(box.R / gridSpacing)), minY);
                    maxX = Math.Max(TP.Hn(Math.Floor((box.bt + box.Y) / gridSpacing)), maxX);
                    maxY = Math.Max(TP.Hn(Math.Floor((box.R + box.k) / gridSpacing)), maxY);
                }
            }

            minX -= 2;
            minY -= 2;
            maxX += 2;
            maxY += 2;
            // The range is widened by 2 cells each way, so Left + Width lies two cells past the
            // last covered cell. This keeps FillRectangle's exclusive end and every cell
            // RasterizeLine sets inside the grid, where SetCell and SetRange do not throw, and it
            // leaves empty border columns that FillGaps relies on.
            GridShape shape = new GridShape(this, minX, minY, maxX - minX, maxY - minY);
            for (Mj cursor = elements.i(); cursor.o; cursor.s())
            {
                PlacedElement element = (PlacedElement)cursor.b;
                if (element.Kind == PlacedElement.EdgeKind)
                {
                    Tx path = graph.NK((MU)element.Element);
                    for (MP segments = path.vC(); segments.o; segments.s())
                    {
                        MH segment = segments.k;
                        RasterizeLine(shape, segment.s.t, segment.s.o, segment.q.t, segment.q.o, gridSpacing);
                    }
                }
                else if (padding > 0d && element.Kind == PlacedElement.NodeKind)
                {
                    MV bounds = element.BoundingBox;
                    box.Q(bounds.U - padding, bounds.D - padding, bounds.k + 2d * padding, bounds.L + 2d * padding);
                    // FillRectangle takes exclusive ends, hence the 1 + on the far cell.
                    shape.FillRectangle(
                        TP.Hn(Math.Floor(box.bt / gridSpacing)),
                        TP.Hn(Math.Floor(box.R / gridSpacing)),
                        1 + TP.Hn(Math.Floor((box.bt + box.Y) / gridSpacing)),
                        1 + TP.Hn(Math.Floor((box.R + box.k) / gridSpacing)));
                }
                else
                {
                    MV bounds = element.BoundingBox;
                    box.Q(bounds.U, bounds.D, bounds.k, bounds.L);
                    shape.FillRectangle(
                        TP.Hn(Math.Floor(box.bt / gridSpacing)),
                        TP.Hn(Math.Floor(box.R / gridSpacing)),
                        1 + TP.Hn(Math.Floor((box.bt + box.Y) / gridSpacing)),
                        1 + TP.Hn(Math.Floor((box.R + box.k) / gridSpacing)));
                }
            }

            // With exact shapes, space enclosed by edges stays free for other components.
            if (!exactShapes)
                shape.FillGaps();
            return shape;
        }

        /// <summary>
        /// Marks the cells the segment from (x1, y1) to (x2, y2) passes through. Segments that stay
        /// in one column or row, or are nearly axis-parallel, are filled as a one-cell strip.
        /// Otherwise the code walks the longer axis one cell at a time and computes where the line
        /// enters the next cell. It sets both the current and the next cross-axis cell when they
        /// differ, so diagonal steps leave no gaps.
        /// </summary>
        internal static void RasterizeLine(GridShape shape, double x1, double y1, double x2, double y2, double cellSize)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double epsilonX = 0.1;
            // Starts at 0.1 and is divided by 10 once per decimal digit of the loop's starting
            // count, then capped at 1e-05. A count of 11 gives 0.001, capped to 1e-05, so the
            // result is never above 1e-05.
            if (cellSize > 1d)
            {
                for (int digits = 1 + TP.Hn(TP.Ha(cellSize)); digits > 0; digits /= 10)
                    epsilonX /= 10d;
            }
            epsilonX = Math.Min(epsilonX, 1e-05);
            double epsilonY = 0.1;
            if (cellSize > 1d)
            {
                for (int digits = 1 + TP.Hn(TP.Ha(cellSize)); digits > 0; digits /= 10)
                    epsilonY /= 10d;
            }
            epsilonY = Math.Min(epsilonY, 1e-05);

            int startX = TP.Hn(Math.Floor(x1 / cellSize));
            int startY = TP.Hn(Math.Floor(y1 / cellSize));
            int endX = TP.Hn(Math.Floor(x2 / cellSize));
            int endY = TP.Hn(Math.Floor(y2 / cellSize));
            int columns = endX - startX;
            int rows = endY - startY;

            // A segment in one column becomes a vertical strip from the smaller to the larger row,
            // with +1 for the exclusive end.
            if (columns == 0 || Math.Abs(dx) < epsilonX)
            {
                shape.FillRectangle(startX, Math.Min(startY, endY), startX + 1, Math.Max(startY, endY) + 1);
                return;
            }
            if (rows == 0 || Math.Abs(dy) < epsilonY)
            {
                shape.FillRectangle(Math.Min(startX, endX), startY, Math.Max(startX, endX) + 1, startY + 1);
                return;
            }

            // Shallow case traced with cell size 10 from (0, 0) to (30, 10): slope 1/3, nextY
            // starts at 3.33 and grows by 3.33 per column. Columns 0 and 1 set row 0, column 2
            // sets rows 0 and 1 as nextY reaches 10, and the end step sets (3, 1).
            if (Math.Abs(dx) > Math.Abs(dy))
            {
                if (startX <= endX)
                {
                    double slope = dy / dx;
                    double y = y1;
                    // nextY is y where the line leaves the first column, and step adds one cell width
                    // of slope each column after.
                    double nextY = ((Math.Floor(x1 / cellSize) + 1d) * cellSize - x1) * slope + y1;
                    double step = cellSize * slope;
                    for (int column = startX; column < endX; column++)
                    {
                        int row = TP.Hn(Math.Floor(y / cellSize));
                        int nextRow = TP.Hn(Math.Floor(nextY / cellSize));
                        shape.SetCell(column, row, true);
                        if (row != nextRow)
                            shape.SetCell(column, nextRow, true);
                        y = nextY;
                        nextY += step;
                    }
                    // After the loop y lies in the last column; the end cell is set as well in
                    // case y lands in another row.
                    int lastRow = TP.Hn(Math.Floor(y / cellSize));
                    shape.SetCell(endX, lastRow, true);
                    if (lastRow != endY)
                        shape.SetCell(endX, endY, true);
                }
                else
                {
                    // A segment running toward lower columns is walked from its second point, so
                    // the loop column always increases.
                    double slope = dy / dx;
                    double y = y2;
                    double nextY = ((Math.Floor(x2 / cellSize) + 1d) * cellSize - x2) * slope + y2;
                    double step = cellSize * slope;
                    for (int column = endX; column < startX; column++)
                    {
                        int row = TP.Hn(Math.Floor(y / cellSize));
                        int nextRow = TP.Hn(Math.Floor(nextY / cellSize));
                        shape.SetCell(column, row, true);
                        if (row != nextRow)
                            shape.SetCell(column, nextRow, true);
                        y = nextY;
                        nextY += step;
                    }
                    int lastRow = TP.Hn(Math.Floor(y / cellSize));
                    shape.SetCell(startX, lastRow, true);
                    if (lastRow != startY)
                        shape.SetCell(startX, startY, true);
                }
            }
            else if (startY <= endY)
            {
                // Steep case: the same walk with the axes swapped, one row at a time.
                double slope = dx / dy;
                double x = x1;
                double nextX = ((Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
                double step = cellSize * slope;
                for (int row = startY; row < endY; row++)
                {
                    int column = TP.Hn(Math.Floor(x / cellSize));
                    int nextColumn = TP.Hn(Math.Floor(nextX / cellSize));
                    shape.SetCell(column, row, true);
                    if (column != nextColumn)
                        shape.SetCell(nextColumn, row, true);
                    x = nextX;
                    nextX += step;
                }
                int lastColumn = TP.Hn(Math.Floor(x / cellSize));
                shape.SetCell(lastColumn, endY, true);
                if (lastColumn != endX)
                    shape.SetCell(endX, endY, true);
            }
            else
            {
                // Steep segment running toward lower rows: starts from the second point so the
                // loop row increases.
                double slope = dx / dy;
                double x = x2;
                double nextX = ((Math.Floor(y2 / cellSize) + 1d) * cellSize - y2) * slope + x2;
                double step = cellSize * slope;
                for (int row = endY; row < startY; row++)
                {
                    int column = TP.Hn(Math.Floor(x / cellSize));
                    int nextColumn = TP.Hn(Math.Floor(nextX / cellSize));
                    shape.SetCell(column, row, true);
                    if (column != nextColumn)
                        shape.SetCell(nextColumn, row, true);
                    x = nextX;
                    nextX += step;
                }
                int lastColumn = TP.Hn(Math.Floor(x / cellSize));
                shape.SetCell(lastColumn, startY, true);
                if (lastColumn != startX)
                    shape.SetCell(startX, startY, true);
            }
        }

        /// <summary>
        /// Sorts by K.X with the two values passed to Mf.L in swapped order, and breaks ties by
        /// Priority with the arguments in the given order.
        /// </summary>
        private sealed class IntersectionCountComparer : IComparer
        {
            public int Compare(object first, object second)
            {
                int result = Mf.L(((Intersection)second).K.X, ((Intersection)first).K.X);
                if (result != 0)
                    return result;
                return Mf.L(((Intersection)first).Priority, ((Intersection)second).Priority);
            }
        }

        internal sealed partial class Intersection
        {
            /// <summary>
            /// Cell coordinates from TP.Hn of the point. Priority is one segment's priority, or the
            /// sum of two when IntersectionCollector builds the Intersection.
            /// </summary>
            internal readonly int X;
            internal readonly int Y;
            internal readonly int Priority;

            /// <summary>
            /// Shared setup; the other constructors add the one or two segments that meet at the
            /// point to K.
            /// </summary>
            private Intersection(NE point, int priority)
            {
                X = TP.Hn(point.t);
                Y = TP.Hn(point.o);
                Priority = priority;
                K = new Mc();
            }

            internal Intersection(NE point, int priority, PrioritySegment segment)
                : this(point, priority)
            {
                K.Add(segment);
            }

            internal Intersection(NE point, int priority, PrioritySegment first, PrioritySegment second)
                : this(point, priority)
            {
                K.Add(first);
                K.Add(second);
            }
        }

        /// <summary>
        /// Segment in cell coordinates carrying a priority and, when ToGridSegment built it, the
        /// graph-unit segment it was rounded from.
        /// </summary>
        internal sealed class PrioritySegment : MH
        {
            private readonly int priority;
            private readonly MH original;

            /// <summary>
            /// Puts segments with A set before the others, then orders by ascending priority.
            /// </summary>
            internal static readonly IComparer PriorityOrder = new SegmentComparer();

            internal PrioritySegment(NE start, NE end, int priority)
                : base(start, end)
            {
                original = null;
                this.priority = priority;
            }

            internal PrioritySegment(NE start, NE end, int priority, MH original)
                : base(start, end)
            {
                this.priority = priority;
                this.original = original;
            }

            public override bool IsHorizontal
            {
                get { return s.o == q.o; }
            }

            public int Priority
            {
                get { return priority; }
            }

            public MH Original
            {
                get { return original; }
            }

            public override string ToString()
            {
                return string.Concat(new object[] { s, " ", q, " priority: ", priority });
            }

            /// <summary>
            /// Equal means the same runtime type, priority and endpoints. Original is ignored, so
            /// rounded copies of two different lines that land on the same cells with the same
            /// priority are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj == null || GetType() != obj.GetType())
                    return false;
                PrioritySegment other = (PrioritySegment)obj;
                if (priority != other.priority)
                    return false;
                if (!Equals(s, other.s))
                    return false;
                return Equals(q, other.q);
            }

            /// <summary>
            /// Combines exactly the fields Equals compares, so equal segments produce the same
            /// hash.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = priority;
                hash = 31 * hash + s.GetHashCode();
                hash = 31 * hash + q.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Sorts intersections by NE.h from the center in buckets of 50 graph units converted to
        /// cells; within a bucket it breaks ties by K.X and Priority like
        /// IntersectionCountComparer. On a 10-unit grid a bucket is 5 cells, so values 3 and 4.9
        /// tie and 5.1 sorts after both. Without a center, everything falls in bucket 0. It reads
        /// owner.gridSpacing at compare time, so it depends on the spacing of the placement
        /// currently in progress.
        /// </summary>
        internal sealed class DistanceComparer : IComparer, Mf.AX
        {
            private NE center;
            private readonly GridComponentPlacer owner;

            internal DistanceComparer(GridComponentPlacer owner)
            {
                this.owner = owner;
                center = null;
            }

            internal DistanceComparer(GridComponentPlacer owner, double x, double y)
            {
                this.owner = owner;
                center = new NE(x, y);
            }

            public int Compare(object first, object second)
            {
                double bucketSize = 50d / owner.gridSpacing;
                Intersection a = (Intersection)first;
                Intersection b = (Intersection)second;
                double distanceA = center != null ? NE.h(center.t, center.o, a.X, a.Y) : 0d;
                double distanceB = center != null ? NE.h(center.t, center.o, b.X, b.Y) : 0d;
                int bucketA = TP.Hn(Math.Floor(distanceA / bucketSize));
                int bucketB = TP.Hn(Math.Floor(distanceB / bucketSize));
                if (bucketA < bucketB)
                    return -1;
                if (bucketA > bucketB)
                    return 1;
                int result = Mf.L(b.K.X, a.K.X);
                if (result != 0)
                    return result;
                return Mf.L(a.Priority, b.Priority);
            }
        }

        internal sealed partial class IntersectionCollector : Mx.AO
        {
            /// <summary>
            /// m collects the Intersection objects that M produces.
            /// </summary>
            public IntersectionCollector()
            {
                m = new Mc();
            }

            /// <summary>
            /// Receives two segments. It records an Intersection holding both, with the summed
            /// priority, when MH.u returns a point, and records nothing otherwise.
            /// </summary>
            public void M(object first, object second)
            {
                PrioritySegment a = (PrioritySegment)first;
                PrioritySegment b = (PrioritySegment)second;
                int priority = a.Priority + b.Priority;
                NE point = MH.u(a, b);
                if (point != null)
                    m.Add(new Intersection(point, priority, a, b));
            }

            public Mc Intersections
            {
                get { return m; }
            }
        }

        private sealed class SegmentComparer : IComparer
        {
            /// <summary>
            /// Returns 0 for segments with the same A and priority, so sorting leaves no further
            /// order between them.
            /// </summary>
            public int Compare(object first, object second)
            {
                PrioritySegment a = (PrioritySegment)first;
                PrioritySegment b = (PrioritySegment)second;
                if (a.A && !b.A)
                    return -1;
                if (!a.A && b.A)
                    return 1;
                int priorityA = a.Priority;
                int priorityB = b.Priority;
                if (priorityA < priorityB)
                    return -1;
                if (priorityA > priorityB)
                    return 1;
                return 0;
            }
        }

        internal sealed partial class Component
        {
            private bool isFixed;
            private object id;
            private readonly GridComponentPlacer owner;

            /// <summary>
            /// Marks each node in a fresh PP.f map so CreateElements can tell which edge endpoints
            /// belong to this component; owner.graph must already be set.
            /// </summary>
            internal Component(GridComponentPlacer owner, object id, My nodes, bool isFixed, MO includedEdges)
            {
                this.owner = owner;
                this.id = id;
                U = nodes;
                this.isFixed = isFixed;
                ME nodeMarks = PP.f();
                for (Mr cursor = nodes.D(); cursor.o; cursor.s())
                {
                    nodeMarks.l(cursor.A, true);
                }
                CreateElements(nodeMarks, includedEdges);
            }

            /// <summary>
            /// Collects each incident edge once, using edgeMarks to skip repeats, and adds one
            /// NodeKind element per node. An edge becomes an element only when both edge.b and
            /// edge.c are in this component and includedEdges, if given, holds it. Each such edge
            /// also adds one EdgeLabelKind element per label from graph.nx. Edges between two
            /// components belong to neither, so neither moves their paths.
            /// </summary>
            private void CreateElements(MO nodeMarks, MO includedEdges)
            {
                S = new Mc();
                Mz edges = new Mz();
                MG edgeMarks = PP.e();
                for (Mr nodes = U.D(); nodes.o; nodes.s())
                {
                    Mi node = nodes.A;
                    for (Mw incident = node.oJ(); incident.o; incident.s())
                    {
                        MU edge = incident.j;
                        if (!edgeMarks.l(edge))
                        {
                            edges.Add(edge);
                            edgeMarks.l(edge, true);
                        }
                    }
                    S.Add(new PlacedElement(owner, node, node, PlacedElement.NodeKind));
                }

                for (Mw cursor = edges.O(); cursor.o; cursor.s())
                {
                    MU edge = cursor.j;
                    if (includedEdges != null && !includedEdges.l(edge))
                        continue;
                    if (!nodeMarks.l(edge.b) || !nodeMarks.l(edge.c))
                        continue;
                    S.Add(new PlacedElement(owner, edge, edge, PlacedElement.EdgeKind));
                    Sf[] labels = owner.graph.nx(edge);
                    for (int i = 0; i < labels.Length; i++)
                    {
                        S.Add(new PlacedElement(owner, labels[i], edge, PlacedElement.EdgeLabelKind));
                    }
                }
            }

            /// <summary>
            /// Shifts every element; a zero move returns early. Labels have no move of their own,
            /// because their BoundingBox is derived from the current layout of their edge or node.
            /// </summary>
            public void Move(double dx, double dy)
            {
                if (dx == 0d && dy == 0d)
                    return;
                for (Mj cursor = S.i(); cursor.o; cursor.s())
                {
                    ((PlacedElement)cursor.b).Move(dx, dy);
                }
            }

            /// <summary>
            /// Recomputed on each access as the union of the element boxes, so it reflects moves
            /// immediately.
            /// </summary>
            public MV Bounds
            {
                get
                {
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    for (Mj cursor = S.i(); cursor.o; cursor.s())
                    {
                        PlacedElement element = (PlacedElement)cursor.b;
                        MV bounds = element.BoundingBox;
                        minX = Math.Min(minX, bounds.M);
                        minY = Math.Min(minY, bounds.I);
                        maxX = Math.Max(maxX, bounds.M + ((MS)bounds).S);
                        maxY = Math.Max(maxY, bounds.I + ((MS)bounds).i);
                    }
                    return new MV(minX, minY, maxX - minX, maxY - minY);
                }
            }

            public object Id
            {
                get { return id; }
            }

            public bool IsFixed
            {
                get { return isFixed; }
            }

            public My Nodes
            {
                get { return U; }
            }

            public Mc Elements
            {
                get { return S; }
            }
        }

        /// <summary>
        /// Wraps a node, edge or label with its kind. Reference is the edge or node whose layout
        /// positions a label, and it is the element itself for nodes and edges.
        /// </summary>
        internal sealed class PlacedElement : Mk
        {
            /// <summary>
            /// IsLabel treats the last two values as labels; the kind filters in CollectObstacles
            /// and CollectOwnElements depend on these values.
            /// </summary>
            internal const sbyte NodeKind = 0;
            internal const sbyte EdgeKind = 1;
            internal const sbyte NodeLabelKind = 2;
            internal const sbyte EdgeLabelKind = 3;

            internal object Element;
            internal object Reference;
            internal sbyte Kind;
            private readonly GridComponentPlacer placer;

            internal PlacedElement(GridComponentPlacer placer, object element, object reference, sbyte kind)
            {
                this.placer = placer;
                Element = element;
                Reference = reference;
                Kind = kind;
            }

            public bool IsLabel
            {
                get { return Kind == NodeLabelKind || Kind == EdgeLabelKind; }
            }

            /// <summary>
            /// Edges get their point list from NN with every point shifted, written back with
            /// graph.E. Nodes get their location from V shifted and written back with X. Labels
            /// pass through unchanged.
            /// </summary>
            public void Move(double dx, double dy)
            {
                if (Kind == EdgeKind)
                {
                    Tx path = placer.graph.NN((MU)Element);
                    Mc points = new Mc();
                    for (Ml cursor = path.np(); cursor.o; cursor.s())
                    {
                        NE point = cursor.U;
                        points.Add(new NE(point.t + dx, point.o + dy));
                    }
                    placer.graph.E((MU)Element, points);
                    return;
                }
                if (Kind == NodeKind)
                {
                    NE location = placer.graph.V((Mi)Element);
                    placer.graph.X((Mi)Element, new NE(location.t + dx, location.o + dy));
                }
            }

            /// <summary>
            /// Edges use the box around their points from NK. Labels use G of the Tj that label.b.A
            /// or label.Q.j returns for the current layout of their edge and end nodes, or of their
            /// node. Nodes use their graph.nI box.
            /// </summary>
            public MV BoundingBox
            {
                get
                {
                    if (Kind == EdgeKind)
                    {
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        Tx path = placer.graph.NK((MU)Element);
                        for (Ml cursor = path.np(); cursor.o; cursor.s())
                        {
                            NE point = cursor.U;
                            minX = Math.Min(minX, point.t);
                            minY = Math.Min(minY, point.o);
                            maxX = Math.Max(maxX, point.t);
                            maxY = Math.Max(maxY, point.o);
                        }
                        return new MV(minX, minY, maxX - minX, maxY - minY);
                    }
                    if (Kind == EdgeLabelKind)
                    {
                        MU edge = (MU)Reference;
                        Sf label = (Sf)Element;
                        Tj placement = label.b.A(label.I.u, placer.graph.np(edge), placer.graph.nI(edge.b), placer.graph.nI(edge.c), label.p);
                        return placement.G;
                    }
                    if (Kind == NodeLabelKind)
                    {
                        Mi node = (Mi)Reference;
                        Hb label = (Hb)Element;
                        Tj placement = label.Q.j(label.I.u, placer.graph.nI(node), label.p);
                        return placement.G;
                    }
                    PO layout = placer.graph.nI(Element);
                    return new MV(layout.Q, layout.A, layout.n, layout.v);
                }
            }

            /// <summary>
            /// Edges test each path segment against the area with nC; every other kind tests its
            /// BoundingBox with MV.i.
            /// </summary>
            public bool Intersects(MV area)
            {
                if (Kind == EdgeKind)
                {
                    Tx path = placer.graph.NK((MU)Element);
                    for (MP segments = path.vC(); segments.o; segments.s())
                    {
                        MH segment = segments.k;
                        if (segment.nC(area))
                            return true;
                    }
                    return false;
                }
                return MV.i(area, BoundingBox);
            }
        }

        /// <summary>
        /// Bitmap of occupied cells, positioned at (Left, Top) in grid coordinates. Moving changes
        /// only Left and Top, never the bits. ShiftX and ShiftY add up every committed move, so the
        /// caller can move the real component by the same cell offset. bestOverlap, bestDx and
        /// bestDy track the least-overlapping offset since the current search started.
        /// </summary>
        internal sealed class GridShape
        {
            internal int Width;
            internal int Height;
            internal int Left;
            internal int Top;
            internal int ShiftX;
            internal int ShiftY;
            private Ez cells;
            /// <summary>
            /// Reset to int.MaxValue when FindPlacement or FindPlacementOnLines starts, so each
            /// search records its own best offset.
            /// </summary>
            private int bestOverlap;
            private int bestDx;
            private int bestDy;
            private readonly GridComponentPlacer owner;

            internal GridShape(GridComponentPlacer owner, int left, int top, int width, int height)
            {
                this.owner = owner;
                Width = width;
                Height = height;
                Left = left;
                ShiftX = 0;
                Top = top;
                ShiftY = 0;
                // Cells are stored row-major: cell (x, y) has index (y - Top) * Width + (x -
                // Left).
                cells = new Ez(width * height);
            }

            internal int GetShiftX()
            {
                return ShiftX;
            }

            internal int GetShiftY()
            {
                return ShiftY;
            }

            /// <summary>
            /// Half-open in both directions: rows y1 to y2 - 1 and columns x1 to x2 - 1.
            /// </summary>
            internal void FillRectangle(int x1, int y1, int x2, int y2)
            {
                for (int row = y1; row < y2; row++)
                {
                    SetRange(x1, x2, row, true);
                }
            }

            /// <summary>
            /// Fills a cell when it lies between the leftmost and rightmost set cells of its row
            /// and also between the topmost and bottommost set cells of its column. For a square
            /// outline with sides at columns 2 and 6 and rows 2 and 6, every inner cell meets both
            /// spans and is filled. Rows without set cells keep rowMin = Width and rowMax = -1 and
            /// are skipped.
            /// </summary>
            internal void FillGaps()
            {
                int[] rowMin = new int[Height];
                int[] rowMax = new int[Height];
                int[] columnMin = new int[Width];
                int[] columnMax = new int[Width];
                for (int row = 0; row < rowMin.Length; row++)
                {
                    rowMin[row] = Width;
                    rowMax[row] = -1;
                }
                for (int column = 0; column < columnMin.Length; column++)
                {
                    columnMin[column] = Height;
                    columnMax[column] = -1;
                }
                for (int index = cells.DL(0); index >= 0; index = cells.DL(index + 1))
                {
                    int column = index % Width;
                    int row = index / Width;
                    rowMin[row] = Math.Min(rowMin[row], column);
                    columnMin[column] = Math.Min(columnMin[column], row);
                    rowMax[row] = Math.Max(rowMax[row], column);
                    columnMax[column] = Math.Max(columnMax[column], row);
                }

                int rowStart = 0;
                for (int row = 0; row < Height; row++)
                {
                    for (int column = rowMin[row]; column < rowMax[row]; column++)
                    {
                        if (columnMin[column] > row || columnMax[column] < row)
                            continue;
                        int end = column + 1;
                        // A run stops at the first column whose vertical span leaves out this row;
                        // CreateShape's empty border columns guarantee such a column before the
                        // array ends.
                        while (columnMin[end] <= row && columnMax[end] >= row)
                            end++;
                        cells.O(rowStart + column, rowStart + end);
                    }
                    rowStart += Width;
                }
            }

            /// <summary>
            /// First centers the shape on cell (x, y). For each ring radius it asks FindOnLines for
            /// a spot on a line. At the first hit it moves the shape back to the start and sorts
            /// the crossings around the start. It then tries every crossing that sorts before the
            /// hit and lies within max(lineSearchDistance in cells, the hit's distance) of the
            /// start, or within 15 units in cells of the hit; the first that fits is returned.
            /// Otherwise the hit is returned, or null if it came at radius 0.
            /// </summary>
            internal Intersection FindPlacementOnLines(GridShape obstacles, int x, int y, int step, int radius, bool allowOverlaps, cVy restriction, Mc segments, Mc intersections, bool onlyMarkedLines)
            {
                bestOverlap = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                int centerX = Left + Width / 2;
                int centerY = Top + Height / 2;
                Translate(x - centerX, y - centerY);
                centerX = Left + Width / 2;
                centerY = Top + Height / 2;
                Intersection found = null;
                // Rings are tried outward in steps of step cells until radius is reached; once the
                // time budget is spent the search stops and the remaining rings are not tried.
                for (int distance = 0; distance < radius; distance += step)
                {
                    if (!owner.HasTimeLeft())
                        break;
                    found = FindOnLines(obstacles, distance, restriction, segments, allowOverlaps, onlyMarkedLines);
                    if (found == null)
                        continue;

                    // Euclidean distance in cells from the start to the hit; it widens the reach
                    // for crossings when the hit lies beyond lineSearchDistance.
                    double foundDistance = Math.Sqrt((centerX - found.X) * (centerX - found.X) + (centerY - found.Y) * (centerY - found.Y));
                    if (intersections != null && !intersections.O)
                    {
                        // The shape's center now sits on the hit, so adding this vector puts it
                        // back at the start, and TryOffset offsets for crossings are measured from
                        // there.
                        int dx = centerX - found.X;
                        int dy = centerY - found.Y;
                        Left += dx;
                        Top += dy;
                        ShiftX += dx;
                        ShiftY += dy;
                        IComparer comparer = new DistanceComparer(owner, centerX, centerY);
                        intersections.Iy(comparer);
                        for (Mj cursor = intersections.i(); cursor.o; cursor.s())
                        {
                            Intersection candidate = (Intersection)cursor.b;
                            if (comparer.Compare(candidate, found) >= 0)
                                continue;
                            if (NE.h(centerX, centerY, candidate.X, candidate.Y) < Math.Max(owner.lineSearchDistance / owner.gridSpacing, foundDistance)
                                || NE.h(found.X, found.Y, candidate.X, candidate.Y) < 15d / owner.gridSpacing)
                            {
                                if (TryOffset(obstacles, candidate.X - centerX, candidate.Y - centerY, restriction, allowOverlaps))
                                    return candidate;
                            }
                        }
                        // No crossing fitted; undoing the step puts the shape back on the hit.
                        Left -= dx;
                        Top -= dy;
                        ShiftX -= dx;
                        ShiftY -= dy;
                    }
                    if (distance == 0)
                        return null;
                    return found;
                }

                // Reached only when no ring produced a hit, so found is null here. With overlaps
                // allowed, the least-overlapping offset seen is still applied to the shape.
                if (!allowOverlaps)
                    return null;
                Left += bestDx;
                Top += bestDy;
                ShiftX += bestDx;
                ShiftY += bestDy;
                return found;
            }

            /// <summary>
            /// Centers the shape on cell (x, y) and tries rings of radius 0, step, 2*step and so on
            /// below radius while time remains. Failed tries are undone, so each ring is centered
            /// on the same spot. A fit at radius 0 returns false, so PlaceFree does not move the
            /// component. With no fit, allowed overlaps apply the offset with the fewest shared
            /// cells and return true; otherwise the result is false. A radius of 0 runs no ring at
            /// all.
            /// </summary>
            internal bool FindPlacement(GridShape obstacles, int x, int y, int step, int radius, cVy restriction, bool allowOverlaps)
            {
                bestOverlap = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                int centerX = Left + Width / 2;
                int centerY = Top + Height / 2;
                Translate(x - centerX, y - centerY);
                for (int distance = 0; distance < radius && owner.HasTimeLeft(); distance += step)
                {
                    if (TryCircle(obstacles, 0, 0, distance, restriction, allowOverlaps))
                        return distance != 0;
                }

                if (!allowOverlaps)
                    return false;
                Left += bestDx;
                Top += bestDy;
                ShiftX += bestDx;
                ShiftY += bestDy;
                return true;
            }

            /// <summary>
            /// At radius 0 it returns an Intersection at the current center for the first segment
            /// that segment.nM accepts there, provided the shape fits without moving. At larger
            /// radii it gathers the points circle.rE or circle.D return for each segment's fixed
            /// coordinate and keeps those segment.nM accepts. It sorts them with a center-less
            /// DistanceComparer, so only by K.X and priority, and returns the first one the shape
            /// can move onto. onlyMarkedLines skips segments without A in both cases.
            /// </summary>
            internal Intersection FindOnLines(GridShape obstacles, int radius, cVy restriction, Mc segments, bool allowOverlaps, bool onlyMarkedLines)
            {
                int centerX = Left + Width / 2;
                int centerY = Top + Height / 2;
                if (radius == 0)
                {
                    for (Mj cursor = segments.i(); cursor.o; cursor.s())
                    {
                        PrioritySegment segment = (PrioritySegment)cursor.b;
                        if (onlyMarkedLines && !segment.A)
                            continue;
                        NE center = new NE((double)centerX, (double)centerY);
                        if (segment.nM(center) && TryOffset(obstacles, 0, 0, restriction, allowOverlaps))
                            return new Intersection(center, segment.Priority, segment);
                    }
                    return null;
                }

                cqy circle = new cqy(new NE((double)centerX, (double)centerY), radius);
                Mc candidates = new Mc();
                for (Mj cursor = segments.i(); cursor.o; cursor.s())
                {
                    PrioritySegment segment = (PrioritySegment)cursor.b;
                    if (onlyMarkedLines && !segment.A)
                        continue;
                    NE[] points = segment.s.m != segment.q.m ? circle.rE(segment.s.N) : circle.D(segment.s.m);
                    if (points == null)
                        continue;
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (segment.nM(points[i]))
                            candidates.Add(new Intersection(points[i], segment.Priority, segment));
                    }
                }

                IComparer comparer = new DistanceComparer(owner);
                candidates.Iy(comparer);
                for (Mj cursor = candidates.i(); cursor.o; cursor.s())
                {
                    Intersection candidate = (Intersection)cursor.b;
                    if (TryOffset(obstacles, candidate.X - centerX, candidate.Y - centerY, restriction, allowOverlaps))
                        return candidate;
                }
                return null;
            }

            /// <summary>
            /// Walks one octant of a circle with an integer error term and tries the eight mirrored
            /// offsets of each point, stopping at the first fit. Traced for radius 2: with error 4
            /// it tries (±2, 0) and (0, ±2); the error then drops to 2 with a = b = 1, and it tries
            /// (±1, ±1); then b becomes 2 &gt; a and the loop ends. Points on the axes are tried
            /// twice when b is 0.
            /// </summary>
            internal bool TryCircle(GridShape obstacles, int dx, int dy, int radius, cVy restriction, bool allowOverlaps)
            {
                if (radius == 0)
                    return TryOffset(obstacles, dx, dy, restriction, allowOverlaps);

                int a = radius;
                int b = 0;
                int radiusSquared = radius * radius;
                int error = radiusSquared;
                while (a >= b)
                {
                    if (TryOffset(obstacles, dx + a, dy + b, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx + a, dy - b, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx - a, dy + b, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx - a, dy - b, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx + b, dy + a, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx + b, dy - a, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx - b, dy + a, restriction, allowOverlaps))
                        return true;
                    if (TryOffset(obstacles, dx - b, dy - a, restriction, allowOverlaps))
                        return true;

                    if (error >= radiusSquared)
                    {
                        error += 2 - 2 * a + 2 * b;
                        a--;
                        b++;
                    }
                    else
                    {
                        error += 1 + 2 * b;
                        b++;
                    }
                }
                return false;
            }

            /// <summary>
            /// Offsets are relative to the shape's current position. A restriction can reject the
            /// new center before any cell is checked. Without overlaps this is TryMove. With
            /// overlaps, the shape is moved, the shared cells are counted and the best offset is
            /// recorded, and the move is kept only when the count is 0.
            /// </summary>
            private bool TryOffset(GridShape obstacles, int dx, int dy, cVy restriction, bool allowOverlaps)
            {
                NE center = new NE(dx + Left + Width * 0.5, dy + Top + Height * 0.5);
                if (restriction != null && !restriction.a(center))
                    return false;
                if (!allowOverlaps)
                    return TryMove(obstacles, dx, dy);

                Left += dx;
                Top += dy;
                // bestDx and bestDy stay relative to the search's starting position, because every
                // failed try is undone before the next one.
                int overlap = CountOverlaps(obstacles);
                if (overlap < bestOverlap)
                {
                    bestOverlap = overlap;
                    bestDx = dx;
                    bestDy = dy;
                }
                if (overlap == 0)
                {
                    ShiftX += dx;
                    ShiftY += dy;
                    return true;
                }
                Left -= dx;
                Top -= dy;
                return false;
            }

            /// <summary>
            /// Keeps the move and adds it to ShiftX and ShiftY when no cell collides; otherwise
            /// restores Left and Top.
            /// </summary>
            private bool TryMove(GridShape obstacles, int dx, int dy)
            {
                Left += dx;
                Top += dy;
                if (!Overlaps(obstacles))
                {
                    ShiftX += dx;
                    ShiftY += dy;
                    return true;
                }
                Left -= dx;
                Top -= dy;
                return false;
            }

            /// <summary>
            /// Counts cells set in both shapes over the overlap of their rectangles; disjoint
            /// rectangles give empty loops and 0.
            /// </summary>
            private int CountOverlaps(GridShape other)
            {
                int minX = Math.Max(Left, other.Left);
                int maxX = Math.Min(Left + Width, other.Left + other.Width);
                int minY = Math.Max(Top, other.Top);
                int maxY = Math.Min(Top + Height, other.Top + other.Height);
                int count = 0;
                for (int x = minX; x < maxX; x++)
                {
                    for (int y = minY; y < maxY; y++)
                    {
                        if (IsSet(x, y) && other.IsSet(x, y))
                            count++;
                    }
                }
                return count;
            }

            /// <summary>
            /// Takes grid coordinates; cells outside the rectangle read as empty.
            /// </summary>
            public bool IsSet(int x, int y)
            {
                if (x >= Left && x < Left + Width && y >= Top && y < Top + Height)
                    return cells.Dy((y - Top) * Width + x - Left);
                return false;
            }

            /// <summary>
            /// Unlike IsSet, a write outside the rectangle throws, which is why CreateShape widens
            /// its range before rasterizing.
            /// </summary>
            public void SetCell(int x, int y, bool value)
            {
                if (x >= Left && x < Left + Width && y >= Top && y < Top + Height)
                {
                    int index = (y - Top) * Width + x - Left;
                    if (value)
                        cells.DD(index);
                    else
                        cells.u(index);
                    return;
                }
                throw new IndexOutOfRangeException();
            }

            /// <summary>
            /// toX is an exclusive end, as FillRectangle passes it, so it may equal Left+Width;
            /// cells.O is given [from, to).
            /// </summary>
            public void SetRange(int fromX, int toX, int y, bool value)
            {
                if (fromX >= Left && toX <= Left + Width && y >= Top && y < Top + Height)
                {
                    int from = (y - Top) * Width + fromX - Left;
                    int to = (y - Top) * Width + toX - Left;
                    if (value)
                        cells.O(from, to);
                    else
                        cells.B(from, to);
                    return;
                }
                throw new IndexOutOfRangeException();
            }

            /// <summary>
            /// Moves the shape and records the move. It is used for the initial centering, so that
            /// offset becomes part of the shift the caller applies.
            /// </summary>
            public void Translate(int dx, int dy)
            {
                Left += dx;
                Top += dy;
                ShiftX += dx;
                ShiftY += dy;
            }

            /// <summary>
            /// Returns false for shapes whose rectangles are disjoint. Otherwise it walks the set
            /// cells of both shapes inside the common window in row-major order, each time
            /// advancing whichever shape lies earlier to the other's position, and returns true as
            /// soon as both reach the same cell.
            /// </summary>
            public bool Overlaps(GridShape other)
            {
                if (other.Left >= Left + Width || other.Top >= Top + Height
                    || other.Left + other.Width <= Left || other.Top + other.Height <= Top)
                    return false;

                GridShape first = this;
                GridShape second = other;
                int minX = Math.Max(first.Left, second.Left);
                int maxX = Math.Min(first.Left + first.Width, second.Left + second.Width);
                int minY = Math.Max(first.Top, second.Top);
                int maxY = Math.Max(first.Top + first.Height, second.Top + second.Height);
                if (minX >= maxX || minY >= maxY)
                    return false;

                int firstIndex = first.NextSetCell(minX, minY, minX, minY, maxX, maxY);
                int secondIndex = second.NextSetCell(minX, minY, minX, minY, maxX, maxY);
                while (firstIndex >= 0 && secondIndex >= 0)
                {
                    int firstX = firstIndex % first.Width + first.Left;
                    int secondX = secondIndex % second.Width + second.Left;
                    int firstY = firstIndex / first.Width + first.Top;
                    int secondY = secondIndex / second.Width + second.Top;
                    if (firstY == secondY)
                    {
                        if (firstX == secondX)
                            return true;
                        if (firstX >= secondX)
                            secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
                        else
                            firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
                    }
                    else if (firstY >= secondY)
                    {
                        secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
                    }
                    else
                    {
                        firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
                    }
                }
                return false;
            }

            /// <summary>
            /// Converts the window bounds to local columns and rows and starts from the local index
            /// of (x, y). An index outside the window first jumps to the window's left edge in the
            /// same row, or to the next row when it is already past the right edge. It then calls
            /// cells.DL and repeats until the result is inside the window, which is returned, or
            /// negative, which gives -1.
            /// </summary>
            public int NextSetCell(int x, int y, int minX, int minY, int maxX, int maxY)
            {
                int index = x - Left + (y - Top) * Width;
                minX -= Left;
                maxX -= Left;
                minY -= Top;
                maxY -= Top;
                bool inside = index >= 0
                    && index % Width >= minX && index % Width < maxX
                    && index / Width >= minY && index / Width < maxY;
                while (true)
                {
                    if (!inside)
                    {
                        if (index % Width >= minX)
                            index += Width - index % Width;
                        else
                            index += minX - index % Width;
                    }
                    index = cells.DL(index);
                    if (index < 0)
                        return -1;
                    inside = index % Width >= minX && index % Width < maxX
                        && index / Width >= minY && index / Width < maxY;
                    if (inside)
                        return index;
                }
            }

            /// <summary>
            /// Writes the position, then one line per row with '#' where cells.Dy is true and '.'
            /// elsewhere.
            /// </summary>
            public override string ToString()
            {
                StringBuilder builder = new StringBuilder(Width * Height + Height + 1);
                int index = 0;
                for (int row = 0; row < Height; row++)
                {
                    for (int column = 0; column < Width; column++)
                    {
                        builder.Append(cells.Dy(index) ? '#' : '.');
                        index++;
                    }
                    builder.Append('\n');
                }
                return "x: " + Left + " y: " + Top + "\n" + builder.ToString();
            }
        }
    }
}
