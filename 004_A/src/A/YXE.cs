/*
 * Computes betweenness centrality for nodes, for edges or for both, over unweighted or weighted
 * graphs, and adds the results to the output maps the caller passes in. Every public overload runs
 * the same three stages once per source node: reset the shared per-node maps, search outward from
 * the source while counting shortest paths and recording each node's predecessors, then unwind the
 * visited nodes from farthest to nearest to accumulate dependencies. Unweighted overloads search
 * breadth-first with integer hop counts, while weighted ones use a priority queue and compare
 * distances within a tolerance. When directed is false, edges are followed from both ends. The
 * private helpers reject infinite or NaN values, hand nodes to the priority queue and map tiny
 * weights to 1.0.
 */
namespace A
{
    /// <summary>
    /// Has no instance state: each overload allocates its own working maps on every call and shares
    /// only the constant tf and the private helpers at the end.
    /// </summary>
    internal class YXE
    {
        /// <summary>
        /// Lower bound for edge weights: the weight helper replaces any weight below it with 1.0.
        /// The weighted node-only overload also uses it as the tie tolerance when comparing
        /// distances, while the overloads that fill edge centrality use a local tolerance of 0.01
        /// instead.
        /// </summary>
        internal const double tf = 0.0001;

        /// <summary>
        /// Calculates the betweenness centrality for all nodes of an unweighted
        /// graph and adds the result to <code>centrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE centrality, bool directed)
        {
            // With graph.SS at zero the method returns before allocating anything, leaving
            // centrality unchanged.
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of Nodes
            // centrality data for each node
            IEE pathCount = TJC.S(new double[nodeCount]);
            // Integer hop counts from the current source; -1 marks a node the search has not
            // reached yet, and that marker is the only visited test the search uses.
            IEE distance = TJC.S(new int[nodeCount]);
            // For each node, the nodes one hop nearer the source through which a shortest path
            // arrives; every source starts every node with a fresh empty list.
            IEE predecessors = TJC.S(new IES[nodeCount]);
            // Per-source dependency of each node on paths to farther nodes; it is built during the
            // unwind and then added into centrality for every node other than the source.
            IEE dependency = TJC.S(new double[nodeCount]);

            // Every node acts once as source, so the work is one search plus one unwind per node,
            // and centrality receives one contribution per source.
            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                // Nodes are pushed as they leave the FIFO queue, which is in non-decreasing
                // distance order; reading it back from the end is what lets each node's dependency
                // be complete before its predecessors use it.
                IES stack = new IES();

                // The maps are reused across sources, so every entry is reset here; leftover
                // distances would make nodes look already reached, and leftover predecessor lists
                // would add paths from the previous source.
                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    // The source starts with exactly one path, of length zero; every other node
                    // has no paths and the unreached marker until the search finds it.
                    if (node == source)
                    {
                        pathCount.O(node, 1d);
                        distance.G(node, 0);
                    }
                    else
                    {
                        pathCount.O(node, 0d);
                        distance.G(node, -1);
                    }
                    nodes.G();
                }

                // A node is enqueued only on the step that changes its distance from -1, so at
                // most nodeCount entries go in for one source, the number passed here.
                JCS queue = new JCS(nodeCount);
                queue.S((object)source);
                while (!queue.P())
                {
                    KSE current = (KSE)queue.R();
                    stack.M(current);

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE neighbor = edge.G;
                        // First discovery: the neighbour is queued and placed one hop beyond
                        // current. Because the queue hands out nodes in order of distance, this
                        // first distance is already the shortest one.
                        if (distance.J(neighbor) < 0)
                        {
                            queue.S((object)neighbor);
                            distance.G(neighbor, distance.J(current) + 1);
                        }
                        // Runs for newly found and already known neighbours alike, so every node
                        // exactly one hop beyond current gains all of current's paths and records
                        // current as a predecessor. Example: if a and b sit at distance 1 with one
                        // path each and both link to t, t gets distance 2, path count 0 + 1 + 1 =
                        // 2 and predecessors a and b.
                        if (distance.J(neighbor) == distance.J(current) + 1)
                        {
                            // Adding two large finite doubles whose sum exceeds the largest double
                            // yields positive infinity, which compares greater than
                            // double.MaxValue, so the overflow is reported before it can be stored
                            // as a path count.
                            if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                            }
                            pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                            IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                            neighborPredecessors.M(current);
                            predecessors.H(neighbor, neighborPredecessors);
                        }
                        edge = edge.SE;
                    }

