/*
 * Builds and adjusts the layer assignment of graph nodes. RTR reverses edges so they agree with
 * the layers, and can undo that later. STR and its nested LTR keep the ordered layers and renumber
 * their indices lazily. ATR answers node and edge data from two maps. CTR rebuilds an existing
 * layering through constraints and a compactor, then restores node and edge order. MTR layers
 * grouped graphs: it collapses child groups onto their group node, calls an inner layerer, then
 * layers each group recursively and splices its sub-layers into the parent's layer list.
 */
using System;

namespace A
{
  public partial class DTR : SB
  {
    internal sealed partial class RTR : BTR
    {
      /// <summary>
      /// Walks every edge and reverses those whose source sits at a higher layer index than its
      /// target, so afterwards each edge runs to an equal or larger index; e.g. an edge from layer
      /// 3 to layer 1 is reversed, while edges from 1 to 3 or from 2 to 2 are left as they are.
      /// </summary>
      public void R(JCR R, ETR L)
      {
        PXR edges = R.GA();
        while (edges.Q)
        {
          OXR edge = edges.UR;
          int sourceLayer = L.U(edge.Q).K;
          int targetLayer = L.U(edge.P).K;
          if (sourceLayer > targetLayer)
          {
            this.L(R, L, edge);
          }
          edges.P();
        }
      }

      /// <summary>
      /// Reverses one edge in place. It swaps the path's end ports (J and T), mirrors the order of
      /// its bend points, calls R.PR on the edge and flips the edge data's RR flag, so S can later
      /// find the edge and undo the reversal.
      /// </summary>
      public void L(JCR R, ETR L, OXR S)
      {
        SGR path = R.CL(S);
        IP sourcePort = path.J;
        IP targetPort = path.T;
        path.J = targetPort;
        path.T = sourcePort;
        if (path.U() > 0)
        {
          int first = 0;
          int last = path.U() - 1;
          // Swaps points pairwise from both ends toward the middle: with four points, 0↔3 then
          // 1↔2, and with an odd count the middle point stays put. Both points are read before
          // either index is written.
          while (true)
          {
            if (first >= last)
            {
              break;
            }
            IP firstPoint = path.W(first);
            IP lastPoint = path.W(last);
            path.M(first, lastPoint.R, lastPoint.L);
            path.M(last, firstPoint.R, firstPoint.L);
            first++;
            last--;
          }
        }
        R.PR(S);
        EVR edgeData = (EVR) L.S(S);
        // Toggling rather than setting means a second reversal of the same edge clears the flag
        // again.
        edgeData.V(!edgeData.RR);
      }
      
      /// <summary>
      /// Reverses back every edge whose RR flag is set; because L toggles the flag, each handled
      /// edge ends with RR cleared.
      /// </summary>
      public void S(JCR R, ETR L)
      {
        PXR edges = R.GA();
        while (edges.Q)
        {
          OXR edge = edges.UR;
          if (L.S(edge).RR)
          {
            this.L(R, L, edge);
          }
          edges.P();
        }
      }
    }

    /// <summary>
    /// Answers edge data through S from the edge map L and node data through U from the node map R,
    /// casting whatever the maps hold.
    /// </summary>
    internal sealed class ATR : ETR
    {
      internal KRR R;
      internal NXR L;

      public ATR(KRR R, NXR L)
      {
        this.R = R;
        this.L = L;
      }

      public YTR S(OXR R)
      {
        return (YTR) L.O(R);
      }

      public QTR U(VAR R)
      {
        return (QTR) this.R.O(R);
      }
    }

    /// <summary>
    /// Keeps the layers as an ordered list of LTR objects. Each layer caches its own index, and S
    /// marks those caches stale after a change that shifts later layers, so renumbering happens in
    /// R() only when an index is next read.
    /// </summary>
    internal sealed class STR : HTR
    {
      internal readonly DXR hw;
      internal readonly ETR L;

      internal STR(ETR R)
      {
        hw = new KRA();
        L = R;
      }

      /// <summary>
      /// True once an insert, or a removal of any layer but the last, has shifted later layers; R()
      /// clears it.
      /// </summary>
      internal bool S;

