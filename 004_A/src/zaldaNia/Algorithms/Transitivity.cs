#region
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using Comparers = zaldaNia.Algorithms.Util.Comparers;
using Maps = zaldaNia.Algorithms.Util.Maps;
#endregion


namespace zaldaNia.Algorithms
{

    /// <summary>
    /// Provides methods related to the transitivity of directed graphs.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The algorithms provided in this class operate on directed graphs.
    /// </para>
    /// <para>
    /// Directed graphs are transitive if an edge from x to z follows whenever
    /// there are edges from x to y and from y to z. This means that there is
    /// also a path from x to z. Additionally, a directed graph is called acyclic,
    /// if it does not contain any cycles. A transitive directed graph without
    /// any cycles describes a partial ordering.
    /// </para>
    /// <para>
    /// If, given an acyclic directed graph, there are paths of lengths 2 or
    /// more between any two nodes, then this graph has to contain a non-transitive
    /// edge. If you remove such an edge, the consequence is, that the graph
    /// still has paths from <i>x</i> to <i>z</i> when an edge between <i>x</i> und <i>z</i> was removed.
    /// </para>
    /// <para> 
    /// According to these properties, this class provides algorithms for making
    /// a graph transitive and for removing transitive edges.
    /// </para>
    /// </remarks>
    public static class Transitivity
    {
        #region internal class DfsNumberer
        /// <summary>
        /// Records for each node the numbers Dfs passes to PostVisit; the edge test that uses them
        /// relies on how Dfs numbers nodes.
        /// </summary>
        private sealed class DfsNumberer : Dfs
        {
            private readonly int[] DFSNum;
            private readonly int[] compNum;

            public DfsNumberer(int[] DFSNum, int[] compNum)
            {
                this.DFSNum = DFSNum;
                this.compNum = compNum;
            }

