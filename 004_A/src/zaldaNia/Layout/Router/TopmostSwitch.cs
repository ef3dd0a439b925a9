/*
 * Lets the router run on an explicit edge selection, whatever sphere of action it was set to. Pre
 * checks that the data provider the current sphere requires exists. Install saves the sphere and
 * the selected-edges provider and puts in a provider that marks the same edges, and Post puts both
 * back. Post depends on the state Install saved, so the three must run in that order around the
 * routing.
 */
namespace zaldaNia.Layout.Router
{
	using zaldaNia.Algorithms;
	using zaldaNia.Layout;
	using zaldaNia.Layout.Router.Polyline;
	
	/// <summary>  Temporarily replaces the sphere of action of the router by an equivalent edge selection.
	/// </summary>
	internal class TopmostSwitch
	{
		private LayoutGraph layoutGraph;
		private EdgeRouter router;
		/// <summary>
		/// Sphere and provider saved by Install and restored by Post.
		/// </summary>
		private SphereOfAction oldSphereOfAction;
		private IDataProvider oldSelectedEdgesProvider;
		
		/// <summary>constructor
		/// </summary>
		public TopmostSwitch(LayoutGraph graph, EdgeRouter router)
		{
			this.layoutGraph = graph;
			this.router = router;
		}
		
		/// <summary>check for data provider
		/// </summary>
		public virtual void  Pre()
		{
			// Throws InvalidOperationException when the sphere needs a selection provider that is
			// not registered; without this check, the node-based provider Install creates would
			// treat every edge as selected.
			if (router.SphereOfAction == SphereOfAction.RouteSelectedEdges)
			{
				object selectedEdgesKey = router.SelectedEdgesDpKey;
				IDataProvider selectedEdges = layoutGraph.GetDataProvider(selectedEdgesKey);
				if (selectedEdges == null)
				{
					throw new System.InvalidOperationException("No DataProvider " + selectedEdgesKey + " registered with graph!");
				}
			}
			else if (router.SphereOfAction == SphereOfAction.RouteEdgesAtSelectedNodes)
			{
				object selectedNodesKey = router.SelectedNodesDpKey;
				IDataProvider selectedNodes = layoutGraph.GetDataProvider(selectedNodesKey);
				if (selectedNodes == null)
				{
					throw new System.InvalidOperationException("No DataProvider " + selectedNodesKey + " registered with graph!");
				}
			}
		}
		
		/// <summary>installs the dataprovider that marks the edges to route as selected
		/// </summary>
		public virtual void  Install()
		{
			oldSphereOfAction = router.SphereOfAction;
			// From here on the router routes only the edges marked under the selected-edges key.
			router.SphereOfAction = SphereOfAction.RouteSelectedEdges;
			object selectedEdgesKey = router.SelectedEdgesDpKey;
			// The previous provider, possibly null, is saved so that Post can restore or remove
			// it.
			oldSelectedEdgesProvider = layoutGraph.GetDataProvider(selectedEdgesKey);
			IDataProvider selectedNodesProvider = layoutGraph.GetDataProvider(router.SelectedNodesDpKey);
			
			IDataProvider newSelectedEdgesProvider = null;
			// Only the all-edges and selected-nodes spheres get a new provider; with
			// RouteSelectedEdges the existing provider already marks the edges.
			if (oldSphereOfAction == SphereOfAction.RouteAllEdges)
			{
				newSelectedEdgesProvider = new AllEdgesProvider();
			}
			else if (oldSphereOfAction == SphereOfAction.RouteEdgesAtSelectedNodes)
			{
				newSelectedEdgesProvider = new EdgesAtSelectedNodesProvider(selectedNodesProvider);
			}
			
			if (newSelectedEdgesProvider != null)
			{
				router.SphereOfAction = SphereOfAction.RouteSelectedEdges;
				layoutGraph.SetDataProvider(selectedEdgesKey, newSelectedEdgesProvider);
			}
		}
		
		/// <summary>set the dataprovider back or remove it
		/// </summary>
		public virtual void  Post()
		{
			// When the old sphere was RouteSelectedEdges, Install replaced nothing, so there is
			// nothing to restore.
			if (oldSphereOfAction != SphereOfAction.RouteSelectedEdges)
			{
				object selectedEdgesKey = router.SelectedEdgesDpKey;
				// A null saved provider means the key was unregistered before Install, so the
				// installed provider is removed rather than set to null.
				if (oldSelectedEdgesProvider == null)
				{
					layoutGraph.RemoveDataProvider(selectedEdgesKey);
				}
				else
				{
					layoutGraph.SetDataProvider(selectedEdgesKey, oldSelectedEdgesProvider);
				}
				
				router.SphereOfAction = oldSphereOfAction;
			}
		}
		
		private sealed class AllEdgesProvider:DataProviderAdapter
		{
			public AllEdgesProvider()
			{
			}
			
			public override bool GetBool(object dataHolder)
			{
				return true;
			}
		}
		
		private sealed class EdgesAtSelectedNodesProvider:DataProviderAdapter
		{
			private readonly IDataProvider selectedNodes;
			
			public EdgesAtSelectedNodesProvider(IDataProvider selectedNodes)
			{
				this.selectedNodes = selectedNodes;
			}
			
			/// <summary>
			/// Reads the node selection at query time: an edge counts when its source or target is
			/// selected, and every edge counts when no node provider exists.
			/// </summary>
			public override bool GetBool(object dataHolder)
			{
				Edge edge = (Edge) dataHolder;
				if (selectedNodes == null)
				{
					return true;
				}
				if (selectedNodes.GetBool(edge.Source))
				{
					return true;
				}
				return selectedNodes.GetBool(edge.Target);
			}
		}
	}
}
