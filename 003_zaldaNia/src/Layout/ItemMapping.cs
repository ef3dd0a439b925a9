namespace zaldaNia.Layout
{
  using zaldaNia.Algorithms;
  using zaldaNia.Annotations;
  using zaldaNia.Graph;

  #region —  class ItemMapping<TItem,TValue>  —

  /// <summary>
  /// Provider of data for a specific <typeparamref name="TItem"/> - its an association of an item to
  /// a value using a <see cref="IMapper{TKey,TValue}"/>
  /// </summary>
  /// <remarks>
  /// One can associate exactly one of a mapper, a delegate or a constant value.
  /// </remarks>
  public class ItemMapping<TItem, TValue>
  {
    private TValue constantValue;
    private IMapper<TItem, TValue> mapper;
    [CanBeNull]
    private MapperDelegate<TItem, TValue> mapperDelegate;
    /// <summary>
    /// Tracks whether a constant was assigned, since a default value such as null or zero is itself
    /// a valid constant.
    /// </summary>
    private bool isValueSet;
    private TValue defaultValue;

    internal TValue DefaultValue
    {
      get
      {
        return this.defaultValue;
      }
      set
      {
        this.defaultValue = value;
      }
    }

    internal bool ConstantIsSet
    {
      get { return isValueSet; }
      private set { isValueSet = value; }
    }

    internal bool MapperIsSet { get { return mapper != null; } }

    /// <summary>
    /// Every setter calls this first, so only the last of mapper, delegate or constant assigned
    /// stays active.
    /// </summary>
    internal virtual void Reset()
    {
      constantValue = default(TValue);
      ConstantIsSet = false;
      mapper = null;
      mapperDelegate = null;
    }

    /// <summary>
    /// The dynamic function delegate which is called by the layout algorithm
    /// to find out the value for an <typeparamref name="TItem"/>.
    /// </summary>
    [CanBeNull]
    public MapperDelegate<TItem, TValue> Delegate
    {
      get
      {
        return mapperDelegate;
      }
      set
      {
        Reset();
        mapperDelegate = value;
      }
    }

    /// <summary>
    /// The mapper instance which provides a value for a given <typeparamref name="TItem"/>.
    /// </summary>
    /// <remarks>
    /// By default, this is a <see cref="DictionaryMapper{TKey,TValue}"/> instance which contains
    /// the defined <typeparamref name="TItem"/>s.
    /// </remarks>
    [NotNull]
    public IMapper<TItem, TValue> Mapper
    {
      get
      {
        // Reading Mapper creates the dictionary and makes it the active source, discarding nothing
        // but outranking a later delegate check; a DefaultValue set afterwards does not reach an
        // already created dictionary.
        return mapper ?? (mapper = new DictionaryMapper<TItem, TValue> { DefaultValue = defaultValue });
      }
      set
      {
        Reset();
        mapper = value;
      }
    }

    /// <summary>
    /// A constant value for all <typeparamref name="TItem"/> items 
    /// </summary>
    [CanBeNull]
    public TValue Constant
    {
      get
      {
        return constantValue;
      }
      set
      {
        Reset();
        constantValue = value;
        ConstantIsSet = true;
      }
    }

    /// <summary>
    /// Provides a mapper for the <see cref="Mapper"/>, <see cref="Delegate"/> or <see cref="Constant"/>
    /// that has been set, or null if none has been set.
    /// </summary>
    [CanBeNull]
    public virtual IMapper<TItem, TValue> ProvideMapper([NotNull] LayoutGraphAdapter adapter, [NotNull] ILayoutAlgorithm layout)
    {
      return BaseProvideMapper();
    }

    internal IMapper<TItem, TValue> BaseProvideMapper()
    {
      // Priority is mapper, then delegate, then constant; since setters reset the others, normally
      // only one is set.
      if (MapperIsSet) return mapper;

      if (Delegate != null)
        return Mappers.FromDelegate(Delegate);

      if (ConstantIsSet)
        return Mappers.FromConstant<TItem, TValue>(Constant);

      return null;
    }
  }

  #endregion

  #region —  class ContextItemMapping<TItem,TValue,TContext>  —

  /// <summary>
  /// Provider of data for a specific <typeparamref name="TItem"/> - its an association of an item to
  /// a value using a <see cref="IMapper{TKey,TValue}"/>. 
  /// </summary>
  /// <remarks>
  /// This will internally wrap the given <see cref="ContextDelegate"/> so that it can provide a context.
  /// The actual context is set up in the <see cref="ProvideMapper(LayoutGraphAdapter,ILayoutAlgorithm,TContext)"/>
  /// method.
  /// </remarks>
  public class ContextItemMapping<TItem, TValue, TContext> : ItemMapping<TItem, TValue>
  {
    [CanBeNull]
    private System.Func<TItem, TContext, TValue> contextDelegate;

    /// <summary>
    /// An alternative, context aware delegate instance which will be called with an additional context. 
    /// </summary>
    /// <remarks>
    /// The context will be specified in 
    /// <see cref="ProvideMapper(LayoutGraphAdapter,ILayoutAlgorithm,TContext)"/>
    /// </remarks>
    [CanBeNull]
    public System.Func<TItem, TContext, TValue> ContextDelegate
    {
      get
      {
        return contextDelegate;
      }
      set
      {
        Reset();
        contextDelegate = value;
      }
    }

    /// <summary>
    /// Provides a mapper which calls the <see cref="ContextDelegate"/> with the given context.
    /// </summary>
    /// <remarks>
    /// If no <see cref="ContextDelegate"/> is set, the mapper of
    /// <see cref="ItemMapping{TItem,TValue}.ProvideMapper"/> is returned.
    /// </remarks>
    [CanBeNull]
    public virtual IMapper<TItem, TValue> ProvideMapper(
      [NotNull] LayoutGraphAdapter adapter, [NotNull] ILayoutAlgorithm layout, [NotNull] TContext context)
    {
      // The context is bound into the closure at call time; the delegate is read again on each
      // lookup, so a later reassignment takes effect.
      if (ContextDelegate != null)
        return Mappers.FromDelegate<TItem, TValue>(item => ContextDelegate(item, context));
      return base.ProvideMapper(adapter, layout);
    }

    /// <summary>
    /// Clears the context delegate too, so setting Mapper, Delegate or Constant disables it.
    /// </summary>
    internal override void Reset()
    {
      base.Reset();
      contextDelegate = null;
    }
  }

  #endregion
}
