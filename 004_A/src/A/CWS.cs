/*
 * A binary min-heap of YGS items ordered by their S field, stored from slot 1 of an array. Each
 * item's T field is kept equal to its current slot, so any item can be removed or re-keyed in
 * place. Inserts and key updates move items toward the root with P. A removal refills the freed
 * slot with the last item and moves it whichever way its key requires.
 */
namespace A {
  internal class CWS {
    private YGS[] heap;
    private int size;
    public CWS(int capacity) {
      // Two extra slots: slot 0 is the stop marker for moving items up, and the slot just past the
      // last item is written while moving items down.
      heap = new YGS[capacity + 2];
      size = 0;
    }
    public virtual void L(int priority, YGS item){
      size++;
      item.S = priority;
      item.T = size;
      this.P(size, item);
    }
    public virtual void T(){
      int index = 1;
      while (true) {
        if (index > size) {
          break;
        }
        heap[index] = null;
        index++;
      }
      size = 0;
    }
    public virtual void P(int index, YGS item){
      // Putting the item in slot 0 ends the loop at the root, where parent becomes 0. Example:
      // inserting 5 and then 3 moves 5 down to slot 2 and places 3 at slot 1.
      heap[0] = item;
      int parent = index / 2;
      YGS current = heap[parent];
      while (true) {
        if (current.S <= item.S) {
          break;
        }
        heap[index] = current;
        current.T = index;
        index = parent;
        parent >>= 1;
        current = heap[parent];
      }
      heap[index] = item;
      item.T = index;
    }
    public virtual void S(int index, YGS item){
      int child = index << 1;
      heap[size + 1] = heap[size];
      while (child <= size) {
        YGS current = heap[child];
        if (child < size && heap[child + 1].S < current.S) {
          child++;
          current = heap[child];
        }
        if (item.S <= current.S) {
          break;
        }
        heap[index] = current;
        current.T = index;
        index = child;
        child <<= 1;
      }
      heap[index] = item;
      item.T = index;
    }
    public virtual void S(YGS item){
      YGS last = heap[size];
      heap[size] = null;
      size--;
      // Removing the last item needs no refill. Otherwise the old last item takes the freed slot.
      if (item != last) {
        if (last.S <= item.S) {
          P(item.T, last);
        } else {
          this.S(item.T, last);
        }
      }
    }
    public virtual void S(YGS item, int priority){
      // This only moves the item toward the root, so heap order holds only when the priority is
      // not raised.
      item.S = priority;
      this.P(item.T, item);
    }
    public virtual YGS P(){
      return heap[1];
    }
    public virtual bool S(){
      return size == 0;
    }
    public virtual int L(){
      return size;
    }
  }
}
