/*
 * Lays out a graph with its nodes on circles. For style EKR.U, UV runs the single-cycle layouter
 * on the whole graph at once. Any other style goes through SB, which does several steps in order:
 * it builds a circle graph (AUA) of node groups, lays each group out in its own frame, derives
 * edge and circle angles, sorts and rotates, and runs the tree layouter on the circle graph. It
 * then moves every node by its circle's center. When node labels count, nodes are first enlarged
 * to cover their labels, their sizes are restored afterwards, and each circle is then shrunk step
 * by step until the overlap test (ZKR over QKR elements) finds a hit. The graph field and the
 * originalNodeSizes map are shared by all helpers, so EnlargeNodesToBounds must run before
 * RestoreNodeSizes within one UV call.
 */
using System ;
namespace A {
	/// <summary>
	/// This is a circular layouter algorithm that creates a 2D layout, with
	/// all nodes placed on circles. The circles themselves are arranged
	/// by a tree layout of the circle structure.
	/// </summary>
	public class BKR : SB {

    /// <summary>
    /// Sets the fine shrink factor to 1 - 5/radius, so each fine step moves the tour about 5 units
    /// inward. For example, radius 100 gives 0.95.
    /// </summary>
    private const int ShrinkDistance = 5;
    /// <summary>
    /// The fine pass of CompactCircle runs at most this many scaling steps.
    /// </summary>
    private const int FineSteps = 10;
    /// <summary>
    /// The coarse pass runs at most this many steps, and each step scales positions toward the
    /// center by CoarseFactor.
    /// </summary>
    private const int CoarseSteps = 20;
    private const double CoarseFactor = 0.9;
    /// <summary>
    /// When layoutStyle has this value and LV is set, AJ wraps FV in a TSA stage for the duration
    /// of the run.
    /// </summary>
    private const sbyte CustomGroupsStyle = 2;

    /// <summary>
    /// Identifier for the data provider key that accesses the DataProvider
    /// that stores the circle id of each node.
    /// </summary>
    public static readonly object FL = 
			"y.layout.circular.CircularLayouter.CIRCLE_ID_HOLDER_DPKEY";

    public static readonly object DL = AUA.aas;

    /// <summary>
    /// Stored as sbyte and cast to EKR by TG. AJ compares the raw value with CustomGroupsStyle.
    /// </summary>
    private sbyte layoutStyle;
    private JCR graph;
    /// <summary>
    /// Replaced every time LB is set, so settings made earlier through RB do not carry over. YSA
    /// instances also supply their tour order through W().
    /// </summary>
    private XCR singleCycleLayouter;
    private static readonly double Sqrt2 = System.Math.Sqrt(2.0);
    private SUA treeLayouter;
    private sbyte partitionStyle;
    private bool fromSketch;
    private bool considerNodeLabels = false;
    /// <summary>
    /// Filled by EnlargeNodesToBounds with each node's size before any resize and read back by
    /// RestoreNodeSizes. UV obtains it from R.XL() and returns it through R.AL at the end.
    /// </summary>
    private KRR originalNodeSizes;
    /// <summary>
    /// When false, SB runs an extra phase that re-places the circles through QUA.
    /// </summary>
    private bool skipCircleAdjustment = true;

    /// <summary>
    /// Instantiates a 
    /// <c>CircularLayouter</c>
    /// instance that
    /// uses reasonable values for all layout options.
    /// </summary>
    public BKR() {
      // partitionStyle still holds its default of 0 here, so the branch taken depends on which HKR
      // member equals 0. If none of the three matches, no single-cycle layouter is created until
      // LB is set.
      if ((HKR) partitionStyle == HKR.R){
	singleCycleLayouter = new XCR();
      } else if ((HKR) partitionStyle == HKR.L) {
	singleCycleLayouter = new YSA();
	((YSA) singleCycleLayouter).R(false);
      } else if ((HKR) partitionStyle == HKR.S) {
	singleCycleLayouter = new YSA();
	((YSA) singleCycleLayouter).R(true);
      }
      // Always created; XB, AB and SB all depend on it being non-null.
      treeLayouter = new SUA();
      ((ZQR) CV).TG = HFR.L;
      RCR stage = this.ZV;
      if (stage is NKL) {
	((NKL) stage).UMR = false;
      }
    }

    /// <summary>
    /// Determines whether the labels of the nodes are taken into account
    /// when the circles are compacted.
    /// </summary>
    virtual public bool AV {
      get {
	return considerNodeLabels;
      }
      set {
	this.considerNodeLabels = value;
      }
    }

    /// <summary>
    /// Determines whether the final adjustment of the circle positions is skipped (default).
    /// </summary>
    virtual public bool HP {
      get {
	return skipCircleAdjustment;
      }
      set {
	this.skipCircleAdjustment = value;
      }
    }

    /// <summary>
    /// Determines whether or not the algorithm takes the current
    /// node positions into account.
    /// </summary>
    virtual public bool NP {
      get {
	return fromSketch;
      }
      set {
	this.fromSketch = value;
      }
    }

    /// <summary>
    /// Specifies the minimum distance between nodes in different
    /// circles of the resulting circular layout.
    /// </summary>
    virtual public int XB {
      get {
	// The tree layouter's double distance is turned into an int through DOL.R, and the setter
	// widens the int back to double.
	return DOL.R(this.treeLayouter.R());
      }
      set {
	this.treeLayouter.R((double) value);
      }
    }

    /// <summary>
    /// Specifies the global layout style.
    /// </summary>
    virtual public EKR TG {
      get {
	return (EKR) layoutStyle;
      }
      set {
	layoutStyle = (sbyte) value;
      }
    }

    virtual public XCR RB {
      get {
	return singleCycleLayouter;
      }
    }

    /// <summary>
    /// Determines the way the circles are arranged.
    /// </summary>
    virtual public OUA AB {
      get {
	return treeLayouter;
      }
    }

    /// <summary>
    /// Determines the way the nodes of a single circle are handled.
    /// </summary>
    virtual public HKR LB {
      get {
	return (HKR) partitionStyle;
      }
      set {
	// The style is stored even for an HKR value other than R, L or S, in which case the previous
	// single-cycle layouter stays in place.
	this.partitionStyle = (sbyte) value;

	if (value == HKR.R) {
	  singleCycleLayouter = new XCR();
	} else if (value == HKR.L) {
	  singleCycleLayouter = new YSA();
	  ((YSA) singleCycleLayouter).R(false);
	} else if (value == HKR.S) {
	  singleCycleLayouter = new YSA();
	  ((YSA) singleCycleLayouter).R(true);
	}
      }
    }

    public override bool SV(JCR R) {
      // Accepts every graph; there is no precondition check here.
      return true;
    }

