using System;

namespace A
{
    /// <summary>
    /// Creates copies of graphs using an exchangeable copy factory.
    /// </summary>
    public class GraphCopier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphCopier"/> class.
        /// </summary>
        public GraphCopier()
        {
            // With no factory given, copies are made by a WRR instance until CopyFactory is set.
            factory = new WRR();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphCopier"/> class using the specified factory instance.
        /// </summary>
        /// <param name="copyFactory">The factory that performs the copy operations.</param>
        public GraphCopier(IGraphCopyFactory copyFactory)
        {
            // A null factory is rejected here, so every copy operation can call the factory
            // without a null check.
            if (copyFactory == null)
                throw new ArgumentNullException("copyFactory");
            factory = copyFactory;
        }

        /// <summary>
        /// Gets or sets the indication whether the copy operation will copy the node maps of the graph.
        /// </summary>
        /// <returns>The indication whether node maps will be copied.</returns>
        public virtual bool CopyNodeMaps
        {
            get { return copyNodeMaps; }
            set { copyNodeMaps = value; }
        }

        /// <summary>
        /// Gets or sets the indication whether the copy operation will copy the edge maps of the graph.
        /// </summary>
        /// <returns>The indication whether edge maps will be copied.</returns>
        public virtual bool CopyEdgeMaps
        {
            get { return copyEdgeMaps; }
            set { copyEdgeMaps = value; }
        }

        /// <summary>
        /// Gets or sets the indication whether the copy operation will copy the data providers registered with the graph.
        /// </summary>
        /// <returns>The indication whether data providers will be copied.</returns>
        public virtual bool CopyDataProviders
        {
            get { return copyDataProviders; }
            set { copyDataProviders = value; }
        }

    // The factory to use, initially a WRR instance.
    private IGraphCopyFactory factory;
    // Whether to copy data providers.
    private bool copyDataProviders;
    // Whether to copy node maps.
    private bool copyNodeMaps;
    // Whether to copy edge maps.
    private bool copyEdgeMaps;

    /// <summary>
	/// Creates a copy of the given graph in the given target graph.
	/// </summary>
	/// <param name="source">The graph to copy.</param>
	/// <param name="target">The graph that will hold the copy.</param>
	/// <returns>The copied nodes.</returns>
	public virtual TAR Copy(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target) 
	{
		// Copies every node of the source, since the cursor comes from CreateNodeCursor, which
		// subclasses may narrow.
		return Copy(source, CreateNodeCursor(source), target);
	}
	
	/// <summary>
	/// Creates a copy of the given graph.
	/// </summary>
	/// <param name="source">The graph to copy.</param>
	/// <returns>The copy of the given graph.</returns>
	public virtual zaldaNia.jalsaTro.Algorithms.Graph Copy(zaldaNia.jalsaTro.Algorithms.Graph source) 
	{
		// Copies every node of the source into a new graph created by the factory.
		return Copy(source, CreateNodeCursor(source));
	}

	/// <summary>
	/// Creates a copy of the given nodes of the source graph and of the edges between them.
	/// </summary>
	/// <param name="source">The graph to copy.</param>
	/// <param name="nodes">The nodes of the source graph that will be copied.</param>
	/// <returns>The copy of the graph</returns>
	/// <remarks>This overload creates a new graph instance as copy.</remarks>
	public virtual zaldaNia.jalsaTro.Algorithms.Graph Copy(zaldaNia.jalsaTro.Algorithms.Graph source, IRR nodes)
	{
        // The decorated factory is built per call, so flag changes made between copies take effect
        // on the next copy without touching the stored factory.
        IGraphCopyFactory factory = CreateInuseFactory(this.factory, source);
        // The target graph comes from the decorated factory, which passes the request on to the
        // innermost factory.
        zaldaNia.jalsaTro.Algorithms.Graph copy = CreateTargetGraph(factory, source);
        // A null edge cursor means all edges of the source are considered; only those whose two
        // end nodes were copied are created.
        CopyGraphInternal(factory, source, nodes, null, copy);
        return copy;
	}

	/// <summary>
	/// Gets or sets the factory instance to create graph copies.
	/// </summary>
	/// <returns>The current factory instance.</returns>
    public virtual IGraphCopyFactory CopyFactory
    {
      get { return factory; }
      set
      {
        // Same rule as the constructor: the stored factory is never null.
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        factory = value;
      }
    }

    /// <summary>
    /// Creates a target graph for the copy algorithm.
    /// </summary>
    /// <param name="factory">The factory that may be used to create the graph.</param>
    /// <param name="source">The original graph.</param>
    /// <returns>A graph to be used as copy.</returns>
    protected virtual zaldaNia.jalsaTro.Algorithms.Graph CreateTargetGraph(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph source)
    {
      return factory.CreateTargetGraph();
    }

    /// <summary>
    /// Wraps the factory in one decorator per enabled option. The last wrap is outermost, so its
    /// InitializeCopyCore runs first and its FinalizeCopyCore runs last.
    /// </summary>
    private IGraphCopyFactory CreateInuseFactory(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph graphToCopy)
    {
      // Node maps are wrapped first and thus sit innermost among the decorators added here.
      if (copyNodeMaps)
      {
        factory = new NodeMapCopyFactory(factory);
      }
      if (copyEdgeMaps)
      {
        factory = new EdgeMapCopyFactory(factory);
      }
      if (copyDataProviders)
      {
        // One decorator per registered data provider key; with no keys, or with the option off, no
        // data provider decorator is added.
        object[] dataProvider = graphToCopy.VR;
        for (int i = 0; i < dataProvider.Length; i++)
        {
          object key = dataProvider[i];
          // Each key gets its own decorator, so three registered keys give three nested
          // ItemDataProviderCopyFactory layers.
          factory = new ItemDataProviderCopyFactory(factory, key);
        }
      }
      return factory;
    }

    /// <summary>
    /// Creates a copy of the given nodes of the source graph and of the edges between them in the given target graph.
    /// </summary>
    /// <param name="source">The graph to copy.</param>
    /// <param name="nodes">The nodes of the source graph that will be copied.</param>
    /// <param name="target">The graph that will hold the copy.</param>
    /// <returns>The copied nodes.</returns>
    public virtual TAR Copy(zaldaNia.jalsaTro.Algorithms.Graph source, IRR nodes, zaldaNia.jalsaTro.Algorithms.Graph target)
    {
      // Copies only the given nodes and the edges between them, since the edge cursor passed on is
      // null.
      return CopyGraphInternal(CreateInuseFactory(factory, source), source, nodes, null, target);
    }

    /// <summary>
    /// Creates a copy of the given nodes and edges of the source graph in the given target graph.
    /// </summary>
    /// <param name="source">The graph to copy.</param>
    /// <param name="nodes">The nodes of the source graph that will be copied.</param>
    /// <param name="edges">The edges of the source graph that will be copied if both of their end nodes are copied.</param>
    /// <param name="target">The graph that will hold the copy.</param>
    /// <returns>The copied nodes.</returns>
    public virtual TAR Copy(zaldaNia.jalsaTro.Algorithms.Graph source, IRR nodes, PXR edges, zaldaNia.jalsaTro.Algorithms.Graph target)
    {
      // Edges in the given cursor are skipped unless both of their end nodes are among the copied
      // nodes.
      return CopyGraphInternal(CreateInuseFactory(factory, source), source, nodes, edges, target);
    }

		/// <summary>
	/// Creates a copy of the given graph in the given target graph.
	/// </summary>
	/// <param name="factory">The factory that performs the copy operations.</param>
	/// <param name="source">The graph to copy.</param>
	/// <param name="nodes">The nodes of the source graph that will be copied.</param>
	/// <param name="edges">The edges of the source graph that will be copied, or <see langword="null"/> for all edges.</param>
	/// <param name="target">The graph that will hold the copy.</param>
	/// <returns>The copied nodes.</returns>
	private TAR CopyGraphInternal(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph source, IRR nodes, PXR edges, zaldaNia.jalsaTro.Algorithms.Graph target) 
	{
    // Decorators register or create their target maps here, so this must run before any node or
    // edge is copied.
    InitializeCopy(factory, source, target);
    TAR copyResult = new TAR();

    // The node map is filled before edges are copied, because each edge looks up the copies of its
    // end nodes in it.
    CTL nodeMap = CreateNodeMap();
    CTL edgeMap = CreateEdgeMap();

    // When copying a graph into itself, the node cursor would otherwise also see the new copies
    // and keep copying them.
    if (object.ReferenceEquals(source, target))
    {
      // iterate over a snapshot, since the copies are added to the same graph
      nodes = new TAR(nodes).EA();
    }
    // The result holds the new nodes in the order in which the cursor visited the original nodes.
    for (; nodes.Q; nodes.P())
    {
      VAR node = nodes.IR;
      VAR newNode = CopyNode(factory, target, node);
      nodeMap.G(node, newNode);
      copyResult.K(newNode);
    }

    // Same snapshot rule as for nodes: the edge cursor is fixed before any edge copy is added to
    // the same graph.
    PXR edgeCursor = edges != null ? edges : CreateEdgeCursor(source);
    if (object.ReferenceEquals(source, target))
    {
      edgeCursor = new YXR(edgeCursor).ZA();
    }
    for (; edgeCursor.Q; edgeCursor.P())
    {
      // find the corresponding nodes
      Edge edge = edgeCursor.UR;
      // Nodes that were not copied have no entry in the node map, so the lookup gives null for
      // them.
      VAR newSource = (VAR)nodeMap.K(edge.Source);
      VAR newTarget = (VAR)nodeMap.K(edge.Target);
      // only edges between copied nodes are copied
      if (newSource == null || newTarget == null)
      {
        continue;
      }
      Edge newEdge = CopyEdge(factory, target, newSource, newTarget, edge);
      // CreateEdgeMap may be overridden to return null; in that case edge copies are not recorded.
      if (edgeMap != null)
      {
        edgeMap.G(edge, newEdge);
      }
    }

    // Runs after all nodes and edges exist, so the factories can read the complete node and edge
    // maps.
    FinalizeCopy(factory, source, target, nodeMap, edgeMap);

    // Only nodes are returned; edge copies can be reached through the edge map passed to
    // FinalizeCopy.
    return copyResult;
	}

    /// <summary>
    /// Prepares the copy operation before nodes and edges are copied.
    /// </summary>
    /// <param name="factory">The factory that performs the copy operations.</param>
    /// <param name="source">The graph to copy.</param>
    /// <param name="target">The graph that will hold the copy.</param>		
    protected virtual void InitializeCopy(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target)
    {
      factory.InitializeCopy(source, target);
    }

    /// <summary>
    /// Finalizes the copy, e.g. using the node and edge maps to set additional properties to the copies.
    /// </summary>
    /// <param name="factory">The factory that performs the copy operations.</param>
    /// <param name="source">The graph to copy.</param>
    /// <param name="target">The graph that will hold the copy.</param>
    /// <param name="nodeMap">A map which associates the original nodes with their copies.</param>
    /// <param name="edgeMap">A map which associates the original edges with their copies.</param>
    protected virtual void FinalizeCopy(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target, CTL nodeMap, CTL edgeMap)
    {
      factory.FinalizeCopy(source, target, nodeMap, edgeMap);
    }

    /// <summary>
    /// Factory method for creating the edge map used during the copy operation.
    /// </summary>
    /// <returns>A map which will associate the original edges with their copies.</returns>
    protected virtual CTL CreateEdgeMap()
    {
      // The edge map maps edges of the source graph to their copies.
      return new OOL();
    }

    /// <summary>
    /// Copies a single edge from the original graph to the target graph
    /// </summary>
    /// <param name="factory">The factory that performs the copy operations.</param>
    /// <param name="target">The graph that will hold the copy.</param>
    /// <param name="newSource">The copy of the edge's original source node.</param>
    /// <param name="newTarget">The copy of the edge's original target node.</param>
    /// <param name="oldEdge">The edge from the original graph.</param>
    /// <returns>The copy of the edge.</returns>
    protected virtual Edge CopyEdge(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph target, VAR newSource, VAR newTarget, Edge oldEdge)
    {
      return factory.CreateEdge(target, newSource, newTarget, oldEdge);
    }

    /// <summary>
    /// Provides the edges of the graph to be copied.
    /// </summary>
    /// <param name="source">The graph to copy.</param>
    /// <returns>A cursor over the edges of the graph.</returns>
    protected virtual PXR CreateEdgeCursor(zaldaNia.jalsaTro.Algorithms.Graph source)
    {
      // All edges of the source; used only when the caller gives no edge cursor.
      return source.GA();
    }

    /// <summary>
    /// Copies a single node from the original graph to the target graph.
    /// </summary>
    /// <param name="factory">The factory that performs the copy operations.</param>
    /// <param name="target">The graph that will hold the copy.</param>
    /// <param name="node">The node from the original graph.</param>
    /// <returns>The copy of the node.</returns>
    protected virtual VAR CopyNode(IGraphCopyFactory factory, zaldaNia.jalsaTro.Algorithms.Graph target, VAR node)
    {
      return factory.CopyNode(target, node);
    }

    /// <summary>
    /// Factory method for creating the node map used during the copy operation.
    /// </summary>
    /// <returns>A map which will associate the original nodes with their copies.</returns>
    protected virtual CTL CreateNodeMap()
    {
      // The node map maps nodes of the source graph to their copies; edges use it to find their
      // new end nodes.
      return new OOL();
    }

    /// <summary>
    /// Provides the nodes of the graph to be copied.
    /// </summary>
    /// <param name="source">The graph to copy.</param>
    /// <returns>A cursor over the nodes of the graph.</returns>
    protected virtual IRR CreateNodeCursor(zaldaNia.jalsaTro.Algorithms.Graph source)
    {
      // All nodes of the source; the one- and two-argument Copy overloads start from this cursor.
      return source.CA();
    }


    /// <summary>
    /// Decorator implementation for <see cref="IGraphCopyFactory"/> instances.
    /// </summary>
    public abstract class GraphCopyFactoryDecorator : IGraphCopyFactory
    {
      /// <summary>
      /// The decorated factory; never null because of the constructor check.
      /// </summary>
      private readonly IGraphCopyFactory factory;
      
      /// <summary>
      /// Creates a new instance which sub classes may use as decorator for another <see cref="IGraphCopyFactory"/>
      /// instance.
      /// </summary>
      /// <param name="factory">Another <see cref="IGraphCopyFactory"/> where this instance is the decorator for.</param>
      protected GraphCopyFactoryDecorator(IGraphCopyFactory factory)
      {
        if (factory == null)
        {
          // The reported name differs from the parameter name "factory".
          throw new ArgumentNullException("delegatingFactory");
        }
        this.factory = factory;
      }


      /// <summary>
      /// Initializes this instance before the copy algorithm.
      /// </summary>
      /// <param name="source">The graph from which the copy is produced.</param>
      /// <param name="target">The graph to copy to.</param>
      public virtual void InitializeCopy(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        // This decorator prepares itself before the inner factory, so outer decorators initialize
        // first.
        InitializeCopyCore(source, target);
        factory.InitializeCopy(source, target);
      }

      /// <summary>
      /// Finalizes this instance after the copy algorithm.
      /// </summary>
      /// <param name="source">The graph from which the copy is produced.</param>
      /// <param name="target">The graph to copy to.</param>
      /// <param name="nodeMap">A map which associates copied nodes with their source.</param>
      /// <param name="edgeMap">A map which associates copied edges with their source.</param>
      public virtual void FinalizeCopy(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target, CTL nodeMap, CTL edgeMap)
      {
        // Order is the reverse of initialization: the inner factory finishes first, then this
        // decorator.
        factory.FinalizeCopy(source, target, nodeMap, edgeMap);
        FinalizeCopyCore(source, target, nodeMap, edgeMap);
      }

      /// <summary>
      /// Creates a copy of nodes using the decorated factory
      /// and delegates the copy of the node's data to <see cref="CopyNodeDataCore"/>.
      /// </summary>
      /// <param name="target">The graph where the node is created.</param>
      /// <param name="source">The node that is to be copied.</param>
      /// <returns>A copy of source node.</returns>
      public virtual VAR CopyNode(zaldaNia.jalsaTro.Algorithms.Graph target, VAR source)
      {
        // The inner factory creates the node and copies its own data before this decorator copies
        // its data.
        VAR copy = factory.CopyNode(target, source);
        // A null source node has no data to copy, but the inner factory still gets the call.
        if (source != null)
        {
          CopyNodeDataCore(source, copy);
        }
        return copy;
      }

      /// <summary>
      /// Factory method that delegates to the decorated factory instance.
      /// </summary>
      /// <returns>The graph created by the decorated factory.</returns>
      public virtual zaldaNia.jalsaTro.Algorithms.Graph CreateTargetGraph()
      {
        return factory.CreateTargetGraph();
      }


      /// <summary>
      /// Callback method for sub classes that will be called from 
      /// <see cref="InitializeCopy"/>.
      /// </summary>
      /// <param name="source">The graph from which the copy is produced.</param>
      /// <param name="target">The graph to copy to.</param>
      protected virtual void InitializeCopyCore(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target)
      {
      }

      /// <summary>
      /// Callback method for sub classes that will be called from 
      /// <see cref="FinalizeCopy"/>.
      /// </summary>
      /// <param name="source">The graph from which the copy is produced.</param>
      /// <param name="target">The graph to copy to.</param>
      /// <param name="nodeMap">A map which associates copied nodes with their source.</param>
      /// <param name="edgeMap">A map which associates copied edges with their source.</param>
      protected virtual void FinalizeCopyCore( zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target, CTL nodeMap, CTL edgeMap)
      {
      }

      /// <summary>
      /// Callback method for sub classes that will be called from 
      /// <see cref="CopyNode"/> to copy the node's data.
      /// </summary>
      /// <param name="source">The node that is to be copied.</param>
      /// <param name="copy">The result of the copy of <code>source</code>.</param>
      protected virtual void CopyNodeDataCore(VAR source, VAR copy)
      {
      }

      /// <summary>
      /// Callback method for sub classes that will be called from 
      /// <see cref="CreateEdge"/> to copy the edge's data.
      /// </summary>
      /// <param name="source">The edge that is to be copied.</param>
      /// <param name="copy">The result of the copy of <code>source</code>.</param>
      protected virtual void CopyEdgeDataCore(Edge source, Edge copy)
      {
      }


      /// <summary>
      /// Creates a copy of the edge using the decorated factory and calls <see cref="CopyEdgeDataCore"/> to copy the edge's data.
      /// </summary>
      /// <param name="target">The target graph where the edge is copied to.</param>
      /// <param name="newSource">The node that is to be used as source node for the copy.</param>
      /// <param name="newTarget">The node that is to be used as target node for the copy.</param>
      /// <param name="source">The edge that is to be copied.</param>
      /// <returns>A copy of the source edge.</returns>
      public virtual Edge CreateEdge(zaldaNia.jalsaTro.Algorithms.Graph target, VAR newSource, VAR newTarget, Edge source)
      {
        // The edge is created by the innermost factory; each decorator then copies its data on the
        // way back out.
        Edge copyResult = factory.CreateEdge(target, newSource, newTarget, source);
        // As with nodes, data is copied only when there is an original edge.
        if (source != null)
        {
          CopyEdgeDataCore(source, copyResult);
        }
        return copyResult;
      }
    }


    /// <summary>
    /// Base class for decorators that copy the data of one data provider key into a provider
    /// registered on the target.
    /// </summary>
    public abstract class DataProviderCopyFactory : GraphCopyFactoryDecorator
    {
      /**
       * The data provider key for our own data provider.
       */
      protected readonly object key;

      /// <summary>
      /// Cached provider for the target; set during initialization and reused for every node or
      /// edge copied.
      /// </summary>
      private HXR map;

      /**
       * Protected constructor.
       * @param target The target factory we are decorating.
       * @param key The data provider key that is used to register the data provider.
       */
      protected DataProviderCopyFactory(IGraphCopyFactory target, object key) : base(target)
      {
        this.key = key;
      }

      protected override void InitializeCopyCore(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        base.InitializeCopyCore(source, target);
        // An existing data map under the key is reused, so copying into a graph that already holds
        // it does not replace the entries stored there.
        object existing = target.IR(this.key);
        this.map = existing as HXR;
        if (this.map == null)
        {
          this.map = CreateDataProvider(target);
          // A new provider is registered under the same key, so the copy exposes its data under
          // the key the source uses (unless it would replace the source's own provider).
          if (existing == null || source != target)
          {
            target.WL(this.key, this.map);
          }
        }
      }

      /**
       * Factory method to create the data provider instance to be used.
       * @param target The target graph the data provider will be used for.
       * @return The newly created data provider.
       */
      protected abstract HXR CreateDataProvider(zaldaNia.jalsaTro.Algorithms.Graph target);

      /**
       * Retrieves the data provider instance previously created by <code>CreateDataProvider</code>.
       * @param target The target graph the data provider is to be retrieved for.
       * @return The data provider for the given target graph.
       */
      protected virtual HXR RetrieveDataProvider(zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        // If no initialization ran, the provider is created on first use but is not registered
        // with the target graph.
        if (this.map == null)
        {
          this.map = CreateDataProvider(target);
        }
        return this.map;
      }
    }

    /**
	  * Decorator class that copies the node data of the data provider with the given key.
	  */
    public class NodeDataProviderCopyFactory : DataProviderCopyFactory
    {
      /**
       * Constructor.
       * 
       * @param factory The factory to use for copying.
       * @param key The key for the data provider.
       */
      public NodeDataProviderCopyFactory( IGraphCopyFactory factory, object key) : base(factory, key)
      {
      }

      /// <summary>
      /// Creates a node map of the target graph.
      /// </summary>
      protected override HXR CreateDataProvider(zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        return target.XL();
      }

      /// <summary>
      /// Copies the value the source node holds under the key, if the source graph has a provider
      /// for that key.
      /// </summary>
      protected override void CopyNodeDataCore(VAR source, VAR copy)
      {
        base.CopyNodeDataCore(source, copy);
        BXR dp = source.D.IR(this.key);
        // Nodes whose graph has no provider under the key get no value.
        if (dp != null)
        {
          // GetData may transform the value; a null result is still stored here, unlike in
          // ItemDataProviderCopyFactory.
          object oldData = GetData(this.key, source, copy, dp.O(source));
          RetrieveDataProvider(copy.D).D(copy, oldData);
        }
      }
      
      /**
        * This method is called after a node has been copied.
        * @param key The key of the data provider.
        * @param source The source node that has been copied.
        * @param target The target node that is the copy.
        * @param copy The data that belongs to the source node.
        * @return The data for the copy.
        */
      protected virtual object GetData(object key, VAR source, VAR target, object copy)
      {
        return copy;
      }
    }


    /**
	 * Decorator class that copies the node maps of the source graph.
	 */
    public class NodeMapCopyFactory : GraphCopyFactoryDecorator
    {
      /**
       * The original node maps
       */
      private KRR[] originalDataProviders;

      /**
       * The new node maps
       */
      private KRR[] newDataProviders;


      /**
       * Constructor.
       * 
       * @param factory The factory to use for copying.
       */
      public NodeMapCopyFactory(IGraphCopyFactory factory) : base(factory)
      {
      }

      /// <summary>
      /// Creates one fresh node map in the target for each node map of the source, matched by array
      /// position.
      /// </summary>
      protected override void InitializeCopyCore( zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target )
      {
        base.InitializeCopyCore(source, target);
        // Only the maps present at initialization are copied; maps added during the copy are
        // ignored.
        this.originalDataProviders = source.SL;
        this.newDataProviders = new KRR[this.originalDataProviders.Length];
        for (int i = 0; i < this.originalDataProviders.Length; ++i)
        {
          this.newDataProviders[i] = target.XL();
        }
      }

      /// <summary>
      /// Value i of the source node goes into the new map i, so both arrays must keep the same
      /// order and length.
      /// </summary>
      protected override void CopyNodeDataCore(VAR source, VAR copy)
      {
        base.CopyNodeDataCore(source, copy);
        for (int i = 0; i < this.originalDataProviders.Length; i++)
        {
          KRR orgDP = this.originalDataProviders[i];
          KRR newDP = this.newDataProviders[i];
          object oldData = GetData(source, copy, orgDP.O(source));
          newDP.D(copy, oldData);
        }
      }
      
      /**
        * This method is called after a node has been copied.
        * @param source The source node that has been copied.
        * @param target The target node that is the copy.
        * @param copy The value that belongs to the source node.
        * @return The value for the copy.
        */
      protected virtual object GetData(VAR source, VAR target, object copy)
      {
        return copy;
      }
    }

    /**
	 * Decorator class that copies the edge maps of the source graph.
	 */
    public class EdgeMapCopyFactory : GraphCopyFactoryDecorator
    {
      /**
       * The original edge maps
       */
      private NXR[] originalDataProviders;

      /**
       * The new edge maps
       */
      private NXR[] newDataProviders;


      /**
       * Constructor.
       * 
       * @param factory The factory to use for copying.
       */
      public EdgeMapCopyFactory(IGraphCopyFactory factory) : base(factory)
      {
      }

      /// <summary>
      /// Edge counterpart of the node map setup: one new edge map per source edge map, matched by
      /// position.
      /// </summary>
      protected override void InitializeCopyCore( zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target )
      {
        base.InitializeCopyCore(source, target);
        this.originalDataProviders = source.UL;
        this.newDataProviders = new NXR[this.originalDataProviders.Length];
        for (int i = 0; i < this.originalDataProviders.Length; ++i)
        {
          this.newDataProviders[i] = target.RL();
        }
      }

      /// <summary>
      /// Value i of the source edge goes into the new edge map i.
      /// </summary>
      protected override void CopyEdgeDataCore(Edge source, Edge copy)
      {
        base.CopyEdgeDataCore(source, copy);
        for (int i = 0; i < this.originalDataProviders.Length; i++)
        {
          NXR orgDP = this.originalDataProviders[i];
          NXR newDP = this.newDataProviders[i];
          object oldData = GetData(source, copy, orgDP.O(source));
          newDP.D(copy, oldData);
        }
      }
      
      /**
        * This method is called after an edge has been copied.
        * @param source The source edge that has been copied.
        * @param target The target edge that is the copy.
        * @param copy The value that belongs to the source edge.
        * @return The value for the copy.
        */
      protected virtual object GetData(Edge source, Edge target, object copy)
      {
        return copy;
      }
    }


    /**
	 * Decorator that copies the node and edge data of the data provider with the given key.
	 */
    public class ItemDataProviderCopyFactory : DataProviderCopyFactory
    {
      /**
       * Constructor.
       * 
       * @param target The factory to use for copying.
       * @param key The data provider key.
       * A data provider instance will be registered with the target graph with this key.
       */
      public ItemDataProviderCopyFactory(IGraphCopyFactory target, object key) : base(target, key)
      {
      }

      /// <summary>
      /// The provider comes from UZL.I and is not taken from the target graph, so one provider
      /// holds both node and edge values.
      /// </summary>
      protected override HXR CreateDataProvider(zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        return UZL.I();
      }

      protected override void CopyNodeDataCore(VAR source, VAR copy)
      {
        base.CopyNodeDataCore(source, copy);
        BXR dp = source.D.IR(this.key);
        if (dp != null)
        {
          object oldData = GetData(this.key, source, copy, dp.O(source));
          // A null value is not stored, so overriding GetData to return null skips that item.
          if (oldData != null)
          {
            RetrieveDataProvider(copy.D).D(copy, oldData);
          }

        }
      }

      protected override void CopyEdgeDataCore( Edge source, Edge copy)
      {
        base.CopyEdgeDataCore(source, copy);
        // The provider is looked up on the graph that owns the source edge, not on the target.
        BXR dp = source.Owner.IR(this.key);
        if (dp != null)
        {
          object oldData = GetData(this.key, source, copy, dp.O(source));
          if (oldData != null)
          {
            RetrieveDataProvider(copy.Owner).D(copy, oldData);
          }
        }
      }

      /**
        * This method is called after a node has been copied.
        * @param key The key of the data provider.
        * @param source The source node that has been copied.
        * @param target The target node that is the copy.
        * @param copy The data that belongs to the source node.
        * @return The data for the copy or <code>null</code>, if no data should be set.
        */
      protected virtual object GetData(object key, VAR source, VAR target, object copy)
      {
        return copy;
      }

      /**
        * This method is called after an edge has been copied.
        * @param key The key of the data provider.
        * @param source The source edge that has been copied.
        * @param target The target edge that is the copy.
        * @param copy The data that belongs to the source edge.
        * @return The data for the copy or <code>null</code>, if no data should be set.
        */
      protected virtual object GetData(object key, Edge source, Edge target, object copy)
      {
        return copy;
      }
    }

    /**
     * Decorator that copies the edge data of the data provider with the given key.
     */
    public class EdgeDataProviderCopyFactory : DataProviderCopyFactory
    {

      /**
       * Constructor.
       * 
       * @param target The factory to use for copying.
       * @param key The data provider key.
       * A data provider instance will be registered with the target graph with this key.
       */
      public EdgeDataProviderCopyFactory(IGraphCopyFactory target, object key) : base(target, key)
      {
      }

      /// <summary>
      /// Creates an edge map of the target graph.
      /// </summary>
      protected override HXR CreateDataProvider(zaldaNia.jalsaTro.Algorithms.Graph target)
      {
        return target.RL();
      }

      protected override void CopyEdgeDataCore(Edge source, Edge copy)
      {
        base.CopyEdgeDataCore(source, copy);
        BXR dp = source.Owner.IR(this.key);
        if (dp != null)
        {
          object oldData = GetData(this.key, source, copy, dp.O(source));
          // Unlike ItemDataProviderCopyFactory, a null value from GetData is still stored.
          RetrieveDataProvider(copy.Owner).D(copy, oldData);
        }
      }

      /**
        * This method is called after an edge has been copied.
        * @param key The key of the data provider.
        * @param source The source edge that has been copied.
        * @param target The target edge that is the copy.
        * @param copy The data that belongs to the source edge.
        * @return The data for the copy.
        */
      protected virtual object GetData(object key, Edge source, Edge target, object copy)
      {
        return copy;
      }
    }

    /**
    * Factory that creates the target graph and copies nodes and edges.
    */
    public interface IGraphCopyFactory
    {
      /**
       * Creates a copy of the given node in the specified graph
       * and returns the copy.
       * 
       * @param target The graph where the copy will be placed into.
       * @param source The node that is to be copied.
       * @return The copy of the node.
       */
      VAR CopyNode(zaldaNia.jalsaTro.Algorithms.Graph target, VAR source);

      /**
       * Creates a copy of the given edge between the given nodes of the target graph.
       * 
       * @param target The graph where the copy will be placed into.
       * @param newSource The new source node for the copied edge.
       * @param newTarget The new target node for the copied edge.
       * @param source The edge that is to be copied.
       * @return The copy of the edge.
       */
      Edge CreateEdge(zaldaNia.jalsaTro.Algorithms.Graph target, VAR newSource, VAR newTarget, Edge source);

      /**
       * Creates the graph that will hold the copy.
       * 
       * @return A graph that may be used as target of the copy.
       */
      zaldaNia.jalsaTro.Algorithms.Graph CreateTargetGraph();

      /**
       * Initializes a copy operation before nodes and edges are copied.
       *
       * @param source The graph to copy.
       * @param target The graph that will hold the copy.
       */
      void InitializeCopy(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target);

      /**
       * Finalizes a copy operation after nodes and edges have been copied.
       * It may use the node map and edge map provided.
       *
       * @param source The graph to copy.
       * @param target The graph that will hold the copy.
       * @param nodeMap A map which associates the original nodes with their copies.
       * @param edgeMap A map which associates the original edges with their copies.
       */
      void FinalizeCopy(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target, CTL nodeMap, CTL edgeMap);
    }
  }
}
