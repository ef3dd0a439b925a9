/*
 * Lays out the nodes marked under PartialNodesDpKey, and reroutes the edges marked under
 * PartialEdgesDpKey, while every unmarked node keeps its place. LayoutPartialElements drives the
 * run. Prepare splits nodes into fixed and partial sets, forms components by the chosen strategy,
 * records each component's neighbour and edge lists, and orders the components with a constraint
 * graph and ComponentQueue. PlaceSubgraphs then hands each component to the placer and updates
 * enclosing groups as it goes. Edges between components are routed by the router built in
 * ConfigureEdgeRouter, either per component or all at the end. Most collections are instance
 * fields filled in Prepare and read by later steps, so Prepare has to run first on every call.
 */
namespace m
{
    public partial class PartialLayouter : Tq
    {
        /// <summary>
        /// Layout run on the whole graph; exposed through j and consulted by gd, where a null value
        /// makes gd accept any graph.
        /// </summary>
        private Dv coreLayouter;

        /// <summary>
        /// Stores d as the core layouter after the parameterless constructor has run.
        /// </summary>
        public PartialLayouter(Dv d) : this()
        {
            coreLayouter = d;
        }

        public override Dv j
        {
            get
            {
                return coreLayouter;
            }
            set
            {
                coreLayouter = value;
            }
        }

        /// <summary>
        /// Nodes marked under PartialNodesDpKey, filled by CollectPartialNodes and split into
        /// components by AssignComponents.
        /// </summary>
        private Wp partialNodes;

        /// <summary>
        /// Every node not marked partial, which is every node when no partial-nodes provider is
        /// registered; PlaceComponents marks all of them as placed before the first component is
        /// handled.
        /// </summary>
        private Wp fixedNodes;

        /// <summary>
        /// Data provider key whose boolean value marks the nodes to be laid out; unmarked nodes
        /// stay where they are.
        /// </summary>
        public static readonly object PartialNodesDpKey = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";

        /// <summary>
        /// Key marking edges to reroute; CollectFixedPartialEdges keeps only marked edges whose two
        /// ends are both fixed, and edges at partial nodes are handled with their components
        /// instead.
        /// </summary>
        public static readonly object PartialEdgesDpKey = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";

        /// <summary>
        /// Key under which RouteEdges temporarily registers the set of edges to route; the routers
        /// built in ConfigureEdgeRouter and RouteAutomatically select their edges through it.
        /// </summary>
        public static readonly string RouteEdgeDpKey = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";

        /// <summary>
        /// Optional key used when componentAssignmentStrategy is outside 0 to 2: nodes with the
        /// same value and the same parent group are joined into one component.
        /// </summary>
        public static readonly object ComponentAssignmentDpKey = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";

        /// <summary>
        /// Component id given to every node outside all components, which means every fixed node;
        /// comparisons against it pick out fixed neighbours.
        /// </summary>
        internal static readonly string RemainingComponentId = "remain";

        /// <summary>
        /// Prefix combined with the component index to build each component's id in
        /// AssignComponents.
        /// </summary>
        internal static readonly string ComponentIdPrefix = "component";

        /// <summary>
        /// Zero insets returned by GetInsets when a group has no inset data, so callers can add all
        /// four sides without a null check.
        /// </summary>
        private static readonly Wf NoInsets = new Wf(0d, 0d, 0d, 0d);

        /// <summary>
        /// Edges at partial nodes whose two ends carry different component ids, including edges to
        /// fixed nodes; routed at the end unless routeInterEdgesImmediately is set.
        /// </summary>
        private Ws interEdges;

        /// <summary>
        /// Edges marked partial whose two ends are fixed; LayoutPartialElements routes them before
        /// any component is placed.
        /// </summary>
        private Ws fixedPartialEdges;

        /// <summary>
        /// Partial node sets to place, one slot per component; OrderComponents replaces the array
        /// with the placement order.
        /// </summary>
        private Wp[] components;

        /// <summary>
        /// Size worked out for each partial group by UpdateGroupSize; PlaceComponentList applies it
        /// to the group before placing the group's content.
        /// </summary>
        private WR groupSizes;

        /// <summary>
        /// For each partial group, the union of the bounds of its placed children, so its placement
        /// area can be built around its current content.
        /// </summary>
        private WR groupChildBounds;

        /// <summary>
        /// When set, a fixed parent group may grow through ExpandFixedGroup after a component is
        /// placed, and CreatePlacementArea turns other fixed groups into obstacles.
        /// </summary>
        private bool resizeFixedGroups;

        /// <summary>
        /// Time budget handed to the placer; 2147483647 is passed on unchanged, any other value is
        /// reduced by the time elapsed since startTime before each placement call.
        /// </summary>
        private long maximumDuration;

        private bool considerAlignment;

        /// <summary>
        /// When set, each component's inter-edges are routed right after it is placed and then
        /// marked in the edge marks used by later placer calls; otherwise all inter-edges are
        /// routed once at the end.
        /// </summary>
        private bool routeInterEdgesImmediately;

        private bool compactPlacement;

        /// <summary>
        /// Set to the minimum node distance plus 5 whenever MinimumNodeDistance is assigned, so a
        /// distance of 10 gives 15.
        /// </summary>
        private double extendedNodeDistance;

        private int minimumNodeDistance;

        /// <summary>
        /// Position of the first fixed node CollectPartialNodes meets; it is only assigned while it
        /// is still null.
        /// </summary>
        private ex fixedNodeReference;

        /// <summary>
        /// When set, PlaceComponents places a second time every component that has an edge whose
        /// target's d.m value is not greater than its source's.
        /// </summary>
        private bool respectEdgeDirection;

        /// <summary>
        /// Enables MirrorComponents in placement mode 2, which tries flipped versions of each
        /// component to shorten its external edges.
        /// </summary>
        private bool allowMirroring;

        public virtual long MaximumDuration
        {
            get
            {
                return maximumDuration;
            }
            set
            {
                maximumDuration = value;
            }
        }

        public virtual bool RouteInterEdgesImmediately
        {
            get
            {
                return routeInterEdgesImmediately;
            }
            set
            {
                routeInterEdgesImmediately = value;
            }
        }

        public virtual bool ConsiderAlignment
        {
            get
            {
                return considerAlignment;
            }
            set
            {
                considerAlignment = value;
            }
        }

        public virtual bool ResizeFixedGroups
        {
            get
            {
                return resizeFixedGroups;
            }
            set
            {
                resizeFixedGroups = value;
            }
        }

        /// <summary>
        /// Stored as an sbyte; PlaceSubgraphs acts only on stored values 2 and 3, and 3 also makes
        /// ConfigurePlacer pass 200 instead of 500.
        /// </summary>
        public virtual eBC SubgraphPlacement
        {
            get
            {
                return (eBC)subgraphPlacement;
            }
            set
            {
                subgraphPlacement = (sbyte)value;
            }
        }

        public virtual int MinimumNodeDistance
        {
            get
            {
                return minimumNodeDistance;
            }
            set
            {
                minimumNodeDistance = value;
                // The extended distance keeps a fixed margin of 5 above the minimum, the same
                // margin UpdateGroupSize adds to its spacing.
                extendedNodeDistance = value + 5;
            }
        }

        public virtual bool CompactPlacement
        {
            get
            {
                return compactPlacement;
            }
            set
            {
                compactPlacement = value;
            }
        }

        /// <summary>
        /// Group nodes not marked partial, collected by BuildConstraintGraph; CreatePlacementArea
        /// uses them as obstacles when cbm is set.
        /// </summary>
        private Wp fixedGroups;

        /// <summary>
        /// Reference time subtracted in PlaceComponentList when it works out how much of
        /// maximumDuration is left.
        /// </summary>
        private long startTime;

        public override bool gd(TK d)
        {
            // A missing core layouter means the graph is accepted; otherwise its own check
            // decides.
            return coreLayouter == null || coreLayouter.gd(d);
        }

        /// <summary>
        /// Routing strategy: 0 and 4 use an Hf router, 1 the straight-line router, 2 picks one on
        /// each call in RouteAutomatically, and 3 uses the Kp router; RouteEdges branches on the
        /// same values.
        /// </summary>
        private sbyte edgeRoutingStrategy;

        /// <summary>
        /// Component strategy: 0 gives each partial node its own component, 2 groups by layer, and
        /// 1 or any other value derives components from the graph after the fixed nodes are handed
        /// to a TU instance.
        /// </summary>
        private sbyte componentAssignmentStrategy;

        private sbyte subgraphPlacement;

        private sbyte layoutOrientation;

        public virtual eLW ComponentAssignmentStrategy
        {
            get
            {
                return (eLW)componentAssignmentStrategy;
            }
            set
            {
                componentAssignmentStrategy = (sbyte)value;
            }
        }

        /// <summary>
        /// True for every orientation other than eLD.e; it makes MirrorComponents skip the vertical
        /// flip, RouteOrthogonally add end constraints and ConfigureRouter pick xv.E.
        /// </summary>
        private bool orientationRotated;

        public virtual bool RespectEdgeDirection
        {
            get
            {
                return respectEdgeDirection;
            }
            set
            {
                respectEdgeDirection = value;
            }
        }

        /// <summary>
        /// Maps every node to a string id, RemainingComponentId for nodes outside all components;
        /// nodes of one component share the same string object from ids, which the reference
        /// comparisons with != in CollectInterEdges and PlaceComponents rely on.
        /// </summary>
        private WR componentIds;

        public virtual Dv EdgeRouter
        {
            get
            {
                return edgeRouter;
            }
            set
            {
                edgeRouter = value;
                // A router set here counts as custom: RouteEdges calls it directly and
                // ConfigureRouter leaves its settings alone until EdgeRoutingStrategy is set
                // again.
                customEdgeRouter = true;
            }
        }

        /// <summary>
        /// Keyed by component id: the fixed nodes next to the component, later extended with nodes
        /// of already placed components in OrderComponents and with placed ends of group edges in
        /// PlaceComponentList.
        /// </summary>
        private TH fixedNeighbors;

        /// <summary>
        /// Keyed by component id: the edges that lead to the nodes in fixedNeighbors, extended in
        /// step with them by OrderComponents.
        /// </summary>
        private TH fixedNeighborEdges;

        /// <summary>
        /// Maps a parent group to the list of components whose first node (Y) lies directly inside
        /// it; UpdateGroupSize and BuildConstraintGraph read it.
        /// </summary>
        private WR componentsByGroup;

        /// <summary>
        /// Maps each partial node to its component, so ComponentQueue results, which are nodes, can
        /// be turned back into components.
        /// </summary>
        private TH componentOfNode;

        /// <summary>
        /// Per-component placer data looked up in PlaceComponentList; PlaceSubgraphs recreates it
        /// empty before each placement.
        /// </summary>
        private TH componentPlacementData;

        /// <summary>
        /// Per component, the edges from its nodes to nodes with any other id, fixed ones included;
        /// summed by GetExternalEdgeLength to score mirror variants.
        /// </summary>
        private TH externalEdges;

        /// <summary>
        /// Per component, the edges inside it, each listed once from its source end; Mirror
        /// reflects their paths and end points with the nodes.
        /// </summary>
        private TH internalEdges;

        /// <summary>
        /// Group nodes that are themselves partial; they are resized around their content instead
        /// of being treated as fixed frames.
        /// </summary>
        private WR partialGroups;

        private KK groupingHelper;

        /// <summary>
        /// Node chosen by GetReferenceLocation whose position RestoreReferenceLocation brings back
        /// after layout.
        /// </summary>
        private WC referenceNode;

