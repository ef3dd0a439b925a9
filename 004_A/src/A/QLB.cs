/*
 * Reorders the nodes inside each layer of a layered drawing to reduce edge crossings, with WB as
 * the entry point. WB builds working layer lists, position and layer-index arrays, and extra proxy
 * nodes for port edges. It then runs an initial traversal order and repeated randomized restarts,
 * each followed by RandomizedSweep. That routine alternates barycenter or median sweeps (G
 * downward, M upward) with optional pairwise transposition and scores each result with
 * CountCrossings. The best positions are kept, groups are re-sorted, and the finally block clears
 * every shared scratch field before proxies go to G.OC and the layers are written back to M. All
 * helpers share the positions, weights, side and rank arrays held in fields, so they are only
 * meaningful while WB runs.
 */
namespace A
{
    /// <summary>
    /// Orders the nodes within the layers of a layered drawing so that edge crossings are reduced.
    /// Port sides, node groups and an optional set of selected (movable) nodes are respected.
    /// </summary>
    internal class QLB : TEC
    {
        /// <summary>
        /// Side values the code compares. The switches give -1, 0 and 1 separate handling, and EB
        /// indexes all four values by side + 2. The fill value -2 from CreatePortData is the one
        /// every side comparison skips with a != -2 test.
        /// </summary>
        internal const sbyte ajd = -1;
        internal const sbyte aje = 0;
        internal const sbyte ajf = 1;
        internal const sbyte ajg = -2;

        /// <summary> A small epsilon used for avoiding equal weights.
        /// </summary>
        private const float Epsilon = 0.0001f;

        /// <summary>
        /// Created in WB over the weights array itself, so writing new weights and calling
        /// SortLayer orders nodes by the new values without building a new comparer.
        /// </summary>
        private System.Collections.IComparer weightComparer;
        /// <summary>
        /// The value 0 selects GetBarycenterWeight and 1 selects GetMedianWeight in the G and M
        /// sweeps. The setter accepts only 0 or YIC.M.
        /// </summary>
        private sbyte weightHeuristic;
        /// <summary>
        /// One float per slot (length G.BB), reused as the sort key of the current layer by the
        /// sweeps, the random rounds and ReorderSelectedLayer.
        /// </summary>
        private float[] weights;
        /// <summary>
        /// Scratch for GetMedianWeight, sized maxDegree + 2 in WB from the largest SC and DC values
        /// seen while the layers are built.
        /// </summary>
        private float[] medianBuffer;
        /// <summary>
        /// Scratch for SortLayer and ApplyPositions; a layer's nodes are copied here, rearranged,
        /// and written back into the same cells.
        /// </summary>
        private DBC[] nodeBuffer;
        /// <summary>
        /// Allocated only with grouping support and filled by groupingSupport.K. Each node's weight
        /// is mapped into its band as weight / maxWeight * scale + offset.
        /// </summary>
        private int[] weightScales;
        private int[] weightOffsets;
        /// <summary>
        /// One list cell per edge index. The crossing counts set a cell's R to its edge when the
        /// edge is first met and back to null when it is met from the other layer.
        /// </summary>
        private WCC[] edgeCells;
        /// <summary>
        /// Open-edge lists reused by the two-layer CountCrossings. Edges opened by an upper node
        /// wait in lowerPending for their lower end, and the reverse holds for upperPending.
        /// </summary>
        private TGC upperPending;
        private TGC lowerPending;
        /// <summary>
        /// Edges routed through proxy nodes wait here until the node at their other end, in the
        /// same layer, is visited.
        /// </summary>
        private TGC upperProxyPending;
        private TGC lowerProxyPending;
        /// <summary>
        /// Per-edge side codes for the J end (sourceSides) and Q end (targetSides), filled with -2
        /// before JEB.G receives them.
        /// </summary>
        private sbyte[] sourceSides;
        private sbyte[] targetSides;
        /// <summary>
        /// Per-edge ranks. A positive rank makes the crossing counts skip position checks, and the
        /// pair counts ignore a rank of zero in their tie breaks.
        /// </summary>
        private int[] sourceRanks;
        private int[] targetRanks;
        /// <summary>
        /// Edge comparers produced by the JEB object in WB. The plain pair is built with item data
        /// and the Side pair without; the Side pair orders edges before every transposition.
        /// </summary>
        private System.Collections.IComparer inEdgeComparer;
        private System.Collections.IComparer outEdgeComparer;
        private System.Collections.IComparer outEdgeSideComparer;
        private System.Collections.IComparer inEdgeSideComparer;
        /// <summary>
        /// Aliases of inEdgeComparer and outEdgeComparer that CountCrossings uses to re-sort all
        /// edge lists before counting.
        /// </summary>
        private System.Collections.IComparer layerInEdgeComparer;
        private System.Collections.IComparer layerOutEdgeComparer;
        /// <summary>
        /// Holds the graph only during WB's try block. UpdateEdgeOrder calls ZC on it and
        /// transposition asks groupingSupport with it.
        /// </summary>
        private OFC graph;
        /// <summary>
        /// Working node lists, one per layer, that all reordering acts on. WB writes them back into
        /// the layer set M at the end.
        /// </summary>
        private TGC[] layers;
        /// <summary>
        /// Layer index of each real node, or -(layer + 1) for a proxy. Any value below zero
        /// therefore marks a proxy; for example, a proxy made in layer 0 gets -1 and one in layer 3
        /// gets -4.
        /// </summary>
        private int[] nodeLayers;
        /// <summary>
        /// Current place of each real node within its layer, used as the order array by most
        /// helpers; proxies hold -1.
        /// </summary>
        private int[] positions;
        /// <summary>
        /// Per layer, the selected nodes, or null when the layer has none. fixedNodes holds the
        /// unselected nodes of such layers, or null when all of them are selected.
        /// </summary>
        private DBC[][] selectedNodes;
        private DBC[][] fixedNodes;
        /// <summary>
        /// First and last layer holding a selected node; Sweep limits selection sweeps to this
        /// range.
        /// </summary>
        private int firstSelectedLayer;
        private int lastSelectedLayer;
        /// <summary>
        /// Number of selected nodes, where zero means no selection. IsSelected compares node.Z with
        /// it.
        /// </summary>
        private int selectedCount;
        /// <summary>
        /// Group number per node, or -1, set by the grouping G method only when groups exist. CB
        /// holds per layer the largest group number and scales ungrouped weights.
        /// </summary>
        internal int[] GB;
        internal int[] CB;
        /// <summary>
        /// Comparer over GB created in WB when groups are found, used to keep each layer in group
        /// order after reordering.
        /// </summary>
        internal System.Collections.IComparer BB;
        /// <summary>
        /// Non-null only when GetGroupingSupport finds a grouped graph. It then takes precedence
        /// over GB in every ordering step, and WB limits the random rounds to at most 50.
        /// </summary>
        private LUB groupingSupport;
        private System.Collections.IComparer groupingComparer;
        private ARC layerSupport;
        /// <summary>
        /// Polled with J(). A true result makes RandomizedSweep return at once, and in WB it sets
        /// maximalDuration to zero so no further round starts.
        /// </summary>
        private WV abortHandler;
        /// <summary>
        /// Four per-node counters, reset for each node in the crossing counts and indexed by side +
        /// 2, so sides -2..1 map to slots 0..3. They count edges the current node opened on each
        /// side.
        /// </summary>
        internal readonly int[] EB;
        /// <summary>
        /// Extra restarts after the first sweep; WB uses min(value, 50) when grouping support is
        /// present, so the default 250 becomes 50.
        /// </summary>
        private int randomizationRounds = 250;
        private bool transpositionEnabled = true;
        /// <summary>
        /// Time budget compared with differences of VSM.P() values; the random rounds stop once the
        /// elapsed difference reaches it.
        /// </summary>
        private long maximalDuration = 10000L;

        public QLB()
        {
            // Sized for the four side slots -2, -1, 0 and 1.
            EB = new int[4];
        }

        /// <summary>
        /// Reads four optional settings by key. A value of the wrong type is ignored and the
        /// current setting stays. A heuristic value other than 0 or YIC.M reaches the setter and
        /// throws ArgumentException.
        /// </summary>
        internal virtual void G(JHM data)
        {
            object heuristic = data.K("SubgraphLayerSequencer.weightHeuristic");
            if (heuristic is System.IConvertible)
            {
                this.G((YIC)VSM.S((System.IConvertible)heuristic));
            }
            object duration = data.K("SubgraphLayerSequencer.maximalDuration");
            if (duration is System.IConvertible)
            {
                this.G(VSM.G((System.IConvertible)duration));
            }
            object transposition = data.K("SubgraphLayerSequencer.transpositionEnabled");
            // A boxed bool passes this test; it is converted through VSM.U and handed to M.
            if (transposition is System.Nullable<bool>)
            {
                this.M(VSM.U((System.IConvertible)(System.Nullable<bool>)transposition));
            }
            object rounds = data.K("SubgraphLayerSequencer.randomizationRounds");
            if (rounds is System.IConvertible)
            {
                this.G(VSM.M((System.IConvertible)rounds));
            }
        }

        /// <returns> whether the transposition step is enabled.
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool P()
        {
            return transpositionEnabled;
        }

        /// <param name="G"> enables/disables the transposition step.
        /// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void M(bool G)
        {
            transpositionEnabled = G;
        }

        /// <returns> the weight heuristic.
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual YIC I()
        {
            return (YIC)weightHeuristic;
        }

        /// <param name="G"> the weight heuristic.
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// if the heuristic is not supported.
        /// </exception>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(YIC G)
        {
            // Zero and YIC.M pass. Anything else throws before the field is written, so the
            // previous heuristic stays in effect.
            if ((sbyte)G != (sbyte)0)
            {
                if (G != YIC.M)
                {
                    throw new System.ArgumentException();
                }
            }
            weightHeuristic = (sbyte)G;
        }

        /// <returns> the time limit for running this stage.
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual long U()
        {
            return maximalDuration;
        }

        /// <param name="G"> the time limit for running this stage.
        /// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(long G)
        {
            maximalDuration = G;
        }

        /// <returns> the number of randomization rounds.
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int M()
        {
            return randomizationRounds;
        }

        /// <param name="G"> the number of randomization rounds.
        /// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void G(int G)
        {
            randomizationRounds = G;
        }

        /// <summary>
        /// Allocates per-edge side arrays passed through CSM.G with -2, the value the crossing code
        /// treats as no side, and rank arrays that start at zero. It hands them to JEB.G with the
        /// order and layer arrays. The returned JEB supplies all four edge comparers in WB, and the
        /// arrays stay in fields for the counting and weighting helpers.
        /// </summary>
        private JEB CreatePortData(OFC layoutGraph, BSC layerSet, CSC itemData, int[] order, int[] layerIndices)
        {
            sourceSides = new sbyte[layoutGraph.YB]; CSM.G(sourceSides, (sbyte) (- 2)); sourceRanks = new int[layoutGraph.YB];
            targetSides = new sbyte[layoutGraph.YB]; CSM.G(targetSides, (sbyte) (- 2)); targetRanks = new int[layoutGraph.YB];
            return JEB.G(layoutGraph, layerSet, itemData, layerIndices, order, sourceSides, sourceRanks, targetSides, targetRanks, (sbyte) 1, (sbyte) 0);
        }

        /// <summary> Assigns random weights to all nodes and sorts the edges accordingly.
        /// </summary>
        private void AssignRandomWeights(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, XNM random)
        {
            // Each node visited by the cursor gets a fresh random.I() value in weights.
            SCC cursor = layoutGraph.AB();
            while (cursor.J)
            {
                weights[cursor.LC.Z] = random.I();
                cursor.Q();
            }
            // Both comparers read weights through this instance, so the edge lists are ordered by
            // the values just written at the J end and the Q end.
            layoutGraph.WB(new QLB.SourceWeightComparer(this), new QLB.TargetWeightComparer(this));
        }

        /// <summary> Returns the number of crossings between all relevant pairs of consecutive layers.
        /// </summary>
        private int CountCrossings()
        {
            // Edges are re-sorted with the layer comparers first, so each node's edge lists match
            // the current positions before any pair of layers is counted.
            SortEdges((zaldaNia.jalsaTro.Algorithms.Graph)graph, layerInEdgeComparer, layerOutEdgeComparer);

            int crossings = 0;
            // Pairs are taken from the bottom pair upward. With a selection, a pair counts only
            // when one of its two layers holds a selected node.
            for (int i = layers.Length - 1; i > 0; i--)
            {
                if (selectedCount == 0 || selectedNodes[i] != null || selectedNodes[i - 1] != null)
                {
                    crossings += CountCrossings(layers[i - 1], layers[i]);
                }
            }
            return crossings;
        }

