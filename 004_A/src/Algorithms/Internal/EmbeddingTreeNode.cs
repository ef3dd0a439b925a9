/*
 * Tree node that carries the graph node it stands for; the parameterless constructor makes a node
 * with no parent, children or graph node, and the text form shows the node and its depth.
 */
namespace Algorithms.Internal
{
    internal sealed class EmbeddingTreeNode : TreeNode
    {
        protected Node node;

        public EmbeddingTreeNode() : this(null, null, null)
        {
        }

        public EmbeddingTreeNode(EmbeddingTreeNode parent, ObjectList children, Node node) : base(parent, children)
        {
            this.node = node;
        }

        public Node Node
        {
            get { return node; }
            set { node = value; }
        }

        public override string ToString()
        {
            return string.Concat(new object[] { "\n\nNode: ", node, "\nDepth: ", depth });
        }
    }
}
