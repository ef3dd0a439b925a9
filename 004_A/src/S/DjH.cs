using zaldaNia.jalsaTro.Algorithms;

namespace S
{
    /// <summary>
    /// Assigns edge lists to the given edges of a laid out graph and adjusts
    /// the node sizes to the paths of their adjacent edges.
    /// </summary>
    internal sealed partial class DjH
    {
        // The laid out graph.
        private DuL layout;
        // The graph of the laid out graph.
        private KX layoutGraph;
        // The structure of the laid out graph.
        private DuD structure;



        public DjH(DuL laidOutGraph, eM horizontalEdgeMap)
        {

            layout = laidOutGraph;
            layoutGraph = (KX)layout.d();
            structure = layout.e();
            cms = horizontalEdgeMap;
        }



        public static void L(DuL laidOutGraph, eM horizontalEdgeMap)
        {
            new DjH(laidOutGraph, horizontalEdgeMap).E();
        }

        /// <summary>
        /// Adjusts the node sizes and assigns the edge lists.
        /// </summary>
        public void E()
        {
            // Node sizes are adjusted before the edge lists are assigned.
            AdjustNodeSizes();
            AssignEdgeLists();
        }



        private void AssignEdgeLists()
        {
            eD nIte = cms.c();
            while (nIte.L)
            {
				Dz sprD = nIte.h;
				// Edges not yet in the layout graph are added to it before their paths are read.
				if (!layoutGraph.OR(sprD))
				{
					layoutGraph.Op(sprD);
				}

				eM pOriginalHorizontalEdgeMap = layout.mF(sprD);
				DX blyList;

				if (pOriginalHorizontalEdgeMap != null)
				{
					// When the edge has a horizontal edge map entry, the lists of both edges in it
					// are joined into one path.
					blyList = CollectEdgeList(pOriginalHorizontalEdgeMap.J());
					blyList.p((KL)CollectEdgeList(pOriginalHorizontalEdgeMap.H()));
				}
				else
				{
					blyList = CollectEdgeList(sprD);
				} // else

				layoutGraph.K(sprD, (DR)blyList.a);
				layoutGraph.l(sprD, (DR)blyList.Q);
				// The first and last points of the joined list are taken off into the ends set on
				// the edge, so the stored list holds only the bends.
				blyList.C(blyList.L);
				blyList.C(blyList.D);
				layoutGraph.j(sprD, blyList);

				((Df)nIte).h();
			} // while nte
        }




        private DX CollectEdgeList(Dz sE)
        {
            DX blyList = new DX();
            eM parents = null;
            Dz pI = layout.yf(sE);
            if (pI != null)
            {
                parents = layout.P(pI);
                eD nIte = parents.c();
                while (nIte.L)
                {
                    Dz spffc = nIte.h;
                    // Parent edges for which layout.mD is true are dropped from the list.
                    if (layout.mD(spffc))
                    {
                        parents.Remove((object)spffc);
                    }
                    ((Df)nIte).h();
                } // while
            }
            else
            {

                parents = layout.P(sE);
            }

            // With no parents found, the edge itself is used as a one-element list.
            if (parents == null)
            {
                parents = new eM(sE);
            }

            eD pe = parents.c();
            // The first point comes from the first parent and the last from the last parent, with
            // the inner points of every parent in between.
            pe.y();
            blyList.Add(layoutGraph.Ux(pe.h));
            while (pe.L)
            {
                blyList.p((KL)layoutGraph.UU(pe.h));
                ((Df)pe).h();
            }
            pe.G();
            blyList.K((object)layoutGraph.Ug(pe.h));
            return blyList;
        }

        /// <summary>
        /// Adjust node sizes according to the paths of the adjacent edges.
        /// </summary>
        private void AdjustNodeSizes()
        {
            Due.D(new NodeSizeAdjuster(this), structure);
        }

        //first get minimums and maximums of the edge path points
        //then use minimums as node coordinates and calculate new node sizes as difference between max-/minimums
        private sealed class NodeSizeAdjuster : DRI
        {
            private readonly DjH owner;
            public void Cm(DRb sE)
            {
                // Elements for which ix or iw holds are skipped, so only node elements are
                // resized.
                if (sE.ix())
                {
                    return;
                }

                if (sE.iw())
                {
                    return;
                }

                DRz pNE = (DRz)sE;

                eP sprD = pNE.a();

                owner.layoutGraph.Op(sprD);

                // If no edge has points, the size becomes MinValue minus MaxValue, a huge negative
                // value.
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;

                eD nIte = owner.layout.yd(sprD).c();
                while (nIte.L)
                {
                    Dz nb = nIte.h;
                    DT pInE = owner.layoutGraph.Up(nb).s();
                    while (pInE.L)
                    {
                        double frX = pInE.c.a_;
                        double frY = pInE.c.b_;

                        if (frX < minX)
                            minX = frX;
                        if (frX > maxX)
                            maxX = frX;
                        if (frY < minY)
                            minY = frY;
                        if (frY > maxY)
                            maxY = frY;

                        pInE.h();
                    }

                    ((Df)nIte).h();
                }

                //set node size according to maximum and minimum values and set node position according to minimum values
                owner.layoutGraph.H(sprD, (maxX - minX), (maxY - minY));
                // Example: points (10,5) and (40,25) give size 30 by 20 at position (10,5).
                owner.layoutGraph.T(sprD, minX, minY);
            }

            internal NodeSizeAdjuster(DjH owner)
            {
                this.owner = owner;
            }
        }
    }

}
