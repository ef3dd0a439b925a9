/*
 * Lists four port styles, valued 0 to 3 in declaration order.
 */
namespace zaldaNia.Layout.Tree
{
  public enum PortStyle
  {
    NodeCenter,
    BorderCenter,
    BorderDistributed,
    PortConstraintsAware,
  }
}
