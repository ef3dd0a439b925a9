/*
 * Implements a 1-based binary min-heap of KXH items ordered by their key n. Each item's U tracks
 * its current slot, so an item can be removed or given a new key in place. Slot 0 serves as a
 * sentinel while sifting up.
 */
namespace W
{
  internal sealed class KXi
  {
    private KXH[] heap;

    private int size;

    public KXi(int capacity)
    {
      // Two extra slots: slot 0 for the sentinel, and slot size+1, which jk writes.
      this.heap = new KXH[capacity + 2];
      this.size = 0;
    }

    public void J(int key, KXH item)
    {
      this.size++;
      item.n = key;
      item.U = this.size;
      this.t(this.size, item);
    }

    public void I()
    {
      for (int index = 1; index <= this.size; index++)
      {
        this.heap[index] = null;
      }
      this.size = 0;
    }

    public void t(int index, KXH item)
    {
      // Putting the item in slot 0 stops the loop at the root, since item.n > item.n is false.
      // Inserting into an empty heap gives index 1 and parent 0, so the loop ends at once.
      this.heap[0] = item;
      int parent = index / 2;
      KXH current = this.heap[parent];
      while (current.n > item.n)
      {
        this.heap[index] = current;
        current.U = index;
        index = parent;
        parent >>= 1;
        current = this.heap[parent];
      }
      this.heap[index] = item;
      item.U = index;
    }

    public void jk(int index, KXH item)
    {
      int child = index << 1;
      this.heap[this.size + 1] = this.heap[this.size];
      while (child <= this.size)
      {
        KXH smallest = this.heap[child];
        // Picks the smaller child, reading the right child only when it lies within size.
        if (child < this.size && this.heap[child + 1].n < smallest.n)
        {
          child++;
          smallest = this.heap[child];
        }
        if (item.n <= smallest.n)
        {
          break;
        }
        this.heap[index] = smallest;
        smallest.U = index;
        index = child;
        child <<= 1;
      }
      this.heap[index] = item;
      item.U = index;
    }

    public void M(KXH item)
    {
      KXH last = this.heap[this.size];
      this.heap[this.size] = null;
      this.size--;
      // The last item fills the removed slot, then moves up if its key is no larger than the
      // removed item's key, and down otherwise.
      if (item != last)
      {
        if (last.n <= item.n)
        {
          this.t(item.U, last);
        }
        else
        {
          this.jk(item.U, last);
        }
      }
    }

    /// <summary>
    /// This only sifts up, so the new key must not exceed the old one.
    /// </summary>
    public void jk(KXH item, int key)
    {
      item.n = key;
      this.t(item.U, item);
    }

    public KXH v()
    {
      return this.heap[1];
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool a()
    {
      return this.size == 0;
    }

    public int y()
    {
      return this.size;
    }
  }

  internal sealed class KXH
  {
    internal int n;

    internal sH q;

    internal int W;

    internal int U;

    internal KXH(sH node, int value)
    {
      this.q = node;
      this.W = value;
    }
  }
}
