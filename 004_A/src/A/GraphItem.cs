namespace A
{
  /// <summary>
  /// Base class for linked graph items that carry a data array.
  /// </summary>
  public class GraphItem
  {
    // Used for linking instances
    internal GraphItem next;
    /// <summary>
    /// Previous item in the linked list; GetPrev and SetPrev access it.
    /// </summary>
    internal GraphItem prev;
    // data array
    internal object[] data;

    internal GraphItem()
    {
    }

    /// <summary>
    /// Creates the data array immediately, with room for the given number of slots.
    /// </summary>
    internal GraphItem(int size)
    {
      Init(size);
    }

    /// <summary>
    /// Replaces any existing data array, so earlier values are discarded.
    /// </summary>
    internal virtual void Init(int size)
    {
      data = new object[size];
    }

    internal virtual GraphItem GetNext()
    {
      return next;
    }

    internal virtual GraphItem GetPrev()
    {
      return prev;
    }

    internal virtual void SetNext(GraphItem next)
    {
      this.next = next;
    }

    internal virtual void SetPrev(GraphItem prev)
    {
      this.prev = prev;
    }
  }
}
