/*
 * Rearranges a layered graph so that edges sharing a source group or a target group pass through
 * shared inserted nodes, then copies the inserted parts' points back onto the original edges. The
 * constructor captures the graph and its maps, and SetVirtualNodeData optionally adds tuple
 * entries for new nodes and parts. Layer steps through each pair of consecutive layers and may
 * insert two new layers between them: one with a node per source group of the upper layer's
 * outgoing edges, and one with a node per target group of the lower layer's incoming edges.
 * GroupInfo records tie each group node to its edges, its neighbours of the same group in other
 * layers, and the per-edge part that Restore later follows, forward from source group nodes and
 * backward into target group nodes. Layer must run before IsGroupNode, GetGroup,
 * StoreGroupNodeLayers and Restore, and Cleanup comes last.
 */
using Tuple = zaldaNia.jalsaTro.Algorithms.Util.Tuple;

namespace A
{
    // Inserts layers of group nodes for grouped edges between two consecutive layers
    // and restores the original edges with the routing of the inserted parts afterwards.
    internal class GroupLayering
    {
        /// <summary>
        /// Tags placed first in the Tuple values written to nodes, nodeInfoMap and edgeInfoMap,
        /// naming the kind of inserted layer, node or connector each entry describes.
        /// </summary>
        internal static readonly string SourceGroupNodeLayer = "SourceGroupNodeLayer";
        internal static readonly string TargetGroupNodeLayer = "TargetGroupNodeLayer";
        internal static readonly string SourceGroupNode = "SourceGroupNode";
        internal static readonly string TargetGroupNode = "TargetGroupNode";
        internal static readonly string GroupNodeConnectorEdge = "GroupNodeConnectorEdge";
        internal static readonly string SourceGroupNodeConnector = "SourceGroupNodeConnector";
        internal static readonly string TargetGroupNodeConnector = "TargetGroupNodeConnector";
        internal static readonly string SimpleSourceGroupNodeConnector = "SimpleSourceGroupNodeConnector";
        internal static readonly string SimpleTargetGroupNodeConnector = "SimpleTargetGroupNodeConnector";

        /// <summary>
        /// sourceRepresentation yields an edge's source group and targetRepresentation its target
        /// group; a null result means the edge keeps a direct part on that side.
        /// </summary>
        private YSG sourceRepresentation;
        private YSG targetRepresentation;
        /// <summary>
        /// Receives the layerIndex of every original and inserted node during Layer; the walk-back
        /// for target groups compares these ranks, and StoreGroupNodeLayers reads them back.
        /// </summary>
        private BGG rankGroupMap;
        private BGG layerGroupMap;
        /// <summary>
        /// Values copied from each original edge onto its replacement parts: newEdgeTypeMap onto
        /// the sourceEdge parts and priorityMap onto the targetEdge parts.
        /// </summary>
        private SGG newEdgeTypeMap;
        private SGG priorityMap;
        private JBG inputGraph;
        /// <summary>
        /// GroupInfo records of every inserted source and target group node, in creation order;
        /// Restore and StoreGroupNodeLayers walk them.
        /// </summary>
        private KSG sourceGroups;
        private KSG targetGroups;
        /// <summary>
        /// layerIndex of each inserted source or target group layer, in insertion order.
        /// </summary>
        private KSG sourceLayers;
        private KSG targetLayers;
        /// <summary>
        /// Map each inserted group node to its GroupInfo. Membership in sourceGroupNodeMap is also
        /// how the Restore helpers tell source group nodes apart from other nodes.
        /// </summary>
        private PJT sourceGroupNodeMap;
        private PJT targetGroupNodeMap;
        /// <summary>
        /// Ranks of the group nodes, filled by StoreGroupNodeLayers and returned by the two
        /// getters.
        /// </summary>
        private KJT sourceGroupNodeLayers;
        private KJT targetGroupNodeLayers;
        /// <summary>
        /// Both stay null unless the constructor finds constraints. Every write to constraintMap in
        /// Layer happens only after entries were read through constraintProvider, so a null map is
        /// never written.
        /// </summary>
        private SGG constraintMap;
        private DAT constraintProvider;
        /// <summary>
        /// Optional, set through SetVirtualNodeData. nodeInfoMap and edgeInfoMap receive tuples for
        /// inserted nodes and parts, and the two providers supply the entries of existing nodes and
        /// edges.
        /// </summary>
        private BGG nodeInfoMap;
        private YSG nodeInfoProvider;
        private SGG edgeInfoMap;
        private YSG edgeInfoProvider;
        /// <summary>
        /// List of layer descriptors kept parallel to the layers list; Layer inserts a descriptor
        /// beside every group layer it adds.
        /// </summary>
        private KSG nodes;

