/*
 * Answers structural questions about a tree of ZWB nodes using only the parent link P, the depth
 * H, the root test R and the L test. It finds the root, tests whether two nodes share a parent,
 * and lifts two nodes to a common level. It also prints a whole tree by running FJB's S-based walk
 * with the nested RJB visitor, which concatenates each node's ToString.
 */
using System;

namespace A {
    internal class LJB {
        public LJB() {
        }

        public static ZWB G(ZWB node) {
            ZWB current = node;
            // Assumes that the chain of P parents reaches a node whose R is true.
            while (!current.R()) {
                current = current.P();
            }

            return current;
        }

        public static bool M(ZWB first, ZWB second) {
            if (first.R() || second.R()) {
                return false;
            }

            return first.P() == second.P();
        }

        public static ZWB[] G(ZWB first, ZWB second) {
            if (first.R() || second.R()) {
                throw new Exception("Node is Root Node !!");
            }

            // Both nodes are lifted to the same depth and then climbed in step until their parents
            // match; for depths 3 and 1, the first climbs twice and then both rise together. The
            // result is a pair of siblings, or the same node twice when one node was an ancestor
            // of the other.
            ZWB a = first;
            ZWB b = second;
            while (a.H() > b.H()) {
                a = a.P();
            }
            while (a.H() < b.H()) {
                b = b.P();
            }

            while (!M(a, b)) {
                a = a.P();
                b = b.P();
            }

            ZWB[] pair = new ZWB[] {
                a, b
            };
            return pair;
        }

        public static ZWB I(ZWB first, ZWB second) {
            ZWB[] pair = G(first, second);
            // Returns the parent of that sibling pair.
            return pair[0].P();
        }

        public static ZWB P(ZWB first, ZWB second) {
            if (first.R() || second.R()) {
                throw new Exception("Node is Root Node !!");
            }

            // Returns whichever node lies on the other's path to the root, either one if they are
            // equal, or null when neither is an ancestor of the other.
            ZWB a = first;
            ZWB b = second;
            while (a.H() > b.H()) {
                a = a.P();
            }
            if (a == b) {
                return b;
            }

            while (a.H() < b.H()) {
                b = b.P();
            }
            if (a == b) {
                return a;
            }

            return null;
        }

        public static ZWB I(ZWB root) {
            ZWB current = null;
            bool found = false;
            TGC queue = new TGC();
            queue.S(root);
            // The loop ends only on finding a node whose L is true, so the subtree of root must
            // contain one.
            while (!found) {
                current = (ZWB) queue.BC();
                if (current.L()) {
                    found = true;
                    continue;
                }

                JT children = current.U();
                while (children.J) {
                    queue.S((ZWB) children.YC);
                    children.Q();
                }
            }

            return current;
        }

        public static string P(ZWB root) {
            LJB.RJB visitor = new LJB.RJB();
            FJB.G(visitor, root);
            return visitor.ToString();
        }

        public static string P(ITB tree) {
            return P(tree.L());
        }

        public class RJB : NWB {
            internal string text = String.Empty;

            public RJB() {
            }

            public virtual void P(ZWB node) {
                // Text is appended with no separator, so the output layout comes from each node's
                // own ToString.
                text += node.ToString();
            }

            public override string ToString() {
                return text;
            }
        }
    }
}
