/*
 * Lists two edge routing styles: Plain is 0 and Orthogonal is 1.
 */
namespace zaldaNia.Layout.Tree
{
  public enum EdgeRoutingStyle
  {
    Plain,
    Orthogonal,
  }
}
