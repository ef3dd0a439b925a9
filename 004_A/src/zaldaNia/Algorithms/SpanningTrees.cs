using System;

using zaldaNia.Algorithms.Util;
using Comparers = zaldaNia.Algorithms.Util.Comparers;

namespace zaldaNia.Algorithms
{
    /// <summary>
    /// Algorithms for spanning trees.
    /// </summary>
    public static class SpanningTrees
    {
        /// <summary>
        /// The minimum spanning tree algorithm to use.
        /// </summary>
        public static EdgeList Minimum(Graph graph, IDataProvider cost)
        {
            // Prim needs no edge sort, and every node enters the queue, so disconnected graphs
            // also get a spanning forest.
            return Prim(graph, cost);
        }

        /// <summary>
        /// Kruskal's algorithm for computing spanning trees with minimal edge cost.
        /// </summary>
        /// <param name="graph">the undirected graph.</param>
        /// <param name="cost">the edge cost function.</param>
        /// <returns>the minimum spanning tree of <paramref name="graph"/> with edge cost determined by <paramref name="cost"/>.</returns>
        public static EdgeList Kruskal(Graph graph, IDataProvider cost)
        {
            EdgeList result = new EdgeList();
            NodeSets uf = new NodeSets(graph);
            Kruskal(new EdgeList(graph.GetEdgeCursor()), cost, uf, result);
            return result;
        }

        // implementation of Kruskal's algorithm in terms of union-find.
        static void Kruskal(EdgeList edgeList, IDataProvider cost, NodeSets uf, EdgeList result)
        {
            // Edges are tried cheapest first; an edge joins the result only if it links two
            // different sets, which keeps the result free of cycles.
            edgeList.Sort(Comparers.CreateDoubleDataComparer(cost));
            IEdgeCursor cursor = edgeList.Edges();
            while (cursor.Ok)
            {
                Edge edge = cursor.Edge;
                Node v = edge.Source;
                Node w = edge.Target;
                if (!uf.AreInSameSet(v, w))
                {
                    result.Add(edge);
                    uf.Union(v, w);
                }
                cursor.Next();
            }
        }

        /// <summary>
        /// Prim's algorithm to compute the minimum spanning tree.
        /// </summary>
        /// <remarks>
        /// Prim introduced a novel way to implement the following wave propagation method. Start a wave at any node in
        /// the graph. With each round of the wave, expand the tree by one node. This is done by finding the shortest edge
        /// that connects some node which is already part of the wave with a node that has not yet been visited. The new
        /// node is visited and added to the wave. The intuition behind this algorithm is that an edge from the wave to
        /// a node will be part of an minimum spanning tree if its the shortest such edge.
        /// During execution of the algorithm, each node not visited stores
        /// the reduced cost needed to propagate the wave from some already visited node into itself. As expanding the wave by one 
        /// node only requires recomputing new edge costs along edges adjacent to that node, this algorithm can be implemented in
        /// O(n*logn + m).
        /// </remarks>
        /// <param name="graph">the graph. the input graph of the algorithm.</param>
        /// <param name="cost">the edge-cost-array. the costs for all edges.</param>
        /// <returns>A list containing the edges of the minimum spanning tree. </returns>
        public static EdgeList Prim(Graph graph, IDataProvider cost)
        {

            EdgeList result = new EdgeList();
            DistancePriorityQueue queue = new DistancePriorityQueue(graph);
            double[] minCost = new double[graph.N];
            // Positive infinity marks a node no visited node has reached yet; negative infinity,
            // set below, marks a node already in the tree.
            ArrayUtilities.FillDoubles(minCost, double.PositiveInfinity);
            Edge[] edge = new Edge[graph.N];

            // initialize heap with cost equal infinity
            {
                INodeCursor nc = graph.GetNodeCursor();
                while (nc.Ok)
                {
                    queue.Add(nc.Node, double.PositiveInfinity);
                    nc.Next();
                }
            }

            while (!queue.IsEmpty())
            {
                // A node removed at infinity starts a new component, so no edge is added for it
                // and the result becomes a forest on disconnected graphs.
                Node v = queue.RemoveMin();
                int index = v.Index;
                // add edge to results
                if (minCost[index] != double.PositiveInfinity)
                {
                    result.Add(edge[index]);
                }
                // implicitly set to black / labeled
                minCost[index] = double.NegativeInfinity;

                // propagate the wave from newly colored node.
                for (Edge e = v.FirstOutEdge; e != null; e = e.NextOutEdge)
                {
                    Node w = e.Target;
                    int windex = w.Index;
                    double edgeCost = cost.GetDouble(e);
                    if (edgeCost < minCost[windex])
                    {
                        // v may be reached faster from within mst (the wave) than previously so update it.
                        queue.DecreaseKey(w, edgeCost);
                        minCost[windex] = edgeCost;
                        edge[windex] = e; // store edge that now connects w with mst.
                    }
                }
                for (Edge e = v.FirstInEdge; e != null; e = e.NextInEdge)
                {
                    Node w = e.Source;
                    int windex = w.Index;
                    double edgeCost = cost.GetDouble(e);
                    if (edgeCost < minCost[windex])
                    {
                        // v may be reached faster from within mst (the wave) than previously so update it.
                        queue.DecreaseKey(w, edgeCost);
                        minCost[windex] = edgeCost;
                        edge[windex] = e; // store edge that now connects w with mst.
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Computes a spanning tree by taking the edges in graph order and adding each edge that connects two different components.
        /// </summary>
        /// <param name="graph">the graph. the input graph of the algorithm.</param>
        /// <returns>A list containing the edges of the generated spanning tree. </returns>
        public static EdgeList Uniform(Graph graph)
        {
            // Same union-find scheme as Kruskal, only without sorting, so the result depends on
            // the order of the edge cursor.
            EdgeList result = new EdgeList();
            NodeSets mbUnionFind = new NodeSets(graph);
            IEdgeCursor ec = graph.GetEdgeCursor();
            while (ec.Ok)
            {
                Edge edge = ec.Edge;
                Node v = edge.Source;
                Node w = edge.Target;
                if (!mbUnionFind.AreInSameSet(v, w))
                {
                    result.Add(edge);
                    mbUnionFind.Union(v, w);
                }
                ec.Next();
            }
            return result;
        }

        /// <summary>
        /// Determines the cost of the tree given as an edge list for a given edge cost.
        /// </summary>
        /// <returns>the Cost of the spanning tree in the given map edgeCost</returns>
        public static Double Cost
            (EdgeList treeEdges, IDataProvider edgeCost)
        {
            double cost = 0;
            IEdgeCursor treeEdgeCursor = treeEdges.Edges();
            while (treeEdgeCursor.Ok)
            {
                Edge treeEdge = treeEdgeCursor.Edge;
                cost += edgeCost.GetDouble(treeEdge);
                treeEdgeCursor.Next();
            }
            return cost;
        }
    }
}
