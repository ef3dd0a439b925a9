/*
 * Picks horizontal bands at which node groups of a laid-out graph are separated. Q handles the
 * groups in order. For each group it uses AssignRows to cluster nodes into rows by their widened
 * ranges, then CreateRowIntervals to pick a free row, and shifts the group onto that row. L finds
 * a band for a node set, either around a connector node resized to bridge its neighbors or at the
 * slot position on which the most edge constraints agree. It returns either T's lines or one wide
 * line through the band's center. rowOfNode and rowPositions hold only the rows from the latest
 * AssignRows call, plus any rows AddRow appended.
 */
namespace S
{
    internal sealed class DXf
    {
        /// <summary>
        /// maxExtension, margin, extensionFactor and maxAllowedExtension together set how far
        /// GetRangeStart and its siblings widen a node's range.
        /// </summary>
        private double maxExtension;

        private double margin;
        /// <summary>
        /// Maps each node to a row index. rowPositions holds one coordinate per row at the matching
        /// index, and AssignRows replaces both.
        /// </summary>
        private eX rowOfNode;

        private KD rowPositions;

        /// <summary>
        /// Default 30; the gap L keeps between a node and a slot or connector.
        /// </summary>
        private double spacing;

        internal DXH T;

        private double extensionFactor = 1;

        private double maxAllowedExtension = double.MaxValue;

        public DXf()
        {
            spacing = 30;
            T = new DXH();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            spacing = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return spacing;
        }

        /// <summary>
        /// Groups are handled in array order. Each group's interval is computed against edges2,
        /// which starts as a copy of edges and is passed each finished group through edges2.p. RG.U
        /// is then given (0, offset), where offset is the interval's y minus the Q coordinate of
        /// the group's M() node. The returned KP maps each group to its interval list.
        /// </summary>
        public KP Q(KX graph, eK[] pagegroups, eK edges)
        {
            eK edges2 = new eK(edges);
            KP p = new Ks();
            for (int i = 0; i < pagegroups.Length; i++)
            {
                eK edges3 = pagegroups[i];
                DX heights = CreateRowIntervals(graph, edges3, edges2);
                p.N(edges3, heights);
                DH heightInterval = (DH) heights.a;
                double offset = heightInterval.L.b_ - graph.Q(edges3.M());
                RG.U(graph, edges3.H(), 0, offset);
                edges2.p((KL) edges3);
            }

            return p;
        }

        /// <summary>
        /// With cutEdges, T.V scans otherNodes against nodes with forceOuter on, inside the band
        /// from the other overload. Otherwise one line at the band center's y spans three graph
        /// widths: left 0 and right 100 give a line from -100 to 200.
        /// </summary>
        public DXO L(KX graph, eK nodes, eK otherNodes, eX sourceMarks, KP edgeMap, DR location, bool cutEdges, DXM pageMap, eX connectorNodes, eX nodeSizes)
        {
            Ku graphBounds = graph.Oy();
            double left = ((Ds) graphBounds).L;
            double right = ((Ds) graphBounds).A;
            eM edges = (eM) edgeMap.Ox(nodes);
            DXf.NVK box = L(graph, nodes, sourceMarks, edges, location, pageMap, connectorNodes, nodeSizes);
            DXO result;
            if (cutEdges)
            {
                result = T.V(graph, otherNodes, nodes, box, location, true);
            }
            else
            {
                result = new DLX(DXs.NVr.h);
                DXs.NVr line = new DXs.NVr(new DR(left - (right - left), box.a().b_), new DR(right + (right - left), box.a().b_), 0);
                result.Add(line);
            }

            return result;
        }

