/*
 * Places the nodes of a layered drawing and then moves them sideways to shorten edges. AK records
 * each node's slot in its layer array and then runs three passes in a fixed order.
 * AssignInitialCoordinates stacks the layers and centers each one against the widest.
 * ApplyBarycenterSweeps moves runs of nodes toward the mean x of the next layer. ApplyRelaxation
 * nudges single nodes toward the mean x of all their neighbors. The per-node arrays are indexed by
 * node.Z and shared by all passes. Every move is limited by the gap, less AA, to the layer
 * neighbor on the side the node heads toward.
 */
using A;
using D;

namespace A{
	public class NWR : NLR {
        
        internal const bool DebugOutput = false;
        
        /// <summary>
        /// Per node, the mean offset to its nodes in the layer just processed, written by
        /// ComputePredecessorShifts or ComputeSuccessorShifts and averaged per block.
        /// </summary>
        internal double[] desiredShift;
        
        /// <summary>
        /// Maps node.Z to the block that holds it; only meaningful for the layer being swept,
        /// between CreateBlocks and MoveBlocks.
        /// </summary>
        internal NWR.NodeBlock[] blockOfNode;
        
        /// <summary>
        /// Position of each node inside its layer array, filled by AK and used to find the left and
        /// right neighbors of a node.
        /// </summary>
        internal int[] indexInLayer;
        
        /// <summary>
        /// Per-node relaxation weight, kept within 0 to 100 by RelaxStep.
        /// </summary>
        internal int[] stepWeight;
        
        /// <summary>
        /// Shift applied to each node in the previous relaxation step; RelaxStep compares its sign
        /// with the new shift to detect a reversal.
        /// </summary>
        internal double[] previousShift;
        
        internal int averageWeight;
        
        internal int weightLimit;
        
        internal double weightFactor;
        
        /// <summary>
        /// One array per layer, in the order of layerLists, with nodes in their order within the
        /// layer.
        /// </summary>
        internal VAR[][] layers;
        
        /// <summary>
        /// Blocks of the layer being swept, rebuilt by CreateBlocks for every layer; merges remove
        /// entries from it.
        /// </summary>
        internal FXR blocks;
        
        /// <summary>
        /// Upper bound on the number of down-and-up sweep pairs.
        /// </summary>
        internal int barycenterIterations = 5;
        
        internal int relaxationIterations = 10;
        
        public NWR() {
        }
        
        protected override void AK(TAR[] layerLists, BXR layerData) {
            ZDL.U(this, "Polyline Drawer");
            // All per-node arrays are sized by QR.RA and indexed by node.Z, so every node's Z must
            // lie below QR.RA.
            this.layers = new VAR[layerLists.Length][];
            this.indexInLayer = new int[this.QR.RA];
            this.desiredShift = new double[this.QR.RA];
            this.blockOfNode = new NWR.NodeBlock[this.QR.RA];
            this.previousShift = new double[this.QR.RA];
            this.stepWeight = new int[this.QR.RA];
            for (int layer = 0; layer < layerLists.Length; layer++) {
                FXR list = layerLists[layer];
                VAR[] nodes = this.layers[layer] = new VAR[list.Count];
                int index = 0;
                for (ZY cursor = list.QR(); cursor.Q; cursor.P()) {
                    VAR node = (VAR)cursor.AR;
                    this.indexInLayer[node.Z] = index;
                    nodes[index] = node;
                    index++;
                }
            }
            // The order matters: both later passes read the coordinates set here and the
            // indexInLayer values filled above.
            this.AssignInitialCoordinates();
            this.ApplyBarycenterSweeps();
            this.ApplyRelaxation();
        }
        
