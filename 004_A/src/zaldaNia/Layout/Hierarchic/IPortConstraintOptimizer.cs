/*
 * Declares two port optimization hooks, one after layering and one after sequencing, that share
 * the same parameters.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface IPortConstraintOptimizer
  {
    void OptimizeAfterLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

    void OptimizeAfterSequencing(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);
  }
}
