namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes the supported weighting heuristics  for edges between
  /// normal nodes.
  /// </summary>
  public enum WeightHeuristic : sbyte
  {
    /// <summary>
    /// Barycenter is 0 and therefore the default value.
    /// </summary>
    Barycenter,
    Median,
  }
}