        public GroupLayering
            (
            JBG inputGraph, BGG rankGroupMap, KSG nodes,
            BGG layerGroupMap, YSG sourceRepresentation, YSG targetRepresentation, SGG newEdgeTypeMap, SGG priorityMap)
        {
            this.nodes = nodes;
            this.inputGraph = inputGraph;
            this.sourceRepresentation = sourceRepresentation;
            this.targetRepresentation = targetRepresentation;
            this.rankGroupMap = rankGroupMap;
            this.layerGroupMap = layerGroupMap;
            this.newEdgeTypeMap = newEdgeTypeMap;
            this.priorityMap = priorityMap;

            // Constraint data is looked up under CKG.S. When the graph yields nothing there, Layer
            // copies no constraint entries and Cleanup has nothing to release.
            YSG constraints = inputGraph.HG(CKG.S);

            if (constraints != null)
            {
                constraintMap = inputGraph.ST();
                constraintProvider = new DAT((YSG)constraintMap, (zaldaNia.jalsaTro.Algorithms.Graph)inputGraph, CKG.S);
            }
        }

        /// <summary>
        /// Must be called before Layer for these maps to take effect. If nodeInfoMap or edgeInfoMap
        /// stays null, Layer skips the matching tuple writes.
        /// </summary>
        public virtual void SetVirtualNodeData(BGG nodeInfoMap, YSG nodeInfoProvider, SGG edgeInfoMap, YSG edgeInfoProvider)
        {
            this.nodeInfoMap = nodeInfoMap;
            this.edgeInfoMap = edgeInfoMap;
            this.nodeInfoProvider = nodeInfoProvider;
            this.edgeInfoProvider = edgeInfoProvider;
        }

        /// <summary>
        /// Always reports true.
        /// </summary>
        public virtual bool Active
        {
            get { return true; }
        }

        /// <summary>
        /// Relies on the maps that Layer creates, so it works only between Layer and Cleanup.
        /// </summary>
        public virtual bool IsGroupNode(VMG node)
        {
            return sourceGroupNodeMap.J(node) || targetGroupNodeMap.J(node);
        }

        /// <summary>
        /// Checks the source map first, then the target map; a node found in neither yields null.
        /// </summary>
        public virtual object GetGroup(VMG node)
        {
            GroupInfo info = (GroupInfo)sourceGroupNodeMap.Q(node);
            if (info == null)
            {
                info = (GroupInfo)targetGroupNodeMap.Q(node);
            }

            if (info == null)
            {
                return null;
            }

            return info.Group;
        }

