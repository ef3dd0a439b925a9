using System;
using System.Collections.Generic;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Holds the mappers that belong to a graph, each under a tag (e.g. a data provider key).
  /// </summary>
  /// <remarks>
  /// Layout and analysis code finds the data a user has attached to a graph here.
  /// </remarks>
  public interface IMapperRegistry
  {
    /// <summary>
    /// Returns the mapper under <paramref name="tag"/>, or <c>null</c> if there is none or it does
    /// not map <typeparamref name="K"/> to <typeparamref name="V"/>.
    /// </summary>
    [CanBeNull]
    IMapper<K, V> GetMapper<K, V>([NotNull] object tag);

    /// <summary>
    /// Puts <paramref name="mapper"/> under <paramref name="tag"/>, replacing the mapper there.
    /// </summary>
    void AddMapper<K, V>([NotNull] object tag, [NotNull] IMapper<K, V> mapper);

    /// <summary>
    /// Removes the mapper under <paramref name="tag"/>, if any.
    /// </summary>
    void RemoveMapper([NotNull] object tag);

    /// <summary>
    /// Returns the mapper under <paramref name="tag"/> seen with object keys and values, whatever
    /// its own types: a key of another type reads as <c>null</c> and is not written. Returns
    /// <c>null</c> if there is no mapper under the tag.
    /// </summary>
    [CanBeNull]
    IMapper<object, object> GetObjectObjectMapper([NotNull] object tag);

    /// <summary>
    /// Gets the tags that have a mapper, in the order they were added.
    /// </summary>
    [NotNull]
    IEnumerable<object> RegisteredTags { get; }
  }

  /// <summary>
  /// A plain <see cref="IMapperRegistry"/>; each <see cref="DefaultGraph"/> has one.
  /// </summary>
  public class MapperRegistry : IMapperRegistry
  {
    private readonly Dictionary<object, object> mappers = new Dictionary<object, object>();
    private readonly Dictionary<object, IMapper<object, object>> objectMappers = new Dictionary<object, IMapper<object, object>>();
    private readonly List<object> tags = new List<object>();

    /// <inheritdoc/>
    public IMapper<K, V> GetMapper<K, V>(object tag)
    {
      object mapper;
      mappers.TryGetValue(CheckTag(tag), out mapper);
      return mapper as IMapper<K, V>;
    }

    /// <inheritdoc/>
    public void AddMapper<K, V>(object tag, IMapper<K, V> mapper)
    {
      CheckTag(tag);
      if (mapper == null)
      {
        throw new ArgumentNullException("mapper");
      }
      if (!mappers.ContainsKey(tag))
      {
        tags.Add(tag);
      }
      mappers[tag] = mapper;
      objectMappers[tag] = mapper as IMapper<object, object> ?? new ObjectObjectMapper<K, V>(mapper);
    }

    /// <inheritdoc/>
    public void RemoveMapper(object tag)
    {
      if (mappers.Remove(CheckTag(tag)))
      {
        objectMappers.Remove(tag);
        tags.Remove(tag);
      }
    }

    /// <inheritdoc/>
    public IMapper<object, object> GetObjectObjectMapper(object tag)
    {
      IMapper<object, object> mapper;
      objectMappers.TryGetValue(CheckTag(tag), out mapper);
      return mapper;
    }

    /// <inheritdoc/>
    public IEnumerable<object> RegisteredTags
    {
      get { return tags.ToArray(); }
    }

    private static object CheckTag(object tag)
    {
      if (tag == null)
      {
        throw new ArgumentNullException("tag");
      }
      return tag;
    }

    private sealed class ObjectObjectMapper<K, V> : IMapper<object, object>
    {
      private readonly IMapper<K, V> mapper;

      public ObjectObjectMapper(IMapper<K, V> mapper)
      {
        this.mapper = mapper;
      }

      public object this[object key]
      {
        get { return key is K ? (object) mapper[(K) key] : null; }
        set
        {
          if (key is K && (value is V || value == null && default(V) == null))
          {
            mapper[(K) key] = (V) value;
          }
        }
      }
    }
  }

  /// <summary>
  /// Shortcuts for <see cref="IMapperRegistry"/>.
  /// </summary>
  public static class MapperRegistryExtensions
  {
    /// <summary>
    /// Returns the node mapper registered under the data provider key <paramref name="key"/>, or
    /// <c>null</c>.
    /// </summary>
    [CanBeNull]
    public static IMapper<INode, V> GetMapper<V>([NotNull] this IMapperRegistry registry, [NotNull] zaldaNia.Algorithms.NodeDpKey<V> key)
    {
      return registry.GetMapper<INode, V>(key);
    }

    /// <summary>
    /// Puts a new <see cref="DictionaryMapper{K,V}"/> under <paramref name="tag"/> and returns it.
    /// </summary>
    [NotNull]
    public static DictionaryMapper<K, V> CreateMapper<K, V>([NotNull] this IMapperRegistry registry, [NotNull] object tag)
    {
      var mapper = new DictionaryMapper<K, V>();
      registry.AddMapper(tag, mapper);
      return mapper;
    }

    /// <summary>
    /// Puts a mapper that gives <paramref name="constant"/> for every key under <paramref name="tag"/> and returns it.
    /// </summary>
    [NotNull]
    public static IMapper<K, V> CreateConstantMapper<K, V>([NotNull] this IMapperRegistry registry, [NotNull] object tag, V constant)
    {
      var mapper = Mappers.FromConstant<K, V>(constant);
      registry.AddMapper(tag, mapper);
      return mapper;
    }
  }
}
