/*
 * Maps graph nodes to decomposition-tree nodes (BSF) and holds the tree root r. x builds a BSF
 * and, when it has a graph node, registers that node so a(rF) can find it. AX sets the root,
 * building a node-less one when given null.
 */
using M;
namespace M
{
    internal sealed class BSn : BFF
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected rx treeNodes;
        public BSn()
        {
            treeNodes = new Ga();
        }

        public BSn(zaldaNia.jalsaTro.Algorithms.Graph graph) : this()
        {
            a(graph);
        }

        public void x()
        {
        }

        public BSF JJ(BSF parent, rF node)
        {
            return x(parent, null, node);
        }

        public BSF x(BSF parent, BM children, rF node)
        {
            BSF created = new BSF(parent, children, node);

            if (node != null)
            {
                JJ(node, created);
            }
            return created;
        }

        public void h()
        {
            r = null;
        }

        public void Q()
        {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(zaldaNia.jalsaTro.Algorithms.Graph value)
        {
            graph = value;
        }

        /// <summary>
        /// A null argument still produces a root, so r is non-null after AX.
        /// </summary>
        public void AX(BSF root)
        {
            if (root == null)
            {
                r = x(null, null, null);
                return;
            }

            r = root;
        }

        public void JJ(rF node, BSF treeNode)
        {
            treeNodes.u(node, treeNode);
        }

        public BSF a(rF node)
        {
            return (BSF)treeNodes.gn(node);
        }

        public rF a(BSF treeNode)
        {
            return treeNode.a();
        }

        public override string ToString()
        {
            return BSU.S(this);
        }

        public void p()
        {
            rt iterator = ((rW)treeNodes.gn()).g();

            while (iterator.R)
            {
                rF node = (rF)iterator.o();

                if (node.I == null)
                {
                    iterator.F();
                }
            }
        }
    }
}
