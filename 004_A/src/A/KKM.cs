/*
 * Mutable three-component vector of doubles implementing LBM, with in-place arithmetic, lengths,
 * distances, a dot product and tolerant comparison. Every operation reads other vectors through
 * their V, J and Q accessors, so any RBM can be mixed in.
 */
namespace A
{
    using System;

    internal sealed class KKM : LBM
    {
        private double x;
        private double y;
        private double z;

        public KKM()
        {
        }

        /// <summary>
        /// Copies the three components of other at construction; later changes to other are not
        /// seen.
        /// </summary>
        public KKM(RBM other) : this(other.V(), other.J(), other.Q())
        {
        }

        public KKM(double x, double y, double z)
        {
            this.SG(x);
            this.GG(y);
            this.MG(z);
        }

        public void P()
        {
            this.x = 0;
            this.y = 0;
            this.z = 0;
        }

        public double W()
        {
            return System.Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
        }

        /// <summary>
        /// Writes this minus other into result and returns it; each component is computed and
        /// stored in turn, so result may be this vector.
        /// </summary>
        public LBM U(RBM other, LBM result)
        {
            result.SG(this.x - other.V());
            result.GG(this.y - other.J());
            result.MG(this.z - other.Q());
            return result;
        }
        /// <summary>
        /// Euclidean distance to other; F gives the same value without the square root, which is
        /// cheaper when distances are only compared.
        /// </summary>
        public double H(RBM other)
        {
            return System.Math.Sqrt(((this.x - other.V()) * (this.x - other.V()) + (this.y - other.J()) * (this.y - other.J())) + (this.z - other.Q()) * (this.z - other.Q()));
        }
        public double F(RBM other)
        {
            return ((this.x - other.V()) * (this.x - other.V()) + (this.y - other.J()) * (this.y - other.J())) + (this.z - other.Q()) * (this.z - other.Q());
        }
        /// <summary>
        /// A null other is ignored, leaving the vector unchanged.
        /// </summary>
        public void D(RBM other)
        {
            if (other == null)
            {
                return ;
            }
            this.x += other.V();
            this.y += other.J();
            this.z += other.Q();
        }
        public void K(double dx, double dy, double dz)
        {
            this.x += dx;
            this.y += dy;
            this.z += dz;
        }
        /// <summary>
        /// Adds other scaled by factor; for example, (1, 0, 0) plus (0, 2, 0) times 0.5 gives (1,
        /// 1, 0).
        /// </summary>
        public void Z(RBM other, double factor)
        {
            this.x += other.V() * factor;
            this.y += other.J() * factor;
            this.z += other.Q() * factor;
        }
        public double I(RBM other)
        {
            return this.x * other.V() + this.y * other.J() + this.z * other.Q();
        }
        public void IG(double factor)
        {
            this.x *= factor;
            this.y *= factor;
            this.z *= factor;
        }
        /// <summary>
        /// Exact comparison with 0, unlike the 1e-05 tolerance used by S.
        /// </summary>
        public bool O()
        {
            return this.x == 0 && this.y == 0 && this.z == 0;
        }
        public void R()
        {
            this.L(1);
        }
        /// <summary>
        /// Rescales to the given length while keeping the direction: (3, 4, 0) with length 10 gives
        /// scale 2 and (6, 8, 0). A zero vector stays zero, and a negative length reverses the
        /// vector.
        /// </summary>
        public void L(double length)
        {
            double current = this.W();
            if (current == 0)
            {
                return ;
            }
            double scale = length / current;

            this.x *= scale;
            this.y *= scale;
            this.z *= scale;
        }

        public double V()
        {
            return this.x;
        }

        public void SG(double value)
        {
            this.x = value;
        }

        public double J()
        {
            return this.y;
        }

        public void GG(double value)
        {
            this.y = value;
        }

        public double Q()
        {
            return this.z;
        }

        public void MG(double value)
        {
            this.z = value;
        }

        public void TG(double x, double y, double z)
        {
            this.SG(x);
            this.GG(y);
            this.MG(z);
        }

        public override string ToString()
        {
            return "Point3F{x=" + this.x + ", y=" + this.y + ", z=" + this.z + '}';
        }

        /// <summary>
        /// Tolerant equality checked per component, not by distance: (0, 0, 0) and (0.00001,
        /// 0.00001, 0.00001) compare equal although they are about 1.7e-05 apart.
        /// </summary>
        public bool S(RBM other)
        {
            if (System.Math.Abs(other.V() - this.x) > 1e-05)
            {
                return false;
            }
            if (System.Math.Abs(other.J() - this.y) > 1e-05)
            {
                return false;
            }
            return System.Math.Abs(other.Q() - this.z) <= 1e-05;
        }

        /// <summary>
        /// Static form of the same per-component tolerance check, for two arbitrary RBM values.
        /// </summary>
        public static bool S(RBM first, RBM second)
        {
            if (System.Math.Abs(second.V() - first.V()) > 1e-05)
            {
                return false;
            }
            if (System.Math.Abs(second.J() - first.J()) > 1e-05)
            {
                return false;
            }
            return System.Math.Abs(second.Q() - first.Q()) <= 1e-05;
        }
    }
}
