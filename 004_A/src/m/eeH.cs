/*
 * Keeps a binary min-heap of RcS entries ordered by an IComparer over their M keys. Entries are
 * stored from index 1 of an array whose slot 0 and the slot just past the last entry are used as
 * scratch. Each entry records its own array index in y, so a caller holding the handle returned by
 * dc(key, data) can later remove it with q or re-key it without searching. Inserts, removals and
 * key changes all finish in the sift-up dx(int, RcS) or the sift-down dc(int, RcS), which rewrite
 * y on every entry they move.
 */
using m;

namespace m {
    internal sealed class eeH {
        /// <summary>
        /// The child slots of index i are 2i and 2i + 1. The length is capacity + 2 so that slot 0
        /// and slot count + 1 can always be written as scratch.
        /// </summary>
        private RcS[] entries;
        private int count;
        private int capacity;
        private System.Collections.IComparer comparer;

        // Methods
        public eeH(int initialCapacity, System.Collections.IComparer keyComparer) {
            entries = new RcS[initialCapacity + 2];
            this.count = 0;
            this.capacity = initialCapacity;
            this.comparer = keyComparer;
        } public RcS dc(object key, object data) {
            if (this.count == this.capacity) {
                // Growth example: a heap built with capacity 10 has an array of 12. On the 11th
                // insert, capacity becomes 1034 and the array length becomes 1036.
                this.capacity += 1024;
                RcS[] grown = new RcS[this.capacity + 2];
                // Copying the old array to the same indices keeps every stored y valid.
                System.Array.Copy(this.entries, 0, grown, 0, this.entries.Length);
                this.entries = grown;
            }
            this.count++;
            RcS entry = new RcS(key, data, this.count);
            dx(this.count, entry);
            return entry;
        } public void G() {
            // Clears every slot, including slot 0 and the slots beyond count.
            for (int index = entries.Length - 1; index >= 0; index--) entries[index] = null;
            count = 0;
        } internal void dx(int index, RcS entry) {
            this.entries[0] = entry;
            int parentIndex = index / 2;
            RcS parent = this.entries[parentIndex];
            while (this.comparer.Compare(parent.M, entry.M) > 0) {
                this.entries[index] = parent;
                parent.y = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = this.entries[parentIndex];
            }
            this.entries[index] = entry;
            entry.y = index;
        } internal void dc(int index, RcS entry) {
            int childIndex = index << 1;
            // Copies the last entry into slot count + 1, one of the two spare slots the array
            // always keeps.
            this.entries[this.count + 1] = this.entries[this.count];
            while (childIndex <= this.count) {
                RcS child = this.entries[childIndex];
                if (childIndex < this.count && (comparer.Compare(entries[childIndex + 1].M, child.M)) < 0)
                    child = this.entries[++childIndex];
                if (comparer.Compare(entry.M, child.M) <= 0) {
                    break;
                }
                this.entries[index] = child;
                child.y = index;
                index = childIndex;
                childIndex <<= 1;
            }
            this.entries[index] = entry;
            entry.y = index;
        } public void q(RcS entry) {
            RcS last = this.entries[this.count];
            this.entries[this.count] = null;
            this.count--;
            if (entry != last) {
                if (comparer.Compare(last.M, entry.M) <= 0) {
                    dx(entry.y, last);
                } else {
                    dc(entry.y, last);
                }
            }
        }
        /// <summary>
        /// Sets the key and sifts up, so it is only correct for a key no greater than the old one.
        /// dc(entry, key) checks this before calling.
        /// </summary>
        public void Y(RcS entry, object key) {
            entry.M = key;
            dx(entry.y, entry);
        }
        /// <summary>
        /// A smaller key goes through Y and upward. An equal or larger key goes through dx(entry,
        /// key) and downward.
        /// </summary>
        public void dc(RcS entry, object key) {
            if (comparer.Compare(key, entry.M) < 0) {
                Y(entry, key);
            } else {
                dx(entry, key);
            }
        }
        public void dx(RcS entry, object key) {
            entry.M = key;
            dc(entry.y, entry);
        }
        /// <summary>
        /// Returns the entry in slot 1, the smallest key, without removing it.
        /// </summary>
        public RcS w() {
            return this.entries[1];
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return this.count == 0;
        }
        public int A() {
            return this.count;
        }
        // Nested Types
        internal sealed class RcS {
            // Methods
            internal RcS(object key, object data, int index) {
                this.M = key;
                this.g = data;
                this.y = index;
            }
            // Fields
            internal object g;
            internal object M;
            internal int y;
        }
    }
}
