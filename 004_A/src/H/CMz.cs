/*
 * Abstract tree node that takes its shape from an underlying CMB node W and reports neighbours as
 * the values that the CCM r attaches to underlying nodes. Level, et and eu are forwarded to W
 * unchanged. The parent and the children are looked up in W and then mapped through r, so W and r
 * must both be set, as CCM's value assigner does, before es, eq or the child cursor's Current is
 * used. The class also holds a table-driven integer parser and, in KbE, a table-driven XPath
 * selection helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using zaldaNia.jalsaTro.Algorithms;

namespace H
{
	/// <summary>
    /// Tree node that delegates its structure to an underlying node.
	/// </summary>
    internal abstract class CMz : CMH
    {
        // underlying node
        protected CMB W;

        // mapping of underlying nodes to values
        protected CCM r;


        public CMz()
        {
        }


        public virtual CMB c()
        {
            return W;
        }



        public virtual void a(CMB v)
        {
            W = v;
        }



        public virtual CCM b()
        {
            return r;
        }


        public virtual void a(CCM v)
        {
            r = v;
        }



        /// <summary>
        /// Cursor over the children.
        /// </summary>
        public virtual Co eq()
        {
            Co it = this.W.eq();
            // The cursor moves over W's children, and KbE turns each underlying child into its
            // attached value when Current is read.
            return new CMz.KbE(this, it);
        }



        public virtual int er()
        {
            return W.er();
        }



        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public virtual CMH es()
        {
            CMB parent = (CMB)W.es();

            // The parent comes back as the value r maps to W's parent, not as the underlying node.
            return (CMH)r.em(parent);
        }


        public virtual bool et()
        {
            return W.et();
        }



        public virtual bool eu()
        {
            return W.eu();
        }


        /// <summary>
        /// Switch loop entered at state 9 and left only through states 0 and 5. In state 1, a zero
        /// value of ((key2 ^ key1) - 65) ^ counter leads to state 2, which parses value as a string
        /// in the given radix with Convert.ToInt32. The cast throws when value is not a string, and
        /// Convert rejects radixes other than 2, 8, 10 and 16.
        /// </summary>
        internal static int M<T>(T value, int radix, char key1, short key2) where T : class
        {
            int result = 0;
            int counter = 0;
            char[] k = Hf.Yv.Nv;
            byte[] l = CCt.A;
            char[] m = If.Nm;
            char[] n = oM.QA.JJ;
            int[] o = Ba.Nx;
            int state = 9;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                    case 5:
                        return result;
                    case 1:
                        {
                            int next;
                            switch ((key2 ^ key1) - 65 ^ counter)
                            {
                                case 0:
                                    next = 2;
                                    break;
                                default:
                                    next = m[149] - 51699;
                                    break;
                            }
                            state = next;
                            break;
                        }
                    case 2:
                        result = System.Convert.ToInt32((string)(object)value, radix);
                        state = k[104] - 63302;
                        break;
                    case 3:
                    case 10:
                        state = 1;
                        break;
                    case 4:
                        state = o[121] - 18776;
                        break;
                    case 6:
                    case 11:
                        counter++;
                        // key1 * key1 + key1 equals key1 * (key1 + 1), a product of two
                        // consecutive integers, so it is always even, wrap-around included, and
                        // this always goes to state 5 and returns.
                        state = (key1 * key1 + key1) % 2 == 0 ? 5 : 10;
                        break;
                    case 8:
                        // State 8 presets result to 10 before moving on.
                        result = 10;
                        state = n[261] - 15200;
                        break;
                    case 9:
                        counter = 0;
                        state = l[97];
                        break;
                    default:
                        state = k[474] - 4587;
                        break;
                }
            }
        }


        // cursor that maps the underlying nodes to their values
        internal sealed class KbE : Co
        {
            /// <summary>
            /// Every member except Current passes straight to the wrapped cursor.
            /// </summary>
            internal Co m_inner;
            private readonly CMz m_owner;

            public KbE(CMz d, Co f)
            {
                m_owner = d;
                m_inner = f;
            }

            public void e()
            {
                m_inner.e();
            }

            public bool Ok
            {
                get
                {
                    return m_inner.g;
                }
            }

            public void g()
            {
                m_inner.g();
            }

            public int Size
            {
                get
                {
                    return m_inner.k;
                }
            }

            public void I()
            {
                m_inner.I();
            }

            public void n()
            {
                m_inner.n();
            }

            public object Current
            {
                get
                {
                    CMB node = (CMB)m_inner.T;
                    // Each read maps the underlying child through the owner's r, so r must be set.
                    return m_owner.r.em(node);
                }
            }

            /// <summary>
            /// Switch loop entered at state 2, with the only return in state 9. In state 0, a zero
            /// value of ((key2 ^ key1) - 85) ^ counter leads to state 3, which runs SelectNodes
            /// with path as an XPath string; any other value goes to state 4, which clears result.
            /// Each pass through state 0 also rewrites entry 81 of the shared array Es.iF.NE from
            /// key2.
            /// </summary>
            internal static System.Xml.XmlNodeList S<T0, T1>(T0 node, T1 path, char key1, short key2) where T0 : System.Xml.XmlNode where T1 : class
            {
                System.Collections.IEnumerable result = null;
                int value = 0;
                int counter = 0;
                byte[] o = CKE.NZ;
                int[] p = Ba.Nx;
                int state = 2;
                for (;;)
                {
                    switch (state)
                    {
                        case 0:
                            {
                                short k2 = key2;
                                char k1 = key1;
                                Es.iF.NE[81] = (char)((Es.iF.NE[81] | key2) & 241);
                                int next;
                                switch ((k2 ^ k1) - 85 ^ counter)
                                {
                                    case 0:
                                        next = 3;
                                        break;
                                    default:
                                        next = 4;
                                        break;
                                }
                                state = next;
                                break;
                            }
                        case 1:
                        case 8:
                            state = 0;
                            break;
                        case 2:
                            counter = 0;
                            state = 0;
                            break;
                        case 3:
                            result = node.SelectNodes((string)(object)path);
                            state = 6;
                            break;
                        case 4:
                            result = null;
                            state = p[160] - 14000;
                            break;
                        case 5:
                        case 7:
                        case 11:
                            state = value % 2 != 0 ? 0 : 9;
                            break;
                        case 6:
                            counter++;
                            // value becomes key2 * (key2 + 1), which is always even, so state 5
                            // then moves on to state 9 and returns.
                            value = key2 * key2;
                            value = key2 + value;
                            state = 5;
                            break;
                        case 9:
                            return (System.Xml.XmlNodeList)result;
                        default:
                            state = o[142] - 173;
                            break;
                    }
                }
            }
        }
    }
}
