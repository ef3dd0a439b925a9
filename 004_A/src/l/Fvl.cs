/*
 * Keeps the routing data of one WA region in three places. List l holds TdN segments, each tying
 * an Fz edge to a coordinate U and a G..P span, kept in ascending order of U. List q holds clipped
 * copies added through a(TdN), and h holds two Ft lists of Tdc estimates selected by a bool.
 * Insertion walks past smaller U values, skips a same-edge duplicate at the same U and appends
 * when no larger U exists. Removal and lookup scan with an Fp cursor and stop at the first match,
 * and xM(TdN, double) moves a segment to a new U while keeping the order.
 */
using System.IO;

namespace l
{
	internal sealed class Fvl : WA
	{
		/// <summary>
		/// Static table that Fvd.N reads for its state steps.
		/// </summary>
		internal static byte[] WL;
		
		private bool marked;
		/// <summary>
		/// Set only when a(TdN) creates the q list, so E clears q only in that case.
		/// </summary>
		private bool createdParallelSegments;
		/// <summary>
		/// Starts at -1 and is not changed here, so xM(Fs, Fs) recounts on every call.
		/// </summary>
		private int segmentCount;
		
		public Fvl(double value1, double value2, double value3, double value4, bool flag):base(value1, value2, value3, value4, flag)
		{
			segmentCount = -1;
			h = new Ft[2];
		}
		
		public void C(Fz edge, double coordinate, double from, double to)
		{
			// Segments whose coordinate lies outside z() to q() are ignored; the span is then
			// limited to u()..w().
			if (coordinate < z())
			{
				return ;
			}
			if (coordinate > q())
			{
				return ;
			}
			
			double lower = Fec.O(from, to, '\u0308', 784);
			to = Fxi.K(from, to, 115, '\u007F');
			from = lower;
			
			if (from < u())
			{
				from = u();
			}
			
			if (to > w())
			{
				to = w();
			}
			
			TdN segment = null;
			
			if (l == null)
			{
				l = new Ft();
				segment = new TdN(edge, coordinate, from, to);
				l.Add(segment);
				return ;
			}
			
			bool done = false;
			FJ cell = l.f;
			
			// Example with U values 1, 3 and 3 (edge e): adding e at 3 changes nothing, adding at
			// 2 stops at the first 3 where l.f places it, and adding at 5 reaches the end and is
			// appended below.
			while (cell != null && !done)
			{
				double current = ((TdN) cell.M).U;
				
				if (current < coordinate)
				{
					cell = l.c(cell);
				}
				else if (current != coordinate)
				{
					segment = new TdN(edge, coordinate, from, to);
					
					cell = l.f(segment, cell);
					done = true;
				}
				else if (((TdN) cell.M).h == edge)
				{
					done = true;
				}
				else
				{
					cell = l.c(cell);
				}
			}
			
			if (!done)
			{
				segment = new TdN(edge, coordinate, from, to);
				l.Add(segment);
			}
		}
		
		public void J()
		{
			if (l != null)
			{
				Fg.D('ξ', 1010).WriteLine(zA.I<object, object>("rp = ", this, 891, 883));
				
				Fp cursor = l.o();
				
				while (cursor.l)
				{
					FeM.X<TextWriter, string>(Fg.D('Y', 21), zA.I<object, object>("  reg seg = ", (TdN) cursor.C, 672, 680), '\u0016', 72);
					
					cursor.D();
				}
			}
		}
		
		public Fp Q()
		{
			if (l != null)
			{
				return l.o();
			}
			
			return null;
		}
		
		public void xM(double coordinate, bool atLower)
		{
			if (l != null)
			{
				double lower, upper;
				lower = u();
				upper = w();
				bool removed = false;
				Fp cursor = l.o();
				
				// Only the first segment on the chosen border (G equal to u() for atLower,
				// otherwise P equal to w()) with U equal to coordinate is removed.
				while (cursor.l && !removed)
				{
					TdN segment = ((TdN) cursor.C);
					bool atBorder;
					if (atLower)
					{
						atBorder = segment.G == lower;
					}
					else
					{
						atBorder = segment.P == upper;
					}
					if (atBorder)
					{
						if (coordinate == segment.U)
						{
							l.RemoveAt(cursor);
							
							removed = true;
						}
					}
					
					cursor.D();
				}
			}
		}
		
