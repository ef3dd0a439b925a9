/*
 * Declares the single sequencing call over a graph's layers.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ISequencer
  {
    void SequenceNodeLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);
  }
}