    /// <summary>
    /// Stores the id of its circle for every node.
    /// </summary>
    private void AssignCircleIds(JCR layoutGraph, AUA circleGraph) {
      // Without a provider registered under FL nothing is stored. Ids count up from 0 in circle
      // order, so the first circle's nodes get 0 and the next circle's nodes get 1.
      BXR circleIds = layoutGraph.IR(FL);
      if (circleIds == null) {
	return;
      }
      // An EXR map receives the id directly through P. For any other provider the stored value
      // must be an ODL holder whose R field receives the id, and other values are skipped.
      bool isNodeMap = circleIds is EXR;
      int circleId = 0;
      if (circleGraph != null) {
	circleGraph.L();
	IRR circles = circleGraph.CA();
	while (circles.Q) {
	  VAR circle = circles.IR;
	  // Each node the layout graph's cursor yields between circleGraph.R(circle) and
	  // circleGraph.L(circle) gets the current id. SB uses the same L, R, L, XR bracket when it
	  // lays out circles.
	  circleGraph.R(circle);
	  IRR nodes = layoutGraph.CA();
	  while (nodes.Q) {
	    VAR node = nodes.IR;
	    if (isNodeMap) {
	      ((EXR) circleIds).P(node, circleId);
	    } else {
	      object holder = circleIds.O(node);
	      if (holder is ODL) {
		((ODL) holder).R = circleId;
	      }
	    }
	    nodes.P();
	  }
	  circleId++;
	  circleGraph.L(circle);
	  circles.P();
	}
	circleGraph.XR();
	return;
      }
      // With no circle graph, as on the single-cycle path of UV, every node gets id 0.
      IRR allNodes = layoutGraph.CA();
      while (allNodes.Q) {
	VAR node = allNodes.IR;
	if (isNodeMap) {
	  ((EXR) circleIds).P(node, circleId);
	} else {
	  object holder = circleIds.O(node);
	  if (holder is ODL) {
	    ((ODL) holder).R = circleId;
	  }
	}
	allNodes.P();
      }
    }

    /// <summary>
    /// Determines whether node labels have to be taken into account.
    /// </summary>
    private bool ConsidersNodeLabels(JCR layoutGraph) {
      // The option wins outright. Otherwise the result is true as soon as any node has a non-null
      // policy other than LZR.L, and false when there is no policy provider or no node qualifies.
      if (considerNodeLabels) {
	return true;
      }
      BXR policies = layoutGraph.IR(LZR.R);
      if (policies != null) {
	IRR nodes = layoutGraph.CA();
	while (nodes.Q) {
	  LZR policy = (LZR) policies.O(nodes.IR);
	  if (policy != null && !policy.Equals(LZR.L)) {
	    return true;
	  }
	  nodes.P();
	}
      }
      return false;
    }

    public override void UV(JCR R) {
      if (R.RA < 2) {
	return;
      }
      // Every helper reads the graph field, so it must be set before SB or any halo or compaction
      // code runs.
      graph = R;
      // fromSketch is copied into both sub-layouters on each run, so a change to NP takes effect
      // at the next UV.
      singleCycleLayouter.CB = fromSketch;
      treeLayouter.NP = fromSketch;
      originalNodeSizes = R.XL();
      // Every style other than EKR.U goes through the circle graph in SB. EKR.U treats the whole
      // graph as one cycle.
      if (TG != EKR.U) {
	SB();
      } else {
	KRR halos;
	// Halos are collected only when the option is set; otherwise the empty map from UZL.S gives
	// every node no halos. Nodes are still enlarged to their LZR.O bounds when a label policy asks
	// for it.
	if (considerNodeLabels) {
	  halos = CreateNodeHalos();
	} else {
	  halos = UZL.S();
	}
	if (ConsidersNodeLabels(R)) {
	  // Squared enlargement makes the cycle layouter leave room for labels, and each node's size
	  // is recorded in originalNodeSizes first.
	  EnlargeNodesToBounds(halos, true);
	}
	singleCycleLayouter.UV(R);
	if (ConsidersNodeLabels(R)) {
	  // Real sizes come back before compaction so the overlap test uses true node bounds plus
	  // halos. A YSA supplies its own node order as the tour; otherwise the graph's node order
	  // serves as the tour.
	  RestoreNodeSizes();
	  TAR nodes = new TAR(R.CA());
	  TAR tour = nodes;
	  if (singleCycleLayouter is YSA) {
	    tour = ((YSA) singleCycleLayouter).W();
	  }
	  CompactCircle(tour, nodes, halos);
	}
	AssignCircleIds(R, null);
      }
      // Hands back the map obtained at the start; this runs for every graph that passed the early
      // return.
      R.AL(originalNodeSizes);
    }

    /// <summary>
    /// Collects the bounds of the node labels that lie outside of their nodes.
    /// </summary>
    private KRR CreateNodeHalos() {
      // Every node gets a halo list, possibly empty, holding only the labels whose bounds MR
      // rejects against the node's SS bounds. Each YKR stores its bounds relative to the node's
      // current position, so the halo follows the node.
      KRR halos = UZL.S();
      IRR nodes = graph.CA();
      while (nodes.Q) {
	VAR node = nodes.IR;
	OP nodeBounds = graph.SS(node);
	IGR[] labels = graph.GL(node);
	FXR nodeHalos = new FXR();
	for (int i = 0; i < labels.Length; i++) {
	  OP labelBounds = labels[i].W;
	  if (!nodeBounds.MR(labelBounds)) {
	    nodeHalos.K(new BKR.YKR(this, null, node, labelBounds));
	  }
	}
	halos.D(node, nodeHalos);
	nodes.P();
      }
      return halos;
    }

    /// <summary>
    /// Shrinks a circle as far as possible without creating overlaps.
    /// </summary>
    private void CompactCircle(TAR tour, TAR nodes, KRR halos) {
      // A tour of 0 or 1 node has nothing to shrink. Only tour nodes are marked movable; other
      // entries of nodes still enter the overlap test as fixed obstacles.
      if (tour.Count < 2) {
	return;
      }

      KRR movable = UZL.S();
      IRR tourNodes = tour.EA();
      while (tourNodes.Q) {
	movable.Z(tourNodes.IR, true);
	tourNodes.P();
      }
      // CalcCircleCenter gets a fresh cursor because it advances it. The radius is measured from
      // that center to one tour node and is not recomputed after the coarse pass.
      IP center = CalcCircleCenter(tour.EA(), graph);
      double radius = IP.I(center, graph.EL(tour.HA()));
      KRR previousPositions = UZL.S();
      // Each step stores the current positions and then scales, so the loop stops at the first
      // step that produced an overlap. RestorePositions then undoes only that step. For example,
      // radius 200 with an overlap on step 3 leaves the nodes at 0.81 × 200 = 162; with no overlap
      // in all 20 steps, the 20th step is still undone.
      for (int step = 0; step < CoarseSteps; ++step) {
	if (this.ScaleAndCheckOverlap(nodes, movable, halos, center, CoarseFactor, previousPositions)) {
	  break;
	}
      }
      RestorePositions(tour, previousPositions);
      // ShrinkDistance is converted to double before the division. For example, radius 250 gives a
      // factor of 0.98, so each fine step moves nodes 5 units inward at the original radius.
      double factor = 1.0 - ShrinkDistance / radius;
      for (int step = 0; step < FineSteps; ++step) {
	if (this.ScaleAndCheckOverlap(nodes, movable, halos, center, factor, previousPositions)) {
	  break;
	}
      }
      // Same rule as the coarse pass: the last scaling step is taken back, whether or not it
      // caused the overlap.
      RestorePositions(tour, previousPositions);
    }

