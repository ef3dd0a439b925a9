/*
 * Holds a point as three GWR values plus their id() results as doubles, all fixed at construction.
 * When ww.ig() is zero or less, all three are stored as their iU() results instead.
 */
namespace p
{
    internal sealed class GWZ
    {
        private readonly GWR x;
        private readonly GWR y;
        private readonly GWR w;
        /// <summary>
        /// Taken from the stored, possibly replaced values, so b(), c() and d() always match f(),
        /// e() and a().
        /// </summary>
        private readonly double xValue;
        private readonly double yValue;
        private readonly double wValue;

        public GWZ(GWR xx, GWR yy, GWR ww)
        {
            if (ww.ig() <= 0)
            {
                x = xx.iU();
                y = yy.iU();
                w = ww.iU();
            }
            else
            {
                x = xx;
                y = yy;
                w = ww;
            }
            xValue = x.id();
            yValue = y.id();
            wValue = w.id();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public GWR f() { return x; }

        [System.Runtime.CompilerServices.SpecialName]
        public GWR e() { return y; }

        [System.Runtime.CompilerServices.SpecialName]
        public GWR a() { return w; }

        [System.Runtime.CompilerServices.SpecialName]
        public double b() { return xValue; }

        [System.Runtime.CompilerServices.SpecialName]
        public double c() { return yValue; }

        [System.Runtime.CompilerServices.SpecialName]
        public double d() { return wValue; }

        public sealed override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            else if (obj is GWZ geoVect)
            {
                // Pairs each coordinate of this with the other's w through be, and the other's
                // coordinate with this w. The points are equal only when both bf results are 0;
                // the w values are never compared directly.
                var rx = x.be(geoVect.a()).bf(geoVect.f().be(w));
                var ry = y.be(geoVect.a()).bf(geoVect.e().be(w));
                if (rx == 0)
                {
                    return ry == 0;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Only the signs of x and y, which do not depend on the scale since w is positive, so
            // equal points hash alike.
            int result = x.ig();
            result = 31 * result + y.ig();
            return result;
        }

        public override string ToString()
        {
            return "X: " + x + " Y: " + y + " W: " + w;
        }
    }
}
