/*
 * Wraps another sequencer so that, in normal layers, edges of a normal node that share a port
 * group key and whose first edge has a north target or south source port constraint are bundled
 * for a while through an extra group node in a newly inserted layer. SequenceNodeLayers collects
 * these bundles layer by layer and inserts target and source group layers around that layer. Each
 * graph change is recorded as an undo step. It then refreshes the group hierarchy, marks bus start
 * layers and runs the inner sequencer on the changed graph. Afterwards the undo steps are replayed
 * in reverse order and the hierarchy is refreshed again.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class GroupingSequencer : ISequencer {
  /// <summary>
  /// Performs the actual ordering; it sees the graph with the temporary group nodes and layers in
  /// place.
  /// </summary>
  private readonly ISequencer innerSequencer;
  private readonly BusStructureSupport busSupport;

  internal GroupingSequencer(ISequencer sequencer, BusStructureSupport busStructureSupport) {
    innerSequencer = sequencer;
    busSupport = busStructureSupport;
  }

  public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory) {
    YList undoSteps = new YList();
    // The hierarchy is read from the graph's data provider under
    // HierarchicLayoutCore.GroupingSupportDpKey; it is used by AssignGroupInfo and for the layer
    // updates below.
    GroupHierarchy groupHierarchy = (GroupHierarchy)graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey).Get(graph);

    // The normal layers are collected before any insertion, so the group layers inserted below are
    // never visited themselves.
    IToggleable it = CollectionExtensions.AsIterator<object>(GetNormalLayers(layers));
    while(it.IsEnabled()) {
      ILayer layer = (ILayer)it.GetValue();
      int index = layer.Index;
      // edgesByKey maps a port group key to its edges; edgeGroups receives an EdgeGroup once a key
      // gains its second edge.
      HashMap edgesByKey = new HashMap();
      IList<object> edgeGroups = new ObjectArrayList();

      INodeCursor nodeCursor = layer.List.Nodes();
      while(nodeCursor.Ok) {
        Node node = nodeCursor.Node;
        if((layoutDataProvider.GetNodeData(node).Type).Equals(NodeDataType.Normal)) {
          IEdgeCursor rootedEdgeCursor = node.GetEdgeCursor();
          while(rootedEdgeCursor.Ok) {
            var group = PortGroupHelper.CreatePortGroupKey(node, rootedEdgeCursor.Edge, layoutDataProvider);
            if(group != null) {
              EdgeList edges = (EdgeList)edgesByKey[group];
              if(edges == null) {
                edges = new EdgeList();
                edgesByKey[group] = edges;
              } else if(edges.Count == 1) {
                edgeGroups.Add(new EdgeGroup(node, edges));
              }
              edges.Add(rootedEdgeCursor.Edge);
            }
            rootedEdgeCursor.Next();
          }
        }
        nodeCursor.Next();
      }

      IList<object> targetGroups = new ObjectArrayList();
      IList<object> sourceGroups = new ObjectArrayList();
      IToggleable groupIt = CollectionExtensions.AsIterator<object>(edgeGroups);
      while(groupIt.IsEnabled()) {
        var edgeGroup = (EdgeGroup)groupIt.GetValue();
        // Rejected groups are dropped; kept ones become undo steps so that their group node is
        // removed and their edges unhidden later.
        if(edgeGroup.IsPortConstrained(layoutDataProvider)) {
          undoSteps.Add(edgeGroup);
          if(edgeGroup.IsGroupAtTarget()) {
            targetGroups.Add(edgeGroup);
          } else {
            sourceGroups.Add(edgeGroup);
          }
        }
      }

      if(!CollectionExtensions.IsEmptyCollection<object>(targetGroups)) {
        // Inserting at index places the target group layer in front of the current layer, which
        // moves to index+1; hence the index++ below.
        ILayer nodeLayer = layers.Insert(LayerType.TargetGroupNodes, index);
        INodeMap targetGroupNodes = Maps.CreateHashedNodeMap();
        IToggleable targetIt = CollectionExtensions.AsIterator<object>(targetGroups);
        while(targetIt.IsEnabled()) {
          Node edgeGroupNode = ((EdgeGroup)targetIt.GetValue()).CreateGroupNode(graph, nodeLayer, itemFactory);
          targetGroupNodes.SetBool(edgeGroupNode, true);
        }
        // For the first layer no edge records and no layer removal are registered; otherwise every
        // returned edge record gets an EdgeRestoration.
        if(index > 0) {
          ICursor targetEdges = ((HierarchicItemFactory)itemFactory).CollectLayerEdges(layer, false, nodeLayer, new IncidentEdgeProvider(targetGroupNodes)).Cursor();
          while(targetEdges.Ok) {
            HierarchicItemFactory.EdgeRecord entry = (HierarchicItemFactory.EdgeRecord)targetEdges.Current;
            undoSteps.Add(new EdgeRestoration(entry));
            targetEdges.Next();
          }
          // Undo runs in reverse, so this layer is removed before its edges are restored, and the
          // EdgeGroup undo steps added earlier run last.
          undoSteps.Add(new GroupLayerRemoval(nodeLayer));
        }
        AssignGroupInfo(nodeLayer, layoutDataProvider, false, groupHierarchy);
        index++;
      }
      
      if(!CollectionExtensions.IsEmptyCollection<object>(sourceGroups)) {
        // After a target layer, the current layer sits at index, so index+1 is directly after it;
        // e.g. layer 3 with both kinds: the target layer goes to 3, the current layer moves to 4,
        // and the source layer goes to 5.
        ILayer sourceLayer = layers.Insert(LayerType.SourceGroupNodes, index + 1);
        INodeMap sourceGroupNodes = Maps.CreateHashedNodeMap();
        IToggleable sourceIt = CollectionExtensions.AsIterator<object>(sourceGroups);
        while(sourceIt.IsEnabled()) {
          Node sourceGroupNode = ((EdgeGroup)sourceIt.GetValue()).CreateGroupNode(graph, sourceLayer, itemFactory);
          sourceGroupNodes.SetBool(sourceGroupNode, true);
        }

        ICursor sourceEdges = ((HierarchicItemFactory)itemFactory).CollectLayerEdges(layers.GetLayer(index), true, sourceLayer, new IncidentEdgeSelector(sourceGroupNodes)).Cursor();
        while(sourceEdges.Ok) {
          HierarchicItemFactory.EdgeRecord sourceRecord = (HierarchicItemFactory.EdgeRecord)sourceEdges.Current;
          undoSteps.Add(new EdgeRestoration(sourceRecord));
          sourceEdges.Next();
        }
        undoSteps.Add(new GroupLayerRemoval(sourceLayer));
        // Source group nodes have the common node as predecessor, so group and swimlane are taken
        // from it.
        AssignGroupInfo(sourceLayer, layoutDataProvider, true, groupHierarchy);
      }
    }

    var hadBackAndForthEdgesBeforeNodeSaving = false;
    // The flag is true exactly when any undo step was recorded; only then must the hierarchy be
    // brought up to date with the inserted layers.
    if(hadBackAndForthEdgesBeforeNodeSaving = !undoSteps.IsEmpty()) {
      groupHierarchy.UpdateLayers(layers);
      groupHierarchy.UpdateGroupLayers(layers);
    }
    
    busSupport.MarkBusStartLayers(layers);
    
    innerSequencer.SequenceNodeLayers(graph, layers, layoutDataProvider, itemFactory);

    //reverse the temporary changes done to the structures of the layers
    for(ListCell cell = undoSteps.LastCell; cell != null; cell = cell.Pred()) {
      ((IUndoStep)cell.Info).Undo(graph);
    }

    // Recomputes the hierarchy's layer data after the temporary layers have been removed by the
    // undo steps.
    if(hadBackAndForthEdgesBeforeNodeSaving) {
      groupHierarchy.UpdateLayers(layers);
      groupHierarchy.UpdateGroupLayers(layers);
    }
  }

  /// <summary>
  /// Copies group membership and swimlane onto each node of a group layer from the node on the
  /// common-node side: the successor for target groups and the predecessor for source groups. If
  /// the neighbor's group has no info, only the swimlane is copied.
  /// </summary>
  private void AssignGroupInfo(ILayer groupLayer, ILayoutDataProvider layoutDataProvider, bool usePredecessor, GroupHierarchy groupHierarchy) {
    INodeCursor cursor = groupLayer.List.Nodes();
    while(cursor.Ok) {
      Node node = cursor.Node;
      INodeData nodeData = layoutDataProvider.GetNodeData(node);
      Node neighbor = usePredecessor ? node.GetPredecessorCursor().Node : node.GetSuccessorCursor().Node;
      INodeData neighborData = layoutDataProvider.GetNodeData(neighbor);
      Node groupNode = neighborData.GroupNode;
      GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(groupNode);
      if(groupInfo != null) {
        ((INodeDataWriter)nodeData).SetNode(groupInfo.groupNode);
        groupInfo.AddNode(node);
      }
      SwimlaneDescriptor swimLaneDescriptor = neighborData.SwimLaneDescriptor;
      if(swimLaneDescriptor != null) {
        ((INodeDataWriter)nodeData).SetSwimlane(swimLaneDescriptor);
      }
      cursor.Next();
    }
  }

  /// <summary>
  /// Returns the layers of type Normal in index order.
  /// </summary>
  private static IList<object> GetNormalLayers(ILayers layers) {
    ObjectArrayList normalLayers = new ObjectArrayList();
    for(int i = 0; i < layers.Size(); i++) {
      ILayer layer = layers.GetLayer(i);
      if((layer.Type).Equals(LayerType.Normal)) {
        normalLayers.Add(layer);
      }
    }
    return normalLayers;
  }

  // Nested Types
  private interface IUndoStep {
    void Undo(LayoutGraph graph);
  }

  /// <summary>
  /// Accepts an edge when either end is one of the new group nodes.
  /// </summary>
  private sealed class IncidentEdgeProvider : DataProviderAdapter {
    private readonly INodeMap groupNodes;

    public IncidentEdgeProvider(INodeMap nodeMap) {
      groupNodes = nodeMap;
    }

    public override bool GetBool(object dataHolder) {
      Edge edge = (Edge)dataHolder;
      return groupNodes.GetBool(edge.Source) || groupNodes.GetBool(edge.Target);
    }
  }

  private sealed class IncidentEdgeSelector : DataProviderAdapter {
    private readonly INodeMap groupNodes;

    public IncidentEdgeSelector(INodeMap nodeMap) {
      groupNodes = nodeMap;
    }

    public override bool GetBool(object dataHolder) {
      Edge edge = (Edge)dataHolder;
      return groupNodes.GetBool(edge.Source) || groupNodes.GetBool(edge.Target);
    }
  }

  /// <summary>
  /// Removes an inserted group layer.
  /// </summary>
  private class GroupLayerRemoval : IUndoStep {
    private readonly ILayer layer;

    internal GroupLayerRemoval(ILayer groupLayer) {
      layer = groupLayer;
    }

    public virtual void Undo(LayoutGraph graph) {
      layer.Remove();
    }
  }

  private class EdgeRestoration : IUndoStep {
    private readonly HierarchicItemFactory.EdgeRecord record;

    internal EdgeRestoration(HierarchicItemFactory.EdgeRecord edgeRecord) {
      record = edgeRecord;
    }

    /// <summary>
    /// Reconnects the edge to its recorded ends if it is still in the graph, or reinserts it
    /// otherwise. It then puts back its edge data and deletes the recorded bend node.
    /// </summary>
    public virtual void Undo(LayoutGraph graph) {
      Edge edge = record.GetEdge();
      if(graph.Contains(edge)) {
        graph.ChangeEdge(edge, record.GetSourceNode(), record.GetTargetNode());
      } else {
        graph.ReInsertEdge(edge);
      }
      record.GetEdgeMap().Set(edge, record.GetEdgeData());
      graph.RemoveNode(record.GetBendNode());
    }
  }

  /// <summary>
  /// Holds the common node and all of its edges with one key; firstEdge decides the side and the
  /// port constraint.
  /// </summary>
  private class EdgeGroup : IUndoStep {
    private readonly Node node;
    private readonly EdgeList edges;
    private Node groupNode;
    private Edge firstEdge;

    internal EdgeGroup(Node commonNode, EdgeList edgeList) {
      node = commonNode;
      edges = edgeList;
      firstEdge = edgeList.FirstEdge();
    }

    internal virtual bool IsGroupAtTarget() {
      return firstEdge.Target == node;
    }

    internal virtual Node CreateGroupNode(LayoutGraph graph, ILayer layer, IItemFactory itemFactory) {
      bool groupAtTarget = IsGroupAtTarget();
      // One dummy edge joins the group node and the common node: group to node for target groups,
      // node to group for source groups.
      groupNode = itemFactory.CreateEdgeGroupNode(layer, firstEdge);
      Node from = groupAtTarget ? groupNode : node;
      Node to = groupAtTarget ? node : groupNode;
      bool sourceSide = firstEdge.Source == from;
      itemFactory.CreateDummyEdge(from, to, firstEdge, sourceSide, !sourceSide);
      IEdgeCursor cursor = edges.Edges();
      while(cursor.Ok) {
        Edge edge = cursor.Edge;

        // Each original edge is rerouted through the group node by a dummy edge and then hidden.
        if(edge.Source == node) {
          itemFactory.CreateDummyEdge(groupNode, edge.Target, edge, false, true);
        } else {
          itemFactory.CreateDummyEdge(edge.Source, groupNode, edge, true, false);
        }

        graph.Hide(edge);
        cursor.Next();
      }
      return groupNode;
    }

    public virtual void Undo(LayoutGraph graph) {
      // Removing the group node also drops its dummy edges; originals that are already back in the
      // graph are not unhidden.
      graph.RemoveNode(groupNode);
      IEdgeCursor cursor = edges.Edges();
      while(cursor.Ok) {
        Edge edge = cursor.Edge;
        if(!graph.Contains(edge)) {
          graph.Unhide(edge);
        }
        cursor.Next();
      }
    }

    /// <summary>
    /// Only the first edge's constraint counts: north at the target for target groups, south at the
    /// source for source groups.
    /// </summary>
    public virtual bool IsPortConstrained(ILayoutDataProvider layoutDataProvider) {
      IEdgeData data = layoutDataProvider.GetEdgeData(firstEdge);
      if(IsGroupAtTarget() && data.TargetPortConstraint != null && data.TargetPortConstraint.AtNorth) {
        return true;
      }
      return !IsGroupAtTarget() && data.SourcePortConstraint != null && data.SourcePortConstraint.AtSouth;
    }
  }
}
