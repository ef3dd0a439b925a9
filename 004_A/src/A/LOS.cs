/*
 * Walks a tree of IHS items from a root and hands each item to visitor.T, taking each item's
 * children from its R() cursor. S and P share one loop over an MBE. They differ only in adding
 * children with MBE.I versus MBE.V, and that choice sets the visit order. L recurses, so every
 * child subtree is visited before its parent. The GHS overloads of S and P call each other's IHS
 * forms, starting from tree.F().
 */
namespace A
{
    internal class LOS
    {
        public static void S(FHS visitor, IHS root)
        {
            MBE pending = new MBE();
            pending.I(root);
            while (!pending.G)
            {
                IHS item = (IHS)pending.BE();
                visitor.T(item);
                JU children = item.R();
                while (children.O)
                {
                    pending.I((IHS)children.SE);
                    children.G();
                }
            }
        }

        /// <summary>
        /// Takes the root from tree.F() and runs P's IHS loop, not S's.
        /// </summary>
        public static void S(FHS visitor, GHS tree)
        {
            P(visitor, tree.F());
        }

        public static void P(FHS visitor, IHS root)
        {
            MBE pending = new MBE();
            pending.V(root);
            while (!pending.G)
            {
                IHS item = (IHS)pending.BE();
                visitor.T(item);
                JU children = item.R();
                while (children.O)
                {
                    pending.V((IHS)children.SE);
                    children.G();
                }
            }
        }

        /// <summary>
        /// Takes the root from tree.F() and runs S's IHS loop.
        /// </summary>
        public static void P(FHS visitor, GHS tree)
        {
            S(visitor, tree.F());
        }

        /// <summary>
        /// Post-order: the root is passed to the visitor only after all its children's subtrees.
        /// The recursion depth grows with the tree's depth.
        /// </summary>
        public static void L(FHS visitor, IHS root)
        {
            JU children = root.R();
            while (children.O)
            {
                IHS child = (IHS)children.SE;
                L(visitor, child);
                children.G();
            }
            visitor.T(root);
        }

        public static void L(FHS visitor, GHS tree)
        {
            L(visitor, tree.F());
        }
    }
}
