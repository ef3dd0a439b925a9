/*
 * Declares port assignment over a layered graph, given an IItemFactory.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface IPortAllocator
  {
    void AssignPorts(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);
  }
}
