using System;
using System.Collections;

namespace A
{
    /// <summary>
    /// Routes the edges of a laid out graph as smooth paths that keep a minimum distance to the nodes.
    /// Each edge path is treated as a chain of points that are pulled together like springs and pushed
    /// away from the nodes, which act as charged obstacles stored in a grid.
    /// </summary>
    public class TAB : USB
    {
        /** Factor for the energy that must be reached before the iterations of one level stop early. */
        private const double EnergyThresholdFactor = 1.2;

        /** Extra gap between two obstacles before they are considered overlapping. */
        private const double ObstacleGap = 3d;

        /** The layout algorithm that runs before the edges are routed. */
        private ZO coreLayouter;

        /** The graph this algorithm works on. */
        private XSB currentGraph;

        /** The area covered by the grid. */
        private KQ.OQ gridBounds;

        /** The sum of the squared step lengths of the path points. */
        private double energySum;

        /** The grid that holds the obstacles. */
        private VGB[][] grid;

        /** The points of the currently routed edge. */
        private VH path;

        /** Path points that can be reused. */
        private VH pointPool;

        private double halfDistanceSquared;

        private double doubleDistanceSquared;

        /** The width of a grid cell. */
        private double cellWidth;

        /** The height of a grid cell. */
        private double cellHeight;

        /** The number of columns of the grid. */
        private int columnCount;

        /** The number of rows of the grid. */
        private int rowCount;

        /** Marks obstacles that were already visited in one pass over the grid. */
        private int visitStamp;

        /** The random number generator that adds a small jitter to the forces. */
        private KCF random;

        /** The step length the path points start with. */
        private double initialStep;

        /** The maximum step length. */
        private double maxStep;

        /** The minimum step length. */
        private double minStep;

        /** Obstacles farther away than this from a segment are ignored. */
        private double influenceRange;

        /** The index of the source node of the routed edge. */
        private int sourceIndex;

        /** The index of the target node of the routed edge. */
        private int targetIndex;

        private DX abortHandler;

        /** The minimal distance between edges and nodes. */
        private double distance;

        /** Whether the existing bends are used as start of the routing. */
        private bool useExistingBends;

        /** Whether all edges are routed, also those that do not cross a node. */
        private bool routeAllEdges;

        /** The obstacles that represent the nodes. */
        private VGB obstacles;


        /**
         * Creates an instance with a minimal distance of 10.
         */
        public TAB() : this(10d)
        {
        }

        /** Whether overlapping nodes and bends close to each other are taken care of. The default value is <tt>true</tt>. */
        private bool handleOverlaps = true;

        /**
         * Creates an instance with the given minimal distance between edges and nodes.
         */
        public TAB(double distance)
        {
            this.distance = distance;
        }

        private static readonly string NodeSizeCheckedKey = "y.layout.router.ORGANIC_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";

        /** Data provider key that selects the edges to be routed. If none is registered, all edges are routed. */
        public static readonly object IS = "y.layout.router.OrganicEdgeRouter.ROUTE_EDGE_DPKEY";

