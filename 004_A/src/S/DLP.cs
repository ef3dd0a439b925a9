/*
 * Runs a sweep over segments, keeping active segments in an ordered tree and queuing event points
 * in an event map. CollectSegments orients each obstacle segment, registers its endpoints as
 * events and adds two bounding segments at ±bound. SweepStructure keeps segments that compare
 * equal at the sweep point in one tree node, chained by index, and reorders such runs when they
 * cross. CheckIntersection queues a crossing only if it lies ahead of the sweep and before a
 * target in both chains. Compute stores the graph and maps, runs the sweep, then replaces each
 * node's mapped SweepSegment with its original segment.
 */
using System;
using System.Collections;

namespace S {
	internal sealed partial class DLP {

		/// <summary>
		/// Set to 1 by Prepare and to 0 by Compute.
		/// </summary>
		private int mode;
		/// <summary>
		/// Supplies the point order, lines and orientation tests that every nested class reads
		/// through its owner.
		/// </summary>
		private DLK geometry;
		private IEventListener listener;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private eL segmentMap;
		private eX extraMap;
		private IIntersectionCallback callback;

		public void SetListener(IEventListener listener) {
			this.listener = listener;
		}

		public void Prepare(DLK sweep, KL obstacles, IIntersectionCallback callback) {
			this.callback = callback;
			graph = null;
			segmentMap = null;
			extraMap = null;
			// Drops any graph and maps left from an earlier Compute.
			mode = 1;
		}

		public void Compute(DLK sweep, KL obstacles, zaldaNia.jalsaTro.Algorithms.Graph visibilityGraph, eX extraMap, eL segmentMap) {
			graph = visibilityGraph;
			// visibilityGraph.M() runs before the sweep so the graph is set up before L fills it.
			visibilityGraph.M();
			this.extraMap = extraMap;
			this.segmentMap = segmentMap;
			mode = 0;
			L(sweep, obstacles);
			// After the sweep, each graph node must map to a SweepSegment, as the cast requires;
			// the loop puts that segment's original in its place.
			eD cursor = visibilityGraph.pj();
			while (cursor.L) {
				Dz node = cursor.h;
				object original = ((SweepSegment)segmentMap.u(node)).original;
				segmentMap.h(node, original);
				((Df)cursor).h();
			}
		}

		/// <summary>
		/// index counts only segments actually created, so the two bounding segments get the last
		/// two indices.
		/// </summary>
		private void CollectSegments(KL obstacles, DLs eventMap, SweepStructure structure) {
			int index = 0;
			IComparer order = geometry.at();
			double bound = 1d;
			ez segments = obstacles.O();
			while (segments.L) {
				DLu segment = (DLu)segments.e();
				DLR start = segment.d();
				DLR end = segment.b();
				// Swaps the endpoints so start never comes after end in geometry.at() order.
				if (order.Compare(start, end) > 0) {
					DLR swap = end;
					end = start;
					start = swap;
				}
				double startX = geometry.bl(start);
				double startY = geometry.bu(start);
				double endX = geometry.bl(end);
				double endY = geometry.bu(end);
				// Only magnitudes matter for the bound, so negative values are flipped.
				if (startX < 0d) {
					startX = -startX;
				}
				if (startY < 0d) {
					startY = -startY;
				}
				if (endX < 0d) {
					endX = -endX;
				}
				if (endY < 0d) {
					endY = -endY;
				}
				// bound only grows, ending as the smallest power of two above every magnitude; for
				// a largest value of 5.5 it goes 1, 2, 4, 8, and a value of exactly 4 also gives 8
				// because the test uses >=.
				while (startX >= bound || startY >= bound || endX >= bound || endY >= bound) {
					bound *= 2d;
				}
				// Endpoints shared by several segments reuse one EventPoint.
				EventPoint startEvent = (EventPoint)eventMap.Ox(start);
				if (startEvent == null) {
					startEvent = new EventPoint(start);
					eventMap.N(start, startEvent);
				}
				EventPoint endEvent = (EventPoint)eventMap.Ox(end);
				if (endEvent == null) {
					endEvent = new EventPoint(end);
					eventMap.N(end, endEvent);
				}
				// Event points are registered even when this check skips the SweepSegment.
				if (!Dnv.e<object, object>(start, end, 1023, 'Ϲ')) {
					SweepSegment sweepSegment = new SweepSegment(this, start, end, segment, index++);
					startEvent.Starting.Add(sweepSegment);
					endEvent.Ending.Add(sweepSegment);
				}
			}
			DLR upperLeft = geometry.wx(-bound, bound);
			DLR upperRight = geometry.wx(bound, bound);
			DLR lowerLeft = geometry.wx(-bound, -bound);
			DLR lowerRight = geometry.wx(bound, -bound);
			DLu upperLine = geometry.wN(upperLeft, upperRight);
			DLu lowerLine = geometry.wN(lowerLeft, lowerRight);
			SweepSegment upperSegment = new SweepSegment(this, upperLeft, upperRight, upperLine, index++);
			SweepSegment lowerSegment = new SweepSegment(this, lowerLeft, lowerRight, lowerLine, index++);
			// Both bounding segments are inserted at their left corners, using -bound, before any
			// event is handled.
			structure.Insert(upperLeft, upperSegment);
			structure.Insert(lowerLeft, lowerSegment);
		}

