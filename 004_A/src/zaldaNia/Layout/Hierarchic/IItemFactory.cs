/*
 * Declares the factory that IPortAllocator, IPortConstraintOptimizer and ISequencer receive for
 * building helper items in the hierarchic layout. These items are inserted layers; proxy, bend,
 * label, bus, distance and group-related dummy nodes; dummy edges; and the INodeData and IEdgeData
 * records that describe nodes and edges. Several builders have a counterpart that takes back what
 * they made, such as InsertLabelNodeLayer with DestroyLabelNodeLayer, CreateProxyNode with
 * DestroyProxyNode, and ConvertToLabelNode with UnconvertToLabelNode.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Hierarchic
{
  public interface IItemFactory
  {
    /// <summary>
    /// Returns the layer it inserts at the given index; unlike the label and connector layers, no
    /// Destroy counterpart is declared for it.
    /// </summary>
    ILayer InsertGroupNodeLayer(bool source, int index);

    ILayer InsertLabelNodeLayer(bool source, int index);

    /// <summary>
    /// Counterpart of InsertLabelNodeLayer; the layer passed should be one that method returned.
    /// </summary>
    void DestroyLabelNodeLayer(ILayer layer, bool useInEdges);

    ILayer InsertGroupConnectorLayer(bool upper, int index);

    void DestroyGroupConnectorLayer(ILayer layer, bool useInEdges);

    /// <summary>
    /// Returns an EdgeList, not a single Edge, for the edge passed in.
    /// </summary>
    EdgeList InsertEdge(Edge edge);

    void RegisterSameLayerEdge(Edge edge);

    void ConvertToLabelNode(Node dummyNode);

    void UnconvertToLabelNode(Node labelNode);

    /// <summary>
    /// laneDescriptor defaults to null so callers without swimlanes can omit it;
    /// CreateSameLayerSideProxy, CreateBendNode and CreateBendNodeData take the same optional
    /// argument.
    /// </summary>
    Node CreateProxyNode(Edge edge, bool source, SwimlaneDescriptor laneDescriptor = null);

    /// <summary>
    /// DestroyProxyNode returns an Edge, as do DestroySameLayerProxy and
    /// DestroySameLayerSwitchProxy; the other Destroy methods return nothing.
    /// </summary>
    Edge DestroyProxyNode(Node proxyNode);

    Node CreateSameLayerSideProxy(ILayer inLayer, Node forNode, Edge edge, SwimlaneDescriptor laneDescriptor = null);

    void DestroySameLayerSideProxy(Node proxyNode);

    Node CreateEdgeGroupNode(ILayer layer, object groupId);

    Node CreateBendNode(ILayer layer, Edge edge, SwimlaneDescriptor laneDescriptor = null);

    Node CreateDistanceNode(ILayer layer, Rectangle2D size, Edge[] edges);

    void DestroyDistanceNode(Node distanceNode);

    /// <summary>
    /// CreateDummyEdge and CreateReverseDummyEdge share one signature, with separate flags for the
    /// source and target ends.
    /// </summary>
    Edge CreateDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd);

    Edge CreateReverseDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd);

    Edge CreateRedirectedGroupEdge(Node newSource, Node newTarget, Edge groupEdge);

    Edge CreateGroupNodeConnectorEdge(Node groupNode1, Node groupNode2, Edge representative);

    Edge CreateSameLayerProxy(ILayer layer, Edge edge, Node toProxy);

    Edge DestroySameLayerProxy(Edge edge);

    Node CreateSameLayerSwitchProxy(ILayer layer, Edge edge);

    Edge DestroySameLayerSwitchProxy(Node node);

    /// <summary>
    /// Each node data creator returns an INodeData for the node passed first; the edge data
    /// creators below return IEdgeData in the same way.
    /// </summary>
    INodeData CreateNormalNodeData(Node node);

    INodeData CreateProxyNodeData(Node node, Node proxy, Edge edge);

    INodeData CreateBendNodeData(Node node, Edge edge, SwimlaneDescriptor laneDescriptor = null);

    INodeData CreateEdgeGroupNodeData(Node node, object groupId, bool source);

    Node CreateGroupBorderNode(Node groupNode, ILayer layer, NodeDataType type);

    Node CreateGroupLayerDummyNode();

    IEdgeData CreateNormalEdgeData(Edge edge);

    IEdgeData CreateSameLayerEdgeData(Edge edge);

    IEdgeData CreateSelfLoopEdgeData(Edge edge);

    void SetDirectlyConnectSameLayerEdge(Edge sameLayerEdge);

    /// <summary>
    /// Each SetTemporary method takes the edge and a value and returns an IEdgeData;
    /// SetTemporaryEdgeGroups takes two group ids, sgId and tgId.
    /// </summary>
    IEdgeData SetTemporaryPortConstraint(Edge edge, bool source, PortConstraint portConstraint);

    IEdgeData SetTemporaryEdgeThickness(Edge edge, double thickness);

    IEdgeData SetTemporaryCrossingCost(Edge edge, double crossingCost);

    IEdgeData SetTemporaryCriticalEdgePriority(Edge edge, int priority);

    IEdgeData SetTemporaryEdgeGroups(Edge edge, object sgId, object tgId);

    Edge CreateGroupBorderEdge(Node source, Node target);

    Node CreateConnectorProxyForGroup(Node groupNode, object groupId, ILayer layer, Edge edge);

    Node CreateContentConnectorProxyForGroup(Node groupNode, object groupId, ILayer layer, Edge edge);

    Node CreateBusDummyNode(ILayer layer, Node groupNode, SwimlaneDescriptor laneDescriptor);

    INodeData CreateBusDummyNodeData(Node busDummyNode, Node groupNode, SwimlaneDescriptor laneDescriptor);

    /// <summary>
    /// CreateBusDummyEdge and CreateBusDummyEdgeData take the same descriptor, grouping id and
    /// groupingAtSource flag, so one set of values can feed both calls.
    /// </summary>
    Edge CreateBusDummyEdge(Node sourceBusNode, Node targetBusNode, EdgeLayoutDescriptor edgeLayoutDescriptor, object groupingId, bool groupingAtSource);

    IEdgeData CreateBusDummyEdgeData(Edge busDummyEdge, EdgeLayoutDescriptor edgeLayoutDescriptor, object groupingId, bool groupingAtSource);

      /// <summary>
      /// The recursive-edge creators mirror the plain ones: CreateRecursiveDummyEdge has
      /// CreateDummyEdge's parameters, and CreateRecursiveSameLayerEdgeData also takes existing
      /// IEdgeData and an isUpper flag.
      /// </summary>
      Node CreateRecursiveEdgeDummy(ILayer layer, Edge edge, SwimlaneDescriptor laneDescriptor);

      INodeData CreateRecursiveEdgeNodeData(Node node, Edge edge, SwimlaneDescriptor laneDescriptor);

      Edge CreateRecursiveDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd);

      IEdgeData CreateRecursiveSameLayerEdgeData(Edge edge, IEdgeData originalEdgeData, bool isUpper);
  }
}
