using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Provides various convenience instances and methods for instances of <see cref="ResultItemMapping{TKey,TValue}"/>.  
  /// </summary>
  public sealed class ResultItemMapping<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IMapper<TKey, TValue>
  {
    /// <summary>
    /// Shared read-only instance with no entries; the indexer setter always throws, so sharing it
    /// cannot let callers change it.
    /// </summary>
    [NotNull]
    internal static readonly ResultItemMapping<TKey, TValue> Empty = new ResultItemMapping<TKey, TValue>(new DictionaryMapper<TKey, TValue>());

    [NotNull]
    private DictionaryMapper<TKey, TValue> values;

    /// <summary>
    /// When set, these keys decide which entries are exposed and in what order; when null, the
    /// dictionary's own entries are used.
    /// </summary>
    [CanBeNull]
    private readonly IEnumerable<TKey> keys;

    internal ResultItemMapping([NotNull] DictionaryMapper<TKey, TValue> values, [CanBeNull] IEnumerable<TKey> keys)
    {
      this.values = values;
      // Copies a non-list sequence into a list once so a lazy key sequence is not evaluated again
      // on every enumeration.
      this.keys = keys as IList<TKey> ?? (keys == null ? null : keys.ToList());
    }

    internal ResultItemMapping([NotNull] DictionaryMapper<TKey, TValue> values)
      : this(values, null)
    {}

    /// <summary>
    /// Gets the number of items in this instance.
    /// </summary>
    public int Count
    {
      get
      {
        if (keys == null)
          return System.Linq.Enumerable.Count(values.Entries);
        // With an explicit key list, the count is the number of listed keys, even if some keys
        // have no stored entry.
        return keys.Count();
      }
    }

    /// <summary>
    /// Gets a sequence that enumerates the keys in this instance.
    /// </summary>
    [NotNull]
    public IEnumerable<TKey> Keys
    {
      get
      {
        IEnumerable<TKey> result = keys;
        if (result == null)
          result = values.Entries.Select<KeyValuePair<TKey, TValue>, TKey>(GetKey);
        return result;
      }
    }

    /// <summary>
    /// Gets a sequence that enumerates the values in this instance.
    /// </summary>
    [NotNull]
    public IEnumerable<TValue> Values
    {
      get
      {
        // Values come in the same order as Keys, so the two sequences line up by position.
        return Keys.Select<TKey, TValue>(GetValue);
      }
    }

    /// <summary>
    /// Performs the given action on each key-value pair in this instance.
    /// </summary>
    public void ForEach([NotNull] Action<TKey, TValue> action)
    {
      if (action == null)
        throw new ArgumentNullException("action");
      if (keys == null)
      {
        foreach (KeyValuePair<TKey, TValue> entry in values.Entries)
          action(entry.Key, entry.Value);
      }
      else
      {
        // Every listed key is looked up, so a key absent from the dictionary yields whatever the
        // mapper returns for a missing key.
        foreach (TKey key in keys)
          action(key, values[key]);
      }
    }

    /// <summary>
    /// Copies the items of this instance into the given mapper.
    /// </summary>
    public void CopyTo([NotNull] IMapper<TKey, TValue> mapper)
    {
      if (mapper == null)
        throw new ArgumentNullException("mapper");
      if (keys == null)
      {
        foreach (KeyValuePair<TKey, TValue> entry in values.Entries)
          mapper[entry.Key] = entry.Value;
      }
      else
      {
        foreach (TKey key in keys)
          mapper[key] = values[key];
      }
    }

    /// <summary>
    /// Copies the items of this instance into the given dictionary.
    /// </summary>
    public void CopyTo([NotNull] IDictionary<TKey, TValue> dictionary)
    {
      if (dictionary == null)
        throw new ArgumentNullException("dictionary");
      if (keys == null)
      {
        foreach (KeyValuePair<TKey, TValue> entry in values.Entries)
          dictionary[entry.Key] = entry.Value;
      }
      else
      {
        foreach (TKey key in keys)
          dictionary[key] = values[key];
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through this instance.
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      if (keys == null) 
        return values.Entries.GetEnumerator();
      return keys.Select(CreateEntry).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Gets or sets the value for the given key.
    /// </summary>
    /// <exception cref="KeyNotFoundException">for the getter if <paramref name="key"/> is not contained in this instance.</exception>
    /// <exception cref="InvalidOperationException">for the setter, if this instance is read-only.</exception>
    public TValue this[TKey key]
    {
      get
      {
        return values[key];
      }
      set
      {
        // Results are immutable; writes always fail, even though the type implements a writable
        // mapper interface.
        throw new InvalidOperationException("This instance is read-only.");
      }
    }

    /// <summary>
    /// Takes a snapshot of the mapper's values for the given keys, so later changes to the source
    /// mapper do not show up.
    /// </summary>
    internal static ResultItemMapping<TKey, TValue> Create(IMapper<TKey, TValue> mapper, IEnumerable<TKey> keys)
    {
      DictionaryMapper<TKey, TValue> dictionaryMapper = new DictionaryMapper<TKey, TValue>();
      foreach (TKey key in keys)
        dictionaryMapper[key] = mapper[key];
      return new ResultItemMapping<TKey, TValue>(dictionaryMapper, keys);
    }

    private static TKey GetKey(KeyValuePair<TKey, TValue> entry)
    {
      return entry.Key;
    }

    private TValue GetValue(TKey key)
    {
      return values[key];
    }

    private KeyValuePair<TKey, TValue> CreateEntry(TKey key)
    {
      return new KeyValuePair<TKey, TValue>(key, values[key]);
    }
  }
}
