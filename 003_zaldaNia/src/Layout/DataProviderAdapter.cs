namespace zaldaNia.Layout
{
  using zaldaNia.Algorithms;
  using zaldaNia.Annotations;
  using zaldaNia.Graph;

  #region —  class DataProviderAdapter<K,V> : IDataProvider  —

  /// <summary>
  /// Adapter implementing the <see cref="IDataProvider"/> interface for <see cref="IMapper{TKey,TValue}"/>.
  /// </summary>
  public class DataProviderAdapter<TKey, TValue> : IDataProvider where TKey : class
  {
    [NotNull]
    internal readonly IMapper<TKey, TValue> mapper;

    /// <summary>
    ///	Initializes a new instance of the <see cref="DataProviderAdapter{TKey,TValue}"/> class.
    /// </summary>
    public DataProviderAdapter([NotNull] IMapper<TKey, TValue> mapper)
    {
      if (mapper == null) throw new System.ArgumentNullException("mapper");
      this.mapper = mapper;
    }

    #region IDataProvider Members

    /// <summary>
    /// <see cref="zaldaNia.Algorithms.IDataProvider.Get"/>
    /// </summary>
    public object Get(object dataHolder)
    {
      // Layout graph holders and label layouts are unwrapped to the item they stand for before the
      // type test.
      dataHolder = GetItem(dataHolder);
      if (dataHolder is TKey)
      {
        TKey key = (TKey)dataHolder;
        return mapper[key];
      }
      // Holders of another type yield null rather than an error.
      return null;
    }

    /// <summary>
    /// <see cref="zaldaNia.Algorithms.IDataProvider.GetInt"/>
    /// </summary>
    public int GetInt(object dataHolder)
    {
      dataHolder = GetItem(dataHolder);
      if (dataHolder is TKey)
      {
        TKey key = (TKey)dataHolder;
        TValue val = mapper[key];        
        // Values that are not IConvertible, including null, give 0; convertible values that cannot
        // convert, such as a non-numeric string, throw.
        if (!(val is System.IConvertible)) return default(int);
        return System.Convert.ToInt32(val);
      }
      return default(int);
    }

    /// <summary>
    /// <see cref="zaldaNia.Algorithms.IDataProvider.GetDouble"/>
    /// </summary>
    public double GetDouble(object dataHolder)
    {
      dataHolder = GetItem(dataHolder);
      if (dataHolder is TKey)
      {
        TKey key = (TKey)dataHolder;
        TValue val = mapper[key];
        // Non-convertible values give 0.0; a failing conversion throws.
        if (!(val is System.IConvertible)) return default(double);
        return System.Convert.ToDouble(val);
      }
      return default(double);
    }

    /// <summary>
    /// <see cref="zaldaNia.Algorithms.IDataProvider.GetBool"/>
    /// </summary>
    public bool GetBool(object dataHolder)
    {
      dataHolder = GetItem(dataHolder);
      if (dataHolder is TKey)
      {
        TKey key = (TKey)dataHolder;
        TValue val = mapper[key];
        // Non-convertible values give false; a failing conversion throws.
        if (!(val is System.IConvertible)) return default(bool);
        return System.Convert.ToBoolean(val);
      }
      return default(bool);
    }

    private static object GetItem(object dataHolder)
    {
      if (dataHolder is LayoutGraphAdapter.NodeHolder)
        dataHolder = ((LayoutGraphAdapter.NodeHolder)dataHolder).Item;
      else if (dataHolder is LayoutGraphAdapter.EdgeHolder)
        dataHolder = ((LayoutGraphAdapter.EdgeHolder)dataHolder).Item;
      else if (dataHolder is LayoutGraphAdapter.NodeLabelLayout)
        dataHolder = ((LayoutGraphAdapter.NodeLabelLayout)dataHolder).Label;
      else if (dataHolder is LayoutGraphAdapter.EdgeLabelLayout)
        dataHolder = ((LayoutGraphAdapter.EdgeLabelLayout)dataHolder).Label;
      return dataHolder;
    }

    #endregion
  }

  #endregion

  #region —  class DataMapAdapter<K,V> : DataProviderAdapter<K,V>, IDataMap  —

  /// <summary>
  ///	Adapter implementing the <see cref="IDataMap"/> interface for <see cref="IMapper{TKey,TValue}"/>.
  /// </summary>
  public class DataMapAdapter<K, V> : DataProviderAdapter<K, V>, IDataMap where K : class
  {
    /// <summary>
    ///	Initializes a new instance of the <see cref="DataMapAdapter{K,V}"/> class.
    /// </summary>
    public DataMapAdapter([NotNull] IMapper<K, V> mapper) : base(mapper)
    {
      if (mapper == null) throw new System.ArgumentNullException("mapper");
    }

    #region IDataMap Members

    /// <summary>
    /// Sets a value for the given <paramref name="dataHolder"/>.
    /// </summary>
    /// <param name="dataHolder">see <see cref="IDataAcceptor.Set"/></param>
    /// <param name="value">see <see cref="IDataMap.Set"/></param>
    public void Set(object dataHolder, object value)
    {
      // Unlike Get, holders are not unwrapped here, and a value of the wrong type, or null for a
      // reference type, is ignored silently.
      if(dataHolder is K && value is V)
      {
        K key = (K) dataHolder;
        V val = (V) value;
        mapper[key] = val;
      }
    }

    /// <summary>
    /// <see cref="IDataAcceptor.SetInt"/>
    /// </summary>
    public void SetInt(object dataHolder, int value)
    {
      // The int is boxed, so it is stored only when V is int or a type an int boxes to, such as
      // object.
      Set(dataHolder, value);
    }

    /// <summary>
    /// <see cref="IDataAcceptor.SetDouble"/>
    /// </summary>
    public void SetDouble(object dataHolder, double value)
    {
      Set(dataHolder, value);
    }

    /// <summary>
    /// <see cref="IDataAcceptor.SetBool"/>
    /// </summary>
    public void SetBool(object dataHolder, bool value)
    {
      Set(dataHolder, value);
    }

    #endregion
  }

  #endregion
}