      /// <summary>
      /// Creates an empty layer list that shares this one's data lookup L; MTR uses these for
      /// sub-layerings.
      /// </summary>
      public HTR U()
      {
        return new STR(L);
      }

      public NTR W(int R)
      {
        return (NTR) hw.UA(R);
      }

      /// <summary>
      /// An index equal to Count appends without setting the stale flag, since no other layer
      /// moves; an index beyond Count throws; a smaller index inserts and marks indices stale. E.g.
      /// with 3 layers, L = 3 appends, while L = 1 shifts layers 1 and 2 to 2 and 3.
      /// </summary>
      public NTR M(BIR R, int L)
      {
        if (hw.Count <= L)
        {
          if (hw.Count == L)
          {
            NTR appended = new LTR(this, (sbyte) R, L);
            hw.K(appended);
            return appended;
          }

          throw new System.IndexOutOfRangeException();
        }

        NTR inserted = new LTR(this, (sbyte) R, L);
        hw.K(L, inserted);
        S = true;
        return inserted;
      }
      /// <summary>
      /// Removing any layer but the last shifts the later ones, so the flag is set; the removed
      /// layer's index becomes -1, so a later LTR.I on it throws.
      /// </summary>
      public void I(int R)
      {
        if (R < hw.Count - 1)
        {
          S = true;
        }
        LTR removed = (LTR) hw.SA(R);
        removed.L = - 1;
      }
      public int V()
      {
        return hw.Count;
      }

      /// <summary>
      /// Rewrites each layer's cached index to its list position, but only when the stale flag is
      /// set.
      /// </summary>
      internal void R()
      {
        if (S)
        {
          for (int index = 0; index < hw.Count; index++)
          {
            LTR layer = (LTR) hw.UA(index);
            layer.L = index;
          }
          S = false;
        }
      }

      /// <summary>
      /// Holds one layer: its nodes in order (S), its type kept as sbyte and exposed as BIR through
      /// K, an edge list (W), and a reference to the owning list (M).
      /// </summary>
      internal sealed class LTR : NTR
      {
        internal OLR R;
        internal int L;
        internal TAR S;
        internal sbyte U;
        internal YXR W;
        private readonly STR M;

        public LTR(STR R, sbyte L, int S)
        {
          M = R;
          this.R = null;
          this.S = new TAR();
          W = new YXR();
          this.L = S;
          U = L;
        }
        /// <summary>
        /// Removes this layer from its owner through T, so the current index is used even after
        /// earlier inserts; a layer already removed has index -1 and throws.
        /// </summary>
        public void I()
        {
          if (L < 0)
          {
            throw new System.InvalidOperationException();
          }
          M.I(T);
        }
        public OLR V
        {
          get
          {
            return R;
          }
          set
          {
            R = value;
          }
        }
        /// <summary>
        /// Appends the node and records in its node data this layer and its position. The position
        /// is the count before the add, so positions run 0, 1, 2 in add order.
        /// </summary>
        public void J(VAR R)
        {
          BVR nodeData = (BVR) M.L.U(R);
          nodeData.R(this);
          nodeData.L(S.Count);
          S.K(R);
        }

        /// <summary>
        /// Renumbers all layers first if the owner's indices are stale, so the returned index
        /// matches the list position.
        /// </summary>
        public int T
        {
          get
          {
            if (M.S)
            {
              M.R();
            }
            return L;
          }
        }

