using System.Collections.Generic;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
  /// <summary>
  /// A mapper that stores its values in a dictionary.
  /// </summary>
  /// <remarks>
  /// Keys without a value, <c>null</c> among them, read as <see cref="DefaultValue"/>; a
  /// <c>null</c> key can be given a value too. <see cref="Entries"/> lists the stored pairs in
  /// the order they were first set.
  /// </remarks>
  public class DictionaryMapper<K, V> : IMapper<K, V>
  {
    [NotNull]
    private readonly Dictionary<K, V> dictionary;
    private bool hasNullKey;
    private V nullKeyValue;

    /// <summary>
    /// Creates an empty mapper whose default value is <c>default(V)</c>.
    /// </summary>
    public DictionaryMapper()
    {
      dictionary = new Dictionary<K, V>();
    }

    /// <summary>
    /// Creates an empty mapper that compares keys with <paramref name="comparer"/>.
    /// </summary>
    public DictionaryMapper([NotNull] IEqualityComparer<K> comparer)
    {
      dictionary = new Dictionary<K, V>(comparer);
    }

    /// <summary>
    /// Gets or sets the value read for keys that have none.
    /// </summary>
    public V DefaultValue { get; set; }

    /// <inheritdoc/>
    public V this[K key]
    {
      get
      {
        V value;
        if (key == null)
        {
          return hasNullKey ? nullKeyValue : DefaultValue;
        }
        return dictionary.TryGetValue(key, out value) ? value : DefaultValue;
      }
      set
      {
        if (key == null)
        {
          hasNullKey = true;
          nullKeyValue = value;
          return;
        }
        dictionary[key] = value;
      }
    }

    /// <summary>
    /// Gets the stored key-value pairs.
    /// </summary>
    [NotNull]
    public IEnumerable<KeyValuePair<K, V>> Entries
    {
      get
      {
        if (hasNullKey)
        {
          yield return new KeyValuePair<K, V>(default(K), nullKeyValue);
        }
        foreach (KeyValuePair<K, V> entry in dictionary)
        {
          yield return entry;
        }
      }
    }

    /// <summary>
    /// Gets the stored keys.
    /// </summary>
    [NotNull]
    public IEnumerable<K> Keys
    {
      get
      {
        foreach (KeyValuePair<K, V> entry in Entries)
        {
          yield return entry.Key;
        }
      }
    }

    /// <summary>
    /// Removes the value of <paramref name="key"/>, so that it reads as <see cref="DefaultValue"/> again.
    /// </summary>
    public void RemoveValue(K key)
    {
      if (key == null)
      {
        hasNullKey = false;
        nullKeyValue = default(V);
        return;
      }
      dictionary.Remove(key);
    }

    /// <summary>
    /// Removes all stored values.
    /// </summary>
    public void Clear()
    {
      dictionary.Clear();
      hasNullKey = false;
      nullKeyValue = default(V);
    }
  }
}
