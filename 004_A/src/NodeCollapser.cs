/*
 * Makes each group node stand in for its members in the graph's layer and sequence constraint
 * data, and later undoes that. CollapseNodes reads each node's group info and builds a map from
 * member id to group id plus a flat list of ids. It then rewrites layer constraints that involve
 * members onto their group, and, unless sequence constraints are ignored, merges member nodes of
 * the sequence graph into group nodes, hiding the members and their edges. The fields record what
 * was added, hidden or deferred so that RestoreNodes can undo it. RestoreNodes reads groupNodes,
 * which only CollapseNodes assigns, so it must follow CollapseNodes on the same graph.
 */
using zaldaNia.Layout.Hierarchic;
internal class NodeCollapser {
    /// <summary>
    /// Map from node id to a list of LayerConstraint objects, taken from the graph's data. It is
    /// null when the graph has none, and RestoreNodes resets it to null.
    /// </summary>
    private zaldaNia.Algorithms.IDataMap layerConstraints;
    /// <summary>
    /// Sequence constraint graph from the graph's data. It is null when absent or when
    /// CollapseNodes is told to ignore sequence constraints; its nodes are found by id through the
    /// dictionary it provides under IdToNodeKey.
    /// </summary>
    private zaldaNia.Algorithms.Graph sequenceGraph;
    /// <summary>
    /// Nodes created in the sequence graph to stand for groups; RestoreNodes removes them and
    /// clears their head/tail entries.
    /// </summary>
    private zaldaNia.Algorithms.NodeList createdGroupNodes;
    /// <summary>
    /// Member nodes hidden in the sequence graph. hiddenNodeIds holds their ids at the same
    /// positions, so RestoreNodes can map each node back to its id.
    /// </summary>
    private zaldaNia.Algorithms.NodeList hiddenNodes;
    private ObjectArrayList hiddenNodeIds;
    /// <summary>
    /// Member edges hidden in the sequence graph, unhidden again by RestoreNodes.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList hiddenEdges;
    /// <summary>
    /// DeferredEdge records of group constraints appended to an ungrouped node's own list, kept so
    /// RestoreNodes can remove exactly those entries.
    /// </summary>
    private ObjectArrayList deferredEdges;
    /// <summary>
    /// Nodes whose group info marked them as groups during the last CollapseNodes call.
    /// </summary>
    private zaldaNia.Algorithms.NodeList groupNodes;
    /// <summary>
    /// Maps a group node to the NodeList given as the second element of its group info, when one
    /// was given.
    /// </summary>
    private zaldaNia.Algorithms.INodeMap groupMembers;

    /// <summary>
    /// Returns null both before CollapseNodes has run and for a node whose group info had no
    /// NodeList.
    /// </summary>
    internal virtual zaldaNia.Algorithms.NodeList GetNodeGroup(zaldaNia.Algorithms.Node node) {
        if (groupMembers != null) {
            return (zaldaNia.Algorithms.NodeList)groupMembers.Get(node);
        }
        return null;
    }

    /// <summary>
    /// Stores a new empty YList first when the id has no list, so callers can always append;
    /// layerConstraints must be non-null here.
    /// </summary>
    private System.Collections.Generic.IList<object> GetConstraintList(object id) {
        if (layerConstraints.Get(id) == null) {
            layerConstraints.Set(id, new zaldaNia.Algorithms.YList());
        }
        return (System.Collections.Generic.IList<object>)layerConstraints.Get(id);
    }

    /// <summary>
    /// All member and neighbor ids of one group resolve to a single node, because a new node is
    /// entered in both maps on first use. It is also recorded in createdGroupNodes for RestoreNodes
    /// to remove.
    /// </summary>
    private zaldaNia.Algorithms.Node GetOrCreateGroupNode(object groupId, System.Collections.Generic.IDictionary<object, object> idToNode, System.Collections.Generic.IDictionary<object, object> nodeToId) {
        if (idToNode[groupId] != null) {
            return (zaldaNia.Algorithms.Node)idToNode[groupId];
        }
        zaldaNia.Algorithms.Node groupNode = sequenceGraph.CreateNode();
        idToNode[groupId] = groupNode;
        if (createdGroupNodes == null) {
            createdGroupNodes = new zaldaNia.Algorithms.NodeList();
        }
        createdGroupNodes.Add(groupNode);
        nodeToId[groupNode] = groupId;
        return groupNode;
    }