        /// <summary>
        /// Computes each layer's width as the sum of the nodes' YR plus AA between neighbors, and
        /// its height as the largest PR. It then lays the layers out from y = 0 downward, each one
        /// centered against the widest.
        /// </summary>
        internal virtual void AssignInitialCoordinates() {
            double maxLayerWidth = 0;
            double[] layerWidths = new double[this.layers.Length];
            double[] layerHeights = new double[this.layers.Length];
            VAR[] nodes;
            for (int layer = 0; layer < this.layers.Length; layer++) {
                double width = 0;
                double height = 0;
                nodes = this.layers[layer];
                for (int i = 0; i < nodes.Length; i++) {
                    width += this.QR.LS(nodes[i]).YR;
                    height = System.Math.Max(height, this.QR.LS(nodes[i]).PR);
                }
                // n nodes need n - 1 gaps; an empty layer gets a width of -AA but places no node.
                width += (nodes.Length - 1) * this.AA;
                maxLayerWidth = System.Math.Max(maxLayerWidth, width);
                layerHeights[layer] = height;
                layerWidths[layer] = width;
            }
            double y = 0;
            for (int layer = 0; layer < this.layers.Length; layer++) {
                // Example: with layer widths 100 and 60, the second layer starts at x = 20, so
                // both share a center at 50.
                double x = (maxLayerWidth - layerWidths[layer]) / 2.0;
                nodes = this.layers[layer];
                for (int i = 0; i < nodes.Length; i++) {
                    VAR node = nodes[i];
                    // A node shorter than the tallest in its layer is centered vertically within
                    // the layer's height.
                    double nodeY = y + (layerHeights[layer] - this.QR.LS(node).PR) / 2.0;
                    this.QR.MS(node, new IP(x, nodeY));
                    x += this.QR.LS(node).YR + this.AA;
                }
                // Each layer takes the height of its tallest node, plus LA before the next layer.
                y += layerHeights[layer] + this.LA;
            }
        }
        
        /// <summary>
        /// Repeats a down sweep and then an up sweep while the imbalance keeps falling, up to
        /// barycenterIterations times. A pair of sweeps that fails to lower the imbalance still
        /// ends the loop, and its moves are kept.
        /// </summary>
        internal virtual void ApplyBarycenterSweeps() {
            double previous = double.MaxValue;
            double current = this.ComputeImbalance();
            if (current >= previous) {
                previous = current + 1;
            }
            int iteration = 0;
            while (iteration < this.barycenterIterations && current < previous) {
                previous = current;
                this.SweepDown();
                this.SweepUp();
                current = this.ComputeImbalance();
                iteration++;
            }
        }
        
        /// <summary>
        /// For each node, adds the signed x offsets of all predecessors and successors and sums the
        /// absolute values over all nodes. Offsets on opposite sides cancel. Example: a node at 10
        /// with predecessors at 4 and 20 and a successor at 10 scores |-6 + 10 + 0| = 4.
        /// </summary>
        internal virtual double ComputeImbalance() {
            double total = 0;
            for (IRR nodes = this.QR.CA(); nodes.Q; nodes.P()) {
                VAR node = nodes.IR;
                double x = this.QR.EL(node).U;
                double predecessorSum = 0;
                double successorSum = 0;
                for (IRR predecessors = node.PR(); predecessors.Q; predecessors.P()) {
                    predecessorSum += this.QR.EL(predecessors.IR).U - x;
                }
                for (IRR successors = node.BR(); successors.Q; successors.P()) {
                    successorSum += this.QR.EL(successors.IR).U - x;
                }
                total += System.Math.Abs(predecessorSum + successorSum);
            }
            return total;
        }
        
