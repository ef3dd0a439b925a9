/*
 * Keeps segment records (nested mIZ: an edge, a coordinate and a from/to range) in the inherited
 * list F and in a second list n. It also keeps estimate records (nested mIA) in two slots of bnl,
 * picked by a bool, with true meaning slot 0. The insert methods M and a(mIZ) walk their list past
 * entries with a smaller coordinate and add nothing when an entry with the same coordinate and
 * edge is already there. Each removal method drops at most one match per list. Ranges are bounded
 * by the inherited u()/w() and z()/q() values.
 */
namespace O {
	sealed class AWD : cM {
		private bool flagged = false;
		private int cachedCount = -1;
		private bool ownsList = false;

		/// <summary>
		/// Only the two-slot array is allocated here; F, n and each bnl slot are created by the
		/// methods that first add to them, so most readers check for null or hand it back as is.
		/// </summary>
		public AWD(double channel, double lowerBound, double position, double upperBound, bool vertical) : base(channel, lowerBound, position, upperBound, vertical) {
			bnl = new Al[2];
		}

		public void M(DA edge, double coordinate, double from, double to) {
			// Coordinates outside the inclusive range z() to q() are ignored and nothing is added.
			if (coordinate < z() || coordinate > q()) {
				return;
			}
			// Both ends are derived from the original from and to before either is overwritten, so
			// the second call still sees the unmodified from.
			double lowerEnd = Ru.K(from, to, 49, 112);
			to = hN.J(from, to, 286, 'ō');
			from = lowerEnd;
			// The range is then clipped into u() to w(); for example, with u() = 0 and w() = 10,
			// from = -3 and to = 12 become 0 and 10.
			if (from < u()) {
				from = u();
			}
			if (to > w()) {
				to = w();
			}
			AWD.mIZ segment = null;
			// The first segment creates the list, so there is nothing to search.
			if (F == null) {
				F = new Al();
				segment = new AWD.mIZ(this, edge, coordinate, from, to);
				F.Add(segment);
				return;
			}
			bool done = false;
			AG cell = F.Y;
			// Entries with a smaller coordinate are passed over. The first entry with another
			// coordinate receives the new segment through F.O. An entry with the same coordinate
			// and the same edge ends the walk with nothing added, and one with the same coordinate
			// but another edge is passed over.
			while (cell != null && !done) {
				double current = ((AWD.mIZ)cell.Y).u;
				if (current < coordinate) {
					cell = F.O(cell);
				} else if (current != coordinate) {
					segment = new AWD.mIZ(this, edge, coordinate, from, to);
					cell = F.O(segment, cell);
					done = true;
				} else if (((AWD.mIZ)cell.Y).F == edge) {
					done = true;
				} else {
					cell = F.O(cell);
				}
			}

			// Running off the end means no later coordinate was met, so the segment is appended.
			if (!done) {
				segment = new AWD.mIZ(this, edge, coordinate, from, to);
				F.Add(segment);
			}
		}

		/// <summary>
		/// Debug dump: one header line, then one line per segment in F; nothing is written when F
		/// is null.
		/// </summary>
		public void U() {
			if (F == null) {
				return;
			}
			Rc.qL.g(549, 633).WriteLine("rp = " + this);
			for (AV cursor = F.J(); cursor.S;) {
				Rc.qL.g(550, 634).WriteLine("  reg seg = " + (AWD.mIZ)cursor.m);
				cursor.R();
			}
		}

		/// <summary>
		/// Returns null rather than a cursor when no segment was ever added, so callers must check
		/// before walking.
		/// </summary>
		public AV L() {
			if (F == null) {
				return null;
			}
			return F.J();
		}