                    // For an undirected run, the edges reached through current.IE are walked as
                    // well, with edge.O as the neighbour, so every edge can be crossed from either
                    // endpoint; the per-neighbour steps match the loop above.
                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE neighbor = edge.O;
                            if (distance.J(neighbor) < 0)
                            {
                                queue.S((object)neighbor);
                                distance.G(neighbor, distance.J(current) + 1);
                            }
                            if (distance.J(neighbor) == distance.J(current) + 1)
                            {
                                if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                                }
                                pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                                IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                                neighborPredecessors.M(current);
                                predecessors.H(neighbor, neighborPredecessors);
                            }
                            edge = edge.CE;
                        }
                    }
                }

                // Unwind: nodes come off the end of the stack, farthest first, so a node's
                // dependency has received every contribution from the nodes beyond it before it is
                // passed on to its own predecessors. The source is the first entry pushed and so
                // the last one handled.
                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    // Predecessors are visited from the last recorded to the first; apart from
                    // floating-point rounding, the order does not change the sums.
                    int index = nodePredecessors.Count;
                    while (index != 0)
                    {
                        KSE predecessor = (KSE)nodePredecessors.NS(index - 1);
                        // Each predecessor gets the fraction of node's paths that run through it,
                        // times one for node itself plus node's own dependency. Every node on the
                        // stack was reached, so its path count is at least 1 and the division is
                        // defined. Example for the path a-b-c with source a: c passes 1/1 * (1 +
                        // 0) = 1 to b, then b passes 1/1 * (1 + 1) = 2 to a.
                        double value = dependency.D(predecessor) + pathCount.D(predecessor) * (1d + dependency.D(node)) / pathCount.D(node);
                        // A dependency that rises to positive infinity is reported rather than
                        // stored, so centrality never receives an infinite contribution from this
                        // step.
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessor + " too high");
                        }
                        dependency.O(predecessor, value);
                        index--;
                    }
                    // The source's own dependency counts paths it starts, not paths it lies
                    // between, so it is not added. In the a-b-c example, b gains 1, c gains 0 and
                    // a is skipped.
                    if (node != source)
                    {
                        double value = centrality.D(node) + dependency.D(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + node + " too high");
                        }
                        centrality.O(node, value);
                    }
                }

                sources.G();
            }

            // After every source is done, the four working maps are passed to graph.EC; this
            // overload is the only one in the class that makes these calls.
            graph.EC(pathCount);
            graph.EC(dependency);
            graph.EC(predecessors);
            graph.EC(distance);
        }

        /// <summary>
        /// Calculates the betweenness centrality for all nodes of a weighted
        /// graph and adds the result to <code>centrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE centrality, OBE weights, bool directed)
        {
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of Nodes
            IEE pathCount = TJC.S(new double[nodeCount]); // stores the number of shortest paths to a node
            IEE predecessors = TJC.S(new IES[nodeCount]); // stores the shortest paths parents of a node
            IEE dependency = TJC.S(new double[nodeCount]);
            // Tentative distances from the current source, held as doubles; a node's value can
            // still fall until the node is taken from the queue.
            IEE distance = TJC.S(new double[nodeCount]); // stores the distances to a node
            // Marks nodes whose distance is final for the current source; edges leading to a
            // settled node are ignored, which keeps finished path counts and predecessor lists
            // from changing.
            IEE settled = TJC.S(new bool[nodeCount]);
            // Built once from the graph and reused for every source; queue.Z() is called at the
            // start of each source, before the first node is handed to it.
            IMC queue = new IMC(graph);

            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                IES stack = new IES();

                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    pathCount.O(node, 0d);
                    // double.MaxValue stands for unreached, so any smaller finite distance offered
                    // later replaces it.
                    distance.O(node, double.MaxValue);
                    settled.U(node, false);
                    nodes.G();
                }

                // The source is fixed at distance 0 with one path and is marked settled up front,
                // so the relaxation loops below skip it.
                distance.O(source, 0d);
                pathCount.O(source, 1d);
                settled.U(source, true);
                queue.Z();

                // The source's neighbours are seeded directly from the edge weights, instead of
                // the source being taken from the queue; the tie and improvement rules are the
                // same as in the main loop below.
                ABE outEdge = source.AE;
                while (outEdge != null)
                {
                    KSE target = outEdge.G;
                    // A zero or negative weight comes back as 1.0, which keeps every seeded
                    // distance above zero.
                    double weight = YXE.S(weights, outEdge);
                    // An infinite or NaN weight stops the run with an ArithmeticException naming
                    // the target node.
                    YXE.S(weight, target);
                    // Distances that differ by less than tf count as equal, so an extra shortest
                    // path is recorded without changing the stored distance. Example: with 3.0
                    // stored, an offer of 3.00005 adds a predecessor, while 2.5 replaces both the
                    // distance and the list. A node first offered here still holds double.MaxValue
                    // and so takes the improvement branch for any ordinary weight.
                    if (System.Math.Abs(weight - distance.D(target)) < tf)
                    {
                        ((IES)predecessors.Q(target)).M(source);
                    }
                    else if (weight < distance.D(target))
                    {
                        // A strictly shorter distance makes all earlier predecessors wrong, so the
                        // list is cleared before source is added, and the new distance goes to the
                        // queue through the helper.
                        distance.O(target, weight);
                        YXE.S(queue, target, weight);
                        IES targetPredecessors = (IES)predecessors.Q(target);
                        targetPredecessors.Clear();
                        targetPredecessors.M(source);
                    }
                    outEdge = outEdge.SE;
                }
                // Without direction, the edges reached through source.IE are seeded the same way,
                // with inEdge.O as the neighbour.
                if (!directed)
                {
                    ABE inEdge = source.IE;
                    while (inEdge != null)
                    {
                        KSE origin = inEdge.O;
                        double weight = YXE.S(weights, inEdge);
                        YXE.S(weight, origin);
                        if (System.Math.Abs(weight - distance.D(origin)) < tf)
                        {
                            ((IES)predecessors.Q(origin)).M(source);
                        }
                        else if (weight < distance.D(origin))
                        {
                            distance.O(origin, weight);
                            YXE.S(queue, origin, weight);
                            IES originPredecessors = (IES)predecessors.Q(origin);
                            originPredecessors.Clear();
                            originPredecessors.M(source);
                        }
                        inEdge = inEdge.CE;
                    }
                }
                // The source goes onto the stack first, so the unwind handles it last, after all
                // dependencies have reached it.
                stack.M(source);

                // Each node taken from the queue is treated as settled: its distance is final, it
                // is pushed for the unwind, and its path count is fixed from its predecessors
                // before any of its edges are relaxed.
                while (!queue.T)
                {
                    KSE current = queue.F();
                    double currentDistance = distance.D(current);
                    stack.M(current);
                    settled.U(current, true);

                    IES currentPredecessors = (IES)predecessors.Q(current);
                    int index = currentPredecessors.Count;
                    while (index != 0)
                    {
                        // Path counts are summed here, when the node settles, rather than during
                        // relaxation, because a shorter distance found later clears the
                        // predecessor list and would leave a count that was already added wrong.
                        // Every predecessor is settled by this point, so its own count is final.
                        // Example: predecessors with 2 and 3 paths give this node 5.
                        pathCount.O(current, pathCount.D(current) + pathCount.D(currentPredecessors.NS(index - 1)));
                        index--;
                    }
                    // An infinite path count stops the run here rather than being carried into
                    // later nodes.
                    YXE.S(pathCount.D(current), current);

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE target = edge.G;
                        if (!settled.M(target))
                        {
                            double oldDistance = distance.D(target);
                            // A candidate distance is current's settled distance plus the mapped
                            // weight of the edge.
                            double newDistance = currentDistance + YXE.S(weights, edge);
                            YXE.S(newDistance, current);
                            // Same rule as the seeding loop: within tf the route is an extra
                            // predecessor at an equal distance, strictly below that it replaces
                            // the predecessors and passes the new distance to the queue, and a
                            // longer route is dropped.
                            if (System.Math.Abs(newDistance - oldDistance) < tf)
                            {
                                ((IES)predecessors.Q(target)).M(current);
                            }
                            else if (newDistance < oldDistance)
                            {
                                distance.O(target, newDistance);
                                YXE.S(queue, target, newDistance);
                                IES targetPredecessors = (IES)predecessors.Q(target);
                                targetPredecessors.Clear();
                                targetPredecessors.M(current);
                            }
                        }
                        edge = edge.SE;
                    }

                    // Without direction, the edges reached through current.IE are relaxed too, by
                    // the same rules, with edge.O as the far node.
                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE origin = edge.O;
                            if (!settled.M(origin))
                            {
                                double oldDistance = distance.D(origin);
                                double newDistance = currentDistance + YXE.S(weights, edge);
                                YXE.S(newDistance, current);
                                if (System.Math.Abs(newDistance - oldDistance) < tf)
                                {
                                    ((IES)predecessors.Q(origin)).M(current);
                                }
                                else if (newDistance < oldDistance)
                                {
                                    distance.O(origin, newDistance);
                                    YXE.S(queue, origin, newDistance);
                                    IES originPredecessors = (IES)predecessors.Q(origin);
                                    originPredecessors.Clear();
                                    originPredecessors.M(current);
                                }
                            }
                            edge = edge.CE;
                        }
                    }
                }

                // Unwind as in the unweighted overload; the order off the stack is the settle
                // order reversed, which puts farther nodes first.
                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    int index = nodePredecessors.Count;
                    while (index != 0)
                    {
                        KSE predecessor = (KSE)nodePredecessors.NS(index - 1);
                        // Same dependency recurrence as the unweighted overload. Example: if t has
                        // path count 2 through predecessors a and b, each with one path, and t has
                        // no dependency of its own, a and b each gain 1/2 * (1 + 0) = 0.5.
                        double value = dependency.D(predecessor) + pathCount.D(predecessor) * (1d + dependency.D(node)) / pathCount.D(node);
                        // Unlike the unweighted overload, this check also rejects NaN.
                        YXE.S(value, predecessor);
                        dependency.O(predecessor, value);
                        index--;
                    }
                    // The source is skipped because its dependency covers paths it starts, not
                    // paths it lies between.
                    if (node != source)
                    {
                        double value = centrality.D(node) + dependency.D(node);
                        YXE.S(value, node);
                        centrality.O(node, value);
                    }
                }

                sources.G();
            }
        }

        /// <summary>
        /// Calculates the betweenness centrality for all edges of an unweighted
        /// graph and adds the result to <code>edgeCentrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE edgeCentrality, bool directed)
        {
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of Nodes
            IEE pathCount = TJC.S(new double[nodeCount]); // stores the number of shortest paths to a node
            IEE distance = TJC.S(new int[nodeCount]);
            IEE predecessors = TJC.S(new IES[nodeCount]); // stores the shortest path edges ending in a node
            // Per-edge share for the current source, allocated with graph.SS entries while the
            // node maps use nodeCount; each recorded edge's value is overwritten during the unwind
            // before it is added into edgeCentrality.
            XBE edgeDependency = TJC.P(new double[graph.SS]);
            IEE dependency = TJC.S(new double[nodeCount]);

            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                IES stack = new IES();

                // Every edge's share is zeroed for each source, before the node maps are reset.
                YBE edges = graph.ZS();
                while (edges.O)
                {
                    edgeDependency.O(edges.PE, 0d);
                    edges.G();
                }

                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    if (node == source)
                    {
                        pathCount.O(node, 1d);
                        distance.G(node, 0);
                    }
                    else
                    {
                        pathCount.O(node, 0d);
                        distance.G(node, -1);
                    }
                    nodes.G();
                }

                JCS queue = new JCS(nodeCount);
                queue.S((object)source);
                while (!queue.P())
                {
                    KSE current = (KSE)queue.R();
                    stack.M(current);

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE neighbor = edge.G;
                        if (distance.J(neighbor) < 0)
                        {
                            queue.S((object)neighbor);
                            distance.G(neighbor, distance.J(current) + 1);
                        }
                        if (distance.J(neighbor) == distance.J(current) + 1)
                        {
                            if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                            }
                            pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                            IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                            // The edge itself is recorded instead of the predecessor node, so the
                            // unwind can credit that exact edge. Parallel edges between the same
                            // pair each pass the test and are recorded, and each adds to the path
                            // count.
                            neighborPredecessors.M(edge);
                            predecessors.H(neighbor, neighborPredecessors);
                        }
                        edge = edge.SE;
                    }

                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE neighbor = edge.O;
                            if (distance.J(neighbor) < 0)
                            {
                                queue.S((object)neighbor);
                                distance.G(neighbor, distance.J(current) + 1);
                            }
                            if (distance.J(neighbor) == distance.J(current) + 1)
                            {
                                if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                                }
                                pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                                IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                                neighborPredecessors.M(edge);
                                predecessors.H(neighbor, neighborPredecessors);
                            }
                            edge = edge.CE;
                        }
                    }
                }

                // No node centrality is produced here, so the unwind only spreads dependency
                // across edges and has no source test.
                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    int index = nodePredecessors.Count - 1;
                    while (index >= 0)
                    {
                        ABE edge = (ABE)nodePredecessors.NS(index);
                        // The predecessor is taken from the recorded edge relative to node, which
                        // covers edges walked from either end when directed is false.
                        KSE predecessor = edge.W(node);
                        // Node dependency grows as in the node overloads; it is needed so that the
                        // share of each nearer edge includes the paths that continue beyond node.
                        dependency.O(predecessor, dependency.D(predecessor) + pathCount.D(predecessor) / pathCount.D(node) * (dependency.D(node) + 1d));
                        // The edge's share is the fraction of node's shortest paths that use this
                        // edge, times one for node plus the paths continuing past it. Example on
                        // the path a-b-c with source a: edge b-c gets 1/1 * (0 + 1) = 1, then edge
                        // a-b gets 1/1 * (1 + 1) = 2.
                        edgeDependency.O(edge, pathCount.D(predecessor) / pathCount.D(node) * (dependency.D(node) + 1d));
                        // An edge is added once for each time it appears in a predecessor list of
                        // a source, so the total sums its shares over all sources.
                        edgeCentrality.O(edge, edgeCentrality.D(edge) + edgeDependency.D(edge));
                        index--;
                    }
                }

                sources.G();
            }
        }

        /// <summary>
        /// Calculates the betweenness centrality for all edges of a weighted
        /// graph and adds the result to <code>edgeCentrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE edgeCentrality, OBE weights, bool directed)
        {
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of Nodes
            // A looser tie tolerance than tf: distances less than 0.01 apart count as equal here.
            // Example: 2.995 and 3.0 tie, so both routes are kept as shortest paths.
            double tolerance = 0.01;
            IEE pathCount = TJC.S(new double[nodeCount]); // stores the number of shortest paths to a node
            // Distance fixed when a node settles; the relaxation loops add edge weights to this
            // value, while distance keeps the tentative values the queue works with.
            IEE finalDistance = TJC.S(new double[nodeCount]);
            IEE predecessors = TJC.S(new IES[nodeCount]); // stores the shortest path edges ending in a node
            IEE distance = TJC.S(new double[nodeCount]); // stores the distances to a node
            IEE settled = TJC.S(new bool[nodeCount]);
            IEE dependency = TJC.S(new double[nodeCount]);
            XBE edgeDependency = TJC.P(new double[graph.SS]);
            IMC queue = new IMC(graph);

            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                IES stack = new IES();

                YBE edges = graph.ZS();
                while (edges.O)
                {
                    edgeDependency.O(edges.PE, 0d);
                    edges.G();
                }

                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    // Only non-source nodes get a tentative distance reset; the source is settled
                    // from the start and is skipped by the relaxation loops.
                    if (node == source)
                    {
                        pathCount.O(node, 1d);
                        finalDistance.O(node, 0d);
                        settled.U(node, true);
                    }
                    else
                    {
                        settled.U(node, false);
                        pathCount.O(node, 0d);
                        finalDistance.O(node, double.MaxValue);
                        distance.O(node, double.MaxValue);
                    }
                    nodes.G();
                }

                queue.Z();
                ABE outEdge = source.AE;
                while (outEdge != null)
                {
                    KSE target = outEdge.G;
                    // The raw weight of each out-edge of the source is tested for positive
                    // infinity before the weight helper maps it.
                    if (weights.D(outEdge) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Edge weight between " + source + " and " + target + " overflows double");
                    }
                    double weight = YXE.S(weights, outEdge);
                    // Same tie and improvement rules as the main loop, with the 0.01 tolerance;
                    // the edge, not the source node, goes into the predecessor list.
                    if (System.Math.Abs(weight - distance.D(target)) < tolerance)
                    {
                        IES targetPredecessors = (IES)predecessors.Q(target);
                        targetPredecessors.M(outEdge);
                        predecessors.H(target, targetPredecessors);
                    }
                    else if (weight < distance.D(target))
                    {
                        distance.O(target, weight);
                        YXE.S(queue, target, weight);
                        IES targetPredecessors = (IES)predecessors.Q(target);
                        targetPredecessors.Clear();
                        targetPredecessors.M(outEdge);
                        predecessors.H(target, targetPredecessors);
                    }
                    outEdge = outEdge.SE;
                }
                if (!directed)
                {
                    ABE inEdge = source.IE;
                    while (inEdge != null)
                    {
                        KSE origin = inEdge.O;
                        double weight = YXE.S(weights, inEdge);
                        if (System.Math.Abs(weight - distance.D(origin)) < tolerance)
                        {
                            IES originPredecessors = (IES)predecessors.Q(origin);
                            originPredecessors.M(inEdge);
                            predecessors.H(origin, originPredecessors);
                        }
                        else if (weight < distance.D(origin))
                        {
                            distance.O(origin, weight);
                            YXE.S(queue, origin, weight);
                            IES originPredecessors = (IES)predecessors.Q(origin);
                            originPredecessors.Clear();
                            originPredecessors.M(inEdge);
                            predecessors.H(origin, originPredecessors);
                        }
                        inEdge = inEdge.CE;
                    }
                }
                // The source goes onto the stack first, so the unwind reaches it last.
                stack.M(source);

                while (!queue.T)
                {
                    KSE current = queue.F();
                    stack.M(current);
                    // The tentative distance becomes final when the node leaves the queue; later
                    // relaxations from this node build on this copy.
                    finalDistance.O(current, distance.D(current));
                    settled.U(current, true);

                    IES currentPredecessors = (IES)predecessors.Q(current);
                    int index = currentPredecessors.Count - 1;
                    while (index >= 0)
                    {
                        // The path count is the sum of the counts at the far ends of the recorded
                        // edges, all of which are settled by now. Example: two parallel shortest
                        // edges from one node that has 3 paths give 6.
                        pathCount.O(current, pathCount.D(current) + pathCount.D(((ABE)currentPredecessors.NS(index)).W(current)));
                        index--;
                    }
                    // Checked once after the sum, so an overflow anywhere in it is caught before
                    // the node passes its count on.
                    if (pathCount.D(current) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Number of Paths between " + source + " and " + current + " overflows double");
                    }

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE target = edge.G;
                        if (!settled.M(target))
                        {
                            // The candidate starts from current's final distance, not from its
                            // tentative entry.
                            double newDistance = finalDistance.D(current) + YXE.S(weights, edge);
                            double oldDistance = distance.D(target);
                            // An infinite candidate stops the run instead of being compared; its
                            // message names current as the far end.
                            if (newDistance == double.PositiveInfinity)
                            {
                                throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                            }
                            if (System.Math.Abs(newDistance - oldDistance) < tolerance)
                            {
                                IES targetPredecessors = (IES)predecessors.Q(target);
                                targetPredecessors.M(edge);
                                predecessors.H(target, targetPredecessors);
                            }
                            else if (newDistance < oldDistance)
                            {
                                distance.O(target, newDistance);
                                YXE.S(queue, target, newDistance);
                                IES targetPredecessors = (IES)predecessors.Q(target);
                                targetPredecessors.Clear();
                                targetPredecessors.M(edge);
                                predecessors.H(target, targetPredecessors);
                            }
                        }
                        edge = edge.SE;
                    }

                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE origin = edge.O;
                            if (!settled.M(origin))
                            {
                                double newDistance = finalDistance.D(current) + YXE.S(weights, edge);
                                double oldDistance = distance.D(origin);
                                if (newDistance == double.PositiveInfinity)
                                {
                                    throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                                }
                                if (System.Math.Abs(newDistance - oldDistance) < tolerance)
                                {
                                    IES originPredecessors = (IES)predecessors.Q(origin);
                                    originPredecessors.M(edge);
                                    predecessors.H(origin, originPredecessors);
                                }
                                else if (newDistance < oldDistance)
                                {
                                    distance.O(origin, newDistance);
                                    YXE.S(queue, origin, newDistance);
                                    IES originPredecessors = (IES)predecessors.Q(origin);
                                    originPredecessors.Clear();
                                    originPredecessors.M(edge);
                                    predecessors.H(origin, originPredecessors);
                                }
                            }
                            edge = edge.CE;
                        }
                    }
                }

                // Same edge unwind as the unweighted edge overload; the shares depend only on path
                // counts and predecessor edges, not on distances.
                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    int index = nodePredecessors.Count - 1;
                    while (index >= 0)
                    {
                        ABE edge = (ABE)nodePredecessors.NS(index);
                        KSE predecessor = edge.W(node);
                        dependency.O(predecessor, dependency.D(predecessor) + pathCount.D(predecessor) / pathCount.D(node) * (dependency.D(node) + 1d));
                        edgeDependency.O(edge, pathCount.D(predecessor) / pathCount.D(node) * (dependency.D(node) + 1d));
                        edgeCentrality.O(edge, edgeCentrality.D(edge) + edgeDependency.D(edge));
                        index--;
                    }
                }

                sources.G();
            }
        }

        /// <summary>
        /// Calculates the betweenness centrality for all nodes and edges of an
        /// unweighted graph and adds the results to <code>centrality</code> and
        /// <code>edgeCentrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE centrality, XBE edgeCentrality, bool directed)
        {
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of Nodes
            IEE pathCount = TJC.S(new double[nodeCount]); // stores the number of shortest paths to a node
            IEE distance = TJC.S(new int[nodeCount]);
            IEE predecessors = TJC.S(new IES[nodeCount]); // stores the shortest path edges ending in a node
            IEE dependency = TJC.S(new double[nodeCount]);
            XBE edgeDependency = TJC.P(new double[graph.SS]);
            // A second per-node accumulator used only for edge shares, reset for each source
            // alongside dependency.
            IEE edgePathDependency = TJC.S(new double[nodeCount]);

            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                IES stack = new IES();

                YBE edges = graph.ZS();
                while (edges.O)
                {
                    edgeDependency.O(edges.PE, 0d);
                    edges.G();
                }

                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    edgePathDependency.O(node, 0d);
                    if (node == source)
                    {
                        pathCount.O(node, 1d);
                        distance.G(node, 0);
                    }
                    else
                    {
                        pathCount.O(node, 0d);
                        distance.G(node, -1);
                    }
                    nodes.G();
                }

                JCS queue = new JCS(nodeCount);
                queue.S((object)source);
                while (!queue.P())
                {
                    KSE current = (KSE)queue.R();
                    stack.M(current);

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE neighbor = edge.G;
                        if (distance.J(neighbor) < 0)
                        {
                            queue.S((object)neighbor);
                            distance.G(neighbor, distance.J(current) + 1);
                        }
                        if (distance.J(neighbor) == distance.J(current) + 1)
                        {
                            if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                            }
                            pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                            IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                            neighborPredecessors.M(edge);
                            predecessors.H(neighbor, neighborPredecessors);
                        }
                        edge = edge.SE;
                    }

                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE neighbor = edge.O;
                            if (distance.J(neighbor) < 0)
                            {
                                queue.S((object)neighbor);
                                distance.G(neighbor, distance.J(current) + 1);
                            }
                            if (distance.J(neighbor) == distance.J(current) + 1)
                            {
                                if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
                                }
                                pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
                                IES neighborPredecessors = (IES)predecessors.Q(neighbor);
                                neighborPredecessors.M(edge);
                                predecessors.H(neighbor, neighborPredecessors);
                            }
                            edge = edge.CE;
                        }
                    }
                }

                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    int index = nodePredecessors.Count - 1;
                    while (index >= 0)
                    {
                        ABE edge = (ABE)nodePredecessors.NS(index);
                        KSE predecessor = edge.W(node);
                        // Node dependency follows the same recurrence as in the node-only
                        // overloads, with its own overflow check.
                        double value = dependency.D(predecessor) + pathCount.D(predecessor) * (1d + dependency.D(node)) / pathCount.D(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessor + " too high");
                        }
                        dependency.O(predecessor, value);
                        // edgePathDependency follows the same recurrence with the operations in a
                        // different order, and the edge share is taken from it. Example for a-b-c
                        // with source a: handling c gives b 1 and edge b-c a share of 1; handling
                        // b gives a 2 and edge a-b a share of 2.
                        edgePathDependency.O(predecessor, edgePathDependency.D(predecessor) + pathCount.D(predecessor) / pathCount.D(node) * (edgePathDependency.D(node) + 1d));
                        // The edge's share for this source overwrites its entry, which the next
                        // line then adds to edgeCentrality.
                        edgeDependency.O(edge, pathCount.D(predecessor) / pathCount.D(node) * (edgePathDependency.D(node) + 1d));
                        edgeCentrality.O(edge, edgeCentrality.D(edge) + edgeDependency.D(edge));
                        index--;
                    }
                    // The source's dependency covers only paths it starts, so it is left out of
                    // centrality.
                    if (node != source)
                    {
                        double value = centrality.D(node) + dependency.D(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + node + " too high");
                        }
                        centrality.O(node, value);
                    }
                }

                sources.G();
            }
        }

        /// <summary>
        /// Calculates the betweenness centrality for all nodes and edges of a
        /// weighted graph and adds the results to <code>centrality</code> and
        /// <code>edgeCentrality</code>.
        /// </summary>
        protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE centrality, XBE edgeCentrality, OBE weights, bool directed)
        {
            if (graph.SS == 0)
            {
                return;
            }
            int nodeCount = graph.BS; // Number of nodes
            // Same 0.01 tie tolerance as the weighted edge-only overload, not tf.
            double tolerance = 0.01;
            IEE pathCount = TJC.S(new double[nodeCount]); // number of shortest paths to node
            IEE finalDistance = TJC.S(new double[nodeCount]); // shortest path dist to node
            IEE predecessors = TJC.S(new IES[nodeCount]); // shortest path edges ending in a node
            IEE dependency = TJC.S(new double[nodeCount]);
            IEE distance = TJC.S(new double[nodeCount]);
            IEE settled = TJC.S(new bool[nodeCount]);
            // Separate accumulator for edge shares, kept apart from dependency as in the
            // unweighted combined overload.
            IEE edgePathDependency = TJC.S(new double[nodeCount]);
            XBE edgeDependency = TJC.P(new double[graph.SS]);
            IMC queue = new IMC(graph);

            REE sources = graph.IS();
            while (sources.O)
            {
                KSE source = sources.RE;
                IES stack = new IES();

                YBE edges = graph.ZS();
                while (edges.O)
                {
                    edgeDependency.O(edges.PE, 0d);
                    edges.G();
                }

                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    predecessors.H(node, new IES());
                    dependency.O(node, 0d);
                    edgePathDependency.O(node, 0d);
                    if (node == source)
                    {
                        pathCount.O(node, 1d);
                        finalDistance.O(node, 0d);
                        settled.U(node, true);
                    }
                    else
                    {
                        settled.U(node, false);
                        pathCount.O(node, 0d);
                        finalDistance.O(node, double.MaxValue);
                        distance.O(node, double.MaxValue);
                    }
                    nodes.G();
                }

                queue.Z();
                ABE outEdge = source.AE;
                while (outEdge != null)
                {
                    KSE target = outEdge.G;
                    // As in the weighted edge-only overload, only the raw weights of the source's
                    // out-edges are tested for positive infinity before mapping.
                    if (weights.D(outEdge) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Edge weight between " + source + " and " + target + " overflows double");
                    }
                    double weight = YXE.S(weights, outEdge);
                    if (System.Math.Abs(weight - distance.D(target)) < tolerance)
                    {
                        IES targetPredecessors = (IES)predecessors.Q(target);
                        targetPredecessors.M(outEdge);
                        predecessors.H(target, targetPredecessors);
                    }
                    else if (weight < distance.D(target))
                    {
                        distance.O(target, weight);
                        YXE.S(queue, target, weight);
                        IES targetPredecessors = (IES)predecessors.Q(target);
                        targetPredecessors.Clear();
                        targetPredecessors.M(outEdge);
                        predecessors.H(target, targetPredecessors);
                    }
                    outEdge = outEdge.SE;
                }
                if (!directed)
                {
                    ABE inEdge = source.IE;
                    while (inEdge != null)
                    {
                        KSE origin = inEdge.O;
                        double weight = YXE.S(weights, inEdge);
                        if (System.Math.Abs(weight - distance.D(origin)) < tolerance)
                        {
                            IES originPredecessors = (IES)predecessors.Q(origin);
                            originPredecessors.M(inEdge);
                            predecessors.H(origin, originPredecessors);
                        }
                        else if (weight < distance.D(origin))
                        {
                            distance.O(origin, weight);
                            YXE.S(queue, origin, weight);
                            IES originPredecessors = (IES)predecessors.Q(origin);
                            originPredecessors.Clear();
                            originPredecessors.M(inEdge);
                            predecessors.H(origin, originPredecessors);
                        }
                        inEdge = inEdge.CE;
                    }
                }
                stack.M(source);

                while (!queue.T)
                {
                    KSE current = queue.F();
                    stack.M(current);
                    // The tentative distance becomes final here and is the base for every
                    // relaxation from this node.
                    finalDistance.O(current, distance.D(current));
                    settled.U(current, true);

                    IES currentPredecessors = (IES)predecessors.Q(current);
                    int index = currentPredecessors.Count - 1;
                    while (index >= 0)
                    {
                        pathCount.O(current, pathCount.D(current) + pathCount.D(((ABE)currentPredecessors.NS(index)).W(current)));
                        index--;
                    }
                    if (pathCount.D(current) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Number of Paths between " + source + " and " + current + " overflows double");
                    }

                    ABE edge = current.AE;
                    while (edge != null)
                    {
                        KSE target = edge.G;
                        if (!settled.M(target))
                        {
                            double newDistance = finalDistance.D(current) + YXE.S(weights, edge);
                            double oldDistance = distance.D(target);
                            if (newDistance == double.PositiveInfinity)
                            {
                                throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                            }
                            if (System.Math.Abs(newDistance - oldDistance) < tolerance)
                            {
                                IES targetPredecessors = (IES)predecessors.Q(target);
                                targetPredecessors.M(edge);
                                predecessors.H(target, targetPredecessors);
                            }
                            else if (newDistance < oldDistance)
                            {
                                distance.O(target, newDistance);
                                YXE.S(queue, target, newDistance);
                                IES targetPredecessors = (IES)predecessors.Q(target);
                                targetPredecessors.Clear();
                                targetPredecessors.M(edge);
                                predecessors.H(target, targetPredecessors);
                            }
                        }
                        edge = edge.SE;
                    }

                    if (!directed)
                    {
                        edge = current.IE;
                        while (edge != null)
                        {
                            KSE origin = edge.O;
                            if (!settled.M(origin))
                            {
                                double newDistance = finalDistance.D(current) + YXE.S(weights, edge);
                                double oldDistance = distance.D(origin);
                                if (newDistance == double.PositiveInfinity)
                                {
                                    throw new System.ArithmeticException("Distance between " + source + " and " + current + " overflows double");
                                }
                                if (System.Math.Abs(newDistance - oldDistance) < tolerance)
                                {
                                    IES originPredecessors = (IES)predecessors.Q(origin);
                                    originPredecessors.M(edge);
                                    predecessors.H(origin, originPredecessors);
                                }
                                else if (newDistance < oldDistance)
                                {
                                    distance.O(origin, newDistance);
                                    YXE.S(queue, origin, newDistance);
                                    IES originPredecessors = (IES)predecessors.Q(origin);
                                    originPredecessors.Clear();
                                    originPredecessors.M(edge);
                                    predecessors.H(origin, originPredecessors);
                                }
                            }
                            edge = edge.CE;
                        }
                    }
                }

                while (!stack.G)
                {
                    KSE node = (KSE)stack.CS(stack.Count - 1);
                    IES nodePredecessors = (IES)predecessors.Q(node);
                    int index = nodePredecessors.Count - 1;
                    while (index >= 0)
                    {
                        ABE edge = (ABE)nodePredecessors.NS(index);
                        KSE predecessor = edge.W(node);
                        // Node and edge accumulators are updated together for each predecessor
                        // edge, so one unwind fills both outputs.
                        double value = dependency.D(predecessor) + pathCount.D(predecessor) * (1d + dependency.D(node)) / pathCount.D(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessor + " too high");
                        }
                        dependency.O(predecessor, value);
                        // Same recurrence as dependency, computed in a different order; the edge
                        // share on the next line reads it.
                        edgePathDependency.O(predecessor, edgePathDependency.D(predecessor) + pathCount.D(predecessor) / pathCount.D(node) * (edgePathDependency.D(node) + 1d));
                        edgeDependency.O(edge, pathCount.D(predecessor) / pathCount.D(node) * (edgePathDependency.D(node) + 1d));
                        edgeCentrality.O(edge, edgeCentrality.D(edge) + edgeDependency.D(edge));
                        index--;
                    }
                    // The source is skipped because its dependency counts paths it starts.
                    if (node != source)
                    {
                        double value = centrality.D(node) + dependency.D(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + node + " too high");
                        }
                        centrality.O(node, value);
                    }
                }

                sources.G();
            }
        }

        // checks whether the value passed is inf or NaN
        private static void S(double value, object element)
        {
            // Only positive infinity and NaN are rejected; negative infinity and finite values
            // pass without effect.
            if (value == double.PositiveInfinity || double.IsNaN(value))
            {
                throw new System.ArithmeticException("Value of element '" + element + "' is too large.");
            }
        }

        /// <summary>
        /// Sends a node and its new distance to the queue through one of two calls, chosen by
        /// queue.R(node); the early return makes sure only one of them runs per call.
        /// </summary>
        private static void S(IMC queue, KSE node, double priority)
        {
            if (queue.R(node))
            {
                queue.J(node, priority);
                return;
            }
            queue.K(node, priority);
        }

        /// <summary>
        /// Maps an edge's weight for path lengths: weights below tf become 1.0 and all others pass
        /// unchanged. Examples: 0 or -2 give 1.0, 0.00005 gives 1.0, and 2.5 gives 2.5. A NaN
        /// weight fails the comparison and is returned as it is.
        /// </summary>
        private static double S(OBE weights, ABE edge)
        {
            double weight = weights.D(edge);
            if (weight < tf)
            {
                return 1.0d;
            }
            return weight;
        }
    }
}
