using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

namespace zaldaNia.Layout
{
	/// <summary>
	/// This graph layout algorithm partitions the graph and arranges the partitions side-by-side.
	///  </summary>
	/// <remarks>
	/// <para>In order to have <b>PartitionLayout</b> work properly, multiple strategies which define
	/// the behavior of the algorithm need to be specified. The actual implementation of these partitioning
	/// strategies can be chosen freely depending on the use case, however a typical use cases employs three
	/// different strategies:
	/// <ul><li>The <see cref="PartitionFinder"/> determines how to group nodes of the graph into partitions.</li>
	/// <li>The <see cref="PartitionPlacer"/> determines the arrangement of the partitions.</li>
	/// <li>The <see cref="InterEdgeRouter"/> determines the arrangement of the edges connecting the partitions.</li></ul>
	/// Alternatively the <see cref="PartitionPlacer"/> and <see cref="InterEdgeRouter"/> can be combined into
	/// one <see cref="PartitionPlacer"/> strategy that places both nodes and edges.
	/// At the moment the library contains implementations of the <see cref="PartitionFinder"/> and
	/// <see cref="InterEdgeRouter"/> interfaces but no implementation of a combined <see cref="PartitionPlacer"/>.
	/// Additionally a different core layout stage can optionally be used to arrange the individual nodes within
	/// each partition.</para>
	/// </remarks>
    public class PartitionLayout : LayoutStageBase
    {
	    /// <summary>
	    /// Describes the interface for the edge router which arranges the inter-partition edges.
	    /// </summary>
	    public interface IInterEdgeRouter
		{

		    /// <summary>
		    /// Routes the inter-partition edges.
		    /// </summary>
		    /// <param name="graph">The layout graph to route the inter-partition edges on.</param>
		    /// <param name="partitionIDDP">The data provider which contains the identifier for each partition.</param>
		    /// <param name="interEdgeDP">The data provider which marks the inter-partition edges.</param>
		    void RouteInterEdges(LayoutGraph graph, IDataProvider partitionIDDP, IDataProvider interEdgeDP);

		    /// <summary>
		    /// Gets/sets whether the inter-partition edges should be the only affected edges.
		    /// </summary>
		    /// <remarks>Typically this should be set to <c>true</c> if the entire layout consists of a partition layout
		    /// followed by a core layout. Otherwise the intra-partition edges will get re-routed
		    /// independently by the core layout. <c>false</c> indicates that all edges should be
		    /// routed. The default value is <c>false</c> by convention.</remarks>
		    bool RouteInterEdgesOnly { get; set; }
		}

	    /// <summary>
	    /// An <see cref="IInterEdgeRouter"/> implementation which uses a
	    /// {@link zaldaNia.Layout.Router.ChannelEdgeRouter} for routing the inter-partition edges.
	    /// </summary>
	    /// <returns>An <see cref="IInterEdgeRouter"/> which can be used in the partition layout algorithm</returns>
	    /// <seealso cref="PartitionLayout"/>
	    /// <seealso cref="PartitionLayout.InterEdgeRouter"/>
	    /// <seealso cref="PartitionLayout.RouteInterEdgesOnly"/>
		public static IInterEdgeRouter CreateChannelInterEdgeRouter(ChannelEdgeRouter router = null) => new ChannelInterEdgeRouter(router);

	    /// <summary>
	    /// An <see cref="IInterEdgeRouter"/> implementation which uses a
	    /// {@link zaldaNia.Layout.Router.Polyline.EdgeRouter} for routing the inter-partition edges.
	    /// </summary>
	    /// <returns>An <see cref="IInterEdgeRouter"/> which can be used in the partition layout algorithm</returns>
	    /// <seealso cref="PartitionLayout"/>
	    /// <seealso cref="PartitionLayout.InterEdgeRouter"/>
	    /// <seealso cref="PartitionLayout.RouteInterEdgesOnly"/>
		public static IInterEdgeRouter CreatePolylineInterEdgeRouter(EdgeRouter router = null) => new PolylineInterEdgeRouter(router);


