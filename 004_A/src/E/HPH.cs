/*
 * Wraps a core layout so that marked group nodes keep their contents in place. Before the core
 * runs, u collects the fixed groups (every group when no provider is registered under s) and hides
 * the nodes under them. It reconnects the edges that cross each group's border to the group node
 * itself and records where the contents sat relative to the group. It also withdraws or replaces
 * the grouping providers. Afterwards L restores the providers and unhides the nodes, shifts the
 * contents back by the recorded offsets, and reattaches the edges. It then reroutes those edges
 * according to fixingMode. The fields below only carry state from u to L.
 */
using System.Runtime;

using zaldaNia.jalsaTro.Algorithms;
namespace E
{
    /// <summary>
    /// A layout stage that keeps marked group nodes and their contents fixed
    /// while the core layout runs on the rest of the graph.
    /// </summary>
    public partial class HPH : oI
    {
        /// <summary>
        /// Data provider key that marks the group nodes which should be fixed during layout.
        /// </summary>
        public static readonly object s = "y.layout.grouping.FixedGroupLayoutStage.FIXED_GROUP_NODES_DPKEY";

        /// <summary>
        /// Data provider key under which the inter edges are registered while they are routed.
        /// </summary>
        public static readonly object x = "y.layout.grouping.FixedGroupLayoutStage.INTER_EDGES_DPKEY";

        /// <summary>
        /// Provider that marks every group node as fixed.
        /// </summary>
        private sealed class AcceptAllProvider : oS
        {
            public AcceptAllProvider()
            {

            }

            /// <summary>
            /// Returns a boxed true for any entity.
            /// </summary>
            public override object q(object entity)
            {
                return true;
            }

            public override bool V(object entity)
            {
                return true;
            }
        }

        /// <summary>
        /// Created in u. L unhides its nodes and then drops it.
        /// </summary>
        private @or hider;

        /// <summary>
        /// Maps each edge whose source lay inside a fixed group to that original source; L
        /// reconnects the edge from this map.
        /// </summary>
        private SF originalSources;

        /// <summary>
        /// Same as originalSources, but for edges whose original target lay inside a fixed group.
        /// </summary>
        private SF originalTargets;

        /// <summary>
        /// Maps each fixed group to the offset of its contents' bounding box from the group node's
        /// position.
        /// </summary>
        private SF groupOffsets;

        /// <summary>
        /// The providers under NH.h, NH.l and NH.R are read in u, then put back and cleared in L.
        /// </summary>
        private HF savedGroupProvider;

        private HF savedNodeIdProvider;

        private HF savedParentIdProvider;

        /// <summary>
        /// Stored as an sbyte cast from HPS. L acts on 0, 3 and 4; any other value leaves the
        /// reattached edges as they are.
        /// </summary>
        private sbyte fixingMode;

        private oZ interEdgeRouter;

        /// <summary>Creates a new instance without a core layout.</summary>
        public HPH()
        {
        }

        /// <summary>Creates a new instance with the given core layout.</summary>
        public HPH(oZ a) : base(a)
        {
        }

        /// <summary>
        /// Gets or sets the mode for fixing the contents of fixed group nodes.
        /// </summary>
        public virtual HPS M
        {
            get
            {
                return (HPS)fixingMode;
            }

            set
            {
                fixingMode = (sbyte)value;
            }

        }

        /// <summary>
        /// Gets or sets the router for the inter edges. A default one is created on first access.
        /// </summary>
        public virtual oZ l
        {
            get
            {
                // The router is created lazily by lO. Assigning null makes the next read create a
                // new one.
                if (interEdgeRouter == null)
                {
                    interEdgeRouter = lO();
                }

                return interEdgeRouter;
            }

            set
            {
                interEdgeRouter = value;
            }

        }

