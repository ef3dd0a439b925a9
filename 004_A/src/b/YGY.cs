using System.IO;

namespace b
{
	/// <summary> Sweep line holding edge segments ordered by their coordinate.
	/// </summary>
	internal sealed class YGY:Ua
	{
		private bool steppingMode;
		private bool ownsSecondary;
		private int cachedCount;

		/// <summary>
		/// Bounds go to the base class; cachedCount starts at -1, which makes the
		/// distinct-coordinate count recompute on every call.
		/// </summary>
		public YGY(double lower, double upper, double start, double end, bool horizontal):base(lower, upper, start, end, horizontal)
		{
			cachedCount = - 1;
			// Two estimate lists: index 0 for the primary side, 1 for the secondary side.
			l = new Yf[2];
		}

		/// <summary> Adds an edge segment to the scan line.
		/// The extent of the segment is clipped to the bounds of the scan line,
		/// a segment of the same edge at the same coordinate is not added twice.
		/// </summary>
		public void  M(Yh edge, double coord, double from, double to)
		{
			// The coordinate is checked against z()..q(), while the extent is clipped to u()..w()
			// below.
			if (coord < z())
			{
				return ;
			}
			if (coord > q())
			{
				return ;
			}
			// from and to may arrive in either order; they are sorted first and then clipped, so
			// an extent lying wholly outside the bounds ends up inverted instead of being
			// rejected.
			double min = Eq.U(from, to, 399, 'Ɖ');
			to = Ybi.FSm.h(from, to, 231, 149);
			from = min;
			if (from < u())
			{
				from = u();
			}
			if (to > w())
			{
				to = w();
			}

			YGY.Fbc seg = null;
			if (w == null)
			{
				// the scan line is empty, insert the new segment
				w = new Yf();
				seg = new YGY.Fbc(edge, coord, from, to);
				w.Add(seg);
				return ;
			}

			// The list stays sorted by coordinate. The walk stops at the first larger coordinate,
			// or at an entry of the same edge at the same coordinate, which makes a repeated add a
			// no-op.
			bool found = false;
			Yi cell = w.U;
			while (cell != null && !found)
			{
				double current = ((YGY.Fbc) cell.C).U;
				if (current < coord)
				{
					cell = w.Q(cell);
				}
				else if (current != coord)
				{
					// insert before the first segment with a larger coordinate
					seg = new YGY.Fbc(edge, coord, from, to);
					cell = w.O(seg, cell);
					found = true;
				}
				else if (((YGY.Fbc) cell.C).h == edge)
				{
					found = true;
				}
				else
				{
					cell = w.Q(cell);
				}
			}
			// Every stored coordinate is smaller, or equal for other edges, so the segment goes at
			// the tail.
			if (!found)
			{
				seg = new YGY.Fbc(edge, coord, from, to);
				w.Add(seg);
			}
		}

		/// <summary> Prints all segments of the scan line. </summary>
		public  void  A()
		{
			if (w == null)
			{
				return ;
			}
			Ef.kU.l('Ŗ', 266).WriteLine(jO.G<object, object>("rp = ", this, 'Ă', 259));
			Yk pr = w.v();
			while (pr.h)
			{
				YRp.FSI.T<string, TextWriter>(Ef.kU.l('ǘ', 388), jO.G<object, object>("  reg seg = ", (YGY.Fbc) pr.U, 'ǒ', 467), 'Ɣ', 388);
				pr.G();
			}
		}

		/// <summary>
		/// Returns null, not an empty cursor, while no segment was ever added.
		/// </summary>
		public Yk H()
		{
			if (w != null)
			{
				return w.v();
			}
			else
			{
				return null;
			}
		}

