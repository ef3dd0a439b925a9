/*
 * Binary min-heap of entries keyed by an int priority, laid out from slot 1 with the parent of
 * slot i at i/2. Add returns the Entry, and the sifts keep its Index current, so it can be passed
 * back to Remove or the key-change methods. Both sifts null the scratch slots they write, slot 0
 * and slot size+1, before returning.
 */
namespace E {
    internal sealed class IntHeap {
        private IntHeap.Entry[] entries;
        private int size;
        private int capacity;

        public IntHeap(int capacity) {
            // Two slots beyond capacity: slot 0 for the SiftUp stopper and slot size+1 for
            // SiftDown's scratch copy.
            entries = new IntHeap.Entry[capacity + 2];
            size = 0;
            this.capacity = capacity;
        }

        public IntHeap.Entry Add(int priority, object data) {
            if (size == capacity) {
                // A full array grows by a fixed 1024 slots, and all old slots are copied across.
                capacity += 1024;
                IntHeap.Entry[] grown = new IntHeap.Entry[capacity + 2];
                System.Array.Copy(entries, 0, grown, 0, entries.Length);
                entries = grown;
            }
            size++;
            IntHeap.Entry entry = new IntHeap.Entry(priority, data, size);
            SiftUp(size, entry);
            return entry;
        }

        public void Clear() {
            // Slots above size are already null, because Remove and the sifts clear them, so
            // clearing 1 through size empties the array.
            for (int index = 1; index <= size; index++) {
                entries[index] = null;
            }
            size = 0;
        }

        public void SiftUp(int position, IntHeap.Entry entry) {
            // Slot 0 holds entry so the loop stops at the root without a bounds test. Example:
            // from slot 6 the parents checked are 3, 1 and finally 0, where entry's own priority
            // is not greater than itself.
            entries[0] = entry;
            int parentPosition = position / 2;
            IntHeap.Entry parent = entries[parentPosition];
            while (parent.Priority > entry.Priority) {
                entries[position] = parent;
                parent.Index = position;
                position = parentPosition;
                parentPosition >>= 1;
                parent = entries[parentPosition];
            }
            entries[position] = entry;
            entry.Index = position;
            // Clears the stopper so slot 0 no longer holds a reference to entry.
            entries[0] = null;
        }

        public void SiftDown(int position, IntHeap.Entry entry) {
            int childPosition = position << 1;
            // The loop reads the second child only when childPosition < size. The copy placed in
            // slot size+1 is cleared again at the end.
            entries[size + 1] = entries[size];
            while (childPosition <= size) {
                IntHeap.Entry child = entries[childPosition];
                if (childPosition < size && entries[childPosition + 1].Priority < child.Priority) {
                    childPosition++;
                    child = entries[childPosition];
                }
                // On a tie entry stays above the child, which ends the walk early.
                if (entry.Priority <= child.Priority) {
                    break;
                }
                entries[position] = child;
                child.Index = position;
                position = childPosition;
                childPosition <<= 1;
            }
            entries[position] = entry;
            entry.Index = position;
            entries[size + 1] = null;
        }

        /// <summary>
        /// Ties go up: the last entry sifts up when its priority is not greater than the removed
        /// one, otherwise down. Example: removing priority 5 and refilling with 9 sifts down;
        /// refilling with 2 sifts up.
        /// </summary>
        public void Remove(IntHeap.Entry entry) {
            IntHeap.Entry last = entries[size];
            entries[size] = null;
            size--;
            if (entry != last) {
                if (last.Priority <= entry.Priority) {
                    SiftUp(entry.Index, last);
                } else {
                    SiftDown(entry.Index, last);
                }
            }
        }

        public void DecreaseKey(IntHeap.Entry entry, int priority) {
            entry.Priority = priority;
            SiftUp(entry.Index, entry);
        }

        public void IncreaseKey(IntHeap.Entry entry, int priority) {
            entry.Priority = priority;
            SiftDown(entry.Index, entry);
        }

        public void ChangeKey(IntHeap.Entry entry, int priority) {
            // Only a strictly smaller priority sifts up; an equal one goes through IncreaseKey and
            // stops at once.
            if (priority < entry.Priority) {
                DecreaseKey(entry, priority);
                return;
            }
            IncreaseKey(entry, priority);
        }

        public IntHeap.Entry Min() {
            return entries[1];
        }

        public bool IsEmpty {
            get { return size == 0; }
        }

        public int Count() {
            return size;
        }

        /// <summary>
        /// Returns false at the first slot, from 2 upward, whose priority is below its parent's at
        /// index/2; equal priorities pass.
        /// </summary>
        public bool CheckHeap() {
            for (int index = 2; index <= size; index++) {
                if (entries[index].Priority < entries[index / 2].Priority) {
                    Yt.m("check failed at " + index);
                    Yt.m("child = " + entries[index].Priority + " parent = " + entries[index / 2].Priority);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Index is the entry's current slot, rewritten by every sift so the handle stays valid as
        /// other entries move.
        /// </summary>
        internal sealed class Entry {
            internal int Priority;
            internal object Data;
            internal int Index;

            internal Entry(int priority, object data, int index) {
                Priority = priority;
                Data = data;
                Index = index;
            }
        }
    }
}
