/*
 * Routes edges in two phases, a path strategy and then a distribution strategy, which the
 * constructor creates keyed to the affected-edges key JN. Node sizes are checked before routing. A
 * zero width or height makes RF return false and makes PF throw. PF marks the graph under
 * NodeSizeCheckedKey while it runs, so any check requested while the mark is set is skipped. PF
 * removes the mark only if it set it.
 */
namespace A {
  public class TYE : JG {
    private YCE pathStrategy;
    private YCE distributionStrategy;
    
    private static readonly string NodeSizeCheckedKey = "y.layout.router.CHANNEL_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";
    public TYE() {
      WOE pathStage = new WOE();
      pathStage.JN = JN;
      pathStrategy = pathStage;
      VGE distributionStage = new VGE();
      distributionStage.JN = JN;
      distributionStrategy = distributionStage;
    }
    
    public static readonly object JN = "y.layout.router.ChannelEdgeRouter.AFFECTED_EDGES";
    
    public override bool RF(FZE graph) {
      // A size failure is turned into false instead of being thrown. Otherwise the answer comes
      // from the core AV, and a missing core counts as able to route.
      if (graph.RE(NodeSizeCheckedKey) == null) {
        try {
          CheckNodeSizes(graph);
        } catch (System.ArgumentException) {
          return false;
        }
      }
      YCE core = AV;
      return core == null || core.RF(graph);
    }

    public override void PF(FZE graph) {
      bool marked = false;
      if (graph.RE(NodeSizeCheckedKey) == null) {
        CheckNodeSizes(graph);
        // Setting the mark makes later checks skip while routing runs. The flag records that this
        // call owns the mark and must clear it.
        graph.LC(NodeSizeCheckedKey, TDC.L((object)true));
        marked = true;
      }
      TK(graph);
      // The path phase runs only when SS is positive. An MYE strategy is wrapped in an FOE before
      // it runs.
      if (graph.SS > 0 && pathStrategy != null) {
        if (pathStrategy is MYE) {
          new FOE(pathStrategy).PF(graph);
        } else {
          pathStrategy.PF(graph);
        }
      }
      if (distributionStrategy != null) {
        distributionStrategy.PF(graph);
      }
      if (marked) {
        graph.TC(NodeSizeCheckedKey);
      }
    }
    
    private void CheckNodeSizes(FZE graph) {
      CheckNodeSizes((OX)graph, (KZE)graph);
    }
    
    private void CheckNodeSizes(OX graph, KZE layout) {
      // If the graph has no group-node map, a constant false map is used, so every node gets the
      // plain FK check.
      OBE groupNodes = graph.RE(GIC.L);
      if (groupNodes == null) {
        groupNodes = TDC.L((object)false);
      }
      HG nodes = graph.NE();
      while(true) {
        if (nodes.I) {
          object node = nodes.Z();
          if (groupNodes.M(node)) {
            VK(layout, node);
          } else {
            FK(layout, node);
          }
        } else {
          break;
        }
      }
    }

    /// <summary> Checks the size of the given node and throws an
    /// <code>ArgumentException</code> if its width or height is zero. </summary>
    protected virtual void FK(KZE layout, object node) {
      FQE size = layout.IC(node);
      if (size.F == 0d || size.V == 0d) {
        throw new System.ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
      }
    }
    
    /// <summary>
    /// Applies the same zero-size rule as FK, but only to group nodes. Both checks are virtual, so
    /// a subclass can change either rule on its own.
    /// </summary>
    protected virtual void VK(KZE layout, object node) {
      FQE size = layout.IC(node);
      if (size.F == 0d || size.V == 0d) {
        throw new System.ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
      }
    }
    
    public virtual YCE MEE {
      get {
        return pathStrategy;
      }
      set {
        pathStrategy = value;
      }
    }
    
    public virtual YCE DEE {
      get {
        return distributionStrategy;
      }
      set {
        distributionStrategy = value;
      }
    }
    
    public class LYE : MYE {
      private object affectedEdgesKey;
      public LYE() {
        affectedEdgesKey = TYE.JN;
      }
  
      public override bool RF(FZE graph) {
        YCE core = AV;
        return core == null || core.RF(graph);
      }
      
      public override void PF(FZE graph) {
        // If the graph holds data under this stage's key, that key becomes FT and MF is set to
        // POE.P. Otherwise MF is set to POE.S. The previous FT is put back after the base routing.
        TK(graph);
        // setting new affectedEdgesDpKey for subsequent stages
        object oldKey = FT;
        if (graph.RE(affectedEdgesKey) != null) {
          MF = POE.P;
          FT = affectedEdgesKey;
        } else {
          MF = POE.S;
        }
        
        // Turns off "AllowRigModification" and QSE before the base routing runs.
        this.QEE("AllowRigModification", (object)false);
        QSE = false;
        base.PF(graph);
        // restore old key
        FT = oldKey;
      }
      
      /// <summary>
      /// Defaults to the outer TYE.JN key. Inside this class, this property takes the place of that
      /// static name.
      /// </summary>
      public virtual object JN {
        get {
          return affectedEdgesKey;
        }
        set {
          affectedEdgesKey = value;
        }
      }
    }
  }
}