		private void CheckIntersection(object sweepPosition, DLs eventMap, SweepSegment first, SweepSegment second) {
			DLR crossing = first.line.Y(second.line);
			if (crossing == null) {
				return;
			}
			// A crossing at or behind the sweep position is dropped, so only future events are
			// queued.
			if (geometry.at().Compare(sweepPosition, crossing) >= 0) {
				return;
			}
			bool beforeFirstEnd = false;
			// Walks the chain sharing first's node; the crossing counts if it comes before the
			// target of any segment in it.
			do {
				if (geometry.at().Compare(crossing, first.target) < 0) {
					beforeFirstEnd = true;
				}
				first = first.next;
			} while (first != null && !beforeFirstEnd);
			bool beforeSecondEnd = false;
			do {
				if (geometry.at().Compare(crossing, second.target) < 0) {
					beforeSecondEnd = true;
				}
				second = second.next;
			} while (second != null && !beforeSecondEnd);
			// Needs a valid target in both chains, and skips a point already in eventMap, so no
			// crossing is queued twice.
			if (!beforeFirstEnd || !beforeSecondEnd || eventMap.OV(crossing)) {
				return;
			}
			EventPoint eventPoint = new EventPoint(crossing);
			eventMap.N(crossing, eventPoint);
		}

		public DLP() {
		}

		public sealed class SweepSegment {
			/// <summary>
			/// next links segments sharing one tree node, in ascending index order; node is the
			/// node shared by the whole chain.
			/// </summary>
			internal eP payload;
			internal Dn node;
			internal DLR source;
			internal DLR target;
			internal DLu original;
			internal int index;
			internal DLu line;
			internal SweepSegment next;
			private readonly DLP owner;

			public SweepSegment(DLP owner, DLR source, DLR target, DLu original, int index) {
				this.owner = owner;
				this.source = source;
				this.target = target;
				this.index = index;
				this.original = original;
				line = this.owner.geometry.wN(this.source, this.target);
				next = null;
			}

			public void SetNext(SweepSegment next) {
				this.next = next;
			}

			public bool HasNext() {
				return !(next == null);
			}

			public void SetNode(Dn node) {
				this.node = node;
			}

			public override string ToString() {
				return string.Concat(source, " ", target);
			}

			/// <summary>
			/// CollectSegments may swap endpoints, so source can differ from original.d().
			/// </summary>
			public bool StartsAtOriginalSource() {
				return Dnv.e<object, object>(source, original.d(), 390, 'ƀ');
			}

			public int GetIndex() {
				return index;
			}
		}

		public sealed class EventPoint {
			/// <summary>
			/// Segments are added to Starting at their start point and to Ending at their end
			/// point.
			/// </summary>
			public KD Starting;
			public KD Ending;
			internal DLR point;

