/*
 * Builds a rooted tree over a graph in breadth-first order from the start node of a UP traversal,
 * and also holds a generic helper that closes a generic type through a state loop. R keeps two
 * queues in step: each graph node dequeued is paired with the tree node dequeued at the same
 * moment, so a child's tree node is always hung under the tree node of the graph node being
 * expanded.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    internal sealed class CMR
    {


        public static CMI R(Ys graph)
        {
            UP traversal = new UP(graph);
            CMI tree = new CMI((Graph)graph);
            Cf nodeQueue = new Cf();
            Cf treeQueue = new Cf();
            // The root is set up before ex() is read to seed the tree queue; each queue starts
            // with one entry, the root and traversal.q.
            tree.ey(null);
            treeQueue.y(tree.ex());
            nodeQueue.y(traversal.q);

            while (!nodeQueue.e)
            {
                Ya node = (Ya)nodeQueue.h();
                CMq parent = (CMq)treeQueue.h();
                YK children = traversal.K(node).E();
                while (children.g)
                {
                    Ya child = children.u;
                    // Every child gets its own tree node under parent, but only children accepted
                    // by traversal.w are queued and expanded later; the others stay leaves.
                    CMq treeNode = tree.S(parent, null, child);
                    parent.a((CMB)treeNode);
                    if (traversal.w(child))
                    {
                        treeQueue.y(treeNode);
                        nodeQueue.y(child);
                    }
                    children.e();
                }
            }

            // Called once both queues are drained, before the tree is returned.
            traversal.T();
            return tree;
        }

        public CMR()
        {
        }




        /// <summary>
        /// Returns result as a Type from a switch loop entered at state 6, with the only return in
        /// state 2. When ((key2 ^ key1) - 47) ^ counter is zero in state 4, the loop goes to state
        /// 0 and closes type over arguments with MakeGenericType; other transitions come from table
        /// entries.
        /// </summary>
        internal static System.Type g<T0>(T0 type, System.Type[] arguments, char key1, short key2) where T0 : System.Type
        {
            System.Reflection.MemberInfo result = null;
            int counter = 0;
            int first, second;
            char[] k = lV.KKx.Nd;
            byte[] l = CKE.NZ;
            char[] m = CVd.KNb.E;
            byte[] n = Rz.JL;
            int state = 6;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                    case 7:
                    case 8:
                    case 10:
                        result = type.MakeGenericType(arguments);
                        state = 5;
                        break;
                    case 2:
                        return result as System.Type;
                    case 3:
                        state = 4;
                        break;
                    case 4:
                        {
                            int next;
                            switch ((key2 ^ key1) - 47 ^ counter)
                            {
                                case 0:
                                    next = 0;
                                    break;
                                default:
                                    next = l[57] - 221;
                                    break;
                            }
                            state = next;
                            break;
                        }
                    case 5:
                        counter++;
                        first = 74;
                        second = 83;
                        // Here 83 - 74 * 10 = -657, which is below 830, so this always picks state
                        // 2 and the loop returns whatever result holds.
                        state = 830 > second - first * 10 ? 2 : m[466] - 23480;
                        break;
                    case 6:
                        counter = 0;
                        state = k[419] - 2644;
                        break;
                    case 9:
                        state = n[53];
                        break;
                    case 11:
                        result = typeof(Wf.Wt);
                        state = 5;
                        break;
                    default:
                        state = 6;
                        break;
                }
            }
        }
    }
}
