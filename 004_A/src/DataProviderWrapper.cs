using System;
using zaldaNia.Algorithms;

/// <summary>
/// Supplementary class that wraps the
/// <see cref="IDataProvider">DataProvider</see> that was previously
/// registered with a graph under a given key.
/// <para>
/// When this DataProviderWrapper instance is queried to
/// map a key to a value, it will first query its wrapped
/// provider. Only if that yields null, the previously
/// registered provider is queried.
/// </para>
/// </summary>
class DataProviderWrapper : IDataProvider
{
    /// <summary>
    /// Set only by Attach or the two-argument constructor; Detach and Dispose put this provider
    /// back under the key when it is not null.
    /// </summary>
    private IDataProvider previousProvider;
    /// <summary>
    /// Null until Attach runs, so Detach uses a null key to reject a wrapper that was never
    /// attached.
    /// </summary>
    private System.Object key;
    private Graph graph;
    private IDataProvider wrappedProvider;
    private IDataMap dataMap;

    /// <summary>
    /// Class constructor providing the wrapped and the previous
    /// DataProvider instances. The wrapped provider is consulted
    /// first, and only if it finds nothing, the previous one.
    /// </summary>
    /// <param name="wrapped">The wrapped DataProvider instance</param>
    /// <param name="previous">The previous DataProvider instance, or null</param>
    public DataProviderWrapper(IDataProvider wrapped, IDataProvider previous)
    {
        // This constructor never touches a graph, so key and graph stay null and Detach or Dispose
        // will throw until Attach is called.
        this.previousProvider = previous;
        this.wrappedProvider = wrapped;
        InitDataMap(wrapped);
    }

    /// <summary>
    /// Class constructor providing the wrapped DataProvider instance
    /// and the graph and key under which it is registered.
    /// </summary>
    /// <param name="wrapped">The wrapped DataProvider instance</param>
    /// <param name="graph">The Graph instance with which to associate the DataProvider</param>
    /// <param name="key">The key under which the DataProvider is registered at the Graph instance</param>
    public DataProviderWrapper(IDataProvider wrapped, Graph graph, System.Object key)
    {
        this.wrappedProvider = wrapped;
        // Attach runs before InitDataMap, so the graph can already query this wrapper while the
        // data map view is still unset.
        Attach(graph, key);
        InitDataMap(wrapped);
    }

    /// <summary>
    /// Retrieves the data map view of this wrapper (if and only if the wrapped provider is a DataAcceptor), or throws an exception.
    /// </summary>
    /// <exception cref="T:System.InvalidOperationException">wrapper must be of type DataAcceptor</exception>
    public virtual IDataMap DataMap
    {
        get
        {
            if (this.dataMap == null)
            {
                throw new System.InvalidOperationException("wrapper must be of type DataAcceptor");
            }
            return this.dataMap;
        }
    }

    private void InitDataMap(IDataProvider provider)
    {
        if (provider is IDataAcceptor)
        {
            // The view exists only when the wrapped provider accepts writes, so the DataMap getter
            // throws for read-only wrapped providers.
            this.dataMap = new WrapperDataMap(this);
        }
    }

    /// <summary>
    /// Create a Wrapper instance for Edge Map replacement.
    /// </summary>
    public static DataProviderWrapper CreateForEdges(Graph graph, System.Object key)
    {
        return new DataProviderWrapper(graph.CreateEdgeMap(), graph, key);
    }

    /// <summary>
    /// Create a Wrapper instance for Node Map replacement.
    /// </summary>
    public static DataProviderWrapper CreateForNodes(Graph graph, System.Object key)
    {
        return new DataProviderWrapper(graph.CreateNodeMap(), graph, key);
    }

    /// <summary>
    /// Registers this wrapper with the given Graph using the given key.
    /// If there was no provider registered before, the wrapped provider
    /// is registered directly.
    /// </summary>
    /// <param name="graph">The graph with which to associate the DataProvider</param>
    /// <param name="key">The key with which to associate the DataProvider</param>
    public virtual void Attach(Graph graph, System.Object key)
    {
        if (key == null)
        {
            throw new System.ArgumentException("Key must be non-null!");
        }

        // The current provider is read before anything is registered, so the wrapper chains to
        // whatever held the key at attach time.
        this.previousProvider = graph.GetDataProvider(key);
        this.key = key;
        this.graph = graph;

        // With no earlier provider there is nothing to fall back to, so the wrapped provider is
        // registered itself and this wrapper stays out of the graph.
        if (this.previousProvider != null)
        {
            // The old entry is removed before this wrapper is added under the same key.
            graph.RemoveDataProvider(key);
            graph.AddDataProvider(key, this);
        }
        else
        {
            graph.AddDataProvider(key, this.wrappedProvider);
        }
    }

