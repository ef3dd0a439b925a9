/*
 * Assigns each node of a layered drawing a position along its layer, the coordinate read by QR.PL
 * and written by QR.US. RQ first packs every layer from left to right and records each node's left
 * and right neighbours in TL and JL; every spacing check later reads these maps. AK then sweeps
 * the layers, moving merged groups of nodes toward the weighted average position of their
 * neighbours, and refines single nodes in GZ. Shifts are clamped by PZ so that a node keeps the XQ
 * gap from the neighbour it moves toward. Finally OZ collects chains of low-degree nodes and TZ
 * gives each chain one common position where its ranges allow. EZ scores a layout as the weighted
 * sum of edge lengths along the layer, and AK stops iterating once that score stops falling.
 */
using System;

namespace A
{
    public class EWR : NLR
    {
        internal const bool R = false;
        /// <summary>
        /// When true, BZ and RQ round each new position to dummyGridSpacing for nodes that WA maps
        /// to something, and to nodeGridSpacing for all other nodes.
        /// </summary>
        private bool snapToGrid;

        /// <summary>
        /// Tolerance used in two places: GZ ignores shifts no larger than this, and YZ adds it so
        /// that a gap exactly equal to the required spacing still counts as touching.
        /// </summary>
        internal const double L = 1e-05;

        private double dummyGridSpacing;
        private double nodeGridSpacing;
        /// <summary>
        /// JL maps a node to its right neighbour in its layer, and TL maps a node to its left
        /// neighbour; both are filled by RQ in layer order.
        /// </summary>
        protected KRR JL;
        protected KRR TL;
        /// <summary>
        /// Edge weights returned by HZ: 10 when both ends are in WA, 2 when one end is, and 1
        /// otherwise.
        /// </summary>
        private double dummyPairWeight = 10d;
        private double dummyWeight = 2d;
        /// <summary>
        /// With a value of 1, AK's improvement loop makes one pass, because the cost check cannot
        /// stop the first pass unless the cost is already infinite.
        /// </summary>
        private int maxIterations = 1;

        /// <summary>
        /// Each of these twelve objects is created with false and has W called once when one method
        /// is entered and once when it leaves.
        /// </summary>
        internal USA T;

        internal USA O;

        internal USA K;

        internal USA G;

        internal USA F;

        internal USA D;

        internal USA Z;

        internal USA Q;

        internal USA P;

        internal USA H;

        internal USA XR;

        internal USA RR;

        public EWR()
        {
            T = new USA(false);
            O = new USA(false);
            K = new USA(false);
            G = new USA(false);
            F = new USA(false);
            D = new USA(false);
            Z = new USA(false);
            Q = new USA(false);
            P = new USA(false);
            H = new USA(false);
            XR = new USA(false);
            RR = new USA(false);
        }

        protected virtual void VZ()
        {
            T.W();
            // The dummy spacing is the larger of WK and UK, raised to at least 1 so that the
            // divisions below and in BZ never divide by zero or by a tiny value.
            dummyGridSpacing = Math.Max(WK, UK);

            if (dummyGridSpacing < 1d)
            {
                dummyGridSpacing = 1d;
            }

            // The node spacing is SK divided by the dummy spacing, passed through DOL.R and scaled
            // back up, which ties the node grid to the dummy grid.
            nodeGridSpacing = DOL.R(SK / dummyGridSpacing) * dummyGridSpacing;
            // Fresh neighbour maps sized by QR.RA; RQ needs them, so VZ must run before RQ.
            JL = UZL.R(new object[QR.RA]);
            TL = UZL.R(new object[QR.RA]);
            T.W();
        }

        protected override void AK(TAR[] R, BXR L)
        {
            O.W();
            // The order matters: VZ creates the maps and grid spacings, RQ packs the layers and
            // fills the maps, and only then can EZ measure a starting cost.
            VZ();
            RQ(R);
            var cost = EZ();
            var previousCost = double.PositiveInfinity;
            var iteration = 0;
            var monitor = GN.RR(QR);
            while (iteration < maxIterations)
            {
                // The loop stops once a pass fails to lower the cost, so a pass that makes the
                // layout worse is kept but not repeated.
                if (cost >= previousCost)
                {
                    break;
                }

                monitor.Q();
                iteration++;
                previousCost = cost;
                // The first sweep runs from the second layer downward and uses the ZR edge set
                // (direction -1). The second runs back upward from the second-to-last layer and
                // uses QR edges (direction 1).
                for (var i = 1; i < R.Length; i++)
                {
                    var groups = DZ(R[i], -1);
                    FZ(groups, -1);
                }

                for (var i = R.Length - 2; i >= 0; i--)
                {
                    var groups = DZ(R[i], 1);
                    FZ(groups, 1);
                }

                // A last sweep over the inner layers balances each group against the DR edge set
                // (direction 0).
                for (var i = 1; i < R.Length - 1; i++)
                {
                    var groups = DZ(R[i], 0);
                    FZ(groups, 0);
                }

                GZ();
                cost = EZ();
            }

            monitor.Q();
            // Chain straightening runs once, after the loop, on the final positions.
            var chains = OZ();
            TZ(chains);
            O.W();
        }

