/*
 * Routes the edges at selected group nodes while those group nodes are hidden from the graph,
 * running the wrapped stage AV several times. PF first hides every selected node, and can add a
 * border node per group. It runs AV once with InitialHideFilter installed under the grid's routing
 * key. Then it routes the collected edges in batches under FinalHideFilter, reinserting only the
 * batch's end nodes each pass. Each pass moves edges that end at selected nodes onto small proxy
 * nodes. At the end every edge gets its original ends back, and the temporary nodes, data
 * providers and grid mode are restored or removed. RF reuses PF through the TOE wrapper to check
 * whether AV can handle the graph.
 */
using System;

namespace A
{
    public class FOE : JG 
    {
        internal bool S;
        /// <summary>
        /// Border nodes are added only when this is true and the grid's KEE is above zero.
        /// </summary>
        internal bool L = true;

        public FOE() : base()
        {
        }

        public FOE(YCE layouter) : base(layouter)
        {
        }

        /// <summary>
        /// Key under which the border node map is registered on the graph for the duration of PF.
        /// </summary>
        internal static readonly object P = "GroupNodeRouterStage#GROUP_BORDER_NODE_DBKEY";

        /// <summary>
        /// TOE swaps itself in as AV, so each AV.PF inside PF calls the old AV's RF instead. toe.RF
        /// then puts the old AV back and returns false if any of those calls returned false.
        /// </summary>
        public override bool RF(FZE graph)
        {
            if (AV == null) return true;
            TOE toe = new TOE(this);
            PF(graph);
            return toe.RF(graph);
        }

