/*
 * Runs a planar embedding on the graph held in the planar information, which must be set through
 * BE before EE is called. EE logs the settings, snapshots the original edges, prepares
 * multiple-edge and self-loop handling, embeds with the embedder built by S, reinserts the edges
 * that embedder created, optionally reroutes edges, and finally chooses the outer face. The other
 * setters only take effect if called before EE. One timer is restarted before each phase and read
 * after it, filling the three time fields that P, F and V return.
 */
using System;
using System.Text;
using Y;
namespace A
{
    /// <summary>
    /// Computes a combinatorial embedding of a planarized graph.
    /// </summary>
    internal class ESC : UHS
    {
        private AGS planarInformation;
        private bool randomize;
        private bool rerouteEdges;
        private bool useBiconnectedComponents;
        private bool processComponents;
        private PNS timer;
        /// <summary>
        /// The three time fields are set only by EE, so they read zero until EE has run once.
        /// </summary>
        private int embeddingTime;
        private int reinsertionTime;
        private int reroutingTime;
        /// <summary>
        /// -1 means unbounded; EE logs this case separately and otherwise passes the value to the
        /// rerouting call.
        /// </summary>
        private int rerouteIterationBound = -1;
        /// <summary>
        /// Not used by rerouting in EE; S hands it to the heuristic that backs the default
        /// embedder.
        /// </summary>
        private int upperRerouteIterationBound = 30;
        public ESC()
        { timer = new PNS(); }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void BE(AGS value)
        {
            planarInformation = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool T()
        {
            return rerouteEdges;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void L(bool value)
        {
            rerouteEdges = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool R()
        {
            return useBiconnectedComponents;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(bool value)
        {
            useBiconnectedComponents = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool S()
        {
            return processComponents;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(bool value)
        {
            processComponents = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int I()
        {
            return rerouteIterationBound;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(int value)
        {
            rerouteIterationBound = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool K()
        {
            return randomize;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void T(bool value)
        {
            randomize = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int L()
        {
            return upperRerouteIterationBound;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int iter)
        {
            upperRerouteIterationBound = iter;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int P()
        {
            return embeddingTime;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int F()
        {
            return reinsertionTime;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int V()
        {
            return reroutingTime;
        }
        /// <summary>
        /// The main method of this algorithm.
        /// Depending on the settings the algorithm embeds the biconnected components,
        /// reinserts the edges, optionally reroutes edges and finally selects the
        /// outer face.
        /// </summary>
        /// <effects>A combinatorial embedding is produced.</effects>
        public virtual void EE()
        {
            StringBuilder text = new StringBuilder();
            text.Append("\n***************************************");
            text.Append("********   PLANAR EMBEDDING    ********");
            text.Append("***************************************");
            HDC.T(this, 0, text);
            text = new StringBuilder();
            text.Append("\nSETTINGS:");
            text.Append("  use biconnected components: " + useBiconnectedComponents);
            text.Append("  edge rerouting enabled    : " + rerouteEdges);
            // The -1 sentinel is shown as "no bound" in the log.
            if (rerouteIterationBound == -1)
                text.Append("  no reroute iterations bound");
            else
                text.Append("  reroute iterations        : " + rerouteIterationBound);
            text.Append("  allow randomization       : " + randomize + "\n");
            HDC.T(this, 3, text);
            // The check comes after the settings are logged, so the log is written even when EE
            // fails here.
            if (planarInformation == null)
                throw new Exception("Forgot to set PlanarInformation!");
            QX steps = QX.EE(planarInformation.Q());
            steps.O();
            XCC multipleEdges = new XCC(planarInformation);
            multipleEdges.S();
            // The edge list is captured before any embedding step, so rerouting later receives the
            // edges the graph had at the start.
            UBE originalEdges = new UBE(planarInformation.Q().ZS());
            WSC selfLoops = new WSC();
            selfLoops.S(planarInformation.Q());
            timer.V();
            VUS embedder;
            // Both branches use the JSC.V embedder from S; the biconnected setting only decides
            // whether MXS wraps it.
            if (useBiconnectedComponents)
                embedder = new MXS(S(JSC.V));
            else
                embedder = S(JSC.V);
            embedder.KE(planarInformation);
            embeddingTime = (int)timer.L();
            if (processComponents)
            {
                WCC componentProcessor = new WCC();
                componentProcessor.I(planarInformation);
            }
            steps.O();
            ISC reinserter = new ISC(planarInformation);
            UBE newEdges = embedder.Q();
            HDC.T(this, 3, "HANDLE MULTIPLE EDGES !");
            // Multiple edges and self-loops are finished only after embedding, and self-loops also
            // receive the edges the embedder created.
            multipleEdges.P();
            selfLoops.S(planarInformation, newEdges);
            selfLoops.S();
            timer.V();
            HDC.T(this, 0, "REINSERTION: " + newEdges.Count + "  graph edges");
            reinserter.P(newEdges);
            // This consistency check runs only when HDC.K reports true for this instance;
            // otherwise a failed embedding passes silently.
            if (HDC.K(this) && !planarInformation.U())
                throw new Exception("Combinatorial Embedder failed !");
            reinsertionTime = (int)timer.L();
            timer.V();
            // steps.O() comes first in the condition, so it is evaluated even when rerouting is
            // off; rerouting needs both a false result from it and rerouteEdges set.
            if (!steps.O() && rerouteEdges)
            {
                HDC.T(this, 0, "REROUTE EDGES");
                HDC.T(this, 0, "  number of crossings (before rerouting): " + planarInformation.K());
                // Crossing counts are logged before and after, so the gain from rerouting shows in
                // the log.
                reinserter.S(rerouteIterationBound, originalEdges);
                HDC.T(this, 0, "  number of crossings (after rerouting): " + planarInformation.K());
            }
            reroutingTime = (int)timer.L();
            steps.O();
            ZSC outerFace = null;
            // The face with the largest S().CE wins and ties keep the earlier face. For values 3,
            // 7, 7 the first face with 7 is chosen. With no faces the outer face stays null and is
            // passed on as null.
            for (QSC faces = planarInformation.J(); faces.O; faces.G())
            {
                ZSC face = faces.FE();
                if (outerFace == null || outerFace.S().CE < face.S().CE)
                    outerFace = face;
            }
            planarInformation.T(outerFace);
            planarInformation.O();
            HDC.T(this, 0, "\n**********************************");
            HDC.T(this, 0, "***** PLANAR EMBEDDING DONE! *****");
            HDC.T(this, 0, "**********************************\n");
        }
        public virtual void SE()
        {
            planarInformation.V();
            planarInformation.LE();
        }
        /// <summary>
        /// JSC.L gives the SSC embedder and JSC.V gives NCC over a heuristic configured with the
        /// current randomize flag and upper bound. Any other value returns null.
        /// </summary>
        protected virtual VUS S(JSC algo)
        {
            switch (algo)
            {
                case JSC.L:
                    return new SSC();
                case JSC.V:
                    {
                        MUS heuristic = new MUS();
                        heuristic.L(randomize);
                        heuristic.S(upperRerouteIterationBound);
                        return new NCC(heuristic);
                    }
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
