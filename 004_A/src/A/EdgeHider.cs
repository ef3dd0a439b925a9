/*
 * Collects every edge of an AGS's graph whose BE flag is set, keeps it in hiddenEdges and passes
 * it to the graph's YE. Restore later hands each kept edge to the graph's OE and updates the AGS.
 * Restore depends on Hide having filled hiddenEdges on the same structure.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    internal class EdgeHider
    {
        /// <summary>
        /// Filled only by Hide and read only by Restore through DS().
        /// </summary>
        private UBE hiddenEdges;
        private AGS structure;

        public EdgeHider(AGS structure)
        {
            hiddenEdges = new UBE();
            this.structure = structure;
        }

        public virtual void Hide()
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = structure.Q();
            for (YBE edges = graph.ZS(); edges.O; edges.G())
            {
                if (edges.PE.BE)
                {
                    // The edge is stored before YE is called, so Restore can still reach it
                    // afterwards.
                    hiddenEdges.EE(edges.PE);
                    graph.YE(edges.PE);
                }
            }
        }

        public virtual void Restore()
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = structure.Q();
            for (YBE edges = hiddenEdges.DS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                // When the O end's KE is nonzero, the edge is paired with a partner edge through
                // P. When it is zero, the edge goes through D and H, and then T on the FE() of
                // J().
                if (edge.O.KE != 0)
                {
                    ABE partner = null;
                    for (YBE adjacent = edge.O.JE(); adjacent.O; adjacent.G())
                    {
                        // The first adjacent edge is a fallback partner. Any later one whose G
                        // group has an S() with CE of 1 overrides it, so the last such edge wins.
                        if (partner == null)
                        {
                            partner = adjacent.PE;
                        }
                        if (structure.G(adjacent.PE).S().CE == 1)
                        {
                            partner = adjacent.PE;
                        }
                    }
                    graph.OE(edge);
                    structure.P(partner, edge);
                    structure.O();
                }
                else
                {
                    graph.OE(edge);
                    structure.D(edge);
                    structure.H();
                    structure.T(structure.J().FE());
                }
            }
        }
    }
}
