using System;

namespace A {
    public class DRE : MRE {
        /// <summary>
        /// Set through R. T calls its S before anything else, so a null value here throws a
        /// NullReferenceException.
        /// </summary>
        private YKS monitor;
        /// <summary>
        /// Set through K. T queries it for every node, so it must be non-null before T runs.
        /// </summary>
        private LFS sideProvider;
        private double defaultRatio = 0.5;
        public DRE() {
        }
        internal virtual void R(YKS value) {
            monitor = value;
        }
        internal virtual void K(LFS value) {
            sideProvider = value;
        }
        public virtual void T(FZE graph, WVE layers, GVE layoutData, YVE itemFactory) {
            monitor.S();
            DBE dummies = new IES(64);
            // Each same-layer edge is listed at both of its nodes, so this sum is twice the edge
            // count. For example, 3 such edges give 6, and halving it gives the 3 dummy slots.
            int sameLayerCount = 0;
            REE nodeCursor = graph.IS();
            while (nodeCursor.O) {
                HVE nodeData = layoutData.T(nodeCursor.RE);
                sameLayerCount += nodeData.W();
                nodeCursor.G();
            }
            // Sized for the original nodes plus one dummy per same-layer edge. Dummy indices U
            // follow graph.XE, which the dummyEdges lookup relies on.
            int[] layerIndices = new int[graph.XE + sameLayerCount / 2];
            int[] positions = new int[graph.XE + sameLayerCount / 2];
            int firstDummyIndex = graph.XE;
            ABE[] dummyEdges = new ABE[sameLayerCount / 2];
            // Becomes the length of edgeBuffer, so it must reach the longest IE or AE list met in
            // the second pass. It never drops below 2.
            int maxDegree = 2;
            // replace each same-layer edge by a dummy node
            for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
                XVE layer = layers.R(layerIndex);
                int position = 0;
                for (QEE nodeCell = layer.Q.LE; nodeCell != null; nodeCell = nodeCell.T()) {
                    KSE node = (KSE)nodeCell.K;
                    layerIndices[node.U] = layerIndex;
                    positions[node.U] = position;
                    HVE nodeData = layoutData.T(node);
                    if (nodeData.W() > 0) {
                        for (QEE edgeCell = nodeData.G; edgeCell != null; edgeCell = edgeCell.T()) {
                            ABE edge = (ABE)edgeCell.K;
                            // Only the node that is the edge's O end creates the dummy, so each
                            // edge gets exactly one dummy although it is listed at both nodes.
                            if (edge.O == node) {
                                KSE dummy = graph.IE();
                                UVE edgeData = layoutData.L(edge);
                                dummies.M(dummy);
                                // The SE flag decides the order of the nodes in the two factory
                                // calls. When it is false, the dummy is passed second in both
                                // calls. Otherwise it is passed first.
                                if (!edgeData.SE) {
                                    itemFactory.TS(node, dummy, edge, true, false);
                                    itemFactory.RS(edge.G, dummy, edge, true, false);
                                    maxDegree = System.Math.Max(maxDegree, edge.G.VE);
                                } else {
                                    itemFactory.RS(dummy, node, edge, false, true);
                                    itemFactory.TS(dummy, edge.G, edge, false, true);
                                    maxDegree = System.Math.Max(maxDegree, edge.G.FE);
                                }
                                maxDegree = System.Math.Max(2, maxDegree);
                                // A position of -1 marks the dummy. The layer is stored as
                                // -(layerIndex + 1), so layer 0 becomes -1 and layer 3 becomes -4:
                                // the value is negative even for layer 0 and still encodes the
                                // layer.
                                positions[dummy.U] = -1;
                                layerIndices[dummy.U] = -(layerIndex + 1);
                                // Lets the restore pass find the edge each dummy replaced. The
                                // offset works because dummy indices start at firstDummyIndex.
                                dummyEdges[dummy.U - firstDummyIndex] = edge;
                            }
                        }
                    }
                    maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.FE, node.VE));
                    position++;
                }
            }
            // Sized by graph.ES after the dummies and their edges exist, so every edge, new ones
            // included, has a slot indexed by U.
            sbyte[] sourceSides = new sbyte[graph.ES];
            sbyte[] targetSides = new sbyte[graph.ES];
            int[] sourceRanks = new int[graph.ES];
            int[] targetRanks = new int[graph.ES];
            // The same side and rank arrays go to both ZTS instances and are filled in below node
            // by node.
            ZTS comparers = ZTS.S(graph, layers, layoutData, layerIndices, positions, sourceSides, sourceRanks, targetSides, targetRanks, (sbyte)1, (sbyte)0);
            System.Collections.IComparer sourceComparer = comparers.S(true, layoutData);
            System.Collections.IComparer targetComparer = comparers.S(false, layoutData);
            System.Collections.IComparer sourceTieBreaker = comparers.P(true);
            System.Collections.IComparer targetTieBreaker = comparers.P(false);
            ZTS sideComparers = ZTS.S(layerIndices, positions, sourceSides, sourceRanks, targetSides, targetRanks, (sbyte)3, (sbyte)3);
            System.Collections.IComparer targetSideComparer = sideComparers.P(true);
            System.Collections.IComparer sourceSideComparer = sideComparers.P(false);
            // Reused for every node rather than allocated per node.
            ABE[] edgeBuffer = new ABE[maxDegree];
            // edgeList is refilled for each node, and spareCells keeps the cells detached from it,
            // so cells are recycled across nodes.
            MBE edgeList = new MBE();
            MBE spareCells = new MBE();
            for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
                XVE layer = layers.R(layerIndex);
                for (QEE nodeCell = layer.Q.LE; nodeCell != null; nodeCell = nodeCell.T()) {
                    KSE node = (KSE)nodeCell.K;
                    YRS extraSides = null;
                    // Extra side groups come only from the side provider, and only for nodes it
                    // accepts. They share each side's space with the node's own groups.
                    if (this.sideProvider.S(node)) {
                        extraSides = this.sideProvider.S(graph, node);
                    }
                    int nodeType = (sbyte)layoutData.T(node).SE;
                    // Nodes whose SE value is anything other than 0, 12 or 13 get no edge-end
                    // placement.
                    if (nodeType != 0 && nodeType != 12 && nodeType != 13) {
                        continue;
                    }
                    TFS sides = new TFS(graph.IC(node));
                    // IE ends fill the R group of side 0, the T group of side 1 and the K group of
                    // side 3. AE ends fill R of side 2, K of side 1 and T of side 3. The per-side
                    // loop reads these back as second, first and third.
                    FLS targetGroupA = sides.R(0);
                    FLS targetGroupB = sides.T(1);
                    FLS targetGroupC = sides.K(3);
                    int targetCount = 0;
                    for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE) {
                        edgeBuffer[targetCount++] = inEdge;
                    }
                    if (targetCount > 0) {
                        // The same range is sorted twice, first with targetComparer and then with
                        // targetTieBreaker.
                        TLE.Z((System.Array)edgeBuffer, 0, targetCount, targetComparer);
                        TLE.Z((System.Array)edgeBuffer, 0, targetCount, targetTieBreaker);
                        // Overwrites the cells of edgeList in place. When it runs short, a parked
                        // cell from spareCells is reattached at the end, and a new cell is
                        // appended only when no parked cell is left.
                        QEE cell = edgeList.LE;
                        for (int k = 0; k < targetCount; k++) {
                            if (cell == null) {
                                if (!spareCells.G) {
                                    cell = spareCells.LE;
                                    spareCells.ME(cell);
                                    edgeList.Z(cell);
                                } else {
                                    cell = edgeList.I(null);
                                }
                            }
                            cell.K = edgeBuffer[k];
                            cell = cell.T();
                        }
                        // park the unused cells
                        while (cell != null) {
                            QEE next = cell.T();
                            edgeList.ME(cell);
                            spareCells.Z(cell);
                            cell = next;
                        }
                        // edgeList now holds exactly targetCount cells. For example, with 5 cells
                        // left from an earlier node and 3 edges now, 2 cells were parked.
                        SortGroups(edgeList, targetSideComparer, targetSides, targetRanks);
                        // Runs on the order SortGroups produced. It can change entries of
                        // targetSides and set end constraints through the factory.
                        AssignPortConstraints(itemFactory, edgeList, targetSideComparer, targetSides, targetRanks, false);
                        int targetRank = 0;
                        for (cell = edgeList.LE; cell != null; cell = cell.T()) {
                            ABE targetEdge = (ABE)cell.K;
                            RHE constraint = layoutData.L(targetEdge).O;
                            // A missing constraint, or one with W or H set, gives side value 0 and
                            // the side-0 group. O gives 1 and the side-1 group, and G gives -1 and
                            // the side-3 group. With D set, the edge keeps its side value but
                            // stays out of the group, so it gets no point.
                            if (constraint == null || constraint.W || constraint.H) {
                                if (constraint == null || !constraint.D) {
                                    targetGroupA.EE(targetEdge);
                                }
                                targetSides[targetEdge.U] = 0;
                            } else if (constraint.O) {
                                if (!constraint.D) {
                                    targetGroupB.EE(targetEdge);
                                }
                                targetSides[targetEdge.U] = 1;
                            } else if (constraint.G) {
                                if (!constraint.D) {
                                    targetGroupC.SE(targetEdge);
                                }
                                targetSides[targetEdge.U] = -1;
                            }
                            // Target ranks are consecutive, 1, 2, 3, and so on, in final list
                            // order.
                            targetRanks[targetEdge.U] = ++targetRank;
                        }
                    }
                    FLS sourceGroupA = sides.R(2);
                    FLS sourceGroupB = sides.K(1);
                    FLS sourceGroupC = sides.T(3);
                    int sourceCount = 0;
                    for (ABE outEdge = node.AE; outEdge != null; outEdge = outEdge.SE) {
                        edgeBuffer[sourceCount++] = outEdge;
                    }
                    if (sourceCount > 0) {
                        TLE.Z((System.Array)edgeBuffer, 0, sourceCount, sourceComparer);
                        TLE.Z((System.Array)edgeBuffer, 0, sourceCount, sourceTieBreaker);
                        QEE cell = edgeList.LE;
                        for (int k = 0; k < sourceCount; k++) {
                            if (cell == null) {
                                if (!spareCells.G) {
                                    cell = spareCells.LE;
                                    spareCells.ME(cell);
                                    edgeList.Z(cell);
                                } else {
                                    cell = edgeList.I(null);
                                }
                            }
                            cell.K = edgeBuffer[k];
                            cell = cell.T();
                        }
                        // park the unused cells
                        while (cell != null) {
                            QEE next = cell.T();
                            edgeList.ME(cell);
                            spareCells.Z(cell);
                            cell = next;
                        }
                        // The AE list goes through the same sort, reorder and grouping steps as
                        // the IE list. It uses the J constraints, U takes the place of H, and the
                        // groups lie on sides 2, 1 and 3.
                        SortGroups(edgeList, sourceSideComparer, sourceSides, sourceRanks);
                        AssignPortConstraints(itemFactory, edgeList, sourceSideComparer, sourceSides, sourceRanks, true);
                        int sourceRank = 0;
                        for (cell = edgeList.LE; cell != null; cell = cell.T()) {
                            ABE sourceEdge = (ABE)cell.K;
                            RHE constraint = layoutData.L(sourceEdge).J;
                            if (constraint == null || constraint.W || constraint.U) {
                                if (constraint == null || !constraint.D) {
                                    sourceGroupA.SE(sourceEdge);
                                }
                                sourceSides[sourceEdge.U] = 0;
                            } else if (constraint.O) {
                                if (!constraint.D) {
                                    sourceGroupB.EE(sourceEdge);
                                }
                                sourceSides[sourceEdge.U] = 1;
                            } else if (constraint.G) {
                                if (!constraint.D) {
                                    sourceGroupC.SE(sourceEdge);
                                }
                                sourceSides[sourceEdge.U] = -1;
                            }
                            // Source ranks skip every other number, running 1, 3, 5, while target
                            // ranks are consecutive.
                            sourceRanks[sourceEdge.U] = ++sourceRank;
                            sourceRank++;
                        }
                    }
                    // distribute the edge ends along each of the four sides
                    for (int side = 0; side < 4; side++) {
                        FLS first = sides.T(side);
                        FLS second = sides.R(side);
                        FLS third = sides.K(side);
                        double availableSpace = sides.F(side);
                        int itemCount = first.BE() + second.BE() + third.BE();
                        FLS extraFirst = null;
                        FLS extraSecond = null;
                        FLS extraThird = null;
                        if (extraSides != null) {
                            extraFirst = extraSides.T(side);
                            extraSecond = extraSides.R(side);
                            extraThird = extraSides.K(side);
                            itemCount += extraFirst.BE() + extraSecond.BE() + extraThird.BE();
                        }
                        if (itemCount > 0) {
                            // F and V split availableSpace into two margins and count - 1 gaps.
                            // For example, space 100, 5 ends and ratio 0.5 give margin 10 and
                            // spacing 20.
                            double margin = F(graph, layoutData, node, side, availableSpace, itemCount);
                            double spacing = V(graph, layoutData, node, side, availableSpace, itemCount, margin);
                            first.W(spacing);
                            second.W(spacing);
                            third.W(spacing);
                            // Without extras, first and third get margin through U, and second
                            // gets first's KE. With extras, the groups are chained: extraFirst
                            // gets margin, extraSecond gets extraFirst's KE, first gets
                            // extraSecond's KE, extraThird gets margin, and third gets
                            // extraThird's KE.
                            if (extraSides == null) {
                                first.U(margin);
                                third.U(margin);
                            } else {
                                extraFirst.W(spacing);
                                extraFirst.U(margin);
                                extraSecond.W(spacing);
                                extraSecond.U(extraFirst.KE());
                                first.U(extraSecond.KE());
                                extraThird.W(spacing);
                                extraThird.U(margin);
                                third.U(extraThird.KE());
                            }
                            DRE.AddPoints(graph, first, node);
                            // second reads first's KE only after AddPoints has run on first, so
                            // this order must be kept.
                            second.U(first.KE());
                            DRE.AddPoints(graph, second, node);
                            DRE.AddPoints(graph, third, node);
                        }
                    }
                }
            }
            // restore the same-layer edges from their dummy routes
            for (int i = 0; i < dummies.Count; i++) {
                KSE dummy = (KSE)dummies.NS(i);
                // Finds the edge this dummy replaced.
                ABE edge = dummyEdges[dummy.U - firstDummyIndex];
                graph.OE(edge);
                UVE edgeData = layoutData.L(edge);
                // When the dummy has VE edges, its two edges are AE and ZE, and their O
                // constraints and JN points are used. Otherwise IE and QE are used, with their J
                // constraints and DN points.
                if (dummy.VE > 0) {
                    ABE firstEdge = dummy.AE;
                    ABE secondEdge = dummy.ZE;
                    UVE firstData = layoutData.L(firstEdge);
                    UVE secondData = layoutData.L(secondEdge);
                    // The dummy edge that meets edge.O feeds the true-end MS call and HN. The
                    // other dummy edge feeds the false-end call and UN.
                    if (firstEdge.G == edge.O) {
                        // MS runs only when the constraints differ. Its result replaces edgeData,
                        // so the next comparison sees the updated data.
                        if (firstData.O != edgeData.J) {
                            edgeData = itemFactory.MS(edge, true, firstData.O);
                        }
                        if (secondData.O != edgeData.O) {
                            edgeData = itemFactory.MS(edge, false, secondData.O);
                        }
                        graph.HN(edge, graph.JN(firstEdge));
                        graph.UN(edge, graph.JN(secondEdge));
                    } else {
                        if (secondData.O != edgeData.J) {
                            edgeData = itemFactory.MS(edge, true, secondData.O);
                        }
                        if (firstData.O != edgeData.O) {
                            edgeData = itemFactory.MS(edge, false, firstData.O);
                        }
                        graph.HN(edge, graph.JN(secondEdge));
                        graph.UN(edge, graph.JN(firstEdge));
                    }
                } else {
                    ABE firstEdge = dummy.IE;
                    ABE secondEdge = dummy.QE;
                    UVE firstData = layoutData.L(firstEdge);
                    UVE secondData = layoutData.L(secondEdge);
                    if (firstEdge.O == edge.O) {
                        if (firstData.J != edgeData.J) {
                            edgeData = itemFactory.MS(edge, true, firstData.J);
                        }
                        if (secondData.J != edgeData.O) {
                            edgeData = itemFactory.MS(edge, false, secondData.J);
                        }
                        graph.HN(edge, graph.DN(firstEdge));
                        graph.UN(edge, graph.DN(secondEdge));
                    } else {
                        if (secondData.J != edgeData.J) {
                            edgeData = itemFactory.MS(edge, true, secondData.J);
                        }
                        if (firstData.J != edgeData.O) {
                            edgeData = itemFactory.MS(edge, false, firstData.J);
                        }
                        graph.HN(edge, graph.DN(secondEdge));
                        graph.UN(edge, graph.DN(firstEdge));
                    }
                }
                graph.YE(edge);
            }
            // Dummies are removed only after every original edge has been handled.
            for (int i = 0; i < dummies.Count; i++) {
                KSE dummy = (KSE)dummies.NS(i);
                graph.QE(dummy);
            }
        }

        /// <summary>
		/// Calculates the distance of the outermost edge ends from the ends of the available space.
		/// </summary>
		/// <param name="graph">The graph to be laid out.</param>
		/// <param name="layoutData">The layout data of the graph.</param>
		/// <param name="node">The node to calculate the distance for.</param>
		/// <param name="side">The side of the node.</param>
		/// <param name="availableSpace">The amount of space that's available at the side of the node.</param>
		/// <param name="count">The number of edge ends at the side of the node.</param>
		/// <returns>The distance of the outermost edge ends from the ends of the available space.</returns>
		protected virtual double F(FZE graph, GVE layoutData, KSE node, int side, double availableSpace, int count) {
            // A single end goes to the middle: count 1 and space 80 give 40, and V then returns 0.
            if (count <= 1) {
                return availableSpace / 2;
            }

            double ratio = I(graph, layoutData, node, side, availableSpace, count);
            // An infinite ratio puts every end in the middle, because V then yields (space -
            // space) / (count - 1) = 0.
            if (ratio == double.PositiveInfinity) {
                return availableSpace / 2;
            }

            // Solves margin = ratio * spacing together with 2 * margin + (count - 1) * spacing =
            // availableSpace. For example, space 100, count 5 and ratio 0.5 give 0.5 * 100 / 5 =
            // 10, and V then gives (100 - 20) / 4 = 20. A ratio of 0 puts the outer ends at the
            // ends of the space.
            return ratio * (availableSpace / (count - 1 + 2d * ratio));
        }
        /// <summary>
		/// Calculates the distance between consecutive edge ends.
		/// </summary>
		/// <param name="graph">The graph to be laid out.</param>
		/// <param name="layoutData">The layout data of the graph.</param>
		/// <param name="node">The node to calculate the distance for.</param>
		/// <param name="side">The side of the node.</param>
		/// <param name="availableSpace">The amount of space that's available at the side of the node.</param>
		/// <param name="count">The number of edge ends at the side of the node.</param>
		/// <param name="margin">The distance of the outermost edge ends from the ends of the available space.</param>
		/// <returns>The distance between consecutive edge ends.</returns>
		protected virtual double V(FZE graph, GVE layoutData, KSE node, int side, double availableSpace, int count, double margin) {
            if (count <= 1) {
                return 0d;
            }

            // With count above 1, the space left after both margins is split into count - 1 equal
            // gaps.
            return (availableSpace - 2d * margin) / (count - 1);
        }
        /// <summary>
		/// Returns the ratio between the outer distance and the distance between consecutive edge ends.
		/// </summary>
		/// <param name="graph">The graph to be laid out.</param>
		/// <param name="layoutData">The layout data of the graph.</param>
		/// <param name="node">The node to calculate the ratio for.</param>
		/// <param name="side">The side of the node.</param>
		/// <param name="availableSpace">The amount of space that's available at the side of the node.</param>
		/// <param name="count">The number of edge ends at the side of the node.</param>
		/// <returns>
		/// The ratio given for the node, or <see cref="Z"/> if the node has none.
		/// </returns>
		protected virtual double I(FZE graph, GVE layoutData, KSE node, int side, double availableSpace, int count) {
            RAE ratios = layoutData.T(node).I;
            if (ratios == null) {
                return this.defaultRatio;
            }
            return ratios.V(side);
        }
        /// <summary>
        /// Adds one point per edge in the group's CE list, calling PE again for each edge. The HN
        /// end is set when node is the edge's O, and the UN end otherwise. Empty groups add
        /// nothing.
        /// </summary>
        private static void AddPoints(FZE graph, FLS group, KSE node) {
            if (group.BE() > 0) {
                for (QEE cell = group.CE().LE; cell != null; cell = cell.T()) {
                    ABE edge = (ABE)cell.K;
                    double offset = group.PE();
                    double extra = 0d;
                    if (edge.O == node) {
                        graph.HN(edge, group.FE(offset, extra));
                    } else {
                        graph.UN(edge, group.FE(offset, extra));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the single-bit values 4, 1, 2 and 8 to 1, 0, 2 and 3. Any other value, including a
        /// combination such as 3, returns fallback.
        /// </summary>
        internal static int S(sbyte side, int fallback) {
            switch (side) {
                case 4:
                    return 1;
                case 1:
                    return 0;
                case 2:
                    return 2;
                case 8:
                    return 3;
                default:
                    return fallback;
            }
        }

        /// <summary>
        /// A null constraint gives fallback. Otherwise the constraint's J is narrowed to sbyte and
        /// mapped by the overload above.
        /// </summary>
        internal static int S(RHE constraint, int fallback) {
            if (constraint == null) {
                return fallback;
            }
            return DRE.S((sbyte)constraint.J, fallback);
        }

        /// <summary>
        /// Walks the list in ascending side order, levels -1, 0 and 1. On each level, an unranked
        /// run (rank 0) at the start is moved into the ranked run that follows it. Lists of one
        /// edge are left untouched.
        /// </summary>
        private void SortGroups(MBE list, System.Collections.IComparer comparer, sbyte[] sides, int[] ranks) {
            if (list.Count > 1) {
                QEE start = list.LE;
                for (sbyte level = -1; level <= 1; level++) {
                    QEE cursor = start;
                    while (cursor != null && sides[((ABE)cursor.K).U] < level) {
                        cursor = cursor.T();
                    }
                    if (cursor == null) {
                        return;
                    }
                    // Jumps to the side actually found, so empty levels are skipped. The loop
                    // increment then moves past this level.
                    level = sides[((ABE)cursor.K).U];
                    // A level that starts with a ranked edge is left as it is.
                    if (ranks[((ABE)cursor.K).U] > 0) {
                        start = cursor;
                        continue;
                    }
                    // collect the unranked run at the beginning of this level
                    QEE pending = cursor;
                    int pendingCount = 1;
                    QEE groupStart = pending.T();
                    while (groupStart != null && sides[((ABE)groupStart.K).U] == level && ranks[((ABE)groupStart.K).U] == 0) {
                        pendingCount++;
                        groupStart = groupStart.T();
                    }
                    // An unranked run that reaches the end of the list, or has no ranked edge on
                    // its level, stays in place.
                    if (groupStart == null) {
                        return;
                    }
                    if (sides[((ABE)groupStart.K).U] != level) {
                        start = groupStart;
                        continue;
                    }
                    start = groupStart.T();
                    while (start != null && sides[((ABE)start.K).U] == level && ranks[((ABE)start.K).U] > 0) {
                        start = start.T();
                    }
                    // move each pending edge to its best position in the ranked run
                    for (; pendingCount > 0; pendingCount--) {
                        int balance = 0;
                        int minBalance = 0;
                        QEE insertBefore = groupStart;
                        ABE moving = (ABE)pending.K;
                        // Balance after a probe is the count of greater edges minus the count of
                        // smaller edges so far. Inserting after the lowest balance gives the
                        // fewest out-of-order pairs. For example, less, less, greater give -1, -2,
                        // -1, so the edge goes before the third ranked edge. Ties keep the
                        // earliest place.
                        for (QEE probe = groupStart; probe != start; probe = probe.T()) {
                            int comparison = comparer.Compare(probe.K, moving);
                            if (comparison < 0) {
                                balance--;
                                if (balance < minBalance) {
                                    minBalance = balance;
                                    insertBefore = probe.T();
                                }
                            } else if (comparison > 0) {
                                balance++;
                            }
                        }
                        QEE moved = pending;
                        pending = pending.T();
                        // No move is needed when the edge already sits right before the chosen
                        // cell.
                        if (insertBefore != pending) {
                            list.ME(moved);
                            if (insertBefore != null) {
                                list.H(moved, insertBefore);
                            } else {
                                list.Z(moved);
                            }
                        }
                        // The next pending edge is placed only at or after this one, so pending
                        // edges keep their relative order.
                        groupStart = insertBefore;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the edges with side -2 at the head of the list and moves each one to its place of
        /// fewest out-of-order pairs among the edges after it. Each then gets a factory constraint
        /// and a side of -1, 0 or 1 taken from its new neighbours. Lists of one edge are skipped,
        /// as are lists where no edge or every edge has side -2.
        /// </summary>
        private void AssignPortConstraints(YVE itemFactory, MBE list, System.Collections.IComparer comparer, sbyte[] sides, int[] ranks, bool source) {
            if (list.Count > 1) {
                QEE cursor = list.LE;
                int count = 0;
                while (cursor != null && sides[((ABE)cursor.K).U] == -2) {
                    count++;
                    cursor = cursor.T();
                }
                if (count == 0 || count == list.Count) {
                    return;
                }
                QEE head = list.LE;
                QEE start = cursor;
                QEE pending = head;
                for (; count > 0; count--) {
                    int balance = 0;
                    QEE rodPosition = start;
                    int minBalance = 0;
                    ABE newnode = (ABE)pending.K;
                    sbyte previousSide = -1;
                    QEE probe;
                    for (probe = start; probe != null; probe = probe.T()) {
                        ABE probeEdge = (ABE)probe.K;
                        sbyte probeSide = sides[probeEdge.U];
                        int comparison = comparer.Compare(probeEdge, newnode);
                        if (comparison < 0) {
                            balance--;
                            if (balance < minBalance) {
                                minBalance = balance;
                                rodPosition = probe.T();
                            }
                        } else if (comparison > 0)
                            balance++;
                        else if (minBalance == balance
                            && previousSide <= 0
                            && probeSide >= 0
                        ) {
                            rodPosition = probe;
                        }
                        previousSide = probeSide;
                    }
                    QEE old = pending;
                    pending = pending.T();
                    // A left neighbour with a positive side gives that side, and a right neighbour
                    // with a negative side overrides it; otherwise the side is 0. For example, a
                    // left side of 1 and a right side of -1 give -1. When appended at the end, the
                    // last edge's side counts only if positive.
                    sbyte infimumType = 0;
                    if (rodPosition != pending) {
                        list.ME(old);
                        if (rodPosition == null) {
                            sbyte lastSide = sides[((ABE)list.TE.K).U];
                            if (lastSide > 0) infimumType = lastSide;
                            list.Z(old);
                        } else {
                            sbyte beforeSide = rodPosition.R() != null ? sides[((ABE)rodPosition.R().K).U]
                                    : (sbyte)-1;
                            sbyte atSide = sides[((ABE)rodPosition.K).U];
                            list.H(old, rodPosition);
                            if (beforeSide > 0) infimumType = beforeSide;
                            if (atSide < 0) infimumType = atSide;
                        }
                    } else {
                        sbyte atSide = sides[((ABE)rodPosition.K).U];
                        if (atSide < 0) infimumType = atSide;
                    }
                    // Side 0 gives DME.L when source is true and DME.P when it is false. A
                    // negative side gives DME.R, and a positive side gives DME.T.
                    itemFactory.MS(
                        newnode,
                        source,
                        infimumType == 0 ? RHE.PE((source ? DME.L : DME.P))
                                : RHE.PE((infimumType < 0 ? DME.R : DME.T)));
                    // Replaces the -2 for this edge with its new side value.
                    sides[newnode.U] = infimumType;
                    // The next -2 edge is searched for only from here on, so these edges keep
                    // their order.
                    start = rodPosition;
                }
            }
        }
        /// <summary>
		/// Gets or sets the ratio between the outer distance and the distance between consecutive
		/// edge ends that is used when a node doesn't provide its own ratio.
		/// </summary>
		/// <remarks>
		/// The default value is 0.5.
		/// </remarks>
        public virtual double Z {
            get {
                return defaultRatio;
            }
            set {
                defaultRatio = value;
            }
        }
    }
}
