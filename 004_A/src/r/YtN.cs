/*
 * Keeps the same indexed min-heap as the double-priority one, but with int priorities: entries
 * live in slots 1..count and S tracks each entry's slot. The sift-up OZ(int, entry) and sift-down
 * Ob(int, entry) keep both the order and S current. Unlike that version, both routines here null
 * the helper slot they used (slot 0 or slot count+1) before returning.
 */
namespace r {
    using System;
    internal sealed class YtN {
        internal sealed class qYI {
            internal int H;
            internal object i;
            internal int S;
            internal qYI(int priority, object data, int index) {
                this.H = priority;
                this.i = data;
                this.S = index;
            }
        }
        private YtN.qYI[] heap;
        private int count;
        private int capacity;
        public YtN(int initialCapacity) {
            // Slot 0 serves as the sentinel and slot capacity+1 receives sift-down's temporary
            // copy, hence the two extra slots.
            this.heap = new YtN.qYI[initialCapacity + 2];
            this.count = 0;
            this.capacity = initialCapacity;
        }
        public YtN.qYI Ob(int priority, object data) {
            if (this.count == this.capacity) {
                // Capacity grows by a fixed 1024: 10 becomes 1034, with an array length of 1036.
                this.capacity += 1024;
                YtN.qYI[] grown = new YtN.qYI[this.capacity + 2];
                NM.S<System.Array, System.Array>(this.heap, 0, grown, 0, this.heap.Length, 'ʸ', 644);
                this.heap = grown;
            }
            this.count++;
            YtN.qYI entry = new YtN.qYI(priority, data, this.count);
            this.OZ(this.count, entry);
            return entry;
        }
        public void w() {
            int index = 1;
            while (index <= this.count) {
                this.heap[index] = null;
                ++index;
            }
            this.count = 0;
        }
        public void OZ(int index, YtN.qYI entry) {
            // Sentinel: at index 1 the parent is slot 0, which holds entry itself, and entry.H >
            // entry.H is false, so the loop ends at the root without a bounds check.
            this.heap[0] = entry;
            int parent = index / 2;
            YtN.qYI current = this.heap[parent];
            while (current.H > entry.H) {
                this.heap[index] = current;
                current.S = index;
                index = parent;
                parent >>= 1;
                current = this.heap[parent];
            }
            this.heap[index] = entry;
            entry.S = index;
            this.heap[0] = null;
        }
        public void Ob(int index, YtN.qYI entry) {
            int child = index << 1;
            // The copy into count+1 is temporary; both exits of this method set that slot back to
            // null.
            this.heap[this.count + 1] = this.heap[this.count];
            for (; child <= this.count; index = child, child <<= 1) {
                YtN.qYI current = this.heap[child];
                // The smaller child is picked, keeping the child at 2i on a tie; the check child <
                // count keeps child+1 inside the live entries.
                if ((child < this.count) && (this.heap[child + 1].H < current.H)) {
                    ++child;
                    current = this.heap[child];
                }
                // A strictly greater entry keeps sinking, while an equal one stops above the
                // child.
                if (entry.H > current.H) {
                    this.heap[index] = current;
                    current.S = index;
                } else {
                    this.heap[index] = entry;
                    entry.S = index;
                    this.heap[this.count + 1] = null;
                    return;
                }
            }
            this.heap[index] = entry;
            entry.S = index;
            this.heap[this.count + 1] = null;
        }
        /// <summary>
        /// Example: priorities 1,3,2,7 sit in slots 1-4 and the entry in slot 2 is removed. The 7
        /// fills slot 2 and count becomes 3. Since 7 &gt; 3 it sifts down, but slot 4 is past
        /// count, so it stays in slot 2.
        /// </summary>
        public void r(YtN.qYI entry) {
            YtN.qYI last = this.heap[this.count];
            this.heap[this.count] = null;
            this.count--;
            // When the removed entry was the last one, its slot is already cleared and nothing
            // else moves.
            if (entry == last) return;
            if (last.H <= entry.H) {
                this.OZ(entry.S, last);
            } else {
                this.Ob(entry.S, last);
            }
        }
        public void t(YtN.qYI entry, int priority) {
            entry.H = priority;
            this.OZ(entry.S, entry);
        }
        public void OZ(YtN.qYI entry, int priority) {
            entry.H = priority;
            this.Ob(entry.S, entry);
        }
        /// <summary>
        /// A lower priority goes through t (sift-up). A higher or equal one goes through OZ(entry,
        /// priority) (sift-down), which stops at once on an equal value.
        /// </summary>
        public void Ob(YtN.qYI entry, int priority) {
            if (priority < entry.H) {
                this.t(entry, priority);
            } else {
                this.OZ(entry, priority);
            }
        }
        /// <summary>
        /// Returns the entry in slot 1, which has the smallest priority while count &gt; 0; it is
        /// not removed.
        /// </summary>
        public YtN.qYI l() {
            return this.heap[1];
        }
        public bool a() {
            return this.count == 0;
        }
        public int q() {
            return this.count;
        }
        /// <summary>
        /// Checks slots 2..count against their parents. On the first child below its parent, it
        /// passes the slot and both priorities to tR.s and returns false.
        /// </summary>
        public bool z() {
            int index = 2;
            while (index <= this.count) {
                if (this.heap[index].H < this.heap[index / 2].H) {
                    tR.s(YiY.W<object, object>("check failed at ", index, 'Ϩ', 1023));
                    tR.s(Vf.L(new object[]{
                        "child = ", this.heap[index].H, " parent = ", this.heap[index / 2].H
                    }, 14, 120));
                    return false;
                }
                ++index;
            }
            return true;
        }
    }
}
