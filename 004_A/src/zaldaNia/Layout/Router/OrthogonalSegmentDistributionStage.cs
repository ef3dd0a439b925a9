/*
 * Spreads apart orthogonal edge segments that run side by side: first the vertical segments in the
 * graph's own coordinates, then those seen as vertical inside a LeftToRight OrientationLayout.
 * Each pass sweeps along x over events made from segments and node sides. Segments close in x form
 * a column, and segments in a column that overlap in y form a group. A SegmentCompactor packs each
 * group between the segments already placed on one side and the node sides on the other. Before
 * anything moves, two extra sweeps only vote on which of two overlapping edges should come first,
 * and these votes become a rank for each edge and direction that breaks ties in the compactor.
 * ApplyLayout sets the shared state in a fixed order (graph, orientation, ranks, pass flag), so
 * the ranks exist before any segment is distributed.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using IComparer = System.Collections.Generic.IComparer<object>;
using IDictionary = System.Collections.Generic.IDictionary<object, object>;
using IList = System.Collections.Generic.IList<object>;

namespace zaldaNia.Layout.Router
{
    /// <summary>
    /// This layout stage is part of the <see cref="OrthogonalEdgeRouter"/> algorithm.
    /// <p>
    /// It optimizes the orthogonal layout by adjusting the position of orthogonal
    /// edge segments, such that the edges are spread out in the horizontal and vertical directions.
    /// </p>
    /// </summary>
    public class OrthogonalSegmentDistributionStage : LayoutStageBase
	{
		/// <summary>
		/// Tolerance used to call a segment vertical, to match a port to a fixed candidate, and as
		/// the largest shortfall a group may have and still be moved.
		/// </summary>
		private const double Epsilon = 0.001;

		/// <summary>
		/// A segment joins the current column when its x lies within this distance of the column's
		/// first segment: with a column started at x = 100, segments at 103 and 104.9 join, while
		/// one at 105 starts a new column.
		/// </summary>
		private const double ColumnTolerance = 5.0;

		/// <summary>
		/// Padding added above and below a node side when it becomes a border: on west sides during
		/// placement and on east sides in the obstacle border.
		/// </summary>
		private const double SideMargin = 2.0;

		/// <summary>
		/// Number of sweep events DistributeColumns handles between two calls to the abort handler.
		/// </summary>
		private const int AbortCheckInterval = 100;

		/// <summary>
		/// Graph of the current ApplyLayout call; ComputeSegmentRanks reads its edge count and
		/// DistributeGroup writes moved paths back to it.
		/// </summary>
		private LayoutGraph layoutGraph;

		/// <summary>
		/// Fetched from the graph in ApplyLayout and checked between the phases and during the
		/// distribution sweep.
		/// </summary>
		private AbortHandler abortHandler;

		/// <summary>
		/// When set, CollectSegments locks the first and last segment of every edge, so these
		/// segments only act as borders.
		/// </summary>
		private bool lockFirstAndLastSegment;

		/// <summary>
		/// Tie breaker handed to every SegmentCompactor in DistributeGroup; it orders segments with
		/// identical spans by the ranks from ComputeSegmentRanks.
		/// </summary>
		private IComparer edgeOrderComparer;

		/// <summary>
		/// Rank per edge index for segments whose y does not increase from first to second
		/// endpoint; taken from the first half of the rank array and null until ComputeSegmentRanks
		/// runs.
		/// </summary>
		private int[] upwardRanks;

		/// <summary>
		/// Rank per edge index for segments whose y increases from first to second endpoint; taken
		/// from the second half of the rank array.
		/// </summary>
		private int[] downwardRanks;

		/// <summary>
		/// Key looked up by GetAffectedEdges; for edges where that provider answers false, every
		/// segment is locked.
		/// </summary>
		private object affectedEdgesDpKey;

		/// <summary>
		/// When true, each compactor snaps positions to a grid of gridSpacing that starts at the
		/// origin chosen for the current pass.
		/// </summary>
		private bool gridRouting;

		private double gridOriginX;

		private double gridOriginY;

		/// <summary>
		/// True during the distribution sweep in the original coordinates, so DistributeGroup takes
		/// gridOriginX; false in the nested sweep, which takes gridOriginY.
		/// </summary>
		private bool originalOrientationPass;

		/// <summary>
		/// Lets DistributeGroup halve the grid pitch while a group does not fit; it only has an
		/// effect together with grid routing.
		/// </summary>
		private bool flexibleGridSpacing;

		/// <summary>
		/// Lets DistributeGroup shrink the spacing while the compactor reports a shortfall.
		/// </summary>
		private bool flexiblePreferredDistance;

		/// <summary>
		/// Orientation passed to port candidates when their offsets are computed: LeftToRight while
		/// a nested layout runs, TopToBottom otherwise.
		/// </summary>
		private LayoutOrientation currentOrientation;

		/// <summary>
		/// Starting spacing between neighbouring segments; it also sets how far
		/// CreateObstacleBorder looks ahead.
		/// </summary>
		private double preferredDistance = 10.0;

		/// <summary>
		/// Grid pitch used when grid routing is on, and the first value that DistributeGroup
		/// halves.
		/// </summary>
		private double gridSpacing = 10.0;

		/// <summary>
		/// Default key for the affected edges provider; when nothing is registered under the key in
		/// use, every edge counts as affected.
		/// </summary>
		public static readonly EdgeDpKey<bool> DefaultAffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(OrthogonalSegmentDistributionStage), "DefaultAffectedEdgesDpKey");

		/// <summary>
		/// No core layout is given to the base. Both flexible options start enabled, so crowded
		/// groups may shrink both the spacing and the grid pitch.
		/// </summary>
		public OrthogonalSegmentDistributionStage() : base(null)
		{
			affectedEdgesDpKey = DefaultAffectedEdgesDpKey;
			flexibleGridSpacing = true;
			flexiblePreferredDistance = true;
			edgeOrderComparer = new EdgeOrderComparer(this);
		}

		/// <summary>
		/// Runs five steps in a fixed order: votes in the current coordinates, votes inside a
		/// LeftToRight OrientationLayout, ranks from the combined votes, distribution in the
		/// current coordinates, and distribution once more inside a LeftToRight OrientationLayout.
		/// The ranks must come before either distribution sweep, because the compactor's tie
		/// breaker reads them.
		/// </summary>
		public override void ApplyLayout(LayoutGraph graph)
		{
			layoutGraph = graph;
			// Runs the wrapped core layout first, so distribution works on the routes it produced;
			// with no edges there is nothing to spread.
			ApplyLayoutCore(graph);
			if (graph.EdgeCount == 0)
			{
				return;
			}
			abortHandler = AbortHandler.GetFromGraph(graph);
			// Every edge has two rank slots, one per segment direction, and votes is a strictly
			// lower triangular matrix over these slots: 3 edges give 6 slots and 6 * 5 / 2 = 15
			// vote cells.
			int endpointCount = graph.E * 2;
			sbyte[] votes = new sbyte[endpointCount * (endpointCount - 1) / 2];
			currentOrientation = LayoutOrientation.TopToBottom;
			// Both vote sweeps write into the same array, so the counts from both orientations add
			// up before ranking.
			CollectOrderVotes(graph, votes);
			new OrientationLayout(LayoutOrientation.LeftToRight)
			{
				CoreLayout = new VerticalDistributionLayout(this, votes)
			}.ApplyLayout(graph);
			abortHandler.Check();
			ComputeSegmentRanks(votes);
			abortHandler.Check();
			// Makes this first distribution sweep snap to gridOriginX.
			originalOrientationPass = true;
			currentOrientation = LayoutOrientation.TopToBottom;
			DistributeSegments(graph);
			abortHandler.Check();
			OrientationLayout orientationLayout = new OrientationLayout(LayoutOrientation.LeftToRight);
			// The nested distribution sweep snaps to gridOriginY instead.
			originalOrientationPass = false;
			orientationLayout.CoreLayout = new HorizontalDistributionLayout(this);
			orientationLayout.ApplyLayout(graph);
		}

		/// <summary>
		/// Key under which CollectSegments looks for the provider that marks edges as movable.
		/// </summary>
		public virtual object AffectedEdgesDpKey
		{
			get
			{
				return affectedEdgesDpKey;
			}
			set
			{
				if (affectedEdgesDpKey == null)
				{
					throw new ArgumentException("The given data provider key is null.");
				}
				affectedEdgesDpKey = value;
			}
		}

		/// <summary>
		/// When true, a group that does not fit between its borders is tried again with a smaller
		/// spacing, within a shared limit of about twenty attempts.
		/// </summary>
		public virtual bool FlexiblePreferredDistance
		{
			get
			{
				return flexiblePreferredDistance;
			}
			set
			{
				flexiblePreferredDistance = value;
			}
		}

		/// <summary>
		/// When true and grid routing is on, a group that still does not fit is tried again with
		/// half the grid pitch, as long as the halved pitch is at least 1.
		/// </summary>
		public virtual bool FlexibleGridSpacing
		{
			get
			{
				return flexibleGridSpacing;
			}
			set
			{
				flexibleGridSpacing = value;
			}
		}

		/// <summary>
		/// Turns on snapping of segment positions to the grid given by GridSpacing and the grid
		/// origin.
		/// </summary>
		public virtual bool GridRouting
		{
			get
			{
				return gridRouting;
			}
			set
			{
				gridRouting = value;
			}
		}

		/// <summary>
		/// Grid pitch for snapping; a negative value throws.
		/// </summary>
		public virtual double GridSpacing
		{
			get
			{
				return gridSpacing;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				gridSpacing = value;
			}
		}

		/// <summary>
		/// The X origin is used when distributing in the original coordinates, and the Y origin in
		/// the nested sweep.
		/// </summary>
		public virtual void SetGridOrigin(double offsetX, double offsetY)
		{
			gridOriginX = offsetX;
			gridOriginY = offsetY;
		}

		public virtual double GridOriginX
		{
			get
			{
				return gridOriginX;
			}
		}

		public virtual double GridOriginY
		{
			get
			{
				return gridOriginY;
			}
		}

		/// <summary>
		/// When true, the first and last segment of each edge are locked and only serve as borders
		/// for the others.
		/// </summary>
		public virtual bool LockFirstAndLastSegment
		{
			get
			{
				return lockFirstAndLastSegment;
			}
			set
			{
				lockFirstAndLastSegment = value;
			}
		}

		/// <summary>
		/// Preferred gap between neighbouring segments; a negative value throws.
		/// </summary>
		public virtual double PreferredDistance
		{
			get
			{
				return preferredDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				preferredDistance = value;
			}
		}

		/// <summary>
		/// Compares two OrthogonalSegment keys by rank. A segment whose first endpoint y is at
		/// least its second takes the upward rank, any other takes the downward rank. The compactor
		/// consults it only for segments with identical spans.
		/// </summary>
		private sealed class EdgeOrderComparer : IComparer
		{
			private readonly OrthogonalSegmentDistributionStage stage;

			public EdgeOrderComparer(OrthogonalSegmentDistributionStage stage)
			{
				this.stage = stage;
			}

			public int Compare(object edge1, object edge2)
			{
				OrthogonalSegment firstSegment = (OrthogonalSegment)edge1;
				LineSegment firstLine = firstSegment.GetLineSegment();
				bool firstUpward = firstLine.FirstEndPoint.Y >= firstLine.SecondEndPoint.Y;
				OrthogonalSegment secondSegment = (OrthogonalSegment)edge2;
				LineSegment secondLine = secondSegment.GetLineSegment();
				bool secondUpward = secondLine.FirstEndPoint.Y >= secondLine.SecondEndPoint.Y;
				// Edge.Index selects the rank; both arrays must already be filled by
				// ComputeSegmentRanks.
				int firstRank = firstUpward ? stage.upwardRanks[firstSegment.routedEdge.Index] : stage.downwardRanks[firstSegment.routedEdge.Index];
				int secondRank = secondUpward ? stage.upwardRanks[secondSegment.routedEdge.Index] : stage.downwardRanks[secondSegment.routedEdge.Index];
				return Comparers.CompareInts(firstRank, secondRank);
			}
		}

		/// <summary>
		/// Collects vertical segments and node sides as sweep events, sorts them along x, and lets
		/// CollectColumnVotes add votes for overlapping segments. It changes no coordinates.
		/// </summary>
		private void CollectOrderVotes(LayoutGraph graph, sbyte[] votes)
		{
			IList events = CollectSegments(graph);
			CollectionExtensions.TryAddRange<object>(events, CreateNodeSideEvents(graph));
			// No comparer is passed, so the events are ordered by their own CompareTo: by x first,
			// with ties broken as described on SweepEvent.
			ListUtilities.SortWithComparer(events, null);
			CollectColumnVotes(events, votes);
		}

		/// <summary>
		/// Core layout for the first OrientationLayout in ApplyLayout. It only collects votes in
		/// the graph as that layout presents it, with port candidate offsets taken for LeftToRight.
		/// </summary>
		private sealed class VerticalDistributionLayout : ILayoutAlgorithm
		{
			private readonly sbyte[] votes;

			private readonly OrthogonalSegmentDistributionStage stage;

			public VerticalDistributionLayout(OrthogonalSegmentDistributionStage stage, sbyte[] votes)
			{
				this.stage = stage;
				this.votes = votes;
			}

			public void ApplyLayout(LayoutGraph graph)
			{
				stage.currentOrientation = LayoutOrientation.LeftToRight;
				stage.CollectOrderVotes(graph, votes);
			}
		}

		/// <summary>
		/// Core layout for the second distribution sweep; it moves the segments that are vertical
		/// in the coordinates the orientation layout presents.
		/// </summary>
		private sealed class HorizontalDistributionLayout : ILayoutAlgorithm
		{
			private readonly OrthogonalSegmentDistributionStage stage;

			public HorizontalDistributionLayout(OrthogonalSegmentDistributionStage stage)
			{
				this.stage = stage;
			}

			public void ApplyLayout(LayoutGraph graph)
			{
				stage.currentOrientation = LayoutOrientation.LeftToRight;
				stage.DistributeSegments(graph);
			}
		}

		/// <summary>
		/// Collects events the same way as CollectOrderVotes, but hands the sorted events to
		/// DistributeColumns, which moves segments and writes new paths back.
		/// </summary>
		private void DistributeSegments(LayoutGraph graph)
		{
			IList events = CollectSegments(graph);
			CollectionExtensions.TryAddRange<object>(events, CreateNodeSideEvents(graph));
			ListUtilities.SortWithComparer(events, null);
			DistributeColumns(events);
		}

		/// <summary>
		/// Sweeps the sorted events once and keeps one BorderLine of everything already passed:
		/// placed or locked segments and node sides. A column ends at a segment 5 or more units
		/// from the column's first segment, or at a node side. The closed column is distributed
		/// against the border before that event updates it. The index of the closing event is
		/// passed on, so CreateObstacleBorder can scan the events that follow.
		/// </summary>
		private void DistributeColumns(IList events)
		{
			IList column = new ObjectArrayList();
			// Starting at double.MinValue makes the first segment always open a new column.
			double columnPosition = double.MinValue;
			// Before any event the border holds double.MinValue everywhere, meaning nothing has
			// been passed yet.
			BorderLine border = new BorderLine(double.MinValue);
			int untilAbortCheck = AbortCheckInterval;
			for (int i = 0; i < events.Count; i++)
			{
				if (untilAbortCheck == 0)
				{
					abortHandler.Check();
					untilAbortCheck = AbortCheckInterval;
				}
				SweepEvent sweepEvent = (SweepEvent)events[i];
				sbyte type = sweepEvent.GetEventType();
				if (type == SweepEvent.Segment)
				{
					if (Math.Abs(sweepEvent.GetPosition() - columnPosition) < ColumnTolerance)
					{
						column.Add(sweepEvent);
					}
					else
					{
						if (column.Count > 0)
						{
							// DistributeColumn clears the list, so the segment added next starts a
							// fresh column.
							DistributeColumn(column, border, i, events);
						}
						column.Add(sweepEvent);
						columnPosition = sweepEvent.GetPosition();
					}
				}
				else if (type == SweepEvent.WestSide)
				{
					if (column.Count > 0)
					{
						DistributeColumn(column, border, i, events);
					}
					NodeSideSegment nodeSide = (NodeSideSegment)sweepEvent;
					// A west side becomes a border at its x, with SideMargin added above and
					// below; the column before it has already been placed.
					border.SetValue(nodeSide.GetSideSegment().FirstEndPoint.Y - SideMargin, nodeSide.GetSideSegment().SecondEndPoint.Y + SideMargin, sweepEvent.GetPosition());
				}
				else if (type == SweepEvent.EastSide)
				{
					if (column.Count > 0)
					{
						DistributeColumn(column, border, i, events);
					}
					NodeSideSegment nodeSide = (NodeSideSegment)sweepEvent;
					// An east side sets the border over the node's height to the node's right x,
					// with no margin.
					border.SetValue(nodeSide.GetSideSegment().FirstEndPoint.Y, nodeSide.GetSideSegment().SecondEndPoint.Y, sweepEvent.GetPosition());
				}
				untilAbortCheck--;
			}
			// Distributes the last open column. With eventIndex equal to the event count,
			// CreateObstacleBorder finds no further events and only caps the region at its limit.
			DistributeColumn(column, border, events.Count, events);
		}

		/// <summary>
		/// Groups segments into columns exactly as DistributeColumns does, but only columns with at
		/// least two segments reach CollectGroupVotes. Node sides just end a column and build no
		/// border.
		/// </summary>
		private void CollectColumnVotes(IList events, sbyte[] votes)
		{
			IList column = new ObjectArrayList();
			double columnPosition = double.MinValue;
			for (int i = 0; i < events.Count; i++)
			{
				SweepEvent sweepEvent = (SweepEvent)events[i];
				sbyte type = sweepEvent.GetEventType();
				if (type == SweepEvent.Segment)
				{
					if (Math.Abs(sweepEvent.GetPosition() - columnPosition) < ColumnTolerance)
					{
						column.Add(sweepEvent);
					}
					else
					{
						if (column.Count > 1)
						{
							CollectGroupVotes(column, votes);
						}
						// Clearing here also drops a lone segment, which has nothing to vote
						// against.
						column.Clear();
						column.Add(sweepEvent);
						columnPosition = sweepEvent.GetPosition();
					}
				}
				else if (type == SweepEvent.WestSide)
				{
					if (column.Count > 1)
					{
						CollectGroupVotes(column, votes);
					}
					column.Clear();
				}
				else if (type == SweepEvent.EastSide)
				{
					if (column.Count > 1)
					{
						CollectGroupVotes(column, votes);
					}
					column.Clear();
				}
			}
			if (column.Count > 1)
			{
				CollectGroupVotes(column, votes);
			}
			column.Clear();
		}

		/// <summary>
		/// Builds a directed graph with one node per rank slot: the edge index for the upward
		/// direction, and the edge index plus E for the downward one. Every non-zero vote adds one
		/// edge. After cycles are removed, the nodes are ordered topologically through a priority
		/// queue. A node whose mirror (the same edge in the other direction) is already ranked gets
		/// the mirror's negated rank as priority instead of a fresh one. Finally all ranks are
		/// negated and split into upwardRanks and downwardRanks.
		/// </summary>
		private void ComputeSegmentRanks(sbyte[] votes)
		{
			Graph orderGraph = new Graph();
			int edgeCount = layoutGraph.E;
			Node[] nodes = new Node[edgeCount * 2];
			for (int i = 0; i < edgeCount * 2; i++)
			{
				nodes[i] = orderGraph.CreateNode();
			}
			for (int i = 1; i < edgeCount * 2; i++)
			{
				for (int j = 0; j < i; j++)
				{
					// Cell of the pair (i, j) with i > j; for i = 3 and j = 1 it is 3 * 2 / 2 + 1
					// = 4.
					sbyte vote = votes[i * (i - 1) / 2 + j];
					if (vote > 0)
					{
						// A positive vote adds an edge from the larger slot to the smaller one, a
						// negative vote adds the opposite edge, and a zero vote adds none.
						orderGraph.CreateEdge(nodes[i], nodes[j]);
					}
					else if (vote < 0)
					{
						orderGraph.CreateEdge(nodes[j], nodes[i]);
					}
				}
			}
			// half equals the edge count, so slots i and i ± half are the two directions of one
			// edge.
			int half = orderGraph.N / 2;
			RemoveCycles(orderGraph, nodes, half);
			INodeStack queue = new NodeIndexedQueue(orderGraph);
			int nextPriority = 1;
			int[] remainingInDegree = new int[orderGraph.N];
			int[] ranks = new int[orderGraph.N];
			for (int i = 0; i < nodes.Length; i++)
			{
				Node node = nodes[i];
				if (node.InDegree == 0)
				{
					// Mirror slot: with 4 edges, slot 1 pairs with 5 and slot 6 pairs with 2.
					int mirror = (i < half) ? (i + half) : (i - half);
					if (ranks[mirror] != 0)
					{
						ranks[i] = -ranks[mirror];
						queue.Assign(node, ranks[i]);
					}
					else
					{
						// The mirror has no rank yet, so the node takes the next positive
						// priority.
						ranks[i] = nextPriority;
						queue.Assign(node, nextPriority++);
					}
				}
				else
				{
					// Only nodes with incoming votes need a counter; sources are queued at once.
					remainingInDegree[i] = node.InDegree;
				}
			}
			int nextRank = 1;
			while (!queue.IsReady())
			{
				Node node = queue.Pop();
				// The rank given on removal overwrites any priority stored in ranks earlier.
				ranks[node.Index] = nextRank++;
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node target = edge.Target;
					int index = target.Index;
					int remaining = remainingInDegree[index];
					remainingInDegree[index]--;
					// remaining is the count before the decrement, so 1 means the last predecessor
					// was just ranked and the target can be queued.
					if (remaining == 1)
					{
						int mirrorIndex = ((index < half) ? nodes[index + half] : nodes[index - half]).Index;
						if (ranks[mirrorIndex] != 0)
						{
							queue.Assign(target, -ranks[mirrorIndex]);
						}
						else
						{
							ranks[index] = nextPriority;
							queue.Assign(target, nextPriority++);
						}
					}
				}
			}
			for (int k = 0; k < ranks.Length; k++)
			{
				// Negation makes the node removed first compare as the largest: ranks 1, 2, 3
				// become -1, -2, -3.
				ranks[k] = -ranks[k];
			}
			upwardRanks = new int[edgeCount];
			downwardRanks = new int[edgeCount];
			// Slots 0 to E - 1 hold the upward ranks, and slots E to 2E - 1 the downward ones.
			Array.Copy(ranks, 0, upwardRanks, 0, upwardRanks.Length);
			Array.Copy(ranks, upwardRanks.Length, downwardRanks, 0, downwardRanks.Length);
		}

		/// <summary>
		/// Falls back to a provider that answers true for every edge, so without a registered
		/// provider all edges may move.
		/// </summary>
		private IDataProvider GetAffectedEdges(LayoutGraph graph)
		{
			IDataProvider provider = graph.GetDataProvider(affectedEdgesDpKey);
			if (provider == null)
			{
				provider = new EdgeSelectionProvider();
			}
			return provider;
		}

		/// <summary>
		/// Places one column. A column of zero or one segment is only recorded in the border.
		/// Otherwise locked segments go straight into the border, and a sweep over the y ranges of
		/// the unlocked ones splits them into groups of overlapping segments. Each group of two or
		/// more is compacted between the placed border and an obstacle border built from the events
		/// after the column.
		/// </summary>
		private void DistributeColumn(IList column, BorderLine border, int eventIndex, IList events)
		{
			if (column.Count < 2)
			{
				if (column.Count > 0)
				{
					OrthogonalSegment segment = (OrthogonalSegment)column[0];
					AddToBorder(border, segment);
				}
				column.Clear();
				return;
			}
			IList endpoints = new ObjectArrayList(column.Count * 2);
			foreach (object item in column)
			{
				OrthogonalSegment segment = (OrthogonalSegment)item;
				if (segment.IsLocked())
				{
					AddToBorder(border, segment);
				}
				else
				{
					LineSegment line = segment.GetLineSegment();
					double y = line.FirstEndPoint.Y;
					double y2 = line.SecondEndPoint.Y;
					// The smaller y always becomes the start, whatever the segment's direction.
					if (y <= y2)
					{
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.StartEvent, y, segment));
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.EndEvent, y2, segment));
					}
					else
					{
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.StartEvent, y2, segment));
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.EndEvent, y, segment));
					}
				}
			}
			// At equal y an end sorts before a start, so segments that only touch end to end fall
			// into separate groups.
			ListUtilities.SortWithComparer(endpoints, null);
			int depth = 0;
			double groupStart = 0.0;
			double groupEnd = 0.0;
			IList group = new ObjectArrayList();
			foreach (object item in endpoints)
			{
				SegmentEndpointEvent endpoint = (SegmentEndpointEvent)item;
				if (endpoint.GetEventType() == SweepEvent.StartEvent)
				{
					if (depth == 0)
					{
						groupStart = endpoint.GetPosition();
					}
					else
					{
						groupStart = Math.Min(endpoint.GetPosition(), groupStart);
					}
					group.Add(endpoint.GetSegment());
					depth++;
				}
				else
				{
					depth--;
					groupEnd = Math.Max(endpoint.GetPosition(), groupEnd);
					if (depth == 0)
					{
						if (group.Count > 1)
						{
							// The group's y range is widened by 10 on each side before obstacles
							// further along the sweep are gathered.
							BorderLine obstacleBorder = CreateObstacleBorder(eventIndex, events, group, groupStart - 10.0, groupEnd + 10.0);
							DistributeGroup(group, border, obstacleBorder);
						}
						group.Clear();
					}
				}
			}
			column.Clear();
		}

		/// <summary>
		/// Records the segment's x in the border over its y range, in either direction.
		/// </summary>
		private void AddToBorder(BorderLine border, OrthogonalSegment segment)
		{
			LineSegment line = segment.GetLineSegment();
			double y = line.FirstEndPoint.Y;
			double y2 = line.SecondEndPoint.Y;
			double min = Math.Min(y, y2);
			double max = Math.Max(y, y2);
			border.SetValue(min, max, line.FirstEndPoint.X);
		}

		/// <summary>
		/// Uses the same overlap grouping as DistributeColumn but builds no borders. Locked
		/// segments are skipped entirely, and each group of two or more votes through VoteForGroup.
		/// </summary>
		private void CollectGroupVotes(IList column, sbyte[] votes)
		{
			IList endpoints = new ObjectArrayList(column.Count * 2);
			foreach (object item in column)
			{
				OrthogonalSegment segment = (OrthogonalSegment)item;
				if (!segment.IsLocked())
				{
					LineSegment line = segment.GetLineSegment();
					double y = line.FirstEndPoint.Y;
					double y2 = line.SecondEndPoint.Y;
					if (y <= y2)
					{
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.StartEvent, y, segment));
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.EndEvent, y2, segment));
					}
					else
					{
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.StartEvent, y2, segment));
						endpoints.Add(new SegmentEndpointEvent(SweepEvent.EndEvent, y, segment));
					}
				}
			}
			ListUtilities.SortWithComparer(endpoints, null);
			int depth = 0;
			IList group = new ObjectArrayList();
			foreach (object item in endpoints)
			{
				SegmentEndpointEvent endpoint = (SegmentEndpointEvent)item;
				if (endpoint.GetEventType() == SweepEvent.StartEvent)
				{
					group.Add(endpoint.GetSegment());
					depth++;
				}
				else
				{
					depth--;
					if (depth == 0)
					{
						if (group.Count > 1)
						{
							VoteForGroup(group, votes);
						}
						group.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Builds the border on the far side of the group: for each y, the nearest x of a node side
		/// found in the events after eventIndex, clipped to [min, max]. When a group segment starts
		/// or ends at a node, the scan stops past the right side of that node plus 1. Otherwise it
		/// stops past the limit: the x before eventIndex plus PreferredDistance per gap, so x =
		/// 200, distance 10 and 3 segments give 200 + 10 * 4 = 240.
		/// </summary>
		private BorderLine CreateObstacleBorder(int eventIndex, IList events, IList group, double min, double max)
		{
			int segmentCount = group.Count;
			double nodeRight = double.MinValue;
			foreach (object item in group)
			{
				OrthogonalSegment segment = (OrthogonalSegment)item;
				Edge edge = segment.GetEdge();
				if (segment.IsFirstSegment())
				{
					INodeLayout sourceLayout = ((LayoutGraph)edge.Graph).GetNodeLayout(edge.Source);
					double right = sourceLayout.X + sourceLayout.Width;
					nodeRight = Math.Max(nodeRight, right + 1.0);
				}
				if (segment.IsLastSegment())
				{
					INodeLayout targetLayout = ((LayoutGraph)edge.Graph).GetNodeLayout(edge.Target);
					double right = targetLayout.X + targetLayout.Width;
					nodeRight = Math.Max(nodeRight, right + 1.0);
				}
			}
			BorderLine border = new BorderLine(double.MaxValue);
			// events[eventIndex - 1] is the last event before the column closed, which is a
			// segment of that column.
			double limit = ((SweepEvent)events[eventIndex - 1]).GetPosition() + PreferredDistance * (segmentCount + 1);
			double position = limit;
			for (int i = eventIndex; i < events.Count; i++)
			{
				SweepEvent sweepEvent = (SweepEvent)events[i];
				position = sweepEvent.GetPosition();
				if (nodeRight > double.MinValue)
				{
					if (position > nodeRight)
					{
						break;
					}
				}
				else if (position > limit)
				{
					break;
				}
				sbyte type = sweepEvent.GetEventType();
				// West sides are clipped to the group's y range without margin; east sides get
				// SideMargin above and below first.
				if (type == SweepEvent.WestSide)
				{
					LineSegment side = ((NodeSideSegment)sweepEvent).GetSideSegment();
					double top = side.FirstEndPoint.Y;
					double bottom = side.SecondEndPoint.Y;
					if (bottom > min && top < max)
					{
						top = Math.Max(min, top);
						bottom = Math.Min(bottom, max);
						border.SetMinValue(top, bottom, sweepEvent.GetPosition());
					}
				}
				else if (type == SweepEvent.EastSide)
				{
					LineSegment side = ((NodeSideSegment)sweepEvent).GetSideSegment();
					double top = side.FirstEndPoint.Y - SideMargin;
					double bottom = side.SecondEndPoint.Y + SideMargin;
					if (bottom > min && top < max)
					{
						top = Math.Max(top, min);
						bottom = Math.Min(bottom, max);
						border.SetMinValue(top, bottom, sweepEvent.GetPosition());
					}
				}
			}
			// Caps the widened range at the last x examined, or at the limit if no event was
			// examined, so the region is bounded even where no node side was found.
			border.SetMinValue(min - 20.0, max + 20.0, position);
			return border;
		}

		/// <summary>
		/// Compacts one group and moves its segments only if the group fits. The inner loop retries
		/// with a smaller spacing, which shrinks by the shortfall divided by the number of gaps:
		/// spacing 10, three segments and a shortfall of 8 give 10 - 8 / 4 = 8. When grid routing
		/// and FlexibleGridSpacing allow, the outer loop retries with pitches 10, 5, 2.5 and 1.25
		/// from a start of 10.
		/// </summary>
		private void DistributeGroup(IList group, BorderLine placedBorder, BorderLine obstacleBorder)
		{
			SegmentCompactor compactor = new SegmentCompactor();
			// A NaN default gap makes GetSegmentPosition return NaN for segments the compactor did
			// not place, and the move loop skips them.
			compactor.SetDefaultGap(double.NaN);
			compactor.SetComparer(edgeOrderComparer);
			if (gridRouting)
			{
				compactor.SetGridPitch(gridSpacing);
				compactor.SetGridOrigin(originalOrientationPass ? gridOriginX : gridOriginY);
			}
			double pitch = gridSpacing;
			int distanceIterations = 0;
			int pitchIterations = 0;
			do
			{
				double distance = PreferredDistance;
				do
				{
					compactor.Reset();
					foreach (object item in group)
					{
						OrthogonalSegment segment = (OrthogonalSegment)item;
						LineSegment line = segment.GetLineSegment();
						// Each segment has zero width and the current distance as spacing. Its
						// first endpoint y is the start, CanMoveNegative and CanMovePositive are
						// the free flags, and HasFreeDirection sets whether the compactor treats
						// it as fixed.
						compactor.AddPinnedSegment(segment, 0.0, distance, line.FirstEndPoint.Y, segment.CanMoveNegative(), line.SecondEndPoint.Y, segment.CanMovePositive(), segment.HasFreeDirection());
					}
					// Obstacles further along the sweep form the lower border; segments already
					// placed before the group form the upper border.
					compactor.SetLowerBorder(obstacleBorder);
					compactor.SetUpperBorder(placedBorder);
					compactor.CompactWithBorders();
					distance -= compactor.GetMaxDeviation() / (group.Count + 1);
					// This counter is not reset when the pitch is halved, so the limit of twenty
					// tries covers all pitches together.
					distanceIterations++;
				}
				while (flexiblePreferredDistance && compactor.GetMaxDeviation() > Epsilon && distance > 0.1 && distanceIterations <= 20);
				pitch /= 2.0;
				compactor.SetGridPitch(pitch);
			}
			while (gridRouting && flexibleGridSpacing && compactor.GetMaxDeviation() > 0.0 && pitch >= 1.0 && pitchIterations <= 20);
			// If the group still does not fit, none of its segments move and the placed border
			// stays as it was.
			if (compactor.GetMaxDeviation() > Epsilon)
			{
				return;
			}
			foreach (object item in group)
			{
				OrthogonalSegment segment = (OrthogonalSegment)item;
				double position = compactor.GetSegmentPosition(segment);
				Edge edge = segment.GetEdge();
				if (!segment.IsLocked() && !double.IsNaN(position))
				{
					YList path = ((LayoutGraph)edge.Graph).GetPathList(edge);
					int index = segment.GetSegmentIndex();
					ListCell firstCell = path.GetCell(index);
					YPoint first = (YPoint)firstCell.Info;
					ListCell secondCell = path.GetCell(index + 1);
					YPoint second = (YPoint)secondCell.Info;
					first = new YPoint(position, first.Y);
					second = new YPoint(position, second.Y);
					double min = Math.Min(first.Y, second.Y);
					double max = Math.Max(first.Y, second.Y);
					// Spans longer than 4 are shortened by 1 at each end before they enter the
					// border: y 10 to 30 becomes 11 to 29, while 10 to 13 stays as it is.
					if (min + 2.0 < max - 2.0)
					{
						min++;
						max--;
					}
					placedBorder.SetMaxValue(min, max, position);
					firstCell.Info = first;
					secondCell.Info = second;
					// Both path points of the segment move to the new x and the path is written
					// back, so the neighbouring segments, which share these points, stretch or
					// shrink with it.
					layoutGraph.SetPath(edge, path);
				}
			}
			compactor.Reset();
		}

		/// <summary>
		/// Turns the compactor's ordering into votes without compacting anything. Each pair of
		/// segments from different edges is compared by a CompactionSegmentComparer without a key
		/// comparer, so identical spans vote nothing. Each result is voted once for the segments'
		/// actual directions, and once with the opposite sign for the reversed directions. Every
		/// vote is thus matched by an opposite vote between the mirrored slots.
		/// </summary>
		private void VoteForGroup(IList group, sbyte[] votes)
		{
			SegmentCompactor compactor = new SegmentCompactor();
			SegmentCompactor.CompactionSegment[] entries = new SegmentCompactor.CompactionSegment[group.Count];
			int count = 0;
			foreach (object item in group)
			{
				OrthogonalSegment segment = (OrthogonalSegment)item;
				LineSegment line = segment.GetLineSegment();
				// The fixed spacing of 10 plays no part, because only the kinds and spans are
				// compared.
				entries[count] = compactor.AddCompactionSegment(segment, 0.0, 10.0, line.FirstEndPoint.Y, segment.CanMoveNegative(), line.SecondEndPoint.Y, segment.CanMovePositive());
				count++;
			}
			IComparer comparer = new SegmentCompactor.CompactionSegmentComparer(null);
			int edgeCount = layoutGraph.E;
			for (int i = 0; i < entries.Length; i++)
			{
				SegmentCompactor.CompactionSegment first = entries[i];
				for (int j = i + 1; j < entries.Length; j++)
				{
					SegmentCompactor.CompactionSegment second = entries[j];
					int firstIndex = ((OrthogonalSegment)first.GetKey()).routedEdge.Index;
					int secondIndex = ((OrthogonalSegment)second.GetKey()).routedEdge.Index;
					if (firstIndex != secondIndex)
					{
						int order = comparer.Compare(first, second);
						LineSegment firstLine = ((OrthogonalSegment)first.GetKey()).GetLineSegment();
						bool firstUpward = firstLine.FirstEndPoint.Y >= firstLine.SecondEndPoint.Y;
						LineSegment secondLine = ((OrthogonalSegment)second.GetKey()).GetLineSegment();
						bool secondUpward = secondLine.FirstEndPoint.Y >= secondLine.SecondEndPoint.Y;
						if (first.kind == SegmentCompactor.CompactionSegment.NoDirection && second.kind == SegmentCompactor.CompactionSegment.NoDirection)
						{
							// The order of two NoDirection segments is inverted; the compactor
							// packs such segments from the lower border, in mirrored coordinates.
							order = -order;
						}
						AddVote(firstIndex, secondIndex, firstUpward, secondUpward, edgeCount, order, votes);
						AddVote(firstIndex, secondIndex, !firstUpward, !secondUpward, edgeCount, -order, votes);
					}
				}
			}
		}

		/// <summary>
		/// Maps each edge to its slot (plus edgeCount for the downward direction) and puts the
		/// larger slot first, negating the order to match. It then adds or subtracts one in that
		/// cell, stopping at 127 and -128. With 4 edges, edge 1 upward and edge 2 downward give
		/// slots 1 and 6, swapped to (6, 1), which is cell 6 * 5 / 2 + 1 = 16.
		/// </summary>
		private void AddVote(int first, int second, bool firstUpward, bool secondUpward, int edgeCount, int order, sbyte[] votes)
		{
			if (!firstUpward)
			{
				first += edgeCount;
			}
			if (!secondUpward)
			{
				second += edgeCount;
			}
			if (first < second)
			{
				int swap = second;
				second = first;
				first = swap;
				order = -order;
			}
			if (order != 0)
			{
				int slot = first * (first - 1) / 2 + second;
				int current = votes[slot];
				if (order > 0)
				{
					if (current < 127)
					{
						votes[slot] = (sbyte)(current + 1);
					}
				}
				else if (current > -128)
				{
					votes[slot] = (sbyte)(current - 1);
				}
			}
		}

		/// <summary>
		/// Sweep event for one vertical side of a node's box: side 0 gives the east side at x +
		/// width, side 1 the west side at x. Both run from the top y to the bottom y.
		/// </summary>
		private class NodeSideSegment : SweepEvent
		{
			internal const sbyte RightSide = 0;

			internal const sbyte LeftSide = 1;

			private Node node;

            private LineSegment sideSegment;

            internal NodeSideSegment(Node node, sbyte side)
				: base(EastSide, 0.0)
			{
				this.node = node;
				INodeLayout nodeLayout = ((LayoutGraph)node.Graph).GetNodeLayout(node);
				double x = nodeLayout.X;
				double y = nodeLayout.Y;
				double height = nodeLayout.Height;
				double width = nodeLayout.Width;
				YPoint topLeft = new YPoint(x, y);
				YPoint topRight = new YPoint(x + width, y);
				YPoint bottomLeft = new YPoint(x, y + height);
				YPoint bottomRight = new YPoint(x + width, y + height);
				if (side == 0)
				{
					SetEventType(EastSide);
					sideSegment = new LineSegment(topRight, bottomRight);
					SetPosition(sideSegment.FirstEndPoint.X);
				}
				else if (side == 1)
				{
					SetEventType(WestSide);
					sideSegment = new LineSegment(topLeft, bottomLeft);
					SetPosition(sideSegment.FirstEndPoint.X);
				}
			}

            public virtual Node GetNode()
            {
                return node;
            }

            public virtual LineSegment GetSideSegment()
            {
                return sideSegment;
            }

            public override string ToString()
			{
				return "Node: " + GetNode().Index + ", Side: " + ((GetEventType() == EastSide) ? "EAST" : "WEST");
			}
		}

		/// <summary>
		/// Common base for everything in the sweeps: an event type and the coordinate the event
		/// sorts by.
		/// </summary>
		private abstract class SweepEvent : IComparable, Comparers.IOrderedComparer
		{
			private sbyte eventType;

            private double position;

            /// <summary>
            /// Segment and the two side types serve the column sweeps along x; StartEvent and
            /// EndEvent serve only the y sweep inside a column.
            /// </summary>
            internal const sbyte Segment = 0;

			internal const sbyte EastSide = 1;

			internal const sbyte WestSide = 2;

			internal const sbyte StartEvent = 3;

			internal const sbyte EndEvent = 4;

			protected SweepEvent(sbyte eventType, double position)
			{
				this.eventType = eventType;
				this.position = position;
			}

            public virtual double GetPosition()
            {
                return position;
            }

            public virtual void SetPosition(double position)
            {
                this.position = position;
            }

            public virtual sbyte GetEventType()
            {
                return eventType;
            }

            public virtual void SetEventType(sbyte eventType)
            {
                this.eventType = eventType;
            }

            /// <summary>
            /// At equal x an east side sorts before segments and a west side after them, so east
            /// sides also sort before west sides. A segment on a node's right border is therefore
            /// handled after the node's east side is applied, and one on its left border before the
            /// west side closes the column.
            /// </summary>
            public virtual int CompareTo(object target)
			{
				SweepEvent other = (SweepEvent)target;
				int result = Comparers.Compare(position, other.GetPosition());
				if (result != 0)
				{
					return result;
				}
				switch (GetEventType())
				{
				default:
					return 0;
				case Segment:
					switch (other.GetEventType())
					{
					default:
						return 0;
					case Segment:
						return 0;
					case EastSide:
						return 1;
					case WestSide:
						return -1;
					}
				case EastSide:
					switch (other.GetEventType())
					{
					default:
						return 0;
					case Segment:
						return -1;
					case EastSide:
						return 0;
					case WestSide:
						return -1;
					}
				case WestSide:
					switch (other.GetEventType())
					{
					default:
						return 0;
					case Segment:
						return 1;
					case EastSide:
						return 1;
					case WestSide:
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// Start or end of one segment's y range in the sweep inside a column; the position holds
		/// that y.
		/// </summary>
		private class SegmentEndpointEvent : SweepEvent
		{
			private readonly OrthogonalSegment segment;

			internal SegmentEndpointEvent(sbyte eventType, double position, OrthogonalSegment segment)
				: base(eventType, position)
			{
				this.segment = segment;
			}

			internal virtual OrthogonalSegment GetSegment()
            {
                return segment;
            }

            /// <summary>
            /// At equal y an end sorts before a start. The ranges 0 to 10 and 10 to 20 give start
            /// 0, end 10, start 10, end 20, so the depth reaches zero between them.
            /// </summary>
            public override int CompareTo(object target)
			{
				SweepEvent other = (SweepEvent)target;
				int result = Comparers.Compare(GetPosition(), other.GetPosition());
				if (result != 0)
				{
					return result;
				}
				switch (GetEventType())
				{
				case EndEvent:
					switch (other.GetEventType())
					{
					case EndEvent:
						return 0;
					case StartEvent:
						return -1;
					}
					break;
				case StartEvent:
					switch (other.GetEventType())
					{
					case EndEvent:
						return 1;
					case StartEvent:
						return 0;
					}
					break;
				}
				return 0;
			}

			public override string ToString()
			{
				return "x = " + GetPosition() + ", type = " + ((GetEventType() == StartEvent) ? "Start" : "End");
			}
		}

        /// <summary>
        /// One vertical segment of an edge path, as a sweep event at its x. segmentIndex counts all
        /// segments of the path, so path points segmentIndex and segmentIndex + 1 are its
        /// endpoints.
        /// </summary>
        private class OrthogonalSegment : SweepEvent
		{
            private LineSegment lineSegment;

			internal Edge routedEdge;

			private bool locked;

			private int segmentIndex;

			private readonly bool firstSegment;

			private readonly bool lastSegment;

			/// <summary>
			/// The event sorts by the first endpoint's x, which matches the second's within
			/// Epsilon.
			/// </summary>
			public OrthogonalSegment(sbyte eventType, LineSegment lineSegment, Edge edge, bool locked, int segmentIndex, bool firstSegment, bool lastSegment)
				: base(eventType, lineSegment.FirstEndPoint.X)
			{
				this.lineSegment = lineSegment;
				routedEdge = edge;
				this.locked = locked;
				this.segmentIndex = segmentIndex;
				this.firstSegment = firstSegment;
				this.lastSegment = lastSegment;
			}

			public virtual LineSegment GetLineSegment()
            {
                return lineSegment;
            }

            private bool HasPredecessor()
			{
				return GetSegmentIndex() > 0;
			}

			/// <summary>
			/// With a predecessor, returns true when the incoming segment starts at or before this
			/// segment's x: for (0,0), (10,0), (10,20) the check 0 &lt;= 10 gives true. Without a
			/// predecessor, a lone segment returns true and a first segment takes CanMovePositive's
			/// answer; that call does not come back here, because that segment has a successor.
			/// </summary>
			public virtual bool CanMoveNegative()
			{
				YList pathList = ((LayoutGraph)GetEdge().Graph).GetPathList(routedEdge);
				if (HasPredecessor())
				{
					YPoint previous = (YPoint)pathList.GetCell(GetSegmentIndex() - 1).Info;
					YPoint current = (YPoint)pathList.GetCell(GetSegmentIndex()).Info;
					if (previous.X <= current.X)
					{
						return true;
					}
					return false;
				}
				else
				{
					if (!HasSuccessor())
					{
						return true;
					}
					return CanMovePositive();
				}
			}

			private bool HasSuccessor()
			{
				YList pathList = ((LayoutGraph)GetEdge().Graph).GetPathList(routedEdge);
				// A path of n points has segments 0 to n - 2: with 4 points, segment 1 has a
				// successor and segment 2 has none.
				return GetSegmentIndex() < pathList.Count - 2;
			}

			/// <summary>
			/// With a successor, returns true only when the outgoing segment heads to a smaller x:
			/// for (10,20), (20,20) the check 10 &lt;= 20 gives false. A last segment takes
			/// CanMoveNegative's answer, and a lone segment returns true.
			/// </summary>
			public virtual bool CanMovePositive()
			{
				YList pathList = ((LayoutGraph)GetEdge().Graph).GetPathList(routedEdge);
				if (HasSuccessor())
				{
					YPoint next = (YPoint)pathList.GetCell(GetSegmentIndex() + 1).Info;
					YPoint afterNext = (YPoint)pathList.GetCell(GetSegmentIndex() + 2).Info;
					if (next.X <= afterNext.X)
					{
						return false;
					}
					return true;
				}
				else
				{
					if (!HasPredecessor())
					{
						return true;
					}
					return CanMoveNegative();
				}
			}

			/// <summary>
			/// First and last segments always return true. An inner segment returns true only when
			/// its two flags differ, as in the path (0,0), (10,0), (10,20), (20,20), where segment
			/// 1 can move negative but not positive. DistributeGroup uses the result as the
			/// compactor's fixed flag.
			/// </summary>
			public virtual bool HasFreeDirection()
			{
				if (HasPredecessor() && HasSuccessor())
				{
					if (HasPredecessor() && HasSuccessor() && CanMoveNegative() != CanMovePositive())
					{
						return true;
					}
					return false;
				}
				else
				{
					return true;
				}
			}

			public virtual Edge GetEdge()
			{
				return routedEdge;
			}

			public virtual bool IsLocked()
			{
				return locked;
			}

			public virtual int GetSegmentIndex()
			{
				return segmentIndex;
			}

			public override string ToString()
			{
				return "Edge: " + routedEdge.Source + " -> " + routedEdge.Target + ", " + (IsLocked() ? "locked" : "unlocked") + " segment " + GetSegmentIndex() + ", " + lineSegment.ToString();
			}

			public virtual bool IsFirstSegment()
			{
				return firstSegment;
			}

			public virtual bool IsLastSegment()
			{
				return lastSegment;
			}
		}

		/// <summary>
		/// Two events per node, east first and then west; their final order comes from sorting.
		/// </summary>
		private IList CreateNodeSideEvents(LayoutGraph graph)
		{
			IList list = new ObjectArrayList(graph.N * 2);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				list.Add(new NodeSideSegment(node, 0));
				list.Add(new NodeSideSegment(node, 1));
				nodeCursor.Next();
			}
			return list;
		}

		/// <summary>
		/// Answers true for any Edge and false for anything else.
		/// </summary>
		private sealed class EdgeSelectionProvider : DataProviderAdapter
		{
			public EdgeSelectionProvider()
			{}

			public override bool GetBool(object dataHolder)
			{
				if (dataHolder is Edge)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Visits every edge once, through the out edges of each node, and keeps only segments
		/// whose endpoints differ in x by less than Epsilon. The index counts every segment of the
		/// path, so skipped horizontal segments still advance it. A segment is locked when its edge
		/// is not affected, when LockFirstAndLastSegment covers it, or when it is an end segment
		/// whose end has a strong port constraint or sits exactly on a fixed port candidate.
		/// </summary>
		private IList CollectSegments(LayoutGraph graph)
		{
			IDataProvider affectedEdges = GetAffectedEdges(graph);
			IList list = new ObjectArrayList();
			IDataProvider sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			IDataProvider sourcePortCandidateCollections = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
			IDataProvider targetPortCandidateCollections = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				IEdgeCursor outEdgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					int index = 0;
					// Index of the last segment: if Length counts path points, 4 points give
					// segments 0 to 2 and lastIndex 2.
					int lastIndex = graph.GetPath(edge).Length() - 2;
					ILineSegmentCursor lineSegmentCursor = graph.GetPath(edge).LineSegments();
					while (lineSegmentCursor.Ok)
					{
						LineSegment segment = lineSegmentCursor.LineSegment;
						bool locked = false;
						// Every segment of an unaffected edge is locked; such segments still count
						// as borders during placement.
						if (!affectedEdges.GetBool(edge))
						{
							locked = true;
						}
						else if (lockFirstAndLastSegment && (index == 0 || index + 1 == lineSegmentCursor.Size))
						{
							locked = true;
						}
						else if (index == 0)
						{
							bool sourceLocked = HasStrongPortConstraint(edge, sourcePortConstraints) || IsAtFixedPortCandidate(graph, edge, sourcePortCandidateCollections, true);
							locked = sourceLocked;
							// A single-segment edge is both first and last, so its target end is
							// checked as well when the source end does not lock it.
							if (!sourceLocked && index == lastIndex)
							{
								locked = (HasStrongPortConstraint(edge, targetPortConstraints) || IsAtFixedPortCandidate(graph, edge, targetPortCandidateCollections, false));
							}
						}
						else if (index == lastIndex)
						{
							locked = (HasStrongPortConstraint(edge, targetPortConstraints) || IsAtFixedPortCandidate(graph, edge, targetPortCandidateCollections, false));
						}
						if (Math.Abs(segment.FirstEndPoint.X - segment.SecondEndPoint.X) < Epsilon)
						{
							list.Add(new OrthogonalSegment(SweepEvent.Segment, segment, edge, locked, index, index == 0, index == lastIndex));
						}
						lineSegmentCursor.Next();
						index++;
					}
					outEdgeCursor.Next();
				}
				nodeCursor.Next();
			}
			return list;
		}

		/// <summary>
		/// Returns true when a fixed candidate, placed at the node's center plus its offset for
		/// currentOrientation, matches the path's first point (source) or last point (target)
		/// within Epsilon on both axes. A missing provider or a null candidate collection gives
		/// false.
		/// </summary>
		private bool IsAtFixedPortCandidate(LayoutGraph graph, Edge edge, IDataProvider candidateProvider, bool atSource)
		{
			if (candidateProvider != null)
			{
				System.Collections.IEnumerable candidates = ReadOnlyCollections.AsEnumerable(candidateProvider.Get(edge));
				if (candidates == null)
				{
					return false;
				}
				foreach (object candidateObject in candidates)
				{
					PortCandidate portCandidate = (PortCandidate)candidateObject;
					if (portCandidate.Fixed)
					{
						INodeLayout nodeLayout;
						YPoint port;
						if (atSource)
						{
							nodeLayout = graph.GetNodeLayout(edge.Source);
							port = graph.GetPath(edge).First;
						}
						else
						{
							nodeLayout = graph.GetNodeLayout(edge.Target);
							port = graph.GetPath(edge).Last;
						}
						// Offsets are taken for the orientation in effect, so the nested pass
						// compares in its own coordinates.
						double x = nodeLayout.X + 0.5 * nodeLayout.Width + portCandidate.GetXOffsetForLayoutOrientation(currentOrientation);
						double y = nodeLayout.Y + 0.5 * nodeLayout.Height + portCandidate.GetYOffsetForLayoutOrientation(currentOrientation);
						double portX = port.X;
						double portY = port.Y;
						if (Math.Abs(x - portX) < Epsilon && Math.Abs(y - portY) < Epsilon)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A missing provider or a missing constraint counts as not strong.
		/// </summary>
		private bool HasStrongPortConstraint(Edge edge, IDataProvider constraintProvider)
		{
			if (constraintProvider != null)
			{
				PortConstraint portConstraint = (PortConstraint)constraintProvider.Get(edge);
				if (portConstraint != null && portConstraint.Strong)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Leaves an acyclic graph untouched. Otherwise it removes each edge that Cycles marks as a
		/// cycle edge, together with its mirror, the edge between the two mirrored slots, so the
		/// paired votes from AddVote stay paired.
		/// </summary>
		private static void RemoveCycles(Graph graph, Node[] nodes, int half)
		{
			if (GraphChecker.IsAcyclic(graph))
			{
				return;
			}
			IEdgeMap cycleEdges = graph.CreateEdgeMap();
			Cycles.FindCycleEdges(graph, cycleEdges, null);
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Contains skips edges that were already removed as the mirror of an earlier edge.
				if (graph.Contains(edge) && cycleEdges.GetBool(edge))
				{
					graph.RemoveEdge(edge);
					int source = edge.Source.Index;
					int target = edge.Target.Index;
					// Maps both ends to their mirror slot: with 4 edges, 1 becomes 5 and 6 becomes
					// 2.
					source = (source >= half) ? (source - half) : (source + half);
					target = (target >= half) ? (target - half) : (target + half);
					Edge mirror = nodes[source].GetEdgeFrom(nodes[target]);
					if (graph.Contains(mirror))
					{
						graph.RemoveEdge(mirror);
					}
				}
				edgeCursor.Next();
			}
			graph.DisposeEdgeMap(cycleEdges);
		}

		/// <summary>
		/// Packs segments along one axis between two borders using step profiles. A profile is a
		/// list of entries sorted by start, and each entry's offset holds from its start up to the
		/// next entry's start. NoDirection segments go to the lower list and are packed from the
		/// lower border in negated coordinates; all other kinds are packed from the upper border.
		/// Usual order: Reset, add segments, set borders, call CompactWithBorders or CompactAll
		/// (both run Prepare), then read positions and GetMaxDeviation.
		/// </summary>
		internal class SegmentCompactor
		{
			/// <summary>
			/// Compaction segment per key, including group segments, which are keyed by their
			/// member list.
			/// </summary>
			private IDictionary segmentsByKey;

			private IList lowerSegments;

			private IList upperSegments;

			/// <summary>
			/// Largest position placed since Reset, or -1 before any; HasExtent tests it.
			/// </summary>
			private double maxPosition;

			/// <summary>
			/// Member list per group id; CreateGroupSegments turns each list into one segment.
			/// </summary>
			private IDictionary groupsById;

			private IList groups;

			/// <summary>
			/// Maps a member key to its group list, so a lookup of a member falls back to the group
			/// segment.
			/// </summary>
			private IDictionary groupOfKey;

			private IObjectSet keys;

			private BorderLine lowerBorder;

			private BorderLine upperBorder;

			/// <summary>
			/// Returned by GetSegmentPosition for segments whose position is still NaN.
			/// </summary>
			private double defaultGap;

			/// <summary>
			/// Largest shortfall found: how far the packed segments overrun the space between the
			/// borders. It is 0 after Reset.
			/// </summary>
			private double maxDeviation;

			/// <summary>
			/// Stored as the spacing of border entries in the profiles; Reset sets it to 0.
			/// </summary>
			private double baseOffset;

			/// <summary>
			/// Key comparer used only to break ties between segments with identical spans.
			/// </summary>
			private IComparer comparer;

			private double gridPitch;

			private double gridOrigin;

			private IComparer segmentComparer;

			private CompactionSegment[] lowerArray;

			private CompactionSegment[] upperArray;

			private YList lowerProfile;

			private YList upperProfile;

			private double minStart;

			private double maxEnd;

			/// <summary>
			/// Limit used when a border is missing or marks no obstacle; upperLimit appears negated
			/// in the lower profile.
			/// </summary>
			private double lowerLimit = double.MinValue;

			private double upperLimit = double.MaxValue;

			private double defaultSpacing = 10.0;

			/// <summary>
			/// When set, segments shorter than collapseThreshold are not packed, and their position
			/// stays NaN.
			/// </summary>
			private bool collapseShortSegments = true;

			/// <summary>
			/// Distance within which Insert treats a neighbouring step with a different direction
			/// flag as touching the segment.
			/// </summary>
			private double mergeTolerance = 1.0;

			private double collapseThreshold = 0.5;

			public SegmentCompactor()
			{
				groupsById = new HashMap();
				groups = new ObjectArrayList();
				groupOfKey = new HashMap();
				keys = new HashSet();
				segmentsByKey = new HashMap(11);
				lowerSegments = new ObjectArrayList(62);
				upperSegments = new ObjectArrayList(62);
			}

			public virtual double GetGridPitch()
			{
				return gridPitch;
			}

			public virtual void SetGridPitch(double pitch)
			{
				gridPitch = pitch;
			}

			public virtual double GetGridOrigin()
			{
				return gridOrigin;
			}

			public virtual void SetGridOrigin(double origin)
			{
				gridOrigin = origin;
			}

            public virtual IComparer GetComparer()
            {
                return comparer;
            }

            public virtual void SetComparer(IComparer comparer)
            {
                this.comparer = comparer;
            }

			internal virtual void SetLowerLimit(double limit)
			{
				lowerLimit = limit;
			}

            /// <summary>
            /// Clears segments, groups, keys and the deviation, but keeps borders, limits, grid and
            /// comparer, so a reused compactor only needs what changes.
            /// </summary>
            public virtual void Reset()
			{
				maxDeviation = 0.0;
				keys.Clear();
				groupOfKey.Clear();
				groups.Clear();
				groupsById.Clear();
				segmentsByKey.Clear();
				lowerSegments.Clear();
				upperSegments.Clear();
				baseOffset = 0.0;
				maxPosition = -1.0;
			}

            public virtual double GetDefaultGap()
            {
                return defaultGap;
            }

            public virtual void SetDefaultGap(double gap)
            {
                defaultGap = gap;
            }

            public virtual double GetBaseOffset()
            {
                return baseOffset;
            }

            public virtual void SetBaseOffset(double offset)
            {
                baseOffset = offset;
            }

            public virtual BorderLine GetLowerBorder()
            {
                return lowerBorder;
            }

            public virtual void SetLowerBorder(BorderLine border)
            {
                lowerBorder = border;
            }

            public virtual BorderLine GetUpperBorder()
            {
                return upperBorder;
            }

            public virtual void SetUpperBorder(BorderLine border)
            {
                upperBorder = border;
            }

            public virtual void AddSegment(object key, double start, bool startFree, double end, bool endFree)
			{
				AddCompactionSegment(key, 0.0, defaultSpacing, start, startFree, end, endFree);
			}

			/// <summary>
			/// Adds a segment and sets its fixed flag; CompactWithBorders places fixed segments
			/// midway between a packing from each border.
			/// </summary>
			public virtual CompactionSegment AddPinnedSegment(object key, double width, double spacing, double start, bool startFree, double end, bool endFree, bool isFixed)
			{
				CompactionSegment segment = AddCompactionSegment(key, width, spacing, start, startFree, end, endFree);
				segment.SetFixed(isFixed);
				return segment;
			}

			/// <summary>
			/// Normalises the span so that start &lt;= end, swapping the free flags along with the
			/// ends, and files the segment by kind: NoDirection to the lower list, any other kind
			/// to the upper list.
			/// </summary>
			public virtual CompactionSegment AddCompactionSegment(object key, double width, double spacing, double start, bool startFree, double end, bool endFree)
			{
				CompactionSegment segment;
				if (start > end)
				{
					segment = CompactionSegment.Create(key, width, spacing, end, endFree, start, startFree);
				}
				else
				{
					segment = CompactionSegment.Create(key, width, spacing, start, startFree, end, endFree);
				}
				segmentsByKey[key] = segment;
				if (segment.kind == CompactionSegment.NoDirection)
				{
					lowerSegments.Add(segment);
				}
				else
				{
					upperSegments.Add(segment);
				}
				keys.TryAdd(key);
				return segment;
			}

			public virtual CompactionSegment AddGroupedSegment(object key, object groupId, double start, bool startFree, double end, bool endFree)
			{
				return AddSegmentToGroup(key, groupId, 0.0, defaultSpacing, start, startFree, end, endFree);
			}

			/// <summary>
			/// Files a member under its group id. Members are not packed themselves; Prepare merges
			/// each group into one segment through CreateGroupSegments.
			/// </summary>
			public virtual CompactionSegment AddSegmentToGroup(object key, object groupId, double width, double spacing, double start, bool startFree, double end, bool endFree)
			{
				YList group = (YList)groupsById[groupId];
				if (group == null)
				{
					group = new YList();
					groupsById[groupId] = group;
					groups.Add(group);
				}
				CompactionSegment segment = CompactionSegment.Create(key, width, spacing, start, startFree, end, endFree);
				group.Add(segment);
				groupOfKey[key] = group;
				return segment;
			}

			public virtual IToggleable EnumerateKeys()
			{
                return CollectionExtensions.AsIterator<object>(keys);
			}

			public virtual bool IsRegistered(object key)
			{
                return keys.Contains(key);
			}

			/// <summary>
			/// True only once Prepare has built the group's segment.
			/// </summary>
			public virtual bool HasGroupSegment(object groupId)
			{
				object group = groupsById[groupId];
				return group != null && segmentsByKey.ContainsKey(group);
			}

			/// <summary>
			/// Builds group segments, copies both lists into arrays while finding the overall span
			/// minStart to maxEnd, sorts each array, and builds fresh profiles from the current
			/// borders. Borders must be set before this call.
			/// </summary>
			public virtual void Prepare()
			{
				if (groupsById.Count > 0)
				{
					CreateGroupSegments();
				}
				lowerArray = new CompactionSegment[lowerSegments.Count];
				upperArray = new CompactionSegment[upperSegments.Count];
				minStart = double.MaxValue;
				maxEnd = double.MinValue;
				for (int i = lowerSegments.Count - 1; i >= 0; i--)
				{
					CompactionSegment segment = (CompactionSegment)lowerSegments[i];
					maxEnd = Math.Max(maxEnd, segment.end);
					minStart = Math.Min(minStart, segment.start);
					lowerArray[i] = segment;
				}
				for (int j = upperSegments.Count - 1; j >= 0; j--)
				{
					CompactionSegment segment = (CompactionSegment)upperSegments[j];
					maxEnd = Math.Max(maxEnd, segment.end);
					minStart = Math.Min(minStart, segment.start);
					upperArray[j] = segment;
				}
				// The comparer is rebuilt on each call, so a key comparer set after construction
				// takes effect.
				segmentComparer = new CompactionSegmentComparer(comparer);
				ArrayUtilities.SortArrayWithComparer(lowerArray, segmentComparer);
				ArrayUtilities.SortArrayWithComparer(upperArray, segmentComparer);
				BuildProfiles();
			}

			/// <summary>
			/// Turns each border into a profile that covers at least minStart to maxEnd. Lower
			/// border values are negated, so both profiles grow away from their own border. A
			/// border value of double.MaxValue (lower) or double.MinValue (upper) marks no obstacle
			/// and becomes the limit. Entries are added at minStart and maxEnd where the border
			/// does not reach, so every segment span lies inside the profile.
			/// </summary>
			private void BuildProfiles()
			{
				lowerProfile = new YList();
				if (lowerBorder != null)
				{
					BorderLine.Segment first = lowerBorder.FirstSegment();
					if (lowerBorder.GetMin(first) > minStart)
					{
						lowerProfile.AddFirst(new ProfileEntry(minStart, -upperLimit, 0.0, baseOffset, false));
					}
					BorderLine.Segment segment = lowerBorder.FirstSegment();
					while (segment != null)
					{
						double value = lowerBorder.GetValue(segment);
						double min = lowerBorder.GetMin(segment);
						double offset;
						if (value == double.MaxValue)
                        {
                            offset = -upperLimit;
                        }
                        else
						{
							offset = -value;
                        }
                        lowerProfile.AddLast(new ProfileEntry(min, offset, 0.0, baseOffset, false));
						segment = lowerBorder.Next(segment);
					}
					BorderLine.Segment last = lowerBorder.LastSegment();
					if (lowerBorder.GetMin(last) < maxEnd)
					{
						lowerProfile.AddLast(new ProfileEntry(maxEnd, -upperLimit, 0.0, baseOffset, false));
					}
				}
				else
				{
					lowerProfile.AddFirst(new ProfileEntry(minStart, -upperLimit, 0.0, baseOffset, false));
					lowerProfile.AddLast(new ProfileEntry(maxEnd, -upperLimit, 0.0, baseOffset, false));
				}
				upperProfile = new YList();
				if (upperBorder != null)
				{
					BorderLine.Segment first = upperBorder.FirstSegment();
					if (upperBorder.GetMin(first) > minStart)
					{
						upperProfile.AddFirst(new ProfileEntry(minStart, lowerLimit, 0.0, baseOffset, false));
					}
					BorderLine.Segment segment = upperBorder.FirstSegment();
					while (segment != null)
					{
						double value = upperBorder.GetValue(segment);
						double min = upperBorder.GetMin(segment);
						double offset;
						if (value == double.MinValue)
                        {
                            offset = lowerLimit;
                        }
                        else
						{
							offset = value;
                        }
                        upperProfile.AddLast(new ProfileEntry(min, offset, 0.0, baseOffset, false));
						segment = upperBorder.Next(segment);
					}
					BorderLine.Segment last = upperBorder.LastSegment();
					if (upperBorder.GetMin(last) < maxEnd)
					{
						upperProfile.AddLast(new ProfileEntry(maxEnd, lowerLimit, 0.0, baseOffset, true));
                    }
				}
				else
				{
					upperProfile.AddFirst(new ProfileEntry(minStart, lowerLimit, 0.0, baseOffset, true));
					upperProfile.AddLast(new ProfileEntry(maxEnd, lowerLimit, 0.0, baseOffset, true));
				}
			}

			/// <summary>
			/// Walks both step profiles together, always advancing the one whose next step starts
			/// first. For each pair of overlapping steps it compares the free distance, after
			/// offsets and extents, with the larger spacing, and returns the largest shortfall
			/// negated. Limit entries give a huge or infinite free distance. Example: upper offset
			/// 110, lower offset -130, spacing 10, no extents: gap = 130 - 110 = 20, requirement 10
			/// - 20 = -10, result 10.
			/// </summary>
			private double ComputeMinimumGap(YList firstProfile, YList secondProfile)
			{
				ListCell firstCell = firstProfile.FirstCell;
				ListCell secondCell = secondProfile.FirstCell;
				double required = double.MinValue;
				while (firstCell != null && secondCell != null)
				{
					ProfileEntry firstEntry = (ProfileEntry)firstCell.Info;
					ProfileEntry secondEntry = (ProfileEntry)secondCell.Info;
					double gap = -(secondEntry.offset + secondEntry.extent) - (firstEntry.offset + firstEntry.extent);
					required = Math.Max(required, Math.Max(firstEntry.spacing, secondEntry.spacing) - gap);
					if (firstCell.Succ() != null && secondCell.Succ() != null)
					{
						if (((ProfileEntry)firstCell.Succ().Info).start < ((ProfileEntry)secondCell.Succ().Info).start)
						{
							firstCell = firstCell.Succ();
						}
						else
						{
							secondCell = secondCell.Succ();
						}
					}
					else if (secondCell.Succ() != null)
					{
						secondCell = secondCell.Succ();
					}
					else
					{
						if (firstCell.Succ() == null)
						{
							break;
						}
						firstCell = firstCell.Succ();
					}
				}
				return -required;
			}

			/// <summary>
			/// A positive result is the overlap still to be resolved. A negative requirement is
			/// masked by maxDeviation, which is at least 0 after Reset.
			/// </summary>
			public virtual double ComputeRequiredOffset(YList firstProfile, YList secondProfile)
			{
				double offset = Math.Max(maxDeviation, -ComputeMinimumGap(firstProfile, secondProfile));
				if (offset == double.MinValue)
				{
					offset = 0.0;
				}
				return offset;
			}

			/// <summary>
			/// With both flags false, packs all lower segments from the lower border in mirrored
			/// coordinates. Otherwise it packs only the upper segments whose kind matches the
			/// flags, mapped the same way as in CreateOriented.
			/// </summary>
			public virtual void ApplyDirectionalShift(bool startFree, bool endFree)
			{
				if (!startFree && !endFree)
				{
					for (int i = 0; i < lowerArray.Length; i++)
					{
						CompactionSegment segment = lowerArray[i];
						double leftOffset = segment.GetLeftOffset();
						double rightOffset = segment.GetRightOffset();
						// Mirrored insertion: the left and right bounds swap and change sign, the
						// segment goes into the negated lower profile, and its position is negated
						// back before the bounds are restored. CompactAll and CompactWithBorders
						// repeat this pattern.
						segment.SetRightOffset(-leftOffset);
						segment.SetLeftOffset(-rightOffset);
						Insert(lowerProfile, segment, 0.0, false);
						segment.SetPosition(-segment.position);
						segment.SetLeftOffset(leftOffset);
						segment.SetRightOffset(rightOffset);
					}
					return;
				}
				sbyte kind = startFree ? (endFree ? CompactionSegment.BothDirections : CompactionSegment.BackwardOnly) : (endFree ? CompactionSegment.ForwardOnly : CompactionSegment.NoDirection);
				for (int j = 0; j < upperArray.Length; j++)
				{
					if (upperArray[j].kind == kind)
					{
						Insert(upperProfile, upperArray[j], 0.0, false);
					}
				}
			}

			/// <summary>
			/// Packs every lower segment from the lower border and every upper segment from the
			/// upper border, then records how far the two packed profiles overlap.
			/// </summary>
			public virtual void CompactAll()
			{
				Prepare();
				for (int i = 0; i < lowerArray.Length; i++)
				{
					CompactionSegment segment = lowerArray[i];
					double leftOffset = segment.GetLeftOffset();
					double rightOffset = segment.GetRightOffset();
					segment.SetRightOffset(-leftOffset);
					segment.SetLeftOffset(-rightOffset);
					Insert(lowerProfile, segment, 0.0, false);
					segment.SetPosition(-segment.position);
					segment.SetLeftOffset(leftOffset);
					segment.SetRightOffset(rightOffset);
				}
				for (int j = 0; j < upperArray.Length; j++)
				{
					CompactionSegment segment = upperArray[j];
					Insert(upperProfile, segment, 0.0, false);
				}
				maxDeviation = Math.Max(maxDeviation, ComputeRequiredOffset(upperProfile, lowerProfile));
			}

			/// <summary>
			/// Non-fixed NoDirection segments are packed from the lower border and non-fixed
			/// BothDirections ones from the upper border; non-fixed segments of the other kinds
			/// stay at NaN. Fixed segments are then packed from the upper side into a copy to
			/// measure the shortfall. Each is packed again from the lower side into another copy
			/// and placed midway: packed at 110 from one side and 150 from the other, it ends at
			/// 130.
			/// </summary>
			public virtual void CompactWithBorders()
			{
				Prepare();
				for (int i = 0; i < lowerArray.Length; i++)
				{
					CompactionSegment segment = lowerArray[i];
					if (!segment.IsFixed())
					{
						double leftOffset = segment.GetLeftOffset();
						double rightOffset = segment.GetRightOffset();
						segment.SetRightOffset(-leftOffset);
						segment.SetLeftOffset(-rightOffset);
						Insert(lowerProfile, segment, 0.0, false);
						segment.SetPosition(-segment.GetPosition());
						segment.SetLeftOffset(leftOffset);
						segment.SetRightOffset(rightOffset);
					}
				}
				for (int j = 0; j < upperArray.Length; j++)
				{
					CompactionSegment segment = upperArray[j];
					if (segment.GetKind() == CompactionSegment.BothDirections && !segment.IsFixed())
					{
						Insert(upperProfile, segment, 0.0, false);
					}
				}
				// The copies keep the non-fixed packing intact while the fixed segments are tried
				// from each side.
				YList lowerCopy = CopyProfile(lowerProfile);
				YList upperCopy = CopyProfile(upperProfile);
				for (int k = 0; k < upperArray.Length; k++)
				{
					CompactionSegment segment = upperArray[k];
					if (segment.IsFixed())
					{
						Insert(upperCopy, segment, 0.0, false);
					}
				}
				for (int l = lowerArray.Length - 1; l >= 0; l--)
				{
					CompactionSegment segment = lowerArray[l];
					if (segment.IsFixed())
					{
						Insert(upperCopy, segment, 0.0, false);
					}
				}
				maxDeviation = Math.Max(maxDeviation, ComputeRequiredOffset(upperCopy, lowerProfile));
				for (int m = 0; m < lowerArray.Length; m++)
				{
					CompactionSegment segment = lowerArray[m];
					if (segment.IsFixed())
					{
						double leftOffset = segment.GetLeftOffset();
						double rightOffset = segment.GetRightOffset();
						segment.SetRightOffset(-leftOffset);
						segment.SetLeftOffset(-rightOffset);
						double reference = segment.GetPosition();
						// reference is the position from the upper side packing; with alignToGrid,
						// Insert moves the result one pitch further when the midpoint would fall
						// off the grid.
						Insert(lowerCopy, segment, reference, true);
						segment.SetPosition(-segment.GetPosition());
						segment.SetPosition((segment.position + reference) * 0.5);
						segment.SetLeftOffset(leftOffset);
						segment.SetRightOffset(rightOffset);
					}
				}
				for (int n = upperArray.Length - 1; n >= 0; n--)
				{
					CompactionSegment segment = upperArray[n];
					if (segment.IsFixed())
					{
						double leftOffset = segment.GetLeftOffset();
						double rightOffset = segment.GetRightOffset();
						segment.SetRightOffset(-leftOffset);
						segment.SetLeftOffset(-rightOffset);
						double reference = segment.GetPosition();
						Insert(lowerCopy, segment, reference, true);
						segment.SetPosition(-segment.GetPosition());
						segment.SetPosition((segment.GetPosition() + reference) * 0.5);
						segment.SetLeftOffset(leftOffset);
						segment.SetRightOffset(rightOffset);
					}
				}
				maxDeviation = Math.Max(maxDeviation, ComputeRequiredOffset(upperProfile, lowerCopy));
			}

			/// <summary>
			/// Clones every entry, because OffsetAll changes entry offsets in place and the copy
			/// must not affect the original.
			/// </summary>
			private YList CopyProfile(YList profile)
			{
				YList copy = new YList(profile);
				for (ListCell listCell = copy.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					ProfileEntry entry = (ProfileEntry)listCell.Info;
					listCell.Info = entry.Clone();
				}
				return copy;
			}

			public virtual double GetUpperBound(double x)
			{
				return GetUpperBoundWithMargin(x, 0.0);
			}

			/// <summary>
			/// Offset of the upper profile at x, padded by the entry's spacing or by margin,
			/// whichever is larger.
			/// </summary>
			public virtual double GetUpperBoundWithMargin(double x, double margin)
			{
				ProfileEntry entry = FindEntry(upperProfile, x);
				return entry.offset + Math.Max(entry.spacing, margin);
			}

			public virtual double GetLowerBound(double x)
			{
				return GetLowerBoundWithMargin(x, 0.0);
			}

			/// <summary>
			/// The same lookup on the lower profile, negated back to real coordinates.
			/// </summary>
			public virtual double GetLowerBoundWithMargin(double x, double margin)
			{
				ProfileEntry entry = FindEntry(lowerProfile, x);
				return -(entry.offset + Math.Max(entry.spacing, margin));
			}

			public virtual double GetUpperOffsetBetween(double from, double to, double margin)
			{
				return GetMaxOffsetBetween(upperProfile, from, to, margin);
			}

			public virtual double GetLowerOffsetBetween(double from, double to, double margin)
			{
				return -GetMaxOffsetBetween(lowerProfile, from, to, margin);
			}

			/// <summary>
			/// Finds the step in effect at from, then takes the largest padded offset among the
			/// steps that begin before to. Returns NaN when no step starts after from.
			/// </summary>
			private double GetMaxOffsetBetween(YList profile, double from, double to, double margin)
			{
				ProfileEntry current = (ProfileEntry)profile.First;
				ListCell listCell = profile.FirstCell.Succ();
				ProfileEntry next = null;
				while (listCell != null)
				{
					next = (ProfileEntry)listCell.Info;
					if (next.start > from)
					{
						break;
					}
					current = next;
					listCell = listCell.Succ();
				}
				if (listCell == null)
				{
					return double.NaN;
				}
				double max = current.offset + Math.Max(current.spacing, margin);
				while (listCell != null)
				{
					ProfileEntry entry = (ProfileEntry)listCell.Info;
					if (entry.start >= to)
					{
						break;
					}
					max = Math.Max(max, entry.offset + Math.Max(next.spacing, margin));
					listCell = listCell.Succ();
				}
				return max;
			}

			/// <summary>
			/// Returns the step whose start is at or before x and whose successor starts at or
			/// after x, or null when x lies outside the profile; at a step boundary the earlier
			/// step wins.
			/// </summary>
			private ProfileEntry FindEntry(YList profile, double x)
			{
				ProfileEntry current = (ProfileEntry)profile.First;
				ListCell listCell = profile.FirstCell.Succ();
				while (listCell != null)
				{
					ProfileEntry next = (ProfileEntry)listCell.Info;
					if (current.start <= x && next.start >= x)
					{
						return current;
					}
					current = next;
					listCell = listCell.Succ();
				}
				return null;
			}

			/// <summary>
			/// Shifts the lower side by delta: the lower border values, every placed lower segment,
			/// and the lower profile, whose negated offsets move by -delta. A zero delta changes
			/// nothing.
			/// </summary>
			public virtual void OffsetAll(double delta)
			{
				if (delta != 0.0)
				{
					if (lowerBorder != null)
					{
						lowerBorder.AddValueOffset(delta);
					}
					for (int i = lowerSegments.Count - 1; i >= 0; i--)
					{
						CompactionSegment segment = (CompactionSegment)lowerSegments[i];
						if (!double.IsNaN(segment.GetPosition()))
						{
							segment.SetPosition(segment.GetPosition() + delta);
						}
					}
					for (ListCell listCell = lowerProfile.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						((ProfileEntry)listCell.Info).offset -= delta;
					}
				}
			}

			public virtual double GetMaxDeviation()
			{
				return maxDeviation;
			}

			/// <summary>
			/// Merges each group's members into one segment keyed by the member list. Its span runs
			/// from the smallest start to the largest end, and each end takes the free flag of the
			/// member that reaches furthest. The bounds are the tightest (largest left, smallest
			/// right), and width and spacing are the largest found. Member keys are registered, so
			/// IsRegistered finds them and GetCompactionSegment maps them to this segment.
			/// </summary>
			private void CreateGroupSegments()
			{
				for (int i = groups.Count - 1; i >= 0; i--)
				{
					double start = double.MaxValue;
					double end = double.MinValue;
					double leftOffset = double.MinValue;
					double rightOffset = double.MaxValue;
					bool startFree = true;
					bool endFree = true;
					YList group = (YList)groups[i];
					double spacing = 0.0;
					double halfWidth = 0.0;
					ListCell listCell = group.FirstCell;
					while (listCell != null)
					{
						CompactionSegment segment = (CompactionSegment)listCell.Info;
						leftOffset = Math.Max(leftOffset, segment.GetLeftOffset());
						rightOffset = Math.Min(rightOffset, segment.GetRightOffset());
						halfWidth = Math.Max(halfWidth, segment.halfWidth);
						spacing = Math.Max(spacing, segment.spacing);
						if (segment.start < start)
						{
							start = segment.start;
							sbyte startKind = segment.GetKind();
							startFree = (startKind == CompactionSegment.BackwardOnly || startKind == CompactionSegment.BothDirections);
						}
						if (segment.end > end)
						{
							end = segment.end;
							sbyte endKind = segment.GetKind();
							endFree = (endKind == CompactionSegment.ForwardOnly || endKind == CompactionSegment.BothDirections);
						}
						keys.TryAdd(segment.GetKey());
						listCell = listCell.Succ();
					}
					// The width is passed doubled because CompactionSegment halves it again.
					CompactionSegment groupSegment = CompactionSegment.Create(group, halfWidth * 2.0, spacing, start, startFree, end, endFree);
					groupSegment.SetLeftOffset(leftOffset);
					groupSegment.SetRightOffset(rightOffset);
					segmentsByKey[group] = groupSegment;
					if (groupSegment.kind == CompactionSegment.NoDirection)
					{
						lowerSegments.Add(groupSegment);
						continue;
					}
					upperSegments.Add(groupSegment);
				}
			}

			/// <summary>
			/// True once a segment has been placed at a positive position; Reset sets maxPosition
			/// to -1.
			/// </summary>
			public virtual bool HasExtent()
			{
				return maxPosition > 0.0;
			}

			/// <summary>
			/// An unknown key throws through GetCompactionSegment; a collapsed or unplaced segment
			/// returns defaultGap.
			/// </summary>
			public virtual double GetSegmentPosition(object key)
			{
				double position = GetCompactionSegment(key).GetPosition();
				if (double.IsNaN(position))
				{
					return defaultGap;
				}
				return position;
			}

			public virtual double GetSegmentLower(object key)
			{
				return GetCompactionSegment(key).start;
			}

			public virtual double GetSegmentUpper(object key)
			{
				return GetCompactionSegment(key).end;
			}

			public virtual double GetGroupPosition(object groupId)
			{
				return GetSegmentPosition(groupsById[groupId]);
			}

			/// <summary>
			/// Raises the profile over the segment's span to the segment's position. The position
			/// is the largest offset plus extent plus spacing among the steps touching the span,
			/// with the span widened by halfWidth at each end. It is at least the segment's left
			/// bound and also covers an adjacent step, within mergeTolerance, whose direction flag
			/// differs. Steps starting inside the span are removed, and the last removed step's
			/// offset resumes after the span.
			/// </summary>
			private void Insert(YList profile, CompactionSegment segment, double reference, bool alignToGrid)
			{
				// A span below collapseThreshold is not packed: with the default 0.5, a segment
				// from 10 to 10.3 keeps position NaN.
				if (collapseShortSegments && Math.Abs(segment.end - segment.start) < collapseThreshold)
				{
					segment.SetPosition(double.NaN);
					return;
				}
				sbyte kind = segment.GetKind();
				ProfileEntry startEntry = new ProfileEntry(segment.start, 0.0, segment.halfWidth, segment.spacing, kind == CompactionSegment.BothDirections || kind == CompactionSegment.BackwardOnly);
				ProfileEntry endEntry = new ProfileEntry(segment.end, 0.0, segment.halfWidth, segment.spacing, kind == CompactionSegment.ForwardOnly || kind == CompactionSegment.BothDirections);
				ListCell listCell = profile.FirstCell;
				ProfileEntry entry = (ProfileEntry)listCell.Info;
				double position = entry.offset + entry.extent + Math.Max(entry.spacing, segment.spacing);
				ProfileEntry previous = entry;
				// The last step skipped is the one still in effect where the segment begins, so
				// position is overwritten here rather than maximised.
				while (segment.start - segment.halfWidth > entry.start + entry.extent)
				{
					position = entry.offset + entry.extent + Math.Max(entry.spacing, segment.spacing);
					previous = entry;
					listCell = listCell.Succ();
					entry = (ProfileEntry)listCell.Info;
				}
				position = Math.Max(position, segment.GetLeftOffset());
				while (listCell != null && segment.start > entry.start)
				{
					position = Math.Max(position, entry.offset + entry.extent + Math.Max(entry.spacing, segment.spacing));
					previous = entry;
					listCell = listCell.Succ();
					entry = (ProfileEntry)listCell.Info;
				}
				// The start entry goes before the first step that starts at or after the segment's
				// start; its content is replaced once the position is known.
				ListCell insertedCell = profile.InsertBefore(startEntry, listCell);
				// Steps that begin inside the span are covered by the segment and removed;
				// previous keeps the last of them, whose offset resumes after the span.
				while (segment.end >= entry.start)
				{
					previous = entry;
					position = Math.Max(entry.offset + entry.extent + Math.Max(entry.spacing, segment.spacing), position);
					profile.RemoveCell(listCell);
					listCell = listCell.Succ();
					if (listCell == null)
					{
						break;
					}
					entry = (ProfileEntry)listCell.Info;
				}
				// Steps just past the end, within halfWidth plus their extent, still constrain the
				// position but stay in the profile.
				while (listCell != null && segment.end + segment.halfWidth > entry.start - entry.extent)
				{
					position = Math.Max(entry.offset + entry.extent + Math.Max(entry.spacing, segment.spacing), position);
					listCell = listCell.Succ();
					if (listCell == null)
					{
						break;
					}
					entry = (ProfileEntry)listCell.Info;
				}
				if (insertedCell.Pred() != null)
				{
					ProfileEntry before = (ProfileEntry)insertedCell.Pred().Info;
					if (before.start + mergeTolerance > segment.start && before.isForward != startEntry.isForward && insertedCell.Pred().Pred() != null)
					{
						before = (ProfileEntry)insertedCell.Pred().Pred().Info;
						position = Math.Max(position, before.offset + before.extent + Math.Max(before.spacing, segment.spacing));
					}
				}
				if (insertedCell.Succ() != null)
				{
					ProfileEntry after = (ProfileEntry)insertedCell.Succ().Info;
					if (after.start - mergeTolerance < segment.end && after.isForward != endEntry.isForward)
					{
						position = Math.Max(position, after.offset + after.extent + Math.Max(after.spacing, segment.spacing));
					}
				}
				if (gridPitch > 0.0)
				{
					// Grid snapping rounds up: position 23 with origin 5 and pitch 10 gives
					// ceil(1.8) = 2, so 25.
					position = Math.Ceiling((position - gridOrigin) / gridPitch) * gridPitch + gridOrigin;
					if (alignToGrid && Math.Abs(((position + reference) * 0.5 - gridOrigin) % gridPitch) > 0.0)
					{
						position += gridPitch;
					}
				}
				position += segment.halfWidth;
				insertedCell.Info = new ProfileEntry(segment.start, position, segment.halfWidth * 2.0, segment.spacing, segment.kind == CompactionSegment.BackwardOnly || segment.kind == CompactionSegment.BothDirections);
				// Restores the profile after the segment's end with the offset of the last removed
				// step.
				profile.InsertAfter(new ProfileEntry(segment.end, previous.offset, previous.extent * 2.0, previous.spacing, segment.kind == CompactionSegment.BothDirections || segment.kind == CompactionSegment.ForwardOnly), insertedCell);
				segment.SetPosition(position);
				// A position beyond the right bound counts as deviation; with the default bound of
				// double.MaxValue, a finite position cannot exceed it.
				if (position - segment.GetRightOffset() > maxDeviation)
				{
					maxDeviation = Math.Max(maxDeviation, position - segment.GetRightOffset());
				}
				maxPosition = Math.Max(maxPosition, position);
			}

			/// <summary>
			/// Looks the key up directly, then through its group; an unknown key throws.
			/// </summary>
			private CompactionSegment GetCompactionSegment(object key)
			{
				CompactionSegment segment = (CompactionSegment)segmentsByKey[key];
				if (segment == null)
				{
					object group = groupOfKey[key];
					if (group != null)
					{
						return (CompactionSegment)segmentsByKey[group];
					}
					throw new ArgumentException("No such key registered!");
				}
				return segment;
			}

			public virtual bool GetCollapseShortSegments()
			{
				return collapseShortSegments;
			}

			public virtual void SetCollapseShortSegments(bool collapse)
			{
				collapseShortSegments = collapse;
			}

			public virtual double GetCollapseThreshold()
			{
				return collapseThreshold;
			}

			public virtual void SetCollapseThreshold(double threshold)
			{
				collapseThreshold = threshold;
			}

			/// <summary>
			/// One span to be packed, with start &lt;= end. Its kind comes from the free flags of
			/// its ends: BothDirections if both are free, BackwardOnly if only the start is,
			/// ForwardOnly if only the end is, NoDirection if neither. Position is NaN until Insert
			/// sets it. Insert uses leftOffset as a lower limit for the position and records
			/// deviation past rightOffset.
			/// </summary>
			internal class CompactionSegment
			{
				internal const sbyte BothDirections = 0;

				internal const sbyte BackwardOnly = 2;

				internal const sbyte ForwardOnly = 1;

				internal const sbyte NoDirection = 3;

				private readonly object key;

				internal readonly double start;

				internal readonly double end;

				internal double position;

				internal readonly double halfWidth;

				internal readonly double spacing;

				private double leftOffset;

				private double rightOffset;

				internal readonly sbyte kind;

				private bool isFixed;

				/// <summary>
				/// Fixed starts as true for ForwardOnly and BackwardOnly and false for the other
				/// two kinds; AddPinnedSegment may change it.
				/// </summary>
				private CompactionSegment(object key, double width, double spacing, double start, double end, sbyte kind, double leftOffset, double rightOffset)
				{
					SetLeftOffset(leftOffset);
					SetRightOffset(rightOffset);
					halfWidth = width * 0.5;
					this.spacing = spacing;
					this.key = key;
					SetPosition(double.NaN);
					this.kind = kind;
					this.start = start;
					this.end = end;
					switch (kind)
					{
					default:
						SetFixed(true);
						break;
					case ForwardOnly:
					case BackwardOnly:
						SetFixed(true);
						break;
					case BothDirections:
					case NoDirection:
						SetFixed(false);
						break;
					}
				}

                public virtual sbyte GetKind()
                {
                    return kind;
                }

                internal static CompactionSegment Create(object key, double width, double spacing, double start, bool startFree, double end, bool endFree)
				{
					return CreateOriented(key, width, spacing, start, startFree, end, endFree, double.MinValue, double.MaxValue);
				}

				/// <summary>
				/// Reversed input is swapped so start &lt;= end, and the flags move with their
				/// ends: 30 down to 10 with only the 30 end free becomes 10 to 30 with a free end,
				/// which is ForwardOnly.
				/// </summary>
				internal static CompactionSegment CreateOriented(object key, double width, double spacing, double start, bool startFree, double end, bool endFree, double leftOffset, double rightOffset)
				{
					if (start > end)
					{
						return new CompactionSegment(key, width, spacing, end, start, endFree ? (startFree ? BothDirections : BackwardOnly) : (startFree ? ForwardOnly : NoDirection), leftOffset, rightOffset);
					}
					return new CompactionSegment(key, width, spacing, start, end, startFree ? (endFree ? BothDirections : BackwardOnly) : (endFree ? ForwardOnly : NoDirection), leftOffset, rightOffset);
				}

                public virtual bool IsFixed()
                {
                    return isFixed;
                }

                public virtual void SetFixed(bool isFixed)
                {
                    this.isFixed = isFixed;
                }

                public virtual object GetKey()
                {
                    return key;
                }

                public virtual double GetPosition()
                {
                    return position;
                }

                public virtual void SetPosition(double position)
                {
                    this.position = position;
                }

                public virtual double GetLeftOffset()
                {
                    return leftOffset;
                }

                public virtual void SetLeftOffset(double offset)
                {
                    leftOffset = offset;
                }

                public virtual double GetRightOffset()
                {
                    return rightOffset;
                }

                public virtual void SetRightOffset(double offset)
                {
                    rightOffset = offset;
                }
			}

			/// <summary>
			/// One step of a profile: from start onward the profile sits at offset, with extent and
			/// spacing as padding. isForward holds the direction flag that Insert compares within
			/// mergeTolerance.
			/// </summary>
			private class ProfileEntry : ICloneable
			{
				internal readonly bool isForward;
				internal readonly double start;
				internal double offset;
				internal readonly double extent;
				internal readonly double spacing;

				internal ProfileEntry(double start, double offset)
					: this(start, offset, 0.0, 0.0, true)
				{
				}

				internal ProfileEntry(double start, double offset, double extent, double spacing)
					: this(start, offset, extent, spacing, true)
				{
				}

				internal ProfileEntry(double start, double offset, bool isForward)
					: this(start, offset, 0.0, 0.0, isForward)
				{
				}

				internal ProfileEntry(double start, double offset, double extent, double spacing, bool isForward)
				{
					this.spacing = spacing;
					this.start = start;
					this.extent = extent;
					this.offset = offset;
					this.isForward = isForward;
				}

				public virtual object Clone()
				{
					return MemberwiseClone();
				}
			}

			/// <summary>
			/// Orders first by kind value (BothDirections 0, ForwardOnly 1, BackwardOnly 2,
			/// NoDirection 3), then by span within a kind. Insert places segments in this order, so
			/// earlier ones lie nearer their border.
			/// </summary>
			internal class CompactionSegmentComparer : IComparer, Comparers.IOrderedComparer
			{
				private IComparer keyComparer;

				public CompactionSegmentComparer(IComparer keyComparer)
				{
					this.keyComparer = keyComparer;
				}

				public virtual int Compare(object edge1, object edge2)
				{
					CompactionSegment first = (CompactionSegment)edge1;
					CompactionSegment second = (CompactionSegment)edge2;
					sbyte firstKind = first.GetKind();
					sbyte secondKind = second.GetKind();
					if (firstKind != secondKind)
					{
						return Comparers.CompareInts(firstKind, secondKind);
					}
					switch (firstKind)
					{
					default:
						return 0;
					// BothDirections: a span inside the other comes first, otherwise the earlier
					// start comes first; equal spans fall back to the key comparer, or give 0
					// without one.
					case CompactionSegment.BothDirections:
						if (first.start == second.start && first.end == second.end)
						{
							if (keyComparer == null)
							{
								return 0;
							}
							return keyComparer.Compare(first.GetKey(), second.GetKey());
						}
						else if (first.start >= second.start && first.end <= second.end)
						{
							return -1;
						}
						else if (second.start >= first.start && second.end <= first.end)
						{
							return 1;
						}
						else if (first.start < second.start)
						{
							return -1;
						}
						else if (second.start < first.start)
						{
							return 1;
						}
						return 0;
					// ForwardOnly: a span strictly inside the other comes after it. With a shared
					// start the shorter comes first, with a shared end the earlier start comes
					// first, and otherwise the earlier start comes first.
					case CompactionSegment.ForwardOnly:
						if (first.start == second.start && first.end == second.end)
						{
							if (keyComparer == null)
							{
								return 0;
							}
							return keyComparer.Compare(first.GetKey(), second.GetKey());
						}
						else if (first.start > second.start && first.end < second.end)
						{
							return 1;
						}
						else if (second.start > first.start && second.end < first.end)
						{
							return -1;
						}
						else if (second.start == first.start)
						{
							if (first.end < second.end)
							{
								return -1;
							}
							return 1;
						}
						else if (second.end == first.end)
						{
							if (first.start < second.start)
							{
								return -1;
							}
							return 1;
						}
						else if (first.start < second.start)
						{
							return -1;
						}
						else if (second.start < first.start)
						{
							return 1;
						}
						return 0;
					// BackwardOnly reverses ForwardOnly: strictly inside comes first, a shared
					// start puts the longer first, a shared end puts the later start first, and
					// otherwise the later start comes first.
					case CompactionSegment.BackwardOnly:
						if (first.start == second.start && first.end == second.end)
						{
							if (keyComparer == null)
							{
								return 0;
							}
							return keyComparer.Compare(first.GetKey(), second.GetKey());
						}
						else if (first.start > second.start && first.end < second.end)
						{
							return -1;
						}
						else if (second.start > first.start && second.end < first.end)
						{
							return 1;
						}
						else if (second.start == first.start)
						{
							if (first.end < second.end)
							{
								return 1;
							}
							return -1;
						}
						else if (second.end == first.end)
						{
							if (first.start < second.start)
							{
								return 1;
							}
							return -1;
						}
						else if (first.start < second.start)
						{
							return 1;
						}
						else if (second.start < first.start)
						{
							return -1;
						}
						return 0;
					// NoDirection ranks spans like BothDirections, but calls the key comparer with
					// the arguments swapped, which reverses the tie order; these segments are
					// packed from the lower border.
					case CompactionSegment.NoDirection:
						if (first.start == second.start && first.end == second.end)
						{
							if (keyComparer == null)
							{
								return 0;
							}
							return keyComparer.Compare(second.GetKey(), first.GetKey());
						}
						else if (first.start >= second.start && first.end <= second.end)
						{
							return -1;
						}
						else if (second.start >= first.start && second.end <= first.end)
						{
							return 1;
						}
						else if (first.start < second.start)
						{
							return -1;
						}
						else if (second.start < first.start)
						{
							return 1;
						}
						return 0;
					}
				}
			}
		}
	}
}
