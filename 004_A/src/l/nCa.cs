/*
 * Produces a depth-first finishing order of a graph without recursion, optionally following only
 * the edges a filter accepts. Every node with no accepted incoming edge starts a search, and the
 * visit state of each node is kept in a temporary node map.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed class nCa
    {
        /// <summary>
        /// The three visit states are compared by reference. Unvisited is null, so the search
        /// relies on the map returning null for nodes that were never set.
        /// </summary>
        private static readonly System.Object Unvisited = null;
        private static readonly System.Object InProgress = new System.Object();
        private static readonly System.Object Done = new System.Object();

        /// <summary>
        /// Starts a depth-first search at every node without accepted incoming
        /// edges and returns the nodes in the order in which they are finished.
        /// If <paramref name="edgeFilter"/> is <c>null</c>, all edges are used.
        /// </summary>
        public static DO b(zaldaNia.jalsaTro.Algorithms.Graph graph, Ds edgeFilter)
        {
            DO stack = new DO();
            DO result = new DO();
            DC state = graph.EX();
            DM nodes = graph.Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                int incomingCount = 0;
                // Without a filter, the node's w count is used as its incoming edge count. With a
                // filter, only accepted incoming edges count.
                if (edgeFilter == null)
                {
                    incomingCount = node.w;
                }
                else
                {
                    Di incoming = node.WR();
                    while (incoming.r)
                    {
                        if (edgeFilter.K(incoming.T))
                        {
                            incomingCount++;
                        }
                        incoming.e();
                    }
                }
                if (incomingCount == 0)
                {
                    // An explicit stack replaces recursion. A node popped while unvisited is
                    // marked in progress and pushed back below its unvisited targets; when it is
                    // popped again it is finished and added with R. Example: for an edge a to b, a
                    // goes back on the stack with b above it, so b finishes first.
                    stack.g(node);
                    while (!stack.S)
                    {
                        DH current = (DH) stack.u();
                        if (state.l(current) == InProgress)
                        {
                            state.U(current, Done);
                            result.R(current);
                        }
                        else if (state.l(current) == Unvisited)
                        {
                            state.U(current, InProgress);
                            stack.g(current);
                            Di outgoing = current.WM();
                            while (outgoing.r)
                            {
                                Dp edge = outgoing.T;
                                if (edgeFilter == null || edgeFilter.K(edge))
                                {
                                    DH target = edge.A;
                                    if (state.l(target) == Unvisited)
                                    {
                                        stack.g(target);
                                    }
                                }
                                outgoing.e();
                            }
                        }
                    }
                }
                nodes.e();
            }
            // The state map is given back to the graph before returning.
            graph.nk(state);
            return result;
        }
    }
}
