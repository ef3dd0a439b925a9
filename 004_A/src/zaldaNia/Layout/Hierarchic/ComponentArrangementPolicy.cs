namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// How HierarchicLayout places the components of a disconnected graph: Compact (0) packs them
  /// to a good aspect ratio with AspectRatioComponentLayerer, Topmost (1, the default) aligns them
  /// at the top with MultiComponentLayerer.
  /// </summary>
  public enum ComponentArrangementPolicy : sbyte
  {
    Compact = 0,
    Topmost = 1,
  }
}
