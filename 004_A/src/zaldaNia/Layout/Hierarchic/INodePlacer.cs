/*
 * Declares node placement as two calls, one for layer coordinates and one for sequence
 * coordinates, which also takes a distance calculator.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface INodePlacer
  {
    void AssignLayerCoordinates(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, ILayers layers);

    void AssignSequenceCoordinates(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, ILayers layers, IDrawingDistanceCalculator drawingDistanceCalculator);
  }
}
