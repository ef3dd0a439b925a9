/*
 * Lists three modes, Ignore, OriginalNodesOnly and AllNodes, valued 0 to 2.
 */
namespace zaldaNia.Layout.Multipage
{
  public enum GroupingMode : sbyte
  {
    Ignore,
    OriginalNodesOnly,
    AllNodes,
  }
}
