/*
 * Keeps arbitrary keys in a binary min-heap ordered only by the IComparer passed in, stored from
 * slot 1 of an array that grows by 1024 slots when full. Each jvv handle holds the key M, the data
 * k and its slot t. The sifts iT(int, jvv) and id(int, jvv) rewrite t as they move entries, so a
 * handle can be removed with B(jvv) or given a new key without searching. G returns the root,
 * which holds a smallest key.
 */
namespace p
{
    using System;
    using System.Collections;

    internal sealed class Gun
    {
        private jvv[] heap;
        private int size;
        private int capacity;
        private IComparer comparer;

        public Gun(int initialCapacity, IComparer comparer)
        {
            this.heap = new jvv[initialCapacity + 2];
            this.size = 0;
            this.capacity = initialCapacity;
            this.comparer = comparer;
        }

        public jvv id(object key, object data)
        {
            if (this.size == this.capacity)
            {
                this.capacity += 0x400;
                jvv[] grown = new jvv[this.capacity + 2];
                GeP.F<Array, Array>(this.heap, 0, grown, 0, this.heap.Length, 812, 813);
                this.heap = grown;
            }
            this.size++;
            jvv entry = new jvv(key, data, this.size);
            this.iT(this.size, entry);
            return entry;
        }

        /// <summary>
        /// Nulls every array slot from the last down to slot 0, sentinel included, then resets
        /// size; capacity is kept.
        /// </summary>
        public void s()
        {
            int index = this.heap.Length - 1;
            while (true)
            {
                if (index < 0)
                {
                    this.size = 0;
                    return;
                }
                this.heap[index] = null;
                index--;
            }
        }

        /// <summary>
        /// Moves entry up while its parent's key compares greater. The sentinel in slot 0 stops the
        /// walk at the root only if comparing a key with itself returns 0 or less, as any
        /// consistent comparer does.
        /// </summary>
        internal void iT(int position, jvv entry)
        {
            this.heap[0] = entry;
            int parent = position >> 1;
            jvv current = this.heap[parent];
            while (this.comparer.Compare(current.M, entry.M) > 0)
            {
                this.heap[position] = current;
                current.t = position;
                position = parent;
                parent = parent >> 1;
                current = this.heap[parent];
            }
            this.heap[position] = entry;
            entry.t = position;
        }

        /// <summary>
        /// Descends along the child whose key compares smaller and stops once entry compares no
        /// greater than it.
        /// </summary>
        internal void id(int position, jvv entry)
        {
            int index = position << 1;
            this.heap[this.size + 1] = this.heap[this.size];
            while (index <= this.size)
            {
                jvv child = this.heap[index];
                if ((index < this.size) && (this.comparer.Compare(this.heap[index + 1].M, child.M) < 0))
                {
                    index++;
                    child = this.heap[index];
                }
                if (this.comparer.Compare(entry.M, child.M) <= 0)
                {
                    break;
                }
                this.heap[position] = child;
                child.t = position;
                position = index;
                index = index << 1;
            }
            this.heap[position] = entry;
            entry.t = position;
        }

        /// <summary>
        /// Fills entry's slot with the last entry. That entry sifts up when its key compares no
        /// greater than the removed one, otherwise down. Entry must belong to this heap.
        /// </summary>
        public void B(jvv entry)
        {
            jvv last = this.heap[this.size];
            this.heap[this.size] = null;
            this.size--;
            if (entry != last)
            {
                if (this.comparer.Compare(last.M, entry.M) <= 0)
                {
                    this.iT(entry.t, last);
                }
                else
                {
                    this.id(entry.t, last);
                }
            }
        }

        public void B(jvv entry, object key)
        {
            entry.M = key;
            this.iT(entry.t, entry);
        }

        /// <summary>
        /// A key comparing equal or greater sifts down through iT(jvv, object); a smaller one sifts
        /// up through B(jvv, object).
        /// </summary>
        public void id(jvv entry, object key)
        {
            if (this.comparer.Compare(key, entry.M) >= 0)
            {
                this.iT(entry, key);
            }
            else
            {
                this.B(entry, key);
            }
        }

        public void iT(jvv entry, object key)
        {
            entry.M = key;
            this.id(entry.t, entry);
        }

        public jvv G() => 
            this.heap[1];

        public bool a() => 
            (this.size == 0);

        public int y() => 
            this.size;

        internal sealed class jvv
        {
            internal object k;
            internal object M;
            internal int t;

            internal jvv(object key, object data, int position)
            {
                this.M = key;
                this.k = data;
                this.t = position;
            }
        }
    }
}
