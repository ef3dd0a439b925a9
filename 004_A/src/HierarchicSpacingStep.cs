/*
 * Copies spacing onto a hierarchic layout. The minimum layer distance is the larger of node and
 * layer distance, so node 20 and layer 15 gives 20.
 */
using System;

internal class HierarchicSpacingStep : IConfigurable {
  private readonly zaldaNia.Layout.Hierarchic.HierarchicLayout hierarchicLayout;

  public virtual void Apply(LayoutSpacing spacing) {
    this.hierarchicLayout.MinimumLayerDistance = Math.Max((double) spacing.NodeDistance(), spacing.LayerDistance());
    this.hierarchicLayout.NodeToNodeDistance = (double) spacing.NodeDistance();
  }

  internal HierarchicSpacingStep(zaldaNia.Layout.Hierarchic.HierarchicLayout hierarchicLayout) {
    this.hierarchicLayout = hierarchicLayout;
  }
}
