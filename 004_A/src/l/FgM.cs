/*
 * Treats a graph as a rooted tree whose root K is the first node with w equal to 0. The root is
 * found at construction, and b searches again on each call while K is still null. c reports the
 * tree's height, and J and Q follow a node's Q().W edge to its u end.
 */
namespace l
{
    internal sealed class FgM
    {
        internal uM r;
        internal uA K;

        public FgM(uM graph)
        {
            r = graph;
            this.FindRoot();
        }

        public uA J(uA node)
        {
            Fz edge = Q(node);
            return (edge != null) ? edge.u : null;
        }

        public Fz Q(uA node)
        {
            return node.Q().W;
        }

        public bool i(uA node)
        {
            return (K == node);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uA b()
        {
            if (K == null)
            {
                this.FindRoot();
            }

            return K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int c()
        {
            if (K == null)
            {
                // An empty or rootless graph reports -1 instead of a height.
                return -1;
            }
            else
            {
                return Depth(K);
            }
        }

        /// <summary>
        /// Counts levels recursively: a node with no children gives 1, and each parent adds one to
        /// the value folded over its children through FYb.l.
        /// </summary>
        private int Depth(uA node)
        {
            int depth = 0;

            for (uY children = node.R(); children.l; children.D())
            {
                depth = FYb.l(depth, Depth(children.t), 952, 930);
            }

            return depth + 1;
        }

        public bool X(uA node)
        {
            return node.s == 0;
        }

        private void FindRoot()
        {
            for (uY nodes = r.OF(); nodes.l; nodes.D())
            {
                if (nodes.t.w == 0)
                {
                    K = nodes.t;
                    return;
                }
            }
        }
    }
}
