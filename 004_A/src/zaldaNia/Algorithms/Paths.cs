using System;
using System.Collections.Generic;

namespace zaldaNia.Algorithms 
{
    public static class Paths 
    {
        /// <summary>
        /// Returns an edge list containing all edges on one path from <c>startNode</c> to <c>endNode</c>.
        /// </summary>
        /// <param name="graph">The graph instance to find the path</param>
        /// <param name="startNode">The first node of the returned edge list</param>
        /// <param name="endNode">The last node of the returned edge list</param>
        /// <param name="directed">Specifies whether the directed version of the algorithm should be used or not.</param>
        /// <returns>The edge list or an empty list, iff start and end node are not in the same component.</returns>
        public static EdgeList FindPath(Graph graph, Node startNode, Node endNode, bool directed) {
            // Empty unless a path is found, and cleared again if the predecessor chain does not
            // end at startNode.
            EdgeList edgeList = new EdgeList();
            // For each reached node, this map holds the tree edge it was reached by. It is filled
            // by the DFS below.
            INodeMap inodeMap = graph.CreateNodeMap();
            new PredecessorDfs(inodeMap) {
                DirectedMode = directed,
                LookFurtherMode = false
            }.Start(graph, startNode);
            // A null entry means endNode was not reached, and the empty list is returned.
            Edge e = (Edge) inodeMap.Get(endNode);
            if (e != null) 
            {
                // Push prepends, so walking back from endNode yields the edges in start-to-end
                // order.
                edgeList.Push(e);
                Node node = e.Opposite(endNode);
                // The walk ends at the DFS root, which has no predecessor edge.
                while (inodeMap.Get(node) != null) 
                {
                    e = (Edge) inodeMap.Get(node);
                    if (e != null) 
                    {
                        node = e.Opposite(node);
                        edgeList.Push(e);
                    }
                }
                // A chain that ends anywhere other than startNode is not a path between the two
                // nodes, so the result is discarded.
                if (node != startNode) 
                {
                    edgeList.Clear();
                }
            }
            // The temporary map is released before returning. The returned list holds only edges.
            graph.DisposeNodeMap(inodeMap);
            return edgeList;
        }

        /// <summary>
        /// Computes a longest path in a given graph.
        /// </summary>
        public static EdgeList FindLongPath(Graph graph) {
            // One record per node, indexed by node index. It holds the longest and second-longest
            // branch below that node in the undirected DFS tree.
            LongestPathInfo[] infos = new LongestPathInfo[graph.NodeCount];
            for (int index = 0; index < infos.Length; index++) 
            {
                infos[index] = new LongestPathInfo();
            }
            LongPathDfs dfs = new LongPathDfs(infos) {
                DirectedMode = false
            };
            dfs.Start(graph);
            // Starting from -1 ensures that some node is chosen whenever the graph has at least
            // one node. With no nodes, the selected node stays null and line 742 fails.
            int num = -1;
            Node objectIndex = null;
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                LongestPathInfo info = infos[node.Index];
                // The best and second-best branches of a node join through it into one path. Their
                // summed lengths give that path's length, for example 3 + 2 = 5 edges.
                if (info.BestLength + info.SecondBestLength > num) 
                {
                    num = info.BestLength + info.SecondBestLength;
                    objectIndex = node;
                }
            }
            EdgeList edgeList = new EdgeList();
            Node node1 = objectIndex;
            // This walks down the best branch, prepending edges so that they read toward the
            // chosen node.
            Edge edge = infos[node1.Index].BestEdge;
            while (edge != null) 
            {
                edgeList.AddFirst(edge);
                node1 = edge.Opposite(node1);
                edge = infos[node1.Index].BestEdge;
            }
            node1 = objectIndex;
            // The second branch starts with its own edge. Below that, each node's best edge is
            // followed, which is why BestEdge is used inside the loop.
            Edge edge1 = infos[node1.Index].SecondBestEdge;
            while (edge1 != null) 
            {
                edgeList.AddLast(edge1);
                node1 = edge1.Opposite(node1);
                edge1 = infos[node1.Index].BestEdge;
            }
            return edgeList;
        }