        public TAR O
        {
          get
          {
            return S;
          }
        }
        public BIR K
        {
          get
          {
            return (BIR) U;
          }
        }
        /// <summary>
        /// Reorders this layer to the sequence in R by overwriting its cells in place and resetting
        /// each node's stored position to 0, 1, 2…; only the counts are compared, and a mismatch
        /// throws.
        /// </summary>
        public void G(FXR R)
        {
          if (R.Count != S.Count)
          {
            throw new System.ArgumentException();
          }
          GRR sourceCell = R.WR;
          GRR targetCell = S.WR;
          int position = 0;
          while (sourceCell != null)
          {
            VAR node = (VAR) sourceCell.M;
            targetCell.M = node;
            BVR nodeData = (BVR) M.L.U(node);
            nodeData.L(position);
            position++;
            sourceCell = sourceCell.U();
            targetCell = targetCell.U();
          }
        }
        /// <summary>
        /// Drops the node's cell and renumbers every other node by its new place; removing b from
        /// a, b, c gives a position 0 and c position 1.
        /// </summary>
        public void I(VAR R)
        {
          int position = 0;
          for (GRR cell = S.WR; cell != null; cell = cell.U())
          {
            VAR node = (VAR) cell.M;
            if (node == R)
            {
              S.DR(cell);
            }
            else
            {
              BVR nodeData = (BVR) M.L.U(node);
              nodeData.L(position);
              position++;
            }
          }
        }
        public FXR F
        {
          get
          {
            return W;
          }
        }
        public void D(OXR R)
        {
          W.K(R);
        }
      }
    }
    
    /// <summary>
    /// Holds four lists, each created with the same constructor argument; MTR gets one from T.L and
    /// passes it on as buffers.
    /// </summary>
    internal sealed class UTR
    {
      internal readonly DXR R;
      internal readonly DXR L;
      internal readonly DXR S;
      internal readonly DXR U;

      public UTR()
      {
        R = new KRA(120);
        L = new KRA(120);
        S = new KRA(120);
        U = new KRA(120);
      }
    }
    
    private partial class CTR
    {
      internal BXR L;
      private BXR hy;

      public CTR()
      {
      }

