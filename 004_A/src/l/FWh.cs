/*
 * Runs the L search and, when it throws FWh.a, repeats the call with the same ten arguments on a
 * new FiJ, so a caller always gets an int back from one implementation or the other.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed partial class FWh : FWn
    {
        protected FWq[] P;
        Graph w;
        int[] chc;
        int[] U;
        int[] chd;
        int[] che;
        int[] E;
        int chf;
        int G;
        FiA chg;
        uh Q;
        Fz[] chh;
        Fz[] chi;
        int[] R;
        internal object[] chj;
        internal int chk;
        internal uA chl;
        internal uA B;
        internal ug D;
        internal FiW[] chm;
        public int p(Graph graph, uA source, uA target, ug firstEdgeMap, ug secondEdgeMap, int limit, uh firstNodeMap, uh secondNodeMap, ug thirdEdgeMap, ug fourthEdgeMap)
        {
            try
            {
                return this.L(graph, source, target, firstEdgeMap, secondEdgeMap, limit, firstNodeMap, secondNodeMap, thirdEdgeMap, fourthEdgeMap);
            }
            catch (FWh.a)
            {
                return new FiJ().p(graph, source, target, firstEdgeMap, secondEdgeMap, limit, firstNodeMap, secondNodeMap, thirdEdgeMap, fourthEdgeMap);
            }
        }
        

        /// <summary>
        /// Thrown with the message "Unknown predecessor type !" to signal that p should switch to
        /// FiJ.
        /// </summary>
        [Serializable]
        internal sealed class a : Exception
        {

            internal a()
                : base("Unknown predecessor type !")
            {
            }
        }
    }
}