        protected virtual void JZ()
        {
            QR.AL(TL);
            QR.AL(JL);
        }

        /// <summary>
        /// Walks each chain and splits it into the longest runs whose allowed position ranges still
        /// overlap, then lets KZ place each run at one position inside the shared range. Passes
        /// repeat until a pass moves no node by more than KZ's threshold, and the method reports
        /// whether any pass moved a node.
        /// </summary>
        protected virtual bool TZ(FXR R)
        {
            K.W();
            var moved = false;
            var range = new double[2];
            var nodeRange = new double[2];
            var intersection = new double[2];
            bool passMoved;

            do
            {
                passMoved = false;

                for (var chains = R.QR(); chains.Q; chains.P())
                {
                    var chain = (TAR)chains.AR;
                    var node = chain.HA();
                    // The range holds the lowest and highest position the first node can take
                    // without crowding its layer neighbours; NZ returns MinValue or MaxValue where
                    // a side has no neighbour.
                    range[0] = NZ(node, true);
                    range[1] = NZ(node, false);
                    var segmentStart = chain.WR;

                    for (var cell = chain.WR.U(); cell != null; cell = cell.U())
                    {
                        node = (VAR)cell.M;
                        nodeRange[0] = NZ(node, true);
                        nodeRange[1] = NZ(node, false);
                        intersection[0] = Math.Max(range[0], nodeRange[0]);
                        intersection[1] = Math.Min(range[1], nodeRange[1]);

                        // While the ranges overlap, the run grows and its range narrows. For
                        // example, [0,50] and [20,80] give [20,50].
                        if (intersection[1] >= intersection[0])
                        {
                            range[0] = intersection[0];
                            range[1] = intersection[1];
                            continue;
                        }

                        // When the ranges no longer overlap, the run ends at the previous cell. A
                        // run of a single node is not moved.
                        var segmentEnd = cell.W();

                        if (segmentEnd != null && segmentEnd != segmentStart)
                        {
                            passMoved |= KZ(segmentStart, segmentEnd, range);
                            moved |= passMoved;
                        }

                        segmentStart = cell;
                        range[0] = nodeRange[0];
                        range[1] = nodeRange[1];
                    }

                    // The run left open at the end of the chain is always passed to KZ, which
                    // returns false when that run is a single cell.
                    passMoved |= KZ(segmentStart, chain.MR, range);
                    moved |= passMoved;
                }
            } while (passMoved);

            K.W();
            return moved;
        }

        /// <summary>
        /// Finds maximal paths of nodes accepted by CZ. For each node not yet in a chain, it walks
        /// back through PR while a node has JR equal to 1 and the node it reaches is accepted, then
        /// collects nodes forward through BR while TR equals 1. Only chains of two or more nodes
        /// are kept.
        /// </summary>
        protected virtual FXR OZ()
        {
            G.W();
            var chainOfNode = UZL.R(new object[QR.RA]);
            var chains = new FXR();
            var nodes = QR.CA();

            while (nodes.Q)
            {
                var node = nodes.IR;

                // chainOfNode keeps a node that is already in a chain from starting a second one.
                if (chainOfNode.O(node) == null && CZ(node))
                {
                    while (node.JR == 1 && CZ(node.PR().IR))
                    {
                        node = node.PR().IR;
                    }

                    var chain = new TAR();
                    chain.K(node);
                    chainOfNode.D(node, chain);

                    while (node.TR == 1)
                    {
                        node = node.BR().IR;

                        if (!CZ(node))
                        {
                            break;
                        }

                        chain.K(node);
                        chainOfNode.D(node, chain);
                    }

                    if (chain.Count > 1)
                    {
                        chains.K(chain);
                    }
                }

                nodes.P();
            }

            G.W();
            return chains;
        }

