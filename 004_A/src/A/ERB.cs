using zaldaNia.jalsaTro.Algorithms;

namespace A
{

    /// <summary>A range of values given by a lower and an upper bound.</summary>
    internal class ERB
    {
        private readonly int lower;
        private readonly int upper;
        /// <summary>Creates a new range with the specified values.</summary>
        internal ERB(int lower, int upper)
        {
            this.lower = lower;
            this.upper = upper;
        }
        /// <summary>Returns the upper bound.</summary>
        public virtual int M()
        {
            return upper;
        }

        /// <summary>Returns the lower bound.</summary>
        public virtual int G()
        {
            return lower;
        }

        /// <summary>Computes the range for the given node.</summary>
        public static ERB G(DBC node, OFC graph)
        {
            // Without AMC info there is no layer data, so the range collapses to 0..0.
            AMC info = AMC.IC(graph);
            if (info == null)
            {
                return new ERB(0, 0);
            }
            GCC provider = graph.LC(AMC.M);
            SMC group = (SMC)provider.F(node);
            // A node with no group, or an empty group, may lie in any layer from 0 to the last
            // index.
            if (group == null || group.I.Q)
            {
                // With five layers in info.Z this gives the range 0..4.
                return new ERB(0, info.Z.Count - 1);
            }
            // Start at the extreme values so the first member sets both bounds; the loop always
            // runs because the group is not empty here.
            int min = int.MaxValue;
            int max = int.MinValue;
            QQ cursor = group.I.ZC();
            while (cursor.S)
            {
                SMC.HMC item = (SMC.HMC)cursor.D();
                int value = item.I.K;
                min = System.Math.Min(min, value);
                max = System.Math.Max(max, value);
            }
            return new ERB(min, max);
        }
    }
}