		/// <summary> Removes the first segment at the given coordinate that starts at the
		/// lower bound or ends at the upper bound of the scan line.
		/// </summary>
		public void  ys(double coord, bool atLower)
		{
			if (w == null)
			{
				// nothing to do yet
				return ;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			Yk pr = w.v();
			while (pr.h && !removed)
			{
				YGY.Fbc seg = (YGY.Fbc) pr.U;
				// Exact floating-point equality; this only matches ends that were clipped to the
				// bound, which stores the bound value itself.
				bool equal = atLower ? seg.p == lower : seg.K == upper;
				if (equal && coord == seg.U)
				{
					w.RemoveAt(pr);
					removed = true;
				}
				// The cursor advances even after a removal; the loop then ends because removed is
				// set.
				pr.G();
			}
		}

		/// <summary> Removes the first segment of the given edge at the given coordinate that
		/// starts at the lower bound or ends at the upper bound of the scan line.
		/// </summary>
		public void  Lx(Yh edge, double coord, bool atLower)
		{
			if (w == null)
			{
				// nothing to do yet
				return ;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			Yk pr = w.v();
			while (pr.h && !removed)
			{
				YGY.Fbc seg = (YGY.Fbc) pr.U;
				bool equal = atLower ? seg.p == lower : seg.K == upper;
				if (equal && edge == seg.h && coord == seg.U)
				{
					w.RemoveAt(pr);
					removed = true;
				}
				pr.G();
			}
		}

		/// <summary> Removes the specified segment from this sweep.
		/// Segments are compared by reference.
		/// </summary>
		public void  b(YGY.Fbc seg)
		{
			if (w == null)
			{
				// nothing to do yet
				return ;
			}
			bool removed = false;
			Yk pr = w.v();
			while (pr.h && !removed)
			{
				YGY.Fbc bseg = (YGY.Fbc) pr.U;
				if (bseg == seg)
				{
					w.RemoveAt(pr);
					removed = true;
				}
				pr.G();
			}
		}

		/// <summary> Returns the first segment of the given edge that starts at the lower
		/// bound or ends at the upper bound of the scan line.
		/// </summary>
		public YGY.Fbc ys(Yh edge, bool atLower)
		{
			if (w == null)
			{
				// nothing to do yet
				return null;
			}
			YGY.Fbc found = null;
			double lower = u();
			double upper = w();
			bool done = false;
			Yk pr = w.v();
			while (pr.h && !done)
			{
				YGY.Fbc seg = (YGY.Fbc) pr.U;
				bool equal = atLower ? seg.p == lower : seg.K == upper;
				if (equal && edge == seg.h)
				{
					found = seg;
					done = true;
				}
				pr.G();
			}
			return found;
		}

		/// <summary> Returns the last segment of the given edge.
		/// </summary>
		public YGY.Fbc a(Yh edge)
		{
			if (w == null)
			{
				// nothing to do yet
				return null;
			}
			// Unlike the lookups above, this one scans the whole list and keeps the last match in
			// coordinate order.
			YGY.Fbc lastFound = null;
			u();
			w();
			Yk pr = w.v();
			while (pr.h)
			{
				YGY.Fbc seg = (YGY.Fbc) pr.U;
				if (edge == seg.h)
				{
					lastFound = seg;
				}
				pr.G();
			}
			return lastFound;
		}

		/// <summary> Replaces the given segment by a segment of the same edge and coordinate
		/// whose extent is spanned by the two given points and clipped to the scan line.
		/// </summary>
		public void  Lx(YGY.Fbc seg, Yb first, Yb second)
		{
			if (w == null)
			{
				// nothing to do yet
				return ;
			}
			double from;
			double to;
			// wi selects which point component lies along the scan line.
			if (!wi)
			{
				from = Eq.U(first.bt, second.bt, 110, 'h');
				to = Ybi.FSm.h(first.bt, second.bt, 862, 812);
			}
			else
			{
				from = Eq.U(first.Y, second.Y, 582, 'ɀ');
				to = Ybi.FSm.h(first.Y, second.Y, 512, 626);
			}
			// Clipping to u()..w() happens after sorting, so for bounds 0..10 the points 12 and -3
			// give from 0 and to 10.
			from = Ybi.FSm.h(from, u(), 294, 340);
			to = Eq.U(to, w(), 763, '˽');
			// The new segment takes the old one's list cell, so ordering is kept without a
			// re-sort. The old object is left unchanged, and no cell is replaced when seg is not
			// in the list.
			YGY.Fbc segw = new YGY.Fbc(seg.h, seg.U, from, to);

			bool replaced = false;
			Yi cell = w.U;
			while (cell != null && !replaced)
			{
				if (cell.C != seg)
				{
					cell = w.Q(cell);
				}
				else
				{
					cell.C = segw;
					replaced = true;
				}
			}
		}

		/// <summary> Moves the argument segment to the given coordinate and keeps the
		/// scan line ordered.
		/// </summary>
		public void  ys(YGY.Fbc seg, double coord)
		{
			if (w == null)
			{
				// nothing to do yet
				return ;
			}
			if (coord < z())
			{
				return ;
			}
			if (coord > q())
			{
				return ;
			}
			// A move to the same coordinate does nothing, and a target outside z()..q() is
			// ignored.
			if (coord == seg.U)
			{
				return ;
			}
			bool done = false;
			// Moving toward smaller coordinates: the segment is inserted at its new place first.
			// Its old cell lies further on, so the scan continues from the insertion point and
			// removes the segment's old cell.
			if (coord < seg.U)
			{
				Yi cell = w.U;
				while (cell != null && !done)
				{
					double current = ((YGY.Fbc) cell.C).U;
					if (current < coord)
					{
						cell = w.Q(cell);
					}
					else if (current != coord)
					{
						seg.Y(coord);
						w.O(seg, cell);
						done = true;
					}
					else if (((YGY.Fbc) cell.C).h == seg.h)
					{
						done = true;
					}
					else
					{
						cell = w.Q(cell);
					}
				}
				done = false;
				while (cell != null && !done)
				{
					YGY.Fbc other = (YGY.Fbc) cell.C;
					if (other != seg)
					{
						cell = w.Q(cell);
					}
					else
					{
						w.tt(cell);
						done = true;
					}
				}
			}
			else
			{
				// Moving toward larger coordinates: the old cell comes first. It is removed, then
				// the insertion point is searched from that cell onward.
				Yi cell = w.U;
				while (cell != null && !done)
				{
					YGY.Fbc other = (YGY.Fbc) cell.C;
					if (other != seg)
					{
						cell = w.Q(cell);
					}
					else
					{
						w.tt(cell);
						done = true;
					}
				}
				done = false;
				while (cell != null && !done)
				{
					double current = ((YGY.Fbc) cell.C).U;
					if (current < coord)
					{
						cell = w.Q(cell);
					}
					else if (current != coord)
					{
						seg.Y(coord);
						cell = w.O(seg, cell);
						done = true;
					}
					else if (((YGY.Fbc) cell.C).h == seg.h)
					{
						done = true;
					}
					else
					{
						cell = w.Q(cell);
					}
				}
				// No larger coordinate was found, so the segment belongs at the tail.
				if (!done)
				{
					seg.Y(coord);
					w.Add(seg);
				}
			}
		}

		/// <summary> Returns the minimum coordinate of all scan segments,
		/// NaN if no scan segment is placed in this scan line.
		/// </summary>
		public double c()
		{
			// NaN stands for empty, so callers must test with double.IsNaN; comparisons with NaN
			// are always false.
			if (w == null || w.l)
			{
				return double.NaN;
			}
			// The list is sorted, so the head holds the minimum and the tail the maximum.
			YGY.Fbc first = (YGY.Fbc) w.t;
			return first.U;
		}

		/// <summary> Returns the maximum coordinate of all scan segments,
		/// NaN if no scan segment is placed in this scan line.
		/// </summary>
		public double f()
		{
			if (w == null || w.l)
			{
				return double.NaN;
			}
			YGY.Fbc last = (YGY.Fbc) w.H;
			return last.U;
		}

		public int d(bool primary)
		{
			// An absent list counts as 0 entries.
			return l[primary == true?0:1] != null?l[primary == true?0:1].C:0;
		}

		public YGY.Fbe Lx(double coord, double length, bool primary)
		{
			if (l[primary == true?0:1] == null)
			{
				l[primary == true?0:1] = new Yf();
			}

			YGY.Fbe ar = new YGY.Fbe(coord, length);
			l[primary == true?0:1].Add(ar);
			return ar;
		}

		/// <summary> Removes the first entry with the given coordinate from each list.
		/// </summary>
		public void  a(double stop)
		{
			for (int index = 0; index < 2; index++)
			{
				if (l[index] == null)
				{
					continue;
				}

				Yk pr = l[index].v();
				while (pr.h)
				{
					YGY.Fbe ar = (YGY.Fbe) pr.U;
					// Exact equality on the coordinate; only the first match in each list is
					// removed.
					if (stop != ar.l)
					{
						pr.G();
						continue;
					}

					l[index].RemoveAt(pr);
					break;
				}
			}
		}

		public Yf c(bool primary)
		{
			int which = primary == true?0:1;
			return l[which];
		}

		public void  a(bool primary)
		{
			YRp.FSI.T<string, TextWriter>(Ef.kU.l('ɶ', 554), "____DEBUG_printEstCoordsSpaceInfos()", 'Û', 203);
			int x = primary == true?0:1;
			if (l[x] == null)
			{
				YRp.FSI.T<string, TextWriter>(Ef.kU.l('ü', 160), Gx.H<object, object, object>("  no estimated coords[", x, "] available", 308, 379), 'ă', 275);
				return ;
			}
			TextWriter writer = Ef.kU.l('ʅ', 729);
			writer.WriteLine("  estimated coords[" + x + "] = " + l[x]);
		}

		public bool d()
		{
			return steppingMode;
		}

		public void  e(bool value)
		{
			steppingMode = value;
		}

		public void  b(bool primary)
		{
			if (l[primary == true?0:1] != null)
			{
				l[primary == true?0:1].Clear();
			}
		}

		/// <summary> Adds a copy of the segment, clipped to the bounds of this scan line,
		/// to the secondary segment list.
		/// </summary>
		public void  a(YGY.Fbc seg)
		{
			// Here the coordinate is checked against u()..w() and the extent against z()..q(), the
			// reverse of M.
			if (seg.U < u())
			{
				return ;
			}
			if (seg.U > w())
			{
				return ;
			}
			// A segment only touching a bound, for example K equal to z(), is dropped.
			if (seg.K <= z())
			{
				return ;
			}
			if (seg.p >= q())
			{
				return ;
			}
			double from = Ybi.FSm.h(z(), seg.p, 824, 842);
			double to = Eq.U(q(), seg.K, 399, 'Ɖ');

			YGY.Fbc copy = null;
			if (Y == null)
			{
				Y = new Yf();
				copy = new YGY.Fbc(seg.h, seg.U, from, to);
				Y.Add(copy);
				// Only a list created here is cleared by FT.
				ownsSecondary = true;
				return ;
			}

			bool found = false;
			Yi cell = Y.U;
			while (cell != null && !found)
			{
				double current = ((YGY.Fbc) cell.C).U;
				if (current < seg.U)
				{
					cell = Y.Q(cell);
				}
				else if (current != seg.U)
				{
					copy = new YGY.Fbc(seg.h, seg.U, from, to);
					cell = Y.O(copy, cell);
					found = true;
				}
				else if (((YGY.Fbc) cell.C).h == seg.h)
				{
					found = true;
				}
				else
				{
					cell = Y.Q(cell);
				}
			}
			if (!found)
			{
				copy = new YGY.Fbc(seg.h, seg.U, from, to);
				Y.Add(copy);
			}
		}

		/// <summary> Checks whether a segment of another edge at the given coordinate
		/// covers the given position.
		/// </summary>
		public bool Lx(double position, double coord, Yh self)
		{
			if (Y == null)
			{
				return false;
			}
			bool stop = false;
			bool result = false;
			Yk pr = Y.v();
			while (pr.h && !stop)
			{
				YGY.Fbc tSegment = (YGY.Fbc) pr.U;
				if (tSegment.U != coord)
				{
					// The secondary list is sorted, so the scan stops at the first larger
					// coordinate.
					if (tSegment.U > coord)
					{
						stop = true;
					}
				}
				else if (tSegment.h != self && position >= tSegment.p && position <= tSegment.K)
				{
					stop = true;
					result = true;
				}
				pr.G();
			}
			return result;
		}

		public void  FT()
		{
			if (Y != null && ownsSecondary)
			{
				Y.Clear();
			}
		}

		/// <summary> Returns the number of distinct coordinates of the scan segments.
		/// </summary>
		public int ys(Yx first, Yx second)
		{
			if (cachedCount != - 1)
			{
				return cachedCount;
			}
			int count = 0;
			// Starting one below z() makes the first coordinate count, as long as coordinates are
			// at least z(). Equal coordinates count once, so 1, 1, 3 gives 2.
			double last = z() - 1d;
			if (w == null)
			{
				return 0;
			}
			Yk pr = w.v();
			while (pr.h)
			{
				YGY.Fbc seg = (YGY.Fbc) pr.U;
				if (seg.U > last)
				{
					count++;
					last = seg.U;
				}
				pr.G();
			}
			return count;
		}

		internal  sealed class Fbe
		{
			public double l;
			public double C;
			public RL cdt;
			public bool cdu;

			internal Fbe(double coordinate, double length)
			{
				this.l = coordinate;
				this.C = length;
			}

			public override System.String ToString()
			{
				return "c=" + l + "/l=" + C;
			}
		}

		/// <summary> Scan segment of an edge at a coordinate with an extent from p to K.
		/// </summary>
		internal  sealed  class Fbc
		{
			public readonly Yh h;
			public double U;
			public readonly double p;
			public readonly double K;
			public YE L;

			internal Fbc(Yh edge, double coord, double scanStart, double scanEnd)
			{
				this.h = edge;
				this.U = coord;
				// The ends are stored sorted, so p is never above K whichever order they arrive
				// in.
				double max = Ybi.FSm.h(scanStart, scanEnd, 1005, 927);
				this.p = Eq.U(scanStart, scanEnd, 334, 'ň');
				this.K = max;
			}

			/// <summary>
			/// Changing U while the segment is in a list breaks the sort order; ys(Fbc, double)
			/// relinks the cell around this call.
			/// </summary>
			internal void Y(double newCoord)
			{
				this.U = newCoord;
			}

			public YE a()
			{
				return L;
			}

			public void a(YE node)
			{
				this.L = node;
			}

			public override System.String ToString()
			{
				return "[e=" + h + "; coord=" + U + "; from=" + p + "; to=" + K + "]";
			}
		}
	}
}
