/*
 * Computes two edge cuts and a leftover edge set for a graph whose nodes are given in a numbered
 * order. ComputeCuts lists the nodes by position and makes sure an edge joins the first and last
 * node. It then builds per-node lists of edges going up and down the order (SortIncidentEdges) and
 * runs CollectCuts for positions count-1 down to 1, filling per-edge cut lists and weights. The
 * list stored at the closing edge's slot becomes the first cut; its edges are hidden and the pass
 * is repeated to get the second cut. Edges still visible after both cuts are hidden become
 * CutEdges.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;

internal class MinCutSolver
	{
        /// <summary>
        /// The comparers are reused across sorts and reconfigured through NodeOrder and Pivot
        /// beforehand, so they hold state between calls.
        /// </summary>
        private DescendingOrderComparer descendingComparer;
        private AscendingOrderComparer ascendingComparer;
        private OrderArrayComparer nodeOrderComparer;
	
        private Graph graph;
        /// <summary>
        /// cutLists and cutWeights hold, per edge index, a cut edge list and its total weight built
        /// by CollectCuts. tempCutLists and tempCutWeights are scratch values rebuilt inside each
        /// CollectCuts call.
        /// </summary>
        private ObjectArrayList[] cutLists;
        private double[] cutWeights;
        private ObjectArrayList[] tempCutLists;
        private double[] tempCutWeights;
        /// <summary>
        /// Uses 1-based positions: slot 0 stays unused and ComputeCuts fills positions 1..count.
        /// </summary>
        private Node[] orderedNodes;
        /// <summary>
        /// Per node index, lowerEdges holds edges whose far end's order value is not above the
        /// node's own, sorted high to low. upperEdges holds edges whose far end is above it, sorted
        /// low to high.
        /// </summary>
        private ObjectArrayList[] lowerEdges;
        private ObjectArrayList[] upperEdges;
        /// <summary>
        /// These hold the results of the latest ComputeCuts call and are null until it has run.
        /// </summary>
        private ObjectArrayList firstCut;
        private ObjectArrayList secondCut;
        private EdgeList cutEdges;
        private IEdgeMap edgeWeights;

        public MinCutSolver(Graph graph, IEdgeMap edgeWeights)
        {
            this.graph = graph;
            this.edgeWeights = edgeWeights;
            int nodeCount = graph.N;
            // Per-edge arrays are indexed by Edge.Index and sized one past the edge count at
            // construction, since ComputeCuts may add a closing edge to the graph.
            int edgeSlots = graph.E + 1;
            this.cutLists = new ObjectArrayList[edgeSlots];
            this.cutWeights = new double[edgeSlots];
            this.tempCutLists = new ObjectArrayList[edgeSlots];
            this.tempCutWeights = new double[edgeSlots];

            for (int i = 0; i < edgeSlots; i++)
            {
                this.cutLists[i] = new ObjectArrayList(nodeCount);
                this.tempCutLists[i] = new ObjectArrayList(nodeCount);
            }

            this.upperEdges = new ObjectArrayList[nodeCount];
            this.lowerEdges = new ObjectArrayList[nodeCount];

            for (int j = 0; j < graph.N; j++)
            {
                this.upperEdges[j] = new ObjectArrayList(nodeCount);
                this.lowerEdges[j] = new ObjectArrayList(nodeCount);
            }

            this.cutEdges = new EdgeList();
            this.orderedNodes = new Node[graph.NodeCount + 1];
            this.descendingComparer = new DescendingOrderComparer();
            this.ascendingComparer = new AscendingOrderComparer();
            this.nodeOrderComparer = new OrderArrayComparer();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual ObjectArrayList FirstCut()
        {
            return this.firstCut;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual ObjectArrayList SecondCut()
        {
            return this.secondCut;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual EdgeList CutEdges()
        {
            return this.cutEdges;
        }

        /// <summary>
        /// CollectCuts looks up orderedNodes by order value. So order is read as giving each node's
        /// position, from 1 to count, in nodes.
        /// </summary>
        public virtual void ComputeCuts(NodeList nodes, int[] order)
        {
            int count = nodes.Count;
            EdgeList hiddenEdges = new EdgeList();
            int position = 0;
            INodeCursor nodeCursor = nodes.Nodes();

            while (nodeCursor.Ok)
            {
                // Pre-increment fills positions from 1, matching the 1-based orderedNodes.
                this.orderedNodes[++position] = nodeCursor.Node;
                nodeCursor.Next();
            }

            this.cutEdges.Clear();
            Node first = nodes.FirstNode();
            Node last = nodes.LastNode();
            bool edgeCreated = false;
            // Looks for an existing edge between the first and last node in either direction. If
            // none exists, one is created here and removed again before return.
            Edge closingEdge = first.GetEdgeFrom(last);

            if (closingEdge == null)
            {
                closingEdge = last.GetEdgeFrom(first);
            }

            if (closingEdge == null)
            {
                edgeCreated = true;
                closingEdge = this.graph.CreateEdge(first, last);
            }

            // Resets per-edge results left over from any earlier call.
            for (int i = 0; i < this.graph.E; i++)
            {
                this.cutLists[i].Clear();
                this.cutWeights[i] = 0.0;
            }

            AbortHandler abortHandler = AbortHandler.GetFromGraph(this.graph);
            // Must run before CollectCuts, which relies on upperEdges being sorted ascending and
            // lowerEdges descending by the far end's order.
            this.SortIncidentEdges(order);

            for (int j = count - 1; j > 0; j--)
            {
                abortHandler.Check();
                Node node = this.orderedNodes[j];

                // Nodes with no edge to a higher-ordered node are skipped, because CollectCuts
                // reads the last entry of the upper list and needs at least one.
                if (!this.upperEdges[node.Index].IsEmpty())
                {
                    this.CollectCuts(node, this.orderedNodes, this.cutLists, this.cutWeights, order);
                }
            }

            // The cut recorded at the closing edge's slot becomes the first cut, minus the closing
            // edge itself.
            this.firstCut = new ObjectArrayList(this.cutLists[closingEdge.Index]);
            int removeIndex = this.firstCut.IndexOf(closingEdge);

            if (removeIndex >= 0)
            {
                this.firstCut.RemoveAt(removeIndex);
            }

            // The first cut's edges are hidden before the second pass and remembered in
            // hiddenEdges so they can be unhidden at the end.
            for (int k = 0; k < this.firstCut.Count; k++)
            {
                Edge edge = (Edge)this.firstCut[k];
                hiddenEdges.Add(edge);
                this.graph.Hide(edge);
            }

            for (int l = 0; l < this.graph.E; l++)
            {
                this.cutLists[l].Clear();
                this.cutWeights[l] = 0.0;
            }

            // Re-sorting is required because the incident-edge lists from the first pass were
            // built before hiding and still contain the edges just hidden.
            this.SortIncidentEdges(order);

            for (int m = count - 1; m > 0; m--)
            {
                abortHandler.Check();
                Node node = this.orderedNodes[m];

                if (!this.upperEdges[node.Index].IsEmpty())
                {
                    this.CollectCuts(node, this.orderedNodes, this.cutLists, this.cutWeights, order);
                }
            }

            this.secondCut = new ObjectArrayList(this.cutLists[closingEdge.Index]);

            // Unlike the first cut, the second cut drops the closing edge only when this call
            // created it.
            if (edgeCreated)
            {
                removeIndex = this.secondCut.IndexOf(closingEdge);

                if (removeIndex >= 0)
                {
                    this.secondCut.RemoveAt(removeIndex);
                }
            }

            for (int n = 0; n < this.secondCut.Count; n++)
            {
                Edge edge = (Edge)this.secondCut[n];
                hiddenEdges.Add(edge);
                this.graph.Hide(edge);
            }

            // The created closing edge is deleted only after both cut lists have been read from
            // its slot.
            if (edgeCreated)
            {
                this.graph.RemoveEdge(closingEdge);
            }

            // Every edge still visible after both cuts are hidden goes into cutEdges and is hidden
            // too.
            IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();

            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                this.cutEdges.Add(edge);
                this.graph.Hide(edge);
                edgeCursor.Next();
            }

            // Only the two cuts' edges are unhidden, so the edges in cutEdges remain hidden when
            // the method returns.
            IEdgeCursor hiddenCursor = hiddenEdges.Edges();

            while (hiddenCursor.Ok)
            {
                this.graph.Unhide(hiddenCursor.Edge);
                hiddenCursor.Next();
            }
        }

        /// <summary>
        /// Builds cut lists for edges reaching down to node from a window of order values, from
        /// node's own order up to the order of its farthest upper neighbour. Example: a node at
        /// order 2 with upper neighbours at orders 3 and 5 gives minOrder 2 and maxOrder 5. Only
        /// nodes of order 2..5 that are adjacent to nodes in positions 2..5 become candidates.
        /// </summary>
        private void CollectCuts(Node node, Node[] nodes, ObjectArrayList[] cuts, double[] weights, int[] order)
        {
            int index = node.Index;
            ObjectArrayList upper = this.upperEdges[index];
            // upperEdges is sorted ascending, so the last edge leads to the highest-ordered
            // neighbour.
            Edge lastEdge = (Edge)upper[upper.Count - 1];
            int maxOrder = order[lastEdge.Opposite(node).Index];
            int minOrder = order[index];
            ObjectArrayList bestCut = new ObjectArrayList();
            double bestWeight = 0.0;
            NodeList candidates = new NodeList();
            // Clears the scratch values for every edge the graph cursor yields.
            IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();

            while (edgeCursor.Ok)
            {
                int edgeIndex = edgeCursor.Edge.Index;
                this.tempCutLists[edgeIndex].Clear();
                this.tempCutWeights[edgeIndex] = 0.0;
                edgeCursor.Next();
            }

            // Ensures each node enters candidates once, even when it is reached from several
            // window nodes.
            HashSet visited = new HashSet();

            for (int j = minOrder; j <= maxOrder; j++)
            {
                Node current = nodes[j];
                IEdgeCursor incidentCursor = current.GetEdgeCursor();

                while (incidentCursor.Ok)
                {
                    Node neighbor = incidentCursor.Edge.Opposite(current);
                    int neighborOrder = order[neighbor.Index];

                    if (neighborOrder <= maxOrder && neighborOrder >= minOrder && visited.TryAdd(neighbor))
                    {
                        candidates.Add(neighbor);
                    }

                    incidentCursor.Next();
                }
            }

            // Candidates are visited sorted by order value. An upper edge written into
            // tempCutLists for one candidate is a lower edge of the node at its other end.
            this.nodeOrderComparer.NodeOrder(order);
            candidates.Sort(this.nodeOrderComparer);
            INodeCursor nodeCursor = candidates.Nodes();

            while (nodeCursor.Ok)
            {
                Node candidate = nodeCursor.Node;
                ObjectArrayList localCut = null;
                double localWeight = 0.0;
                ObjectArrayList lower = this.lowerEdges[candidate.Index];
                int lowerPos = 0;

                // Lower edges run from highest to lowest neighbour order. The walk stops at the
                // first neighbour at or below minOrder and keeps the heaviest temp cut seen; the
                // strict comparison keeps the first of equal weights.
                while (lowerPos < lower.Count)
                {
                    Edge edge = (Edge)lower[lowerPos];

                    if (order[edge.Opposite(candidate).Index] <= minOrder)
                    {
                        break;
                    }

                    int lowerIndex = edge.Index;

                    if (localWeight < this.tempCutWeights[lowerIndex])
                    {
                        localCut = this.tempCutLists[lowerIndex];
                        localWeight = this.tempCutWeights[lowerIndex];
                    }

                    lowerPos++;
                }

                // bestCut and bestWeight carry over from earlier candidates, so they form a
                // running maximum across the sweep.
                if (localWeight > bestWeight)
                {
                    bestCut = localCut;
                    bestWeight = localWeight;
                }

                // The edge where the walk stopped counts as a boundary edge only if its far end
                // has order exactly minOrder. Example: a candidate at order 4 with lower
                // neighbours 3, 2, 1 and minOrder 2 reads 3, stops at 2, and that edge gets a cut.
                if (lowerPos < lower.Count)
                {
                    Edge boundaryEdge = (Edge)lower[lowerPos];

                    if (order[boundaryEdge.Opposite(candidate).Index] == minOrder)
                    {
                        int boundaryIndex = boundaryEdge.Index;
                        // bestCut may be the same list object as a tempCutLists entry, so this Add
                        // also extends that entry. The stored weight adds the edge's integer
                        // weight: bestWeight 3 plus edge weight 2 stores 5, and bestWeight stays 5
                        // for later candidates.
                        bestCut.Add(boundaryEdge);
                        ObjectArrayList cut = cuts[boundaryIndex];
                        cut.Clear();
                        cut.AddAll(bestCut);
                        bestWeight += this.edgeWeights.GetInt(boundaryEdge);
                        weights[boundaryIndex] = bestWeight;
                    }
                }

                ObjectArrayList candidateUpper = this.upperEdges[candidate.Index];

                // Upper edges are sorted ascending, so the loop stops at the first neighbour past
                // maxOrder.
                for (int k = 0; k < candidateUpper.Count; k++)
                {
                    Edge upperEdge = (Edge)candidateUpper[k];

                    if (order[upperEdge.Opposite(candidate).Index] > maxOrder)
                    {
                        break;
                    }

                    // The first candidate writes no temp values for its upper edges. Every other
                    // candidate writes bestCut joined with the cut already stored for that edge,
                    // with the weights summed the same way.
                    if (candidate != candidates.FirstNode())
                    {
                        int upperIndex = upperEdge.Index;
                        ObjectArrayList combined = new ObjectArrayList(bestCut);
                        combined.AddAll(cuts[upperIndex]);
                        this.tempCutLists[upperIndex] = combined;
                        this.tempCutWeights[upperIndex] = bestWeight + weights[upperIndex];
                    }
                }

                nodeCursor.Next();
            }
        }

        /// <summary>
        /// Splits each node's incident edges by whether the far end's order is higher; equal and
        /// lower orders go to lowerEdges. Example: a node at order 3 with neighbours at 1, 4, 5 and
        /// 2 gets lower [2, 1] and upper [4, 5].
        /// </summary>
        private void SortIncidentEdges(int[] order)
        {
            this.descendingComparer.NodeOrder(order);
            this.ascendingComparer.NodeOrder(order);
            INodeCursor nodeCursor = this.graph.GetNodeCursor();

            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                int index = node.Index;
                ObjectArrayList lower = this.lowerEdges[index];
                lower.Clear();
                ObjectArrayList upper = this.upperEdges[index];
                upper.Clear();
                IEdgeCursor edgeCursor = node.GetEdgeCursor();

                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    int nodeOrder = order[node.Index];
                    int oppositeOrder = order[edge.Opposite(node).Index];

                    if (nodeOrder < oppositeOrder)
                    {
                        upper.Add(edge);
                    }
                    else
                    {
                        lower.Add(edge);
                    }

                    edgeCursor.Next();
                }

                // The comparers use the pivot to find each edge's far end, so it must be set to
                // this node before each sort.
                this.descendingComparer.Pivot(node);
                ListUtilities.SortWithComparer(lower, this.descendingComparer);
                this.ascendingComparer.Pivot(node);
                ListUtilities.SortWithComparer(upper, this.ascendingComparer);
                nodeCursor.Next();
            }
        }
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Sorts edges so that higher far-end order values come first. Pivot and NodeOrder must be
        /// set before use.
        /// </summary>
        internal class DescendingOrderComparer : IComparer<object>
        {
            private Node pivot;

            private int[] order;

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void Pivot(Node node)
            {
                this.pivot = node;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void NodeOrder(int[] order)
            {
                this.order = order;
            }

            public virtual int Compare(object edge1, object edge2)
            {
                Edge first = (Edge)edge1;
                Edge second = (Edge)edge2;
                int firstOrder = this.order[first.Opposite(this.pivot).Index];
                int secondOrder = this.order[second.Opposite(this.pivot).Index];

                if (firstOrder < secondOrder)
                {
                    return 1;
                }

                if (firstOrder > secondOrder)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Mirror of DescendingOrderComparer: lower far-end order values come first.
        /// </summary>
        internal class AscendingOrderComparer : IComparer<object>
        {
            private Node pivot;

            private int[] order;

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void Pivot(Node node)
            {
                this.pivot = node;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void NodeOrder(int[] order)
            {
                this.order = order;
            }

            public virtual int Compare(object edge1, object edge2)
            {
                Edge first = (Edge)edge1;
                Edge second = (Edge)edge2;
                int firstOrder = this.order[first.Opposite(this.pivot).Index];
                int secondOrder = this.order[second.Opposite(this.pivot).Index];

                if (firstOrder < secondOrder)
                {
                    return -1;
                }

                if (firstOrder > secondOrder)
                {
                    return 1;
                }
                return 0;
            }
            public AscendingOrderComparer()
            {
            }
        }

        /// <summary>
        /// Compares nodes by their entries in the order array, through CompareInts.
        /// </summary>
        internal class OrderArrayComparer : IComparer<object>
        {
            private int[] order;

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void NodeOrder(int[] order)
            {
                this.order = order;
            }

            public virtual int Compare(object node1, object node2)
            {
                int firstOrder = this.order[((Node)node1).Index];
                int secondOrder = this.order[((Node)node2).Index];
                return zaldaNia.Algorithms.Util.Comparers.CompareInts(firstOrder, secondOrder);
            }
            public OrderArrayComparer()
            {
            }
        }
	}
