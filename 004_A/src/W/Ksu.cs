/*
 * Ksu lays out only the nodes marked under the bvw key and leaves the others where they are.
 * Prepare splits the nodes into marked ones (bvy) and unmarked ones (T), turns the marked ones
 * into components according to componentAssignmentStrategy, and orders those components with a
 * constraint graph and a ComponentQueue. av then routes the Q-marked edges between unmarked nodes,
 * runs the core layouter on each component, and places the components one after another next to
 * the nodes already placed, using the shared KMM placer. It ends by routing the edges that cross
 * component ids. Nearly every field is per-run state filled by Prepare and its helpers, so the
 * later steps depend on Prepare running first in each av call. Group nodes get extra work: marked
 * groups are placed as components with a size estimated by UpdateGroupSize, and enclosing groups
 * are resized after each placement when fixedGroupResizing is set or placer.i() holds.
 */
namespace W
{
    public partial class Ksu : iY
    {
        /// <summary>
        /// Layout run on every component by LayoutComponents through aQ; when it is null,
        /// LayoutComponents does nothing and HU accepts every graph.
        /// </summary>
        private Hc coreLayouter;
        /// <summary>
        /// Per marked group, the size chosen by UpdateGroupSize. InitGroupSizes rebuilds it at the
        /// start of each PlaceComponents pass, and PlaceComponentList assigns the stored size to
        /// the group before placing it.
        /// </summary>
        private si groupSizes;
        /// <summary>
        /// Per marked group, the extent of its measured content as GetBounds returns it; null when
        /// nothing was measured. PlaceComponentList widens this extent into the area a group
        /// component may use.
        /// </summary>
        private si groupBounds;
        /// <summary>
        /// Together with placer.i(), decides whether placing a component may resize its ancestor
        /// groups, whether other non-partial groups become obstacles in CreateConstraints, and
        /// whether CreateConstraintGraph adds group-ordering edges.
        /// </summary>
        private bool fixedGroupResizing;
        /// <summary>
        /// Reference point for the time budget handed to the placer as maximalDuration - sf.F() +
        /// startTime; not used while maximalDuration keeps its int.MaxValue default.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Kso code kept as sbyte. ConfigureEdgeRouter turns it into a router, and RouteEdges turns
        /// it into a routing branch; codes 0 and 4 share one branch.
        /// </summary>
        private sbyte edgeRoutingStrategy;
        /// <summary>
        /// KsT code read by AssignComponents: 0 gives one component per marked node, 1 and 2 build
        /// components from connectivity after some edges are handed to the hider, and any other
        /// value groups nodes by parent and bvx id. Only code 0 allows a positionEstimator.
        /// </summary>
        private sbyte componentAssignmentStrategy;
        /// <summary>
        /// Krc code read by w: 2 places components freshly and may mirror them, 3 places them from
        /// the sketch with compact placer settings, and w does no placement for any other code.
        /// </summary>
        private sbyte layoutOrientation;
        /// <summary>
        /// Node to id string: RemainId for nodes outside every component, otherwise the id of the
        /// node's component. Every node of one component gets the same string object, so edges are
        /// classified by comparing the ids of their two ends.
        /// </summary>
        private si componentIds;
        /// <summary>
        /// Component id to the list of outside nodes the component is attached to. It starts with
        /// RemainId neighbours and grows as OrderComponents and PlaceComponentList add nodes that
        /// were ordered or placed earlier. ComputePosition averages these nodes or uses their
        /// edges.
        /// </summary>
        private sg fixedNeighborsById;
        /// <summary>
        /// Component id to the edges joining it to RemainId nodes or to components ordered before
        /// it; GetBarycenterFromEdges averages their port offsets.
        /// </summary>
        private sg fixedEdgesById;
        /// <summary>
        /// Group node to the KY list of components whose first node (P()) has that group as parent;
        /// top-level components are not listed.
        /// </summary>
        private si componentsOfGroup;
        /// <summary>
        /// Node to the component list containing it; only nodes placed in a component have an
        /// entry, and OrderComponents maps queued first nodes back to their components through it.
        /// </summary>
        private sg componentOfNode;
        /// <summary>
        /// Component to the KMl candidates ComputePosition produced for it; passed to placer.A. It
        /// is rebuilt on each w call, and a component has no entry when neither positioning
        /// strategy nor b is active.
        /// </summary>
        private sg placementResults;
        /// <summary>
        /// Component to its incident edges whose far end has another id; an edge is listed once for
        /// each of its ends inside the component. GetInterEdgeLength sums over them to judge mirror
        /// variants.
        /// </summary>
        private sg interEdgesOfComponent;
        /// <summary>
        /// Component to its edges whose two ends share the component id, each taken once from its
        /// source side; Mirror transforms only these edges.
        /// </summary>
        private sg innerEdgesOfComponent;
        /// <summary>
        /// Marked nodes that grouping.t accepts. Such groups are placed as whole components and
        /// sized by UpdateGroupSize, while other groups are only enlarged by EnlargeGroup.
        /// </summary>
        private si partialGroups;
        /// <summary>
        /// Created fresh by Prepare for each av call; av calls its B() as the last step.
        /// </summary>
        private wT grouping;
        private sH anchorNode;
        /// <summary>
        /// One KMM instance shared by all placements. ConfigurePlacer re-applies the settings at
        /// the start of each w pass, and PlaceComponentList changes its f and a values per
        /// component.
        /// </summary>
        private KMM placer;
        /// <summary>
        /// True once G is set to any value other than KsJ.E. It enables the KMB candidate search in
        /// ComputePosition and the temporary port providers in RouteOrthogonal, and it limits
        /// MirrorComponents to the horizontal variant.
        /// </summary>
        private bool positioningStrategySet;
        private bool considerNodeAlignment;
        /// <summary>
        /// Always minimalNodeDistance + 5, kept in step by the constructor and the F setter; handed
        /// to rf core layouters and to the KMB finder.
        /// </summary>
        private double placementDistance;
        private int minimalNodeDistance;
        private Hc edgeRouter;
        /// <summary>
        /// Set by the V setter and cleared by the a setter, so whichever of the two ran last
        /// decides whether RouteEdges calls edgeRouter directly.
        /// </summary>
        private bool customEdgeRouter;
        /// <summary>
        /// Fallback position for components with no neighbours and no nearby placed node.
        /// CollectPartialNodes seeds it with the first unmarked node's graph.o value only while it
        /// is null, and every ComputePosition call overwrites it.
        /// </summary>
        private Ki lastPosition;
        private bool optimizeOrientation;
        private bool allowMirroring;
        /// <summary>
        /// When true, PlaceComponentList routes each component's cross-id edges right after placing
        /// it, and av skips the final routing of bvz.
        /// </summary>
        private bool routeInterEdgesImmediately;
        /// <summary>
        /// Exists only when subgraphPositioning is set and componentAssignmentStrategy is 0; it
        /// then feeds component weights into ComputePriority and fallback bounds into
        /// CreateConstraints.
        /// </summary>
        private KMu positionEstimator;
        /// <summary>
        /// -1 means no subgraph positioning was chosen; CreatePositionEstimator and GetCoordinate
        /// test for it.
        /// </summary>
        private sbyte subgraphPositioning = -1;
        /// <summary>
        /// int.MaxValue (2147483647) means no time limit, and the placer then receives that same
        /// value unchanged.
        /// </summary>
        private long maximalDuration = 2147483647L;
        private bool edgeAwarePlacement = true;

        /// <summary>
        /// Keys for graph.Hj: marked nodes (bvw), marked edges (Q), the temporary edge selection
        /// that RouteEdges registers and the fX and Opp routers read (O), and the per-node ids used
        /// by component assignment strategy 3 (bvx).
        /// </summary>
        public static readonly object bvw = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
        public static readonly object Q = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
        public static readonly string O = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
        public static readonly object bvx = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";
        /// <summary>
        /// Id given to every node outside a component; edges whose far end carries it lead to fixed
        /// neighbours.
        /// </summary>
        internal static readonly string RemainId = "remain";
        internal static readonly string ComponentIdPrefix = "component";
        /// <summary>
        /// All-zero insets that GetInsets returns when no provider or no value exists, so that
        /// callers can add insets without null checks.
        /// </summary>
        private static readonly sM NoInsets = new sM(0d, 0d, 0d, 0d);

        public Ksu()
        {
            partialGroups = cJ.h();
            coreLayouter = null;
            layoutOrientation = 2;
            componentAssignmentStrategy = 0;
            subgraphPositioning = -1;
            minimalNodeDistance = 15;
            // Gives 20 with the default distance of 15; the F setter keeps the same +5 relation.
            placementDistance = minimalNodeDistance + 5;
            placer = new KMM();
            positioningStrategySet = false;
            allowMirroring = false;
            optimizeOrientation = false;
            // Assigned through the a setter, so ConfigureEdgeRouter builds the router for Kso.c at
            // construction and customEdgeRouter stays false.
            a = Kso.c;
        }

        /// <summary>
        /// Chains to the default constructor first, so every default, including the router, is set
        /// before the core layouter is stored.
        /// </summary>
        public Ksu(Hc coreLayouter) : this()
        {
            this.coreLayouter = coreLayouter;
        }

        public override Hc M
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

        public virtual long E
        {
            get
            {
                return maximalDuration;
            }
            set
            {
                maximalDuration = value;
            }
        }

        public virtual bool I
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

        public virtual bool R
        {
            get
            {
                return edgeAwarePlacement;
            }
            set
            {
                edgeAwarePlacement = value;
            }
        }

        public virtual bool U
        {
            get
            {
                return fixedGroupResizing;
            }
            set
            {
                fixedGroupResizing = value;
            }
        }

        /// <summary>
        /// Plain cast between Krc and the sbyte code; w acts only on codes 2 and 3, and
        /// ConfigurePlacer tests for 3.
        /// </summary>
        public virtual Krc k
        {
            get
            {
                return (Krc)layoutOrientation;
            }
            set
            {
                layoutOrientation = (sbyte)value;
            }
        }

        public virtual int F
        {
            get
            {
                return minimalNodeDistance;
            }
            set
            {
                minimalNodeDistance = value;
                // Moves placementDistance too: setting 10 gives 15, and the default 15 gives 20.
                placementDistance = value + 5;
            }
        }

        public virtual bool b
        {
            get
            {
                return considerNodeAlignment;
            }
            set
            {
                considerNodeAlignment = value;
            }
        }

        /// <summary>
        /// True without a core layouter; otherwise the core layouter's own HU answer decides.
        /// </summary>
        public override bool HU(sv graph)
        {
            return coreLayouter == null || coreLayouter.HU(graph);
        }

        /// <summary>
        /// Cast between KsT and the sbyte code that AssignComponents branches on; only code 0 lets
        /// CreatePositionEstimator create an estimator.
        /// </summary>
        public virtual KsT g
        {
            get
            {
                return (KsT)componentAssignmentStrategy;
            }
            set
            {
                componentAssignmentStrategy = (sbyte)value;
            }
        }

        public virtual bool v
        {
            get
            {
                return optimizeOrientation;
            }
            set
            {
                optimizeOrientation = value;
            }
        }

        public virtual Hc V
        {
            get
            {
                return edgeRouter;
            }
            set
            {
                // A router set here is called as is by RouteWithCustomRouter, whatever
                // edgeRoutingStrategy holds, until the a setter runs again.
                edgeRouter = value;
                customEdgeRouter = true;
            }
        }

        public virtual Kso a
        {
            get
            {
                return (Kso)edgeRoutingStrategy;
            }
            set
            {
                // Rebuilds edgeRouter at once and drops any router set earlier through V.
                edgeRoutingStrategy = (sbyte)value;
                customEdgeRouter = false;
                ConfigureEdgeRouter(edgeRoutingStrategy);
            }
        }

        public virtual KsJ G
        {
            get
            {
                return (KsJ)subgraphPositioning;
            }
            set
            {
                subgraphPositioning = (sbyte)value;
                // KsJ.E switches positioningStrategySet off, and every other value switches it on,
                // -1 included if it is cast in.
                positioningStrategySet = !(value == KsJ.E);
            }
        }

        public virtual bool s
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

        /// <summary>
        /// Codes 0 and 4 build an fX router and code 1 an Opp router, both told to read the
        /// selection registered under O. Code 2 clears edgeRouter, because RouteEdges uses PR for
        /// it, and code 3 builds a wa. Any other code leaves the previous router in place.
        /// </summary>
        private void ConfigureEdgeRouter(sbyte strategy)
        {
            switch (strategy)
            {
                case 0:
                case 4:
                    {
                        fX router = new fX();
                        router.x = O;
                        edgeRouter = router;
                        break;
                    }
                case 1:
                    {
                        Opp router = new Opp();
                        router.Q = O;
                        edgeRouter = router;
                        break;
                    }
                case 2:
                    edgeRouter = null;
                    break;
                case 3:
                    edgeRouter = new wa();
                    break;
            }
        }