        /// <summary>
        /// Walks a (layer, nextLayer) pair of cells down the list and renumbers as it goes.
        /// Example: when layer 0's outgoing edges and layer 1's incoming edges both have groups,
        /// layer 0 keeps rank 0, its source group nodes get 1, the target group nodes get 2, and
        /// the old layer 1 is ranked 3 in the next iteration.
        /// </summary>
        public virtual void Layer(KSG layers)
        {
            BGG nodeTypes = QWG.S((zaldaNia.jalsaTro.Algorithms.Graph)inputGraph);
            ASG edgesToRemove = new BGM(255);
            KJT handledEdges = new PQT();
            sourceGroups = new KSG();
            targetGroups = new KSG();
            sourceLayers = new KSG();
            targetLayers = new KSG();
            sourceGroupNodeMap = new OQT();
            targetGroupNodeMap = new OQT();
            int layerIndex = 0;
            PJT openSourceGroups = new OQT();
            PJT lastTargetGroups = new OQT();
            PJT currentGroups = new OQT();
            ASG currentGroupList = new BGM(255);
            ASG sourceSideData = new BGM();
            ASG targetNodeData = new BGM();
            ASG targetSideData = new BGM();
            // layerDescriptorCell moves in step with layerCell, so each inserted group layer gets
            // its descriptor at the matching position in nodes.
            DGG layerDescriptorCell = nodes.EG;
            DGG layerCell = layers.EG;

            // Stops when layerCell has no successor. The nodes of that final layer are not ranked
            // inside the loop; the pass over layers.TG after it ranks them.
            while (layerCell.T() != null)
            {
                QMG layer = (QMG)layerCell.W;
                QMG nextLayer = (QMG)layerCell.T().W;

                // collect the outgoing edges of this layer by their source group
                currentGroups.K();
                // currentGroups and currentGroupList are reused for both phases of each pair. The
                // list keeps first-seen order, while the map finds a group's record.
                currentGroupList.Clear();
                for (DGG cell = layer.EG; cell != null; cell = cell.T())
                {
                    VMG node = (VMG)cell.W;
                    // Ranks are assigned during collection, so each original layer gets the
                    // layerIndex reached after all earlier inserted layers.
                    rankGroupMap.R(node, layerIndex);
                    for (OSG edge = node.QG; edge != null; edge = edge.MG)
                    {
                        // Edges are collected node by node, so all grouped edges of one source
                        // node sit next to each other in a group's Edges list; the connector reuse
                        // further down depends on that.
                        object group = sourceRepresentation.J(edge);
                        if (group != null)
                        {
                            GroupInfo info = (GroupInfo)currentGroups.Q(group);
                            if (info == null)
                            {
                                info = new GroupInfo(group);
                                currentGroups.O(group, info);
                                currentGroupList.Q(info);
                            }

                            info.Edges.Q(edge);
                        }
                    }
                }

                // A source group layer is added only when at least one outgoing edge of this layer
                // has a source group.
                if (currentGroups.H() > 0)
                {
                    layerIndex++;
                    QMG groupLayer = new QMG();
                    // The new group layer's cell becomes layerCell, so the step at the end of the
                    // iteration moves past it and a later insert lands after it.
                    layerCell = layers.Z(groupLayer, layerCell);
                    // The descriptor tuple wraps the descriptor of the layer the edges leave from.
                    // The GroupInfo tuples below then wrap this new descriptor.
                    layerDescriptorCell = nodes.Z(Tuple.S(SourceGroupNodeLayer, layerDescriptorCell.W), layerDescriptorCell);
                    sourceLayers.Q(layerIndex);

                    // Records are handled from the last-seen group back to the first.
                    for (int i = currentGroupList.Count - 1; i >= 0; i--)
                    {
                        GroupInfo info = (GroupInfo)currentGroupList.IM(i);
                        sourceGroups.Q(info);
                        VMG groupNode = inputGraph.OG();
                        nodeTypes.D(groupNode, QWG.GG);
                        if (nodeInfoMap != null)
                        {
                            nodeInfoMap.D(groupNode, Tuple.S(SourceGroupNode, info.Group, layerDescriptorCell.W));
                        }

                        info.Node = groupNode;
                        inputGraph.QT(groupNode).V(0d, 0d);
                        sourceGroupNodeMap.O(groupNode, info);
                        groupLayer.Q(groupNode);
                        rankGroupMap.R(groupNode, layerIndex);

                        // connect to the group node of the same group in a previous layer
                        GroupInfo previous = (GroupInfo)openSourceGroups.Q(info.Group);
                        // openSourceGroups holds the latest registered record per group. When one
                        // exists, the two records are linked, the edge made between their nodes is
                        // stored as both NextEdge and PreviousEdge, and the open edges move to the
                        // new record, leaving the old one with a null OpenEdges.
                        if (previous != null)
                        {
                            OSG chainEdge = inputGraph.BG(previous.Node, groupNode);
                            if (edgeInfoMap != null)
                            {
                                edgeInfoMap.D(chainEdge, Tuple.S(GroupNodeConnectorEdge, nodeInfoMap.J(previous.Node), nodeInfoMap.J(groupNode)));
                            }

                            previous.NextEdge = info.PreviousEdge = chainEdge;
                            info.Previous = previous;
                            previous.Next = info;
                            info.OpenEdges.O(previous.OpenEdges);
                            previous.OpenEdges.Clear();
                            previous.OpenEdges = null;
                        }

                        // sourceEdge is the connector for the current run of same-source edges,
                        // and sourceSideData gathers the constraint entries to attach to it.
                        OSG sourceEdge = null;
                        sourceSideData.Clear();
                        for (DGG edgeCell = info.Edges.EG; edgeCell != null; edgeCell = edgeCell.T())
                        {
                            OSG edge = (OSG)edgeCell.W;
                            targetSideData.Clear();
                            VMG source = edge.Z;
                            // A new connector from the source to the group node is made only when
                            // the source changes, so a source with three grouped edges gets one
                            // connector. Before switching, the entries gathered for the previous
                            // connector are attached to it.
                            if (sourceEdge == null || !ReferenceEquals(source, sourceEdge.Z))
                            {
                                if (sourceSideData.Count > 0 && sourceEdge != null)
                                {
                                    constraintMap.D(sourceEdge, ((AGM)sourceSideData).YG(new PKG[sourceSideData.Count]));
                                    sourceSideData.Clear();
                                }

                                sourceEdge = inputGraph.BG(source, groupNode);
                                if (edgeInfoMap != null)
                                {
                                    edgeInfoMap.D(sourceEdge, Tuple.S(SourceGroupNodeConnector, nodeInfoProvider.J(source), nodeInfoMap.J(groupNode)));
                                }

                                // The connector takes its source-side data and edge type from the
                                // first edge of its run.
                                inputGraph.KI(sourceEdge, inputGraph.PI(edge));
                                newEdgeTypeMap.D(sourceEdge, newEdgeTypeMap.J(edge));
                            }

                            if (constraintMap != null)
                            {
                                // Each entry is sorted by its descriptor's IG flag: entries with
                                // IG set go to the source connector, the rest to the part on the
                                // target side.
                                PKG[] data = (PKG[])constraintProvider.J(edge);
                                if (data != null)
                                {
                                    for (int j = data.Length - 1; j >= 0; j--)
                                    {
                                        if (!data[j].J.IG)
                                        {
                                            targetSideData.Q(data[j]);
                                        }
                                        else
                                        {
                                            sourceSideData.Q(data[j]);
                                        }
                                    }
                                }
                            }

                            // Edges that also have a target group stay open until the target phase
                            // joins them. Any other edge gets a direct part from the group node to
                            // its target, recorded in EdgeMap for Restore, carrying the original
                            // priority and the target-side entries.
                            if (targetRepresentation.J(edge) != null)
                            {
                                info.OpenEdges.Q(edge);
                            }
                            else
                            {
                                OSG targetEdge = inputGraph.BG(groupNode, edge.R);
                                if (edgeInfoMap != null)
                                {
                                    edgeInfoMap.D(targetEdge, Tuple.S(SimpleSourceGroupNodeConnector, edgeInfoProvider.J(edge), nodeInfoMap.J(groupNode), nodeInfoProvider.J(edge.R)));
                                }

                                inputGraph.AI(targetEdge, inputGraph.DI(edge));
                                priorityMap.D(targetEdge, priorityMap.J(edge));
                                info.EdgeMap.O(edge, targetEdge);
                                if (targetSideData.Count > 0)
                                {
                                    constraintMap.D(targetEdge, ((AGM)targetSideData).YG(new PKG[targetSideData.Count]));
                                }
                            }

                            // Edges are queued only when handledEdges.Q returns true for them, and
                            // the queue is processed only after the whole layer walk.
                            if (handledEdges.Q(edge))
                            {
                                edgesToRemove.Q(edge);
                            }
                        }

                        // Attaches the entries of the last run, which no change of source flushed.
                        if (sourceSideData.Count > 0 && sourceEdge != null)
                        {
                            constraintMap.D(sourceEdge, ((AGM)sourceSideData).YG(new PKG[sourceSideData.Count]));
                            sourceSideData.Clear();
                        }

                        // Only records whose OpenEdges.R is false are stored in openSourceGroups,
                        // which later source layers and the target phase look up.
                        if (!info.OpenEdges.R)
                        {
                            openSourceGroups.O(info.Group, info);
                        }
                    }
                }

                // collect the incoming edges of the next layer by their target group
                currentGroups.K();
                currentGroupList.Clear();
                // Mirrors the collection above for edges entering nextLayer, keyed by target
                // group. nextLayer's nodes are not ranked here because the next iteration ranks
                // them.
                for (DGG cell = nextLayer.EG; cell != null; cell = cell.T())
                {
                    VMG node = (VMG)cell.W;
                    for (OSG edge = node.OG; edge != null; edge = edge.TG)
                    {
                        object group = targetRepresentation.J(edge);
                        if (group != null)
                        {
                            GroupInfo info = (GroupInfo)currentGroups.Q(group);
                            if (info == null)
                            {
                                info = new GroupInfo(group);
                                currentGroups.O(group, info);
                                currentGroupList.Q(info);
                            }

                            info.Edges.Q(edge);
                        }
                    }
                }

                // A target group layer goes after the source group layer if one was inserted,
                // otherwise right after layer. Its descriptor wraps the descriptor of the layer
                // the edges enter, which is found one cell further on.
                if (currentGroups.H() > 0)
                {
                    layerIndex++;
                    QMG groupLayer = new QMG();
                    layerCell = layers.Z(groupLayer, layerCell);
                    layerDescriptorCell = nodes.Z(Tuple.S(TargetGroupNodeLayer, layerDescriptorCell.T().W), layerDescriptorCell);
                    targetLayers.Q(layerIndex);

                    for (int i = currentGroupList.Count - 1; i >= 0; i--)
                    {
                        GroupInfo info = (GroupInfo)currentGroupList.IM(i);
                        targetGroups.Q(info);
                        VMG groupNode = inputGraph.OG();
                        if (nodeInfoMap != null)
                        {
                            nodeInfoMap.D(groupNode, Tuple.S(TargetGroupNode, info.Group, layerDescriptorCell.W));
                        }

                        nodeTypes.D(groupNode, QWG.GG);
                        info.Node = groupNode;
                        inputGraph.QT(groupNode).V(0d, 0d);
                        targetGroupNodeMap.O(groupNode, info);
                        groupLayer.Q(groupNode);
                        rankGroupMap.R(groupNode, layerIndex);

                        // Target group nodes of one group are linked to the record from an earlier
                        // pair, but no edge is made between them here; the walk-back below makes
                        // one only when a source-group edge has to pass through.
                        GroupInfo previous = (GroupInfo)lastTargetGroups.Q(info.Group);
                        if (previous != null)
                        {
                            previous.Next = info;
                            info.Previous = previous;
                        }

                        lastTargetGroups.O(info.Group, info);

                        // targetEdge is the connector from this group node to the current target.
                        // targetNodeData holds the entries to attach to it, flushed when the
                        // target changes and after the last edge.
                        OSG targetEdge = null;
                        targetNodeData.Clear();
                        for (DGG edgeCell = info.Edges.EG; edgeCell != null; edgeCell = edgeCell.T())
                        {
                            targetSideData.Clear();
                            sourceSideData.Clear();
                            OSG edge = (OSG)edgeCell.W;
                            VMG target = edge.R;
                            if (targetEdge == null || !ReferenceEquals(target, targetEdge.R))
                            {
                                if (targetNodeData.Count > 0 && targetEdge != null)
                                {
                                    constraintMap.D(targetEdge, ((AGM)targetNodeData).YG(new PKG[targetNodeData.Count]));
                                    targetNodeData.Clear();
                                }

                                targetEdge = inputGraph.BG(groupNode, target);
                                if (edgeInfoMap != null)
                                {
                                    edgeInfoMap.D(targetEdge, Tuple.S(TargetGroupNodeConnector, nodeInfoMap.J(groupNode), nodeInfoProvider.J(target)));
                                }

                                inputGraph.AI(targetEdge, inputGraph.DI(edge));
                                priorityMap.D(targetEdge, priorityMap.J(edge));
                            }

                            if (constraintMap != null)
                            {
                                PKG[] data = (PKG[])constraintProvider.J(edge);
                                if (data != null)
                                {
                                    // Entries whose descriptor K equals 2 go to the group node's
                                    // connector toward the target; the others are sorted by IG as
                                    // in the source phase.
                                    for (int j = data.Length - 1; j >= 0; j--)
                                    {
                                        OCG descriptor = data[j].J;
                                        if ((sbyte)descriptor.K == 2)
                                        {
                                            targetNodeData.Q(data[j]);
                                        }
                                        else if (!descriptor.IG)
                                        {
                                            targetSideData.Q(data[j]);
                                        }
                                        else
                                        {
                                            sourceSideData.Q(data[j]);
                                        }
                                    }
                                }
                            }

                            object sourceGroup = sourceRepresentation.J(edge);
                            GroupInfo sourceInfo = null;
                            GroupInfo targetInfo = info;
                            VMG sourceNode;
                            // For an edge with a source group, the latest source record is used,
                            // and the target chain is walked back while the previous node's rank
                            // exceeds the source node's rank. Example: source node at rank 1,
                            // target nodes of the group at ranks 2 and 5, starting at 5: since 2 >
                            // 1, the 2-to-5 edge is made if missing, the walk stops at 2, and the
                            // connector joins ranks 1 and 2.
                            if (sourceGroup != null)
                            {
                                sourceInfo = (GroupInfo)openSourceGroups.Q(sourceGroup);
                                sourceNode = sourceInfo.Node;
                                int sourceLayer = rankGroupMap.P(sourceNode);

                                // walk back to the target group node right after the source group node
                                while (targetInfo.Previous != null && rankGroupMap.P(targetInfo.Previous.Node) > sourceLayer)
                                {
                                    if (targetInfo.PreviousEdge == null)
                                    {
                                        targetInfo.PreviousEdge = targetInfo.Previous.NextEdge = inputGraph.BG(targetInfo.Previous.Node, targetInfo.Node);
                                        if (edgeInfoMap != null)
                                        {
                                            edgeInfoMap.D(targetInfo.PreviousEdge, Tuple.S(GroupNodeConnectorEdge, nodeInfoMap.J(targetInfo.Previous.Node), nodeInfoMap.J(targetInfo.Node)));
                                        }
                                    }

                                    targetInfo = targetInfo.Previous;
                                }
                            }
                            else
                            {
                                // Without a source group, the part starts at the original source
                                // and goes to this record's own node, since targetInfo is still
                                // info.
                                sourceNode = edge.Z;
                            }

                            // A connector between the two group nodes that NG already finds is
                            // shared by every edge of that pair. Its stored entries are merged
                            // into targetSideData, so the write below keeps them.
                            if (sourceInfo != null)
                            {
                                OSG chainEdge = sourceInfo.Node.NG(targetInfo.Node);
                                if (chainEdge == null)
                                {
                                    chainEdge = inputGraph.BG(sourceInfo.Node, targetInfo.Node);
                                    if (edgeInfoMap != null)
                                    {
                                        edgeInfoMap.D(chainEdge, Tuple.S(GroupNodeConnectorEdge, nodeInfoMap.J(sourceInfo.Node), nodeInfoMap.J(targetInfo.Node)));
                                    }
                                }
                                else if (targetSideData.Count > 0)
                                {
                                    PKG[] existing = (PKG[])constraintMap.J(chainEdge);
                                    if (existing != null)
                                    {
                                        for (int k = existing.Length - 1; k >= 0; k--)
                                        {
                                            targetSideData.Q(existing[k]);
                                        }
                                    }
                                }

                                if (targetSideData.Count > 0)
                                {
                                    constraintMap.D(chainEdge, ((AGM)targetSideData).YG(new PKG[targetSideData.Count]));
                                }

                                // Both records map the edge to the shared connector, and the edge
                                // leaves the source record's open set. Once OpenEdges.R turns
                                // true, the group is dropped from openSourceGroups.
                                sourceInfo.EdgeMap.O(edge, chainEdge);
                                targetInfo.EdgeMap.O(edge, chainEdge);
                                sourceInfo.OpenEdges.Remove(edge);
                                if (sourceInfo.OpenEdges.R)
                                {
                                    openSourceGroups.P(sourceGroup);
                                }
                            }
                            else
                            {
                                // The direct part copies source-side data and edge type from the
                                // original edge. It receives every constraint entry of the edge,
                                // with sourceSideData extended through O by targetSideData when
                                // both are non-empty.
                                OSG sourceEdge = inputGraph.BG(sourceNode, targetInfo.Node);
                                if (edgeInfoMap != null)
                                {
                                    edgeInfoMap.D(sourceEdge, Tuple.S(SimpleTargetGroupNodeConnector, edgeInfoProvider.J(edge), nodeInfoProvider.J(sourceNode), nodeInfoMap.J(targetInfo.Node)));
                                }

                                targetInfo.EdgeMap.O(edge, sourceEdge);
                                inputGraph.KI(sourceEdge, inputGraph.PI(edge));
                                newEdgeTypeMap.D(sourceEdge, newEdgeTypeMap.J(edge));
                                if (targetSideData.Count > 0)
                                {
                                    if (sourceSideData.Count > 0)
                                    {
                                        sourceSideData.O((AGM)targetSideData);
                                        constraintMap.D(sourceEdge, ((AGM)sourceSideData).YG(new PKG[sourceSideData.Count]));
                                    }
                                    else
                                    {
                                        constraintMap.D(sourceEdge, ((AGM)targetSideData).YG(new PKG[targetSideData.Count]));
                                    }
                                }
                                else if (sourceSideData.Count > 0)
                                {
                                    constraintMap.D(sourceEdge, ((AGM)sourceSideData).YG(new PKG[sourceSideData.Count]));
                                }
                            }

                            if (handledEdges.Q(edge))
                            {
                                edgesToRemove.Q(edge);
                            }
                        }

                        // Attaches the entries of the last target run.
                        if (targetNodeData.Count > 0 && targetEdge != null)
                        {
                            constraintMap.D(targetEdge, ((AGM)targetNodeData).YG(new PKG[targetNodeData.Count]));
                            targetNodeData.Clear();
                        }
                    }
                }

                // Both cells advance together, and layerIndex moves on to rank the next original
                // layer.
                layerDescriptorCell = layerDescriptorCell.T();
                layerCell = layerCell.T();
                layerIndex++;
            }

            // The loop ranks nodes only as the upper layer of a pair, so the nodes reached from
            // layers.TG get the final layerIndex here.
            for (DGG cell = ((QMG)layers.TG).EG; cell != null; cell = cell.T())
            {
                rankGroupMap.R(cell.W, layerIndex);
            }

            // Queued edges are passed to XG only now, in reverse queue order, after all the
            // per-node edge walks are done.
            for (int i = edgesToRemove.Count - 1; i >= 0; i--)
            {
                inputGraph.XG((OSG)edgesToRemove.IM(i));
            }
        }

