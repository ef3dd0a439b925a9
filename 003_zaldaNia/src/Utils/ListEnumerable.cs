using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;

namespace zaldaNia.Utils
{
  /// <summary>
  /// Presents any <see cref="IEnumerable{T}"/> as an <see cref="IListEnumerable{T}"/>.
  /// </summary>
  /// <remarks>
  /// The wrapper is live: it does not copy, so it shows later changes of the backing sequence.
  /// Lists and collections are counted and indexed directly; other sequences are walked.
  /// </remarks>
  /// <typeparam name="T">The type of the items.</typeparam>
  public class ListEnumerable<T> : IListEnumerable<T>
  {
    /// <summary>
    /// An empty, immutable instance.
    /// </summary>
    [NotNull]
    public static readonly IListEnumerable<T> Empty = new ListEnumerable<T>(new T[0]);

    [NotNull]
    private readonly IEnumerable<T> backingEnumerable;

    /// <summary>
    /// Creates an instance backed by a new, empty <see cref="List{T}"/>.
    /// </summary>
    public ListEnumerable() : this(new List<T>())
    {
    }

    /// <summary>
    /// Creates an instance backed by the given sequence.
    /// </summary>
    /// <exception cref="ArgumentNullException">if <paramref name="backingEnumerable"/> is <c>null</c>.</exception>
    public ListEnumerable([NotNull] IEnumerable<T> backingEnumerable)
    {
      if (backingEnumerable == null)
      {
        throw new ArgumentNullException("backingEnumerable");
      }
      this.backingEnumerable = backingEnumerable;
    }

    /// <summary>
    /// Gets the sequence this instance presents.
    /// </summary>
    [NotNull]
    public IEnumerable<T> BackingEnumerable
    {
      get { return backingEnumerable; }
    }

    /// <inheritdoc/>
    public int Count
    {
      get
      {
        var collection = backingEnumerable as ICollection<T>;
        if (collection != null)
        {
          return collection.Count;
        }
        var readOnly = backingEnumerable as IReadOnlyCollection<T>;
        if (readOnly != null)
        {
          return readOnly.Count;
        }
        return backingEnumerable.Count();
      }
    }

    /// <inheritdoc/>
    public T this[int index]
    {
      get
      {
        var list = backingEnumerable as IList<T>;
        if (list != null)
        {
          return list[index];
        }
        var readOnly = backingEnumerable as IReadOnlyList<T>;
        if (readOnly != null)
        {
          return readOnly[index];
        }
        if (index < 0)
        {
          throw new ArgumentOutOfRangeException("index");
        }
        int i = 0;
        foreach (T item in backingEnumerable)
        {
          if (i++ == index)
          {
            return item;
          }
        }
        throw new ArgumentOutOfRangeException("index");
      }
    }

    /// <inheritdoc/>
    public IEnumerator<T> GetEnumerator()
    {
      return backingEnumerable.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
