using System;

namespace E
{
    /// <summary>
    /// Aos assigns shape strings to the edges of the graph taken from its representation, computes
    /// a cost for each edge, and hands both to an AhR solver in Rx. The setters must supply
    /// representation (b0), edgeInfo, anchorEdges, ignoredEdges, medianEdges, groupNodes and
    /// markedEdges before Rx runs, because Rx and its helpers read each of them without null
    /// checks.
    /// </summary>
    internal sealed class Aos : xn
    {
        /// <summary>
        /// Set only by b0, from the AhY passed there, so it is the graph behind representation; Rx
        /// walks its nodes and edges and gets the Yj and Yv maps it uses from it.
        /// </summary>
        protected hY graph;
        
        protected AhY representation;
        
        /// <summary>
        /// An edge in this set, or whose representation.qf edge is in it, costs 5 in
        /// assignEdgeCosts unless an anchor or kind rule applies first.
        /// </summary>
        protected Ax markedEdges;
        
        /// <summary>
        /// Passed unchanged to the solver through solver.a(bool) in Rx.
        /// </summary>
        protected bool reassignAll;
        
        /// <summary>
        /// Used in three ways: edgeInfo.a(edge) returns an int that the kind tests compare with 0,
        /// 1 and 2, while edgeInfo.P(node) and edgeInfo.a(node) give the start edges for the upper
        /// and lower passes around a node in assignShapes.
        /// </summary>
        private Aop edgeInfo;
        
        /// <summary>
        /// Membership is tested on an edge and on its representation.qf edge. The same map goes to
        /// the AoB listener, so its values are copied to the edges reported in the listener's
        /// callbacks.
        /// </summary>
        private Yj anchorEdges;
        
        private Yj ignoredEdges;
        
        /// <summary>
        /// An edge listed here, in either direction, becomes a candidate for the middle position
        /// when no anchor edge sets that position.
        /// </summary>
        private Yj medianEdges;
        
        /// <summary>
        /// For nodes in this set, assignShapes writes the two-character shapes "&lt;^", "&gt;^",
        /// "&gt;_" and "&lt;_" instead of the three-character ones.
        /// </summary>
        private Yv groupNodes;
        
        private AhQ mode;
        
        /// <summary>
        /// Copied from solver.b1() near the end of Rx and returned by b1.
        /// </summary>
        private int result;
        
        internal Yj E;
        
        /// <summary>
        /// Defaults to a new Ahk and is forwarded to the solver through the xQ cast in Rx.
        /// </summary>
        protected AhW settings;
        