		public void Ap(Fz edge, double coordinate, bool atLower)
		{
			if (l != null)
			{
				double lower, upper;
				lower = u();
				upper = w();
				bool removed = false;
				Fp cursor = l.o();
				
				while (cursor.l && !removed)
				{
					TdN segment = ((TdN) cursor.C);
					bool atBorder;
					if (atLower)
					{
						atBorder = segment.G == lower;
					}
					else
					{
						atBorder = segment.P == upper;
					}
					if (atBorder)
					{
						// Works like xM(double, bool), but the segment must also belong to edge.
						if (edge == segment.h)
						{
							if (coordinate == segment.U)
							{
								l.RemoveAt(cursor);
								
								removed = true;
							}
						}
					}
					
					cursor.D();
				}
			}
		}
		
		public void b(TdN segment)
		{
			if (l != null)
			{
				bool removed = false;
				Fp cursor = l.o();
				
				while (cursor.l && !removed)
				{
					TdN current = ((TdN) cursor.C);
					if (current == segment)
					{
						l.RemoveAt(cursor);
						
						removed = true;
					}
					
					cursor.D();
				}
			}
		}
		
		public TdN xM(Fz edge, bool atLower)
		{
			if (l != null)
			{
				TdN result = null;
				double lower, upper;
				lower = u();
				upper = w();
				bool found = false;
				Fp cursor = l.o();
				
				// Returns the first border segment of edge, or null when there is none or l is
				// absent.
				while (cursor.l && !found)
				{
					TdN segment = ((TdN) cursor.C);
					bool atBorder;
					if (atLower)
					{
						atBorder = segment.G == lower;
					}
					else
					{
						atBorder = segment.P == upper;
					}
					if (atBorder)
					{
						if (edge == segment.h)
						{
							result = segment;
							
							found = true;
						}
					}
					
					cursor.D();
				}
				
				return result;
			}
			
			return null;
		}
		
		public TdN a(Fz edge)
		{
			if (l != null)
			{
				TdN result = null;
				u();
				w();
				Fp cursor = l.o();
				
				// The scan does not stop at a match, so the last segment of edge in U order is
				// returned.
				while (cursor.l)
				{
					TdN segment = ((TdN) cursor.C);
					if (edge == segment.h)
					{
						result = segment;
					}
					
					cursor.D();
				}
				
				return result;
			}
			
			return null;
		}
		
		public void Ap(TdN segment, Fc start, Fc end)
		{
			if (l != null)
			{
				double from, to;
				// The new span runs along az unless aac is set, in which case it runs along ba; it
				// is then bounded by u() and w().
				if (!aac)
				{
					from = Fec.O(start.az, end.az, 'ŗ', 335);
					to = Fxi.K(start.az, end.az, 994, 'Ϯ');
				}
				else
				{
					from = Fec.O(start.ba, end.ba, 'Ď', 278);
					to = Fxi.K(start.ba, end.ba, 281, 'ĕ');
				}
				
				from = Fxi.K(from, u(), 908, '\u0380');
				to = Fec.O(to, w(), 'ϓ', 971);
				
				TdN replacement = new TdN(segment.h, segment.U, from, to);
				bool replaced = false;
				FJ cell = l.f;
				
				while (cell != null && !replaced)
				{
					// The replacement takes the old segment's cell, so its U and its place in the
					// order stay the same; if the segment is not in l, nothing changes.
					if (cell.M == (object) segment)
					{
						cell.M = replacement;
						
						replaced = true;
					}
					else
					{
						cell = l.c(cell);
					}
				}
			}
		}
		
		public void xM(TdN segment, double coordinate)
		{
			if (l == null)
			{
				return ;
			}
			if (coordinate < z())
			{
				return ;
			}
			if (coordinate > q())
			{
				return ;
			}
			// Nothing happens when l is absent, when the target lies outside z() to q(), or when U
			// already equals coordinate.
			if (coordinate == segment.U)
			{
				return ;
			}
			
			bool done = false;
			
			// Moving down: insert at the new place first, then remove the segment's old cell,
			// found by reference further on.
			if (coordinate < segment.U)
			{
				FJ cell = l.f;
				
				while (cell != null && !done)
				{
					double current = ((TdN) cell.M).U;
					
					if (current < coordinate)
					{
						cell = l.c(cell);
					}
					else if (current != coordinate)
					{
						segment.f(coordinate);
						
						l.f(segment, cell);
						
						done = true;
					}
					else if (((TdN) cell.M).h == segment.h)
					{
						done = true;
					}
					else
					{
						cell = l.c(cell);
					}
				}
				
				done = false;
				
				// This search starts from cell rather than from the head; the old cell holds a
				// larger U than the target, so it lies further on.
				while (cell != null && !done)
				{
					TdN current = (TdN) cell.M;
					if (current == segment)
					{
						l.u(cell);
						
						done = true;
					}
					else
					{
						cell = l.c(cell);
					}
				}
			}
			else
			{
				FJ cell = l.f;
				
				while (cell != null && !done)
				{
					TdN current = (TdN) cell.M;
					if (current == segment)
					{
						l.u(cell);
						
						done = true;
					}
					else
					{
						cell = l.c(cell);
					}
				}
				
				done = false;
				
				while (cell != null && !done)
				{
					double current = ((TdN) cell.M).U;
					
					if (current < coordinate)
					{
						cell = l.c(cell);
					}
					else if (current != coordinate)
					{
						segment.f(coordinate);
						
						cell = l.f(segment, cell);
						
						done = true;
					}
					else if (((TdN) cell.M).h == segment.h)
					{
						done = true;
					}
					else
					{
						cell = l.c(cell);
					}
				}
				
				// No larger U was found, so the segment goes to the end of l with its new U.
				if (!done)
				{
					segment.f(coordinate);
					
					l.Add(segment);
				}
			}
		}
		
		
		/// <summary>
		/// Returns NaN when l is absent or l.t holds; otherwise returns the U of the segment in
		/// l.Q. f() below does the same with l.M.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			if (l == null)
			{
				return double.NaN;
			}
			if (l.t)
			{
				return double.NaN;
			}
			
