/*
 * Before running base.wG, sets spacing values on edges and adds corner constraints from insets
 * data. If a map is registered under DRM.L, each edge for which E.P is false gets two values
 * chosen by its direction, stored on the edge and on E.Cd(edge). If maps under uD.L and DRM.D both
 * exist, edges are grouped by their owner node, and for each owner with insets two DRO constraints
 * are added between its RightDown and LeftUp corners.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{
    class DRq : bD
    {
        public override void wG()
        {
            Db id = J.Od( (object)DRM.L );

            if( id != null )
            {
                eD M = J.pj();

                while(M.L)
                {
                    Dz edge = M.h;

                    if( !E.P( edge ) )
                    {
                        ey crs = eC.DR( id.u(edge) );
                        DRs dir = E.X(edge);

                        if( crs != null )
                        {
                            double space = 0;
                            double space2 = 0;

                            // Any direction matches at most one of the four checks, so an A or ckj
                            // edge sets only space and keeps space2 at 0, while a T or ckk edge
                            // sets only space2.
                            if( dir.Cl( DRs.A ) )
                                space = crs.n;
                            if( dir.Cl( DRs.ckj ) )
                                space = crs.O;
                            if( dir.Cl( DRs.T ) )
                                space2 = crs.S;
                            if( dir.Cl( DRs.ckk ) )
                                space2 = crs.F;

                            // Both values are divided by N and passed through DKX.NFt.H, then
                            // converted with eC.De and written identically to the edge and to
                            // E.Cd(edge).
                            space2 = DKX.NFt.H( space2 / N, 56, '5' );
                            space = DKX.NFt.H( space / N, 680, 'ʥ' );

                            E.F( edge, eC.De( space2 ) );
                            E.F( E.Cd(edge), eC.De( space2 ) );

                            E.D( edge, eC.De( space ) );
                            E.D( E.Cd(edge), eC.De( space ) );
                        }
                    }

                    ((Df)M).h();
                }
            }

            Db insets = J.Od( uD.L );
            Db border = J.Od( (object)DRM.D );

            if( insets != null && border != null )
            {
                // cb keeps owners in first-seen order and groups maps each owner to its edges;
                // only edges with an owner and with E.P false count.
                eK cb = new eK();
                eX groups = J.pN();

                eD ec = J.pj();
                while( ec.L )
                {
                    Dz edge = ec.h;
                    eP owner = (eP) border.u(edge);

                    if( !E.P( edge ) && owner != null )
                    {
                        eM members = (eM) groups.u(owner);
                        if( members == null )
                        {
                            members = new eM(edge);
                            groups.h(owner, members);
                            cb.Add(owner);
                        }
                        else
                            members.Add(edge);
                    }

                    ((Df)ec).h();
                }

                eR nc = cb.H();
                while( nc.L )
                {
                    eP owner = nc.A;
                    eM members = (eM) groups.u(owner);
                    Dy crs = (Dy) insets.u(owner);

                    if( crs != null )
                    {
                        // The vertical minimum comes from crs.L and the horizontal from crs.D;
                        // both constraints use maximum 1 and directions ckj and T.
                        int vertical = eC.De( DKX.NFt.H( crs.L / N, 603, 'ɖ' ) );
                        int horizontal = eC.De( DKX.NFt.H( crs.D / N, 408, 'ƕ' ) );

                        Type corners = FindCorners(members);
                        E.a( new DRO( corners.RightDown, corners.LeftUp, vertical, 1, DRs.ckj ) );
                        E.a( new DRO( corners.RightDown, corners.LeftUp, horizontal, 1, DRs.T ) );
                    }

                    nc.h();
                }

                J.DX(groups);
            }

            base.wG();
        }

        /// <summary>
        /// Concatenates the ToString symbols of each edge source's outgoing edge directions; for
        /// example, "&lt;" then "^" give "&lt;^", which marks LeftUp. Other strings match no
        /// corner, a later match overwrites an earlier one, and a corner never matched stays null.
        /// </summary>
        private Type FindCorners(eM edges)
        {
            Type em = new Type();

            eD c = edges.c();

            while( c.L )
            {
                eP miu = c.h.c;

                string xx = string.Empty;

                eD nc = miu.I();
                while( nc.L )
                {
                    xx += E.X(nc.h);

                    ((Df)nc).h();
                }

                if( xx.Equals(">_") || xx.Equals("_>") )
                    em.RightDown = miu;
                else
                if( xx.Equals("<_") || xx.Equals("_<") )
                    em.LeftDown = miu;
                else
                if( xx.Equals(">^") || xx.Equals("^>") )
                    em.RightUp = miu;
                else
                if( xx.Equals("<^") || xx.Equals("^<") )
                    em.LeftUp = miu;

                ((Df)c).h();
            }

            return em;
        }

        /// <summary>
        /// Holder for the four corner nodes that FindCorners fills.
        /// </summary>
        internal sealed class Type
        {
            internal eP RightDown;
            internal eP LeftDown;
            internal eP LeftUp;
            internal eP RightUp;
        }
        
    }
}
