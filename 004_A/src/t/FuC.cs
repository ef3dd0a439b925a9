using System;

namespace t
{
	/// <summary>
	/// Keeps segments in a list sorted by coordinate, plus two lists of edge groups and a separate
	/// sorted list of extreme segments.
	/// </summary>
	internal sealed class FuC : Bi
	{
		internal sealed class GLH
		{
			public double G;
			public double s;
			public rB cfx;
			public bool cfy;


			internal GLH(double coordinate, double length)
			{
				G = coordinate;
				s = length;
			}


			public override String ToString()
			{
				return "c=" + G + "/l=" + s;
			}
		}

		internal sealed class GLA
		{
			public readonly FZ Q;
			public double r;
			public readonly double C;
			public readonly double cfz;
			public FG cga;


			/// <summary>
			/// The two ends may come in either order; C always holds the smaller and cfz the
			/// larger, so callers need not sort them.
			/// </summary>
			internal GLA(FZ edge, double coordinate, double from, double to)
			{
				Q = edge;
				r = coordinate;
				double upper = Math.Max(from, to);
				C = Math.Min(from, to);
				cfz = upper;
			}


			internal void q(double coordinate)
			{
				r = coordinate;
			}


			public FG a()
			{
				return cga;
			}


			public void a(FG value)
			{
				cga = value;
			}


			public override String ToString()
			{
				return "[e=" + Q + "; coord=" + r + "; from=" + C + "; to=" + cfz + "]";
			}
		}


		bool marked;
		bool extremesCreated;
		int segmentCount;


		public FuC(double bound1, double bound2, double bound3, double bound4, bool flag) : base(bound1, bound2, bound3, bound4, flag)
		{
			// A value of -1 means no cached count, so the segment count is recomputed on every
			// call.
			segmentCount = -1;
			m = new Fw[2];
		}


		/// <summary>Inserts a segment of the given edge at the given coordinate, clipped to the borders of the space.</summary>
		public void I(FZ edge, double coordinate, double from, double to)
		{
			// Segments whose coordinate lies outside the space are dropped silently, while their
			// extent is clipped to the borders instead.
			if (coordinate < z())
			{
				return;
			}
			if (coordinate > q())
			{
				return;
			}
			// Swapping first makes the clipping below work whichever way the ends were passed.
			double lower = Math.Min(from, to);
			to = Math.Max(from, to);
			from = lower;
			if (from < u())
			{
				from = u();
			}
			if (to > w())
			{
				to = w();
			}
			// The list is created lazily, so every reader has to handle a null list.
			if (cfv == null)
			{
				cfv = new Fw();
				cfv.Add(new GLA(edge, coordinate, from, to));
				return;
			}
			bool placed = false;
			FV cell = cfv.K;
			// Scanning stops at the first larger coordinate, so the new segment goes after all
			// segments with an equal coordinate and the order stays sorted.
			while (cell != null)
			{
				GLA current = (GLA) cell.b;
				if (current.r < coordinate)
				{
					cell = cfv.aU(cell);
				}
				else if (current.r != coordinate)
				{
					cfv.I(new GLA(edge, coordinate, from, to), cell);
					placed = true;
					break;
				}
				else if (current.Q == edge)
				{
					placed = true;
					break;
				}
				else
				{
					cell = cfv.aU(cell);
				}
			}
			// The coordinate is at least as large as every stored one, so the segment goes at the
			// end.
			if (!placed)
			{
				cfv.Add(new GLA(edge, coordinate, from, to));
			}
		}

		public void aK()
		{
			if (cfv != null)
			{
				Console.Error.WriteLine("rp = " + this);
				for (FN cursor = cfv.X(); cursor.V; cursor.l())
				{
					var segment = (GLA) cursor.d;
					var writer = Console.Error;
					var text = "  reg seg = ";
					writer.WriteLine(text + segment);
				}
			}
		}


		public FN aE()
		{
			if (cfv != null)
			{
				return cfv.X();
			}
			return null;
		}

