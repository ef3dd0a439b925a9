/*
 * Binary min-heap of int-keyed values with slots from 1, each node keeping its position in S so it
 * can be removed or re-keyed in place. The sift routines clear the sentinel slot 0 and the spare
 * slot after use, so those slots keep no references between calls.
 */
namespace n {
    using System;

    internal sealed class FGu {
        internal sealed class dgF {
            internal dgF(int _key, object _value, int _index) {
                k = _key;
                x = _value;
                S = _index;
            }

            internal int k;
            internal object x;
            internal int S;
        }

        public FGu(int size) {
            this.n = new FGu.dgF[size + 2];
            bvp = 0;
            w = size;
        }

        public FGu.dgF Qc(int _key, object _value) {
            FGu.dgF node;

            if (bvp == w) {
                w += 1024;

                FGu.dgF[] tempArr = new FGu.dgF[w + 2];
                ax.X<System.Array, System.Array>(this.n, 0, tempArr, 0, this.n.Length, 'ʼ', 723);
                this.n = tempArr;
            }

            bvp++;
            node = new FGu.dgF(_key, _value, bvp);
            Qd(bvp, node);
            return node;
        }

        public void i() {
            int index = 1;

            while (index <= bvp) {
                this.n[index] = null;
                index++;
            }

            bvp = 0;
        }

        public void Qd(int hole, FGu.dgF node) {
            this.n[0] = node;
            // hole / 2 equals hole >> 1 for the positive positions used here. Slot 0 stops the
            // climb because a key is never greater than itself.
            int par = hole / 2;
            FGu.dgF pn = this.n[par];

            while (pn.k > node.k) {
                this.n[hole] = pn;
                pn.S = hole;
                hole = par;
                par = par >> 1;
                pn = this.n[par];
            }

            this.n[hole] = node;
            node.S = hole;
            // Cleared so that the sentinel slot does not keep the node referenced.
            this.n[0] = null;
        }

        public void Qc(int hole, FGu.dgF node) {
            int ch = hole << 1;
            FGu.dgF cn;
            // The last element is copied into the spare slot for the descent, and that slot is
            // emptied again at the end.
            this.n[bvp + 1] = this.n[bvp];

            while (ch <= bvp) {
                // ch != bvp skips the right child when ch is the last position, so only the left
                // child is compared.
                if (ch != bvp && this.n[ch + 1].k < this.n[ch].k) {
                    cn = this.n[++ch];
                } else {
                    cn = this.n[ch];
                }

                if (node.k <= cn.k) {
                    break;
                }

                this.n[hole] = cn;
                cn.S = hole;
                hole = ch;
                ch <<= 1;
            }

            this.n[hole] = node;
            node.S = hole;
            this.n[bvp + 1] = null;
        }

        public void r(FGu.dgF node) {
            FGu.dgF fn = this.n[bvp];
            this.n[bvp] = null;
            bvp--;

            if (node != fn) {
                // A filler key no larger than the removed key moves up; otherwise it moves down.
                // Example: removing key 5 while the last key is 9 sifts 9 down from 5's position.
                if (fn.k <= node.k) {
                    Qd(node.S, fn);
                } else {
                    Qc(node.S, fn);
                }
            }
        }

        public void K(FGu.dgF node, int key) {
            node.k = key;
            Qd(node.S, node);
        }

        public void Qd(FGu.dgF node, int key) {
            node.k = key;
            Qc(node.S, node);
        }

        /// <summary>
        /// Strictly smaller keys sift up. Equal or larger keys sift down, and an equal key stops at
        /// once because its children are no smaller.
        /// </summary>
        public void Qc(FGu.dgF node, int key) {
            if (key < node.k) {
                K(node, key);
            } else {
                Qd(node, key);
            }
        }

        /// <summary>
        /// Returns the smallest-key node, or null when the heap is empty, since removals and i()
        /// null the freed slots.
        /// </summary>
        public FGu.dgF r() {
            return this.n[1];
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return bvp == 0;
        }

        public int E() {
            return bvp;
        }

        /// <summary>
        /// Returns false at the first child whose key is below its parent's key, after writing both
        /// keys through Bh.C.
        /// </summary>
        public bool Y() {
            for (int i = 2; i <= bvp; i++) {
                if (this.n[i].k < this.n[i / 2].k) {
                    Bh.C(FhL.C<object, object>("check failed at ", (object)i, 491, 473));
                    object[] objArray = new object[4];
                    objArray[0] = "child = ";
                    objArray[1] = this.n[i].k;
                    objArray[2] = " parent = ";
                    objArray[3] = this.n[i / 2].k;
                    Bh.C(RD.W(objArray, '¨', 157));
                    return false;
                }
            }

            return true;
        }

        private FGu.dgF[] n;
        private int bvp;
        private int w;
    }
}
