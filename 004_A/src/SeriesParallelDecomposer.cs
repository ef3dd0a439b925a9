/*
 * Tests whether a directed graph reduces to a single edge through repeated series and parallel
 * contractions, and can record each contraction as nodes of a separate decomposition graph tagged
 * with NodeRelation values. Decompose and DecomposeInto are the entry points. DecomposeInto runs
 * either one flat pass or a grouped pass that calls DecomposeFlat once per group, with only that
 * group's leaves and dummy nodes visible. DecomposeFlat takes a topological order, fills
 * predecessor and successor arrays through InitializeNeighbors, then takes degree-two nodes from a
 * stack or from span buckets and contracts them. When a decomposition graph is given, every
 * contraction goes through AddDecompositionNodes, and a dictionary keyed by NodePairKey, shared by
 * all passes of one call, links later contractions to the nodes already recorded for the same node
 * pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Comparers = zaldaNia.Algorithms.Util.Comparers;
using Edge = zaldaNia.Algorithms.Edge;
using Maps = zaldaNia.Algorithms.Util.Maps;
using Node = zaldaNia.Algorithms.Node;
using NodeList = zaldaNia.Algorithms.NodeList;
using NodeOrders = zaldaNia.Algorithms.NodeOrders;
using YList = zaldaNia.Algorithms.YList;

internal class SeriesParallelDecomposer
{
    /// <summary>
    /// Key of the node map that DecomposeInto attaches to the decomposition graph;
    /// AddDecompositionNodes stores one NodeRelation per decomposition node under it.
    /// </summary>
    internal static readonly zaldaNia.Algorithms.NodeDpKey<NodeRelation> DecompositionNodesKey = new zaldaNia.Algorithms.NodeDpKey<NodeRelation>(typeof(SeriesParallelDecomposer), "DecompositionNodesDpKey");

    /// <summary>
    /// Runs the check without building a decomposition. DecomposeGrouped expands groups and never
    /// reverts them itself, so Revert and Reset on the expander created here must follow whether
    /// the result is true or false.
    /// </summary>
    public static bool Decompose(zaldaNia.Algorithms.Graph graph)
    {
        GroupNodeExpander expander = new GroupNodeExpander(graph, null);
        bool flag = DecomposeInto(graph, null, expander);
        expander.Revert(graph);
        expander.Reset();
        return flag;
    }

    /// <summary>
    /// A non-null decomposition is cleared and given a fresh node map before any work. The grouped
    /// path is taken only when an expander is supplied and the graph's grouping is not flat, so a
    /// null expander always selects the flat path.
    /// </summary>
    public static bool DecomposeInto(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Graph decomposition, GroupNodeExpander expander)
    {
        bool flag;
        if (flag = decomposition != null)
        {
            decomposition.Clear();
            decomposition.AddDataProvider(DecompositionNodesKey, Maps.CreateHashedNodeMap());
        }
        // Maps each NodePairKey to the latest decomposition node recorded for that node pair; it
        // is shared across every group processed in this call.
        IDictionary<object, object> dictionary = new HashMap();
        if ((expander != null) && !zaldaNia.Layout.Grouping.GroupingSupport.IsFlat(graph))
        {
            return DecomposeGrouped(graph, decomposition, flag, dictionary, expander);
        }
        return DecomposeFlat(graph, decomposition, dictionary, flag);
    }

    private static bool DecomposeGrouped(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Graph decomposition, bool buildDecomposition, IDictionary<object, object> pairNodes, GroupNodeExpander expander)
    {
        zaldaNia.Layout.Grouping.GroupingSupport support = expander.GetGrouping();
        // The root is appended last, so it is processed after every group node returned by
        // GetGroupNodesInOrder.
        NodeList cluster_nodes = GroupNodeExpander.GetGroupNodesInOrder(support);
        cluster_nodes.Add(support.Root);
        expander.ExpandGroups(graph, support, cluster_nodes);
        zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        // Starting from an all-hidden graph, each iteration makes visible only one group's leaf
        // children and dummy nodes, so DecomposeFlat sees one group at a time.
        hider.HideAll();
        zaldaNia.Algorithms.INodeCursor nodes = cluster_nodes.Nodes();
        while (nodes.Ok)
        {
            Node node = nodes.Node;
            NodeList list = expander.GetLeafChildren(node, support);
            hider.UnhideNodes(list, true);
            NodeList dummies = expander.GetDummyNodes(node);
            if (dummies != null)
            {
                hider.UnhideNodes(dummies, true);
                // With exactly two dummy nodes, the edge from the first to the last is hidden so
                // it takes no part in this group's reduction.
                if (dummies.Count == 2)
                {
                    hider.Hide(dummies.FirstNode().GetEdgeTo(dummies.LastNode()));
                }
            }
            // An empty group is skipped. On the first failing group the graph is fully unhidden
            // and the partial decomposition is discarded before returning false; the expanded
            // groups stay expanded for the caller to revert.
            if (!graph.Empty && !DecomposeFlat(graph, decomposition, pairNodes, buildDecomposition))
            {
                hider.UnhideAll();
                if (buildDecomposition)
                {
                    decomposition.Clear();
                }
                return false;
            }
            // Hiding this group's nodes again restores the all-hidden state before the next group.
            hider.Hide(list);
            if (dummies != null)
            {
                hider.Hide(dummies);
            }
            nodes.Next();
        }
        hider.UnhideAll();
        return true;
    }

    /// <summary>
    /// Returns false for a cyclic graph, for zero or several sources, when neighbor setup rejects
    /// the graph, in either failing contraction case, or when reduction stops with the wrong
    /// residue. All arrays are indexed by topological position, read through orderMap.
    /// </summary>
    private static bool DecomposeFlat(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Graph decomposition, IDictionary<object, object> pairNodes, bool buildDecomposition)
    {
        int nodeCount = graph.NodeCount;
        int[] topologicalOrder = new int[nodeCount];
        if (!NodeOrders.Topological(graph, topologicalOrder))
        {
            return false;
        }
        zaldaNia.Algorithms.INodeMap orderMap = Maps.CreateHashedNodeMap();
        NodeOrders.ToNodeMap(graph, topologicalOrder, orderMap);
        Node source = FindSourceNode(graph);
        // predecessors[i] and successors[i] hold the current neighbors of node i in the reduced
        // structure, and degrees[i] holds its remaining degree; contractions rewrite these arrays
        // and never edit the graph.
        Node[] predecessors = new Node[nodeCount];
        Node[] successors = new Node[nodeCount];
        int[] degrees = new int[nodeCount];
        if ((source != null) && InitializeNeighbors(source, predecessors, successors, degrees, orderMap))
        {
            // list is a LIFO stack of ready nodes. queued lets a node onto it at most once per
            // run, because nothing is removed from queued. buckets[s] holds nodes whose successor
            // and predecessor are s apart in topological order; s is at most nodeCount minus one,
            // so nodeCount buckets suffice.
            YList list = new YList();
            HashSet queued = new HashSet();
            YList[] buckets = new YList[nodeCount];
            int nodesLeft = nodeCount;
            int level = 0;
            zaldaNia.Algorithms.IEdgeCursor edges = graph.GetEdgeCursor();
            while (edges.Ok)
            {
                Edge edge = edges.Edge;
                Node edgeSource = edge.Source;
                Node edgeTarget = edge.Target;
                int sourceIndex = GetOrder(orderMap, edgeSource);
                // Seeds the work lists with nodes that have one in-edge and one out-edge. A node
                // recorded as its target's predecessor goes straight to the stack. Otherwise, if
                // its target is its recorded successor, it is filed by span: a predecessor at
                // index 2 and a successor at index 7 put it in bucket 5.
                if ((edgeSource.InDegree == 1) && (edgeSource.OutDegree == 1))
                {
                    if (edgeSource == predecessors[GetOrder(orderMap, edgeTarget)])
                    {
                        if (queued.TryAdd(edgeSource))
                        {
                            list.Push(edgeSource);
                        }
                    }
                    else if (successors[sourceIndex] == edgeTarget)
                    {
                        int span = GetOrder(orderMap, successors[sourceIndex]) - GetOrder(orderMap, predecessors[sourceIndex]);
                        if (buckets[span] == null)
                        {
                            buckets[span] = new YList();
                        }
                        buckets[span].Push(edgeSource);
                    }
                }
                edges.Next();
            }
            // Stack entries come first; when the stack is empty, the lowest non-empty bucket is
            // searched. level only grows, and the loop ends once the stack is empty and level
            // reaches nodeCount.
            while (!list.IsEmpty() || level < nodeCount)
            {
                Node node = null;
                if (!list.IsEmpty())
                {
                    node = (Node) list.Pop();
                }
                else
                {
                    while (node == null && level < nodeCount)
                    {
                        if ((buckets[level] != null) && !buckets[level].IsEmpty())
                        {
                            while (!buckets[level].IsEmpty())
                            {
                                // Bucket entries can be stale. A candidate is taken only if its
                                // Graph is non-null and its current span still equals this level;
                                // otherwise it is dropped. Taking one leaves level unchanged, so
                                // the same bucket is tried again next time.
                                Node candidate = (Node) buckets[level].Pop();
                                if ((candidate.Graph != null) && ((GetOrder(orderMap, successors[GetOrder(orderMap, candidate)]) - GetOrder(orderMap, predecessors[GetOrder(orderMap, candidate)])) == level))
                                {
                                    node = candidate;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            level++;
                        }
                    }
                }
                // Reached when the bucket search ran out, after which the loop condition ends the
                // run.
                if (node == null)
                {
                    continue;
                }
                int index = GetOrder(orderMap, node);
                Node first = predecessors[index];
                Node last = successors[index];
                int firstIndex = GetOrder(orderMap, first);
                int lastIndex = GetOrder(orderMap, last);
                // parallel holds when first and last are already linked directly in the arrays, as
                // last's predecessor or as first's successor, so contracting node would make a
                // second first-to-last link.
                bool parallel = first == predecessors[lastIndex] || last == successors[firstIndex];
                // Series case where node is last's recorded predecessor: last now hangs directly
                // off first.
                if (!parallel && (node == predecessors[lastIndex]))
                {
                    predecessors[lastIndex] = first;
                    nodesLeft--;
                    if (buildDecomposition)
                    {
                        AddDecompositionNodes(decomposition, node, first, last, false, pairNodes);
                    }
                }
                else if (!parallel && (node != predecessors[lastIndex]))
                {
                    // Here node is not last's predecessor, so first's successor is rewritten
                    // instead. This is allowed only while first is still the recorded predecessor
                    // of its own current successor.
                    if (first != predecessors[GetOrder(orderMap, successors[firstIndex])])
                    {
                        if (buildDecomposition)
                        {
                            decomposition.Clear();
                        }
                        return false;
                    }
                    successors[firstIndex] = last;
                    nodesLeft--;
                    if (buildDecomposition)
                    {
                        AddDecompositionNodes(decomposition, node, first, last, false, pairNodes);
                    }
                }
                else if (parallel && (node != predecessors[lastIndex]))
                {
                    // A parallel contraction merges two first-to-last links into one, so each end
                    // loses one degree.
                    degrees[firstIndex]--;
                    degrees[lastIndex]--;
                    nodesLeft--;
                    if (buildDecomposition)
                    {
                        AddDecompositionNodes(decomposition, node, first, last, true, pairNodes);
                    }
                }
                else if (parallel && (node == predecessors[lastIndex]))
                {
                    if (buildDecomposition)
                    {
                        decomposition.Clear();
                    }
                    return false;
                }
                // Whatever case ran, first must no longer point at the removed node.
                if (successors[firstIndex] == node)
                {
                    successors[firstIndex] = last;
                }
                // After a contraction, first and last may have become degree-two nodes with both
                // neighbors known. They are queued by the same rule as in the seeding scan, so
                // newly reducible nodes are picked up.
                if (((degrees[firstIndex] == 2) && (predecessors[firstIndex] != null)) && (successors[firstIndex] != null))
                {
                    if (first == predecessors[GetOrder(orderMap, successors[firstIndex])])
                    {
                        if (queued.TryAdd(first))
                        {
                            list.Push(first);
                        }
                    }
                    else
                    {
                        int span = GetOrder(orderMap, successors[firstIndex]) - GetOrder(orderMap, predecessors[firstIndex]);
                        if (buckets[span] == null)
                        {
                            buckets[span] = new YList();
                        }
                        buckets[span].Push(first);
                    }
                }
                if ((degrees[lastIndex] == 2) && ((predecessors[lastIndex] != null) && (successors[lastIndex] != null)))
                {
                    if (last == predecessors[GetOrder(orderMap, successors[lastIndex])])
                    {
                        if (queued.TryAdd(last))
                        {
                            list.Push(last);
                        }
                    }
                    else
                    {
                        int span = GetOrder(orderMap, successors[lastIndex]) - GetOrder(orderMap, predecessors[lastIndex]);
                        if (buckets[span] == null)
                        {
                            buckets[span] = new YList();
                        }
                        buckets[span].Push(last);
                    }
                }
            }
            // Success needs exactly two nodes left, with the node last in topological order having
            // the source as its predecessor, meaning one source-to-sink link remains.
            return IsFullyReduced(nodesLeft, source, predecessors);
        }
        if (buildDecomposition)
        {
            decomposition.Clear();
        }
        return false;
    }

    /// <summary>
    /// Depth-first walk from start that fills the neighbor arrays. A successor's predecessor is the
    /// first node that reaches it. successors[index] takes the node's first successor. A later
    /// successor already reached from elsewhere replaces it, but only if the node is the recorded
    /// predecessor of the value being replaced; otherwise the walk returns false. A later, newly
    /// reached successor leaves it unchanged.
    /// </summary>
    private static bool InitializeNeighbors(Node start, Node[] predecessors, Node[] successors, int[] degrees, zaldaNia.Algorithms.INodeMap orderMap)
    {
        YList stack = new YList();
        stack.Add(start);
        while (!stack.IsEmpty())
        {
            Node node = (Node) stack.Pop();
            int index = GetOrder(orderMap, node);
            // Degrees come from the graph here and later change only through parallel
            // contractions.
            degrees[index] = node.Degree;
            // Sorting out-edges by target index makes the successor cursor visit successors in
            // ascending topological order, which the replacement rule below depends on.
            node.SortOutEdges(new EdgeTargetOrderComparer(orderMap));
            zaldaNia.Algorithms.INodeCursor successorCursor = node.GetSuccessorCursor();
            while (successorCursor.Ok)
            {
                Node successor = successorCursor.Node;
                int successorIndex = GetOrder(orderMap, successor);
                degrees[successorIndex] = successor.Degree;
                if (predecessors[successorIndex] == null)
                {
                    predecessors[successorIndex] = node;
                    stack.Add(successor);
                    if (successors[index] == null)
                    {
                        successors[index] = successor;
                    }
                }
                else if (successors[index] == null)
                {
                    successors[index] = successor;
                }
                else
                {
                    if (node != predecessors[GetOrder(orderMap, successors[index])])
                    {
                        return false;
                    }
                    successors[index] = successor;
                }
                successorCursor.Next();
            }
        }
        return true;
    }

    /// <summary>
    /// Topological index of the node, as stored by NodeOrders.ToNodeMap.
    /// </summary>
    private static int GetOrder(zaldaNia.Algorithms.INodeMap orderMap, Node node)
    {
        return orderMap.GetInt(node);
    }

    /// <summary>
    /// Returns the only node with no incoming edges, or null when there is none or more than one;
    /// the scan stops at the second such node.
    /// </summary>
    public static Node FindSourceNode(zaldaNia.Algorithms.Graph graph)
    {
        Node node = null;
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node candidate = nodeCursor.Node;
            if (candidate.InDegree == 0)
            {
                if (node != null)
                {
                    return null;
                }
                node = candidate;
            }
            nodeCursor.Next();
        }
        return node;
    }

    /// <summary>
    /// The array's last slot belongs to the node last in topological order, so the test asks
    /// whether that node now links straight to the source with two nodes counted as left.
    /// </summary>
    private static bool IsFullyReduced(int nodesLeft, Node source, Node[] predecessors)
    {
        return ((nodesLeft == 2) && predecessors[predecessors.Length - 1].Equals(source));
    }

    /// <summary>
    /// Records the contraction of node between first and last. The node stored for the first-last
    /// pair before this call becomes previous; if there is none but the graph has a direct
    /// first-to-last edge, a new kind 0 node stands for that edge. A new kind 1 node gets two
    /// children for the first-node and node-last pairs, reusing recorded nodes or creating kind 0
    /// ones, and becomes the pair's recorded node.
    /// </summary>
    private static void AddDecompositionNodes(zaldaNia.Algorithms.Graph decomposition, Node node, Node first, Node last, bool parallel, IDictionary<object, object> pairNodes)
    {
        zaldaNia.Algorithms.IDataMap graphElementMap = (zaldaNia.Algorithms.IDataMap) decomposition.GetDataProvider(DecompositionNodesKey);
        NodePairKey outerKey = new NodePairKey(first, last);
        Node previous;
        if (pairNodes.ContainsKey(outerKey))
        {
            previous = (Node) pairNodes[outerKey];
        }
        else if (first.GetEdgeTo(last) != null)
        {
            previous = decomposition.CreateNode();
            graphElementMap.Set(previous, new NodeRelation(0, first, last));
        }
        else
        {
            previous = null;
        }
        Node seriesNode = decomposition.CreateNode();
        graphElementMap.Set(seriesNode, new NodeRelation(1, first, last));
        pairNodes[outerKey] = seriesNode;
        NodePairKey firstKey = new NodePairKey(first, node);
        Node firstPart;
        if (!pairNodes.ContainsKey(firstKey))
        {
            firstPart = decomposition.CreateNode();
            graphElementMap.Set(firstPart, new NodeRelation(0, first, node));
        }
        else
        {
            firstPart = (Node) pairNodes[firstKey];
        }
        NodePairKey lastKey = new NodePairKey(node, last);
        Node lastPart;
        if (!pairNodes.ContainsKey(lastKey))
        {
            lastPart = decomposition.CreateNode();
            graphElementMap.Set(lastPart, new NodeRelation(0, node, last));
        }
        else
        {
            lastPart = (Node) pairNodes[lastKey];
        }
        decomposition.CreateEdge(seriesNode, firstPart);
        decomposition.CreateEdge(seriesNode, lastPart);
        // For a parallel contraction the new kind 1 node is combined with previous. If previous
        // already has kind 2, the new node goes under it and previous is restored as the pair's
        // node; otherwise a new kind 2 node parents both and is recorded. The ContainsKey test
        // always succeeds here, since the pair was stored above, so the kind decides.
        if (parallel)
        {
            Node parallelNode;
            if (pairNodes.ContainsKey(outerKey) && ((NodeRelation) graphElementMap.Get(previous)).Kind() == 2)
            {
                parallelNode = (Node) pairNodes[outerKey];
                pairNodes[outerKey] = previous;
                decomposition.CreateEdge(previous, parallelNode);
            }
            else
            {
                parallelNode = decomposition.CreateNode();
                graphElementMap.Set(parallelNode, new NodeRelation(2, first, last));
                pairNodes[outerKey] = parallelNode;
                decomposition.CreateEdge(parallelNode, seriesNode);
                decomposition.CreateEdge(parallelNode, previous);
            }
        }
    }

    /// <summary>
    /// Orders edges by the topological index of their targets, ascending.
    /// </summary>
    private sealed class EdgeTargetOrderComparer : IComparer<object>
    {
        private readonly zaldaNia.Algorithms.INodeMap orderMap;

        public EdgeTargetOrderComparer(zaldaNia.Algorithms.INodeMap orderMap)
        {
            this.orderMap = orderMap;
        }

        public int Compare(object edge1, object edge2)
        {
            Node target1 = ((Edge) edge1).Target;
            Node target2 = ((Edge) edge2).Target;
            return Comparers.CompareInts(orderMap.GetInt(target1), orderMap.GetInt(target2));
        }
    }

    /// <summary>
    /// Ordered pair key, so (a, b) and (b, a) are different keys; either node may be null.
    /// </summary>
    private class NodePairKey
    {
        private readonly Node first;
        private readonly Node second;

        public NodePairKey(Node first, Node second)
        {
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Two keys are equal when they have the same runtime type and each slot is either null in
        /// both or Equals across both.
        /// </summary>
        public override bool Equals(object other)
        {
            if (this == other)
            {
                return true;
            }
            if ((other != null) && (this.GetType() == other.GetType()))
            {
                NodePairKey key = (NodePairKey) other;
                if (this.first != null)
                {
                    if (!this.first.Equals(key.first))
                    {
                        return false;
                    }
                }
                else if (key.first != null)
                {
                    return false;
                }
                if (this.second != null)
                {
                    if (!this.second.Equals(key.second))
                    {
                        return false;
                    }
                }
                else if (key.second != null)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Combines the two hashes as 31 times the first plus the second, with null counting as 0,
        /// which stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int num = (this.first != null) ? this.first.GetHashCode() : 0;
            return ((num * 0x1f) + ((this.second != null) ? this.second.GetHashCode() : 0));
        }
    }
}
