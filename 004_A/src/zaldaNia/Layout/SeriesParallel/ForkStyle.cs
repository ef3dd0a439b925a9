namespace zaldaNia.Layout.SeriesParallel
{
  /// <summary>Defines the fork style for an edge at a node.</summary>
  public enum ForkStyle : sbyte
  {
    /// <summary>
    /// OutsideNode is 0 and therefore the default value.
    /// </summary>
    OutsideNode,
    AtNode,
  }
}
