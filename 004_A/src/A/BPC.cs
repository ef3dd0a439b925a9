/*
 * Finds free space around a laid-out graph and turns it into candidate line segments, each backed
 * by a helper node added to the graph. P(graph, nodes) grows the graph bounds by a margin and runs
 * a sweep in each orientation through RectangleCollector to collect obstacle-free rectangles. It
 * then turns each rectangle into a line through its center, drops short lines, scores the rest by
 * distance to the nodes and keeps at most maximumCount per orientation. The other P overload
 * builds candidates straight from given segment lists. The setters should run before either P,
 * since maximumCount and minimumLength start at zero.
 */
using System;
using System.Collections;
namespace A {
	internal class BPC
	{
		/// <summary>
		/// Side codes accepted by the static S(rectangle, side, ...); only Center is passed in this
		/// file, and any value other than these five makes it return null.
		/// </summary>
		private const sbyte Center = 0;
		private const sbyte Right = 1;
		private const sbyte Bottom = 2;
		private const sbyte Left = 3;
		private const sbyte Top = 4;
		
		/// <summary>
		/// In AssignCosts each node's gap to a candidate is capped at this fraction of the bounds'
		/// W (horizontal) or BE (vertical), so one far node cannot outweigh many near ones.
		/// </summary>
		private readonly double costCapRatio;
		
		private readonly PYE settings;
		private bool includeAllNodeSides;
		private double minimumLength;
		private int maximumCount;
		
		/// <summary>
		/// bounds is the swept area, which is graphBounds grown by InitializeBounds; graphBounds
		/// alone decides a candidate's outside flag.
		/// </summary>
		private JY bounds;
		private JY graphBounds;
		
		internal BPC(PYE settings)
		{
			this.settings = settings;
			costCapRatio = 0.4;
			includeAllNodeSides = false;
		}
		
		internal virtual int L()
		{
			return maximumCount;
		}
		
		internal virtual void S(int count) {
			maximumCount = count;
		}
		
		internal virtual double S() {
			return minimumLength;
		}
		
		internal virtual void S(double length) {
			minimumLength = length;
		}
		
		internal virtual bool P() {
			return includeAllNodeSides;
		}
		
		internal virtual void S(bool include) {
			includeAllNodeSides = include;
		}
		
		/// <summary>
		/// The returned list is never empty: the fallback below leaves at least one candidate, and
		/// SelectCandidates keeps at least one per non-empty orientation.
		/// </summary>
		internal virtual DBE P(FZE graph, REE nodes)
		{
			InitializeBounds(graph, nodes);
			bool[] orientations;
			DBE[] rectangleLists, candidateLists;
			QFC fallback;
			// Index 0 is the horizontal pass and index 1 the vertical one in every array here, the
			// same order the other P overload expects in segmentLists.
			orientations = new bool[]{true, false};
			rectangleLists = new DBE[]{new MBE(), new MBE()};
			CollectFreeRectangles(graph, orientations[0], rectangleLists[0]);
			CollectFreeRectangles(graph, orientations[1], rectangleLists[1]);
			candidateLists = new DBE[]{new MBE(), new MBE()};
			CreateCandidates((DES) rectangleLists[0], candidateLists[0], orientations[0], settings.LEE);
			CreateCandidates((DES) rectangleLists[1], candidateLists[1], orientations[1], settings.LEE);
			// When grid snapping leaves an orientation without a line, both orientations are built
			// again without snapping, and the new candidates are added to the lists already
			// filled.
			if (BPC.S((DES[]) candidateLists) && settings.LEE) {
				CreateCandidates((DES) rectangleLists[0], candidateLists[0], orientations[0], false);
				CreateCandidates((DES) rectangleLists[1], candidateLists[1], orientations[1], false);
			}
			// Last resort: a 20-unit line from bounds.LE - 10 to bounds.LE + 10 at bounds.TE,
			// horizontal by EPC's test and flagged outside.
			if (BPC.S((DES[]) candidateLists)) {
				fallback = new QFC(bounds.LE - 10, bounds.TE, bounds.LE + 10, bounds.TE);
				candidateLists[0].M(new EPC(fallback, true, bounds));
			}
			return SelectCandidates(graph, candidateLists, nodes);
		}
		
