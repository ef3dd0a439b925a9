/*
 * Compacts two DjC instances one after the other by building edge cost and weight maps and node
 * coordinates, solving with OL.N and writing the new coordinates back to each node's DjG. Unless
 * a(true) was called, DRX first computes starting coordinates. The maps taken from the graph are
 * released at the end.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
    class DRP : DRR
    {
        /// <summary>
        /// False by default, in which case a(DjC) first runs DRX on the same DjC to get starting
        /// positions.
        /// </summary>
        private bool L;

        public void Sl(DRL l, DjC first, DjC second)
        {
            eH.E( this, 3, "Simplex Compaction" );
            a(first);
            a(second);
        }

        public void a(bool value)
        {
            L = value;
        }

        public void a(DjC x)
        {
            Graph g = x.c();

            eL cost = g.pb();
            eL weight = g.pb();

            eX coords = g.pN();
            eX representive = g.pN();

            eR c = g.pL();
            while( c.L )
            {
                representive.h(c.A, new eM());
                c.h();
            }

            eD e = g.pj();
            while (e.L)
            {
                Dz cur = e.h;

                // Weight comes from the edge's GS value converted with eC.De, and cost from x.H.
                weight.G(cur, eC.De(x.GS(cur)));
                cost.G(cur, x.H(cur));

                ((Df)e).h();
            }

            if( !L )
            {
                DRX initial = new DRX();
                initial.L(x);
            }

            eR nc = g.pL();
            while( nc.L )
            {
                // Coordinates start from the current value of each node's DjG.
                coords.G( nc.A, x.GS(nc.A).k() );
                nc.h();
            }

            nc = g.pL();
            while( nc.L )
            {
                eP n = nc.A;

                DjG fy = x.GS(n);
                Djy hu = x.GO(fy);

                if( hu != null && hu.I == fy )
                {
                    Dz yeg = n.U( hu.R.f() );
                    cost.G( yeg, 20000 );
                }

                nc.h();
            }

            OL.N( g, coords, cost, weight );

            nc = g.pL();
            while( nc.L )
            {
                DjG f = x.GS(nc.A);
                f.c( coords.m(nc.A) );
                nc.h();
            }

            g.DX(coords);
            g.DX(representive);
            g.DQ(cost);
            g.DQ(weight);
       }

    }
}