        /// <summary>
        /// Only created when layoutOrientation is not -1 and strategy 0 is used; when present,
        /// CreatePlacementArea asks it for an area when no other area has been set.
        /// </summary>
        private eOe alignmentHelper;

        private evU placer;

        public virtual eLT EdgeRoutingStrategy
        {
            get
            {
                return (eLT)edgeRoutingStrategy;
            }
            set
            {
                edgeRoutingStrategy = (sbyte)value;
                // Choosing a strategy discards any router assigned through EdgeRouter and builds
                // the matching one at once.
                customEdgeRouter = false;
                ConfigureEdgeRouter(edgeRoutingStrategy);
            }
        }

        public virtual eLD LayoutOrientation
        {
            get
            {
                return (eLD)layoutOrientation;
            }
            set
            {
                layoutOrientation = (sbyte)value;
                // Any orientation other than eLD.e counts as rotated.
                orientationRotated = !(value == eLD.e);
            }
        }

        public virtual bool AllowMirroring
        {
            get
            {
                return allowMirroring;
            }
            set
            {
                allowMirroring = value;
            }
        }

        private Dv edgeRouter;

        /// <summary>
        /// True after EdgeRouter is assigned, false after EdgeRoutingStrategy is assigned; decides
        /// whether ConfigureRouter may change the router.
        /// </summary>
        private bool customEdgeRouter;

        /// <summary>
        /// Builds the router for a stored strategy value. Strategy 2 leaves edgeRouter null because
        /// RouteAutomatically builds a router on every call, and a value outside 0 to 4 keeps the
        /// current router.
        /// </summary>
        private void ConfigureEdgeRouter(sbyte d)
        {
            switch (d)
            {
                case 0:
                case 4:
                {
                    Hf f = new Hf();
                    // The router is given RouteEdgeDpKey so it only processes the edges RouteEdges
                    // marks under that key.
                    f.V = RouteEdgeDpKey;
                    edgeRouter = f;
                    break;
                }
                case 1:
                {
                    StraightLineEdgeRouter g = new StraightLineEdgeRouter();
                    g.EdgeSelectionKey = RouteEdgeDpKey;
                    edgeRouter = g;
                    break;
                }
                case 2:
                    edgeRouter = null;
                    break;
                case 3:
                    edgeRouter = new Kp();
                    break;
            }
        }

        /// <summary>
        /// Pushes the distance, compaction and alignment settings into the placer before placement;
        /// d, true in placement mode 3, selects 200 rather than 500 for the last setting.
        /// </summary>
        private void ConfigurePlacer(bool d)
        {
            placer.a(minimumNodeDistance);
            placer.f(compactPlacement);
            placer.c(true);
            placer.e(considerAlignment);
            placer.b(true);
            placer.c(int.MaxValue);
            if (d)
            {
                placer.d(200);
            }
            else
            {
                placer.d(500);
            }
        }

        /// <summary>
        /// Takes the first node not marked partial as reference and returns its position; when
        /// every node is partial the graph's k node is used, and null is returned when neither
        /// exists. RestoreReferenceLocation later shifts the whole graph so this node is back at
        /// the returned point.
        /// </summary>
        private ex GetReferenceLocation(TK d)
        {
            referenceNode = null;
            WH partial = d.Pt(PartialNodesDpKey);
            for (WB g = d.VD(); g.Q; g.L())
            {
                WC node = g.f;
                if (partial == null || !partial.O(node))
                {
                    referenceNode = node;
                    break;
                }
            }
            if (referenceNode == null && ((zaldaNia.jalsaTro.Algorithms.Graph)d).k != null)
            {
                referenceNode = ((zaldaNia.jalsaTro.Algorithms.Graph)d).k;
            }
            return referenceNode != null ? d.s(referenceNode) : null;
        }

        /// <summary>
        /// Runs the steps in the order their shared state needs: Prepare fills the node, edge and
        /// component fields, partial edges between fixed nodes are routed while the partial nodes
        /// are handed to a TU instance, then MS, placement and, unless done per component,
        /// inter-edge routing follow.
        /// </summary>
        public virtual void LayoutPartialElements(TK d)
        {
            Prepare(d);
            // Nothing is handed to the TU instance when there are no partial edges between fixed
            // nodes.
            if (!fixedPartialEdges.k)
            {
                TU f = new TU(d);
                f.gJ(partialNodes);
                RoutePartialEdges(d, fixedPartialEdges);
                f.fM();
            }
            this.MS(d);
            PlaceSubgraphs(d, components);
            if (!routeInterEdgesImmediately)
            {
                RouteInterEdges(d, interEdges);
            }
            // Called last, after routing, on the grouping helper created in Prepare.
            groupingHelper.p();
        }

        /// <summary>
        /// Alignment is only set up when layoutOrientation is not -1 and every partial node forms
        /// its own component.
        /// </summary>
        private void InitializeAlignmentHelper(TK d)
        {
            if (layoutOrientation != -1 && componentAssignmentStrategy == 0)
            {
                alignmentHelper = new eOe(minimumNodeDistance);
                alignmentHelper.T(d, groupingHelper);
            }
        }

        /// <summary>
        /// Order matters: the grouping helper must exist before CollectPartialNodes tests for
        /// groups, component ids must exist before CollectInterEdges compares them, and
        /// AssignComponents orders components using the partial groups collected before it.
        /// </summary>
        private void Prepare(TK d)
        {
            groupingHelper = new KK(d);
            CollectPartialNodes(d);
            InitializeAlignmentHelper(d);
            AssignComponents(d);
            CollectInterEdges(d);
            CollectFixedPartialEdges(d);
            // Each inter-edge is passed to Da.v, and its source or target point is set to ex.bb
            // unless the matching xW check holds for that end.
            for (Wm f = interEdges.m(); f.Q; f.L())
            {
                Wv edge = f.M;
                Da.v(d, edge, false);
                if (!xW.k(d, edge))
                {
                    d.q(edge, ex.bb);
                }
                if (!xW.w(d, edge))
                {
                    d.k(edge, ex.bb);
                }
            }
        }

        /// <summary>
        /// Puts every node into fixedNodes or partialNodes; with no partial-nodes provider every
        /// node is fixed. Partial nodes that are groups are also marked in partialGroups.
        /// </summary>
        private void CollectPartialNodes(TK d)
        {
            partialNodes = new Wp();
            fixedNodes = new Wp();
            WH partial = d.Pt(PartialNodesDpKey);
            for (WB g = d.VD(); g.Q; g.L())
            {
                WC node = g.f;
                if (partial == null || !partial.O(node))
                {
                    fixedNodes.Add(node);
                    if (fixedNodeReference == null)
                    {
                        fixedNodeReference = d.wH(node);
                    }
                }
                else
                {
                    partialNodes.Add(node);
                    if (groupingHelper.RR(node))
                    {
                        partialGroups.O((object)node, true);
                    }
                }
            }
        }

