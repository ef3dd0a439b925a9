namespace zaldaNia.Graph
{
  /// <summary>
  /// Associates values with keys, e.g. a weight with each edge.
  /// </summary>
  /// <typeparam name="K">The type of the keys.</typeparam>
  /// <typeparam name="V">The type of the values.</typeparam>
  public interface IMapper<K, V>
  {
    /// <summary>
    /// Gets or sets the value of <paramref name="key"/>. Reading a key that has no value gives
    /// the mapper's default; a mapper that cannot store values ignores writes.
    /// </summary>
    V this[K key] { get; set; }
  }

  /// <summary>
  /// Computes the value of a key, see <see cref="Mappers.FromDelegate{K,V}"/>.
  /// </summary>
  public delegate V MapperDelegate<K, V>(K key);
}
