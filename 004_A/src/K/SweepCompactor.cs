/*
 * Shortens a layout by compacting the two segment directions in turn. KP alternates sweeps on the
 * secondary matrix with type V and on the primary with type ckz, measures the total edge length
 * with caa.u after each, and stops once a sweep fails to beat the previous sweep's length. Each
 * sweep, in t, sorts start and end events of the segments by position, keeps the open segments
 * ordered by k in ActiveSegments, and adds a separation of 1 between a newly opened segment and
 * its neighbours in that order. It then hands the matrix to the solver chosen by Mode.
 */
using System.Collections;

namespace k
{
	/// <summary>
	/// Compacts the segments of both directions alternately until the
	/// total edge length no longer decreases.
	/// </summary>
	internal sealed partial class SweepCompactor : ciU
	{
		private int mode = 1;

		public SweepCompactor()
		{}

		public int Mode
		{
			get { return mode; }
			set { this.mode = value; }
		}

		public void KP(cit layoutGraph, SegmentMatrix primary, SegmentMatrix secondary)
		{
			caa lengths = new caa(primary, secondary);
			lengths.a(layoutGraph);
			// best is overwritten after every sweep even when the length grew, so each sweep is
			// compared with the one just before it: lengths 100, 90 and 95 stop after the third
			// sweep with best 95.
			int best = int.MaxValue;
			int nextIteration = 0;
			// Starting at 1 makes the first sweep run on the secondary matrix.
			int iteration = 1;
			int length = 0;
			bool improved = true;
			while (improved)
			{
				HO.a(this, "New Iteration: " + iteration);
				improved = false;
				switch (iteration)
				{
					case 1:
						nextIteration = 0;
						t(layoutGraph, secondary, ciQ.V);
						length = caa.u(layoutGraph, primary, secondary);
						if (length < best)
						{
							improved = true;
						}
						best = length;
						break;
					case 0:
						nextIteration = 1;
						t(layoutGraph, primary, ciQ.ckz);
						length = caa.u(layoutGraph, primary, secondary);
						if (length < best)
						{
							improved = true;
						}
						best = length;
						break;
				}
				iteration = nextIteration;
				HO.a(this, "Total Edge Length: " + length);
			}
		}

