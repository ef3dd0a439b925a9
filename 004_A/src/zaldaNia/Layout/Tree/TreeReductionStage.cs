using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Tree
{
  /// <summary>
  /// The tree reduction layout stage deals with non-tree components in a layout graph.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Layout stages are a recognized and established means to extend arbitrary layout
  /// algorithms with additional features and algorithms see also <see cref="LayoutStageBase"/>.
  /// This class represents a layout stage that lets a tree layout algorithm work on graphs
  /// that are not trees. It handles rooted or unrooted trees as well as arbitrary general graphs,
  /// including graphs with cycles.
  /// </para>
  /// <para>
  /// In detail this stage addresses several important aspects of (layouts of) tree structures:
  /// <ol>
  /// <li>
  /// Tree structures:
  /// This stage isolates the tree structure from non-tree structures of a graph to let the core
  /// layout algorithm work on a pure tree graph. It computes a spanning tree, hides all other edges
  /// while the core layout algorithm runs and reinserts them afterwards.
  /// </li>
  /// <li>
  /// Grouped Graphs:
  /// If the graph is grouped and not connected, the components that share a group are temporarily
  /// connected, so that they are laid out together. Group nodes that have children are hidden while
  /// the spanning tree is computed; their edges are treated as non-tree edges.
  /// </li>
  /// <li>
  /// Multi parenthoods:
  /// There is an option of allowing and disallowing of multi parenthoods. One can for example send the following graph
  /// to this stage with two different options, allowing and disallowing multi parenthoods:
  /// <code lang="plain">
  /// digraph {
  ///   1 [pos="100,100"];
  ///   2 [pos="300,100"];
  ///   3 [pos="100,300"];
  ///   4 [pos="300,300"];
  ///   5 [pos="200,200"];
  ///   1->5;
  ///   2->5;
  ///   5->3;
  ///   5->4;
  /// }
  /// </code>
  /// Setting <see cref="MultiParentAllowed"/> to <code>true</code> will lead to the following layout
  /// <img src="../../Tree/TreeReductionStage_MultiParenthoods2.svg"/> Setting it to <code>false</code>
  /// will in this case result in
  /// <img src="../../Tree/TreeReductionStage_MultiParenthoods1.svg"/>
  /// If the spanning tree computed with multi parenthoods allowed does not connect every such node,
  /// the stage falls back to a spanning tree without multi parenthoods.
  /// </li>
  /// <li>
  /// Non-tree edges:
  /// Edges that are not part of the spanning tree, as well as edges marked by <see cref="NonTreeEdgesDpKey"/>,
  /// are routed after the core layout by the <see cref="NonTreeEdgeRouter"/>.
  /// </li>
  /// <li>
  /// Non-tree edge labeling:
  /// A post process algorithm can be applied to label non-tree edges, see <see cref="NonTreeEdgeLabelingAlgorithm"/>.
  /// </li>
  /// <li>
  /// Non-tree edge bundling:
  /// This stage supports the use of edge bundling, cf. <see cref="zaldaNia.Layout.EdgeBundling"/>, of non-tree edges.
  /// If more than one non-tree edge is to be bundled, the bundled edges are routed by the stage itself;
  /// self-loops and the non-tree edges that are not bundled are then routed by the <see cref="NonTreeEdgeRouter"/>.
  /// </li>
  /// </ol>
  /// </remarks>
  /// <example>
  /// <para>
  /// The following snippet illustrates how to use the layout stage to support processing non-tree structures, by
  /// computing a spanning tree and layout this spanning tree by the default tree layout algorithm. In a second step
  /// the missing edges are reinserted and routed by the non-tree edge router.
  /// </para>
  /// <code>
  /// TreeReductionStage stage = new TreeReductionStage( new TreeLayout() );
  /// stage.NonTreeEdgeRouter = new EdgeRouter();
  /// 
  /// graphControl.Graph.ApplyLayout( stage );
  /// </code>
  /// </example>
  /// <seealso cref="zaldaNia.Layout.Tree.TreeReductionStage.NonTreeEdgesDpKey">NonTreeEdgesDpKey</seealso>
  public class TreeReductionStage : LayoutStageBase
  {

    /// <summary>
    /// Edge data provider key used to mark edges that should be treated as non-tree edges.
    /// </summary>
    /// <remarks>
    /// Edges marked <code>true</code> by the provider registered with this key are hidden before the
    /// spanning tree is computed and are routed together with the other non-tree edges after the core
    /// layout algorithm has been applied.
    /// </remarks>
    public static readonly EdgeDpKey<bool> NonTreeEdgesDpKey = new EdgeDpKey<bool>( typeof( TreeReductionStage ), "NonTreeEdgesDpKey" );

    #region Private class straight line router

    internal class StraightLineRouter : ILayoutAlgorithm
    {
      #region Implementation of ILayoutAlgorithm

      public virtual void ApplyLayout( LayoutGraph graph )
      {
        // Without a selection the router changes nothing.
        if ( selectedEdges != null )
        {
          IEdgeCursor ec = graph.GetEdgeCursor();
          while ( ec.Ok )
          {
            if ( selectedEdges.GetBool( ec.Edge ) )
            {
              // Resetting the path removes all bends, leaving a straight line between the ends.
              LayoutGraphUtilities.ResetPath( graph, ec.Edge, true );
            }
            ec.Next();
          }
        }
      }

      #endregion

      internal IDataProvider selectedEdges;
    }

    #endregion

    #region Implementation of EdgeLayoutTemplate

    private ILayoutAlgorithm m_edgeLayoutTemplate;

    /// <summary>
    /// Determines the layout algorithm that is responsible for routing the non-tree edges.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The router is applied after the core layout algorithm. If a <see cref="NonTreeEdgeSelectionKey"/> is set,
    /// the edges to be routed are marked in a data provider registered with that key while the router runs.
    /// </para>
    /// <para>
    /// By default no router is set; the non-tree edges are then not routed, unless they are bundled.
    /// </para>
    /// <para>
    /// A simple router is provided by <see cref="zaldaNia.Layout.Tree.TreeReductionStage.CreateStraightLineRouter"/>,
    /// which resets the non-tree edges to straight lines.
    /// This algorithm, though, may produce overlapping edges.
    /// </para>
    /// </remarks>
    public virtual ILayoutAlgorithm NonTreeEdgeRouter
    {
      get
      {
        return m_edgeLayoutTemplate;
      }
      set
      {
        m_edgeLayoutTemplate = value;
      }
    }

    #endregion

    #region Implementation of NonTreeEdgeSelectionKey

    private object m_edgeSelectionKey;

    /// <summary>
    /// Specifies an edge data provider key used to determine which edges should be 
    /// handled by the <see cref="NonTreeEdgeRouter">NonTreeEdgeRouter</see>.
    /// </summary>
    /// <remarks>
    /// This property is optional and can be used by a developer that wants to
    /// route a dedicated set of edges with the <source>NonTreeEdgeRouter</source>
    /// </remarks>
    public virtual object NonTreeEdgeSelectionKey
    {
      get
      {
        return m_edgeSelectionKey;
      }
      set
      {
        m_edgeSelectionKey = value;
      }
    }
    #endregion
    #region Implementation of EdgeLabelingAlgorithm

    private ILayoutAlgorithm m_edgeLabelingAlgorithm;

    /// <summary>
    /// Determines the layout algorithm that is responsible for labeling non-tree edges.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The edge labeling algorithm is applied to label those edges that are reinserted after
    /// the core layout algorithm has laid out the tree structure. The labels to be placed are marked
    /// in a data provider registered with the <see cref="NonTreeEdgeLabelSelectionKey"/>, if that key is set.
    /// </para>
    /// <para>
    /// Please note that only labels of non-tree edges are selected for labeling.
    /// </para>
    /// </remarks>
    public virtual ILayoutAlgorithm NonTreeEdgeLabelingAlgorithm
    {
      get
      {
        return m_edgeLabelingAlgorithm;
      }
      set
      {
        m_edgeLabelingAlgorithm = value;
      }
    }
    #endregion
    #region Implementation of EdgeLabelSelectionKey
    private object m_edgeLabelSelectionKey;
    /// <summary>
    /// Specifies an edge label's layout data provider key used to determine which edges should be
    /// handled by the <see cref="NonTreeEdgeLabelingAlgorithm">NonTreeEdgeLabelingAlgorithm</see>.
    /// </summary>
    /// <remarks>
    /// This property is optional and can be used by a developer that wants to
    /// process a dedicated set of edges' labels with the <see cref="NonTreeEdgeLabelingAlgorithm"/>.
    /// The labels of all non-tree edges are marked in the data provider registered with this key.
    /// </remarks>
    public virtual object NonTreeEdgeLabelSelectionKey
    {
      get
      {
        return m_edgeLabelSelectionKey;
      }
      set
      {
        m_edgeLabelSelectionKey = value;
      }
    }
    #endregion

    #region Implementation of EdgeBundling

    private EdgeBundling m_edgeBundling;

    ///<summary>
    /// Control how and if edge bundling occurs for non-tree edges.
    ///</summary>
    ///<remarks>
    /// The <see cref="EdgeBundling"/> instance is used to specify default bundling values for edges that do not have
    /// explicit <see cref="EdgeBundleDescriptor">EdgeBundleDescriptor</see>s.
    ///</remarks>
    public virtual EdgeBundling EdgeBundling => m_edgeBundling;

    #endregion

    #region Private Implementation

    private bool m_multiParent;
    private bool treeWasNotOriginallyConnected;

    #endregion
    /// <summary>
    /// Initializes a new instance of the <see cref="TreeReductionStage"/> class.
    /// </summary>
    /// <param name="core">The core layout algorithm that can then operate on a pure tree structure.</param>
    public TreeReductionStage( ILayoutAlgorithm core = null ) : base( core )
    {
      m_edgeBundling = new EdgeBundling();
    }

    /// <summary>
    /// Reduces the graph to a tree, applies the core layout algorithm and then
    /// reinserts, routes and labels the non-tree edges.
    /// </summary>
    /// <param name="graph">The layout graph the layout stage is about to apply
    /// its layout for.</param>
    public override void ApplyLayout( LayoutGraph graph )
    {
      IDataProvider usedEdgesDp = graph.GetDataProvider( NonTreeEdgesDpKey );

      EdgeList nonTreeEdgeList = new EdgeList();
      if ( usedEdgesDp != null )
      {
        IEdgeCursor ec = graph.GetEdgeCursor();
        while ( ec.Ok )
        {
          if ( usedEdgesDp.GetBool( ec.Edge ) )
          {
            // Marked edges are hidden before grouping and connectivity are examined, so they never
            // influence the components, the spanning tree or the representatives.
            graph.Hide( ec.Edge );
            nonTreeEdgeList.Add( ec.Edge );
          }
          ec.Next();
        }
      }

      // These connecting edges stay in the graph through the core layout so that components
      // sharing a group are laid out together. They are removed only after the layout.
      EdgeList loopEdges = InheritGrouping( graph );

      // Group nodes with children take no part in the spanning tree; the nodes are returned so
      // they can be reinserted after the tree is chosen.
      NodeList hiddenNodes = DeleteIsolatedNodes( graph );

      LayoutGraphHider leh1 = null;
      if ( !hiddenNodes.IsEmpty() )
      {
        leh1 = new LayoutGraphHider( graph );
        leh1.Hide( hiddenNodes );
      }

      // These edges exist only so a single spanning tree can be computed over the whole graph.
      // They are deleted again before the core layout runs.
      EdgeList addedEdges = GraphConnectivity.MakeConnected( graph );

      bool multiParentalDecision = MultiParentAllowed;

      EdgeList nonSpanningTreeEdges = DecideSpanningTree( graph, multiParentalDecision );
      LayoutGraphHider lh = new LayoutGraphHider( graph );
      lh.Hide( nonSpanningTreeEdges );

      // This is evaluated while the non-tree edges are hidden and the connecting edges are still
      // present; the result later decides whether bundling is forced.
      treeWasNotOriginallyConnected = !Trees.IsTree( graph );

      IEdgeCursor addedEdgesCursor = addedEdges.Edges();
      while ( addedEdgesCursor.Ok )
      {
        graph.RemoveEdge( addedEdgesCursor.Edge );
        addedEdgesCursor.Next();
      }

      if ( leh1 != null )
      {
        // Unhiding the group nodes also restores their edges, so each of those edges is moved into
        // the non-tree list and hidden again. The core layout then sees the group nodes without
        // any edges.
        leh1.UnhideAll();
        //reinserted nodes must have all their edges
        INodeCursor nc = hiddenNodes.Nodes();
        while ( nc.Ok )
        {
          IEdgeCursor ec = nc.Node.GetEdgeCursor();
          while ( ec.Ok )
          {
            Edge edge = ec.Edge;
            nonSpanningTreeEdges.Add( edge );
            lh.Hide( edge );
            ec.Next();
          }
          nc.Next();
        }
      }

      // apply core layout algorithm:
      ApplyLayoutCore( graph );

      // LET'S RECOVER...
      lh.UnhideEdges( nonSpanningTreeEdges );

      // Unhide the edges that were marked as non-tree edges
      IEdgeCursor deps = nonTreeEdgeList.Edges();
      while ( deps.Ok )
      {
        graph.Unhide( deps.Edge );
        deps.Next();
      }

      // Remove the edges that connected the components within groups
      IEdgeCursor aec = loopEdges.Edges();
      while ( aec.Ok )
      {
        graph.RemoveEdge( aec.Edge );
        aec.Next();
      }
      // Now its time to place the edges that have been (explicitly)
      // marked as non tree edges or weren't placed in the spanning tree.
      nonSpanningTreeEdges.Splice( nonTreeEdgeList );

      if ( !nonSpanningTreeEdges.IsEmpty() )
      {
        // preparing edgeSelect map for edge layouter
        IDataAcceptor acceptor = null;

        if ( m_edgeSelectionKey != null )
        {
          // Marks are written to the user's provider only when it accepts data; a read-only
          // provider is left untouched.
          if ( graph.GetDataProvider(m_edgeSelectionKey) is IDataAcceptor )
          {
            acceptor = (IDataAcceptor) graph.GetDataProvider(m_edgeSelectionKey);
          }
        }

        // This map is disposed after routing and labelling, so routers must not keep a reference
        // to it.
        IEdgeMap selectedEdgesForLayout = graph.CreateEdgeMap();
        IEdgeCursor ec = nonSpanningTreeEdges.Edges();
        while ( ec.Ok )
        {
          selectedEdgesForLayout.SetBool( ec.Edge, true );
          if ( acceptor != null )
          {
            acceptor.SetBool( ec.Edge, true );
          }
          ec.Next();
        }

        // Routing comes before labelling because the label placements are computed from the routed
        // edge paths.
        RouteNonTreeEdges( graph, selectedEdgesForLayout );

        LabelNonTreeEdges( graph, nonSpanningTreeEdges );

        graph.DisposeEdgeMap( selectedEdgesForLayout );

      }
    }

    private static NodeList DeleteIsolatedNodes( LayoutGraph lgraph )
    {
      var nodeList = new NodeList();
      // Only group nodes that actually have children are collected; empty group nodes behave like
      // ordinary nodes.
      if ( GroupingSupport.IsGrouped( lgraph ) )
      {
        var groupingSupport = new GroupingSupport( lgraph );
        for ( var nc = lgraph.GetNodeCursor(); nc.Ok; nc.Next() )
        {
          var node = nc.Node;
          if ( groupingSupport.IsGroupNode( node ) )
          {
            if ( !groupingSupport.GetChildren( node ).IsEmpty() )
            {
              nodeList.Add( node );
            }
          }
        }
        groupingSupport.Dispose();
      }

      return nodeList;
    }

    EdgeList InheritGrouping( LayoutGraph layoutGraph )
    {
      var loopEdges = new EdgeList();

      // A grouped graph that is already connected needs no extra edges, and the empty list then
      // leaves nothing to remove.
      if ( GroupingSupport.IsGrouped( layoutGraph ) && !GraphConnectivity.IsConnected( layoutGraph ) )
      {
        // Find a representative for each connected component
        var partitions = Maps.CreateHashedNodeMap();
        int numPartitions = GraphConnectivity.ConnectedComponents( layoutGraph, partitions );
        var reps = new Node[ numPartitions ];
        var hider = new GraphPartitionManager( layoutGraph, partitions );
        for ( int index = 0; index < numPartitions; ++index )
        {
          // Each partition is displayed on its own so the representative is chosen within that
          // component only.
          hider.DisplayPartition( index );
          reps[ index ] = FindRepresentative( layoutGraph );
        }
        hider.UnhideAll();

        // Interconnect the subgraphs
        var groupingSupport = new GroupingSupport( layoutGraph );
        for ( var nc = groupingSupport.GetChildren( groupingSupport.Root ).Nodes(); nc.Ok; nc.Next() )
        {
          var node = nc.Node;
          if ( groupingSupport.IsGroupNode( node ) )
          {
            loopEdges.Splice( ConnectComponentsInGroup( node, groupingSupport, partitions, reps ) );
          }
        }
        groupingSupport.Dispose();
      }

      return loopEdges;
    }

    static EdgeList ConnectComponentsInGroup( Node groupNode, GroupingSupport groupingSupport, IDataProvider partitions, Node[] reps )
    {
      var addedEdges = new EdgeList();
      var graph = groupingSupport.Graph;
      Node first = null;
      // Only non-group descendants decide partitions; the first one found fixes the anchor all
      // other components of the group are joined to.
      for ( var nc = groupingSupport.GetDescendants( groupNode ).Nodes(); nc.Ok; nc.Next() )
      {
        var node = nc.Node;
        if ( !groupingSupport.IsGroupNode( node ) )
        {
          int partition = partitions.GetInt( node );
          Node rep = reps[ partition ];
          if ( first == null )
          {
            first = rep;
          }
          else if ( rep != first )
          {
            addedEdges.Add( graph.CreateEdge( first, rep ) );
            // Redirecting this partition to first means later nodes of the same partition see rep
            // == first and add no further edge. For partitions 0, 1, 1 inside one group, exactly
            // one edge joins the rep of 0 and the rep of 1.
            reps[ partition ] = first;
          }
        }
      }
      return addedEdges;
    }

    private Node FindRepresentative( LayoutGraph layoutGraph )
    {
      var hider = new LayoutGraphHider( layoutGraph );
      if ( MultiParentAllowed )
      {
        // Hiding duplicate siblings lets a component that is a tree apart from multi parenthoods
        // still be recognised as a tree.
        TreeLayoutNodeGrouper.HideDuplicateSiblings( layoutGraph, hider, null );
      }
      // The root of a tree component is its representative; any other component falls back to its
      // first node.
      Node representative = Trees.IsTree( layoutGraph ) ? Trees.GetRoot( layoutGraph ) : layoutGraph.FirstNode;
      hider.UnhideAll();
      return representative;
    }

    /// <summary>
    /// Marks the labels of all edges in <paramref name="nonTreeEdgeList"/> and applies the
    /// non-tree edge labeling algorithm to place them.
    /// </summary>
    /// <param name="graph">The graph to use for the layout algorithm.</param>
    /// <param name="nonTreeEdgeList">The list of non tree edges to choose the edge labels to layout from.</param>
    private void LabelNonTreeEdges( LayoutGraph graph, EdgeList nonTreeEdgeList )
    {

      // Without a labeling algorithm no labels are marked or moved.
      if ( m_edgeLabelingAlgorithm == null ) return;

      var selectedKey = Maps.CreateHashedDataMap();
      bool hasElements = false;

      IEdgeCursor ec = nonTreeEdgeList.Edges();
      while ( ec.Ok )
      {
        Edge edge = ec.Edge;
        var labels = graph.GetEdgeLabelLayout( edge );

        for ( int i = 0; i < labels.Length; ++i )
        {
          selectedKey.SetBool( labels[ i ], true );
          hasElements = true;
        }
        ec.Next();
      }

      // When no non-tree edge has labels, the labeling algorithm is not run at all.
      if ( hasElements )
      {
        //add the edge label selection
        IDataProvider savedEdgeLabelSelction = null;

        if ( m_edgeLabelSelectionKey != null )
        {
          // Any provider already registered under the selection key is saved so it can be restored
          // after labeling.
          savedEdgeLabelSelction = graph.GetDataProvider( m_edgeLabelSelectionKey );
          graph.AddDataProvider(m_edgeLabelSelectionKey, selectedKey );
        }

        m_edgeLabelingAlgorithm.ApplyLayout( graph );

        // check for correct label placement assignments
        var provider = graph.GetDataProvider( LabelLayoutKeys.EdgeLabelLayoutDpKey );
        if ( provider != null )
        {
          SetLabelPlacements( graph, nonTreeEdgeList, provider );
        }

        graph.RemoveDataProvider(m_edgeLabelSelectionKey);

        // restore explicit edge selection provider
        if ( savedEdgeLabelSelction != null )
        {
          graph.AddDataProvider(m_edgeLabelSelectionKey, savedEdgeLabelSelction );
        }
      }
    }

    private static void SetLabelPlacements( LayoutGraph graph, EdgeList nonTreeEdgeList, IDataProvider labelPlacements )
    {
      IEdgeCursor ec = nonTreeEdgeList.Edges();
      while ( ec.Ok )
      {
        Edge edge = ec.Edge;
        var labels = graph.GetEdgeLabelLayout( edge );
        if ( labels != null && labels.Length > 0 )
        {
          var placements = (LabelLayoutData[]) labelPlacements.Get( edge );
          // Placements are written back only when the provider holds exactly one entry per label
          // of the edge.
          if ( placements.Length == labels.Length )
          {
            // calc label placement from the current edge and node layouts

            var eLayout = graph.GetEdgeLayout( edge );
            var sLayout = graph.GetNodeLayout( edge.Source );
            var tLayout = graph.GetNodeLayout( edge.Target );

            for ( var i = 0; i < labels.Length; ++i )
            {
              // place the edge label
              var ll = labels[ i ];
              var model = ll.LabelModel;
              var param = ll.ModelParameter;
              YOrientedRectangle orient =
                model.GetLabelPlacement( ll.OrientedBox.Size, eLayout, sLayout, tLayout, param );

              placements[ i ].Bounds = orient;
            }
          }
        }
        ec.Next();
      }
    }

    /// <summary>
    /// Routes non-tree edges for the given layout graph.
    /// </summary>
    /// <param name="graph">The graph to affect.</param>
    /// <param name="nonTreeEdgeMap">A map to identify all non-tree edges as true.</param>
    protected virtual void RouteNonTreeEdges( LayoutGraph graph, IEdgeMap nonTreeEdgeMap )
    {
      // Only the edges marked true in nonTreeEdgeMap are counted for bundling.
      int bundleCount = GetBundleCountToBeInserted( graph, EdgeBundling, nonTreeEdgeMap );
      // The stage routes bundles itself only when more than one edge is to be bundled and the flag
      // set in ApplyLayout is false.
      bool forceSelfBundling = bundleCount > 1 && !treeWasNotOriginallyConnected;

      // Without a router and without forced bundling, the non-tree edges keep whatever paths they
      // had.
      if ( m_edgeLayoutTemplate == null && !forceSelfBundling ) return;

      IDataProvider savedEdgeSelection = null;

      if ( !forceSelfBundling )
      {
        if ( m_edgeSelectionKey != null )
        {
          savedEdgeSelection = graph.GetDataProvider( m_edgeSelectionKey );
          // The router sees the non-tree map under the selection key while it runs; any earlier
          // provider is restored afterwards.
          graph.AddDataProvider( m_edgeSelectionKey, nonTreeEdgeMap );
        }

        // The straight line router reads its selection from this field rather than from a data
        // provider.
        if ( m_edgeLayoutTemplate is StraightLineRouter )
        {
          ( (StraightLineRouter) m_edgeLayoutTemplate ).selectedEdges = nonTreeEdgeMap;
        }

        // routing of the non tree edges themselves
        m_edgeLayoutTemplate.ApplyLayout( graph );
      }
      else
      {
        // route the bundled non tree edges
        IDataProvider savedEdgeBundlingProvider = graph.GetDataProvider( EdgeBundlingLayout.EdgeBundlingDpKey );
        // A constant provider makes every edge use this stage's EdgeBundling settings during
        // bundled routing.
        graph.AddDataProvider( EdgeBundlingLayout.EdgeBundlingDpKey,
                               DataProviders.CreateConstantDataProvider( EdgeBundling ) );

        var edgeLayouter = new EdgeBundlingLayout();
        // Only the non-tree edges are passed to the bundling layout.
        edgeLayouter.EdgeSelector = nonTreeEdgeMap;

        edgeLayouter.ApplyLayout( graph );

        // select self loops and the non tree edges that are not bundled
        // for the non tree edge router
        IEdgeMap baseline = Maps.CreateHashedEdgeMap();
        IEdgeCursor ec = graph.GetEdgeCursor();
        while ( ec.Ok )
        {
          Edge edge = ec.Edge;
          // Self-loops and the unbundled non-tree edges are left to the non-tree edge router after
          // bundling.
          if ( edge.SelfLoop || ( nonTreeEdgeMap.GetBool( edge ) && !GetEdgeBundleDescriptor( graph, edge ).Bundled ) )
          {
            baseline.SetBool( edge, true );
          }
          ec.Next();
        }

        if ( m_edgeSelectionKey != null )
        {
          savedEdgeSelection = graph.GetDataProvider( m_edgeSelectionKey );
          graph.AddDataProvider( m_edgeSelectionKey, baseline );
        }


        if ( m_edgeLayoutTemplate != null )
        {
          if ( m_edgeLayoutTemplate is TreeReductionStage.StraightLineRouter )
          {
            ( (StraightLineRouter) m_edgeLayoutTemplate ).selectedEdges = baseline;
          }

          m_edgeLayoutTemplate.ApplyLayout( graph );
        }

        
        // The bundling provider is replaced only for the duration of this call and the caller's
        // provider is reinstated.
        graph.RemoveDataProvider( EdgeBundlingLayout.EdgeBundlingDpKey );
        if ( savedEdgeBundlingProvider != null )
        {
          graph.AddDataProvider( EdgeBundlingLayout.EdgeBundlingDpKey, savedEdgeBundlingProvider );
        }
      }

      // restore the outer edge selection
      graph.RemoveDataProvider( m_edgeSelectionKey );
      if ( savedEdgeSelection != null )
      {
        graph.AddDataProvider( m_edgeSelectionKey, savedEdgeSelection );
      }
    }

    /// <summary>
    /// Gets or sets whether multi parenthoods are allowed.
    /// </summary>
    /// <remarks>
    /// When multiple parentships are allowed, a node may keep more than one incoming tree edge.
    /// </remarks>
    public virtual bool MultiParentAllowed
    {
      get
      {
        return m_multiParent;
      }
      set
      {
        m_multiParent = value;
      }
    }

    /// <summary>
    /// Creates a router that resets the non-tree edges to straight lines.
    /// </summary>
    /// <returns>A layout algorithm that can be used as <see cref="NonTreeEdgeRouter"/>.</returns>
    public virtual ILayoutAlgorithm CreateStraightLineRouter()
    {
      return new StraightLineRouter();
    }

    static EdgeList DecideSpanningTree( LayoutGraph layoutGraph, bool multiParentAllowed )
    {
      if ( multiParentAllowed )
      {
        var hider = new LayoutGraphHider( layoutGraph );
        INodeMap nonLoopNodesDp = Maps.CreateHashedNodeMap();
        TreeLayoutNodeGrouper.HideDuplicateSiblings( layoutGraph, hider, nonLoopNodesDp );
        EdgeList edges = SpanningTrees.Minimum( layoutGraph,
                                               new EdgeWeightProvider( nonLoopNodesDp ) );

        // The non-tree edges are all currently visible edges minus those of the minimum spanning
        // tree.
        var nonTreeEdges = new EdgeList( layoutGraph.GetEdgeCursor() );
        nonTreeEdges.RemoveAll( edges );

        bool allOk = true;
        IEdgeCursor ec = nonTreeEdges.Edges();
        // Check whether each loop has a connection to the spanning tree
        while ( ec.Ok )
        {
          var edge = ec.Edge;
          // A non-tree edge touching a node recorded in nonLoopNodesDp means the multi-parent tree
          // did not take in that node's connection, so the whole multi-parent result is dropped.
          if ( nonLoopNodesDp.Get( edge.Source ) != null || nonLoopNodesDp.Get( edge.Target ) != null )
          {
            allOk = false;
            break;
          }
          ec.Next();
        }
        hider.UnhideAll();
        // Hidden siblings are unhidden before the recursive call, so the fallback computes a
        // uniform spanning tree on the full graph rather than on the reduced one.
        return allOk ? nonTreeEdges : DecideSpanningTree( layoutGraph, false );
      }

      // Without multi parenthoods any spanning tree is acceptable, and the returned list is its
      // complement.
      var tEdgeList = SpanningTrees.Uniform( layoutGraph );

      var nonSpanningTreeEdges = new EdgeList( layoutGraph.GetEdgeCursor() );
      nonSpanningTreeEdges.RemoveAll( tEdgeList );
      return nonSpanningTreeEdges;
    }

    static bool IsSelfLooper( Edge edge, IDataProvider nonLoopNodesDp )
    {
      return nonLoopNodesDp.Get( edge.Source ) != null || nonLoopNodesDp.Get( edge.Target ) != null;
    }

    static int GetBundleCountToBeInserted( LayoutGraph layoutGraph, EdgeBundling edgeBundling, IEdgeMap selectedEdgesForLayout )
    {
      IDataProvider edbdp = layoutGraph.GetDataProvider( zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey );

      int edgeCount = 0;
      IEdgeCursor edges = layoutGraph.GetEdgeCursor();
      while ( edges.Ok )
      {
        if ( selectedEdgesForLayout.GetBool( edges.Edge ) )
        {
          ++edgeCount;
        }
        edges.Next();
      }

      // A single edge cannot form a bundle, so zero or one selected edge counts as no bundle.
      if ( edgeCount <= 1 )
      {
        return 0;
      }
      if ( edgeCount > 1 && ( edbdp == null ) )
      {
        // Without descriptors the default decides for all edges; any result here is either 0 or
        // greater than 1.
        return edgeBundling.DefaultBundleDescriptor.Bundled ? layoutGraph.EdgeCount : 0;
      }

      int bundleCount = 0;
      edges = layoutGraph.GetEdgeCursor();
      while ( edges.Ok )
      {
        var bundleData = edbdp.Get( edges.Edge );
        if ( selectedEdgesForLayout.GetBool( edges.Edge ) )
        {
          if ( bundleData != null )
          {
            // An explicit descriptor overrides the default for that edge.
            bundleCount = ( (EdgeBundleDescriptor) bundleData ).Bundled ? ++bundleCount : bundleCount;
          }
          else
          {
            bundleCount = edgeBundling.DefaultBundleDescriptor.Bundled ? ++bundleCount : bundleCount;
          }
        }
        edges.Next();
      }

      return bundleCount;
    }

    EdgeBundleDescriptor GetEdgeBundleDescriptor( LayoutGraph layoutGraph, Edge edge ) {
      var bundleManager = layoutGraph.GetDataProvider( zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey );
      if ( bundleManager != null )
      {
        var data = bundleManager.Get( edge );
        if ( data != null )
        {
          return (EdgeBundleDescriptor) data;
        }
      }

      // A new descriptor built from the default is returned for edges without one of their own.
      return new EdgeBundleDescriptor( m_edgeBundling.DefaultBundleDescriptor );
    }

    private sealed class EdgeWeightProvider : DataProviderAdapter
    {
      private readonly INodeMap nonLoopNodes;

      public EdgeWeightProvider( INodeMap nonLoopNodes )
      {
        this.nonLoopNodes = nonLoopNodes;
      }

      public override double GetDouble( object dataHolder )
      {
        // Edges touching a node recorded by HideDuplicateSiblings weigh 1 and all others weigh 10.
        // The minimum spanning tree therefore prefers them; for example, a choice between a weight
        // 1 and a weight 10 edge keeps the weight 1 edge.
        return IsSelfLooper( (Edge) dataHolder, nonLoopNodes ) ? 1 : 10;
      }
    }
  }
}
