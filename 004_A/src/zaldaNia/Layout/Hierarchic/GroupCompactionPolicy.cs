namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// How far SimplexNodePlacer pulls the contents of group nodes together: None (0) keeps the
  /// groups as wide as their layers give, Maximal (1) compacts them as far as the constraints allow.
  /// </summary>
  public enum GroupCompactionPolicy : sbyte
  {
    None = 0,
    Maximal = 1,
  }
}
