namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Values for the layout mode parameter.
  /// </summary>
  public enum LayoutMode : sbyte
  {
    /// <summary>
    /// Indicates that a given drawing of the graph can be modified only incrementally
    /// to draw an altered layout graph.
    /// </summary>
    Incremental,
    /// <summary>
    /// Indicates that a new layout should be calculated for the graph. If in this mode a given
    /// layout of the input graph exists, the algorithm will layout the graph by preserving as much as
    /// possible the relative node placement defined by this layout. Between successive runs a previously applied
    /// layout must be preserved in the input layout graph.
    /// </summary>
    FromScratch,
  }
}
