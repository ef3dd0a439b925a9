/*
 * Subclasses implement Apply to register data providers on a LayoutGraphAdapter, and the static
 * helpers do the shared work. Each helper returns without registering anything when its data is
 * null. Otherwise it asks the collection or mapping for an IMapper and passes it to SetupProvider.
 * SetupProvider may wrap the mapper for synchronization-context access and per-key caching, then
 * adds it under the given key. The comparer helpers turn per-item Comparison values into
 * IComparer<object> instances. CombineWith chains two instances so that both are applied.
 */
namespace zaldaNia.Layout
{
  using zaldaNia.Algorithms;
  using zaldaNia.Annotations;
  using zaldaNia.Graph;

  #region —  abstract class LayoutData  —

  /// <summary>
  ///	Class capable of providing additional layout data.
  /// </summary>
  /// <remarks>
  /// <p>As most layout algorithms are driven by additional data, <see cref="LayoutGraphAdapter"/>
  /// supports the use of special <see cref="LayoutData"/> instances which can contain all needed
  /// information for layout algorithm execution.</p>
  /// </remarks>
  public abstract class LayoutData
  {
    /// <summary>
    ///	Initializes a new instance of the <see cref="LayoutData"/> class.
    /// </summary>
    protected LayoutData()
    {
    }

    /// <summary>
    /// Applies <see cref="LayoutData"/> to the given adapter and layout 
    /// </summary>
    protected internal abstract void Apply(
      [NotNull] LayoutGraphAdapter layoutGraphAdapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] CopiedLayoutGraph layoutGraph);

    internal static void SetupItemMapping<T>(
      [NotNull] LayoutGraphAdapter adapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<bool> defaultKey,
      [CanBeNull] DpKeyItemCollection<T> data)
      where T : class
    {
      // A key carried by the collection itself takes precedence; defaultKey is used only when
      // data.DpKey is null.
      if(data != null)
        SetupProvider(adapter, data.DpKey ?? defaultKey, data.ProvideMapper(adapter, layout));
    }

    internal static void SetupItemMapping<T>(
      [NotNull] LayoutGraphAdapter adapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<bool> defaultKey,
      [CanBeNull] ItemCollection<T> data)
      where T : class
    {
      // Unlike the DpKeyItemCollection overload, this one always registers under defaultKey.
      if(data != null)
        SetupProvider(adapter, defaultKey, data.ProvideMapper(adapter, layout));
    }

    internal static void SetupItemMapping<T>(
      [NotNull] LayoutGraphAdapter adapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<bool> defaultKey,
      [CanBeNull] SingleItem<T> data,
      [NotNull] System.Collections.Generic.IEnumerable<T> values)
      where T : class
    {
      // The mapper is built from the supplied values instead of from the adapter and layout.
      if(data != null)
        SetupProvider(adapter, defaultKey, data.ProvideMapper(values));
    }

    internal static void SetupItemMapping<T, U>(
      [NotNull] LayoutGraphAdapter adapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<U> key,
      [CanBeNull] ItemMapping<T, U> data)
      where T : class
    {
      if(data != null)
        SetupProvider(adapter, key, data.ProvideMapper(adapter, layout));
    }

    internal static void SetupMappedItemMapping<T, U, V>(
      [NotNull] LayoutGraphAdapter layoutGraphAdapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<V> key,
      [CanBeNull] ItemMapping<T, U> mapping,
      [NotNull] System.Func<U, V> mapFunction) where T : class
    {
      if(mapping != null)
      {
        // A mapping that yields no mapper registers nothing, even though the mapping object itself
        // is non-null.
        var itemMapper = mapping.ProvideMapper(layoutGraphAdapter, layout);
        // The composed mapper calls mapFunction on the underlying value at each lookup, so
        // SetupProvider decides on caching for the composed mapper, not for itemMapper.
        if(itemMapper != null)
          SetupProvider(layoutGraphAdapter, key, 
            Mappers.FromDelegate((T item) => mapFunction(itemMapper[item])));
      }
    }

    internal static void SetupMappedContextItemMapping<T, U, V>(
      [NotNull] LayoutGraphAdapter adapter,
      [NotNull] ILayoutAlgorithm layout,
      [NotNull] DpKeyBase<U> key,
      [CanBeNull] ContextItemMapping<T, U, V> data,
      [NotNull] V contextValue) where T : class
    {
      if(data != null)
        SetupProvider(adapter, key, 
          data.ProvideMapper(adapter, layout, contextValue));
    }

    internal static void SetupProvider<T, U>(
      [NotNull] LayoutGraphAdapter layoutGraphAdapter, 
      [NotNull] DpKeyBase<U> key, 
      [CanBeNull] IMapper<T, U> mapper) where T : class
    {
      if(mapper != null)
      {
        // The context is captured when this runs, during Apply. Later lookups made from another
        // thread can then fall back to running the delegate on that context.
        if(mapper is zaldaNia.Graph.Mappers.DelegateMapper<T, U>)
          mapper = new SynchronizedMapper<T, U>(mapper, System.Threading.SynchronizationContext.Current);
        // Constant and dictionary mappers are registered as they are. Any other mapper, including
        // the synchronized wrapper, is cached. For example, two lookups of the same node call the
        // wrapped mapper only once.
        if(!(mapper is zaldaNia.Graph.Mappers.ConstantMapper<T, U> || mapper is DictionaryMapper<T, U>))
          mapper = new CachingMapper<T, U>(mapper);
        
        layoutGraphAdapter.AddDataProvider(key, mapper);
      }
    }

