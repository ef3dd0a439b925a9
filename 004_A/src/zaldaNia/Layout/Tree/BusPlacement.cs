/*
 * Lists three bus placements, Leading, Trailing and Center, valued 0 to 2.
 */
namespace zaldaNia.Layout.Tree
{
  public enum BusPlacement
  {
    Leading,
    Trailing,
    Center,
  }
}
