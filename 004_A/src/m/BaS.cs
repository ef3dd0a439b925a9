using System;

namespace M {
/// <summary>
/// A priority queue organized as a binary heap with integer
/// priorities; the smallest priority is at the top.
/// </summary>
sealed class BaS {
  // Fields:
  // Data structure to hold all items, the heap starts at index 1
  private M.BaS.WVx[] items;
  // The number of items in the queue
  private int size;
  // The capacity of the heap
  private int capacity;
  
  // Creates a priority queue.
  // @param initialCapacity is the initial capacity of the queue
  public BaS(int initialCapacity)
  : base() {
    // Two extra slots are used: index 0 for the sift-up sentinel, and size+1 for the sift-down
    // copy.
    items = new M.BaS.WVx[initialCapacity + 2];
    size = 0;
    capacity = initialCapacity;
  }
  
  // Inserts the element into the priority queue. The priority queue
  // will be grown if its capacity is exceeded by this request.
  // @param priority is used to decide the position of the element.
  // @param data is the object that will be added to queue
  public M.BaS.WVx og(int priority, Object data) {
    if (size == capacity) {
      // Increase the capacity
      capacity = capacity + 1024;
      M.BaS.WVx[] grown = new M.BaS.WVx[capacity + 2];
      // Growth by a fixed 1024 slots. Items keep their indices, so the stored positions in h stay
      // valid.
      KG.s<System.Array, System.Array>(items, 0, grown, 0, items.Length, 'Ɉ', 543);
      items = grown;
    }
    size++;
    M.BaS.WVx item = new M.BaS.WVx(priority, data, size);
    this.oM(size, item);
    return item;
  }
  
  // Resets the whole queue.
  public void K() {
    {
      // Only the live range 1 to size needs clearing here, because this heap nulls both sentinel
      // slots after every sift.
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
  public void oM(int pos, M.BaS.WVx item) {
    items[0] = item;
    {
      int parent = pos / 2;
      M.BaS.WVx e = items[parent];
      // The sentinel in slot 0 equals the item, so the loop stops at the root.
      for (; e.x > item.x; ) {
        items[pos] = e;
        e.h = pos;
        pos = parent;
        parent = parent >> 1;
        e = items[parent];
      }
    }
    items[pos] = item;
    item.h = pos;
    // The sentinel is cleared so the queue holds no extra reference to the item.
    items[0] = null;
  }
  
  // Moves the item down from the given position to its place in the heap.
  // @param pos The position the item starts at.
  // @param item The item that will be placed.
  public void og(int pos, M.BaS.WVx item) {
    int child = pos << 1;
    items[this.size + 1] = items[this.size];
    for (; child <= this.size; ) {
      // The smaller child moves up, with ties going to the left child.
      if (child < this.size && items[child + 1].x < items[child].x) {
        ++child;
      }
      if (item.x <= items[child].x) {
        break;
      }
      items[pos] = items[child];
      items[pos].h = pos;
      pos = child;
      child = child << 1;
    }
    items[pos] = item;
    item.h = pos;
    // The temporary copy of the last item is dropped after the sift.
    items[this.size + 1] = null;
  }
  
  // Remove an item from anywhere in the queue.
  // @param item The item that will be removed.
  public void x(M.BaS.WVx item) {
    M.BaS.WVx last = items[size];
    items[size--] = null;
    if (item != last) {
      // The last item moves into the hole. It sifts up if it is not larger than the removed item,
      // and down otherwise.
      if (last.x <= item.x) {
        this.oM(item.h, last);
      } else {
        this.og(item.h, last);
      }
    }
  }
  
  // Decrease the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void p(M.BaS.WVx item, int priority) {
    item.x = priority;
    this.oM(item.h, item);
  }
  
  // Increase the priority of an item.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void oM(M.BaS.WVx item, int priority) {
    item.x = priority;
    this.og(item.h, item);
  }
  
  // Update an item, possibly changing its priority in either direction.
  // @param item The item that will be updated.
  // @param priority The new priority for the item.
  public void og(M.BaS.WVx item, int priority) {
    // Equal priorities go down, where the loop stops at once.
    if (priority < item.x) {
      this.p(item, priority);
    } else {
      this.oM(item, priority);
    }
  }
  
  // Gets the min element from the priority queue. No items will be removed.
  // @return Returns the min element of the priority queue.
  public M.BaS.WVx U() {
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
  public int p() {
    return size;
  }
  
  // Checks the heap property and reports the first violation found.
  public bool L() {
    {
      int i = 2;
      for (; i <= size; ++i) {
        // A child smaller than its parent breaks the heap. The index and both priorities are
        // reported.
        if (items[i].x < items[i / 2].x) {
          rM.m(zx.R<object, object>("check failed at ", i, 'ƫ', 'ǚ'));
          object[] parts = new object[4];
          parts[0] = "child = ";
          parts[1] = items[i].x;
          parts[2] = " parent = ";
          parts[3] = items[i / 2].x;
          rM.m(pI.W(parts, 'θ', 970));
          return false;
        }
      }
    }
    return true;
  }
  
  // An item in the priority queue. As the heap moves the items around,
  // each item keeps track of its current position, so that updates need
  // no search for the item.
  internal sealed class WVx {
    // The priority of the item
    internal int x;
    // The data attached to the item
    internal object R;
    // The current pos of the item in the queue
    internal int h;
    
    internal WVx(int priority, Object data, int position) {
      this.x = priority;
      this.R = data;
      this.h = position;
    }
  } // WVx
} // BaS
} // namespace M
