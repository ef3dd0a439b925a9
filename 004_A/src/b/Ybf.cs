/*
 * Keeps a 1-based binary min-heap of FSz entries with a double priority in D, a payload in t and
 * the current slot in x. sI(priority, data) appends and sifts up with sZ(index, item), and l
 * removes any entry by moving the last one into its slot. r, sZ and sI taking an entry and a
 * priority re-prioritise in place. The slot in x is rewritten on every move, and l and the
 * re-prioritise methods use it to find an entry.
 */
using System;

namespace b
{
	internal sealed class Ybf
	{
		internal sealed class FSz
		{
			internal double D;
			internal object t;
			internal int x;
			internal FSz(double priority, object data, int index)
			{
				this.D = priority;
				this.t = data;
				this.x = index;
			}
		}
		private b.Ybf.FSz[] heap;
		private int size;
		private int capacity;
		public Ybf(int initialCapacity)
		{
			this.heap = new b.Ybf.FSz[initialCapacity + 2];
			this.size = 0;
			this.capacity = initialCapacity;
		}
		public b.Ybf.FSz sI(double priority, object data)
		{
			// When full, capacity grows by 1024 and the contents move into a larger array that
			// keeps two spare slots, for slot 0 and slot size+1.
			if (this.size == this.capacity)
			{
				this.capacity += 1024;
				b.Ybf.FSz[] array = new b.Ybf.FSz[this.capacity + 2];
				global::Mp.D<System.Array, System.Array>(this.heap, 0, array, 0, this.heap.Length, 24, '1');
				this.heap = array;
			}
			this.size++;
			b.Ybf.FSz item = new b.Ybf.FSz(priority, data, this.size);
			this.sZ(this.size, item);
			return item;
		}
		public void Q()
		{
			for (int i = 1; i <= this.size; i++)
			{
				this.heap[i] = null;
			}
			this.size = 0;
		}
		public void sZ(int index, b.Ybf.FSz item)
		{
			// Slot 0 holds the item as a sentinel so the loop ends at the root, where the test
			// becomes item.D > item.D, which is false.
			this.heap[0] = item;
			int parentIndex = index / 2;
			b.Ybf.FSz parent = this.heap[parentIndex];
			while (parent.D > item.D)
			{
				this.heap[index] = parent;
				parent.x = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = this.heap[parentIndex];
			}
			this.heap[index] = item;
			item.x = index;
		}
		public void sI(int index, b.Ybf.FSz item)
		{
			int childIndex = index << 1;
			this.heap[this.size + 1] = this.heap[this.size];
			while (childIndex <= this.size)
			{
				b.Ybf.FSz child = this.heap[childIndex];
				// Descends toward the smaller child; equal priorities stop the descent.
				if (childIndex < this.size && this.heap[childIndex + 1].D < child.D)
				{
					childIndex++;
					child = this.heap[childIndex];
				}
				if (item.D <= child.D)
				{
					break;
				}
				this.heap[index] = child;
				child.x = index;
				index = childIndex;
				childIndex <<= 1;
			}
			this.heap[index] = item;
			item.x = index;
		}
		public void l(b.Ybf.FSz item)
		{
			b.Ybf.FSz last = this.heap[this.size];
			this.heap[this.size] = null;
			this.size--;
			if (item != last)
			{
				// This is written as a negated greater-than, so a NaN priority on either side also
				// takes the sift-up branch, since every comparison with NaN is false.
				if (!(last.D > item.D))
				{
					this.sZ(item.x, last);
				}
				else
				{
					this.sI(item.x, last);
				}
			}
		}
		public void r(b.Ybf.FSz item, double priority)
		{
			item.D = priority;
			this.sZ(item.x, item);
		}
		public void sZ(b.Ybf.FSz item, double priority)
		{
			item.D = priority;
			this.sI(item.x, item);
		}
		public void sI(b.Ybf.FSz item, double priority)
		{
			// A smaller priority goes up through r; an equal or larger one goes down through sZ.
			if (priority < item.D)
			{
				this.r(item, priority);
				return;
			}
			this.sZ(item, priority);
		}
		public b.Ybf.FSz H()
		{
			return this.heap[1];
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return this.size == 0;
		}
		public int A()
		{
			return this.size;
		}
		/// <summary>
		/// Returns false at the first slot i whose priority is below that of its parent at i/2.
		/// </summary>
		public bool t()
		{
			for (int i = 2; i <= this.size; i++)
			{
				if (this.heap[i].D < this.heap[i / 2].D)
				{
					global::Rf.l(global::jO.G<object, object>("check failed at ", i, 'ť', 356));
					global::Rf.l(global::EY.t(new object[]
					{
						"child = ",
						this.heap[i].D,
						" parent = ",
						this.heap[i / 2].D
					}, 895, 832));
					return false;
				}
			}
			return true;
		}
	}
}
