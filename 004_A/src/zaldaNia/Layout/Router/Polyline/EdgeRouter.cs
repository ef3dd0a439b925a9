/*
 * Routes the edges of a LayoutGraph through the free space between nodes, labels and other
 * obstacles, mostly orthogonally and optionally as polylines. ApplyLayout runs any core layout,
 * marks the edges to route, and then calls DoInnerLayout, either directly or wrapped in a
 * label-layout translator. DoInnerLayout creates the PolylineRoutingContext and calls RouteEdges
 * once for the whole graph, or once per bus group plus once for the remaining edges. Each
 * RouteEdges pass builds a graph partition over the obstacle decomposition, searches paths per
 * edge group within a time budget, and turns them into routes with channel-based routing. It then
 * optionally reroutes crossing edges, converts routes to polylines, finalizes the paths and runs
 * crossing removal. The fields graphPartition, currentPathSearch, pathRouting and routingContext
 * hold the state of the current run, and RouteEdges needs routingContext to be set first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using Edge = zaldaNia.Algorithms.Edge;
using LineSegment = zaldaNia.Algorithms.Geometry.LineSegment;
using ListCell = zaldaNia.Algorithms.ListCell;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// Layout stage that routes the edges of a graph orthogonally, or optionally as polylines,
	/// around nodes and labels.
	/// </summary>
	/// <remarks>
	/// The free space of the graph is decomposed into a partition of cells in which a path search
	/// computes the routes of the edges. Edges that belong to a bus are routed with shared backbone
	/// segments. The computation can be limited by a maximum duration.
	/// </remarks>
	public class EdgeRouter : LayoutStageBase
	{
		/// <summary>
		/// Absolute tolerance for the strict geometry tests: a coordinate difference smaller than
		/// this counts as zero, so a segment whose x values differ by 0.0000005 is vertical.
		/// </summary>
		internal const double Epsilon = 0.000001;
		/// <summary>
		/// Loose tolerance of just over one unit. IsOrthogonalPathLoose and
		/// IsNearlyOrthogonalSegment accept offsets up to this value, so an offset of 0.5 passes
		/// the loose test but fails the strict one.
		/// </summary>
		internal const double EpsilonLoose = 1.000001;
		/// <summary>
		/// Lower bound, in milliseconds, for the per-edge search time that RouteEdges passes to the
		/// path search context when MaximumDuration is finite.
		/// </summary>
		private const int MinimumDurationPerEdge = 100;

		/// <summary>
		/// Tolerance used only by IsOrthogonalPolyline, both to call a segment orthogonal and to
		/// accept a 45-degree segment whose |dx| and |dy| differ by at most this much.
		/// </summary>
		private const double Tolerance = 0.01;

		/// <summary>
		/// Created anew in each RouteEdges pass. CleanUpGraphPartition clears it and sets it to
		/// null, so Partition returns null between passes.
		/// </summary>
		private GraphPartition graphPartition;
		/// <summary>
		/// Created lazily by GetObstaclePartition and reused by every RouteEdges pass of one
		/// ApplyLayout call. ApplyLayout resets it to null so each layout starts with a fresh
		/// decomposition.
		/// </summary>
		private IObstaclePartition obstaclePartition;
		/// <summary>
		/// Created lazily by GetPathSearch. It is kept across passes but cleared at the end of each
		/// RouteEdges pass.
		/// </summary>
		private PathSearch currentPathSearch;
		/// <summary>
		/// Created lazily by GetPathRouting. RouteEdges cleans it up at the end of each pass, and
		/// ApplyLayout resets it to null.
		/// </summary>
		private ChannelBasedPathRouting pathRouting;
		/// <summary>
		/// Non-null only while DoInnerLayout runs. GetEdgeLayoutDescriptor, CreateEdgeGroups and
		/// most of RouteEdges read edge flags and descriptors from it.
		/// </summary>
		private PolylineRoutingContext routingContext;
		private EdgeLayoutDescriptor defaultEdgeLayoutDescriptor;
		/// <summary>
		/// Holds the Scope value as an sbyte. The Scope setter only ever stores one of three
		/// accepted values.
		/// </summary>
		private sbyte scope;
		private object affectedEdgesDpKey;
		private object affectedNodesDpKey;
		private bool considerNodeLabels;
		private bool ignoreInnerNodeLabels;
		private bool considerEdgeLabels;
		private bool integratedEdgeLabeling;
		private Grid grid;
		private bool rerouting;
		/// <summary>
		/// long.MaxValue means no limit. GetTimeLeft and RouteEdges test for exactly this value to
		/// skip all time bookkeeping.
		/// </summary>
		private long maximumDuration = long.MaxValue;
		private bool polylineRouting;
		private IList<object> partitionExtensions;
		private IList<object> pathSearchExtensions;
		private double preferredPolylineSegmentLength = 30;
		private double maximumPolylineSegmentRatio = 0.3;
		private IComparer<object> edgeComparer;
		private double minimumNodeToEdgeDistance = 10;
		/// <summary>
		/// Copy of the affected-edges data provider, filled at the start of ApplyLayout and
		/// disposed before it returns. IsAffected reads it whenever the scope is not RouteAllEdges.
		/// </summary>
		private IEdgeMap affectedEdges;
		/// <summary>
		/// Set to true for each edge IsAffected accepts. It is handed to the
		/// PolylineRoutingContext, and CreateInnerLayout uses it to find the edges whose labels are
		/// ignored.
		/// </summary>
		private IEdgeMap edgesToRoute;

		/// <summary>
		/// Set at the start of DoInnerLayout. GetTimeLeft measures elapsed time from it, so the
		/// budget covers all bus and non-bus passes together.
		/// </summary>
		private long startTime;

		/// <summary>
		/// When true, ApplyLayout runs the routing through CreateInnerLayout. RouteEdges also
		/// requires it before it places edge labels during routing.
		/// </summary>
		internal bool applyLabelStage = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="EdgeRouter"/> class with the given core
		/// algorithm.
		/// </summary>
		public EdgeRouter(ILayoutAlgorithm core = null) : base(core)
		{
			// Defaults to the shared layout keys; the setters below reject null keys.
			affectedEdgesDpKey = LayoutKeys.AffectedEdgesDpKey;
			affectedNodesDpKey = LayoutKeys.AffectedNodesDpKey;
			defaultEdgeLayoutDescriptor = new EdgeLayoutDescriptor();
		}

		/// <summary>
		/// Gets or sets the maximum duration in milliseconds the router may spend for the layout.
		/// </summary>
		/// <remarks>
		/// Each edge gets at least 100 milliseconds. The default is <c>long.MaxValue</c>, i.e. no limit.
		/// </remarks>
		/// <exception cref="ArgumentException">If the value is negative.</exception>
		public virtual long MaximumDuration
		{
			get { return maximumDuration; }
			set 
			{
				// Zero is accepted. GetTimeLeft then turns non-positive at once, but RouteEdges
				// still gives each edge at least MinimumDurationPerEdge.
				if (value < 0)
				{
					throw new ArgumentException("Negative Maximum Duration");
				}
				maximumDuration = value;
			}
		}

		/// <summary>
		/// Gets the <see cref="EdgeLayoutDescriptor">layout descriptor</see> used for edges
		/// without an individual descriptor.
		/// </summary>
		/// <remarks>
		/// Individual descriptors can be registered with <see cref="EdgeLayoutDescriptorDpKey"/>.
		/// </remarks>
		public virtual EdgeLayoutDescriptor DefaultEdgeLayoutDescriptor
		{
			get
			{
				return defaultEdgeLayoutDescriptor;
			}
		}

		/// <summary>
		/// Returns the layout descriptor that applies to the given edge.
		/// </summary>
		internal protected virtual EdgeLayoutDescriptor GetEdgeLayoutDescriptor(Edge edge)
		{
			// During a run, descriptors come from the routing context, which was built with
			// DefaultEdgeLayoutDescriptor. Outside a run they are read from the data provider.
			if (routingContext != null)
			{
				return routingContext.GetEdgeLayoutDescriptor(edge);
			}
			return GetConfiguredEdgeLayoutDescriptor(edge);
		}

		/// <summary>
		/// Lookup order: the value registered under EdgeLayoutDescriptorDpKey for this edge, then
		/// the default descriptor. A missing provider and a provider that returns null for the edge
		/// both fall back to the default.
		/// </summary>
		private EdgeLayoutDescriptor GetConfiguredEdgeLayoutDescriptor(Edge edge)
		{
			IDataProvider dp = edge.Graph.GetDataProvider(EdgeLayoutDescriptorDpKey);
			if (dp != null) 
			{
				EdgeLayoutDescriptor descriptor = (EdgeLayoutDescriptor)dp.Get(edge);
				if (descriptor != null) 
				{
					return descriptor;
				}
			}
			return defaultEdgeLayoutDescriptor;
		}

		/// <summary>
		/// Gets or sets whether edge labels are placed as part of the routing.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool IntegratedEdgeLabeling
		{
			get
			{
				return integratedEdgeLabeling;
			}
			set
			{
				integratedEdgeLabeling = value;
			}
		}

		/// <summary>
		/// Gets or sets whether polyline edge routes are computed from the orthogonal routes.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool PolylineRouting
		{
			get
			{
				return polylineRouting;
			}
			set 
			{
				polylineRouting = value;
			}
		}

		/// <summary>
		/// Gets or sets the preferred length of the non-orthogonal segments of polyline routes.
		/// </summary>
		/// <remarks>The default is <c>30.0</c>.</remarks>
		/// <exception cref="ArgumentException">If the value is negative.</exception>
		public virtual double PreferredPolylineSegmentLength
		{
			get
			{
				return preferredPolylineSegmentLength;
			}
			set 
			{
				if (value < 0.0)
				{
					throw new ArgumentException("The polyline segment length is negative: "
							+ value);
				}
				preferredPolylineSegmentLength = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum ratio of non-orthogonal segments in polyline routes.
		/// </summary>
		/// <remarks>The value lies between <c>0</c> and <c>0.5</c>; the default is <c>0.3</c>.</remarks>
		/// <exception cref="ArgumentException">If the value is negative or greater than 0.5.</exception>
		public virtual double MaximumPolylineSegmentRatio
		{
			get
			{
				return maximumPolylineSegmentRatio;
			}
			set 
			{
				// Both bounds are inclusive, so 0.0 and 0.5 are valid and 0.51 throws.
				if (value < 0.0 || value > 0.5)
				{
					throw new ArgumentException("The maximum segment length ratio is negative or greater than 0.5: "
							+ value);
				}
				maximumPolylineSegmentRatio = value;
			}
		}

		/// <summary>
		/// Gets or sets whether edges with crossings or overlaps are rerouted after the first routing pass.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool Rerouting
		{
			get
			{
				return rerouting;
			}
			set 
			{
				rerouting = value;
			}
		}

		/// <summary>
		/// Gets or sets which edges are routed by this layout algorithm.
		/// </summary>
		/// <exception cref="ArgumentException">If the scope is not supported.</exception>
		public virtual Scope Scope
		{
			get
			{
				return (Scope)scope;
			}
			set 
			{
				// Only these three scopes are stored. Any other value throws before the field
				// changes, so Scope keeps its previous value.
				switch (value)
				{
					case Scope.RouteAllEdges:
					case Scope.RouteAffectedEdges:
					case Scope.RouteEdgesAtAffectedNodes:
						break;
					default:
						throw new ArgumentException("Not a valid scope: "
							+ ((sbyte)value));
				}
				scope = (sbyte)value;
			}
		}

		/// <summary>
		/// Gets or sets the data provider key for the affected nodes.
		/// </summary>
		/// <remarks>The default is <see cref="LayoutKeys.AffectedNodesDpKey"/>.</remarks>
		/// <exception cref="ArgumentException">If the key is <c>null</c>.</exception>
		public virtual object AffectedNodesDpKey
		{
			get 
			{
				return affectedNodesDpKey;
			}
			set 
			{
				if (value == null)
				{
					throw new ArgumentException(
						"The given data provider key is null.");
				}
				affectedNodesDpKey = value;
			}
		}

		/// <summary>
		/// Gets or sets the data provider key for the affected edges.
		/// </summary>
		/// <remarks>The default is <see cref="LayoutKeys.AffectedEdgesDpKey"/>.</remarks>
		/// <exception cref="ArgumentException">If the key is <c>null</c>.</exception>
		public virtual object AffectedEdgesDpKey
		{
			get
			{
				return affectedEdgesDpKey;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException(
						"The given data provider key is null.");
				}
				affectedEdgesDpKey = value;
			}
		}

		/// <summary>
		/// Gets or sets the comparer that defines the order in which the edges are routed.
		/// </summary>
		/// <remarks>
		/// If no comparer is set, the one returned by <see cref="CreateDefaultEdgeOrderComparer"/> is used.
		/// </remarks>
		public virtual IComparer<object> EdgeComparer
		{
			get
			{
				return edgeComparer;
			}
			set
			{
				edgeComparer = value;
			}
		}

		/// <summary>
		/// Determines whether the given edge is routed.
		/// </summary>
		/// <remarks>
		/// Returns <c>true</c> for all edges if all edges are routed.
		/// </remarks>
		protected internal virtual bool IsAffected(Edge edge, Graph graph)
		{
			// With RouteAllEdges every edge is routed, whatever the affected-edges provider says.
			// Otherwise the edge must be marked in affectedEdges, and a missing map counts as not
			// affected.
			if (Scope == Scope.RouteAllEdges)
			{
				return true;
			}
			return affectedEdges != null && affectedEdges.GetBool(edge);
		}

		/// <summary>
		/// Walks consecutive points and fails at the first pair whose x and y both differ by more
		/// than Epsilon. For (0,0) to (5,0.5), dx is 5 and dy is 0.5, so it returns false. A path
		/// with no point pairs returns true.
		/// </summary>
		internal static bool IsOrthogonalPath(Edge edge, LayoutGraph graph)
		{
			YPointPath path = graph.GetPath(edge);
			YPoint point = null;
			IPointCursor cursor = path.Points();
			while (cursor.Ok)
			{
				YPoint point2 = cursor.Point;
				// A pair fails only when both coordinates differ; differing in one coordinate
				// alone is an axis-parallel step.
				if (point != null && Math.Abs(point.X - point2.X) > Epsilon && !(Math.Abs(point.Y - point2.Y) <= Epsilon))
				{
					return false;
				}
				point = point2;
				cursor.Next();
			}
			return true;
		}

		/// <summary>
		/// Same walk as IsOrthogonalPath with EpsilonLoose. (0,0) to (5,0.5) passes here because
		/// 0.5 is within 1.000001, and StraightenNearlyOrthogonalPath uses exactly this gap between
		/// the two tests.
		/// </summary>
		internal static bool IsOrthogonalPathLoose(Edge edge, LayoutGraph graph)
		{
			YPointPath path = graph.GetPath(edge);
			YPoint point = null;
			IPointCursor cursor = path.Points();
			while (cursor.Ok)
			{
				YPoint point2 = cursor.Point;
				if (point != null && Math.Abs(point.X - point2.X) > EpsilonLoose && !(Math.Abs(point.Y - point2.Y) <= EpsilonLoose))
				{
					return false;
				}
				point = point2;
				cursor.Next();
			}
			return true;
		}

		/// <summary>
		/// True when x or y differs by less than Epsilon. A zero-length segment also counts as
		/// orthogonal.
		/// </summary>
		private static bool IsOrthogonalSegment(YPoint point1, YPoint point2)
		{
			return ((Math.Abs((double) (point1.X - point2.X)) < Epsilon) || (Math.Abs((double) (point1.Y - point2.Y)) < Epsilon));
		}

		/// <summary>
		/// True when the x offset, or else the y offset, lies strictly between Epsilon and
		/// EpsilonLoose, such as a dx of 0.3. The other axis is not checked, so this only makes
		/// sense for a segment that has already failed IsOrthogonalSegment.
		/// </summary>
		private static bool IsNearlyOrthogonalSegment(YPoint point1, YPoint point2)
		{
			if (Math.Abs(point1.X - point2.X) > Epsilon && Math.Abs(point1.X - point2.X) < EpsilonLoose)
			{
				return true;
			}
			return Math.Abs(point1.Y - point2.Y) > Epsilon && Math.Abs(point1.Y - point2.Y) < EpsilonLoose;
		}
		
		/// <summary>
		/// Compares current with the reversed previous vector and folds results above pi to 2*pi
		/// minus the value, so turns of the same size to either side give the same result in [0,
		/// pi].
		/// </summary>
		private static double GetTurnAngle(YVector previous, YVector current)
		{
			double angle = YVector.Angle(current, new YVector(-(double) previous.X, -(double) previous.Y));
			if (angle > 3.1415926535897931)
			{
				return (6.2831853071795862 - angle);
			}
			return angle;
		}

		/// <summary>
		/// Each of these four predicates accepts the angle within 0.01 radians of its target: pi/2
		/// here, then 3*pi/4, pi, and either 2*pi or 0.
		/// </summary>
		private static bool IsRightAngle(double angle)
		{
			return ((angle - 0.01) < 1.5707963267948966) && ((angle + 0.01) > 1.5707963267948966);
		}

		private static bool IsDiagonalAngle(double angle)
		{
			return ((angle - 0.01) < 2.356194490192345) && ((angle + 0.01) > 2.356194490192345);
		}

		private static bool IsStraightAngle(double angle)
		{
			return ((angle - 0.01) < 3.1415926535897931) && ((angle + 0.01) > 3.1415926535897931);
		}

		private static bool IsFullAngle(double angle)
		{
			// Both ends of the circle are accepted, because the folding in GetTurnAngle can leave
			// a value near 0 as well as near 2*pi.
			return (((angle - 0.01) < 6.2831853071795862) && ((angle + 0.01) > 6.2831853071795862)) || (((angle - 0.01) < 0.0) && ((angle + 0.01) > 0.0));
		}

		/// <summary>
		/// True only when every segment is axis-aligned, non-degenerate, and changes between
		/// horizontal and vertical at each bend. A zero-length segment or two horizontal segments
		/// in a row return false. FinalizeEdgePaths hides edges for which this holds, so
		/// collinear-bend removal leaves them alone.
		/// </summary>
		private static bool IsAlternatingOrthogonalPath(YPointPath path)
		{
			LineSegment previous = null;
			ILineSegmentCursor cursor = path.LineSegments();
			while (cursor.Ok)
			{
				LineSegment segment = cursor.LineSegment;
				if (!IsAxisAlignedSegment(segment) || ((segment.DeltaX == 0.0) && (segment.DeltaY == 0.0)))
				{
					return false;
				}
				if ((previous != null) && ((!IsHorizontalSegment(previous) || !IsVerticalSegment(segment)) && (!IsVerticalSegment(previous) || !IsHorizontalSegment(segment))))
				{
					return false;
				}
				previous = segment;
				cursor.Next();
			}
			return true;
		}

		/// <summary>
		/// True when all points lie on one horizontal or vertical line through the first point and
		/// some point lies outside the span between the first and last points. For the vertical
		/// path (0,0),(0,-10),(0,40), the span is [0,40] and -10 is outside, so it returns true. An
		/// empty path returns false.
		/// </summary>
		private static bool IsStraightPathWithOvershoot(YPointPath path)
		{
			if (path.Length() == 0)
			{
				return false;
			}
			// The orientation comes from the first segment alone. A path that later leaves that
			// line is rejected by the loop below.
			bool vertical = IsVerticalSegment(path.GetLineSegment(0));
			YPoint first = path.First;
			IPointCursor cursor = path.Points();
			while (cursor.Ok)
			{
				YPoint point = cursor.Point;
				if ((vertical && Math.Abs(point.X - first.X) > Epsilon) || (!vertical && !(Math.Abs(point.Y - first.Y) <= Epsilon)))
				{
					return false;
				}
				cursor.Next();
			}
			if (vertical)
			{
				// Only reached for a vertical path. The check is done again on x in the horizontal
				// branch below.
				double minY = Math.Min(path.First.Y, path.Last.Y);
				double maxY = Math.Max(path.First.Y, path.Last.Y);
				IPointCursor cursor2 = path.Points();
				while (cursor2.Ok)
				{
					YPoint point2 = cursor2.Point;
					if ((point2.Y + Epsilon < minY) || !(point2.Y - Epsilon <= maxY))
					{
						return true;
					}
					cursor2.Next();
				}
				return false;
			}
			double minX = Math.Min(path.First.X, path.Last.X);
			double maxX = Math.Max(path.First.X, path.Last.X);
			IPointCursor cursor3 = path.Points();
			while (cursor3.Ok)
			{
				YPoint point3 = cursor3.Point;
				if ((point3.X + Epsilon < minX) || !(point3.X - Epsilon <= maxX))
				{
					return true;
				}
				cursor3.Next();
			}
			return false;
		}

		/// <summary>
		/// Drops each point within Epsilon of the point just before it in the path. Because the
		/// comparison is with the previous raw point and not the last kept one, a chain of tiny
		/// steps is dropped completely even when its total length exceeds Epsilon.
		/// </summary>
		internal static YPoint[] GetDistinctPathPoints(Edge edge, LayoutGraph graph)
		{
			ObjectArrayList list = new ObjectArrayList();
			YPoint point = null;
			IPointCursor cursor = graph.GetPath(edge).Points();
			while (cursor.Ok)
			{
				YPoint point2 = cursor.Point;
				if ((point == null) || (YPoint.Distance(point, point2) > Epsilon))
				{
					list.Add(point2);
				}
				point = point2;
				cursor.Next();
			}
			return (YPoint[]) list.ToArray(new YPoint[list.Count]);
		}

		/// <summary>
		/// Runs the non-strict IsOrthogonalPolyline on the distinct points. SelectEdgesForRerouting
		/// only collects segments from edges that pass this test.
		/// </summary>
		internal static bool HasOrthogonalBends(Edge edge, LayoutGraph graph)
		{
			return IsOrthogonalPolyline(GetDistinctPathPoints(edge, graph), false);
		}

		/// <summary>
		/// Needs at least two points and orthogonal first and last segments. Every inner segment
		/// longer than Tolerance must be orthogonal or exactly diagonal, and its turn from the last
		/// such segment must be right, diagonal, straight or full. For (0,0),(10,0),(20,10) the
		/// second segment has dx = dy = 10 and counts as diagonal instead of failing.
		/// </summary>
		internal static bool IsOrthogonalPolyline(YPoint[] points, bool strict)
		{
			if ((points.Length >= 2) && (IsOrthogonalSegment(points[0], points[1]) && IsOrthogonalSegment(points[points.Length - 2], points[points.Length - 1])))
			{
				YVector previous = new YVector(points[1], points[0]);
				bool previousOrthogonal = true;
				for (int i = 1; i < (points.Length - 1); i++)
				{
					double deltaX = Math.Abs((double) (points[i].X - points[i + 1].X));
					double deltaY = Math.Abs((double) (points[i].Y - points[i + 1].Y));
					// A segment is orthogonal if either delta is below Tolerance. It is only
					// examined further when some delta exceeds Tolerance, so tiny segments are
					// skipped and do not replace previous.
					bool orthogonal = (deltaX < Tolerance) || (deltaY < Tolerance);
					if (deltaX > Tolerance || deltaY > Tolerance)
					{
						if (!orthogonal && !(Math.Abs((double) (deltaX - deltaY)) <= Tolerance))
						{
							return false;
						}
						YVector current = new YVector(points[i + 1], points[i]);
						double angle = GetTurnAngle(previous, current);
						if (!IsRightAngle(angle) && (!IsDiagonalAngle(angle) && (!IsStraightAngle(angle) && !IsFullAngle(angle))))
						{
							return false;
						}
						// In strict mode, two non-orthogonal segments in a row are allowed only
						// when they continue in a straight line, so a diagonal zig-zag fails.
						if (strict && (!previousOrthogonal && (!orthogonal && !IsStraightAngle(angle))))
						{
							return false;
						}
						previous = current;
					}
					previousOrthogonal = orthogonal;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the value lies strictly within 0.000001 of -1, for example -0.9999995.
		/// </summary>
		internal static bool IsOppositeDirection(double value)
		{
			return ((-1.000001 < value) && (value < -0.999999));
		}

		/// <summary>
		/// Drops segments no longer than Epsilon together with the distance at the same position,
		/// and rewrites distances in place so the two lists stay aligned. distances may be shorter
		/// than segments, and segments left without a distance are kept. A null or empty segment
		/// list returns an empty array and leaves distances as it was.
		/// </summary>
		private static LineSegment[] RemoveShortSegments(IList<object> segments, IList<object> distances)
		{
			if ((segments != null) && (segments.Count != 0))
			{
				ObjectArrayList list = new ObjectArrayList();
				ObjectArrayList list2 = new ObjectArrayList(distances.Count);
				IToggleable distanceIterator = CollectionExtensions.AsIterator<object>(distances);
				IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
				while (segmentIterator.IsEnabled())
				{
					LineSegment segment = (LineSegment)segmentIterator.GetValue();
					if (segment.Length() > Epsilon)
					{
						list.Add(segment);
						if (distanceIterator.IsEnabled())
						{
							list2.Add(distanceIterator.GetValue());
						}
					}
					else if (distanceIterator.IsEnabled())
					{
						// GetValue advances the iterator, so this bare call skips the distance
						// paired with the dropped segment.
						distanceIterator.GetValue();
					}
				}
				distances.Clear();
				CollectionExtensions.TryAddRange<object>(distances, list2);
				return (LineSegment[]) list.ToArray(new LineSegment[list.Count]);
			}
			return new LineSegment[0];
		}

		/// <summary>
		/// Removes consecutive points that are equal under Equals. A null path or a path with at
		/// most one point is returned as it is.
		/// </summary>
		private static YPointPath RemoveDuplicatePoints(YPointPath path)
		{
			if ((path != null) && (path.Length() > 1))
			{
				ObjectArrayList list = new ObjectArrayList(path.Length());
				YPoint point = null;
				IPointCursor cursor = path.Points();
				while (cursor.Ok)
				{
					YPoint other = cursor.Point;
					if ((point == null) || !point.Equals(other))
					{
						list.Add(other);
					}
					point = other;
					cursor.Next();
				}
				return new YPointPath(list);
			}
			return path;
		}

		/// <summary>
		/// Same merge as BuildOrthogonalSegments, with the collected distances thrown away.
		/// </summary>
		internal static LineSegment[] GetOrthogonalSegments(Edge edge, LayoutGraph graph)
		{
			return BuildOrthogonalSegments(edge, graph, new ObjectArrayList());
		}

		/// <summary>
		/// Merges the edge path into alternating axis-parallel runs and adds a corner on the
		/// current run's line wherever the direction changes. For each corner it records in
		/// distances how far the new segment's start lay off that line. For (0,0),(10,0),(10,20) it
		/// yields (0,0)-(10,0) and (10,0)-(10,20) with distances [0].
		/// </summary>
		internal static LineSegment[] BuildOrthogonalSegments(Edge edge, LayoutGraph graph, IList<object> distances)
		{
			IList<object> list = new ObjectArrayList();
			bool vertical = false;
			YPoint point = null;
			LineSegment segment = null;
			LineSegment[] segments = GetLineSegments(edge, graph);
			// A path with fewer than two distinct points yields no segments and adds nothing to
			// distances.
			if (segments.Length == 0)
			{
				return segments;
			}
			for (int i = 0; i < segments.Length; i++)
			{
				segment = segments[i];
				// The first segment sets the start point and orientation. A non-axis first segment
				// counts as horizontal here.
				if (point == null)
				{
					point = segment.FirstEndPoint;
					vertical = IsVerticalSegment(segment);
				}
				else if ((IsVerticalSegment(segment) && !vertical) || (IsHorizontalSegment(segment) && vertical))
				{
					YPoint item;
					if (vertical)
					{
						item = new YPoint(point.X, segment.FirstEndPoint.Y);
						distances.Add(Math.Abs((double)(point.X - segment.FirstEndPoint.X)));
					}
					else
					{
						item = new YPoint(segment.FirstEndPoint.X, point.Y);
						distances.Add(Math.Abs((double)(point.Y - segment.FirstEndPoint.Y)));
					}
					list.Add(new LineSegment(point, item));
					point = item;
					vertical = !vertical;
				}
				else if (!IsAxisAlignedSegment(segment))
				{
					// A diagonal segment is replaced by a corner on the current line. If the next
					// segment turns, the corner sits at the diagonal's end coordinate; otherwise
					// it sits halfway so the jog is split.
					LineSegment next = ((i + 1) < segments.Length) ? segments[i + 1] : null;
					bool turns = next != null && IsVerticalSegment(next) != vertical;
					YPoint end = segment.SecondEndPoint;
					YPoint corner;
					if (turns)
					{
						corner = vertical ? new YPoint(point.X, end.Y) : new YPoint(end.X, point.Y);
					}
					else
					{
						// Example: running horizontally at y=0, the diagonal (10,0)-(20,10)
						// followed by a horizontal segment gives the corner (15,0) and distance 5.
						// The next horizontal segment then adds the corner (15,10) with distance
						// |15-20| = 5.
						corner = vertical
							? new YPoint(point.X, end.Y - (segment.DeltaY / 2.0))
							: new YPoint(end.X - (segment.DeltaX / 2.0), point.Y);
					}
					list.Add(new LineSegment(point, corner));
					double distance = Math.Abs(segment.FirstEndPoint.X - end.X);
					if (!turns)
					{
						distance /= 2.0;
					}
					distances.Add(distance);
					point = corner;
					vertical = !vertical;
				}
			}
			// Closes the route from the last corner to the end of the final segment, which is
			// always the path's last point.
			list.Add(new LineSegment(point, segment.SecondEndPoint));
			return RemoveShortSegments(list, distances);
		}

		/// <summary>
		/// Returns the segments of the path after consecutive equal points have been removed. Paths
		/// with one point or none give an empty array.
		/// </summary>
		internal static LineSegment[] GetLineSegments(Edge edge, LayoutGraph graph)
		{
			YPointPath path = RemoveDuplicatePoints(graph.GetPath(edge));
			if (path.Length() <= 1)
			{
				return new LineSegment[0];
			}
			ILineSegmentCursor cursor = path.LineSegments();
			LineSegment[] segmentArray = new LineSegment[cursor.Size];
			int num = 0;
			while (cursor.Ok)
			{
				segmentArray[num] = cursor.LineSegment;
				cursor.Next();
				num++;
			}
			return segmentArray;
		}

		#region Edge label settings

		/// <summary>
		/// Gets or sets whether node labels are considered during routing.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool ConsiderNodeLabels
		{
			get
			{
				return considerNodeLabels;
			}
			set
			{
				considerNodeLabels = value;
			}
		}

		/// <summary>
		/// Gets or sets whether node labels inside their nodes are ignored during routing.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool IgnoreInnerNodeLabels
		{
			get
			{
				return ignoreInnerNodeLabels;
			}
			set
			{
				ignoreInnerNodeLabels = value;
			}
		}

		/// <summary>
		/// Gets or sets whether edge labels are considered during routing.
		/// </summary>
		/// <remarks>The default is <c>false</c>.</remarks>
		public virtual bool ConsiderEdgeLabels
		{
			get
			{
				return considerEdgeLabels;
			}
			set
			{
				considerEdgeLabels = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the <see cref="Grid">grid</see> to which edge segments are bound.
		/// </summary>
		/// <remarks>The default is <c>null</c>, i.e. no grid.</remarks>
		public virtual Grid Grid
		{
			get
			{
				return grid;
			}
			set
			{
				grid = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum distance between edges and nodes.
		/// </summary>
		/// <remarks>The default is <c>10.0</c>.</remarks>
		/// <exception cref="ArgumentException">If the value is negative.</exception>
		public virtual double MinimumNodeToEdgeDistance
		{
			get
			{
				return minimumNodeToEdgeDistance;
			}
			set 
			{
				if (value < 0.0)
				{
					throw new ArgumentException(
							"Negative minimum node-to-edge distance: "
								+ value);
				}
				minimumNodeToEdgeDistance = value;
			}
		}
		
		/// <summary>
		/// Creates the graph partition that wraps the given decomposition.
		/// </summary>
		/// <param name="decomposition">The obstacle decomposition.</param>
		/// <returns>The new graph partition.</returns>
		protected internal virtual GraphPartition CreateGraphPartition(IObstaclePartition decomposition)
		{
			// Override to supply another partition; RouteEdges calls this once per pass with the
			// shared obstacle decomposition.
			return new GraphPartition(decomposition);
		}

		/// <summary>
		/// Adds all <see cref="RegisteredPartitionExtensions">registered partition extensions</see>
		/// as listeners to the given partition.
		/// </summary>
		/// <param name="partition">The graph partition to configure.</param>
		protected virtual void ConfigureGraphPartition(GraphPartition partition)
		{
			// Attaches each registered extension as a listener. Every element of
			// RegisteredPartitionExtensions must be an IGraphPartitionExtension, or the cast
			// throws.
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(RegisteredPartitionExtensions);
			while (enumerator.IsEnabled())
			{
				IGraphPartitionExtension listener = (IGraphPartitionExtension)enumerator.GetValue();
				partition.AddDynamicDecompositionListener(listener);
			}
		}

		/// <summary>
		/// Cleans up the registered partition extensions, removes them from the given partition
		/// and clears the current partition.
		/// </summary>
		/// <param name="partition">The graph partition to clean up.</param>
		protected virtual void CleanUpGraphPartition(GraphPartition partition)
		{
			// Lets each extension release its data before detaching it. Then it clears and drops
			// the graphPartition field itself, which callers must have passed in as the argument.
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(RegisteredPartitionExtensions);
			while (enumerator.IsEnabled())
			{
				IGraphPartitionExtension listener = (IGraphPartitionExtension)enumerator.GetValue();
				listener.CleanUp();
				partition.RemoveDynamicDecompositionListener(listener);
			}
			graphPartition.Clear();
			graphPartition = null;
		}

		/// <summary>
		/// Gets the list of partition extensions that are added to the graph partition.
		/// </summary>
		public virtual IList<object> RegisteredPartitionExtensions
		{
			get
			{
				// Built lazily with seven default extensions. The live list is returned, so
				// changes made by callers apply from the next ConfigureGraphPartition call.
				if (partitionExtensions == null)
				{
					partitionExtensions = new ObjectArrayList();
					partitionExtensions.Add(new PartitionChangeListener());
					partitionExtensions.Add(new ObstacleChangeListener());
					partitionExtensions.Add(new NodeObstacleAdapter());
					partitionExtensions.Add(new LabelHolder());
					partitionExtensions.Add(new EdgeLabelBounds());
					partitionExtensions.Add(new PartitionGridCellMarker());
					partitionExtensions.Add(new PortObstacleAdapter());
				}
				return partitionExtensions;
			}
		}

		/// <summary>
		/// Creates a new instance of the <c>PathSearch</c> class.
		/// </summary>
		/// <returns>The newly created <c>PathSearch</c> instance.</returns>
		protected virtual PathSearch CreatePathSearch()
		{
			return new PathSearch();
		}

		/// <summary>
		/// Adds all <see cref="RegisteredPathSearchExtensions">registered path search extensions</see>
		/// to the given path search.
		/// </summary>
		/// <param name="pathSearch">The <c>PathSearch</c> instance to configure.</param>
		protected virtual void ConfigurePathSearch(PathSearch pathSearch)
		{
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(RegisteredPathSearchExtensions);
			while (enumerator.IsEnabled())
			{
				PathSearchExtension extension = (PathSearchExtension)enumerator.GetValue();
				pathSearch.AddPathSearchExtension(extension);
			}
		}

		/// <summary>
		/// Gets the list of path search extensions that are added to the path search.
		/// </summary>
		public virtual IList<object> RegisteredPathSearchExtensions
		{
			get
			{
				// Built lazily with the default search extensions, which are added to the search
				// in this order. Every element must be a PathSearchExtension, or
				// ConfigurePathSearch fails on the cast.
				if (pathSearchExtensions == null)
				{
					pathSearchExtensions = new ObjectArrayList();
					pathSearchExtensions.Add(new BusPathSearchExtension());
					pathSearchExtensions.Add(new DirectContentPathSearchExtension());
					pathSearchExtensions.Add(new IntermediatePointPathSearch());
					pathSearchExtensions.Add(new EdgeAlignmentExtension());
					pathSearchExtensions.Add(new NodeCrossingExtension());
					pathSearchExtensions.Add(new NodeDistanceExtension());
					pathSearchExtensions.Add(new GroupNodeCrossingExtension());
					pathSearchExtensions.Add(new GroupNodeDistanceExtension());
					pathSearchExtensions.Add(new NodeLabelCrossingExtension());
					pathSearchExtensions.Add(new EdgeLabelCrossingExtension());
					pathSearchExtensions.Add(new BendsInNodeToEdgeDistanceExtension());
					// One TargetIntervalExtension instance is both given to
					// BendPenaltyCostCalculator and registered itself, so the two share its state.
					TargetIntervalExtension targetIntervalExtension = new TargetIntervalExtension();
					pathSearchExtensions.Add(new BendPenaltyCostCalculator(targetIntervalExtension));
					pathSearchExtensions.Add(new MonotonyViolationExtension());
					pathSearchExtensions.Add(new DistancePenaltyExtension());
					pathSearchExtensions.Add(new PartitionGridCellReentranceExtension());
					pathSearchExtensions.Add(new PortPenaltyExtension());
					pathSearchExtensions.Add(new SharedPortPathSearchExtension());
					pathSearchExtensions.Add(new SourceNodeReentranceExtension());
					pathSearchExtensions.Add(new NodeCornerDistanceExtension());
					pathSearchExtensions.Add(new CrossingCostExtension());
					pathSearchExtensions.Add(new MinimumFirstLastSegmentLengthExtension());
					pathSearchExtensions.Add(new EdgeToEdgeDistanceExtension());
					pathSearchExtensions.Add(targetIntervalExtension);
					pathSearchExtensions.Add(new SelfLoopPenaltySearchExtension());
					pathSearchExtensions.Add(new EdgeGroupingExtension());
				}
				return pathSearchExtensions;
			}
		}

		/// <summary>Creates the path routing.</summary>
		/// <returns>The created path routing.</returns>
		protected virtual ChannelBasedPathRouting CreatePathRouting()
		{
			return new ChannelBasedPathRouting();
		}

		/// <summary>
		/// Creates the obstacle decomposition that is used to create the graph partition.
		/// </summary>
		/// <returns>A new <c>DynamicObstacleDecomposition</c>.</returns>
		protected virtual DynamicObstacleDecomposition CreateObstacleDecomposition()
		{
			return new DynamicObstacleDecomposition();
		}

		/// <summary>
		/// Creates the context for a path search run.
		/// </summary>
		/// <param name="pathSearch">The path search for which this context will be used.</param>
		/// <param name="configuration">The configuration for the path search.</param>
		protected virtual PathSearchContext CreatePathSearchContext(PathSearch pathSearch, PathSearchConfiguration configuration)
		{
			return new PathSearchContext(pathSearch, configuration);
		}

		/// <summary>
		/// Creates the configuration for a path search run.
		/// </summary>
		/// <param name="graph">The graph that will be routed.</param>
		/// <param name="grouping">The grouping support instance for the graph.</param>
		protected virtual PathSearchConfiguration CreateConfiguration(LayoutGraph graph, GroupingSupport grouping)
		{
			return new PathSearchConfiguration(graph, grouping, this);
		}

		/// <summary>
		/// Returns the edge groups that are searched together. Without blocks, each flagged edge
		/// (or each edge when includeAll is set) forms its own group, in cursor order. With blocks,
		/// the order is each block's flagged pending edge alone, then the remaining edges of each
		/// block as one group, then the edges outside any block as single groups.
		/// </summary>
		private IList<object> CreateEdgeGroups(IEdgeCursor edgeCursor, PolylineRoutingContext context, bool includeAll)
		{
			YList list = new YList(); 
			if (!context.HasBlocks()) 
			{
				while (edgeCursor.Ok) 
				{
					Edge edge = edgeCursor.Edge;
					if (includeAll || context.IsEdgeFlagged(edge)) 
					{
						list.Add(new EdgeList(edge));
					}
					edgeCursor.Next();
				}
				return list;
			}
			
			HashMap lists = new HashMap(); 
			YList list2 = new YList(); 
			// A block's pending edge is tested with IsEdgeFlagged even when includeAll is set, and
			// it never joins its block's group.
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(context.GetBlocks());
			while (enumerator.IsEnabled()) 
			{
				NodeRoutingState group = (NodeRoutingState)enumerator.GetValue();
				EdgeList list3 = new EdgeList();
				lists[group] = list3;
				if (group.HasPendingNode()) 
				{
					Edge edge2 = group.PendingEdge();
					if (context.IsEdgeFlagged(edge2)) 
					{
						list2.Add(new EdgeList(edge2));
					}
				}
			}
			while (edgeCursor.Ok) 
			{
				Edge edge3 = edgeCursor.Edge;
				if (includeAll || context.IsEdgeFlagged(edge3)) 
				{
					NodeRoutingState group2 = context.GetEdgeBlock(edge3);
					if (group2 == null) 
					{
						list.Add(new EdgeList(edge3));
					}
					else if (group2.PendingEdge() != edge3) 
					{
						((EdgeList)lists[group2]).Add(edge3);
					}
				}
				edgeCursor.Next();
			}
			IToggleable enumerator2 = CollectionExtensions.AsIterator<object>(context.GetBlocks());
			while (enumerator2.IsEnabled()) 
			{
				NodeRoutingState group3 = (NodeRoutingState)enumerator2.GetValue();
				EdgeList list4 = (EdgeList)lists[group3];
				if (!list4.IsEmpty()) 
				{
					if (group3.HasPendingNode()) 
					{
						SortBlockEdges(list4, context);
					}
					// AddFirst puts later blocks in front. With blocks B1 (pending p, edges a,b)
					// and B2 (edge c) and a loose edge d, the result is [p],[c],[a,b],[d].
					list.AddFirst(list4);
				}
			}
			// Splice moves the groups collected in list behind the pending-edge groups in list2,
			// which is then returned.
			list2.Splice(list);
			return list2;
		}

		private void SortBlockEdges(EdgeList edges, PolylineRoutingContext context) 
		{
			if (edges.Count > 1) 
			{
				// Orders the block's edges by how many of their end nodes are virtual, as counted
				// by EdgeDegreeComparer.
				edges.Sort(new EdgeRouter.EdgeDegreeComparer(context));
			}
		}
		
		/// <summary>
		/// Splits a candidate's direction flags into single codes 1, 4, 8 and 2, with each
		/// flow-relative flag mapped to the same code as its compass counterpart. Any gives the
		/// single code 0xff so it is not split. A candidate with no flags gives an empty array.
		/// </summary>
		private static int[] GetSingleDirections(PortCandidate candidate) 
		{
			if (candidate.Direction == PortDirections.Any) 
			{
				return new[] { 0xff };
			}
			int[] numArray = new int[4];
			int n = 0;
			if (candidate.IsInDirection(PortDirections.North) || candidate.IsInDirection(PortDirections.AgainstTheFlow)) 
			{
				numArray[n++] = 1;
			}
			if (candidate.IsInDirection(PortDirections.East) || candidate.IsInDirection(PortDirections.LeftInFlow)) 
			{
				numArray[n++] = 4;
			}
			if (candidate.IsInDirection(PortDirections.West) || candidate.IsInDirection(PortDirections.RightInFlow)) 
			{
				numArray[n++] = 8;
			}
			if (candidate.IsInDirection(PortDirections.South) || candidate.IsInDirection(PortDirections.WithTheFlow)) 
			{
				numArray[n++] = 2;
			}
			// All four codes were found, so the full array is returned without trimming.
			if (n == numArray.Length) 
			{
				return numArray;
			}
			int[] numArray2 = new int[n];
			for (int i = 0; i < n; ++i) 
			{
				numArray2[i] = numArray[i];
			}
			return numArray2;
		}
		
		/// <summary>
		/// Replaces each candidate that allows several directions by one candidate per direction,
		/// keeping the cost and, for fixed candidates, the offsets. A free candidate for North and
		/// South becomes two free candidates with codes 1 and 2. RouteEdges runs this for both ends
		/// before anything reads the candidates.
		/// </summary>
		private static void SplitPortCandidates(LayoutGraph graph, PolylineRoutingContext context, bool source) 
		{
			if (!context.HasPortCandidates()) 
			{
				return;
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok) 
			{
				Edge edge = edgeCursor.Edge;
				ICollection<object> collection = context.GetPortCandidates(edge, source);
				if (collection != null) 
				{
					bool flag = false;
					YList list = new YList();
					IToggleable enumerator = CollectionExtensions.AsIterator<object>(collection);
					while (enumerator.IsEnabled()) 
					{
						PortCandidate oldCandidate = (PortCandidate) enumerator.GetValue();
						int[] numArray = GetSingleDirections(oldCandidate);
						if (numArray.Length > 1) 
						{
							flag = true;
							for (int i = 0; i < numArray.Length; ++i) 
							{
								PortCandidate candidate = oldCandidate.Fixed
									? PortCandidate.CreateCandidate(oldCandidate.XOffset, oldCandidate.YOffset, (PortDirections) numArray[i], oldCandidate.Cost)
								  : PortCandidate.CreateCandidate((PortDirections) numArray[i], oldCandidate.Cost);
								
								list.Add(candidate);
							}
						} 
						else 
						{
							list.Add(oldCandidate);
						}
					}
					if (flag) 
					{
						context.SetPortCandidates(edge, list, source);
					} 
					else 
					{
						context.SetPortCandidates(edge, collection, source);
					}
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Routes the affected edges of the given graph.
		/// </summary>
		/// <param name="graph">The graph to route.</param>
		public override void ApplyLayout(LayoutGraph graph)
		{   
			// The core layout runs first, so routing sees its final node positions. A graph
			// without edges returns before any data provider is touched.
			if (CoreLayout != null)
			{
				CoreLayout.ApplyLayout(graph);
			}
			if (graph.EdgeCount == 0)
			{
				return;
			}
			CheckNodeSize(graph);
			// Resetting these makes the lazy getters create a fresh partition, decomposition,
			// search and routing for this layout.
			currentPathSearch = null;
			graphPartition = null;
			obstaclePartition = null;
			pathRouting = null;

			// RestoreScope is called on both normal exits below, the early return and the end of
			// the method.
			LayoutPreparation preparation = new LayoutPreparation(graph, this);
			preparation.ValidateDataProvider();
			preparation.ApplyDataProvider();

			// Takes a copy of the affected-edges provider. Without a provider the map keeps its
			// initial values, and only RouteAllEdges selects any edges.
			affectedEdges = graph.CreateEdgeMap();
			IDataProvider dp = graph.GetDataProvider(AffectedEdgesDpKey);
			if (dp != null)
			{
				IEdgeCursor cursor = graph.GetEdgeCursor();
				while (cursor.Ok)
				{
					Edge edge = cursor.Edge;
					affectedEdges.SetBool(edge, dp.GetBool(edge));
					cursor.Next();
				}
			}

			bool flag = false;
			edgesToRoute = graph.CreateEdgeMap();
			IEdgeCursor cursor2 = graph.GetEdgeCursor();
			while (cursor2.Ok)
			{
				Edge edge2 = cursor2.Edge;
				if (IsAffected(edge2, graph))
				{
					edgesToRoute.SetBool(edge2, true);
					flag = true;
				}
				cursor2.Next();
			}
			// No edge selected: both maps are disposed and routing is skipped entirely.
			if (!flag)
			{
				graph.DisposeEdgeMap(affectedEdges);
				graph.DisposeEdgeMap(edgesToRoute);
				preparation.RestoreScope();
				return;
			}

			// Makes the ignored-labels provider visible under the key EdgeLabelBounds reads for
			// the duration of the run; the finally block removes it.
			IDataProvider ignoredLabels = graph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);
			if (ignoredLabels != null)
			{
				graph.AddDataProvider(EdgeLabelBounds.IgnoredLabelsDpKey, ignoredLabels);
			}

			try 
			{
				// With the label stage, routing runs inside CreateInnerLayout's algorithm.
				// Otherwise it runs directly, and integrated labeling is handled afterwards by
				// EdgeLabelSync.
				if (applyLabelStage)
				{
					ILayoutAlgorithm algorithm = CreateInnerLayout(graph);
					algorithm.ApplyLayout(graph);
				}
				else
				{
					DoInnerLayout(graph);
					if (integratedEdgeLabeling)
					{
						EdgeLabelSync.RouteEdgesWithLabels(graph, this);
					}
				}
			}
			finally
			{
				if (ignoredLabels != null)
				{
					graph.RemoveDataProvider(EdgeLabelBounds.IgnoredLabelsDpKey);
				}
				graph.DisposeEdgeMap(affectedEdges);
				graph.DisposeEdgeMap(edgesToRoute);
			}

			preparation.RestoreScope();
		}

		/// <summary>
		/// Wraps the inner layout in a LabelLayoutTranslator only when integrated labeling is on
		/// and no edge label layout provider exists. Labels of edges outside edgesToRoute are then
		/// marked as ignored, together with any labels the previous provider already ignored. The
		/// inner algorithm restores that previous provider once it finishes.
		/// </summary>
		private ILayoutAlgorithm CreateInnerLayout(LayoutGraph graph)
		{
			EdgeRouter.InnerLayoutAlgorithm innerLayout = new InnerLayoutAlgorithm(this);
			if ((graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey) == null) && integratedEdgeLabeling)
			{
				LabelLayoutTranslator translator = new LabelLayoutTranslator();
				translator.TranslateEdgeLabels = true;
				translator.WriteBackEdgeLabels = true;
				translator.AutoFlipping = false;
				translator.CoreLayout = innerLayout;
				// labels of edges that are not routed are ignored
				IDataMap ignoredLabels = Maps.CreateHashedDataMap();
				IEdgeCursor iec = graph.GetEdgeCursor();
				while (iec.Ok)
				{
					Edge edge = iec.Edge;
					if (!edgesToRoute.GetBool(edge))
					{
						IEdgeLabelLayout[] labelLayout = graph.GetLabelLayout(edge);
						if (labelLayout != null)
						{
							for (int i = 0; i < labelLayout.Length; i++)
							{
								ignoredLabels.SetBool(labelLayout[i], true);
							}
						}
					}
					iec.Next();
				}
				IDataProvider currentIgnoredLabels = graph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);
				graph.AddDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey, 
					new EdgeRouter.IgnoredLabelsProvider(ignoredLabels, currentIgnoredLabels));
				innerLayout.SetPreviousIgnoredLabels(currentIgnoredLabels);
				return translator;
			}
			return innerLayout;
		}

		internal virtual void DoInnerLayout(LayoutGraph graph)
		{
			// startTime has to be set before any pass, because GetTimeLeft during bus routing
			// depends on it.
			startTime = LangSupport.GetFixedTimeMillis();
			CheckEvaluationPeriod(startTime);

			// Restarts cell numbering for the new run.
			PartitionCell.ResetIdCounter();
			routingContext = new PolylineRoutingContext(graph, DefaultEdgeLayoutDescriptor, edgesToRoute);
			try
			{
				IList<object> busGroups = BusPathSearchExtension.CreateBusGroups(graph, routingContext);
				// No buses: one pass routes every flagged edge with no bus context.
				if (CollectionExtensions.IsEmptyCollection<object>(busGroups))
				{
					routingContext.SetContext(null);
					RouteEdges(graph, startTime);
				}
				else
				{
					// All flagged edges are hidden first, so each bus pass sees only its own edges
					// plus the unflagged ones as fixed routes.
					LayoutGraphHider hider = new LayoutGraphHider(graph);
					int edgesToProcess = 0;
					double num = 0;
					IEdgeCursor cursor = graph.GetEdgeCursor();
					while (cursor.Ok)
					{
						Edge edge = cursor.Edge;
						EdgeLayoutDescriptor descriptor = routingContext
								.GetEdgeLayoutDescriptor(edge);
						// The bus spacing is the largest MinimumEdgeToEdgeDistance among
						// descriptors that actually penalize edge-to-edge distance.
						if ((descriptor != null) && (descriptor.PenaltySettings.MinimumEdgeToEdgeDistancePenalty > 0))
						{
							num = Math.Max(num, descriptor.MinimumEdgeToEdgeDistance);
						}
						if (routingContext.IsEdgeFlagged(edge))
						{
							hider.Hide(edge);
							edgesToProcess++;
						}
						cursor.Next();
					}

					int num2 = 0;
					IEdgeMap reroutedEdges = graph.CreateEdgeMap();
					Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
					// The lengths in CalculateBusCost are divided by this; a 400 by 300 bounding
					// box gives 700.
					double num3 = boundingBox.Width + boundingBox.Height;

					IToggleable enumerator = CollectionExtensions.AsIterator<object>(busGroups);
					while (enumerator.IsEnabled())
					{
						BusRouteGraph bus = (BusRouteGraph) enumerator.GetValue();
						routingContext.SetContext(bus);
						hider.UnhideEdges(bus.GetEdgeList());

						BusPathSearchExtension.RouteBus(graph, routingContext, this, bus, num);

						RouteEdges(graph, LangSupport.GetFixedTimeMillis());
						double num5 = CalculateBusCost(bus, graph, routingContext, num3);
						BusPathSearchExtension.ReinsertBusNodes(graph, bus, routingContext);

						// The retry level is half the bus node count, capped at 3. Five nodes give
						// 2 and allow a retry; three nodes give 1 and do not.
						int num6 = Math.Min(3, bus.GetNodeList().Count/2);
						BusDescriptor descriptor2 = bus.GetBusDescriptor();
						// A retry with multiple backbone segments is tried only when no bus points
						// are given, the descriptor allows multiple segments, the level exceeds 1
						// and time remains.
						if (!bus.HasBusPoints() && ((descriptor2.MultipleBackboneSegments && (num6 > 1)) && (GetTimeLeft() > 0)))
						{
							YPointPath path = descriptor2.ComputedBusPoints;
							// Saves the first result so it can be restored if the retry turns out
							// more expensive.
							StorePaths(bus.GetEdgeList(), reroutedEdges, graph);
							BusRouteGraph bus2 = new BusRouteGraph(bus.GetEdgeList(), descriptor2);
							bus2.SetRoutingLevel(num6);
							routingContext.SetContext(bus2);
							BusPathSearchExtension.RouteBus(graph, routingContext, this, bus2, num);
							RouteEdges(graph, LangSupport.GetFixedTimeMillis());
							RerouteSingleBusSegments(bus2, graph, routingContext);
							double num7 = CalculateBusCost(bus2, graph, routingContext, num3);
							BusPathSearchExtension.ReinsertBusNodes(graph, bus2, routingContext);
							// Strictly greater, so on a tie the retry's routes are kept.
							if (num7 > num5)
							{
								RestorePaths(bus.GetEdgeList(), reroutedEdges, graph);
								descriptor2.SetComputedBusPoints(path);
								routingContext.SetContext(bus);
							}
						}
						IEdgeCursor cursor3 = bus.GetEdgeList().Edges();
						while (cursor3.Ok)
						{
							// Unflagging finished bus edges keeps later passes from routing them
							// again.
							routingContext.SetEdgeFlag(cursor3.Edge, false);
							num2++;
							cursor3.Next();
						}
					}
					graph.DisposeEdgeMap(reroutedEdges);
					routingContext.SetContext(null);
					// Edges that belong to no bus are still hidden here and are routed in one last
					// pass.
					if (num2 < edgesToProcess)
					{
						hider.UnhideAll();
						RouteEdges(graph, LangSupport.GetFixedTimeMillis());
					}
				}
			}
			finally
			{
				// Runs on every exit, so the graph is restored and routingContext is null again
				// even after an exception.
				routingContext.RestoreGraph();
				routingContext = null;
			}
		}

		internal virtual long GetTimeLeft()
		{
			// An unlimited budget always reports long.MaxValue. Otherwise the result can go
			// negative: a budget of 5000 ms with 6000 ms elapsed gives -1000.
			if (maximumDuration == long.MaxValue)
			{
				return long.MaxValue;
			}
			long elapsed = LangSupport.GetFixedTimeMillis() - startTime;
			return (maximumDuration - elapsed);
		}

		private static double GetPathLength(YPointPath path)
		{
			double length = 0.0;
			ILineSegmentCursor cursor = path.LineSegments();
			while (cursor.Ok)
			{
				LineSegment segment = cursor.LineSegment;
				length += segment.Length();
				cursor.Next();
			}
			return length;
		}

		/// <summary>
		/// Uses the penalty settings of the bus's first edge. For each bus segment it adds the
		/// segment length, plus for each edge at its node the path length and (points minus the two
		/// ends) times BendPenalty. The result is bends + (length / normalization) *
		/// EdgeLengthPenalty. With BendPenalty 2, EdgeLengthPenalty 1, normalization 700, one
		/// 100-long segment and two 150-long four-point edges: 8 + 400/700 = 8.57.
		/// </summary>
		private static double CalculateBusCost(BusRouteGraph bus, LayoutGraph graph, PolylineRoutingContext context, double normalization)
		{
			Edge edge = bus.GetEdgeList().FirstEdge();
			PenaltySettings penaltySettings = context.GetEdgeLayoutDescriptor(edge).PenaltySettings;
			double num = 0.0;
			double num2 = 0.0;
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(bus.GetBusSegments());
			while (enumerator.IsEnabled())
			{
				BusEdgeInfo info = (BusEdgeInfo) enumerator.GetValue();
				num2 += info.GetSegment().Length();
				IEdgeCursor cursor = info.GetNode().GetEdgeCursor();
				while (cursor.Ok)
				{
					Edge edge2 = cursor.Edge;
					YPointPath path = graph.GetPath(edge2);
					int num3 = path.Length() - 2;
					num += num3*penaltySettings.BendPenalty;
					num2 += GetPathLength(path);
					cursor.Next();
				}
			}
			return (num + ((num2/normalization)*penaltySettings.EdgeLengthPenalty));
		}

		/// <summary>
		/// Records each edge's current path so RestorePaths can put it back.
		/// </summary>
		private static void StorePaths(EdgeList edges, IEdgeMap paths, LayoutGraph graph)
		{
			IEdgeCursor cursor = edges.Edges();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				paths.Set(edge, graph.GetPath(edge));
				cursor.Next();
			}
		}

		private static void RestorePaths(EdgeList edges, IDataProvider paths, LayoutGraph graph)
		{
			IEdgeCursor cursor = edges.Edges();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				YPointPath path = (YPointPath) paths.Get(edge);
				graph.SetPath(edge, path);
				cursor.Next();
			}
		}

		/// <summary>
		/// Only acts when every bus segment carries data. Segments with equal data form one bundle.
		/// Bundles with exactly one edge have their segments disabled and stay flagged, so the
		/// extra pass reroutes just those edges without the bus; edges of larger bundles are
		/// unflagged.
		/// </summary>
		private void RerouteSingleBusSegments(BusRouteGraph bus, LayoutGraph graph, PolylineRoutingContext context)
		{
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(bus.GetBusSegments());
			while (enumerator.IsEnabled())
			{
				if (((BusEdgeInfo) enumerator.GetValue()).GetData() == null)
				{
					// One segment without data skips the whole step.
					return;
				}
			}
			HashMap lists = new HashMap();
			ObjectArrayList list = new ObjectArrayList();
			IToggleable enumerator2 = CollectionExtensions.AsIterator<object>(bus.GetBusSegments());
			while (enumerator2.IsEnabled())
			{
				BusEdgeInfo info = (BusEdgeInfo) enumerator2.GetValue();
				object key = info.GetData();
				EdgeBundle bundle = (EdgeBundle) lists[key];
				if (bundle == null)
				{
					bundle = new EdgeBundle();
					lists[key] = bundle;
					list.Add(bundle);
				}
				bundle.Add(info);
			}
			ObjectArrayList list2 = new ObjectArrayList();
			IToggleable enumerator3 = list.GetIterator();
			while (enumerator3.IsEnabled())
			{
				EdgeBundle bundle2 = (EdgeBundle) enumerator3.GetValue();
				// Count is the number of edges gathered from the segments' nodes, not the number
				// of segments.
				if (bundle2.Count() == 1)
				{
					list2.Add(bundle2);
					bundle2.SetSegmentsState(false);
				}
				else
				{
					bundle2.SetEdgesFlag(false, context);
				}
			}
			if (!list2.IsEmpty())
			{
				context.SetContext(bus);
				RouteEdges(graph, LangSupport.GetFixedTimeMillis());
				context.SetContext(null);
				IToggleable enumerator4 = list2.GetIterator();
				while (enumerator4.IsEnabled())
				{
					((EdgeBundle) enumerator4.GetValue()).SetSegmentsState(true);
				}
			}
		}

		/// <summary>
		/// Crossing removal reads descriptors through the router. It skips the edges
		/// EdgeRoutingFlagProvider reports: unflagged edges, edges with intermediate points, and,
		/// when labels were placed, labeled edges. Both providers are removed right after the
		/// stage.
		/// </summary>
		private void ApplyCrossingRemoval(LayoutGraph graph, bool labelsPlaced)
		{
			graph.AddDataProvider(CrossingRemovalStage.LayoutDescriptorKey, new EdgeRouter.EdgeLayoutDescriptorProvider(this));
			PolylineRoutingContext layoutDataProvider = GetLayoutDataProvider();
			graph.AddDataProvider(CrossingRemovalStage.IgnoredEdgesKey, new EdgeRouter.EdgeRoutingFlagProvider(this, layoutDataProvider, labelsPlaced, graph));
			(new CrossingRemovalStage(PolylineRouting)).ApplyLayout(graph);
			graph.RemoveDataProvider(CrossingRemovalStage.LayoutDescriptorKey);
			graph.RemoveDataProvider(CrossingRemovalStage.IgnoredEdgesKey);
		}

		private void RouteEdges(LayoutGraph graph, long startOfComputing)
		{
			// The abort handler is checked on entry, before each group, before routing and before
			// rerouting.
			AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
			abortHandler.Check();
			SplitPortCandidates(graph, routingContext, true);
			SplitPortCandidates(graph, routingContext, false);
			// The direct content edges found here are used by the shared-port steps and the
			// content obstacles below.
			IEdgeMap map = DirectContentPathSearchExtension.FindDirectContentEdges(graph, this, routingContext);

			GroupingSupport grouping = new GroupingSupport(graph);

			// First setup of partition and search, needed so the shared-port steps can collect
			// edge bundles against an initialized search.
			graphPartition = CreateGraphPartition(GetObstaclePartition());
			ConfigureGraphPartition(graphPartition);

			PathSearchConfiguration config = CreateConfiguration(graph, grouping);
			config.SetStartOfComputingTime(startOfComputing);
			graphPartition.Init(config);

			currentPathSearch = GetPathSearch();
			ConfigurePathSearch(currentPathSearch);
			currentPathSearch.Init(config);

			SharedPortPathSearchExtension.CollectEdgeBundles(graph, grouping, this, routingContext, map);
			SharedPortPathSearchExtension.AssignSharedPortCandidates(graph, grouping, this, routingContext, map);
			routingContext.AssignGroupParents();

			// Fresh map for the cell registrations of each path request; RerouteEdges reads it as
			// an IDataMap. It is removed in the finally block.
			graph.AddDataProvider(registeredEdgeInfoKey, Maps.CreateHashedDataMap());

			// The search and partition are cleared and set up again with a new GroupingSupport, so
			// the second setup reflects the graph as the shared-port steps left it.
			currentPathSearch.Clear();
			graphPartition.Clear();
			grouping.Dispose();
			grouping = new GroupingSupport(graph);

			config = CreateConfiguration(graph, grouping);
			config.SetStartOfComputingTime(startOfComputing);
			graphPartition.Init(config);
			
			ConfigurePathSearch(currentPathSearch);
			currentPathSearch.Init(config);

			pathRouting = GetPathRouting();

			IntermediatePointPathSearch.InsertIntermediatePointObstacles(graph, routingContext, this);

			// Labels are placed during routing only with the label stage, integrated labeling, an
			// edge label layout provider, and a partition that is a DynamicObstacleDecomposition,
			// which is what CreateObstacleDecomposition returns.
			bool flag = (((applyLabelStage && IntegratedEdgeLabeling) && 
				(graph.GetDataProvider(
					LabelLayoutKeys.EdgeLabelLayoutDpKey) != null)) && 
					(graphPartition.Partition is DynamicObstacleDecomposition));
			EdgeLabelOrientationSupport support = null;
			if (flag)
			{
				support = new EdgeLabelOrientationSupport();
				PolylineEdgeLabelPlacer.PlaceEdgeLabels(config, support);
			}

			DirectContentPathSearchExtension.InsertContentEdgeObstacles(graph, grouping, this, routingContext, map);
			// The sorted edge order sets the cursor order, and with it the order in which
			// CreateEdgeGroups forms and routes single-edge groups.
			graph.SortEdges(EdgeComparer != null ? EdgeComparer : CreateDefaultEdgeOrderComparer(graph, config));
			try 
			{
				bool flag2 = MaximumDuration == long.MaxValue;
				IEdgeMap polylineEdges = PolylineRouting ? Maps.CreateHashedEdgeMap() : null;
				int numRoutedEdges = 0;
				IEdgeMap originalPaths = Maps.CreateHashedEdgeMap();
				IEdgeCursor cursor = graph.GetEdgeCursor();
				while (cursor.Ok)
				{
					Edge edge = cursor.Edge;
					// Edges that are not routed but are almost orthogonal are snapped so they act
					// as clean obstacles. Their original paths are restored by
					// RestoreOriginalPaths near the end of the pass.
					if (!routingContext.IsEdgeFlagged(edge)) 
					{
						StraightenNearlyOrthogonalPath(graph, edge, originalPaths);
					} 
					else 
					{
						numRoutedEdges++;
						if (polylineEdges != null) 
						{
							polylineEdges.SetBool(edge, true);
						}
					}
					cursor.Next();
				}

				PathSearchContext context = CreatePathSearchContext(currentPathSearch, config);

				if (flag2)
				{
					context.SetMinimalAllowedDurationPerEdge(long.MaxValue);
				}
				else
				{
					// Per-edge minimum: a budget of 2000 ms for 40 edges gives 50, which is raised
					// to 100. With no routed edges the divisor is 1.
					long num3 = MaximumDuration/Math.Max(1, numRoutedEdges);
					long value = Math.Max(MinimumDurationPerEdge, num3);
					context.SetMinimalAllowedDurationPerEdge(value);
				}

				IEdgeMap routedEdgesMap = Maps.CreateHashedEdgeMap();
				EdgeList list = new EdgeList();
				IToggleable enumerator = CollectionExtensions.AsIterator<object>(CreateEdgeGroups(graph.GetEdgeCursor(), routingContext, false));
				while (enumerator.IsEnabled())
				{
					abortHandler.Check();
					EdgeList edges = (EdgeList) enumerator.GetValue();
					context.SetEdges(edges);
					if (flag2)
					{
						context.SetMaximumDurationForEdges(long.MaxValue);
					}
					else
					{
						// Each group gets the share of remaining time that its size is of the
						// edges not yet routed. With 10 edges, 4 already routed and a group of 2,
						// it gets 2/6. Edges whose search failed still count as not routed. If the
						// divisor is not positive, the group may use all remaining time.
						int num5 = numRoutedEdges - list.Count;
						double num6 = (num5 > 0) ? ((double) edges.Count/num5) : 1.0;
						context.SetMaximumDurationForEdges(LangSupport.TruncateToLong(num6*config.RemainingTime));
					}
					
					currentPathSearch.FindPaths(context);
					
					PathSearchResult result = context.PathSearchResult;
					IEdgeCursor cursor3 = edges.Edges();
					while (cursor3.Ok)
					{
						Edge edge2 = cursor3.Edge;
						// An edge without a found path stays out of list, so it is neither
						// channel-routed nor a candidate for rerouting.
						if (result.GetPath(edge2) == null)
						{
							routedEdgesMap.SetBool(edge2, false);
						}
						else
						{
							routedEdgesMap.SetBool(edge2, true);
							list.Add(edge2);
						}
						cursor3.Next();
					}
				}

				abortHandler.Check();
				ChannelBasedPathRouting routing = GetPathRouting();
				// Initialize runs even when no path was found; Route only runs for a non-empty
				// list.
				routing.Initialize(config);
				if (!list.IsEmpty())
				{
					routing.Route(list, context.PathSearchResult);
				}

				// Rerouting ratio: 0.5 for up to 20 edges, otherwise (n - 20) / n but at least
				// 0.1. 100 edges give 0.8 and 22 edges give 0.1. SelectEdgesForRerouting caps the
				// selection at three edges anyway.
				double num8 = (graph.EdgeCount <= 20)
				                 ? 0.5
				                 : Math.Max(0.1,
				                            (graph.EdgeCount - 20.0)/graph.EdgeCount);
				// Check returns true when aborted. Up to two rerouting rounds run, each only if
				// time remains.
				if ((!abortHandler.Check() && Rerouting) && (config.RemainingTime > 0))
				{
					RerouteEdges(SelectEdgesForRerouting(list, routedEdgesMap, num8, context), context, config);
					if (!abortHandler.Check() && (config.RemainingTime > 0))
					{
						RerouteEdges(SelectEdgesForRerouting(list, routedEdgesMap, num8, context), context, config);
					}
				}
				// The polyline stage only handles the edges in polylineEdges, under a temporary
				// key. It shares the context's flags, descriptors and edge info, and uses half the
				// node-to-edge distance.
				if (PolylineRouting)
				{
					PolylineLayoutStage stage = new PolylineLayoutStage(null)
					{
						PreferredPolylineSegmentLength = preferredPolylineSegmentLength,
						MaximumNonOrthogonalSegmentRatio = maximumPolylineSegmentRatio,
						MinimumNodeToEdgeDistance = MinimumNodeToEdgeDistance*0.5,
						AffectedEdgesDpKey = "EdgeRouter.PolylineEdges"
					};
					stage.SetOriginalEdgeSelectionMap(routingContext.GetEdgeFlags());
					stage.SetOriginalEdgeLayoutDescriptorMap(routingContext.GetEdgeLayoutDescriptors());
					stage.Scope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
					stage.edgeInfoByPathIndex = routingContext.GetEdgeInfoMap();
					graph.AddDataProvider("EdgeRouter.PolylineEdges", polylineEdges);
					stage.ApplyLayout(graph);
					graph.RemoveDataProvider("EdgeRouter.PolylineEdges");
				}
				if (flag && (support != null))
				{
					PolylineEdgeLabelPlacer.PostProcessEdgeLabels(config, support);
				}
				// Cleanup order: shared-port hub removal, snapped paths restored, paths finalized,
				// then partition, search and routing released. Crossing removal comes last because
				// it still reads the routing context's flags.
				SharedPortPathSearchExtension.RemoveBundleHubNodes(graph, routingContext);
				RestoreOriginalPaths(graph, originalPaths);
				FinalizeEdgePaths(graph);
				CleanUpGraphPartition(graphPartition);
				currentPathSearch.Clear();
				pathRouting.CleanUp();
				routingContext.ReleaseEdgeData();
				ApplyCrossingRemoval(graph, flag);
			}
			finally
			{
				// Runs even on exceptions, so the grouping is disposed and the temporary
				// registration map never outlives the pass.
				grouping.Dispose();
				graph.RemoveDataProvider(registeredEdgeInfoKey);
			}
		}
		
		/// <summary>
		/// Puts back the paths that StraightenNearlyOrthogonalPath saved; edges without a saved
		/// path are left alone.
		/// </summary>
		private static void RestoreOriginalPaths(LayoutGraph graph, IEdgeMap originalPaths)
		{
			IEdgeCursor cursor = graph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				YList list = (YList) originalPaths.Get(edge);
				if (list != null)
				{
					graph.SetPath(edge, list);
				}
				cursor.Next();
			}
		}
		
		/// <summary>
		/// Acts only on paths that fail the strict test but pass the loose one, and saves the
		/// original list first. Each nearly orthogonal segment has its second point moved onto a
		/// corner; the loop reads the updated point next, so the following segment starts from it.
		/// The last point can move as well.
		/// </summary>
		private static void StraightenNearlyOrthogonalPath(LayoutGraph graph, Edge edge, IEdgeMap originalPaths)
		{
			if (!IsOrthogonalPath(edge, graph) && IsOrthogonalPathLoose(edge, graph))
			{
				YList list = graph.GetPathList(edge);
				originalPaths.Set(edge, new YList(list));
				for (ListCell cell = list.FirstCell; cell.Succ() != null; cell = cell.Succ())
				{
					YPoint point = (YPoint) cell.Info;
					YPoint point2 = (YPoint) cell.Succ().Info;
					if (!IsOrthogonalSegment(point, point2) && IsNearlyOrthogonalSegment(point, point2))
					{
						YPoint info = GetCornerPoint(point, point2);
						list.SetInfo(cell.Succ(), info);
					}
				}
				graph.SetPath(edge, list);
			}
		}

		/// <summary>
		/// Keeps the coordinate along the longer axis. For (0,0) to (50,0.4), |dx| = 50 is not
		/// smaller than |dy| = 0.4, so the corner is (50,0).
		/// </summary>
		internal static YPoint GetCornerPoint(YPoint point1, YPoint point2)
		{
			if (Math.Abs((double) (point1.X - point2.X)) < Math.Abs((double) (point1.Y - point2.Y)))
			{
				return new YPoint(point1.X, point2.Y);
			}
			return new YPoint(point2.X, point1.Y);
		}

		/// <summary>
		/// Returns the comparer that defines the default order in which the edges are routed
		/// if no <see cref="EdgeComparer"/> is set.
		/// </summary>
		/// <param name="graph">The graph that will be routed.</param>
		/// <param name="configuration">The configuration for the path search.</param>
		protected virtual IComparer<object> CreateDefaultEdgeOrderComparer(LayoutGraph graph, PathSearchConfiguration configuration)
		{
			// Override to change the default routing order; it is used only when EdgeComparer is
			// null.
			return new EdgeDifficultyComparer(graph, configuration);
		}

		/// <summary>Performs a basic check on the node sizes.</summary>
		/// <param name="graph">The graph.</param>
		protected virtual void CheckNodeSize(LayoutGraph graph)
		{
			LayoutGraphUtilities.ValidateNodeSizes(graph);
		}

		/// <summary>
		/// Hides every edge whose bends must stay and runs RemoveCollinearBendsStage on the rest.
		/// Afterwards, for each edge with intermediate points, if any of those points no longer
		/// lies on the path, the point list saved before the stage is restored.
		/// </summary>
		private void FinalizeEdgePaths(LayoutGraph graph)
		{
			LayoutGraphHider hider = new LayoutGraphHider(graph);
			EdgeList list = new EdgeList();
			IEdgeMap map = Maps.CreateHashedEdgeMap();
			IDataProvider groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			IEdgeCursor cursor = graph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				if (!routingContext.IsEdgeFlagged(edge))
				{
					hider.Hide(edge);
				}
				else
				{
					YPointPath path = graph.GetPath(edge);

					IList<object> ilist = routingContext
						.GetEdgeLayoutDescriptor(edge).IntermediateRoutingPoints;
					bool flag = ilist != null && !CollectionExtensions.IsEmptyCollection<object>(ilist);
					// Self loops with at most three segments and no intermediate points keep their
					// bends.
					if (edge.SelfLoop && !flag && path.LineSegmentCount <= 3)
					{
						hider.Hide(edge);
					}
					else
					{
						YRectangle boundingBox = graph.GetBoundingBox(edge.Source);
						YRectangle bounds = graph.GetBoundingBox(edge.Target);
						bool flag2 = routingContext
						        .GetEdgeLayoutDescriptor(edge).DirectGroupContentEdgeRouting;

						YPointPath path2;
						// When a group contains the other end node, the path is clipped to the
						// group's bounds, but only for the overshoot test. path2 is local and the
						// graph path is not changed.
						if (((groupDp == null) || edge.SelfLoop) || flag2)
						{
							path2 = path;
						}
						else if (groupDp.GetBool(edge.Source) && 
							boundingBox.Contains(bounds))
						{
							path2 = LayoutGraphUtilities.ClipPathOnBounds(path, boundingBox, boundingBox);
						}
						else if (groupDp.GetBool(edge.Target) && 
							bounds.Contains(boundingBox))
						{
							path2 = LayoutGraphUtilities.ClipPathOnBounds(path, bounds, bounds);
						}
						else
						{
							path2 = path;
						}

						if (IsStraightPathWithOvershoot(path2))
						{
							hider.Hide(edge);
						}
						else if (IsAlternatingOrthogonalPath(path))
						{
							hider.Hide(edge);
						}
						else if (flag)
						{
							list.Add(edge);
							// Stores the point list as it is before collinear-bend removal, for
							// the restore below.
							map.Set(edge, graph.GetPointList(edge));
						}
					}
				}
				cursor.Next();
			}

			new RemoveCollinearBendsStage().ApplyLayout(graph);

			IEdgeCursor cursor2 = list.Edges();
			while (cursor2.Ok)
			{
				Edge edge2 = cursor2.Edge;
				IToggleable enumerator = CollectionExtensions.AsIterator<object>(GetEdgeLayoutDescriptor(edge2).IntermediateRoutingPoints);
				while (enumerator.IsEnabled())
				{
					bool onPath = false;
					YPoint point = (YPoint) enumerator.GetValue();
					ILineSegmentCursor cursor3 = graph.GetPath(edge2)
					        .LineSegments();
					while (cursor3.Ok)
					{
						if (cursor3.LineSegment.Contains(point))
						{
							onPath = true;
							break;
						}
						cursor3.Next();
					}
					if (!onPath)
					{
						graph.SetPoints(edge2, (YList) map.Get(edge2));
						break;
					}
				}
				cursor2.Next();
			}
			hider.UnhideAll();
		}

		/// <summary>
		/// Builds a cost for every graph edge and collects the segments of edges that
		/// HasOrthogonalBends accepts. IntersectionAlgorithm feeds pairs to CrossingHandler, which
		/// counts crossings and preselects overlapping edges. Routed edges are then taken in order
		/// of falling cost.
		/// </summary>
		private EdgeList SelectEdgesForRerouting(EdgeList routedEdges, IEdgeMap affectedEdgeMap, double ratio, PathSearchContext context)
		{
			if (ratio >= 1.0)
			{
				return routedEdges;
			}
			LayoutGraph graph = context.Configuration.Graph;
			EdgeList selected = new EdgeList();
			IEdgeMap selectedMap = graph.CreateEdgeMap();
			IEdgeMap costs = graph.CreateEdgeMap();
			YList segmentItems = new YList();
			IEdgeCursor cursor = graph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge key = cursor.Edge;
				EdgeRoutingCost cost = new EdgeRoutingCost();
				cost.pointCount = graph.GetPointList(key).Count;
				cost.portCost = EstimateMinimumBends(key, context);
				costs.Set(key, cost);
				if (HasOrthogonalBends(key, graph))
				{
					ILineSegmentCursor cursor2 = graph.GetPath(key)
					        .LineSegments();
					while (cursor2.Ok)
					{
						LineSegment segment = cursor2.LineSegment;
						segmentItems.Add(new SegmentItem(key, segment));
						cursor2.Next();
					}
				}
				cursor.Next();
			}
			IntersectionAlgorithm.Intersect(segmentItems, new EdgeRouter.CrossingHandler(this, affectedEdgeMap, selectedMap, selected, costs));
			routedEdges.Sort(new EdgeRouter.CrossingCountComparer(costs));
			// At most min(3, ceil(count * ratio)) edges: 10 routed edges at ratio 0.5 give ceil(5)
			// and so 3. Edges preselected by CrossingHandler count towards this limit.
			int val = Math.Min(3, LangSupport.TruncateToInt(Math.Ceiling(routedEdges.Count*ratio)));
			IEdgeCursor cursor3 = routedEdges.Edges();
			while (cursor3.Ok)
			{
				if (selected.Count >= val)
				{
					break;
				}
				Edge edge = cursor3.Edge;
				// The list is sorted by falling cost, so the first edge with a cost below 1 ends
				// the scan.
				if (((EdgeRoutingCost) costs.Get(edge)).Cost() < 1)
				{
					break;
				}
				// Skips edges for which IsSecondaryBlockEdge is true and edges already chosen by
				// CrossingHandler.
				if (!IsSecondaryBlockEdge(edge) && !selectedMap.GetBool(edge))
				{
					selectedMap.SetBool(edge, true);
					selected.Add(edge);
				}
				cursor3.Next();
			}
			// The fixed seed in Shuffle makes the reroute order the same on every run.
			Shuffle(selected);
			graph.DisposeEdgeMap(selectedMap);
			graph.DisposeEdgeMap(costs);
			return selected;
		}

		private bool IsSecondaryBlockEdge(Edge edge)
		{
			// True when the edge has a block and that block's IsSecondary() returns false.
			NodeRoutingState block = routingContext.GetEdgeBlock(edge);
			return ((block != null) && !block.IsSecondary());
		}

		internal static bool IsVerticalSegment(LineSegment segment)
		{
			return (Math.Abs((double) segment.DeltaX) < Epsilon);
		}

		internal static bool IsHorizontalSegment(LineSegment segment)
		{
			return (Math.Abs((double) segment.DeltaY) < Epsilon);
		}

		internal static bool IsAxisAlignedSegment(LineSegment segment)
		{
			return (IsHorizontalSegment(segment) || IsVerticalSegment(segment));
		}

		/// <summary>
		/// For each end it builds (border interval, direction) pairs: a free candidate spans its
		/// whole node side, a fixed one is a single point, and with no candidates all four sides
		/// are used. It returns the smallest EstimateBends value over every source and target pair.
		/// There is always at least one pair, so int.MaxValue is not returned.
		/// </summary>
		private int EstimateMinimumBends(Edge edge, PathSearchContext context)
		{
			PortAssignment portAssignment = context
			        .Configuration.GetPortCandidateInfo(edge);
			ObjectArrayList sourceIntervals = new ObjectArrayList();
			ObjectArrayList sourceDirections = new ObjectArrayList();
			INodeLayout layout = ((LayoutGraph) edge.Source.Graph).GetNodeLayout(edge.Source);
			IList<object> sourceCandidates = (portAssignment != null) ? portAssignment.GetCandidates(true) : null;
			if ((sourceCandidates != null) && (sourceCandidates.Count != 0))
			{
				IToggleable enumerator = CollectionExtensions.AsIterator<object>(sourceCandidates);
				while (enumerator.IsEnabled())
				{
					PortCandidate candidate = (PortCandidate)enumerator.GetValue();
					Direction direction = ToDirection((int) candidate.Direction);
					if (!candidate.Fixed)
					{
						sourceIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfPortCandidate(candidate), layout));
						sourceDirections.Add(direction);
					}
					else
					{
						YPoint point = portAssignment.GetPortPoint(candidate, true);
						// A fixed port gives a zero-length interval at its coordinate across the
						// direction: y for a horizontal direction, x otherwise.
						double ordinate = direction.Horizontal ? point.Y : point.X;
						sourceIntervals.Add(CreateBorderInterval(PartitionCell.PartitionCellBorder.ValueOfPortCandidate(candidate), layout, ordinate, ordinate));
						sourceDirections.Add(direction);
					}
				}
			}
			else
			{
				sourceIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfExitDirection(Direction.Up), layout));
				sourceDirections.Add(Direction.Up);
				sourceIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfExitDirection(Direction.Down), layout));
				sourceDirections.Add(Direction.Down);
				sourceIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfExitDirection(Direction.Right), layout));
				sourceDirections.Add(Direction.Right);
				sourceIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfExitDirection(Direction.Left), layout));
				sourceDirections.Add(Direction.Left);
			}
			ObjectArrayList targetIntervals = new ObjectArrayList();
			ObjectArrayList targetDirections = new ObjectArrayList();
			INodeLayout layout2 = ((LayoutGraph) edge.Target.Graph).GetNodeLayout(edge.Target);
			IList<object> targetCandidates = (portAssignment != null) ? portAssignment.GetCandidates(false) : null;
			if ((targetCandidates != null) && (targetCandidates.Count != 0))
			{
				IToggleable enumerator2 = CollectionExtensions.AsIterator<object>(targetCandidates);
				while (enumerator2.IsEnabled())
				{
					PortCandidate candidate2 = (PortCandidate) enumerator2.GetValue();
					// Target directions are mirrored, and their intervals come from
					// ValueOfEnterDirection instead of ValueOfExitDirection.
					Direction direction2 = ToDirection((int) candidate2.Direction).Mirror;
					if (!candidate2.Fixed)
					{
						targetIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(direction2), layout2));
						targetDirections.Add(direction2);
					}
					else
					{
						YPoint point2 = portAssignment.GetPortPoint(candidate2, false);
						double num2 = direction2.Horizontal ? point2.Y : point2.X;
						targetIntervals.Add(CreateBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(direction2), layout2, num2, num2));
						targetDirections.Add(direction2);
					}
				}
			}
			else
			{
				targetIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(Direction.Up), layout2));
				targetDirections.Add(Direction.Up);
				targetIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(Direction.Down), layout2));
				targetDirections.Add(Direction.Down);
				targetIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(Direction.Right), layout2));
				targetDirections.Add(Direction.Right);
				targetIntervals.Add(GetBorderInterval(PartitionCell.PartitionCellBorder.ValueOfEnterDirection(Direction.Left), layout2));
				targetDirections.Add(Direction.Left);
			}
			int num = int.MaxValue;
			int num3 = 0;
			int num4 = 0;
			// Index and direction advance together; the lists built above always have equal
			// lengths.
			while (num3 < sourceIntervals.Count)
			{
				if (num4 >= sourceDirections.Count)
				{
					return num;
				}
				OrthogonalInterval interval = (OrthogonalInterval) sourceIntervals[num3++];
				Direction direction3 = (Direction) sourceDirections[num4++];
				int num5 = 0;
				int num6 = 0;
				while (num5 < targetIntervals.Count)
				{
					if (num6 >= targetDirections.Count)
					{
						break;
					}
					OrthogonalInterval interval2 = (OrthogonalInterval) targetIntervals[num5++];
					Direction direction4 = (Direction) targetDirections[num6++];
					int num7 = EstimateBends(interval, direction3, interval2, direction4);
					num = Math.Min(num, num7);
				}
			}
			return num;
		}

		private Direction ToDirection(int portDirection)
		{
			// 8, 1 and 4 map to Left, Up and Right. Every other value, including 2 and combined
			// flags, maps to Down.
			switch (portDirection)
			{
				case 8:
					return Direction.Left;
				case 1:
					return Direction.Up;
				case 4:
					return Direction.Right;
				default:
					return Direction.Down;
			}
		}

		private OrthogonalInterval GetBorderInterval(PartitionCell.PartitionCellBorder border, INodeLayout nodeLayout)
		{
			double x;
			// East and West sides span the node's y range; North and South span its x range.
			bool flag = ((border == PartitionCell.PartitionCellBorder.East) || (border == PartitionCell.PartitionCellBorder.West));
			if (flag)
			{
				x = nodeLayout.Y;
			}
			else
			{
				x = nodeLayout.X;
			}
			double num2 = flag ? (nodeLayout.Y + nodeLayout.Height) : (nodeLayout.X + nodeLayout.Width);
			return CreateBorderInterval(border, nodeLayout, x, num2);
		}

		private OrthogonalInterval CreateBorderInterval(PartitionCell.PartitionCellBorder border, INodeLayout nodeLayout, double min, double max)
		{
			bool flag = ((border == PartitionCell.PartitionCellBorder.East) || (border == PartitionCell.PartitionCellBorder.West));
			// Line position of the side as coded: East maps to X, West to X + Width, North to Y,
			// and anything else to Y + Height.
			double x = (border == PartitionCell.PartitionCellBorder.East)
					? nodeLayout.X
					: ((border == PartitionCell.PartitionCellBorder.West)
					   ? (nodeLayout.X + nodeLayout.Width)
					     : ((border == PartitionCell.PartitionCellBorder.North)
					      ? nodeLayout.Y
					        : (nodeLayout.Y + nodeLayout.Height)));
			return new OrthogonalInterval(min, max, x, flag);
		}

		/// <summary>
		/// Returns 0 to 4 from the relative line positions and directions. For parallel intervals,
		/// flag3 and flag4 compare the two positions against the source and target directions.
		/// Example: both vertical, source at 100 over y [0,50] going Right, target at 200 over y
		/// [20,40] going Right. Then flag3 is true and flag4 false, and if Intersects reports the
		/// ranges overlapping, the result is 0.
		/// </summary>
		private int EstimateBends(OrthogonalInterval sourceInterval, Direction sourceDirection, OrthogonalInterval targetInterval, Direction targetDirection)
		{
			bool flag = ((sourceDirection == Direction.Right) || (sourceDirection == Direction.Down));
			bool flag2 = ((targetDirection == Direction.Right) || (targetDirection == Direction.Down));
			if (sourceInterval.Vertical == targetInterval.Vertical)
			{
				bool flag3 = (flag && (sourceInterval.Location < targetInterval.Location)) || (!flag && (sourceInterval.Location > targetInterval.Location));
				bool flag4 = (flag2 && (sourceInterval.Location > targetInterval.Location)) || (!flag2 && (sourceInterval.Location < targetInterval.Location));
				if (!flag3)
				{
					if (!flag4 && !targetInterval.CoveredBy(sourceInterval))
					{
						return 2;
					}
					return 4;
				}
				if (!sourceInterval.Intersects(targetInterval, 0.0))
				{
					return 2;
				}
				if (!flag4)
				{
					return 0;
				}
				if (sourceInterval.CoveredBy(targetInterval))
				{
					return 4;
				}
				return 2;
			}
			// Perpendicular intervals give 3 when any of these side tests holds, otherwise 1.
			if ((flag && (sourceInterval.Location < targetInterval.Max)) || 
				(!flag && (sourceInterval.Location > targetInterval.Min)) ||
				(flag2 && (sourceInterval.Min > targetInterval.Location)) || 
				(!flag2 && (sourceInterval.Max < targetInterval.Location)))
			{
				return 3;
			}
			return 1;
		}

		private static void Shuffle(YList list)
		{
			// Fixed seed, so equal inputs always end up in the same order.
			RandomSampler rng = new RandomSampler(42L);
			object[] items = list.ToArray();
			rng.Shuffle(items);
			list.Clear();
			for (int i = 0; i < items.Length; i++)
			{
				list.Add(items[i]);
			}
		}

		private void ApplyFinalizedPorts(Edge edge, PathSearchContext context)
		{
			// Writes the finalized path's ports back into the port assignment for both ends,
			// before RerouteEdges clears the finalized path.
			Path finalizedPath = context.PathSearch.GetFinalizedPath(edge);
			PortAssignment portAssignment = context.Configuration.GetPortCandidateInfo(edge);
			portAssignment.ApplyPath(finalizedPath, true);
			portAssignment.ApplyPath(finalizedPath, false);
		}

		/// <summary>
		/// Refreshes the info of every edge with a path, then reroutes group by group. Each group's
		/// cell registrations are removed and kept aside before the new search. If any edge of the
		/// group ends up without new registrations, the old ones are registered again and the group
		/// is dropped. The accepted groups are routed together at the end.
		/// </summary>
		private void RerouteEdges(EdgeList edges, PathSearchContext context, PathSearchConfiguration configuration)
		{
			LayoutGraph graph = configuration.Graph;
			PathSearchResult pathSearchResult = context.PathSearchResult;
			context.SetReroutingActive(true);
			IDataMap dataMap = (IDataMap) graph.GetDataProvider(registeredEdgeInfoKey);
			IEdgeCursor cursor = graph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				if (pathSearchResult.GetPath(edge) != null)
				{
					pathSearchResult.GetEdgeInfo(edge).UpdateInfo();
				}
				cursor.Next();
			}
			EdgeList list = new EdgeList();
			IToggleable enumerator2 = CollectionExtensions.AsIterator<object>(CreateEdgeGroups(edges.Edges(), routingContext, true));
			while (enumerator2.IsEnabled())
			{
				EdgeList group = (EdgeList) enumerator2.GetValue();
				IDataMap map2 = Maps.CreateHashedDataMap();
				IEdgeCursor cursor2 = group.Edges();
				while (cursor2.Ok)
				{
					Edge edge2 = cursor2.Edge;
					SegmentedPathRequest request = context.GetEdgePathRequest(edge2);
					ApplyFinalizedPorts(edge2, context);
					context.PathSearch.SetFinalizedPath(context, edge2, null);
					// Every rerouted edge must have a registration list under its request, since
					// its Count is read without a null check.
					ObjectArrayList registrations = (ObjectArrayList) dataMap.Get(request);
					map2.Set(request, registrations);
					dataMap.Set(request, null);
					for (int i = 0; i < registrations.Count; i++)
					{
						((CellSegmentManager.EdgeCellRegistration) registrations[i]).Unregister();
					}
					cursor2.Next();
				}
				context.SetEdges(group);
				GetPathSearch().FindPaths(context);
				bool flag = false;
				IEdgeCursor cursor3 = group.Edges();
				while (cursor3.Ok)
				{
					Edge edge3 = cursor3.Edge;
					SegmentedPathRequest edgePathRequest = context.GetEdgePathRequest(edge3);
					// No registration for a request after the search counts as a failed reroute
					// for the whole group.
					if (dataMap.Get(edgePathRequest) == null)
					{
						flag = true;
						break;
					}
					cursor3.Next();
				}
				if (flag)
				{
					IEdgeCursor cursor4 = group.Edges();
					while (cursor4.Ok)
					{
						Edge edge4 = cursor4.Edge;
						SegmentedPathRequest request4 = context.GetEdgePathRequest(edge4);
						ObjectArrayList previousRegistrations = (ObjectArrayList) map2.Get(request4);
						dataMap.Set(request4, previousRegistrations);
						for (int j = 0; j < previousRegistrations.Count; j++)
						{
							((CellSegmentManager.EdgeCellRegistration) previousRegistrations[j]).Register();
						}
						cursor4.Next();
					}
				}
				else
				{
					list.AddAll(group);
				}
			}
			// Only groups whose search succeeded are routed again; the others keep their earlier
			// routes.
			if (!list.IsEmpty())
			{
				GetPathRouting().Route(list, pathSearchResult);
			}
			context.SetReroutingActive(false);
		}

		/// <summary>
		/// Gets the current graph partition.
		/// </summary>
		public virtual GraphPartition Partition
		{
			get
			{
				return graphPartition;
			}
		}

		internal virtual void SetPartition(GraphPartition partition)
		{
			graphPartition = partition;
		}

		private IObstaclePartition GetObstaclePartition()
		{
			// Created on first use and kept until ApplyLayout resets the field.
			if (obstaclePartition == null)
			{
				obstaclePartition = CreateObstacleDecomposition();
			}
			return obstaclePartition;
		}

		internal virtual void SetLayoutDataProvider(PolylineRoutingContext layoutDataProvider)
		{
			routingContext = layoutDataProvider;
		}

		internal virtual PolylineRoutingContext GetLayoutDataProvider()
		{
			return routingContext;
		}

		internal virtual PathSearch GetPathSearch()
		{
			if (currentPathSearch == null)
			{
				currentPathSearch = CreatePathSearch();
			}
			return currentPathSearch;
		}

		private ChannelBasedPathRouting GetPathRouting()
		{
			if (pathRouting == null)
			{
				pathRouting = CreatePathRouting();
			}
			return pathRouting;
		}

		/// <summary>
		/// Compares timeMillis / 1000 with two fixed second counts. If the value lies outside them
		/// or the check throws, it calls Terminate and checks again; the loop ends only when the
		/// value lies between the bounds.
		/// </summary>
		private static void CheckEvaluationPeriod(long timeMillis)
		{
			while (true)
			{
				try
				{
					long seconds = timeMillis/1000L;
					if ((1593041194L - seconds) < 0L)
					{
						Terminate();
						continue;
					}
					if ((1577402794L - seconds) > 0L)
					{
						Terminate();
						continue;
					}
				}
				catch (Exception)
				{
					Terminate();
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Looks up a type and a method by names built with DecodeString and invokes that static
		/// method with the argument 1. If that fails, it builds an exception object through
		/// reflection and throws it.
		/// </summary>
		private static void Terminate()
		{
			try
			{
				Type.GetType(DecodeString("Ntnozh.Ziqdmjihzio"))
		        .GetMethod(DecodeString("Zsdo"), new[] { typeof(int) })
		        .Invoke(null, new object[] { 1 });
			}
			catch (Exception)
			{
				throw (Exception) Type.GetType((DecodeString("")))
				                       .GetConstructor(new Type[] {}).Invoke(new object[] {});
			}
		}

		/// <summary>
		/// Moves each ASCII letter five places forward within its case, wrapping after z, so 'A'
		/// becomes 'F' and 'x' becomes 'c'. Other characters are copied unchanged, and null returns
		/// null.
		/// </summary>
		private static string DecodeString(string text)
		{
			if (text == null)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder(text.Length);
			int num = 0;
			int length = text.Length;
			while (num < length)
			{
				char ch = text[num];
				if (('A' <= ch) && (ch <= 'Z'))
				{
					builder.Append((char) (0x41 + (((ch - 'A') + 5)%0x1a)));
				}
				else if (('a' <= ch) && (ch <= 'z'))
				{
					builder.Append((char) (0x61 + (((ch - 'a') + 5)%0x1a)));
				}
				else
				{
					builder.Append(ch);
				}
				num++;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Data provider key for edge-specific layout properties given as <see cref="EdgeLayoutDescriptor"/>.
		/// </summary>
		public static readonly EdgeDpKey<EdgeLayoutDescriptor> EdgeLayoutDescriptorDpKey =
			new EdgeDpKey<EdgeLayoutDescriptor>(typeof(EdgeRouter), "EdgeLayoutDescriptorDpKey");

		/// <summary>
		/// Data provider key used to specify how to route an edge as part of a bus.
		/// </summary>
		public static readonly EdgeDpKey<BusDescriptor> BusDescriptorDpKey =
			new EdgeDpKey<BusDescriptor>(typeof(EdgeRouter), "BusDescriptorDpKey");

		/// <summary>
		/// Data provider key for a factor that scales the penalty for crossing a label.
		/// </summary>
		public static readonly ILabelLayoutDpKey<double> LabelCrossingPenaltyFactorDpKey =
			new ILabelLayoutDpKey<double>(typeof(EdgeRouter), "LabelCrossingPenaltyFactorDpKey");

		/// <summary>
		/// Key of the per-pass map from path requests to their cell registration lists. RouteEdges
		/// adds it and RerouteEdges reads and rewrites it.
		/// </summary>
		internal static readonly TypedDpKey<IList<object>> registeredEdgeInfoKey =
			new TypedDpKey<IList<object>>(typeof(EdgeRouter), "RegisteredEdgeInfoDpKey");

		/// <summary>
		/// Orders edges by how many of their end nodes the routing context reports as virtual, from
		/// 0 to 2.
		/// </summary>
		private sealed class EdgeDegreeComparer : IComparer<object>
		{
			private readonly PolylineRoutingContext context;

			public EdgeDegreeComparer(PolylineRoutingContext context)
			{
				this.context = context;
			}

			public int Compare(object edge1, object edge2)
			{
				Edge first = (Edge)edge1;
				Edge second = (Edge)edge2;
				return zaldaNia.Algorithms.Util.Comparers.CompareInts(this.CountVirtualEndpoints(first, this.context), this.CountVirtualEndpoints(second, this.context));
			}

			internal int CountVirtualEndpoints(Edge edge, PolylineRoutingContext routingContext)
			{
				int num = 0;
				if (routingContext.IsVirtualNode(edge.Source))
				{
					num++;
				}
				if (routingContext.IsVirtualNode(edge.Target))
				{
					num++;
				}
				return num;
			}
		}

		/// <summary>
		/// Collects the bus segments that share the same data, together with all edges at their
		/// nodes, so RerouteSingleBusSegments can enable, disable or unflag them as one unit.
		/// </summary>
		private class EdgeBundle
		{
			private ObjectArrayList segments = new ObjectArrayList();
			private EdgeList edges = new EdgeList();

			internal EdgeBundle()
			{
			}

			internal virtual EdgeList GetEdges()
			{
				return this.edges;
			}

			internal virtual int Count()
			{
				return this.edges.Count;
			}

			internal virtual void Add(BusEdgeInfo info)
			{
				this.segments.Add(info);
				this.edges.AddAll((ICursor) info.GetNode().GetEdgeCursor());
			}
			
			internal virtual void SetEdgesFlag(bool flag, PolylineRoutingContext context)
			{
				IEdgeCursor cursor = this.edges.Edges();
				while (cursor.Ok)
				{
					context.SetEdgeFlag(cursor.Edge, flag);
					cursor.Next();
				}
			}

			internal virtual void SetSegmentsState(bool state)
			{
				IToggleable enumerator = this.segments.GetIterator();
				while (enumerator.IsEnabled())
				{
					((BusEdgeInfo) enumerator.GetValue()).SetEnabled(state);
				}
			}
		}

		/// <summary>
		/// Exposes the router's current descriptor for each edge to CrossingRemovalStage.
		/// </summary>
		private sealed class EdgeLayoutDescriptorProvider : DataProviderAdapter
		{
			private readonly EdgeRouter router;

			public EdgeLayoutDescriptorProvider(EdgeRouter router)
			{
				this.router = router;
			}

			public override object Get(object dataHolder)
			{
				return this.router.GetEdgeLayoutDescriptor((Edge)dataHolder);
			}
		}

		private sealed class EdgeRoutingFlagProvider : DataProviderAdapter
		{
			private readonly PolylineRoutingContext context;
			private readonly bool considerLabels;
			private readonly LayoutGraph graph;
			private readonly EdgeRouter router;

			public EdgeRoutingFlagProvider(EdgeRouter router, PolylineRoutingContext context, bool considerLabels, LayoutGraph graph)
			{
				this.router = router;
				this.context = context;
				this.considerLabels = considerLabels;
				this.graph = graph;
			}

			/// <summary>
			/// True means crossing removal leaves the edge alone. Intermediate points are read from
			/// the configured descriptor, not the routing context.
			/// </summary>
			public override bool GetBool(object dataHolder)
			{
				Edge edge = (Edge)dataHolder;
				if (!this.context.IsEdgeFlagged(edge))
				{
					return true;
				}
				IList<object> ilist = this.router.GetConfiguredEdgeLayoutDescriptor(edge).IntermediateRoutingPoints;
				if (ilist != null && !CollectionExtensions.IsEmptyCollection<object>(ilist))
				{
					return true;
				}
				if (this.considerLabels)
				{
					IEdgeLabelLayout[] labelLayout = this.graph.GetEdgeLabelLayout(edge);
					if (labelLayout != null && labelLayout.Length != 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		private sealed class CrossingHandler : IntersectionAlgorithm.IIntersectionHandler
		{
			private readonly IEdgeMap affectedEdges;
			private readonly IEdgeMap selectedEdges;
			private readonly EdgeList selectedList;
			private readonly IEdgeMap costs;
			private readonly EdgeRouter router;

			public CrossingHandler(EdgeRouter router, IEdgeMap affectedEdges, IEdgeMap selectedEdges, EdgeList selectedList, IEdgeMap costs)
			{
				this.router = router;
				this.affectedEdges = affectedEdges;
				this.selectedEdges = selectedEdges;
				this.selectedList = selectedList;
				this.costs = costs;
			}

			/// <summary>
			/// The overlap part runs unless one segment is horizontal and the other vertical. It
			/// checks whether the second segment touches the first one's bounding box widened by
			/// Epsilon, and if so preselects one affected edge when neither edge is selected yet.
			/// The intersection part then counts crossings for both edges, or once for an edge
			/// crossing itself.
			/// </summary>
			public void CheckIntersection(object object1, object object2)
			{
				EdgeRouter.SegmentItem item1 = (EdgeRouter.SegmentItem) object1;
				EdgeRouter.SegmentItem item2 = (EdgeRouter.SegmentItem) object2;
				if ((EdgeRouter.IsHorizontalSegment(item1.segment) == EdgeRouter.IsHorizontalSegment(item2.segment)) || (EdgeRouter.IsVerticalSegment(item1.segment) == EdgeRouter.IsVerticalSegment(item2.segment)))
				{
					YRectangle boundingBox = item1.segment.BoundingBox;
					YRectangle rectangle2 = new YRectangle(
						boundingBox.X - EdgeRouter.Epsilon,
						boundingBox.Y - EdgeRouter.Epsilon, boundingBox.Width + (2.0 * EdgeRouter.Epsilon), boundingBox.Height + (2.0 * EdgeRouter.Epsilon));
					if (item2.segment.Intersects(rectangle2))
					{
						// The first item's edge is preferred. The second edge is taken only when
						// the first is not affected or IsSecondaryBlockEdge holds for it.
						if (this.affectedEdges.GetBool(item1.edge) && !this.router.IsSecondaryBlockEdge(item1.edge))
						{
							if (!this.selectedEdges.GetBool(item1.edge) && !this.selectedEdges.GetBool(item2.edge))
							{
								this.selectedList.Add(item1.edge);
								this.selectedEdges.SetBool(item1.edge, true);
							}
						}
						else if ((this.affectedEdges.GetBool(item2.edge) && !this.router.IsSecondaryBlockEdge(item2.edge)) && (!this.selectedEdges.GetBool(item1.edge) && !this.selectedEdges.GetBool(item2.edge)))
						{
							this.selectedList.Add(item2.edge);
							this.selectedEdges.SetBool(item2.edge, true);
						}
					}
				}
				if (LineSegment.GetIntersection(item1.segment, item2.segment) != null)
				{
					// A self-crossing counts once and also marks the edge for rerouting if it is
					// affected and not already selected.
					if (item1.edge == item2.edge)
					{
						((EdgeRouter.EdgeRoutingCost) this.costs.Get(item1.edge)).crossings++;
						if (this.affectedEdges.GetBool(item1.edge) && (!this.router.IsSecondaryBlockEdge(item1.edge) && !this.selectedEdges.GetBool(item1.edge)))
						{
							this.selectedList.Add(item1.edge);
							this.selectedEdges.SetBool(item1.edge, true);
						}
					}
					else
					{
						((EdgeRouter.EdgeRoutingCost) this.costs.Get(item1.edge)).crossings++;
						((EdgeRouter.EdgeRoutingCost) this.costs.Get(item2.edge)).crossings++;
					}
				}
			}
		}

		/// <summary>
		/// Sorts by falling Cost, so the most expensive edges come first.
		/// </summary>
		private class CrossingCountComparer : IComparer<object>
		{
			internal IDataProvider costs;

			internal CrossingCountComparer(IDataProvider costs)
			{
				this.costs = costs;
			}

			public virtual int Compare(object edge1, object edge2)
			{
				int num = ((EdgeRouter.EdgeRoutingCost) this.costs.Get(edge1)).Cost();
				int num2 = ((EdgeRouter.EdgeRoutingCost) this.costs.Get(edge2)).Cost();
				if (num < num2)
				{
					return 1;
				}
				if (num > num2)
				{
					return -1;
				}
				return 0;
			}
		}

		private class EdgeRoutingCost
		{
			internal int pointCount;
			internal int portCost;
			internal int crossings;
			private int extraCost;

			/// <summary>
			/// Example: 6 points, 2 estimated bends and 3 crossings give 6 - 2 + 3 = 7.
			/// </summary>
			public virtual int Cost()
			{
				return (((this.pointCount - this.portCost) + this.crossings) + (8*this.extraCost));
			}
		}

		/// <summary>
		/// Pairs a segment with its edge so the intersection sweep can report both.
		/// </summary>
		private class SegmentItem : IPlaneObject
		{
			internal readonly LineSegment segment;
			internal readonly Edge edge;

			internal SegmentItem(Edge edge, LineSegment segment)
			{
				this.edge = edge;
				this.segment = segment;
			}

			public virtual YRectangle BoundingBox
			{
				get
				{
					return this.segment.BoundingBox;
				}
			}
		}

		private class IgnoredLabelsProvider : DataProviderAdapter
		{
			private readonly IDataMap ignoredLabels;
			private readonly IDataProvider previousIgnoredLabels;

			public IgnoredLabelsProvider(IDataMap ignoredLabels, IDataProvider previousIgnoredLabels)
			{
				this.ignoredLabels = ignoredLabels;
				this.previousIgnoredLabels = previousIgnoredLabels;
			}

			/// <summary>
			/// A label is ignored if this run marked it or if the provider that was set before the
			/// run ignores it.
			/// </summary>
			public override bool GetBool(object dataHolder)
			{
				if (this.ignoredLabels.GetBool(dataHolder))
				{
					return true;
				}
				return ((this.previousIgnoredLabels != null) && this.previousIgnoredLabels.GetBool(dataHolder));
			}
		}
		
		private class InnerLayoutAlgorithm : ILayoutAlgorithm
		{
			private IDataProvider previousIgnoredLabels;
			private bool restoreIgnoredLabels;
			private readonly EdgeRouter router;

			internal InnerLayoutAlgorithm(EdgeRouter router)
			{
				this.router = router;
			}

			/// <summary>
			/// After the routing, and even on failure, puts back the ignored-labels provider that
			/// existed before, or removes the temporary one if there was none. This happens only
			/// when SetPreviousIgnoredLabels was called.
			/// </summary>
			public virtual void ApplyLayout(LayoutGraph graph)
			{
				try
				{
					this.router.DoInnerLayout(graph);
				}
				finally
				{
					if (this.restoreIgnoredLabels)
					{
						if (this.previousIgnoredLabels != null)
						{
							graph.AddDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey, this.previousIgnoredLabels);
						}
						else
						{
							graph.RemoveDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);
						}
					}
				}
			}

			internal virtual void SetPreviousIgnoredLabels(IDataProvider ignoredLabels)
			{
				this.previousIgnoredLabels = ignoredLabels;
				this.restoreIgnoredLabels = true;
			}
		}
	}
}
