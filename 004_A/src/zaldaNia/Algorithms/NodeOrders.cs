using System;
using zaldaNia.Algorithms.Util;

/**
 * Algorithms on node orders (topological sorting, St-order).
 */

namespace zaldaNia.Algorithms 
{
    /// <summary>
    /// Includes various methods for computing and evaluating node (total) orders.
    /// </summary>
    public static class NodeOrders
    {
#region st graph
        /// <summary>
        /// Computes a topological sort order of a DAG.  
        /// The returned order assigns each node of the input graph a position such that <c>order[a]</c> is smaller than
        /// <c>order[b]</c> for each edge <c>(a)->(b)</c> of the graph.
        /// </summary>
        /// <param name="graph">the input DAG</param>
        /// <param name="order">array that takes the position of each node, indexed by node index.</param>
        /// <returns><c>true</c> if there exists a topological sort order of graph, i.e. graph is a DAG, <c>false</c> otherwise</returns>
        public static bool Topological(Graph graph, int[] order) {
            return TopologicalSortDagAlg(graph, order);
        }

		/// <summary> 
        /// Computes a list of the nodes in <c>graph</c> in topological sort order 
        /// if this order exists. 
        /// </summary>
        /// <param name="graph">the DAG we sort nodes for</param>
        /// <returns>a list of all nodes in graph in topological sort order</returns>
        /// <exception cref="ArgumentException">if <c>graph</c> is not a DAG</exception>
        /// <seealso cref="Topological(Graph, int[])"/>
        public static NodeList Topological(Graph graph) {
            int[] o = new int[graph.N];
            if (!Topological(graph, o))
                throw new System.ArgumentException("Graph is not acyclic");
            return ToNodeList(graph, o);
        }

        /// <summary>
        /// Assigns each node of <code>graph</code> the number of its completion time during a directed depth-first search.
        /// The search starts at the first node without incoming edges and is continued from each node that has not been
        /// reached so far.
        /// </summary>
        /// <param name="graph">the input graph.</param>
        /// <param name="order">array that takes the completion number of each node, indexed by node index. Numbering
        /// starts from 0.</param>
        /// <seealso cref="Dfs"/>
        public static void DfsCompletion(Graph graph, int[] order) {
            new DfsCompletionOrder().ComputeOrder(graph, order);
        }
        
        /// <summary>
        /// Returns the nodes of <code>graph</code> in the order of their completion during a directed depth-first search.
        /// </summary>
        /// <param name="graph">the input graph.</param>
        /// <returns>list of all nodes in <code>graph</code> with respect to the DFS numbering.</returns>
        /// <seealso cref="DfsCompletion(Graph, int[])"/>
        public static NodeList DfsCompletion(Graph graph) {
            return new DfsCompletionOrder().ComputeCompletionList(graph);
        }

		/// <summary> 
        /// <para>
        /// Computes an st-order of <paramref name="graph"/>.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Only valid for 2-connected graphs.
        /// </remarks>
        /// <param name="graph">the input graph</param>
        /// <param name="stOrder">array that takes the st-order defined on nodes of graph, indexed by node index.
        /// </param>
        /// <param name="stEdge">if desired by the caller, an edge that is to be used as start edge for the construction
        /// of the order; otherwise, i.e. in most cases, <code>null</code></param>
        public static void St(Graph graph, int[] stOrder, Edge stEdge = null) {
            if (stEdge == null) 
            {
                SetStOrderFromPreOrder(new CycleFinder(graph).FindFirstCycle(), stOrder);
            }
            else 
            {
                SetStOrderFromPreOrder(new CycleFinder(graph).FindCycleThroughEdge(stEdge), stOrder);
            }
        }
        /// <summary>
        /// Computes an st-order of <paramref name="graph"/> and returns its nodes in this order.
        /// </summary>
        /// <param name="graph">the input graph</param>
        /// <returns>the nodes of the graph in st-order</returns>
        /// <seealso cref="St(Graph, int[], Edge)"/>
        public static NodeList St(Graph graph) {
            return new CycleFinder(graph).FindFirstCycle();
        }
#endregion

