/*
 * Keeps a binary min-heap of Entry objects ordered by double Priority in a 1-based array, where
 * slot d has children 2d and 2d+1. Each sift writes an entry's new slot into its Index while it is
 * queued, so Remove and the key changes can start from that slot without searching. Slot 0 is a
 * stop marker for SiftUp. The array is sized two past capacity and grows by 1024 when full.
 */
namespace S {
    using System;

    internal sealed class DoublePriorityQueue {
        internal sealed class Entry {
            internal double Priority;
            internal Object Data;
            internal int Index;

            internal Entry(double Priority, Object Data, int Index) {
                this.Priority = Priority;
                this.Data = Data;
                this.Index = Index;
            }
        }

        private Entry[] entries;
        private int count;
        private int capacity;

        /// <summary>
        /// hint is the starting capacity. The two extra slots are index 0 and index capacity+1,
        /// which the sift methods write to.
        /// </summary>
        public DoublePriorityQueue(int hint) {
            count = 0;
            capacity = hint;
            entries = new Entry[hint + 2];
        }

        public Entry Add(double n, Object t) {
            if (count == capacity) {
                capacity += 1024;
                Entry[] newarray = new Entry[capacity + 2];
                Array.Copy(entries, 0, newarray, 0, entries.Length);
                entries = newarray;
            }
            ++count;
            Entry ent = new Entry(n, t, count);
            SiftUp(count, ent);
            return ent;
        }


        public void Clear() {
            for (int d = 1; d <= count; d++) {
                entries[d] = null;
            }
            count = 0;
        }

        public void SiftUp(int e, Entry hole) {
            entries[0] = hole;  // predicate below will always succeed at the top.
            // Example: starting from slot 5, the loop compares with slots 2, then 1, then 0, where
            // the entry meets itself and stops.
            int e2 = e / 2;
            Entry b = entries[e2];
            while (b.Priority > hole.Priority) {
                entries[e] = b;
                b.Index = e;
                e = e2;
                e2 = e2 >> 1;
                b = entries[e2];
            }
            entries[e] = hole;
            hole.Index = e;
        }

        /// <summary>
        /// Moves hole down from slot e, promoting the smaller child while it is strictly below
        /// hole. Example: hole 7 at slot 1 with children 3 and 5 lets 3 move up and continues from
        /// slot 2.
        /// </summary>
        public void SiftDown(int e, Entry hole) {
            int e2 = e << 1;
            entries[count + 1] = entries[count];

            while (e2 <= count) {
                Entry k = entries[e2];
                if (e2 < count && entries[e2 + 1].Priority < k.Priority) {
                    k = entries[++e2];
                }

                if (hole.Priority <= k.Priority) {
                    break;
                }
                entries[e] = k;
                k.Index = e;
                e = e2;
                e2 = e2 << 1;
            }
            entries[e] = hole;
            hole.Index = e;
        }

        // remove a specific entry and re-sift.
        public void Remove(Entry e) {
            // The last entry fills e's slot. If its Priority is not above e's it can only need to
            // move up, otherwise down.
            Entry lastj = entries[count];
            entries[count] = null;
            --count;
            if (e != lastj) { // else - deleting the last one - simply kill the terminal.
                double k = lastj.Priority;
                if (!(k > e.Priority)) {
                    SiftUp(e.Index, lastj);
                }
                else {
                    this.SiftDown(e.Index, lastj);
                }
            }
        }

        // lower the key of an entry
        public void DecreaseKey(Entry e, double newk) {
            // Correct only when newk does not exceed the old priority, since the entry is only
            // sifted up. IncreaseKey is the reverse, and ChangeKey chooses between them.
            e.Priority = newk;
            SiftUp(e.Index, e);
        }
        public void IncreaseKey(Entry e, double newk) {
            e.Priority = newk;
            this.SiftDown(e.Index, e);
        }

        /* rebalance a given node upwards or downwards, depending on value of new k */
        public void ChangeKey(Entry e, double newk) {
            if (newk < e.Priority) {
                DecreaseKey(e, newk);
            }
            else {
                IncreaseKey(e, newk);
            }
        }

        /// <summary>
        /// Returns null when empty, because removed and cleared slots are set to null.
        /// </summary>
        public Entry Min() {
            return entries[1];
        }
        public bool IsEmpty {
            get {
                return count == 0;
            }
        }

        public int Size() {
            return count;
        }

        public bool Check() {
            for (int d = 2; d <= count; d++) {
                if (entries[d].Priority < entries[d / 2].Priority) {
                    eH.L(("check failed at " + d));
                    eH.L(("child = " + (entries[d].Priority) + " parent = " + entries[d / 2].Priority));
                    return false;
                }
            }
            return true;
        }
    }
}
