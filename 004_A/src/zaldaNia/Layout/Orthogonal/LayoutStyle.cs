namespace zaldaNia.Layout.Orthogonal
{
  /// <summary>
  /// Describes the predefined layout styles.
  /// The styles define the appearance of the orthogonal layout.
  /// </summary>
  public enum LayoutStyle : sbyte
  {
    /// <summary>
    /// Explicit gap: FixedMixed is 5 and FixedBox is 6, and there is no 4.
    /// </summary>
    Normal,
    Uniform,
    Box,
    Mixed,
    FixedMixed = 5,
    FixedBox = 6,
  }
}
