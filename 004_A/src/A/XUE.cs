/*
 * Groups edges into buses around hub nodes, replaces each bus with direct edges between its
 * non-hub end nodes, and routes those edges along the bus's own geometry. L splits the graph into
 * buses. The edge-level R overload then works through the buses one at a time: it creates an edge
 * for every pairing of end-node edges, builds a template graph from the bus geometry with the
 * private R copy overload, and passes the new edges to JUE, which routes each one through the
 * template tree. Hub nodes are passed to graph.QE once every bus is done. YUE builds a tree
 * template of a different kind from orthogonal segments, using sweep events (OUE) and intersection
 * splitting (GUE), for the internal R overload. HUE, WUE and MUE are helper structures used along
 * these paths.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.jalsaTro.Algorithms;

namespace A {
    public partial class XUE {
        /// <summary>
        /// XUE is used only through its static members; the private constructor keeps it from being
        /// instantiated.
        /// </summary>
        private XUE() {
        }

        /// <summary>
        /// Key that R and MUE.S use to look up a GBE on the graph holding per-edge source ids. Ids
        /// are copied to new edges only when both this key and P yield a GBE.
        /// </summary>
        public static readonly object S = "y.layout.router.BusRepresentations.SOURCE_ID_DPKEY";

        /// <summary>
        /// Counterpart of S for target ids. The two keys are checked as a pair, so a graph that has
        /// only one of them gets no ids copied.
        /// </summary>
        public static readonly object P = "y.layout.router.BusRepresentations.TARGET_ID_DPKEY";

        /// <summary>
        /// Returns one UBE per bus. An edge with neither end in hubNodes is its own bus. Every
        /// group of hubs connected through hub-to-hub edges forms one bus holding the edges found
        /// while walking it. Edges touching a hub reached by no walk belong to no bus.
        /// </summary>
        public static UBE[] L(Graph graph, OBE hubNodes) {
            DBE buses = new MBE();
            // visited is a node map taken from graph.XS, so it has to be returned through graph.EC
            // before the method ends.
            IEE visited = graph.XS();
            YBE edges = graph.ZS();
            // First pass: single-edge buses for edges that touch no hub. Edges touching a hub are
            // gathered in the second pass instead.
            while (edges.O) {
                ABE edge = edges.PE;
                if (!hubNodes.M(edge.O) && !hubNodes.M(edge.G)) {
                    UBE single = new UBE();
                    single.M((object)edge);
                    buses.M((object)single);
                }
                edges.G();
            }
            REE nodes = graph.IS();
            while (nodes.O) {
                KSE start = nodes.RE;
                // Each hub not yet visited starts a stack-driven walk; every hub reachable over
                // hub-to-hub edges is marked and joins this bus.
                if (hubNodes.M(start) && !visited.M(start)) {
                    UBE bus = new UBE();
                    VSE stack = new VSE();
                    stack.M((object)start);
                    // A hub can be pushed more than once before it is taken, so the visited test
                    // right after taking it skips the repeats.
                    while (!stack.G) {
                        KSE hub = stack.XS();
                        if (visited.M(hub)) {
                            continue;
                        }
                        visited.U(hub, true);
                        YBE hubEdges = hub.ME();
                        while (hubEdges.O) {
                            KSE opposite = hubEdges.PE.W(hub);
                            // An edge to another hub is added only while that hub is unvisited, so
                            // the edge back to the hub that pushed it is not added again. Edges to
                            // non-hub nodes are added every time they are seen.
                            if (hubNodes.M(opposite)) {
                                if (!visited.M(opposite)) {
                                    stack.I(opposite);
                                    bus.M((object)hubEdges.PE);
                                }
                            } else {
                                bus.M((object)hubEdges.PE);
                            }
                            hubEdges.G();
                        }
                    }
                    // A hub without edges yields an empty bus, which is dropped.
                    if (!bus.G) {
                        buses.M((object)bus);
                    }
                }
                nodes.G();
            }
            graph.EC(visited);
            // Copies the collected buses into a UBE array sized to buses.Count.
            return (UBE[])((DES)buses).GE((System.Array)new UBE[buses.Count]);
        }

        /// <summary>
        /// Convenience overload: the buses come from L, and TDC.L((object)false) is passed as the
        /// fixed-edge lookup for the full overload.
        /// </summary>
        public static UBE T(FZE graph, OBE hubNodes, GBE descriptors) {
            return T(graph, L(graph, hubNodes), hubNodes, TDC.L((object)false), descriptors);
        }

        /// <summary>
        /// An empty bus array returns an empty list without calling graph.OS. Otherwise R runs
        /// between graph.OS and graph.GS, and GS sits in a finally block so it runs even when R
        /// throws.
        /// </summary>
        public static UBE T(FZE graph, UBE[] buses, OBE hubNodes, OBE fixedEdges, GBE descriptors) {
            if (buses.Length == 0) {
                return new UBE();
            }
            graph.OS();
            try {
                return R(graph, buses, hubNodes, fixedEdges, descriptors);
            } finally {
                graph.GS();
            }
        }

        /// <summary>
        /// Turns each bus into direct end-to-end edges, stores a QUE descriptor for each, routes
        /// them, and returns every kept or created edge. Per bus the order matters: isolate the
        /// bus, classify its nodes, create the edges, hide them while the template copy is built,
        /// restore them, remap to template edges, then route.
        /// </summary>
        private static UBE R(FZE graph, UBE[] buses, OBE hubNodes, OBE fixedEdges, GBE descriptors) {
            // Ids are copied only when both key lookups yield a GBE; otherwise both maps stay null
            // and the copy step is skipped.
            OBE sourceIds = graph.RE(XUE.S);
            OBE targetIds = graph.RE(XUE.P);
            GBE sourceIdMap;
            GBE targetIdMap;
            if (!(sourceIds is GBE) || !(targetIds is GBE)) {
                sourceIdMap = null;
                targetIdMap = null;
            } else {
                sourceIdMap = (GBE)sourceIds;
                targetIdMap = (GBE)targetIds;
            }
            // For each created edge, these record the bus edge it came from at its first and
            // second end. They are remapped to template edges per bus and released with graph.SC
            // at the end.
            XBE originalSourceEdges = graph.BC();
            XBE originalTargetEdges = graph.BC();
            KDC hider = new KDC(graph);
            hider.F();
            UBE result = new UBE();
            VSE hubsToRemove = new VSE();
            for (int busIndex = 0; busIndex < buses.Length; busIndex++) {
                UBE bus = buses[busIndex];
                // The bus's position in the array, boxed, serves as the bus id in every QUE
                // descriptor this bus produces.
                object busId = busIndex;
                hider.D(bus);
                if (bus.G) {
                    continue;
                }
                VSE hubs = new VSE();
                VSE endNodes = new VSE();
                // Nodes with nonzero KE are taken as this bus's nodes, so this scan depends on
                // only the current bus's edges being present in graph after hider.D(bus). Nodes in
                // hubNodes count as hubs; all others count as end nodes.
                REE nodes = graph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (node.KE != 0) {
                        if (!hubNodes.M(node)) {
                            endNodes.M((object)node);
                        } else {
                            hubs.M((object)node);
                        }
                    }
                    nodes.G();
                }
                // Hubs from every non-empty bus are gathered here and handed to graph.QE after all
                // buses are done.
                hubsToRemove.D((DES)hubs);
                // With fewer than two end nodes there is nothing to connect, so the bus adds no
                // edges to the result and only its hubs go to hider.J.
                if (endNodes.Count < 2) {
                    hider.J(hubs.OS());
                    continue;
                }
                // A one-edge bus, such as the ones L makes for edges without hubs, is kept
                // unchanged. It gets descriptor indices 0 and 0 and its own fixed flag.
                if (bus.Count == 1) {
                    ABE edge = bus.JS();
                    result.M((object)edge);
                    descriptors.H(edge, new QUE(busId, fixedEdges.M(edge), (object)0, (object)0));
                    hider.J(edge);
                    continue;
                }
                // Each end's incident edges are copied before any new edge is created, so the
                // edges made below never show up in these lists.
                KSE[] ends = endNodes.BC();
                UBE[] endEdges = new UBE[ends.Length];
                for (int i = 0; i < ends.Length; i++) {
                    endEdges[i] = new UBE(ends[i].ME());
                }
                UBE createdEdges = new UBE();
                // For each end pair i < j and each pairing of their edges, one edge runs from
                // first to second. Example: ends with 1, 2 and 1 edges give 1·2 + 1·1 + 2·1 = 5
                // edges. firstIndex and secondIndex are the positions of the pairing's edges in
                // each end's list, and they go into the QUE descriptor.
                for (int i = 0; i < ends.Length; i++) {
                    KSE first = ends[i];
                    int firstIndex = 0;
                    YBE firstIt = endEdges[i].DS();
                    while (firstIt.O) {
                        ABE firstEdge = firstIt.PE;
                        // The end point used is the one on the side where the end node sits: DN
                        // when the node is the edge's source O, JN otherwise.
                        bool firstIsSource = first.Equals((object)firstEdge.O);
                        RY sourcePoint = firstIsSource ? graph.DN(firstEdge) : graph.JN(firstEdge);
                        for (int j = i + 1; j < ends.Length; j++) {
                            KSE second = ends[j];
                            int secondIndex = 0;
                            YBE secondIt = endEdges[j].DS();
                            while (secondIt.O) {
                                ABE secondEdge = secondIt.PE;
                                bool secondIsSource = second.Equals((object)secondEdge.O);
                                RY targetPoint = secondIsSource ? graph.DN(secondEdge) : graph.JN(secondEdge);
                                ABE created = graph.ZE(first, second);
                                graph.HN(created, sourcePoint);
                                graph.UN(created, targetPoint);
                                // A created edge is fixed only when both of the bus edges it joins
                                // are fixed.
                                bool isFixed = fixedEdges.M(firstEdge) && fixedEdges.M(secondEdge);
                                descriptors.H(created, new QUE(busId, isFixed, (object)firstIndex, (object)secondIndex));
                                originalSourceEdges.H(created, firstEdge);
                                originalTargetEdges.H(created, secondEdge);
                                createdEdges.M((object)created);
                                // The id for each new end comes from the source-id or target-id
                                // map, depending on which side of the original edge touches the
                                // end node.
                                if (sourceIdMap != null) {
                                    object sourceId = firstIsSource ? sourceIds.Q(firstEdge) : targetIds.Q(firstEdge);
                                    object targetId = secondIsSource ? sourceIds.Q(secondEdge) : targetIds.Q(secondEdge);
                                    sourceIdMap.H(created, sourceId);
                                    targetIdMap.H(created, targetId);
                                }
                                secondIt.G();
                                secondIndex++;
                            }
                        }
                        firstIt.G();
                        firstIndex++;
                    }
                }
                // New edges go into the result, then go to hider.J while the template is copied,
                // so the copy holds only the bus's own edges. hider.D then brings them back.
                result.D((DES)createdEdges);
                hider.J(createdEdges);
                XBE copyEdges = graph.BC();
                FZE copy = R(graph, hubNodes, (GBE)copyEdges);
                hider.D(createdEdges);
                // Replaces each recorded bus edge with its copy in the template. The copy's G end
                // is the copy of the end node, which is the node JUE.RouteEdge starts from.
                YBE createdIt = createdEdges.DS();
                while (createdIt.O) {
                    ABE created = createdIt.PE;
                    originalSourceEdges.H(created, copyEdges.Q(originalSourceEdges.Q(created)));
                    originalTargetEdges.H(created, copyEdges.Q(originalTargetEdges.Q(created)));
                    createdIt.G();
                }
                // attachUnused is switched off, so only the created edges get paths and leftover
                // template edges are not spliced onto them.
                XUE.JUE router = new XUE.JUE();
                router.S(false);
                router.S(createdEdges.DS(), copy, (OBE)originalSourceEdges, (OBE)originalTargetEdges);
                // Puts the hubs through hider.J and calls hider.F so the next bus starts from the
                // same hider state as this one.
                hider.J(hubs.OS());
                hider.F();
            }
            hider.Q();
            // Each hub collected across all buses goes through graph.QE once the hider has been
            // reset with Q.
            REE hubIt = hubsToRemove.OS();
            while (hubIt.O) {
                graph.QE(hubIt.RE);
                hubIt.G();
            }
            graph.SC(originalSourceEdges);
            graph.SC(originalTargetEdges);
            return result;
        }

        /// <summary>
        /// Same OS/GS bracket as T: graph.GS runs in a finally block even if R throws.
        /// </summary>
        public static void K(FZE graph, YBE edges, OBE hubNodes, GBE descriptors) {
            graph.OS();
            try {
                R(graph, edges, hubNodes, descriptors);
            } finally {
                graph.GS();
            }
        }

        /// <summary>
        /// Builds a YUE tree from fixed segments and edge paths, keeping every terminal point of
        /// data's edges. It then routes each data edge whose two terminal points both became tree
        /// nodes with an IE edge, and returns the edges that could not be routed that way.
        /// </summary>
        internal static UBE R(PYE.EYE data, UBE edges, DES fixedSegments) {
            FZE graph = data.Z();
            XUE.YUE builder = new XUE.YUE();
            // Fixed segments go in first and are flagged as fixed, which lowers their cost when
            // ReduceToTree picks the kept edges.
            if (fixedSegments != null) {
                HG segments = fixedSegments.HE();
                while (segments.I) {
                    CY segment = (CY)segments.Z();
                    builder.S(segment.W, segment.BE, true);
                }
            }
            // Each consecutive pair of path points becomes a segment; non-orthogonal pairs make
            // YUE.S throw.
            YBE edgeIt = edges.DS();
            while (edgeIt.O) {
                builder.S(PYE.S(graph.AN(edgeIt.PE).I()));
                edgeIt.G();
            }
            // Terminal points are registered so that straight-bend merging, leaf pruning and
            // inner-node search leave the nodes at these points alone.
            YBE terminalIt = data.S();
            while (terminalIt.O) {
                ABE edge = terminalIt.PE;
                builder.P(data.S(edge).V());
                builder.P(data.P(edge).V());
                terminalIt.G();
            }
            builder.V();
            XBE sourceEdges = graph.BC();
            XBE targetEdges = graph.BC();
            UBE unrouted = new UBE();
            UBE routable = new UBE();
            YBE routeIt = data.S();
            while (routeIt.O) {
                ABE edge = routeIt.PE;
                KSE source = (KSE)builder.mx.M(data.S(edge).V());
                KSE target = (KSE)builder.mx.M(data.P(edge).V());
                // An edge is routable only when both terminal points map to nodes in builder.mx
                // and both nodes have an IE edge. The routing start is that edge's G end, so it
                // must end at the terminal's node.
                if (source != null && source.IE != null && target != null && target.IE != null) {
                    routable.M((object)edge);
                    sourceEdges.H(edge, source.IE);
                    targetEdges.H(edge, target.IE);
                } else {
                    unrouted.M((object)edge);
                }
                routeIt.G();
            }
            XUE.JUE router = new XUE.JUE();
            router.S(data.V().CE == 0);
            router.S(routable.DS(), builder.mw, (OBE)sourceEdges, (OBE)targetEdges);
            // The maps from graph.BC are released once routing is done; the unrouted list is
            // returned to the caller.
            graph.SC(sourceEdges);
            graph.SC(targetEdges);
            return unrouted;
        }

        /// <summary>
        /// Maps each edge's end points to its end nodes: the source point from YN to O and the
        /// target point from ON to G. BE resets the cursor first, so iteration always starts from
        /// the first edge.
        /// </summary>
        private static IVC R(FZE graph, YBE edges) {
            IVC a = new VAC();
            edges.BE();
            while (true) {
                if (!edges.O) {
                    break;
                }
                ABE b = edges.PE;
                a.D(PYE.S(graph.YN(b)), b.O);
                a.D(PYE.S(graph.ON(b)), b.G);
                edges.G();
            }
            return a;
        }

        /// <summary>
        /// Builds a separate VZE template from the current graph. Each hub is copied once, with its
        /// size and position. Every edge becomes a chain of segments through new 10×10 nodes at its
        /// non-hub ends and at each inner bend point. Bends from different edges are not merged
        /// even when they share coordinates. copyEdges maps each original edge to the template
        /// segment at its non-hub end.
        /// </summary>
        private static FZE R(FZE graph, OBE hubNodes, GBE copyEdges) {
            FZE copy = new VZE();
            IEE hubCopies = graph.XS();
            LY size = new LY(10d, 10d);
            REE nodes = graph.IS();
            while (nodes.O) {
                KSE node = nodes.RE;
                // Hub copies are shared by all edges that touch the hub, which is what joins the
                // bus's edges into one connected template.
                if (hubNodes.M(node)) {
                    KSE hub = copy.IE();
                    copy.TN(hub, graph.NN(node));
                    copy.RN(hub, graph.EN(node));
                    hubCopies.H(node, hub);
                }
                nodes.G();
            }
            YBE edges = graph.ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                KSE source;
                if (!hubNodes.M(edge.O)) {
                    source = copy.IE();
                    copy.TN(source, size);
                    copy.LN(source, PYE.S(graph.YN(edge)));
                } else {
                    source = (KSE)hubCopies.Q(edge.O);
                }
                KSE target;
                if (!hubNodes.M(edge.G)) {
                    target = copy.IE();
                    copy.TN(target, size);
                    copy.LN(target, PYE.S(graph.ON(edge)));
                } else {
                    target = (KSE)hubCopies.Q(edge.G);
                }
                // Only the inner points become bend nodes, because the first and last points
                // belong to the end nodes. Example: points [s, b1, b2, t] give bends b1' and b2'
                // and three segments s'→b1'→b2'→t.
                RY[] points = graph.AN(edge).I();
                UBE segments = new UBE();
                KSE previous = source;
                for (int i = 1; i < points.Length - 1; i++) {
                    KSE bend = copy.IE();
                    copy.TN(bend, size);
                    copy.LN(bend, PYE.S(points[i]));
                    segments.M((object)copy.ZE(previous, bend));
                    previous = bend;
                }
                segments.M((object)copy.ZE(previous, target));
                // When the source is not a hub, the first segment is reversed with UE so its G is
                // the source copy. When only the target is not a hub, the last segment already
                // ends there. Either way, G of the mapped segment is the end node's copy. If both
                // ends are hubs, no mapping is stored.
                if (!hubNodes.M(edge.O)) {
                    ABE first = segments.JS();
                    copy.UE(first);
                    copyEdges.H(edge, first);
                } else if (!hubNodes.M(edge.G)) {
                    ABE last = segments.HS();
                    copyEdges.H(edge, last);
                }
                edges.G();
            }
            return copy;
        }

        /// <summary>
        /// Returns the two points in ascending order of the coordinate PYE.S picks for the given
        /// orientation. On a tie the result is [second, first], because the test is strictly less
        /// than.
        /// </summary>
        internal static RY[] R(RY first, RY second, bool horizontal) {
            double a = PYE.S(first, horizontal);
            double b = PYE.S(second, horizontal);
            if (a < b) {
                RY[] c = new RY[2];
                c[0] = first;
                c[1] = second;
                return c;
            }
            RY[] o = new RY[2];
            o[0] = second;
            o[1] = first;
            return o;
        }

        /// <summary>
        /// Copies every edge of a source graph into a target graph, merging nodes that share a
        /// position. Nodes at a terminal point are tied to the terminal's existing target node, and
        /// the matching edge end gets that point, plus an id when the maps exist. Each S call runs
        /// Initialize, copies, then Cleanup, and returns the edges it created.
        /// </summary>
        private class MUE {
            private FZE sourceGraph;
            private FZE targetGraph;
            private IVC terminalNodes;
            /// <summary>
            /// Point-to-node cache that merges source nodes at equal positions into one target
            /// node. Cleanup clears it with U rather than replacing it.
            /// </summary>
            private readonly IVC nodeByPoint;
            private IEE usedTerminals;
            private UBE createdEdges;

            internal MUE() {
                nodeByPoint = new VAC();
            }

            private void Initialize(FZE target, FZE source, IVC terminals) {
                sourceGraph = source;
                targetGraph = target;
                terminalNodes = terminals;
                createdEdges = new UBE();
                usedTerminals = target.XS();
            }

            /// <summary>
            /// Releases the usedTerminals node map through targetGraph.EC and drops the references.
            /// createdEdges is left alone because S returns it.
            /// </summary>
            private void Cleanup() {
                nodeByPoint.U();
                targetGraph.EC(usedTerminals);
                sourceGraph = null;
                targetGraph = null;
                terminalNodes = null;
            }

            internal virtual UBE S(FZE target, FZE source, IVC terminals, IVC ids) {
                Initialize(target, source, terminals);
                GBE sourceIdMap;
                GBE targetIdMap;
                if (!(targetGraph.RE(XUE.S) is GBE) || !(targetGraph.RE(XUE.P) is GBE)) {
                    sourceIdMap = null;
                    targetIdMap = null;
                } else {
                    sourceIdMap = (GBE)targetGraph.RE(XUE.S);
                    targetIdMap = (GBE)targetGraph.RE(XUE.P);
                }
                YBE edges = source.ZS();
                while (edges.O) {
                    ABE edge = edges.PE;
                    KSE newSource = MapNode(edge.O);
                    KSE newTarget = MapNode(edge.G);
                    ABE created = target.ZE(newSource, newTarget);
                    createdEdges.M((object)created);
                    // Only an end that landed directly on a terminal node gets the source point
                    // set through GN, or the target point through WN, and the id from ids. Ends
                    // mapped to a separate node at a terminal point get neither.
                    if (usedTerminals.M(newSource)) {
                        RY sourcePoint = source.WC(edge.O);
                        target.GN(created, sourcePoint);
                        if (ids != null && sourceIdMap != null) {
                            sourceIdMap.H(created, ids.M(sourcePoint));
                        }
                    }
                    if (usedTerminals.M(newTarget)) {
                        RY targetPoint = source.WC(edge.G);
                        target.WN(created, targetPoint);
                        if (ids != null && targetIdMap != null) {
                            targetIdMap.H(created, ids.M(targetPoint));
                        }
                    }
                    edges.G();
                }
                Cleanup();
                return createdEdges;
            }

            /// <summary>
            /// Nodes not at a terminal point become merged plain nodes. At a terminal point, a
            /// source node with KE 1 maps straight onto the terminal node and marks it as used. Any
            /// other node gets a plain node at that point, linked to the terminal by one extra edge
            /// whose target point is set with WN.
            /// </summary>
            private KSE MapNode(KSE node) {
                RY a = sourceGraph.WC(node);
                if (terminalNodes != null && terminalNodes.Q(a)) {
                    if (node.KE == 1) {
                        KSE b = (KSE)terminalNodes.M(a);
                        usedTerminals.U(b, true);
                        return b;
                    }
                    // If a plain node already exists at this point, its link edge to the terminal
                    // was made earlier, so the node is reused without adding a second link.
                    if (nodeByPoint.Q(a)) {
                        return (KSE)nodeByPoint.M(a);
                    }
                    KSE c = CreateNode(node);
                    KSE o = (KSE)terminalNodes.M(a);
                    ABE ao = targetGraph.ZE(c, o);
                    targetGraph.WN(ao, a);
                    createdEdges.M((object)ao);
                    return c;
                }
                return CreateNode(node);
            }

            /// <summary>
            /// Returns the target node already placed at this node's position, or creates one there
            /// and caches it by point.
            /// </summary>
            private KSE CreateNode(KSE node) {
                RY a = sourceGraph.WC(node);
                if (nodeByPoint.Q(a)) {
                    return (KSE)nodeByPoint.M(a);
                }
                KSE b = targetGraph.IE();
                targetGraph.LN(b, a);
                nodeByPoint.D(a, b);
                return b;
            }
        }

        /// <summary>
        /// Routes edges of a graph through a template tree. Each template node gets a level by
        /// breadth-first search from degree-one roots, and a path climbs parent edges from both
        /// ends until they meet. Template edges that no path uses can then be spliced onto the
        /// nearest routed path. Each S call runs Initialize, ComputeLevels, routing, attaching,
        /// then Cleanup.
        /// </summary>
        internal class JUE {
            private FZE graph;
            private FZE template;
            private OBE rootNodes;
            private IVC nodeByPoint;
            /// <summary>
            /// For every point on a routed path, the routed edge that passes through it; a later
            /// path through the same point takes over the entry.
            /// </summary>
            private IVC edgeByPoint;
            /// <summary>
            /// Template edges not used by any path yet, in insertion order; CreatePath and
            /// CreateLoopPath remove what they use.
            /// </summary>
            private XUE.HUE unusedEdges;
            /// <summary>
            /// Breadth-first level per template node, starting at 1 for a root; 0 means no root
            /// reached the node.
            /// </summary>
            private IEE levels;
            private UBE failedEdges;
            private bool attachUnused;
            /// <summary>
            /// For each non-root template node reached, the template edge through which
            /// ComputeLevels first reached it, one level closer to the root.
            /// </summary>
            private IEE parentEdges;
            private OBE sourceEdges;
            private OBE targetEdges;

            internal JUE() {
                attachUnused = true;
            }

            /// <summary>
            /// Reports whether unused template edges are attached after routing; true unless set
            /// otherwise.
            /// </summary>
            internal virtual bool T() {
                return attachUnused;
            }

            internal virtual void S(bool value) {
                attachUnused = value;
            }

            /// <summary>
            /// Edges from the last S call whose routing threw InvalidOperationException. Initialize
            /// resets the list and Cleanup leaves it, so it stays readable after S.
            /// </summary>
            internal virtual UBE R() {
                return failedEdges;
            }

            /// <summary>
            /// An empty edge cursor returns at once. Otherwise every edge is taken to belong to the
            /// graph of the first edge, and every template edge starts out unused. Routing removes
            /// the template edges that paths use; the rest may then be attached while attachUnused
            /// is set.
            /// </summary>
            internal virtual void S(YBE edges, FZE template, OBE sourceEdges, OBE targetEdges) {
                if (edges.CE == 0) {
                    return;
                }
                edges.BE();
                if (!(edges.PE.H is FZE)) {
                    throw new System.InvalidOperationException("Edges must be part of a LayoutGraph.");
                }
                graph = (FZE)edges.PE.H;
                this.template = template;
                this.sourceEdges = sourceEdges;
                this.targetEdges = targetEdges;
                Initialize();
                ComputeLevels();
                YBE templateEdges = template.ZS();
                while (templateEdges.O) {
                    unusedEdges.P((object)templateEdges.PE);
                    templateEdges.G();
                }
                edges.BE();
                while (edges.O) {
                    RouteEdge(edges.PE);
                    edges.G();
                }
                // The parent map has to be built after routing, because its search starts from a
                // template node whose point a routed path already covers.
                OBE parents = BuildParentMap(template, edgeByPoint);
                // Each AttachEdge call removes the head edge from unusedEdges, either directly or
                // after first attaching its parent edge.
                while (attachUnused && !unusedEdges.P()) {
                    ABE edge = (ABE)unusedEdges.S().Z();
                    AttachEdge(edge, edgeByPoint, parents);
                }
                Cleanup();
            }

            /// <summary>
            /// Maps each template edge to the edge leading into its nearer end from one layer
            /// lower, using layers counted from the first template node that lies on a routed path.
            /// With no such node, the map stays empty, so AttachEdge can only drop edges that touch
            /// no routed point.
            /// </summary>
            private OBE BuildParentMap(FZE templateGraph, IVC pointEdges) {
                XBE parents = TJC.R();
                IEE layers = TJC.L();
                KSE root = FindMappedNode(templateGraph, pointEdges);
                if (root == null) {
                    return parents;
                }
                // The loop starts at layer 1 because the start layer holds only the root, which
                // has no parent edge. Edges between nodes of the same layer get no parent.
                VSE[] layerNodes = MX.S((Graph)templateGraph, new VSE(root), false, layers);
                for (int layer = 1; layer < layerNodes.Length; layer++) {
                    REE nodes = layerNodes[layer].OS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        ABE parent = FindParentEdge(node, (OBE)layers);
                        if (parent != null) {
                            YBE children = FindChildEdges(node, (OBE)layers).DS();
                            while (children.O) {
                                parents.H(children.PE, parent);
                                children.G();
                            }
                        }
                        nodes.G();
                    }
                }
                return parents;
            }

            /// <summary>
            /// Returns the first template node, in node order, whose position appears in
            /// pointEdges, or null when none does.
            /// </summary>
            private static KSE FindMappedNode(FZE templateGraph, IVC pointEdges) {
                REE nodes = templateGraph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (pointEdges.Q(templateGraph.WC(node))) {
                        return node;
                    }
                    nodes.G();
                }
                return null;
            }

            /// <summary>
            /// Returns the first incident edge whose other end lies in a lower layer, or null if
            /// there is none.
            /// </summary>
            private static ABE FindParentEdge(KSE node, OBE layers) {
                int a = layers.J(node);
                YBE b = node.ME();
                while (b.O) {
                    ABE c = b.PE;
                    int o = layers.J(c.W(node));
                    if (o < a) {
                        return c;
                    }
                    b.G();
                }
                return null;
            }

            /// <summary>
            /// Collects every incident edge whose other end lies in a higher layer; edges to the
            /// same layer are excluded.
            /// </summary>
            private static UBE FindChildEdges(KSE node, OBE layers) {
                UBE a = new UBE();
                int b = layers.J(node);
                YBE c = node.ME();
                while (c.O) {
                    ABE o = c.PE;
                    int ao = layers.J(o.W(node));
                    if (ao > b) {
                        a.M((object)o);
                    }
                    c.G();
                }
                return a;
            }

            /// <summary>
            /// Roots are the template nodes DegreeOneMarker accepts, so only nodes with KE 1 can
            /// start a level search.
            /// </summary>
            private void Initialize() {
                parentEdges = template.XS();
                levels = template.XS();
                nodeByPoint = new VAC();
                edgeByPoint = new VAC();
                unusedEdges = new XUE.HUE();
                failedEdges = new UBE();
                rootNodes = new DegreeOneMarker();
            }

            /// <summary>
            /// Releases the two node maps taken from template.XS and drops per-call references.
            /// failedEdges, nodeByPoint and graph are kept.
            /// </summary>
            private void Cleanup() {
                template.EC(levels);
                template.EC(parentEdges);
                unusedEdges = null;
                edgeByPoint = null;
                sourceEdges = null;
                targetEdges = null;
                template = null;
            }

            /// <summary>
            /// Both ends are the G nodes of the template edges that sourceEdges and targetEdges map
            /// this edge to. Equal ends get a loop path. The path is set with ZN, and each point is
            /// recorded in edgeByPoint so later attachments can find this edge.
            /// </summary>
            private void RouteEdge(ABE edge) {
                try {
                    KSE source = ((ABE)sourceEdges.Q(edge)).G;
                    KSE target = ((ABE)targetEdges.Q(edge)).G;
                    MBE path;
                    if (!source.Equals((object)target)) {
                        path = CreatePath(source, target);
                    } else {
                        path = CreateLoopPath(source);
                    }
                    graph.ZN(edge, path);
                    JU points = path.JE();
                    while (points.O) {
                        edgeByPoint.D((RY)points.SE, edge);
                        points.G();
                    }
                } catch (System.InvalidOperationException) {
                    failedEdges.M((object)edge);
                }
            }

            /// <summary>
            /// If either end of the unused edge sits on a routed point, the routed edge there gets
            /// a spur out to the other end and back. Otherwise its parent edge is attached first
            /// and the edge is tried again. Without a parent, the edge is dropped from unusedEdges
            /// unrouted.
            /// </summary>
            private void AttachEdge(ABE edge, IVC pointEdges, OBE parents) {
                RY attachPoint;
                RY newPoint;
                if (pointEdges.Q(template.WC(edge.O)) || pointEdges.Q(template.WC(edge.G))) {
                    if (!pointEdges.Q(template.WC(edge.O))) {
                        attachPoint = template.WC(edge.G);
                        newPoint = template.WC(edge.O);
                    } else {
                        attachPoint = template.WC(edge.O);
                        newPoint = template.WC(edge.G);
                    }
                } else {
                    ABE parent = (ABE)parents.Q(edge);
                    if (parent == null) {
                        unusedEdges.S((object)edge);
                        return;
                    }
                    AttachEdge(parent, pointEdges, parents);
                    AttachEdge(edge, pointEdges, parents);
                    return;
                }
                // The new end point is added to pointEdges under the same routed edge, so edges
                // further out can attach to it in turn.
                ABE routed = (ABE)pointEdges.M(attachPoint);
                pointEdges.D(newPoint, routed);
                unusedEdges.S((object)edge);
                RY[] oldPath = PYE.S(graph.AN(routed).I());
                RY[] newPath = new RY[oldPath.Length + 2];
                int index = 0;
                RY start = PYE.S(attachPoint);
                // The splice repeats the attach point after the spur. Example: path [p0, p1, p2]
                // attached at p1 with new point q becomes [p0, p1, q, p1, p2]. The scan assumes
                // attachPoint occurs in the old path.
                while (!oldPath[index].Equals((object)start)) {
                    newPath[index] = oldPath[index];
                    index++;
                }
                newPath[index] = start;
                newPath[index + 1] = newPoint;
                while (index < oldPath.Length) {
                    newPath[index + 2] = oldPath[index];
                    index++;
                }
                graph.ZN(routed, new VY(newPath));
            }

            /// <summary>
            /// A path for an edge whose two ends are the same template node. It runs out to the O
            /// end of node.IE and back, with that point doubled, and node.IE is marked as used.
            /// </summary>
            private MBE CreateLoopPath(KSE node) {
                MBE a = new MBE();
                a.M((object)template.WC(node));
                a.M((object)template.WC(node.IE.O));
                a.M((object)template.WC(node.IE.O));
                a.M((object)template.WC(node));
                unusedEdges.S((object)node.IE);
                return a;
            }

            /// <summary>
            /// Builds the tree path by recursion. The deeper end climbs its parent edge until both
            /// levels match, then both climb together until they reach the same node. Source points
            /// are prepended with V and target points appended with I. Example: s and t at level 2
            /// with common parent r give [r], then [s, r, t]. Each parent edge climbed is marked
            /// used.
            /// </summary>
            private MBE CreatePath(KSE source, KSE target) {
                int sourceLevel = levels.J(source);
                int targetLevel = levels.J(target);
                // Level 0 means ComputeLevels never reached the node, for example in a component
                // with no degree-one node. The exception is caught in RouteEdge.
                if (sourceLevel == 0 || targetLevel == 0) {
                    throw new System.InvalidOperationException("Reached level '0' which is not used in the template graph.");
                }
                if (targetLevel < sourceLevel) {
                    ABE sourceUp = (ABE)parentEdges.Q(source);
                    unusedEdges.S((object)sourceUp);
                    MBE fromSource = CreatePath(sourceUp.W(source), target);
                    fromSource.V(template.WC(source));
                    return fromSource;
                }
                if (sourceLevel < targetLevel) {
                    ABE targetUp = (ABE)parentEdges.Q(target);
                    unusedEdges.S((object)targetUp);
                    MBE toTarget = CreatePath(source, targetUp.W(target));
                    toTarget.I(template.WC(target));
                    return toTarget;
                }
                if (source.Equals((object)target)) {
                    MBE single = new MBE();
                    single.M((object)template.WC(source));
                    return single;
                }
                ABE sourceParent = (ABE)parentEdges.Q(source);
                unusedEdges.S((object)sourceParent);
                ABE targetParent = (ABE)parentEdges.Q(target);
                unusedEdges.S((object)targetParent);
                MBE path = CreatePath(sourceParent.W(source), targetParent.W(target));
                path.V(template.WC(source));
                path.I(template.WC(target));
                return path;
            }

            /// <summary>
            /// Breadth-first search from each degree-one node still at level 0, so each component
            /// gets at most one root. Neighbours reached get a level one higher and their parent
            /// edge. Degree-one neighbours are leveled but not expanded.
            /// </summary>
            private void ComputeLevels() {
                VSE queue = new VSE();
                REE nodes = template.IS();
                while (nodes.O) {
                    KSE root = nodes.RE;
                    if (levels.J(root) <= 0 && rootNodes.M(root)) {
                        levels.G(root, 1);
                        nodeByPoint.D(template.WC(root), root);
                        queue.I(root);
                        while (!queue.G) {
                            KSE node = queue.XS();
                            int level = levels.J(node) + 1;
                            YBE nodeEdges = node.ME();
                            while (nodeEdges.O) {
                                ABE edge = nodeEdges.PE;
                                KSE neighbor = edge.W(node);
                                if (levels.J(neighbor) == 0) {
                                    parentEdges.H(neighbor, edge);
                                    levels.G(neighbor, level);
                                    nodeByPoint.D(template.WC(neighbor), neighbor);
                                    if (!rootNodes.M(neighbor)) {
                                        queue.I(neighbor);
                                    }
                                }
                                nodeEdges.G();
                            }
                        }
                    }
                    nodes.G();
                }
            }

            /// <summary>
            /// Node lookup whose M is true only for a KSE with KE equal to 1. Q returns the same
            /// answer boxed.
            /// </summary>
            private sealed class DegreeOneMarker : PO {
                public DegreeOneMarker() {
                }

                public override object Q(object value) {
                    return M(value);
                }

                public override bool M(object value) {
                    return value is KSE && ((KSE)value).KE == 1;
                }
            }
        }

        /// <summary>
        /// Insertion-ordered set: mu maps each item to its cell in the list mv, so removal unlinks
        /// that cell directly instead of searching the list.
        /// </summary>
        private class HUE {
            internal readonly IVC mu;
            internal readonly MBE mv;

            internal HUE() {
                mu = new VAC();
                mv = new MBE();
            }

            internal virtual void L() {
                mu.U();
                mv.Clear();
            }

            /// <summary>
            /// Adds only absent items, so a repeated add keeps the item's first position.
            /// </summary>
            internal virtual void P(object item) {
                if (!mu.Q(item)) {
                    QEE cell = mv.V(item);
                    mu.D(item, cell);
                }
            }

            /// <summary>
            /// Removing an item that is not present does nothing; otherwise the cell returned by
            /// mu.J is unlinked from mv.
            /// </summary>
            internal virtual void S(object item) {
                if (mu.Q(item)) {
                    QEE cell = (QEE)mu.J(item);
                    mv.ME(cell);
                }
            }

            internal virtual HG S() {
                return mv.HE();
            }

            /// <summary>
            /// Emptiness is read from mu.I, which loops such as JUE.S's attach step rely on.
            /// </summary>
            internal virtual bool P() {
                return mu.I;
            }
        }

        /// <summary>
        /// Builds an orthogonal graph mw from segments and terminal points, keeps nodes unique by
        /// point in mx, and can reduce mw to a tree oriented away from an inner node. Segments and
        /// terminals must all be added before F or V is called.
        /// </summary>
        internal class YUE {
            internal readonly FZE mw;
            internal readonly IVC mx;
            /// <summary>
            /// Event lists keyed by line coordinate: horizontal segments under their R value,
            /// vertical ones under their T value.
            /// </summary>
            private readonly IVC horizontalEvents;
            private readonly IVC verticalEvents;
            /// <summary>
            /// Edge-to-bool map of edges that come from fixed segments; CreateCostMap reads it.
            /// </summary>
            private readonly XBE fixedEdges;
            private readonly QVC terminals;

            internal YUE() {
                mw = new VZE();
                horizontalEvents = new VAC();
                verticalEvents = new VAC();
                mx = new VAC();
                fixedEdges = TJC.R();
                terminals = new IAC();
            }

            /// <summary>
            /// Each line's events are swept separately, first for horizontal lines and then for
            /// vertical ones. After that, crossing segments are split and removable bends are
            /// merged.
            /// </summary>
            internal virtual void F() {
                HG horizontal = horizontalEvents.G().HE();
                while (horizontal.I) {
                    ProcessEvents((DBE)horizontal.Z());
                }
                HG vertical = verticalEvents.G().HE();
                while (vertical.I) {
                    ProcessEvents((DBE)vertical.Z());
                }
                SplitAtIntersections();
                RemoveStraightBends();
            }

            /// <summary>
            /// Builds the graph, keeps a tree of it, drops isolated nodes, and makes sure an inner
            /// node exists. It then prunes non-terminal leaves and orients the edges from an inner
            /// node.
            /// </summary>
            internal virtual void V() {
                F();
                ReduceToTree();
                RemoveIsolatedNodes();
                SplitSingleEdge();
                PruneLeaves();
                OrientEdges(1, (ABE)null);
            }

            internal virtual FZE I() {
                return mw;
            }

            internal virtual void P(RY point) {
                terminals.M(point);
            }

            /// <summary>
            /// A single point adds nothing, because segments are made only between consecutive
            /// points.
            /// </summary>
            internal virtual void S(RY[] points) {
                if (points.Length < 1) {
                    return;
                }
                RY a = points[0];
                int i = 1;
                while (i < points.Length) {
                    RY b = points[i];
                    this.S(a, b);
                    a = points[i];
                    i++;
                }
            }

            internal virtual void S(RY start, RY end) {
                this.S(start, end, false);
            }

            /// <summary>
            /// A segment with both coordinates equal is ignored, and one with neither equal throws.
            /// Otherwise it adds start and end events on its own line plus point events on the
            /// perpendicular lines at both ends. Example: (T=0,R=5)–(T=10,R=5) puts start and end
            /// under key 5 in horizontalEvents and point events under keys 0 and 10 in
            /// verticalEvents.
            /// </summary>
            internal virtual void S(RY start, RY end, bool isFixed) {
                bool horizontal = PYE.P(start.R, end.R);
                bool vertical = PYE.P(start.T, end.T);
                if (horizontal && vertical) {
                    return;
                }
                if (!horizontal && !vertical) {
                    object[] message = new object[4];
                    message[0] = "Segment is not orthogonal: ";
                    message[1] = start;
                    message[2] = " ";
                    message[3] = end;
                    throw new System.InvalidOperationException(string.Concat(message));
                }
                RY[] c = XUE.R(start, end, horizontal);
                AddEvent(new XUE.OUE(c[0], !horizontal));
                AddEvent(new XUE.OUE(c[1], !horizontal));
                AddEvent(new XUE.OUE(c[0], c[1], XUE.OUE.StartEvent, horizontal, isFixed));
                AddEvent(new XUE.OUE(c[1], c[0], XUE.OUE.EndEvent, horizontal, isFixed));
            }

            /// <summary>
            /// The event's orientation picks the map and the key coordinate; the list for a key is
            /// created on first use.
            /// </summary>
            private void AddEvent(XUE.OUE sweepEvent) {
                double c;
                if (sweepEvent.L()) {
                    c = sweepEvent.R().R;
                } else {
                    c = sweepEvent.R().T;
                }
                System.Nullable<double> a = new System.Nullable<double>(c);
                DBE b;
                if (!sweepEvent.L()) {
                    if (verticalEvents.Q((object)a)) {
                        b = (DBE)verticalEvents.M((object)a);
                    } else {
                        b = new MBE();
                        verticalEvents.D((object)a, b);
                    }
                } else {
                    if (horizontalEvents.Q((object)a)) {
                        b = (DBE)horizontalEvents.M((object)a);
                    } else {
                        b = new MBE();
                        horizontalEvents.D((object)a, b);
                    }
                }
                b.M((object)sweepEvent);
            }

            private DBE CollectChains() {
                DBE a = new MBE();
                a.D((DES)P(true));
                a.D((DES)P(false));
                return a;
            }

            /// <summary>
            /// Sorts the node points with PAC.P and builds a PYE.CYE chain in the given direction
            /// from each node not yet covered. Empty chains are skipped, and the nodes of each kept
            /// chain are marked covered. The covered map is released with EC.
            /// </summary>
            internal virtual DBE P(bool horizontal) {
                DBE points = new MBE();
                REE nodes = mw.IS();
                while (nodes.O) {
                    points.M((object)mw.WC(nodes.RE));
                    nodes.G();
                }
                PAC.P(points);
                DBE chains = new MBE();
                IEE covered = mw.XS();
                HG it = points.HE();
                while (it.I) {
                    KSE node = GetNode((RY)it.Z());
                    if (covered.M(node)) {
                        continue;
                    }
                    PYE.CYE chain = PYE.CYE.P(mw, node, horizontal);
                    if (chain.T().G) {
                        continue;
                    }
                    chains.M((object)chain);
                    YBE chainEdges = chain.T().DS();
                    while (chainEdges.O) {
                        covered.U(chainEdges.PE.O, true);
                        covered.U(chainEdges.PE.G, true);
                        chainEdges.G();
                    }
                }
                mw.EC(covered);
                return chains;
            }

            /// <summary>
            /// Joins consecutive points with new edges between their nodes, skipping a point whose
            /// node equals the previous one. Fewer than two points give an empty array.
            /// </summary>
            private ABE[] CreateEdges(DBE points) {
                if (points.Count >= 2) {
                    KSE a = null;
                    DBE b = new MBE();
                    HG c = points.HE();
                    while (c.I) {
                        KSE o = GetNode((RY)c.Z());
                        if (a != null) {
                            if (o.Equals((object)a)) {
                                continue;
                            }
                            b.M((object)mw.ZE(a, o));
                        }
                        a = o;
                    }
                    return (ABE[])((DES)b).GE((System.Array)new ABE[b.Count]);
                }
                return new ABE[0];
            }

            /// <summary>
            /// Nodes are cached by point in mx; a new node is 10 by 10 and placed at the point's T
            /// and R values.
            /// </summary>
            private KSE GetNode(RY point) {
                if (mx.Q(point)) {
                    return (KSE)mx.M(point);
                }
                KSE a = mw.IE();
                mw.TN(a, 10d, 10d);
                mw.LN(a, point.T, point.R);
                mx.D(point, a);
                return a;
            }

            /// <summary>
            /// Sorting puts a line's events in order along the line, with start before point before
            /// end at equal positions. Overlapping or touching segments therefore form one run that
            /// ends only when open drops to 0. Example: [0,10] and [10,20] give one run 0, 10, 20
            /// and two edges sharing a node at 10.
            /// </summary>
            private void ProcessEvents(DBE events) {
                PAC.P(events);
                int open = 0;
                int fixedCount = 0;
                MBE points = new MBE();
                MBE flags = new MBE();
                HG it = events.HE();
                while (it.I) {
                    XUE.OUE sweepEvent = (XUE.OUE)it.Z();
                    switch (sweepEvent.T()) {
                        case XUE.OUE.StartEvent:
                            if (sweepEvent.P()) {
                                fixedCount++;
                            }
                            // Each new point records whether a fixed segment is open when the
                            // point is added. A start at the same point as the last one only ORs
                            // its fixed state into that point's flag.
                            if (points.G || !sweepEvent.R().Equals(points.CE)) {
                                points.M((object)sweepEvent.R());
                                flags.M((object)(fixedCount > 0));
                            } else {
                                bool lastFixed = MAC.R((System.IConvertible)flags.CE);
                                QEE lastCell = flags.TE;
                                lastCell.K = (object)(lastFixed || fixedCount > 0);
                            }
                            open++;
                            break;
                        case XUE.OUE.EndEvent:
                            if (points.G || !sweepEvent.R().Equals(points.CE)) {
                                points.M((object)sweepEvent.R());
                                flags.M((object)(fixedCount > 0));
                            }
                            open--;
                            // When the run closes, edges are made along its points. Edge i gets
                            // the flag of point i, and pairing stops when either list runs out.
                            if (open == 0) {
                                ABE[] created = CreateEdges((DBE)points);
                                int index = 0;
                                for (JU flag = flags.JE(); flag.O && index < created.Length; index++) {
                                    fixedEdges.U(created[index], MAC.R((System.IConvertible)flag.SE));
                                    flag.G();
                                }
                                points.Clear();
                                flags.Clear();
                            } else if (open < 0) {
                                throw new System.InvalidOperationException("Event list contains too many end events.");
                            }
                            if (sweepEvent.P()) {
                                fixedCount--;
                            }
                            break;
                        case XUE.OUE.PointEvent:
                        default:
                            // A point event from a perpendicular segment adds a node only inside
                            // an open run, which gives a node where a perpendicular segment ends
                            // on this line.
                            if (!points.G && !sweepEvent.R().Equals(points.CE)) {
                                points.M((object)sweepEvent.R());
                                flags.M((object)(fixedCount > 0));
                            }
                            break;
                    }
                }
                if (open > 0) {
                    throw new System.InvalidOperationException("Event list contains too many start events.");
                }
            }

            /// <summary>
            /// Wraps each edge as a GUE and lets BY.P report segment pairs to
            /// IntersectionCollector. An edge that gained inner crossing points is cut into pieces,
            /// and the pieces inherit its fixed flag.
            /// </summary>
            private void SplitAtIntersections() {
                MBE segments = new MBE();
                YBE edges = mw.ZS();
                while (edges.O) {
                    segments.M((object)new XUE.GUE(edges.PE));
                    edges.G();
                }
                BY.P(segments, new IntersectionCollector());
                JU it = segments.JE();
                while (it.O) {
                    XUE.GUE segment = (XUE.GUE)it.SE;
                    MBE points = segment.S();
                    if (points.Count > 2) {
                        ABE[] parts = CreateEdges((DBE)points);
                        if (fixedEdges.M(segment.P())) {
                            for (int i = 0; i < parts.Length; i++) {
                                fixedEdges.U(parts[i], true);
                            }
                        }
                        // The original edge is moved onto the first piece's nodes and that piece
                        // is deleted, so the original edge object takes the first piece's place
                        // and keeps its fixedEdges entry.
                        mw.HE(segment.P(), parts[0].O, parts[0].G);
                        mw.ME(parts[0]);
                    }
                    it.G();
                }
            }

            /// <summary>
            /// Iterates over a copy of the node list because nodes are deleted along the way. A
            /// non-terminal node with exactly two edges is merged away when MU.T accepts its point
            /// against its two neighbours. The first edge is stretched to the second's far end and
            /// the node's point leaves mx.
            /// </summary>
            private void RemoveStraightBends() {
                REE nodes = new VSE(mw.IS()).OS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (node.KE == 2 && !terminals.Contains(mw.WC(node))) {
                        UBE nodeEdges = new UBE(node.ME());
                        ABE first = nodeEdges.JS();
                        ABE second = nodeEdges.HS();
                        if (MU.T(mw.WC(first.W(node)), mw.WC(second.W(node)), mw.WC(node))) {
                            if (first.O.Equals((object)node)) {
                                mw.HE(first, second.W(node), first.G);
                            } else {
                                mw.HE(first, first.O, second.W(node));
                            }
                            mw.ME(second);
                            mw.QE(node);
                            mx.J(PYE.S(mw.WC(node)));
                        }
                    }
                    nodes.G();
                }
            }

            /// <summary>
            /// Nodes with KE 0 are collected first and deleted afterwards, so the node cursor is
            /// not changed while it is being walked.
            /// </summary>
            private void RemoveIsolatedNodes() {
                VSE a = new VSE();
                REE b = new VSE(mw.IS()).OS();
                while (b.O) {
                    if (b.RE.KE == 0) {
                        a.M((object)b.RE);
                    }
                    b.G();
                }
                REE c = a.OS();
                while (c.O) {
                    mw.QE(c.RE);
                    c.G();
                }
            }

            /// <summary>
            /// Only a graph with at most one edge is changed. Its single edge is replaced by two
            /// edges from a new node at RY.Z of the end points, which gives FindInnerNode a node
            /// with more than one edge.
            /// </summary>
            private void SplitSingleEdge() {
                if (mw.ES > 1) {
                    return;
                }
                ABE a = mw.RS;
                mw.ME(a);
                KSE b = mw.IE();
                mw.LN(b, RY.Z(mw.WC(a.O), mw.WC(a.G)));
                mw.ZE(b, a.O);
                mw.ZE(b, a.G);
            }

            /// <summary>
            /// Only non-terminal nodes are queued, keyed by KE, so terminals are never pruned.
            /// Taking a node lowers each queued neighbour's key, which peels dead-end chains step
            /// by step. Example: T1–x–T2–y–z removes z and then y, while x keeps key 2.
            /// </summary>
            private void PruneLeaves() {
                ZMC queue = new ZMC(mw);
                REE nodes = mw.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (!terminals.Contains(PYE.S(mw.WC(node)))) {
                        queue.Q(node, node.KE);
                    }
                    nodes.G();
                }
                VSE removed = new VSE();
                while (!queue.I && queue.SE <= 1) {
                    KSE leaf = queue.D();
                    REE neighbors = leaf.HE();
                    while (neighbors.O) {
                        KSE neighbor = neighbors.RE;
                        if (queue.Z(neighbor)) {
                            queue.J(neighbor, queue.U(neighbor) - 1);
                        }
                        neighbors.G();
                    }
                    removed.M((object)leaf);
                }
                REE it = removed.OS();
                while (it.O) {
                    KSE node = it.RE;
                    mw.QE(node);
                    it.G();
                }
            }

            /// <summary>
            /// Every edge on a chain gets the chain's PYE.CYE.L value, or NaN for fixed edges when
            /// respectFixed is set. Through WUE the costs read back as 1 plus the gap to the
            /// largest value, so longer chains read lower and NaN reads 0.
            /// </summary>
            private XUE.WUE CreateCostMap(bool respectFixed) {
                XUE.WUE costs = new XUE.WUE(mw.BC(), 1d);
                DBE chains = CollectChains();
                HG it = chains.HE();
                while (it.I) {
                    PYE.CYE chain = (PYE.CYE)it.Z();
                    YBE chainEdges = chain.T().DS();
                    while (chainEdges.O) {
                        if (respectFixed && fixedEdges.M(chainEdges.PE)) {
                            costs.O(chainEdges.PE, double.NaN);
                        } else {
                            costs.O(chainEdges.PE, chain.L());
                        }
                        chainEdges.G();
                    }
                }
                return costs;
            }

            /// <summary>
            /// Edges not in the list BCE.S returns for the cost map are deleted. A deletion that
            /// leaves a non-terminal end with one edge queues that edge as well, so dangling
            /// branches are peeled off. The cost map's inner map is released at the end.
            /// </summary>
            private void ReduceToTree() {
                XUE.WUE a = CreateCostMap(true);
                UBE b = BCE.S(mw, a);
                XBE c = mw.BC();
                PYE.S((WBE)c, (MBE)b);
                UBE o = new UBE();
                YBE ao = mw.ZS();
                while (ao.O) {
                    if (!c.M(ao.PE)) {
                        o.M((object)ao.PE);
                    }
                    ao.G();
                }
                // A removed edge's ends are read after ME because the edge object still holds its
                // O and G.
                while (!o.G) {
                    ABE @as = o.US();
                    mw.ME(@as);
                    KSE[] ends = new KSE[2];
                    ends[0] = @as.O;
                    ends[1] = @as.G;
                    int i = 0;
                    while (i < 2) {
                        KSE end = ends[i];
                        if (end.KE == 1 && !terminals.Contains(mw.WC(end))) {
                            o.I(end.IE != null ? end.IE : end.AE);
                        }
                        i++;
                    }
                }
                mw.SC((XBE)a.R());
            }

            /// <summary>
            /// Starting from FindInnerNode's node, every edge in DE other than the one the walk
            /// arrived by is reversed with UE. The walk then recurses into each edge in JE, which
            /// orients the tree away from the start node. The copy of DE keeps the reversals from
            /// disturbing the iteration.
            /// </summary>
            private void OrientEdges(int depth, ABE incoming) {
                KSE node = incoming == null ? FindInnerNode() : incoming.G;
                UBE nodeEdges = new UBE(node.DE());
                YBE it = nodeEdges.DS();
                while (it.O) {
                    if (!it.PE.Equals((object)incoming)) {
                        mw.UE(it.PE);
                    }
                    it.G();
                }
                YBE outgoing = node.JE();
                while (outgoing.O) {
                    OrientEdges(depth + 1, outgoing.PE);
                    outgoing.G();
                }
            }

            /// <summary>
            /// Returns the last non-terminal node with KE greater than 1 in node order, or null
            /// when none exists.
            /// </summary>
            private KSE FindInnerNode() {
                KSE a = null;
                REE b = mw.IS();
                while (b.O) {
                    KSE c = b.RE;
                    if (c.KE > 1 && !terminals.Contains(mw.WC(c))) {
                        a = c;
                    }
                    b.G();
                }
                return a;
            }

            /// <summary>
            /// For each pair of segments BY.P reports, adds their crossing point from PYE.S with
            /// the true flag to both segments, if there is one.
            /// </summary>
            private sealed class IntersectionCollector : BY.HU {
                public IntersectionCollector() {
                }

                public void V(object first, object second) {
                    XUE.GUE a = (XUE.GUE)first;
                    XUE.GUE b = (XUE.GUE)second;
                    QY c = PYE.S(a.L(), b.L(), true);
                    if (c != null) {
                        RY o = new RY(c.F, c.V);
                        a.S(o);
                        b.S(o);
                    }
                }
            }
        }

        /// <summary>
        /// Sweep event for one line: a segment start, a segment end, or a point where a
        /// perpendicular segment ends. CompareTo orders events by their coordinate along the line,
        /// then by type.
        /// </summary>
        private class OUE : System.IComparable {
            /// <summary>
            /// The numeric order matters: at equal positions CompareTo puts starts first, then
            /// points, then ends, so touching segments merge into one run.
            /// </summary>
            internal const int StartEvent = 0;
            internal const int PointEvent = 1;
            internal const int EndEvent = 2;

            private readonly int type;
            private readonly RY point;
            private readonly RY other;
            private readonly bool horizontal;
            private readonly bool isFixed;

            /// <summary>
            /// A point event has no partner point, and its fixed flag is always false.
            /// </summary>
            internal OUE(RY point, bool horizontal) : this(point, null, PointEvent, horizontal, false) {
            }

            internal OUE(RY point, RY other, int type, bool horizontal, bool isFixed) {
                this.other = other;
                this.type = type;
                this.point = point;
                this.horizontal = horizontal;
                this.isFixed = isFixed;
            }

            internal int T() {
                return type;
            }

            private double Coordinate() {
                return PYE.S(point, horizontal);
            }

            internal RY R() {
                return point;
            }

            internal bool L() {
                return horizontal;
            }

            /// <summary>
            /// True when the event comes from a segment added as fixed; ProcessEvents uses this to
            /// track fixedCount.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool P() {
                return isFixed;
            }

            /// <summary>
            /// Ties on the coordinate are broken by TLE.I on the type values, which gives the
            /// start, point, end order.
            /// </summary>
            public virtual int CompareTo(object o) {
                OUE a = (OUE)o;
                int b = PYE.S(this.Coordinate(), a.Coordinate());
                if (b == 0) {
                    return TLE.I(T(), a.T());
                }
                return b;
            }

            public override string ToString() {
                object[] a = new object[9];
                a[0] = "SweepEvent [";
                a[1] = TypeName(type);
                a[2] = ", horizontal=";
                a[3] = horizontal;
                a[4] = ", fixed=";
                a[5] = isFixed;
                a[6] = ", ";
                a[7] = point;
                a[8] = ']';
                return string.Concat(a);
            }

            private static string TypeName(int value) {
                switch (value) {
                    case EndEvent:
                        return "END";
                    case StartEvent:
                        return "START";
                    case PointEvent:
                        return "POINT";
                    default:
                        return "NONE";
                }
            }
        }

        /// <summary>
        /// Wraps a two-point edge of mw for intersection search, giving its line, bounding
        /// rectangle and the crossing points gathered for it. The constructor throws if the edge
        /// path does not have exactly two points.
        /// </summary>
        private class GUE : EY {
            private readonly ABE edge;
            private readonly QFC line;
            private readonly AY bounds;
            private readonly QVC intersections;

            internal GUE(ABE edge) {
                RY[] a = PYE.S(((FZE)edge.H).AN(edge).I());
                if (a.Length != 2) {
                    throw new System.ArgumentException("Edge path length must be equal to 2.");
                }
                // The two points are sorted with JVC.P before the line and bounds are built, so
                // both are built from the sorted order.
                JVC.P((System.Array)a);
                this.edge = edge;
                line = new QFC(a[0].S, a[0].P, a[1].S, a[1].P);
                bounds = new AY(a[0].S, a[0].P, a[1].S - a[0].S, a[1].P - a[0].P);
                intersections = new IAC();
            }

            public virtual AY U {
                get {
                    return bounds;
                }
            }

            internal virtual QFC L() {
                return line;
            }

            internal virtual ABE P() {
                return edge;
            }

            internal virtual void S(RY point) {
                intersections.M(point);
            }

            /// <summary>
            /// Returns the crossing points plus each end point not already among them, sorted with
            /// PAC.P. A count above 2 means the segment has an inner crossing and must be split.
            /// </summary>
            internal virtual MBE S() {
                MBE a = new MBE((DES)intersections);
                RY[] b = PYE.S(((FZE)edge.H).AN(edge).I());
                if (!intersections.Contains(b[0])) {
                    a.M((object)b[0]);
                }
                if (!intersections.Contains(b[b.Length - 1])) {
                    a.M((object)b[b.Length - 1]);
                }
                PAC.P(a);
                return a;
            }
        }

        /// <summary>
        /// Cost view over an inner WBE. Writes pass through and track the largest finite value.
        /// Reads invert it as offset + max(maxValue − value, 0), with NaN or infinite values
        /// reading 0. Since maxValue grows with later writes, reads give final values only after
        /// all writes.
        /// </summary>
        private class WUE : WBE {
            private double maxValue;
            private readonly WBE inner;
            private readonly double offset;

            internal WUE(WBE inner, double offset) {
                this.inner = inner;
                this.offset = offset;
                maxValue = double.MinValue;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual WBE R() {
                return inner;
            }

            public virtual void H(object key, object value) {
                if (value is System.Nullable<double>) {
                    O(key, MAC.V((System.IConvertible)value));
                }
            }

            /// <summary>
            /// NaN and infinite values are stored but do not count toward maxValue.
            /// </summary>
            public virtual void O(object key, double value) {
                inner.O(key, value);
                if (double.IsNaN(value) || double.IsInfinity(value)) {
                    return;
                }
                if (value > maxValue) {
                    maxValue = value;
                }
            }

            public virtual object Q(object key) {
                return D(key);
            }

            /// <summary>
            /// Example: offset 1 with stored values 4 and 10 reads back as 7 and 1.
            /// </summary>
            public virtual double D(object key) {
                double a = inner.D(key);
                if (double.IsNaN(a) || double.IsInfinity(a)) {
                    return 0d;
                }
                return offset + System.Math.Max(maxValue - a, 0d);
            }

            public virtual object K(object key) {
                return inner.Q(key);
            }

            public virtual double R(object key) {
                return inner.D(key);
            }

            /// <summary>
            /// Only double values are supported: the int and bool accessors throw
            /// NotSupportedException.
            /// </summary>
            public virtual void G(object key, int value) {
                throw new System.NotSupportedException();
            }

            public virtual void U(object key, bool value) {
                throw new System.NotSupportedException();
            }

            public virtual int J(object key) {
                throw new System.NotSupportedException();
            }

            public virtual bool M(object key) {
                throw new System.NotSupportedException();
            }
        }
    }
}
