/*
 * Declares merging the layers in srcLayers into targetLayers for a layout graph.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayeredComponentsMerger
  {
    void Merge(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, ILayers srcLayers, ILayers targetLayers);
  }
}
