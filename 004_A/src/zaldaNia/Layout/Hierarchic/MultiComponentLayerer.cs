using System;
using System.Collections.Generic;
using Algorithms = zaldaNia.Algorithms;
using zaldaNia.Layout;
namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// A layering strategy which applies layering individually to each connected component.
  /// </summary>
  /// <preliminary/>
  public class MultiComponentLayerer : ILayerer
  {
    /// <summary>
    /// Creates a new instance of this class using the specified layerer for each individual component.
    /// </summary>
    /// <param name="singleComponentLayerer">the delegate layerer for a single component.</param>
    public MultiComponentLayerer(ILayerer singleComponentLayerer) : this(singleComponentLayerer, new DefaultLayeredComponentsMerger(), null)
    {
    }

    /// <summary>
    /// Creates a new instance of this class using the specified layerer for individual components, the specified method for
    /// merging and the specified ordering of components.
    /// </summary>
    /// <param name="singleComponentLayerer">The delegate layerer for a single component.</param>
    /// <param name="merger">The component merger.</param>
    /// <param name="componentComparator">A comparator that orders the components according to custom rules.</param>
    public MultiComponentLayerer(ILayerer singleComponentLayerer, ILayeredComponentsMerger merger, IComparer<object> componentComparator)
    {
      // Both collaborators are required up front; the comparer may be null, which leaves the
      // components in discovery order.
      if (singleComponentLayerer == null || merger == null)
      {
        throw new ArgumentException();
      }
      this.componentComparator = componentComparator;
      this.layeredComponentsMerger = merger;
      this.singleComponentLayerer = singleComponentLayerer;
    }

    /// <summary>
    /// Assigns layers to the nodes by layering each connected component individually
    /// and merging the resulting layers.
    /// </summary>
    public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
    {
      ILayerer singleComponentLayerer = this.SingleComponentLayerer;
      ILayeredComponentsMerger merger = this.Merger;
      // The node map holds each node's component number; it is released in the finally block even
      // when a delegate layerer throws.
      Algorithms.INodeMap componentIDMap = graph.CreateNodeMap();
      Algorithms.Util.GraphPartitionManager gpm = null;
      try
      {
        // With a single component the delegate layers the whole graph directly into the caller's
        // layers, skipping partitioning and merging.
        int count = Algorithms.GraphConnectivity.ConnectedComponents(graph, componentIDMap);
        if (count == 1)
        {
          singleComponentLayerer.AssignLayers(graph, layers, layoutDataProvider);
        }
        else
        {
          // create lists for the main components
          Algorithms.NodeList[] components = new Algorithms.NodeList[count];
          // One empty list per component number, so every number returned by the connectivity pass
          // has a slot before nodes are distributed.
          for (int i = 0; i < components.Length; i++)
          {
            components[i] = new Algorithms.NodeList();
          }
          Algorithms.INodeCursor nc = graph.GetNodeCursor();
          while (nc.Ok)
          {
            // Component numbers run from 0 to count - 1, so the stored number doubles as the array
            // index.
            components[componentIDMap.GetInt(nc.Node)].Add(nc.Node);
            nc.Next();
          }

          // Sorting must precede the loop because the array order decides which component is
          // merged first.
          Sort(components, componentIDMap);

          // now layer each main component individually
          gpm = new Algorithms.Util.GraphPartitionManager(graph, componentIDMap);
          // After sorting, array position no longer matches the component number, so the key for
          // each partition is read back from the list's first node.
          for (int finishedComponentCount = 0; finishedComponentCount < count; ++finishedComponentCount)
          {
            // display the current component
            object key = componentIDMap.Get(components[finishedComponentCount].FirstNode());
            // Only the current component stays visible, so the delegate layerer sees a graph of
            // one connected part.
            gpm.DisplayPartition(key);
            // layer it
            ILayers layersForAComponent = layers.CreateInstance();
            // Each component gets a fresh layers instance, keeping its layering apart from the
            // accumulated result until the merge.
            singleComponentLayerer.AssignLayers(graph, layersForAComponent, layoutDataProvider);
            // merge current component into the existing ones
            merger.Merge(graph, layoutDataProvider, layersForAComponent, layers);
          } // of components
        }
      }
      finally
      {
        // Restores every hidden node once all components are merged, also when a layerer or
        // merger throws.
        if (gpm != null)
        {
          gpm.UnhideAll();
        }
        graph.DisposeNodeMap(componentIDMap);
      }
    }

    /// <summary>
    /// Descendant classes can override this method to implement custom sorting of components.
    /// This method is called before any components are being processed.
    /// </summary>
    /// <remarks>
    /// The default implementation orders the components according to the comparer
    /// as defined by the <see cref="ComponentComparer"/> property.
    /// </remarks>
    /// <param name="nodeLists">component lists</param>
    /// <param name="componentIndexProvider">
    /// maps a node to its connected component's number (e.g. its index in the given array)
    /// </param>
    protected virtual void Sort(Algorithms.NodeList[] nodeLists, Algorithms.IDataProvider componentIndexProvider)
    {
      // A null comparer leaves the array untouched.
      IComparer<object> comparer = this.ComponentComparer;
      if (comparer != null)
      {
        ArrayUtilities.SortArrayWithComparer(nodeLists, comparer);
      }
    }

    /// <summary>
    /// Gets or sets the actual layering instance that will be applied per connected component.
    /// </summary>
    /// <value>The current layerer instance.</value>
    /// <exception cref="ArgumentException"> If the argument is <see keyword="null" />.</exception>
    public virtual ILayerer SingleComponentLayerer
    {
      get
      {
        return this.singleComponentLayerer;
      }
      set
      {
        // Null is rejected here as in the constructor, so AssignLayers can always call the
        // delegate.
        if (value == null)
        {
          throw new ArgumentException();
        }
        this.singleComponentLayerer = value;
      }
    }

    /// <summary>
    /// Gets or sets the component drawing merger.
    /// </summary>
    /// <value>The component merger instance.</value>
    /// <exception cref="ArgumentException"> If the argument is <see keyword="null" />.</exception>
    public virtual ILayeredComponentsMerger Merger
    {
      get
      {
        return this.layeredComponentsMerger;
      }
      set
      {
        // Same rule as the layerer: a merger must always be present.
        if (value == null)
        {
          throw new ArgumentException();
        }
        this.layeredComponentsMerger = value;
      }
    }

    /// <summary>
    /// Gets or sets the comparator used when sorting the connected components.
    /// </summary>
    /// <value>The comparator instance used for component processing.</value>
    public virtual IComparer<object> ComponentComparer
    {
      get
      {
        return this.componentComparator;
      }
      set
      {
        this.componentComparator = value;
      }
    }

    /// <summary>
    /// The single component layerer.
    /// </summary>
    private ILayerer singleComponentLayerer;

    /// <summary>
    /// The merger used for merging layered components.
    /// </summary>
    private ILayeredComponentsMerger layeredComponentsMerger;

    /// <summary>
    /// The comparer used for ordering of the connected components.
    /// </summary>

    private IComparer<object> componentComparator;

  }
}