	    /// <summary>
	    ///  Describes the interface for the algorithm that partitions the graph into partitions.
	    ///  </summary>
	    ///  The resulting partitions layouts will be arranged side by side by the partition placer.
		public interface IPartitionFinder {			
			/// <summary>
			/// Partitions the graph into partitions.
			/// </summary>
			/// <param name="graph">The graph to partition.</param>
			/// <param name="partitionIDMap">The <see cref="INodeMap"/> which contains the identifier for the
			/// partition to which each node was assigned.</param>
			void FindPartitions (LayoutGraph graph, INodeMap partitionIDMap);
		}

		
	/// <summary>
	/// Describes the interface for the algorithm which finds a subdivision into partitions
	/// using {@link zaldaNia.Algorithms.Groups#edgeBetweennessClusteringEx(zaldaNia.Algorithms.Graph, INodeMap, boolean, int, int, IDataProvider)} on the graph.
	/// </summary>
	/// <returns>An <see cref="IPartitionFinder"/> that can be used in the <see cref="PartitionLayout"/> algorithm</returns>
	/// <seealso cref="PartitionLayout"/>
	/// <seealso cref="PartitionLayout.PartitionFinder"/>
	/// <seealso cref="PartitionLayout.CreateChannelInterEdgeRouter(ChannelEdgeRouter)"/>
	/// <seealso cref="PartitionLayout.CreatePolylineInterEdgeRouter(EdgeRouter)"/>
	/// <seealso cref="Groups#edgeBetweennessClusteringEx(zaldaNia.Algorithms.Graph, INodeMap, boolean, int, int, IDataProvider)"/>
	public static IPartitionFinder CreateEdgeBetweennessPartitionFinder(int minimumPartitionCount = 0, int maximumPartitionCount = int.MaxValue) => new EdgeBetweennessPartitionFinder(minimumPartitionCount, maximumPartitionCount);

	    /// <summary>
	    /// An <see cref="IPartitionPlacer"/> implementation which uses a {@link ComponentLayout} for arranging
	    /// graph partitions. The ComponentLayout will be configured to arrange the partitions as a packed
	    /// rectangle.
	    /// </summary>
	    /// <seealso cref="ComponentLayout"/>
	    /// <seealso cref="ComponentArrangementStyles#PACKED_COMPACT_RECTANGLE"/>
	    /// <seealso cref="PartitionLayout"/>
	    /// <seealso cref="PartitionLayout.PartitionPlacer"/>
		public static IPartitionPlacer CreateComponentPartitionPlacer(ComponentLayout componentLayout = null) => new ComponentPartitionPlacer(componentLayout);
		
	/// <summary>
	/// Describes the interface for the algorithm that arranges the graph partitions.
	/// </summary>
		public interface IPartitionPlacer {

			/// <summary>
			/// Arranges the partitions of the graph.
			/// </summary>
			/// <param name="graph">The graph whose partitions are arranged.</param>
			/// <param name="partitionIDDP">The data provider which contains the identifier for each partition.</param>
			/// <param name="interEdgeDP">The data provider which marks the inter-partition edges.</param>
			void PlacePartitions (LayoutGraph graph, IDataProvider partitionIDDP, IDataProvider interEdgeDP);
		}

		internal IPartitionFinder partitionFinder;
		internal IPartitionPlacer partitionPlacer;
		internal IInterEdgeRouter interEdgeRouter;
		    
		/// <summary>
		/// Initializes a new instance of the <see cref="PartitionLayout"/> class.
		/// </summary>
		public PartitionLayout () : base(null)
		{
		}

