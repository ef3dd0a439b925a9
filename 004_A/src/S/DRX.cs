/*
 * Gives every node of a DjC graph a position by visiting nodes in the order filled by nn.Q and
 * pushing each edge's target to at least the source position plus the edge's length. Segment
 * constraints can raise an earlier node and restart the walk from it. Values above 100000 throw an
 * exception.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
    class DRX : DRR
    {
        public void Sl(DRL l, DjC a, DjC b)
        {
            eH.E( this, 3, "SSP Compaction" );
            eH.E( this, 3, "Vertical: " );
            L(a);
            eH.E( this, 3, "Horizontal: " );
            L(b);
        }

        public void L( DjC x )
        {
            Graph g = x.c();

            eX xpos = g.pN();
            // pos is indexed by node K and gives each node's slot in nm.
            int[] pos = new int[g.A];

            nn.Q( g, pos );

            eP[] nm = new eP[g.H];

            eR c = g.pL();
            while( c.L )
            {
                eP n = c.A;

                xpos.y( n, 0d );
                nm[ pos[ n.K ] ] = n;

                c.h();
            }

            // A node's value is written to its DjG when its slot is reached; if a segment requires
            // other to be at least y - cu.a(), other is raised and i jumps back to its slot so
            // later nodes are recomputed. Example: y = 50, cu.a() = 10, other at 30 gives 40 and a
            // restart at pos[other.K].
            int i = 0;
            while( i < nm.Length )
            {
                eP hi = nm[i];
                double y = xpos.k(hi);
                x.GS( hi ).c( eC.De(y) );
                // Repeated jump-backs keep raising values; this limit ends such runs with an
                // exception.
                if( y > 100000d )
                    throw new Exception("Compaction did not terminate ...");

                DjG fy = x.GS(hi);
                Djy cu = x.GO(fy);

                if( null != cu && cu.c() == fy )
                {
                    eP other = cu.b().f();
                    if( xpos.k(other) < y - cu.a() )
                    {
                        xpos.y( other, y - cu.a() );
                        i = pos[ other.K ];
                        continue;
                    }
                }

                eD ec = hi.I();
                while( ec.L )
                {
                    Dz m = ec.h;
                    double op = x.GS(m);
                    // Example: y = 40, edge length 15 and target at 30 raise the target to 55; a
                    // target already at 60 stays.
                    if( y + op > xpos.k( m.J ) ) // is edge "pushing" ?
                        xpos.y( m.J, y + op );

                    ((Df)ec).h();
                }

                i++;
            }

            g.DX(xpos);
        }

        /// <summary>
        /// Sets one position with the same 100000 limit.
        /// </summary>
        public void L( DjC x, eX xpos, eP n, double value )
        {
            xpos.y( n, value );
            if( value > 100000d )
                throw new Exception("Compaction did not terminate ...");
        }
    }
}
