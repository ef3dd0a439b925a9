/*
 * Lists the node kinds that INodeData.Type reports, numbered 0 to 18 in declaration order.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public enum NodeDataType : sbyte
  {
    Normal,
    Bend,
    SideProxy,
    SameLayerSideProxy,
    Label,
    Group,
    SourceGroupNode,
    TargetGroupNode,
    SourceBackLoopProxy,
    TargetBackLoopProxy,
    SameLayerCenterNode,
    DistanceNode,
    GroupBegin,
    GroupEnd,
    GroupLayerDummy,
    ProxyForEdgeAtGroup,
    ProxyForContentEdgeAtGroup,
    RecursiveEdgeDummy,
    BusStructureDummy,
    /// <summary>
    /// Names under which DefaultDrawingDistanceCalculator reads the proxy kinds above.
    /// </summary>
    SelfLoopSource = SourceBackLoopProxy,
    /// <summary>
    /// Each alias equals an earlier member, so it compares equal to it, and a switch cannot have
    /// case labels for both.
    /// </summary>
    SelfLoopTarget = TargetBackLoopProxy,
    SameLayerEdge = SameLayerSideProxy,
    BackLoopSource = SideProxy,
    ProxyForFixEdgeAtGroup = ProxyForEdgeAtGroup,
  }
}
