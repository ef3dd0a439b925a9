/*
 * Lays out a tree by placing each node's children inside an angular wedge around it. TK checks the
 * graph with PCE.F, picks a root and creates one PPS record per node in nodeInfos. HPE then works
 * bottom-up: it orders each node's children, fits their upper and lower angles into the wedge
 * (scaling distances by bisection when needed) and rotates their point sets into the node's frame
 * before JPE merges them with MU.K. UPE then walks top-down, turning the stored offsets into
 * absolute centers. Labels are placed last, and temporary node sizes, edges and maps are restored.
 * All helpers read the graph through JE and per-node state through IPE, so they must run inside TK
 * after nodeInfos is filled.
 */
using System;
namespace A {
  public class APS : NO {
    private const double RoundingTolerance = 1e-05;
    private const int MaxBisectionSteps = 32;
    private const int ChildrenPerFullCircle = 12;
    private const double SubtreeSizeTolerance = 1000d;
      private bool allowOverlaps;
      private sbyte rootNodePolicy;
      private bool fromSketchMode;
      private int minimumNodeDistance;
    private IEE subtreeSizes;
    private sbyte childOrderingPolicy;
    private bool considerNodeLabels;
    private sbyte interleavedMode;
    private sbyte nodeLabelingPolicy;
    private bool integratedNodeLabeling;
    private bool integratedEdgeLabeling;
    private bool chainStraighteningMode;
    /// <summary>
    /// Key looked up with JE.RE when interleavedMode is 2; if a provider is registered under it,
    /// its M result decides interleaving for each node with more than one child.
    /// </summary>
    public static readonly object HT = "y.layout.tree.BalloonLayouter.INTERLEAVED_NODES_DPKEY";
    private QX abortHandler;
    private double preferredChildWedge = 340d;
    private double preferredRootWedge = 360d;
    /// <summary>
    /// One PPS per node, indexed by node.U and sized to S.BS in TK; it is read through IPE and
    /// written through MPE.
    /// </summary>
    private APS.PPS[] nodeInfos;
    private double minimumEdgeLength = 40d;
    /// <summary>
    /// The graph being laid out; TK sets it before any helper runs.
    /// </summary>
    protected FZE JE;
    private System.Collections.IComparer comparer;
    private double compactnessFactor = 0.5;
    private IEE originalNodeSizes;
    private double edgeLabelSpacing = 4d;
    private double nodeLabelSpacing = 4d;
    /// <summary>
    /// Defaults to 2, the value for which AlignChildren returns without changing anything.
    /// </summary>
    private sbyte childAlignmentPolicy = 2;
    private XBE reversedEdges;
    /// <summary>
    /// Sets PTE to false on the object returned by UK when that object is a WIC; for any other type
    /// the constructor changes nothing.
    /// </summary>
    public APS() {
                EZE layouter = UK;
                if ((object) layouter is WIC) {
                    ((WIC) (object) layouter).PTE = false;
                }
            }
    public virtual System.Collections.IComparer GBE {
      get {
        return comparer;
      }
      set {
        comparer = value;
      }
    }
    public virtual XHC XNE {
      get {
        return (XHC)childOrderingPolicy;
      }
      set {
        childOrderingPolicy = (sbyte)value;
      }
    }
    public virtual int RI {
            get {
                return minimumNodeDistance;
            }
            set {
                minimumNodeDistance = value;
            }
        }
    public virtual bool XY {
            get {
                return fromSketchMode;
            }
            set {
                fromSketchMode = value;
            }
        }
    public virtual BUC BPE {
            get {
                return (BUC)rootNodePolicy;
            }
            set {
                rootNodePolicy = (sbyte)value;
            }
        }
    /// <summary>
    /// The getter returns the stored wedge passed through MAC.S. The setter clamps to 1..359, so 0
    /// becomes 1 and 400 becomes 359. WNE hands the stored value to GNE and HPE for non-root nodes.
    /// </summary>
    public virtual int EPE {
      get {
        return MAC.S(preferredChildWedge);
      }
      set {
        if (value < 1) {
          value = 1;
        }
        else if (value > 359) {
          value = 359;
        }
        preferredChildWedge = value;
      }
    }
    /// <summary>
    /// Same clamp as EPE, so after any assignment the root wedge is at most 359, while the field
    /// starts at 360; WNE uses it for nodes whose FE is 0.
    /// </summary>
    public virtual int SPE {
      get {
        return MAC.S(preferredRootWedge);
      }
      set {
        if (value < 1) {
          value = 1;
        }
        else if (value > 359) {
          value = 359;
        }
        preferredRootWedge = value;
      }
    }
    public virtual bool CPE {
            get {
                return allowOverlaps;
            }
            set {
                allowOverlaps = value;
            }
        }
    /// <summary>
    /// Values at or below 0 become 0.05 and values above 1 become 1. GNE multiplies it by 30% of
    /// the wedge to get its bisection tolerance; for a 340 wedge and the default 0.5 that is 51, so
    /// a larger value lets the search stop earlier at a larger distance scale.
    /// </summary>
    public virtual double NPE {
      get {
        return compactnessFactor;
      }
      set {
        if (value <= 0d) {
          value = 0.05;
        }
        else if (value > 1d) {
          value = 1d;
        }
        compactnessFactor = value;
      }
    }
    /// <summary>
    /// The setter stores the integer unchecked; TK adds it to the parent's YPE radius to get each
    /// non-root node's starting distance R.
    /// </summary>
    public virtual int PPE {
      get {
        return MAC.S(minimumEdgeLength);
      }
      set {
        minimumEdgeLength = value;
      }
    }
    public virtual bool NK {
      get {
        return considerNodeLabels;
      }
      set {
        considerNodeLabels = value;
      }
    }
    public virtual OHC LPE {
      get {
        return (OHC)interleavedMode;
      }
      set {
        interleavedMode = (sbyte)value;
      }
    }
    public virtual WHC TPE {
      get {
        return (WHC)childAlignmentPolicy;
      }
      set {
        childAlignmentPolicy = (sbyte)value;
      }
    }
    public virtual bool RPE {
      get {
        return integratedNodeLabeling;
      }
      set {
        integratedNodeLabeling = value;
      }
    }
    public virtual bool DM {
      get {
        return integratedEdgeLabeling;
      }
      set {
        integratedEdgeLabeling = value;
      }
    }
    public virtual GHC KPE {
      get {
        return (GHC)nodeLabelingPolicy;
      }
      set {
        nodeLabelingPolicy = (sbyte)value;
      }
    }
    /// <summary>
    /// A negative value raises ArgumentException and the old spacing is kept; the value is added
    /// between stacked node labels and between a leaf and its label box.
    /// </summary>
    public virtual double FPE {
      get {
        return nodeLabelSpacing;
      }
      set {
        if (value >= 0d) {
          nodeLabelSpacing = value;
        }
        else {
          throw new System.ArgumentException("Node label spacing may not be negative");
        }
      }
    }
    /// <summary>
    /// Rejects negative values like FPE; ReserveEdgeLabelSpace uses it as the starting gap from the
    /// node and between consecutive edge labels.
    /// </summary>
    public virtual double VPE {
      get {
        return edgeLabelSpacing;
      }
      set {
        if (value >= 0d) {
          edgeLabelSpacing = value;
        }
        else {
          throw new System.ArgumentException("Edge label spacing may not be negative");
        }
      }
    }
    public virtual bool APE {
      get {
        return chainStraighteningMode;
      }
      set {
        chainStraighteningMode = value;
      }
    }
    /// <summary>
    /// Order matters here: node sizes are enlarged before radii are computed, interleaving flags
    /// are set before HPE reads them, HPE must finish before UPE turns offsets into positions, and
    /// sizes are restored before labels are placed. Maps created with XS and BC are released with
    /// EC and SC at the end.
    /// </summary>
    public override void TK(FZE S) {
      if (!PCE.F(S)) {
        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
      }
      JE = S;
      // Built per run; HPE calls its O method once for each node it visits.
      abortHandler = QX.EE(S);
      // Filled by ComputeSubtreeSizes and read by FPS when children are ordered compactly.
      subtreeSizes = S.XS();
      if (NeedsNodeSizeAdjustment(S)) {
        EnlargeNodesByLabels(S);
      }
      KSE root = ZPE();
      // PCE.M returns a list of edges; each of them is passed to S.UE near the end of TK, so this
      // list must survive the whole layout. With integrated edge labeling the same edges are
      // flagged in reversedEdges, which ReserveEdgeLabelSpace uses to swap the left and right
      // sides of their labels.
      UBE reversedEdgeList = PCE.M((zaldaNia.jalsaTro.Algorithms.Graph)S, root);
      if (integratedEdgeLabeling) {
        reversedEdges = S.BC();
        for (YBE edges = reversedEdgeList.DS(); edges.O; edges.G()) {
          reversedEdges.U(edges.PE, true);
        }
      }
      ComputeSubtreeSizes(root, subtreeSizes);
      EJE.O(S);
      // Seeds R for every node before HPE: the root gets max(minimumEdgeLength,
      // minimumNodeDistance), others get minimumEdgeLength plus the YPE radius of the node reached
      // through UE(). Example: edge length 40, a 30x40 parent, distance 0, no overlaps: R = 40 +
      // 25 = 65.
      nodeInfos = new APS.PPS[S.BS];
      for (REE nodes = S.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        if (node == root) {
          MPE(node, new APS.PPS(System.Math.Max(minimumEdgeLength, (double) minimumNodeDistance)));
        }
        else {
          MPE(node, new APS.PPS(minimumEdgeLength + YPE(node.UE().RE)));
        }
      }
      DetermineInterleavedNodes();
      // Bottom-up pass that fills each node's point set and each child's angles and offsets
      // relative to its parent.
      this.HPE(root);
      // The root is placed at the origin, and UPE derives the other centers from it.
      S.LN(root, 0d, 0d);
      UPE(root);
      // RestoreNodeSizes keeps each center, so the positions found by UPE stay valid while the
      // sizes shrink back.
      if (NeedsNodeSizeAdjustment(S)) {
        RestoreNodeSizes(S);
      }
      for (REE nodes = S.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        PlaceNodeLabels(node);
        PlaceEdgeLabels(node);
      }
      // The edges listed by PCE.M are handed to S.UE one by one until the list is empty;
      // ApplyEdgeLabelPositions runs afterwards, so it reads edge endpoints and paths as they are
      // after these calls.
      while (!reversedEdgeList.G) {
        ABE reversedEdge = reversedEdgeList.US();
        S.UE(reversedEdge);
      }
      if (integratedEdgeLabeling) {
        ApplyEdgeLabelPositions(S);
        S.SC(reversedEdges);
      }
      // Releases the subtree size map created at the start of TK.
      S.EC(subtreeSizes);
    }
    /// <summary>
    /// True when either label option is on, otherwise whatever CJE.I returns. TK calls it before
    /// layout and again before restoring, and sizes are only restored when the second call also
    /// returns true.
    /// </summary>
    private bool NeedsNodeSizeAdjustment(FZE graph) {
      if (considerNodeLabels || integratedNodeLabeling) {
        return true;
      }
      return CJE.I(graph);
    }
    /// <summary>
    /// Makes the node symmetric around its current center so it covers bounds. Each half extent is
    /// the larger distance from the center to either side, floored after adding 1e-05 so 29.999999
    /// becomes 30 rather than 29. Example: center x 50, bounds from 30 to 80 gives max(20, 30) =
    /// 30, width 60. The center is reapplied after the resize so the node stays in place.
    /// </summary>
    private static void EnlargeNode(KSE node, AY bounds, FZE graph) {
      RY center = graph.WC(node);
      double halfWidth = System.Math.Floor(System.Math.Max(center.T - bounds.KS, bounds.KS + bounds.HE - center.T) + 1e-05);
      double halfHeight = System.Math.Floor(System.Math.Max(center.R - bounds.FS, bounds.FS + bounds.UE - center.R) + 1e-05);
      graph.TN(node, 2d * halfWidth, 2d * halfHeight);
      graph.LN(node, center);
    }
    /// <summary>
    /// Converts the boxes PlaceEdgeLabels stored in each node's RPS into label parameters through
    /// label.V.G, using the edge's path data and both endpoint nodes; nodes without an RPS are
    /// skipped. Label i is paired with box i, since RPS was sized to the same label count.
    /// </summary>
    private void ApplyEdgeLabelPositions(FZE graph) {
      for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        APS.RPS edgeLabelInfo = IPE(node).I;
        if (edgeLabelInfo == null) {
          continue;
        }
        ABE edge = edgeLabelInfo.L;
        UQE[] labels = graph.MC(edge);
        for (int i = 0; i < labels.Length; i++) {
          UQE label = labels[i];
          TY box = edgeLabelInfo.P[i];
          label.F = label.V.G(box, graph.ZC(edge), graph.IC(edge.O), graph.IC(edge.G));
        }
      }
    }
    private void EnlargeNodesByLabels(FZE graph) {
      // Each node's original size is saved before it grows, so RestoreNodeSizes can undo it.
      originalNodeSizes = graph.XS();
      for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        originalNodeSizes.H(node, graph.NN(node));
        AY bounds = CJE.Q(graph, node);
        RQE[] labels = graph.QC(node);
        // With integrated labeling only horizontally stacked labels enlarge the node: their total
        // height (heights plus spacing between them) and widest width form a box centered on the
        // node. Example: heights 10 and 12 with spacing 4 give 26. Non-horizontal labels are not
        // added here.
        if (this.RPE) {
          if (UsesHorizontalNodeLabels(node)) {
            double height = 0d;
            double width = 0d;
            for (int i = 0; i < labels.Length; i++) {
              TY box = labels[i].K;
              height += box.UE;
              if (i > 0) {
                height += nodeLabelSpacing;
              }
              width = System.Math.Max(width, box.HE);
            }
            AY labelBounds = new AY(bounds.KS + bounds.HE / 2d - width / 2d, bounds.FS + bounds.UE / 2d - height / 2d, width, height);
            bounds = Union(bounds, labelBounds);
          }
        }
        else if (NK) {
          for (int i = 0; i < labels.Length; i++) {
            RQE label = labels[i];
            bounds = Union(bounds, label.R);
          }
        }
        EnlargeNode(node, bounds, graph);
      }
    }
    /// <summary>
    /// Resets each node with a saved entry to that size while keeping the center UPE computed, then
    /// releases the map; nodes without an entry keep their size.
    /// </summary>
    private void RestoreNodeSizes(FZE graph) {
      if (originalNodeSizes == null) {
        return;
      }
      for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        RY center = graph.WC(node);
        object size = originalNodeSizes.Q(node);
        if (size != null) {
          graph.TN(node, (LY) size);
          graph.LN(node, center);
        }
      }
      graph.EC(originalNodeSizes);
    }
    /// <summary>
    /// Bounding box of two rectangles; a null argument returns the other one, and two nulls return
    /// null.
    /// </summary>
    private static AY Union(AY first, AY second) {
      if (first == null) {
        return second;
      }
      if (second == null) {
        return first;
      }
      double minX = System.Math.Min(first.KS, second.KS);
      double maxX = System.Math.Max(first.KS + first.HE, second.KS + second.HE);
      double minY = System.Math.Min(first.FS, second.FS);
      double maxY = System.Math.Max(first.FS + first.UE, second.FS + second.UE);
      return new AY(minX, minY, maxX - minX, maxY - minY);
    }
    /// <summary>
    /// Recursively stores, for each node in the subtree, the sum of width times height of itself
    /// and every descendant reached through AE and SE, and returns that sum. Example: a 10x10 root
    /// with two 20x5 leaves gets 300. Recursion depth equals the tree depth.
    /// </summary>
    private double ComputeSubtreeSizes(KSE node, IEE sizes) {
      double size = JE.SN(node) * JE.CN(node);
      ABE edge = node.AE;
      while (edge != null) {
        KSE child = edge.G;
        size += ComputeSubtreeSizes(child, sizes);
        edge = edge.SE;
      }
      sizes.O(node, size);
      return size;
    }
    /// <summary>
    /// Accepts exactly the graphs that TK accepts without throwing.
    /// </summary>
    public override bool LK(FZE S) {
      return PCE.F(S);
    }
      /// <summary>
      /// Valid only after TK has filled nodeInfos for the current graph.
      /// </summary>
      protected internal virtual APS.PPS IPE(KSE S) {
            return nodeInfos[S.U];
        }
      /// <summary>
      /// Policy 1 uses PCE.Z and 2 uses PCE.D; 0 and any other value fall through to PCE.Q.
      /// </summary>
      protected virtual KSE ZPE() {
        switch (rootNodePolicy) {
          case 1: {
            return PCE.Z(JE);
          }
          case 2: {
            return PCE.D((zaldaNia.jalsaTro.Algorithms.Graph)JE);
          }
          case 0: {
            break;
          }
        }
        return PCE.Q(JE);
      }
    /// <summary>
    /// Fits a node's children into its wedge. Interleaving is kept only if the children, ordered by
    /// ArrangeInterleaved, would not fit side by side at scale 1. Otherwise ONE orders them. If the
    /// angles still exceed the wedge, distances are scaled by bisection, and any leftover angle is
    /// shared out as padding.
    /// </summary>
    protected virtual void GNE(KSE S) {
      double wedge = this.WNE(S);
      double required = 0d;
      bool interleaved = IsInterleaved(S);
      if (interleaved) {
        ArrangeInterleaved(S);
        for (YBE edges = S.JE(); edges.O; edges.G()) {
          KSE child = edges.PE.G;
          required += ComputeUpperAngle(child, 1d);
          required += ComputeLowerAngle(child, 1d);
        }
        if (required > wedge) {
          // The first child's K becomes the node's offset, which HPE adds to the distance of every
          // odd-position child.
          IPE(S).K = IPE(S.AE.G).K;
        }
        else {
          // Everything fits without staggering, so interleaving is switched off for this node
          // while the interleaved edge order stays.
          IPE(S).F = false;
          interleaved = false;
        }
      }
      else {
        ONE(S);
      }
      // QPE also writes each child's P and L, so the last QPE call decides the angles HPE uses.
      required = QPE(S);
      if (required > wedge) {
        bool fits = false;
        // FindScaleFactor returns the first power of two that fits, so upper fits and upper / 2
        // does not. Bisection narrows that range for at most 32 steps, stopping early once the
        // last tried factor fits and lies within tolerance of the wedge. Example: fits at 4 but
        // not at 2, so the search runs between 2 and 4.
        double upper = FindScaleFactor(S, wedge, required);
        double lower = upper / 2d;
        double tolerance = this.NPE * (wedge * 0.3);
        for (int i = 0; i < 32; i++) {
          if (fits && !(System.Math.Abs(required - wedge) > tolerance)) {
            break;
          }
          double middle = (lower + upper) / 2d;
          required = QPE(S, middle);
          if (required <= wedge) {
            upper = middle;
            fits = true;
          }
          else {
            lower = middle;
            fits = false;
          }
        }
        // Recomputing at upper restores child angles for a fitting factor, since the last
        // bisection step may have tried one that did not fit; child distances R are then
        // multiplied by it.
        required = QPE(S, upper);
        ScaleChildDistances(S, upper);
      }
      bool even = true;
      // Spare angle is split into 2 * VE parts, and one part is added to each side of a child.
      // Example: wedge 340, required 280, three children: each side gains 10, using all 60.
      // Interleaved nodes give this padding only to even-position children.
      double spread = (wedge - required) / (2 * S.VE);
      for (REE children = S.YE(); children.O; children.G()) {
        if (!interleaved || even) {
          APS.PPS info = IPE(children.RE);
          info.P += spread;
          info.L += spread;
        }
        even = !even;
      }
    }
    /// <summary>
    /// Doubles the factor from 1 until QPE reports an angle within the wedge; GNE calls it only
    /// when factor 1 does not fit, so the result is at least 2.
    /// </summary>
    private double FindScaleFactor(KSE node, double wedge, double required) {
      double factor = 1d;
      double angle = required;
      while (angle > wedge) {
        factor *= 2d;
        angle = QPE(node, factor);
      }
      return factor;
    }
    /// <summary>
    /// Multiplies the distance R of each child by the factor GNE chose.
    /// </summary>
    private void ScaleChildDistances(KSE node, double factor) {
      for (REE children = node.YE(); children.O; children.G()) {
        KSE child = children.RE;
        APS.PPS info = IPE(child);
        info.R *= factor;
      }
    }
    /// <summary>
    /// Sketch mode wins, then a user comparer sorting through BS, then the symmetric order when
    /// childOrderingPolicy is non-zero, else the compact order.
    /// </summary>
    protected virtual void ONE(KSE S) {
      if (fromSketchMode) {
        ArrangeBySketch(S);
      }
      else if (comparer != null) {
        S.BS(comparer);
      }
      else if (childOrderingPolicy != 0) {
        ArrangeSymmetric(S);
      }
      else {
        ArrangeCompact(S);
      }
    }
    /// <summary>
    /// Angle in radians of the vector from the first point to the second, built from their S and P
    /// members, as Math.Atan2 returns it in the range -π to π.
    /// </summary>
    internal static double S(RY S, RY P) {
      double dx = P.S - S.S;
      double dy = P.P - S.P;
      return System.Math.Atan2(dy, dx);
    }
    /// <summary>
    /// The reference angle is the direction from the node to the node at the far end of IE, or π
    /// when FE is 0; SketchComparer orders the out-edges from there.
    /// </summary>
    private void ArrangeBySketch(KSE node) {
      FZE graph = (FZE) (object) node.H;
      RY center = graph.WC(node);
      RY parentCenter;
      if (node.FE > 0) {
        parentCenter = graph.WC(node.IE.O);
      }
      else {
        parentCenter = null;
      }
      double referenceAngle;
      if (parentCenter == null) {
        referenceAngle = 3.141592653589793;
      }
      else {
        referenceAngle = APS.S(center, parentCenter);
      }
      System.Collections.IComparer sketchComparer = new APS.SketchComparer(graph, center, referenceAngle);
      node.BS(sketchComparer);
    }
    /// <summary>
    /// Sorts edges by the children's K, then M, ascending; each edge goes to JE.YE, then to JE.OE
    /// from the middle outward, pairing each middle-side edge with one from the large end. Example
    /// with five sorted edges e0..e4: e2, e4, e1, e3, e0; with four: e1, e3, e0, e2.
    /// </summary>
    private void ArrangeInterleaved(KSE node) {
      ABE[] edges = new ABE[node.VE];
      int count = 0;
      for (YBE cursor = node.JE(); cursor.O; cursor.G()) {
        edges[count] = cursor.PE;
        count++;
      }
      TLE.Z((System.Array) edges, (System.Collections.IComparer) new APS.InterleavedComparer(this));
      for (int i = 0; i < edges.Length; i++) {
        JE.YE(edges[i]);
      }
      int middle = (edges.Length - 1) / 2;
      for (int low = middle, high = edges.Length - 1; low >= 0; low--, high--) {
        JE.OE(edges[low]);
        if (high > middle) {
          JE.OE(edges[high]);
        }
      }
    }
    /// <summary>
    /// Sorts by subtree size with FPS ascending, then hands edges to JE.OE alternating from both
    /// ends, so small and large subtrees alternate. Example with five edges: e0, e4, e1, e3, e2;
    /// the loop returns once the indices meet.
    /// </summary>
    private void ArrangeCompact(KSE node) {
      ABE[] edges = new ABE[node.VE];
      int count = 0;
      for (YBE cursor = node.JE(); cursor.O; cursor.G()) {
        edges[count] = cursor.PE;
        count++;
      }
      TLE.Z((System.Array) edges, (System.Collections.IComparer) new APS.FPS(this));
      for (int i = 0; i < edges.Length; i++) {
        JE.YE(edges[i]);
      }
      for (int i = 0; i < edges.Length; i++) {
        int partner = edges.Length - 1 - i;
        if (partner < i) {
          return;
        }
        JE.OE(edges[i]);
        if (partner == i) {
          return;
        }
        JE.OE(edges[partner]);
      }
    }
    /// <summary>
    /// Sorts by total angle M ascending, then passes even indices upward and odd indices downward
    /// to JE.OE, so sizes rise to a peak and fall again. Example with five edges: e0, e2, e4, e3,
    /// e1; with four: e0, e2, e3, e1.
    /// </summary>
    private void ArrangeSymmetric(KSE node) {
      ABE[] edges = new ABE[node.VE];
      int count = 0;
      for (YBE cursor = node.JE(); cursor.O; cursor.G()) {
        edges[count] = cursor.PE;
        count++;
      }
      TLE.Z((System.Array) edges, (System.Collections.IComparer) new APS.VPS(this));
      for (int i = 0; i < edges.Length; i++) {
        JE.YE(edges[i]);
      }
      for (int i = 0; i < edges.Length; i += 2) {
        JE.OE(edges[i]);
      }
      int j = edges.Length - 1;
      if (j % 2 == 0) {
        j--;
      }
      for (; j > 0; j -= 2) {
        JE.OE(edges[j]);
      }
    }
    /// <summary>
    /// A node whose FE is 0 uses the root wedge; a node whose VE is 2 is capped at 180; the rest
    /// use the child wedge.
    /// </summary>
    protected virtual double WNE(KSE S) {
      if (S.FE == 0) {
        return preferredRootWedge;
      }
      if (S.VE == 2) {
        return System.Math.Min(180d, preferredChildWedge);
      }
      return preferredChildWedge;
    }
    protected virtual double QPE(KSE S) {
      return QPE(S, 1d);
    }
    /// <summary>
    /// Sums the upper and lower angles of the children at the given distance factor and stores them
    /// in each child's P and L. With chain straightening and a single child both sides take the
    /// larger value. Angles reserved for the node's own edge labels go to the outer sides of the
    /// first and last child only when wedge plus those angles exceeds 360.
    /// </summary>
    protected virtual double QPE(KSE S, double P) {
      if (IsInterleaved(S)) {
        return ComputeInterleavedAngle(S, P);
      }
      double sum = 0d;
      for (YBE edges = S.JE(); edges.O; edges.G()) {
        ABE edge = edges.PE;
        KSE child = edge.G;
        APS.PPS info = IPE(child);
        info.P = ComputeUpperAngle(child, P);
        info.L = ComputeLowerAngle(child, P);
        if (this.APE && S.VE == 1 && info.L != info.P) {
          double angle = System.Math.Max(info.L, info.P);
          info.L = angle;
          info.P = angle;
        }
        sum += info.P + info.L;
      }
      if (IPE(S).I != null) {
        double firstSide = IPE(S).I.T;
        double secondSide = IPE(S).I.R;
        double labelAngle = firstSide + secondSide;
        if (this.WNE(S) + labelAngle > 360d) {
          IPE(S.AE.G).L += firstSide;
          IPE(S.ZE.G).P += secondSide;
          sum += labelAngle;
        }
      }
      return sum;
    }
    /// <summary>
    /// Only even-position children are measured directly. Each is widened when its neighbours,
    /// measured with the extra offset K, need more angle than it does: the excess is split over
    /// both sides. Example: own 20, neighbours 30 adds 5 per side. With an even child count the
    /// last child's upper angle is added as well.
    /// </summary>
    private double ComputeInterleavedAngle(KSE node, double factor) {
      double sum = 0d;
      bool even = true;
      double offset = IPE(node).K;
      for (YBE edges = node.JE(); edges.O; edges.G()) {
        if (even) {
          ABE edge = edges.PE;
          KSE child = edge.G;
          APS.PPS info = IPE(child);
          info.P = ComputeUpperAngle(child, factor);
          info.L = ComputeLowerAngle(child, factor);
          double own = info.L + info.P;
          ABE next = edge.SE;
          double nextAngle = 0d;
          if (next != null) {
            nextAngle = ComputeLowerAngle(next.G, factor, offset);
          }
          double neighbours = nextAngle;
          ABE previous = edge.NE;
          if (previous != null) {
            double previousAngle = ComputeUpperAngle(previous.G, factor, offset);
            neighbours = previousAngle + nextAngle;
          }
          if (neighbours > own) {
            double extra = (neighbours - own) / 2d;
            info.L += extra;
            info.P += extra;
          }
          sum += info.P + info.L;
        }
        even = !even;
      }
      if (node.VE % 2 == 0) {
        KSE last = node.ZE.G;
        sum += ComputeUpperAngle(last, factor, offset);
      }
      if (IPE(node).I != null) {
        double firstSide = IPE(node).I.T;
        double secondSide = IPE(node).I.R;
        double labelAngle = firstSide + secondSide;
        if (this.WNE(node) + labelAngle > 360d) {
          IPE(node.AE.G).L += firstSide;
          IPE(node.ZE.G).P += secondSide;
          sum += labelAngle;
        }
      }
      return sum;
    }
    /// <summary>
    /// Returns false for null, which JPE passes when S.UE() yields no node.
    /// </summary>
    private bool IsInterleaved(KSE node) {
      if (node == null) {
        return false;
      }
      return IPE(node).F;
    }
    private double ComputeUpperAngle(KSE node, double factor) {
      return this.ComputeUpperAngle(node, factor, 0d);
    }
    /// <summary>
    /// Finds the tangent from a point at distance R * factor + offset left of the normalized hull,
    /// level with the node center Q, to the hull's upper side. It walks from hull.LE with hull.VE
    /// while the slope to the previous point exceeds the current hull edge slope. The starting
    /// slopes 1 and 0 force at least one step.
    /// </summary>
    private double ComputeUpperAngle(KSE node, double factor, double offset) {
      APS.PPS info = IPE(node);
      double originY = info.Q;
      double originX = - (info.R * factor + offset);
      MBE hull = info.S;
      double edgeSlope = 0d;
      double tangentSlope = edgeSlope + 1d;
      QEE cell = hull.LE;
      RY point = (RY) cell.K;
      while (tangentSlope > edgeSlope) {
        RY previous = point;
        cell = hull.VE(cell);
        point = (RY) cell.K;
        edgeSlope = (point.R - previous.R) / (point.T - previous.T);
        tangentSlope = (previous.R - originY) / (previous.T - originX);
      }
      return - MU.V(System.Math.Atan(tangentSlope));
    }
    private double ComputeLowerAngle(KSE node, double factor) {
      return this.ComputeLowerAngle(node, factor, 0d);
    }
    /// <summary>
    /// Same tangent search for the lower side, walking with hull.FE. Leading points sharing the
    /// first point's x coordinate are skipped first, so the walk starts at the end of that vertical
    /// run. The starting slopes -1 and 0 force one step.
    /// </summary>
    private double ComputeLowerAngle(KSE node, double factor, double offset) {
      APS.PPS info = IPE(node);
      double originY = info.Q;
      double originX = - (info.R * factor + offset);
      MBE hull = info.S;
      double edgeSlope = 0d;
      double tangentSlope = edgeSlope - 1d;
      QEE cell = hull.LE;
      RY point = (RY) cell.K;
      while (((RY) cell.T().K).T == point.T) {
        cell = cell.T();
        point = (RY) cell.K;
      }
      while (tangentSlope < edgeSlope) {
        RY previous = point;
        cell = hull.FE(cell);
        point = (RY) cell.K;
        edgeSlope = (point.R - previous.R) / (point.T - previous.T);
        tangentSlope = (previous.R - originY) / (previous.T - originX);
      }
      return MU.V(System.Math.Atan(tangentSlope));
    }
    /// <summary>
    /// Mode 1 flags each node with more than one child. Mode 2 asks the provider stored under HT
    /// and forces false for nodes with at most one child; without a provider it flags nodes whose
    /// child count reaches MAC.S(wedge / 360 * 12), about 11.3 before MAC.S for a 340 wedge. Other
    /// modes leave the flags false.
    /// </summary>
    private void DetermineInterleavedNodes() {
      if (interleavedMode == 1) {
        for (REE nodes = JE.IS(); nodes.O; nodes.G()) {
          KSE node = nodes.RE;
          IPE(node).F = node.VE > 1;
        }
      }
      else if (interleavedMode == 2) {
        OBE provider = JE.RE(HT);
        if (provider != null) {
          for (REE nodes = JE.IS(); nodes.O; nodes.G()) {
            KSE node = nodes.RE;
            APS.PPS info = IPE(node);
            bool interleaved;
            if (node.VE <= 1) {
              interleaved = false;
            }
            else {
              interleaved = provider.M(node);
            }
            info.F = interleaved;
          }
        }
        else {
          for (REE nodes = JE.IS(); nodes.O; nodes.G()) {
            KSE node = nodes.RE;
            int minimumChildCount = MAC.S(this.WNE(node) / 360d * 12d);
            if (node.VE >= minimumChildCount) {
              IPE(node).F = true;
            }
          }
        }
      }
    }
      internal virtual void MPE(KSE S, APS.PPS P) {
            nodeInfos[S.U] = P;
        }
      /// <summary>
      /// Leaf point set: a square of side 2 * YPE with a corner at the origin, its center at (size
      /// / 2, size / 2) in Z and Q, and K set to the side. Example: radius 25 gives a 50x50 square
      /// centered at (25, 25).
      /// </summary>
      internal virtual void DPE(KSE S) {
      APS.PPS info = IPE(S);
      MBE square = new MBE();
      double size = 2d * YPE(S);
      square.M((object) new RY(0d, 0d));
      square.M((object) new RY(0d, size));
      square.M((object) new RY(size, size));
      square.M((object) new RY(size, 0d));
      info.S = square;
      info.Z = size / 2d;
      info.Q = size / 2d;
      info.K = size;
    }
    /// <summary>
    /// Builds the node's point set in a frame centered on the node: points already added for
    /// labels, the four corners at ±radius, and each child's point set as HPE transformed it,
    /// reduced by MU.K. The result is shifted so its minimum x and y are 0, and Z and Q record
    /// where the node center lands. Leaves without integrated labeling use DPE instead.
    /// </summary>
    internal virtual void JPE(KSE S) {
      if (S.VE == 0 && !integratedEdgeLabeling && !integratedNodeLabeling) {
        DPE(S);
        return;
      }
      APS.PPS info = IPE(S);
      double radius = YPE(S);
      MBE points = new MBE();
      if (info.S != null) {
        points.BS(info.S);
      }
      points.M((object) new RY(- radius, - radius));
      points.M((object) new RY(- radius, radius));
      points.M((object) new RY(radius, - radius));
      points.M((object) new RY(radius, radius));
      for (REE children = S.YE(); children.O; children.G()) {
        APS.PPS childInfo = IPE(children.RE);
        points.BS(childInfo.S);
      }
      MBE hull = MU.K(points);
      double minX = double.MaxValue;
      double minY = double.MaxValue;
      for (JU cursor = hull.JE(); cursor.O; cursor.G()) {
        RY point = (RY) cursor.SE;
        if (point.T < minX) {
          minX = point.T;
        }
        if (point.R < minY) {
          minY = point.R;
        }
      }
      KSE parent = null;
      if (S.UE().O) {
        parent = S.UE().RE;
      }
      // When the parent staggers its children, K is built from the hull point farthest from (minX,
      // 0).
      if (IsInterleaved(parent)) {
        double maxDistance = 0d;
        RY origin = new RY(minX, 0d);
        RY farthest = origin;
        for (JU cursor = hull.JE(); cursor.O; cursor.G()) {
          RY point = (RY) cursor.SE;
          double distance = System.Math.Sqrt((point.T - origin.T) * (point.T - origin.T) + (point.R - origin.R) * (point.R - origin.R));
          if (distance > maxDistance) {
            maxDistance = distance;
            farthest = point;
          }
        }
        info.K = new IY(farthest.T - minX, farthest.R).I();
      }
      MBE normalizedHull = new MBE();
      for (JU cursor = hull.JE(); cursor.O; cursor.G()) {
        RY point = (RY) cursor.SE;
        normalizedHull.M((object) new RY(point.T - minX, point.R - minY));
      }
      info.S = normalizedHull;
      info.Z = - minX;
      info.Q = - minY;
    }
    /// <summary>
    /// Policy 2 stacks labels horizontally for every node; policy 0 only for nodes with more than
    /// one child; other values for nodes with at least one child. Example: a node with one child is
    /// horizontal under policy 1 but not under 0.
    /// </summary>
    private bool UsesHorizontalNodeLabels(KSE node) {
      if (nodeLabelingPolicy == 2) {
        return true;
      }
      if (nodeLabelingPolicy == 0) {
        return node.VE > 1;
      }
      return node.VE != 0;
    }
    /// <summary>
    /// Records the stacked label size in a KPS and, for non-horizontal labels, adds room to the
    /// hull in the node-centered frame. A leaf gets a box beyond radius plus spacing on the
    /// positive x side, with distance at the box center. A node with one child gets a box centered
    /// on the node, and that child's R grows by half the width. Nodes without labels get no KPS.
    /// </summary>
    private void ReserveNodeLabelSpace(KSE node, double radius, MBE hull) {
      RQE[] labels = JE.QC(node);
      if (labels.Length > 0) {
        double height = 0d;
        double width = 0d;
        for (int i = 0; i < labels.Length; i++) {
          TY box = labels[i].K;
          height += box.UE;
          if (i > 0) {
            height += nodeLabelSpacing;
          }
          double boxWidth = box.HE;
          if (boxWidth > width) {
            width = boxWidth;
          }
        }
        bool horizontal = UsesHorizontalNodeLabels(node);
        double distance = 0d;
        if (!horizontal) {
          double halfHeight = height / 2d;
          if (node.VE == 0) {
            hull.M((object) new RY(radius + nodeLabelSpacing + width, halfHeight));
            hull.M((object) new RY(radius + nodeLabelSpacing + width, - halfHeight));
            hull.M((object) new RY(radius + nodeLabelSpacing, halfHeight));
            hull.M((object) new RY(radius + nodeLabelSpacing, - halfHeight));
            distance = radius + nodeLabelSpacing + width / 2d;
          }
          else if (node.VE == 1) {
            double halfWidth = width / 2d;
            hull.M((object) new RY(halfWidth, halfHeight));
            hull.M((object) new RY(halfWidth, - halfHeight));
            hull.M((object) new RY(- halfWidth, halfHeight));
            hull.M((object) new RY(- halfWidth, - halfHeight));
            IPE(node.YE().RE).R += halfWidth;
          }
        }
        IPE(node).V = new APS.KPS(width, height, distance, 0d, horizontal);
      }
    }
    /// <summary>
    /// Stacks the node's labels along the up vector, which is fixed for horizontal labels and for a
    /// node without IE, and otherwise built by IY.M from the direction towards the other end of IE.
    /// For heights 10 and 12 with spacing 4, top starts at 13, so the centers lie at 8 and -7 along
    /// up.
    /// </summary>
    private void PlaceNodeLabels(KSE node) {
      APS.KPS labelInfo = IPE(node).V;
      if (labelInfo == null) {
        return;
      }
      IY up = new IY(0d, 1d);
      IY direction = null;
      double distance = labelInfo.R();
      double width = labelInfo.P();
      bool horizontal = labelInfo.T();
      RY center = JE.WC(node);
      ABE inEdge = node.IE;
      if (inEdge != null && !horizontal) {
        direction = new IY(JE.WC(node), JE.WC(inEdge.O));
        up = IY.M(direction);
      }
      double top = labelInfo.S() / 2d;
      RQE[] labels = JE.QC(node);
      for (int i = 0; i < labels.Length; i++) {
        RQE label = labels[i];
        TY box = label.K;
        box.YE(- up.L, - up.T);
        if (!horizontal && direction != null) {
          direction.R();
          // A non-horizontal label narrower than the widest one moves along direction by the
          // stored distance minus half the width difference, when that is positive.
          double shift = distance - (width - box.HE) / 2d;
          if (shift > 0d) {
            direction.V(shift);
            center = IY.F(JE.WC(node), direction);
          }
        }
        IY offset = new IY(up);
        double verticalOffset = top - box.UE / 2d;
        if (verticalOffset != 0d) {
          offset.V(verticalOffset);
          box.BS = IY.F(center, offset);
        }
        else {
          box.BS = center;
        }
        top -= box.UE;
        top -= nodeLabelSpacing;
        label.F = label.V.Q(box, JE.IC(node));
      }
    }
    /// <summary>
    /// Reserves room for the labels of the node's in-edge. Labels are grouped by their preferred
    /// placement U and handled group by group in placementOrder, so earlier groups sit nearer the
    /// node. Within a group, side labels grow outward separately per side, then centered labels
    /// continue beyond the longer side. Positions are stored at positive x, while hull points go to
    /// the mirrored negative x.
    /// </summary>
    private void ReserveEdgeLabelSpace(KSE node, double radius, MBE hull) {
      ABE inEdge = node.IE;
      if (inEdge == null) {
        return;
      }
      MBE labelHull = new MBE();
      UQE[] labels = JE.MC(inEdge);
      // Labels of an edge flagged in reversedEdges swap sides, since their TE flag is XORed with
      // this value.
      bool reversed = reversedEdges.M(inEdge);
      if (labels.Length == 0) {
        return;
      }
      sbyte[] placementOrder = new sbyte[]{2, 4, 0, 1, 5, 3, 6, 7};
      DBE leftLabels = new IES(2);
      DBE rightLabels = new IES(2);
      DBE centeredLabels = new IES(2);
      DBE leftIndices = new IES(2);
      DBE rightIndices = new IES(2);
      DBE centeredIndices = new IES(2);
      APS.RPS edgeLabelInfo = new APS.RPS(labels.Length, inEdge);
      double distance = edgeLabelSpacing;
      // If the existing hull reaches past half the node width on the negative x side, the start
      // distance grows by that overhang.
      if (hull != null && !hull.G) {
        double minX = 0d;
        for (JU points = hull.JE(); points.O; points.G()) {
          double x = ((RY) points.SE).T;
          if (x < minX) {
            minX = x;
          }
        }
        if (minX < 0d) {
          double gap = - minX - JE.SN(node) / 2d;
          if (gap > 0d) {
            distance += gap;
          }
        }
      }
      for (int i = 0; i < placementOrder.Length; i++) {
        leftLabels.Clear();
        rightLabels.Clear();
        centeredLabels.Clear();
        leftIndices.Clear();
        rightIndices.Clear();
        centeredIndices.Clear();
        for (int j = 0; j < labels.Length; j++) {
          UQE label = labels[j];
          AHE preferred = label.Z;
          sbyte placement = (sbyte) preferred.U;
          if (placement != placementOrder[i]) {
            continue;
          }
          if (preferred.RE) {
            centeredLabels.M((object) label);
            centeredIndices.M((object) j);
          }
          else if (preferred.TE ^ reversed) {
            leftLabels.M((object) label);
            leftIndices.M((object) j);
          }
          else {
            rightLabels.M((object) label);
            rightIndices.M((object) j);
          }
        }
        double leftDistance = distance;
        double rightDistance = distance;
        // Example: radius 10, spacing 4, left labels 20 and 30 wide: the distance starts at 4 and
        // becomes 8 before the first label, centered at x 28, then 32 before the second, centered
        // at 57, ending at 62.
        for (int k = 0; k < leftLabels.Count; k++) {
          if (leftDistance > 0d) {
            leftDistance += edgeLabelSpacing;
          }
          TY box = ((UQE) leftLabels.NS(k)).K;
          RY position = new RY(radius + leftDistance + box.HE * 0.5, - box.UE * 0.5);
          edgeLabelInfo.S(MAC.P((System.IConvertible) leftIndices.NS(k)), position);
          labelHull.M((object) new RY(- (radius + leftDistance), - box.UE));
          leftDistance += box.HE;
          labelHull.M((object) new RY(- (radius + leftDistance), - box.UE));
        }
        for (int k = 0; k < rightLabels.Count; k++) {
          if (rightDistance > 0d) {
            rightDistance += edgeLabelSpacing;
          }
          TY box = ((UQE) rightLabels.NS(k)).K;
          RY position = new RY(radius + rightDistance + box.HE * 0.5, box.UE * 0.5);
          edgeLabelInfo.S(MAC.P((System.IConvertible) rightIndices.NS(k)), position);
          labelHull.M((object) new RY(- (radius + rightDistance), box.UE));
          rightDistance += box.HE;
          labelHull.M((object) new RY(- (radius + rightDistance), box.UE));
        }
        distance = System.Math.Max(leftDistance, rightDistance);
        for (int k = 0; k < centeredLabels.Count; k++) {
          if (distance > 0d) {
            distance += edgeLabelSpacing;
          }
          TY box = ((UQE) centeredLabels.NS(k)).K;
          RY position = new RY(radius + distance + box.HE * 0.5, 0d);
          edgeLabelInfo.S(MAC.P((System.IConvertible) centeredIndices.NS(k)), position);
          double halfHeight = box.UE * 0.5;
          labelHull.M((object) new RY(- (radius + distance), halfHeight));
          labelHull.M((object) new RY(- (radius + distance), - halfHeight));
          distance += box.HE;
          labelHull.M((object) new RY(- (radius + distance), halfHeight));
          labelHull.M((object) new RY(- (radius + distance), - halfHeight));
        }
      }
      // For nodes with children, the steepest y/x slope s among label hull points gives the angle
      // between (1, -s) and (1, s); half of it goes to each side, and QPE adds these when the
      // wedge plus them exceeds 360.
      if (node.VE > 0) {
        double maxUpperSlope = double.Epsilon;
        double maxLowerSlope = double.Epsilon;
        for (QEE cell = labelHull.LE; cell.T() != null; cell = cell.T()) {
          RY point = (RY) cell.K;
          double slope = point.R / point.T;
          if (slope > 0d && slope > maxUpperSlope) {
            maxUpperSlope = slope;
          }
          else if (slope < 0d && System.Math.Abs(slope) > maxLowerSlope) {
            maxLowerSlope = System.Math.Abs(slope);
          }
        }
        double maxSlope = System.Math.Max(maxUpperSlope, maxLowerSlope);
        double angle = MU.V(IY.J(new IY(1d, - maxSlope), new IY(1d, maxSlope)));
        double halfAngle = angle / 2d;
        edgeLabelInfo.T = halfAngle;
        edgeLabelInfo.R = halfAngle;
      }
      if (hull == null) {
        hull = new MBE();
      }
      hull.BS(labelHull);
      IPE(node).I = edgeLabelInfo;
    }
    /// <summary>
    /// Turns the stored offsets into boxes. Each anchor is the node center moved along the normal
    /// by the stored y; the box is oriented with the negated normal, then moved along direction by
    /// the negated stored x. Each box goes into RPS.P for ApplyEdgeLabelPositions.
    /// </summary>
    private void PlaceEdgeLabels(KSE node) {
      if (node.FE == 0) {
        return;
      }
      ABE inEdge = node.IE;
      UQE[] labels = JE.MC(inEdge);
      if (labels.Length == 0) {
        return;
      }
      APS.RPS edgeLabelInfo = IPE(node).I;
      if (edgeLabelInfo == null || edgeLabelInfo.abu == null) {
        return;
      }
      IY direction = new IY(JE.WC(node), JE.WC(inEdge.O));
      IY normal = IY.M(direction);
      direction.R();
      for (int i = 0; i < labels.Length; i++) {
        UQE label = labels[i];
        TY box = label.K;
        double normalOffset = edgeLabelInfo.S(i).R;
        RY anchor;
        if (normalOffset != 0d) {
          IY normalShift = new IY(normal);
          normalShift.V(normalOffset);
          anchor = IY.F(JE.WC(node), normalShift);
        }
        else {
          anchor = JE.WC(node);
        }
        box.YE(- normal.L, - normal.T);
        double directionOffset = - edgeLabelInfo.S(i).T;
        if (directionOffset != 0d) {
          IY directionShift = new IY(direction);
          directionShift.V(directionOffset);
          box.BS = IY.F(anchor, directionShift);
        }
        else {
          box.BS = anchor;
        }
        edgeLabelInfo.S(i, box);
      }
    }
    /// <summary>
    /// Single-child nodes and policy 2 skip alignment; policies 0, 1 and 3 pick a method, and other
    /// values do nothing.
    /// </summary>
    private void AlignChildren(KSE node) {
      if (node.VE == 1 || childAlignmentPolicy == 2) {
        return;
      }
      if (childAlignmentPolicy == 0) {
        AlignPlain(node);
      }
      if (childAlignmentPolicy == 1) {
        AlignSameCenter(node);
      }
      if (childAlignmentPolicy == 3) {
        AlignSmart(node);
      }
    }
    /// <summary>
    /// Acts only with integrated edge labeling. Z - YPE(child) measures how far a child's point set
    /// reaches beyond its radius toward the parent, and children are pushed out so these reaches
    /// line up. Example: reaches 0, 12 and 5 add 12, 0 and 7 to R. Interleaved nodes align even
    /// children to the even maximum and push odd ones by the even spread plus their own gap.
    /// </summary>
    private void AlignPlain(KSE node) {
      if (!integratedEdgeLabeling) {
        return;
      }
      double[] distances = new double[node.VE];
      double maxEven = 0d;
      double maxOdd = 0d;
      double minEven = double.MaxValue;
      int index = 0;
      bool interleaved = IsInterleaved(node);
      bool even = true;
      for (REE children = node.YE(); children.O; children.G()) {
        KSE child = children.RE;
        APS.PPS info = IPE(child);
        double distance = info.Z - YPE(child);
        distances[index] = distance;
        if (even) {
          if (distance > maxEven) {
            maxEven = distance;
          }
          if (distance < minEven) {
            minEven = distance;
          }
        }
        else if (distance > maxOdd) {
          maxOdd = distance;
        }
        index++;
        even = !even;
      }
      // No child reaches past its radius, so no distance changes.
      if (maxEven == 0d && maxOdd == 0d) {
        return;
      }
      index = 0;
      if (!interleaved) {
        maxEven = System.Math.Max(maxEven, maxOdd);
        for (REE children = node.YE(); children.O; children.G()) {
          IPE(children.RE).R += maxEven - distances[index];
          index++;
        }
      }
      else {
        even = true;
        double difference = maxEven - minEven;
        for (REE children = node.YE(); children.O; children.G()) {
          if (even) {
            APS.PPS info = IPE(children.RE);
            info.R += maxEven - distances[index];
          }
          index++;
          even = !even;
        }
        index = 0;
        even = true;
        for (REE children = node.YE(); children.O; children.G()) {
          if (!even) {
            APS.PPS info = IPE(children.RE);
            info.R += difference + (maxOdd - distances[index]);
          }
          index++;
          even = !even;
        }
      }
    }
    /// <summary>
    /// Like AlignPlain but compares Z directly and runs without edge labeling: adding target minus
    /// Z to R makes R + Z equal for children that started with equal R.
    /// </summary>
    private void AlignSameCenter(KSE node) {
      double maxEven = 0d;
      double maxOdd = 0d;
      double minEven = double.MaxValue;
      bool interleaved = IsInterleaved(node);
      bool even = true;
      for (REE children = node.YE(); children.O; children.G()) {
        double distance = IPE(children.RE).Z;
        if (even) {
          if (distance > maxEven) {
            maxEven = distance;
          }
          if (distance < minEven) {
            minEven = distance;
          }
        }
        else if (distance > maxOdd) {
          maxOdd = distance;
        }
        even = !even;
      }
      even = true;
      if (!interleaved) {
        double target = System.Math.Max(maxEven, maxOdd);
        for (REE children = node.YE(); children.O; children.G()) {
          APS.PPS info = IPE(children.RE);
          info.R += target - info.Z;
        }
      }
      else {
        double difference = maxEven - minEven;
        for (REE children = node.YE(); children.O; children.G()) {
          if (even) {
            APS.PPS info = IPE(children.RE);
            info.R += maxEven - info.Z;
          }
          even = !even;
        }
        even = true;
        for (REE children = node.YE(); children.O; children.G()) {
          if (!even) {
            APS.PPS info = IPE(children.RE);
            info.R += difference + (maxOdd - info.Z);
          }
          even = !even;
        }
      }
    }
    /// <summary>
    /// Non-interleaved nodes align to the largest Z among children with at most one child; a child
    /// with a smaller Z moves out to it, and children beyond it stay. Interleaved nodes use
    /// AlignPlain.
    /// </summary>
    private void AlignSmart(KSE node) {
      if (IsInterleaved(node)) {
        AlignPlain(node);
        return;
      }
      double maxDistance = 0d;
      for (REE children = node.YE(); children.O; children.G()) {
        KSE child = children.RE;
        if (child.VE <= 1) {
          APS.PPS info = IPE(child);
          if (info.Z > maxDistance) {
            maxDistance = info.Z;
          }
        }
      }
      for (REE children = node.YE(); children.O; children.G()) {
        APS.PPS info = IPE(children.RE);
        double shift = maxDistance - info.Z;
        if (shift > 0d) {
          info.R += shift;
        }
      }
    }
    /// <summary>
    /// Polls the abort handler, then reserves label room in the node's own point set before JPE
    /// adds the corners and children. Children are processed first, so their point sets and K
    /// values exist when GNE runs.
    /// </summary>
    internal virtual void HPE(KSE S) {
      abortHandler.O();
      if (integratedNodeLabeling) {
        ReserveNodeLabelSpace(S, YPE(S), IPE(S).S);
      }
      if (integratedEdgeLabeling) {
        ReserveEdgeLabelSpace(S, YPE(S), IPE(S).S);
      }
      if (S.VE == 0) {
        this.JPE(S);
        return;
      }
      for (REE children = S.YE(); children.O; children.G()) {
        this.HPE(children.RE);
      }
      GNE(S);
      AlignChildren(S);
      bool interleaved = IsInterleaved(S);
      double interleaveOffset = 0d;
      if (interleaved) {
        interleaveOffset = IPE(S).K;
      }
      bool odd = false;
      double usedAngle = 0d;
      // Equals half the wedge. Each child sits at this start minus the angle used by earlier
      // children minus its own L and T. Example: wedge 340 starts at 170; a first child with L 20
      // and T 0 sits at 150, then its M is added to usedAngle.
      double startAngle = 180d - (360d - this.WNE(S)) / 2d;
      for (REE children = S.YE(); children.O; children.G()) {
        KSE child = children.RE;
        APS.PPS info = IPE(child);
        if (interleaved && odd) {
          info.R += interleaveOffset;
        }
        odd = !odd;
        double angle = startAngle - usedAngle - (info.L + info.T);
        usedAngle += info.M;
        angle = MU.F(angle);
        double sin = System.Math.Sin(angle);
        double cos = System.Math.Cos(angle);
        // Moves each child point into this node's frame: x is pushed out by R, y is shifted so the
        // child center lies on the axis, then the point is rotated by the child's angle. The
        // child's center offset becomes (Z + R) rotated, stored in Z and Q for UPE.
        for (QEE cell = info.S.LE; cell != null; cell = cell.T()) {
          RY point = (RY) cell.K;
          double x = point.T + info.R;
          double y = point.R - info.Q;
          RY rotated = new RY(x * cos - sin * y, x * sin + cos * y);
          cell.K = rotated;
        }
        double distance = info.Z + info.R;
        info.Z = distance * cos;
        info.Q = distance * sin;
      }
      this.JPE(S);
    }
    /// <summary>
    /// Child offsets from HPE use a frame whose positive x points away from the node at the far end
    /// of UE(), so they are rotated by π plus the angle toward that node (zero when FE is 0), then
    /// added to this node's center. Example: with that node directly to the left, Atan2 gives π, a
    /// full turn, so offsets stay as they are.
    /// </summary>
    internal virtual void UPE(KSE S) {
      RY center = JE.WC(S);
      double rotation = 0d;
      if (S.FE > 0) {
        KSE parent = S.UE().RE;
        RY parentCenter = JE.WC(parent);
        rotation = 3.141592653589793 + System.Math.Atan2(parentCenter.R - center.R, parentCenter.T - center.T);
      }
      for (REE children = S.YE(); children.O; children.G()) {
        KSE child = children.RE;
        APS.PPS info = IPE(child);
        if (rotation != 0d) {
          double cos = System.Math.Cos(rotation);
          double sin = System.Math.Sin(rotation);
          double x = info.Z * cos - sin * info.Q;
          double y = info.Z * sin + cos * info.Q;
          info.Z = x;
          info.Q = y;
        }
        JE.LN(child, center.T + info.Z, center.R + info.Q);
        UPE(child);
      }
    }
    /// <summary>
    /// Radius plus half the minimum node distance: half the sum of the two half sides when overlaps
    /// are allowed, otherwise half the diagonal. Example: 30x40 with distance 10 gives 22.5 or 30.
    /// </summary>
    internal virtual double YPE(KSE S) {
      if (allowOverlaps) {
        return (JE.SN(S) + JE.CN(S)) / 4d + 0.5 * minimumNodeDistance;
      }
      double width = JE.SN(S);
      double height = JE.CN(S);
      return System.Math.Sqrt(width * width + height * height) / 2d + 0.5 * minimumNodeDistance;
    }
    /// <summary>
    /// Writes a text dump through HDC.T: the header P, the node count, each node with its entry in
    /// T, and each out-edge with its entry in L.
    /// </summary>
    internal virtual void OPE(zaldaNia.jalsaTro.Algorithms.Graph S, object P, XBE L, IEE T) {
      HDC.T(P);
      HDC.T((object) ("nodes: " + S.BS));
      for (REE nodes = S.IS(); nodes.O; nodes.G()) {
        KSE node = nodes.RE;
        HDC.T((object) (node + " inAngle: " + T.Q(node)));
        for (YBE edges = node.JE(); edges.O; edges.G()) {
          ABE edge = edges.PE;
          KSE target = edge.G;
          object[] parts = new object[4];
          parts[0] = " >edge to ";
          parts[1] = target;
          parts[2] = " outAngle: ";
          parts[3] = L.Q(edge);
          HDC.T((object) string.Concat(parts));
        }
      }
    }
      /// <summary>
      /// Per-node layout record. R is the distance from the parent's center to the near side of the
      /// node's point set, scaled in GNE and grown by alignment and label room. P and L are the
      /// upper and lower angles, and M is their sum with T. Z and Q first hold the center inside
      /// the normalized point set and, after the parent's HPE, the center offset from the parent.
      /// </summary>
      public class PPS {
        internal MBE S;
        public double P;
        public double L;
        public double T;
        public double R;
        /// <summary>
        /// DPE sets it to a leaf's square side, and JPE sets it from the farthest hull point under
        /// an interleaved parent; GNE copies a child's value to the parent as the odd-child offset.
        /// </summary>
        internal double K;
        /// <summary>
        /// Interleaving flag; false until DetermineInterleavedNodes or GNE sets it, since the
        /// constructor leaves it unset.
        /// </summary>
        internal bool F;
        internal APS.KPS V;
        internal APS.RPS I;
        internal double Z;
        internal double Q;
        internal PPS(double S) {
          V = null;
          I = null;
          R = S;
          this.S = new MBE();
        }
        public virtual double M {
          get {
            return P + L + T;
          }
        }
      }
      private sealed class SketchComparer: System.Collections.IComparer {
    private readonly FZE graph;
    private readonly RY center;
    private readonly double referenceAngle;
    public SketchComparer(FZE graph, RY center, double referenceAngle) {
      this.graph = graph;
      this.center = center;
      this.referenceAngle = referenceAngle;
    }
    /// <summary>
    /// Angles below the reference get 2π added, so each lies in [reference, reference + 2π), and
    /// larger angles sort first. Example: with reference π/2, children at 0 and π become 2π and π,
    /// so the child at 0 comes first.
    /// </summary>
    public int Compare(object o1, object o2) {
      RY firstCenter = graph.WC(((ABE) o1).G);
      RY secondCenter = graph.WC(((ABE) o2).G);
      double first = APS.S(center, firstCenter);
      if (first < referenceAngle) {
        first += 6.283185307179586;
      }
      double second = APS.S(center, secondCenter);
      if (second < referenceAngle) {
        second += 6.283185307179586;
      }
      if (first < second) {
        return 1;
      }
      if (first > second) {
        return - 1;
      }
      return 0;
    }
  }
  private sealed class InterleavedComparer: System.Collections.IComparer {
    private readonly APS layouter;
    public InterleavedComparer(APS layouter) {
      this.layouter = layouter;
    }
    /// <summary>
    /// Ascending by K, with ties broken by M through TLE.I.
    /// </summary>
    public int Compare(object o1, object o2) {
      KSE first = ((ABE) o1).G;
      KSE second = ((ABE) o2).G;
      double firstSize = layouter.IPE(first).K;
      double secondSize = layouter.IPE(second).K;
      if (firstSize > secondSize) {
        return 1;
      }
      if (firstSize < secondSize) {
        return - 1;
      }
      return TLE.I(layouter.IPE(first).M, layouter.IPE(second).M);
    }
  }
  /// <summary>
  /// Edge label layout of a node's in-edge: abu holds per-label offsets from ReserveEdgeLabelSpace,
  /// P the boxes from PlaceEdgeLabels, L the edge, and T and R the half angles. The setters ignore
  /// indices outside the arrays; the getter does not check.
  /// </summary>
  internal class RPS {
    internal RY[] abu;
    internal TY[] P;
    internal ABE L;
    internal double T;
    internal double R;
    internal RPS(int S, ABE P) {
      abu = new RY[S];
      this.P = new TY[S];
      L = P;
    }
    internal virtual void S(int S, RY P) {
      if (S >= 0 && S < abu.Length) {
        abu[S] = P;
      }
    }
    internal virtual void S(int S, TY P) {
      if (S >= 0 && S < this.P.Length) {
        this.P[S] = P;
      }
    }
    internal virtual RY S(int S) {
      return abu[S];
    }
  }
  /// <summary>
  /// Label stack of a node: stack width and height, distance from the center used for leaf labels,
  /// an offset, and whether the stack is horizontal. The four-argument constructor sets horizontal
  /// to false.
  /// </summary>
  internal class KPS {
    private double width;
    private double height;
    private double distance;
    private double offset;
    private bool horizontal;
    internal KPS(double S, double P, double L, double T) : this(S, P, L, T, false) {}
    internal KPS(double S, double P, double L, double T, bool R) {
      width = S;
      height = P;
      distance = L;
      offset = T;
      horizontal = R;
    }
    internal virtual double R() {
      return distance;
    }
    internal virtual double L() {
      return offset;
    }
    internal virtual double P() {
      return width;
    }
    internal virtual void P(double S) {
      width = S;
    }
    internal virtual double S() {
      return height;
    }
    internal virtual void S(double S) {
      height = S;
    }
    internal virtual bool T() {
      return horizontal;
    }
  }
  internal class FPS: System.Collections.IComparer, TLE.GPE {
    private readonly APS layouter;
    internal FPS(APS S) {
     this.layouter = S;
    }
    /// <summary>
    /// Subtree sizes within 1000 of each other count as equal and fall back to M. Example: 5000
    /// against 5800 compares M, while 5000 against 6500 puts the first before the second.
    /// </summary>
    public virtual int Compare(object o1, object o2) {
      KSE first = ((ABE) o1).G;
      KSE second = ((ABE) o2).G;
      double firstSize = layouter.subtreeSizes.D(first);
      double secondSize = layouter.subtreeSizes.D(second);
      if (firstSize > secondSize + 1000d) {
        return 1;
      }
      if (firstSize + 1000d < secondSize) {
        return - 1;
      }
      return TLE.I(layouter.IPE(first).M, layouter.IPE(second).M);
    }
  }
  internal class VPS: System.Collections.IComparer {
    private readonly APS layouter;
    internal VPS(APS S) {
      this.layouter = S;
    }
    /// <summary>
    /// Ascending by total angle M only.
    /// </summary>
    public virtual int Compare(object o1, object o2) {
      KSE first = ((ABE) o1).G;
      KSE second = ((ABE) o2).G;
      return TLE.I(layouter.IPE(first).M, layouter.IPE(second).M);
    }
  }
}
}