        public override void PF(FZE graph)
        {
            // BCE starts from AV, so a null grid skips all group handling and AV just runs once on
            // the whole graph.
            MYE grid = BCE();
            OBE selection = graph.RE(GIC.L);
            
            // The group routing runs only when OIC.SE reports false for this graph; otherwise AV
            // runs unchanged.
            if (!OIC.SE(graph)) 
            {
                if (grid != null) 
                {
                    bool addBorders = L;
                    // A grid KEE of zero or below turns border nodes off even when L is true.
                    if (grid.KEE <= 0d) addBorders = false;

                    // Both maps come from the graph and are handed back with SC at the end. They
                    // hold the original end node of each edge moved onto a proxy.
                    XBE sourceMap = graph.BC();
                    XBE targetMap = graph.BC();
                    UBE groupEdges = new UBE();
                    VSE groupNodes = new VSE();
                    IEE borderNodes = graph.XS();
                    if (addBorders)
                    {
                        graph.LC(P, borderNodes);
                    }

                    OIC hierarchy = new OIC(graph);
                    // groupEdges gets an edge only when visitedEdges.M returns true for it.
                    IAC visitedEdges = new IAC();

                    //collect the edges at the selected group nodes and set the group nodes aside
                    for (REE nodeCursor = graph.IS(); nodeCursor.O; nodeCursor.G())
                    {
                        KSE node = nodeCursor.RE;
                        if (!selection.M(node)) continue;

                        for (YBE adjacentCursor = node.ME(); adjacentCursor.O; adjacentCursor.G())
                        {
                            ABE adjacent = adjacentCursor.PE;
                            if (visitedEdges.M(adjacent))
                            {
                                groupEdges.M((object)adjacent);
                            }
                        }

                        groupNodes.M((object)node);

                        if (addBorders)
                        {
                            // The border node has the grid's ISE as both width and height. It sits
                            // at the group's top-left corner, and its self-loop traces the other
                            // three corners of the group bounds.
                            KSE borderNode = graph.IE();
                            FQE bounds = graph.JC(node);
                            graph.TN(borderNode, grid.ISE, grid.ISE);
                            graph.LN(borderNode, bounds.R, bounds.K);
                            MBE path = new MBE();
                            // Example: bounds at (10, 20) of size 30×40 give the points (40, 20),
                            // (40, 60) and (10, 60).
                            path.M((object)new RY(bounds.R + bounds.F, bounds.K));
                            path.M((object)new RY(bounds.R + bounds.F, bounds.K + bounds.V));
                            path.M((object)new RY(bounds.R, bounds.K + bounds.V));
                            ABE borderEdge = graph.ZE(borderNode, borderNode);
                            graph.QN(borderEdge, path);
                            borderNodes.U(borderNode, true);
                        }

                        // Hidden with YE, not removed: later passes reinsert it with OE, and
                        // graph.PS tells whether it is currently in the graph.
                        graph.YE(node);
                    }

                    object routingKey = grid.FT;
                    OBE oldProvider = graph.RE(routingKey);
                    OBE groupProvider = graph.RE(grid.DF);
                    // The previous mode is kept as an sbyte because both filters compare it
                    // against 2 and 4, and it is restored after routing.
                    sbyte oldMode = (sbyte)grid.MF;

                    // The first AV run sees no selected nodes. Edges whose source is a border node
                    // are filtered out, unless the old mode was 4, where the filter instead wants
                    // an end marked by groupProvider.
                    OBE filter = new InitialHideFilter(oldMode, oldProvider, groupProvider, borderNodes);
                    grid.MF = POE.P;
                    graph.LC(routingKey, filter);

                    AV.PF(graph);

                    // From here on, only edges with at least one selected end pass the filter,
                    // besides the mode and border checks.
                    filter = new FinalHideFilter(oldMode, oldProvider, groupProvider, borderNodes, selection);
                    graph.LC(routingKey, filter);

                    // pending is a copy, so removing routed cells leaves groupEdges intact for the
                    // reconnection step.
                    UBE pending = new UBE(groupEdges.DS());
                    IAC blocked = new IAC();
                    UBE batch = new UBE();

                    //route the collected edges in batches that never touch nested groups at once
                    while (true)
                    {
                        batch.Clear();
                        blocked.Clear();

                        for (QEE cell = pending.LE; cell != null; cell = cell.T())
                        {
                            ABE current = (ABE)cell.K;
                            // Ends blocked earlier in this pass push the edge to a later pass.
                            if (blocked.Contains(current.O) || blocked.Contains(current.G)) continue;

                            // An end that is not in the graph is a hidden group node. Its
                            // ancestors and the nodes from hierarchy.M are blocked, so no group
                            // nested with it is reinserted in the same pass.
                            if (!graph.PS(current.O))
                            {
                                for (KSE ancestor = hierarchy.I(current.O); ancestor != null; ancestor = hierarchy.I(ancestor))
                                {
                                    blocked.M(ancestor);
                                }
                                blocked.D(hierarchy.M(current.O));
                            }

                            if (!graph.PS(current.G))
                            {
                                for (KSE ancestor = hierarchy.I(current.G); ancestor != null; ancestor = hierarchy.I(ancestor))
                                {
                                    blocked.M(ancestor);
                                }
                                blocked.D(hierarchy.M(current.G));
                            }

                            batch.M((object)current);
                            pending.ME(cell);
                        }

                        // blocked starts empty each pass, so the first pending edge always joins
                        // the batch. pending therefore shrinks every pass, and the batch is empty
                        // only once pending is empty. The hidden group nodes are reinserted before
                        // leaving so the edges can be reattached to them.
                        if (batch.G)
                        {
                            for (REE groupCursor = groupNodes.OS(); groupCursor.O; groupCursor.G())
                            {
                                if (!graph.PS(groupCursor.RE))
                                {
                                    graph.OE(groupCursor.RE);
                                }
                            }
                            break;
                        }

                        // An edge hidden with a group node comes back only after both of its ends
                        // are in the graph again.
                        for (YBE batchCursor = batch.DS(); batchCursor.O; batchCursor.G())
                        {
                            ABE batchEdge = batchCursor.PE;
                            if (!graph.PS(batchEdge.O)) graph.OE(batchEdge.O);
                            if (!graph.PS(batchEdge.G)) graph.OE(batchEdge.G);
                            if (!graph.PS(batchEdge)) graph.OE(batchEdge);
                        }

                        AV.PF(graph);

                        //attach the edges at selected nodes to temporary end nodes
                        for (YBE batchCursor = batch.DS(); batchCursor.O; batchCursor.G())
                        {
                            ABE batchEdge = batchCursor.PE;
                            // A 5×5 proxy at the first path point takes the place of a selected
                            // source, so the edge survives when its group is hidden again. ZN then
                            // puts the routed path back onto the rewired edge.
                            if (selection.M(batchEdge.O))
                            {
                                KSE sourceProxy = graph.IE();
                                graph.TN(sourceProxy, 5d, 5d);
                                MBE sourcePoints = graph.IN(batchEdge);
                                graph.LN(sourceProxy, (RY)sourcePoints.W);
                                KSE originalSource = batchEdge.O;
                                graph.HE(batchEdge, sourceProxy, batchEdge.G);
                                graph.ZN(batchEdge, sourcePoints);
                                sourceMap.H(batchEdge, originalSource);
                            }
                            if (selection.M(batchEdge.G))
                            {
                                KSE targetProxy = graph.IE();
                                graph.TN(targetProxy, 5d, 5d);
                                MBE targetPoints = graph.IN(batchEdge);
                                // The target proxy uses the last path point, mirroring the source
                                // case.
                                graph.LN(targetProxy, (RY)targetPoints.CE);
                                KSE originalTarget = batchEdge.G;
                                graph.HE(batchEdge, batchEdge.O, targetProxy);
                                graph.ZN(batchEdge, targetPoints);
                                targetMap.H(batchEdge, originalTarget);
                            }
                        }

                        // The reinserted group nodes are hidden again so the next batch routes
                        // with them out of the graph.
                        for (REE groupCursor = groupNodes.OS(); groupCursor.O; groupCursor.G())
                        {
                            if (graph.PS(groupCursor.RE))
                            {
                                graph.YE(groupCursor.RE);
                            }
                        }
                    }

                    //reconnect the edges to their original end nodes
                    for (YBE edgeCursor = groupEdges.DS(); edgeCursor.O; edgeCursor.G())
                    {
                        ABE edge = edgeCursor.PE;
                        // A map entry means the current end is a proxy. Without an entry, the edge
                        // keeps its current end.
                        KSE source = (KSE)sourceMap.Q(edge);
                        KSE sourceProxy = null;
                        KSE targetProxy = null;
                        if (source != null) sourceProxy = edge.O;
                        else source = edge.O;

                        KSE target = (KSE)targetMap.Q(edge);
                        if (target != null) targetProxy = edge.G;
                        else target = edge.G;

                        // The path is read before HE and written back after it, so moving the edge
                        // to its original ends keeps the routed points.
                        MBE points = graph.IN(edge);
                        graph.HE(edge, source, target);
                        graph.ZN(edge, points);

                        if (sourceProxy != null) graph.QE(sourceProxy);
                        // The guard keeps a node that is both source and target proxy from being
                        // removed twice.
                        if (targetProxy != null && (object)targetProxy != (object)sourceProxy) graph.QE(targetProxy);
                    }

                    // Border nodes are removed only after all the routing passes.
                    for (REE nodeCursor = graph.IS(); nodeCursor.O; nodeCursor.G())
                    {
                        if (borderNodes.M(nodeCursor.RE))
                        {
                            graph.QE(nodeCursor.RE);
                        }
                    }

                    //restore the old settings
                    grid.MF = (POE)oldMode;
                    // The filter is removed before the old provider, if there was one, is put back
                    // under the same key.
                    graph.TC(routingKey);
                    if (addBorders)
                    {
                        graph.TC(P);
                    }
                    if (oldProvider != null)
                    {
                        graph.LC(routingKey, oldProvider);
                    }

                    graph.SC(sourceMap);
                    graph.SC(targetMap);
                    graph.EC(borderNodes);
                    hierarchy.W();
                }
                else
                {
                    AV.PF(graph);
                }
            }
            else 
            {
                AV.PF(graph);
            }
        }

