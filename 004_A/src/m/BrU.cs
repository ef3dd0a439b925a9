/*
 * Keeps the content of fixed group nodes inside those groups during a layout. BrU.EE wires the
 * pieces into the given Bat. BrL calls B.gr first and then places each fixed group's content into
 * the group's inset rectangle. BrO.Fy builds a constraint list for each node and registers it with
 * the Bat through a WsM stage. WsV later calls BrO.O to dispose that map and remove the stage
 * again. Wss is the border-repelling constraint BrO puts around each fixed group, and Brp is an
 * optimizer step that walks the nodes in an order it keeps permuting.
 */
using System;

namespace M {

  /// <summary>
  /// Simple group layout that keeps the content of fixed group nodes within their groups.
  /// </summary>
  sealed class BrU : BBd {

    /// <summary>
    /// Data provider key that marks the group nodes whose content is kept fixed.
    /// </summary>
    public static readonly object M = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

    /// <summary>
    /// One BrO instance goes both to b.b and into the WsV given to b.K, so the cleanup acts on the
    /// same map and WsM stage that this state created; separate instances would leave that stage
    /// registered.
    /// </summary>
    public override void EE(Bat b) {
      base.EE(b);
      m(b, typeof (BBj));
      b.S(new BrL());
      
      BrO state = new BrO(b);  // State pseudo stage.
      b.b(state);
      b.K(new WsV(state));  // Stage that cleans up the state afterwards.
    }
    
    /// <summary>
    /// Helper stage that resets the state after the core layout.
    /// </summary>
    private sealed class WsV : Ban {
      private readonly BrO state;
      
      public WsV(BrO state) {
        this.state = state;
      }
      
      /// <inheritdoc />
      public void Fy(BaM context, Bae graph) {
        // Disposes the constraint map on the graph and removes the WsM stage from the core stage;
        // each step is skipped when its field is null.
        state.O(graph);
      }
      
    }
    
  }

  /// <summary>
  /// Part of the FixedGroupingStage that handles the pre- and postprocessing.
  /// </summary>
  sealed class BrO : Ban {
    /// <summary>
    /// coreStage receives the WsM stage in Fy and gives it back in O.
    /// </summary>
    private readonly Bat coreStage;
    /// <summary>
    /// Created by every Fy that gets past the no-group check and released only in O, so O has to
    /// follow each such Fy.
    /// </summary>
    private rS constraintMap;
    private WsM constraintStage;  // Stage that provides the collected constraints to the core layout.
    
    internal BrO(Bat coreStage) {
      this.coreStage = coreStage;
    }
    
    /// <summary>
    /// Falls back to Gq.p(true) when the graph has no data for BrU.M, so Fy always has a provider;
    /// BrL instead returns early when that key is missing.
    /// </summary>
    private Bx m(rH g) {
      Bx provider = g.gJ(BrU.M);
      if (provider == null) {
        provider = Gq.p(true);
      }
      return provider;
    }
    