    /// <summary>
    /// Moves the nodes back to the stored positions.
    /// </summary>
    private void RestorePositions(TAR nodes, KRR positions) {
      // Every node in the list must have an entry in positions; ScaleAndCheckOverlap writes one
      // for each movable node, which here are exactly the tour nodes.
      IRR it = nodes.EA();
      while (it.Q) {
	VAR node = it.IR;
	IP position = (IP) positions.O(node);
	graph.US(node, position);
	it.P();
      }
    }

    private static OP Enlarge(OP bounds, double margin) {
      // The first two values move out by margin and the two extents grow by twice margin. For
      // example, (10, 10, 20, 20) with margin 3 becomes (7, 7, 26, 26).
      return new OP(bounds.JA - margin, bounds.TA - margin, bounds.YR + 2.0 * margin, bounds.PR + 2.0 * margin);
    }

    /// <param name="center">center</param><param name="factor">factor</param>
    private bool ScaleAndCheckOverlap(TAR nodes, KRR movable, KRR halos, IP center, double factor, KRR previousPositions) {
      // Halos use a gap of at most 2, so labels may pack tighter than nodes. For example, SK 30
      // gives node gap 30 and halo gap 2, while SK 1 gives 1 for both.
      double nodeDistance = singleCycleLayouter.SK;
      double haloDistance = System.Math.Min(nodeDistance, 2.0);

      FXR elements = new FXR();

      IRR it = nodes.EA();
      while (it.Q) {
	VAR node = it.IR;
	// The position before scaling is saved so CompactCircle can undo this step. The new position
	// is (position - center) × factor + center; for example, center (0, 0), position (100, 50) and
	// factor 0.9 give (90, 45).
	if (movable.K(node)) {
	  IP position = this.graph.EL(node);
	  previousPositions.D(node, position);

	  double centerX = center.U;
	  double centerY = center.W;

	  IP scaled = new IP(((position.U - centerX) * factor) + centerX, ((position.W - centerY) * factor) + centerY);
	  graph.US(node, scaled);
	}

	OP bounds = LZR.O(graph, node);
	// Moved or not, every node adds its own element, and each element is enlarged by half the
	// required gap on each side.
	elements.K(new BKR.QKR(BKR.Enlarge(bounds, nodeDistance * 0.5), bounds, node, BKR.QKR.NodeKind));
	FXR nodeHalos = (FXR) halos.O(node);
	if (nodeHalos != null) {
	  ZY haloCursor = nodeHalos.QR();
	  while (haloCursor.Q) {
	    OP haloBounds = ((BKR.YKR) haloCursor.AR).U();
	    elements.K(new BKR.QKR(BKR.Enlarge(haloBounds, haloDistance * 0.5), haloBounds, node, BKR.QKR.HaloKind));
	    haloCursor.P();
	  }
	}
	it.P();
      } 

      // ZKR.V receives pairs of elements as objects, and its flag is read once XP.L has returned.
      BKR.ZKR detector = new BKR.ZKR(nodeDistance, haloDistance, movable);
      XP.L(elements, detector);
      return detector.R();
    }

    /// <summary>
    /// Fewer than two nodes give null. Only the first two or three nodes of the cursor are used,
    /// and the cursor is advanced along the way, so callers must pass a fresh one.
    /// </summary>
    private static IP CalcCircleCenter(IRR nodes, JCR layoutGraph) {
      if (nodes.LR < 2) {
	return null;
      } else if (nodes.LR == 2) {
	IP first = layoutGraph.EL(nodes.IR);
	nodes.P();
	IP second = layoutGraph.EL(nodes.IR);
	return IP.T(first, second);
      } else {
	IP first = layoutGraph.EL(nodes.IR);
	nodes.P();
	IP second = layoutGraph.EL(nodes.IR);
	nodes.P();
	IP third = layoutGraph.EL(nodes.IR);
	return FY.J(IP.T(first, second), KP.K(new KP(first, second)), IP.T(second, third), KP.K(new KP(second, third)));
      }
    }

