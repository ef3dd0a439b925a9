using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Gives the minimum distance between two neighbouring nodes of a layer; the node placer asks
  /// it between Initialize and Dispose.
  /// </summary>
  public interface IDrawingDistanceCalculator
  {
    void Initialize(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider);

    /// <summary>
    /// Distance between the right border of left and the left border of right; left may be null
    /// for the first node of the layer and right null for the last.
    /// </summary>
    double GetMinDistance(LayoutGraph graph, ILayer layer, ILayoutDataProvider layoutDataProvider, Node left, Node right);

    void Dispose(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider);
  }
}
