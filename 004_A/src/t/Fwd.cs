/*
 * Turns region r and obstacle rectangles C into grid cells for a node of a given size, then tests
 * points against them. G(size, gridSize) must run first: it sets gridArea and appends enlarged
 * obstacles to J. a(point) fails inside any J rectangle, and while checkArea is set also outside
 * an existing gridArea.
 */
using System;

namespace t {
	sealed partial class Fwd {
		public FC r;
		public bool cey;
		FC gridArea;
		bool checkArea = true;
		public bool b() { return checkArea; }
		public void a(bool value) { checkArea = value; }

		public Fwd() {
			C = new Fw();
			J = new Fw();
		}
		
		internal void G(FC size, double gridSize) {
			double halfWidth = ((Fe)size).G / 2d, halfHeight = size.N / 2d;
			if (r != null) {
				// If the node is wider than r, the allowed region collapses to a vertical line at
				// r's center; if taller, to a horizontal line at r's center; if both, no position
				// fits and gridArea becomes null.
				if (((Fe)size).G <= ((Fe)r).G) {
					if (size.N <= r.N) {
						// Shrinking r by half the node on each side keeps a centred node inside: r
						// at 0,0 sized 100×50 with a 20×10 node gives 10,5 sized 80×40.
						var inner = new FC(r.b_ + halfWidth, r.c_ + halfHeight, ((Fe)r).G - ((Fe)size).G, r.N - size.N);
						gridArea = m(inner, gridSize, false);
					} else {
						var horizontal = new FC(r.b_ + halfWidth, r.c_ + r.N / 2d, ((Fe)r).G - ((Fe)size).G, 0d);
						gridArea = m(horizontal, gridSize, false);
					}
				} else if (size.N <= r.N) {
					var vertical = new FC(r.b_ + ((Fe)r).G / 2d, r.c_ + halfHeight, 0d, r.N - size.N);
					gridArea = m(vertical, gridSize, false);
				} else gridArea = null;
			}
			if (C != null) for (var cursor = C.X(); cursor.V; cursor.l()) {
				var obstacle = (FC)cursor.d;
				// Each obstacle grows by half the node on every side so one point test covers
				// overlap; J is appended to on each call, not cleared.
				var enlarged = new FC(obstacle.b_ - halfWidth, obstacle.c_ - halfHeight, ((Fe)obstacle).G + ((Fe)size).G, obstacle.N + size.N);
				J.Add(m(enlarged, gridSize, true));
			}
		}
		
		internal static FC m(FC rect, double gridSize, bool enlarge) {
			if (rect != null) {
				if (enlarge) return new FC(
					ru.vx(FQt.i(rect.V / gridSize, 51, 3)),
					ru.vx(FQt.i(rect.O / gridSize, 100, 84)),
					ru.vx(MP.KH.I(rect.e / gridSize, 613, 'ɲ')) + 1,
					ru.vx(MP.KH.I(((Fe)rect).C / gridSize, 192, '×')) + 1
				);
				// The plain form subtracts one cell from width and height with a floor of 1, while
				// the enlarged form adds one; a height of 45 on grid 10 floors to 4, then 3.
				return new FC(
					ru.vx(MP.KH.I(rect.V / gridSize, 963, 'ϔ')),
					ru.vx(MP.KH.I(rect.O / gridSize, 966, 'ϑ')),
					Math.Max(1, ru.vx(FQt.i(rect.e / gridSize, 239, 223)) - 1),
					Math.Max(1, ru.vx(Math.Floor(((Fe)rect).C / gridSize)) - 1)
				);
			}
			return null;
		}
		
		internal bool G() { return r != null && gridArea == null; }
		
		internal int q() {
			if (gridArea != null) return ru.vx(MP.KH.I(Ft.b(((Fe)gridArea).G * ((Fe)gridArea).G + gridArea.N * gridArea.N, 49, 39), 263, 'Đ'));
			return int.MaxValue;
		}
		
		internal bool a(FY point) {
			if (J != null) for (var cursor = J.X(); cursor.V; cursor.l()) {
				var obstacle = (FC)cursor.d;
				if (Contains(obstacle, point)) return false;
			}
			if (b() && gridArea != null) return Contains(gridArea, point);
			return true;
		}
		/// <summary>
		/// Inclusive on every edge, so a point on a border counts as inside.
		/// </summary>
		static bool Contains(FC rect, FY point) { return point.bf >= rect.V && point.bf - rect.V <= rect.e && point.bi >= rect.O && point.bi - rect.O <= ((Fe)rect).C; }
	}
}
