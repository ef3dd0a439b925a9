/*
 * Compacts a drawing by alternating the two constraint graphs, h along bxx and v along J, starting
 * with h. After each pass it measures the total edge length and stops once a pass no longer
 * reduces it. Each pass refreshes the min-dist constraints and sweeps over the segments. Segments
 * that overlap in the sweep and sit at different positions are kept at least 1 apart unless an
 * edge joins them end to start. The mode then chooses which compactor runs on the constraints.
 */
using System.Collections;

namespace B
{
	internal sealed partial class DGi : DUw
	{
		private int mode = 1;

		public DGi()
		{
		}

		public int Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		public void Optimize(DwS dc, DGq v, DGq h)
		{
			DGy lengthComputer = new DGy(v, h);
			lengthComputer.a(dc);
			int minLength = int.MaxValue;
			int nextDirection = 0;
			int direction = 1;
			int newlen = 0;
			bool improved = true;
			while(improved)
			{
				wx.l(this, "New Iteration: " + direction);
				improved = false;
				switch(direction)
				{
					case 1:
						nextDirection = 0;
						Compact(dc, h, DUF.bxx);
						newlen = DGy.M(dc, v, h);
						// minLength is replaced even without improvement, so the loop stops after
						// the first pass that does not beat the one before it.
						if(newlen < minLength) improved = true;
						minLength = newlen;
						break;
					case 0:
						nextDirection = 1;
						Compact(dc, v, DUF.J);
						newlen = DGy.M(dc, v, h);
						if(newlen < minLength) improved = true;
						minLength = newlen;
						break;
				}
				direction = nextDirection;
				wx.l(this, "Total Edge Length: " + newlen);
			}
		}

		public void Compact(DwS dc, DGq v, DUF s)
		{
			// The refresh discards earlier sweep constraints, so each pass separates segments from
			// scratch.
			v.UpdateMinDist();
			Dx events = CreateEvents(v.GetSegmentCursor());
			Dq it = events.Y();
			VUz sweepLine = new VUz(v);
			while(it.C)
			{
				SweepEvent ev = (SweepEvent)it.M;
				switch(ev.Kind)
				{
					case 0:
						DGK segment = ev.Segment;
						DGK[] neighbours = sweepLine.Insert(segment);
						DGK below = neighbours[0];
						DGK above = neighbours[1];
						// Only the immediate neighbours on the sweep line get a constraint;
						// separation from farther segments follows through the chain of
						// constraints.
						if(below != null && below.Position != segment.Position && !AreConnected(dc, below, segment))
							v.SetMinDist(below, segment, 1);
						if(above != null && segment.Position != above.Position && !AreConnected(dc, segment, above))
							v.SetMinDist(segment, above, 1);
						break;
					case 1:
						sweepLine.Remove(ev.Segment);
						break;
				}
				it.T();
			}

			// Mode 0 runs DUL, 1 runs DUG and 2 runs DUj; any other value leaves the constraints
			// uncompacted.
			switch(mode)
			{
				case 0:
					DUL longestPathCompactor = new DUL();
					longestPathCompactor.l(v);
					return;
				case 1:
					DUG flowCompactor = new DUG();
					flowCompactor.E(v);
					return;
				case 2:
					DUj rankCompactor = new DUj();
					rankCompactor.a(true);
					rankCompactor.a(v);
					return;
			}
		}

		protected Dx CreateEvents(Dq it)
		{
			Dx returnVal = new Dx();
			while(it.C)
			{
				DGK segment = (DGK)it.M;
				// Each segment spans from its left neighbour's position (start event, kind 0) to
				// its right neighbour's position (end event, kind 1).
				SweepEvent start = new SweepEvent(segment.Left.Position, 0, segment);
				SweepEvent end = new SweepEvent(segment.Right.Position, 1, segment);
				returnVal.Add(start);
				returnVal.Add(end);
				it.T();
			}
			returnVal.ae(new SweepEventComparer(this));
			return returnVal;
		}

		/// <summary>
		/// Two segments count as connected only when one's right neighbour is the other's left
		/// neighbour and an edge leads from the first one's last node to the other's first node.
		/// </summary>
		protected static bool AreConnected(DwS dc, DGK it, DGK aive)
		{
			if(it.Right == aive.Left)
			{
				Dz e = it.LastNode.ua(aive.FirstNode);
				return e != null;
			}
			if(aive.Right == it.Left)
			{
				Dz e = aive.LastNode.ua(it.FirstNode);
				return e != null;
			}
			return false;
		}

		internal sealed class SweepEvent
		{
			private double position;
			private int kind;
			private DGK segment;

			public SweepEvent(double position, int kind, DGK segment)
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

			public DGK Segment
			{
				get { return segment; }
			}

			public override string ToString()
			{
				if(kind == 0)
					return "S: " + position + " " + segment;
				if(kind == 1)
					return "E: " + position + " " + segment;
				return null;
			}
		}

		public sealed class SweepEventComparer : IComparer
		{
			private readonly DGi owner;

			internal SweepEventComparer(DGi owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Events sort by position; at equal positions starts come before ends, so segments
			/// touching at 5 still meet on the sweep line; remaining ties sort by segment position.
			/// </summary>
			public int Compare(object x, object y)
			{
				SweepEvent first = (SweepEvent)x;
				SweepEvent second = (SweepEvent)y;
				if(first.Position < second.Position) return -1;
				if(first.Position > second.Position) return 1;
				if(first.Kind == 1 && second.Kind == 0) return 1;
				if(first.Kind == 0 && second.Kind == 1) return -1;
				if(first.Segment.Position < second.Segment.Position) return -1;
				if(first.Segment.Position > second.Segment.Position) return 1;
				return 0;
			}
		}

		internal sealed partial class VUz
		{
			internal DGq constraints;

			internal VUz(DGq graph)
			{
				cal = new Dx();
				constraints = graph;
			}

			/// <summary>
			/// Inserts before the first segment whose position is not lower, keeping the line
			/// ordered by position. Returns the segment before it as element 0 and the segment
			/// after it as element 1, either of which may be null.
			/// </summary>
			public DGK[] Insert(DGK segment)
			{
				DGK[] neighbours = new DGK[2];
				neighbours[0] = null;
				neighbours[1] = null;
				Dj cell = cal.G;
				Dj previous = null;
				while(cell != null && ((DGK)cal.aw(cell)).Position < segment.Position)
				{
					previous = cell;
					cell = cal.ar(cell);
				}
				cal.C(segment, cell);
				if(previous != null)
					neighbours[0] = (DGK)cal.aw(previous);
				if(cell != null)
					neighbours[1] = (DGK)cal.aw(cell);
				return neighbours;
			}

			public void Remove(DGK segment)
			{
				cal.Remove(segment);
			}
		}
	}
}