        /// <summary>
        /// Takes a snapshot of the current ranks of all group nodes, in record creation order, for
        /// the two getters.
        /// </summary>
        public virtual void StoreGroupNodeLayers(KSG layers)
        {
            sourceGroupNodeLayers = new PQT();
            for (DGG cell = sourceGroups.EG; cell != null; cell = cell.T())
            {
                GroupInfo info = (GroupInfo)cell.W;
                sourceGroupNodeLayers.Q(rankGroupMap.J(info.Node));
            }

            targetGroupNodeLayers = new PQT();
            for (DGG cell = targetGroups.EG; cell != null; cell = cell.T())
            {
                GroupInfo info = (GroupInfo)cell.W;
                targetGroupNodeLayers.Q(rankGroupMap.J(info.Node));
            }
        }

        /// <summary>
        /// The source pass runs over all source records before the target pass runs over the target
        /// records, and both passes append to the layout of the same original edge.
        /// </summary>
        public virtual void Restore()
        {
            // restore the edges of the source groups and follow their parts forward
            for (DGG cell = sourceGroups.EG; cell != null; cell = cell.T())
            {
                GroupInfo info = (GroupInfo)cell.W;
                for (DGG edgeCell = info.Edges.EG; edgeCell != null; edgeCell = edgeCell.T())
                {
                    OSG edge = (OSG)edgeCell.W;
                    WPG layout;
                    // WM decides whether the original edge's layout is taken as it is, or the edge
                    // is first passed to NG and its layout then gets H.
                    if (inputGraph.WM(edge))
                    {
                        layout = inputGraph.OT(edge);
                    }
                    else
                    {
                        inputGraph.NG(edge);
                        layout = inputGraph.OT(edge);
                        layout.H();
                    }

                    // Steps forward from info.Node.YG(edge.Z) through GetNextPart. Each part adds
                    // CI at its start unless it starts at the original source (then F is copied),
                    // then its own points in order, then ZI at its end unless it ends at the
                    // original target (then V is copied).
                    for (OSG part = info.Node.YG(edge.Z); part != null; part = GetNextPart(part.R, edge))
                    {
                        WPG partLayout = inputGraph.OT(part);
                        if (!ReferenceEquals(part.Z, edge.Z))
                        {
                            UX point = inputGraph.CI(part);
                            layout.U(point.S, point.G);
                        }
                        else
                        {
                            layout.F = partLayout.F;
                        }

                        for (int i = 0; i < partLayout.T(); i++)
                        {
                            UX point = partLayout.I(i);
                            layout.U(point.S, point.G);
                        }

                        if (!ReferenceEquals(part.R, edge.R))
                        {
                            UX point = inputGraph.ZI(part);
                            layout.U(point.S, point.G);
                        }
                        else
                        {
                            layout.V = partLayout.V;
                        }
                    }
                }
            }

            // restore the edges of the target groups and follow their parts backward
            ASG points = new BGM(50);
            // points is reused for each edge. Parts are found backward, so each part's points are
            // stacked end first and reversed when added.
            for (DGG cell = targetGroups.EG; cell != null; cell = cell.T())
            {
                GroupInfo info = (GroupInfo)cell.W;
                for (DGG edgeCell = info.Edges.EG; edgeCell != null; edgeCell = edgeCell.T())
                {
                    OSG edge = (OSG)edgeCell.W;
                    WPG layout;
                    if (inputGraph.WM(edge))
                    {
                        layout = inputGraph.OT(edge);
                    }
                    else
                    {
                        inputGraph.NG(edge);
                        layout = inputGraph.OT(edge);
                        layout.H();
                    }

                    // Starts from the part between this record's node and the original target and
                    // steps back with GetPreviousPart. For each part it stacks ZI (or copies V at
                    // the target), the part's points from last to first, then CI (or copies F at
                    // the source). Appending the stack from its end restores forward order: parts
                    // walked as P2, P1 come out with P1's points before P2's.
                    OSG part = info.Node.NG(edge.R);
                    points.Clear();
                    while (part != null)
                    {
                        WPG partLayout = inputGraph.OT(part);
                        if (!ReferenceEquals(part.R, edge.R))
                        {
                            points.Q(inputGraph.ZI(part));
                        }
                        else
                        {
                            layout.V = partLayout.V;
                        }

                        for (int i = partLayout.T() - 1; i >= 0; i--)
                        {
                            points.Q(partLayout.I(i));
                        }

                        if (!ReferenceEquals(part.Z, edge.Z))
                        {
                            points.Q(inputGraph.CI(part));
                        }
                        else
                        {
                            layout.F = partLayout.F;
                        }

                        part = GetPreviousPart(part.Z, edge);
                    }

                    for (int i = points.Count - 1; i >= 0; i--)
                    {
                        UX point = (UX)points.IM(i);
                        layout.U(point.S, point.G);
                    }
                }
            }

            // Group nodes are passed to PG only after every edge has its points, and only while WM
            // still reports them.
            for (DGG cell = sourceGroups.EG; cell != null; cell = cell.T())
            {
                VMG groupNode = ((GroupInfo)cell.W).Node;
                if (inputGraph.WM(groupNode))
                {
                    inputGraph.PG(groupNode);
                }
            }

            for (DGG cell = targetGroups.EG; cell != null; cell = cell.T())
            {
                VMG groupNode = ((GroupInfo)cell.W).Node;
                if (inputGraph.WM(groupNode))
                {
                    inputGraph.PG(groupNode);
                }
            }
        }