        /// <summary>
        /// The check runs between u and L, so the core checks the same reduced graph that it will
        /// lay out.
        /// </summary>
        public override bool He(Sk input)
        {
            if (q != null)
            {
                u(input);
                bool retVal = q.He(input);
                L(input);

                return retVal;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The finally block restores the graph even if the layout in Hv throws. Without a core,
        /// nothing is changed.
        /// </summary>
        public override void Ho(Sk input)
        {
            if (q != null)
            {
                u(input);

                try
                {
                    Hv(input);
                }
                finally
                {
                    L(input);
                }
            }
        }

        /// <summary>
        /// Hides the contents of the fixed groups and redirects the edges crossing their borders.
        /// </summary>
        /// <param name="g">the input graph.</param>
        internal virtual void u(Sk g)
        {
            hider = new @or(g);

            originalSources = new oB();

            originalTargets = new oB();

            groupOffsets = new oB();

            Wq hierarchy = new Wq(g);
            HF fixedNodes = g.gJ(s);
            if (fixedNodes == null)
            {
                fixedNodes = new AcceptAllProvider();
            }

            // Single-element array so that pcK can clear the flag when it meets a group that is
            // not fixed.
            bool[] allFixed = new bool[1] { true };

            SS fixedGroups = new SS();
            // Fixed groups are handled without descending into them. Groups that are not fixed are
            // searched for nested fixed groups.
            j(hierarchy, new pcK(this, fixedNodes, fixedGroups, allFixed, hierarchy, g));

            // Collects the nodes that hierarchy.K returns for each fixed group and hides them, so
            // the core sees only the group node.
            SS groupedNodes = new SS();
            for (So groupCursor = fixedGroups.D(); groupCursor.m; groupCursor.J())
            {
                groupedNodes.P((Sv)hierarchy.K(groupCursor.w));
            }

            for (So nodeCursor = groupedNodes.D(); nodeCursor.m; nodeCursor.J())
            {
                hider.Hq(nodeCursor.w);
            }

            hierarchy.fR();
            savedGroupProvider = g.gJ(NH.h);

            savedNodeIdProvider = g.gJ(NH.l);

            savedParentIdProvider = g.gJ(NH.R);

            // If every visited group was fixed, which includes the case of no groups at all, the
            // grouping keys are removed so the core sees a flat graph. The saved providers let L
            // put them back.
            if (allFixed[0])
            {
                g.oM(NH.h);
                g.oM(NH.l);
                g.oM(NH.R);
                return;
            }

            // Otherwise fixed groups are reported as non-groups, so the core treats them as
            // ordinary nodes.
            if (savedGroupProvider != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(NH.h, new NonFixedGroupProvider(this, fixedNodes));
            }
        }

        /// <summary>
        /// Restores all changes of the group structure applied via <see cref="u"/>.
        /// </summary>
        /// <param name="g">the input graph</param>
        internal virtual void L(Sk g)
        {
            // The providers are restored first so that the hierarchy built below reflects the
            // original grouping.
            if (savedGroupProvider != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(NH.h, savedGroupProvider);
                savedGroupProvider = null;
            }

            if (savedNodeIdProvider != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(NH.l, savedNodeIdProvider);
                savedNodeIdProvider = null;
            }

            if (savedParentIdProvider != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(NH.R, savedParentIdProvider);
                savedParentIdProvider = null;
            }

            // The hidden contents must be present again before GroupRestorer moves them.
            hider.jX();

            Wq hierarchy = new Wq(g);
            j(hierarchy, new GroupRestorer(this, g, hierarchy));

            SB markedEdges = g.Rf();

            // Each edge gets its original source back. The source point is read before the
            // reconnection and reapplied afterwards, so the end position computed by the layout
            // survives. Every reattached edge is marked.
            SI sourceEdges = ((Sv)originalSources.gl()).g();
            while (sourceEdges.HasNext)
            {
                HZ edge = (HZ)sourceEdges.F();
                Ha sourcePoint = g.wg(edge);
                g.O(edge, (SN)originalSources.gl((object)edge), edge.L);
                g.A(edge, sourcePoint);
                markedEdges.V((object)edge, true);
            }

            // Same treatment for the edges whose target was moved.
            SI targetEdges = ((Sv)originalTargets.gl()).g();
            while (targetEdges.HasNext)
            {
                HZ edge = (HZ)targetEdges.F();
                Ha targetPoint = g.wM(edge);
                g.O(edge, edge.j, (SN)originalTargets.gl((object)edge));
                g.d(edge, targetPoint);
                markedEdges.V((object)edge, true);
            }

            // Mode 4 applies aG.Q to every marked edge.
            if (fixingMode == 4)
            {
                for (SH edgeCursor = g.RC(); edgeCursor.m; edgeCursor.J())
                {
                    HZ edge = edgeCursor.s;
                    if (markedEdges.V((object)edge))
                    {
                        aG.Q(g, edge);
                    }
                }
            }
            else if (fixingMode == 3)
            {
                // Mode 3 exposes the marked edges under key x while the router l runs, then
                // restores whatever was registered before.
                object interEdgesKey = x;
                HF previousProvider = g.gJ(interEdgesKey);
                ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(interEdgesKey, (HF)markedEdges);
                l.Ho(g);
                if (previousProvider != null)
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph)g).Q(interEdgesKey, previousProvider);
                }
                else
                {
                    g.oM(interEdgesKey);
                }
            }
            else if (fixingMode == 0)
            {
                // Mode 0 resets the source point of each recorded edge to Ha.i, and the target
                // point below, unless the provider under Nd.e or Nd.d says to keep it.
                HF routes = g.gJ(Nd.e);
                SI edges = ((Sv)originalSources.gl()).g();
                while (edges.HasNext)
                {
                    HZ edge = (HZ)edges.F();
                    if (!i(edge, routes))
                    {
                        g.O(edge, Ha.i);
                    }
                }

                routes = g.gJ(Nd.d);
                edges = ((Sv)originalTargets.gl()).g();
                while (edges.HasNext)
                {
                    HZ edge = (HZ)edges.F();
                    if (!i(edge, routes))
                    {
                        g.Q(edge, Ha.i);
                    }
                }
            }

