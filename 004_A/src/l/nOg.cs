/*
 * Orders the nodes of a grouped graph by working down a hierarchy. Items taken from a stack are
 * either added straight to the result, or expanded. When an item is expanded, the base numbering
 * runs on sourceGraph and each resulting node's hierarchy entry is pushed back onto the stack. The
 * nij helper brackets both the whole run and each expansion.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// A <tt>nOg</tt> computes a topological order for a graph whose nodes are
    /// organized in a hierarchy of groups.
    /// </summary>
    internal sealed class nOg : nOT
    {
        private Graph sourceGraph;
        private niH hierarchy;

        public nOg(Graph graph, niH hierarchy)
        {
            this.sourceGraph = graph;
            this.hierarchy = hierarchy;
        }

        public override void TK(DO toSeq)
        {
            nij helper = new nij(sourceGraph, hierarchy);
            helper.E();
            helper.v();
            nH stack = new nH();
            DO ds = new DO();
            pX cons = new pX(sourceGraph);
            helper.r();
            stack.g(hierarchy.gy());
            while (!stack.S)
            {
                niM item = (niM)stack.u();
                if (item.iw())
                {
                    toSeq.U(item.a());
                    continue;
                }
                helper.TT(item);
                cons.d();
                ds.Clear();
                // fu runs for each expanded item, so the base arrays are sized from sourceGraph
                // after helper.TT and cons.d.
                fu(sourceGraph);
                base.TK(ds);
                DM de = ds.P();
                de.T();
                while (de.r)
                {
                    stack.g(hierarchy.a(de.c));
                    de.U();
                }
                cons.r();
                helper.Y(item);
            }
            helper.I();
            helper.J();
            helper.q();
        }
    }
}