        /// <summary> Returns the crossing number between two consecutive layers.
        /// </summary>
        private int CountCrossings(TGC upperLayer, TGC lowerLayer)
        {
            // Walks both layers in step, one upper node then one lower node, and finishes the
            // longer layer alone once the shorter one ends. Each edge is opened when its first end
            // is met and closed when its second end is met; closing charges it for the open edges
            // it passes. The four pending lists are shared fields, so they are cleared first.
            WCC upperCell = upperLayer.UC;
            WCC lowerCell = lowerLayer.UC;
            upperPending.Clear();
            lowerPending.Clear();
            upperProxyPending.Clear();
            lowerProxyPending.Clear();

            int crossings = 0;
            while (upperCell != null && lowerCell != null)
            {
                crossings += CountUpperCrossings((DBC)upperCell.R, upperPending, upperProxyPending, lowerPending);
                crossings += CountLowerCrossings((DBC)lowerCell.R, lowerPending, lowerProxyPending, upperPending);

                upperCell = upperCell.P();
                lowerCell = lowerCell.P();
            }
            while (upperCell != null)
            {
                crossings += CountUpperCrossings((DBC)upperCell.R, upperPending, upperProxyPending, lowerPending);
                upperCell = upperCell.P();
            }
            while (lowerCell != null)
            {
                crossings += CountLowerCrossings((DBC)lowerCell.R, lowerPending, lowerProxyPending, upperPending);
                lowerCell = lowerCell.P();
            }

            return crossings;
        }

        /// <summary> Returns the crossings caused by the outgoing edges of a node of the upper layer.
        /// </summary>
        private int CountUpperCrossings(DBC node, TGC pending, TGC proxyPending, TGC otherPending)
        {
            int position = positions[node.Z];
            // Resets the per-node side counters. They are subtracted below when this node closes
            // an edge on a side where it has already opened edges.
            int crossings = EB[0] = EB[1] = EB[2] = EB[3] = 0;

            for (KGC edge = node.FC; edge != null; edge = edge.YC)
            {
                int edgeIndex = edge.Z;
                WCC cell = edgeCells[edgeIndex];
                // A non-null R means the edge is already open, so this node is its second end and
                // closes it here.
                if (cell.R != null)
                {
                    // The Q end lies in a real layer (nodeLayers >= 0) rather than at a proxy.
                    if (nodeLayers[edge.Q.Z] >= 0)
                    {
                        pending.NC(cell);
                        cell.R = null;
                        // With a positive source rank the position checks are skipped. Every cell
                        // after this one in the pending list, and every edge on the other and
                        // proxy lists, counts as a crossing.
                        if (sourceRanks[edgeIndex] > 0)
                        {
                            for (WCC next = cell.U(); next != null; next = next.U())
                            {
                                crossings++;
                            }
                            crossings += otherPending.Count;
                            crossings += proxyPending.Count;
                        }
                        else
                        {
                            // Without a rank, a passed edge counts only if its J node has a higher
                            // position or, when both sides are known, its source side value is
                            // greater.
                            int side = sourceSides[edgeIndex];
                            for (WCC next = cell.U(); next != null; next = next.U())
                            {
                                KGC other = (KGC)next.R;
                                if (positions[other.J.Z] > position)
                                {
                                    crossings++;
                                }
                                else if (side != -2 && sourceSides[other.Z] > side)
                                {
                                    crossings++;
                                }
                            }
                            crossings += otherPending.Count + proxyPending.Count;
                            // Subtracts the edges this same node opened on the same side; for
                            // example, side 0 subtracts EB[2]. Side -2 has no case and subtracts
                            // nothing.
                            switch (side)
                            {
                                case -1: crossings -= EB[1]; break;
                                case 0: crossings -= EB[2]; break;
                                case 1: crossings -= EB[3]; break;
                            }
                        }
                    }
                    else
                    {
                        // Closing a proxy edge counts every cell reached from it along P in the
                        // proxy list.
                        proxyPending.NC(cell);
                        cell.R = null;
                        for (WCC previous = cell.P(); previous != null; previous = previous.P())
                        {
                            crossings++;
                        }
                    }
                }
                else if (nodeLayers[edge.Q.Z] >= 0)
                {
                    // Opening an edge toward a real layer: every open proxy edge crosses it. Its
                    // cell then joins the other layer's pending list, and the counter for its side
                    // grows.
                    crossings += proxyPending.Count;
                    otherPending.D(cell);
                    cell.R = edge;
                    EB[sourceSides[edgeIndex] + 2]++;
                }
                else
                {
                    // Edge into a proxy: the other edge on that proxy (edge.IC, else edge.EC) is
                    // opened on this layer's proxy list instead, and closes when an upper node
                    // reaches that edge.
                    KGC sibling = edge.IC != null ? edge.IC : edge.EC;
                    WCC siblingCell = edgeCells[sibling.Z];
                    proxyPending.D(siblingCell);
                    siblingCell.R = sibling;
                    EB[sourceSides[edgeIndex] + 2]++;
                }
            }
            return crossings;
        }

        /// <summary> Returns the crossings caused by the incoming edges of a node of the lower layer.
        /// </summary>
        private int CountLowerCrossings(DBC node, TGC pending, TGC proxyPending, TGC otherPending)
        {
            // Mirror of CountUpperCrossings for the edges walked from AC along IC. It reads the J
            // end instead of Q, and targetSides and targetRanks instead of the source arrays.
            int position = positions[node.Z];
            int crossings = EB[0] = EB[1] = EB[2] = EB[3] = 0;

            for (KGC edge = node.AC; edge != null; edge = edge.IC)
            {
                int edgeIndex = edge.Z;
                WCC cell = edgeCells[edgeIndex];
                if (cell.R != null)
                {
                    if (nodeLayers[edge.J.Z] >= 0)
                    {
                        pending.NC(cell);
                        cell.R = null;
                        if (targetRanks[edgeIndex] > 0)
                        {
                            for (WCC next = cell.U(); next != null; next = next.U())
                            {
                                crossings++;
                            }
                            crossings += otherPending.Count + proxyPending.Count;
                        }
                        else
                        {
                            int side = targetSides[edgeIndex];
                            for (WCC next = cell.U(); next != null; next = next.U())
                            {
                                KGC other = (KGC)next.R;
                                if (positions[other.Q.Z] > position)
                                {
                                    crossings++;
                                }
                                else if (side != -2 && targetSides[other.Z] > side)
                                {
                                    crossings++;
                                }
                            }
                            crossings += otherPending.Count + proxyPending.Count;
                            switch (side)
                            {
                                case -1: crossings -= EB[1]; break;
                                case 0: crossings -= EB[2]; break;
                                case 1: crossings -= EB[3]; break;
                            }
                        }
                    }
                    else
                    {
                        proxyPending.NC(cell);
                        cell.R = null;
                        for (WCC previous = cell.P(); previous != null; previous = previous.P())
                        {
                            crossings++;
                        }
                    }
                }
                else if (nodeLayers[edge.J.Z] >= 0)
                {
                    crossings += proxyPending.Count;
                    otherPending.D(cell);
                    cell.R = edge;
                    EB[targetSides[edgeIndex] + 2]++;
                }
                else
                {
                    // The proxy's other edge is taken via YC, else PC, mirroring IC and EC in the
                    // upper count.
                    KGC sibling = edge.YC != null ? edge.YC : edge.PC;
                    WCC siblingCell = edgeCells[sibling.Z];
                    proxyPending.D(siblingCell);
                    siblingCell.R = sibling;
                    EB[targetSides[edgeIndex] + 2]++;
                }
            }
            return crossings;
        }

        private sbyte Transpose(int[] order)
        {
            // Covers every layer from the first to the last.
            return Transpose(0, layers.Length - 1, order);
        }

        /// <summary> Exchanges neighboring nodes in the layers between the given indices
        /// as long as this reduces crossings.
        /// </summary>
        private sbyte Transpose(int first, int last, int[] order)
        {
            // Repeats passes while some pass made a strict improvement. rounds starts at 20 and is
            // decremented before the test, so at most 19 passes run. The first > last branch walks
            // the same range from higher to lower index.
            sbyte result = 0;
            if (first <= last)
            {
                bool changed = true;
                int rounds = 20;
                while (changed && --rounds > 0)
                {
                    changed = false;
                    for (int index = first; index <= last; index++)
                    {
                        // With a selection, only layers that contain selected nodes are
                        // transposed; without a selection every layer is transposed.
                        if (selectedCount > 0 && selectedNodes[index] == null)
                        {
                            continue;
                        }
                        TGC layer = layers[index];
                        // The side comparers order each node's edges before the pairwise counts,
                        // which walk those edge lists front to back.
                        SortEdges(layer, inEdgeSideComparer, outEdgeSideComparer);
                        sbyte flags = TransposeLayer(index, layer, true, true, order);
                        // Only bit 4, set for a strict crossing reduction, keeps the loop going.
                        // Swaps chosen by the neighbor tie break set only bits 1 and 2.
                        changed |= (flags & 4) != 0;
                        result |= flags;
                    }
                }
            }
            else
            {
                bool changed = true;
                int rounds = 20;
                while (changed && --rounds > 0)
                {
                    changed = false;
                    for (int index = first; index >= last; index--)
                    {
                        if (selectedCount > 0 && selectedNodes[index] == null)
                        {
                            continue;
                        }
                        TGC layer = layers[index];
                        SortEdges(layer, inEdgeSideComparer, outEdgeSideComparer);
                        sbyte flags = TransposeLayer(index, layer, true, true, order);
                        changed |= (flags & 4) != 0;
                        result |= flags;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a forward then a backward pass over one layer and ORs their flags: 4 for a strict
        /// improvement, 2 when a swapped node has SC above zero, 1 when one has DC above zero. With
        /// a selection, a layer without selected nodes returns 0 untouched.
        /// </summary>
        private sbyte TransposeLayer(int layerIndex, TGC layer, bool useUpper, bool useLower, int[] order)
        {
            if (selectedCount > 0 && selectedNodes[layerIndex] == null)
            {
                return 0;
            }

            sbyte forward = TransposeForward(layer, useUpper, useLower, order);
            sbyte backward = TransposeBackward(layer, useUpper, useLower, order);
            return (sbyte) (forward | backward);
        }

        /// <summary> Exchanges neighboring nodes of a layer, walking from the first to the last node.
        /// </summary>
        private sbyte TransposeForward(TGC layer, bool useUpper, bool useLower, int[] order)
        {
            bool exchanged = false;
            bool inChanged = false;
            bool outChanged = false;
            WCC cell = layer.UC;
            // Compares each adjacent pair from left to right. After a swap, first sits in the next
            // cell and is compared again, so one node can travel several places in a single pass.
            for (int i = 0; i < layer.Count - 1; i++)
            {
                WCC previousCell = cell;
                cell = previousCell.P();
                DBC first = (DBC) previousCell.R;
                DBC second = (DBC) cell.R;
                // With a selection, two fixed nodes never trade places here.
                if (selectedCount > 0 && !IsSelected(first) && !IsSelected(second))
                {
                    continue;
                }
                // Grouping support decides through F whether the pair is left alone. Otherwise
                // nodes in two different known groups (both GB values >= 0) are never swapped,
                // while a node with group -1 may pass any node.
                if (groupingSupport != null)
                {
                    if (groupingSupport.F(graph, first, second))
                    {
                        continue;
                    }
                }
                else if (GB != null)
                {
                    int firstGroup = GB[first.Z];
                    int secondGroup = GB[second.Z];
                    if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup)
                    {
                        continue;
                    }
                }

                // before counts crossings with first on the left and after with second on the
                // left. When only one side is used and before is zero, after is not computed and
                // stays 0, so the pair goes to the neighbor tie break.
                int crossingsBefore = 0;
                int crossingsAfter = 0;
                if (useUpper)
                {
                    crossingsBefore = CountUpperPairCrossings(first, second, order);
                    if (useLower || 0 < crossingsBefore)
                    {
                        crossingsAfter = CountUpperPairCrossings(second, first, order);
                    }
                }
                if (useLower)
                {
                    crossingsBefore += CountLowerPairCrossings(first, second, order);
                    if (useUpper || 0 < crossingsBefore)
                    {
                        crossingsAfter += CountLowerPairCrossings(second, first, order);
                    }
                }

                // Swapping would add crossings.
                if (crossingsBefore < crossingsAfter)
                {
                    continue;
                }

                // Strict improvement: swap the two order values and cell contents, note whether
                // either node has edges on each side, and repair both nodes' edge order for the
                // sides in use.
                if (crossingsBefore > crossingsAfter)
                {
                    exchanged = true;
                    int swap = order[first.Z];
                    order[first.Z] = order[second.Z];
                    order[second.Z] = swap;
                    cell.R = first;
                    previousCell.R = second;
                    outChanged |= 0 < first.DC || 0 < second.DC;
                    inChanged |= 0 < first.SC || 0 < second.SC;
                    UpdateEdgeOrder(first, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), true);
                    UpdateEdgeOrder(second, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), false);
                }
                else
                {
                    // Tie in crossings: CompareNeighbors(first, second) is compared with
                    // CompareNeighbors(second, first), and the swap happens only if the latter is
                    // smaller; for example, 2 then 0 swaps, while equal values keep the order in
                    // this pass.
                    int neighborsBefore = CompareNeighbors(first, second, true, true, order);
                    int neighborsAfter = CompareNeighbors(second, first, true, true, order);
                    if (neighborsAfter >= neighborsBefore)
                    {
                        continue;
                    }
                    int swap = order[first.Z];
                    order[first.Z] = order[second.Z];
                    order[second.Z] = swap;
                    cell.R = first;
                    previousCell.R = second;
                    outChanged |= 0 < first.DC || 0 < second.DC;
                    inChanged |= 0 < first.SC || 0 < second.SC;
                    UpdateEdgeOrder(first, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), true);
                    UpdateEdgeOrder(second, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), false);
                }
            }
            return (sbyte) ((exchanged ? 4 : 0) | (inChanged ? 2 : 0) | (outChanged ? 1 : 0));
        }

