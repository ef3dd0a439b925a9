/*
 * Lays out the edge end points along each node's width. The first R overload numbers every node by
 * its slot in its layer and passes each node's edge lists two comparers, one keyed on each end of
 * an edge. It then spreads the end points in the order the lists hold. The second R overload
 * copies each node's edges into a buffer, orders them with comparers supplied by the caller and
 * spreads them the same way. Nodes for which nodeData.O returns a non-null value are skipped.
 */
using A;
using D;

namespace A{
	public class RMR {
        
        public RMR() {
        }
        
        /// <summary>
        /// positions holds each node's index within its own layer; nodes in different layers can
        /// share an index.
        /// </summary>
        public static void R(JCR graph, TAR[] layerLists, BXR nodeData) {
            int[] positions = new int[graph.RA];
            for (int layer = 0; layer < layerLists.Length; layer++) {
                int position = 0;
                for (IRR nodes = layerLists[layer].EA(); nodes.Q; nodes.P()) {
                    positions[nodes.IR.Z] = position;
                    position++;
                }
            }
            System.Collections.IComparer firstEndComparer = new RMR.EdgeEndComparer(positions, true);
            System.Collections.IComparer secondEndComparer = new RMR.EdgeEndComparer(positions, false);
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
                // RA receives the comparer keyed on the P end and XA the one keyed on the Q end;
                // DistributePorts then uses the lists in the order they hold.
                nodes.IR.RA(secondEndComparer);
                nodes.IR.XA(firstEndComparer);
            }
            RMR.DistributePorts(graph, nodeData);
        }
        
        /// <summary>
        /// Divides the node's RS width into equal slots, one per edge, and puts each end point at
        /// the middle of its slot. Example: width 30 with 3 edges gives a step of 10 and points at
        /// HL + 5, HL + 15 and HL + 25.
        /// </summary>
        private static void DistributePorts(JCR graph, BXR nodeData) {
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
                VAR node = nodes.IR;
                double width = graph.RS(node);
                double step;
                double x;
                if (node.TR > 0 && nodeData.O(node) == null) {
                    step = width / node.TR;
                    x = graph.HL(node) + step / 2;
                    for (PXR edges = node.QR(); edges.Q; edges.P()) {
                        OXR edge = edges.UR;
                        // Ends on the QR() edges get a y of NL + AS, while ends on the ZR() edges
                        // below get NL itself.
                        graph.BS(edge, new IP(x, graph.NL(node) + graph.AS(node)));
                        x += step;
                    }
                }
                if (node.JR > 0 && nodeData.O(node) == null) {
                    step = width / node.JR;
                    x = graph.HL(node) + step / 2;
                    for (PXR edges = node.ZR(); edges.Q; edges.P()) {
                        OXR edge = edges.UR;
                        graph.ES(edge, new IP(x, graph.NL(node)));
                        x += step;
                    }
                }
            }
        }
        
        public static void R(JCR graph, BXR nodeData, System.Collections.IComparer inEdgeOrder, System.Collections.IComparer outEdgeOrder) {
            // The buffer holds graph.LA entries and is reused for every node; only the first
            // outCount or inCount slots are sorted and read.
            OXR[] edgeBuffer = new OXR[graph.LA];
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
                VAR node = nodes.IR;
                double width = graph.RS(node);
                double step;
                double x;
                if (node.TR > 0 && nodeData.O(node) == null) {
                    step = width / node.TR;
                    x = graph.HL(node) + step / 2;
                    int outCount = 0;
                    for (PXR edges = node.QR(); edges.Q; edges.P()) {
                        edgeBuffer[outCount] = edges.UR;
                        outCount++;
                    }
                    // MWR.T orders just the filled range with the caller's comparer, so the
                    // left-to-right order of the ends follows outEdgeOrder, and inEdgeOrder below.
                    MWR.T(edgeBuffer, 0, outCount, outEdgeOrder);
                    for (int i = 0; i < outCount; i++) {
                        graph.BS(edgeBuffer[i], new IP(x, graph.NL(node) + graph.AS(node)));
                        x += step;
                    }
                }
                if (node.JR > 0 && nodeData.O(node) == null) {
                    step = width / node.JR;
                    x = graph.HL(node) + step / 2;
                    int inCount = 0;
                    for (PXR edges = node.ZR(); edges.Q; edges.P()) {
                        edgeBuffer[inCount] = edges.UR;
                        inCount++;
                    }
                    MWR.T(edgeBuffer, 0, inCount, inEdgeOrder);
                    for (int i = 0; i < inCount; i++) {
                        graph.ES(edgeBuffer[i], new IP(x, graph.NL(node)));
                        x += step;
                    }
                }
            }
        }
        /// <summary>
        /// Compares two edges by the layer index of their Q end node when compareByFirstEnd is
        /// true, otherwise by that of their P end node.
        /// </summary>
        internal class EdgeEndComparer : System.Collections.IComparer {
            
            internal bool compareByFirstEnd;
            
            internal int[] positions;
            
            internal EdgeEndComparer(int[] positions, bool compareByFirstEnd) {
                this.positions = positions;
                this.compareByFirstEnd = compareByFirstEnd;
            }
            
            public virtual int Compare(object o1, object o2) {
                if (this.compareByFirstEnd) {
                    int first = this.positions[((OXR)(o1)).Q.Z];
                    int second = this.positions[((OXR)(o2)).Q.Z];
                    return MWR.J(first, second);
                }
                else {
                    int first = this.positions[((OXR)(o1)).P.Z];
                    int second = this.positions[((OXR)(o2)).P.Z];
                    return MWR.J(first, second);
                }
            }
        }
    }
}
