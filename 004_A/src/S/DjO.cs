using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// <summary>
	/// A helper class that holds a copy of a laid out graph.
	/// </summary>
    internal class DjO
    {
        /**
         * The laid out graph.
         */
        protected DuL cmp;
        /**
         * The Graph.
         */
        protected Graph p;
        /**
         * The copy of the graph.
         */
        protected Graph I;

        /**
         * The Graph structure of the laidOutGraph.
         */
        protected DuD o;
        /**
         * The edge map of the copy edges to the original edges.
         */
        private eL originalEdges;
        /**
         * The edge map of the original edges to the copy edges.
         */
        private eL copyEdges;
        /**
         * The node map of the original nodes to the copy nodes.
         */
        private KP copyNodes;
        /**
         * The node map of the copy nodes to the original nodes.
         */
        private eX originalNodes;


        /**
         * Constructor.
         */
        public DjO(DuL laidOutGraph)
        {
            // The copy starts empty; Q must be called before any of the lookups return copy
            // elements.
            cmp = laidOutGraph;
            //laid out graph..
            p = cmp.d();
            o = cmp.e();

            // The copy graph..
            I = new Graph();
            originalEdges = I.pb();
            copyEdges = Kw.H();

            copyNodes = new Ks();
            originalNodes = I.pN();
        }

        /**
         * Releases the maps and clears the copy.
         */
        public virtual void dd()
        {
            // Each map is disposed by the graph that created it, so the original graph's edge map
            // is released through p, not through the copy.
            I.DQ(originalEdges);
            p.DQ(copyEdges);
            copyNodes.OT();
            I.DX(originalNodes);
            // The copy is cleared last, after its maps are handed back.
            I.M();
        }

        /**
         * Gets the original edge belonging to the given copy edge.
         */
        public virtual Dz Q(Dz dz)
        {
            return (Dz)originalEdges.u(dz);
        }

        /**
         * Gets the copy edge belonging to the given original edge.
         */
        public virtual Dz r(Dz dz)
        {
            return (Dz)copyEdges.u(dz);
        }

        /**
         * Gets the copy node belonging to the given original node.
         */
        public virtual eP Gp(DRG dRG)
        {
            return (eP)copyNodes.Ox(dRG);
        }

        /**
         * Gets the original node belonging to the given copy node.
         */
        public virtual DRG Gp(eP eP)
        {
            return (DRG)originalNodes.u(eP);
        }

        /**
         * Stores the connection between the edge and the copy in this class.
         */
        protected virtual void dA(Dz sn, Dz dn)
        {
            originalEdges.h(dn, sn);
            copyEdges.h(sn, dn);
        }

        /**
         * Stores the connection between the node and the copy in this class.
         */
        protected virtual void dA(DRG se, eP de)
        {
            copyNodes.N(se, de);
            originalNodes.h(de, se);
        }

        /**
         * Copy the graph structure...
         */
        public virtual void Q()
        {
            // Q can be called again; the copy and the node map are cleared first so that stale
            // copies do not survive.
            I.M();
            copyNodes.OT();

            cmp.U();
            DRa es = cmp.L();
            while (es.L)
            {
				DRG e = es.hd();
				eP se = I.W();
				dA(e, se);
				es.h();
			}

            // The second pass runs only after every node has a copy, so the lookup of the opposite
            // node's copy never misses.
            DRa nIte = cmp.L();
            while (nIte.L)
            {
				DRG nE = nIte.hd();
				eP sNE = Gp(nE);
				eD sEIte = nE.Q();
				while (sEIte.L)
				{
					Dz se = sEIte.h;
					// The first loop already gave every original node a copy; each original edge
					// gets its own directed copy, and the paired edge from H is handled when the
					// loop reaches its own source node.
					Dz siN = cmp.H(se);
					DRG si = cmp.D(siN);
					eP sI = Gp(si);
					Dz ssI = I.Q(sNE, sI);
					dA(se, ssI);
					((Df)sEIte).h();
				}
				nIte.h();
			}
        }
    }
}
