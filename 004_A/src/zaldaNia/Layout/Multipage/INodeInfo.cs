/*
 * Declares per-node info: the represented node, page number, type, id and referencing node.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Multipage
{
  public interface INodeInfo
  {
    Node RepresentedNode { get; }

    int PageNo { get; }

    NodeType Type { get; }

    object Id { get; }

    Node ReferencingNode { get; }
  }
}