		/// <summary>
		/// Per orientation, segments are taken longest first; the first is always kept, then the
		/// scan stops at one shorter than minimumLength or once maximumCount are kept. Example with
		/// minimumLength 30 and maximumCount 2: lengths 50, 40, 35 give two candidates; lengths 20,
		/// 10 give only the 20. Each candidate gets its helper node at once.
		/// </summary>
		internal virtual DBE P(FZE graph, DBE[] segmentLists)
		{
			DBE result = new IES(2 * maximumCount);
			bool[] orientations;
			orientations = new bool[]{true, false};
			for (int i = 0; i < orientations.Length; i++) {
				if (segmentLists[i].G) {
					continue;
				}
				PAC.S(segmentLists[i], new BPC.SegmentLengthComparer());
				int count;
				count = 0;
				HG cursor = segmentLists[i].HE();
				while (cursor.I) {
					CY segment = (CY) cursor.Z();
					if (count > 0) {
						if (segment.PE() < minimumLength) {
							break;
						}
						if (count >= maximumCount) {
							break;
						}
					}
					RY start = segment.W;
					RY end = segment.BE;
					EPC candidate;
					candidate = new EPC(new QFC(start.T, start.R, end.T, end.R));
					candidate.S(graph);
					result.M(candidate);
					count++;
				}
			}
			return result;
		}
		
		private void InitializeBounds(FZE graph, REE nodes)
		{
			// With grid snapping the margin is the larger of settings.TEE and settings.REE plus
			// one grid step (settings.AG), otherwise twice that larger value. Example without
			// snapping, TEE 10, REE 5: extent 20, so graphBounds of 0, 0, 100, 50 gives bounds of
			// -20, -20, 140, 90.
			graphBounds = EJE.PE(graph, nodes);
			int margin;
			margin = System.Math.Max(settings.TEE, settings.REE);
			int extent = settings.LEE ? margin + settings.AG : 2 * margin;
			double offset;
			offset = extent;
			bounds = new JY.DY(graphBounds.O - offset, graphBounds.G - offset, graphBounds.W + 2 * offset, graphBounds.BE + 2 * offset);
		}
		
		private void CollectFreeRectangles(FZE graph, bool horizontal, DBE result) {
			// A new collector per call, because the sweep keeps its area, events and orientation
			// in fields; its rectangles go straight into result.
			new BPC.RectangleCollector(this, result).Sweep(graph, horizontal, bounds, graph.IS(), graph.ZS());
		}
		
		private void CreateCandidates(DES rectangles, DBE result, bool horizontal, bool snapToGrid) {
			HG cursor = rectangles.HE();
			while (cursor.I) {
				JY rectangle;
				rectangle = (JY) cursor.Z();
				QFC line;
				// Each free rectangle yields at most one line through its center along the sweep
				// orientation; null means no snapped line fits, and that rectangle is skipped.
				line = BPC.S(rectangle, Center, horizontal, snapToGrid, settings.PEE().ASE, settings.AG);
				if (line == null) {
					continue;
				}
				bool outside;
				// outside is set when graphBounds.H rejects the rectangle, the same test
				// AddObstacle applies before clipping.
				outside = !graphBounds.H(rectangle);
				result.M(new EPC(line, outside, rectangle));
			}
		}
		
