using System;

using zaldaNia.jalsaTro.Algorithms;

namespace E
{
    public class HPo : vy
    {
        /// <summary>
        /// Key of the data provider that holds the insets of the group nodes.
        /// </summary>
        private object insetsKey;

        /// <summary> Default insets of the group nodes.</summary>
        private double topInset, bottomInset, leftInset, rightInset;

        private bool flag;

        ///<summary>Creates an instance using the <see cref="NH.s"/> key
        /// and default insets of 15.0 on all sides.</summary>
        public HPo () : this(NH.s)
        {
        }

        ///<summary>Creates an instance using the <see cref="NH.s"/> key.</summary>
        ///<param name="defaultInsets">the default insets of the group nodes</param>
        public HPo (Sl defaultInsets) : this(NH.s, defaultInsets)
        {
        }

        ///<summary>Creates an instance using the given key and default insets of 15.0 on all sides.</summary>
        ///<param name="nodeMinSizeDP">the key of the data provider holding the insets</param>
        public HPo (object nodeMinSizeDP)
        {
            insetsKey = nodeMinSizeDP;
            // Default insets of 15 apply on all four sides.
            topInset = bottomInset = leftInset = rightInset = 15d;
        }

        ///<summary>Creates an instance using the given key and default insets.</summary>
        ///<param name="nodeMinSizeDP">the key of the data provider holding the insets</param>
        ///<param name="defaultInsets">the default insets of the group nodes</param>
        public HPo (object nodeMinSizeDP, Sl defaultInsets)
        {
            insetsKey = nodeMinSizeDP;

            // Sl maps j to top, X to bottom, L to left and t to right. The getter below builds it
            // in the order top, left, bottom, right.
            topInset = defaultInsets.j;

            bottomInset = defaultInsets.X;

            leftInset = defaultInsets.L;

            rightInset = defaultInsets.t;
        }

        public virtual bool M
        {
            get
            {
                return flag;
            }

            set
            {
                flag = value;
            }
        }

        ///<summary>Enlarges the given bounds by the insets of the group node.
        /// The insets are taken from the data provider registered under the insets key,
        /// otherwise the default insets are used.
        ///</summary>
        ///<param name="g">main graph</param>
        ///<param name="n">the group node</param>
        ///<param name="req">not used.</param>
        ///<param name="labelNeed">the bounds of the contents</param>
        protected virtual Hl L (Sk g, SN n, SS req, Hl labelNeed)
        {
            double top = this.topInset,
              bottom = this.bottomInset,
              right = this.rightInset,
              left = this.leftInset;

            // A per-node value replaces all four defaults together. A null key, a missing provider
            // or a null result from SC.ET keeps the defaults.
            if (insetsKey != null)
            {
                HF dpv = g.gJ(insetsKey);

                if (dpv != null)
                {
                    Sl dpvItem = SC.ET(dpv.q(n));
                    if (dpvItem != null)
                    {
                        top = dpvItem.j;
                        bottom = dpvItem.X;
                        left = dpvItem.L;
                        right = dpvItem.t;
                    }
                }
            }

            Hl.Xl result = new Hl.Xl();

            // Width grows by left + right and height by top + bottom. For example, content
            // (10,20,100,50) with insets of 15 gives (-5,5,130,80).
            result.P(labelNeed.i - left, labelNeed.Q - top, labelNeed.R + left + right, labelNeed.S + top + bottom);

            return result;
        }

        ///<summary>Computes the union of the bounds of the given nodes.
        ///</summary>
        ///<param name="g">graph to process.</param>
        ///<param name="requirements">child nodes of a group.</param>
        protected virtual Hl O (Sk g, SS requirements)
        {
            // An empty child set yields a zero-sized box at the origin.
            if (requirements.g)
                // no children
                return new Hl.Xl(0d, 0d, 0d, 0d);

            So tmpNodeCursor = requirements.D();

            // The first node seeds result, and the cursor is advanced before the loop so this node
            // is not merged twice.
            SN tmpNode = requirements.B();

            Hl.Xl bbox = new Hl.Xl(g.wA(tmpNode), g.ww(tmpNode), g.wV(tmpNode), g.wU(tmpNode));

            // result is a separate copy, so refilling bbox in the loop leaves it unchanged.
            Hl.Xl result = new Hl.Xl(bbox.m, bbox.t, bbox.J, bbox.cf);

            tmpNodeCursor.J();

            while (tmpNodeCursor.m)
            {
                tmpNode = tmpNodeCursor.w;

                // bbox is refilled for each node, and Z merges it into result.
                bbox.m = g.wA(tmpNode);
                bbox.t = g.ww(tmpNode);
                bbox.J = g.wV(tmpNode);
                bbox.cf = g.wU(tmpNode);

                result.Z(bbox);

                tmpNodeCursor.J();
            }

            return result;
        }

        /// <summary>
        /// Gets or sets the default insets of the group nodes.
        /// </summary>
        public virtual Sl i
        {
            get
            {
                return new Sl(topInset, leftInset, bottomInset, rightInset);
            }

            set
            {
                topInset = value.j;

                leftInset = value.L;

                bottomInset = value.X;

                rightInset = value.t;
            }
        }

        /// <summary>
        /// Gets or sets the key of the data provider that holds the insets of the group nodes.
        /// </summary>
        public virtual object InsetsDataProviderKey
        {
            get
            {
                return insetsKey;
            }

            set
            {
                insetsKey = value;
            }
        }

        internal static string E<T0>(T0 value, char seed, short check)
            where T0 : class
        {
            System.ICloneable result = default;
            int accumulator = default;
            int counter = 0;
            int state = 7;

            int[] firstTable = Ta.tY;
            int[] secondTable = Gj.Iz.Bt;
            int[] thirdTable = ud.I;
            char[] fourthTable = vj.tI;

            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 4:
                        counter++;
                        accumulator = seed * seed;
                        accumulator = seed + accumulator;
                        state = 1;
                        break;

                    case 1:
                    case 9:
                        if (accumulator % 2 != 0)
                        {
                            state = fourthTable[158] - 6224;
                        }
                        else
                        {
                            state = thirdTable[19] - 5507;
                        }
                        break;

                    case 2:
                    case 10:
                        result = null;
                        state = secondTable[256] - secondTable[256];
                        break;

                    case 3:
                        state = 8;
                        break;

                    case 5:
                        result = ((string)(object)value).ToLower();
                        state = 0;
                        break;

                    case 6:
                        return result as string;

                    case 7:
                        counter = 0;
                        state = firstTable[254] - 38198;
                        break;

                    case 8:
                        if (((((check ^ seed) - 64) ^ counter)) == 0)
                        {
                            state = 5;
                        }
                        else
                        {
                            state = 2;
                        }
                        break;

                    default:
                        state = 7;
                        break;
                }
            }
        }
    }
}
