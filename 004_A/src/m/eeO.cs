/*
 * Keeps an indexed binary min-heap on int keys in q, with each Rcz entry tracking its array slot
 * in r. RO(key, data) inserts and returns a handle, and q(entry) removes any entry. H, RP(entry,
 * key) and RO(entry, key) change a key and restore order through the sift-up RP(int, Rcz) or the
 * sift-down RO(int, Rcz). Both sifts null their scratch slot before returning, and G checks the
 * heap property.
 */
using m;

namespace m {
    internal sealed class eeO {
        private Rcz[] heap;
        private int count;
        private int capacity;
        // Methods
        public eeO(int initialCapacity) {
            heap = new Rcz[initialCapacity + 2];
            count = 0;
            capacity = initialCapacity;
        }
        /// <summary>
        /// The overloads sharing a name do different things: RO(int, object) inserts, RO(int, Rcz)
        /// sifts down and RO(Rcz, int) changes a key. The argument types select which one runs.
        /// </summary>
        public Rcz RO(int key, object data) {
            if (count == capacity) {
                capacity += 1024;
                Rcz[] grown = new Rcz[capacity + 2];
                System.Array.Copy(heap, 0, grown, 0, heap.Length);
                heap = grown;
            }
            count++;
            Rcz entry = new Rcz(key, data, count);
            RP(count, entry);
            return entry;
        }
        public void U() {
            // Clears only slots 1 through count; the sifts null slot 0 and slot count + 1
            // themselves.
            for (int index = 1; index <= count; index++) heap[index] = null;
            count = 0;
        }
        public void RP(int index, Rcz entry) {
            // Slot 0 acts as a sentinel. With keys 2, 5, 3 in slots 1 to 3, inserting 1 at slot 4
            // moves 5 to slot 4 and 2 to slot 2. It then meets slot 0 holding the entry itself,
            // where 1 > 1 is false, and stops at slot 1.
            heap[0] = entry;
            int parentIndex = index / 2;
            Rcz parent = heap[parentIndex];
            while (parent.q > entry.q) {
                heap[index] = parent;
                parent.r = index;
                index = parentIndex;
                parentIndex >>= 1;
                parent = heap[parentIndex];
            }
            heap[index] = entry;
            entry.r = index;
            heap[0] = null;
        }
        public void RO(int index, Rcz entry) {

            int childIndex = index << 1;
            // This copy into the spare slot past count is nulled again at the end.
            heap[count + 1] = heap[count];
            while (childIndex <= count) {
                Rcz child = heap[childIndex];
                if (childIndex < count && heap[childIndex + 1].q < child.q)
                    child = heap[++childIndex];
                // An equal key stops the descent.
                if (entry.q <= child.q)
                    break;
                heap[index] = child;
                child.r = index;
                index = childIndex;
                childIndex <<= 1;
            }
            heap[index] = entry;
            entry.r = index;
            heap[count + 1] = null;
        }
        public void q(Rcz entry) {
            Rcz last = heap[count];
            heap[count] = null;
            count--;
            if (entry != last) {
                // A moved last entry whose key is not larger than the removed one can only need to
                // rise; otherwise it may need to sink.
                if (last.q <= entry.q) {
                    RP(entry.r, last);
                } else {
                    RO(entry.r, last);
                }
            }
        }
        public void H(Rcz entry, int key) {
            entry.q = key;
            RP(entry.r, entry);
        }
        public void RP(Rcz entry, int key) {
            entry.q = key;
            RO(entry.r, entry);
        }
        public void RO(Rcz entry, int key) {
            // A smaller key moves up through H; an equal or larger key moves down through
            // RP(entry, key).
            if (key < entry.q) {
                H(entry, key);
            } else {
                RP(entry, key);
            }
        }

        /// <summary>
        /// Returns slot 1, the smallest key. It is null when the heap is empty, because removals
        /// and U null the vacated slots.
        /// </summary>
        public Rcz q() {
            return heap[1];
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return count == 0;
        }
        public int w() {
            return count;
        }
        public bool G() {
            // Compares each non-root slot with its parent at index / 2. The first violation is
            // reported through WJ.w and the method returns false.
            for (int index = 2; index <= count; index++) {
                if (heap[index].q < heap[index / 2].q) {
                    WJ.w("check failed at " + index);
                    WJ.w("child = " + heap[index].q + " parent = " + heap[index / 2].q);
                    return false;
                }
            }
            return true;
        }
        // Nested Types
        internal sealed class Rcz {
            // Methods
            internal Rcz(int key, object data, int index) {
                this.q = key;
                this.v = data;
                this.r = index;
            }
            // Fields
            internal int q;
            internal object v;
            internal int r;
        }
    }
}