		/// <summary>
		/// Sweeps over the segments ordered by their extent and adds a minimum
		/// separation between neighbouring segments, then compacts them with
		/// the algorithm selected by <see cref="Mode"/>.
		/// </summary>
		public void t(cit layoutGraph, SegmentMatrix matrix, ciQ segmentType)
		{
			matrix.refresh();
			cN events = createEvents(matrix.segmentIterator());
			cQ it = events.y();
			SweepCompactor.ActiveSegments active = new SweepCompactor.ActiveSegments(matrix);

			while (it.j)
			{
				SweepCompactor.SweepEvent sweepEvent = (SweepCompactor.SweepEvent)it.g;
				switch (sweepEvent.Kind)
				{
					// The new segment is separated from its nearest open neighbours below and
					// above in k order, unless a neighbour has the same k value or the two are
					// joined end to end as areConnected tests. min comes before source and max
					// after it, so setMinDistance always gets the lower one first.
					case 0:
						cai source = sweepEvent.Segment;
						cai[] minMax = active.insert(source);
						cai min = minMax[0];
						cai max = minMax[1];
						if (min != null && min.k() != source.k() && !areConnected(layoutGraph, min, source))
						{
							matrix.setMinDistance(min, source, 1);
						}
						if (max != null && source.k() != max.k() && !areConnected(layoutGraph, source, max))
						{
							matrix.setMinDistance(source, max, 1);
						}
						break;
					case 1:
						active.remove(sweepEvent.Segment);
						break;
				}
				it.G();
			}

			// Mode 0 runs cip, mode 1 (the default) runs cir, and mode 2 runs ciM after a(true);
			// any other value adds the separations but runs no solver.
			switch (mode)
			{
				case 0:
					cip basic = new cip();
					basic.u(matrix);
					return;
				case 1:
					cir fixedCosts = new cir();
					fixedCosts.O(matrix);
					return;
				case 2:
					ciM flow = new ciM();
					flow.a(true);
					flow.a(matrix);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Each segment gives a start event (kind 0) at i().k() and an end event (kind 1) at
		/// d().k(); the list is then sorted with EventComparer.
		/// </summary>
		protected cN createEvents(cQ segments)
		{
			cN res = new cN();
			while (segments.j)
			{
				cai segment = (cai)segments.g;
				SweepCompactor.SweepEvent start = new SweepCompactor.SweepEvent(segment.i().k(), 0, segment);
				SweepCompactor.SweepEvent end = new SweepCompactor.SweepEvent(segment.d().k(), 1, segment);
				res.Add(start);
				res.Add(end);
				segments.G();
			}
			res.j((IComparer)new SweepCompactor.EventComparer(this));
			return res;
		}

		/// <summary>
		/// True when one segment's d equals the other's i and an edge leads from the first's j node
		/// to the second's e node; both orders are tried, so argument order does not matter.
		/// </summary>
		protected static bool areConnected(cit layoutGraph, cai first, cai second)
		{
			if (first.d() == second.i())
			{
				Hd edge = first.j().O(second.e());
				return edge != null;
			}
			if (second.d() == first.i())
			{
				Hd edge = second.j().O(first.e());
				return edge != null;
			}
			return false;
		}

		/// <summary>
		/// Kind 0 marks a segment's start and kind 1 its end; ToString gives null for any other
		/// kind.
		/// </summary>
		internal sealed class SweepEvent
		{
			private double position;
			private int kind;
			private cai segment;

			public SweepEvent(double position, int kind, cai segment)
			{
				this.segment = segment;
				this.position = position;
				this.kind = kind;
			}

			public double Position
			{
				get { return position; }
			}

			public int Kind
			{
				get { return kind; }
			}

			public cai Segment
			{
				get { return segment; }
			}

			public override string ToString()
			{
				if (kind == 0) return "S: " + position + " " + segment;
				if (kind == 1) return "E: " + position + " " + segment;
				return null;
			}
		}

		public sealed class EventComparer : IComparer
		{
			private readonly SweepCompactor owner;

			/// <summary>
			/// At equal positions starts sort before ends, so a segment starting at 5 is inserted
			/// while one ending at 5 is still open and the two can be separated; remaining ties are
			/// broken by the segments' k values.
			/// </summary>
			public int Compare(object arg1, object arg2)
			{
				SweepCompactor.SweepEvent a = (SweepCompactor.SweepEvent)arg1;
				SweepCompactor.SweepEvent b = (SweepCompactor.SweepEvent)arg2;
				if (a.Position < b.Position) return -1;
				if (a.Position > b.Position) return 1;
				if (a.Kind == 1 && b.Kind == 0) return 1;
				if (a.Kind == 0 && b.Kind == 1) return -1;
				if (a.Segment.k() < b.Segment.k()) return -1;
				if (a.Segment.k() > b.Segment.k()) return 1;
				return 0;
			}

			internal EventComparer(SweepCompactor owner)
			{
				this.owner = owner;
			}
		}

		internal sealed partial class ActiveSegments
		{
			internal SegmentMatrix matrix;

			internal ActiveSegments(SegmentMatrix matrix)
			{
				coo = new cN();
				this.matrix = matrix;
			}

			/// <summary>
			/// Walks from the head to the first segment whose k is not below the new one's, inserts
			/// before it, and returns the segment before (slot 0) and after (slot 1), null at
			/// either end. With open k values 2, 5 and 9, a new 6 goes between 5 and 9 and returns
			/// those; a new 5 goes before the existing 5, whose equal k then rules out a separation
			/// in t.
			/// </summary>
			public cai[] insert(cai source)
			{
				cai[] minMax = { null, null };
				cK next = coo.D;
				cK previous = null;
				while (next != null)
				{
					cai current = (cai)coo.M(next);
					if (current.k() >= source.k())
					{
						break;
					}
					previous = next;
					next = coo.L(next);
				}
				coo.u((object)source, next);
				if (previous != null)
				{
					minMax[0] = (cai)coo.M(previous);
				}
				if (next != null)
				{
					minMax[1] = (cai)coo.M(next);
				}
				return minMax;
			}

			public void remove(cai segment)
			{
				coo.Remove((object)segment);
			}
		}
	}
}
