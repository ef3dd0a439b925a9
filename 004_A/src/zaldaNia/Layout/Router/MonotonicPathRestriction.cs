namespace zaldaNia.Layout.Router
{
  /// <summary>
  /// Defines the monotonic path requirements for the generated bus edges.
  /// </summary>
  public enum MonotonicPathRestriction : sbyte
  {
    /// <summary>
    /// Both is listed after Vertical and Horizontal and has the value 3.
    /// </summary>
    None,
    Vertical,
    Horizontal,
    Both,
  }
}