        /// <summary>
        /// Copies the current distance, alignment and edge-aware settings into the shared placer
        /// before a placement pass. compact passes 200 instead of 500 to placer.d; w sets compact
        /// for orientation 3.
        /// </summary>
        private void ConfigurePlacer(bool compact)
        {
            placer.a(minimalNodeDistance);
            placer.f(considerNodeAlignment);
            placer.c(true);
            placer.e(edgeAwarePlacement);
            placer.b(true);
            placer.c(int.MaxValue);
            if (compact)
            {
                placer.d(200);
            }
            else
            {
                placer.d(500);
            }
        }

        private Ki GetAnchorPosition(sv graph)
        {
            anchorNode = null;
            Kg partialNodes = graph.Hj(bvw);
            sc nodes = graph.S();
            while (nodes.W)
            {
                sH node = nodes.I;
                if (partialNodes == null || !partialNodes.C(node))
                {
                    anchorNode = node;
                    break;
                }
                nodes.V();
            }
            if (anchorNode == null && ((zaldaNia.jalsaTro.Algorithms.Graph)graph).O != null)
            {
                anchorNode = ((zaldaNia.jalsaTro.Algorithms.Graph)graph).O;
            }
            if (anchorNode == null)
            {
                return null;
            }
            return graph.L(anchorNode);
        }

        public virtual void av(sv graph)
        {
            // Must run first: every later step reads bvy, T, bwa, bvz, bwb, componentIds and
            // grouping, which it builds.
            Prepare(graph);
            // When ((KY)bwa).h is false, bwa contains edges marked under Q with both ends
            // unmarked. They are routed by N while bvy is passed to the hider, and hider.x()
            // follows.
            if (!((KY)bwa).h)
            {
                iw hider = new iw(graph);
                hider.pH(bvy);
                N(graph, bwa);
                hider.x();
            }
            // Lays out each component on its own before any placement, so that w only shifts
            // finished components.
            LayoutComponents(graph);
            // Places components in the order OrderComponents left in bwb.
            w(graph, bwb);
            // With immediate routing, PlaceComponentList has already routed these edges one
            // component at a time.
            if (!routeInterEdgesImmediately)
            {
                L(graph, bvz);
            }
            grouping.B();
        }

        /// <summary>
        /// Creates the estimator only for subgraph positioning combined with assignment strategy 0;
        /// in every other case positionEstimator keeps its earlier value.
        /// </summary>
        private void CreatePositionEstimator(sv graph)
        {
            if (subgraphPositioning != -1 && componentAssignmentStrategy == 0)
            {
                positionEstimator = new KMu(minimalNodeDistance);
                positionEstimator.S(graph, grouping);
            }
        }

        /// <summary>
        /// The order is fixed: the node split comes first because the estimator, the assignment and
        /// the edge collection read bvy, T, partialGroups and grouping, and AssignComponents must
        /// come before CollectPartialEdges, which compares componentIds.
        /// </summary>
        private void Prepare(sv graph)
        {
            grouping = new wT(graph);
            CollectPartialNodes(graph);
            CreatePositionEstimator(graph);
            AssignComponents(graph);
            CollectPartialEdges(graph);
            CollectRoutedEdges(graph);
            // For each edge in bvz, HM.O is called with false. Each end for which Hv.F or Hv.I
            // reports false then receives Ki.bv through graph.o or graph.v.
            for (sK edges = bvz.d(); edges.W; edges.V())
            {
                Kz edge = edges.D;
                HM.O(graph, edge, false);
                if (!Hv.F(graph, edge))
                {
                    graph.o(edge, Ki.bv);
                }
                if (!Hv.I(graph, edge))
                {
                    graph.v(edge, Ki.bv);
                }
            }
        }

