namespace zaldaNia.Layout.Router
{
  /// <summary>
  /// Represents the channel orientation for a monotonic path.
  /// </summary>
  public enum ChannelOrientation : sbyte
  {
    /// <summary>
    /// Vertical is 0 and therefore the default value.
    /// </summary>
    Vertical,
    Horizontal,
  }
}
