/*
 * Computes a force-directed layout of a graph's nodes, simulated in three dimensions, and writes
 * back only X and Y. Gv prepares the node data through PrepareGroupedGraph (grouped graphs) or
 * Initialize, then repeatedly picks a movable node with NextNode, sums jitter, gravity, planar,
 * edge and repulsion forces for it, adapts its heat and moves it. The loop stops when the total
 * heat falls below a threshold, a step cap is reached, time runs out or the run is aborted; then
 * WriteCoordinates and RestoreGroupedGraph always run. nodeInfos, movableNodes, the running heat
 * and centre sums and the stamp counter are shared by all the force methods, so they must be set
 * up before the loop and kept consistent by Move and UpdateHeat. The nested GroupStage wraps the
 * core layout so that group nodes can be laid out under the chosen group policy.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace p {

  public class Lyy : Uj {

    /// <summary>
    /// Key passed to nh to get the provider whose L(node) tells which nodes are marked; with a
    /// nonzero scope it limits which nodes move, and Initialize throws InvalidOperationException if
    /// that scope is set but no provider is registered.
    /// </summary>
    public static readonly System.Object cam = "SPHERE_OF_ACTION_NODES";

    /// <summary>
    /// Key of the provider that names fixed groups; PrepareGroupedGraph treats a group as fixed
    /// when L(group) is true, and GroupStage registers a temporary provider under this key when
    /// none exists and the policy X is 1.
    /// </summary>
    public static readonly System.Object can =
      "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";

    /// <summary>
    /// Key of per-edge preferred lengths read with J(edge) in GetEdgeLength; a value above zero
    /// replaces preferredEdgeLength, and the mere presence of this provider makes Initialize switch
    /// to per-edge force constants.
    /// </summary>
    public static readonly System.Object cap = "OrganicLayouter.EDGE_LENGTH_DATA";

    /// <summary>
    /// Stored value of u: 0 lets every node move, 1 moves marked nodes plus unmarked nodes fewer
    /// than five distance steps away, and 2 moves only marked nodes.
    /// </summary>
    private sbyte scope;
    private double finalTemperatureFactor;
    /// <summary>
    /// Running sum of Heat over movableNodes, filled by Initialize and kept current by UpdateHeat,
    /// which takes out the old heat before adding the new one; Gv stops once it is no longer above
    /// stopHeat.
    /// </summary>
    private double heatSum;
    /// <summary>
    /// Running sum of squared heats over movableNodes, kept in step with heatSum; AddPlanarForce
    /// divides by it, so the pull towards the common plane grows as the nodes cool.
    /// </summary>
    private double squaredHeatSum;
    /// <summary>
    /// Sum of the X, Y and Z positions of all movable nodes; Move adds every displacement to it, so
    /// dividing by movableNodes.Length yields the current centre without rescanning the nodes.
    /// </summary>
    private Force centerSum;
    /// <summary>
    /// Upper bound for a node's Heat, applied in UpdateHeat and used when Initialize derives the
    /// start heat.
    /// </summary>
    private double maximumHeat;
    /// <summary>
    /// Visit counter that is raised once for each force evaluation; nodes carrying the current
    /// value are skipped by the repulsion passes because their interaction was already handled
    /// through an edge.
    /// </summary>
    private int stamp;
    private aq graph;
    /// <summary>
    /// Layout data for every node, indexed by the node's Q value, including nodes that never move.
    /// </summary>
    private NodeInfo[] nodeInfos;
    private int nodeCount;
    /// <summary>
    /// The nodes that may move; NextNode keeps reordering this array, and its length is the divisor
    /// for every centre and heat average.
    /// </summary>
    private NodeInfo[] movableNodes;

    /// <summary>
    /// The random number generator used to generate random values.
    /// </summary>
    private kB random;

    /// <summary>
    /// User-set gravity strength; Initialize scales it by the preferred edge length into gravity.
    /// </summary>
    private double gravityFactor;
    /// <summary>
    /// Per-step gravity coefficient, gravityFactor / (6 × preferredEdgeLength); with factor 1 and
    /// length 80 it is 1/480, about 0.00208, and zero disables AddGravity entirely.
    /// </summary>
    private double gravity;
    private LF timer;
    /// <summary>
    /// Attraction constant derived in Initialize from preferredEdgeLength and the attraction
    /// exponent through MM.yQ.j; used by AddAttractionForces.
    /// </summary>
    private double attractionConstant;
    /// <summary>
    /// Repulsion constant derived in Initialize from preferredEdgeLength and the repulsion exponent
    /// through MM.yQ.j; used by both repulsion passes.
    /// </summary>
    private double repulsionConstant;
    /// <summary>
    /// Per-edge attraction constants indexed by edge.R, filled only when useEdgeData is set, from
    /// the length that GetEdgeLength returns.
    /// </summary>
    private double[] edgeAttraction;
    /// <summary>
    /// Per-edge repulsion constants indexed by edge.R; AddEdgeForces subtracts them from the edge
    /// factor, which folds the repulsion between edge neighbours into the edge force.
    /// </summary>
    private double[] edgeRepulsion;
    private bool subgraphStageEnabled;
    private bool deterministic;
    /// <summary>
    /// Group hierarchy built from the graph in PrepareGroupedGraph; it is null for ungrouped
    /// graphs, and WriteCoordinates relies on that null test.
    /// </summary>
    private kU grouping;
    /// <summary>
    /// Auxiliary edges that PrepareGroupedGraph adds between a node and each of its ancestor
    /// groups; they are removed again on failure or in RestoreGroupedGraph.
    /// </summary>
    private nQ groupEdges;
    /// <summary>
    /// Edges whose two ends share the same topmost fixed group; they are hidden during the layout
    /// and restored with shifted bends afterwards.
    /// </summary>
    private nQ hiddenEdges;
    /// <summary>
    /// Bounds of each fixed group as they were before the layout, so RestoreGroupedGraph can shift
    /// the bends of hidden edges by the distance the group moved.
    /// </summary>
    private nc fixedGroupBounds;
    /// <summary>
    /// Edge classes indexed by edge.R: 0 ordinary, 1 auxiliary edge to the group reached by one
    /// grouping.l step, 2 auxiliary edge to a higher group (ignored by the force passes), 3 other
    /// edge for which grouping.sX is false.
    /// </summary>
    private sbyte[] edgeKinds;
    /// <summary>
    /// Attraction constant for kind 3 edges and fixed-group edges, derived from preferredEdgeLength
    /// and groupExponent.
    /// </summary>
    private double groupAttraction;
    /// <summary>
    /// Scale of the pull along kind 1 edges, derived from the compactness T and preferredEdgeLength
    /// in PrepareGroupedGraph.
    /// </summary>
    private double groupCompactnessFactor;
    private xO groupBoundsCalculator;

    /// <summary>
    /// For every node the index of its topmost fixed ancestor group, or a negative value
    /// if the node does not lie inside a fixed group.
    /// </summary>
    private int[] fixedGroupIds;

    /// <summary>
    /// Stored value of X, read by GroupStage to choose how groups are handled.
    /// </summary>
    private sbyte groupNodePolicy;
    /// <summary>
    /// Stored value of I; the default 1 makes every NodeInfo start at the origin.
    /// </summary>
    private sbyte initialPlacement = 1;
    /// <summary>
    /// Multiplied by preferredEdgeLength to form the start heat; with the defaults 0.65 × 80 = 52.
    /// </summary>
    private double initialTemperature = 0.65;
    private double preferredEdgeLength = 80d;
    /// <summary>
    /// Scales the step cap in Gv, which grows with the square of the number of movable nodes.
    /// </summary>
    private double iterationFactor = 3d;
    private bool considerNodeSizes = true;
    /// <summary>
    /// Chooses between the per-edge force methods and the simple ones; Initialize always overwrites
    /// this default.
    /// </summary>
    private bool useEdgeData = true;

    /// <summary>
    /// Maximum duration in milliseconds.
    /// </summary>
    private long maximumDuration = 30000L;

    /// <summary>
    /// Attraction exponent stored as sbyte; the default 1 makes the edge pull grow with the square
    /// of the gap.
    /// </summary>
    private sbyte attraction = 1;
    /// <summary>
    /// Repulsion exponent stored as sbyte; the default 1 makes the push fall with the square of the
    /// gap.
    /// </summary>
    private sbyte repulsion = 1;

    /// <summary>
    /// periodic check if time is up
    /// </summary>
    private int cancelCheckInterval = 1000;

    /// <summary>
    /// Exponent for group attraction; PrepareGroupedGraph sets it from the compactness before any
    /// force is computed.
    /// </summary>
    private int groupExponent = 1;
    /// <summary>
    /// Exponent for the pull along kind 1 edges; PrepareGroupedGraph sets it from the compactness
    /// as well.
    /// </summary>
    private int compactnessExponent = 1;
    /// <summary>
    /// Default compactness T; PrepareGroupedGraph turns 0.2 into the factor 0.011 + 10 × 0.2³ =
    /// 0.091.
    /// </summary>
    private double groupCompactness = 0.2;

    /// <summary>
    /// Registers a GroupStage that keeps a reference to this instance, so the stage reads the group
    /// policy X and the bounds calculator s when it runs rather than when it is built.
    /// </summary>
    public Lyy() {
      finalTemperatureFactor = vE.oU.n(0.1, 1d, 'M', 11);
      groupBoundsCalculator = new xW();
      base.Gu(new GroupStage(this));
      base.P = false;
      ((kE) (object) base.I).b = kZ.D;
    }

    /// <summary>
    /// The exponent of the repelling forces.
    /// </summary>
    /// <value>Range: [0,2].</value>
    public virtual int F // [0,2]
    {
      get { return repulsion; }
      set {
        if (value > 2 || value < 0)
          throw new System.ArgumentException("Repulsion must lie within [0,2]");
        // The cast to sbyte loses nothing because the check above allows only 0, 1 or 2; the force
        // passes have a dedicated branch for each of these three exponents.
        repulsion = (sbyte) value;
      }
    }

    /// <summary>
    /// The exponent of the attractive forces.
    /// </summary>
    /// <value>Range: [0,2].</value>
    public virtual int q // [0,2]
    {
      get { return attraction; }
      set {
        if (value > 2 || value < 0)
          throw new System.ArgumentException("Attraction must lie within [0,2]");
        // Stored as sbyte after the same 0 to 2 check; the value is passed to AddAttractionForces
        // as the exponent and used directly in AddEdgeForces.
        attraction = (sbyte) value;
      }
    }

    /// <summary>
    /// The calculator handed to Lnn.TKF by GroupStage when the group policy is 2.
    /// </summary>
    public virtual xO s { get { return groupBoundsCalculator; } set { groupBoundsCalculator = value; } }

    /// <summary>
    /// The compactness of group nodes.
    /// </summary>
    /// <value>Range: [0,1].</value>
    public virtual double T {
      get { return groupCompactness; } // [0,1]
      set {
        // Written as a negated range test so that NaN, which fails both comparisons, is rejected
        // too.
        if (!(value >= 0 && value <= 1)) {
          throw new System.ArgumentException(
            value + " not in [0,1]");
        }
        groupCompactness = value;
      }
    }

    public virtual Ljy X {
      get { return (Ljy) groupNodePolicy; }
      set {
        // Only Ljy.i, Ljy.s or the value 0 are accepted; GroupStage switches on the numeric values
        // 1 and 2 and passes everything else straight to the core layout.
        if (value == Ljy.i || value == Ljy.s
            || (sbyte) value == 0) {
          groupNodePolicy = (sbyte) value;
        }
        else {
          throw new System.ArgumentException(BD.TAp.C((sbyte) value, 187, 250));
        }
      }
    }

    public virtual double L {
      get { return initialTemperature; }
      set { initialTemperature = value; }
    }

    /// <summary>
    /// Final temperature factor; Gv squares it and multiplies by the number of movable nodes to
    /// obtain the stop heat.
    /// </summary>
    public virtual double n {
      get { return finalTemperatureFactor; }
      set { finalTemperatureFactor = value; }
    }

    /// <summary>
    /// Specifies whether a fixed seed is used for the random number generator.
    /// </summary>
    public virtual bool P {
      // When true, Initialize seeds kB with a constant so that repeated runs on the same input
      // draw the same values.
      get { return deterministic; }
      set { deterministic = value; }
    }

    /// <summary>
    /// When set, Gv calls the LyU stage's N before and its F after the layout of an ungrouped
    /// graph.
    /// </summary>
    public virtual bool D {
      get { return subgraphStageEnabled; }
      set { subgraphStageEnabled = value; }
    }

    public virtual double g {
      get { return gravityFactor; }
      set { gravityFactor = value; }
    }

    public virtual LjD u {
      get { return (LjD) scope; }
      set {
        scope = (sbyte) value;
        if (scope != 0)
          I = Ljg.c;
      }
    }

    public virtual Ljg I {
      get { return (Ljg) initialPlacement; }
      set { initialPlacement = (sbyte) value; }
    }

    /// <summary>
    /// The maximum duration of the layout in milliseconds.
    /// </summary>
    public virtual long MaximumDuration // in milliseconds
    {
      get { return maximumDuration; }
      set { maximumDuration = value; }
    }

    public virtual double y {
      get { return iterationFactor; }
      set { iterationFactor = value; }
    }

    /// <summary>
    /// The preferred edge length.
    /// </summary>
    public virtual int a {
      // The getter converts the stored double through nS.Ep; the setter stores the int as a
      // double.
      get { return nS.Ep(preferredEdgeLength); }
      set { preferredEdgeLength = value; }
    }

    /// <summary>
    /// Specifies whether the sizes of the nodes are taken into account.
    /// </summary>
    public virtual bool e {
      get { return considerNodeSizes; }
      set { considerNodeSizes = value; }
    }

    /// <summary>
    /// Accepts every graph, including null; Gv itself returns early on null.
    /// </summary>
    public override bool Gt(aq b) {
      return true;
    }

    /// <summary>
    /// Runs the simulated annealing loop; each step updates exactly one node chosen by NextNode, so
    /// the total work is about maxSteps force evaluations, each scanning every node once for
    /// repulsion.
    /// </summary>
    public override void Gv(aq b) {
      if (b == null) {
        return;
      }
      graph = b;
      // When kU.sb(b) is true, the graph goes through PrepareGroupedGraph and the finally block
      // restores it; otherwise the optional LyU stage brackets the run.
      bool grouped = kU.sb(b);
      LyU stage = null;
      if (grouped) {
        // PrepareGroupedGraph undoes its own graph changes when it fails, so returning here needs
        // no further cleanup.
        if (!PrepareGroupedGraph(b)) {
          return;
        }
      }
      else {
        stage = new LyU(b);
        if (D) {
          stage.N();
        }
        // On failure (no nodes, no marked node in scope 1, or no movable node) the stage is closed
        // here, because the try/finally below is never reached.
        if (!Initialize(b, null)) {
          if (D) {
            stage.F();
          }
          return;
        }
      }
      try {
        var force = new Force();
        long step = 0;
        // Step cap of iterationFactor × n² + 20n for n movable nodes; with factor 3 and 100 nodes
        // this gives 30000 + 2000 = 32000 before vE.bA.W combines it with 10000.
        long maxSteps = nS.EC(iterationFactor * Square(movableNodes.Length) + 20 * movableNodes.Length);
        maxSteps = vE.bA.W(maxSteps, 10000L, 612, 'ɋ');
        // Stop heat proportional to the number of movable nodes; with a factor of 0.5 and 100
        // nodes the loop ends once heatSum falls to 25 or lower.
        double stopHeat = finalTemperatureFactor * finalTemperatureFactor * movableNodes.Length;
        // The counter is read only after Initialize, which sets cancelCheckInterval to 1 + 100000
        // / nodeCount, so larger graphs check the timer more often.
        int countdown = cancelCheckInterval;
        try {
          try {
            while (heatSum > stopHeat && step < maxSteps) {
              // Masking with int.MaxValue keeps the argument non-negative after the long counter
              // passes int range, so the modulo in NextNode stays in range.
              NodeInfo info = NextNode((int) (step & int.MaxValue));
              // periodically test for timeout and cancel
              if (countdown-- == 0) {
                // Setting step to maxSteps does not break at once; the current node is still moved
                // and the while test then fails.
                if (timer.c() > maximumDuration) {
                  step = maxSteps;
                }
                // An AlgorithmAbortedException raised here is caught below, ending the loop
                // quietly while the finally blocks still write the coordinates.
                AlgorithmAbortedException.p();
                countdown = cancelCheckInterval;
              }
              // In scope 1 the unmarked neighbours that may move get no jitter, gravity or planar
              // force; their force starts at zero and only edge and repulsion terms act on them.
              if (scope != 1 || info.IsMovable) {
                SetJitter(info, force);
                AddGravity(info, force);
                AddPlanarForce(info, force);
              }
              else {
                force.X = force.Y = force.Z = 0d;
              }
              // SetJitter overwrites the force components, so it must run before any force is
              // added; when it is skipped, the force starts from zero.
              if (useEdgeData) {
                // AddEdgeForces must run before AddRepulsion because it raises stamp and tags the
                // current node and its edge neighbours, which AddRepulsion then skips.
                AddEdgeForces(info, force);
                AddRepulsion(info, force);
              }
              else {
                // The attraction pass stamps only the far ends of kind 1 and 2 edges, so plain
                // edge neighbours still get repulsion from AddSimpleRepulsion.
                AddAttractionForces(attraction, info, force);
                AddSimpleRepulsion(repulsion, info, force);
              }
              double length = jU.u(force.X * force.X + force.Y * force.Y + force.Z * force.Z, 'ʳ', 'ʴ');
              // UpdateHeat needs the force before Move overwrites the stored last force, since it
              // compares the new direction with the previous one.
              UpdateHeat(info, force, length);
              Move(info, force, length);
              if (grouped) {
                // With groups, the required radius of the moved node's group is refreshed first,
                // and the node's own radius then eases towards its target.
                UpdateRequiredRadius(info);
                AdjustRadius(info);
              }
              step++;
            }
          }
          catch (AlgorithmAbortedException) {
          }
        }
        finally {
          // Runs even on abort or exception, and before RestoreGroupedGraph, which needs grouping
          // and the new group bounds to shift hidden bends.
          WriteCoordinates();
        }
      }
      finally {
        // Removes the auxiliary edges, restores hidden edges and clears the group data no matter
        // how the loop ended.
        if (grouped) {
          RestoreGroupedGraph();
        }
        else if (D) {
          stage.F();
        }
      }
    }

    /// <summary>
    /// Prepares a grouped graph: marks nodes inside fixed groups, connects the other nodes
    /// to their ancestor groups, classifies the edges and initializes the node data.
    /// </summary>
    private bool PrepareGroupedGraph(aq input) {
      // Builds all the group state, then calls Initialize; when that fails, every graph change
      // made here is undone before returning false.
      graph = input;
      if (input == null)
        return false;
      grouping = new kU(input);
      groupEdges = new nx(500);
      // A null provider means no group is fixed; fixedGroupBounds and hiddenEdges then stay unset.
      Lc fixedGroups = input.nh(can);
      int[] distances = null;
      // In scope 1 the distances from the marked nodes are computed here once and handed to
      // Initialize, which then skips its own computation.
      if (scope == 1) {
        distances = new int[((Graph) input).e];
        ny distanceMap = gU.o(distances);
        vU.U((Graph) input, input.nh(cam), distanceMap);
      }
      fixedGroupIds = new int[((Graph) input).e];
      nD root = grouping.b;
      if (fixedGroups != null) {
        fixedGroupBounds = new gT();
      }
      for (ng nodes = input.gp(); ((LU) nodes).u; nodes.s()) {
        nD node = nodes.u;
        // Every node starts with -1 (not inside a fixed group); only nodes that find a fixed
        // ancestor below grouping.b get a group index.
        fixedGroupIds[node.Q] = -1;
        nD ancestor = grouping.l(node);
        // Nodes whose first grouping.l step already reaches grouping.b are top level: they get no
        // auxiliary edges and no fixed-group index.
        if (ancestor == root) {
          continue;
        }
        // The upward walk stops at the first fixed ancestor; the next loop keeps climbing so that
        // nested fixed groups map to the outermost one.
        bool hasFixedAncestor = false;
        if (fixedGroups != null) {
          while (ancestor != root) {
            if (fixedGroups.L(ancestor)) {
              hasFixedAncestor = true;
              break;
            }
            ancestor = grouping.l(ancestor);
          }
        }
        if (hasFixedAncestor) {
          // find the topmost fixed ancestor
          nD topmost = ancestor;
          for (ancestor = grouping.l(ancestor); ancestor != root; ancestor = grouping.l(ancestor)) {
            if (fixedGroups.L(ancestor)) {
              topmost = ancestor;
            }
          }
          fixedGroupIds[node.Q] = topmost.Q;
        }
        else {
          // A node outside any fixed group gets one auxiliary edge to each group on its path up to
          // grouping.b; a node two levels deep gets two edges.
          for (ancestor = grouping.l(node); ancestor != root; ancestor = grouping.l(ancestor)) {
            groupEdges.Add(input.t(node, ancestor));
          }
        }
      }
      if (fixedGroups != null) {
        // hide the edges inside fixed groups
        hiddenEdges = new nx(32);
        // The cursor is advanced before the edge is hidden, so iteration does not depend on the
        // edge that is being taken out of the graph.
        for (nL edges = input.gD(); edges.u;) {
          LZ edge = edges.X;
          edges.s();
          int sourceGroup = fixedGroupIds[edge.b.Q];
          // An edge is hidden only when both ends lie in the same topmost fixed group; edges
          // leaving a fixed group stay and pull on the group.
          if (sourceGroup >= 0 && fixedGroupIds[edge.w.Q] == sourceGroup) {
            input.nL(edge);
            hiddenEdges.Add(edge);
          }
        }
      }
      // Sized after hiding and after the auxiliary edges were added, and indexed by edge.R; the
      // auxiliary edges are classified first, so the loop below sees them as nonzero and leaves
      // them alone.
      edgeKinds = new sbyte[((Graph) input).t];
      for (int i = 0; i < groupEdges.A; i++) {
        LZ edge = (LZ) groupEdges.x(i);
        // Kind 1 marks an auxiliary edge whose target is the group reached by one grouping.l step
        // from the source; deeper ancestors give kind 2, which the force passes skip.
        if (grouping.l(edge.b) != edge.w) {
          edgeKinds[edge.R] = 2;
        }
        else {
          edgeKinds[edge.R] = 1;
        }
      }
      for (nL edges = input.gD(); edges.u; edges.s()) {
        LZ edge = edges.X;
        int index = edge.R;
        // Remaining edges stay kind 0 when grouping.sX is true for them; the others become kind 3
        // and use the group attraction constant.
        if (edgeKinds[index] == 0 && !grouping.sX(edge)) {
          edgeKinds[index] = 3;
        }
      }
      double compactness = T;
      double factor;
      // Compactness picks the exponents and scale: 0 gives group exponent 2 and factor 0.001; 0.05
      // gives factor 0.001 + 0.0005 = 0.0015; 0.2 gives 0.011 + 0.08 = 0.091; 1 gives 10.011.
      if (compactness == 0) {
        groupExponent = 2;
        compactnessExponent = 0;
        factor = 0.001;
      }
      else if (compactness < 0.1) {
        groupExponent = 0;
        compactnessExponent = 0;
        factor = 0.001 + 0.01 * compactness;
      }
      else {
        groupExponent = 0;
        compactnessExponent = 0;
        factor = 0.011 + compactness * compactness * compactness * 10d;
      }
      groupAttraction = MM.yQ.j(preferredEdgeLength, -(groupExponent + 1), 730, 733);
      groupCompactnessFactor = factor * MM.yQ.j(preferredEdgeLength, -(compactnessExponent + 1), 257, 262);
      // When Initialize fails, Gv returns before its finally block, so this branch has to dispose
      // grouping, remove the auxiliary edges still in the graph and bring the hidden edges back.
      if (!Initialize(input, distances)) {
        if (grouping != null) {
          grouping.l();
          grouping = null;
        }
        for (int i = 0; i < groupEdges.A; i++) {
          LZ edge = (LZ) groupEdges.x(i);
          if (input.nx(edge)) {
            input.e(edge);
          }
        }
        fixedGroupIds = null;
        edgeKinds = null;
        if (hiddenEdges == null) {
          return false;
        }
        for (int i = 0; i < hiddenEdges.A; i++) {
          input.nw((LZ) hiddenEdges.x(i));
        }
        hiddenEdges.Clear();
        return false;
      }
      // Tracks nodes whose position was already converted relative to a fixed group, so that no
      // child is converted twice.
      bool[] placed = new bool[((Graph) input).y];
      for (ng nodes = grouping.U(grouping.b).p(); ((LU) nodes).u; nodes.s()) {
        nD node = nodes.u;
        NodeInfo info = nodeInfos[node.Q];
        // Kind 0 is a plain node, 3 a fixed group whose content moves rigidly, and 1 a movable
        // group with children; an empty group is treated as kind 0.
        if (!grouping.F(node)) {
          info.Kind = 0;
        }
        else if (fixedGroups != null && fixedGroups.L(node)) {
          // The group's bounds are recorded before the layout so RestoreGroupedGraph can shift
          // bends by the distance the group moves.
          fixedGroupBounds.I(node, input.U(node));
          info.Kind = 3;
          Lr children = grouping.U(node);
          info.Children = children;
          if (!placed[node.Q]) {
            // children of fixed groups keep their position relative to the group
            for (Li cell = children.K; cell != null; cell = cell.e()) {
              nD child = (nD) cell.u;
              NodeInfo childInfo = nodeInfos[child.Q];
              childInfo.Parent = info;
              placed[child.Q] = true;
              // Child coordinates become offsets from the fixed group's position; every force pass
              // and WriteCoordinates add the parent's position back to recover absolute values.
              childInfo.X = input.V(child) - input.V(node);
              childInfo.Y = input.i(child) - input.i(node);
              childInfo.Z = 0d;
            }
          }
        }
        else {
          nn children = grouping.N(node);
          if (children != null && children.A != 0) {
            info.Kind = 1;
            info.Children = children;
          }
          else {
            info.Kind = 0;
          }
        }
        // Children of fixed groups already got that group as Parent above; other nodes get the
        // group reached by one grouping.l step, unless that is grouping.b.
        if (info.Parent == null && grouping.l(node) != grouping.b) {
          info.Parent = nodeInfos[grouping.l(node).Q];
        }
      }
      // Runs after every Kind is set, because the recursion keeps the stored Radius of fixed
      // groups and does not descend into them.
      CalculateGroupRadius(grouping, grouping.b);
      return true;
    }

    /// <summary>
    /// Computes the radius of the given group from the radii of its children.
    /// </summary>
    private double CalculateGroupRadius(kU groups, nD group) {
      // Recurses into non-empty, non-fixed child groups, storing each result as the child's
      // GroupRadius and Radius, so outer groups are sized from the already computed inner radii.
      nn children = groups.N(group);
      double sum = 0;
      for (Li cell = children.K; cell != null; cell = cell.e()) {
        nD child = (nD) cell.u;
        NodeInfo info = nodeInfos[child.Q];
        double radius;
        if (!groups.F(child) || groups.N(child).P || info.Kind == 3) {
          radius = nodeInfos[child.Q].Radius;
        }
        else {
          radius = CalculateGroupRadius(groups, child);
          info.GroupRadius = radius;
          info.Radius = radius;
        }
        // Each child contributes 3r²; two children of radius 10 give a sum of 600, and the
        // division below by count + 1 = 3 yields 200.
        sum += radius * radius * 3d;
      }
      double x = sum / (children.A + 1);
      x = Square(jU.u(x, 'ϣ', 'Ϥ') + preferredEdgeLength * 0.9);
      // preferredEdgeLength is added after halving, so even a group with one tiny child is given
      // at least that radius.
      return jU.u(x * children.A, 'Ώ', 'Έ') * 0.5 + preferredEdgeLength;
    }

    /// <summary>
    /// Removes the auxiliary edges, restores the hidden edges of fixed groups and moves
    /// their bends along with the group.
    /// </summary>
    private void RestoreGroupedGraph() {
      // graph.nx guards the removal, so edges that are already gone are skipped.
      if (groupEdges != null) {
        for (int i = 0; i < groupEdges.A; i++) {
          LZ edge = (LZ) groupEdges.x(i);
          if (graph.nx(edge)) {
            graph.e(edge);
          }
        }
      }
      if (hiddenEdges != null) {
        for (int i = 0; i < hiddenEdges.A; i++) {
          LZ edge = (LZ) hiddenEdges.x(i);
          graph.nw(edge);
          yP path = graph.ny(edge);
          // Only edges with bends need updating; each bend moves by the group's shift, so if the
          // group's V goes from 100 to 160 a bend at V 120 ends up at 180.
          if (path.rs() > 0) {
            // Both ends of a hidden edge lie in the same fixed group, and its source's Parent was
            // set to that group in PrepareGroupedGraph.
            nD group = nodeInfos[edge.b.Q].Parent.Node;
            Ly bounds = graph.U(group);
            Ly oldBounds = (Ly) fixedGroupBounds.rK(group);
            double dx = bounds.V - oldBounds.V;
            double dy = bounds.bi - oldBounds.bi;
            for (int k = 0; k < path.rs(); k++) {
              Ly point = path.rP(k);
              path.n(k, point.V + dx, point.bi + dy);
            }
          }
        }
      }
      // Runs UO with GroupInsetsCalculator on the restored graph after the edges are back and
      // before the group data is released.
      new UO((yr) null, (xO) new GroupInsetsCalculator()).rm(graph);
      groupEdges = null;
      fixedGroupIds = null;
      edgeKinds = null;
      if (grouping != null) {
        grouping.l();
        grouping = null;
      }
      hiddenEdges = null;
    }

    /// <summary>
    /// Creates the node data and decides which nodes may move.
    /// </summary>
    private bool Initialize(aq input, int[] distances) {
      // A graph whose e count is below 1 cannot be laid out, so Gv and PrepareGroupedGraph see
      // false and stop.
      if (input == null || ((Graph) input).e < 1) {
        return false;
      }
      graph = input;
      stamp = 1;
      timer = new LF();
      nodeCount = ((Graph) input).y;
      nodeInfos = new NodeInfo[nodeCount];
      // Check interval shrinks as the graph grows: 100 nodes give 1001 steps between timer checks,
      // 1000 nodes give 101.
      cancelCheckInterval = 1 + 100000 / nodeCount;
      gravity = gravityFactor / (preferredEdgeLength * 6d);
      attractionConstant = MM.yQ.j(preferredEdgeLength, -(attraction + 1), 30, 25);
      // Unlike the attraction constant, the repulsion constant is derived with a positive exponent
      // from the same edge length.
      repulsionConstant = MM.yQ.j(preferredEdgeLength, repulsion + 1, 504, 511);
      heatSum = 0;
      squaredHeatSum = 0;
      centerSum = new Force();
      // Heat cap formed by vE.oU.n from twenty times the preferred edge length and 10.
      maximumHeat = vE.oU.n(20d * preferredEdgeLength, 10d, 'ɐ', 534);
      if (P) {
        random = new kB(666L);
      }
      else {
        random = new kB();
      }
      double heat;
      // Start heat comes from initialTemperature × preferredEdgeLength (52 with the defaults)
      // together with maximumHeat and 0.1; for placement 2 the product is first scaled by 0.75,
      // giving 39.
      if (initialPlacement != 2) {
        heat = vE.oU.n(0.1, vE.oU.n(initialTemperature * preferredEdgeLength, maximumHeat, 'ǈ', 397), 'ʛ', 733);
      }
      else {
        heat = vE.oU.n(0.1, vE.oU.n(initialTemperature * preferredEdgeLength * 0.75, maximumHeat, 'Ʊ', 500), 'a', 39);
      }
      Lc marked = input.nh(cam);
      if ((sbyte) u != 0 && marked == null) {
        throw new InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
      }
      // Scope 1 needs the distance of each node from the marked set; it is computed here only when
      // PrepareGroupedGraph did not already supply it.
      if (distances == null && scope == 1) {
        distances = new int[nodeCount];
        ny distanceMap = gU.o(distances);
        vU.U((Graph) input, marked, distanceMap);
      }
      // This counting pass must match the creation loop below exactly, because that loop fills
      // movableNodes backwards from this count.
      int remaining = nodeCount;
      int markedCount = 0;
      switch ((sbyte) u) {
        case 1: {
          bool[] included = new bool[((Graph) input).e];
          remaining = 0;
          for (ng nodes = input.gp(); ((LU) nodes).u; nodes.s()) {
            nD node = nodes.u;
            if (fixedGroupIds != null && fixedGroupIds[node.Q] >= 0) {
              continue;
            }
            if (marked.L(node)) {
              markedCount++;
              included[node.Q] = true;
            }
            // An unmarked node counts when its distance is between 0 and 4; negative distances and
            // those of 5 or more stay fixed.
            if (marked.L(node) || distances[node.Q] >= 0 && distances[node.Q] < 5) {
              remaining++;
              included[node.Q] = true;
            }
          }
          // With no marked node outside fixed groups there is nothing to lay out, so Initialize
          // reports failure.
          if (markedCount < 1) {
            return false;
          }
          for (nL edges = input.gD(); edges.u; edges.s()) {
            LZ edge = edges.X;
            if (included[edge.b.Q] || included[edge.w.Q]) {
              yx.Y(input, edge);
            }
          }
          break;
        }
        case 0:
          yx.p(input);
          // Every node counts as movable except those inside fixed groups.
          if (fixedGroupIds != null) {
            for (int i = 0; i < fixedGroupIds.Length; i++) {
              if (fixedGroupIds[i] >= 0) {
                remaining--;
              }
            }
          }
          break;
        case 2:
          remaining = 0;
          for (nL edges = input.gD(); edges.u; edges.s()) {
            LZ edge = edges.X;
            if (marked.L(edge.b) || marked.L(edge.w)) {
              yx.Y(input, edge);
            }
          }
          for (ng nodes = input.gp(); ((LU) nodes).u; nodes.s()) {
            nD node = nodes.u;
            if (marked.L(node) && (fixedGroupIds == null || fixedGroupIds[node.Q] < 0)) {
              remaining++;
            }
          }
          break;
      }
      // Filled from the end with --remaining, so after a consistent pass the index has counted
      // down to exactly zero.
      movableNodes = new NodeInfo[remaining];
      for (ng nodes = input.gp(); ((LU) nodes).u; nodes.s()) {
        nD node = nodes.u;
        NodeInfo info;
        switch (scope) {
          case 2:
            if (!marked.L(node)) {
              info = new NodeInfo(node, 0d, false, preferredEdgeLength, nodeCount, random, input, initialPlacement);
            }
            else {
              info = new NodeInfo(node, heat, true, preferredEdgeLength, nodeCount, random, input, initialPlacement);
              if (fixedGroupIds != null && fixedGroupIds[node.Q] >= 0) {
                info.Heat = 0d;
              }
              else {
                movableNodes[--remaining] = info;
              }
            }
            break;
          case 1:
            if (!marked.L(node)) {
              // Unmarked nodes in scope 1 start cooler the farther they are: distance 3 gives heat
              // / 5. Depth is kept for the cooling in UpdateHeat.
              info = new NodeInfo(node, heat / (distances[node.Q] + 2), false, preferredEdgeLength, nodeCount, random, input, initialPlacement);
              info.Depth = distances[node.Q];
              if (fixedGroupIds != null && fixedGroupIds[node.Q] >= 0
                  || distances[node.Q] >= 5 || distances[node.Q] < 0) {
                info.Heat = 0d;
              }
              else {
                movableNodes[--remaining] = info;
              }
            }
            else {
              info = new NodeInfo(node, heat, true, preferredEdgeLength, nodeCount, random, input, initialPlacement);
              if (fixedGroupIds != null && fixedGroupIds[node.Q] >= 0) {
                info.Heat = 0d;
              }
              else {
                movableNodes[--remaining] = info;
              }
            }
            break;
          default:
            info = new NodeInfo(node, heat, true, preferredEdgeLength, nodeCount, random, input, initialPlacement);
            // Nodes inside fixed groups have zero heat and a flat Z and are never placed in
            // movableNodes; they move only along with their group.
            if (fixedGroupIds != null && fixedGroupIds[node.Q] >= 0) {
              info.Heat = 0d;
              info.Z = 0d;
            }
            else {
              movableNodes[--remaining] = info;
            }
            break;
        }
        nodeInfos[node.Q] = info;
      }
      // The running totals start from the movable nodes only, matching the nodes that Move and
      // UpdateHeat later touch.
      for (int i = 0; i < movableNodes.Length; i++) {
        NodeInfo info = movableNodes[i];
        heatSum += info.Heat;
        squaredHeatSum += Square(info.Heat);
        centerSum.X += info.X;
        centerSum.Y += info.Y;
        centerSum.Z += info.Z;
      }
      // Any count left over means the counting pass and the creation loop disagree about which
      // nodes may move.
      if (remaining > 0) {
        throw new Exception("Unexpected number of nodes allocated!");
      }
      // Per-edge constants are needed either for lengths from the cap provider or, in scope 1, to
      // keep edges between unmarked nodes near their current length.
      if (input.nh(cap) != null || scope == 1) {
        useEdgeData = true;
        edgeAttraction = new double[((Graph) input).t];
        edgeRepulsion = new double[((Graph) input).t];
        for (nL edges = input.gD(); edges.u; edges.s()) {
          LZ edge = edges.X;
          // GetEdgeLength reads node radii from nodeInfos, so this loop must come after every
          // NodeInfo has been created.
          double length = GetEdgeLength(edge);
          edgeAttraction[edge.R] = MM.yQ.j(length, -(attraction + 1), 244, 243);
          edgeRepulsion[edge.R] = MM.yQ.j(length, repulsion + 1, 460, 459);
        }
      }
      else {
        useEdgeData = false;
      }
      if ((sbyte) u != 0) {
        // With a nonzero scope, marked nodes are moved next to their neighbours before the
        // simulation starts.
        CenterNodes();
      }
      // Returns false when no node may move, for example when every node lies inside a fixed
      // group.
      return movableNodes.Length > 0;
    }

    private static long Square(int b) {
      // Widens to long before multiplying, so 50000 squared gives 2.5 billion instead of
      // overflowing int.
      return (long) b * b;
    }

    /// <summary>
    /// Places nodes at the average position of their neighbors.
    /// </summary>
    private void CenterNodes() {
      // Breadth-first spread over the marked nodes: the seeds are marked nodes adjacent to at
      // least one unmarked node, and marked nodes not reachable from such a seed keep their
      // initial position.
      Lr queue = new Lr();
      ny states = graph.gn();
      object queued = new object(), done = new object();
      Lc marked = graph.nh(cam);
      for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s()) {
        nD node = nodes.u;
        if (marked.L(node)) {
          continue;
        }
        for (ng neighbors = node.so(); ((LU) neighbors).u; neighbors.s()) {
          nD neighbor = neighbors.u;
          // Each marked node is queued at most once, because it is tagged as queued before it is
          // added.
          if (marked.L(neighbor) && states.n(neighbor) == null) {
            states.n(neighbor, queued);
            queue.c(neighbor);
          }
        }
      }
      while (!queue.P) {
        nD node = (nD) queue.c();
        int count = 0, sumX = 0, sumY = 0;
        for (ng neighbors = node.so(); ((LU) neighbors).u; neighbors.s()) {
          nD neighbor = neighbors.u;
          // Marked neighbours found while processing are queued, so the averaging moves outwards
          // from the unmarked region.
          if (states.n(neighbor) == null && marked.L(neighbor)) {
            states.n(neighbor, queued);
            queue.c(neighbor);
          }
          // Only unmarked neighbours and neighbours already averaged count toward the average; a
          // node with none keeps its position.
          if (!marked.L(neighbor) || states.n(neighbor) == done) {
            sumX = (int) (sumX + nodeInfos[neighbor.Q].X);
            sumY = (int) (sumY + nodeInfos[neighbor.Q].Y);
            count++;
          }
        }
        if (count > 0) {
          // compute average
          nodeInfos[node.Q].X = sumX / count;
          nodeInfos[node.Q].Y = sumY / count;
        }
        // Tagging the node as done lets nodes processed later include it in their averages.
        states.n(node, done);
      }
      // The node map obtained from graph.gn above is handed back here once the pass is over.
      graph.RS(states);
    }

    /// <summary>
    /// Chooses the node that gets updated next.
    /// </summary>
    private NodeInfo NextNode(int step) {
      // Partial Fisher-Yates shuffle: within each round of count steps every movable node is
      // picked exactly once, in random order.
      int count = movableNodes.Length;
      // With 3 nodes, steps 0, 1 and 2 draw from positions 0..2, 0..1 and 0..0 and swap the pick
      // into positions 2, 1 and 0; step 3 starts a new round over all three.
      int last = count - step % count - 1;
      int index = random.Br(last + 1);
      NodeInfo info = movableNodes[index];
      movableNodes[index] = movableNodes[last];
      movableNodes[last] = info;
      return info;
    }

    /// <summary>
    /// Adds the forces of the edges at the given node using the individual edge data.
    /// </summary>
    private void AddEdgeForces(NodeInfo info, Force force) {
      double fx = 0, fy = 0, fz = 0;
      // A fresh stamp per call lets AddRepulsionOf recognise the current node and the neighbours
      // reached here without clearing any flags.
      stamp++;
      info.Stamp = stamp;
      double childFactor;
      // For a movable group, the ratio of required to current group radius is passed through
      // MM.yQ.j with exponent 3 and scaled by groupCompactnessFactor to strengthen the pull on its
      // children.
      if (info.Children != null && info.GroupRadius > 0d) {
        childFactor = MM.yQ.j(info.RequiredRadius / info.GroupRadius, 3d, 536, 543) * groupCompactnessFactor;
      }
      else {
        childFactor = 0d;
      }
      bool hasEdgeKinds = edgeKinds != null;
      // A fixed group also feels the edges that cross its border; grouping.ss and grouping.so
      // supply them, and its children's relative positions are offset by the group's own position.
      if (info.Kind == 3) {
        for (Li cell = grouping.ss(info.Node).K; cell != null; cell = cell.e()) {
          LZ edge = (LZ) cell.u;
          NodeInfo source = nodeInfos[edge.b.Q];
          NodeInfo target = nodeInfos[edge.w.Q];
          target.Stamp = stamp;
          double dx, dy, dz;
          if (source.Parent != null && source.Parent.Kind == 3) {
            dx = source.Parent.X + source.X - (info.X + target.X);
            dy = source.Parent.Y + source.Y - (info.Y + target.Y);
            dz = source.Parent.Z + source.Z - (info.Z + target.Z);
          }
          else {
            dx = source.X - (info.X + target.X);
            dy = source.Y - (info.Y + target.Y);
            dz = source.Z - (info.Z + target.Z);
          }
          double squared = dx * dx + dy * dy + dz * dz;
          double factor;
          if (!considerNodeSizes) {
            factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 277, 274);
          }
          else {
            double distance = jU.u(squared, 'ɲ', 'ɵ');
            double gap = distance - (source.Radius + target.Radius);
            // Overlapping ends contribute nothing, so a fixed group is never pulled further into a
            // node that already touches it.
            if (gap <= 0d) {
              continue;
            }
            factor = groupAttraction * MM.yQ.j(gap, groupExponent + 1, 886, 881) / distance;
          }
          fx += dx * factor;
          fy += dy * factor;
          fz += dz * factor;
        }
        for (Li cell = grouping.so(info.Node).K; cell != null; cell = cell.e()) {
          LZ edge = (LZ) cell.u;
          NodeInfo target = nodeInfos[edge.w.Q];
          NodeInfo source = nodeInfos[edge.b.Q];
          source.Stamp = stamp;
          double dx, dy, dz;
          if (target.Parent != null && target.Parent.Kind == 3) {
            dx = target.Parent.X + target.X - (info.X + source.X);
            dy = target.Parent.Y + target.Y - (info.Y + source.Y);
            dz = target.Parent.Z + target.Z - (info.Z + source.Z);
          }
          else {
            dx = target.X - (info.X + source.X);
            dy = target.Y - (info.Y + source.Y);
            dz = target.Z - (info.Z + source.Z);
          }
          double squared = dx * dx + dy * dy + dz * dz;
          double factor;
          if (!considerNodeSizes) {
            factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 718, 713);
          }
          else {
            double distance = jU.u(squared, '\r', '\n');
            double gap = distance - (target.Radius + source.Radius);
            if (gap <= 0d) {
              continue;
            }
            factor = groupAttraction * MM.yQ.j(gap, groupExponent + 1, 947, 948) / distance;
          }
          fx += dx * factor;
          fy += dy * factor;
          fz += dz * factor;
        }
      }
      // The edges listed from info.Node.P have their far end at edge.b; the loop from info.Node.v
      // below handles edges whose far end is edge.w.
      for (LZ edge = info.Node.P; edge != null; edge = edge.n) {
        NodeInfo other = nodeInfos[edge.b.Q];
        other.Stamp = stamp;
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        // A neighbour inside a fixed group stores its position relative to that group, so the
        // group's position is added to get the absolute offset.
        if (parent == null || parent.Kind != 3) {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        else {
          dx = parent.X + other.X - info.X;
          dy = parent.Y + other.Y - info.Y;
          dz = parent.Z + other.Z - info.Z;
        }
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        // Coincident nodes give no direction, so the edge is skipped instead of dividing by zero.
        if (distance == 0d) {
          continue;
        }
        double gap;
        if (considerNodeSizes) {
          gap = vE.oU.n(1e-06, distance - (info.Radius + other.Radius), 'Å', 131);
        }
        else {
          gap = distance;
        }
        double factor;
        // Auxiliary and kind 3 edges use the group constants; kind 2 edges are skipped entirely
        // because only the link to the group reached by one step should pull.
        if (hasEdgeKinds && edgeKinds[edge.R] != 0) {
          switch (edgeKinds[edge.R]) {
            case 1:
              factor = childFactor * MM.yQ.j(distance, compactnessExponent + 1, 437, 434);
              break;
            case 2:
              continue;
            case 3:
              factor = groupAttraction * MM.yQ.j(distance, groupExponent + 1, 134, 129);
              switch (repulsion) {
                case 0:
                  factor -= edgeRepulsion[edge.R] / gap;
                  break;
                case 1:
                  factor -= edgeRepulsion[edge.R] / (gap * gap);
                  break;
                case 2:
                  factor -= edgeRepulsion[edge.R] / (gap * gap * gap);
                  break;
                default:
                  factor -= edgeRepulsion[edge.R] / MM.yQ.j(gap, repulsion + 1, 807, 800);
                  break;
              }
              break;
            default:
              factor = 0d;
              break;
          }
        }
        else {
          // Net edge factor is gapᵃ⁺¹ × A − R / gapʳ⁺¹; with exponents 1, A = 0.0001, R = 1000 and
          // a gap of 40 it is 0.16 − 0.625 = −0.465, so the nodes push apart until the gap grows.
          switch (attraction) {
            case 0:
              factor = gap * edgeAttraction[edge.R];
              break;
            case 1:
              factor = gap * gap * edgeAttraction[edge.R];
              break;
            case 2:
              factor = gap * gap * gap * edgeAttraction[edge.R];
              break;
            default:
              factor = MM.yQ.j(gap, attraction + 1, 240, 247) * edgeAttraction[edge.R];
              break;
          }
          switch (repulsion) {
            case 0:
              factor -= edgeRepulsion[edge.R] / gap;
              break;
            case 1:
              factor -= edgeRepulsion[edge.R] / (gap * gap);
              break;
            case 2:
              factor -= edgeRepulsion[edge.R] / (gap * gap * gap);
              break;
            default:
              factor -= edgeRepulsion[edge.R] / MM.yQ.j(gap, repulsion + 1, 915, 916);
              break;
          }
        }
        // Dividing by distance turns dx, dy, dz into a unit direction, so the force along the edge
        // has magnitude equal to the factor.
        factor /= distance;
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      for (LZ edge = info.Node.v; edge != null; edge = edge.K) {
        NodeInfo other = nodeInfos[edge.w.Q];
        other.Stamp = stamp;
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        if (parent == null || parent.Kind != 3) {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        else {
          dx = parent.X + other.X - info.X;
          dy = parent.Y + other.Y - info.Y;
          dz = parent.Z + other.Z - info.Z;
        }
        double distance = jU.u(dx * dx + dy * dy + dz * dz, 'γ', 'δ');
        if (distance == 0d) {
          continue;
        }
        double gap;
        if (considerNodeSizes) {
          gap = vE.oU.n(1e-06, distance - (info.Radius + other.Radius), 'ͷ', 817);
        }
        else {
          gap = distance;
        }
        double factor;
        if (hasEdgeKinds && edgeKinds[edge.R] != 0) {
          switch (edgeKinds[edge.R]) {
            case 1:
              // Uses the far end's radius ratio: for these edges the far end is the group, so both
              // loops scale the pull by the group's required-to-current radius ratio.
              factor = MM.yQ.j(other.RequiredRadius / other.GroupRadius, 3d, 455, 448) * groupCompactnessFactor
                       * MM.yQ.j(distance, compactnessExponent + 1, 783, 776);
              break;
            case 2:
              continue;
            case 3:
              factor = groupAttraction * MM.yQ.j(distance, groupExponent + 1, 573, 570);
              switch (repulsion) {
                case 0:
                  factor -= edgeRepulsion[edge.R] / gap;
                  break;
                case 1:
                  factor -= edgeRepulsion[edge.R] / (gap * gap);
                  break;
                case 2:
                  factor -= edgeRepulsion[edge.R] / (gap * gap * gap);
                  break;
                default:
                  factor -= edgeRepulsion[edge.R] / MM.yQ.j(gap, repulsion + 1, 606, 601);
                  break;
              }
              break;
            default:
              factor = 0d;
              break;
          }
        }
        else {
          switch (attraction) {
            case 0:
              factor = gap * edgeAttraction[edge.R];
              break;
            case 1:
              factor = gap * gap * edgeAttraction[edge.R];
              break;
            case 2:
              factor = gap * gap * gap * edgeAttraction[edge.R];
              break;
            default:
              factor = MM.yQ.j(gap, attraction + 1, 96, 103) * edgeAttraction[edge.R];
              break;
          }
          switch (repulsion) {
            case 0:
              factor -= edgeRepulsion[edge.R] / gap;
              break;
            case 1:
              factor -= edgeRepulsion[edge.R] / (gap * gap);
              break;
            case 2:
              factor -= edgeRepulsion[edge.R] / (gap * gap * gap);
              break;
            default:
              factor -= edgeRepulsion[edge.R] / MM.yQ.j(gap, repulsion + 1, 391, 384);
              break;
          }
        }
        factor /= distance;
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      force.X += fx;
      force.Y += fy;
      force.Z += fz;
    }

    /// <summary>
    /// Adds the repelling forces at the given node and, for fixed groups, at its children.
    /// </summary>
    private void AddRepulsion(NodeInfo info, Force force) {
      // A fixed group's children keep relative positions; each is briefly moved to absolute
      // coordinates and given the group's stamp, so the group's edge neighbours are skipped, then
      // restored after its repulsion is added.
      if (info != null && info.Kind == 3) {
        for (Li cell = info.Children.K; cell != null; cell = cell.e()) {
          NodeInfo child = nodeInfos[((nD) cell.u).Q];
          double x = child.X, y = child.Y, z = child.Z;
          child.X += info.X;
          child.Y += info.Y;
          child.Z += info.Z;
          child.Stamp = info.Stamp;
          AddRepulsionOf(child, force);
          child.X = x;
          child.Y = y;
          child.Z = z;
        }
      }
      // The group node itself is handled last; for ordinary nodes this is the only call.
      AddRepulsionOf(info, force);
    }

    private void AddRepulsionOf(NodeInfo info, Force force) {
      double fx = 0, fy = 0, fz = 0;
      // Every node is visited, so one call costs time proportional to nodeCount and a full run
      // costs roughly maxSteps × nodeCount.
      for (int index = nodeCount - 1; index >= 0; index--) {
        NodeInfo other = nodeInfos[index];
        // skip yourself and the nodes already handled
        if (other.Stamp == info.Stamp) {
          continue;
        }
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        if (parent == null || parent.Kind != 3) {
          dx = info.X - other.X;
          dy = info.Y - other.Y;
          dz = info.Z - other.Z;
        }
        else {
          // Nodes inside the same fixed group as the current node, or inside the current fixed
          // group itself, move rigidly together, so they must not push each other.
          if (parent == info || parent == info.Parent) {
            continue;
          }
          dx = info.X - (parent.X + other.X);
          dy = info.Y - (parent.Y + other.Y);
          dz = info.Z - (parent.Z + other.Z);
        }
        double squared = dx * dx + dy * dy + dz * dz;
        if (squared == 0d) {
          continue;
        }
        double distance = jU.u(squared, 'ô', 'ó');
        double gap;
        if (considerNodeSizes) {
          gap = vE.oU.n(1e-06, distance - (info.Radius + other.Radius), '\u007F', 57);
        }
        else {
          gap = distance;
        }
        double factor;
        // The factor C / (gapʳ⁺¹ × distance) includes the division by distance; with r = 1, C =
        // 1000 and gap = distance = 20 it is 1000 / 8000 = 0.125, applied to dx, dy, dz.
        switch (repulsion) {
          case 0:
            factor = repulsionConstant / (gap * distance);
            break;
          case 1:
            factor = repulsionConstant / (gap * gap * distance);
            break;
          case 2:
            factor = repulsionConstant / (gap * gap * gap * distance);
            break;
          default:
            factor = repulsionConstant / (MM.yQ.j(gap, repulsion + 1, 574, 569) * distance);
            break;
        }
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      force.X += fx;
      force.Y += fy;
      force.Z += fz;
    }

    /// <summary>
    /// Adds the attractive forces of the edges at the given node.
    /// </summary>
    private void AddAttractionForces(int exponent, NodeInfo info, Force force) {
      double fx = 0, fy = 0, fz = 0;
      stamp++;
      info.Stamp = stamp;
      double childFactor;
      // Only movable groups (kind 1) pull their children harder as they exceed their group radius;
      // fixed groups get no child factor.
      if (info.Kind == 1) {
        childFactor = MM.yQ.j(info.RequiredRadius / info.GroupRadius, 3d, 71, 64) * groupCompactnessFactor;
      }
      else {
        childFactor = 0d;
      }
      bool hasEdgeKinds = edgeKinds != null;
      if (info.Kind == 3) {
        for (Li cell = grouping.ss(info.Node).K; cell != null; cell = cell.e()) {
          LZ edge = (LZ) cell.u;
          NodeInfo source = nodeInfos[edge.b.Q];
          NodeInfo target = nodeInfos[edge.w.Q];
          target.Stamp = stamp;
          double dx, dy, dz;
          if (source.Parent != null && source.Parent.Kind == 3) {
            dx = source.Parent.X + source.X - (info.X + target.X);
            dy = source.Parent.Y + source.Y - (info.Y + target.Y);
            dz = source.Parent.Z + source.Z - (info.Z + target.Z);
          }
          else {
            dx = source.X - (info.X + target.X);
            dy = source.Y - (info.Y + target.Y);
            dz = source.Z - (info.Z + target.Z);
          }
          double squared = dx * dx + dy * dy + dz * dz;
          double factor;
          if (!considerNodeSizes) {
            factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 888, 895);
          }
          else {
            double distance = jU.u(squared, 'ʥ', 'ʢ');
            double gap = distance - (source.Radius + target.Radius);
            if (gap <= 0d) {
              continue;
            }
            factor = groupAttraction * Math.Pow(gap, groupExponent + 1) / distance;
          }
          fx += dx * factor;
          fy += dy * factor;
          fz += dz * factor;
        }
        for (Li cell = grouping.so(info.Node).K; cell != null; cell = cell.e()) {
          LZ edge = (LZ) cell.u;
          NodeInfo target = nodeInfos[edge.w.Q];
          NodeInfo source = nodeInfos[edge.b.Q];
          source.Stamp = stamp;
          double dx, dy, dz;
          if (target.Parent != null && target.Parent.Kind == 3) {
            dx = target.Parent.X + target.X - (info.X + source.X);
            dy = target.Parent.Y + target.Y - (info.Y + source.Y);
            dz = target.Parent.Z + target.Z - (info.Z + source.Z);
          }
          else {
            dx = target.X - (info.X + source.X);
            dy = target.Y - (info.Y + source.Y);
            dz = target.Z - (info.Z + source.Z);
          }
          double squared = dx * dx + dy * dy + dz * dz;
          double factor;
          if (!considerNodeSizes) {
            factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 375, 368);
          }
          else {
            double distance = jU.u(squared, 'p', 'w');
            double gap = distance - (target.Radius + source.Radius);
            if (gap <= 0d) {
              continue;
            }
            factor = groupAttraction * MM.yQ.j(gap, groupExponent + 1, 244, 243) / distance;
          }
          fx += dx * factor;
          fy += dy * factor;
          fz += dz * factor;
        }
      }
      for (LZ edge = info.Node.P; edge != null; edge = edge.n) {
        NodeInfo other = nodeInfos[edge.b.Q];
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        if (parent == null || parent.Kind != 3) {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        else {
          dx = parent.X + other.X - info.X;
          dy = parent.Y + other.Y - info.Y;
          dz = parent.Z + other.Z - info.Z;
        }
        double squared = dx * dx + dy * dy + dz * dz;
        double factor;
        // Kind 1 and 2 edges stamp the far end so the repulsion pass skips it; kind 3 and plain
        // edges leave it unstamped, so those neighbours are still repelled.
        if (hasEdgeKinds && edgeKinds[edge.R] != 0) {
          switch (edgeKinds[edge.R]) {
            case 1:
              other.Stamp = stamp;
              factor = childFactor * MM.yQ.j(squared, compactnessExponent * 0.5, 160, 167);
              break;
            case 3:
              if (!considerNodeSizes) {
                factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 83, 84);
              }
              else {
                double distance = jU.u(squared, 'ͬ', 'ͫ');
                double gap = distance - (other.Radius + info.Radius);
                if (!(gap > 0d)) {
                  continue;
                }
                factor = groupAttraction * MM.yQ.j(gap, groupExponent + 1, 356, 355) / distance;
              }
              break;
            case 2:
              other.Stamp = stamp;
              continue;
            default:
              continue;
          }
        }
        else if (!considerNodeSizes) {
          // Without node sizes the factor multiplies the unnormalised dx, so exponent 0 gives a
          // pull that grows linearly with distance and exponent 2 one that grows with its cube.
          switch (exponent) {
            case 0:
              factor = attractionConstant;
              break;
            case 1:
              factor = attractionConstant * jU.u(squared, 'Ə', 'ƈ');
              break;
            case 2:
              factor = attractionConstant * squared;
              break;
            default:
              factor = attractionConstant * MM.yQ.j(squared, exponent * 0.5, 653, 650);
              break;
          }
        }
        else {
          double distance = jU.u(squared, 'ʶ', 'ʱ');
          double gap = distance - (other.Radius + info.Radius);
          if (gap <= 0d) {
            continue;
          }
          switch (exponent) {
            case 0:
              factor = gap * attractionConstant / distance;
              break;
            case 1:
              factor = gap * gap * attractionConstant / distance;
              break;
            case 2:
              factor = gap * gap * gap * attractionConstant / distance;
              break;
            default:
              factor = attractionConstant * MM.yQ.j(gap, exponent + 1, 482, 485) / distance;
              break;
          }
        }
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      for (LZ edge = info.Node.v; edge != null; edge = edge.K) {
        NodeInfo other = nodeInfos[edge.w.Q];
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        if (parent == null || parent.Kind != 3) {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        else {
          dx = parent.X + other.X - info.X;
          dy = parent.Y + other.Y - info.Y;
          dz = parent.Z + other.Z - info.Z;
        }
        double squared = dx * dx + dy * dy + dz * dz;
        double factor;
        if (hasEdgeKinds && edgeKinds[edge.R] != 0) {
          switch (edgeKinds[edge.R]) {
            case 1:
              other.Stamp = stamp;
              factor = MM.yQ.j(other.RequiredRadius / other.GroupRadius, 3d, 529, 534) * groupCompactnessFactor
                       * MM.yQ.j(squared, compactnessExponent * 0.5, 301, 298);
              break;
            case 2:
              other.Stamp = stamp;
              continue;
            case 3:
              if (!considerNodeSizes) {
                factor = groupAttraction * MM.yQ.j(squared, groupExponent * 0.5, 262, 257);
              }
              else {
                double distance = jU.u(squared, 'ϳ', 'ϴ');
                double gap = distance - (other.Radius + info.Radius);
                if (!(gap > 0d)) {
                  continue;
                }
                factor = groupAttraction * MM.yQ.j(gap, groupExponent + 1, 920, 927) / distance;
              }
              break;
            default:
              continue;
          }
        }
        else if (!considerNodeSizes) {
          switch (exponent) {
            case 0:
              factor = attractionConstant;
              break;
            case 2:
              factor = attractionConstant * squared;
              break;
            case 1:
              factor = attractionConstant * jU.u(squared, '̎', '̉');
              break;
            default:
              factor = attractionConstant * Math.Pow(squared, exponent * 0.5);
              break;
          }
        }
        else {
          double distance = jU.u(squared, 'ˬ', '˫');
          double gap = distance - (other.Radius + info.Radius);
          if (gap <= 0d) {
            continue;
          }
          switch (exponent) {
            case 1:
              factor = gap * gap * attractionConstant / distance;
              break;
            case 0:
              factor = gap * attractionConstant / distance;
              break;
            case 2:
              factor = gap * gap * gap * attractionConstant / distance;
              break;
            default:
              factor = attractionConstant * MM.yQ.j(gap, exponent + 1, 67, 68) / distance;
              break;
          }
        }
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      force.X += fx;
      force.Y += fy;
      force.Z += fz;
    }

    /// <summary>
    /// Adds the repelling forces at the given node and, for fixed groups, at its children.
    /// </summary>
    private void AddSimpleRepulsion(int exponent, NodeInfo info, Force force) {
      // Same child handling as AddRepulsion, but through AddSimpleRepulsionOf; the stamp copy
      // matters only with groups, since the stamp is checked only when edgeKinds exists.
      if (info != null && info.Kind == 3) {
        for (Li cell = info.Children.K; cell != null; cell = cell.e()) {
          NodeInfo child = nodeInfos[((nD) cell.u).Q];
          double x = child.X, y = child.Y, z = child.Z;
          child.X += info.X;
          child.Y += info.Y;
          child.Z += info.Z;
          child.Stamp = info.Stamp;
          AddSimpleRepulsionOf(exponent, child, force);
          child.X = x;
          child.Y = y;
          child.Z = z;
        }
      }
      AddSimpleRepulsionOf(exponent, info, force);
    }

    private void AddSimpleRepulsionOf(int exponent, NodeInfo info, Force force) {
      double fx = 0, fy = 0, fz = 0;
      bool hasEdgeKinds = edgeKinds != null;
      for (int index = nodeCount - 1; index >= 0; index--) {
        NodeInfo other = nodeInfos[index];
        // Without groups the stamp is ignored and the current node is excluded only by the
        // zero-distance check, since its offset to itself is zero.
        if (hasEdgeKinds && other.Stamp == info.Stamp) {
          continue;
        }
        NodeInfo parent = other.Parent;
        double dx, dy, dz;
        if (parent == null || parent.Kind != 3) {
          dx = info.X - other.X;
          dy = info.Y - other.Y;
          dz = info.Z - other.Z;
        }
        else {
          if (parent == info || parent == info.Parent) {
            continue;
          }
          dx = info.X - (parent.X + other.X);
          dy = info.Y - (parent.Y + other.Y);
          dz = info.Z - (parent.Z + other.Z);
        }
        double squared = dx * dx + dy * dy + dz * dz;
        if (squared == 0d) {
          continue;
        }
        double factor;
        // Without node sizes the factor is built from the squared distance; exponent 0 gives C /
        // d², which makes the push fall as C / d.
        if (!considerNodeSizes) {
          switch (exponent) {
            case 2:
              factor = repulsionConstant / (squared * squared);
              break;
            case 1:
              factor = repulsionConstant / (squared * jU.u(squared, 'ˤ', 'ˣ'));
              break;
            case 0:
              factor = repulsionConstant / squared;
              break;
            default:
              factor = repulsionConstant / MM.yQ.j(squared, (exponent + 2) * 0.5, 509, 506);
              break;
          }
        }
        else {
          double distance = jU.u(squared, 'Ǳ', 'Ƕ');
          double gap = distance - (info.Radius + other.Radius);
          // Overlapping nodes get a factor of C / (1e-8 × distance); with C = 1000 and distance 10
          // that is 10¹⁰, which drives them apart at once.
          if (gap <= 0d) {
            factor = repulsionConstant / (1e-08 * distance);
          }
          else {
            switch (exponent) {
              case 0:
                factor = repulsionConstant / (gap * distance);
                break;
              case 2:
                factor = repulsionConstant / (gap * gap * gap * distance);
                break;
              case 1:
                factor = repulsionConstant / (gap * gap * distance);
                break;
              default:
                factor = repulsionConstant / (MM.yQ.j(gap, exponent + 1, 270, 265) * distance);
                break;
            }
          }
        }
        fx += dx * factor;
        fy += dy * factor;
        fz += dz * factor;
      }
      force.X += fx;
      force.Y += fy;
      force.Z += fz;
    }

    /// <summary>
    /// Pulls the node towards the common plane of all movable nodes.
    /// </summary>
    private void AddPlanarForce(NodeInfo info, Force force) {
      // Pulls Z towards the mean Z with strength n / squaredHeatSum: 100 nodes at heat 1 give
      // factor 1, at heat 0.1 they give 100, so the third dimension flattens as the nodes cool.
      double dz = centerSum.Z / movableNodes.Length - info.Z;
      force.Z += dz * movableNodes.Length / squaredHeatSum;
    }

    /// <summary>
    /// Pulls the node towards the center of all movable nodes.
    /// </summary>
    private void AddGravity(NodeInfo info, Force force) {
      // Gravity pulls towards the centre of all movable nodes in proportion to the node's offset
      // from it.
      if (gravity != 0d) {
        double dx = centerSum.X / movableNodes.Length - info.X;
        double dy = centerSum.Y / movableNodes.Length - info.Y;
        double dz = centerSum.Z / movableNodes.Length - info.Z;
        force.X += dx * gravity;
        force.Y += dy * gravity;
        force.Z += dz * gravity;
      }
    }

    /// <summary>
    /// Starts the force with a small random displacement.
    /// </summary>
    private void SetJitter(NodeInfo info, Force force) {
      // Assigns rather than adds, so it must be the first force step; with heat 10 the range is
      // 0.0001 × 12 = 0.0012 on each axis.
      double range = 0.0001 * (info.Heat + 2d);
      if (range > 0d) {
        force.X = random.i(-range, range);
        force.Y = random.i(-range, range);
        force.Z = random.i(-range, range);
      }
    }

    /// <summary>
    /// Moves the radius of a group slowly towards its required radius.
    /// </summary>
    private void AdjustRadius(NodeInfo info) {
      // Only groups that CalculateGroupRadius sized have a nonzero GroupRadius; every other node
      // keeps its radius.
      if (info.GroupRadius == 0d) {
        return;
      }
      double target = vE.oU.n(info.RequiredRadius, info.GroupRadius, 'ř', 284);
      if (!(target > 0d)) {
        return;
      }
      int growDamping = 10;
      int shrinkDamping = 4;
      // Values within 10 of the target leave the radius alone. Growth covers 1/10 of the gap (50
      // towards 100 gives 55); shrinking covers 1/4 (150 towards 100 gives 137.5).
      if (info.Radius < target - 10d) {
        info.Radius = ((growDamping - 1) * info.Radius + target) / growDamping;
        return;
      }
      if (info.Radius > target + 10d) {
        info.Radius = ((shrinkDamping - 1) * info.Radius + target) / shrinkDamping;
      }
    }

    /// <summary>
    /// Updates the radius a group needs to enclose all its children.
    /// </summary>
    private void UpdateRequiredRadius(NodeInfo info) {
      NodeInfo group = info.Parent;
      // Only movable groups are resized; the required radius is at least preferredEdgeLength + 1
      // and otherwise the largest centre offset plus radius among the children.
      if (group != null && group.Kind == 1) {
        Lr children = group.Children;
        double radius = preferredEdgeLength + 1d;
        for (Li cell = children.K; cell != null; cell = cell.e()) {
          NodeInfo child = nodeInfos[((nD) cell.u).Q];
          double dx = group.X - child.X;
          double dy = group.Y - child.Y;
          double dz = group.Z - child.Z;
          double extent = jU.u(dx * dx + dy * dy + dz * dz, 'ǫ', 'Ǭ') + child.Radius;
          if (extent > radius) {
            radius = extent;
          }
        }
        group.RequiredRadius = radius;
      }
    }

    /// <summary>
    /// Adapts the temperature of the node depending on the angle between the current
    /// and the previous displacement.
    /// </summary>
    internal virtual void UpdateHeat(NodeInfo info, Force force, double length) {
      // Nothing changes when the node did not move; since LastX/Y/Z start at zero, the first real
      // update sees a cosine of 0 and leaves the heat unchanged.
      if (length != 0d && info.LastLength != 0d) {
        // cos of angle between the two displacements
        double cosine = (force.X * info.LastX + force.Y * info.LastY
                         + force.Z * info.LastZ)
                        / (length * info.LastLength);
        squaredHeatSum -= info.Heat * info.Heat;
        heatSum -= info.Heat;
        // Two steps with cosines of the same sign change heat by 0.45 × cosine (0.8 then 0.5 adds
        // 0.225; −0.6 then −0.5 removes 0.225); otherwise the change is 0.15 × cosine.
        if (info.LastCosine * cosine > 0d) {
          info.Heat += cosine * 0.45;
        }
        else {
          info.Heat += cosine * 0.15;
        }
        // Heat stays between 0.1 and maximumHeat before the scope-dependent cooling below.
        if (info.Heat > maximumHeat) {
          info.Heat = maximumHeat;
        }
        else if (info.Heat < 0.1) {
          info.Heat = 0.1;
        }
        if (scope == 1 && !info.IsMovable) {
          // Non-marked nodes in scope 1 cool by depth: Depth 2 multiplies heat by 1 − 0.066 × 3 =
          // 0.802 on each update.
          info.Heat *= 1d - 0.066 * (info.Depth + 1);
        }
        heatSum += info.Heat;
        squaredHeatSum += info.Heat * info.Heat;
        info.LastCosine = cosine;
      }
    }

    /// <summary>
    /// Moves the node along the force according to its temperature.
    /// </summary>
    internal virtual void Move(NodeInfo info, Force force, double length) {
      // The step has length equal to the node's heat, since the force is scaled by heat / length;
      // a zero force leaves the node and its history untouched.
      if (length > 0d) {
        double l = info.Heat / length;
        double dx = force.X * l; //change of position
        info.X += dx;
        centerSum.X += dx;
        double dy = force.Y * l;
        info.Y += dy;
        centerSum.Y += dy;
        double dz = force.Z * l;
        info.Z += dz;
        centerSum.Z += dz;
        // The raw force and its length are kept, because UpdateHeat compares only the direction of
        // the next force with this one.
        info.LastLength = length;
        //save displacement vector
        info.LastX = force.X;
        info.LastY = force.Y;
        info.LastZ = force.Z;
      }
    }

    /// <summary>
    /// Releases the internal data for use by the garbage collector.
    /// </summary>
    public virtual void DT() {
      graph = null;
      nodeInfos = null;
      movableNodes = null;
      edgeRepulsion = null;
      edgeAttraction = null;
    }

    /// <summary>
    /// Writes the computed coordinates back to the graph.
    /// </summary>
    private void WriteCoordinates() {
      // Children of fixed groups still hold relative offsets; adding the group's position makes
      // them absolute before writing, so this must run only once per layout.
      if (grouping != null) {
        for (Li cell = grouping.U(grouping.b).K; cell != null; cell = cell.e()) {
          NodeInfo info = nodeInfos[((nD) cell.u).Q];
          NodeInfo parent = info.Parent;
          if (parent != null && parent.Kind == 3) {
            info.X += parent.X;
            info.Y += parent.Y;
            info.Z += parent.Z;
          }
        }
      }
      // Only X and Y are written through graph.m; the Z coordinate used during the simulation is
      // dropped.
      for (int index = nodeInfos.Length - 1; index >= 0; index--) {
        NodeInfo info = nodeInfos[index];
        graph.m(info.Node, info.X, info.Y);
      }
    }

    private static double Square(double b) {
      return b * b;
    }

    private double GetEdgeLength(LZ edge) {
      double length = preferredEdgeLength;
      Lc lengths = graph.nh(cap);
      // Per-edge lengths from the cap provider apply only when positive; zero or negative values
      // keep preferredEdgeLength.
      if (lengths != null && lengths.J(edge) > 0) {
        length = lengths.J(edge);
      }
      // In scope 1, an edge between two unmarked nodes takes 0.95 of its current length plus 1,
      // minus both radii when node sizes count, so the fixed part of the drawing keeps its shape.
      if (scope == 1) {
        Lc marked = graph.nh(cam);
        if (!marked.L(edge.b) && !marked.L(edge.w)) {
          double dx = graph.V(edge.b) - graph.V(edge.w);
          double dy = graph.i(edge.b) - graph.i(edge.w);
          length = jU.u(dx * dx + dy * dy, 'Κ', 'Ν') * 0.95 + 1d;
          if (considerNodeSizes) {
            length -= nodeInfos[edge.b.Q].Radius + nodeInfos[edge.w.Q].Radius;
            length = vE.oU.n(1d, length, 'ϗ', 913);
          }
        }
      }
      return length;
    }

    /// <summary>
    /// Mutable force accumulator that Gv reuses for every step; SetJitter or the zero assignment
    /// resets it before the force methods add to it.
    /// </summary>
    internal sealed class Force {
      public double X;
      public double Y;
      public double Z;

      public Force() {
      }
    }

    /// <summary>
    /// Provides fixed group support for this algorithm.
    /// </summary>
    /// <seealso cref="Lyy.can"/>
    private sealed class GroupStage : gB {
      private readonly Lyy layouter;

      /// <summary>
      /// Reports true when no core layout L is set; otherwise the decision is left to L.
      /// </summary>
      public override bool rG(aq b) {
        if (b != null) {
          if (L == null) {
            return true;
          }

          return L.rG(b);
        }

        return true;
      }

      /// <summary>
      /// Runs the core layout L according to the group policy X; ungrouped graphs and policies
      /// other than 1 and 2 go straight to L.
      /// </summary>
      public override void rm(aq b) {
        if (L == null) {
          return;
        }

        if (!kU.sb(b)) {
          L.rm(b);
          return;
        }

        switch ((sbyte) layouter.X) {
          case 2: {
            // Policy 2 runs L inside a Uh stage whose K is built from the layouter's bounds
            // calculator s.
            Uh stage = new Uh(L);
            stage.K = new Lnn.TKF(layouter.s);
            stage.rm(b);
            return;
          }

          case 1: {
            ny fixedGroups = null;
            // Policy 1 treats every group as fixed unless the caller already registered a can
            // provider; the temporary one marks each node for which groups.F is true and is
            // removed after L runs.
            if (b.nh(Lyy.can) == null) {
              fixedGroups = b.gn();
              b.X(Lyy.can, fixedGroups);
              kU groups = new kU(b);
              for (Li cell = groups.N(groups.b).K; cell != null; cell = cell.e()) {
                nD node = (nD) cell.u;
                fixedGroups.L(node, groups.F(node));
              }
              groups.l();
            }

            L.rm(b);
            if (fixedGroups != null) {
              b.RI(Lyy.can);
              b.RS(fixedGroups);
            }

            return;
          }

          default: {
            L.rm(b);
            return;
          }
        }
      }

      internal GroupStage(Lyy b) {
        layouter = b;
      }
    }

    private sealed class GroupInsetsCalculator : xW {
      public GroupInsetsCalculator() {
      }

      /// <summary>
      /// When k.P is true, insets come straight from the four values of b.nI(d); otherwise the base
      /// calculation is used.
      /// </summary>
      public override Lj y(aq b, nD d, nn k) {
        if (!k.P) {
          return base.y(b, d, k);
        }

        yn l = b.nI(d);
        return new Lj.Ae(l.u, l.V, l.h, l.R);
      }
    }

    /// <summary>
    /// Lightweight node data used during the layout.
    /// </summary>
    internal sealed class NodeInfo {
      /// <summary>
      /// Working copy of one node's state during the layout; X, Y and Z are relative to the parent
      /// for children of fixed groups and absolute for every other node.
      /// </summary>
      public readonly nD Node;
      public double LastX, LastY, LastZ;
      public double LastLength;
      public int Stamp;
      public double Heat;
      public double X, Y, Z;
      public double Radius;
      public double LastCosine;
      public readonly bool IsMovable;
      public int Depth;
      /// <summary>
      /// 0 for a plain node or empty group, 1 for a movable group with children, 3 for a fixed
      /// group.
      /// </summary>
      public sbyte Kind;
      public NodeInfo Parent;
      public Lr Children;
      public double RequiredRadius;
      public double GroupRadius;

      internal NodeInfo(nD node, double heat, bool movable, double edgeLength, int count, kB random, aq layoutGraph, sbyte placement) {
        Node = node;
        // A tiny nonzero start value lets UpdateHeat run on the first move, where the zero
        // LastX/Y/Z yield a cosine of 0.
        LastLength = 0.0001;
        IsMovable = movable;
        Heat = heat;
        LastCosine = 1d;
        // Radius is a quarter of the sum of layoutGraph.e and layoutGraph.aM for the node; values
        // of 40 and 20 give 15.
        Radius = (layoutGraph.e(node) + layoutGraph.aM(node)) / 4d;
        RequiredRadius = edgeLength;

        // Placement 1 stacks all nodes at the origin and leaves separation to the jitter;
        // placement 0 scatters them over ±0.45 × edgeLength × jU.u(count); other values keep the
        // current X and Y.
        switch (placement) {
          case 1:
            X = Y = Z = 0d;
            return;

          case 0: {
            double range = 0.45 * edgeLength * jU.u(count, 'Χ', 'Π');
            X = random.i(-range, range);
            Y = random.i(-range, range);
            Z = random.i(-range, range);
            return;
          }

          default:
            X = layoutGraph.p(node).u;
            Y = layoutGraph.p(node).E;
            if (!IsMovable) {
              Z = 0d;
            }
            else {
              // Movable nodes kept at their current coordinates get a random depth within ±0.3 ×
              // edgeLength (±24 for length 80); fixed ones stay at Z 0.
              Z = random.i(-edgeLength * 0.3, edgeLength * 0.3);
            }
            return;
        }
      }
    }
  }
}