        /// <summary>
        /// Determines whether the given graph can be handled.
        /// </summary>
        public virtual bool JI(XSB graph)
        {
            // Node sizes are checked only if no caller has marked the graph as checked. A
            // zero-size node makes this return false instead of throwing.
            if (graph.NB(NodeSizeCheckedKey) == null)
            {
                try
                {
                    CheckNodeSizes(graph);
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
            // The graph is accepted only if the core layouter, when present, also accepts it.
            return coreLayouter == null || coreLayouter.JI(graph);
        }


        /**
         * Whether nodes at the same position are merged, overlapping nodes get smaller obstacles
         * and bends that lie close to each other are dropped.
         */
        public virtual bool SFB
        {
            get { return handleOverlaps; }
            set { handleOverlaps = value; }
        }

        /**
         * Runs the core layouter, if any, and then routes the selected edges around the nodes.
         */
        public virtual void ZI(XSB graph)
        {
            bool markedChecked = false;
            // The mark keeps nested calls from checking again. It is removed at the end only if it
            // was set here, so a caller's own mark stays in place.
            if (graph.NB(NodeSizeCheckedKey) == null)
            {
                // This throws ArgumentException for a node with zero width or height. The check
                // happens before the core layouter runs.
                CheckNodeSizes(graph);
                graph.WF(NodeSizeCheckedKey, AIF.F((object)true));
                markedChecked = true;
            }

            if (coreLayouter != null)
            {
                coreLayouter.ZI(graph);
            }

            // The abort handler is fetched after the core layout and is checked during the overlap
            // and routing loops.
            abortHandler = DX.BB(graph);
            EIF hider = new EIF(graph);
            WG edgeMap = graph.RF();
            XD mergedNodes = null;
            if (handleOverlaps)
            {
                // Nodes that share a center are replaced by one node before routing, so they form
                // one obstacle instead of stacked ones.
                mergedNodes = MergeNodesAtSamePosition(graph, edgeMap, hider);
            }

            // The capacity is the node count after merging, which includes the merged nodes.
            obstacles = new VGB(graph.RZ);
            ZG selection = null;
            if (Initialize(graph))
            {
                selection = graph.NB(IS);
                for (BG cursor = graph.QZ(); cursor.O; cursor.K())
                {
                    XH edge = cursor.WB;
                    if (selection != null && !selection.L(edge))
                    {
                        continue;
                    }

                    if (!useExistingBends)
                    {
                        UCB.K(graph, edge);
                    }

                    RouteEdge(edge);
                    // If the routed path turns back by more than 90 degrees anywhere, the edge is
                    // made straight again instead of keeping that path.
                    if (HasReversingTurn(graph.CJ(edge)))
                    {
                        UCB.K(graph, edge);
                    }
                }
                ReleaseState();
            }

            if (handleOverlaps)
            {
                RestoreMergedNodes(mergedNodes, graph, edgeMap, hider);
            }

            // The edge map is disposed only after RestoreMergedNodes has read it.
            graph.ZF(edgeMap);
            RYB postProcessor = new RYB();
            // The post processor is limited to the routed edges by registering the selection under
            // its key only for this call. The key is removed again afterwards.
            postProcessor.IA = PIB.Z;
            if (selection != null)
            {
                graph.WF(RYB.JJ, AIF.P(selection));
            }
            postProcessor.ZI(graph);
            if (selection != null)
            {
                graph.PF(RYB.JJ);
            }
            if (markedChecked)
            {
                graph.PF(NodeSizeCheckedKey);
            }
        }

        /**
         * Returns whether the path turns back by more than 90 degrees anywhere.
         */
        private bool HasReversingTurn(EQ edgePath)
        {
            bool result = false;
            QQ[] points = edgePath.I();
            if (points.Length > 2)
            {
                for (int i = 0; i < points.Length - 2; i++)
                {
                    QQ first = points[i], second = points[i + 1], third = points[i + 2];
                    HQ firstSegment = new HQ(first, second);
                    HQ secondSegment = new HQ(second, third);
                    double angle = HQ.G(firstSegment, secondSegment);
                    double degrees = angle * 180.0 / System.Math.PI;
                    // The angle between consecutive segments is converted to degrees. Values
                    // strictly between 90 and 270 count as turning back.
                    if (degrees > 90.0 && degrees < 270.0)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /**
         * Checks that no node has a zero width or height.
         */
        private void CheckNodeSizes(XSB graph)
        {
            CheckNodeSizes((ZH)graph, (ESB)graph);
        }

        /**
         * Checks the sizes of the normal nodes and of the group nodes.
         */
        private void CheckNodeSizes(ZH graph, ESB layout)
        {
            ZG groupNodes = graph.NB(PSF.F);
            if (groupNodes == null)
            {
                groupNodes = AIF.F((object)false);
            }

            TL nodes = graph.JB();
            while (nodes.I)
            {
                object node = nodes.M();
                if (groupNodes.L(node))
                {
                    UU(layout, node);
                }
                else
                {
                    NU(layout, node);
                }
            }
        }

        /**
         * Checks a normal node.
         */
        protected virtual void NU(ESB layout, object node)
        {
            XNB nodeLayout = layout.MF(node);
            if ((nodeLayout.S == 0.0) || (nodeLayout.U == 0.0))
            {
                throw new System.ArgumentException("Graph contains nodes with zero width/height. " +
                    "Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
            }
        }

        /**
         * Checks a group node.
         */
        protected virtual void UU(ESB layout, object node)
        {
            XNB nodeLayout = layout.MF(node);
            if ((nodeLayout.S == 0.0) || (nodeLayout.U == 0.0))
            {
                throw new System.ArgumentException("Graph contains group nodes with zero width/height. " +
                    "Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
            }
        }

        /**
         * Copies the paths of the edges at the merged nodes back to the original edges
         * and removes the merged nodes.
         */
        private void RestoreMergedNodes(XD mergedNodes, XSB graph, WG edgeMap, EIF hider)
        {
            if (mergedNodes == null)
            {
                return;
            }

            // The hidden nodes and edges are restored first so that the original edges exist
            // before their paths are copied back.
            hider.Q();

            for (QG nodeCursor = mergedNodes.VZ(); nodeCursor.O; nodeCursor.K())
            {
                LD mergedNode = nodeCursor.NB;
                for (BG edgeCursor = mergedNode.LB(); edgeCursor.O; edgeCursor.K())
                {
                    XH edge = edgeCursor.WB;
                    EQ edgePath = graph.CJ(edge);
                    // The edge map links each edge of a merged node to the original edge it
                    // replaced.
                    XH original = (XH)edgeMap.Q(edge);
                    graph.YJ(original, edgePath);
                }
                // Removing the merged node also removes its temporary edges.
                graph.AB(mergedNode);
            }
        }

        /**
         * Replaces the given nodes by one node that is as large as the largest of them.
         * The edges are moved to the new node and the old nodes and edges are hidden.
         */
        private LD MergeNodes(XD group, XSB graph, WG edgeMap, EIF hider)
        {
            // Groups with fewer than 2 nodes are left alone and give null.
            if (group.Count < 2)
            {
                return null;
            }

            LD mergedNode = graph.YB();
            double width = 0d;
            double height = 0d;

            for (QG cursor = group.VZ(); cursor.O; cursor.K())
            {
                LD node = cursor.NB;

                width = System.Math.Max(width, graph.BJ(node));
                height = System.Math.Max(height, graph.ZJ(node));
            }

            // The merged node is as wide as the widest and as high as the highest node, not their
            // union. It is centered on the first node, whose center all group members share.
            graph.PJ(mergedNode, width, height);
            graph.WJ(mergedNode, graph.OF(group.OZ()));

            for (QG nodeCursor = group.VZ(); nodeCursor.O; nodeCursor.K())
            {
                LD node = nodeCursor.NB;
                for (BG edgeCursor = node.LB(); edgeCursor.O; edgeCursor.K())
                {
                    XH edge = edgeCursor.WB;
                    EQ edgePath = graph.CJ(edge);
                    XH newEdge;
                    if (edge.O == node)
                    {
                        newEdge = graph.QB(mergedNode, edge.K);
                    }
                    else
                    {
                        newEdge = graph.QB(edge.O, mergedNode);
                    }
                    graph.YJ(newEdge, edgePath);
                    // The map from each new edge to its original is what RestoreMergedNodes uses
                    // later.
                    edgeMap.D(newEdge, edge);
                    hider.G(edge);
                }
                hider.G(node);
            }

            return mergedNode;
        }

        /**
         * Merges all nodes that share the same center and returns the merged nodes.
         */
        private XD MergeNodesAtSamePosition(XSB graph, WG edgeMap, EIF hider)
        {
            XD mergedNodes = new XD();

            // With fewer than 2 nodes there is nothing to merge, and the empty list means nothing
            // to restore.
            if (graph.RZ < 2)
            {
                return mergedNodes;
            }

            LD[] nodes = graph.CZ();
            // Sorting by center puts nodes with equal centers next to each other, so one linear
            // pass finds every group.
            AT.M((Array)nodes, (IComparer)new NodeCenterComparer(graph));
            QQ groupCenter = graph.OF(nodes[0]);
            XD group = new XD(nodes[0]);

            for (int i = 1; i < nodes.Length; i++)
            {
                LD node = nodes[i];
                QQ center = graph.OF(node);

                // Centers must be exactly equal. Nodes that are merely close are left to
                // ShrinkOverlappingObstacles.
                if (groupCenter.Equals(center))
                {
                    group.L(node);
                    continue;
                }

                if (group.Count > 1)
                {
                    LD mergedNode = MergeNodes(group, graph, edgeMap, hider);
                    mergedNodes.L(mergedNode);
                }
                groupCenter = center;
                group.Clear();
                group.L(node);
            }

            if (group.Count > 1)
            {
                LD mergedNode = MergeNodes(group, graph, edgeMap, hider);
                mergedNodes.L(mergedNode);
            }

            return mergedNodes;
        }

        /** Sets up the grid and the obstacles for the given graph. */
        private bool Initialize(XSB graph)
        {
            currentGraph = graph;

            path = new VH();
            pointPool = new VH();
            gridBounds = new KQ.OQ();

            TQ bounds = graph.EF();
            gridBounds.U(bounds.R, bounds.Z, bounds.J, bounds.F);

            random = new KCF(42L);

            int cellCount = 1 + graph.TB;
            // The grid has about one cell per node plus one. The columns are scaled by the aspect
            // ratio of the bounds. For 15 nodes on square bounds, 16 cells give 4 columns and 4
            // rows. Both counts are at least 1.
            columnCount = System.Math.Max(1, TWF.R(System.Math.Ceiling(System.Math.Sqrt((double)cellCount) * gridBounds.F / gridBounds.J)));
            rowCount = System.Math.Max(1, TWF.R(System.Math.Ceiling((double)cellCount / (double)columnCount)));
            cellWidth = gridBounds.F / columnCount;
            cellHeight = gridBounds.J / rowCount;

            grid = (VGB[][])TWF.R(typeof(VGB), rowCount, columnCount);

            // The initial capacity of each cell is 5 plus a share of the nodes. With 100 nodes on
            // 4×4 cells this is 5 + 100/64 = 6.
            int cellCapacity = 5 + graph.TB / (4 * rowCount * columnCount);
            for (int row = rowCount - 1; row >= 0; row--)
            {
                VGB[] cells = grid[row];
                for (int column = columnCount - 1; column >= 0; column--)
                {
                    cells[column] = new VGB(cellCapacity);
                }
            }

            for (QG cursor = graph.YZ(); cursor.O; cursor.K())
            {
                LD node = cursor.NB;
                XNB nodeLayout = graph.MF(node);
                AddObstacle(node.V, nodeLayout.W, nodeLayout.P, nodeLayout.S, nodeLayout.U, distance);
            }

            if (handleOverlaps)
            {
                ShrinkOverlappingObstacles();
            }

            UpdateParameters(distance);

            visitStamp = 0;
            // graph has already been used above, so this is always true when reached.
            return graph != null;
        }


        /**
         * Reduces the radii of obstacles that overlap each other.
         */
        private void ShrinkOverlappingObstacles()
        {
            for (int i = 0; i < obstacles.Count; i++)
            {
                // This checks for an abort on every outer step because the pair loop is quadratic
                // in the number of nodes.
                abortHandler.O();
                Obstacle first = (Obstacle)obstacles.JZ(i);
                for (int j = i + 1; j < obstacles.Count; j++)
                {
                    Obstacle second = (Obstacle)obstacles.JZ(j);
                    double centerDistance = QQ.S(first.X, first.Y, second.X, second.Y);
                    // Two obstacles count as overlapping when their centers are closer than the
                    // sum of their original radii plus 3. Both radii are scaled by the same ratio.
                    // With radii of 35 and 35 and centers 40 apart, the ratio is 40/73, which
                    // gives radii of about 19.2 each.
                    double maxDistance = first.OriginalRadius + second.OriginalRadius + ObstacleGap;
                    if (centerDistance < maxDistance)
                    {
                        double ratio = centerDistance / maxDistance;
                        double firstRadius = first.OriginalRadius * ratio;
                        double secondRadius = second.OriginalRadius * ratio;
                        // Taking the minimum keeps the smallest radius found over all pairs, so a
                        // later pair cannot enlarge an obstacle again.
                        first.Radius = System.Math.Min(first.Radius, firstRadius);
                        second.Radius = System.Math.Min(second.Radius, secondRadius);
                    }
                }
            }
        }

        /** Adds an obstacle for a node to the obstacle list and the grid. */
        private void AddObstacle(int nodeIndex, double x, double y, double width, double height, double margin)
        {
            // The obstacle is the circle around the node's half diagonal plus the margin. A 30×40
            // node with a margin of 10 gets a radius of 25 + 10 = 35, centered on the node.
            double radius = System.Math.Sqrt(width * width + height * height) * 0.5 + margin;
            Obstacle obstacle = new Obstacle(nodeIndex, x + width / 2.0, y + height / 2.0, radius, 2.0);
            obstacles.L(obstacle);

            InsertIntoGrid(obstacle);
        }

        /**
         * Adds an obstacle to all grid cells that its circle touches.
         */
        private void InsertIntoGrid(Obstacle obstacle)
        {
            // Each obstacle is added to every cell in the bounding square of its circle, clamped
            // to the grid. The queries can then find it from any cell it reaches.
            int minColumn = System.Math.Max(0, TWF.R((obstacle.X - obstacle.Radius - gridBounds.R) / cellWidth));
            int minRow = System.Math.Max(0, TWF.R((obstacle.Y - obstacle.Radius - gridBounds.Z) / cellHeight));
            int maxColumn = System.Math.Min(columnCount - 1, TWF.R((obstacle.X + obstacle.Radius - gridBounds.R) / cellWidth));
            int maxRow = System.Math.Min(rowCount - 1, TWF.R((obstacle.Y + obstacle.Radius - gridBounds.Z) / cellHeight));
            for (int row = minRow; row <= maxRow; row++)
            {
                VGB[] cells = grid[row];
                for (int column = minColumn; column <= maxColumn; column++)
                {
                    cells[column].L(obstacle);
                }
            }
        }

        /** Checks whether a segment crosses an obstacle other than those of the two given nodes. */
        private bool IntersectsObstacle(double x1, double y1, double x2, double y2, int sourceNodeIndex, int targetNodeIndex)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double length = System.Math.Sqrt(dx * dx + dy * dy);
            // The scanned cells cover the segment's bounding box widened by the influence range on
            // every side. The +1 makes the upper bounds exclusive, so the cell that holds the
            // maximum coordinate is included.
            int minColumn = TWF.R(System.Math.Floor(((System.Math.Min(x1, x2) - gridBounds.R) - influenceRange) / cellWidth));
            int minRow = TWF.R(System.Math.Floor(((System.Math.Min(y1, y2) - gridBounds.Z) - influenceRange) / cellHeight));
            int maxColumn = TWF.R(System.Math.Floor(((System.Math.Max(x1, x2) - gridBounds.R) + influenceRange) / cellWidth)) + 1;
            int maxRow = TWF.R(System.Math.Floor(((System.Math.Max(y1, y2) - gridBounds.Z) + influenceRange) / cellHeight)) + 1;

            minColumn = System.Math.Max(0, minColumn);
            minRow = System.Math.Max(0, minRow);
            // The upper bounds are clamped to the grid size because they are exclusive. The lower
            // bounds are clamped to 0, which keeps segments outside the grid from indexing out of
            // range.
            maxColumn = System.Math.Min(maxColumn, grid[0].Length);
            maxRow = System.Math.Min(maxRow, grid.Length);

            // Stamping makes an obstacle that is stored in several cells be tested only once per
            // query. The stamps of all obstacles start at −1, so the first query never matches.
            visitStamp++;
            for (int row = minRow; row < maxRow; row++)
            {
                VGB[] cells = grid[row];

                for (int column = minColumn; column < maxColumn; column++)
                {
                    VGB cell = cells[column];

                    for (int i = cell.Count - 1; i >= 0; i--)
                    {
                        Obstacle obstacle = (Obstacle)cell.JZ(i);

                        if (obstacle.Stamp == visitStamp)
                        {
                            continue;
                        }

                        obstacle.Stamp = visitStamp;

                        // The source and target obstacles are ignored because the edge has to
                        // start and end inside them.
                        if (obstacle.NodeIndex == sourceNodeIndex)
                        {
                            continue;
                        }

                        if (obstacle.NodeIndex == targetNodeIndex)
                        {
                            continue;
                        }

                        double toX = obstacle.X - x1;
                        double toY = obstacle.Y - y1;
                        // projection is the distance along the segment to the foot of the
                        // perpendicular from the obstacle center. perpendicular is the distance
                        // from the obstacle center to that foot.
                        double projection = ((toX * dx) + (toY * dy)) / length;
                        double factor = -projection / length;
                        double perpendicularX = toX + (factor * dx);
                        double perpendicularY = toY + (factor * dy);
                        double perpendicular = System.Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);

                        // An obstacle whose circle does not reach the segment's line cannot be
                        // crossed.
                        if (perpendicular > obstacle.Radius)
                        {
                            continue;
                        }

                        double startDistance = System.Math.Sqrt(toX * toX + toY * toY);
                        if (startDistance < obstacle.Radius)
                        {
                            return true;
                        }

                        double endX = obstacle.X - x2;
                        double endY = obstacle.Y - y2;
                        double endDistance = System.Math.Sqrt(endX * endX + endY * endY);
                        if (endDistance < obstacle.Radius)
                        {
                            return true;
                        }

                        // When neither end lies inside the circle, the segment still crosses it if
                        // the foot of the perpendicular falls between the two ends.
                        if ((projection >= 0.0) && (projection < length) && (perpendicular < obstacle.Radius))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /**
        * Derives the step lengths and the influence range from the given distance.
        */
        private void UpdateParameters(double value)
        {
            // The step limits grow with the current scale. At 640 the initial step is 33.5 and the
            // maximum step is 384, while the minimum step stays at 0.1.
            initialStep = 1.5 + value * 0.05;
            distance = value;

            maxStep = value * 0.6;
            minStep = 0.1;
            // This field holds (2·value)², and the next field holds (0.5·value)². For a value of
            // 10 these are 400 and 25.
            doubleDistanceSquared = 2.0 * value;
            doubleDistanceSquared *= doubleDistanceSquared;
            halfDistanceSquared = 0.5 * value;
            halfDistanceSquared *= halfDistanceSquared;
            // Obstacles within twice the distance plus 100 of a segment are considered. For a
            // distance of 10 this is 120.
            influenceRange = 2.0 * value + 100.0;
        }

        /** Releases the state of a run. */
        private void ReleaseState()
        {
            currentGraph = null;
            path = null;
            grid = null;
            pointPool = null;
        }

        /** Routes one edge around the obstacles.
         * @param edge the edge to route. */
        private void RouteEdge(XH edge)
        {
            LD source = edge.O;
            LD target = edge.K;
            sourceIndex = source.V;
            targetIndex = target.V;

            MNB edgeLayout = currentGraph.YF(edge);
            path.Clear();

            QQ offset = edgeLayout.M;
            XNB nodeLayout = currentGraph.MF(target);
            QQ targetPoint = new QQ(nodeLayout.W + nodeLayout.S * 0.5 + offset.R, nodeLayout.P +
                                                             nodeLayout.U * 0.5 + offset.Z);

            offset = edgeLayout.I;
            nodeLayout = currentGraph.MF(source);
            QQ sourcePoint = new QQ(nodeLayout.W + nodeLayout.S * 0.5 + offset.R, nodeLayout.P +
                                                             nodeLayout.U * 0.5 + offset.Z);

            int level = 6;
            double originalDistance = distance;
            // Routing starts at a coarse scale of 64 times the distance and works downward. For a
            // distance of 10 the first scale is 640, and the original value is restored at the end
            // of this method.
            distance = originalDistance * (1 << level);

            UpdateParameters(distance);
            energySum = 0;

            PathPoint point = ObtainPoint(targetPoint.R, targetPoint.Z);
            point.Cell = path.I(point);

            if (edgeLayout.J() > 0)
            {
                QQ lastPoint = new QQ(targetPoint.R, targetPoint.Z);

                for (int i = edgeLayout.J() - 1; i >= 0; i--)
                {
                    QQ bend = edgeLayout.W(i);

                    // Only when overlap handling is on, a bend closer than the original distance
                    // plus 20 to the last kept point is dropped. The bends are visited from last
                    // to first.
                    if (!handleOverlaps || QQ.S(lastPoint, bend) >= originalDistance + 20.0)
                    {
                        point = ObtainPoint(bend.R, bend.Z);
                        point.Cell = path.U(point);
                        lastPoint = bend;
                    }
                }
            }

            point = ObtainPoint(sourcePoint.R, sourcePoint.Z);
            point.Cell = path.U(point);

            // Unless all edges are routed, an edge is routed only if one of its segments crosses
            // an obstacle other than those of its end nodes. Otherwise the initial points are
            // written back unchanged.
            bool needsRouting = false;
            if (!routeAllEdges)
            {
                DG last = path.SB;
                for (DG cell = path.PB; cell != last; cell = cell.J())
                {
                    PathPoint from = (PathPoint)cell.P;
                    PathPoint to = (PathPoint)cell.J().P;
                    needsRouting = IntersectsObstacle(from.X, from.Y, to.X, to.Y, sourceIndex, targetIndex);
                    if (needsRouting)
                    {
                        break;
                    }
                }
            }
            else
            {
                needsRouting = true;
            }

            if (needsRouting)
            {
                // Coarse subdivision is repeated, halving the scale each time, until the path has
                // at least 8 points or the finest level is reached. Short paths would otherwise
                // have too few points to bend around obstacles.
                while (path.Count < 8 && level > 0)
                {
                    level--;
                    distance = originalDistance * (1 << level);
                    UpdateParameters(distance);
                    Subdivide(distance);
                }

                Force force = new Force();
                ResetSteps(initialStep);
                int scale = System.Math.Max(level, 1);
                bool firstPass = true;
                double minDistance = System.Math.Max(10.0, originalDistance * 0.2);

                // Each pass halves the scale. Passes stop once originalDistance·2^scale is no
                // longer above max(10, 0.2·originalDistance). For a distance of 10 the bound is
                // 10, so passes run while scale is at least 1.
                while (originalDistance * (1 << scale) > minDistance && scale >= 0)
                {
                    abortHandler.O();
                    // The first pass reuses the subdivision and the steps set up just before the
                    // loop. Later passes subdivide further at the new, finer scale and restart the
                    // step lengths.
                    if (!firstPass)
                    {
                        distance = originalDistance * (1 << scale);
                        UpdateParameters(distance);
                        Subdivide(distance);
                        ResetSteps(initialStep);
                    }

                    firstPass = false;
                    scale--;
                    // Finer scales allow more iterations. Scale 5 gives 50 and scale 0 gives 150,
                    // and negative scales give more than 150.
                    int maxIterations = 150 - scale * 20;
                    int minIterations = 30;

                    // At least 30 iterations always run. After that, iterations continue while the
                    // mean squared step per point is at least 1.2·(scale + 2) and the budget
                    // lasts. With scale 0 the threshold is 2.4.
                    while (minIterations-- > 0 ||
                           (maxIterations-- > 0 && energySum / path.Count >= EnergyThresholdFactor * (scale + 2)))
                    {
                        if (path.Count > 2)
                        {
                            DG last = path.SB;
                            PathPoint first = (PathPoint)path.PB.P;
                            // The first point is fixed and never gets a force assigned, so its
                            // values are cleared here. Otherwise the accumulation in
                            // ComputeObstacleForce would add onto stale values.
                            first.ObstacleForceX = first.ObstacleForceY = first.Energy = 0.0;

                            // This runs through to the last cell, including the fixed end point,
                            // because each call also adds to the previous point. Every inner point
                            // must have both neighbouring segments counted before ComputeForce
                            // runs.
                            for (DG cell = path.PB.J(); cell != null; cell = cell.J())
                            {
                                ComputeObstacleForce((PathPoint)cell.P);
                            }

                            for (DG cell = path.PB.J(); cell != last; cell = cell.J())
                            {
                                PathPoint current = (PathPoint)cell.P;
                                double length = ComputeForce(current, force);
                                UpdateStep(current, force, length);
                            }

                            for (DG cell = path.PB.J(); cell != last; cell = cell.J())
                            {
                                MovePoint((PathPoint)cell.P);
                            }
                        }
                        else
                        {
                            // A path with only its two end points has nothing to move. Zeroing the
                            // budget ends the loop once the 30 minimum iterations are used up.
                            maxIterations = 0;
                        }
                    }
                }
            }

            // The old bends are cleared, and only the inner points of the path become bends. The
            // first and last points are the node centers plus the port offsets.
            edgeLayout.U();
            if (path.Count > 2)
            {
                // Collinear points are dropped before the path is written back, so straight
                // stretches do not keep the subdivision points.
                RemoveCollinearPoints();
                DG last = path.SB;
                for (DG cell = path.PB.J(); cell != last; cell = cell.J())
                {
                    PathPoint bendPoint = (PathPoint)cell.P;
                    edgeLayout.S(bendPoint.X, bendPoint.Y);
                }
            }

            ReleaseAllPoints();
            distance = originalDistance;
        }

        /**
         * Removes path points that lie almost on the line through their neighbors.
         */
        private void RemoveCollinearPoints()
        {
            double tolerance = 0.25;

            if (path.Count >= 3)
            {
                DG cell = path.PB;
                PathPoint point = (PathPoint)cell.P;
                double anchorX = point.X;
                double anchorY = point.Y;
                cell = cell.J();
                point = (PathPoint)cell.P;
                double previousX = point.X;
                double previousY = point.Y;
                for (cell = cell.J(); cell != null; cell = cell.J())
                {
                    point = (PathPoint)cell.P;
                    double directionX = previousX - anchorX;
                    double directionY = previousY - anchorY;
                    double currentX = point.X;
                    double currentY = point.Y;
                    double offsetX = currentX - anchorX;
                    double offsetY = currentY - anchorY;
                    // The deviation is the offset of the current point from the line through the
                    // anchor and the previous point. A squared deviation below 0.25, which is a
                    // distance below 0.5, removes the previous point and keeps the anchor. If the
                    // anchor and the previous point coincide, the denominator is zero.
                    double factor = -(offsetX * directionX + offsetY * directionY) / (directionX * directionX + directionY * directionY);
                    double deviationX = offsetX + factor * directionX;
                    double deviationY = offsetY + factor * directionY;

                    if (deviationX * deviationX + deviationY * deviationY < tolerance)
                    {
                        ReleasePoint((PathPoint)path.LB(cell.W()));
                    }
                    else
                    {
                        anchorX = previousX;
                        anchorY = previousY;
                    }

                    previousX = currentX;
                    previousY = currentY;
                }
            }
        }

        /** Returns a path point at the given position, reusing a released one if possible. */
        private PathPoint ObtainPoint(double x, double y)
        {
            if (pointPool.Count > 0)
            {
                PathPoint point = (PathPoint)pointPool.RB();
                point.Reset();
                point.X = x;
                point.Y = y;
                return point;
            }

            return new PathPoint(x, y);
        }

        /** Puts a path point back into the pool. */
        private void ReleasePoint(PathPoint point)
        {
            pointPool.BB(point);
        }

        /** Moves all path points into the pool. */
        private void ReleaseAllPoints()
        {
            pointPool.RZ(path);
        }

        /** Resets the inner path points to the given step length. */
        private void ResetSteps(double step)
        {
            DG last = path.SB;
            DG cell = path.PB.J();

            while (true)
            {
                if (cell == last)
                {
                    break;
                }

                PathPoint point = (PathPoint)cell.P;
                point.Reset();
                point.Step = step;
                cell = cell.J();
            }

            // The base value 2.4 plus step² for each inner point matches how UpdateStep adds and
            // removes step². This keeps energySum the sum that the stop test in RouteEdge divides
            // by path.Count.
            energySum = 2.4 + (path.Count - 2) * (step * step);
        }

        /**
         * Splits all path segments that are longer than the given length.
         */
        private void Subdivide(double maxLength)
        {
            DG cell = path.PB.J();
            while (true)
            {
                if (cell == null)
                {
                    break;
                }

                PathPoint from = (PathPoint)cell.W().P;
                PathPoint to = (PathPoint)cell.P;
                SubdivideSegment(from, to, maxLength);
                cell = cell.J();
            }
        }

        /**
         * Inserts up to ten points into a segment that is longer than the given length.
         */
        private void SubdivideSegment(PathPoint from, PathPoint to, double maxLength)
        {
            double dx = to.X - from.X;
            double dy = to.Y - from.Y;
            double length = System.Math.Sqrt(dx * dx + dy * dy);
            if (length > maxLength)
            {
                // This inserts ceil(length/maxLength) − 1 evenly spaced points, capped at 10. A
                // segment of length 35 with a maximum of 10 gets 3 points, which makes pieces of
                // 8.75.
                int count = System.Math.Min(10, TWF.R(System.Math.Ceiling(length / maxLength)) - 1);
                double stepX = dx / (count + 1);
                double stepY = dy / (count + 1);
                double x = from.X + stepX;
                double y = from.Y + stepY;
                for (int i = 0; i < count; i++)
                {
                    PathPoint point = ObtainPoint(x, y);

                    // New points are inserted in front of the segment's end point. Each one
                    // therefore lies after the points already placed, and the order runs from the
                    // start to the end of the segment.
                    point.Cell = path.G(point, to.Cell);

                    x += stepX;
                    y += stepY;
                }
            }
        }

        /** Computes the force the obstacles exert on the segment that ends at the given point. */
        private void ComputeObstacleForce(PathPoint point)
        {
            // This uses a fresh stamp so each obstacle adds its force once per segment, even
            // though it may be in several scanned cells.
            visitStamp++;
            PathPoint previous = (PathPoint)point.Cell.W().P;
            double forceX, forceY;
            forceX = forceY = 0d;

            double dx = point.X - previous.X;
            double dy = point.Y - previous.Y;
            double length = System.Math.Sqrt(dx * dx + dy * dy);

            if (length > 1e-6)
            {
                double inverseLength = 1d / length;
                double unitX = dx * inverseLength;
                double unitY = dy * inverseLength;
                int minColumn = TWF.R(System.Math.Floor(((System.Math.Min(point.X, previous.X) - gridBounds.R) - influenceRange) / cellWidth));
                int minRow = TWF.R(System.Math.Floor(((System.Math.Min(point.Y, previous.Y) - gridBounds.Z) - influenceRange) / cellHeight));
                int maxColumn = TWF.R(System.Math.Floor(((System.Math.Max(point.X, previous.X) - gridBounds.R) + influenceRange) / cellWidth)) + 1;
                int maxRow = TWF.R(System.Math.Floor(((System.Math.Max(point.Y, previous.Y) - gridBounds.Z) + influenceRange) / cellHeight)) + 1;

                minColumn = System.Math.Max(0, minColumn);
                minRow = System.Math.Max(0, minRow);
                maxColumn = System.Math.Min(maxColumn, grid[0].Length);
                maxRow = System.Math.Min(maxRow, grid.Length);

                for (int row = minRow; row < maxRow; row++)
                {
                    VGB[] cells = grid[row];

                    for (int column = minColumn; column < maxColumn; column++)
                    {
                        VGB cell = cells[column];

                        for (int i = cell.Count - 1; i >= 0; i--)
                        {
                            Obstacle obstacle = (Obstacle)cell.JZ(i);

                            if (obstacle.Stamp == visitStamp)
                            {
                                continue;
                            }

                            obstacle.Stamp = visitStamp;

                            if (obstacle.NodeIndex == sourceIndex)
                            {
                                continue;
                            }

                            if (obstacle.NodeIndex == targetIndex)
                            {
                                continue;
                            }

                            double fromPreviousX = obstacle.X - previous.X;
                            double fromPreviousY = obstacle.Y - previous.Y;
                            double previousDistance = System.Math.Sqrt(fromPreviousX * fromPreviousX + fromPreviousY * fromPreviousY);

                            double fromPointX = obstacle.X - point.X;
                            double fromPointY = obstacle.Y - point.Y;
                            double pointDistance = System.Math.Sqrt(fromPointX * fromPointX + fromPointY * fromPointY);

                            // For a segment shorter than the influence range, an obstacle that is
                            // far from both end points cannot be close to any part of the segment.
                            // Longer segments always compute the force, because their middle may
                            // pass near the obstacle.
                            if (length < influenceRange
                                && previousDistance > influenceRange + obstacle.Radius
                                && pointDistance > influenceRange + obstacle.Radius)
                            {
                                continue;
                            }

                            double projection = (fromPreviousX * dx + fromPreviousY * dy) / length;
                            double factor = -projection / length;
                            double perpendicularX = fromPreviousX + factor * dx;
                            double perpendicularY = fromPreviousY + factor * dy;
                            double perpendicular = System.Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);
                            double normalX, normalY;

                            // When the obstacle center lies exactly on the segment line, the
                            // segment's own normal is used and a tiny distance is assumed. This
                            // avoids dividing by zero.
                            if (perpendicular != 0)
                            {
                                double inverse = -1.0 / perpendicular;
                                normalX = perpendicularX * inverse;
                                normalY = perpendicularY * inverse;
                            }
                            else
                            {
                                normalX = unitY;
                                normalY = -unitX;
                                perpendicular = 1e-5;
                            }

                            double reduction = 0.999999;
                            double start;

                            // This branch handles a non-positive or NaN perpendicular. It keeps
                            // the distance tiny instead of zero so that the divisions below stay
                            // finite.
                            if (!(perpendicular > 0))
                            {
                                perpendicular = 1e-7 * (perpendicular + obstacle.Radius);
                                start = -projection;
                            }
                            else if (projection < 0)
                            {
                                if (obstacle.Radius < previousDistance)
                                {
                                    start = -projection + projection * obstacle.Radius / previousDistance;
                                    perpendicular *= 1.0 - (obstacle.Radius / previousDistance);
                                }
                                else
                                {
                                    start = -projection + projection * reduction;
                                    perpendicular *= 1.0 - reduction;
                                }
                            }
                            else if (projection > length)
                            {
                                if (obstacle.Radius < pointDistance)
                                {
                                    start = -projection + (projection - length) * obstacle.Radius / pointDistance;
                                    perpendicular *= 1.0 - (obstacle.Radius / pointDistance);
                                }
                                else
                                {
                                    start = -projection + (projection - length) * reduction;
                                    perpendicular *= 1.0 - reduction;
                                }
                            }
                            else
                            {
                                // The obstacle lies beside the segment. The perpendicular is
                                // measured from the obstacle's circle rather than its center. If
                                // the segment passes through the circle, the distance becomes
                                // tiny, which makes the force large.
                                start = -projection;
                                if (obstacle.Radius < perpendicular)
                                {
                                    perpendicular -= obstacle.Radius;
                                }
                                else
                                {
                                    perpendicular *= 1.0 - reduction;
                                }
                            }

                            double end = start + length;
                            double perpendicularSquared = perpendicular * perpendicular;
                            double startSquared = start * start;
                            double endSquared = end * end;
                            double startDistance = System.Math.Sqrt(startSquared + perpendicularSquared);
                            double endDistance = System.Math.Sqrt(endSquared + perpendicularSquared);
                            // start and end are the segment's end positions along its direction,
                            // relative to the foot of the perpendicular. The along force depends
                            // on the difference of the inverse distances to the two ends, and the
                            // normal force is scaled by the charge.
                            double alongForce = obstacle.Charge * (1d / startDistance - 1d / endDistance);
                            double normalForce = obstacle.Charge * (perpendicular * (end / (perpendicularSquared * endDistance) - start / (perpendicularSquared * startDistance)));

                            forceX += unitX * alongForce + normalX * normalForce;
                            forceY += unitY * alongForce + normalY * normalForce;
                        }
                    }
                }

                // The force on a segment is shared by both of its end points. The previous point
                // gets it added and the current point gets it assigned, so the callers must visit
                // segments from first to last. Otherwise the assignment would overwrite
                // contributions that were already added.
                previous.ObstacleForceX += forceX;
                previous.ObstacleForceY += forceY;
            }

            // A segment shorter than 1e-6 has no usable direction and contributes zero. The
            // point's force is still reset so that the next segment can add onto it.
            point.ObstacleForceX = forceX;
            point.ObstacleForceY = forceY;
        }


        /** Computes the total force on a path point and returns its length. */
        private double ComputeForce(PathPoint point, Force force)
        {
            double forceX, forceY;
            PathPoint previous = (PathPoint)point.Cell.W().P;
            double toPreviousX = previous.X - point.X;
            double toPreviousY = previous.Y - point.Y;
            double previousWeight = 3.0;
            forceX = toPreviousX * previousWeight;
            forceY = toPreviousY * previousWeight;

            PathPoint next = (PathPoint)point.Cell.J().P;
            double toNextX = next.X - point.X;
            double toNextY = next.Y - point.Y;
            double nextWeight = 3.0;
            forceX += toNextX * nextWeight;
            forceY += toNextY * nextWeight;

            forceX += point.ObstacleForceX;
            forceY += point.ObstacleForceY;

            // The jitter breaks symmetric deadlocks. The generator has the fixed seed 42, so equal
            // input gives the same routes.
            forceX += random.J(-0.5, 0.5);
            forceY += random.J(-0.5, 0.5);
            force.X = forceX;
            force.Y = forceY;

            return System.Math.Sqrt(forceX * forceX + forceY * forceY);
        }

        /** Stores the new force direction and adapts the step length of a path point. */
        private void UpdateStep(PathPoint point, Force force, double length)
        {
            // A nearly zero force leaves the direction and step unchanged. This avoids a
            // meaningless cosine.
            if (length > 1.0E-5)
            {
                point.PreviousForceLength = point.ForceLength;
                point.PreviousDirectionX = point.DirectionX;
                point.PreviousDirectionY = point.DirectionY;
                point.DirectionX = force.X;
                point.DirectionY = force.Y;
                point.ForceLength = length;
                double dot = point.DirectionX * point.PreviousDirectionX + point.DirectionY * point.PreviousDirectionY;
                double cosine = dot / (point.ForceLength * point.PreviousForceLength);
                // The old step² is removed before the step changes and the new one is added after
                // clamping. energySum must keep matching the sum of the squared steps.
                energySum -= (point.Step * point.Step);

                // When the turn cosine has the same sign as the last one, the step changes by 0.45
                // times the cosine. Otherwise it changes by only 0.15 times the cosine. Forces
                // that keep pointing one way speed up, and forces that reverse slow down.
                if (point.PreviousCosine * cosine > 0)
                {
                    point.Step += cosine * 0.45;
                }
                else
                {
                    point.Step += cosine * 0.15;
                }

                // The step stays within [minStep, maxStep] for the current scale.
                if (point.Step > maxStep)
                {
                    point.Step = maxStep;
                }
                else if (point.Step < minStep)
                {
                    point.Step = minStep;
                }
                energySum += (point.Step * point.Step);
                point.PreviousCosine = cosine;
            }
        }

        /** Moves a path point along its force by its step length. */
        private void MovePoint(PathPoint point)
        {
            if (point.ForceLength > 0)
            {
                // The force is normalised so that the point moves exactly Step in the force
                // direction.
                double factor = point.Step / point.ForceLength;
                if (factor > 0)
                {
                    point.X += factor * point.DirectionX;
                    point.Y += factor * point.DirectionY;
                }
            }
        }

        /**
         * The layout algorithm that runs before the edges are routed.
         * If it is <code>null</code>, only the edges are routed.
         */
        public virtual ZO NC
        {
            get { return coreLayouter; }
            set { coreLayouter = value; }
        }


        /**
         * The minimal distance between edges and nodes.
         * <p>
         * The default value is 10.
         * </p>
         */
        public virtual double NFB
        {
            get { return distance; }
            set { distance = value; }
        }

        /**
         * Whether the existing bends of an edge are used as start of its routing.
         * Otherwise the edge is made straight first.
         */
        public virtual bool UFB
        {
            get { return useExistingBends; }
            set { useExistingBends = value; }
        }

        /**
         * Whether all edges are routed, also those that do not cross any node.
         */
        public virtual bool IFB
        {
            get { return routeAllEdges; }
            set { routeAllEdges = value; }
        }


        /**
         * Returns a stage that enlarges the nodes while its core layouter runs,
         * so that there is enough space for the routing.
         */
        public virtual USB CFB()
        {
            return new NodeEnlargementStage(this);
        }

        /// <summary>
        /// A comparator that sorts nodes by their centers.
        /// </summary>
        internal class NodeCenterComparer : IComparer
        {
            private XSB graph;

            internal NodeCenterComparer(XSB graph)
            {
                this.graph = graph;
            }

            public virtual int Compare(Object o1, Object o2)
            {
                LD first = (LD)o1;
                LD second = (LD)o2;
                QQ firstCenter = graph.OF(first);
                QQ secondCenter = graph.OF(second);

                // Nodes are ordered by J first and then by W. Only equal centers compare as 0.
                if (firstCenter.J < secondCenter.J)
                {
                    return -1;
                }
                else if (firstCenter.J > secondCenter.J)
                {
                    return 1;
                }

                if (firstCenter.W < secondCenter.W)
                {
                    return -1;
                }
                else if (firstCenter.W > secondCenter.W)
                {
                    return 1;
                }

                return 0;
            }
        }


        /**
         * A comparator that sorts obstacles by descending radius.
         */
        internal class ObstacleRadiusComparer : IComparer
        {
            public ObstacleRadiusComparer()
            {
            }

            public virtual int Compare(Object o1, Object o2)
            {
                Obstacle first = (Obstacle)o1;
                Obstacle second = (Obstacle)o2;
                // Larger radii sort first.
                if (first.Radius < second.Radius)
                {
                    return 1;
                }
                else if (first.Radius > second.Radius)
                {
                    return -1;
                }
                return 0;
            }
        }

        /**
         * A circular obstacle that represents a node.
         */
        internal class Obstacle
        {
            /** The x-coordinate of the center. */
            public double X;

            /** The y-coordinate of the center. */
            public double Y;

            public double Reserved1;

            public double Reserved2;

            /** The stamp of the last visit. */
            public int Stamp;

            /** The radius in use. */
            public double Radius;

            /** The radius before overlaps were resolved. */
            public double OriginalRadius;

            /** The charge that pushes path points away. */
            public double Charge;

            /** The index of the node. */
            public int NodeIndex;

            public Obstacle(int nodeIndex, double x, double y, double radius, double charge)
            {
                this.X = x;
                this.Y = y;
                this.NodeIndex = nodeIndex;
                this.Radius = radius;
                this.OriginalRadius = radius;
                this.Charge = charge;
                this.Stamp = -1;
            }
        }

        /** A point of an edge path. */
        internal class PathPoint
        {
            /** The current step length. */
            public double Step;

            /** The x-coordinate. */
            public double X;

            /** The y-coordinate. */
            public double Y;

            /** The x-component of the current force. */
            public double DirectionX;

            /** The y-component of the current force. */
            public double DirectionY;

            /** The length of the current force. */
            public double ForceLength;

            /** The length of the previous force. */
            public double PreviousForceLength;

            /** The cosine between the last two forces. */
            public double PreviousCosine;

            /** The cell of this point in the path list. */
            public DG Cell;

            /** The x-component of the previous force. */
            public double PreviousDirectionX;

            /** The y-component of the previous force. */
            public double PreviousDirectionY;

            /** The x-component of the force of the obstacles. */
            public double ObstacleForceX;

            /** The y-component of the force of the obstacles. */
            public double ObstacleForceY;

            public double Energy;

            public PathPoint(double x, double y)
            {
                this.Reset();
                this.X = x;
                this.Y = y;
            }

            /** Resets the forces and the step length. */
            public virtual void Reset()
            {
                // Tiny non-zero values keep the first cosine computation in UpdateStep from
                // dividing by zero. They also give a defined starting direction.
                PreviousForceLength = 1E-6;
                PreviousCosine = 0.1;
                ForceLength = 1E-6;
                Energy = ObstacleForceY = ObstacleForceX = 0;
                DirectionX = DirectionY = 0;
                DirectionY = 1E-6;
                // The step starts at 0, so ResetSteps must set it before any point is moved.
                Step = 0;
                PreviousDirectionX = 0;
                PreviousDirectionY = 1E-6;
            }
        }

        /**
         * A force vector.
         */
        internal class Force
        {
            /** The x-component. */
            public double X;

            /** The y-component. */
            public double Y;

            public Force()
            {
            }
        }

        /**
         * Enlarges every node to a square that holds the node and the routing distance while
         * the core layouter runs, and restores the original sizes afterwards.
         */
        private sealed class NodeEnlargementStage : USB
        {
            private ZO coreLayouter;
            private readonly TAB owner;

            internal NodeEnlargementStage(TAB owner)
            {
                this.owner = owner;
            }


            public bool JI(XSB graph)
            {
                return this.coreLayouter == null || this.coreLayouter.JI(graph);
            }


            public void ZI(XSB graph)
            {
                // This is the stage's own core layouter, not the router's.
                ZO layouter = NC;
                if (layouter != null)
                {
                    double[] sizes = new double[graph.TB * 2];
                    for (QG cursor = graph.YZ(); cursor.O; cursor.K())
                    {
                        // The sizes are stored at index 2·node index for width and 2·node index +
                        // 1 for height.
                        int index = cursor.NB.V << 1;
                        XNB nodeLayout = graph.MF(cursor.NB);
                        sizes[index++] = nodeLayout.S;
                        sizes[index] = nodeLayout.U;
                        // Each node becomes a square of its diagonal plus 2.5 times the routing
                        // distance, around the same center. A 30×40 node with a distance of 10
                        // becomes 75×75.
                        double size = System.Math.Sqrt(nodeLayout.S * nodeLayout.S + nodeLayout.U * nodeLayout.U) + owner.distance * 2.5;
                        double centerX = nodeLayout.W + nodeLayout.S * 0.5;
                        double centerY = nodeLayout.P + nodeLayout.U * 0.5;
                        nodeLayout.M(size, size);
                        nodeLayout.I(centerX - size * 0.5, centerY - size * 0.5);
                    }

                    layouter.ZI(graph);

                    // The original sizes are restored around the centers the core layouter chose,
                    // so nodes keep their new positions.
                    for (QG cursor = graph.YZ(); cursor.O; cursor.K())
                    {
                        int index = cursor.NB.V << 1;
                        XNB nodeLayout = graph.MF(cursor.NB);
                        double centerX = nodeLayout.W + nodeLayout.S * 0.5;
                        double centerY = nodeLayout.P + nodeLayout.U * 0.5;
                        nodeLayout.M(sizes[index], sizes[index + 1]);
                        nodeLayout.I(centerX - sizes[index] * 0.5, centerY - sizes[index + 1] * 0.5);
                    }
                }
            }

            public ZO NC
            {
                get { return coreLayouter; }
                set { coreLayouter = value; }
            }
        }
    }
}
