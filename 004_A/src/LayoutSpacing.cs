/*
 * Immutable pair of spacing values, an integer node distance and a floating layer distance, read
 * by the steps that configure specific layouts.
 */
using System.Runtime.CompilerServices;

internal class LayoutSpacing {
  private readonly int nodeDistance;

  private readonly double layerDistance;

  [SpecialName]
  public virtual int NodeDistance() {
    return this.nodeDistance;
  }

  [SpecialName]
  public virtual double LayerDistance() {
    return this.layerDistance;
  }

  internal LayoutSpacing(int nodeDistance, double layerDistance) {
    this.nodeDistance = nodeDistance;
    this.layerDistance = layerDistance;
  }
}
