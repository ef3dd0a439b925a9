/*
 * Declares lookups from nodes, edges and their label layouts to their info records.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Multipage
{
  public interface IElementInfoManager
  {
    INodeInfo GetNodeInfo(Node node);

    IEdgeInfo GetEdgeInfo(Edge edge);

    INodeLabelInfo GetNodeLabelInfo(INodeLabelLayout nodeLabelLayout);

    IEdgeLabelInfo GetEdgeLabelInfo(IEdgeLabelLayout edgeLabelLayout);
  }
}
