/*
 * Places groups of nodes along the layer axis relative to nodes that are already placed. L takes
 * the groups in order. For each one, CreateLayerLines rebuilds the layers from the placed nodes,
 * with AssignLayers merging overlapping node extents into layers centered on their intervals, and
 * returns the free layer lines the group may use. The group is then moved onto the first line and
 * joins the placed set. The O overloads compute a pKF band for a group and turn it into Hqa
 * segments. layerIndices and layerPositions are shared state that AssignLayers resets and AddLayer
 * extends.
 */
namespace E
{
    using System;
    
    
    internal sealed class HqN
    {
        
        /// <summary>
        /// Passed into HqN's HHM.d calls together with the padded extent by GetStart, GetEnd and
        /// their cross-axis versions; with margin, sizeFactor and maxSize it decides the interval
        /// length each node occupies.
        /// </summary>
        private double minSize;
        
        /// <summary>
        /// Added twice, once per side, and not scaled by sizeFactor, so a box of extent 20 with
        /// margin 5 and sizeFactor 1 yields 30 before the HHM.d calls.
        /// </summary>
        private double margin;
        
        /// <summary>
        /// Layer index per node, filled by AssignLayers and raised by one for every node when
        /// AddLayer adds a layer in front, so the indices keep pointing at the right entries of
        /// layerPositions.
        /// </summary>
        private Sa layerIndices;
        
        /// <summary>
        /// Center coordinate of each layer, indexed by layer number; CreateLayerLines reads it to
        /// place its lines.
        /// </summary>
        private Sy layerPositions;
        
        /// <summary>
        /// Gap kept between a group or label and neighbouring nodes in the second O overload; 30
        /// unless set through a(double).
        /// </summary>
        private double distance;
        
        /// <summary>
        /// Used by the first O overload to turn a band into segments aligned with another group
        /// when alignToLayers is set.
        /// </summary>
        internal HqW cbj;
        
        private double sizeFactor = 1;
        
        private double maxSize = double.MaxValue;
        
        /// <summary>
        /// Step used by AddLayer when fewer than two layer positions exist to measure the spacing
        /// from.
        /// </summary>
        private static double DefaultLayerDistance = 30;
        
