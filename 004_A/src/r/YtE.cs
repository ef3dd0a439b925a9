/*
 * Keeps a binary min-heap of entries ordered by a double priority in slots 1..count, where slot i
 * has parent i/2 and children 2i and 2i+1. Every move writes the entry's new slot into its I. So
 * an entry returned by Ou(priority, data) can later be removed with r or given a new priority in
 * place. All of these paths go through the sift-up Og(int, entry) and the sift-down Ou(int,
 * entry).
 */
namespace r {
    internal sealed class YtE {
        internal sealed class qYc {
            internal double u;
            internal object P;
            internal int I;
            internal qYc(double priority, object data, int index) {
                this.u = priority;
                this.P = data;
                this.I = index;
            }
        }
        private YtE.qYc[] heap;
        private int count;
        private int capacity;
        public YtE(int initialCapacity) {
            // There are two spare slots: slot 0 is the sift-up sentinel, and slot count+1 takes
            // the copy that sift-down writes, even when count equals capacity.
            this.heap = new YtE.qYc[initialCapacity + 2];
            this.count = 0;
            this.capacity = initialCapacity;
        }
        public YtE.qYc Ou(double priority, object data) {
            if (this.count == this.capacity) {
                // Growth is a fixed 1024 slots each time: capacity 10 becomes 1034, with an array
                // length of 1036.
                this.capacity += 1024;
                YtE.qYc[] grown = new YtE.qYc[this.capacity + 2];
                NM.S<System.Array, System.Array>(this.heap, 0, grown, 0, this.heap.Length, 'Ă', 318);
                this.heap = grown;
            }
            this.count++;
            YtE.qYc entry = new YtE.qYc(priority, data, this.count);
            this.Og(this.count, entry);
            return entry;
        }
        public void j() {
            int index = 1;
            while (index <= this.count) {
                this.heap[index] = null;
                ++index;
            }
            this.count = 0;
        }
        public void Og(int index, YtE.qYc entry) {
            // With the entry placed in slot 0, the climb stops at the root without a bounds check:
            // at index 1 the parent is slot 0, and entry.u > entry.u is false. Example: priorities
            // 2,5,4 sit in slots 1-3 and 1 is inserted at slot 4. The 5 moves to slot 4, the 2
            // moves to slot 2, and the new entry lands in slot 1.
            this.heap[0] = entry;
            int parent = index / 2;
            YtE.qYc current = this.heap[parent];
            while (current.u > entry.u) {
                this.heap[index] = current;
                current.I = index;
                index = parent;
                parent >>= 1;
                current = this.heap[parent];
            }
            this.heap[index] = entry;
            entry.I = index;
        }
        public void Ou(int index, YtE.qYc entry) {
            int child = index << 1;
            this.heap[this.count + 1] = this.heap[this.count];
            for (; child <= this.count; index = child, child <<= 1) {
                YtE.qYc current = this.heap[child];
                // The smaller child is chosen; on equal priorities the child at 2i is kept, and
                // the check child < count stops the read of child+1 at the last live entry.
                if ((child < this.count) && (this.heap[child + 1].u < current.u)) {
                    ++child;
                    current = this.heap[child];
                }
                // The entry stops as soon as it is no larger than that child, so equal priorities
                // are not pushed further down.
                if (entry.u <= current.u) {
                    break;
                }
                this.heap[index] = current;
                current.I = index;
            }
            this.heap[index] = entry;
            entry.I = index;
        }
        /// <summary>
        /// The last entry fills the removed entry's slot. It sifts up if its priority is not
        /// greater than the removed one's, and down otherwise, because it may belong on either side
        /// of that slot.
        /// </summary>
        public void r(YtE.qYc entry) {
            YtE.qYc last = this.heap[this.count];
            this.heap[this.count] = null;
            this.count--;
            if (entry == last) return;
            if (!(last.u > entry.u)) {
                this.Og(entry.I, last);
            } else {
                this.Ou(entry.I, last);
            }
        }
        /// <summary>
        /// This only sifts up, so it is correct only when the new priority is not larger than the
        /// old one. Og(entry, priority) handles a priority that does not fall, and Ou(entry,
        /// priority) picks between the two.
        /// </summary>
        public void t(YtE.qYc entry, double priority) {
            entry.u = priority;
            this.Og(entry.I, entry);
        }
        public void Og(YtE.qYc entry, double priority) {
            entry.u = priority;
            this.Ou(entry.I, entry);
        }
        public void Ou(YtE.qYc entry, double priority) {
            if (priority < entry.u) {
                this.t(entry, priority);
            } else {
                this.Og(entry, priority);
            }
        }
        public YtE.qYc l() {
            return this.heap[1];
        }
        public bool a() {
            return this.count == 0;
        }
        public int V() {
            return this.count;
        }
        /// <summary>
        /// Checks slots 2..count against their parents. On the first child below its parent, it
        /// passes the slot and both priorities to tR.s and returns false.
        /// </summary>
        public bool m() {
            int index = 2;
            while (index <= this.count) {
                if (this.heap[index].u < this.heap[index / 2].u) {
                    tR.s(YiY.W<object, object>("check failed at ", index, '̆', 785));
                    tR.s(Vf.L(new object[]{
                        "child = ", this.heap[index].u, " parent = ", this.heap[index / 2].u
                    }, 719, 697));
                    return false;
                }
                ++index;
            }
            return true;
        }
    }
}