        /// <summary>
        /// <para>
        /// Computes for each node of a DAG the maximum distance from <paramref name="startNode"/>.
        /// The nodes are processed in topological order and the result is stored in <paramref name="maxDist"/>.
        /// Nodes are initialized with a distance of -100 and <paramref name="startNode"/> with 0.
        /// </para>
        /// </summary>
        /// <param name="dist">Map that returns the weight for the <see cref="Edge"/> passed as key.</param>
        /// <param name="predicate">Determines whether the edge is allowed to be a part of the path.
        /// In other words iff predicate.getBool(Edge)=true the edge
        /// is considered in the search for the the maximum path.
        /// </param>
        /// <param name="startNode"><see cref="Node"/> from where length of the path is measured.
        /// </param>
        /// <param name="maxDist">Returns the maximum length of the path ending at a specific node.</param>
        /// <exception cref="ArgumentException">if the input graph is not acyclic</exception>
        public static void FindLongestPaths(Graph graph, Node startNode, IEdgeMap dist, INodeMap maxDist, IEdgeMap predicate) {
            // Throws if the graph has a cycle, so no distances are written to maxDist in that
            // case.
            NodeList nodeList = NodeOrders.Topological(graph);
            for (INodeCursor nodeCursor = nodeList.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
                maxDist.SetDouble(nodeCursor.Node, -100);

            maxDist.SetDouble(startNode, 0);
            for (INodeCursor nodeCursor = nodeList.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                // In topological order, every predecessor has already been relaxed, so this
                // distance is final when it is read.
                double distance = maxDist.GetDouble(node);
                for (IEdgeCursor edgeCursor = node.GetOutEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) 
                {
                    Edge edge = edgeCursor.Edge;
                    // Only edges accepted by the predicate and leaving a reached node are relaxed;
                    // a node left at -100 is not reached from startNode.
                    if (distance > -100 && predicate.GetBool(edge) && distance + dist.GetDouble(edge) > maxDist.GetDouble(edge.Target))
                        maxDist.SetDouble(edge.Target, distance + dist.GetDouble(edge));
                }
            }
        }

        /// <summary>
        /// Returns a longest directed path in a given DAG with respect to the given edge lengths.
        /// If no edge lengths are given, each edge has length 1.
        /// Temporary source and sink nodes are added to the graph during the computation and removed afterwards.
        /// </summary>
        /// <exception cref="ArgumentException">if the input graph is not acyclic</exception>
        public static EdgeList FindLongestPath(Graph graph, IDataProvider edgeLength = null) {
            // With no edges, there is no path, and the temporary nodes are never created.
            if (graph.EdgeCount == 0)
                return new EdgeList();

            if (edgeLength == null) 
                edgeLength = new UnitEdgeLength();

            // node is a super source and node1 a super sink. They give every DAG a single start
            // and end so that one pass finds the longest path.
            Node node = graph.CreateNode();
            Node node1 = graph.CreateNode();
            INodeMap indexOfLastEdge = graph.CreateNodeMap();
            INodeMap distMap = graph.CreateNodeMap();
            IEdgeMap egeLen = graph.CreateEdgeMap();
            // The lengths are copied into an edge map so that the zero-length helper edges added
            // below can carry their own values.
            for (IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) 
                egeLen.SetInt(edgeCursor.Edge, edgeLength.GetInt(edgeCursor.Edge));

            // Every distance starts at -1 so that the first relaxation of a node always wins, even
            // through zero-length helper edges.
            distMap.SetInt(node1, -1);
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node2 = nodeCursor.Node;
                // The helper nodes are skipped so that they are not linked to themselves. The
                // super source, with in-degree 0, would otherwise get an edge to itself.
                if (node2 != node && node2 != node1) 
                {
                    distMap.SetInt(node2, -1);
                    if (node2.InDegree == 0) 
                    {
                        Edge edge = graph.CreateEdge(node, node2);
                        egeLen.SetInt(edge, 0);
                    }
                    if (node2.OutDegree == 0) 
                    {
                        Edge edge = graph.CreateEdge(node2, node1);
                        egeLen.SetInt(edge, 0);
                    }
                }
            }
            // The helper edges cannot create a cycle, so this throws only if the input graph
            // itself is cyclic. In that case the helper nodes stay in the graph.
            NodeList nodeList = NodeOrders.Topological(graph);
            while (!nodeList.IsEmpty()) 
            {
                // Nodes are popped in topological order, so each node's distance is final before
                // its out-edges are relaxed.
                Node node2 = nodeList.PopNode();
                int nd = distMap.GetInt(node2);
                for (IEdgeCursor edgeCursor = node2.GetOutEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) 
                {
                    Edge edge = edgeCursor.Edge;
                    Node node3 = edge.Target;
                    int dd = distMap.GetInt(node3);
                    // The strict comparison keeps the first edge found among equal-length
                    // alternatives.
                    if (nd + egeLen.GetInt(edge) > dd) 
                    {
                        distMap.SetInt(node3, nd + egeLen.GetInt(edge));
                        indexOfLastEdge.Set(node3, edge);
                    }
                }
            }
            EdgeList edgeList = new EdgeList();
            // The sink's last edge is a zero-length helper edge. Its source is the last real node
            // of the path.
            var nodeTmp = ((Edge) indexOfLastEdge.Get(node1)).Source;
            while (nodeTmp != node) 
            {
                var edgeTmp = (Edge) indexOfLastEdge.Get(nodeTmp);
                nodeTmp = edgeTmp.Source;
                // The helper edge from the super source is left out, so only original edges are
                // returned.
                if (nodeTmp != node)
                    edgeList.AddFirst(edgeTmp);
            }
            // Removing the helper nodes also removes their helper edges, which leaves the graph as
            // it was before the call.
            graph.RemoveNode(node);
            graph.RemoveNode(node1);
            graph.DisposeNodeMap(distMap);
            graph.DisposeNodeMap(indexOfLastEdge);
            graph.DisposeEdgeMap(egeLen);
            return edgeList;
        }

