using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
namespace zaldaNia.Layout.Router
{
	#region Class ChannelEdgeRouter
	
	/// <summary>
	/// The <see cref="ChannelEdgeRouter"/> provides orthogonal edge routes for orthogonal node layouts.
	///  It aims to produce clearly arranged and tidily joined edges by placing vertical/horizontal
	///  segments of edge routes along appropriate channels.
	/// <para>
	/// The edges are first routed by the <see cref="PathFinderStrategy"/> and then distributed
	/// by the <see cref="EdgeDistributionStrategy"/>.
	/// </para>
	/// </summary>
	public class ChannelEdgeRouter : LayoutStageBase
	{
		/// <summary>
		/// Key used by <see cref="ChannelEdgeRouter"/> to identify a subset of selected/affected edges.
		/// </summary>
		public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(ChannelEdgeRouter), "AffectedEdgesDpKey");

		/// <summary>
		/// Marks that node sizes were already validated, so a router nested in another run skips
		/// the check.
		/// </summary>
		static readonly NodeDpKey<bool> NodeSizeCheckedKey = new NodeDpKey<bool>(typeof(ChannelEdgeRouter), "ChannelEdgeRouterNodeSizeCheckedDpKey");

		ILayoutAlgorithm pathFinderStrategy;
		ILayoutAlgorithm edgeDistributionStrategy;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ChannelEdgeRouter"/> class.
		/// </summary>
		public ChannelEdgeRouter() : base(null)
		{
			// Both default stages get the same affected-edges key, so routing and distribution act
			// on the same subset of edges.
			OrthogonalPatternEdgeRouter router = new OrthogonalPatternEdgeRouter();
			router.AffectedEdgesDpKey = AffectedEdgesDpKey;
			pathFinderStrategy = router;

			OrthogonalSegmentDistributionStage router2 = new OrthogonalSegmentDistributionStage();
			router2.AffectedEdgesDpKey = AffectedEdgesDpKey;
			edgeDistributionStrategy = router2;
		}

		#endregion

		#region Algorithm Execution

		/// <summary>
		///  Routes the edges of the given graph.
		/// </summary>
		/// <param name="graph">
		///  The graph to be laid out.
		/// </param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			// Only the call that added the marker removes it again, so a marker set by an outer
			// caller survives this run.
			bool nodeSizeKeyAddedHere = false;
			if (graph.GetDataProvider(NodeSizeCheckedKey) == null)
			{
				CheckNodeSize(graph);
				graph.AddDataProvider(NodeSizeCheckedKey, DataProviders.CreateConstantDataProvider(true));
				nodeSizeKeyAddedHere = true;
			}

			ApplyLayoutCore(graph);

			AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
			abortHandler.Check();

			// With no edges both stages are skipped, but node sizes are still checked and
			// ApplyLayoutCore still runs.
			if (graph.EdgeCount > 0)
			{
				if (pathFinderStrategy != null)
				{
					// Routers derived from OrthogonalEdgeRouter are run through an adapter; any
					// other algorithm is applied as is.
					if (pathFinderStrategy is OrthogonalEdgeRouter)
					{
						new PatternRouterAdapter(pathFinderStrategy).ApplyLayout(graph);
					}
					else
					{
						pathFinderStrategy.ApplyLayout(graph);
					}
				}
				// Abort is checked between the two stages, so a cancelled run never distributes
				// half-routed edges.
				abortHandler.Check();
				if (edgeDistributionStrategy != null)
				{
					edgeDistributionStrategy.ApplyLayout(graph);
				}
			}
			if (nodeSizeKeyAddedHere)
			{
				graph.RemoveDataProvider(NodeSizeCheckedKey);
			}
		}

		/// <summary>
		/// Checks the size of the nodes in the graph.
		/// </summary>
		/// <param name="layoutGraph">The layout graph to check.</param>
		protected virtual void CheckNodeSize(LayoutGraph layoutGraph)
		{
			LayoutGraphUtilities.ValidateNodeSizes(layoutGraph);
		}

		#endregion

		/// <summary>
		/// Gets or sets the layout algorithm that finds the best routes for the edges.
		/// By default this is an <see cref="OrthogonalPatternEdgeRouter"/> instance.
		/// </summary>
		public virtual ILayoutAlgorithm PathFinderStrategy
		{
			get { return pathFinderStrategy; }
			set { pathFinderStrategy = value; }
		}

		/// <summary>
		/// Gets or sets the layout algorithm that distributes the edges that are routed on the same channel.
		/// By default this is an <see cref="OrthogonalSegmentDistributionStage"/> instance.
		/// </summary>
		public virtual ILayoutAlgorithm EdgeDistributionStrategy
		{
			get { return edgeDistributionStrategy; }
			set { edgeDistributionStrategy = value; }
		}

		#region Nested classes

		/// <summary>
		/// A route stage that handles only the affected edges when the key's data provider is
		/// present, and all edges otherwise.
		/// </summary>
		internal class ScopedRouteStage : OrthogonalEdgeRouter
		{
			public ScopedRouteStage()
			{
				SetAffectedEdgesKey(ChannelEdgeRouter.AffectedEdgesDpKey);
			}

			public override void ApplyLayout(LayoutGraph graph)
			{
				// ApplyLayoutCore runs before the scope is chosen, so it sees the graph as passed
				// in.
				ApplyLayoutCore(graph); 
				if (graph.GetDataProvider(AffectedEdgesKey()) != null)
				{
					RoutingScope = Scope.RouteAffectedEdges;
				}
				else
				{
					RoutingScope = Scope.RouteAllEdges;
				}
				TrySetOption("AllowRigModification", false);
				KeepsOrthogonalBends = false;
				base.ApplyLayout(graph);
			}
			
		}

		#endregion
		
	}
	#endregion
}