    /// <summary>
    /// A group node's info is an object[] whose first element is an ObjectArrayList of member ids
    /// and whose optional second element is a NodeList. Example: group node G with id g and member
    /// ids a and b yields memberToGroup {a→g, b→g} and adds a and b to ids, but not g. Layer
    /// constraints are collapsed before sequence constraints, and both passes use the same ids and
    /// map.
    /// </summary>
    internal virtual void CollapseNodes(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider groupInfo, bool ignoreSequenceConstraints) {
        // This provider may be null, in which case GetNodeId falls back to the node itself as its
        // id.
        zaldaNia.Algorithms.IDataProvider nodeIds = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
        layerConstraints = GetLayerConstraintMap(graph);
        if (!ignoreSequenceConstraints) {
            sequenceGraph = GetSequenceGraph(graph);
        }
        groupNodes = new zaldaNia.Algorithms.NodeList();
        groupMembers = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        System.Collections.Generic.IList<object> ids = new ObjectArrayList();
        System.Collections.Generic.IDictionary<object, object> memberToGroup = new HashMap();
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            object id = GetNodeId(node, nodeIds);
            object info = groupInfo.Get(node);
            // Null info, another type, or an array whose first element is not an ObjectArrayList
            // all make the node count as a plain node.
            if (info != null && info is object[] && ((object[])info)[0] is ObjectArrayList) {
                groupNodes.Add(node);
                if (((object[])info)[1] is zaldaNia.Algorithms.NodeList) {
                    groupMembers.Set(node, ((object[])info)[1]);
                }
                ObjectArrayList memberIds = (ObjectArrayList)((object[])info)[0];
                IToggleable memberIterator = memberIds.GetIterator();
                while (memberIterator.IsEnabled()) {
                    memberToGroup[memberIterator.GetValue()] = id;
                }
                CollectionExtensions.TryAddRange<object>(ids, memberIds);
            }
            else {
                ids.Add(id);
            }
            nodeCursor.Next();
        }
        CollapseLayerConstraints(ids, memberToGroup);
        CollapseSequenceConstraints(ids, memberToGroup);
    }

    /// <summary>
    /// On the layer side, it drops the constraint list stored under each group node's id, which
    /// holds the constraints added by CollapseLayerConstraints. It then takes the deferred copies
    /// out of the ungrouped nodes' lists. On the sequence side, it drops group ids from the id map,
    /// unhides the members and their edges, and removes the created group nodes. Both fields end as
    /// null.
    /// </summary>
    internal virtual void RestoreNodes(zaldaNia.Layout.LayoutGraph graph) {
        if (!groupNodes.IsEmpty() && layerConstraints != null) {
            zaldaNia.Algorithms.IDataProvider nodeIds = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
            zaldaNia.Algorithms.INodeCursor groupCursor = groupNodes.Nodes();
            while (groupCursor.Ok) {
                zaldaNia.Algorithms.Node groupNode = groupCursor.Node;
                if (layerConstraints != null) {
                    // Clearing the group's entry discards the whole list, including any
                    // constraints stored under that group id before collapsing.
                    layerConstraints.Set(GetNodeId(groupNode, nodeIds), null);
                }
                groupCursor.Next();
            }
            if (deferredEdges != null) {
                IToggleable deferredIterator = deferredEdges.GetIterator();
                while (deferredIterator.IsEnabled()) {
                    DeferredEdge deferred = (DeferredEdge)deferredIterator.GetValue();
                    // deferred.Key is the ungrouped id whose list received the redirected copy; a
                    // list emptied by the removal is cleared so no empty entry is left behind.
                    System.Collections.Generic.IList<object> constraints = (System.Collections.Generic.IList<object>)layerConstraints.Get(deferred.Key);
                    if (constraints != null) {
                        constraints.Remove(deferred.Edge);
                        if (CollectionExtensions.IsEmptyCollection<object>(constraints)) {
                            layerConstraints.Set(deferred.Key, null);
                        }
                    }
                }
            }
        }
        layerConstraints = null;
        if (!groupNodes.IsEmpty() && sequenceGraph != null) {
            // The sequence graph exposes its id-to-node dictionary as data fetched with a null
            // key.
            System.Collections.Generic.IDictionary<object, object> idToNode = (System.Collections.Generic.IDictionary<object, object>)sequenceGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(null);
            zaldaNia.Algorithms.IDataProvider nodeIds = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
            zaldaNia.Algorithms.INodeCursor groupCursor = groupNodes.Nodes();
            while (groupCursor.Ok) {
                if (sequenceGraph != null) {
                    // These entries were added by GetOrCreateGroupNode for group ids.
                    idToNode.Remove(GetNodeId(groupCursor.Node, nodeIds));
                }
                groupCursor.Next();
            }
            if (createdGroupNodes != null) {
                zaldaNia.Algorithms.INodeMap headTail;
                int index;
                zaldaNia.Algorithms.INodeCursor hiddenCursor;
                zaldaNia.Algorithms.Node hiddenNode;
                // Hidden nodes are unhidden in the order they were hidden; index pairs each node
                // with the id at the same position in hiddenNodeIds, restoring the id-to-node
                // entry removed during collapsing.
                if (hiddenNodes != null) {
                    index = 0;
                    hiddenCursor = hiddenNodes.Nodes();
                    while (hiddenCursor.Ok) {
                        hiddenNode = hiddenCursor.Node;
                        sequenceGraph.Unhide(hiddenNode);
                        idToNode[hiddenNodeIds[index]] = hiddenNode;
                        hiddenCursor.Next();
                        index++;
                    }
                    hiddenNodes = null;
                }
                zaldaNia.Algorithms.IEdgeCursor edgeCursor;
                if (hiddenEdges != null) {
                    edgeCursor = hiddenEdges.Edges();
                    while (edgeCursor.Ok) {
                        sequenceGraph.Unhide(edgeCursor.Edge);
                        edgeCursor.Next();
                    }
                    hiddenEdges = null;
                }
                // Each created group node had its head/tail value set while collapsing, so that
                // entry is cleared when the node is removed.
                headTail = (zaldaNia.Algorithms.INodeMap)(object)sequenceGraph.GetDataProvider(SequenceConstraintKeys.HeadTailKey);
                zaldaNia.Algorithms.INodeCursor createdCursor = createdGroupNodes.Nodes();
                while (createdCursor.Ok) {
                    zaldaNia.Algorithms.Node createdNode = createdCursor.Node;
                    sequenceGraph.RemoveNode(createdNode);
                    headTail.Set(createdNode, null);
                    createdCursor.Next();
                }
                createdGroupNodes = null;
            }
        }
        sequenceGraph = null;
    }

    /// <summary>
    /// Returns without change unless the sequence graph provides both the id map and the head/tail
    /// map. The first pass builds nodeToId for sequence nodes whose ids appear in ids. The second
    /// pass, for each such id, swaps grouped endpoints for group nodes and copies the edge. For
    /// grouped members, it then moves their head/tail value to the group node and hides the member
    /// with all its edges.
    /// </summary>
    private void CollapseSequenceConstraints(System.Collections.Generic.IList<object> ids, System.Collections.Generic.IDictionary<object, object> memberToGroup) {
        if (sequenceGraph == null) {
            return;
        }
        System.Collections.Generic.IDictionary<object, object> idToNode = (System.Collections.Generic.IDictionary<object, object>)sequenceGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(null);
        zaldaNia.Algorithms.INodeMap headTail = (zaldaNia.Algorithms.INodeMap)(object)sequenceGraph.GetDataProvider(SequenceConstraintKeys.HeadTailKey);
        if (idToNode != null && headTail != null) {
            System.Collections.Generic.IDictionary<object, object> nodeToId = new HashMap();
            IToggleable idIterator = CollectionExtensions.AsIterator<object>(ids);
            object id;
            zaldaNia.Algorithms.Node sequenceNode;
            while (idIterator.IsEnabled()) {
                id = idIterator.GetValue();
                sequenceNode = (zaldaNia.Algorithms.Node)idToNode[id];
                if (sequenceNode != null) {
                    nodeToId[sequenceNode] = id;
                }
            }
            IToggleable collapseIterator = CollectionExtensions.AsIterator<object>(ids);
            while (collapseIterator.IsEnabled()) {
                object memberId = collapseIterator.GetValue();
                zaldaNia.Algorithms.Node memberNode = (zaldaNia.Algorithms.Node)idToNode[memberId];
                if (memberNode != null) {
                    object groupId = memberToGroup[memberId];
                    // source is the member itself for an ungrouped id, and the shared group node
                    // otherwise.
                    zaldaNia.Algorithms.Node source = groupId == null ? memberNode : GetOrCreateGroupNode(groupId, idToNode, nodeToId);
                    zaldaNia.Algorithms.IEdgeCursor outEdges = memberNode.GetOutEdgeCursor(null);
                    zaldaNia.Algorithms.Edge outEdge;
                    object targetId, targetGroupId;
                    zaldaNia.Algorithms.Node target;
                    while (outEdges.Ok) {
                        outEdge = outEdges.Edge;
                        targetId = nodeToId[outEdge.Target];
                        targetGroupId = memberToGroup[targetId];
                        target = targetGroupId == null ? outEdge.Target : GetOrCreateGroupNode(targetGroupId, idToNode, nodeToId);
                        // Example: member a in group g with edge a→c, c ungrouped, gives source g
                        // and target c, so g→c is created. An edge a→b with b also in g gives g→g,
                        // which source != target skips. An edge between two ungrouped nodes is
                        // unchanged and is not copied.
                        if (outEdge.Source != source || outEdge.Target != target) {
                            if (source != target) {
                                sequenceGraph.CreateEdge(source, target);
                            }
                        }
                        outEdges.Next();
                    }
                    zaldaNia.Algorithms.IEdgeCursor inEdges = memberNode.GetInEdgeCursor(null);
                    while (inEdges.Ok) {
                        zaldaNia.Algorithms.Edge inEdge = inEdges.Edge;
                        object sourceId = nodeToId[inEdge.Source];
                        object sourceGroupId = memberToGroup[sourceId];
                        zaldaNia.Algorithms.Node predecessor = sourceGroupId == null ? inEdge.Source : GetOrCreateGroupNode(sourceGroupId, idToNode, nodeToId);
                        // This applies the same rule to incoming edges, with the member's
                        // replacement node as the target.
                        if (inEdge.Source != predecessor || inEdge.Target != source) {
                            if (predecessor != source) {
                                sequenceGraph.CreateEdge(predecessor, source);
                            }
                        }
                        inEdges.Next();
                    }
                    if (groupId != null) {
                        // Every member of a group writes its head/tail value to the same group
                        // node, so the member processed last decides the value the group keeps.
                        object headTailValue = headTail.Get(memberNode);
                        headTail.Set(source, headTailValue);
                        // Every edge of the member is hidden and recorded, including those already
                        // copied onto the group node, so only the collapsed edges stay visible.
                        zaldaNia.Algorithms.IEdgeCursor memberEdges = memberNode.GetEdgeCursor();
                        while (memberEdges.Ok) {
                            zaldaNia.Algorithms.Edge memberEdge = memberEdges.Edge;
                            if (hiddenEdges == null) {
                                hiddenEdges = new zaldaNia.Algorithms.EdgeList();
                            }
                            hiddenEdges.Add(memberEdge);
                            sequenceGraph.Hide(memberEdge);
                            memberEdges.Next();
                        }
                        if (hiddenNodes == null) {
                            hiddenNodes = new zaldaNia.Algorithms.NodeList();
                            hiddenNodeIds = new ObjectArrayList();
                        }
                        hiddenNodes.Add(memberNode);
                        sequenceGraph.Hide(memberNode);
                        // Removing the id keeps the id map pointing only at visible nodes while
                        // collapsed; nodeToId still resolves the hidden node for later neighbor
                        // lookups.
                        idToNode.Remove(memberId);
                        hiddenNodeIds.Add(memberId);
                    }
                }
            }
            return;
        }
    }

    /// <summary>
    /// Each constraint in a listed id's list has another id as its Subject. If the owner is grouped
    /// and the subject is not, the constraint itself is added to the group's list. If the subject
    /// is grouped, a copy aimed at the subject's group goes to the owner's group list, or to the
    /// owner's own list when the owner is ungrouped. Constraints with neither side grouped are left
    /// alone, and original constraints stay where they were.
    /// </summary>
    private void CollapseLayerConstraints(System.Collections.Generic.IList<object> ids, System.Collections.Generic.IDictionary<object, object> memberToGroup) {
        if (layerConstraints == null) {
            return;
        }
        IToggleable idIterator = CollectionExtensions.AsIterator<object>(ids);
        while (idIterator.IsEnabled()) {
            object id = idIterator.GetValue();
            System.Collections.Generic.IList<object> constraints = (System.Collections.Generic.IList<object>)layerConstraints.Get(id);
            if (constraints != null) {
                object groupId = memberToGroup[id];
                // Copies meant for the owner's own list are gathered here and appended only after
                // the walk over constraints ends, so the list is not changed while it is being
                // walked.
                ObjectArrayList redirected = new ObjectArrayList();
                IToggleable constraintIterator = CollectionExtensions.AsIterator<object>(constraints);
                while (constraintIterator.IsEnabled()) {
                    LayerConstraint constraint = (LayerConstraint)constraintIterator.GetValue();
                    object subject = constraint.Subject;
                    object subjectGroupId = memberToGroup[subject];
                    if (groupId != null || subjectGroupId != null) {
                        if (subjectGroupId == null) {
                            // Example: id a in group g holds a constraint whose subject c is
                            // ungrouped, so the same constraint object is added to g's list.
                            GetConstraintList(groupId).Add(constraint);
                        }
                        else {
                            // Example: ungrouped c holds a constraint whose subject a is in g, so
                            // a copy with subject g is appended to c's list and remembered as
                            // DeferredEdge(c, copy).
                            LayerConstraint groupConstraint = new LayerConstraint(constraint.Kind(), subjectGroupId, constraint.Index(), constraint.Offset());
                            if (groupId == null) {
                                redirected.Add(groupConstraint);
                                if (deferredEdges == null) {
                                    deferredEdges = new ObjectArrayList();
                                }
                                deferredEdges.Add(new DeferredEdge(id, groupConstraint));
                            }
                            else {
                                GetConstraintList(groupId).Add(groupConstraint);
                            }
                        }
                    }
                }
                CollectionExtensions.TryAddRange<object>(constraints, redirected);
            }
        }
    }

    /// <summary>
    /// The graph is passed as its own key; null is returned when the provider is missing or its
    /// value is not a Graph.
    /// </summary>
    private static zaldaNia.Algorithms.Graph GetSequenceGraph(zaldaNia.Layout.LayoutGraph graph) {
        zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
        if (provider != null) {
            object value = provider.Get(graph);
            if (value is zaldaNia.Algorithms.Graph) {
                return (zaldaNia.Algorithms.Graph)value;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when the provider is missing or its value is not an IDataMap, which turns off
    /// both layer collapsing and layer restoring.
    /// </summary>
    private static zaldaNia.Algorithms.IDataMap GetLayerConstraintMap(zaldaNia.Layout.LayoutGraph graph) {
        zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
        zaldaNia.Algorithms.IDataMap map = null;
        if (provider != null) {
            object value = provider.Get(graph);
            if (value is zaldaNia.Algorithms.IDataMap) {
                map = (zaldaNia.Algorithms.IDataMap)value;
            }
        }
        return map;
    }

    /// <summary>
    /// Both collapsing and restoring use this fallback, so a node without a non-null id is keyed by
    /// the node object itself in every map.
    /// </summary>
    private static object GetNodeId(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider nodeIds) {
        if (nodeIds != null && nodeIds.Get(node) != null) {
            return nodeIds.Get(node);
        }
        return node;
    }

    /// <summary>
    /// Pairs an ungrouped node's id with a group constraint that CollapseLayerConstraints appended
    /// to that id's list; the Edge property returns that constraint.
    /// </summary>
    private class DeferredEdge {
        private object key;
        private LayerConstraint constraint;

        internal DeferredEdge(object key, LayerConstraint constraint) {
            this.key = key;
            this.constraint = constraint;
        }

        public virtual object Key {
            get {
                return key;
            }
        }

        public virtual LayerConstraint Edge {
            get {
                return constraint;
            }
        }
    }
}