        /// <summary>
        /// Processes layers from the second one downward, keeping the first layer fixed. Each layer
        /// is pulled toward its predecessors, so it sees the positions the layer above has just
        /// received.
        /// </summary>
        internal virtual void SweepDown() {
            for (int layer = 1; layer < this.layers.Length; layer++) {
                VAR[] nodes = this.layers[layer];
                this.ComputePredecessorShifts(nodes);
                this.CreateBlocks(nodes);
                bool merged;
                // Merging repeats until a full pass merges nothing, because a merge changes a
                // block's average and can enable another merge.
                do {
                    merged = false;
                    for (ZY cursor = this.blocks.QR(); cursor.Q; cursor.P()) {
                        NWR.NodeBlock block = (NWR.NodeBlock)cursor.AR;
                        if (this.MergeWithRightNeighbor(block, nodes)) {
                            merged = true;
                        }
                    }
                } while (merged);
                this.MoveBlocks(nodes);
            }
        }
        
        /// <summary>
        /// Mirror of SweepDown: runs from the second-to-last layer up to the first and pulls each
        /// layer toward its successors; the last layer stays fixed.
        /// </summary>
        internal virtual void SweepUp() {
            for (int layer = this.layers.Length - 2; layer >= 0; layer--) {
                VAR[] nodes = this.layers[layer];
                this.ComputeSuccessorShifts(nodes);
                this.CreateBlocks(nodes);
                bool merged;
                do {
                    merged = false;
                    for (ZY cursor = this.blocks.QR(); cursor.Q; cursor.P()) {
                        NWR.NodeBlock block = (NWR.NodeBlock)cursor.AR;
                        if (this.MergeWithRightNeighbor(block, nodes)) {
                            merged = true;
                        }
                    }
                } while (merged);
                this.MoveBlocks(nodes);
            }
        }
        
        /// <summary>
        /// Moves each block by its average desired shift, limited by the gap, less AA, to the node
        /// just outside the block on that side. Blocks are handled in list order, so a block checks
        /// the positions its left neighbor has already taken.
        /// </summary>
        internal virtual void MoveBlocks(VAR[] layer) {
            for (ZY cursor = this.blocks.QR(); cursor.Q; cursor.P()) {
                NWR.NodeBlock block = (NWR.NodeBlock)cursor.AR;
                double wanted = block.AverageShift();
                double shift = wanted;
                if (wanted < 0) {
                    VAR first = (VAR)block.Nodes.H;
                    if (this.indexInLayer[first.Z] > 0) {
                        VAR left = layer[this.indexInLayer[first.Z] - 1];
                        // Example: wanted -15 with AA 10 and a left gap of 20 gives max(-15, -10)
                        // = -10, so the block stops AA away from its neighbor.
                        shift = System.Math.Max(wanted, -(this.Gap(left, first) - this.AA));
                    }
                }
                else {
                    VAR last = (VAR)block.Nodes.LR;
                    if (this.indexInLayer[last.Z] < layer.Length - 1) {
                        VAR right = layer[this.indexInLayer[last.Z] + 1];
                        shift = System.Math.Min(wanted, this.Gap(last, right) - this.AA);
                    }
                }
                block.Move(shift);
            }
        }
        
        /// <summary>
        /// Sets each node's desired shift to the mean of (predecessor x - node x), dividing by
        /// node.JR; a node with JR of 0 gets 0. Example: a node at 10 with predecessors at 4 and 20
        /// gets (-6 + 10) / 2 = 2.
        /// </summary>
        internal virtual void ComputePredecessorShifts(VAR[] layer) {
            for (int i = 0; i < layer.Length; i++) {
                VAR node = layer[i];
                if (node.JR == 0) {
                    this.desiredShift[node.Z] = 0;
                    continue;
                }
                double x = this.QR.EL(node).U;
                double sum = 0;
                for (IRR predecessors = node.PR(); predecessors.Q; predecessors.P()) {
                    sum += this.QR.EL(predecessors.IR).U - x;
                }
                this.desiredShift[node.Z] = sum / node.JR;
            }
        }
        