        /// <summary>
        /// Forward step used by the source pass. It returns null at the original target or at any
        /// node that is not a source group node; otherwise it returns the part EdgeMap holds for
        /// the edge, falling back to NextEdge toward the group's next source group node.
        /// </summary>
        private OSG GetNextPart(VMG node, OSG edge)
        {
            if (ReferenceEquals(node, edge.R))
            {
                return null;
            }

            GroupInfo info = (GroupInfo)sourceGroupNodeMap.Q(node);
            if (info == null)
            {
                return null;
            }

            OSG part = (OSG)info.EdgeMap.Q(edge);
            if (part == null)
            {
                part = info.NextEdge;
            }

            return part;
        }

        /// <summary>
        /// Backward step mirroring GetNextPart over target group nodes, with PreviousEdge as the
        /// fallback. A part that starts at a source group node ends the walk, because the source
        /// pass already added that part's points.
        /// </summary>
        private OSG GetPreviousPart(VMG node, OSG edge)
        {
            if (ReferenceEquals(node, edge.Z))
            {
                return null;
            }

            GroupInfo info = (GroupInfo)targetGroupNodeMap.Q(node);
            if (info == null)
            {
                return null;
            }

            OSG part = (OSG)info.EdgeMap.Q(edge);
            if (part == null)
            {
                part = info.PreviousEdge;
            }

            if (part != null && sourceGroupNodeMap.J(part.Z))
            {
                return null;
            }

            return part;
        }

