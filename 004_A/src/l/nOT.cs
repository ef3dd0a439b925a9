using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// Base class for a topological numbering algorithm that repeatedly picks a node
    /// with the fewest edges to nodes that have not been numbered yet.
    /// </summary>
    internal class nOT
    {
        /// <summary>
        /// Fixed seed, so the random tie-breaking yields the same order on every run for the same
        /// graph.
        /// </summary>
        protected long seed = 1306737L;

        // the graph this algorithm actually works on
        protected Graph graph;

        // whether the next node is picked at random among the candidates
        protected bool directionAware;

        // the number of edges to unvisited nodes for every node
        protected int[] numberOfParents;

        // whether a node has been visited or not
        protected bool[] visited;

        // the nodes that have not been numbered yet
        protected DX closestSinks;

        // the unvisited neighbors of the node numbered last
        protected DX sources;

        // the nodes with the fewest edges to unvisited nodes
        protected DX innerSinks;

        protected Mp idProvider;

        /// <summary>
        /// Must be called before TK: it sizes all per-node arrays by the graph's node count and
        /// recreates the random source from the fixed seed.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void fu(Graph graph)
        {
            this.graph = graph;
            this.numberOfParents = new int[graph.R];
            this.visited = new bool[graph.R];
            this.closestSinks = new DB(graph.R);
            this.sources = new DB(graph.R);
            this.innerSinks = new DB(graph.R);
            this.idProvider = new Mp(seed);
        }

        /// <summary>
        /// Sets whether the next node is picked at random among the candidates.
        /// </summary>
        /// <param name="directionAware"></param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(bool directionAware)
        {
            this.directionAware = directionAware;
        }

        /// <summary>
        /// Computes a topological order on this graph and adds the nodes in that order
        /// to the given sequencer.
        /// </summary>
        /// <param name="sequencer"></param>
        public virtual void TK(DO sequencer)
        {
            // Resets the counters and visited flags first, so TK can run again on the same graph.
            computeNumberOfParents();
            sequencer.Clear();
            this.closestSinks.Clear();
            DM nodes = this.graph.Eu();
            while (nodes.r)
            {
                closestSinks.Add(nodes.c);
                nodes.e();
            }
            if (closestSinks.S)
            {
                return;
            }
            // The first pick comes from all nodes; a nonempty list always yields at least one
            // candidate, so the candidate list is not empty here.
            fillClosestSinks(closestSinks, innerSinks);
            if (innerSinks.S)
            {
                throw new Exception("Graph consists only of directed circles");
            }
            nT(closestSinks, innerSinks, sources, sequencer);
            // Each round prefers the fewest-edge neighbors of the node just numbered, and falls
            // back to all remaining nodes only when it has none.
            while (!closestSinks.S)
            {
                // Every pass numbers exactly one node, so the loop runs once per remaining node.
                fillClosestSinks(sources, innerSinks);
                if (innerSinks.S)
                {
                    fillClosestSinks(closestSinks, innerSinks);
                }
                if (innerSinks.S)
                {
                    throw new Exception("Graph contains a directed circle");
                }
                nT(closestSinks, innerSinks, sources, sequencer);
            }
        }

        /// <summary>
        /// Counts the incident edges of every node in the graph.
        /// </summary>
        protected virtual void computeNumberOfParents()
        {
            // Resets by index up to Q while the arrays are sized by R; edge counting below indexes
            // by node.k.
            for (int i = 0; i < this.graph.Q; i++)
            {
                numberOfParents[i] = 0;
                visited[i] = false;
            }
            Di li = this.graph.EC();
            while (li.r)
            {
                // Each edge counts for both of its end nodes, so direction is ignored and a
                // self-loop counts twice on one node.
                Dp edge = li.T;
                numberOfParents[edge.A.k]++;
                numberOfParents[edge.d.k]++;
                li.e();
            }
        }

        /// <summary>
        /// Search for the nodes with the minimum count in the given list.
        /// </summary>
        /// <param name="nodes">the nodes the method shall look for the minimum count in</param>
        /// <param name="o">the list which shall contain the nodes with minimum count
        /// after return</param>
        protected virtual void fillClosestSinks(DX nodes, DX o)
        {
            // Keeps only the ties for the smallest count seen so far; for counts 3,1,2,1 the
            // result holds the two nodes with 1. An empty input leaves the result empty.
            o.Clear();
            int nmp = int.MaxValue;
            for(int i = 0; i < nodes.i; i++)
            {
                DH node = (DH)nodes.M(i);
                int numParents = this.numberOfParents[node.k];
                if (numParents < nmp)
                {
                    nmp = numParents;
                    o.Clear();
                }
                if (numParents == nmp)
                {
                    o.Add(node);
                }
            }
        }

        /// <summary>
        /// Obtains a randomly chosen element of the given list.
        /// </summary>
        /// <returns>the chosen node</returns>
        protected virtual DH getFirst(DX list)
        {
            // An empty candidate list throws, so callers must ensure at least one candidate.
            if (list.i == 0)
                throw new Exception("Given an empty list!");
            int random = this.idProvider.Dy(list.i);
            return (DH)list.M(random);
        }

        /// <summary>
        /// Picks one of the candidates, removes it from the remaining nodes and adds it to
        /// the sequencer. Its unvisited neighbors are collected in the given list.
        /// </summary>
        /// <param name="nodes">the nodes that have not been numbered yet</param>
        /// <param name="innerSinks">the candidates to pick from</param>
        /// <param name="sources">receives the unvisited neighbors of the picked node</param>
        /// <param name="sequencer">to collect topologically sorted nodes</param>
        public virtual void nT(DX nodes, DX innerSinks, DX sources, DO sequencer)
        {
            DH node;
            if (directionAware)
            {
                node = this.getFirst(innerSinks);
            }
            else
            {
                // Without random picking the first candidate wins, which is the first minimum in
                // the scanned list's order.
                node = (DH)innerSinks.M(0);
            }
            // The picked node may come from the neighbor list, so it is looked up in the remaining
            // list and removed only if found.
            int index = nodes.IndexOf(node);
            if (index >= 0)
            {
                nodes.Remove(index);
            }
            sequencer.Add(node);
            sources.Clear();
            // Marked before its edges are walked, so its own count is not lowered through a
            // self-loop.
            this.visited[node.k] = true;
            Di edges = node.WW();
            while (edges.r)
            {
                Dp edge = edges.T;
                DH adjacentNode = edge.L(node);
                int nodeIdx = adjacentNode.k;
                if (!visited[nodeIdx])
                {
                    // Each edge to an unvisited neighbor lowers that neighbor's open-edge count
                    // once; parallel edges lower it once each.
                    --this.numberOfParents[nodeIdx];
                    sources.Add(adjacentNode);
                }
                edges.e();
            }
        }
    }
}
