namespace zaldaNia.jalsaTro.Algorithms {
    /// <summary>
    ///Helper class to partition a graph into independent node sets.
    /// </summary>
    public class IndependentSets {
        private IndependentSets() {
        }

        /// <summary>
        ///Splits the nodes of the graph into independent sets, computed one after the other
        ///on the part of the graph that is not yet covered.
        /// </summary>
        public static NodeList[] GetIndependentSets(Graph graph) {
            // Collects the sets in order; each later set is independent only in the graph left
            // after hiding the earlier ones.
            YList sets = new YList();
            GraphHider hider = new GraphHider(graph);

            while (!graph.Empty) {
                NodeList set = GetIndependentSet(graph);
                sets.Add(set);
                for (INodeCursor nc = set.Nodes(); nc.Ok; nc.Next()) {
                    // Edges are hidden before the nodes so no edge is left pointing at a hidden
                    // node.
                    hider.Hide(nc.Node.GetEdgeCursor());
                }
                hider.Hide(set);
            }
            // Restores every hidden node and edge, so the caller's graph comes back unchanged; an
            // exception before this point would leave it partly hidden.
            hider.UnhideAll();

            return (NodeList[]) sets.ToArray(new NodeList[sets.Count]);
        }

        /// <summary>
        ///Greedily computes an independent set, always taking a node of minimal remaining degree.
        /// </summary>
        public static NodeList GetIndependentSet(Graph graph) {
            NodeList result = new NodeList();
            // Priorities start as the full degree, counting in- and out-edges, so a self-loop or
            // parallel edges raise a node's priority.
            BHeapIntNodePQ queue = new BHeapIntNodePQ(graph);

            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
                Node v = nc.Node;
                queue.Add(v, v.Degree);
            }

            // Marks nodes that are taken or excluded; indexed by node, so node indices must be
            // dense in 0..NodeCount-1.
            INodeMap marked = Maps.CreateIndexNodeMap(new bool[graph.NodeCount]);

            while (!queue.Empty) {
                Node v = queue.RemoveMin();
                result.Add(v);
                marked.SetBool(v, true);

                // the neighbors of v will be removed, so their unmarked neighbors lose a degree
                for (INodeCursor nc = v.GetNeighborCursor(); nc.Ok; nc.Next()) {
                    Node u = nc.Node;
                    if (!marked.GetBool(u)) {
                        for (INodeCursor wc = u.GetNeighborCursor(); wc.Ok; wc.Next()) {
                            Node w = wc.Node;
                            if (!marked.GetBool(w)) {
                                int priority = queue.GetPriority(w);
                                // A node w next to several removed neighbours loses one for each;
                                // for example degree 3 with two removed neighbours drops to 1.
                                queue.ChangePriority(w, priority - 1);
                            }
                        }
                    }
                }

                // Neighbours are removed only after all degree updates, since the update loop must
                // still see them unmarked.
                for (INodeCursor nc = v.GetNeighborCursor(); nc.Ok; nc.Next()) {
                    Node u = nc.Node;
                    if (!marked.GetBool(u)) {
                        queue.Remove(u);
                        marked.SetBool(u, true);
                    }
                }
            }
            // On an empty graph the queue is empty and an empty list is returned.
            return result;
        }
    }
}