			public EventPoint(DLR point) {
				this.point = point;
				Starting = new KD();
				Ending = new KD();
			}

			public object GetPoint() {
				return point;
			}

			public override string ToString() {
				return Kw.BL.F<object>(point, 175, 202);
			}
		}

		private sealed class SweepStructure {
			private DX tree;
			private SegmentComparator comparator;
			private readonly DLP owner;

			/// <summary>
			/// Walks the nodes in tree.P order. below ends as the last node with side &gt; 0, above
			/// as the first with side &lt; 0, and every segment in chains with side 0 goes into
			/// found. A side-0 node after a negative one breaks the order and throws.
			/// </summary>
			internal void Locate(DLR point, KD found, SweepSegment[] neighbours) {
				found.Clear();
				Dn node = tree.L;
				Dn below = null;
				Dn above = null;
				bool passed = false;
				while (node != null) {
					SweepSegment segment = (SweepSegment)tree.H(node);
					int side = owner.geometry.wj(segment.line, point);
					if (side > 0) {
						below = node;
					} else if (side == 0) {
						if (passed) {
							throw new Exception("YStruct not correct on get !");
						}
						for (SweepSegment current = segment; current != null; current = current.next) {
							found.Add(current);
						}
					} else {
						if (!passed) {
							above = node;
						}
						passed = true;
					}
					node = tree.P(node);
				}
				neighbours[0] = (SweepSegment)tree.H(below);
				neighbours[1] = (SweepSegment)tree.H(above);
			}

			internal void Insert(DLR point, SweepSegment segment) {
				Dn node = tree.L;
				// The comparator reads this point, so it has to be set before any Compare call.
				comparator.SetPoint(point);
				while (node != null) {
					SweepSegment current = (SweepSegment)tree.H(node);
					int result = comparator.Compare(segment, current);
					// An equal segment joins the existing chain, placed before the first member
					// with a higher index; at the head it also replaces the node's value.
					if (result == 0) {
						SweepSegment previous = null;
						while (current != null && current.GetIndex() < segment.GetIndex()) {
							previous = current;
							current = current.next;
						}
						if (previous == null) {
							segment.SetNext((SweepSegment)tree.H(node));
							tree.u(node, segment);
						} else {
							segment.SetNext(previous.next);
							previous.SetNext(segment);
						}
						segment.SetNode(node);
						return;
					}
					// The first node that compares greater gets the segment through tree.L; if
					// none does, tree.K adds it.
					if (result > 0) {
						Dn inserted = tree.L(segment, node);
						segment.SetNode(inserted);
						return;
					}
					node = tree.P(node);
				}
				Dn appended = tree.K(segment, null);
				segment.SetNode(appended);
			}

			/// <summary>
			/// segment must be in the chain of segment.node. Removing a head either promotes its
			/// successor into the node or removes the node with tree.C when the chain is empty.
			/// </summary>
			internal void Remove(SweepSegment segment) {
				SweepSegment head = (SweepSegment)tree.H(segment.node);
				if (head == segment) {
					if (segment.next != null) {
						tree.u(segment.node, segment.next);
					} else {
						tree.C(head.node);
					}
					return;
				}
				while (head.next != segment) {
					head = head.next;
				}
				head.next = segment.next;
			}

			/// <summary>
			/// The segments whose lines pass bq(point) must form one contiguous stretch of nodes; a
			/// gap throws.
			/// </summary>
			internal void ReverseAt(DLR point) {
				KD run = new KD();
				Dn node = tree.L;
				Dn last = null;
				bool ended = false;
				while (node != null) {
					SweepSegment segment = (SweepSegment)tree.H(node);
					if (segment.line.bq(point)) {
						if (ended) {
							throw new Exception("YStruct not correct on swap !");
						}
						last = node;
						run.Add(segment);
					} else if (last != null) {
						ended = true;
					}
					node = tree.P(node);
				}
				Reverse(run);
			}

