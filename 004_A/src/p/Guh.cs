/*
 * Keeps objects in a binary min-heap keyed by int priorities, stored from slot 1 of an array that
 * grows by 1024 slots when full. Each entry's Y field tracks its slot and is updated by the sifts
 * qX(int, jvW) and ql(int, jvW). The insertion handle is therefore enough to remove an entry with
 * x or change its priority through L, qX(jvW, int) or ql(jvW, int). Both sifts empty their scratch
 * slot before returning.
 */
namespace p
{
    using System;

    internal sealed class Guh
    {
        /// <summary>
        /// Slot i has children 2i and 2i + 1 and parent i &gt;&gt; 1. Slots 0 and size + 1 are
        /// scratch, which is why the array is capacity + 2 long.
        /// </summary>
        private jvW[] heap;
        private int size;
        private int capacity;

        public Guh(int initialCapacity)
        {
            this.heap = new jvW[initialCapacity + 2];
            this.size = 0;
            this.capacity = initialCapacity;
        }

        /// <summary>
        /// A full heap gains 0x400 slots, filling the bigger array from the old one through GeP.F.
        /// The entry then starts in slot size and moves up. Starting at capacity 4, the fifth
        /// insert makes capacity 1028 and the array 1030 long.
        /// </summary>
        public jvW ql(int priority, object data)
        {
            if (this.size == this.capacity)
            {
                this.capacity += 0x400;
                jvW[] array = new jvW[this.capacity + 2];
                GeP.F<Array, Array>(this.heap, 0, array, 0, this.heap.Length, 500, 501);
                this.heap = array;
            }
            this.size++;
            jvW entry = new jvW(priority, data, this.size);
            this.qX(this.size, entry);
            return entry;
        }

        public void n()
        {
            for (int i = 1; i <= this.size; i++)
            {
                this.heap[i] = null;
            }
            this.size = 0;
        }

        /// <summary>
        /// Shifts each parent with a strictly larger priority down one level until entry fits.
        /// Entry sits in slot 0 as a sentinel so the loop stops at the root, and that slot is
        /// emptied at the end.
        /// </summary>
        public void qX(int position, jvW entry)
        {
            this.heap[0] = entry;
            int index = position >> 1;
            for (jvW current = this.heap[index]; current.t > entry.t; current = this.heap[index])
            {
                this.heap[position] = current;
                current.Y = position;
                position = index;
                index = index >> 1;
            }
            this.heap[position] = entry;
            entry.Y = position;
            this.heap[0] = null;
        }

        /// <summary>
        /// Descends past the child with the smaller priority while it is strictly lower than
        /// entry's, so ties leave entry in place. The copy placed in slot size + 1 is cleared again
        /// at the end.
        /// </summary>
        public void ql(int position, jvW entry)
        {
            int index = position << 1;
            this.heap[this.size + 1] = this.heap[this.size];
            while (index <= this.size)
            {
                jvW child = this.heap[index];
                if ((index < this.size) && (this.heap[index + 1].t < child.t))
                {
                    index++;
                    child = this.heap[index];
                }
                if (entry.t <= child.t)
                {
                    break;
                }
                this.heap[position] = child;
                child.Y = position;
                position = index;
                index = index << 1;
            }
            this.heap[position] = entry;
            entry.Y = position;
            this.heap[this.size + 1] = null;
        }

        /// <summary>
        /// The last entry fills entry's slot. With a priority no higher than the removed one it
        /// sifts up, which ends at once on a tie; otherwise it sifts down.
        /// </summary>
        public void x(jvW entry)
        {
            jvW last = this.heap[this.size];
            this.heap[this.size] = null;
            this.size--;
            if (entry != last)
            {
                if (last.t <= entry.t)
                {
                    this.qX(entry.Y, last);
                }
                else
                {
                    this.ql(entry.Y, last);
                }
            }
        }

        public void L(jvW entry, int priority)
        {
            entry.t = priority;
            this.qX(entry.Y, entry);
        }

        public void qX(jvW entry, int priority)
        {
            entry.t = priority;
            this.ql(entry.Y, entry);
        }

        /// <summary>
        /// Raising 3 to 7, or keeping it, sifts down through qX(jvW, int), while lowering it sifts
        /// up through L.
        /// </summary>
        public void ql(jvW entry, int priority)
        {
            if (priority >= entry.t)
            {
                this.qX(entry, priority);
            }
            else
            {
                this.L(entry, priority);
            }
        }

        public jvW t() => 
            this.heap[1];

        public bool a() => 
            (this.size == 0);

        public int F() => 
            this.size;

        public bool D()
        {
            for (int i = 2; i <= this.size; i++)
            {
                if (this.heap[i].t < this.heap[i / 2].t)
                {
                    Wd.B("check failed at " + i);
                    Wd.B("child = " + this.heap[i].t + " parent = " + this.heap[i / 2].t);
                    return false;
                }
            }
            return true;
        }

        internal sealed class jvW
        {
            internal int t;
            internal object cav;
            internal int Y;

            internal jvW(int priority, object data, int position)
            {
                this.t = priority;
                this.cav = data;
                this.Y = position;
            }
        }
    }
}
