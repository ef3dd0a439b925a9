using System;

  
namespace A
{

  /// <summary>
  /// Manages the keys of node and edge maps. Each map gets a key that is an
  /// index into the data arrays of the graph's items; keys of disposed maps are reused.
  /// </summary>
  internal class OSS
  {
    internal int sz;
    internal int granularity;
    internal IES free;
    internal IES used;

    private OSS()
    { }

//    <summary> Create a manager that allocates arrays.
//    </summary>
    internal OSS(int numNodes) : this(numNodes, 3)
    {}

//    <summary> Create a manager that allocates arrays.
//              Arrays grow by the given step.
//    </summary>
    internal OSS(int numNodes, int nodeGranularity)
    {
      this.sz = numNodes;
      this.granularity = nodeGranularity;

      // put all integers in [0, (sz - 1)] in the reusable pool
      free = new IES();
      // Pushed in descending order, so keys are handed out from the end of the pool, lowest first.
      // For example, sz 3 gives a pool of 2, 1, 0, and 0 is taken first.
      for (int i = sz - 1; i >= 0; i--)
      {
        free.M(i);
      }
      used = new IES();
    }

//    <summary> Get a free key, enlarging the arrays if needed.
//    </summary>
    private int acquire(ASS graph)
    {
      // With an empty pool, every item's array grows by granularity and the old size becomes the
      // new key. The loop stops above sz, so that key never enters the pool. For example, sz 3 and
      // granularity 3 give arrays of 6, key 3, and a pool of 5, 4.
      if (free.G)
      {
        int num = sz;
        expand(graph, sz, sz + granularity);
        for (int i = sz + granularity - 1; i > sz; i--)
          free.M(i);
        this.sz += granularity;
        return num;
      }
      else
      {
        return MAC.P((IConvertible)free.CS(free.Count - 1)); //key
      }
    }

    internal virtual IEE nodeMap(ASS graph, string name)
    {
      int key = acquire(graph);
      IEE map = new ECS(key, name, this);
      used.M(map); // register
      // Clears the slot on every item, so a reused key never shows the data of the map that had it
      // before.
      contract(graph, key);
      // node map has been created
      return map;
    }
    internal virtual XBE edgeMap(ASS graph, string name)
    {
      int key = acquire(graph);
      XBE map = new MBS(key, name, this);
      used.M(map); // register
      contract(graph, key);
      // edge map has been created
      return map;
    }

//    <summary> Enlarge arrays.
//    </summary>
    internal virtual void  expand(ASS graph, int oldSize, int newSize)
    {
      for (KBE n = graph.head(); n != null; n = graph.next(n))
      {
        System.Object[] newArray = new System.Object[newSize];
        // Each item array must hold at least oldSize entries.
        Array.Copy((Array)n.L, 0, newArray, 0, oldSize);
        n.L = newArray;
      }
    }
    internal virtual void  extend(KBE item, int oldSize, int newSize)
    {
      System.Object[] newArray = new System.Object[newSize];
      Array.Copy((Array)item.L, 0, newArray, 0, oldSize);
      item.L = newArray;
    }
//    <summary> Clear index in arrays.
//    </summary>
    internal virtual void  contract(ASS graph, int key)
    {
      for (KBE n = graph.head(); n != null; n = graph.next(n))
      {
        n.L[key] = null;
      }
    }

    //Mark a map as disposed by this manager.
    internal virtual void dispose(IEE map, ASS graph)
    {
      if (map != null)
      {
        ECS myMap = (map as ECS);
        if (myMap != null)
        {
          // A map from another manager would free a key that belongs to another graph.
          if (!ReferenceEquals(myMap.V, this))
          {
            throw new System.ArgumentException("Map does not belong to this graph!");
          }
          if (myMap.K())
          {
            throw new System.InvalidOperationException("Map has been already disposed !");
          }

          myMap.R();
          int key = myMap.xi;

          // A key is pooled only once, so a duplicate key is never handed out twice.
          if(!free.Contains(key))
          {
            contract(graph, key);
            free.M(key);
            // add key to pool for reuse
            used.Remove(map);
          }
        }
      }
    }
    //Mark a map as disposed by this manager.
    internal virtual void dispose(XBE map, ASS graph)
    {
      if (map != null)
      {
        MBS myMap = (map as MBS);
        if (myMap != null)
        {
          if (!ReferenceEquals(myMap.V, this))
          {
            throw new System.ArgumentException("Map does not belong to this graph!");
          }
          if (myMap.K())
          {
            throw new System.InvalidOperationException("Map has been already disposed !");
          }

          myMap.R();
          int key = myMap.uf;

          if(!free.Contains(key))
          {
            contract(graph, key);
            free.M(key);
            // add key to pool for reuse
            used.Remove(map);
          }
        }
      }
    }

    internal virtual IEE[] nodeMaps()
    {
      IEE[] mapList = new IEE[used.Count];
      for (int i=0; i < used.Count; i++)
      {
        mapList[i] = (ECS) used.NS(i);
      }
      return mapList;
    }
    internal virtual XBE[] edgeMaps()
    {
      XBE[] mapList = new XBE[used.Count];
      for (int i=0; i < used.Count; i++)
      {
        mapList[i] = (MBS) used.NS(i);
      }

      return mapList;
    }

//    <summary> Copy map data for node - useful for node duplication
//              or graph copying.
//    </summary>
    internal virtual void  copy(KSE n, KSE nn)
    {
      for (int i = 0; i < used.Count; i++)
      {
        int key = ((ECS) used.NS(i)).xi;
        ((KBE)nn).L[key] = ((KBE)n).L[key];
      }
    }

//    <summary> Copy map data for edge - useful for edge duplication
//              or graph copying.
//    </summary>
    internal virtual void  copy(ABE e, ABE ne)
    {
      for (int i = 0; i < used.Count; i++)
      {
        int key = ((MBS) used.NS(i)).uf;
        ((KBE)ne).L[key] = ((KBE)e).L[key];
      }
    }

    internal virtual OSS deepClone()
    {
      // Gets the same keys in use and in the pool, through cloned lists.
      OSS that = new OSS();

      that.sz = sz;
      that.granularity = granularity;

      that.used = (IES)used.Clone();
      that.free = (IES)free.Clone();
      return that;
    }
  }

} // namespace A
