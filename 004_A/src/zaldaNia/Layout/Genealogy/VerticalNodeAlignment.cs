namespace zaldaNia.Layout.Genealogy
{
  /// <summary>
  /// How the nodes of one generation are aligned: top is -1, center 0 (the default) and bottom
  /// 1, the values FamilyTreeLayout keeps in its alignment field.
  /// </summary>
  public enum VerticalNodeAlignment
  {
    Top = -1,
    Center = 0,
    Bottom = 1,
  }
}
