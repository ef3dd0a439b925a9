namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Routing style of the edges in RoutingStyle; RoutingStyle accepts 0, 1 and 2 only.
  /// SubComponentLayoutStage counts the styles by number and routes orthogonally when style 0 wins.
  /// </summary>
  public enum EdgeRoutingStyle : sbyte
  {
    Orthogonal = 0,
    Polyline = 1,
    Octilinear = 2,
  }
}
