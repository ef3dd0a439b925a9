/*
 * Accumulates edge betweenness by dependency propagation. For each source in the node list, a
 * forward search counts shortest paths to every reached node and records the edges that end those
 * paths. A backward pass over the nodes in reverse visit order then spreads each node's dependency
 * onto those edges. The unweighted method searches breadth-first by hop count; the weighted one
 * runs Dijkstra's search over edge costs with a 0.01 tie tolerance. Both add each source's shares
 * to the values already in the centrality map and dispose their index-based working maps at the
 * end.
 */
#pragma warning disable 1591
internal static class EdgeBetweennessCentrality
{
    /// <summary>
    /// Gathers the out-edges of the listed nodes in list order; an edge whose source is not in the
    /// list is left out, and a node listed twice contributes its edges twice.
    /// </summary>
    private static ObjectArrayList CollectOutEdges(System.Collections.Generic.IList<object> nodes)
    {
        ObjectArrayList edges = new ObjectArrayList();
        IToggleable nodeIterator = CollectionExtensions.AsIterator<object>(nodes);
        while (nodeIterator.IsEnabled())
        {
            for (zaldaNia.Algorithms.Edge edge = ((zaldaNia.Algorithms.Node)nodeIterator.GetValue()).FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
                edges.Add(edge);
            }
        }
        return edges;
    }

    /// <summary>
    /// Runs the unweighted search in undirected mode, so in-edges are followed too, with the listed
    /// nodes' out-edges as the edge list that is reset before each source.
    /// </summary>
    public static void ComputeEdgeBetweenness(zaldaNia.Algorithms.Graph graph, System.Collections.Generic.IList<object> nodes, zaldaNia.Algorithms.IEdgeMap centrality)
    {
        ComputeUnweighted(graph, nodes, CollectOutEdges(nodes), centrality, false);
    }