			/// <summary>
			/// Starts at the node holding run[0] and fills the run's nodes in reverse. For run [a,
			/// b, c] the nodes end up holding c, b, a. Each node is checked against the old order
			/// before it is overwritten, and each moved chain has its node updated.
			/// </summary>
			internal void Reverse(KD run) {
				if (run.Count == 0) {
					return;
				}
				Dn node = tree.L;
				object first = run.A(0);
				while (tree.H(node) != first) {
					node = tree.P(node);
				}
				for (int i = run.Count - 1; i >= 0; i--) {
					if (!Dnv.e<object, object>(tree.H(node), run.A(run.Count - 1 - i), 534, 'Ȑ')) {
						throw new Exception("Cannot swap segments");
					}
					SweepSegment segment = (SweepSegment)run.A(i);
					tree.u(node, segment);
					do {
						segment.SetNode(node);
						segment = segment.next;
					} while (segment != null);
					node = tree.P(node);
				}
			}

			internal SweepSegment Next(SweepSegment segment) {
				// Null means no neighbour on that side.
				Dn node = tree.P(segment.node);
				if (node == null) {
					return null;
				}
				return (SweepSegment)tree.H(node);
			}

			internal SweepSegment Previous(SweepSegment segment) {
				Dn node = tree.q(segment.node);
				if (node == null) {
					return null;
				}
				return (SweepSegment)tree.H(node);
			}

			public SweepStructure(DLP owner) {
				this.owner = owner;
				tree = new DX();
				comparator = new SegmentComparator(this.owner);
			}
		}

		internal sealed class SegmentComparator : IComparer, Dv.NG {
			internal DLR point;
			internal IComparer tieBreaker;
			private readonly DLP owner;

			internal SegmentComparator(DLP owner) {
				this.owner = owner;
				tieBreaker = new LineComparator(this.owner);
			}

			internal void SetPoint(DLR point) {
				this.point = point;
			}

			/// <summary>
			/// Only second's line is tested against point. The sign is flipped, and collinear cases
			/// fall back to LineComparator.
			/// </summary>
			public int Compare(object first, object second) {
				SweepSegment firstSegment = (SweepSegment)first;
				SweepSegment secondSegment = (SweepSegment)second;
				int orientation = owner.geometry.Sh(secondSegment.source, secondSegment.target, point);
				if (orientation != 0) {
					return -orientation;
				}
				return tieBreaker.Compare(firstSegment, secondSegment);
			}
		}

		internal sealed class LineComparator : IComparer, Dv.NG {
			internal IComparer lineOrder;
			private readonly DLP owner;

			public int Compare(object first, object second) {
				if (first == second) {
					return 0;
				}
				SweepSegment firstSegment = (SweepSegment)first;
				SweepSegment secondSegment = (SweepSegment)second;
				// The arguments are swapped, reversing the geometry's line order.
				return lineOrder.Compare(secondSegment.line, firstSegment.line);
			}

			public LineComparator(DLP owner) {
				this.owner = owner;
				lineOrder = this.owner.geometry.@as();
			}
		}

		internal sealed class MappedSegmentComparator : IComparer, Dv.NG {
			private eL segmentMap;
			private LineComparator lineComparator;
			private readonly DLP owner;

			public MappedSegmentComparator(DLP owner, eL segmentMap) {
				this.owner = owner;
				this.segmentMap = segmentMap;
				lineComparator = new LineComparator(this.owner);
			}

			public int Compare(object first, object second) {
				if (first == second) {
					return 0;
				}
				// Keys are looked up in segmentMap, so both must map to SweepSegments. Equal lines
				// fall back to the indices, passed to Dv.L in reverse order.
				int result = lineComparator.Compare(segmentMap.u(first), segmentMap.u(second));
				if (result != 0) {
					return result;
				}
				SweepSegment firstSegment = (SweepSegment)segmentMap.u(first);
				SweepSegment secondSegment = (SweepSegment)segmentMap.u(second);
				return Dv.L(secondSegment.GetIndex(), firstSegment.GetIndex());
			}
		}

		public interface IIntersectionCallback {
			void Report(object first, object second);
		}

		public interface IEventListener {
			void Add(EventPoint eventPoint);
		}
	}
}
