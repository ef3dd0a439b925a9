/*
 * Keeps a 1-based binary min-heap of FSm entries ordered by key objects through the IComparer
 * given at construction, with the payload in D and the current slot in C. sC(key, data) appends
 * and sifts up with sv(index, item), and Y(item) removes an entry from any slot. Y(item, key),
 * sv(item, key) and sC(item, key) replace a key and re-sift.
 */
using System;
using System.Collections;

namespace b
{
	internal sealed class Ybi
	{
		internal sealed class FSm
		{
			internal object D;
			internal object i;
			internal int C;
			internal FSm(object key, object data, int index)
			{
				this.i = key;
				this.D = data;
				this.C = index;
			}
		}
		private b.Ybi.FSm[] heap;
		private int size;
		private int capacity;
		private System.Collections.IComparer comparer;
		public Ybi(int initialCapacity, System.Collections.IComparer comparer)
		{
			this.heap = new b.Ybi.FSm[initialCapacity + 2];
			this.size = 0;
			this.capacity = initialCapacity;
			this.comparer = comparer;
		}
		public b.Ybi.FSm sC(object key, object data)
		{
			// Grows by 1024 entries when full; the new array keeps two slots beyond capacity, for
			// the sentinel at 0 and the scratch slot at size+1.
			if (this.size == this.capacity)
			{
				this.capacity += 1024;
				b.Ybi.FSm[] array = new b.Ybi.FSm[this.capacity + 2];
				global::Mp.D<System.Array, System.Array>(this.heap, 0, array, 0, this.heap.Length, 434, 'ƛ');
				this.heap = array;
			}
			this.size++;
			b.Ybi.FSm item = new b.Ybi.FSm(key, data, this.size);
			this.sv(this.size, item);
			return item;
		}
		public void Y()
		{
			// Clears every slot from the end down to 0, including the sentinel and scratch slots,
			// so no entry stays reachable from the array.
			for (int i = this.heap.Length - 1; i >= 0; i--)
			{
				this.heap[i] = null;
			}
			this.size = 0;
		}
		internal void sv(int index, b.Ybi.FSm item)
		{
			this.heap[0] = item;
			int parentIndex = index / 2;
			b.Ybi.FSm parent = this.heap[parentIndex];
			// The loop ends at the root because slot 0 holds the item, which requires the comparer
			// to return 0 when a key is compared with itself.
			while (this.comparer.Compare(parent.i, item.i) > 0)
			{
				this.heap[index] = parent;
				parent.C = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = this.heap[parentIndex];
			}
			this.heap[index] = item;
			item.C = index;
		}
		internal void sC(int index, b.Ybi.FSm item)
		{
			int childIndex = index << 1;
			this.heap[this.size + 1] = this.heap[this.size];
			while (childIndex <= this.size)
			{
				b.Ybi.FSm child = this.heap[childIndex];
				if (childIndex < this.size && this.comparer.Compare(this.heap[childIndex + 1].i, child.i) < 0)
				{
					childIndex++;
					child = this.heap[childIndex];
				}
				if (this.comparer.Compare(item.i, child.i) <= 0)
				{
					break;
				}
				this.heap[index] = child;
				child.C = index;
				index = childIndex;
				childIndex <<= 1;
			}
			this.heap[index] = item;
			item.C = index;
		}
		public void Y(b.Ybi.FSm item)
		{
			b.Ybi.FSm last = this.heap[this.size];
			this.heap[this.size] = null;
			this.size--;
			if (item != last)
			{
				// The last entry moves up when its key compares at or below the removed entry's
				// key, and down otherwise.
				if (this.comparer.Compare(last.i, item.i) <= 0)
				{
					this.sv(item.C, last);
				}
				else
				{
					this.sC(item.C, last);
				}
			}
		}
		public void Y(b.Ybi.FSm item, object key)
		{
			// Always sifts up, so this overload fits only a key that is not larger than before;
			// sC(item, key) picks the direction for either case.
			item.i = key;
			this.sv(item.C, item);
		}
		public void sC(b.Ybi.FSm item, object key)
		{
			if (this.comparer.Compare(key, item.i) < 0)
			{
				this.Y(item, key);
				return;
			}
			this.sv(item, key);
		}
		public void sv(b.Ybi.FSm item, object key)
		{
			item.i = key;
			this.sC(item.C, item);
		}
		public b.Ybi.FSm p()
		{
			return this.heap[1];
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return this.size == 0;
		}
		public int e()
		{
			return this.size;
		}
	}
}
