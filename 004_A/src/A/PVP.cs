/*
 * PVP assigns corner offsets to orthogonal edge paths. For every graph edge with a path, WJP turns
 * each pair of consecutive path lines that differ under OG.J into a JVP at its (x, y) point, and
 * may merge two neighbouring JVPs into one VVP. Segments are split by O() into two groups. For
 * each group AssignOffsets builds a weighted constraint graph, lets UN.I compute integer
 * positions, and turns each segment's distance from the root into its offset. Last, the DV points
 * of every path whose edge is in the requested collection are written back with YO. Paths of other
 * edges are rebuilt as fixed, so they keep their stored offsets and only act as obstacles.
 */
using System;
using System.Collections;

namespace A
{
	internal class PVP
	{
		private const double Epsilon = 1e-6;
		private const double SpacingFactor = 4.0;
		private const int MinimumWeight = 1;
		/// <summary>
		/// Weights put on constraint-graph edges. InfiniteWeight marks edges whose minimum length
		/// should hold rigidly; LowWeight and HighWeight rank separation constraints that involve
		/// fixed segments and those that do not.
		/// </summary>
		private const int LowWeight = 10;
		private const int HighWeight = 100;
		private const int InfiniteWeight = 100000;

		/// <summary>
		/// The fraction of a line's length that a corner may use as offset. LimitOffset and CanJoin
		/// multiply line lengths by it.
		/// </summary>
		private double ratio;
		/// <summary>
		/// Limits merging: CanJoin refuses a shared line longer than this. WJP also sets each free
		/// segment's target offset to half of it times Sqrt2.
		/// </summary>
		private double maximumLength;
		private WG info;
		/// <summary>
		/// A scratch point created once and overwritten by every Project call, so a projected value
		/// must be read before the next call.
		/// </summary>
		private JA point;

		public PVP()
		{
			this.point = new JA.IA();
		}
		private static readonly double Sqrt2 = System.Math.Sqrt(2.0);
		/// <summary>
		/// Offsets computed below this value (4/√2, about 2.83) are set to 0 by AssignOffsets.
		/// </summary>
		private static readonly double MinimumOffset = (4.0/Sqrt2);
		/// <summary>
		/// String keys under which BuildConstraintGraph registers the min-length and weight maps on
		/// the constraint graph (HP). AssignOffsets and ConnectTrackNodes fetch the maps back with
		/// XJ.
		/// </summary>
		private static readonly object MinEdgeLengthKey = "y.layout.router.polyline.Polyliner.MIN_EDGE_LENGTH_DPKEY";
		private static readonly object EdgeWeightKey = "y.layout.router.polyline.Polyliner.EDGE_WEIGHT_DPKEY";

		public virtual double I()
		{
			return this.ratio;
		}
		/// <summary>
		/// Accepts only 0 to 0.5 inclusive and throws ArgumentException otherwise. With 0.5 the
		/// offsets of the two corners at both ends of a line can together use its whole length.
		/// </summary>
		public virtual void I(double value)
		{
			if (value < 0.0 || value > 0.5) {
				throw new System.ArgumentException("The ratio must be between 0 and 0.5!");
			}
			this.ratio = value;
		}
		public virtual double J()
		{
			return this.maximumLength;
		}

		/// <summary>
		/// No range check is made; the value is used as given by WJP and CanJoin.
		/// </summary>
		public virtual void J(double value)
		{
			this.maximumLength = value;
		}

		/// <summary>
		/// The order of steps matters. Every path is built before any offset is solved, so fixed
		/// segments of unrequested edges also appear in the constraint graphs. Offsets are solved
		/// before points are written back, and info is cleared only at the end.
		/// </summary>
		public virtual void I(XF edges, JE paths, WG context)
		{
			this.info = context;
			IXJ graph = context.H;
			// Maps each edge to its WJP. The write-back loop then finds only edges that had a
			// non-null path here; an edge without a path gets no points.
			YF pathMap = TSP.O();
			PF positiveSegments = new PF();
			PF negativeSegments = new PF();
			ZF cursor = graph.QV();
			while (cursor.R) {
				WM edge = cursor.HJ;
				GK path = paths.L(edge);
				if (path != null) {
					// An edge missing from the edges collection gets a fixed WJP. It reuses the
					// offsets stored on its path and is never re-solved or written back.
					WJP polylinePath = new WJP(this, path, !edges.Contains(edge));
					pathMap.F(edge, polylinePath);
					OF pathSegments = polylinePath.I();
					LG iterator = pathSegments.MJ();
					while (iterator.U) {
						IVP segment = (IVP)iterator.S();
						// Types 1 and 2 report O() as true, and types 0 and 3 as false. The two
						// groups are solved separately with opposite projection directions.
						if (segment.O()) {
							positiveSegments.K(segment);
						}
						else {
							negativeSegments.K(segment);
						}
					}
				}
				cursor.D();
			}
			NHP right = new NHP();
			right.V(1.0, 0.0);
			this.AssignOffsets(positiveSegments, right);
			NHP left = new NHP();
			left.V(-1.0, 0.0);
			this.AssignOffsets(negativeSegments, left);
			ZF edgeCursor = edges.GV();
			while (edgeCursor.R) {
				WM edge = edgeCursor.HJ;
				WJP polylinePath = (WJP)pathMap.Q(edge);
				if (polylinePath != null) {
					graph.YO(edge, polylinePath.J());
				}
				edgeCursor.D();
			}
			// Clearing info here means any later WJP construction or separation test outside this
			// method would see a null context.
			this.info = null;
		}

