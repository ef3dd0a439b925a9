using System;

namespace i {
    using zaldaNia.jalsaTro.Algorithms;

    /// <summary>
    /// Fallback handler that turns a non-planar graph into a planarized version.
    /// </summary>
    internal sealed class LxP : IL, LDL {
        private Graph J;

        public void Gk(LwY a)
        {
            // The graph is kept in J and handed to MZ before the per-node E calls.
            J = a.k();
            MZ(J);

            Nr.D(0, "  Create reversed edges ...");

            NL nodes = J.xn();

            for (nodes.PV(); nodes.D; nodes.PP()) {
                a.E(nodes.Y);
            }

            ((LLF)a).y();
            nodes.PV();
            a.d(a.y(nodes.Y));
        }

        public NY g() {
            return S;
        }

        /// <summary>
        /// Every a for which d is false is stored in S and passed to c.y.Pu. S is what g() returns.
        /// </summary>
        protected override void b(Lz a, NF c, bool d) {
            if (!d) {
                S.Add(a);
                c.y.Pu(a);
            }
        }

        public LxP() {
            S = new NY();
            J = null;
        }
    }

    /// <summary>
    /// Transforms a graph into a planar version by a planarity test and falls
    /// back to a given handler for non-planar graphs.
    /// </summary>
    internal sealed class Lxj : LDL {
        internal LDL S;
        private int m;
        private Lxh r;

        public Lxj(LDL a) {
            S = null;

            // A handler is required up front so that Gk always has somewhere to fall back.
            if (a == null) {
                throw new System.ArgumentException(
                    "You must specify a handler for non-planar graphs!");
            } else {
                S = a;
            }

            r = new Lxh();
        }

        public void Gk(LwY a)
        {
            // m records which side produced the result: 1 for the planarity test, 2 for the
            // handler.
            if (r.Fh(a)) {
                m = 1;
            } else {
                S.Gk(a); // fall back to second choice
                m = 2;
            }
        }

        public NY g() {
            // m stays 0 until Gk has run, so an earlier call throws.
            if (m == 1) {
                return r.a();
            } else if (m == 2) {
                return S.g();
            } else {
                throw new System.Exception(
                    "Invalid Execution Order: call 'createPlanarization' first!");
            }
        }
    }

    /// <summary>
    /// Iterator over a node cursor that delivers pairs of adjacent elements.
    /// </summary>
    internal sealed class LxQ : LDe {
        private NL Q;

        /// <summary>
        /// Flag set to <code>true</code> while the cursor holds a valid position.
        /// </summary>
        private bool J;

        public LxQ(NL a) {
            Q = a;
            Q.Pk();
            // J follows Q.D after every cursor move.
            J = Q.D;
        }

        /// <summary>
        /// Fills the given array with the current element and the one after it.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// if the array is null or its length is less than 2.
        /// </exception>
        /// <exception cref="System.Exception">
        /// if the iterator does not hold a valid position.
        /// </exception>
        public void GM(Lz[] a) {
            if (a == null)
                throw new System.ArgumentException("Parameter == null");
            if (a.Length < 2)
                throw new System.ArgumentException("Parameter Array Size < 2");
            if (J == false)
                throw new System.Exception("Cursor is not valid");
            a[0] = Q.Y;
            // a[1] is read after Pe, and PZ moves the cursor back so the position is unchanged.
            Q.Pe();
            a[1] = Q.Y;
            Q.PZ(); //restore position
        }

        public bool Ok {
            get {
                return J;
            }
        }

        public void Ph() {
            Q.Ph();
            J = Q.D;
        }

        public void PP() {
            Q.PP();
            J = Q.D;
        }

        public void Pk() {
            Q.Pk();
            J = Q.D;
        }

        public void PV() {
            Q.PV();
            J = Q.D;
        }

        /// <summary>
        /// Each read allocates a fresh two-element array.
        /// </summary>
        public object Current {
            get {
                Lz[] ne = new Lz[2];
                GM(ne);
                return ne;
            }
        }

        public int Size {
            get {
                return Q.o;
            }
        }
    }
}
