/*
 * Orders the nodes of a graph so that nodes joined by marked candidate edges are placed as soon as
 * they become ready, and falls back to a weight-based choice only when none are ready. Os counts
 * each node's marked and unmarked candidate outgoing edges and seeds a weight from node.E.
 * SortTopologically then drains the ready collection S, and when S runs dry it uses OH and nT to
 * pick a lowest-weight node from the pending list or the pool H. Placing a node lowers its
 * neighbours' counts and weights, which can make them ready. The marker u and the base provider D
 * must be set before sorting.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// Topological sorting that takes ready nodes first and otherwise picks
    /// the node with the smallest remaining weight.
    /// </summary>
    sealed class nCQ:nCT {

        /// <summary>
        /// Per node index: true when the node is an end of at least one marked candidate edge. Such
        /// nodes are placed through S, and the others start in H.
        /// </summary>
        internal bool[] y;
        /// <summary>
        /// Per node: the number of marked candidate outgoing edges whose target has not been placed
        /// yet. When it reaches zero, the node is pushed onto S.
        /// </summary>
        internal int[] q;
        /// <summary>
        /// Per node: the number of unmarked candidate outgoing edges whose target has not been
        /// placed yet. A node is placed only once this is zero.
        /// </summary>
        internal int[] V;
        /// <summary>
        /// Per node: true once the node has been added to the result. A second placement throws.
        /// </summary>
        internal bool[] j;
        /// <summary>
        /// Per node: true once the node has been taken from S. IsReady requires it, so a skipped
        /// node comes back only after it has been seen.
        /// </summary>
        internal bool[] m;
        
        /// <summary>
        /// Nodes touched by no marked candidate edge, waiting for the fallback choice.
        /// </summary>
        internal DB H;

        /// <summary>
        /// Set by nT when a placement makes some node ready. This ends the fallback loop so that S
        /// is drained first.
        /// </summary>
        internal bool cha;

        /// <summary>
        /// Decides which candidate edges are marked. It must be set through a before sorting.
        /// </summary>
        internal DD u;


        [System.Runtime.CompilerServices.SpecialName]
        public void a(DD value)
        {
            u = value;
        }


        private DO SortTopologically(DO result)
        {
            // Os allocates and fills y, q, V and cei, so it must run before the node pass below
            // reads them.
            this.Os();
            this.S = new DO();
            this.H = new DB();
            DO startNodes = new DO();
            DM nodeCursor = this.r.Eu();
            // Splits the nodes. Nodes off every marked edge go to H, and marked nodes with no
            // pending marked outgoing edge become the first ready ones.
            while (nodeCursor.r)
            {
                DH node = nodeCursor.c;
                if (!this.y[node.k])
                {
                    this.H.Add(node);
                }
                else if (this.q[node.k] == 0)
                {
                    startNodes.Add(node);
                }
                nodeCursor.e();
            }
            // When t is set, the start nodes are ordered by U.k before they are pushed.
            DM starts = t ? SortNodes(startNodes.P()) : startNodes.P();
            while (starts.r)
            {
                this.S.g(starts.c);
                starts.e();
            }
            this.j = new bool[this.r.R];
            this.m = new bool[this.r.R];
            // Alternates between draining S and running one fallback round until every node is
            // placed.
            while (result.i < this.r.R)
            {
                while (!this.S.S)
                {
                    DH current = this.S.L();
                    this.m[current.k] = true;
                    // A node with unplaced open targets is set aside. Because m is now true,
                    // IsReady pushes it again once V reaches zero.
                    if (this.V[current.k] != 0)
                        continue;
                    result.Add(current);
                    if (j[current.k])
                        throw new System.Exception("UpwardGT: already seen node " + current);
                    j[current.k] = true;
                    Di incoming = t ? SortEdges(current.WR()) : current.WR();
                    while (incoming.r)
                    {
                        Dp edge = (Dp)incoming.T;
                        // Each marked candidate incoming edge lowers its source's q, and the
                        // source is pushed when its last marked target is placed. Example: a
                        // source with two marked edges counts 2, 1, 0 and is pushed on the second
                        // placement.
                        if (this.u.K(edge) && IsCandidateEdge(edge) && --this.q[edge.d.k] == 0)
                        {
                            DH source = edge.d;
                            this.S.g(source);
                        }
                        incoming.e();
                    }
                    Di adjacent = current.WW();
                    while (adjacent.r)
                    {
                        Dp adjacentEdge = adjacent.T;
                        DH neighbor = adjacentEdge.L(current);
                        int neighborIndex = neighbor.k;
                        // An unplaced neighbour that is the source of an open candidate edge into
                        // current loses one from V. Every neighbour's weight cei drops by one,
                        // whether it is placed or not.
                        if (!j[neighborIndex] && IsAcceptedEdge(neighbor, adjacentEdge))
                        {
                            V[neighborIndex]--;
                            if (IsReady(neighbor))
                            {
                                S.g(neighbor);
                            }
                        }
                        cei[neighborIndex]--;
                        adjacent.e();
                    }
                }
                this.cha = false;
                // Looks first among the pending neighbours of the last fallback choice, then
                // through all of H. An empty minimal set in both means every remaining node still
                // waits on another.
                while (!H.get_Empty() && !this.cha)
                {
                    OH(cek, cel);
                    if (this.cel.S)
                        OH(H, cel);
                    if (this.cel.S)
                        throw new System.Exception("UpwardGT: Graph contains a directed circle");
                    this.nT(H, cel, cek, result);
                }
                // If nothing is ready and H is empty while nodes are still unplaced, the graph
                // also has a cycle.
                if (this.S.S && H.get_Empty() && result.i < this.r.R)
                    throw new System.Exception("UpwardGT: Graph contains a directed circle");
            }
            result.h();
            return result;
        }

        /// <summary>
        /// For each node, counts the candidate outgoing edges (D.R equals 1), split by u into
        /// marked ones (q) and unmarked ones (V). Both ends of each marked edge are flagged in y,
        /// and cei starts at node.E. Example: edges with values 1, 1, 0, where u marks one of the
        /// two 1-edges, give q = 1 and V = 1.
        /// </summary>
        protected override void Os()
        {
            this.y = new bool[this.r.R];
            this.cei = new int[r.R];
            this.q = new int[this.r.R];
            this.V = new int[this.r.R];
            DM nodes = this.r.Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                int markedCount = 0;
                int openCount = 0;
                Di edges = node.WM();
                while (edges.r)
                {
                    Dp edge = edges.T;
                    if (IsCandidateEdge(edge))
                    {
                        if (this.u.K(edge))
                        {
                            markedCount++;
                            y[edge.d.k] = true;
                            y[edge.A.k] = true;
                        }
                        else
                        {
                            openCount++;
                        }
                    }
                    edges.e();
                }
                this.cei[node.k] = node.E;
                this.q[node.k] = markedCount;
                this.V[node.k] = openCount;
                nodes.e();
            }
        }

        /// <summary>
        /// Collects into minimal every node with V at most zero that shares the lowest cei, keeping
        /// all ties. Example: weights 4, 2, 2 give the last two nodes.
        /// </summary>
        protected override void OH(DX nodes, DX minimal)
        {
            minimal.Clear();
            int minimum = int.MaxValue;
            int index = 0;
            while (index < nodes.i)
            {
                DH node = (DH) nodes.M(index);
                int value = cei[node.k];
                if (V[node.k] <= 0)
                {
                    if (value <= minimum)
                    {
                        if (value < minimum)
                        {
                            minimal.Clear();
                            minimum = value;
                        }
                        minimal.Add(node);
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Places one node from minimal, chosen by a when t is set and otherwise the first. It
        /// removes that node from candidates and updates its neighbours as the main loop does.
        /// Unplaced neighbours outside y are collected in pending, so the next OH checks them
        /// first.
        /// </summary>
        public override void nT(DX candidates, DX minimal, DX pending, DO result)
        {
            DH chosen = t ? a(minimal) : ((DH) minimal.M(0));
            int index = candidates.IndexOf(chosen);
            if (index >= 0)
            {
                candidates.Remove(index);
            }
            result.Add(chosen);
            j[chosen.k] = true;
            pending.Clear();
            Di edges = chosen.WW();
            while (edges.r)
            {
                Dp edge = edges.T;
                DH neighbor = edge.L(chosen);
                int neighborIndex = neighbor.k;
                if (!j[neighborIndex])
                {
                    if (IsAcceptedEdge(neighbor, edge))
                    {
                        V[neighborIndex]--;
                        if (IsReady(neighbor))
                        {
                            S.g(neighbor);
                            cha = true;
                        }
                    }
                    if (!y[neighborIndex])
                    {
                        pending.Add(neighbor);
                    }
                }
                cei[neighborIndex]--;
                edges.e();
            }
        }

        private Di SortEdges(Di edges)
        {
            Dp[] array = new De(edges).h();
            this.U.k(array);
            return new De(array).u();
        }

        private DM SortNodes(DM nodes)
        {
            DH[] array = new DO(nodes).t();
            this.U.k(array);
            return new DO(array).P();
        }

        /// <summary>
        /// A node is ready only if it is in y, has already been popped once and has no open targets
        /// left. Nodes outside y are placed by nT instead.
        /// </summary>
        private bool IsReady(DH node)
        {
            if (y[node.k])
            {
                if (!m[node.k])
                {
                    return false;
                }
                return V[node.k] == 0;
            }
            return false;
        }

        /// <summary>
        /// True for an unmarked candidate edge whose source is node, meaning node still waits on
        /// the edge's other end.
        /// </summary>
        private bool IsAcceptedEdge(DH node, Dp edge)
        {
            if (!u.K(edge))
            {
                if (IsCandidateEdge(edge))
                {
                    return (edge.d == node);
                }
            }
            return false;
        }

        private bool IsCandidateEdge(Dp edge)
        {
            return D.R(edge) == 1;
        }

        public override void TK(DO result)
        {
            result.Clear();
            SortTopologically(result);
        }

        internal static System.DateTime P(short key, char code)
        {
            System.DateTime result = new System.DateTime();
            int round = 0;
            int step, limit;
            char[] firstChars = Cs.rX;
            char[] secondChars = Ma.nd;
            byte[] bytes = nMV.L;
            int[] numbers = nCK.rn;
            int state = 6;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                        round++;
                        step = 125;
                        limit = 333;
                        if (1998 > limit - step * 6)
                        {
                            state = bytes[148] - 104;
                        }
                        else
                        {
                            state = 4;
                        }
                        break;

                    case 1:
                    case 7:
                        result = System.DateTime.Now;
                        state = secondChars[275] - secondChars[275];
                        break;

                    case 2:
                    case 4:
                        state = 10;
                        break;

                    case 3:
                    case 11:
                        return result;

                    case 6:
                        round = 0;
                        state = 10;
                        break;

                    case 8:
                        state = numbers[34] - 7792;
                        break;

                    case 9:
                        result = default(System.DateTime);
                        state = firstChars[60] - 17898;
                        break;

                    case 10:
                        state = ((code ^ key) - 109 ^ round) == 0 ? 1 : 9;
                        break;

                    default:
                        state = 6;
                        break;
                }
            }
        }
    }

}