    /// <summary>
    /// Lays out the nodes of each circle, arranges the circles and calculates the overall layout.
    /// </summary>
    internal virtual void SB() {
      // Builds the circle graph on the layout graph, applies the style with R(layoutStyle), and
      // assigns circle ids before any position changes.
      RZR.Q(graph);
      RZR.MR(graph);
      AUA circleGraph = new AUA(graph);
      circleGraph.R(layoutStyle);
      this.AssignCircleIds(graph, circleGraph);

      KRR halos;
      if (considerNodeLabels) {
	halos = CreateNodeHalos();
      } else {
	halos = UZL.S();
      }
      // Enlarged node sizes stay in effect through the per-circle layout and tree layout, and are
      // restored at the compaction step below.
      if (ConsidersNodeLabels(graph)) {
	EnlargeNodesToBounds(halos, true);
      }

      VAR root = circleGraph.M();
      // inAngles is filled from the current positions only in sketch mode; otherwise it stays as
      // created and is read only by sketch-mode code.
      NXR inAngles = circleGraph.RL();
      if (fromSketch) {
	CalculateEdgeAngles(circleGraph, inAngles);
      }

      // Keeps each circle's YSA tour order for compaction. The map is handed back through AL after
      // placement.
      KRR tourOrders = circleGraph.XL();
      circleGraph.L();
      IRR circles = circleGraph.CA();
      while (circles.Q) {
	VAR circle = circles.IR;
	circleGraph.R(circle);
	// Between R(circle) and L(circle), graph.XA decides the case: above 1 runs the single-cycle
	// layouter, exactly 1 copies that node's size, and anything else gets a 1×1 placeholder.
	if (graph.XA > 1) {
	  if (singleCycleLayouter is YSA) {
	    ((YSA) singleCycleLayouter).R(circleGraph.S(circle));
	  }
	  if (fromSketch) {
	    if (circle != root) {
	      // The in-angle of the circle's KR edge is normalized to [0, 2π) and then mirrored. For
	      // example, π/3 becomes 2π/3, and 0 takes the else branch and becomes -π.
	      double angle = R(inAngles.G(circle.KR));
	      if (angle > 0) {
		angle = System.Math.PI - angle;
	      } else {
		angle = -System.Math.PI - angle;
	      }
	      singleCycleLayouter.KB(angle);
	    } else {
	      singleCycleLayouter.KB(0.0);
	    }
	  }
	  // The angle passed on is π divided by graph.XA; for example, 6 gives π/6.
	  double maxAngle = System.Math.PI / graph.XA;
	  singleCycleLayouter.TB = maxAngle;
	  singleCycleLayouter.UV(graph);

	  QP bounds = graph.DL();
	  // The circle node takes the size of the laid-out bounds. The nodes keep coordinates in the
	  // circle's own frame until placement adds the circle center.
	  circleGraph.WS(circle, bounds.U, bounds.S);
	  if (singleCycleLayouter is YSA) {
	    tourOrders.D(circle, ((YSA) singleCycleLayouter).W());
	  }
	} else if (graph.XA == 1) {
	  VAR single = graph.IA;
	  circleGraph.WS(circle, graph.LS(single));

	  // to avoid overlap of the real node and its "representative node"
	  graph.US(single, 0.0, 0.0);
	} else {
	  circleGraph.WS(circle, 1.0, 1.0);
	}
	circleGraph.L(circle);
	circles.P();
      }

      // The angle steps run in a fixed order: VB derives circle and edge angles from node
      // positions, UB sorts edges, and WB rotates the root's nodes. The tree layouter then gets
      // the angles, and MB turns each child circle toward its parent.
      circleGraph.XR();
      KRR circleAngles = circleGraph.XL();
      NXR edgeAngles = circleGraph.RL();
      this.VB(circleGraph, edgeAngles, circleAngles);
      this.UB(circleGraph, edgeAngles, inAngles, root);
      double rotation = WB(circleGraph, root, edgeAngles, inAngles);
      treeLayouter.R(edgeAngles, circleAngles);
      if (fromSketch) {
	treeLayouter.R(inAngles);
      }
      treeLayouter.UV(circleGraph);
      this.MB(circleGraph, root, circleAngles);

      // The root rotation from WB is undone around RZR.UR of the root's nodes. Both graphs are
      // translated so that point is at the origin, rotated by -rotation, and translated back.
      if (fromSketch && rotation != 0.0) {
	ZP rotationCenter = RZR.UR(graph, circleGraph.M(root).EA());
	double centerX = rotationCenter.WR;
	double centerY = rotationCenter.MR;
	IBL rotator = new IBL();
	IBL.SOR(graph, -centerX, -centerY);
	IBL.SOR(circleGraph, -centerX, -centerY);
	rotator.ITR = WBL.S;
	rotator.VTR = -rotation;
	rotator.UV(graph);
	rotator.UV(circleGraph);
	IBL.SOR(graph, centerX, centerY);
	IBL.SOR(circleGraph, centerX, centerY);
      }

      // With labels considered, real sizes come back first. Then every circle of more than one
      // node is compacted along its stored tour, or along its node list when no tour was stored,
      // and AdjustCircleNodeBounds refits the circle nodes.
      if (ConsidersNodeLabels(graph)) {
	this.RestoreNodeSizes();
	IRR compactCursor = circleGraph.CA();
	while (compactCursor.Q) {
	  VAR compactCircle = compactCursor.IR;
	  TAR circleNodes = circleGraph.M(compactCircle);
	  if (circleNodes.Count > 1) {
	    TAR tour;
	    if (tourOrders.O(compactCircle) != null) {
	      tour = (TAR) tourOrders.O(compactCircle);
	    } else {
	      tour = circleNodes;
	    }
	    this.CompactCircle(tour, circleNodes, halos);
	  }
	  compactCursor.P();
	}
	this.AdjustCircleNodeBounds(circleGraph);
      }

      circleGraph.AL(tourOrders);
      // Final placement adds the circle center to the node's current coordinates. For example,
      // center (300, 200) and node (40, -10) give (340, 190).
      IRR placeCursor = circleGraph.CA();
      while (placeCursor.Q) {
	VAR placedCircle = placeCursor.IR;
	IP circleCenter = circleGraph.EL(placedCircle);
	IRR nodeCursor = circleGraph.M(placedCircle).EA();
	while (nodeCursor.Q) {
	  VAR node = nodeCursor.IR;
	  graph.US(node, circleCenter.U + graph.PL(node), circleCenter.W + graph.BL(node));
	  nodeCursor.P();
	}
	placeCursor.P();
      }

      if (!skipCircleAdjustment) {
	// When LZR.J is true, nodes are enlarged to their label bounds without halos and without
	// squaring, and sizes are restored after the move at the end of this phase.
	bool labelsConsidered = LZR.J(graph);
	if (labelsConsidered) {
	  this.EnlargeNodesToBounds(null, false);
	}

	// Old centers let each circle's shift from RunSubLayout be replayed onto its nodes.
	KRR oldCenters = circleGraph.XL();
	IRR centerCursor = circleGraph.CA();
	while (centerCursor.Q) {
	  VAR centerCircle = centerCursor.IR;
	  oldCenters.D(centerCircle, circleGraph.EL(centerCircle));
	  centerCursor.P();
	}

	// Type 1 marks circles that are enlarged to cover their nodes: those with more than one node,
	// or all circles when labels are considered. Every other circle gets type 0. Each circle also
	// gets an empty halo list under QUA.T.
	KRR circleTypes = circleGraph.XL();
	circleGraph.WL(QUA.J, circleTypes);
	KRR circleHalos = circleGraph.XL();
	circleGraph.WL(QUA.T, circleHalos);
	IRR typeCursor = circleGraph.CA();
	while (typeCursor.Q) {
	  VAR typedCircle = typeCursor.IR;
	  if (labelsConsidered || circleGraph.M(typedCircle).Count > 1) {
	    EnlargeToCover(typedCircle, circleGraph, graph);
	    circleTypes.P(typedCircle, 1);
	  } else {
	    circleTypes.P(typedCircle, 0);
	  }
	  circleHalos.D(typedCircle, new FXR());
	  typeCursor.P();
	}

	// Only circle edges with a non-null original list whose P is false get endpoints and a path
	// entry. Each original edge becomes a DUA segment from its end in edge.Q's circle to its other
	// end.
	NXR edgePaths = circleGraph.RL();
	circleGraph.WL(QUA.O, edgePaths);
	PXR edgeCursor = circleGraph.GA();
	while (edgeCursor.Q) {
	  OXR edge = edgeCursor.UR;
	  YXR originalEdges = circleGraph.R(edge);
	  if (originalEdges != null && !originalEdges.P) {
	    OXR firstEdge = originalEdges.PA();
	    VAR source = edge.Q == circleGraph.U(firstEdge.Q) ? firstEdge.Q : firstEdge.P;
	    VAR target = edge.P == circleGraph.U(firstEdge.P) ? firstEdge.P : firstEdge.Q;
	    circleGraph.BS(edge, graph.EL(source));
	    circleGraph.ES(edge, graph.EL(target));
	    FXR segments = new FXR();
	    PXR originalCursor = originalEdges.ZA();
	    while (originalCursor.Q) {
	      OXR original = originalCursor.UR;
	      VAR from = edge.Q == circleGraph.U(original.Q) ? original.Q : original.P;
	      VAR to = edge.P == circleGraph.U(original.P) ? original.P : original.Q;
	      segments.K(new QUA.DUA(edge, graph.EL(from), graph.EL(to)));
	      originalCursor.P();
	    }
	    edgePaths.D(edge, segments);
	  }
	  edgeCursor.P();
	}

	// Halo bounds are stored relative to the center of the circle that holds their node, so the
	// sub-layout can treat them as part of that circle.
	if (considerNodeLabels) {
	  IRR haloCursor = graph.CA();
	  while (haloCursor.Q) {
	    VAR node = haloCursor.IR;
	    FXR nodeHalos = (FXR) halos.O(node);
	    if (nodeHalos != null) {
	      VAR haloCircle = circleGraph.U(node);
	      IP haloCircleCenter = circleGraph.EL(haloCircle);
	      ZY haloElements = nodeHalos.QR();
	      while (haloElements.Q) {
		OP haloBounds = ((BKR.YKR) haloElements.AR).U();
		OP relativeBounds = new OP(haloBounds.JA - haloCircleCenter.U, haloBounds.TA - haloCircleCenter.W, haloBounds.YR, haloBounds.PR);
		((FXR) circleHalos.O(haloCircle)).K(relativeBounds);
		haloElements.P();
	      }
	    }
	    haloCursor.P();
	  }
	}

	this.RunSubLayout(circleGraph, treeLayouter);
	// Each node moves by its circle's new center minus its old center. For example, old center
	// (100, 100) and new center (130, 90) shift the node by (30, -10).
	IRR moveCursor = circleGraph.CA();
	while (moveCursor.Q) {
	  VAR movedCircle = moveCursor.IR;
	  IP oldCenter = (IP) oldCenters.O(movedCircle);
	  double dx = circleGraph.PL(movedCircle) - oldCenter.U;
	  double dy = circleGraph.BL(movedCircle) - oldCenter.W;
	  IRR movedNodes = circleGraph.M(movedCircle).EA();
	  while (movedNodes.Q) {
	    VAR node = movedNodes.IR;
	    graph.US(node, dx + graph.PL(node), dy + graph.BL(node));
	    movedNodes.P();
	  }
	  moveCursor.P();
	}
	if (labelsConsidered) {
	  this.RestoreNodeSizes();
	}

	// All temporary maps and data keys are released before circleGraph.P() ends the circle graph's
	// use.
	circleGraph.AL(oldCenters);
	circleGraph.ML(QUA.J);
	circleGraph.AL(circleTypes);
	circleGraph.ML(QUA.T);
	circleGraph.AL(circleHalos);
	circleGraph.ML(QUA.O);
	circleGraph.LL(edgePaths);
      }
      circleGraph.P();
    }