		/// <summary>
		/// <see cref="LayoutStageBase.ApplyLayout"/>
		/// </summary> 
		/// <exception cref="InvalidOperationException">If no {@link PartitionFinder} is set.</exception>
		public override void ApplyLayout (LayoutGraph graph)
		{
			// sanity checks for needed strategies
			if (partitionFinder == null)
			{
				// Only the finder is mandatory; the placer, the router and the core layout are
				// each skipped when null.
				throw new InvalidOperationException("PartitionFinder must not be null");
			}

			// create data structures needed for the operation
			INodeMap partitionIDMap = graph.CreateNodeMap();
			
			// first find the partitions
			partitionFinder.FindPartitions(graph, partitionIDMap);
			// An edge is an inter-partition edge exactly when its endpoints have different
			// partition ids.
			IEdgeMap interEdgeMap = graph.CreateEdgeMap();
			IEdgeCursor it = graph.GetEdgeCursor();
			while (it.Ok)
			{
				Edge edge = it.Edge;
				interEdgeMap.SetBool(edge, partitionIDMap.GetInt(edge.Source)
					!= partitionIDMap.GetInt(edge.Target));
				it.Next();
			}


			// may need to layout each partition separately
			if (CoreLayout != null)
			{
				// Inter-partition edges are hidden so the core layout handles each partition as a
				// separate piece. This must run before the placer, which moves the finished
				// partitions, and the router runs last because it needs the final partition
				// positions.
				LayoutGraphHider hider = new LayoutGraphHider(graph);
				hider.Hide(new EdgeList(graph.GetEdgeCursor(), interEdgeMap));
				CoreLayout.ApplyLayout( graph );
				hider.UnhideAll();
			}

			// arrange partitions
			if (partitionPlacer != null)
			{
				partitionPlacer.PlacePartitions(graph, partitionIDMap, interEdgeMap);
			}

			// route inter-links
			if (interEdgeRouter != null)
			{
				interEdgeRouter.RouteInterEdges(graph, partitionIDMap, interEdgeMap);
			}

			// clean up
			graph.DisposeEdgeMap(interEdgeMap);
			graph.DisposeNodeMap(partitionIDMap);
		}

        /// <summary>
        /// <see cref="IPartitionFinder"/> responsible for finding the partitions.
        /// </summary>
        public virtual PartitionLayout.IPartitionFinder PartitionFinder
        {
            get
            {
				return this.partitionFinder;
            }

            set
            {
				this.partitionFinder = value;
            }
        }
		
        /// <summary>
        /// <see cref="IPartitionPlacer"/> responsible for arranging the resulting partitions.
        /// </summary>
        public virtual PartitionLayout.IPartitionPlacer PartitionPlacer
        {
            get
            {
				return this.partitionPlacer;
            }

            set
            {
				this.partitionPlacer = value;
            }
        }

        /// <summary>
        /// <see cref="IInterEdgeRouter"/> to arrange the edges connecting the partitions.
        /// </summary>
        public virtual PartitionLayout.IInterEdgeRouter InterEdgeRouter
        {
            get
            {
				return this.interEdgeRouter;
            }

            set
            {
				this.interEdgeRouter = value;
            }
        }
		
	/// <summary>
	/// Adapts a ChannelEdgeRouter to the inter-edge router contract. With no router given it builds
	/// one with a ScopedRouteStage path finder; marginRatio starts at -1, which suppresses the
	/// barrier frame in ApplyChannelRouter.
	/// </summary>
	internal class ChannelInterEdgeRouter : IInterEdgeRouter
	{
	    public ChannelInterEdgeRouter(ChannelEdgeRouter router = null)
	    {
		    if (router != null)
		    {
			    this.channelRouter = router;
		    }
		    else
		    {
			    ChannelEdgeRouter.ScopedRouteStage pathFinder = new ChannelEdgeRouter.ScopedRouteStage();
			    pathFinder.PortAssignmentStyle = LevelSetting.Low;
			    pathFinder.CompactnessFactor = 0.75;
			    this.channelRouter = new ChannelEdgeRouter();
			    this.channelRouter.PathFinderStrategy = pathFinder;
		    }
		    this.affectedEdgesKey = LayoutKeys.AffectedEdgesDpKey;
		    this.routeInterEdgesOnly = false;
		    this.marginRatio = -1.0;
	    }