        /// <summary>
        /// The returned band is three graph widths wide and starts one width left of the graph. Its
        /// center keeps location's a_ coordinate.
        /// </summary>
        public DXf.NVK L(KX graph, eK nodes, eX sourceMarks, eM edges, DR location, DXM pageMap, eX connectorNodes, eX nodeSizes)
        {
            Ku graphBounds = graph.Oy();
            double left = ((Ds) graphBounds).L;
            double right = ((Ds) graphBounds).A;
            double top = graphBounds.D;
            double bottom = ((Ds) graphBounds).j;
            double height = bottom - top;
            Ds boundingBox = RG.H(graph, nodes.H());
            double boxTop = boundingBox.D;

            // Connector path: when nodes.M() is a connector, the band is the connector itself,
            // resized to fill the gap between its incoming sources and outgoing targets.
            if (connectorNodes.q(nodes.M()))
            {
                jH edgeFinder = new jH(graph);
                eP connector = nodes.M();
                eM incoming = edgeFinder.H(connector) ?? new eM();
                eM outgoing = edgeFinder.v(connector) ?? new eM();
                // If jH finds no edges at all, the connector's own v() and I() lists are used
                // instead.
                if (((DX) incoming).c == 0 && ((DX) outgoing).c == 0)
                {
                    incoming.p((Df) connector.v());
                    outgoing.p((Df) connector.I());
                }

                // Seeding with top means hasSource becomes true only for a source whose Q exceeds
                // top. The target loop seeds with bottom in the same way.
                double maxSource = top;
                bool hasSource = false;
                for (eD cursor = incoming.c(); cursor.L; ((Df) cursor).h())
                {
                    Dz edge = cursor.h;
                    if (graph.Q(edge.c) > maxSource)
                    {
                        maxSource = graph.Q(edge.c);
                        hasSource = true;
                    }
                }

                double minTarget = bottom;
                bool hasTarget = false;
                for (eD cursor = outgoing.c(); cursor.L; ((Df) cursor).h())
                {
                    Dz edge = cursor.h;
                    if (graph.Q(edge.J) < minTarget)
                    {
                        minTarget = graph.Q(edge.J);
                        hasTarget = true;
                    }
                }

                double newHeight;
                Dy size = (Dy) nodeSizes.u(connector);
                double oldHeight = size.D;
                // The candidate height is the gap from the greatest source Q to the smallest
                // target Q. With only one side known, the current height is used instead, and both
                // values go to PR.x.
                if (hasSource && hasTarget)
                {
                    newHeight = minTarget - maxSource;
                }
                else
                {
                    newHeight = oldHeight;
                }

                double connectorHeight = PR.x(oldHeight, newHeight, 979, 949);
                Dy connectorSize = new Dy(size.L, connectorHeight);
                nodeSizes.h(connector, connectorSize);
                graph.r(connector, connectorSize);
                double centerY = 0;
                Db insets = graph.Od(uD.x);
                ey inset = eC.DR(insets.u(connector));
                // With both sides known, the center is the midpoint of the gap, e.g. sources at
                // 100 and targets at 300 give 200. With one side, the connector sits half its
                // height plus spacing plus an inset away from it. With neither, centerY stays 0.
                if (hasSource && hasTarget)
                {
                    centerY = maxSource + (minTarget - maxSource) / 2;
                }
                else if (hasSource)
                {
                    centerY = maxSource + connectorSize.D / 2 + spacing + inset.O;
                }
                else if (hasTarget)
                {
                    centerY = minTarget - connectorSize.D / 2 - spacing - inset.F;
                }

                return new DXf.NVK(left - (right - left), centerY - connectorHeight / 2, (right - left) * 3, connectorHeight, new DR(location.a_, centerY));
            }

            // offsets holds each node's F point b_ relative to the bounding box top. Slots
            // subtract it, so positions refer to the box top.
            eX offsets = graph.pN();
            eR nodesEnumerator = nodes.H();
            while (nodesEnumerator.L)
            {
                eP node = nodesEnumerator.A;
                offsets.y(node, graph.F(node).b_ - boxTop);
                nodesEnumerator.h();
            }

            // One slot per edge, in edge order. A marked source gives an X slot at its Q plus half
            // its Y extent plus spacing. A marked target gives a Q slot at its Q minus half its Y
            // extent, spacing and the source's Y extent. When both ends are marked the Q slot
            // replaces the X slot, and unmarked edges leave null.
            DXf.NVS[] slots = new DXf.NVS[((DX) edges).c];
            int index = 0;
            for (eD cursor = edges.c(); cursor.L; ((Df) cursor).h())
            {
                Dz edge = cursor.h;
                if (sourceMarks.q(edge.c))
                {
                    double position = graph.Q(edge.c) + graph.Y(edge.c) / 2 + spacing - offsets.k(edge.J);
                    slots[index] = new DXf.NVS(position, DXf.NVS.X);
                }

                if (sourceMarks.q(edge.J))
                {
                    double sourceHeight = graph.Y(edge.c);
                    double position = graph.Q(edge.J) - graph.Y(edge.J) / 2 - spacing - sourceHeight - offsets.k(edge.c);
                    slots[index] = new DXf.NVS(position, DXf.NVS.Q);
                }

                index++;
            }

            graph.DX(offsets);

            // Each slot position counts Q slots at or after it and X slots at or before it,
            // keeping the nearest distance on each side; the first position with the highest count
            // wins. Example: X at 100, X at 120 and Q at 150 give counts 2, 3 and 3, so 120 wins
            // with above 0 and below 30. With no slots the position stays 0 and both extents stay
            // at the graph height.
            int bestCount = 0;
            double bestPosition = 0;
            double bestBelow = height;
            double bestAbove = height;
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == null)
                {
                    continue;
                }

