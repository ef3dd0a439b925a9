/*
 * Declares the per-node record the hierarchic layout reads: the node's kind, layer and position,
 * its group membership, the node or edge it stands for, and border lines for each side.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Hierarchic
{
  public interface INodeData
  {
    Node GroupNode { get; }

    BorderLine GetNormalizedBorderLine(int side);

    BorderLine CreateBorderLine(int side, INodeLayout nodeLayout);

    ListCell FirstSameLayerEdgeCell { get; }

    int SameLayerEdgeCount();

    NodeDataType Type { get; }

    object GroupId { get; }

    Node AssociatedNode { get; }

    Edge AssociatedEdge { get; }

    int Layer { get; }

    int Position { get; }

    Node ParentGroupNode { get; }

    ILayers GroupLayers { get; }

    object IncrementalHint { get; }

    NodeLayoutDescriptor NodeLayoutDescriptor { get; }

    SwimlaneDescriptor SwimLaneDescriptor { get; }
  }
}