	    public virtual bool RouteInterEdgesOnly
	    {
		    get
		    {
			    return this.routeInterEdgesOnly;
		    }
		    set
		    {
			    this.routeInterEdgesOnly = value;
		    }
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual object GetAffectedEdgesKey()
	    {
		    return this.affectedEdgesKey;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetAffectedEdgesKey(object key)
	    {
		    this.affectedEdgesKey = key;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual ChannelEdgeRouter GetChannelRouter()
	    {
		    return this.channelRouter;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetChannelRouter(ChannelEdgeRouter router)
	    {
		    this.channelRouter = router;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual double GetMarginRatio()
	    {
		    return this.marginRatio;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetMarginRatio(double ratio)
	    {
		    this.marginRatio = ratio;
	    }

	    public virtual void RouteInterEdges(LayoutGraph graph, IDataProvider partitionIDDP, IDataProvider interEdgeDP)
	    {
		    if (this.routeInterEdgesOnly)
		    {
			    this.RouteMarkedEdges(graph, interEdgeDP);
		    }
		    else
		    {
			    this.RouteAllEdges(graph, interEdgeDP);
		    }
	    }

	    /// <summary>
	    /// Registers the inter-edge marks under the affected-edges key and points the path-finder
	    /// and segment-distribution stages at that key, so only inter-partition edges are rerouted.
	    /// After routing, the key gets back the provider it held before, if any.
	    /// </summary>
	    private void RouteMarkedEdges(LayoutGraph graph, IDataProvider interEdgeDP)
	    {
		    IDataProvider previousProvider = graph.GetDataProvider(this.affectedEdgesKey);
		    graph.AddDataProvider(this.affectedEdgesKey, interEdgeDP);
		    // Only a ScopedRouteStage or an OrthogonalPatternEdgeRouter path finder is pointed at
		    // the key; any other strategy is left as configured.
		    ILayoutAlgorithm layoutAlgorithm = this.channelRouter.PathFinderStrategy;
		    ChannelEdgeRouter.ScopedRouteStage scopedStage = layoutAlgorithm as ChannelEdgeRouter.ScopedRouteStage;
		    if (scopedStage != null)
		    {
			    scopedStage.SetAffectedEdgesKey(this.affectedEdgesKey);
		    } 
		    else
		    {
			    OrthogonalPatternEdgeRouter orthogonalPatternEdgeRouter = layoutAlgorithm as OrthogonalPatternEdgeRouter;
			    if (orthogonalPatternEdgeRouter != null)
			    {
				    orthogonalPatternEdgeRouter.AffectedEdgesDpKey = this.affectedEdgesKey;
			    }
		    }
		    layoutAlgorithm = this.channelRouter.EdgeDistributionStrategy;
		    OrthogonalSegmentDistributionStage orthogonalSegmentDistributionStage = layoutAlgorithm as OrthogonalSegmentDistributionStage;
		    if (orthogonalSegmentDistributionStage != null)
		    {
			    orthogonalSegmentDistributionStage.AffectedEdgesDpKey = this.affectedEdgesKey;
		    }

		    this.ApplyChannelRouter(graph);
		    graph.RemoveDataProvider(this.affectedEdgesKey);
		    if (previousProvider != null)
		    {
			    graph.AddDataProvider(this.affectedEdgesKey, previousProvider);
		    }
	    }

	    /// <summary>
	    /// Routes every edge, but first fixes the ports of intra-partition edges to where they
	    /// currently attach so their layout from the core stage is kept. Inter-partition edges get
	    /// no generated constraint and may use any port.
	    /// </summary>
	    private void RouteAllEdges(LayoutGraph graph, IDataProvider interEdgeDP)
	    {
		    IDataProvider targetConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
		    IDataProvider sourceConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);

		    IEdgeMap sourceConstraintMap = graph.CreateEdgeMap();
		    IEdgeMap targetConstraintMap = graph.CreateEdgeMap();
		    PortConstraintConfigurator portConstraintConfigurator = new PortConstraintConfigurator();

		    IEdgeCursor edgeCursor = graph.GetEdgeCursor();

		    while (edgeCursor.Ok)
		    {
			    Edge edge = edgeCursor.Edge;
			    bool isInterEdge = interEdgeDP.GetBool(edge);
			    // A port constraint the caller already supplied always wins over one generated
			    // from the sketch.
			    object constraint = sourceConstraints?.Get(edge);
			    if (constraint != null)
			    {
				    sourceConstraintMap.Set(edge, constraint);
			    }
			    else if (!isInterEdge)
			    {
				    sourceConstraintMap.Set(edge, portConstraintConfigurator.CreatePortConstraintFromSketch(graph, edge, true, false));
			    }

			    constraint = targetConstraints?.Get(edge);
			    if (constraint != null)
			    {
				    targetConstraintMap.Set(edge, constraint);
			    }
			    else if (!isInterEdge)
			    {
				    targetConstraintMap.Set(edge, portConstraintConfigurator.CreatePortConstraintFromSketch(graph, edge, false, false));
			    }
			    edgeCursor.Next();
		    }
		    // The temporary maps replace any caller providers under the port-constraint keys while
		    // the router runs. The caller providers captured above are registered again
		    // afterwards.
		    graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourceConstraintMap);
		    graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetConstraintMap);
		    this.ApplyChannelRouter(graph);
		    graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
		    graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
		    graph.DisposeEdgeMap(targetConstraintMap);
		    graph.DisposeEdgeMap(sourceConstraintMap);
		    if (sourceConstraints != null)
		    {
			    graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourceConstraints);
		    }

		    if (targetConstraints != null)
		    {
			    graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetConstraints);
		    }
	    }

	    private void ApplyChannelRouter(LayoutGraph graph)
	    {
		    // Frames the drawing with four barrier nodes so the channel router keeps routes within
		    // a margin around the current bounds, then runs the router and removes the barriers
		    // again.
		    IntRectangle bounds = graph.GetBoundingBoxInternal();
		    double width = (double)bounds.width2;
		    double height = (double)bounds.height2;
		    // A height of zero would divide by zero, so a ratio of 1 is used instead.
		    double ratio = ((height != 0.0) ? (width / height) : 1.0);
		    double horizontalMargin;
		    double verticalMargin;
		    // For a wide drawing the vertical margin comes from marginRatio and the horizontal
		    // margin is chosen so the framed area keeps the drawing's aspect ratio. For example,
		    // width 200, height 100 and marginRatio 0.1 give ratio 2, vertical margin 10 and
		    // horizontal margin ((20 + 100) * 2 - 200) / 2 = 20, so the frame is 240 by 120.
		    if (ratio > 1.0)
		    {
			    verticalMargin = height * this.marginRatio;
			    horizontalMargin = ((2.0 * verticalMargin + height) * ratio - width) / 2.0;
		    }
		    else
		    {
			    horizontalMargin = width * this.marginRatio;
			    // Mirror case for a tall or square drawing: the horizontal margin comes from
			    // marginRatio and the vertical margin keeps the aspect ratio.
			    verticalMargin = ((2.0 * horizontalMargin + width) / ratio - height) / 2.0;
		    }

		    double thickness = 10.0;
		    Node topBarrier = null;
		    Node leftBarrier = null;
		    Node bottomBarrier = null;
		    Node rightBarrier = null;
		    // A negative margin means no barrier on that axis. With the default marginRatio of -1
		    // and a 200 by 100 drawing, the margins come out as -100 vertically and -200
		    // horizontally, so no barriers are created at all.
		    if (verticalMargin >= 0.0)
		    {
			    // The top and bottom bars span the full width including both side bars and the
			    // corners, which is why thickness is added twice.
			    double horizontalExtent = Math.Max(horizontalMargin, 0.0);
			    topBarrier = graph.CreateNode();
			    graph.SetSize(topBarrier, width + 2.0 * horizontalExtent + 2.0 * thickness, thickness);
			    graph.SetLocation(topBarrier, (double)bounds.left2 - horizontalExtent - thickness, (double)bounds.top2 - verticalMargin - thickness);
			    bottomBarrier = graph.CreateNode();
			    graph.SetSize(bottomBarrier, width + 2.0 * horizontalExtent + 2.0 * thickness, thickness);
			    graph.SetLocation(bottomBarrier, (double)bounds.left2 - horizontalExtent - thickness, (double)bounds.top2 + height + verticalMargin);
		    }

		    if (horizontalMargin >= 0.0)
		    {
			    // A negative vertical margin is clamped to 0 so the side bars still cover at least
			    // the drawing's height.
			    double verticalExtent = Math.Max(verticalMargin, 0.0);
			    leftBarrier = graph.CreateNode();
			    graph.SetSize(leftBarrier, thickness, height + 2.0 * verticalExtent);
			    graph.SetLocation(leftBarrier, (double)bounds.left2 - horizontalMargin - thickness, (double)bounds.top2 - verticalExtent);
			    rightBarrier = graph.CreateNode();
			    graph.SetSize(rightBarrier, thickness, height + 2.0 * verticalExtent);
			    graph.SetLocation(rightBarrier, (double)bounds.left2 + width + horizontalMargin, (double)bounds.top2 - verticalExtent);
		    }

		    // The barrier nodes have no entry in the node id provider. The wrapper falls back to
		    // the node itself, so every node has a non-null id while the router runs; the original
		    // provider is put back afterwards.
		    IDataProvider nodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		    if (nodeIds != null)
		    {
			    graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new PartitionLayout.ChannelInterEdgeRouter.FallbackDataProvider(nodeIds));
		    }

		    this.channelRouter.ApplyLayout(graph);
		    if (nodeIds != null)
		    {
			    graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIds);
		    }