      /// <summary>
      /// Recomputes the layering with compaction. It records the node order and each node's in-edge
      /// and out-edge order, builds constraints from the current layers, adds helper nodes and runs
      /// the compactor. It then removes the helpers, rebuilds L from the normalized result and
      /// hands back the recorded orders. Nothing changes when the monitor provider is missing, when
      /// its RL flag is off, or when EKL.AR reports true for the graph.
      /// </summary>
      public virtual void R(JCR R, HTR L, ETR S)
      {
        BXR monitorProvider = R.IR(DTR.K);
        if (monitorProvider == null)
        {
          return ;
        }
        this.L = new DTR.CTR.ITR();
        TVR monitor = (TVR) monitorProvider.O(R);
        monitor.H();
        // Every path after H() calls P(): here before the early return, otherwise once the
        // constraint steps finish.
        if (!monitor.RL || EKL.AR(R))
        {
          monitor.P();
          return ;
        }
        this.hy = R.IR("y.layout.hierarchic.incremental.LayerCompactor.KEEP_LAYERS_DPKEY");
        KRR firstNodeMap = R.XL();
        KRR secondNodeMap = R.XL();
        KRR nodeIndices = R.XL();
        NXR outEdgeIndices = R.RL();
        NXR inEdgeIndices = R.RL();
        // These are references to the layers' own node lists, which stay readable after the layers
        // are removed from L below.
        TAR[] originalLayers = new TAR[L.V()];
        for (int layerIndex = 0; layerIndex < L.V(); layerIndex++)
        {
          TAR layerNodes = L.W(layerIndex).O;
          originalLayers[layerIndex] = layerNodes;
          IRR nodes = layerNodes.EA();
          while (nodes.Q)
          {
            VAR node = nodes.IR;
            // Positions are recorded before any edit, so the orders can be handed back at the end.
            nodeIndices.P(node, node.Z);
            int position = 0;
            for (OXR edge = node.OR; edge != null; edge = edge.AR)
            {
              outEdgeIndices.P(edge, position);
              position++;
            }
            position = 0;
            for (OXR edge = node.KR; edge != null; edge = edge.LR)
            {
              inEdgeIndices.P(edge, position);
              position++;
            }
            nodes.P();
          }
        }
        HSR compactor = new HSR();
        HSR.PSR constraints = HSR.PTR(R);
        TAR helperNodes = new TAR();
        KRR helperLayers = R.XL();
        BXR originalProvider = R.IR(HKL.R);
        // The wrapper replaces the HKL.R provider only while the constraint steps run; the
        // original is reinstalled right after them.
        BXR wrappedProvider = new DTR.CTR.VTR(originalProvider);
        R.WL(HKL.R, wrappedProvider);
        // The same maps pass through these steps in this order. The third call (the overload
        // below) reads layers from helperLayers for nodes it finds in firstNodeMap and
        // secondNodeMap. Nodes returned by the fourth step are removed from the graph after
        // compaction.
        this.R(R, constraints, S, null, firstNodeMap, secondNodeMap, helperNodes, helperLayers);
        this.R(R, constraints, S);
        this.R(R, firstNodeMap, secondNodeMap, S, constraints, helperLayers);
        VAR[] extraNodes = this.R(R, firstNodeMap, secondNodeMap, constraints);
        this.R(R, firstNodeMap, secondNodeMap, constraints, S, L.V());
        R.WL(HKL.R, originalProvider);
        monitor.P();
        KRR layerMap = R.XL();
        YXR reversedEdges = new YXR();
        compactor.UG = true;
        BXR previousProvider = R.IR(ODR.R);
        // This provider stays under ODR.R only for the compactor call. The finally removes it and
        // reinstalls the previous provider only if one existed, so a failing compaction still
        // leaves the key as it was.
        R.WL(ODR.R, this.L);
        try
        {
          compactor.AC(R, layerMap, reversedEdges);
        }
        finally
        {
          R.ML(ODR.R);
          if (previousProvider != null)
          {
            R.WL(ODR.R, previousProvider);
          }
        }
        // Edges the compactor reports as reversed are passed to R.PR again, the same call RTR.L
        // uses to reverse an edge.
        PXR edgeCursor = reversedEdges.ZA();
        while (edgeCursor.Q)
        {
          OXR edge = edgeCursor.UR;
          R.PR(edge);
          edgeCursor.P();
        }
        IRR helperCursor = helperNodes.EA();
        while (helperCursor.Q)
        {
          VAR helper = helperCursor.IR;
          R.FR(helper);
          helperCursor.P();
        }
        if (extraNodes != null)
        {
          for (int i = 0; i < extraNodes.Length; i++)
          {
            R.FR(extraNodes[i]);
          }
        }
        KRR normalizedLayers = R.XL();
        // Returns the number of layers; normalizedLayers then holds, for each node, a layer index
        // within that count.
        int layerCount = new VUR().MG(R, layerMap, normalizedLayers);
        int oldLayerCount = L.V();
        // Removing index 0 repeatedly empties L, because each removal shifts the rest down. New
        // layers, all of type BIR.R, are then inserted at index 0, which is the same as appending
        // once the list is empty.
        for (int i = 0; i < oldLayerCount; i++)
        {
          L.I(0);
        }
        for (int i = 0; i < layerCount; i++)
        {
          L.M(BIR.R, 0);
        }
        // Nodes are re-added by walking the old layers in their old order, so nodes that land in
        // the same new layer keep their former relative order.
        for (int i = 0; i < originalLayers.Length; i++)
        {
          TAR layerNodes = originalLayers[i];
          IRR nodes = layerNodes.EA();
          while (nodes.Q)
          {
            VAR node = nodes.IR;
            int newLayerIndex = normalizedLayers.F(node);
            NTR layer = L.W(newLayerIndex);
            layer.J(node);
            nodes.P();
          }
        }
        constraints.U();
        R.AL(layerMap);
        R.AL(normalizedLayers);
        R.AL(helperLayers);
        // The recorded node indices and edge positions are handed to the graph and to each node
        // only after every edit; the maps are disposed afterwards.
        R.QA(new DTR.CTR.JTR(nodeIndices));
        IRR allNodes = R.CA();
        while (allNodes.Q)
        {
          VAR node = allNodes.IR;
          node.RA(new DTR.CTR.TTR(outEdgeIndices));
          node.XA(new DTR.CTR.OTR(inEdgeIndices));
          allNodes.P();
        }
        R.AL(nodeIndices);
        R.LL(outEdgeIndices);
        R.LL(inEdgeIndices);
        R.AL(secondNodeMap);
        R.AL(firstNodeMap);
      }

