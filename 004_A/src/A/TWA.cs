namespace A
{
    using System.Collections;
    using ArrayList = ArrayList2;
    using zaldaNia.jalsaTro.Algorithms;
    using zaldaNia.jalsaTro.Geometry;
    using zaldaNia.jalsaTro.Algorithms.heaps.order;

    internal abstract class TWA : JWA
    {
        protected double aei;
        protected double aej = 10d;
        protected double aek = 20d;

        protected double U;
        protected double M;
        protected double I;
        protected double W = 10d;
        protected double V;
        /// <summary>
        /// Slot cursors: each holds the coordinate that the next UR or SR call returns.
        /// </summary>
        private double nextPrimary;
        private double nextSecondary;
        private YXR edges;

        public TWA()
        {
            R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double IR()
        {
            int count = XR();
            if (count < 1)
            {
                return U;
            }
            // Coordinate of the last slot. With U=0, M=0, W=10 and three edges this is
            // 0+0+2*10=20, the same value the third UR call after R returns.
            return U + M + (count - 1) * W;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double WR()
        {
            int count = XR();
            if (count < 1)
            {
                return aei;
            }
            return aei + aek + (count - 1) * aej;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double VR()
        {
            int count = XR();
            if (count < 1)
            {
                return U;
            }
            return U + M + (count - 1) * W + I;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double MR()
        {
            int count = XR();
            if (count < 1)
            {
                return aei;
            }
            // Secondary counterpart of VR. With defaults aei=0, aek=20, aej=10, V=0 and three
            // edges this gives 0+20+2*10+0=40.
            return aei + aek + (count - 1) * aej + V;
        }

        public virtual void R()
        {
            // The first slot sits one offset past the start, so the n-th call to UR (counting from
            // 0) returns U+M+n*W.
            nextPrimary = U + M;
            nextSecondary = aei + aek;
        }

        public virtual double UR()
        {
            double current = nextPrimary;
            // The caller gets the current slot, and the cursor then moves one step W ahead.
            nextPrimary += W;
            return current;
        }

        public virtual double SR()
        {
            double current = nextSecondary;
            nextSecondary += aej;
            return current;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Q(double value)
        {
            M = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(double value)
        {
            aek = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Z(double value)
        {
            U = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void H(double value)
        {
            W = I = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(double value)
        {
            I = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void K(double value)
        {
            aei = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void D(double value)
        {
            // One value sets both the secondary step and the trailing space V. A later F call can
            // override V alone.
            aej = V = value;
            this.R();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void F(double value)
        {
            V = value;
            this.R();
        }

        public virtual void RR(OXR edge)
        {
            LR().J(edge);
        }

        public virtual int XR()
        {
            // LR creates the list lazily, so a count of zero is reported without allocating it.
            if (edges == null)
            {
                return 0;
            }
            return edges.Count;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual YXR LR()
        {
            if (edges == null)
            {
                edges = new YXR();
            }
            return edges;
        }

        public virtual IP JR(double x, double y)
        {
            // Pairs the OR and KR results computed for the same point.
            return new IP(OR(x, y), KR(x, y));
        }

        public virtual void AR(OXR edge)
        {
            LR().V(edge);
        }

        public abstract IP TR(double x, double y);
        public abstract double OR(double x, double y);
        public abstract double KR(double x, double y);
    }
}
