using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Per-edge layout record of the hierarchic layout. Source and Target views follow the edge's
  /// current direction: a reversed edge reports its stored target values as source values.
  /// </summary>
  public interface IEdgeData
  {
    double Thickness { get; }

    int CriticalEdgePriority { get; }

    double CrossingCost { get; }

    EdgeLayoutDescriptor EdgeLayoutDescriptor { get; }

    EdgeDataType Type { get; }

    /// <summary>
    /// The node this edge stands for, if it is a helper edge of a node; otherwise null.
    /// </summary>
    Node AssociatedNode { get; }

    /// <summary>
    /// The original edge this record describes, or null for helper edges without one.
    /// </summary>
    Edge AssociatedEdge { get; }

    PortConstraint SourcePortConstraint { get; }

    ICollection<object> SourcePortCandidates { get; }

    PortConstraint TargetPortConstraint { get; }

    ICollection<object> TargetPortCandidates { get; }

    object SourceGroup { get; }

    object TargetGroup { get; }

    object SourcePortGroup { get; }

    object TargetPortGroup { get; }

    object Group { get; }

    bool Reversed { get; }

    /// <summary>
    /// Whether a same-layer edge is routed above the layer; port constraints decide first, then
    /// FallbackUpperSameLayerEdge.
    /// </summary>
    bool UpperSameLayerEdge { get; }

    bool FallbackUpperSameLayerEdge { get; set; }
  }
}