		/// <summary>Removes the first segment at the given coordinate that touches the lower or the upper border of the space.</summary>
		public void tA(double coordinate, bool atLowerBorder)
		{
			if ( cfv != null ) 
			{
				double lower = u() ;
				double upper = w() ;
				bool removed = false ;
				// Removing stops the loop at once, so the cursor is not advanced past the removed
				// cell.
				for (FN cursor = cfv.X() ; cursor.V && !removed ; cursor.l() )
				{
					GLA segment = ( GLA ) cursor.d ;
					// Exact equality is enough here, because clipped ends are assigned the border
					// values directly.
					bool atBorder = atLowerBorder ? segment.C == lower : segment.cfz == upper ;
					if ( atBorder && coordinate == segment.r )
					{
						cfv.RemoveAt ( cursor ) ;
						removed = true ;
					}
				}
			}
		}


		/// <summary>Removes the segment of the given edge at the given coordinate that touches the lower or the upper border of the space.</summary>
		public void hQ(FZ edge, double coordinate, bool atLowerBorder)
		{
			if (cfv != null)
			{
				double lower = u();
				double upper = w();
				bool removed = false;
				for (FN cursor = cfv.X(); cursor.V && !removed; cursor.l())
				{
					GLA segment = (GLA) cursor.d;
					bool atBorder = atLowerBorder ? segment.C == lower : segment.cfz == upper;
					if (atBorder && edge == segment.Q && coordinate == segment.r)
					{
						cfv.RemoveAt(cursor);
						removed = true;
					}
				}
			}
		}


		public void b(GLA segment)
		{
			if (cfv != null)
			{
				bool removed = false;
				for (FN cursor = cfv.X(); cursor.V && !removed; cursor.l())
				{
					if (segment == (GLA) cursor.d)
					{
						cfv.RemoveAt(cursor);
						removed = true;
					}
				}
			}
		}

		
		/// <summary>Returns the first segment of the given edge that touches the lower or the upper border of the space,
		///  or null if there is none.
		///  </summary>
		public GLA tA(FZ edge, bool atLowerBorder)
		{
			if (cfv != null)
			{
				GLA result = null;
				double lower = u();
				double upper = w();
				bool found = false;
				for (FN cursor = cfv.X(); cursor.V && !found; cursor.l())
				{
					GLA segment = (GLA) cursor.d;
					bool atBorder = atLowerBorder ? segment.C == lower : segment.cfz == upper;
					if (atBorder && edge == segment.Q)
					{
						result = segment;
						found = true;
					}
				}
				return result;
			}
			return null;
		}


		public GLA a(FZ edge)
		{
			if (cfv != null)
			{
				GLA result = null;
				// These calls have no effect on the result.
				u();
				w();
				// The loop does not stop at a match, so the last segment of the edge in list order
				// is returned.
				for (FN cursor = cfv.X(); cursor.V; cursor.l())
				{
					GLA segment = (GLA) cursor.d;
					if (edge == segment.Q)
					{
						result = segment;
					}
				}
				return result;
			}
			return null;
		}


		/// <summary>Replaces the given segment by one that spans the two given points, clipped to the borders of the space.</summary>
		public void hQ(GLA segment, FY first, FY second)
		{
			if (cfv != null)
			{
				double from;
				double to;
				// The flag decides which point component spans the segment.
				if (!wy)
				{
					from = Math.Min(first.bf, second.bf);
					to = Math.Max(first.bf, second.bf);
				}
				else
				{
					from = Math.Min(first.bi, second.bi);
					to = Math.Max(first.bi, second.bi);
				}
				from = Math.Max(from, u());
				to = Math.Min(to, w());
				// The replacement keeps the old coordinate, so the sort order stays valid when it
				// takes over the same cell.
				GLA replacement = new GLA(segment.Q, segment.r, from, to);
				FV cell = cfv.K;
				while (cell != null)
				{
					if (cell.b == segment)
					{
						cell.b = replacement;
						break;
					}
					cell = cfv.aU(cell);
				}
			}
		}


