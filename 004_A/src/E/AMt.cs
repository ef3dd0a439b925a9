/*
 * Extends oA with several lists. List i holds Spm entries, each an edge, a coordinate X and a
 * range B..i, ordered by X. List D holds clipped copies, and the two-slot array B holds SpA lists
 * chosen by a bool. O and the move overload Mg(Spm, double) keep i sorted: they walk cells from S
 * via F and hand the first cell with a larger X to N. Neither adds a second entry for the same
 * edge at the same X. Entries reach D only through a(Spm), Jw(double, double, Az) queries them,
 * and V clears D once a(Spm) has created it.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMt : oA
	{
		/// <summary>
		/// Holds a coordinate h and a length Q, added through Jw(double, double, bool). Fields j
		/// and S are not read within this class.
		/// </summary>
		internal sealed class SpA
		{
			public double h;

			public double Q;

			public YG j;

			public bool S;

			internal SpA(double coordinate, double length)
			{
				this.h = coordinate;
				this.Q = length;
			}

			public override string ToString()
			{
				return new StringBuilder().Append("c=").Append(this.h).Append("/l=").Append(this.Q).ToString();
			}
		}

		internal sealed class Spm
		{
			public readonly Az t;

			public double X;

			public readonly double B;

			public readonly double i;

			public AG K;

			/// <summary>
			/// Ajd.U of the two ends becomes B and AYj.o becomes i; ToString labels them "from" and
			/// "to". X stays writable through W so entries can be moved.
			/// </summary>
			internal Spm(Az az, double coordinate, double from, double to)
			{
				this.t = az;
				this.X = coordinate;
				double upper = AYj.o(from, to, 499, 445);
				this.B = Ajd.U(from, to, 'μ', 'Ϻ');
				this.i = upper;
			}

			internal void W(double coordinate)
			{
				this.X = coordinate;
			}

			[SpecialName]
			public AG a()
			{
				return this.K;
			}

			[SpecialName]
			public void a(AG value)
			{
				this.K = value;
			}

			public override string ToString()
			{
				return new StringBuilder().Append("[e=").Append(this.t).Append("; coord=").Append(this.X).Append("; from=").Append(this.B).Append("; to=").Append(this.i).Append("]").ToString();
			}
		}

		/// <summary>
		/// Flag read by d() and written by e(bool). This class never sets it itself.
		/// </summary>
		private bool marked;

		/// <summary>
		/// Set only when a(Spm) first creates D, and V requires it before clearing D.
		/// </summary>
		private bool changed;

		private int cachedCount;

		/// <summary>
		/// Slot 0 of B serves a true bool argument and slot 1 a false one, throughout.
		/// </summary>
		public AMt(double first, double second, double third, double fourth, bool orientation) : base(first, second, third, fourth, orientation)
		{
			this.cachedCount = -1;
			this.B = new AI[2];
		}

		/// <summary>
		/// Adds an entry for the edge to i in X order. It ignores coordinates outside z()..q() and
		/// clips the range to u()..w().
		/// </summary>
		public void O(Az az, double coordinate, double from, double to)
		{
			if (coordinate < this.z() || coordinate > this.q())
			{
				return;
			}
			// The ends are first normalized through Ajd.U and AYj.o, then each is raised to u() or
			// lowered to w() where it passes them.
			double lower = Ajd.U(from, to, 'ɿ', 'ȹ');
			to = AYj.o(from, to, 990, 912);
			from = lower;
			if (from < this.u())
			{
				from = this.u();
			}
			if (to > this.w())
			{
				to = this.w();
			}
			if (this.i == null)
			{
				this.i = new AI();
				this.i.Add(new AMt.Spm(az, coordinate, from, to));
				return;
			}
			// Example: with X values 1, 3 (edge B) and 5, adding edge A at 3 passes 1 and the
			// edge-B cell, then gives the cell at 5 to N. Adding edge B at 3 instead stops at its
			// own cell and adds nothing.
			bool placed = false;
			Ao cell = this.i.S;
			while (cell != null && !placed)
			{
				double current = ((AMt.Spm)cell.W).X;
				if (current < coordinate)
				{
					cell = this.i.F(cell);
				}
				else if (current != coordinate)
				{
					cell = this.i.N(new AMt.Spm(az, coordinate, from, to), cell);
					placed = true;
				}
				else if (((AMt.Spm)cell.W).t == az)
				{
					placed = true;
				}
				else
				{
					cell = this.i.F(cell);
				}
			}
			// Reached when every X is below the coordinate, or equal for other edges, so the entry
			// is appended at the end.
			if (!placed)
			{
				this.i.Add(new AMt.Spm(az, coordinate, from, to));
			}
		}

		/// <summary>
		/// Writes this object and each entry of i to the YG.JG writer. Does nothing when i is null.
		/// </summary>
		public void P()
		{
			if (this.i != null)
			{
				YG.JG.t('ŋ', 318).WriteLine(BE.i<object, object>("rp = ", this, 37, 53));
				Av av = this.i.g();
				while (av.r)
				{
					tM.F<string, TextWriter>(YG.JG.t('ě', 366), BE.i<object, object>("  reg seg = ", (AMt.Spm)av.P, 334, 350), 68, 64);
					av.v();
				}
			}
		}

		/// <summary>
		/// Returns null before the first O call has created i, so callers must test the result.
		/// </summary>
		public Av X()
		{
			if (this.i != null)
			{
				return this.i.g();
			}
			return null;
		}

		/// <summary>
		/// Removes the first entry at this X whose B equals u() (atStart) or whose i equals w(). At
		/// most one entry goes per call.
		/// </summary>
		public void Mg(double coordinate, bool atStart)
		{
			if (this.i != null)
			{
				double lower = this.u();
				double upper = this.w();
				bool removed = false;
				Av av = this.i.g();
				while (av.r && !removed)
				{
					AMt.Spm spm = (AMt.Spm)av.P;
					bool flag;
					if (atStart)
					{
						flag = (spm.B == lower);
					}
					else
					{
						flag = (spm.i == upper);
					}
					if (flag && coordinate == spm.X)
					{
						this.i.RemoveAt(av);
						removed = true;
					}
					av.v();
				}
			}
		}

		/// <summary>
		/// Like the overload above, but the entry must also belong to the given edge.
		/// </summary>
		public void Jw(Az az, double coordinate, bool atStart)
		{
			if (this.i != null)
			{
				double lower = this.u();
				double upper = this.w();
				bool removed = false;
				Av av = this.i.g();
				while (av.r && !removed)
				{
					AMt.Spm spm = (AMt.Spm)av.P;
					bool flag;
					if (atStart)
					{
						flag = (spm.B == lower);
					}
					else
					{
						flag = (spm.i == upper);
					}
					if (flag && az == spm.t && coordinate == spm.X)
					{
						this.i.RemoveAt(av);
						removed = true;
					}
					av.v();
				}
			}
		}

		/// <summary>
		/// Matches by reference, not by value, and removes only the first match.
		/// </summary>
		public void b(AMt.Spm spmOld)
		{
			if (this.i != null)
			{
				bool removed = false;
				Av av = this.i.g();
				while (av.r && !removed)
				{
					AMt.Spm spm = (AMt.Spm)av.P;
					if (spm == spmOld)
					{
						this.i.RemoveAt(av);
						removed = true;
					}
					av.v();
				}
			}
		}

		/// <summary>
		/// Returns the first entry of this edge whose range touches u() (atStart) or w(), or null.
		/// </summary>
		public AMt.Spm Mg(Az az, bool atStart)
		{
			if (this.i != null)
			{
				AMt.Spm spm = null;
				double lower = this.u();
				double upper = this.w();
				bool found = false;
				Av av = this.i.g();
				while (av.r && !found)
				{
					AMt.Spm spm2 = (AMt.Spm)av.P;
					bool flag;
					if (atStart)
					{
						flag = (spm2.B == lower);
					}
					else
					{
						flag = (spm2.i == upper);
					}
					if (flag && az == spm2.t)
					{
						spm = spm2;
						found = true;
					}
					av.v();
				}
				return spm;
			}
			return null;
		}

		/// <summary>
		/// Scans the whole list, so when the edge has several entries the last one in X order is
		/// returned.
		/// </summary>
		public AMt.Spm a(Az az)
		{
			if (this.i != null)
			{
				AMt.Spm spm = null;
				this.u();
				this.w();
				Av av = this.i.g();
				while (av.r)
				{
					AMt.Spm spm2 = (AMt.Spm)av.P;
					if (az == spm2.t)
					{
						spm = spm2;
					}
					av.v();
				}
				return spm;
			}
			return null;
		}

		/// <summary>
		/// Swaps the given entry for a new one with the same edge and X. Its range comes from the
		/// two points' U values if yd is set, else their n values, and is bounded against u() and
		/// w().
		/// </summary>
		public void Jw(AMt.Spm segment, Ah ah, Ah ah2)
		{
			if (this.i != null)
			{
				double from;
				double to;
				if (this.yd)
				{
					from = Ajd.U(ah.U, ah2.U, 'Ź', 'Ŀ');
					to = AYj.o(ah.U, ah2.U, 928, 1006);
				}
				else
				{
					from = Ajd.U(ah.n, ah2.n, 'Ņ', 'ă');
					to = AYj.o(ah.n, ah2.n, 33, 111);
				}
				from = AYj.o(from, this.u(), 377, 311);
				to = Ajd.U(to, this.w(), ',', 'j');
				AMt.Spm replacement = new AMt.Spm(segment.t, segment.X, from, to);
				bool replaced = false;
				Ao cell = this.i.S;
				// Matching is by reference; if the segment is not in i, nothing changes.
				while (cell != null && !replaced)
				{
					if (cell.W != (object)segment)
					{
						cell = this.i.F(cell);
					}
					else
					{
						cell.W = replacement;
						replaced = true;
					}
				}
			}
		}

		/// <summary>
		/// Moves an entry to a new X while keeping i ordered. Null i, a target outside z()..q() or
		/// an unchanged X makes it return at once.
		/// </summary>
		public void Mg(AMt.Spm segment, double coordinate)
		{
			if (this.i == null)
			{
				return;
			}
			if (coordinate < this.z() || coordinate > this.q())
			{
				return;
			}
			if (coordinate == segment.X)
			{
				return;
			}
			bool done = false;
			// Moving down, the segment is inserted before removing the old cell, so the later
			// search for the segment finds its old cell after the insert point.
			if (coordinate < segment.X)
			{
				Ao cell = this.i.S;
				// The segment's own cell has X above the target, so this walk always stops at or
				// before that cell.
				while (cell != null && !done)
				{
					double current = ((AMt.Spm)cell.W).X;
					if (current < coordinate)
					{
						cell = this.i.F(cell);
					}
					else if (current != coordinate)
					{
						segment.W(coordinate);
						this.i.N(segment, cell);
						done = true;
					}
					else if (((AMt.Spm)cell.W).t == segment.t)
					{
						done = true;
					}
					else
					{
						cell = this.i.F(cell);
					}
				}
				done = false;
				while (cell != null && !done)
				{
					if ((AMt.Spm)cell.W != segment)
					{
						cell = this.i.F(cell);
					}
					else
					{
						this.i.o(cell);
						done = true;
					}
				}
			}
			else
			{
				// Moving up, the old cell is found and passed to o first, then the walk goes on
				// from there to find the new place. For example, with X values 2, 5 (the segment),
				// 7 and 9, a move to 8 puts it before 9.
				Ao cell = this.i.S;
				while (cell != null && !done)
				{
					if ((AMt.Spm)cell.W != segment)
					{
						cell = this.i.F(cell);
					}
					else
					{
						this.i.o(cell);
						done = true;
					}
				}
				done = false;
				while (cell != null && !done)
				{
					double current = ((AMt.Spm)cell.W).X;
					if (current < coordinate)
					{
						cell = this.i.F(cell);
					}
					else if (current != coordinate)
					{
						segment.W(coordinate);
						cell = this.i.N(segment, cell);
						done = true;
					}
					else if (((AMt.Spm)cell.W).t == segment.t)
					{
						done = true;
					}
					else
					{
						cell = this.i.F(cell);
					}
				}
				// No larger X was found, as with a move to 10 in the same list, so the segment is
				// appended with its new X.
				if (!done)
				{
					segment.W(coordinate);
					this.i.Add(segment);
				}
			}
		}

		/// <summary>
		/// Returns NaN when i is missing or i.O holds; otherwise the X of the entry at i.F.
		/// </summary>
		[SpecialName]
		public double c()
		{
			if (this.i == null)
			{
				return double.NaN;
			}
			if (this.i.O)
			{
				return double.NaN;
			}
			AMt.Spm spm = (AMt.Spm)this.i.F;
			return spm.X;
		}

		/// <summary>
		/// Same as c() but reads the entry at i.N.
		/// </summary>
		[SpecialName]
		public double f()
		{
			if (this.i == null)
			{
				return double.NaN;
			}
			if (this.i.O)
			{
				return double.NaN;
			}
			AMt.Spm spm = (AMt.Spm)this.i.N;
			return spm.X;
		}

		/// <summary>
		/// Returns 0 when that slot has no list yet.
		/// </summary>
		public int d(bool bl)
		{
			int num = (!bl) ? 1 : 0;
			if (this.B[num] == null)
			{
				return 0;
			}
			return this.B[num].m;
		}

		/// <summary>
		/// Creates the slot's list on first use; duplicates of the same coordinate are kept.
		/// </summary>
		public AMt.SpA Jw(double coordinate, double length, bool bl)
		{
			int num = (!bl) ? 1 : 0;
			if (this.B[num] == null)
			{
				this.B[num] = new AI();
			}
			AMt.SpA value = new AMt.SpA(coordinate, length);
			this.B[num].Add(value);
			return value;
		}

		/// <summary>
		/// Removes from each slot the first SpA whose h equals the coordinate, so at most two
		/// entries go per call.
		/// </summary>
		public void a(double coordinate)
		{
			for (int i = 0; i < 2; i++)
			{
				if (this.B[i] != null)
				{
					Av av = this.B[i].g();
					while (av.r)
					{
						AMt.SpA spa = (AMt.SpA)av.P;
						if (coordinate == spa.h)
						{
							this.B[i].RemoveAt(av);
							break;
						}
						av.v();
					}
				}
			}
		}

		/// <summary>
		/// May return null if nothing was added to that slot.
		/// </summary>
		public AI c(bool bl)
		{
			int num = (!bl) ? 1 : 0;
			return this.B[num];
		}

		/// <summary>
		/// Debug output of one slot's list to YG.JG writers.
		/// </summary>
		public void a(bool bl)
		{
			tM.F<string, TextWriter>(YG.JG.t('̌', 889), "____DEBUG_printEstCoordsSpaceInfos()", 60, 56);
			int num = (!bl) ? 1 : 0;
			if (this.B[num] == null)
			{
				tM.F<string, TextWriter>(YG.JG.t('Τ', 977), QI.b<object, object, object>("  no estimated coords[", num, "] available", 874, 791), 521, 525);
				return;
			}
			TextWriter writer = YG.JG.t('Ϭ', 921);
			writer.WriteLine(string.Concat(new object[] { "  estimated coords[", num, "] = ", this.B[num] }));
		}

		[SpecialName]
		public bool d()
		{
			return this.marked;
		}

		[SpecialName]
		public void e(bool value)
		{
			this.marked = value;
		}

		/// <summary>
		/// Empties the slot's list but keeps it, so d() then returns 0 rather than finding null.
		/// </summary>
		public void b(bool bl)
		{
			int num = (!bl) ? 1 : 0;
			if (this.B[num] != null)
			{
				this.B[num].Clear();
			}
		}

		/// <summary>
		/// Copies an entry into D, swapping the bounds used by O. Its X must lie within u()..w(),
		/// and its range must overlap z()..q() strictly.
		/// </summary>
		public void a(AMt.Spm segment)
		{
			if (segment.X < this.u() || segment.X > this.w())
			{
				return;
			}
			// Touching only at an end is not an overlap: i equal to z(), or B equal to q(), is
			// rejected.
			if (segment.i <= this.z() || segment.B >= this.q())
			{
				return;
			}
			// The range is combined with z() and q() through AYj.o and Ajd.U before storing;
			// insertion then follows the same ordered, no-duplicate rule as O.
			double from = AYj.o(this.z(), segment.B, 522, 580);
			double to = Ajd.U(this.q(), segment.i, 'ȁ', 'ɇ');
			if (this.D == null)
			{
				this.D = new AI();
				this.D.Add(new AMt.Spm(segment.t, segment.X, from, to));
				this.changed = true;
				return;
			}
			bool placed = false;
			Ao cell = this.D.S;
			while (cell != null && !placed)
			{
				double current = ((AMt.Spm)cell.W).X;
				if (current < segment.X)
				{
					cell = this.D.F(cell);
				}
				else if (current != segment.X)
				{
					cell = this.D.N(new AMt.Spm(segment.t, segment.X, from, to), cell);
					placed = true;
				}
				else if (((AMt.Spm)cell.W).t == segment.t)
				{
					placed = true;
				}
				else
				{
					cell = this.D.F(cell);
				}
			}
			if (!placed)
			{
				this.D.Add(new AMt.Spm(segment.t, segment.X, from, to));
			}
		}

		/// <summary>
		/// Returns true when D holds an entry at exactly this coordinate from a different edge
		/// whose range contains position, ends included. With an edge-A entry at X 4 over 0..10,
		/// position 5 at coordinate 4 is blocked for edge B but not for A. The scan stops at the
		/// first larger X, relying on D's order.
		/// </summary>
		public bool Jw(double position, double coordinate, Az az)
		{
			if (this.D == null)
			{
				return false;
			}
			bool stop = false;
			bool blocked = false;
			Av av = this.D.g();
			while (av.r && !stop)
			{
				AMt.Spm spm = (AMt.Spm)av.P;
				if (spm.X == coordinate)
				{
					if (spm.t != az && position >= spm.B && position <= spm.i)
					{
						stop = true;
						blocked = true;
					}
				}
				else if (spm.X > coordinate)
				{
					stop = true;
				}
				av.v();
			}
			return blocked;
		}

		/// <summary>
		/// Clears D only after a(Spm) has created it.
		/// </summary>
		public void V()
		{
			if (this.D != null && this.changed)
			{
				this.D.Clear();
			}
		}

		/// <summary>
		/// Counts distinct X values in i, assuming the list is sorted ascending.
		/// </summary>
		public int Mg(Ax ax, Ax ax2)
		{
			if (this.cachedCount != -1)
			{
				return this.cachedCount;
			}
			if (this.i == null)
			{
				return 0;
			}
			int num = 0;
			// Starting one below z() lets the first entry at or above z() count. For example, X
			// values 2, 2 and 5 give 2.
			double num2 = this.z() - 1.0;
			Av av = this.i.g();
			while (av.r)
			{
				AMt.Spm spm = (AMt.Spm)av.P;
				if (spm.X > num2)
				{
					num++;
					num2 = spm.X;
				}
				av.v();
			}
			return num;
		}
	}
}
