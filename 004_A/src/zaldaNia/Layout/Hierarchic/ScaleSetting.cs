namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Kinds of incremental hint (HierarchicLayoutCore.IncrementalHint.HintType). Negative (-1) is
  /// the default hint of a fixed node; Unset (0) is the layer hint, which the code also tests as
  /// the number 0; Minimal the sequence hint; Small the group hint (2, as GroupConstraintBuilder
  /// expects); Large, Bigger and Maximal the exact-coordinate, exact-sequence and exact-layer hints,
  /// numbered 4, 5 and 6 as the KSE/ABE build of SimplexNodePlacer numbers them.
  /// </summary>
  public enum ScaleSetting : sbyte
  {
    Negative = -1,
    Unset = 0,
    Minimal = 1,
    Small = 2,
    Large = 4,
    Bigger = 5,
    Maximal = 6,
  }
}
