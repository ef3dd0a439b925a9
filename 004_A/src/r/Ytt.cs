/*
 * Keeps an indexed binary min-heap ordered by object keys through the IComparer given at
 * construction. Entries sit in slots 1..count, and each entry's h tracks its slot. OM(int, entry)
 * sifts up and OS(int, entry) sifts down, and the entry-based s, OM and OS set a new key and
 * reposition the entry through them. Every ordering decision calls the comparer, including the
 * sentinel comparison of an entry with itself.
 */
namespace r {
    using System.Collections;
    using System;
    internal sealed class Ytt {
        internal sealed class qYA {
            internal object l;
            internal object F;
            internal int h;
            internal qYA(object key, object data, int index) {
                this.F = key;
                this.l = data;
                this.h = index;
            }
        }
        private Ytt.qYA[] heap;
        private int count;
        private int capacity;
        private System.Collections.IComparer comparer;
        /// <summary>
        /// The comparer must never report a key as greater than itself. Sift-up relies on
        /// Compare(x, x) not being positive to stop at the sentinel in slot 0; otherwise it would
        /// keep looping there.
        /// </summary>
        public Ytt(int initialCapacity, System.Collections.IComparer comparer) {
            this.heap = new Ytt.qYA[initialCapacity + 2];
            this.count = 0;
            this.capacity = initialCapacity;
            this.comparer = comparer;
        }
        public Ytt.qYA OS(object key, object data) {
            if (this.count == this.capacity) {
                this.capacity += 1024;
                Ytt.qYA[] grown = new Ytt.qYA[this.capacity + 2];
                NM.S<System.Array, System.Array>(this.heap, 0, grown, 0, this.heap.Length, 'Ě', 294);
                this.heap = grown;
            }
            this.count++;
            Ytt.qYA entry = new Ytt.qYA(key, data, this.count);
            this.OM(this.count, entry);
            return entry;
        }
        /// <summary>
        /// Clears every slot of the array, including sentinel slot 0 and the spare slots beyond
        /// count, not only the live entries.
        /// </summary>
        public void l() {
            var index = this.heap.Length - 1;
            while (index >= 0) {
                this.heap[index] = null;
                --index;
            }
            this.count = 0;
        }
        internal void OM(int index, Ytt.qYA entry) {
            this.heap[0] = entry;
            int parent = index / 2;
            Ytt.qYA current = this.heap[parent];
            while (this.comparer.Compare(current.F, entry.F) > 0) {
                this.heap[index] = current;
                current.h = index;
                index = parent;
                parent >>= 1;
                current = this.heap[parent];
            }
            this.heap[index] = entry;
            entry.h = index;
        }
        internal void OS(int index, Ytt.qYA entry) {
            int child = index << 1;
            this.heap[this.count + 1] = this.heap[this.count];
            for (; child <= this.count; index = child, child <<= 1) {
                Ytt.qYA current = this.heap[child];
                // The child with the smaller key is picked, keeping the child at 2i when the
                // comparer reports a tie.
                if ((child < this.count) && (this.comparer.Compare(this.heap[child + 1].F, current.F) < 0)) {
                    ++child;
                    current = this.heap[child];
                }
                // The entry stops when its key is not greater than that child's, so equal keys
                // stay above.
                if (this.comparer.Compare(entry.F, current.F) <= 0) {
                    break;
                }
                this.heap[index] = current;
                current.h = index;
            }
            this.heap[index] = entry;
            entry.h = index;
        }
        public void l(Ytt.qYA entry) {
            Ytt.qYA last = this.heap[this.count];
            this.heap[this.count] = null;
            this.count--;
            if (entry == last) return;
            // Example: keys 1,5,3,6 sit in slots 1-4 and slot 2 is removed. The 6 compares greater
            // than 5, so it sifts down from slot 2; slot 4 is past the new count of 3, so 6 stays
            // in slot 2.
            if (this.comparer.Compare(last.F, entry.F) <= 0) {
                this.OM(entry.h, last);
            } else {
                this.OS(entry.h, last);
            }
        }
        /// <summary>
        /// This only sifts up, so it is correct only when the new key does not compare greater than
        /// the old one.
        /// </summary>
        public void s(Ytt.qYA entry, object key) {
            entry.F = key;
            this.OM(entry.h, entry);
        }
        /// <summary>
        /// Chooses sift-up for a smaller key and sift-down otherwise; an equal key goes down and
        /// stops at once.
        /// </summary>
        public void OS(Ytt.qYA entry, object key) {
            if (this.comparer.Compare(key, entry.F) < 0) {
                this.s(entry, key);
            } else {
                this.OM(entry, key);
            }
        }
        public void OM(Ytt.qYA entry, object key) {
            entry.F = key;
            this.OS(entry.h, entry);
        }
        /// <summary>
        /// Returns the entry with the smallest key while count &gt; 0, without removing it.
        /// </summary>
        public Ytt.qYA K() {
            return this.heap[1];
        }
        public bool a() {
            return this.count == 0;
        }
        public int q() {
            return this.count;
        }
    }
}
