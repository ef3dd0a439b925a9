namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Where a node sits among the layers of a group it is merged with; the setter of
  /// HierarchicLayout.GroupAlignmentPolicy accepts these three values only, and GroupedLayerer
  /// reads 18 as the first layer, 34 as the last and 66 as the middle.
  /// </summary>
  public enum GroupAlignmentPolicy : sbyte
  {
    Top = 18,
    Bottom = 34,
    Center = 66,
  }
}