        /// <summary>
        /// Needs componentIds from AssignComponents; with no partial nodes the list stays empty.
        /// </summary>
        private void CollectInterEdges(zaldaNia.jalsaTro.Algorithms.Graph d)
        {
            interEdges = new Ws();
            if (partialNodes != null && !partialNodes.k)
            {
                for (WB f = partialNodes.r(); f.Q; f.L())
                {
                    WC node = f.f;
                    for (Wm h = node.YV(); h.Q; h.L())
                    {
                        Wv edge = h.M;
                        if (componentIds.U((object)edge.c) != componentIds.U((object)edge.M))
                        {
                            interEdges.Add(edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a partial-edges provider the list stays empty and LayoutPartialElements skips
        /// the first routing pass.
        /// </summary>
        private void CollectFixedPartialEdges(zaldaNia.jalsaTro.Algorithms.Graph d)
        {
            fixedPartialEdges = new Ws();
            WH partialEdges = d.Pt(PartialEdgesDpKey);
            if (partialEdges != null)
            {
                WH partial = d.Pt(PartialNodesDpKey);
                for (Wm h = d.VA(); h.Q; h.L())
                {
                    Wv edge = h.M;
                    if (partialEdges.O(edge) && (partial == null || (!partial.O(edge.c) && !partial.O(edge.M))))
                    {
                        fixedPartialEdges.Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the components by the chosen strategy, then gives each one an id, indexes it by
        /// node and by parent group, gathers its neighbour, external and internal edges, and
        /// finally orders the components for placement.
        /// </summary>
        private void AssignComponents(TK d)
        {
            if (componentAssignmentStrategy == 0)
            {
                // Strategy 0: one single-node component per partial node in partialNodes order, so
                // three partial nodes give three components.
                Wp[] single = new Wp[partialNodes.u];
                int count = 0;
                for (WB h = partialNodes.r(); h.Q; h.L())
                {
                    WC node = h.f;
                    single[count] = new Wp();
                    single[count].Add(node);
                    count++;
                }
                components = single;
            }
            else if (componentAssignmentStrategy == 1)
            {
                // Strategy 1: group edges, edges between different Kx.zn cells and the fixed nodes
                // are handed to the TU instance before components are derived, and fM is called
                // afterwards.
                TU hider = new TU(d);
                HideGroupEdges(d, hider);
                HideEdgesAcrossCells(d, hider);
                hider.gJ(fixedNodes);
                components = pO.w((zaldaNia.jalsaTro.Algorithms.Graph)d);
                hider.fM();
            }
            else if (componentAssignmentStrategy == 2)
            {
                // Strategy 2 hands only the group edges and cross-cell edges to the TU instance;
                // the layers of the partial nodes decide the components.
                TU hider = new TU(d);
                HideGroupEdges(d, hider);
                HideEdgesAcrossCells(d, hider);
                components = GroupByLayer(d, partialNodes);
                hider.fM();
            }
            else
            {
                // Custom strategy: for each non-group node, the first node with a given parent and
                // assignment value becomes the representative, and every later node with the same
                // key gets a helper edge from it, so nodes with equal keys end up connected when
                // components are derived. The helper edges are removed again before fM.
                TU hider = new TU(d);
                hider.gJ(fixedNodes);
                hider.q();
                WH assignment = d.Pt(ComponentAssignmentDpKey);
                Ws helperEdges = new Ws();
                TO representatives = new TO();
                for (WB ab = d.VD(); ab.Q; ab.L())
                {
                    WC node = ab.f;
                    if (!groupingHelper.RR(node))
                    {
                        object id = assignment != null ? assignment.U(node) : null;
                        // A null assignment, from a missing provider or missing value, still forms
                        // a key, so all unassigned nodes under one parent are joined.
                        ComponentKey key = new ComponentKey(this, groupingHelper.p(node), id);
                        if (!representatives.Px(key))
                        {
                            representatives.V(key, node);
                        }
                        else
                        {
                            Wv helperEdge = d.x((WC)representatives.Pz(key), node);
                            helperEdges.Add(helperEdge);
                        }
                    }
                }
                components = pO.w((zaldaNia.jalsaTro.Algorithms.Graph)d);
                for (Wm ah = helperEdges.m(); ah.Q; ah.L())
                {
                    d.rq(ah.M);
                }
                hider.fM();
            }

            // Every node starts with RemainingComponentId; component members are overwritten
            // below, so only nodes outside every component keep it.
            componentIds = TJ.m();
            for (WB aj = d.VD(); aj.Q; aj.L())
            {
                componentIds.U((object)aj.f, (object)RemainingComponentId);
            }
            int componentCount = components.Length;
            string[] ids = new string[componentCount];
            componentOfNode = new TO();
            componentsByGroup = TJ.m();
            for (int an = 0; an < componentCount; an++)
            {
                // Each id is built from ComponentIdPrefix and the index an, so every slot gets its
                // own id.
                ids[an] = eHW.RlI.E<string, string>(ComponentIdPrefix, iB.Wh.I(an, 955, 938), '̒', 871);
                Wp component = components[an];
                for (WB it = component.r(); it.Q; it.L())
                {
                    WC node = it.f;
                    componentIds.U((object)node, (object)ids[an]);
                    componentOfNode.V(node, component);
                }
                // A component is filed only under the parent of its first node (Y); components
                // with no parent are not filed.
                WC parent = groupingHelper.p(component.Y());
                if (parent != null)
                {
                    // The list is created for the first component of a parent and extended for
                    // later ones.
                    eB list = (eB)componentsByGroup.U((object)parent);
                    if (list == null)
                    {
                        list = new eB();
                        list.Add(component);
                        componentsByGroup.U((object)parent, (object)list);
                    }
                    else
                    {
                        list.Add(component);
                    }
                }
            }

            fixedNeighbors = new TO();
            fixedNeighborEdges = new TO();
            externalEdges = new TO();
            internalEdges = new TO();
            // For each component, every edge at each member is sorted by its opposite end: a node
            // with RemainingComponentId also adds the node and edge to the neighbour lists, a node
            // with the component's own id makes the edge internal, and any other id, fixed nodes
            // included, makes it external.
            for (int az = 0; az < componentCount; az++)
            {
                Wp component = components[az];
                string id = (string)componentIds.U((object)component.Y());
                Wp neighbors = new Wp();
                Ws neighborEdges = new Ws();
                Ws external = new Ws();
                Ws internalList = new Ws();
                for (WB ck = component.r(); ck.Q; ck.L())
                {
                    WC node = ck.f;
                    for (Wm cp = node.YV(); cp.Q; cp.L())
                    {
                        Wv edge = cp.M;
                        WC opposite = edge.q(node);
                        string oppositeId = (string)componentIds.U((object)opposite);
                        if (RB.u<string, string>(oppositeId, RemainingComponentId, 280, 306))
                        {
                            neighbors.Add(opposite);
                            neighborEdges.Add(edge);
                        }
                        if (RB.u<string, string>(oppositeId, id, 86, 124))
                        {
                            // Recorded only from the edge's source end, so an internal edge
                            // appears once even though both its ends are members.
                            if ((object)edge.c == (object)node)
                            {
                                internalList.Add(edge);
                            }
                        }
                        else
                        {
                            external.Add(edge);
                        }
                    }
                }
                // Neighbour lists are keyed by the id string while the edge lists are keyed by the
                // component set itself.
                fixedNeighborEdges.V(id, neighborEdges);
                fixedNeighbors.V(id, neighbors);
                externalEdges.V(component, external);
                internalEdges.V(component, internalList);
            }
            // Ordering reads the neighbour lists and componentsByGroup built above, so it must
            // come last.
            OrderComponents(d);
        }

        /// <summary>
        /// Overridable hook that runs the core layouter wrapped in a CK instance.
        /// </summary>
        protected virtual void ApplyCoreLayout(TK d)
        {
            new CK(coreLayouter).gR(d);
        }

        /// <summary>
        /// Averages d.w and d.m over the nodes, so nodes at (0,0) and (10,4) give (5,2); an empty
        /// set divides 0 by 0 and yields NaN.
        /// </summary>
        private ex GetCenter(TK d, Wp f)
        {
            double g = 0d;
            double h = 0d;
            for (WB i = f.r(); i.Q; i.L())
            {
                WC node = i.f;
                g += d.w(node);
                h += d.m(node);
            }
            return new ex(g / f.u, h / f.u);
        }

        /// <summary>
        /// Only placement values 2 and 3 do anything; any other value leaves the components where
        /// they are. In mode 2 with mirroring, components are placed, mirrored, and placed again,
        /// with partial groups refitted after each pass.
        /// </summary>
        protected virtual void PlaceSubgraphs(TK d, Wp[] f)
        {
            componentPlacementData = new TO();
            ConfigurePlacer(subgraphPlacement == 3);
            if (subgraphPlacement == 2)
            {
                PlaceComponents(d, f, false);
                ResizePartialGroups(d);
                if (allowMirroring)
                {
                    MirrorComponents(d);
                    PlaceComponents(d, f, false);
                    ResizePartialGroups(d);
                }
            }
            else if (subgraphPlacement == 3)
            {
                PlaceComponents(d, f, true);
            }
        }

        /// <summary>
        /// Starts from the packed content size g by h scaled by 1.5, combines it with the child
        /// bounds f through eWG.L, adds the group's insets and finally applies any minimum size
        /// under Dz.S. Content 100 by 40 with insets of 10 on every side gives 170 by 80 when
        /// neither f nor the minimum changes it.
        /// </summary>
        private WT CalculateGroupSize(WC d, WL f, double g, double h, TK i)
        {
            double width = g * 1.5;
            double height = h * 1.5;
            if (f != null)
            {
                width = eWG.L(width, ((WT)f).J, 693, 728);
                height = eWG.L(height, f.I, 166, 203);
            }
            Wf insets = GetInsets(d, (zaldaNia.jalsaTro.Algorithms.Graph)i);
            width += insets.a + insets.n;
            height += insets.Y + insets.x;
            WH minimumSizes = i.Pt(Dz.S);
            if (minimumSizes != null)
            {
                WT minimum = (WT)minimumSizes.U(d);
                if (minimum != null)
                {
                    width = eWG.L(width, minimum.J, 858, 823);
                    height = System.Math.Max(height, minimum.I);
                }
            }
            return new WT(width, height);
        }

        private WL GetUnionBounds(eB d)
        {
            // A null or empty list gives null, which UpdateGroupSize stores as the group's child
            // bounds.
            if (d == null || d.k)
            {
                return null;
            }
            // The extremes start at the opposite ends of the double range so the first rectangle
            // sets them.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (eU k = d.L(); k.Q; k.L())
            {
                WL bounds = (WL)k.F;
                minX = eTi.m(minX, bounds.u, 'Ŷ', 'Ŋ');
                maxX = eWG.L(maxX, bounds.u + bounds.L, 279, 378);
                minY = eTi.m(minY, bounds.V, '~', 'B');
                maxY = eWG.L(maxY, bounds.V + bounds.a, 186, 215);
            }
            return new WL(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// A null argument returns the other one, so callers can start from a null area and add
        /// pieces to it.
        /// </summary>
        private static WL Union(WL d, WL f)
        {
            if (d == null)
            {
                return f;
            }
            if (f == null)
            {
                return d;
            }
            double g = eWG.L(d.u, f.u, 345, 308);
            double h = eWG.L(d.V, f.V, 260, 361);
            double i = eTi.m(d.u + d.L, f.u + f.L, 'Ē', 'Į');
            double k = eTi.m(d.V + d.a, f.V + f.a, 'ƞ', 'Ƣ');
            return new WL(g, h, i - g, k - h);
        }

        /// <summary>
        /// Refits every partial group from the list of all groups; fixed groups keep their bounds.
        /// </summary>
        private void ResizePartialGroups(TK d)
        {
            Wp groups = groupingHelper.RH(groupingHelper.J);
            groups.p();
            for (WB g = groups.r(); g.Q; g.L())
            {
                WC group = g.f;
                if (partialGroups.O((object)group))
                {
                    FitGroupToChildren(group, d);
                }
            }
        }

        /// <summary>
        /// Sets the group to cover its children plus insets, then widens it evenly to the minimum
        /// size; a group without children is left unchanged. Children spanning 40 wide with a
        /// minimum width of 60 give extraWidth 20, so 10 is added on each side.
        /// </summary>
        private void FitGroupToChildren(WC d, TK f)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            Wp children = groupingHelper.s(d);
            if (children.u > 0)
            {
                for (WB t = children.r(); t.Q; t.L())
                {
                    WL x = f.wj(t.f);
                    minX = eTi.m(minX, x.u, 'ī', 'ė');
                    maxX = eWG.L(maxX, x.u + x.L, 120, 21);
                    minY = eTi.m(minY, x.V, 'ë', '×');
                    maxY = eWG.L(maxY, x.V + x.a, 47, 66);
                }
                WH insetsProvider = f.Pt(Dz.x);
                if (insetsProvider != null)
                {
                    Wf insets = Wi.yh(insetsProvider.U(d));
                    if (insets != null)
                    {
                        minX -= insets.a;
                        maxX += insets.n;
                        minY -= insets.Y;
                        maxY += insets.x;
                    }
                }
                WH minimumSizes = f.Pt(Dz.S);
                if (minimumSizes != null)
                {
                    WT minimum = (WT)minimumSizes.U(d);
                    if (minimum != null)
                    {
                        double extraWidth = minimum.J - maxX + minX;
                        double extraHeight = minimum.I - maxY + minY;
                        if (extraWidth > 0d)
                        {
                            minX -= extraWidth * 0.5;
                            maxX += extraWidth * 0.5;
                        }
                        if (extraHeight > 0d)
                        {
                            minY -= extraHeight * 0.5;
                            maxY += extraHeight * 0.5;
                        }
                    }
                }
                // Size is applied before the corner is set.
                f.R(d, maxX - minX, maxY - minY);
                f.e(d, minX, minY);
            }
        }

        /// <summary>
        /// Combines the placed children of a fixed group (marked in g) and its fixed child groups,
        /// plus insets, with the group's old bounds, applies the result and reports whether the
        /// bounds differ, so the caller can decide whether to go on to the next ancestor.
        /// </summary>
        private bool ExpandFixedGroup(WC d, TK f, WR g)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (WB t = groupingHelper.s(d).r(); t.Q; t.L())
            {
                WC child = t.f;
                if (g.O((object)child) || (groupingHelper.RR(child) && !partialGroups.O((object)child)))
                {
                    WL z = f.wj(t.f);
                    minX = eTi.m(minX, z.u, 'Y', 'e');
                    maxX = eWG.L(maxX, z.u + z.L, 629, 536);
                    minY = eTi.m(minY, z.V, '̊', '̶');
                    maxY = eWG.L(maxY, z.V + z.a, 348, 305);
                }
            }
            // Insets are added around the children before the old bounds are taken into account.
            WH insetsProvider = f.Pt(Dz.x);
            if (insetsProvider != null)
            {
                Wf insets = Wi.yh(insetsProvider.U(d));
                if (insets != null)
                {
                    minX -= insets.a;
                    maxX += insets.n;
                    minY -= insets.Y;
                    maxY += insets.x;
                }
            }
            WL oldBounds = f.wj(d);
            minX = eTi.m(minX, oldBounds.g, 'τ', 'ϸ');
            minY = eTi.m(minY, oldBounds.H, 'ʶ', 'ʊ');
            maxX = eWG.L(maxX, oldBounds.g + ((WT)oldBounds).J, 595, 574);
            maxY = eWG.L(maxY, oldBounds.H + oldBounds.I, 281, 372);
            f.R(d, maxX - minX, maxY - minY);
            f.e(d, minX, minY);
            return !f.wj(d).Equals((object)oldBounds);
        }

        /// <summary>
        /// Returns the group's insets from the Dz.x provider, or NoInsets when there is no provider
        /// or no value.
        /// </summary>
        private Wf GetInsets(WC d, zaldaNia.jalsaTro.Algorithms.Graph f)
        {
            WH g = f.Pt(Dz.x);
            if (g != null)
            {
                Wf h = Wi.yh(g.U(d));
                if (h != null)
                {
                    return h;
                }
            }
            return NoInsets;
        }

        /// <summary>
        /// Builds the placer settings for one component: its area comes from the parent's inner
        /// bounds, the given area h, the node's Kx.zn cell and, when nothing else set one, the
        /// alignment helper; obstacles are added for other fixed groups when cbm is set and for
        /// sibling groups that are placed or fixed.
        /// </summary>
        private evq CreatePlacementArea(Wp d, TK f, WR g, WL h)
        {
            evq settings = new evq();
            WC first = d.Y();
            WC parent = groupingHelper.p(first);
            if (parent != null)
            {
                WL parentBounds = f.wj(parent);
                Wf insets = GetInsets(parent, (zaldaNia.jalsaTro.Algorithms.Graph)f);
                // Inner area is the parent bounds minus the insets, so bounds at (0,0) of 200 by
                // 100 with insets of 10 all round give (10,10) of 180 by 80.
                settings.y = new WL(parentBounds.g + insets.a, parentBounds.H + insets.Y, ((WT)parentBounds).J - insets.a - insets.n, parentBounds.I - insets.Y - insets.x);
                // cbm is set when the parent is a fixed group and resizeFixedGroups is on, or when
                // placer.i() holds; only then are other fixed groups added as obstacles.
                settings.cbm = !partialGroups.O((object)parent) && resizeFixedGroups || placer.i();
            }
            if (h != null)
            {
                settings.y = Union(settings.y, h);
            }
            if (settings.cbm)
            {
                WL firstBounds = f.wj(first);
                for (WB aa = fixedGroups.r(); aa.Q; aa.L())
                {
                    WC group = aa.f;
                    WL groupBounds = f.wj(group);
                    // The parent itself and groups for which PF holds in either direction with the
                    // first node's bounds are skipped.
                    if ((object)group != (object)parent && !groupBounds.PF(firstBounds) && !firstBounds.PF(groupBounds))
                    {
                        // Obstacles grow by minimumNodeDistance on every side, so a 50 by 30 group
                        // with distance 10 becomes 70 by 50.
                        WL obstacle = new WL(groupBounds.g - minimumNodeDistance, groupBounds.H - minimumNodeDistance, groupBounds.L + 2 * minimumNodeDistance, groupBounds.a + 2 * minimumNodeDistance);
                        settings.cbl.Add(obstacle);
                    }
                }
            }
            for (WB ae = groupingHelper.s(parent).r(); ae.Q; ae.L())
            {
                WC sibling = ae.f;
                if (groupingHelper.RR(sibling))
                {
                    // A partial sibling group only becomes an obstacle once it has been placed.
                    if (g.O((object)sibling) || !partialGroups.O((object)sibling))
                    {
                        WL siblingBounds = f.wj(sibling);
                        WL obstacle = new WL(siblingBounds.g - minimumNodeDistance, siblingBounds.H - minimumNodeDistance, siblingBounds.L + 2 * minimumNodeDistance, siblingBounds.a + 2 * minimumNodeDistance);
                        settings.cbl.Add(obstacle);
                    }
                }
            }
            WL cell = GetCellBounds(f, first);
            if (cell != null)
            {
                settings.y = Union(settings.y, cell);
            }
            // The alignment helper is only asked when no area was set, and a result with zero
            // width or height is ignored.
            if (alignmentHelper != null && settings.y == null)
            {
                WL aligned = alignmentHelper.p(first, f, g);
                if (aligned != null)
                {
                    WL combined = Union(settings.y, aligned);
                    if (((WT)combined).J > 0d && combined.I > 0d)
                    {
                        settings.y = combined;
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Walks up past partial groups to the first fixed ancestor and returns its size; with no
        /// fixed ancestor the size is 0 by 0.
        /// </summary>
        private WT GetFixedAncestorSize(TK d, WC f)
        {
            WC g = groupingHelper.p(f);
            while (g != null && partialGroups.O((object)g))
            {
                g = groupingHelper.p(g);
            }
            if (g == null)
            {
                return new WT(0d, 0d);
            }
            return d.wj(g);
        }

        private double GetRowPosition(Ky d)
        {
            // For orientations 2 and 3 the row position is Q minus c, otherwise Q as is.
            if (layoutOrientation == 2 || layoutOrientation == 3)
            {
                return d.Q - d.c;
            }
            return d.Q;
        }

        private double GetColumnPosition(KU d)
        {
            // For orientations 1 and 2 the column position is q minus E, otherwise q as is.
            if (layoutOrientation == 2 || layoutOrientation == 1)
            {
                return d.q - d.E;
            }
            return d.q;
        }

        /// <summary>
        /// Returns null when there is no Kx.zn provider or the node has no cell; otherwise covers
        /// every row and column pair of the cell and swaps the axes for orientations 1 and 3.
        /// </summary>
        private WL GetCellBounds(TK d, WC f)
        {
            WH g = d.Pt(Kx.zn);
            if (g == null || g.U(f) == null)
            {
                return null;
            }
            double minRow = double.MaxValue;
            double minColumn = double.MaxValue;
            double maxRow = double.MinValue;
            double maxColumn = double.MinValue;
            Kq cell = (Kq)g.U(f);
            Wq x = cell.e.g();
            while (x.s)
            {
                Kq.lB z = (Kq.lB)x.y();
                Ky row = z.w;
                minRow = eTi.m(minRow, GetRowPosition(row) + row.v, 'ğ', 'ģ');
                maxRow = eWG.L(maxRow, GetRowPosition(row) + row.c - row.d, 58, 87);
                KU column = z.B;
                minColumn = eTi.m(minColumn, GetColumnPosition(column) + column.V, 'Á', 'ý');
                maxColumn = System.Math.Max(maxColumn, GetColumnPosition(column) + column.E - column.B);
            }
            if (layoutOrientation == 1 || layoutOrientation == 3)
            {
                return new WL(minColumn, minRow, maxColumn - minColumn, maxRow - minRow);
            }
            return new WL(minRow, minColumn, maxRow - minRow, maxColumn - minColumn);
        }

        /// <summary>
        /// Estimates a partial group's size by packing its placed children and then its components
        /// one after another, each going below when that leaves more room than going beside. Sizes
        /// come from the node, from groupSizes for nested groups, or from the component's bounding
        /// box. Returns true only when an earlier stored size changed, which lets the caller
        /// continue upward.
        /// </summary>
        private bool UpdateGroupSize(TK d, WC f, bool g, WR h)
        {
            // Spacing between packed items; a minimum node distance of 10 gives 15.
            double spacing = 5 + minimumNodeDistance;
            eB childBounds = new eB();
            // Packing is limited by the smaller of the fixed ancestor's size and the cell size
            // when the node has a cell.
            WT available = GetFixedAncestorSize(d, f);
            WT cell = GetCellBounds(d, f);
            WT x;
            if (cell == null)
            {
                x = available;
            }
            else
            {
                x = new WT(eTi.m(available.J, cell.J, '˸', '˄'), eTi.m(available.I, cell.I, 'ƛ', 'Ƨ'));
            }
            double width = 0d;
            double height = 0d;
            for (WB ab = groupingHelper.s(f).r(); ab.Q; ab.L())
            {
                WC child = ab.f;
                if (h.O((object)child))
                {
                    childBounds.Add(d.wj(child));
                    // With 100 by 100 available, nothing packed yet and a child 20 wide and 30
                    // high, going below leaves 70 and going beside leaves 80, so the child goes
                    // beside and width becomes 20 plus spacing.
                    if (x.a - (height + d.wu(child)) > x.L - (width + d.wd(child)))
                    {
                        height += d.wu(child) + spacing;
                        width = eWG.L(width, d.wd(child), 841, 804);
                    }
                    else
                    {
                        height = eWG.L(height, d.wu(child), 111, 2);
                        width += d.wd(child) + spacing;
                    }
                }
            }
            eB groupComponents = (eB)componentsByGroup.U((object)f);
            if (groupComponents != null)
            {
                for (eU ae = groupComponents.L(); ae.Q; ae.L())
                {
                    Wp component = (Wp)ae.F;
                    WC first = component.Y();
                    if (groupingHelper.RR(first))
                    {
                        // Nested partial groups use the size stored for them, so inner groups must
                        // be sized before outer ones.
                        WT size = (WT)groupSizes.U((object)first);
                        if (x.a - (height + size.a) > x.L - (width + size.L))
                        {
                            height += size.a + spacing;
                            width = eWG.L(width, size.L, 662, 763);
                        }
                        else
                        {
                            height = eWG.L(height, size.a, 146, 255);
                            width += size.L + spacing;
                        }
                        WL inner = (WL)groupChildBounds.U((object)first);
                        if (inner != null)
                        {
                            Wf insets = GetInsets(first, (zaldaNia.jalsaTro.Algorithms.Graph)d);
                            // Inner child bounds of a nested group are widened by that group's
                            // insets before they count toward this group.
                            childBounds.Add(new WL(inner.g - insets.a, inner.H - insets.Y, ((WT)inner).J + insets.a + insets.n, inner.I + insets.Y + insets.x));
                        }
                    }
                    else
                    {
                        eJ box = this.GetBoundingBox(d, component);
                        if (x.a - (height + box.w) > x.L - (width + box.t))
                        {
                            height += box.w + spacing;
                            width = eWG.L(width, box.t, 553, 580);
                        }
                        else
                        {
                            height = eWG.L(height, box.w, 741, 648);
                            width += box.t + spacing;
                        }
                    }
                }
            }
            WL bounds = GetUnionBounds(childBounds);
            groupChildBounds.U((object)f, (object)bounds);
            // When g is set (placement mode 3 reaches here through PlaceComponents), the current
            // size is kept and no change is reported.
            if (g)
            {
                groupSizes.U((object)f, (object)d.wj(f));
                return false;
            }
            // A group without children also keeps its current size.
            if (groupingHelper.s(f).u <= 0)
            {
                groupSizes.U((object)f, (object)d.wj(f));
                return false;
            }
            WT oldSize = (WT)groupSizes.U((object)f);
            WT newSize = CalculateGroupSize(f, bounds, width, height, d);
            groupSizes.U((object)f, (object)newSize);
            // The first size computed for a group never counts as a change.
            if (oldSize == null)
            {
                return false;
            }
            return !vH.l<object, object>(oldSize, newSize, 370, 'Ĉ');
        }

        /// <summary>
        /// Resets both maps and sizes every partial group from the list of all groups; g is the map
        /// of sized nodes passed on to UpdateGroupSize.
        /// </summary>
        private void CalculateGroupSizes(TK d, bool f, WR g)
        {
            groupSizes = TJ.m();
            groupChildBounds = TJ.m();
            Wp groups = groupingHelper.RH(groupingHelper.J);
            groups.p();
            for (WB i = groups.r(); i.Q; i.L())
            {
                WC group = i.f;
                if (partialGroups.O((object)group))
                {
                    UpdateGroupSize(d, group, f, g);
                }
            }
        }

        /// <summary>
        /// Fixed nodes start out placed and sized. Each edge gets a mark that is true when both
        /// ends carry the same id object, which includes edges between fixed nodes; the marks and a
        /// filter for placed non-group nodes are handed to the placer.
        /// </summary>
        private void PlaceComponents(TK d, Wp[] f, bool g)
        {
            WR placed = TJ.m();
            WR sized = TJ.m();
            for (WB k = fixedNodes.r(); k.Q; k.L())
            {
                placed.O((object)k.f, true);
                sized.O((object)k.f, true);
            }
            WH filter = new PlacedNonGroupFilter(this, placed);
            WO edgeMarks = TJ.r();
            for (Wm x = d.VA(); x.Q; x.L())
            {
                Wv edge = x.M;
                edgeMarks.O((object)edge, componentIds.U((object)edge.c) == componentIds.U((object)edge.M));
            }
            CalculateGroupSizes(d, g, sized);
            PlaceComponentList(d, f, fixedNodes, g, placed, sized, edgeMarks, filter);
            // A second pass re-places components whose edges go the wrong way after the first
            // pass.
            if (respectEdgeDirection)
            {
                ReplaceComponentsWithUpwardEdges(d, g, placed, sized, edgeMarks, filter);
            }
        }

        /// <summary>
        /// After the first pass, a component with an edge whose target's d.m value is at most its
        /// source's is unmarked as placed. Then, for every node, each edge whose far end is marked
        /// placed and whose ends carry different ids loses its mark, and the component is placed
        /// alone again with no extra placed nodes.
        /// </summary>
        private void ReplaceComponentsWithUpwardEdges(TK d, bool f, WR g, WR h, WO i, WH k)
        {
            for (int n = 0; n < components.Length; n++)
            {
                Wp component = components[n];
                bool upward = false;
                WB z = component.r();
                // Both edge lists of each member are scanned, stopping at the first edge that
                // matches.
                while (!upward && z.Q)
                {
                    WC node = z.f;
                    for (Wm ab = node.Yg(); ab.Q; ab.L())
                    {
                        Wv edge = ab.M;
                        if (d.m(edge.M) <= d.m(edge.c))
                        {
                            upward = true;
                            break;
                        }
                    }
                    if (!upward)
                    {
                        for (Wm af = node.YE(); af.Q; af.L())
                        {
                            Wv edge = af.M;
                            if (d.m(edge.M) <= d.m(edge.c))
                            {
                                upward = true;
                                break;
                            }
                        }
                    }
                    if (!upward)
                    {
                        z.L();
                    }
                }
                if (upward)
                {
                    for (WB ak = component.r(); ak.Q; ak.L())
                    {
                        g.O((object)ak.f, false);
                    }
                    for (WB am = d.VD(); am.Q; am.L())
                    {
                        WC node = am.f;
                        for (Wm ao = node.YV(); ao.Q; ao.L())
                        {
                            Wv edge = ao.M;
                            if (g.O((object)edge.q(node)) && componentIds.U((object)edge.c) != componentIds.U((object)edge.M))
                            {
                                i.O((object)edge, false);
                            }
                        }
                    }
                    Wp[] single = new Wp[1];
                    single[0] = component;
                    Wp none = new Wp();
                    PlaceComponentList(d, single, none, f, g, h, i, k);
                }
            }
        }

        /// <summary>
        /// Places each non-empty component in array order. A component led by a partial group is
        /// sized and located as a unit before its content is handed to the placer; any other
        /// component is moved to its location and then handed to the placer. Enclosing groups are
        /// then updated upward, and with immediate routing the component's inter-edges are routed.
        /// </summary>
        private void PlaceComponentList(TK d, Wp[] f, Wp g, bool h, WR i, WR k, WO n, WH t)
        {
            // Starts from a new list built from g, the fixed nodes on the first pass and empty
            // when a component is placed again.
            Wp placedList = new Wp(g);
            for (int z = 0; z < f.Length; z++)
            {
                Wp component = f[z];
                if (component != null && component.u > 0)
                {
                    if (partialGroups.O((object)component.Y()))
                    {
                        WC group = component.Y();
                        string id = (string)componentIds.U((object)group);
                        Wp neighbors = (Wp)fixedNeighbors.Pz(id);
                        // Group edges from Ry with a placed source and from RJ with a placed
                        // target add those ends to the group's neighbours.
                        for (Wm ae = groupingHelper.Ry(group).m(); ae.Q; ae.L())
                        {
                            Wv edge = ae.M;
                            if (i.O((object)edge.c))
                            {
                                neighbors.Add(edge.c);
                            }
                        }
                        for (Wm ag = groupingHelper.RJ(group).m(); ag.Q; ag.L())
                        {
                            Wv edge = ag.M;
                            if (i.O((object)edge.M))
                            {
                                neighbors.Add(edge.M);
                            }
                        }
                        WT size = (WT)groupSizes.U((object)group);
                        d.E(group, size);
                        WL area = null;
                        WL inner = (WL)groupChildBounds.U((object)group);
                        if (inner != null)
                        {
                            // The area around the inner bounds is widened by the size difference
                            // on each side: size 200 wide and inner bounds 150 wide give dw 50, so
                            // the area starts at inner.g minus 50 and is 250 wide.
                            double dw = size.J - ((WT)inner).J;
                            double dh = size.I - inner.I;
                            area = new WL(inner.g - dw, inner.H - dh, ((WT)inner).J + 2d * dw, inner.I + 2d * dh);
                        }
                        evq settings = CreatePlacementArea(component, d, i, area);
                        ex location = Y(d, placedList, i, component, settings, !h, groupSizes);
                        d.V(group, location);
                        // placer.f gets false for group content and CompactPlacement for ordinary
                        // components, the same setting ConfigurePlacer uses.
                        placer.f(false);
                        // The remaining budget is maximumDuration minus the time since startTime:
                        // 10000 with Wi.w() at 4000 and startTime 1000 gives 7000, while
                        // 2147483647 is passed unchanged.
                        placer.a(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - Wi.w() + startTime);
                        // The group's own content is excluded from the filter while the group is
                        // placed.
                        WH groupFilter = new ExcludeGroupContentFilter(this, group, t);
                        placer.H(d, groupFilter, (WH)n, component, settings, (evG)componentPlacementData.Pz(component), orientationRotated);
                        // The group is marked placed only after the placer has run.
                        i.O((object)group, true);
                    }
                    else
                    {
                        evq settings = CreatePlacementArea(component, d, i, (WL)null);
                        ex location = Y(d, placedList, i, component, settings, !h, groupSizes);
                        eJ box = this.GetBoundingBox(d, component);
                        // dx and dy move the bounding box corner (K, D) onto the location, so K of
                        // 50 and location.y of 80 give dx 30.
                        double dx = -(box.K - location.y);
                        double dy = -(box.D - location.w);
                        Da.I(d, component.r(), dx, dy);
                        placer.f(this.CompactPlacement);
                        placer.a(maximumDuration == 2147483647L ? 2147483647L : maximumDuration - Wi.w() + startTime);
                        placer.H(d, t, (WH)n, component, settings, (evG)componentPlacementData.Pz(component), orientationRotated);
                        for (WB by = component.r(); by.Q; by.L())
                        {
                            i.O((object)by.f, true);
                        }
                        placedList.g((WG)component);
                    }
                    WC parent = groupingHelper.p(component.Y());
                    // Goes up the ancestors only while each step reports a change, so groups above
                    // the first unchanged one are not recomputed.
                    if (resizeFixedGroups || placer.i())
                    {
                        if (parent != null)
                        {
                            bool changed;
                            if (partialGroups.O((object)parent))
                            {
                                changed = UpdateGroupSize(d, parent, h, k);
                            }
                            else
                            {
                                changed = ExpandFixedGroup(parent, d, i);
                            }
                            WC ancestor = groupingHelper.p(parent);
                            while (changed && ancestor != null)
                            {
                                if (partialGroups.O((object)ancestor))
                                {
                                    changed = UpdateGroupSize(d, ancestor, h, k);
                                }
                                else
                                {
                                    changed = ExpandFixedGroup(ancestor, d, i);
                                }
                                ancestor = groupingHelper.p(ancestor);
                            }
                        }
                    }
                    if (routeInterEdgesImmediately)
                    {
                        // Every node not yet marked placed is handed to the TU instance before
                        // routing, and fM is called once routing is done.
                        TU hider = new TU(d);
                        for (WB cl = d.VD(); cl.Q; cl.L())
                        {
                            WC node = cl.f;
                            if (!i.O((object)node))
                            {
                                hider.gJ(node);
                            }
                        }
                        Ws edgesToRoute = new Ws();
                        for (WB ct = component.r(); ct.Q; ct.L())
                        {
                            WC node = ct.f;
                            for (Wm cv = node.YV(); cv.Q; cv.L())
                            {
                                Wv edge = cv.M;
                                // Only edges between differently labelled ends are routed here,
                                // including edges to fixed nodes.
                                if (componentIds.U((object)edge.c) != componentIds.U((object)edge.M))
                                {
                                    edgesToRoute.Add(edge);
                                }
                            }
                        }
                        if (!edgesToRoute.k)
                        {
                            RouteInterEdges(d, edgesToRoute);
                            for (Wm cx = edgesToRoute.m(); cx.Q; cx.L())
                            {
                                // Routed edges are marked true in the edge marks, which later
                                // placer calls receive.
                                n.O((object)cx.M, true);
                            }
                        }
                        hider.fM();
                    }
                }
            }
        }

        /// <summary>
        /// Tries each component as it is, flipped with Mirror(true), and, unless
        /// orientationRotated, flipped with Mirror(false) and with both, keeping the variant with
        /// the smallest summed external edge length; ties keep the earlier variant. The trial flips
        /// bring the component back to its starting state before the chosen flips are applied
        /// again.
        /// </summary>
        private void MirrorComponents(TK d)
        {
            for (int f = 0; f < components.Length; f++)
            {
                Wp component = components[f];
                double best = GetExternalEdgeLength(d, component);
                sbyte choice = 0;
                Mirror(d, component, true);
                double length = GetExternalEdgeLength(d, component);
                if (length < best)
                {
                    best = length;
                    choice = 1;
                }
                // With a rotated orientation only the horizontal flip is tried, and the second
                // Mirror(true) undoes the trial.
                if (orientationRotated)
                {
                    Mirror(d, component, true);
                }
                else
                {
                    Mirror(d, component, false);
                    length = GetExternalEdgeLength(d, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 2;
                    }
                    Mirror(d, component, true);
                    length = GetExternalEdgeLength(d, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 3;
                    }
                    // After true, false, true the last false undoes the remaining flip, leaving
                    // the component as it started.
                    Mirror(d, component, false);
                }
                switch (choice)
                {
                    case 0:
                        break;
                    case 1:
                        Mirror(d, component, true);
                        break;
                    case 2:
                        Mirror(d, component, true);
                        Mirror(d, component, false);
                        break;
                    case 3:
                        Mirror(d, component, true);
                        Mirror(d, component, false);
                        Mirror(d, component, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Sums Da.H over the two end nodes of each external edge of the component; needs
        /// externalEdges from AssignComponents.
        /// </summary>
        private double GetExternalEdgeLength(TK d, Wp f)
        {
            double g = 0d;
            Ws h = (Ws)externalEdges.Pz(f);
            for (Wm i = h.m(); i.Q; i.L())
            {
                Wv k = i.M;
                g += Da.H(d, k.c, k.M);
            }
            return g;
        }

        /// <summary>
        /// The component is shifted so its bounding box corner sits at the origin, then negated,
        /// then its mirrored box is shifted back onto the old one. The result is a reflection
        /// within the box: a node 30 to the right of its left edge ends 30 to the left of its
        /// right edge.
        /// </summary>
        private void Mirror(TK d, Wp f, bool g)
        {
            Ws h = (Ws)internalEdges.Pz(f);
            eJ i = Da.A(d, f.r());
            double k = 0d - i.K;
            double n = 0d - i.D;
            Da.I(d, f.r(), k, n);
            if (g)
            {
                for (WB t = f.r(); t.Q; t.L())
                {
                    WC node = t.f;
                    // The horizontal flip negates x and keeps y; each internal edge's path points
                    // and both end points are negated the same way so they stay with the nodes.
                    d.H(node, -d.w(node), d.m(node));
                }
                for (Wm z = h.m(); z.Q; z.L())
                {
                    Wv edge = z.M;
                    Wy path = d.wP(edge);
                    Wz points = new Wz();
                    for (Wx ad = path.U(); ad.Q; ad.L())
                    {
                        ex point = ad.c;
                        points.Add(new ex(-point.f, point.a_));
                    }
                    Wy mirrored = new Wy((WU)points);
                    d.u(edge, mirrored);
                    ex source = d.ws(edge);
                    d.q(edge, new ex(-source.f, source.a_));
                    ex target = d.wa(edge);
                    d.k(edge, new ex(-target.f, target.a_));
                }
            }
            else
            {
                for (WB al = f.r(); al.Q; al.L())
                {
                    WC node = al.f;
                    // The vertical flip negates y and keeps x, with the internal edges handled to
                    // match.
                    d.H(node, d.w(node), -d.m(node));
                }
                for (Wm an = h.m(); an.Q; an.L())
                {
                    Wv edge = an.M;
                    Wy path = d.wP(edge);
                    Wz points = new Wz();
                    for (Wx au = path.U(); au.Q; au.L())
                    {
                        ex point = au.c;
                        points.Add(new ex(point.f, -point.a_));
                    }
                    Wy mirrored = new Wy((WU)points);
                    d.u(edge, mirrored);
                    ex source = d.ws(edge);
                    d.q(edge, new ex(source.f, -source.a_));
                    ex target = d.wa(edge);
                    d.k(edge, new ex(target.f, -target.a_));
                }
            }
            eJ mirroredBox = Da.A(d, f.r());
            k = i.K - mirroredBox.K;
            n = i.D - mirroredBox.D;
            Da.I(d, f.r(), k, n);
        }

        /// <summary>
        /// Marks a group when any direct child is fixed or already marked in d; a marked nested
        /// group can mark its parent only if it was handled before the parent in the order
        /// groups.p() leaves.
        /// </summary>
        private void MarkGroupsWithFixedContent(WR d)
        {
            WR fixedMarks = TJ.m();
            for (WB g = fixedNodes.r(); g.Q; g.L())
            {
                fixedMarks.O((object)g.f, true);
            }
            Wp groups = groupingHelper.RH(groupingHelper.J);
            groups.p();
            for (WB i = groups.r(); i.Q; i.L())
            {
                WC group = i.f;
                if (groupingHelper.RR(group))
                {
                    for (WB n = groupingHelper.s(group).r(); n.Q; n.L())
                    {
                        WC child = n.f;
                        if (fixedMarks.O((object)child) || d.O((object)child))
                        {
                            d.O((object)group, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts an edge only if neither end is marked by the node filter and the edge itself is
        /// not marked by the edge filter; a null filter marks nothing.
        /// </summary>
        private sealed class PartialElementFilter : Tp
        {
            private readonly WH nodeFilter;
            private readonly WH edgeFilter;

            public PartialElementFilter(WH d, WH f)
            {
                nodeFilter = d;
                edgeFilter = f;
            }

            public override bool O(object d)
            {
                Wv f = (Wv)d;
                if (nodeFilter != null && (nodeFilter.O(f.c) || nodeFilter.O(f.M)))
                {
                    return false;
                }
                if (edgeFilter != null && edgeFilter.O(f))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Builds the constraint graph that ComponentQueue follows. Each group gets a start node,
        /// recorded in f, and an end node; each component gets a node linked from its parent's
        /// start or from root. When resizing is possible, fixed groups and the components inside
        /// them link to the nearest fixed ancestor, and each component links to or from its
        /// parent's end depending on fixed content. A cycle throws.
        /// </summary>
        private zaldaNia.jalsaTro.Algorithms.Graph BuildConstraintGraph(TK d, WR f, Wp g)
        {
            zaldaNia.jalsaTro.Algorithms.Graph h = new zaldaNia.jalsaTro.Algorithms.Graph();
            WR groupEnds = TJ.m();
            fixedGroups = new Wp();
            for (WB k = d.VD(); k.Q; k.L())
            {
                WC node = k.f;
                if (groupingHelper.RR(node))
                {
                    WC start = h.w();
                    // Start nodes of partial groups are not put in g because they stand for a
                    // component and are removed when that component is taken.
                    f.U((object)node, (object)start);
                    if (!partialGroups.O((object)node))
                    {
                        g.Add(start);
                        fixedGroups.Add(node);
                    }
                    WC end = h.w();
                    g.Add(end);
                    groupEnds.U((object)node, (object)end);
                }
            }
            WC root = h.w();
            // root and rootEnd stand in for the start and end of the top level, used for
            // components without a parent.
            g.Add(root);
            WC rootEnd = h.w();
            g.Add(rootEnd);
            for (int ab = 0; ab < components.Length; ab++)
            {
                WC first = components[ab].Y();
                WC parent = groupingHelper.p(first);
                WC source = parent != null ? (WC)f.U((object)parent) : root;
                WC target;
                if (!groupingHelper.RR(first))
                {
                    target = h.w();
                    f.U((object)first, (object)target);
                }
                else
                {
                    // A component led by a group reuses the group's start node.
                    target = (WC)f.U((object)first);
                }
                h.x(source, target);
            }
            if (resizeFixedGroups || placer.i())
            {
                for (WB ah = fixedGroups.r(); ah.Q; ah.L())
                {
                    WC group = ah.f;
                    WC groupNode = (WC)f.U((object)group);
                    WC ancestor = groupingHelper.p(group);
                    while (ancestor != null && partialGroups.O((object)ancestor))
                    {
                        ancestor = groupingHelper.p(ancestor);
                    }
                    WC ancestorNode = ancestor != null ? (WC)f.U((object)ancestor) : root;
                    h.x(groupNode, ancestorNode);
                    eB queue = (eB)componentsByGroup.U((object)group);
                    if (queue != null)
                    {
                        // Components inside the group, and those inside partial groups among them,
                        // are all linked to the same ancestor node; the lists of nested partial
                        // groups are appended as they are found.
                        while (!queue.k)
                        {
                            Wp component = (Wp)queue.x();
                            WC member = component.Y();
                            WC memberNode = (WC)f.U((object)member);
                            h.x(memberNode, ancestorNode);
                            if (partialGroups.O((object)member) && componentsByGroup.U((object)member) != null)
                            {
                                queue.g((WG)(eB)componentsByGroup.U((object)member));
                            }
                        }
                    }
                }
            }
            WR marked = TJ.m();
            MarkGroupsWithFixedContent(marked);
            for (int ay = 0; ay < components.Length; ay++)
            {
                WC first = components[ay].Y();
                WC node = (WC)f.U((object)first);
                WC parent = groupingHelper.p(first);
                WC end = parent != null ? (WC)groupEnds.U((object)parent) : rootEnd;
                // Components with fixed content link to their parent's end node, all others are
                // linked from it.
                if (marked.O((object)first))
                {
                    h.x(node, end);
                }
                else
                {
                    h.x(end, node);
                }
            }
            if (Bp.m(h))
            {
                throw new System.Exception("constraint graph is cyclic!");
            }
            return h;
        }

        /// <summary>
        /// Seeds the queue with each component's first node and the priority m gives it, then
        /// repeatedly takes the next node and appends its component. For each edge to a component
        /// still waiting, it records the newly placed node and edge as that component's neighbours
        /// and updates its priority.
        /// </summary>
        private void OrderComponents(TK d)
        {
            WR f = TJ.m();
            Wp g = new Wp();
            zaldaNia.jalsaTro.Algorithms.Graph h = BuildConstraintGraph(d, f, g);
            ComponentQueue queue = new ComponentQueue(d, h, f, g);
            int k = components.Length;
            for (int n = 0; n < k; n++)
            {
                Wp component = components[n];
                string id = (string)componentIds.U((object)component.Y());
                Wp neighbors = (Wp)fixedNeighbors.Pz(id);
                int priority = this.m(component.Y(), d, neighbors);
                queue.PJ(component.Y(), priority);
            }
            Wz placedIds = new Wz();
            Wp[] ordered = new Wp[k];
            int count = 0;
            while (!queue.Empty)
            {
                WC next = queue.gS();
                Wp component = (Wp)componentOfNode.Pz(next);
                ordered[count] = component;
                count++;
                string id = (string)componentIds.U((object)next);
                placedIds.Add(id);
                for (WB ah = component.r(); ah.Q; ah.L())
                {
                    WC node = ah.f;
                    for (Wm ak = node.YV(); ak.Q; ak.L())
                    {
                        Wv edge = ak.M;
                        WC opposite = edge.q(node);
                        string oppositeId = (string)componentIds.U((object)opposite);
                        Wp oppositeComponent = (Wp)componentOfNode.Pz(opposite);
                        // Fixed ends, components already taken and components no longer in the
                        // queue are skipped.
                        if (!RB.u<string, string>(oppositeId, RemainingComponentId, 896, 938)
                            && !placedIds.Contains(oppositeId)
                            && queue.hg(oppositeComponent.Y()))
                        {
                            Wp neighbors = (Wp)fixedNeighbors.Pz(oppositeId);
                            neighbors.Add(node);
                            Ws neighborEdges = (Ws)fixedNeighborEdges.Pz(oppositeId);
                            neighborEdges.Add(edge);
                            int priority = this.m(oppositeComponent.Y(), d, neighbors);
                            queue.PQ(oppositeComponent.Y(), priority);
                        }
                    }
                }
            }
            // The new order replaces components, which PlaceSubgraphs later walks in this order.
            components = ordered;
        }

        /// <summary>
        /// Shrinks the area by half the box size on each side so (d, f) works as a box centre, then
        /// moves a point for which i.w is false onto the nearest edge or corner. With area (0,0) of
        /// 100 by 100 and a 20 by 20 box the range is 10 to 90 on each axis, so (120, 50) becomes
        /// (90, 50).
        /// </summary>
        private ex ClampToArea(double d, double f, eJ g, WL h)
        {
            WL i = new WL(h.u + g.t / 2d, h.V + g.w / 2d, h.L - g.t, h.a - g.w);
            double k = i.u;
            double n = i.V;
            double t = i.L;
            double x = i.a;
            if (!i.w(d, f))
            {
                if (d <= k)
                {
                    if (f <= n)
                    {
                        d = k;
                        f = n;
                    }
                    else if (f <= n + x)
                    {
                        d = k;
                    }
                    else if (f > n + x)
                    {
                        d = k;
                        f = n + x;
                    }
                }
                else if (d <= k + t)
                {
                    if (f <= n)
                    {
                        f = n;
                    }
                    else if (!(f <= n + x) && f > n + x)
                    {
                        f = n + x;
                    }
                }
                else if (d > k + t)
                {
                    if (f <= n)
                    {
                        d = k + t;
                        f = n;
                    }
                    else if (f <= n + x)
                    {
                        d = k + t;
                    }
                    else if (f > n + x)
                    {
                        d = k + t;
                        f = n + x;
                    }
                }
            }
            return new ex(d, f);
        }

        /// <summary>
        /// Returns the marked nodes of the first layer from pJ.Y, starting at index 1, that holds
        /// any; the list is empty when no layer does.
        /// </summary>
        private static Wp FindNearestMarkedNodes(TK d, Wp f, WR g)
        {
            Wp h = new Wp();
            Wp[] layers = pJ.Y(d, f);
            for (int k = 1; k < layers.Length && h.k; k++)
            {
                for (WB t = layers[k].r(); t.Q; t.L())
                {
                    WC node = t.f;
                    if (g.O((object)node))
                    {
                        h.Add(node);
                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Picks the candidate with the lowest H; on a tie it prefers one without L, then one for
        /// which q(De.k) holds. The winner is returned only when q(De.k) fails or L is set,
        /// otherwise null; a missing provider or empty list also gives null.
        /// </summary>
        private static DL GetBestPortCandidate(Wv d, bool f, TK g)
        {
            WH h = f ? g.Pt(DL.E) : g.Pt(DL.jv);
            if (h == null)
            {
                return null;
            }
            WG candidates = (WG)h.U(d);
            if (candidates == null || candidates.k)
            {
                return null;
            }
            Wq k = candidates.g();
            DL best = (DL)k.y();
            double bestCost = best.H;
            while (k.s)
            {
                DL candidate = (DL)k.y();
                double cost = candidate.H;
                if (cost < bestCost)
                {
                    best = candidate;
                    bestCost = cost;
                }
                else if (cost == bestCost)
                {
                    if (best.L && !candidate.L)
                    {
                        best = candidate;
                        bestCost = cost;
                    }
                    else if (!best.q(global::m.De.k) && candidate.q(global::m.De.k))
                    {
                        best = candidate;
                        bestCost = cost;
                    }
                }
            }
            // A winner for which q(De.k) holds and L is not set counts as no usable candidate.
            if (!best.q(global::m.De.k) || best.L)
            {
                return best;
            }
            return null;
        }

        /// <summary>
        /// Finds the point where an edge end meets its node: an xW constraint with G set gives the
        /// edge's stored end point, one with L, s, K or M set and q not set gives a side midpoint
        /// of the node bounds, then a port candidate gives an offset from g.s or a side midpoint,
        /// and otherwise g.s of the node is used. Bounds at (0,0) of 40 by 20 with L set give
        /// (20,0).
        /// </summary>
        private static ex GetPortLocation(Wv d, bool f, TK g)
        {
            WC h = f ? d.c : d.M;
            xW i = f ? xW.q(g, d) : xW.N(g, d);
            if (i != null)
            {
                if (i.G)
                {
                    if (f)
                    {
                        return g.wG(d);
                    }
                    return g.wT(d);
                }
                if (!i.q)
                {
                    WL k = g.wj(h);
                    if (i.L)
                    {
                        return new ex(k.u + k.L * 0.5, k.V);
                    }
                    if (i.s)
                    {
                        return new ex(k.u + k.L * 0.5, k.V + k.a);
                    }
                    if (i.K)
                    {
                        return new ex(k.u, k.V + k.a * 0.5);
                    }
                    if (i.M)
                    {
                        return new ex(k.u + k.L, k.V + k.a * 0.5);
                    }
                }
            }
            DL n = GetBestPortCandidate(d, f, g);
            if (n != null)
            {
                if (n.L)
                {
                    ex t = g.s(h);
                    return new ex(t.f + n.y, t.a_ + n.w);
                }
                if (!n.q(global::m.De.k))
                {
                    WL x = g.wj(h);
                    if (n.V == global::m.De.u)
                    {
                        return new ex(x.u + x.L * 0.5, x.V);
                    }
                    if (n.V == global::m.De.E)
                    {
                        return new ex(x.u + x.L * 0.5, x.V + x.a);
                    }
                    if (n.V == global::m.De.B)
                    {
                        return new ex(x.u, x.V + x.a * 0.5);
                    }
                    if (n.V == global::m.De.V)
                    {
                        return new ex(x.u + x.L, x.V + x.a * 0.5);
                    }
                }
            }
            return g.s(h);
        }

        /// <summary>
        /// For each edge adds to g the vector from the component's end to the other end, choosing
        /// the sign by whether the source has the component's id, and returns the mean; an empty
        /// list divides 0 by 0 and yields NaN.
        /// </summary>
        private ex GetAverageOffset(Wp d, Ws f, ex g, TK h)
        {
            string id = (string)componentIds.U((object)d.Y());
            double k = 0d;
            double n = 0d;
            for (Wm t = f.m(); t.Q; t.L())
            {
                Wv edge = t.M;
                ex source = GetPortLocation(edge, true, h);
                ex target = GetPortLocation(edge, false, h);
                bool fromComponent = vH.l<object, object>(id, componentIds.U((object)edge.c), 167, 'Ý');
                double dx = fromComponent ? target.y - source.y : source.y - target.y;
                double dy = fromComponent ? target.w - source.w : source.w - target.w;
                k += g.f + dx;
                n += g.a_ + dy;
            }
            int count = f.u;
            return new ex(k / count, n / count);
        }

        /// <summary>
        /// Returns 0 when the two end nodes overlap vertically, otherwise a positive value from
        /// their tops and heights that RouteOrthogonally compares with the router's spacing.
        /// </summary>
        private static double GetVerticalGap(Wv d, TK f)
        {
            WL g = f.wj(d.c);
            WL h = f.wj(d.M);
            if (g.V + g.a < h.V)
            {
                return h.V - g.V + g.a;
            }
            if (h.V + h.a < g.V)
            {
                return g.V - h.V + h.a;
            }
            return 0d;
        }

        /// <summary>
        /// Overridable hook; the default hands the edges to RouteEdges.
        /// </summary>
        protected virtual void RouteInterEdges(TK d, Ws f)
        {
            this.RouteEdges(d, f.m());
        }

        /// <summary>
        /// Overridable hook for the partial edges between fixed nodes; the default also uses
        /// RouteEdges.
        /// </summary>
        protected virtual void RoutePartialEdges(TK d, Ws f)
        {
            this.RouteEdges(d, f.m());
        }

        /// <summary>
        /// Marks the given edges in a temporary map under RouteEdgeDpKey, runs the router for the
        /// current strategy, then removes the key, puts back any provider that was there before,
        /// and releases the map with rD. The swap lets routers that select through RouteEdgeDpKey
        /// see only these edges.
        /// </summary>
        private void RouteEdges(TK d, Wm f)
        {
            WO g = d.Vn();
            while (f.Q)
            {
                g.O((object)f.M, true);
                f.L();
            }
            object key = RouteEdgeDpKey;
            WH previous = d.Pt(key);
            d.j(key, g);
            if (customEdgeRouter)
            {
                RouteWithCustomRouter(d);
            }
            else
            {
                // A strategy outside 0 to 4 routes nothing, but the key is still restored.
                switch (edgeRoutingStrategy)
                {
                    case 0:
                    case 4:
                        this.RouteOrthogonally(d, g);
                        break;
                    case 1:
                        RouteStraight(d);
                        break;
                    case 2:
                        this.RouteAutomatically(d, g);
                        break;
                    case 3:
                        this.RoutePolyline(d, g);
                        break;
                }
            }
            d.rI(key);
            if (previous != null)
            {
                d.j(key, previous);
            }
            d.rD(g);
        }

        private void RouteAutomatically(TK d, WO f)
        {
            Dv g = edgeRouter;
            WH h = d.Pt(PartialNodesDpKey);
            WH i = d.Pt(PartialEdgesDpKey);
            WH k = new FixedEdgeFilter(h, i);
            bool n = Da.N(d, k);
            if (n || DV(d, k))
            {
                Hf t = new Hf();
                t.V = RouteEdgeDpKey;
                t.I = !n;
                edgeRouter = t;
                this.RouteOrthogonally(d, f);
            }
            else
            {
                StraightLineEdgeRouter x = new StraightLineEdgeRouter();
                x.EdgeSelectionKey = RouteEdgeDpKey;
                edgeRouter = x;
                RouteStraight(d);
            }
            edgeRouter = g;
        }

        /// <summary>
        /// With a rotated orientation, each edge being routed whose vertical gap reaches the
        /// spacing threshold gets source and target constraints under xa.m and xa.u: 2 and 1 when
        /// its source has the smaller d.m value, reversed otherwise. The earlier providers are
        /// restored after routing. edgeRouter must be an Hf here, as the casts require.
        /// </summary>
        private void RouteOrthogonally(TK d, WO f)
        {
            ConfigureRouter(edgeRouter);
            WH g = d.Pt(xa.m);
            WH h = d.Pt(xa.u);
            if (orientationRotated)
            {
                WR i = TJ.m();
                WR k = TJ.m();
                d.j(xa.m, i);
                d.j(xa.u, k);
                for (Wm n = d.VA(); n.Q; n.L())
                {
                    Wv t = n.M;
                    HN settings = ((Hf)edgeRouter).i;
                    // The threshold is the two spacing values plus 5, so L of 10 and q of 5 give
                    // 20.
                    double z = settings.L + settings.q + 5d;
                    if (f.O((object)t) && GetVerticalGap(t, d) >= z)
                    {
                        if (d.m(t.c) < d.m(t.M))
                        {
                            i.U((object)t, (object)xW.s((xT)(sbyte)2));
                            k.U((object)t, (object)xW.s((xT)(sbyte)1));
                        }
                        else
                        {
                            i.U((object)t, (object)xW.s((xT)(sbyte)1));
                            k.U((object)t, (object)xW.s((xT)(sbyte)2));
                        }
                    }
                }
            }
            ((Hf)edgeRouter).y = (DR)(sbyte)2;
            edgeRouter.gR(d);
            if (orientationRotated)
            {
                d.rI(xa.m);
                if (g != null)
                {
                    d.j(xa.m, g);
                }
                d.rI(xa.u);
                if (h != null)
                {
                    d.j(xa.u, h);
                }
            }
        }

        private void RouteWithCustomRouter(TK d)
        {
            ConfigureRouter(edgeRouter);
            edgeRouter.gR(d);
        }

        private void RouteStraight(TK d)
        {
            ConfigureRouter(edgeRouter);
            edgeRouter.gR(d);
        }

        /// <summary>
        /// Same swap as in RouteEdges but under Kp.aaq, so the Kp router gets the edge marks under
        /// its own key.
        /// </summary>
        private void RoutePolyline(TK d, WH f)
        {
            WH g = d.Pt(Kp.aaq);
            d.j(Kp.aaq, f);
            ConfigureRouter(edgeRouter);
            edgeRouter.gR(d);
            d.rI(Kp.aaq);
            if (g != null)
            {
                d.j(Kp.aaq, g);
            }
        }

        protected virtual void ConfigureRouter(Dv d)
        {
            if (customEdgeRouter)
            {
                return;
            }
            if (d is Hf)
            {
                Hf f = (Hf)d;
                f.X = 4d;
                f.I = edgeRoutingStrategy == 4 || (edgeRoutingStrategy == 2 && f.I);
                HN g = f.i;
                g.M = 5d;
                if (orientationRotated)
                {
                    g.y = xv.E;
                }
                else
                {
                    g.y = xv.Y;
                }
            }
        }

        private eJ GetBoundingBox(TK d, Wp f)
        {
            return Da.A(d, f.r());
        }

        /// <summary>
        /// Hands to f every edge whose two ends both have a Kx.zn cell and whose cells fail the
        /// vH.l check; edges with an end outside every cell stay.
        /// </summary>
        private void HideEdgesAcrossCells(TK d, TU f)
        {
            WH g = d.Pt(Kx.zn);
            if (g != null)
            {
                for (Wm h = d.VA(); h.Q; h.L())
                {
                    Wv i = h.M;
                    Kq k = (Kq)g.U(i.c);
                    Kq n = (Kq)g.U(i.M);
                    if (k != null && n != null && !vH.l<object, object>(k, n, 60, 'F'))
                    {
                        f.gJ(i);
                    }
                }
            }
        }

        /// <summary>
        /// For every group node, hands to f each edge from its Ry, RJ and own edge lists that has a
        /// non-null L.
        /// </summary>
        private void HideGroupEdges(TK d, TU f)
        {
            for (WB g = d.VD(); g.Q; g.L())
            {
                WC h = g.f;
                if (groupingHelper.RR(h))
                {
                    for (Wm i = groupingHelper.Ry(h).m(); i.Q; i.L())
                    {
                        Wv k = i.M;
                        if (k.L != null)
                        {
                            f.gJ(k);
                        }
                    }
                    for (Wm n = groupingHelper.RJ(h).m(); n.Q; n.L())
                    {
                        Wv t = n.M;
                        if (t.L != null)
                        {
                            f.gJ(t);
                        }
                    }
                    for (Wm x = h.YV(); x.Q; x.L())
                    {
                        Wv z = x.M;
                        if (z.L != null)
                        {
                            f.gJ(z);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every node by the offset that brings the reference node back to f: a reference now
        /// at (30,40) with f at (10,10) shifts everything by (-20,-30). Nothing happens without a
        /// reference node or stored point, or when the point already matches.
        /// </summary>
        private void RestoreReferenceLocation(TK d, ex f)
        {
            if (referenceNode != null && f != null)
            {
                ex g = d.s(referenceNode);
                if (g.f != f.f || g.a_ != f.a_)
                {
                    double h = -(g.f - f.f);
                    double i = -(g.a_ - f.a_);
                    Da.I(d, d.VD(), h, i);
                }
            }
        }

        /// <summary>
        /// Returns one node set per layer. Once Bs.L has filled g and Tf.w has ordered h,
        /// consecutive nodes with equal values share an index that rises by one at each change, so
        /// values 3, 3, 7, 9 become 0, 0, 1, 2; the map is released before returning. A null or
        /// empty input gives an empty array.
        /// </summary>
        private static Wp[] GroupByLayer(zaldaNia.jalsaTro.Algorithms.Graph d, Wp f)
        {
            if (f == null || f.k)
            {
                return new Wp[0];
            }
            WR g = d.VP();
            Bs.L(d, g, false, 1, d.d, null);
            WC[] h = f.A();
            Tf.w((System.Array)h, WD.r(g));
            int i = g.L((object)h[0]);
            int k = 0;
            for (int n = 0; n < h.Length; n++)
            {
                WC t = h[n];
                int x = g.L((object)t);
                if (x != i)
                {
                    i = x;
                    k++;
                }
                g.L((object)t, k);
            }
            Wp[] z = new Wp[k + 1];
            for (int aa = 0; aa < z.Length; aa++)
            {
                z[aa] = new Wp();
            }
            for (int ab = 0; ab < h.Length; ab++)
            {
                WC ac = h[ab];
                z[g.L((object)ac)].Add(ac);
            }
            d.ra(g);
            return z;
        }

        private sealed class PartialLayoutStage : KL
        {
            private readonly PartialLayouter layouter;

            /// <summary>
            /// The first layouter is the one whose LayoutPartialElements runs; the second goes to
            /// the base constructor.
            /// </summary>
            public PartialLayoutStage(PartialLayouter d, PartialLayouter f) : base((Dv)f)
            {
                layouter = d;
            }

            protected internal override void gI(TK d)
            {
                layouter.LayoutPartialElements(d);
            }
        }

        /// <summary>
        /// Key for the custom strategy: two keys are equal when both parent and assignment match,
        /// with null matching only null.
        /// </summary>
        private sealed class ComponentKey
        {
            private readonly object parent;
            private readonly object assignment;
            private readonly PartialLayouter owner;

            internal ComponentKey(PartialLayouter d, object f, object g)
            {
                owner = d;
                parent = f;
                assignment = g;
            }

            public override bool Equals(object d)
            {
                if ((object)this == d)
                {
                    return true;
                }
                if (d == null)
                {
                    return false;
                }
                if ((object)eeD.f<object>(this, 162, 160) != (object)zO.M<object>(d, 250, 243))
                {
                    return false;
                }
                ComponentKey f = (ComponentKey)d;
                if (assignment != null ? !vH.l<object, object>(assignment, f.assignment, 755, 'ʉ') : f.assignment != null)
                {
                    return false;
                }
                if (parent != null ? !vH.l<object, object>(parent, f.parent, 772, ';') : f.parent != null)
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                int d = parent != null ? eev.RcW.q<object>(parent, 'ʪ', 665) : 0;
                // With hashes of 2 for the parent and 3 for the assignment the result is 31 times
                // 2 plus 3, 65; a null part counts as 0.
                d = 31 * d + (assignment != null ? eev.RcW.q<object>(assignment, 'Η', 932) : 0);
                return d;
            }
        }

        /// <summary>
        /// Accepts what baseFilter accepts except the nodes groupingHelper.RH lists for the group,
        /// collected once in the constructor; used while a partial group's content is placed.
        /// </summary>
        internal sealed class ExcludeGroupContentFilter : Tp
        {
            private WR groupContent;
            private WH baseFilter;
            private readonly PartialLayouter owner;

            internal ExcludeGroupContentFilter(PartialLayouter d, WC f, WH g)
            {
                owner = d;
                baseFilter = g;
                groupContent = TJ.m();
                for (WB h = owner.groupingHelper.RH(f).r(); h.Q; h.L())
                {
                    WC k = h.f;
                    groupContent.O((object)k, true);
                }
            }

            public override bool O(object d)
            {
                return baseFilter.O(d) && !groupContent.O(d);
            }
        }

        /// <summary>
        /// Accepts nodes marked in placed that are not groups; placed is the same map
        /// PlaceComponentList keeps updating, so the filter follows later marks.
        /// </summary>
        private sealed class PlacedNonGroupFilter : Tp
        {
            private readonly WR placed;
            private readonly PartialLayouter owner;

            public PlacedNonGroupFilter(PartialLayouter d, WR f)
            {
                owner = d;
                placed = f;
            }

            public override bool O(object d)
            {
                return placed.O(d) && !owner.groupingHelper.RR((WC)d);
            }
        }

        /// <summary>
        /// Orders constraint nodes by the numbers Ki.H writes into order, indexed by each node's s;
        /// a cyclic graph throws before any number is computed.
        /// </summary>
        internal sealed class ConstraintOrderComparer : System.Collections.IComparer
        {
            internal int[] order;

            internal ConstraintOrderComparer(zaldaNia.jalsaTro.Algorithms.Graph d)
            {
                if (Bp.m(d))
                {
                    throw new System.Exception("Found cycle in constraint graph!");
                }
                order = new int[d.A];
                Ki.H(d, order);
            }

            public int Compare(object d, object f)
            {
                WC g = (WC)d;
                WC h = (WC)f;
                return WD.I(order[g.s], order[h.s]);
            }
        }

        /// <summary>
        /// Picks components under the constraint graph: Min first removes nodes from g whose R is
        /// 0, then, among candidates whose constraint node is absent or has R of 0, returns the
        /// lowest priority with larger node area breaking ties. It throws when no candidate
        /// qualifies. gS also removes the chosen node's constraint node from the graph.
        /// </summary>
        internal sealed class ComponentQueue : KJ
        {
            private TK layoutGraph;
            private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
            private Wp candidates;
            private WR priorities;
            private WR constraintNodes;
            private Wp constraintNodeList;

            internal ComponentQueue(TK d, zaldaNia.jalsaTro.Algorithms.Graph f, WR g, Wp h)
            {
                layoutGraph = d;
                constraintGraph = f;
                constraintNodes = g;
                candidates = new Wp();
                priorities = TJ.m();
                constraintNodeList = h;
                h.cG(new ConstraintOrderComparer(f));
            }

            public bool Empty
            {
                get
                {
                    return candidates.k;
                }
            }

            public bool hg(WC d)
            {
                return candidates.Contains(d);
            }

            public void PJ(WC d, int f)
            {
                candidates.Add(d);
                priorities.L((object)d, f);
            }

            public WC Min
            {
                get
                {
                    if (Empty)
                    {
                        return null;
                    }
                    for (WB d = constraintNodeList.r(); d.Q; d.L())
                    {
                        WC f = d.f;
                        if (f.R == 0)
                        {
                            constraintNodeList.RemoveAt(d);
                            constraintGraph.r(f);
                        }
                    }
                    int bestPriority = int.MaxValue;
                    WC best = null;
                    double bestArea = 0d;
                    for (WB k = candidates.r(); k.Q; k.L())
                    {
                        WC n = k.f;
                        double area = layoutGraph.wd(n) * layoutGraph.wu(n);
                        int priority = hh(n);
                        WC constraintNode = (WC)constraintNodes.U((object)n);
                        if (constraintNode == null || constraintNode.R == 0)
                        {
                            // Two candidates with priority 2 and areas 100 and 400 give the
                            // second; a candidate with priority 1 wins whatever its area.
                            if (bestPriority > priority || (bestPriority == priority && area > bestArea))
                            {
                                bestPriority = priority;
                                best = n;
                                bestArea = area;
                            }
                        }
                    }
                    if (best != null)
                    {
                        return best;
                    }
                    throw new System.Exception("Found no valid element!");
                }
            }

            public WC gS()
            {
                WC d = Min;
                candidates.Remove((object)d);
                WC f = (WC)constraintNodes.U((object)d);
                constraintGraph.r(f);
                return d;
            }

            public void PQ(WC d, int f)
            {
                priorities.L((object)d, f);
            }

            /// <summary>
            /// Clears the candidates and starts a new priority map; hO does the same.
            /// </summary>
            public void gz()
            {
                candidates.Clear();
                priorities = TJ.m();
            }

            public int hh(WC d)
            {
                return priorities.L((object)d);
            }

            public void hO()
            {
                gz();
            }
        }

        /// <summary>
        /// Accepts only edges with no end marked partial that are not marked partial themselves;
        /// RouteAutomatically bases its router choice on these edges.
        /// </summary>
        private sealed class FixedEdgeFilter : Tp
        {
            private readonly WH nodeFilter;
            private readonly WH edgeFilter;

            public FixedEdgeFilter(WH d, WH g)
            {
                nodeFilter = d;
                edgeFilter = g;
            }

            public override bool O(object d)
            {
                Wv g = (Wv)d;
                if (nodeFilter != null && (nodeFilter.O(g.c) || nodeFilter.O(g.M)))
                {
                    return false;
                }
                if (edgeFilter != null && edgeFilter.O(g))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Router that applies Da.T to each edge accepted by the provider under EdgeSelectionKey,
        /// or to every edge when no provider is registered. The key starts as xO.Q.
        /// </summary>
        public class StraightLineEdgeRouter : Dv
        {
            internal object key;

            public virtual object EdgeSelectionKey
            {
                get
                {
                    return key;
                }
                set
                {
                    // A null key is refused with an ArgumentException, so the key is never null.
                    if (value == null)
                    {
                        throw new System.ArgumentException("null");
                    }
                    key = value;
                }
            }

            public virtual bool gd(TK d)
            {
                return true;
            }

            public virtual void gR(TK d)
            {
                WH f = d.Pt(EdgeSelectionKey);
                for (Wm g = d.VA(); g.Q; g.L())
                {
                    Wv h = g.M;
                    if (f == null || f.O(h))
                    {
                        Da.T(d, h);
                    }
                }
            }

            public StraightLineEdgeRouter()
            {
                key = xO.Q;
            }
        }
    }
}