      /// <summary>
      /// Adds constraints for edges that leave a group node having both an upper and a lower mapped
      /// node (taken from L and S, with layers read from M). It uses only edges whose ends share a
      /// common ancestor other than either end, and only where the R check fails for at least one
      /// end's parent. The handled map ensures each edge is processed once, even when it is reached
      /// again from its other end.
      /// </summary>
      protected virtual void R(JCR R, KRR L, KRR S, ETR U, HSR.PSR W, KRR M)
      {
        EKL hierarchy = new EKL(R);
        NXR handled = R.RL();
        IRR nodes = R.CA();
        while (nodes.Q)
        {
          VAR node = nodes.IR;
          if (hierarchy.G(node))
          {
            VAR upper = (VAR) L.O(node);
            VAR lower = (VAR) S.O(node);
            if (upper != null && lower != null)
            {
              int upperLayer = M.F(upper);
              int lowerLayer = M.F(lower);
              // Copies the node's edges into a list first, so the walk does not depend on the
              // node's own edge chain.
              YXR nodeEdges = new YXR(node.DR());
              PXR edges = nodeEdges.ZA();
              while (edges.Q)
              {
                OXR edge = edges.UR;
                if (!handled.K(edge))
                {
                  VAR opposite = edge.H(node);
                  VAR common = DTR.CTR.R(node, opposite, hierarchy);
                  if (common != node && common != opposite
                      && (!this.R(hierarchy.J(node), (zaldaNia.jalsaTro.Algorithms.Graph) R, hierarchy)
                          || !this.R(hierarchy.J(opposite), (zaldaNia.jalsaTro.Algorithms.Graph) R, hierarchy)))
                  {
                    VAR upperOpposite = opposite;
                    VAR lowerOpposite = opposite;
                    int upperOppositeLayer;
                    int lowerOppositeLayer;
                    // A group end uses its mapped upper or lower node and that node's layer from
                    // M, falling back to its own layer from U when unmapped; a plain end uses its
                    // own node and layer for both.
                    if (hierarchy.G(opposite))
                    {
                      VAR mapped = (VAR) L.O(opposite);
                      if (mapped != null)
                      {
                        upperOpposite = mapped;
                        upperOppositeLayer = M.F(upperOpposite);
                      }
                      else
                      {
                        upperOppositeLayer = U.U(opposite).K;
                      }
                      mapped = (VAR) S.O(opposite);
                      if (mapped != null)
                      {
                        lowerOpposite = mapped;
                        lowerOppositeLayer = M.F(lowerOpposite);
                      }
                      else
                      {
                        lowerOppositeLayer = U.U(opposite).K;
                      }
                    }
                    else
                    {
                      upperOppositeLayer = U.U(upperOpposite).K;
                      lowerOppositeLayer = U.U(lowerOpposite).K;
                    }
                    // Spans that do not overlap get one weight-1 W constraint from the lower end
                    // of one to the upper end of the other; e.g. span 2..5 against 7..9 gives
                    // W(lower, upperOpposite, 1). Overlapping spans instead tie upper to upper and
                    // lower to lower with weight 0, using W when the first layer is smaller, M
                    // when it is larger and nothing when equal; span 2..5 against 3..4 gives
                    // W(upper, upperOpposite, 0) and M(lower, lowerOpposite, 0).
                    if (lowerLayer < upperOppositeLayer)
                    {
                      W.W(this.L.O(lower), this.L.O(upperOpposite), 1);
                    }
                    else if (lowerOppositeLayer < upperLayer)
                    {
                      W.W(this.L.O(lowerOpposite), this.L.O(upper), 1);
                    }
                    else
                    {
                      if (upperLayer < upperOppositeLayer)
                      {
                        W.W(this.L.O(upper), this.L.O(upperOpposite), 0);
                      }
                      else if (upperLayer > upperOppositeLayer)
                      {
                        W.M(this.L.O(upper), this.L.O(upperOpposite), 0);
                      }
                      if (lowerLayer < lowerOppositeLayer)
                      {
                        W.W(this.L.O(lower), this.L.O(lowerOpposite), 0);
                      }
                      else if (lowerLayer > lowerOppositeLayer)
                      {
                        W.M(this.L.O(lower), this.L.O(lowerOpposite), 0);
                      }
                    }
                  }
                  handled.Z(edge, true);
                }
                edges.P();
              }
            }
          }
          nodes.P();
        }
        R.LL(handled);
        hierarchy.H();
      }

