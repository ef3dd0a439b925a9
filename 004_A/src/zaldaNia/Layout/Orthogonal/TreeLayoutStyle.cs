namespace zaldaNia.Layout.Orthogonal
{
  /// <summary>
  /// Specifies how trees should be drawn.
  /// </summary>
  public enum TreeLayoutStyle : sbyte
  {
    /// <summary>Indicates that trees should be drawn like any other nodes.</summary>
    None,
    /// <summary>
    /// The values run from 1 to 4 after None at 0.
    /// </summary>
    Default,
    Integrated,
    Compact,
    AspectRatio,
  }
}