    /// <summary>
    /// Sets the radius to the farthest node corner from the center. The size grows to at least 2 ×
    /// radius per side but never shrinks; for example, a corner at distance 50 gives at least
    /// 100×100. US then restores the center that WS may have moved.
    /// </summary>
    private static void EnlargeToCover(VAR circle, AUA circleGraph, JCR layoutGraph) {
      IP center = circleGraph.EL(circle);
      double radius = 0;

      IRR nodes = circleGraph.M(circle).EA();
      while (nodes.Q) {
	VAR node = nodes.IR;
	radius = System.Math.Max(radius, BKR.MaxCornerDistance(layoutGraph.SS(node), center));
	nodes.P();
      }
      circleGraph.WS(circle, System.Math.Max(circleGraph.RS(circle), 2.0 * radius), System.Math.Max(circleGraph.AS(circle), 2.0 * radius));
      circleGraph.US(circle, center);
    }

    /// <summary>
    /// Returns the largest distance from the point to any of the four corners built from VA and the
    /// two extents.
    /// </summary>
    private static double MaxCornerDistance(OP bounds, IP point) {
      IP topLeft = bounds.VA;
      IP bottomRight = new IP(bounds.JA + bounds.YR, bounds.TA + bounds.PR);
      IP bottomLeft = new IP(bounds.JA, bounds.TA + bounds.PR);
      IP topRight = new IP(bounds.JA + bounds.YR, bounds.TA);
      double distance = IP.I(point, topLeft);
      distance = System.Math.Max(distance, IP.I(point, bottomRight));
      distance = System.Math.Max(distance, IP.I(point, bottomLeft));
      distance = System.Math.Max(distance, IP.I(point, topRight));
      return distance;
    }

    /// <summary>
    /// Starts from each node's LZR.O bounds and merges in every halo's current bounds through
    /// VSA.R. Every node's size is recorded before any resize, and a node is resized only when its
    /// width or height differs.
    /// </summary>
    private void EnlargeNodesToBounds(KRR halos, bool square) {
      IRR nodes = graph.CA();
      while (nodes.Q) {
	VAR node = nodes.IR;
	OP bounds = LZR.O(graph, node);

	if (halos != null && halos.O(node) != null) {
	  FXR nodeHalos = (FXR) halos.O(node);
	  QE haloCursor = nodeHalos.YR();
	  while (haloCursor.J) {
	    BKR.YKR halo = (BKR.YKR) haloCursor.T();
	    bounds = VSA.R(bounds, halo.U());
	  }
	}

	WP size = graph.LS(node);
	originalNodeSizes.D(node, size);

	if (!((bounds.YR == size.YR) && (bounds.PR == size.PR))) {
	  BKR.ResizeNode(node, bounds, graph, square);
	}
	nodes.P();
      }
    }

    /// <summary>
    /// Each half extent is the larger reach from the center to either side, floored after adding
    /// 1e-5 so that 39.9999999 counts as 40. For example, center 50 with bounds from 20 to 90 gives
    /// max(30, 40) = 40.
    /// </summary>
    private static void ResizeNode(VAR node, OP bounds, JCR layoutGraph, bool square) {
      IP center = layoutGraph.EL(node);

      double halfWidth = System.Math.Floor(System.Math.Max(center.U - bounds.JA, bounds.JA + bounds.YR - center.U) + 0.00001);
      double halfHeight = System.Math.Floor(System.Math.Max(center.W - bounds.TA, bounds.TA + bounds.PR - center.W) + 0.00001);
      // In square mode the larger half extent doubled is the diameter, and the side is √2 times
      // that. For example, half extents 40 and 25 give a diameter of 80 and a side of about 113.1.
      // Either way the center is put back after resizing.
      if (square){
	double diameter = System.Math.Max(halfWidth, halfHeight) * 2.0;
	layoutGraph.WS(node, Sqrt2 * diameter, Sqrt2 * diameter);
      } else {
	layoutGraph.WS(node, halfWidth * 2.0, halfHeight * 2.0);
      }
      layoutGraph.US(node, center);
    }

