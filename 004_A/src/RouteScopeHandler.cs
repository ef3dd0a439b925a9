/*
 * Temporarily turns the orthogonal router's routing scope into an affected-edges scope and undoes
 * that afterward. SaveAndSwitchScope records the current scope and affected-edges provider, then
 * may register a substitute provider under that key. CopyProviderToEdgeMap does the same and then
 * snapshots the flags into an edge map. RestoreScope must follow either call: it puts back the
 * saved provider, or removes the key if there was none, and resets the scope.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

internal class RouteScopeHandler
{
  private LayoutGraph graph;
  private OrthogonalEdgeRouter router;
  private Scope savedScope;
  private IDataProvider savedAffectedEdgesProvider;
  private IEdgeMap edgeMap;

  public RouteScopeHandler(LayoutGraph graph, OrthogonalEdgeRouter router)
  {
    this.graph = graph;
    this.router = router;
  }

  internal virtual IEdgeMap GetEdgeMap()
  {
    return this.edgeMap;
  }

  public virtual void ValidateProviders()
  {
    // Each of the two selective scopes needs its marking provider; every other scope returns
    // without a check.
    if (this.router.RoutingScope == Scope.RouteAffectedEdges)
    {
      object dataProviderKey = this.router.AffectedEdgesKey();
      if (this.graph.GetDataProvider(dataProviderKey) == null)
        throw new InvalidOperationException("No DataProvider " + (dataProviderKey != null ? dataProviderKey.ToString() : null) + " registered with graph!");
    }
    else
    {
      if (this.router.RoutingScope != Scope.RouteEdgesAtAffectedNodes)
        return;
      object dataProviderKey = this.router.AffectedNodesKey();
      if (this.graph.GetDataProvider(dataProviderKey) == null)
        throw new InvalidOperationException("No DataProvider " + (dataProviderKey != null ? dataProviderKey.ToString() : null) + " registered with graph!");
    }
  }

  public virtual void CopyProviderToEdgeMap()
  {
    this.SaveAndSwitchScope();
    object dataProviderKey = this.router.AffectedEdgesKey();
    IDataProvider dataProvider = this.graph.GetDataProvider(dataProviderKey);
    if (dataProvider == null)
      return;
    // Every edge's flag is copied, so the edge map registered next no longer reads from the
    // provider it replaces.
    this.edgeMap = Maps.CreateHashedEdgeMap();
    IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      this.edgeMap.SetBool(edgeCursor.Edge, dataProvider.GetBool(edgeCursor.Edge));
      edgeCursor.Next();
    }
    this.graph.AddDataProvider(dataProviderKey, this.edgeMap);
  }

  public virtual void SaveAndSwitchScope()
  {
    this.savedScope = this.router.RoutingScope;
    this.router.RoutingScope = Scope.RouteAffectedEdges;
    object dataProviderKey = this.router.AffectedEdgesKey();
    this.savedAffectedEdgesProvider = this.graph.GetDataProvider(dataProviderKey);
    IDataProvider affectedNodesProvider = this.graph.GetDataProvider(this.router.AffectedNodesKey());
    IDataProvider replacement = null;
    // An all-edges scope is emulated by marking every edge, and an affected-nodes scope by marking
    // edges with a marked endpoint; any other scope keeps the existing provider.
    if (this.savedScope == Scope.RouteAllEdges)
      replacement = new RouteScopeHandler.AlwaysTrueProvider();
    else if (this.savedScope == Scope.RouteEdgesAtAffectedNodes)
      replacement = new RouteScopeHandler.IncidentEdgeProvider(affectedNodesProvider);
    if (replacement == null)
      return;
    this.router.RoutingScope = Scope.RouteAffectedEdges;
    this.graph.AddDataProvider(dataProviderKey, replacement);
  }

  public virtual void RestoreScope()
  {
    // Undoing is needed only if an edge map was registered or a substitute provider was installed;
    // a saved affected-edges scope with no edge map changed neither the key nor the scope.
    if (this.edgeMap != null || this.savedScope != Scope.RouteAffectedEdges)
    {
      object dataProviderKey = this.router.AffectedEdgesKey();
      if (this.savedAffectedEdgesProvider != null)
        this.graph.AddDataProvider(dataProviderKey, this.savedAffectedEdgesProvider);
      else
        this.graph.RemoveDataProvider(dataProviderKey);
      this.router.RoutingScope = this.savedScope;
    }
    this.edgeMap = null;
  }

  private sealed class AlwaysTrueProvider : DataProviderAdapter
  {
    public AlwaysTrueProvider()
    {
    }

    public override bool GetBool(object dataHolder)
    {
      return true;
    }
  }

  private sealed class IncidentEdgeProvider : DataProviderAdapter
  {
    private readonly IDataProvider affectedNodesProvider;

    public IncidentEdgeProvider(IDataProvider affectedNodesProvider)
    {
      this.affectedNodesProvider = affectedNodesProvider;
    }

    public override bool GetBool(object dataHolder)
    {
      Edge edge = (Edge) dataHolder;
      // Without an affected-nodes provider every edge counts as affected; otherwise an edge counts
      // when its source or its target is marked.
      if (this.affectedNodesProvider == null)
        return true;
      if (!this.affectedNodesProvider.GetBool(edge.Source))
        return this.affectedNodesProvider.GetBool(edge.Target);
      return true;
    }
  }
}
