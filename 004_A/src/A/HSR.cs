/*
 * Assigns layer numbers to a graph's nodes while honouring per-node layer constraints (above,
 * below, same layer, top, bottom) that the factory from PTR stores in a memento registered under
 * NA. AC builds a separate constraint graph in which each node, or each merged same-layer, top or
 * bottom group, is one node and each constraint is an edge with a minimum length and a weight. It
 * gets a preliminary layering from the core layerer, turns original edges into weighted edge nodes
 * and solves each component with BAR.R, then maps layers back, compacts them with VUR.MG and
 * reverses edges that point upward. The private helpers share state through fields and must run in
 * AC's order.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A {

  public class HSR : USR,ISR {

    /// <summary>
    /// Core layerer used for the preliminary layering of the constraint graph in ClassifyEdges, and
    /// for every component on the unconstrained path.
    /// </summary>
    public virtual USR SG {
      get {
        return coreLayerer;
      }
      set {
        this.coreLayerer = value;
      }
    }

    /// <summary>
    /// When true, AC keeps the first AssignLayers result and skips RefineConstraintGraph and its
    /// second layering pass.
    /// </summary>
    public virtual bool UG {
      get {
        return skipRefinement;
      }
      set {
        skipRefinement = value;
      }
    }

    /// <summary>
    /// Returns the layer count from the last AssignLayers call, or on the unconstrained path the
    /// largest core-layerer result over the components. nodesById maps each node's id, or the node
    /// itself when no ODR.R provider exists, so that constraint references can be resolved to
    /// nodes.
    /// </summary>
    public virtual int AC(JCR graph, KRR layers, YXR reversedEdges) {
      constraintGraph = new TCR();
      // The provider under NA yields the memento itself when queried with NA; without it
      // constraintMemento stays null and BuildConstraintGraph only creates one constraint node per
      // input node.
      BXR mementoProvider = graph.IR(NA);
      if (mementoProvider != null) {
        constraintMemento = (BXR)mementoProvider.O(NA);
      } else {
        constraintMemento = null;
      }

      BXR nodeIds = graph.IR(ODR.R);
      nodesById = new OOL();
      edgeWeightProvider = graph.IR(XL);
      // constraintNodes maps each input node to its constraint node; originalNodes maps each
      // constraint node to the list of input nodes it stands for.
      constraintNodes = graph.XL();
      originalNodes = constraintGraph.XL();
      // strongWeight restarts at zero, then grows by one per Above or Below constraint and by
      // graph.AA plus 10 in InsertEdgeNodes.
      strongWeight = 0;
      if (nodeIds != null) {
        for (IRR cursor = graph.CA(); cursor.Q; cursor.P()) {
          VAR node = cursor.IR;
          object id = nodeIds.O(node);
          nodesById.G(id, node);
        }
      } else {
        for (IRR cursor = graph.CA(); cursor.Q; cursor.P()) {
          VAR node = cursor.IR;
          nodesById.G(node, node);
        }
      }
      BuildConstraintGraph(graph);

      // The constrained path runs when noConstraints has been cleared by reading a constraint
      // list, or when an edge weight provider exists; WG runs first, so circular constraints raise
      // before any layering.
      if (!noConstraints || edgeWeightProvider != null) {
        WG();
        ClassifyEdges((Graph)graph);
        InsertEdgeNodes(graph);
        int result = AssignLayers(graph, layers);
        // Refinement turns the layer distances of the first pass into minimum lengths and orders
        // same-layer edge ends, so a second AssignLayers is needed to apply them.
        if (!skipRefinement) {
          RefineConstraintGraph(graph, layers);
          result = AssignLayers(graph, layers);
        }
        CollectReversedEdges(graph, layers, reversedEdges);
        // constraintNodes is a node map on the input graph and is disposed on both paths;
        // nodesById is cleared so that the next call starts empty.
        graph.AL(constraintNodes);
        nodesById.Z();
        return result;
      }

      graph.AL(constraintNodes);
      return LayerWithoutConstraints(graph, layers, reversedEdges);
    }

    /// <summary>
    /// Replaces every edge node with a direct edge between its two constraint nodes, whose minimum
    /// length keeps the layer distance reached by the first AssignLayers.
    /// </summary>
    private void RefineConstraintGraph(JCR graph, KRR layers) {
      TAR sameLayerNodes = new TAR();
      OOL firstEnds = new OOL();
      OOL secondEnds = new OOL();
      // The two neighbours created by InsertEdgeNode are recorded first, because removing the edge
      // nodes in the next loop also drops those edges.
      for (IRR cursor = edgeNodes.EA(); cursor.Q; cursor.P()) {
        VAR edgeNode = cursor.IR;
        IRR neighbors = edgeNode.YR();
        VAR first = neighbors.IR;
        neighbors.P();
        VAR second = neighbors.IR;
        firstEnds.G(edgeNode, first);
        secondEnds.G(edgeNode, second);
      }
      for (IRR cursor = edgeNodes.EA(); cursor.Q; cursor.P()) {
        VAR edgeNode = cursor.IR;
        constraintGraph.FR(edgeNode);
      }
      for (IRR cursor = edgeNodes.EA(); cursor.Q; cursor.P()) {
        VAR edgeNode = cursor.IR;
        VAR first = (VAR)firstEnds.K(edgeNode);
        VAR second = (VAR)secondEnds.K(edgeNode);
        // A constraint node's layer is read from its first input node; AssignLayers gives every
        // input node of one constraint node the same layer.
        int firstLayer = layers.F(((TAR)originalNodes.O(first)).HA());
        int secondLayer = layers.F(((TAR)originalNodes.O(second)).HA());
        if (first == second) {
          continue;
        }
        if (firstLayer == secondLayer) {
          sameLayerNodes.K(edgeNode);
          continue;
        }
        // Example: first on layer 2 and second on layer 5 gives an edge from first to second with
        // minimum length 3 and weight 1; nothing is added when ER already returns an edge between
        // them.
        if (firstLayer < secondLayer) {
          if (first.ER(second) != null) {
            continue;
          }
          OXR downEdge = constraintGraph.GR(first, second);
          minLengths.P(downEdge, secondLayer - firstLayer);
          edgeWeights.P(downEdge, 1);
        } else {
          if (first.HR(second) != null) {
            continue;
          }
          OXR upEdge = constraintGraph.GR(second, first);
          minLengths.P(upEdge, firstLayer - secondLayer);
          edgeWeights.P(upEdge, 1);
        }
      }

      // Same-layer pairs are handled after all other edges, so that the order KAR computes over
      // the updated constraint graph decides their direction: the end with the smaller order value
      // becomes the source, with minimum length 1 and weight 100.
      KRR order = constraintGraph.XL();
      KAR.W(KAR.R((Graph)constraintGraph), order);
      for (IRR cursor = sameLayerNodes.EA(); cursor.Q; cursor.P()) {
        VAR edgeNode = cursor.IR;
        VAR first = (VAR)firstEnds.K(edgeNode);
        int firstOrder = order.F(first);
        VAR second = (VAR)secondEnds.K(edgeNode);
        int secondOrder = order.F(second);
        if (firstOrder > secondOrder) {
          if (first.HR(second) != null) {
            continue;
          }
          OXR upEdge = constraintGraph.GR(second, first);
          minLengths.P(upEdge, 1);
          edgeWeights.P(upEdge, 100);
        } else {
          if (first.ER(second) != null) {
            continue;
          }
          OXR downEdge = constraintGraph.GR(first, second);
          minLengths.P(downEdge, 1);
          edgeWeights.P(downEdge, 100);
        }
      }
      constraintGraph.AL(order);
    }

    /// <summary>
    /// NSR.L reverses every edge whose source ended on a higher layer than its target, and those
    /// edges are appended to reversedEdges.
    /// </summary>
    private void CollectReversedEdges(JCR graph, KRR layers, YXR reversedEdges) {
      reversedEdges.G((DRA)NSR.L(graph, layers));
    }

    /// <summary>
    /// Adds one edge node per input edge, same-component edges first. strongWeight is first raised
    /// by graph.AA plus 10, and every edge node uses it.
    /// </summary>
    private void InsertEdgeNodes(JCR graph) {
      edgeNodes = new TAR();
      strongWeight = strongWeight + graph.AA + 10;
      for (PXR cursor = sameComponentEdges.ZA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;
        VAR source = (VAR)constraintNodes.O(edge.Q);
        VAR target = (VAR)constraintNodes.O(edge.P);
        AddEdgeConstraint(source, target, edge, false);
      }
      for (PXR cursor = crossComponentEdges.ZA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;
        VAR source = (VAR)constraintNodes.O(edge.Q);
        VAR target = (VAR)constraintNodes.O(edge.P);
        AddEdgeConstraint(source, target, edge, true);
      }
    }

    /// <summary>
    /// An edge that NR finds from source to target only has its weight raised to the larger of its
    /// own weight and this edge's weight. A self-loop left after merging is dropped. Otherwise the
    /// end with the smaller core layer is passed first, and equal layers are flagged as same-layer.
    /// Example: core layers 4 and 1 pass target, then source.
    /// </summary>
    private void AddEdgeConstraint(VAR source, VAR target, OXR edge, bool crossComponent) {
      int sourceLayer = coreLayers.F(source);
      int targetLayer = coreLayers.F(target);
      OXR existing = source.NR(target);
      if (existing != null) {
        int weight = edgeWeightProvider == null ? 1 : edgeWeightProvider.F(edge);
        edgeWeights.P(existing, System.Math.Max(weight, edgeWeights.F(existing)));
        return;
      } else if (source == target) {
        return;
      } else if (sourceLayer < targetLayer) {
        InsertEdgeNode(source, target, edge, false, false);
        return;
      } else if (sourceLayer == targetLayer) {
        InsertEdgeNode(source, target, edge, true, true);
        return;
      }
      InsertEdgeNode(target, source, edge, false, true);
    }

    /// <summary>
    /// Example: with strongWeight 25 and an edge weight of 3, the edge to first gets weight 25 and
    /// minimum length 0, and the edge to second gets weight 3 and minimum length 1. For a
    /// same-layer pair both edges get 25 and 0. Without a weight provider the weight is 1.
    /// </summary>
    private void InsertEdgeNode(VAR first, VAR second, OXR edge, bool sameLayer, bool reversed) {
      VAR edgeNode = constraintGraph.KR();
      edgeNodes.K(edgeNode);

      OXR firstEdge = constraintGraph.GR(edgeNode, first);
      int weight = edgeWeightProvider == null ? 1 : edgeWeightProvider.F(edge);
      edgeWeights.P(firstEdge, strongWeight);
      minLengths.P(firstEdge, 0);

      OXR secondEdge = constraintGraph.GR(edgeNode, second);
      edgeWeights.P(secondEdge, sameLayer ? strongWeight : weight);
      minLengths.P(secondEdge, sameLayer ? 0 : 1);
    }

    /// <summary>
    /// Computes coreLayers, a preliminary layering of the constraint graph plus a temporary copy of
    /// each input edge. It splits the input edges by whether their ends shared a component of the
    /// constraint graph before those copies were added, and then restores the constraint graph.
    /// </summary>
    private void ClassifyEdges(Graph graph) {
      coreLayers = constraintGraph.XL();
      crossComponentEdges = new YXR();
      sameComponentEdges = new YXR();
      YXR reversedEdges = new YXR();
      YXR temporaryEdges = new YXR();
      VDL edgeHider = new VDL(constraintGraph);
      // Edges of the top and bottom nodes are hidden, because they run to nearly every node and
      // would join all nodes into one component; they are unhidden at the end.
      if (topNode != null) {
        edgeHider.F(topNode.DR());
      }
      if (bottomNode != null) {
        edgeHider.F(bottomNode.DR());
      }

      KRR components = constraintGraph.XL();
      URR.R((Graph)constraintGraph, components);

      for (PXR cursor = graph.GA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;

        VAR source = (VAR)constraintNodes.O(edge.Q);
        VAR target = (VAR)constraintNodes.O(edge.P);

        // Input edges whose ends map to one constraint node are neither copied nor classified.
        if (source == target) {
          continue;
        }

        int sourceComponent = components.F(source);
        int targetComponent = components.F(target);

        OXR temporaryEdge = constraintGraph.GR(source, target);
        temporaryEdges.K(temporaryEdge);
        if (sourceComponent == targetComponent) {
          sameComponentEdges.K(edge);
          continue;
        }
        crossComponentEdges.K(edge);
      }

      // Edges returned by URR.L join the temporary list, so they are removed together with the
      // copies.
      temporaryEdges.G((DRA)URR.L(constraintGraph));

      // Edges the core layerer reports as reversed are turned back before the copies are removed,
      // so constraint edges keep the direction set in BuildConstraintGraph.
      int maxLevel = coreLayerer.AC(constraintGraph, coreLayers, reversedEdges);
      for (PXR cursor = reversedEdges.ZA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;
        constraintGraph.PR(edge);
      }
      for (PXR cursor = temporaryEdges.ZA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;
        constraintGraph.DR(edge);
      }
      edgeHider.O();

      // Top is set to -1 and bottom to one past the core layerer's returned level, placing them
      // outside the levels that call produced.
      if (topNode != null) {
        coreLayers.P(topNode, -1);
      }
      if (bottomNode != null) {
        coreLayers.P(bottomNode, maxLevel + 1);
      }
      constraintGraph.AL(components);
    }

    /// <summary>
    /// Solves each component of the constraint graph separately with BAR.R, using edgeWeights and
    /// minLengths, and copies each constraint node's layer to all of its input nodes. Components
    /// are solved in isolation, so their values can overlap or leave gaps; VUR.MG then compacts
    /// them into consecutive layers and returns the layer count.
    /// </summary>
    private int AssignLayers(JCR graph, KRR layers) {
      KRR constraintLayers = constraintGraph.XL();
      KRR originalLayers = graph.XL();
      KRR components = constraintGraph.XL();
      int componentCount = URR.R((Graph)constraintGraph, components);
      TDL componentHider = new TDL(constraintGraph, components);
      int i = 0;
      while (i < componentCount) {
        // Only component i stays visible while BAR.R runs; componentHider.P restores the whole
        // graph after the loop.
        componentHider.O((object)i);
        BAR.R((Graph)constraintGraph, constraintLayers, (BXR)edgeWeights, (BXR)minLengths);
        for (IRR cursor = constraintGraph.CA(); cursor.Q; cursor.P()) {
          VAR node = cursor.IR;
          int layer = constraintLayers.F(node);
          TAR originals = (TAR)originalNodes.O(node);
          if (originals != null) {
            for (IRR originalCursor = originals.EA(); originalCursor.Q; originalCursor.P()) {
              VAR original = originalCursor.IR;
              originalLayers.P(original, layer);
            }
          }
        }
        i++;
      }
      int result = new VUR().MG(graph, originalLayers, layers);
      graph.AL(originalLayers);
      constraintGraph.AL(constraintLayers);
      constraintGraph.AL(components);
      componentHider.P();
      return result;
    }

    /// <summary>
    /// Fallback without constraints: each component of the input graph is layered by the core
    /// layerer alone while the others are hidden. All components write into the same layers map and
    /// reversedEdges list, and the result is the largest value any component returned.
    /// </summary>
    private int LayerWithoutConstraints(JCR graph, KRR layers, YXR reversedEdges) {
      KRR components = graph.XL();
      int componentCount = URR.R((Graph)graph, components);
      TDL componentHider = new TDL(graph, components);
      int result = 0;
      for (int i = 0; i < componentCount; i++) {
        componentHider.O((object)i);
        result = System.Math.Max(result, coreLayerer.AC(graph, layers, reversedEdges));
      }
      componentHider.P();
      graph.AL(components);
      return result;
    }

    /// <summary>
    /// Throws ArgumentException when LRR.R returns false for the constraint graph; it runs after
    /// all merges and before any layering, and subclasses may override it.
    /// </summary>
    protected virtual void WG() {
      if (!LRR.R(constraintGraph)) {
        throw new ArgumentException("Circular constraints detected");
      }
    }

    /// <summary>
    /// Creates a constraint node for every input node and turns each node's LayerConstraint list
    /// into edges. Above gives an edge from node to reference and Below an edge from reference to
    /// node, each with the constraint's minimum distance and weight, so these edges run from the
    /// upper node to the lower one. SameLayer, Top and Bottom become merge edges that are folded
    /// after the loop.
    /// </summary>
    private void BuildConstraintGraph(JCR graph) {
      NXR mergeMarks = constraintGraph.RL();
      edgeWeights = constraintGraph.RL();
      minLengths = constraintGraph.RL();

      BXR nodeIds = graph.IR(ODR.R);
      YXR mergeEdges = new YXR();

      KRR bottomMarks = constraintGraph.XL();
      KRR topMarks = constraintGraph.XL();
      KRR excludedMarks = constraintGraph.XL();

      topNode = null;
      bottomNode = null;

      for (IRR cursor = graph.CA(); cursor.Q; cursor.P()) {
        VAR node = cursor.IR;
        VAR constraintNode = GetConstraintNode(node);
        if (constraintMemento == null) {
          continue;
        }
        // Constraints are looked up under the ODR.R id when that provider exists, otherwise under
        // the node itself, which matches the keys of nodesById.
        object id = nodeIds != null ? nodeIds.O(node) : node;
        FXR constraints = (FXR)constraintMemento.O(id);
        if (constraints == null) {
          continue;
        }
        noConstraints = false;
        for (ZY constraintCursor = constraints.QR(); constraintCursor.Q; constraintCursor.P()) {
          object item = constraintCursor.AR;
          if (!(item is LayerConstraint)) {
            continue;
          }
          LayerConstraint constraint = (LayerConstraint)item;
          // The reference may not have been visited yet, so GetConstraintNode creates its
          // constraint node on demand; when referenceNode is null, the Above, Below and SameLayer
          // cases drop the constraint.
          VAR referenceNode = (VAR)nodesById.K(constraint.GetReference());
          VAR reference = GetConstraintNode(referenceNode);
          if (constraintNode == null) {
            continue;
          }
          switch (constraint.GetConstraintType()) {
            case LayerConstraint.Below: {
                if (reference == null) {
                  continue;
                }
                OXR belowEdge = constraintGraph.GR(reference, constraintNode);
                minLengths.P(belowEdge, constraint.GetMinDistance());
                edgeWeights.P(belowEdge, constraint.GetWeight());
                strongWeight++;
                continue;
              }
            case LayerConstraint.Bottom: {
                // The first node with a Bottom constraint becomes bottomNode; each later one gets
                // a merge edge to it and is folded into it after the loop. Top works the same way.
                if (bottomNode != null) {
                  OXR mergeEdge = constraintGraph.GR(constraintNode, bottomNode);
                  mergeEdges.K(mergeEdge);
                  mergeMarks.Z(mergeEdge, true);
                } else {
                  bottomNode = constraintNode;
                }
                bottomMarks.Z(constraintNode, true);
                continue;
              }
            case LayerConstraint.SameLayer: {
                if (reference == null) {
                  continue;
                }
                OXR mergeEdge = constraintGraph.GR(constraintNode, reference);
                mergeEdges.K(mergeEdge);
                mergeMarks.Z(mergeEdge, true);
                continue;
              }
            case LayerConstraint.Top: {
                if (topNode != null) {
                  OXR mergeEdge = constraintGraph.GR(constraintNode, topNode);
                  mergeEdges.K(mergeEdge);
                  mergeMarks.Z(mergeEdge, true);
                } else {
                  topNode = constraintNode;
                }
                topMarks.Z(constraintNode, true);
                continue;
              }
            case LayerConstraint.Above: {
                if (reference == null) {
                  continue;
                }
                OXR aboveEdge = constraintGraph.GR(constraintNode, reference);
                minLengths.P(aboveEdge, constraint.GetMinDistance());
                edgeWeights.P(aboveEdge, constraint.GetWeight());
                strongWeight++;
                continue;
              }
            default: {
                continue;
              }
          }
        }
      }

      // Every node not marked as top gets an edge from topNode with minimum length 1 and weight 0;
      // marked nodes are skipped because they merge into topNode.
      if (topNode != null) {
        for (IRR cursor = constraintGraph.CA(); cursor.Q; cursor.P()) {
          VAR node = cursor.IR;
          if (topMarks.K(node)) {
            continue;
          }
          if (excludedMarks.K(node)) {
            continue;
          }
          OXR topEdge = constraintGraph.GR(topNode, node);
          minLengths.P(topEdge, 1);
          edgeWeights.P(topEdge, 0);
        }
      }

      if (bottomNode != null) {
        for (IRR cursor = constraintGraph.CA(); cursor.Q; cursor.P()) {
          VAR node = cursor.IR;
          if (bottomMarks.K(node)) {
            continue;
          }
          if (excludedMarks.K(node)) {
            continue;
          }
          OXR bottomEdge = constraintGraph.GR(node, bottomNode);
          minLengths.P(bottomEdge, 1);
          edgeWeights.P(bottomEdge, 0);
        }
      }

      // Each merge edge folds its target (merged) into its source (target). The edge is removed,
      // merged's edges are moved onto target, its input nodes and their constraintNodes entries
      // are transferred, topNode and bottomNode follow it, and merged is deleted.
      for (PXR cursor = mergeEdges.ZA(); cursor.Q; cursor.P()) {
        OXR edge = cursor.UR;
        VAR target = edge.Q;
        VAR merged = edge.P;
        constraintGraph.DR(edge);
        // Earlier merges can redirect a later merge edge so that both of its ends are one node.
        // Example: with merge edges A to B and B to A, the first folds B into A and turns the
        // second into A to A, which is skipped.
        if (target == merged && mergeMarks.K(edge)) {
          continue;
        }

        // The edge lists are copied before redirecting, since moving an edge changes merged's own
        // lists. Edges leaving merged get target as source, and edges entering it get target as
        // their target.
        YXR redirectedEdges = new YXR(merged.QR());
        for (PXR edgeCursor = redirectedEdges.ZA(); edgeCursor.Q; edgeCursor.P()) {
          OXR redirected = edgeCursor.UR;
          constraintGraph.YR(redirected, target, redirected.P);
        }
        redirectedEdges = new YXR(merged.ZR());
        for (PXR edgeCursor = redirectedEdges.ZA(); edgeCursor.Q; edgeCursor.P()) {
          OXR redirected = edgeCursor.UR;
          constraintGraph.YR(redirected, redirected.Q, target);
        }

        TAR mergedOriginals = (TAR)originalNodes.O(merged);
        TAR targetOriginals = (TAR)originalNodes.O(target);
        if (mergedOriginals != null) {
          for (IRR nodeCursor = mergedOriginals.EA(); nodeCursor.Q; nodeCursor.P()) {
            VAR original = nodeCursor.IR;
            targetOriginals.K(original);
            constraintNodes.D(original, target);
          }
        }
        if (merged == bottomNode) {
          bottomNode = target;
        }
        if (merged == topNode) {
          topNode = target;
        }
        constraintGraph.FR(merged);
      }

      constraintGraph.LL(mergeMarks);
      constraintGraph.AL(bottomMarks);
      constraintGraph.AL(excludedMarks);
      constraintGraph.AL(topMarks);
    }

    /// <summary>
    /// Returns the constraint node for an input node, creating it on first request with an
    /// originals list that holds just that node; a null node returns null.
    /// </summary>
    private VAR GetConstraintNode(VAR node) {
      if (node != null) {
        VAR constraintNode = (VAR)constraintNodes.O(node);
        if (constraintNode == null) {
          constraintNode = constraintGraph.KR();
          constraintNodes.D(node, constraintNode);
          TAR originals = new TAR();
          originals.K(node);
          originalNodes.D(constraintNode, originals);
        }
        return constraintNode;
      }
      return null;
    }

    /// <summary>
    /// Delegates to a new VOR built around this layerer.
    /// </summary>
    public virtual void VC(JCR graph, HTR layout, ETR data) {
      new VOR(this).VC(graph, layout, data);
    }

    /// <summary>
    /// One relative constraint on the node whose id keys its list in the memento. It holds a type
    /// from the constants below, a reference id (null for Top and Bottom), a minimum layer distance
    /// and a weight; the three-argument constructor sets the weight to 0.
    /// </summary>
    private class LayerConstraint {
      internal const sbyte SameLayer = 0;
      internal const sbyte Above = -1;
      internal const sbyte Below = 1;
      internal const sbyte Top = 2;
      internal const sbyte Bottom = -2;
      private object reference;
      private int minDistance;
      private sbyte type;
      private int weight;

      public LayerConstraint(sbyte type, object reference, int minDistance) : this(type, reference, minDistance, 0) {
      }

      public LayerConstraint(sbyte type, object reference, int minDistance, int weight) {
        this.reference = reference;
        this.minDistance = minDistance;
        this.type = type;
        this.weight = weight;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int GetWeight() {
        return weight;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual sbyte GetConstraintType() {
        return type;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual object GetReference() {
        return reference;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int GetMinDistance() {
        return minDistance;
      }
    }


    public interface PSR {
      object S {
        get;
      }
      void U();
      void W(object referenceId, object nodeId);
      void W(object referenceId, object nodeId, int minDistance);
      void W(object referenceId, object nodeId, int minDistance, int weight);
      void M(object referenceId, object nodeId);
      void M(object referenceId, object nodeId, int minDistance);
      void M(object referenceId, object nodeId, int minDistance, int weight);
      void I(object referenceId, object nodeId);
      void V(object nodeId);
      void J(object nodeId);
      void T(object nodeId);
    }

    /// <summary>
    /// Keeps one constraint list per node id in the memento and, when a graph is given, registers
    /// the memento under NA, where AC looks for it.
    /// </summary>
    private class MementoConstraintFactory : PSR {
      private Graph graph;
      private HXR memento;

      public MementoConstraintFactory(Graph graph) {
        this.graph = graph;
        memento = UZL.I();
        if (graph != null) {
          graph.WL(NA, MDL.S(memento));
        }
      }

      public virtual object S {
        get {
          return memento;
        }
      }

      /// <summary>
      /// Removes the NA registration and drops the graph and the memento, so the factory holds no
      /// memento afterwards.
      /// </summary>
      public virtual void U() {
        if (graph != null) {
          graph.ML(NA);
          graph = null;
        }
        memento = null;
      }

      /// <summary>
      /// Overloads without a minimum distance use 1, and overloads without a weight use 0.
      /// </summary>
      public virtual void W(object referenceId, object nodeId) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Below, referenceId, 1));
      }

      public virtual void W(object referenceId, object nodeId, int minDistance) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Below, referenceId, minDistance));
      }

      public virtual void W(object referenceId, object nodeId, int minDistance, int weight) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Below, referenceId, minDistance, weight));
      }

      public virtual void M(object referenceId, object nodeId) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Above, referenceId, 1));
      }

      public virtual void M(object referenceId, object nodeId, int minDistance) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Above, referenceId, minDistance));
      }

      public virtual void M(object referenceId, object nodeId, int minDistance, int weight) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Above, referenceId, minDistance, weight));
      }

      public virtual void I(object referenceId, object nodeId) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.SameLayer, referenceId, 0));
      }

      public virtual void V(object nodeId) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Top, null, 0));
      }

      public virtual void J(object nodeId) {
        AddConstraint(nodeId, new LayerConstraint(LayerConstraint.Bottom, null, 0));
      }

      /// <summary>
      /// Replaces the node's list with null, which BuildConstraintGraph treats as a node without
      /// constraints.
      /// </summary>
      public virtual void T(object nodeId) {
        memento.D(nodeId, null);
      }

      /// <summary>
      /// A list is created on first use, so repeated calls for one node append to it in call order.
      /// </summary>
      private void AddConstraint(object nodeId, LayerConstraint constraint) {
        FXR constraints = (FXR)memento.O(nodeId);
        if (constraints == null) {
          constraints = new FXR();
          memento.D(nodeId, constraints);
        }
        constraints.K(constraint);
      }

    }

    /// <summary>
    /// Returns a factory bound to graph; with a null graph the constraints are collected but not
    /// registered.
    /// </summary>
    public static PSR PTR(Graph graph) {
      return new MementoConstraintFactory(graph);
    }


    /// <summary>
    /// Key of the memento provider on the graph; the same object is passed to the provider to
    /// obtain the memento.
    /// </summary>
    public static readonly object NA = "y.layout.hierarchic.ConstraintLayerer.ConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";

    /// <summary>
    /// Constraint nodes that collect all Top and all Bottom nodes, or null when none exist.
    /// </summary>
    private VAR topNode;
    private VAR bottomNode;
    private TAR edgeNodes;
    private USR coreLayerer;
    private BXR constraintMemento;
    private OOL nodesById;
    private JCR constraintGraph;
    /// <summary>
    /// Edge maps on the constraint graph that BAR.R reads for the cost and the minimum layer span
    /// of each edge.
    /// </summary>
    private NXR edgeWeights;
    private NXR minLengths;
    private KRR originalNodes;

    private KRR coreLayers;
    private KRR constraintNodes;
    /// <summary>
    /// Starts true and is cleared as soon as BuildConstraintGraph finds a constraint list.
    /// </summary>
    private bool noConstraints = true;
    private BXR edgeWeightProvider;
    private int strongWeight;
    private YXR crossComponentEdges;
    private YXR sameComponentEdges;
    private bool skipRefinement;
    /// <summary>
    /// Key of the optional per-edge weight provider; if it exists, AC takes the constrained path.
    /// </summary>
    public static readonly string XL = "y.layout.hierarchic.ConstraintLayerer.EDGE_WEIGHTS_DPKEY";

    public HSR(USR coreLayerer) {
        this.coreLayerer = new LMR();
        this.coreLayerer = coreLayerer;
    }

    /// <summary>
    /// Uses an LMR core layerer with QQ set to IUR.S.
    /// </summary>
    public HSR() : this((USR)new LMR()) {
        ((LMR)coreLayerer).QQ = IUR.S;
    }
  }
}
