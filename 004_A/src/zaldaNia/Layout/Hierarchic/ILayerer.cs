/*
 * Declares the step that assigns the nodes of a graph to layers.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayerer
  {
    void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider);
  }
}
