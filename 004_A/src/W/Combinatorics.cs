/*
 * KnT keeps a list V of Obz segments in ascending order of their coordinate t, where each segment
 * records an edge and an extent from W to L. The methods add, move, reshape and remove entries in
 * V by scanning it cell by cell, and each insert relies on that ordering holding beforehand. A
 * second sorted list S holds copies of outside segments cut down to the z()..q() range and is
 * searched for overlaps. Two extra lists, chosen by a bool, collect Oba estimates. KnJ orders eK
 * items by their distance from a reference point, and KnQ orders Kz items by a value looked up for
 * the node at their other end.
 */
using System;
using System.Collections;
using System.IO;


#pragma warning disable 1591

namespace W {
	
	internal sealed class KnT : wc {
		/// <summary>
		/// countCache starts at -1, which makes HY(Kg, Kg) count afresh. G has two slots: slot 0 is
		/// used when a caller passes true and slot 1 when it passes false.
		/// </summary>
		public KnT(double first, double second, double third, double fourth, bool flag) : 
				base(first, second, third, fourth, flag) {
			countCache = - 1;
			G = new KY[2];
		}
		
		private bool marked = false;
		
		/// <summary>
		/// This is set only when a(Obz) creates S, and K() clears S only while it is set.
		/// </summary>
		private bool ownsSegments = false;
		
		private int countCache;
		
		/// <summary>
		/// A coordinate outside z()..q() is ignored. Otherwise the extent is clipped to u()..w()
		/// and the segment is stored in V in order of t. No second segment is added when the same
		/// edge already has one at that coordinate.
		/// </summary>
		public void E(Kz edge, double coord, double from, double to) {
			if (coord < z()) {
				return;
			}
			if (coord > q()) {
				return;
			}
			// The helper results become the new from and to before clipping, so the caller may
			// pass the ends in either order.
			double lower = ni.YK.C(from, to, 127, 104);
			to = Qf.aI.m(from, to, 'Ğ', 368);
			from = lower;
			if (from < u()) {
				from = u();
			}
			if (to > w()) {
				to = w();
			}
			Obz segment = null;
			if (V == null) {
				V = new KY();
				segment = new Obz(edge, coord, from, to);
				V.Add(segment);
				return;
			}
			// Cells with a smaller t are skipped, as are cells with an equal t but another edge.
			// The first cell with a larger t takes the new segment through V.s. For example, with
			// t values 1, 3, 3 for edges a, b: adding c at 3 falls through to the append below,
			// adding b at 3 stops without change, and adding at 2 lands at the first 3.
			bool done = false;
			Kw cell = V.y;
			while (cell != null && !done) {
				double current = ((Obz) cell.w).t;
				if (current < coord) {
					cell = V.D(cell);
				} else if (current != coord) {
					segment = new Obz(edge, coord, from, to);
					cell = V.s((object) segment, cell);
					done = true;
				} else if ((object) ((Obz) cell.w).x == (object) edge) {
					done = true;
				} else {
					cell = V.D(cell);
				}
			}
			if (!done) {
				segment = new Obz(edge, coord, from, to);
				V.Add(segment);
			}
		}
		
		/// <summary>
		/// Debug dump that prints this object and then every segment in V on its own line.
		/// </summary>
		public void L() {
			if (V == null) {
				return;
			}
			KXB.y(655, 'ˑ').WriteLine(KlJ.r<object, object>("rp = ", this, 660, 'ˉ'));
			for (KB cursor = V.h(); cursor.W; cursor.V()) {
				Kfr.k<string, TextWriter>(KXB.y(388, 'ǚ'), KlJ.r<object, object>("  reg seg = ", (Obz) cursor.l
						, 504, 'ƥ'), 472, 'Ƅ');
			}
		}
		
		public KB I() {
			if (V != null) {
				return V.h();
			}
			return null;
		}
		