        /// <summary>
        /// Resets bvy, T and partialGroups on each run. With no provider under bvw, every node goes
        /// to T and no component is formed.
        /// </summary>
        private void CollectPartialNodes(sv graph)
        {
            bvy = new ss();
            T = new ss();
            partialGroups = cJ.h();
            Kg partialNodes = graph.Hj(bvw);
            for (sc nodes = graph.S(); nodes.W; nodes.V())
            {
                sH node = nodes.I;
                if (partialNodes == null || !partialNodes.C(node))
                {
                    T.Add(node);
                    // Only the first unmarked node seeds lastPosition, and only when it is still
                    // null, so a position left by an earlier run is kept.
                    if (lastPosition == null)
                    {
                        lastPosition = graph.o(node);
                    }
                }
                else
                {
                    bvy.Add(node);
                    // Marked nodes that grouping.t accepts are also recorded in partialGroups,
                    // which later makes them group components.
                    if (grouping.t(node))
                    {
                        partialGroups.i(node, true);
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at edges touching a marked node.
        /// </summary>
        private void CollectPartialEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            bvz = new se();
            if (bvy != null && !bvy.h)
            {
                for (sc nodes = bvy.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    for (sK edges = node.K(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        // Differing ids include edges to RemainId nodes and edges between two
                        // components, since each component's nodes share one id object.
                        if (componentIds.D(edge.F) != componentIds.D(edge.j))
                        {
                            bvz.Add(edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bwa stays empty when no provider exists under Q. Without a bvw provider, every Q-marked
        /// edge qualifies.
        /// </summary>
        private void CollectRoutedEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            bwa = new se();
            Kg partialEdges = graph.Hj(Q);
            if (partialEdges != null)
            {
                Kg partialNodes = graph.Hj(bvw);
                for (sK edges = graph.A(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    // An edge is skipped as soon as either end is marked, so only edges between
                    // unmarked nodes are routed up front by N.
                    if (partialEdges.C(edge)
                        && (partialNodes == null || (!partialNodes.C(edge.F) && !partialNodes.C(edge.j))))
                    {
                        bwa.Add(edge);
                    }
                }
            }
        }

        private void AssignComponents(sv graph)
        {
            // One single-node list per marked node, in bvy order; three marked nodes give a bwb of
            // three one-node lists.
            if (componentAssignmentStrategy == 0)
            {
                ss[] singles = new ss[bvy.W];
                int count = 0;
                for (sc nodes = bvy.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    singles[count] = new ss();
                    singles[count].Add(node);
                    count++;
                }
                bwb = singles;
            }
            else if (componentAssignmentStrategy == 1)
            {
                // Group-related edges with a non-null y and edges between differing wu.J ids go to
                // the hider, T is passed too, and bwb is what nr.L returns for what remains.
                iw hider = new iw(graph);
                HideMarkedEdges(graph, hider);
                HideEdgesWithDifferentIds(graph, hider);
                hider.pH(T);
                bwb = nr.L((zaldaNia.jalsaTro.Algorithms.Graph)graph);
                hider.x();
            }
            else if (componentAssignmentStrategy == 2)
            {
                // The same edges go to the hider but T does not, and SplitIntoComponents keeps
                // only the marked nodes, grouped by the index Bf.d assigns.
                iw hider = new iw(graph);
                HideMarkedEdges(graph, hider);
                HideEdgesWithDifferentIds(graph, hider);
                bwb = SplitIntoComponents(graph, bvy);
                hider.x();
            }
            else
            {
                // Nodes outside the groups are linked by helper edges when their NodeKey, made of
                // parent and bvx id, matches. Nodes a, b and c with the same key give the edges
                // a-b and a-c, so nr.L receives them connected through a.
                iw hider = new iw(graph);
                hider.pH(T);
                hider.K();
                Kg assignment = graph.Hj(bvx);
                se helperEdges = new se();
                cK firstNodes = new cK();
                for (sc nodes = graph.S(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    if (!grouping.t(node))
                    {
                        object id = assignment != null ? assignment.D(node) : null;
                        object parent = grouping.L(node);
                        // With no bvx provider the id is null for every node, so the parent alone
                        // decides which nodes go together.
                        NodeKey key = new NodeKey(this, parent, id);
                        if (!firstNodes.HR(key))
                        {
                            firstNodes.D(key, node);
                        }
                        else
                        {
                            Kz edge = graph.c((sH)firstNodes.HG(key), node);
                            helperEdges.Add(edge);
                        }
                    }
                }
                // Every helper edge is passed to graph.g right after nr.L and before hider.x().
                bwb = nr.L((zaldaNia.jalsaTro.Algorithms.Graph)graph);
                for (sK edges = helperEdges.d(); edges.W; edges.V())
                {
                    graph.g(edges.D);
                }
                hider.x();
            }

            // Every node starts as RemainId; the loop below overwrites the ids of nodes that are
            // inside a component.
            componentIds = cJ.h();
            for (sc nodes = graph.S(); nodes.W; nodes.V())
            {
                componentIds.V(nodes.I, RemainId);
            }
            // The length of bwb gives the component count, so strategy 2's empty array yields no
            // ids and no per-component maps.
            int componentCount = bwb.Length;
            string[] ids = new string[componentCount];
            componentOfNode = new cK();
            componentsOfGroup = cJ.h();
            for (int index = 0; index < componentCount; index++)
            {
                // One id per component, built from ComponentIdPrefix and the component's index,
                // and shared as one string object by all of that component's nodes.
                ids[index] = KMp.J<string, string>(ComponentIdPrefix, fK.u(index, 'Ř', 359), '\u0087', 'à');
                ss component = bwb[index];
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    componentIds.V(node, ids[index]);
                    componentOfNode.D(node, component);
                }
                // Files the component under the parent of its first node; a component whose first
                // node has no parent is not filed anywhere.
                sH parent = grouping.L(component.P());
                if (parent != null)
                {
                    KY components = (KY)componentsOfGroup.D(parent);
                    if (components == null)
                    {
                        components = new KY();
                        components.Add(component);
                        componentsOfGroup.V(parent, components);
                    }
                    else
                    {
                        components.Add(component);
                    }
                }
            }

            // Second pass: every incident edge of every component node is sorted into fixed, inner
            // or inter lists by the id found at its far end.
            fixedNeighborsById = new cK();
            fixedEdgesById = new cK();
            interEdgesOfComponent = new cK();
            innerEdgesOfComponent = new cK();
            for (int index = 0; index < componentCount; index++)
            {
                ss component = bwb[index];
                string id = (string)componentIds.D(component.P());
                ss fixedNeighbors = new ss();
                se fixedEdges = new se();
                se interEdges = new se();
                se innerEdges = new se();
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    for (sK edges = node.K(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        sH opposite = edge.g(node);
                        string oppositeId = (string)componentIds.D(opposite);
                        // A far end carrying RemainId makes the edge a fixed edge and its far node
                        // a fixed neighbour.
                        if (se.k<string, string>(oppositeId, RemainId, 344, 296))
                        {
                            fixedNeighbors.Add(opposite);
                            fixedEdges.Add(edge);
                        }
                        // The test against the component's own id decides between an inner edge
                        // and an inter edge.
                        if (se.k<string, string>(oppositeId, id, 798, 878))
                        {
                            // An inner edge is seen from both of its ends; only the visit from
                            // edge.F records it, so it appears once.
                            if (edge.F == node)
                            {
                                innerEdges.Add(edge);
                            }
                        }
                        else
                        {
                            interEdges.Add(edge);
                        }
                    }
                }
                fixedEdgesById.D(id, fixedEdges);
                fixedNeighborsById.D(id, fixedNeighbors);
                interEdgesOfComponent.D(component, interEdges);
                innerEdgesOfComponent.D(component, innerEdges);
            }
            // Runs last because it reads fixedNeighborsById and replaces bwb with the new order.
            // The maps above are keyed by id, node or component object rather than by index, so
            // they stay valid.
            OrderComponents(graph);
        }

        /// <summary>
        /// Does nothing without a core layouter or without bwb.
        /// </summary>
        private void LayoutComponents(sv graph)
        {
            if (M != null && bwb != null)
            {
                // Pushes minimalNodeDistance, and placementDistance for rf, into core layouters of
                // the types rf, Kil and KpJ; other types keep their own settings.
                if (coreLayouter is rf)
                {
                    ((rf)coreLayouter).s = placementDistance;
                    ((rf)coreLayouter).X = minimalNodeDistance;
                }
                if (coreLayouter is Kil)
                {
                    ((Kil)coreLayouter).e = minimalNodeDistance;
                }
                if (coreLayouter is KpJ)
                {
                    ((KpJ)coreLayouter).h = minimalNodeDistance;
                }
                // Each iteration calls hider.y() and hider.o(component, true), runs aQ, then calls
                // hider.x(), so the core layouter runs once per component.
                int count = bwb.Length;
                iw hider = new iw(graph);
                for (int index = 0; index < count; index++)
                {
                    ss component = bwb[index];
                    // Taken before the layout, as the mean of the node values graph.t and graph.B.
                    Ki oldCenter = GetCenter(graph, component);
                    hider.y();
                    hider.o(component, true);
                    this.aQ(graph);
                    KM bounds = GetComponentBounds(graph, component);
                    // Center of the laid-out bounds: (m + Q/2, c + p/2).
                    Ki newCenter = new Ki(bounds.m + bounds.Q / 2d, bounds.c + bounds.p / 2d);
                    // Passes oldCenter - newCenter for the component's nodes to HM.m. A mean of
                    // (100, 50) before the layout and new bounds at (0, 0) sized 80×40 give a
                    // center of (40, 20) and an offset of (60, 30).
                    HM.m(graph, component.F(), oldCenter.L - newCenter.L, oldCenter.t - newCenter.t);
                    hider.x();
                }
            }
        }

        /// <summary>
        /// Overridable hook; by default it wraps coreLayouter in rd and calls Hf on the graph.
        /// </summary>
        protected virtual void aQ(sv graph)
        {
            new rd(coreLayouter).Hf(graph);
        }

        /// <summary>
        /// Arithmetic mean of graph.t and graph.B over the nodes: (0, 0) and (10, 20) give (5, 10).
        /// </summary>
        private Ki GetCenter(sv graph, ss nodes)
        {
            double x = 0d;
            double y = 0d;
            for (sc cursor = nodes.F(); cursor.W; cursor.V())
            {
                sH node = cursor.I;
                x += graph.t(node);
                y += graph.B(node);
            }
            return new Ki(x / nodes.W, y / nodes.W);
        }

        /// <summary>
        /// placementResults is rebuilt on each call because ComputePosition refills it for the
        /// components it places.
        /// </summary>
        protected virtual void w(sv graph, ss[] components)
        {
            placementResults = new cK();
            // Orientation 3 passes compact settings to the placer, and every other orientation
            // passes the wider ones.
            ConfigurePlacer(layoutOrientation == 3);
            // Places from neighbour positions, then fits the marked groups to their children.
            if (layoutOrientation == 2)
            {
                PlaceComponents(graph, components, false);
                AdjustGroupBounds(graph);
                // Mirroring changes the component shapes, so placement and group fitting run a
                // second time afterwards.
                if (allowMirroring)
                {
                    MirrorComponents(graph);
                    PlaceComponents(graph, components, false);
                    AdjustGroupBounds(graph);
                }
            }
            else if (layoutOrientation == 3)
            {
                // fromSketch is true here: each component starts from its current bounds, and
                // marked groups keep their current sizes.
                PlaceComponents(graph, components, true);
            }
        }

        /// <summary>
        /// Takes 1.5 times the packed width and height, folds in the content extent d and f through
        /// Qf.aI.m, adds the insets on both sides, then folds in the HQ.R minimum. Packed 100×60
        /// with no content bounds and insets of 5 on every side gives 160×100 before the minimum is
        /// applied.
        /// </summary>
        private KQ ComputeGroupSize(sH group, KT contentBounds, double width, double height, sv graph)
        {
            double newWidth = width * 1.5;
            double newHeight = height * 1.5;
            if (contentBounds != null)
            {
                newWidth = Qf.aI.m(newWidth, contentBounds.d, 'ǎ', 416);
                newHeight = Qf.aI.m(newHeight, contentBounds.f, 'ʒ', 764);
            }
            sM insets = GetInsets(group, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
            newWidth += insets.t + insets.D;
            newHeight += insets.V + insets.s;
            Kg minimumSizes = graph.Hj(HQ.R);
            if (minimumSizes != null)
            {
                KQ minimum = (KQ)minimumSizes.D(group);
                if (minimum != null)
                {
                    newWidth = Qf.aI.m(newWidth, minimum.d, 'Ə', 481);
                    newHeight = System.Math.Max(newHeight, minimum.f);
                }
            }
            return new KQ(newWidth, newHeight);
        }

        /// <summary>
        /// Returns null for a null list or when rectangles.h holds. Otherwise it returns the
        /// rectangle spanning every J and R origin plus its KQ width and height.
        /// </summary>
        private KT GetBounds(KY rectangles)
        {
            if (rectangles == null || rectangles.h)
            {
                return null;
            }
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (KB cursor = rectangles.h(); cursor.W; cursor.V())
            {
                KT rectangle = (KT)cursor.l;
                minX = ni.YK.C(minX, rectangle.J, 124, 107);
                maxX = Qf.aI.m(maxX, rectangle.J + ((KQ)rectangle).J, 'ͳ', 797);
                minY = ni.YK.C(minY, rectangle.R, 678, 689);
                maxY = Qf.aI.m(maxY, rectangle.R + ((KQ)rectangle).R, 'γ', 989);
            }
            return new KT(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// A null argument gives back the other one, so Union(null, x) is x. Otherwise it returns
        /// the enclosing rectangle: (0, 0, 10, 10) and (5, 5, 10, 10) give (0, 0, 15, 15).
        /// </summary>
        private static KT Union(KT first, KT second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            double minX = System.Math.Min(first.J, second.J);
            double minY = System.Math.Min(first.R, second.R);
            double maxX = System.Math.Max(first.J + ((KQ)first).J, second.J + ((KQ)second).J);
            double maxY = System.Math.Max(first.R + ((KQ)first).R, second.R + ((KQ)second).R);
            return new KT(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Refits every group recorded in partialGroups, visiting them in the order of
        /// grouping.A(grouping.G) after nodes.D().
        /// </summary>
        private void AdjustGroupBounds(sv graph)
        {
            ss nodes = grouping.A(grouping.G);
            nodes.D();
            for (sc cursor = nodes.F(); cursor.W; cursor.V())
            {
                sH node = cursor.I;
                if (partialGroups.C(node))
                {
                    FitGroupToChildren(node, graph);
                }
            }
        }

        /// <summary>
        /// Spans the children's bounds and widens the span by the group's HQ.P insets. When the
        /// HQ.R minimum is larger, the difference is split evenly on both sides: children 80 wide
        /// with a minimum width of 100 gain 10 on the left and 10 on the right. A group with no
        /// children is left unchanged.
        /// </summary>
        private void FitGroupToChildren(sH group, sv graph)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            ss children = grouping.N(group);
            // Without children the extremes stay at MaxValue and MinValue, so nothing is written
            // to the group.
            if (children.W > 0)
            {
                for (sc cursor = children.F(); cursor.W; cursor.V())
                {
                    KT bounds = graph.F(cursor.I);
                    minX = ni.YK.C(minX, bounds.J, 234, 253);
                    maxX = Qf.aI.m(maxX, bounds.J + ((KQ)bounds).J, 'Ǚ', 439);
                    minY = ni.YK.C(minY, bounds.R, 171, 188);
                    maxY = Qf.aI.m(maxY, bounds.R + ((KQ)bounds).R, 'ɠ', 526);
                }
                Kg insetsProvider = graph.Hj(HQ.P);
                if (insetsProvider != null)
                {
                    sM insets = sf.CP(insetsProvider.D(group));
                    if (insets != null)
                    {
                        minX -= insets.t;
                        maxX += insets.D;
                        minY -= insets.V;
                        maxY += insets.s;
                    }
                }
                Kg minimumSizes = graph.Hj(HQ.R);
                if (minimumSizes != null)
                {
                    KQ minimum = (KQ)minimumSizes.D(group);
                    if (minimum != null)
                    {
                        double extraWidth = minimum.d - maxX + minX;
                        double extraHeight = minimum.f - maxY + minY;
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
                // The size is set before the location, both taken from the same extremes.
                graph.A(group, maxX - minX, maxY - minY);
                graph.P(group, minX, minY);
            }
        }

        /// <summary>
        /// Used for enclosing groups that are not marked. It measures placed children and group
        /// children outside partialGroups, adds the insets, folds in the group's current bounds and
        /// writes the result. It returns true when the bounds changed, which lets
        /// PlaceComponentList continue to the next ancestor.
        /// </summary>
        private bool EnlargeGroup(sH group, sv graph, si placed)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (sc cursor = grouping.N(group).F(); cursor.W; cursor.V())
            {
                sH child = cursor.I;
                // Children not yet placed do not count; unmarked groups count even before
                // placement, because they keep their own bounds.
                if (placed.C(child) || (grouping.t(child) && !partialGroups.C(child)))
                {
                    KT bounds = graph.F(cursor.I);
                    minX = ni.YK.C(minX, bounds.J, 798, 777);
                    maxX = Qf.aI.m(maxX, bounds.J + ((KQ)bounds).J, 'ɝ', 563);
                    minY = ni.YK.C(minY, bounds.R, 415, 392);
                    maxY = Qf.aI.m(maxY, bounds.R + ((KQ)bounds).R, 'W', 57);
                }
            }
            Kg insetsProvider = graph.Hj(HQ.P);
            if (insetsProvider != null)
            {
                sM insets = sf.CP(insetsProvider.D(group));
                if (insets != null)
                {
                    minX -= insets.t;
                    maxX += insets.D;
                    minY -= insets.V;
                    maxY += insets.s;
                }
            }
            // Folds in the current bounds (dy, S, d, f) before writing, so the current area takes
            // part in the result.
            KT oldBounds = graph.F(group);
            minX = ni.YK.C(minX, oldBounds.dy, 72, 95);
            minY = ni.YK.C(minY, oldBounds.S, 625, 614);
            maxX = Qf.aI.m(maxX, oldBounds.dy + oldBounds.d, 'Ω', 967);
            maxY = Qf.aI.m(maxY, oldBounds.S + oldBounds.f, '\u008A', 228);
            graph.A(group, maxX - minX, maxY - minY);
            graph.P(group, minX, minY);
            // The return value compares the newly written bounds with the earlier ones through
            // Equals.
            return !graph.F(group).Equals((object)oldBounds);
        }

        /// <summary>
        /// Never returns null: callers add insets.t, D, V and s directly.
        /// </summary>
        private sM GetInsets(sH group, zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            Kg insetsProvider = graph.Hj(HQ.P);
            if (insetsProvider != null)
            {
                sM insets = sf.CP(insetsProvider.D(group));
                if (insets != null)
                {
                    return insets;
                }
            }
            return NoInsets;
        }

        /// <summary>
        /// Builds the KMn limits for one component. cle is the allowed area and w is the list of
        /// obstacle rectangles, and clf decides whether obstacles from other non-partial groups are
        /// added.
        /// </summary>
        private KMn CreateConstraints(ss component, sv graph, si placed, KT area)
        {
            KMn result = new KMn();
            sH first = component.P();
            sH parent = grouping.L(first);
            KT parentBounds;
            sM insets;
            // A top-level component has no parent area, so cle is null unless area, an estimate or
            // the position estimator fills it later.
            if (parent != null)
            {
                parentBounds = graph.F(parent);
                insets = GetInsets(parent, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
                // Parent bounds minus insets: a parent at (0, 0) sized 200×100 with insets of 10
                // on every side gives (10, 10, 180, 80).
                result.cle = new KT(parentBounds.dy + insets.t, parentBounds.S + insets.V, parentBounds.d - insets.t - insets.D, parentBounds.f - insets.V - insets.s);
                // True when the parent is not a marked group and fixedGroupResizing is set, or
                // whenever placer.i() holds.
                result.clf = !partialGroups.C(parent) && fixedGroupResizing || placer.i();
            }
            // A group component's widened old extent is merged into the area, so the area can
            // reach beyond the parent's inner bounds.
            if (area != null)
            {
                result.cle = Union(result.cle, area);
            }
            KT firstBounds;
            sc fixedGroups;
            sH fixedGroup;
            KT bounds, obstacle;
            // Each non-partial group in bwf other than the parent becomes an obstacle, unless its
            // bounds and the first node's bounds pass the a test in either direction.
            if (result.clf)
            {
                firstBounds = graph.F(first);
                fixedGroups = bwf.F();
                while (fixedGroups.W)
                {
                    fixedGroup = fixedGroups.I;
                    bounds = graph.F(fixedGroup);
                    if (fixedGroup != parent && !bounds.a(firstBounds) && !firstBounds.a(bounds))
                    {
                        // Grown by minimalNodeDistance on every side: bounds (50, 50, 20, 20) with
                        // a distance of 15 give (35, 35, 50, 50).
                        obstacle = new KT(bounds.dy - minimalNodeDistance, bounds.S - minimalNodeDistance, ((KQ)bounds).J + 2 * minimalNodeDistance, ((KQ)bounds).R + 2 * minimalNodeDistance);
                        result.w.Add(obstacle);
                    }
                    fixedGroups.V();
                }
            }
            // Sibling groups under the same parent also become obstacles, with the same margin,
            // when already placed or not marked.
            sc siblings = grouping.N(parent).F();
            sH sibling;
            KT siblingBounds, siblingObstacle;
            while (siblings.W)
            {
                sibling = siblings.I;
                if (grouping.t(sibling))
                {
                    // A marked sibling that has not been placed yet adds no obstacle.
                    if (placed.C(sibling) || !partialGroups.C(sibling))
                    {
                        siblingBounds = graph.F(sibling);
                        siblingObstacle = new KT(siblingBounds.dy - minimalNodeDistance, siblingBounds.S - minimalNodeDistance, ((KQ)siblingBounds).J + 2 * minimalNodeDistance, ((KQ)siblingBounds).R + 2 * minimalNodeDistance);
                        result.w.Add(siblingObstacle);
                    }
                }
                siblings.V();
            }
            // this.K(graph, first) may return extra bounds; they are merged into cle when present.
            KT estimate = this.K(graph, first);
            if (estimate != null)
            {
                result.cle = Union(result.cle, estimate);
            }
            // The estimator is asked only when no area exists yet, and its result is used only if
            // the union has positive width and height.
            if (positionEstimator != null && result.cle == null)
            {
                KT estimatedBounds = positionEstimator.c(first, graph, placed);
                if (estimatedBounds != null)
                {
                    KT union = Union(result.cle, estimatedBounds);
                    if (union.d > 0d && union.f > 0d)
                    {
                        result.cle = union;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Climbs past every ancestor recorded in partialGroups and returns the bounds of the first
        /// other ancestor as a size; (0, 0) when there is none.
        /// </summary>
        private KQ GetOuterGroupSize(sv graph, sH node)
        {
            sH parent = grouping.L(node);
            while (parent != null && partialGroups.C(parent))
            {
                parent = grouping.L(parent);
            }
            if (parent == null)
            {
                return new KQ(0d, 0d);
            }
            return graph.F(parent);
        }

        private double GetCoordinate(Yw layer)
        {
            if (subgraphPositioning == 2 || subgraphPositioning == 1)
            {
                return layer.I - layer.o;
            }
            return layer.I;
        }

        /// <summary>
        /// Packs the group's placed children and then its components one at a time. An item goes
        /// below the others (height grows by its height plus spacing) when that leaves more room
        /// vertically than horizontally in available; otherwise it goes beside them.
        /// </summary>
        private bool UpdateGroupSize(sv graph, sH group, bool keepSize, si placed)
        {
            // 20 with the default minimalNodeDistance of 15.
            double spacing = 5 + minimalNodeDistance;
            KY childBounds = new KY();
            // available is the outer size, or when this.K gives an estimate, the outer size folded
            // with it per dimension through ni.YK.C.
            KQ outerSize = GetOuterGroupSize(graph, group);
            KQ estimate = this.K(graph, group);
            KQ available;
            if (estimate == null)
            {
                available = outerSize;
            }
            else
            {
                available = new KQ(ni.YK.C(outerSize.d, estimate.d, 643, 660), ni.YK.C(outerSize.f, estimate.f, 688, 679));
            }
            double width = 0d;
            double height = 0d;
            for (sc children = grouping.N(group).F(); children.W; children.V())
            {
                sH child = children.I;
                if (placed.C(child))
                {
                    childBounds.Add(graph.F(child));
                    // Take available R = 200, J = 300, empty packing and a 50×40 child: vertical
                    // room is 200 - 40 = 160 and horizontal room is 300 - 50 = 250, so the child
                    // goes beside and width becomes 70.
                    if (available.R - (height + graph.c(child)) > available.J - (width + graph.r(child)))
                    {
                        height += graph.c(child) + spacing;
                        width = Qf.aI.m(width, graph.r(child), 'ȇ', 617);
                    }
                    else
                    {
                        height = Qf.aI.m(height, graph.c(child), 'Ϟ', 944);
                        width += graph.r(child) + spacing;
                    }
                }
            }
            KY components = (KY)componentsOfGroup.D(group);
            if (components != null)
            {
                for (KB cursor = components.h(); cursor.W; cursor.V())
                {
                    ss component = (ss)cursor.l;
                    sH first = component.P();
                    if (grouping.t(first))
                    {
                        // A nested marked group contributes its stored groupSizes entry and, when
                        // known, its groupBounds extent widened by its insets.
                        KQ size = (KQ)groupSizes.D(first);
                        if (available.R - (height + size.R) > available.J - (width + size.J))
                        {
                            height += size.R + spacing;
                            width = Qf.aI.m(width, size.J, 'ƻ', 469);
                        }
                        else
                        {
                            height = Qf.aI.m(height, size.R, 'Ȩ', 582);
                            width += size.J + spacing;
                        }
                        // A nested group without a stored extent still counts toward width and
                        // height but adds nothing to childBounds.
                        KT bounds = (KT)groupBounds.D(first);
                        if (bounds != null)
                        {
                            sM insets = GetInsets(first, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
                            childBounds.Add(new KT(bounds.dy - insets.t, bounds.S - insets.V, bounds.d + insets.t + insets.D, bounds.f + insets.V + insets.s));
                        }
                    }
                    else
                    {
                        KM bounds = GetComponentBounds(graph, component);
                        if (available.R - (height + bounds.p) > available.J - (width + bounds.Q))
                        {
                            height += bounds.p + spacing;
                            width = Qf.aI.m(width, bounds.Q, 'ŭ', 259);
                        }
                        else
                        {
                            height = Qf.aI.m(height, bounds.p, '͈', 806);
                            width += bounds.Q + spacing;
                        }
                    }
                }
            }
            // The content extent is stored even when the size stays unchanged, because
            // PlaceComponentList reads groupBounds to build the widened area.
            KT contentBounds = this.GetBounds(childBounds);
            groupBounds.V(group, contentBounds);
            // With keepSize (placement from the sketch), the current bounds become the stored size
            // and no change is reported.
            if (keepSize)
            {
                groupSizes.V(group, graph.F(group));
                return false;
            }
            // A group without children also keeps its current bounds as its size.
            if (grouping.N(group).W <= 0)
            {
                groupSizes.V(group, graph.F(group));
                return false;
            }
            KQ oldSize = (KQ)groupSizes.D(group);
            KQ newSize = ComputeGroupSize(group, contentBounds, width, height, graph);
            groupSizes.V(group, newSize);
            // The first computation for a group reports no change, so it cannot trigger ancestor
            // updates.
            if (oldSize == null)
            {
                return false;
            }
            // Later computations report a change when Ke.v finds the old and new sizes different;
            // PlaceComponentList then moves on to the grandparent.
            return !Ke.v<object, object>(oldSize, newSize, 638, 593);
        }

        /// <summary>
        /// Resets both maps, then sizes every group in partialGroups against the given placed map.
        /// </summary>
        private void InitGroupSizes(sv graph, bool keepSize, si placed)
        {
            groupSizes = cJ.h();
            groupBounds = cJ.h();
            ss nodes = grouping.A(grouping.G);
            nodes.D();
            for (sc cursor = nodes.F(); cursor.W; cursor.V())
            {
                sH node = cursor.I;
                if (partialGroups.C(node))
                {
                    this.UpdateGroupSize(graph, node, keepSize, placed);
                }
            }
        }

        private void PlaceComponents(sv graph, ss[] components, bool fromSketch)
        {
            // placed grows as components are placed, while fixedContent keeps only the T nodes and
            // is what group sizes are measured against.
            si placed = cJ.h();
            si fixedContent = cJ.h();
            for (sc nodes = T.F(); nodes.W; nodes.V())
            {
                placed.i(nodes.I, true);
                fixedContent.i(nodes.I, true);
            }
            // Holds a reference to placed, so the filter sees nodes that are placed later in the
            // same pass.
            Kg nodeFilter = new NonGroupFilter(this, placed);
            // true only for edges whose ends share an id, which covers inner edges and edges among
            // T nodes. Edges that cross ids turn true only after immediate routing.
            sp routableEdges = cJ.g();
            for (sK edges = graph.A(); edges.W; edges.V())
            {
                Kz edge = edges.D;
                routableEdges.i(edge, componentIds.D(edge.F) == componentIds.D(edge.j));
            }
            // fromSketch doubles as keepSize, so orientation 3 keeps the current group sizes.
            InitGroupSizes(graph, fromSketch, fixedContent);
            PlaceComponentList(graph, components, T, fromSketch, placed, fixedContent, routableEdges, nodeFilter);
            // Runs after the full pass, because the orientation test reads the positions of the
            // nodes just placed.
            if (optimizeOrientation)
            {
                ReplaceMisorientedComponents(graph, fromSketch, placed, fixedContent, routableEdges, nodeFilter);
            }
        }

        /// <summary>
        /// A component counts as misoriented once any incoming (JJ) or outgoing (Jl) edge of one of
        /// its nodes has a target graph.B value not above its source's. Such a component is taken
        /// out of placed, and its edges to placed nodes become unroutable. It is then placed again
        /// alone, with an empty obstacle list.
        /// </summary>
        private void ReplaceMisorientedComponents(sv graph, bool fromSketch, si placed, si fixedContent, sp routableEdges, Kg nodeFilter)
        {
            for (int index = 0; index < bwb.Length; index++)
            {
                ss component = bwb[index];
                bool misoriented = false;
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    for (sK inEdges = node.JJ(); inEdges.W; inEdges.V())
                    {
                        Kz edge = inEdges.D;
                        // Equal values also count: a source and a target both at 100 trigger the
                        // test, just as a source at 100 and a target at 80 do.
                        if (graph.B(edge.j) <= graph.B(edge.F))
                        {
                            misoriented = true;
                            break;
                        }
                    }
                    if (!misoriented)
                    {
                        for (sK outEdges = node.Jl(); outEdges.W; outEdges.V())
                        {
                            Kz edge = outEdges.D;
                            if (graph.B(edge.j) <= graph.B(edge.F))
                            {
                                misoriented = true;
                                break;
                            }
                        }
                    }
                    if (misoriented)
                    {
                        break;
                    }
                }
                // Nothing changes for components whose edges all pass the test.
                if (misoriented)
                {
                    for (sc nodes = component.F(); nodes.W; nodes.V())
                    {
                        placed.i(nodes.I, false);
                    }
                    // Scans every node of the graph, so edges from other placed nodes into the
                    // component are also made unroutable.
                    for (sc nodes = graph.S(); nodes.W; nodes.V())
                    {
                        sH node = nodes.I;
                        for (sK edges = node.K(); edges.W; edges.V())
                        {
                            Kz edge = edges.D;
                            if (placed.C(edge.g(node)) && componentIds.D(edge.F) != componentIds.D(edge.j))
                            {
                                routableEdges.i(edge, false);
                            }
                        }
                    }
                    // The component is passed alone and with no obstacles; the existing placed map
                    // and routableEdges still go to the placer.
                    ss[] single = new ss[] { component };
                    ss noObstacles = new ss();
                    PlaceComponentList(graph, single, noObstacles, fromSketch, placed, fixedContent, routableEdges, nodeFilter);
                }
            }
        }

        /// <summary>
        /// Positions and places each component in array order, grows enclosing groups when allowed,
        /// and optionally routes the component's cross-id edges right away.
        /// </summary>
        private void PlaceComponentList(sv graph, ss[] components, ss placedNodes, bool fromSketch, si placed, si fixedContent, sp routableEdges, Kg nodeFilter)
        {
            // A copy, so the caller's list does not change while placed components are added to
            // it.
            ss obstacles = new ss(placedNodes);
            for (int index = 0; index < components.Length; index++)
            {
                ss component = components[index];
                // Null entries and empty components are skipped.
                if (component != null && component.W > 0)
                {
                    // A component whose first node is a marked group is handled as one group.
                    if (partialGroups.C(component.P()))
                    {
                        sH group = component.P();
                        string id = (string)componentIds.D(group);
                        ss neighbors = (ss)fixedNeighborsById.HG(id);
                        // Edges of the group from grouping.v and grouping.h whose other end is
                        // already placed add that end to the group's neighbour list, so
                        // ComputePosition can average over it.
                        for (sK edges = grouping.v(group).d(); edges.W; edges.V())
                        {
                            Kz edge = edges.D;
                            if (placed.C(edge.F))
                            {
                                neighbors.Add(edge.F);
                            }
                        }
                        for (sK edges = grouping.h(group).d(); edges.W; edges.V())
                        {
                            Kz edge = edges.D;
                            if (placed.C(edge.j))
                            {
                                neighbors.Add(edge.j);
                            }
                        }
                        // The size stored by UpdateGroupSize is applied to the group through
                        // graph.c before its position is computed.
                        KQ size = (KQ)groupSizes.D(group);
                        graph.c(group, size);
                        KT area = null;
                        KT oldBounds = (KT)groupBounds.D(group);
                        // Widens the old extent by the size growth on every side: an extent of
                        // 100×50 and a size of 140×70 give growths of 40 and 20 and an area of
                        // 180×90 that starts 40 further left and 20 higher.
                        if (oldBounds != null)
                        {
                            double extraWidth = size.d - oldBounds.d;
                            double extraHeight = size.f - oldBounds.f;
                            area = new KT(oldBounds.dy - extraWidth, oldBounds.S - extraHeight, oldBounds.d + 2d * extraWidth, oldBounds.f + 2d * extraHeight);
                        }
                        KMn constraints = CreateConstraints(component, graph, placed, area);
                        // !fromSketch makes the position follow the neighbours; from the sketch,
                        // the current bounds are kept.
                        Ki position = ComputePosition(graph, obstacles, placed, component, constraints, !fromSketch, groupSizes);
                        graph.x(group, position);
                        // Group placement passes false to placer.f, while ordinary components pass
                        // b.
                        placer.f(false);
                        // Budget of maximalDuration 1000 with startTime 5000 and sf.F() returning
                        // 5600 gives 1000 - 5600 + 5000 = 400; the default int.MaxValue is passed
                        // unchanged.
                        placer.a(maximalDuration == 2147483647L ? 2147483647L : maximalDuration - sf.F() + startTime);
                        // The group's own descendants are filtered out, so the placer does not
                        // treat the group's contents as obstacles to it.
                        Kg filter = new ExcludeDescendantsFilter(this, group, nodeFilter);
                        placer.A(graph, filter, routableEdges, component, constraints, (KMl)placementResults.HG(component), positioningStrategySet);
                        placed.i(group, true);
                    }
                    else
                    {
                        // Ordinary components have no widened area; only the parent's inner
                        // bounds, obstacles and estimates limit them.
                        KMn constraints = CreateConstraints(component, graph, placed, null);
                        Ki position = ComputePosition(graph, obstacles, placed, component, constraints, !fromSketch, groupSizes);
                        KM bounds = GetComponentBounds(graph, component);
                        // Offset from the bounds corner (k, F) to the computed position: k = 10
                        // with a position of L = 50 gives dx = 40. It is passed to HM.m for the
                        // component's nodes.
                        double dx = -(bounds.k - position.L);
                        double dy = -(bounds.F - position.t);
                        HM.m(graph, component.F(), dx, dy);
                        // Group placement always passes false here, while ordinary components pass
                        // b.
                        placer.f(this.b);
                        placer.a(maximalDuration == 2147483647L ? 2147483647L : maximalDuration - sf.F() + startTime);
                        placer.A(graph, nodeFilter, routableEdges, component, constraints, (KMl)placementResults.HG(component), positioningStrategySet);
                        for (sc nodes = component.F(); nodes.W; nodes.V())
                        {
                            placed.i(nodes.I, true);
                        }
                        // Later components treat the nodes of this component as obstacles.
                        obstacles.W((sr)component);
                    }
                    // Enclosing groups are resized only when fixedGroupResizing is set or
                    // placer.i() holds.
                    sH parent = grouping.L(component.P());
                    // Marked parents are resized by UpdateGroupSize and other parents by
                    // EnlargeGroup. The walk climbs only while the previous step reported a
                    // change, so an unchanged parent leaves every higher ancestor as it is.
                    if (fixedGroupResizing || placer.i())
                    {
                        if (parent != null)
                        {
                            bool changed;
                            if (partialGroups.C(parent))
                            {
                                changed = this.UpdateGroupSize(graph, parent, fromSketch, fixedContent);
                            }
                            else
                            {
                                changed = this.EnlargeGroup(parent, graph, placed);
                            }
                            // An ancestor is visited only after its child group reported a change.
                            sH ancestor = grouping.L(parent);
                            while (changed && ancestor != null)
                            {
                                if (partialGroups.C(ancestor))
                                {
                                    changed = this.UpdateGroupSize(graph, ancestor, fromSketch, fixedContent);
                                }
                                else
                                {
                                    changed = this.EnlargeGroup(ancestor, graph, placed);
                                }
                                ancestor = grouping.L(ancestor);
                            }
                        }
                    }
                    // Every unplaced node is passed to the hider. The cross-id edges of this
                    // component are routed with L and made routable, and hider.x() follows.
                    if (routeInterEdgesImmediately)
                    {
                        // A fresh hider per component, because the set of placed nodes differs
                        // each time.
                        iw hider = new iw(graph);
                        for (sc nodes = graph.S(); nodes.W; nodes.V())
                        {
                            sH node = nodes.I;
                            if (!placed.C(node))
                            {
                                hider.pH(node);
                            }
                        }
                        // An edge whose both ends lie in the component is seen twice here but only
                        // added when its ends carry different ids, so inner edges never enter the
                        // list.
                        se interEdges = new se();
                        for (sc nodes = component.F(); nodes.W; nodes.V())
                        {
                            sH node = nodes.I;
                            for (sK edges = node.K(); edges.W; edges.V())
                            {
                                Kz edge = edges.D;
                                if (componentIds.D(edge.F) != componentIds.D(edge.j))
                                {
                                    interEdges.Add(edge);
                                }
                            }
                        }
                        // L is not called when interEdges.h holds.
                        if (!((KY)interEdges).h)
                        {
                            L(graph, interEdges);
                            for (sK edges = interEdges.d(); edges.W; edges.V())
                            {
                                routableEdges.i(edges.D, true);
                            }
                        }
                        hider.x();
                    }
                }
            }
        }

        /// <summary>
        /// Tries mirror variants for every component and keeps the one with the smallest
        /// GetInterEdgeLength. Only a strictly smaller sum replaces the current best, so ties keep
        /// the earlier variant.
        /// </summary>
        private void MirrorComponents(sv graph)
        {
            for (int index = 0; index < bwb.Length; index++)
            {
                ss component = bwb[index];
                // choice 0 is the unmirrored component. Mirror keeps the bounds, so applying the
                // same direction twice restores the component, and the chains below rely on that.
                double best = GetInterEdgeLength(graph, component);
                sbyte choice = 0;
                Mirror(graph, component, true);
                double length = GetInterEdgeLength(graph, component);
                if (length < best)
                {
                    best = length;
                    choice = 1;
                }
                // With positioningStrategySet only horizontal mirroring is tried; the second
                // Mirror(true) restores the original before the switch.
                if (positioningStrategySet)
                {
                    Mirror(graph, component, true);
                }
                else
                {
                    Mirror(graph, component, false);
                    length = GetInterEdgeLength(graph, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 2;
                    }
                    Mirror(graph, component, true);
                    length = GetInterEdgeLength(graph, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 3;
                    }
                    Mirror(graph, component, false);
                }
                // Reapplies the winning chain to the restored component: 1 is horizontal, 2 is
                // horizontal then vertical, and 3 is horizontal, vertical, horizontal, which
                // equals vertical alone.
                switch (choice)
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
        /// Sum of HM.t(graph, source, target) over the component's interEdgesOfComponent list;
        /// MirrorComponents compares these sums.
        /// </summary>
        private double GetInterEdgeLength(sv graph, ss component)
        {
            double length = 0d;
            se edges = (se)interEdgesOfComponent.HG(component);
            for (sK cursor = edges.d(); cursor.W; cursor.V())
            {
                Kz edge = cursor.D;
                length += HM.t(graph, edge.F, edge.j);
            }
            return length;
        }

        /// <summary>
        /// Mirrors within the bounds. The component is moved so that corner (bounds.k, bounds.F)
        /// sits at the origin, coordinates and inner edge bends and ports are negated, and the
        /// mirrored bounds are moved back onto the old ones, so the component keeps its extent.
        /// </summary>
        private void Mirror(sv graph, ss component, bool horizontal)
        {
            // Only inner edges have their bends and end points transformed; interEdgesOfComponent
            // entries are left as they are.
            se innerEdges = (se)innerEdgesOfComponent.HG(component);
            KM bounds = HM.WW(graph, component.F());
            double dx = 0d - bounds.k;
            double dy = 0d - bounds.F;
            // The offset sends the corner (k, F) of the bounds to the origin, so negation keeps
            // the mirrored nodes next to it.
            HM.m(graph, component.F(), dx, dy);
            if (horizontal)
            {
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    // A node at x = 30 in the shifted frame goes to -30; the final shift then
                    // restores the corner (k, F).
                    graph.l(node, -graph.t(node), graph.B(node));
                }
                for (sK edges = innerEdges.d(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    sn path = graph.x(edge);
                    su points = new su();
                    for (Ka cursor = path.P(); cursor.W; cursor.V())
                    {
                        Ki point = cursor.k;
                        points.Add(new Ki(-point.w, point.u));
                    }
                    sn mirrored = new sn((sl)points);
                    graph.Q(edge, mirrored);
                    Ki sourcePoint = graph.tt(edge);
                    graph.o(edge, new Ki(-sourcePoint.w, sourcePoint.u));
                    Ki targetPoint = graph.ts(edge);
                    graph.v(edge, new Ki(-targetPoint.w, targetPoint.u));
                }
            }
            else
            {
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    graph.l(node, graph.t(node), -graph.B(node));
                }
                for (sK edges = innerEdges.d(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    sn path = graph.x(edge);
                    su points = new su();
                    for (Ka cursor = path.P(); cursor.W; cursor.V())
                    {
                        Ki point = cursor.k;
                        points.Add(new Ki(point.w, -point.u));
                    }
                    sn mirrored = new sn((sl)points);
                    graph.Q(edge, mirrored);
                    Ki sourcePoint = graph.tt(edge);
                    graph.o(edge, new Ki(sourcePoint.w, -sourcePoint.u));
                    Ki targetPoint = graph.ts(edge);
                    graph.v(edge, new Ki(targetPoint.w, -targetPoint.u));
                }
            }
            // Mirrored bounds are measured again, and the difference of their corners gives the
            // return shift.
            KM mirroredBounds = HM.WW(graph, component.F());
            dx = bounds.k - mirroredBounds.k;
            dy = bounds.F - mirroredBounds.F;
            HM.m(graph, component.F(), dx, dy);
        }

        /// <summary>
        /// Marks every group that has a T node or an already marked node among its direct children.
        /// </summary>
        private void MarkGroupsWithFixedContent(si marked)
        {
            si fixedNodes = cJ.h();
            for (sc nodes = T.F(); nodes.W; nodes.V())
            {
                fixedNodes.i(nodes.I, true);
            }
            ss all = grouping.A(grouping.G);
            all.D();
            for (sc cursor = all.F(); cursor.W; cursor.V())
            {
                sH node = cursor.I;
                if (grouping.t(node))
                {
                    for (sc children = grouping.N(node).F(); children.W; children.V())
                    {
                        sH child = children.I;
                        // A group is marked only through children handled earlier in this single
                        // pass, so upward propagation depends on the order of
                        // grouping.A(grouping.G) after D().
                        if (fixedNodes.C(child) || marked.C(child))
                        {
                            marked.i(node, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an acyclic graph whose order decides which components OrderComponents may release
        /// first. nodeMap maps groups to their outer node and component first nodes to their node,
        /// and orderedNodes collects the nodes that ComponentQueue sorts topologically.
        /// </summary>
        private zaldaNia.jalsaTro.Algorithms.Graph CreateConstraintGraph(sv graph, si nodeMap, ss orderedNodes)
        {
            zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
            si innerNodes = cJ.h();
            bwf = new ss();
            for (sc nodes = graph.S(); nodes.W; nodes.V())
            {
                sH node = nodes.I;
                // Every group gets an inner node, and non-partial groups also enter orderedNodes
                // and bwf with their outer node.
                if (grouping.t(node))
                {
                    sH outer = constraints.q();
                    nodeMap.V(node, outer);
                    // Marked groups still get an outer node in nodeMap, because their components
                    // point to them and from them.
                    if (!partialGroups.C(node))
                    {
                        orderedNodes.Add(outer);
                        bwf.Add(node);
                    }
                    sH inner = constraints.q();
                    orderedNodes.Add(inner);
                    innerNodes.V(node, inner);
                }
            }
            // The root gets outer and inner nodes too, standing in for components without a
            // parent.
            sH rootOuter = constraints.q();
            orderedNodes.Add(rootOuter);
            sH rootInner = constraints.q();
            orderedNodes.Add(rootInner);
            // Edge from the parent's outer node (or the root outer node) to each component's node;
            // first nodes outside the groups get a fresh constraint node here.
            for (int index = 0; index < bwb.Length; index++)
            {
                ss component = bwb[index];
                sH first = component.P();
                sH parent = grouping.L(first);
                sH source = parent != null ? (sH)nodeMap.D(parent) : rootOuter;
                sH target;
                if (!grouping.t(first))
                {
                    target = constraints.q();
                    nodeMap.V(first, target);
                }
                else
                {
                    target = (sH)nodeMap.D(first);
                }
                // The component edges make each component follow its parent's outer node in the
                // order.
                constraints.c(source, target);
            }
            // With group resizing, each non-partial group points to its nearest non-partial
            // ancestor's node, or to the root outer node. Components inside it, and inside the
            // marked groups nested in it, point to that ancestor as well.
            if (fixedGroupResizing || placer.i())
            {
                for (sc groups = bwf.F(); groups.W; groups.V())
                {
                    sH group = groups.I;
                    sH groupNode = (sH)nodeMap.D(group);
                    sH parent = grouping.L(group);
                    while (parent != null && partialGroups.C(parent))
                    {
                        parent = grouping.L(parent);
                    }
                    sH parentNode = parent != null ? (sH)nodeMap.D(parent) : rootOuter;
                    constraints.c(groupNode, parentNode);
                    // pending is the list stored in componentsOfGroup for this group; the nested
                    // lists of marked groups are added to it as they are met.
                    KY pending = (KY)componentsOfGroup.D(group);
                    if (pending != null)
                    {
                        while (!pending.h)
                        {
                            ss component = (ss)pending.m();
                            sH first = component.P();
                            sH firstNode = (sH)nodeMap.D(first);
                            constraints.c(firstNode, parentNode);
                            // Only marked groups with their own components extend the walk.
                            if (partialGroups.C(first) && componentsOfGroup.D(first) != null)
                            {
                                pending.W((sr)(KY)componentsOfGroup.D(first));
                            }
                        }
                    }
                }
            }
            // Groups that hold T content, directly or through marked children, reverse their edge
            // to the parent's inner node.
            si marked = cJ.h();
            MarkGroupsWithFixedContent(marked);
            for (int index = 0; index < bwb.Length; index++)
            {
                ss component = bwb[index];
                sH first = component.P();
                sH firstNode = (sH)nodeMap.D(first);
                sH parent = grouping.L(first);
                sH parentInner = parent != null ? (sH)innerNodes.D(parent) : rootInner;
                // Unmarked first nodes come after the parent's inner node, and marked ones come
                // before it.
                if (!marked.C(first))
                {
                    constraints.c(parentInner, firstNode);
                }
                else
                {
                    constraints.c(firstNode, parentInner);
                }
            }
            // BH.M tests the constraint graph; a positive result aborts the layout with an
            // exception.
            if (BH.M(constraints))
            {
                throw new System.Exception("constraint graph is cyclic!");
            }
            return constraints;
        }

        /// <summary>
        /// Queues each component's first node with a priority and repeatedly takes pi(). Each time
        /// a component is taken, queued components touching it gain its node as a neighbour and the
        /// edge as a fixed edge, and their priority is recomputed. Components next to ones already
        /// ordered therefore tend to come next.
        /// </summary>
        private void OrderComponents(sv graph)
        {
            si nodeMap = cJ.h();
            ss orderedNodes = new ss();
            zaldaNia.jalsaTro.Algorithms.Graph constraints = CreateConstraintGraph(graph, nodeMap, orderedNodes);
            ComponentQueue queue = new ComponentQueue(graph, constraints, nodeMap, orderedNodes);
            // ordered has one slot per component; each pi() result fills the next slot.
            int count = bwb.Length;
            for (int index = 0; index < count; index++)
            {
                ss component = bwb[index];
                string id = (string)componentIds.D(component.P());
                ss neighbors = (ss)fixedNeighborsById.HG(id);
                int priority = ComputePriority(component.P(), graph, neighbors);
                queue.Hb(component.P(), priority);
            }
            su placedIds = new su();
            ss[] ordered = new ss[count];
            int next = 0;
            // Runs until the queue is empty; ComponentQueue.Min throws if no queued component is
            // free to be taken.
            while (!queue.Empty)
            {
                sH first = queue.pi();
                ss component = (ss)componentOfNode.HG(first);
                ordered[next] = component;
                next++;
                string id = (string)componentIds.D(first);
                placedIds.Add(id);
                for (sc nodes = component.F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    for (sK edges = node.K(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        sH opposite = edge.g(node);
                        string oppositeId = (string)componentIds.D(opposite);
                        ss oppositeComponent = (ss)componentOfNode.HG(opposite);
                        // Skips far ends outside components, components already taken, and
                        // components not in the queue.
                        if (!se.k<string, string>(oppositeId, RemainId, 990, 942)
                            && !placedIds.Contains(oppositeId)
                            && queue.pm(oppositeComponent.P()))
                        {
                            ss neighbors = (ss)fixedNeighborsById.HG(oppositeId);
                            neighbors.Add(node);
                            se fixedEdges = (se)fixedEdgesById.HG(oppositeId);
                            fixedEdges.Add(edge);
                            int priority = ComputePriority(oppositeComponent.P(), graph, neighbors);
                            queue.HV(oppositeComponent.P(), priority);
                        }
                    }
                }
            }
            // Placement follows this order from here on.
            bwb = ordered;
        }

        /// <summary>
        /// Lower values are taken first. Without an estimator the weight is 1, so graph.M = 50 and
        /// 3 neighbours give 47; with K(first) = 1 the weight is 3, giving 150 - 3 = 147.
        /// </summary>
        private int ComputePriority(sH first, sv graph, ss neighbors)
        {
            int weight;
            if (positionEstimator != null)
            {
                weight = positionEstimator.K(first) + 2;
            }
            else
            {
                weight = 1;
            }
            // The weight term outweighs the neighbour count whenever the count stays below
            // graph.M.
            return weight * graph.M - neighbors.W;
        }

        /// <summary>
        /// Moves (x, y) onto the area shrunk by half the component's size on each side, leaving
        /// points inside unchanged.
        /// </summary>
        private Ki ClampToBounds(double x, double y, KM componentBounds, KT area)
        {
            // Area (0, 0, 100, 100) and a 20×10 component give an inner rectangle of (10, 5, 80,
            // 90).
            KT inner = new KT(area.J + componentBounds.Q / 2d, area.R + componentBounds.p / 2d, ((KQ)area).J - componentBounds.Q, ((KQ)area).R - componentBounds.p);
            double left = inner.J;
            double top = inner.R;
            double width = ((KQ)inner).J;
            double height = ((KQ)inner).R;
            // The point (-5, 200) lies left of and below that rectangle and becomes (10, 95); a
            // point inside passes through unchanged.
            if (!inner.O(x, y))
            {
                if (x <= left)
                {
                    if (y <= top)
                    {
                        x = left;
                        y = top;
                    }
                    else if (y <= top + height)
                    {
                        x = left;
                    }
                    else if (y > top + height)
                    {
                        x = left;
                        y = top + height;
                    }
                }
                else if (x <= left + width)
                {
                    if (y <= top)
                    {
                        y = top;
                    }
                    else if (y <= top + height)
                    {
                    }
                    else if (y > top + height)
                    {
                        y = top + height;
                    }
                }
                else if (x > left + width)
                {
                    if (y <= top)
                    {
                        x = left + width;
                        y = top;
                    }
                    else if (y <= top + height)
                    {
                        x = left + width;
                    }
                    else if (y > top + height)
                    {
                        x = left + width;
                        y = top + height;
                    }
                }
            }
            return new Ki(x, y);
        }

        /// <summary>
        /// nv.r splits the graph into layers relative to the component. Layer 0 is skipped, and the
        /// first later layer that adds a placed node ends the search, so every node returned comes
        /// from one layer.
        /// </summary>
        private static ss FindNearestPlacedNodes(sv graph, ss component, si placed)
        {
            ss result = new ss();
            ss[] layers = nv.r((zaldaNia.jalsaTro.Algorithms.Graph)graph, component);
            // The loop also stops when the layers run out, leaving the result empty.
            for (int layer = 1; layer < layers.Length && result.h; layer++)
            {
                for (sc nodes = layers[layer].F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    if (placed.C(node))
                    {
                        result.Add(node);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the iB.mr candidates for the source end or iB.ms for the target end; null when
        /// there is no provider or no list for the edge.
        /// </summary>
        private static iB GetBestPortCandidate(Kz edge, bool atSource, sv graph)
        {
            // The first candidate starts as best, and any later one with a strictly lower cost C
            // replaces it.
            Kg candidates = atSource ? graph.Hj(iB.mr) : graph.Hj(iB.ms);
            if (candidates == null)
            {
                return null;
            }
            sr list = (sr)candidates.D(edge);
            if (list == null || list.h)
            {
                return null;
            }
            sB cursor = list.H();
            iB best = (iB)cursor.Y();
            double bestCost = best.C;
            // On equal cost, a candidate with O false beats one with O true, and one with d(iT.H)
            // beats one without.
            while (cursor.g)
            {
                iB candidate = (iB)cursor.Y();
                double cost = candidate.C;
                if (cost < bestCost
                    || (cost == bestCost
                        && ((best.O && !candidate.O) || (!best.d(iT.H) && candidate.d(iT.H)))))
                {
                    best = candidate;
                    bestCost = cost;
                }
            }
            // A winner with d(iT.H) and without O is dropped, and GetPortLocation then falls back
            // to the node's graph.L value.
            if (!best.d(iT.H) || best.O)
            {
                return best;
            }
            return null;
        }

        /// <summary>
        /// Point on the node used as the edge's end when averaging directions. An Hv constraint on
        /// the edge comes first, the best port candidate second, and the node's graph.L value last.
        /// </summary>
        private static Ki GetPortLocation(Kz edge, bool atSource, sv graph)
        {
            sH node = atSource ? edge.F : edge.j;
            // Hv.L serves the source end and Hv.x the target end.
            Hv constraint = atSource ? Hv.L(graph, edge) : Hv.x(graph, edge);
            if (constraint != null)
            {
                // E reads the edge's current end point through tD or ti.
                if (constraint.E)
                {
                    return atSource ? graph.tD(edge) : graph.ti(edge);
                }
                // Side flags give side midpoints: for bounds (0, 0, 40, 20), y yields (20, 0), T
                // (20, 20), q (0, 10) and c (40, 10).
                if (!constraint.n)
                {
                    KT bounds = graph.F(node);
                    if (constraint.y)
                    {
                        return new Ki(bounds.J + ((KQ)bounds).J * 0.5, bounds.R);
                    }
                    if (constraint.T)
                    {
                        return new Ki(bounds.J + ((KQ)bounds).J * 0.5, bounds.R + ((KQ)bounds).R);
                    }
                    if (constraint.q)
                    {
                        return new Ki(bounds.J, bounds.R + ((KQ)bounds).R * 0.5);
                    }
                    if (constraint.c)
                    {
                        return new Ki(bounds.J + ((KQ)bounds).J, bounds.R + ((KQ)bounds).R * 0.5);
                    }
                }
            }
            // Reached when no constraint exists or the constraint sets none of the handled flags.
            iB candidate = GetBestPortCandidate(edge, atSource, graph);
            if (candidate == null)
            {
                return graph.L(node);
            }
            // O gives the candidate's d and f offsets added to the node's graph.L value.
            if (candidate.O)
            {
                Ki center = graph.L(node);
                return new Ki(center.w + candidate.d, center.u + candidate.f);
            }
            if (candidate.d(iT.H))
            {
                return graph.L(node);
            }
            KT nodeBounds = graph.F(node);
            if (candidate.F == iT.l)
            {
                return new Ki(nodeBounds.J + ((KQ)nodeBounds).J * 0.5, nodeBounds.R);
            }
            if (candidate.F == iT.M)
            {
                return new Ki(nodeBounds.J + ((KQ)nodeBounds).J * 0.5, nodeBounds.R + ((KQ)nodeBounds).R);
            }
            if (candidate.F == iT.C)
            {
                return new Ki(nodeBounds.J, nodeBounds.R + ((KQ)nodeBounds).R * 0.5);
            }
            if (candidate.F == iT.J)
            {
                return new Ki(nodeBounds.J + ((KQ)nodeBounds).J, nodeBounds.R + ((KQ)nodeBounds).R * 0.5);
            }
            return graph.L(node);
        }

        /// <summary>
        /// For every edge, the offset from the component's end to the other end is added to center,
        /// and the sums are averaged. With center (0, 0) and one edge from a component port at (10,
        /// 0) to a fixed port at (110, 50), the result is (100, 50).
        /// </summary>
        private Ki GetBarycenterFromEdges(ss component, se edges, Ki center, sv graph)
        {
            string id = (string)componentIds.D(component.P());
            double x = 0d;
            double y = 0d;
            for (sK cursor = edges.d(); cursor.W; cursor.V())
            {
                Kz edge = cursor.D;
                Ki sourcePoint = GetPortLocation(edge, true, graph);
                Ki targetPoint = GetPortLocation(edge, false, graph);
                // The edge counts as outgoing when its source carries the component's id, which
                // flips the offset so that it always points away from the component.
                bool outgoing = Ke.v<object, object>(id, componentIds.D(edge.F), 82, 125);
                double dx = outgoing ? targetPoint.L - sourcePoint.L : sourcePoint.L - targetPoint.L;
                double dy = outgoing ? targetPoint.t - sourcePoint.t : sourcePoint.t - targetPoint.t;
                x += center.w + dx;
                y += center.u + dy;
            }
            int count = edges.W;
            // Divides by the number of edges; ComputePosition reaches this only when the component
            // has neighbours.
            return new Ki(x / count, y / count);
        }

        /// <summary>
        /// Picks a target for the component corner (k, F), clamps it to the allowed area,
        /// optionally refines it through KMB or KMr candidate searches, and records it as
        /// lastPosition.
        /// </summary>
        private Ki ComputePosition(sv graph, ss obstacles, si placed, ss component, KMn constraints, bool useNeighbors, si sizes)
        {
            string id = (string)componentIds.D(component.P());
            ss neighbors = (ss)fixedNeighborsById.HG(id);
            KM bounds = GetComponentBounds(graph, component);
            Ki center = new Ki(bounds.k, bounds.F);
            double x = 0d;
            double y = 0d;
            // From the sketch: the current corner stays as the target.
            if (!useNeighbors)
            {
                x = bounds.k;
                y = bounds.F;
            }
            else if (neighbors.W > 0)
            {
                // A group component targets the mean of its neighbours' centers, and other
                // components target the barycenter of their fixed edges.
                bool isGroup = partialGroups.C(component.P());
                if (isGroup)
                {
                    for (sc nodes = neighbors.F(); nodes.W; nodes.V())
                    {
                        sH node = nodes.I;
                        x += graph.t(node);
                        y += graph.B(node);
                    }
                    x /= neighbors.W;
                    y /= neighbors.W;
                }
                else
                {
                    se fixedEdges = (se)fixedEdgesById.HG(id);
                    Ki barycenter = GetBarycenterFromEdges(component, fixedEdges, center, graph);
                    x = barycenter.w;
                    y = barycenter.u;
                }
            }
            else
            {
                // Without neighbours: the mean position of the nearest placed nodes, else
                // lastPosition, else (0, 0).
                ss nearest = FindNearestPlacedNodes(graph, component, placed);
                if (!nearest.h)
                {
                    for (sc nodes = nearest.F(); nodes.W; nodes.V())
                    {
                        sH node = nodes.I;
                        x += graph.t(node);
                        y += graph.B(node);
                    }
                    x /= nearest.W;
                    y /= nearest.W;
                }
                else
                {
                    x = lastPosition != null ? lastPosition.L : 0d;
                    y = lastPosition != null ? lastPosition.t : 0d;
                }
            }
            // With an allowed area, the target is pulled inside it by ClampToBounds.
            if (constraints != null && constraints.cle != null)
            {
                Ki clamped = ClampToBounds(x, y, bounds, constraints.cle);
                x = clamped.w;
                y = clamped.u;
            }
            // The KMB search receives the clamped target, obstacles and sizes. Its first candidate
            // replaces only y, which is clamped again to the area's vertical range.
            if (positioningStrategySet)
            {
                KMB finder = new KMB();
                finder.a(placementDistance);
                KMl candidates = finder.y(graph, component, obstacles, placed, interEdgesOfComponent, new Ki(x, y), this.b, constraints, partialGroups, sizes);
                placementResults.D(component, candidates);
                if (candidates.W > 0)
                {
                    Kr best = (Kr)((sr)candidates).H().Y();
                    if (best != null)
                    {
                        y = best.y.u;
                        if (constraints != null && constraints.cle != null)
                        {
                            // Area S = 0, f = 200 and component height p = 40 limit y to the range
                            // from 20 to 180.
                            double minY = constraints.cle.S + bounds.p / 2d;
                            double maxY = constraints.cle.S + constraints.cle.f - bounds.p / 2d;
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
            else if (this.b)
            {
                // With b set, candidates come from KMr and are stored for the placer, while the
                // target itself stays unchanged.
                KMr finder = new KMr();
                Ki target = new Ki(x, y);
                KMB.Obb area;
                if (constraints != null && constraints.cle != null)
                {
                    area = new KMB.Obb(constraints.cle.J, constraints.cle.R, ((KQ)constraints.cle).J, ((KQ)constraints.cle).R, target);
                }
                else
                {
                    // Without an area, a fixed square from -10000 to 20000 on both axes is used.
                    area = new KMB.Obb(-10000d, -10000d, 30000d, 30000d, target);
                }
                KMl candidates = finder.L(graph, obstacles, component, area, target, false);
                placementResults.D(component, candidates);
            }
            // Each result becomes the fallback for the next component without neighbours.
            lastPosition = new Ki(x, y);
            return lastPosition;
        }

        /// <summary>
        /// Returns 0 when the vertical ranges of the two nodes overlap; RouteOrthogonal compares
        /// the result with a minimum distance.
        /// </summary>
        private static double GetVerticalDistance(Kz edge, sv graph)
        {
            KT sourceBounds = graph.F(edge.F);
            KT targetBounds = graph.F(edge.j);
            if (sourceBounds.R + ((KQ)sourceBounds).R < targetBounds.R)
            {
                return targetBounds.R - sourceBounds.R + ((KQ)sourceBounds).R;
            }
            if (targetBounds.R + ((KQ)targetBounds).R < sourceBounds.R)
            {
                return sourceBounds.R - targetBounds.R + ((KQ)targetBounds).R;
            }
            return 0d;
        }

        /// <summary>
        /// Overridable hook for edges that cross component ids, both the final bvz routing and the
        /// per-component immediate routing; the default goes through RouteEdges.
        /// </summary>
        protected virtual void L(sv graph, se edges)
        {
            RouteEdges(graph, edges.d());
        }

        /// <summary>
        /// Overridable hook for the bwa edges routed before the components are laid out; the
        /// default goes through RouteEdges.
        /// </summary>
        protected virtual void N(sv graph, se edges)
        {
            RouteEdges(graph, edges.d());
        }

        /// <summary>
        /// Marks the given edges in a map from graph.Jq() and registers it under O, where the fX
        /// and Opp routers look for their selection. It then runs the router that matches the
        /// current settings.
        /// </summary>
        private void RouteEdges(sv graph, sK edges)
        {
            sp selection = graph.Jq();
            while (edges.W)
            {
                selection.i(edges.D, true);
                edges.V();
            }
            // Any provider already registered under O is kept and put back after routing.
            object key = O;
            Kg oldProvider = graph.Hj(key);
            graph.S(key, (Kg)selection);
            // A router set through V takes precedence over edgeRoutingStrategy.
            if (customEdgeRouter)
            {
                RouteWithCustomRouter(graph);
            }
            else if (edgeRoutingStrategy == 0 || edgeRoutingStrategy == 4)
            {
                RouteOrthogonal(graph, selection);
            }
            else if (edgeRoutingStrategy == 1)
            {
                RouteStraightLine(graph);
            }
            else if (edgeRoutingStrategy == 2)
            {
                PR(graph, selection);
            }
            else if (edgeRoutingStrategy == 3)
            {
                RouteSelectedEdges(graph, selection);
            }
            // The temporary registration goes through graph.Op, the old provider is put back, and
            // the selection map goes to graph.Of.
            graph.Op(key);
            if (oldProvider != null)
            {
                graph.S(key, oldProvider);
            }
            graph.Of(selection);
        }

        private static bool IsMostlyOctilinear(sv graph, Kg edgeFilter)
        {
            int edgeCount = 0;
            int octilinearCount = 0;
            int straightCount = 0;
            for (sK edges = graph.A(); edges.W; edges.V())
            {
                Kz edge = edges.D;
                if (edgeFilter == null || edgeFilter.C(edge))
                {
                    edgeCount++;
                    sn path = graph.y(edge);
                    if (path.y() == 2)
                    {
                        straightCount++;
                    }
                    bool octilinear = true;
                    for (Kl segments = path.x(); segments.W; segments.V())
                    {
                        Kr segment = segments.E;
                        double dx = KlY.W(segment.C, 598, 568);
                        double dy = KlY.W(segment.M, 771, 877);
                        if (dx > 0.001 && dy > 0.001 && KlY.W(dx - dy, 962, 940) > 0.001)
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
        /// Runs the fX router. With positioningStrategySet it first registers temporary port
        /// providers for selected edges whose ends are vertically far enough apart, and afterwards
        /// puts back the providers it replaced.
        /// </summary>
        private void RouteOrthogonal(sv graph, sp selection)
        {
            Sa(edgeRouter);
            Kg oldSourcePorts = graph.Hj(wK.m);
            Kg oldTargetPorts = graph.Hj(wK.h);
            // Without a positioning strategy, the existing providers under wK.m and wK.h are used
            // unchanged.
            if (positioningStrategySet)
            {
                si sourcePorts = cJ.h();
                si targetPorts = cJ.h();
                graph.S(wK.m, (Kg)sourcePorts);
                graph.S(wK.h, (Kg)targetPorts);
                for (sK edges = graph.A(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    // The minimum is A + V + 5 from the router's G settings; with A = 10 and V =
                    // 10, ends must be at least 25 apart.
                    fY distances = ((fX)edgeRouter).G;
                    double minimum = distances.A + distances.V + 5d;
                    if (selection.C(edge) && GetVerticalDistance(edge, graph) >= minimum)
                    {
                        // The end with the smaller graph.B value gets Hv.K(Hg.U), and the other
                        // end gets Hv.K(Hg.h).
                        if (graph.B(edge.F) < graph.B(edge.j))
                        {
                            sourcePorts.V(edge, Hv.K(Hg.U));
                            targetPorts.V(edge, Hv.K(Hg.h));
                        }
                        else
                        {
                            sourcePorts.V(edge, Hv.K(Hg.h));
                            targetPorts.V(edge, Hv.K(Hg.U));
                        }
                    }
                }
            }
            ((fX)edgeRouter).k = HY.L;
            // Before this call, the router's k is set to HY.L.
            edgeRouter.Hf(graph);
            // Providers are restored only in the branch that replaced them.
            if (positioningStrategySet)
            {
                graph.Op(wK.m);
                if (oldSourcePorts != null)
                {
                    graph.S(wK.m, oldSourcePorts);
                }
                graph.Op(wK.h);
                if (oldTargetPorts != null)
                {
                    graph.S(wK.h, oldTargetPorts);
                }
            }
        }

        private void RouteWithCustomRouter(sv graph)
        {
            Sa(edgeRouter);
            edgeRouter.Hf(graph);
        }

        private void RouteStraightLine(sv graph)
        {
            Sa(edgeRouter);
            edgeRouter.Hf(graph);
        }

        /// <summary>
        /// The wa router reads its selection under wa.aem, so the selection is registered there for
        /// the call and any previous provider is put back.
        /// </summary>
        private void RouteSelectedEdges(sv graph, Kg selection)
        {
            Kg oldSelection = graph.Hj(wa.aem);
            graph.S(wa.aem, selection);
            Sa(edgeRouter);
            edgeRouter.Hf(graph);
            graph.Op(wa.aem);
            if (oldSelection != null)
            {
                graph.S(wa.aem, oldSelection);
            }
        }

        private KM GetComponentBounds(sv graph, ss component)
        {
            return HM.WW(graph, component.F());
        }

        /// <summary>
        /// Edges whose two ends both have a wu.J value that Ke.v does not match go to the hider;
        /// with no provider, or a missing value at either end, nothing is passed.
        /// </summary>
        private void HideEdgesWithDifferentIds(sv graph, iw hider)
        {
            Kg ids = graph.Hj(wu.J);
            if (ids != null)
            {
                for (sK edges = graph.A(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    YY sourceId = (YY)ids.D(edge.F);
                    YY targetId = (YY)ids.D(edge.j);
                    // A null id at either end keeps the edge.
                    if (sourceId != null && targetId != null && !Ke.v<object, object>(sourceId, targetId, 599, 632))
                    {
                        hider.pH(edge);
                    }
                }
            }
        }

        /// <summary>
        /// For every node accepted by grouping.t, the edges listed by grouping.v and grouping.h and
        /// the node's own K() edges go to the hider when their y is non-null.
        /// </summary>
        private void HideMarkedEdges(sv graph, iw hider)
        {
            for (sc nodes = graph.S(); nodes.W; nodes.V())
            {
                sH node = nodes.I;
                if (grouping.t(node))
                {
                    for (sK edges = grouping.v(node).d(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        // Edges with a null y stay.
                        if (edge.y != null)
                        {
                            hider.pH(edge);
                        }
                    }
                    for (sK edges = grouping.h(node).d(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        if (edge.y != null)
                        {
                            hider.pH(edge);
                        }
                    }
                    for (sK edges = node.K(); edges.W; edges.V())
                    {
                        Kz edge = edges.D;
                        if (edge.y != null)
                        {
                            hider.pH(edge);
                        }
                    }
                }
            }
        }

        private void RestoreAnchorPosition(sv graph, Ki oldPosition)
        {
            if (anchorNode != null && oldPosition != null)
            {
                Ki position = graph.L(anchorNode);
                if (position.w != oldPosition.w || position.u != oldPosition.u)
                {
                    double dx = -(position.w - oldPosition.w);
                    double dy = -(position.u - oldPosition.u);
                    HM.m(graph, graph.S(), dx, dy);
                }
            }
        }

        /// <summary>
        /// Groups the given nodes by the index Bf.d assigns to the whole graph, renumbered densely.
        /// Sorted indices 4, 4, 9 become 0, 0, 1 and give two lists.
        /// </summary>
        private static ss[] SplitIntoComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, ss nodes)
        {
            // Null or empty input gives an empty array, so AssignComponents then forms no
            // component.
            if (nodes == null || nodes.h)
            {
                return new ss[0];
            }
            // The map from graph.Jh() is passed to graph.OJ before returning.
            si componentIndex = graph.Jh();
            Bf.d(graph, componentIndex, false, 1, graph.J, null);
            sH[] sorted = nodes.x();
            iK.h((System.Array)sorted, Kd.L(componentIndex));
            // Each change of index between neighbours in sorted opens a new list; the running
            // count is written back as the node's index.
            int current = componentIndex.U(sorted[0]);
            int count = 0;
            for (int index = 0; index < sorted.Length; index++)
            {
                sH node = sorted[index];
                int nodeIndex = componentIndex.U(node);
                if (nodeIndex != current)
                {
                    current = nodeIndex;
                    count++;
                }
                componentIndex.T(node, count);
            }
            // count + 1 lists, because count holds the last dense index.
            ss[] result = new ss[count + 1];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = new ss();
            }
            for (int index = 0; index < sorted.Length; index++)
            {
                sH node = sorted[index];
                result[componentIndex.U(node)].Add(node);
            }
            graph.OJ(componentIndex);
            return result;
        }

        private sealed class NonIncidentEdgeFilter : cY
        {
            private readonly Kg excludedNodes;
            private readonly Kg excludedEdges;

            public NonIncidentEdgeFilter(Kg excludedNodes, Kg excludedEdges)
            {
                this.excludedNodes = excludedNodes;
                this.excludedEdges = excludedEdges;
            }

            public override bool C(object item)
            {
                Kz edge = (Kz)item;
                if (excludedNodes != null)
                {
                    if (excludedNodes.C(edge.F))
                    {
                        return false;
                    }
                    if (excludedNodes.C(edge.j))
                    {
                        return false;
                    }
                }
                if (excludedEdges != null && excludedEdges.C(edge))
                {
                    return false;
                }
                return true;
            }
        }

        private sealed class LayoutStageAdapter : wM
        {
            private readonly Ksu owner;

            public LayoutStageAdapter(Ksu owner, Ksu core) : base((Hc)core)
            {
                this.owner = owner;
            }

            protected internal override void pX(sv graph)
            {
                owner.av(graph);
            }
        }

        /// <summary>
        /// Key for assignment strategy 3: two keys are equal when their parents and their ids are
        /// each equal or each null.
        /// </summary>
        private sealed class NodeKey
        {
            private readonly object parent;
            private readonly object id;
            private readonly Ksu owner;

            internal NodeKey(Ksu owner, object parent, object id)
            {
                this.owner = owner;
                this.parent = parent;
                this.id = id;
            }

            public override bool Equals(object other)
            {
                if (this == other)
                {
                    return true;
                }
                if (other == null)
                {
                    return false;
                }
                if ((object)JH.K<object>(this, 471, 'Ǥ') != (object)lM.Kp.w<object>(other, 'ʝ', 734))
                {
                    return false;
                }
                NodeKey key = (NodeKey)other;
                // Ids are compared through Ke.v; a null id equals only another null id.
                bool idDiffers = id != null ? !Ke.v<object, object>(id, key.id, 162, 141) : key.id != null;
                if (idDiffers)
                {
                    return false;
                }
                bool parentDiffers = parent != null ? !Ke.v<object, object>(parent, key.parent, 642, 685) : key.parent != null;
                if (parentDiffers)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Combines both parts as 31 × hash(parent) + hash(id); a null parent and a null id
            /// give 0.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = parent != null ? Qf.aO.J<object>(parent, 505, 451) : 0;
                hash = 31 * hash + (id != null ? Qf.aO.J<object>(id, 361, 339) : 0);
                return hash;
            }
        }

        /// <summary>
        /// Accepts what the base filter accepts, minus every node that grouping.A(group) lists at
        /// construction.
        /// </summary>
        internal sealed class ExcludeDescendantsFilter : cY
        {
            private si descendants;
            private Kg baseFilter;
            private readonly Ksu owner;

            internal ExcludeDescendantsFilter(Ksu owner, sH group, Kg baseFilter)
            {
                this.owner = owner;
                this.baseFilter = baseFilter;
                descendants = cJ.h();
                for (sc nodes = owner.grouping.A(group).F(); nodes.W; nodes.V())
                {
                    sH node = nodes.I;
                    descendants.i(node, true);
                }
            }

            public override bool C(object item)
            {
                // The descendant set is fixed at construction, while the base filter stays live.
                return baseFilter.C(item) && !descendants.C(item);
            }
        }

        /// <summary>
        /// Accepts nodes present in the given map for which grouping.t is false.
        /// </summary>
        private sealed class NonGroupFilter : cY
        {
            private readonly si nodes;
            private readonly Ksu owner;

            public NonGroupFilter(Ksu owner, si nodes)
            {
                this.owner = owner;
                this.nodes = nodes;
            }

            public override bool C(object item)
            {
                // The map is the caller's live placed map, so nodes placed later are accepted
                // without building a new filter.
                return nodes.C(item) && !owner.grouping.t((sH)item);
            }
        }

        /// <summary>
        /// Orders constraint nodes by the rank Yc.w assigns, read at each node's X. Construction
        /// throws for a graph that BH.M flags.
        /// </summary>
        internal sealed class TopologicalComparator : System.Collections.IComparer
        {
            internal int[] order;

            internal TopologicalComparator(zaldaNia.jalsaTro.Algorithms.Graph graph)
            {
                if (BH.M(graph))
                {
                    throw new System.Exception("Found cycle in constraint graph!");
                }
                // order has graph.l entries and is indexed by the node's X.
                order = new int[graph.l];
                Yc.w(graph, order);
            }

            public int Compare(object first, object second)
            {
                sH firstNode = (sH)first;
                sH secondNode = (sH)second;
                // Kd.y compares the two ranks.
                return Kd.y(order[firstNode.X], order[secondNode.X]);
            }
        }

        internal sealed partial class ComponentQueue : Ys
        {
            /// <summary>
            /// The layout graph gives candidate sizes for tie-breaking, and the constraint graph
            /// decides which candidates are free.
            /// </summary>
            private sv layoutGraph;
            private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
            /// <summary>
            /// First node to priority. Hb sets it, HV changes it and pD reads it; lower values win
            /// in Min.
            /// </summary>
            private si priorities;
            private si constraintNodes;

            internal ComponentQueue(sv layoutGraph, zaldaNia.jalsaTro.Algorithms.Graph constraintGraph, si constraintNodes, ss orderedNodes)
            {
                this.layoutGraph = layoutGraph;
                this.constraintGraph = constraintGraph;
                this.constraintNodes = constraintNodes;
                l = new ss();
                priorities = cJ.h();
                bxj = orderedNodes;
                // Sorts the shared orderedNodes list, which bxj points to, topologically before
                // any query.
                orderedNodes.V(new TopologicalComparator(constraintGraph));
            }

            public bool Empty
            {
                get
                {
                    return l.h;
                }
            }

            /// <summary>
            /// Tells OrderComponents whether a component is still waiting.
            /// </summary>
            public bool pm(sH node)
            {
                return l.Contains(node);
            }

            public void Hb(sH node, int priority)
            {
                l.Add(node);
                priorities.T(node, priority);
            }

            public sH Min
            {
                get
                {
                    if (Empty)
                    {
                        return null;
                    }
                    // The removal happens on every query, so nodes become free once the nodes
                    // before them are gone.
                    for (sc nodes = bxj.F(); nodes.W; nodes.V())
                    {
                        sH node = nodes.I;
                        if (node.I == 0)
                        {
                            bxj.RemoveAt(nodes);
                            constraintGraph.q(node);
                        }
                    }
                    int bestPriority = int.MaxValue;
                    sH best = null;
                    double bestArea = 0d;
                    // Candidates with priorities 5 and 5 and areas 100 and 300 yield the one with
                    // area 300.
                    for (sc candidates = l.F(); candidates.W; candidates.V())
                    {
                        sH candidate = candidates.I;
                        double area = layoutGraph.r(candidate) * layoutGraph.c(candidate);
                        int priority = pD(candidate);
                        sH constraintNode = (sH)constraintNodes.D(candidate);
                        if (constraintNode != null && constraintNode.I != 0)
                        {
                            continue;
                        }
                        if (bestPriority > priority || (bestPriority == priority && area > bestArea))
                        {
                            bestPriority = priority;
                            best = candidate;
                            bestArea = area;
                        }
                    }
                    if (best != null)
                    {
                        return best;
                    }
                    // Thrown when every queued component is blocked by its constraints.
                    throw new System.Exception("Found no valid element!");
                }
            }

            /// <summary>
            /// Removes the chosen node from the queue and passes its constraint node to
            /// constraintGraph.q.
            /// </summary>
            public sH pi()
            {
                sH node = Min;
                l.Remove((object)node);
                sH constraintNode = (sH)constraintNodes.D(node);
                constraintGraph.q(constraintNode);
                return node;
            }

            /// <summary>
            /// Changes only the priority; membership in the queue stays the same.
            /// </summary>
            public void HV(sH node, int priority)
            {
                priorities.T(node, priority);
            }

            /// <summary>
            /// Empties the queue and all priorities.
            /// </summary>
            public void pk()
            {
                l.Clear();
                priorities = cJ.h();
            }

            public int pD(sH node)
            {
                return priorities.U(node);
            }

            public void pT()
            {
                pk();
            }
        }

        private sealed class UnmarkedEdgeFilter : cY
        {
            private readonly Kg excludedNodes;
            private readonly Kg excludedEdges;

            public UnmarkedEdgeFilter(Kg excludedNodes, Kg excludedEdges)
            {
                this.excludedNodes = excludedNodes;
                this.excludedEdges = excludedEdges;
            }

            public override bool C(object item)
            {
                Kz edge = (Kz)item;
                if (excludedNodes != null)
                {
                    if (excludedNodes.C(edge.F))
                    {
                        return false;
                    }
                    if (excludedNodes.C(edge.j))
                    {
                        return false;
                    }
                }
                if (excludedEdges != null && excludedEdges.C(edge))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Router for edge routing strategy 1: calls HM.o for every edge the provider under Q
        /// accepts, or for every edge when nothing is registered there.
        /// </summary>
        public class Opp : Hc
        {
            internal object selectionKey;

            public virtual object Q
            {
                get
                {
                    return selectionKey;
                }
                set
                {
                    // Null is rejected, because Hf looks the key up in the graph.
                    if (value == null)
                    {
                        throw new System.ArgumentException("null");
                    }
                    selectionKey = value;
                }
            }

            public virtual bool HU(sv graph)
            {
                return true;
            }

            /// <summary>
            /// A missing provider under Q makes Hf act on every edge of the graph.
            /// </summary>
            public virtual void Hf(sv graph)
            {
                Kg selection = graph.Hj(Q);
                for (sK edges = graph.A(); edges.W; edges.V())
                {
                    Kz edge = edges.D;
                    if (selection == null || selection.C(edge))
                    {
                        HM.o(graph, edge);
                    }
                }
            }

            /// <summary>
            /// Starts with eM.D as key; ConfigureEdgeRouter replaces it with O.
            /// </summary>
            public Opp()
            {
                selectionKey = eM.D;
            }
        }
    }
}
