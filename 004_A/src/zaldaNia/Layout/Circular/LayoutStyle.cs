namespace zaldaNia.Layout.Circular
{
  /// <summary>
  /// How CircularLayout partitions the graph into circles. The values are passed on as the
  /// grouping mode of the partition graph (LayoutGraphAdapter.ApplyGroupingMode): 0 groups by
  /// biconnected components, 1 builds isolated biconnected groups, 2 reads the custom groups.
  /// </summary>
  public enum LayoutStyle : sbyte
  {
    BccCompact = 0,
    BccIsolated = 1,
    CustomGroups = 2,
    SingleCycle = 3,
  }
}