        /// <summary>
        /// When the constructor created them, releases the constraint provider through UG and hands
        /// constraintMap to MT, then drops every reference. After this, Layer and the queries would
        /// dereference nulls.
        /// </summary>
        public virtual void Cleanup()
        {
            if (constraintProvider != null)
            {
                constraintProvider.UG();
                inputGraph.MT(constraintMap);
                constraintMap = null;
                constraintProvider = null;
            }

            layerGroupMap = null;
            rankGroupMap = null;
            inputGraph = null;
            newEdgeTypeMap = null;
            sourceRepresentation = null;
            sourceLayers = null;
            sourceGroups = null;
            sourceGroupNodeMap = null;
            priorityMap = null;
            targetRepresentation = null;
            targetLayers = null;
            targetGroups = null;
            targetGroupNodeMap = null;
            sourceGroupNodeLayers = null;
            targetGroupNodeLayers = null;
            nodeInfoMap = null;
            nodeInfoProvider = null;
            edgeInfoMap = null;
            edgeInfoProvider = null;
        }

        /// <summary>
        /// Null until StoreGroupNodeLayers runs, and null again after Cleanup.
        /// </summary>
        internal virtual KJT GetTargetGroupNodeLayers()
        {
            return targetGroupNodeLayers;
        }

        internal virtual KJT GetSourceGroupNodeLayers()
        {
            return sourceGroupNodeLayers;
        }

        /// <summary>
        /// Record per group node. Edges holds the original edges in collection order, and OpenEdges
        /// holds a source record's edges still waiting for their target group part. EdgeMap maps an
        /// original edge to its part leaving this node in a source record, or entering it in a
        /// target record. Previous and Next link records of the same group across layers, with
        /// NextEdge and PreviousEdge as the edges between their nodes once made.
        /// </summary>
        internal sealed class GroupInfo
        {
            public object Group;
            public KSG Edges;
            public KJT OpenEdges;
            public VMG Node;
            public OSG NextEdge;
            public OSG PreviousEdge;
            public GroupInfo Previous;
            public GroupInfo Next;
            public PJT EdgeMap;

            public GroupInfo(object group)
            {
                Edges = new KSG();
                OpenEdges = new PQT();
                EdgeMap = new OQT();
                Group = group;
            }
        }
    }
}
