using System;

namespace M {
/// <summary>
/// A priority queue organized as a binary heap with floating point
/// priorities; the smallest priority is at the top.
/// </summary>
sealed class BaG {
  // Fields:
  // Data structure to hold all items, the heap starts at index 1
  private M.BaG.WVJ[] items;
  // The number of items in the queue
  private int size;
  // The capacity of the heap
  private int capacity;
  
  // Creates a priority queue.
  // @param initialCapacity is the initial capacity of the queue
  public BaG(int initialCapacity)
  : base() {
    // Slot 0 is the sentinel for sift-up, and slot size+1 is used during sift-down.
    items = new M.BaG.WVJ[initialCapacity + 2];
    size = 0;
    capacity = initialCapacity;
  }
  
  // Inserts the element into the priority queue. The priority queue
  // will be grown if its capacity is exceeded by this request.
  // @param priority is used to decide the position of the element.
  // @param data is the object that will be added to queue
  public M.BaG.WVJ Fz(double priority, Object data) {
    if (size == capacity) {
      // Increase the capacity
      capacity = capacity + 1024;
      M.BaG.WVJ[] grown = new M.BaG.WVJ[capacity + 2];
      // Growth by a fixed 1024 slots. The old contents keep their positions, including the
      // sentinel slot.
      KG.s<System.Array, System.Array>(items, 0, grown, 0, items.Length, '\u0379', 814);
      items = grown;
    }
    size++;
    M.BaG.WVJ item = new M.BaG.WVJ(priority, data, size);
    this.os(size, item);
    return item;
  }
  
  // Resets the whole queue.
  public void G() {
    {
      // Only slots 1 to size are cleared. The sentinel copies in slot 0 and slot size+1 keep their
      // last references.
      int i = 1;
      for (; i <= size; ++i) {
        items[i] = null;
      }
    }
    size = 0;
  }
  
  // Moves the item up from the given position to its place in the heap.
  // @param pos The position the item starts at.
  // @param item The item that will be placed.
  public void os(int pos, M.BaG.WVJ item) {
    items[0] = item;
    {
      int parent = pos / 2;
      M.BaG.WVJ e = items[parent];
      // The sentinel in slot 0 has the same priority, so the > test ends the loop at the root.
      for (; e.x > item.x; ) {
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
  public void Fz(int pos, M.BaG.WVJ item) {
    int child = pos << 1;
    items[size + 1] = items[size];
    for (; child <= size; ) {
      // Ties go to the left child. Because of the strict < test, a NaN priority never wins this
      // comparison.
      if (child < size && items[child + 1].x < items[child].x) {
        ++child;
      }
      if (item.x <= items[child].x) {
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
  public void p(M.BaG.WVJ item) {
    M.BaG.WVJ last = items[size];
    items[size--] = null;
    if (item != last) {
      // The negated test sends equal priorities, and NaN cases, upward. This mirrors the comparer
      // version.
      if (!(last.x > item.x)) {
        this.os(item.I, last);
      } else {
        this.Fz(item.I, last);
      }
    }
  }
  
  // Decrease the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void G(M.BaG.WVJ item, double priority) {
    item.x = priority;
    this.os(item.I, item);
  }
  
  // Increase the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void os(M.BaG.WVJ item, double priority) {
    item.x = priority;
    this.Fz(item.I, item);
  }
  
  // Update an item, possibly changing its priority in either direction.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void Fz(M.BaG.WVJ item, double priority) {
    // Equal priorities take the sift-down path, which leaves the item where it is.
    if (priority < item.x) {
      this.G(item, priority);
    } else {
      this.os(item, priority);
    }
  }
  
  // Gets the min element from the priority queue. No items will be removed.
  // @return Returns the min element of the priority queue.
  public M.BaG.WVJ S() {
    // Returns null on an empty queue.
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
  public int K() {
    return size;
  }
  
  // Checks the heap property and reports the first violation found.
  public bool C() {
    {
      int i = 2;
      for (; i <= size; ++i) {
        // Every child must be at least as large as its parent at index i/2. The scan starts at 2
        // because the root has no parent.
        if (items[i].x < items[i / 2].x) {
          rM.m(zx.R<object, object>("check failed at ", i, 'Ĝ', 'ŭ'));
          object[] parts = new object[4];
          parts[0] = "child = ";
          parts[1] = items[i].x;
          parts[2] = " parent = ";
          parts[3] = items[i / 2].x;
          rM.m(pI.W(parts, '˴', 646));
          return false;
        }
      }
    }
    return true;
  }
  
  // An item in the priority queue. As the heap moves the items around,
  // each item keeps track of its current position, so that updates need
  // no search for the item.
  internal sealed class WVJ {
    // The priority of the item
    internal double x;
    // The data attached to the item
    internal object l;
    // The current pos of the item in the queue
    internal int I;
    
    internal WVJ(double priority, Object data, int position) {
      this.x = priority;
      this.l = data;
      this.I = position;
    }
  } // WVJ
} // BaG
} // namespace M
