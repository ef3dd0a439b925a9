using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// The edge routing step of the hierarchic layout, called at fixed points of the run: Prepare,
  /// SortLayers, RouteLayers, OptimizeLayers, BalanceLayers, FinishLayers and CompactLayers.
  /// </summary>
  public interface ILayeringStage
  {
    void Prepare(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider);

    void SortLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void RouteLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void OptimizeLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void BalanceLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void FinishLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void CompactLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    /// <summary>
    /// Called by the item factory for each edge it inserts at node in layer.
    /// </summary>
    void ProcessEdges(LayoutGraph graph, ILayer layer, IEdgeData edgeData, IItemFactory itemFactory, Node node, Edge edge);
  }
}
