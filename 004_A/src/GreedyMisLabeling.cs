/*
 * Picks a set of label candidates from a conflict graph by greedy selection. ComputeMis chooses
 * between two paths using the labeling's OptimizationStrategy. With a strategy set, per-node
 * profits from GetProfit feed a priority queue that always takes the highest current profit and
 * then lowers each neighbour's profit by edge overlap times the overlap weight. With no strategy,
 * the nodes are sorted once by ProfitComparer and each pick blocks all of its neighbours. Both
 * paths keep at most one node per id from nodesToID, which indexes the candidates array, and both
 * run the layout graph's abort check once per visited node.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Labeling;

#pragma warning disable 1591
internal class GreedyMisLabeling : MISLabelingBase
{
    /// <summary>
    /// Profit floor: a neighbour whose penalized profit falls below it leaves the queue.
    /// ProfitQueue also subtracts profits from it, so the highest profit gets the smallest key.
    /// </summary>
    private const double MinPriority = -100.0;

    public GreedyMisLabeling()
    {
    }

    /// <summary>
    /// Neighbours of a picked node are not excluded outright, so the result may hold adjacent
    /// nodes. They are pushed down the queue instead, and are dropped only once their profit passes
    /// the floor. Penalties from several picks add up, because SetPriority writes each new profit
    /// back into profitMap.
    /// </summary>
    private static NodeList ComputeOverlapAwareMis(CandidateProviderBase[] candidates, Graph graph, LayoutGraph layoutGraph, INodeMap nodeToId, IEdgeMap overlapMap, INodeMap profitMap, double overlapWeight)
    {
        NodeList result = new NodeList();
        bool[] taken = new bool[candidates.Length];
        INodeQueue queue = new ProfitQueue(graph, profitMap);
        queue.SetNodes(new NodeList(graph.GetNodeCursor()));
        // Indexed by node index, not by candidate id; marks nodes already popped or dropped so
        // they are never reprioritized or removed again.
        bool[] handled = new bool[graph.NodeCount];
        AbortHandler abortHandler = AbortHandler.GetFromGraph(layoutGraph);
        while (!queue.IsEmpty())
        {
            Node node = queue.FirstNode();
            abortHandler.Check();
            // A node whose candidate id was already chosen is skipped but still counts as handled
            // below.
            if (!taken[nodeToId.GetInt(node)])
            {
                result.Add(node);
                taken[nodeToId.GetInt(node)] = true;
                IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    Node neighbor = edge.Opposite(node);
                    if (!handled[neighbor.Index] && !taken[nodeToId.GetInt(neighbor)])
                    {
                        // Example: profit 0.5, overlap 2, weight 10 gives -19.5, which stays
                        // queued with key -80.5. Overlap 20 gives -199.5, which is below -100, so
                        // the node is removed.
                        double profit = profitMap.GetDouble(neighbor) - overlapMap.GetDouble(edge) * overlapWeight;
                        if (profit < MinPriority)
                        {
                            queue.RemoveNode(neighbor);
                            handled[neighbor.Index] = true;
                        }
                        else
                        {
                            queue.SetPriority(neighbor, profit);
                        }
                    }

                    edgeCursor.Next();
                }
            }

            handled[node.Index] = true;
        }

        return result;
    }

    internal override NodeList SolveMIS(CandidateProviderBase[] labels)
    {
        return ComputeMis(labels, this);
    }

    /// <summary>
    /// The optimizing path builds a fresh profit map here, while the sorted path takes whatever
    /// AssignProfit returns.
    /// </summary>
    internal static NodeList ComputeMis(CandidateProviderBase[] candidates, MISLabelingBase labeling)
    {
        if (labeling.OptimizationStrategy != OptimizationStrategy.None)
        {
            INodeMap profitMap = labeling.conflictGraph.CreateNodeMap();
            INodeCursor nodeCursor = labeling.conflictGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                LabelCandidate candidate = (LabelCandidate) labeling.nodesToBoxes.Get(nodeCursor.Node);
                profitMap.SetDouble(nodeCursor.Node, labeling.GetProfit(candidate));
                nodeCursor.Next();
            }

            NodeList result = ComputeOverlapAwareMis(candidates, labeling.conflictGraph, labeling.graph, labeling.nodesToID, labeling.overlapEdgeMap, profitMap, labeling.GetLabelOverlapWeight());
            // Disposed only after the greedy pass, which both reads this map and overwrites it
            // with penalized profits.
            labeling.conflictGraph.DisposeNodeMap(profitMap);
            return result;
        }

        return ComputeSortedMis(labeling.conflictGraph, labeling.graph, labeling.nodesToID, candidates, labeling.AssignProfit());
    }

    /// <summary>
    /// A single pass in comparer order; every pick blocks all of its neighbours, so no two chosen
    /// nodes share a conflict edge.
    /// </summary>
    private static NodeList ComputeSortedMis(Graph graph, LayoutGraph layoutGraph, INodeMap nodeToId, CandidateProviderBase[] candidates, INodeMap profitMap)
    {
        AbortHandler abortHandler = AbortHandler.GetFromGraph(layoutGraph);
        NodeList sortedNodes = new NodeList(graph.GetNodeCursor());
        sortedNodes.Sort(new GreedyMisLabeling.ProfitComparer(candidates, nodeToId, profitMap));
        NodeList result = new NodeList();
        bool[] taken = new bool[candidates.Length];
        bool[] blocked = new bool[graph.NodeCount];
        INodeCursor nodeCursor = sortedNodes.Nodes();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            abortHandler.Check();
            if (!blocked[node.Index] && !taken[nodeToId.GetInt(node)])
            {
                result.Add(node);
                taken[nodeToId.GetInt(node)] = true;
                INodeCursor neighborCursor = node.GetNeighborCursor();
                while (neighborCursor.Ok)
                {
                    blocked[neighborCursor.Node.Index] = true;
                    neighborCursor.Next();
                }
            }

            nodeCursor.Next();
        }

        return result;
    }

    /// <summary>
    /// Orders nodes so that those whose candidate provider is enabled come first. Among disabled
    /// ones, higher profit comes first.
    /// </summary>
    internal sealed class ProfitComparer : IComparer<object>
    {
        private readonly CandidateProviderBase[] candidates;
        private readonly INodeMap nodeToId;
        private readonly INodeMap profitMap;

        internal ProfitComparer(CandidateProviderBase[] candidates, INodeMap nodeToId, INodeMap profitMap)
        {
            this.candidates = candidates;
            this.nodeToId = nodeToId;
            this.profitMap = profitMap;
        }

        public int Compare(object edge1, object edge2)
        {
            Node node = (Node) edge1;
            Node node2 = (Node) edge2;
            bool enabled = candidates[nodeToId.GetInt(node)].IsEnabled();
            bool enabled2 = candidates[nodeToId.GetInt(node2)].IsEnabled();
            // Two enabled nodes compare equal, so their profits are not consulted and their
            // relative order is left to the sort.
            if (enabled && enabled2)
            {
                return 0;
            }

            if (enabled)
            {
                return -1;
            }

            if (enabled2)
            {
                return 1;
            }

            // Lower profit sorts later; e.g. profits 0.3 vs 0.7 return 1, putting the 0.7 node
            // first.
            if (profitMap.GetDouble(node) < profitMap.GetDouble(node2))
            {
                return 1;
            }

            if (profitMap.GetDouble(node2) < profitMap.GetDouble(node))
            {
                return -1;
            }

            return 0;
        }

        public override bool Equals(object other)
        {
            // Equality rests on the reference of the candidates array, which matches GetHashCode.
            return this == other || other is GreedyMisLabeling.ProfitComparer && candidates == ((GreedyMisLabeling.ProfitComparer) other).candidates;
        }

        public override int GetHashCode()
        {
            if (candidates == null)
            {
                return 0;
            }

            return candidates.GetHashCode();
        }
    }

    /// <summary>
    /// Adapts DistancePriorityQueue to INodeQueue by keying each node with MinPriority minus
    /// profit, so RemoveMin yields the most profitable node.
    /// </summary>
    internal sealed class ProfitQueue : INodeQueue
    {
        private readonly INodeMap profitMap;
        private readonly DistancePriorityQueue queue;

        public ProfitQueue(Graph graph, INodeMap profitMap)
        {
            this.profitMap = profitMap;
            queue = new DistancePriorityQueue(graph);
        }

        public void SetNodes(NodeList nodes)
        {
            INodeCursor nodeCursor = nodes.Nodes();
            while (nodeCursor.Ok)
            {
                AddNode(nodeCursor.Node);
                nodeCursor.Next();
            }
        }

        public void AddNode(Node node)
        {
            // Example: profits 0.8 and 0.2 get keys -100.8 and -100.2, so the 0.8 node comes out
            // first.
            queue.Add(node, MinPriority - profitMap.GetDouble(node));
        }

        public void RemoveNode(Node node)
        {
            queue.Remove(node);
        }

        public bool IsEmpty()
        {
            return queue.IsEmpty();
        }

        public Node FirstNode()
        {
            return queue.RemoveMin();
        }

        public void SetPriority(Node node, double profit)
        {
            // Also stores the profit in the shared map, which later penalties in
            // ComputeOverlapAwareMis read and build on.
            profitMap.SetDouble(node, profit);
            queue.UpdatePriority(node, MinPriority - profit);
        }
    }
}
#pragma warning restore 1591
