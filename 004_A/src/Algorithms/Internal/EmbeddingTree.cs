/*
 * Tree over graph nodes that builds its tree nodes and registers each one in a node-to-tree-node
 * map, so embedding code can look up a node's position and parent. The root may be a placeholder
 * that carries no graph node.
 */
namespace Algorithms.Internal
{
    internal sealed class EmbeddingTree : TreeBase
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected IObjectMap treeNodes;

        public EmbeddingTree()
        {
            treeNodes = new ObjectMap();
        }

        public EmbeddingTree(zaldaNia.jalsaTro.Algorithms.Graph graph) : this()
        {
            Graph = graph;
        }

        public void Prepare()
        {
        }

        public EmbeddingTreeNode CreateNode(EmbeddingTreeNode parent, Node node)
        {
            return CreateNode(parent, null, node);
        }

        /// <summary>
        /// Only tree nodes with a graph node are registered; a tree node built for null is left out
        /// of the lookup map.
        /// </summary>
        public EmbeddingTreeNode CreateNode(EmbeddingTreeNode parent, ObjectList children, Node node)
        {
            EmbeddingTreeNode treeNode = new EmbeddingTreeNode(parent, children, node);
            if (node != null)
            {
                this.Register(node, treeNode);
            }
            return treeNode;
        }

        /// <summary>
        /// Drops the root and starts a fresh map, so GetTreeNode no longer finds tree nodes created
        /// earlier.
        /// </summary>
        public void Clear()
        {
            root = null;
            treeNodes = new ObjectMap();
        }

        public void Release()
        {
        }

        public zaldaNia.jalsaTro.Algorithms.Graph Graph
        {
            set { graph = value; }
        }

        /// <summary>
        /// A null argument installs a new placeholder root with no graph node and no parent, and
        /// that root is not registered.
        /// </summary>
        public void SetRoot(EmbeddingTreeNode treeNode)
        {
            if (treeNode == null)
            {
                root = CreateNode(null, null, null);
                return;
            }
            root = treeNode;
        }

        public void Register(Node node, EmbeddingTreeNode treeNode)
        {
            treeNodes.Set(node, treeNode);
        }

        public EmbeddingTreeNode GetTreeNode(Node node)
        {
            return (EmbeddingTreeNode)treeNodes.Get(node);
        }

        public Node GetNode(EmbeddingTreeNode treeNode)
        {
            return treeNode.Node;
        }

        public override string ToString()
        {
            return TreeFormatter.Format(this);
        }
    }
}
