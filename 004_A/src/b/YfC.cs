/*
 * A tree node that holds one graph node in U, on top of the parent and data its base Yft receives.
 * a() reads U and a(RL) replaces it. Yfj creates these nodes and registers each non-null graph
 * node against the tree node made for it, so each YfC and Yfj's map point at each other. The
 * parameterless constructor makes a node with no parent, no data and no graph node.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed class YfC : Yft {
        public YfC () :
            this(null, null, null)
        {
        }
        
        /// <summary>
        /// parent and data go to Yft unchanged, and node may be null, as it is for the empty root
        /// that Yfj.WO builds when given no root.
        /// </summary>
        public YfC (YfC parent, Yf data, RL node) :
            base(parent, data)
        {
            U = node;
        }
        
        public RL a ()
        {
            return U;
        }
        
        public void a (RL node)
        {
            U = node;
        }
        
        /// <summary>
        /// Holds null for a root made without a graph node, so readers of a() must allow for that.
        /// </summary>
        protected RL U;
        
        public override System.String ToString ()
        {
            // Hands the graph node and the base's E, each after its label text, to EY.t, which
            // assembles the result.
            return EY.t(new object[] { "\n\nNode: ", U, "\nDepth: ", E }, 576, 639);
        }
        
        internal static bool W<T0, T1>(T1 first, T0 second, int key, short salt)
            where T0: class
            where T1: class
        {
            bool result = default (bool);
            int counter = 0;
            int upper;
            int lower;
            int[] table = bW.pB;
            byte[] data = pV.mT.lD;
            int state = 8;
            while (state != 9) {
                switch (state) {
                    case 1:
                        counter = 0;
                        state = 8;
                        break;
                    case 2:
                    case 6:
                        state = 8;
                        break;
                    case 4:
                        result = (string) (object) first != (string) (object) second;
                        state = 10;
                        break;
                    case 5:
                    case 7:
                        result = true;
                        state = 10;
                        break;
                    case 8:
                        state = ((key ^ salt) - 25 ^ counter) == 0 ? data[2] / 4 : 5;
                        break;
                    case 10:
                    case 11:
                        counter++;
                        lower = 577;
                        upper = 609;
                        state = 2436 > upper - lower * 4 ? 9 : 2;
                        break;
                    default:
                        state = table[43] - 1968;
                        break;
                }
            }

            return result;
        }
    }
}