            protected override void PostVisit(Node node, int dfsNumber, int compNumber)
            {
                DFSNum[node.Index] = dfsNumber;
                compNum[node.Index] = compNumber;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Hides all non-transitive edges of a graph.
        /// </summary>
        /// <param name="graph">The graph to be processed.</param>
        /// <param name="removedEdges">A list containing the removed edges.</param>
        /// <remarks>
        /// All non-transitive edges are hidden in the graph. The hidden edges
        /// can additionally be stored in the <see cref="EdgeList"/> <paramref name="removedEdges"/>.
        /// </remarks>
        private static void RemoveNonTransitiveEdges(Graph graph, EdgeList removedEdges)
        {
            EdgeList list = removedEdges != null ? removedEdges : new EdgeList();

            int nodeCount = graph.NodeCount;
            int[] dfs = new int[nodeCount], comp = new int[nodeCount];

            // calculate DFS- and comp-number for all nodes
            new DfsNumberer(dfs, comp) {DirectedMode = true}.Start(graph);

            Edge edge;
            IEdgeCursor ec = graph.GetEdgeCursor();
            while (ec.Ok)
            {
                edge = ec.Edge;
                int src = edge.Source.Index;
                int tgt = edge.Target.Index;
                // An edge is hidden, not removed, only when its source has the higher dfs number
                // and the lower comp number; each hidden edge is also added to the list.
                if (dfs[src] > dfs[tgt] && comp[src] < comp[tgt])
                {
                    list.Add(edge);
                    graph.Hide(edge);
                }
                ec.Next();
            }
        }

        private static bool PartitionIntoBundles(Graph graph)
        {
            // TopologicalOrder throws for cyclic graphs, so this early return only happens for a
            // graph with no nodes.
            int[] orderIndex = TopologicalOrder(graph);
            if (orderIndex.Length == 0)
                return false;
            NodeList order = NodeOrders.ToNodeList(graph, orderIndex);

            // Partition the nodes of graph into chains.
            YList parChains = new YList();
            PartitionToChains(order, parChains);
            NodeList[] chains = new NodeList[parChains.Count];
            parChains.ToArray(chains);


            // Rebuild the graph as a partition into chains.
            // Remove all edges
            IEdgeCursor ec = graph.GetEdgeCursor();
            while(ec.Ok) {
                graph.RemoveEdge(ec.Edge);
                ec.Next();
            }

            for (int i = 0; i < chains.Length; ++i)
            {
                // Links consecutive chain nodes, so a chain of k nodes becomes k-1 edges.
                INodeCursor nc = chains[i].Nodes();
                Node v = nc.Node;
                nc.Next();
                while (nc.Ok)
                {
                    Node u = v;
                    v = nc.Node;
                    graph.CreateEdge(u, v);
                    nc.Next();
                }
            }
            return true;
        }

        /// <summary>
        /// Makes a graph transitive.
        /// </summary>
        /// <param name="graph">The graph to be processed.</param>
        /// <param name="addedEdges">An optional list containing the new added edges that are necessary to make <paramref name="graph"/> transitive.</param>
        public static void TransitiveClosure(Graph graph, EdgeList addedEdges = null) 
        {
            // Throws InvalidGraphStructureException when the graph has a cycle; it also sorts each
            // node's out-edges by target order, which PartitionToChains and IndexChains rely on.
            int[] orderIndex = TopologicalOrder(graph);
            NodeList order = NodeOrders.ToNodeList(graph, orderIndex);


            // Partition the nodes of graph into chains.
            YList parChains = new YList();
            PartitionToChains(order, parChains);
            NodeList[] chains = new NodeList[parChains.Count];
            parChains.ToArray(chains);

            // Query the bundels in which the nodes of the graph are contained.
            int[][] positions = IndexChains(chains, NodeOrders.ToNodeList(graph, orderIndex), orderIndex);
                
            Node v;
            INodeCursor nc = graph.GetNodeCursor();
            // Take all the nodes of the partition into chains and create
            // edges between all nodes v and u where u is reachable from v
            // and there is no edge from v to u yet.
            while (nc.Ok)
            {
                v = nc.Node;
                int p = orderIndex[v.Index];
                for (int i = 0; i < chains.Length; i++)
                {
                    INodeCursor chainNodes = chains[i].Nodes();
                    while (chainNodes.Ok)
                    {
                        Node u = chainNodes.Node;
                        // Inside one chain the positions grow, so every chain node at or after the
                        // first reachable one is reachable too; ContainsEdge stops duplicate
                        // edges.
                        if ((positions[i][p] <= orderIndex[u.Index]) && v != u && (!graph.ContainsEdge(v,u)))
                        {
                            Edge newEdge = graph.CreateEdge(v, u);
                            if (addedEdges != null) {
                                addedEdges.Add(newEdge);
                            }
                        }
                        chainNodes.Next();
                    }
                }
                nc.Next();
            }
        }

        /// <summary>
        /// Makes a graph intransitive.
        /// </summary>
        /// <param name="graph">The graph to be processed.</param>
        /// <param name="transitiveEdges">An optional list containing the edges that are removed to make <paramref name="graph"/> intransitive.</param>
        /// <remarks>
        /// <para>
        /// If <paramref name="transitiveEdges"/> is given, the transitive edges are only collected into it;
        /// otherwise they are removed from <paramref name="graph"/>.
        /// </para>
        /// <para>
        /// <paramref name="graph"/> must be acyclic, otherwise an <see cref="InvalidGraphStructureException"/> is thrown.
        /// </para>
        /// <para>
        /// The runtime has complexity <i>O(|V|*(|V|+|E|))</i> and the algorithm
        /// stores O(|V|^2) booleans.
        /// </para>
        /// </remarks>
        /// <seealso cref="GraphChecker.IsAcyclic(Graph)"/>
        public static void TransitiveReduction(Graph graph, EdgeList transitiveEdges = null)
        {
                int[] orderIndex = TopologicalOrder(graph);
                Node[] nodes = NodeOrders.ToNodeList(graph, orderIndex).ToNodeArray();
                int nodeCount = orderIndex.Length;
                // O(n^2) booleans: member[k][y] is true when the node at topological position y is
                // reachable from the node at position k.
                bool[][] member = (bool[][])LangSupport.NewJaggedArray(typeof(bool), nodeCount, nodeCount);
                bool[] markedExpected = new bool[nodeCount];
                bool[] marked;
                if(transitiveEdges != null) {
                    marked = new bool[graph.E];
                } else {
                    marked = null;
                }

                Node u, v;
                int k, level;
                {
                    // Goes through the nodes in reverse topological order, so member rows for all
                    // successors are complete before row k is built.
                    for (k = nodeCount - 1; k > -1; --k)
                    {
                        for (level = 0; level < nodeCount; ++level)
                            member[k][level] = false;
                        member[k][k] = true;
                        markedExpected[k] = true;
                        u = nodes[k];
                        for (Edge e = u.FirstOutEdge; e != null; e = e.NextOutEdge)
                        {
                            v = e.Target;
                            int l = orderIndex[v.Index];

                            // Out-edges are sorted by target position, so a target already marked
                            // was reached through an earlier target and adds nothing new.
                            if (!markedExpected[l])
                            {
                                for (int y = l; y < nodeCount; y++)
                                {
                                    if (member[l][y] && !markedExpected[y])
                                    {
                                        markedExpected[y] = true;
                                        member[k][y] = true;
                                    }
                                }
                            }

                            // Edge u->v is transitive when some node strictly between them in
                            // topological order is reachable from u and reaches v.
                            for (int i = k + 1; i < l; i++)
                            {

                                if (member[k][i] && member[i][l])
                                {
                                    if(transitiveEdges != null) {
                                        // Scans the shorter of the two adjacency lists; parallel
                                        // edges from u to v are all handled together.
                                        if (v.InDegree < u.OutDegree) 
                                        {
                                            for (Edge f = v.FirstInEdge; f != null; f = f.NextInEdge)
                                            {
                                                // marked stops an edge found through several
                                                // intermediate nodes from being added more than
                                                // once.
                                                if(f.Source == u && !marked[f.Index]) {
                                                    marked[f.Index] = true;
                                                    transitiveEdges.Add(f);
                                                }
                                            }
                                        } else
                                        {
                                            for (Edge f = u.FirstOutEdge; f != null; f = f.NextOutEdge)
                                            {
                                                if(f.Target == v && !marked[f.Index]) {
                                                    marked[f.Index] = true;
                                                    transitiveEdges.Add(f);
                                                }
                                            }
                                        }
                                    } else
                                    {
                                        if (v.InDegree < u.OutDegree)
                                        {
                                            for (Edge f = v.FirstInEdge; f != null; f = f.NextInEdge)
                                            {
                                                // Removes the edge while still iterating its list
                                                // from f; this depends on a removed edge keeping its
                                                // NextInEdge link.
                                                if (f.Source == u)
                                                    graph.RemoveEdge(f);
                                            }
                                        } else
                                        {
                                            for (Edge f = u.FirstOutEdge; f != null; f = f.NextOutEdge)
                                            {
                                                if(f.Target == v)
                                                    graph.RemoveEdge(f);
                                            }
                                        }
                                    }

                                }

                            }
                        }

                        // Clears the marks for this row only, so markedExpected is all false
                        // before the next k.
                        for (int i = k; i < nodeCount; i++)
                        {
                            if (member[k][i])
                                markedExpected[i] = false;
                        }

                    }
                }



        }


        /// <summary>
        /// Greedily splits the nodes of the given order into chains.
        /// </summary>
        /// <param name="order">The nodes to split; the list is emptied.</param>
        /// <param name="chains">Receives the created chains.</param>
        private static void PartitionToChains(NodeList order, YList chains) 
        {
            // Greedy, not a minimum chain cover: each chain begins at the first remaining node and
            // takes the next node in order that is a direct successor of the chain's last node.
            while (!order.IsEmpty()) 
            {
                NodeList chain = new NodeList();
                Node v = order.FirstNode();
                order.Remove(v);
                chain.Add(v);

                Node u;
                INodeCursor nc = order.Nodes();
                while (nc.Ok) 
                {
                    u = nc.Node;
                    if (v.GetEdgeTo(u) != null) 
                    {
                        order.Remove(u);
                        chain.Add(u);
                        v = u;
                    }
                    nc.Next();
                }
                chains.Add(chain);
            }
        }

        /// <summary>
        /// Assigns for each node the bundle in which it is contained.
        /// </summary>
        private static int[][] IndexChains(NodeList[] chains, NodeList order, int[] orderIndex)
        {
            // Indexed by topological position, not node index.
            int[] nodeBundleMap = new int[orderIndex.Length];
            int[][] trace;
            int i;
            
            // Map nodes to bundle index.
            for (i = 0; i < chains.Length; ++i)
            {
                INodeCursor nc = chains[i].Nodes();
                while (nc.Ok)
                {
                    nodeBundleMap[orderIndex[nc.Node.Index]] = i;
                    nc.Next();
                }
            }
            
            trace = (int[][]) LangSupport.NewJaggedArray(typeof(int), chains.Length, nodeBundleMap.Length);
            INodeCursor nodeCursor;

            for (i = 0; i < chains.Length; i++)
            {
                for (int j = 0; j < nodeBundleMap.Length; j++)
                {
                    trace[i][j] = int.MaxValue;
                }
            }
            nodeCursor = order.Nodes();
            // Goes backwards through the topological order, so the rows of every successor are
            // final before the node reading them.
            nodeCursor.ToLast();
            
            while (nodeCursor.Ok)
            {
                int pos = orderIndex[nodeCursor.Node.Index];
                IEdgeCursor ec = nodeCursor.Node.GetOutEdgeCursor();
                while (ec.Ok)
                {
                    int p = orderIndex[ec.Edge.Target.Index];                      
                    // When this is false the target is already reachable through an earlier
                    // out-edge (out-edges are sorted), so merging it is skipped.
                    if (p <= trace[nodeBundleMap[p]][p])
                    {
                        for(int t = 0; t < chains.Length; t++) {
                            trace[t][pos] = Math.Min(trace[t][pos], trace[t][p]);
                        }
                    }
                    ec.Next();
                }
                // A node reaches itself, so its own chain entry is its position.
                trace[nodeBundleMap[pos]][pos] = pos;
                nodeCursor.Prev();
            }

            return trace;
        }

        /// <summary>
        /// Topologically sorts the graph.
        /// </summary>
        private static int[] TopologicalOrder(Graph graph)
        {
            int[] order = new int[graph.NodeCount];

            if (!NodeOrders.Topological(graph, order))
            {
                throw new InvalidGraphStructureException("Graph must be acyclic for this operation");
            }
        
            // Sort the outgoing edges of each node by the topological order of their targets.
            graph.SortEdges(null, Comparers.CreateIntDataTargetComparer(Maps.CreateIndexNodeMap(order)));
            return order;
        }
        #endregion

    }
}
