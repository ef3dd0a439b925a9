namespace zaldaNia.Layout.Router
{
  /// <summary>
  /// Specifies whether the layout algorithm should reconsider edges that are not affected by layout changes.
  /// </summary>
  public enum Scope : sbyte
  {
    /// <summary>
    /// RouteEdgesAtAffectedNodes is 4, leaving a gap after the value 1.
    /// </summary>
    RouteAllEdges,
    RouteAffectedEdges,
    RouteEdgesAtAffectedNodes = 4,
  }
}
