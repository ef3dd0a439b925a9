/*
 * Maps a step-wise distance and offset, such as those eWB produces through dc and dn, to
 * coordinates around the rectangle H for one of four directions y, with bsw selecting the mirrored
 * variant. hS and hz give coordinates relative to the rectangle's center, using half of H.O for x
 * and half of H.m for y. hx shifts them by the center (H.q + 0.5·H.O, H.C + 0.5·H.m) into absolute
 * coordinates. For example, direction 0 unmirrored with H.O = 40, H.m = 20, distance 10 and offset
 * 5 gives (−10, −15) relative to the center.
 */
namespace m {
    
    
    /// <summary>
    ///  Provides bend coordinates relative to the center of a rectangle for one
    ///  of four directions, optionally mirrored.
    /// </summary>
    internal sealed class eWC : eWB {
        
        protected int y;
        
        protected bool bsw;
        
        protected DW H;
        
        /// <summary>
        /// direction is expected in 0..3; any other value makes both hS and hz throw.
        /// </summary>
        public eWC(DW bounds, int direction, bool flipped) {
            H = bounds;
            y = direction;
            bsw = flipped;
        }
        
        /// <summary>
        ///  the x-coordinate relative to the center of the rectangle
        /// </summary>
        public override double hS(double distance, double offset) {
            // Mirroring changes only the x-coordinate for directions 0 and 2 and only the
            // y-coordinate for directions 1 and 3; the other coordinate matches the unmirrored
            // case.
            if (bsw) {
                switch (y) {
                    case 0:
                        return ((0.5 * H.O) - distance);
                    case 1:
                        return ((0.5 * H.O) + offset);
                    case 2:
                        return ((-0.5 * H.O) + distance);
                    case 3:
                        return ((-0.5 * H.O) - offset);
                }
            }
            else {
                switch (y) {
                    case 0:
                        return ((-0.5 * H.O) + distance);
                    case 1:
                        return ((0.5 * H.O) + offset);
                    case 2:
                        return ((0.5 * H.O) - distance);
                    case 3:
                        return ((-0.5 * H.O) - offset);
                }
            }
            throw new System.Exception("Cannot be!");
        }
        
        /// <summary>
        ///  the y-coordinate relative to the center of the rectangle
        /// </summary>
        public override double hz(double distance, double offset) {
            if (bsw) {
                switch (y) {
                    case 0:
                        return ((-0.5 * H.m) - offset);
                    case 1:
                        return ((0.5 * H.m) - distance);
                    case 2:
                        return ((0.5 * H.m) + offset);
                    case 3:
                        return ((-0.5 * H.m) + distance);
                }
            }
            else {
                switch (y) {
                    case 0:
                        return ((-0.5 * H.m) - offset);
                    case 1:
                        return ((-0.5 * H.m) + distance);
                    case 2:
                        return ((0.5 * H.m) + offset);
                    case 3:
                        return ((0.5 * H.m) - distance);
                }
            }
            throw new System.Exception("Cannot be!");
        }
        
        /// <summary>
        /// Only hx adds the center shift; hc in eWB combines hS and hz without it, so its points
        /// stay relative to the center.
        /// </summary>
        public override ex hx(double distance, double offset) {
            return new ex((H.q + (0.5 * H.O)) + hS(distance, offset), (H.C 
                            + (0.5 * H.m)) + hz(distance, offset));
        }
    }
}