    /// <summary>
    /// Expects every node to have an entry in originalNodeSizes, which EnlargeNodesToBounds writes
    /// for all nodes. Each node keeps its center while its size is restored.
    /// </summary>
    private void RestoreNodeSizes() {
      IRR nodes = graph.CA();
      while (nodes.Q) {
	VAR node = nodes.IR;
	IP center = graph.EL(node);
	graph.WS(node, (WP) originalNodeSizes.O(node));
	graph.US(node, center);
	nodes.P();
      }
    }

    /// <summary>
    /// Each non-empty circle node is resized and moved to the union of its nodes' bounds around the
    /// circle center. Its nodes are then shifted by the old center minus the new one; for example,
    /// a new center moved by (5, -3) shifts the nodes by (-5, 3).
    /// </summary>
    private void AdjustCircleNodeBounds(AUA circleGraph) {
      IRR circles = circleGraph.CA();
      while (circles.Q) {
	VAR circle = circles.IR;
	IP center = circleGraph.EL(circle);
	TAR circleNodes = circleGraph.M(circle);
	if (!circleNodes.P) {
	  OP bounds = null;

	  IRR nodes = circleNodes.EA();
	  while (nodes.Q) {
	    VAR node = nodes.IR;
	    OP nodeBounds = this.BoundsAt(node, center);
	    bounds = VSA.R(bounds, nodeBounds);
	    nodes.P();
	  }
	  circleGraph.WS(circle, (WP) bounds);
	  circleGraph.MS(circle, bounds.VA);

	  double dx = center.U - circleGraph.PL(circle);
	  double dy = center.W - circleGraph.BL(circle);

	  IRR moved = circleNodes.EA();
	  while (moved.Q) {
	    VAR node = moved.IR;
	    IP offset = graph.EL(node);
	    graph.US(node, offset.U + dx, offset.W + dy);
	    moved.P();
	  }
	}
	circles.P();
      }
    }

    private OP BoundsAt(VAR node, IP offset) {
      // Keeps the node's extents and shifts its SS corner by offset, which turns frame-relative
      // bounds into absolute ones.
      OP bounds = graph.SS(node);
      return new OP(offset.U + bounds.JA, offset.W + bounds.TA, bounds.YR, bounds.PR);
    }

    private void RunSubLayout(AUA circleGraph, SUA settings) {
      // Copies the tree layouter's UUR and SK values into a fresh QUA that runs on the circle
      // graph.
      QUA layouter = new QUA();
      layouter.L(settings.UUR);
      layouter.R(settings.SK);
      layouter.AJ(circleGraph);
      layouter.AJ(circleGraph);
    }

    /// <summary>
    /// Derives the angles of the edges between the circles from the
    /// current positions of the nodes.
    /// </summary>
    private void CalculateEdgeAngles(AUA circleGraph, NXR angles) {
      // Positions are indexed by circle.Z. A circle with nodes uses the centroid from JB; an empty
      // circle uses the average of its neighbors' centroids, computing any neighbor that is still
      // missing.
      IP[] positions = new IP[circleGraph.XA];

      IRR circles = circleGraph.CA();
      while (circles.Q) {
	VAR circle = circles.IR;
	TAR circleNodes = circleGraph.M(circle);
	if (positions[circle.Z] == null) {
	  if (circleNodes.Count > 0) {
	    positions[circle.Z] = this.JB(circleNodes);
	  } else {
	    int count = 0;
	    double sumX = 0.0;
	    double sumY = 0.0;
	    PXR edges = circle.DR();
	    while (edges.Q) {
	      OXR edge = edges.UR;
	      VAR neighbor = edge.H(circle);
	      if (positions[neighbor.Z] == null) {
		positions[neighbor.Z] = this.JB(circleGraph.M(neighbor));
	      }
	      sumX += positions[neighbor.Z].U;
	      sumY += positions[neighbor.Z].W;
	      edges.P();
	      count++;
	    }
	    sumX /= count;
	    sumY /= count;
	    positions[circle.Z] = new IP(sumX, sumY);
	  }
	}
	circles.P();
      }

      // Each outgoing edge, from OR and then through AR, gets the Atan2 direction from source to
      // target. The reference direction points to the parent through KR's Q, or is π when JR is 0.
      // Angles below the reference get +2π, so they fall in [reference, reference + 2π); for
      // example, reference π/2 and angle 0 give 2π.
      IRR sources = circleGraph.CA();
      while (sources.Q) {
	VAR source = sources.IR;
	double centerX = positions[source.Z].U;
	double centerY = positions[source.Z].W;
	OXR edge = source.OR;
	while (edge != null) {
	  IP parent = null;
	  if (source.JR > 0) {
	    parent = positions[source.KR.Q.Z];
	  }
	  double referenceAngle = System.Math.PI;
	  if (parent != null) {
	    referenceAngle = System.Math.Atan2(parent.W - centerY, parent.U - centerX);
	  }
	  double targetX = positions[edge.P.Z].U;
	  double targetY = positions[edge.P.Z].W;
	  double angle = System.Math.Atan2(targetY - centerY, targetX - centerX);
	  if (angle < referenceAngle) {
	    angle += 2 * System.Math.PI;
	  }
	  angles.Q(edge, angle);
	  edge = edge.AR;
	}
	sources.P();
      }
    }

    /// <summary>
    /// Sorts the outgoing edges of each circle by their angles.
    /// </summary>
    internal virtual void UB(zaldaNia.jalsaTro.Algorithms.Graph circleGraph, NXR edgeAngles, NXR inAngles, VAR root) {
      // One PKR serves all circles, and each circle's RA call reorders its edges in place.
      System.Collections.IComparer comparer = new BKR.PKR(this, edgeAngles, inAngles, root);

      IRR circles = circleGraph.CA();
      while (circles.Q) {
	circles.IR.RA(comparer);
	circles.P();
      }
    }

    internal virtual double WB(AUA circleGraph, VAR circle, NXR edgeAngles, NXR inAngles) {
      // only rotate multiple circle nodes, since simple nodes are cutted first anyway
      if (circleGraph.M(circle).Count > 1) {
	// Scans the sorted edge angles from 0 and then the wrap-around gap up to 360. The rotation is
	// the midpoint of the largest gap. For example, angles 30, 100 and 200 give gaps 30, 70 and
	// 100 plus a wrap gap of 160, so the rotation is (360 + 200) / 2 = 280.
	double previous = 0.0;
	double largestGap = 0.0;
	double rotation = 0.0;

	PXR gapCursor = circle.QR();
	while (gapCursor.Q) {
	  OXR edge = gapCursor.UR;
	  double angle = edgeAngles.G(edge);
	  if (angle - previous > largestGap) {
	    largestGap = angle - previous;
	    rotation = (previous + angle) / 2.0;
	  }
	  previous = angle;
	  gapCursor.P();
	}
	if (360.0 - previous > largestGap) {
	  rotation = (360.0 + previous) / 2.0;
	}

	this.IB(circleGraph, circle, rotation);
	PXR rotateCursor = circle.QR();
	while (rotateCursor.Q) {
	  OXR edge = rotateCursor.UR;
	  double angle = edgeAngles.G(edge);
	  // Edge angles are shifted by the rotation and lifted by 360 until they are non-negative; for
	  // example, 30 - 280 = -250 becomes 110. In sketch mode the in-angles shift by the same
	  // rotation passed through FY.I.
	  angle -= rotation;
	  while (angle < 0) {
	    angle += 360.0;
	  }
	  edgeAngles.Q(edge, angle);
	  if (fromSketch) {
	    inAngles.Q(edge, inAngles.G(edge) - FY.I(rotation));
	  }
	  rotateCursor.P();
	}

	// The shift changes the cyclic order, so the edges are re-sorted before the rotation is
	// returned.
	circle.RA(new BKR.PKR(this, edgeAngles, inAngles, circle));
	return rotation;
      } else {
	return 0.0;
      }
    }