    /// <summary>
    /// Results are added to centrality rather than stored, so a map that starts at zero ends with
    /// the sum of per-source edge dependencies over every source in the node list.
    /// </summary>
    public static void ComputeUnweighted(zaldaNia.Algorithms.Graph graph, System.Collections.Generic.IList<object> nodes, System.Collections.Generic.IList<object> edges, zaldaNia.Algorithms.IEdgeMap centrality, bool directed)
    {
        // With no edges there is nothing to credit, and centrality is returned untouched.
        if (graph.EdgeCount == 0)
        {
            return;
        }
        int nodeCount = graph.N;
        // Path counts are doubles, so large counts lose precision instead of wrapping, and only an
        // overflow past double.MaxValue raises an error.
        zaldaNia.Algorithms.INodeMap pathCounts = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        // Hop distances, with -1 marking a node not yet reached from the current source.
        zaldaNia.Algorithms.INodeMap distances = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[nodeCount]);
        zaldaNia.Algorithms.INodeMap predecessorEdges;
        zaldaNia.Algorithms.IEdgeMap edgeDependencies;
        zaldaNia.Algorithms.INodeMap nodeDependencies;
        zaldaNia.Algorithms.AbortHandler abortHandler;
        // Per node, the edges that end a shortest path from the current source at that node; the
        // lists are replaced for every source.
        object[] predecessorLists = new ObjectArrayList[nodeCount];
        predecessorEdges = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(predecessorLists);
        edgeDependencies = zaldaNia.Algorithms.Util.Maps.CreateIndexEdgeMap(new double[graph.EdgeCount]);
        nodeDependencies = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
        IToggleable sourceIterator = CollectionExtensions.AsIterator<object>(nodes);
        zaldaNia.Algorithms.Node source;
        ObjectArrayList visitOrder;
        NodeQueue queue;
        IToggleable edgeIterator, nodeIterator;
        zaldaNia.Algorithms.Node node, current;
        zaldaNia.Algorithms.Edge outEdge;
        zaldaNia.Algorithms.Node target;
        ObjectArrayList targetPredecessors;
        zaldaNia.Algorithms.Edge inEdge;
        zaldaNia.Algorithms.Node neighbor;
        while (sourceIterator.IsEnabled())
        {
            // Checked once per source, before that source's state is reset and searched.
            abortHandler.Check();
            source = (zaldaNia.Algorithms.Node)sourceIterator.GetValue();
            visitOrder = new ObjectArrayList();
            edgeIterator = CollectionExtensions.AsIterator<object>(edges);
            // Reset per source; the backward pass writes each predecessor edge's share here before
            // adding it to centrality.
            while (edgeIterator.IsEnabled())
            {
                edgeDependencies.SetDouble(edgeIterator.GetValue(), 0d);
            }
            nodeIterator = CollectionExtensions.AsIterator<object>(nodes);
            while (nodeIterator.IsEnabled())
            {
                node = (zaldaNia.Algorithms.Node)nodeIterator.GetValue();
                predecessorEdges.Set(node, new ObjectArrayList());
                nodeDependencies.SetDouble(node, 0d);
                // The source starts with one path at distance 0, every other listed node with no
                // paths at -1, so the search can tell first visits.
                if ((object)node != (object)source)
                {
                    pathCounts.SetDouble(node, 0d);
                    distances.SetInt(node, -1);
                }
                else
                {
                    pathCounts.SetDouble(node, 1d);
                    distances.SetInt(node, 0);
                }
            }
            // Breadth-first order takes nodes by nondecreasing hop distance, and visitOrder keeps
            // that order for the backward pass.
            queue = new NodeQueue(nodeCount);
            queue.Append(source);
            while (!queue.IsEmpty())
            {
                current = (zaldaNia.Algorithms.Node)queue.Pop();
                visitOrder.Add(current);
                for (outEdge = current.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
                {
                    target = outEdge.Target;
                    // A first visit fixes the distance at one more than current's and queues the
                    // node once.
                    if (distances.GetInt(target) < 0)
                    {
                        queue.Append(target);
                        distances.SetInt(target, distances.GetInt(current) + 1);
                    }
                    // Only an edge that goes exactly one level farther lies on a shortest path, so
                    // self-loops and edges to equal or nearer levels add nothing. Example: a node
                    // at level 2 reached from two level-1 nodes with one path each ends with count
                    // 2 and both edges as predecessors; parallel edges count as separate paths.
                    if (distances.GetInt(target) == distances.GetInt(current) + 1)
                    {
                        // Written as a negated less-or-equal so that a sum that becomes infinity
                        // or NaN also throws before it is stored.
                        if (!(pathCounts.GetDouble(target) + pathCounts.GetDouble(current) <= double.MaxValue))
                        {
                            throw new System.ArithmeticException("Number of Paths between " + source + " and " + target + " overflows double");
                        }
                        pathCounts.SetDouble(target, pathCounts.GetDouble(target) + pathCounts.GetDouble(current));
                        targetPredecessors = (ObjectArrayList)predecessorEdges.Get(target);
                        targetPredecessors.Add(outEdge);
                        predecessorEdges.Set(target, targetPredecessors);
                    }
                }
                // In undirected mode in-edges are followed too, reaching their source nodes with
                // the same level and counting rules.
                if (!directed)
                {
                    for (inEdge = current.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
                    {
                        neighbor = inEdge.Source;
                        if (distances.GetInt(neighbor) < 0)
                        {
                            queue.Append(neighbor);
                            distances.SetInt(neighbor, distances.GetInt(current) + 1);
                        }
                        if (distances.GetInt(neighbor) == distances.GetInt(current) + 1)
                        {
                            if (!(pathCounts.GetDouble(neighbor) + pathCounts.GetDouble(current) <= double.MaxValue))
                            {
                                throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                            }
                            pathCounts.SetDouble(neighbor, pathCounts.GetDouble(neighbor) + pathCounts.GetDouble(current));
                            ObjectArrayList neighborPredecessors = (ObjectArrayList)predecessorEdges.Get(neighbor);
                            neighborPredecessors.Add(inEdge);
                            predecessorEdges.Set(neighbor, neighborPredecessors);
                        }
                    }
                }
            }
            // Nodes are taken in reverse visit order, so all nodes farther from the source have
            // passed down their complete dependency before a node's own is distributed; nodes
            // never reached are not in visitOrder and get nothing.
            while (!visitOrder.IsEmpty())
            {
                zaldaNia.Algorithms.Node last = (zaldaNia.Algorithms.Node)visitOrder.RemoveAt(visitOrder.Count - 1);
                ObjectArrayList predecessors = (ObjectArrayList)predecessorEdges.Get(last);
                for (int i = predecessors.Count - 1; i >= 0; i--)
                {
                    zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)predecessors[i];
                    zaldaNia.Algorithms.Node opposite = edge.Opposite(last);
                    // The opposite end gains pathCounts(opposite) / pathCounts(last) times one
                    // plus last's dependency. Example: last has 2 paths and dependency 0 and is
                    // reached by two predecessors with 1 path each, so each predecessor gains 0.5.
                    nodeDependencies.SetDouble(opposite, nodeDependencies.GetDouble(opposite) + pathCounts.GetDouble(opposite) * (nodeDependencies.GetDouble(last) + 1d) / pathCounts.GetDouble(last));
                    // The edge carries the same share for this source, which is then added to its
                    // running total; in undirected mode each pair is counted from both endpoints
                    // as source, and nothing here halves the sum.
                    edgeDependencies.SetDouble(edge, pathCounts.GetDouble(opposite) * (nodeDependencies.GetDouble(last) + 1d) / pathCounts.GetDouble(last));
                    centrality.SetDouble(edge, centrality.GetDouble(edge) + edgeDependencies.GetDouble(edge));
                }
            }
        }
        // Temporary maps are released once every source is done; centrality stays with the caller.
        graph.DisposeNodeMap(pathCounts);
        graph.DisposeNodeMap(predecessorEdges);
        graph.DisposeNodeMap(distances);
        graph.DisposeEdgeMap(edgeDependencies);
        graph.DisposeNodeMap(nodeDependencies);
    }

