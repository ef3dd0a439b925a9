/*
 * Lists eight root alignments, valued 0 to 7 in declaration order.
 */
namespace zaldaNia.Layout.Tree
{
  public enum RootAlignment : sbyte
  {
    LeadingOffset,
    Leading,
    Center,
    Median,
    Trailing,
    TrailingOffset,
    TrailingOnBus,
    LeadingOnBus,
  }
}
