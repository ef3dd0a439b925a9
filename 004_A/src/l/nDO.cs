/*
 * Bundles the edges of a layered graph that share a source or target group id. Ug walks each pair
 * of neighbouring layers. For each such pair it can insert one extra layer of source group nodes
 * and one of target group nodes, route each grouped edge through them, and then remove the
 * original edges. Group nodes with the same id in successive inserted layers are chained by
 * connector edges. Y() later follows those chains to rebuild each original edge's path and deletes
 * the group nodes. Y(DC, DD, Ds, DD) has to run before Ug for descriptions, Ua(nH) reads the
 * indices Ug assigned, and W clears every reference at the end.
 */
namespace l
{
    /// <summary>
    /// Replaces grouped edges by dummy group nodes that are placed in additional layers
    /// and restores the paths of the grouped edges afterwards.
    /// </summary>
    internal sealed partial class nDO
    {
        /// <summary>
        /// Tags that form the first item of the description tuples. Q and R tag inserted layers,
        /// bye and byf tag group nodes, and the rest tag the different kinds of connector edges
        /// built in Ug.
        /// </summary>
        internal static readonly string Q = "SourceGroupNodeLayer";
        internal static readonly string R = "TargetGroupNodeLayer";
        internal static readonly string bye = "SourceGroupNode";
        internal static readonly string byf = "TargetGroupNode";
        internal static readonly string byg = "GroupNodeConnectorEdge";
        internal static readonly string byh = "SourceGroupNodeConnector";
        internal static readonly string byi = "TargetGroupNodeConnector";
        internal static readonly string byj = "SimpleSourceGroupNodeConnector";
        internal static readonly string X = "SimpleTargetGroupNodeConnector";
        /// <summary>
        /// Holds the data of one edge group in one layer.
        /// </summary>
        internal sealed partial class AOv
        {
            /// <summary>
            /// x is set only from the constructor's groupId. It is the key this group is filed
            /// under in the id maps and the value Ug(DH) returns for its node.
            /// </summary>
            public object x;
            public pM F;
            public DH I;
            /// <summary>
            /// byk is the connector leaving this group's node toward the next group of the same id
            /// (bym). The o field below is the connector entering it from the previous one (byl).
            /// Either stays null while no connector has been built.
            /// </summary>
            public Dp byk;
            public Dp o;
            /// <summary>
            /// byl and bym link groups with the same id in consecutive inserted layers of one kind,
            /// earlier and later respectively. This gives a doubly linked chain that the walks in
            /// Ug and Y() follow.
            /// </summary>
            public AOv byl;
            public AOv bym;
            public pD E;
            public AOv(object groupId)
            {
                this.n = new nH();
                this.F = new pC();
                this.E = new ps();
                this.x = groupId;
            }
        }
        /// <summary>
        /// Maps from an original edge to its source-side or target-side group id. An edge with no
        /// entry is left ungrouped on that side.
        /// </summary>
        private DD sourceGroupIds;
        private DD targetGroupIds;
        /// <summary>
        /// Receives a layer index for every original and inserted node during Ug. The later
        /// connector logic and Ua(nH) compare and read these indices.
        /// </summary>
        private DC layerIndices;
        private DC nodeDataMap;
        private Ds sourceEdgeData;
        private Ds targetEdgeData;
        private pn graph;
        private pD sourceGroupNodes;
        private pD targetGroupNodes;
        private pM sourceGroupLayers;
        private pM targetGroupLayers;
        /// <summary>
        /// segmentMap and segmentProvider are only created when the graph yields data for Oz.G.
        /// While they are null, every segment-collecting step in Ug is skipped, so the segment
        /// lists stay empty and nothing is written to segmentMap.
        /// </summary>
        private Ds segmentMap;
        private wj segmentProvider;
        /// <summary>
        /// Optional description maps set by Y(DC, DD, Ds, DD). When they are left null, Ug builds
        /// no description tuples.
        /// </summary>
        private DC nodeDescriptions;
        private DD originalNodes;
        private Ds edgeDescriptions;
        private DD originalEdges;
        /// <summary>
        /// Stores the shared maps without building any group state. sourceGroupNodes and the other
        /// per-run collections first exist once Ug(nH) has run.
        /// </summary>
        public nDO(pn graph, DC layerIndices, nH layerDescriptors, DC nodeDataMap, DD sourceGroupIds, DD targetGroupIds, Ds sourceEdgeData, Ds targetEdgeData)
        {
            byd = layerDescriptors;
            this.graph = graph;
            this.sourceGroupIds = sourceGroupIds;
            this.targetGroupIds = targetGroupIds;
            this.layerIndices = layerIndices;
            this.nodeDataMap = nodeDataMap;
            this.sourceEdgeData = sourceEdgeData;
            this.targetEdgeData = targetEdgeData;
            DD segments;
            // Segment support is switched on only when this lookup returns a value. Otherwise both
            // segment fields keep their default null.
            segments = graph.nO(Oz.G);
            if (segments != null)
            {
                segmentMap = graph.EM();
                segmentProvider = new wj((DD)segmentMap, (zaldaNia.jalsaTro.Algorithms.Graph)graph, Oz.G);
            }
        }
        /// <summary>
        /// Must be called before Ug(nH) for the created nodes and edges to receive description
        /// tuples. Calling it afterwards has no effect on nodes already built.
        /// </summary>
        public void Y(DC nodeDescriptions, DD originalNodes, Ds edgeDescriptions, DD originalEdges)
        {
            this.nodeDescriptions = nodeDescriptions;
            this.edgeDescriptions = edgeDescriptions;
            this.originalNodes = originalNodes;
            this.originalEdges = originalEdges;
        }
        public bool d()
        {
            return true;
        }
        /// <summary>
        /// True for nodes created as source or target group nodes by the last Ug(nH) run. It
        /// depends on Ug having initialized both maps first.
        /// </summary>
        public bool Ua(DH node)
        {
            return this.sourceGroupNodes.ng(node) || this.targetGroupNodes.ng(node);
        }
        /// <summary>
        /// Source group nodes are checked before target group nodes. A node that is neither gives
        /// null.
        /// </summary>
        public object Ug(DH node)
        {
            nDO.AOv group;
            group = (nDO.AOv)this.sourceGroupNodes.nX(node);
            if (group != null)
            {
                return group.x;
            }
            group = (nDO.AOv)this.targetGroupNodes.nX(node);
            if (group != null)
            {
                return group.x;
            }
            return null;
        }
        /// <summary>
        /// Inserts the source and target group nodes into new layers and reroutes the grouped edges through them.
        /// </summary>
        public void Ug(nH layers)
        {
            // Layer pairs are handled top to bottom. For each pair (upper, lower), the edges
            // leaving upper are grouped by source id, and a new layer of source group nodes is
            // inserted after upper if any group exists. Then the edges entering lower are grouped
            // by target id, and a target group layer is inserted before lower. Example with layers
            // L0, L1, L2 and source groups only between L0 and L1: L0 gets 0, the inserted layer
            // 1, L1 2, and L2 3.
            DC nodeTypes;
            nodeTypes = we.Ft(this.graph);
            // Original edges are gathered here and only removed after the whole loop. Later
            // iterations, especially the target pass, still read their endpoints, group ids, data
            // and segments.
            DB removedEdges;
            removedEdges = new DB(255);
            pM handledEdges;
            handledEdges = new pC();
            this.bxv = new nH();
            this.F = new nH();
            this.bxw = new nH();
            this.q = new nH();
            this.sourceGroupNodes = new ps();
            this.targetGroupNodes = new ps();
            int layerIndex;
            layerIndex = 0;
            // openSourceGroups maps a group id to the newest source group that still holds pending
            // edges toward a target group. lastTargetGroups maps an id to the newest target group,
            // which lets later groups of the same id be chained.
            pD openSourceGroups;
            openSourceGroups = new ps();
            pD lastTargetGroups;
            lastTargetGroups = new ps();
            pD groupsById;
            groupsById = new ps();
            DX groups;
            groups = new DB(255);
            DX sourceSegments;
            sourceSegments = new DB();
            DX targetSegments;
            targetSegments = new DB();
            DX innerSegments;
            innerSegments = new DB();
            nC descriptorCell;
            descriptorCell = this.byd.E;
            nC layerCell;
            layerCell = layers.E;
            while (layerCell.h() != null)
            {
                DO upperLayer, lowerLayer;
                upperLayer = (DO)layerCell.I;
                lowerLayer = (DO)layerCell.h().I;
                groupsById.nw();
                groups.Clear();
                for (nC nodeCell = upperLayer.E; nodeCell != null; nodeCell = nodeCell.h())
                {
                    DH node;
                    node = (DH)nodeCell.I;
                    // Nodes are indexed when their layer acts as the upper layer. The last layer
                    // is therefore indexed after the loop.
                    this.layerIndices.g(node, layerIndex);
                    // Out-edges are collected per upper node in order, so edges with the same
                    // source node end up next to each other in group.n. The source-edge sharing
                    // below relies on that adjacency.
                    for (Dp outEdge = node.b; outEdge != null; outEdge = outEdge.Q)
                    {
                        object groupId;
                        groupId = this.sourceGroupIds.l(outEdge);
                        if (groupId == null)
                        {
                            continue;
                        }
                        nDO.AOv group;
                        group = (nDO.AOv)groupsById.nX(groupId);
                        if (group == null)
                        {
                            group = new nDO.AOv(groupId);
                            groupsById.B(groupId, group);
                            groups.Add(group);
                        }
                        group.n.Add(outEdge);
                    }
                }
                if (groupsById.na() > 0)
                {
                    layerIndex++;
                    DO sourceGroupLayer;
                    sourceGroupLayer = new DO();
                    // layerCell moves to the cell returned for the new layer. This way the target
                    // group layer is inserted after it and the final advance reaches the lower
                    // layer.
                    layerCell = layers.k(sourceGroupLayer, layerCell);
                    // A matching descriptor is inserted into byd in step with the layer list. The
                    // tuple carries Q and the current upper layer's descriptor.
                    descriptorCell = this.byd.k(zaldaNia.jalsaTro.Algorithms.Util.Tuple.I(Q, descriptorCell.I), descriptorCell);
                    this.bxw.Add(layerIndex);
                    // Groups are processed from the last one found back to the first.
                    for (int groupIndex = groups.i - 1; groupIndex >= 0; groupIndex--)
                    {
                        nDO.AOv group;
                        group = (nDO.AOv)groups.M(groupIndex);
                        this.bxv.Add(group);
                        DH groupNode;
                        groupNode = this.graph.F();
                        nodeTypes.U(groupNode, we.aua);
                        if (this.nodeDescriptions != null)
                        {
                            this.nodeDescriptions.U(groupNode, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(bye, group.x, descriptorCell.I));
                        }
                        group.I = groupNode;
                        // The new group node's geometry is given zero extent through K(0, 0).
                        this.graph.nU(groupNode).K(0, 0);
                        this.sourceGroupNodes.B(groupNode, group);
                        sourceGroupLayer.Add(groupNode);
                        this.layerIndices.g(groupNode, layerIndex);
                        nDO.AOv previousGroup;
                        // A still open source group with this id in an earlier inserted layer is
                        // extended here. A connector joins its node to the new one, and all its
                        // pending edges move to the new group. The old group's pending collection
                        // is set to null so only the newest group of a chain holds them.
                        previousGroup = (nDO.AOv)openSourceGroups.nX(group.x);
                        if (previousGroup != null)
                        {
                            Dp connector;
                            connector = this.graph.U(previousGroup.I, groupNode);
                            if (this.edgeDescriptions != null)
                            {
                                this.edgeDescriptions.U(connector, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byg, this.nodeDescriptions.l(previousGroup.I), this.nodeDescriptions.l(groupNode)));
                            }
                            previousGroup.byk = group.o = connector;
                            group.byl = previousGroup;
                            previousGroup.bym = group;
                            group.F.f(previousGroup.F);
                            previousGroup.F.Clear();
                            previousGroup.F = null;
                        }
                        Dp sourceEdge;
                        sourceEdge = null;
                        sourceSegments.Clear();
                        // Consecutive edges with the same source node share one edge into the
                        // group node. sourceSegments gathers the source-side segments of all of
                        // them and is flushed onto the shared edge whenever the source node
                        // changes, and once more after the loop.
                        for (nC edgeCell = group.n.E; edgeCell != null; edgeCell = edgeCell.h())
                        {
                            Dp edge;
                            edge = (Dp)edgeCell.I;
                            innerSegments.Clear();
                            DH sourceNode;
                            sourceNode = edge.d;
                            if (sourceEdge == null || sourceNode != sourceEdge.d)
                            {
                                if (sourceSegments.i > 0 && sourceEdge != null)
                                {
                                    this.segmentMap.U(sourceEdge, ((Dy)sourceSegments).s(new OK[sourceSegments.i]));
                                    sourceSegments.Clear();
                                }
                                sourceEdge = this.graph.U(sourceNode, groupNode);
                                if (this.edgeDescriptions != null)
                                {
                                    this.edgeDescriptions.U(sourceEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byh, this.originalNodes.l(sourceNode), this.nodeDescriptions.l(groupNode)));
                                }
                                // The new source-side edge takes over the original edge's source
                                // values, including its sourceEdgeData entry.
                                this.graph.k(sourceEdge, this.graph.nV(edge));
                                this.sourceEdgeData.U(sourceEdge, this.sourceEdgeData.l(edge));
                            }
                            if (this.segmentMap != null)
                            {
                                OK[] segments;
                                segments = (OK[])this.segmentProvider.l(edge);
                                if (segments != null && segments.Length > 0)
                                {
                                    // Segments are read from the last to the first, so each stored
                                    // array is in reverse of the provider's order. Example: for
                                    // [a, b, c] where only a has q.I set, sourceSegments gets [a]
                                    // and innerSegments [c, b].
                                    for (int segmentIndex = segments.Length - 1; segmentIndex >= 0; segmentIndex--)
                                    {
                                        if (segments[segmentIndex].q.I)
                                        {
                                            sourceSegments.Add(segments[segmentIndex]);
                                        }
                                        else
                                        {
                                            innerSegments.Add(segments[segmentIndex]);
                                        }
                                    }
                                }
                            }
                            // An edge that also has a target group id stays pending in the group.
                            // It is connected in a later target pass instead of getting a direct
                            // edge to its target here.
                            if (this.targetGroupIds.l(edge) != null)
                            {
                                group.F.Add(edge);
                            }
                            else
                            {
                                Dp targetEdge;
                                // The direct edge from the group node to the original target is
                                // stored in group.E under the original edge. Y() later looks up
                                // the next part of the path there.
                                targetEdge = this.graph.U(groupNode, edge.A);
                                if (this.edgeDescriptions != null)
                                {
                                    this.edgeDescriptions.U(targetEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.c(byj, this.originalEdges.l(edge), this.nodeDescriptions.l(groupNode), this.originalNodes.l(edge.A)));
                                }
                                this.graph.m(targetEdge, this.graph.nk(edge));
                                this.targetEdgeData.U(targetEdge, this.targetEdgeData.l(edge));
                                group.E.B(edge, targetEdge);
                                if (innerSegments.i > 0)
                                {
                                    this.segmentMap.U(targetEdge, ((Dy)innerSegments).s(new OK[innerSegments.i]));
                                }
                            }
                            // An edge can be met in both a source group and a target group. The
                            // set check keeps it from entering removedEdges twice.
                            if (handledEdges.Add(edge))
                            {
                                removedEdges.Add(edge);
                            }
                        }
                        if (sourceSegments.i > 0 && sourceEdge != null)
                        {
                            this.segmentMap.U(sourceEdge, ((Dy)sourceSegments).s(new OK[sourceSegments.i]));
                            sourceSegments.Clear();
                        }
                        // Only groups with pending edges stay open. A group whose edges all went
                        // straight to their targets no longer accepts chain or connector links
                        // from later passes.
                        if (!group.F.S)
                        {
                            openSourceGroups.B(group.x, group);
                        }
                    }
                }
                groupsById.nw();
                groups.Clear();
                // In-edges of lower are gathered the same way, grouped by target id and in node
                // order, so edges with the same target node sit next to each other.
                for (nC nodeCell = lowerLayer.E; nodeCell != null; nodeCell = nodeCell.h())
                {
                    DH node;
                    node = (DH)nodeCell.I;
                    for (Dp inEdge = node.a; inEdge != null; inEdge = inEdge.R)
                    {
                        object groupId;
                        groupId = this.targetGroupIds.l(inEdge);
                        if (groupId == null)
                        {
                            continue;
                        }
                        nDO.AOv group;
                        group = (nDO.AOv)groupsById.nX(groupId);
                        if (group == null)
                        {
                            group = new nDO.AOv(groupId);
                            groupsById.B(groupId, group);
                            groups.Add(group);
                        }
                        group.n.Add(inEdge);
                    }
                }
                if (groupsById.na() > 0)
                {
                    layerIndex++;
                    DO targetGroupLayer;
                    targetGroupLayer = new DO();
                    layerCell = layers.k(targetGroupLayer, layerCell);
                    // The target group layer's descriptor pairs R with the descriptor of the
                    // following cell, not the current one.
                    descriptorCell = this.byd.k(zaldaNia.jalsaTro.Algorithms.Util.Tuple.I(R, descriptorCell.h().I), descriptorCell);
                    this.q.Add(layerIndex);
                    for (int groupIndex = groups.i - 1; groupIndex >= 0; groupIndex--)
                    {
                        nDO.AOv group;
                        group = (nDO.AOv)groups.M(groupIndex);
                        this.F.Add(group);
                        DH groupNode;
                        groupNode = this.graph.F();
                        if (this.nodeDescriptions != null)
                        {
                            this.nodeDescriptions.U(groupNode, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byf, group.x, descriptorCell.I));
                        }
                        nodeTypes.U(groupNode, we.aua);
                        group.I = groupNode;
                        this.graph.nU(groupNode).K(0, 0);
                        this.targetGroupNodes.B(groupNode, group);
                        targetGroupLayer.Add(groupNode);
                        this.layerIndices.g(groupNode, layerIndex);
                        // Target groups of the same id are only linked through byl and bym here.
                        // The connectors between them are built lazily in the walk below, and only
                        // as far as an edge actually needs them.
                        nDO.AOv previousGroup;
                        previousGroup = (nDO.AOv)lastTargetGroups.nX(group.x);
                        if (previousGroup != null)
                        {
                            previousGroup.bym = group;
                            group.byl = previousGroup;
                        }
                        lastTargetGroups.B(group.x, group);
                        Dp targetEdge;
                        targetEdge = null;
                        targetSegments.Clear();
                        for (nC edgeCell = group.n.E; edgeCell != null; edgeCell = edgeCell.h())
                        {
                            innerSegments.Clear();
                            sourceSegments.Clear();
                            Dp edge;
                            edge = (Dp)edgeCell.I;
                            DH targetNode;
                            targetNode = edge.A;
                            // Consecutive edges with the same target node share one edge from the
                            // group node to that target. targetSegments is flushed onto it
                            // whenever the target changes and after the loop.
                            if (targetEdge == null || targetNode != targetEdge.A)
                            {
                                if (targetSegments.i > 0 && targetEdge != null)
                                {
                                    this.segmentMap.U(targetEdge, ((Dy)targetSegments).s(new OK[targetSegments.i]));
                                    targetSegments.Clear();
                                }
                                targetEdge = this.graph.U(groupNode, targetNode);
                                if (this.edgeDescriptions != null)
                                {
                                    this.edgeDescriptions.U(targetEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byi, this.nodeDescriptions.l(groupNode), this.originalNodes.l(targetNode)));
                                }
                                this.graph.m(targetEdge, this.graph.nk(edge));
                                this.targetEdgeData.U(targetEdge, this.targetEdgeData.l(edge));
                            }
                            if (this.segmentMap != null)
                            {
                                OK[] segments;
                                segments = (OK[])this.segmentProvider.l(edge);
                                if (segments != null && segments.Length > 0)
                                {
                                    // Segments whose type value equals 2 go to the shared target
                                    // edge. Segments with q.I set go to sourceSegments, and all
                                    // others to innerSegments.
                                    for (int segmentIndex = segments.Length - 1; segmentIndex >= 0; segmentIndex--)
                                    {
                                        Mf segmentInfo;
                                        segmentInfo = segments[segmentIndex].q;
                                        sbyte segmentType;
                                        segmentType = (sbyte)segmentInfo.P;
                                        if (segmentType == 2)
                                        {
                                            targetSegments.Add(segments[segmentIndex]);
                                        }
                                        else if (segmentInfo.I)
                                        {
                                            sourceSegments.Add(segments[segmentIndex]);
                                        }
                                        else
                                        {
                                            innerSegments.Add(segments[segmentIndex]);
                                        }
                                    }
                                }
                            }
                            object sourceGroupId;
                            sourceGroupId = this.sourceGroupIds.l(edge);
                            nDO.AOv sourceGroup;
                            sourceGroup = null;
                            nDO.AOv connectedGroup;
                            connectedGroup = group;
                            DH sourceNode;
                            // For an edge with a source group, the walk moves back through earlier
                            // target groups of the same id as long as their layer index is greater
                            // than the source group node's, building any missing connector on the
                            // way. Example: source group node at layer 1 and target groups at
                            // layers 4 and 7. Starting at 7, it ensures a connector 4→7 and stops
                            // at the layer 4 group, which the source group node then links to.
                            if (sourceGroupId != null)
                            {
                                sourceGroup = (nDO.AOv)openSourceGroups.nX(sourceGroupId);
                                sourceNode = sourceGroup.I;
                                int sourceLayer;
                                sourceLayer = this.layerIndices.R(sourceNode);
                                while (connectedGroup.byl != null && this.layerIndices.R(connectedGroup.byl.I) > sourceLayer)
                                {
                                    if (connectedGroup.o == null)
                                    {
                                        connectedGroup.o = connectedGroup.byl.byk = this.graph.U(connectedGroup.byl.I, connectedGroup.I);
                                        if (this.edgeDescriptions != null)
                                        {
                                            this.edgeDescriptions.U(connectedGroup.o, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byg, this.nodeDescriptions.l(connectedGroup.byl.I), this.nodeDescriptions.l(connectedGroup.I)));
                                        }
                                    }
                                    connectedGroup = connectedGroup.byl;
                                }
                            }
                            else
                            {
                                sourceNode = edge.d;
                            }
                            if (sourceGroup != null)
                            {
                                Dp connector;
                                // A connector that already exists between the two group nodes is
                                // reused. Any new inner segments are merged with the ones it
                                // already carries, the earlier ones placed after the new ones.
                                connector = sourceGroup.I.o(connectedGroup.I);
                                if (connector == null)
                                {
                                    connector = this.graph.U(sourceGroup.I, connectedGroup.I);
                                    if (this.edgeDescriptions != null)
                                    {
                                        this.edgeDescriptions.U(connector, zaldaNia.jalsaTro.Algorithms.Util.Tuple.A(byg, this.nodeDescriptions.l(sourceGroup.I), this.nodeDescriptions.l(connectedGroup.I)));
                                    }
                                    if (innerSegments.i > 0)
                                    {
                                        this.segmentMap.U(connector, ((Dy)innerSegments).s(new OK[innerSegments.i]));
                                    }
                                }
                                else if (innerSegments.i > 0)
                                {
                                    OK[] existingSegments;
                                    existingSegments = (OK[])this.segmentMap.l(connector);
                                    if (existingSegments != null)
                                    {
                                        for (int segmentIndex = existingSegments.Length - 1; segmentIndex >= 0; segmentIndex--)
                                        {
                                            innerSegments.Add(existingSegments[segmentIndex]);
                                        }
                                    }
                                    this.segmentMap.U(connector, ((Dy)innerSegments).s(new OK[innerSegments.i]));
                                }
                                // Both ends record the connector under the original edge. Y()
                                // finds it from the source group and recognizes it from the target
                                // group, which keeps it from being walked twice.
                                sourceGroup.E.B(edge, connector);
                                connectedGroup.E.B(edge, connector);
                                sourceGroup.F.Remove(edge);
                                // Once a source group has no pending edges left, its id is closed.
                                // A later source group with the same id then starts a new chain
                                // instead of linking to this one.
                                if (sourceGroup.F.S)
                                {
                                    openSourceGroups.nV(sourceGroupId);
                                }
                            }
                            else
                            {
                                Dp sourceEdge;
                                sourceEdge = this.graph.U(sourceNode, connectedGroup.I);
                                if (this.edgeDescriptions != null)
                                {
                                    this.edgeDescriptions.U(sourceEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.c(X, this.originalEdges.l(edge), this.originalNodes.l(sourceNode), this.nodeDescriptions.l(connectedGroup.I)));
                                }
                                connectedGroup.E.B(edge, sourceEdge);
                                this.graph.k(sourceEdge, this.graph.nV(edge));
                                this.sourceEdgeData.U(sourceEdge, this.sourceEdgeData.l(edge));
                                if (innerSegments.i > 0)
                                {
                                    if (sourceSegments.i > 0)
                                    {
                                        sourceSegments.f(innerSegments);
                                        this.segmentMap.U(sourceEdge, ((Dy)sourceSegments).s(new OK[sourceSegments.i]));
                                    }
                                    else
                                    {
                                        this.segmentMap.U(sourceEdge, ((Dy)innerSegments).s(new OK[innerSegments.i]));
                                    }
                                }
                                else if (sourceSegments.i > 0)
                                {
                                    this.segmentMap.U(sourceEdge, ((Dy)sourceSegments).s(new OK[sourceSegments.i]));
                                }
                            }
                            if (handledEdges.Add(edge))
                            {
                                removedEdges.Add(edge);
                            }
                        }
                        if (targetSegments.i > 0 && targetEdge != null)
                        {
                            this.segmentMap.U(targetEdge, ((Dy)targetSegments).s(new OK[targetSegments.i]));
                            targetSegments.Clear();
                        }
                    }
                }
                // Moves past the target group layer, or past the source group layer or the upper
                // layer if none was inserted, so the next iteration's upper layer is the current
                // lower one. The extra increment gives the lower layer the next index.
                descriptorCell = descriptorCell.h();
                layerCell = layerCell.h();
                layerIndex++;
            }
            // The loop only indexes upper layers, so the nodes read here get the index following
            // the last one handed out.
            for (nC nodeCell = ((DO)layers.o).E; nodeCell != null; nodeCell = nodeCell.h())
            {
                this.layerIndices.g(nodeCell.I, layerIndex);
            }
            for (int edgeIndex = removedEdges.Count - 1; edgeIndex >= 0; edgeIndex--)
            {
                this.graph.z((Dp)removedEdges.M(edgeIndex));
            }
        }
        /// <summary>
        /// Lists the layer index of each group node, one entry per group and not per layer, so an
        /// inserted layer holding several groups appears several times. It depends on Ug(nH) having
        /// filled the group lists and layerIndices.
        /// </summary>
        public void Ua(nH layers)
        {
            this.sourceGroupLayers = new pC();
            for (nC cell = this.bxv.E; cell != null; cell = cell.h())
            {
                nDO.AOv group;
                group = (nDO.AOv)cell.I;
                this.sourceGroupLayers.Add(this.layerIndices.l(group.I));
            }
            this.targetGroupLayers = new pC();
            for (nC cell = this.F.E; cell != null; cell = cell.h())
            {
                nDO.AOv group;
                group = (nDO.AOv)cell.I;
                this.targetGroupLayers.Add(this.layerIndices.l(group.I));
            }
        }
        /// <summary>
        /// Restores the paths of the grouped edges from the routes through the group nodes
        /// and removes the group nodes.
        /// </summary>
        public void Y()
        {
            // Source-side paths are rebuilt first for every source group. The target pass below
            // then appends its points after them, so that order has to be kept.
            for (nC groupCell = this.bxv.E; groupCell != null; groupCell = groupCell.h())
            {
                nDO.AOv group;
                group = (nDO.AOv)groupCell.I;
                for (nC edgeCell = group.n.E; edgeCell != null; edgeCell = edgeCell.h())
                {
                    Dp edge;
                    edge = (Dp)edgeCell.I;
                    se path;
                    // Both branches produce the edge's path object, to which each routed part's
                    // points are appended. In the second branch the edge first goes through nf,
                    // and the fetched path through Dp.
                    if (this.graph.np(edge))
                    {
                        path = this.graph.nQ(edge);
                    }
                    else
                    {
                        this.graph.nf(edge);
                        path = this.graph.nQ(edge);
                        path.Dp();
                    }
                    // Starts at the part from the original source into the group node and follows
                    // NextSourceGroupEdge. The walk ends at the original target or at the first
                    // node that is not a source group node. For a part that ends at a target group
                    // node, only this connector is added here, and the target pass continues from
                    // there.
                    for (Dp part = group.I.W(edge.d); part != null; part = this.NextSourceGroupEdge(part.A, edge))
                    {
                        se partPath;
                        partPath = this.graph.nQ(part);
                        // An inner part adds its end point as a bend, and a part touching an
                        // original end node instead supplies that end of the path.
                        if (part.d != edge.d)
                        {
                            ni sourcePoint;
                            sourcePoint = this.graph.nr(part);
                            path.nn(sourcePoint.bc, sourcePoint.bd);
                        }
                        else
                        {
                            path.I = partPath.I;
                        }
                        for (int pointIndex = 0; pointIndex < partPath.DD(); pointIndex++)
                        {
                            ni bend;
                            bend = partPath.DM(pointIndex);
                            path.nn(bend.bc, bend.bd);
                        }
                        if (part.A != edge.A)
                        {
                            ni targetPoint;
                            targetPoint = this.graph.nb(part);
                            path.nn(targetPoint.bc, targetPoint.bd);
                        }
                        else
                        {
                            path.b = partPath.b;
                        }
                    }
                }
            }
            DX points;
            points = new DB(50);
            // points is reused for each edge. It collects from the target backwards and is then
            // replayed in reverse. Example: for a part with source point s, bends b1 and b2, and
            // target point t, it holds [t, b2, b1, s], and s, b1, b2, t are appended.
            for (nC groupCell = this.F.E; groupCell != null; groupCell = groupCell.h())
            {
                nDO.AOv group;
                group = (nDO.AOv)groupCell.I;
                for (nC edgeCell = group.n.E; edgeCell != null; edgeCell = edgeCell.h())
                {
                    Dp edge;
                    edge = (Dp)edgeCell.I;
                    se path;
                    if (this.graph.np(edge))
                    {
                        path = this.graph.nQ(edge);
                    }
                    else
                    {
                        this.graph.nf(edge);
                        path = this.graph.nQ(edge);
                        path.Dp();
                    }
                    Dp part;
                    // Starts at the part from the last target group node to the original target
                    // and steps back with PreviousTargetGroupEdge until it reaches the original
                    // source or a connector leaving a source group node.
                    part = group.I.o(edge.A);
                    points.Clear();
                    while (part != null)
                    {
                        se partPath;
                        partPath = this.graph.nQ(part);
                        if (part.A != edge.A)
                        {
                            points.Add(this.graph.nb(part));
                        }
                        else
                        {
                            path.b = partPath.b;
                        }
                        for (int pointIndex = partPath.DD() - 1; pointIndex >= 0; pointIndex--)
                        {
                            points.Add(partPath.DM(pointIndex));
                        }
                        if (part.d != edge.d)
                        {
                            points.Add(this.graph.nr(part));
                        }
                        else
                        {
                            path.I = partPath.I;
                        }
                        part = this.PreviousTargetGroupEdge(part.d, edge);
                    }
                    for (int pointIndex = points.i - 1; pointIndex >= 0; pointIndex--)
                    {
                        ni point;
                        point = (ni)points.M(pointIndex);
                        path.nn(point.bc, point.bd);
                    }
                }
            }
            // Group nodes are deleted only if the check on them still succeeds, so a node already
            // gone from the graph is skipped.
            for (nC groupCell = this.bxv.E; groupCell != null; groupCell = groupCell.h())
            {
                DH groupNode;
                groupNode = ((nDO.AOv)groupCell.I).I;
                if (this.graph.np(groupNode))
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph)this.graph).r(groupNode);
                }
            }
            for (nC groupCell = this.F.E; groupCell != null; groupCell = groupCell.h())
            {
                DH groupNode;
                groupNode = ((nDO.AOv)groupCell.I).I;
                if (this.graph.np(groupNode))
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph)this.graph).r(groupNode);
                }
            }
        }
        /// <summary>
        /// Returns the next part of the path after a source group node. It prefers the part
        /// recorded for this edge and otherwise follows the chain connector byk. It gives null at
        /// the edge's own target or at any node that is not a source group node.
        /// </summary>
        private Dp NextSourceGroupEdge(DH node, Dp edge)
        {
            if (node == edge.A)
            {
                return null;
            }
            nDO.AOv group;
            group = (nDO.AOv)this.sourceGroupNodes.nX(node);
            if (group == null)
            {
                return null;
            }
            Dp result;
            result = (Dp)group.E.nX(edge);
            if (result == null)
            {
                result = group.byk;
            }
            return result;
        }
        /// <summary>
        /// Returns the part entering a target group node for this edge, preferring the recorded one
        /// over the chain connector o. It gives null when that part starts at a source group node,
        /// because the source pass in Y() already added that connector's points.
        /// </summary>
        private Dp PreviousTargetGroupEdge(DH node, Dp edge)
        {
            if (node == edge.d)
            {
                return null;
            }
            nDO.AOv group;
            group = (nDO.AOv)this.targetGroupNodes.nX(node);
            if (group == null)
            {
                return null;
            }
            Dp result;
            result = (Dp)group.E.nX(edge);
            if (result == null)
            {
                result = group.o;
            }
            if (result != null && this.sourceGroupNodes.ng(result.d))
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Tears down segment support only if it was set up, handing segmentMap to the graph's nr.
        /// It then sets every reference to null, so the methods that read these fields would find
        /// them null afterwards.
        /// </summary>
        public void W()
        {
            if (this.segmentProvider != null)
            {
                this.segmentProvider.I();
                ((zaldaNia.jalsaTro.Algorithms.Graph)this.graph).nr(this.segmentMap);
                this.segmentProvider = null;
                this.segmentMap = null;
            }
            this.nodeDataMap = null;
            this.layerIndices = null;
            this.graph = null;
            this.sourceEdgeData = null;
            this.sourceGroupIds = null;
            this.bxw = null;
            this.bxv = null;
            this.sourceGroupNodes = null;
            this.targetEdgeData = null;
            this.targetGroupIds = null;
            this.q = null;
            this.F = null;
            this.targetGroupNodes = null;
            this.sourceGroupLayers = null;
            this.targetGroupLayers = null;
            this.nodeDescriptions = null;
            this.originalNodes = null;
            this.edgeDescriptions = null;
            this.originalEdges = null;
        }
        /// <summary>
        /// S() returns the target group layer indices and G() the source ones. Both are null until
        /// Ua(nH) runs and again after W.
        /// </summary>
        internal pM S()
        {
            return this.targetGroupLayers;
        }
        internal pM G()
        {
            return this.sourceGroupLayers;
        }
    }
}