		/// <summary>Moves the given segment to the given coordinate.</summary>
		public void tA(GLA segment, double coordinate)
		{
			if (cfv != null)
			{
				if (coordinate < z())
				{
					return;
				}
				if (coordinate > q())
				{
					return;
				}
				if (coordinate == segment.r)
				{
					return;
				}
				// When moving to a smaller coordinate, the segment is first inserted at its new
				// place and only then is its old cell found further on and removed.
				if (coordinate < segment.r)
				{
					FV cell = cfv.K;
					while (cell != null)
					{
						GLA current = (GLA) cell.b;
						if (current.r < coordinate)
						{
							cell = cfv.aU(cell);
						}
						else if (current.r != coordinate)
						{
							segment.q(coordinate);
							cfv.I(segment, cell);
							break;
						}
						else if (current.Q == segment.Q)
						{
							break;
						}
						else
						{
							cell = cfv.aU(cell);
						}
					}
					// This search starts at the insertion point, because the old cell always lies
					// after it.
					while (cell != null)
					{
						GLA current = (GLA) cell.b;
						if (current == segment)
						{
							cfv.ax(cell);
							return;
						}
						cell = cfv.aU(cell);
					}
				}
				else
				{
					// When moving to a larger coordinate, the old cell is removed first and the
					// search continues from there, since the new place cannot come earlier.
					FV cell = cfv.K;
					while (cell != null)
					{
						if ((GLA) cell.b == segment)
						{
							cfv.ax(cell);
							break;
						}
						cell = cfv.aU(cell);
					}
					bool placed = false;
					while (cell != null)
					{
						GLA current = (GLA) cell.b;
						if (current.r < coordinate)
						{
							cell = cfv.aU(cell);
						}
						else if (current.r != coordinate)
						{
							segment.q(coordinate);
							cfv.I(segment, cell);
							placed = true;
							break;
						}
						else if (current.Q == segment.Q)
						{
							placed = true;
							break;
						}
						else
						{
							cell = cfv.aU(cell);
						}
					}
					if (!placed)
					{
						segment.q(coordinate);
						cfv.Add(segment);
					}
				}
			}
		}


		/// <summary>Returns the coordinate of the first segment in this space, or NaN if there is none.</summary>
		public double c()
		{
			// The s flag marks an empty list, and G and b are the first and last elements.
			if (cfv != null && !cfv.s)
			{
				return ((GLA) cfv.G).r;
			}
			return double.NaN;
		}

		/// <summary>Returns the coordinate of the last segment in this space, or NaN if there is none.</summary>
		public double f()
		{
			if (cfv != null && !cfv.s)
			{
				return ((GLA) cfv.b).r;
			}
			return double.NaN;
		}


		/// <summary>Returns the number of edge groups in the given space.</summary>
		public int d(bool first)
		{
			// Index 0 is the first side and index 1 the other side.
			int index = (first ? 0 : 1);
			if (m[index] != null)
			{
				return m[index].I;
			}
			return 0;
		}


		/// <summary>Adds a new edge group with the given coordinate and length and returns it.</summary>
		public GLH hQ(double coordinate, double length, bool first)
		{
			int index = (first ? 0 : 1);
			if (m[index] == null)
			{
				m[index] = new Fw();
			}
			GLH group = new GLH(coordinate, length);
			m[index].Add(group);
			return group;
		}


		/// <summary>Removes from each list the first edge group with the given coordinate.</summary>
		public void a(double coordinate)
		{
			for (int k = 0; k < 2; k++)
			{
				if (m[k] == null)
				{
					continue;
				}
				for (FN cursor = m[k].X(); cursor.V; cursor.l())
				{
					GLH group = (GLH) cursor.d;
					if (coordinate == group.G)
					{
						m[k].RemoveAt(cursor);
						break;
					}
				}
			}
		}


