/*
 * Splits nodes of the graph behind a DuL into chains of new nodes joined by paired edges, then
 * builds a DuC result that records edge partners and selected nodes. The constructor registers two
 * edge maps on the graph under keys L and D; the insets map is registered only when node data
 * exists under uD.x. wV runs the split by handing a NodeSplitter_FinalCB visitor to Due.D over the
 * representation, then fills the result and attaches copier listeners so map values follow edges
 * the result splits or merges. u returns that result, and wT relies on it, removing the maps and
 * listeners before calling result.E and DjH.L.
 */
using zaldaNia.jalsaTro.Algorithms;


namespace S
{
    partial class DRM : Iy
    {
        /// <summary>
        /// Key for the per-edge insets map; DRq reads the map back with this same key.
        /// </summary>
        public static readonly string L = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
        /// <summary>
        /// Key for the map that records, for each new chain edge, the original node it was split
        /// from; DRq groups edges by this value.
        /// </summary>
        public static readonly string D = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

        DuL splitGraph;
        Graph graph;
        DuD representation;
        DuC result;
 
        /// <summary>
        /// Node data found under uD.x at construction; when null, insetsMap is never created, so
        /// every later use of insetsMap checks it for null first.
        /// </summary>
        Db insetsSource;
        eL insetsMap;
        eL borderInfoMap;
        DjL insetsListener;
        DjL borderInfoListener;

        /// <summary>
        /// Stores e in ckp, which Dun.L and DjH.L later receive, and takes graph and representation
        /// from the same DuL.
        /// </summary>
        public DRM(DuL x, eM e)
        {
            splitGraph = x;
            ckp = e;
            graph = x.d();

            insetsSource = graph.Od(uD.x);
            if (insetsSource != null)
            {
                insetsMap = graph.pb();
                graph.B((object)L, (Db)insetsMap);
            }

            borderInfoMap = graph.pb();
            graph.B((object)D, (Db)borderInfoMap);

            representation = x.e();
        }

        public void s( DuC enC )
        {
        }

        public void t(int tK )
        {
        }


        /// <summary>
        /// The order matters: Dun.L and splitGraph.M come first, the visitor splits nodes, and
        /// splitGraph.X follows; the result is built only afterwards, so it sees the new chain
        /// nodes and edges.
        /// </summary>
        public void wV()
        {
            Dun.L(splitGraph, ckp);
            splitGraph.M();
            Due.D( new NodeSplitter_FinalCB(this), representation);
            splitGraph.X();

            result = new DuC( splitGraph.d() );

            // Every edge of the split graph is entered in the result together with its partner
            // from H; edges for which splitGraph.L is true are also passed to U.
            eD sn = splitGraph.d().pj();
            while( sn.L )
            {
                Dz edge = sn.h;
                Dz partner = splitGraph.H( edge );
                result.L( edge, partner );

                if( splitGraph.L( edge ) )
                    result.U( edge );

                ((Df)sn).h();
            }

            // Nodes for which yf or yS holds are passed to the result through yV.
            eR nc = graph.pL();
            while( nc.L )
            {
                eP node = nc.A;
                if( splitGraph.yf( node ) || splitGraph.yS( node ) )
                    result.yV( node );

                nc.h();
            }

            // Each listener copies an edge's map value onto the parts or merged edge that the
            // result reports.
            result.M();
            if( insetsMap != null )
            {
                insetsListener = new InsetsCopier(insetsMap);
                result.b( insetsListener );
            }

            borderInfoListener = new BorderInfoCopier(borderInfoMap);
            result.b(borderInfoListener);
            // The element N of representation.gy().it() is cast to DRz; the first edge in the
            // adjacency list of its node picks the value passed to result.d.
            DRz bc = (DRz) representation.gy().it().N;
            Dz kx = splitGraph.Cz( bc.a() ).c().h;
            result.d( result.v(kx) );
        }

        public DuC u()
        {
            return result;
        }

        /// <summary>
        /// Undoes wV and the constructor: maps are removed from the graph, listeners are detached,
        /// then result.E and DjH.L run with the same ckp; the null checks cover the case where no
        /// insets were registered.
        /// </summary>
        public void wT()
        { 
            if (insetsMap != null)
                graph.DQ(insetsMap);
            if (insetsListener != null)
                result.a(insetsListener);
            if (borderInfoListener != null)
                result.a(borderInfoListener);
            graph.DQ(borderInfoMap);
            result.E();
            DjH.L( splitGraph, ckp );
        }

        /// <summary>
        /// On a split (wd) every part receives the original edge's value; on a merge (wf) the
        /// merged edge takes the value of parts[0], so parts must not be empty. Se and Sd ignore
        /// their calls.
        /// </summary>
        internal sealed class InsetsCopier : DjL {
            internal eL map;

            internal InsetsCopier(eL source)
            {
                map = source;
            }