        /// <summary>
        /// Follows AV through nested EZE stages and returns the first one that is an MYE. It
        /// returns null when the chain ends first.
        /// </summary>
        internal virtual MYE BCE() 
        {
            YCE layerer = this.AV;
            while (layerer is EZE) 
            {    
                if (layerer is MYE) return (MYE) layerer;
                layerer = ((EZE) layerer).AV;
            }
            return null;
        }

        /// <summary>
        /// The constructor saves the owner's AV in P and installs itself in its place. RF has to
        /// run afterwards to put P back.
        /// </summary>
        internal class TOE : JG
        {
            internal EZE L;
            internal TOE(EZE owner) 
            {
                L = owner;
                P = owner.AV;
                owner.AV = this;
            }
            internal YCE P;
            internal bool S = true;
            public override void PF(FZE graph) 
            {
                // S only ever goes from true to false, so one failed check anywhere in PF makes
                // the final result false.
                if (!P.RF(graph)) S = false;
            }
            public override bool RF(FZE graph) 
            {
                L.AV = P;
                return S;
            }
        }

        /// <summary>
        /// The filter decides per edge while group nodes are hidden. mode is the grid mode in force
        /// before PF changed it.
        /// </summary>
        sealed class InitialHideFilter : PO 
        {
            readonly sbyte mode;
            readonly OBE originalFilter;
            readonly OBE groupMarker;
            readonly IEE borderNodes;
            public InitialHideFilter(sbyte mode, OBE originalFilter, OBE groupMarker, IEE borderNodes)
            {
                this.mode = mode;
                this.originalFilter = originalFilter;
                this.groupMarker = groupMarker;
                this.borderNodes = borderNodes;
            }
            public override bool M(object S) 
            {
                ABE el = (ABE)S;
                // In mode 2, an edge must also pass the original provider, and then faces the
                // border-node check below.
                if (mode == 2 && !originalFilter.M(el))
                {
                    return false;
                }
                if (mode == 4)
                {
                    return groupMarker.M(el.O) || groupMarker.M(el.G);
                }
                // Edges leaving a border node are left out in every mode except 4.
                return !borderNodes.M(el.O);
            }
        }