        /// <summary>
        /// Starts with mode AhQ.E and a fresh Ahk settings object; the other reference fields stay
        /// null until their setters run.
        /// </summary>
        public Aos()
        {
            mode = AhQ.E;
            this.E = null;
            settings = new Ahk();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(AhQ value)
        {
            mode = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void b0(AhY value)
        {
            // Also sets graph from value.p(), so this must be called before Rx: Rx, assignShapes
            // and assignEdgeCosts use both fields.
            representation = value;
            graph = (hY)(object)value.p();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Aop value)
        {
            edgeInfo = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void d(Yj value)
        {
            anchorEdges = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Yv value)
        {
            groupNodes = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public int b1()
        {
            return result;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Ax value)
        {
            markedEdges = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void e(Yj value)
        {
            ignoredEdges = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void c(Yj value)
        {
            medianEdges = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        {
            reassignAll = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public AhW a()
        {
            return settings;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void a(AhW value)
        {
            settings = value;
        }
        
        /// <summary>
        /// Runs the whole step in a fixed order. It creates the fixed and cost maps and passes a
        /// listener over them to the splitter, then fills shapes and costs. Next it prepares AIE
        /// with a node map and configures and runs AhR. Finally it picks a start edge, calls the
        /// representation methods, reads the result, and releases the listener and every map it
        /// created.
        /// </summary>
        public void Rx()
        {
            Yj fixedEdges = graph.SU();
            Yj edgeCosts = graph.SU();
            AFp splitter = (AFp) (object)representation.o();
            // The listener holds the same maps as this run, so whenever its Rf or RS callbacks
            // run, the anchor, ignore, fixed and cost values are carried onto the edges they
            // report.
            AnY listener = new AoB(splitter, anchorEdges, ignoredEdges, fixedEdges, edgeCosts);
            splitter.b(listener);
            assignShapes(fixedEdges);
            assignEdgeCosts(edgeCosts);
            AIE preparation = new AIE();
            preparation.a(representation);
            preparation.a(edgeInfo);
            // The same nodeMap object goes to both preparation and solver, so anything AIE puts in
            // it is visible to AhR.
            Yv nodeMap = graph.SP();
            preparation.a(nodeMap);
            AhR solver = new AhR();
            solver.b0(representation);
            // The cost map filled by assignEdgeCosts is passed as an Ax, and fixedEdges from
            // assignShapes goes through solver.b.
            solver.a((Ax)edgeCosts);
            solver.a(nodeMap);
            solver.b(fixedEdges);
            solver.a(reassignAll);
            ((xQ)solver).a(settings);
            // resultEdges is given to the solver before solver.Rx and then passed to
            // representation.V with the start edge.
            Yj resultEdges = graph.SU();
            solver.a(resultEdges);
            solver.Rx();
            // The default start is the graph's m field. The loop replaces it with the first active
            // edge whose shape passes the Acp.SAq.a test against "^", and stops at the first hit,
            // so edge order decides between several such edges.
            Az startEdge = ((zaldaNia.jalsaTro.Algorithms.Graph)graph).m;
            Yo edges = graph.SS();
            while (edges.r)
            {
                Az edge = edges.l;
                string shape = representation.qO(edge);
                if (isActiveEdge(edge) && shape != null && Acp.SAq.a<string, string>(shape, "^", '̓', 821))
                {
                    startEdge = edge;
                    break;
                }
                edges.v();
            }
            representation.V(resultEdges, startEdge, mode);
            representation.V();
            // result is read after both representation.V calls and before representation.YY.
            result = solver.b1();
            representation.YY();
            // The listener given to splitter.b at the start goes to splitter.a here. Each of the
            // four maps created above is then passed to graph.Sw or graph.SF.
            splitter.a(listener);
            graph.Sw(resultEdges);
            graph.Sw(edgeCosts);
            graph.Sw(fixedEdges);
            graph.SF(nodeMap);
        }
        
        /// <summary>
        /// An edge is active when edgeInfo.a(edge) is nonzero and ignoredEdges.Z(edge) is false;
        /// only the edge itself is tested, not its qf edge.
        /// </summary>
        private bool isActiveEdge(Az edge)
        {
            return !ignoredEdges.Z(edge) && edgeInfo.a(edge) != 0;
        }
        
        private bool isFirstKind(Az edge)
        {
            return edgeInfo.a(edge) == 1;
        }
        
        private bool isSecondKind(Az edge)
        {
            return edgeInfo.a(edge) == 2;
        }
        
        /// <summary>
        /// True for kind 1 or kind 2; any other value, including 0, falls through to the lower cost
        /// rules.
        /// </summary>
        private bool hasKind(Az edge)
        {
            return edgeInfo.a(edge) == 1 || edgeInfo.a(edge) == 2;
        }
        
        private bool isAnchorEdge(Az edge)
        {
            // Anchors are recognised in either direction: the edge counts as an anchor if it or
            // the edge from representation.qf is in anchorEdges.
            Az reverse = representation.qf(edge);
            return anchorEdges.Z(edge) || anchorEdges.Z(reverse);
        }
        
        private bool isMedianEdge(Az edge)
        {
            Az reverse = representation.qf(edge);
            return medianEdges.Z(edge) || medianEdges.Z(reverse);
        }
        
        /// <summary>
        /// Gives each graph edge exactly one cost, from the first rule that matches: anchor 700,
        /// kind 1 or 2 gives 500, marked 5, otherwise 1. For example, an anchor edge of kind 2 gets
        /// 700, not 500.
        /// </summary>
        private void assignEdgeCosts(Yj costs)
        {
            Yo edges = graph.SS();
            while (edges.r)
            {
                Az edge = edges.l;
                if (isAnchorEdge(edge))
                {
                    costs.O(edge, 700);
                }
                else if (hasKind(edge))
                {
                    costs.O(edge, 500);
                }
                else if (markedEdges.Z(edge) || markedEdges.Z(representation.qf(edge)))
                {
                    costs.O(edge, 5);
                }
                else
                {
                    costs.O(edge, 1);
                }
                edges.v();
            }
        }
        
        /// <summary>
        /// Builds shapes in stages. First, for each node where qS is false, an upper pass from
        /// edgeInfo.P(node) and a lower pass from edgeInfo.a(node) write shapes and fixed flags. A
        /// pass over qS nodes then handles four-edge nodes. After that, shapes and reverse shapes
        /// are merged into representation, checked, compressed, adjusted at qS nodes and shortened
        /// by pattern, each stage reading what the earlier ones stored.
        /// </summary>
        private void assignShapes(Yj fixedEdges)
        {
            // Both arrays are indexed by edge.K, so every K must lie below graph.t; a slot stays
            // null when no pass writes it.
            string[] shapes = new string[graph.t];
            string[] reverseShapes = new string[graph.t];
            Yu nodes = graph.SK();
            while (nodes.r)
            {
                YG node = nodes.y;
                if (!representation.qS(node))
                {
                    Az upperStart = edgeInfo.P(node);
                    if (upperStart != null)
                    {
                        // -1 means no anchor edge has been seen yet in this walk.
                        int median = -1;
                        jQ candidates = new jQ();
                        int count = 0;
                        // The first walk visits around.E edges from upperStart. count ends as the
                        // index of the last kind-1 edge, so edges of other kinds before it still
                        // fall inside the shaped range. A later anchor overwrites an earlier one.
                        Yo around = node.X(upperStart);
                        for (int index = 0; index < around.E; index++)
                        {
                            Az edge = around.l;
                            if (isFirstKind(edge))
                            {
                                count = index;
                                if (isAnchorEdge(edge))
                                {
                                    median = index;
                                }
                                if (isMedianEdge(edge))
                                {
                                    candidates.Add(index);
                                }
                            }
                            around.Mk();
                        }
                        // Turns the last index into a count. When no kind-1 edge exists, count is
                        // still 0 here and becomes 1, so the start edge alone is shaped.
                        count++;
                        // Without an anchor, median is the lower middle candidate. For candidates
                        // 1, 3, 4 and 6, entry (4-1)/2 = 1 gives index 3. With no candidates,
                        // median is count/2, which is 2 for a count of 4 or 5.
                        if (median < 0)
                        {
                            if (candidates.Count > 0)
                            {
                                int middle = (candidates.Count - 1) / 2;
                                median = jA.K((System.IConvertible)candidates.S(middle));
                            }
                            else
                            {
                                median = count / 2;
                            }
                        }
                        // The second walk restarts at upperStart and covers positions 0 to
                        // count-1. Positions before median get '<' shapes and positions after it
                        // '>' shapes, both fixed true, while the median position is unfixed in the
                        // normal case.
                        around = node.X(upperStart);
                        for (int index = 0; index < count; index++)
                        {
                            Az edge = around.l;
                            string shape = null;
                            if (index < median)
                            {
                                if (groupNodes.Z(node))
                                {
                                    shape = "<^";
                                }
                                else if (isFirstKind(edge))
                                {
                                    shape = "^<^";
                                }
                                else
                                {
                                    shape = "^<+";
                                }
                                fixedEdges.q(edge, true);
                            }
                            else if (index == median)
                            {
                                // For a group node with an even count, such as count 4 and median
                                // 2, the median edge is treated like the earlier ones with "<^"
                                // and fixed true, so this pass leaves no edge unfixed.
                                if (groupNodes.Z(node) && count % 2 != 1)
                                {
                                    shape = "<^";
                                    fixedEdges.q(edge, true);
                                }
                                else
                                {
                                    shape = isFirstKind(edge) ? "^" : "^+";
                                    fixedEdges.q(edge, false);
                                }
                            }
                            else
                            {
                                if (groupNodes.Z(node))
                                {
                                    shape = ">^";
                                }
                                else if (isFirstKind(edge))
                                {
                                    shape = "^>^";
                                }
                                else
                                {
                                    shape = "^>+";
                                }
                                fixedEdges.q(edge, true);
                            }
                            // The reverse entry goes into the slot of representation.qf(edge),
                            // transformed by AhY.K. An edge can end up with both entries, which
                            // the merge pass joins.
                            shapes[edge.K] = shape;
                            reverseShapes[representation.qf(edge).K] = AhY.K(shape);
                            around.Mk();
                        }
                    }
                    
                    // The lower pass mirrors the upper one, counting kind-2 edges from
                    // edgeInfo.a(node).
                    Az lowerStart = edgeInfo.a(node);
                    if (lowerStart != null)
                    {
                        int split = -1;
                        jQ lowerCandidates = new jQ();
                        int lowerCount = 0;
                        // Set when a second anchor turns up, in which case the anchor position is
                        // discarded for the lower middle.
                        bool multipleAnchors = false;
                        Yo lowerAround = node.X(lowerStart);
                        for (int index = 0; index < lowerAround.E; index++)
                        {
                            Az edge = lowerAround.l;
                            if (isSecondKind(edge))
                            {
                                lowerCount = index;
                                if (isAnchorEdge(edge))
                                {
                                    if (split != -1)
                                    {
                                        multipleAnchors = true;
                                    }
                                    split = index;
                                }
                                if (isMedianEdge(edge))
                                {
                                    lowerCandidates.Add(index);
                                }
                            }
                            lowerAround.Mk();
                        }
                        lowerCount++;
                        // Without a usable anchor, split defaults to (lowerCount-1)/2, so
                        // lowerCount 4 gives 1 where the upper pass gives 4/2 = 2. For 5, both
                        // give 2. Median candidates override the default only when there is no
                        // anchor at all.
                        if (split >= 0)
                        {
                            if (multipleAnchors)
                            {
                                split = (lowerCount - 1) / 2;
                            }
                        }
                        else
                        {
                            split = (lowerCount - 1) / 2;
                            if (lowerCandidates.Count > 0)
                            {
                                int lowerMiddle = (lowerCandidates.Count - 1) / 2;
                                split = jA.K((System.IConvertible)lowerCandidates.S(lowerMiddle));
                            }
                        }
                        lowerAround = node.X(lowerStart);
                        // Positions before split get '>' shapes and positions after it '<' shapes,
                        // the reverse of the upper pass, with the same fixed-flag rules.
                        for (int index = 0; index < lowerCount; index++)
                        {
                            Az edge = lowerAround.l;
                            string shape = null;
                            if (index < split)
                            {
                                if (groupNodes.Z(node))
                                {
                                    shape = ">_";
                                }
                                else if (isSecondKind(edge))
                                {
                                    shape = "_>_";
                                }
                                else
                                {
                                    shape = "_>+";
                                }
                                fixedEdges.q(edge, true);
                            }
                            else if (index == split)
                            {
                                if (groupNodes.Z(node) && lowerCount % 2 != 1)
                                {
                                    shape = ">_";
                                    fixedEdges.q(edge, true);
                                }
                                else
                                {
                                    shape = isSecondKind(edge) ? "_" : "_+";
                                    fixedEdges.q(edge, false);
                                }
                            }
                            else
                            {
                                if (groupNodes.Z(node))
                                {
                                    shape = "<_";
                                }
                                else if (isSecondKind(edge))
                                {
                                    shape = "_<_";
                                }
                                else
                                {
                                    shape = "_<+";
                                }
                                fixedEdges.q(edge, true);
                            }
                            shapes[edge.K] = shape;
                            reverseShapes[representation.qf(edge).K] = AhY.K(shape);
                            lowerAround.Mk();
                        }
                    }
                }
                nodes.v();
            }
            
            // Every qS node with a P start edge must have exactly four edges around it, or an
            // exception naming the node is thrown. All four edges are marked unfixed.
            Yu crossings = graph.SK();
            while (crossings.r)
            {
                YG crossing = crossings.y;
                Az start = edgeInfo.P(crossing);
                if (representation.qS(crossing) && start != null)
                {
                    Yo around = crossing.X(start);
                    if (around.E == 4)
                    {
                        Az first = around.l;
                        fixedEdges.q(first, false);
                        around.Mk();
                        Az second = around.l;
                        fixedEdges.q(second, false);
                        around.Mk();
                        Az third = around.l;
                        fixedEdges.q(third, false);
                        around.Mk();
                        Az fourth = around.l;
                        fixedEdges.q(fourth, false);
                        // When the second edge is kind 1, all four edges get shapes, and the
                        // anchor status of the second edge decides which pair carries '<' and '>'.
                        // Otherwise only the first and third get "^" and "_", and the second and
                        // fourth keep any slots set earlier.
                        if (isFirstKind(second))
                        {
                            if (isAnchorEdge(second))
                            {
                                shapes[first.K] = "<^";
                                shapes[second.K] = "^";
                                shapes[third.K] = ">_";
                                shapes[fourth.K] = "_";
                            }
                            else
                            {
                                shapes[first.K] = "^";
                                shapes[second.K] = ">^";
                                shapes[third.K] = "_";
                                shapes[fourth.K] = "<_";
                            }
                            reverseShapes[representation.qf(first).K] = AhY.K(shapes[first.K]);
                            reverseShapes[representation.qf(second).K] = AhY.K(shapes[second.K]);
                            reverseShapes[representation.qf(third).K] = AhY.K(shapes[third.K]);
                            reverseShapes[representation.qf(fourth).K] = AhY.K(shapes[fourth.K]);
                        }
                        else
                        {
                            shapes[first.K] = "^";
                            shapes[third.K] = "_";
                            reverseShapes[representation.qf(first).K] = AhY.K(shapes[first.K]);
                            reverseShapes[representation.qf(third).K] = AhY.K(shapes[third.K]);
                        }
                    }
                    else
                    {
                        throw new System.Exception(QI.b<object, object, object>("Node ", crossing, " is not a crossing!!", 306, 335));
                    }
                }
                crossings.v();
            }
            
            // Where both arrays hold a value for the same K, the stored shape is AuA.U of the two.
            // Where only one does, that one is stored. Edges with neither are not written.
            Yo combineEdges = graph.SS();
            while (combineEdges.r)
            {
                Az edge = combineEdges.l;
                int position = edge.K;
                if (shapes[position] != null && reverseShapes[position] != null)
                {
                    representation.gE(edge, AuA.U<string, string>(shapes[position], reverseShapes[position], 465, 421));
                }
                else if (shapes[position] != null)
                {
                    representation.gE(edge, shapes[position]);
                }
                else if (reverseShapes[position] != null)
                {
                    representation.gE(edge, reverseShapes[position]);
                }
                combineEdges.v();
            }
            
            // Every edge with a shape must have a shaped qf edge, and its shape must pass the
            // Acp.SAq.a test against AhY.K of that shape. Either failure throws, naming the edge.
            Yo checkEdges = graph.SS();
            while (checkEdges.r)
            {
                Az edge = checkEdges.l;
                if (representation.qO(edge) != null)
                {
                    if (representation.qO(representation.qf(edge)) == null)
                    {
                        throw new System.Exception(QI.b<object, object, object>("Reverse shape of ", edge, " is null !", 84, 41));
                    }
                    if (!Acp.SAq.a<string, string>(representation.qO(edge), AhY.K(representation.qO(representation.qf(edge))), 'υ', 947))
                    {
                        object[] parts = new object[6];
                        parts[0] = "Reverse shape of ";
                        parts[1] = edge;
                        parts[2] = " shape: ";
                        parts[3] = representation.qO(edge);
                        parts[4] = " = ";
                        parts[5] = representation.qO(representation.qf(edge));
                        throw new System.Exception(AnA.g(parts, 741, 659));
                    }
                }
                checkEdges.v();
            }
            
            // Each stored shape is replaced by its compressed form, and representation.qp follows
            // the write, as it does after every later shape write in this class.
            Yo compressEdges = graph.SS();
            while (compressEdges.r)
            {
                Az edge = compressEdges.l;
                string shape = representation.qO(edge);
                if (shape != null)
                {
                    shape = this.compressShape(shape);
                    representation.gE(edge, shape);
                    representation.qp(edge);
                }
                compressEdges.v();
            }
            
            // For each qS node, the first four edges from OO() are read. If all four shapes match
            // turn 1, or all four match turn 0, each shape becomes jA.t(shape, 1) and the edge is
            // unfixed. Mixed turns leave the node as it is.
            Yu crossingNodes = graph.SK();
            while (crossingNodes.r)
            {
                YG crossing = crossingNodes.y;
                if (representation.qS(crossing))
                {
                    Yo around = crossing.OO();
                    Az first = around.l;
                    string firstShape = representation.qO(first);
                    around.Mk();
                    Az second = around.l;
                    string secondShape = representation.qO(second);
                    around.Mk();
                    Az third = around.l;
                    string thirdShape = representation.qO(third);
                    around.Mk();
                    Az fourth = around.l;
                    string fourthShape = representation.qO(fourth);
                    if (allMatch(1, firstShape, secondShape, thirdShape, fourthShape) || allMatch(0, firstShape, secondShape, thirdShape, fourthShape))
                    {
                        representation.gE(first, jA.t(firstShape, 1));
                        representation.qp(first);
                        fixedEdges.q(first, false);
                        representation.gE(second, jA.t(secondShape, 1));
                        representation.qp(second);
                        fixedEdges.q(second, false);
                        representation.gE(third, jA.t(thirdShape, 1));
                        representation.qp(third);
                        fixedEdges.q(third, false);
                        representation.gE(fourth, jA.t(fourthShape, 1));
                        representation.qp(fourth);
                        fixedEdges.q(fourth, false);
                    }
                }
                crossingNodes.v();
            }
            
            // The pattern pair depends on whether qS holds for edge.m, edge.N, both or neither.
            // The pattern loses its leading '_' when edge.m qualifies and its trailing '_' when
            // edge.N does, so "_<_<_" becomes "<_<" when both qualify.
            Yo finalEdges = graph.SS();
            while (finalEdges.r)
            {
                Az edge = finalEdges.l;
                string shape = representation.qO(edge);
                if (shape != null)
                {
                    if (representation.qS(edge.m) && representation.qS(edge.N))
                    {
                        // Both calls test the shape read before either call, so the second pattern
                        // is checked against the original string even after the first call
                        // replaced it.
                        replaceShape(edge, shape, "<_<", "<");
                        replaceShape(edge, shape, ">_>", ">");
                    }
                    else if (representation.qS(edge.m))
                    {
                        replaceShape(edge, shape, "<_<_", "<_");
                        replaceShape(edge, shape, ">_>_", ">_");
                    }
                    else if (representation.qS(edge.N))
                    {
                        replaceShape(edge, shape, "_<_<", "_<");
                        replaceShape(edge, shape, "_>_>", "_>");
                    }
                    else
                    {
                        replaceShape(edge, shape, "_<_<_", "_<_");
                        replaceShape(edge, shape, "_>_>_", "_>_");
                    }
                }
                finalEdges.v();
            }
        }
        
        /// <summary>
        /// When the Acp.SAq.a test of shape against pattern passes, the edge's whole shape is
        /// replaced, not just the matched part, and representation.qp is called.
        /// </summary>
        protected void replaceShape(Az edge, string shape, string pattern, string replacement)
        {
            if (Acp.SAq.a<string, string>(shape, pattern, 'ì', 154))
            {
                representation.gE(edge, replacement);
                representation.qp(edge);
            }
        }
        
        /// <summary>
        /// Short-circuits, so later shapes are not examined once one fails.
        /// </summary>
        private bool allMatch(int turn, string first, string second, string third, string fourth)
        {
            return matchesTurn(turn, first) && matchesTurn(turn, second) && matchesTurn(turn, third) && matchesTurn(turn, fourth);
        }
        
        /// <summary>
        /// Returns false for a null shape or one whose dL.y value is below 2. Characters 0 and 1 go
        /// to vn.j and zA.U over directions, which lists ^ &gt; _ &lt; twice, and the second lookup
        /// also receives firstIndex.
        /// </summary>
        private bool matchesTurn(int turn, string shape)
        {
            if (shape == null || dL.y<string>(shape, 'ρ', 990) < 2)
            {
                return false;
            }
            char first = AMn.p<string>(shape, 0, '2', 'p');
            char second = AMn.p<string>(shape, 1, 'Ƕ', 'ƴ');
            string directions = "^>_<^>_<";
            int firstIndex = vn.j<string>(directions, first, 529, 616);
            int secondIndex = zA.U<string>(directions, second, firstIndex, 'Ń', 292);
            // Turn 1 needs secondIndex - firstIndex to be exactly 1; any other turn needs exactly
            // 3. So indices 0 and 1 match turn 1, 0 and 3 match turn 0, and 0 and 2 match neither.
            if (turn != 1)
            {
                return secondIndex - firstIndex == 3;
            }
            return secondIndex - firstIndex == 1;
        }
        
        /// <summary>
        /// Appends a character when it is '&gt;' or '&lt;' or differs from the character read just
        /// before it, so runs of any other repeated character shrink to one. For example,
        /// characters ^ ^ &lt; &lt; _ _ give "^&lt;&lt;_". previous starts as a space, so a leading
        /// space would be dropped.
        /// </summary>
        private string compressShape(string shape)
        {
            System.Text.StringBuilder compressed = new System.Text.StringBuilder();
            char previous = ' ';
            for (int index = 0; index < dL.y<string>(shape, '}', 98); index++)
            {
                char current = AMn.p<string>(shape, index, 'ʨ', '˪');
                if (current == '>' || current == '<' || current != previous)
                {
                    compressed.Append(current);
                }
                previous = current;
            }
            return compressed.ToString();
        }
    }
    
    /// <summary>
    /// Listener that keeps the anchor, ignore, fixed and cost maps of Aos.Rx in step with edges
    /// reported by its callbacks, using splitter.A for the paired edge.
    /// </summary>
    internal sealed class AoB : AnY
    {
        private Yj anchorEdges;
        
        private Yj fixedEdges;
        
        private Yj ignoredEdges;
        
        private Yj edgeCosts;
        
        private AFp splitter;

        public AoB(AFp splitter, Yj anchorEdges, Yj ignoredEdges, Yj fixedEdges, Yj edgeCosts)
        {
            this.anchorEdges = anchorEdges;
            this.ignoredEdges = ignoredEdges;
            this.fixedEdges = fixedEdges;
            this.edgeCosts = edgeCosts;
            this.splitter = splitter;
        }
        
        /// <summary>
        /// Copies the edge's values onto every part and the paired values onto splitter.A of each
        /// part. A null splitter.A(edge) makes all paired flags false. Costs on both sides take the
        /// edge's own cost.
        /// </summary>
        public void Rf(Az edge, Az[] parts)
        {
            bool anchored = anchorEdges.Z(edge);
            bool ignored = ignoredEdges.Z(edge);
            bool isFixed = fixedEdges.Z(edge);
            int cost = edgeCosts.C(edge);
            Az reverse = splitter.A(edge);
            bool reverseAnchored = reverse == null ? false : anchorEdges.Z(reverse);
            bool reverseIgnored = reverse == null ? false : ignoredEdges.Z(reverse);
            bool reverseFixed = reverse == null ? false : fixedEdges.Z(splitter.A(edge));
            Az partReverse = null;
            for (int index = 0; index < parts.Length; index++)
            {
                Az part = parts[index];
                partReverse = splitter.A(part);
                anchorEdges.q(part, anchored);
                anchorEdges.q(partReverse, reverseAnchored);
                ignoredEdges.q(part, ignored);
                ignoredEdges.q(partReverse, reverseIgnored);
                edgeCosts.O(part, cost);
                edgeCosts.O(partReverse, cost);
            }
            // After the loop, partReverse holds splitter.A of the last part, so a fixed pair is
            // recorded on that one edge only. A fixed edge is recorded on parts[0] only. No part
            // is set to false here.
            if (reverseFixed)
            {
                fixedEdges.q(partReverse, true);
            }
            if (isFixed)
            {
                fixedEdges.q(parts[0], true);
            }
        }
        
        /// <summary>
        /// The merged edge is fixed if any part is fixed, and its splitter.A edge is fixed if any
        /// part's splitter.A edge is. Neither is ever cleared.
        /// </summary>
        public void RS(Az[] parts, Az merged)
        {
            bool anyFixed = false;
            bool anyReverseFixed = false;
            for (int index = 0; index < parts.Length; index++)
            {
                Az part = parts[index];
                Az partReverse = splitter.A(part);
                if (fixedEdges.Z(part))
                {
                    anyFixed = true;
                }
                if (fixedEdges.Z(partReverse))
                {
                    anyReverseFixed = true;
                }
            }
            if (anyFixed)
            {
                fixedEdges.q(merged, true);
            }
            if (anyReverseFixed)
            {
                fixedEdges.q(splitter.A(merged), true);
            }
            
            // Anchor, ignore and cost come from parts[0] and its splitter.A edge alone, so values
            // held only by other parts are lost. Both sides of the merged edge get parts[0]'s own
            // cost.
            bool anchored = anchorEdges.Z(parts[0]);
            bool ignored = ignoredEdges.Z(parts[0]);
            int cost = edgeCosts.C(parts[0]);
            Az firstReverse = splitter.A(parts[0]);
            bool reverseAnchored = anchorEdges.Z(firstReverse);
            bool reverseIgnored = ignoredEdges.Z(firstReverse);
            Az mergedReverse = splitter.A(merged);
            anchorEdges.q(merged, anchored);
            anchorEdges.q(mergedReverse, reverseAnchored);
            ignoredEdges.q(merged, ignored);
            ignoredEdges.q(mergedReverse, reverseIgnored);
            edgeCosts.O(merged, cost);
            edgeCosts.O(mergedReverse, cost);
        }
        
        public void bg(Az edge, Ahs[] first, Ahs[] second)
        {
        }
        
        public void bf(Az edge, Ahs[] first, Ahs[] second)
        {
        }
    }
    
    internal sealed partial class AoR : AnF
    {
        /// <summary>
        /// AoR wraps the AnF passed to its constructor and keeps a YW in ciw. g refuses to return
        /// it until created is true.
        /// </summary>
        private AnF inner;
        private AFp splitter;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private bool created;
        
        /// <summary>
        /// Stores the planarizer, starts ciw as a new YW and clears created.
        /// </summary>
        public AoR(AnF planarizer)
        {
            inner = null;
            inner = planarizer;
            ciw = new YW();
            created = false;
        }
        
        /// <summary>
        /// Returns ciw only while created is true; otherwise it throws with an execution-order
        /// message.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public YW g()
        {
            if (created)
            {
                return ciw;
            }
            throw new System.Exception("Invalid Execution Order: call \'createPlanarization\' first!");
        }
        
        /// <summary>
        /// Looks up each graph node's list with lists.E; when that returns null, a new YW is
        /// created and passed to lists.v. The node's edges from OO() are appended in that order.
        /// Entries are added, not replaced, so a second call repeats them.
        /// </summary>
        protected void collectEdgeOrders(Yv lists)
        {
            Yu nodes = graph.SK();
            YG node;
            YW list;
            while (nodes.r)
            {
                node = nodes.y;
                list = (YW) lists.E(node);
                if (list == null)
                {
                    list = new YW();
                    lists.v(node, list);
                }
                Yo edges = node.OO();
                while (edges.r)
                {
                    list.Add(edges.l);
                    edges.v();
                }
                nodes.v();
            }
        }
        
        /// <summary>
        /// Gives each node an SGx comparer over its list from lists, so collectEdgeOrders must have
        /// filled lists for every node first. Both methods read the graph field, which must be set
        /// beforehand.
        /// </summary>
        private void sortEdges(Yv lists)
        {
            Yu nodes = graph.SK();
            while (nodes.r)
            {
                YG node = nodes.y;
                YW list = (YW) lists.E(node);
                node.y(new AoR.SGx(list));
                nodes.v();
            }
        }
        
        /// <summary>
        /// Every edge of source is added to the returned list and passed to source.d while the
        /// iteration continues.
        /// </summary>
        private YW removeEdges(zaldaNia.jalsaTro.Algorithms.Graph source)
        {
            YW removed = new YW();
            Yo edges = source.SS();
            while (edges.r)
            {
                Az edge = edges.l;
                removed.Add(edge);
                source.d(edge);
                edges.v();
            }
            return removed;
        }
        
        public void D()
        {
        }
        
        /// <summary>
        /// Compares edges by their position in a given list
        /// </summary>
        private sealed class SGx : System.Collections.IComparer
        {
            private YW order;
            
            public SGx(YW order)
            {
                this.order = order;
            }
            
            /// <summary>
            /// Both arguments must be Az, or the casts throw. The result comes from AB.m applied to
            /// the two IndexOf positions in order.
            /// </summary>
            public int Compare(object first, object second)
            {
                Az left = (Az) first;
                Az right = (Az) second;
                return AB.m(order.IndexOf(left), order.IndexOf(right));
            }
        }
    }
    
    /// <summary>
    /// Same listener pattern as AoB, carrying five Yj mark maps instead.
    /// </summary>
    internal sealed class AoL : AnY
    {
        private Yj firstMarks;
        private Yj secondMarks;
        private Yj sharedMarks;
        private Yj thirdMarks;
        private Yj fourthMarks;
        private AFp splitter;
        
        public AoL(AFp splitter, Yj firstMarks, Yj secondMarks, Yj sharedMarks, Yj thirdMarks, Yj fourthMarks)
        {
            this.firstMarks = firstMarks;
            this.secondMarks = secondMarks;
            this.sharedMarks = sharedMarks;
            this.thirdMarks = thirdMarks;
            this.fourthMarks = fourthMarks;
            this.splitter = splitter;
        }
        
        /// <summary>
        /// Each part and its splitter.A edge receive the values of the edge and of its splitter.A
        /// edge. A null splitter.A(edge) makes the paired first to fourth values false.
        /// </summary>
        public void Rf(Az edge, Az[] parts)
        {
            bool first = firstMarks.Z(edge);
            bool second = secondMarks.Z(edge);
            bool shared = sharedMarks.Z(edge);
            bool third = thirdMarks.Z(edge);
            bool fourth = fourthMarks.Z(edge);
            Az reverse = splitter.A(edge);
            bool reverseFourth = reverse == null ? false : fourthMarks.Z(reverse);
            bool reverseFirst = reverse == null ? false : firstMarks.Z(reverse);
            bool reverseSecond = reverse == null ? false : secondMarks.Z(reverse);
            bool reverseThird = reverse == null ? false : thirdMarks.Z(reverse);
            for (int index = 0; index < parts.Length; index++)
            {
                Az part = parts[index];
                Az partReverse = splitter.A(part);
                firstMarks.q(part, first);
                firstMarks.q(partReverse, reverseFirst);
                thirdMarks.q(part, third);
                thirdMarks.q(partReverse, reverseThird);
                secondMarks.q(part, second);
                secondMarks.q(partReverse, reverseSecond);
                fourthMarks.q(part, fourth);
                fourthMarks.q(partReverse, reverseFourth);
                // sharedMarks gets the edge's own value on both sides, unlike the other four maps.
                sharedMarks.q(part, shared);
                sharedMarks.q(partReverse, shared);
            }
        }
        
        /// <summary>
        /// Every value, including the paired ones, comes from parts[0] and splitter.A(parts[0]).
        /// Marks that only other parts hold are lost.
        /// </summary>
        public void RS(Az[] parts, Az merged)
        {
            bool first = firstMarks.Z(parts[0]);
            bool shared = sharedMarks.Z(parts[0]);
            bool third = thirdMarks.Z(parts[0]);
            bool second = secondMarks.Z(parts[0]);
            bool fourth = fourthMarks.Z(parts[0]);
            Az firstReverse = splitter.A(parts[0]);
            bool reverseFirst = firstMarks.Z(firstReverse);
            bool reverseThird = thirdMarks.Z(firstReverse);
            bool reverseSecond = secondMarks.Z(firstReverse);
            bool reverseFourth = fourthMarks.Z(firstReverse);
            Az mergedReverse = splitter.A(merged);
            firstMarks.q(merged, first);
            firstMarks.q(mergedReverse, reverseFirst);
            secondMarks.q(merged, second);
            secondMarks.q(mergedReverse, reverseSecond);
            thirdMarks.q(merged, third);
            thirdMarks.q(mergedReverse, reverseThird);
            sharedMarks.q(merged, shared);
            sharedMarks.q(mergedReverse, shared);
            fourthMarks.q(merged, fourth);
            fourthMarks.q(mergedReverse, reverseFourth);
        }
        
        public void bg(Az edge, Ahs[] first, Ahs[] second)
        {
        }
        
        public void bf(Az edge, Ahs[] first, Ahs[] second)
        {
        }
    }
}
