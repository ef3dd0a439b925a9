/*
 * Orders the nodes inside each layer of a layered graph to lower the weighted crossings between
 * neighbouring layers. SequenceNodeLayers copies the layers into lists, splits same-layer edges
 * with temporary dummy nodes marked by negative layer numbers, builds per-edge side and rank
 * arrays and a DFS start order, then calls RunSweeps. Its DoSweep passes sort layers by median or
 * barycenter weights, transpose adjacent pairs and score the result with CountCrossings. Restarts
 * from random or jittered orders keep the cheapest positions while time and rounds remain. The
 * helpers share fields that exist only between the setup and the finally block of
 * SequenceNodeLayers.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Hierarchic
{
    /// <summary>
    /// The default implementation that computes an ordering of the nodes within the layout layers.
    /// </summary>
    /// <remarks>
    /// The computation is based on a heuristic. It tries to reduce the edge crossings between the different layers
    /// by performing layer-by-layer sweeps that are restarted with randomized orderings.
    /// </remarks>
    /// <seealso cref="DefaultLayerSequencer.RandomizationRounds"/>
    public class DefaultLayerSequencer : ISequencer
    {
        /// <summary>
        /// Round count that SequenceNodeLayers uses in place of RandomizationRounds when that
        /// property was never assigned and MaximumDuration is below 10000 ms, so a shorter time
        /// budget also gets fewer restarts.
        /// </summary>
        private const int LimitedRandomizationRounds = 14;
        /// <summary>
        /// Set by the RandomizationRounds setter; once true, the configured round count is used
        /// whatever MaximumDuration is.
        /// </summary>
        private bool randomizationRoundsSet;
        /// <summary>
        /// With grouping enabled, transposition in DoSweep and in the single-layer passes runs only
        /// when this flag is true; without grouping it is not consulted.
        /// </summary>
        private bool groupTransposition;
        /// <summary>
        /// Sorts nodes by ascending nodeWeights; it is built once per run over the same array, so
        /// callers change the resulting order by writing weights before calling SortLayer.
        /// </summary>
        private System.Collections.Generic.IComparer<object> nodeWeightComparer;
        /// <summary>
        /// Holds the WeightHeuristic value as an sbyte; the top-down and bottom-up passes switch on
        /// it to pick median or barycenter weights, and the setter rejects other values.
        /// </summary>
        private sbyte weightHeuristic;
        /// <summary>
        /// Scratch weights indexed by node index and sized to the node count after dummy nodes
        /// exist; they are reused for random edge-order keys, sweep weights and restart weights, so
        /// a value means something only right after the step that wrote it.
        /// </summary>
        private float[] nodeWeights;
        /// <summary>
        /// Scratch for ComputeMedianWeight, sized maxDegree + 2 so it can hold one entry per
        /// incident edge of the busiest node.
        /// </summary>
        private float[] weightBuffer;
        /// <summary>
        /// Scratch array for SortLayer and ApplyPositions, indexed by position inside one layer; it
        /// is sized to the node count so the widest layer fits.
        /// </summary>
        private zaldaNia.Algorithms.Node[] nodeBuffer;
        /// <summary>
        /// Per-node band width from nodeOrdering.SortOrders; constrained weights are mapped into
        /// [start, start + range] so that sorting by weight keeps the constraint order.
        /// </summary>
        private int[] constraintOrderRange;

        /// <summary>
        /// Per-node band start that pairs with constraintOrderRange.
        /// </summary>
        private int[] constraintOrderStart;

        /// <summary>
        /// One list cell per edge index, created detached with Info null. During a crossing count a
        /// cell is linked into an open list with Info set to its edge while only one endpoint has
        /// been scanned, so Info != null means the edge was already reached from the other layer.
        /// </summary>
        private zaldaNia.Algorithms.ListCell[] edgeCells;

        /// <summary>
        /// Per-edge crossing cost read from the edge data; GetCrossingCost multiplies two of these,
        /// so an edge with cost 0 makes its crossings cost nothing.
        /// </summary>
        private double[] edgeCrossingCosts;

        /// <summary>
        /// Edges whose lower endpoint was reached during a CountLayerCrossings scan and whose upper
        /// endpoint has not been reached yet.
        /// </summary>
        private zaldaNia.Algorithms.YList openedByLower;

        /// <summary>
        /// Edges whose upper endpoint was reached first and which wait for their lower endpoint.
        /// </summary>
        private zaldaNia.Algorithms.YList openedByUpper;

        /// <summary>
        /// Same-layer edge pieces opened while scanning the upper layer; each entry is the dummy's
        /// other edge, closed when the scan reaches that edge's own endpoint.
        /// </summary>
        private zaldaNia.Algorithms.YList upperSameLayerEdges;

        /// <summary>
        /// Lower-layer counterpart of upperSameLayerEdges.
        /// </summary>
        private zaldaNia.Algorithms.YList lowerSameLayerEdges;

        /// <summary>
        /// Side of each edge at its source as filled by EdgeOrderComparers, using the values of
        /// DirectionLeft, DirectionNone, DirectionRight and DirectionUnset; values of -1 and 1 are
        /// copied to same-layer partners by MirrorSameLayerSide.
        /// </summary>
        private sbyte[] sourceSides;

        /// <summary>
        /// Same encoding as sourceSides for the target end of each edge.
        /// </summary>
        private sbyte[] targetSides;

        /// <summary>
        /// Rank of an edge among the ports at its source as filled by EdgeOrderComparers; the
        /// crossing counters treat 0 as unranked and compare ranks only when both are non-zero.
        /// </summary>
        private int[] sourceRanks;

        /// <summary>
        /// Target-end counterpart of sourceRanks.
        /// </summary>
        private int[] targetRanks;



        /// <summary>
        /// The direction constants share their values with the literals -1, 0, 1 and -2 that the
        /// code compares against sourceSides and targetSides.
        /// </summary>
        internal const sbyte DirectionLeft = -1;

        internal const sbyte DirectionNone = 0;

        internal const sbyte DirectionRight = 1;

        /// <summary>
        /// A side of -2 counts as unset; side tie-breaks in the pairwise crossing counters are
        /// skipped when either edge has it.
        /// </summary>
        internal const sbyte DirectionUnset = -2;

        /// <summary>
        /// Comparers built from EdgeOrderComparers in SequenceNodeLayers: the port pair orders edge
        /// lists by port, the side pair by side only.
        /// </summary>
        private System.Collections.Generic.IComparer<object> inEdgePortComparer;
        private System.Collections.Generic.IComparer<object> outEdgePortComparer;
        private System.Collections.Generic.IComparer<object> outEdgeSideComparer;
        private System.Collections.Generic.IComparer<object> inEdgeSideComparer;
        /// <summary>
        /// Given the same objects as the port comparers; CountCrossings sorts the edge lists with
        /// them before counting.
        /// </summary>
        private System.Collections.Generic.IComparer<object> inEdgeCountingComparer;
        private System.Collections.Generic.IComparer<object> outEdgeCountingComparer;
        private LayoutGraph graph;
        private ILayoutDataProvider layoutDataProvider;
        /// <summary>
        /// Working copy of the layering, one node list per layer, reordered in place by the sorts
        /// and swaps and written back into the ILayers at the end.
        /// </summary>
        private zaldaNia.Algorithms.YList[] layers;
        /// <summary>
        /// Layer index per node; dummy nodes hold -(layer + 1), so a negative value is the test the
        /// code uses to recognise a same-layer dummy, and dummies of layer 0 get -1 rather than 0.
        /// </summary>
        private int[] nodeLayers;
        /// <summary>
        /// Current 0-based position of each node in its layer, kept in step with the list order by
        /// SortLayer, AssignPositions, ApplyPositions and the transposition swaps; dummies hold -1.
        /// </summary>
        private int[] nodePositions;
        /// <summary>
        /// Lane per node, -1 for nodes without a swimlane; non-null only while lane data is active
        /// (see InitSwimLaneData).
        /// </summary>
        internal int[] laneOfNode;
        /// <summary>
        /// Largest lane index per layer, used to stretch weights of lane-less nodes across all
        /// lanes.
        /// </summary>
        internal int[] maxLanePerLayer;
        /// <summary>
        /// Orders nodes by lane; set when swimlane data is active and used to re-sort layers after
        /// DFS orders and at the end.
        /// </summary>
        internal System.Collections.Generic.IComparer<object> swimLaneComparer;
        private INodeOrdering nodeOrdering;
        private RecursiveEdgeStage recursiveEdgeStage;
        private BusStructureSupport busSupport;
        private GroupHierarchy groupHierarchy;
        private INodeData[] nodeData;
        private zaldaNia.Algorithms.AbortHandler abortHandler;
        /// <summary>
        /// Index of the largest layer other than layer 0; sweeps in mode 2 start here and the
        /// jitter restart perturbs only this layer.
        /// </summary>
        private int widestLayer;
        /// <summary>
        /// Bound on passes in TransposeRange; the counter is decremented before it is tested, so at
        /// most 19 passes run.
        /// </summary>
        private const int MaxTranspositionPasses = 20;
        /// <summary>
        /// DoSweep mode value that picks the start layer uniformly from all layers.
        /// </summary>
        private const int RandomStartLayerMode = 20;
        /// <summary>
        /// Four accumulators indexed by side + 2 (index 0 for -2, 1 for -1, 2 for 0, 3 for 1),
        /// reset for each node by the crossing counters.
        /// </summary>
        internal readonly double[] directionCosts;

        /// <summary>
        /// Defaults: 50 restart rounds, transposition on, a 10000 ms budget, and start mode -1,
        /// which lets RunSweeps pick mode 0 or 1 at random.
        /// </summary>
        private int randomizationRounds = 50;
        private bool transposition = true;
        private long maximumDuration = 10000L;
        private int startMode = -1;
        private int initialStartMode = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public DefaultLayerSequencer()
        {
            // Allocated once and reused by each crossing count, so counts on one instance must not
            // run concurrently.
            directionCosts = new double[4];
        }

        /// <summary>
        /// Indicates whether an additional greedy switch optimization should be applied to the result of this algorithm's
        /// main loop.
        /// </summary>
        public virtual bool Transposition
        {
            get
            {
                return this.transposition;
            }
            set
            {
                this.transposition = value;
            }
        }

        /// <summary>
        /// Indicates whether nodes that are part of a group should also participate in transposition.
        /// </summary>
        public virtual bool GroupTransposition
        {
            get
            {
                return this.groupTransposition;
            }
            set
            {
                this.groupTransposition = value;
            }
        }

        /// <summary>
        /// Use calculation method based on medians or barycenters.
        /// </summary>
        public virtual WeightHeuristic WeightHeuristic
        {
            get
            {
                return (WeightHeuristic)this.weightHeuristic;
            }
            set
            {
                // Only Barycenter (0) and Median are accepted.
                if (value != WeightHeuristic.Barycenter && value != WeightHeuristic.Median)
                {
                    throw new System.ArgumentException();
                }
                this.weightHeuristic = (sbyte)value;
            }
        }

        /// <summary>
        /// Limits the permutation process to the given time limit in milliseconds.
        /// </summary>
        /// <remarks>Note that low value may affect the number of crossings being reduced.</remarks>
        public virtual long MaximumDuration
        {
            get
            {
                return this.maximumDuration;
            }
            set
            {
                // Zero is accepted; with 0 the restart loop in SequenceNodeLayers is skipped
                // because the elapsed time cannot be below 0, leaving the first sweeps and the
                // final transposition.
                if (value < 0L)
                {
                    throw new System.ArgumentException("Negative Maximum Duration: " + value.ToString());
                }
                this.maximumDuration = value;
            }
        }

        /// <summary>
        /// The number of randomization and sifting rounds.
        /// </summary>
        /// <remarks>
        /// The more iterations are run the better is the final result but also the less performing the whole algorithm will be.
        /// Hence if this option is offered to the user one has to trade the quality of the result (many iterations) against the
        /// performance of the algorithm (less iterations).
        ///</remarks>
        public virtual int RandomizationRounds
        {
            get
            {
                return this.randomizationRounds;
            }
            set
            {
                // Zero is accepted and means the restart loop runs no rounds.
                if (value < 0)
                {
                    throw new System.ArgumentException("Negative Number of Randomized Rounds: "
                                                      + value.ToString());
                }
                this.randomizationRounds = value;
                // Marks the count as explicit so that SequenceNodeLayers uses it even when
                // MaximumDuration is below 10000 instead of falling back to
                // LimitedRandomizationRounds.
                this.randomizationRoundsSet = true;
            }
        }

        /// <summary>
        /// Allocates the four per-edge side and rank arrays, sized by the edge count at call time,
        /// which already includes the dummy edges, and lets EdgeOrderComparers fill them from the
        /// current layering and positions.
        /// </summary>
        private EdgeOrderComparers CreateEdgeOrder(LayoutGraph layoutGraph, ILayers layersOfGraph, ILayoutDataProvider dataProvider, int[] positions, int[] layerOfNode)
        {
            this.sourceSides = new sbyte[layoutGraph.EdgeCount];
            this.sourceRanks = new int[layoutGraph.EdgeCount];
            this.targetSides = new sbyte[layoutGraph.EdgeCount];
            this.targetRanks = new int[layoutGraph.EdgeCount];
            return EdgeOrderComparers.CreateFromLayers(layoutGraph, layersOfGraph, dataProvider, layerOfNode, positions, this.sourceSides, this.sourceRanks, this.targetSides, this.targetRanks, 1, 0);
        }

        /// <summary>
        /// Builds the side and rank arrays and then, for every edge, copies a left or right side
        /// across a same-layer dummy in both directions, so both pieces of a split edge carry
        /// matching sides.
        /// </summary>
        private EdgeOrderComparers PrepareEdgeOrder(LayoutGraph layoutGraph, ILayers layersOfGraph, ILayoutDataProvider dataProvider, int[] positions, int[] layerOfNode)
        {
            EdgeOrderComparers edgeOrder = this.CreateEdgeOrder(layoutGraph, layersOfGraph, dataProvider, positions, layerOfNode);
            IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                DefaultLayerSequencer.MirrorSameLayerSide(edge, this.sourceSides, this.targetSides, layerOfNode);
                DefaultLayerSequencer.MirrorSameLayerSide(edge, this.targetSides, this.sourceSides, layerOfNode);
                edgeCursor.Next();
            }
            return edgeOrder;
        }

        /// <summary>
        /// Acts on an edge entering a dummy whose side at this end is -1 or 1 while its partner,
        /// the dummy's neighbouring in-edge, has an unset side at the opposite end. Example with
        /// sides = sourceSides: sourceSides[e] = 1 and targetSides[p] = -2 give targetSides[e] =
        /// -1, targetSides[p] = 1 and sourceSides[p] = -1. Edges into regular nodes and partners
        /// already set are left as they are.
        /// </summary>
        private static void MirrorSameLayerSide(zaldaNia.Algorithms.Edge edge, sbyte[] sides, sbyte[] otherSides, int[] layerOfNode)
        {
            int index = edge.Index;
            if (System.Math.Abs(sides[index]) != 1)
                return;
            if (layerOfNode[edge.Target.Index] < 0)
            {
                // The partner is whichever in-edge of the dummy lies next to this one in its
                // in-edge list.
                zaldaNia.Algorithms.Edge partner = edge.NextInEdge == null ? edge.PrevInEdge : edge.NextInEdge;
                if (otherSides[partner.Index] == -2)
                {
                    otherSides[index] = (sbyte)-(int)sides[index];
                    otherSides[partner.Index] = sides[index];
                    sides[partner.Index] = (sbyte)-(int)sides[index];
                }
            }
        }

        /// <summary>
        /// Gives each node a random integer weight and sorts in-edges by source weight and
        /// out-edges by target weight, shuffling the edge lists before InitLayersByDfs sorts them
        /// by side and runs its DFS; the comparers truncate the weights to int.
        /// </summary>
        private void RandomizeEdgeOrder(zaldaNia.Algorithms.Graph graph, RandomSampler random)
        {
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                this.nodeWeights[nodeCursor.Node.Index] = (float)random.NextInt();
                nodeCursor.Next();
            }
            graph.SortEdges(new DefaultLayerSequencer.SourceWeightEdgeComparer(this), new DefaultLayerSequencer.TargetWeightEdgeComparer(this));
        }

        /// <summary>
        /// Sorts the edge lists into port order so the per-node scans see edges in port order, then
        /// adds the cost of each pair of neighbouring layers, plus the cost reported by the
        /// recursive-edge stage if present. The result is weighted: one crossing costs the product
        /// of the two edges' crossing costs.
        /// </summary>
        private double CountCrossings(ILayoutDataProvider dataProvider)
        {
            this.SortGraphEdges(this.graph, this.inEdgeCountingComparer, this.outEdgeCountingComparer);
            double crossings = 0.0;
            for (int index = this.layers.Length - 1; index > 0; --index)
                crossings += this.CountLayerCrossings(this.layers[index - 1], this.layers[index]);
            if (this.recursiveEdgeStage != null)
                crossings += this.recursiveEdgeStage.ComputeCrossingCost(this.layers, this.nodePositions, dataProvider);
            return crossings;
        }

        /// <summary>
        /// Scans two neighbouring layers in step, one upper node then one lower node, and finishes
        /// the longer layer alone. An edge is opened at its first endpoint and closed at its
        /// second, and it is charged against edges still open when it closes. Example: upper [a,
        /// b], lower [c, d], edges a–d and b–c: a opens a–d, c opens b–c, b closes b–c against the
        /// open a–d, d closes a–d with nothing open, giving one crossing costing
        /// cost(a–d)·cost(b–c).
        /// </summary>
        private double CountLayerCrossings(zaldaNia.Algorithms.YList upperLayer, zaldaNia.Algorithms.YList lowerLayer)
        {
            ListCell upperCell = upperLayer.FirstCell;
            ListCell lowerCell = lowerLayer.FirstCell;
            // The lists are emptied first because they hold state from the previous layer pair.
            this.openedByLower.Clear();
            this.openedByUpper.Clear();
            this.upperSameLayerEdges.Clear();
            this.lowerSameLayerEdges.Clear();
            double crossings = 0.0;
            while (upperCell != null)
            {
                if (lowerCell != null)
                {
                    crossings += this.CountUpperNodeCrossings((zaldaNia.Algorithms.Node)upperCell.Info, this.openedByLower, this.upperSameLayerEdges, this.openedByUpper);
                    crossings += this.CountLowerNodeCrossings((zaldaNia.Algorithms.Node)lowerCell.Info, this.openedByUpper, this.lowerSameLayerEdges, this.openedByLower);
                    upperCell = upperCell.Succ();
                    lowerCell = lowerCell.Succ();
                }
                else
                {
                    do
                    {
                        crossings += this.CountUpperNodeCrossings((zaldaNia.Algorithms.Node)upperCell.Info, this.openedByLower, this.upperSameLayerEdges, this.openedByUpper);
                        upperCell = upperCell.Succ();
                    }
                    while (upperCell != null);
                    break;
                }
            }
            while (lowerCell != null)
            {
                crossings += this.CountLowerNodeCrossings((zaldaNia.Algorithms.Node)lowerCell.Info, this.openedByUpper, this.lowerSameLayerEdges, this.openedByLower);
                lowerCell = lowerCell.Succ();
            }
            return crossings;
        }

        /// <summary>
        /// Handles the out-edges of one upper node in the CountLayerCrossings scan and returns the
        /// cost charged here. pendingEdges holds edges opened from the lower layer, sameLayerEdges
        /// the open same-layer pieces of this layer and openedEdges the edges this layer opened; a
        /// lower node uses the mirror routine with the two open lists swapped.
        /// </summary>
        private double CountUpperNodeCrossings(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.YList pendingEdges, zaldaNia.Algorithms.YList sameLayerEdges, zaldaNia.Algorithms.YList openedEdges)
        {
            int position = this.nodePositions[node.Index];
            // Reset the per-side sums; they cover only out-edges this node opens in the current
            // call.
            this.directionCosts[0] = 0.0;
            this.directionCosts[1] = 0.0;
            this.directionCosts[2] = 0.0;
            this.directionCosts[3] = 0.0;
            double cost = 0.0;
            for (zaldaNia.Algorithms.Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
                int edgeIndex = edge.Index;
                ListCell cell = this.edgeCells[edgeIndex];
                // Info is null when neither endpoint of the edge has been scanned yet, so this
                // node opens it.
                if (cell.Info == null)
                {
                    // An edge into a dummy is a piece of a same-layer edge: the dummy's other
                    // in-edge is queued in sameLayerEdges and is closed when the scan reaches that
                    // edge's source in this layer.
                    if (this.nodeLayers[edge.Target.Index] < 0)
                    {
                        zaldaNia.Algorithms.Edge partner = edge.NextInEdge == null ? edge.PrevInEdge : edge.NextInEdge;
                        ListCell partnerCell = this.edgeCells[partner.Index];
                        sameLayerEdges.AddLastCell(partnerCell);
                        partnerCell.Info = partner;
                    }
                    else
                    {
                        // A normal edge opened here is charged against each same-layer piece still
                        // open in this layer, then waits in openedEdges for its lower endpoint.
                        cost += this.SumCrossingCost(edge, sameLayerEdges);
                        openedEdges.AddLastCell(cell);
                        cell.Info = edge;
                    }
                    // Adds the edge's cost to the accumulator for its source side; the switch
                    // below subtracts it when this node closes an unranked edge of the same side.
                    this.directionCosts[(int)this.sourceSides[edgeIndex] + 2] += this.GetEdgeCost(edgeIndex);
                }
                else if (this.nodeLayers[edge.Target.Index] < 0)
                {
                    // This edge is a queued same-layer partner; closing it charges it against each
                    // piece queued after it, which were opened later and are still open.
                    sameLayerEdges.RemoveCell(cell);
                    cell.Info = null;
                    for (ListCell other = cell.Succ(); other != null; other = other.Succ())
                        cost += this.GetCrossingCost((zaldaNia.Algorithms.Edge)other.Info, edge, this.layoutDataProvider);
                }
                else
                {
                    // The edge was opened from the lower layer, so its lower endpoint is already
                    // behind the scan.
                    pendingEdges.RemoveCell(cell);
                    cell.Info = null;
                    // With a port rank, each still-pending edge queued before it is charged, plus
                    // each open edge of this layer and each open same-layer piece.
                    if (this.sourceRanks[edgeIndex] > 0)
                    {
                        for (ListCell other = cell.Pred(); other != null; other = other.Pred())
                            cost += this.GetCrossingCost((zaldaNia.Algorithms.Edge)other.Info, edge, this.layoutDataProvider);
                        cost += this.SumCrossingCost(edge, openedEdges) + this.SumCrossingCost(edge, sameLayerEdges);
                    }
                    else
                    {
                        int side = (int)this.sourceSides[edgeIndex];
                        // Without a rank, an earlier pending edge is charged only when its source
                        // lies right of this node, or when this edge's side is set and the other
                        // edge's source side is larger; for example this side -1 against another
                        // edge with side 1 from the same node is charged.
                        for (ListCell other = cell.Pred(); other != null; other = other.Pred())
                        {
                            zaldaNia.Algorithms.Edge otherEdge = (zaldaNia.Algorithms.Edge)other.Info;
                            if (this.nodePositions[otherEdge.Source.Index] > position || side != -2 && this.sourceSides[otherEdge.Index] > side)
                                cost += this.GetCrossingCost(otherEdge, edge, this.layoutDataProvider);
                        }
                        cost += this.SumCrossingCost(edge, openedEdges) + this.SumCrossingCost(edge, sameLayerEdges);
                        // Subtracts the summed cost of this node's edges opened in this call with
                        // the same side; side -2 has no case and subtracts nothing.
                        switch (side)
                        {
                            case -1:
                                cost -= this.directionCosts[1];
                                break;
                            case 0:
                                cost -= this.directionCosts[2];
                                break;
                            case 1:
                                cost -= this.directionCosts[3];
                                break;
                        }
                    }
                }
            }
            return cost;
        }

        /// <summary>
        /// Mirror of CountUpperNodeCrossings for a lower node: it walks in-edges, takes the dummy's
        /// neighbouring out-edge as partner and uses targetSides and targetRanks instead of the
        /// source arrays.
        /// </summary>
        private double CountLowerNodeCrossings(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.YList pendingEdges, zaldaNia.Algorithms.YList sameLayerEdges, zaldaNia.Algorithms.YList openedEdges)
        {
            int position = this.nodePositions[node.Index];
            this.directionCosts[0] = 0.0;
            this.directionCosts[1] = 0.0;
            this.directionCosts[2] = 0.0;
            this.directionCosts[3] = 0.0;
            double cost = 0.0;
            for (zaldaNia.Algorithms.Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
            {
                int edgeIndex = edge.Index;
                ListCell cell = this.edgeCells[edgeIndex];
                if (cell.Info == null)
                {
                    if (this.nodeLayers[edge.Source.Index] < 0)
                    {
                        zaldaNia.Algorithms.Edge partner = edge.NextOutEdge == null ? edge.PrevOutEdge : edge.NextOutEdge;
                        ListCell partnerCell = this.edgeCells[partner.Index];
                        sameLayerEdges.AddLastCell(partnerCell);
                        partnerCell.Info = partner;
                    }
                    else
                    {
                        cost += this.SumCrossingCost(edge, sameLayerEdges);
                        openedEdges.AddLastCell(cell);
                        cell.Info = edge;
                    }
                    this.directionCosts[(int)this.targetSides[edgeIndex] + 2] += this.GetEdgeCost(edgeIndex);
                }
                else if (this.nodeLayers[edge.Source.Index] < 0)
                {
                    sameLayerEdges.RemoveCell(cell);
                    cell.Info = null;
                    for (ListCell other = cell.Succ(); other != null; other = other.Succ())
                        cost += this.GetCrossingCost((zaldaNia.Algorithms.Edge)other.Info, edge, this.layoutDataProvider);
                }
                else
                {
                    pendingEdges.RemoveCell(cell);
                    cell.Info = null;
                    if (this.targetRanks[edgeIndex] > 0)
                    {
                        for (ListCell other = cell.Pred(); other != null; other = other.Pred())
                            cost += this.GetCrossingCost((zaldaNia.Algorithms.Edge)other.Info, edge, this.layoutDataProvider);
                        cost += this.SumCrossingCost(edge, openedEdges) + this.SumCrossingCost(edge, sameLayerEdges);
                    }
                    else
                    {
                        int side = (int)this.targetSides[edgeIndex];
                        for (ListCell other = cell.Pred(); other != null; other = other.Pred())
                        {
                            zaldaNia.Algorithms.Edge otherEdge = (zaldaNia.Algorithms.Edge)other.Info;
                            if (this.nodePositions[otherEdge.Target.Index] > position || side != -2 && this.targetSides[otherEdge.Index] > side)
                                cost += this.GetCrossingCost(otherEdge, edge, this.layoutDataProvider);
                        }
                        cost += this.SumCrossingCost(edge, openedEdges) + this.SumCrossingCost(edge, sameLayerEdges);
                        switch (side)
                        {
                            case -1:
                                cost -= this.directionCosts[1];
                                break;
                            case 0:
                                cost -= this.directionCosts[2];
                                break;
                            case 1:
                                cost -= this.directionCosts[3];
                                break;
                        }
                    }
                }
            }
            return cost;
        }

        private double GetEdgeCost(int edgeIndex)
        {
            return this.edgeCrossingCosts[edgeIndex];
        }

        /// <summary>
        /// Computes the cost of a crossing between the two given edges.
        /// The default implementation multiplies the crossing costs of both edges.
        /// </summary>
        /// <param name="edge1">The first edge.</param>
        /// <param name="edge2">The second edge.</param>
        /// <param name="layoutDataProvider">A layout data provider used to query features for edges or nodes of the graph.</param>
        /// <returns>The cost of the crossing</returns>
        protected virtual double GetCrossingCost(zaldaNia.Algorithms.Edge edge1, zaldaNia.Algorithms.Edge edge2, ILayoutDataProvider layoutDataProvider)
        {
            // Example: costs 2.0 and 0.5 give 1.0, and a cost of 0 on either edge gives 0. This
            // drives CountCrossings and so the choice of the best restart; the pairwise counters
            // used by transposition count crossings unweighted and do not call it.
            return this.GetEdgeCost(edge1.Index) * this.GetEdgeCost(edge2.Index);
        }

        /// <summary>
        /// Sums the crossing cost of edge against each edge currently in the list; an empty list
        /// gives 0.
        /// </summary>
        private double SumCrossingCost(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.YList edges)
        {
            double cost = 0.0;
            for (ListCell listCell = edges.FirstCell; listCell != null; listCell = listCell.Succ())
                cost += this.GetCrossingCost((zaldaNia.Algorithms.Edge)listCell.Info, edge, this.layoutDataProvider);
            return cost;
        }

        /// <summary>
        /// Transposes the layers from index 0 down to the last layer.
        /// </summary>
        private sbyte Transpose(int[] positions)
        {
            return this.TransposeRange(0, this.layers.Length - 1, positions);
        }

        /// <summary>
        /// Repeats forward and backward adjacent swaps over layers first..last, walking down in
        /// index when first &gt; last, until a pass makes no crossing-reducing swap or the pass
        /// limit is reached. The result ORs the layer flags: 4 swapped, 2 in-edge order touched, 1
        /// out-edge order touched.
        /// </summary>
        private sbyte TransposeRange(int first, int last, int[] positions)
        {
            sbyte result = 0;
            if (first <= last)
            {
                bool changed = true;
                int remaining = MaxTranspositionPasses;
                while (changed)
                {
                    if (--remaining > 0)
                    {
                        changed = false;
                        for (int index = first; index <= last; ++index)
                        {
                            YList layer = this.layers[index];
                            // Edge lists are sorted by side before counting because the pairwise
                            // crossing counters merge the two nodes' edge lists in list order.
                            this.SortLayerEdges(layer, this.inEdgeSideComparer, this.outEdgeSideComparer);
                            sbyte layerResult = this.TransposeLayer(layer, true, true, positions);
                            // Only bit 4 requests another pass; tie-break swaps in the per-layer
                            // sweeps do not set it, so they alone cannot keep the loop going.
                            changed |= ((int)layerResult & 4) != 0;
                            result |= layerResult;
                        }
                    }
                    else
                        break;
                }
            }
            else
            {
                bool changed = true;
                int remaining = MaxTranspositionPasses;
                while (changed)
                {
                    if (--remaining > 0)
                    {
                        changed = false;
                        for (int index = first; index >= last; --index)
                        {
                            YList layer = this.layers[index];
                            this.SortLayerEdges(layer, this.inEdgeSideComparer, this.outEdgeSideComparer);
                            sbyte layerResult = this.TransposeLayer(layer, true, true, positions);
                            changed |= ((int)layerResult & 4) != 0;
                            result |= layerResult;
                        }
                    }
                    else
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a left-to-right then a right-to-left sweep over the layer and merges their flags.
        /// </summary>
        private sbyte TransposeLayer(zaldaNia.Algorithms.YList layer, bool useInEdges, bool useOutEdges, int[] positions)
        {
            int forwardResult = this.TransposeForward(layer, useInEdges, useOutEdges, positions);
            sbyte backwardResult = this.TransposeBackward(layer, useInEdges, useOutEdges, positions);
            return (sbyte)((uint)(forwardResult | backwardResult));
        }

        /// <summary>
        /// Walks adjacent pairs left to right and swaps a pair when that lowers the unweighted
        /// crossings of the chosen edge directions, or on a tie when the same-layer turn test
        /// favours it. Pairs inside a bus region, pairs for which nodeOrdering.IsSameLayer is true,
        /// pairs in different lanes, pairs in different groups and pairs with a group begin or end
        /// node stay in place. Positions and list cells are swapped together so list and
        /// nodePositions agree.
        /// </summary>
        private sbyte TransposeForward(zaldaNia.Algorithms.YList layer, bool useInEdges, bool useOutEdges, int[] positions)
        {
            bool swapped = false;
            bool outChanged = false;
            bool inChanged = false;
            ListCell nextCell = layer.FirstCell;
            bool inBus = false;
            for (int index = 0; index < layer.Count - 1; ++index)
            {
                ListCell currentCell = nextCell;
                nextCell = currentCell.Succ();
                zaldaNia.Algorithms.Node first = (zaldaNia.Algorithms.Node)currentCell.Info;
                zaldaNia.Algorithms.Node second = (zaldaNia.Algorithms.Node)nextCell.Info;
                int firstIndex = first.Index;
                int secondIndex = second.Index;
                // The bus state carries from pair to pair: once a bus region starts, pairs are
                // skipped until its end marker; without bus support the state stays false.
                bool skip = this.busSupport != null && IsInBusForward(firstIndex, inBus);
                inBus = skip;
                if (!skip)
                {
                    if (this.nodeOrdering != null)
                    {
                        if (this.nodeOrdering.IsSameLayer(this.graph, first, second))
                        {
                            continue;
                        }
                    }
                    else if (this.laneOfNode != null)
                    {
                        // Lanes block a swap only when both nodes have a lane and the lanes
                        // differ; a node with lane -1 can be swapped with either kind.
                        int firstLane = this.laneOfNode[firstIndex];
                        int secondLane = this.laneOfNode[secondIndex];
                        if (firstLane >= 0 && secondLane >= 0 && firstLane != secondLane)
                        {
                            continue;
                        }
                    }
                    if (this.groupHierarchy.IsGroupingEnabled())
                    {
                        INodeData firstData = this.nodeData[firstIndex];
                        if (firstData.GroupNode != this.nodeData[secondIndex].GroupNode)
                        {
                            continue;
                        }
                        NodeDataType firstType = firstData.Type;
                        NodeDataType secondType = this.nodeData[secondIndex].Type;
                        if (firstType == NodeDataType.GroupBegin || firstType == NodeDataType.GroupEnd || (secondType == NodeDataType.GroupBegin || secondType == NodeDataType.GroupEnd))
                        {
                            continue;
                        }
                    }
                    int crossingsBefore = 0;
                    int crossingsAfter = 0;
                    if (useInEdges)
                    {
                        // crossingsBefore counts with first left of second, crossingsAfter with
                        // the pair swapped.
                        crossingsBefore = this.CountInCrossings(first, second, positions);
                        // With only one direction in use and no crossings before, the after count
                        // is not computed and stays 0, so the pair goes to the turn-based
                        // tie-break.
                        if (useOutEdges || crossingsBefore > 0)
                            crossingsAfter = this.CountInCrossings(second, first, positions);
                    }
                    if (useOutEdges)
                    {
                        crossingsBefore += this.CountOutCrossings(first, second, positions);
                        if (useInEdges || crossingsBefore > 0)
                            crossingsAfter += this.CountOutCrossings(second, first, positions);
                    }
                    if (crossingsBefore >= crossingsAfter)
                    {
                        if (crossingsBefore > crossingsAfter)
                        {
                            // A strict improvement swaps the pair and sets the swapped flag.
                            swapped = true;
                            int tmp = positions[firstIndex];
                            positions[firstIndex] = positions[secondIndex];
                            positions[secondIndex] = tmp;
                            nextCell.Info = first;
                            currentCell.Info = second;
                            // Records whether swapped nodes have out- or in-edges, returned as
                            // bits 1 and 2 so callers know neighbouring edge lists may be out of
                            // order.
                            outChanged |= first.OutDegree > 0 || second.OutDegree > 0;
                            inChanged |= first.InDegree > 0 || second.InDegree > 0;
                            // The swap moved first right and second left, so each node's edge
                            // lists are reordered with the matching direction flag; comparers for
                            // unused directions are passed as null and skipped.
                            this.FixEdgeOrder(first, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, true);
                            this.FixEdgeOrder(second, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, false);
                        }
                        else
                        {
                            // On a crossing tie, compares the summed left/right direction of
                            // first's same-layer edges with that of second's, leaving out the edge
                            // between them. Example: first has a same-layer neighbour further
                            // right (+1) and second one further left (-1); -1 < 1, so the pair is
                            // swapped.
                            int turnsBefore = this.CountSameLayerTurns(first, second, true, true, positions);
                            int turnsAfter = this.CountSameLayerTurns(second, first, true, true, positions);
                            // On an exact tie with both directions in use the pair is still
                            // swapped, but the swapped flag stays unset.
                            if (turnsAfter < turnsBefore || turnsAfter == turnsBefore && useInEdges & useOutEdges)
                            {
                                int tmp = positions[firstIndex];
                                positions[firstIndex] = positions[secondIndex];
                                positions[secondIndex] = tmp;
                                nextCell.Info = first;
                                currentCell.Info = second;
                                outChanged |= first.OutDegree > 0 || second.OutDegree > 0;
                                inChanged |= first.InDegree > 0 || second.InDegree > 0;
                                this.FixEdgeOrder(first, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, true);
                                this.FixEdgeOrder(second, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, false);
                            }
                        }
                    }
                }
            }
            // Bit 4: a crossing-reducing swap happened; bit 2: a swapped node had in-edges; bit 1:
            // a swapped node had out-edges.
            return (sbyte)((swapped ? 4 : 0) | (inChanged ? 2 : 0) | (outChanged ? 1 : 0));
        }

        /// <summary>
        /// Mirror of TransposeForward that walks pairs right to left; the bus check looks at the
        /// right node of each pair, so a bus region is entered at its end marker.
        /// </summary>
        private sbyte TransposeBackward(zaldaNia.Algorithms.YList layer, bool useInEdges, bool useOutEdges, int[] positions)
        {
            bool swapped = false;
            bool outChanged = false;
            bool inChanged = false;
            ListCell previousCell = layer.LastCell;
            bool inBus = false;
            for (int index = layer.Count - 2; index >= 0; --index)
            {
                ListCell currentCell = previousCell;
                previousCell = previousCell.Pred();
                zaldaNia.Algorithms.Node first = (zaldaNia.Algorithms.Node)previousCell.Info;
                zaldaNia.Algorithms.Node second = (zaldaNia.Algorithms.Node)currentCell.Info;
                int firstIndex = first.Index;
                int secondIndex = second.Index;
                bool skip = this.busSupport != null && IsInBusBackward(secondIndex, inBus);
                inBus = skip;
                if (!skip)
                {
                    if (this.nodeOrdering != null)
                    {
                        if (this.nodeOrdering.IsSameLayer(this.graph, first, second))
                        {
                            continue;
                        }
                    }
                    else if (this.laneOfNode != null)
                    {
                        int firstLane = this.laneOfNode[firstIndex];
                        int secondLane = this.laneOfNode[secondIndex];
                        if (firstLane >= 0 && secondLane >= 0 && firstLane != secondLane)
                        {
                            continue;
                        }
                    }
                    if (this.groupHierarchy.IsGroupingEnabled())
                    {
                        INodeData firstData = this.nodeData[firstIndex];
                        if (this.nodeData[secondIndex].GroupNode != firstData.GroupNode)
                        {
                            continue;
                        }
                        NodeDataType firstType = firstData.Type;
                        NodeDataType secondType = this.nodeData[secondIndex].Type;
                        if (firstType == NodeDataType.GroupBegin || firstType == NodeDataType.GroupEnd || (secondType == NodeDataType.GroupBegin || secondType == NodeDataType.GroupEnd))
                        {
                            continue;
                        }
                    }
                    int crossingsBefore = 0;
                    int crossingsAfter = 0;
                    if (useInEdges)
                    {
                        crossingsBefore = this.CountInCrossings(first, second, positions);
                        if (useOutEdges || crossingsBefore > 0)
                            crossingsAfter = this.CountInCrossings(second, first, positions);
                    }
                    if (useOutEdges)
                    {
                        crossingsBefore += this.CountOutCrossings(first, second, positions);
                        if (useInEdges || crossingsBefore > 0)
                            crossingsAfter += this.CountOutCrossings(second, first, positions);
                    }
                    if (crossingsBefore >= crossingsAfter)
                    {
                        if (crossingsBefore > crossingsAfter)
                        {
                            swapped = true;
                            int tmp = positions[firstIndex];
                            positions[firstIndex] = positions[secondIndex];
                            positions[secondIndex] = tmp;
                            currentCell.Info = first;
                            previousCell.Info = second;
                            outChanged |= first.OutDegree > 0 || second.OutDegree > 0;
                            inChanged |= first.InDegree > 0 || second.InDegree > 0;
                            this.FixEdgeOrder(first, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, true);
                            this.FixEdgeOrder(second, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, false);
                        }
                        else
                        {
                            int turnsBefore = this.CountSameLayerTurns(first, second, true, true, positions);
                            int turnsAfter = this.CountSameLayerTurns(second, first, true, true, positions);
                            if (turnsAfter < turnsBefore || turnsAfter == turnsBefore & useInEdges & useOutEdges)
                            {
                                int tmp = positions[firstIndex];
                                positions[firstIndex] = positions[secondIndex];
                                positions[secondIndex] = tmp;
                                currentCell.Info = first;
                                previousCell.Info = second;
                                outChanged |= first.OutDegree > 0 || second.OutDegree > 0;
                                inChanged |= first.InDegree > 0 || second.InDegree > 0;
                                this.FixEdgeOrder(first, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, true);
                                this.FixEdgeOrder(second, useInEdges ? this.inEdgeSideComparer : null, useOutEdges ? this.outEdgeSideComparer : null, false);
                            }
                        }
                    }
                }
            }
            return (sbyte)((swapped ? 4 : 0) | (inChanged ? 2 : 0) | (outChanged ? 1 : 0));
        }

        /// <summary>
        /// Tracks whether a left-to-right walk is inside the node run of a group that has a bus:
        /// the run starts at a GroupBegin node of such a group and stays true until a GroupEnd
        /// node, which returns false. Example for [x, Begin, a, b, End, y]: the pairs starting at
        /// Begin, a and b are skipped, while (x, Begin) and (End, y) are evaluated. Without
        /// grouping nothing is skipped.
        /// </summary>
        private bool IsInBusForward(int nodeIndex, bool inBus)
        {
            if (!this.groupHierarchy.IsGroupingEnabled())
                return false;
            if (!inBus)
            {
                if (this.nodeData[nodeIndex].Type == NodeDataType.GroupBegin && this.busSupport.HasBusFor(this.nodeData[nodeIndex].GroupNode))
                {
                    return true;
                }
            }
            else if (this.nodeData[nodeIndex].Type == NodeDataType.GroupEnd)
            {
                return false;
            }
            return inBus;
        }

        /// <summary>
        /// Mirror for right-to-left walks: the run starts at a GroupEnd node of a group with a bus
        /// and ends at its GroupBegin node.
        /// </summary>
        private bool IsInBusBackward(int nodeIndex, bool inBus)
        {
            if (!this.groupHierarchy.IsGroupingEnabled())
                return false;
            if (!inBus)
            {
                if (this.nodeData[nodeIndex].Type == NodeDataType.GroupEnd && this.busSupport.HasBusFor(this.nodeData[nodeIndex].GroupNode))
                {
                    return true;
                }
            }
            else if (this.nodeData[nodeIndex].Type == NodeDataType.GroupBegin)
            {
                return false;
            }
            return inBus;
        }

        /// <summary>
        /// Moves edges of a node after it shifted one place in its layer until its first and last
        /// edges are back in comparer order. After a move to the right the last edge is moved to
        /// the front while the comparer ranks the first above it; after a move to the left the
        /// first edge goes to the back. The reference for the other endpoint's list is the edge's
        /// own neighbour there. Null comparers and fewer than two edges skip a direction.
        /// </summary>
        private void FixEdgeOrder(zaldaNia.Algorithms.Node node, System.Collections.Generic.IComparer<object> inComparer, System.Collections.Generic.IComparer<object> outComparer, bool movedRight)
        {
            if (movedRight)
            {
                if (inComparer != null && node.InDegree > 1)
                {
                    Edge firstEdge = node.FirstInEdge;
                    Edge lastEdge = node.LastInEdge;
                    while (inComparer.Compare(firstEdge, lastEdge) > 0)
                    {
                        // If the edge is last in its source's out-list there is no next edge to
                        // insert before, so its previous edge is used with After instead.
                        if (lastEdge.NextOutEdge != null)
                            this.graph.ChangeEdge(lastEdge, lastEdge.NextOutEdge, firstEdge, GraphElementInsertion.Before, GraphElementInsertion.Before);
                        else
                            this.graph.ChangeEdge(lastEdge, lastEdge.PrevOutEdge, firstEdge, GraphElementInsertion.After, GraphElementInsertion.Before);
                        lastEdge = node.LastInEdge;
                    }
                }
                if (outComparer != null && node.OutDegree > 1)
                {
                    zaldaNia.Algorithms.Edge firstEdge = node.FirstOutEdge;
                    zaldaNia.Algorithms.Edge lastEdge = node.LastOutEdge;
                    while (outComparer.Compare(firstEdge, lastEdge) > 0)
                    {
                        if (lastEdge.NextInEdge != null)
                            this.graph.ChangeEdge(lastEdge, firstEdge, lastEdge.NextInEdge, GraphElementInsertion.Before, GraphElementInsertion.Before);
                        else
                            this.graph.ChangeEdge(lastEdge, firstEdge, lastEdge.PrevInEdge, GraphElementInsertion.Before, GraphElementInsertion.After);
                        lastEdge = node.LastOutEdge;
                    }
                    return;
                }
            }
            else
            {
                if (inComparer != null && node.InDegree > 1)
                {
                    zaldaNia.Algorithms.Edge lastEdge = node.LastInEdge;
                    zaldaNia.Algorithms.Edge firstEdge = node.FirstInEdge;
                    while (inComparer.Compare(firstEdge, lastEdge) > 0)
                    {
                        if (firstEdge.NextOutEdge != null)
                            this.graph.ChangeEdge(firstEdge, firstEdge.NextOutEdge, lastEdge, GraphElementInsertion.Before, GraphElementInsertion.After);
                        else
                            this.graph.ChangeEdge(firstEdge, firstEdge.PrevOutEdge, lastEdge, GraphElementInsertion.After, GraphElementInsertion.After);
                        firstEdge = node.FirstInEdge;
                    }
                }
                if (outComparer != null && node.OutDegree > 1)
                {
                    zaldaNia.Algorithms.Edge lastEdge = node.LastOutEdge;
                    zaldaNia.Algorithms.Edge firstEdge = node.FirstOutEdge;
                    while (outComparer.Compare(firstEdge, lastEdge) > 0)
                    {
                        if (firstEdge.NextInEdge != null)
                            this.graph.ChangeEdge(firstEdge, lastEdge, firstEdge.NextInEdge, GraphElementInsertion.After, GraphElementInsertion.Before);
                        else
                            this.graph.ChangeEdge(firstEdge, lastEdge, firstEdge.PrevInEdge, GraphElementInsertion.After, GraphElementInsertion.After);
                        firstEdge = node.FirstOutEdge;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the in- and out-turns of node, leaving out same-layer edges to other.
        /// </summary>
        private int CountSameLayerTurns(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node other, bool useInEdges, bool useOutEdges, int[] positions)
        {
            int turns = 0;
            if (useInEdges)
                turns = this.CountSameLayerInTurns(node, other, positions);
            if (useOutEdges)
                turns += this.CountSameLayerOutTurns(node, other, positions);
            return turns;
        }

        /// <summary>
        /// For each in-edge from a dummy, finds the same-layer node at the far end (the target of
        /// the dummy's neighbouring out-edge) and adds +1 if it lies right of node, -1 if left and
        /// 0 at equal position; edges reaching other are skipped. Example: node at 3 with
        /// same-layer neighbours at 5 and 1 gives 0.
        /// </summary>
        private int CountSameLayerInTurns(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node other, int[] positions)
        {
            int turns = 0;
            int position = positions[node.Index];
            for (zaldaNia.Algorithms.Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
            {
                if (this.nodeLayers[edge.Source.Index] < 0)
                {
                    zaldaNia.Algorithms.Node opposite = edge.NextOutEdge == null ? edge.PrevOutEdge.Target : edge.NextOutEdge.Target;
                    if (opposite != other)
                    {
                        int delta = positions[opposite.Index] - position;
                        turns += delta > 0 ? 1 : (delta < 0 ? -1 : 0);
                    }
                }
            }
            return turns;
        }

        /// <summary>
        /// Out-edge counterpart that reaches the far node through the dummy's neighbouring in-edge.
        /// </summary>
        private int CountSameLayerOutTurns(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node other, int[] positions)
        {
            int turns = 0;
            int position = positions[node.Index];
            for (zaldaNia.Algorithms.Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
                if (this.nodeLayers[edge.Target.Index] < 0)
                {
                    zaldaNia.Algorithms.Node opposite = edge.NextInEdge == null ? edge.PrevInEdge.Source : edge.NextInEdge.Source;
                    if (opposite != other)
                    {
                        int delta = positions[opposite.Index] - position;
                        turns += delta > 0 ? 1 : (delta < 0 ? -1 : 0);
                    }
                }
            }
            return turns;
        }

        /// <summary>
        /// Counts unweighted crossings between out-edges of first and second with first placed
        /// left, by merging both edge lists in their current order; passed is the number of
        /// second's edges already placed, and each later edge of first crosses all of them.
        /// Example: first's targets at 2 and 5, second's at 3: 2 goes first (adds 0), 3 next
        /// (passed = 1), and the remaining edge to 5 adds 1, giving 1.
        /// </summary>
        private int CountOutCrossings(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second, int[] positions)
        {
            zaldaNia.Algorithms.Edge firstEdge = first.FirstOutEdge;
            zaldaNia.Algorithms.Edge secondEdge = second.FirstOutEdge;
            int passed = 0;
            int crossings = 0;
            while (firstEdge != null && secondEdge != null)
            {
                bool firstBefore = true;
                // An out-edge into a dummy stands for a same-layer edge; its direction is read
                // from the position of the far node, the source of the dummy's neighbouring
                // in-edge.
                if (this.nodeLayers[firstEdge.Target.Index] < 0)
                {
                    zaldaNia.Algorithms.Edge firstPartner = firstEdge.NextInEdge == null ? firstEdge.PrevInEdge : firstEdge.NextInEdge;
                    zaldaNia.Algorithms.Node firstOther = firstPartner.Source;
                    // A same-layer edge between the two nodes of the pair is passed over without
                    // being counted.
                    if (firstOther != second)
                    {
                        bool firstLeft = positions[firstOther.Index] < positions[first.Index];
                        if (this.nodeLayers[secondEdge.Target.Index] < 0)
                        {
                            zaldaNia.Algorithms.Edge secondPartner = secondEdge.NextInEdge == null ? secondEdge.PrevInEdge : secondEdge.NextInEdge;
                            zaldaNia.Algorithms.Node secondOther = secondPartner.Source;
                            if (secondOther != first)
                            {
                                // Both edges are same-layer edges pointing the same way: first's
                                // goes before when its far node lies further right, e.g. far nodes
                                // at 7 and 4 give delta 3. Equal far nodes fall back to the
                                // partners' source sides, then ranks, with first placed after when
                                // its value is smaller.
                                if (positions[secondOther.Index] < positions[second.Index] == firstLeft)
                                {
                                    int delta = positions[firstOther.Index] - positions[secondOther.Index];
                                    if (delta == 0)
                                    {
                                        int firstIndex;
                                        int secondIndex;
                                        sbyte firstSide = this.sourceSides[firstIndex = firstPartner.Index];
                                        sbyte secondSide = this.sourceSides[secondIndex = secondPartner.Index];
                                        if (firstSide != -2 && secondSide != -2)
                                        {
                                            if (firstSide < secondSide)
                                            {
                                                firstBefore = false;
                                            }
                                            else if (firstSide == secondSide)
                                            {
                                                int firstRank = this.sourceRanks[firstIndex];
                                                int secondRank = this.sourceRanks[secondIndex];
                                                if (firstRank != 0 && secondRank != 0 && firstRank < secondRank)
                                                    firstBefore = false;
                                            }
                                        }
                                    }
                                    else
                                        firstBefore = delta > 0;
                                }
                                else
                                    firstBefore = firstLeft;
                            }
                            else
                            {
                                secondEdge = secondEdge.NextOutEdge;
                                continue;
                            }
                        }
                        else
                            firstBefore = firstLeft;
                    }
                    else
                    {
                        firstEdge = firstEdge.NextOutEdge;
                        continue;
                    }
                }
                else if (this.nodeLayers[secondEdge.Target.Index] < 0)
                {
                    zaldaNia.Algorithms.Edge secondPartner = secondEdge.NextInEdge == null ? secondEdge.PrevInEdge : secondEdge.NextInEdge;
                    zaldaNia.Algorithms.Node secondOther = secondPartner.Source;
                    if (secondOther != first)
                    {
                        // Only second's edge is same-layer: first's edge goes before when second's
                        // far node lies at or right of first.
                        firstBefore = positions[secondOther.Index] >= positions[first.Index];
                    }
                    else
                    {
                        secondEdge = secondEdge.NextOutEdge;
                        continue;
                    }
                }
                else
                {
                    // Two regular edges are ordered by target position; equal targets are broken
                    // by target side, larger going after, then by rank, higher going after, each
                    // only when both values are set.
                    int firstPosition = positions[firstEdge.Target.Index];
                    int secondPosition = positions[secondEdge.Target.Index];
                    if (firstPosition == secondPosition)
                    {
                        int firstIndex;
                        int secondIndex;
                        sbyte firstSide = this.targetSides[firstIndex = firstEdge.Index];
                        sbyte secondSide = this.targetSides[secondIndex = secondEdge.Index];
                        if (firstSide != -2 && secondSide != -2)
                        {
                            if (firstSide > secondSide)
                            {
                                firstBefore = false;
                            }
                            else if (firstSide == secondSide)
                            {
                                int firstRank = this.targetRanks[firstIndex];
                                int secondRank = this.targetRanks[secondIndex];
                                if (firstRank != 0 && secondRank != 0 && firstRank > secondRank)
                                    firstBefore = false;
                            }
                        }
                    }
                    else
                        firstBefore = firstPosition < secondPosition;
                }
                // Placing an edge of first adds one crossing per already placed edge of second;
                // placing an edge of second raises passed.
                if (firstBefore)
                {
                    crossings += passed;
                    firstEdge = firstEdge.NextOutEdge;
                }
                else
                {
                    ++passed;
                    secondEdge = secondEdge.NextOutEdge;
                }
            }
            // When second's list runs out, each remaining edge of first crosses every passed edge,
            // except same-layer edges leading to second; when first's list runs out, second's
            // remaining edges add nothing.
            if (passed > 0)
            {
                for (; firstEdge != null; firstEdge = firstEdge.NextOutEdge)
                {
                    if (this.nodeLayers[firstEdge.Target.Index] < 0)
                    {
                        if ((firstEdge.NextInEdge == null ? firstEdge.PrevInEdge.Source : firstEdge.NextInEdge.Source) != second)
                            crossings += passed;
                    }
                    else
                        crossings += passed;
                }
            }
            return crossings;
        }

        /// <summary>
        /// Mirror of CountOutCrossings for in-edges: it compares source positions, reaches
        /// same-layer far nodes through the dummy's neighbouring out-edge and uses the opposite
        /// side and rank arrays.
        /// </summary>
        private int CountInCrossings(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second, int[] positions)
        {
            zaldaNia.Algorithms.Edge firstEdge = first.FirstInEdge;
            zaldaNia.Algorithms.Edge secondEdge = second.FirstInEdge;
            int passed = 0;
            int crossings = 0;
            while (firstEdge != null && secondEdge != null)
            {
                bool firstBefore = true;
                if (this.nodeLayers[firstEdge.Source.Index] < 0)
                {
                    zaldaNia.Algorithms.Edge firstPartner = firstEdge.NextOutEdge == null ? firstEdge.PrevOutEdge : firstEdge.NextOutEdge;
                    zaldaNia.Algorithms.Node firstOther = firstPartner.Target;
                    if (firstOther != second)
                    {
                        bool firstLeft = positions[firstOther.Index] < positions[first.Index];
                        if (this.nodeLayers[secondEdge.Source.Index] < 0)
                        {
                            zaldaNia.Algorithms.Edge secondPartner = secondEdge.NextOutEdge == null ? secondEdge.PrevOutEdge : secondEdge.NextOutEdge;
                            zaldaNia.Algorithms.Node secondOther = secondPartner.Target;
                            if (secondOther != first)
                            {
                                if (positions[secondOther.Index] < positions[second.Index] == firstLeft)
                                {
                                    int delta = positions[firstOther.Index] - positions[secondOther.Index];
                                    if (delta == 0)
                                    {
                                        int firstIndex;
                                        int secondIndex;
                                        sbyte firstSide = this.targetSides[firstIndex = firstPartner.Index];
                                        sbyte secondSide = this.targetSides[secondIndex = secondPartner.Index];
                                        if (firstSide != -2 && secondSide != -2)
                                        {
                                            if (firstSide < secondSide)
                                            {
                                                firstBefore = false;
                                            }
                                            else if (firstSide == secondSide)
                                            {
                                                int firstRank = this.targetRanks[firstIndex];
                                                int secondRank = this.targetRanks[secondIndex];
                                                if (firstRank != 0 && secondRank != 0 && firstRank < secondRank)
                                                    firstBefore = false;
                                            }
                                        }
                                    }
                                    else
                                        firstBefore = delta > 0;
                                }
                                else
                                    firstBefore = firstLeft;
                            }
                            else
                            {
                                secondEdge = secondEdge.NextInEdge;
                                continue;
                            }
                        }
                        else
                            firstBefore = firstLeft;
                    }
                    else
                    {
                        firstEdge = firstEdge.NextInEdge;
                        continue;
                    }
                }
                else if (this.nodeLayers[secondEdge.Source.Index] < 0)
                {
                    zaldaNia.Algorithms.Edge secondPartner = secondEdge.NextOutEdge == null ? secondEdge.PrevOutEdge : secondEdge.NextOutEdge;
                    zaldaNia.Algorithms.Node secondOther = secondPartner.Target;
                    if (secondOther != first)
                    {
                        firstBefore = positions[secondOther.Index] >= positions[first.Index];
                    }
                    else
                    {
                        secondEdge = secondEdge.NextInEdge;
                        continue;
                    }
                }
                else
                {
                    int firstPosition = positions[firstEdge.Source.Index];
                    int secondPosition = positions[secondEdge.Source.Index];
                    if (firstPosition == secondPosition)
                    {
                        int firstIndex;
                        int secondIndex;
                        sbyte firstSide = this.sourceSides[firstIndex = firstEdge.Index];
                        sbyte secondSide = this.sourceSides[secondIndex = secondEdge.Index];
                        if (firstSide != -2 && secondSide != -2)
                        {
                            if (firstSide > secondSide)
                            {
                                firstBefore = false;
                            }
                            else if (firstSide == secondSide)
                            {
                                int firstRank = this.sourceRanks[firstIndex];
                                int secondRank = this.sourceRanks[secondIndex];
                                if (firstRank != 0 && secondRank != 0 && firstRank > secondRank)
                                    firstBefore = false;
                            }
                        }
                    }
                    else
                        firstBefore = firstPosition < secondPosition;
                }
                if (firstBefore)
                {
                    crossings += passed;
                    firstEdge = firstEdge.NextInEdge;
                }
                else
                {
                    ++passed;
                    secondEdge = secondEdge.NextInEdge;
                }
            }
            if (passed > 0)
            {
                for (; firstEdge != null; firstEdge = firstEdge.NextInEdge)
                {
                    if (this.nodeLayers[firstEdge.Source.Index] < 0)
                    {
                        if ((firstEdge.NextOutEdge == null ? firstEdge.PrevOutEdge.Target : firstEdge.NextOutEdge.Target) != second)
                            crossings += passed;
                    }
                    else
                        crossings += passed;
                }
            }
            return crossings;
        }

        /// <summary>
        /// Ask algorithm to compute order of nodes within layers.
        /// </summary>
        /// <param name="graph"> Graph to be layouted.</param><param name="glayers"> Layering the graph.</param><param name="layoutDataProvider">The layout data provider used to query features for edges or nodes of the graph.</param><param name="itemFactory"> ItemFactory for getting ordering information.</param>
        public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers glayers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
        {
            // The group and constraint helpers come from graph data providers; nodeOrdering,
            // recursiveEdgeStage and busSupport are null-checked before use, while the grouping
            // provider must return a GroupHierarchy because it is called directly.
            groupHierarchy = (GroupHierarchy)graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey).Get(graph);
            nodeOrdering = (INodeOrdering)graph.GetDataProvider(HierarchicLayoutCore.ConstraintSupportDpKey).Get(graph);
            recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
            busSupport = BusStructureSupport.GetInstance(graph);

            layers = new zaldaNia.Algorithms.YList[glayers.Size()];
            var maxDegree = 0;
            // Collects the dummy nodes made for same-layer edges so they can be removed after the
            // order is written back.
            System.Collections.Generic.IList<object> dummyNodes = new ObjectArrayList();

            // Polled before sweeps and in each restart round to stop the search early.
            abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);

            // Node arrays get half the summed per-node same-layer edge counts as extra slots for
            // dummies; e.g. three same-layer edges listed at both ends sum to 6 and add 3 slots.
            int sameLayerEdgeCount = 0;
            for (var iNodeCursor = graph.GetNodeCursor(); iNodeCursor.Ok; iNodeCursor.Next())
                sameLayerEdgeCount += layoutDataProvider.GetNodeData(iNodeCursor.Node).SameLayerEdgeCount();
            nodeLayers = new int[graph.N + sameLayerEdgeCount / 2];
            nodePositions = new int[graph.N + sameLayerEdgeCount / 2];
            // Node data is cached only with grouping, because only group checks read it; it covers
            // the original node indices, which are the only nodes in the layers.
            if (groupHierarchy.IsGroupingEnabled())
            {
                nodeData = new INodeData[graph.N];
                INodeCursor iNodeCursor = graph.GetNodeCursor();
                while (iNodeCursor.Ok)
                {
                    nodeData[iNodeCursor.Node.Index] = layoutDataProvider.GetNodeData(iNodeCursor.Node);
                    iNodeCursor.Next();
                }
            }
            var maxLayerSize = 0;
            widestLayer = 0;
            for (var index = 0; index < glayers.Size(); ++index)
            {
                layers[index] = new zaldaNia.Algorithms.YList();
                var position = 0;
                // Copies one layer into a fresh list and numbers positions from 0 in list order.
                for (var listCell = glayers.GetLayer(index).List.FirstCell; listCell != null; listCell = listCell.Succ())
                {
                    var node = (zaldaNia.Algorithms.Node)listCell.Info;
                    var iNodeData = layoutDataProvider.GetNodeData(node);
                    if (iNodeData.SameLayerEdgeCount() > 0)
                    {
                        for (ListCell edgeCell = iNodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                        {
                            zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)edgeCell.Info;
                            IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
                            // Creating the dummy only while visiting the edge's source keeps it to
                            // one dummy per edge even if the edge is listed at its target too.
                            if (edge.Source == node)
                            {
                                zaldaNia.Algorithms.Node dummyNode = graph.CreateNode();
                                dummyNodes.Add(dummyNode);
                                // Both branches connect the dummy to the edge's two endpoints
                                // through the item factory; the degree fed into maxDegree is read
                                // after the new dummy edges exist.
                                if (edgeData.UpperSameLayerEdge)
                                {
                                    itemFactory.CreateReverseDummyEdge(dummyNode, node, edge, false, true);
                                    itemFactory.CreateDummyEdge(dummyNode, edge.Target, edge, false, true);
                                    maxDegree = System.Math.Max(maxDegree, edge.Target.InDegree);
                                }
                                else
                                {
                                    itemFactory.CreateDummyEdge(node, dummyNode, edge, true, false);
                                    itemFactory.CreateReverseDummyEdge(edge.Target, dummyNode, edge, true, false);
                                    maxDegree = System.Math.Max(maxDegree, edge.Target.OutDegree);
                                }
                                // maxDegree is raised to at least 2 once a dummy has been created.
                                maxDegree = System.Math.Max(2, maxDegree);
                                // Dummies get position -1 and layer -(index + 1); the later
                                // routines test for a negative layer, and the +1 keeps dummies of
                                // layer 0 from getting 0.
                                this.nodePositions[dummyNode.Index] = -1;
                                this.nodeLayers[dummyNode.Index] = -(index + 1);
                            }
                        }
                    }
                    // The largest degree sizes weightBuffer for the median computation.
                    maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.InDegree, node.OutDegree));
                    this.layers[index].AddLast(node);
                    this.nodePositions[node.Index] = position;
                    this.nodeLayers[node.Index] = index;
                    ++position;
                }
                var layerSize = this.layers[index].Count;
                // Layer 0 is never picked and ties keep the earlier layer because the test is
                // strict; sizes [9, 4, 6, 6] give widestLayer 2. If the other layers are empty it
                // stays 0.
                if (layerSize > maxLayerSize && index != 0)
                {
                    maxLayerSize = layerSize;
                    widestLayer = index;
                }
            }
            this.openedByLower = new YList();
            this.openedByUpper = new YList();
            this.upperSameLayerEdges = new YList();
            this.lowerSameLayerEdges = new YList();
            // These buffers are sized by the node count after dummy creation.
            this.nodeBuffer = new zaldaNia.Algorithms.Node[graph.NodeCount];
            this.nodeWeights = new float[graph.NodeCount];
            this.edgeCells = new ListCell[graph.E];
            this.edgeCrossingCosts = new double[graph.E];
            var cellPool = new YList();
            // One free cell per edge index: AddFirst creates a cell holding null and Pop takes it
            // off the pool list again, leaving a detached cell; indices are filled from E - 1 down
            // to 0, one per edge visited.
            int cellIndex = graph.E - 1;
            for (var edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
            {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                // Costs are read for the dummy edges too, since they exist by now.
                this.edgeCrossingCosts[edge.Index] =
                    layoutDataProvider.GetEdgeData(edge).CrossingCost;
                this.edgeCells[cellIndex] = cellPool.AddFirst(null);
                cellPool.Pop();
                --cellIndex;
            }
            // Two spare slots beyond the largest degree.
            this.weightBuffer = new float[maxDegree + 2];
            this.nodeWeightComparer = new NodeWeightComparer(this.nodeWeights);

            // Side and rank arrays are built after the dummies exist so dummy edges have entries;
            // the initial layers are then reordered by combined node side.
            var edgeOrder = PrepareEdgeOrder(graph, glayers, layoutDataProvider, nodePositions, nodeLayers);
            this.SortBySameLayerSide(graph, layers, nodePositions);
            // With sequence constraints, the layering is exposed under LayersDpKey only for
            // AssignLayers and removed right after; SortOrders fills the per-node band arrays and
            // each layer is then sorted by the constraint comparer.
            if (nodeOrdering != null)
            {
                this.constraintOrderRange = new int[graph.NodeCount];
                this.constraintOrderStart = new int[graph.NodeCount];
                graph.AddDataProvider(SequenceConstraintFilter.LayersDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(glayers));
                this.nodeOrdering.AssignLayers(graph, layoutDataProvider, false);
                graph.RemoveDataProvider(SequenceConstraintFilter.LayersDpKey);
                this.nodeOrdering.SortOrders(graph, this.constraintOrderStart, this.constraintOrderRange);
                System.Collections.Generic.IComparer<object> comparer = this.nodeOrdering.CreateComparer(graph, this.layers, this.nodePositions);
                for (int layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                    this.SortLayer(this.layers[layerIndex], this.nodePositions, comparer);
            }
            else if (this.InitSwimLaneData(graph, this.layers, layoutDataProvider))
            {
                this.swimLaneComparer = new EdgeOrderComparers.LayerNodeComparer(this.laneOfNode);
                for (int layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                    this.SortLayer(this.layers[layerIndex], this.nodePositions, this.swimLaneComparer);
            }
            this.graph = graph;
            this.layoutDataProvider = layoutDataProvider;
            // The finally block re-applies constraint or lane order and releases scratch fields
            // even if an exception escapes the optimisation.
            try
            {
                this.inEdgePortComparer = edgeOrder.CreatePortComparer(false, layoutDataProvider);
                this.outEdgePortComparer = edgeOrder.CreatePortComparer(true, layoutDataProvider);
                this.outEdgeSideComparer = edgeOrder.CreateSideComparer(true);
                this.inEdgeSideComparer = edgeOrder.CreateSideComparer(false);
                this.inEdgeCountingComparer = this.inEdgePortComparer;
                this.outEdgeCountingComparer = this.outEdgePortComparer;
                // The time budget is measured from here, so the setup above is not counted.
                var startTime = LangSupport.GetFixedTimeMillis();
                this.startMode = this.initialStartMode;
                // A fixed seed makes the random choices repeat from run to run; results can still
                // vary when the time limit cuts rounds at different points.
                var random = new RandomSampler(666L);
                // The first start order comes from a DFS beginning at the first node of the first
                // layer, without randomisation.
                this.InitLayersByDfs(graph, layers, nodePositions, null);
                this.groupHierarchy.SortLayerNodes(layers, nodePositions, true);
                if (this.busSupport != null)
                    this.busSupport.OrderLayers(layers, nodePositions);
                var bestPositions = new int[this.nodePositions.Length];
                // The first RunSweeps result becomes the best so far; RunSweeps leaves positions
                // at an order with the returned cost.
                var bestCost = RunSweeps(random, layoutDataProvider);
                this.CopyPositions(nodePositions, bestPositions);
                // Restarts run only while time remains and crossings are left; a first result of
                // cost 0 ends the search.
                if (LangSupport.GetFixedTimeMillis() - startTime < maximumDuration && bestCost > 0.0)
                {
                    var step = 0;
                    var stepCount = 4;
                    // Round count: with defaults (50 rounds, 10000 ms) 50 rounds run; if only
                    // MaximumDuration is lowered to, say, 2000, 14 rounds run; an explicitly set
                    // RandomizationRounds is used as given.
                    for (var round =
                        this.randomizationRoundsSet || maximumDuration >= 10000L ?
                            randomizationRounds :
                            LimitedRandomizationRounds; round > 0; --round)
                    {
                        if (bestCost <= 0.0 || LangSupport.GetFixedTimeMillis() - startTime >= maximumDuration)
                            break;
                        // An abort request sets the budget to 0; this round still runs and the
                        // time check at the top of the next round ends the loop.
                        if (abortHandler.Check())
                            maximumDuration = 0L;
                        // step cycles through 0..stepCount-1 and mode = step / 2: steps 0–1
                        // restart from a random DFS, 2–3 from random weights, 4 and up jitter the
                        // best order. Each DFS restart raises stepCount by 1, so the first cycle
                        // runs steps 0–5 and the next 0–7, adding two jitter rounds per cycle.
                        var mode = step / 2;
                        if (mode == 0)
                        {
                            InitLayersByDfs(graph, layers, nodePositions, random);
                            startMode = initialStartMode;
                            ++stepCount;
                        }
                        else if (mode == 1)
                        {
                            // Without lanes and constraints each node gets a uniform random
                            // weight, which shuffles each layer.
                            if (laneOfNode == null && nodeOrdering == null)
                            {
                                for (var nodeIndex = 0; nodeIndex < this.nodeWeights.Length; ++nodeIndex)
                                    this.nodeWeights[nodeIndex] = random.NextFloat();
                            }
                            else if (this.laneOfNode != null)
                            {
                                for (var layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                                {
                                    for (var listCell = this.layers[layerIndex].FirstCell; listCell != null; listCell = listCell.Succ())
                                    {
                                        var nodeIndex = ((zaldaNia.Algorithms.Node)listCell.Info).Index;
                                        var lane = this.laneOfNode[nodeIndex];
                                        if (lane < 0)
                                            this.nodeWeights[nodeIndex] = (float)random.NextFloat() *
                                                    (this.maxLanePerLayer[layerIndex] + 1) * 2.0f;
                                        else
                                            this.nodeWeights[nodeIndex] = (float)random.NextFloat() + (lane + 1) * 2;
                                    }
                                }
                            }
                            else
                            {
                                // With constraints each weight is drawn from its node's band as
                                // start + r·range.
                                for (var nodeIndex = 0; nodeIndex < this.nodeWeights.Length; ++nodeIndex)
                                    this.nodeWeights[nodeIndex] = (float)random.NextFloat() *
                                        this.constraintOrderRange[nodeIndex] + this.constraintOrderStart[nodeIndex];
                            }
                            for (var layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                                this.SortLayer(this.layers[layerIndex], this.nodePositions, this.nodeWeightComparer);
                            // The next RunSweeps picks its first mode as configured.
                            this.startMode = this.initialStartMode;
                        }
                        else
                        {
                            // Jitter restart: the best order is restored, nodes outside the widest
                            // layer use their position as weight so their order survives the sort,
                            // and widest-layer nodes get position - 4 + 9r; position 10 with r =
                            // 0.5 gives 10.5, floored to 10.
                            this.RestorePositions(bestPositions);
                            for (var layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                            {
                                var layer = this.layers[layerIndex];
                                for (var listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
                                {
                                    var nodeIndex = ((zaldaNia.Algorithms.Node)listCell.Info).Index;
                                    if (layerIndex != this.widestLayer)
                                    {
                                        this.nodeWeights[nodeIndex] = this.nodePositions[nodeIndex];
                                    }
                                    else
                                    {
                                        var jittered = this.nodePositions[nodeIndex] - 4 + 9f * (float)random.NextFloat();
                                        if (laneOfNode != null)
                                        {
                                            var lane = this.laneOfNode[nodeIndex];
                                            // With lanes the jittered value is divided by the
                                            // layer size before the lane band is applied.
                                            var relative = jittered / layer.Count;
                                            if (lane < 0)
                                                this.nodeWeights[nodeIndex] = relative * (this.maxLanePerLayer[layerIndex] + 1) * 2.0f;
                                            else
                                                this.nodeWeights[nodeIndex] = relative + (lane + 1) * 2;
                                        }
                                        else if (nodeOrdering != null)
                                        {
                                            // With constraints the floored value is clamped into
                                            // [start, start + range].
                                            this.nodeWeights[nodeIndex] = (float)System.Math.Max(this.constraintOrderStart[nodeIndex],
                                                System.Math.Min(this.constraintOrderStart[nodeIndex] + this.constraintOrderRange[nodeIndex],
                                                    LangSupport.TruncateToInt(System.Math.Floor((double)jittered))));
                                        }
                                        else
                                            this.nodeWeights[nodeIndex] = LangSupport.TruncateToInt(System.Math.Floor((double)jittered));
                                    }
                                }
                                this.SortLayer(layer, this.nodePositions, this.nodeWeightComparer);
                            }
                            // Mode 2 makes the following sweeps start at the widest layer, the one
                            // just perturbed.
                            this.startMode = 2;
                        }
                        // Group and bus ordering are applied to each restart order, as after the
                        // initial DFS.
                        this.groupHierarchy.SortLayerNodes(this.layers, this.nodePositions, true);
                        if (this.busSupport != null)
                            this.busSupport.OrderLayers(this.layers, this.nodePositions);
                        var cost = this.RunSweeps(random, layoutDataProvider);
                        // Only a strictly lower cost replaces the best positions.
                        if (cost < bestCost)
                        {
                            this.CopyPositions(nodePositions, bestPositions);
                            bestCost = cost;
                        }
                        step = (step + 1) % stepCount;
                    }
                    // The best order found over the rounds is put back in place.
                    this.RestorePositions(bestPositions);
                }
                if (this.recursiveEdgeStage != null)
                {
                    this.recursiveEdgeStage.AssignRecursivePorts(layoutDataProvider,
                        nodePositions, layers, null);
                }
                // A final full transposition runs when crossings remain.
                if (transposition && bestCost > 0.0)
                    Transpose(nodePositions);
            }
            finally
            {
                // The constraint order is re-imposed on whatever the sweeps produced, then
                // priorities are applied.
                if (this.nodeOrdering != null)
                {
                    System.Collections.Generic.IComparer<object> comparer = this.nodeOrdering.CreateComparer(graph, this.layers, this.nodePositions);
                    for (int layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                        this.SortLayer(this.layers[layerIndex], this.nodePositions, comparer);
                    this.nodeOrdering.ApplyPriorities(graph, layoutDataProvider, false);
                }
                else if (this.swimLaneComparer != null)
                {
                    for (int layerIndex = 0; layerIndex < this.layers.Length; ++layerIndex)
                        this.SortLayer(this.layers[layerIndex], this.nodePositions, this.swimLaneComparer);
                }
                // Scratch state is dropped; nodePositions and layers stay set because the
                // write-back below uses them.
                this.graph = null;
                this.nodeLayers = null;
                this.upperSameLayerEdges = null;
                this.lowerSameLayerEdges = null;
                this.openedByLower = null;
                this.openedByUpper = null;
                this.nodeWeights = null;
                this.edgeCells = null;
                this.weightBuffer = null;
                this.nodeBuffer = null;
                this.sourceSides = null;
                this.targetSides = null;
                this.nodeWeightComparer = null;
                this.sourceRanks = null;
                this.targetRanks = null;
                this.inEdgePortComparer = this.outEdgePortComparer = this.outEdgeSideComparer = this.inEdgeSideComparer = this.inEdgeCountingComparer = this.outEdgeCountingComparer = this.swimLaneComparer = null;
                this.laneOfNode = null;
                this.nodeData = null;
            }
            // Dummy nodes are removed before the order is copied back.
            for (var index = 0; index < dummyNodes.Count; ++index)
                graph.RemoveNode((zaldaNia.Algorithms.Node)dummyNodes[index]);
            if (this.layers != null)
            {
                // With both bus and constraint support, bus order is applied once more after the
                // constraint re-sort in the finally block.
                if (busSupport != null && nodeOrdering != null)
                    busSupport.OrderLayers(layers, nodePositions);
                // Writes each working list back as the node order of the matching ILayers layer,
                // then lets the group hierarchy adjust the layer order.
                for (int index = 0; index < glayers.Size(); ++index)
                    glayers.GetLayer(index).SetNodeOrder(this.layers[index]);
                groupHierarchy.ApplyGroupLayerOrder(glayers);
            }
            this.nodePositions = null;
            this.layers = null;
            groupHierarchy = null;
        }

        /// <summary>
        /// Gives each node a combined side from the sides of its incident edges at its own end: -1
        /// if only -1 occurs, 1 if only 1 occurs, 0 if neither or both occur (both is held as -3,
        /// which also ends the edge scan). Each layer is then sorted in descending order of this
        /// value; a layer [p(-1), q(0), r(1)] becomes [r, q, p].
        /// </summary>
        private void SortBySameLayerSide(LayoutGraph layoutGraph, zaldaNia.Algorithms.YList[] layerLists, int[] positions)
        {
            var sideOfNode = new int[positions.Length];
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                var node = nodeCursor.Node;
                sbyte side = 0;
                IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    if (side > -3)
                    {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        var edgeSide = (object)edge.Source == node ? this.sourceSides[edge.Index] : this.targetSides[edge.Index];
                        if (edgeSide == -1)
                            side = side == 1 ? (sbyte)-3 : (sbyte)-1;
                        else if (edgeSide == 1)
                            side = side == -1 ? (sbyte)-3 : (sbyte)1;
                        edgeCursor.Next();
                        continue;
                    }
                    break;
                }
                var sides = sideOfNode;
                var index = node.Index;
                int nodeSide;
                if (side >= -1)
                    nodeSide = (int)side;
                else
                    nodeSide = 0;
                sides[index] = nodeSide;
                nodeCursor.Next();
            }
            var comparer = new ReverseNodeRankComparer(sideOfNode);
            for (var index = 0; index < layerLists.Length; ++index)
                SortLayer(layerLists[index], positions, comparer);
        }
        /// <summary>
        /// Reads each layered node's swimlane descriptor into a lane array, -1 where there is none.
        /// Lane data is activated only when some node has a descriptor and the highest lane is
        /// above 0, so a single lane 0 counts as no lanes. maxLanePerLayer starts at the global
        /// maximum and is handed to the group hierarchy when grouping is enabled. Returns whether
        /// lane data is active and clears both fields otherwise.
        /// </summary>
        internal virtual bool InitSwimLaneData(zaldaNia.Algorithms.Graph graph, YList[] layers, ILayoutDataProvider layoutDataProvider)
        {
            var lanes = new int[graph.N];
            for (var index = 0; index < lanes.Length; ++index)
                lanes[index] = -1;
            var laneNodeCount = 0;
            var maxLane = -1;
            for (var layerIndex = 0; layerIndex < layers.Length; ++layerIndex)
            {
                for (ListCell listCell = layers[layerIndex].FirstCell; listCell != null; listCell = listCell.Succ())
                {
                    var node = (zaldaNia.Algorithms.Node)listCell.Info;
                    SwimlaneDescriptor swimLaneDescriptor = layoutDataProvider.GetNodeData(node).SwimLaneDescriptor;
                    if (swimLaneDescriptor != null)
                    {
                        ++laneNodeCount;
                        var computedLaneIndex = swimLaneDescriptor.ComputedLaneIndex;
                        lanes[node.Index] = computedLaneIndex;
                        maxLane = System.Math.Max(maxLane, computedLaneIndex);
                    }
                }
            }
            if (laneNodeCount > 0 && maxLane > 0)
            {
                this.laneOfNode = lanes;
                this.maxLanePerLayer = new int[layers.Length];
                for (int index = 0; index < this.maxLanePerLayer.Length; ++index)
                    this.maxLanePerLayer[index] = maxLane;
                if (this.groupHierarchy != null && this.groupHierarchy.IsGroupingEnabled())
                    this.groupHierarchy.ComputeOrderIndices(layers, lanes, this.maxLanePerLayer);
                return true;
            }
            this.laneOfNode = null;
            this.maxLanePerLayer = null;
            return false;
        }

        /// <summary>
        /// Builds a start order from a DFS: each node's list cell and 1-based layer number are
        /// recorded (0 for nodes outside the layers, such as dummies, which the DFS leaves in
        /// place), and a node's cell moves to the end of its layer on first visit, so visited nodes
        /// end up in visit order after any unvisited ones. Positions are then set by the constraint
        /// comparer, the lane comparer or list order.
        /// </summary>
        internal virtual void InitLayersByDfs(zaldaNia.Algorithms.Graph graph, YList[] layers, int[] nodePositions, RandomSampler random)
        {
            zaldaNia.Algorithms.Node startNode = null;
            var cells = new ListCell[graph.N];
            var layerNumbers = new int[graph.N];
            for (var layerIndex = 0; layerIndex < layers.Length; ++layerIndex)
            {
                var layer = layers[layerIndex];
                if (startNode == null)
                    startNode = (zaldaNia.Algorithms.Node)layer.First;
                for (ListCell listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
                {
                    var node = (zaldaNia.Algorithms.Node)listCell.Info;
                    cells[node.Index] = listCell;
                    layerNumbers[node.Index] = layerIndex + 1;
                }
            }
            if (random != null)
            {
                // skip counts down along the node cursor, and the node reached at 0 becomes the
                // random start node.
                var skip = random.Next(graph.N);
                var nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    var node = nodeCursor.Node;
                    if (skip == 0)
                    {
                        startNode = node;
                        break;
                    }
                    nodeCursor.Next();
                    --skip;
                }
                RandomizeEdgeOrder(graph, random);
                // Positions are zeroed; the DFS reorders the lists and positions are reassigned at
                // the end.
                ArrayUtilities.FillInts(nodePositions, 0);
            }
            // Edge lists are sorted by side before the DFS, in-edges by target side and out-edges
            // by source side.
            graph.SortEdges(new EdgeOrderComparers.CenteredSideComparer(targetSides), new EdgeOrderComparers.CenteredSideComparer(sourceSides));
            // Undirected mode lets the DFS follow edges in both directions.
            var dfs = new LayerMoveDfs(cells, layerNumbers, layers) { DirectedMode = false, LookFurtherMode = true };
            dfs.Start(graph, startNode);
            if (nodeOrdering != null)
            {
                System.Collections.Generic.IComparer<object> comparer = nodeOrdering.CreateComparer(graph, layers, nodePositions);
                for (var index = 0; index < layers.Length; ++index)
                    SortLayer(layers[index], nodePositions, comparer);
            }
            else if (swimLaneComparer != null)
            {
                for (var index = 0; index < layers.Length; ++index)
                    SortLayer(layers[index], nodePositions, swimLaneComparer);
            }
            else
            {
                for (var index = 0; index < layers.Length; ++index)
                    this.AssignPositions(layers[index], nodePositions);
            }
        }

        /// <summary>
        /// Sweeps until two results are worse than the best, six equal it, or the cost reaches 0,
        /// and returns the best cost. The first mode is random 0–3 for startMode 4, startMode
        /// itself if non-negative, else random 0 or 1. Example costs 10, 8, 9, 9: best is 8, the
        /// two worse sweeps stop the loop, and the second sweep's positions are restored. An abort
        /// before the first sweep returns double.MaxValue.
        /// </summary>
        private double RunSweeps(RandomSampler random, ILayoutDataProvider dataProvider)
        {
            var improved = false;
            var bestCost = double.MaxValue;
            double cost = double.MaxValue;
            var bestPositions = new int[this.nodePositions.Length];
            var mode = this.startMode == 4 ? random.Next(4) : (this.startMode >= 0 ? this.startMode : random.Next(2));
            if (this.abortHandler.Check())
                return bestCost;
            var equalCount = 0;
            // The counters are not reset by an improvement, so they count over the whole call.
            var worseCount = 0;
            while (worseCount < 2)
            {
                if (equalCount >= 6 || bestCost <= 0.0)
                    break;
                cost = DoSweep(mode, random, dataProvider);
                if (cost < bestCost)
                {
                    bestCost = cost;
                    improved = true;
                    CopyPositions(nodePositions, bestPositions);
                }
                else if (cost > bestCost)
                    ++worseCount;
                else
                    ++equalCount;
                // Modes 0 and 1 alternate; after a mode above 1 the next is a random 0 or 1.
                mode = mode > 1 ? random.Next(2) : (mode + 1) % 2;
            }
            if (improved)
            {
                // If the last sweep tied the best, its positions are kept since they have the same
                // cost.
                if (cost > bestCost)
                    RestorePositions(bestPositions);
            }
            return bestCost;
        }

        /// <summary>
        /// Sorts in-edges, out-edges or both for each node of the layer; a null comparer leaves
        /// that direction as it is.
        /// </summary>
        private void SortLayerEdges(zaldaNia.Algorithms.YList layer, System.Collections.Generic.IComparer<object> inComparer, System.Collections.Generic.IComparer<object> outComparer)
        {
            if (inComparer != null || outComparer != null)
            {
                ListCell listCell = layer.FirstCell;
                while (listCell != null)
                {
                    var node = (zaldaNia.Algorithms.Node)listCell.Info;
                    if (inComparer != null)
                        node.SortInEdges(inComparer);
                    if (outComparer != null)
                        node.SortOutEdges(outComparer);
                    listCell = listCell.Succ();
                }
            }
        }

        private void SortGraphEdges(zaldaNia.Algorithms.Graph graph, System.Collections.Generic.IComparer<object> inComparer, System.Collections.Generic.IComparer<object> outComparer)
        {
            if (inComparer != null || outComparer != null)
                graph.SortEdges(inComparer, outComparer);
        }

        /// <summary>
        /// Picks a start layer, reorders the layers above it from the start upward to layer 0 and
        /// those below it downward to the last layer, leaving the start layer as it is, then
        /// optionally transposes and returns the weighted cost. Mode 0 picks from the upper half, 1
        /// from the lower half, RandomStartLayerMode from all, 2 the widest, others layer 0. Ten
        /// layers with random value 7: mode 0 gives 3, mode 1 gives 8.
        /// </summary>
        private double DoSweep(int mode, LcgRandom random, ILayoutDataProvider dataProvider)
        {
            var startLayer = 0;
            if (mode == 0)
                startLayer = random.Next(this.layers.Length) / 2;
            else if (mode == 1)
                startLayer = (this.layers.Length + random.Next(this.layers.Length)) / 2;
            else if (mode == RandomStartLayerMode)
                startLayer = random.Next(this.layers.Length);
            else if (mode == 2)
                startLayer = this.widestLayer;
            this.groupHierarchy.SetGroupDepth(startLayer);
            // A fresh map for the group sorting is shared by the passes of this sweep.
            var group2Slds = new HashMap();
            for (var index = startLayer - 1; index >= 0; --index)
                this.DoBottomUpPass(layers, index, nodePositions, dataProvider, group2Slds);
            for (var index = startLayer + 1; index < this.layers.Length; ++index)
                this.DoTopDownPass(layers, index, nodePositions, dataProvider, group2Slds);
            if (this.transposition)
            {
                if (!this.groupHierarchy.IsGroupingEnabled() || this.groupTransposition)
                    this.Transpose(nodePositions);
            }
            return CountCrossings(dataProvider);
        }

        /// <summary>
        /// Reorders one layer below the start layer by weights from its in-edge neighbours in the
        /// layer above: median or barycenter weight, a small position term, lane banding and
        /// constraint band mapping, then a group-aware or plain sort, recursive-edge and bus
        /// adjustments, and an in-edge-only transposition.
        /// </summary>
        internal virtual void DoTopDownPass(zaldaNia.Algorithms.YList[] layers, int layerIndex, int[] nodePosition, ILayoutDataProvider layoutDataProvider, System.Collections.Generic.IDictionary<object, object> tmpGroup2Slds)
        {
            var previousLayer = layers[layerIndex - 1];
            var layer = layers[layerIndex];
            var previousCount = previousLayer.Count;
            var layerCount = layer.Count;
            var maxWeight = 1f;
            for (var listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
            {
                var node = (zaldaNia.Algorithms.Node)listCell.Info;
                var index = node.Index;
                switch (weightHeuristic)
                {
                    case (sbyte) WeightHeuristic.Median:
                        this.nodeWeights[index] = ComputeMedianWeight(node, layerCount, false, previousCount, nodePosition);
                        break;
                    case (sbyte) WeightHeuristic.Barycenter:
                        this.nodeWeights[index] = ComputeBarycenterWeight(node, layerCount, false, previousCount, nodePosition);
                        break;
                }
                // The small term keeps equal weights in their current order; position 3 with a
                // 5-node layer above adds 3/1000 = 0.003.
                this.nodeWeights[index] += nodePosition[index] / (float)(previousCount * 200);
                if (laneOfNode != null)
                {
                    var lane = this.laneOfNode[index];
                    // Lane-less nodes are stretched across the lanes by 2·(maxLane + 1); lane
                    // nodes shift by (lane + 1)·2·(previousCount + 1), e.g. +20 for lane 1 with 4
                    // nodes above.
                    if (lane < 0)
                        this.nodeWeights[index] = 2 * this.nodeWeights[index] * (this.maxLanePerLayer[layerIndex] + 1);
                    else
                        this.nodeWeights[index] += (lane + 1) * ((previousCount + 1) * 2);
                }
                if (maxWeight < this.nodeWeights[index])
                    maxWeight = this.nodeWeights[index];
            }
            // With constraints, weights are divided by the largest weight (at least 1) and mapped
            // into each node's band; weight 3 of a maximum 6 with start 10 and range 4 gives 12.
            if (nodeOrdering != null)
            {
                for (var listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
                {
                    var index = ((zaldaNia.Algorithms.Node)listCell.Info).Index;
                    this.nodeWeights[index] = this.nodeWeights[index] / maxWeight * this.constraintOrderRange[index] + this.constraintOrderStart[index];
                }
            }
            if (groupHierarchy.IsGroupingEnabled())
                groupHierarchy.SortLayerNodesInto(layer, layerIndex, this.nodeWeights, nodePosition, true, tmpGroup2Slds);
            else
                this.SortLayer(layer, nodePosition, nodeWeightComparer);
            if (recursiveEdgeStage != null)
                recursiveEdgeStage.SortLayerNodes(layer, nodePosition, layoutDataProvider);
            if (busSupport != null)
                busSupport.OrderLayerNodes(layer, nodePosition, layerIndex);
            if (transposition)
            {
                if (!groupHierarchy.IsGroupingEnabled() || groupTransposition)
                {
                    // In-edges are sorted by side for the in-edge-only transposition, and
                    // afterwards the out-edges of the layer above are re-sorted by port, since
                    // nodes of this layer may have moved.
                    SortLayerEdges(layer, inEdgeSideComparer, null);
                    TransposeLayer(layer, true, false, nodePosition);
                    SortLayerEdges(previousLayer, null, outEdgePortComparer);
                }
            }
        }

        /// <summary>
        /// Mirror for a layer above the start layer: weights come from out-edge neighbours in the
        /// layer below, transposition uses only out-edges, and the in-edges of the layer below are
        /// re-sorted by port afterwards.
        /// </summary>
        internal virtual void DoBottomUpPass(zaldaNia.Algorithms.YList[] layers, int layerIndex, int[] nodePosition, ILayoutDataProvider layoutDataProvider, System.Collections.Generic.IDictionary<object, object> tmpGroup2Slds)
        {
            var nextLayer = layers[layerIndex + 1];
            var layer = layers[layerIndex];
            var nextCount = nextLayer.Count;
            var layerCount = layer.Count;
            var maxWeight = 1f;
            for (var listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
            {
                var node = (zaldaNia.Algorithms.Node)listCell.Info;
                var index = node.Index;
                switch (this.weightHeuristic)
                {
                    case (sbyte) WeightHeuristic.Median:
                        this.nodeWeights[index] = this.ComputeMedianWeight(node, layerCount, true, nextCount, nodePosition);
                        break;
                    case (sbyte) WeightHeuristic.Barycenter:
                        this.nodeWeights[index] = this.ComputeBarycenterWeight(node, layerCount, true, nextCount, nodePosition);
                        break;
                }
                this.nodeWeights[index] += nodePosition[index] / (float)(nextCount * 200);
                if (this.laneOfNode != null)
                {
                    var lane = this.laneOfNode[index];
                    if (lane < 0)
                        this.nodeWeights[index] = 2 * this.nodeWeights[index] * (this.maxLanePerLayer[layerIndex] + 1);
                    else
                        this.nodeWeights[index] += (lane + 1) * ((nextCount + 1) * 2);
                }
                if (maxWeight < this.nodeWeights[index])
                    maxWeight = this.nodeWeights[index];
            }
            if (nodeOrdering != null)
            {
                for (var listCell = layer.FirstCell; listCell != null; listCell = listCell.Succ())
                {
                    var index = ((zaldaNia.Algorithms.Node)listCell.Info).Index;
                    this.nodeWeights[index] = this.nodeWeights[index] / maxWeight * this.constraintOrderRange[index] + this.constraintOrderStart[index];
                }
            }
            if (groupHierarchy.IsGroupingEnabled())
                groupHierarchy.SortLayerNodesInto(layer, layerIndex, this.nodeWeights, nodePosition, false, tmpGroup2Slds);
            else
                this.SortLayer(layer, nodePosition, nodeWeightComparer);
            if (recursiveEdgeStage != null)
                recursiveEdgeStage.SortLayerNodes(layer, nodePosition, layoutDataProvider);
            if (busSupport != null)
                busSupport.OrderLayerNodes(layer, nodePosition, layerIndex);
            if (transposition)
            {
                if (!groupHierarchy.IsGroupingEnabled() || groupTransposition)
                {
                    SortLayerEdges(layer, null, outEdgeSideComparer);
                    TransposeLayer(layer, false, true, nodePosition);
                    SortLayerEdges(nextLayer, inEdgePortComparer, null);
                }
            }
        }

        /// <summary>
        /// Median of neighbour positions on one side, where each entry is shifted by +0.3 for side
        /// 1, -0.3 for side -1 and 0.01 per rank. A node with no neighbours gets its own position
        /// scaled to the neighbour layer, (neighborCount - 1)·position / (layerCount - 1); a 5-node
        /// neighbour layer, a 3-node own layer and position 2 give 4.
        /// </summary>
        private float ComputeMedianWeight(zaldaNia.Algorithms.Node node, int layerCount, bool downward, int neighborCount, int[] positions)
        {
            var count = 0;
            if (downward)
            {
                var edge = node.FirstOutEdge;
                while (edge != null)
                {
                    var index = edge.Target.Index;
                    if (this.nodeLayers[index] < 0)
                    {
                        zaldaNia.Algorithms.Edge partner = edge.NextInEdge == null ? edge.PrevInEdge : edge.NextInEdge;
                        var source = partner.Source;
                        // For a same-layer piece the far node's position in this node's own layer
                        // is used, and its rank is subtracted rather than added.
                        var weight = (float)positions[source.Index];
                        if (sourceSides != null)
                        {
                            int partnerIndex;
                            var side = this.sourceSides[partnerIndex = partner.Index];
                            if (side != -1)
                            {
                                if (side == 1)
                                    weight += 0.3f;
                            }
                            else
                                weight -= 0.3f;
                            weight -= this.sourceRanks[partnerIndex] * 0.01f;
                        }
                        this.weightBuffer[count] = weight;
                    }
                    else
                    {
                        float weight = positions[index];
                        if (targetSides != null)
                        {
                            int edgeIndex;
                            var side = this.targetSides[edgeIndex = edge.Index];
                            if (side != -1)
                            {
                                if (side == 1)
                                    weight += 0.3f;
                            }
                            else
                                weight -= 0.3f;
                            weight += this.targetRanks[edgeIndex] * 0.01f;
                        }
                        this.weightBuffer[count] = weight;
                    }
                    edge = edge.NextOutEdge;
                    ++count;
                }
            }
            else
            {
                var edge = node.FirstInEdge;
                while (edge != null)
                {
                    var index = edge.Source.Index;
                    if (this.nodeLayers[index] < 0)
                    {
                        zaldaNia.Algorithms.Edge partner = edge.NextOutEdge == null ? edge.PrevOutEdge : edge.NextOutEdge;
                        var target = partner.Target;
                        var weight = (float)positions[target.Index];
                        if (targetSides != null)
                        {
                            int partnerIndex;
                            var side = this.targetSides[partnerIndex = partner.Index];
                            if (side != -1)
                            {
                                if (side == 1)
                                    weight += 0.3f;
                            }
                            else
                                weight -= 0.3f;
                            weight -= this.targetRanks[partnerIndex] * 0.01f;
                        }
                        this.weightBuffer[count] = weight;
                    }
                    else
                    {
                        float weight = positions[index];
                        if (this.sourceSides != null)
                        {
                            int edgeIndex;
                            var side = this.sourceSides[edgeIndex = edge.Index];
                            if (side != -1)
                            {
                                if (side == 1)
                                    weight += 0.3f;
                            }
                            else
                                weight -= 0.3f;
                            weight += this.sourceRanks[edgeIndex] * 0.01f;
                        }
                        this.weightBuffer[count] = weight;
                    }
                    edge = edge.NextInEdge;
                    ++count;
                }
            }
            if (count == 0)
                return
                    (neighborCount - 1) * positions[node.Index] / (float)(layerCount - 1);
            ArrayUtilities.SortFloatRange(this.weightBuffer, 0, count);
            var middle = count >> 1;
            // An odd count returns the middle value and two values their mean; for more, the two
            // middle values are interpolated toward the side whose outer half is tighter. [0, 1,
            // 2, 6] gives left spread 1, right spread 4 and (1·4 + 2·1)/5 = 1.2.
            if (count % 2 == 1)
                return this.weightBuffer[middle];
            if (count == 2)
                return (this.weightBuffer[0] + this.weightBuffer[1]) * 0.5f;
            var leftSpread = this.weightBuffer[middle - 1] - this.weightBuffer[0];
            var rightSpread = this.weightBuffer[count - 1] - this.weightBuffer[middle];
            // With no spread on either side the middle values are averaged, which also avoids
            // dividing by zero.
            if (leftSpread == 0.0 && rightSpread == 0.0)
                return (this.weightBuffer[middle - 1] + this.weightBuffer[middle]) * 0.5f;
            return (this.weightBuffer[middle - 1] * rightSpread + this.weightBuffer[middle] * leftSpread) / (leftSpread + rightSpread);
        }

        /// <summary>
        /// Mean of neighbour positions over the degree, with the same side and rank shifts as the
        /// median; dummy edges count in the degree, so each same-layer piece is one term. Such a
        /// piece adds the far node's position scaled to the neighbour layer: a 5-node neighbour
        /// layer, a 3-node own layer and a far node at 1 add 4·1/2 = 2. Degree 0 gives the scaled
        /// own position.
        /// </summary>
        private float ComputeBarycenterWeight(zaldaNia.Algorithms.Node node, int layerCount, bool downward, int neighborCount, int[] positions)
        {
            var weight = 0.0f;
            var degree = downward ? node.OutDegree : node.InDegree;
            if (degree == 0)
                weight = (neighborCount - 1) * positions[node.Index] / (float)(layerCount - 1);
            else
            {
                if (downward)
                {
                    for (var edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                    {
                        var index = edge.Target.Index;
                        if (this.nodeLayers[index] < 0)
                        {
                            zaldaNia.Algorithms.Edge partner = edge.NextInEdge == null ? edge.PrevInEdge : edge.NextInEdge;
                            var source = partner.Source;
                            weight += (neighborCount - 1) * positions[source.Index] / (float)(layerCount - 1);
                            if (sourceSides != null)
                            {
                                int partnerIndex;
                                var side = this.sourceSides[partnerIndex = partner.Index];
                                if (side != -1)
                                {
                                    if (side == 1)
                                        weight += 0.3f;
                                }
                                else
                                    weight -= 0.3f;
                                weight -= this.sourceRanks[partnerIndex] * 0.01f;
                            }
                        }
                        else
                        {
                            weight += positions[index];
                            if (this.targetSides != null)
                            {
                                int edgeIndex;
                                var side = this.targetSides[edgeIndex = edge.Index];
                                if (side != -1)
                                {
                                    if (side == 1)
                                        weight += 0.3f;
                                }
                                else
                                    weight -= 0.3f;
                                weight += this.targetRanks[edgeIndex] * 0.01f;
                            }
                        }
                    }
                }
                else
                {
                    for (var edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
                    {
                        var index = edge.Source.Index;
                        if (this.nodeLayers[index] < 0)
                        {
                            zaldaNia.Algorithms.Edge partner = edge.NextOutEdge == null ? edge.PrevOutEdge : edge.NextOutEdge;
                            var target = partner.Target;
                            weight += (neighborCount - 1) * positions[target.Index] / (float)(layerCount - 1);
                            if (this.targetSides != null)
                            {
                                int partnerIndex;
                                var side = this.targetSides[partnerIndex = partner.Index];
                                if (side != -1)
                                {
                                    if (side == 1)
                                        weight += 0.3f;
                                }
                                else
                                    weight -= 0.3f;
                                weight -= this.targetRanks[partnerIndex] * 0.01f;
                            }
                        }
                        else
                        {
                            weight += positions[index];
                            if (this.sourceSides != null)
                            {
                                int edgeIndex;
                                var side = this.sourceSides[edgeIndex = edge.Index];
                                if (side != -1)
                                {
                                    if (side == 1)
                                        weight += 0.3f;
                                }
                                else
                                    weight -= 0.3f;
                                weight += this.sourceRanks[edgeIndex] * 0.01f;
                            }
                        }
                    }
                }
                weight /= degree;
            }
            return weight;
        }

        /// <summary>
        /// Numbers the layer's nodes 0, 1, 2 … in list order.
        /// </summary>
        private void AssignPositions(zaldaNia.Algorithms.YList layer, int[] positions)
        {
            var position = 0;
            ListCell listCell = layer.FirstCell;
            while (listCell != null)
            {
                positions[((zaldaNia.Algorithms.Node)listCell.Info).Index] = position++;
                listCell = listCell.Succ();
            }
        }

        /// <summary>
        /// Copies the whole source array; the target must be at least as long.
        /// </summary>
        private void CopyPositions(int[] source, int[] target)
        {
            Array.Copy(source, 0, target, 0, source.Length);
        }

        /// <summary>
        /// Copies saved positions into nodePositions and reorders each layer's cells to match.
        /// </summary>
        private void RestorePositions(int[] positions)
        {
            this.CopyPositions(positions, nodePositions);
            for (int index = 0; index < this.layers.Length; ++index)
                this.ApplyPositions(this.layers[index], this.nodePositions);
        }

        /// <summary>
        /// Places each node in nodeBuffer at its saved position and writes them back in that order;
        /// a layer's positions must be 0..Count-1 with each value once, or nodes overwrite each
        /// other.
        /// </summary>
        private void ApplyPositions(zaldaNia.Algorithms.YList layer, int[] positions)
        {
            ListCell listCell = layer.FirstCell;
            while (listCell != null)
            {
                var node = (zaldaNia.Algorithms.Node)listCell.Info;
                this.nodeBuffer[positions[node.Index]] = node;
                listCell = listCell.Succ();
            }
            var position = 0;
            listCell = layer.FirstCell;
            while (listCell != null)
            {
                listCell.Info = nodeBuffer[position];
                listCell = listCell.Succ();
                ++position;
            }
        }

        /// <summary>
        /// Copies the layer's nodes into nodeBuffer, sorts that range with the comparer, writes
        /// them back into the same cells and renumbers positions from 0.
        /// </summary>
        private void SortLayer(zaldaNia.Algorithms.YList layer, int[] positions, System.Collections.Generic.IComparer<object> comparer)
        {
            var index = 0;
            ListCell listCell = layer.FirstCell;
            while (listCell != null)
            {
                this.nodeBuffer[index] = (zaldaNia.Algorithms.Node)listCell.Info;
                listCell = listCell.Succ();
                ++index;
            }
            ArrayUtilities.SortArrayRange(this.nodeBuffer, 0, layer.Count, comparer);
            index = 0;
            listCell = layer.FirstCell;
            while (listCell != null)
            {
                var node = this.nodeBuffer[index];
                listCell.Info = node;
                positions[node.Index] = index;
                listCell = listCell.Succ();
                ++index;
            }
        }
        /// <summary>
        /// Orders edges by their source's weight truncated to int, so weights 3.7 and 3.2 compare
        /// equal.
        /// </summary>
        private sealed class SourceWeightEdgeComparer : System.Collections.Generic.IComparer<object>
        {
            private readonly DefaultLayerSequencer sequencer;
            public SourceWeightEdgeComparer(DefaultLayerSequencer sequencer)
            {
                this.sequencer = sequencer;
            }
            public int Compare(object edge1, object edge2)
            {
                return zaldaNia.Algorithms.Util.Comparers.CompareInts(LangSupport.TruncateToInt(this.sequencer.nodeWeights[((Edge)edge1).Source.Index]), LangSupport.TruncateToInt(this.sequencer.nodeWeights[((Edge)edge2).Source.Index]));
            }
        }

        /// <summary>
        /// Same ordering by the target's truncated weight.
        /// </summary>
        private sealed class TargetWeightEdgeComparer : System.Collections.Generic.IComparer<object>
        {
            private readonly DefaultLayerSequencer sequencer;
            public TargetWeightEdgeComparer(DefaultLayerSequencer sequencer)
            {
                this.sequencer = sequencer;
            }
            public int Compare(object edge1, object edge2)
            {
                return zaldaNia.Algorithms.Util.Comparers.CompareInts(LangSupport.TruncateToInt(this.sequencer.nodeWeights[((Edge)edge1).Target.Index]), LangSupport.TruncateToInt(this.sequencer.nodeWeights[((Edge)edge2).Target.Index]));
            }
        }

        /// <summary>
        /// Compares the second node's rank with the first's, giving descending rank order.
        /// </summary>
        private sealed class ReverseNodeRankComparer : System.Collections.Generic.IComparer<object>
        {
            private readonly int[] ranks;
            public ReverseNodeRankComparer(int[] ranks)
            {
                this.ranks = ranks;
            }

            public int Compare(object edge1, object edge2)
            {
                var first = (zaldaNia.Algorithms.Node)edge1;
                var second = (zaldaNia.Algorithms.Node)edge2;
                return zaldaNia.Algorithms.Util.Comparers.CompareInts(ranks[second.Index], ranks[first.Index]);
            }
        }
        /// <summary>
        /// DFS whose pre-visit moves the visited node's cell to the end of its layer; nodes with
        /// layer number 0 are not moved.
        /// </summary>
        private sealed class LayerMoveDfs : Dfs
        {
            private readonly ListCell[] cells;
            private readonly int[] layerNumbers;
            private readonly YList[] layers;
            public LayerMoveDfs(ListCell[] cells, int[] layerNumbers, YList[] layers)
            {
                this.cells = cells;
                this.layerNumbers = layerNumbers;
                this.layers = layers;
            }
            protected override void PreVisit(zaldaNia.Algorithms.Node node, int dfsNum)
            {
                ListCell listCell = this.cells[node.Index];
                var index = this.layerNumbers[node.Index] - 1;
                if (index < 0)
                    return;
                var layer = this.layers[index];
                layer.RemoveCell(listCell);
                layer.AddLastCell(listCell);
            }
        }

        /// <summary>
        /// Compares nodes by ascending weight in the shared array, so new values in nodeWeights
        /// take effect on the next sort without a new comparer.
        /// </summary>
        private sealed class NodeWeightComparer : System.Collections.Generic.IComparer<object>
        {
            internal readonly float[] weights;
            internal NodeWeightComparer(float[] weights)
            {
                this.weights = weights;
            }

            public int Compare(object edge1, object edge2)
            {
                return zaldaNia.Algorithms.Util.Comparers.Compare(weights[((zaldaNia.Algorithms.Node)edge1).Index], weights[((zaldaNia.Algorithms.Node)edge2).Index]);
            }
        }
    }
}
