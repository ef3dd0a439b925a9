/*
 * Computes a placement point from an FQE, a side index from 0 to 3 and an inverted flag. AE and IE
 * each give an offset from the midpoint of the bounds along one axis. VE adds both offsets to that
 * midpoint to build an RY.
 */
using System;

namespace A
{
    /// <summary>
    /// A placement strategy that places centered on one side
    /// </summary>
    internal class RFS : VLS
    {
        #region start.section.fields
        /// <summary>
        /// Side index. Only 0 to 3 are handled; any other value makes AE and IE, and therefore VE,
        /// throw.
        /// </summary>
        protected int side;
        /// <summary>
        /// Selects the second switch table. For AE the two tables differ only on sides 0 and 2, and
        /// for IE only on sides 1 and 3.
        /// </summary>
        protected bool inverted;
        protected FQE bounds;
        #endregion

        public RFS( FQE bounds ,  int side ,  bool inverted )
        {
            this.bounds = bounds;
            this.side = side;
            this.inverted = inverted;
        }

        /// <summary>
        /// Starts half of bounds.F to one side of the midpoint, then shifts by width or height. For
        /// example, with F=10, side 0, not inverted and width 2, the result is -5 + 2 = -3.
        /// </summary>
        public override double AE( double width ,  double height )
        {
            if ( this.inverted ) {
                switch ( this.side ) {
                    case 0 :
                        return bounds.F * 0.5 - width;
                    case 3 :
                        return bounds.F * - 0.5 - height;
                    case 1 :
                        return bounds.F * 0.5 + height;
                    case 2 :
                        return bounds.F * - 0.5 + width;
                }
            } else {
                switch ( this.side ) {
                    case 0 :
                        return bounds.F * - 0.5 + width;
                    case 1 :
                        return bounds.F * 0.5 + height;
                    case 2 :
                        return bounds.F * 0.5 - width;
                    case 3 :
                        return bounds.F * - 0.5 - height;
                }
            }
            // Reached only when side is outside 0 to 3.
            throw new Exception( "Cannot be!" );
        }

        /// <summary>
        /// Uses the same scheme as AE, but on bounds.V. With V=6, side 0 and height 1, the result
        /// is -3 - 1 = -4 in either mode.
        /// </summary>
        public override double IE( double width ,  double height )
        {
            if ( this.inverted ) {
                switch ( this.side ) {
                    case 0 :
                        return bounds.V * - 0.5 - height;
                    case 1 :
                        return bounds.V * + 0.5 - width;
                    case 2 :
                        return bounds.V * + 0.5 + height;
                    case 3 :
                        return bounds.V * - 0.5 + width;
                }
            } else {
                switch ( this.side ) {
                    case 0 :
                        return bounds.V * - 0.5 - height;
                    case 1 :
                        return bounds.V * - 0.5 + width;
                    case 2 :
                        return bounds.V * + 0.5 + height;
                    case 3 :
                        return bounds.V * + 0.5 - width;
                }
            }
            throw new Exception( "Cannot be!" );
        }

        public override RY VE( double width ,  double height )
        {
            // With R=K=0, F=10, V=6 and the offsets above, the point is (5 - 3, 3 - 4) = (2, -1).
            return new RY( bounds.R + bounds.F * 0.5 + AE( width ,  height ) ,  bounds.K + bounds.V * 0.5 + IE(
                                                                                     width ,
                                                                                     height ) );
        }
    }
}
