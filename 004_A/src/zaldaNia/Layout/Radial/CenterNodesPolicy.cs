/*
 * Lists four center node policies, valued 0 to 3 in declaration order.
 */
namespace zaldaNia.Layout.Radial
{
  public enum CenterNodesPolicy : sbyte
  {
    Directed,
    Centrality,
    WeightedCentrality,
    Custom,
  }
}