		/// <summary>
		/// For each orientation the short candidates are dropped, the rest scored and sorted by
		/// cost, and the cheapest are accepted greedily unless maximumCount is reached or a line of
		/// the same orientation is too close. Rejected candidates have their helper node passed to
		/// graph.QE. The cost map goes to graph.EC only after the final sort, because the comparer
		/// reads it.
		/// </summary>
		private DBE SelectCandidates(FZE graph, DBE[] candidateLists, REE nodes)
		{
			IEE costs = graph.XS();
			IES selected = new IES(2 * maximumCount);
			for (int i = 0; i < candidateLists.Length; i++) {
				DBE candidates = candidateLists[i];
				if (candidates.Count == 0) {
					continue;
				}
				IES filtered = FilterByLength(candidates);
				AssignCosts(graph, (DBE) filtered, nodes, costs);
				int count;
				count = 0;
				for (int j = 0; j < filtered.get_Count(); j++) {
					EPC candidate = (EPC) filtered.NS(j);
					if (count >= maximumCount) {
						graph.QE(candidate.T());
						continue;
					}
					if (!IsFarEnough((DES) selected, candidate)) {
						graph.QE(candidate.T());
						continue;
					}
					selected.M(candidate);
					count++;
				}
				// Taken when no candidate of this orientation was accepted, as with maximumCount
				// zero, so every non-empty orientation contributes its cheapest line;
				// FilterByLength always keeps one, so NS(0) exists.
				if (count == 0) {
					selected.M(filtered.NS(0));
				}
			}
			PAC.S((DBE) selected, CreateCostComparer(costs));
			graph.EC(costs);
			return selected;
		}
		
		private IES FilterByLength(DBE candidates)
		{
			// Sorted longest first, so the first candidate not longer than minimumLength ends the
			// scan; the longest is kept even if too short, and a NaN length counts as too short.
			PAC.S(candidates, new BPC.CandidateLengthComparer());
			IES result = new IES(candidates.Count);
			HG cursor = candidates.HE();
			while (cursor.I) {
				EPC candidate;
				candidate = (EPC) cursor.Z();
				double length = candidate.K();
				if (!(length > minimumLength)) {
					if (!result.get_G()) {
						break;
					}
				}
				result.M(candidate);
			}
			return result;
		}
		
		/// <summary>
		/// A candidate's cost is the sum over all nodes of the capped horizontal and vertical gaps
		/// between its area and the node's box, rounded half up. Example: bounds W of 200 gives a
		/// cap of 80; a node 30 to the right that overlaps vertically adds 30 + 0, a node 150 away
		/// adds 80.
		/// </summary>
		private void AssignCosts(FZE graph, DBE candidates, REE nodes, IEE costs)
		{
			if (candidates.G) {
				return;
			}
			IEE nodeBounds;
			nodeBounds = graph.XS();
			double maxHorizontalCost;
			double maxVerticalCost;
			// Node boxes are read once into a temporary map, reused for every candidate and handed
			// back through graph.EC at the end.
			nodes.BE();
			while (nodes.O) {
				nodeBounds.H(nodes.RE, BPC.S(graph.IC(nodes.RE)));
				nodes.G();
			}
			maxHorizontalCost = costCapRatio * bounds.W;
			maxVerticalCost = costCapRatio * bounds.BE;
			HG cursor = candidates.HE();
			while (cursor.I) {
				EPC candidate = (EPC) cursor.Z();
				// The helper node is the candidate's key in the cost map; S(graph) does nothing
				// for a candidate that already has one.
				candidate.S(graph);
				double cost;
				cost = 0;
				nodes.BE();
				while (nodes.O) {
					JY nodeBox = (JY) nodeBounds.Q(nodes.RE);
					cost += System.Math.Min(System.Math.Abs(GetGap(candidate
						.P(), nodeBox, true)), maxHorizontalCost);
					cost += System.Math.Min(System.Math.Abs(GetGap(candidate
						.P(), nodeBox, false)), maxVerticalCost);
					nodes.G();
				}
				costs.O(candidate.T(), System.Math.Floor(cost + 0.5));
			}
			graph.EC(nodeBounds);
			PAC.S(candidates, CreateCostComparer(costs));
		}
		
