/*
 * Holds the fixed inputs for laying out one subgraph: the graph, the subgraph's root layout node,
 * a center point, a minimum distance, an equal distance and a force scaling. All are set once in
 * the constructor and read back through getters.
 */
using zaldaNia.jalsaTro.Layout;

namespace p
{
    internal static class Lyk
    {
        internal sealed class Try
        {
            public Try(LLF runnableGraph, LLB subGraphRoot, double centerX, double centerY, double centerZ, double minDistance, double equalDistance, double forceScaling)
            {
                // The LLF argument is stored as Lgg, so e() hands it back only under that type.
                graph = runnableGraph;
                root = subGraphRoot;
                this.centerX = centerX;
                this.centerY = centerY;
                this.centerZ = centerZ;
                this.minDistance = minDistance;
                this.equalDistance = equalDistance;
                this.forceScaling = forceScaling;
            }

            public Lgg e()
            {
                return graph;
            }

            public LLB a()
            {
                return root;
            }

            /// <summary>
            /// g returns minDistance, f returns equalDistance and d returns forceScaling.
            /// </summary>
            public double g()
            {
                return minDistance;
            }

            public double f()
            {
                return equalDistance;
            }

            public double d()
            {
                return forceScaling;
            }

            /// <summary>
            /// h, c and b return the center's x, y and z.
            /// </summary>
            public double h()
            {
                return centerX;
            }

            public double c()
            {
                return centerY;
            }

            public double b()
            {
                return centerZ;
            }

            private readonly Lgg graph;

            private readonly LLB root;

            private readonly double centerX;

            private readonly double centerY;

            private readonly double centerZ;

            private readonly double minDistance;

            private readonly double equalDistance;

            private readonly double forceScaling;
        }
    }
}