        /// <summary>
        /// Returns the sequence of nodes visited by the given path of edges.
        /// </summary>
        /// <param name="path">the edges of the path</param>
        /// <returns>the nodes of the path in order</returns>
        public static NodeList ConstructNodePath(EdgeList path) {
            NodeList nodeList = new NodeList();
            if (!path.IsEmpty()) 
            {
                ListCell cell = path.FirstCell;
                Edge edge1 = (Edge) cell.Info;
                // With two or more edges, the first node is the end of edge1 that is not shared
                // with the second edge. This handles paths whose edges point either way.
                if (path.Count > 1) 
                {
                    cell = cell.Succ();
                    Edge edge2 = (Edge) cell.Info;
                    Node node = null;
                    // If the two edges share a source, or edge1's source is edge2's target, the
                    // shared node is edge1's source. The path then starts at edge1's target.
                    if (edge1.Source != edge2.Source) 
                    {
                        if (edge1.Source != edge2.Target) 
                        {
                            nodeList.Add(edge1.Source);
                            nodeList.Add(edge1.Target);
                            node = edge1.Target;
                        }
                        else 
                        {
                            nodeList.Add(edge1.Target);
                            nodeList.Add(edge1.Source);
                            node = edge1.Source;
                        }
                    }
                    else 
                    {
                        nodeList.Add(edge1.Target);
                        nodeList.Add(edge1.Source);
                        node = edge1.Source;
                    }
                    // The loop starts again at the second cell. Each further edge is walked
                    // through its end opposite the current node.
                    while (cell != null) 
                    {
                        edge1 = (Edge) cell.Info;
                        node = edge1.Opposite(node);
                        nodeList.Add(node);
                        cell = cell.Succ();
                    }
                }
                else 
                {
                    // A single edge gives no neighbour to orient by, so its source is taken as the
                    // start.
                    nodeList.Add(edge1.Source);
                    nodeList.Add(edge1.Target);
                }
            }
            return nodeList;
        }