		/// <summary>
		/// Removes the first segment at this coordinate whose range touches the chosen border: H
		/// equal to u() when atLower, otherwise r equal to w(). Comparisons use exact double
		/// equality, and at most one entry is removed.
		/// </summary>
		public void DI(double coordinate, bool atLower) {
			if (F == null) {
				return;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			AV cursor = F.J();
			while (cursor.S && !removed) {
				AWD.mIZ segment = (AWD.mIZ)cursor.m;
				bool onBorder;
				if (atLower) {
					onBorder = segment.H == lower;
				} else {
					onBorder = segment.r == upper;
				}

				if (onBorder && coordinate == segment.u) {
					F.RemoveAt(cursor);
					removed = true;
				}
				cursor.R();
			}
		}

		/// <summary>
		/// Same as DI(double, bool), but the segment must also belong to the given edge.
		/// </summary>
		public void TN(DA edge, double coordinate, bool atLower) {
			if (F == null) {
				return;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			AV cursor = F.J();
			while (cursor.S && !removed) {
				AWD.mIZ segment = (AWD.mIZ)cursor.m;
				bool onBorder;
				if (atLower) {
					onBorder = segment.H == lower;
				} else {
					onBorder = segment.r == upper;
				}

				if (onBorder && edge == segment.F && coordinate == segment.u) {
					F.RemoveAt(cursor);
					removed = true;
				}
				cursor.R();
			}
		}

		/// <summary>
		/// Removes the first entry that is this very object, compared by reference; a segment not
		/// in F is ignored.
		/// </summary>
		public void b(AWD.mIZ segment) {
			if (F != null) {
				bool removed = false;
				AV cursor = F.J();
				while (cursor.S && !removed) {
					if (((AWD.mIZ)cursor.m) == segment) {
						F.RemoveAt(cursor);
						removed = true;
					}
					cursor.R();
				}
			}
		}

		/// <summary>
		/// Returns the first segment of the edge on the chosen border, tested as in DI(double,
		/// bool), or null when none matches.
		/// </summary>
		public AWD.mIZ DI(DA edge, bool atLower) {
			if (F == null) {
				return null;
			}
			AWD.mIZ result = null;
			double lower = u();
			double upper = w();
			bool found = false;
			AV cursor = F.J();
			while (cursor.S && !found) {
				AWD.mIZ segment = (AWD.mIZ) cursor.m;
				bool onBorder;
				if (atLower) {
					onBorder = segment.H == lower;
				} else {
					onBorder = segment.r == upper;
				}

				if (onBorder && edge == segment.F) {
					result = segment;
					found = true;
				}
				cursor.R();
			}

			return result;
		}

		/// <summary>
		/// The walk does not stop on a match, so when the edge has several segments the last one
		/// met is returned; null when there are none.
		/// </summary>
		public AWD.mIZ a(DA edge) {
			if (F == null) {
				return null;
			}
			AWD.mIZ result = null;
			AV cursor = F.J();
			while (cursor.S) {
				AWD.mIZ segment = (AWD.mIZ) cursor.m;
				if (edge == segment.F) {
					result = segment;
				}
				cursor.R();
			}

			return result;
		}

		/// <summary>
		/// Replaces the given segment with one that has a new range but the same edge and
		/// coordinate. A new object is needed because H and r are readonly. The old object is left
		/// as it was, and if it is not in F nothing changes.
		/// </summary>
		public void TN(AWD.mIZ segment, AQ start, AQ end) {
			if (F == null) {
				return;
			}

			double from, to;
			// ve selects which point component forms the range: H when false, v when true.
			if (!ve) {
				from = Ru.K(start.H, end.H, 156, 221);
				to = hN.J(start.H, end.H, 787, '̀');
			} else {
				from = Ru.K(start.v, end.v, 165, 228);
				to = hN.J(start.v, end.v, 666, 'ˉ');
			}

			// The range is combined with u() and w() before the replacement is built.
			from = hN.J(from, u(), 675, '˰');
			to = Ru.K(to, w(), 746, 683);
			AWD.mIZ replacement = new AWD.mIZ(this, segment.F, segment.u, from, to);
			bool replaced = false;
			AG cell = F.Y;
			while (cell != null && !replaced) {
				if (cell.Y == segment) {
					cell.Y = replacement;
					replaced = true;
				} else {
					cell = F.O(cell);
				}
			}
		}

		/// <summary>
		/// Moves a segment already in F to a new coordinate. It returns without change when the
		/// coordinate lies outside z() to q() or equals the current one.
		/// </summary>
		public void DI(AWD.mIZ segment, double coordinate) {
			if (F == null) {
				return;
			}
			if (coordinate < z() || coordinate > q()) {
				return;
			}
			if (coordinate == segment.u) {
				return;
			}
			bool done = false;

			// For a smaller coordinate, the new place is found and the segment inserted first. The
			// walk then goes on from there to find the segment's old cell and pass it to F.e, so
			// that search does not restart from the head.
			if (coordinate < segment.u) {
				AG cell = F.Y;
				while (cell != null && !done) {
					AWD.mIZ current = (AWD.mIZ)cell.Y;
					if (current.u < coordinate) {
						cell = F.O(cell);
					} else if (current.u != coordinate) {
						segment.A(coordinate);
						F.O(segment, cell);
						done = true;
					} else if (current.F == segment.F) {
						done = true;
					} else {
						cell = F.O(cell);
					}
				}

				done = false;
				while (cell != null && !done) {
					if (cell.Y == segment) {
						F.e(cell);
						done = true;
					} else {
						cell = F.O(cell);
					}
				}
			} else {
				// For a larger coordinate, the old cell goes to F.e first. The walk then continues
				// from the cell F.e returns to find the new place, using the same pass-over and
				// duplicate rules as M.
				AG cell = F.Y;
				while (cell != null && !done) {
					if (cell.Y == segment) {
						F.e(cell);
						done = true;
					} else {
						cell = F.O(cell);
					}
				}

				done = false;
				while (cell != null && !done) {
					AWD.mIZ current = (AWD.mIZ)cell.Y;
					if (current.u < coordinate) {
						cell = F.O(cell);
					} else if (current.u != coordinate) {
						segment.A(coordinate);
						cell = F.O(segment, cell);
						done = true;
					} else if (current.F == segment.F) {
						done = true;
					} else {
						cell = F.O(cell);
					}
				}

				// No later coordinate was met, so the segment goes to the end.
				if (!done) {
					segment.A(coordinate);
					F.Add(segment);
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double c() {
			// NaN marks an absent or empty list; because NaN compares false with everything,
			// callers need double.IsNaN to detect it.
			if (F == null || F.d) {
				return double.NaN;
			}
			AWD.mIZ first = (AWD.mIZ) F.n;
			return first.u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f() {
			// Same NaN rule as c(), but reading entry F.F instead of F.n.
			if (F == null || F.d) {
				return double.NaN;
			}
			AWD.mIZ last = (AWD.mIZ) F.F;
			return last.u;
		}

		/// <summary>
		/// true selects slot 0 and false selects slot 1; a slot that was never created counts as 0.
		/// </summary>
		public int d(bool first) {
			int index;
			if (first) {
				index = 0;
			} else {
				index = 1;
			}
			if (bnl[index] == null) {
				return 0;
			} else {
				return bnl[index].S;
			}
		}

		/// <summary>
		/// Creates the slot list on first use and appends a new estimate; duplicates are allowed.
		/// The estimate is returned so the caller can set its O and B fields.
		/// </summary>
		public AWD.mIA TN(double coordinate, double length, bool first) {
			int index;
			if (first) {
				index = 0;
			} else {
				index = 1;
			}
			if (bnl[index] == null) {
				bnl[index] = new Al();
			}
			AWD.mIA estimate = new AWD.mIA(this, coordinate, length);
			bnl[index].Add(estimate);
			return estimate;
		}

		/// <summary>
		/// Removes from each slot the first estimate with exactly this coordinate, so at most two
		/// are removed in all. The break leaves the loop right after RemoveAt, so the cursor is not
		/// advanced past the removed entry.
		/// </summary>
		public void a(double coordinate) {
			for (int i = 0; i < 2; i++) {
				if (bnl[i] != null) {
					for (AV cursor = bnl[i].J(); cursor.S; cursor.R()) {
						AWD.mIA estimate = (AWD.mIA) cursor.m;
						if (coordinate == estimate.F) {
							bnl[i].RemoveAt(cursor);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns the slot list itself, which may be null; later changes to it are visible to the
		/// caller.
		/// </summary>
		public Al c(bool first) {
			int index;
			if (!first) {
				index = 1;
			} else {
				index = 0;
			}
			return bnl[index];
		}
		/// <summary>
		/// Estimate record: F is the coordinate that a(double) matches on and n the length; O and B
		/// are left for the caller to set.
		/// </summary>
		internal sealed class mIA {
			private readonly AWD owner;
			public double F;
			public double n;
			public ag O;
			public bool B;
			public mIA(AWD sweepline, double coordinate, double length) {
				owner = sweepline;
				F = coordinate;
				n = length;
			}

			public override string ToString() {
				return "c=" + F + "/l=" + n;
			}
		}
		/// <summary>
		/// Debug dump of one slot, or a notice when that slot was never created.
		/// </summary>
		public void a(bool first) {
			Rc.qL.g(898, 990).WriteLine("____DEBUG_printEstCoordsSpaceInfos()");
			int index;
			if (first) {
				index = 0;
			} else {
				index = 1;
			}
			if (bnl[index] == null) {
				Rc.qL.g(922, 966).WriteLine("  no estimated coords[" + index + "] available");
				return;
			}

			Rc.qL.g(248, 164).WriteLine("  estimated coords[" + index + "] = " + bnl[index]);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool d() {
			return flagged;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value) {
			flagged = value;
		}

		/// <summary>
		/// Segment record. H and r are fixed at construction, so changing the range means building
		/// a new record, as TN(mIZ, AQ, AQ) does; in this class the coordinate u is changed only
		/// through A.
		/// </summary>
		internal sealed class mIZ {
			public readonly DA F;
			public double u;
			public readonly double H;
			public readonly double r;
			public AE bno;
			private readonly AWD owner;
			public mIZ(AWD sweepline, DA edge, double coordinate, double from, double to) {
				owner = sweepline;
				F = edge;
				u = coordinate;
				// upperEnd is taken before from is overwritten, so both ends come from the
				// arguments as passed.
				double upperEnd = hN.J(from, to, 570, 'ɩ');
				from = Ru.K(from, to, 114, 51);
				to = upperEnd;
				H = from;
				r = to;
			}

			internal void A(double coordinate) {
				u = coordinate;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public AE a() {
				return bno;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(AE edge) {
				bno = edge;
			}

			public override string ToString() {
				return "[e=" + F + "; coord=" + u + "; from=" + H + "; to=" + r + "]";
			}
		}

		/// <summary>
		/// Empties the slot but keeps the list object, so a list obtained earlier from c(bool) is
		/// still the one in use.
		/// </summary>
		public void b(bool first) {
			int index;
			if (first) {
				index = 0;
			} else {
				index = 1;
			}
			if (bnl[index] != null) {
				bnl[index].Clear();
			}
		}

		/// <summary>
		/// Copies a segment into n with its range narrowed to this object's bounds. It needs u()
		/// &lt;= segment.u &lt;= w() and a range that overlaps z() to q() by more than a point;
		/// with z() = 0 and q() = 10, H = 10 and r = 15 is rejected.
		/// </summary>
		public void a(AWD.mIZ segment) {
			if (segment.u < u() || segment.u > w()) {
				return;
			}
			if (segment.r <= z() || segment.H >= q()) {
				return;
			}
			double from = hN.J(z(), segment.H, 442, 'ǩ');
			double to = Ru.K(q(), segment.r, 63, 126);
			AWD.mIZ copy = null;
			// ownsList records that this object created n; ND checks it before clearing.
			if (n == null) {
				n = new Al();
				copy = new AWD.mIZ(this, segment.F, segment.u, from, to);
				n.Add(copy);
				ownsList = true;
				return;
			}

			// Same ordered insertion and duplicate rule as M, applied to n.
			bool done = false;
			AG cell = n.Y;
			while (cell != null && !done) {
				double current = ((AWD.mIZ)cell.Y).u;
				if (current < segment.u) {
					cell = n.O(cell);
				} else if (current != segment.u) {
					copy = new AWD.mIZ(this, segment.F, segment.u, from, to);
					cell = n.O(copy, cell);
					done = true;
				} else if (((AWD.mIZ)cell.Y).F == segment.F) {
					done = true;
				} else {
					cell = n.O(cell);
				}
			}

			if (!done) {
				copy = new AWD.mIZ(this, segment.F, segment.u, from, to);
				n.Add(copy);
			}
		}

		/// <summary>
		/// Returns true when another edge has a segment in n at exactly this coordinate whose
		/// closed range H to r contains position. The walk stops at the first larger coordinate,
		/// relying on a(mIZ) having passed over smaller coordinates before each insert.
		/// </summary>
		public bool TN(double position, double coordinate, DA edge) {
			if (n == null) {
				return false;
			}
			bool stop = false;
			bool blocked = false;
			AV cursor = n.J();
			while (cursor.S && !stop) {
				AWD.mIZ segment = (AWD.mIZ) cursor.m;
				if (segment.u == coordinate && segment.F != edge) {
					if (position >= segment.H && position <= segment.r) {
						stop = true;
						blocked = true;
					}
				} else if (segment.u > coordinate) {
					stop = true;
				}

				cursor.R();
			}

			return blocked;
		}
		/// <summary>
		/// Clears n only when a(mIZ) created it here; a list set by other code is left untouched.
		/// </summary>
		public void ND() {
			if (n != null && ownsList) {
				n.Clear();
			}
		}

		/// <summary>
		/// Counts distinct coordinates among F's entries, but returns cachedCount whenever it is
		/// not -1.
		/// </summary>
		public int DI(Dx source, Dx target) {
			if (cachedCount != -1) {
				return cachedCount;
			}
			int count = 0;
			// Starting below z() lets the first entry count. After that an entry counts only if
			// its coordinate exceeds the last counted one, so coordinates 1, 1, 2, 5, 5 give 3.
			double last = z() - 1;
			// A missing list has no coordinates to count.
			if (F == null) {
				return count;
			}
			for (AV cursor = F.J(); cursor.S; cursor.R()) {
				AWD.mIZ segment = (AWD.mIZ) cursor.m;
				if (segment.u > last) {
					count++;
					last = segment.u;
				}
			}
			return count;
		}
	}
}
