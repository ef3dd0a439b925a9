/*
 * Moves each non-root node's subtree along its incoming edge, from the edge's DJ point toward its
 * GJ point, as far as it can go without creating new overlaps or edges shorter than minEdgeLength.
 * WU drives the run: it reads the shape, label-box and extra-segment maps, orders the nodes by
 * layer, subtree area and ring rank, and wraps every node, label box and edge segment in an
 * Element. A first scan in recording mode stores the overlaps that already exist in reportedPairs,
 * so later checks count only new ones. For each node in sorted order, MoveTowardsParent gathers
 * nearby elements once and then bisects the move, keeping a step only when IsPlacementValid
 * accepts it. The graph field and the three maps are set at the start of WU, and every helper
 * reads them.
 */
namespace A
{
    internal class ZTB : IA
    {
        /// <summary>
        /// aca and acb hold the same shape codes 0 and 1 that IsRectangle and IsCircle compare
        /// against in the NODE_SHAPE_DP map.
        /// </summary>
        public const sbyte aca = 0;
        public const sbyte acb = 1;

        /// <summary>
        /// MoveTowardsParent keeps halving only while the remaining segment's WB is above this. If
        /// WB starts at 80 and every step is accepted, the trials move 40, 20 and 10, and the loop
        /// stops with 10 left.
        /// </summary>
        private const double MinimumStep = 10d;
        /// <summary>
        /// NodeOrderComparer treats subtree areas that differ by this much or less as equal and
        /// leaves the order to the ring ranks.
        /// </summary>
        private const double SizeTolerance = 100d;
        /// <summary>
        /// These are the results of ClassifyEdge: both endpoints marked, neither marked, or exactly
        /// one marked.
        /// </summary>
        private const sbyte EdgeInside = 0;
        private const sbyte EdgeOutside = 1;
        private const sbyte EdgeCrossing = 2;

        /// <summary>
        /// WU sets this before any other step, and the nested comparers and collector reach node
        /// positions and boxes through it.
        /// </summary>
        private XSB graph;
        /// <summary>
        /// Holds the pairs that overlapped before any move. The recording OverlapCollector built in
        /// CreateElements clears and fills it, and HasOverlap reports only pairs that are not in
        /// it.
        /// </summary>
        private GWF reportedPairs;

        /// <summary>
        /// These maps are fetched from the graph by key in WU and may be null. Each getter below
        /// handles null: no shape map means every node is a rectangle, and missing label or curve
        /// maps mean none.
        /// </summary>
        private ZG nodeShapes;
        private ZG nodeLabelBoxes;
        private ZG multiEdges;

        /// <summary>
        /// These are indices into the two-entry array built by CollectAffected. Slot 0 holds
        /// elements of the moving subtree; slot 1 holds every element that may collide, moved ones
        /// included.
        /// </summary>
        private sbyte movedSlot;
        /// <summary>
        /// These are defaults. WU raises minNodeDistance and minEdgeNodeDistance to at least 1
        /// before use; minEdgeLength is used as set.
        /// </summary>
        private int minEdgeLength = 10;
        private int minNodeDistance = 10;
        private int minEdgeNodeDistance = 1;
        private sbyte affectedSlot = 1;

        public ZTB()
        {
        }

        /// <summary>
        /// These are the keys of the graph maps read in WU. Label boxes are stored relative to the
        /// node's OF point, and each edge's extra segments are RTB objects.
        /// </summary>
        public static readonly string I = "NODE_SHAPE_DP";
        public static readonly string M = "NODE_TO_LABEL_BOXES";
        public static readonly string Q = "EDGE_TO_MULTI_EDGES";