        /// <summary>
        /// Moves every node from cell R through cell L to one position chosen from range S. It
        /// returns true if any node moved by more than 5.0; TZ depends on this to end its loop.
        /// </summary>
        protected virtual bool KZ(GRR R, GRR L, double[] S)
        {
            F.W();
            var moved = false;

            if (R == L)
            {
                F.W();
                return false;
            }

            var first = (VAR)R.M;
            var last = (VAR)L.M;
            // With both bounds finite, the target is the middle of the range: [10,30] gives 20.
            var position = (S[0] + S[1]) / 2;
            // A side without a neighbour arrives as MinValue. Its bound is replaced by the
            // smallest current position among the run's ends and their single outside neighbours,
            // capped at the upper bound, and the target moves to that bound. For example,
            // positions 40, 45 and 35 give 35.
            if (S[0] <= double.MinValue)
            {
                var lower = Math.Min(QR.PL(first), QR.PL(last));

                if (first.JR == 1)
                {
                    lower = Math.Min(lower, QR.PL(first.PR().IR));
                }

                if (last.TR == 1)
                {
                    lower = Math.Min(lower, QR.PL(last.BR().IR));
                }

                S[0] = lower;

                if (S[0] > S[1])
                {
                    S[0] = S[1];
                }

                position = S[0];
            }

            // The upper side is handled the same way using the largest position. When both sides
            // were open, this later step decides the target.
            if (S[1] >= double.MaxValue)
            {
                var upper = Math.Max(QR.PL(first), QR.PL(last));

                if (first.JR == 1)
                {
                    upper = Math.Max(upper, QR.PL(first.PR().IR));
                }

                if (last.TR == 1)
                {
                    upper = Math.Max(upper, QR.PL(last.BR().IR));
                }

                S[1] = upper;

                if (S[1] < S[0])
                {
                    S[1] = S[0];
                }

                position = S[1];
            }

            do
            {
                var node = (VAR)R.M;

                if (Math.Abs(QR.PL(node) - position) > 5.0)
                {
                    moved = true;
                }

                // Only the coordinate is replaced; the value from QR.BL is passed back unchanged.
                QR.US(node, position, QR.BL(node));
                R = R.U();
            } while (R != L.U());

            F.W();
            return moved;
        }

        /// <summary>
        /// Accepts a node whose JR and TR counts are each 0 or 1, with at least one of them equal
        /// to 1.
        /// </summary>
        protected virtual bool CZ(VAR R)
        {
            if (R.JR == 1 || R.TR == 1)
            {
                return R.JR < 2 && R.TR < 2;
            }

            return false;
        }

        /// <summary>
        /// Moves nodes one at a time toward the weighted average of all their DR edges, within PZ's
        /// limits. After each move, neighbours already taken off the queue are queued again. Since
        /// only dequeued nodes are added back, no node is queued twice. The loop is capped at QR.RA
        /// squared steps.
        /// </summary>
        protected virtual void GZ()
        {
            D.W();
            var queue = new TAR(QR.CA());
            var dequeued = new bool[QR.RA];
            var steps = 0;

            while (!queue.P && steps < QR.RA * QR.RA)
            {
                steps++;
                var node = queue.XL();
                dequeued[node.Z] = true;
                var shift = QZ(node, node.DR());
                shift = PZ(node, shift);

                if (Math.Abs(shift) > L)
                {
                    BZ(node, shift);
                    for (var neighbors = node.YR(); neighbors.Q; neighbors.P())
                    {
                        if (dequeued[neighbors.IR.Z])
                        {
                            dequeued[neighbors.IR.Z] = false;
                            queue.J(neighbors.IR);
                        }
                    }
                }
            }

            D.W();
        }

        /// <summary>
        /// Moves each group as a whole by the average wanted shift of its nodes. A leftward shift
        /// is clamped against the first node's left neighbour, and any other shift against the last
        /// node's right neighbour.
        /// </summary>
        protected virtual void FZ(FXR R, int L)
        {
            Z.W();
            var groups = R.QR();

            while (groups.Q)
            {
                var group = (TAR)groups.AR;
                var shift = QZ(group.QR(), L);

                if (shift < 0d)
                {
                    shift = PZ(group.HA(), shift);
                }
                else
                {
                    shift = PZ((VAR)group.LR, shift);
                }

                BZ(group.QR(), shift);
                groups.P();
            }

            Z.W();
        }

