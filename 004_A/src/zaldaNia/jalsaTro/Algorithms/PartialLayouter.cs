/*
 * Lays out the nodes flagged by PARTIAL_NODES_DPKEY among the remaining nodes of a graph.
 * DoPartialLayout drives the work in a fixed order. Prepare splits the partial nodes into
 * components and collects each component's fixed neighbours, crossing edges and a placement order
 * from a constraint graph. LayoutComponents then runs the core layouter on each component alone,
 * and PlaceComponents puts the components one by one next to what is already placed through a
 * shared ComponentPlacer, resizing groups as it goes. Finally the edges between components are
 * routed. Most state sits in fields that Prepare fills and later steps read, so the steps must run
 * in this order on the same graph.
 */
using System;
using System.Collections;

namespace zaldaNia.jalsaTro.Algorithms {
    public partial class PartialLayouter : AbstractLayoutStage
    {
        /// <summary>
        /// Layouter that arranges each component internally in LayoutComponents; when null,
        /// components keep their current internal arrangement and IsApplicable accepts any graph.
        /// </summary>
        private ILayouter m_coreLayouter;
        /// <summary>
        /// Maps each partial group node to the size it should take when placed. UpdateGroupSize
        /// fills it, and Place reads it before the group is centred at its computed position.
        /// </summary>
        private INodeMap groupSizes;
        /// <summary>
        /// Maps each partial group node to the rectangle enclosing its content placed so far, or
        /// null when none of its content is placed; Place grows this rectangle into a search area
        /// for the group.
        /// </summary>
        private INodeMap groupContentBounds;
        /// <summary>
        /// Together with placer.ResizesGroups(), turns on three things: the group-resizing walk
        /// after each placement in Place, fixed-group obstacles in CreatePlacementConstraints and
        /// the extra ordering edges in BuildConstraintGraph.
        /// </summary>
        private bool resizeFixedGroups;
        private long startTime;
        /// <summary>
        /// Raw sbyte of the EdgeRoutingStrategy value. RouteEdges switches on the numbers 0 to 4
        /// directly, and a value outside them routes nothing unless a custom router is in use.
        /// </summary>
        private sbyte edgeRoutingStrategy;
        /// <summary>
        /// Raw ComponentAssignmentStrategy value. CreateComponents reads 0 as one component per
        /// partial node, 1 as connected pieces, 2 as edge-betweenness clusters and anything else as
        /// the user assignment from COMPONENT_ASSIGNMENT_DPKEY.
        /// </summary>
        private sbyte componentAssignment;
        /// <summary>
        /// Raw PlacementStrategy value. PlaceComponents acts only on 2 and 3; 3 also narrows the
        /// placer's search radius and keeps sketch positions.
        /// </summary>
        private sbyte placementStrategy;
        /// <summary>
        /// Raw AlignmentPolicy value. A value of -1 keeps InitComponentGrid from building a grid,
        /// while 1, 2 and 3 decide whether aligned row or column coordinates are shifted by their
        /// extent.
        /// </summary>
        private sbyte alignmentPolicy;
        /// <summary>
        /// Maps every node to its component's id string, or to COMPLEMENT for nodes outside all
        /// components. All nodes of one component hold the same string instance, so the object
        /// ==/!= tests on these values in CollectInterEdges, PlaceAll, ReplaceMisorientedComponents
        /// and Place compare by reference and still match correctly.
        /// </summary>
        private INodeMap componentIds;
        /// <summary>
        /// Keyed by component id: nodes outside the component that it must be placed near.
        /// CreateComponents seeds it with adjacent fixed nodes, one entry per connecting edge.
        /// OrderComponents adds nodes of components ordered earlier, and Place adds placed
        /// endpoints of a group's boundary edges.
        /// </summary>
        private IDictionary fixedNeighbors;
        /// <summary>
        /// Keyed by component id: the edges matching the entries that CreateComponents and
        /// OrderComponents add to fixedNeighbors. CalculatePositionFromEdges averages over them.
        /// </summary>
        private IDictionary fixedNeighborEdges;
        /// <summary>
        /// Maps a group node to a YList of the components whose first node is its direct child.
        /// </summary>
        private INodeMap groupComponents;
        /// <summary>
        /// Maps each node that belongs to a component to that component's NodeList; nodes outside
        /// components have no entry.
        /// </summary>
        private IDictionary nodeToComponent;
        /// <summary>
        /// Keyed by component NodeList: the PlacementPath computed by CalculatePosition and handed
        /// to the placer. It is replaced at the start of each PlaceComponents call.
        /// </summary>
        private IDictionary componentPaths;
        /// <summary>
        /// Keyed by component: its edges whose other end has a different id, edges to fixed nodes
        /// included. OptimizeMirroring measures them and PathPlacer receives the whole map.
        /// </summary>
        private IDictionary externalEdges;
        /// <summary>
        /// Keyed by component: the edges joining two of its nodes, each stored once from its source
        /// side. Mirror flips their bends and ports.
        /// </summary>
        private IDictionary internalEdges;
        /// <summary>
        /// Marks the group nodes that are themselves partial; it is read throughout to tell partial
        /// groups from fixed ones.
        /// </summary>
        private INodeMap partialGroupNodes;
        /// <summary>
        /// Created at the start of Prepare and disposed at the end of DoPartialLayout; every
        /// grouping query in between goes through it.
        /// </summary>
        private GroupingSupport grouping;
        /// <summary>
        /// Node chosen by GetReferencePoint whose centre RestoreReferencePoint brings back to a
        /// stored position.
        /// </summary>
        private Node referenceNode;
        private ComponentPlacer placer;
        /// <summary>
        /// True unless AlignmentPolicy is None. It switches CalculatePosition to path-based
        /// placement, is passed to the placer and limits OptimizeMirroring to horizontal flips.
        /// </summary>
        private bool considerAlignment;
        /// <summary>
        /// Backing field of FromSketch; the placer and CalculatePosition use it to search from
        /// current positions.
        /// </summary>
        private bool proutedRouting;
        /// <summary>
        /// Set by the Margin setter to the margin plus 5. It serves as preferred edge length for
        /// SmartOrganicLayouter and as the PathPlacer margin.
        /// </summary>
        private double marginRelaxed;
        private int m_margin;
        /// <summary>
        /// Router run by RouteEdges. useCustomEdgeRouter is set by the EdgeRouter setter and
        /// cleared by the EdgeRoutingStrategy setter, so whichever setter ran last decides which
        /// routing branch runs.
        /// </summary>
        private ILayouter edgeRouter;
        private bool useCustomEdgeRouter;
        /// <summary>
        /// Last position returned by CalculatePosition, seeded in CollectNodes with the first fixed
        /// node's location if still null. It is the fallback start for a component with no placed
        /// neighbour.
        /// </summary>
        private YPoint lastPosition;
        private bool optimizeOrientation;
        private bool allowMirroring;
        /// <summary>
        /// Time budget in milliseconds for the placer; int.MaxValue disables the limit in Place.
        /// </summary>
        private long deadline;
        private bool considerNodeAlignment;
        /// <summary>
        /// When true, Place routes each component's crossing edges right after placing it, and
        /// DoPartialLayout skips its final routing pass.
        /// </summary>
        private bool routeInterEdgesImmediately;
        /// <summary>
        /// Built only by InitComponentGrid. When present, it raises priorities by grid level and
        /// supplies cell bounds to placement constraints.
        /// </summary>
        private ComponentGrid componentGrid;

        public PartialLayouter(ILayouter coreLayouter)
            : this()
        {
            // Stores the layouter that will arrange each component on its own.
            m_coreLayouter = coreLayouter;
        }

        public override ILayouter CoreLayouter
        {
            get { return m_coreLayouter; }
            set { m_coreLayouter = value; }
        }

        public virtual long Deadline
        {
            get { return deadline; }
            set { deadline = value; }
        }

        public virtual bool RouteInterEdgesImmediately
        {
            get { return routeInterEdgesImmediately; }
            set { routeInterEdgesImmediately = value; }
        }

        public virtual bool ConsiderNodeAlignment
        {
            get { return considerNodeAlignment; }
            set { considerNodeAlignment = value; }
        }

        public virtual bool ResizeFixedGroups
        {
            get { return resizeFixedGroups; }
            set { resizeFixedGroups = value; }
        }

        public virtual PlacementStrategy PlacementStrategy
        {
            get { return (PlacementStrategy)placementStrategy; }
            set { placementStrategy = (sbyte)value; }
        }

        /// <summary>
        /// Setting 10 stores 10 here and 15 in marginRelaxed. The margin is the placer's minimum
        /// node distance, and obstacles around groups are grown by it on every side.
        /// </summary>
        public virtual int Margin
        {
            get { return m_margin; }
            set
            {
                m_margin = value;
                marginRelaxed = value + 5;
            }
        }

        /// <summary>
        /// Named FromSketch but backed by proutedRouting. It feeds the placer's sketch mode for
        /// non-group components and selects SketchPlacer paths in CalculatePosition.
        /// </summary>
        public virtual bool FromSketch
        {
            get { return proutedRouting; }
            set { proutedRouting = value; }
        }

        /// <summary>
        /// With no core layouter there is nothing to check, so any graph is accepted.
        /// </summary>
        public override bool IsApplicable(LayoutGraph graph)
        {
            return m_coreLayouter == null || m_coreLayouter.IsApplicable(graph);
        }

        public virtual ComponentAssignmentStrategy ComponentAssignmentStrategy
        {
            get { return (ComponentAssignmentStrategy)componentAssignment; }
            set { componentAssignment = (sbyte)value; }
        }

        public virtual bool OptimizeOrientation
        {
            get { return optimizeOrientation; }
            set { optimizeOrientation = value; }
        }

        /// <summary>
        /// Assigning a router here makes RouteEdges use it for every routing strategy until
        /// EdgeRoutingStrategy is set again.
        /// </summary>
        public virtual ILayouter EdgeRouter
        {
            get { return edgeRouter; }
            set
            {
                edgeRouter = value;
                useCustomEdgeRouter = true;
            }
        }

        /// <summary>
        /// Setting a strategy drops any custom router and lets UpdateEdgeRouter prepare the router
        /// for the new value.
        /// </summary>
        public virtual EdgeRoutingStrategy EdgeRoutingStrategy
        {
            get { return (EdgeRoutingStrategy)edgeRoutingStrategy; }
            set
            {
                edgeRoutingStrategy = (sbyte)value;
                useCustomEdgeRouter = false;
                UpdateEdgeRouter(edgeRoutingStrategy);
            }
        }

        /// <summary>
        /// Any policy other than None turns on alignment-aware placement.
        /// </summary>
        public virtual AlignmentPolicy AlignmentPolicy
        {
            get { return (AlignmentPolicy)alignmentPolicy; }
            set
            {
                alignmentPolicy = (sbyte)value;
                considerAlignment = !(value == AlignmentPolicy.None);
            }
        }

        public virtual bool AllowMirroring
        {
            get { return allowMirroring; }
            set { allowMirroring = value; }
        }

        /// <summary>
        /// Pushes the current settings into the shared placer before a placement round. Place later
        /// overrides sketch mode and duration per component. Compact mode, used for placement
        /// strategy 3, searches within 200 instead of 500.
        /// </summary>
        private void ConfigurePlacer(bool compact)
        {
            placer.SetMinimumNodeDistance(m_margin);
            placer.SetFromSketchMode(proutedRouting);
            placer.SetConsiderEdges(true);
            placer.SetConsiderNodeAlignment(considerNodeAlignment);
            placer.SetConsiderLabels(true);
            placer.SetMaximumCandidates(int.MaxValue);
            if (compact)
            {
                placer.SetSearchRadius(200);
            }
            else
            {
                placer.SetSearchRadius(500);
            }
        }

        /// <summary>
        /// Picks the first node not flagged partial, falling back to the graph's first node, and
        /// returns its centre. It returns null only for an empty graph.
        /// </summary>
        private YPoint GetReferencePoint(LayoutGraph graph)
        {
            referenceNode = null;
            IDataProvider dpComponents = graph.GetDataProvider(PARTIAL_NODES_DPKEY);
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (dpComponents == null || !dpComponents.GetBool(node))
                {
                    referenceNode = node;
                    break;
                }
            }
            if (referenceNode == null && graph.FirstNode != null)
            {
                referenceNode = graph.FirstNode;
            }
            if (referenceNode == null)
            {
                return null;
            }
            return graph.GetCenter(referenceNode);
        }