        /// <summary>
        /// Converts an order given as array indexed by node index into a list of nodes in this order.
        /// </summary>
        /// <param name="graph">the graph the order is defined on</param>
        /// <param name="order">the position of each node, indexed by node index</param>
        /// <returns>the nodes of the graph in the given order</returns>
		public static NodeList ToNodeList(Graph graph, int[] order) {
            Node[] nodeList = new Node[graph.NodeCount];
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                int nodeNumber = node.Index;
                nodeList[order[nodeNumber]] = node;
            }
            return new NodeList(nodeList);
        }

        /// <summary>
        /// Stores the values of <paramref name="order"/> in <paramref name="result"/> for the nodes of the graph in
        /// their iteration order.
        /// </summary>
        /// <see cref="NodeOrders.ToNodeList(Graph, int[])"/> 
        public static void ToNodeMap(Graph graph, int[] order, INodeMap result) {
            int resultCounter = 0;
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                result.SetInt(nodeCursor.Node, order[resultCounter]);
                resultCounter++;
            }
        }

        /// <summary> 
        /// Stores the position of each node of <paramref name="order"/> in <paramref name="result"/>.
        /// </summary>
        public static void ToNodeMap(NodeList order, INodeMap result) {
            int resultCounter = 0;
            for (INodeCursor nodeCursor = order.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                result.SetInt(nodeCursor.Node, resultCounter);
                resultCounter++;
            }
        }
#region helper methods
		/// <summary>
		/// Sets the information about the 'preorder' of a node in an
		/// array.
		/// </summary>
        /// <param name="preOrder">the nodes in st-order</param>
        /// <param name="order">int array where the st-order will be stored. <code>order[a]=i
        /// </code> denotes that node a is the i-th node in the order.</param>
        private static void SetStOrderFromPreOrder(NodeList preOrder, int[] order) {
            int stOrderCounter = 0;
            for (INodeCursor nodeCursor = preOrder.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                order[nodeCursor.Node.Index] = stOrderCounter;
                stOrderCounter++;
            }
        }