			TdN segment = (TdN) l.Q;
			return segment.U;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			if (l == null)
			{
				return double.NaN;
			}
			if (l.t)
			{
				return double.NaN;
			}
			
			TdN segment = (TdN) l.M;
			return segment.U;
		}

		public int d(bool first)
		{
			int index;
			
			if (first)
			{
				index = 0;
			}
			else
			{
				
				index = 1;
			}
			
			// h[0] serves first == true and h[1] serves false; a list that was never created
			// counts as 0.
			if (h[index] == null)
			{
				return 0;
			}
			
			return h[index].l;
		}
		
		public Tdc Ap(double coordinate, double length, bool first)
		{
			int index;
			
			if (first)
			{
				index = 0;
			}
			else
			{
				
				index = 1;
			}
			
			// The list is created on first use; the new Tdc is appended and also returned.
			if (h[index] == null)
			{
				
				h[index] = new Ft();
			}
			
			Tdc estimate = new Tdc(coordinate, length);
			
			h[index].Add(estimate);
			return estimate;
		}
		
		public void a(double coordinate)
		{
			for (int index = 0; index < 2; ++index)
			{
				if (h[index] != null)
				{
					Fp cursor = h[index].o();
					
					while (cursor.l)
					{
						Tdc estimate = (Tdc) cursor.C;
						
						// Removes from each of the two lists only the first estimate whose S
						// equals coordinate.
						if (coordinate == estimate.S)
						{
							h[index].RemoveAt(cursor);
							break;
						}
						
						cursor.D();
					}
				}
			}
		}
		
		public Ft c(bool first)
		{
			int index;
			
			if (first)
			{
				index = 0;
			}
			else
			{
				
				index = 1;
			}
			
			// May return null when no estimate was ever added for that side.
			return h[index];
		}

		
		public void a(bool first)
		{
			FeM.X<TextWriter, string>(Fg.D('\u0300', 844), "____DEBUG_printEstCoordsSpaceInfos()", 'ʜ', 706);
			int index;
			
			if (first)
			{
				index = 0;
			}
			else
			{
				
				index = 1;
			}
			
			if (h[index] == null)
			{
				FeM.X<TextWriter, string>(Fg.D('ʵ', 761), MY.c<object, object, object>("  no estimated coords[", index, "] available", 193, '¼'), 'Ĩ', 374);
				
				return ;
			}

			TextWriter writer = Fg.D('Z', 22);
			
			writer.WriteLine(string.Concat(new object[]{"  estimated coords[", index, "] = ", h[index]}));
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return marked;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value)
		{
			marked = value;
		}
		
		public void b(bool first)
		{
			int index;
			
			if (first)
			{
				index = 0;
			}
			else
			{
				
				index = 1;
			}
			
			// Empties the list but keeps it, so d(first) then returns 0.
			if (h[index] != null)
			{
				
				h[index].Clear();
			}
		}
		
