using System;
using System.Text;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// A pair of arbitrary objects.
  /// </summary>
  [Serializable]
  public sealed class Tuple
  {
    public readonly object o1;
    public readonly object o2;

    public Tuple(object one, object two)
    {
      this.o1 = one;
      this.o2 = two;
    }

    public override sealed bool Equals(object o)
    {
      if (o == this)
        return true;

      if (o is Tuple)
      {
        Tuple t = (Tuple) o;
        // Fields are compared with Equals, not by reference; two nulls count as equal.
        return (o1 == null ? t.o1 == null : o1.Equals(t.o1)) &&
               (o2 == null ? t.o2 == null : o2.Equals(t.o2));
      }
      return false;
    }

    public override sealed int GetHashCode()
    {
      if (o1 == null)
        return o2 == null ? 666 : (int) ((uint) o2.GetHashCode() >> 1);
      return (o2 == null) ? o1.GetHashCode() : (o1.GetHashCode() ^ (int) ((uint) o2.GetHashCode() >> 1));
    }

    public override String ToString()
    {
      StringBuilder sb = new StringBuilder(50);
      sb.Append('[');
      sb.Append(o1);
      sb.Append(':');
      sb.Append(o2);
      sb.Append(']');
      return sb.ToString();
    }


    /// <summary>
    /// Factory method.
    /// Convenience method to assemble a new tuple.
    /// </summary>
    public static Object create(Object o1, Object o2)
    {
      return new Tuple(o1, o2);
    }

    /// <summary>
    /// Factory method.
    /// Convenience method to assemble three objects into nested tuples.
    /// </summary>
    public static Object create(Object o1, Object o2, Object o3)
    {
      // Larger arities nest to the right: (o1, (o2, o3)). Consumers must unpack them the same way.
      return new Tuple(o1, new Tuple(o2, o3));
    }

    /// <summary>
    /// Factory method.
    /// Convenience method to assemble four objects into nested tuples.
    /// </summary>
    public static Object create(Object o1, Object o2, Object o3, Object o4)
    {
      return new Tuple(o1, new Tuple(o2, new Tuple(o3, o4)));
    }

    /// <summary>
    /// Factory method.
    /// Convenience method to assemble five objects into nested tuples.
    /// </summary>
    public static Object create(Object o1, Object o2, Object o3, Object o4, Object o5)
    {
      return new Tuple(o1, new Tuple(o2, new Tuple(o3, new Tuple(o4, o5))));
    }
  }
}