        /// <summary>
        /// Starts with one group per node, in layer order. Neighbouring groups are merged when they
        /// touch (YZ) and the left group wants to move at least as far right as the right group, so
        /// they would push into each other. Passes repeat until nothing merges.
        /// </summary>
        protected virtual FXR DZ(TAR R, int L)
        {
            Q.W();
            var groups = new FXR();
            var nodes = R.EA();

            while (nodes.Q)
            {
                var group = new TAR();
                group.K(nodes.IR);
                groups.K(group);
                nodes.P();
            }

            bool merged;

            do
            {
                merged = false;
                var cell = groups.WR;

                while (cell != null)
                {
                    var left = (TAR)cell.M;
                    cell = cell.U();

                    if (cell == null)
                    {
                        break;
                    }

                    var right = (TAR)cell.M;
                    if (YZ((VAR)left.LR, right.HA()))
                    {
                        var leftShift = QZ(left.QR(), L);
                        var rightShift = QZ(right.QR(), L);

                        if (leftShift >= rightShift)
                        {
                            merged = true;
                            left.G(right.QR());
                            var removed = cell;
                            groups.DR(removed);
                            // After a merge, the scan continues from the cell after the removed
                            // one, so the enlarged group is compared with its new right neighbour
                            // only in the next pass.
                            cell = cell.U();
                        }
                    }
                }
            } while (merged);

            Q.W();
            return groups;
        }

        protected virtual JCR ZZ
        {
            set { QR = value; }
        }

        /// <summary>
        /// Returns the weighted mean offset from R to the other end of each edge in L, using HZ
        /// weights. For example, offsets +10 with weight 1 and -4 with weight 2 give (10-8)/3 ≈
        /// 0.67.
        /// </summary>
        protected virtual double QZ(VAR R, PXR L)
        {
            var weightedSum = 0d;
            double weightSum = 0;
            L.XR();

            while (L.Q)
            {
                var edge = L.UR;
                var weight = HZ(edge);
                weightSum += weight;
                weightedSum += weight * (QR.PL(edge.H(R)) - QR.PL(R));
                L.P();
            }

            // A zero sum returns 0, which also covers an edge list that is empty and would
            // otherwise divide by zero.
            if (weightedSum != 0d)
            {
                return weightedSum / weightSum;
            }

            return 0d;
        }

        /// <summary>
        /// Reports whether L is R's right or left neighbour and the gap between them, as measured
        /// through VK and JK, is less than XQ plus the tolerance L.
        /// </summary>
        protected virtual bool YZ(VAR R, VAR L)
        {
            if ((VAR)JL.O(R) == L)
            {
                return VK(L) - JK(R) - EWR.L < XQ(R, false);
            }

            return (VAR)TL.O(R) == L &&
                   VK(R) - JK(L) - EWR.L < XQ(R, true);
        }

        /// <summary>
        /// Clamps a shift so R keeps its XQ spacing from the neighbour it moves toward. For
        /// example, a shift of -10 with JK(left)=20, VK(R)=26 and a spacing of 4 becomes max(-10,
        /// 20-26+4) = -2.
        /// </summary>
        protected virtual double PZ(VAR R, double L)
        {
            H.W();

            if (L != 0d)
            {
                if (L < 0d)
                {
                    var left = (VAR)TL.O(R);

                    if (left != null)
                    {
                        L = Math.Max(L, JK(left) - VK(R) + XQ(R, true));
                    }
                }
                else
                {
                    var right = (VAR)JL.O(R);

                    if (right != null)
                    {
                        L = Math.Min(L, VK(right) - JK(R) - XQ(R, false));
                    }
                }
            }

            H.W();
            return L;
        }

        /// <summary>
        /// Averages the per-node wanted shift over a group. Direction -1 uses ZR edges, 0 uses DR
        /// edges, and any other value uses QR edges.
        /// </summary>
        protected virtual double QZ(ZY R, int L)
        {
            P.W();
            var count = 0;
            var sum = 0d;
            R.XR();
            while (R.Q)
            {
                count++;
                var node = (VAR)R.AR;
                if (L == -1)
                {
                    sum += QZ(node, node.ZR());
                }
                else if (L == 0)
                {
                    sum += QZ(node, node.DR());
                }
                else
                {
                    sum += QZ(node, node.QR());
                }

                R.P();
            }

            P.W();
            return sum / count;
        }

        protected virtual void BZ(VAR R, double L)
        {
            // The grid rounding below adds half a spacing, divides, and passes the result through
            // DOL.R before scaling back up.
            var position = QR.PL(R) + L;

            if (snapToGrid)
            {
                if (WA.O(R) != null)
                {
                    position = DOL.R((position + dummyGridSpacing / 2d) / dummyGridSpacing) * dummyGridSpacing;
                }
                else
                {
                    position = DOL.R((position + nodeGridSpacing / 2d) / nodeGridSpacing) * nodeGridSpacing;
                }
            }

            QR.US(R, position, QR.BL(R));
        }

