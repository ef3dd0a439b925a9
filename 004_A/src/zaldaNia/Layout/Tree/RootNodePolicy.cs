/*
 * Lists four root node policies, valued 0 to 3 in declaration order.
 */
namespace zaldaNia.Layout.Tree
{
  public enum RootNodePolicy : sbyte
  {
    DirectedRoot,
    CenterRoot,
    WeightedCenterRoot,
    SelectedRoot,
  }
}
