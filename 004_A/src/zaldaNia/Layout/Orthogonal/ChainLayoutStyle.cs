namespace zaldaNia.Layout.Orthogonal
{
  /// <summary>
  /// Specifies how chains should be drawn.
  /// </summary>
  public enum ChainLayoutStyle : sbyte
  {
    /// <summary>Indicates that chains should be drawn like any other nodes.</summary>
    None,
    /// <summary>
    /// Straight is 1 and the two wrapped styles are 2 and 3.
    /// </summary>
    Straight,
    WrappedWithNodesAtTurns,
    WrappedWithBendsAtTurns,
  }
}