    /// <summary>
    /// Restores the old mapping.
    /// </summary>
    public virtual void Detach()
    {
        if (this.key == null)
        {
            throw new System.InvalidOperationException("Provider must have been wrapped previously!");
        }
        // Whatever is registered under the key is removed, even if another provider replaced this
        // wrapper in the meantime.
        if (this.graph.GetDataProvider(this.key) != null)
        {
            this.graph.RemoveDataProvider(this.key);
        }
        // When nothing was registered before, the key is left empty, just as it was before Attach.
        if (this.previousProvider != null)
        {
            this.graph.AddDataProvider(this.key, this.previousProvider);
        }
    }

    /// <inheritdoc/>
    public virtual System.Object Get(System.Object dataHolder)
    {
        // The wrapped provider wins; a stored null counts as missing and lets the previous
        // provider answer.
        System.Object obj = this.wrappedProvider.Get(dataHolder);
        if (obj != null)
        {
            return obj;
        }
        if (this.previousProvider != null)
        {
            return this.previousProvider.Get(dataHolder);
        }
        return null;
    }


    /// <inheritdoc/>
    public virtual bool GetBool(System.Object dataHolder)
    {
        throw new System.NotSupportedException("Object supported only!");
    }


    /// <inheritdoc/>
    public virtual double GetDouble(System.Object dataHolder)
    {
        throw new System.NotSupportedException("Object supported only!");
    }


    /// <inheritdoc/>
    public virtual int GetInt(System.Object dataHolder)
    {
        throw new System.NotSupportedException("Object supported only!");
    }

    /// <summary>
    /// Retrieves the previously registered data provider.
    /// </summary>
    /// <returns>the previous data provider</returns>
    public virtual IDataProvider PreviousProvider
    {
        get
        {
            return this.previousProvider;
        }
    }

    /// <summary>
    /// Retrieves the wrapped data provider.
    /// </summary>
    /// <returns>the wrapped data provider</returns>
    public virtual IDataProvider WrappedProvider
    {
        get
        {
            return this.wrappedProvider;
        }
    }

    /// <summary>
    /// Dispose this instance.
    /// <para>
    /// This restores the previous provider as if <see cref="Detach"/> was called
    /// and disposes the wrapped provider if it is a node or edge map of the graph.
    /// Afterwards this instance is unusable.
    /// </para>
    /// </summary>
    public virtual void Dispose()
    {
        // Detach runs first so the graph no longer points at the wrapped map when that map is
        // disposed.
        Detach();
        // Maps that were not created from the graph are left to their owner.
        if (this.wrappedProvider is INodeMap)
        {
            this.graph.DisposeNodeMap((INodeMap)this.wrappedProvider);
        }
        if (this.wrappedProvider is IEdgeMap)
        {
            this.graph.DisposeEdgeMap((IEdgeMap)this.wrappedProvider);
        }
        this.wrappedProvider = null;
        this.previousProvider = null;
        this.graph = null;
    }

    /// <summary>
    /// Reads here go through the wrapper's own Get (wrapped provider first, previous one
    /// second), while writes go only to the wrapped provider.
    /// </summary>
    private sealed class WrapperDataMap : IDataMap, IDataProvider, IDataAcceptor
    {
        private readonly DataProviderWrapper wrapper;

        public WrapperDataMap(DataProviderWrapper wrapper)
        {
            this.wrapper = wrapper;
        }

        public System.Object Get(System.Object dataHolder)
        {
            // The field is read on every call, so a later Attach that changes the previous
            // provider also changes this view.
            return wrapper.Get(dataHolder);
        }

        public int GetInt(System.Object dataHolder)
        {
            throw new System.InvalidOperationException("Only get(Object) may be used");
        }

        public double GetDouble(System.Object dataHolder)
        {
            throw new System.InvalidOperationException("Only get(Object) may be used");
        }

        public bool GetBool(System.Object dataHolder)
        {
            throw new System.InvalidOperationException("Only get(Object) may be used");
        }

        public void Set(System.Object dataHolder, System.Object value)
        {
            ((IDataAcceptor)wrapper.wrappedProvider).Set(dataHolder, value);
        }

        public void SetInt(System.Object dataHolder, int value)
        {
            throw new System.InvalidOperationException("Only set(Object) may be used");
        }

        public void SetDouble(System.Object dataHolder, double value)
        {
            throw new System.InvalidOperationException("Only set(Object) may be used");
        }

        public void SetBool(System.Object dataHolder, bool value)
        {
            throw new System.InvalidOperationException("Only set(Object) may be used");
        }
    }
}
