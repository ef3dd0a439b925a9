/*
 * Keeps a binary min-heap of key/value nodes ordered by an IComparer, stored from slot 1 of an
 * array whose slot 0 is a sift-up sentinel. Each node records its own array position, so a caller
 * holding the node returned at insertion can later remove it or change its key without a search.
 * Both sift helpers update that position whenever they move a node.
 */
namespace n {
    using System;

    internal sealed class FGE {
        /// <summary>
        /// Heap entry: B is the compared key, d the payload, and J the array index it currently
        /// occupies.
        /// </summary>
        internal sealed class dgd {
            internal dgd(object _key, object _value, int _index) {
                B = _key;
                d = _value;
                J = _index;
            }

            internal object d;
            internal object B;
            internal int J;
        }

        public FGE(int size, System.Collections.IComparer _comparer) {
            bvm = new FGE.dgd[size + 2];
            B = 0;
            m = size;
            n = _comparer;
        }

        public FGE.dgd tj(object _key, object _value) {
            FGE.dgd node;

            // When full, capacity grows by a fixed 1024 slots and a larger array replaces bvm.
            if (B == m) {
                m += 1024;

                FGE.dgd[] tempArr = new FGE.dgd[m + 2];
                ax.X<System.Array, System.Array>(bvm, 0, tempArr, 0, bvm.Length, 'ǫ', 388);
                bvm = tempArr;
            }

            B++;
            node = new FGE.dgd(_key, _value, B);
            te(B, node);
            return node;
        }

        public void J() {
            int i = bvm.Length - 1;

            while (i >= 0) {
                bvm[i] = null;
                i--;
            }

            B = 0;
        }

        internal void te(int hole, FGE.dgd node) {
            // With the node itself in slot 0, the climb stops at the root: at hole 1, par is 0 and
            // the node is compared with itself, which gives 0, not greater.
            bvm[0] = node;
            int par = hole >> 1;
            FGE.dgd pn = bvm[par];

            while (n.Compare(pn.B, node.B) > 0) {
                bvm[hole] = pn;
                pn.J = hole;
                hole = par;
                par >>= 1;
                pn = bvm[par];
            }

            bvm[hole] = node;
            node.J = hole;
        }

        internal void tj(int hole, FGE.dgd node) {
            int ch = hole << 1;
            FGE.dgd cn;
            bvm[B + 1] = bvm[B];

            while (ch <= B) {
                if (ch != B && n.Compare(bvm[ch + 1].B, bvm[ch].B) < 0) {
                    cn = bvm[++ch];
                } else {
                    cn = bvm[ch];
                }

                if (n.Compare(node.B, cn.B) <= 0) {
                    break;
                }

                bvm[hole] = cn;
                cn.J = hole;
                hole = ch;
                ch <<= 1;
            }

            bvm[hole] = node;
            node.J = hole;
        }

        public void O(FGE.dgd node) {
            FGE.dgd fn = bvm[B];
            bvm[B] = null;
            B--;

            // The last element fills the removed node's hole. It moves up if its key is no larger
            // and down otherwise. When the removed node was the last one, nothing moves.
            if (node != fn) {
                if (n.Compare(fn.B, node.B) <= 0) {
                    te(node.J, fn);
                } else {
                    tj(node.J, fn);
                }
            }
        }

        public void S(FGE.dgd node, object key) {
            node.B = key;
            te(node.J, node);
        }

        public void tj(FGE.dgd node, object key) {
            // Example: key 3 changed to 5 is not smaller, so the node sifts down through te.
            if (n.Compare(key, node.B) < 0) {
                S(node, key);
            } else {
                te(node, key);
            }
        }

        public void te(FGE.dgd node, object key) {
            node.B = key;
            tj(node.J, node);
        }

        public FGE.dgd f() {
            return bvm[1];
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return B == 0;
        }

        public int L() {
            return B;
        }

        private FGE.dgd[] bvm;
        private int B;
        private int m;
        private System.Collections.IComparer n;
    }
}
