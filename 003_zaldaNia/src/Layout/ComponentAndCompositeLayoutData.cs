namespace zaldaNia.Layout
{
  using zaldaNia.Algorithms;
  using zaldaNia.Annotations;
  using zaldaNia.Graph;

  using Generic = System.Collections.Generic;

  #region —  class ComponentLayoutData  —

  /// <summary>
  /// Provider of data for component based layout algorithms
  /// </summary>
  /// <seealso cref="zaldaNia.Layout.ComponentLayout"/>
  public class ComponentLayoutData : LayoutData
  {
    private ItemCollection<INode> affectedComponents;
    private ItemMapping<INode, System.IComparable> componentIds;
    private ItemMapping<INode, NodeHalo> nodeHalos;
    private AbortHandler abortHandler;

    /// <summary>
    /// Provide a collection of special items which represent components that should be laid out
    /// </summary>
    [NotNull]
    public ItemCollection<INode> AffectedComponents
    {
      get { return affectedComponents ?? (affectedComponents = new ItemCollection<INode>()); }
      set { affectedComponents = value; }
    }

    /// <summary>
    /// A provider for custom component ids.
    /// </summary>
    /// <remarks>
    /// A component id is the same value for all nodes within a
    /// component. The id can either be provided by an <see cref="ItemMapping{INode,T}.Mapper"/>
    /// instance or by a <see cref="MapperDelegate{INode,T}"/> directly.
    /// </remarks>
    [NotNull]
    public ItemMapping<INode, System.IComparable> ComponentIds
    {
      get { return componentIds ?? (componentIds = new ItemMapping<INode, System.IComparable>()); }
      set { componentIds = value; }
    }

    /// <summary>
    /// A provider of node halo instances which describe a the 'protection area' around the node.
    /// </summary>
    /// <remarks>A <see cref="NodeHalo"/> instance can either be assigned to all nodes simultaneously
    /// as a constant value or it can supplied individually by an <see cref="ItemMapping{INode,T}.Mapper"/>
    /// instance or by a <see cref="MapperDelegate{INode,T}"/>.
    /// </remarks>
    [NotNull]
    public ItemMapping<INode, NodeHalo> NodeHalos
    {
      get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
      set { nodeHalos = value; }
    }

    /// <summary>
    /// Provide an abort handler that will be called whenever the layout algorithm
    /// should be aborted.
    /// <see cref="AbortHandler.AbortHandlerDpKey"/>
    /// </summary>
    [CanBeNull]
    public AbortHandler AbortHandler
    {
      get { return abortHandler ?? (abortHandler = new AbortHandler()); }
      set { abortHandler = value; }
    }

    /// <summary>
    /// <see cref="LayoutData.Apply"/>
    /// </summary>
    protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
    {
      // Fields are read directly so that mappings never touched through their getters register no
      // provider.
      SetupItemMapping(adapter, layout, ComponentLayout.AffectedComponentsDpKey, affectedComponents);
      SetupItemMapping(adapter, layout, ComponentLayout.ComponentIdDpKey, componentIds);
      SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
      // The abort handler getter creates a default instance on access, but Apply reads the field,
      // so a handler is registered only if one was set or the getter was read.
      SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler);
    }
  }

  #endregion

  #region —  class CompositeLayoutData  —

  /// <summary>
  ///	Layout data that is a composite of an array of other <see cref="LayoutData"/>
  /// </summary>
  public class CompositeLayoutData : LayoutData
  {
    private Generic.ICollection<LayoutData> items;

    /// <summary>
    /// Create a new <see cref="LayoutData"/> instance that will apply all given items.
    /// </summary>
    public CompositeLayoutData([NotNull] params LayoutData[] items)
    {
      if (items == null) throw new System.ArgumentNullException("items");
      // The array is copied, so later changes to the passed array are not seen.
      this.items = new Generic.List<LayoutData>(items);
    }

    /// <summary>
    /// Provides the sub layout data instances.
    /// </summary>
    /// <remarks>
    /// One can also add additional layout data instances to this collection.
    /// </remarks>
    [NotNull]
    public Generic.ICollection<LayoutData> Items
    {
      get { return items ?? (items = new Generic.List<LayoutData>()); }
      set { items = value; }
    }

    /// <summary>
    /// <see cref="LayoutData.Apply"/>
    /// </summary>
    protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
    {
      // Items are applied in order; a later item that registers a provider under the same key as
      // an earlier one may replace it, depending on AddDataProvider.
      if (items != null)
        foreach (var data in items)
          data.Apply(adapter, layout, layoutGraph);
    }
  }

  #endregion

}
