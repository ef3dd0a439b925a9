/*
 * Fills each pair of points with evenly spaced intermediate points, one per step length and at
 * least one; a pair whose d is below 0.0001 gets none.
 */
using System;

namespace A { 
    internal class RNC :
        LNC
    {
        public RNC()
        {
        }

        protected override void F(MBE points, SO.BO start, SO.BO end, bool turnBefore, bool turnAfter)
        {
            var forward = start.S(end);
            var dx = end.aj - start.aj;
            var d = SO.BO.S(start.ak, end.ak, forward);

            if (!(Math.Abs(d) < 0.0001))
            {
                // Example: dx 0, start.aj 100 and |d| 0.5 give dd 50; with step 25 that makes 2
                // points, at one and two thirds of d.
                var dd = Math.Abs(dx) + (start.aj + dx / 2) * Math.Abs(d);
                var dc = Math.Max(1, MAC.S(Math.Floor(dd / K())));
                
				var dxS = dx / (dc + 1);
				var dS = d / (dc + 1);
                var dxP = start.aj;
                var dP = start.ak;
				var dd1 = 0;
                while (dd1 < dc)
                {
                    dxP += dxS;
                    dP += dS;
                    points.M((object)SO.BO.P(dxP, dP));
                    dd1++;
                }
            }
        }
    }
}
