/*
 * Binary min-heap ordered by an IComparer on Entry.Key, stored from slot 1 so that the parent of
 * slot i is i/2. Add returns the Entry it creates, and every move writes that entry's Index. The
 * handle can therefore be passed back to Remove, DecreaseKey, IncreaseKey or ChangeKey without a
 * search. SiftUp and SiftDown do all reordering.
 */
namespace E {
    internal sealed class ComparerHeap {
        private ComparerHeap.Entry[] entries;
        private int size;
        private int capacity;
        private System.Collections.IComparer comparer;

        public ComparerHeap(int capacity, System.Collections.IComparer comparer) {
            // Two extra slots: slot 0 for the SiftUp stopper, and slot size+1, which SiftDown
            // writes.
            entries = new ComparerHeap.Entry[capacity + 2];
            size = 0;
            this.capacity = capacity;
            this.comparer = comparer;
        }

        public ComparerHeap.Entry Add(object key, object data) {
            // A full array grows by a fixed 1024 slots, and every old slot is copied, the extra
            // two included.
            if (size == capacity) {
                capacity += 1024;
                ComparerHeap.Entry[] grown = new ComparerHeap.Entry[capacity + 2];
                System.Array.Copy(entries, 0, grown, 0, entries.Length);
                entries = grown;
            }
            size++;
            ComparerHeap.Entry entry = new ComparerHeap.Entry(key, data, size);
            SiftUp(size, entry);
            return entry;
        }

        public void Clear() {
            for (int index = entries.Length - 1; index >= 0; index--) {
                entries[index] = null;
            }
            size = 0;
        }

        internal void SiftUp(int position, ComparerHeap.Entry entry) {
            // Putting entry in slot 0 ends the loop at the root without a bounds test. At position
            // 1 the parent is entry itself, and a comparer that returns 0 for a key against itself
            // fails the > 0 test. Example: from slot 5 the parents visited are 2, 1, then 0.
            entries[0] = entry;
            int parentPosition = position / 2;
            ComparerHeap.Entry parent = entries[parentPosition];
            while (comparer.Compare(parent.Key, entry.Key) > 0) {
                entries[position] = parent;
                parent.Index = position;
                position = parentPosition;
                parentPosition >>= 1;
                parent = entries[parentPosition];
            }
            entries[position] = entry;
            entry.Index = position;
        }

        /// <summary>
        /// Moves entry down, pulling the smaller child up at each step; childPosition &lt; size is
        /// tested before the second child is read. A tie stops the move, so entry stays above an
        /// equal child.
        /// </summary>
        internal void SiftDown(int position, ComparerHeap.Entry entry) {
            int childPosition = position << 1;
            entries[size + 1] = entries[size];
            while (childPosition <= size) {
                ComparerHeap.Entry child = entries[childPosition];
                if (childPosition < size && comparer.Compare(entries[childPosition + 1].Key, child.Key) < 0) {
                    childPosition++;
                    child = entries[childPosition];
                }
                if (comparer.Compare(entry.Key, child.Key) <= 0) {
                    break;
                }
                entries[position] = child;
                child.Index = position;
                position = childPosition;
                childPosition <<= 1;
            }
            entries[position] = entry;
            entry.Index = position;
        }

        /// <summary>
        /// The last entry fills the removed entry's slot. It moves up if its key is not greater
        /// than the removed one and down otherwise, since it can be out of order only in that
        /// direction. Removing the last entry itself just shortens the heap, and the removed entry
        /// keeps its old Index.
        /// </summary>
        public void Remove(ComparerHeap.Entry entry) {
            ComparerHeap.Entry last = entries[size];
            entries[size] = null;
            size--;
            if (entry != last) {
                if (comparer.Compare(last.Key, entry.Key) <= 0) {
                    SiftUp(entry.Index, last);
                } else {
                    SiftDown(entry.Index, last);
                }
            }
        }

        public void DecreaseKey(ComparerHeap.Entry entry, object key) {
            entry.Key = key;
            SiftUp(entry.Index, entry);
        }

        public void ChangeKey(ComparerHeap.Entry entry, object key) {
            // Only a strictly smaller key sifts up; an equal key takes the IncreaseKey path, where
            // SiftDown stops at once.
            if (comparer.Compare(key, entry.Key) < 0) {
                DecreaseKey(entry, key);
                return;
            }
            IncreaseKey(entry, key);
        }

        public void IncreaseKey(ComparerHeap.Entry entry, object key) {
            entry.Key = key;
            SiftDown(entry.Index, entry);
        }

        public ComparerHeap.Entry Min() {
            return entries[1];
        }

        public bool IsEmpty {
            get { return size == 0; }
        }

        public int Count() {
            return size;
        }

        /// <summary>
        /// Index is the entry's current slot; every sift rewrites it, so the handle stays usable
        /// after other entries move.
        /// </summary>
        internal sealed class Entry {
            internal object Data;
            internal object Key;
            internal int Index;

            internal Entry(object key, object data, int index) {
                Key = key;
                Data = data;
                Index = index;
            }
        }
    }
}