    public void Fy(BaM context, Bae G) {
      rH graph = G.@do();
      if (FH.R(graph)) {
          // Nothing to do.
        return;
      }

      Bx insetsProvider = graph.gJ(Sv.U);
      constraintMap = graph.Mr();
      FH grouping = new FH(graph);
      rS groupConstraints = graph.Mr();    // Constraints that keep the content inside a fixed group.
      rS groupRepulsion = graph.Mr();      // Constraints that keep other nodes away from a fixed group.
      rv topLevelRepulsion = new rv();
      // Used when no insets provider is set or it yields null for a group.
      rd defaultInsets = new rd(5, 5, 5, 5);
            
      Bx fixedGroups = m(graph);
      int fixedGroupCount = 0;
      for (rG k = graph.Mg(); k.I; k.X()) {
        rF node = k.a;
        if (!grouping.j(node)) {
          continue;   // Skip the normal nodes.
        }
        if (!fixedGroups.z(node)) {
          continue; // Skip the groups that are not fixed.
        }
        fixedGroupCount++;
        rd insets = defaultInsets;
        if (insetsProvider != null) {
          rd nodeInsets = re.Jr(insetsProvider.I(node));
          if (nodeInsets != null) {
            insets = nodeInsets;
          }
        }
        // U and K shift the origin, while U + du and K + p shrink the size: a group at (0, 0) of
        // 100 by 60 with the default insets gives the inner rectangle (5, 5, 90, 50).
        double x = graph.h(node) + insets.U;
        double y = graph.j(node) + insets.K;
        double w = graph.Y(node) - insets.U - insets.du;
        double h = graph.K(node) - insets.K - insets.p;
        // The band is a tenth of the shorter inner side, so 90 by 50 gives 5.
        double repelWidth = Math.Min(w, h)/10;
        // The inner constraint starts a fresh list for this group; the repulsion of nested fixed
        // groups is appended to it in the next pass.
        Bap inner = new Bap(new BBz(x, y, w, h, repelWidth), Bap.G, 0, 1);
        inner.b(10);
        rv constraints = new rv(1);
        constraints.Add(inner);
        groupConstraints.E(node, constraints);
        
        // The outer Wss rectangle is the group bounds grown by repelWidth on every side, so the
        // example group gives (-5, -5, 110, 70) with a band of 5.
        Bap outer = new Bap(new BrO.Wss(graph.h(node) - repelWidth, graph.j(node) - repelWidth,
          graph.Y(node) + 2*repelWidth, graph.K(node) + 2*repelWidth, repelWidth), Bap.D, 0, 1);
        outer.a(Bap.I);
        outer.b(10);
        groupRepulsion.E(node, outer);
        // The second pass below skips fixed groups whose state reports hz().
        G.XH(node).d(1);
        G.XH(node).b(true);
      }
      
      // With no fixed group, no constraints are handed over and no WsM stage is added, but the
      // empty constraintMap still waits for O.
      if (fixedGroupCount > 0) {
          // Nested fixed groups are kept away from each other within their nearest fixed ancestor;
          // the repulsion of fixed groups with no fixed ancestor is shared by nodes that have none.
        for (rG i = graph.Mg(); i.I; i.X()) {
          rF node = i.a;
          if (!grouping.j(node)) {
            continue;
          }
          if (!fixedGroups.z(node)) {
            continue;
          }
          rF parent = grouping.L(node);
          // Reaching grouping.k ends the walk up the parents and means no ancestor is fixed.
          while (parent != grouping.k && !fixedGroups.z(parent)) {
            parent = grouping.L(parent);
          }
          if (parent != grouping.k) {
            ((rv) groupConstraints.I(parent)).Add(groupRepulsion.I(node));
          } else {
            topLevelRepulsion.Add(groupRepulsion.I(node));
          }
        }

          // Every node gets the constraints of its nearest fixed ancestor.
        for (rG i = graph.Mg(); i.I; i.X()) {
          rF node = i.a;
          Bae.WVT nodeState = G.XH(node);
          // A fixed group whose state reports hz() gets no entry; otherwise it takes its
          // ancestor's list like any other node, and nodes sharing an ancestor share one list
          // object.
          if (nodeState.hz() && fixedGroups.z(node)) {
            continue;
          }
          rF parent = grouping.L(node);
          while (parent != grouping.k && !fixedGroups.z(parent)) {
            parent = grouping.L(parent);
          }
          if (parent == grouping.k) {
            constraintMap.E(node, topLevelRepulsion);
          } else {
            constraintMap.E(node, groupConstraints.I(parent));
          }
        }

          // Edges that connect fixed groups get a suitable length.
        for (rB edges = graph.Me(); edges.I; edges.X()) {
          Bz edge = edges.x;
          // Edges for which grouping.U is true keep their settings.
          if (grouping.U(edge)) {
            continue;
          }
          rF sourceGroup = grouping.L(edge.R);
          rF targetGroup = grouping.L(edge.m);
          bool sourceFixed = sourceGroup != grouping.k && fixedGroups.z(sourceGroup);
          bool targetFixed = targetGroup != grouping.k && fixedGroups.z(targetGroup);
          if (sourceFixed && targetFixed) {
            if (sourceGroup != targetGroup) {
              double sx = graph.N(sourceGroup), sy = graph.S(sourceGroup);
              double tx = graph.N(targetGroup), ty = graph.S(targetGroup);
              // Example: groups at (0, 0) and (30, 40) give an edge length of 50.
              double distance = Math.Sqrt((tx - sx)*(tx - sx) + (ty - sy)*(ty - sy));
              G.XH(edge).a(distance);
            }
          } else if (targetFixed) {
            if (sourceGroup == grouping.k) {
              // An edge from a top-level node into a fixed group gets 0.3 times the group's half
              // diagonal: 100 by 60 gives about 58.3 and a length of about 17.5. Edges between a
              // fixed group and a node in a non-fixed group are left unchanged.
              double halfWidth = graph.Y(targetGroup)/2, halfHeight = graph.K(targetGroup)/2;
              G.XH(edge).a(Math.Sqrt(halfWidth*halfWidth + halfHeight*halfHeight)*0.3);
            }
          } else if (sourceFixed) {
            if (targetGroup == grouping.k) {
              double halfWidth = graph.Y(sourceGroup)/2, halfHeight = graph.K(sourceGroup)/2;
              G.XH(edge).a(Math.Sqrt(halfWidth*halfWidth + halfHeight*halfHeight)*0.3);
            }
          }
        }

        // The core stage reads the constraints through this WsM until O removes it.
        constraintStage = new WsM(constraintMap);
        coreStage.a(constraintStage);
      }

      // Only constraintMap outlives Fy; the two helper maps are released here on every path past
      // the no-group check.
      graph.NC(groupConstraints);
      graph.NC(groupRepulsion);
      
      grouping.O();
    }

