/*
 * Lists six leaf placements, valued 0 to 5 in declaration order.
 */
namespace zaldaNia.Layout.Tree
{
  public enum LeafPlacement : sbyte
  {
    LeavesStacked,
    LeavesStackedLeft,
    LeavesStackedRight,
    LeavesStackedLeftAndRight,
    AllLeavesOnSameLayer,
    SiblingsOnSameLayer,
  }
}
