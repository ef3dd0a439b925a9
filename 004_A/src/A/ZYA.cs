/*
 * Prepares an input graph and runs FYA's processing on it. FR first drops edges flagged by XR and
 * repeated edges to the same neighbour, then swaps in a VPA orderer and runs VR. Afterwards every
 * edge with info.H set is reported to the EYA data along with its info.Z partner. removedEdges
 * collects the dropped edges plus VR's hidden edges and is exposed through DR.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
   internal class ZYA : FYA, DYA {
      /// <summary>
      /// Cleared at the start of each FR call, so it holds only the latest run's edges.
      /// </summary>
      private YXR removedEdges;
      private zaldaNia.jalsaTro.Algorithms.Graph inputGraph;

      public ZYA() {
         removedEdges = new YXR();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual YXR DR() {
         return removedEdges;
      }

      public virtual void FR(EYA data) {
         inputGraph = data.U();
         OEA info = new OEA(inputGraph);
         removedEdges.Clear();
         RemoveSelfLoops();
         this.RemoveMultiEdges();
         // This replaces the orderer built by FYA's constructor with one made from data.U() and
         // data.W().
         orderer = new VPA(data.U(), data.W());
         VR(info);
         for (PXR edges = inputGraph.GA(); edges.Q; edges.P()) {
            OXR edge = edges.UR;
            if (info.H(edge)) {
               data.S(edge, true);
               ((RPA)info).R(edge, false);
               OXR reverse = info.Z(edge);
               data.L(edge, reverse);
            }
         }
         removedEdges.G((DRA)O());
         info.WR();
      }

      private void RemoveSelfLoops() {
         for (PXR edges = inputGraph.GA(); edges.Q; edges.P()) {
            if (edges.UR.XR) {
               removedEdges.RR(edges.UR);
               inputGraph.BR(edges.UR);
            }
         }
      }

      /// <summary>
      /// For each node the map keeps the first edge to each neighbour, and a later edge to the same
      /// neighbour goes to removedEdges. The existing != edge test keeps an edge that appears twice
      /// at one node. The entries are reset to null afterwards, so one map serves every node.
      /// </summary>
      private void RemoveMultiEdges() {
         KRR edgeToNeighbor = inputGraph.XL();
         for (IRR nodes = inputGraph.CA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            for (PXR edges = node.DR(); edges.Q; edges.P()) {
               OXR edge = edges.UR;
               VAR neighbor = edge.H(node);
               OXR existing = (OXR)edgeToNeighbor.O(neighbor);
               if (existing != edge) {
                  if (existing != null) {
                     removedEdges.RR(edge);
                     inputGraph.BR(edge);
                  } else {
                     edgeToNeighbor.D(neighbor, edge);
                  }
               }
            }
            for (PXR edges = node.DR(); edges.Q; edges.P()) {
               edgeToNeighbor.D(edges.UR.H(node), null);
            }
         }
         inputGraph.AL(edgeToNeighbor);
      }
   }
}
