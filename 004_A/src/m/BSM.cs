/*
 * Walks a tree of BSS nodes and passes each node to visitor.kc. Y and U use a BM worklist: each
 * step removes one node with m(), visits it and adds its children, through x in Y and through n in
 * U. V recurses so that each child subtree is visited before its parent, and h and W start U and V
 * from tree.gy().
 */
using M;
namespace M
{
    internal sealed class BSM
    {
        public static void Y(BSG visitor, BSS root)
        {
            BM pending = new BM();

            pending.x(root);

            while (!pending.m)
            {
                BSS current = (BSS)pending.m();

                visitor.kc(current);

                Bt children = current.it();

                while (children.I)
                {
                    pending.x((BSS)children.t);
                    children.X();
                }
            }
        }

        public static void h(BSG visitor, BSe tree)
        {
            U(visitor, tree.gy());
        }

        public static void U(BSG visitor, BSS root)
        {
            BM pending = new BM();

            pending.n(root);

            while (!pending.m)
            {
                BSS current = (BSS)pending.m();
                visitor.kc(current);
                Bt children = current.it();

                while (children.I)
                {
                    pending.n((BSS)children.t);
                    children.X();
                }
            }
        }

        /// <summary>
        /// This is a post-order walk: for a root with children c1 and c2, kc sees c1's subtree,
        /// then c2's subtree, then the root.
        /// </summary>
        public static void V(BSG visitor, BSS root)
        {
            Bt children = root.it();

            while (children.I)
            {
                BSS child = (BSS)children.t;

                V(visitor, child);
                children.X();
            }
            visitor.kc(root);
        }

        public static void W(BSG visitor, BSe tree)
        {
            V(visitor, tree.gy());
        }
    }
}
