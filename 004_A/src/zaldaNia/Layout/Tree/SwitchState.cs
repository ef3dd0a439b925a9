namespace zaldaNia.Layout.Tree
{
  /// <summary>
  /// The orientation of DelegatingNodePlacer: with Horizontal the primary children go left and
  /// the secondary children right of the root, with Vertical above and below it.
  /// </summary>
  public enum SwitchState : sbyte
  {
    Horizontal = 0,
    Vertical = 1,
  }
}
