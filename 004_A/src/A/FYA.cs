/*
 * Computes a node sequence and an edge split for a graph, then uses both to give each node a
 * comparer over its edges and to pick a reference edge for the OEA it was given. VR drives the
 * run. ComputeNodeOrder ranks the nodes, optionally over several orderer rounds. The ALL
 * partitioner yields two edge sets from U and L and the hidden edges from S. AssignNeighborEdges
 * and ComputeEdgeOrder then build each node's edge sequence with the nested comparers. The O, JR
 * and TR results throw until VR has run.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
   internal class FYA : TYA {
      /// <summary>
      /// The three comparers are built once and reused for every node; ComputeEdgeOrder calls
      /// SetOrder, SetNode and SetList on them before each use, so they carry state between calls.
      /// </summary>
      protected FYA.IndexComparer indexComparer;
      protected FYA.AscendingEdgeComparer ascendingComparer;
      protected FYA.DescendingEdgeComparer descendingComparer;
      /// <summary>
      /// planarInfo and graph are replaced on each VR call, with graph taken from planarInfo.O();
      /// the later steps read these fields rather than parameters.
      /// </summary>
      protected OEA planarInfo;
      protected zaldaNia.jalsaTro.Algorithms.Graph graph;
      /// <summary>
      /// executed is set only inside VR and never reset, so after a first run the accessors return
      /// whatever the latest run left.
      /// </summary>
      protected bool executed;
      protected IPA orderer;
      /// <summary>
      /// Weights handed to the ALL partitioner; the default UnitEdgeWeights gives every key the
      /// weight 1.
      /// </summary>
      protected NXR edgeWeights;
      /// <summary>
      /// VR clears this, ComputeEdgeOrder may set it at startNode, and otherwise VR falls back to
      /// graph.VA.
      /// </summary>
      protected OXR referenceEdge;
      protected VAR startNode;
      /// <summary>
      /// Holds partitioner.S() from the latest partitioning, or an empty YXR when VR takes one of
      /// its short branches.
      /// </summary>
      protected YXR hiddenEdges;
      protected VAR firstNode;
      protected VAR lastNode;
      private bool iterative;
      /// <summary>
      /// Bound on orderer rounds in iterative mode; it must be at least 1 there, because otherwise
      /// ComputeNodeOrder never assigns best before reading it.
      /// </summary>
      private int maxIterations = 50;

      public FYA() {
         referenceEdge = null;
         startNode = null;
         firstNode = null;
         lastNode = null;
         executed = false;
         ascendingComparer = new FYA.AscendingEdgeComparer();
         descendingComparer = new FYA.DescendingEdgeComparer();
         indexComparer = new FYA.IndexComparer();
         orderer = new IPA();
         edgeWeights = new FYA.UnitEdgeWeights();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool S() {
         return iterative;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void S(bool value) {
         iterative = value;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int U() {
         return maxIterations;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void R(int value) {
         maxIterations = value;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual YXR O() {
         if (executed) {
            return hiddenEdges;
         }
         else {
            throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
         }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual VAR JR() {
         if (executed) {
            return firstNode;
         }
         else {
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
         }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual VAR TR() {
         if (executed) {
            return lastNode;
         }
         else {
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
         }
      }

      /// <summary>
      /// The steps run in a fixed order. ComputeNodeOrder must fill order before the final
      /// partitioner.R call, and both neighbour maps and both edge sets must exist before
      /// ComputeEdgeOrder. The maps taken from graph.XL() are handed back through graph.AL once
      /// they are used.
      /// </summary>
      public virtual void VR(OEA info) {
         planarInfo = info;
         graph = info.O();
         referenceEdge = null;
         // With graph.RA at zero, or LA at zero, only an empty hiddenEdges is stored; no order is
         // computed, info is left untouched and GR is not called.
         if (graph.RA != 0) {
            if (graph.LA == 0) {
               hiddenEdges = new YXR();
               executed = true;
               return;
            }
            orderer.T(graph);
            orderer.R(iterative);
            // order is indexed by each node's Z value and ends up holding 1-based ranks.
            int[] order = new int[(int)graph.XA];
            ALL partitioner = new ALL(graph, edgeWeights);
            TAR nodeOrder = this.ComputeNodeOrder(order, partitioner);
            // The partitioner runs again on the chosen order, so its sets match that order even
            // when the last iterative round was not the best one.
            partitioner.R(nodeOrder, order);
            this.hiddenEdges = partitioner.S();
            KRR predecessorEdges = graph.XL();
            KRR successorEdges = graph.XL();
            this.AssignNeighborEdges(predecessorEdges, successorEdges, nodeOrder);
            YXR firstSet = new YXR(partitioner.U().YR());
            YXR secondSet = new YXR(partitioner.L().YR());
            this.ComputeEdgeOrder(firstSet, secondSet, predecessorEdges, successorEdges, order);
            graph.AL(predecessorEdges);
            graph.AL(successorEdges);
            info.D();
            // If no edge was taken at startNode, graph.VA becomes the reference edge, which is
            // passed to info.U through info.P.
            if (this.referenceEdge == null) {
               this.referenceEdge = graph.VA;
            }
            info.U(info.P(referenceEdge));
            executed = true;
            // GR runs after executed is set, so an override can already read O, JR and TR.
            GR();
         } else {
            hiddenEdges = new YXR();
            executed = true;
         }
      }

      protected virtual TAR ComputeNodeOrder(int[] order, ALL partitioner) {
         TAR current = new TAR();
         TAR best = null;
         // Single pass: the orderer fills current once and that sequence is used as it is.
         if (!iterative) {
            orderer.O(current);
            best = current;
         } else {
            int fewestHidden = int.MaxValue;
            // The loop stops after maxIterations rounds or as soon as a round hides no edge. A
            // copy of current goes into best only when a round hides strictly fewer edges than
            // every earlier round, so ties keep the earlier order. Example: hidden counts 4, 2, 2,
            // 0 keep rounds one, two and four, then stop.
            for (int iteration = 0; iteration < maxIterations && fewestHidden > 0; iteration++) {
               orderer.O(current);
               int index = 1;
               for (IRR nodes = current.EA(); nodes.Q; nodes.P()) {
                  order[nodes.IR.Z] = index++;
               }
               partitioner.R(current, order);
               hiddenEdges = partitioner.S();
               if (fewestHidden > hiddenEdges.Count) {
                  fewestHidden = hiddenEdges.Count;
                  best = new TAR();
                  for (IRR nodes = current.EA(); nodes.Q; nodes.P()) {
                     best.J(nodes.IR);
                  }
               }
               // Every edge hidden in this round goes to graph.ER before the next orderer.O call.
               for (PXR edges = hiddenEdges.ZA(); edges.Q; edges.P()) {
                  graph.ER(edges.UR);
               }
            }
            // From here on current is best, so the returned sequence and firstNode, lastNode and
            // startNode all come from the chosen order.
            current = best;
         }
         // Ranks are rewritten from best, because order may still hold a later round's numbering;
         // a best sequence a, b, c gives order[a.Z]=1, order[b.Z]=2 and order[c.Z]=3.
         int rank = 1;
         for (IRR nodes = best.EA(); nodes.Q; nodes.P()) {
            order[nodes.IR.Z] = rank++;
         }
         // firstNode is read after cursor.XR and lastNode after cursor.RR on the same cursor.
         IRR cursor = current.EA();
         cursor.XR();
         firstNode = cursor.IR;
         cursor.RR();
         lastNode = cursor.IR;
         // startNode becomes the first node in the sequence whose VR is nonzero; if none qualifies
         // it keeps its earlier value.
         for (cursor = current.EA(); cursor.Q; cursor.P()) {
            VAR node = cursor.IR;
            if (node.VR != 0) {
               startNode = node;
               break;
            }
         }
         return current;
      }

      /// <summary>
      /// Both maps first get null for every node, so nodes without a match read back as null in
      /// ComputeEdgeOrder. Each edge's other end, edge.H(node), is tested against the node of
      /// nodeOrder.VR(cell) and then against that of nodeOrder.IR(cell). The first match goes to
      /// predecessorEdges, otherwise the second goes to successorEdges. nodeOrder.H skips the first
      /// test and nodeOrder.LR skips the second. When several edges match, the last one seen stays.
      /// </summary>
      protected virtual void AssignNeighborEdges(KRR predecessorEdges, KRR successorEdges, TAR nodeOrder) {
         for (IRR nodes = nodeOrder.EA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            predecessorEdges.D(node, null);
            successorEdges.D(node, null);
         }
         for (IRR nodes = nodeOrder.EA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            GRR cell = nodeOrder.ER(node);
            for (PXR edges = node.DR(); edges.Q; edges.P()) {
               OXR edge = edges.UR;
               if (node != (VAR)nodeOrder.H && edge.H(node) == (VAR)nodeOrder.VR(cell).M) {
                  predecessorEdges.D(node, edge);
               } else if (node != (VAR)nodeOrder.LR && edge.H(node) == (VAR)nodeOrder.IR(cell).M) {
                  successorEdges.D(node, edge);
               }
            }
         }
      }

      /// <summary>
      /// Each edge is appended to the lists of both ends, edge.Q and edge.P, and a list is created
      /// with a node's first edge. A node with no edge in the set gets no list written. An edge
      /// whose Q equals its P lands in that node's list twice.
      /// </summary>
      protected virtual void GroupEdgesByNode(YXR edges, KRR edgeLists) {
         for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
            OXR edge = cursor.UR;
            VAR source = edge.Q;
            VAR target = edge.P;
            if (edgeLists.O(source) != null) {
               ((YXR)edgeLists.O(source)).K(edge);
            } else {
               YXR sourceEdges = new YXR();
               sourceEdges.K(edge);
               edgeLists.D(source, sourceEdges);
            }
            if (edgeLists.O(target) != null) {
               ((YXR)edgeLists.O(target)).K(edge);
            } else {
               YXR targetEdges = new YXR();
               targetEdges.K(edge);
               edgeLists.D(target, targetEdges);
            }
         }
      }

      /// <summary>
      /// For every node edgeOrder is built in four parts: the predecessor edge, the first-set
      /// edges, the successor edge, then the second-set edges. An edge whose Q is not the node is
      /// replaced by planarInfo.Z(edge) before it is added. CreateReverseEdges runs before any of
      /// these lookups.
      /// </summary>
      protected virtual void ComputeEdgeOrder(YXR firstSet, YXR secondSet, KRR predecessorEdges, KRR successorEdges, int[] order) {
         KRR firstSetEdges = graph.XL();
         KRR secondSetEdges = graph.XL();
         this.GroupEdgesByNode(firstSet, firstSetEdges);
         this.GroupEdgesByNode(secondSet, secondSetEdges);
         CreateReverseEdges();
         // Both comparers share one order array, and SetNode is updated for each node before that
         // node's sort.
         ascendingComparer.SetOrder(order);
         descendingComparer.SetOrder(order);
         for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            YXR edgeOrder = new YXR();
            YXR firstEdges = (YXR)firstSetEdges.O(node);
            if (firstEdges != null) {
               ascendingComparer.SetNode(node);
               firstEdges.XA(ascendingComparer);
            }
            YXR secondEdges = (YXR)secondSetEdges.O(node);
            if (secondEdges != null) {
               descendingComparer.SetNode(node);
               secondEdges.XA(descendingComparer);
            }
            OXR edge = (OXR)predecessorEdges.O(node);
            if (edge != null) {
               // The predecessor edge never sets referenceEdge; it comes from edgeOrder.LR only
               // when a first-set, successor or second-set edge is appended at startNode while
               // referenceEdge is still null.
               edgeOrder.K(edge.Q == node ? edge : planarInfo.Z(edge));
            }
            if (firstEdges != null) {
               for (PXR edges = firstEdges.ZA(); edges.Q; edges.P()) {
                  edge = edges.UR;
                  edgeOrder.K(edge.Q == node ? edge : planarInfo.Z(edge));
                  if (node == startNode && referenceEdge == null) {
                     referenceEdge = (OXR)edgeOrder.LR;
                  }
               }
            }
            edge = (OXR)successorEdges.O(node);
            if (edge != null) {
               edgeOrder.K(edge.Q == node ? edge : planarInfo.Z(edge));
               if (node == startNode && referenceEdge == null) {
                  referenceEdge = (OXR)edgeOrder.LR;
               }
            }
            if (secondEdges != null) {
               for (PXR edges = secondEdges.ZA(); edges.Q; edges.P()) {
                  edge = edges.UR;
                  edgeOrder.K(edge.Q == node ? edge : planarInfo.Z(edge));
                  if (node == startNode && referenceEdge == null) {
                     referenceEdge = (OXR)edgeOrder.LR;
                  }
               }
            }
            // node.RA receives a comparer that ranks edges by MWR.J of their IndexOf positions in
            // edgeOrder.
            indexComparer.SetList(edgeOrder);
            node.RA(indexComparer);
         }
         graph.AL(firstSetEdges);
         graph.AL(secondSetEdges);
      }

      /// <summary>
      /// The loop runs over a copied YXR of graph.GA(), so it visits exactly the edges present
      /// before any planarInfo.G call.
      /// </summary>
      protected virtual void CreateReverseEdges() {
         YXR edges = new YXR(graph.GA());
         for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
            planarInfo.G(cursor.UR);
         }
      }

      public virtual void GR() {
      }

      /// <summary>
      /// Logs each node with its rank through ZDL.U, always passing 0 as the first argument.
      /// </summary>
      protected virtual void PrintNodeOrder(int[] order) {
         ZDL.U(0, "VERTEX ORDER");
         for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            ZDL.U(0, string.Concat(new object[] { "Node: ", node, " index: ", order[node.Z] }));
         }
      }

      protected virtual void PrintEdgePartition(DXR firstSet, DXR secondSet) {
         ZDL.U(0, "EDGE PARTITION RESULT");
         ZDL.U(0, "SET ONE");
         for (int i = 0; i < firstSet.Count; i++) {
            ZDL.U(0, string.Concat((object)" edge: ", firstSet.UA(i)));
         }
         ZDL.U(0, "SET TWO");
         for (int i = 0; i < secondSet.Count; i++) {
            ZDL.U(0, string.Concat((object)" edge: ", secondSet.UA(i)));
         }
         ZDL.U(0, "HIDDEN EDGES");
         for (PXR edges = hiddenEdges.ZA(); edges.Q; edges.P()) {
            ZDL.U(0, string.Concat((object)" edge: ", (object)edges.UR));
         }
      }

      /// <summary>
      /// Each node gets T(20, 20) and J(rank*40, 0). Each edge gets I(order[Q]*40 + span*20 + 10,
      /// ±span*20), where span is the rank of P minus the rank of Q; the sign is minus for the
      /// first set and plus for the second. Example: Q rank 2 and P rank 5 give span 3 and (150,
      /// -60) or (150, 60).
      /// </summary>
      protected virtual void CreateDebugLayout(YXR firstSet, YXR secondSet, int[] order) {
         WGR layout = new WGR();
         for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            TGR nodeLayout = new TGR();
            nodeLayout.T(20d, 20d);
            double x = order[node.Z] * 40;
            nodeLayout.J(x, 0d);
            layout.OU(node, nodeLayout);
         }
         for (PXR edges = firstSet.ZA(); edges.Q; edges.P()) {
            UGR edgeLayout = new UGR();
            int span = order[edges.UR.P.Z] - order[edges.UR.Q.Z];
            edgeLayout.I(order[edges.UR.Q.Z] * 40 + span * 20 + 10, -span * 20);
            layout.KU(edges.UR, edgeLayout);
         }
         for (PXR edges = secondSet.ZA(); edges.Q; edges.P()) {
            UGR edgeLayout = new UGR();
            int span = order[edges.UR.P.Z] - order[edges.UR.Q.Z];
            edgeLayout.I(order[edges.UR.Q.Z] * 40 + span * 20 + 10, span * 20);
            layout.KU(edges.UR, edgeLayout);
         }
      }

      /// <summary>
      /// For each node logs its successor and predecessor entries, then its first-set edges as MIS1
      /// lines and second-set edges as MIS2 lines; a node without a list prints no such lines.
      /// </summary>
      protected virtual void PrintIncidentEdges(KRR firstSetEdges, KRR secondSetEdges, NXR predecessorEdges, NXR successorEdges) {
         ZDL.U(0, "INCIDENT EDGES");
         for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
            VAR node = nodes.IR;
            ZDL.U(0, string.Concat(new object[] { " Node: ", node, " ->: ", (OXR)successorEdges.O(node) }));
            ZDL.U(0, string.Concat(new object[] { " Node: ", node, " <-: ", (OXR)predecessorEdges.O(node) }));
            YXR edgeList = (YXR)firstSetEdges.O(node);
            if (edgeList != null) {
               for (PXR edges = edgeList.ZA(); edges.Q; edges.P()) {
                  ZDL.U(0, string.Concat(new object[] { "  MIS1: Node: ", node, " Edge: ", edges.UR }));
               }
            }
            edgeList = (YXR)secondSetEdges.O(node);
            if (edgeList != null) {
               for (PXR edges = edgeList.ZA(); edges.Q; edges.P()) {
                  ZDL.U(0, string.Concat(new object[] { "  MIS2: Node: ", node, " Edge: ", edges.UR }));
               }
            }
         }
      }

     private sealed class UnitEdgeWeights : YAR {
        public UnitEdgeWeights() :
              base() {
        }

        /// <summary>
        /// Returns 1 for any key, so every edge has equal weight.
        /// </summary>
        public override int F(object key) {
           return 1;
        }
     }

     public class AscendingEdgeComparer : System.Collections.IComparer {
        internal VAR node;
        internal int[] order;
        public AscendingEdgeComparer() :
              base() {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetOrder(int[] value) {
           order = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetNode(VAR value) {
           node = value;
        }

        /// <summary>
        /// SetOrder and SetNode must be called first. Ranks are those of edge.H(node). When both
        /// ranks lie on the same side of the node's own rank, the higher one sorts first; across
        /// sides, or when one equals the node's rank, the lower one does. Example: node rank 5 with
        /// neighbours at 2, 3, 7 and 9 sorts to 3, 2, 9, 7.
        /// </summary>
        public virtual int Compare(object e1, object e2) {
           OXR first = (OXR) e1;
           OXR second = (OXR) e2;
           int reference = order[node.Z];
           int firstIndex = order[first.H(node).Z];
           int secondIndex = order[second.H(node).Z];
           if ((firstIndex > reference && secondIndex > reference) || (firstIndex < reference && secondIndex < reference)) {
              if (firstIndex < secondIndex) return 1;
              if (firstIndex > secondIndex) return -1;
              return 0;
           }
           if (firstIndex > secondIndex) return 1;
           if (firstIndex < secondIndex) return -1;
           return 0;
        }
     }

     public class DescendingEdgeComparer : System.Collections.IComparer {
        internal VAR node;
        internal int[] order;
        public DescendingEdgeComparer() :
              base() {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetNode(VAR value) {
           node = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetOrder(int[] value) {
           order = value;
        }

        /// <summary>
        /// Every result is the negation of AscendingEdgeComparer's. Example: node rank 5 with
        /// neighbours at 2, 3, 7 and 9 sorts to 7, 9, 2, 3, the reverse of the ascending result.
        /// </summary>
        public virtual int Compare(object e1, object e2) {
           OXR first = (OXR) e1;
           OXR second = (OXR) e2;
           int reference = order[node.Z];
           int firstIndex = order[first.H(node).Z];
           int secondIndex = order[second.H(node).Z];
           if ((firstIndex > reference && secondIndex > reference) || (firstIndex < reference && secondIndex < reference)) {
              if (firstIndex < secondIndex) return -1;
              if (firstIndex > secondIndex) return 1;
              return 0;
           }
           if (firstIndex > secondIndex) return -1;
           if (firstIndex < secondIndex) return 1;
           return 0;
        }
     }

     public class IndexComparer : System.Collections.IComparer {
        internal YXR list;
        public IndexComparer() :
              base() {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetList(YXR value) {
           list = value;
        }

        /// <summary>
        /// Both arguments are looked up by IndexOf in the list given through SetList, which must be
        /// set first.
        /// </summary>
        public virtual int Compare(object e1, object e2) {
           return MWR.J(list.IndexOf(e1), list.IndexOf(e2));
        }
     }
   }
}
