/*
 * Switches an EdgeRouter to the affected-edges scope and registers a substitute edge-selection
 * provider under its affected-edges key, then later puts the original scope and provider back.
 * ValidateDataProvider checks that the provider the current scope reads is registered.
 * ApplyDataProvider records the old scope and old provider, and RestoreScope reads those saved
 * values, so it must follow ApplyDataProvider on the same instance.
 */
using Edge = zaldaNia.Algorithms.Edge;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using DataProviderAdapter = zaldaNia.Algorithms.Util.DataProviderAdapter;
using EdgeRouter = zaldaNia.Layout.Router.Polyline.EdgeRouter;
using Scope = zaldaNia.Layout.Router.Scope;

internal class LayoutPreparation
{
	private IDataProvider oldAffectedEdgesProvider;

	private LayoutGraph graph;
	private EdgeRouter router;
	sbyte oldScope;

	public LayoutPreparation(LayoutGraph graph, EdgeRouter router)
	{
		this.graph = graph;
		this.router = router;
	}

	public virtual void ValidateDataProvider()
	{
		if (router.Scope == Scope.RouteAffectedEdges)
		{
			object dpKey = router.AffectedEdgesDpKey;
			if (graph.GetDataProvider(dpKey) == null)
			{
				throw new System.InvalidOperationException("No DataProvider " + dpKey + " registered with graph!");
			}
		}
		else if (router.Scope == Scope.RouteEdgesAtAffectedNodes)
		{
			object dpKey = router.AffectedNodesDpKey;
			if (graph.GetDataProvider(dpKey) == null)
			{
				throw new System.InvalidOperationException("No DataProvider " + dpKey + " registered with graph!");
			}
		}
	}

	public virtual void ApplyDataProvider()
	{
		oldScope = (sbyte)router.Scope;
		router.Scope = Scope.RouteAffectedEdges;

		object key = router.AffectedEdgesDpKey;

		oldAffectedEdgesProvider = graph.GetDataProvider(key);

		IDataProvider dpAffectedNodes = graph.GetDataProvider(router.AffectedNodesDpKey);

		IDataProvider dpSpecialEdges = null;
		if ((Scope) oldScope == Scope.RouteAllEdges)
		{
			// Under RouteAllEdges every edge counts as affected, so the substitute answers true
			// for all of them.
			dpSpecialEdges = new TrueDataProvider();
		}
		else if ((Scope) oldScope == Scope.RouteEdgesAtAffectedNodes)
		{
			dpSpecialEdges = new EndpointDataProvider(dpAffectedNodes);
		}

		if (dpSpecialEdges != null)
		{
			router.Scope = Scope.RouteAffectedEdges;
			graph.AddDataProvider(key, dpSpecialEdges);
		}
	}

	private sealed class TrueDataProvider : DataProviderAdapter
	{
		public TrueDataProvider()
		{
		}

		public override bool GetBool(object dataHolder)
		{
			return true;
		}
	}

	private sealed class EndpointDataProvider : DataProviderAdapter
	{
		private readonly IDataProvider dpAffectedNodes;

		public EndpointDataProvider(IDataProvider dpAffectedNodes)
		{
			this.dpAffectedNodes = dpAffectedNodes;
		}


		/// <summary>
		/// An edge is selected when either endpoint is marked by the affected-nodes provider; with
		/// no such provider registered, every edge is selected.
		/// </summary>
		public override bool GetBool(object dataHolder)
		{
			Edge edge = (Edge) dataHolder;
			return dpAffectedNodes == null ? true : (dpAffectedNodes.GetBool(edge.Source) || dpAffectedNodes.GetBool(edge.Target));
		}
	}

	public virtual void RestoreScope()
	{
		// If the router was already in the affected-edges scope, ApplyDataProvider registered
		// nothing, so there is nothing to undo.
		if ((Scope) oldScope != Scope.RouteAffectedEdges)
		{
			object key = router.AffectedEdgesDpKey;
			// Put back the provider that was registered before, or remove the key if there was
			// none.
			if (oldAffectedEdgesProvider != null)
			{
				graph.AddDataProvider(key, oldAffectedEdgesProvider);
			}
			else
			{
				graph.RemoveDataProvider(key);
			}

			router.Scope = (Scope) oldScope;
		}
	}
}
