namespace zaldaNia.Layout.Organic
{
  /// <summary>
  /// Member order 0 to 2 gives the values.
  /// </summary>
  public enum Scope : sbyte
  {
    All,
    MainlySubset,
    Subset,
    /// <summary>The name <see cref="ClassicOrganicLayout"/> uses for <see cref="MainlySubset"/>.</summary>
    MainSubset = MainlySubset,
  }
}
