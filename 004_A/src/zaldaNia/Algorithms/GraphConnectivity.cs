using System;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms
{

    /// <summary>
    /// Class that gives access to algorithms determining connectivity.
    /// </summary>
    /// <remarks>
    /// This class contains all kind of algorithms determining connectivity of undirected and directed graphs.
    /// To test the connectivity of an undirected graph one can use <see cref="ConnectedComponents(Graph)"/>, <see cref="MakeConnected(Graph)"/> or <see cref="IsConnected(Graph)"/>.
    /// <see cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>, <see cref="MakeBiconnected(Graph)"/> or <see cref="IsBiconnected(Graph)"/> serve the same purpose for biconnected components.
    /// To test the strong connectivity of a directed graph one can use <see cref="StronglyConnectedComponents(Graph)"/> or <see cref="IsStronglyConnected(Graph)"/>.
    /// The method <see cref="Reachable"/> determines the nodes that can be reached from a given node.
    /// </remarks>
    public static class GraphConnectivity
    {
        /// <summary>
        /// Calculates the connected component(s) of the specified graph's underlying undirected graph.
        /// </summary>
        /// <remarks>
        /// Returns an array of arrays. Each array corresponds to one connected component and contains the nodes that belong to this component.
        /// Neighbor relations via outEdges are also taken into account for a directed graph.
        /// </remarks>
        /// <seealso cref="ConnectedComponents(Graph,INodeMap)"/>
        /// <seealso cref="MakeConnected(Graph)"/>
        /// <seealso cref="IsConnected(Graph)"/>
        /// <seealso cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        public static NodeList[] ConnectedComponents(Graph graph)
        {
            // Component numbers are written by index, so the backing array must hold one slot per
            // node (graph.N).
            var compNum = Maps.CreateIndexNodeMap(new int[graph.N]);
            return ToNodeListArray(graph, compNum, ConnectedComponents(graph, compNum));
        }

        /// <summary>
        /// Calculates the connected component(s) of the specified graph's underlying undirected graph.
        /// </summary>
        /// <remarks> 
        /// After calculation, compNum(n) contains the number m of the connected component to which node n belongs (if graph is undirected). 
        /// So, 0 &lt;= m &lt; r where r is the returned value.
        /// Neighbor relations via outEdges are also taken into account for a directed graph.
        /// </remarks>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="MakeConnected(Graph)"/>
        /// <seealso cref="IsConnected(Graph)"/>
        /// <seealso cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph,INodeMap)"/>
        public static int ConnectedComponents(Graph graph, INodeMap compNum)
        {
            // cnt is both the number of components found so far and the number given to the next
            // one, so the numbers run 0..cnt-1 without gaps.
            var cnt = 0;
            // A capacity of graph.N is enough because DFSRec marks a node before pushing it, so no
            // node is pushed twice.
            var stack = new ObjectStack(graph.N);

            // -1 marks a node that is not yet reached. The second loop relies on this to start a
            // new search only at such nodes, so any stale values in a reused map are cleared
            // first.
            var nodeCursor1 = graph.GetNodeCursor();
            while (nodeCursor1.Ok)
            {
                compNum.SetInt(nodeCursor1.Node, -1);
                nodeCursor1.Next();
            }

            var nodeCursor2 = graph.GetNodeCursor();
            while (nodeCursor2.Ok)
            {
                var v = nodeCursor2.Node;
                if (compNum.GetInt(v) == -1)
                {
                    // The post-increment hands the current number to this search and reserves the
                    // next one for the following unreached node.
                    DFSRec(v, stack, compNum, cnt++);
                }
                nodeCursor2.Next();
            }
            return cnt;
        }

        /// <summary>
        /// Returns the minimum set of additional edges needed to make the graph's undirected graph connected.
        /// </summary>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="IsConnected(Graph)"/>
        /// <seealso cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        public static EdgeList MakeConnected(Graph graph)
        {
            var edgeList = new EdgeList();
            var nodeListArray = ConnectedComponents(graph);
            // k components need k-1 new edges; chaining component i to component i+1 connects all
            // of them. With zero or one component the loop does not run and the list is empty.
            for (var i = 0; i < (nodeListArray.Length - 1); i++)
            {
                // This adds the edges to the graph itself, not only to the returned list.
                var e = graph.CreateEdge(nodeListArray[i].FirstNode(), nodeListArray[i + 1].LastNode());
                edgeList.Add(e);
            }
            return edgeList;
        }

        /// <summary>
        /// Converts the result of <see cref="ConnectedComponents(Graph,INodeMap)"/> to an array of NodeList.
        /// </summary>
        /// <returns>
        /// The array contains a NodeList instance for each connected component. The NodeList for the component represented by index i of 
        /// the returned array contains all Nodes <see cref="Node"/> with compNum(node) = i after calling <see cref="ConnectedComponents(Graph,INodeMap)"/>.
        /// </returns>
        /// <param name="graph">
        /// The graph containing the nodes.
        /// </param>
        /// <param name="compNum">
        /// The node map holding the component indices after calling <see cref="ConnectedComponents(Graph,INodeMap)"/>.
        /// </param>
        /// <param name="maxCompNum">
        /// The number of connected components as returned from <see cref="ConnectedComponents(Graph,INodeMap)"/>.
        /// </param>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        public static NodeList[] ToNodeListArray(Graph graph, INodeMap compNum, int maxCompNum)
        {
            // Every node must have a compNum in [0, maxCompNum); a -1 or a larger value makes the
            // indexing below throw.
            var array = new NodeList[maxCompNum];
            for (var i = 0; i < maxCompNum; i++)
            {
                array[i] = new NodeList();
            }

            var nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                array[compNum.GetInt(nodeCursor.Node)].AddLast(nodeCursor.Node);
                nodeCursor.Next();
            }
            return array;
        }

        /// <summary>
        /// Checks if the graph's undirected graph is connected.
        /// </summary>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="MakeConnected(Graph)"/>
        public static bool IsConnected(Graph graph)
        {
            // The empty graph counts as connected.
            if (graph.Empty)
            {
                 return true;
            }
            // A connected graph on N nodes needs at least N-1 edges. For example, 5 nodes with 3
            // edges can never be connected, so this skips the search.
            if (graph.E < graph.N - 1)
            {
                // no tree, so not connected
                return false;
            }

            return ConnectedComponents(graph, Maps.CreateIndexNodeMap(new int[graph.N])) <= 1;
        }

        /// <summary>
        /// Calculate the connected components by performing a depth-first-search.
        /// </summary>
        /// <remarks>
        /// This method performs a depth-first-search (dfs) at the specified node and assigns each reached node
        /// the specified number. The dfs is performed along both the outEdges and inEdges for a directed graph.
        /// </remarks>
        private static void DFSRec(Node start, ObjectStack stack, INodeMap compNum, int num)
        {
            // The node is numbered when it is pushed, not when it is popped. This keeps each node
            // on the stack at most once and keeps the stack within graph.N.
            stack.Push(start);
            compNum.SetInt(start, num);
            while (!stack.IsEmpty())
            {
                var v = (Node)stack.Pop();
                // Out-edges and in-edges are both followed, so edge direction is ignored and the
                // result covers the underlying undirected graph.
                for (var e = v.FirstOutEdge; e != null; e = e.NextOutEdge)
                {
                    var s = e.Target;
                    if (compNum.GetInt(s) == -1)
                    {
                        compNum.SetInt(s, num);
                        stack.Push(s);
                    }
                }
                for (var e = v.FirstInEdge; e != null; e = e.NextInEdge)
                {
                    var s = e.Source;
                    if (compNum.GetInt(s) == -1)
                    {
                        compNum.SetInt(s, num);
                        stack.Push(s);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the biconnected components of the specified graph's underlying undirected graph.
        /// </summary>
        /// <remarks>
        /// Returns an array of arrays. Each array corresponds to one biconnected component and contains the edges that belong to this component.
        /// </remarks>
        /// <seealso cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>
        /// <seealso cref="MakeBiconnected(Graph)"/>
        /// <seealso cref="IsBiconnected(Graph)"/>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        public static EdgeList[] BiconnectedComponents(Graph graph)
        {
            // The component numbers are stored per edge, so the backing array is sized by the edge
            // count.
            var compNum = Maps.CreateIndexEdgeMap(new int[graph.E]);
            var count = BiconnectedComponents(graph, compNum);
            return ToEdgeListArray(graph, compNum, count);
        }

        /// <summary>
        /// Calculate the biconnected components of the graph's underlying undirected graph.
        /// </summary>
        /// <remarks>
        /// After calculation, compNum(e) contains the number of the biconnected component that 
        /// edge belongs to (if the underlying undirected graph is connected). So, 0 &lt;= m &lt; r where r is the 
        /// returned value.
        /// If aPoint is not null, it is set to true for each node that is an articulation point.
        /// </remarks>
        /// <seealso cref="BiconnectedComponents(Graph)"/>
        /// <seealso cref="MakeBiconnected(Graph)"/>
        /// <seealso cref="IsBiconnected(Graph)"/>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph,INodeMap)"/>
        public static int BiconnectedComponents(Graph graph, IEdgeMap compNum, INodeMap aPoint = null)
        {
            // Callers that do not want articulation points still need a map, because the finder
            // always writes to one. This one is thrown away afterwards.
            if (aPoint == null)
            {
                aPoint = Maps.CreateIndexNodeMap(new bool[graph.N]);
            }

            var finder = new BiconnectedComponentsFinder(compNum, aPoint);

            finder.Start(graph);
            return finder.componentCount;
        }

        /// <summary>
        /// Converts the result of <see cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/> to an array of EdgeList.
        /// </summary>
        /// <remarks>
        /// Edges with a negative component index are not added to any list.
        /// </remarks>
        /// <param name="graph">
        /// The graph containing the edges.
        /// </param>
        /// <param name="compNum">
        /// The edge map holding the component indices.
        /// </param>
        /// <param name="maxCompNum">
        /// The number of biconnected components.
        /// </param>
        public static EdgeList[] ToEdgeListArray(Graph graph, IEdgeMap compNum, int maxCompNum)
        {
            var array = new EdgeList[maxCompNum];
            for (var i = 0; i < maxCompNum; i++)
            {
                array[i] = new EdgeList();
            }

            var edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                var idx = compNum.GetInt(edgeCursor.Edge);
                // Self-loops are given -1 by the finder and belong to no component, so they are
                // skipped here.
                if (idx > -1)
                {
                    array[idx].Add(edgeCursor.Edge);
                }
                edgeCursor.Next();
            }
            return array;
        }

        /// <summary>
        /// Calculate the set of edges that needs to be added for the specified graph's underlying undirected graph to become biconnected.
        /// </summary>
        /// <seealso cref="BiconnectedComponents(Graph)"/>
        /// <seealso cref="IsBiconnected(Graph)"/>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        public static EdgeList MakeBiconnected(Graph graph)
        {
            var result = new EdgeList();
            var aPoint = Maps.CreateIndexNodeMap(new bool[graph.N]);

            var compNum = Maps.CreateIndexEdgeMap(new int[graph.E]);
            var count = BiconnectedComponents(graph, compNum, aPoint);
            
            var edges = ToEdgeListArray(graph, compNum, count);

            // With at most one block nothing has to be added, and an empty list is returned.
            if (edges.Length > 1)
            {
                // replace each component by a single node
                var rducdList = new NodeList();
                for (var i = 0; i < edges.Length; i++)
                {
                    var edgeList = edges[i];
                    Node start;
                    // A block made of a single edge is a bridge. It is used only when one of its
                    // endpoints is a dead end, in which case that endpoint represents the block.
                    if (edgeList.Count == 1)
                    {
                        //special case
                        var agr = edgeList.FirstEdge();
                        if (isBombPoint(agr.Source, true))
                        {
                            start = agr.Source;
                        }
                        else if (isBombPoint(agr.Target, false))
                        {
                            start = agr.Target;
                        }
                        else
                        {
                            start = null;
                        }
                    }
                    else
                    {
                        var edgeCursor = edgeList.Edges();
                        Edge e;
                        // This scan checks whether the block touches exactly one articulation
                        // point. As soon as a second, different one appears, start is reset to
                        // null and the block is skipped.
                        for (start = null; edgeCursor.Ok; edgeCursor.Next())
                        {
                            e = edgeCursor.Edge;
                            if (aPoint.GetBool(e.Source))
                            {
                                if (start == null)
                                {
                                    start = e.Source;
                                }
                                else if (start != e.Source)
                                {
                                    start = null;
                                    break;
                                }
                            }
                            if (!aPoint.GetBool(e.Target))
                            {
                                continue;
                            }
                            if (start == null)
                            {
                                start = e.Target;
                                continue;
                            }
                            if (start == e.Target)
                            {
                                continue;
                            }
                            start = null;
                            break;
                        }

                        // The block hangs on a single articulation point. Either endpoint of the
                        // first edge that differs from that point is a node of this block only,
                        // and that node is used instead.
                        if (start != null)
                        {
                            e = edgeList.FirstEdge();
                            if (e.Source != start)
                            {
                                start = e.Source;
                            }
                            else
                            {
                                start = e.Target;
                            }
                        }
                    }
                    if (start != null)
                    {
                        rducdList.Add(start);
                    }
                }
                // The chosen representatives are joined in a chain, so each new edge links two
                // consecutive leaf blocks. The edges are created in the graph, and Push puts them
                // into the result in reverse order of creation.
                var dummyNode = rducdList.IsEmpty() ? null : rducdList.PopNode();
                while (!rducdList.IsEmpty())
                {
                    var start = rducdList.PopNode();
                    result.Push(graph.CreateEdge(dummyNode, start));
                    dummyNode = start;
                }
            }
            return result;
        }

        /// <summary>
        /// This reports whether the only non-loop edge at node is the bridge being examined.
        /// inIsSource tells which end of the bridge node is. A self-loop counts once as an in-edge
        /// and once as an out-edge, so a surplus of exactly one on the bridge side, together with
        /// loops only on the other side, means that every other edge is a loop.
        /// </summary>
        private static bool isBombPoint(Node node, bool inIsSource)
        {
            // Degree 1 means the bridge is the node's only edge.
            if (node.Degree == 1)
            {
                return true;
            }
            if (inIsSource)
            {
                if (node.OutDegree - node.InDegree != 1)
                {
                    return false;
                }
                for (var e = node.FirstInEdge; e != null; e = e.NextInEdge)
                {
                    if (!e.SelfLoop)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (node.InDegree - node.OutDegree != 1)
            {
                return false;
            }
            for (var e = node.FirstOutEdge; e != null; e = e.NextOutEdge)
            {
                if (!e.SelfLoop)
                {
                    return false;
                }
            }
            return true;
        }

        
        /// <summary>
        /// Checks if the graph's underlying undirected graph is biconnected.
        /// </summary>
        /// <seealso cref="BiconnectedComponents(Graph)"/>
        /// <seealso cref="MakeBiconnected(Graph)"/>
        public static bool IsBiconnected(Graph graph)
        {
            var compNum = Maps.CreateIndexEdgeMap(new int[graph.E]);
            // A graph with no edges gives 0 blocks and counts as biconnected.
            return BiconnectedComponents(graph, compNum) <= 1;
        }
        
        /// <summary>
        /// Calculates the indices reachable from the specified node of the graph.
        /// </summary>
        public static void Reachable(Graph graph, Node start, bool directed, bool[] reached, bool[] forbidden = null)
        {
            ResetAndMarkReachable(graph, start, directed, forbidden, reached);
        }

        /// <summary>
        /// Calculates a mapping from reached indices to true, all other values are false.
        /// </summary>
        internal static void ResetAndMarkReachable(Graph graph, Node start, bool directed, bool[] forbidden, bool[] result)
        {
            // result is indexed by node index, so it must have at least graph.N entries. It is
            // cleared first because the search marks only nodes it reaches.
            for(var i = 0; i < result.Length; i++){
                result[i] = false;
            }
            // The start node is always marked reached, even when it has no edges.
            DFSReachable(start, directed, result, forbidden);
        }

        /// <summary>
        /// Calculate the nodes that can be reached by using the directed edges of the specified collection of nodes.
        /// </summary>
        /// <remarks>
        /// Only nodes that can be reached within <paramref name="maxDistance"/> steps are returned.
        /// </remarks>
        public static NodeList GetSuccessors(Graph graph, NodeList startNodes, int maxDistance)
        {
            // direction 1 follows out-edges only, -1 follows in-edges only, and 0 follows both.
            return GetAdjacency(graph, startNodes, maxDistance, 1);
        }

        /// <summary>
        /// Calculate the nodes that can be reached by using the directed edges of the specified collection of nodes in reverse.
        /// </summary>
        /// <remarks>
        /// Only nodes that can be reached within <paramref name="maxDistance"/> steps are returned.
        /// </remarks>
        public static NodeList GetPredecessors(Graph graph, NodeList startNodes, int maxDistance)
        {
            return GetAdjacency(graph, startNodes , maxDistance, -1);
        }

        /// <summary>
        /// Calculate the nodes that can be reached by using the edges of the specified collection of nodes in any direction.
        /// </summary>
        /// <remarks>
        /// Only nodes that can be reached within <paramref name="maxDistance"/> steps are returned.
        /// </remarks>
        public static NodeList GetNeighbors(Graph graph, NodeList startNodes, int maxDistance)
        {
            return GetAdjacency(graph, startNodes, maxDistance, 0);
        }

        private static NodeList GetAdjacency(Graph graph, NodeList nodeList, int maxDistance, int direction)
        {
            var result = new NodeList();
            // Marking a node when it is queued keeps every node in at most one level. The start
            // nodes are marked as well, so they never reappear in the result, even when a cycle
            // leads back to them.
            var visited = Maps.CreateIndexNodeMap(new bool[graph.N]);
            if (!graph.Empty && !nodeList.IsEmpty())
            {
                var queue = new NodeList();

                var nc = nodeList.Nodes();
                while (nc.Ok)
                {
                    var n = nc.Node;
                    visited.SetBool(n, true);
                    queue.AddLast(n);
                    nc.Next();
                }
                var initial = true;
                while (!queue.IsEmpty())
                {
                    // Each pass expands one level, and the level expanded in the previous pass is
                    // added to the result. Worked example with maxDistance 1: the first pass
                    // expands the start nodes and adds nothing. The second pass adds level 1. The
                    // third pass stops, because 1 has dropped below 0. maxDistance 0 or less gives
                    // an empty result.
                    if (maxDistance-- < 0)
                    {
                        break;
                    }
                    var current = queue;
                    queue = new NodeList();
                    var _nc = current.Nodes();
                    while (_nc.Ok)
                    {
                        var node = _nc.Node;
                        if (direction >= 0)
                        {
                            for (var e = node.FirstOutEdge; e != null; e = e.NextOutEdge)
                            {
                                var target = e.Target;
                                if (!visited.GetBool(target))
                                {
                                    visited.SetBool(target, true);
                                    queue.AddLast(target);                                    
                                }
                            }
                        }
                        if (direction <= 0)
                        {
                            for (var e = node.FirstInEdge; e != null; e = e.NextInEdge)
                            {
                                var source = e.Source;
                                if (!visited.GetBool(source))
                                {
                                    visited.SetBool(source, true);
                                    queue.AddLast(source);
                                }
                            }
                        }
                        _nc.Next();
                    }
                    // The first level is the start nodes themselves, which are never part of the
                    // result.
                    if (initial)
                    {
                        initial = false;
                    }
                    else
                    {
                        // Splice moves the nodes of the finished level into the result. The level
                        // that is expanded last is dropped when the loop stops.
                        result.Splice(current);
                    }
                }
            }
            return result;
        }

        private static void DFSReachable(Node start, bool directed, bool[] visited, bool[] forbidden)
        {
            var queue = new NodeList();
            queue.Push(start);
            visited[start.Index] = true;
            while (!queue.IsEmpty())
            {
                var node = queue.PopNode();
                // In undirected mode every edge at the node is followed. Opposite then gives the
                // far endpoint in either direction.
                var ec = directed ? node.GetOutEdgeCursor() : node.GetEdgeCursor();
                while (ec.Ok)
                {
                    var e = ec.Edge;
                    // forbidden is indexed by edge index, not by node index. A forbidden edge is
                    // never crossed.
                    if (forbidden == null || !forbidden[e.Index])
                    {
                        var opposite = e.Opposite(node);
                        var oppositeIndex = opposite.Index;
                        if (!visited[oppositeIndex])
                        {
                            visited[oppositeIndex] = true;
                            queue.Push(opposite);
                        }
                    }
                    ec.Next();
                }
            }
        }

        /// <summary>
        /// Calculate the strongly connected components of the graph.
        /// </summary>
        /// <remarks>
        /// Returns an array of arrays. Each array corresponds to one strongly connected component and contains the nodes that belong to this component.
        /// </remarks>
        /// <seealso cref="StronglyConnectedComponents(Graph,INodeMap)"/>
        /// <seealso cref="IsStronglyConnected(Graph)"/>
        /// <seealso cref="ConnectedComponents(Graph)"/>
        /// <seealso cref="BiconnectedComponents(Graph)"/>
        public static NodeList[] StronglyConnectedComponents(Graph graph)
        {
            var compNum = Maps.CreateIndexNodeMap(new int[graph.N]);
            return ToNodeListArray(graph, compNum, StronglyConnectedComponents(graph, compNum));
        }

        /// <summary>
        /// Calculate the strongly connected components of the graph.
        /// </summary>
        /// <remarks>
        /// After calculation, compNum contains the number of the strongly connected component that 
        /// node belongs to. Thus, 0 &lt;= m &lt; r where r is the return value.
        /// </remarks>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        /// <seealso cref="IsStronglyConnected(Graph)"/>
        /// <seealso cref="ConnectedComponents(Graph,INodeMap)"/>
        /// <seealso cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>
        public static int StronglyConnectedComponents(Graph graph, INodeMap compNum)
        {
            var nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                compNum.SetInt(nodeCursor.Node, -1);
                nodeCursor.Next();
            }
            // The -1 values set above are not read by SCCRec, which assigns a number to every
            // node.
            return SCCRec(graph, compNum);
        }

        /// <summary>
        /// Checks if the graph is strongly connected.
        /// </summary>
        /// <seealso cref="StronglyConnectedComponents(Graph)"/>
        /// <seealso cref="StronglyConnectedComponents(Graph,INodeMap)"/>
        public static bool IsStronglyConnected(Graph graph)
        {
            var compNum = Maps.CreateIndexNodeMap(new int[graph.N]);
            return StronglyConnectedComponents(graph, compNum) <= 1;
        }

        private static int SCCRec(Graph graph, INodeMap compNum)
        {
            // dfsnum 0 means not yet discovered, so the numbering starts at 1.
            var num = 1;
            var visited = new bool[graph.N];
            var inComponent = new bool[graph.N];

            var dfsnum = new int[graph.N];

            // edges[i] remembers the out-edge last tried at node i. This lets the search resume
            // there after a child finishes, without recursion.
            var edges = new Edge[graph.N];

            var queue = new ObjectStack(graph.N);
            // minab holds the discovered nodes that have no component yet. minbc holds the nodes
            // that may still be component roots, with ascending dfsnum from the bottom of the
            // stack.
            var minab = new ObjectStack(graph.N);
            var minbc = new ObjectStack(graph.N);

            var cnt = 0;

            var nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                var v = nodeCursor.Node;
                var index1 = v.Index;
                if (dfsnum[index1] == 0)
                {
                    dfsnum[index1] = num++;

                    queue.Push(v);
                    // visited means the node is on the current search path; it is cleared when the
                    // node is popped. inComponent means the node still waits for a component
                    // number.
                    visited[index1] = true;
                    minab.Push(v);
                    minbc.Push(v);
                    inComponent[index1] = true;

                    while (!queue.IsEmpty())
                    {
                        v = (Node)queue.Peek();
                        Edge er;
                        int index2 = v.Index;
                        if (edges[index2] == null)
                        {
                            er = edges[index2] = v.FirstOutEdge;
                        }
                        else
                        {
                            er = edges[index2].NextOutEdge;
                            edges[index2] = er;
                        }
                        if (er != null)
                        {
                            var opposite = er.Target;
                            var oppositeIndex = opposite.Index;
                            if (dfsnum[oppositeIndex] == 0)
                            {
                                dfsnum[oppositeIndex] = num++;

                                queue.Push(opposite);
                                visited[oppositeIndex] = true;
                                minab.Push(opposite);
                                inComponent[oppositeIndex] = true;
                                minbc.Push(opposite);
                                continue;
                            }
                            // The target lies earlier in discovery order and is either on the
                            // current path or still unassigned. That closes a cycle, so every
                            // candidate root found later than the target is merged away.
                            if (visited[oppositeIndex] && dfsnum[oppositeIndex] <= dfsnum[index2]
                                || !(visited[oppositeIndex] || dfsnum[oppositeIndex] >= dfsnum[index2] || !inComponent[oppositeIndex]))
                            {
                                while (dfsnum[oppositeIndex] < dfsnum[((Node)minbc.Peek()).Index])
                                {
                                    minbc.Pop();
                                }
                            }
                            continue;
                        }
                        v = (Node)queue.Pop();
                        var index = v.Index;
                        visited[index] = false;
                        // If v is still the topmost candidate root when it is finished, then v and
                        // every node discovered after it in minab form one strongly connected
                        // component.
                        if (v == minbc.Peek())
                        {
                            minbc.Pop();
                            while (!minab.IsEmpty())
                            {
                                // The popping stops at the first node discovered before v, which
                                // belongs to an enclosing component.
                                if (dfsnum[index] > dfsnum[((Node)minab.Peek()).Index])
                                {
                                    break;
                                }
                                var node = (Node)minab.Pop();
                                inComponent[node.Index] = false;
                                compNum.SetInt(node, cnt);
                            }
                            cnt++;
                        }
                    }
                }
                nodeCursor.Next();
            }
            return cnt;
        }

        #region Nested type: BiconnectedComponentsFinder

        /// <summary>
        /// The actual algorithm for <see cref="BiconnectedComponents(Graph,IEdgeMap,INodeMap)"/>.
        /// </summary>
        internal class BiconnectedComponentsFinder : Dfs
        {
            internal int[] lowLinks;
            internal int[] dfsNumbers;
            internal ObjectStack edgeStack;
            internal IEdgeMap componentMap;
            internal INodeMap articulationMap;
            internal bool rootChildSeen;

            /// <summary>
            /// The number of biconnected components found.
            /// </summary>
            internal int componentCount;

            /// <summary>
            /// Creates a new instance.
            /// </summary>
            /// <param name="compNum">
            /// The component number.
            /// </param>
            /// <param name="aPoint">
            /// Defines whether a node is articulation point or not.
            /// </param>
            internal BiconnectedComponentsFinder(IEdgeMap compNum, INodeMap aPoint)
            {
                articulationMap = aPoint;
                componentMap = compNum;
                rootChildSeen = false;
            }

            ///<inheritdoc/>
            public override void Start(Graph graph)
            {
                // The arrays are sized per call, so one finder instance can run on different
                // graphs.
                lowLinks = new int[graph.NodeCount];
                dfsNumbers = new int[graph.NodeCount];
                // Each edge is pushed at most once, so a capacity of graph.E is enough.
                edgeStack = new ObjectStack(graph.E);
                base.Start(graph);
            }

            ///<inheritdoc/>
            protected override void PreVisit(Node node, int dfsNum)
            {
                // lowLinks starts at the node's own DFS number and is lowered later by back edges
                // and finished children.
                dfsNumbers[node.Index] = lowLinks[node.Index] = dfsNum;
            }

            ///<inheritdoc/>
            protected override void PreTraverse(Edge edge, Node node, bool treeEdge)
            {
                // Every traversed edge is pushed, so the edges of one block lie together on the
                // stack until that block is closed.
                edgeStack.Push(edge);
                if (!treeEdge)
                {
                    // A self-loop is in no block. It is marked -1 and removed from the stack at
                    // once.
                    if (edge.SelfLoop)
                    {
                        componentMap.SetInt(edge, -1);
                        edgeStack.Pop();
                    }
                    else
                    {
                        var opposite = edge.Opposite(node);
                        // A non-tree edge reaches a node that was discovered earlier, so the low
                        // value of its other end is lowered to that node's DFS number.
                        lowLinks[opposite.Index] = Math.Min(lowLinks[opposite.Index], dfsNumbers[node.Index]);
                    }
                }
            }

            ///<inheritdoc/>
            protected override void LookFurther(Node node)
            {
                // This restarts the count of blocks closed at a tree root, because the next search
                // begins a new tree.
                rootChildSeen = false;
            }

            ///<inheritdoc/>
            protected override void PostTraverse(Edge edge, Node node)
            {
                Node w = edge.Opposite(node);
                // If the child cannot reach anything above w except through w, then the edges
                // pushed since the tree edge, down to that edge itself, form one block.
                if (lowLinks[node.Index] >= dfsNumbers[w.Index])
                {
                    while (edgeStack.Peek() != edge)
                    {
                        componentMap.SetInt(edgeStack.Pop(), componentCount);
                    }
                    componentMap.SetInt(edgeStack.Pop(), componentCount);
                    componentCount++;
                    // An empty stack means that w closed the last block that was still open, as
                    // happens at the root of a tree. A root is an articulation point only from its
                    // second such block onwards.
                    if (edgeStack.IsEmpty())
                    {
                        if (rootChildSeen)
                        {
                            articulationMap.SetBool(w, true);
                        }
                        else
                        {
                            rootChildSeen = true;
                        }
                    }
                    else
                    {
                        // A non-root w that separates a block is an articulation point.
                        articulationMap.SetBool(w, true);
                    }
                }
                // This passes the child's low value up to its parent once the child is finished.
                lowLinks[w.Index] = Math.Min(lowLinks[w.Index], lowLinks[node.Index]);
            }
        }

        #endregion
    }
}
