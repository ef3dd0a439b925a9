/*
 * Binary min-heap of entries keyed by a double priority, stored from slot 1 with the parent of
 * slot i at i/2. Add hands back the Entry, and every sift keeps that entry's Index current, so
 * callers can remove it or change its priority directly. SiftUp and SiftDown are public and do all
 * reordering. CheckHeap tests heap order at every slot and reports the first failure through Yt.m.
 */
namespace E {
    internal sealed class DoubleHeap {
        private DoubleHeap.Entry[] entries;
        private int size;
        private int capacity;

        public DoubleHeap(int capacity) {
            // Slot 0 holds the SiftUp stopper and slot size+1 is written by SiftDown, so two slots
            // are added beyond capacity.
            entries = new DoubleHeap.Entry[capacity + 2];
            size = 0;
            this.capacity = capacity;
        }

        public DoubleHeap.Entry Add(double priority, object data) {
            // A full array grows by a fixed 1024 slots, and all old slots are copied across.
            if (size == capacity) {
                capacity += 1024;
                DoubleHeap.Entry[] grown = new DoubleHeap.Entry[capacity + 2];
                System.Array.Copy(entries, 0, grown, 0, entries.Length);
                entries = grown;
            }
            size++;
            DoubleHeap.Entry entry = new DoubleHeap.Entry(priority, data, size);
            SiftUp(size, entry);
            return entry;
        }

        public void Clear() {
            // Only slots 1 through size are cleared. Slot 0 and the slot past the end keep
            // whatever references the sifts left there.
            for (int index = 1; index <= size; index++) {
                entries[index] = null;
            }
            size = 0;
        }

        public void SiftUp(int position, DoubleHeap.Entry entry) {
            // With entry in slot 0, the loop stops at the root, since a priority is never greater
            // than itself. Example: with priorities 1, 4, 3 in slots 1 to 3, adding 2 at slot 4
            // moves 4 down into slot 4 and stops under 1, so the new entry takes slot 2.
            entries[0] = entry;
            int parentPosition = position / 2;
            DoubleHeap.Entry parent = entries[parentPosition];
            while (parent.Priority > entry.Priority) {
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
        /// Each step picks the smaller of the two children, reading the second one only when
        /// childPosition &lt; size. On equal priorities entry stays above the child.
        /// </summary>
        public void SiftDown(int position, DoubleHeap.Entry entry) {
            int childPosition = position << 1;
            entries[size + 1] = entries[size];
            while (childPosition <= size) {
                DoubleHeap.Entry child = entries[childPosition];
                if (childPosition < size && entries[childPosition + 1].Priority < child.Priority) {
                    childPosition++;
                    child = entries[childPosition];
                }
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
        }

        /// <summary>
        /// The last entry refills the freed slot. It sifts down only when its priority is strictly
        /// greater than the removed one, and otherwise sifts up, where it may stop at once. The
        /// removed entry's Index is not reset.
        /// </summary>
        public void Remove(DoubleHeap.Entry entry) {
            DoubleHeap.Entry last = entries[size];
            entries[size] = null;
            size--;
            if (entry != last) {
                if (last.Priority > entry.Priority) {
                    SiftDown(entry.Index, last);
                } else {
                    SiftUp(entry.Index, last);
                }
            }
        }

        public void DecreaseKey(DoubleHeap.Entry entry, double priority) {
            entry.Priority = priority;
            SiftUp(entry.Index, entry);
        }

        public void IncreaseKey(DoubleHeap.Entry entry, double priority) {
            entry.Priority = priority;
            SiftDown(entry.Index, entry);
        }

        public void ChangeKey(DoubleHeap.Entry entry, double priority) {
            // Equal priorities go to IncreaseKey, whose SiftDown stops at once on the tie.
            if (priority < entry.Priority) {
                DecreaseKey(entry, priority);
                return;
            }
            IncreaseKey(entry, priority);
        }

        public DoubleHeap.Entry Min() {
            return entries[1];
        }

        public bool IsEmpty {
            get { return size == 0; }
        }

        public int Count() {
            return size;
        }

        /// <summary>
        /// Compares each slot from 2 with its parent at index/2 and returns false at the first
        /// child whose priority is smaller. Equal priorities pass, and an empty or one-entry heap
        /// returns true.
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
        /// Index tracks the entry's current slot and is rewritten by every sift, so the handle
        /// stays valid while other entries move.
        /// </summary>
        internal sealed class Entry {
            internal double Priority;
            internal object Data;
            internal int Index;

            internal Entry(double priority, object data, int index) {
                Priority = priority;
                Data = data;
                Index = index;
            }
        }
    }
}
