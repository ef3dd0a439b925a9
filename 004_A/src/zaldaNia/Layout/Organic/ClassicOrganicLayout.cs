/*
 * Lays out a graph with a force simulation: each movable node is pulled along its edges and pushed
 * away from other nodes, and each round it moves by a step whose length is its own adaptive
 * temperature. ApplyLayoutCore builds per-node ForceNodeInfo state through Prepare. For grouped
 * graphs it calls PrepareGroupedGraph first, which adds temporary child-to-ancestor edges and
 * turns fixed groups into bundles stored as offsets. It then repeatedly shuffles the movable nodes
 * and lets a ForceWorker sum jitter, gravity, edge and repulsion forces for each node, and
 * ApplyWorkerResult applies each result to the shared heat totals, the barycenter and the node
 * position. The loop ends when total heat falls to a threshold, the step budget or time limit runs
 * out, or the abort handler fires. WriteResult then copies coordinates to the graph, and
 * FinishGroupedLayout removes the helper edges, restores hidden edges and computes group bounds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using Node = zaldaNia.Algorithms.Node;

namespace zaldaNia.Layout.Organic {
  /// <summary>
  /// <code>ClassicOrganicLayout</code> is a layout algorithm that places
  /// the nodes according to an organic (force-driven, physical) metaphor.
  /// </summary>
  public class ClassicOrganicLayout : MultiStageLayout {
    /// <summary>
    /// Mutable three-component vector used as the force accumulator of each ForceNodeInfo (its
    /// Impulse) and as scratch storage for absolute positions; every force method adds into it in
    /// place instead of allocating.
    /// </summary>
    internal sealed class Vector3 {
      public double X;
      public double Y;
      public double Z;

      [SpecialName]
      public double Length() {
        return Math.Sqrt(X*X + Y*Y + Z*Z);
      }
    }

    /// <summary>
    /// Stored as sbyte and cast to and from Scope; the Scope setter accepts only 0 to 2.
    /// </summary>
    private sbyte scope = 0;
    /// <summary>
    /// Placement mode as sbyte: the ForceNodeInfo constructor treats 0 as a random scatter, 1 as
    /// placement at the origin and any other value as the node's current center.
    /// </summary>
    private sbyte initialPlacement = 1;
    /// <summary>
    /// Relative value: Prepare multiplies it by preferredEdgeLength (and by 0.75 more for AsIs
    /// placement) to get the starting temperature, i.e. the step length of each move.
    /// </summary>
    private double initialTemperature = 0.65;
    /// <summary>
    /// Same bound as the literal 5 that Prepare compares BFS layers against when deciding which
    /// nodes around the affected set may move in MainSubset scope.
    /// </summary>
    internal const int MaxLayerDepth = 5;
    /// <summary>
    /// maxTemperature is this factor times preferredEdgeLength, but at least 10; with the default
    /// length 80 it is 1600.
    /// </summary>
    private const double MaxTemperatureFactor = 20;
    /// <summary>
    /// Lower clamp for every node temperature in Prepare and UpdateHeat; PrepareGroupedGraph also
    /// compares GroupNodeCompactness against this 0.1.
    /// </summary>
    private const double MinTemperature = 0.1;
    /// <summary>
    /// The run continues only while totalHeat exceeds finalTemperature squared times the movable
    /// count; the constructor sets it to 1.0.
    /// </summary>
    private double finalTemperature;
    /// <summary>
    /// Start value of every ForceNodeInfo.LastLength and the scale of the random jitter in
    /// ApplyRandomJitter.
    /// </summary>
    private const double Epsilon = 0.0001;
    /// <summary>
    /// Square of preferredEdgeLength, refreshed in Prepare.
    /// </summary>
    private double squaredEdgeLength;
    private double preferredEdgeLength = 80;
    /// <summary>
    /// Sum of the temperatures of all movable nodes; Prepare seeds it and ApplyWorkerResult adds
    /// each node's TemperatureChange, so the main loop's stop test reads it without rescanning.
    /// </summary>
    private double totalHeat = 0;
    /// <summary>
    /// Sum of squared temperatures of the movable nodes, maintained like totalHeat; ApplyZCentering
    /// divides by it, so the Z pull grows as the system cools.
    /// </summary>
    private double totalSquaredHeat = 0;
    /// <summary>
    /// Sum of the positions of the movable nodes; MoveNode adds every displacement, so dividing by
    /// movableNodes.Length gives the current centroid that gravity and Z centering pull toward.
    /// </summary>
    private Vector3 barycenterSum;
    private bool considerNodeSizes = true;
    private bool useEdgeFactors = true;
    /// <summary>
    /// Upper clamp for node temperatures; see MaxTemperatureFactor.
    /// </summary>
    private double maxTemperature;
    private int pass;
    /// <summary>
    /// Graph of the current run; set by ApplyLayoutCore and Prepare and read by the helper methods
    /// that have no graph parameter.
    /// </summary>
    private LayoutGraph layoutGraph;
    /// <summary>
    /// Per-node state indexed by Node.Index for every node, including nodes that never move, since
    /// their positions still enter the force sums of others.
    /// </summary>
    private ForceNodeInfo[] nodeInfos;
    private int nodeCount;
    /// <summary>
    /// Nodes that receive moves, reshuffled every round so the update order changes; nodes inside a
    /// fixed group are never in it.
    /// </summary>
    private ForceNodeInfo[] movableNodes;
    /// <summary>
    /// Shared sampler for initial placement, shuffling and worker seeds; Prepare seeds it with a
    /// fixed value when Deterministic is set.
    /// </summary>
    internal RandomSampler random;
    /// <summary>
    /// Limit in milliseconds, compared with timer only every checkInterval node moves.
    /// </summary>
    private long maximumDuration = 30000;
    /// <summary>
    /// Multiplies the squared movable count in the step budget of ApplyLayoutCore.
    /// </summary>
    private double iterationFactor = 3;
    private double gravityFactor = 0;
    /// <summary>
    /// Prepare derives it as gravityFactor / (6 × preferredEdgeLength); zero switches
    /// ApplyCenterGravity off.
    /// </summary>
    private double gravityStrength;
    /// <summary>
    /// Started in Prepare; the main loop compares its elapsed time with maximumDuration.
    /// </summary>
    private ElapsedTimer timer;
    private AbortHandler abortHandler;
    /// <summary>
    /// preferredEdgeLength^-(attraction+1): with length 80 and exponent 1 it is 1/6400, so an edge
    /// gap of 80 yields an attraction of 80² / 6400 = 1.
    /// </summary>
    private double attractionFactor;
    /// <summary>
    /// preferredEdgeLength^(repulsion+1): with length 80 and exponent 1 it is 6400, so at distance
    /// 80 repulsion is 6400 / 80² = 1 and balances the attraction above.
    /// </summary>
    private double repulsionFactor;
    private sbyte attraction = 1;
    private sbyte repulsion = 1;
    /// <summary>
    /// Per-edge versions of attractionFactor and repulsionFactor, indexed by edge index and built
    /// from GetPreferredLength; used only when useEdgeFactors is set.
    /// </summary>
    private double[] edgeAttractionFactors;
    private double[] edgeRepulsionFactors;
    /// <summary>
    /// Number of node moves between time and abort checks; Prepare sets it to 1 + 100000 /
    /// nodeCount, for example 2001 for 50 nodes.
    /// </summary>
    private int checkInterval = 1000;
    private bool activateTreeBeautifier = false;
    private bool deterministic = false;
    /// <summary>
    /// Exponents of the inter-group and parent edge laws; PrepareGroupedGraph sets them from
    /// GroupNodeCompactness.
    /// </summary>
    private int interGroupExponent = 1;
    private int groupExponent = 1;
    private int parentExponent = 1;
    /// <summary>
    /// Grouping view for the current grouped run; disposed and set to null in FinishGroupedLayout
    /// or when preparation fails.
    /// </summary>
    private GroupingSupport grouping;
    /// <summary>
    /// Helper edges created from each node to its ancestors; they exist only during the run and
    /// RemoveGroupEdges deletes them.
    /// </summary>
    private IList<object> groupEdges;
    /// <summary>
    /// Edges hidden because both ends lie in the same fixed group; RestoreHiddenEdges unhides them
    /// and shifts their bends.
    /// </summary>
    private IList<object> hiddenEdges;
    /// <summary>
    /// Location of each fixed group node before the run, keyed by node, used to measure how far the
    /// group moved.
    /// </summary>
    private IDictionary<object, object> fixedGroupLocations;
    /// <summary>
    /// preferredEdgeLength^-(interGroupExponent+1), the scale of forces on edges that cross group
    /// boundaries.
    /// </summary>
    private double interGroupAttraction;
    /// <summary>
    /// Parent edge weight times preferredEdgeLength^-(parentExponent+1); scaled again per group by
    /// (SpacingDistance / GroupRadius)³.
    /// </summary>
    private double parentAttraction;
    private double groupNodeCompactness = 0.2;
    private IGroupBoundsCalculator groupBoundsCalculator;
    /// <summary>
    /// For each node index, -1 or the index of its outermost fixed ancestor group; nodes with an
    /// owner are never movable.
    /// </summary>
    private int[] fixedGroupOwners;
    /// <summary>
    /// Type of every edge by edge index, one of the EdgeType constants; null for flat graphs, which
    /// the force methods check.
    /// </summary>
    private sbyte[] edgeTypes;
    private const sbyte EdgeTypeNormal = 0;
    private const sbyte EdgeTypeParent = 1;
    private const sbyte EdgeTypeAncestor = 2;
    private const sbyte EdgeTypeInterGroup = 3;
    /// <summary>
    /// Values of ForceNodeInfo.NodeKind; NodeKindGroup marks a non-fixed group with children,
    /// NodeKindFixedGroup a group whose contents move as one body.
    /// </summary>
    private const sbyte NodeKindNormal = 0;
    private const sbyte NodeKindGroup = 1;
    private const sbyte NodeKindFixedGroup = 3;
    /// <summary>
    /// Stored GroupsPolicy value, read by GroupNodeStage to pick the group handling.
    /// </summary>
    private sbyte groupNodePolicy;
    private bool multiThreadingAllowed = false;
    private bool create3DLayout = false;

    #region AffectedNodesDpKey field 
    /// <summary>
    /// Key of the data provider that tells which nodes shall be laid out.
    /// <p>
    /// The data provider is expected to return <see cref="Boolean"/>s. It is required
    /// whenever <see cref="Scope"/> is not <see cref="Scope.All"/>.
    /// </p>
    /// </summary>
    public static readonly NodeDpKey<bool> AffectedNodesDpKey = new NodeDpKey<bool>(typeof (ClassicOrganicLayout), "AffectedNodesDpKey");
    #endregion
    #region FixedGroupNodesDpKey field 
    /// <summary>
    /// Key of the data provider that tells which group nodes are fixed within a hierarchically structured graph.
    /// <p>
    /// The contents of a group node for which the data provider yields <code>true</code> are moved
    /// together with the group node as one fixed entity.
    /// </p>
    /// </summary>
    public static readonly NodeDpKey<bool> FixedGroupNodesDpKey = new NodeDpKey<bool>(typeof (ClassicOrganicLayout), "FixedGroupNodesDpKey");
    #endregion
    #region PreferredEdgeLengthDpKey field 
    /// <summary>
    /// Key of the data provider that stores preferred lengths for individual edges.
    /// <p>
    /// This data provider maps <see cref="Edge"/>s to non-negative <see cref="Double"/>s; values that are not
    /// positive select the default <see cref="PreferredEdgeLength"/>.
    /// </p>
    /// </summary>
    public static readonly EdgeDpKey<double> PreferredEdgeLengthDpKey = new EdgeDpKey<double>(typeof (ClassicOrganicLayout), "PreferredEdgeLengthDpKey");
    #endregion

    /// <summary>
    /// Creates and initializes a new instance of the <code>ClassicOrganicLayout</code> class.
    /// </summary>
    public ClassicOrganicLayout() {
      // Math.Max(0.1, 1.0) is 1.0, so the default stop threshold is one unit of temperature per
      // movable node.
      this.finalTemperature = Math.Max(MinTemperature, 1.0D);
      this.groupBoundsCalculator = new MinimumSizeGroupBoundsCalculator();
      // GroupNodeStage runs before the core layout and handles group nodes according to
      // GroupNodePolicy; the next line switches off HideGroupsStageEnabled, and a HideGroupsStage
      // is then applied only by GroupNodeStage under the Ignore policy.
      this.PrependStage(new GroupNodeStage(this));
      HideGroupsStageEnabled = false;
      ((SelfLoopRouter)SelfLoopRouter).LayoutStyle = SelfLoopStyle.Rounded;
    }
    #region Create3DLayout property 
    /// <summary>
    /// When false, ApplyForces adds ApplyZCentering, which pulls Z toward the common plane; when
    /// true, Z stays free for a third output coordinate.
    /// </summary>
    internal virtual bool Create3DLayout {
      set {
        this.create3DLayout = value;
      }
      get {
        return create3DLayout; 
      }
    }
    #endregion
    #region MultiThreadingAllowed property 
    /// <summary>
    /// Gets/Sets whether this algorithm may use multiple threads to calculate the forces
    /// if the graph is large enough.
    /// </summary>
    public virtual bool MultiThreadingAllowed {
      // Even when allowed, ApplyLayoutCore uses threads only for at least 20 movable nodes.
      set {
        this.multiThreadingAllowed = value;
      }
      get {
        return multiThreadingAllowed; 
      }
    }
    #endregion
    #region Repulsion property 
    /// <summary>
    /// Gets/Sets the exponent value of the potential function that defines the repulsive forces
    /// between all graph objects.
    /// <para>
    /// The value must lie within [0,2].
    /// </para>
    /// </summary>
    public virtual int Repulsion {
      set {
        // Exponent r yields a repulsion magnitude of repulsionFactor / gap^(r+1); values outside 0
        // to 2 throw.
        if (value>2||value<0)
          throw new ArgumentException("Repulsion must lie within [0,2]");
        this.repulsion = (sbyte) value;
      }
      get {
        return repulsion; 
      }
    }
    #endregion
    #region Attraction property 
    /// <summary>
    /// Gets/Sets the exponent value of the potential function that defines the attracting forces
    /// between all connected nodes.
    /// <para>
    /// The value must lie within [0,2].
    /// </para>
    /// </summary>
    public virtual int Attraction {
      set {
        // Exponent a yields an edge attraction magnitude of gap^(a+1) times the attraction factor;
        // values outside 0 to 2 throw.
        if (value>2||value<0)
          throw new ArgumentException("Attraction must lie within [0,2]");
        this.attraction = (sbyte) value;
      }
      get {
        return attraction; 
      }
    }
    #endregion
    #region GroupBoundsCalculator property 
    /// <summary>
    /// Specifies the <see cref="IGroupBoundsCalculator"/> that is
    /// used to calculate the group bounds.
    /// <p>
    /// The default is a <see cref="MinimumSizeGroupBoundsCalculator"/>.</p>
    /// </summary>
    public virtual IGroupBoundsCalculator GroupBoundsCalculator {
      set {
        this.groupBoundsCalculator = value;
      }
      get {
        return groupBoundsCalculator; 
      }
    }
    #endregion
    #region GroupNodeCompactness property 
    /// <summary>
    /// Specifies how compact group nodes should be drawn.
    /// <p>
    /// Low values result in group nodes having enough space to accommodate their children,
    /// high values place the children of group nodes compactly. The value must lie within [0,1].
    /// </p>
    /// </summary>
    public virtual double GroupNodeCompactness {
      set {
        // Written as !(value>=0.0) so that NaN fails the check as well.
        if (!(value>=0.0) || value>1.0)
          throw new ArgumentException(value+" not in [0,1]");
        this.groupNodeCompactness = value;
      }
      get {
        return groupNodeCompactness; 
      }
    }
    #endregion
    #region GroupNodePolicy property 
    /// <summary>
    /// Determines how group nodes shall be handled during the organic layout.
    /// <p>
    /// <see cref="GroupsPolicy.Fixed"/> treats group nodes as fixed entities, 
    /// <see cref="GroupsPolicy.Ignore"/> hides the contents of group nodes during the layout.
    /// </p>
    /// </summary>
    public virtual GroupsPolicy GroupNodePolicy {
      set {
        // Only Fixed, Normal and Ignore are accepted; any other cast value throws.
        if (value!=GroupsPolicy.Fixed && value!=GroupsPolicy.Normal && value!=GroupsPolicy.Ignore)
          throw new ArgumentException(Convert.ToString((sbyte) value));
        else
          groupNodePolicy = (sbyte) value;
      }
      get {
        return (GroupsPolicy) groupNodePolicy; 
      }
    }
    #endregion
    #region InitialTemperature property 
    /// <summary>
    /// Gets/Sets the relative initial 'temperature' of the layout algorithm.
    /// </summary>
    public virtual double InitialTemperature {
      set {
        this.initialTemperature = value;
      }
      get {
        return initialTemperature; 
      }
    }
    #endregion
    #region FinalTemperature property 
    /// <summary>
    /// Gets/Sets the relative final 'temperature' of the layout algorithm.
    /// </summary>
    public virtual double FinalTemperature {
      set {
        this.finalTemperature = value;
      }
      get {
        return finalTemperature; 
      }
    }
    #endregion
    #region Deterministic property 
    /// <summary>
    /// Gets/Sets whether the layout algorithm should be deterministic.
    /// <p>
    /// If this property is set to <code>true</code>, the result of a layout will
    /// be the same for multiple calculations.
    /// </p>
    /// </summary>
    public virtual bool Deterministic {
      set {
        this.deterministic = value;
      }
      get { return deterministic; }
    }
    #endregion
    #region ActivateTreeBeautifier property 
    /// <summary>
    /// Gets/Sets whether to activate preprocessing that attempts to improve the layout of trees.
    /// </summary>
    public virtual bool ActivateTreeBeautifier {
      set {
        this.activateTreeBeautifier = value;
      }
      get {
        return activateTreeBeautifier; 
      }
    }
    #endregion
    #region GravityFactor property 
    /// <summary>
    /// Gets/Sets the factor that is used to pull all nodes to their center of gravity.
    /// <p>
    /// Use this property to control the compactness of the layout.
    /// </p>
    /// </summary>
    public virtual double GravityFactor {
      set {
        this.gravityFactor = value;
      }
      get {
        return gravityFactor; 
      }
    }
    #endregion
    #region Scope property 
    /// <summary>
    /// Gets/Sets what objects to layout.
    /// </summary>
    public virtual Scope Scope {
      set {
        // Only 0 to 2 are valid; any scope other than All also switches InitialPlacement to AsIs,
        // and a later InitialPlacement assignment can change it again.
        if ((sbyte) value>=0 && (sbyte) value<=2) {
          this.scope = (sbyte) value;
          if (scope!=(sbyte) Scope.All) {
            InitialPlacement=InitialPlacement.AsIs;
          }
        } else {
          throw new ArgumentException("Invalid scope: " + ((sbyte) value));
        }
      }
      get {
        return (Scope) scope; 
      }
    }

    #endregion
    #region InitialPlacement property 
    /// <summary>
    /// Gets/Sets a parameter that determines the initial placement of the nodes.
    /// </summary>
    public virtual InitialPlacement InitialPlacement {
      set {
        // Values outside 0 to 2 throw; see the initialPlacement field for how each value places
        // nodes.
        if ((sbyte) value<0 || (sbyte) value>2) {
          throw new ArgumentException("Invalid initial placement mode: " + ((sbyte) value));
        }
        this.initialPlacement = (sbyte) value;
      }
      get { return (InitialPlacement) initialPlacement; }
    }
    #endregion
    #region MaximumDuration property 
    /// <summary>
    /// Gets/Sets the maximum time (ms) for the layout algorithm to run.
    /// </summary>
    public virtual long MaximumDuration {
      set {
        // Zero is allowed and makes the first time check end the run.
        if (value<0) throw new ArgumentException("Negative maximum duration: "+value);
        this.maximumDuration = value;
      }
      get { return maximumDuration; }
    }
    #endregion
    #region IterationFactor property 
    /// <summary>
    /// Gets/Sets a factor that changes the number of iterations.
    /// <p>
    /// Higher values give a smoother layout at the expense of computation time.
    /// </p>
    /// </summary>
    public virtual double IterationFactor {
      set {
        this.iterationFactor = value;
      }
      get { return iterationFactor; }
    }
    #endregion
    #region PreferredEdgeLength property 
    /// <summary>
    /// Gets/Sets the preferred length of edges.
    /// </summary>
    /// <see cref="ConsiderNodeSizes"/>
    public virtual double PreferredEdgeLength {
      set {
        // Zero is allowed; Prepare then gets zero and infinite factors from the power functions.
        if (value<0) throw new ArgumentException("Negative preferred edge length: "+value);
        this.preferredEdgeLength = value;
      }
      get { return preferredEdgeLength; }
    }
    #endregion
    #region ConsiderNodeSizes property 
    /// <summary>
    /// Determines whether to consider the node sizes or treat all nodes as small dots.
    /// </summary>
    public virtual bool ConsiderNodeSizes {
      set {
        this.considerNodeSizes = value;
      }
      get {
        return considerNodeSizes; 
      }
    }
    #endregion
    /// <summary>
    /// Only the setter is overridden and it just forwards to the base, so the getter stays the
    /// inherited one.
    /// </summary>
    public override bool OrientationLayoutEnabled {
      set {
        base.OrientationLayoutEnabled = value;
      }
    }

    /// <summary>
    /// Runs the layout algorithm on the given graph.
    /// </summary>
    /// <param name="graph">the graph to be laid out</param>
    public override void ApplyLayoutCore(LayoutGraph graph) {
      // A null graph is a no-op.
      if (graph == null) {
        return;
      }
      this.layoutGraph = graph;
      this.abortHandler = AbortHandler.GetFromGraph(layoutGraph);
      // Grouped graphs take the PrepareGroupedGraph path; flat graphs go through Prepare with the
      // balloon tree helper around it.
      bool grouped = !GroupingSupport.IsFlat(layoutGraph);
      BalloonTreeLayouter treeLayouter = null;
      if (grouped) {
        // On failure the helper edges are removed; PrepareGroupedGraph has already unhidden and
        // cleared hiddenEdges in that case, so RestoreHiddenEdges finds nothing to do.
        if (!PrepareGroupedGraph(graph)) {
          this.RemoveGroupEdges();
          this.RestoreHiddenEdges();
          return;
        }
      } else {
        // With ActivateTreeBeautifier, LayoutTrees runs before Prepare, ApplyPlacements after
        // WriteResult, and UnhideGraph instead when Prepare finds nothing to move.
        treeLayouter = new BalloonTreeLayouter(graph);
        if (ActivateTreeBeautifier) {
          treeLayouter.LayoutTrees();
        }
        if (!Prepare(graph, null)) {
          if (ActivateTreeBeautifier) {
            treeLayouter.UnhideGraph();
          }
          return;
        }
      }
      // Threads pay off only for larger sets, so fewer than 20 movable nodes always use the
      // sequential executor.
      bool useMultiThreading = this.multiThreadingAllowed && movableNodes.Length>=20;
      IBatchProcessor executor = useMultiThreading ? ExecutionStrategy.GetActive().CreateExecutor() : ExecutionStrategy.Sequential.CreateExecutor();
      // Reused for every node in the sequential path; the force methods set flags for nodes that
      // the repulsion pass must skip.
      bool[] visited = new bool[graph.N];
      // One reusable worker for the sequential path; its constructor still draws a seed from
      // random, which shifts the sampler sequence.
      ForceWorker worker = new ForceWorker(this, null);
      int half = movableNodes.Length/2;
      long steps = 0L;
      // Step budget counted in single node moves: iterationFactor·n² + 20n, at least 10000. For
      // 100 movable nodes and factor 3 that is 30000 + 2000 = 32000 moves, i.e. 320 rounds.
      long maxSteps = LangSupport.TruncateToLong(this.iterationFactor*SquareInt(movableNodes.Length) + 20*movableNodes.Length);
      maxSteps = Math.Max(maxSteps, 10000L);
      // With finalTemperature 1.0 and 100 movable nodes the loop runs while totalHeat exceeds 100,
      // that is while the average temperature stays above 1.
      double minHeat = finalTemperature*finalTemperature*movableNodes.Length;
      int untilCheck = checkInterval;
      try {
        while (this.totalHeat>minHeat && steps<maxSteps) {
          // Time and abort are checked only once checkInterval moves have passed; since each round
          // subtracts the whole movable count, large graphs are checked after every round.
          if (untilCheck<=0) {
            if (timer.Elapsed()>this.maximumDuration) {
              break;
            }
            if (abortHandler.Check()) {
              break;
            }
            untilCheck = checkInterval;
          }
          // A new random order each round keeps the same nodes from always moving first.
          this.ShuffleMovableNodes();
          if (!useMultiThreading) {
            for (int i = 0; i<movableNodes.Length; i++) {
              worker.SetNode(movableNodes[i]);
              // Must be cleared before each node because the edge methods mark only the current
              // node and the nodes around it.
              ArrayUtilities.FillBools(visited, false);
              // Forces are computed from the current positions and applied at once, so later nodes
              // in the same round already see earlier moves.
              worker.ApplyForces(visited, this.random);
              this.ApplyWorkerResult(grouped, worker);
            }
          } else {
            // The shuffled nodes are split into two halves; within a half all workers read the
            // same positions, and their moves are applied one by one only after the whole half
            // finished.
            int start = 0;
            int end = half;
            for (int i = 0; i<2; i++) {
              ObjectArrayList workers = new ObjectArrayList(end - start + 1);
              for (int j = start; j<end; j++) {
                // Each worker draws its own seed from the shared sampler when constructed, and
                // Execute allocates its own visited array, so workers share no scratch arrays.
                workers.Add(new ForceWorker(this, movableNodes[j]));
              }
              executor.Process(workers);
              for (int k = 0; k<workers.Count; k++) {
                ForceWorker finishedWorker = (ForceWorker) workers[k];
                this.ApplyWorkerResult(grouped, finishedWorker);
              }
              start = end;
              end = movableNodes.Length;
            }
          }
          // Counts node moves, not rounds, so maxSteps and checkInterval use the same unit.
          steps += (long) movableNodes.Length;
          untilCheck -= movableNodes.Length;
        }
      } finally {
        // The executor is finished even when a force computation throws.
        executor.Finish();
      }
      // Must run before FinishGroupedLayout: RestoreHiddenEdges measures each fixed group's
      // displacement from the location written here.
      this.WriteResult();
      if (grouped) {
        this.FinishGroupedLayout();
        return;
      }
      if (ActivateTreeBeautifier) {
        treeLayouter.ApplyPlacements();
      }
    }
    /// <summary>
    /// Applies one finished worker: the temperature deltas from UpdateHeat go into the shared
    /// totals, MoveNode shifts the node and the barycenter, and for grouped graphs the parent
    /// group's spacing and this node's radius are refreshed. All shared totals are written here on
    /// the calling thread, also in the parallel path.
    /// </summary>
    private void ApplyWorkerResult(bool grouped, ForceWorker worker) {
      ForceNodeInfo info = worker.GetNode();
      this.totalHeat += info.TemperatureChange;
      this.totalSquaredHeat += info.TemperatureSquaredChange;
      this.MoveNode(info, info.Impulse, worker.GetLength());
      if (grouped) {
        this.UpdateGroupSpacing(info);
        this.AdjustGroupRadius(info);
      }
    }

    #region multilevel layout routines

    /// <summary>
    /// Turns the grouping hierarchy into forces before Prepare runs. Each node outside a fixed
    /// group gets a real helper edge to each of its ancestors, nodes inside fixed groups are mapped
    /// to their outermost fixed ancestor, edges inside one fixed group are hidden, and every edge
    /// gets a type. Afterwards ForceNodeInfo gets node kinds, group members, parents and initial
    /// group radii. Returns false, after undoing the hiding, when Prepare finds nothing to move.
    /// </summary>
    private bool PrepareGroupedGraph(LayoutGraph graph) {
      this.layoutGraph = graph;
      if (graph == null) {
        return false;
      }
      this.grouping = new GroupingSupport(graph);
      this.groupEdges = new ObjectArrayList(500);
      // May be null, in which case no group is fixed and fixedGroupLocations is not allocated.
      IDataProvider fixedGroups = graph.GetDataProvider(FixedGroupNodesDpKey);
      int[] layers = null;
      // MainSubset layers are computed here and passed on so Prepare does not compute them again.
      if ((Scope) scope == Scope.MainSubset) {
        layers = new int[graph.N];
        INodeMap layerMap = Maps.CreateIndexNodeMap(layers);
        Bfs.GetLayers(graph, graph.GetDataProvider(AffectedNodesDpKey), layerMap);
      }
      this.fixedGroupOwners = new int[graph.N];
      Node root = this.grouping.Root;
      if (fixedGroups != null) {
        this.fixedGroupLocations = new HashMap();
      }
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok) {
        Node node = nodeCursor.Node;
        // -1 marks a node outside any fixed group; a fixed group node itself gets an owner only if
        // one of its own ancestors is fixed.
        this.fixedGroupOwners[node.Index] = -1;
        Node parent = this.grouping.GetParent(node);
        if (parent != root) {
          bool insideFixedGroup = false;
          if (fixedGroups != null) {
            // Walks up to the root to learn whether any ancestor is fixed.
            while (parent != root) {
              if (fixedGroups.GetBool(parent)) {
                insideFixedGroup = true;
                break;
              }
              parent = this.grouping.GetParent(parent);
            }
          }
          if (!insideFixedGroup) {
            parent = this.grouping.GetParent(node);
            // One helper edge per ancestor below the root: a node two levels deep gets an edge to
            // its parent and one to its grandparent, later typed Parent and Ancestor.
            while (parent != root) {
              this.groupEdges.Add(graph.CreateEdge(node, parent));
              parent = this.grouping.GetParent(parent);
            }
          }
          else {
            // The walk continues past the first fixed ancestor so the outermost one becomes the
            // owner; nested fixed groups collapse into it.
            Node outermost = parent;
            parent = this.grouping.GetParent(parent);
            while (parent != root) {
              if (fixedGroups.GetBool(parent)) {
                outermost = parent;
              }
              parent = this.grouping.GetParent(parent);
            }
            this.fixedGroupOwners[node.Index] = outermost.Index;
          }
        }
        nodeCursor.Next();
      }
      if (fixedGroups != null) {
        this.hiddenEdges = new ObjectArrayList(32);
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
          Edge edge = edgeCursor.Edge;
          edgeCursor.Next();
          int owner = this.fixedGroupOwners[edge.Source.Index];
          // Edges whose ends share the same fixed owner are hidden for the run, since their ends
          // move rigidly together; RestoreHiddenEdges shifts their bends afterwards.
          if (owner>=0 && (this.fixedGroupOwners[edge.Target.Index])==owner) {
            graph.Hide(edge);
            this.hiddenEdges.Add(edge);
          }
        }
      }
      // Allocated after the helper edges exist so their indices fit; the default 0 equals
      // EdgeTypeNormal.
      this.edgeTypes = new sbyte[graph.E];
      int i = 0;
      while (i<this.groupEdges.Count) {
        Edge groupEdge = (Edge) this.groupEdges[i];
        // Helper edges run child to ancestor, so the edge to the direct parent is Parent and every
        // higher one is Ancestor.
        if ((this.grouping.GetParent(groupEdge.Source))==groupEdge.Target) {
          this.edgeTypes[groupEdge.Index] = EdgeTypeParent;
        }
        else {
          this.edgeTypes[groupEdge.Index] = EdgeTypeAncestor;
        }
        i++;
      }
      IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
      while (edgeCursor2.Ok) {
        Edge edge = edgeCursor2.Edge;
        int index = edge.Index;
        // Only edges still at the default are classified; grouping.IsNormalEdge decides between
        // Normal and InterGroup.
        if (this.edgeTypes[index]==EdgeTypeNormal) {
          if (this.grouping.IsNormalEdge(edge)) {
            this.edgeTypes[index] = EdgeTypeNormal;
          }
          else {
            this.edgeTypes[index] = EdgeTypeInterGroup;
          }
        }
        edgeCursor2.Next();
      }
      // Maps GroupNodeCompactness to exponents and the parent weight. At 0 inter-group edges use
      // exponent 2 and the weight is 0.001; below 0.1 the weight grows linearly to about 0.002;
      // from 0.1 it is 0.011 + 10c³, so the default 0.2 gives 0.091 and 1.0 gives 10.011.
      double compactness = GroupNodeCompactness;
      double parentWeight = 0.3;
      if (compactness == 0) {
        this.groupExponent = 0;
        this.interGroupExponent = 2;
        this.parentExponent = 0;
        parentWeight = 0.001;
      }
      else if (compactness < MinTemperature) {
        this.groupExponent = 1;
        this.interGroupExponent = 0;
        this.parentExponent = 0;
        parentWeight = 0.001 + 0.01*compactness;
      }
      else {
        this.groupExponent = 1;
        this.interGroupExponent = 0;
        this.parentExponent = 0;
        parentWeight = 0.011 + compactness*compactness*compactness*10;
      }
      // With preferredEdgeLength 80 and interGroupExponent 0 this is 1/80; at compactness 0.2
      // parentAttraction is 0.091/80 ≈ 0.00114.
      this.interGroupAttraction = Math.Pow(this.preferredEdgeLength, (-(this.interGroupExponent + 1)));
      this.parentAttraction = parentWeight*Math.Pow(this.preferredEdgeLength, (-(this.parentExponent + 1)));
      // If Prepare fails, the grouping state is dropped and the hidden edges are unhidden here,
      // leaving hiddenEdges empty for the caller's cleanup.
      if (!Prepare(graph, layers)) {
        if (this.grouping != null) {
          this.grouping.Dispose();
          this.grouping = null;
        }
        this.fixedGroupOwners = null;
        this.edgeTypes = null;
        if (this.hiddenEdges != null) {
          for (int k = 0; k<this.hiddenEdges.Count; k++) {
            graph.Unhide((Edge) this.hiddenEdges[k]);
          }
          this.hiddenEdges.Clear();
        }
        return false;
      }
      // Marks nodes already converted to offsets inside some fixed group.
      bool[] handled = new bool[graph.NodeCount];
      INodeCursor nodeCursor2 = this.grouping.GetDescendants(this.grouping.Root).Nodes();
      while (nodeCursor2.Ok) {
        Node node = nodeCursor2.Node;
        ForceNodeInfo info = this.nodeInfos[node.Index];
        if (this.grouping.IsGroupNode(node)) {
          if (fixedGroups!=null&&fixedGroups.GetBool(node)) {
            // Records the group location before the run; RestoreHiddenEdges compares it with the
            // final location to shift the bends of hidden edges.
            this.fixedGroupLocations[node]=graph.GetLocation(node);
            info.NodeKind = NodeKindFixedGroup;
            YList descendants = this.grouping.GetDescendants(node);
            // A fixed group lists all descendants, not only children; their coordinates become
            // offsets from the group center, so moving the group's own X and Y moves its whole
            // contents.
            info.GroupMembers = descendants;
            // A fixed group already marked as a descendant of another fixed group does not rewrite
            // its members' parent and offsets.
            if (!handled[node.Index]) {
              for (ListCell listCell = descendants.FirstCell; listCell!=null; listCell = listCell.Succ()) {
                Node descendant = (Node) listCell.Info;
                ForceNodeInfo descendantInfo = this.nodeInfos[descendant.Index];
                descendantInfo.GroupParent = info;
                handled[descendant.Index] = true;
                descendantInfo.X = graph.GetCenterX(descendant) - graph.GetCenterX(node);
                descendantInfo.Y = graph.GetCenterY(descendant) - graph.GetCenterY(node);
                // Offsets lie in the plane; members have no Z offset.
                descendantInfo.Z = 0;
              }
            }
          }
          else {
            NodeList children = this.grouping.GetChildren(node);
            // A group node without children is handled as a normal node.
            if (children!=null && children.Count!=0) {
              info.NodeKind = NodeKindGroup;
              info.GroupMembers = children;
            }
            else {
              info.NodeKind = NodeKindNormal;
            }
          }
        }
        else {
          info.NodeKind = NodeKindNormal;
        }
        // A GroupParent set above for fixed group members is kept; all other nodes point to their
        // direct parent unless that is the root.
        if (info.GroupParent == null && (this.grouping.GetParent(node))!=this.grouping.Root) {
          info.GroupParent = this.nodeInfos[this.grouping.GetParent(node).Index];
        }
        nodeCursor2.Next();
      }
      // Computes initial radii bottom-up; the value returned for the root itself is not stored.
      this.CalculateGroupRadius(this.grouping, this.grouping.Root);
      return true;
    }
    /// <summary>
    /// Estimates a group's radius from its k children, recursing into non-fixed child groups with
    /// children and storing the result as their GroupRadius and Radius; other children contribute
    /// their own Radius. The result is sqrt((sqrt(Σ3r²/(k+1)) + 0.9L)² · k)/2 + L: two children of
    /// radius 20 with L = 80 give Σ = 2400, sqrt(800) ≈ 28.3, plus 72 is 100.3, times sqrt(2) ≈
    /// 141.8, halved ≈ 70.9, plus 80 ≈ 150.9.
    /// </summary>
    private double CalculateGroupRadius(GroupingSupport groupingSupport, Node groupNode) {
      NodeList children = groupingSupport.GetChildren(groupNode);
      double sum = 0;
      for (ListCell listCell = children.FirstCell; listCell!=null; listCell = listCell.Succ()) {
        Node node = (Node) listCell.Info;
        double radius;
        ForceNodeInfo info = this.nodeInfos[node.Index];
        if (groupingSupport.IsGroupNode(node) && !groupingSupport.GetChildren(node).IsEmpty() && info.NodeKind != NodeKindFixedGroup) {
          radius = this.CalculateGroupRadius(groupingSupport, node);
          info.GroupRadius = radius;
          info.Radius = radius;
        }
        else {
          radius = this.nodeInfos[node.Index].Radius;
        }
        sum += ((radius*radius))*3;
      }
      return (Math.Sqrt(Square(Math.Sqrt(sum/(children.Count + 1)) + this.preferredEdgeLength*0.9)*children.Count))*0.5 + this.preferredEdgeLength;
    }
    /// <summary>
    /// Deletes the helper edges from PrepareGroupedGraph; Contains guards edges that are no longer
    /// in the graph.
    /// </summary>
    private void RemoveGroupEdges() {
      if (this.groupEdges != null) {
        for (int i = 0; i<this.groupEdges.Count; i++) {
          Edge edge = (Edge) this.groupEdges[i];
          if (this.layoutGraph.Contains(edge)) {
            this.layoutGraph.RemoveEdge(edge);
          }
        }
      }
    }
    /// <summary>
    /// Unhides the edges inside fixed groups. Their ends moved rigidly with the group, so any bends
    /// are translated by the group's displacement, taken from the source node's GroupParent: a
    /// group moved from (100,50) to (160,20) shifts every bend by (60,-30). Edges without bends are
    /// only unhidden.
    /// </summary>
    private void RestoreHiddenEdges() {
      if (this.hiddenEdges != null) {
        for (int i = 0; i < this.hiddenEdges.Count; i++) {
          Edge edge = (Edge) this.hiddenEdges[i];
          this.layoutGraph.Unhide(edge);
          IEdgeLayout edgeLayout = this.layoutGraph.GetEdgeLayout(edge);
          if (edgeLayout.PointCount()>0) {
            Node node = this.nodeInfos[edge.Source.Index].GroupParent.Node;
            YPoint location = this.layoutGraph.GetLocation(node);
            YPoint oldLocation = (YPoint) this.fixedGroupLocations[node];
            double dx = location.X - oldLocation.X;
            double dy = location.Y - oldLocation.Y;
            for (int j = 0; j < edgeLayout.PointCount(); j++) {
              YPoint point = edgeLayout.GetPoint(j);
              edgeLayout.SetPoint(j, point.X + dx, point.Y + dy);
            }
          }
        }
      }
    }
    /// <summary>
    /// Runs after WriteResult. Removes helper edges and restores hidden edges so the graph has its
    /// own edges again, then lets RecursiveGroupLayout without a core layout compute the group node
    /// bounds through GroupBoundsWrapper, and finally drops all grouping state.
    /// </summary>
    private void FinishGroupedLayout() {
      this.RemoveGroupEdges();
      this.RestoreHiddenEdges();
      bool translateNodeLabels = false;
      // Reads whether the labeling stage translates node labels, to pass that setting to the
      // bounds calculator below.
      if (this.Labeling is LabelLayoutTranslator) {
        translateNodeLabels = ((LabelLayoutTranslator) this.Labeling).TranslateNodeLabels;
      }
      IGroupBoundsCalculator calculator = this.GroupBoundsCalculator;
      // A null GroupBoundsCalculator falls back to a fresh MinimumSizeGroupBoundsCalculator.
      if (this.GroupBoundsCalculator == null) {
        IGroupBoundsCalculator defaultCalculator = new MinimumSizeGroupBoundsCalculator();
        calculator = defaultCalculator;
      }
      bool considerNodeLabels = false;
      // An InsetsGroupBoundsCalculator temporarily takes TranslateNodeLabels as its
      // ConsiderNodeLabels; the previous value is put back after the group layout.
      if (calculator is InsetsGroupBoundsCalculator) {
        InsetsGroupBoundsCalculator insetsCalculator = (InsetsGroupBoundsCalculator) calculator;
        considerNodeLabels = insetsCalculator.ConsiderNodeLabels;
        insetsCalculator.ConsiderNodeLabels = translateNodeLabels;
      }
      IGroupBoundsCalculator wrapper = new GroupBoundsWrapper(calculator);
      new RecursiveGroupLayout(null, wrapper).ApplyLayout(this.layoutGraph);
      if (calculator is InsetsGroupBoundsCalculator) {
        ((InsetsGroupBoundsCalculator) calculator).ConsiderNodeLabels = considerNodeLabels;
      }
      // Cleared so a following flat run does not see types or owners of this graph.
      this.groupEdges = null;
      this.fixedGroupOwners = null;
      this.edgeTypes = null;
      if (this.grouping != null) {
        this.grouping.Dispose();
        this.grouping = null;
      }
      this.hiddenEdges = null;
    }
    /// <summary>
    /// Builds per-node state for one run and returns whether any node can move; it returns false
    /// when graph is null or graph.N is below 1. It fixes the temperature scale and force factors,
    /// creates a ForceNodeInfo for every node, resets the paths of edges whose ends may move, fills
    /// movableNodes, seeds the heat and barycenter totals, precomputes per-edge factors when needed
    /// and, for partial scopes, moves affected nodes next to their fixed neighbors.
    /// </summary>
    private bool Prepare(LayoutGraph graph, int[] layers) {
      if (graph != null && graph.N >= 1) {
        this.layoutGraph = graph;
        this.pass = 1;
        this.timer = new ElapsedTimer();
        this.nodeCount = graph.NodeCount;
        this.squaredEdgeLength = Square(this.preferredEdgeLength);
        this.nodeInfos = new ForceNodeInfo[this.nodeCount];
        // Fewer nodes mean more moves between time checks: 50 nodes give 2001, 100000 nodes give
        // 2.
        this.checkInterval = 1 + 100000 / this.nodeCount;
        // For gravityFactor 0.5 and length 80 this is 0.5 / 480 ≈ 0.00104 per unit of distance to
        // the centroid.
        this.gravityStrength = this.gravityFactor / (this.preferredEdgeLength * 6);
        this.attractionFactor = Math.Pow(this.preferredEdgeLength, (-(attraction + 1)));
        this.repulsionFactor = Math.Pow(this.preferredEdgeLength, ((repulsion + 1)));
        this.totalHeat = 0;
        this.totalSquaredHeat = 0;
        this.barycenterSum = new Vector3();
        // With the default length 80 this is 1600; the floor of 10 matters only below a length of
        // 0.5.
        this.maxTemperature = Math.Max(MaxTemperatureFactor * this.preferredEdgeLength, 10);
        if (this.Deterministic) {
          // A fixed seed makes placement, shuffles and worker seeds repeat between runs; otherwise
          // a default-constructed sampler is used.
          this.random = new RandomSampler(666L);
        }
        else {
          this.random = new RandomSampler();
        }
        double temperature;
        // With the defaults 0.65 and 80 the start temperature is 39 for AsIs and 52 otherwise,
        // clamped to [0.1, maxTemperature].
        if (this.initialPlacement == (sbyte) InitialPlacement.AsIs) {
          temperature = Math.Max(MinTemperature, Math.Min(this.initialTemperature * this.preferredEdgeLength * 0.75, this.maxTemperature));
        }
        else {
          temperature = Math.Max(MinTemperature, Math.Min(this.initialTemperature * this.preferredEdgeLength, this.maxTemperature));
        }
        IDataProvider affected = graph.GetDataProvider(AffectedNodesDpKey);
        // Every scope other than All needs the AffectedNodesDpKey provider.
        if (this.Scope != Scope.All && affected == null) {
          throw new InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
        }
        // Flat graphs compute the MainSubset layers here; PrepareGroupedGraph passes its own.
        if (layers == null && (Scope) this.scope == Scope.MainSubset) {
          layers = new int[this.nodeCount];
          INodeMap layerMap = Maps.CreateIndexNodeMap(layers);
          Bfs.GetLayers(graph, affected, layerMap);
        }
        // The movable count is computed first and the array filled afterwards; both passes must
        // agree.
        int movableCount = this.nodeCount;
        int affectedCount = 0;
        switch (this.Scope) {
          case Scope.All:
            // Every edge path is reset and every node moves except those owned by a fixed group.
            LayoutGraphUtilities.ResetPaths(graph, true);
            if (this.fixedGroupOwners != null) {
              for (int j = 0; j<this.fixedGroupOwners.Length; j++) {
                if (this.fixedGroupOwners[j]>= 0) {
                  movableCount--;
                }
              }
            }
            break;
          // A node moves if it is affected or lies at a BFS layer in [0,5) from the affected set,
          // unless a fixed group owns it; edges touching such a node are reset. Without any
          // affected node outside fixed groups there is nothing to do.
          case Scope.MainSubset: {
            bool[] involved = new bool[graph.N];
            movableCount = 0;
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
              Node node = nodeCursor.Node;
              if (this.fixedGroupOwners == null || (this.fixedGroupOwners[node.Index])<0) {
                if (affected.GetBool(node)) {
                  affectedCount++;
                  involved[node.Index] = true;
                }
                if (affected.GetBool(node) || (layers[node.Index]<5 && (layers[node.Index])>= 0)) {
                  movableCount++;
                  involved[node.Index] = true;
                }
              }
              nodeCursor.Next();
            }
            if (affectedCount<1) {
              return false;
            }
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
              Edge edge = edgeCursor.Edge;
              if (involved[edge.Source.Index]||involved[edge.Target.Index]) {
                LayoutGraphUtilities.ResetPath(graph, edge, true);
              }
              edgeCursor.Next();
            }
            break;
          }
          // Only affected nodes outside fixed groups move; edges with an affected end are reset,
          // even when that end lies in a fixed group.
          case Scope.Subset: {
            movableCount = 0;
            IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
            while (edgeCursor2.Ok) {
              Edge edge2 = edgeCursor2.Edge;
              if (affected.GetBool(edge2.Source)||affected.GetBool(edge2.Target)) {
                LayoutGraphUtilities.ResetPath(graph, edge2, true);
              }
              edgeCursor2.Next();
            }
            INodeCursor nodeCursor2 = graph.GetNodeCursor();
            while (nodeCursor2.Ok) {
              Node node2 = nodeCursor2.Node;
              if (affected.GetBool(node2)) {
                if (this.fixedGroupOwners == null || (this.fixedGroupOwners[node2.Index])<0) {
                  movableCount++;
                }
              }
              nodeCursor2.Next();
            }
            break;
          }
        }
        // Filled from the back with --movableCount, which must reach exactly 0; the check after
        // the loop enforces that.
        this.movableNodes = new ForceNodeInfo[movableCount];
        INodeCursor nodeCursor3 = graph.GetNodeCursor();
        while (nodeCursor3.Ok) {
          Node node3 = nodeCursor3.Node;
          ForceNodeInfo info;
          switch ((Scope) this.scope) {
            case Scope.MainSubset:
              if (affected.GetBool(node3)) {
                info = new ForceNodeInfo(node3, temperature, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
                if (this.fixedGroupOwners != null && (this.fixedGroupOwners[node3.Index])>= 0) {
                  info.Temperature = 0.0;
                }
                else {
                  this.movableNodes[--movableCount] = info;
                }
              }
              else {
                // Unaffected nodes near the affected set start cooler: temperature / (layer + 2),
                // so layer 0 gets half and layer 3 a fifth. They are created with IsMovable false,
                // which skips jitter and gravity for them and makes UpdateHeat damp them further.
                info = new ForceNodeInfo(node3, temperature/(layers[node3.Index] + 2), false, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
                info.LayerDepth=layers[node3.Index];
                if (this.fixedGroupOwners!=null && this.fixedGroupOwners[node3.Index]>=0) {
                  info.Temperature = 0.0;
                }
                else if (layers[node3.Index]<5&&(layers[node3.Index])>= 0) {
                  this.movableNodes[--movableCount] = info;
                }
                else {
                  info.Temperature = 0.0;
                }
              }
              break;
            case Scope.Subset:
              if (affected.GetBool(node3)) {
                info = new ForceNodeInfo(node3, temperature, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
                if (this.fixedGroupOwners != null && (this.fixedGroupOwners[node3.Index])>= 0) {
                  info.Temperature = 0.0;
                }
                else {
                  this.movableNodes[--movableCount] = info;
                }
              }
              else {
                // Unaffected nodes in Subset scope get temperature 0 and never enter movableNodes,
                // so they stay where they are.
                info = new ForceNodeInfo(node3, 0, false, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
              }
              break;
            default:
              info = new ForceNodeInfo(node3, temperature, true, this.preferredEdgeLength, this.nodeCount, this.random, graph, this.initialPlacement);
              if (this.fixedGroupOwners != null && (this.fixedGroupOwners[node3.Index])>= 0) {
                info.Temperature = 0.0;
                // Fixed group members get no temperature and no Z; their X and Y become offsets in
                // PrepareGroupedGraph.
                info.Z = 0.0;
              }
              else {
                this.movableNodes[--movableCount] = info;
              }
              break;
          }
          this.nodeInfos[node3.Index] = info;
          nodeCursor3.Next();
        }
        // Seeds the shared totals that ApplyWorkerResult and MoveNode then keep current
        // incrementally.
        for (int k = 0; k<this.movableNodes.Length; k++) {
          ForceNodeInfo movable = this.movableNodes[k];
          this.totalHeat += movable.Temperature;
          this.totalSquaredHeat += Square(movable.Temperature);
          this.barycenterSum.X += movable.X;
          this.barycenterSum.Y += movable.Y;
          this.barycenterSum.Z += movable.Z;
        }
        // A positive remainder means the counting pass above found more movable nodes than the
        // filling pass created.
        if (movableCount>0) {
          throw new Exception("Unexpected number of nodes allocated!");
        }
        // Per-edge factors are needed when a preferred length provider exists or in MainSubset,
        // where edges between unaffected nodes take their length from the current drawing;
        // otherwise the Simple force methods with global factors run.
        if (graph.GetDataProvider(PreferredEdgeLengthDpKey)==null && (Scope) this.scope!=Scope.MainSubset) {
          this.useEdgeFactors = false;
        } else {
          this.useEdgeFactors = true;
          this.edgeAttractionFactors = new double[graph.E];
          this.edgeRepulsionFactors = new double[graph.E];
          IEdgeCursor edgeCursor3 = graph.GetEdgeCursor();
          while (edgeCursor3.Ok) {
            Edge edge3 = edgeCursor3.Edge;
            // GetPreferredLength reads nodeInfos radii, so this must come after all ForceNodeInfo
            // objects exist.
            double length = this.GetPreferredLength(edge3);
            this.edgeAttractionFactors[edge3.Index] = Math.Pow(length, (-(this.attraction + 1)));
            this.edgeRepulsionFactors[edge3.Index] = Math.Pow(length, this.repulsion + 1);
            edgeCursor3.Next();
          }
        }
        // Partial scopes move affected nodes next to their fixed neighbors before the simulation
        // starts.
        if (this.Scope!=Scope.All) {
          this.PlaceAffectedNodesAtNeighborCenters();
        }
        return this.movableNodes.Length!=0;
      }
      return false;
    }

    /// <summary>
    /// Breadth-first placement of affected nodes, starting with those adjacent to an unaffected
    /// node. Each dequeued node moves to the mean X and Y of its neighbors that are unaffected or
    /// already placed, and queues its unseen affected neighbors, so placement spreads outward from
    /// the fixed part. Affected nodes without a path of affected nodes to an unaffected neighbor
    /// are never queued and keep their initial position; Z is not changed.
    /// </summary>
    private void PlaceAffectedNodesAtNeighborCenters() {
      YList queue = new YList();
      INodeMap stateMap = layoutGraph.CreateNodeMap();
      // Identity markers in stateMap: null means unseen, queued means waiting, placed means final.
      object queued = new object();
      object placed = new object();
      IDataProvider affected = layoutGraph.GetDataProvider(AffectedNodesDpKey);
      INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
      while (nodeCursor.Ok) {
        Node node = nodeCursor.Node;
        if (!affected.GetBool(node)) {
          INodeCursor neighborCursor = node.GetNeighborCursor();
          while (neighborCursor.Ok) {
            Node neighbor = neighborCursor.Node;
            if (affected.GetBool(neighbor)&&stateMap.Get(neighbor)==null) {
              stateMap.Set(neighbor, queued);
              queue.AddLast(neighbor);
            }
            neighborCursor.Next();
          }
        }
        nodeCursor.Next();
      }
      while (!queue.IsEmpty()) {
        Node current = (Node) queue.Pop();
        int count = 0;
        int sumX = 0;
        int sumY = 0;
        INodeCursor neighborCursor2 = current.GetNeighborCursor();
        while (neighborCursor2.Ok) {
          Node neighbor = neighborCursor2.Node;
          if (stateMap.Get(neighbor)==null&&affected.GetBool(neighbor)) {
            stateMap.Set(neighbor, queued);
            queue.AddLast(neighbor);
          }
          // Only neighbors with final coordinates count; a queued but unplaced neighbor is
          // skipped. Neighbors at (0,0) and (100,40) put the node at (50,20).
          if (!affected.GetBool(neighbor)|| stateMap.Get(neighbor) == placed) {
            sumX = (int) (sumX + this.nodeInfos[neighbor.Index].X);
            sumY = (int) (sumY + this.nodeInfos[neighbor.Index].Y);
            count++;
          }
          neighborCursor2.Next();
        }
        // Without such a neighbor the node keeps its position but is still marked placed, so later
        // nodes may average over it.
        if (count>0) {
          this.nodeInfos[current.Index].X = sumX/count;
          this.nodeInfos[current.Index].Y = sumY/count;
        }
        stateMap.Set(current, placed);
      }
      layoutGraph.DisposeNodeMap(stateMap);
    }
    /// <summary>
    /// Fisher–Yates shuffle drawing from the shared sampler; with Deterministic the order repeats
    /// between runs.
    /// </summary>
    private void ShuffleMovableNodes() {
      for (int i = this.movableNodes.Length - 1; i>0; i--) {
        int j = this.random.Next(i + 1);
        ForceNodeInfo swap = this.movableNodes[j];
        this.movableNodes[j] = this.movableNodes[i];
        this.movableNodes[i] = swap;
      }
    }

    #endregion

    #region Edge forces using individual edge factors

    /// <summary>
    /// Edge forces for one node with per-edge factors. Each incident edge marks its neighbor
    /// visited, so the repulsion pass skips it, and adds attraction minus that edge's own repulsion
    /// term along the direction to the neighbor. With both exponents 1 and length 80 a gap of 80
    /// gives 1 − 1 = 0, a balance, and a gap of 160 gives 4 − 0.25 = 3.75 of pull.
    /// </summary>
    internal void AccumulateEdgeForces(
        ForceNodeInfo info, 
        Vector3 force, 
        bool[] visited) {
      int index = info.Node.Index;
      double forceX = 0;
      double forceY = 0;
      double forceZ = 0;
      visited[index] = true;
      double parentFactor;
      // (SpacingDistance / GroupRadius)³ × parentAttraction: a group whose members spread to twice
      // its radius pulls them eight times as hard.
      if (info.GroupMembers != null && info.GroupRadius>0.0) {
        double ratio = (info.SpacingDistance/info.GroupRadius);
        parentFactor = ratio*ratio*ratio*this.parentAttraction;
      }
      else {
        parentFactor = 0.0;
      }
      bool noEdgeTypes = (this.edgeTypes==null);
      // A fixed group also carries the edges that cross its boundary: each is measured from the
      // member's absolute position, group position plus offset, and uses the inter-group law;
      // overlapping ends (gap ≤ 0) add nothing.
      if (info.NodeKind==NodeKindFixedGroup) {
        for(ListCell listCell = this.grouping.GetEdgesGoingIn(info.Node).FirstCell; listCell!=null; listCell=listCell.Succ()) {
          Edge edge = (Edge) listCell.Info;
          ForceNodeInfo source = this.nodeInfos[edge.Source.Index];
          int targetIndex = edge.Target.Index;
          ForceNodeInfo target = this.nodeInfos[targetIndex];
          visited[targetIndex] = true;
          double dx;
          double dy;
          double dz;
          // A source in another fixed group is likewise turned into absolute coordinates.
          if (source.GroupParent!=null && source.GroupParent.NodeKind==NodeKindFixedGroup) {
            dx = source.GroupParent.X + source.X - (info.X + target.X);
            dy = source.GroupParent.Y + source.Y - (info.Y + target.Y);
            dz = source.GroupParent.Z + source.Z - (info.Z + target.Z);
          }
          else {
            dx = source.X - (info.X + target.X);
            dy = source.Y - (info.Y + target.Y);
            dz = source.Z - (info.Z + target.Z);
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          double factor = 1;
          if (this.considerNodeSizes) {
            double distance = Math.Sqrt(squaredDistance);
            double gap = distance - (source.Radius + target.Radius);
            if (gap<=0.0) {
              continue;
            }
            // Magnitude interGroupAttraction · gap^(e+1); the division by distance turns
            // (dx,dy,dz) into a unit direction.
            factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
          }
          else {
            // Magnitude interGroupAttraction · distance^(e+1), since dx already carries one power
            // of the distance.
            factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
          }
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
        for(ListCell listCell2 = this.grouping.GetEdgesGoingOut(info.Node).FirstCell; listCell2!=null; listCell2=listCell2.Succ()) {
          Edge edge2 = (Edge) listCell2.Info;
          ForceNodeInfo target = this.nodeInfos[edge2.Target.Index];
          int sourceIndex = edge2.Source.Index;
          ForceNodeInfo source = this.nodeInfos[sourceIndex];
          visited[sourceIndex] = true;
          double dx;
          double dy;
          double dz;
          if (target.GroupParent!=null && target.GroupParent.NodeKind==NodeKindFixedGroup) {
            dx = target.GroupParent.X + target.X - (info.X + source.X);
            dy = target.GroupParent.Y + target.Y - (info.Y + source.Y);
            dz = target.GroupParent.Z + target.Z - (info.Z + source.Z);
          }
          else {
            dx = target.X - (info.X + source.X);
            dy = target.Y - (info.Y + source.Y);
            dz = target.Z - (info.Z + source.Z);
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          double factor = 1;
          if (this.considerNodeSizes) {
            double distance = Math.Sqrt(squaredDistance);
            double gap = distance - (target.Radius + source.Radius);
            if (gap<=0.0) {
              continue;
            }
            factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
          }
          else {
            factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
          }
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
      }
      // Regular incident edges. A neighbor inside a fixed group is measured at its absolute
      // position; coincident nodes (distance 0) add nothing.
      for(Edge inEdge = info.Node.FirstInEdge; inEdge!=null; inEdge=inEdge.NextInEdge) {
        int otherIndex = inEdge.Source.Index;
        ForceNodeInfo other = this.nodeInfos[otherIndex];
        visited[otherIndex] = true;
        double dx;
        double dy;
        double dz;
        ForceNodeInfo otherParent = other.GroupParent;
        if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
          dx = otherParent.X + other.X - info.X;
          dy = otherParent.Y + other.Y - info.Y;
          dz = otherParent.Z + other.Z - info.Z;
        }
        else {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        double squaredDistance = dx*dx + dy*dy + dz*dz;
        double factor = 1;
        double distance = Math.Sqrt(squaredDistance);
        if (distance!=0.0) {
          double gap;
          if (this.considerNodeSizes) {
            // Gap between the node discs, clamped to 1e-6 so the repulsion division never reaches
            // zero; overlapping nodes therefore repel very strongly.
            gap = Math.Max(1E-06, distance - (info.Radius + other.Radius));
          }
          else {
            gap = distance;
          }
          if (!noEdgeTypes && this.edgeTypes[inEdge.Index] != EdgeTypeNormal) {
            switch (this.edgeTypes[inEdge.Index]) {
              // Ancestor helper edges add no force; the neighbor is already marked visited, so the
              // ancestor does not repel this node either.
              case EdgeTypeAncestor:
                continue;
              // Here info is the parent group, because helper edges run child to parent, so the
              // spread of info's own members scales the pull.
              case EdgeTypeParent:
                factor = parentFactor*Math.Pow(distance, (this.parentExponent + 1));
                break;
              // Inter-group edges: attraction on the center distance minus the edge's repulsion
              // term on the gap.
              case EdgeTypeInterGroup:
                factor = this.interGroupAttraction*Math.Pow(distance, (this.interGroupExponent + 1));
                switch (this.repulsion) {
                  case 0:
                    factor -= this.edgeRepulsionFactors[inEdge.Index]/gap;
                    break;
                  case 1:
                    factor -= this.edgeRepulsionFactors[inEdge.Index]/(gap*gap);
                    break;
                  case 2:
                    factor -= this.edgeRepulsionFactors[inEdge.Index]/(gap*gap*gap);
                    break;
                  default:
                    factor -= this.edgeRepulsionFactors[inEdge.Index]/Math.Pow(gap, (this.repulsion + 1));
                    break;
                }
                break;
              default:
                factor = 0;
                break;
            }
          }
          else {
            switch (this.attraction) {
              case 0:
                factor = gap*this.edgeAttractionFactors[inEdge.Index];
                break;
              case 1:
                factor = gap*gap*this.edgeAttractionFactors[inEdge.Index];
                break;
              case 2:
                factor = gap*gap*gap*this.edgeAttractionFactors[inEdge.Index];
                break;
              default:
                factor = Math.Pow(gap, (this.attraction + 1))*this.edgeAttractionFactors[inEdge.Index];
                break;
            }
            switch (this.repulsion) {
              case 0:
                factor -= this.edgeRepulsionFactors[inEdge.Index]/gap;
                break;
              case 1:
                factor -= this.edgeRepulsionFactors[inEdge.Index]/(gap*gap);
                break;
              case 2:
                factor -= this.edgeRepulsionFactors[inEdge.Index]/(gap*gap*gap);
                break;
              default:
                factor -= this.edgeRepulsionFactors[inEdge.Index]/Math.Pow(gap, (this.repulsion + 1));
                break;
            }
          }
          // Turns the scalar into a force along the unit direction to the neighbor; a negative
          // factor pushes away.
          factor /= distance;
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
      }
      // Same as the in-edge loop; for Parent edges info is the child, so the ratio comes from the
      // parent group other.
      for(Edge outEdge = info.Node.FirstOutEdge; outEdge!=null; outEdge=outEdge.NextOutEdge) {
        int otherIndex = outEdge.Target.Index;
        ForceNodeInfo other = this.nodeInfos[otherIndex];
        visited[otherIndex] = true;
        double dx;
        double dy;
        double dz;
        ForceNodeInfo otherParent = other.GroupParent;
        if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
          dx = otherParent.X + other.X - info.X;
          dy = otherParent.Y + other.Y - info.Y;
          dz = otherParent.Z + other.Z - info.Z;
        }
        else {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        double squaredDistance = dx*dx + dy*dy + dz*dz;
        double factor = 1;
        double distance = Math.Sqrt(squaredDistance);
        if (distance!=0.0) {
          double gap;
          if (this.considerNodeSizes) {
            gap = Math.Max(1E-06, distance - (info.Radius + other.Radius));
          }
          else {
            gap = distance;
          }
          if (!noEdgeTypes && this.edgeTypes[outEdge.Index] != EdgeTypeNormal) {
            switch (this.edgeTypes[outEdge.Index]) {
              case EdgeTypeAncestor:
                continue;
              case EdgeTypeParent: {
                // The parent's spread relative to its radius, cubed as in parentFactor above.
                double ratio = other.SpacingDistance/other.GroupRadius;
                factor = ratio*ratio*ratio*this.parentAttraction*Math.Pow(distance, (this.parentExponent + 1));
                break;
              }
              case EdgeTypeInterGroup:
                factor = this.interGroupAttraction*Math.Pow(distance, (this.interGroupExponent + 1));
                switch (this.repulsion) {
                  case 0:
                    factor -= this.edgeRepulsionFactors[outEdge.Index]/gap;
                    break;
                  case 1:
                    factor -= this.edgeRepulsionFactors[outEdge.Index]/(gap*gap);
                    break;
                  case 2:
                    factor -= this.edgeRepulsionFactors[outEdge.Index]/(gap*gap*gap);
                    break;
                  default:
                    factor -= this.edgeRepulsionFactors[outEdge.Index]/Math.Pow(gap, (this.repulsion + 1));
                    break;
                }
                break;
              default:
                factor = 0;
                break;
            }
          }
          else {
            switch (this.attraction) {
              case 0:
                factor = gap*this.edgeAttractionFactors[outEdge.Index];
                break;
              case 1:
                factor = gap*gap*this.edgeAttractionFactors[outEdge.Index];
                break;
              case 2:
                factor = gap*gap*gap*this.edgeAttractionFactors[outEdge.Index];
                break;
              default:
                factor = Math.Pow(gap, (this.attraction + 1))*this.edgeAttractionFactors[outEdge.Index];
                break;
            }
            switch (this.repulsion) {
              case 0:
                factor -= this.edgeRepulsionFactors[outEdge.Index]/gap;
                break;
              case 1:
                factor -= this.edgeRepulsionFactors[outEdge.Index]/(gap*gap);
                break;
              case 2:
                factor -= this.edgeRepulsionFactors[outEdge.Index]/(gap*gap*gap);
                break;
              default:
                factor -= this.edgeRepulsionFactors[outEdge.Index]/Math.Pow(gap, (this.repulsion + 1));
                break;
            }
          }
          factor /= distance;
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
      }
      // Added to, not assigned: the impulse already holds jitter and gravity.
      force.X += forceX;
      force.Y += forceY;
      force.Z += forceZ;
    }
    #endregion 
    #region Repulsive forces using individual edge factors

    /// <summary>
    /// Repulsion step of the per-edge model. For a fixed group, each member repels from its
    /// absolute position and is marked visited first, and AccumulateRepulsion skips others of the
    /// same group, so members never repel one another; then the group node itself repels from its
    /// own position. position is the worker's scratch vector.
    /// </summary>
    internal void AccumulateGroupForces(ForceNodeInfo info, Vector3 force, bool[] visited, Vector3 position) {
      ForceNodeInfo group = info;
      if (group!=null && group.NodeKind==NodeKindFixedGroup) {
        for(ListCell listCell = group.GroupMembers.FirstCell; listCell!=null; listCell=listCell.Succ()) {
          int index = ((Node) listCell.Info).Index;
          ForceNodeInfo member = this.nodeInfos[index];
          position.X = member.X + group.X;
          position.Y = member.Y + group.Y;
          position.Z = member.Z + group.Z;
          visited[index] = true;
          this.AccumulateRepulsion(member, position, force, visited);
        }
      }
      position.X = info.X;
      position.Y = info.Y;
      position.Z = info.Z;
      this.AccumulateRepulsion(info, position, force, visited);
    }
    
    /// <summary>
    /// Adds repulsion from every node not yet visited, measured from position. Nodes whose fixed
    /// group is info or info's own GroupParent are skipped. Magnitude is repulsionFactor /
    /// gap^(r+1): with r = 1, length 80 and a gap of 40 that is 6400 / 1600 = 4, away from the
    /// other node. It loops over all nodes, so one round costs time quadratic in the node count.
    /// </summary>
    private void AccumulateRepulsion(
        ForceNodeInfo info, 
        Vector3 position, 
        Vector3 force, 
        bool[] visited) {
      double forceX = 0;
      double forceY = 0;
      double forceZ = 0;
      for(int i = this.nodeCount - 1; i >= 0; i--) {
        if (!(visited[i])) {
          ForceNodeInfo other = this.nodeInfos[i];
          ForceNodeInfo otherParent = other.GroupParent;
          double dx;
          double dy;
          double dz;
          if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
            if (otherParent == info || otherParent == info.GroupParent) {
              continue;
            }
            dx = position.X - (otherParent.X + other.X);
            dy = position.Y - (otherParent.Y + other.Y);
            dz = position.Z - (otherParent.Z + other.Z);
          }
          else {
            dx = position.X - other.X;
            dy = position.Y - other.Y;
            dz = position.Z - other.Z;
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          // Coincident nodes are skipped; the random jitter separates them over later rounds.
          if (squaredDistance!=0.0) {
            double factor = 1;
            double distance = Math.Sqrt(squaredDistance);
            double gap;
            if (this.considerNodeSizes) {
              gap = Math.Max(1E-06, distance - (info.Radius + other.Radius));
            }
            else {
              gap = distance;
            }
            switch (this.repulsion) {
              case 0:
                factor = this.repulsionFactor/(gap*distance);
                break;
              case 1:
                factor = this.repulsionFactor/(gap*gap*distance);
                break;
              case 2:
                factor = this.repulsionFactor/(gap*gap*gap*distance);
                break;
              default:
                factor = this.repulsionFactor/(Math.Pow(gap, (this.repulsion + 1))*distance);
                break;
            }
            forceX += dx*factor;
            forceY += dy*factor;
            forceZ += dz*factor;
          }
        }
      }
      force.X += forceX;
      force.Y += forceY;
      force.Z += forceZ;
    }

    #endregion

    #region Forces using global factors

    /// <summary>
    /// Edge attraction with the global attractionFactor, used when no per-edge factors exist.
    /// Unlike AccumulateEdgeForces, regular edges mark neighbors visited only for Parent and
    /// Ancestor helper edges, so ordinary neighbors also get full repulsion in
    /// AccumulateRepulsionSimple. With node sizes, overlapping ends (gap ≤ 0) add nothing.
    /// </summary>
    internal void AccumulateEdgeForcesSimple(int exponent, ForceNodeInfo info, Vector3 force, bool[] visited) {
      double forceX = 0;
      double forceY = 0;
      double forceZ = 0;
      int index = info.Node.Index;
      visited[index] = true;
      double parentFactor;
      // Only NodeKindGroup nodes scale their member pull by their spread; all others use no parent
      // factor.
      if (info.NodeKind==NodeKindGroup) {
        double ratio = (info.SpacingDistance/info.GroupRadius);
        parentFactor = ratio*ratio*ratio*this.parentAttraction;
      }
      else {
        parentFactor = 0.0;
      }
      bool hasEdgeTypes = (this.edgeTypes!=null);
      if (info.NodeKind==NodeKindFixedGroup) {
        for(ListCell listCell = this.grouping.GetEdgesGoingIn(info.Node).FirstCell; listCell!=null; listCell=listCell.Succ()) {
          Edge edge = (Edge) listCell.Info;
          ForceNodeInfo source = this.nodeInfos[edge.Source.Index];
          int targetIndex = edge.Target.Index;
          ForceNodeInfo target = this.nodeInfos[targetIndex];
          visited[targetIndex] = true;
          double dx;
          double dy;
          double dz;
          if (source.GroupParent!=null && source.GroupParent.NodeKind==NodeKindFixedGroup) {
            dx = source.GroupParent.X + source.X - (info.X + target.X);
            dy = source.GroupParent.Y + source.Y - (info.Y + target.Y);
            dz = source.GroupParent.Z + source.Z - (info.Z + target.Z);
          }
          else {
            dx = source.X - (info.X + target.X);
            dy = source.Y - (info.Y + target.Y);
            dz = source.Z - (info.Z + target.Z);
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          double factor = 1;
          if (this.considerNodeSizes) {
            double distance = Math.Sqrt(squaredDistance);
            double gap = distance - (source.Radius + target.Radius);
            if (gap<=0.0) {
              continue;
            }
            factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
          }
          else {
            factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
          }
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
        for(ListCell listCell2 = this.grouping.GetEdgesGoingOut(info.Node).FirstCell; listCell2!=null; listCell2=listCell2.Succ()) {
          Edge edge2 = (Edge) listCell2.Info;
          ForceNodeInfo target = this.nodeInfos[edge2.Target.Index];
          int sourceIndex = edge2.Source.Index;
          ForceNodeInfo source = this.nodeInfos[sourceIndex];
          visited[sourceIndex] = true;
          double dx;
          double dy;
          double dz;
          if (target.GroupParent!=null && target.GroupParent.NodeKind==NodeKindFixedGroup) {
            dx = target.GroupParent.X + target.X - (info.X + source.X);
            dy = target.GroupParent.Y + target.Y - (info.Y + source.Y);
            dz = target.GroupParent.Z + target.Z - (info.Z + source.Z);
          }
          else {
            dx = target.X - (info.X + source.X);
            dy = target.Y - (info.Y + source.Y);
            dz = target.Z - (info.Z + source.Z);
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          double factor = 1;
          if (this.considerNodeSizes) {
            double distance = Math.Sqrt(squaredDistance);
            double gap = distance - (target.Radius + source.Radius);
            if (gap<=0.0) {
              continue;
            }
            factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
          }
          else {
            factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
          }
          forceX += dx*factor;
          forceY += dy*factor;
          forceZ += dz*factor;
        }
      }
      for(Edge inEdge = info.Node.FirstInEdge; inEdge!=null; inEdge=inEdge.NextInEdge) {
        int edgeIndex = inEdge.Index;
        int otherIndex = inEdge.Source.Index;
        ForceNodeInfo other = this.nodeInfos[otherIndex];
        double dx;
        double dy;
        double dz;
        ForceNodeInfo otherParent = other.GroupParent;
        if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
          dx = otherParent.X + other.X - info.X;
          dy = otherParent.Y + other.Y - info.Y;
          dz = otherParent.Z + other.Z - info.Z;
        }
        else {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        double squaredDistance = dx*dx + dy*dy + dz*dz;
        double factor = 1;
        if (hasEdgeTypes && this.edgeTypes[edgeIndex] != EdgeTypeNormal) {
          switch (this.edgeTypes[edgeIndex]) {
            case EdgeTypeParent:
              visited[otherIndex]=true;
              // Parent edges: magnitude parentFactor · distance^(parentExponent+1) on the center
              // distance.
              factor = parentFactor*Math.Pow(squaredDistance, (this.parentExponent*0.5));
              break;
            case EdgeTypeAncestor:
              visited[otherIndex]=true;
              continue;
            case EdgeTypeInterGroup:
              if (this.considerNodeSizes) {
                double distance = Math.Sqrt(squaredDistance);
                double gap = distance - (other.Radius + info.Radius);
                if (!(gap>0.0)) {
                  continue;
                }
                factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
              }
              else {
                factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
              }
              break;
            default:
              // Any other edge type adds no force.
              continue;
          }
        }
        else if (this.considerNodeSizes) {
          double distance = Math.Sqrt(squaredDistance);
          double gap = distance - (other.Radius + info.Radius);
          if (gap<=0.0) {
            continue;
          }
          // Magnitude attractionFactor · gap^(e+1); with e = 1, length 80 and gap 160 that is
          // 25600 / 6400 = 4.
          switch (exponent) {
            case 0:
              factor = gap*this.attractionFactor/distance;
              break;
            case 1:
              factor = gap*gap*this.attractionFactor/distance;
              break;
            case 2:
              factor = gap*gap*gap*this.attractionFactor/distance;
              break;
            default:
              factor = this.attractionFactor*Math.Pow(gap, (exponent + 1))/distance;
              break;
          }
        }
        else {
          // factor = attractionFactor · d^e, so with dx the magnitude is attractionFactor ·
          // d^(e+1).
          switch (exponent) {
            case 0:
              factor = this.attractionFactor;
              break;
            case 1:
              factor = this.attractionFactor*Math.Sqrt(squaredDistance);
              break;
            case 2:
              factor = this.attractionFactor*squaredDistance;
              break;
            default:
              factor = this.attractionFactor*Math.Pow(squaredDistance, (exponent*0.5));
              break;
          }
        }
        forceX += dx*factor;
        forceY += dy*factor;
        forceZ += dz*factor;
      }
      for(Edge outEdge = info.Node.FirstOutEdge; outEdge!=null; outEdge=outEdge.NextOutEdge) {
        int edgeIndex = outEdge.Index;
        int otherIndex = outEdge.Target.Index;
        ForceNodeInfo other = this.nodeInfos[otherIndex];
        double dx;
        double dy;
        double dz;
        ForceNodeInfo otherParent = other.GroupParent;
        if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
          dx = otherParent.X + other.X - info.X;
          dy = otherParent.Y + other.Y - info.Y;
          dz = otherParent.Z + other.Z - info.Z;
        }
        else {
          dx = other.X - info.X;
          dy = other.Y - info.Y;
          dz = other.Z - info.Z;
        }
        double squaredDistance = dx*dx + dy*dy + dz*dz;
        double factor = 1;
        if (hasEdgeTypes && this.edgeTypes[edgeIndex] != EdgeTypeNormal) {
          switch (this.edgeTypes[edgeIndex]) {
            case EdgeTypeParent: {
              visited[otherIndex]=true;
              double ratio = other.SpacingDistance/other.GroupRadius;
              factor = ratio*ratio*ratio*this.parentAttraction*Math.Pow(squaredDistance, (this.parentExponent*0.5));
              break;
            }
            case EdgeTypeAncestor:
              visited[otherIndex]=true;
              continue;
            case EdgeTypeInterGroup:
              if (this.considerNodeSizes) {
                double distance = Math.Sqrt(squaredDistance);
                double gap = distance - (other.Radius + info.Radius);
                if (!(gap>0.0)) {
                  continue;
                }
                factor = this.interGroupAttraction*Math.Pow(gap, (this.interGroupExponent + 1))/distance;
              }
              else {
                factor = this.interGroupAttraction*Math.Pow(squaredDistance, this.interGroupExponent*0.5);
              }
              break;
            default:
              continue;
          }
        }
        else if (this.considerNodeSizes) {
          double distance = Math.Sqrt(squaredDistance);
          double gap = distance - (other.Radius + info.Radius);
          if (gap<=0.0) {
            continue;
          }
          switch (exponent) {
            case 0:
              factor = gap*this.attractionFactor/distance;
              break;
            case 1:
              factor = gap*gap*this.attractionFactor/distance;
              break;
            case 2:
              factor = gap*gap*gap*this.attractionFactor/distance;
              break;
            default:
              factor = this.attractionFactor*Math.Pow(gap, (exponent + 1))/distance;
              break;
          }
        }
        else {
          switch (exponent) {
            case 0:
              factor = this.attractionFactor;
              break;
            case 1:
              factor = this.attractionFactor*Math.Sqrt(squaredDistance);
              break;
            case 2:
              factor = this.attractionFactor*squaredDistance;
              break;
            default:
              factor = this.attractionFactor*Math.Pow(squaredDistance, (exponent*0.5));
              break;
          }
        }
        forceX += dx*factor;
        forceY += dy*factor;
        forceZ += dz*factor;
      }
      force.X += forceX;
      force.Y += forceY;
      force.Z += forceZ;
    }

    /// <summary>
    /// Same structure as AccumulateGroupForces but with the global repulsion law: members of a
    /// fixed group repel from their absolute positions, then the node itself repels from its own
    /// position.
    /// </summary>
    internal void AccumulateGroupForcesSimple(
        int exponent, 
        ForceNodeInfo info,
        Vector3 force, 
        bool[] visited, 
        Vector3 position) {
      ForceNodeInfo group = info;
      if (group!=null && group.NodeKind==NodeKindFixedGroup) {
        for(ListCell listCell = group.GroupMembers.FirstCell; listCell!=null; listCell=listCell.Succ()) {
          int index = ((Node) listCell.Info).Index;
          ForceNodeInfo member = this.nodeInfos[index];
          position.X = member.X + group.X;
          position.Y = member.Y + group.Y;
          position.Z = member.Z + group.Z;
          visited[index] = true;
          this.AccumulateRepulsionSimple(exponent, member, position, force, visited);
        }
      }
      position.X = info.X;
      position.Y = info.Y;
      position.Z = info.Z;
      this.AccumulateRepulsionSimple(exponent, info, position, force, visited);
    }
   
    /// <summary>
    /// Repulsion with the global factor. visited is consulted only when edge types exist, i.e. for
    /// grouped graphs; in flat graphs every other node repels, edge neighbors included. With node
    /// sizes, overlap replaces the gap by 1e-8, a very strong push. Without node sizes the factor
    /// is repulsionFactor / d^(e+2), a magnitude of repulsionFactor / d^(e+1).
    /// </summary>
    private void AccumulateRepulsionSimple(
        int exponent, 
        ForceNodeInfo info, 
        Vector3 position,
        Vector3 force, 
        bool[] visited) {
      double forceX = 0;
      double forceY = 0;
      double forceZ = 0;
      bool hasEdgeTypes = (this.edgeTypes!=null);
      for(int i = this.nodeCount - 1; i >= 0; i--) {
        if (!hasEdgeTypes || !visited[i]) {
          ForceNodeInfo other = this.nodeInfos[i];
          double dx;
          double dy;
          double dz;
          ForceNodeInfo otherParent = other.GroupParent;
          if (otherParent!=null && otherParent.NodeKind==NodeKindFixedGroup) {
            if (otherParent == info || otherParent == info.GroupParent) {
              continue;
            }
            dx = position.X - (otherParent.X + other.X);
            dy = position.Y - (otherParent.Y + other.Y);
            dz = position.Z - (otherParent.Z + other.Z);
          }
          else {
            dx = position.X - other.X;
            dy = position.Y - other.Y;
            dz = position.Z - other.Z;
          }
          double squaredDistance = dx*dx + dy*dy + dz*dz;
          if (squaredDistance!=0.0) {
            double factor = 1;
            if (this.considerNodeSizes) {
              double distance = Math.Sqrt(squaredDistance);
              double gap = distance - (info.Radius + other.Radius);
              if (gap<=0.0) {
                factor = this.repulsionFactor/(1E-08*distance);
              }
              else {
                switch (exponent) {
                  case 0:
                    factor = this.repulsionFactor/(gap*distance);
                    break;
                  case 1:
                    factor = this.repulsionFactor/(gap*gap*distance);
                    break;
                  case 2:
                    factor = this.repulsionFactor/(gap*gap*gap*distance);
                    break;
                  default:
                    factor = this.repulsionFactor/(Math.Pow(gap, (exponent + 1))*distance);
                    break;
                }
              }
            }
            else {
              switch (exponent) {
                case 0:
                  factor = this.repulsionFactor/squaredDistance;
                  break;
                case 1:
                  factor = this.repulsionFactor/(squaredDistance*Math.Sqrt(squaredDistance));
                  break;
                case 2:
                  factor = this.repulsionFactor/(squaredDistance*squaredDistance);
                  break;
                default:
                  factor = this.repulsionFactor/Math.Pow(squaredDistance, (exponent + 2)*0.5);
                  break;
              }
            }
            forceX += dx*factor;
            forceY += dy*factor;
            forceZ += dz*factor;
          }
        }
      }
      force.X += forceX;
      force.Y += forceY;
      force.Z += forceZ;
    }

    #endregion 
    #region gravitation methods

    /// <summary>
    /// Pulls Z toward the movable centroid with strength n / totalSquaredHeat, which grows as
    /// temperatures fall: 100 nodes at temperature 10 give 100 / 10000 = 0.01 per unit of Z offset.
    /// </summary>
    internal void ApplyZCentering(ForceNodeInfo info, Vector3 force) {
      double dz = this.barycenterSum.Z/movableNodes.Length - info.Z;
      force.Z += (dz*this.movableNodes.Length)/this.totalSquaredHeat;
    }

    /// <summary>
    /// Linear pull toward the centroid of the movable nodes; a node 200 units away with strength
    /// 0.001 gets a force of 0.2.
    /// </summary>
    internal void ApplyCenterGravity(ForceNodeInfo info, Vector3 force) {
      if (this.gravityStrength!=0.0) {
        double dx = this.barycenterSum.X/movableNodes.Length - info.X;
        double dy = this.barycenterSum.Y/movableNodes.Length - info.Y;
        double dz = this.barycenterSum.Z/movableNodes.Length - info.Z;
        force.X += dx*this.gravityStrength;
        force.Y += dy*this.gravityStrength;
        force.Z += dz*this.gravityStrength;
      }
    }
    #endregion
    #region 'Stress' methods

    /// <summary>
    /// Assigns rather than adds, so it must be the first contribution in ApplyForces. Range is
    /// 0.0001 · (T + 2): temperature 52 gives ±0.0054. The tiny random force breaks ties such as
    /// nodes stacked at the origin, which the distance-0 checks otherwise ignore.
    /// </summary>
    internal void ApplyRandomJitter(ForceNodeInfo info, Vector3 force, RandomSampler sampler) {
      double range = Epsilon*(info.Temperature + 2);
      if (range>0) {
        force.X = sampler.NextDoubleInRange(-range, range);
        force.Y = sampler.NextDoubleInRange(-range, range);
        force.Z = sampler.NextDoubleInRange(-range, range);
      }
    }
    #endregion
    #region Internal helper methods

    /// <summary>
    /// Moves a group's Radius toward min(SpacingDistance, GroupRadius) with a dead band of ±10,
    /// growing by a tenth of the difference and shrinking by a quarter: radius 100 toward 150
    /// becomes 105, radius 200 toward 150 becomes 187.5. Nodes with GroupRadius 0 are left alone.
    /// </summary>
    private void AdjustGroupRadius(ForceNodeInfo info) {
      if (info.GroupRadius==0.0) {
        return;
      }
      double target = Math.Min(info.SpacingDistance, info.GroupRadius);
      if (target>0.0) {
        int growWeight = 10;
        int shrinkWeight = 4;
        if (info.Radius<target - 10.0) {
          info.Radius = ((growWeight - 1)*info.Radius + target)/growWeight;
          return;
        }
        if (info.Radius>target + 10.0) {
          info.Radius = ((shrinkWeight - 1)*info.Radius + target)/shrinkWeight;
        }
      }
    }
    /// <summary>
    /// After a member moves, recomputes its non-fixed parent group's SpacingDistance as the largest
    /// member distance from the group center plus that member's radius, at least
    /// preferredEdgeLength + 1; a member 120 away with radius 20 gives 140.
    /// </summary>
    private void UpdateGroupSpacing(ForceNodeInfo info) {
      ForceNodeInfo group = info.GroupParent;
      if (group!=null && group.NodeKind==NodeKindGroup) {
        YList members = group.GroupMembers;
        double spacing = this.preferredEdgeLength + 1.0;
        for(ListCell listCell = members.FirstCell; listCell!=null; listCell=listCell.Succ()) {
          ForceNodeInfo member = this.nodeInfos[((Node) listCell.Info).Index];
          double dx = group.X - member.X;
          double dy = group.Y - member.Y;
          double dz = group.Z - member.Z;
          double extent = Math.Sqrt((dx*dx) + (dy*dy) + (dz*dz)) + member.Radius;
          if (extent>spacing) {
            spacing = extent;
          }
        }
        group.SpacingDistance = spacing;
      }
    }
    #endregion
    #region Helper methods for subgraph and fast incremental layout

    /// <summary>
    /// Adaptive step size. cosine is the cosine of the angle between the new impulse and the
    /// previous move; when the previous cosine had the same sign the temperature changes by
    /// 0.45·cosine, otherwise by 0.15·cosine, so steady motion heats and reversals cool. The result
    /// is clamped to [0.1, maxTemperature], and the two Change fields receive new minus old for the
    /// shared totals. Without a previous move or with a zero impulse both deltas stay 0.
    /// </summary>
    internal virtual void UpdateHeat(
        ForceNodeInfo vInfo, 
        Vector3 impulse, 
        double length) {
      vInfo.TemperatureChange = 0.0;
      vInfo.TemperatureSquaredChange = 0.0;
      if (length!=0.0&&vInfo.LastLength!=0.0) {
        double cosine = 
          (impulse.X*vInfo.LastDirectionX + impulse.Y*vInfo.LastDirectionY + impulse.Z*vInfo.LastDirectionZ)/(length*vInfo.LastLength);
        vInfo.TemperatureSquaredChange = -vInfo.Temperature*vInfo.Temperature;
        vInfo.TemperatureChange = -vInfo.Temperature;
        if ((vInfo.LastCosine*cosine)>0.0) {
          vInfo.Temperature = vInfo.Temperature + cosine*0.45;
        }
        else {
          vInfo.Temperature = vInfo.Temperature + cosine*0.15;
        }
        if (vInfo.Temperature>this.maxTemperature) {
          vInfo.Temperature = this.maxTemperature;
        }
        else if (vInfo.Temperature<MinTemperature) {
          vInfo.Temperature = MinTemperature;
        }
        if (((Scope) this.scope==Scope.MainSubset)&&!vInfo.IsMovable) {
          // Non-movable MainSubset nodes are damped by 1 − 0.066·(depth + 1): ×0.934 at depth 0,
          // ×0.67 at depth 4.
          vInfo.Temperature *= 1.0 - 0.066*((vInfo.LayerDepth) + 1);
        }
        vInfo.TemperatureChange += vInfo.Temperature;
        vInfo.TemperatureSquaredChange += vInfo.Temperature*vInfo.Temperature;
        vInfo.LastCosine = cosine;
      }
    }
    

    /// <summary>
    /// Moves the node by exactly its temperature in the impulse direction (scale = T / |impulse|),
    /// so the force size sets only the direction; T = 39 and impulse (3,4) move it by (23.4, 31.2).
    /// barycenterSum shifts by the same amount, and the impulse is kept as the previous move for
    /// the next UpdateHeat, which has already run for this step.
    /// </summary>
    internal virtual void MoveNode(ForceNodeInfo vInfo, Vector3 impulse, double length) {
      if (length>0.0) {
        double scale = vInfo.Temperature/length;
        double dx = impulse.X*scale;
        vInfo.X += dx;
        this.barycenterSum.X += dx;
        double dy = impulse.Y*scale;
        vInfo.Y += dy;
        this.barycenterSum.Y += dy;
        double dz = impulse.Z*scale;
        vInfo.Z += dz;
        this.barycenterSum.Z += dz;
        vInfo.LastLength = length;
        vInfo.LastDirectionX = impulse.X;
        vInfo.LastDirectionY = impulse.Y;
        vInfo.LastDirectionZ = impulse.Z;
      }
    }
    /// <summary>
    /// Frees all internal resources and cleans up references.
    /// </summary>
    public virtual void Dispose() {
      this.layoutGraph = null;
      this.nodeInfos = null;
      this.movableNodes = null;
      this.edgeRepulsionFactors = null;
      this.edgeAttractionFactors = null;
    }
    
    /// <summary>
    /// Converts fixed group members from offsets to absolute coordinates, then writes every node's
    /// X and Y as its center and, when the OrganicLayout.ZCoordinateDpKey provider also accepts
    /// data, its Z. The conversion changes nodeInfos in place, so it has to happen exactly once per
    /// prepared run.
    /// </summary>
    private void WriteResult() {
      if (this.grouping != null) {
        for (ListCell listCell = this.grouping.GetDescendants(this.grouping.Root).FirstCell; listCell != null; listCell = listCell.Succ())
        {
          ForceNodeInfo info = this.nodeInfos[((Node) listCell.Info).Index];
          ForceNodeInfo parent = info.GroupParent;
          if (parent != null && parent.NodeKind==NodeKindFixedGroup) {
            info.X += parent.X;
            info.Y += parent.Y;
            info.Z += parent.Z;
          }
        }
      }
      IDataProvider dataProvider = this.layoutGraph.GetDataProvider(OrganicLayout.ZCoordinateDpKey);
      IDataAcceptor dataAcceptor = dataProvider is IDataAcceptor ? (IDataAcceptor) dataProvider : null;
      for (int i = this.nodeInfos.Length - 1; i >= 0; i--) {
        ForceNodeInfo info = this.nodeInfos[i];
        this.layoutGraph.SetCenter(info.Node, info.X, info.Y);
        if (dataAcceptor != null) {
          dataAcceptor.SetDouble(info.Node, info.Z);
        }
      }
    }
    private static int SquareInt(int value) {
      return value*value;
    }
    private static double Square(double value) {
      return value*value;
    }
    /// <summary>
    /// Returns the provider's length when it is positive, else preferredEdgeLength. In MainSubset,
    /// an edge between two unaffected nodes takes 0.95 × its current center distance + 1, minus
    /// both radii when node sizes count, at least 1: ends 200 apart with radii 20 and 20 give 191 −
    /// 40 = 151.
    /// </summary>
    private double GetPreferredLength(Edge edge) {
      double length = this.preferredEdgeLength;
      IDataProvider dataProvider = this.layoutGraph.GetDataProvider(PreferredEdgeLengthDpKey);
      if (dataProvider!=null && dataProvider.GetDouble(edge)>0.0) {
        length = dataProvider.GetDouble(edge);
      }
      if ((Scope) this.scope==Scope.MainSubset) {
        IDataProvider affected = this.layoutGraph.GetDataProvider(AffectedNodesDpKey);
        Node source = edge.Source;
        Node target = edge.Target;
        if (!affected.GetBool(source) && !affected.GetBool(target)) {
          double dx = this.layoutGraph.GetCenterX(source) - this.layoutGraph.GetCenterX(target);
          double dy = this.layoutGraph.GetCenterY(source) - this.layoutGraph.GetCenterY(target);
          length = (Math.Sqrt((dx*dx) + (dy*dy)))*0.95 + 1.0;
          if (this.considerNodeSizes) {
            length -= (this.nodeInfos[source.Index].Radius + this.nodeInfos[target.Index].Radius);
            length = Math.Max(1.0, length);
          }
        }
      }
      return length;
    }

    #endregion

    #region Nested type: ForceNodeInfo

    /// <summary>
    /// Mutable simulation state of one node, read by the force methods and updated by UpdateHeat,
    /// MoveNode and ApplyWorkerResult. X, Y and Z are absolute except for members of a fixed group,
    /// whose coordinates are offsets from GroupParent until WriteResult.
    /// </summary>
    internal class ForceNodeInfo {
      #region Internal state of individual nodes

      public readonly Node Node;
      public double LastDirectionX;
      public double LastDirectionY;
      public double LastDirectionZ;
      public double LastLength;
      public double Temperature;
      public double X;
      public double Y;
      public double Z;
      public double Radius;
      public double LastCosine;
      #endregion
      #region Group node
      /// <summary>
      /// False for nodes created as non-affected, which in MainSubset scope skip jitter and gravity
      /// and are damped in UpdateHeat.
      /// </summary>
      public readonly bool IsMovable;
      /// <summary>
      /// BFS distance from the affected set, set only in MainSubset scope.
      /// </summary>
      public int LayerDepth;
      public sbyte NodeKind;
      public ForceNodeInfo GroupParent;
      /// <summary>
      /// Current extent of a group's members; starts at the preferred edge length and is updated by
      /// UpdateGroupSpacing.
      /// </summary>
      public double SpacingDistance;
      /// <summary>
      /// Radius from CalculateGroupRadius; stays 0 for nodes that are not non-fixed groups with
      /// children.
      /// </summary>
      public double GroupRadius;
      /// <summary>
      /// Children of a normal group, or all descendants of a fixed group.
      /// </summary>
      public YList GroupMembers;
      #endregion
      public Vector3 Impulse;
      /// <summary>
      /// Differences written by UpdateHeat and consumed by ApplyWorkerResult to keep totalHeat and
      /// totalSquaredHeat current.
      /// </summary>
      public double TemperatureChange;
      public double TemperatureSquaredChange;

      internal ForceNodeInfo(
        Node node, 
        double temperature,
        bool isMovable, 
        double preferredEdgeLength, 
        int nodeCount, 
        RandomSampler random,
        LayoutGraph graph,
        sbyte initialPlacement) {
        this.Node = node;
        // Nonzero so the first UpdateHeat already runs; with LastDirection still zero its cosine
        // is 0, which leaves the temperature unchanged and sets LastCosine to 0, so the second
        // move uses the 0.15 weight.
        LastLength = ClassicOrganicLayout.Epsilon;
        this.IsMovable = isMovable;
        Temperature = temperature;
        this.LastCosine = 1;
        // (width + height) / 4: a 40×40 node gets radius 20, half its average side.
        this.Radius = (graph.GetWidth(node) + graph.GetHeight(node))/4.0;
        this.SpacingDistance = preferredEdgeLength;
        this.Impulse = new Vector3();
        switch (initialPlacement) {
          case 0: {
            // Scatter box grows with the square root of the node count: 100 nodes at length 80
            // give ±360 on each axis.
            double range = 0.45*preferredEdgeLength * Math.Sqrt((nodeCount));
            this.X = random.NextDoubleInRange(-range, range);
            this.Y = random.NextDoubleInRange(-range, range);
            this.Z = random.NextDoubleInRange(-range, range);
            break;
          }
          case 1: {
            Z = 0;
            Y = 0;
            X = 0;
            break;
          }
          default:
            this.X = graph.GetCenterX(node);
            this.Y = graph.GetCenterY(node);
            if (IsMovable) {
              // Movable nodes get a random Z within ±0.3 × length, ±24 for length 80; others stay
              // at Z 0.
              this.Z = random.NextDoubleInRange(-preferredEdgeLength*0.3, preferredEdgeLength*0.3);
              break;
            }
            this.Z = 0;
            break;
        }
      }
    }

    #endregion
 
    #region Nested type: ForceWorker

    /// <summary>
    /// Computes the impulse of one node. The sequential path reuses one instance through SetNode
    /// and calls ApplyForces with shared visited and sampler; the parallel path creates one worker
    /// per node and runs Execute, which allocates its own visited array and a sampler from the seed
    /// drawn at construction.
    /// </summary>
    private class ForceWorker : IExecutable {
      private ForceNodeInfo node;
      /// <summary>
      /// Scratch vector handed to the repulsion methods for absolute positions.
      /// </summary>
      private Vector3 scratch;
      private double length;
      private int seed;
      private readonly ClassicOrganicLayout layout;

      public ForceWorker(ClassicOrganicLayout layout, ForceNodeInfo node) {
        this.layout = layout;
        this.scratch = new Vector3();
        this.node = node;
        this.seed = layout.random.NextInt();
      }

      public virtual void SetNode(ForceNodeInfo node) {
        this.node = node;
      }

      [SpecialName]
      public virtual ForceNodeInfo GetNode() {
        return this.node;
      }

      [SpecialName]
      public virtual double GetLength() {
        return this.length;
      }

      public virtual void Execute() {
        bool[] visited = new bool[this.layout.layoutGraph.N];
        this.ApplyForces(visited, new RandomSampler((long) this.seed));
      }

      /// <summary>
      /// The impulse is zeroed, jitter overwrites it, gravity and Z centering add to it for nodes
      /// that may move freely, then edge and repulsion forces follow. Edge forces must precede
      /// repulsion because they fill visited. The resulting length drives UpdateHeat here and
      /// MoveNode later in ApplyWorkerResult.
      /// </summary>
      public virtual void ApplyForces(bool[] visited, RandomSampler sampler) {
        this.node.Impulse.X = 0;
        this.node.Impulse.Y = 0;
        this.node.Impulse.Z = 0;
        Vector3 impulse = this.node.Impulse;
        if ((Scope) this.layout.scope!=Scope.MainSubset||this.node.IsMovable) {
          this.layout.ApplyRandomJitter(this.node, impulse, sampler);
          this.layout.ApplyCenterGravity(this.node, impulse);
          if (!this.layout.create3DLayout) {
            this.layout.ApplyZCentering(this.node, impulse);
          }
        }
        if (this.layout.useEdgeFactors) {
          this.layout.AccumulateEdgeForces(this.node, impulse, visited);
          this.layout.AccumulateGroupForces(this.node, impulse, visited, this.scratch);
        }
        else {
          this.layout.AccumulateEdgeForcesSimple(this.layout.attraction, this.node, impulse, visited);
          this.layout.AccumulateGroupForcesSimple(this.layout.repulsion, this.node, impulse, visited, this.scratch);
        }
        this.length = impulse.Length();
        this.layout.UpdateHeat(this.node, impulse, this.length);
      }
    }
    #endregion 
    #region Nested type: GroupNodeStage

    /// <summary>
    /// Stage in front of the core layout that prepares group handling: flat graphs go straight to
    /// the core, and grouped graphs are handled according to GroupNodePolicy.
    /// </summary>
    private sealed class GroupNodeStage : LayoutStageBase {
      private readonly ClassicOrganicLayout layout;

      internal GroupNodeStage(ClassicOrganicLayout layout) : base(null) {
        this.layout = layout;
      }

      public override void ApplyLayout(LayoutGraph graph) {
        if (CoreLayout == null) {
          return;
        }
        if (GroupingSupport.IsFlat(graph)) {
          CoreLayout.ApplyLayout(graph);
          return;
        }
        switch (layout.GroupNodePolicy) {
          case GroupsPolicy.Fixed: {
            INodeMap fixedGroups = null;
            // Without a FixedGroupNodesDpKey provider, a temporary one marks every top-level group
            // as fixed, and it is removed again after the core layout.
            if (graph.GetDataProvider(FixedGroupNodesDpKey) == null) {
              fixedGroups = graph.CreateNodeMap();
              graph.AddDataProvider(FixedGroupNodesDpKey, fixedGroups);
              GroupingSupport grouping = new GroupingSupport(graph);
              for (ListCell listCell = grouping.GetChildren(grouping.Root).FirstCell; listCell != null; listCell = listCell.Succ()) {
                Node node = (Node) listCell.Info;
                fixedGroups.SetBool(node, grouping.IsGroupNode(node));
              }
              grouping.Dispose();
            }
            CoreLayout.ApplyLayout(graph);
            if (fixedGroups != null) {
              graph.RemoveDataProvider(FixedGroupNodesDpKey);
              graph.DisposeNodeMap(fixedGroups);
            }
            break;
          }
          case GroupsPolicy.Ignore:
            // Ignore runs the core inside a HideGroupsStage that keeps empty group nodes and
            // computes bounds with CenteredEmptyGroupBoundsCalculator around the layout's
            // calculator.
            new HideGroupsStage(CoreLayout) {
              HidingEmptyGroupNodes = false,
              GroupBoundsCalculator = new OrganicLayout.CenteredEmptyGroupBoundsCalculator(layout.GroupBoundsCalculator)
            }.ApplyLayout(graph);
            break;
          default:
            CoreLayout.ApplyLayout(graph);
            break;
        }
      }
    }
    #endregion
    #region Nested type: GroupBoundsWrapper

    /// <summary>
    /// Bounds calculator used by FinishGroupedLayout: non-empty groups get bounds from the wrapped
    /// calculator, empty groups keep their current rectangle.
    /// </summary>
    private sealed class GroupBoundsWrapper : IGroupBoundsCalculator {
      private readonly IGroupBoundsCalculator calculator;

      public GroupBoundsWrapper(IGroupBoundsCalculator calculator) {
        this.calculator = calculator;
      }

      public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children) {
        Rectangle2D bounds;
        // A group without children keeps its own position and size.
        if (!children.IsEmpty()) {
          bounds = calculator.CalculateBounds(graph, groupNode, children);
        }
        else {
          INodeLayout nodeLayout = graph.GetLayout(groupNode);
          bounds = new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
        }
        return bounds;
      }
    }
    #endregion
  }
}