    internal static void SetupConstant<T>(
      [NotNull] LayoutGraphAdapter layoutGraphAdapter,
      [NotNull] DpKeyBase<T> key,
      [CanBeNull] T value) where T : class
    {
      // The key is registered for object items, so every item receives the same value; a null
      // value adds no provider.
      if(value != null)
        layoutGraphAdapter.AddDataProvider<object, T>(key, Mappers.FromConstant<object, T>(value));
    }
    
    /// <summary>
    /// A lookup is computed by the wrapped mapper once per key and then served from the store.
    /// </summary>
    private sealed class CachingMapper<T,U> : IMapper<T,U>
    {
      readonly System.Collections.Generic.Dictionary<T,U> store;
      [NotNull] readonly IMapper<T,U> mapper;

      public CachingMapper([NotNull] IMapper<T, U> mapper)
      {
        store = new System.Collections.Generic.Dictionary<T,U>();
        this.mapper = mapper;
      }

      public U this[T key]
      {
        // Only a missing key reaches the wrapped mapper, and its result is stored even when it
        // equals default(U).
        get { U value; if (!store.TryGetValue(key, out value)) store[key] = value = mapper[key]; return value; }
        // Writes go to both the store and the wrapped mapper, so cached reads stay consistent with
        // them.
        set { store[key] = value; mapper[key] = value; }
      }
    }

    /// <summary>
    /// Reads call the wrapped mapper directly until it throws InvalidOperationException. After
    /// that, every read is marshalled through the captured context.
    /// </summary>
    private sealed class SynchronizedMapper<T, U> : IMapper<T, U>
    {
      [NotNull] readonly IMapper<T, U> mapper;
      readonly System.Threading.SynchronizationContext uiContext;
      bool disabled;

      public SynchronizedMapper(IMapper<T, U> mapper, System.Threading.SynchronizationContext uiContext)
      {
        this.mapper = mapper;
        this.uiContext = uiContext;
      }

      public U this[T key]
      {
        get
        {
          // Once disabled is set, direct access is never tried again for this instance.
          if (!disabled)
            try
            {
              return mapper[key];
            }
            catch (System.InvalidOperationException)
            {
              // direct access failed, use the captured context from now on
              disabled = true;
            }

          // Access the mapper on the captured synchronization context
          U result = default(U);
          // Send is synchronous, so result has been assigned before the return below.
          uiContext.Send(delegate { result = mapper[key]; }, null);
          return result;
        }
        // Writes are discarded; this wrapper is read-only.
        set { }
      }
    }

    /// <summary>
    /// Both arguments are projected by selector, and the projected values are compared with the
    /// given Comparison.
    /// </summary>
    private sealed class ComparisonComparer<T> : System.Collections.Generic.IComparer<object>
    {
      readonly System.Func<object, T> selector;
      readonly System.Comparison<T> comparison;

      public ComparisonComparer(System.Func<object, T> selector, System.Comparison<T> comparison)
      {
        this.selector = selector;
        this.comparison = comparison;
      }

      public int Compare(object edge1, object edge2)
      {
        return comparison(selector(edge1), selector(edge2));
      }
    }

    internal static void SetupComparerMapping<T, U>([NotNull] LayoutGraphAdapter layoutGraphAdapter, [NotNull] ILayoutAlgorithm layout, [NotNull] DpKeyBase<System.Collections.Generic.IComparer<object>> key, [CanBeNull] ItemMapping<T, System.Comparison<U>> itemMapping, [NotNull] System.Func<object, U> selector) where T : class
    {
      // A null mapping registers no comparer for the key.
      if (itemMapping == null)
      {
        return;
      }

      SetupProvider(layoutGraphAdapter, key, GetComparerMapper(layoutGraphAdapter, layout, selector, itemMapping));
    }

    /// <summary>
    /// Combines layout data to a single instance
    /// </summary>
    /// <param name="data"> The data to combine with this instance </param>
    /// <returns> the combined layout data </returns>
    [NotNull]
    public LayoutData CombineWith([NotNull] LayoutData data)
    {
      // The composite holds this instance first, so its Apply runs before that of data.
      return new CompositeLayoutData(this, data);
    }

    private static IMapper<T1, System.Collections.Generic.IComparer<object>> GetComparerMapper<T, T1>(
      LayoutGraphAdapter layoutGraphAdapter, ILayoutAlgorithm layout, System.Func<object, T> selector,  ItemMapping<T1, System.Comparison<T>> itemMapping)
    {
      // Only when neither a mapper nor a delegate is set and a constant exists is a single
      // comparer shared by all items. SetupProvider then leaves that constant mapper uncached.
      if (!itemMapping.MapperIsSet)
      {
        var contextComparison = itemMapping.Delegate;

        if (contextComparison == null)
        {
          if (itemMapping.ConstantIsSet)
          {
            return Mappers.FromConstant<T1, System.Collections.Generic.IComparer<object>>(
              new ComparisonComparer<T>(selector, itemMapping.Constant));
          }
        }
      }

      // In every other case the item mapper is asked for the item's Comparison at lookup time.
      var edgeToEdgeComparison = itemMapping.ProvideMapper(layoutGraphAdapter, layout);
      if (edgeToEdgeComparison != null)
      {
        // Each lookup builds a new comparer around that item's Comparison; the caching wrapper
        // added by SetupProvider keeps one comparer per item.
        return Mappers.FromDelegate<T1, System.Collections.Generic.IComparer<object>>(
          (T1 edge) => new ComparisonComparer<T>(selector, edgeToEdgeComparison[edge]));
      }

      // Returning null makes SetupProvider skip the registration.
      return null;
    }
  }

  #endregion

}
