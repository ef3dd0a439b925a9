/*
 * Holds the bookkeeping for placing segments in coordinate order. Ytc keeps list T of bVT segments
 * sorted ascending by coordinate, each tied to an edge and carrying an ordered extent clamped to
 * the owner's bounds. Callers insert with K, move an entry with mJ(segment, coord), and look up or
 * remove entries by edge, coordinate and the bound their extent touches. Ytc also keeps two
 * per-side lists of bfz estimates, and a second segment list w, filled by a(bVT), that answers
 * blocking queries through bp(position, coord, edge). Yti, Ytt and YtB are vE lookups that accept
 * only fU, YE or YtU keys; YtA and Ytq are comparers, and YtU is a record that is equal by id.
 */
using System.IO;

namespace T
{
	internal sealed class Yti : vE {
		private vU map;

		public Yti() {
			map = new vU();
		}

		/// <summary>
		/// Accepts only fU instances; any other object, including null, yields false.
		/// </summary>
		public override bool mS(object obj) {
			if (obj is fU) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns whatever map.mq yields for obj; entries reach map through M.
		/// </summary>
		public override object S(object obj) {
			return map.mq(obj);
		}

		public void M(fU n, object o) {
			map.R(n, o);
		}

		internal static void h<T0, T1>(T1 writer, T0 value, char code, int mask) where T0 : class where T1 : TextWriter {
			int counter = 0;
			char[] table = YfB.Z;
			byte[] bytes = YAJ.Ju;
			int state = 3;
			while (state != 9) {
				switch (state) {
				case 0:
				case 5:
					state = 4;
					break;
				case 1:
				case 6:
					writer.Write((string)(object)value);
					state = 9;
					break;
				case 2:
				case 4:
					state = 9;
					break;
				case 7:
					state = bytes[244] - bytes[323];
					break;
				case 8:
					YfB.Z[50] = (char)(YfB.Z[50] & mask & 179);
					state = (((mask ^ code) - 10 ^ counter) == 0) ? 1 : 0;
					break;
				default:
					counter = 0;
					state = table[28] - 16320;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Entries in T stay ascending by bVT.n, and two entries may share a coordinate only if their
	/// edges differ. Coordinates must lie in z()..q(), while extents are clamped to u()..w().
	/// </summary>
	internal sealed class Ytc : xm {
		/// <summary>
		/// Flag read and written through d() and e().
		/// </summary>
		private bool marked;
		/// <summary>
		/// Set when a(bVT) creates list w itself; P clears w only in that case.
		/// </summary>
		private bool ownsSegments;
		/// <summary>
		/// Starts at -1, which makes mJ(Yl, Yl) count the coordinates itself.
		/// </summary>
		private int segmentCount;

		public Ytc(double lower, double upper, double from, double to, bool flag) : base(lower, upper, from, to, flag) {
			segmentCount = -1;
			// Two estimate lists: index 0 serves minCoordEst == true, index 1 serves false;
			// bp(double, double, bool) creates each one when it is first needed.
			cok = new Yi[2];
		}

		/// <summary>
		/// Adds a segment for edge at coord, unless coord lies outside z()..q(); no error is raised
		/// in that case.
		/// </summary>
		public void K(YZ edge, double coord, double from, double to) {
			if (coord < z()) {
				return;
			}
			if (coord > q()) {
				return;
			}
			// from and to are put in order before clamping, so an extent given as 7,3 is handled
			// as 3..7 and then cut to u()..w().
			double min = Yts.J(from, to, 839, 'ͨ');
			to = YYY.bYn.c(from, to, 518, 561);
			from = min;
			if (from < u()) {
				from = u();
			}
			if (to > w()) {
				to = w();
			}
			// The first insertion creates the list; later ones walk it from the head node T.k.
			if (T == null) {
				T = new Yi();
				T.Add(new Ytc.bVT(edge, coord, from, to));
				return;
			}
			bool done = false;
			YN node = T.k;
			// Walks past smaller coordinates and inserts before the first larger one. It stops
			// without inserting when the same coordinate already holds this edge; ties with other
			// edges are stepped over, so the new entry lands after them.
			while (node != null && !done) {
				double current = ((Ytc.bVT)node.a).n;
				if (current < coord) {
					node = T.O(node);
				} else if (current != coord) {
					node = T.h(new Ytc.bVT(edge, coord, from, to), node);
					done = true;
				} else if (((Ytc.bVT)node.a).p == edge) {
					done = true;
				} else {
					node = T.O(node);
				}
			}
			// The end was reached, so the coordinate is the largest so far or ties only with other
			// edges, and the entry is appended.
			if (!done) {
				T.Add(new Ytc.bVT(edge, coord, from, to));
			}
		}

		public void X() {
			if (T != null) {
				YGm.G(903, 'ο').WriteLine(Di.b<object, object>("rp = ", this, 'Ȱ', 544));
				for (YB cursor = T.f(); cursor.X; cursor.v()) {
					ss.Hu.ap.k<string, TextWriter>(YGm.G(550, 'Ȟ'), Di.b<object, object>("  reg seg = ", (Ytc.bVT)cursor.h, '͆', 854), '%', 108);
				}
			}
		}

		/// <summary>
		/// Returns null rather than an empty cursor when no segment was ever added.
		/// </summary>
		public YB V() {
			if (T != null) {
				return T.f();
			}
			return null;
		}

		/// <summary>
		/// Removes at most one segment: the first at exactly coord whose extent starts at u()
		/// (atStart) or ends at w() (otherwise). Exact double equality means only extents clamped
		/// to, or given as, that bound match.
		/// </summary>
		public void mJ(double coord, bool atStart) {
			if (T != null) {
				double low = u();
				double high = w();
				bool removed = false;
				for (YB cursor = T.f(); cursor.X && !removed; cursor.v()) {
					Ytc.bVT segment = (Ytc.bVT)cursor.h;
					bool matches;
					if (!atStart) {
						matches = segment.K == high;
					} else {
						matches = segment.y == low;
					}
					if (matches && coord == segment.n) {
						T.RemoveAt(cursor);
						removed = true;
					}
				}
			}
		}

		/// <summary>
		/// Same removal as mJ(coord, atStart), but the segment's edge must also match.
		/// </summary>
		public void bp(YZ edge, double coord, bool atStart) {
			if (T != null) {
				double low = u();
				double high = w();
				bool removed = false;
				for (YB cursor = T.f(); cursor.X && !removed; cursor.v()) {
					Ytc.bVT segment = (Ytc.bVT)cursor.h;
					bool matches;
					if (!atStart) {
						matches = segment.K == high;
					} else {
						matches = segment.y == low;
					}
					if (matches && edge == segment.p && coord == segment.n) {
						T.RemoveAt(cursor);
						removed = true;
					}
				}
			}
		}

		/// <summary>
		/// Matches by reference, since bVT does not overload ==, so an equal-valued copy is not
		/// removed.
		/// </summary>
		public void b(Ytc.bVT segment) {
			if (T != null) {
				bool removed = false;
				for (YB cursor = T.f(); cursor.X && !removed; cursor.v()) {
					Ytc.bVT current = (Ytc.bVT)cursor.h;
					if (current == segment) {
						T.RemoveAt(cursor);
						removed = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first segment in coordinate order for edge whose extent touches the chosen
		/// bound, or null.
		/// </summary>
		public Ytc.bVT mJ(YZ edge, bool atStart) {
			if (T != null) {
				Ytc.bVT found = null;
				double low = u();
				double high = w();
				bool done = false;
				for (YB cursor = T.f(); cursor.X && !done; cursor.v()) {
					Ytc.bVT segment = (Ytc.bVT)cursor.h;
					bool matches;
					if (!atStart) {
						matches = segment.K == high;
					} else {
						matches = segment.y == low;
					}
					if (matches && edge == segment.p) {
						found = segment;
						done = true;
					}
				}
				return found;
			}
			return null;
		}

		/// <summary>
		/// The loop never breaks and keeps overwriting found, so this returns the last segment for
		/// edge in coordinate order, or null.
		/// </summary>
		public Ytc.bVT a(YZ edge) {
			if (T != null) {
				Ytc.bVT found = null;
				u();
				w();
				for (YB cursor = T.f(); cursor.X; cursor.v()) {
					Ytc.bVT segment = (Ytc.bVT)cursor.h;
					if (edge != segment.p) {
						continue;
					}
					found = segment;
				}
				return found;
			}
			return null;
		}

		public void bp(Ytc.bVT segment, Yp firstRegion, Yp secondRegion) {
			if (T != null) {
				double min;
				double max;
				// yz picks which region field spans the new extent: r when false, K when true.
				if (!yz) {
					min = Yts.J(firstRegion.r, secondRegion.r, 580, 'ɫ');
					max = YYY.bYn.c(firstRegion.r, secondRegion.r, 612, 595);
				} else {
					min = Yts.J(firstRegion.K, secondRegion.K, 998, 'ω');
					max = YYY.bYn.c(firstRegion.K, secondRegion.K, 335, 376);
				}
				// Limits the new extent to u()..w(), as K does on insertion.
				min = YYY.bYn.c(min, u(), 634, 589);
				max = Yts.J(max, w(), 494, 'ǁ');
				// The replacement keeps the edge and coordinate, but s is not copied, so it starts
				// null. Only the node holding this exact segment is changed, and nothing happens
				// if it is absent.
				Ytc.bVT replacement = new Ytc.bVT(segment.p, segment.n, min, max);
				for (YN node = T.k; node != null; node = T.O(node)) {
					if (node.a != segment) {
						continue;
					}
					node.a = replacement;
					break;
				}
			}
		}

		/// <summary>
		/// Moves segment to coord while keeping T sorted; a coord outside z()..q() or equal to the
		/// current one changes nothing.
		/// </summary>
		public void mJ(Ytc.bVT segment, double coord) {
			if (T == null) {
				return;
			}
			if (coord < z() || coord > q()) {
				return;
			}
			if (coord == segment.n) {
				return;
			}
			bool done = false;
			// Moving down: insert at the new place first, then remove the old entry further on.
			// If another entry with the same edge and coordinate exists, that one stands and only
			// the old entry is dropped.
			if (coord < segment.n) {
				YN node = T.k;
				while (node != null && !done) {
					double current = ((Ytc.bVT)node.a).n;
					if (current < coord) {
						node = T.O(node);
					} else if (current != coord) {
						segment.r(coord);
						T.h(segment, node);
						done = true;
					} else if (((Ytc.bVT)node.a).p == segment.p) {
						done = true;
					} else {
						node = T.O(node);
					}
				}
				// The search resumes from the insertion point. Because the target lies below the
				// old coordinate, the old entry is further on; it is found by reference, since
				// segment.n has already changed.
				done = false;
				while (node != null && !done) {
					Ytc.bVT other = (Ytc.bVT)node.a;
					if (other != segment) {
						node = T.O(node);
					} else {
						T.l(node);
						done = true;
					}
				}
			} else {
				// Moving up: the old entry is unlinked first, and the search for the new place
				// carries on forward from there.
				YN node = T.k;
				while (node != null && !done) {
					if (node.a != segment) {
						node = T.O(node);
					} else {
						T.l(node);
						done = true;
					}
				}
				done = false;
				while (node != null && !done) {
					double current = ((Ytc.bVT)node.a).n;
					if (current < coord) {
						node = T.O(node);
					} else if (current != coord) {
						segment.r(coord);
						node = T.h(segment, node);
						done = true;
					} else if (((Ytc.bVT)node.a).p == segment.p) {
						done = true;
					} else {
						node = T.O(node);
					}
				}
				// Nothing at or above coord with another edge follows, so the segment goes to the
				// end.
				if (!done) {
					segment.r(coord);
					T.Add(segment);
				}
			}
		}

		/// <summary>
		/// Coordinate of the segment held in T.r, or NaN when there is no list or T.T is set; f()
		/// does the same with T.a.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public double c() {
			if (T != null && !T.T) {
				Ytc.bVT segment = (Ytc.bVT)T.r;
				return segment.n;
			}
			return double.NaN;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double f() {
			if (T != null && !T.T) {
				Ytc.bVT segment = (Ytc.bVT)T.a;
				return segment.n;
			}
			return double.NaN;
		}

		/// <summary>
		/// Estimate count for one side, 0 when that list was never created.
		/// </summary>
		public int d(bool minCoordEst) {
			int index = minCoordEst ? 0 : 1;
			return cok[index] != null ? cok[index].X : 0;
		}

		/// <summary>
		/// Appends a new estimate and returns it so the caller can fill its p and f fields.
		/// </summary>
		public Ytc.bfz bp(double coord, double length, bool minCoordEst) {
			int index = minCoordEst ? 0 : 1;
			if (cok[index] == null) {
				cok[index] = new Yi();
			}
			Ytc.bfz estimate = new Ytc.bfz(coord, length);
			cok[index].Add(estimate);
			return estimate;
		}

		/// <summary>
		/// In each of the two lists, drops only the first estimate whose h equals coord exactly;
		/// the cursor advances only while nothing has been removed.
		/// </summary>
		public void a(double coord) {
			for (int index = 0; index < 2; index++) {
				if (cok[index] == null) {
					continue;
				}
				for (YB cursor = cok[index].f(); cursor.X; ) {
					Ytc.bfz estimate = (Ytc.bfz)cursor.h;
					if (coord != estimate.h) {
						cursor.v();
					} else {
						cok[index].RemoveAt(cursor);
						break;
					}
				}
			}
		}

		/// <summary>
		/// May return null when no estimate was added for that side.
		/// </summary>
		public Yi c(bool minCoordEst) {
			int index = minCoordEst ? 0 : 1;
			return cok[index];
		}

		public void a(bool minCoordEst) {
			ss.Hu.ap.k<string, TextWriter>(YGm.G(700, 'ʄ'), "____DEBUG_printEstCoordsSpaceInfos()", '·', 254);
			int index = minCoordEst ? 0 : 1;
			if (cok[index] == null) {
				ss.Hu.ap.k<string, TextWriter>(YGm.G(185, '\u0081'), YfE.g<object, object, object>("  no estimated coords[", index, "] available", 334, 363), 'Ȝ', 597);
				return;
			}
			TextWriter writer = YGm.G(175, '\u0097');
			writer.WriteLine(string.Concat(new object[] { "  estimated coords[", index, "] = ", cok[index] }));
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public bool d() {
			return marked;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void e(bool value) {
			marked = value;
		}

		/// <summary>
		/// Empties the list but keeps the list object, so d() then returns 0.
		/// </summary>
		public void b(bool minCoordEst) {
			int index = minCoordEst ? 0 : 1;
			if (cok[index] != null) {
				cok[index].Clear();
			}
		}

		/// <summary>
		/// Copies segment into w only if its coordinate lies in u()..w() and its extent strictly
		/// overlaps z()..q(); an extent ending exactly at z() is rejected. The copy's extent is cut
		/// to z()..q(), and insertion follows the same ordering and duplicate rule as K.
		/// </summary>
		public void a(Ytc.bVT segment) {
			if (segment.n < u()) {
				return;
			}
			if (segment.n > w()) {
				return;
			}
			if (segment.K <= z()) {
				return;
			}
			if (segment.y >= q()) {
				return;
			}
			double from = YYY.bYn.c(z(), segment.y, 19, 36);
			double to = Yts.J(q(), segment.K, 6, ')');
			if (w == null) {
				w = new Yi();
				w.Add(new Ytc.bVT(segment.p, segment.n, from, to));
				ownsSegments = true;
				return;
			}
			bool done = false;
			YN node = w.k;
			while (node != null && !done) {
				double current = ((Ytc.bVT)node.a).n;
				if (current < segment.n) {
					node = w.O(node);
				} else if (current != segment.n) {
					node = w.h(new Ytc.bVT(segment.p, segment.n, from, to), node);
					done = true;
				} else if (((Ytc.bVT)node.a).p == segment.p) {
					done = true;
				} else {
					node = w.O(node);
				}
			}
			if (!done) {
				w.Add(new Ytc.bVT(segment.p, segment.n, from, to));
			}
		}

		/// <summary>
		/// Reports whether another edge's segment in w at exactly coord covers position, with both
		/// ends inclusive. Example: a segment at 5 spanning 2..6 blocks position 6 but not 6.1. The
		/// scan stops at the first larger coordinate because w is sorted.
		/// </summary>
		public bool bp(double position, double coord, YZ edge) {
			if (w == null) {
				return false;
			}
			bool done = false;
			bool blocked = false;
			for (YB cursor = w.f(); cursor.X && !done; cursor.v()) {
				Ytc.bVT segment = (Ytc.bVT)cursor.h;
				if (segment.n == coord && segment.p != edge) {
					if (position >= segment.y && position <= segment.K) {
						done = true;
						blocked = true;
					}
				} else if (segment.n > coord) {
					done = true;
				}
			}
			return blocked;
		}

		public void P() {
			if (w != null) {
				if (ownsSegments) {
					w.Clear();
				}
			}
		}

		/// <summary>
		/// Counts distinct coordinates by walking the sorted list and counting each rise above the
		/// last value seen, starting just below z(). Example: coordinates 2, 2, 5 give 2.
		/// </summary>
		public int mJ(Yl first, Yl second) {
			if (T == null) {
				return 0;
			}
			if (segmentCount == -1) {
				int count = 0;
				double last = z() - 1d;
				for (YB cursor = T.f(); cursor.X; cursor.v()) {
					Ytc.bVT segment = (Ytc.bVT)cursor.h;
					if (segment.n > last) {
						count++;
						last = segment.n;
					}
				}
				return count;
			}
			return segmentCount;
		}

		/// <summary>
		/// Coordinate estimate: h is the coordinate and q the length; p and f are left for the
		/// caller to set.
		/// </summary>
		internal sealed class bfz {
			public double h;
			public double q;
			public fU p;
			public bool f;

			internal bfz(double coord, double length) {
				h = coord;
				q = length;
			}

			public override string ToString() {
				return OJ.m(new object[] { "c=", h, "/l=", q }, 680, 656);
			}
		}

		/// <summary>
		/// Segment entry: p is the edge and n the coordinate, and the constructor orders the extent
		/// so that y does not exceed K.
		/// </summary>
		internal sealed class bVT {
			public readonly YZ p;
			public double n;
			public readonly double y;
			public readonly double K;
			public YE s;

			internal bVT(YZ edge, double coord, double from, double to) {
				p = edge;
				n = coord;
				double max = YYY.bYn.c(from, to, 166, 145);
				y = Yts.J(from, to, 195, 'ì');
				K = max;
			}

			/// <summary>
			/// Changes only n, so the owning list can fall out of order unless the entry is
			/// repositioned, as mJ(segment, coord) does.
			/// </summary>
			internal void r(double coord) {
				n = coord;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public YE a() {
				return s;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public void a(YE value) {
				s = value;
			}

			public override string ToString() {
				return OJ.m(new object[] { "[e=", p, "; coord=", n, "; from=", y, "; to=", K, "]" }, 64, 120);
			}

			internal static string h<T0, T1, T2>(T2 format, T0 first, T1 second, char code, short mask) where T2 : class {
				object result = null;
				int pass = 0;
				while (true) {
					if (((mask ^ code) - 13 ^ pass) == 0) {
						result = string.Format((string)(object)format, (object)first, (object)second);
					} else {
						result = null;
					}
					pass++;
					int check = code * code;
					check = code + check;
					if (check % 2 == 0) {
						return (string)result;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same lookup pattern as Yti, but only YE keys are accepted.
	/// </summary>
	internal sealed class Ytt : vE {
		private vU map;

		public Ytt() {
			map = new vU();
		}

		public override bool mS(object obj) {
			if (obj is YE) {
				return true;
			}
			return false;
		}

		public override object S(object obj) {
			return map.mq(obj);
		}

		public void r(YE n, object o) {
			map.R(n, o);
		}
	}

	internal sealed class YtA : System.Collections.IComparer {
		private Yp region;

		public YtA(Yp fr) {
			this.region = fr;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(Yp value) {
			region = value;
		}

		/// <summary>
		/// Nulls sort first. Otherwise each xc gets a distance: Yts.U of s() minus region.r when
		/// aa() holds, or of r() minus region.K otherwise. Results sort ascending, so with region.r
		/// at 10 and s() at 13, the value 3 is passed to Yts.U.
		/// </summary>
		public int Compare(object o1, object o2) {
			xc segA = (xc)o1;
			xc segB = (xc)o2;
			if (segA == null && segB == null) {
				return 0;
			}
			if (segA == null) {
				return -1;
			}
			if (segB == null) {
				return 1;
			}
			double d1;
			if (segA.aa()) {
				d1 = Yts.U(segA.s() - region.r, 581, 'ɪ');
			} else {
				d1 = Yts.U(segA.r() - region.K, 230, 'É');
			}
			double d2;
			if (segB.aa()) {
				d2 = Yts.U(segB.s() - region.r, 620, 'Ƀ');
			} else {
				d2 = Yts.U(segB.r() - region.K, 478, 'Ǳ');
			}
			if (d1 < d2) {
				return -1;
			}
			if (d1 > d2) {
				return 1;
			}
			return 0;
		}
	}

	internal sealed class Ytq : System.Collections.IComparer {
		private fU owner;

		private Yl provider;

		public Ytq(fU n, Yl c) {
			this.owner = n;
			provider = c;
		}

		/// <summary>
		/// Orders edges ascending by the f value of the xs.xo taken from the sizes that provider
		/// returns for each edge's node opposite owner; ties give 0.
		/// </summary>
		public int Compare(object r1, object r2) {
			YZ e1 = (YZ)r1;
			YZ e2 = (YZ)r2;

			fU succ1 = e1.M(this.owner);
			fU succ2 = e2.M(this.owner);

			xs.xG sizes1 = (xs.xG)provider.S(succ1);
			xs.xG sizes2 = (xs.xG)provider.S(succ2);

			double y1 = ((xs.xo)sizes1.e()).f;
			double y2 = ((xs.xo)sizes2.e()).f;

			if (y1 < y2) {
				return -1;
			} else if (y1 > y2) {
				return 1;
			} else {
				return 0;
			}
		}
	}

	internal sealed partial class YtU {
		private double position;

		private double lower;

		private double upper;

		private sbyte type;

		private long id;

		private object content;

		/// <summary>
		/// Arguments map in order to position, lower and upper, then type and id; both lists start
		/// empty.
		/// </summary>
		public YtU(double up, double lo, double bty, sbyte t, long i) {
			this.position = up;
			this.lower = lo;
			this.upper = bty;
			this.type = t;
			this.id = i;
			coo = new Yi();
			H = new Yi();
		}

		/// <summary>
		/// Equality rests on id alone, so records with different positions but the same id are
		/// equal.
		/// </summary>
		public override bool Equals(object obj) {
			return (obj is YtU)
				? ((YtU)obj).id == id
				: false;
		}

		/// <summary>
		/// Folds the 64-bit id by XOR of its high and low halves; for example, high half 1 and low
		/// half 2 give 3.
		/// </summary>
		public override int GetHashCode() {
			return (int)(id ^ (long)((ulong)id >> 32));
		}

		/// <summary>
		/// Adds sl to coo when add is true, otherwise to H.
		/// </summary>
		public void gT(bool add, YtU sl) {
			if (add) {
				coo.Add(sl);
			} else {
				H.Add(sl);
			}
		}

		public void gT(bool add, xc sl) {
			if (add) {
				coo.Add(sl);
			} else {
				H.Add(sl);
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public object c() {
			return content;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(object e) {
			content = e;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return position;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return lower;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double f() {
			return upper;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public sbyte a() {
			return type;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public long e() {
			return id;
		}

		/// <summary>
		/// A type of 8 prints as OPEN; every other value prints as CLOSE.
		/// </summary>
		public override string ToString() {
			return OJ.m(new object[] {
				(type == 8) ? "OPEN;" : "CLOSE;",
				position, ";[", lower,
				"..", upper,
				"];#", id }, 228, 220);
		}
	}

	internal sealed class YtB : vE {
		private vU map;

		internal static char[] K;

		public YtB() {
			map = new vU();
		}

		/// <summary>
		/// Accepts only YtU instances; since YtU equality uses id, map keys behave by id.
		/// </summary>
		public override bool mS(object obj) {
			if (obj is YtU) {
				return true;
			}
			return false;
		}

		public override object S(object obj) {
			return map.mq(obj);
		}

		public void G(YtU n, object o) {
			map.R(n, o);
		}
	}
}