    internal virtual void MB(AUA circleGraph, VAR circle, KRR circleAngles) {
      // Recurses down the circle tree through QR edges. A child's angle is the direction from the
      // parent center to the child center, plus the child's stored circle angle when one exists.
      // The child's nodes are rotated before its own children are handled.
      IP center = circleGraph.EL(circle);

      PXR edges = circle.QR();
      while (edges.Q) {
        OXR edge = edges.UR;
        VAR child = edge.P;
	IP childCenter = circleGraph.EL(child);

	double dx = childCenter.U - center.U;
	double dy = childCenter.W - center.W;

	double angle = FY.V(System.Math.Atan2(dy, dx));
	if (circleAngles.O(child) != null){
	  double childAngle = circleAngles.G(child);
	  angle += childAngle;
	}

	this.IB(circleGraph, child, angle);
	this.MB(circleGraph, child, circleAngles);

	edges.P();
      }
    }

    internal virtual void IB(AUA circleGraph, VAR circle, double angle) {
      // Node coordinates are still relative to their circle here, so the rotation turns them about
      // the circle center. Circles with a single node stay unchanged.
      angle = FY.I(angle);
      TAR circleNodes = circleGraph.M(circle);
      if (circleNodes.Count > 1) {
	IRR nodes = circleNodes.EA();
	while (nodes.Q) {
	  VAR node = nodes.IR;
	  double x = graph.PL(node);
	  double y = graph.BL(node);
	  double cos = System.Math.Cos(angle);
	  double sin = System.Math.Sin(angle);
	  double rotatedX = x * cos - sin * y;
	  double rotatedY = x * sin + cos * y;
	  graph.US(node, rotatedX, rotatedY);
	  nodes.P();
	}
      }
    }

    /// <param name="circleAngles">receives the angle of each circle</param>
    internal virtual void VB(AUA circleGraph, NXR edgeAngles, KRR circleAngles) {
      // Maps each node's Z index to the Z of its circle. The recursive overload uses it to tell
      // which end of an original edge lies in the current circle.
      int[] circleOfNode = new int[graph.RA]; // index of the circle of each node

      // create the index array
      IRR circles = circleGraph.CA();
      while (circles.Q) {
	VAR circle = circles.IR;
	TAR circleNodes = circleGraph.M(circle);
	IRR nodes = circleNodes.EA();
	while (nodes.Q) {
	  VAR node = nodes.IR;

	  circleOfNode[node.Z] = circle.Z;
	  nodes.P();
	}
	circles.P();
      }

      VAR root = circleGraph.M();
      this.VB(circleGraph, root, circleOfNode, edgeAngles, circleAngles);
    }

    /// <summary>
    /// recursively calculates the angles of the edges and circles of each tour
    /// </summary>
    /// <param name="circle">the circle to handle</param>
    /// <param name="circleOfNode">an array indexed by the node ids with the index of the circle of each node</param>
    internal virtual void VB(AUA circleGraph, VAR circle, int[] circleOfNode, NXR edgeAngles, KRR circleAngles) {
      // For each child edge, sums the end positions inside this circle and inside the child,
      // negating the first coordinate. Atan2 of the circle sum minus this circle's angle, lifted
      // to be non-negative, gives the edge angle. Atan2 of the child sum gives the child's angle,
      // which the recursion reads back as circleAngle. Sums of zero leave both maps unchanged.
      int circleIndex = circle.Z;
      double circleAngle = circleAngles.G(circle);

      PXR edges = circle.QR();
      while (edges.Q) {
	OXR edge = edges.UR;
	YXR originalEdges = circleGraph.R(edge);
	int childSize = circleGraph.M(edge.P).Count;
	if (childSize > 5 && originalEdges.Count == childSize) {
	  originalEdges.SA(0);
	}

	double childX = 0, childY = 0, circleX = 0, circleY = 0;
	PXR originals = originalEdges.ZA();
	while (originals.Q) {
	  OXR original = originals.UR;
	  VAR nodeInCircle = null, nodeInChild = null;
	  // An original edge whose Q end is not in this circle is read the other way round, so
	  // nodeInCircle is always the end inside this circle.
	  if (circleOfNode[original.Q.Z] != circleIndex) {
	    nodeInCircle = original.P;
	    nodeInChild = original.Q;
	  }
	  else {
	    nodeInCircle = original.Q;
	    nodeInChild = original.P;
	  }

	  circleX -= graph.PL(nodeInCircle);
	  circleY += graph.BL(nodeInCircle);
	  childX -= graph.PL(nodeInChild);
	  childY += graph.BL(nodeInChild);
	  originals.P();
	}

	if (circleX != 0 || circleY != 0) {
	  double edgeAngle = FY.V(System.Math.Atan2(circleY, circleX)) - circleAngle;
	  while (edgeAngle < 0) {
	    edgeAngle += 360.0;
	  }
	  edgeAngles.Q(edge, edgeAngle);
	}

	if (childX != 0 || childY != 0) {
	  double childAngle = FY.V(System.Math.Atan2(childY, childX));
	  if (childAngle < 0) {
	    childAngle += 360.0;
	  }
	  circleAngles.Q(edge.P, childAngle);
	}
	this.VB(circleGraph, edge.P, circleOfNode, edgeAngles, circleAngles);

	edges.P();
      }
    }

    public override void AJ(JCR R) {
      // In sketch mode with LV set, a ZCR stage gets the Z and Q flags of WFR.
      if (fromSketch && this.LV) {
	if (this.FV is ZCR) {
	  ((ZCR) this.FV).GE = WFR.Z | WFR.Q;
	}
      }
      // For the custom-groups style, FV is swapped for a TSA wrapper and the single-cycle
      // layouter's LV is switched off. Both are restored after base.AJ, and the return keeps
      // base.AJ from running twice.
      if (this.LV && layoutStyle == CustomGroupsStyle) {
	RCR oldcb = this.FV;
	bool oldi = this.singleCycleLayouter.LV;
	TSA sm = new TSA(oldcb);
	sm.R(true);
	this.FV = sm;
	this.singleCycleLayouter.LV = false;
	base.AJ(R);
	this.singleCycleLayouter.LV = oldi;
	this.FV = oldcb;
	return;
      }
      base.AJ(R);
    }

