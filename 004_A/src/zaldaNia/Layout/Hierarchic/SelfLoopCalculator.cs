/*
 * Routes self loops, edges that start and end at the same node, as orthogonal or octilinear paths
 * around that node. The CalculateSelfLoops overloads fill pooled SelfLoopEdgeInfo records with
 * each loop's end sides and a signed shape code, which can follow the winding of the edge's
 * existing route. CalculatePaths then shifts into the frame of the node's grid reference and
 * builds one FrontierPacker per side from optional border lines. ReserveSpace adds an item on
 * every side a loop passes, the packers are compacted, and the packed positions become bend
 * points. The layout data provider must be set before any paths are computed.
 */
using System;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// This class calculates routes for self loops around nodes. Self loops are edges that 
	/// have the same source and target node.
	/// </summary>
	public class SelfLoopCalculator 
	{
		// Port constraint side constants
        private const int NORTH = 0;
        /// <summary>
        /// Sides are numbered clockwise from the top, so (side + 1) &amp; 3 is the next side
        /// clockwise and (side - 1) &amp; 3 the next counterclockwise. Because + and - bind tighter
        /// than &amp;, the code writes these as side + 1 &amp; 3. For NORTH, 0 - 1 &amp; 3 is -1
        /// &amp; 3 = 3, which is WEST.
        /// </summary>
        private const int EAST = 1;
        private const int SOUTH = 2;
        private const int WEST = 3;

        
		/// <summary>
		/// Sqrt(2) caching
		/// </summary>
		private static readonly double SQRT2 = Math.Sqrt(2);

        /// <summary>
        /// Specifies the minimal distance an edge must keep to nodes that is as close as possible to this layers nodes.
        /// </summary>             
        public static readonly NodeDpKey<double> MinimumNodeDistanceDpKey = new NodeDpKey<double>(typeof(SelfLoopCalculator), "MinimumNodeDistanceDpKey");
        
        /// <summary>
        /// Specifies whether or not the edge should be have only ocilinear segments.
        /// </summary>
        public static readonly EdgeDpKey<bool> OctilinearEdgesDpKey = new EdgeDpKey<bool>(typeof(SelfLoopCalculator), "OctilinearEdgesDpKey");
        /// <summary>
        /// This specifies a minimal distance that the second to last segment of an edge must cover.
        /// </summary>
        public static readonly EdgeDpKey<double> MinimumOctilinearSegmentLengthDpKey = new EdgeDpKey<double>(typeof(SelfLoopCalculator), "MinimumOctilinearSegmentLengthDpKey");
        /// <summary>
        /// This specifies a minimal distance that the first segment of an edge must cover.
        /// </summary>
        public static readonly EdgeDpKey<double> MinimumFirstSegmentLengthDpKey = new EdgeDpKey<double>(typeof(SelfLoopCalculator), "MinimumFirstSegmentLengthDpKey");
        /// <summary>
        /// This specifies a minimal distance that the last segment of an edge must cover.
        /// </summary>
        public static readonly EdgeDpKey<double> MinimumLastSegmentLengthDpKey = new EdgeDpKey<double>(typeof(SelfLoopCalculator), "MinimumLastSegmentLengthDpKey");
        /// <summary>
        /// This specifies a minimal distance that the edge must keep to other edges.
        /// </summary>
        public static readonly EdgeDpKey<double> MinimumEdgeDistanceDpKey = new EdgeDpKey<double>(typeof(SelfLoopCalculator), "MinimumEdgeDistanceDpKey");
        /// <summary>
        /// Per-edge thickness read by GetThickness, which falls back to 1.0 when no provider is
        /// registered. ReserveSpace passes it to each packer item and lengthens the minimum
        /// octilinear segment by tan(pi/8) times it.
        /// </summary>
        internal static readonly EdgeDpKey<double> ThicknessKey = new EdgeDpKey<double>(typeof(SelfLoopCalculator), "ThicknessDpKey");

        /// <summary>
        /// Stores data associated to a single edge.
        /// </summary>
        internal sealed class SelfLoopEdgeInfo
        {
            internal Edge Edge; // the edge associated to this data
            /// <summary>
            /// Side indices use the NORTH/EAST/SOUTH/WEST constants and must be filled before Code,
            /// because ComputeSelfLoopSideCode derives the code from both sides.
            /// </summary>
            internal int SourceSide; // the source side
            internal int TargetSide; // the target side
            /// <summary>
            /// When true, ComputeSelfLoopSideCode returns the plain side difference and does not
            /// inspect the edge's current route.
            /// </summary>
            internal bool Flipped;
            /// <summary>
            /// Signed shape in -4..4. 0 stays on one side; 1 and 3 turn one corner; 2 and -2 reach
            /// the opposite side through the next side clockwise or counterclockwise; -1 and -3 go
            /// the long way past three corners; 4 and -4 circle all four sides back to the starting
            /// side.
            /// </summary>
            internal int Code; // specifies the shape of the self-loop
            internal PortConstraint SourceConstraint;
            internal PortConstraint TargetConstraint;
        }

        /// <summary>
        /// Pool of SelfLoopEdgeInfo objects kept across calls and only ever grown. Each call
        /// refills entries 0 to count - 1. Entries beyond count keep data from an earlier node but
        /// are not read in that call.
        /// </summary>
        private readonly IList<object> edges = new ObjectArrayList(MEMORY_HINT);
        /// <summary>
        /// Typed copy of the pool made at the start of CalculatePaths. ReserveSpace and the bend
        /// point loop both read it by index, so it must be refreshed after the pool has been
        /// filled.
        /// </summary>
        private SelfLoopEdgeInfo[] array;
        /// <summary>
        /// Fallbacks used when the graph has no provider for the matching key. The first and last
        /// segment minimums both start from the constructor's first value.
        /// </summary>
        private double minFirstSegmentLength;
        private double minLastSegmentLength;
        private double minEdgeDistance;
        /// <summary>
        /// Must be set before CalculatePaths runs, because it reads the node's data and halo
        /// through this provider; ReserveSpace also hands it to label measuring.
        /// </summary>
        private ILayoutDataProvider layoutDataProvider;
        /// <summary>
        /// Orientation and mirror mask are only used to ask the node's layout descriptor for its
        /// grid reference point.
        /// </summary>
        private sbyte orientation;
        private int mirrorMask;
        /// <summary>
        /// Passed on to HasIncrementalHint when deciding whether a loop is flipped.
        /// </summary>
        private bool routeFromScratch;
        private const int MEMORY_HINT = 60;

        /// <summary>
		/// Creates a new instance
		/// </summary>
		public SelfLoopCalculator(double minFirstSegmentLength, double minEdgeDistance) 
		{
			// The initial array size matches the pool's capacity hint. CalculatePaths reassigns
			// this field from a copy of the pool before each use.
			array = new SelfLoopEdgeInfo[MEMORY_HINT];
			this.minEdgeDistance = minEdgeDistance;
			// A single constructor value seeds both the first and the last segment minimum.
			// Per-edge values come from MinimumFirstSegmentLengthDpKey and
			// MinimumLastSegmentLengthDpKey when those providers are present.
			this.minFirstSegmentLength = minLastSegmentLength = minFirstSegmentLength;
		}

		/// <summary>
		/// Calculates all self loops for a given node.
		/// </summary>
		/// <param name="graph">Must be provided in order to access the data providers</param>
		/// <param name="node">The node who's outgoing self loops to calculate</param>
		/// <param name="sourcePortConstraints">Specifies the source port constraints</param>
		/// <param name="targetPortConstraints">Specifies the target port constraints</param>
		public virtual void  CalculateSelfLoops(LayoutGraph graph, Node node, IDataProvider sourcePortConstraints, IDataProvider targetPortConstraints)
		{
			// search self loops
			int count = 0;
			// Only outgoing edges are walked. A self loop is both outgoing and incoming at its
			// node, so this visits each loop once.
			for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				if (edge.SelfLoop)
				{
					SelfLoopEdgeInfo d;
          // The count-th pooled record is reused when the pool already has one; otherwise a new
          // record is appended. The pool therefore never shrinks, and a node with no more loops
          // than an earlier node needs no new records.
          if (this.edges.Count > count)
					{
            d = (SelfLoopEdgeInfo)this.edges[count];
					}
					else
					{
						d = new SelfLoopEdgeInfo();
						this.edges.Add(d);
					}
					d.Edge = edge;
					// Both sides must be set before GetSelfLoopCode, which reads SourceSide,
					// TargetSide and Flipped from d. The trailing argument is 3 for the source end
					// and 0 for the target end.
					d.SourceSide = HierarchicEdgeRouter.GetSideIndex((PortConstraint) sourcePortConstraints.Get(edge), 3);
					d.TargetSide = HierarchicEdgeRouter.GetSideIndex((PortConstraint) targetPortConstraints.Get(edge), 0);
					// The hint provider is looked up from the graph for every loop found. A
					// flipped loop keeps the plain side difference as its shape.
					d.Flipped = HierarchicSelfLoopRouter.HasIncrementalHint(edge, routeFromScratch, graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey));
					d.Code = GetSelfLoopCode(d, graph);
					++count;
				}
			}
			// compute paths for all self loops
			if (count > 0) CalculatePaths(graph, node, count, null, EdgeLabelPlacer.GetInstance(graph), GridSnapper.GetInstance(graph));
		}

        /// <summary>
        /// Calculates all self loops for the given node.
        /// </summary>
        /// <param name="graph">Must be provided in order to access the data providers</param>
        /// <param name="node">The node who's outgoing self loops to calculate</param>
        /// <param name="selfLoops">A list of the self-loop edges</param>
        /// <param name="sourcePortConstraints">Specifies the source port constraints</param>
        /// <param name="targetPortConstraints">Specifies the target port constraints</param>
        public virtual void CalculateSelfLoops(LayoutGraph graph, Node node, YList selfLoops, IDataProvider sourcePortConstraints, IDataProvider targetPortConstraints)
        {
            // Delegates to the list-cell overload, starting at the list's first cell, with no
            // border lines and no precomputed records. Every loop's sides and code are therefore
            // computed there.
            CalculateSelfLoops(graph, node, selfLoops.FirstCell, sourcePortConstraints, targetPortConstraints, null, EdgeLabelPlacer.GetInstance(graph), GridSnapper.GetInstance(graph), graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey), null);
        }

		/// <summary>
		/// Calculates all self loops contained in the given list cells.
		/// </summary>
		/// <param name="incrementalHints">Provides incremental hints to possibly change the behavior of the algorithm.
		/// Can be <c>null</c>.</param>
		internal virtual void  CalculateSelfLoops(LayoutGraph graph, Node node, ListCell cell, IDataProvider sourcePortConstraints, IDataProvider targetPortConstraints, BorderLine[] borders, EdgeLabelPlacer elSupport, GridSnapper gridSupport, IDataProvider incrementalHints, IDataProvider edge2EdgeInfo)
		{
			// search self loops
			int count = 0;
			// The list may hold other edges. Only cells whose edge is a self loop are counted and
			// routed, in list order.
			for (; cell != null; cell = cell.Succ())
			{
        Edge edge = (Edge)cell.Info;
				if (edge.SelfLoop)
				{
					SelfLoopEdgeInfo d;
          if (this.edges.Count > count)
					{
            d = (SelfLoopEdgeInfo)this.edges[count];
					}
					else
					{
						d = new SelfLoopEdgeInfo();
						this.edges.Add(d);
					}
					d.Edge = edge;
					// A record supplied by edge2EdgeInfo wins over the port constraints. Its
					// sides, flip flag and code are copied into the pooled record, so routing
					// below leaves the supplied record as it was.
					SelfLoopEdgeInfo known = edge2EdgeInfo != null ? (SelfLoopEdgeInfo) edge2EdgeInfo.Get(edge) : null;
					if (known != null)
					{
						d.SourceSide = known.SourceSide;
						d.TargetSide = known.TargetSide;
						d.Flipped = known.Flipped;
						d.Code = known.Code;
					}
					else
					{
						// A missing constraint provider puts that end on WEST. With both providers
						// missing, the base shape is (4 + 3 - 3) % 4 = 0, a same-side loop, which
						// the route test may still turn into 4 or -4.
						d.SourceSide = sourcePortConstraints == null ? WEST : HierarchicEdgeRouter.GetSideIndex((PortConstraint) sourcePortConstraints.Get(edge), 3);
						d.TargetSide = targetPortConstraints == null ? WEST : HierarchicEdgeRouter.GetSideIndex((PortConstraint) targetPortConstraints.Get(edge), 0);
						d.Flipped = HierarchicSelfLoopRouter.HasIncrementalHint(edge, routeFromScratch, incrementalHints);
						d.Code = GetSelfLoopCode(d, graph);
					}
					++count;
				}
			}
			// compute paths for all self loops
			if (count > 0) CalculatePaths(graph, node, count, borders, elSupport, gridSupport);
		}

		private static int GetSelfLoopCode(SelfLoopEdgeInfo info, LayoutGraph graph)
		{
			// Reads the sides and the flip flag from the record, so all three must be filled
			// before this is called.
			return ComputeSelfLoopSideCode(info.Edge, info.SourceSide, info.TargetSide, info.Flipped, graph);
		}

		internal static int ComputeSelfLoopSideCode(Edge edge, int sourceSide, int targetSide, bool flipped, LayoutGraph graph)
		{
			// Base shape is the number of clockwise steps from the source side to the target side.
			// NORTH (0) to WEST (3) gives (4 + 3 - 0) % 4 = 3; EAST (1) to NORTH (0) gives (4 + 0
			// - 1) % 4 = 3. Adding 4 keeps the dividend non-negative, so the result stays in 0..3.
			int generatedSelfLoopShape = ((4 + targetSide - sourceSide) % 4);
			// A flipped loop ignores its current route and keeps the base shape, so a same-side
			// loop is never turned into 4 or -4 here.
			if (flipped)
			{
				return generatedSelfLoopShape;
			}
			// The current route is clipped to the inflated bounds around the source node, so only
			// the part outside them is tested.
			YRectangle nodeLayout = HierarchicSelfLoopRouter.InflateRectangle(HierarchicSelfLoopRouter.GetGroupBounds(edge.Source, graph));
			YPointPath spline = LayoutGraphUtilities.ClipPathOnBounds(HierarchicSelfLoopRouter.GetEdgePath(edge, graph), nodeLayout, nodeLayout);
			// If nothing of the route remains outside the bounds, there is nothing to test and the
			// base shape is returned.
			if (spline.Length() == 0)
			{
				return generatedSelfLoopShape;
			}
            
			YPoint center = new YPoint(nodeLayout.X + nodeLayout.Width*0.5, nodeLayout.Y + nodeLayout.Height*0.5); // the center of the node
			// Every case keeps the base step count and only picks the way round. It does so by
			// checking whether the clipped route, closed by a straight chord from its last point
			// back to its first, encloses a test point.
			switch (generatedSelfLoopShape)
			{
				case 0:
					// For a same-side loop, an odd count on the ray from the center through the
					// source side means the closed route holds the center. The loop is then
					// treated as circling the node and becomes 4 or -4; an even count keeps 0.
					if (HasOddCrossings(center, spline, sourceSide))
					{
						YPoint start = spline.First; // the start of the edge
						YPoint end = spline.Last; // the end of the edge
                        
						// The sign follows the order of the two ends in the clockwise direction of
						// the side. On NORTH a start right of the end gives 4, on EAST a start
						// below the end, on SOUTH a start left of the end, and on WEST a start
						// above the end.
						switch (sourceSide)
						{
							case NORTH:
							    return (start.X > end.X) ? 4 : -4;
							case EAST:
                                return (start.Y > end.Y) ? 4 : -4;
							case SOUTH:
                                return (start.X > end.X) ? -4 : 4;
							case WEST:
                                return (start.Y > end.Y) ? -4 : 4;
						}
						return HasOddCrossings(center, spline, sourceSide) ? -1 : 1;
					}
					return 0;
				// For one clockwise step, an odd count means the closed route holds the center,
				// which selects -1: the route that goes counterclockwise past three corners. An
				// even count keeps the direct corner route 1. Case 3 is decided the same way, with
				// -3 going clockwise.
				case 1:
					if (!HasOddCrossings(center, spline, sourceSide))
					{
              return 1;
					}
					return -1;
				case 2: // test for C-shapes
					// For opposite sides the test point is the midpoint of the side
					// counterclockwise of the source. EAST uses the top midpoint, SOUTH the right,
					// WEST the bottom and NORTH the left.
					YPoint centerOfSide; // the center of some side of the node
					switch (sourceSide)
					{
						case EAST:   centerOfSide = new YPoint(nodeLayout.X + nodeLayout.Width * 0.5, nodeLayout.Y);
							break;
						case SOUTH:  centerOfSide = new YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y + nodeLayout.Height * 0.5);
							break;
						case WEST:   centerOfSide = new YPoint(nodeLayout.X + nodeLayout.Width * 0.5, nodeLayout.Y + nodeLayout.Height);
							break;
						case NORTH:
                        default:
                            centerOfSide = new YPoint(nodeLayout.X, nodeLayout.Y + nodeLayout.Height * 0.5);
                            break;
					}
					// The ray leaves that midpoint outward through the same side, (sourceSide + 3)
					// % 4. An odd count means the route passed that side, which is the middle side
					// of -2. Example: source EAST with odd crossings above the top midpoint gives
					// -2, whose middle side is (1 - 1) & 3 = NORTH.
					if (!HasOddCrossings(centerOfSide, spline, (sourceSide + 3) % 4))
					{
					  return 2;
					}
					return -2;
				case 3:
					if (!HasOddCrossings(center, spline, sourceSide))
					{
              return 3;
					}
					return -3;
				default:
					return generatedSelfLoopShape;
			}
		}

		/// <summary>
		/// Even-odd ray test. It counts how often the closed polygon through the path's points
		/// crosses a ray from point toward side, and reports whether that count is odd. Side 0
		/// points toward negative y, 1 toward positive x, 2 toward positive y and 3 toward negative
		/// x, matching the side constants.
		/// </summary>
		private static bool HasOddCrossings(YPoint point, YPointPath path, int side)
		{
			int crossings = 0;
			// Starting previous at the last point makes the first segment run from the last point
			// back to the first, which closes the polygon.
			YPoint previous = path.Last;
			for (IPointCursor cursor = path.Points(); cursor.Ok; previous = cursor.Point, cursor.Next())
			{
				YPoint lastPoint = cursor.Point;
				var segmentLine = new AffineLine(previous, lastPoint);
				double sourceX = previous.X;
				double sourceY = previous.Y;
				double targetX = lastPoint.X;
				double targetY = lastPoint.Y;
				double testX = point.X;
				double testY = point.Y;
				switch (side)
				{
					case 0:
						// A segment counts only if it spans testX under a half-open rule. With
						// testX = 5 and segments from x 2 to 5 and from 5 to 8, the first counts
						// (2 < 5 and 5 >= 5) and the second does not (5 < 5 fails). A path passing
						// through a vertex on the ray therefore counts once, while one that
						// touches the ray and turns back counts twice.
						if ((sourceX < targetX && sourceX < testX && targetX >= testX) || (sourceX > targetX && sourceX >= testX && targetX < testX))
						{
							// The crossing with the upward ray counts only when it lies above the
							// point, at a smaller y. A null crossing adds nothing.
							var ray = new AffineLine(point, new YVector(0, -1));
							var crossing = AffineLine.GetCrossing(segmentLine, ray);
							if (crossing != null && testY > crossing.Y)
							{
								crossings++;
							}
						}
						break;
					case 1:
						if ((sourceY > targetY && sourceY > testY && targetY <= testY) || (sourceY < targetY && sourceY <= testY && targetY > testY))
						{
							var ray = new AffineLine(point, new YVector(1, 0));
							var crossing = AffineLine.GetCrossing(segmentLine, ray);
							if (crossing != null && testX < crossing.X)
							{
								crossings++;
							}
						}
						break;
					case 2:
						if ((sourceX > targetX && sourceX > testX && targetX <= testX) || (sourceX < targetX && sourceX <= testX && targetX > testX))
						{
							var ray = new AffineLine(point, new YVector(0, 1));
							var crossing = AffineLine.GetCrossing(segmentLine, ray);
							if (crossing != null && testY < crossing.Y)
							{
								crossings++;
							}
						}
						break;
					case 3:
						if ((sourceY < targetY && sourceY < testY && targetY >= testY) || (sourceY > targetY && sourceY >= testY && targetY < testY))
						{
							var ray = new AffineLine(point, new YVector(-1, 0));
							var crossing = AffineLine.GetCrossing(segmentLine, ray);
							if (crossing != null && testX > crossing.X)
							{
								crossings++;
							}
						}
						break;
				}
			}
			// An odd count means the point lies inside the closed polygon.
			return ((crossings % 2) != 0);
		}

		/// <summary>
		/// Handles the first count records in array: shifts into the grid reference frame, builds
		/// and fills the four side packers, compacts them, writes each edge's bend points, then
		/// shifts the node and the border lines back.
		/// </summary>
		private void CalculatePaths(LayoutGraph graph, Node node, int count, BorderLine[] borders, EdgeLabelPlacer labelSupport, GridSnapper gridSupport)
		{
			// Refreshes the typed array from the pool so that indices 0 to count - 1 match the
			// records the caller just filled.
			array = (SelfLoopEdgeInfo[]) CollectionExtensions.CopyToArray<object>(edges, array);
			var nodeLayout = graph.GetNodeLayout(node);
			double minimumNodeDistance = GetMinimumNodeDistance(graph, node);
			INodeData indexedNodeData = layoutDataProvider.GetNodeData(node);
			NodeHalo halo = ((INodeDataWriter) indexedNodeData).Halo();
			// The returned point supplies offsetX and offsetY. Until the restore at the end, bend
			// points and the node location are in this shifted frame, and each bend point is
			// written with the offset subtracted.
			YPoint center = gridSupport.GetGridReference(node, graph, indexedNodeData);
			double offsetX = center.X;
			double offsetY = center.Y;
			if (borders != null)
			{
				if (borders[0] != null)
				{
					borders[0].AddOffset(offsetX);
					borders[0].AddValueOffset(offsetY);
				}
				if (borders[1] != null)
				{
					borders[1].AddOffset(offsetY);
					borders[1].AddValueOffset(offsetX);
				}
				if (borders[2] != null)
				{
					borders[2].AddOffset(offsetX);
					borders[2].AddValueOffset(offsetY);
				}
				if (borders[3] != null)
				{
					borders[3].AddOffset(offsetY);
					borders[3].AddValueOffset(offsetX);
				}
			}
			// One packer per side, indexed by the side constants, so packers[side] holds every
			// item any loop places on that side.
			var cacheLayouts = new FrontierPacker[4];
			for (int index = 0; index < 4; ++index)
			{
				cacheLayouts[index] = new FrontierPacker(gridSupport);
				// Default border for the side: the whole axis at value 0. It is used unchanged
				// when no border line is given for this index.
				var borderLine = new BorderLine(double.MinValue, double.MaxValue, 0);
				if (borders != null && borders.Length > index && borders[index] != null)
				{
					var borderLine1 = borders[index];
					var borderLine2 = new BorderLine(double.MinValue, double.MaxValue, 0);
					bool isGLO = gridSupport.IsEnabled();
					// Grid reference of the node for the current orientation and mirror mask. It
					// is used as the shift base when grid snapping is on.
					YPoint nodeCorner = indexedNodeData.NodeLayoutDescriptor.GetGridReferenceForLayoutOrientation(orientation, mirrorMask);
					switch (index)
					{
						case NORTH: // top border
							// Padding keeps the minimum node distance plus this side's halo
							// between the node and the items.
							cacheLayouts[index].Padding(minimumNodeDistance + halo.Top);
							// The border is shifted along its axis by the reference x when grid
							// snapping is on, or by -W/2 without it (W = 60 gives -30). It is then
							// copied and shifted back by the same amount.
							var shiftx = isGLO ? nodeCorner.X : -nodeLayout.Width * 0.5;
							borderLine1.AddOffset(shiftx);
							for (var segment = borderLine1.LastSegment(); segment != null; segment = segment.Prev())
							{
								// The four cases convert each border into the side's clockwise
								// coordinate used by GetPortCoordinate. SOUTH (-x) and WEST (-y)
								// mirror each interval [min, max] to [-max, -min], and NORTH and
								// WEST also negate the values.
								borderLine2.SetValue(borderLine1.GetMin(segment), borderLine1.GetMax(segment), -borderLine1.GetValue(segment));
							}
							borderLine1.AddOffset(-shiftx);
							break;
						case EAST: // right border
							cacheLayouts[index].Padding(minimumNodeDistance + halo.right);
							var shiftx2 = isGLO ? nodeCorner.Y : -nodeLayout.Height * 0.5;
							// EAST also shifts the values by -W without grid (0 with grid) before
							// copying. Both shifts are undone afterwards in reverse order.
							var shifty2 = isGLO ? 0 : -nodeLayout.Width;
							borderLine1.AddOffset(shiftx2);
							borderLine1.AddValueOffset(shifty2);
							for (var segment = borderLine1.LastSegment(); segment != null; segment = segment.Prev())
							{
								borderLine2.SetValue(borderLine1.GetMin(segment), borderLine1.GetMax(segment), borderLine1.GetValue(segment));
							}
							borderLine1.AddValueOffset(-shifty2);
							borderLine1.AddOffset(-shiftx2);
							break;
						case SOUTH: // bottom border
							cacheLayouts[index].Padding(minimumNodeDistance + halo.bottom);
							var shiftx3 = isGLO ? nodeCorner.X : -nodeLayout.Width * 0.5;
							// SOUTH shifts the values by -H without grid, mirroring the EAST case
							// along the other axis.
							var shifty3 = isGLO ? 0 : -nodeLayout.Height;
							borderLine1.AddOffset(shiftx3);
							borderLine1.AddValueOffset(shifty3);
							for (var segment = borderLine1.LastSegment(); segment != null; segment = segment.Prev())
							{
								// Example: a border segment over [10, 40] becomes [-40, -10].
								// Larger positions still run clockwise, which here is right to
								// left along the bottom.
								borderLine2.SetValue(-borderLine1.GetMax(segment), -borderLine1.GetMin(segment), borderLine1.GetValue(segment));
							}
							borderLine1.AddValueOffset(-shifty3);
							borderLine1.AddOffset(-shiftx3);
							break;
						case WEST: // left border
							cacheLayouts[index].Padding(minimumNodeDistance + halo.left);
							var shiftx4 = isGLO ? nodeCorner.Y : -nodeLayout.Height * 0.5;
							borderLine1.AddOffset(shiftx4);
							for (var segment = borderLine1.LastSegment(); segment != null; segment = segment.Prev())
							{
								// WEST both mirrors the interval and negates the value.
								borderLine2.SetValue(-borderLine1.GetMax(segment), -borderLine1.GetMin(segment), -borderLine1.GetValue(segment));
							}
							borderLine1.AddOffset(-shiftx4);
							break;
					} // end switch (index)
					// The converted border is merged into the default line with MergeWithMax
					// before the packer receives it.
					borderLine.MergeWithMax(borderLine2);
				} // end if (borders[index] != null)
				cacheLayouts[index].BottomBorderLine(borderLine);
			} // end for (index)
            NodeLayoutDescriptor nld = indexedNodeData.NodeLayoutDescriptor;
            // Without a layout descriptor the reference point is the origin. It feeds the grid
            // offsets in ReserveSpace and the shifts in both path builders, so all three work from
            // the same point.
            YPoint referencePoint = nld != null ? nld.GetGridReferenceForLayoutOrientation(orientation, mirrorMask) : YPoint.Origin;
			// ReserveSpace must finish before compaction, because it adds every item and sets each
			// item's minBound.
			ReserveSpace(graph, count, nodeLayout, cacheLayouts, gridSupport, referencePoint, labelSupport);
			for (int i = 0; i < 4; i++)
			{
				// After compaction, GetPosition and GetItem on the packers return the positions
				// the path builders read.
				cacheLayouts[i].CompactSymmetrically();
			}
			for (int i = 0; i < count; i++)
			{
				SelfLoopEdgeInfo e = array[i];
				IEdgeLayout edgeLayout2 = graph.GetEdgeLayout(e.Edge);
				// Existing bend points are dropped; the list built below replaces them entirely.
				edgeLayout2.ClearPoints();
				int generatedSelfLoopShape = e.Code; // indicates the generated shape
				YPoint sourcePoint = graph.GetSourcePointRel(e.Edge);
				YPoint targetPoint = graph.GetTargetPointRel(e.Edge);
				// The choice is made per edge through IsOctilinearEdge, the same test ReserveSpace
				// used to size that edge's items.
				var path = IsOctilinearEdge(graph, e.Edge) ? CreateOctilinearPath(nodeLayout, cacheLayouts, e, generatedSelfLoopShape, sourcePoint, targetPoint, gridSupport, referencePoint) : CreateOrthogonalPath(nodeLayout, cacheLayouts, e, generatedSelfLoopShape, sourcePoint, targetPoint, gridSupport, referencePoint);
				var pathCursor = path.Cursor();
				while (pathCursor.Ok)
				{
					var point = (YPoint) pathCursor.Current;
					// Subtracting the offset takes each bend back out of the shifted frame.
					edgeLayout2.AddPoint(point.X - offsetX, point.Y - offsetY);
					pathCursor.Next();
				}
			} // end for (int i = 0; i < count; i++)
			// GetGridReference moved the node by the offset; moving it back by the negative offset
			// restores the node's location as stored in the graph.
			nodeLayout.SetLocation(nodeLayout.X - offsetX, nodeLayout.Y - offsetY);
			// Undoes the border shifts applied at the start, using the same axis pairing.
			if (borders != null)
			{
				if (borders[0] != null)
				{
					borders[0].AddOffset(-offsetX);
					borders[0].AddValueOffset(-offsetY);
				}
				if (borders[1] != null)
				{
					borders[1].AddOffset(-offsetY);
					borders[1].AddValueOffset(-offsetX);
				}
				if (borders[2] != null)
				{
					borders[2].AddOffset(-offsetX);
					borders[2].AddValueOffset(-offsetY);
				}
				if (borders[3] != null)
				{
					borders[3].AddOffset(-offsetY);
					borders[3].AddValueOffset(-offsetX);
				}
			}
		}

		/// <summary>
		/// For each loop, adds one item to every side packer its route passes. Span bounds come
		/// from the port positions, and minBound keeps the first and last segments, octilinear
		/// corners and labels clear. The shape code decides which sides get items.
		/// </summary>
		private void ReserveSpace(LayoutGraph graph, int count, INodeLayout nodeLayout, FrontierPacker[] packers, GridSnapper gridSupport, YPoint referencePoint, EdgeLabelPlacer labelSupport)
		{
			// Far span bound for items that reach around a corner: four times the larger node
			// dimension plus 50. A 30 by 20 node gives (30 + 50) * 4 = 320.
			double distance = (Math.Max(nodeLayout.Width, nodeLayout.Height) + 50) * 4;
			bool isGLO = gridSupport.IsEnabled();
			for (int i = 0 ; i < count; i++)
			{
				SelfLoopEdgeInfo edgeInfo = array[i];
				Edge edge = edgeInfo.Edge;
				int sourceSide = edgeInfo.SourceSide;
				int targetSide = edgeInfo.TargetSide;
				int selfLoopShape = edgeInfo.Code;
				YPoint sourcePoint = graph.GetSourcePointRel(edgeInfo.Edge);
				YPoint targetPoint = graph.GetTargetPointRel(edgeInfo.Edge);
				bool isOctilinear = IsOctilinearEdge(graph, edgeInfo.Edge);
				double thickness = GetThickness(graph, edgeInfo.Edge);
				// The minimum octilinear segment grows with edge thickness by tan(pi/8), about
				// 0.414 per unit, so a thickness of 2 adds about 0.83.
				double minimumOctilinearSegmentLength = GetMinimumOctilinearSegmentLength(graph, edgeInfo.Edge) + Math.Tan(Math.PI / 8) * thickness;
				// octLength is the segment length and octOffset is its leg along each axis at 45
				// degrees, both snapped up by the grid snapper. For a length of 20, 20 / sqrt 2 is
				// about 14.14 before snapping. Orthogonal edges use 0 for both.
				double octLength = isOctilinear ? gridSupport.SnapUp(minimumOctilinearSegmentLength) : 0;
				double octOffset = isOctilinear ? gridSupport.SnapUp(minimumOctilinearSegmentLength / SQRT2) : 0;
				double minDistance = GetMinimumDistance(graph, edgeInfo.Edge); // the distance the edge must keep to other edges
				double minFirstSegment = GetMinimumFirstSegmentLength(graph, edgeInfo.Edge);
				double minLastSegment = GetMinimumLastSegmentLength(graph, edgeInfo.Edge);
				// The plain key equals any other key built for the same edge and end flag. The
				// path builders can therefore find these items later with newly built EdgeEndKey
				// instances.
				var key = new EdgeEndKey(this, edge);
				switch (selfLoopShape)
				{
					case 0:
					{
						double sourceCoord = GetPortCoordinate(sourcePoint, sourceSide);
						double targetCoord = GetPortCoordinate(targetPoint, targetSide);
						// reversed compares the two clockwise coordinates, with the comparison
						// inverted on SOUTH, and is handed to label measuring.
						bool reversed = sourceSide != SOUTH ? sourceCoord < targetCoord : sourceCoord > targetCoord;
						double[] offsets = new double[2];
						MeasureLabels(offsets, graph, edge, 0, sourceSide, sourceSide == NORTH || sourceSide == SOUTH, reversed, labelSupport, layoutDataProvider);
						// A same-side loop has just two legs, both as long as the item's position.
						// minBound therefore takes the larger of the first and last segment
						// minimums, plus the grid offset when grid snapping is on.
						packers[sourceSide].AddItemCore(key, thickness, minDistance, minDistance, offsets[0], offsets[1], sourceCoord, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength).minBound = Math.Max(minFirstSegment, minLastSegment) + GetGridOffset(nodeLayout, referencePoint, sourceSide, isGLO);
						break;
					}
					case 2:
					case -2:
					{
						bool clockwise = selfLoopShape == 2;
						// The middle side lies between the source and the opposite target. Source
						// NORTH gives EAST for 2 and (0 - 1) & 3 = WEST for -2.
						int middleSide = clockwise ? sourceSide + 1 & 3 : sourceSide - 1 & 3;
						double sourceCoord = GetPortCoordinate(sourcePoint, sourceSide);
						double targetCoord = GetPortCoordinate(targetPoint, targetSide);
						// The source and target items run from their port coordinate to a far
						// bound about distance away. The middle item runs between two far bounds
						// computed from the source and the target point.
						double sourceBound = GetBoundOnPortSide(sourcePoint, sourceSide, distance, clockwise);
						double sourceMiddleBound = GetBoundOnNextSide(sourcePoint, middleSide, distance, clockwise);
						double targetBound = GetBoundOnPortSide(targetPoint, targetSide, distance, !clockwise);
						double targetMiddleBound = GetBoundOnNextSide(targetPoint, middleSide, distance, !clockwise);
						FrontierPacker.LabelItem sourceItem, middleItem, targetItem;
						double sourceLength, middleLength, targetLength;
						// Label space is always measured on a NORTH or SOUTH side, so labels lie
						// along horizontal legs. With a NORTH or SOUTH source, the source and
						// target sides carry the labels; otherwise the middle side does.
						if (sourceSide == NORTH || sourceSide == SOUTH)
						{
							bool flip = sourceSide == NORTH ? clockwise : !clockwise;
							double[] sourceOffsets = new double[2];
							YDimension sourceLabels = MeasureLabels(sourceOffsets, graph, edge, 2, sourceSide, true, flip, labelSupport, layoutDataProvider);
							double[] targetOffsets = new double[2];
							YDimension targetLabels = MeasureLabels(targetOffsets, graph, edge, 1, targetSide, true, !flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemCore(key, thickness, minDistance, minDistance, sourceOffsets[0], sourceOffsets[1], sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							middleItem = packers[middleSide].AddItemWithFlags(key, thickness, minDistance, sourceMiddleBound, true, targetMiddleBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemCore(key, thickness, minDistance, minDistance, targetOffsets[0], targetOffsets[1], targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceLength = minFirstSegment + octOffset;
							// The legs on the source and target sides run from the port to the
							// middle line. Each covers the port's distance to the middle border
							// plus the middle item's position, so the middle item is pushed out by
							// any label width beyond that distance. Example without octilinear
							// parts: labels 30 wide, with ports 10 and 25 from the middle border,
							// give max(0, max(20, 5)) = 20.
							middleLength = Math.Max(octOffset, 2 * octOffset + Math.Max(Math.Max(octLength, sourceLabels.Width) - GetDistanceToBorder(nodeLayout, sourcePoint, middleSide), Math.Max(octLength, targetLabels.Width) - GetDistanceToBorder(nodeLayout, targetPoint, middleSide)));
							targetLength = minLastSegment + octOffset;
						}
						else
						{
							bool flip = sourceSide == WEST;
							double[] middleOffsets = new double[2];
							YDimension middleLabels = MeasureLabels(middleOffsets, graph, edge, 0, middleSide, true, flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemWithFlags(key, thickness, minDistance, sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							middleItem = packers[middleSide].AddItemCore(key, thickness, minDistance, minDistance, middleOffsets[0], middleOffsets[1], sourceMiddleBound, true, targetMiddleBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemWithFlags(key, thickness, minDistance, targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							// The middle leg spans the node width between the two vertical legs.
							// The first segment minimum therefore gets the difference between the
							// label width (or octLength if larger) and W; a label 80 wide beside a
							// 60 wide node adds 20.
							sourceLength = minFirstSegment + octOffset + (Math.Max(octLength, middleLabels.Width) - nodeLayout.Width);
							// The middle item must leave room for a full octilinear segment beyond
							// whichever port is nearer the middle border, as picked by
							// GetDistanceOfOuterPoint.
							middleLength = Math.Max(octOffset, 2 * octOffset + octLength - GetDistanceOfOuterPoint(nodeLayout, sourcePoint, targetPoint, middleSide));
							targetLength = minLastSegment + octOffset;
						}
						// Each length holds one octOffset for its corner, which is taken off again
						// here. For the source item, minFirst + octOffset - octOffset leaves
						// minFirst, plus the grid offset when snapping is on.
						sourceItem.minBound = sourceLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceSide, isGLO);
						middleItem.minBound = middleLength - octOffset + GetGridOffset(nodeLayout, referencePoint, middleSide, isGLO);
						targetItem.minBound = targetLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetSide, isGLO);
						break;
					}
					case -1:
					case -3:
					{
						// -3 travels clockwise and -1 counterclockwise. The route passes four
						// sides: the source, the side after it, the side before the target, and
						// the target.
						bool clockwise = selfLoopShape == -3;
						// Example: source NORTH with -1 gives next side (0 - 1) & 3 = WEST, target
						// EAST, and target next side (1 + 1) & 3 = SOUTH. The loop thus runs down
						// the west, along the south and ends on the east.
						int sourceNextSide = clockwise ? sourceSide + 1 & 3 : sourceSide - 1 & 3;
						int targetNextSide = clockwise ? targetSide - 1 & 3 : targetSide + 1 & 3;
						double sourceCoord = GetPortCoordinate(sourcePoint, sourceSide);
						double targetCoord = GetPortCoordinate(targetPoint, targetSide);
						double sourceBound = GetBoundOnPortSide(sourcePoint, sourceSide, distance, clockwise);
						double sourceNextBound = GetBoundOnNextSide(sourcePoint, sourceNextSide, distance, clockwise);
						double targetBound = GetBoundOnPortSide(targetPoint, targetSide, distance, !clockwise);
						double targetNextBound = GetBoundOnNextSide(targetPoint, targetNextSide, distance, !clockwise);
						// Far bounds on the two sides next to the ports limit the span of the
						// items that turn toward the far side of the node.
						double sourceFarBound = GetBoundOnOppositeSide(sourcePoint, sourceNextSide, distance, clockwise);
						double targetFarBound = GetBoundOnOppositeSide(targetPoint, targetNextSide, distance, !clockwise);
						FrontierPacker.LabelItem sourceItem, sourceNextItem, targetNextItem, targetItem;
						double sourceLength, sourceNextLength, targetNextLength, targetLength;
						if (sourceSide == NORTH || sourceSide == SOUTH)
						{
							bool flip = clockwise ? sourceSide == NORTH : sourceSide == SOUTH;
							double[] sourceOffsets = new double[2];
							YDimension sourceLabels = MeasureLabels(sourceOffsets, graph, edge, 2, sourceSide, true, flip, labelSupport, layoutDataProvider);
							double[] targetOffsets = new double[2];
							YDimension targetLabels = MeasureLabels(targetOffsets, graph, edge, 1, targetNextSide, true, !flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemCore(key, thickness, minDistance, minDistance, sourceOffsets[0], sourceOffsets[1], sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceNextItem = packers[sourceNextSide].AddItemWithFlags(key, thickness, minDistance, sourceNextBound, true, sourceFarBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetNextItem = packers[targetNextSide].AddItemCore(key, thickness, minDistance, minDistance, targetOffsets[0], targetOffsets[1], targetFarBound, true, targetNextBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemWithFlags(key, thickness, minDistance, targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceLength = minFirstSegment + octOffset;
							// The leg on the source side reaches from the port to the next-side
							// line. sourceNextLength therefore grows by the label width (or
							// octLength) beyond the port's distance to that border.
							sourceNextLength = octOffset + Math.Max(octLength, sourceLabels.Width) - GetDistanceToBorder(nodeLayout, sourcePoint, sourceNextSide);
							targetNextLength = Math.Max(octOffset, 2 * octOffset + octLength - GetDistanceToBorder(nodeLayout, targetPoint, targetNextSide));
							// targetLength is the larger of the last segment minimum and the
							// target label width (or octLength) less W, each with one octOffset.
							targetLength = Math.Max(minLastSegment + octOffset, octOffset + Math.Max(octLength, targetLabels.Width) - nodeLayout.Width);
						}
						else
						{
							bool flip = sourceSide == WEST;
							double[] sourceOffsets = new double[2];
							YDimension sourceLabels = MeasureLabels(sourceOffsets, graph, edge, 2, sourceNextSide, true, flip, labelSupport, layoutDataProvider);
							double[] targetOffsets = new double[2];
							YDimension targetLabels = MeasureLabels(targetOffsets, graph, edge, 1, targetSide, true, !flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemWithFlags(key, thickness, minDistance, sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceNextItem = packers[sourceNextSide].AddItemCore(key, thickness, minDistance, minDistance, sourceOffsets[0], sourceOffsets[1], sourceNextBound, true, sourceFarBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetNextItem = packers[targetNextSide].AddItemWithFlags(key, thickness, minDistance, targetFarBound, true, targetNextBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemCore(key, thickness, minDistance, minDistance, targetOffsets[0], targetOffsets[1], targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							// Counterpart of the branch above. Here the source labels lie on the
							// next side, so the first segment grows with their width beyond W.
							sourceLength = Math.Max(minFirstSegment + octOffset, octOffset + Math.Max(octLength, sourceLabels.Width) - nodeLayout.Width);
							sourceNextLength = Math.Max(octOffset, 2 * octOffset + octLength - GetDistanceToBorder(nodeLayout, sourcePoint, sourceNextSide));
							targetNextLength = octOffset + Math.Max(octLength, targetLabels.Width) - GetDistanceToBorder(nodeLayout, targetPoint, targetNextSide);
							targetLength = minLastSegment + octOffset;
						}
						sourceItem.minBound = sourceLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceSide, isGLO);
						sourceNextItem.minBound = sourceNextLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceNextSide, isGLO);
						targetNextItem.minBound = targetNextLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetNextSide, isGLO);
						targetItem.minBound = targetLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetSide, isGLO);
						break;
					}
					case 1:
					case 3:
					{
						// 1 turns one corner clockwise and 3 turns one corner counterclockwise;
						// only the source and target sides get items.
						bool clockwise = selfLoopShape == 1;
						double sourceCoord = GetPortCoordinate(sourcePoint, sourceSide);
						double targetCoord = GetPortCoordinate(targetPoint, targetSide);
						double sourceBound = GetBoundOnPortSide(sourcePoint, sourceSide, distance, clockwise);
						double targetBound = GetBoundOnPortSide(targetPoint, targetSide, distance, !clockwise);
						// Labels go on whichever of the two adjacent sides is NORTH or SOUTH.
						int labelSide = sourceSide == NORTH || sourceSide == SOUTH ? sourceSide : targetSide;
						bool flip = sourceSide == WEST || (clockwise ? sourceSide == NORTH : sourceSide == SOUTH);
						double[] offsets = new double[2];
						YDimension labels = MeasureLabels(offsets, graph, edge, 0, labelSide, true, flip, labelSupport, layoutDataProvider);
						FrontierPacker.LabelItem sourceItem, targetItem;
						double sourceLabelWidth, targetLabelWidth;
						// Only the item on the label side carries the label offsets. The label
						// width is charged to the other side's length, because the leg along the
						// label side is set by the other item's position.
						if (labelSide == sourceSide)
						{
							sourceLabelWidth = 0;
							sourceItem = packers[sourceSide].AddItemCore(key, thickness, minDistance, minDistance, offsets[0], offsets[1], sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
						}
						else
						{
							sourceLabelWidth = labels.Width;
							sourceItem = packers[sourceSide].AddItemWithFlags(key, thickness, minDistance, sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
						}
						if (labelSide == targetSide)
						{
							targetLabelWidth = 0;
							targetItem = packers[targetSide].AddItemCore(key, thickness, minDistance, minDistance, offsets[0], offsets[1], targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
						}
						else
						{
							targetLabelWidth = labels.Width;
							targetItem = packers[targetSide].AddItemWithFlags(key, thickness, minDistance, targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
						}
						// The leg along the target side runs from the source line to the target
						// port. It covers the source item's position plus the target port's
						// distance to the source border, so the source item grows by the label
						// width beyond that distance. Example: labels 40 wide, target port 15 from
						// the source border, no octilinear parts, gives max(minFirst, 25).
						double sourceLength = Math.Max(minFirstSegment + octOffset, 2 * octOffset + Math.Max(octLength, sourceLabelWidth) - GetDistanceToBorder(nodeLayout, targetPoint, sourceSide));
						double targetLength = Math.Max(minLastSegment + octOffset, 2 * octOffset + Math.Max(octLength, targetLabelWidth) - GetDistanceToBorder(nodeLayout, sourcePoint, targetSide));
						sourceItem.minBound = sourceLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceSide, isGLO);
						targetItem.minBound = targetLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetSide, isGLO);
						break;
					}
					case 4:
					case -4:
					{
						bool clockwise = selfLoopShape == 4;
						// 4 goes clockwise and -4 counterclockwise. Both ends share the start
						// side, so the target's next side is the one before it in the direction of
						// travel, and oppositeSide lies across the node. Source NORTH with 4
						// passes EAST, SOUTH and WEST, since (0 - 1) & 3 = 3.
						int sourceNextSide = clockwise ? sourceSide + 1 & 3 : sourceSide - 1 & 3;
						int oppositeSide = sourceSide + 2 & 3;
						int targetNextSide = clockwise ? targetSide - 1 & 3 : targetSide + 1 & 3;
						double sourceCoord = GetPortCoordinate(sourcePoint, sourceSide);
						double targetCoord = GetPortCoordinate(targetPoint, targetSide);
						double sourceBound = GetBoundOnPortSide(sourcePoint, sourceSide, distance, clockwise);
						double sourceNextBound = GetBoundOnNextSide(sourcePoint, sourceNextSide, distance, clockwise);
						double sourceFarBound = GetBoundOnOppositeSide(sourcePoint, oppositeSide, distance, clockwise);
						double sourceAcrossBound = GetBoundAcrossNode(sourcePoint, sourceSide, nodeLayout, distance, clockwise);
						double targetBound = GetBoundOnPortSide(targetPoint, targetSide, distance, !clockwise);
						double targetNextBound = GetBoundOnNextSide(targetPoint, targetNextSide, distance, !clockwise);
						double targetFarBound = GetBoundOnOppositeSide(targetPoint, oppositeSide, distance, !clockwise);
						double targetAcrossBound = GetBoundAcrossNode(targetPoint, targetSide, nodeLayout, distance, !clockwise);
						// Both ends sit in the same side packer, so they need distinct keys. The
						// source key has the end flag set, and the target key equals the plain key
						// used on the other three sides, which live in other packers.
						var sourceKey = new EdgeEndKey(this, edge, true);
						var targetKey = new EdgeEndKey(this, edge, false);
						FrontierPacker.LabelItem sourceItem, sourceNextItem, oppositeItem, targetNextItem, targetItem;
						double sourceLength, sourceNextLength, oppositeLength, targetNextLength, targetLength;
						if (sourceSide == NORTH || sourceSide == SOUTH)
						{
							bool flip = clockwise ? sourceSide == NORTH : sourceSide == SOUTH;
							double[] sourceOffsets = new double[2];
							YDimension sourceLabels = MeasureLabels(sourceOffsets, graph, edge, 2, sourceSide, true, flip, labelSupport, layoutDataProvider);
							double[] targetOffsets = new double[2];
							YDimension targetLabels = MeasureLabels(targetOffsets, graph, edge, 1, targetSide, true, flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemCore(sourceKey, thickness, minDistance, minDistance, sourceOffsets[0], sourceOffsets[1], sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceNextItem = packers[sourceNextSide].AddItemWithFlags(key, thickness, minDistance, sourceNextBound, true, sourceFarBound, true, isOctilinear, minimumOctilinearSegmentLength);
							oppositeItem = packers[oppositeSide].AddItemWithFlags(key, thickness, minDistance, sourceAcrossBound, true, targetAcrossBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetNextItem = packers[targetNextSide].AddItemWithFlags(key, thickness, minDistance, targetFarBound, true, targetNextBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemCore(targetKey, thickness, minDistance, minDistance, targetOffsets[0], targetOffsets[1], targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceLength = minFirstSegment + octOffset;
							// Next-side legs reach from a port to the next-side line. Their items
							// grow by the label width (or octLength) beyond the port's distance to
							// that border, plus two corners.
							sourceNextLength = 2 * octOffset + Math.Max(octLength, sourceLabels.Width) - GetDistanceToBorder(nodeLayout, sourcePoint, sourceNextSide);
							oppositeLength = octOffset;
							targetNextLength = 2 * octOffset + Math.Max(octLength, targetLabels.Width) - GetDistanceToBorder(nodeLayout, targetPoint, targetNextSide);
							targetLength = minLastSegment + octOffset;
						}
						else
						{
							bool flip = sourceSide == WEST;
							double[] sourceOffsets = new double[2];
							YDimension sourceLabels = MeasureLabels(sourceOffsets, graph, edge, 2, sourceNextSide, true, flip, labelSupport, layoutDataProvider);
							double[] targetOffsets = new double[2];
							YDimension targetLabels = MeasureLabels(targetOffsets, graph, edge, 1, targetNextSide, true, !flip, labelSupport, layoutDataProvider);
							sourceItem = packers[sourceSide].AddItemWithFlags(sourceKey, thickness, minDistance, sourceCoord, true, sourceBound, true, isOctilinear, minimumOctilinearSegmentLength);
							sourceNextItem = packers[sourceNextSide].AddItemCore(key, thickness, minDistance, minDistance, sourceOffsets[0], sourceOffsets[1], sourceNextBound, true, sourceFarBound, true, isOctilinear, minimumOctilinearSegmentLength);
							oppositeItem = packers[oppositeSide].AddItemWithFlags(key, thickness, minDistance, sourceAcrossBound, true, targetAcrossBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetNextItem = packers[targetNextSide].AddItemCore(key, thickness, minDistance, minDistance, targetOffsets[0], targetOffsets[1], targetFarBound, true, targetNextBound, true, isOctilinear, minimumOctilinearSegmentLength);
							targetItem = packers[targetSide].AddItemWithFlags(targetKey, thickness, minDistance, targetBound, true, targetCoord, true, isOctilinear, minimumOctilinearSegmentLength);
							double labelWidth = Math.Max(sourceLabels.Width, targetLabels.Width);
							sourceLength = minFirstSegment + octOffset;
							sourceNextLength = 2 * octOffset + octLength;
							// With an EAST or WEST start, the labels lie on the NORTH and SOUTH
							// next sides, whose legs span the node. The opposite item takes the
							// larger label width (or octLength) less W.
							oppositeLength = octOffset + Math.Max(octLength, labelWidth) - nodeLayout.Width;
							targetNextLength = 2 * octOffset + octLength;
							targetLength = minLastSegment + octOffset;
						}
						sourceItem.minBound = sourceLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceSide, isGLO);
						sourceNextItem.minBound = sourceNextLength - octOffset + GetGridOffset(nodeLayout, referencePoint, sourceNextSide, isGLO);
						oppositeItem.minBound = oppositeLength - octOffset + GetGridOffset(nodeLayout, referencePoint, oppositeSide, isGLO);
						targetNextItem.minBound = targetNextLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetNextSide, isGLO);
						targetItem.minBound = targetLength - octOffset + GetGridOffset(nodeLayout, referencePoint, targetSide, isGLO);
						break;
					}
				} // end switch (selfLoopShape)
			}
		}

		/// <summary>
		/// Projects a port point onto its side's clockwise coordinate: x on NORTH, y on EAST, -x on
		/// SOUTH and -y on WEST. Growing values therefore always run clockwise; on SOUTH, x = 10
		/// maps to -10. Any other side throws.
		/// </summary>
		private static double GetPortCoordinate(YPoint point, int side)
		{
			switch (side)
			{
				case NORTH:
					return point.X;
				case EAST:
                    return point.Y;
				case SOUTH:
                    return -point.X;
				case WEST:
					return -point.Y;
				default:
					throw new ArgumentException("Side must be in [0,3]");
			} // end switch
		}

		/// <summary>
		/// Far bound of an item on a port's own side, distance away and offset by the port's
		/// coordinate. NORTH with x = 5 and distance 320 gives 315 clockwise and -325
		/// counterclockwise.
		/// </summary>
		private static double GetBoundOnPortSide(YPoint point, int side, double distance, bool clockwise)
		{
			double x = point.X;
			double y = point.Y;
			switch (side)
			{
				case NORTH:  return clockwise ? distance-x : -distance-x;
				case EAST:   return clockwise ? distance-y : -distance-y;
				case SOUTH:  return clockwise ? distance+x : -distance+x;
				case WEST:   return clockwise ? distance+y : -distance+y;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch (side)
		}

		/// <summary>
		/// Far bound on the side next to a port. The sign of distance depends on direction, and the
		/// port's other coordinate is added or subtracted per side. NORTH with y = -20 and distance
		/// 320 gives -300 clockwise and 300 counterclockwise.
		/// </summary>
		private static double GetBoundOnNextSide(YPoint point, int side, double distance, bool clockwise)
		{
			double x = point.X;
			double y = point.Y;
			switch (side)
			{
				case NORTH:  return clockwise ? -distance-y : distance+y;
				case EAST:   return clockwise ? -distance+x : distance-x;
				case SOUTH:  return clockwise ? -distance+y : distance-y;
				case WEST:   return clockwise ? -distance-x : distance+x;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch (side)
		}

		/// <summary>
		/// Far bound for an item on the side a route reaches after its next side. EAST with x = 30
		/// and distance 320 gives 290 clockwise and -290 counterclockwise.
		/// </summary>
		private static double GetBoundOnOppositeSide(YPoint point, int side, double distance, bool clockwise)
		{
			double num = point.X;
			double num2 = point.Y;
			switch (side)
			{
				case NORTH:  return clockwise ? distance+num2 : -distance-num2;
				case EAST:   return clockwise ? distance-num : -distance+num;
				case SOUTH:  return clockwise ? distance-num2 : -distance+num2;
				case WEST:   return clockwise ? distance+num : -distance-num;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch (side)
		}

		/// <summary>
		/// Bound for the opposite-side item of a 4 or -4 loop, which also adds or subtracts the
		/// node extent along the port's side. NORTH with x = 5, width 60 and distance 320 gives
		/// -320 + 5 - 60 = -375 clockwise and 320 + 5 + 60 = 385 counterclockwise.
		/// </summary>
		private static double GetBoundAcrossNode(YPoint point, int side, INodeLayout nodeLayout, double distance, bool clockwise)
		{
			double num = point.X;
			double num2 = point.Y;
			double num3 = nodeLayout.Height;
			double num4 = nodeLayout.Width;
			switch (side)
			{
				case NORTH:  return clockwise ? -distance+num-num4 : distance+num+num4;
				case EAST:   return clockwise ? -distance+num2-num3 : distance+num2+num3;
				case SOUTH:  return clockwise ? -distance-num-num4 : distance-num+num4;
				case WEST:   return clockwise ? -distance-num2-num3 : distance-num2+num3;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch (side)
		}

		/// <summary>
		/// Returns the smaller of the two ports' distances to the given border by picking the port
		/// nearer to it. That is the smaller y for NORTH, the larger x for EAST, the larger y for
		/// SOUTH and the smaller x for WEST.
		/// </summary>
		private static double GetDistanceOfOuterPoint(INodeLayout nodeLayout, YPoint sourcePoint, YPoint targetPoint, int side)
		{
			YPoint outerPoint;
			switch (side)
			{
				case NORTH:
					outerPoint = sourcePoint.Y < targetPoint.Y ? sourcePoint : targetPoint;
					break;
				case EAST:
					outerPoint = sourcePoint.X > targetPoint.X ? sourcePoint : targetPoint;
					break;
				case SOUTH:
					outerPoint = sourcePoint.Y > targetPoint.Y ? sourcePoint : targetPoint;
					break;
				case WEST:
					outerPoint = sourcePoint.X < targetPoint.X ? sourcePoint : targetPoint;
					break;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch
			return GetDistanceToBorder(nodeLayout, outerPoint, side);
		}

		/// <summary>
		/// Distance to one border from a point given relative to the node center. With height 40, a
		/// point at y = -20 is 0 from NORTH, and a point at y = 10 is 30 from it.
		/// </summary>
		private static double GetDistanceToBorder(INodeLayout nodeLayout, YPoint point, int side)
		{
			switch (side)
			{
				case NORTH:
                    return nodeLayout.Height / 2 + point.Y;
				case EAST:
                    return nodeLayout.Width / 2 - point.X;
				case SOUTH:
                    return nodeLayout.Height / 2 - point.Y;
				case WEST:
                    return nodeLayout.Width / 2 + point.X;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch
		}

		/// <summary>
		/// With grid snapping on, returns the distance from the grid reference point to the side's
		/// border; without it, returns 0. Adding it to every minBound keeps positions measured from
		/// the reference clear of the border. Height 40 and reference y = -5 give 15 for NORTH.
		/// </summary>
		private static double GetGridOffset(INodeLayout nodeLayout, YPoint referencePoint, int side, bool isGLO)
		{
			if (!isGLO)
			{
				return 0;
			}
			switch (side)
			{
				case NORTH:
                    return nodeLayout.Height /2 +referencePoint.Y;
				case EAST:
					return nodeLayout.Width / 2 - referencePoint.X;
				case SOUTH:
					return nodeLayout.Height / 2 -referencePoint.Y;
				case WEST:
					return nodeLayout.Width / 2 + referencePoint.X;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch
		}

		/// <summary>
		/// Half the node's extent across the given side: height / 2 for NORTH and SOUTH, width / 2
		/// for EAST and WEST.
		/// </summary>
		private static double GetHalfExtent(INodeLayout nodeLayout, int side)
		{
			switch (side)
			{
				case NORTH:
				case SOUTH:
					return nodeLayout.Height / 2;
				case EAST:
				case WEST:
					return nodeLayout.Width/ 2 ;
                default:
                    throw new ArgumentException("Side must be in [0,3]");
			} // end switch
		}

		/// <summary>
		/// Measures the labels through the label placer and fills offsets. The activity passed is 0
		/// when primary is true and 1 otherwise.
		/// </summary>
		private static YDimension MeasureLabels(double[] offsets, LayoutGraph graph, Edge edge, sbyte mode, int side, bool primary, bool reversed, EdgeLabelPlacer labelSupport, ILayoutDataProvider provider)
		{
			sbyte relevantActivity = primary ? (sbyte) 0 : (sbyte) 1;
			YDimension dimension = labelSupport.MeasureLabelsByMode(graph, edge, relevantActivity, offsets, primary, reversed, mode, provider);
			// On NORTH the two offsets are swapped after measuring, so {3, 7} becomes {7, 3}
			// before they reach the packer item.
			if (side == 0)
			{
				double offset = offsets[0];
				offsets[0] = offsets[1];
				offsets[1] = offset;
			}
			return dimension;
		}

		/// <summary>
		/// Builds an orthogonal bend list for one loop from the compacted packer positions. Each
		/// port side yields an anchor point at the packed distance from that side, and each passed
		/// side adds a line at its packed distance, joined by right-angle bends.
		/// </summary>
		private YList CreateOrthogonalPath(INodeLayout nodeLayout, FrontierPacker[] packers, SelfLoopEdgeInfo info, int shape, YPoint sourcePoint, YPoint targetPoint, GridSnapper gridSupport, YPoint referencePoint)
		{
			var array1 = new YList();
            
			int E0 = info.SourceSide; // source
			int E1 = info.TargetSide; // target
			// True when the target is on NORTH or SOUTH; it only selects the single bend for
			// shapes 1 and 3.
			bool bp = (info.TargetSide & 1) == 0;
			bool isGLO = gridSupport.IsEnabled();
			// With grid snapping, these shifts move each side's line base from the border to the
			// grid reference. nodeLayout.Y + shiftx and nodeLayout.Y + nodeLayout.Height + shiftx2
			// both equal the reference's absolute y, and the right and left borders plus shifty
			// and shifty2 both equal its absolute x. Without grid all four are 0.
			double shiftx = isGLO ? nodeLayout.Height * 0.5 + referencePoint.Y : 0;
			double shifty = isGLO ? -nodeLayout.Width * 0.5 + referencePoint.X : 0;
			double shiftx2 = isGLO ? -nodeLayout.Height * 0.5 + referencePoint.Y : 0;
			double shifty2 = isGLO ? nodeLayout.Width * 0.5 + referencePoint.X : 0;

			var key = new EdgeEndKey(this, info.Edge);
			switch (shape)
			{
				case -4:
					// For 4 and -4 both ends share one packer, so their positions are looked up
					// with the end-specific keys added in ReserveSpace.
					var sp0 = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(new EdgeEndKey(this, info.Edge, true)), gridSupport, referencePoint);
					var sp1 = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(new EdgeEndKey(this, info.Edge, false)), gridSupport, referencePoint);
					// Example for -4 from NORTH: the route goes first to WEST, (0 - 1) & 3 = 3,
					// crosses SOUTH, (0 + 2) & 3 = 2, and returns up EAST, (0 + 1) & 3 = 1, before
					// reaching the target on NORTH.
					double dist0 = packers[E0 - 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double dist1 = packers[E1 + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double offsetted = packers[E0 + 2 & 3].GetPosition(key);
					array1.Add(sp0);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X - dist0 + shifty2, sp0.Y));
							array1.Add(new YPoint(nodeLayout.X - dist0 + shifty2, nodeLayout.Y + nodeLayout.Height + offsetted + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1 + shifty, nodeLayout.Y + nodeLayout.Height + offsetted + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1 + shifty, sp1.Y));
							break;
						case EAST:
							array1.Add(new YPoint(sp0.X, nodeLayout.Y - dist0 + shiftx));
							array1.Add(new YPoint(nodeLayout.X - offsetted + shifty2, nodeLayout.Y - dist0 + shiftx));
							array1.Add(new YPoint(nodeLayout.X - offsetted + shifty2, nodeLayout.Y + nodeLayout.Height + dist1 + shiftx2));
							array1.Add(new YPoint(sp1.X, nodeLayout.Y + nodeLayout.Height + dist1 + shiftx2));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0 + shifty, sp0.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0 + shifty, nodeLayout.Y - offsetted + shiftx));
							array1.Add(new YPoint(nodeLayout.X - dist1 + shifty2, nodeLayout.Y - offsetted + shiftx));
							array1.Add(new YPoint(nodeLayout.X - dist1 + shifty2, sp1.Y));
							break;
						case WEST:
							array1.Add(new YPoint(sp0.X, nodeLayout.Y + nodeLayout.Height + dist0 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted + shifty, nodeLayout.Y + nodeLayout.Height + dist0 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted + shifty, nodeLayout.Y - dist1 + shiftx));
							array1.Add(new YPoint(sp1.X, nodeLayout.Y - dist1 + shiftx));
							break;
					} // end switch
					array1.Add(sp1);
					break;
				case -3: // U-shape
					// -3 goes clockwise, so its lines sit on the side after the source and on the
					// side before the target.
					var sp0_ = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(key), gridSupport, referencePoint);
					var sp1_ = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(key), gridSupport, referencePoint);
					double dist0_ = packers[E0 + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double dist1_ = packers[E1 - 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					array1.Add(sp0_);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_ + shifty, sp0_.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_ + shifty, nodeLayout.Y + nodeLayout.Height + dist1_ + shiftx2));
							array1.Add(new YPoint(sp1_.X, nodeLayout.Y + nodeLayout.Height + dist1_ + shiftx2));
							break;
						case EAST:
							array1.Add(new YPoint(sp0_.X, nodeLayout.Y + nodeLayout.Height + dist0_ + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - dist1_ + shifty2, nodeLayout.Y + nodeLayout.Height + dist0_ + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - dist1_ + shifty2, sp1_.Y));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X - dist0_ + shifty2, sp0_.Y));
							array1.Add(new YPoint(nodeLayout.X - dist0_ + shifty2, nodeLayout.Y - dist1_ + shiftx));
							array1.Add(new YPoint(sp1_.X, nodeLayout.Y - dist1_ + shiftx));
							break;
						case WEST:
							array1.Add(new YPoint(sp0_.X, nodeLayout.Y - dist0_ + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1_ + shifty, nodeLayout.Y - dist0_ + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1_ + shifty, sp1_.Y));
							break;
					} // end switch
					array1.Add(sp1_);
					break;
				case -2: // C-shape
					var sp0_2 = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(key), gridSupport, referencePoint);
					var sp1_2 = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(key), gridSupport, referencePoint);
					// For -2, the target side + 1 is the side before the source. For a NORTH
					// source the target is SOUTH and (2 + 1) & 3 = WEST, the same middle side
					// ReserveSpace used.
					double dist0_2 = packers[info.TargetSide + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					array1.Add(sp0_2);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X - dist0_2 + shifty2, sp0_2.Y));
							array1.Add(new YPoint(nodeLayout.X - dist0_2 + shifty2, sp1_2.Y));
							break;
						case EAST:
							array1.Add(new YPoint(sp0_2.X, nodeLayout.Y - dist0_2 + shiftx));
							array1.Add(new YPoint(sp1_2.X, nodeLayout.Y - dist0_2 + shiftx));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + shifty + dist0_2, sp0_2.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + shifty + dist0_2, sp1_2.Y));
							break;
						case WEST:
							array1.Add(new YPoint(sp0_2.X, nodeLayout.Y + nodeLayout.Height + shiftx2 + dist0_2));
							array1.Add(new YPoint(sp1_2.X, nodeLayout.Y + nodeLayout.Height + shiftx2 + dist0_2));
							break;
					} // end switch
					array1.Add(sp1_2);
					break;
				case -1: // U-shape
					var sp0_3 = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(key), gridSupport, referencePoint);
					var sp1_3 = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(key), gridSupport, referencePoint);
					double dist0_3 = packers[E0 - 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double dist1_3 = packers[E1 + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					array1.Add(sp0_3);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X - dist0_3 + shifty2, sp0_3.Y));
							array1.Add(new YPoint(nodeLayout.X - dist0_3 + shifty2, nodeLayout.Y + nodeLayout.Height + dist1_3 + shiftx2));
							array1.Add(new YPoint(sp1_3.X, nodeLayout.Y + nodeLayout.Height + dist1_3 + shiftx2));
							break;
						case EAST:
							array1.Add(new YPoint(sp0_3.X, nodeLayout.Y - dist0_3 + shiftx));
							array1.Add(new YPoint(nodeLayout.X - dist1_3 + shifty2, nodeLayout.Y - dist0_3 + shiftx));
							array1.Add(new YPoint(nodeLayout.X - dist1_3 + shifty2, sp1_3.Y));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_3 + shifty, sp0_3.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_3 + shifty, nodeLayout.Y - dist1_3 + shiftx));
							array1.Add(new YPoint(sp1_3.X, nodeLayout.Y - dist1_3 + shiftx));
							break;
						case WEST:
							array1.Add(new YPoint(sp0_3.X, nodeLayout.Y + nodeLayout.Height + dist0_3 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1_3 + shifty, nodeLayout.Y + nodeLayout.Height + dist0_3 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist1_3 + shifty, sp1_3.Y));
							break;
					} // end switch
					array1.Add(sp1_3);
					break;
				case 0:
					// A same-side loop has just two bends: the two anchors at the packed distance
					// from that side.
					var sourceAnchor = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[info.SourceSide].GetPosition(key), gridSupport, referencePoint);
					array1.Add(sourceAnchor);
					var targetAnchor = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[info.TargetSide].GetPosition(key), gridSupport, referencePoint);
					array1.Add(targetAnchor);
					break;
				case 2: // C-shape
					var sp0_2_ = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(key), gridSupport, referencePoint);
					var sp1_2_ = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(key), gridSupport, referencePoint);
					// For 2 the middle side is the one after the source, so a NORTH source is
					// routed along EAST.
					double dist0_2_ = packers[info.SourceSide + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
                    
					array1.Add(sp0_2_);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_2_ + shifty, sp0_2_.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + dist0_2_ + shifty, sp1_2_.Y));
							break;
						case EAST:
							array1.Add(new YPoint(sp0_2_.X, nodeLayout.Y + nodeLayout.Height + dist0_2_ + shiftx2));
							array1.Add(new YPoint(sp1_2_.X, nodeLayout.Y + nodeLayout.Height + dist0_2_ + shiftx2));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X - dist0_2_ + shifty2, sp0_2_.Y));
							array1.Add(new YPoint(nodeLayout.X - dist0_2_ + shifty2, sp1_2_.Y));
							break;
						case WEST:
							array1.Add(new YPoint(sp0_2_.X, nodeLayout.Y - dist0_2_ + shiftx));
							array1.Add(new YPoint(sp1_2_.X, nodeLayout.Y - dist0_2_ + shiftx));
							break;
					} // end switch
					array1.Add(sp1_2_);
					break;
				case 1:
				case 3:
					var sp0_2_1 = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[info.SourceSide].GetPosition(key), gridSupport, referencePoint);
					array1.Add(sp0_2_1);
					var sp1_2_1 = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[info.TargetSide].GetPosition(key), gridSupport, referencePoint);
					// The one bend takes one coordinate from each anchor, and which anchor
					// supplies which coordinate depends on whether the target side is NORTH or
					// SOUTH.
					if (bp)
					{
						// source horizontal, target vertical
						array1.Add(new YPoint(sp0_2_1.X, sp1_2_1.Y));
					}
					else
					{
						// source vertical, target horizontal
						array1.Add(new YPoint(sp1_2_1.X, sp0_2_1.Y));
					}
					array1.Add(sp1_2_1);
					break;
				case 4:
					var sourceKey = new EdgeEndKey(this, info.Edge, true);
					var targetKey = new EdgeEndKey(this, info.Edge, false);
					var sourcePoints = GetSideAnchorPoint(nodeLayout, sourcePoint, E0, packers[E0].GetPosition(sourceKey), gridSupport, referencePoint);
					var targetPoints = GetSideAnchorPoint(nodeLayout, targetPoint, E1, packers[E1].GetPosition(targetKey), gridSupport, referencePoint);
					// For 4 the route runs the other way round: the next side is source + 1 and
					// the last passed side is target - 1, so a loop from NORTH goes via EAST,
					// SOUTH and WEST.
					double offsetted1 = packers[E1 - 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double offsetted2 = packers[E0 + 1 & 3].GetPosition(key); // get the distance of NodePath to the PortPoint
					double offsetted3 = packers[E0 + 2 & 3].GetPosition(key);
					array1.Add(sourcePoints);
					switch (E0)
					{
						case NORTH:
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted2 + shifty, sourcePoints.Y));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted2 + shifty, nodeLayout.Y + nodeLayout.Height + offsetted3 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - offsetted1 + shifty2, nodeLayout.Y + nodeLayout.Height + offsetted3 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - offsetted1 + shifty2, targetPoints.Y));
							break;
						case EAST:
							array1.Add(new YPoint(sourcePoints.X, nodeLayout.Y + nodeLayout.Height + offsetted2 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - offsetted3 + shifty2, nodeLayout.Y + nodeLayout.Height + offsetted2 + shiftx2));
							array1.Add(new YPoint(nodeLayout.X - offsetted3 + shifty2, nodeLayout.Y - offsetted1 + shiftx));
							array1.Add(new YPoint(targetPoints.X, nodeLayout.Y - offsetted1 + shiftx));
							break;
						case SOUTH:
							array1.Add(new YPoint(nodeLayout.X - offsetted2 + shifty2, sourcePoints.Y));
							array1.Add(new YPoint(nodeLayout.X - offsetted2 + shifty2, nodeLayout.Y - offsetted3 + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted1 + shifty, nodeLayout.Y - offsetted3 + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted1 + shifty, targetPoints.Y));
							break;
						case WEST:
							array1.Add(new YPoint(sourcePoints.X, nodeLayout.Y - offsetted2 + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted3 + shifty, nodeLayout.Y - offsetted2 + shiftx));
							array1.Add(new YPoint(nodeLayout.X + nodeLayout.Width + offsetted3 + shifty, nodeLayout.Y + nodeLayout.Height + offsetted1 + shiftx2));
							array1.Add(new YPoint(targetPoints.X, nodeLayout.Y + nodeLayout.Height + offsetted1 + shiftx2));
							break;
					} // end switch
					array1.Add(targetPoints);
					break;
			} // end switch
			return array1;
		}

		/// <summary>
		/// Returns where the edge should have at least this distance to its source node's border at the first bend
		/// </summary>
		/// <returns>The minimum distance</returns>
		protected virtual double GetMinimumFirstSegmentLength(LayoutGraph graph, Edge edge)
		{
			IDataProvider dp = graph.GetDataProvider(MinimumFirstSegmentLengthDpKey);
			if (dp != null)
			{
				// A registered provider gives the per-edge value; otherwise the constructor value
				// is used.
				return dp.GetDouble(edge);
			}
            
			return minFirstSegmentLength;
		}

        /// <summary>
        /// Returns whether or not this edge should consist of only octilinear segments
        /// </summary>
        protected virtual bool IsOctilinearEdge(LayoutGraph graph, Edge edge)
        {
            var dp = graph.GetDataProvider(OctilinearEdgesDpKey);
            // Without a provider, every edge is orthogonal.
            return dp != null && dp.GetBool(edge);
        }
        /// <summary>
        /// Returns the distance from the last bend to the target
        /// </summary>
        /// <returns>The minimum distance</returns>
        protected virtual double GetMinimumOctilinearSegmentLength(LayoutGraph graph, Edge edge)
        {
            IDataProvider dp = graph.GetDataProvider(MinimumOctilinearSegmentLengthDpKey);
            if (dp != null)
            {
                return dp.GetDouble(edge);
            }
            // With no provider there is no configured minimum, so only the thickness term added in
            // ReserveSpace remains.
            return 0.0;
        }
        /// <summary>
        /// Returns the distance the edge must keep from the last segment to the target node.
        /// </summary>
        /// <param name="graph">Must be provided in order to access the data providers</param>
        /// <param name="edge">The edge.</param>
        /// <returns>The minimum distance</returns>
        protected virtual double GetMinimumLastSegmentLength(LayoutGraph graph, Edge edge)
        {
            IDataProvider dp = graph.GetDataProvider(MinimumLastSegmentLengthDpKey);
            if (dp != null)
            {
                return dp.GetDouble(edge);
            }
            return minLastSegmentLength;
        }

        /// <summary>
        /// Returns the minimum distance for the edge from the border.
        /// </summary>
        /// <param name="graph">Must be provided in order to access the data providers</param>
        /// <param name="edge">The edge.</param>
        /// <returns>The minimum distance</returns>
        protected virtual double GetMinimumDistance(LayoutGraph graph, Edge edge)
        {
            IDataProvider dp = graph.GetDataProvider(MinimumEdgeDistanceDpKey);
            if (dp != null)
            {
                return dp.GetDouble(edge);
            }
            return minEdgeDistance;
        }

        /// <summary>
        /// Returns the minimum distance for the node from the edge.
        /// </summary>
        /// <param name="graph">The graph where the node resides.</param>
        /// <param name="node">The node.</param>
        /// <returns>The minimum distance</returns>
        protected virtual double GetMinimumNodeDistance(LayoutGraph graph, Node node)
        {
            var dp = graph.GetDataProvider(MinimumNodeDistanceDpKey);
            if (dp != null)
            {
                return dp.GetDouble(node);
            }
            // The fallback is the largest of the edge distance and the two segment minimums; with
            // 10, 15 and 15 it returns 15.
            return Math.Max(minEdgeDistance, Math.Max(minFirstSegmentLength, minLastSegmentLength));
        }

        internal virtual double GetThickness(LayoutGraph graph, Edge edge)
        {
            IDataProvider dp = graph.GetDataProvider(ThicknessKey);
            if (dp != null)
            {
                return dp.GetDouble(edge);
            }
            return 1.0;
        }

        /// <summary>
        /// Builds an octilinear bend list for one loop. Each right-angle corner of the orthogonal
        /// route is cut into two points joined by a 45-degree segment, sized from the item data in
        /// the packers. The lines use the same grid-shifted bases as CreateOrthogonalPath.
        /// </summary>
        private YList CreateOctilinearPath(INodeLayout nodeLayout, FrontierPacker[] packers, SelfLoopEdgeInfo info, int shape, YPoint sourcePoint, YPoint targetPoint, GridSnapper gridSupport, YPoint referencePoint)
		{
			// the list of Points that will constitute the EdgeLayout of the self-loop
			var array1 = new YList();
			double right = nodeLayout.X + nodeLayout.Width;
			double bottom = nodeLayout.Y + nodeLayout.Height;
			bool isGLO = gridSupport.IsEnabled();
			double shiftTop = isGLO ? nodeLayout.Height * 0.5 + referencePoint.Y : 0;
			double shiftRight = isGLO ? -nodeLayout.Width * 0.5 + referencePoint.X : 0;
			double shiftBottom = isGLO ? -nodeLayout.Height * 0.5 + referencePoint.Y : 0;
			double shiftLeft = isGLO ? nodeLayout.Width * 0.5 + referencePoint.X : 0;
			// Absolute port coordinates: the node center plus the port point, which is given
			// relative to the center.
			double sourceX = nodeLayout.X + nodeLayout.Width * 0.5 + sourcePoint.X;
			double sourceY = nodeLayout.Y + nodeLayout.Height * 0.5 + sourcePoint.Y;
			double targetX = nodeLayout.X + nodeLayout.Width * 0.5 + targetPoint.X;
			double targetY = nodeLayout.Y + nodeLayout.Height * 0.5 + targetPoint.Y;
			switch (shape)
			{
				case -4:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge, true));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge, false));
					var item1 = packers[info.SourceSide - 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item2 = packers[info.SourceSide + 2 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item3 = packers[info.TargetSide + 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					// Each corner cut uses the gap between an item's left position and its start,
					// or its right position and end, as the length of both legs of the 45-degree
					// segment.
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double to = targetItem.LeftPosition - targetItem.Start;
					double o1 = item1.LeftPosition - item1.Start;
					double o2 = item2.LeftPosition - item2.Start;
					double r2 = item2.RightPosition - item2.End;
					double o3 = item3.LeftPosition - item3.Start;
					switch (info.SourceSide)
					{
						case NORTH:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double y2 = bottom + shiftBottom + item2.Position;
							double x3 = right + shiftRight + item3.Position;
							// A -4 loop from NORTH leaves the port heading west. (sourceX, y0 +
							// so) to (sourceX - so, y0) is the first 45-degree cut, after which
							// the route follows the WEST, SOUTH and EAST lines.
							array1.Add(new YPoint(sourceX, y0 + so));
							array1.Add(new YPoint(sourceX - so, y0));
							array1.Add(new YPoint(x1 + o1, y0));
							array1.Add(new YPoint(x1, y0 + o1));
							array1.Add(new YPoint(x1, y2 + r2));
							array1.Add(new YPoint(x1 - r2, y2));
							array1.Add(new YPoint(x3 - o2, y2));
							array1.Add(new YPoint(x3, y2 - o2));
							array1.Add(new YPoint(x3, yT + o3));
							array1.Add(new YPoint(x3 - o3, yT));
							array1.Add(new YPoint(targetX + to, yT));
							array1.Add(new YPoint(targetX, yT + to));
							break;
						}
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double x2 = nodeLayout.X + shiftLeft - item2.Position;
							double y3 = bottom + shiftBottom + item3.Position;
							array1.Add(new YPoint(x0 - so, sourceY));
							array1.Add(new YPoint(x0, sourceY - so));
							array1.Add(new YPoint(x0, y1 + o1));
							array1.Add(new YPoint(x0 - o1, y1));
							array1.Add(new YPoint(x2 - r2, y1));
							array1.Add(new YPoint(x2, y1 - r2));
							array1.Add(new YPoint(x2, y3 - o2));
							array1.Add(new YPoint(x2 + o2, y3));
							array1.Add(new YPoint(xT - o3, y3));
							array1.Add(new YPoint(xT, y3 - o3));
							array1.Add(new YPoint(xT, targetY + to));
							array1.Add(new YPoint(xT - to, targetY));
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double y2 = nodeLayout.Y + shiftTop - item2.Position;
							double x3 = nodeLayout.X + shiftLeft - item3.Position;
							array1.Add(new YPoint(sourceX, y0 - so));
							array1.Add(new YPoint(sourceX + so, y0));
							array1.Add(new YPoint(x1 - o1, y0));
							array1.Add(new YPoint(x1, y0 - o1));
							array1.Add(new YPoint(x1, y2 - r2));
							array1.Add(new YPoint(x1 + r2, y2));
							array1.Add(new YPoint(x3 + o2, y2));
							array1.Add(new YPoint(x3, y2 + o2));
							array1.Add(new YPoint(x3, yT - o3));
							array1.Add(new YPoint(x3 + o3, yT));
							array1.Add(new YPoint(targetX - to, yT));
							array1.Add(new YPoint(targetX, yT - to));
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double x2 = right + shiftRight + item2.Position;
							double y3 = nodeLayout.Y + shiftTop - item3.Position;
							array1.Add(new YPoint(x0 + so, sourceY));
							array1.Add(new YPoint(x0, sourceY + so));
							array1.Add(new YPoint(x0, y1 - o1));
							array1.Add(new YPoint(x0 + o1, y1));
							array1.Add(new YPoint(x2 + r2, y1));
							array1.Add(new YPoint(x2, y1 + r2));
							array1.Add(new YPoint(x2, y3 + o2));
							array1.Add(new YPoint(x2 - o2, y3));
							array1.Add(new YPoint(xT + o3, y3));
							array1.Add(new YPoint(xT, y3 + o3));
							array1.Add(new YPoint(xT, targetY - to));
							array1.Add(new YPoint(xT + to, targetY));
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case -3:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					var item1 = packers[info.SourceSide + 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item2 = packers[info.TargetSide - 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double to = targetItem.LeftPosition - targetItem.Start;
					double tr = targetItem.RightPosition - targetItem.End;
					double o1 = item1.LeftPosition - item1.Start;
					double o2 = item2.LeftPosition - item2.Start;
					switch (info.SourceSide)
					{
						case NORTH:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double y2 = bottom + shiftBottom + item2.Position;
							array1.Add(new YPoint(sourceX, y0 + so));
							array1.Add(new YPoint(sourceX + so, y0));
							array1.Add(new YPoint(x1 - o1, y0));
							array1.Add(new YPoint(x1, y0 + o1));
							array1.Add(new YPoint(x1, y2 - o1));
							array1.Add(new YPoint(x1 - o2, y2));
							array1.Add(new YPoint(xT + o2, y2));
							array1.Add(new YPoint(xT, y2 - to));
							array1.Add(new YPoint(xT, targetY - tr));
							array1.Add(new YPoint(xT - tr, targetY));
							break;
						}
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double x2 = nodeLayout.X + shiftLeft - item2.Position;
							array1.Add(new YPoint(x0 - so, sourceY));
							array1.Add(new YPoint(x0, sourceY + so));
							array1.Add(new YPoint(x0, y1 - o1));
							array1.Add(new YPoint(x0 - o1, y1));
							array1.Add(new YPoint(x2 + o1, y1));
							array1.Add(new YPoint(x2, y1 - o2));
							array1.Add(new YPoint(x2, yT + o2));
							array1.Add(new YPoint(x2 + to, yT));
							array1.Add(new YPoint(targetX + tr, yT));
							array1.Add(new YPoint(targetX, yT - tr));
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double y2 = nodeLayout.Y + shiftTop - item2.Position;
							array1.Add(new YPoint(sourceX, y0 - so));
							array1.Add(new YPoint(sourceX - so, y0));
							array1.Add(new YPoint(x1 + o1, y0));
							array1.Add(new YPoint(x1, y0 - o1));
							array1.Add(new YPoint(x1, y2 + o1));
							array1.Add(new YPoint(x1 + o2, y2));
							array1.Add(new YPoint(xT - o2, y2));
							array1.Add(new YPoint(xT, y2 + to));
							array1.Add(new YPoint(xT, targetY + tr));
							array1.Add(new YPoint(xT + tr, targetY));
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double x2 = right + shiftRight + item2.Position;
							array1.Add(new YPoint(x0 + so, sourceY));
							array1.Add(new YPoint(x0, sourceY - so));
							array1.Add(new YPoint(x0, y1 + o1));
							array1.Add(new YPoint(x0 + o1, y1));
							array1.Add(new YPoint(x2 - o1, y1));
							array1.Add(new YPoint(x2, y1 + o2));
							array1.Add(new YPoint(x2, yT - o2));
							array1.Add(new YPoint(x2 - to, yT));
							array1.Add(new YPoint(targetX - tr, yT));
							array1.Add(new YPoint(targetX, yT + tr));
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case -2:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var item1 = packers[info.SourceSide - 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					// tb, the gap between the target item's end and its right position, sizes the
					// cuts near the target.
					double tb = targetItem.End - targetItem.RightPosition;
					switch (info.SourceSide)
					{
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							var p1 = new YPoint(x0 - so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY - so);
							array1.Add(p2);
							// The corner at the middle line reuses the source cut so, so p3 to p4
							// is the same size as p1 to p2.
							var p3 = new YPoint(p2.X, y1 + so);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, y1);
							array1.Add(p4);
							var p5 = new YPoint(xT + tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(xT, p5.Y + tb);
							array1.Add(p6);
							var p7 = new YPoint(p6.X, targetY - tb);
							array1.Add(p7);
							var p8 = new YPoint(p5.X, targetY);
							array1.Add(p8);
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							var p1 = new YPoint(sourceX, y0 - so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX + so, y0);
							array1.Add(p2);
							var p3 = new YPoint(x1 - so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(x1, p1.Y);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, yT + tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X - tb, yT);
							array1.Add(p6);
							var p7 = new YPoint(targetX + tb, p6.Y);
							array1.Add(p7);
							var p8 = new YPoint(targetX, p5.Y);
							array1.Add(p8);
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double xT = right + shiftRight + targetItem.Position;
							var p1 = new YPoint(x0 + so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY + so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, y1 - so);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, y1);
							array1.Add(p4);
							var p5 = new YPoint(xT - tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(xT, p5.Y - tb);
							array1.Add(p6);
							var p7 = new YPoint(p6.X, targetY + tb);
							array1.Add(p7);
							var p8 = new YPoint(p5.X, targetY);
							array1.Add(p8);
							break;
						}
						case NORTH:
						default:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							var p1 = new YPoint(sourceX, y0 + so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(x1 + so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(x1, p1.Y);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, yT - tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X + tb, yT);
							array1.Add(p6);
							var p7 = new YPoint(targetX - tb, p6.Y);
							array1.Add(p7);
							var p8 = new YPoint(targetX, p5.Y);
							array1.Add(p8);
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case -1:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					var item1 = packers[info.SourceSide - 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item2 = packers[info.TargetSide + 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double to = targetItem.LeftPosition - targetItem.Start;
					double tr = targetItem.RightPosition - targetItem.End;
					double o1 = item1.LeftPosition - item1.Start;
					double o2 = item2.LeftPosition - item2.Start;
					switch (info.SourceSide)
					{
						case NORTH:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double y2 = bottom + shiftBottom + item2.Position;
							array1.Add(new YPoint(sourceX, y0 + so));
							array1.Add(new YPoint(sourceX - so, y0));
							array1.Add(new YPoint(x1 + o1, y0));
							array1.Add(new YPoint(x1, y0 + o1));
							array1.Add(new YPoint(x1, y2 - o1));
							array1.Add(new YPoint(x1 + o2, y2));
							array1.Add(new YPoint(xT - o2, y2));
							array1.Add(new YPoint(xT, y2 - to));
							array1.Add(new YPoint(xT, targetY - tr));
							array1.Add(new YPoint(xT + tr, targetY));
							break;
						}
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double x2 = nodeLayout.X + shiftLeft - item2.Position;
							array1.Add(new YPoint(x0 - so, sourceY));
							array1.Add(new YPoint(x0, sourceY - so));
							array1.Add(new YPoint(x0, y1 + o1));
							array1.Add(new YPoint(x0 - o1, y1));
							array1.Add(new YPoint(x2 + o1, y1));
							array1.Add(new YPoint(x2, y1 + o2));
							array1.Add(new YPoint(x2, yT - o2));
							array1.Add(new YPoint(x2 + to, yT));
							array1.Add(new YPoint(targetX + tr, yT));
							array1.Add(new YPoint(targetX, yT + tr));
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double y2 = nodeLayout.Y + shiftTop - item2.Position;
							array1.Add(new YPoint(sourceX, y0 - so));
							array1.Add(new YPoint(sourceX + so, y0));
							array1.Add(new YPoint(x1 - o1, y0));
							array1.Add(new YPoint(x1, y0 - o1));
							array1.Add(new YPoint(x1, y2 + o1));
							array1.Add(new YPoint(x1 - o2, y2));
							array1.Add(new YPoint(xT + o2, y2));
							array1.Add(new YPoint(xT, y2 + to));
							array1.Add(new YPoint(xT, targetY + tr));
							array1.Add(new YPoint(xT - tr, targetY));
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double x2 = right + shiftRight + item2.Position;
							array1.Add(new YPoint(x0 + so, sourceY));
							array1.Add(new YPoint(x0, sourceY + so));
							array1.Add(new YPoint(x0, y1 - o1));
							array1.Add(new YPoint(x0 + o1, y1));
							array1.Add(new YPoint(x2 - o1, y1));
							array1.Add(new YPoint(x2, y1 - o2));
							array1.Add(new YPoint(x2, yT + o2));
							array1.Add(new YPoint(x2 - to, yT));
							array1.Add(new YPoint(targetX - tr, yT));
							array1.Add(new YPoint(targetX, yT - tr));
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case 0:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					switch (info.SourceSide)
					{
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							var p1 = new YPoint(x0 - so, sourceY);
							array1.Add(p1);
							// The leg along the side turns toward the target: if the target is
							// below the source the first cut goes down, otherwise up.
							double y1 = sourceY < targetY ? sourceY + so : sourceY - so;
							var p2 = new YPoint(x0, y1);
							array1.Add(p2);
							double y2 = sourceY < targetY ? targetY - so : targetY + so;
							var p3 = new YPoint(p2.X, y2);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, targetY);
							array1.Add(p4);
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							var p1 = new YPoint(sourceX, y0 - so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX < targetX ? sourceX + so : sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(sourceX < targetX ? targetX - so : targetX + so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(targetX, p1.Y);
							array1.Add(p4);
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							var p1 = new YPoint(x0 + so, sourceY);
							array1.Add(p1);
							double y1 = sourceY < targetY ? sourceY + so : sourceY - so;
							var p2 = new YPoint(x0, y1);
							array1.Add(p2);
							double y2 = sourceY < targetY ? targetY - so : targetY + so;
							var p3 = new YPoint(p2.X, y2);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, targetY);
							array1.Add(p4);
							break;
						}
						case NORTH:
						default:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							var p1 = new YPoint(sourceX, y0 + so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX < targetX ? sourceX + so : sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(sourceX < targetX ? targetX - so : targetX + so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(targetX, p1.Y);
							array1.Add(p4);
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case 1:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double tb = targetItem.End - targetItem.RightPosition;
					switch (info.SourceSide)
					{
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							var p1 = new YPoint(x0 - so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY + so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, yT - tb);
							array1.Add(p3);
							var p4 = new YPoint(p3.X - tb, yT);
							array1.Add(p4);
							var p5 = new YPoint(targetX + tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(targetX, p5.Y - tb);
							array1.Add(p6);
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							var p1 = new YPoint(sourceX, y0 - so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(xT + tb, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(xT, p3.Y - tb);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, targetY + tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X + tb, targetY);
							array1.Add(p6);
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							var p1 = new YPoint(x0 + so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY - so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, yT + tb);
							array1.Add(p3);
							var p4 = new YPoint(p3.X + tb, yT);
							array1.Add(p4);
							var p5 = new YPoint(targetX - tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(targetX, p5.Y + tb);
							array1.Add(p6);
							break;
						}
						case NORTH:
						default:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							var p1 = new YPoint(sourceX, y0 + so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX + so, y0);
							array1.Add(p2);
							var p3 = new YPoint(xT - tb, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(xT, p3.Y + tb);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, targetY - tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X - tb, targetY);
							array1.Add(p6);
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case 2:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var item1 = packers[info.SourceSide + 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double tb = targetItem.End - targetItem.RightPosition;
					switch (info.SourceSide)
					{
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							var p1 = new YPoint(x0 - so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY + so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, y1 - so);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, y1);
							array1.Add(p4);
							var p5 = new YPoint(xT + tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(xT, p5.Y - tb);
							array1.Add(p6);
							var p7 = new YPoint(p6.X, targetY + tb);
							array1.Add(p7);
							var p8 = new YPoint(p5.X, targetY);
							array1.Add(p8);
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							var p1 = new YPoint(sourceX, y0 - so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(x1 + so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(x1, p1.Y);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, yT + tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X + tb, yT);
							array1.Add(p6);
							var p7 = new YPoint(targetX - tb, p6.Y);
							array1.Add(p7);
							var p8 = new YPoint(targetX, p5.Y);
							array1.Add(p8);
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double xT = right + shiftRight + targetItem.Position;
							var p1 = new YPoint(x0 + so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY - so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, y1 + so);
							array1.Add(p3);
							var p4 = new YPoint(p1.X, y1);
							array1.Add(p4);
							var p5 = new YPoint(xT - tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(xT, p5.Y + tb);
							array1.Add(p6);
							var p7 = new YPoint(p6.X, targetY - tb);
							array1.Add(p7);
							var p8 = new YPoint(p5.X, targetY);
							array1.Add(p8);
							break;
						}
						case NORTH:
						default:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							var p1 = new YPoint(sourceX, y0 + so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX + so, y0);
							array1.Add(p2);
							var p3 = new YPoint(x1 - so, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(x1, p1.Y);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, yT - tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X - tb, yT);
							array1.Add(p6);
							var p7 = new YPoint(targetX + tb, p6.Y);
							array1.Add(p7);
							var p8 = new YPoint(targetX, p5.Y);
							array1.Add(p8);
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case 3:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double tb = targetItem.End - targetItem.RightPosition;
					switch (info.SourceSide)
					{
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							var p1 = new YPoint(x0 - so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY - so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, yT + tb);
							array1.Add(p3);
							var p4 = new YPoint(p3.X - tb, yT);
							array1.Add(p4);
							var p5 = new YPoint(targetX + tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(targetX, p5.Y + tb);
							array1.Add(p6);
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							var p1 = new YPoint(sourceX, y0 - so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX + so, y0);
							array1.Add(p2);
							var p3 = new YPoint(xT - tb, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(xT, p3.Y - tb);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, targetY + tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X - tb, targetY);
							array1.Add(p6);
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							var p1 = new YPoint(x0 + so, sourceY);
							array1.Add(p1);
							var p2 = new YPoint(x0, sourceY + so);
							array1.Add(p2);
							var p3 = new YPoint(p2.X, yT - tb);
							array1.Add(p3);
							var p4 = new YPoint(p3.X + tb, yT);
							array1.Add(p4);
							var p5 = new YPoint(targetX - tb, p4.Y);
							array1.Add(p5);
							var p6 = new YPoint(targetX, p5.Y - tb);
							array1.Add(p6);
							break;
						}
						case NORTH:
						default:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							var p1 = new YPoint(sourceX, y0 + so);
							array1.Add(p1);
							var p2 = new YPoint(sourceX - so, y0);
							array1.Add(p2);
							var p3 = new YPoint(xT + tb, p2.Y);
							array1.Add(p3);
							var p4 = new YPoint(xT, p3.Y + tb);
							array1.Add(p4);
							var p5 = new YPoint(p4.X, targetY - tb);
							array1.Add(p5);
							var p6 = new YPoint(p5.X + tb, targetY);
							array1.Add(p6);
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
				case 4:
				{
					var sourceItem = packers[info.SourceSide].GetItem(new EdgeEndKey(this, info.Edge, true));
					var targetItem = packers[info.TargetSide].GetItem(new EdgeEndKey(this, info.Edge, false));
					var item1 = packers[info.SourceSide + 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item2 = packers[info.SourceSide + 2 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					var item3 = packers[info.TargetSide - 1 & 3].GetItem(new EdgeEndKey(this, info.Edge));
					double so = sourceItem.LeftPosition - sourceItem.Start;
					double to = targetItem.LeftPosition - targetItem.Start;
					double o1 = item1.LeftPosition - item1.Start;
					double o2 = item2.LeftPosition - item2.Start;
					double r2 = item2.RightPosition - item2.End;
					double o3 = item3.LeftPosition - item3.Start;
					switch (info.SourceSide)
					{
						case NORTH:
						{
							double y0 = nodeLayout.Y + shiftTop - sourceItem.Position;
							double yT = nodeLayout.Y + shiftTop - targetItem.Position;
							double x1 = right + shiftRight + item1.Position;
							double y2 = bottom + shiftBottom + item2.Position;
							double x3 = nodeLayout.X + shiftLeft - item3.Position;
							array1.Add(new YPoint(sourceX, y0 + so));
							array1.Add(new YPoint(sourceX + so, y0));
							array1.Add(new YPoint(x1 - o1, y0));
							array1.Add(new YPoint(x1, y0 + o1));
							array1.Add(new YPoint(x1, y2 + r2));
							array1.Add(new YPoint(x1 + r2, y2));
							array1.Add(new YPoint(x3 + o2, y2));
							array1.Add(new YPoint(x3, y2 - o2));
							array1.Add(new YPoint(x3, yT + o3));
							array1.Add(new YPoint(x3 + o3, yT));
							array1.Add(new YPoint(targetX - to, yT));
							array1.Add(new YPoint(targetX, yT + to));
							break;
						}
						case EAST:
						{
							double x0 = right + shiftRight + sourceItem.Position;
							double xT = right + shiftRight + targetItem.Position;
							double y1 = bottom + shiftBottom + item1.Position;
							double x2 = nodeLayout.X + shiftLeft - item2.Position;
							double y3 = nodeLayout.Y + shiftTop - item3.Position;
							array1.Add(new YPoint(x0 - so, sourceY));
							array1.Add(new YPoint(x0, sourceY + so));
							array1.Add(new YPoint(x0, y1 - o1));
							array1.Add(new YPoint(x0 - o1, y1));
							array1.Add(new YPoint(x2 - r2, y1));
							array1.Add(new YPoint(x2, y1 + r2));
							array1.Add(new YPoint(x2, y3 + o2));
							array1.Add(new YPoint(x2 + o2, y3));
							array1.Add(new YPoint(xT - o3, y3));
							array1.Add(new YPoint(xT, y3 + o3));
							array1.Add(new YPoint(xT, targetY - to));
							array1.Add(new YPoint(xT - to, targetY));
							break;
						}
						case SOUTH:
						{
							double y0 = bottom + shiftBottom + sourceItem.Position;
							double yT = bottom + shiftBottom + targetItem.Position;
							double x1 = nodeLayout.X + shiftLeft - item1.Position;
							double y2 = nodeLayout.Y + shiftTop - item2.Position;
							double x3 = right + shiftRight + item3.Position;
							array1.Add(new YPoint(sourceX, y0 - so));
							array1.Add(new YPoint(sourceX - so, y0));
							array1.Add(new YPoint(x1 + o1, y0));
							array1.Add(new YPoint(x1, y0 - o1));
							array1.Add(new YPoint(x1, y2 - r2));
							array1.Add(new YPoint(x1 - r2, y2));
							array1.Add(new YPoint(x3 - o2, y2));
							array1.Add(new YPoint(x3, y2 + o2));
							array1.Add(new YPoint(x3, yT - o3));
							array1.Add(new YPoint(x3 - o3, yT));
							array1.Add(new YPoint(targetX + to, yT));
							array1.Add(new YPoint(targetX, yT - to));
							break;
						}
						case WEST:
						{
							double x0 = nodeLayout.X + shiftLeft - sourceItem.Position;
							double xT = nodeLayout.X + shiftLeft - targetItem.Position;
							double y1 = nodeLayout.Y + shiftTop - item1.Position;
							double x2 = right + shiftRight + item2.Position;
							double y3 = bottom + shiftBottom + item3.Position;
							array1.Add(new YPoint(x0 + so, sourceY));
							array1.Add(new YPoint(x0, sourceY - so));
							array1.Add(new YPoint(x0, y1 + o1));
							array1.Add(new YPoint(x0 + o1, y1));
							array1.Add(new YPoint(x2 + r2, y1));
							array1.Add(new YPoint(x2, y1 - r2));
							array1.Add(new YPoint(x2, y3 - o2));
							array1.Add(new YPoint(x2 - o2, y3));
							array1.Add(new YPoint(xT + o3, y3));
							array1.Add(new YPoint(xT, y3 - o3));
							array1.Add(new YPoint(xT, targetY + to));
							array1.Add(new YPoint(xT + to, targetY));
							break;
						}
					} // end switch(info.SourceSide)
					break;
				}
			} // end switch
			return array1;
		}

		/// <summary>
		/// Anchor point for a port, keeping the port's other coordinate. It lies on the port's side
		/// at distance outward from the border, or from the grid reference when grid snapping is
		/// on. Without grid, a NORTH port on a node at y = 100 with distance 25 gives y = 75.
		/// </summary>
		internal static YPoint GetSideAnchorPoint(INodeLayout nodeLayout, YPoint point, int side, double distance, GridSnapper gridSupport, YPoint referencePoint)
		{
			bool isGLO = gridSupport.IsEnabled();
			double SO;
			double SO2;
			// The signs differ by side so that, with grid, the border plus or minus SO or SO2
			// equals the reference's absolute coordinate. For EAST, X + W - (W/2 - ref.X) = X +
			// W/2 + ref.X.
			if (side == NORTH || side == WEST)
			{
				SO = isGLO ? nodeLayout.Width * 0.5 + referencePoint.X : 0;
				SO2 = isGLO ? nodeLayout.Height * 0.5 + referencePoint.Y : 0;
			}
			else
			{
				SO = isGLO ? nodeLayout.Width * 0.5 - referencePoint.X : 0;
				SO2 = isGLO ? nodeLayout.Height * 0.5 - referencePoint.Y : 0;
			}

			switch (side)
			{
				case EAST:
                    return new YPoint(nodeLayout.X + nodeLayout.Width + distance - SO,nodeLayout.Y + nodeLayout.Height * 0.5 + point.Y);
				case SOUTH:
				    return new YPoint(point.X + nodeLayout.X + nodeLayout.Width * 0.5, nodeLayout.Y + nodeLayout.Height - SO2 + distance);
				case WEST:
                    return new YPoint(nodeLayout.X + SO - distance, nodeLayout.Y + nodeLayout.Height * 0.5 + point.Y);
				case NORTH:
                default:
                    return new YPoint(point.X + nodeLayout.X + nodeLayout.Width * 0.5, nodeLayout.Y + SO2 - distance);
			} // end switch
		}

		/// <summary>
		/// Sets the LayoutDataProvider to use.
		/// </summary>
		/// <param name="layoutDataProvider">The LayoutDataProvider to use.</param>
		internal virtual void SetLayoutDataProvider(ILayoutDataProvider layoutDataProvider)
		{
			this.layoutDataProvider = layoutDataProvider;
		}

		/// <summary>
		/// Sets the orientation of the graph.
		/// </summary>
		/// <param name="orientation">The binary representation of the orientation.</param>
		internal virtual void SetOrientation(sbyte orientation)
		{
			this.orientation = orientation;
		}

		/// <summary>
		/// Sets the mask of which the axis are mirrored.
		/// </summary>
		/// <param name="mirrorMask">The bitmask of the mirrored axes.</param>
		internal virtual void SetMirrorMask(int mirrorMask)
		{
			this.mirrorMask = mirrorMask;
		}

		/// <summary>
		/// Sets whether or not all edges shall be newly routed, or only incident edges shall be rerouted.
		/// </summary>
		/// <param name="routeFromScratch">Whether <c>true</c> or <c>false</c>.</param>
		internal virtual void SetRouteFromScratch(bool routeFromScratch)
		{
			this.routeFromScratch = routeFromScratch;
		}

    /// <summary>
    /// Identifies an edge, or one of its ends, within the frontier packers.
    /// </summary>
    private class EdgeEndKey
    {
      /// <summary>
      /// Key for packer lookups. Equals and GetHashCode use only the edge and the end flag, so
      /// separately built keys find the same item, and the owner plays no part in equality.
      /// </summary>
      private readonly Edge edge;
      private readonly bool sourceEnd;
      private readonly SelfLoopCalculator owner;

      /// <summary>
      /// The two-argument key has the end flag false, so it equals a target-end key of the same
      /// edge.
      /// </summary>
      public EdgeEndKey(SelfLoopCalculator owner, Edge edge) : this(owner, edge, false)
      {
      }

      public EdgeEndKey(SelfLoopCalculator owner, Edge edge, bool sourceEnd)
      {
        this.owner = owner;
        this.edge = edge;
        this.sourceEnd = sourceEnd;
      }

      public override bool Equals(object other)
      {
        if (this == other)
        {
          return true;
        }
        // Only keys of the same runtime type can be equal, and then only if both the edge and the
        // end flag match.
        if ((other != null) && (GetType() == other.GetType()))
        {
          EdgeEndKey obj = (EdgeEndKey) other;
          return ((sourceEnd == obj.sourceEnd) && edge.Equals(obj.edge));
        }
        return false;
      }

      public override int GetHashCode()
      {
        int num = edge.GetHashCode();
        // Example: an edge hash of 7 gives 218 for a source-end key and 217 for a plain or
        // target-end key.
        return ((31*num) + (sourceEnd ? 1 : 0));
      }
    }
	} // end class SelfLoopCalculator

}
