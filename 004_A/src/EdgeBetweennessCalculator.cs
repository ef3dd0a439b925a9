/*
 * Computes a betweenness score for each edge by running a breadth-first search from each source
 * node and counting shortest paths. It then walks the reached nodes back from farthest to nearest
 * and pushes each node's accumulated dependency onto the edges that led to it. The integer mode
 * picks the variant: 1 samples the sources, 2 limits search depth to the maximum path length, 3
 * skips the search and writes pseudo-random values, and any other value runs the full computation.
 * An optional node filter takes part only during CalculateWithNodeFilter. Results are added into
 * the caller's edge map, which is first reset to zero for edges between considered nodes.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class EdgeBetweennessCalculator
{
    // FIELD DECLARATIONS

    private const long RandomSeed = 1234L;

    /// <summary>
    /// Depth limit used only in mode 2. The setter rejects values of 1 or less, and the constructor
    /// sets it to 10.
    /// </summary>
    private int maxPathLength;

    /// <summary>
    /// When set, only nodes whose int value is greater than 0 take part. It is non-null only while
    /// CalculateWithNodeFilter runs.
    /// </summary>
    private INodeMap nodeFilter;

    /// <summary>
    /// Compared only against 1, 2 and 3, so any other value, including the default 0, behaves like
    /// a full, unsampled, unlimited computation.
    /// </summary>
    private int mode;

    /// <summary>
    /// Chooses between the two accumulation formulas in CalculateShortestPathBetweenness.
    /// </summary>
    private bool uniformFlow;

    // CONSTRUCTORS

    internal EdgeBetweennessCalculator()
    {
        SetMode(0);
        SetMaxPathLength(10);
        SetUniformFlow(false);
    }

    // METHOD DECLARATIONS

    /**
     * Assigns pseudo-random values to all edges that connect two of the given
     * nodes.
     */
    private void AssignRandomValues(Graph graph, NodeList nodes, IEdgeMap edgeMap)
    {
        // The fixed seed makes the values the same on every call for the same graph and node
        // order.
        LcgRandom random = new LcgRandom(RandomSeed);
        INodeMap selected = Maps.CreateIndexNodeMap(new bool[graph.N]);
        INodeCursor inodeCursor = nodes.Nodes();
        while (inodeCursor.Ok)
        {
            selected.SetBool(inodeCursor.Node, true);
            inodeCursor.Next();
        }
        // An edge with both ends in the list is reached twice, once as an in-edge of its target
        // and once as an out-edge of its source, so it keeps the second random draw.
        INodeCursor inodeCursor2 = nodes.Nodes();
        while (inodeCursor2.Ok)
        {
            for (Edge edge = inodeCursor2.Node.FirstInEdge;
                 edge != null;
                 edge = edge.NextInEdge)
            {
                if (selected.GetBool(edge.Source))
                {
                    edgeMap.SetDouble(edge, random.NextDouble());
                }
            }
            for (Edge edge2 = inodeCursor2.Node.FirstOutEdge;
                 edge2 != null;
                 edge2 = edge2.NextOutEdge)
            {
                if (selected.GetBool(edge2.Target))
                {
                    edgeMap.SetDouble(edge2, random.NextDouble());
                }
            }
            inodeCursor2.Next();
        }
    }

    /**
         * Calculates betweenness values for the given node and edge set.
         */
    private void CalculateShortestPathBetweenness(Graph graph, NodeList nodes, IEdgeMap edgeMap)
    {
        // Indexed by node.Index and reused across sources. Entries for nodes outside the list stay
        // null, which keeps the search inside the list.
        var array = new NodePathInfo[graph.N];
        InitializeEdgeValues(nodes, edgeMap, 0.0);
        AbortHandler fromGraph = AbortHandler.GetFromGraph(graph);
        INodeCursor inodeCursor = SampleNodes(nodes).Nodes();
        while (inodeCursor.Ok)
        {
            // Gives the graph's abort handler a chance to stop the run once per source.
            fromGraph.Check();
            Node node = inodeCursor.Node;
            if (IsConsidered(node))
            {
                NodeList visitOrder = new NodeList();
                // Resets the per-node state for every node in the list so that counts from the
                // previous source do not leak into this one.
                INodeCursor inodeCursor2 = nodes.Nodes();
                while (inodeCursor2.Ok)
                {
                    Node node2 = inodeCursor2.Node;
                    array[node2.Index] = new NodePathInfo(node2);
                    inodeCursor2.Next();
                }
                NodeList queue = new NodeList();
                queue.Add(node);
                NodePathInfo sourceInfo = array[node.Index];
                // The source has exactly one path to itself at distance 0, which seeds the path
                // counts spread by the search.
                sourceInfo.pathCount = 1.0;
                sourceInfo.distance = 0;
                while (!queue.IsEmpty())
                {
                    Node node3 = queue.PopNode();
                    // Prepending means that popping from visitOrder later yields nodes in reverse
                    // order of reaching them, so each node's dependency is complete before it
                    // flows to its predecessors.
                    visitOrder.AddFirst(node3);
                    NodePathInfo currentInfo = array[node3.Index];
                    // All incident edges are used together with Opposite, so edge direction is
                    // ignored. Each pair is therefore counted once from each end.
                    IEdgeCursor edgeCursor = node3.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        Node node4 = edge.Opposite(node3);
                        if (IsConsidered(node4) && array[node4.Index] != null)
                        {
                            NodePathInfo neighborInfo = array[node4.Index];
                            // A negative distance marks a node not yet reached, because
                            // NodePathInfo starts it at int.MinValue.
                            if (neighborInfo.distance < 0)
                            {
                                neighborInfo.distance = currentInfo.distance + 1;
                                // In mode 2, a node at distance maxPathLength + 1 still gets its
                                // distance but is never queued. It therefore never enters
                                // visitOrder and adds nothing to any edge.
                                if (GetMode() != 2 || neighborInfo.distance <= GetMaxPathLength())
                                {
                                    queue.Add(neighborInfo.GetNode());
                                }
                            }
                            // This also runs right after the first discovery, so every
                            // shortest-path predecessor, including the first, adds its count and
                            // its edge.
                            if (neighborInfo.distance == currentInfo.distance + 1)
                            {
                                neighborInfo.pathCount += currentInfo.pathCount;
                                neighborInfo.predecessorEdges.Add(edge);
                            }
                        }
                        edgeCursor.Next();
                    }
                }
                while (!visitOrder.IsEmpty())
                {
                    Node node5 = visitOrder.PopNode();
                    NodePathInfo targetInfo = array[node5.Index];
                    IEdgeCursor edgeCursor2 = targetInfo.predecessorEdges.Edges();
                    while (edgeCursor2.Ok)
                    {
                        Edge edge2 = edgeCursor2.Edge;
                        NodePathInfo predecessorInfo = array[edge2.Opposite(node5).Index];
                        if (GetUniformFlow())
                        {
                            // In uniform mode, the edge gains the target's dependency plus one,
                            // times the predecessor's path count. For example, a target with
                            // dependency 0 and a predecessor with 2 paths adds 2 to the edge.
                            double num = targetInfo.dependency + 1.0;
                            predecessorInfo.dependency += num;
                            edgeMap.SetDouble(edge2,
                                edgeMap.GetDouble(edge2) + num * predecessorInfo.pathCount);
                        }
                        else
                        {
                            // This splits the target's dependency plus one in proportion to path
                            // counts. For example, a target with 2 paths and two predecessors of 1
                            // path each gives 0.5 to each edge. The zero guard avoids dividing by
                            // zero.
                            double num2 = targetInfo.pathCount > 0.0
                                ? (targetInfo.dependency + 1.0) * predecessorInfo.pathCount
                                   / targetInfo.pathCount
                                : 0.0;
                            predecessorInfo.dependency += num2;
                            edgeMap.SetDouble(edge2, edgeMap.GetDouble(edge2) + num2);
                        }
                        edgeCursor2.Next();
                    }
                }
            }
            inodeCursor.Next();
        }
    }

    /**
         * Checks if a node should be considered for betweenness calculation.
         */
    protected virtual bool IsConsidered(Node node)
    {
        // Without a filter, every node is considered.
        return nodeFilter == null || nodeFilter.GetInt(node) > 0;
    }

    /**
         * Returns a list of nodes that can act as source nodes in a betweenness
         * calculation.
         */
    protected virtual NodeList SampleNodes(NodeList nodes)
    {
        if (GetMode() == 1)
        {
            LcgRandom random = new LcgRandom(RandomSeed);
            NodeList sample = new NodeList();
            var memoryEfficientNodeList =
                new ObjectArrayList(nodes);
            // The sample size is log2(n) × 10, rounded and capped at n. For 1000 nodes this is
            // about 100 sources, while for 8 nodes the value 30 is capped to 8. For a single node,
            // log 0 gives 0 sources and every edge stays 0.
            int num = System.Math.Min(nodes.Count,
                (int)LangSupport.RoundToLong(Math.Log((double)nodes.Count) / Math.Log(2.0) * 10.0));
            for (int i = 0; i < num; i++)
            {
                // The picked slot is overwritten by the removed last element, or simply removed if
                // it was last, so no node is drawn twice.
                int index = random.Next(memoryEfficientNodeList.Count);
                sample.Add(memoryEfficientNodeList[index]);
                if (index == memoryEfficientNodeList.Count - 1)
                {
                    memoryEfficientNodeList.RemoveAt(memoryEfficientNodeList.Count - 1);
                }
                else
                {
                    memoryEfficientNodeList[index] = memoryEfficientNodeList.RemoveAt(memoryEfficientNodeList.Count - 1);
                }
            }
            return sample;
        }
        // In every mode except 1, all listed nodes act as sources.
        return nodes;
    }

    /**
         * Calculates the edge betweenness for the given graph.
         */
    internal virtual void Calculate(Graph graph, IEdgeMap edgeMap)
    {
        this.Calculate(graph, new NodeList(graph.GetNodeCursor()), edgeMap);
    }

    /**
         * Calculates the edge betweenness for the given graph and node list.
         */
    internal virtual void Calculate(Graph graph, NodeList nodes, IEdgeMap edgeMap)
    {
        // With no edges or no nodes, the edge map is left untouched, not even zeroed.
        if (graph.EdgeCount != 0 && !nodes.IsEmpty())
        {
            if (GetMode() == 3)
            {
                // Mode 3 skips the reset and the search entirely, and it uses only list
                // membership, not the node filter.
                this.AssignRandomValues(graph, nodes, edgeMap);
                return;
            }
            this.CalculateShortestPathBetweenness(graph, nodes, edgeMap);
        }
    }

    /**
         * Calculates the edge betweenness for the given graph and node list, using
         * the given <code>INodeMap</code> to determine which nodes are to be
         * considered for the calculation. Only nodes with a value greater than 0 are considered.
         */
    internal virtual void CalculateWithNodeFilter(Graph graph, NodeList nodes, INodeMap filter, IEdgeMap edgeMap)
    {
        if (graph.E != 0 && !nodes.IsEmpty())
        {
            // The filter is cleared right after the call so that later plain Calculate calls
            // consider every node again.
            this.nodeFilter = filter;
            this.Calculate(graph, nodes, edgeMap);
            this.nodeFilter = null;
        }
    }

    /**
         * Sets the calculation mode.
         */
    internal virtual void SetMode(int value)
    {
        this.mode = value;
    }

    /**
         * Returns the calculation mode.
         */
    internal virtual int GetMode()
    {
        return this.mode;
    }

    /**
         * Returns the maximum path length.
         */
    internal virtual int GetMaxPathLength()
    {
        return this.maxPathLength;
    }

    /**
         * Sets the maximum path length.
         */
    internal virtual void SetMaxPathLength(int value)
    {
        if (value <= 1)
        {
            throw new ArgumentException("Maximum path length must be greater than 1.");
        }
        this.maxPathLength = value;
    }

    /**
         * Returns whether every path contributes a uniform flow.
         */
    internal virtual bool GetUniformFlow()
    {
        return this.uniformFlow;
    }

    /**
         * Sets whether every path contributes a uniform flow.
         */
    internal virtual void SetUniformFlow(bool value)
    {
        this.uniformFlow = value;
    }

    /**
         * Sets the given value for all edges between considered nodes.
         */
    protected virtual void InitializeEdgeValues(NodeList nodes, IEdgeMap edgeMap, double value)
    {
        INodeCursor inodeCursor = nodes.Nodes();
        while (inodeCursor.Ok)
        {
            Node node = inodeCursor.Node;
            if (this.IsConsidered(node))
            {
                // Edges from a considered listed node to a considered node outside the list are
                // also reset, even though the search never adds to them.
                for (Edge edge = node.FirstOutEdge;
                     edge != null;
                     edge = edge.NextOutEdge)
                {
                    if (this.IsConsidered(edge.Opposite(node)))
                    {
                        edgeMap.SetDouble(edge, value);
                    }
                }
                for (Edge edge2 = node.FirstInEdge; edge2 != null; edge2 = edge2.NextInEdge)
                {
                    if (this.IsConsidered(edge2.Opposite(node)))
                    {
                        edgeMap.SetDouble(edge2, value);
                    }
                }
            }
            inodeCursor.Next();
        }
    }

    // CLASS DEFINITIONS

    /**
         * A helper node class that is used to store shortest path related data
         * during the calculation.
         */

    private class NodePathInfo
    {
        private readonly Node node;

        // FIELD DECLARATIONS

        internal double dependency;

        /// <summary>
        /// The number of shortest paths from the current source, which can grow very large on dense
        /// graphs.
        /// </summary>
        internal double pathCount;

        /// <summary>
        /// Holds int.MinValue until the search reaches the node, and the hop count from the source
        /// after that.
        /// </summary>
        internal int distance;

        /// <summary>
        /// The edges through which shortest paths from the current source arrive. Dependency flows
        /// back along them during accumulation.
        /// </summary>
        internal readonly EdgeList predecessorEdges;

        // CONSTRUCTORS

        internal NodePathInfo(Node node)
        {
            this.node = node;
            this.dependency = 0.0;
            this.pathCount = 0.0;
            this.distance = int.MinValue;
            this.predecessorEdges = new EdgeList();
        }

        // METHOD DECLARATIONS

        /**
             * Returns the associated node object.
             */
        internal virtual Node GetNode()
        {
            return this.node;
        }
    }
}
