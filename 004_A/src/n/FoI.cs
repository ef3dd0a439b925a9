/*
 * Decides where an item of a given size may go inside an optional container rectangle cid while
 * avoiding the obstacle rectangles in X, working on a grid scaled down by a step value. The
 * instance method i first computes this state from the item size: the region the item's center may
 * occupy and the obstacles grown by the item's size, both scaled by the static i. After that,
 * a(Ft) tests candidate points against the state, J reports a container the item cannot fit, and r
 * gives a size measure of the free region. These three read only what i stored, so i has to run
 * first.
 */
namespace n {
    
    
    internal sealed class FoI {
        
        public Fs cid;
        
        public Fo X;
        
        /// <summary>
        /// When true, which is the default, a(Ft) also requires points to lie inside the placement
        /// area; b() reads it and a(bool) sets it.
        /// </summary>
        private bool restrictToArea = true;
        
        /// <summary>
        /// Obstacles from X grown by the item's size and scaled outward; i appends to this list.
        /// </summary>
        private Fo blockedRegions;
        
        /// <summary>
        /// Scaled region of allowed item centers inside cid; stays null when cid is null or i has
        /// not run, and is set to null when the item fits in neither dimension.
        /// </summary>
        private Fs placementArea;
        
        public bool v;
        
        public bool b() {
            return this.restrictToArea;
        }
        
        public void a(bool c) {
            this.restrictToArea = c;
        }
        
        public FoI() {
            this.cid = null;
            this.X = new Fo();
            this.blockedRegions = new Fo();
            this.placementArea = null;
        }
        
        /// <summary>
        /// Shrinks the container by the item size, so any center inside the result keeps the whole
        /// item inside cid. For example, a container at (0,0) sized 100x50 and an item 20x10 give
        /// an area from (10,5) sized 80x40. If only one dimension fits, the other collapses to zero
        /// size through the container's middle.
        /// </summary>
        internal void i(Fs c, double d) {
            double halfWidth = (c.R / 2);
            double halfHeight = (c.Y / 2);
            if ((this.cid != null)) {
                bool widthFits = (c.R <= this.cid.R);
                bool heightFits = (c.Y <= this.cid.Y);
                if ((widthFits && heightFits)) {
                    Fs area = new Fs((this.cid.k + halfWidth), (this.cid.S + halfHeight), (this.cid.R - c.R), (this.cid.Y - c.Y));
                    this.placementArea = FoI.i(area, d, false);
                }
                else if (widthFits) {
                    Fs area = new Fs((this.cid.k + halfWidth), (this.cid.S + (this.cid.Y / 2)), (this.cid.R - c.R), 0);
                    this.placementArea = FoI.i(area, d, false);
                }
                else if (heightFits) {
                    Fs area = new Fs((this.cid.k + (this.cid.R / 2)), (this.cid.S + halfHeight), 0, (this.cid.Y - c.Y));
                    this.placementArea = FoI.i(area, d, false);
                }
                else {
                    // The item is larger than the container both ways, so there is no area and J()
                    // returns true.
                    this.placementArea = null;
                }
            }
            if ((this.X != null)) {
                // Grows each obstacle by half the item on every side, so any center outside the
                // grown rectangle keeps the item clear of that obstacle.
                for (Fc cursor = this.X.E(); cursor.g; cursor.x()) {
                    Fs obstacle = ((Fs)(cursor.S));
                    Fs enlarged = new Fs((obstacle.k - halfWidth), (obstacle.S - halfHeight), (obstacle.R + c.R), (obstacle.Y + c.Y));
                    this.blockedRegions.Add(FoI.i(enlarged, d, true));
                }
            }
        }
        
        /// <summary>
        /// Scales a rectangle down by d. With e true, 1 is added to the size, so scaled obstacles
        /// never lose coverage. With e false, 1 is subtracted and the result is kept at least 1:
        /// height 10 with d 2 floors to 5 and gives 4, while height 2 gives 0 and is raised to 1.
        /// </summary>
        internal static Fs i(Fs c, double d, bool e) {
            if ((c == null)) {
                return null;
            }
            if (e) {
                return new Fs(Bn.Fc(JP.F((c.G / d), 544, 520)), Bn.Fc(JP.F((c.F / d), 997, 973)), (Bn.Fc(xF.duR.i((((FJ)(c)).g / d), '\u018B', 492)) + 1), (Bn.Fc(xF.duR.i((c.B / d), '\u00BA', 221)) + 1));
            }
            return new Fs(Bn.Fc(xF.duR.i((c.G / d), '\u0383', 996)), Bn.Fc(xF.duR.i((c.F / d), '\u0178', 287)), System.Math.Max(1, (Bn.Fc(JP.F((((FJ)(c)).g / d), 73, 97)) - 1)), System.Math.Max(1, (Bn.Fc(System.Math.Floor((c.B / d))) - 1)));
        }
        
        internal bool J() {
            return ((this.cid != null) 
                        && (this.placementArea == null));
        }
        
        /// <summary>
        /// The measure is derived from the squared width plus the squared height of the scaled
        /// placement area; int.MaxValue stands for no area.
        /// </summary>
        internal int r() {
            if ((this.placementArea != null)) {
                return Bn.Fc(xF.duR.i(FGW.dVw.J(((this.placementArea.R * this.placementArea.R) + (this.placementArea.Y * this.placementArea.Y)), 664, '\u02F5'), 'X', 63));
            }
            return int.MaxValue;
        }
        
        /// <summary>
        /// Blocked regions are checked first and veto the point. The area test applies only when
        /// restriction is on and an area exists, so with no area every unblocked point passes.
        /// </summary>
        internal bool a(Ft c) {
            if ((this.blockedRegions != null)) {
                for (Fc cursor = this.blockedRegions.E(); cursor.g; cursor.x()) {
                    Fs region = ((Fs)(cursor.S));
                    if (FoI.ContainsPoint(region, c)) {
                        return false;
                    }
                }
            }
            if ((this.b() && (this.placementArea != null))) {
                return FoI.ContainsPoint(this.placementArea, c);
            }
            return true;
        }
        
        /// <summary>
        /// All four edges are inclusive, so a point on the border counts as inside.
        /// </summary>
        private static bool ContainsPoint(Fs region, Ft point) {
            return ((point.k >= region.G) 
                        && ((point.k - region.G) <= ((FJ)(region)).g) 
                        && (point.w >= region.F) 
                        && ((point.w - region.F) <= region.B));
        }
    }
}
