using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed partial class FWO : FgJ
    {
        FJF cgx;
        Graph L;
        FJu T;
        FJb U;
        Fs M;
        ug w;
        /// <summary>
        /// Always created and registered under key H; FWv reads the map stored under that key to
        /// group edges by the node each edge maps to.
        /// </summary>
        ug cgy;
        FtF cgz;
        FtF borderInfoListener;
        public FWO(FJF props, uW address)
        {
            this.cgx = props;
            this.r = address;
            this.L = props.d();
            this.M = this.L.xB(Av.H);
            if (this.M != null)
            {
                this.w = this.L.Ot();
                this.L.h((object)I, this.w);
            }
            this.cgy = this.L.Ot();
            this.L.h((object)H, this.cgy);
            this.T = props.e();
        }
        
        public void s(FJb factory)
        {
        }
        public void t(int value)
        {
        }
        public void ek()
        {
            // These three setup calls run before the FJb is built, so the loop below reads the
            // edges that are present once they have run.
            FJt.f(this.cgx, this.r);
            this.cgx.Av();
            FJY.v(new FWO.TUa(this), this.T);
            this.cgx.AX();
            this.U = new FJb(this.cgx.d());
            for (uF edges = this.cgx.d().Oi(); edges.l; edges.D())
            {
                Fz edge = edges.W;
                Fz original = this.cgx.E(edge);
                // Every edge is paired with its cgx.E value; only edges for which cgx.O holds are
                // also passed to U.O.
                this.U.u(edge, original);
                if (!this.cgx.O(edge))
                    continue;
                this.U.O(edge);
            }
            for (uY nodes = this.L.OF(); nodes.l; nodes.D())
            {
                uA node = nodes.t;
                // A node is passed to U.Tk when either TI or TY holds for it.
                if (!this.cgx.TI(node) && !this.cgx.TY(node))
                    continue;
                this.U.Tk(node);
            }
            // U.g runs after all edges and nodes are added but before the listeners attach, so the
            // maps follow only the splits and merges that happen after this call.
            this.U.g();
            if (this.w != null)
            {
                this.cgz = new FWO.TUc(this.w);
                this.U.b(this.cgz);
            }
            this.borderInfoListener = new FWO.TUN(this.cgy);
            this.U.b(this.borderInfoListener);
            // The first edge of cgx.oZ for the root of T is mapped through U.P, and the result is
            // handed to U.d.
            FJg root = (FJg)this.T.gy().it().C;
            Fz firstEdge = this.cgx.oZ(root.a()).Q().W;
            this.U.d(this.U.P(firstEdge));
        }
        public FJb u()
        {
            return this.U;
        }
        /// <summary>
        /// Tears down in reverse: maps are released and the listeners are removed before R and
        /// Fth.l run.
        /// </summary>
        public void eh()
        {
            if (this.w != null)
                this.L.wt(this.w);
            if (this.cgz != null)
                this.U.a(this.cgz);
            if (this.borderInfoListener != null)
                this.U.a(this.borderInfoListener);
            this.L.wt(this.cgy);
            this.U.R();
            Fth.l(this.cgx, this.r);
        }

        
        /// <summary>
        /// Key for the optional edge map; FWv reads per-edge inset objects from the data stored
        /// under it.
        /// </summary>
        public static readonly string I = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
        public static readonly string H = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
        private sealed partial class TUa : FWs
        {
            readonly FWO e;

            internal TUa(FWO owner)
            {
                this.e = owner;
            }          
        }
        internal sealed class TUc : FtF
        {
            internal ug R;

            internal TUc(ug map)
            {
                this.R = map;
            }

            /// <summary>
            /// Splitting e with value v into [a, b, c] gives a, b and c the value v, and e keeps
            /// its own entry.
            /// </summary>
            public void eB(Fz original, Fz[] parts)
            {
                for (int index = 0; index < parts.Length; ++index)
                {
                    this.R.S(parts[index], this.R.U(original));
                }
            }

            public void eI(Fz[] parts, Fz merged)
            {
                // Stores the first part's value under the merged edge.
                this.R.S(merged, this.R.U(parts[0]));
            }

            public void YM(Fz edge, FWd[] oldFaces, FWd[] newFaces)
            {
            }

            public void YB(Fz edge, FWd[] oldFaces, FWd[] newFaces)
            {
            }
        }
        /// <summary>
        /// Applies the same copying rules as TUc to the H map, so the parts of a split edge keep
        /// the node that FWv groups them by.
        /// </summary>
        internal sealed class TUN : FtF
        {
            internal ug u;

            internal TUN(ug map)
            {
                this.u = map;
            }

            public void eB(Fz original, Fz[] parts)
            {
                for (int index = 0; index < parts.Length; ++index)
                {
                    this.u.S(parts[index], this.u.U(original));
                }
            }

            public void eI(Fz[] parts, Fz merged)
            {
                // parts must hold at least one edge: merging [a, b] with values 3 and 5 gives the
                // merged edge 3.
                this.u.S(merged, this.u.U(parts[0]));
            }

            public void YM(Fz edge, FWd[] oldFaces, FWd[] newFaces)
            {
            }

            public void YB(Fz edge, FWd[] oldFaces, FWd[] newFaces)
            {
            }
        }
    }
}
