/*
 * Keeps a binary min-heap of elements ordered by a double priority, using slots from 1 with slot 0
 * as a sentinel. Each node stores its own index in bvo, so it can be removed or given a new
 * priority directly. Sift-up and sift-down keep bvo current, and f verifies the heap order.
 */
namespace n {
    using System;

    internal sealed class FGs {
        internal sealed class dgO {
            internal dgO(double _priority, object _element, int _index) {
                h = _priority;
                O = _element;
                bvo = _index;
            }

            internal double h;
            internal object O;
            internal int bvo;
        }

        /// <summary>
        /// Two extra slots: slot 0 holds the sentinel, and slot bvn+1 receives a copy during
        /// sift-down.
        /// </summary>
        public FGs(int size) {
            d = new FGs.dgO[size + 2];
            bvn = 0;
            B = size;
        }

        public FGs.dgO ty(double _priority, object _element) {
            FGs.dgO node;

            if (bvn == B) {
                B += 1024;

                FGs.dgO[] tempArr = new FGs.dgO[B + 2];
                ax.X<System.Array, System.Array>(d, 0, tempArr, 0, d.Length, 'ί', 960);
                d = tempArr;
            }

            bvn++;
            node = new FGs.dgO(_priority, _element, bvn);
            tZ(bvn, node);
            return node;
        }

        /// <summary>
        /// Clears only the occupied slots 1..bvn. Slot 0 and the spare slot keep their references,
        /// and capacity stays as grown.
        /// </summary>
        public void i() {
            int index = 1;

            while (index <= bvn) {
                d[index] = null;
                index++;
            }

            bvn = 0;
        }

        public void tZ(int hole, FGs.dgO node) {
            d[0] = node;
            int par = hole >> 1;
            FGs.dgO pn = d[par];

            // The node placed in slot 0 stops the loop at the root, since its priority is not
            // greater than itself. A NaN priority makes every comparison false, so such a node
            // stays wherever it is placed.
            while (pn.h > node.h) {
                d[hole] = pn;
                pn.bvo = hole;
                hole = par;
                par >>= 1;
                pn = d[par];
            }

            d[hole] = node;
            node.bvo = hole;
        }

        public void ty(int hole, FGs.dgO node) {
            int ch = hole << 1;
            FGs.dgO cn;
            d[bvn + 1] = d[bvn];

            while (ch <= bvn) {
                if (ch != bvn && d[ch + 1].h < d[ch].h) {
                    cn = d[++ch];
                } else {
                    cn = d[ch];
                }

                if (node.h <= cn.h) {
                    break;
                }

                d[hole] = cn;
                cn.bvo = hole;
                hole = ch;
                ch <<= 1;
            }

            d[hole] = node;
            node.bvo = hole;
        }

        public void Y(FGs.dgO node) {
            FGs.dgO fn = d[bvn];
            d[bvn] = null;
            bvn--;

            if (node != fn) {
                // Written as not-greater, so the filler moves up when priorities are equal and
                // also when either one is NaN.
                if (!(fn.h > node.h)) {
                    tZ(node.bvo, fn);
                } else {
                    ty(node.bvo, fn);
                }
            }
        }

        public void P(FGs.dgO node, double priority) {
            node.h = priority;
            tZ(node.bvo, node);
        }

        public void tZ(FGs.dgO node, double priority) {
            node.h = priority;
            ty(node.bvo, node);
        }

        /// <summary>
        /// Example: priority 4 changed to 2 goes through P and sifts up, while 4 changed to 7 sifts
        /// down.
        /// </summary>
        public void ty(FGs.dgO node, double priority) {
            if (priority < node.h) {
                P(node, priority);
            } else {
                tZ(node, priority);
            }
        }

        public FGs.dgO G() {
            return d[1];
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return bvn == 0;
        }

        public int J() {
            return bvn;
        }

        /// <summary>
        /// Compares each child from index 2 with its parent at i/2. It reports only the first
        /// violation through Bh.C and returns false. An empty or one-element heap returns true.
        /// </summary>
        public bool f() {
            for (int i = 2; i <= bvn; i++) {
                if (d[i].h < d[i / 2].h) {
                    Bh.C(FhL.C<object, object>("check failed at ", (object)i, 95, 109));
                    object[] objArray = new object[4];
                    objArray[0] = "child = ";
                    objArray[1] = d[i].h;
                    objArray[2] = " parent = ";
                    objArray[3] = d[i / 2].h;
                    Bh.C(RD.W(objArray, 'έ', 920));
                    return false;
                }
            }

            return true;
        }

        private FGs.dgO[] d;
        private int bvn;
        private int B;
    }
}
