/*
 * Indexed min-heap ordered by comparer on each Entry's Key, with Value carried alongside. Index
 * tracks each queued entry's slot so it can be removed or re-keyed in place. SiftUp leaves its
 * entry in slot 0 and SiftDown copies into slot count+1. Clear nulls the whole array, those slots
 * included.
 */
namespace S {
    using System;

    internal sealed class ObjectPriorityQueue {
        internal sealed class Entry {
            internal Object Value, Key;
            internal int Index;

            /// <summary>
            /// aa becomes Key and bb becomes Value.
            /// </summary>
            internal Entry(Object aa, Object bb, int i) {
                Key = aa;
                Value = bb;
                Index = i;
            }
        }

        private Entry[] entries;
        private int count, capacity;
        private System.Collections.IComparer comparer;

        /// <summary>
        /// c decides every comparison, so it must accept any key added. hint is the starting
        /// capacity.
        /// </summary>
        public ObjectPriorityQueue(int hint, System.Collections.IComparer c) {
            entries = new Entry[hint + 2];
            count = 0;
            capacity = hint;
            comparer = c;
        }

        public Entry Add(Object key, Object val) {
            if (count == capacity) {
                capacity += 1024;
                Entry[] newarray = new Entry[capacity + 2];
                Array.Copy(entries, 0, newarray, 0, entries.Length);
                entries = newarray;
            }
            count++;
            Entry ent = new Entry(key, val, count);
            SiftUp(count, ent);
            return ent;
        }

        public void Clear() {
            for (int d = entries.Length - 1; d >= 0; --d) entries[d] = null;
            count = 0;
        }
        // dequeue everything

        internal void SiftUp(int e, Entry hole) {
            entries[0] = hole;  // predicate below will always succeed at the top.
            int e2 = e / 2;
            Entry b = entries[e2];
            // Keys the comparer reports equal stop the climb, so a new entry settles below earlier
            // ones with the same key.
            while (comparer.Compare(b.Key, hole.Key) > 0) {
                entries[e] = b;
                b.Index = e;
                e = e2;
                e2 = e2 >> 1;
                b = entries[e2];
            }
            entries[e] = hole;
            hole.Index = e;
        }

        internal void SiftDown(int e, Entry hole) {
            int e2 = e << 1;
            entries[count + 1] = entries[count];
            while (e2 <= count) {
                Entry child = entries[e2];
                if (e2 < count && comparer.Compare(entries[e2 + 1].Key, child.Key) < 0)
                    child = entries[++e2];
                if (comparer.Compare(hole.Key, child.Key) <= 0) break;
                entries[e] = child;
                child.Index = e;
                e = e2;
                e2 = e2 << 1;
            }
            entries[e] = hole;
            hole.Index = e;
        }

        // remove a specific entry and re-sift.
        public void Remove(Entry e) {
            Entry lastj = entries[count];
            entries[count] = null;
            --count;
            if (e != lastj) {  // else - deleting the last one - simply kill the terminal.
                Object k = lastj.Key;
                // A result of 0 or less sends the last entry up, otherwise down. Both sifts start
                // from e's slot.
                if (comparer.Compare(k, e.Key) <= 0) SiftUp(e.Index, lastj);
                else SiftDown(e.Index, lastj);
            }
        }

        // lower the key of an entry
        public void DecreaseKey(Entry e, Object newk) { e.Key = newk; SiftUp(e.Index, e); }

        /* rebalance a given node upwards or downwards, depending on value of new k */
        public void ChangeKey(Entry e, Object newk) {
            // An equal key goes through IncreaseKey and stays where it is.
            if (comparer.Compare(newk, e.Key) < 0) DecreaseKey(e, newk);
            else IncreaseKey(e, newk);
        }

        public void IncreaseKey(Entry e, Object newk) {
            e.Key = newk;
            SiftDown(e.Index, e);
        }

        /// <summary>
        /// Returns the entry with the smallest Key, or null when the queue is empty.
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
    }
}
