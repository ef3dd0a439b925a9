using System.Collections.Generic;

namespace zaldaNia.Utils
{
  /// <summary>
  /// A read-only sequence that also knows its size and gives indexed access.
  /// </summary>
  /// <remarks>
  /// The graph model hands out its nodes, edges, ports, labels and bends this way; the
  /// analysis results (<c>ResultItemCollection</c>) implement it as well.
  /// </remarks>
  /// <typeparam name="T">The type of the items.</typeparam>
  public interface IListEnumerable<T> : IEnumerable<T>
  {
    /// <summary>
    /// Gets the number of items.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Gets the item at the given position, counting from 0 in enumeration order.
    /// </summary>
    /// <exception cref="System.ArgumentOutOfRangeException">if <paramref name="index"/> is not in [0, Count).</exception>
    T this[int index] { get; }
  }
}
