/*
 * Finds two long edge paths between the first and last node of a topologically numbered node
 * sequence, and splits the graph's edges into those two paths and the rest. Y runs the same
 * dynamic program twice. First sort files each node's edges into lower and higher lists by the
 * neighbors' numbers. Then processBic is called from high to low numbers, so the path data stored
 * on edges toward higher nodes is ready when a lower node reads it. The first result's edges are
 * passed to graph.z before the second run, the leftover edges go to pqPath, and d, b and c return
 * the results after Y.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// Computes two long edge paths between the first and the last node of a given
    /// node sequence, guided by topological numbers.
    /// </summary>
    internal sealed class nOa
    {
        // COMPARATOR MEMBERS-------------------------------------------------------
        internal sealed class AhE : IComparer
        {
            private DH node;
            private int[] topNumbers;

            [System.Runtime.CompilerServices.SpecialName]
            public void a(DH node)
            {
                this.node = node;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(int[] topNumbers)
            {
                this.topNumbers = topNumbers;
            }

            /// <summary>
            /// Orders edges at the bound node by falling topological number of their other end, so
            /// neighbors numbered 2, 7 and 4 come out as 7, 4, 2. Both a setters must run before
            /// use, or node and topNumbers are null.
            /// </summary>
            public int Compare(object first, object second)
            {
                Dp firstEdge = (Dp)first, secondEdge = (Dp)second;
                int firstNumber = this.topNumbers[firstEdge.L(this.node).k], secondNumber = this.topNumbers[secondEdge.L(this.node).k];
                if (firstNumber < secondNumber)
                {
                    return 1;
                }
                else
                {
                    if (firstNumber > secondNumber)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        internal sealed class Ahm : IComparer
        {
            private DH node;
            private int[] topNumbers;

            [System.Runtime.CompilerServices.SpecialName]
            public void a(DH node)
            {
                this.node = node;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(int[] topNumbers)
            {
                this.topNumbers = topNumbers;
            }

            /// <summary>
            /// Mirror of AhE: neighbors numbered 2, 7 and 4 come out as 2, 4, 7. The last edge in
            /// the list therefore reaches the highest-numbered neighbor, which processBic takes as
            /// the top edge.
            /// </summary>
            public int Compare(object first, object second)
            {
                Dp firstEdge = (Dp)first, secondEdge = (Dp)second;
                int firstNumber = this.topNumbers[firstEdge.L(this.node).k], secondNumber = this.topNumbers[secondEdge.L(this.node).k];
                if (firstNumber < secondNumber)
                {
                    return -1;
                }
                else
                {
                    if (firstNumber > secondNumber)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        internal sealed class Ahb : IComparer
        {
            private int[] topNumbers;

            [System.Runtime.CompilerServices.SpecialName]
            public void a(int[] topNumbers)
            {
                this.topNumbers = topNumbers;
            }

            /// <summary>
            /// Compares two nodes by their entries in topNumbers through nz.m; a(int[]) must be
            /// called first.
            /// </summary>
            public int Compare(object node, object secondNode)
            {
                int first = this.topNumbers[((DH)node).k], second = this.topNumbers[((DH)secondNode).k];
                return nz.m(first, second);
            }
        }

        // PUBLIC MEMBERS-------------------------------------------------------
        public nOa(Graph graph, Ds lengths)
        {
            this.graph = graph;
            this.lengths = lengths;
            int nodeCapacity = graph.Q;
            // Edge-indexed arrays get one slot more than graph.P, because Y may add a temporary
            // source-target edge before it indexes by e1.E. Each slot holds its own path list,
            // sized for nodeCapacity.
            int edgeCapacity = graph.P + 1;
            pathAtEdge = new DB[edgeCapacity];
            pathLengthAtEdge = new double[edgeCapacity];
            candidatePathAtEdge = new DB[edgeCapacity];
            candidateLengthAtEdge = new double[edgeCapacity];
            for (int i = 0; i < edgeCapacity; i++)
            {
                pathAtEdge[i] = new DB(nodeCapacity);
                candidatePathAtEdge[i] = new DB(nodeCapacity);
            }
            higherEdgesAtNode = new DB[nodeCapacity];
            lowerEdgesAtNode = new DB[nodeCapacity];
            for (int i = 0; i < graph.Q; ++i)
            {
                higherEdgesAtNode[i] = new DB(nodeCapacity);
                lowerEdgesAtNode[i] = new DB(nodeCapacity);
            }
            pqPath = new De();
            // Y fills nodesInOrder from index 1, so it needs graph.R + 1 slots and index 0 stays
            // unused.
            nodesInOrder = new DH[graph.R + 1];
            lowerNodeComparator = new AhE();
            higherNodeComparator = new Ahm();
            topNumberComparator = new Ahb();
        }

        /// <summary>
        /// Edges of the first path found by Y, without the source-target edge; null until Y has
        /// run.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public DX d()
        {
            return finalBC;
        }

        /// <summary>
        /// Edges of the second path, computed after the first path's edges went to graph.z. It
        /// keeps the source-target edge unless that edge was temporary.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public DX b()
        {
            return innerPath;
        }

        /// <summary>
        /// Edges still listed by the graph after both paths were set aside; Y refills it on each
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public De c()
        {
            return pqPath;
        }

        /// <summary>
        /// Precondition: topNumbers must give each node its 1-based position in initialPath,
        /// because processBic reads nodesInOrder[t] as the node numbered t. Example: for a path a,
        /// b, c, d numbered 1 to 4, nodesInOrder holds a at 1 and d at 4.
        /// </summary>
        public void Y(DO initialPath, int[] topNumbers)
        {
            int nodeCount = initialPath.i;
            De hiddenEdges = new De();
            int pathCounter = 0;
            DM nodes = initialPath.P();
            while (nodes.r)
            {
                nodesInOrder[++pathCounter] = nodes.c;
                nodes.e();
            }
            pqPath.Clear();
            DH source = initialPath.I() as DH;
            DH target = initialPath.m() as DH;
            bool flag = false;
            // The source-target edge may run either way, so W is tried in both directions before a
            // temporary edge is made.
            Dp e1 = source.W(target);
            if (e1 == null)
            {
                e1 = target.W(source);
            }
            // Without an edge between source and target, a temporary one is created.
            if (e1 == null)
            {
                flag = true;
                e1 = graph.U(source, target);
            }
            // Path data left from an earlier call or run is cleared before each dynamic program.
            for (int i = 0; i < graph.P; i++)
            {
                pathAtEdge[i].Clear();
                pathLengthAtEdge[i] = 0d;
            }
            sort(topNumbers);
            // Nodes go from the second-last position down to 1, so edges toward higher nodes
            // already carry their paths when they are read. The last node, and any node without
            // higher edges, start no section and are skipped.
            for (int i = nodeCount - 1; i > 0; i--)
            {
                DH node = nodesInOrder[i];
                if (higherEdgesAtNode[node.k].get_Empty())
                    continue;
                processBic(node, nodesInOrder, pathAtEdge, pathLengthAtEdge, topNumbers);
            }
            // The path stored on e1 is the first run's result. e1 itself is dropped from the copy,
            // and each remaining edge is passed to graph.z and recorded in hiddenEdges so it can
            // go to graph.nf at the end.
            finalBC = new DB((Dy)pathAtEdge[e1.E]);
            int index = finalBC.IndexOf(e1);
            if (index >= 0)
            {
                finalBC.Remove(index);
            }
            for (int i = 0; i < finalBC.get_Count(); i++)
            {
                Dp edge = (Dp)finalBC.M(i);
                hiddenEdges.Add(edge);
                graph.z(edge);
            }
            for (int i = 0; i < graph.P; i++)
            {
                pathAtEdge[i].Clear();
                pathLengthAtEdge[i] = 0d;
            }
            // The second run repeats the sort and the dynamic program after the first path's edges
            // went to graph.z, which yields a second path between source and target.
            sort(topNumbers);
            int k = nodeCount - 1;
            while (k > 0)
            {
                DH node = nodesInOrder[k];
                if (higherEdgesAtNode[node.k].get_Empty())
                {
                    --k;
                    continue;
                }
                processBic(node, nodesInOrder, pathAtEdge, pathLengthAtEdge, topNumbers);
                --k;
            }
            // Unlike finalBC, innerPath keeps e1 when e1 is a real edge of the graph; only a
            // temporary e1 is taken out.
            innerPath = new DB((Dy)pathAtEdge[e1.E]);
            if (flag)
            {
                index = innerPath.IndexOf(e1);
                if (index >= 0)
                {
                    innerPath.Remove(index);
                }
            }
            for (int i = 0; i < innerPath.get_Count(); i++)
            {
                Dp edge = (Dp)innerPath.M(i);
                hiddenEdges.Add(edge);
                graph.z(edge);
            }
            // Remove the temporary (source, target)-edge again.
            if (flag)
            {
                graph.G(e1);
            }
            // Every edge graph.EC still lists after the temporary edge is gone goes to pqPath and
            // through graph.z. Only the edges recorded in hiddenEdges are then given to graph.nf.
            Di li = graph.EC();
            while (li.r)
            {
                Dp f = li.T;
                pqPath.Add(f);
                graph.z(f);
                li.e();
            }
            Di hidden = hiddenEdges.u();
            while (hidden.r)
            {
                graph.nf(hidden.T);
                hidden.e();
            }
        }

        /// <summary>
        /// Handles the section between node and its highest-numbered neighbor. It gathers the nodes
        /// numbered in that range, walks them by rising number, and carries the best path so far in
        /// BC together with its length. When a region node has an edge back to node itself, that
        /// edge closes the section, and BC plus the edge is stored in paths for it. Edges toward
        /// higher region nodes get candidate paths made of BC followed by the path already stored
        /// on that edge.
        /// </summary>
        private void processBic(DH node, DH[] nodes, DB[] paths, double[] pathLengths, int[] indexTable)
        {
            int currentNodeIdx = node.k;
            DB higherEdges = higherEdgesAtNode[currentNodeIdx];
            // Chose the edge corresponding to the neighbor with the highest topological number.
            Dp topEdge = (Dp)higherEdges.M(higherEdges.get_Count() - 1);
            // The region spans topological numbers from the current node's to the top neighbor's;
            // for example, a node numbered 3 whose top neighbor is 6 covers 3 to 6.
            int topNodeTopolIndex = indexTable[topEdge.L(node).k];
            int currentNodeTopolIndex = indexTable[currentNodeIdx];
            DB BC = new DB();
            double length = 0d;
            DO region = new DO();
            // Candidates from a previous call are cleared for every edge, so lengths from other
            // sections are not read here.
            Di edges = graph.EC();
            while (edges.r)
            {
                Dp edge = edges.T;
                int edgeIdx = edge.E;
                candidatePathAtEdge[edgeIdx].Clear();
                candidateLengthAtEdge[edgeIdx] = 0d;
                edges.e();
            }
            // Only neighbors that are themselves numbered inside the range join region, and the
            // null check on region.W adds each node once.
            for (int i = currentNodeTopolIndex; i <= topNodeTopolIndex; i++)
            {
                DH currentNode = nodes[i];
                Di aEdges = currentNode.WW();
                while (aEdges.r)
                {
                    Dp aEdge = aEdges.T;
                    DH adjacentNode = aEdge.L(currentNode);
                    int adjacentIndex = indexTable[adjacentNode.k];
                    if (adjacentIndex <= topNodeTopolIndex && adjacentIndex >= currentNodeTopolIndex && region.W(adjacentNode) == null)
                    {
                        region.Add(adjacentNode);
                    }
                    aEdges.e();
                }
            }
            topNumberComparator.a(indexTable);
            region.S(topNumberComparator);
            DM regionNodes = region.P();
            while (regionNodes.r)
            {
                DH current = regionNodes.c;
                DB incomingPath = null;
                double incomingLength = 0d;
                DB lowerEdges = lowerEdgesAtNode[current.k];
                int ij = 0;
                // Lower edges are ordered by falling neighbor number, so the scan stops at the
                // first neighbor at or below the current node's number. Among the edges before
                // that, the candidate with the greatest length above zero wins; if there is none,
                // incomingPath stays null.
                while (ij < lowerEdges.get_Count())
                {
                    Dp lowerEdge = (Dp)lowerEdges.M(ij);
                    if (indexTable[lowerEdge.L(current).k] <= currentNodeTopolIndex)
                        break;
                    int lowerEdgeIdx = lowerEdge.E;
                    if (incomingLength < candidateLengthAtEdge[lowerEdgeIdx])
                    {
                        incomingPath = candidatePathAtEdge[lowerEdgeIdx];
                        incomingLength = candidateLengthAtEdge[lowerEdgeIdx];
                    }
                    ++ij;
                }
                // length is never reset within a call, so BC only switches to a longer incoming
                // path. Example: with length 5, a best candidate of 7 makes BC that candidate and
                // sets length to 7, while a candidate of 4 leaves both unchanged. BC then refers
                // to the candidate list itself, not a copy.
                if (incomingLength > length)
                {
                    BC = incomingPath;
                    length = incomingLength;
                }
                // The next lower edge closes the section only if it reaches node itself. Its
                // stored path becomes BC with this edge added, and its length adds the value
                // lengths.R gives for it; for example, 7 plus 2 gives 9.
                if (ij < lowerEdges.get_Count())
                {
                    Dp closingEdge = (Dp)lowerEdges.M(ij);
                    if (indexTable[closingEdge.L(current).k] == currentNodeTopolIndex)
                    {
                        int closingEdgeIdx = closingEdge.E;
                        BC.Add(closingEdge);
                        DB path = paths[closingEdgeIdx];
                        path.Clear();
                        path.f(BC);
                        length += this.lengths.R(closingEdge);
                        pathLengths[closingEdgeIdx] = length;
                    }
                }
                DB upperEdges = higherEdgesAtNode[current.k];
                // Higher edges are ordered by rising neighbor number, so the loop ends at the
                // first neighbor beyond the top number. The node that region.I returns gets no
                // candidates. For every other node, each edge's candidate copies BC, appends the
                // edge's stored path and adds its stored length.
                for (int i = 0; i < upperEdges.get_Count(); i++)
                {
                    Dp upperEdge = (Dp)upperEdges.M(i);
                    if (indexTable[upperEdge.L(current).k] > topNodeTopolIndex)
                        break;
                    if (current != region.I())
                    {
                        int upperEdgeIdx = upperEdge.E;
                        DB candidate = new DB((Dy)BC);
                        candidate.f(paths[upperEdgeIdx]);
                        candidatePathAtEdge[upperEdgeIdx] = candidate;
                        candidateLengthAtEdge[upperEdgeIdx] = length + pathLengths[upperEdgeIdx];
                    }
                }
                regionNodes.e();
            }
        }

        /// <summary>
        /// Splits each node's incident edges by neighbor number: a neighbor numbered at or below
        /// the node's own goes to the lower list, a higher one to the higher list. Each list then
        /// goes to nz.K with the matching comparator, after that comparator is bound to the node.
        /// </summary>
        private void sort(int[] indexTable)
        {
            this.lowerNodeComparator.a(indexTable);
            this.higherNodeComparator.a(indexTable);
            DM nodes = this.graph.Eu();
            while (nodes.r)
            {
                DH node1 = nodes.c;
                int currentNodeIndex = node1.k;
                DB edgesL = lowerEdgesAtNode[currentNodeIndex];
                edgesL.Clear();
                DB edgesH = higherEdgesAtNode[currentNodeIndex];
                edgesH.Clear();
                Di li = node1.WW();
                while (li.r)
                {
                    Dp edge = li.T;
                    int nodeIndex = indexTable[node1.k];
                    int adjacentNodeIndex = indexTable[edge.L(node1).k];
                    if (nodeIndex >= adjacentNodeIndex)
                    {
                        edgesL.Add(edge);
                    }
                    else
                    {
                        edgesH.Add(edge);
                    }
                    li.e();
                }
                lowerNodeComparator.a(node1);
                nz.K(edgesL, lowerNodeComparator);
                higherNodeComparator.a(node1);
                nz.K(edgesH, higherNodeComparator);
                nodes.e();
            }
        }

        public void A()
        {
        }

        private AhE lowerNodeComparator;
        private Ahm higherNodeComparator;
        private Ahb topNumberComparator;
        private Graph graph;
        /// <summary>
        /// Per edge index, pathAtEdge and pathLengthAtEdge hold the finished path that edge closes
        /// and its length. The candidate arrays hold the paths offered to edges during one
        /// processBic call.
        /// </summary>
        private DB[] pathAtEdge;
        private double[] pathLengthAtEdge;
        private DB[] candidatePathAtEdge;
        private double[] candidateLengthAtEdge;
        private DH[] nodesInOrder;
        private DB[] lowerEdgesAtNode;
        private DB[] higherEdgesAtNode;
        private DB finalBC;
        private DB innerPath;
        private Ds lengths;
        private De pqPath;
    }
}
