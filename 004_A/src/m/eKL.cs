/*
 * Gives every node of the hierarchy's tree its own exz record and uses those records to group the
 * graph's edges. The constructor fills the records through exG.ec, with this object as the
 * factory. A replaces each edge whose endpoints fail exU.q with an edge between their exU.r
 * representatives, and m undoes those swaps through edgeMap. Y requires both ends of every edge to
 * share one iv() and hands each edge to that node's record. r and p call a(H) or ex(H) on the
 * records.
 */
using System;
using System.Runtime.CompilerServices;

namespace m
{
    sealed class eKL : eKO, exC
    {
        public eKL(zaldaNia.jalsaTro.Algorithms.Graph graph, exB hierarchy)
        {
            this.H = graph;
            this.J = hierarchy;
            this.f = ((eKm)this.J).m();
            this.addedEdges = new Ws();
            this.edgeMap = this.H.Vn();
            // Populates f with one new exz per tree node, so each f.ec lookup in the methods below
            // finds a record.
            this.w();
        }

        public void w()
        {
            this.f.ec(this);
        }

        public void G()
        {
            // Passes f back to the hierarchy and edgeMap back to the graph, the two objects they
            // were taken from in the constructor.
            this.J.a(this.f);
            this.H.rD(this.edgeMap);
        }

        [SpecialName]
        public object gx()
        {
            // Factory hook called by exG.ec for each tree node, so every node gets a separate exz.
            return new exz();
        }

        [SpecialName]
        public exO gy()
        {
            // The root's record, looked up through f.
            return this.f.gy();
        }

        public void Y()
        {
            // Starts from fresh records before the edges are handed out.
            this.w();
            Wm edges = this.H.VA();
            while (edges.Q)
            {
                Wv edge = edges.M;
                exm source = this.J.a(edge.c);
                exm target = this.J.a(edge.M);
                // Both endpoints must have the same iv(). After A(), every remaining edge meets
                // this, because A keeps only edges that satisfy exU.q and exU.r returns a pair
                // that satisfies it.
                if (source.iv() != target.iv())
                {
                    throw new Exception("Replace edges by their representatives!");
                }
                // The edge goes to the record stored for the shared iv() node.
                exz data = (exz)this.f.ec((exa)source.iv());
                data.ex(edge);
                edges.L();
            }
        }

        public void Y(exm node)
        {
            exz data = (exz)this.f.ec((exa)node);
            data.a(this.H);
        }

        public void eS(exm node)
        {
            exz data = (exz)this.f.ec((exa)node);
            data.ex(this.H);
        }

        public void r()
        {
            // Visits every node of f through exR.Y and calls a(H) on each record via ROW; p() does
            // the same with ex(H) via ROz.
            exR.Y(new eKL.ROW(this), this.f);
        }

        public void p()
        {
            exR.Y(new eKL.ROz(this), this.f);
        }

        public void A()
        {
            Wm edges = this.H.VA();
            while (edges.Q)
            {
                Wv edge = edges.M;
                exm source = this.J.a(edge.c);
                exm target = this.J.a(edge.M);
                // Edges whose endpoints already satisfy exU.q are left in place. If either
                // endpoint has ix() set, q is false and exU.r then throws.
                if (!exU.q(source, target))
                {
                    exO[] pair = exU.r(source, target);
                    exm sourceRepresentative = (exm)pair[0];
                    exm targetRepresentative = (exm)pair[1];
                    // exU.r climbs the endpoints until both share one iv(); the new edge joins the
                    // a() of those two representatives.
                    Wv replacement = this.H.x(sourceRepresentative.a(), targetRepresentative.a());
                    this.addedEdges.Add(replacement);
                    // The replacement is recorded both in addedEdges and as a key in edgeMap
                    // pointing to the original, so m() and eS(Wv) can get the original back.
                    this.edgeMap.U(replacement, edge);
                    this.H.PB(edge);
                }
                edges.L();
            }
        }

        public void m()
        {
            // Walks only the edges added by A(): each original is passed to Py, and its
            // replacement is passed to rq.
            Wm edges = this.addedEdges.m();
            while (edges.Q)
            {
                Wv edge = edges.M;
                this.H.Py((Wv)this.edgeMap.U(edge));
                this.H.rq(edge);
                edges.L();
            }
            // A fresh list means a second m() call does nothing until A() runs again.
            this.addedEdges = new Ws();
        }

        [SpecialName]
        public Ws g()
        {
            return this.addedEdges;
        }

        /// <summary>
        /// Given an edge created by A(), returns the original edge it replaced.
        /// </summary>
        public Wv eS(Wv edge)
        {
            return (Wv)this.edgeMap.U(edge);
        }

        protected zaldaNia.jalsaTro.Algorithms.Graph H;

        protected exB J;

        protected exG f;

        private Ws addedEdges;

        private WO edgeMap;

        public sealed class ROW : exv
        {
            public void eF(exO node)
            {
                // Nodes whose iw() is true are skipped; only the other records get a(H).
                if (node.iw())
                {
                    return;
                }
                exz data = (exz)node;
                data.a(this.owner.H);
            }

            internal ROW(eKL owner)
            {
                this.owner = owner;
            }

            private readonly eKL owner;
        }

        public sealed class ROz : exv
        {
            public void eF(exO node)
            {
                // Same filter as ROW, but the records get ex(H).
                if (node.iw())
                {
                    return;
                }
                exz data = (exz)node;
                data.ex(this.owner.H);
            }

            internal ROz(eKL owner)
            {
                this.owner = owner;
            }

            private readonly eKL owner;
        }
    }
}