            public void wd(Dz original, Dz[] parts)
            {
                for (int i = 0; i < parts.Length; i++)
                    map.h(parts[i], map.u(original));
            }

            public void wf(Dz[] parts, Dz merged)
            {
                // The merged edge is mapped to the first part's value.
                map.h(merged, map.u(parts[0]));
            }

            public void Se(Dz edge, DRG[] first, DRG[] second)
            {
            }

            public void Sd(Dz edge, DRG[] first, DRG[] second)
            {
            }
        }

        /// <summary>
        /// Same copying as InsetsCopier but on the border map, so each part of a split chain edge
        /// keeps the original node it came from.
        /// </summary>
        internal sealed class BorderInfoCopier : DjL {
            internal eL map;

            internal BorderInfoCopier(eL source)
            {
                map = source;
            }

            public void wd(Dz original, Dz[] parts)
            {
                for (int i = 0; i < parts.Length; i++)
                    map.h(parts[i], map.u(original));
            }

            public void wf(Dz[] parts, Dz merged)
            {
                map.h(merged, map.u(parts[0]));
            }

            public void Se(Dz edge, DRG[] first, DRG[] second)
            {
            }

            public void Sd(Dz edge, DRG[] first, DRG[] second)
            {
            }
        }

        /// <summary>
        /// Visitor whose Cm replaces one original node ma by a chain of new nodes and links them
        /// with marked edges.
        /// </summary>
        class NodeSplitter_FinalCB : DRI {
            private readonly DRM owner;

            /// <summary>
            /// Returns early when b.ix() or b.iw() holds, or when ye(ma) has no edges (count c is
            /// 0).
            /// </summary>
            public void Cm(DRb b)
            {
                if (b.ix())
                    return;

                if (b.iw())
                    return;

                DRz a = (DRz)(object)b;

                eP ma = a.a();

                eM xt = owner.splitGraph.ye(ma);
                if (((DX)xt).c == 0)
                    return;

                eK chain = new eK();

                eD sc = xt.c();
                sc.G();
                while( sc.L )
                {
                    Dz first = sc.h;
                    Dz firstPartner = owner.splitGraph.H(first);
                    Dz second = owner.splitGraph.Cz(first);
                    Dz secondPartner;

                    // When second already ends at ma, its H partner is used as second instead, so
                    // that every edge whose source is moved to split keeps a target other than ma,
                    // and the edge ending at ma becomes secondPartner.
                    if (second.J != ma)
                    {
                        secondPartner = owner.splitGraph.H(second);
                    }
                    else
                    {
                        secondPartner = second;
                        second = owner.splitGraph.H(second);
                    }

                    // One new node per edge pair: first and second get split as source, their
                    // partners get split as target, and first and second go into split's adjacency
                    // list.
                    eP split = owner.graph.W();
                    owner.splitGraph.yi(split);
                    owner.graph.L(first, split, first.J);
                    owner.graph.L(second, split, second.J);
                    owner.graph.L(firstPartner, firstPartner.c, split);
                    owner.graph.L(secondPartner, secondPartner.c, split);

                    eM adjacent = owner.splitGraph.Cz(split);
                    adjacent.K((object)first);
                    adjacent.K((object)second);
                    chain.K((object)split);

                    sc.C();
                }

                // The insets value for ma is read once and stored on every chain edge; it stays
                // null when there is no insets source.
                ey insets = null;
                if (owner.insetsSource != null)
                    insets = eC.DR(owner.insetsSource.u(ma));

                // The walk starts with last = chain.g(); each step creates ul from last to next
                // and its counterpart back from splitGraph.B, marks both with mH and records ma
                // for both in the border map.
                eM lp = new eM();
                eP last = chain.g();

                eR nc = chain.H();
                while( nc.L )
                {
                    eP next = nc.A;
                    Dz ul = owner.graph.Q(last, next);

                    if (owner.insetsSource != null)
                        owner.insetsMap.h(ul, insets);

                    owner.splitGraph.mH(ul);
                    owner.borderInfoMap.h(ul, ma);

                    Dz back = owner.splitGraph.B(ul);
                    owner.splitGraph.mH(back);
                    owner.borderInfoMap.h(back, ma);
                    owner.splitGraph.l().U(back);

                    lp.K((object)ul);

                    // ul is inserted into last's adjacency list after H(), and back into next's
                    // list after J(), via Y.
                    eM edges = owner.splitGraph.Cz(last);
                    owner.splitGraph.Y(last, edges.H(), ul);
                    edges = owner.splitGraph.Cz(next);
                    owner.splitGraph.Y(next, edges.J(), back);

                    last = next;
                    nc.h();
                }

                // Hands the chain edges lp over with dS before ma is removed from the graph;
                // everything needed from ma has already been read at this point.
                owner.splitGraph.dS(ma, lp);
                owner.graph.z(ma);
            }

            internal NodeSplitter_FinalCB(DRM splitter)
            {
                owner = splitter;
            }

        }
    }
}
