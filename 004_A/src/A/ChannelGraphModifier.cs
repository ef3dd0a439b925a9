/*
 * Reshapes orthogonal edge paths by cutting their right-angle corners diagonally, with cut sizes
 * found by solving weighted constraint graphs. ModifyPaths turns each path into EdgeBends, an
 * ordered list of single or merged corner segments, and splits every segment into two diagonal
 * groups. For each group, AssignShifts builds a graph of coordinate, bend and helper nodes and
 * passes its edge weights and minimum lengths to OSE.S for integer ranks. Each rank, read against
 * a root node and the bend's own projection, becomes the bend's Shift. The segments then emit
 * replacement points, which are written back only for the edges passed in. The context and the
 * scratch point are instance state, so one ModifyPaths call must finish before the next begins.
 */
namespace A
{
    using System.Collections;

    /// <summary>
    /// Holds Ratio and MinimumDistance as settings. During ModifyPaths it also holds the routing
    /// context, which the nested EdgeBends, SingleBend and BendPairHandler code reads through this
    /// instance.
    /// </summary>
    internal class ChannelGraphModifier
    {
        private const double Epsilon = 1e-6;
        private const double SlopeLimit = 4d;
        /// <summary>
        /// Relative weights handed to OSE.S with each constraint edge. VeryHighWeight is used for
        /// the coordinate chain and for fixed or tight bends, HighWeight and MediumWeight for bend
        /// pairs, and LowWeight for a bend's own extent edges.
        /// </summary>
        private const int LowWeight = 1;
        private const int MediumWeight = 10;
        private const int HighWeight = 100;
        private const int VeryHighWeight = 100000;

        /// <summary>
        /// Fraction of a neighbouring segment that a corner cut may use. The setter keeps it in [0,
        /// 0.5], so after LimitInnerExtent two cuts on one segment cannot together exceed its
        /// length.
        /// </summary>
        private double ratio;
        /// <summary>
        /// Longest middle segment across which two opposite corners may still merge. It also sets
        /// the default Offset of free single bends.
        /// </summary>
        private double minimumDistance;
        /// <summary>
        /// Set only while ModifyPaths runs and cleared at its end. GetSpacing and SingleBend.Create
        /// read it through this instance.
        /// </summary>
        private AW context;
        /// <summary>
        /// Scratch point reused by Project, so each projection overwrites the previous one.
        /// </summary>
        private QY transformPoint = new QY.ZY();

        private static readonly double Sqrt2 = System.Math.Sqrt(2);
        /// <summary>
        /// Smallest shift AssignShifts keeps, about 2.83. Any smaller solved shift becomes 0 and
        /// the corner stays square.
        /// </summary>
        private static readonly double MinimumShift = 4 / Sqrt2;
        /// <summary>
        /// Keys under which BuildConstraintGraph attaches the minimum-length and weight maps to the
        /// constraint graph. AssignShifts and ChainCoordinateNodes read the maps back with the same
        /// keys.
        /// </summary>
        private static readonly object MinEdgeLengthKey = "y.layout.router.polyline.Polyliner.MIN_EDGE_LENGTH_DPKEY";
        private static readonly object EdgeWeightKey = "y.layout.router.polyline.Polyliner.EDGE_WEIGHT_DPKEY";

        public virtual double Ratio
        {
            get { return ratio; }
            set
            {
                // A value outside [0, 0.5] throws and leaves the previous ratio in place.
                if (value < 0 || value > 0.5)
                {
                    throw new System.ArgumentException("The ratio must be between 0 and 0.5!");
                }
                ratio = value;
            }
        }

        public virtual double MinimumDistance
        {
            get { return minimumDistance; }
            set { minimumDistance = value; }
        }

        /// <summary>
        /// Every graph edge with a path gets EdgeBends, so its corners take part in the spacing
        /// constraints. Edges outside the edges set are built as fixed, replaying stored shifts,
        /// and only edges inside the set get new points written back. Edges whose path is null are
        /// skipped entirely and never appear in bendsByEdge.
        /// </summary>
        public virtual void ModifyPaths(UBE edges, ZW paths, AW context)
        {
            this.context = context;
            FZE graph = context.K;
            XBE bendsByEdge = TJC.R();
            MBE mainDiagonalBends = new MBE();
            MBE antiDiagonalBends = new MBE();
            for (YBE edgeCursor = graph.ZS(); edgeCursor.O; edgeCursor.G())
            {
                ABE edge = edgeCursor.PE;
                NG path = paths.F(edge);
                if (path == null)
                {
                    continue;
                }
                // An edge that is not being modified keeps its current corners. Its bends act only
                // as fixed neighbours for the pair constraints.
                bool fixedPath = !edges.Contains(edge);
                EdgeBends edgeBends = new EdgeBends(this, path, fixedPath);
                bendsByEdge.H(edge, edgeBends);
                for (HG iterator = edgeBends.Bends.HE(); iterator.I; )
                {
                    BendSegment bend = (BendSegment)iterator.Z();
                    // Main and anti-diagonal bends are solved separately, each group along its own
                    // projection.
                    if (bend.IsMainDiagonal)
                    {
                        mainDiagonalBends.M(bend);
                    }
                    else
                    {
                        antiDiagonalBends.M(bend);
                    }
                }
            }
            // The two transforms differ only in the sign passed to L, which gives each diagonal
            // group its own projection axis in Project.
            LAC mainTransform = new LAC();
            mainTransform.L(1, 0);
            AssignShifts(mainDiagonalBends, mainTransform);
            LAC antiTransform = new LAC();
            antiTransform.L(-1, 0);
            AssignShifts(antiDiagonalBends, antiTransform);
            // Write-back covers only the edges being modified. Fixed edges were needed only to
            // constrain the others.
            for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
            {
                ABE edge = edgeCursor.PE;
                EdgeBends edgeBends = (EdgeBends)bendsByEdge.Q(edge);
                if (edgeBends != null)
                {
                    // CreatePoints returns an empty list when the edge has no bend segments, and
                    // that list is still passed to graph.QN.
                    graph.QN(edge, edgeBends.CreatePoints());
                }
            }
            // Drops the context reference once the call ends, so nothing reads it outside
            // ModifyPaths.
            this.context = null;
        }

