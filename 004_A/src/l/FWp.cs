/*
 * Holds a source node, a target node, a distance, a weight and an FWx direction, all set once in
 * the constructor and returned by the five getters. FWv builds one per group size, with RightDown
 * as source, LeftUp as target and weight 1.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed class FWp
    {
        private uA source;
        private uA target;
        private int distance;
        private int weight;
        private FWx direction;
        /// <summary>
        /// FWv passes a group's width with direction s and its height with direction cgt.
        /// </summary>
        public FWp(uA source, uA target, int distance, int weight, FWx direction)
        {
            this.source = source;
            this.target = target;
            this.distance = distance;
            this.weight = weight;
            this.direction = direction;
        }
        public uA e()
        {
            return this.source;
        }
        public uA b()
        {
            return this.target;
        }
        public int d()
        {
            return this.distance;
        }
        public int a()
        {
            return this.weight;
        }
        public FWx c()
        {
            return this.direction;
        }
    }
}