    /// <summary>
    /// Both fields are nulled after release, so a second call does nothing.
    /// </summary>
    internal void O(Bae G) {
      if (constraintMap != null) {
        G.@do().NC(constraintMap);
        constraintMap = null;
      }
      if (constraintStage != null) {
        coreStage.b(constraintStage);
        constraintStage = null;
      }
    }

    
    /// <summary>
    /// Stage that provides the node constraints collected before the core layout.
    /// </summary>
    internal sealed class WsM : BrK {
      private Bx Y;
      
      internal WsM(Bx mapper) {
        Y = mapper;
      }
      /// <inheritdoc />
      protected override Bx kM(rH graph) {
        // Returns the same map for whatever graph is passed in.
        return Y;
      }
    }
    
    /// <summary>
    /// Constraint that repels nodes from the border of a rectangle.
    /// </summary>
    internal sealed class Wss : Baj {
      // The rectangle
      private double width, height,
        x, y,
        centerX, centerY;


      /// <summary>
      /// Every setter below also recomputes the matching center coordinate, so MM can use centerX
      /// and centerY directly.
      /// </summary>
      public void m(double x, double y, double w, double h) {
        this.x = x;
        this.y = y;
        width = w;
        height = h;

        centerX = this.x + width/2.0;
        centerY = this.y + height/2.0;
      }

      public double e() {
        return repelWidth;
      }

      public void d(double value) {
        repelWidth = value;
      }

      public double b() {
        return height;
      }

      public void b(double value) {
        height = value;
        centerY = y + value/2.0;
      }

      public double c() {
        return width;
      }

      public void e(double value) {
        width = value;
        centerX = x + value/2.0;
      }

      public double a() {
        return x;
      }

      public void a(double value) {
        x = value;
        centerX = value + width/2.0;
      }

      public double d() {
        return y;
      }

      public void c(double value) {
        y = value;
        centerY = value + height/2.0;
      }

      /// <summary>
      /// Band width used by the parameterless constructor.
      /// </summary>
      private double repelWidth = 50;


      public Wss() {
        centerX = x + width/2.0;
        centerY = y + height/2.0;
      }

      public Wss(double x, double y, double width, double height, double repelWidth) {
        centerX = this.x + this.width/2.0;
        centerY = this.y + this.height/2.0;

        m(x, y, width, height);
        this.repelWidth = repelWidth;
      }