    /// <returns>
    /// - new geometrical center of the nodes in the tour
    /// </returns>
    internal virtual IP JB(TAR tour) {
      // Returns the average of the tour node positions, or (0, 0) for an empty tour.
      double x = 0;
      double y = 0;

      if (tour.Count > 0) {
	IRR nodes = tour.EA();
	while (nodes.Q) {
	  VAR node = nodes.IR;
	  x += graph.PL(node);
	  y += graph.BL(node);
	  nodes.P();
	}
	x /= (double) tour.Count;
	y /= (double) tour.Count;
      } 
      return new IP(x, y);
    }

    /// <summary>
    /// Calculate an anlge from 0 to two PI
    /// </summary>
    internal static double R(double angle) {
      // Normalizes into [0, 2π). For example, -π/2 becomes 3π/2, and 7 becomes about 0.717.
      while (angle < 0) {
	angle += 2.0 * System.Math.PI;
      } 

      while (angle >= 2.0 * System.Math.PI) {
	angle -= 2.0 * System.Math.PI;
      } 

      return angle;
    }

	/// <summary>
	/// Detects overlaps between the elements of two different nodes
	/// of which at least one has been moved.
	/// </summary>
	internal class ZKR : XP.QY {
      /// <summary>
      /// Only ever set to true, so one overlap anywhere in the test decides the result.
      /// </summary>
      private bool overlapFound;
      private double nodeDistance;
      private double haloDistance;
      private KRR movedNodes;

      internal ZKR(double nodeDistance, double haloDistance, KRR movedNodes) {
	this.nodeDistance = nodeDistance;
	this.haloDistance = haloDistance;
	this.movedNodes = movedNodes;
      }

      /// <summary>
      /// True if an overlap has been found.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool R() {
	return overlapFound;
      }

      /// <summary>
      /// Pairs belonging to the same node are ignored, and so are pairs where neither node moved.
      /// Distance is taken between the unenlarged bounds through VSA.L; node-node pairs are checked
      /// against nodeDistance and any pair involving a halo against haloDistance.
      /// </summary>
      public virtual void V(object R, object L) {
	BKR.QKR first = (BKR.QKR) R;
	BKR.QKR second = (BKR.QKR) L;

	if (first.R() != second.R()) {
	  if (movedNodes.K(first.R()) || movedNodes.K(second.R())) {
	    double distance = VSA.L(first.S(), second.S());
	    if (first.L() && second.L()) {
	      if (distance < nodeDistance) {
		overlapFound = true;
	      }
	    } else if (distance < haloDistance) {
	      overlapFound = true;
	    }
	  }
	}
      }
	}

	/// <summary>
	/// Element of the overlap test: the enlarged bounds of a node
	/// or of one of its halos.
	/// </summary>
	internal class QKR : RP {
      /// <summary>
      /// marks the bounds of a node.
      /// </summary>
      internal const sbyte NodeKind = 0;

      /// <summary>
      /// marks the bounds of a halo of a node.
      /// </summary>
      internal const sbyte HaloKind = 1;

      /// <summary>
      /// Enlarged bounds are exposed through Z. The unenlarged bounds, exposed through S, are what
      /// ZKR measures between.
      /// </summary>
      private OP enlargedBounds;
      private OP bounds;
      private VAR node;
      private sbyte kind;

      internal QKR(OP enlarged, OP original, VAR owner, sbyte elementKind) {
	enlargedBounds = enlarged;
	bounds = original;
	node = owner;
	kind = elementKind;
      }

      /// <summary>
      /// Returns whether this element represents the bounds of a node.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool L() {
	return kind == NodeKind;
      }

      /// <summary>
      /// Returns the node represented by this element.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public virtual VAR R() {
	return node;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual OP S() {
	return bounds;
      }

      public virtual OP Z {
	get {
	  return enlargedBounds;
	}
      }
	}

    /// <summary>
    /// Bounds of a node label that lies outside of its node,
    /// stored relative to the center of the node.
    /// </summary>
    internal class YKR {
      private OP relativeBounds;
      private VAR owner;
      private VAR node;
      private readonly BKR layouter;

      /// <summary>
      /// Bounds are stored relative to the node's position at creation, and U() rebuilds them from
      /// its current position. For example, a node at (100, 100) with a label at (130, 90) stores
      /// (30, -10); after the node moves to (50, 60), U() gives (80, 50).
      /// </summary>
      public YKR(BKR layouter, VAR owner, VAR node, OP bounds) {
	this.layouter = layouter;
	this.owner = owner;
	this.node = node;

	IP center = this.layouter.graph.EL(node);
	relativeBounds = new OP(bounds.JA - center.U, bounds.TA - center.W, bounds.YR, bounds.PR);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual VAR R() {
	return node;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual OP S() {
	return relativeBounds;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual OP U() {
	IP center = layouter.graph.EL(node);
	return new OP(center.U + relativeBounds.JA, center.W + relativeBounds.TA, relativeBounds.YR, relativeBounds.PR);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual VAR L() {
	return owner;
      }
	}

	/// <summary>
	/// edges incident to v, compare angles
	/// </summary>
	internal class PKR : System.Collections.IComparer {

      internal NXR edgeAngles;
      internal NXR inAngles;
      internal VAR root;
      private readonly BKR layouter;

      internal PKR(BKR layouter, NXR edgeAngles, NXR inAngles, VAR root) {
	this.layouter = layouter;
	this.edgeAngles = edgeAngles;
	this.inAngles = inAngles;
	this.root = root;
      }

      /// <summary>
      /// Edges are ordered primarily by edgeAngles through MWR.J. Ties are broken only in sketch
      /// mode, by in-angle, with the larger angle sorting later. For edges leaving root, both
      /// in-angles are normalized and raised by 2π when they fall below the reference, which is the
      /// first edge's angle passed through FY.I plus π.
      /// </summary>
      public virtual int Compare(object o1, object o2) {
	OXR first = (OXR) o1;
	OXR second = (OXR) o2;

	int result = MWR.J(edgeAngles.G(first), edgeAngles.G(second));
	if (result != 0) {
	  return result;
	}
	if (!layouter.fromSketch) {
	  return 0;
	}
	double firstAngle = inAngles.G(first);
	double secondAngle = inAngles.G(second);

	if (first.Q == root) {
	  double reference = BKR.R(FY.I(edgeAngles.G(first)) + System.Math.PI);
	  firstAngle = BKR.R(firstAngle);
	  secondAngle = BKR.R(secondAngle);
	  if (firstAngle < reference) {
	    firstAngle += 2.0 * System.Math.PI;
	  }
	  if (secondAngle < reference) {
	    secondAngle += 2.0 * System.Math.PI;
	  }
	}

	if (firstAngle > secondAngle) {
	  return 1;
	}
	if (secondAngle > firstAngle) {
	  return -1;
	}
	return 0;
      }
	}
  }
}