                double position = slots[i].a();
                int count = 0;
                double below = height;
                double above = height;
                for (int j = 0; j < slots.Length; j++)
                {
                    if (slots[j] == null)
                    {
                        continue;
                    }

                    if (slots[j].a() >= position && slots[j].b() == DXf.NVS.Q)
                    {
                        double distance = slots[j].a() - position;
                        if (distance < below)
                        {
                            below = distance;
                        }

                        count++;
                    }

                    if (slots[j].a() <= position && slots[j].b() == DXf.NVS.X)
                    {
                        double distance = position - slots[j].a();
                        if (distance < above)
                        {
                            above = distance;
                        }

                        count++;
                    }
                }

                if (count > bestCount)
                {
                    bestCount = count;
                    bestPosition = position;
                    bestAbove = above;
                    bestBelow = below;
                }
            }

            // The winning position is moved by half the bounding box's G before the band is built
            // from bestAbove and bestBelow around it.
            bestPosition += boundingBox.G / 2;
            return new DXf.NVK(left - (right - left), bestPosition - bestAbove, (right - left) * 3, bestAbove + bestBelow, new DR(location.a_, bestPosition));
        }

        /// <summary>
        /// Returns intervals spanning x from L - u to L + 2u of the graph bounds, one at each
        /// chosen row position. AssignRows builds rows from edges. The highest row among the nodes'
        /// DD neighbors and the lowest row among their De neighbors found in edges then bound the
        /// choice.
        /// </summary>
        private DX CreateRowIntervals(KX graph, eK slotNodes, eK edges)
        {
            double num = graph.Oy().u;
            double num3 = ((Ds) graph.Oy()).L - num;
            double num4 = ((Ds) graph.Oy()).L + 2 * num;
            DX list = new DX();
            int lastPredecessorRow = 0;
            int lastRow = AssignRows(graph, edges);
            int firstSuccessorRow = lastRow;
            int predecessorCount = 0;
            int successorCount = 0;
            eR nodesEnumerator = slotNodes.H();
            while (nodesEnumerator.L)
            {
                eP node = nodesEnumerator.A;
                eR xEnumerator = node.DD();
                while (xEnumerator.L)
                {
                    eP x = xEnumerator.A;
                    if (edges.Contains(x))
                    {
                        predecessorCount++;
                        int row = rowOfNode.m(x);
                        if (row > lastPredecessorRow)
                        {
                            lastPredecessorRow = row;
                        }
                    }

                    xEnumerator.h();
                }

                eR yEnumerator = node.De();
                while (yEnumerator.L)
                {
                    eP y = yEnumerator.A;
                    if (edges.Contains(y))
                    {
                        successorCount++;
                        int row = rowOfNode.m(y);
                        if (row < firstSuccessorRow)
                        {
                            firstSuccessorRow = row;
                        }
                    }

                    yEnumerator.h();
                }

                nodesEnumerator.h();
            }

            // A gap of at least one row yields every row inside it; with no neighbors at all, only
            // row 0 is used. Because lastPredecessorRow starts at 0, row 0 is never inside the
            // gap. Example: lastRow 4 and a De neighbor in row 4 give rows 1 to 3.
            if (lastPredecessorRow < firstSuccessorRow - 1)
            {
                if (predecessorCount == 0 && successorCount == 0)
                {
                    double num12 = eC.K((System.IConvertible) rowPositions.A(0));
                    DH heightInterval = new DH(new DR(num3, num12), new DR(num4, num12));
                    list.Add(heightInterval);
                    return list;
                }

                for (int row = lastPredecessorRow + 1; row < firstSuccessorRow; row++)
                {
                    double num14 = eC.K((System.IConvertible) rowPositions.A(row));
                    DH heightInterval = new DH(new DR(num3, num14), new DR(num4, num14));
                    list.Add(heightInterval);
                }

                // With no DD neighbors and more than one row in the gap, list.L() is applied to
                // the collected rows.
                if (predecessorCount == 0 && firstSuccessorRow - lastPredecessorRow > 2)
                {
                    list.L();
                }

                return list;
            }

            // With no gap, the side with more neighbors decides. More De neighbors put the
            // interval one row before firstSuccessorRow, and a row is added in front when that
            // would fall below 0.
            if (predecessorCount < successorCount)
            {
                if (firstSuccessorRow <= 0)
                {
                    AddRow(edges, true, slotNodes);
                    firstSuccessorRow++;
                }

                double num13 = eC.K((System.IConvertible) rowPositions.A(firstSuccessorRow - 1));
                DH heightInterval = new DH(new DR(num3, num13), new DR(num4, num13));
                list.Add(heightInterval);
                return list;
            }

            // Otherwise the interval goes one row after lastPredecessorRow, and a row is appended
            // when that row is the last one.
            if (lastPredecessorRow >= lastRow)
            {
                AddRow(edges, false, slotNodes);
            }

            double num15 = eC.K((System.IConvertible) rowPositions.A(lastPredecessorRow + 1));
            DH lastInterval = new DH(new DR(num3, num15), new DR(num4, num15));
            list.Add(lastInterval);
            return list;
        }

        /// <summary>
        /// Adds one row, one row distance beyond the outer row. The distance is the gap between the
        /// two outermost rows on that side, or defaultRowDistance when fewer than two rows exist.
        /// Example: [100, 140] gives 180 appended or 60 in front, and [100] gives 130 appended.
        /// </summary>
        private void AddRow(eK addedNodes, bool firstItem, eK edges)
        {
            double num = defaultRowDistance;
            if (firstItem)
            {
                // Every node in addedNodes moves up one row index, so their rows match the new
                // position placed at index 0.
                eR nodesEnumerator = addedNodes.H();
                while (nodesEnumerator.L)
                {
                    eP node = nodesEnumerator.A;
                    int num4 = rowOfNode.m(node) + 1;
                    rowOfNode.G(node, num4);
                    nodesEnumerator.h();
                }

                double num3 = 0;
                if (rowPositions.get_Count() > 0)
                {
                    num3 = eC.K((System.IConvertible) rowPositions.A(0));
                    if (rowPositions.get_Count() > 1)
                    {
                        double secondHeight = eC.K((System.IConvertible) rowPositions.A(1));
                        num = secondHeight - num3;
                    }
                }

                rowPositions.R(0, num3 - num);
                return;
            }

            double num2 = 0;
            if (rowPositions.get_Count() > 0)
            {
                num2 = eC.K((System.IConvertible) rowPositions.A(rowPositions.get_Count() - 1));
            }

            if (rowPositions.get_Count() > 1)
            {
                double previousHeight = eC.K((System.IConvertible) rowPositions.A(rowPositions.get_Count() - 2));
                num = num2 - previousHeight;
            }

            rowPositions.Add(num2 + num);
        }

        /// <summary>
        /// Sorts nodes by range start, then sweeps them. A node starting after the current row's
        /// end opens a new row; otherwise it joins the row and may extend its end. Each row's
        /// position is the center of its span. Returns the last row index, or 0 with a single row
        /// when there are no nodes. Example: spans 0-10, 5-20 and 25-30 give rows centered at 10
        /// and 27.5 and return 1.
        /// </summary>
        private int AssignRows(KX graph, eK nodes)
        {
            int row = 0;
            rowOfNode = Kw.I();
            rowPositions = new KD();
            eP[] array = nodes.W();
            KT.B(array, new NVE(this, graph));
            if (array == null || array.Length <= 0)
            {
                rowPositions.R(row, eG.q(0, 578, 587));
                return row;
            }

            // The first node's span comes from graph.M and graph.Y, while later nodes use
            // GetRangeStart and GetRangeEnd.
            double rowStart = graph.M(array[0]);
            double rowEnd = graph.Y(array[0]) + rowStart;
            rowOfNode.G(array[0], 0);
            for (int i = 1; i < array.Length; i++)
            {
                eP node = array[i];
                double start = GetRangeStart(graph, node);
                double end = GetRangeEnd(graph, node);
                if (start > rowEnd)
                {
                    double center = rowStart + (rowEnd - rowStart) / 2;
                    rowPositions.R(row, center);
                    row++;
                    rowStart = start;
                    rowEnd = end;
                }
                else if (end > rowEnd)
                {
                    rowEnd = end;
                }

                rowOfNode.G(node, row);
            }

            double lastCenter = rowStart + (rowEnd - rowStart) / 2;
            rowPositions.R(row, lastCenter);
            return row;
        }

        /// <summary>
        /// Widens the node's range to length num, derived from margin, extensionFactor,
        /// maxAllowedExtension and maxExtension, around its center range.L + range.N / 2. Example:
        /// L 10, N 20 and num 30 give start 5 and end 35.
        /// </summary>
        protected double GetRangeStart(KX graph, eP node)
        {
            RR range = graph.Oh(node);
            double num = PR.x(maxExtension, DXH.S(maxAllowedExtension, margin * 2 + range.N * extensionFactor, 'θ', 957), 324, 290);
            return range.L + 0.5 * (range.N - num);
        }

        protected double GetRangeEnd(KX graph, eP node)
        {
            RR range = graph.Oh(node);
            double num = PR.x(maxExtension, DXH.S(maxAllowedExtension, margin * 2 + range.N * extensionFactor, 'ș', 540), 286, 376);
            return range.L + 0.5 * (range.N + num);
        }

        /// <summary>
        /// The cross variants do the same with range.A and range.h.
        /// </summary>
        protected double GetCrossRangeStart(KX graph, eP node)
        {
            RR range = graph.Oh(node);
            double num = PR.x(maxExtension, DXH.S(maxAllowedExtension, margin * 2 + range.h * extensionFactor, 'ύ', 968), 488, 398);
            return range.A + 0.5 * (range.h - num);
        }

        protected double GetCrossRangeEnd(KX graph, eP node)
        {
            RR range = graph.Oh(node);
            double num = PR.x(maxExtension, DXH.S(maxAllowedExtension, margin * 2 + range.h * extensionFactor, '(', 45), 600, 574);
            return range.A + 0.5 * (range.h + num);
        }

        /// <summary>
        /// Row distance that AddRow uses when fewer than two rows exist.
        /// </summary>
        private static double defaultRowDistance = 30;

        /// <summary>
        /// Orders nodes for AssignRows by GetRangeStart, compared through Dv.W.
        /// </summary>
        private sealed class NVE : System.Collections.IComparer
        {
            private readonly KX graph;

            private readonly DXf owner;

            public NVE(DXf owner, KX graph)
            {
                this.owner = owner;
                this.graph = graph;
            }

            public int Compare(object first, object second)
            {
                return Dv.W(owner.GetRangeStart(graph, (eP) first), owner.GetRangeStart(graph, (eP) second));
            }
        }

        /// <summary>
        /// An edge slot for L: a position plus a kind. L uses kinds X and Q.
        /// </summary>
        internal sealed class NVS
        {
            internal NVS(double height, sbyte type)
            {
                kind = type;
                position = height;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public sbyte b()
            {
                return kind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(sbyte value)
            {
                kind = value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return position;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(double value)
            {
                position = value;
            }
            public static sbyte X = 0;

            public static sbyte Q = 1;

            public static sbyte H = 2;

            public static sbyte y = 3;
            private double position;

            private sbyte kind;
        }

        /// <summary>
        /// A band rectangle that carries a center point. a(Da) combines it with another rectangle
        /// through Ds.Nt.h and keeps this center.
        /// </summary>
        public sealed class NVK : Da
        {
            private DR center;

            public NVK(double x, double y, double width, double height, DR mid) : base(x, y, width, height)
            {
                center = mid;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public DR a()
            {
                return center;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(DR value)
            {
                center = value;
            }

            public DXf.NVK a(Da box)
            {
                Ds.Nt normRect = new Ds.Nt(c_, D, ((Dy) this).L, ((Dy) this).D);
                Ds.Nt normRect2 = new Ds.Nt(box.c_, box.D, ((Dy) box).L, ((Dy) box).D);
                Ds normRect3 = normRect.h(normRect2);
                return new DXf.NVK(normRect3.K, normRect3.R, normRect3.u, normRect3.G, a());
            }
        }
    }
}
