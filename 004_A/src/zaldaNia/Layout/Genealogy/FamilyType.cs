namespace zaldaNia.Layout.Genealogy
{
  /// <summary>
  /// The kind of a node of a family tree: an individual (male or female) or a family node that
  /// links the parents with their children.
  /// </summary>
  public enum FamilyType
  {
    Male,
    Female,
    Family,
  }
}
