/*
 * Models one edge's orthogonal route as an ordered array of SegmentInfo objects, one per
 * axis-aligned segment, each made of CellSegmentInfo pieces, one for each partition cell the
 * segment crosses. The two fixed-edge constructors cut existing line segments at cell borders in
 * init_SegmentInfos. The third constructor, for a searched Path, builds EdgeCellInfos in
 * CreateEdgeCellInfos and flattens them in CreatePathFromEdgeCellInfos. Both routes end in
 * ConfigureSegmentInfos, which groups the pieces by segment index and records the cells around
 * each bend. Once every segment has a fixed location, CalculatePathPoints and
 * CalculateLineSegments turn the locations and the two port points into geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline {
	/// <summary>
	/// This class contains explicit and detailed layout information for its edge.
	/// </summary>
	public class EdgeInfo {
		private readonly Edge edge;
		private readonly PathSearchConfiguration pathSearchConfiguration;
		private readonly bool isFixed;
		/// <summary>
		/// Segments in order from source to target; the whole array is replaced by
		/// ConfigureSegmentInfos and by InjectSegments.
		/// </summary>
		private SegmentInfo[] segmentInfos;
		/// <summary>
		/// The empty list for fixed edges; otherwise one read-only entry per path cell, in
		/// source-to-target order.
		/// </summary>
		private readonly IList<object> edgeCellInfos;
		/// <summary>
		/// Filled only by the Path-based constructor, with one entry per CellEntrance of the path,
		/// so GetEdgeCellInfo finds entries only for such edges.
		/// </summary>
		private readonly IDictionary<object, object> cellEntranceToEdgeCellInfos = new HashMap();
		/// <summary>
		/// Either the Path the constructor receives or, for fixed edges routed through
		/// init_SegmentInfos, a Path built from the cut pieces.
		/// </summary>
		internal Path path;

		/// <summary>
		/// One slot per bend (segment count minus one); slot i holds the first cell of segment i+1.
		/// </summary>
		internal PartitionCell[] entryCells;
		/// <summary>
		/// For bend i, the cell of a horizontal piece next to the bend: either the piece before the
		/// last in segment i or the second piece of segment i+1. The latter overwrites the former
		/// when both are horizontal.
		/// </summary>
		internal PartitionCell[] horizontalCells;
		/// <summary>
		/// Same as horizontalCells, but for vertical pieces next to bend i.
		/// </summary>
		internal PartitionCell[] verticalCells;

		/// <summary>
		/// Passed in by the first constructor, or filled by EdgeRouter.BuildOrthogonalSegments in
		/// the second.
		/// </summary>
		internal IList<object> sourceCellSegments;

		/// <summary>
		/// Both ports stay null until the properties are set; CreateStrongSourcePort and
		/// CreateStrongTargetPort then fall back to a point on the node border.
		/// </summary>
		YPoint strongSourcePort;
		YPoint strongTargetPort;

		/// <summary>
		/// Flat list of CellSegmentInfo in path order, with ascending SegmentIndex values; this is
		/// the input of ConfigureSegmentInfos.
		/// </summary>
		internal ObjectArrayList pathCellSegments;

		//for labels
		ObjectArrayList labelPoints;

		//limit for double calculations
		const double epsilon = 0.000001;

		/// <summary>
		/// Tolerance for floating point comparisons.
		/// </summary>
		const double DOUBLE_TOLERANCE = 0.000001D;

		/// <summary>
		/// Builds a fixed edge from given line segments, which are cut at partition cell borders so
		/// that each segment gets cell pieces and a location.
		/// </summary>
		internal EdgeInfo(Edge edge, LineSegment[] lineSegments, IList<object> sourceCellSegments,
				PathSearchConfiguration configuration) {
			pathSearchConfiguration = configuration;
			this.edge = edge;
			this.isFixed = true;
			// Fixed edges carry no per-cell path information.
			this.edgeCellInfos = ListUtilities.EmptyList;
			this.sourceCellSegments = sourceCellSegments;
			init_SegmentInfos(lineSegments, configuration);
		}

		/// <summary>
		/// Builds a fixed edge from the edge's current path in the graph.
		/// </summary>
		internal EdgeInfo(Edge edge, PathSearchConfiguration config) {
			pathSearchConfiguration = config;
			this.edge = edge;
			this.isFixed = true;
			this.edgeCellInfos = ListUtilities.EmptyList;
			LayoutGraph graph = config.Graph;

			// With orthogonal bends, the router supplies the segments and they are cut at cell
			// borders. Otherwise each kept segment becomes a SegmentInfo directly, without cell
			// pieces, and pathCellSegments and path are left unset.
			if (EdgeRouter.HasOrthogonalBends(edge, graph)) {
				sourceCellSegments = new ObjectArrayList();
				LineSegment[] lineSegments = EdgeRouter.BuildOrthogonalSegments(edge, graph, sourceCellSegments);
				init_SegmentInfos(lineSegments, config);
			} else {
				IList<object> points = new ObjectArrayList();
				ILineSegmentCursor pc = graph.GetPath(edge).LineSegments();
				{
					while (pc.Ok) {
						LineSegment lineSegment = pc.LineSegment;
						// Non-axis-aligned segments are dropped, and so are axis-aligned ones no
						// longer than epsilon.
						bool tmpIsOrthogonal = EdgeRouter.IsAxisAlignedSegment(lineSegment);
						//sometimes the point routers result path contain small segments,
						//like lines with mirrored points inside
						if (tmpIsOrthogonal && (lineSegment.Length() > epsilon)) {
							points.Add(lineSegment);
						}
						pc.Next();
					}
				}
				// Indices count only the kept segments, so they stay consecutive even when
				// segments were dropped.
				segmentInfos = new SegmentInfo[points.Count];
				for (int i = 0; i < points.Count; i++) {
					segmentInfos[i] = new SegmentInfo(edge, i, (LineSegment)points[i]);
				}
			}
		}

		/// <summary>
		/// Builds a non-fixed edge from a searched path. The order matters: the cell infos come
		/// first, then the flat piece list, then the SegmentInfos; both Adjust calls then narrow
		/// the location ranges of those SegmentInfos.
		/// </summary>
		public EdgeInfo(Edge edge, Path path, PathSearchConfiguration configuration) {
			pathSearchConfiguration = configuration;
			this.edge = edge;
			this.path = path;
			this.isFixed = false;
			SegmentedPathRequest edgePathRequest = GetEdgePathRequest();
			// Passing the map fills cellEntranceToEdgeCellInfos, so GetEdgeCellInfo works for this
			// edge.
			edgeCellInfos = CreateEdgeCellInfos(path, edgePathRequest, configuration.GetPortCandidateInfo(edge),
					cellEntranceToEdgeCellInfos);
			pathCellSegments = CreatePathFromEdgeCellInfos(edgeCellInfos);
			ConfigureSegmentInfos(pathCellSegments);
			// Narrows the second and second-to-last segments first; AdjustExtensions then clamps
			// all non-fixed segments against the content anchor node, if there is one.
			AdjustExtensionsOne(segmentInfos);
			AdjustExtensions(segmentInfos);
		}

		/// <summary>
		/// Cuts each line segment into one CellSegmentInfo per partition cell. Each piece has a
		/// single-value location range, so the segment stays where it is.
		/// </summary>
		void init_SegmentInfos(LineSegment[] lineSegments, PathSearchConfiguration pathSearchConfiguration) {
			pathCellSegments = new ObjectArrayList();
			GraphPartition graphPartition = pathSearchConfiguration.EdgeRouter.Partition;

			int lineSegmentIndex = 0;
			for (int i = 0; i < lineSegments.Length; i++) {
				// Resetting the cell per line segment marks the first piece, which
				// LocatePartitionCell and DividePartitionCell probe from just behind the start.
				PartitionCell partitionCell = null;
				LineSegment lineSegment = lineSegments[i];
				// Zero-length segments are skipped without advancing lineSegmentIndex, so segment
				// indices count only the non-empty segments.
				if (lineSegment.Length() == 0) {
					continue;
				}

				Direction direction = GetDirectionOfLineSegment(lineSegment);

				LineSegment remainder = lineSegment;
				// Each pass finds the cell holding the start of the remainder and cuts it at that
				// cell's border. divided[1] is null once the stop point lies inside the cell,
				// which ends the loop.
				while (remainder != null) {
					bool first = partitionCell == null;
					partitionCell = LocatePartitionCell(remainder, graphPartition, partitionCell, direction);
					LineSegment[] divided = DividePartitionCell(remainder, partitionCell, direction, first);

					double location;
					Interval segmentLocationRange;
					// location is the constant coordinate of the segment; the range spans the
					// piece along its direction. For example, the piece (2,5)-(10,5) gets location
					// 5 and range 2..10.
					if (EdgeRouter.IsHorizontalSegment(remainder)) {
						location = remainder.FirstEndPoint.Y;
						segmentLocationRange = new Interval(divided[0].FirstEndPoint.X, divided[0].SecondEndPoint.X);
					} else {
						location = remainder.FirstEndPoint.X;
						segmentLocationRange = new Interval(divided[0].FirstEndPoint.Y, divided[0].SecondEndPoint.Y);
					}
					if ((segmentLocationRange.Size > 0.0D) || first) {
						CellSegmentInfo si = new CellSegmentInfo(edge, lineSegmentIndex, direction,
								new Interval(location, location), segmentLocationRange, segmentLocationRange,
								partitionCell);
						si.Location = location;
						pathCellSegments.Add(si);
					}
					remainder = divided[1];
				}

				lineSegmentIndex++;
			}

			// Groups the pieces into one SegmentInfo per line segment index.
			ConfigureSegmentInfos(pathCellSegments);

			// Each segment takes the location of its first piece and is marked as belonging to a
			// fixed edge.
			for (int i = 0; i < SegmentCount(); i++) {
				CellSegmentInfo csi = segmentInfos[i].GetCellSegmentInfo(0);
				segmentInfos[i].Location = csi.Location;
				segmentInfos[i].SetAssociatedWithFixedEdge(true);
			}
			path = new Path(edge, pathCellSegments);
		}

		/// <summary>
		/// Collapses each segment's location range to its current location; for example, location
		/// 40 gives range 40..40. Each SegmentGroup is updated only once, because the set's TryAdd
		/// rejects groups already seen. The edge cell infos are refreshed afterwards.
		/// </summary>
		internal virtual void UpdateInfo() {
			HashSet segmentGroups = new HashSet();
			for (int i = 0; i < segmentInfos.Length; i++) {
				SegmentInfo segment = segmentInfos[i];
				double location = segment.Location;
				Interval locationRange = new Interval(location, location);
				segment.SetLocationRange(locationRange);
				SegmentGroup segmentGroup = segment.SegmentGroup;
				if (segmentGroup != null && segmentGroups.TryAdd(segmentGroup)) {
					segmentGroup.SetCommonLocationRange(locationRange);
					segmentGroup.CommonSegmentInfo.SetLocationRange(locationRange);
				}
			}
			IEnumerator cellInfos = EdgeCellInfos.GetEnumerator();
			while (cellInfos.MoveNext()) {
				((EdgeCellInfo)cellInfos.Current).UpdateEdgeCellInfo(this);
			}
		}

		/// <summary>
		/// Retrieves the path request created for this edge by the current layout data provider.
		/// </summary>
		/// <returns>the path request object created for this edge</returns>
		internal virtual SegmentedPathRequest GetEdgePathRequest() {
			// Asks the provider afresh on each call; no request is cached here.
			return pathSearchConfiguration.GetLayoutDataProvider().GetPathRequest(edge,
					pathSearchConfiguration.EdgeRouter.Partition);
		}

		/// <summary>
		/// Returns the next cell, where the specified line segment is partially
		/// or completely located.
		/// 
		/// An exception is thrown if no such cell can be found.
		/// </summary>
		/// <param name="segment">the segment</param>
		/// <param name="graphPartition">the partition that holds the cells</param>
		/// <param name="partitionCell">the current cell or <c>null</c> for the first cell</param>
		/// <param name="direction">the direction of the segment</param>
		/// <returns>
		/// the next cell, where the specified line segment ends( or partially is placed in)
		/// </returns>
		static PartitionCell LocatePartitionCell(LineSegment segment, GraphPartition graphPartition,
				PartitionCell partitionCell, Direction direction) {
			// The probe point lies 2*epsilon from the start along the segment: backwards on the
			// first call (no current cell), forwards afterwards. For (0,0)-(10,0), the first probe
			// is (-0.000002,0) and later probes are (0.000002,0). Segments of at most 3*epsilon
			// use their end point instead.
			double x, y;
			double len = SegmentLength(segment);
			int sign = partitionCell == null ? -1 : 1;
			if (len > (3 * epsilon)) {
				x = segment.FirstEndPoint.X
					+ sign * ((segment.SecondEndPoint.X - segment.FirstEndPoint.X) / len)
						* epsilon * 2.0D;
				y = segment.FirstEndPoint.Y
					+ sign * ((segment.SecondEndPoint.Y - segment.FirstEndPoint.Y) / len)
						* epsilon * 2.0D;
			} else {
				x = segment.SecondEndPoint.X;
				y = segment.SecondEndPoint.Y;
			}
			IList<object> partitionCells;
			// If the probe is still inside the current cell, enlarged by epsilon, no move to a
			// neighbour is needed.
			if (partitionCell != null) {
				YRectangle pcmb = partitionCell.Bounds;
				if (YRectangle.Contains(pcmb.X - epsilon, pcmb.Y - epsilon, pcmb.Width + (2 * epsilon),
						pcmb.Height + (2 * epsilon), x, y, true)) {
					return partitionCell;
				}
			}

			// On the first call the partition is queried with a 2*epsilon square around the probe,
			// and the first cell returned is used.
			if (partitionCell == null) {
				YRectangle rectangle = new YRectangle(x - epsilon, y - epsilon, (2 * epsilon),
						(2 * epsilon));
				partitionCells = graphPartition.GetCells(rectangle);
			} else {
				IList<object> neighbors = graphPartition.GetNeighbors(partitionCell);
				partitionCells = new YList();
				IEnumerator it = neighbors.GetEnumerator();
				while (it.MoveNext()) {
					PartitionCell neighbor = (PartitionCell)it.Current;
					YRectangle von = neighbor.Bounds;
					if (YRectangle.Contains(von.X - epsilon, von.Y - epsilon, von.Width + (2 * epsilon),
							von.Height + (2 * epsilon), x, y, true)) {
						if (direction.Equals(PathSearch.GetEnterDirection(partitionCell, neighbor))) {
							((YList)partitionCells).AddFirst(neighbor);
						} else {
							partitionCells.Add(neighbor);
						}
					}
				}
			}
			if (CollectionExtensions.IsEmptyCollection<object>(partitionCells)) {
				throw new InvalidOperationException("Did not find a next cell for the line segment");
			}
			return (PartitionCell)partitionCells[0];
		}

		/// <summary>
		/// Axis-aligned segments are measured by their coordinate difference alone; any other
		/// segment uses Length.
		/// </summary>
		static double SegmentLength(LineSegment segment) {
			if (EdgeRouter.IsHorizontalSegment(segment)) {
				return Math.Abs(segment.DeltaX);
			}

			if (EdgeRouter.IsVerticalSegment(segment)) {
				return Math.Abs(segment.DeltaY);
			}

			return segment.Length();
		}

		/// <summary>
		/// y grows downwards here: (5,0)-(5,8) is Down. A zero-length or diagonal segment throws,
		/// which is why init_SegmentInfos skips zero lengths first.
		/// </summary>
		static Direction GetDirectionOfLineSegment(LineSegment lineSegment) {
			YPoint A = lineSegment.FirstEndPoint;
			YPoint B = lineSegment.SecondEndPoint;
			if (A.X < B.X && Math.Abs(A.Y - B.Y) < DOUBLE_TOLERANCE) {
				return Direction.Right;
			}

			if (A.Y < B.Y && Math.Abs(A.X - B.X) < DOUBLE_TOLERANCE) {
				return Direction.Down;
			}

			if (B.X < A.X && Math.Abs(A.Y - B.Y) < DOUBLE_TOLERANCE) {
				return Direction.Left;
			}

			if (B.Y < A.Y && Math.Abs(A.X - B.X) < DOUBLE_TOLERANCE) {
				return Direction.Up;
			}

			throw new ArgumentException("Segment isn't orthogonal");
		}

		/// <summary>
		/// Divides the given line segment into a segment that terminates at the border
		/// of the current cell and a possible remainder segment that completely lies within the
		/// next cell
		/// </summary>
		static LineSegment[] DividePartitionCell(LineSegment segment, PartitionCell partitionCell,
				Direction direction, bool fromInside) {
			// Requires the segment to start inside the given cell, checked with the same probe
			// point as LocatePartitionCell, and throws otherwise.
			YRectangle bounds = partitionCell.Bounds;
			YPoint start = segment.FirstEndPoint;
			YPoint stop = segment.SecondEndPoint;

			double x, y;
			double len = SegmentLength(segment);
			int sign = fromInside ? -1 : 1;
			if (len > (3 * epsilon)) {
				x = start.X + sign * ((stop.X - start.X) / len) * epsilon * 2.0D;
				y = start.Y + sign * ((stop.Y - start.Y) / len) * epsilon * 2.0D;
			} else {
				x = stop.X;
				y = stop.Y;
			}
			double minx = bounds.X;
			double width = bounds.Width;
			double miny = bounds.Y;
			double height = bounds.Height;
			if (!YRectangle.Contains(minx - epsilon, miny - epsilon, width + (2 * epsilon), height
					+ (2 * epsilon), x, y, true)) {
				throw new ArgumentException("LineSegment doesn't start in passed cell");
			}

			// Only the coordinate along the direction is tested. If the stop point lies within the
			// cell's extent on that axis (with epsilon tolerance), the whole segment stays in the
			// cell and there is no remainder.
			if (direction.Horizontal && InRangeWithEpsilon(minx, minx + width, stop.X)
					|| !direction.Horizontal && InRangeWithEpsilon(miny, miny + height, stop.Y)) {
				return new LineSegment[] { segment, null };
			}

			// Cuts at the cell side the segment heads towards. A cell spanning X 0..10 splits the
			// Right segment (2,5)-(25,5) into (2,5)-(10,5) and (10,5)-(25,5).
			YPoint border = null;
			if (Direction.Right.Equals(direction)) {
				border = new YPoint(partitionCell.MaxX, start.Y);
			} else if (Direction.Left.Equals(direction)) {
				border = new YPoint(partitionCell.MinX, start.Y);
			} else if (Direction.Down.Equals(direction)) {
				border = new YPoint(start.X, partitionCell.MaxY);
			} else {
				border = new YPoint(start.X, partitionCell.MinY);
			}
			return new LineSegment[] { new LineSegment(start, border), new LineSegment(border, stop) };
		}

		static bool InRangeWithEpsilon(double min, double max, double value) {
			// Inclusive range test widened by epsilon on both ends; 10.0000005 counts as inside
			// 0..10.
			return (value + epsilon >= min) && (value - epsilon <= max);
		}

		public virtual bool Fixed { get { return isFixed; } }

		/// <summary>
		/// Restricts the location ranges of the non-fixed segments so that they keep
		/// a minimum distance to the border of the node that holds the content edge part.
		/// </summary>
		/// <param name="segmentInfos">the segments to adjust</param>
		void AdjustExtensions(SegmentInfo[] segmentInfos) {
			// Only the first segment request that has content edge info is used; without one, no
			// range changes.
			EdgeRouter router = pathSearchConfiguration.EdgeRouter;
			SegmentedPathRequest edgePathRequest = pathSearchConfiguration
					.GetLayoutDataProvider().GetPathRequest(edge, router.Partition);
			ContentEdgeInfo ei = null;
			IEnumerator it = edgePathRequest.GetSegmentRequests().GetEnumerator();
			while (it.MoveNext()) {
				ei = ((PathRequest)it.Current).GetContentEdgeInfo();
				if (ei != null) {
					// ensure that start/end segment do not overlap with content nodes!
					break;
				}
			}
			if (ei != null) {
				// The margin is at least 5, even if the router's node-to-edge distance is smaller.
				double minDist = Math.Max(5, router.MinimumNodeToEdgeDistance);

				Node group = ei.GetAnchorNode();
				YRectangle box = pathSearchConfiguration.Graph.GetBoundingBox(group);

				double xmin = box.X + minDist;
				double xmax = box.X + box.Width - minDist;

				double ymin = box.Y + minDist;
				double ymax = box.Y + box.Height - minDist;

				// Vertical segments are placed by X and horizontal ones by Y. With box X 100 and
				// width 50, minDist 5 gives 105..145, so the range 90..120 becomes 105..120.
				// Ranges that lie entirely outside the band are left as they are.
				for (int i = 0; i < segmentInfos.Length; ++i) {
					SegmentInfo si = segmentInfos[i];
					if (si.Fixed) {
						// skip fixed segments
						continue;
					}
					Interval range = si.LocationRange;
					double newMin = range.Min;
					double newMax = range.Max;
					bool changed = false;
					if (si.Vertical) {
						if ((range.Min < ((xmin) + epsilon)) && (range.Max >= xmin)) {
							newMin = (xmin);
							changed = true;
						}
						if ((range.Max > ((xmax) - epsilon)) && (range.Min <= xmax)) {
							newMax = (xmax);
							changed = true;
						}
					} else {
						if ((range.Min < ((ymin) + epsilon)) && (range.Max >= ymin)) {
							newMin = (ymin);
							changed = true;
						}
						if ((range.Max > ((ymax) - epsilon)) && (range.Min <= ymax)) {
							newMax = (ymax);
							changed = true;
						}
					}
					if (changed) {
						si.SetLocationRange(new Interval(newMin, newMax));
					}
				}
			}
		}

		/// <summary>
		/// The second segment's location sets the length of the first segment, and the
		/// second-to-last segment's location sets the length of the last one. With exactly two
		/// segments, start is segment 1 and stop is segment 0.
		/// </summary>
		void AdjustExtensionsOne(SegmentInfo[] segmentInfos) {
			if (segmentInfos.Length > 1) {
				EdgeLayoutDescriptor descriptor = pathSearchConfiguration.EdgeRouter.GetEdgeLayoutDescriptor(edge);
				ContentEdgeInfo[] edgeInfos = GetContentEdgeInfo();
				SegmentInfo start = segmentInfos[1];
				AdjustSegmentExtension(start, edge.Source, edgeInfos[0], (descriptor.MinimumFirstSegmentLength));
				SegmentInfo stop = segmentInfos[segmentInfos.Length - 2];
				AdjustSegmentExtension(stop, edge.Target, edgeInfos[1], (descriptor.MinimumLastSegmentLength));
			}
		}

		/// <summary>
		/// Changes the location range of the given segment so that it keeps the given distance
		/// to the node, or, if the node holds the content edge part, to the node's border.
		/// </summary>
		/// <param name="segmentInfo">the segment to adjust</param>
		/// <param name="node">the end node</param>
		/// <param name="endEdgeInfo">the content edge info at this end, may be <c>null</c></param>
		/// <param name="centerDistance">the distance to keep</param>
		void AdjustSegmentExtension(SegmentInfo segmentInfo, Node node, ContentEdgeInfo endEdgeInfo,
				double centerDistance) {
			// The halo enlarges the node's keep-out area on each side.
			YRectangle nodeBounds = pathSearchConfiguration.Graph.GetBoundingBox(node);
			NodeHalo nh = NodeHalo.GetHalo(pathSearchConfiguration.Graph, node);

			// Case one: the node is not the anchor of the content info. The segment must stay
			// outside the node, plus the distance and the halo. Case two (else): the node holds
			// the content part, and the segment must stay inside it, minus the distance.
			if (!(endEdgeInfo != null && (node == endEdgeInfo.GetAnchorNode()))) {
				Interval contentIv;
				Interval edgeContentIv;
				if (segmentInfo.Vertical) {
					contentIv = new Interval(nodeBounds.X, nodeBounds.X + nodeBounds.Width);
					edgeContentIv = new Interval(contentIv.Min - centerDistance - nh.left, contentIv.Max
							+ centerDistance + nh.right);
				} else {
					contentIv = new Interval(nodeBounds.Y, nodeBounds.Y + nodeBounds.Height);
					edgeContentIv = new Interval(contentIv.Min - centerDistance - nh.Top, contentIv.Max
							+ centerDistance + nh.bottom);
				}

				Interval iv = segmentInfo.LocationRange;
				// A range that starts before the node's near side is capped below the band, but
				// never below its own minimum. Any other range is pushed past the band. With node
				// X 100..150, distance 10 and no halo, the band is 90..160; 50..120 becomes
				// 50..90, and 120..200 becomes 160..200.
				if (edgeContentIv.Intersects(iv, DOUBLE_TOLERANCE))
				{
					if (iv.Min < ((contentIv.Min) + epsilon))
					{
						double newMax = Math.Max(iv.Min, edgeContentIv.Min);
						segmentInfo.SetLocationRange(new Interval(iv.Min, newMax));
					}
					else
					{
						double newMin = Math.Min(edgeContentIv.Max, iv.Max);
						segmentInfo.SetLocationRange(new Interval(newMin, iv.Max));
					}
				}
			} else {
				double nmin;
				double nmax;
				if (segmentInfo.Vertical) {
					nmin = nodeBounds.X;
					nmax = nodeBounds.X + nodeBounds.Width;
				} else {
					nmin = nodeBounds.Y;
					nmax = nodeBounds.Y + nodeBounds.Height;
				}
				// Same clamp as in AdjustExtensions. With node Y 0..100 and distance 20, the range
				// -10..50 becomes 20..50.
				Interval newRange = new Interval(nmin + centerDistance, nmax - centerDistance);

				Interval r = segmentInfo.LocationRange;
				double newMin = r.Min;
				double newMax = r.Max;
				bool changed = false;
				double min = newRange.Min;
				if ((r.Min < (min + epsilon)) && (r.Max >= min)) {
					newMin = (min);
					changed = true;
				}
				double max = newRange.Max;
				if ((r.Max > ((max) - epsilon)) && (r.Min <= max)) {
					newMax = (max);
					changed = true;
				}
				if (changed) {
					segmentInfo.SetLocationRange(new Interval(newMin, newMax));
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="ContentEdgeInfo"/> objects for the
		/// intra-node edge parts at the source and target side of this edge.
		/// An entry is <c>null</c> if no intra-node edge part is defined at that side.
		/// </summary>
		ContentEdgeInfo[] GetContentEdgeInfo() {
			// The first request gives the source side and the last gives the target side; with a
			// single request, both entries come from it.
			IList<object> relatedPathRequests = pathSearchConfiguration.GetLayoutDataProvider()
					.GetPathRequest(edge, pathSearchConfiguration.EdgeRouter.Partition)
					.GetSegmentRequests();
			PathRequest sourcePathRequest = (PathRequest)relatedPathRequests[0];
			PathRequest targetPathRequest = (PathRequest)relatedPathRequests[(relatedPathRequests.
					Count) - 1];
			return new ContentEdgeInfo[]
							{
								sourcePathRequest.GetContentEdgeInfo(),
								targetPathRequest.GetContentEdgeInfo()
							};
		}

		/// <summary>
		/// Creates the <see cref="EdgeCellInfo"/>s for the provided path.
		/// 
		/// If port candidate information is available, the exit interval of the last cell
		/// is placed at the location of the first matching port candidate.
		/// </summary>
		/// <param name="path">The path for which the edge cell infos are to be configured</param>
		/// <param name="obj">the containing obj</param>
		/// <param name="pci">the associated port candidate info</param>
		/// <param name="entranceToCellInfo">receives the edge cell info for each cell entrance, may be <c>null</c></param>
		/// <returns>configured edge cell infos for the provided path</returns>
		internal static IList<object> CreateEdgeCellInfos(Path path, object obj, PortAssignment pci, IDictionary<object, object> entranceToCellInfo) {
			// An empty path yields the empty list and leaves the map untouched.
			if (path.Length() == 0) {
				return ListUtilities.EmptyList;
			}
			IList<object> ecis = new YList();

			CellEntrance lastEntrance = null;
			OrthogonalInterval lastExitInterval = null;

			// start from the target side and move towards the source side
			for (int i = path.Length() - 1; i >= 0; i--) {
				CellEntrance currentEntrance = path.GetEntrance(i);
				PartitionCell currentCell = currentEntrance.Cell;
				OrthogonalInterval currentExitInterval = currentEntrance.EnterInterval;

				// The first cell has no enter interval. Its info uses the next cell's enter
				// interval and enter direction, with no from-direction.
				if (i == 0 && currentExitInterval == null) {
					// the first cell has no entrance information.
					OrthogonalInterval entranceInterval = lastExitInterval;
					EdgeCellInfo eci = new EdgeCellInfo(obj, currentCell, null, entranceInterval,
							null, lastEntrance.EnterDirection, 0);
					eci.isUpdated = currentEntrance.marked;
					ecis.Insert(0, eci);

					if (entranceToCellInfo != null) {
						entranceToCellInfo[currentEntrance] = eci;
					}

				} else if (lastEntrance != null) {
					// we have an exist of a cell and a entrance of a following cell.
					// These two form the edgeInfo for the current cell
					OrthogonalInterval entranceInterval = lastExitInterval;
					Direction fromDirection = currentEntrance.EnterDirection;
					Direction toDirection = lastEntrance.EnterDirection;
					// When the cell is entered and left in the same direction and both intervals
					// overlap, the cell's interval shrinks to the overlap so the edge can pass
					// straight through.
					if (fromDirection == toDirection
							&& currentExitInterval.Intersects(entranceInterval, 0.0)) {
						// move the exit interval to the entrance interval if they
						// intersect
						currentExitInterval = OrthogonalInterval.CalculateIntersection(lastExitInterval,
								currentEntrance.EnterInterval);
					}

					EdgeCellInfo eci = new EdgeCellInfo(obj, currentCell, currentExitInterval,
							entranceInterval, fromDirection, toDirection, 0);
					eci.isUpdated = currentEntrance.marked;
					ecis.Insert(0, eci);

					if (entranceToCellInfo != null) {
						entranceToCellInfo[currentEntrance] = eci;
					}

				} else {
					// the last path cell has no exit information. We try to determine it from the
					// port candidates
					if (pci != null) {
						IList<object> matchedPortCandidates = pci
								.FilterFixed(pci.GetPathCandidates(path, false));
						if (!CollectionExtensions.IsEmptyCollection<object>(matchedPortCandidates)) {
							bool horizontalDir = currentEntrance.EnterDirection.Vertical;

							PortCandidate pc = (PortCandidate)matchedPortCandidates[0];
							YPoint location = pci.GetPortPoint(pc, false);
							double minor = horizontalDir ? location.X : location.Y;
							double major = currentExitInterval.Location;
							currentExitInterval = new OrthogonalInterval(minor, minor, major, !horizontalDir);
						}
					}

					EdgeCellInfo eci = new EdgeCellInfo(obj, currentCell, currentExitInterval, null,
							currentEntrance.EnterDirection, null, 0);

					eci.isUpdated = currentEntrance.marked;
					ecis.Insert(0, eci);

					if (entranceToCellInfo != null) {
						entranceToCellInfo[currentEntrance] = eci;
					}
				}

				lastExitInterval = currentExitInterval;
				lastEntrance = currentEntrance;
			}
			// The result is read-only.
			return ListUtilities.AsUnmodifiableList(ecis);
		}

		/// <summary>
		/// Chains the cells: each cell's enter segment index is the exit segment index of the cell
		/// before it (0 for the first cell). The index is set before the cell's pieces and exit
		/// index are read.
		/// </summary>
		ObjectArrayList CreatePathFromEdgeCellInfos(IList<object> edgeCellInfos) {
			int index = 0;
			ObjectArrayList thePath = new ObjectArrayList();
			IEnumerator iterator = edgeCellInfos.GetEnumerator();

			// general segment configuration. No special treatment for start and end segment
			while (iterator.MoveNext()) {
				EdgeCellInfo eci = (EdgeCellInfo)iterator.Current;
				eci.EnterSegmentIndex = index;
				YList segments = eci.CellSegmentInfos;
				thePath.AddAll(segments);
				index = eci.ExitSegmentIndex;
				ICursor c = segments.Cursor();
				while (c.Ok) {
					((CellSegmentInfo)c.Current).flagged = (eci.isUpdated);
					c.Next();
				}
			}
			return thePath;
		}

		/// <summary>
		/// Expects pieces in path order, with SegmentIndex values that rise from 0 without gaps.
		/// The array size comes from the last piece, and the running counter index, not
		/// SegmentIndex, picks each slot.
		/// </summary>
		void ConfigureSegmentInfos(ObjectArrayList path) {
			if (path.IsEmpty()) {
				this.segmentInfos = new SegmentInfo[0];
				return;
			}
			SegmentInfo[] newSegmentInfos = new SegmentInfo[((CellSegmentInfo)path[path.Count - 1])
					.SegmentIndex + 1];

			entryCells = new PartitionCell[newSegmentInfos.Length - 1];
			horizontalCells = new PartitionCell[newSegmentInfos.Length - 1];
			verticalCells = new PartitionCell[newSegmentInfos.Length - 1];

			Direction lastDirection = null;
			int index = -1;
			CellSegmentInfo firstCsi = null;
			Interval locationRange = null;
			Interval extensionRange = null;
			IList<object> cellSegmentInfos = new ObjectArrayList();

			// we don't need to create cell segment infos for each cell line segment if two or more
			// line segments are placed in one partition cell
			IEnumerator pathSegments = path.GetEnumerator();
			// A segment is emitted when the next index shows up, so at that point currentCsi is
			// the first piece of the following segment. The last segment is emitted after the
			// loop.
			while (pathSegments.MoveNext()) {
				CellSegmentInfo currentCsi = (CellSegmentInfo)pathSegments.Current;
				if (index != currentCsi.SegmentIndex) {
					if (firstCsi != null) {
						Direction currentDirection = currentCsi.Direction;
						SegmentInfo newSegmentInfo = new SegmentInfo(edge, index, firstCsi.Direction,
								firstCsi.LocationRange, locationRange, extensionRange,
								cellSegmentInfos);
						cellSegmentInfos = new ObjectArrayList();
						newSegmentInfos[index] = newSegmentInfo;
						// A U-turn (the following segment runs opposite to the preceding one) sets
						// the middle segment's alignment: Min after Down or Right, Max after Left
						// or Up. For example, Right, Down, Left gives the Down segment Min. The
						// first and last segments never get one.
						if (lastDirection != null
								&& (currentDirection.Mirror == lastDirection)) {
							if (Direction.Down != lastDirection) {
								if (Direction.Right == lastDirection) {
									newSegmentInfo.PreferredAlignment = (Alignment.Min);
								} else {
									newSegmentInfo.PreferredAlignment = (Alignment.Max);
								}
							} else {
								newSegmentInfo.PreferredAlignment = (Alignment.Min);
							}
						}
						lastDirection = firstCsi.Direction;
					}
					firstCsi = currentCsi;
					// MinExtension values are merged with a union, and null ones are skipped;
					// MaxExtension values are always merged with a union.
					extensionRange = currentCsi.MaxExtension;
					locationRange = currentCsi.MinExtension;
					index++;
				} else {
					if (currentCsi.MinExtension == null) {
						locationRange = locationRange;
					} else if (locationRange == null) {
						locationRange = currentCsi.MinExtension;
					} else {
						locationRange = Interval.CalculateUnion(locationRange, currentCsi.MinExtension);
					}
					extensionRange = Interval.CalculateUnion(extensionRange, currentCsi.MaxExtension);
				}
				cellSegmentInfos.Add(currentCsi);
			}

			if (firstCsi != null) {
				newSegmentInfos[newSegmentInfos.Length - 1] = new SegmentInfo(edge, newSegmentInfos.Length
						- 1, firstCsi.Direction, firstCsi.LocationRange, locationRange, extensionRange,
						cellSegmentInfos);
			}

			//fill entryCells, horizontalCells, verticalCells
			for (int i = 0; i < newSegmentInfos.Length - 1; i++) {
				SegmentInfo currentSegment = newSegmentInfos[i];
				SegmentInfo nextSegment = newSegmentInfos[i + 1];
				PartitionCell neighborCell = nextSegment.GetCellSegmentInfo(0).Cell;
				entryCells[i] = neighborCell;

				if (currentSegment.CellSegmentInfoCount() > 1) {
					CellSegmentInfo csi = currentSegment.GetCellSegmentInfo(currentSegment.CellSegmentInfoCount()
							- 2);
					if (csi.Vertical) {
						verticalCells[i] = csi.Cell;
					} else {
						horizontalCells[i] = csi.Cell;
					}
				}

				if (nextSegment.CellSegmentInfoCount() > 1) {
					CellSegmentInfo csi = nextSegment.GetCellSegmentInfo(1);
					if (csi.Vertical) {
						verticalCells[i] = csi.Cell;
					} else {
						horizontalCells[i] = csi.Cell;
					}
				}
			}

			segmentInfos = newSegmentInfos;
		}

		public virtual Edge Edge { get { return edge; } }

		public virtual IList<object> EdgeCellInfos { get { return edgeCellInfos; } }

		/// <summary>
		/// Returns the edge cell information determined for the specified cell entrance.
		/// </summary>
		/// <param name="entrance">the cell entrance that is used to address the edge cell info in question</param>
		/// <returns>
		/// the edge cell information for the cell entrance.
		/// </returns>
		/// <seealso cref="CellEntrance"/>
		public virtual EdgeCellInfo GetEdgeCellInfo(CellEntrance entrance) {
			// Only entrances of the path given to the Path-based constructor have entries here.
			return (EdgeCellInfo)cellEntranceToEdgeCellInfos[entrance];
		}

		public virtual SegmentInfo GetSegmentInfo(int segmentIndex) {
			// An index past the end gives null, which GetNextSegment relies on at the last
			// segment.
			if (segmentIndex >= segmentInfos.Length) {
				return null;
			}

			return segmentInfos[segmentIndex];
		}

		public virtual SegmentInfo GetPreviousSegment(SegmentInfo segment) {
			// The first segment has no predecessor.
			if (segment.SegmentIndex <= 0) {
				return null;
			}

			return GetSegmentInfo(segment.SegmentIndex - 1);
		}

		public virtual SegmentInfo GetNextSegment(SegmentInfo segment) {
			return GetSegmentInfo(segment.SegmentIndex + 1);
		}

		public virtual int SegmentCount() {
			return segmentInfos.Length;
		}

		public override string ToString() {
			// Concatenates the direction names of all segments in order, which gives a compact
			// shape of the route.
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < segmentInfos.Length; ++i) {
				sb.Append(segmentInfos[i].Direction.ToString());
			}
			return sb.ToString();
		}

		public virtual YPoint StrongSourcePort {
			get { return strongSourcePort; }
			// Needs at least one segment. A fixed first segment must already lie on the port's
			// coordinate (X if vertical, Y if horizontal) within tolerance, or the setter throws.
			// For example, a vertical segment fixed at 40 with port (42,0) throws; a non-fixed one
			// is moved to the port.
			set {
				this.strongSourcePort = value;
				SegmentInfo startSegment = segmentInfos[0];
				startSegment.AtStrongPortConstraint = true;
				if (startSegment.Fixed) {
					if ((startSegment.Vertical && Math.Abs(startSegment.Location - value.X) > DOUBLE_TOLERANCE) || (!startSegment.Vertical && Math.Abs(startSegment.Location - value.Y) > DOUBLE_TOLERANCE)) {
						throw new ArgumentException("Port location (" + (value.X) + ", " + (value.Y) + ") contradict the fixed location " + (startSegment.Location) + " of the first segment");
					}
				} else {
					startSegment.Location = startSegment.Vertical ? value.X : value.Y;
				}
			}
		}

		public virtual YPoint StrongTargetPort {
			get { return strongTargetPort; }
			set {
				strongTargetPort = value;
				// Mirrors the source setter, using the last segment.
				SegmentInfo stopSegment = segmentInfos[SegmentCount() - 1];
				stopSegment.AtStrongPortConstraint = true;
				if (stopSegment.Fixed) {
					if ((stopSegment.Vertical && Math.Abs(stopSegment.Location - value.X) > DOUBLE_TOLERANCE) || (!stopSegment.Vertical && Math.Abs(stopSegment.Location - value.Y) > DOUBLE_TOLERANCE)) {
						throw new ArgumentException("Port location (" + (value.X) + ", " + (value.Y) + ") contradict the fixed location " + (stopSegment.Location) + " of the last segment");
					}
				} else {
					stopSegment.Location = stopSegment.Vertical ? value.X : value.Y;
				}
			}
		}

		/// <summary>
		/// Without a set port, the point goes on the node side the first segment leaves through.
		/// For Down with node Y 10 and height 20, that is y 30. When the source is the anchor of
		/// the source-side content info, the opposite side is used.
		/// </summary>
		YPoint CreateStrongSourcePort() {
			if (strongSourcePort != null) {
				return strongSourcePort;
			}

			YRectangle bounds = pathSearchConfiguration.Graph.GetBoundingBox(edge.Source);
			SegmentInfo segmentInfo = segmentInfos[0];
			ContentEdgeInfo[] edgeInfos = GetContentEdgeInfo();
			bool reverse = edgeInfos[0] != null && edgeInfos[0].GetAnchorNode() == edge.Source;
			Direction dir = segmentInfo.Direction;
			if ((Direction.Down == dir && !reverse)
					|| (Direction.Up == dir && reverse)) {
				return new YPoint(segmentInfo.Location, bounds.Y + bounds.Height);
			} else if ((Direction.Up == dir && !reverse)
					|| (Direction.Down == dir && reverse)) {
				return new YPoint(segmentInfo.Location, bounds.Y);
			} else if ((Direction.Left == dir && !reverse)
					|| (Direction.Right == dir && reverse)) {
				return new YPoint(bounds.X, segmentInfo.Location);
			} else {
				return new YPoint(bounds.X + bounds.Width, segmentInfo.Location);
			}
		}

		/// <summary>
		/// Mirrors CreateStrongSourcePort: a Down segment arrives at the top of the target node,
		/// and a content anchor at the target flips the side.
		/// </summary>
		YPoint CreateStrongTargetPort() {
			if (strongTargetPort != null) {
				return strongTargetPort;
			}

			YRectangle bounds = pathSearchConfiguration.Graph.GetBoundingBox(edge.Target);
			SegmentInfo segmentInfo = segmentInfos[segmentInfos.Length - 1];
			ContentEdgeInfo[] edgeInfos = GetContentEdgeInfo();
			bool reverse = edgeInfos[1] != null && edgeInfos[1].GetAnchorNode() == edge.Target;
			Direction dir = segmentInfo.Direction;
			if ((Direction.Down == dir && !reverse)
					|| (Direction.Up == dir && reverse)) {
				return new YPoint(segmentInfo.Location, bounds.Y);
			} else if ((Direction.Up == dir && !reverse)
					|| (Direction.Down == dir && reverse)) {
				return new YPoint(segmentInfo.Location, bounds.Y + bounds.Height);
			} else if ((Direction.Left == dir && !reverse)
					|| (Direction.Right == dir && reverse)) {
				return new YPoint(bounds.X + bounds.Width, segmentInfo.Location);
			} else {
				return new YPoint(bounds.X, segmentInfo.Location);
			}
		}

		public virtual LineSegment[] CalculateLineSegments() {
			// n segments give n-1 bends plus two port points, which is n+1 points and thus exactly
			// n line segments.
			LineSegment[] result = new LineSegment[SegmentCount()];
			YPoint previous = null;
			int l = 0;
			IEnumerator iterator = CalculatePathPoints().GetEnumerator();
			while (iterator.MoveNext()) {
				YPoint current = (YPoint)iterator.Current;
				if (previous != null) {
					result[l++] = new LineSegment(previous, current);
				}
				previous = current;
			}
			return result;
		}

		public virtual YList CalculatePathPoints() {
			YList points = new YList();
			points.Add(CreateStrongSourcePort());
			points.Splice(CreatePathPointsExceptPortCandidates());
			points.Add(CreateStrongTargetPort());
			return points;
		}

		YList CreatePathPointsExceptPortCandidates() {
			YList points = new YList();

			// A single segment has no bends, so only the two port points remain.
			if (segmentInfos.Length <= 1) {
				return points;
			} else if (!IsFullyLocated()) {
				throw new Exception("found segments without fixed locations!");
			}

			// Each bend takes one coordinate from the current segment and keeps the other from the
			// segment before, which assumes the orientations alternate. Vertical x=40, horizontal
			// y=70, vertical x=90 gives (40,70) and (90,70). The first segment's value in the
			// unused coordinate is overwritten at i=1.
			SegmentInfo firstSegmentInfo = segmentInfos[0];
			double x = firstSegmentInfo.Location;
			double y = firstSegmentInfo.Location;
			for (int i = 1; i < segmentInfos.Length; ++i) {
				SegmentInfo segmentInfo = segmentInfos[i];
				if (segmentInfo.Vertical) {
					x = segmentInfo.Location;
				} else {
					y = segmentInfo.Location;
				}

				points.Add(new YPoint(x, y));
			}
			return points;
		}

		bool IsFullyLocated() {
			for (int i = 0; i < segmentInfos.Length; ++i) {
				// Every segment must be fixed; one open segment fails the whole check.
				if (!segmentInfos[i].Fixed) {
					return false;
				}
			}

			return true;
		}

		internal virtual void InjectSegments(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2) {
			// fix the passed segmentInfos order so that segmentInfo1 < segmentInfo2
			bool firstLower = segmentInfo1.SegmentIndex < segmentInfo2.SegmentIndex;
			// Both segments go in at the lower of their two indices, in index order. For four
			// segments and indices 1 and 2, the old segments 1..3 move to 3..5 with updated
			// indices; the injected ones keep their own indices.
			int insertIndex = firstLower ? segmentInfo1.SegmentIndex : segmentInfo2.SegmentIndex;

			SegmentInfo[] newSegmentInfos = new SegmentInfo[segmentInfos.Length + 2];
			for (int i = 0; i < insertIndex; ++i) {
				newSegmentInfos[i] = segmentInfos[i];
			}
			newSegmentInfos[insertIndex] = firstLower ? segmentInfo1 : segmentInfo2;
			newSegmentInfos[insertIndex + 1] = firstLower ? segmentInfo2 : segmentInfo1;
			for (int i = insertIndex; i < segmentInfos.Length; ++i) {
				SegmentInfo segment = segmentInfos[i];
				segment.SetSegmentIndex(i + 2);
				newSegmentInfos[i + 2] = segment;
			}

			this.segmentInfos = newSegmentInfos;
		}

		/// <summary>
		/// Returns the intermediate routing points defined for this edge.
		/// </summary>
		internal virtual IList<object> GetIntermediateRoutingPoints() {
			// Read from the provider's edge request on each call.
			return pathSearchConfiguration.GetLayoutDataProvider().GetEdgeRequest(edge).IntermediateRoutingPoints;
		}

		internal virtual void SetLabelPoints(ObjectArrayList labelPoints) {
			// Stores the given list itself, not a copy.
			this.labelPoints = labelPoints;
		}

		internal virtual ObjectArrayList GetLabelPoints() {
			return labelPoints;
		}
	}
}