		/// <summary>
		/// A candidate is too close when a selected line of the same orientation lies strictly
		/// within 2 * settings.REE of it. Example with REE 5: against a line at 100, one at 95 is
		/// rejected and one at 110 accepted, since the bounds are open.
		/// </summary>
		private bool IsFarEnough(DES selected, EPC candidate) {
			HG cursor;
			cursor = selected.HE();
			while (cursor.I) {
				EPC other = (EPC) cursor.Z();
				if (other.R() == candidate.R()) {
					if (!(other.S() - 2 * settings.REE < candidate.S())) {
						continue;
					}
					if (!(candidate.S() < other.S() + 2 * settings.REE)) {
						continue;
					}
					return false;
				}
			}
			return true;
		}
		
		private IComparer CreateCostComparer(IEE costs)
		{
			return new BPC.CandidateCostComparer(costs);
		}
		
		/// <summary>
		/// Signed gap between the two boxes on one axis: negative when second lies before first,
		/// positive when after, zero when they overlap or touch. Example: first [10, 20] against
		/// [0, 5] gives -5, against [25, 30] gives 5, against [15, 40] gives 0.
		/// </summary>
		private static double GetGap(JY first, JY second, bool horizontal)
		{
			double firstMin = horizontal ? first.O : first.G;
			double firstMax = horizontal ? first.O + first.W : first.G + first.BE;
			double secondMin = horizontal ? second.O : second.G;
			double secondMax = horizontal ? second.O + second.W : second.G + second.BE;
			return BPC.GetGap(firstMin, firstMax, secondMin, secondMax);
		}
		
		private static double GetGap(double firstMin, double firstMax, double secondMin, double secondMax)
		{
			if (secondMax < firstMin) {
				return secondMax - firstMin;
			}
			if (firstMax < secondMin) {
				return secondMin - firstMax;
			}
			return 0;
		}
		
		/// <summary>
		/// The position is rounded to a whole unit, and the span runs from start rounded up to end
		/// rounded down.
		/// </summary>
		internal static QFC S(JY rectangle, sbyte side, bool horizontal, bool snapToGrid, RY gridOrigin, int gridSpacing)
		{
			double position;
			bool isHorizontal;
			switch (side) {
				case Top: {
					position = System.Math.Ceiling(rectangle.CE);
					isHorizontal = true;
					break;
				}

				case Right: {
					position = System.Math.Floor(rectangle.NE);
					isHorizontal = false;
					break;
				}

				case Center: {
					isHorizontal = horizontal;
					position = horizontal ? System.Math.Ceiling(rectangle.TE) : System.Math.Ceiling(rectangle
						.LE);
					break;
				}

				case Left: {
					position = System.Math.Ceiling(rectangle.SE);
					isHorizontal = false;
					break;
				}

				case Bottom: {
					position = System.Math.Floor(rectangle.PE);
					isHorizontal = true;
					break;
				}

				default: {
					return null;
				}
			}
			double start, end;
			start = isHorizontal ? System.Math.Ceiling(rectangle.SE) : System.Math.Ceiling(rectangle.CE);
			end = isHorizontal ? System.Math.Floor(rectangle.NE) : System.Math.Floor(rectangle.PE);
			// PYE.S snaps the position within the rectangle's range across the line and snaps each
			// end; a NaN from any of them, or ends that cross, means no snapped line fits, so null
			// is returned.
			if (snapToGrid) {
				int gridIndex;
				gridIndex = MAC.S(isHorizontal ? gridOrigin.T : gridOrigin.R);
				double lower = isHorizontal ? rectangle.CE : rectangle.SE;
				double upper = isHorizontal ? rectangle.PE : rectangle.NE;
				position = PYE.S(position, gridIndex, gridSpacing, lower, upper);
				start = PYE.S(start, gridIndex, gridSpacing, true);
				end = PYE.S(end, gridIndex, gridSpacing, false);
				if (double.IsNaN(position))
					return null;
				if (double.IsNaN(start))
					return null;
				if (double.IsNaN(end))
					return null;
				if (end < start)
					return null;
			}
			if (isHorizontal)
				return new QFC(start, position, end, position);
			return new QFC(position, start, position, end);
		}
		
