/*
 * Holds, for one node, its state, a state map and six numbers (x, y, z, dx, dy, dz) that are set
 * once in the constructor and only read afterwards through read-only properties.
 */
namespace zaldaNia.jalsaTro.Algorithms.Organic
{
    internal static class ForceData
    {
        internal sealed class NodeForceInput
        {
            private readonly NodeStateMap states;
            private readonly NodeState state;
            private readonly double x;
            private readonly double y;
            private readonly double z;
            private readonly double dx;
            private readonly double dy;
            private readonly double dz;

            /// <summary>
            /// Only assigns fields and checks nothing, so null values are stored as given and
            /// returned unchanged by the properties.
            /// </summary>
            public NodeForceInput(StateGraph states, NodeState state, double x, double y, double z, double dx, double dy, double dz)
            {
                this.states = states;
                this.state = state;
                this.x = x;
                this.y = y;
                this.z = z;
                this.dx = dx;
                this.dy = dy;
                this.dz = dz;
            }

            public NodeStateMap States
            {
                get { return states; }
            }

            public NodeState State
            {
                get { return state; }
            }

            public double Dx
            {
                get { return dx; }
            }

            public double Dy
            {
                get { return dy; }
            }

            public double Dz
            {
                get { return dz; }
            }

            public double X
            {
                get { return x; }
            }

            public double Y
            {
                get { return y; }
            }

            public double Z
            {
                get { return z; }
            }
        }
    }
}