#endregion

        #region the worker methods (TopologicalSortDag and ...)
        /// <summary>
        /// THE MAIN WORKER METHOD TO COMPUTE TOPOLOGICAL SORTS!!!
        /// </summary>
        private static bool TopologicalSortDagAlg(Graph graph, int[] order) {
            int[] arrayIndegrees = new int[graph.NodeCount];

            NodeQueue sources = new NodeQueue(graph.NodeCount);
            int counter = 0;
            for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                var position = node.Index;
                int inDegree= node.InDegree;
                arrayIndegrees[position] = inDegree;
                if (inDegree == 0)
                    sources.Push(node);
                order[position] = -1;
            }
            while (!sources.IsEmpty()) {
                Node node = (Node) sources.Pop();
                int nodeIndex = node.Index;
                order[nodeIndex] = counter++;
                for (Edge firstOutEdge = node.FirstOutEdge; firstOutEdge != null; firstOutEdge = firstOutEdge.NextOutEdge) {
                    Node target = firstOutEdge.Target;
                    if (--arrayIndegrees[target.Index] == 0)
                        sources.Push(target);
                }
            }
            return counter == graph.NodeCount;
        }
        #endregion

        private class DfsCompletionOrder 
        {
            private const sbyte Unvisited = 0;
            private const sbyte NotFinished = -1;
            private const sbyte Finished = -2;
            private const int WhiteNum = -1;
            private const int GreyNum = -2;
            private const int BlackNum = -3;
            
            private int counter;
            
            internal void ComputeOrder(Graph graph, int[] order) {
                /*First, mark all nodes n as not yet visited*/
                for (int index = graph.N - 1; index >= 0; index --) 
                {
                    order[index] = WhiteNum;
                }
                Edge[] edgeStack = new Edge[graph.N];
				
                /*Dfs building the order*/
                counter = 0;
                for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
                {
                    Node node = nodeCursor.Node;
                    if (node.InDegree == 0) 
                    {
                        DfsOrderStep(node, edgeStack, order);
                        break;
                    }
                }
                for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
                {
                    Node node = nodeCursor.Node;
                    if (order[node.Index] == WhiteNum) 
                    {
                        DfsOrderStep(node, edgeStack, order);
                    }
                }
            }
            
            internal NodeList ComputeCompletionList(Graph graph) {
                NodeList nodeList = new NodeList();
                sbyte[] order = new sbyte[graph.N];
                Edge[] edgeStack = new Edge[graph.N];
                
                for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
                {
                    Node node = nodeCursor.Node;
                    if (node.InDegree == 0) 
                    {
                        DfsListStep(node, edgeStack, order, nodeList);
                        break;
                    }
                }
                for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
                {
                    Node node = nodeCursor.Node;
                    if (order[node.Index] == Unvisited)
                        DfsListStep(node, edgeStack, order, nodeList);
                }
                return nodeList;
            }
            
            private void DfsOrderStep(Node node, Edge[] edges, int[] order) {
                if (node.OutDegree == 0) 
                {
                    order[node.Index] = counter ++;
                    return;
                }
                int currentEdgeCounter = 0;
                order[node.Index] = GreyNum;
                edges[0] = node.FirstOutEdge;
                while (currentEdgeCounter >= 0) 
                {
                    // follow outgoing edges of the current nodes until all nodes considered are completed, i.e. have been continued 
                    // from all outcoming edges
                    Edge edge = edges[currentEdgeCounter];
                    Node target = edge.Target;
                    int targetNumber = target.Index;
                    if (order[targetNumber] == WhiteNum) 
                    {
                        // target is not visited yet, it is colored white
                        if (target.OutDegree == 0) 
                        {
                            // target has no outgoing edges, so it is completed immediately
                            // don't include it in the stack
                            order[targetNumber] = counter++;
                        }
                        else 
                        {
                            // target has outgoing edges, we color it grey and have to go ahead with its outgoing edges 
                            order[targetNumber] = GreyNum;
                            edges[currentEdgeCounter + 1] = target.FirstOutEdge;
                            currentEdgeCounter++;
                        }
                    }
                    else 
                    {
                        // target is already visited, go to the next outgoing edge
                        Edge nextOutEdge = edge.NextOutEdge;
                        if (nextOutEdge == null) 
                        {
                            // all outgoing edges have been examined, the source node is completed
                            order[edge.Source.Index] = counter++;
                            currentEdgeCounter--;
                        }
                        else 
                        {
                            edges[currentEdgeCounter] = nextOutEdge;
                        }
                    }
                }
            }
            
            private void DfsListStep(Node node, Edge[] edges, sbyte[] state, NodeList list) {
                if (node.OutDegree == 0) 
                {
                    state[node.Index] = Finished;
                    list.Add(node);
                    return;
                }
                int in_int = 0;
                state[node.Index] = NotFinished;
                edges[0] = node.FirstOutEdge;
                while (in_int >= 0) 
                {
                    Edge edge = edges[in_int];
                    Node target = edge.Target;
                    int targetIndex = target.Index;
                    if (state[targetIndex] == Unvisited) 
                    {
                        if (target.OutDegree == 0) 
                        {
                            state[targetIndex] = Finished;
                            list.Add(target);
                        }
                        else 
                        {
                            state[targetIndex] = NotFinished;
                            edges[in_int + 1] = target.FirstOutEdge;
                            in_int++;
                        }
                    }
                    else 
                    {
                        Edge edge1 = edge.NextOutEdge;
                        if (edge1 == null) 
                        {
                            state[edge.Source.Index] = Finished;
                            list.Add(edge.Source);
                            in_int--;
                        }
                        else 
                        {
                            edges[in_int] = edge1;
                        }
                    }
                }
            }
        }
    }
}