		/// <summary>
		/// Fills in the offset of every free segment in one group. A null or empty group returns at
		/// once. Fixed segments keep the offset they were created with.
		/// </summary>
		private void AssignOffsets(PF segments, NHP direction)
		{
			if (segments == null || segments.D) {
				return;
			}
			zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			RT root = this.BuildConstraintGraph(graph, segments, direction);
			JT positions = TSP.V();
			YF minLengths = (YF)graph.XJ(MinEdgeLengthKey);
			YF weights = (YF)graph.XJ(EdgeWeightKey);
			// UN.I uses the graph with the registered weights and minimum lengths and fills
			// positions. Each node's result is read back with M as an int.
			UN.I(graph, positions, (UF)weights, (UF)minLengths);
			int rootPosition = positions.M(root);
			OQ cursor = segments.EJ();
			while (cursor.R) {
				IVP segment = (IVP)cursor.VJ;
				if (!segment.RV()) {
					RT node = segment.node;
					int position = positions.M(node);
					// The offset is the distance between the segment node's solved position,
					// measured from the root, and the segment's own projection. For example,
					// position 12, root 3 and projection 5.5 give 3.5, which is kept. A projection
					// of 7.5 gives 1.5, which is below MinimumOffset and becomes 0.
					double distance = position - rootPosition - segment.projection;
					if (distance < 0.0) {
						distance = -distance;
					}
					double offset = distance;
					segment.P(offset >= MinimumOffset ? offset : 0.0);
				}
				cursor.D();
			}
		}

		/// <summary>
		/// Builds the constraint graph for one group and returns its root node. Nodes are grouped
		/// as "track" nodes, one per distinct integer position (the root included), plus one node
		/// per segment and one extra node per segment whose start and end positions differ. Track
		/// nodes are chained in position order, and then pairwise separation constraints are added.
		/// </summary>
		private RT BuildConstraintGraph(zaldaNia.jalsaTro.Algorithms.Graph graph, PF segments, NHP direction)
		{
			YF minLengths = TSP.O();
			graph.HP(MinEdgeLengthKey, minLengths);
			YF weights = TSP.O();
			graph.HP(EdgeWeightKey, weights);
			WT trackNodes = new WT();
			JT trackPositions = TSP.V();
			JLP trackNodeByPosition = new JLP();
			RT root = graph.YJ();
			trackNodes.K(root);
			// The root sits at the rounded-up projection of the origin. The per-segment offsets in
			// AssignOffsets are measured relative to this node's solved position.
			int rootPosition = LLP.I(System.Math.Ceiling(this.Project(0.0, 0.0, direction)));
			trackPositions.D(root, rootPosition);
			trackNodeByPosition.G(rootPosition, root);
			JT segmentPositions = TSP.V();
			OQ cursor = segments.EJ();
			while (cursor.R) {
				IVP segment = (IVP)cursor.VJ;
				double x = segment.M();
				double y = segment.G();
				// The raw projection is stored on the segment, because AssignOffsets subtracts it
				// from the solved position.
				segment.projection = this.Project(x, y, direction);
				double startX = segment.U();
				double startY = segment.L();
				// The start position is the projected midpoint between the segment point and its
				// minimum-offset point from U and L. It is rounded down when FV is true and up
				// otherwise. The end position below, taken toward the maximum-offset point, rounds
				// the other way.
				int startPosition = this.Project((x + startX)/2, (y + startY)/2, direction, !segment.FV());
				RT startNode = null;
				// Fixed segments get no start node and are later tied only to their end node.
				if (!segment.RV()) {
					// Positions are keyed by int in trackNodeByPosition. Segments whose
					// projections round to the same position share one track node, so no two track
					// nodes have equal positions.
					startNode = (RT)trackNodeByPosition.K(startPosition);
					if (startNode == null) {
						startNode = graph.YJ();
						trackNodeByPosition.G(startPosition, startNode);
						trackPositions.D(startNode, startPosition);
						trackNodes.K(startNode);
					}
				}
				double endX = segment.K();
				double endY = segment.Q();
				int endPosition = this.Project((x + endX)/2, (y + endY)/2, direction, segment.FV());
				RT endNode = (RT)trackNodeByPosition.K(endPosition);
				if (endNode == null) {
					endNode = graph.YJ();
					trackNodeByPosition.G(endPosition, endNode);
					trackPositions.D(endNode, endPosition);
					trackNodes.K(endNode);
				}
				// The segment node is recorded at its end position in segmentPositions. DJP later
				// uses that recorded value to decide which of two segments is lower.
				RT segmentNode = graph.YJ();
				segmentPositions.D(segmentNode, endPosition);
				segment.node = segmentNode;
				// A fixed segment is tied rigidly to its end track node. A free segment whose
				// start and end round to the same position is tied rigidly to its start track
				// node.
				if (segment.RV()) {
					WM fixedEdge = graph.QJ(endNode, segmentNode);
					weights.D(fixedEdge, InfiniteWeight);
				} else if (startPosition - endPosition == 0) {
					WM fixedEdge = graph.QJ(startNode, segmentNode);
					weights.D(fixedEdge, InfiniteWeight);
				} else {
					// When the positions differ, a bend node is added. The four edges are reversed
					// depending on which position is greater, so that each edge runs from the
					// lower position to the higher. Only bendEdge and lengthEdge get weights, both
					// 1.
					RT bendNode = graph.YJ();
					int difference = startPosition - endPosition;
					WM bendEdge;
					WM lengthEdge;
					if (difference > 0) {
						graph.QJ(segmentNode, startNode);
						graph.QJ(endNode, bendNode);
						bendEdge = graph.QJ(bendNode, segmentNode);
						lengthEdge = graph.QJ(bendNode, startNode);
					} else {
						graph.QJ(startNode, segmentNode);
						graph.QJ(bendNode, endNode);
						bendEdge = graph.QJ(segmentNode, bendNode);
						lengthEdge = graph.QJ(startNode, bendNode);
					}
					weights.D(bendEdge, 1);
					// The minimum length of lengthEdge is the target offset minus the minimum
					// offset, projected and rounded up, but never more than the start/end gap. For
					// example, a target of 9.2, a minimum of 3 and a gap of 4 give min(7, 4) = 4.
					int maximum = this.Project(segment.F() - segment.minimumOffset, 0.0, direction, true);
					int minLength = System.Math.Min(maximum, System.Math.Abs(difference));
					minLengths.D(lengthEdge, minLength);
					weights.D(lengthEdge, 1);
				}
				cursor.D();
			}
			// Track chaining must come before separation constraints. Both read the same weight
			// and min-length maps, which are registered at the top of this method.
			this.ConnectTrackNodes(graph, trackNodes, trackPositions);
			this.AddSeparationConstraints(segments, graph, minLengths, weights, (UF)segmentPositions);
			return root;
		}
		/// <summary>
		/// Rounds the projection down when roundUp is false and up when it is true, then converts
		/// it to int with LLP.I.
		/// </summary>
		private int Project(double x, double y, NHP direction, bool roundUp)
		{
			double value = this.Project(x, y, direction);
			if (!roundUp) {
				return LLP.I(System.Math.Floor(value));
			}
			return LLP.I(System.Math.Ceiling(value));
		}

