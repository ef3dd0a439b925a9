using System;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Creates mappers that compute or share their values.
  /// </summary>
  public static class Mappers
  {
    /// <summary>
    /// Returns a read-only mapper that asks <paramref name="getter"/> for every key.
    /// </summary>
    /// <exception cref="ArgumentNullException">if <paramref name="getter"/> is <c>null</c>.</exception>
    [NotNull]
    public static IMapper<K, V> FromDelegate<K, V>([NotNull] MapperDelegate<K, V> getter)
    {
      if (getter == null)
      {
        throw new ArgumentNullException("getter");
      }
      return new DelegateMapper<K, V>(getter);
    }

    /// <summary>
    /// Returns a read-only mapper that gives <paramref name="constant"/> for every key.
    /// </summary>
    [NotNull]
    public static IMapper<K, V> FromConstant<K, V>(V constant)
    {
      return new ConstantMapper<K, V>(constant);
    }

    /// <summary>
    /// A mapper that computes each value with a delegate; writes are ignored.
    /// </summary>
    public sealed class DelegateMapper<K, V> : IMapper<K, V>
    {
      [NotNull]
      private readonly MapperDelegate<K, V> getter;

      /// <summary>
      /// Creates a mapper that asks <paramref name="getter"/> for every key.
      /// </summary>
      public DelegateMapper([NotNull] MapperDelegate<K, V> getter)
      {
        this.getter = getter;
      }

      /// <inheritdoc/>
      public V this[K key]
      {
        get { return getter(key); }
        set { }
      }
    }

    /// <summary>
    /// A mapper that gives one value for every key; writes are ignored.
    /// </summary>
    public sealed class ConstantMapper<K, V> : IMapper<K, V>
    {
      /// <summary>
      /// Creates a mapper that gives <paramref name="constant"/> for every key.
      /// </summary>
      public ConstantMapper(V constant)
      {
        Constant = constant;
      }

      /// <summary>
      /// Gets the value given for every key.
      /// </summary>
      public V Constant { get; private set; }

      /// <inheritdoc/>
      public V this[K key]
      {
        get { return Constant; }
        set { }
      }
    }
  }
}
