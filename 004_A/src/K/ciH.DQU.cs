/*
 * Holds the per-node state that ciH's force loop reads and updates: position, temperature, the
 * last force and its correlation, radius, and grouping fields. The constructor picks the starting
 * position by initMode. Mode 1 places the node at the origin. Mode 0 scatters it at random in a
 * cube whose half-width is 0.45·size times a value derived from count. Any other mode copies the
 * graph's X and Y, and only fixed nodes get a random depth.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
    public partial class ciH
    {
        internal sealed class NodeData
        {
            public readonly Hg Node;
            public double LastForceX;
            public double LastForceY;
            public double LastForceZ;
            public double LastForceLength;
            public int Component;
            public double Temperature;
            public double X;
            public double Y;
            public double Z;
            public double Radius;
            public double LastCorrelation;
            public readonly bool Fixed;
            public int Level;
            public sbyte Kind;
            public ciH.NodeData Parent;
            public double Size;
            public double SizeDivisor;

            internal NodeData(Hg node, double temperature, bool isFixed, double size, int count, yN random, Xa graph, sbyte initMode)
            {
                Node = node;
                // Starts above zero because UpdateTemperature returns early when LastForceLength
                // is zero; with this value it can work from the node's first move.
                LastForceLength = 0.0001;
                Fixed = isFixed;
                Temperature = temperature;
                // Starting positive means that on the first update the sign of the new correlation
                // alone decides which temperature rate applies.
                LastCorrelation = 1.0;
                // A quarter of the sum of the two values the graph returns for the node; for
                // example, 40 and 20 give a radius of 15.
                Radius = (graph.t(node) + graph.e(node)) / 4.0;
                Size = size;
                switch (initMode)
                {
                    case 1:
                        X = (Y = (Z = 0.0));
                        return;

                    case 0:
                    {
                        double spread = 0.45 * size * Hg.FH.Fs.S(count, 'Υ', 'Ϛ');
                        X = random.W(-spread, spread);
                        Y = random.W(-spread, spread);
                        Z = random.W(-spread, spread);
                        return;
                    }
                }
                // Fixed nodes get a random depth within ±0.3·size; other nodes stay on the Z = 0
                // plane.
                X = graph.n(node).a_;
                Y = graph.n(node).b_;
                if (Fixed)
                {
                    Z = random.W(-size * 0.3, size * 0.3);
                }
                else
                {
                    Z = 0.0;
                }
            }
        }
    }
}
