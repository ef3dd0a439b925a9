namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes the different modes for including node labels in the layout process.
  /// </summary>
  public enum NodeLabelMode : sbyte
  {
    /// <summary>
    /// Member order 0 to 3 gives the values.
    /// </summary>
    Never,
    ConsiderForSelfLoops,
    ConsiderForDrawing,
    ConsiderForRouting,
  }
}