        /// <summary>
        /// Runs the whole partial layout; each call rebuilds all per-run state in Prepare.
        /// </summary>
        public virtual void DoPartialLayout(LayoutGraph graph)
        {
            // Prepare must come first: it fills components, interEdges, partialEdges and the
            // neighbour maps that every later step reads.
            Prepare(graph);
            // Partial edges join fixed nodes only, as CollectPartialEdges enforces. Partial nodes
            // are therefore hidden while these edges are routed and restored before the components
            // are laid out.
            if (!partialEdges.Empty)
            {
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                hider.Hide(partialNodes);
                RoutePartialEdges(graph, partialEdges);
                hider.UnhideAll();
            }
            LayoutComponents(graph);
            PlaceComponents(graph, components);
            // When edges were routed per component during placement, a second pass over all inter
            // edges is not needed.
            if (!routeInterEdgesImmediately)
            {
                RouteInterEdges(graph, interEdges);
            }
            // Releases the grouping support; the next call creates a new one in Prepare.
            grouping.Dispose();
        }

        /// <summary>
        /// The grid is built only for single-node components (assignment 0) and an alignment policy
        /// other than -1; otherwise this method does not assign the field.
        /// </summary>
        private void InitComponentGrid(LayoutGraph graph)
        {
            if (alignmentPolicy != -1 && componentAssignment == 0)
            {
                componentGrid = new ComponentGrid(m_margin);
                componentGrid.Init(graph, grouping);
            }
        }

        /// <summary>
        /// Order matters here. CollectNodes fills partialNodes, fixedNodes and partialGroupNodes.
        /// The grid must exist before CreateComponents, because OrderComponents calls GetPriority,
        /// which reads it. CollectInterEdges needs the componentIds that CreateComponents builds.
        /// </summary>
        private void Prepare(LayoutGraph graph)
        {
            grouping = new GroupingSupport(graph);
            CollectNodes(graph);
            InitComponentGrid(graph);
            CreateComponents(graph);
            CollectInterEdges(graph);
            CollectPartialEdges(graph);
            // Inter-component edges lose their bends. Ends without a source or target port
            // constraint move to the node centre, so routing later starts from plain
            // centre-to-centre edges.
            for (IEdgeCursor ec = interEdges.Edges(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                LayoutTool.ResetPath(graph, edge, false);
                if (!PortConstraint.HasSPC(graph, edge))
                {
                    graph.SetSourcePointRel(edge, YPoint.Origin);
                }
                if (!PortConstraint.HasTPC(graph, edge))
                {
                    graph.SetTargetPointRel(edge, YPoint.Origin);
                }
            }
        }

        /// <summary>
        /// Splits nodes by the PARTIAL_NODES_DPKEY flag; without that provider every node counts as
        /// fixed and no component is formed.
        /// </summary>
        private void CollectNodes(LayoutGraph graph)
        {
            partialNodes = new NodeList();
            fixedNodes = new NodeList();
            IDataProvider dpComponents = graph.GetDataProvider(PARTIAL_NODES_DPKEY);
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (dpComponents == null || !dpComponents.GetBool(node))
                {
                    fixedNodes.Add(node);
                    // Only the first fixed node in cursor order seeds lastPosition, and only when
                    // no earlier run left a value.
                    if (lastPosition == null)
                    {
                        lastPosition = graph.GetLocation(node);
                    }
                }
                else
                {
                    partialNodes.Add(node);
                    // A partial group node is recorded separately so later steps can treat it as a
                    // resizable container rather than an obstacle.
                    if (grouping.IsGroupNode(node))
                    {
                        partialGroupNodes.SetBool(node, true);
                    }
                }
            }
        }

