/*
 * Works out the smallest horizontal gap allowed between two neighbouring nodes in a layer. It uses
 * four optional per-node double values that callers register on the graph under the public keys.
 * Initialize looks up and caches the providers, GetMinDistance reads them for each pair, and
 * Dispose clears the cache again. The result is the larger of two numbers: the sum of the two
 * facing borders, or the larger of the two minimum distances.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class BorderDistanceCalculator : IDrawingDistanceCalculator
{
  public static readonly NodeDpKey<double> LeftBorderDpKey = new NodeDpKey<double>(typeof (BorderDistanceCalculator), "LeftBorderDpKey");
  public static readonly NodeDpKey<double> RightBorderDpKey = new NodeDpKey<double>(typeof (BorderDistanceCalculator), "RightBorderDpKey");
  public static readonly NodeDpKey<double> LeftMinDistanceDpKey = new NodeDpKey<double>(typeof (BorderDistanceCalculator), "LeftMinDistanceDpKey");
  public static readonly NodeDpKey<double> RightMinDistanceDpKey = new NodeDpKey<double>(typeof (BorderDistanceCalculator), "RightMinDistanceDpKey");
  private IDataProvider leftBorderProvider;
  private IDataProvider rightBorderProvider;
  private IDataProvider leftMinDistanceProvider;
  private IDataProvider rightMinDistanceProvider;
  private bool active;

  public virtual void Initialize(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, ILayoutDataProvider layoutDataProvider)
  {
    this.leftBorderProvider = graph.GetDataProvider(BorderDistanceCalculator.LeftBorderDpKey);
    this.rightBorderProvider = graph.GetDataProvider(BorderDistanceCalculator.RightBorderDpKey);
    this.leftMinDistanceProvider = graph.GetDataProvider(BorderDistanceCalculator.LeftMinDistanceDpKey);
    this.rightMinDistanceProvider = graph.GetDataProvider(BorderDistanceCalculator.RightMinDistanceDpKey);
    // When no provider is registered, active stays false and GetMinDistance returns 0 without
    // reading anything.
    this.active = this.leftMinDistanceProvider != null || this.rightMinDistanceProvider != null || (this.leftBorderProvider != null || this.rightBorderProvider != null);
  }

  public virtual void Dispose(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, ILayoutDataProvider layoutDataProvider)
  {
    this.leftMinDistanceProvider = null;
    this.rightMinDistanceProvider = null;
    this.leftBorderProvider = null;
    this.rightBorderProvider = null;
    this.active = false;
  }

  public virtual double GetMinDistance(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayer layer, ILayoutDataProvider layoutDataProvider, zaldaNia.Algorithms.Node left, zaldaNia.Algorithms.Node right)
  {
    if (!this.active)
      return 0.0;
    // The right node's left border and the left node's right border face each other across the
    // gap, so they are added together. A null node, as at the end of a layer, adds 0.
    double rightNodeBorder = this.leftBorderProvider == null || right == null ? 0.0 : this.leftBorderProvider.GetDouble(right);
    double leftNodeBorder = this.rightBorderProvider == null || left == null ? 0.0 : this.rightBorderProvider.GetDouble(left);
    // Of the two minimum distances, only the larger counts. Example: borders 5 and 3 with minimum
    // distances 4 and 10 give Max(5 + 3, Max(4, 10)) = 10.
    double a = Math.Max(this.leftMinDistanceProvider == null || right == null ? 0.0 : this.leftMinDistanceProvider.GetDouble(right), this.rightMinDistanceProvider == null || left == null ? 0.0 : this.rightMinDistanceProvider.GetDouble(left));
    return Math.Max(rightNodeBorder + leftNodeBorder, a);
  }
}
