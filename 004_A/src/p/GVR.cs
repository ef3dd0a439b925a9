/*
 * Holds the settings and per-edge data of an inner layouter that works on graph w, and splits
 * edges between nested groups into two-edge paths. G walks the edges, and where one endpoint's
 * group is the common group of both endpoints, it inserts a dummy node into that group's iv()
 * group. It then replaces the edge by a path through the dummy, records the path in N and copies
 * edge data onto the parts with k and j. A reads N back for each edge of w. Per-edge descriptors
 * come from the provider registered under GVj.O, with r as the fallback.
 */
namespace p
{
    using System;
    internal sealed partial class GVR : Xh
    {
        private Gky buc;
        private GkR N;
        private WO w;
        private System.Int32 bud;
        private System.Int32 W;
        private System.Boolean F;
        private System.Boolean bue;
        private GVn r;
        private System.Boolean I;
        public GVR()
        {
            this.W = 1;
            this.F = true;
            this.bue = true;
            this.I = true;
            this.buc = null;
            ((Xh)(this)).G = false;
            this.P = false;
            ((Xh)(this)).l = new GkZ();
            ((Xh)(this)).A = true;
            this.r = new GVn();
            this.b(25);
        }
        public System.Boolean e()
        {
            return this.I;
        }
        public void c(System.Boolean d)
        {
            this.I = d;
        }
        public void a(Gky d)
        {
            this.buc = d;
        }
        public GVn a()
        {
            return this.r;
        }
        public void a(GVn d)
        {
            this.r = d;
        }
        public System.Int32 b()
        {
            return this.bud;
        }
        public void b(System.Int32 d)
        {
            this.bud = d;
        }
        public System.Int32 f()
        {
            return this.W;
        }
        public void a(System.Int32 d)
        {
            this.W = d;
        }
        public System.Boolean c()
        {
            return this.F;
        }
        public void a(System.Boolean d)
        {
            this.F = d;
        }
        public System.Boolean g()
        {
            return this.bue;
        }
        public void b(System.Boolean d)
        {
            this.bue = d;
        }
        /// <summary>
        /// Accepts every graph; no precondition is checked here.
        /// </summary>
        public override bool qW(WO d)
        {
            return true;
        }
        /// <summary>
        /// Copies the array into a WX sized to its length, keeping order; an empty array gives an
        /// empty list.
        /// </summary>
        private static WX j(System.Object[] d)
        {
            WX list = new WX(d.Length);
            for (System.Int32 index = 0; index < d.Length; index++)
            {
                list.Add(d[index]);
            }
            return list;
        }
        /// <summary>
        /// For each edge of w that N maps to a path, passes the target node s of path.G() to the
        /// graph's c method; edges with no recorded path are skipped.
        /// </summary>
        internal void A()
        {
            WG cursor = this.w.Ue();
            while (((GA)cursor).e)
            {
                GZ edge = cursor.e;
                Wf path = this.N.UY(edge);
                if (path != null)
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph)(this.w)).c(path.G().s);
                }
                cursor.V();
            }
        }
        /// <summary>
        /// d is handed to k and i to j for every split edge. buc must be set through a(Gky) before
        /// this runs, because it resolves both endpoint groups.
        /// </summary>
        private void G(WV d, WV i)
        {
            WG cursor = this.w.Ue();
            cursor.J();
            for (; ((GA)cursor).e; cursor.Y())
            {
                GZ edge = cursor.e;
                // Self-loops are never split.
                if (edge.X == edge.s)
                {
                    continue;
                }
                Gkj sourceGroup = this.buc.a(edge.X);
                Gkj targetGroup = this.buc.a(edge.s);
                Gkj common = (Gkj)(Gdf.y(sourceGroup, targetGroup));
                Gkj parentGroup;
                // The edge is split only when the common group from Gdf.y equals one endpoint's
                // group, and the dummy then goes into that group's iv(). Edges whose common group
                // is neither endpoint group are left unchanged.
                if (common == sourceGroup)
                {
                    parentGroup = (Gkj)(sourceGroup.iv());
                }
                else if (common == targetGroup)
                {
                    parentGroup = (Gkj)(targetGroup.iv());
                }
                else
                {
                    continue;
                }
                Wc dummy = this.w.L();
                // The dummy is created with w.L and given 0, 0 through h before it is registered
                // as a child of parentGroup through buc.mm and parentGroup.a.
                this.w.h(dummy, 0, 0);
                Gkj dummyGroup = this.buc.mm(parentGroup, dummy);
                parentGroup.a((GdV)dummyGroup);
                GZ firstEdge = this.w.v(edge.X, dummy);
                GZ secondEdge = this.w.v(dummy, edge.s);
                Wf path = new Wf();
                path.U(firstEdge);
                path.U(secondEdge);
                // Data are copied onto both parts and the mapping is stored in N before w.d
                // removes the original edge, so k, j and N all use it first.
                this.k(edge, path, d, false);
                this.j(edge, path, i);
                this.N.ma(edge, path);
                this.w.d(edge);
            }
        }
        /// <summary>
        /// Returns the descriptor that the provider under GVj.O gives for the edge, or the shared
        /// default r when there is no provider or it has no entry.
        /// </summary>
        private GVn o(GZ d)
        {
            Gt provider = this.w.lm(GVj.O);
            if (provider != null)
            {
                if (provider.g(d) != null)
                {
                    return (GVn)(provider.g(d));
                }
            }
            return this.r;
        }
        /// <summary>
        /// Spreads the original edge's descriptor from n over the parts of path i, writing the
        /// results back into n; if the original has none, nothing changes.
        /// </summary>
        private void j(GZ d, Wf i, WV n)
        {
            GVn descriptor = (GVn)(n.g(d));
            if (descriptor != null)
            {
                System.Int32 index = 0;
                WG cursor = i.I();
                while (((GA)cursor).e)
                {
                    GZ part = cursor.e;
                    GVn partDescriptor = (GVn)(n.g(part));
                    if (partDescriptor == null)
                    {
                        // A part without its own descriptor gets a copy through A(). Its X is
                        // cleared unless it is the first part, and its s unless it is the last. In
                        // a two-part path, part 0 keeps X with s = 0, and part 1 keeps s with X =
                        // 0.
                        partDescriptor = descriptor.A();
                        if (index > 0)
                        {
                            partDescriptor.X = 0;
                        }
                        if (index < (i.w - 1))
                        {
                            partDescriptor.s = 0;
                        }
                        n.V(part, partDescriptor);
                    }
                    else
                    {
                        // A part that already has a descriptor is combined through Gfs.jWK.w: X
                        // only on the first part, s only on the last, and G on every part.
                        if (index == 0)
                        {
                            partDescriptor.X = Gfs.jWK.w(partDescriptor.X, descriptor.X, 330, 330);
                        }
                        if (index == (i.w - 1))
                        {
                            partDescriptor.s = Gfs.jWK.w(partDescriptor.s, descriptor.s, 894, 894);
                        }
                        partDescriptor.G = Gfs.jWK.w(partDescriptor.G, descriptor.G, 756, 756);
                    }
                    cursor.V();
                    index++;
                }
            }
        }
        /// <summary>
        /// Prints each node of d.k() with its outgoing edges to standard output.
        /// </summary>
        protected void b(Guc d)
        {
            Wu nodes = d.k().Ug();
            while (nodes.e)
            {
                Wc node = nodes.h;
                System.Console.Out.WriteLine("\nNode [" + node + "]: ");
                System.Console.Out.WriteLine("Outedges: ");
                WG edges = node.wk();
                while (((GA)edges).e)
                {
                    System.Console.Out.WriteLine("\t" + edges.e);
                    edges.V();
                }
                nodes.V();
            }
        }
        /// <summary>
        /// Prints every face from d.P() to standard output, one per line.
        /// </summary>
        protected void a(Guc d)
        {
            System.Console.Out.WriteLine("\nFaces: \n------");
            Gks faces = d.P();
            while (faces.e)
            {
                System.Console.Out.WriteLine(faces.hd());
                faces.V();
            }
        }
        internal sealed partial class jPv : System.Collections.IComparer
        {
            /// <summary>
            /// Orders two kV items by the rank n gives their U keys: lower rank first, and equal
            /// ranks compare as 0. Both arguments must be kV, or the casts throw.
            /// </summary>
            public int Compare(System.Object d, System.Object i)
            {
                kV first = (kV)(d);
                kV second = (kV)(i);
                kW firstKey = first.U;
                kW secondKey = second.U;
                System.Int32 firstRank = this.n(firstKey);
                System.Int32 secondRank = this.n(secondKey);
                if (firstRank < secondRank)
                {
                    return -1;
                }
                if (firstRank > secondRank)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