		    // Barriers are removed in reverse creation order; each one is removed only if its axis
		    // had a non-negative margin.
		    if (rightBarrier != null)
		    {
			    graph.RemoveNode(rightBarrier);
		    }

		    if (leftBarrier != null)
		    {
			    graph.RemoveNode(leftBarrier);
		    }

		    if (bottomBarrier != null)
		    {
			    graph.RemoveNode(bottomBarrier);
		    }

		    if (topBarrier != null)
		    {
			    graph.RemoveNode(topBarrier);
		    }
	    }
	    private ChannelEdgeRouter channelRouter;
	    private object affectedEdgesKey;
	    private bool routeInterEdgesOnly;
	    private double marginRatio;

	    /// <summary>
	    /// Returns the wrapped provider's value, or the data holder itself when that value is null.
	    /// </summary>
	    private sealed class FallbackDataProvider : DataProviderAdapter
	    {
		    public FallbackDataProvider(IDataProvider provider)
		    {
			    this.provider = provider;
		    }

		    public override object Get(object dataHolder)
		    {
			    object obj = this.provider.Get(dataHolder);
			    if (obj != null)
			    {
				    return obj;
			    }

			    return dataHolder;
		    }

		    private readonly IDataProvider provider;
	    }
	}


	/// <summary>
	/// Adapts the polyline EdgeRouter to the inter-edge router contract; without a given router a
	/// new EdgeRouter is used.
	/// </summary>
	internal class PolylineInterEdgeRouter : IInterEdgeRouter
	{
	    public PolylineInterEdgeRouter(EdgeRouter router = null)
	    {
		    this.edgeRouter = (router ?? new EdgeRouter(null));
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual object GetAffectedEdgesKey()
	    {
		    return this.edgeRouter.AffectedEdgesDpKey;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetAffectedEdgesKey(object key)
	    {
		    this.edgeRouter.AffectedEdgesDpKey = key;
	    }

	    public virtual bool RouteInterEdgesOnly
	    {
		    get
		    {
			    return this.routeInterEdgesOnly;
		    }
		    set
		    {
			    this.routeInterEdgesOnly = value;
		    }
	    }

	    /// <summary>
	    /// Routes with the polyline EdgeRouter. In inter-edges-only mode it temporarily puts the
	    /// inter-edge marks under the router's affected-edges key, and afterwards restores whatever
	    /// provider was registered there before.
	    /// </summary>
	    public virtual void RouteInterEdges(LayoutGraph graph, IDataProvider clusterIDDP, IDataProvider interEdgeDP)
	    {
		    object key = this.GetAffectedEdgesKey();
		    IDataProvider dataProvider = graph.GetDataProvider(key);
		    if (this.routeInterEdgesOnly)
		    {
			    graph.AddDataProvider(key, interEdgeDP);
			    this.edgeRouter.AffectedEdgesDpKey = key;
			    this.edgeRouter.Scope = Scope.RouteAffectedEdges;
		    }
		    else
		    {
			    this.edgeRouter.Scope = Scope.RouteAllEdges;
		    }

		    this.edgeRouter.ApplyLayout(graph);
		    if (this.routeInterEdgesOnly)
		    {
			    graph.RemoveDataProvider(key);
			    if (dataProvider != null)
			    {
				    graph.AddDataProvider(key, dataProvider);
			    }
		    }
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual EdgeRouter GetEdgeRouter()
	    {
		    return this.edgeRouter;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetEdgeRouter(EdgeRouter router)
	    {
		    this.edgeRouter = router;
	    }
	    internal EdgeRouter edgeRouter;

	    private bool routeInterEdgesOnly;
	}
	internal class EdgeBetweennessPartitionFinder : IPartitionFinder
	{
	    public EdgeBetweennessPartitionFinder(int minimum = 0, int maximum = 2147483647)
	    {
		    this.minimumPartitionCount = minimum;
		    this.maximumPartitionCount = maximum;
	    }

	    /// <summary>
	    /// Each connected component ends up as at least one partition, so the maximum is raised by
	    /// componentCount - 1 to allow the requested number of splits on top of the components.
	    /// </summary>
	    public virtual void FindPartitions(LayoutGraph graph, INodeMap clusterIDMap)
	    {
		    int componentCount = GraphConnectivity.ConnectedComponents(graph).Length;
		    int maximum = this.maximumPartitionCount;
		    if (componentCount > 1)
		    {
			    maximum += componentCount - 1;
			    // Guards against int overflow. With the default maximum of int.MaxValue and 3
			    // components the sum wraps to a negative value, so the configured maximum is used
			    // unchanged instead.
			    if (maximum <= 0)
			    {
				    maximum = this.maximumPartitionCount;
			    }
		    }
		    // The minimum is capped at the node count because there cannot be more partitions than
		    // nodes.
		    Groups.EdgeBetweennessClustering(graph, clusterIDMap, false, Math.Min(this.minimumPartitionCount, graph.N), maximum, null);
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual int GetMaximumPartitionCount()
	    {
		    return this.maximumPartitionCount;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetMaximumPartitionCount(int count)
	    {
		    if (count < 0)
		    {
			    throw new System.ArgumentException("Negative maximum partition count: " + count);
		    }
		    this.maximumPartitionCount = count;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual int GetMinimumPartitionCount()
	    {
		    return this.minimumPartitionCount;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetMinimumPartitionCount(int count)
	    {
		    if (count < 0)
		    {
			    throw new System.ArgumentException("Negative minimum partition count: " + count);
		    }
		    this.minimumPartitionCount = count;
	    }
	    internal int minimumPartitionCount;
	    internal int maximumPartitionCount = 2147483647;
	}
	/// <summary>
	/// Arranges partitions with ComponentLayout. A supplied layout is used exactly as given; only
	/// the default one is set to PackedCompactRectangle.
	/// </summary>
	internal class ComponentPartitionPlacer : IPartitionPlacer
	{
	    public ComponentPartitionPlacer(ComponentLayout layout = null)
	    {
		    if (layout != null)
		    {
			    this.componentLayout = layout;
			    return;
		    }
		    this.componentLayout = new ComponentLayout(null);
		    this.componentLayout.Style = ComponentArrangementStyles.PackedCompactRectangle;
	    }

	    public virtual void PlacePartitions(LayoutGraph graph, IDataProvider clusterIDDP, IDataProvider interEdgeDP)
	    {
		    // Hiding the inter-partition edges turns every partition into its own connected
		    // component, which is what ComponentLayout arranges. The edges are unhidden right
		    // after.
		    LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		    layoutGraphHider.Hide(new EdgeList(graph.GetEdgeCursor(), interEdgeDP));
		    this.componentLayout.ApplyLayout(graph);
		    layoutGraphHider.UnhideAll();
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual ComponentLayout GetComponentLayout()
	    {
		    return this.componentLayout;
	    }

	    [System.Runtime.CompilerServices.SpecialName]
	    public virtual void SetComponentLayout(ComponentLayout layout)
	    {
		    this.componentLayout = layout;
	    }
	    internal ComponentLayout componentLayout;
	}
    }
}