		/// <summary>Returns the list of edge groups of the given side.</summary>
		public Fw c(bool first)
		{
			int index = (first ? 0 : 1);
			return m[index];
		}


		/// <summary>Output the internal representation of the world to the standard error location.
		///  <br />
		///  Needed only for debugging purposes.
		///  </summary>
		public void a(bool first)
		{
			Console.Error.WriteLine("____DEBUG_printEstCoordsSpaceInfos()");
			int index = (first ? 0 : 1);
			if (m[index] != null)
			{
				Console.Error.WriteLine("  estimated coords[" + index + "] = " + m[index]);
			}
			else
			{
				Console.Error.WriteLine("  no estimated coords[" + index + "] available");
			}
		}

		public bool d()
		{
			return marked;
		}
		public void e(bool value)
		{
			marked = value;
		}


		/// <summary>Removes all edge groups of the given side.</summary>
		public void b(bool first)
		{
			int index = (first ? 0 : 1);
			if (m[index] != null)
			{
				m[index].Clear();
			}
		}


		/// <summary>Registers an extreme segment, clipped to the borders of the space.</summary>
		public void a(GLA segment)
		{
			// Here the coordinate is checked against u/w and the extent against z/q, which is the
			// opposite of the axes used when inserting ordinary segments.
			if (segment.r < u())
			{
				return;
			}
			if (segment.r > w())
			{
				return;
			}
			// A segment that only touches a border, or lies entirely outside, is not registered.
			if (segment.cfz <= z() || segment.C >= q())
			{
				return;
			}
			double from = Math.Max(z(), segment.C);
			double to = Math.Min(q(), segment.cfz);
			if (y != null)
			{
				bool placed = false;
				FV cell = y.K;
				while (cell != null)
				{
					GLA current = (GLA) cell.b;
					if (current.r < segment.r)
					{
						cell = y.aU(cell);
					}
					else if (current.r != segment.r)
					{
						y.I(new GLA(segment.Q, segment.r, from, to), cell);
						placed = true;
						break;
					}
					else if (current.Q == segment.Q)
					{
						placed = true;
						break;
					}
					else
					{
						cell = y.aU(cell);
					}
				}
				if (!placed)
				{
					y.Add(new GLA(segment.Q, segment.r, from, to));
				}
			}
			else
			{
				y = new Fw();
				var created = new GLA(segment.Q, segment.r, from, to);
				y.Add(created);
				// Only a list created here is cleared later by aU.
				extremesCreated = true;
			}
		}

		/// <summary>Returns whether an extreme segment of another edge at the given coordinate covers the given position.</summary>
		public bool hQ(double position, double coordinate, FZ edge)
		{
			if (y != null)
			{
				bool result = false;
				bool stop = false;
				for (FN cursor = y.X(); cursor.V && !stop; cursor.l())
				{
					GLA segment = (GLA) cursor.d;
					if (segment.r == coordinate && segment.Q != edge)
					{
						if (position >= segment.C && position <= segment.cfz)
						{
							result = true;
							stop = true;
						}
					}
					else if (segment.r > coordinate)
					{
						stop = true;
					}
				}
				return result;
			}
			return false;
		}


		public void aU()
		{
			if (y != null)
			{
				if (extremesCreated)
				{
					y.Clear();
				}
			}
		}


		/// <summary>Returns the number of segments whose coordinates rise strictly from the lower border on.</summary>
		public int tA(FJ first, FJ second)
		{
			if (cfv == null)
			{
				return 0;
			}
			if (segmentCount == -1)
			{
				int count = 0;
				// Starting one below the lower border makes sure the first segment at the border
				// is counted.
				double last = z() - 1.0;
				for (FN cursor = cfv.X(); cursor.V; cursor.l())
				{
					GLA segment = (GLA) cursor.d;
					// Segments that share a coordinate count once. For example, coordinates 2, 2
					// and 5 give a count of 2.
					if (segment.r > last)
					{
						count++;
						last = segment.r;
					}
				}
				return count;
			}

			return segmentCount;
		}
	}
}
