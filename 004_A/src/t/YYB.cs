/*
 * Keeps a binary min-heap of bsf entries, ordered by a caller-supplied IComparer on U and stored
 * from slot 1, with slot 0 used as a sift-up sentinel. New entries go in at the end and sift up.
 * Removal moves the last entry into the freed slot. A key change sifts the entry up or down. Every
 * move writes the entry's slot into j, so a caller holding an entry can later remove or rekey it
 * in place.
 */
using System;

namespace T
{
	internal sealed class YYB
	{
		internal sealed class bsf
		{
			internal object E;
			
			internal object U;
			
			/// <summary>
			/// Current slot of this entry in heap, rewritten on every move.
			/// </summary>
			internal int j;

			
			internal bsf(object key, object data, int index)
			{
				U = key;
				E = data;
				j = index;
			}
		}
		private YYB.bsf[] heap;
		private int size;
		private int capacity;
		private System.Collections.IComparer comparer;
		public YYB(int initialCapacity, System.Collections.IComparer comparer)
		{
			// Two spare slots: index 0 for the sift-up sentinel and index size+1, which the
			// sift-down writes into.
			heap = new YYB.bsf[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
			this.comparer = comparer;
		}
		public YYB.bsf LD(object key, object data)
		{
			if (size == capacity) {
				// When full, capacity grows by 1024 and the new array again has capacity+2 slots,
				// so size+1 stays in range.
				capacity += 1024;
				YYB.bsf[] grown = new YYB.bsf[capacity + 2];
				Uf.A<System.Array, System.Array>(heap, 0, grown, 0, heap.Length, 349, 368);
				heap = grown;
			}
			size++;
			YYB.bsf entry = new YYB.bsf(key, data, size);
			LA(size, entry);
			return entry;
		}
		public void X()
		{
			for (int i = heap.Length - 1; i >= 0; i--) {
				heap[i] = null;
			}
			size = 0;
		}
		internal void LA(int index, YYB.bsf entry)
		{
			// With entry in slot 0, the loop ends at the top: from index 1 the parent index is 0,
			// which holds entry itself and compares equal. Equal keys never pass each other.
			heap[0] = entry;
			int parentIndex = index / 2;
			YYB.bsf parent = heap[parentIndex];
			while (comparer.Compare(parent.U, entry.U) > 0) {
				heap[index] = parent;
				parent.j = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = heap[parentIndex];
			}
			heap[index] = entry;
			entry.j = index;
		}
		internal void LD(int index, YYB.bsf entry)
		{
			int childIndex = index << 1;
			heap[size + 1] = heap[size];
			for (; ; ) {
				if (childIndex <= size) {
					YYB.bsf child = heap[childIndex];
					// The second child exists only when childIndex < size; the smaller of the two
					// is the one that may move up.
					if (childIndex < size) {
						if (comparer.Compare(heap[childIndex + 1].U, child.U) < 0) {
							child = heap[childIndex = childIndex + 1];
						}
					}
					if (comparer.Compare(entry.U, child.U) > 0) {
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
		}
		public void Q(YYB.bsf entry)
		{
			YYB.bsf last = heap[size];
			heap[size] = null;
			size--;
			if (entry != last) {
				// The last entry fills the freed slot. A key no greater than the removed one may
				// need to rise; a greater one may need to sink.
				if (comparer.Compare(last.U, entry.U) <= 0) {
					LA(entry.j, last);
				} else {
					LD(entry.j, last);
				}
			}
		}
		public void h(YYB.bsf entry, object key)
		{
			entry.U = key;
			LA(entry.j, entry);
		}
		public void LD(YYB.bsf entry, object key)
		{
			// A smaller key can only rise; an equal or larger one can only sink or stay.
			if (comparer.Compare(key, entry.U) < 0) {
				h(entry, key);
			} else {
				LA(entry, key);
			}
		}
		public void LA(YYB.bsf entry, object key)
		{
			entry.U = key;
			LD(entry.j, entry);
		}
		public YYB.bsf M()
		{
			// The minimum sits in slot 1; no size check is made.
			return heap[1];
		}
		public bool a()
		{
			return size == 0;
		}
		public int t()
		{
			return size;
		}
	}
}