        /// <summary>
        /// Solves one diagonal group. It builds the constraint graph, lets OSE.S assign integer
        /// ranks from the weight and minimum-length maps, and turns each free bend's rank into a
        /// shift. Fixed bends keep the Shift they were created with. A null or empty group returns
        /// before any graph is built.
        /// </summary>
        private void AssignShifts(MBE bends, LAC transform)
        {
            if (bends == null || bends.G)
            {
                return;
            }
            zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
            KSE root = BuildConstraintGraph(graph, bends, transform);
            IEE ranks = TJC.L();
            XBE minLengths = (XBE)graph.RE(MinEdgeLengthKey);
            XBE weights = (XBE)graph.RE(EdgeWeightKey);
            OSE.S(graph, ranks, (OBE)weights, (OBE)minLengths);
            // Ranks are read relative to the root, whose coordinate came from projecting the
            // origin. So rank minus rootRank lies on the same integer scale as a bend's
            // projection.
            int rootRank = ranks.J(root);
            for (JU cursor = bends.JE(); cursor.O; cursor.G())
            {
                BendSegment bend = (BendSegment)cursor.SE;
                if (!bend.IsFixed)
                {
                    KSE node = bend.node;
                    int rank = ranks.J(node);
                    // Example: rootRank 3, bend rank 15 and projection 9.5 give a shift of 2.5.
                    // That is below MinimumShift, so the bend stays square. A rank of 17 gives
                    // 4.5, which is kept. The sign is dropped because the direction of the cut
                    // comes from the bend's orientation.
                    double shift = rank - rootRank - bend.projection;
                    if (shift < 0)
                    {
                        shift = -shift;
                    }
                    double value = shift;
                    bend.Shift = value >= MinimumShift ? value : 0;
                }
            }
        }

        /// <summary>
        /// Creates one node per distinct integer coordinate (the root plus each bend's end and
        /// inner midpoints), one node per bend, and a middle node tying each free bend to its
        /// allowed extent. Coordinate nodes are chained in order afterwards and pair constraints
        /// are added last, so every bend node exists before AddPairConstraints runs.
        /// </summary>
        private KSE BuildConstraintGraph(zaldaNia.jalsaTro.Algorithms.Graph graph, MBE bends, LAC transform)
        {
            XBE minLengths = TJC.R();
            graph.LC(MinEdgeLengthKey, minLengths);
            XBE weights = TJC.R();
            graph.LC(EdgeWeightKey, weights);
            VSE coordinateNodes = new VSE();
            IEE coordinates = TJC.L();
            VAC nodesByCoordinate = new VAC();
            KSE root = graph.IE();
            coordinateNodes.M(root);
            // The root is registered in nodesByCoordinate, so a bend coordinate equal to it reuses
            // the root node.
            int rootCoordinate = MAC.S(System.Math.Ceiling(Project(0, 0, transform)));
            coordinates.G(root, rootCoordinate);
            nodesByCoordinate.D(rootCoordinate, root);
            IEE bendCoordinates = TJC.L();
            for (JU cursor = bends.JE(); cursor.O; cursor.G())
            {
                BendSegment bend = (BendSegment)cursor.SE;
                double x = bend.X;
                double y = bend.Y;
                // projection is stored on the bend for AssignShifts to subtract from the solved
                // rank.
                bend.projection = Project(x, y, transform);
                double endX = bend.EndX;
                double endY = bend.EndY;
                // The end coordinate is taken at the midpoint between the corner and the outer
                // end. It is rounded up for right-pointing bends and down for left-pointing ones,
                // and the inner coordinate below uses the opposite rounding.
                int endCoordinate = ToCoordinate((x + endX) / 2, (y + endY) / 2, transform, !bend.PointsLeft);
                KSE endNode = null;
                // Fixed bends get no end node; only their inner coordinate is used.
                if (!bend.IsFixed)
                {
                    // Bends whose coordinates round to the same integer share one coordinate node,
                    // which keeps the later chain free of duplicates.
                    endNode = (KSE)nodesByCoordinate.M(endCoordinate);
                    if (endNode == null)
                    {
                        endNode = graph.IE();
                        nodesByCoordinate.D(endCoordinate, endNode);
                        coordinates.G(endNode, endCoordinate);
                        coordinateNodes.M(endNode);
                    }
                }
                double innerX = bend.InnerX;
                double innerY = bend.InnerY;
                int innerCoordinate = ToCoordinate((x + innerX) / 2, (y + innerY) / 2, transform, bend.PointsLeft);
                KSE innerNode = (KSE)nodesByCoordinate.M(innerCoordinate);
                if (innerNode == null)
                {
                    innerNode = graph.IE();
                    nodesByCoordinate.D(innerCoordinate, innerNode);
                    coordinates.G(innerNode, innerCoordinate);
                    coordinateNodes.M(innerNode);
                }
                // The bend node is always new. Its inner coordinate is recorded separately so
                // BendPairHandler can order crossing bends.
                KSE bendNode = graph.IE();
                bendCoordinates.G(bendNode, innerCoordinate);
                bend.node = bendNode;
                // There are three cases. A fixed bend is tied to its inner node by a very heavy
                // edge. A bend whose end and inner coordinates coincide is tied to its end node.
                // Otherwise a middle node lets the bend range between its inner and end
                // coordinates.
                if (bend.IsFixed)
                {
                    ABE fixedEdge = graph.ZE(innerNode, bendNode);
                    weights.G(fixedEdge, VeryHighWeight);
                }
                else if (endCoordinate - innerCoordinate == 0)
                {
                    ABE tightEdge = graph.ZE(endNode, bendNode);
                    weights.G(tightEdge, VeryHighWeight);
                }
                else
                {
                    KSE middleNode = graph.IE();
                    int difference = endCoordinate - innerCoordinate;
                    ABE weightedEdge;
                    ABE lengthEdge;
                    // difference is nonzero here, and the two branches mirror the edge directions
                    // so the same constraint works whether the end coordinate lies below or above
                    // the inner one.
                    if (difference <= 0)
                    {
                        graph.ZE(endNode, bendNode);
                        graph.ZE(middleNode, innerNode);
                        weightedEdge = graph.ZE(bendNode, middleNode);
                        lengthEdge = graph.ZE(endNode, middleNode);
                    }
                    else
                    {
                        graph.ZE(bendNode, endNode);
                        graph.ZE(innerNode, middleNode);
                        weightedEdge = graph.ZE(middleNode, bendNode);
                        lengthEdge = graph.ZE(middleNode, endNode);
                    }
                    weights.G(weightedEdge, LowWeight);
                    // The extent edge's minimum length is the coordinate gap capped by Offset
                    // minus extent, projected and rounded up. Example: difference -5 with a cap of
                    // 3 gives 3, and with a cap of 8 gives 5.
                    int maximumLength = ToCoordinate(bend.Offset - bend.extent, 0, transform, true);
                    int minimumLength = System.Math.Min(maximumLength, System.Math.Abs(difference));
                    minLengths.G(lengthEdge, minimumLength);
                    weights.G(lengthEdge, LowWeight);
                }
            }
            ChainCoordinateNodes(graph, coordinateNodes, coordinates);
            AddPairConstraints(bends, graph, minLengths, weights, bendCoordinates);
            return root;
        }