        /// <summary>
        /// Same rule as ComputePredecessorShifts, using successors and dividing by node.TR.
        /// </summary>
        internal virtual void ComputeSuccessorShifts(VAR[] layer) {
            for (int i = 0; i < layer.Length; i++) {
                VAR node = layer[i];
                if (node.TR == 0) {
                    this.desiredShift[node.Z] = 0;
                    continue;
                }
                double x = this.QR.EL(node).U;
                double sum = 0;
                for (IRR successors = node.BR(); successors.Q; successors.P()) {
                    sum += this.QR.EL(successors.IR).U - x;
                }
                this.desiredShift[node.Z] = sum / node.TR;
            }
        }
        
        /// <summary>
        /// Starts every node of the layer in its own block, in layer order, so blocks are
        /// contiguous runs from the start.
        /// </summary>
        internal virtual void CreateBlocks(VAR[] layer) {
            this.blocks = new FXR();
            for (int i = 0; i < layer.Length; i++) {
                VAR node = layer[i];
                NWR.NodeBlock block = new NWR.NodeBlock(this, node);
                this.blockOfNode[node.Z] = block;
                this.blocks.J(block);
            }
        }
        
        internal virtual bool MergeWithRightNeighbor(NWR.NodeBlock block, VAR[] layer) {
            // Because blocks are contiguous runs, the node after this block's last node is the
            // first node of the next block.
            VAR last = (VAR)block.Nodes.LR;
            bool merged = false;
            if (this.indexInLayer[last.Z] < layer.Length - 1) {
                VAR right = layer[this.indexInLayer[last.Z] + 1];
                NWR.NodeBlock rightBlock = this.blockOfNode[right.Z];
                // Joins only when the two blocks already sit no further apart than AA and the left block
                // wants to move at least as far right as the right block does. In that case moving
                // them apart independently would make them collide.
                if (this.Gap(last, right) <= this.AA && block.AverageShift() >= rightBlock.AverageShift()) {
                    merged = true;
                    for (ZY cursor = rightBlock.Nodes.QR(); cursor.Q; cursor.P()) {
                        VAR node = (VAR)cursor.AR;
                        // The right block's nodes are appended after this block's own nodes, so
                        // the layer order holds and H and LR stay the first and last nodes.
                        block.Nodes.J(node);
                        this.blockOfNode[node.Z] = block;
                    }
                    this.blocks.Remove(rightBlock);
                }
            }
            return merged;
        }
        
        /// <summary>
        /// Measures from the end of left (its XS U plus YR) to the start of right; the result is
        /// negative when the two overlap.
        /// </summary>
        internal virtual double Gap(VAR left, VAR right) {
            double leftEnd = (this.QR.XS(left).U 
                        + this.QR.LS(left).YR);
            double rightStart = this.QR.XS(right).U;
            return (rightStart - leftEnd);
        }
        
        private void Log(string message) {
            System.Console.Out.WriteLine(message);
        }
        
        /// <summary>
        /// Runs InitRelaxation once and then relaxationIterations steps, each of which visits every
        /// node.
        /// </summary>
        internal virtual void ApplyRelaxation() {
            this.InitRelaxation();
            for (int iteration = 0; iteration < this.relaxationIterations; iteration++) {
                this.RelaxStep();
            }
        }
        
        /// <summary>
        /// Resets each weight to 50 and each previous shift to 0, so the first step treats no shift
        /// as a reversal.
        /// </summary>
        internal virtual void InitRelaxation() {
            this.averageWeight = 50;
            this.weightLimit = 10;
            this.weightFactor = 0.5;
            for (int i = this.QR.RA - 1; i >= 0; i--) {
                this.stepWeight[i] = this.averageWeight;
                this.previousShift[i] = 0;
            }
        }
        