      /// <summary>
      /// Fills d according to the zone that holds the position from m.h0(). Outside the rectangle d
      /// is reset with oq. In the inner area, more than repelWidth from the border, it gets the
      /// center offset and oP. On a side strip it gets the distance to that side divided by
      /// repelWidth. A corner square goes to the rounded-corner block. With zero or negative width
      /// or height, d is returned untouched.
      /// </summary>
      public Bad MM(Baq m, BaM o, BaI d) {
        Bad k = m.h0();
        if (width > 0) {
          if (height > 0) {
            double innerWidth = width - 2*repelWidth;
            double innerHeight = height - 2*repelWidth;
        
            // The position relative to the center.
            double dx = k.ex() - centerX;
            double dy = k.ez() - centerY;
            
            if (Math.Abs(dx) > width/2 || Math.Abs(dy) > height/2) {
              d.oq();
              return d;
            }
            if (Math.Abs(dx) <= innerWidth/2 && Math.Abs(dy) <= innerHeight/2) {
              d.Mn(dx, dy, 0);
              d.oP();
              return d;
            }
            double distX = 0, distY = 0;
            if (dx > innerWidth/2) {
              // Positive on the right strip and negative on the left, at most repelWidth in
              // magnitude.
              distX = width/2 - dx;
              if (Math.Abs(dy) <= innerHeight/2) {
                d.Mn(distX/repelWidth, 0, 0);
                return d;
              }
            } else if (dx < -innerWidth/2) {
              distX = -width/2 - dx;
              if (Math.Abs(dy) <= innerHeight/2) {
                d.Mn(distX/repelWidth, 0, 0);
                return d;
              }
            }
            if (dy > innerHeight/2) {
              distY = height/2 - dy;
              if (Math.Abs(dx) <= innerWidth/2) {
                d.Mn(0, distY/repelWidth, 0);
                return d;
              }
            } else if (dy < -innerHeight/2) {
              distY = -height/2 - dy;
              if (Math.Abs(dx) <= innerWidth/2) {
                d.Mn(0, distY/repelWidth, 0);
                return d;
              }
            }
            {
              // Only reached when the point lies beyond the inner area on both axes. Example with
              // width 100, height 60 and band 10: offset (45, 25) gives distX = distY = 5 and dist
              // ≈ 7.07, so d gets (5, 5) and weight ≈ 0.29; offset (48, 28) gives dist ≈ 11.3 >
              // 10, so d is reset.
              double cornerX = repelWidth - Math.Abs(distX), cornerY = repelWidth - Math.Abs(distY),
                dist = Math.Sqrt(cornerX*cornerX + cornerY*cornerY);
              if (dist > repelWidth) {
                d.oq();
                return d;
              }
              d.Mn(distX, distY, 0);
              d.oP();
              d.EM(1.0 - dist/repelWidth);
              return d;
            }
          }
        }
        return d;
      }
    }
  }

  /// <summary>
  /// Layout stage that places the content of fixed group nodes within the bounds of these groups.
  /// </summary>
  sealed class BrL : Gt {

    public BrL() {
    }


    /// <inheritdoc />
    public override bool gc(rH graph) {
      return true;
    }

    /// <inheritdoc />
    public override void gr(rH graph) {
      // Runs B first when set, so the placement below works on what B.gr leaves.
      if (B != null) {
        B.gr(graph);
      }
      Bx insetsProvider = graph.gJ(Sv.U);
      Bx filter = graph.gJ(BrU.M);
      bool hasNoGroups = FH.R(graph);
      
      if (hasNoGroups) {
          // Nothing to do;
        return;
      }
      // Unlike BrO there is no fallback: without data for BrU.M nothing is placed.
      if (filter == null) {
        return;
      }
      
      rd defaultInsets = new rd(5, 5, 5, 5);
      FH grouping = new FH(graph);
      rS node2FixedGroup = graph.Mr();
      GS visited = new GS();
      rr fixedGroups = new rr();
      for (rG i = graph.Mg(); i.I; i.X()) {
        rF node = i.a;
        // A group enters fixedGroups only when visited.Add reports it as new.
        if (grouping.j(node) && filter.z(node)) {
          if (visited.Add(node)) {
            fixedGroups.Add(node);
          }
          continue;
        }
        
        // Find the nearest fixed ancestor.
        rF parent = grouping.L(node);
        while (parent != grouping.k && !filter.z(parent)) {
          parent = grouping.L(parent);
        }
        // The stored value is grouping.k when no ancestor is fixed.
        node2FixedGroup.E(node, parent);
      }
      
      // core gets the node-to-group map, is told about each group through C before that group is
      // placed, and f runs once after all groups.
      KW core = new KW(graph, node2FixedGroup);
      for (rG i = fixedGroups.R(); i.I; i.X()) {
        rF g = i.a;
        core.C(g);
        rd insets = defaultInsets;
        if (insetsProvider != null) {
          rd groupInsets = re.Jr(insetsProvider.I(g));
          if (groupInsets != null) {
            insets = groupInsets;
          }
        }
        double x = graph.h(g) + insets.U;
        double y = graph.j(g) + insets.K;
        double w = graph.Y(g) - insets.U - insets.du;
        double h = graph.K(g) - insets.K - insets.p;
        GI stageState = new GI(graph);
        // When Brj.bzt data exists, the nodes it rejects are passed to stageState.Mg before pF.k,
        // and stageState.S is called afterwards, anew for every group.
        Bx included = graph.gJ(Brj.bzt);
        if (included != null) {
          for (rG k = graph.Mg(); k.I; k.X()) {
            rF node = k.a;
            if (!included.z(node)) {
              stageState.Mg(node);
            }
          }
        }
        
        pF.k(graph, x, y, w, h);
        
        if (included != null) stageState.S();
      }
      core.f();
      
      graph.NC(node2FixedGroup);
      
      grouping.O();
    }
  
  }