		internal static JY S(FQE layout)
		{
			return new JY.DY(layout.R, layout.K, layout.F, layout.V);
		}
		
		/// <summary>
		/// True for a null array or when any list's G is set; P uses this to decide on the
		/// unsnapped retry and on the fallback.
		/// </summary>
		internal static bool S(DES[] lists)
		{
			if (lists == null) {
				return true;
			}
			for (int i = 0; i < lists.Length; i++) {
				if (lists[i].G) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Negated comparison of PE(), so segments sort by descending PE(), the value P tests
		/// against minimumLength.
		/// </summary>
		private sealed class SegmentLengthComparer : IComparer
		{
			public SegmentLengthComparer() : base()
			{
			}
			public int Compare(object o1, object o2)
			{
				return -PYE.S(((CY) o1).PE(), ((CY) o2).PE());
			}
		}
		/// <summary>
		/// Sweeps obstacles along one axis and reports free rectangles to AddRectangle. Each
		/// obstacle becomes an open and a close event. entries holds, for each range of the cross
		/// axis, where free space currently starts along the sweep axis, and openEvents holds the
		/// obstacles the sweep line is inside. An open event reports the free space ending at it; a
		/// close event restarts free space at its coordinate over the obstacle's range.
		/// </summary>
		private abstract class FreeSpaceSweep
		{
			private JY area;
			private IES events;
			private bool horizontal;
			private readonly BPC owner;
			protected abstract void AddRectangle(double x, double y, double width, double height);
			protected FreeSpaceSweep(BPC owner) {
				this.owner = owner;
			}
			internal void Sweep(FZE graph, bool horizontal, JY area, REE nodes, YBE edges)
			{
				nodes.BE();
				edges.BE();
				// When both CE counts are zero the sweep returns without reporting anything.
				if (nodes.CE == 0 && edges.CE == 0) {
					return;
				}
				this.horizontal = horizontal;
				this.area = area;
				events = new IES((2 * nodes.CE + edges.CE + 2) * 2);
				AddNodeObstacles(graph, nodes);
				AddEdgeObstacles(graph, edges);
				double gap;
				gap = 1;
				// A frame over the area's whole cross range whose close lies one unit before the
				// area and whose open lies one unit past it, so they sort first and last. The
				// close seeds entries with the near edge as start, and the final open reports
				// every free span still standing.
				if (horizontal) {
					BPC.SweepEvent open = new BPC.SweepEvent(area.NE + gap, area.CE, 
						area.PE);
					events.M(open);
					events.M(new BPC.SweepEvent(area.SE - gap, open));
				}
				else {
					BPC.SweepEvent open = new BPC.SweepEvent(area.PE + gap, area.SE, 
						area.NE);
					events.M(open);
					events.M(new BPC.SweepEvent(area.CE - gap, open));
				}
				// Sorted by coordinate with close before open on ties, so an obstacle ending where
				// another begins frees its range first and the gap of width zero is not reported.
				PAC.P(events);
				NNS entries;
				entries = new NNS();
				// Sentinels at the extreme coordinates give every lookup an entry and every walked
				// entry a successor.
				entries.L(new BPC.SweepEntry(double.MinValue, double.MinValue));
				entries.L(new BPC.SweepEntry(double.MaxValue, double.MinValue));
				IAC openEvents;
				openEvents = new IAC();
				QX abortHandler;
				abortHandler = QX.EE(graph);
				int count = events.get_Count();
				for (int i = 0; i < count; i++) {
					abortHandler.O();
					BPC.SweepEvent sweepEvent;
					sweepEvent = (BPC.SweepEvent) events.NS(i);
					BPC.SweepEntry entry;
					entry = new BPC.SweepEntry(sweepEvent.min, sweepEvent.coordinate);
					NNS.SNS start;
					start = entries.P(entry);
					NNS.SNS current;
					current = start;
					if (sweepEvent.IsOpen()) {
						// Each entry span overlapping [min, max) is cut at the event's max and
						// checked for free space that ends at this coordinate.
						while (current != null && ((BPC.SweepEntry) current.S()).coordinate < sweepEvent.max) {
							BPC.SweepEntry currentEntry;
							currentEntry = (BPC.SweepEntry) current.S();
							ProcessInterval(openEvents, sweepEvent, currentEntry, System.Math.Min(sweepEvent.max,
								((BPC.SweepEntry) current.L().S()).coordinate));
							current = current.L();
						}
						openEvents.M(sweepEvent);
					} else {
						openEvents.Remove(sweepEvent.openEvent);
						// The entry found at max holds the start value that was in force beyond
						// the obstacle.
						current = entries.P(new BPC.SweepEntry(sweepEvent.max, double.NaN));
						double value;
						value = ((BPC.SweepEntry) current.S()).value;
						// Inside [min, max) free space now starts at this close coordinate, and
						// from max on the earlier value is put back; when start and current are
						// the same entry, the new entry takes current's place.
						NNS.SNS inserted = entries.S(start, entry);
						if (start.Equals(current)) {
							current = inserted;
						}
						NNS.SNS after = entries.S(current, new BPC.SweepEntry(sweepEvent.max, value));
						if (!inserted.L().Equals(after)) {
							entries.S(inserted.L(), after.P());
						}
					}
				}
			}
			
			/// <summary>
			/// Reports the parts of [start, end] not covered by any open obstacle, each as deep as
			/// this event's coordinate minus entry.value. Example: interval [0, 10] with an open
			/// obstacle over [3, 5] sorts to 0s, 3s, 5e, 10e: 3s reports [0, 3], 5e restarts at 5,
			/// and 10e reports [5, 10]. An obstacle starting before 0 only raises depth until its
			/// end bound.
			/// </summary>
			private void ProcessInterval(IAC openEvents, BPC.SweepEvent sweepEvent, BPC.SweepEntry entry, double end)
			{
				double start = System.Math.Max(sweepEvent.min, entry.coordinate);
				double width = sweepEvent.coordinate - entry.value;
				double length = end - start;
				if (width > PYE.F && length > PYE.F) {
					IES limits;
					BPC.IntervalBound startBound;
					startBound = new BPC.IntervalBound(start, true);
					BPC.IntervalBound endBound;
					endBound = new BPC.IntervalBound(end, false);
					limits = new IES();
					limits.M(startBound);
					limits.M(endBound);
					HG cursor;
					cursor = openEvents.HE();
					while (cursor.I) {
						BPC.SweepEvent open;
						open = (BPC.SweepEvent) cursor.Z();
						limits.M(new BPC.IntervalBound(open.min, true));
						limits.M(new BPC.IntervalBound(open.max, false));
					}
					PAC.P(limits);
					bool started;
					started = false;
					double freeStart;
					freeStart = double.NaN;
					int depth, i, count;
					depth = 0;
					i = 0;
					count = limits.get_Count();
					for (; i < count; i++) {
						BPC.IntervalBound bound;
						bound = (BPC.IntervalBound) limits.NS(i);
						// Bounds are matched by reference, because IntervalBound does not override
						// Equals.
						if (bound.Equals(startBound)) {
							started = true;
							freeStart = start;
							continue;
						}
						if (bound.Equals(endBound)) {
							if (depth == 0) {
								Report(entry.value, freeStart, width, end - freeStart);
							}
							return;
						}
						if (bound.isStart) {
							if (depth == 0 && started) {
								Report(entry.value, freeStart, width, bound.coordinate - freeStart);
							}
							depth++;
							continue;
						}
						if (!(--depth == 0)) {
							continue;
						}
						freeStart = bound.coordinate;
					}
				}
			}
			
			private void AddEdgeObstacles(FZE graph, YBE edges)
			{
				edges.BE();
				while (edges.O) {
					RY[] points;
					// Each pair of consecutive path points becomes a segment grown by
					// settings.REE.
					points = PYE.S(graph.AN(edges.PE).I());
					for (int i = 1; i < points.Length; i++) {
						QFC segment;
						segment = new QFC(points[i - 1].S, points[i - 1].P, points[i].S, points[i].P);
						JY obstacle;
						obstacle = PYE.S(segment, (double) owner.settings.REE);
						if (horizontal) {
							// In the horizontal sweep only segments that pass PYE.P on T() and K()
							// become obstacles; in the vertical sweep only those that pass it on
							// S() and R().
							if (PYE.P(segment.T(), segment.K())) {
								AddObstacle(obstacle);
							}
							continue;
						}
						else {
							if (!PYE.P(segment.S(), segment.R())) {
								continue;
							}
						}
						AddObstacle(obstacle);
					}
					edges.G();
				}
			}
			
			private void AddNodeObstacles(FZE graph, REE nodes) {
				double margin;
				// Unmarked nodes block their whole box grown by the larger of settings.TEE and
				// settings.REE.
				margin = System.Math.Max(owner.settings.TEE, owner.settings.REE);
				OBE markedNodes;
				markedNodes = graph.RE(GIC.L);
				nodes.BE();
				while (nodes.O) {
					KSE node;
					node = nodes.RE;
					FQE layout;
					layout = graph.IC(node);
					JY box;
					box = PYE.S(layout.R, layout.K, layout.F, layout.V, margin);
					// Nodes marked in the GIC.L data block only their sides, each grown by
					// settings.REE. With includeAllNodeSides set, all four sides count; otherwise
					// sides 0 and 2 count in the horizontal sweep and 1 and 3 in the vertical one.
					if (markedNodes != null && markedNodes.M(node)) {
						QFC[] sides;
						sides = PYE.S(layout);
						if (owner.includeAllNodeSides) {
							for (int i = 0; i < sides.Length; i++) {
								AddObstacle(PYE.S(sides[i], (double) owner.settings.REE));
							}
						} else if (horizontal) {
							AddObstacle(PYE.S(sides[0], (double) owner.settings.REE));
							AddObstacle(PYE.S(sides[2], (double) owner.settings.REE));
						} else {
							AddObstacle(PYE.S(sides[1], (double) owner.settings.REE));
							AddObstacle(PYE.S(sides[3], (double) owner.settings.REE));
						}
					}
					else {
						AddObstacle(box);
					}
					nodes.G();
				}
			}
			
			private void AddObstacle(JY obstacle)
			{
				// Obstacles that area.H rejects are ignored; the rest are clipped to the area
				// before they become an open and a close event.
				if (area.H(obstacle)) {
					JY clipped = area.Q(obstacle);
					BPC.SweepEvent open = horizontal ? new BPC.SweepEvent(
						clipped.SE, clipped.CE, clipped.PE) : new BPC.SweepEvent(clipped.CE, clipped.SE, clipped.NE);
					events.M(open);
					events.M(new BPC.SweepEvent(horizontal ? clipped.NE : clipped.PE, open));
				}
			}
			
			private void Report(double coordinate, double start, double width, double length)
			{
				// Spans below the PYE.F tolerance are dropped. The sweep position and depth become
				// x and width, and the cross range y and height, in the horizontal sweep; the
				// vertical sweep swaps them.
				if (width >= PYE.F && length >= PYE.F) {
					if (horizontal) {
						AddRectangle(coordinate, start, width, length);
						return;
					}
					AddRectangle(start, coordinate, length, width);
				}
			}
		}
		private sealed class RectangleCollector : BPC.FreeSpaceSweep
		{
			private readonly DBE result;
			public RectangleCollector(BPC owner, DBE result) : base(owner)
			{
				this.result = result;
			}
			protected override void AddRectangle(double x, double y, double width, double height)
			{
				result.M(new JY.DY(x, y, width, height));
			}
		}
		private sealed class CandidateLengthComparer : IComparer
		{
			public CandidateLengthComparer() : base()
			{
			}
			public int Compare(object o1, object o2)
			{
				return -PYE.S(((EPC) o1).K(), ((EPC) o2).K());
			}
		}
		/// <summary>
		/// Cheapest first; on equal cost a candidate whose F() is false comes before an outside
		/// one, and then the longer one comes first.
		/// </summary>
		private sealed class CandidateCostComparer : IComparer
		{
			private readonly IEE costs;
			public CandidateCostComparer(IEE costs)
			{
				this.costs = costs;
			}
			public int Compare(object o1, object o2)
			{
				EPC first = (EPC) o1;
				EPC second = (EPC) o2;
				int result = PYE.S(costs.D(first.T()), costs.D(second.T()));
				if (result == 0) {
					if (first.F() != second.F()) {
						if (second.F()) {
							return -1;
						}
						return 1;
					}
					return -PYE.S(first.K(), second.K());
				}
				return result;
			}
		}
		/// <summary>
		/// Ordered by coordinate only, so the sort gives no order to a start and an end at the same
		/// coordinate.
		/// </summary>
		private class IntervalBound : IComparable
		{
			internal readonly double coordinate;
			internal readonly bool isStart;
			internal IntervalBound(double coordinate, bool isStart)
			{
				this.coordinate = coordinate;
				this.isStart = isStart;
			}
			public virtual int CompareTo(object o) {
				return TLE.I(coordinate, ((BPC.IntervalBound) o).coordinate);
			}
		}
		/// <summary>
		/// One step of the sweep front: from coordinate up to the next entry's coordinate, free
		/// space starts at value along the sweep axis.
		/// </summary>
		private class SweepEntry : IComparable
		{
			internal readonly double coordinate;
			internal readonly double value;
			internal SweepEntry(double coordinate, double value)
			{
				this.coordinate = coordinate;
				this.value = value;
			}
			public virtual int CompareTo(object o) {
				return TLE.I(coordinate, ((BPC.SweepEntry) o).coordinate);
			}
			public override string ToString()
			{
				return "SweepEntry{coordinate=" + coordinate + ", value=" + value + '}';
			}
		}
		/// <summary>
		/// An open event carries the obstacle's cross range; its close event points back to it
		/// through openEvent and copies min and max, so IsOpen is a null test.
		/// </summary>
		private class SweepEvent : IComparable
		{
			
			internal readonly BPC.SweepEvent openEvent;
			internal readonly double coordinate;
			
			internal readonly double min;
			
			internal readonly double max;
			internal SweepEvent(double coordinate, BPC.SweepEvent openEvent)
			{
				this.openEvent = openEvent;
				this.coordinate = coordinate;
				min = openEvent.min;
				max = openEvent.max;
			}
			internal SweepEvent(double coordinate, double min, double max)
			{
				openEvent = null;
				this.coordinate = coordinate;
				this.min = min;
				this.max = max;
			}
			internal bool IsOpen()
			{
				return openEvent == null;
			}
			public virtual int CompareTo(object o)
			{
				BPC.SweepEvent other = (BPC.SweepEvent) o;
				int result = PYE.S(coordinate, other.coordinate);
				if (result == 0) {
					if (IsOpen() != other.IsOpen()) {
						if (IsOpen()) {
							return 1;
						}
						return -1;
					}
					return 0;
				}
				return result;
			}
			public override string ToString()
			{
				return "SweepEvent{open=" + IsOpen() + ", c=" + coordinate + ", min=" +
					min + ", max=" + max + '}';
			}
		}
	}
}
