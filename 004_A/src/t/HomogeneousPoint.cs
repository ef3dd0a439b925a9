/*
 * Stores a point as three Yks values x, y and w, replacing all three with their LT results when
 * w.LS() is not positive. It also keeps double copies of each value, read once through LD at
 * construction. Equality combines x and y with the other point's w through WC and Wq instead of
 * comparing field by field, and the hash is built from the LS results of x and y.
 */
namespace T {
    sealed class HomogeneousPoint {
        
        private Yks x;
        
        private Yks y;
        
        private Yks w;
        
        private double xValue;
        
        private double yValue;
        
        private double wValue;
        
        /// <summary>
        /// One w.LS() test picks the branch for all three values together, so x, y and w are either
        /// all kept or all passed through LT.
        /// </summary>
        public HomogeneousPoint(Yks x, Yks y, Yks w) {
            if ((w.LS() > 0)) {
                this.x = x;
                this.y = y;
                this.w = w;
            }
            else {
                this.x = x.LT();
                this.y = y.LT();
                this.w = w.LT();
            }
            // The doubles are read from the stored values after the branch above, and no member
            // assigns these fields again.
            this.xValue = this.x.LD();
            this.yValue = this.y.LD();
            this.wValue = this.w.LD();
        }
        
        /// Возвращает X
        /// @return X
        [System.Runtime.CompilerServices.SpecialName()]
        public Yks GetX() {
            Yks result = this.x;
            return result;
        }
        
        /// Возвращает Y
        [System.Runtime.CompilerServices.SpecialName()]
        public Yks GetY() {
            Yks result = this.y;
            return result;
        }
        
        /// Возвращает W
        [System.Runtime.CompilerServices.SpecialName()]
        public Yks GetW() {
            Yks result = this.w;
            return result;
        }
        
        /// Возвращает x
        [System.Runtime.CompilerServices.SpecialName()]
        public double GetXValue() {
            double result = this.xValue;
            return result;
        }
        
        /// Возвращает y
        [System.Runtime.CompilerServices.SpecialName()]
        public double GetYValue() {
            double result = this.yValue;
            return result;
        }
        
        /// Возвращает w
        [System.Runtime.CompilerServices.SpecialName()]
        public double GetWValue() {
            double result = this.wValue;
            return result;
        }
        
        public sealed override bool Equals(object obj) {
            if ((obj != this)) {
                if ((obj is HomogeneousPoint)) {
                    HomogeneousPoint other = ((HomogeneousPoint)(obj));
                    // Two points match when, for x and then for y, this coordinate joined by WC
                    // with the other's w and compared by Wq against the other's coordinate joined
                    // by WC with this w gives 0. w is never compared on its own, and any object
                    // that is not a HomogeneousPoint, null included, gives false.
                    bool sameX = (this.x.WC(other.GetW()).Wq(other.GetX().WC(this.w)) == 0);
                    bool sameY = (this.y.WC(other.GetW()).Wq(other.GetY().WC(this.w)) == 0);
                    if ((sameX 
                                && sameY)) {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// This hashes only the signs of x and y, which do not depend on the scaling since w is
        /// positive, so points that Equals treats as the same hash alike.
        /// </summary>
        public override int GetHashCode() {
            int hash = this.x.LS();
            hash = ((31 * hash) 
                        + this.y.LS());
            return hash;
        }
        
        public override string ToString() {
            string text = (((((("X: " 
                        + this.x) 
                        + " Y: ") 
                        + this.y) 
                        + " W: ") 
                        + this.w));
            return text;
        }
    }
}
