/*
 * Tree queries over CMH nodes that use er() as the level and es() as the parent. They cover a
 * sibling test, the pair of nodes just below the common ancestor, the common ancestor itself, an
 * ancestor test and a breadth-first search for the first node with et(). The class also renders a
 * tree to text by visiting every node with KbN, and holds a table-driven helper that writes a
 * value to a TextWriter.
 */
using System;

namespace H
{
    // tree helpers
    internal sealed class CMn
    {
        // returns true if both nodes have the same parent
        public static bool G(CMH a, CMH b)
        {
            // A root has no parent, so it is never a sibling.
            if (a.eu() || b.eu())
                return false;

            return a.es() == b.es();
        }


        // returns the children of the common parent on the paths to a and b
        public static CMH[] j(CMH a, CMH b)
        {
            if (a.eu() || b.eu())
                throw new System.Exception("Node is Root Node !!");

            CMH c = a;
            CMH d = b;

            // The deeper node climbs until both levels match; then both climb together until they
            // share a parent. Example: with a at level 3 and b at level 1, a is first lifted
            // twice, then both rise one step per round.
            while (c.er() > d.er())
                c = c.es();

            while (c.er() < d.er())
                d = d.es();

            while (!G(c, d))
            {
                c = c.es();
                d = d.es();
            }

            CMH[] retVal = new CMH[2];

            retVal[0] = c;
            retVal[1] = d;

            return retVal;
        }

        // get common parent for 'a' and 'b'
        public static CMH C(CMH a, CMH b)
        {
            CMH[] parents = j(a, b);

            // Both returned nodes share this parent, so either one gives the common ancestor.
            return parents[0].es();
        }

        // returns the node of a and b that is an ancestor of the other, or null
        public static CMH L(CMH a, CMH b)
        {
            if (a.eu() || b.eu())
                throw new System.Exception("Node is Root Node !!");

            CMH c = a;
            CMH d = b;

            // Only a is lifted to b's level first; reaching b means b is an ancestor of a or a
            // itself. Otherwise b is lifted to a's level, and a match there returns a as b's
            // ancestor; no match gives null.
            while (c.er() > d.er())
                c = c.es();

            if (c == d)
                return d;

            while (c.er() < d.er())
                d = d.es();

            if (c != d)
                return null;

            return c;
        }



        // breadth first search for the first node that satisfies et()
        public static CMH f(CMH a)
        {
            CMH t1 = null;
            bool found = false;
            Cf queue = new Cf();

            queue.b(a);

            // Checks a itself first and then each level in order, so the shallowest matching node
            // is returned; children of a matching node are never queued.
            while (!found)
            {
                t1 = (CMH)queue.h();

                if (t1.et())
                {
                    found = true;
                }
                else
                {
                    Co children = t1.eq();
                    while (children.g)
                    {
                        queue.b((CMH)children.T);
                        children.e();
                    }
                }
            }

            return t1;
        }


        public static string H(CMH a)
        {
            CMn.KbN zz = new CMn.KbN();

            // KbN collects the text of each node CMj.B visits, and the whole string is then
            // formatted.
            CMj.B(zz, a);

            return CKf.Q<object>(zz, 437, 'ǫ');
        }



        public static string K(CMo a)
        {
            return H(a.ex());
        }


        public CMn()
        {
        }


        // provides a node to string representation
        public sealed class KbN : CMf
        {
            public void es(CMH w)
            {
                m_text += CKf.Q<object>(w, 146, 'Ì');
            }



            public override string ToString()
            {
                return m_text;
            }



            internal string m_text = string.Empty;



            public KbN()
            { }



            /// <summary>
            /// Runs a switch loop from state 2, and state 3 is the only exit. Each pass through
            /// states 4, 6 or 8 writes value as a line and bumps counter. In state 5, a zero value
            /// of ((key1 ^ key2) - 111) ^ counter takes the next state from m, otherwise from l.
            /// </summary>
            internal static void P<T0, T1>(T1 writer, T0 value, int key1, char key2) where T1 : System.IO.TextWriter
            {
                int counter = 0;
                int limit = 0;
                int bound;
                char[] k = RE.KKb.NN;
                int[] l = CYG.NI;
                char[] m = Hf.Yv.Nv;
                char[] n = CVd.KNb.E;
                int state = 2;
                for (;;)
                {
                    switch (state)
                    {
                        case 3:
                            return;
                        case 5:
                            {
                                int next;
                                switch ((key1 ^ key2) - 111 ^ counter)
                                {
                                    case 0:
                                        next = m[353] - 58922;
                                        break;
                                    default:
                                        next = l[345] - 58936;
                                        break;
                                }
                                state = next;
                                continue;
                            }
                        case 7:
                            state = l[179] - 16121;
                            continue;
                        case 1:
                            state = 5;
                            continue;
                        case 4:
                        case 6:
                        case 8:
                            writer.WriteLine(value);
                            counter++;
                            limit = 309;
                            break;
                        case 0:
                            counter++;
                            limit = 309;
                            break;
                        case 9:
                            break;
                        default:
                            counter = 0;
                            state = k[317] - 61209;
                            continue;
                    }

                    bound = 549;
                    // With limit 0 this is 549 and with limit 309 it is -378; both are below 1647,
                    // so every pass that breaks out of the switch takes its next state from n.
                    state = 1647 > bound - limit * 3 ? n[524] - 59781 : 1;
                }
            }
        }
    }
}