        /// <summary>
        /// roundUp chooses the ceiling over the floor before MAC.S turns the rounded value into the
        /// int coordinate.
        /// </summary>
        private int ToCoordinate(double x, double y, LAC transform, bool roundUp)
        {
            double value = Project(x, y, transform);
            if (!roundUp)
            {
                return MAC.S(System.Math.Floor(value));
            }
            return MAC.S(System.Math.Ceiling(value));
        }

        /// <summary>
        /// Applies transform to the shared scratch point and returns its F value. The caller must
        /// use the result before the next call, which overwrites the point.
        /// </summary>
        private double Project(double x, double y, LAC transform)
        {
            transformPoint.L(x, y);
            transform.S(transformPoint, transformPoint);
            return transformPoint.F;
        }

        /// <summary>
        /// Sorts coordinate nodes by coordinate and links each to the next with a very heavy edge
        /// whose minimum length equals their coordinate gap, which holds their relative positions
        /// in the ranking. Example: coordinates 2, 5 and 9 give edges of minimum length 3 and 4.
        /// Coordinates are distinct because nodesByCoordinate shares nodes, so each gap is
        /// positive.
        /// </summary>
        private void ChainCoordinateNodes(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE coordinateNodes, IEE coordinates)
        {
            coordinateNodes.XE(new CoordinateComparer(coordinates));
            XBE minLengths = (XBE)graph.RE(MinEdgeLengthKey);
            XBE weights = (XBE)graph.RE(EdgeWeightKey);
            KSE previous = null;
            for (REE cursor = coordinateNodes.OS(); cursor.O; cursor.G())
            {
                KSE current = cursor.RE;
                if (previous != null)
                {
                    ABE edge = graph.ZE(previous, current);
                    weights.G(edge, VeryHighWeight);
                    int currentCoordinate = coordinates.J(current);
                    int previousCoordinate = coordinates.J(previous);
                    int length = currentCoordinate - previousCoordinate;
                    minLengths.G(edge, length);
                }
                previous = current;
            }
        }

        /// <summary>
        /// BY.P receives the whole group together with the handler, and the handler's V receives
        /// the bend pairs to constrain.
        /// </summary>
        private void AddPairConstraints(MBE bends, zaldaNia.jalsaTro.Algorithms.Graph graph, XBE minLengths, XBE weights, OBE bendCoordinates)
        {
            BY.P(bends, new BendPairHandler(this, graph, minLengths, weights, bendCoordinates));
        }

        /// <summary>
        /// A pair's spacing is the larger D of the two edges' infos, so the wider requirement wins.
        /// </summary>
        private double GetSpacing(BendSegment first, BendSegment second)
        {
            CG firstInfo = context.V.VF(first.Edge);
            CG secondInfo = context.V.VF(second.Edge);
            return System.Math.Max(firstInfo.D, secondInfo.D);
        }

