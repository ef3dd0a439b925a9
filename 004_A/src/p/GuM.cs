namespace p
{
    using System;

    internal sealed class GuM
    {
        /// <summary>
        /// Slot i has children 2i and 2i + 1 and parent i &gt;&gt; 1. Slot 0 serves the upward sift
        /// as a sentinel, and slot size + 1 receives a copy in the downward sift; both are why the
        /// array is capacity + 2 long.
        /// </summary>
        private jvm[] heap;
        private int size;
        private int capacity;

        public GuM(int initialCapacity)
        {
            this.heap = new jvm[initialCapacity + 2];
            this.size = 0;
            this.capacity = initialCapacity;
        }

        /// <summary>
        /// When the heap is full, capacity rises by 0x400 and a new array of capacity + 2 slots is
        /// filled from the old one through GeP.F. For example, with a starting capacity of 10 the
        /// eleventh insert makes capacity 1034 and the array 1036 long. The new entry then starts
        /// in slot size and sifts up.
        /// </summary>
        public jvm iz(double priority, object data)
        {
            if (this.size == this.capacity)
            {
                this.capacity += 0x400;
                jvm[] array = new jvm[this.capacity + 2];
                GeP.F<Array, Array>(this.heap, 0, array, 0, this.heap.Length, 195, 194);
                this.heap = array;
            }
            this.size++;
            jvm entry = new jvm(priority, data, this.size);
            this.qC(this.size, entry);
            return entry;
        }

        public void x()
        {
            for (int i = 1; i <= this.size; i++)
            {
                this.heap[i] = null;
            }
            this.size = 0;
        }

        /// <summary>
        /// Shifts each parent whose priority is strictly larger down one level, updating its t,
        /// until entry fits. Storing entry in slot 0 stops the loop at the root, since an entry
        /// never compares greater than itself. Example: slots 1 to 3 hold 2, 5 and 4, and priority
        /// 1 arrives at slot 4. Then 5 moves to slot 4, 2 moves to slot 2, the sentinel ends the
        /// loop and 1 lands in slot 1.
        /// </summary>
        public void qC(int position, jvm entry)
        {
            this.heap[0] = entry;
            int index = position >> 1;
            for (jvm current = this.heap[index]; current.u > entry.u; current = this.heap[index])
            {
                this.heap[position] = current;
                current.t = position;
                position = index;
                index = index >> 1;
            }
            this.heap[position] = entry;
            entry.t = position;
        }

        /// <summary>
        /// Follows the child with the smaller priority and stops once entry's priority is no
        /// greater than it, so on a tie entry stays where it is.
        /// </summary>
        public void iz(int position, jvm entry)
        {
            int index = position << 1;
            this.heap[this.size + 1] = this.heap[this.size];
            while (index <= this.size)
            {
                jvm child = this.heap[index];
                if ((index < this.size) && (this.heap[index + 1].u < child.u))
                {
                    index++;
                    child = this.heap[index];
                }
                if (entry.u <= child.u)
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
        /// The last entry fills the hole left by entry. It sifts down if its priority is higher
        /// than the removed one and up otherwise. Entry must still be in this heap; if it is the
        /// last entry, only the count drops.
        /// </summary>
        public void o(jvm entry)
        {
            jvm last = this.heap[this.size];
            this.heap[this.size] = null;
            this.size--;
            if (entry != last)
            {
                if (last.u > entry.u)
                {
                    this.iz(entry.t, last);
                }
                else
                {
                    this.qC(entry.t, last);
                }
            }
        }

        public void s(jvm entry, double priority)
        {
            entry.u = priority;
            this.qC(entry.t, entry);
        }

        public void qC(jvm entry, double priority)
        {
            entry.u = priority;
            this.iz(entry.t, entry);
        }

        /// <summary>
        /// Lowering 5 to 3 sifts up through s, while raising or keeping the value sifts down
        /// through qC(jvm, double).
        /// </summary>
        public void iz(jvm entry, double priority)
        {
            if (priority < entry.u)
            {
                this.s(entry, priority);
            }
            else
            {
                this.qC(entry, priority);
            }
        }

        public jvm I() => 
            this.heap[1];

        public bool a() => 
            (this.size == 0);

        public int w() => 
            this.size;

        public bool h()
        {
            for (int i = 2; i <= this.size; i++)
            {
                if (this.heap[i].u < this.heap[i / 2].u)
                {
                    Wd.B("check failed at " + i);
                    Wd.B("child = " + this.heap[i].u + " parent = " + this.heap[i / 2].u);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handle for one element: u is its priority, U the carried object and t its current slot,
        /// which the sifts keep in step with the array.
        /// </summary>
        internal sealed class jvm
        {
            internal double u;
            internal object U;
            internal int t;

            internal jvm(double priority, object data, int position)
            {
                this.u = priority;
                this.U = data;
                this.t = position;
            }
        }
    }
}
