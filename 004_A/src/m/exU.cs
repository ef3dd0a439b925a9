/*
 * Static helpers over exO nodes linked through iv(): a pairing test, a climb to a matching pair, a
 * breadth-first search and text output. q holds only when neither node has ix() set and both
 * return the same iv(). r first evens out the iu() values of the two nodes and then climbs both
 * together until q holds. X and f build on the same leveling step.
 */
using System;

namespace m
{
    sealed class exU
    {
        public static bool q(exO node, exO other)
        {
            // Any node with ix() set never pairs, so q returns false instead of comparing iv().
            if (node.ix())
            {
                return false;
            }
            if (other.ix())
            {
                return false;
            }
            return node.iv() == other.iv();
        }

        public static exO[] r(exO node, exO other)
        {
            // Nodes with ix() set are rejected up front, so the climb always begins from nodes
            // that q can compare.
            if (node.ix())
            {
                throw new Exception("Node is Root Node !!");
            }
            if (other.ix())
            {
                throw new Exception("Node is Root Node !!");
            }
            exO first = node;
            exO second = other;
            // Example: if node.iu() is 3 and other.iu() is 1, first follows iv() while its iu()
            // stays above 1; after that, both nodes climb one iv() step at a time until q holds.
            while (first.iu() > second.iu())
            {
                first = first.iv();
            }
            while (first.iu() < second.iu())
            {
                second = second.iv();
            }
            while (!q(first, second))
            {
                first = first.iv();
                second = second.iv();
            }
            exO[] result = new exO[]
            {
                first,
                second
            };
            return result;
        }

        public static exO X(exO node, exO other)
        {
            exO[] pair = r(node, other);
            // Returns the iv() of the pair, which q guarantees is the same for both nodes.
            return pair[0].iv();
        }

        public static exO f(exO node, exO other)
        {
            if (node.ix())
            {
                throw new Exception("Node is Root Node !!");
            }
            if (other.ix())
            {
                throw new Exception("Node is Root Node !!");
            }
            exO first = node;
            exO second = other;
            while (first.iu() > second.iu())
            {
                first = first.iv();
            }
            // Reaching other itself after leveling means other lies on node's iv() chain, so other
            // is returned.
            if (first == second)
            {
                return second;
            }
            while (first.iu() < second.iu())
            {
                second = second.iv();
            }
            if (first == second)
            {
                return first;
            }
            // Neither node was reached from the other. Unlike r, no search for a shared iv() is
            // made and null is returned.
            return null;
        }

        public static exO q(exO root)
        {
            exO current = null;
            bool found = false;
            eB queue = new eB();
            queue.Y(root);
            while (!found)
            {
                // Children from it() are queued behind the nodes already waiting, so the result is
                // the first iw() node in level order below root.
                current = (exO)queue.x();
                if (current.iw())
                {
                    found = true;
                }
                else
                {
                    eU children = current.it();
                    while (children.Q)
                    {
                        queue.Y((exO)children.F);
                        children.L();
                    }
                }
            }
            return current;
        }

        public static string w(exO node)
        {
            exU.ROE roe = new exU.ROE();
            exR.r(roe, node);
            // The text collected from all visited nodes is passed through evH.i with two fixed
            // numbers before it is returned.
            string result = evH.i<object>(roe, 83, 87);
            return result;
        }

        public static string m(exC tree)
        {
            return exU.w(tree.gy());
        }

        public sealed class ROE : exv
        {
            public void eF(exO node)
            {
                object g = this.g;
                // Appends the evH.i text for each visited node, in the order exR.r visits them.
                this.g = string.Concat(new object[]
                {
                    g,
                    evH.i<object>(node, 373, 369)
                });
            }

            public override string ToString()
            {
                return this.g;
            }

            /// <summary>
            /// Starts empty, so after the first append g holds only that node's text.
            /// </summary>
            internal string g = string.Empty;
        }
    }
}
