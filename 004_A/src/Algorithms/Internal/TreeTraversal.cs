/*
 * Static walks over the children of ITreeNode objects: breadth-first with a queue, preorder
 * depth-first with a stack, and recursive postorder. Each walk calls the visitor once for every
 * node reachable from its start.
 */
namespace Algorithms.Internal
{
    internal sealed class TreeTraversal
    {
        /// <summary>
        /// Queue order means a node's children wait behind every node already queued, which gives
        /// level order.
        /// </summary>
        public static void BreadthFirst(ITreeVisitor visitor, ITreeNode start)
        {
            ObjectList pending = new ObjectList();
            pending.AddLast(start);
            while (!pending.IsEmpty)
            {
                ITreeNode current = (ITreeNode)pending.PopFirst();
                visitor.Visit(current);
                for (ICursor children = current.GetChildren(); children.Ok; children.Next())
                {
                    pending.AddLast((ITreeNode)children.Current);
                }
            }
        }

        public static void DepthFirst(ITreeVisitor visitor, ITree tree)
        {
            DepthFirst(visitor, tree.GetRoot());
        }

        /// <summary>
        /// Children are pushed to the front one at a time, so a node's last child is visited first,
        /// and a node is always visited before its descendants.
        /// </summary>
        public static void DepthFirst(ITreeVisitor visitor, ITreeNode start)
        {
            ObjectList pending = new ObjectList();
            pending.AddFirst(start);
            while (!pending.IsEmpty)
            {
                ITreeNode current = (ITreeNode)pending.PopFirst();
                visitor.Visit(current);
                for (ICursor children = current.GetChildren(); children.Ok; children.Next())
                {
                    pending.AddFirst((ITreeNode)children.Current);
                }
            }
        }

        /// <summary>
        /// Visits the children in cursor order before the node itself; the recursion goes as deep
        /// as the tree is tall.
        /// </summary>
        public static void PostOrder(ITreeVisitor visitor, ITreeNode node)
        {
            for (ICursor children = node.GetChildren(); children.Ok; children.Next())
            {
                ITreeNode child = (ITreeNode)children.Current;
                PostOrder(visitor, child);
            }
            visitor.Visit(node);
        }

        public static void PostOrder(ITreeVisitor visitor, ITree tree)
        {
            PostOrder(visitor, tree.GetRoot());
        }

        public TreeTraversal()
        {
        }
    }
}
