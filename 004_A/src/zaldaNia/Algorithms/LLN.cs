/*
 * Holds a point as three Lgh components, with the third being the one LLB.K fills with its value
 * d, and caches a double for each one through Qu. The constructor may pass all three components
 * through QY, and Equals compares points across different third components, so instances built
 * from different numbers can still be equal.
 */
namespace zaldaNia.Algorithms
{
    internal sealed class LLN
    {
        private readonly Lgh nx;
        private readonly Lgh ny;
        private readonly Lgh nz;

        private readonly double u1;
        private readonly double v1;
        private readonly double w1;


        public LLN(Lgh x, Lgh y, Lgh z)
        {
            // When Qn of the third component is zero or less, all three components go through QY
            // together, not only the third, so x and y change along with it.
            if (z.Qn() <= 0)
            {
                nx = x.QY();
                ny = y.QY();
                nz = z.QY();
            }
            else
            {
                nx = x;
                ny = y;
                nz = z;
            }

            // Taken after the branch above, so the cached doubles follow the stored components
            // rather than the arguments.
            u1 = nx.Qu();
            v1 = ny.Qu();
            w1 = nz.Qu();
        }

        public Lgh f()
        {
            return nx;
        }

        public Lgh e()
        {
            return ny;
        }

        public Lgh a()
        {
            return nz;
        }

        public double b()
        {
            return u1;
        }

        public double c()
        {
            return v1;
        }

        public double d()
        {
            return w1;
        }

        public override bool Equals(object obj)
        {
            if ((object) this == obj)
            {
                return true;
            }

            if (obj is LLN)
            {
                LLN n = (LLN) obj;
                // Each coordinate is paired through nV with the other point's third component, the
                // two pairings are compared with nM, and both results must be 0, so points stored
                // at different scales can be equal.
                return nx.nV(n.a()).nM(n.f().nV(nz)) == 0 && ny.nV(n.a()).nM(n.e().nV(nz)) == 0;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes only the signs of x and y, which do not depend on the scale since the weight is
            // positive, so equal points such as (2,4,2) and (1,2,1) hash alike.
            int result;
            unchecked
            {
                result = nx.Qn();
                result = 31*result + ny.Qn();
                return result;
            }
        }

        public override string ToString()
        {
            return "X: " + nx + " Y: " + ny + " W: " + nz;
        }
    }
}