		/// <summary>
		/// Feeds the point through direction.I and returns the L component of the result. The two
		/// groups pass directions (1,0) and (-1,0).
		/// </summary>
		private double Project(double x, double y, NHP direction)
		{
			this.point.V(x, y);
			direction.I(this.point, this.point);
			return this.point.L;
		}

		private void ConnectTrackNodes(zaldaNia.jalsaTro.Algorithms.Graph graph, WT nodes, JT positions)
		{
			// Sorts the track node list in place by position using RJP, so that consecutive nodes
			// can be chained from low to high.
			nodes.WJ(new RJP(positions));
			YF minLengths = (YF)graph.XJ(MinEdgeLengthKey);
			YF weights = (YF)graph.XJ(EdgeWeightKey);
			RT previous = null;
			NF cursor = nodes.NV();
			while (cursor.R) {
				RT node = cursor.XJ;
				if (previous != null) {
					WM edge = graph.QJ(previous, node);
					weights.D(edge, InfiniteWeight);
					int nodePosition = positions.M(node);
					int previousPosition = positions.M(previous);
					// Each chain edge gets the exact position gap as its minimum length, with
					// InfiniteWeight. Positions are unique, so every gap is at least 1; for
					// example, positions 3, 5 and 9 give lengths 2 and 4.
					int length = nodePosition - previousPosition;
					minLengths.D(edge, length);
				}
				previous = node;
				cursor.D();
			}
		}

		private void AddSeparationConstraints(PF segments, zaldaNia.jalsaTro.Algorithms.Graph graph, YF minLengths, YF weights, UF positions)
		{
			// BQ.J receives the segment group and a DJP callback, whose Z method adds the
			// constraint for each pair of segments it is given.
			BQ.J(segments, new DJP(this, graph, minLengths, weights, positions));
		}
		/// <summary>
		/// The required spacing is the larger of the two edges' G values taken from info.Z.XU. It
		/// throws if info was already cleared.
		/// </summary>
		private double GetMinimumDistance(IVP first, IVP second)
		{
			KK firstSettings = this.info.Z.XU(first.Z());
			KK secondSettings = this.info.Z.XU(second.Z());
			return System.Math.Max(firstSettings.G, secondSettings.G);
		}