      /// <summary>
      /// Finds the nearest common ancestor of R and L, counting each node as its own ancestor.
      /// Ancestors of R are marked in an array indexed by node Z, then L's chain is walked upward
      /// until a marked node appears. E.g. a and b both in group g give g, and if a is inside b the
      /// result is b. Returns null when either node is null or the chains never meet.
      /// </summary>
      private static VAR R(VAR R, VAR L, EKL S)
      {
        if (R == L)
        {
          return R;
        }
        if (R != null && L != null)
        {
          int[] ancestorMarks = new int[R.D.XA];
          VAR ancestor = R;
          while (ancestor != null)
          {
            ancestorMarks[ancestor.Z]++;
            ancestor = S.J(ancestor);
          }
          VAR candidate;
          for (candidate = L; candidate != null; candidate = S.J(candidate))
          {
            if (ancestorMarks[candidate.Z] > 0)
            {
              return candidate;
            }
          }
          return null;
        }
        return null;
      }
    }
    
    /// <summary>
    /// Layers a graph whose nodes may be grouped. When the monitor allows it, each group's content
    /// is layered separately and its layers are spliced into the parent layering in place of the
    /// layer that held the group; otherwise the whole graph goes to T.R in one pass.
    /// </summary>
    private class MTR : ISR
    {
      private ISR hx;
      private ISR S;
      private BXR U;
      private KRR W;
      private CTL M;
      private CTL I;
      private bool J;
      private WIR L;
      
      private readonly DTR T;

      public MTR(DTR R, ISR L, ISR S, BXR U, KRR W, bool M)
      {
        T = R;
        this.hx = L;
        this.S = S;
        this.U = U;
        this.W = W;
        this.J = M;
      }

      /// <summary>
      /// Answers a node with its parent in the hierarchy, and null with null.
      /// </summary>
      private sealed class WTR : UB
      {
        private readonly EKL W;

        public WTR(EKL R)
        {
          W = R;
        }
        public override object O(object R)
        {
          if (R == null)
          {
            return null;
          }
          return W.J((VAR) R);
        }
      }
      