        public HqN()
        {
            this.distance = 30;
            this.cbj = new HqW();
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(double value)
        {
            this.distance = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public double a()
        {
            return this.distance;
        }
        
        /// <summary>
        /// Returns a map from each group to its candidate lines. The order of groups matters: each
        /// group is laid out against placed, which starts as a copy of nodes and grows by every
        /// processed group. For example, if the first line lies at y 120 and the group's B() node
        /// sits at 100, the whole group is shifted by +20 on y.
        /// </summary>
        public SF L(Sk graph, SS[] groups, SS nodes)
        {
            SS placed = new SS(nodes);
            SF result = new oB();
            for (int index = 0; (index < groups.Length); index = (index + 1))
            {
                SS group = groups[index];
                ai lines = this.CreateLayerLines(graph, group, placed);
                result.U(group, lines);
                // Every branch of CreateLayerLines adds at least one line before returning.
                Hv first = ((Hv)(lines.P));
                // Both endpoints of a layer line share one y, so the difference to the B() node's
                // position is the shift that puts that node on the line.
                double offset = (first.j.t - graph.D(group.B()));
                aG.T(graph, group.D(), 0, offset);
                // Adding the group only after the move means later groups are layered against its
                // new position.
                placed.P(((Sv)(group)));
            }
            return result;
        }
        
        /// <summary>
        /// Builds the band for group with the second overload. It then either asks cbj for segments
        /// aligned with otherGroup, or returns one zero-cost horizontal segment at the band
        /// anchor's y. That segment runs from one graph width left of minX to one width right of
        /// maxX. For example, bounds 0..100 give x from -100 to 200.
        /// </summary>
        public Hqa O(Sk graph, SS group, SS otherGroup, Sa nodeSet, SF edgeLists, Ha origin, bool alignToLayers, Hqo area, Sa labelNodes, Sa labelSizes)
        {
            Se bounds = graph.gT();
            double minX = ((Hl)bounds).d;
            double maxX = ((Hl)bounds).j;
            SW edges = ((SW)(edgeLists.gl(group)));
            HqN.pKF box = this.O(graph, group, nodeSet, edges, origin, area, labelNodes, labelSizes);
            Hqa segments = null;
            if (alignToLayers)
            {
                return this.cbj.M(graph, otherGroup, group, box, origin, true);
            }
            else
            {
                segments = new ZZ(HqS.pUm.Q);
                HqS.pUm segment = new HqS.pUm(new Ha((minX - (maxX - minX)), box.a().t), new Ha((maxX + (maxX - minX)), box.a().t), 0);
                segments.Add(segment);
            }
            return segments;
        }
        
        /// <summary>
        /// Finds the y range where group can be placed. Label groups, whose B() node is in
        /// labelNodes, are centered between their edge neighbours and resized. Other groups are
        /// placed by scoring candidates derived from the edges. In both cases the box spans three
        /// graph widths, starting one width left of minX. Its anchor has origin's m coordinate and
        /// the chosen y.
        /// </summary>
        public HqN.pKF O(Sk graph, SS group, Sa nodeSet, SW edges, Ha origin, Hqo area, Sa labelNodes, Sa labelSizes)
        {
            Se bounds = graph.gT();
            double minX = ((Hl)bounds).d;
            double maxX = ((Hl)bounds).j;
            double minY = bounds.t;
            double maxY = ((Hl)bounds).w;
            double height = (maxY - minY);
            Hl groupBounds = aG.ll(graph, group.D());
            double groupTop = groupBounds.t;
            if (labelNodes.V(group.B()))
            {
                Wq edgeFinder = new Wq(graph);
                SN groupNode = group.B();
                // Missing edge lists become empty ones, so the count test and loops below can run.
                SW inEdges = edgeFinder.tt(groupNode) ?? new SW();
                SW outEdges = edgeFinder.tn(groupNode) ?? new SW();
                // Only when the finder reports no edges at all are the node's own edge lists used.
                if ((inEdges.i == 0) && (outEdges.i == 0))
                {
                    inEdges.P(((HI)(groupNode.pK())));
                    outEdges.P(((HI)(groupNode.pu())));
                }
                // upper ends as the largest source position among the in-edges; it starts at minY,
                // and hasUpper only becomes true for a source strictly beyond minY.
                double upper = minY;
                bool hasUpper = false;
                for (SH inCursor = inEdges.u(); inCursor.m; inCursor.J())
                {
                    HZ inEdge = inCursor.s;
                    if ((graph.D(inEdge.j) > upper))
                    {
                        upper = graph.D(inEdge.j);
                        hasUpper = true;
                    }
                }
                // lower ends as the smallest target position among the out-edges, starting at maxY
                // with the same strict test.
                double lower = maxY;
                bool hasLower = false;
                for (SH outCursor = outEdges.u(); outCursor.m; outCursor.J())
                {
                    HZ outEdge = outCursor.s;
                    if ((graph.D(outEdge.L) < lower))
                    {
                        lower = graph.D(outEdge.L);
                        hasLower = true;
                    }
                }
                double available = 0;
                He labelSize = ((He)(labelSizes.q(groupNode)));
                double labelHeight = labelSize.H;
                // Without neighbours on both sides there is no gap to fit into, so the label's own
                // height is offered as the available space.
                if (hasUpper && hasLower)
                {
                    available = (lower - upper);
                }
                else
                {
                    available = labelHeight;
                }
                double newHeight = HHM.d(labelHeight, available, 528, 610);
                He newSize = new He(labelSize.B, newHeight);
                // The new height is written both to labelSizes and to the graph, while the width B
                // is kept.
                labelSizes.q(groupNode, newSize);
                graph.X(groupNode, newSize);
                double center = 0;
                HF insetsProvider = graph.gJ(NH.s);
                Sl insets = SC.ET(insetsProvider.q(groupNode));
                // Example: upper 100 and lower 200 give center 150. With only an upper neighbour
                // the label sits below it by half its height, distance and inset j. With only a
                // lower one it sits above, using inset X. With neither, center stays 0.
                if (hasUpper && hasLower)
                {
                    center = (upper + (lower - upper) / 2);
                }
                else if (hasUpper)
                {
                    center = (upper + (newSize.H / 2) + this.distance + insets.j);
                }
                else if (hasLower)
                {
                    center = (lower - (newSize.H / 2) - this.distance - insets.X);
                }
                HqN.pKF labelBox = new HqN.pKF((minX - (maxX - minX)), (center - (newHeight / 2)), ((maxX - minX) * 3), newHeight, new Ha(origin.m, center));
                return labelBox;
            }
            // Offset of each group node's top from the group's top, so a candidate computed at one
            // node can be expressed as a position of the group's top.
            Sa offsets = graph.RY();
            for (So nodeCursor = group.D(); nodeCursor.m; nodeCursor.J())
            {
                SN node = nodeCursor.w;
                double offset = (graph.wc(node).t - groupTop);
                offsets.r(node, offset);
            }
            // One slot per edge. An edge with neither end in nodeSet leaves its slot null, and
            // when both ends are in nodeSet the P candidate replaces the E one.
            HqN.pKn[] candidates = new HqN.pKn[edges.i];
            int candidateIndex = 0;
            for (SH edgeCursor = edges.u(); edgeCursor.m; edgeCursor.J())
            {
                HZ edge = edgeCursor.s;
                if (nodeSet.V(edge.j))
                {
                    // E candidate: the lowest allowed group top below a placed source. Example: a
                    // source at 100 with extent 40, distance 30 and target offset 10 gives 100 +
                    // 20 + 30 - 10 = 140.
                    double belowSource = (graph.D(edge.j) + (graph.wU(edge.j) / 2) + this.distance - offsets.r(edge.L));
                    candidates[candidateIndex] = new HqN.pKn(belowSource, HqN.pKn.E);
                }
                if (nodeSet.V(edge.L))
                {
                    double sourceHeight = graph.wU(edge.j);
                    // P candidate: the highest allowed group top above a placed target, leaving
                    // room for the target's half extent, distance and the source's full extent,
                    // corrected by the source's offset.
                    double aboveTarget = (graph.D(edge.L) - (graph.wU(edge.L) / 2) - this.distance - sourceHeight - offsets.r(edge.j));
                    candidates[candidateIndex] = new HqN.pKn(aboveTarget, HqN.pKn.P);
                }
                candidateIndex = (candidateIndex + 1);
            }
            graph.oc(offsets);
            // Starting values hold when no candidate exists: position 0 and both spaces equal to
            // the whole graph height.
            int bestCount = 0;
            double bestPosition = 0;
            double bestAfter = height;
            double bestBefore = height;
            // Each candidate scores one point for every P candidate at or after it and every E
            // candidate at or before it, itself included. The smallest such gaps bound the band.
            // Only a strictly higher count replaces the best, so ties keep the earliest candidate.
            // Example: E@10, E@30 and P@50 score 2, 3 and 3; 30 wins with before 0 and after 20.
            for (int current = 0; (current < candidates.Length); current = (current + 1))
            {
                if (candidates[current] != null)
                {
                    double position = candidates[current].a();
                    int count = 0;
                    double spaceAfter = height;
                    double spaceBefore = height;
                    for (int other = 0; (other < candidates.Length); other = (other + 1))
                    {
                        if (candidates[other] != null)
                        {
                            if ((candidates[other].a() >= position) 
                                        && (candidates[other].b() == HqN.pKn.P))
                            {
                                double gapAfter = (candidates[other].a() - position);
                                if ((gapAfter < spaceAfter))
                                {
                                    spaceAfter = gapAfter;
                                }
                                count = (count + 1);
                            }
                            if ((candidates[other].a() <= position) 
                                        && (candidates[other].b() == HqN.pKn.E))
                            {
                                double gapBefore = (position - candidates[other].a());
                                if ((gapBefore < spaceBefore))
                                {
                                    spaceBefore = gapBefore;
                                }
                                count = (count + 1);
                            }
                        }
                    }
                    if ((count > bestCount))
                    {
                        bestCount = count;
                        bestPosition = position;
                        bestBefore = spaceBefore;
                        bestAfter = spaceAfter;
                    }
                }
            }
            // Candidates describe the group's top edge; adding half the group height turns the
            // winner into a center, and the band is laid out around that center with the gaps
            // found above.
            bestPosition = (bestPosition + (groupBounds.S / 2));
            double left = (minX - (maxX - minX));
            double width = ((maxX - minX) * 3);
            double top = (bestPosition - bestBefore);
            double boxHeight = (bestBefore + bestAfter);
            HqN.pKF result = new HqN.pKF(left, top, width, boxHeight, new Ha(origin.m, bestPosition));
            return result;
        }
        
        /// <summary>
        /// Rebuilds the layers from nodes. It then finds the highest layer among the group's
        /// predecessors and the lowest among its successors, counting only those in nodes. It
        /// returns horizontal lines at the centers of the layers the group may use. Lines run from
        /// R left of the bounds' d to 2R right of it.
        /// </summary>
        private ai CreateLayerLines(Sk graph, SS group, SS nodes)
        {
            double spacing = graph.gT().R;
            double left = (((Hl)graph.gT()).d - spacing);
            double right = (((Hl)graph.gT()).d + (2 * spacing));
            ai lines = new ai();
            // maxLayer starts at 0 and minLayer at the top layer, so a group without predecessors
            // is handled as if one sat on layer 0.
            int maxLayer = 0;
            int lastLayer = this.AssignLayers(graph, nodes);
            int minLayer = lastLayer;
            int predecessorCount = 0;
            int successorCount = 0;
            for (So nodeCursor = group.D(); nodeCursor.m; nodeCursor.J())
            {
                SN node = nodeCursor.w;
                for (So predecessorCursor = node.pn(); predecessorCursor.m; predecessorCursor.J())
                {
                    SN predecessor = predecessorCursor.w;
                    if (nodes.Contains(predecessor))
                    {
                        predecessorCount = (predecessorCount + 1);
                        int predecessorLayer = this.layerIndices.y(predecessor);
                        if ((predecessorLayer > maxLayer))
                        {
                            maxLayer = predecessorLayer;
                        }
                    }
                }
                for (So successorCursor = node.py(); successorCursor.m; successorCursor.J())
                {
                    SN successor = successorCursor.w;
                    if (nodes.Contains(successor))
                    {
                        successorCount = (successorCount + 1);
                        int successorLayer = this.layerIndices.y(successor);
                        if ((successorLayer < minLayer))
                        {
                            minLayer = successorLayer;
                        }
                    }
                }
            }
            // No free layer lies strictly between predecessors and successors, so one line goes
            // next to the side with more neighbours: before minLayer when successors outnumber
            // predecessors, otherwise after maxLayer. A layer is added first when that spot lies
            // outside the existing range.
            if ((maxLayer >= (minLayer - 1)))
            {
                if ((predecessorCount < successorCount))
                {
                    // AddLayer at the front raises every node index by one, so minLayer is raised
                    // too, to keep naming the same layer.
                    if ((minLayer <= 0))
                    {
                        this.AddLayer(nodes, true, group);
                        minLayer = (minLayer + 1);
                    }
                    double beforePosition = SC.D(((double)(this.layerPositions.J((minLayer - 1)))));
                    Hv beforeLine = new Hv(new Ha(left, beforePosition), new Ha(right, beforePosition));
                    lines.Add(beforeLine);
                }
                else
                {
                    // maxLayer is the top layer here, so a layer is appended to obtain a position
                    // at maxLayer + 1.
                    if (!(maxLayer < lastLayer))
                    {
                        this.AddLayer(nodes, false, group);
                        lastLayer = (lastLayer + 1);
                    }
                    double afterPosition = SC.D(((double)(this.layerPositions.J((maxLayer + 1)))));
                    Hv afterLine = new Hv(new Ha(left, afterPosition), new Ha(right, afterPosition));
                    lines.Add(afterLine);
                }
            }
            else if ((predecessorCount == 0) 
                        && (successorCount == 0))
            {
                // Only reached when the group has no neighbours and there are at least three
                // layers. With lastLayer 1 or 0, 0 >= lastLayer - 1 holds, so the first branch
                // puts the line after layer 0 instead.
                double firstPosition = SC.D(((double)(this.layerPositions.J(0))));
                Hv firstLine = new Hv(new Ha(left, firstPosition), new Ha(right, firstPosition));
                lines.Add(firstLine);
            }
            else
            {
                // One line per free layer between the neighbours. For example, maxLayer 1 and
                // minLayer 4 give lines at layers 2 and 3.
                for (int layer = (maxLayer + 1); (layer < minLayer); layer = (layer + 1))
                {
                    double position = SC.D(((double)(this.layerPositions.J(layer))));
                    Hv line = new Hv(new Ha(left, position), new Ha(right, position));
                    lines.Add(line);
                }
                // Without predecessors, lines.q() is applied to the list of gap lines, unless it holds
                // only one.
                if ((predecessorCount == 0) && (minLayer - maxLayer > 2))
                {
                    lines.q();
                }
            }
            return lines;
        }
        
        /// <summary>
        /// Extends layerPositions by one layer, in front of the first or after the last, using the
        /// spacing of the two nearest layers. For example, positions 10 and 40 give a front layer
        /// at -20. A single position 10 also gives -20, through the default step 30.
        /// </summary>
        private void AddLayer(SS nodes, bool atFront, SS group)
        {
            double step = HqN.DefaultLayerDistance;
            if (atFront)
            {
                // Raising every node's index keeps each node on its old layer once the new
                // position occupies index 0.
                for (So cursor = nodes.D(); cursor.m; cursor.J())
                {
                    SN node = cursor.w;
                    int layer = (this.layerIndices.y(node) + 1);
                    this.layerIndices.y(node, layer);
                }
                double first = 0;
                if ((this.layerPositions.get_Count() > 0))
                {
                    first = SC.D(((double)(this.layerPositions.J(0))));
                }
                if ((this.layerPositions.get_Count() > 1))
                {
                    double second = SC.D(((double)(this.layerPositions.J(1))));
                    step = (second - first);
                }
                this.layerPositions.o(0, ((double?)((first - step))));
            }
            else
            {
                // Appending needs no index change; the last two positions give the step, so 70 and
                // 100 give a new layer at 130.
                double last = 0;
                if ((this.layerPositions.get_Count() > 0))
                {
                    last = SC.D(((double)(this.layerPositions.J((this.layerPositions.get_Count() - 1)))));
                }
                if ((this.layerPositions.get_Count() > 1))
                {
                    double previous = SC.D(((double)(this.layerPositions.J((this.layerPositions.get_Count() - 2)))));
                    step = (last - previous);
                }
                this.layerPositions.Add(((double?)((last + step))));
            }
        }
        
        /// <summary>
        /// Resets layerIndices and layerPositions and sorts nodes by GetStart. It sweeps them in
        /// that order and opens a new layer whenever a node starts strictly after the current
        /// layer's end, so touching or overlapping nodes share a layer. Each layer's position is
        /// the center of its merged interval. Returns the highest layer index. Example: intervals
        /// 0–10, 5–12 and 20–30 give layer 0 at 6 and layer 1 at 25, returning 1.
        /// </summary>
        private int AssignLayers(Sk graph, SS nodes)
        {
            int layer = 0;
            this.layerIndices = oq.u();
            this.layerPositions = new Sy();
            SN[] sorted = nodes.u();
            ol.f(sorted, new HqN.pKY(this, graph));
            double start;
            double end;
            if (((sorted != null) 
                        && (sorted.Length > 0)))
            {
                start = graph.ww(sorted[0]);
                end = (graph.wU(sorted[0]) + start);
                this.layerIndices.y(sorted[0], 0);
                for (int index = 1; (index < sorted.Length); index = (index + 1))
                {
                    SN node = sorted[index];
                    double nodeStart = this.GetStart(graph, node);
                    double nodeEnd = this.GetEnd(graph, node);
                    if ((nodeStart > end))
                    {
                        double center = (start + ((end - start) / 2));
                        this.layerPositions.o(layer, center);
                        layer = (layer + 1);
                        start = nodeStart;
                        end = nodeEnd;
                    }
                    else if ((nodeEnd > end))
                    {
                        end = nodeEnd;
                    }
                    this.layerIndices.y(node, layer);
                }
            }
            else
            {
                // With no nodes, a single position is stored at index 0 and 0 is returned.
                this.layerPositions.o(layer, oq.Yl.H(0, 595, 'ȵ'));
                return layer;
            }
            double lastCenter = (start + ((end - start) / 2));
            this.layerPositions.o(layer, lastCenter);
            return layer;
        }
        
        /// <summary>
        /// Start of an interval of length size centered on the box's center along j and V. Example:
        /// j 10, V 20 and size 30 give 10 + 0.5 × (20 - 30) = 5, while GetEnd gives 35.
        /// </summary>
        protected double GetStart(Sk graph, SN node)
        {
            oX box = graph.gU(node);
            double size = HHM.d(this.minSize, HHM.d(this.maxSize, ((this.margin * 2) 
                            + (box.V * this.sizeFactor)), 565, 580), 871, 789);
            return (box.j + (0.5 * (box.V - size)));
        }
        
        /// <summary>
        /// Uses the same size computation as GetStart, so start and end stay symmetric around the
        /// box's center.
        /// </summary>
        protected double GetEnd(Sk graph, SN node)
        {
            oX box = graph.gU(node);
            double size = HHM.d(this.minSize, HHM.d(this.maxSize, ((this.margin * 2) 
                            + (box.V * this.sizeFactor)), 773, 884), 133, 247);
            return (box.j + (0.5 * (box.V + size)));
        }
        
        /// <summary>
        /// Cross-axis counterpart of GetStart, using G and P of the same box.
        /// </summary>
        protected double GetCrossStart(Sk graph, SN node)
        {
            oX box = graph.gU(node);
            double size = HHM.d(this.minSize, HHM.d(this.maxSize, ((this.margin * 2) 
                            + (box.P * this.sizeFactor)), 118, 7), 915, 993);
            return (box.G + (0.5 * (box.P - size)));
        }
        
        protected double GetCrossEnd(Sk graph, SN node)
        {
            oX box = graph.gU(node);
            double size = HHM.d(this.minSize, HHM.d(this.maxSize, ((this.margin * 2) 
                            + (box.P * this.sizeFactor)), 845, 828), 31, 109);
            return (box.G + (0.5 * (box.P + size)));
        }
        
        /// <summary>
        /// A candidate group position with a kind. In this class only E, a lower bound from a
        /// placed source, and P, an upper bound from a placed target, are created.
        /// </summary>
        internal sealed class pKn
        {
            
            private double position;
            
            private sbyte kind;
            
            public static sbyte E = 0;
            
            public static sbyte P = 1;
            
            public static sbyte u = 2;
            
            public static sbyte C = 3;
            
            internal pKn(double position, sbyte kind)
            {
                this.kind = kind;
                this.position = position;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public sbyte b()
            {
                return this.kind;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public void a(sbyte value)
            {
                this.kind = value;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public double a()
            {
                return this.position;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public void a(double value)
            {
                this.position = value;
            }
        }
        
        /// <summary>
        /// Rectangle with an anchor point; the second O overload returns it as a group's band, with
        /// the anchor marking the chosen position.
        /// </summary>
        public sealed class pKF : Hj
        {
            
            private Ha anchor;
            
            public pKF(double x, double y, double width, double height, Ha anchor) : 
                    base(x, y, width, height)
            {
                this.anchor = anchor;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public Ha a()
            {
                return this.anchor;
            }
            
            [System.Runtime.CompilerServices.SpecialName()]
            public void a(Ha value)
            {
                this.anchor = value;
            }
            
            /// <summary>
            /// Union with another rectangle through Hl.Xl; the result keeps this box's anchor.
            /// </summary>
            public HqN.pKF a(Hj other)
            {
                Hl.Xl first = new Hl.Xl(base.M, b_, ((He)this).B, H);
                Hl.Xl second = new Hl.Xl(other.M, other.b_, ((He)other).B, other.H);
                Hl union = first.T(second);
                return new HqN.pKF(union.i, union.Q, union.R, union.S, this.a());
            }
        }
        
        /// <summary>
        /// Orders nodes by their GetStart values for the sweep in AssignLayers.
        /// </summary>
        private sealed class pKY : System.Collections.IComparer
        {
            
            private readonly Sk graph;

            private readonly HqN layout;

            public pKY(HqN layout, Sk graph)
            {
                this.layout = layout;
                this.graph = graph;
            }
            
            public int Compare(object first, object second)
            {
                return HM.l((this.layout.GetStart(this.graph, ((SN)(first)))), (this.layout.GetStart(this.graph, ((SN)(second)))));
            }
        }
    }
}
