namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Options for routing recursive edges in the layouter.
  /// </summary>
  public enum RecursiveEdgeStyle
  {
    /// <summary>
    /// Uses int as the backing type, unlike most sibling enums that use sbyte.
    /// </summary>
    Off,
    Directed,
    Undirected,
  }
}
