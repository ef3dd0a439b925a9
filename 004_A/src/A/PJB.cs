/*
 * Builds an IJB decomposition tree that mirrors a graph's node hierarchy, read through an IFM,
 * level by level from the hierarchy's D node under a root entry that wraps no node.
 */
namespace A {
    internal class PJB {
        public PJB() {
        }

        public static IJB G(OFC graph) {
            IFM hierarchy = new IFM(graph);
            IJB tree = new IJB(graph);
            TGC nodeQueue = new TGC();
            TGC entryQueue = new TGC();
            tree.M(null);
            entryQueue.MC((UJB) tree.L());
            nodeQueue.MC(hierarchy.D);
            // The node and entry work lists are filled and emptied in lockstep, so each popped
            // node pairs with the entry made for it. Only children for which O holds are queued
            // and expanded further.
            while (!nodeQueue.Q) {
                DBC parentNode = (DBC) nodeQueue.BC();
                UJB parentEntry = (UJB) entryQueue.BC();
                SCC children = hierarchy.F(parentNode).XB();
                while (children.J) {
                    DBC child = children.LC;
                    UJB childEntry = tree.G(parentEntry, null, child);
                    parentEntry.G(childEntry);
                    if (hierarchy.O(child)) {
                        entryQueue.MC(childEntry);
                        nodeQueue.MC(child);
                    }

                    children.Q();
                }
            }

            hierarchy.V();
            return tree;
        }
    }
}
