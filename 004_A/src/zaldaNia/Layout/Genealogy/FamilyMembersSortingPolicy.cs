namespace zaldaNia.Layout.Genealogy
{
  /// <summary>
  /// The order of the members of a family. FamilyTreeLayout compares the raw values: 0 keeps
  /// the given order, 1 and 3 put females or males first where possible, 2 and 4 always.
  /// </summary>
  public enum FamilyMembersSortingPolicy
  {
    DoNotSort = 0,
    FemaleFirst = 1,
    FemaleAlways = 2,
    MaleFirst = 3,
    MaleAlways = 4,
  }
}