    /// <summary>
    /// Same accumulation as the unweighted method, but hop counts become summed edge costs and the
    /// forward search is Dijkstra's, with distances closer than epsilon treated as equal so that
    /// both routes count as shortest paths.
    /// </summary>
    internal static void ComputeWeighted(zaldaNia.Algorithms.Graph graph, System.Collections.Generic.IList<object> nodes, System.Collections.Generic.IList<object> edges, zaldaNia.Algorithms.IEdgeMap centrality, bool directed, zaldaNia.Algorithms.IDataProvider edgeCosts)
    {
        if (graph.EdgeCount == 0)
        {
            return;
        }
        int nodeCount = graph.NodeCount;
        // Tolerance for ties: a tentative 5.0 and a candidate 5.005 are equal and both edges are
        // kept, while a candidate 4.0 replaces the distance and the predecessor list.
        double epsilon = 0.01;
        double candidateDistance, currentDistance;
        zaldaNia.Algorithms.INodeMap pathCounts = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        // Final distances, filled as nodes are extracted; tentativeDistances holds the best value
        // found so far.
        zaldaNia.Algorithms.INodeMap distances = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        zaldaNia.Algorithms.INodeMap predecessorEdges;
        zaldaNia.Algorithms.INodeMap nodeValues;
        zaldaNia.Algorithms.INodeMap tentativeDistances;
        zaldaNia.Algorithms.INodeMap settled;
        zaldaNia.Algorithms.INodeMap nodeDependencies;
        zaldaNia.Algorithms.IEdgeMap edgeDependencies;
        DistancePriorityQueue queue;
        zaldaNia.Algorithms.AbortHandler abortHandler;
        object[] predecessorLists = new ObjectArrayList[nodeCount];
        predecessorEdges = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(predecessorLists);
        nodeValues = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        tentativeDistances = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        // A settled node has its final distance and is skipped by every later relaxation.
        settled = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new bool[nodeCount]);
        nodeDependencies = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[nodeCount]);
        edgeDependencies = zaldaNia.Algorithms.Util.Maps.CreateIndexEdgeMap(new double[graph.EdgeCount]);
        // One queue serves all sources and is cleared before each search.
        queue = new DistancePriorityQueue(graph);
        abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
        IToggleable sourceIterator = CollectionExtensions.AsIterator<object>(nodes);
        zaldaNia.Algorithms.Node source;
        ObjectArrayList visitOrder;
        IToggleable edgeIterator, nodeIterator;
        zaldaNia.Algorithms.Node node;
        zaldaNia.Algorithms.Edge outEdge;
        zaldaNia.Algorithms.Node target;
        ObjectArrayList targetPredecessors;
        zaldaNia.Algorithms.Edge inEdge;
        zaldaNia.Algorithms.Node neighbor;
        ObjectArrayList neighborPredecessors;
        zaldaNia.Algorithms.Node current;
        while (sourceIterator.IsEnabled())
        {
            abortHandler.Check();
            source = (zaldaNia.Algorithms.Node)sourceIterator.GetValue();
            visitOrder = new ObjectArrayList();
            edgeIterator = CollectionExtensions.AsIterator<object>(edges);
            while (edgeIterator.IsEnabled())
            {
                edgeDependencies.SetDouble(edgeIterator.GetValue(), 0d);
            }
            nodeIterator = CollectionExtensions.AsIterator<object>(nodes);
            while (nodeIterator.IsEnabled())
            {
                node = (zaldaNia.Algorithms.Node)nodeIterator.GetValue();
                predecessorEdges.Set(node, new ObjectArrayList());
                nodeValues.SetDouble(node, 0d);
                nodeDependencies.SetDouble(node, 0d);
                // Non-source nodes start at double.MaxValue with no paths and unsettled; the
                // source starts settled at distance 0 with one path and never enters the queue.
                if ((object)node != (object)source)
                {
                    pathCounts.SetDouble(node, 0d);
                    settled.SetBool(node, false);
                    distances.SetDouble(node, double.MaxValue);
                    tentativeDistances.SetDouble(node, double.MaxValue);
                }
                else
                {
                    pathCounts.SetDouble(node, 1d);
                    distances.SetDouble(node, 0d);
                    settled.SetBool(node, true);
                }
            }
            queue.Clear();
            // Because the source is settled up front, its neighbors are seeded here from the bare
            // edge costs instead of by the relaxation in the main loop.
            for (outEdge = source.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
            {
                target = outEdge.Target;
                // An infinite cost throws rather than becoming an infinite distance.
                if (edgeCosts.GetDouble(outEdge) == double.PositiveInfinity)
                {
                    throw new System.ArithmeticException("Edge weight between " + source + " and " + target + " overflows double");
                }
                // Of parallel source edges the shortest wins; one as short is one more predecessor.
                if (System.Math.Abs(edgeCosts.GetDouble(outEdge) - tentativeDistances.GetDouble(target)) < epsilon)
                {
                    ((ObjectArrayList)predecessorEdges.Get(target)).Add(outEdge);
                    continue;
                }
                if (edgeCosts.GetDouble(outEdge) > tentativeDistances.GetDouble(target))
                {
                    continue;
                }
                ((ObjectArrayList)predecessorEdges.Get(target)).Clear();
                tentativeDistances.SetDouble(target, edgeCosts.GetDouble(outEdge));
                // A node not yet queued is added; a queued one has its priority lowered to the new
                // distance.
                if (!queue.Contains(target))
                {
                    queue.Add(target, tentativeDistances.GetDouble(target));
                }
                else
                {
                    queue.DecreasePriority(target, tentativeDistances.GetDouble(target));
                }
                targetPredecessors = (ObjectArrayList)predecessorEdges.Get(target);
                targetPredecessors.Add(outEdge);
                predecessorEdges.Set(target, targetPredecessors);
            }
            // In undirected mode the source's in-edges seed their source nodes by the same rules.
            if (!directed)
            {
                for (inEdge = source.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
                {
                    neighbor = inEdge.Source;
                    if (System.Math.Abs(edgeCosts.GetDouble(inEdge) - tentativeDistances.GetDouble(neighbor)) < epsilon)
                    {
                        ((ObjectArrayList)predecessorEdges.Get(neighbor)).Add(inEdge);
                        continue;
                    }
                    if (edgeCosts.GetDouble(inEdge) > tentativeDistances.GetDouble(neighbor))
                    {
                        continue;
                    }
                    ((ObjectArrayList)predecessorEdges.Get(neighbor)).Clear();
                    tentativeDistances.SetDouble(neighbor, edgeCosts.GetDouble(inEdge));
                    if (!queue.Contains(neighbor))
                    {
                        queue.Add(neighbor, tentativeDistances.GetDouble(neighbor));
                    }
                    else
                    {
                        queue.DecreasePriority(neighbor, tentativeDistances.GetDouble(neighbor));
                    }
                    neighborPredecessors = (ObjectArrayList)predecessorEdges.Get(neighbor);
                    neighborPredecessors.Add(inEdge);
                    predecessorEdges.Set(neighbor, neighborPredecessors);
                }
            }
            // The source leads visitOrder; other nodes follow in extraction order, which is
            // nondecreasing distance.
            visitOrder.Add(source);
            while (!queue.IsEmpty())
            {
                current = queue.RemoveMin();
                visitOrder.Add(current);
                // The tentative distance becomes final on extraction.
                distances.SetDouble(current, tentativeDistances.GetDouble(current));
                settled.SetBool(current, true);
                ObjectArrayList currentPredecessors = (ObjectArrayList)predecessorEdges.Get(current);
                // Predecessor edges are only recorded from the source or from nodes already
                // settled, whose counts were fixed when they were extracted, so this sum is final.
                // Example: tied predecessors with 3 and 2 paths give current 5 paths.
                for (int i = currentPredecessors.Count - 1; i >= 0; i--)
                {
                    pathCounts.SetDouble(current, pathCounts.GetDouble(current) + pathCounts.GetDouble(((zaldaNia.Algorithms.Edge)currentPredecessors[i]).Opposite(current)));
                }
                // The sum is added without a prior check, so an overflow shows up as infinity and
                // throws here.
                if (pathCounts.GetDouble(current) == double.PositiveInfinity)
                {
                    throw new System.ArithmeticException("Number of Paths between " + source + " and " + current + " overflows double");
                }
                for (zaldaNia.Algorithms.Edge outgoing = current.FirstOutEdge; outgoing != null; outgoing = outgoing.NextOutEdge)
                {
                    zaldaNia.Algorithms.Node next = outgoing.Target;
                    if (!settled.GetBool(next))
                    {
                        candidateDistance = distances.GetDouble(current) + edgeCosts.GetDouble(outgoing);
                        currentDistance = tentativeDistances.GetDouble(next);
                        // An infinite distance through current throws instead of being stored.
                        if (candidateDistance == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                        }
                        // The tie test comes first, so a candidate less than epsilon below the
                        // tentative distance adds a predecessor without lowering it; only a
                        // clearly shorter candidate replaces the distance and the whole
                        // predecessor list.
                        if (System.Math.Abs(candidateDistance - currentDistance) < epsilon)
                        {
                            ObjectArrayList predecessors = (ObjectArrayList)predecessorEdges.Get(next);
                            predecessors.Add(outgoing);
                            predecessorEdges.Set(next, predecessors);
                        }
                        else if (candidateDistance < currentDistance)
                        {
                            tentativeDistances.SetDouble(next, candidateDistance);
                            if (!queue.Contains(next))
                            {
                                queue.Add(next, tentativeDistances.GetDouble(next));
                            }
                            else
                            {
                                queue.DecreasePriority(next, tentativeDistances.GetDouble(next));
                            }
                            ObjectArrayList predecessors = (ObjectArrayList)predecessorEdges.Get(next);
                            predecessors.Clear();
                            predecessors.Add(outgoing);
                            predecessorEdges.Set(next, predecessors);
                        }
                    }
                }
                // In undirected mode in-edges are relaxed toward their source nodes with the same
                // rules.
                if (!directed)
                {
                    for (zaldaNia.Algorithms.Edge incoming = current.FirstInEdge; incoming != null; incoming = incoming.NextInEdge)
                    {
                        zaldaNia.Algorithms.Node adjacent = incoming.Source;
                        if (!settled.GetBool(adjacent))
                        {
                            candidateDistance = distances.GetDouble(current) + edgeCosts.GetDouble(incoming);
                            currentDistance = tentativeDistances.GetDouble(adjacent);
                            if (candidateDistance == double.PositiveInfinity)
                            {
                                throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                            }
                            if (System.Math.Abs(candidateDistance - currentDistance) < epsilon)
                            {
                                ObjectArrayList predecessors = (ObjectArrayList)predecessorEdges.Get(adjacent);
                                predecessors.Add(incoming);
                                predecessorEdges.Set(adjacent, predecessors);
                            }
                            else if (candidateDistance < currentDistance)
                            {
                                tentativeDistances.SetDouble(adjacent, candidateDistance);
                                if (!queue.Contains(adjacent))
                                {
                                    queue.Add(adjacent, tentativeDistances.GetDouble(adjacent));
                                }
                                else
                                {
                                    queue.DecreasePriority(adjacent, tentativeDistances.GetDouble(adjacent));
                                }
                                ObjectArrayList predecessors = (ObjectArrayList)predecessorEdges.Get(adjacent);
                                predecessors.Clear();
                                predecessors.Add(incoming);
                                predecessorEdges.Set(adjacent, predecessors);
                            }
                        }
                    }
                }
            }
            // Same backward pass as in the unweighted search; nodes the search never reached are
            // absent from visitOrder and receive no dependency.
            while (!visitOrder.IsEmpty())
            {
                zaldaNia.Algorithms.Node last = (zaldaNia.Algorithms.Node)visitOrder.RemoveAt(visitOrder.Count - 1);
                ObjectArrayList lastPredecessors = (ObjectArrayList)predecessorEdges.Get(last);
                for (int j = lastPredecessors.Count - 1; j >= 0; j--)
                {
                    zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)lastPredecessors[j];
                    zaldaNia.Algorithms.Node opposite = edge.Opposite(last);
                    nodeDependencies.SetDouble(opposite, nodeDependencies.GetDouble(opposite) + pathCounts.GetDouble(opposite) * (nodeDependencies.GetDouble(last) + 1d) / pathCounts.GetDouble(last));
                    edgeDependencies.SetDouble(edge, pathCounts.GetDouble(opposite) * (nodeDependencies.GetDouble(last) + 1d) / pathCounts.GetDouble(last));
                    centrality.SetDouble(edge, centrality.GetDouble(edge) + edgeDependencies.GetDouble(edge));
                }
            }
        }
        // Temporary maps are disposed once all sources are processed.
        graph.DisposeNodeMap(pathCounts);
        graph.DisposeNodeMap(nodeValues);
        graph.DisposeNodeMap(predecessorEdges);
        graph.DisposeNodeMap(tentativeDistances);
        graph.DisposeNodeMap(distances);
        graph.DisposeNodeMap(settled);
        graph.DisposeEdgeMap(edgeDependencies);
        graph.DisposeNodeMap(nodeDependencies);
    }
}
#pragma warning restore 1591