		public void a(TdN segment)
		{
			// A segment is taken only when its U lies in u()..w() and its span reaches into
			// z()..q(). For example, with z()=0 and q()=10, the spans 10..12 and -3..0 are both
			// dropped.
			if (segment.U < u())
			{
				return ;
			}
			if (segment.U > w())
			{
				return ;
			}
			if (segment.P <= z())
			{
				return ;
			}
			if (segment.G >= q())
			{
				return ;
			}
			
			// The span is combined with z() and q() through Fxi.K and Fec.O before the copy is
			// stored.
			double from = Fxi.K(z(), segment.G, 538, 'Ȗ');
			
			double to = Fec.O(q(), segment.P, 'ʠ', 696);
			
			TdN clipped = null;
			if (q == null)
			{
				q = new Ft();
				clipped = new TdN(segment.h, segment.U, from, to);
				
				q.Add(clipped);
				
				createdParallelSegments = true;
				
				return ;
			}
			
			bool done = false;
			FJ cell = q.f;
			
			// Uses the same ordered insertion as C: ascending U, with no second copy for the same
			// edge at the same U.
			while (cell != null && !done)
			{
				double current = ((TdN) cell.M).U;
				
				if (current < segment.U)
				{
					cell = q.c(cell);
				}
				else if (current != segment.U)
				{
					clipped = new TdN(segment.h, segment.U, from, to);
					
					cell = q.f(clipped, cell);
					
					done = true;
				}
				else if (((TdN) cell.M).h == segment.h)
				{
					done = true;
				}
				else
				{
					cell = q.c(cell);
				}
			}
			
			if (!done)
			{
				clipped = new TdN(segment.h, segment.U, from, to);
				
				q.Add(clipped);
			}
		}
		
		/// <summary>
		/// Returns true when a segment of another edge at exactly coordinate covers position,
		/// bounds included. For a segment of edge a at U 2 spanning 0..5, position 3 at coordinate
		/// 2 is blocked for edge b but not for edge a.
		/// </summary>
		public bool Ap(double position, double coordinate, Fz edge)
		{
			if (q == null)
			{
				return false;
			}
			bool stop = false;
			bool blocked = false;
			
			Fp cursor = q.o();

			while (cursor.l && !stop)
			{
				TdN segment = ((TdN) cursor.C);
				if (segment.U == coordinate && segment.h != edge)
				{
					if (position >= segment.G && position <= segment.P)
					{
						stop = true;
						blocked = true;
					}
				}
				else if (segment.U > coordinate)
				{
					// The scan ends once U passes coordinate, which relies on q being in ascending
					// order of U.
					stop = true;
				}
				
				cursor.D();
			}

			return blocked;
		}
		
		public void E()
		{
			if (q != null)
			{
				if (createdParallelSegments)
				{
					
					q.Clear();
				}
			}
		}
		
		public int xM(Fs first, Fs second)
		{
			if (segmentCount == -1)
			{
				int count = 0;
				// Counts distinct U values by relying on ascending order; last starts at z() - 1,
				// below every U that C accepts. For example, U values 1, 1 and 4 give 2.
				double last = z() - 1d;
				if (l == null)
				{
					return count;
				}
				
				Fp cursor = l.o();
				
				while (cursor.l)
				{
					TdN segment = (TdN) cursor.C;
					
					if (segment.U > last)
					{
						++count;
						
						last = segment.U;
					}
					
					cursor.D();
				}
				
				return count;
			}

			return segmentCount;
		}
		/// <summary>
		/// One estimate: S is the coordinate and K the length passed to Ap(double, double, bool).
		/// </summary>
		internal sealed class Tdc
		{
			public double S;
			
			public double K;
			
			public uA x;
			
			public bool E;
			
			internal Tdc(double coordinate, double length)
			{
				S = coordinate;
				K = length;
			}
			
			public override string ToString()
			{
				string text;
				
				text = Fcu.t(new object[]{"c=", S, "/l=", K}, 'ˈ', 646);
				return text;
			}
		}
		internal sealed class TdN
		{
			/// <summary>
			/// The owning edge; matching and removal in Fvl compare it with ==.
			/// </summary>
			public readonly Fz h;
			
			/// <summary>
			/// The only mutable position; moving it through xM(TdN, double) keeps l in order of U.
			/// </summary>
			public double U;
			
			public readonly double G;
			
			public readonly double P;
			
			public Fn C;
			
			internal TdN(Fz edge, double coordinate, double from, double to)
			{
				h = edge;
				U = coordinate;
				double upper = Fxi.K(from, to, 356, 'Ũ');
				G = Fec.O(from, to, 'ʝ', 645);
				P = upper;
			}
			
			internal void f(double coordinate)
			{
				U = coordinate;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Fn a()
			{
				return C;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(Fn value)
			{
				C = value;
			}
			
			public override string ToString()
			{
				string text;
				
				text = Fcu.t(new object[]{"[e=", h, "; coord=", U, "; from=", G, "; to=", P, "]"}, '\u0316', 856);
				return text;
			}
		}
	}
}