        /// <summary>
        /// Orders nodes by their stored integer coordinate; nodes with equal coordinates compare as
        /// 0.
        /// </summary>
        private sealed class CoordinateComparer : IComparer
        {
            private readonly IEE coordinates;

            public CoordinateComparer(IEE coordinates)
            {
                this.coordinates = coordinates;
            }

            public int Compare(object o1, object o2)
            {
                int first = coordinates.J(o1);
                int second = coordinates.J(o2);
                if (first < second)
                {
                    return -1;
                }
                if (first > second)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Adds spacing constraints between two bends of one group. Each case links the two bend
        /// nodes through new helper nodes rather than by a direct edge.
        /// </summary>
        private sealed class BendPairHandler : BY.HU
        {
            private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;
            private readonly XBE minLengths;
            private readonly XBE weights;
            private readonly OBE bendCoordinates;
            private readonly ChannelGraphModifier modifier;

            public BendPairHandler(ChannelGraphModifier modifier, zaldaNia.jalsaTro.Algorithms.Graph graph, XBE minLengths, XBE weights, OBE bendCoordinates)
            {
                this.modifier = modifier;
                this.graph = graph;
                this.minLengths = minLengths;
                this.weights = weights;
                this.bendCoordinates = bendCoordinates;
            }

            public void V(object S, object P)
            {
                BendSegment first = (BendSegment)S;
                BendSegment second = (BendSegment)P;
                // Two fixed bends cannot move, so no constraint is added.
                if (first.IsFixed && second.IsFixed)
                {
                    return;
                }
                KSE firstNode = first.node;
                KSE secondNode = second.node;
                // A pair with one fixed bend gets MediumWeight; two free bends get HighWeight.
                int weight = first.IsFixed || second.IsFixed ? MediumWeight : HighWeight;
                // Bends at the same main obstacle both get zero-length weighted edges into a
                // shared joint node. This draws their ranks together instead of separating them.
                if (first.MainObstacle != null && first.MainObstacle == second.MainObstacle)
                {
                    KSE joint = graph.IE();
                    ABE firstEdge = graph.ZE(firstNode, joint);
                    ABE secondEdge = graph.ZE(secondNode, joint);
                    minLengths.G(firstEdge, 0);
                    weights.G(firstEdge, weight);
                    minLengths.G(secondEdge, 0);
                    weights.G(secondEdge, weight);
                    return;
                }
                // The upper and lower helper nodes each receive an edge from both bends. Constrain
                // decides which of these edges carries the spacing, which carries a zero length
                // and which carries the weight.
                KSE upper = graph.IE();
                ABE firstToUpper = graph.ZE(firstNode, upper);
                ABE secondToUpper = graph.ZE(secondNode, upper);
                KSE lower = graph.IE();
                ABE firstToLower = graph.ZE(firstNode, lower);
                ABE secondToLower = graph.ZE(secondNode, lower);
                int spacing = MAC.S(System.Math.Ceiling(modifier.GetSpacing(first, second)));
                // For bends of the same orientation, position along the diagonal picks which
                // bend's upper edge carries the spacing. Example on the main diagonal: first at
                // (0, 0) and second at (3, 1) give dx + dy = 4 > 0, so first's upper edge is the
                // length edge.
                if (first.Orientation == second.Orientation)
                {
                    double dx = second.X - first.X;
                    double dy = second.Y - first.Y;
                    bool firstAhead = first.IsMainDiagonal ? dx + dy > 0 : dx - dy > 0;
                    if (firstAhead)
                    {
                        Constrain(firstToUpper, secondToUpper, secondToLower, spacing, weight);
                    }
                    else
                    {
                        Constrain(secondToUpper, firstToUpper, firstToLower, spacing, weight);
                    }
                    return;
                }
                DBE firstObstacles = first.Obstacles;
                DBE secondObstacles = second.Obstacles;
                // Crossing bends that share any obstacle are left without a spacing constraint.
                if (!firstObstacles.G && !secondObstacles.G)
                {
                    for (HG iterator = firstObstacles.HE(); iterator.I; )
                    {
                        object obstacle = iterator.Z();
                        if (secondObstacles.Contains(obstacle))
                        {
                            return;
                        }
                    }
                }
                // Otherwise the order comes from the bends' inner coordinates, and HighWeight is
                // used whether or not one bend is fixed.
                bool firstBelow = bendCoordinates.J(firstNode) < bendCoordinates.J(secondNode);
                if (firstBelow)
                {
                    Constrain(firstToUpper, secondToUpper, secondToLower, spacing, HighWeight);
                }
                else
                {
                    Constrain(secondToUpper, firstToUpper, firstToLower, spacing, HighWeight);
                }
            }

            /// <summary>
            /// The length edge requires spacing between its bend and the helper node. The zero edge
            /// keeps the helper at or above the other bend, with MediumWeight. The weighted edge
            /// carries the pair's weight.
            /// </summary>
            private void Constrain(ABE lengthEdge, ABE zeroEdge, ABE weightedEdge, int length, int weight)
            {
                minLengths.G(lengthEdge, length);
                minLengths.G(zeroEdge, 0);
                weights.G(zeroEdge, MediumWeight);
                weights.G(weightedEdge, weight);
            }
        }

        /// <summary>
        /// Turns one path into its ordered corner segments. Adjacent opposite corners that are
        /// close together become a MergedBend; other corners stay SingleBend.
        /// </summary>
        internal class EdgeBends
        {
            private readonly DBE bends;
            private readonly ChannelGraphModifier modifier;

            internal EdgeBends(ChannelGraphModifier modifier, NG path, bool fixedPath)
            {
                this.modifier = modifier;
                CY[] pathSegments = path.TE();
                IES segments = new IES();
                // Default Offset for free single bends. Example: MinimumDistance 10 gives 10 / 2 *
                // 1.414 = 7.07.
                double offset = modifier.MinimumDistance / 2 * Sqrt2;
                SingleBend pending = null;
                HG fixedShifts;
                // Fixed paths replay shifts stored in path.M, one per created bend in order, and a
                // missing value gives shift 0. For free paths the PAC.cdw iterator is never read,
                // because fixedShifts is consumed only for fixed paths.
                if (fixedPath && path.M != null)
                {
                    fixedShifts = path.M.HE();
                }
                else
                {
                    fixedShifts = PAC.cdw.HE();
                }
                // Each consecutive segment pair is a possible corner. Pairs for which DG.P gives
                // the same answer are skipped, so a bend is built only where that test changes.
                for (int i = 0; i < pathSegments.Length - 1; i++)
                {
                    CY incoming = pathSegments[i];
                    CY outgoing = pathSegments[i + 1];
                    if (DG.P(incoming) == DG.P(outgoing))
                    {
                        continue;
                    }
                    SingleBend bend;
                    if (!fixedPath)
                    {
                        bend = SingleBend.Create(incoming, outgoing, path, i, pathSegments.Length - 1, modifier.context);
                        bend.Offset = offset;
                    }
                    else
                    {
                        double shift = fixedShifts.I ? MAC.V((System.IConvertible)fixedShifts.Z()) : 0;
                        bend = SingleBend.CreateFixed(incoming, outgoing, path, i, shift);
                    }
                    // At most one bend is pending at a time. It is merged with the next bend,
                    // flushed when the next bend cannot merge, or flushed after the loop.
                    if (CanMerge(pending, bend))
                    {
                        // When merging, each corner is limited only by its outer segment, since
                        // the shared middle segment is covered by the merge test.
                        if (!fixedPath)
                        {
                            LimitInnerExtent(pending, true, false);
                            LimitInnerExtent(bend, false, true);
                        }
                        segments.M(new MergedBend(pending, bend, fixedPath));
                        pending = null;
                    }
                    else if (pending == null)
                    {
                        pending = bend;
                    }
                    else
                    {
                        if (!fixedPath)
                        {
                            LimitInnerExtent(pending, true, true);
                        }
                        segments.M(pending);
                        pending = bend;
                    }
                }
                if (pending != null)
                {
                    if (!fixedPath)
                    {
                        LimitInnerExtent(pending, true, true);
                    }
                    segments.M(pending);
                }
                this.bends = segments;
            }

            /// <summary>
            /// Merging requires adjacent corners that share the same middle segment object, a
            /// middle no longer than MinimumDistance, combined cuts that reach across the middle,
            /// and opposite up and left senses. Example: MinimumDistance 10, Ratio 0.5 and a middle
            /// of 8. The first part is min(5, 20 * 0.5) = 5 and the second is min(4, 6 * 0.5) = 3.
            /// Since 5 + 3 is not below 8, the length tests pass.
            /// </summary>
            private bool CanMerge(SingleBend previous, SingleBend current)
            {
                if (previous == null)
                {
                    return false;
                }
                if (!object.ReferenceEquals(previous.Outgoing, current.Incoming))
                {
                    return false;
                }
                double length = previous.Outgoing.PE();
                double previousPart = System.Math.Min(previous.InnerExtent, previous.Incoming.PE() * modifier.Ratio);
                double currentPart = System.Math.Min(current.InnerExtent, current.Outgoing.PE() * modifier.Ratio);
                if (length > modifier.MinimumDistance)
                {
                    return false;
                }
                if (previousPart + currentPart < length)
                {
                    return false;
                }
                if (previous.PointsUp == current.PointsUp)
                {
                    return false;
                }
                return previous.PointsLeft != current.PointsLeft;
            }

            /// <summary>
            /// Caps InnerExtent at Ratio times the shorter of the selected neighbouring segments,
            /// and never raises it. Example: Ratio 0.25 with incoming 40 and outgoing 12 gives a
            /// cap of 3.
            /// </summary>
            private void LimitInnerExtent(SingleBend bend, bool byIncoming, bool byOutgoing)
            {
                double length = double.MaxValue;
                if (byIncoming)
                {
                    length = bend.Incoming.PE();
                }
                if (byOutgoing)
                {
                    double outgoingLength = bend.Outgoing.PE();
                    length = System.Math.Min(length, outgoingLength);
                }
                double limit = modifier.Ratio * length;
                bend.InnerExtent = System.Math.Min(limit, bend.InnerExtent);
            }

            public virtual DBE Bends
            {
                get { return bends; }
            }

            /// <summary>
            /// Concatenates each segment's points in path order. An edge without segments yields an
            /// empty list.
            /// </summary>
            public virtual MBE CreatePoints()
            {
                MBE points = new MBE();
                if (bends != null && !bends.G)
                {
                    for (HG iterator = bends.HE(); iterator.I; )
                    {
                        points.BS(((BendSegment)iterator.Z()).Points);
                    }
                }
                return points;
            }
        }

        /// <summary>
        /// Common state for one corner or a merged pair: the corner point, orientation, extents,
        /// shift and solver node. extent places the outer end used for the end coordinate,
        /// innerExtent places the inner end, and Offset minus extent caps the extent constraint.
        /// </summary>
        public abstract class BendSegment : EY
        {
            /// <summary>
            /// Orientation codes. PointsLeft, PointsUp and IsMainDiagonal derive from them, and
            /// UpLeft and DownRight form the main-diagonal group.
            /// </summary>
            public const sbyte UpRight = 0;
            public const sbyte UpLeft = 1;
            public const sbyte DownRight = 2;
            public const sbyte DownLeft = 3;

            private readonly sbyte orientation;
            private readonly ABE edge;
            private readonly double x;
            private readonly double y;
            private bool isFixed;
            /// <summary>
            /// Written by BuildConstraintGraph and read by AssignShifts within the same group.
            /// </summary>
            internal double projection;
            internal KSE node;
            internal double extent;
            private double innerExtent;
            private double shift;
            private double offset;

            public abstract MBE Points { get; }

            public abstract AY Bounds { get; }

            protected BendSegment(ABE edge, double x, double y, sbyte orientation)
            {
                this.edge = edge;
                this.x = x;
                this.y = y;
                this.orientation = orientation;
            }

            public virtual sbyte Orientation
            {
                get { return orientation; }
            }

            public virtual bool PointsLeft
            {
                get { return orientation == UpLeft || orientation == DownLeft; }
            }

            public virtual bool PointsUp
            {
                get { return orientation == UpRight || orientation == UpLeft; }
            }

            public virtual bool IsMainDiagonal
            {
                get { return orientation == UpLeft || orientation == DownRight; }
            }

            public virtual ABE Edge
            {
                get { return edge; }
            }

            public virtual double X
            {
                get { return x; }
            }

            public virtual double Y
            {
                get { return y; }
            }

            /// <summary>
            /// The end and inner points move equally along both axes from the corner, so they lie
            /// on its diagonal, and up means smaller y. Example: UpLeft at (10, 10) with extent 3
            /// ends at (7, 7).
            /// </summary>
            public virtual double EndX
            {
                get { return PointsLeft ? x - extent : x + extent; }
            }

            public virtual double EndY
            {
                get { return PointsUp ? y - extent : y + extent; }
            }

            public virtual double InnerX
            {
                get { return PointsLeft ? x - innerExtent : x + innerExtent; }
            }

            public virtual double InnerY
            {
                get { return PointsUp ? y - innerExtent : y + innerExtent; }
            }

            protected virtual double Extent
            {
                get { return extent; }
                set { extent = value; }
            }

            protected internal virtual double InnerExtent
            {
                get { return innerExtent; }
                set { innerExtent = value; }
            }

            public virtual double Shift
            {
                get { return shift; }
                set { shift = value; }
            }

            public virtual double Offset
            {
                get { return offset; }
                set { offset = value; }
            }

            /// <summary>
            /// Base segments report no main obstacle and the shared PAC.cdw obstacle list;
            /// SingleBend and MergedBend override both.
            /// </summary>
            public virtual object MainObstacle
            {
                get { return null; }
            }

            public virtual DBE Obstacles
            {
                get { return PAC.cdw; }
            }

            public virtual bool IsFixed
            {
                get { return isFixed; }
                protected set { isFixed = value; }
            }

            /// <summary>
            /// up holds when the vertical segment's smaller P lies more than Epsilon below the
            /// horizontal segment's P, and left holds likewise for S. Epsilon stops an end that
            /// only touches from counting. The four combinations map onto the four constants.
            /// </summary>
            public static sbyte GetOrientation(CY horizontal, CY vertical)
            {
                bool up = System.Math.Min(vertical.W.P, vertical.BE.P) + Epsilon < horizontal.W.P;
                bool left = System.Math.Min(horizontal.W.S, horizontal.BE.S) + Epsilon < vertical.W.S;
                if (up && !left)
                {
                    return UpRight;
                }
                else if (up && left)
                {
                    return UpLeft;
                }
                else if (!up && !left)
                {
                    return DownRight;
                }
                else
                {
                    return DownLeft;
                }
            }
        }

        /// <summary>
        /// A single right-angle corner between two path segments. Its obstacles come from the path
        /// entries at index and index + 1.
        /// </summary>
        public class SingleBend : BendSegment
        {
            private NG path;
            internal readonly CY Incoming;
            internal readonly CY Outgoing;
            private int index;
            private object mainObstacle;
            private DBE obstacles;
            private AY bounds;

            internal SingleBend(CY incoming, CY outgoing, NG path, int index, double x, double y, sbyte orientation, bool fixedBend)
                : base(path.G, x, y, orientation)
            {
                this.path = path;
                this.Incoming = incoming;
                this.Outgoing = outgoing;
                this.index = index;
                this.IsFixed = fixedBend;
                UW before = path.EE(index).TE;
                UW after = path.EE(index + 1).TE;
                // The obstacle after the corner serves as the main obstacle, even when it is null.
                this.mainObstacle = after;
                // A list of its own is allocated only when there is an obstacle to store.
                // Otherwise the shared PAC.cdw is kept and never added to.
                if (before != null || after != null)
                {
                    this.obstacles = new IES();
                }
                else
                {
                    this.obstacles = PAC.cdw;
                }
                if (before != null)
                {
                    this.obstacles.M(before);
                }
                if (after != null)
                {
                    this.obstacles.M(after);
                }
            }

            /// <summary>
            /// A free bend starts with InnerExtent at the largest cut that its segments and
            /// neighbouring obstacles allow.
            /// </summary>
            public static SingleBend Create(CY incoming, CY outgoing, NG path, int index, int segmentCount, AW context)
            {
                SingleBend bend = Create(incoming, outgoing, path, index, false);
                bend.InnerExtent = bend.ComputeMaximumExtent(segmentCount, context);
                return bend;
            }

            /// <summary>
            /// A fixed bend uses the stored shift for Shift, extent and InnerExtent, so every point
            /// derived from it matches the cut already on the path.
            /// </summary>
            public static SingleBend CreateFixed(CY incoming, CY outgoing, NG path, int index, double shift)
            {
                SingleBend bend = Create(incoming, outgoing, path, index, true);
                bend.Shift = shift;
                bend.Extent = shift;
                bend.InnerExtent = shift;
                return bend;
            }

            private static SingleBend Create(CY incoming, CY outgoing, NG path, int index, bool fixedBend)
            {
                // The corner lies at the x of the segment chosen as vertical and the y of the one
                // chosen as horizontal.
                CY horizontal = DG.P(incoming) ? incoming : outgoing;
                CY vertical = DG.L(incoming) ? incoming : outgoing;
                double x = vertical.W.S;
                double y = horizontal.W.P;
                sbyte orientation = GetOrientation(horizontal, vertical);
                return new SingleBend(incoming, outgoing, path, index, x, y, orientation, fixedBend);
            }

            public override object MainObstacle
            {
                get { return mainObstacle; }
            }

            public override DBE Obstacles
            {
                get { return obstacles; }
            }

            /// <summary>
            /// A square of side InnerExtent with one corner at the bend, extending in the pointed
            /// directions.
            /// </summary>
            private AY CreateBounds()
            {
                double size = InnerExtent;
                return new AY(X - (PointsLeft ? size : 0), Y - (PointsUp ? size : 0), size, size);
            }

            /// <summary>
            /// Computed on first read and cached, so later InnerExtent changes do not move it.
            /// </summary>
            public override AY Bounds
            {
                get
                {
                    if (bounds == null)
                    {
                        bounds = CreateBounds();
                    }
                    return bounds;
                }
            }

            /// <summary>
            /// Starts from the shorter neighbouring segment. At the first and last corner, the end
            /// node's clearance is subtracted first: the larger of the edge's own value and the
            /// global GF, plus the node-side value chosen by the segment's FE and VE signs. Each
            /// reduced length is clamped at zero.
            /// </summary>
            private double ComputeMaximumExtent(int segmentCount, AW context)
            {
                double incomingLength = Incoming.PE();
                if (index == 0)
                {
                    CJE sourceInfo = CJE.Z(context.K, Edge.O);
                    double sourceDistance = System.Math.Max(context.V.VF(Edge).Q, context.V.GF);
                    if (Incoming.FE > Epsilon)
                    {
                        sourceDistance += sourceInfo.K;
                    }
                    else if (Incoming.FE < -Epsilon)
                    {
                        sourceDistance += sourceInfo.T;
                    }
                    else if (Incoming.VE > Epsilon)
                    {
                        sourceDistance += sourceInfo.R;
                    }
                    else
                    {
                        sourceDistance += sourceInfo.L;
                    }
                    incomingLength = System.Math.Max(0, incomingLength - sourceDistance);
                }
                double outgoingLength = Outgoing.PE();
                if (index == segmentCount - 1)
                {
                    CJE targetInfo = CJE.Z(context.K, Edge.G);
                    double targetDistance = System.Math.Max(context.V.VF(Edge).M, context.V.GF);
                    if (Outgoing.FE > Epsilon)
                    {
                        targetDistance += targetInfo.T;
                    }
                    else if (Outgoing.FE < -Epsilon)
                    {
                        targetDistance += targetInfo.K;
                    }
                    else if (Outgoing.VE > Epsilon)
                    {
                        targetDistance += targetInfo.L;
                    }
                    else
                    {
                        targetDistance += targetInfo.R;
                    }
                    outgoingLength = System.Math.Max(0, outgoingLength - targetDistance);
                }
                double maximum = System.Math.Min(incomingLength, outgoingLength);
                PW before = path.Q[index];
                PW after = path.Z[index];
                // The path.Q and path.Z entries at index bound the corner from both sides. The
                // side in the pointed direction caps the extent directly, and the other side caps
                // it together with the distance to a crossing side. Example: pointing up with
                // distances 5 and 9 and a side 3 away gives min(5, 3 + 9) = 5.
                if (before != null)
                {
                    double toFirstSide = System.Math.Abs(Y - before.BE);
                    double toSecondSide = System.Math.Abs(Y - before.SE);
                    double verticalDistance;
                    if (PointsUp)
                    {
                        maximum = System.Math.Min(maximum, toFirstSide);
                        verticalDistance = toSecondSide;
                    }
                    else
                    {
                        maximum = System.Math.Min(maximum, toSecondSide);
                        verticalDistance = toFirstSide;
                    }
                    double horizontalDistance = PointsLeft ? System.Math.Abs(X - before.W) : System.Math.Abs(X - before.EE);
                    maximum = System.Math.Min(maximum, horizontalDistance + verticalDistance);
                }
                if (after != null)
                {
                    double toFirstSide = System.Math.Abs(X - after.W);
                    double toSecondSide = System.Math.Abs(X - after.EE);
                    double horizontalDistance;
                    if (PointsLeft)
                    {
                        maximum = System.Math.Min(maximum, toFirstSide);
                        horizontalDistance = toSecondSide;
                    }
                    else
                    {
                        maximum = System.Math.Min(maximum, toSecondSide);
                        horizontalDistance = toFirstSide;
                    }
                    double verticalDistance = PointsUp ? System.Math.Abs(Y - after.BE) : System.Math.Abs(Y - after.SE);
                    maximum = System.Math.Min(maximum, verticalDistance + horizontalDistance);
                }
                return maximum;
            }

            /// <summary>
            /// Below Epsilon the corner stays square as one point. Otherwise two points cut it
            /// diagonally, ordered so the first lies on the incoming segment's line. Example:
            /// UpRight at (10, 10) with shift 4 gives (10, 6) and (14, 10).
            /// </summary>
            public override MBE Points
            {
                get
                {
                    MBE points = new MBE();
                    double x = X;
                    double y = Y;
                    double shift = Shift;
                    if (shift < Epsilon)
                    {
                        points.M(new RY(x, y));
                        return points;
                    }
                    double shiftedY = PointsUp ? y - shift : y + shift;
                    double shiftedX = PointsLeft ? x - shift : x + shift;
                    if (DG.L(Incoming))
                    {
                        points.M(new RY(x, shiftedY));
                        points.M(new RY(shiftedX, y));
                    }
                    else
                    {
                        points.M(new RY(shiftedX, y));
                        points.M(new RY(x, shiftedY));
                    }
                    return points;
                }
            }
        }

        /// <summary>
        /// Two opposite corners joined by a short middle segment, solved as one segment with a
        /// single shift.
        /// </summary>
        public class MergedBend : BendSegment
        {
            private SingleBend first;
            private SingleBend second;
            private AY bounds;

            public MergedBend(SingleBend first, SingleBend second, bool fixedBend)
                : base(first.Edge, first.X, first.Y, first.Orientation)
            {
                this.first = first;
                this.second = second;
                this.IsFixed = fixedBend;
                CY middle = first.Outgoing;
                double length = middle.PE();
                // The outer extent is what remains of the middle after the second corner's inner
                // cut, and overlap is how far the first corner's cut exceeds it. Example: middle
                // 8, second inner 3 and first inner 5 give extent 5, overlap 0 and Offset max(5,
                // min(5, 4)) = 5.
                double outerExtent = length - second.InnerExtent;
                this.Extent = outerExtent;
                double firstExtent = first.InnerExtent;
                this.InnerExtent = firstExtent;
                double overlap = firstExtent - outerExtent;
                double half = length / 2;
                this.Offset = System.Math.Max(outerExtent, System.Math.Min(firstExtent, half));
                // Bounds span the middle segment along its direction from its smaller end and
                // cover both cuts across it.
                if (DG.P(middle))
                {
                    double left = System.Math.Min(middle.W.T, middle.BE.T);
                    if (PointsUp)
                    {
                        this.bounds = new AY(left, Y - firstExtent, length, length + overlap);
                    }
                    else
                    {
                        this.bounds = new AY(left, Y - length + outerExtent, length, length + overlap);
                    }
                    return;
                }
                double top = System.Math.Min(middle.W.R, middle.BE.R);
                if (PointsLeft)
                {
                    this.bounds = new AY(X - firstExtent, top, length + overlap, length);
                }
                else
                {
                    this.bounds = new AY(X - length + outerExtent, top, length + overlap, length);
                }
            }

            public override AY Bounds
            {
                get { return bounds; }
            }

            public override object MainObstacle
            {
                get { return first.MainObstacle; }
            }

            /// <summary>
            /// Combines both corners' obstacles, returning one side's list directly when the other
            /// side's list reports G.
            /// </summary>
            public override DBE Obstacles
            {
                get
                {
                    DBE firstObstacles = first.Obstacles;
                    DBE secondObstacles = second.Obstacles;
                    if (firstObstacles.G)
                    {
                        return secondObstacles;
                    }
                    if (secondObstacles.G)
                    {
                        return firstObstacles;
                    }
                    IES all = new IES(firstObstacles.Count + secondObstacles.Count);
                    all.D(firstObstacles);
                    all.D(secondObstacles);
                    return all;
                }
            }

            /// <summary>
            /// The first point is the first corner moved by shift. The second sits at the second
            /// corner's coordinate, moved by shift minus the middle length. Example: PointsUp, y
            /// 20, shift 10 and middle 8 give (x, 10) and (second.X, 18). When shift is below the
            /// middle length, the second offset has the opposite sign.
            /// </summary>
            public override MBE Points
            {
                get
                {
                    MBE points = new MBE();
                    double shift = Shift;
                    double x = X;
                    double y = Y;
                    CY middle = first.Outgoing;
                    double remaining = shift - middle.PE();
                    if (DG.P(middle))
                    {
                        points.M(new RY(x, y + (PointsUp ? -shift : shift)));
                        points.M(new RY(second.X, y + (PointsUp ? -remaining : remaining)));
                    }
                    else
                    {
                        points.M(new RY(x + (PointsLeft ? -shift : shift), y));
                        points.M(new RY(x + (PointsLeft ? -remaining : remaining), second.Y));
                    }
                    return points;
                }
            }
        }
    }
}
