namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes ranking policies.
  /// </summary>
  public enum RankingPolicy : sbyte
  {
    /// <summary>
    /// Member order 0 to 2 gives the values.
    /// </summary>
    NoReranking,
    DownShift,
    TightTree,
  }
}
