namespace zaldaNia.Layout.Labeling
{
  /// <summary>
  /// Predefined cost strategies that can be applied to a label model.
  /// </summary>
  public enum OptimizationStrategy : sbyte
  {
    /// <summary>
    /// Balanced is 0 and therefore the default value; None is the last member.
    /// </summary>
    Balanced,
    NodeOverlap,
    LabelOverlap,
    EdgeOverlap,
    PreferredPlacement,
    None,

    /// <summary>The names the MIS labeling uses for strategies 1 to 4.</summary>
    Unbalanced = NodeOverlap,
    Quality = LabelOverlap,
    Penalty = EdgeOverlap,
    Solidity = PreferredPlacement,
  }
}
