/*
 * Indexed min-heap like the double version but keyed by int Priority. A queued Entry's Index
 * matches its slot, which lets Remove and the key changes work in place. SiftUp and SiftDown clear
 * slots 0 and count+1 after using them, so those slots hold no extra references.
 */
namespace S {
    using System;

    internal sealed class IntPriorityQueue {
        internal sealed class Entry {
            internal int Priority;
            internal Object Data;
            internal int Index;

            internal Entry(int Priority, Object Data, int Index) {
                this.Priority = Priority;
                this.Data = Data;
                this.Index = Index;
            }
        }

        private Entry[] entries;
        private int count;
        private int capacity;

        public IntPriorityQueue(int hint) {
            count = 0;
            capacity = hint;
            entries = new Entry[hint + 2];
        }

        public Entry Add(int n, Object t) {
            // When full, capacity grows by 1024, and the old array with its two extra slots is
            // copied across.
            if (count == capacity) {
                capacity += 1024;
                Entry[] newarray = new Entry[capacity + 2];
                Array.Copy(entries, 0, newarray, 0, entries.Length);
                entries = newarray;
            }
            ++count;
            Entry ent = new Entry(n, t, count); // put new one at end
            SiftUp(count, ent);  // then promote it accordingly
            return ent;
        }

        public void Clear() {
            // Nulls only slots 1 through count. Capacity and array size are kept.
            for (int d = 1; d <= count; entries[d] = null, d++)
                ;
            count = 0;
        }

        public void SiftUp(int e, Entry hole) {
            entries[0] = hole;  // predicate below will always succeed at the top.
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
            entries[0] = null;
        }

        /// <summary>
        /// Ties leave hole above the child, so equal priorities end the loop early.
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
            entries[count + 1] = null;
        }

        // remove a specific entry and re-sift.
        public void Remove(Entry e) {
            Entry lastj = entries[count];
            entries[count] = null;
            --count;

            if (e != lastj) {  // else - deleting the last one - simply kill the terminal.
                int k = lastj.Priority;
                // Example: removing an entry of priority 9 while the last one has 4 puts the 4
                // into its slot and sifts it up. A last entry of 12 would sift down instead.
                if (k <= e.Priority) {
                    SiftUp(e.Index, lastj);
                }
                else {
                    this.SiftDown(e.Index, lastj);
                }
            }
        }

        // lower the key of an entry
        public void DecreaseKey(Entry e, int newk) {
            e.Priority = newk;
            SiftUp(e.Index, e);
        }

        /// <summary>
        /// Only sifts down, so newk must not be below the current priority.
        /// </summary>
        public void IncreaseKey(Entry e, int newk) {

            e.Priority = newk;
            this.SiftDown(e.Index, e);
        }

        /* rebalance a given node upwards or downwards, depending on value of new k */
        public void ChangeKey(Entry e, int newk) {
            // An unchanged key goes to IncreaseKey, where SiftDown leaves the entry where it is.
            if (newk < e.Priority) {
                DecreaseKey(e, newk);
            }
            else {
                IncreaseKey(e, newk);
            }
        }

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

        /// <summary>
        /// Returns false at the first slot whose Priority is below its parent's, after logging both
        /// values through eH.L. Queues with zero or one entry pass.
        /// </summary>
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
