/*
 * Holds one immutable sample: a simulation and one of its items, plus two 3D points, (X1, Y1, Z1)
 * and (X2, Y2, Z2). All values are set in the constructor and exposed only through getters.
 */
namespace t
{
    internal static class ForceSupport
    {
        /// <summary>
        /// Every field is readonly and no property has a setter, so a sample never changes after
        /// construction.
        /// </summary>
        internal sealed class ForceSample
        {
            private readonly FrN simulation;
            private readonly FFs item;
            private readonly double x1;
            private readonly double y1;
            private readonly double z1;
            private readonly double x2;
            private readonly double y2;
            private readonly double z2;

            /// <summary>
            /// Stores the arguments as given, with no checks. A null simulation or item is kept,
            /// and the getters return it unchanged.
            /// </summary>
            public ForceSample(FFl simulation, FFs item, double x1, double y1, double z1, double x2, double y2, double z2)
            {
                this.simulation = simulation;
                this.item = item;
                this.x1 = x1;
                this.y1 = y1;
                this.z1 = z1;
                this.x2 = x2;
                this.y2 = y2;
                this.z2 = z2;
            }

            public FrN Simulation
            {
                get { return simulation; }
            }

            public FFs Item
            {
                get { return item; }
            }

            public double X2
            {
                get { return x2; }
            }

            public double Y2
            {
                get { return y2; }
            }

            public double Z2
            {
                get { return z2; }
            }

            public double X1
            {
                get { return x1; }
            }

            public double Y1
            {
                get { return y1; }
            }

            public double Z1
            {
                get { return z1; }
            }
        }
    }
}