        /// <summary>
        /// Collects edges at partial nodes whose endpoints carry different component ids, which
        /// includes edges from a component to fixed nodes. Edges between two fixed nodes are never
        /// scanned.
        /// </summary>
        private void CollectInterEdges(Graph graph)
        {
            interEdges = new EdgeList();
            if (partialNodes != null && !partialNodes.Empty)
            {
                for (INodeCursor nc = partialNodes.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        if (componentIds.Get(edge.Source) != componentIds.Get(edge.Target))
                        {
                            interEdges.Add(edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An edge is kept only when it is flagged by PARTIAL_EDGES_DPKEY and neither endpoint is
        /// partial. With no node provider every flagged edge qualifies, and with no edge provider
        /// the list stays empty.
        /// </summary>
        private void CollectPartialEdges(Graph graph)
        {
            partialEdges = new EdgeList();
            IDataProvider dpEdges = graph.GetDataProvider(PARTIAL_EDGES_DPKEY);
            if (dpEdges != null)
            {
                IDataProvider dpNodes = graph.GetDataProvider(PARTIAL_NODES_DPKEY);
                for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (!dpEdges.GetBool(edge))
                    {
                        continue;
                    }
                    if (dpNodes == null || (!dpNodes.GetBool(edge.Source) && !dpNodes.GetBool(edge.Target)))
                    {
                        partialEdges.Add(edge);
                    }
                }
            }
        }

        private void CreateComponents(LayoutGraph graph)
        {
            // Strategy 0: every partial node becomes its own one-node component, in partialNodes
            // order.
            if (componentAssignment == 0)
            {
                NodeList[] singles = new NodeList[partialNodes.Count];
                int index = 0;
                for (INodeCursor nc = partialNodes.Nodes(); nc.Ok; nc.Next())
                {
                    singles[index] = new NodeList();
                    singles[index].Add(nc.Node);
                    index++;
                }
                components = singles;
            }
            else if (componentAssignment == 1)
            {
                // Strategy 1: edges at group nodes and edges crossing partition cells are hidden,
                // along with all fixed nodes. The connected pieces of what remains are the
                // components.
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                HideGroupEdges(graph, hider);
                HideEdgesBetweenCells(graph, hider);
                hider.Hide(fixedNodes);
                components = GraphConnectivity.ConnectedComponents(graph);
                hider.UnhideAll();
            }
            else if (componentAssignment == 2)
            {
                // Strategy 2: fixed nodes stay visible to the clustering, but ClusterComponents
                // puts only partial nodes into the result.
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                HideGroupEdges(graph, hider);
                HideEdgesBetweenCells(graph, hider);
                components = ClusterComponents(graph, partialNodes);
                hider.UnhideAll();
            }
            else
            {
                // Custom strategy: fixed nodes and all edges are hidden, so the only connections
                // come from the helper edges added below.
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                hider.Hide(fixedNodes);
                hider.HideEdges();
                IDataProvider assignment = graph.GetDataProvider(COMPONENT_ASSIGNMENT_DPKEY);
                EdgeList helperEdges = new EdgeList();
                IDictionary representatives = new Hashtable();
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    if (grouping.IsGroupNode(node))
                    {
                        continue;
                    }
                    object componentId = assignment != null ? assignment.Get(node) : null;
                    object parent = grouping.GetParentNode(node);
                    // Non-group partial nodes with the same parent and the same assigned id share
                    // a key; a null id or a null parent also counts as a value. Every later node
                    // is linked to the first node of its key by a helper edge, so each connected
                    // component is exactly one key class. Partial group nodes get no helper edge
                    // and end up as single-node components.
                    NodePair key = new NodePair(this, parent, componentId);
                    if (!representatives.Contains(key))
                    {
                        representatives[key] = node;
                    }
                    else
                    {
                        Edge helper = graph.CreateEdge((Node)representatives[key], node);
                        helperEdges.Add(helper);
                    }
                }
                components = GraphConnectivity.ConnectedComponents(graph);
                // The helper edges are removed before unhiding, so none of them stays in the
                // graph.
                for (IEdgeCursor ec = helperEdges.Edges(); ec.Ok; ec.Next())
                {
                    graph.RemoveEdge(ec.Edge);
                }
                hider.UnhideAll();
            }

            // Every node starts as COMPLEMENT. Nodes of component i are then overwritten with the
            // prefix plus i, so the third component gets "component2".
            componentIds = Maps.CreateHashedNodeMap();
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                componentIds.Set(nc.Node, COMPLEMENT);
            }
            int count = components.Length;
            string[] ids = new string[count];
            nodeToComponent = new Hashtable();
            groupComponents = Maps.CreateHashedNodeMap();
            for (int i = 0; i < count; i++)
            {
                ids[i] = subgraph + i;
                NodeList component = components[i];
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    componentIds.Set(node, ids[i]);
                    nodeToComponent[node] = component;
                }
                // A component is filed under the parent of its first node. groupComponents
                // therefore holds, per group, the components starting inside it.
                Node parent = grouping.GetParentNode(component.FirstNode());
                if (parent != null)
                {
                    YList list = (YList)groupComponents.Get(parent);
                    if (list == null)
                    {
                        list = new YList();
                        list.Add(component);
                        groupComponents.Set(parent, list);
                    }
                    else
                    {
                        list.Add(component);
                    }
                }
            }

            fixedNeighbors = new Hashtable();
            fixedNeighborEdges = new Hashtable();
            externalEdges = new Hashtable();
            internalEdges = new Hashtable();
            for (int i = 0; i < count; i++)
            {
                NodeList component = components[i];
                string id = (string)componentIds.Get(component.FirstNode());
                NodeList neighbors = new NodeList();
                EdgeList neighborEdges = new EdgeList();
                EdgeList external = new EdgeList();
                EdgeList inner = new EdgeList();
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        Node opposite = edge.Opposite(node);
                        string oppositeId = (string)componentIds.Get(opposite);
                        // An edge to a fixed node lands both here and in the external list below,
                        // because COMPLEMENT never equals a component id.
                        if (oppositeId == COMPLEMENT)
                        {
                            neighbors.Add(opposite);
                            neighborEdges.Add(edge);
                        }
                        if (oppositeId == id)
                        {
                            // An edge between two nodes of the same component is seen from both
                            // ends; keeping it only at its source stores it once.
                            if (edge.Source == node)
                            {
                                inner.Add(edge);
                            }
                        }
                        else
                        {
                            external.Add(edge);
                        }
                    }
                }
                fixedNeighborEdges[id] = neighborEdges;
                fixedNeighbors[id] = neighbors;
                externalEdges[component] = external;
                internalEdges[component] = inner;
            }
            // Reorders the components array into placement order; it relies on fixedNeighbors,
            // fixedNeighborEdges and nodeToComponent filled above.
            OrderComponents(graph);
        }

        private void LayoutComponents(LayoutGraph graph)
        {
            // Without a core layouter or components, the components keep their current internal
            // arrangement.
            if (CoreLayouter == null || components == null)
            {
                return;
            }
            // Known core layouters get their spacing from Margin so that component interiors match
            // the spacing used during placement.
            if (m_coreLayouter is SmartOrganicLayouter)
            {
                ((SmartOrganicLayouter)m_coreLayouter).PreferredEdgeLength = marginRelaxed;
                ((SmartOrganicLayouter)m_coreLayouter).MinimalNodeDistance = m_margin;
            }
            if (m_coreLayouter is HierarchicLayouter)
            {
                ((HierarchicLayouter)m_coreLayouter).MinimalNodeDistance = m_margin;
            }
            if (m_coreLayouter is OrthogonalLayouter)
            {
                ((OrthogonalLayouter)m_coreLayouter).GridSpacing = m_margin;
            }
            // Each component is laid out with only its own nodes and edges visible, so the core
            // layouter arranges it as if it were alone.
            int count = components.Length;
            LayoutGraphHider hider = new LayoutGraphHider(graph);
            for (int i = 0; i < count; i++)
            {
                NodeList component = components[i];
                YPoint oldCenter = GetCenter(graph, component);
                hider.HideAll();
                hider.Unhide(component, true);
                ApplyCoreLayout(graph);
                Rectangle2D bounds = GetBoundingBox(graph, component);
                // The component is moved back so its new bounding-box centre sits on the mean of
                // its node centres before layout. For old centres (0,0), (10,0) and (50,30), the
                // box centre ends at (20,10).
                YPoint newCenter = new YPoint(bounds.X + bounds.Width / 2d, bounds.Y + bounds.Height / 2d);
                LayoutTool.MoveSubgraph(graph, component.Nodes(), oldCenter.X - newCenter.X, oldCenter.Y - newCenter.Y);
                hider.UnhideAll();
            }
        }

        /// <summary>
        /// Override point for the per-component layout. The default wraps the core layouter in an
        /// OrderNormalizingStage.
        /// </summary>
        protected virtual void ApplyCoreLayout(LayoutGraph graph)
        {
            new OrderNormalizingStage(m_coreLayouter).DoLayout(graph);
        }

        /// <summary>
        /// Mean of the node centres; for centres (0,0) and (10,20) it is (5,10). A list with no
        /// nodes divides by zero.
        /// </summary>
        private YPoint GetCenter(LayoutGraph graph, NodeList nodes)
        {
            double sumX = 0d;
            double sumY = 0d;
            for (INodeCursor nc = nodes.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                sumX += graph.GetCenterX(node);
                sumY += graph.GetCenterY(node);
            }
            return new YPoint(sumX / nodes.Count, sumY / nodes.Count);
        }

        /// <summary>
        /// Placement strategies other than 2 and 3 leave the components where LayoutComponents put
        /// them, apart from the placer being configured.
        /// </summary>
        protected virtual void PlaceComponents(LayoutGraph graph, NodeList[] components)
        {
            componentPaths = new Hashtable();
            ConfigurePlacer(placementStrategy == 3);
            if (placementStrategy == 2)
            {
                // Partial groups are refitted around their placed children after each full
                // placement round.
                PlaceAll(graph, components, false);
                AdjustGroupBounds(graph);
                if (allowMirroring)
                {
                    // Mirroring moves components, so a second placement round and refit follow to
                    // remove the overlaps it may cause.
                    OptimizeMirroring(graph);
                    PlaceAll(graph, components, false);
                    AdjustGroupBounds(graph);
                }
            }
            else if (placementStrategy == 3)
            {
                // Strategy 3 places from the sketch: components start at their current positions
                // and group sizes are kept.
                PlaceAll(graph, components, true);
            }
        }

        /// <summary>
        /// Estimates a group's size from its stacked content. For width 100 and height 60 it starts
        /// at 150 by 90, widens to content bounds of 160 by 80 to get 160 by 90, and adds insets of
        /// 10 per side to get 180 by 110. A minimum size of 200 by 100 then gives 200 by 110.
        /// </summary>
        private YDimension CalculateGroupSize(Node group, YRectangle contentBounds, double width, double height, LayoutGraph graph)
        {
            double w = width * 1.5;
            double h = height * 1.5;
            if (contentBounds != null)
            {
                w = Math.Max(w, contentBounds.Width);
                h = Math.Max(h, contentBounds.Height);
            }
            Insets insets = GetInsets(group, graph);
            w += insets.Left + insets.Right;
            h += insets.Top + insets.Bottom;
            IDataProvider minimumSizes = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            if (minimumSizes != null)
            {
                YDimension minimumSize = (YDimension)minimumSizes.Get(group);
                if (minimumSize != null)
                {
                    w = Math.Max(w, minimumSize.Width);
                    h = Math.Max(h, minimumSize.Height);
                }
            }
            return new YDimension(w, h);
        }

        /// <summary>
        /// Returns the union of the given rectangles, or null for a null or empty list.
        /// </summary>
        private YRectangle GetEnclosingRectangle(YList rectangles)
        {
            if (rectangles == null || rectangles.Empty)
            {
                return null;
            }
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (ICursor cursor = rectangles.Cursor(); cursor.Ok; cursor.Next())
            {
                YRectangle rect = (YRectangle)cursor.Current;
                minX = Math.Min(minX, rect.X);
                maxX = Math.Max(maxX, rect.X + rect.Width);
                minY = Math.Min(minY, rect.Y);
                maxY = Math.Max(maxY, rect.Y + rect.Height);
            }
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// A null side means no limit, so the other rectangle is returned. Rectangles that do not
        /// overlap yield a non-positive width or height, which the grid branch in
        /// CreatePlacementConstraints checks.
        /// </summary>
        private static YRectangle Intersect(YRectangle first, YRectangle second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            double minX = Math.Max(first.X, second.X);
            double minY = Math.Max(first.Y, second.Y);
            double maxX = Math.Min(first.X + first.Width, second.X + second.Width);
            double maxY = Math.Min(first.Y + first.Height, second.Y + second.Height);
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Fits each partial group to its children. The descendant list is walked reversed so that
        /// inner groups are fitted before the groups that contain them.
        /// </summary>
        private void AdjustGroupBounds(LayoutGraph graph)
        {
            NodeList descendants = grouping.GetDescendants(grouping.Root);
            descendants.Reverse();
            for (INodeCursor nc = descendants.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (partialGroupNodes.GetBool(node))
                {
                    FitGroup(node, graph);
                }
            }
        }

        /// <summary>
        /// Sets the group to the union of its children plus insets and grows it evenly to any
        /// minimum size. Children spanning x 0 to 80 with a minimum width of 100 give a shortfall
        /// of 20, so the group spans -10 to 90. A group without children is left unchanged.
        /// </summary>
        private void FitGroup(Node group, LayoutGraph graph)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            NodeList children = grouping.GetChildren(group);
            if (children.Count <= 0)
            {
                return;
            }
            for (INodeCursor nc = children.Nodes(); nc.Ok; nc.Next())
            {
                YRectangle rect = graph.GetRectangle(nc.Node);
                minX = Math.Min(minX, rect.X);
                maxX = Math.Max(maxX, rect.X + rect.Width);
                minY = Math.Min(minY, rect.Y);
                maxY = Math.Max(maxY, rect.Y + rect.Height);
            }
            IDataProvider insetsDp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            if (insetsDp != null)
            {
                Insets insets = Utilities.ToInsets(insetsDp.Get(group));
                if (insets != null)
                {
                    minX -= insets.Left;
                    maxX += insets.Right;
                    minY -= insets.Top;
                    maxY += insets.Bottom;
                }
            }
            IDataProvider minimumSizes = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            if (minimumSizes != null)
            {
                YDimension minimumSize = (YDimension)minimumSizes.Get(group);
                if (minimumSize != null)
                {
                    // The shortfall is the minimum size minus the current span; a negative value
                    // means the group is already big enough.
                    double missingWidth = minimumSize.Width - maxX + minX;
                    double missingHeight = minimumSize.Height - maxY + minY;
                    if (missingWidth > 0d)
                    {
                        minX -= missingWidth * 0.5;
                        maxX += missingWidth * 0.5;
                    }
                    if (missingHeight > 0d)
                    {
                        minY -= missingHeight * 0.5;
                        maxY += missingHeight * 0.5;
                    }
                }
            }
            graph.SetSize(group, maxX - minX, maxY - minY);
            graph.SetLocation(group, minX, minY);
        }

        /// <summary>
        /// Grows a group so it also covers its placed children and its fixed sub-groups, plus
        /// insets. It never shrinks, because the union includes the old bounds. With no qualifying
        /// child the extreme sentinel values lose against the old bounds and the rectangle stays as
        /// it is. The return value reports whether the bounds changed.
        /// </summary>
        private bool ExpandGroup(Node group, LayoutGraph graph, INodeMap placed)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (INodeCursor nc = grouping.GetChildren(group).Nodes(); nc.Ok; nc.Next())
            {
                Node child = nc.Node;
                if (placed.GetBool(child) || (grouping.IsGroupNode(child) && !partialGroupNodes.GetBool(child)))
                {
                    YRectangle rect = graph.GetRectangle(nc.Node);
                    minX = Math.Min(minX, rect.X);
                    maxX = Math.Max(maxX, rect.X + rect.Width);
                    minY = Math.Min(minY, rect.Y);
                    maxY = Math.Max(maxY, rect.Y + rect.Height);
                }
            }
            IDataProvider insetsDp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            if (insetsDp != null)
            {
                Insets insets = Utilities.ToInsets(insetsDp.Get(group));
                if (insets != null)
                {
                    minX -= insets.Left;
                    maxX += insets.Right;
                    minY -= insets.Top;
                    maxY += insets.Bottom;
                }
            }
            YRectangle oldBounds = graph.GetRectangle(group);
            minX = Math.Min(minX, oldBounds.X);
            minY = Math.Min(minY, oldBounds.Y);
            maxX = Math.Max(maxX, oldBounds.X + oldBounds.Width);
            maxY = Math.Max(maxY, oldBounds.Y + oldBounds.Height);
            graph.SetSize(group, maxX - minX, maxY - minY);
            graph.SetLocation(group, minX, minY);
            return !graph.GetRectangle(group).Equals(oldBounds);
        }

        /// <summary>
        /// Returns the group's insets, or the shared all-zero EMPTY_INSETS when none are provided.
        /// </summary>
        private Insets GetInsets(Node group, Graph graph)
        {
            IDataProvider insetsDp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            if (insetsDp != null)
            {
                Insets insets = Utilities.ToInsets(insetsDp.Get(group));
                if (insets != null)
                {
                    return insets;
                }
            }
            return EMPTY_INSETS;
        }

        /// <summary>
        /// Builds the limits for placing one component. The bounds come from the inside of the
        /// parent group, the given area, any area constraint and, if nothing else applies, a grid
        /// cell. Obstacles are inflated fixed groups and sibling groups.
        /// </summary>
        private PlacementConstraints CreatePlacementConstraints(NodeList component, LayoutGraph graph, INodeMap placed, YRectangle area)
        {
            PlacementConstraints constraints = new PlacementConstraints();
            Node first = component.FirstNode();
            Node parent = grouping.GetParentNode(first);
            if (parent != null)
            {
                YRectangle parentBounds = graph.GetRectangle(parent);
                Insets insets = GetInsets(parent, graph);
                // The bounds are the parent's rectangle minus its insets; a parent at (0,0) sized
                // 100 by 80 with 10 on all sides gives (10,10) sized 80 by 60.
                constraints.Bounds = new YRectangle(parentBounds.X + insets.Left, parentBounds.Y + insets.Top,
                    parentBounds.Width - insets.Left - insets.Right, parentBounds.Height - insets.Top - insets.Bottom);
                // && binds tighter than ||, so fixed groups are avoided when the parent is fixed
                // and resizeFixedGroups is set, or whenever the placer resizes groups. This flag
                // is set only for components that have a parent.
                constraints.AvoidFixedGroups = !partialGroupNodes.GetBool(parent) && resizeFixedGroups || placer.ResizesGroups();
            }
            if (area != null)
            {
                constraints.Bounds = Intersect(constraints.Bounds, area);
            }
            if (constraints.AvoidFixedGroups)
            {
                YRectangle firstBounds = graph.GetRectangle(first);
                for (INodeCursor nc = fixedGroupNodes.Nodes(); nc.Ok; nc.Next())
                {
                    Node group = nc.Node;
                    YRectangle groupBounds = graph.GetRectangle(group);
                    // The parent is skipped, as is any group that contains the first node's box or
                    // lies inside it; the remaining fixed groups become obstacles grown by the
                    // margin on every side.
                    if (group != parent && !groupBounds.Contains(firstBounds) && !firstBounds.Contains(groupBounds))
                    {
                        YRectangle obstacle = new YRectangle(groupBounds.X - m_margin, groupBounds.Y - m_margin,
                            groupBounds.Width + 2 * m_margin, groupBounds.Height + 2 * m_margin);
                        constraints.Obstacles.Add(obstacle);
                    }
                }
            }
            // Sibling groups that are fixed or already placed block the component; unplaced
            // partial siblings do not, since they will be placed later.
            for (INodeCursor nc = grouping.GetChildren(parent).Nodes(); nc.Ok; nc.Next())
            {
                Node sibling = nc.Node;
                if (grouping.IsGroupNode(sibling))
                {
                    if (placed.GetBool(sibling) || !partialGroupNodes.GetBool(sibling))
                    {
                        YRectangle siblingBounds = graph.GetRectangle(sibling);
                        YRectangle obstacle = new YRectangle(siblingBounds.X - m_margin, siblingBounds.Y - m_margin,
                            siblingBounds.Width + 2 * m_margin, siblingBounds.Height + 2 * m_margin);
                        constraints.Obstacles.Add(obstacle);
                    }
                }
            }
            YRectangle areaConstraint = GetAreaConstraint(graph, first);
            if (areaConstraint != null)
            {
                constraints.Bounds = Intersect(constraints.Bounds, areaConstraint);
            }
            // The grid cell is used only when nothing else bounded the component. Intersect with a
            // null side returns the cell itself, which is taken if its area is positive.
            if (componentGrid != null && constraints.Bounds == null)
            {
                YRectangle cell = componentGrid.GetCellBounds(first, graph, placed);
                if (cell != null)
                {
                    YRectangle bounds = Intersect(constraints.Bounds, cell);
                    if (bounds.Width > 0d && bounds.Height > 0d)
                    {
                        constraints.Bounds = bounds;
                    }
                }
            }
            return constraints;
        }

        /// <summary>
        /// Walks up past partial groups to the nearest fixed ancestor and returns its rectangle as
        /// the space available to a group; with no fixed ancestor the result is 0 by 0.
        /// </summary>
        private YDimension GetFixedAncestorSize(LayoutGraph graph, Node node)
        {
            Node ancestor = grouping.GetParentNode(node);
            while (ancestor != null && partialGroupNodes.GetBool(ancestor))
            {
                ancestor = grouping.GetParentNode(ancestor);
            }
            if (ancestor == null)
            {
                return new YDimension(0d, 0d);
            }
            return graph.GetRectangle(ancestor);
        }

        /// <summary>
        /// With alignment policy 2 or 3, a row is aligned at its coordinate minus its extent;
        /// otherwise at the coordinate itself.
        /// </summary>
        private double GetAlignedRowCoordinate(RowInfo row)
        {
            if (alignmentPolicy == 2 || alignmentPolicy == 3)
            {
                return row.Coordinate - row.Extent;
            }
            return row.Coordinate;
        }

        /// <summary>
        /// With alignment policy 1 or 2, a column is aligned at its coordinate minus its extent;
        /// otherwise at the coordinate itself.
        /// </summary>
        private double GetAlignedColumnCoordinate(ColumnInfo column)
        {
            if (alignmentPolicy == 2 || alignmentPolicy == 1)
            {
                return column.Coordinate - column.Extent;
            }
            return column.Coordinate;
        }

        /// <summary>
        /// Estimates a partial group's size by stacking its placed children and its sub-components,
        /// each with spacing margin + 5. An item goes below the stack when more height than width
        /// would remain afterwards, and beside it otherwise. It returns true only when a size was
        /// already stored and the new one differs.
        /// </summary>
        private bool UpdateGroupSize(LayoutGraph graph, Node group, bool keepSize, INodeMap placed)
        {
            double spacing = 5 + m_margin;
            YList contentRectangles = new YList();
            YDimension ancestorSize = GetFixedAncestorSize(graph, group);
            YDimension areaConstraint = GetAreaConstraint(graph, group);
            YDimension available;
            if (areaConstraint == null)
            {
                available = ancestorSize;
            }
            else
            {
                available = new YDimension(Math.Min(ancestorSize.Width, areaConstraint.Width), Math.Min(ancestorSize.Height, areaConstraint.Height));
            }
            double width = 0d;
            double height = 0d;
            for (INodeCursor nc = grouping.GetChildren(group).Nodes(); nc.Ok; nc.Next())
            {
                Node child = nc.Node;
                if (!placed.GetBool(child))
                {
                    continue;
                }
                contentRectangles.Add(graph.GetRectangle(child));
                // Example with 400 by 300 available and an empty stack: a 50 by 40 child leaves
                // 260 in height but 350 in width, so it goes beside, making width 50 + spacing and
                // height 40.
                if (available.Height - (height + graph.GetHeight(child)) > available.Width - (width + graph.GetWidth(child)))
                {
                    height += graph.GetHeight(child) + spacing;
                    width = Math.Max(width, graph.GetWidth(child));
                }
                else
                {
                    height = Math.Max(height, graph.GetHeight(child));
                    width += graph.GetWidth(child) + spacing;
                }
            }
            YList subComponents = (YList)groupComponents.Get(group);
            if (subComponents != null)
            {
                for (ICursor cursor = subComponents.Cursor(); cursor.Ok; cursor.Next())
                {
                    NodeList component = (NodeList)cursor.Current;
                    Node first = component.FirstNode();
                    if (grouping.IsGroupNode(first))
                    {
                        // A sub-group counts with the size already stored for it, so inner groups
                        // must have been sized first.
                        YDimension size = (YDimension)groupSizes.Get(first);
                        if (available.Height - (height + size.Height) > available.Width - (width + size.Width))
                        {
                            height += size.Height + spacing;
                            width = Math.Max(width, size.Width);
                        }
                        else
                        {
                            height = Math.Max(height, size.Height);
                            width += size.Width + spacing;
                        }
                        // The sub-group's content rectangle is widened by its insets before it
                        // joins the content union.
                        YRectangle content = (YRectangle)groupContentBounds.Get(first);
                        if (content != null)
                        {
                            Insets insets = GetInsets(first, graph);
                            contentRectangles.Add(new YRectangle(content.X - insets.Left, content.Y - insets.Top,
                                content.Width + insets.Left + insets.Right, content.Height + insets.Top + insets.Bottom));
                        }
                    }
                    else
                    {
                        Rectangle2D bounds = GetBoundingBox(graph, component);
                        if (available.Height - (height + bounds.Height) > available.Width - (width + bounds.Width))
                        {
                            height += bounds.Height + spacing;
                            width = Math.Max(width, bounds.Width);
                        }
                        else
                        {
                            height = Math.Max(height, bounds.Height);
                            width += bounds.Width + spacing;
                        }
                    }
                }
            }
            YRectangle contentBounds = GetEnclosingRectangle(contentRectangles);
            groupContentBounds.Set(group, contentBounds);
            // When sizes are kept, as in sketch placement, or the group has no children, the
            // current rectangle is stored as the size and no change is reported.
            if (keepSize)
            {
                groupSizes.Set(group, graph.GetRectangle(group));
                return false;
            }
            if (grouping.GetChildren(group).Count <= 0)
            {
                groupSizes.Set(group, graph.GetRectangle(group));
                return false;
            }
            YDimension oldSize = (YDimension)groupSizes.Get(group);
            YDimension newSize = CalculateGroupSize(group, contentBounds, width, height, graph);
            groupSizes.Set(group, newSize);
            // A first computation has nothing to compare against, so it does not count as a change
            // and triggers no ancestor updates.
            if (oldSize == null)
            {
                return false;
            }
            return !object.Equals(oldSize, newSize);
        }

        /// <summary>
        /// Starts a fresh size and content map, then sizes the partial groups with the descendant
        /// list reversed, so a parent reads sizes already stored for its sub-groups.
        /// </summary>
        private void InitGroupSizes(LayoutGraph graph, bool keepSizes, INodeMap placed)
        {
            groupSizes = Maps.CreateHashedNodeMap();
            groupContentBounds = Maps.CreateHashedNodeMap();
            NodeList descendants = grouping.GetDescendants(grouping.Root);
            descendants.Reverse();
            for (INodeCursor nc = descendants.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (partialGroupNodes.GetBool(node))
                {
                    UpdateGroupSize(graph, node, keepSizes, placed);
                }
            }
        }

        /// <summary>
        /// Runs one placement round: fixed nodes count as placed, group sizes are initialised, and
        /// the components are placed in their current order. If enabled, components whose edges do
        /// not point downward are then placed again.
        /// </summary>
        private void PlaceAll(LayoutGraph graph, NodeList[] components, bool fromSketch)
        {
            INodeMap placed = Maps.CreateHashedNodeMap();
            INodeMap groupContent = Maps.CreateHashedNodeMap();
            for (INodeCursor nc = fixedNodes.Nodes(); nc.Ok; nc.Next())
            {
                placed.SetBool(nc.Node, true);
                groupContent.SetBool(nc.Node, true);
            }
            // The filter is true for placed nodes that are not groups; it tells the placer which
            // nodes to treat as existing content.
            IDataProvider filter = new UnlayoutedFilter(this, placed);
            IEdgeMap routedEdges = Maps.CreateHashedEdgeMap();
            // Edges inside one component start as routed, and so do edges between two fixed nodes,
            // since both ends carry COMPLEMENT. Edges crossing components do not.
            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                routedEdges.SetBool(edge, componentIds.Get(edge.Source) == componentIds.Get(edge.Target));
            }
            // In sketch mode group sizes are kept (keepSizes is fromSketch); groupContent holds
            // only the fixed nodes here.
            InitGroupSizes(graph, fromSketch, groupContent);
            Place(graph, components, fixedNodes, fromSketch, placed, groupContent, routedEdges, filter);
            if (optimizeOrientation)
            {
                ReplaceMisorientedComponents(graph, fromSketch, placed, groupContent, routedEdges, filter);
            }
        }

        /// <summary>
        /// A component counts as misoriented when any edge at its nodes has its target centre at or
        /// above its source centre. Such a component is unplaced, its crossing edges to placed
        /// nodes are marked unrouted, and it is placed again on its own.
        /// </summary>
        private void ReplaceMisorientedComponents(LayoutGraph graph, bool fromSketch, INodeMap placed, INodeMap groupContent, IEdgeMap routedEdges, IDataProvider filter)
        {
            for (int i = 0; i < components.Length; i++)
            {
                NodeList component = components[i];
                bool misoriented = false;
                for (INodeCursor nc = component.Nodes(); nc.Ok && !misoriented; nc.Next())
                {
                    Node node = nc.Node;
                    // Out-edges are checked first; the in-edge loop below runs only if they passed
                    // and applies the same test with this node as target.
                    for (IEdgeCursor ec = node.OutEdges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        if (graph.GetCenterY(edge.Target) <= graph.GetCenterY(edge.Source))
                        {
                            misoriented = true;
                            break;
                        }
                    }
                    if (!misoriented)
                    {
                        for (IEdgeCursor ec = node.InEdges(); ec.Ok; ec.Next())
                        {
                            Edge edge = ec.Edge;
                            if (graph.GetCenterY(edge.Target) <= graph.GetCenterY(edge.Source))
                            {
                                misoriented = true;
                                break;
                            }
                        }
                    }
                }
                if (!misoriented)
                {
                    continue;
                }
                // Unmarking the nodes lets the placer and the placed checks below treat the
                // component as not yet present.
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    placed.SetBool(nc.Node, false);
                }
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        // An edge counts once its other end is placed and it crosses components;
                        // it must be routed again after the move.
                        if (placed.GetBool(edge.Opposite(node)) && componentIds.Get(edge.Source) != componentIds.Get(edge.Target))
                        {
                            routedEdges.SetBool(edge, false);
                        }
                    }
                }
                NodeList[] single = new NodeList[1];
                single[0] = component;
                NodeList initial = new NodeList();
                // With an empty initial list, placedNodes starts empty for this pass, while the
                // placed map still holds every other node.
                Place(graph, single, initial, fromSketch, placed, groupContent, routedEdges, filter);
            }
        }

        /// <summary>
        /// Places each component in order. A partial group is sized, centred and handed to the
        /// placer with its own descendants filtered out. Other components are moved to a computed
        /// position and placed. Afterwards enclosing groups may grow, and crossing edges may be
        /// routed at once.
        /// </summary>
        private void Place(LayoutGraph graph, NodeList[] components, NodeList initialNodes, bool fromSketch, INodeMap placed, INodeMap groupContent, IEdgeMap routedEdges, IDataProvider filter)
        {
            NodeList placedNodes = new NodeList(initialNodes);
            for (int i = 0; i < components.Length; i++)
            {
                NodeList component = components[i];
                if (component == null || component.Count <= 0)
                {
                    continue;
                }
                // A component whose first node is a partial group holds just that group, as
                // CreateComponents puts group nodes in components of their own.
                if (partialGroupNodes.GetBool(component.FirstNode()))
                {
                    Node group = component.FirstNode();
                    string id = (string)componentIds.Get(group);
                    NodeList neighbors = (NodeList)fixedNeighbors[id];
                    // Placed endpoints of edges crossing the group's boundary join its neighbour
                    // list, so CalculatePosition pulls the group toward what it connects to.
                    for (IEdgeCursor ec = grouping.GetEdgesGoingIn(group).Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        if (placed.GetBool(edge.Source))
                        {
                            neighbors.Add(edge.Source);
                        }
                    }
                    for (IEdgeCursor ec = grouping.GetEdgesGoingOut(group).Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        if (placed.GetBool(edge.Target))
                        {
                            neighbors.Add(edge.Target);
                        }
                    }
                    YDimension size = (YDimension)groupSizes.Get(group);
                    graph.SetSize(group, size);
                    YRectangle area = null;
                    YRectangle content = (YRectangle)groupContentBounds.Get(group);
                    if (content != null)
                    {
                        // The search area is the content rectangle grown by the size surplus on
                        // each side. For a 100 by 80 size and content at (0,0) sized 60 by 50, dw
                        // is 40 and dh is 30, giving an area at (-40,-30) sized 140 by 110.
                        double dw = size.Width - content.Width;
                        double dh = size.Height - content.Height;
                        area = new YRectangle(content.X - dw, content.Y - dh, content.Width + 2d * dw, content.Height + 2d * dh);
                    }
                    PlacementConstraints constraints = CreatePlacementConstraints(component, graph, placed, area);
                    YPoint position = CalculatePosition(graph, placedNodes, placed, component, constraints, !fromSketch, groupSizes);
                    // For groups the computed position is used as the centre; for other
                    // components, below, it is used as the top-left corner.
                    graph.SetCenter(group, position);
                    // Sketch mode is off for groups, since the group was just put at its target
                    // centre.
                    placer.SetFromSketchMode(false);
                    // The remaining budget is the deadline minus the time elapsed since startTime.
                    // A deadline of 5000 with startTime 1000 and a current time of 3500 leaves
                    // 2500.
                    placer.SetMaximumDuration(deadline == int.MaxValue ? int.MaxValue : deadline - Utilities.CurrentTimeMillis() + startTime);
                    // The group's own descendants are hidden from the filter so the placer does
                    // not treat the group's content as obstacles.
                    IDataProvider groupFilter = new UnlayoutFilter(this, group, filter);
                    placer.Place(graph, groupFilter, routedEdges, component, constraints, (PlacementPath)componentPaths[component], considerAlignment);
                    placed.SetBool(group, true);
                }
                else
                {
                    PlacementConstraints constraints = CreatePlacementConstraints(component, graph, placed, null);
                    YPoint position = CalculatePosition(graph, placedNodes, placed, component, constraints, !fromSketch, groupSizes);
                    Rectangle2D bounds = GetBoundingBox(graph, component);
                    // Moves the component so its bounding-box corner lands on the position. A box
                    // at (30,40) and a position of (100,10) give a shift of (70,-30).
                    double dx = -(bounds.X - position.X);
                    double dy = -(bounds.Y - position.Y);
                    LayoutTool.MoveSubgraph(graph, component.Nodes(), dx, dy);
                    placer.SetFromSketchMode(proutedRouting);
                    placer.SetMaximumDuration(deadline == int.MaxValue ? int.MaxValue : deadline - Utilities.CurrentTimeMillis() + startTime);
                    placer.Place(graph, filter, routedEdges, component, constraints, (PlacementPath)componentPaths[component], considerAlignment);
                    for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                    {
                        placed.SetBool(nc.Node, true);
                    }
                    // Only non-group components extend placedNodes, which later positions and
                    // paths use as their reference.
                    placedNodes.AddAll(component);
                }

                Node parent = grouping.GetParentNode(component.FirstNode());
                // After each placement the enclosing group grows to fit. A partial parent is
                // resized, a fixed parent is expanded, and the walk moves up through the ancestors
                // as long as the last step changed a size.
                if (resizeFixedGroups || placer.ResizesGroups())
                {
                    if (parent != null)
                    {
                        bool changed;
                        if (partialGroupNodes.GetBool(parent))
                        {
                            changed = UpdateGroupSize(graph, parent, fromSketch, groupContent);
                        }
                        else
                        {
                            changed = ExpandGroup(parent, graph, placed);
                        }
                        Node ancestor = grouping.GetParentNode(parent);
                        while (changed && ancestor != null)
                        {
                            if (partialGroupNodes.GetBool(ancestor))
                            {
                                changed = UpdateGroupSize(graph, ancestor, fromSketch, groupContent);
                            }
                            else
                            {
                                changed = ExpandGroup(ancestor, graph, placed);
                            }
                            ancestor = grouping.GetParentNode(ancestor);
                        }
                    }
                }

                if (routeInterEdgesImmediately)
                {
                    // Unplaced nodes are hidden so the router sees only what has been placed.
                    LayoutGraphHider hider = new LayoutGraphHider(graph);
                    for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        if (!placed.GetBool(node))
                        {
                            hider.Hide(node);
                        }
                    }
                    // Edges from this component to any other component or to fixed nodes are
                    // routed now and marked routed, so later placements treat them as existing
                    // edges.
                    EdgeList edgesToRoute = new EdgeList();
                    for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                        {
                            Edge edge = ec.Edge;
                            if (componentIds.Get(edge.Source) != componentIds.Get(edge.Target))
                            {
                                edgesToRoute.Add(edge);
                            }
                        }
                    }
                    if (!edgesToRoute.Empty)
                    {
                        RouteInterEdges(graph, edgesToRoute);
                        for (IEdgeCursor ec = edgesToRoute.Edges(); ec.Ok; ec.Next())
                        {
                            routedEdges.SetBool(ec.Edge, true);
                        }
                    }
                    hider.UnhideAll();
                }
            }
        }

        /// <summary>
        /// For each component, tries the mirror variants and keeps the one with the shortest total
        /// external edge length. Since each flip keeps the bounding box, two flips on one axis
        /// cancel. With alignment on, only the horizontal flip is tried, because vertical flips
        /// would change the vertical order.
        /// </summary>
        private void OptimizeMirroring(LayoutGraph graph)
        {
            for (int i = 0; i < components.Length; i++)
            {
                NodeList component = components[i];
                double bestLength = GetExternalEdgeLength(graph, component);
                sbyte bestMirroring = 0;
                // Trace: after this flip the component is mirrored horizontally (variant 1).
                // Without alignment it is then flipped vertically too (variant 2), then
                // horizontally again, which leaves it mirrored only vertically (variant 3). A last
                // vertical flip restores the original.
                Mirror(graph, component, true);
                double length = GetExternalEdgeLength(graph, component);
                if (length < bestLength)
                {
                    bestLength = length;
                    bestMirroring = 1;
                }
                if (considerAlignment)
                {
                    Mirror(graph, component, true);
                }
                else
                {
                    Mirror(graph, component, false);
                    length = GetExternalEdgeLength(graph, component);
                    if (length < bestLength)
                    {
                        bestLength = length;
                        bestMirroring = 2;
                    }
                    Mirror(graph, component, true);
                    length = GetExternalEdgeLength(graph, component);
                    if (length < bestLength)
                    {
                        bestLength = length;
                        bestMirroring = 3;
                    }
                    Mirror(graph, component, false);
                }
                // The loop ends with the component in its original state, so the winning variant
                // is reapplied here; variant 3 uses three flips, which amounts to a single
                // vertical flip.
                switch (bestMirroring)
                {
                    case 1:
                        Mirror(graph, component, true);
                        break;
                    case 2:
                        Mirror(graph, component, true);
                        Mirror(graph, component, false);
                        break;
                    case 3:
                        Mirror(graph, component, true);
                        Mirror(graph, component, false);
                        Mirror(graph, component, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Sums the distance LayoutTool.GetDistance reports between the end nodes of each external
        /// edge; it serves as the cost when comparing mirror variants.
        /// </summary>
        private double GetExternalEdgeLength(LayoutGraph graph, NodeList component)
        {
            double length = 0d;
            EdgeList edges = (EdgeList)externalEdges[component];
            for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                length += LayoutTool.GetDistance(graph, edge.Source, edge.Target);
            }
            return length;
        }

        /// <summary>
        /// Mirrors a component inside its own bounding box. Node centres, bends and relative ports
        /// of internal edges are negated on one axis. External edges keep their bends.
        /// </summary>
        private void Mirror(LayoutGraph graph, NodeList component, bool horizontally)
        {
            EdgeList edges = (EdgeList)internalEdges[component];
            Rectangle2D box = LayoutTool.GetBoundingBox(graph, component.Nodes());
            // Moves the box to the origin, negates the chosen coordinate, then shifts back by the
            // old far corner on the mirrored axis. For a box at X=100 with width 40, it becomes
            // [0,40], then [-40,0], then [100,140]. The mirrored box therefore covers the old
            // span.
            double dx = 0d - box.X;
            double dy = 0d - box.Y;
            LayoutTool.MoveSubgraph(graph, component.Nodes(), dx, dy);
            // After the move to the origin, negating x maps a node centred at 10 inside a 40-wide
            // box to -10; shifting by the far corner on that axis puts it back at distance 10 from
            // the opposite side.
            if (horizontally)
            {
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    graph.SetCenter(node, -graph.GetCenterX(node), graph.GetCenterY(node));
                }
                for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    YPointPath path = graph.GetPath(edge);
                    ArrayList points = new ArrayList();
                    for (IPointCursor pc = path.Points(); pc.Ok; pc.Next())
                    {
                        YPoint p = pc.Point;
                        points.Add(new YPoint(-p.X, p.Y));
                    }
                    graph.SetPath(edge, new YPointPath(points));
                    YPoint sp = graph.GetSourcePointRel(edge);
                    graph.SetSourcePointRel(edge, new YPoint(-sp.X, sp.Y));
                    YPoint tp = graph.GetTargetPointRel(edge);
                    graph.SetTargetPointRel(edge, new YPoint(-tp.X, tp.Y));
                }
            }
            else
            {
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    graph.SetCenter(node, graph.GetCenterX(node), -graph.GetCenterY(node));
                }
                for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    YPointPath path = graph.GetPath(edge);
                    ArrayList points = new ArrayList();
                    for (IPointCursor pc = path.Points(); pc.Ok; pc.Next())
                    {
                        YPoint p = pc.Point;
                        points.Add(new YPoint(p.X, -p.Y));
                    }
                    graph.SetPath(edge, new YPointPath(points));
                    YPoint sp = graph.GetSourcePointRel(edge);
                    graph.SetSourcePointRel(edge, new YPoint(sp.X, -sp.Y));
                    YPoint tp = graph.GetTargetPointRel(edge);
                    graph.SetTargetPointRel(edge, new YPoint(tp.X, -tp.Y));
                }
            }
            dx = horizontally ? box.X + box.Width : box.X;
            dy = horizontally ? box.Y : box.Y + box.Height;
            LayoutTool.MoveSubgraph(graph, component.Nodes(), dx, dy);
        }

        /// <summary>
        /// Marks every group that contains a fixed node at any depth. The reversed descendant list
        /// must visit children before their parents for a mark to climb more than one level in this
        /// single pass.
        /// </summary>
        private void MarkGroupsWithFixedContent(INodeMap marked)
        {
            INodeMap isFixed = Maps.CreateHashedNodeMap();
            for (INodeCursor nc = fixedNodes.Nodes(); nc.Ok; nc.Next())
            {
                isFixed.SetBool(nc.Node, true);
            }
            NodeList descendants = grouping.GetDescendants(grouping.Root);
            descendants.Reverse();
            for (INodeCursor nc = descendants.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!grouping.IsGroupNode(node))
                {
                    continue;
                }
                for (INodeCursor cc = grouping.GetChildren(node).Nodes(); cc.Ok; cc.Next())
                {
                    Node child = cc.Node;
                    if (isFixed.GetBool(child) || marked.GetBool(child))
                    {
                        marked.SetBool(node, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an acyclic graph of ordering constraints. Each group has a start and an end node,
        /// and the root has its own pair. Each component hangs below its parent's start node.
        /// Components with fixed content point to their parent's end node; the others are pointed
        /// to from it. A cycle is an error and throws.
        /// </summary>
        private Graph BuildConstraintGraph(LayoutGraph graph, INodeMap nodeToTopNode, NodeList topNodes)
        {
            Graph topgraph = new Graph();
            INodeMap groupEnd = Maps.CreateHashedNodeMap();
            fixedGroupNodes = new NodeList();
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!grouping.IsGroupNode(node))
                {
                    continue;
                }
                Node start = topgraph.CreateNode();
                nodeToTopNode.Set(node, start);
                // Only fixed groups' start nodes go into topNodes; partial groups and non-group
                // components are reached through nodeToTopNode.
                if (!partialGroupNodes.GetBool(node))
                {
                    topNodes.Add(start);
                    fixedGroupNodes.Add(node);
                }
                Node end = topgraph.CreateNode();
                topNodes.Add(end);
                groupEnd.Set(node, end);
            }
            Node rootStart = topgraph.CreateNode();
            topNodes.Add(rootStart);
            Node rootEnd = topgraph.CreateNode();
            topNodes.Add(rootEnd);
            for (int i = 0; i < components.Length; i++)
            {
                NodeList component = components[i];
                Node first = component.FirstNode();
                Node parent = grouping.GetParentNode(first);
                // A component with no parent hangs below the root start node.
                Node parentTop = parent != null ? (Node)nodeToTopNode.Get(parent) : rootStart;
                Node componentTop;
                if (!grouping.IsGroupNode(first))
                {
                    componentTop = topgraph.CreateNode();
                    nodeToTopNode.Set(first, componentTop);
                }
                else
                {
                    componentTop = (Node)nodeToTopNode.Get(first);
                }
                topgraph.CreateEdge(parentTop, componentTop);
            }
            // When groups may resize, each fixed group points to its nearest fixed ancestor (or
            // the root start), and so does every component inside it, including those nested in
            // its partial sub-groups, which the work list pulls in.
            if (resizeFixedGroups || placer.ResizesGroups())
            {
                for (INodeCursor nc = fixedGroupNodes.Nodes(); nc.Ok; nc.Next())
                {
                    Node group = nc.Node;
                    Node groupTop = (Node)nodeToTopNode.Get(group);
                    Node ancestor = grouping.GetParentNode(group);
                    while (ancestor != null && partialGroupNodes.GetBool(ancestor))
                    {
                        ancestor = grouping.GetParentNode(ancestor);
                    }
                    Node ancestorTop = ancestor != null ? (Node)nodeToTopNode.Get(ancestor) : rootStart;
                    topgraph.CreateEdge(groupTop, ancestorTop);
                    YList contained = (YList)groupComponents.Get(group);
                    if (contained == null)
                    {
                        continue;
                    }
                    while (!contained.Empty)
                    {
                        NodeList component = (NodeList)contained.Pop();
                        Node first = component.FirstNode();
                        Node componentTop = (Node)nodeToTopNode.Get(first);
                        topgraph.CreateEdge(componentTop, ancestorTop);
                        if (partialGroupNodes.GetBool(first) && groupComponents.Get(first) != null)
                        {
                            contained.AddAll((YList)groupComponents.Get(first));
                        }
                    }
                }
            }
            INodeMap withFixedContent = Maps.CreateHashedNodeMap();
            MarkGroupsWithFixedContent(withFixedContent);
            for (int i = 0; i < components.Length; i++)
            {
                NodeList component = components[i];
                Node first = component.FirstNode();
                Node componentTop = (Node)nodeToTopNode.Get(first);
                Node parent = grouping.GetParentNode(first);
                Node endTop = parent != null ? (Node)groupEnd.Get(parent) : rootEnd;
                // A component that contains fixed content must come before its parent's end node;
                // any other component comes after it.
                if (!withFixedContent.GetBool(first))
                {
                    topgraph.CreateEdge(endTop, componentTop);
                }
                else
                {
                    topgraph.CreateEdge(componentTop, endTop);
                }
            }
            if (GraphChecker.IsCyclic(topgraph))
            {
                throw new System.Exception("constraint graph is cyclic!");
            }
            return topgraph;
        }

        /// <summary>
        /// Turns the component array into placement order. Components are queued by priority; each
        /// time one is taken, its edges to still-queued components count as new neighbours for them
        /// and their priorities are updated. Components connected to what is already placed
        /// therefore move up the order.
        /// </summary>
        private void OrderComponents(LayoutGraph graph)
        {
            INodeMap nodeToTopNode = Maps.CreateHashedNodeMap();
            NodeList topNodes = new NodeList();
            Graph topgraph = BuildConstraintGraph(graph, nodeToTopNode, topNodes);
            Comp queue = new Comp(graph, topgraph, nodeToTopNode, topNodes);
            int count = components.Length;
            for (int i = 0; i < count; i++)
            {
                NodeList component = components[i];
                string id = (string)componentIds.Get(component.FirstNode());
                NodeList neighbors = (NodeList)fixedNeighbors[id];
                int priority = GetPriority(component.FirstNode(), graph, neighbors);
                queue.InqueueAddNode(component.FirstNode(), priority);
            }
            ArrayList handledIds = new ArrayList();
            NodeList[] ordered = new NodeList[count];
            int index = 0;
            while (!queue.Empty)
            {
                Node next = queue.InqueueRemove();
                NodeList component = (NodeList)nodeToComponent[next];
                ordered[index] = component;
                index++;
                string id = (string)componentIds.Get(next);
                handledIds.Add(id);
                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        Node opposite = edge.Opposite(node);
                        string oppositeId = (string)componentIds.Get(opposite);
                        NodeList oppositeComponent = (NodeList)nodeToComponent[opposite];
                        // Fixed nodes, the component just taken and components no longer queued
                        // are skipped; oppositeComponent is looked up only after the COMPLEMENT
                        // test has passed.
                        if (oppositeId == COMPLEMENT || handledIds.Contains(oppositeId) || !queue.OutqueueContains(oppositeComponent.FirstNode()))
                        {
                            continue;
                        }
                        NodeList neighbors = (NodeList)fixedNeighbors[oppositeId];
                        neighbors.Add(node);
                        EdgeList neighborEdges = (EdgeList)fixedNeighborEdges[oppositeId];
                        neighborEdges.Add(edge);
                        int priority = GetPriority(oppositeComponent.FirstNode(), graph, neighbors);
                        queue.InqueueUpdateRank(oppositeComponent.FirstNode(), priority);
                    }
                }
            }
            // The array filled by the loop replaces the components array.
            components = ordered;
        }

        /// <summary>
        /// Priority is the level times the node count, minus the number of known neighbours. With
        /// no grid, 10 nodes and 3 neighbours it is 1*10 - 3 = 7, and a fourth neighbour lowers it
        /// to 6; a grid level adds 2 before the multiplication.
        /// </summary>
        private int GetPriority(Node node, LayoutGraph graph, NodeList neighbors)
        {
            int level;
            if (componentGrid != null)
            {
                level = componentGrid.GetLevel(node) + 2;
            }
            else
            {
                level = 1;
            }
            return level * graph.NodeCount - neighbors.Count;
        }

        /// <summary>
        /// Clamps a point into the area shrunk by the component size, shifting the minimum corner
        /// by half that size. An area at (0,0) sized 200 by 100 with a 40 by 20 component gives the
        /// region from (20,10) sized 160 by 80. Then (-5,50) becomes (20,50) and (300,200) becomes
        /// (180,90).
        /// </summary>
        private YPoint ClampToArea(double x, double y, Rectangle2D size, YRectangle area)
        {
            YRectangle inner = new YRectangle(area.X + size.Width / 2d, area.Y + size.Height / 2d, area.Width - size.Width, area.Height - size.Height);
            double minX = inner.X;
            double minY = inner.Y;
            double width = inner.Width;
            double height = inner.Height;
            if (!inner.Contains(x, y))
            {
                if (x <= minX)
                {
                    if (y <= minY)
                    {
                        x = minX;
                        y = minY;
                    }
                    else if (y <= minY + height)
                    {
                        x = minX;
                    }
                    else if (y > minY + height)
                    {
                        x = minX;
                        y = minY + height;
                    }
                }
                else if (x <= minX + width)
                {
                    if (y <= minY)
                    {
                        y = minY;
                    }
                    else if (!(y <= minY + height) && y > minY + height)
                    {
                        y = minY + height;
                    }
                }
                else if (x > minX + width)
                {
                    if (y <= minY)
                    {
                        x = minX + width;
                        y = minY;
                    }
                    else if (y <= minY + height)
                    {
                        x = minX + width;
                    }
                    else if (y > minY + height)
                    {
                        x = minX + width;
                        y = minY + height;
                    }
                }
            }
            return new YPoint(x, y);
        }

        /// <summary>
        /// Returns the placed nodes in the first breadth-first layer after the component that
        /// contains any placed node; the search stops at that layer, so farther nodes are ignored.
        /// The list is empty if none is reachable.
        /// </summary>
        private static NodeList GetPlacedNeighbors(LayoutGraph graph, NodeList component, INodeMap placed)
        {
            NodeList result = new NodeList();
            NodeList[] layers = Bfs.GetLayers(graph, component);
            for (int i = 1; i < layers.Length && result.Empty; i++)
            {
                for (INodeCursor nc = layers[i].Nodes(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    if (placed.GetBool(node))
                    {
                        result.Add(node);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the cheapest port candidate of an edge end. On equal cost, a free candidate is
        /// preferred over a fixed one, and otherwise one allowing any direction over a directed
        /// one. A free candidate allowing any direction gives no location hint, so it yields null.
        /// </summary>
        private static PortCandidate GetBestPortCandidate(Edge edge, bool atSource, LayoutGraph graph)
        {
            IDataProvider candidatesDp = atSource
                ? graph.GetDataProvider(PortCandidate.SourcePcListDpKey)
                : graph.GetDataProvider(PortCandidate.TargetPcListDpKey);
            if (candidatesDp == null)
            {
                return null;
            }
            YList candidates = (YList)candidatesDp.Get(edge);
            if (candidates == null || candidates.Empty)
            {
                return null;
            }
            IIterator it = candidates.Iterator();
            PortCandidate best = (PortCandidate)it.Next();
            double bestCost = best.Cost;
            while (it.HasNext)
            {
                PortCandidate candidate = (PortCandidate)it.Next();
                double cost = candidate.Cost;
                if (cost < bestCost)
                {
                    best = candidate;
                    bestCost = cost;
                }
                else if (cost == bestCost)
                {
                    if (best.IsFixed && !candidate.IsFixed)
                    {
                        best = candidate;
                        bestCost = cost;
                    }
                    else if (!best.IsInDirection(PortDirections.Any) && candidate.IsInDirection(PortDirections.Any))
                    {
                        best = candidate;
                        bestCost = cost;
                    }
                }
            }
            if (!best.IsInDirection(PortDirections.Any))
            {
                return best;
            }
            if (best.IsFixed)
            {
                return best;
            }
            return null;
        }

        /// <summary>
        /// Estimates where an edge end attaches. A strong port constraint gives the current port. A
        /// side constraint gives that side's midpoint. Otherwise the best candidate gives an offset
        /// from the centre or a side midpoint, and the node centre is the fallback.
        /// </summary>
        private static YPoint GetPortLocation(Edge edge, bool atSource, LayoutGraph graph)
        {
            Node node = atSource ? edge.Source : edge.Target;
            PortConstraint constraint = atSource ? PortConstraint.GetSPC(graph, edge) : PortConstraint.GetTPC(graph, edge);
            if (constraint != null)
            {
                if (constraint.Strong)
                {
                    return atSource ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
                }
                if (!constraint.AtAnySide)
                {
                    YRectangle rect = graph.GetRectangle(node);
                    if (constraint.AtNorth)
                    {
                        return new YPoint(rect.X + rect.Width * 0.5, rect.Y);
                    }
                    if (constraint.AtSouth)
                    {
                        return new YPoint(rect.X + rect.Width * 0.5, rect.Y + rect.Height);
                    }
                    if (constraint.AtWest)
                    {
                        return new YPoint(rect.X, rect.Y + rect.Height * 0.5);
                    }
                    if (constraint.AtEast)
                    {
                        return new YPoint(rect.X + rect.Width, rect.Y + rect.Height * 0.5);
                    }
                }
            }
            PortCandidate candidate = GetBestPortCandidate(edge, atSource, graph);
            if (candidate == null)
            {
                return graph.GetCenter(node);
            }
            if (candidate.IsFixed)
            {
                YPoint center = graph.GetCenter(node);
                return new YPoint(center.X + candidate.XOffset, center.Y + candidate.YOffset);
            }
            if (candidate.IsInDirection(PortDirections.Any))
            {
                return graph.GetCenter(node);
            }
            YRectangle bounds = graph.GetRectangle(node);
            if (candidate.Direction == PortDirections.North)
            {
                return new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y);
            }
            if (candidate.Direction == PortDirections.South)
            {
                return new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height);
            }
            if (candidate.Direction == PortDirections.West)
            {
                return new YPoint(bounds.X, bounds.Y + bounds.Height * 0.5);
            }
            if (candidate.Direction == PortDirections.East)
            {
                return new YPoint(bounds.X + bounds.Width, bounds.Y + bounds.Height * 0.5);
            }
            return graph.GetCenter(node);
        }

        /// <summary>
        /// Averages, over the edges to fixed neighbours, the position that would put each
        /// component-side port next to its fixed-side port. With location (0,0), a component port
        /// at (10,10) and a fixed port at (110,50), one edge gives (100,40). An empty list divides
        /// by zero.
        /// </summary>
        private YPoint CalculatePositionFromEdges(NodeList component, EdgeList edges, YPoint location, LayoutGraph graph)
        {
            string id = (string)componentIds.Get(component.FirstNode());
            double sumX = 0d;
            double sumY = 0d;
            for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                YPoint sourcePort = GetPortLocation(edge, true, graph);
                YPoint targetPort = GetPortLocation(edge, false, graph);
                bool sourceInComponent = object.Equals(id, componentIds.Get(edge.Source));
                // The offset always runs from the component's end to the other end, whether the
                // component holds the source or the target.
                double dx = sourceInComponent ? targetPort.X - sourcePort.X : sourcePort.X - targetPort.X;
                double dy = sourceInComponent ? targetPort.Y - sourcePort.Y : sourcePort.Y - targetPort.Y;
                sumX += location.X + dx;
                sumY += location.Y + dy;
            }
            int count = edges.Count;
            return new YPoint(sumX / count, sumY / count);
        }

        /// <summary>
        /// Chooses a start position. In sketch mode the component keeps its current corner.
        /// Otherwise it uses fixed neighbours (centre average for groups, port offsets for others),
        /// then the nearest placed nodes, then the last position or the origin. The result is
        /// clamped into the constraint bounds and may be refined by a path.
        /// </summary>
        private YPoint CalculatePosition(LayoutGraph graph, NodeList placedNodes, INodeMap placed, NodeList component, PlacementConstraints constraints, bool useNeighbors, INodeMap sizes)
        {
            string id = (string)componentIds.Get(component.FirstNode());
            NodeList neighbors = (NodeList)fixedNeighbors[id];
            Rectangle2D bounds = GetBoundingBox(graph, component);
            YPoint location = new YPoint(bounds.X, bounds.Y);
            double x = 0d;
            double y = 0d;
            if (!useNeighbors)
            {
                x = bounds.X;
                y = bounds.Y;
            }
            else if (neighbors.Count > 0)
            {
                // A partial group is pulled to the average centre of its neighbours; its ports are
                // not considered.
                if (partialGroupNodes.GetBool(component.FirstNode()))
                {
                    for (INodeCursor nc = neighbors.Nodes(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        x += graph.GetCenterX(node);
                        y += graph.GetCenterY(node);
                    }
                    x /= neighbors.Count;
                    y /= neighbors.Count;
                }
                else
                {
                    EdgeList edges = (EdgeList)fixedNeighborEdges[id];
                    YPoint p = CalculatePositionFromEdges(component, edges, location, graph);
                    x = p.X;
                    y = p.Y;
                }
            }
            else
            {
                NodeList placedNeighbors = GetPlacedNeighbors(graph, component, placed);
                if (!placedNeighbors.Empty)
                {
                    for (INodeCursor nc = placedNeighbors.Nodes(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        x += graph.GetCenterX(node);
                        y += graph.GetCenterY(node);
                    }
                    x /= placedNeighbors.Count;
                    y /= placedNeighbors.Count;
                }
                else
                {
                    x = lastPosition != null ? lastPosition.X : 0d;
                    y = lastPosition != null ? lastPosition.Y : 0d;
                }
            }
            if (constraints != null && constraints.Bounds != null)
            {
                YPoint clamped = ClampToArea(x, y, bounds, constraints.Bounds);
                x = clamped.X;
                y = clamped.Y;
            }
            // With alignment, the PathPlacer's first segment decides the y coordinate, which is
            // then kept between the bounds' top and bottom less half the component height; the
            // path is stored for the placer.
            if (considerAlignment)
            {
                PathPlacer pathPlacer = new PathPlacer();
                pathPlacer.SetMargin(marginRelaxed);
                PlacementPath path = pathPlacer.Calculate(graph, component, placedNodes, placed, externalEdges, new YPoint(x, y), proutedRouting, constraints, partialGroupNodes, sizes);
                componentPaths[component] = path;
                if (path.Count > 0)
                {
                    LineSegment segment = (LineSegment)path.Iterator().Next();
                    if (segment != null)
                    {
                        y = segment.FirstEndPoint.Y;
                        if (constraints != null && constraints.Bounds != null)
                        {
                            double minY = constraints.Bounds.Y + bounds.Height / 2d;
                            double maxY = constraints.Bounds.Y + constraints.Bounds.Height - bounds.Height / 2d;
                            if (minY > y)
                            {
                                y = minY;
                            }
                            else if (maxY < y)
                            {
                                y = maxY;
                            }
                        }
                    }
                }
            }
            else if (proutedRouting)
            {
                // In sketch mode a path is searched within the constraint bounds, or else within a
                // fixed 30000 by 30000 square starting at -10000.
                SketchPlacer sketchPlacer = new SketchPlacer();
                YPoint start = new YPoint(x, y);
                PathPlacer.SearchArea area = null;
                if (constraints != null && constraints.Bounds != null)
                {
                    area = new PathPlacer.SearchArea(constraints.Bounds.X, constraints.Bounds.Y, constraints.Bounds.Width, constraints.Bounds.Height, start);
                }
                else
                {
                    area = new PathPlacer.SearchArea(-10000d, -10000d, 30000d, 30000d, start);
                }
                PlacementPath path = sketchPlacer.FindPath(graph, placedNodes, component, area, start, false);
                componentPaths[component] = path;
            }
            // The chosen point also becomes the fallback for the next component without
            // neighbours.
            lastPosition = new YPoint(x, y);
            return lastPosition;
        }

        /// <summary>
        /// Returns 0 when the boxes of the two end nodes overlap vertically.
        /// </summary>
        private static double GetVerticalDistance(Edge edge, LayoutGraph graph)
        {
            YRectangle source = graph.GetRectangle(edge.Source);
            YRectangle target = graph.GetRectangle(edge.Target);
            if (source.Y + source.Height < target.Y)
            {
                return target.Y - source.Y + source.Height;
            }
            if (target.Y + target.Height < source.Y)
            {
                return source.Y - target.Y + target.Height;
            }
            return 0d;
        }

        /// <summary>
        /// Override point for routing edges between components; by default it goes through
        /// RouteEdges.
        /// </summary>
        protected virtual void RouteInterEdges(LayoutGraph graph, EdgeList edges)
        {
            RouteEdges(graph, edges.Edges());
        }

        /// <summary>
        /// Override point for routing the partial edges between fixed nodes; by default it goes
        /// through RouteEdges.
        /// </summary>
        protected virtual void RoutePartialEdges(LayoutGraph graph, EdgeList edges)
        {
            RouteEdges(graph, edges.Edges());
        }

        /// <summary>
        /// Marks the given edges under ROUTE_EDGE_DPKEY, runs the router chosen by the settings,
        /// then restores any provider that was registered under that key before and releases the
        /// edge map. The cursor is consumed while the marks are set.
        /// </summary>
        private void RouteEdges(LayoutGraph graph, IEdgeCursor edges)
        {
            IEdgeMap selection = graph.CreateEdgeMap();
            for (; edges.Ok; edges.Next())
            {
                selection.SetBool(edges.Edge, true);
            }
            object key = ROUTE_EDGE_DPKEY;
            IDataProvider previous = graph.GetDataProvider(key);
            graph.AddDataProvider(key, selection);
            if (useCustomEdgeRouter)
            {
                RouteWithCustomRouter(graph);
            }
            else if (edgeRoutingStrategy == 0 || edgeRoutingStrategy == 4)
            {
                RouteOrthogonal(graph, selection);
            }
            else if (edgeRoutingStrategy == 1)
            {
                RouteWithEdgeRouter(graph);
            }
            else if (edgeRoutingStrategy == 2)
            {
                RouteOctilinear(graph, selection);
            }
            else if (edgeRoutingStrategy == 3)
            {
                RouteStraightLine(graph, selection);
            }
            graph.RemoveDataProvider(key);
            if (previous != null)
            {
                graph.AddDataProvider(key, previous);
            }
            graph.DisposeEdgeMap(selection);
        }

        /// <summary>
        /// Decides whether the selected edges look octilinear. A segment passes when it is
        /// horizontal, vertical or diagonal within 0.001. All passing gives true, at most as many
        /// passing as two-point paths gives false, otherwise a majority is needed. With 10 edges, 6
        /// passing and 3 two-point paths, 6 &gt; 3 and 6 &gt; 5 give true; no selected edges give
        /// true.
        /// </summary>
        private static bool IsMostlyOctilinear(LayoutGraph graph, IDataProvider selection)
        {
            int edgeCount = 0;
            int octilinearCount = 0;
            int straightCount = 0;
            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                if (selection != null && !selection.GetBool(edge))
                {
                    continue;
                }
                edgeCount++;
                YPointPath path = graph.GetPath(edge);
                if (path.Length() == 2)
                {
                    straightCount++;
                }
                bool octilinear = true;
                for (ILineSegmentCursor sc = path.LineSegments(); sc.Ok; sc.Next())
                {
                    LineSegment segment = sc.LineSegment;
                    double dx = Math.Abs(segment.DeltaX);
                    double dy = Math.Abs(segment.DeltaY);
                    if (dx > 0.001 && dy > 0.001 && Math.Abs(dx - dy) > 0.001)
                    {
                        octilinear = false;
                        break;
                    }
                }
                if (octilinear)
                {
                    octilinearCount++;
                }
            }
            if (octilinearCount == edgeCount)
            {
                return true;
            }
            if (octilinearCount <= straightCount)
            {
                return false;
            }
            return octilinearCount > 0.5 * edgeCount;
        }

        /// <summary>
        /// Runs the router assigned through EdgeRouter after configuring it.
        /// </summary>
        private void RouteWithCustomRouter(LayoutGraph graph)
        {
            ConfigureEdgeRouter(edgeRouter);
            edgeRouter.DoLayout(graph);
        }

        /// <summary>
        /// Runs the router for strategy 1 after configuring it.
        /// </summary>
        private void RouteWithEdgeRouter(LayoutGraph graph)
        {
            ConfigureEdgeRouter(edgeRouter);
            edgeRouter.DoLayout(graph);
        }

        /// <summary>
        /// Also publishes the selection under the edge router's selected-edges key for the run,
        /// then restores any previous provider.
        /// </summary>
        private void RouteStraightLine(LayoutGraph graph, IDataProvider selection)
        {
            IDataProvider previous = graph.GetDataProvider(EdgeRouterKeys.SelectedEdgesDpKey);
            graph.AddDataProvider(EdgeRouterKeys.SelectedEdgesDpKey, selection);
            ConfigureEdgeRouter(edgeRouter);
            edgeRouter.DoLayout(graph);
            graph.RemoveDataProvider(EdgeRouterKeys.SelectedEdgesDpKey);
            if (previous != null)
            {
                graph.AddDataProvider(EdgeRouterKeys.SelectedEdgesDpKey, previous);
            }
        }

        private Rectangle2D GetBoundingBox(LayoutGraph graph, NodeList nodes)
        {
            return LayoutTool.GetBoundingBox(graph, nodes.Nodes());
        }

        /// <summary>
        /// Hides edges whose two ends lie in different partition cells, so components never span
        /// cells. Edges with an end lacking a cell id stay, and nothing happens without the cell
        /// provider.
        /// </summary>
        private void HideEdgesBetweenCells(LayoutGraph graph, LayoutGraphHider hider)
        {
            IDataProvider cells = graph.GetDataProvider(PartitionKeys.CellIdDpKey);
            if (cells == null)
            {
                return;
            }
            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                PartitionCellId sourceCell = (PartitionCellId)cells.Get(edge.Source);
                PartitionCellId targetCell = (PartitionCellId)cells.Get(edge.Target);
                if (sourceCell != null && targetCell != null && !object.Equals(sourceCell, targetCell))
                {
                    hider.Hide(edge);
                }
            }
        }

        /// <summary>
        /// Hides every edge at a group node and every edge that grouping reports as entering or
        /// leaving a group. The Graph check skips edges that are no longer in the graph, so an edge
        /// reached through more than one list is hidden once.
        /// </summary>
        private void HideGroupEdges(LayoutGraph graph, LayoutGraphHider hider)
        {
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!grouping.IsGroupNode(node))
                {
                    continue;
                }
                for (IEdgeCursor ec = grouping.GetEdgesGoingIn(node).Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (edge.Graph != null)
                    {
                        hider.Hide(edge);
                    }
                }
                for (IEdgeCursor ec = grouping.GetEdgesGoingOut(node).Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (edge.Graph != null)
                    {
                        hider.Hide(edge);
                    }
                }
                for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (edge.Graph != null)
                    {
                        hider.Hide(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the whole drawing so the reference node's centre returns to the stored point. If
        /// the centre moved from (10,10) to (40,0), every node moves by (-30,10). Nothing happens
        /// without a reference node, a stored point or a change.
        /// </summary>
        private void RestoreReferencePoint(LayoutGraph graph, YPoint oldPosition)
        {
            if (referenceNode == null || oldPosition == null)
            {
                return;
            }
            YPoint position = graph.GetCenter(referenceNode);
            if (position.X == oldPosition.X && position.Y == oldPosition.Y)
            {
                return;
            }
            double dx = -(position.X - oldPosition.X);
            double dy = -(position.Y - oldPosition.Y);
            LayoutTool.MoveSubgraph(graph, graph.GetNodeCursor(), dx, dy);
        }

        /// <summary>
        /// Clusters the graph by edge betweenness, then renumbers the cluster ids of the given
        /// nodes to consecutive indices. Ids 7, 3, 7, 9 sort to 3, 7, 7, 9 and become 0, 1, 1, 2,
        /// giving three lists. An empty input gives an empty array.
        /// </summary>
        private static NodeList[] ClusterComponents(Graph graph, NodeList nodes)
        {
            if (nodes == null || nodes.Empty)
            {
                return new NodeList[0];
            }
            INodeMap clusterIds = graph.CreateNodeMap();
            Clustering.EdgeBetweennessClustering(graph, clusterIds, false, 1, graph.E, null);
            Node[] sorted = nodes.ToNodeArray();
            Array.Sort(sorted, Comparers.CreateIntDataComparer(clusterIds));
            int lastId = clusterIds.GetInt(sorted[0]);
            int index = 0;
            for (int i = 0; i < sorted.Length; i++)
            {
                Node node = sorted[i];
                int id = clusterIds.GetInt(node);
                // The sort puts equal ids side by side, so a new index starts exactly where the id
                // changes.
                if (id != lastId)
                {
                    lastId = id;
                    index++;
                }
                clusterIds.SetInt(node, index);
            }
            NodeList[] result = new NodeList[index + 1];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new NodeList();
            }
            for (int i = 0; i < sorted.Length; i++)
            {
                Node node = sorted[i];
                result[clusterIds.GetInt(node)].Add(node);
            }
            graph.DisposeNodeMap(clusterIds);
            return result;
        }

        /// <summary>
        /// partial NodeLayout key
        /// </summary>
        public static readonly object PARTIAL_NODES_DPKEY = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
        /// <summary>
        /// partial EdgeLayout key
        /// </summary>
        public static readonly object PARTIAL_EDGES_DPKEY = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
        /// <summary>
        /// route an edge key
        /// </summary>
        public static readonly string ROUTE_EDGE_DPKEY = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
        /// <summary>
        /// the new clustering key
        /// </summary>
        public static readonly object COMPONENT_ASSIGNMENT_DPKEY = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";

        /// <summary>
        /// Id stored in componentIds for nodes outside every component; the code compares it with
        /// == and !=.
        /// </summary>
        internal static readonly string COMPLEMENT = "remain";
        /// <summary>
        /// Prefix of component ids, followed by the component's index.
        /// </summary>
        internal static readonly string subgraph = "component";
        /// <summary>
        /// All-zero insets returned by GetInsets when a group has none.
        /// </summary>
        private static readonly Insets EMPTY_INSETS = new Insets(0d, 0d, 0d, 0d);

        /// <summary>
        /// Edge predicate that is false when either end node is flagged by the first provider or
        /// the edge is flagged by the second; a null provider drops its check.
        /// </summary>
        private sealed class NotToLayoutFilter : DataProviderAdapter
        {
            private readonly IDataProvider t;
            private readonly IDataProvider g;

            public NotToLayoutFilter(IDataProvider used, IDataProvider unused)
            {
                t = used;
                g = unused;
            }

            public override bool GetBool(object E)
            {
                Edge e = (Edge)E;
                if (t != null)
                {
                    if (t.GetBool(e.Source) || t.GetBool(e.Target))
                    {
                        return false;
                    }
                }
                if (g != null && g.GetBool(e))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Adapter whose doIt runs DoPartialLayout on the given graph.
        /// </summary>
        private sealed class PartialLayouterHandler : BeginHandler
        {
            private readonly PartialLayouter enclosing_instance;
            public PartialLayouterHandler(PartialLayouter enclosing_instance, PartialLayouter outerInstance)
                : base(outerInstance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            protected internal override void doIt(LayoutGraph G)
            {
                enclosing_instance.DoPartialLayout(G);
            }
        }

        /// <summary>
        /// Hash key pairing a parent node with an assigned component id, used in CreateComponents
        /// to group nodes.
        /// </summary>
        private sealed class NodePair
        {
            private readonly object parent;
            private readonly object componentId;
            private readonly PartialLayouter enclosing_instance;

            internal NodePair(PartialLayouter enclosing_instance, object parent, object componentId)
            {
                this.enclosing_instance = enclosing_instance;
                this.parent = parent;
                this.componentId = componentId;
            }

            public override bool Equals(object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }
                NodePair other = (NodePair)obj;
                // The two-argument Equals here is object.Equals(object, object), so two null ids
                // are equal and non-null ids compare by their own Equals.
                if (componentId != null ? !Equals(componentId, other.componentId) : other.componentId != null)
                {
                    return false;
                }
                if (parent != null ? !Equals(parent, other.parent) : other.parent != null)
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                // Combines the two hashes as 31 * hash(parent) + hash(componentId), with null
                // counting as 0, which matches the equality above.
                int result = parent != null ? parent.GetHashCode() : 0;
                result = 31 * result + (componentId != null ? componentId.GetHashCode() : 0);
                return result;
            }
        }

        /// <summary>
        /// Wraps a node filter and excludes all descendants of one group, so placing that group
        /// ignores its own content.
        /// </summary>
        internal sealed class UnlayoutFilter : DataProviderAdapter
        {
            private INodeMap m_nodes;
            private IDataProvider m_filter;
            private readonly PartialLayouter enclosing_instance;

            internal UnlayoutFilter(PartialLayouter enclosing_instance, Node group, IDataProvider filter)
            {
                this.enclosing_instance = enclosing_instance;
                m_filter = filter;
                m_nodes = Maps.CreateHashedNodeMap();
                // The descendant set is captured once, at construction.
                for (INodeCursor nc = enclosing_instance.grouping.GetDescendants(group).Nodes(); nc.Ok; nc.Next())
                {
                    m_nodes.SetBool(nc.Node, true);
                }
            }

            public override bool GetBool(object N)
            {
                return m_filter.GetBool(N) && !m_nodes.GetBool(N);
            }
        }

        /// <summary>
        /// Node filter that is true for nodes marked in the given map that are not group nodes;
        /// PlaceAll passes its placed map.
        /// </summary>
        private sealed class UnlayoutedFilter : DataProviderAdapter
        {
            private readonly INodeMap m_ulsubgraphs;
            private readonly PartialLayouter enclosing_instance;
            public UnlayoutedFilter(PartialLayouter enclosing_instance, INodeMap ul)
            {
                this.enclosing_instance = enclosing_instance;
                m_ulsubgraphs = ul;
            }
            public override bool GetBool(object N)
            {
                return m_ulsubgraphs.GetBool(N) && !enclosing_instance.grouping.IsGroupNode((Node)N);
            }
        }

        internal sealed partial class PriorityComparator : IComparer
        {
            /// <summary>
            /// Ranks of the constraint graph's nodes, computed when the comparer is built.
            /// </summary>
            internal int[] rank;

            internal PriorityComparator(Graph tsg)
            {
                // Ranking needs an acyclic graph, so a cycle throws before any rank is computed.
                if (GraphChecker.IsCyclic(tsg))
                    throw new System.Exception("Found cycle in constraint graph!");
                rank = new int[tsg.N];
                AcyclicTopologer.DetermineRanks(tsg, rank);
            }
        }

        /// <summary>
        /// Queue of component first nodes with a rank map. Each removal also deletes the removed
        /// node's top node from the constraint graph, so the graph shrinks as components are
        /// ordered.
        /// </summary>
        internal sealed class Comp : MinimumQueue
        {
            private LayoutGraph m_Gr;
            private Graph m_topgraph;
            private INodeMap mR;
            private INodeMap m_NodeToTopNode;

            internal Comp(LayoutGraph graph, Graph topgraph, INodeMap nodeToTopNode, NodeList order)
            {
                m_Gr = graph;
                m_topgraph = topgraph;
                m_NodeToTopNode = nodeToTopNode;
                Queue = new NodeList();
                mR = Maps.CreateHashedNodeMap();
                Order = order;
                // The order list of constraint nodes is sorted by the comparer built from the
                // constraint graph, which also fails on a cycle.
                order.Sort(new PriorityComparator(topgraph));
            }

            public bool Empty
            {
                get { return Queue.Empty; }
            }

            public bool OutqueueContains(Node Y)
            {
                return Queue.Contains(Y);
            }

            public void InqueueAddNode(Node X, int Rank)
            {
                Queue.Add(X);
                mR.SetInt(X, Rank);
            }

            public Node InqueueRemove()
            {
                // Takes the node the base queue reports as Min and removes its constraint node;
                // nodeToTopNode must hold an entry for every queued node.
                Node Minimum = Min;
                Queue.Remove(Minimum);
                Node minTop = (Node)m_NodeToTopNode.Get(Minimum);
                m_topgraph.RemoveNode(minTop);
                return Minimum;
            }

            /// <summary>
            /// Only the stored rank changes; the node stays in the queue.
            /// </summary>
            public void InqueueUpdateRank(Node X, int Rank)
            {
                mR.SetInt(X, Rank);
            }

            /// <summary>
            /// Empties the queue and starts a fresh rank map.
            /// </summary>
            public void clearBoth()
            {
                Queue.Clear();
                mR = Maps.CreateHashedNodeMap();
            }

            public int getRank(Node X)
            {
                return mR.GetInt(X);
            }

            public void CLEAR()
            {
                clearBoth();
            }
        }

        /// <summary>
        /// Edge predicate that is true only for edges whose ends are both unflagged by the node
        /// provider and which are themselves unflagged by the edge provider; a missing provider
        /// drops its check.
        /// </summary>
        private sealed class FixedEdgePredicate : DataProviderAdapter
        {
            private readonly IDataProvider partialNodesDp;
            private readonly IDataProvider partialEdgesDp;

            public FixedEdgePredicate(IDataProvider nodes, IDataProvider edges)
            {
                partialNodesDp = nodes;
                partialEdgesDp = edges;
            }

            public override bool GetBool(object E)
            {
                Edge e = (Edge)E;
                if (partialNodesDp != null)
                {
                    if (partialNodesDp.GetBool(e.Source) || partialNodesDp.GetBool(e.Target))
                    {
                        return false;
                    }
                }
                if (partialEdgesDp != null && partialEdgesDp.GetBool(e))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Layout stage that resets the paths of selected edges.
        /// </summary>
        public class ClearHandler : ILayouter
        {
            internal object toClear;

            public virtual object ToClearKey
            {
                get
                {
                    return toClear;
                }
                // A null key is rejected, so DoLayout always has a key to look up.
                set
                {
                    if (value == null)
                        throw new System.ArgumentException("null");

                    toClear = value;
                }
            }

            public virtual bool IsApplicable(LayoutGraph G)
            {
                return true;
            }

            /// <summary>
            /// Edges flagged by the provider under ToClearKey have their paths reset; if no
            /// provider is registered under that key, every edge is reset.
            /// </summary>
            public virtual void DoLayout(LayoutGraph G)
            {
                IDataProvider selection = G.GetDataProvider(ToClearKey);
                for (IEdgeCursor ec = G.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (selection == null || selection.GetBool(edge))
                    {
                        LayoutTool.ResetPath(G, edge);
                    }
                }
            }

            public ClearHandler()
            {
                // By default the edges flagged as affected by the layout are cleared.
                toClear = LayoutKeys.AffectedEdgesDpKey;
            }
        }
    }
}
