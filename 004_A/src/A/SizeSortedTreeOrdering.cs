/*
 * Orders the nodes of a TreeOrdering by the largest group size among the groups whose edges have
 * that node as their O end. The AGS constructor records that maximum per node index, buckets the
 * nodes by it, and writes them into sortedNodes from the back. Larger values therefore come first.
 * R hands sortedNodes out in array order. The other constructors leave sortedNodes null, and R
 * then falls back to the base order.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    internal class SizeSortedTreeOrdering : TreeOrdering
    {
        internal AGS graphStructure;
        internal KSE[] sortedNodes;

        public SizeSortedTreeOrdering()
        {
            sortedNodes = null;
        }

        public SizeSortedTreeOrdering(AGS structure) : base(structure.Q())
        {
            sortedNodes = null;
            // Indexed by the U of each edge's O end. For example, a node on groups of CE 2 and 5
            // ends with 5.
            int[] groupSizes = new int[bpa.BS];
            for (QSC groups = structure.J(); groups.O; groups.G())
            {
                ZSC group = groups.FE();
                int size = group.S().CE;
                for (YBE edges = group.S(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    groupSizes[edge.O.U] = System.Math.Max(groupSizes[edge.O.U], size);
                }
            }
            sortedNodes = bpa.VS();
            // Buckets are indexed by the size itself, so every recorded size must be below 2 *
            // bpa.SS.
            MBE[] buckets = new MBE[bpa.SS * 2];
            for (int i = 0; i < groupSizes.Length; i++)
            {
                if (buckets[groupSizes[i]] == null)
                {
                    buckets[groupSizes[i]] = new MBE();
                }
                // Node i of the VS() array is bucketed under groupSizes[i], so the two arrays are
                // matched by position.
                buckets[groupSizes[i]].M((object)sortedNodes[i]);
            }
            // Filling from the last slot while walking the buckets upward puts the largest sizes
            // at the front. With sizes 1 and 3, the size-1 nodes land at the end and the size-3
            // nodes before them.
            int position = sortedNodes.Length - 1;
            for (int bucket = 0; bucket < buckets.Length; bucket++)
            {
                if (buckets[bucket] == null)
                {
                    continue;
                }
                HG nodes = buckets[bucket].HE();
                while (nodes.I)
                {
                    sortedNodes[position] = (KSE)nodes.Z();
                    position--;
                }
            }
        }

        public SizeSortedTreeOrdering(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
            sortedNodes = null;
        }

        protected override void L()
        {
        }

        internal override HG R()
        {
            if (sortedNodes == null)
            {
                return base.R();
            }
            // Each call returns a fresh enumerator starting at index 0.
            return new SortedNodeEnumerator(this);
        }

        private sealed class SortedNodeEnumerator : HG
        {
            internal int index;
            private readonly SizeSortedTreeOrdering owner;

            public SortedNodeEnumerator(SizeSortedTreeOrdering owner)
            {
                this.owner = owner;
                index = 0;
            }

            public bool I
            {
                get { return index < owner.sortedNodes.Length; }
            }

            public object Z()
            {
                // The index is bumped first and the previous slot is returned, so nodes come out
                // from 0 up to Length - 1.
                index++;
                return owner.sortedNodes[index - 1];
            }

            /// <summary>
            /// Removal does nothing here, whereas TreeOrdering's enumerators throw.
            /// </summary>
            public void Q()
            {
            }
        }
    }
}
