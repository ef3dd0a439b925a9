/*
 * Compacts each DjC graph by solving a min-cost flow whose node duals become the new positions.
 * Edge weights turn into node supplies, edge lengths into costs, and every edge gets capacity totW
 * + 1 and lower bound 0. Extra edges for segments are added for the solve and removed afterwards.
 */
using zaldaNia.jalsaTro.Algorithms;


namespace S
{
    class DRn : DRR
    {
        public void Sl(DRL l, DjC a, DjC b)
        {
            eH.E( this, 3, "Flow Compaction" );
            W(a);
            W(b);
        }


        public void W(DjC x)
        {
            Graph g = x.c();

            // Indexed by node K; each edge moves its weight from its source's entry to its
            // target's entry.
            int[] nodeDelta = new int[ g.H ];

            eL costs = g.pb();
            eM directed = new eM();

            int totW = 0;

            eD ec = g.pj();
            while (ec.L)
            {
                Dz cur = ec.h;
                costs.G(cur, eC.De(x.GS(cur)));
                int weight = x.H(cur);

                totW += weight;

                nodeDelta[ cur.c.K ] -= weight; 
                nodeDelta[ cur.J.K ] += weight; 

                ((Df)ec).h();
            }

            eH.Q( this, "Total weight: " + totW );
            // mX is one more than the total weight and serves both as capacity and as a scale;
            // example: totW = 7 gives mX = 8, and a node with e = 2 and D = 1 gets +8.
            int mX = totW + 1;

            eR c = g.pL();
            while( c.L )
            {
                eP n = c.A;
                nodeDelta[ n.K ] += mX * n.e - mX * n.D;
                c.h();
            }

            c = g.pL();
            while( c.L )
            {
                DjG from = x.GS(c.A);
                Djy segment = x.GO(from);

                // For a segment whose b() end is this node, an edge from c().f() to b().f() with
                // cost a() is added and kept in directed.
                if( segment != null && segment.b() == from )
                {
                    Dz e = g.Q( segment.c().f(), segment.b().f() );

                    costs.G( e, eC.De( segment.a() ) );

                    directed.Add( e );
                }

                c.h();
            }

            // Every edge gets bound 0 below and mX above through the two MI classes; supply comes
            // from nodeDelta.
            eL upper = new ConstantValue(mX);
            eL lower = new ZeroValue();
            eX supply = Kw.v(nodeDelta);
            eL flow = g.pb();
            eX duals = g.pN();

            Ma.b( g, lower, upper, costs, supply, flow, duals );

            c = g.pL();
            while( c.L )
            {
                // Each node's new position is its dual value.
                DjG n = x.GS(c.A);
                n.c( duals.m(c.A) );
                c.h();
            }

            // The segment edges are removed so the graph ends with only its own edges before the
            // maps are released.
            eD dc = directed.c();
            while( dc.L )
            {
                g.H( dc.h );
                ((Df)dc).h();
            }

            g.DQ(costs);
            g.DQ(flow);
            g.DX(duals);
        }

        private sealed class ConstantValue : MI
        {
            private readonly int value;

            public ConstantValue(int v)
            {
                value = v;
            }

            public override int m(object item)
            {
                return value;
            }
        }

        private sealed class ZeroValue : MI
        {
            public override int m(object item)
            {
                return 0;
            }
        }
    }
}