        /// <summary>
        /// J and Z(int) read and write minEdgeLength, which IsPlacementValid applies to the moved
        /// edge and each of its RTB segments.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int J()
        {
            return minEdgeLength;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Z(int value)
        {
            minEdgeLength = value;
        }

        /// <summary>
        /// Z() and R(int) read and write minNodeDistance. It is the margin used for enlarged node
        /// boxes and swept bounds, and WU raises values below 1 to 1.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int Z()
        {
            return minNodeDistance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void R(int value)
        {
            minNodeDistance = value;
        }

        private VH GetLabelBoxes(LD node)
        {
            // Returns the label boxes stored for the node, or null when the graph has no such map.
            // Callers also skip an empty list.
            return (nodeLabelBoxes == null) ? null : (VH) nodeLabelBoxes.Q(node);
        }

        private VH GetEdgeCurves(XH edge)
        {
            // Returns the RTB list stored for the edge, or null when the graph has no
            // EDGE_TO_MULTI_EDGES map.
            return (multiEdges == null) ? null : (VH) multiEdges.Q(edge);
        }

        private bool IsRectangle(LD node)
        {
            // Shape code 0, or a missing shape map, counts as a rectangle. Any other code makes
            // this false, and IsCircle is true only for code 1 with the map present.
            return (nodeShapes == null) || (nodeShapes.G(node) == 0);
        }

        private bool IsCircle(LD node)
        {
            return (nodeShapes != null) && (nodeShapes.G(node) == 1);
        }

        public override void WU(XSB taskGraph)
        {
            // Each run starts with a fresh pair map, which the recording collector in
            // CreateElements clears and fills.
            reportedPairs = new GWF();

            graph = taskGraph;

            // Any of these may come back null, and every getter above tolerates that.
            nodeShapes = taskGraph.NB(I);
            nodeLabelBoxes = taskGraph.NB(M);
            multiEdges = taskGraph.NB(Q);

            // Both margins are kept at least 1, so enlarged boxes and gap tests always add a
            // positive distance.
            minNodeDistance = System.Math.Max(1, minNodeDistance);
            minEdgeNodeDistance = System.Math.Max(1, minEdgeNodeDistance);

            // The root comes from MV.Q. It is skipped in the move loop and never moves.
            LD root = F();

            RG treeEdges = MV.L(taskGraph, root);
            // Each edge MV.L returns for the root has UCB.V applied to its layout here. After GB
            // is applied, UCB.V runs on it again at the end of the run.
            for (BG it = treeEdges.EZ(); it.O; it.K())
            {
                XH e = it.WB;
                UCB.V(taskGraph.XF(e));
            }

            // layers, areas and ranks must all be filled before the sort, because
            // NodeOrderComparer reads all three.
            XD nodes = new XD(taskGraph.YZ());
            HG layers = taskGraph.TZ();
            F(root, layers);
            HG areas = taskGraph.TZ();
            Z(root, areas);
            HG ranks = taskGraph.TZ();
            AssignChildRanks(ranks);
            // After the sort, nodes in higher layers come first. Within a layer, clearly smaller
            // subtrees come first, then lower ring ranks.
            nodes.TB((System.Collections.IComparer) new ZTB.NodeOrderComparer(layers, areas, ranks));

            // Builds an element for every node, label box, edge and RTB segment, and records the
            // overlaps that exist before any move.
            VH elements = CreateElements();
            // This scratch map is shared by every MoveTowardsParent call to save and restore
            // subtree centers around each trial step.
            HG savedCenters = taskGraph.TZ();
            for (QG it = nodes.VZ(); it.O; it.K())
            {
                LD node = it.NB;
                if (node == root)
                {
                    continue;
                }
                // For a tree this is the node's single incoming edge, and MoveTowardsParent moves
                // the subtree under its target.
                XH parentEdge = GetParentEdge(node);
                MoveTowardsParent(parentEdge, savedCenters, elements);
            }

            for (BG it = treeEdges.EZ(); it.O; it.K())
            {
                XH e = it.WB;
                // The same MV.L edges from the start of the run get GB, then UCB.V once more.
                taskGraph.GB(e);
                UCB.V(taskGraph.XF(e));
            }

            // The four temporary node maps go back to the graph through BF once every subtree has
            // been handled.
            taskGraph.BF(savedCenters);
            taskGraph.BF(ranks);
            taskGraph.BF(layers);
            taskGraph.BF(areas);
        }

        private void AssignChildRanks(HG ranks)
        {
            // Gives the children of each node whose CB exceeds 4 a ring number, which is the last
            // tie-breaker in NodeOrderComparer. Nodes under other parents never get an entry here.
            for (QG it = graph.YZ(); it.O; it.K())
            {
                LD node = it.NB;
                if (node.CB <= 4)
                {
                    continue;
                }

                QQ center = graph.OF(node);
                // A node with IB above 0 measures angles from the direction of YB.O. The root has
                // no such neighbour and uses pi.
                QQ parentCenter = (node.IB > 0) ? graph.OF(node.YB.O) : null;
                double startAngle = (parentCenter == null) ? System.Math.PI : ZTB.Angle(center, parentCenter);

                // Sorting by angle measured from the parent direction makes neighbours in the list
                // also neighbours around the node.
                System.Collections.IComparer comparer = new ZTB.ChildAngleComparer(this, center, startAngle);
                RG edges = new RG(node.XB());
                edges.TB(comparer);

                XD children = new XD();
                for (BG ec = edges.EZ(); ec.O; ec.K())
                {
                    children.L(ec.WB.K);
                }

                // Each pass gives the current ring to every second child visited through
                // children.EB, starting with the first, and then moves to the next ring. The loop
                // runs until children.K holds.
                int ring = 1;
                while (!children.K)
                {
                    bool take = true;
                    for (QG cc = children.VZ(); cc.O; cc.K())
                    {
                        if (take)
                        {
                            ranks.K(children.EB(cc), ring);
                        }
                        take = !take;
                    }
                    ring++;
                }
            }
        }

        private static double Angle(QQ from, QQ to)
        {
            // Atan2 over the R and Z differences gives a direction from -pi to pi. A target lying
            // only along positive R gives 0, and one straight along positive Z gives pi/2.
            double dx = to.R - from.R;
            double dy = to.Z - from.Z;
            return System.Math.Atan2(dy, dx);
        }

        private QQ Midpoint(UQ segment)
        {
            // QQ.M is applied to the segment's T and RB ends. MoveTowardsParent uses the result as
            // its bisection point.
            return QQ.M(segment.T, segment.RB);
        }

        private void MoveTowardsParent(XH edge, HG savedCenters, VH elements)
        {
            // Moves the subtree under the edge's target along the segment from DJ to GJ by
            // bisection. It keeps every accepted half step and undoes every rejected one, so the
            // subtree ends at the farthest position found.
            LD child = edge.K;
            // The marks cover the target and every node MV.D adds below it. CollectAffected and
            // ClassifyEdge use them to decide which elements moved.
            HG marked = YCF.R(new bool[graph.RZ]);
            XD subtree = CollectSubtree(child);
            for (QG it = subtree.VZ(); it.O; it.K())
            {
                marked.V(it.NB, true);
            }

            UQ remaining = new UQ(graph.DJ(edge), graph.GJ(edge));
            // The swept area covers each subtree node at every place along the whole segment, plus
            // minNodeDistance. Because of that, the groups collected once stay valid for every
            // trial step.
            XQ area = SweptBounds(remaining, subtree, (double) minNodeDistance);
            VH[] groups = CollectAffected(marked, area, elements);

            // Example: if WB starts at 80 and the first trial is rejected, the next trial covers
            // 20. If that is accepted, 20 remain, the next trial covers 10, and the loop ends when
            // WB is 10 or less.
            while (remaining.WB() > MinimumStep)
            {
                // Centers are saved before each trial, so a rejected trial can be undone exactly.
                SaveCenters(subtree.VZ(), savedCenters);
                QQ start = remaining.T;
                QQ middle = Midpoint(remaining);
                // middle minus start is half of what remains, so UCB.JB shifts the whole subtree
                // by that half.
                UCB.JB(graph, subtree.VZ(), middle.J - start.J, middle.W - start.W);
                if (IsPlacementValid(edge, groups))
                {
                    // Accepted: the move stays and the rest starts at the midpoint. T still marks
                    // the subtree's current offset, because the next delta is measured from it.
                    remaining = new UQ(Midpoint(remaining), remaining.RB);
                }
                else
                {
                    // Rejected: the subtree is restored, and the next trial tries half of the
                    // shorter distance.
                    remaining = new UQ(remaining.T, Midpoint(remaining));
                    RestoreCenters(subtree.VZ(), savedCenters);
                }
            }
        }

        private VH[] CollectAffected(HG marked, XQ area, VH elements)
        {
            // Refreshes the shape, box and moved flag of each element for this move. A moved
            // element whose bounds meet area goes into both groups; other elements meeting area go
            // into the affected group only.
            VH[] groups = new VH[2];

            groups[(int) movedSlot] = new VH();
            groups[(int) affectedSlot] = new VH();
            for (KY it = elements.XB(); it.O; it.K())
            {
                ZTB.Element element = (ZTB.Element) it.ZB;

                if (element.M())
                {
                    LD node = (LD) element.P();
                    bool moved = marked.L(node);
                    // A moved node's shape becomes its box grown by minNodeDistance, so a plain
                    // bounds test already enforces spacing. The plain box goes into the box slot.
                    if (moved)
                    {
                        XQ box = graph.JJ(node);
                        XQ enlarged = ZTB.Enlarge(box, (double) minNodeDistance);
                        element.R((SQ) enlarged);
                        element.R(box);
                        element.R(moved);
                        if (XQ.PB(enlarged, area))
                        {
                            groups[(int) movedSlot].L(element);
                            groups[(int) affectedSlot].L(element);
                        }
                    }
                    else if (!element.Q())
                    {
                        if (XQ.PB(element.V, area))
                        {
                            groups[(int) affectedSlot].L(element);
                        }
                    }
                    else
                    {
                        // A node flagged by an earlier move but outside this subtree gets its
                        // plain current box back and loses the flag. Otherwise it would still
                        // count as moved in ExactlyOneMoved.
                        XQ box = graph.JJ(node);
                        element.R((SQ) box);
                        element.R(box);
                        element.R(false);
                        if (XQ.PB(box, area))
                        {
                            groups[(int) affectedSlot].L(element);
                        }
                    }
                    continue;
                }

                if (element.S())
                {
                    bool moved = marked.L(element.P());
                    // Label boxes are rebuilt from the node's current OF point plus the relative
                    // box held in the element. This happens for labels in the subtree and for
                    // labels moved earlier.
                    if (moved || element.Q())
                    {
                        LD node = (LD) element.P();
                        QQ center = graph.OF(node);
                        XQ relative = element.Z();
                        XQ box = new XQ(center.J + relative.UZ, center.W + relative.IZ, relative.HB, relative.GB);
                        element.R((SQ) box);
                        element.R(moved);
                        if (XQ.PB(box, area))
                        {
                            if (moved)
                            {
                                groups[(int) movedSlot].L(element);
                            }
                            groups[(int) affectedSlot].L(element);
                        }
                    }
                    else if (XQ.PB(element.V, area))
                    {
                        groups[(int) affectedSlot].L(element);
                    }
                    continue;
                }

                XH edge = (XH) element.P();
                // An edge counts as moved when either end is marked. Its segment comes from its
                // RTB when it has one, otherwise from EdgeSegment.
                bool edgeMoved = marked.L(edge.O) || marked.L(edge.K);
                if (edgeMoved || element.Q())
                {
                    UQ segment = element.W() ? element.F().R(graph) : EdgeSegment(edge);
                    element.R((SQ) segment);
                    element.R(edgeMoved);
                    if (XQ.PB(segment.V, area))
                    {
                        if (edgeMoved)
                        {
                            groups[(int) movedSlot].L(element);
                        }
                        groups[(int) affectedSlot].L(element);
                    }
                }
                else if (XQ.PB(element.V, area))
                {
                    groups[(int) affectedSlot].L(element);
                }
            }
            return groups;
        }

        private XQ SweptBounds(UQ move, XD nodes, double margin)
        {
            // Grows a bounding box over each node's XF rectangle at its current place and again
            // shifted by the full move, then adds margin on every side. Example: W 0 and S 20 with
            // dx -30 spans -30 to 20, so margin 10 gives -40 to 30.
            double dx = move.RB.J - move.T.J;
            double dy = move.RB.W - move.T.W;

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            for (QG it = nodes.VZ(); it.O; it.K())
            {
                LD node = it.NB;
                XNB layout = graph.XF(node);
                if (dx > 0)
                {
                    minX = System.Math.Min(minX, layout.W);
                    maxX = System.Math.Max(maxX, layout.W + layout.S + dx);
                }
                else
                {
                    minX = System.Math.Min(minX, layout.W + dx);
                    maxX = System.Math.Max(maxX, layout.W + layout.S);
                }
                if (dy > 0)
                {
                    minY = System.Math.Min(minY, layout.P);
                    maxY = System.Math.Max(maxY, layout.P + layout.U + dy);
                }
                else
                {
                    minY = System.Math.Min(minY, layout.P + dy);
                    maxY = System.Math.Max(maxY, layout.P + layout.U);
                }
            }
            // The caller passes the subtree, which always holds at least the child, so the
            // MaxValue and MinValue seeds are always replaced.
            return new XQ(minX - margin, minY - margin, maxX - minX + 2 * margin, maxY - minY + 2 * margin);
        }

        private XQ Bounds(XSB layoutGraph, QG nodes, double margin)
        {
            // Builds a box over the XF rectangles of the nodes the cursor yields and their label
            // boxes, grown by margin. An empty cursor gives a box of size -1 by -1. The cursor is
            // used up.
            if (!nodes.O)
            {
                return new XQ(0, 0, -1, -1);
            }

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            for (; nodes.O; nodes.K())
            {
                LD node = nodes.NB;
                XNB layout = layoutGraph.XF(node);
                minX = System.Math.Min(minX, layout.W);
                minY = System.Math.Min(minY, layout.P);
                maxX = System.Math.Max(maxX, layout.W + layout.S);
                maxY = System.Math.Max(maxY, layout.P + layout.U);

                VH labels = GetLabelBoxes(node);
                if (labels == null || labels.K)
                {
                    continue;
                }

                QQ center = graph.OF(node);
                for (KY it = labels.XB(); it.O; it.K())
                {
                    XQ box = (XQ) it.ZB;
                    minX = System.Math.Min(minX, center.J + box.UZ);
                    minY = System.Math.Min(minY, center.W + box.IZ);
                    maxX = System.Math.Max(maxX, center.J + box.UZ + box.HB);
                    maxY = System.Math.Max(maxY, center.W + box.IZ + box.GB);
                }
            }
            return new XQ(minX - margin, minY - margin, maxX - minX + 2 * margin, maxY - minY + 2 * margin);
        }

        private void SaveCenters(QG nodes, HG centers)
        {
            // Both this method and RestoreCenters use up the cursor they get, so each call needs a
            // fresh subtree.VZ(). RestoreCenters expects every node to have been saved first.
            while (nodes.O)
            {
                LD node = nodes.NB;
                centers.D(node, graph.OF(node));
                nodes.K();
            }
        }

        private void RestoreCenters(QG nodes, HG centers)
        {
            while (nodes.O)
            {
                LD node = nodes.NB;
                graph.WJ(node, (QQ) centers.Q(node));
                nodes.K();
            }
        }

        private double Radius(LD node)
        {
            // Half the larger of BJ and ZJ for the node. It serves as the radius of a circle node
            // in the gap tests.
            return System.Math.Max(graph.BJ(node), graph.ZJ(node)) * 0.5;
        }

        private sbyte ClassifyEdge(XH edge, HG marked)
        {
            // Sorts an edge by how many of its endpoints are in the marked set: both, one, or
            // none.
            if (marked.L(edge.O) && marked.L(edge.K))
                return EdgeInside;

            if (marked.L(edge.O) || marked.L(edge.K))
                return EdgeCrossing;

            return EdgeOutside;
        }

        private bool IsPlacementValid(XH edge, VH[] groups)
        {
            // Rejects the trial when the straight edge or any of its RTB segments falls below
            // minEdgeLength. These tests run before the overlap scan, so HasOverlap is reached
            // only with valid lengths.
            double length = QQ.S(graph.GJ(edge), graph.DJ(edge));
            if (length < minEdgeLength)
                return false;

            VH curves = GetEdgeCurves(edge);
            if (curves != null)
            {
                for (KY it = curves.XB(); it.O; it.K())
                {
                    ZTB.RTB curve = (ZTB.RTB) it.ZB;
                    length = curve.R(graph).WB();
                    if (length < minEdgeLength)
                        return false;
                }
            }
            return !HasOverlap(groups, edge);
        }

        private static QQ[] Intersections(XQ box, UQ line)
        {
            // The four corners are built from NZ plus the GB and HB offsets. Each side is crossed
            // with the line through UQ.RF, and corners lying on the line are added as well. The
            // result is null when nothing hits, and a corner can appear twice.
            QQ corner1 = box.NZ;
            QQ corner2 = new QQ(corner1.R, corner1.Z + box.GB);
            QQ corner3 = new QQ(corner2.R + box.HB, corner2.Z);
            QQ corner4 = new QQ(corner3.R, corner1.Z);

            VH points = new VH();

            QQ crossing = UQ.RF(new UQ(corner1, corner2), line);
            if (crossing != null)
                points.L(crossing);

            crossing = UQ.RF(new UQ(corner4, corner3), line);
            if (crossing != null)
                points.L(crossing);

            crossing = UQ.RF(new UQ(corner1, corner4), line);
            if (crossing != null)
                points.L(crossing);

            crossing = UQ.RF(new UQ(corner2, corner3), line);
            if (crossing != null)
                points.L(crossing);

            if (line.PB(corner1))
                points.L(corner1);
            if (line.PB(corner4))
                points.L(corner4);
            if (line.PB(corner2))
                points.L(corner2);
            if (line.PB(corner3))
                points.L(corner3);

            if (points.K)
                return null;

            QQ[] result = new QQ[points.Count];
            int i = 0;
            for (KY it = points.XB(); it.O; it.K())
            {
                result[i++] = (QQ) it.ZB;
            }
            return result;
        }

        private static double BoxDistance(XQ first, XQ second)
        {
            // Returns 0 for intersecting boxes. Otherwise the distance is measured between the
            // first points where the line joining the two box centers meets each box.
            if (XQ.PB(first, second))
                return 0;
            QQ p1 = new QQ(first.UZ + first.HB * 0.5, first.IZ + first.GB * 0.5);
            QQ p2 = new QQ(second.UZ + second.HB * 0.5, second.IZ + second.GB * 0.5);
            UQ l = new UQ(p1, p2);
            QQ hit1 = ZTB.Intersections(first, l)[0];
            QQ hit2 = ZTB.Intersections(second, l)[0];
            return QQ.S(hit1, hit2);
        }

        private static double PointDistance(XQ box, QQ p)
        {
            // Returns 0 when SB says the point is inside. Otherwise it returns the smallest
            // distance from the point to the four sides.
            if (box.SB(p))
                return 0;

            QQ corner1 = box.NZ;
            QQ corner2 = new QQ(corner1.R, corner1.Z + box.GB);
            QQ corner3 = new QQ(corner2.R + box.HB, corner2.Z);
            QQ corner4 = new QQ(corner3.R, corner1.Z);

            UQ e0 = new UQ(corner1, corner2);
            double result = ZTB.SegmentPointDistance(e0, p);
            UQ e1 = new UQ(corner4, corner3);
            result = System.Math.Min(result, ZTB.SegmentPointDistance(e1, p));
            UQ e2 = new UQ(corner1, corner4);
            result = System.Math.Min(result, ZTB.SegmentPointDistance(e2, p));
            UQ e3 = new UQ(corner2, corner3);
            result = System.Math.Min(result, ZTB.SegmentPointDistance(e3, p));

            return result;
        }

        internal bool NodesOverlap(ZTB.Element first, ZTB.Element second)
        {
            // For moved nodes, V is the box already enlarged by minNodeDistance, so both the
            // bounds test and the radii include that margin. Example: two circles whose V is 30
            // across have radius 15, and centers 25 apart give 25 - 30 = -5, which is an overlap.
            LD firstNode = (LD) first.P();
            LD secondNode = (LD) second.P();
            if (!XQ.PB(first.V, second.V))
                return false;

            if (IsRectangle(firstNode) && IsRectangle(secondNode))
                return true;

            if (IsCircle(firstNode) && IsCircle(secondNode))
            {
                double ar = System.Math.Max(first.V.HB, first.V.GB) * 0.5;
                double br = System.Math.Max(second.V.HB, second.V.GB) * 0.5;
                return (QQ.S(graph.OF(firstNode), graph.OF(secondNode)) - ar - br) < 0.0;
            }

            // In the mixed case, the rectangle is treated as a circle of half its diagonal. A 30
            // by 40 box gives radius 25.
            ZTB.Element rectangle = IsRectangle(firstNode) ? first : second;
            ZTB.Element circle = IsCircle(firstNode) ? first : second;
            double width = rectangle.V.HB;
            double height = rectangle.V.GB;
            double rectangleRadius = System.Math.Sqrt(height * height + width * width) * 0.5;
            double circleRadius = System.Math.Max(circle.V.HB, circle.V.GB) * 0.5;
            return (QQ.S(graph.OF(firstNode), graph.OF(secondNode)) - circleRadius - rectangleRadius) < 0.0;
        }

        internal bool NodeTouchesSegment(LD node, UQ segment)
        {
            // Checks whether the segment comes closer to the node than minEdgeNodeDistance.
            // Circles use Radius; other shapes use the QQ.S distance from OF to RJ, with the same
            // margin subtracted.
            if (!XQ.PB(graph.JJ(node), segment.V))
                return false;

            double gap;
            if (IsCircle(node))
            {
                gap = ZTB.SegmentPointDistance(segment, graph.OF(node)) - Radius(node) - minEdgeNodeDistance;
            }
            else
            {
                double halfDiagonal = QQ.S(graph.OF(node), graph.RJ(node));
                gap = ZTB.SegmentPointDistance(segment, graph.OF(node)) - halfDiagonal - minEdgeNodeDistance;
            }
            return gap < 0.0;
        }

        private static XQ Enlarge(XQ box, double margin)
        {
            // Moves the NZ corner back by margin on both axes and adds twice the margin to HB and
            // GB. A box at 0,0 with HB 20 and margin 10 becomes -10 to 30.
            QQ corner = box.NZ;
            return new XQ(corner.J - margin, corner.W - margin, box.HB + 2 * margin, box.GB + 2 * margin);
        }

        private bool NodesApart(LD first, LD second)
        {
            // Returns true only when the shapes are more than minNodeDistance apart. Circles
            // compare the distance between centers minus both radii; rectangles compare an
            // enlarged box; mixed pairs use the rectangle's half diagonal.
            if (IsCircle(first) && IsCircle(second))
            {
                double gap = QQ.S(graph.OF(first), graph.OF(second)) - Radius(first) - Radius(second);
                return gap > minNodeDistance;
            }

            if (IsRectangle(first) && IsRectangle(second))
            {
                XQ enlarged = ZTB.Enlarge(graph.JJ(first), (double) minNodeDistance);
                return !XQ.PB(enlarged, graph.JJ(second));
            }

            LD rectangle = IsRectangle(first) ? first : second;
            LD circle = IsCircle(first) ? first : second;
            double halfDiagonal = QQ.S(graph.OF(rectangle), graph.RJ(rectangle));
            double distance = QQ.S(graph.OF(first), graph.OF(second)) - halfDiagonal - Radius(circle);
            return distance > minNodeDistance;
        }

        private double NodeDistance(LD first, LD second)
        {
            // Measures the gap per shape pair and clamps it to at least 0: circle radii,
            // BoxDistance for two rectangles, or PointDistance minus the circle radius.
            double distance = 0.0;
            if (IsCircle(first) && IsCircle(second))
            {
                distance = QQ.S(graph.OF(first), graph.OF(second)) - Radius(first) - Radius(second);
            }
            else if (IsRectangle(first) && IsRectangle(second))
            {
                distance = ZTB.BoxDistance(graph.JJ(first), graph.JJ(second));
            }
            else
            {
                LD rectangle = IsRectangle(first) ? first : second;
                LD circle = IsCircle(first) ? first : second;
                distance = ZTB.PointDistance(graph.JJ(rectangle), graph.OF(circle)) - Radius(circle);
            }
            return System.Math.Max(0.0, distance);
        }

        private static double SegmentDistance(UQ first, UQ second)
        {
            // Returns 0 when the segments cross. Otherwise it returns the least distance from any
            // endpoint to the other segment, which is the exact gap between two non-crossing
            // segments in the plane.
            if (UQ.RF(first, second) != null)
                return 0;

            double result = ZTB.SegmentPointDistance(first, second.T);
            result = System.Math.Min(result, ZTB.SegmentPointDistance(first, second.RB));
            result = System.Math.Min(result, ZTB.SegmentPointDistance(second, first.T));
            result = System.Math.Min(result, ZTB.SegmentPointDistance(second, first.RB));
            return result;
        }

        private static double BoxSegmentDistance(XQ box, UQ segment)
        {
            // Returns 0 when PB holds for the box. Otherwise it returns the least SegmentDistance
            // from the segment to the four sides.
            if (segment.PB(box))
                return 0;

            QQ corner1 = box.NZ;
            QQ corner2 = new QQ(corner1.R, corner1.Z + box.GB);
            QQ corner3 = new QQ(corner2.R + box.HB, corner2.Z);
            QQ corner4 = new QQ(corner3.R, corner1.Z);

            UQ e0 = new UQ(corner1, corner2);
            UQ e1 = new UQ(corner4, corner3);
            UQ e2 = new UQ(corner1, corner4);
            UQ e3 = new UQ(corner2, corner3);

            double result = ZTB.SegmentDistance(segment, e0);
            result = System.Math.Min(result, ZTB.SegmentDistance(segment, e1));
            result = System.Math.Min(result, ZTB.SegmentDistance(segment, e2));
            result = System.Math.Min(result, ZTB.SegmentDistance(segment, e3));
            return result;
        }

        private double NodeEdgeDistance(LD node, XH edge)
        {
            // Measures the distance from the node's shape to the edge's straight segment, clamped
            // to at least 0. Circles subtract Radius from the point distance; other shapes use
            // BoxSegmentDistance.
            double distance = 0.0;
            UQ segment = EdgeSegment(edge);
            if (IsCircle(node))
            {
                distance = ZTB.SegmentPointDistance(segment, graph.OF(node)) - Radius(node);
            }
            else
            {
                distance = ZTB.BoxSegmentDistance(graph.JJ(node), segment);
            }
            return System.Math.Max(0.0, distance);
        }

        internal bool NodeOverlapsBox(ZTB.Element nodeElement, ZTB.Element other)
        {
            // The node is compared through its stored box, Z(), against the other element's
            // current bounds. A rectangle node overlaps whenever the bounds meet; a circle must
            // come within its half extent plus the other box's half diagonal.
            LD node = (LD) nodeElement.P();
            XQ otherBox = other.V;

            if (!XQ.PB(nodeElement.Z(), otherBox))
                return false;

            if (IsRectangle(node))
                return true;

            double br = System.Math.Sqrt(otherBox.GB * otherBox.GB + otherBox.HB * otherBox.HB) * 0.5;
            double ar = System.Math.Max(nodeElement.Z().HB, nodeElement.Z().GB) * 0.5;
            QQ p = new QQ(otherBox.UZ + otherBox.HB * 0.5, otherBox.IZ + otherBox.GB * 0.5);

            return (QQ.S(graph.OF(node), p) - ar - br) < 0.0;
        }

        internal bool ExactlyOneMoved(ZTB.Element first, ZTB.Element second)
        {
            // Outside recording, the collector ignores pairs in which both elements or neither
            // element carries the moved flag.
            int i = first.Q() ? 1 : 0;
            i += second.Q() ? 1 : 0;
            return i == 1;
        }

        private static double SegmentPointDistance(UQ segment, QQ p)
        {
            // Shifts the segment start to the origin. A nonpositive dot product means the start is
            // nearest. Otherwise the point is mirrored to the end, and a nonpositive second dot
            // means the end is nearest. Else the squared projection is subtracted to leave the
            // perpendicular distance.
            double x1 = segment.T.R;
            double x2 = segment.RB.R;
            double y1 = segment.T.Z;
            double y2 = segment.RB.Z;
            double px = p.J;
            double py = p.W;

            x2 -= x1;
            y2 -= y1;
            px -= x1;
            py -= y1;

            double projection = 0;
            double dot = px * x2 + py * y2;
            if (dot > 0)
            {
                px = x2 - px;
                py = y2 - py;
                dot = px * x2 + py * y2;
                if (dot <= 0)
                {
                    projection = 0;
                }
                else
                {
                    projection = dot * dot / (x2 * x2 + y2 * y2);
                }
            }
            // Example: segment 0,0 to 10,0 and point 5,3. The first dot is 50, the second dot is
            // 50, the projection is 2500/100 = 25, and tmp is 25 + 9 - 25 = 9, giving 3. A
            // negative tmp from rounding yields 0.
            double tmp = px * px + py * py - projection;
            if (tmp < 0)
            {
                return 0;
            }

            return System.Math.Sqrt(tmp);
        }

        private bool HasOverlap(VH[] groups, XH edge)
        {
            // Re-measures every moved element at its trial position and spans an area over them.
            // Affected elements that moved or meet that area are then scanned, and the result is
            // true only for a pair not already in reportedPairs.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            for (KY it = groups[(int) movedSlot].XB(); it.O; it.K())
            {
                ZTB.Element element = (ZTB.Element) it.ZB;

                if (element.M())
                {
                    LD node = (LD) element.P();
                    XQ box = graph.JJ(node);
                    XQ enlarged = ZTB.Enlarge(box, (double) minNodeDistance);
                    element.R(box);
                    element.R((SQ) enlarged);
                    minX = System.Math.Min(minX, enlarged.UZ);
                    minY = System.Math.Min(minY, enlarged.IZ);
                    maxX = System.Math.Max(maxX, enlarged.UZ + enlarged.HB);
                    maxY = System.Math.Max(maxY, enlarged.IZ + enlarged.GB);
                }
                else if (!element.J())
                {
                    LD node = (LD) element.P();
                    QQ center = graph.OF(node);
                    XQ relative = element.Z();
                    XQ box = new XQ(center.J + relative.UZ, center.W + relative.IZ, relative.HB, relative.GB);
                    element.R((SQ) box);
                    minX = System.Math.Min(minX, box.UZ);
                    minY = System.Math.Min(minY, box.IZ);
                    maxX = System.Math.Max(maxX, box.UZ + box.HB);
                    maxY = System.Math.Max(maxY, box.IZ + box.GB);
                }
                else
                {
                    XH elementEdge = (XH) element.P();
                    UQ segment = element.W() ? element.F().R(graph) : EdgeSegment(elementEdge);
                    element.R((SQ) segment);
                    // The moved edge's own straight segment stays out of the area, because it ends
                    // at both the parent and the child. Its RTB segments are included.
                    if (elementEdge != edge || element.W())
                    {
                        XQ bounds = segment.V;
                        minX = System.Math.Min(minX, bounds.UZ);
                        minY = System.Math.Min(minY, bounds.IZ);
                        maxX = System.Math.Max(maxX, bounds.UZ + bounds.HB);
                        maxY = System.Math.Max(maxY, bounds.IZ + bounds.GB);
                    }
                }
            }

            // Non-moved elements outside the span of the moved ones cannot meet them, so only
            // moved elements and those meeting the span are scanned.
            XQ area = new XQ(minX, minY, maxX - minX, maxY - minY);
            VH candidates = new VH();
            for (KY it = groups[(int) affectedSlot].XB(); it.O; it.K())
            {
                ZTB.Element element = (ZTB.Element) it.ZB;
                if (element.Q() || XQ.PB(element.V, area))
                {
                    candidates.L(element);
                }
            }

            // Non-recording mode: the pair map is left as it is and only found is set.
            ZTB.OverlapCollector collector = new ZTB.OverlapCollector(this, false);

            PQ.Z(candidates, collector);

            return collector.R();
        }

        private VH CreateElements()
        {
            // Ids count up from 1 in creation order and are never shared, which Element.Equals and
            // ElementPair depend on. A node with two label boxes followed by an edge gets ids 1,
            // 2, 3 and 4.
            VH elements = new VH();

            int count = 1;

            for (QG nc = graph.YZ(); nc.O; nc.K())
            {
                LD node = nc.NB;

                elements.L(new ZTB.Element(this, node, count++, graph.JJ(node), graph.JJ(node), ZTB.Element.NodeKind));

                VH labels = GetLabelBoxes(node);
                if (labels == null || labels.K)
                    continue;

                QQ center = graph.OF(node);
                for (KY it = labels.XB(); it.O; it.K())
                {
                    XQ relative = (XQ) it.ZB;
                    XQ box = new XQ(center.J + relative.UZ, center.W + relative.IZ, relative.HB, relative.GB);
                    // A label element's shape is the box placed at the node, while its box slot
                    // keeps the relative box that later rebuilds start from.
                    elements.L(new ZTB.Element(this, node, count++, box, relative, ZTB.Element.LabelKind));
                }
            }

            for (BG ec = graph.QZ(); ec.O; ec.K())
            {
                XH edge = ec.WB;
                elements.L(new ZTB.Element(this, edge, count++, EdgeSegment(edge), ZTB.Element.EdgeKind));

                VH curves = GetEdgeCurves(edge);
                if (curves == null || curves.K)
                    continue;

                for (KY it = curves.XB(); it.O; it.K())
                {
                    ZTB.RTB curve = (ZTB.RTB) it.ZB;
                    UQ segment = curve.R(graph);
                    elements.L(new ZTB.Element(this, edge, count++, segment, ZTB.Element.EdgeKind, curve));
                }
            }

            // Recording mode clears reportedPairs and stores every overlapping pair found in the
            // starting layout, so these pairs are never counted against a move.
            ZTB.OverlapCollector collector = new ZTB.OverlapCollector(this, true);

            PQ.Z(elements, collector);

            return elements;
        }

        private UQ EdgeSegment(XH edge)
        {
            return new UQ(graph.GJ(edge), graph.DJ(edge));
        }

        private XD CollectSubtree(LD node)
        {
            // The list starts with the node itself, and MV.D adds the rest below it.
            XD subtree = new XD(node);

            MV.D(node, subtree);

            return subtree;
        }

        // only accepts trees

        private XH GetParentEdge(LD node)
        {
            // Returns the first edge EB yields, or null when there is none. More than one incoming
            // edge only prints a warning, and the first one is still used.
            BG inEdges = node.EB();

            if (inEdges.FB > 1)
            {
                System.Console.Out.WriteLine("wrong tree structure: node " + node + " has multiple parents");
            }

            if (inEdges.O)
            {
                return inEdges.WB;
            }
            else
            {
                return null;
            }
        }

        public virtual void Z(LD root, HG areas)
        {
            // Fills areas with the subtree totals computed by ComputeAreas, starting at root.
            ComputeAreas(root, areas);
        }

        private double ComputeAreas(LD node, HG areas)
        {
            // Adds BJ times ZJ for the node to the totals of all children reached through the MB
            // and ZB chain, stores the sum and returns it. Example: two leaves with BJ 10 and ZJ
            // 10 under a parent with BJ 20 and ZJ 5 give 100, 100 and 300.
            double tmp = graph.BJ(node) * graph.ZJ(node);
            for (XH e = node.MB; e != null; e = e.ZB)
            {
                LD child = e.K;

                tmp += ComputeAreas(child, areas);
            }
            areas.O(node, tmp);
            return tmp;
        }

        public virtual void F(LD root, HG layers)
        {
            // VX.R fills layers starting from root, and NodeOrderComparer compares these values
            // first.
            VX.R(graph, new XD(root), layers);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual LD F()
        {
            // Returns the node MV.Q picks from the graph, which WU uses as the root and never
            // moves.
            return MV.Q(graph);
        }

        public override bool JU(XSB taskGraph)
        {
            // Returns true only when both MV.S and CG.J accept the graph.
            return MV.S(taskGraph) && CG.J(taskGraph);
        }

        /// <summary>
        /// Orders a node's outgoing edges by the angle of their targets around the center. Angles
        /// below startAngle get a full turn added, so counting starts at the parent direction.
        /// </summary>
        private sealed class ChildAngleComparer : System.Collections.IComparer
        {
            private readonly QQ center;
            private readonly double startAngle;
            private readonly ZTB owner;

            public ChildAngleComparer(ZTB owner, QQ center, double startAngle)
            {
                this.owner = owner;
                this.center = center;
                this.startAngle = startAngle;
            }

            public int Compare(object o1, object o2)
            {
                QQ p1 = owner.graph.OF(((XH) o1).K);
                QQ p2 = owner.graph.OF(((XH) o2).K);
                double angle1 = ZTB.Angle(center, p1);
                if (angle1 < startAngle)
                    angle1 += 6.283185307179586;
                double angle2 = ZTB.Angle(center, p2);
                if (angle2 < startAngle)
                    angle2 += 6.283185307179586;
                // Larger angles come first. Example: with startAngle pi/2, a target at angle 0
                // becomes 2 pi and sorts ahead of a target at pi.
                if (angle1 < angle2)
                    return 1;
                if (angle1 > angle2)
                    return -1;
                return 0;
            }
        }

        /// <summary>
        /// Wraps one node, label box or edge segment for the overlap scans. item is the owning LD
        /// or XH, shape is the current geometry, box is the plain or relative box, and moved marks
        /// membership in the last moved subtree.
        /// </summary>
        internal class Element : SQ
        {
            internal const sbyte NodeKind = 0;
            internal const sbyte EdgeKind = 1;
            internal const sbyte LabelKind = 2;
            private object item;
            private SQ shape;
            private sbyte kind;
            internal int id;
            private XQ box;
            private bool moved;
            private ZTB.RTB curve;
            private readonly ZTB stage;

            public Element(ZTB stage, object item, int id, SQ shape, XQ box, sbyte kind)
            {
                this.stage = stage;
                this.box = null;
                curve = null;
                this.id = id;
                this.item = item;
                this.shape = shape;
                this.kind = kind;
                // Kind 1 is EdgeKind, so edge elements never keep a box.
                if (kind != 1)
                {
                    this.box = box;
                }
            }

            public Element(ZTB stage, object item, int id, SQ shape, sbyte kind)
            {
                this.stage = stage;
                box = null;
                curve = null;
                this.id = id;
                this.item = item;
                this.shape = shape;
                this.kind = kind;
            }

            public Element(ZTB stage, object item, int id, SQ shape, sbyte kind, ZTB.RTB curve)
            {
                this.stage = stage;
                box = null;
                this.curve = null;
                this.id = id;
                this.item = item;
                this.shape = shape;
                this.kind = kind;
                // The curve is kept only for edge elements, and W() relies on it to tell RTB
                // segments from the straight edge.
                if (kind == 1)
                {
                    this.curve = curve;
                }
            }

            public virtual bool W()
            {
                return !(curve == null);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual ZTB.RTB F()
            {
                return curve;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool Q()
            {
                return moved;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void R(bool value)
            {
                moved = value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool U()
            {
                // True only for a node element that carries the moved flag.
                return moved && (kind == NodeKind);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual XQ Z()
            {
                return box;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void R(XQ value)
            {
                box = value;
            }

            /// <summary>
            /// R is overloaded by argument type: SQ sets the shape, XQ sets the box, and bool sets
            /// the flag. Callers cast a box to SQ when they mean the shape.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void R(SQ value)
            {
                shape = value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool M()
            {
                return kind == NodeKind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool J()
            {
                return kind == EdgeKind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool S()
            {
                return kind == LabelKind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual object P()
            {
                return item;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual SQ R()
            {
                return shape;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual sbyte I()
            {
                return kind;
            }

            public virtual XQ V
            {
                get
                {
                    // Bounds of the current shape. These are what the intersection tests and area
                    // checks use.
                    return shape.V;
                }
            }

            public override bool Equals(object o)
            {
                if (o is ZTB.Element)
                {
                    ZTB.Element other = (ZTB.Element) o;

                    // Equality rests only on id, which CreateElements assigns uniquely.
                    return other.id == id;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return id;
            }
        }

        /// <summary>
        /// An unordered pair of elements, used as the key in reportedPairs.
        /// </summary>
        internal class ElementPair
        {
            internal ZTB.Element First;
            internal ZTB.Element Second;
            private readonly ZTB stage;

            public ElementPair(ZTB stage, ZTB.Element first, ZTB.Element second)
            {
                this.stage = stage;
                First = first;
                Second = second;
            }

            public override bool Equals(object o)
            {
                if (o is ZTB.ElementPair)
                {
                    ZTB.ElementPair other = (ZTB.ElementPair) o;

                    // The pair matches in either order, so an overlap recorded as (a, b) also
                    // matches (b, a).
                    return (First.id == other.First.id && Second.id == other.Second.id) || (First.id == other.Second.id && Second.id == other.First.id);
                }
                return false;
            }

            public override int GetHashCode()
            {
                int h1 = First.GetHashCode();
                int h2 = Second.GetHashCode();
                // XOR of the ids is symmetric as Equals requires. Ids 3 and 5 give 6 in either
                // order.
                return h1 ^ h2;
            }
        }

        /// <summary>
        /// Decides whether two elements really overlap. In recording mode it stores each such pair;
        /// otherwise it sets found for the first such pair not already recorded.
        /// </summary>
        internal class OverlapCollector : PQ.TY
        {
            private bool found;
            private bool recording;
            private readonly ZTB stage;

            public OverlapCollector(ZTB stage, bool recording)
            {
                this.stage = stage;
                this.recording = recording;
                found = false;
                if (recording)
                {
                    // Recording starts from an empty map, so only pairs present in the current
                    // scan are stored.
                    stage.reportedPairs.V();
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool R()
            {
                return found;
            }

            private bool IsNew(ZTB.ElementPair pair)
            {
                return !stage.reportedPairs.Q(pair);
            }

            public virtual void U(object o1, object o2)
            {
                ZTB.Element a = (ZTB.Element) o1;
                ZTB.Element b = (ZTB.Element) o2;

                // Pairs whose bounds do not meet are ignored before any shape-specific test.
                if (!XQ.PB(a.V, b.V))
                {
                    return;
                }

                ZTB.ElementPair pair = new ZTB.ElementPair(stage, a, b);

                if (a.S() || b.S())
                {
                    // Two labels whose bounds meet always count, with no moved-flag filter.
                    if (a.S() && b.S())
                    {
                    }
                    else if (a.M() || b.M())
                    {
                        // A node with a label also skips the moved-flag filter and uses
                        // NodeOverlapsBox.
                        ZTB.Element node = a.M() ? a : b;
                        ZTB.Element label = a.S() ? a : b;
                        if (!stage.NodeOverlapsBox(node, label))
                            return;
                    }
                    else
                    {
                        ZTB.Element label = a.S() ? a : b;
                        ZTB.Element edge = a.S() ? b : a;
                        // For a label with an edge outside recording, exactly one side must have
                        // moved, and the segment must meet the label's bounds.
                        if (!stage.ExactlyOneMoved(a, b) && !recording)
                            return;
                        UQ segment = (UQ) edge.R();
                        if (!segment.PB(label.R().V))
                            return;
                    }
                }
                else if (a.M() && b.M())
                {
                    if (!stage.ExactlyOneMoved(a, b) && !recording)
                        return;
                    if (!stage.NodesOverlap(a, b))
                        return;
                }
                else if (a.J() && b.J())
                {
                    XH firstEdge = (XH) a.P();
                    XH secondEdge = (XH) b.P();
                    // Segments of the same edge are never compared with each other.
                    if (firstEdge == secondEdge)
                        return;
                    if (!stage.ExactlyOneMoved(a, b) && !recording)
                        return;
                    UQ firstSegment = (UQ) a.R();
                    UQ secondSegment = (UQ) b.R();
                    if (UQ.RF(firstSegment, secondSegment) == null)
                        return;
                }
                else if ((a.M() && b.J()) || (a.J() && b.M()))
                {
                    LD node = (LD) (a.M() ? a.P() : b.P());
                    XH edge = (XH) (a.J() ? a.P() : b.P());
                    // An edge is never tested against its own endpoints, since it always touches
                    // them.
                    if (edge.O == node || edge.K == node)
                        return;
                    if (!stage.ExactlyOneMoved(a, b) && !recording)
                        return;
                    UQ segment = (UQ) (a.J() ? a.R() : b.R());
                    if (!stage.NodeTouchesSegment(node, segment))
                        return;
                }
                else
                {
                    // Any other pairing only prints a message and is not counted.
                    System.Console.Out.WriteLine("unhandled case detected");
                    return;
                }

                // In recording mode the pair is stored and found stays false.
                if (recording)
                {
                    stage.reportedPairs.H(pair, pair);
                    return;
                }
                // Only pairs not recorded before any move make the trial fail.
                if (IsNew(pair))
                {
                    found = true;
                }
            }
        }

        /// <summary>
        /// An extra segment for an edge. Its ends are the source and target OF points, each
        /// combined with its own offset through QQ.U.
        /// </summary>
        internal class RTB
        {
            private XH edge;
            private QQ sourceOffset;
            private QQ targetOffset;

            internal RTB(XH edge, QQ sourceOffset, QQ targetOffset)
            {
                this.edge = edge;
                this.sourceOffset = sourceOffset;
                this.targetOffset = targetOffset;
            }

            internal virtual UQ R(XSB layout)
            {
                // Recomputed from the current layout on every call, so it follows node moves.
                QQ start = layout.OF(edge.O);
                QQ end = layout.OF(edge.K);
                UQ segment = new UQ(QQ.U(start, sourceOffset), QQ.U(end, targetOffset));
                return segment;
            }
        }

        /// <summary>
        /// Sorts nodes by descending layer, then ascending subtree area when the gap exceeds
        /// SizeTolerance, then ascending ring rank.
        /// </summary>
        internal class NodeOrderComparer : System.Collections.IComparer, AT.WT
        {
            internal HG layers;
            internal HG areas;
            internal HG ranks;

            public NodeOrderComparer(HG layers, HG areas, HG ranks)
            {
                this.layers = layers;
                this.areas = areas;
                this.ranks = ranks;
            }

            public virtual int Compare(object o1, object o2)
            {
                LD n1 = (LD) o1;
                LD n2 = (LD) o2;
                // A lower layer value returns 1, so nodes with higher layer values come first.
                if (layers.G(n1) < layers.G(n2))
                    return 1;
                if (layers.G(n1) > layers.G(n2))
                    return -1;
                if (IsClearlySmaller(areas.G(n1), areas.G(n2)))
                    return -1;
                if (IsClearlySmaller(areas.G(n2), areas.G(n1)))
                    return 1;
                if (ranks.G(n1) < ranks.G(n2))
                    return -1;
                if (ranks.G(n1) > ranks.G(n2))
                    return 1;
                return 0;
            }

            private bool IsClearlySmaller(int value, int other)
            {
                // value is clearly smaller only when other exceeds it by more than SizeTolerance.
                // Example: 150 against 300 gives 150 > 100, so it is smaller; 250 against 300
                // gives a tie, and ranks decide.
                if (value < other)
                {
                    if (value <= -1)
                        return value + SizeTolerance < other;
                    return SizeTolerance < other - value;
                }
                return false;
            }
        }
    }
}
