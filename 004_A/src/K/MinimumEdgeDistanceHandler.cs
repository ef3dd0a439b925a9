/*
 * Sets a new distance through a on edges whose al value is exactly 0 or 50. The new distance is
 * the edge's integer from the provider under cNO.N when that integer is above 0, and otherwise the
 * layout's q value. Edges with any other al value keep it.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> Assigns the minimum distance to edges that have none or the default one. </summary>
    internal sealed class MinimumEdgeDistanceHandler : cNV
    {
        private cNO layout;

        internal MinimumEdgeDistanceHandler(cNO layout)
        {
            this.layout = layout;
        }

        public void gn(cND context, cNk model)
        {
            MO minimumDistances = model.@do().ns(cNO.N);
            Mw edges = model.@do().Rl();
            while (edges.o)
            {
                MU edge = edges.j;
                cNk.LQO edgeLayout = (cNk.LQO)model.WC(edge);
                if (edgeLayout.al() == 0d || edgeLayout.al() == 50d)
                {
                    double distance = layout.q();
                    if (minimumDistances != null)
                    {
                        int value = minimumDistances.T(edge);
                        // A stored 12 gives 12; a stored 0 or negative value keeps q.
                        if (value > 0)
                        {
                            distance = value;
                        }
                    }
                    edgeLayout.a(distance);
                }
                edges.s();
            }
        }
    }
}
