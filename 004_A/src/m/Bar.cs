using System;
using System.Collections;

namespace M {
/// <summary>
/// A priority queue organized as a binary heap. The priorities
/// are ordered by a comparer; the smallest one is at the top.
/// </summary>
sealed class Bar {
  // Fields:
  // Data structure to hold all items, the heap starts at index 1
  private M.Bar.WVA[] items;
  // The number of items in the queue
  private int size;
  // The capacity of the heap
  private int capacity;
  // The comparer used for the priorities
  private System.Collections.IComparer comparer;
  
  // Creates a priority queue.
  // @param initialCapacity is the initial capacity of the queue
  // @param comparer is the comparer that will be used for comparing priorities
  // in the queue
  public Bar(int initialCapacity, System.Collections.IComparer comparer)
  : base() {
    // The two extra slots hold the sentinel at index 0 and a copy of the last item at size+1.
    items = new M.Bar.WVA[initialCapacity + 2];
    size = 0;
    capacity = initialCapacity;
    this.comparer = comparer;
  }
  
  // Inserts the element into the priority queue. The priority queue
  // will be grown if its capacity is exceeded by this request.
  // @param priority is used by the comparer to decide the position of the
  // element.
  // @param data is the object that will be added to queue
  public M.Bar.WVA Fr(Object priority, Object data) {
    // Growth adds a fixed 1024 slots each time. Insertion always places the new item at the end
    // and sifts it up.
    if (size == capacity) {
      // Increase the capacity
      capacity = capacity + 1024;
      M.Bar.WVA[] grown = new M.Bar.WVA[capacity + 2];
      KG.s<System.Array, System.Array>(items, 0, grown, 0, items.Length, 'č', 346);
      items = grown;
    }
    size++;
    M.Bar.WVA item = new M.Bar.WVA(priority, data, size);
    this.Fv(size, item);
    return item;
  }
  
  // Resets the whole queue.
  public void Y() {
    {
      int i = items.Length - 1;
      for (; i >= 0; --i) {
        items[i] = null;
      }
    }
    size = 0;
  }
  
  // Moves the item up from the given position to its place in the heap.
  // @param pos The position the item starts at.
  // @param item The item that will be placed.
  internal void Fv(int pos, M.Bar.WVA item) {
    // A sentinel at slot 0 compares equal to the item, so the loop stops at the root without a
    // bounds check.
    items[0] = item;
    {
      int parent = pos / 2;
      M.Bar.WVA e = items[parent];
      for (; this.comparer.Compare(e.m, item.m) > 0; ) {
        items[pos] = e;
        e.I = pos;
        pos = parent;
        parent = parent >> 1;
        e = items[parent];
      }
    }
    items[pos] = item;
    item.I = pos;
  }
  
  // Moves the item down from the given position to its place in the heap.
  // @param pos The position the item starts at.
  // @param item The item that will be placed.
  internal void Fr(int pos, M.Bar.WVA item) {
    int child = pos << 1;
    // The copy at size+1 keeps the slot beyond the last item non-null while the item sifts down.
    items[this.size + 1] = items[this.size];
    for (; child <= this.size; ) {
      // The smaller child is chosen, with ties going to the left child, so the heap order holds
      // after the swap.
      if (child < this.size && this.comparer.Compare(items[child + 1].m, items[child].m) < 0) {
        ++child;
      }
      if (this.comparer.Compare(item.m, items[child].m) <= 0) {
        break;
      }
      items[pos] = items[child];
      items[pos].I = pos;
      pos = child;
      child = child << 1;
    }
    items[pos] = item;
    item.I = pos;
  }
  
  // Remove an item from anywhere in the queue.
  // @param item The item that will be removed.
  public void x(M.Bar.WVA item) {
    M.Bar.WVA last = items[size];
    // The last item fills the hole. An item not greater than the removed one can only need to move
    // up.
    items[size--] = null;
    if (item != last) {
      if (this.comparer.Compare(last.m, item.m) <= 0) {
        this.Fv(item.I, last);
      } else {
        this.Fr(item.I, last);
      }
    }
  }
  
  // Decrease the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void O(M.Bar.WVA item, Object priority) {
    item.m = priority;
    this.Fv(item.I, item);
  }
  
  // Update an item, possibly changing its priority in either direction.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void Fr(M.Bar.WVA item, Object priority) {
    // A smaller priority moves up. An equal or larger one moves down.
    if (this.comparer.Compare(priority, item.m) < 0) {
      this.O(item, priority);
    } else {
      this.Fv(item, priority);
    }
  }
  
  // Increase the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void Fv(M.Bar.WVA item, Object priority) {
    item.m = priority;
    this.Fr(item.I, item);
  }
  
  // Gets the min element from the priority queue. No items will be removed.
  // @return Returns the min element of the priority queue.
  public M.Bar.WVA h() {
    // Returns null when the queue is empty, since slot 1 is cleared.
    return items[1];
  }
  
  // Checks if the priority queue is empty.
  // @return Returns true if the queue is empty, false otherwise.
  [System.Runtime.CompilerServices.SpecialName]
  public bool a() {
    return size == 0;
  }
  
  // Returns the number of elements within the queue.
  // @return Returns the number of elements.
  public int U() {
    return size;
  }
  
  // An item in the priority queue. As the heap moves the items around,
  // each item keeps track of its current position, so that updates need
  // no search for the item.
  internal sealed class WVA {
    // The data attached to the item
    internal object R;
    // The priority of the item
    internal object m;
    // The current pos of the item in the queue
    internal int I;
    
    internal WVA(object priority, object data, int position) {
      this.m = priority;
      this.R = data;
      this.I = position;
    }
  } // WVA
} // Bar
} // namespace M
