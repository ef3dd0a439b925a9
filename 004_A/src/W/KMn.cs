/*
 * Tracks where an item of a given size may be put on a grid of cells. J converts the container
 * rectangle cle into the allowed range of centre positions and each obstacle in w into a blocked
 * cell rectangle appended to u, both scaled by cellSize; a then tests a point against those
 * results. J therefore has to run before a reflects cle and w.
 */
namespace W {
    using System;
    sealed partial class KMn {
        public KT cle;
        public bool clf;
        KT allowedArea;
        bool restrictToAllowedArea = true;
        public bool b() {
            return this.restrictToAllowedArea;
        }
        public void a(bool restrict) {
            this.restrictToAllowedArea = restrict;
        }
        /// <summary>
        /// The allowed range keeps the whole size inside cle: it starts half the size in and is the
        /// size smaller, e.g. cle at 0,0 sized 100 by 80 with size 20 by 10 gives origin 10,5 sized
        /// 80 by 70. A dimension that does not fit collapses to zero at cle's middle; if neither
        /// fits, allowedArea becomes null. Without cle, allowedArea keeps its previous value.
        /// </summary>
        internal void J(KT size, double cellSize) {
            double halfWidth = ((KQ) size).J / 2;
            double halfHeight = ((KQ) size).R / 2;
            if (this.cle != null) {
                if (((KQ) size).J <= ((KQ) this.cle).J && ((KQ) size).R <= ((KQ) this.cle).R) {
                    KT area = new KT(this.cle.J + halfWidth, this.cle.R + halfHeight, ((KQ) this.cle).J - ((KQ) size).J, ((KQ) this.cle).R - ((KQ) size).R);
                    this.allowedArea = KMn.J(area, cellSize, false);
                }
                else if (((KQ) size).J <= ((KQ) this.cle).J) {
                    KT area = new KT(this.cle.J + halfWidth, this.cle.R + ((KQ) this.cle).R / 2, ((KQ) this.cle).J - ((KQ) size).J, 0);
                    this.allowedArea = KMn.J(area, cellSize, false);
                }
                else if (((KQ) size).R <= ((KQ) this.cle).R) {
                    KT area = new KT(this.cle.J + ((KQ) this.cle).J / 2, this.cle.R + halfHeight, 0, ((KQ) this.cle).R - ((KQ) size).R);
                    this.allowedArea = KMn.J(area, cellSize, false);
                }
                else {
                    this.allowedArea = null;
                }
            }
            // Each obstacle grows by half the size on every side, so a centre outside the result
            // keeps the item clear of it; results are appended to u, which J does not clear.
            if (this.w != null) {
                KB cursor = this.w.h();
                while (cursor.W) {
                    KT obstacle = (KT) cursor.l;
                    KT blocked = new KT(obstacle.J - halfWidth, obstacle.R - halfHeight, ((KQ) obstacle).J + ((KQ) size).J, ((KQ) obstacle).R + ((KQ) size).R);
                    this.u.Add(KMn.J(blocked, cellSize, true));
                    cursor.V();
                }
            }
        }
        /// <summary>
        /// Converts an area to cell units; null gives null. enlarge adds one cell to width and
        /// height, otherwise one is taken away with a floor of 1.
        /// </summary>
        internal static KT J(KT area, double cellSize, bool enlarge) {
            if (area != null) {
                return enlarge ? new KT((double) sf.Ce(Kwe.Oge.F(area.dy / cellSize, 889, 799)), (double) sf.Ce(Kwe.Oge.F(area.S / cellSize, 907, 1005)), (double) (sf.Ce(Kw.O(area.d / cellSize, 577, 553)) + 1), (double) (sf.Ce(Kw.O(area.f / cellSize, 835, 811)) + 1)) : new KT((double) sf.Ce(Kw.O(area.dy / cellSize, 892, 788)), (double) sf.Ce(Kw.O(area.S / cellSize, 119, 31)), (double) System.Math.Max(1, sf.Ce(Kwe.Oge.F(area.d / cellSize, 968, 942)) - 1), (double) System.Math.Max(1, sf.Ce(System.Math.Floor(area.f / cellSize)) - 1));
            }
            return null;
        }
        /// <summary>
        /// True when a container exists but the size fit in neither dimension.
        /// </summary>
        internal bool t() {
            return this.cle != null && this.allowedArea == null;
        }
        /// <summary>
        /// int.MaxValue without an allowed area, otherwise a value derived from the sum of its
        /// squared width and height.
        /// </summary>
        internal int q() {
            return this.allowedArea == null ? int.MaxValue : sf.Ce(Kw.O(KlY.W(((KQ) this.allowedArea).J * ((KQ) this.allowedArea).J + ((KQ) this.allowedArea).R * ((KQ) this.allowedArea).R, 56, 85), 461, 421));
        }
        /// <summary>
        /// A point in any blocked rectangle fails first; otherwise it passes when restriction is
        /// off or no allowed area exists, else it must lie in the allowed area.
        /// </summary>
        internal bool a(Ki point) {
            if (this.u != null) {
                KB cursor = this.u.h();
                while (cursor.W) {
                    KT blocked = (KT) cursor.l;
                    if (KMn.Contains(blocked, point)) {
                        return false;
                    }
                    cursor.V();
                }
            }
            return (!this.b() || this.allowedArea == null) ? true : KMn.Contains(this.allowedArea, point);
        }
        /// <summary>
        /// Points on any of the four edges count as inside.
        /// </summary>
        static bool Contains(KT area, Ki point) {
            return point.L >= area.dy && (point.L - area.dy <= area.d && (point.t >= area.S && point.t - area.S <= area.f));
        }
        public KMn() {
            this.cle = null;
            this.w = new KY();
            this.u = new KY();
            this.allowedArea = null;
        }
    }
}