        protected virtual void BZ(ZY R, double L)
        {
            for (R.XR(); R.Q; R.P())
            {
                var node = (VAR)R.AR;
                BZ(node, L);
            }
        }

        /// <summary>
        /// Sums, over every node and each of its DR edges, the HZ weight times the distance between
        /// the edge's Q and P ends.
        /// </summary>
        protected virtual double EZ()
        {
            XR.W();
            var cost = 0d;
            var nodes = QR.CA();
            while (nodes.Q)
            {
                var edges = nodes.IR.DR();

                while (edges.Q)
                {
                    var edge = edges.UR;
                    cost += HZ(edge) * Math.Abs(QR.PL(edge.Q) - QR.PL(edge.P));
                    edges.P();
                }

                nodes.P();
            }

            XR.W();
            return cost;
        }

        protected virtual double HZ(OXR R)
        {
            if (WA.O(R.Q) != null)
            {
                return WA.O(R.P) != null ? dummyPairWeight * 1d : dummyWeight * 1d;
            }

            return WA.O(R.P) != null ? dummyWeight * 1d : 1d;
        }

        /// <summary>
        /// Gives the extreme position R may take on one side. On the left it is the left
        /// neighbour's JK plus the spacing plus YK(R); on the right it is the right neighbour's VK
        /// minus the spacing minus PK(R). MinValue and MaxValue mark a missing neighbour, and KZ
        /// tests for them.
        /// </summary>
        protected virtual double NZ(VAR R, bool L)
        {
            if (L)
            {
                var left = (VAR)TL.O(R);
                return left != null
                    ? JK(left) + XQ(R, true) + YK(R)
                    : double.MinValue;
            }

            var right = (VAR)JL.O(R);
            return right != null
                ? VK(right) - XQ(R, false) - PK(R)
                : double.MaxValue;
        }

        /// <summary>
        /// Required spacing between R and its neighbour on the given side. It is 0 with no
        /// neighbour, SK unless both nodes are mapped in WA, WK when the mapped objects share an
        /// endpoint, and UK otherwise.
        /// </summary>
        protected virtual double XQ(VAR R, bool L)
        {
            VAR neighbor;

            if (!L)
            {
                if (JL.O(R) == null)
                {
                    return 0d;
                }

                neighbor = (VAR)JL.O(R);
            }
            else
            {
                if (TL.O(R) == null)
                {
                    return 0d;
                }

                neighbor = (VAR)TL.O(R);
            }

            var edge = (OXR)WA.O(R);
            var neighborEdge = (OXR)WA.O(neighbor);

            if (edge == null || neighborEdge == null)
            {
                return SK;
            }

            if (edge.P == neighborEdge.Q || edge.P == neighborEdge.P)
            {
                return WK;
            }

            return UK;
        }

        /// <summary>
        /// Packs each layer from left to right, placing each node's centre half its width
        /// (QR.KL(node).I) after the previous node's right edge plus FK and the spacing.
        /// </summary>
        protected virtual void RQ(TAR[] R)
        {
            RR.W();
            IK(QR, R);

            for (var i = 0; i < R.Length; i++)
            {
                var position = 0d;
                VAR previous = null;

                for (var nodes = R[i].EA(); nodes.Q; nodes.P())
                {
                    var node = nodes.IR;

                    if (previous != null)
                    {
                        // The maps must be written before XQ is called below, because XQ reads TL
                        // to find the left neighbour.
                        JL.D(previous, node);
                        TL.D(node, previous);
                    }

                    previous = node;
                    // For example, with no left neighbour, FK 0 and a width of 20, the first node
                    // is centred at 10. The running position then moves to 20 plus DK before the
                    // next node.
                    position += QR.KL(node).I / 2d + FK(node) + XQ(node, true);

                    if (snapToGrid)
                    {
                        if (WA.O(node) != null)
                        {
                            position = DOL.R((position + dummyGridSpacing / 2d) / dummyGridSpacing) * dummyGridSpacing;
                        }
                        else
                        {
                            position = DOL.R((position + nodeGridSpacing / 2d) / nodeGridSpacing) * nodeGridSpacing;
                        }
                    }

                    QR.US(node, position, QR.BL(node));
                    position += QR.KL(node).I / 2d + DK(node);
                }
            }

            RR.W();
        }
    }
}