		/// <summary>
		/// Orders objects by their int value in the given position map, ascending. Equal positions
		/// compare as 0.
		/// </summary>
		private sealed class RJP : IComparer
		{
			private readonly JT positions;
			public RJP(JT positions)
			{
				this.positions = positions;
			}
			public int Compare(object o1, object o2)
			{
				int a = this.positions.M(o1);
				int b = this.positions.M(o2);
				if (a < b)
				{
					return -1;
				}
				if (a > b)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Adds separation constraints between two segments into the shared constraint graph,
		/// writing into the same min-length and weight maps. positions is the map of recorded
		/// segment end positions.
		/// </summary>
		private sealed class DJP : BQ.HQ
		{
			private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;
			private readonly YF minLengths;
			private readonly YF weights;
			private readonly UF positions;
			private readonly PVP translater;
			public DJP(PVP translater, zaldaNia.jalsaTro.Algorithms.Graph graph, YF minLengths, YF weights, UF positions)
			{
				this.translater = translater;
				this.graph = graph;
				this.minLengths = minLengths;
				this.weights = weights;
				this.positions = positions;
			}
            public void Z(object first, object second)
            {
                IVP firstSegment = (IVP)first;
                IVP secondSegment = (IVP)second;
                // Two fixed segments cannot move, so no constraint is added between them.
                if (firstSegment.RV() && secondSegment.RV())
                {
                    return;
                }
                RT firstNode = firstSegment.bys();
                RT secondNode = secondSegment.bys();
                int weight;
                // A pair with one fixed segment gets LowWeight; two free segments get HighWeight.
                if (firstSegment.RV() || secondSegment.RV())
                {
                    weight = PVP.LowWeight;
                }
                else
                {
                    weight = PVP.HighWeight;
                }
                // Segments with the same non-null TV object are both tied, with minimum length 0,
                // to one new shared node.
                if (firstSegment.TV() != null && firstSegment.TV() == secondSegment.TV())
                {
                    RT sharedNode = this.graph.YJ();
                    WM firstEdge = this.graph.QJ(firstNode, sharedNode);
                    WM secondEdge = this.graph.QJ(secondNode, sharedNode);
                    this.minLengths.D(firstEdge, 0);
                    this.weights.D(firstEdge, weight);
                    this.minLengths.D(secondEdge, 0);
                    this.weights.D(secondEdge, weight);
                    return;
                }
                // For every other pair, a joint node and an anchor node are both connected to each
                // segment. Which edges get the separation length and weights depends on the case
                // below.
                RT jointNode = this.graph.YJ();
                WM firstJointEdge = this.graph.QJ(firstNode, jointNode);
                WM secondJointEdge = this.graph.QJ(secondNode, jointNode);
                RT anchorNode = this.graph.YJ();
                WM firstAnchorEdge = this.graph.QJ(firstNode, anchorNode);
                WM secondAnchorEdge = this.graph.QJ(secondNode, anchorNode);
                // The minimum distance is rounded up to an int, because the constraint graph holds
                // integer lengths.
                int distance = LLP.I(System.Math.Ceiling(this.translater.GetMinimumDistance(firstSegment, secondSegment)));
                // Same-type segments are ordered by their coordinates. The sum dx+dy is used when
                // O() is true, and dx−dy otherwise. For example, with first at (0,0) and second at
                // (3,1) and O() true, 4 > 0 means the first segment gets the separation length.
                if (firstSegment.S() == secondSegment.S())
                {
                    double dx = secondSegment.M() - firstSegment.M();
                    double dy = secondSegment.G() - firstSegment.G();
                    bool firstBefore;
                    if (firstSegment.O())
                    {
                        firstBefore = dx + dy > 0;
                    }
                    else
                    {
                        firstBefore = dx - dy > 0;
                    }
                    if (firstBefore)
                    {
                        this.minLengths.D(firstJointEdge, distance);
                        this.minLengths.D(secondJointEdge, 0);
                        this.weights.D(secondJointEdge, PVP.LowWeight);
                        this.weights.D(secondAnchorEdge, weight);
                    }
                    else
                    {
                        this.minLengths.D(secondJointEdge, distance);
                        this.minLengths.D(firstJointEdge, 0);
                        this.weights.D(firstJointEdge, PVP.LowWeight);
                        this.weights.D(firstAnchorEdge, weight);
                    }
                    return;
                }
                OF firstLines = firstSegment.NV();
                OF secondLines = secondSegment.NV();
                // When both segments list lines and any line is common to both, the method
                // returns, leaving the new joint and anchor edges without lengths or weights.
                if (!firstLines.D && !secondLines.D)
                {
                    LG iterator = firstLines.MJ();
                    while (iterator.U)
                    {
                        object line = iterator.S();
                        if (secondLines.Contains(line))
                        {
                            return;
                        }
                    }
                }
                // Mixed-type pairs are ordered by their recorded end positions, not by solved
                // ones.
                bool firstIsLower = this.positions.M(firstNode) < this.positions.M(secondNode);
                if (firstIsLower)
                {
                    this.minLengths.D(firstJointEdge, distance);
                    this.minLengths.D(secondJointEdge, 0);
                    this.weights.D(secondJointEdge, PVP.LowWeight);
                    this.weights.D(secondAnchorEdge, PVP.HighWeight);
                }
                else
                {
                    this.minLengths.D(secondJointEdge, distance);
                    this.minLengths.D(firstJointEdge, 0);
                    this.weights.D(firstJointEdge, PVP.LowWeight);
                    this.weights.D(firstAnchorEdge, PVP.HighWeight);
                }
            }
        }

        /// <summary>
        /// Holds the segment list built for one path. Free segments get their maximum offsets
        /// capped by ratio, and suitable neighbours are merged into a VVP.
        /// </summary>
        internal class WJP
		{
			private readonly OF segments;
			private readonly PVP translater;
			internal WJP(PVP translater, GK path, bool isFixed)
			{
				this.translater = translater;
				AQ[] lines = path.CJ();
				PTJ list = new PTJ();
				// Serves as the target offset of every free JVP. For example, a maximum length of
				// 20 gives 10 × √2 ≈ 14.14.
				double maximumOffset = this.translater.J()/2 * PVP.Sqrt2;
				JVP previous = null;
				LG offsets;
				// Fixed paths read their stored offsets in order from path.K. Otherwise an empty
				// list is used, so every offset defaults to 0.
				if (isFixed && path.K != null) {
					offsets = path.K.MJ();
				} else {
					offsets = THP.cdw.MJ();
				}
				for (int i = 0; i < lines.Length - 1; i++) {
					AQ line = lines[i];
					AQ nextLine = lines[i + 1];
					// Consecutive lines that agree under OG.J form no segment and do not use up a
					// stored offset.
					if (OG.J(line) == OG.J(nextLine)) {
						continue;
					}
					JVP current;
					if (isFixed) {
						double offset;
						if (offsets.U) {
							offset = LLP.Z((double?)offsets.S());
						} else {
							offset = 0.0;
						}
						current = JVP.I(line, nextLine, path, i, offset);
					} else {
						current = JVP.I(line, nextLine, path, i, lines.Length - 1, this.translater.info);
						current.J(maximumOffset);
					}
					// A merged pair resets previous to null, so each JVP is merged at most once.
					// For a free pair, the shared middle line is left out of both limits.
					if (this.CanJoin(previous, current)) {
						if (!isFixed) {
							this.LimitOffset(previous, true, false);
							this.LimitOffset(current, false, true);
						}
						list.K(new VVP(previous, current, isFixed));
						previous = null;
					} else if (previous == null) {
						previous = current;
					} else {
						// A free segment that stands alone is capped by both of its lines before
						// it is stored.
						if (!isFixed) {
							this.LimitOffset(previous, true, true);
						}
						list.K(previous);
						previous = current;
					}
				}
				if (previous != null) {
					if (!isFixed) {
						this.LimitOffset(previous, true, true);
					}
					list.K(previous);
				}
				this.segments = list;
			}
			/// <summary>
			/// Merging requires all of the following. The previous segment's second line must be
			/// the same object as the current first line. That shared line must be no longer than
			/// the maximum length, and the two usable offsets must together cover it. The segments
			/// must also differ in both H and FV. For example, with ratio 0.5 and a shared length
			/// of 8, offsets min(5, 12×0.5)=5 and min(4, 6×0.5)=3 sum to 8 and pass.
			/// </summary>
			private bool CanJoin(JVP previous, JVP current)
			{
				if (previous == null) {
					return false;
				}
				if ((object) previous.secondLine != (object) current.firstLine) {
					return false;
				}
				double length = previous.secondLine.HJ();
				double previousOffset = System.Math.Min(previous.V(), previous.firstLine.HJ() * this.translater.I());
				double currentOffset = System.Math.Min(current.V(), current.secondLine.HJ() * this.translater.I());
				if (length > this.translater.J()) {
					return false;
				}
				if (previousOffset + currentOffset < length) {
					return false;
				}
				if (previous.H() == current.H()) {
					return false;
				}
				return previous.FV() != current.FV();
			}
			/// <summary>
			/// Caps the maximum offset at ratio times the shorter of the selected lines. For
			/// example, with ratio 0.25, lines of 40 and 12, and an old maximum of 5, the result is
			/// min(3, 5) = 3.
			/// </summary>
			private void LimitOffset(JVP segment, bool useFirstLine, bool useSecondLine)
			{
				double length = System.Double.MaxValue;
				if (useFirstLine) {
					length = segment.firstLine.HJ();
				}
				if (useSecondLine) {
					double secondLength = segment.secondLine.HJ();
					length = System.Math.Min(length, secondLength);
				}
				double limit = this.translater.I() * length;
				segment.I(System.Math.Min(limit, segment.V()));
			}
			public virtual OF I()
			{
				return this.segments;
			}
			/// <summary>
			/// Collects the DV points of every segment in order with IV. A path with no segments
			/// yields an empty list.
			/// </summary>
			public virtual PF J()
			{
				PF points = new PF();
				if (this.segments != null && !this.segments.D) {
					LG iterator = this.segments.MJ();
					while (iterator.U) {
						IVP segment = (IVP) iterator.S();
						points.IV(segment.DV());
					}
				}
				return points;
			}
		}

		/// <summary>
		/// A path segment with a point, a type and four distances. minimumOffset and maximumOffset
		/// bound the solver, offset is the chosen result, and targetOffset is the preferred value.
		/// The accessor overloads pair up unevenly: P() reads the minimum, but P(double) sets the
		/// offset. V() reads the maximum, but V(double) sets the minimum.
		/// </summary>
		public abstract class IVP : YQ
		{
			/// <summary>
			/// The type code picks the offset sign on each axis. FV (types 1 and 3) means x
			/// decreases and H (types 0 and 1) means y decreases. O() is true for types 1 and 2.
			/// </summary>
			public const sbyte byi = 0;
			public const sbyte byj = 1;
			public const sbyte byk = 2;
			public const sbyte byl = 3;
			private readonly sbyte type;
			private readonly WM edge;
			private readonly double x;
			private readonly double y;
			private bool isFixed;
			/// <summary>
			/// Set during graph building and read back after solving; the node field holds this
			/// segment's constraint node.
			/// </summary>
			internal double projection;
			internal RT node;
			internal double minimumOffset;
			private double maximumOffset;
			private double offset;
			private double targetOffset;
			public abstract PF DV();
			public abstract DQ T
			{
				get;
			}
			protected IVP(WM edge, double x, double y, sbyte type)
			{
				this.edge = edge;
				this.x = x;
				this.y = y;
				this.type = type;
			}
			public virtual sbyte S()
			{
				return this.type;
			}

			public virtual bool FV()
			{
				return this.type == 1 || this.type == 3;
			}

			public virtual bool H()
			{
				return this.type == 0 || this.type == 1;
			}

			public virtual bool O()
			{
				return this.type == 1 || this.type == 2;
			}

			public virtual WM Z()
			{
				return this.edge;
			}

			public virtual double M()
			{
				return this.x;
			}

			public virtual double G()
			{
				return this.y;
			}

			/// <summary>
			/// U and L give the point moved by minimumOffset, and K and Q the point moved by
			/// maximumOffset. Each one subtracts along an axis when FV (for x) or H (for y) is
			/// true.
			/// </summary>
			public virtual double U()
			{
				if (this.FV()) {
					return this.x - this.minimumOffset;
				}
				return this.x + this.minimumOffset;
			}

			public virtual double L()
			{
				if (this.H()) {
					return this.y - this.minimumOffset;
				}
				return this.y + this.minimumOffset;
			}

			public virtual double K()
			{
				if (this.FV()) {
					return this.x - this.maximumOffset;
				}
				return this.x + this.maximumOffset;
			}

			public virtual double Q()
			{
				if (this.H()) {
					return this.y - this.maximumOffset;
				}
				return this.y + this.maximumOffset;
			}

			protected virtual double P()
			{
				return this.minimumOffset;
			}

			protected virtual void V(double value)
			{
				this.minimumOffset = value;
			}

			protected internal virtual double V()
			{
				return this.maximumOffset;
			}

			protected internal virtual void I(double value)
			{
				this.maximumOffset = value;
			}

			public virtual double J()
			{
				return this.offset;
			}
			public virtual void P(double value)
			{
				this.offset = value;
			}

			public virtual double F()
			{
				return this.targetOffset;
			}

			public virtual void J(double value)
			{
				this.targetOffset = value;
			}

			/// <summary>
			/// The base returns null for TV and an empty list for NV. A segment therefore shares no
			/// TV object and no lines unless a subclass overrides these.
			/// </summary>
			public virtual object TV()
			{
				return null;
			}

			public virtual OF NV()
			{
				return THP.cdw;
			}

			public virtual bool RV()
			{
				return this.isFixed;
			}

			protected virtual void I(bool value)
			{
				this.isFixed = value;
			}
			public static sbyte I(AQ first, AQ second)
			{
				bool above = System.Math.Min(second.W.J, second.IJ.J) + 1e-6 < first.W.J;
				bool left = System.Math.Min(first.W.I, first.IJ.I) + 1e-6 < second.W.I;
				if (above) {
					if (left) {
						return 1;
					}
					return 0;
				}
				if (left) {
					return 3;
				}
				return 2;
			}
		}

		public class JVP : IVP
		{
			private GK path;
			internal readonly AQ firstLine;
			internal readonly AQ secondLine;
			private int index;
			private object sharedLine;
			private OF lines;
			private DQ bounds;
			/// <summary>
			/// lines collects the non-null CE values of this path index and the next. When both are
			/// null, it is the shared empty THP.cdw list, which is never added to. The TV value is
			/// the second CE even when that is null.
			/// </summary>
			internal JVP(AQ firstLine, AQ secondLine, GK path, int index, double x, double y, sbyte type, bool isFixed) : base(path.D, x, y, type)
			{
				this.path = path;
				this.firstLine = firstLine;
				this.secondLine = secondLine;
				this.index = index;
				this.I(isFixed);
				CE first = path.JJ(index).CJ;
				CE second = path.JJ(index + 1).CJ;
				this.sharedLine = second;
				if (first == null && second == null) {
					this.lines = THP.cdw;
				} else {
					this.lines = new PTJ();
				}
				if (first != null) {
					this.lines.K(first);
				}
				if (second != null) {
					this.lines.K(second);
				}
			}
			/// <summary>
			/// A free segment, whose maximum offset comes from line lengths, end-node spacing and
			/// the path's boxes.
			/// </summary>
			public static JVP I(AQ firstLine, AQ secondLine, GK path, int index, int lineCount, WG context)
			{
				JVP segment = JVP.Create(firstLine, secondLine, path, index, false);
				segment.I(segment.GetMaximumOffset(lineCount, context));
				return segment;
			}
			/// <summary>
			/// A fixed segment. Offset, minimum and maximum all equal the stored value, so its
			/// corner points stay as they were.
			/// </summary>
			public static JVP I(AQ firstLine, AQ secondLine, GK path, int index, double offset)
			{
				JVP segment = JVP.Create(firstLine, secondLine, path, index, true);
				segment.P(offset);
				segment.V(offset);
				segment.I(offset);
				return segment;
			}
			/// <summary>
			/// The point takes x from the line chosen by OG.V and y from the line chosen by OG.J.
			/// The type comes from IVP.I applied to those two lines.
			/// </summary>
			private static JVP Create(AQ firstLine, AQ secondLine, GK path, int index, bool isFixed)
			{
				AQ horizontalLine = OG.J(firstLine) ? firstLine : secondLine;
				AQ verticalLine = OG.V(firstLine) ? firstLine : secondLine;
				double x = verticalLine.W.I;
				double y = horizontalLine.W.J;
				sbyte type = IVP.I(horizontalLine, verticalLine);
				return new JVP(firstLine, secondLine, path, index, x, y, type, isFixed);
			}
			public override object TV()
			{
				return this.sharedLine;
			}

			public override OF NV()
			{
				return this.lines;
			}
			/// <summary>
			/// A square whose side is the maximum offset, extended from the point toward negative x
			/// when FV is true and toward negative y when H is true.
			/// </summary>
			private DQ CreateBounds()
			{
				double size = this.V();
				return new DQ(this.M() - (this.FV() ? size : 0), this.G() - (this.H() ? size : 0), size, size);
			}
			/// <summary>
			/// The bounds are cached on first read. Later changes to the maximum offset, for
			/// example from LimitOffset, do not update them.
			/// </summary>
			public override DQ T
			{
				get
				{
					if (this.bounds == null) {
						this.bounds = this.CreateBounds();
					}
					return this.bounds;
				}
			}
			/// <summary>
			/// Starts from the lengths of both lines. The first line of the path is shortened by
			/// the spacing at the edge's R end plus one inset side; the last line is shortened
			/// likewise at the D end. Each is clamped at 0. The smaller length is then capped by
			/// distances to the path boxes Q[index] and S[index].
			/// </summary>
			private double GetMaximumOffset(int lineCount, WG context)
			{
				double firstLength = this.firstLine.HJ();
				if (this.index == 0) {
					MSJ insets = MSJ.S(context.H, this.Z().R);
					// Spacing is the larger of the edge's own setting and the global FU. The inset
					// side is picked by the signs of UJ and SJ, mirrored at the other end. For
					// example, a line of 30, spacing 5 and inset 10 leave 15.
					double distance = System.Math.Max(context.Z.XU(this.Z()).Q, context.Z.FU);
					if (this.firstLine.UJ > 1e-6) {
						distance += insets.H;
					} else if (this.firstLine.UJ < -1e-6) {
						distance += insets.P;
					} else if (this.firstLine.SJ > 1e-6) {
						distance += insets.O;
					} else {
						distance += insets.V;
					}
					firstLength = System.Math.Max(0, firstLength - distance);
				}
				double secondLength = this.secondLine.HJ();
				if (this.index == lineCount - 1) {
					MSJ insets = MSJ.S(context.H, this.Z().D);
					double distance = System.Math.Max(context.Z.XU(this.Z()).K, context.Z.FU);
					if (this.secondLine.UJ > 1e-6) {
						distance += insets.P;
					} else if (this.secondLine.UJ < -1e-6) {
						distance += insets.H;
					} else if (this.secondLine.SJ > 1e-6) {
						distance += insets.V;
					} else {
						distance += insets.O;
					}
					secondLength = System.Math.Max(0, secondLength - distance);
				}
				// Each box caps the result twice: by the distance to the side selected by H (or
				// FV), and by the sum of the distance to the opposite side and the gap on the
				// other axis.
				double result = System.Math.Min(firstLength, secondLength);
				EG firstBox = this.path.Q[this.index];
				EG secondBox = this.path.S[this.index];
				if (firstBox != null) {
					double toTop = System.Math.Abs(this.G() - firstBox.IJ);
					double toBottom = System.Math.Abs(this.G() - firstBox.VJ);
					double remainingVertical;
					if (this.H()) {
						result = System.Math.Min(result, toTop);
						remainingVertical = toBottom;
					} else {
						result = System.Math.Min(result, toBottom);
						remainingVertical = toTop;
					}
					double horizontal;
					if (this.FV()) {
						horizontal = System.Math.Abs(this.M() - firstBox.W);
					} else {
						horizontal = System.Math.Abs(this.M() - firstBox.JJ);
					}
					result = System.Math.Min(result, horizontal + remainingVertical);
				}
				if (secondBox != null) {
					double toLeft = System.Math.Abs(this.M() - secondBox.W);
					double toRight = System.Math.Abs(this.M() - secondBox.JJ);
					double remainingHorizontal;
					if (this.FV()) {
						result = System.Math.Min(result, toLeft);
						remainingHorizontal = toRight;
					} else {
						result = System.Math.Min(result, toRight);
						remainingHorizontal = toLeft;
					}
					double vertical;
					if (this.H()) {
						vertical = System.Math.Abs(this.G() - secondBox.IJ);
					} else {
						vertical = System.Math.Abs(this.G() - secondBox.VJ);
					}
					result = System.Math.Min(result, vertical + remainingHorizontal);
				}
				return result;
			}
			/// <summary>
			/// A zero offset yields only the point itself. Otherwise two points are produced, each
			/// moved by the offset along one axis using the FV/H signs, in an order set by
			/// OG.V(firstLine). For example, (10,20), offset 3, H true and FV false give (10,17)
			/// and (13,20).
			/// </summary>
			public override PF DV()
			{
				PF points = new PF();
				double x = this.M();
				double y = this.G();
				double offset = this.J();
				if (offset < 1e-6) {
					points.K(new FQ(x, y));
					return points;
				}
				double verticalX = x;
				double verticalY = this.H() ? y - offset : y + offset;
				double horizontalX = this.FV() ? x - offset : x + offset;
				double horizontalY = y;
				if (OG.V(this.firstLine)) {
					points.K(new FQ(verticalX, verticalY));
					points.K(new FQ(horizontalX, horizontalY));
				} else {
					points.K(new FQ(horizontalX, horizontalY));
					points.K(new FQ(verticalX, verticalY));
				}
				return points;
			}
		}
		/// <summary>
		/// Merges two JVPs that share a middle line into one segment. It uses the first JVP's edge,
		/// point and type, and its offset slides along the shared line.
		/// </summary>
		public class VVP : IVP
		{
			private JVP first;
			private JVP second;
			private DQ bounds;
			public VVP(JVP first, JVP second, bool isFixed) : base(first.Z(), first.M(), first.G(), first.S())
			{
				this.first = first;
				this.second = second;
				this.I(isFixed);
				AQ line = first.secondLine;
				double length = line.HJ();
				// The minimum is the shared length minus the second JVP's maximum, and the maximum
				// is the first's. The target is half the line, clamped into that range. For
				// example, a length of 8 with maxima 6 and 3 gives a range of 5..6 and a target of
				// 5.
				double minimum = length - second.V();
				this.V(minimum);
				double maximum = first.V();
				this.I(maximum);
				double extent = maximum - minimum;
				double half = length / 2;
				this.J(System.Math.Max(minimum, System.Math.Min(maximum, half)));
				// Unlike JVP, the bounds are computed once here, when the segment is created. They
				// span the shared line plus the slack between the minimum and maximum offsets.
				if (OG.J(line)) {
					double left = System.Math.Min(line.W.P, line.IJ.P);
					if (this.H()) {
						this.bounds = new DQ(left, this.G() - maximum, length, length + extent);
					} else {
						this.bounds = new DQ(left, this.G() - length + minimum, length, length + extent);
					}
				} else {
					double top = System.Math.Min(line.W.O, line.IJ.O);
					if (this.FV()) {
						this.bounds = new DQ(this.M() - maximum, top, length + extent, length);
					} else {
						this.bounds = new DQ(this.M() - length + minimum, top, length + extent, length);
					}
				}
			}
			public override DQ T
			{
				get
				{
					return this.bounds;
				}
			}
			public override object TV()
			{
				return this.first.TV();
			}

			/// <summary>
			/// Returns one side's list directly when the other is empty, and otherwise a new list
			/// holding both.
			/// </summary>
			public override OF NV()
			{
				OF firstLines = this.first.NV();
				OF secondLines = this.second.NV();
				if (firstLines.D) {
					return secondLines;
				}
				if (secondLines.D) {
					return firstLines;
				}
				PTJ lines = new PTJ(firstLines.Count + secondLines.Count);
				lines.G(firstLines);
				lines.G(secondLines);
				return lines;
			}
			public override PF DV()
			{
				PF points = new PF();
				double offset = this.J();
				double x = this.M();
				double y = this.G();
				AQ line = this.first.secondLine;
				// remaining is the offset minus the shared length, so it is zero or negative when
				// the offset fits the line. For example, with an offset of 5, a length of 8 and H
				// true, the points are (x, y−5) and (second.x, y+3).
				double remaining = offset - line.HJ();
				if (OG.J(line)) {
					points.K(new FQ(x, y + (this.H() ? -offset : offset)));
					points.K(new FQ(this.second.M(), y + (this.H() ? -remaining : remaining)));
				} else {
					points.K(new FQ(x + (this.FV() ? -offset : offset), y));
					points.K(new FQ(x + (this.FV() ? -remaining : remaining), this.second.G()));
				}
				return points;
			}
		}
	}
}
