namespace zaldaNia.Layout.Organic
{
  /// <summary>
  /// Member order 0 to 2 gives the values.
  /// </summary>
  public enum GroupsPolicy : sbyte
  {
    Layout,
    Fixed,
    Ignore,
    /// <summary>The name <see cref="ClassicOrganicLayout"/> uses for <see cref="Layout"/>.</summary>
    Normal = Layout,
  }
}
