/*
 * Keeps a 1-based binary min-heap of bsk entries ordered on the int priority e, each entry
 * tracking its slot in j. Entries are added at the end and sifted up with Jx(int,…). Removal moves
 * the last entry into the freed slot and sifts it. A priority change sifts up or down, and E
 * verifies the heap order. Both sifts borrow a spare slot, slot 0 or slot size+1, and set it back
 * to null before returning.
 */
using System;

namespace T
{
	internal sealed class YYO
	{
		internal sealed class bsk
		{
			internal int e;
			internal object T;
			internal int j;
			
			internal bsk(int priority, object data, int index)
			{
				e = priority;
				T = data;
				j = index;
			}
		}
		private YYO.bsk[] heap;
		private int size;
		private int capacity;
		public YYO(int initialCapacity)
		{
			// Two slots beyond capacity: index 0 for the sift-up sentinel and index size+1 for the
			// sift-down.
			heap = new YYO.bsk[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}
		public YYO.bsk Jm(int priority, System.Object data)
		{
			// When full, capacity grows by 1024 slots.
			if (size == capacity) {
				capacity += 1024;
				YYO.bsk[] grown = new YYO.bsk[capacity + 2];
				Uf.A<System.Array, System.Array>(heap, 0, grown, 0, heap.Length, 845, 864);
				heap = grown;
			}
			size++;
			YYO.bsk entry = new YYO.bsk(priority, data, size);
			Jx(size, entry);
			return entry;
		}
		public void j()
		{
			for (int i = 1; i <= size; i++) {
				heap[i] = null;
			}
			size = 0;
		}
		public void Jx(int index, YYO.bsk entry)
		{
			// Slot 0 stops the climb at the root, since an equal parent is not greater; it is
			// nulled again below so the heap keeps no extra reference.
			heap[0] = entry;
			int parentIndex = index / 2;
			YYO.bsk parent = heap[parentIndex];
			for (; ; ) {
				if (parent.e > entry.e) {
					heap[index] = parent;
					parent.j = index;
					index = parentIndex;
					parentIndex >>= 1;
					parent = heap[parentIndex];
					continue;
				}
				break;
			}
			heap[index] = entry;
			entry.j = index;
			heap[0] = null;
		}
		public void Jm(int index, YYO.bsk entry)
		{
			int childIndex = index << 1;
			// Slot size+1 is filled only for the duration of the sift and nulled again at the end.
			heap[size + 1] = heap[size];
			for (; ; ) {
				if (childIndex <= size) {
					YYO.bsk child = heap[childIndex];
					if (childIndex < size) {
						// Only a second child within size is looked at; the smaller child is the
						// one that may rise.
						if (heap[childIndex + 1].e < child.e) {
							child = heap[childIndex = childIndex + 1];
						}
					}
					if (entry.e > child.e) {
						heap[index] = child;
						child.j = index;
						index = childIndex;
						childIndex <<= 1;
						continue;
					}
				}
				break;
			}
			heap[index] = entry;
			entry.j = index;
			heap[size + 1] = null;
		}
		public void Y(YYO.bsk entry)
		{
			YYO.bsk last = heap[size];
			heap[size] = null;
			size--;
			if (entry != last) {
				// A greater last priority can only sink; an equal or smaller one goes to the
				// sift-up, which stops at once when the parent is not greater.
				if (last.e > entry.e) {
					Jm(entry.j, last);
				} else {
					Jx(entry.j, last);
				}
			}
		}
		public void E(YYO.bsk entry, int priority)
		{
			entry.e = priority;
			Jx(entry.j, entry);
		}
		public void Jx(YYO.bsk entry, int priority)
		{
			entry.e = priority;
			Jm(entry.j, entry);
		}
		public void Jm(YYO.bsk entry, int priority)
		{
			// A lower priority can only rise through E; an equal or higher one goes to the
			// sift-down.
			if (priority < entry.e) {
				E(entry, priority);
			} else {
				Jx(entry, priority);
			}
		}
		public YYO.bsk Y()
		{
			// The minimum is in slot 1; the size is not checked.
			return heap[1];
		}
		public bool a()
		{
			return size == 0;
		}
		public int P()
		{
			return size;
		}
		public bool E()
		{
			for (int i = 2; i <= size; i++) {
				// Example: e 7 in slot 1 and 4 in slot 3 fails at i = 3, both priorities go to
				// fO.k, and false is returned.
				if (heap[i].e < heap[i / 2].e) {
					fO.k((System.Object) Di.b<object, object>("check failed at ", i, '˳', 739));
					fO.k((System.Object) OJ.m(new System.Object[]{"child = ", heap[i].e, " parent = ", heap[i / 2].e}, 815, 791));
					return false;
				}
			}
			return true;
		}
	}
}
