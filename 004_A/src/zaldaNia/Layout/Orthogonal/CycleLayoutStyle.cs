namespace zaldaNia.Layout.Orthogonal
{
  /// <summary>
  /// Specifies how cycles should be drawn.
  /// </summary>
  public enum CycleLayoutStyle : sbyte
  {
    /// <summary>Indicates that cycles should be drawn like any other nodes.</summary>
    None,
    /// <summary>
    /// The two circular styles are 1 and 2; None stays at 0.
    /// </summary>
    CircularWithNodesAtCorners,
    CircularWithBendsAtCorners,
  }
}
