/*
 * Tracks placement and bookkeeping for one node: a centre position, a fixed size, a list of ISB
 * items, a running cost, a mark and a floor for y. The bounding KZ and centre SZ are built on
 * first request and dropped whenever x or y changes, so readers see the current position. O closes
 * one round by moving cost into previousCost and clearing cost and the mark, after which M
 * accumulates into the fresh cost. The static G tests two instances for rectangle overlap.
 */
using System;
using Y;
using A;
using IL;
using I;
using Collections;
namespace A {
    class YWB : IZ {
        /// <summary>
        /// Cost and previousCost start at Double.MaxValue and the floor at Double.MinValue, so the
        /// first y set through G(double) is taken unless it is MinValue itself.
        /// </summary>
        internal YWB(DBC node, bool flag, SZ location, double width, double height) {
            this.node = node;
            this.width = width;
            this.height = height;
            x = location.P;
            y = location.U;
            this.flag = flag;
            items = new ZCB();
            cost = System.Double.MaxValue;
            previousCost = System.Double.MaxValue;
            lowerBound = System.Double.MinValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual DBC D() {
            return node;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double S() {
            return previousCost;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double U() {
            return cost;
        }

        public virtual void M(double amount) {
            cost += amount;
        }

        /// <summary>
        /// S then reads the total of the round just ended, while U reads the new one.
        /// </summary>
        public virtual void O() {
            previousCost = cost;
            cost = 0;
            marked = false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool G() {
            return marked;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(bool value) {
            marked = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double R() {
            return lowerBound;
        }

        /// <summary>
        /// The floor only ever rises, and if it rises above y then y is pushed up to it. Bounds and
        /// centre are cleared when y moves, so cached values follow the new y.
        /// </summary>
        public virtual void P(double value) {
            if (lowerBound < value) {
                lowerBound = value;
                if (y < value) {
                    bounds = null;
                    center = null;
                    y = value;
                }
            }
        }

        internal virtual void G(ISB item) {
            items.K(item);
        }

        internal virtual void F() {
            items.Clear();
        }

        public virtual int K() {
            return items.Count;
        }

        public virtual ISB G(int index) {
            return (ISB)items.PB(index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual SZ M() {
            if (center == null) {
                center = new SZ(x, y);
            }
            return center;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double I() {
            return y;
        }

        /// <summary>
        /// A value at or below the floor is ignored and y stays put; unlike P(double), this never
        /// raises the floor.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(double value) {
            if (lowerBound < value) {
                bounds = null;
                center = null;
                y = value;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double P() {
            return x;
        }

        /// <summary>
        /// x has no floor, so any value is taken and both caches are cleared.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void I(double value) {
            bounds = null;
            center = null;
            x = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool H() {
            return flag;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double L() {
            return height;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double W() {
            return width;
        }

        /// <summary>
        /// The corner is the centre minus half the size: x = 10, y = 20, width 4 and height 6 give
        /// a rectangle at (8, 17) of size 4 by 6.
        /// </summary>
        public virtual KZ Z {
            get {
                if (bounds == null) {
                    bounds = new KZ(x - (width / 2), y - (height / 2), width, height);
                }
                return bounds;
            }

        }

        /// <summary>
        /// Both axes must overlap, and strict comparisons mean boxes that only touch do not count.
        /// For example, a first box with left 0 and width 4 against a second with left 4 fails 0 +
        /// 4 &gt; 4 and returns false.
        /// </summary>
        public static bool G(YWB first, YWB second) {
            double firstLeft = first.P() - first.W() / 2;
            double firstTop = first.I() - first.L() / 2;
            double secondLeft = second.P() - second.W() / 2;
            double secondTop = second.I() - second.L() / 2;
            if (firstLeft + first.W() > secondLeft) {
                if (!(firstLeft < secondLeft + second.W())) {
                    return false;
                }
                if (firstTop + first.L() > secondTop) {
                    return firstTop < secondTop + second.L();
                }
            }
            return false;
        }

        private readonly DBC node;

        private readonly bool flag;

        private readonly double width;

        private readonly double height;

        private KZ bounds;

        private double x;

        private double y;

        private SZ center;

        private ZCB items;

        private double cost;

        private bool marked;

        /// <summary>
        /// Changed only through P(double), which never lowers it.
        /// </summary>
        private double lowerBound;

        private double previousCost;
    }
}
