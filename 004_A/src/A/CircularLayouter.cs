/*
 * Groups the nodes of an original graph into partitions, which become the nodes of this graph, and
 * joins two partitions by one edge that carries the list of original edges between them. R(style)
 * drives the whole build and must run first. It fills partitionOf and partitionNodes through
 * BuildPartitions or BuildMixedPartitions, then creates partitionHider and runs
 * CollectConnectorNodes, ConnectArticulationNeighbors, H and AssignRoot in that order, since each
 * step reads maps that the earlier ones filled. ComputeChildOrder and its helpers turn
 * per-component positions into edgeOrder, which EdgeOrderComparer reads when SortEdgesByOrder
 * sorts edges. Cleanup removes the original-graph edges added during the build and hands the maps
 * kept on the original graph back to graph.AL.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	using System.Collections;


	/// <summary>
	/// Graph of node partitions used by the circular layout. Each node of this graph stands for
	/// a set of nodes of the original graph, each edge for a set of original edges.
	/// </summary>
	internal class CircularLayouter: TCR {
    /// <summary>
    /// Style values that the switch in R tests; R keeps the chosen value in partitionStyle, and
    /// ConnectArticulationNeighbors acts only for the mixed style.
    /// </summary>
    internal const sbyte CIRCULAR_ROOT_NODE = 0;
    internal const sbyte CIRCULAR_ROOT_NODE_MIXED = 1;
    internal const sbyte CIRCULAR_CUSTOM_GROUPS = 2;
    /// <summary>
    /// Maps each partition node of this graph to the TAR of original nodes it holds; partitionOf is
    /// the reverse map and is kept on the original graph.
    /// </summary>
    private KRR partitionNodes;
    private KRR innerEdges;
    private KRR partitionOf;
    private KRR connectorNodes;
    /// <summary>
    /// Flags original nodes already entered in a connector list, so a node with several edges
    /// leaving its partition is listed only once.
    /// </summary>
    private KRR isConnector;
    /// <summary>
    /// Maps each partition edge to the YXR of original edges it stands for.
    /// </summary>
    private NXR originalEdges;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    /// <summary>
    /// Per-edge order values filled at the end of ComputeChildOrder and read by EdgeOrderComparer.
    /// </summary>
    private NXR edgeOrder;
    /// <summary>
    /// Records every edge that ConnectArticulationNeighbors inserts into the original graph, so
    /// RemoveAddedEdges deletes exactly those edges and no others.
    /// </summary>
    private CTL addedEdges;
    internal sbyte partitionStyle;
    internal sbyte partitionOption;
    private VAR rootNode;
    private VDL edgeHider;
    private TDL partitionHider;
    /// <summary>
    /// Edges left out of the list that XLR.R returns in U; edgeHider hides them, and
    /// ComputeChildOrder hides them again after it has used edgeHider.O().
    /// </summary>
    private YXR nonTreeEdges;
    ///<summary>
    /// Creates a new partition graph 
    /// for the given original graph.
    /// </summary>
    public CircularLayouter(zaldaNia.jalsaTro.Algorithms.Graph graph) {
        // Only partitionNodes and originalEdges exist after construction; the other maps are
        // created inside R, so the getters for connector and inner edges depend on R having run.
        this.graph = graph;
        partitionNodes = XL();
        originalEdges = RL();
        }
    /// <summary>
    /// Data provider key that assigns the nodes of the original graph to custom partitions.
    /// </summary>
    internal static readonly object CIRCULAR_CUSTOM_GROUPS_DPKEY = "y.layout.circular.CircularLayouter.CIRCULAR_CUSTOM_GROUPS_DPKEY";
    internal virtual TAR GetPartitionNodes(VAR partition){
        TAR L = (TAR)partitionNodes.O(partition); 
        return L;
    }
    internal virtual void SetPartitionNodes(VAR partition, TAR nodes){
        partitionNodes.D(partition, nodes);
    }
    internal virtual TAR GetConnectorNodes(VAR partition){
        return (TAR)connectorNodes.O(partition);
    }
    /// <summary>
    /// Collects for each partition the original edges that connect nodes of that partition.
    /// </summary>
    public virtual void H() {
        if (innerEdges == null){
            innerEdges = XL();
        }
        // Each partition stamps its nodes with its own index before it scans their edges, and an
        // edge is kept only when its P end carries the same stamp. Counting starts at 1, so the
        // default 0 of an unstamped slot never matches a partition. Example: partition 2 holds a
        // and b, and c was stamped 1 earlier, so edge a→c is skipped while a→b is kept.
        int[] partitionIndex = new int[graph.RA + 1];
        int index = 1;
        for (IRR p = CA(); p.Q; p.P(), index++){
            TAR nodes = GetPartitionNodes(p.IR);
            for (IRR n = nodes.EA(); n.Q; n.P()){
                VAR node = n.IR;
                partitionIndex[node.Z] = index;
            }
            YXR edges = new YXR();
            for (IRR n = nodes.EA(); n.Q; n.P()){
                VAR node = n.IR;
                int own = partitionIndex[node.Z];
                for (PXR e = node.QR(); e.Q; e.P()){
                    OXR edge = e.UR;
                    if (partitionIndex[edge.P.Z] == own){
                        edges.RR(edge);
                    }
                }
            }
            // Every partition gets a list here, even an empty one, so GetInnerEdges can be called
            // for any partition after H.
            innerEdges.D(p.IR, edges);
        }
    }
    /// <summary>
    /// Every original edge behind a partition edge makes both of its ends connectors of their own
    /// partitions. Lists are created for all partitions first, so partitions without outside edges
    /// get an empty list instead of none.
    /// </summary>
    internal virtual void CollectConnectorNodes(){
        connectorNodes = XL();
        isConnector = graph.XL();
        for (IRR p = CA(); p.Q; p.P()){
            connectorNodes.D(p.IR, new TAR());
        }
        for (PXR e = GA(); e.Q; e.P()){
            YXR edges = GetOriginalEdges(e.UR);
            for (PXR o = edges.ZA(); o.Q; o.P()){
                OXR edge = o.UR;
                VAR source = edge.Q;
                VAR target = edge.P;
                if (!isConnector.K(source)){
                    GetConnectorNodes((VAR)partitionOf.O(source)).K((object)source);
                    isConnector.Z(source, true);
                }
                if (!isConnector.K(target)){
                    GetConnectorNodes((VAR)partitionOf.O(target)).K((object)target);
                    isConnector.Z(target, true);
                }
            }
        }
    }
    internal virtual YXR GetInnerEdges(VAR partition){
        return (YXR)innerEdges.O(partition);
    }
    internal virtual YXR GetOriginalEdges(OXR edge){
        return (YXR)originalEdges.O(edge);
    }
    internal virtual void SetOriginalEdges(OXR edge, YXR edges){
        originalEdges.D(edge, edges);
    }
    /// <summary>
    /// Builds the partitions in the given style and prepares the partition graph.
    /// </summary>
    /// <param name="style">the partition style</param>
    public virtual void R(sbyte style){
        // partitionOf has to exist before the builders fill it, and partitionHider is created only
        // afterwards because it takes the filled map.
        partitionStyle = style;
        partitionOf = graph.XL();
        KRR components;
        switch (style) {
            case CIRCULAR_ROOT_NODE :
                components = graph.XL();
                JRR.L(graph, components);
                L(components);
                // The components map is passed to graph.AL only after L has finished reading it.
                graph.AL(components);
                break;
            case CIRCULAR_CUSTOM_GROUPS :
                // In this style, nodes for which the custom-groups provider returns null each end
                // up in a partition of their own (see BuildPartitions).
                L(graph.IR((object)CIRCULAR_CUSTOM_GROUPS_DPKEY));
                break;
            case CIRCULAR_ROOT_NODE_MIXED :
                BuildMixedPartitions();
                break;
        }
        partitionHider = new TDL(graph, partitionOf);
        CollectConnectorNodes();
        ConnectArticulationNeighbors();
        H();
        AssignRoot();
    }
    /// <summary>
    /// Builds the partitions from the given assignment and hides the edges
    /// that do not belong to the spanning tree.
    /// </summary>
    protected virtual void L(BXR provider){
        this.BuildPartitions(provider);
        U();
    }
    /// <summary>
    /// Each node falls into one of three cases. With a null key it gets a fresh singleton
    /// partition. With a key already seen it joins that key's partition. With a new key it opens a
    /// partition and records it in partitionOfKey. Example: keys a, null, a, b give the partitions
    /// {n1,n3}, {n2} and {n4}.
    /// </summary>
    internal virtual void BuildPartitions(BXR provider){
        OOL partitionOfKey = new OOL();
        TAR nodes;
        for (IRR n = graph.CA(); n.Q; n.P()){
            VAR node = n.IR;
            object key = provider.O(node);
            if (key == null){
                VAR single = KR();
                nodes = new TAR();
                partitionNodes.D(single, nodes);
                nodes.K((object)node);
                partitionOf.D(node, single);
            } else if (partitionOfKey.O(key)){
                object existing = partitionOfKey.K(key);
                nodes = (TAR) partitionNodes.O(existing);
                nodes.K((object)node);
                partitionOf.D(node, existing);
            } else {
                VAR created = KR();
                partitionOfKey.G(key, created);
                nodes = new TAR();
                partitionNodes.D(created, nodes);
                nodes.K((object)node);
                partitionOf.D(node, created);
            }
        }
        // Edges inside one partition are skipped. Every other edge is appended to the list of the
        // partition edge that source.NR(target) finds, or it starts a new partition edge with a
        // one-item list, so every list created here holds at least one edge.
        for (PXR e = graph.GA(); e.Q; e.P()){
            OXR edge = e.UR;
            VAR source = (VAR)partitionOf.O(edge.Q);
            VAR target = (VAR)partitionOf.O(edge.P);
            if (source == target){
                continue;
            }
            OXR partitionEdge = source.NR(target);
            if (partitionEdge != null){
                GetOriginalEdges(partitionEdge).K((object)edge);
            } else {
                partitionEdge = GR(source, target);
                YXR edges = new YXR();
                edges.K((object)edge);
                SetOriginalEdges(partitionEdge, edges);
            }
        }
    }
    protected virtual void U(){
        NXR weights = RL();
        for (PXR e = GA(); e.Q; e.P()){
            OXR edge = e.UR;
            int count = GetOriginalEdges(edge).Count;
            // The weight is the inverse square of the number of original edges carried. One edge
            // gives 1.0, three edges give 1/9 ≈ 0.111. The count is never zero here, because
            // BuildPartitions creates each list together with its first edge.
            weights.Q(edge, 1.0d / ( count * count));
        }
        YXR treeEdges = XLR.R(this, weights);
        // inTree is indexed by edge.Z, so it marks the tree edges in one pass and lets the second
        // pass collect the rest.
        bool[] inTree = new bool[AA];
        nonTreeEdges = new YXR();
        for (PXR e = treeEdges.ZA(); e.Q; e.P()){
            inTree[e.UR.Z] = true;
        }
        for (PXR e = GA(); e.Q; e.P()){
            OXR edge = e.UR;
            if (inTree[edge.Z]){
                continue;
            }
            nonTreeEdges.K((object)edge);
        }
        edgeHider = new VDL(this);
        edgeHider.F(nonTreeEdges);
        LL(weights);
    }
    /// <summary>
    /// Each articulation node flagged by URR.M becomes a singleton partition. Each component from
    /// URR.I becomes a partition of its non-articulation nodes, except a one-edge component whose
    /// two ends are both articulation nodes. Such a component is turned straight into a partition
    /// edge between the two singletons. partitionFor is keyed both by articulation nodes and by
    /// component lists.
    /// </summary>
    internal virtual void BuildMixedPartitions(){
        KRR isArticulation = graph.XL();
        NXR componentOf = UZL.L(new int[graph.AA]);
        int componentCount = URR.M(graph, componentOf, isArticulation);
        YXR[] components = URR.I(graph, componentOf, componentCount);
        OOL partitionFor = new OOL();
        // A node appears in several edges of its component; assigned keeps it from being added to
        // the partition once per edge.
        bool[] assigned = new bool[graph.RA];
        for (IRR n = graph.CA(); n.Q; n.P()){
            VAR node = n.IR;
            if (!isArticulation.K(node)){
                continue;
            }
            VAR partition = KR();
            TAR nodes = new TAR();
            nodes.K((object)node);
            partitionNodes.D(partition, nodes);
            partitionFor.G(node, partition);
            partitionOf.D(node, partition);
        }
        for (int i = 0; i < components.Length; i++){
            YXR component = components[i];
            if (component.Count == 1){
                OXR edge = component.QA();
                if (isArticulation.K(edge.Q) && isArticulation.K(edge.P)){
                    OXR partitionEdge = GR((VAR)partitionFor.K(edge.Q), (VAR)partitionFor.K(edge.P));
                    YXR edges = new YXR();
                    edges.K((object)edge);
                    SetOriginalEdges(partitionEdge, edges);
                    continue;
                }
            }
            VAR partition = KR();
            TAR nodes = new TAR();
            for (PXR e = component.ZA(); e.Q; e.P()){
                OXR edge = e.UR;
                VAR node = edge.Q;
                if (!assigned[node.Z] && !isArticulation.K(node)){
                    nodes.K((object)node);
                    assigned[node.Z] = true;
                    partitionOf.D(node, partition);
                }
                node = edge.P;
                if (!assigned[node.Z] && !isArticulation.K(node)){
                    nodes.K((object)node);
                    assigned[node.Z] = true;
                    partitionOf.D(node, partition);
                }
            }
            partitionNodes.D(partition, nodes);
            partitionFor.G(component, partition);
        }
        YXR[] componentOfEdge = new YXR[graph.LA];
        VAR[] ends = new VAR[2];
        for (int i = 0; i < components.Length; i++){
            YXR component = components[i];
            VAR partition = (VAR)partitionFor.K(component);
            // Components that were turned into a direct edge between articulation partitions have
            // no entry in partitionFor and are skipped.
            if (partition == null){
                continue;
            }
            // componentOfEdge is filled for the current component just before its use. Entries
            // from earlier components stay in place but cannot equal the current list.
            for (PXR e = component.ZA(); e.Q; e.P()){
                componentOfEdge[e.UR.Z] = component;
            }
            for (PXR e = component.ZA(); e.Q; e.P()){
                ends[0] = e.UR.Q;
                ends[1] = e.UR.P;
                for (int j = 0; j < 2; j++){
                    VAR end = ends[j];
                    VAR endPartition = (VAR)partitionFor.K(end);
                    if (!isArticulation.K(end)){
                        continue;
                    }
                    // An articulation end occurs on many edges of the component, so the pair is
                    // skipped once endPartition.NR(partition) already reports an edge between
                    // them.
                    if (endPartition.NR(partition) != null){
                        continue;
                    }
                    YXR edges = new YXR();
                    // The new partition edge carries the articulation node's edges into this
                    // component whose other end is not an articulation node; this list can be
                    // empty.
                    for (PXR a = end.DR(); a.Q; a.P()){
                        OXR adjacent = a.UR;
                        VAR opposite = adjacent.H(end);
                        if (isArticulation.K(opposite)){
                            continue;
                        }
                        if (componentOfEdge[adjacent.Z] == component){
                            edges.K((object)adjacent);
                        }
                    }
                    OXR partitionEdge = GR(partition, endPartition);
                    SetOriginalEdges(partitionEdge, edges);
                }
            }
        }
        graph.AL(isArticulation);
    }
    /// <summary>
    /// Used only for the mixed style, and only for partition edges carrying two or more original
    /// edges. The first node (HA) of edge.P's partition is used as the shared node. For each
    /// consecutive pair of the opposite ends, in list order, an original edge is added when
    /// previous.NR(current) finds none. Example: ends a, b, c give a–b and b–c.
    /// </summary>
    internal virtual void ConnectArticulationNeighbors(){
        addedEdges = new OOL();
        if (partitionStyle == CIRCULAR_ROOT_NODE_MIXED){
            for (PXR e = GA(); e.Q; e.P()){
                OXR edge = e.UR;
                YXR edges = GetOriginalEdges(edge);
                if (edges.Count <= 1){
                    continue;
                }
                PXR o = edges.ZA();
                VAR articulation = GetPartitionNodes(edge.P).HA();
                VAR previous = o.UR.H(articulation);
                o.P();
                while (o.Q){
                    VAR current = o.UR.H(articulation);
                    if (previous.NR(current) == null){
                        OXR added = graph.GR(previous, current);
                        addedEdges.G(added, true);
                    }
                    previous = current;
                    o.P();
                }
            }
        }
        // Runs in every style, after any edges have been added.
        partitionHider.V(partitionOf);
    }
    internal virtual void LogGraph(){
        ZDL.U((object)("   Nodes " + new TAR(graph.CA())));
        ZDL.U((object)("   Edges " + new YXR(graph.GA())));
    }
    ///<summary>
    /// Removes the edges that were added to the original graph.
    /// </summary>
    internal virtual void RemoveAddedEdges(){
        // Only edges recorded in addedEdges are removed, so edges that were in the graph before
        // the build stay in place.
        PXR e = graph.GA();
        while (e.Q){
            if (addedEdges.O(e.UR)){
                graph.DR(e.UR);
            }
            e.P();
        }
    }
    /// <summary>
    /// Returns the list with the most entries. Ties keep the earlier list because the test is
    /// strict, and an empty array returns null. Example: counts 2, 5, 5 return the first list of 5.
    /// </summary>
    internal virtual YXR GetLargestEdgeList(KRR map, YXR [] lists){
        YXR O = null;
        int Z = -1;
        
        for (int GS = 0; GS < lists.Length; GS++) {
            YXR I =  lists[GS];
            if (I.Count > Z){
                O = I;
                Z = I.Count;
            }
        }
        return O;
    }
    /// <summary>
    /// Builds one bracketed line for each partition with its original nodes, and one for each
    /// partition edge with its original edges, passing the pieces to ZDL.W and ZDL.U.
    /// </summary>
    internal virtual void LogPartitions(){
        for (IRR n = CA(); n.Q; n.P()){
            VAR node = n.IR;
            ZDL.W((object)("node " + node + ", subnodes-> ["));
            for (IRR s = GetPartitionNodes(node).EA(); s.Q; s.P()){
                ZDL.W((object)(" " + s.IR));
            }
            ZDL.U((object)"]");
        }
        for (PXR e = GA(); e.Q; e.P()){
            OXR edge = e.UR;
            ZDL.W((object)("edge " + edge + ", subedges-> ["));
            for (PXR s = GetOriginalEdges(edge).ZA(); s.Q; s.P()){
                ZDL.W((object)(" " + s.UR));
            }
            ZDL.U((object)"]");
        }
    }
    internal virtual void Cleanup(){
        // The added edges are removed before the maps on the original graph are handed to
        // graph.AL.
        RemoveAddedEdges();
        graph.AL(partitionOf);
        graph.AL(isConnector);
    }
    /// <summary>
    /// Chooses the partition with the most original nodes as rootNode. The first one wins a tie,
    /// and rootNode stays null when there are no partitions.
    /// </summary>
    protected virtual void W(){
        int R = -1;
        VAR O = null;
        IRR Z = CA();
        while (Z.Q){
            VAR L = Z.IR;
            int S = GetPartitionNodes(L).Count;
            if (S > R){
                O = L;
                R = S;
            }
            Z.P();
        }
        rootNode = O;
    }
    /// <summary>
    /// Returns the partition node that was chosen as root, the one holding the most original nodes.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual VAR M () {
        return rootNode;
    }
    internal virtual void AssignRoot(){
        W();
        // Calls W first so that ULR.K receives the root that was just chosen.
        ULR.K((zaldaNia.jalsaTro.Algorithms.Graph)this, rootNode);
    }
    /// <summary>
    /// Depends on edgeOrder, which only ComputeChildOrder fills; edges are ordered by ascending
    /// order value.
    /// </summary>
    internal virtual void SortEdgesByOrder(){
        ZA((System.Collections.IComparer)null, (System.Collections.IComparer) 
        new EdgeOrderComparer(this));
    }
    /// <summary>
    /// Throws ArgumentException unless ULR.M accepts this graph. Each non-root node's parent is the
    /// first entry of node.PR(). The nodes are visited by the layers FN.R builds from rootNode.
    /// While the non-tree edges are shown by edgeHider.O(), each node's children are selected
    /// through a TDL and ordered by ReorderChildren. Afterwards every edge receives the order value
    /// of its P end.
    /// </summary>
    private void ComputeChildOrder(){
        if (!ULR.M((zaldaNia.jalsaTro.Algorithms.Graph) this)){
            throw new System.ArgumentException("Graph must be rooted tree!");
        }
        KRR parentOf = XL();
        for (IRR n = CA(); n.Q; n.P()){
            VAR node = n.IR;
            if (node == rootNode){
                continue;
            }
            parentOf.D(node, node.PR().IR);
        }
        KRR distance = XL();
        TAR roots = new TAR();
        roots.K((object)rootNode);
        TAR[] layers = FN.R((zaldaNia.jalsaTro.Algorithms.Graph)this, roots, distance);
        ZDL.U((object)"Now calculating child order:");
        edgeHider.O();
        TDL children = new TDL(this, parentOf);
        edgeOrder = RL();
        KRR order = XL();
        for (int i = 0; i < layers.Length; i++) {
            for (IRR n = layers[i].EA(); n.Q; n.P()){
                VAR node = n.IR;
                children.O(node);
                ZDL.U((object)("   Visiting node " + node));
                ZDL.U((object)"   Current partition ");
                LogPartitions();
                ZDL.U((object)"-----------------------------------");
                ReorderChildren(order);
            }
        }
        children.P();
        // Hides the non-tree edges again, so the graph is back in its tree form when the edge
        // orders are read.
        edgeHider.F(nonTreeEdges);
        for (IRR n = CA(); n.Q; n.P()){
            for (OXR e = n.IR.OR; e != null; e = e.AR){
                edgeOrder.P(e, order.F(e.P));
            }
        }
        AL(order);
    }
    /// <summary>
    /// Splits the currently selected subgraph into the components that URR.R numbers, and orders
    /// each one in turn. offset grows by XA after each component, so the positions of later
    /// components start past those of earlier ones.
    /// </summary>
    private void ReorderChildren (KRR order){
        KRR componentOf = XL();
        int count = URR.R((zaldaNia.jalsaTro.Algorithms.Graph)this, componentOf);
        ZDL.U((object) "    - Reordering children");
    
        TDL components = new TDL(this, componentOf);
        int offset = 0;
        for (int GS = 0; GS < count; GS++){
            components.O((object)GS);
            ZDL.U((object)("    - Current Component " + GS));
            LogPartitions();
            ZDL.U((object)"---------------------------");
            OrderComponent(order, offset);
            offset = offset + XA;
        }
        components.P();
        LogPartitions();
        AL(componentOf);
    }
    /// <summary>
    /// The nodes of the path that QAR returns take positions 0 to k-1. Every other node then goes
    /// to the front slot (counting down from -1) or the back slot (counting up from k), whichever
    /// has the smaller summed distance to its placed neighbours; a tie goes to the back.
    /// </summary>
    private void OrderComponent (KRR order, int offset){
        TAR path = QAR.W(QAR.L(this));
        ZDL.U(3, "      - Found path " + path);
        bool[] placed = new bool[XA];
        int[] position = new int[XA];
        int index = 0;
        for (IRR n = path.EA(); n.Q; n.P(), index++){
            VAR node = n.IR;
            placed[node.Z] = true;
            position[node.Z] = index;
        }
        int back = path.Count;
        int front = -1;
        for (IRR n = CA(); n.Q; n.P()){
            VAR node = n.IR;
            int frontWeight = 0;
            int backWeight = 0;
            if (placed[node.Z])
                continue;
            ZDL.U(4, "      - Augmenting node " + node);
    
            for (IRR m = node.YR(); m.Q; m.P()){
                VAR neighbor = m.IR;
                if (placed[neighbor.Z]){
                    // Example: for a path of 4 nodes, front is -1 and back is 4. A node whose only
                    // placed neighbour is at 3 gets frontWeight 3-(-1)=4 and backWeight 4-3=1, so
                    // it takes position 4 and back becomes 5. A node with no placed neighbour has
                    // both weights 0 and also goes to the back.
                    frontWeight = frontWeight + position[neighbor.Z] - front;
                    backWeight = backWeight + back - position[neighbor.Z];
                }
            }
            ZDL.U((object)("       + Weight for front is " + frontWeight));
            ZDL.U((object)("       + Weight for back is " + backWeight));
            if (frontWeight < backWeight){
                position[node.Z] = front;
                front--;
            } else {
                position[node.Z] = back;
                back++;
            }
            ZDL.U((object)("       + Set to position " + position[node.Z]));
            placed[node.Z] = true;
            ZDL.U((object)("       + Free positions at " + front + " and " + back));
        }
        for (IRR n = CA(); n.Q; n.P()){
            VAR node = n.IR;
            // Shifts the positions so they start at offset. Example: after two front placements,
            // front is -3, so position -2 maps to -2+3-1=0 and position 0 maps to 2, each plus
            // offset.
            order.P(node, position[node.Z] - front - 1 + offset);
            ZDL.U((object)("      - Current order for " + node + " is " + order.F(node)));
        }
    }

    /// <summary>
    /// This method and the next three forward to partitionHider, which R built with the filled
    /// partitionOf, so R must have run before any of them.
    /// </summary>
    public virtual void L() {
        partitionHider.G();
    }
    public virtual void XR() {
        partitionHider.P();
    }
    public virtual void R (VAR node) {
        partitionHider.T(node);
    }
    public virtual void L (VAR node) {
        partitionHider.J(node);
    }
    /// <summary>
    /// Returns the partition node that holds the specified node of the original graph.
    /// </summary>
    public virtual VAR U (VAR node) {
        return (VAR)partitionOf.O(node);
    }
    /// <summary>
    /// Orders edges by their edgeOrder values in ascending order. It compares rather than
    /// subtracts, so values far apart still give the right sign.
    /// </summary>
    private sealed class EdgeOrderComparer : System.Collections.IComparer {
        private readonly CircularLayouter owner;
        public EdgeOrderComparer(CircularLayouter owner) {
            this.owner = owner;
        }
        public int Compare(object o1, object o2) {
            OXR first = (OXR)o1;
            OXR second = (OXR)o2;
            int firstOrder = owner.edgeOrder.F(first);
            int secondOrder = owner.edgeOrder.F(second);
            if (firstOrder > secondOrder){
                return 1;
            }
            if (firstOrder < secondOrder){
                return -1;
            }
            return 0;
        }
    }
	}
}