        /// <summary>
        /// Checks if in a DAG exists a directed path from <c>startNode</c> to <c>endNode</c> by flooding the nodes in their
        /// topological arrangement. Only edges for which <c>predicate</c> returns <c>true</c> are followed.
        /// </summary>
        /// <param name="graph">the input graph</param>
        /// <param name="topSort">topological sort order of the graph</param>
        /// <param name="startNode">the source node</param>
        /// <param name="endNode">the sink node</param>
        /// <param name="predicate">edge predicate map</param>
        public static bool FindPath(Graph graph, NodeList topSort, Node startNode, Node endNode, IEdgeMap predicate) {
            INodeMap nodeMap = graph.CreateNodeMap();
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                nodeMap.SetBool(nodeCursor.Node, false);
            }
            nodeMap.SetBool(startNode, true);
            for (INodeCursor nodeCursor = topSort.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                // Nodes after endNode in topological order cannot reach it, so flooding stops
                // there.
                if (node.Equals(endNode)) break;
                // Only nodes that are already reached pass reachability on to their targets along
                // accepted edges.
                if (nodeMap.GetBool(node)) 
                {
                    for (IEdgeCursor edgeCursor = node.GetOutEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) 
                    {
                        if (predicate.GetBool(edgeCursor.Edge)) 
                            nodeMap.SetBool(edgeCursor.Edge.Target, true);
                    }
                }
            }
            bool result = nodeMap.GetBool(endNode);
            graph.DisposeNodeMap(nodeMap);
            return result;
        }

        /// <summary>
        /// Marks all edges that lie on some directed path from <paramref name="startNode"/> to <paramref name="endNode"/>,
        /// i.e. edges whose source can be reached from the start node and whose target leads to the end node.
        /// </summary>
        /// <param name="graph">the graph to analyse</param>
        /// <param name="startNode">the source via which the paths should go</param>
        /// <param name="endNode">the target of the paths</param>
        /// <param name="pathEdges">edge map that receives <c>true</c> for each marked edge and <c>false</c> otherwise</param>
        public static void FindAllPaths(Graph graph, Node startNode, Node endNode, IEdgeMap pathEdges) {
            // Both arrays are indexed by node index. An edge is marked only if both the forward
            // and the backward search cover its ends.
            bool[] lookAtNode = new bool[graph.N];
            MarkReachableNodesFromSource(startNode, lookAtNode);
            bool[] leadsToTarget = new bool[graph.N];
            MarkNodesLeadingToTarget(endNode, leadsToTarget);
            for (IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok;edgeCursor.Next()) 
            {
                Edge edge = edgeCursor.Edge;
                pathEdges.SetBool(edge, lookAtNode[edge.Source.Index] && leadsToTarget[edge.Target.Index]);
            }
        }

        /// <summary>
        /// Returns all chains of the graph, i.e. maximal paths whose inner nodes have exactly two incident edges.
        /// </summary>
        /// <param name="graph">directed or undirected graph</param>
        /// <param name="directed">depending whether directed or undirected mode is requested</param>
        public static EdgeList[] FindAllChains(Graph graph, bool directed) {
            List<EdgeList> list = new List<EdgeList>();
            // Chain nodes are marked once they are used, so each chain is emitted only once and a
            // closed cycle of chain nodes stops the walk.
            INodeMap markedCheckMap = Util.Maps.CreateIndexNodeMap(new bool[graph.N]);
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                if (!markedCheckMap.GetBool(node)) 
                {
                    EdgeList path = new EdgeList();
                    // A non-chain node leaves path empty, so no list is added for it.
                    if (IsChainNode(node, directed)) 
                    {
                        markedCheckMap.SetBool(node, true);
                        Edge edge = OtherEdge(node, null);
                        // A self-loop counts twice toward the degree, so the node looks like a
                        // chain node. It is skipped because there is no second edge to extend
                        // along.
                        if (edge.SelfLoop) continue;
                        // The second incident edge is the start of the extension in the other
                        // direction.
                        Edge edge1 = OtherEdge(node, edge);
                        Node node1 = edge.Opposite(node);
                        path.AddFirst(edge);
                        // Extending toward the front includes the first non-chain node as an end
                        // point but does not go through it.
                        while (IsChainNode(node1, directed)) 
                        {
                            if (markedCheckMap.GetBool(node1))
                                break;
                            else 
                            {
                                markedCheckMap.SetBool(node1, true);
                                edge = OtherEdge(node1, edge);
                                path.AddFirst(edge);
                                node1 = edge.Opposite(node1);
                            }
                        }
                        node1 = edge1.Opposite(node);
                        // When the chain is a closed cycle, the front walk has already come round
                        // to this side, so the back extension is skipped.
                        if (!markedCheckMap.GetBool(node1)) 
                        {
                            path.AddLast(edge1);
                            while (IsChainNode(node1, directed)) 
                            {
                                if (markedCheckMap.GetBool(node1))
                                    break;
                                else 
                                {
                                    markedCheckMap.SetBool(node1, true);
                                    edge1 = OtherEdge(node1, edge1);
                                    path.AddLast(edge1);
                                    node1 = edge1.Opposite(node1);
                                }
                            }
                        }
                    }
                    if (path.Count > 0) 
                        list.Add(path);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// In directed mode a chain node must pass flow straight through, with one edge in and one
        /// edge out. In undirected mode any two incident edges qualify.
        /// </summary>
        internal static bool IsChainNode(Node node, bool directed) {
            if (directed)
                return node.InDegree == 1 && node.OutDegree == 1;
            else
                return node.Degree == 2;
        }

        /// <summary>
        /// Returns an incident edge other than the given one, or any incident edge when the given
        /// one is null. It checks the ends of the in- and out-lists, which covers every edge of a
        /// node with at most two.
        /// </summary>
        internal static Edge OtherEdge(Node node, Edge edge) {
            Edge edge1 = node.FirstInEdge;
            if (edge1 != null && edge1 != edge) return edge1;
            edge1 = node.FirstOutEdge;
            if (edge1 != null && edge1 != edge) return edge1;
            edge1 = node.LastOutEdge;
            if (edge1 != null && edge1 != edge) return edge1;
            edge1 = node.LastInEdge;
            if (edge1 != null && edge1 != edge) return edge1;
            // Reached only when the node's sole incident edge is the excluded one.
            throw new InvalidOperationException("otherEdge failed");
        }

        /// <summary>
        /// Iterative search with an explicit stack, so deep graphs do not cause recursion depth
        /// problems. Nodes are marked when pushed, so each node is pushed at most once.
        /// </summary>
        private static void MarkReachableNodesFromSource(Node node, bool[] marks) {
            marks[node.Index] = true;
            NodeList nodeList = new NodeList();
            nodeList.Push(node);
            while (!nodeList.IsEmpty()) 
            {
                for (Edge edge = nodeList.PopNode().LastOutEdge; edge != null; edge = edge.PrevOutEdge) 
                {
                    Node target = edge.Target;
                    int t = target.Index;
                    if (!marks[t]) 
                    {
                        marks[t] = true;
                        nodeList.Push(target);
                    }
                }
            }
        }

        /// <summary>
        /// The mirror of the forward search. It follows in-edges to mark every node that has a
        /// directed path to the target.
        /// </summary>
        private static void MarkNodesLeadingToTarget(Node node, bool[] marks) {
            marks[node.Index] = true;
            NodeList nodeList = new NodeList();
            nodeList.Push(node);
            while (!nodeList.IsEmpty()) 
            {
                Edge firstInEdge = nodeList.PopNode().LastInEdge;
                while (firstInEdge != null) 
                {
                    Node source = firstInEdge.Source;
                    int t = source.Index;
                    if (!marks[t]) 
                    {
                        marks[t] = true;
                        nodeList.Push(source);
                    }
                    firstInEdge = firstInEdge.PrevInEdge;
                }
            }
        }

        /// <summary>
        /// Returns all paths from <paramref name="startNode"/> to <paramref name="endNode"/>.
        /// </summary>
        public static EdgeList[] FindAllPaths(Graph graph, Node startNode, Node endNode, bool directed) 
        {
            // A null filter accepts every path.
            return EdgePathHelper.CollectPathEdges(graph, startNode, endNode, directed, null);
        }

        /// <summary>
        /// Returns a cursor over the paths computed accordingly to the parameter description of
        /// <see cref="FindAllPaths(Graph, Node, Node, bool)"/>.
        /// </summary>
        public static ICursor FindAllPathsCursor(Graph graph, Node startNode, Node endNode, bool directed) 
        {
            // Paths are enumerated through the returned cursor rather than collected into an array
            // first.
            return EdgePathHelper.EnumeratePaths(graph, startNode, endNode, directed);
        }

        /// <summary>
        /// Returns all paths from <paramref name="startNode"/> to <paramref name="endNode"/> that are accepted by the filter.
        /// </summary>
        /// <param name="graph">Input graph</param>
        /// <param name="startNode">The path's beginning</param>
        /// <param name="endNode">The path's end</param>
        /// <param name="directed">Specifies whether the directed version of the algorithm should 
        /// be used or not.
        /// </param>
        /// <param name="filter">A filter used to test paths. Any path that can be accepted is added to the returned result. 
        /// Set to <code>null</code> in order to get all paths from the input graph.</param>
        /// <returns>All paths satisfying the filter condition.</returns>
        public static EdgeList[] FindAllPaths(Graph graph, Node startNode, Node endNode, bool directed, Predicate<EdgeList> filter) 
        {
            return EdgePathHelper.CollectPathEdges(graph, startNode, endNode, directed, filter);
        }

#region Utility classes
        private sealed class PredecessorDfs : Dfs 
        {
            readonly INodeMap predecessorMap;
            public PredecessorDfs(INodeMap predecessorMap) {
                this.predecessorMap = predecessorMap;
            }

            /// <summary>
            /// Records the tree edge by which each node was reached. The root never gets an entry,
            /// which ends the walk in FindPath.
            /// </summary>
            protected override void PostTraverse(Edge edge, Node node) 
            {
                predecessorMap.Set(node, edge);
            }
        }

        private sealed class LongPathDfs : Dfs 
        {
            private readonly LongestPathInfo[] infos;
            
            public LongPathDfs(LongestPathInfo[] infos) 
            {
                this.infos = infos;
            }
            
            /// <summary>
            /// Called when the child subtree is finished, so the child's best length is final. The
            /// result is passed up as one more edge to the parent.
            /// </summary>
            protected override void PostTraverse(Edge edge, Node node) 
            {
                Node parent = edge.Opposite(node);
                LongestPathInfo parentInfo = infos[parent.Index];
                LongestPathInfo childInfo = infos[node.Index];
                // A new best branch moves the previous best down to second place, so the two
                // longest distinct child branches are kept.
                if (childInfo.BestLength + 1 > parentInfo.BestLength) 
                {
                    parentInfo.SecondBestLength = parentInfo.BestLength;
                    parentInfo.SecondBestEdge = parentInfo.BestEdge;
                    parentInfo.BestLength = childInfo.BestLength + 1;
                    parentInfo.BestEdge = edge;
                }
                else if (childInfo.BestLength + 1 > parentInfo.SecondBestLength) 
                {
                    parentInfo.SecondBestLength = childInfo.BestLength + 1;
                    parentInfo.SecondBestEdge = edge;
                }
            }
        }
#endregion

        #region Utility classes
        private class LongestPathInfo 
        {
            internal Edge BestEdge;
            internal Edge SecondBestEdge;
            internal int BestLength;
            internal int SecondBestLength;
        }
        #endregion

        #region Utility classes
        private sealed class UnitEdgeLength : Util.DataProviderAdapter 
        {
            /// <summary>
            /// Every edge has length 1, so the longest path is the one with the most edges.
            /// </summary>
            public override int GetInt(object edge) {
                return 1;
            }
        }
        #endregion
    }
    }
