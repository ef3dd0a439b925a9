/*
 * Keeps a 1-based binary min-heap of bsV entries ordered directly on the double W, with no
 * comparer. Each entry's current slot is kept in n. Entries are added at the end and sifted up.
 * Removal moves the last entry into the freed slot. A priority change repositions the entry, and
 * all of these go through the same two sift routines, which rewrite n for every entry they move. F
 * checks that no child is smaller than its parent.
 */
using System;

namespace T
{
	internal sealed class YYE
	{
		internal sealed class bsV
		{
			internal double W;
			
			internal System.Object Q;
			
			internal int n;
			
			internal bsV(double priority, System.Object data, int index)
			{
				W = priority;
				Q = data;
				n = index;
			}
		}
		private YYE.bsV[] heap;
		private int size;
		private int capacity;
		public YYE(int initialCapacity)
		{
			// Slot 0 serves as the sift-up sentinel and slot size+1 is written by the sift-down,
			// hence two slots beyond capacity.
			heap = new YYE.bsV[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}
		public YYE.bsV LZ(double priority, System.Object data)
		{
			// Full heap: capacity grows by 1024 before the new entry is placed.
			if (size == capacity) {
				capacity += 1024;
				YYE.bsV[] grown = new YYE.bsV[capacity + 2];
				Uf.A<System.Array, System.Array>(heap, 0, grown, 0, heap.Length, 611, 590);
				heap = grown;
			}
			size++;
			YYE.bsV entry = new YYE.bsV(priority, data, size);
			this.Jp(size, entry);
			return entry;
		}
		public void w()
		{
			// Only slots 1..size are cleared; slot 0 and slot size+1 keep whatever the sifts last
			// left there.
			for (int i = 1; i <= size; i++) {
				heap[i] = null;
			}
			size = 0;
		}
		public void Jp(int index, YYE.bsV entry)
		{
			// The entry placed in slot 0 stops the loop at the root, because a parent equal to the
			// entry is not greater.
			heap[0] = entry;
			int parentIndex = index / 2;
			YYE.bsV parent = heap[parentIndex];
			while (parent.W > entry.W) {
				heap[index] = parent;
				parent.n = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = heap[parentIndex];
			}
			heap[index] = entry;
			entry.n = index;
		}
		public void LZ(int index, YYE.bsV entry)
		{
			int childIndex = index << 1;
			heap[size + 1] = heap[size];
			for (; ; ) {
				if (childIndex <= size) {
					YYE.bsV child = heap[childIndex];
					if (childIndex < size) {
						if (heap[childIndex + 1].W < child.W) {
							child = heap[childIndex = childIndex + 1];
						}
					}
					// Written as a negated <=, so an entry whose W is NaN also keeps sinking;
					// equal priorities stop the descent.
					if (!(entry.W <= child.W)) {
						heap[index] = child;
						child.n = index;
						index = childIndex;
						childIndex <<= 1;
						continue;
					}
				}
				break;
			}
			heap[index] = entry;
			entry.n = index;
		}
		public void X(YYE.bsV entry)
		{
			YYE.bsV last = heap[size];
			heap[size] = null;
			size--;
			if (entry != last) {
				// The last entry takes the removed entry's slot and rises when its W is not
				// greater, otherwise sinks.
				if (!(last.W > entry.W)) {
					this.Jp(entry.n, last);
				} else {
					LZ(entry.n, last);
				}
			}
		}
		public void G(YYE.bsV entry, double priority)
		{
			entry.W = priority;
			this.Jp(entry.n, entry);
		}
		public void Jp(YYE.bsV entry, double priority)
		{
			entry.W = priority;
			LZ(entry.n, entry);
		}
		public void LZ(YYE.bsV entry, double priority)
		{
			// A lower priority can only rise, so G is used; anything else goes to the sift-down.
			if (priority < entry.W) {
				G(entry, priority);
			} else {
				this.Jp(entry, priority);
			}
		}
		public YYE.bsV s()
		{
			return heap[1];
		}
		public bool a()
		{
			return size == 0;
		}
		public int i()
		{
			return size;
		}
		public bool F()
		{
			// Each slot i is compared with its parent i/2. Example: W 5 in slot 1 and 3 in slot 2
			// fails at i = 2, and the method reports both values through fO.k and returns false.
			for (int i = 2; i <= size; i++) {
				if (heap[i].W < heap[i / 2].W) {
					fO.k((System.Object) Di.b<object, object>("check failed at ", i, 'Ȧ', 566));
					fO.k((System.Object) OJ.m(new System.Object[]{"child = ", heap[i].W, " parent = ", heap[i / 2].W}, 531, 555));
					return false;
				}
			}
			return true;
		}
	}
}