  /// <summary>
  /// Optimizer step that processes the nodes in a permuted order.
  /// </summary>
  sealed class Brp : BBO {
    
    internal Brp() : this(false) {
    }

    /// <summary>
    /// The visiting order, rebuilt when null or when layout.de() differs from stamp.
    /// </summary>
    private rF[] nodes;
    
    /// <summary>
    /// Lowers the jump threshold in hierarchic mode: 0.25 makes it 1.75 times dp().
    /// </summary>
    private double overlapRatio = 0.25;

    internal Brp(bool oDoHierarchic) {
      forceBuffer = new Bax ();
      constraintBuffer = new Bax ();
      hierarchic = oDoHierarchic;
    }
    
    public double b() {
      return overlapRatio;
    }
    
    public void a(double value) {
      overlapRatio = value;
    }

    public bool a() { 
      return hierarchic; 
    } 
    
    public void a(bool value) { 
      hierarchic = value; 
    }
    private int stamp;

    /// <summary>
    /// Clearing nodes and setting stamp to -1 forces CreateOrder on the next Ec.
    /// </summary>
    public override void on() {
      nodes = null;
      stamp = -1;
    }

    public override void Ec(BaM f) {
      Bae layout = f.R();
      if (nodes == null || stamp != layout.de()) {
        nodes = CreateOrder(layout);
      }
      for (int index = 0; index < nodes.Length; index++) {
        Bae.WVT state = layout.XH(nodes[index]);
        // Nodes whose h9() is not 1 get the constraint pass and a reorder; the others only get V
        // and a fresh value from E.ow.
        if (state.h9() != 1) {
          p(state, f);
          // Swaps change the rest of the current pass: a node moved to a later index is visited
          // again.
          Permute(index, state, f);
        } else {
          state.V();
          state.e(E.ow(state, f));
        }
      }
    }
    
    
    private void Permute(int f, Baq g, BaM h) {
      double threshold = h.d().dp(), value = g.h6();
      if (!hierarchic) {
        // Non-hierarchic mode always swaps with the index from h.j().Mu(f + 1); Swap ignores equal
        // indices.
        Swap(f, h.j().Mu(f + 1));
      }
      else {
        if (value > threshold*(2 - overlapRatio)) {
          // Example: 10 entries, jumpDistance 4 and f = 7 give the partner (7 + 4 + 1) % 10 = 2.
          Swap(f, (f + jumpDistance + 1)%nodes.Length);
        }
        if (nodes.Length > 2) {
          if (h.j().a(0, 2) == 1) {
            // Each index comes from its own call to h.j().a, taken modulo the array length.
            Swap(h.j().a(f + 1, f + jumpDistance)%nodes.Length, h.j().a(f + 1, f + jumpDistance)%nodes.Length);
          }
        }
      }
    }
    
    private bool hierarchic;
    private int jumpDistance;

    private BaI forceBuffer;
    private BaI constraintBuffer;

    /// <summary>
    /// Applies each Baj from y in turn with a cleared constraintBuffer, stores MM's result through
    /// gx.d and calls the two a hooks around it; then sets e from E.ow and collects forces into a
    /// cleared forceBuffer through byx.Mu.
    /// </summary>
    protected void p(Bae.WVT gx, BaM fi) {
      gx.V();
      for (int i = 0; i < y.l; i++) {
        Baj constraint = (Baj) y.B(i);
        constraintBuffer.oq();
        a(gx);
        gx.d(constraint.MM(gx, fi, constraintBuffer));
        a(constraint);
      }
      gx.e(E.ow(gx, fi));
      forceBuffer.oq();
      byx.Mu(gx, fi, forceBuffer);
    }

    private rF[] CreateOrder(Bae f) {
      stamp = f.de();
      // Integer division: l = 10 gives a jumpDistance of 4.
      jumpDistance = (((zaldaNia.jalsaTro.Algorithms.Graph) (f.@do())).l/3) + 1;
          
      return f.@do().MM();
    }

    /// <summary>
    /// Empty hooks called before and after each constraint in p.
    /// </summary>
    protected void a(Bae.WVT gx) {
      //Template method
    }

    protected void a(Baj rQ) {
      //Template method.
    }
    
    private void Swap(int f, int g) {
      if (f != g) {
        rF j = nodes[g];
        nodes[g] = nodes[f];
        nodes[f] = j;
      }
    }
    
  }
}