		/// <summary>
		/// Removes at most one segment, the first with t equal to coord whose W equals u() (when
		/// atLowerEnd) or whose L equals w() (otherwise). The tests use exact double equality, so
		/// ends that were clipped in E match.
		/// </summary>
		public void HY(double coord, bool atLowerEnd) {
			if (V == null) {
				return;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			KB cursor = V.h();
			while (cursor.W && !removed) {
				Obz segment = (Obz) cursor.l;
				bool atBorder = atLowerEnd ? segment.W == lower : segment.L == upper;
				if (atBorder && coord == segment.t) {
					V.RemoveAt(cursor);
					removed = true;
				}
				cursor.V();
			}
		}
		
		/// <summary>
		/// Same as HY(double, bool), but the segment must also belong to the given edge, compared
		/// by reference.
		/// </summary>
		public void nW(Kz edge, double coord, bool atLowerEnd) {
			if (V == null) {
				return;
			}
			double lower = u();
			double upper = w();
			bool removed = false;
			KB cursor = V.h();
			while (cursor.W && !removed) {
				Obz segment = (Obz) cursor.l;
				bool atBorder = atLowerEnd ? segment.W == lower : segment.L == upper;
				if (atBorder && (object) edge == (object) segment.x && coord == segment.t) {
					V.RemoveAt(cursor);
					removed = true;
				}
				cursor.V();
			}
		}
		
		/// <summary>
		/// Removes the first cell that holds this exact object. Equal field values in a different
		/// Obz do not match.
		/// </summary>
		public void b(Obz segment) {
			if (V == null) {
				return;
			}
			bool removed = false;
			KB cursor = V.h();
			while (cursor.W && !removed) {
				Obz current = (Obz) cursor.l;
				if ((object) current == (object) segment) {
					V.RemoveAt(cursor);
					removed = true;
				}
				cursor.V();
			}
		}
		
		/// <summary>
		/// Returns the first segment of the edge that touches the chosen border, or null.
		/// </summary>
		public Obz HY(Kz edge, bool atLowerEnd) {
			if (V == null) {
				return null;
			}
			Obz result = null;
			double lower = u();
			double upper = w();
			bool found = false;
			KB cursor = V.h();
			while (cursor.W && !found) {
				Obz segment = (Obz) cursor.l;
				bool atBorder = atLowerEnd ? segment.W == lower : segment.L == upper;
				if (atBorder && (object) edge == (object) segment.x) {
					result = segment;
					found = true;
				}
				cursor.V();
			}
			return result;
		}
		
		/// <summary>
		/// The whole list is scanned, so when an edge has several segments the one with the largest
		/// t is returned.
		/// </summary>
		public Obz a(Kz edge) {
			if (V == null) {
				return null;
			}
			Obz result = null;
			u();
			w();
			KB cursor = V.h();
			while (cursor.W) {
				Obz segment = (Obz) cursor.l;
				if ((object) edge == (object) segment.x) {
					result = segment;
				}
				cursor.V();
			}
			return result;
		}
		
		/// <summary>
		/// The extent comes from the t values of start and end when aaq is set, and from their L
		/// values otherwise. It is then bounded by u() and w(). The edge and coordinate are kept,
		/// and the new object takes the old one's cell, so the order in V is unchanged.
		/// </summary>
		public void nW(Obz segment, Ki start, Ki end) {
			if (V == null) {
				return;
			}
			double from;
			double to;
			if (aaq) {
				from = ni.YK.C(start.t, end.t, 820, 803);
				to = Qf.aI.m(start.t, end.t, '̂', 876);
			} else {
				from = ni.YK.C(start.L, end.L, 109, 122);
				to = Qf.aI.m(start.L, end.L, 'Ŝ', 306);
			}
			from = Qf.aI.m(from, u(), 'ľ', 336);
			to = ni.YK.C(to, w(), 369, 358);
			// The replacement starts with A unset, so a value attached to the old segment through
			// a(Kr) is not carried over.
			Obz replacement = new Obz(segment.x, segment.t, from, to);
			bool replaced = false;
			Kw cell = V.y;
			while (cell != null && !replaced) {
				if (cell.w == (object) segment) {
					cell.w = replacement;
					replaced = true;
				} else {
					cell = V.D(cell);
				}
			}
		}
		
		/// <summary>
		/// Moves a segment already in V to a new coordinate and keeps the order by t. A coordinate
		/// outside z()..q(), or equal to the current one, leaves V as it is.
		/// </summary>
		public void HY(Obz segment, double coord) {
			if (V == null) {
				return;
			}
			if (coord < z()) {
				return;
			}
			if (coord > q()) {
				return;
			}
			if (coord == segment.t) {
				return;
			}
			bool done = false;
			Kw cell;
			// Moving toward lower coordinates: insert the segment at its new sorted place first,
			// then drop the later cell that still holds the segment. The insertion comes earlier
			// in the list, so the scan for the old cell starts from there.
			if (coord < segment.t) {
				cell = V.y;
				while (cell != null && !done) {
					double current = ((Obz) cell.w).t;
					if (current < coord) {
						cell = V.D(cell);
					} else if (current != coord) {
						// If a cell of the same edge is found first at coord, nothing is inserted
						// and the loop below only removes the moved segment.
						segment.J(coord);
						V.s((object) segment, cell);
						done = true;
					} else if ((object) ((Obz) cell.w).x == (object) segment.x) {
						done = true;
					} else {
						cell = V.D(cell);
					}
				}
				// The old cell comes after the insertion point and is found by reference.
				done = false;
				while (cell != null && !done) {
					Obz other = (Obz) cell.w;
					if ((object) other != (object) segment) {
						cell = V.D(cell);
					} else {
						V.U(cell);
						done = true;
					}
				}
				return;
			}
			// Moving toward higher coordinates: the segment is taken out of V first, so the scan
			// for its new place cannot stop on the segment itself.
			cell = V.y;
			while (cell != null && !done) {
				Obz other = (Obz) cell.w;
				if ((object) other != (object) segment) {
					cell = V.D(cell);
				} else {
					V.U(cell);
					done = true;
				}
			}
			done = false;
			// The scan goes on from cell instead of the head. Every cell passed so far had a t no
			// larger than the old coordinate, and so smaller than coord.
			while (cell != null && !done) {
				double current = ((Obz) cell.w).t;
				if (current < coord) {
					cell = V.D(cell);
				} else if (current != coord) {
					segment.J(coord);
					cell = V.s((object) segment, cell);
					done = true;
				} else if ((object) ((Obz) cell.w).x == (object) segment.x) {
					done = true;
				} else {
					cell = V.D(cell);
				}
			}
			// No larger t was found, so the segment goes to the end; J runs first so the stored t
			// matches its place.
			if (!done) {
				segment.J(coord);
				V.Add(segment);
			}
		}
		
		/// <summary>
		/// NaN stands for "no segments", so callers must test with double.IsNaN rather than ==.
		/// </summary>
		public double c() {
			if (V == null || V.h) {
				return double.NaN;
			}
			Obz segment = (Obz) V.R;
			return segment.t;
		}
		
		public double f() {
			if (V == null || V.h) {
				return double.NaN;
			}
			Obz segment = (Obz) V.J;
			return segment.t;
		}
		
		/// <summary>
		/// Returns 0 while the chosen estimate list has not been created.
		/// </summary>
		public int d(bool first) {
			int index = first ? 0 : 1;
			if (G[index] != null) {
				return G[index].W;
			}
			return 0;
		}
		
		/// <summary>
		/// Creates the chosen list on first use, then appends and returns the new estimate so the
		/// caller can fill in w and cls.
		/// </summary>
		public Oba nW(double coord, double length, bool first) {
			int index = first ? 0 : 1;
			if (G[index] == null) {
				G[index] = new KY();
			}
			Oba estimate = new Oba(coord, length);
			G[index].Add(estimate);
			return estimate;
		}
		
		/// <summary>
		/// In each of the two lists, only the first estimate whose W equals coord exactly is
		/// removed.
		/// </summary>
		public void a(double coord) {
			for (int index = 0; index < 2; index++) {
				if (G[index] == null) {
					continue;
				}
				KB cursor = G[index].h();
				while (cursor.W) {
					Oba estimate = (Oba) cursor.l;
					if (coord == estimate.W) {
						G[index].RemoveAt(cursor);
						break;
					}
					cursor.V();
				}
			}
		}
		
		/// <summary>
		/// May return null if nothing was ever added for that side.
		/// </summary>
		public KY c(bool first) {
			int index = first ? 0 : 1;
			return G[index];
		}
		
		/// <summary>
		/// A segment of an edge at coordinate t that spans W..L. Only t can change, through J,
		/// which is why the moving code calls J before re-inserting.
		/// </summary>
		internal sealed class Obz {
			public readonly Kz x;
			
			public double t;
			
			public readonly double W;
			
			public readonly double L;
			
			public Kr A = null;
			
			internal Obz(Kz edge, double coord, double from, double to) {
				x = edge;
				t = coord;
				// W takes the ni.YK.C result and L the Qf.aI.m result, each computed from both
				// ends, so the order of the arguments does not affect the stored pair.
				double upper = Qf.aI.m(from, to, 'ɣ', 525);
				W = ni.YK.C(from, to, 881, 870);
				L = upper;
			}
			
			internal void J(double coord) {
				t = coord;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Kr a() {
				return A;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(Kr value) {
				A = value;
			}
			
			public override string ToString() {
				System.Object[] parts = new System.Object[9];
				parts[0] = "[e=";
				parts[1] = x;
				parts[2] = "; coord=";
				parts[3] = t;
				parts[4] = "; from=";
				parts[5] = W;
				parts[6] = "; to=";
				parts[7] = L;
				parts[8] = "]";
				return nu.Q(parts, 'Î', 138);
			}
		}
		
		/// <summary>
		/// An estimated coordinate W with a length N. The fields w and cls are left for callers to
		/// set.
		/// </summary>
		internal sealed class Oba {
			public double W;
			
			public double N;
			
			public sH w;
			
			public bool cls;
			
			internal Oba(double coord, double length) {
				W = coord;
				N = length;
			}
			
			public override string ToString() {
				System.Object[] parts = new System.Object[4];
				parts[0] = "c=";
				parts[1] = W;
				parts[2] = "/l=";
				parts[3] = N;
				return nu.Q(parts, 'ƭ', 489);
			}
		}
		
		/// <summary>
		/// Debug output: it prints the chosen estimate list, or a line saying it is absent.
		/// </summary>
		public void a(bool first) {
			Kfr.k<string, TextWriter>(KXB.y(592, 'Ȏ'), "____DEBUG_printEstCoordsSpaceInfos()", 3, '_');
			int index = first ? 0 : 1;
			if (G[index] != null) {
				System.IO.TextWriter writer = KXB.y(268, 'Œ');
				System.Object[] parts = new System.Object[4];
				parts[0] = "  estimated coords[";
				parts[1] = index;
				parts[2] = "] = ";
				parts[3] = G[index];
				writer.WriteLine(string.Concat(parts));
				return;
			}
			Kfr.k<string, TextWriter>(KXB.y(79, '\u0011'), Hz.Xf.a<object, object, object>("  no estimated coords[", index, "] available", 219, '§'), 918, 'ϊ')
					;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool d() {
			return marked;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value) {
			marked = value;
		}
		
		public void b(bool first) {
			int index = first ? 0 : 1;
			if (G[index] != null) {
				G[index].Clear();
			}
		}
		
		/// <summary>
		/// Only segments with t inside u()..w() whose W..L range overlaps z()..q() are kept. The
		/// extent is cut to that window, and the copy goes into S in order of t, with the same
		/// duplicate rule as E.
		/// </summary>
		public void a(Obz segment) {
			if (segment.t < u()) {
				return;
			}
			if (segment.t > w()) {
				return;
			}
			if (segment.L <= z()) {
				return;
			}
			if (segment.W >= q()) {
				return;
			}
			double from = Qf.aI.m(z(), segment.W, 'Į', 320);
			double to = ni.YK.C(q(), segment.L, 507, 492);
			Obz clipped = null;
			if (S == null) {
				S = new KY();
				clipped = new Obz(segment.x, segment.t, from, to);
				S.Add(clipped);
				ownsSegments = true;
				return;
			}
			bool done = false;
			Kw cell = S.y;
			while (cell != null && !done) {
				double current = ((Obz) cell.w).t;
				if (current < segment.t) {
					cell = S.D(cell);
				} else if (current != segment.t) {
					clipped = new Obz(segment.x, segment.t, from, to);
					cell = S.s((object) clipped, cell);
					done = true;
				} else if ((object) ((Obz) cell.w).x == (object) segment.x) {
					done = true;
				} else {
					cell = S.D(cell);
				}
			}
			if (!done) {
				clipped = new Obz(segment.x, segment.t, from, to);
				S.Add(clipped);
			}
		}
		
		/// <summary>
		/// Reports whether position lies within W..L of a segment in S at exactly coord that
		/// belongs to a different edge; both ends count.
		/// </summary>
		public bool nW(double position, double coord, Kz edge) {
			if (S == null) {
				return false;
			}
			bool stop = false;
			bool found = false;
			KB cursor = S.h();
			while (cursor.W && !stop) {
				Obz segment = (Obz) cursor.l;
				// Because S is sorted by t, the scan stops at the first t above coord. For
				// example, with position 5 and a segment from 3 to 5 at coord, the search returns
				// true.
				if (segment.t != coord || (object) segment.x == (object) edge) {
					if (segment.t > coord) {
						stop = true;
					}
				} else if (position >= segment.W && position <= segment.L) {
					stop = true;
					found = true;
				}
				cursor.V();
			}
			return found;
		}
		
		/// <summary>
		/// Clears S only if this object created it.
		/// </summary>
		public void K() {
			if (S != null && ownsSegments) {
				S.Clear();
			}
		}
		
		/// <summary>
		/// Counts the distinct t values in V, which works because V is sorted: a segment is counted
		/// only when its t is above the last one counted. For example, t values 2, 2 and 5 give 2.
		/// The two arguments are not read.
		/// </summary>
		public int HY(Kg first, Kg second) {
			if (countCache != - 1) {
				return countCache;
			}
			int count = 0;
			// Starting below z() counts the first segment, since E and the moving code keep every
			// t at or above z().
			double last = z() - 1d;
			if (V == null) {
				return count;
			}
			KB cursor = V.h();
			while (cursor.W) {
				Obz segment = (Obz) cursor.l;
				if (segment.t > last) {
					count++;
					last = segment.t;
				}
				cursor.V();
			}
			return count;
		}
	}
	/// <summary>
	/// Orders eK items by a distance from the reference point, smallest first. a(Ki) lets one
	/// comparer be reused for another reference.
	/// </summary>
	internal sealed class KnJ : IComparer {
		private Ki reference;
		
		public KnJ(Ki point) {
			reference = point;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Ki point) {
			reference = point;
		}
		
		public int Compare(object x, object y) {
			eK first = (eK) x;
			eK second = (eK) y;
			// A null item sorts before any non-null one, and two nulls compare as equal.
			if (first == null && second == null) {
				return 0;
			}
			if (first == null) {
				return - 1;
			}
			if (second == null) {
				return 1;
			}
			// When aa() is false, the item's r() is compared with the reference's t. When it is
			// true, s() is compared with L. Both results go through KlY.W before being compared.
			double firstDistance;
			if (!first.aa()) {
				firstDistance = KlY.W(first.r() - reference.t, 579, 557);
			} else {
				firstDistance = KlY.W(first.s() - reference.L, 984, 950);
			}
			double secondDistance;
			if (!second.aa()) {
				secondDistance = KlY.W(second.r() - reference.t, 864, 782);
			} else {
				secondDistance = KlY.W(second.s() - reference.L, 328, 294);
			}
			if (firstDistance < secondDistance) {
				return - 1;
			}
			if (firstDistance > secondDistance) {
				return 1;
			}
			return 0;
		}
	}
	/// <summary>
	/// Orders Kz items by the value i stored in the cell map for the node at each item's other end
	/// from the anchor.
	/// </summary>
	internal sealed class KnQ : IComparer {
		private sH node;
		
		private Kg cells;
		
		public KnQ(sH anchor, Kg cellMap) {
			node = anchor;
			cells = cellMap;
		}
		
		public int Compare(object x, object y) {
			Kz first = (Kz) x;
			Kz second = (Kz) y;
			sH firstOpposite = first.g(node);
			sH secondOpposite = second.g(node);
			// The casts assume every opposite node has an ez.XS entry whose e() is an ez.Xb.
			// Otherwise the comparison throws.
			ez.XS firstCell = (ez.XS) cells.D(firstOpposite);
			ez.XS secondCell = (ez.XS) cells.D(secondOpposite);
			double firstValue = ((ez.Xb) firstCell.e()).i;
			double secondValue = ((ez.Xb) secondCell.e()).i;
			if (firstValue < secondValue) {
				return - 1;
			}
			if (firstValue > secondValue) {
				return 1;
			}
			return 0;
		}
	}
}