      /// <summary>
      /// Takes one of three paths. Without a monitor provider it runs T.R with no monitor. With RL
      /// set and EKL.AR false it runs the recursive group layering. Any other monitor is closed
      /// with P and then passed to T.R.
      /// </summary>
      public virtual void VC(JCR R, HTR L, ETR S)
      {
        BXR monitorProvider = R.IR(DTR.K);
        if (monitorProvider != null)
        {
          TVR monitor = (TVR) monitorProvider.O(R);
          monitor.H();
          if (monitor.RL && !EKL.AR(R))
          {
            EKL hierarchy = new EKL(R);
            this.L = new MIR((QIR) T.M());
            BXR parentProvider = new MTR.WTR(hierarchy);
            TDL groupGraph = new TDL(R, parentProvider);
            YXR addedEdges = new YXR();
            // When J is set, each edge for which edgeHierarchy.D is false gets an extra edge
            // between what edgeHierarchy.P returns for each end and their common ancestor. These
            // edges exist only while layering runs. The edge list is copied first because edges
            // are added during the walk.
            if (J)
            {
              EKL edgeHierarchy = new EKL(R);
              try
              {
                DXR sourceAncestors = new KRA();
                DXR targetAncestors = new KRA();
                PXR edges = new YXR(R.GA()).ZA();
                while (edges.Q)
                {
                  OXR edge = edges.UR;
                  if (!edgeHierarchy.D(edge))
                  {
                    sourceAncestors.Clear();
                    targetAncestors.Clear();
                    VAR source = edge.Q;
                    VAR target = edge.P;
                    for (VAR ancestor = edgeHierarchy.J(source); ancestor != edgeHierarchy.T; ancestor = edgeHierarchy.J(ancestor))
                    {
                      sourceAncestors.K(ancestor);
                    }
                    for (VAR ancestor = edgeHierarchy.J(target); ancestor != edgeHierarchy.T; ancestor = edgeHierarchy.J(ancestor))
                    {
                      targetAncestors.K(ancestor);
                    }
                    int shared = 0;
                    // The ancestor lists are collected from the node upward, so this loop compares
                    // them from their last, outermost entries.
                    while (shared < sourceAncestors.Count && shared < targetAncestors.Count
                           && sourceAncestors.UA(sourceAncestors.Count - 1 - shared) == targetAncestors.UA(targetAncestors.Count - 1 - shared))
                    {
                      shared++;
                    }
                    VAR commonAncestor;
                    // shared counts matching ancestors from the outermost inward, so index Count -
                    // shared holds the innermost one both lists share. With source ancestors g2,
                    // g1 and target ancestors g3, g1, shared is 1 and the result is g1. When
                    // nothing is shared, the hierarchy's T is used.
                    if (shared > 0)
                    {
                      commonAncestor = (VAR) sourceAncestors.UA(sourceAncestors.Count - shared);
                    }
                    else
                    {
                      commonAncestor = edgeHierarchy.T;
                    }
                    VAR sourceRepresentative = edgeHierarchy.P(source, commonAncestor);
                    VAR targetRepresentative = edgeHierarchy.P(target, commonAncestor);
                    addedEdges.K(R.GR(sourceRepresentative, targetRepresentative));
                  }
                  edges.P();
                }
              }
              finally
              {
                edgeHierarchy.H();
              }
            }
            this.R(R, null, L, hierarchy, groupGraph, S);
            PXR addedCursor = addedEdges.ZA();
            while (addedCursor.Q)
            {
              R.DR(addedCursor.UR);
              addedCursor.P();
            }
            hierarchy.H();
            monitor.P();
            return ;
          }
          monitor.P();
          T.R(R, this.U, this.hx, L, S, this.S, this.W, monitor, null);
        }
        else
        {
          T.R(R, this.U, this.hx, L, S, this.S, this.W, null, null);
          return ;
        }
      }

      /// <summary>
      /// Layers the content of group L (null for the top level) into S. Boundary edges of L's child
      /// groups are first rewired onto the group node. The inner layerer hx then assigns layers,
      /// and the edges are restored. Each group found in a layer is then layered recursively, and a
      /// layer with expanded groups is replaced by the merged sub-layers.
      /// </summary>
      private void R(JCR R, VAR L, HTR S, EKL U, TDL W, ETR M)
      {
        this.R(R, U, U.O(L));
        W.O(L);
        // The calls on state and on W bracket the inner layering; state.L and W.P both run before
        // the edges are restored.
        WJA state = T.XP();
        state.R(R);
        DTR.UTR buffers = T.L(R, this.U);
        hx.VC(R, S, M);
        T.L(R, S);
        if (U.G(L))
        {
          T.R(this.S, R, S, M, buffers, (EXR) this.W, U, L);
        }
        else
        {
          T.R(this.S, R, S, M, buffers, (EXR) this.W, null);
        }
        state.L(R);
        W.P();
        this.R(R);
        int layerIndex = 0;
        while (layerIndex < S.V())
        {
          NTR layer = S.W(layerIndex);
          TAR layerNodes = layer.O;
          HTR mergedLayers = S.U();
          TAR plainNodes = new TAR();
          bool hasSubLayers = false;
          IRR nodes = layerNodes.EA();
          while (nodes.Q)
          {
            VAR node = nodes.IR;
            if (U.G(node))
            {
              HTR subLayers = S.U();
              this.R(R, node, subLayers, U, W, M);
              // A group that produced no sub-layers stays in this layer like a plain node.
              if (subLayers.V() > 0)
              {
                this.L.L(R, M, subLayers, mergedLayers);
                hasSubLayers = true;
              }
              else
              {
                plainNodes.K(node);
              }
            }
            else
            {
              plainNodes.K(node);
            }
            nodes.P();
          }
          if (!hasSubLayers)
          {
            layerIndex++;
            continue;
          }
          int mergedCount = mergedLayers.V();
          int targetIndex = 0;
          // T.M() decides which merged layer receives the plain nodes: 18 selects the first, 34
          // the last, 66 the middle (mergedCount / 2, so index 2 of 5), and any other value leaves
          // index 0.
          switch ((sbyte) T.M())
          {
            case 18:
              targetIndex = 0;
              break;
            case 34:
              targetIndex = mergedCount - 1;
              break;
            case 66:
              targetIndex = mergedCount / 2;
              break;
          }
          IRR plainCursor = plainNodes.EA();
          while (plainCursor.Q)
          {
            VAR plainNode = plainCursor.IR;
            mergedLayers.W(targetIndex).J(plainNode);
            plainCursor.P();
          }
          // Merged layers are inserted from layerIndex onward, pushing the old layer to layerIndex
          // + mergedCount. The index then skips past the new layers and removes the old one. E.g.
          // a layer at 3 with two merged layers gives new layers 3 and 4, the old one at 5 is
          // removed, and the scan continues at 5.
          for (int offset = 0; offset < mergedCount; offset++)
          {
            NTR merged = mergedLayers.W(offset);
            NTR inserted = S.M(merged.K, layerIndex + offset);
            IRR mergedNodes = merged.O.EA();
            while (mergedNodes.Q)
            {
              VAR mergedNode = mergedNodes.IR;
              inserted.J(mergedNode);
              mergedNodes.P();
            }
          }
          layerIndex += mergedCount;
          S.I(layerIndex);
        }
      }