        /// <summary>
        /// Applies the same mode and border checks as InitialHideFilter, then keeps only edges
        /// touching a selected node.
        /// </summary>
        sealed class FinalHideFilter : PO
        {
            readonly sbyte mode;
            readonly OBE originalFilter;
            readonly OBE groupMarker;
            readonly IEE borderNodes;
            readonly OBE selectedNodes;
            public FinalHideFilter(sbyte mode, OBE originalFilter, OBE groupMarker, IEE borderNodes, OBE selectedNodes)
            {
                this.mode = mode;
                this.originalFilter = originalFilter;
                this.groupMarker = groupMarker;
                this.borderNodes = borderNodes;
                this.selectedNodes = selectedNodes;
            }
            public override bool M(object S) 
            {
                ABE el = (ABE)S;
                if (mode == 2 && !originalFilter.M(el))
                {
                    return false;
                }
                if (mode == 4)
                {
                    if (!groupMarker.M(el.O) && !groupMarker.M(el.G))
                    {
                        return false;
                    }
                }
                else if (borderNodes.M(el.O))
                {
                    return false;
                }
                // An edge passes if either end is selected; for example, an edge between two
                // unselected nodes is rejected here.
                if (selectedNodes.M(el.O)) 
                {
                    return true;
                }
                return selectedNodes.M(el.G);
            }
        }
    }

}
