namespace zaldaNia.Layout.Tabular
{
  /// <summary>
  /// Specifies how weights should be chosen when table size is not fixed.
  /// </summary>
  public enum LayoutPolicy : sbyte
  {
    /// <summary>
    /// The table is sized to fit the outermost columns/rows. The specified left and width
    /// of the table are ignored.
    /// </summary>
    AutoSize,
    /// <summary>
    /// Keeps the size of the table constant. If the columns/rows do not exactly fit
    /// inside the table, the algorithm uses the excess/shorted space to compute new
    /// weights.
    /// </summary>
    FixedSize,
    /// <summary>
    /// Uses the current weights of the columns/rows relative to each other and the table size to
    /// devise a width/height for the columns/rows. The weights will be modified to reflect the
    /// actual size that they would fit into.
    /// This setting allows for minimal changes to the layout when a columns/rows weight is changed incremental,
    /// but leads to potentially unwanted resizes of the table in the general case.
    /// </summary>
    FromSketch,
    /// <summary>
    /// The name <see cref="TabularLayout"/> uses for <see cref="AutoSize"/>, its default: a complete relayout.
    /// </summary>
    FromScratch = AutoSize,
  }
}