      /// <summary>
      /// Adds every descendant of L to S depth first, each child followed by its own descendants.
      /// </summary>
      private void R(EKL R, VAR L, TAR S)
      {
        TAR children = R.O(L);
        IRR cursor = children.EA();
        while (cursor.Q)
        {
          VAR child = cursor.IR;
          S.K(child);
          if (R.G(child))
          {
            this.R(R, child, S);
          }
          cursor.P();
        }
      }

      private void R(JCR R, EKL L, TAR S)
      {
        this.M = new OOL();
        this.I = new OOL();
        IRR groups = S.EA();
        while (groups.Q)
        {
          VAR group = groups.IR;
          if (L.G(group))
          {
            TAR descendants = new TAR();
            this.R(L, group, descendants);
            YXR outEdges = new YXR();
            YXR inEdges = new YXR();
            IRR descendantCursor = descendants.EA();
            while (descendantCursor.Q)
            {
              VAR descendant = descendantCursor.IR;
              inEdges.G((ZY) descendant.ZR());
              outEdges.G((ZY) descendant.QR());
              descendantCursor.P();
            }
            PXR inCursor = inEdges.ZA();
            while (inCursor.Q)
            {
              OXR inEdge = inCursor.UR;
              if (inEdge.Q != group)
              {
                this.M.G(inEdge, inEdge.P);
                R.YR(inEdge, inEdge.Q, group);
              }
              inCursor.P();
            }
            PXR outCursor = outEdges.ZA();
            while (outCursor.Q)
            {
              OXR outEdge = outCursor.UR;
              if (outEdge.P != group)
              {
                this.I.G(outEdge, outEdge.Q);
                R.YR(outEdge, group, outEdge.P);
              }
              outCursor.P();
            }
          }
          groups.P();
        }
      }

      /// <summary>
      /// Restores sources from I, then targets from M, over a copied edge list. Each YR call keeps
      /// the edge's other current end, so an edge rewired at both ends gets both back; edges in
      /// neither map are left alone.
      /// </summary>
      private void R(JCR R)
      {
        YXR edges = new YXR(R.GA());
        PXR cursor = edges.ZA();
        while (cursor.Q)
        {
          OXR edge = cursor.UR;
          VAR originalSource = (VAR) this.I.K(edge);
          if (originalSource != null)
          {
            R.YR(edge, originalSource, edge.P);
          }
          cursor.P();
        }
        cursor = edges.ZA();
        while (cursor.Q)
        {
          OXR edge = cursor.UR;
          VAR originalTarget = (VAR) this.M.K(edge);
          if (originalTarget != null)
          {
            R.YR(edge, edge.Q, originalTarget);
          }
          cursor.P();
        }
      }
    }
  }
}
