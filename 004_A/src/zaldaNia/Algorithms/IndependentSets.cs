using System.Collections.Generic;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms 
{
    /// <summary>
    /// Provides useful methods for handling independent sets in undirected graphs.
    /// </summary>
    public static class IndependentSets 
    {
        /// <summary>
        /// Calculate independent sets for a given conflict graph.
        /// Each node set of the returned array contains nodes that make up an independent set within the given graph <code>conflictGraph</code>.
        /// This is implemented by consecutively calling <see cref="GetIndependentSet"/>.
        /// </summary>
        /// <param name="conflictGraph">the graph for which to find independent sets</param>
        /// <returns>an array of NodeLists containing nodes of <c>conflictGraph</c> that make up an independent set</returns>
        public static NodeList[] GetIndependentSets(Graph conflictGraph) 
        {
            // Each pass produces one independent set. Its nodes and their edges are hidden before
            // the next pass, so later sets come only from the remaining nodes.
            List<NodeList> list = new List<NodeList>();
            // The hider records everything it hides, so the caller's graph is restored at the end
            // even though the loop empties it.
            LayoutGraphHider hider = new LayoutGraphHider(conflictGraph);
            while (!conflictGraph.Empty) 
            {
                NodeList layer = GetIndependentSet(conflictGraph);
                list.Add(layer);

                // Edges are hidden before their end nodes so that each node is hidden with no
                // incident edges left.
                for (INodeCursor nodeCursor = layer.Nodes(); nodeCursor.Ok; nodeCursor.Next()) 
                    hider.Hide(nodeCursor.Node.GetEdgeCursor());

                hider.Hide(layer);
            }
            // All nodes and edges come back here. The returned sets refer to the original node
            // objects.
            hider.UnhideAll();
            return list.ToArray();
        }

        /// <summary>
        /// Calculates an independent set for a given conflict graph.
        /// The returned node set contains nodes of the given conflict graph that make up an independent set.
        /// </summary>
        /// <param name="conflictGraph">the graph for which to find an independent set</param>
        /// <returns>a NodeLists containing nodes of <c>conflictGraph</c> that make up an independent set</returns>
        public static NodeList GetIndependentSet(Graph conflictGraph) 
        {
            NodeList independentSet = new NodeList();
            // Each node is keyed by its current degree, so Pop chooses among nodes by how many
            // still-live neighbours they have.
            BucketNodeQueue heap = new BucketNodeQueue(conflictGraph);
            for (INodeCursor nodeCursor = conflictGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) 
            {
                Node node = nodeCursor.Node;
                heap.Assign(node, node.Degree);
            }

            // Marks nodes that are either in the set or excluded as a neighbour of a chosen node.
            // Such nodes must never be picked or updated again.
            INodeMap nodesInSet = Maps.CreateIndexNodeMap(new bool[conflictGraph.NodeCount]);
            while (!heap.IsReady()) 
            {
                Node node = heap.Pop();
                independentSet.Add(node);
                nodesInSet.SetBool(node, true);

                // Each unmarked neighbour is about to be removed. Every unmarked node next to it
                // therefore loses one live neighbour, and its key is lowered by one. Example: a
                // node adjacent to two removed neighbours goes from key 5 to 3.
                for (INodeCursor nodeCursor1 = node.GetNeighborCursor(); nodeCursor1.Ok; nodeCursor1.Next()) 
                {
                    Node neighbor = nodeCursor1.Node;
                    if (nodesInSet.GetBool(neighbor))
                        continue;

                    for (INodeCursor neighborCursor = neighbor.GetNeighborCursor(); neighborCursor.Ok; neighborCursor.Next()) 
                    {
                        Node secondNeighbor = neighborCursor.Node;
                        // Marked nodes are already out of the queue, so their keys are skipped.
                        if (nodesInSet.GetBool(secondNeighbor))
                            continue;

                        int value = heap.IndexOf(secondNeighbor);
                        heap.Push(secondNeighbor, value - 1);
                    }
                }

                // This must run after the key updates. If neighbours were marked first, the loop
                // above would skip them and leave stale degrees on their neighbours.
                for (INodeCursor nodeCursor2 = node.GetNeighborCursor(); nodeCursor2.Ok; nodeCursor2.Next()) 
                {
                    Node nextNode = nodeCursor2.Node;
                    if (nodesInSet.GetBool(nextNode))
                        continue;

                    // Removing and marking the neighbours keeps them out of the set, which is what
                    // keeps it independent.
                    heap.Remove(nextNode);
                    nodesInSet.SetBool(nextNode, true);
                }
            }
            return independentSet;
        }
    }
}
