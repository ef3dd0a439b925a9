/*
 * ResultItemCollection<T> is a read-only view whose members all forward to one private ItemSource,
 * chosen by the static factories. ListSource and ListEnumerableSource delegate to an indexed list.
 * EnumerableSource walks a plain sequence and turns it into a List the first time Contains, Count
 * or a positive index needs it. MapperSource treats the keys that a DictionaryMapper maps to true
 * as its members, and EmptySource backs the shared Empty instance. FromFilter is the only factory
 * that copies items, because it evaluates its filter eagerly into a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Utils;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Provides various convenience instances and methods for instances of <see cref="ResultItemCollection{T}"/>.  
  /// </summary>
  public sealed class ResultItemCollection<T> : IListEnumerable<T>
  {
    /// <summary>
    /// EmptySource holds no state, so this one instance serves every caller that needs an empty
    /// result.
    /// </summary>
    [NotNull]
    internal static readonly ResultItemCollection<T> Empty = new ResultItemCollection<T>(new EmptySource());

    /// <summary>
    /// Set once by the private constructor, so instances only come from the factories and Empty.
    /// </summary>
    private readonly ItemSource source;

    private ResultItemCollection(ItemSource source)
    {
      this.source = source;
    }

    /// <summary>
    /// Determines whether this instance contains a specific value.
    /// </summary>
    /// <returns><see langword="true"/> if source contains an element that has the specified value; otherwise, <see langword="false"/>.</returns>
    public bool Contains([NotNull] T item)
    {
      // The answer comes from the source: MapperSource returns the mapped flag, while
      // EnumerableSource may first copy its sequence into a list.
      return source.Contains(item);
    }

    /// <summary>
    /// Returns an enumerator that iterates through this instance.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
      return source.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return source.GetEnumerator();
    }

    /// <summary>
    /// Gets the number of items in this instance.
    /// </summary>
    public int Count
    {
      get
      {
        // Cost depends on the source: lists answer directly, EnumerableSource copies its sequence
        // into a list first, and MapperSource counts true entries once and caches the result.
        return source.GetCount();
      }
    }

    /// <summary>
    /// Gets the item value at argument <paramref name="index"/>.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">argument <paramref name="index"/> is out of range.</exception>
    public T this[int index]
    {
      get
      {
        return source.GetAt(index);
      }
    }

    /// <summary>
    /// Performs the specified action on each item in this instance.
    /// </summary>
    public void ForEach([NotNull] Action<T> action)
    {
      // Checked here so that no ItemSource implementation has to validate the action itself.
      if (action == null)
        throw new ArgumentNullException("action");
      source.ForEach(action);
    }

    /// <summary>
    /// Copies this instance to a collection.
    /// </summary>
    public void CopyTo([NotNull] ICollection<T> collection)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");
      source.CopyTo(collection);
    }

    internal static ResultItemCollection<T> FromList(IList<T> list)
    {
      return new ResultItemCollection<T>(new ListSource(list));
    }

    internal static ResultItemCollection<T> FromListEnumerable(IListEnumerable<T> listEnumerable)
    {
      return new ResultItemCollection<T>(new ListEnumerableSource(listEnumerable));
    }

    internal static ResultItemCollection<T> FromEnumerable(IEnumerable<T> enumerable)
    {
      return new ResultItemCollection<T>(new EnumerableSource(enumerable));
    }

    /// <summary>
    /// Wraps the items without copying them: a list or list enumerable keeps its indexed access,
    /// any other sequence is walked on demand.
    /// </summary>
    internal static ResultItemCollection<T> Create(IEnumerable<T> items)
    {
      // IList<T> is tested first, so a type implementing both interfaces is wrapped by ListSource.
      var list = items as IList<T>;
      if (list != null)
        return FromList(list);
      var listEnumerable = items as IListEnumerable<T>;
      if (listEnumerable != null)
        return FromListEnumerable(listEnumerable);
      return FromEnumerable(items);
    }

    internal static ResultItemCollection<T> FromMapper(DictionaryMapper<T, bool> mapper)
    {
      return new ResultItemCollection<T>(new MapperSource(mapper));
    }

    /// <summary>
    /// The filter runs once per item right now. For example, items a, b, c with the filter true for
    /// a and c give a list of a, c with Count 2, and later filter changes do not affect it.
    /// </summary>
    internal static ResultItemCollection<T> FromFilter(IMapper<T, bool> filter, IEnumerable<T> items)
    {
      List<T> list = new List<T>();
      foreach (T item in items)
      {
        if (filter[item])
          list.Add(item);
      }
      return FromList(list);
    }

    /// <summary>
    /// Contract that each backing strategy implements; ResultItemCollection adds argument checks on
    /// top and otherwise only forwards.
    /// </summary>
    internal abstract class ItemSource : IEnumerable<T>
    {
      public abstract bool Contains(T item);

      public abstract IEnumerator<T> GetEnumerator();

      [SpecialName]
      public abstract int GetCount();

      public abstract T GetAt(int index);

      public abstract void ForEach(Action<T> action);

      public abstract void CopyTo(ICollection<T> collection);

      IEnumerator IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }
    }

    private sealed class ListEnumerableSource : ItemSource
    {
      private readonly IListEnumerable<T> items;

      internal ListEnumerableSource(IListEnumerable<T> items)
      {
        this.items = items;
      }

      public override bool Contains(T item)
      {
        // LINQ Contains over the wrapped items, used because IListEnumerable<T> is only known to
        // be enumerable and indexable here.
        return Enumerable.Contains(items, item);
      }

      public override IEnumerator<T> GetEnumerator()
      {
        return items.GetEnumerator();
      }

      [SpecialName]
      public override int GetCount()
      {
        return items.Count;
      }

      public override T GetAt(int index)
      {
        return items[index];
      }

      public override void ForEach(Action<T> action)
      {
        foreach (T item in items)
          action(item);
      }

      public override void CopyTo(ICollection<T> collection)
      {
        foreach (T item in items)
          collection.Add(item);
      }
    }

    private sealed class EnumerableSource : ItemSource
    {
      /// <summary>
      /// Not readonly because EnsureCollection replaces the sequence with a materialized list.
      /// </summary>
      private IEnumerable<T> items;

      internal EnumerableSource(IEnumerable<T> items)
      {
        this.items = items;
      }

      public override bool Contains(T item)
      {
        EnsureCollection();
        return items.Contains(item);
      }

      public override IEnumerator<T> GetEnumerator()
      {
        // Until EnsureCollection has run, every enumeration re-runs the underlying sequence.
        return items.GetEnumerator();
      }

      [SpecialName]
      public override int GetCount()
      {
        EnsureCollection();
        return items.Count();
      }

      public override T GetAt(int index)
      {
        // Index 0 only needs the first element, so materializing is skipped. For index 3, the
        // sequence is first copied into a List<T>, and ElementAt then reads it by position.
        if (index > 0)
          EnsureCollection();
        return items.ElementAt(index);
      }

      private void EnsureCollection()
      {
        // After the first copy, items is a List<T>, which is an ICollection<T>, so later calls do
        // not copy again.
        if (!(items is ICollection<T>))
          items = items.ToList();
      }

      public override void ForEach(Action<T> action)
      {
        foreach (T item in items)
          action(item);
      }

      public override void CopyTo(ICollection<T> collection)
      {
        foreach (T item in items)
          collection.Add(item);
      }
    }

    private sealed class ListSource : ItemSource
    {
      private readonly IList<T> items;

      internal ListSource(IList<T> items)
      {
        this.items = items;
      }

      public override bool Contains(T item)
      {
        return items.Contains(item);
      }

      public override IEnumerator<T> GetEnumerator()
      {
        return items.GetEnumerator();
      }

      [SpecialName]
      public override int GetCount()
      {
        return items.Count;
      }

      public override T GetAt(int index)
      {
        return items[index];
      }

      public override void ForEach(Action<T> action)
      {
        foreach (T item in items)
          action(item);
      }

      public override void CopyTo(ICollection<T> collection)
      {
        foreach (T item in items)
          collection.Add(item);
      }
    }

    private sealed class MapperSource : ItemSource
    {
      private readonly DictionaryMapper<T, bool> mapper;

      /// <summary>
      /// A value of -1 means the count is not yet computed. Once computed, it is not refreshed if
      /// the mapper changes later.
      /// </summary>
      private int count = -1;

      internal MapperSource(DictionaryMapper<T, bool> mapper)
      {
        this.mapper = mapper;
      }

      public override bool Contains(T item)
      {
        return mapper[item];
      }

      public override IEnumerator<T> GetEnumerator()
      {
        return new TrueKeyEnumerator(mapper);
      }

      [SpecialName]
      public override int GetCount()
      {
        if (count < 0)
        {
          count = 0;
          // For example, entries a:true, b:false and c:true leave count at 2.
          foreach (KeyValuePair<T, bool> entry in mapper.Entries)
          {
            if (entry.Value)
              ++count;
          }
        }
        return count;
      }

      public override T GetAt(int index)
      {
        // Walks the true keys from the start through this source's own enumerator. An index at or
        // beyond the count makes ElementAt throw ArgumentOutOfRangeException.
        return this.ElementAt(index);
      }

      public override void ForEach(Action<T> action)
      {
        foreach (KeyValuePair<T, bool> entry in mapper.Entries)
        {
          if (entry.Value)
            action(entry.Key);
        }
      }

      public override void CopyTo(ICollection<T> collection)
      {
        // Reuses ForEach with collection.Add as the action, so only keys mapped to true are added.
        ForEach(collection.Add);
      }

      /// <summary>
      /// Yields only the keys of entries whose value is true, reading the mapper's entries lazily.
      /// </summary>
      private sealed class TrueKeyEnumerator : IEnumerator<T>
      {
        private DictionaryMapper<T, bool> mapper;

        private IEnumerator<KeyValuePair<T, bool>> entries;

        private T current;

        public TrueKeyEnumerator(DictionaryMapper<T, bool> mapper)
        {
          this.mapper = mapper;
          entries = mapper.Entries.GetEnumerator();
        }

        public void Dispose()
        {
          // A null mapper marks the enumerator as disposed; MoveNext, Reset and Current check this
          // and throw.
          mapper = null;
          entries.Dispose();
          entries = null;
          current = default(T);
        }

        public bool MoveNext()
        {
          if (mapper == null)
            throw new InvalidOperationException("Enumerator is already disposed.");
          // Entries with a false value are skipped. For example, with a:false and b:true, the
          // first MoveNext sets current to b and returns true.
          while (entries.MoveNext())
          {
            KeyValuePair<T, bool> entry = entries.Current;
            if (entry.Value)
            {
              current = entry.Key;
              return true;
            }
          }
          // Clearing current at the end makes Current throw afterwards for reference-type keys.
          current = default(T);
          return false;
        }

        public void Reset()
        {
          if (mapper == null)
            throw new InvalidOperationException("Enumerator is already disposed.");
          current = default(T);
          entries.Reset();
        }

        public T Current
        {
          get
          {
            if (mapper == null)
              throw new InvalidOperationException("Enumerator is already disposed.");
            // This also fires before the first MoveNext for reference types. Value-type keys never
            // compare equal to null, so for them this check never throws.
            if (current == null)
              throw new InvalidOperationException("No current value.");
            return current;
          }
        }

        object IEnumerator.Current
        {
          get
          {
            return Current;
          }
        }
      }
    }

    /// <summary>
    /// Needs no constructor arguments; every query answers as an empty collection and the bulk
    /// operations do nothing.
    /// </summary>
    private sealed class EmptySource : ItemSource
    {
      public override bool Contains(T item)
      {
        return false;
      }

      public override IEnumerator<T> GetEnumerator()
      {
        return Enumerable.Empty<T>().GetEnumerator();
      }

      [SpecialName]
      public override int GetCount()
      {
        return 0;
      }

      public override T GetAt(int index)
      {
        // Throws IndexOutOfRangeException for every index, since no position exists.
        throw new IndexOutOfRangeException("i");
      }

      public override void ForEach(Action<T> action)
      {
      }

      public override void CopyTo(ICollection<T> collection)
      {
      }
    }
  }
}