        /// <summary> Exchanges neighboring nodes of a layer, walking from the last to the first node.
        /// </summary>
        private sbyte TransposeBackward(TGC layer, bool useUpper, bool useLower, int[] order)
        {
            bool exchanged = false;
            bool inChanged = false;
            bool outChanged = false;
            // Starts at the last cell and compares (cell, nextCell) moving left. After a swap,
            // second is compared again, so a node can travel several places toward the front.
            WCC cell = layer.RC;
            for (int i = layer.Count - 2; i >= 0; i--)
            {
                WCC nextCell = cell;
                cell = cell.U();
                DBC first = (DBC) cell.R;
                DBC second = (DBC) nextCell.R;
                if (selectedCount > 0 && !IsSelected(first) && !IsSelected(second))
                {
                    continue;
                }
                if (groupingSupport != null)
                {
                    if (groupingSupport.F(graph, first, second))
                    {
                        continue;
                    }
                }
                else if (GB != null)
                {
                    int firstGroup = GB[first.Z];
                    int secondGroup = GB[second.Z];
                    if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup)
                    {
                        continue;
                    }
                }

                int crossingsBefore = 0;
                int crossingsAfter = 0;
                if (useUpper)
                {
                    crossingsBefore = CountUpperPairCrossings(first, second, order);
                    if (useLower || 0 < crossingsBefore)
                    {
                        crossingsAfter = CountUpperPairCrossings(second, first, order);
                    }
                }
                if (useLower)
                {
                    crossingsBefore += CountLowerPairCrossings(first, second, order);
                    if (useUpper || 0 < crossingsBefore)
                    {
                        crossingsAfter += CountLowerPairCrossings(second, first, order);
                    }
                }

                if (crossingsBefore < crossingsAfter)
                {
                    continue;
                }

                if (crossingsBefore > crossingsAfter)
                {
                    exchanged = true;
                    int swap = order[first.Z];
                    order[first.Z] = order[second.Z];
                    order[second.Z] = swap;
                    nextCell.R = first;
                    cell.R = second;
                    outChanged |= 0 < first.DC || 0 < second.DC;
                    inChanged |= 0 < first.SC || 0 < second.SC;
                    UpdateEdgeOrder(first, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), true);
                    UpdateEdgeOrder(second, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), false);
                }
                else
                {
                    int neighborsBefore = CompareNeighbors(first, second, true, true, order);
                    int neighborsAfter = CompareNeighbors(second, first, true, true, order);
                    // Unlike the forward pass, equal neighbor sums still swap when both useUpper
                    // and useLower are true; for example, 1 and 1 swap with both flags set but not
                    // with either one false.
                    if (neighborsAfter >= neighborsBefore && (neighborsAfter != neighborsBefore || false == useUpper || false == useLower))
                    {
                        continue;
                    }
                    int swap = order[first.Z];
                    order[first.Z] = order[second.Z];
                    order[second.Z] = swap;
                    nextCell.R = first;
                    cell.R = second;
                    outChanged |= 0 < first.DC || 0 < second.DC;
                    inChanged |= 0 < first.SC || 0 < second.SC;
                    UpdateEdgeOrder(first, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), true);
                    UpdateEdgeOrder(second, (useUpper ? inEdgeSideComparer : null), (useLower ? outEdgeSideComparer : null), false);
                }
            }
            return (sbyte) ((exchanged ? 4 : 0) | (inChanged ? 2 : 0) | (outChanged ? 1 : 0));
        }

        /// <summary> Restores the order of the incoming and outgoing edges of a node after it has been moved.
        /// </summary>
        /// <param name="node">The node.
        /// </param>
        /// <param name="inComparer">The comparer for the incoming edges or null.
        /// </param>
        /// <param name="outComparer">The comparer for the outgoing edges or null.
        /// </param>
        /// <param name="moveToFront">If the last edges are moved to the front; otherwise the first edges are moved to the back.
        /// </param>
        private void UpdateEdgeOrder(DBC node, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer, bool moveToFront)
        {
            // Each loop compares the first and last edge on one side. While the first sorts after
            // the last, graph.ZC moves one end edge to the other end and the check repeats.
            // moveToFront moves the last edge forward, otherwise the first edge goes back. Sides
            // with fewer than two edges, or a null comparer, are skipped.
            if (moveToFront)
            {
                if (inComparer != null && node.SC > 1)
                {
                    KGC first = node.AC;
                    KGC last = node.OC;
                    while (inComparer.Compare(first, last) > 0)
                    {
                        // When the last edge has no YC, the ZC call passes PC and ICC.M instead of
                        // YC and ICC.G.
                        if (last.YC == null)
                        {
                            graph.ZC(last, last.PC, first, ICC.M, ICC.G);
                        }
                        else
                        {
                            graph.ZC(last, last.YC, first, ICC.G, ICC.G);
                        }
                        last = node.OC;
                    }
                }
                if (outComparer != null && node.DC > 1)
                {
                    KGC first = node.FC;
                    KGC last = node.KC;
                    while (outComparer.Compare(first, last) > 0)
                    {
                        if (last.IC == null)
                        {
                            graph.ZC(last, first, last.EC, ICC.G, ICC.M);
                        }
                        else
                        {
                            graph.ZC(last, first, last.IC, ICC.G, ICC.G);
                        }
                        last = node.KC;
                    }
                }
            }
            else
            {
                if (inComparer != null && node.SC > 1)
                {
                    KGC last = node.OC;
                    KGC first = node.AC;
                    while (inComparer.Compare(first, last) > 0)
                    {
                        // Same choice for the first edge: without YC, PC and ICC.M are passed.
                        if (first.YC == null)
                        {
                            graph.ZC(first, first.PC, last, ICC.M, ICC.M);
                        }
                        else
                        {
                            graph.ZC(first, first.YC, last, ICC.G, ICC.M);
                        }
                        first = node.AC;
                    }
                }
                if (outComparer != null && node.DC > 1)
                {
                    KGC last = node.KC;
                    KGC first = node.FC;
                    while (outComparer.Compare(first, last) > 0)
                    {
                        if (first.IC == null)
                        {
                            graph.ZC(first, last, first.EC, ICC.M, ICC.M);
                        }
                        else
                        {
                            graph.ZC(first, last, first.IC, ICC.M, ICC.G);
                        }
                        first = node.FC;
                    }
                }
            }
        }

        /// <summary> Compares the neighbors of two nodes that are reached via proxy nodes.
        /// </summary>
        private int CompareNeighbors(DBC first, DBC second, bool useUpper, bool useLower, int[] order)
        {
            // Adds the upper and lower neighbor sums; the transposition passes compare this value
            // for both orders of a pair to break crossing ties.
            int result = 0;
            if (useUpper)
            {
                result = CompareUpperNeighbors(first, second, order);
            }
            if (useLower)
            {
                result += CompareLowerNeighbors(first, second, order);
            }
            return result;
        }

        /// <summary>
        /// For each edge into node whose J is a proxy, finds the proxy's other end (YC's Q, or PC's
        /// Q when YC is null). It adds +1 when that partner's order is above node's and -1 when
        /// below; the pair partner other is skipped. Example: node at 4 with partners at 7 and 2
        /// gives 0.
        /// </summary>
        private int CompareUpperNeighbors(DBC node, DBC other, int[] order)
        {
            int result = 0;
            int position = order[node.Z];
            for (KGC edge = node.AC; edge != null; edge = edge.IC)
            {
                if (nodeLayers[edge.J.Z] < 0)
                {
                    DBC partner = ((edge.YC == null) ? edge.PC.Q : edge.YC.Q);
                    if (partner != other)
                    {
                        int difference = order[partner.Z] - position;
                        result += ((difference > 0) ? 1 : ((difference < 0) ? (-1) : 0));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same rule for edges leaving node into a proxy, taking the proxy's other J via IC, else
        /// EC.
        /// </summary>
        private int CompareLowerNeighbors(DBC node, DBC other, int[] order)
        {
            int result = 0;
            int position = order[node.Z];
            for (KGC edge = node.FC; edge != null; edge = edge.YC)
            {
                if (nodeLayers[edge.Q.Z] < 0)
                {
                    DBC partner = ((edge.IC == null) ? edge.EC.J : edge.IC.J);
                    if (partner != other)
                    {
                        int difference = order[partner.Z] - position;
                        result += ((difference > 0) ? 1 : ((difference < 0) ? (-1) : 0));
                    }
                }
            }
            return result;
        }

        /// <summary> Returns the number of crossings between the outgoing edges of two nodes
        /// if <paramref name="left"/> is placed before <paramref name="right"/>.
        /// </summary>
        private int CountLowerPairCrossings(DBC left, DBC right, int[] order)
        {
            // Merges the two edge lists in their current order. Each step emits the edge whose end
            // comes first; passed counts right edges already emitted, and each left edge emitted
            // later adds passed crossings. Example: left edges reach 2 and 5, right edges 1 and 3:
            // right 1 (passed 1), left 2 (+1), right 3 (passed 2), then left 5 in the tail loop
            // (+2), total 3.
            KGC leftEdge = left.FC;
            KGC rightEdge = right.FC;
            int passed = 0;
            int crossings = 0;
            while (leftEdge != null && rightEdge != null)
            {
                bool leftFirst = true;
                if (nodeLayers[leftEdge.Q.Z] >= 0)
                {
                    if (nodeLayers[rightEdge.Q.Z] >= 0)
                    {
                        int leftPosition = order[leftEdge.Q.Z];
                        int rightPosition = order[rightEdge.Q.Z];
                        // Equal positions mean both edges end at the same node. The target sides
                        // decide, then the ranks when both are nonzero, with the right edge first
                        // when its value is smaller.
                        if (leftPosition != rightPosition)
                        {
                            leftFirst = leftPosition < rightPosition;
                        }
                        else
                        {
                            sbyte leftSide = targetSides[leftEdge.Z];
                            sbyte rightSide = targetSides[rightEdge.Z];
                            if (leftSide != -2 && rightSide != -2)
                            {
                                if (leftSide > rightSide)
                                {
                                    leftFirst = false;
                                }
                                else if (leftSide == rightSide)
                                {
                                    int leftRank = targetRanks[leftEdge.Z];
                                    int rightRank = targetRanks[rightEdge.Z];
                                    if (leftRank != 0 && rightRank != 0 && leftRank > rightRank)
                                    {
                                        leftFirst = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Right edge into a proxy: if the proxy's partner is left itself, that
                        // edge is skipped. Otherwise the left edge comes first when the partner's
                        // order is not below left's.
                        DBC rightPartner = rightEdge.IC == null ? rightEdge.EC.J : rightEdge.IC.J;
                        if (rightPartner == left)
                        {
                            rightEdge = rightEdge.YC;
                            continue;
                        }
                        leftFirst = order[rightPartner.Z] >= order[left.Z];
                    }
                }
                else
                {
                    // Left edge into a proxy: a partner equal to right is skipped. Otherwise
                    // leftPartnerBefore records whether the partner's order is below left's.
                    KGC leftSibling = leftEdge.IC == null ? leftEdge.EC : leftEdge.IC;
                    DBC leftPartner = leftSibling.J;
                    if (leftPartner == right)
                    {
                        leftEdge = leftEdge.YC;
                        continue;
                    }
                    bool leftPartnerBefore = order[leftPartner.Z] < order[left.Z];
                    if (nodeLayers[rightEdge.Q.Z] >= 0)
                    {
                        leftFirst = leftPartnerBefore;
                    }
                    else
                    {
                        KGC rightSibling = rightEdge.IC == null ? rightEdge.EC : rightEdge.IC;
                        DBC rightPartner = rightSibling.J;
                        if (rightPartner == left)
                        {
                            rightEdge = rightEdge.YC;
                            continue;
                        }
                        bool rightPartnerBefore = order[rightPartner.Z] < order[right.Z];
                        // Both edges reach proxies. Partners on different sides of their nodes
                        // decide by leftPartnerBefore. On the same side the partner with the
                        // higher order goes first (distance > 0), then source sides and ranks
                        // decide in the reverse direction of the real-node case.
                        if (rightPartnerBefore != leftPartnerBefore)
                        {
                            leftFirst = leftPartnerBefore;
                        }
                        else
                        {
                            int distance = order[leftPartner.Z] - order[rightPartner.Z];
                            if (distance != 0)
                            {
                                leftFirst = distance > 0;
                            }
                            else
                            {
                                sbyte leftSide = sourceSides[leftSibling.Z];
                                sbyte rightSide = sourceSides[rightSibling.Z];
                                if (leftSide != -2 && rightSide != -2)
                                {
                                    if (leftSide < rightSide)
                                    {
                                        leftFirst = false;
                                    }
                                    else if (leftSide == rightSide)
                                    {
                                        int leftRank = sourceRanks[leftSibling.Z];
                                        int rightRank = sourceRanks[rightSibling.Z];
                                        if (leftRank != 0 && rightRank != 0 && leftRank < rightRank)
                                        {
                                            leftFirst = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (leftFirst)
                {
                    crossings += passed;
                    leftEdge = leftEdge.YC;
                }
                else
                {
                    passed++;
                    rightEdge = rightEdge.YC;
                }
            }

            // Leftover left edges each cross all passed right edges, except proxy edges whose
            // partner is right.
            if (passed > 0)
            {
                for (; leftEdge != null; leftEdge = leftEdge.YC)
                {
                    if (nodeLayers[leftEdge.Q.Z] >= 0)
                    {
                        crossings += passed;
                    }
                    else
                    {
                        DBC partner = leftEdge.IC == null ? leftEdge.EC.J : leftEdge.IC.J;
                        if (partner != right)
                        {
                            crossings += passed;
                        }
                    }
                }
            }
            return crossings;
        }

        /// <summary> Returns the number of crossings between the incoming edges of two nodes
        /// if <paramref name="left"/> is placed before <paramref name="right"/>.
        /// </summary>
        private int CountUpperPairCrossings(DBC left, DBC right, int[] order)
        {
            // Mirror of CountLowerPairCrossings over the edges walked from AC along IC. It reads
            // the J end, sourceSides and sourceRanks for real neighbors, and the target arrays on
            // proxy siblings reached via YC or PC.
            KGC leftEdge = left.AC;
            KGC rightEdge = right.AC;
            int passed = 0;
            int crossings = 0;
            while (leftEdge != null && rightEdge != null)
            {
                bool leftFirst = true;
                if (nodeLayers[leftEdge.J.Z] >= 0)
                {
                    if (nodeLayers[rightEdge.J.Z] >= 0)
                    {
                        int leftPosition = order[leftEdge.J.Z];
                        int rightPosition = order[rightEdge.J.Z];
                        if (leftPosition != rightPosition)
                        {
                            leftFirst = leftPosition < rightPosition;
                        }
                        else
                        {
                            sbyte leftSide = sourceSides[leftEdge.Z];
                            sbyte rightSide = sourceSides[rightEdge.Z];
                            if (leftSide != -2 && rightSide != -2)
                            {
                                if (leftSide > rightSide)
                                {
                                    leftFirst = false;
                                }
                                else if (leftSide == rightSide)
                                {
                                    int leftRank = sourceRanks[leftEdge.Z];
                                    int rightRank = sourceRanks[rightEdge.Z];
                                    if (leftRank != 0 && rightRank != 0 && leftRank > rightRank)
                                    {
                                        leftFirst = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DBC rightPartner = rightEdge.YC == null ? rightEdge.PC.Q : rightEdge.YC.Q;
                        if (rightPartner == left)
                        {
                            rightEdge = rightEdge.IC;
                            continue;
                        }
                        leftFirst = order[rightPartner.Z] >= order[left.Z];
                    }
                }
                else
                {
                    KGC leftSibling = leftEdge.YC == null ? leftEdge.PC : leftEdge.YC;
                    DBC leftPartner = leftSibling.Q;
                    if (leftPartner == right)
                    {
                        leftEdge = leftEdge.IC;
                        continue;
                    }
                    bool leftPartnerBefore = order[leftPartner.Z] < order[left.Z];
                    if (nodeLayers[rightEdge.J.Z] >= 0)
                    {
                        leftFirst = leftPartnerBefore;
                    }
                    else
                    {
                        KGC rightSibling = rightEdge.YC == null ? rightEdge.PC : rightEdge.YC;
                        DBC rightPartner = rightSibling.Q;
                        if (rightPartner == left)
                        {
                            rightEdge = rightEdge.IC;
                            continue;
                        }
                        bool rightPartnerBefore = order[rightPartner.Z] < order[right.Z];
                        if (rightPartnerBefore != leftPartnerBefore)
                        {
                            leftFirst = leftPartnerBefore;
                        }
                        else
                        {
                            int distance = order[leftPartner.Z] - order[rightPartner.Z];
                            if (distance != 0)
                            {
                                leftFirst = distance > 0;
                            }
                            else
                            {
                                sbyte leftSide = targetSides[leftSibling.Z];
                                sbyte rightSide = targetSides[rightSibling.Z];
                                if (leftSide != -2 && rightSide != -2)
                                {
                                    if (leftSide < rightSide)
                                    {
                                        leftFirst = false;
                                    }
                                    else if (leftSide == rightSide)
                                    {
                                        int leftRank = targetRanks[leftSibling.Z];
                                        int rightRank = targetRanks[rightSibling.Z];
                                        if (leftRank != 0 && rightRank != 0 && leftRank < rightRank)
                                        {
                                            leftFirst = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (leftFirst)
                {
                    crossings += passed;
                    leftEdge = leftEdge.IC;
                }
                else
                {
                    passed++;
                    rightEdge = rightEdge.IC;
                }
            }

            if (passed > 0)
            {
                for (; leftEdge != null; leftEdge = leftEdge.IC)
                {
                    if (nodeLayers[leftEdge.J.Z] >= 0)
                    {
                        crossings += passed;
                    }
                    else
                    {
                        DBC partner = leftEdge.YC == null ? leftEdge.PC.Q : leftEdge.YC.Q;
                        if (partner != right)
                        {
                            crossings += passed;
                        }
                    }
                }
            }
            return crossings;
        }

        /// <summary> Collects the selected nodes of each layer and the layers that contain them.
        /// </summary>
        private bool CollectSelectedNodes(OFC layoutGraph, BSC layerSet, GCC selection)
        {
            // Splits each layer into selected and fixed nodes by selection.K, calling
            // layoutGraph.GB on each selected node. Only layers with a selected node get arrays,
            // and their fixed array exists only if unselected nodes are present too. Example:
            // selected nodes in layers 2 and 5 give first 2 and last 5. Both paths return true, so
            // WB detects the empty case by selectedCount.
            DBC[][] selectedPerLayer = new DBC[layerSet.H()][];
            DBC[][] fixedPerLayer = new DBC[layerSet.H()][];
            int firstLayer = int.MaxValue;
            int lastLayer = 0;
            int count = 0;
            ZGC selectedList = new ZCB(120);
            ZGC fixedList = new ZCB(120);
            for (int i = 0; i < layerSet.H(); i++)
            {
                selectedList.Clear();
                fixedList.Clear();
                WCC cell = layerSet.U(i).F.UC;
                while (cell != null)
                {
                    DBC node = (DBC) cell.R;
                    if (selection.K(node))
                    {
                        selectedList.K(node);
                        layoutGraph.GB(node);
                    }
                    else
                    {
                        fixedList.K(node);
                    }
                    cell = cell.P();
                }
                if (selectedList.Count > 0)
                {
                    if (fixedList.Count > 0)
                    {
                        fixedPerLayer[i] = (DBC[]) ((VCB)fixedList).VC(new DBC[fixedList.Count]);
                    }
                    if (i < firstLayer)
                    {
                        firstLayer = i;
                    }
                    lastLayer = i;
                    DBC[] array = (DBC[]) ((VCB)selectedList).VC(new DBC[selectedList.Count]);
                    selectedPerLayer[i] = array;
                    count += array.Length;
                }
            }
            if (count > 0)
            {
                selectedNodes = selectedPerLayer;
                selectedCount = count;
                firstSelectedLayer = firstLayer;
                lastSelectedLayer = lastLayer;
                fixedNodes = fixedPerLayer;
                return true;
            }

            selectedCount = 0;
            selectedNodes = null;
            fixedNodes = null;
            return true;
        }

        private bool IsSelected(DBC node)
        {
            // A node counts as selected exactly when node.Z is below selectedCount, so with a
            // count of zero nothing is selected.
            return node.Z < selectedCount;
        }

        private bool IsSelected(KGC edge)
        {
            // An edge counts when either its J or its Q passes that test.
            return edge.J.Z < selectedCount || edge.Q.Z < selectedCount;
        }

        /// <returns>
        /// The grouping support to use for the given graph or null.
        /// </returns>
        private static LUB GetGroupingSupport(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph)
        {
            // Returns null when no YRB.G provider exists, when the provider yields no graph, or
            // when that graph's IB is true. Otherwise the ZHC.F provider supplies the support
            // object.
            GCC provider = layoutGraph.LC(YRB.G);
            if (provider == null)
            {
                return null;
            }
            zaldaNia.jalsaTro.Algorithms.Graph groupedGraph = (zaldaNia.jalsaTro.Algorithms.Graph) provider.F(layoutGraph);
            if (groupedGraph == null || groupedGraph.IB)
            {
                return null;
            }
            return (LUB) layoutGraph.LC(ZHC.F).F(layoutGraph);
        }

        /// <summary>
        /// Runs the whole stage on graph G, layer set M and item data I, calling P's LB and RB for
        /// each proxy it creates. The order is: support and selection lookup, building layers and
        /// proxies, scratch arrays, group sorting, the randomized search inside try, cleanup in
        /// finally, then proxy release and write-back.
        /// </summary>
        public virtual void WB(OFC G, BSC M, CSC I, VHC P)
        {
            layerSupport = (ARC) G.LC(ZHC.K).F(G);
            groupingSupport = GetGroupingSupport((zaldaNia.jalsaTro.Algorithms.Graph) G);

            // Example: the default 250 rounds shrink to 50 when grouping support exists.
            int rounds = randomizationRounds;
            if (groupingSupport != null)
            {
                rounds = System.Math.Min(randomizationRounds, 50);
            }

            GCC selectionProvider = G.LC(ZHC.KM);
            bool hasSelection = false;
            if (selectionProvider != null)
            {
                hasSelection = CollectSelectedNodes(G, M, selectionProvider);
            }
            else
            {
                selectedCount = 0;
                selectedNodes = null;
                fixedNodes = null;
            }
            // A selection provider that selects nothing ends the stage here, before any working
            // array is built, so the layers stay as they are.
            if (hasSelection && selectedCount == 0)
            {
                return;
            }

            abortHandler = WV.MC(G);
            layers = new TGC[M.H()];
            int maxDegree = 0;
            ZGC proxyNodes = new ZCB();
            int portEdgeCount = 0;
            // Sums V() over all nodes. nodeLayers and positions get G.CB plus half that sum, and
            // the proxy nodes created below are indexed into them as well.
            SCC cursor = G.AB();
            while (cursor.J)
            {
                QHC nodeData = I.P(cursor.LC);
                portEdgeCount += nodeData.V();
                cursor.Q();
            }
            nodeLayers = new int[G.CB + portEdgeCount / 2];
            positions = new int[G.CB + portEdgeCount / 2];
            for (int i = 0; i < M.H(); i++)
            {
                layers[i] = new TGC();
                int position = 0;
                WCC cell = M.U(i).F.UC;
                while (cell != null)
                {
                    DBC node = (DBC) cell.R;
                    QHC nodeData = I.P(node);
                    // For each edge in the node's item list whose J is this node, a proxy comes
                    // from G.AC() and is linked through P. edgeData.YC selects whether LB or RB is
                    // called first and with which end pair.
                    if (nodeData.V() > 0)
                    {
                        for (WCC edgeCell = nodeData.Q; edgeCell != null; edgeCell = edgeCell.P())
                        {
                            KGC edge = (KGC) edgeCell.R;
                            XHC edgeData = I.I(edge);
                            if (edge.J != node)
                            {
                                continue;
                            }
                            DBC proxy = G.AC();
                            proxyNodes.K(proxy);
                            if (edgeData.YC)
                            {
                                P.LB(proxy, node, edge, false, true);
                                P.RB(proxy, edge.Q, edge, false, true);
                                maxDegree = System.Math.Max(maxDegree, edge.Q.SC);
                            }
                            else
                            {
                                P.RB(node, proxy, edge, true, false);
                                P.LB(edge.Q, proxy, edge, true, false);
                                maxDegree = System.Math.Max(maxDegree, edge.Q.DC);
                            }
                            // Once a proxy exists, maxDegree is at least 2.
                            maxDegree = System.Math.Max(2, maxDegree);
                            // Proxies get position -1 and layer -(i + 1), which the counting code
                            // reads as not part of any layer.
                            positions[proxy.Z] = -1;
                            nodeLayers[proxy.Z] = -(i + 1);
                        }
                    }
                    maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.SC, node.DC));
                    layers[i].S(node);
                    // Real nodes get positions 0, 1, 2, ... in their current list order.
                    positions[node.Z] = position;
                    nodeLayers[node.Z] = i;
                    position++;
                    cell = cell.P();
                }
            }

            upperPending = new TGC();
            lowerPending = new TGC();
            upperProxyPending = new TGC();
            lowerProxyPending = new TGC();
            // nodeBuffer and weights are sized G.BB and edgeCells G.MB; every edge index gets its
            // own cell from cellSource.
            nodeBuffer = new DBC[G.BB];
            weights = new float[G.BB];
            edgeCells = new WCC[G.MB];
            TGC cellSource = new TGC();
            for (int edgeIndex = G.MB - 1; edgeIndex >= 0; edgeIndex--)
            {
                edgeCells[edgeIndex] = cellSource.H(null);
                cellSource.BC();
            }
            // Two extra slots above the largest degree seen.
            medianBuffer = new float[maxDegree + 2];
            weightComparer = new QLB.TLB(weights);

            // With grouping support, G.EM and G.UM bracket groupingSupport.W, the scales and
            // offsets are read next, and every layer is sorted by the grouping comparer.
            // Otherwise, if the grouping G method finds groups, BB sorts each layer by group.
            if (groupingSupport != null)
            {
                weightScales = new int[G.BB];
                weightOffsets = new int[G.BB];
                G.EM(WUB.agi, AOM.I(M));
                groupingSupport.W(G, I, true);
                G.UM(WUB.agi);
                groupingSupport.K(G, weightOffsets, weightScales);
                groupingComparer = groupingSupport.O(G, layers, positions);
                for (int i = 0; i < layers.Length; i++)
                {
                    SortLayer(layers[i], positions, groupingComparer);
                }
            }
            else if (this.G((zaldaNia.jalsaTro.Algorithms.Graph) G, layers, I))
            {
                BB = new JEB.UEB(GB);
                for (int i = 0; i < layers.Length; i++)
                {
                    SortLayer(layers[i], positions, BB);
                }
            }

            // graph is set only for the try block; finally sets it back to null.
            graph = G;
            try
            {
                // The port data must exist before any sweep, because the four edge comparers and
                // the side and rank arrays come from it.
                JEB portData = CreatePortData(G, M, I, positions, nodeLayers);
                inEdgeComparer = portData.G(false, I);
                outEdgeComparer = portData.G(true, I);
                outEdgeSideComparer = portData.G(true);
                inEdgeSideComparer = portData.G(false);
                layerInEdgeComparer = inEdgeComparer;
                layerOutEdgeComparer = outEdgeComparer;

                // First pass: the initial order with random null, layerSupport.LC, and one
                // RandomizedSweep. Its positions become the first best.
                long start = VSM.P();
                XNM random = new XNM(666L);
                this.G((zaldaNia.jalsaTro.Algorithms.Graph) G, layers, positions, (XNM) null);
                layerSupport.LC(layers, positions, true);
                int[] best = new int[positions.Length];
                int bestCrossings = RandomizedSweep(random);
                CopyPositions(positions, best);
                // Further rounds run only while time remains and crossings are above zero.
                if (VSM.P() - start < maximalDuration && bestCrossings > 0)
                {
                    for (int round = 0; round < rounds && bestCrossings > 0 && VSM.P() - start < maximalDuration; round++)
                    {
                        // An abort request zeroes maximalDuration, which ends the loop at its next
                        // time check after the current round.
                        if (abortHandler.J())
                        {
                            maximalDuration = 0L;
                        }
                        // round & 3 below 2 selects rounds 0, 1, 4, 5, ..., which restart from a
                        // traversal order with a random start. Rounds 2, 3, 6, 7, ... draw random
                        // weights per layer instead.
                        if ((round & 3) < 2)
                        {
                            this.G((zaldaNia.jalsaTro.Algorithms.Graph) G, layers, positions, random);
                        }
                        else
                        {
                            for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
                            {
                                if (selectedCount != 0)
                                {
                                    int count = 0;
                                    if (selectedNodes[layerIndex] == null || selectedNodes[layerIndex].Length <= 0)
                                    {
                                        continue;
                                    }
                                    // With a selection, fixed nodes get weights step, 2 * step,
                                    // ... in their current order and selected nodes get random.U()
                                    // values. Example: 4 nodes with 1 selected give step 0.25 and
                                    // fixed weights 0.25, 0.5 and 0.75.
                                    float step = 1f / (1 + layers[layerIndex].Count - selectedNodes[layerIndex].Length);
                                    for (WCC cell = layers[layerIndex].UC; cell != null; cell = cell.P())
                                    {
                                        int index = ((DBC) cell.R).Z;
                                        if (index >= selectedCount)
                                        {
                                            weights[index] = step * ++count;
                                        }
                                        else
                                        {
                                            weights[index] = random.U();
                                        }
                                    }
                                    SortLayer(layers[layerIndex], positions, weightComparer);
                                    // With groups, a second sort by BB restores group order after
                                    // the random sort.
                                    if (GB != null)
                                    {
                                        SortLayer(layers[layerIndex], positions, BB);
                                    }
                                }
                                else
                                {
                                    // Without a selection the weights are redrawn from random.U().
                                    // Without groups they are plain; with grouping support they
                                    // pass through scale and offset; with GB, group g gets a value
                                    // plus (g + 1) * 2, for example 4 plus the draw for group 1.
                                    if (GB == null && groupingSupport == null)
                                    {
                                        for (int index = 0; index < weights.Length; index++)
                                        {
                                            weights[index] = random.U();
                                        }
                                    }
                                    else if (GB == null)
                                    {
                                        for (int index = 0; index < weights.Length; index++)
                                        {
                                            weights[index] = random.U() * weightScales[index] + weightOffsets[index];
                                        }
                                    }
                                    else
                                    {
                                        for (int index = 0; index < weights.Length; index++)
                                        {
                                            int group = GB[index];
                                            if (group >= 0)
                                            {
                                                weights[index] = random.U() + (group + 1) * 2;
                                            }
                                            else
                                            {
                                                // Ungrouped nodes get the draw times (CB + 1) * 2
                                                // for this layer.
                                                weights[index] = random.U() * (CB[layerIndex] + 1) * 2f;
                                            }
                                        }
                                    }
                                    SortLayer(layers[layerIndex], positions, weightComparer);
                                }
                            }
                            // With both a selection and grouping support, a fresh grouping
                            // comparer re-sorts the layers that hold selected nodes.
                            if (selectedCount != 0 && groupingSupport != null)
                            {
                                groupingComparer = groupingSupport.O(G, layers, positions);
                                for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
                                {
                                    if (selectedNodes[layerIndex] != null && selectedNodes[layerIndex].Length > 0)
                                    {
                                        SortLayer(layers[layerIndex], positions, groupingComparer);
                                    }
                                }
                            }
                        }
                        // layerSupport.LC sees each new order before the sweep starts.
                        layerSupport.LC(layers, positions, true);
                        int crossings = RandomizedSweep(random);
                        // Keeps a copy of the positions whenever a round beats the best count.
                        if (crossings < bestCrossings)
                        {
                            CopyPositions(positions, best);
                            bestCrossings = crossings;
                        }
                    }
                    // Brings back the best positions found and relinks every layer's cells to
                    // match.
                    RestorePositions(best);
                }
                // A final transposition over all layers, unless layerSupport.BM is set.
                if (transpositionEnabled && !layerSupport.BM)
                {
                    Transpose(positions);
                }
            }
            finally
            {
                // Runs whether or not the search completed. Layers are re-sorted by group,
                // groupingSupport.T is called after the earlier W, and every scratch field,
                // including GB and BB, is cleared.
                if (groupingSupport != null)
                {
                    groupingComparer = groupingSupport.O(G, layers, positions);
                    for (int j = 0; j < layers.Length; j++)
                    {
                        SortLayer(layers[j], positions, groupingComparer);
                    }
                    groupingSupport.T(G, I, false);
                }
                else if (BB != null)
                {
                    for (int k = 0; k < layers.Length; k++)
                    {
                        SortLayer(layers[k], positions, BB);
                    }
                }
                graph = null;
                positions = null;
                upperProxyPending = null;
                lowerProxyPending = null;
                upperPending = null;
                lowerPending = null;
                weights = null;
                edgeCells = null;
                medianBuffer = null;
                nodeBuffer = null;
                sourceSides = null;
                targetSides = null;
                weightComparer = null;
                sourceRanks = null;
                targetRanks = null;
                inEdgeComparer = null;
                outEdgeComparer = null;
                outEdgeSideComparer = null;
                inEdgeSideComparer = null;
                layerInEdgeComparer = null;
                layerOutEdgeComparer = null;
                BB = null;
                GB = null;
            }

            // Every proxy created in WB is handed to G.OC once the working state is gone.
            for (int i = 0; i < proxyNodes.Count; i++)
            {
                G.OC((DBC) proxyNodes.PB(i));
            }
            // Each layer list goes back into M through O, then layerSupport.LC(M) runs and layers
            // is cleared.
            if (layers != null)
            {
                for (int i = 0; i < M.H(); i++)
                {
                    M.U(i).O(layers[i]);
                }
                layerSupport.LC(M);
            }
            layers = null;
        }

        /// <summary> Determines the group of each node.
        /// </summary>
        /// <returns>
        /// <c>true</c> if groups have been found.
        /// </returns>
        internal virtual bool G(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, TGC[] layerList, CSC itemData)
        {
            // Each node starts at group -1. A node with a group takes its LC value. An unselected
            // node without one inherits the group of the last unselected grouped node before it in
            // the same layer. Example: a(1), b(none), c(2), d(none) gives 1, 1, 2, 2, and the
            // inherited value starts at -1 again in every layer.
            int[] groups = new int[layoutGraph.CB];
            for (int i = 0; i < groups.Length; i++)
            {
                groups[i] = -1;
            }
            int groupedCount = 0;
            int maxGroup = -1;
            for (int j = 0; j < layerList.Length; j++)
            {
                int currentGroup = -1;
                for (WCC cell = layerList[j].UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC) cell.R;
                    bool unselected = !IsSelected(node);
                    ADC group = itemData.P(node).H;
                    if (group != null)
                    {
                        groupedCount++;
                        int groupId = group.LC;
                        groups[node.Z] = groupId;
                        maxGroup = System.Math.Max(maxGroup, groupId);
                        if (unselected)
                        {
                            currentGroup = groupId;
                        }
                    }
                    else if (unselected)
                    {
                        groups[node.Z] = currentGroup;
                    }
                }
            }
            // Groups are used only if some node is grouped and the largest id is above 0; with
            // only group 0 the method clears GB and CB and returns false. CB starts as maxGroup in
            // every layer, and layerSupport.GM may adjust it when BM is set.
            if (groupedCount > 0 && maxGroup > 0)
            {
                GB = groups;
                CB = new int[layerList.Length];
                for (int j = 0; j < CB.Length; j++)
                {
                    CB[j] = maxGroup;
                }
                if (layerSupport != null && layerSupport.BM)
                {
                    layerSupport.GM(layerList, groups, CB);
                }
                return true;
            }
            GB = null;
            CB = null;
            return false;
        }

        /// <summary> Creates an initial order of the nodes in all layers, optionally starting
        /// at a random node.
        /// </summary>
        internal virtual void G(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, TGC[] layerList, int[] order, XNM random)
        {
            DBC start = null;
            WCC[] cells = new WCC[layoutGraph.CB];
            int[] layerNumbers = new int[layoutGraph.CB];
            for (int layerIndex = 0; layerIndex < layerList.Length; layerIndex++)
            {
                TGC layer = layerList[layerIndex];
                if (start == null)
                {
                    // Without random, the traversal starts from the first layer's V.
                    start = (DBC) layer.V;
                }
                for (WCC cell = layer.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC) cell.R;
                    cells[node.Z] = cell;
                    // Layer numbers are stored 1-based, so the default 0 marks nodes outside every
                    // layer list, such as proxies; LayerCollector skips those.
                    layerNumbers[node.Z] = layerIndex + 1;
                }
            }
            if (random != null)
            {
                // random.I(CB) picks how many nodes of the cursor to skip, and the node reached
                // becomes the start. Random weights then re-sort the edges, and CSM.M is applied
                // to order with 0.
                int skip = random.I(layoutGraph.CB);
                for (SCC cursor = layoutGraph.AB(); cursor.J; cursor.Q())
                {
                    DBC node = cursor.LC;
                    if (skip == 0)
                    {
                        start = node;
                        break;
                    }
                    skip--;
                }
                AssignRandomWeights(layoutGraph, random);
                CSM.M(order, 0);
            }
            // Edges are sorted by the target and source side arrays before the traversal starts.
            layoutGraph.WB(new JEB.SEB(targetSides), new JEB.SEB(sourceSides));
            // The collector visits nodes from start. For each visited node in a layer it calls NC
            // then D on that node's cell, for every node without a selection or only for selected
            // ones with a selection.
            XV collector = new QLB.LayerCollector(this, cells, layerNumbers, layerList);
            collector.YC = false;
            collector.IC = true;
            collector.PC(layoutGraph, start);
            if (groupingSupport != null)
            {
                groupingComparer = groupingSupport.O(layoutGraph, layerList, order);
                for (int i = 0; i < layerList.Length; i++)
                {
                    SortLayer(layerList[i], order, groupingComparer);
                }
            }
            else if (BB != null)
            {
                for (int j = 0; j < layerList.Length; j++)
                {
                    SortLayer(layerList[j], order, BB);
                }
            }
            else
            {
                // With no group ordering, positions are just renumbered from the new list order.
                for (int k = 0; k < layerList.Length; k++)
                {
                    UpdatePositions(layerList[k], order);
                }
            }
        }

        /// <summary> Sweeps alternately top-down and bottom-up until the crossing number no
        /// longer improves.
        /// </summary>
        /// <returns>
        /// the smallest crossing number found.
        /// </returns>
        private int RandomizedSweep(XNM random)
        {
            bool improved = false;
            int bestCrossings = int.MaxValue;
            int crossings = int.MaxValue;
            // An abort request returns int.MaxValue without sweeping.
            if (abortHandler.J())
            {
                return bestCrossings;
            }

            int[] best = new int[positions.Length];
            // The first direction comes from random.R(); later sweeps alternate.
            bool downward = random.R();
            int equalRounds = 0;
            int worseRounds = 0;
            // Stops after two worse sweeps or six equal sweeps in total, counted without requiring
            // them to be consecutive, or at zero crossings. Example: results 10, 8, 8, 9, 9 stop
            // after the fifth sweep with best 8.
            while (worseRounds < 2 && equalRounds < 6 && bestCrossings > 0)
            {
                crossings = Sweep(downward);
                if (crossings < bestCrossings)
                {
                    bestCrossings = crossings;
                    improved = true;
                    CopyPositions(positions, best);
                }
                else if (crossings <= bestCrossings)
                {
                    equalRounds++;
                }
                else
                {
                    worseRounds++;
                }
                downward = !downward;
            }
            // If the last sweep is worse than the best, the best positions are restored; an equal
            // last result is kept as it stands.
            if (improved && crossings > bestCrossings)
            {
                RestorePositions(best);
            }
            return bestCrossings;
        }

        /// <summary>
        /// Sorts the edge lists of each node in one layer via node.CB and node.BB, using only the
        /// comparers that are non-null.
        /// </summary>
        private void SortEdges(TGC layer, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer)
        {
            if (inComparer == null && outComparer == null)
            {
                return;
            }
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC) cell.R;
                if (inComparer != null)
                {
                    node.CB(inComparer);
                }
                if (outComparer != null)
                {
                    node.BB(outComparer);
                }
            }
        }

        private void SortEdges(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer)
        {
            // Whole-graph variant: one WB call sorts all edge lists when either comparer is given.
            if (inComparer != null || outComparer != null)
            {
                layoutGraph.WB(inComparer, outComparer);
            }
        }

        /// <summary> Reorders the nodes of all relevant layers in one sweep.
        /// </summary>
        /// <param name="downward">True for a top-down sweep, false for a bottom-up sweep.
        /// </param>
        /// <returns>The crossing number after the reordering.</returns>
        private int Sweep(bool downward)
        {
            // Without a selection, downward sweeps reorder layers 1..n-1 against the layer above
            // (G) and upward sweeps reorder n-2..0 against the layer below (M). layerSupport.DC
            // receives the index of the layer the sweep starts from, which itself is not
            // reordered.
            if (selectedCount <= 0)
            {
                if (downward)
                {
                    layerSupport.DC(0);
                    for (int i = 1; i < layers.Length; i++)
                    {
                        this.G(layers, i, positions);
                    }
                }
                else
                {
                    layerSupport.DC(layers.Length - 1);
                    for (int i = layers.Length - 2; i >= 0; i--)
                    {
                        this.M(layers, i, positions);
                    }
                }
            }
            else if (downward)
            {
                // With a selection only the selected range is swept, starting no earlier than
                // layer 1 because layer 0 has no upper neighbor; for example, selected layers 0..3
                // sweep 1, 2 and 3.
                layerSupport.DC(System.Math.Max(1, firstSelectedLayer) - 1);
                for (int i = System.Math.Max(1, firstSelectedLayer); i <= lastSelectedLayer; i++)
                {
                    if (selectedNodes[i] != null)
                    {
                        ReorderSelectedLayer(true, false, i, layers[i], layers[i - 1], null, weights, positions);
                    }
                }
            }
            else
            {
                // layerSupport.DC receives the layer just below where the upward sweep starts.
                layerSupport.DC(System.Math.Min(layers.Length - 2, lastSelectedLayer) + 1);
                // A bottom-up sweep starts at the last selected layer, or one layer above the
                // last layer index.
                for (int i = System.Math.Min(layers.Length - 2, lastSelectedLayer); i >= firstSelectedLayer; i--)
                {
                    if (selectedNodes[i] != null)
                    {
                        ReorderSelectedLayer(false, true, i, layers[i], null, layers[i + 1], weights, positions);
                    }
                }
            }
            // Transposition follows every sweep unless layerSupport.BM is set, and the count
            // returned is taken over the relevant layer pairs.
            if (transpositionEnabled && !layerSupport.BM)
            {
                Transpose(positions);
            }
            return CountCrossings();
        }

        /// <summary> Reorders the selected nodes of a layer while the other nodes keep their order.
        /// </summary>
        private void ReorderSelectedLayer(bool useUpper, bool useLower, int layerIndex, TGC layer, TGC upperLayer, TGC lowerLayer, float[] layerWeights, int[] order)
        {
            int nodeCount = layer.Count;
            int span = nodeCount * 2;
            float maxWeight = 1f;
            int position = 0;
            // Renumbers the layer with odd order values 1, 3, 5, ... and weights 0, 2, 4, .... The
            // even slots left free let a selected node be tried just before (position - 1) or just
            // after (position + 1) a fixed node; in Sweep's calls, order is the positions array.
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC) cell.R;
                order[node.Z] = position + 1;
                layerWeights[node.Z] = position;
                if (maxWeight < layerWeights[node.Z])
                {
                    maxWeight = layerWeights[node.Z];
                }
                position += 2;
            }
            if (useLower)
            {
                SortEdges(layer, null, outEdgeSideComparer);
            }
            if (useUpper)
            {
                SortEdges(layer, inEdgeSideComparer, null);
            }
            DBC[] selected = selectedNodes[layerIndex];
            DBC[] fixedOnes = fixedNodes[layerIndex];
            int upperCount = useUpper ? upperLayer.Count : 0;
            int lowerCount = useLower ? lowerLayer.Count : 0;
            for (int i = 0; i < selected.Length; i++)
            {
                DBC node = selected[i];
                int index = node.Z;
                int edgeCount = 0;
                float weight = 0f;
                // Upper edge weights are summed and divided by the upper layer size, and lower
                // ones by the lower layer size; the result is scaled by span / edgeCount. Example:
                // upper weights 3 and 5 with 4 upper nodes and span 8 give 2, then 2 * 8 / 2 = 8.
                if (useUpper)
                {
                    for (KGC edge = node.AC; edge != null; edge = edge.IC)
                    {
                        weight += GetEdgeWeight(true, edge, nodeCount, span, positions);
                        edgeCount++;
                    }
                    weight /= upperCount;
                }
                if (useLower)
                {
                    float lowerWeight = 0f;
                    for (KGC edge = node.FC; edge != null; edge = edge.YC)
                    {
                        lowerWeight += GetEdgeWeight(false, edge, nodeCount, span, positions);
                        edgeCount++;
                    }
                    weight += lowerWeight / lowerCount;
                }
                float target;
                if (edgeCount != 0)
                {
                    weight = weight * span / edgeCount;
                    // positions[index] / 200 separates nodes of equal weight by their current
                    // order; a node with no edges keeps its own position as target.
                    target = weight + positions[index] / 200f;
                }
                else
                {
                    target = positions[index];
                }

                int crossings = 0;
                int bestCrossings = crossings;
                int bestPosition = -1;
                // Without fixed nodes the target itself becomes the node's weight.
                if (fixedOnes == null || fixedOnes.Length <= 0)
                {
                    layerWeights[index] = target;
                }
                else
                {
                    // Walks the fixed nodes in layer order. crossings tracks the change against
                    // placing node before all of them, which starts as bestPosition -1 with change
                    // 0. For each fixed node, delta is the crossings with node after it minus
                    // those with node before it. The running total picks the slot with the fewest
                    // crossings, and ties go to the slot nearest the target.
                    for (int j = 0; j < fixedOnes.Length; j++)
                    {
                        DBC fixedNode = fixedOnes[j];
                        if (groupingSupport != null)
                        {
                            // When groupingSupport.F(T, fixedNode, node) holds, the best slot
                            // moves just after fixedNode without counting; when F(T, node,
                            // fixedNode) holds, no later slot is tried. GB groups act alike: a
                            // higher group passes the fixed node, a lower one stops the scan.
                            if (groupingSupport.F(node.T, fixedNode, node))
                            {
                                bestCrossings = crossings;
                                bestPosition = positions[fixedNode.Z] + 1;
                                continue;
                            }
                            if (groupingSupport.F(node.T, node, fixedNode))
                            {
                                break;
                            }
                        }
                        else if (GB != null && GB[index] >= 0 && GB[fixedNode.Z] >= 0)
                        {
                            if (GB[index] > GB[fixedNode.Z])
                            {
                                bestCrossings = crossings;
                                bestPosition = positions[fixedNode.Z] + 1;
                                continue;
                            }
                            if (GB[index] < GB[fixedNode.Z])
                            {
                                break;
                            }
                        }

                        int candidate = positions[fixedNode.Z] - 1;
                        int delta = 0;
                        if (useUpper)
                        {
                            // Sets node's order to the slot before fixedNode, repairs its edge
                            // order and counts, then moves it two steps to the slot after and
                            // counts again; for example, fixedNode at 5 tests 4, then 6.
                            order[index] = candidate;
                            UpdateEdgeOrder(node, inEdgeSideComparer, null, true);
                            delta -= CountUpperPairCrossings(node, fixedNode, positions);
                            order[index] += 2;
                            UpdateEdgeOrder(node, inEdgeSideComparer, null, true);
                            delta += CountUpperPairCrossings(fixedNode, node, positions);
                        }
                        if (useLower)
                        {
                            order[index] = candidate;
                            UpdateEdgeOrder(node, null, outEdgeSideComparer, true);
                            delta -= CountLowerPairCrossings(node, fixedNode, positions);
                            order[index] += 2;
                            UpdateEdgeOrder(node, null, outEdgeSideComparer, true);
                            delta += CountLowerPairCrossings(fixedNode, node, positions);
                        }
                        crossings += delta;
                        if (crossings < bestCrossings)
                        {
                            bestPosition = candidate;
                            bestCrossings = crossings;
                        }
                        else if (crossings == bestCrossings && System.Math.Abs(candidate - target) < System.Math.Abs(bestPosition - target))
                        {
                            bestPosition = candidate;
                        }
                    }
                    // The chosen slot plus target / span becomes the weight, so several selected
                    // nodes choosing the same slot are still ordered by their targets.
                    layerWeights[index] = bestPosition + target / span;
                }
                if (maxWeight < layerWeights[index])
                {
                    maxWeight = layerWeights[index];
                }
            }

            // Rescales weights into group bands. Grouping support maps weight / maxWeight through
            // scale and offset. With GB, ungrouped weights become weight / (span + 1) * (CB + 1) *
            // groupScale and grouped ones add (group + 1) * groupScale, where groupScale is 3 *
            // count; for example, 4 nodes in group 0 with weight 5 give 17.
            if (groupingSupport != null)
            {
                for (WCC cell = layer.UC; cell != null; cell = cell.P())
                {
                    int index = ((DBC) cell.R).Z;
                    layerWeights[index] = layerWeights[index] / maxWeight * weightScales[index] + weightOffsets[index];
                }
            }
            else if (GB != null)
            {
                float groupScale = layer.Count * 3;
                for (WCC cell = layer.UC; cell != null; cell = cell.P())
                {
                    int index = ((DBC) cell.R).Z;
                    int group = GB[index];
                    if (group < 0)
                    {
                        layerWeights[index] = layerWeights[index] / (span + 1) * (CB[layerIndex] + 1) * groupScale;
                    }
                    else
                    {
                        layerWeights[index] = layerWeights[index] + (group + 1) * groupScale;
                    }
                }
            }

            // With layerSupport.BM, the fixed nodes' weights are made strictly increasing in their
            // stored order before layerSupport.AC receives them.
            if (layerSupport.BM)
            {
                EnforceIncreasingWeights(fixedOnes, layerWeights);
                layerSupport.AC(layer, layerIndex, layerWeights, positions, true);
                return;
            }
            // Otherwise the layer is sorted by weight, and with transposition enabled its pairs
            // are refined against each adjacent layer in use.
            SortLayer(layer, positions, weightComparer);
            if (!transpositionEnabled)
            {
                return;
            }
            if (useUpper)
            {
                TransposeLayer(layerIndex, layer, true, false, positions);
            }
            if (useLower)
            {
                TransposeLayer(layerIndex, layer, false, true, positions);
            }
        }

        /// <summary> Makes the weights of the given nodes strictly increasing in their given order.
        /// </summary>
        private static void EnforceIncreasingWeights(DBC[] nodes, float[] nodeWeights)
        {
            if (nodes == null)
            {
                return;
            }
            // Example: weights 3, 3, 2 become 3, 3.0001, 3.0002; a first weight of -1 or less is
            // raised to -0.9999.
            float previous = -1f;
            for (int i = 0; i < nodes.Length; i++)
            {
                int index = nodes[i].Z;
                if (nodeWeights[index] <= previous)
                {
                    nodeWeights[index] = previous + Epsilon;
                }
                previous = nodeWeights[index];
            }
        }

        /// <summary> Reorders the nodes of a layer with respect to the layer above it.
        /// </summary>
        internal virtual void G(TGC[] allLayers, int index, int[] order)
        {
            // index must be at least 1, since the layer at index - 1 is read.
            TGC upperLayer = allLayers[index - 1];
            TGC layer = allLayers[index];
            int upperCount = upperLayer.Count;
            int layerCount = layer.Count;
            float maxWeight = 1f;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC) cell.R;
                int nodeIndex = node.Z;
                // Heuristic 0 uses the barycenter and 1 the median of the upper neighbors.
                switch (weightHeuristic)
                {
                    case 0:
                        weights[nodeIndex] = GetBarycenterWeight(node, layerCount, false, upperCount, order);
                        break;
                    case 1:
                        weights[nodeIndex] = GetMedianWeight(node, layerCount, false, upperCount, order);
                        break;
                }
                // Adds order / (upperCount * 200) so equal weights keep their current order; for
                // example, upperCount 5 and order 3 add 0.003.
                weights[nodeIndex] += (float) order[nodeIndex] / (float) (upperCount * 200);
                // Group bands: a grouped node adds (group + 1) * (upperCount + 1) * 2, for example
                // 24 for group 1 with 5 upper nodes, while an ungrouped weight is doubled and
                // scaled by CB + 1.
                if (GB != null)
                {
                    int group = GB[nodeIndex];
                    if (group >= 0)
                    {
                        weights[nodeIndex] += (group + 1) * ((upperCount + 1) * 2);
                    }
                    else
                    {
                        weights[nodeIndex] = 2f * weights[nodeIndex] * (CB[index] + 1);
                    }
                }
                if (maxWeight < weights[nodeIndex])
                {
                    maxWeight = weights[nodeIndex];
                }
            }
            // With grouping support, weights are divided by the layer's largest weight (at least
            // 1) and mapped into each node's scale and offset.
            if (groupingSupport != null)
            {
                for (WCC cell = layer.UC; cell != null; cell = cell.P())
                {
                    int nodeIndex = ((DBC) cell.R).Z;
                    weights[nodeIndex] = weights[nodeIndex] / maxWeight * weightScales[nodeIndex] + weightOffsets[nodeIndex];
                }
            }
            if (layerSupport.BM)
            {
                layerSupport.AC(layer, index, weights, order, true);
            }
            else
            {
                SortLayer(layer, order, weightComparer);
            }
            // Transposition here counts only the upper side; afterwards the upper layer's edges
            // are re-sorted with outEdgeComparer, since this layer's positions changed.
            if (transpositionEnabled && !layerSupport.BM)
            {
                SortEdges(layer, inEdgeSideComparer, null);
                TransposeLayer(index, layer, true, false, order);
                SortEdges(upperLayer, null, outEdgeComparer);
            }
        }

        /// <summary> Reorders the nodes of a layer with respect to the layer below it.
        /// </summary>
        internal virtual void M(TGC[] allLayers, int index, int[] order)
        {
            // Mirror of G for the layer below: lower neighbor weights, lowerCount in the tie break
            // and band sizes, AC called with false, and the lower layer's edges re-sorted with
            // inEdgeComparer after transposition.
            TGC lowerLayer = allLayers[index + 1];
            TGC layer = allLayers[index];
            int lowerCount = lowerLayer.Count;
            int layerCount = layer.Count;
            float maxWeight = 1f;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC) cell.R;
                int nodeIndex = node.Z;
                switch (weightHeuristic)
                {
                    case 0:
                        weights[nodeIndex] = GetBarycenterWeight(node, layerCount, true, lowerCount, order);
                        break;
                    case 1:
                        weights[nodeIndex] = GetMedianWeight(node, layerCount, true, lowerCount, order);
                        break;
                }
                weights[nodeIndex] += (float) order[nodeIndex] / (float) (lowerCount * 200);
                if (GB != null)
                {
                    int group = GB[nodeIndex];
                    if (group >= 0)
                    {
                        weights[nodeIndex] += (group + 1) * ((lowerCount + 1) * 2);
                    }
                    else
                    {
                        weights[nodeIndex] = 2f * weights[nodeIndex] * (CB[index] + 1);
                    }
                }
                if (maxWeight < weights[nodeIndex])
                {
                    maxWeight = weights[nodeIndex];
                }
            }
            if (groupingSupport != null)
            {
                for (WCC cell = layer.UC; cell != null; cell = cell.P())
                {
                    int nodeIndex = ((DBC) cell.R).Z;
                    weights[nodeIndex] = weights[nodeIndex] / maxWeight * weightScales[nodeIndex] + weightOffsets[nodeIndex];
                }
            }
            if (layerSupport.BM)
            {
                layerSupport.AC(layer, index, weights, order, false);
            }
            else
            {
                SortLayer(layer, order, weightComparer);
            }
            if (transpositionEnabled && !layerSupport.BM)
            {
                SortEdges(layer, null, outEdgeComparer);
                TransposeLayer(index, layer, false, true, order);
                SortEdges(lowerLayer, inEdgeComparer, null);
            }
        }

        /// <summary> Computes the position an edge contributes to a node&apos;s weight.
        /// </summary>
        /// <param name="upper">True, if the edge is an incoming edge (else an outgoing edge).
        /// </param>
        /// <param name="edge">The edge.
        /// </param>
        /// <param name="nodeCount">The number of nodes in the layer.
        /// </param>
        /// <param name="span">The number of positions to scale to.
        /// </param>
        /// <param name="order">The current node order.
        /// </param>
        private float GetEdgeWeight(bool upper, KGC edge, int nodeCount, int span, int[] order)
        {
            float weight;
            // A real neighbor contributes its order value, shifted 0.3 by side (-0.3 for side -1,
            // +0.3 for side 1) plus 0.01 per rank; for example, order 4, side 1 and rank 2 give
            // 4.32.
            if (upper)
            {
                int source = edge.J.Z;
                if (nodeLayers[source] >= 0)
                {
                    weight = order[source];
                    if (sourceSides == null)
                    {
                        return weight;
                    }
                    switch (sourceSides[edge.Z])
                    {
                        case -1:
                            weight -= 0.3f;
                            break;
                        case 1:
                            weight += 0.3f;
                            break;
                    }
                    weight += sourceRanks[edge.Z] * 0.01f;
                    return weight;
                }
                // A proxy neighbor contributes its same-layer partner's order scaled from
                // nodeCount to span, (span - 1) * order / (nodeCount - 1), with the side and rank
                // shifts reversed; for example, span 10, nodeCount 6 and order 3 give 5.4.
                KGC sibling = edge.YC == null ? edge.PC : edge.YC;
                weight = (float) ((span - 1) * order[sibling.Q.Z]) / (float) (nodeCount - 1);
                if (targetSides == null)
                {
                    return weight;
                }
                switch (targetSides[sibling.Z])
                {
                    case -1:
                        weight += 0.3f;
                        break;
                    case 1:
                        weight -= 0.3f;
                        break;
                }
                weight -= targetRanks[sibling.Z] * 0.01f;
                return weight;
            }
            else
            {
                // Outgoing case: the same two rules with the Q end and targetSides for real
                // neighbors, and the proxy's other J via IC, else EC.
                int target = edge.Q.Z;
                if (nodeLayers[target] >= 0)
                {
                    weight = order[target];
                    if (targetSides == null)
                    {
                        return weight;
                    }
                    switch (targetSides[edge.Z])
                    {
                        case -1:
                            weight -= 0.3f;
                            break;
                        case 1:
                            weight += 0.3f;
                            break;
                    }
                    weight += targetRanks[edge.Z] * 0.01f;
                    return weight;
                }
                KGC sibling = edge.IC == null ? edge.EC : edge.IC;
                weight = (float) ((span - 1) * order[sibling.J.Z]) / (float) (nodeCount - 1);
                if (sourceSides == null)
                {
                    return weight;
                }
                switch (sourceSides[sibling.Z])
                {
                    case -1:
                        weight += 0.3f;
                        break;
                    case 1:
                        weight -= 0.3f;
                        break;
                }
                weight -= sourceRanks[sibling.Z] * 0.01f;
                return weight;
            }
        }

        /// <summary> Computes a node&apos;s weight (weighted median).
        /// </summary>
        /// <param name="node">The node.
        /// </param>
        /// <param name="nodeCount">The number of nodes in the same layer.
        /// </param>
        /// <param name="lower">True, if the outgoing edges are
        /// considered (else the incoming edges).
        /// </param>
        /// <param name="span">The number of nodes in the adjacent layer.
        /// </param>
        /// <param name="order">The current node order.
        /// </param>
        /// <returns>The node&apos;s weight.</returns>
        private float GetMedianWeight(DBC node, int nodeCount, bool lower, int span, int[] order)
        {
            int count = 0;
            if (lower)
            {
                // Collects one GetEdgeWeight per edge on the chosen side into medianBuffer.
                for (KGC edge = node.FC; edge != null; edge = edge.YC)
                {
                    medianBuffer[count] = GetEdgeWeight(false, edge, nodeCount, span, order);
                    count++;
                }
            }
            else
            {
                for (KGC edge = node.AC; edge != null; edge = edge.IC)
                {
                    medianBuffer[count] = GetEdgeWeight(true, edge, nodeCount, span, order);
                    count++;
                }
            }
            // A node without edges gets a weight from its own place: -1 at position 0, its scaled
            // position inside the layer, span at the end; for example, nodeCount 5, span 9 and
            // position 2 give 4.
            if (count == 0)
            {
                int position = order[node.Z];
                if (position == 0)
                {
                    return -1f;
                }
                if (position < nodeCount - 1)
                {
                    return (float) ((span - 1) * order[node.Z]) / (float) (nodeCount - 1);
                }
                return span;
            }
            // After CSM.G over the first count entries they are read as ordered values: an odd
            // count takes the middle one, and two values give their mean.
            CSM.G(medianBuffer, 0, count);
            int middle = count >> 1;
            if (count % 2 == 1)
            {
                return medianBuffer[middle];
            }
            if (count == 2)
            {
                return (medianBuffer[0] + medianBuffer[1]) * 0.5f;
            }
            // For four or more values the two middle ones are blended, leaning toward the side
            // whose outer spread is smaller; for example, 1, 2, 6, 10 give left 1, right 4 and (2
            // * 4 + 6 * 1) / 5 = 2.8.
            float left = medianBuffer[middle - 1] - medianBuffer[0];
            float right = medianBuffer[count - 1] - medianBuffer[middle];
            // Equal values at both ends give zero spreads; the plain mean is used instead of
            // dividing by zero.
            if (left == 0f && right == 0f)
            {
                return (medianBuffer[middle - 1] + medianBuffer[middle]) * 0.5f;
            }
            return (medianBuffer[middle - 1] * right + medianBuffer[middle] * left) / (left + right);
        }

        /// <summary> Computes a node&apos;s weight (barycenter).
        /// </summary>
        /// <param name="node">The node.
        /// </param>
        /// <param name="nodeCount">The number of nodes in the same layer.
        /// </param>
        /// <param name="lower">True, if the outgoing edges are
        /// considered (else the incoming edges).
        /// </param>
        /// <param name="span">The number of nodes in the adjacent layer.
        /// </param>
        /// <param name="order">The current node order.
        /// </param>
        /// <returns>The node&apos;s weight.</returns>
        private float GetBarycenterWeight(DBC node, int nodeCount, bool lower, int span, int[] order)
        {
            float weight = 0f;
            // Divides the sum of the edge weights by SC or DC, with the same no-edge rule as the
            // median.
            int degree = lower ? node.DC : node.SC;
            if (degree == 0)
            {
                int position = order[node.Z];
                if (position == 0)
                {
                    return -1f;
                }
                if (position < nodeCount - 1)
                {
                    return (float) ((span - 1) * order[node.Z]) / (float) (nodeCount - 1);
                }
                return span;
            }
            if (lower)
            {
                for (KGC edge = node.FC; edge != null; edge = edge.YC)
                {
                    weight += GetEdgeWeight(false, edge, nodeCount, span, order);
                }
            }
            else
            {
                for (KGC edge = node.AC; edge != null; edge = edge.IC)
                {
                    weight += GetEdgeWeight(true, edge, nodeCount, span, order);
                }
            }
            weight /= degree;
            return weight;
        }

        /// <summary> Stores the current position of each node of a layer.
        /// </summary>
        private void UpdatePositions(TGC layer, int[] order)
        {
            int position = 0;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                // Numbers the cells from 0 in list order.
                order[((DBC) cell.R).Z] = position++;
            }
        }

        private void CopyPositions(int[] source, int[] target)
        {
            System.Array.Copy(source, 0, target, 0, source.Length);
        }

        /// <summary> Restores the given positions and reorders all layers accordingly.
        /// </summary>
        private void RestorePositions(int[] saved)
        {
            // positions must hold the saved values before ApplyPositions places nodes by them.
            CopyPositions(saved, positions);
            for (int i = 0; i < layers.Length; i++)
            {
                ApplyPositions(layers[i], positions);
            }
        }

        /// <summary> Reorders a layer according to the given positions.
        /// </summary>
        private void ApplyPositions(TGC layer, int[] order)
        {
            // Puts each node at nodeBuffer[its order] and then refills the cells in buffer order,
            // so each layer's order values must be exactly 0..count-1.
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC) cell.R;
                nodeBuffer[order[node.Z]] = node;
            }
            int position = 0;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                cell.R = nodeBuffer[position];
                position++;
            }
        }

        /// <summary> Sorts a layer with the given comparer and stores the resulting positions.
        /// </summary>
        private void SortLayer(TGC layer, int[] order, System.Collections.IComparer comparer)
        {
            // Copies the layer into nodeBuffer and runs HPC.D with the comparer over the first
            // Count entries. It writes the nodes back into the same cells and renumbers order
            // 0..count-1, keeping positions dense for ApplyPositions.
            int i = 0;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                nodeBuffer[i] = (DBC) cell.R;
                i++;
            }
            HPC.D(nodeBuffer, 0, layer.Count, comparer);
            i = 0;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = nodeBuffer[i];
                cell.R = node;
                order[node.Z] = i;
                i++;
            }
        }

        /// <summary> Compares edges by the weights of their source nodes.
        /// </summary>
        private sealed class SourceWeightComparer : System.Collections.IComparer
        {
            private readonly QLB owner;
            public SourceWeightComparer(QLB owner)
            {
                this.owner = owner;
            }

            public int Compare(object a, object b)
            {
                // Compares VSM.G of the weights of each edge's J node with HPC.S. The weights are
                // read at call time, so new weights need no new comparer.
                return HPC.S(VSM.G(owner.weights[((KGC) a).J.Z]), VSM.G(owner.weights[((KGC) b).J.Z]));
            }
        }

        /// <summary> Compares edges by the weights of their target nodes.
        /// </summary>
        private sealed class TargetWeightComparer : System.Collections.IComparer
        {
            private readonly QLB owner;
            public TargetWeightComparer(QLB owner)
            {
                this.owner = owner;
            }

            public int Compare(object a, object b)
            {
                // Same comparison on each edge's Q node.
                return HPC.S(VSM.G(owner.weights[((KGC) a).Q.Z]), VSM.G(owner.weights[((KGC) b).Q.Z]));
            }
        }

        /// <summary> Moves each visited selected node to the end of its layer.
        /// </summary>
        private sealed class LayerCollector : XV
        {
            private readonly WCC[] cells;
            private readonly int[] layerNumbers;
            private readonly TGC[] layers;
            private readonly QLB sequencer;
            public LayerCollector(QLB sequencer, WCC[] cells, int[] layerNumbers, TGC[] layers)
            {
                this.sequencer = sequencer;
                this.cells = cells;
                this.layerNumbers = layerNumbers;
                this.layers = layers;
            }

            protected override void BC(DBC node, int number)
            {
                WCC cell = cells[node.Z];
                // Entries with layer number 0 give index -1 and are skipped. With a selection,
                // only selected nodes have their cell passed to NC and then D.
                int layerIndex = layerNumbers[node.Z] - 1;
                if (layerIndex >= 0)
                {
                    TGC layer = layers[layerIndex];
                    if (sequencer.selectedCount <= 0 || sequencer.IsSelected(node))
                    {
                        layer.NC(cell);
                        layer.D(cell);
                    }
                }
            }
        }


        internal sealed class TLB : System.Collections.IComparer
        {
            internal readonly float[] G;
            internal TLB(float[] G)
            {
                this.G = G;
            }

            public int Compare(object o1, object o2)
            {
                // Orders nodes by G[node.Z] through HPC.S. G is the array passed in, so the
                // owner's later writes to it take effect.
                return HPC.S(this.G[((DBC) o1).Z], this.G[((DBC) o2).Z]);
            }
        }
        internal sealed class ZLB : System.Collections.IComparer
        {
            internal readonly sbyte[] G;
            internal readonly sbyte[] M;
            internal readonly int[] I;
            internal readonly int[] P;
            internal readonly int[] U;
            internal ZLB(int[] G, sbyte[] M, int[] I, sbyte[] P, int[] U)
            {
                this.U = G;
                this.G = M;
                this.M = P;
                this.I = I;
                this.P = U;
            }

            public int Compare(object o1, object o2)
            {
                KGC first = (KGC) o1;
                KGC second = (KGC) o2;
                int firstIndex = first.Z;
                int secondIndex = second.Z;

                int result = HPC.S(this.G[firstIndex], this.G[secondIndex]);
                if (result != 0)
                {
                    return result;
                }

                int firstRank = this.I[firstIndex];
                int secondRank = this.I[secondIndex];
                if (firstRank > 0)
                {
                    if (secondRank <= 0)
                    {
                        return -1;
                    }
                    return HPC.S(firstRank, secondRank);
                }

                if (secondRank > 0)
                {
                    return 1;
                }

                int positionResult = HPC.S(U[first.Q.Z], U[second.Q.Z]);
                if (positionResult != 0)
                {
                    return positionResult;
                }

                int sideResult = HPC.S((int) M[firstIndex], (int) M[secondIndex]);
                if (sideResult != 0)
                {
                    return sideResult;
                }

                int firstOtherRank = P[firstIndex];
                int secondOtherRank = P[secondIndex];
                if (firstOtherRank > 0)
                {
                    if (secondOtherRank <= 0)
                    {
                        return -1;
                    }
                    return HPC.S(firstOtherRank, secondOtherRank);
                }
                if (secondOtherRank > 0)
                {
                    return 1;
                }
                return 0;
            }
        }
        internal class JLB : System.Collections.IComparer
        {
            internal readonly sbyte[] G;
            internal readonly sbyte[] M;
            internal readonly int[] I;
            internal readonly int[] P;
            internal readonly int[] U;
            internal JLB(int[] G, sbyte[] M, int[] I, sbyte[] P, int[] U)
            {
                // Same renaming of parameters as in ZLB's constructor.
                this.U = G;
                this.G = M;
                this.M = P;
                this.I = I;
                this.P = U;
            }

            public virtual int Compare(object o1, object o2)
            {
                KGC first = (KGC) o1;
                KGC second = (KGC) o2;
                int firstIndex = first.Z;
                int secondIndex = second.Z;

                int result = HPC.S(this.M[firstIndex], this.M[secondIndex]);
                if (result != 0)
                {
                    return result;
                }

                int firstRank = this.P[firstIndex];
                int secondRank = this.P[secondIndex];
                if (firstRank > 0)
                {
                    if (secondRank <= 0)
                    {
                        return -1;
                    }
                    return HPC.S(firstRank, secondRank);
                }

                if (secondRank > 0)
                {
                    return 1;
                }

                int positionResult = HPC.S(U[first.J.Z], U[second.J.Z]);
                if (positionResult != 0)
                {
                    return positionResult;
                }

                int sideResult = HPC.S((int) G[firstIndex], (int) G[secondIndex]);
                if (sideResult != 0)
                {
                    return sideResult;
                }

                int firstOtherRank = I[firstIndex];
                int secondOtherRank = I[secondIndex];
                if (firstOtherRank > 0)
                {
                    if (secondOtherRank <= 0)
                    {
                        return -1;
                    }
                    return HPC.S(firstOtherRank, secondOtherRank);
                }
                if (secondOtherRank > 0)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