        /// <summary>
        /// Visits nodes layer by layer, from left to right, and moves each one in place. Later
        /// nodes therefore see the new positions of earlier ones when their gaps are checked.
        /// </summary>
        internal virtual void RelaxStep() {
            for (int layer = 0; layer < this.layers.Length; layer++) {
                VAR[] nodes = this.layers[layer];
                for (int i = 0; i < nodes.Length; i++) {
                    VAR node = nodes[i];
                    double wanted = this.NeighborShift(node);
                    double shift = wanted;
                    int oldWeight = this.stepWeight[node.Z];
                    int newWeight;
                    if (wanted < 0) {
                        if (this.indexInLayer[node.Z] > 0) {
                            VAR left = nodes[this.indexInLayer[node.Z] - 1];
                            shift = System.Math.Max(wanted, -(this.Gap(left, node) - this.AA));
                        }
                    }
                    else {
                        if (this.indexInLayer[node.Z] < nodes.Length - 1) {
                            VAR right = nodes[this.indexInLayer[node.Z] + 1];
                            shift = System.Math.Min(wanted, this.Gap(node, right) - this.AA);
                        }
                    }
                    // A zero shift or a change of direction scales the weight by 0.5, any other
                    // shift by 1.5, and the result is kept within 0 to 100. Example: 50 becomes 75
                    // and then 113 before being cut to 100; a reversal turns 50 into 25.
                    if (shift == 0 || shift * this.previousShift[node.Z] < 0) {
                        newWeight = DOL.R((1 - this.weightFactor) * oldWeight);
                    }
                    else {
                        newWeight = DOL.R((1 + this.weightFactor) * oldWeight);
                    }
                    if (newWeight < 0) {
                        newWeight = 0;
                    }
                    else if (newWeight > 100) {
                        newWeight = 100;
                    }
                    // Integer division: with a change of 25 and a QR.RA of 40, averageWeight is
                    // unchanged.
                    this.averageWeight += (newWeight - oldWeight) / this.QR.RA;
                    // The node takes the whole clamped shift; the weight does not scale it.
                    this.QR.MS(node, this.QR.XS(node).K(shift, 0));
                    this.previousShift[node.Z] = shift;
                    this.stepWeight[node.Z] = newWeight;
                }
            }
        }
        
        /// <summary>
        /// Returns the mean of (neighbor x - node x) over the nodes from node.YR(), divided by
        /// node.VR, or 0 when VR is 0.
        /// </summary>
        internal virtual double NeighborShift(VAR node) {
            double sum = 0;
            double x = this.QR.EL(node).U;
            if (node.VR > 0) {
                for (IRR neighbors = node.YR(); neighbors.Q; neighbors.P()) {
                    sum += this.QR.EL(neighbors.IR).U - x;
                }
                sum /= node.VR;
            }
            return sum;
        }
        
        /// <summary>
        /// A contiguous run of nodes from one layer that moves as a unit; owner gives it access to
        /// desiredShift and to QR.
        /// </summary>
        internal class NodeBlock {
            
            internal FXR Nodes;
            
            internal FXR AuxList1;
            
            internal FXR AuxList2;
            
            internal int AuxIndex1;
            
            internal int AuxIndex2;
            
            internal bool Flag;
            
            private readonly NWR owner;
            
            internal NodeBlock(NWR owner, VAR node) {
                this.owner = owner;
                this.Nodes = new FXR();
                this.Nodes.J(node);
            }
            
            /// <summary>
            /// Nodes.Count is at least 1, because the constructor adds one node and merging only
            /// adds more.
            /// </summary>
            internal virtual double AverageShift() {
                double sum = 0;
                for (ZY cursor = this.Nodes.QR(); cursor.Q; cursor.P()) {
                    sum += this.owner.desiredShift[((VAR)cursor.AR).Z];
                }
                sum /= this.Nodes.Count;
                return sum;
            }
            
            /// <summary>
            /// Applies the same shift to every node, so the spacing inside the block is unchanged.
            /// </summary>
            internal virtual void Move(double shift) {
                for (ZY cursor = this.Nodes.QR(); cursor.Q; cursor.P()) {
                    VAR node = (VAR)cursor.AR;
                    this.owner.QR.MS(node, this.owner.QR.XS(node).K(shift, 0));
                }
            }
        }
    }
}
