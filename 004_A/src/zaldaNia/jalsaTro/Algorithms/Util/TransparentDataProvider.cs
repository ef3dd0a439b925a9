using System;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// This provider is an accessor with default values.
  /// <para>
  /// Values are taken from the source provider; if it yields <code>null</code>,
  /// the default provider is asked.
  /// </para>
  /// </summary>
  public class TransparentDataProvider : DataProvider
  {

    private DataProvider src;
    private Object keyMemory;
    private Graph tdp_graph;
    private DataProvider target;
    private DataMap dataMap;

    /// <summary>
    /// Wraps a source provider that uses the given default values.
    /// </summary>
    public TransparentDataProvider(DataProvider r, DataProvider d)
    {
      target = d;
      src = r;
      // The data map view exists only when the source can accept writes.
      CreateDataMap(r);
    }

    /// <summary>
    /// Wraps a source provider and registers it in the given graph for the given key.
    /// The provider previously registered for this key serves as default.
    /// </summary>
    public TransparentDataProvider(DataProvider r, Graph graph, Object key)
    {
      src = r;
      Wrap(graph, key);
      CreateDataMap(r);
    }

    /// <summary>
    /// Returns a data map view of this provider.
    /// This is only available if the source provider is a <see cref="DataAcceptor"/>.
    /// </summary>
    public virtual DataMap Map
    {
      get
      {
        if (dataMap == null)
        {
          throw new InvalidOperationException("wrapper must be of type DataAcceptor");
        }
        return dataMap;
      }
    }

    private void CreateDataMap(DataProvider r)
    {
      if (r is DataAcceptor)
      {
        // The wrapper reads the owner's fields on every call, so later changes to target or src
        // are seen.
        dataMap = new DataMapWrapper(this);
      }
    }

    /// <summary>
    /// Creates a transparent data provider whose source is a new edge map of the graph.
    /// This is a convenience method.
    /// </summary>
    public static TransparentDataProvider CreateForEdges(Graph graph, Object key)
    {
      return new TransparentDataProvider(graph.CreateEdgeMap(), graph, key);
    }

    /// <summary>
    /// Creates a transparent data provider whose source is a new node map of the graph.
    /// This is a convenience method.
    /// </summary>
    public static TransparentDataProvider CreateForNodes(Graph graph, Object key)
    {
      return new TransparentDataProvider(graph.CreateNodeMap(), graph, key);
    }

    /// <summary>
    /// Registers this provider in the graph for the given key.
    /// The provider previously registered for the key serves as default.
    /// If there was none, the source provider is registered directly.
    /// </summary>
    /// <param name="g">the graph in which to operate
    /// </param>
    /// <param name="key">the key to associate with the transparent provider
    /// </param>
    public virtual void Wrap(Graph g, Object key)
    {
      if (key == null)
      {
        throw new ArgumentException("Key must be non-null!");
      }
      // Must be read before the key is replaced below; this becomes the fallback.
      target = g.GetDataProvider(key);
      keyMemory = key;
      tdp_graph = g;
      if (target != null)
      {
        // The old provider is removed first, then this one is added under the same key.
        g.RemoveDataProvider(key);
        g.AddDataProvider(key, this);
      }
      else
      {
        // With no previous provider, the plain source is registered, not this wrapper, so fallback
        // lookup through the graph never happens.
        g.AddDataProvider(key, src);
      }
    }

    /// <summary>
    /// Restores the provider that was registered for the key before wrapping.
    /// </summary>
    public virtual void Unwrap()
    {
      if (keyMemory == null)
      {
        throw new InvalidOperationException("Provider must have been wrapped previously!");
      }
      // Whatever is registered now is removed, even if it is not this provider.
      DataProvider current = tdp_graph.GetDataProvider(keyMemory);
      if (current != null)
      {
        tdp_graph.RemoveDataProvider(keyMemory);
      }
      // If nothing was registered before wrapping, the key is left empty.
      if (target != null)
      {
        tdp_graph.AddDataProvider(keyMemory, target);
      }
    }

    public virtual object Get(object forKey)
    {
      // A non-null source value wins; only null falls through to the fallback.
      object value = src.Get(forKey);
      if (value != null)
      {
        return value;
      }
      if (target == null)
      {
        return null;
      }
      return target.Get(forKey);
    }

    public virtual bool GetBool(object forKey)
    {
      throw new NotSupportedException("Object supported only!");
    }

    public virtual double GetDouble(object forKey)
    {
      throw new NotSupportedException("Object supported only!");
    }

    public virtual int GetInt(object forKey)
    {
      throw new NotSupportedException("Object supported only!");
    }

    /// <summary>
    /// Returns the provider that supplies the default values.
    /// </summary>
    public virtual DataProvider Fallback
    {
      get { return target; }
    }

    /// <summary>
    /// Returns the source provider.
    /// </summary>
    public virtual DataProvider Source
    {
      get { return src; }
    }

    /// <summary>
    /// Unwraps this provider and disposes its source if it is a node or edge map of the graph.
    /// Subsequent calls to this provider's methods are not well-defined.
    /// </summary>
    public virtual void dispose()
    {
      // Throws if the provider was never wrapped, because Unwrap needs the stored key.
      Unwrap();
      if (src is NodeMap)
      {
        tdp_graph.DisposeNodeMap((NodeMap) src);
      }
      if (src is EdgeMap)
      {
        tdp_graph.DisposeEdgeMap((EdgeMap) src);
      }
      src = null;
      target = null;
      tdp_graph = null;
    }

    private sealed class DataMapWrapper : DataMap
    {
      private readonly TransparentDataProvider owner;

      public DataMapWrapper(TransparentDataProvider owner)
      {
        this.owner = owner;
      }

      public object Get(object key)
      {
        // Reads like Get on the owner: the source first, the fallback only when the source
        // yields null.
        return owner.Get(key);
      }

      public int GetInt(object key)
      {
        throw new InvalidOperationException("Only get(Object) may be used");
      }

      public double GetDouble(object key)
      {
        throw new InvalidOperationException("Only get(Object) may be used");
      }

      public bool GetBool(object key)
      {
        throw new InvalidOperationException("Only get(Object) may be used");
      }

      public void Set(object key, object value)
      {
        ((DataAcceptor) owner.src).Set(key, value);
      }

      public void SetInt(object key, int value)
      {
        throw new InvalidOperationException("Only set(Object) may be used");
      }

      public void SetDouble(object key, double value)
      {
        throw new InvalidOperationException("Only set(Object) may be used");
      }

      public void SetBool(object key, bool value)
      {
        throw new InvalidOperationException("Only set(Object) may be used");
      }
    }
  }
}