            // The marked-edge map is released and the per-run state cleared, so a later u starts
            // fresh.
            hierarchy.fR();
            g.oX(markedEdges);

            hider = null;

            originalSources = null;

            originalTargets = null;

            groupOffsets = null;
        }

        /// <summary>
        /// Determines whether the route of the given edge should be kept.
        /// </summary>
        /// <param name="graphElement">the edge to be checked</param>
        /// <param name="routes">the <see cref="HF">data provider</see></param>
        internal virtual bool i(HZ graphElement, HF routes)
        {
            // Returns the provider's R flag only when its value for the edge is an Na. A missing
            // provider or any other value yields false, so mode 0 resets such edges.
            if (routes != null)
            {
                if (routes.q(graphElement) is Na)
                {
                    return ((Na)routes.q(graphElement)).R;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the group hierarchy from the top and hands every group either to
        /// the handler or, if the handler does not accept it, descends into it.
        /// </summary>
        /// <param name="dgg">the group hierarchy</param>
        /// <param name="nodeConsumer">the handler</param>
        private void j(Wq dgg, IGroupHandler nodeConsumer)
        {
            // The search starts from the top-level entries that dgg.G accepts.
            SS pending = new SS();

            for (So topCursor = dgg.u(dgg.l).D(); topCursor.m; topCursor.J())
            {
                SN group = topCursor.w;
                if (dgg.G(group))
                {
                    pending.Add(group);
                }
            }

            // A group accepted by the handler is handled and not descended into. Otherwise its
            // children that dgg.G accepts are queued, so nested fixed groups inside groups that
            // are not fixed are still found.
            while (!pending.g)
            {
                SN group = pending.L();
                if (nodeConsumer.Accept(group))
                {
                    nodeConsumer.Handle(group);
                }
                else
                {
                    So childCursor = dgg.u(group).D();
                    for (childCursor.X(); childCursor.m; childCursor.R())
                    {
                        SN child = childCursor.w;
                        if (dgg.G(child))
                        {
                            pending.Z(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle is only called for groups for which Accept returned true.
        /// </summary>
        private interface IGroupHandler
        {
            bool Accept(SN group);
            void Handle(SN group);
        }

        /// <summary>
        /// Collects the fixed groups and redirects the edges crossing their borders to the group nodes.
        /// </summary>
        private sealed partial class pcK : IGroupHandler
        {
            private readonly HF fixedNodes;
            private readonly bool[] allFixed;
            private readonly Wq hierarchy;
            private readonly Sk graph;
            private readonly HPH stage;

            public pcK(HPH a, HF b, SS c, bool[] d, Wq e, Sk f)
            {
                stage = a;

                fixedNodes = b;

                // L receives the fixedGroups list from u, which later hides the contents of each
                // group in it.
                L = c;

                allFixed = d;

                hierarchy = e;

                graph = f;
            }

            /// <summary>
            /// A fixed group is appended to the list. Any group that is not fixed clears
            /// allFixed[0].
            /// </summary>
            public bool Accept(SN group)
            {
                if (fixedNodes.V(group))
                {
                    L.Add(group);

                    return true;
                }

                allFixed[0] = false;
                return false;
            }

            /// <summary>
            /// Edges that hierarchy.tt reports as entering the group and that do not already end at
            /// the group are reconnected to it. The original target is recorded, and the target
            /// point is kept.
            /// </summary>
            public void Handle(SN group)
            {
                for (SH inEdges = hierarchy.tt(group).u(); inEdges.m; inEdges.J())
                {
                    HZ edge = inEdges.s;
                    if ((object)edge.L != (object)group)
                    {
                        stage.originalTargets.U(edge, edge.L);
                        Ha targetPoint = graph.wM(edge);
                        graph.O(edge, edge.j, group);
                        graph.d(edge, targetPoint);
                    }
                }

                // Mirror case for edges that hierarchy.tn reports as leaving the group; the source
                // is moved to the group.
                for (SH outEdges = hierarchy.tn(group).u(); outEdges.m; outEdges.J())
                {
                    HZ edge = outEdges.s;
                    if ((object)edge.j != (object)group)
                    {
                        stage.originalSources.U(edge, edge.j);
                        Ha sourcePoint = graph.wg(edge);
                        graph.O(edge, group, edge.L);
                        graph.A(edge, sourcePoint);
                    }
                }

                // Offset of the children's bounding box from the group's position. A group at
                // (100, 50) with its contents' box at (110, 70) stores (10, 20).
                SS children = hierarchy.K(group);

                Hl box = aG.ll(graph, children.D());

                Ha offset = new Ha(box.i - graph.wA(group), box.Q - graph.ww(group));

                stage.groupOffsets.U(group, offset);
            }
        }

        /// <summary>
        /// Marks the group nodes that are not fixed.
        /// </summary>
        private sealed class NonFixedGroupProvider : oS
        {
            /// <summary>
            /// Snapshot of savedGroupProvider, so instances must be created after u has assigned
            /// that field.
            /// </summary>
            private readonly HF groupProvider;
            private readonly HF fixedNodes;
            private readonly HPH stage;

            public NonFixedGroupProvider(HPH a, HF b)
            {
                stage = a;

                fixedNodes = b;

                groupProvider = stage.savedGroupProvider;
            }

            public override object q(object entity)
            {
                if (V(entity))
                    return true;
                return false;
            }

            /// <summary>
            /// True only for nodes the original provider marks as groups and that are not fixed.
            /// </summary>
            public override bool V(object entity)
            {
                return groupProvider.V(entity) && !fixedNodes.V(entity);
            }
        }

        /// <summary>
        /// Moves the contents of the fixed groups back to their former place relative to the group nodes.
        /// </summary>
        private sealed class GroupRestorer : IGroupHandler
        {
            private readonly HF fixedNodes;
            private readonly Sk graph;
            private readonly Wq hierarchy;
            private readonly HPH stage;

            public GroupRestorer(HPH a, Sk b, Wq c)
            {
                stage = a;

                graph = b;

                hierarchy = c;

                // The fixed marks are read again at restore time. Without a provider every group
                // counts as fixed, matching u.
                HF provider = b.gJ(HPH.s);

                if (provider == null)
                {
                    provider = new AcceptAll();
                }

                fixedNodes = provider;
            }

            public bool Accept(SN group)
            {
                return fixedNodes.V(group);
            }

            /// <summary>
            /// Shifts the children so that their box's top-left corner (box.i, box.Q) lands at the
            /// group's new position plus the stored offset. For example, a group now at (300, 200)
            /// with offset (10, 20) and a box at (0, 0) is shifted by (310, 220).
            /// </summary>
            public void Handle(SN group)
            {
                SS children = hierarchy.K(group);
                Ha offset = (Ha)stage.groupOffsets.gl((object)group);
                Hl box = aG.ll(graph, children.D());

                aG.T(graph, children.D(), graph.wA(group) + offset.O - box.i, graph.ww(group) + offset.l - box.Q);
            }

            private sealed class AcceptAll : oS
            {
                public AcceptAll()
                {

                }

                public override object q(object entity)
                {
                    return true;
                }

                public override bool V(object entity)
                {
                    return true;
                }
            }
        }
    }
}
