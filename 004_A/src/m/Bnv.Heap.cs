/*
 * Keeps a binary min-heap of HeapItem objects in a 1-based array, and sets each placed item's
 * Position to its slot so DecreaseKey and Remove can start from it without searching. Insert and
 * DecreaseKey move an item up with SiftUp; Remove fills the hole with the last item and sifts it
 * up or down.
 */
namespace M {
	internal sealed partial class Bnv {
		internal sealed class Heap {
			/**
			 * Holds the items in the heap.
			 */
			private HeapItem[] items;

			/**
			 * The number of items in the heap.
			 */
			private int count;

			internal Heap(int capacity) {
				// The two extra slots hold the sentinel at index 0 and the copy SiftDown writes at
				// count + 1.
				items = new HeapItem[capacity + 2];
				count = 0;
			}

			/**
			 * Insert a new item into the heap, noting its key.
			 */
			public void Insert(int key, HeapItem item) {
				count++;
				item.Key = key;
				item.Position = count;
				SiftUp(count, item);
			}

			/**
			 * Clear all items in the heap.
			 */
			public void Clear() {
				for (int i = 1; i <= count; i++) {
					items[i] = null;
				}
				count = 0;
			}

			public void SiftUp(int position, HeapItem item) {
				items[0] = item;
				int parent = position / 2;
				// Slot 0 holds item itself, so the loop stops at the root without a bounds check:
				// inserting 3 above 5 moves 5 to slot 2, then parent 0 compares equal and 3 lands
				// in slot 1.
				for (HeapItem parentItem = items[parent]; parentItem.Key > item.Key; parentItem = items[parent = position / 2]) {
					items[position] = parentItem;
					parentItem.Position = position;
					position = parent;
				}
				items[position] = item;
				item.Position = position;
			}

			public void SiftDown(int position, HeapItem item) {
				int child = position << 1;
				items[count + 1] = items[count];
				while (child <= count) {
					HeapItem childItem = items[child];
					if (child < count && items[child + 1].Key < childItem.Key) {
						childItem = items[++child];
					}
					if (item.Key <= childItem.Key) {
						break;
					}
					items[position] = childItem;
					childItem.Position = position;
					position = child;
					child <<= 1;
				}
				items[position] = item;
				item.Position = position;
			}

			public void Remove(HeapItem item) {
				HeapItem last = items[count];
				items[count] = null;
				count--;
				if (item != last) {
					if (last.Key <= item.Key) {
						SiftUp(item.Position, last);
					} else {
						SiftDown(item.Position, last);
					}
				}
			}

			/// <summary>
			/// Only sifts up, so the new key must not exceed the old one.
			/// </summary>
			public void DecreaseKey(HeapItem item, int key) {
				item.Key = key;
				SiftUp(item.Position, item);
			}

			public HeapItem Min() {
				return items[1];
			}

			public bool IsEmpty() {
				return count == 0;
			}

			public int Count() {
				return count;
			}
		}
	}
}
