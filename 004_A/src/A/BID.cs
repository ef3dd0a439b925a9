/*
 * Routes orthogonal edge ends along shared lines. RG checks that the provider needed by mode MD is
 * registered, runs the wrapped core OQ, attaches an HUD record to every edge and marks fixed ends.
 * It then splits long edges at dummy nodes, decomposes the drawing into lines with CID, links
 * overlapping lines in a line graph and assigns each segment to a line. Node sides are taken from
 * a priority queue through RID; for each side a helper graph of free crossings and edges is built
 * and paired in CompactSide, which moves end segments. The field maps are shared by all steps, so
 * RG's call order matters, and G finally merges the split edges back.
 */
namespace A
{
  using System;
  using zaldaNia.jalsaTro.Algorithms;

  /// <summary> Layout stage that assigns orthogonal edge segments to shared lines and
  /// distributes the edges attached to each node side along these lines.</summary>
  internal class BID : EL
  {
    /// <summary>
    /// The three values match the cases RG dispatches on MD: 4 runs F for nodes from the FD
    /// provider, 2 runs M for edges from the CD provider, and any other value, such as 0, runs O
    /// for every node.
    /// </summary>
    public const sbyte bsv = 0;
    public const sbyte bsw = 4;
    public const sbyte bsx = 2;

    /// <summary>
    /// threshold that decides whether two coordinates are considered equal
    /// </summary>
    private const double Epsilon = 0.01;

    /// <summary> Marks a segment that is neither horizontal nor vertical.</summary>
    private const int NoSide = -9;

    private PBA graph;
    /// <summary>
    /// Maps each segment (FM) to the line it was assigned to; UpdateEndSegment and CopySegmentLines
    /// re-key entries when an edge's path changes, setting the stale segment's value to null.
    /// </summary>
    private FRR segmentLines;
    /// <summary>
    /// Maps on the helper graph used by CompactSide and RemoveChains: a marked edge is a chosen
    /// pairing of an edge node with a crossing node, and a marked node is already paired.
    /// </summary>
    private RH markedNodes;
    private FK markedEdges;
    /// <summary>
    /// Gives each helper-graph node its ZID: crossing nodes carry an NID and the entry's extent,
    /// edge nodes carry their AK and required extent.
    /// </summary>
    private RH nodeInfos;
    /// <summary>
    /// Created once per RG call; RouteSide fills it for one node side at a time, creating crossing
    /// nodes before edge nodes, and CompactSide depends on that order.
    /// </summary>
    private Graph helperGraph;
    /// <summary>
    /// Edges whose segments could not all be assigned to lines; J, M, RouteSide and
    /// RID.CollectFixed pass over them.
    /// </summary>
    private FK skippedEdges;
    private FK edgeInfos;
    private NK verticalLines;
    private NK horizontalLines;
    /// <summary>
    /// Per line, the UUD whose lists hold the nodes beside it; FindParallelLines and InsertGaps
    /// read their first items as IH, using bsk and bsm for lines where RA() holds and bso and bsq
    /// otherwise.
    /// </summary>
    private YK lineSides;
    /// <summary>
    /// Per node, the UUD whose lists hold the lines (AZR) at that node's sides; side code 1 uses
    /// bsk, 2 uses bsm, 8 uses bso and 4 uses bsq.
    /// </summary>
    private YK nodeSides;
    /// <summary>
    /// Per line, the NK of candidate lines that BuildLineGraph tests for overlap.
    /// </summary>
    private YK lineNeighbors;
    /// <summary>
    /// Links each line with its line-graph node in both directions; FindNextLine, FindAdjacentLines
    /// and CollectCrossings walk the neighbors of these nodes.
    /// </summary>
    private CRR lineNodes;
    private RH nodeLines;
    /// <summary>
    /// Per node, the RID that tracks which side is being processed; it exists only while F, M or O
    /// runs.
    /// </summary>
    private RH incidences;
    /// <summary>
    /// EID list kept sorted by ascending position and shared by CompactSide, RemoveActivations and
    /// RemoveChains for the side being compacted.
    /// </summary>
    private NK activations;
    /// <summary>
    /// Set by option "addS"; when true InsertGaps also adds evenly spaced free positions before and
    /// after the crossings, or along the whole line when it has none.
    /// </summary>
    internal bool JA;
    /// <summary>
    /// Set by option "TT"; when true F, M and O reset the side lines and route every node side a
    /// second time.
    /// </summary>
    internal bool MA;
    /// <summary>
    /// When true DecomposeLines and InsertGaps work with GD, YD and the origin CA instead of JD.
    /// </summary>
    internal bool FA;
    /// <summary>
    /// Grid origin: GetGridPositions uses its P for lines where RA() holds and its D otherwise.
    /// </summary>
    internal KM CA;
    /// <summary>
    /// DecomposeLines passes 5 * GD, and InsertGaps keeps GD clear of a crossing end when FA is
    /// set.
    /// </summary>
    internal int GD;
    /// <summary>
    /// Step between the positions returned by GetGridPositions.
    /// </summary>
    internal int YD;
    /// <summary>
    /// Spacing without FA: extra positions are placed 2 * JD apart and JD inside the line ends.
    /// </summary>
    internal double JD;

    /// <summary>
    /// Mode read by RG; see the constants above.
    /// </summary>
    internal sbyte MD;
    /// <summary>
    /// Key of the node data provider that F reads and RG requires when MD is 4.
    /// </summary>
    internal object FD;
    /// <summary>
    /// Key of the edge data provider that M reads and RG requires when MD is 2.
    /// </summary>
    internal object CD;

    /// <summary>
    /// Set up by P(PBA); XD collects the dummy nodes that G removes, and a dummy is added to it
    /// only when LD.L returns true.
    /// </summary>
    internal ENR LD;
    internal VK XD;

    /// <summary> Creates a new instance of <code>BID</code>. </summary>
    public BID()
    {
      // Default provider keys; they can be replaced before RG runs.
      FD = DQA.R;
      CD = DQA.Z;
    }

    public override void RG(PBA layoutGraph)
    {
      // The provider is checked before any work, so a missing registration fails with the key in
      // the message.
      if (MD == 2)
      {
        object key = CD;
        if (layoutGraph.BA(key) == null)
          throw new System.InvalidOperationException("No DataProvider " + key + " registered with graph!");
      }
      else if (MD == 4)
      {
        object key = FD;
        if (layoutGraph.BA(key) == null)
          throw new System.InvalidOperationException("No DataProvider " + key + " registered with graph!");
      }

      // The core runs first; everything below reads the graph as the core leaves it.
      QS core = OQ;
      if (core != null)
        core.RG(layoutGraph);

      // With DD zero nothing is routed and no state is created.
      if (layoutGraph.DD == 0)
        return;

      graph = layoutGraph;
      // edgeInfos must exist before AssignFixedEnds and P(PBA), which both read it and P also
      // extends it.
      edgeInfos = layoutGraph.AR();
      for (QK edges = layoutGraph.MD(); edges.S; edges.U())
      {
        edgeInfos.H(edges.NA, new HUD(edges.NA));
      }

      AssignFixedEnds();

      // The helper graph and its maps are created once here and reused for every node side.
      helperGraph = new Graph();
      nodeInfos = helperGraph.PR();
      markedNodes = helperGraph.PR();
      markedEdges = helperGraph.AR();
      segmentLines = new FRR();
      skippedEdges = layoutGraph.AR();
      // Long edges are split before DecomposeLines, so lines and segments are computed on the
      // split paths; G merges them back after routing.
      P(layoutGraph);

      // Order matters: DecomposeLines fills lineNeighbors and nodeSides, BuildLineGraph needs
      // lineNeighbors and fills lineNodes, and J needs both to find each segment's line.
      DecomposeLines();
      BuildLineGraph();
      J();

      switch (MD)
      {
        case 4:
          F();
          break;
        case 2:
          M();
          break;
        default:
          O();
          break;
      }

      // G runs after routing, since routing rewrites the paths of the dummy-split edges that it
      // merges.
      G();

      layoutGraph.RR(skippedEdges);
      layoutGraph.RR(edgeInfos);

      // clean up
      lineNodes = null;
      nodeSides = null;
      lineSides = null;
      lineNeighbors = null;
      nodeSides = null;
      horizontalLines = null;
      verticalLines = null;
      nodeLines = null;
    }

    public override bool NG(PBA layoutGraph)
    {
      QS core = OQ;
      // Without a core any graph is accepted; otherwise the core's answer decides.
      return core == null || core.NG(layoutGraph);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void D(sbyte mode)
    {
      // Values 2 and 4 make RG require a provider under CD or FD respectively.
      MD = mode;
    }

    /// <summary> Marks the free end of a straight edge whose other end is fixed.</summary>
    private void AssignFixedEnds()
    {
      // A source or target constraint whose T holds marks that end with info.R. When QZ(edge) is
      // empty and exactly one end is marked, the other end is flagged with info.D; for example a
      // fixed source with a free target calls info.D(false, true).
      for (QK edges = graph.MD(); edges.S; edges.U())
      {
        AK edge = edges.NA;
        HUD info = (HUD)edgeInfos.F(edge);
        UYA sourceConstraint = UYA.RA(graph, edge);
        UYA targetConstraint = UYA.ZA(graph, edge);
        if (sourceConstraint != null && sourceConstraint.T)
          info.R(true, true);
        if (targetConstraint != null && targetConstraint.T)
          info.R(false, true);

        if (graph.QZ(edge).Count == 0)
        {
          bool sourceFixed = info.Z(true);
          bool targetFixed = info.Z(false);
          if (sourceFixed && !targetFixed)
            info.D(false, true);
          else if (!sourceFixed && targetFixed)
            info.D(true, true);
        }
      }
    }

    /// <summary> Returns the side rotated by 90 degrees.</summary>
    internal virtual sbyte P(sbyte side)
    {
      // The mapping forms the cycle 1, 4, 2, 8, back to 1, so four rotations return the input; any
      // other value throws with the value as message.
      switch (side)
      {
        case 1:
          return 4;
        case 2:
          return 8;
        case 4:
          return 2;
        case 8:
          return 1;
        default:
          throw new System.ArgumentException(string.Empty + side);
      }
    }

    /// <summary> Builds the graph that connects crossing horizontal and vertical lines.</summary>
    private void BuildLineGraph()
    {
      Graph lineGraph = new Graph();
      if (nodeLines != null)
        lineGraph.DR(nodeLines);

      nodeLines = lineGraph.PR();
      lineNodes = new CRR();

      // Horizontal lines get nodes first, so in the vertical loop every horizontal neighbor
      // already has one; a line whose I() equals PA() has zero length and gets no node.
      for (ZM lines = horizontalLines.XA(); lines.S; lines.U())
      {
        GRR line = (GRR)lines.DA;
        if (line.I() == line.PA())
          continue;
        IH lineNode = lineGraph.JA();
        lineNodes.V(line, lineNode);
        nodeLines.H(lineNode, line);
      }

      for (ZM lines = verticalLines.XA(); lines.S; lines.U())
      {
        GRR line = (GRR)lines.DA;
        if (line.I() == line.PA())
          continue;
        IH lineNode = lineGraph.JA();
        lineNodes.V(line, lineNode);
        nodeLines.H(lineNode, line);

        // The rectangle spans from the line's car point to its D point; the two line nodes are
        // joined only when bounds.H accepts the neighbor's rectangle.
        ZF.RF bounds = new ZF.RF(line.car.P, line.car.D, line.D.P - line.car.P, line.D.D - line.car.D);

        for (ZM neighbors = ((NK)lineNeighbors.F(line)).XA(); neighbors.S; neighbors.U())
        {
          GRR neighbor = (GRR)neighbors.DA;
          if (neighbor.I() == neighbor.PA())
            continue;
          ZF.RF neighborBounds = new ZF.RF(neighbor.car.P, neighbor.car.D, neighbor.D.P - neighbor.car.P, neighbor.D.D - neighbor.car.D);
          // A neighbor without a node, being of zero length or a vertical line not reached yet,
          // gets no edge.
          IH neighborNode = (IH)lineNodes.F(neighbor);
          if (neighborNode == null)
            continue;
          if (bounds.H(neighborBounds))
            lineGraph.MA(lineNode, neighborNode);
        }
      }
    }

    /// <summary> Decomposes the drawing into horizontal and vertical lines.</summary>
    private void DecomposeLines()
    {
      CID decomposition = new CID(graph, new GK());
      // With FA the decomposition gets 5 * GD and 0.5, otherwise JD; the other settings are the
      // same, and the five results are read only after OA() has run.
      if (FA)
      {
        decomposition.D((double)(5 * GD));
        decomposition.P(0.5);
      }
      else
      {
        decomposition.P(JD);
      }

      decomposition.D(true);
      decomposition.P((sbyte)8);
      decomposition.OA();

      verticalLines = decomposition.EA();
      horizontalLines = decomposition.VA();
      lineSides = decomposition.GA();
      nodeSides = decomposition.QA();
      lineNeighbors = decomposition.BA();
    }

    /// <summary> Parses an option given by name and value.</summary>
    internal virtual bool P(string key, object value)
    {
      // Only the keys "TT" and "addS" with a bool value are accepted; any other key or value type
      // leaves the fields unchanged and returns false.
      bool success = false;
      if (key.Equals("TT"))
      {
        if (value is bool)
        {
          MA = BVR.V((IConvertible)value);
          success = true;
        }
      }
      else if (key.Equals("addS"))
      {
        if (value is bool)
        {
          JA = BVR.V((IConvertible)value);
          success = true;
        }
      }
      return success;
    }

    /// <summary> Assigns the segments of all edges to lines.</summary>
    internal virtual void J()
    {
      // Each edge not in skippedEdges gets its segments assigned; AssignSegments adds the failures
      // to skippedEdges.
      for (QK edges = graph.MD(); edges.S; edges.U())
      {
        AK edge = edges.NA;
        if (!skippedEdges.L(edge))
          AssignSegments(edge);
      }
    }

    /// <summary> Assigns each segment of the edge to the line it lies on.</summary>
    private void AssignSegments(AK edge)
    {
      // The first segment is matched to a line at the source node's side, each later one to a
      // line-graph neighbor of the previous segment's line; the edge goes to skippedEdges as soon
      // as one segment finds no line, and the earlier segments stay recorded.
      IH source = edge.S;

      HUD info = (HUD)edgeInfos.F(edge);
      if (info == null)
      {
        info = new HUD(edge);
        edgeInfos.H(edge, info);
      }

      RM segments = graph.YZ(edge).T();
      FM first = segments.W;
      KM start = first.I;
      KM end = first.PA;
      // When both ends of the first segment pass NZ(source).EA the edge is skipped without a line.
      if (graph.NZ(source).EA(start) && graph.NZ(source).EA(end))
      {
        skippedEdges.W(edge, true);
        return;
      }

      AZR current = FindFirstLine(edge, start, end, source);
      if (current == null)
      {
        skippedEdges.W(edge, true);
        return;
      }
      // On a line where RA() holds the entry stores start.P and the D range of the segment;
      // otherwise start.D and the P range.
      if (current.RA())
        current.P(edge, start.P, start.D, end.D);
      else
        current.P(edge, start.D, start.P, end.P);
      segmentLines.V(first, current);
      info.P(first);
      segments.U();

      while (segments.S)
      {
        FM segment = segments.W;
        start = segment.I;
        end = segment.PA;
        AZR next = FindNextLine(edge, start, end, current);
        if (next == null)
        {
          skippedEdges.W(edge, true);
          return;
        }
        if (next.RA())
          next.P(edge, start.P, start.D, end.D);
        else
          next.P(edge, start.D, start.P, end.P);
        segmentLines.V(segment, next);
        info.P(segment);
        current = next;
        segments.U();
      }
    }

    /// <summary> Finds the line at the node side that contains the first segment.</summary>
    private AZR FindFirstLine(AK edge, KM start, KM end, IH node)
    {
      // The array turns the index from GetSideIndex into a side code: 0 gives 1, 1 gives 2, 2
      // gives 8, 3 gives 4. A first segment with equal P selects bsk or bsm and is matched by
      // start.P; one with equal D selects bsq or bso, matched by start.D.
      sbyte[] sides = new sbyte[] { 1, 2, 8, 4 };
      AZR result = null;
      UUD sideInfo = (UUD)nodeSides.F(node);
      int sideIndex = GetSideIndex(node, start, end);

      if (sideIndex == NoSide)
        return null;

      NK candidates = null;
      double coordinate = 0.0;
      switch (sides[sideIndex])
      {
        case 1:
          candidates = sideInfo.bsk;
          coordinate = start.P;
          break;
        case 2:
          candidates = sideInfo.bsm;
          coordinate = start.P;
          break;
        case 4:
          candidates = sideInfo.bsq;
          coordinate = start.D;
          break;
        case 8:
          candidates = sideInfo.bso;
          coordinate = start.D;
          break;
      }

      // The first candidate whose half-open range from I() up to PA() holds the coordinate wins: a
      // coordinate of 20 misses a line spanning 10 to 20 but hits one spanning 20 to 30. With
      // none, null makes the caller skip the edge.
      bool found = false;
      for (ZM it = candidates.XA(); it.S && !found; it.U())
      {
        AZR line = (AZR)it.DA;
        if (coordinate >= line.I() && coordinate < line.PA())
        {
          found = true;
          result = line;
        }
      }

      return result;
    }

    /// <summary> Finds the line crossing the previous line that contains the segment.</summary>
    private AZR FindNextLine(AK edge, KM start, KM end, AZR previous)
    {
      // The next line crosses the previous one, so the coordinate along the previous line is used:
      // start.D when previous.RA() holds, else start.P; the first neighbor whose half-open range
      // contains it is returned, or null.
      AZR result = null;
      IH lineNode = (IH)lineNodes.F(previous);
      double coordinate = previous.RA() ? start.D : start.P;

      bool found = false;
      for (QK it = lineNode.CA(); it.S && !found; it.U())
      {
        AZR neighbor = (AZR)nodeLines.F(it.NA.I(lineNode));
        if (coordinate >= neighbor.I() && coordinate < neighbor.PA())
        {
          found = true;
          result = neighbor;
        }
      }

      return result;
    }

    private int GetSideIndex(IH node, KM start, KM end)
    {
      // Example: P equal within Epsilon, PZ 0 and RZ 40 give a center of 20, so an end at D 5
      // yields 0 and one at D 25 yields 1. Equal D compares end.P with IR + DZ / 2 for 2 or 3.
      if (System.Math.Abs(start.P - end.P) < Epsilon)
      {
        double center = graph.PZ(node) + graph.RZ(node) / 2.0;
        return end.D <= center ? 0 : 1;
      }
      else if (System.Math.Abs(start.D - end.D) < Epsilon)
      {
        double center = graph.IR(node) + graph.DZ(node) / 2.0;
        return end.P <= center ? 2 : 3;
      }
      else
        return NoSide;
    }

    /// <summary> Processes all node sides, starting with the ones having the most edges.</summary>
    internal virtual void O()
    {
      // Every node gets a RID, but only nodes whose first side holds edges are queued, with the
      // negated count as priority; ProcessQueue routes one side per visit and requeues the node
      // for its next side.
      VGR queue = new VGR(graph);
      incidences = graph.PR();
      for (UK nodes = graph.JD(); nodes.S; nodes.U())
      {
        IH node = nodes.BA;
        RID incidence = new RID(this, node, null);
        incidences.H(node, incidence);
        int count = incidence.V().Count;
        if (count > 0)
          queue.F(node, -count);
      }

      ProcessQueue(queue);

      // Second pass: ResetSides rewinds each node's RID and requeues it, so every side is routed
      // again on the lines left by the first pass.
      if (MA)
      {
        for (UK nodes = graph.JD(); nodes.S; nodes.U())
        {
          ResetSides(queue, nodes.BA);
        }
        ProcessQueue(queue);
      }

      graph.DR(incidences);
      queue.S();
    }

    /// <summary> Splits edges with many bends by inserting a dummy node.</summary>
    internal virtual void P(PBA layoutGraph)
    {
      LD = new NVR();
      XD = new ZHA();
      for (QK edges = layoutGraph.MD(); edges.S; edges.U())
      {
        AK edge = edges.NA;
        if (!edge.PA)
          continue;

        NK points = layoutGraph.JZ(edge);
        if (points.Count < 5)
          continue;

        NK firstPoints = new NK();
        firstPoints.L(points.PA());
        firstPoints.L(points.PA());
        firstPoints.L(points.I);
        IH dummy = layoutGraph.JA();
        layoutGraph.EZ(dummy, 1.0, 1.0);
        layoutGraph.VZ(dummy, (KM)points.I);
        AK firstEdge = layoutGraph.MA(edge.S, dummy);
        HUD info = new HUD(firstEdge);
        if (((HUD)edgeInfos.F(edge)).Z(true))
          info.R(true, true);
        if (((HUD)edgeInfos.F(edge)).Z(false))
          info.R(false, true);

        edgeInfos.H(firstEdge, info);
        layoutGraph.MZ(firstEdge, firstPoints);
        layoutGraph.TA(edge, dummy, edge.U);
        layoutGraph.MZ(edge, points);
        // Only dummies that LD.L accepts are stored in XD, and only those are undone by G.
        if (LD.L(dummy))
          XD.L(dummy);
      }
    }

    /// <summary> Removes the dummy nodes and restores the split edges.</summary>
    internal virtual void G()
    {
      // For each stored dummy, the first edge's points (after ZA) are followed by the original
      // edge's points; the first edge and the dummy are removed and the original edge, reconnected
      // to the first edge's source, gets the merged list. LD and XD are then cleared.
      BL dummies = XD.TA();
      while (dummies.J)
      {
        IH dummy = (IH)dummies.M();
        AK originalEdge = dummy.YA;
        AK firstEdge = dummy.JA;
        NK originalPoints = graph.JZ(originalEdge);
        NK points = graph.JZ(firstEdge);
        points.ZA();
        points.PD(originalPoints);
        graph.CA(firstEdge);
        graph.TA(originalEdge, firstEdge.S, originalEdge.U);
        graph.FA(dummy);
        graph.MZ(originalEdge, points);
      }
      LD = null;
      XD = null;
    }

    /// <summary> Processes the sides of the nodes accepted by the node data provider.</summary>
    internal virtual void F()
    {
      // Works like O, but only nodes accepted by the FD provider get a RID and take part in either
      // pass.
      VGR queue = new VGR(graph);
      incidences = graph.PR();
      YK includedNodes = graph.BA(FD);
      for (UK nodes = graph.JD(); nodes.S; nodes.U())
      {
        IH node = nodes.BA;
        if (!includedNodes.L(node))
          continue;
        RID incidence = new RID(this, node, null);
        incidences.H(node, incidence);
        int count = incidence.V().Count;
        if (count > 0)
          queue.F(node, -count);
      }

      ProcessQueue(queue);

      if (MA)
      {
        for (UK nodes = graph.JD(); nodes.S; nodes.U())
        {
          IH node = nodes.BA;
          if (!includedNodes.L(node))
            continue;
          ResetSides(queue, node);
        }
        ProcessQueue(queue);
      }

      graph.DR(incidences);
      queue.S();
    }

    /// <summary> Processes the sides of the nodes attached to edges accepted by the edge data provider.</summary>
    internal virtual void M()
    {
      // Each node with at least one non-skipped edge accepted by the CD provider is collected
      // once, the map and the break preventing duplicates. Their RIDs keep only sides holding such
      // an edge, so only those sides are routed.
      AW startNodes = new AW();
      YK fixedEdges = graph.BA(CD);
      RH collected = graph.PR();
      for (UK nodes = graph.JD(); nodes.S; nodes.U())
      {
        IH node = nodes.BA;
        for (QK edges = node.CA(); edges.S; edges.U())
        {
          AK edge = edges.NA;
          if (skippedEdges.L(edge))
            continue;
          if (!fixedEdges.L(edge))
            continue;
          if (collected.L(node))
            continue;
          startNodes.L(node);
          collected.W(node, true);
          break;
        }
      }
      graph.DR(collected);

      VGR queue = new VGR(graph);
      incidences = graph.PR();
      for (UK nodes = startNodes.WD(); nodes.S; nodes.U())
      {
        IH node = nodes.BA;
        RID incidence = new RID(this, node, fixedEdges);
        incidences.H(node, incidence);
        int count = incidence.V().Count;
        if (count > 0)
          queue.F(node, -count);
      }

      ProcessQueue(queue);

      if (MA)
      {
        for (UK nodes = startNodes.WD(); nodes.S; nodes.U())
        {
          ResetSides(queue, nodes.BA);
        }
        ProcessQueue(queue);
      }

      graph.DR(incidences);
      queue.S();
    }

    private void ProcessQueue(VGR queue)
    {
      // Takes the top node, routes its current side and advances the RID. RID.Order sorts sides by
      // non-increasing edge count, so once the next side is empty all later ones are too and the
      // node leaves the queue; otherwise its priority becomes the next side's negated count.
      while (!queue.J)
      {
        IH node = queue.L;
        RID incidence = (RID)incidences.F(node);
        RouteSide(node, incidence.V());
        helperGraph.ZD();
        int count;
        if (incidence.Z() && (count = incidence.V().Count) > 0)
          queue.PA(node, -count);
        else
          queue.T();
      }
    }

    private void ResetSides(VGR queue, IH node)
    {
      // Lines in bsk and bso get D(false), lines in bsm and bsq get D(true); the RID is rewound to
      // its first side and the node is requeued if that side has edges.
      UUD sides = (UUD)nodeSides.F(node);
      for (ZM it = sides.bsk.XA(); it.S; it.U())
        ((AZR)it.DA).D(false);
      for (ZM it = sides.bsm.XA(); it.S; it.U())
        ((AZR)it.DA).D(true);
      for (ZM it = sides.bso.XA(); it.S; it.U())
        ((AZR)it.DA).D(false);
      for (ZM it = sides.bsq.XA(); it.S; it.U())
        ((AZR)it.DA).D(true);

      RID incidence = (RID)incidences.F(node);
      incidence.O();
      int count = incidence.V().Count;
      if (count > 0)
        queue.F(node, -count);
    }

    /// <summary> Distributes the given edges of one node side along the lines of that side.</summary>
    private void RouteSide(IH node, GK edges)
    {
      // Fewer than two edges leave nothing to distribute.
      if (edges.Count < 2)
        return;

      // Edges are sorted with AID before edge nodes are created, so the edge-node chain follows
      // that order.
      AID edgeOrder = new AID(graph, node);
      edges.IA(edgeOrder);

      RID incidence = (RID)incidences.F(node);
      sbyte[] sides = new sbyte[] { 1, 2, 8, 4 };
      UUD sideInfo = (UUD)nodeSides.F(node);
      NK lines = null;
      bool ascending = false;
      // The side code picks the line list and direction: 1 uses bsk descending, 2 bsm ascending, 4
      // bsq ascending, 8 bso descending; the direction is passed to every later step.
      switch (sides[incidence.R()])
      {
        case 1:
          lines = sideInfo.bsk;
          ascending = false;
          break;
        case 2:
          lines = sideInfo.bsm;
          ascending = true;
          break;
        case 4:
          lines = sideInfo.bsq;
          ascending = true;
          break;
        case 8:
          lines = sideInfo.bso;
          ascending = false;
          break;
      }
      lines.IA(new LRR(graph.AZ(node)));
      PrepareLines(lines, ascending);

      // One crossing node per entry, with btm true, an NID of line and entry position, and the
      // entry's extent D as bts; successor links chain the crossing nodes in line order for VID.
      ZID previous = null;
      for (ZM it = lines.XA(); it.S; it.U())
      {
        AZR line = (AZR)it.DA;
        NK entries = line.R(ascending);
        if (entries == null)
          continue;

        for (ZM entryIt = entries.XA(); entryIt.S; entryIt.U())
        {
          AZR.PZR entry = (AZR.PZR)entryIt.DA;
          IH crossingNode = helperGraph.JA();
          entry.R = crossingNode;
          if (previous != null)
            previous.P((object)crossingNode);

          ZID crossingInfo = new ZID();
          crossingInfo.btm = true;
          crossingInfo.D(new NID(line, entry.P));
          crossingInfo.P(entry.D);
          nodeInfos.H(crossingNode, crossingInfo);
          previous = crossingInfo;
        }
      }

      // previous is reset so edge nodes form their own chain, separate from the crossing chain.
      previous = null;
      for (QK it = edges.LD(); it.S; it.U())
      {
        AK edge = it.NA;
        bool atSource = edge.S == node;
        HUD edgeInfo = (HUD)edgeInfos.F(edge);
        // Edges flagged by Z or O at this end, marked by R, or skipped keep their route and get no
        // node.
        if (edgeInfo.Z(atSource) || edgeInfo.O(atSource) || edgeInfo.R() || skippedEdges.L(edge))
          continue;

        IH edgeNode = helperGraph.JA();
        edgeInfo.P(edgeNode);
        if (previous != null)
          previous.P((object)edgeNode);

        ZID edgeNodeInfo = new ZID();
        previous = edgeNodeInfo;
        edgeNodeInfo.btm = false;
        edgeNodeInfo.D((object)edge);
        nodeInfos.H(edgeNode, edgeNodeInfo);

        // The end segment at this node: the first when the node is the source, else the last.
        ZM segments = edgeInfo.Z();
        if (atSource)
          segments.PA();
        else
          segments.AA();
        FM segment = (FM)segments.DA;
        AZR line = (AZR)segmentLines.F(segment);
        double linePosition = ascending ? line.AA() : line.DA();

        // The extent is the segment's span with the node-side bound replaced by the line's AA or
        // DA. Example: RA true, ascending, segment D from 30 to 50, AA 20: low 20, high 50, bts
        // 30. When segments.RA is 1, line.W() is used instead.
        double low, high, crossPosition;
        if (line.RA())
        {
          low = System.Math.Min(segment.I.D, segment.PA.D);
          high = System.Math.Max(segment.I.D, segment.PA.D);
          crossPosition = segment.I.P;
        }
        else
        {
          low = System.Math.Min(segment.I.P, segment.PA.P);
          high = System.Math.Max(segment.I.P, segment.PA.P);
          crossPosition = segment.I.D;
        }
        if (ascending)
          low = linePosition;
        else
          high = linePosition;

        if (segments.RA == 1)
          edgeNodeInfo.bts = line.W();
        else
          edgeNodeInfo.bts = high - low;

        ConnectToLine(edgeNode, line, edgeNodeInfo.bts, ascending, crossPosition);
      }

      // Edge nodes then link to entries on other lines of the side: an edge with two points to
      // lines at the same position between the same nodes, any other edge to lines crossing its
      // second segment's line.
      for (UK nodes = helperGraph.JD(); nodes.S; nodes.U())
      {
        IH current = nodes.BA;
        ZID currentInfo = (ZID)nodeInfos.F(current);
        if (currentInfo.btm)
          continue;

        AK edge = (AK)currentInfo.V();
        NK adjacent;
        if (graph.JZ(edge).Count != 2)
          adjacent = FindAdjacentLines(node, edge, lines);
        else
          adjacent = FindParallelLines(node, edge, lines);

        for (ZM it = adjacent.XA(); it.S; it.U())
        {
          ConnectToCrossings(current, (AZR)it.DA, currentInfo.bts, ascending);
        }
      }

      // CompactSide runs unless helperGraph.RD holds.
      if (!helperGraph.RD)
        CompactSide(node, edges, ascending);
    }

    /// <summary> Matches the edges of a node side with free crossings and moves their end segments there.</summary>
    private void CompactSide(IH node, GK edges, bool ascending)
    {
      // Three passes over helper nodes. Edge extents are first recorded as uses; crossing nodes
      // then add heights, and crossings with an edge neighbor of degree one are paired at once.
      // Next, edge nodes are paired in order with crossings that CanPlace and the VID checker
      // accept. Last, each paired crossing moves its edge's end segment to the crossing's line and
      // position.
      activations = new NK();
      UK nodes = helperGraph.JD();
      ZID firstInfo = (ZID)nodeInfos.F(nodes.BA);
      // Returns when the first node is not a crossing; that crossing's position becomes the
      // starting bound.
      if (!firstInfo.btm)
        return;
      double limit = ((NID)firstInfo.V()).D;

      // Steps past the leading run of crossing nodes, which RouteSide created before the edge
      // nodes.
      while (nodes.S && ((ZID)nodeInfos.F(nodes.DA)).btm)
        nodes.U();

      for (; nodes.S; nodes.U())
      {
        ZID info = (ZID)nodeInfos.F(nodes.BA);
        D(activations, info.R());
      }

      // Back at the first node: each crossing raises the height of every activation at or below
      // its extent, until the first edge node ends the pass.
      nodes.PA();
      bool done = false;
      while (nodes.S && !done)
      {
        IH current = nodes.BA;
        ZID info = (ZID)nodeInfos.F(current);
        if (!info.btm)
        {
          done = true;
          continue;
        }

        R(activations, info.R());
        bool removed = false;
        for (QK it = current.CA(); it.S && !removed; it.U())
        {
          AK edge = it.NA;
          IH other = edge.I(current);
          // An edge node with OA 1 has this crossing as its only option and is paired with it at
          // once; the crossing's other helper edges are then deleted.
          if (other.OA == 1)
          {
            ZID otherInfo = (ZID)nodeInfos.F(other);
            RemoveActivations(activations, info.R(), otherInfo.R());
            markedEdges.W(edge, true);
            markedNodes.W(other, true);
            removed = true;
          }
        }

        if (removed)
        {
          for (QK it = current.CA(); it.S; it.U())
          {
            if (!markedEdges.L(it.NA))
              helperGraph.CA(it.NA);
          }
          markedNodes.W(current, true);
        }
        nodes.U();
      }

      // bound is the largest crossing position already taken; the scan over sorted crossings stops
      // at the first one at or past bound once a candidate exists.
      double bound = limit;
      AW chain = new AW();
      for (; nodes.S; nodes.U())
      {
        IH current = nodes.BA;
        ZID info = (ZID)nodeInfos.F(current);
        IH other;
        ZID otherInfo;
        if (markedNodes.L(current))
        {
          other = current.CA().NA.I(current);
          otherInfo = (ZID)nodeInfos.F(other);
          bound = System.Math.Max(bound, ((NID)otherInfo.V()).D);
          continue;
        }

        GK candidates = new GK();
        GK sorted = new GK(current.CA());
        sorted.IA(new URR(current, nodeInfos));
        bool accepted = false;
        bool stop = false;
        VID checker = new VID(this);
        checker.P(current);
        for (QK it = sorted.LD(); it.S && !stop; it.U())
        {
          AK edge = it.NA;
          other = edge.I(current);
          otherInfo = (ZID)nodeInfos.F(other);
          double position = ((NID)otherInfo.V()).D;
          if (!markedNodes.L(current) && CanPlace(activations, otherInfo.R(), info.R()))
            candidates.L(edge);
          stop = position >= bound && !candidates.U;
        }

        AK chosen = null;
        other = null;
        otherInfo = null;
        // Candidates are taken with ZA until checker.D accepts one; each crossing tried raises
        // bound.
        while (!candidates.U && !accepted)
        {
          chosen = (AK)candidates.ZA();
          other = chosen.I(current);
          accepted = checker.D(other);
          otherInfo = (ZID)nodeInfos.F(other);
          bound = System.Math.Max(bound, ((NID)otherInfo.V()).D);
        }
        // An edge node without candidates ends the pass, and the remaining edge nodes stay
        // unpaired.
        if (chosen == null)
          break;

        RemoveActivations(activations, otherInfo.R(), info.R());
        markedEdges.W(chosen, true);
        markedNodes.W(current, true);
        markedNodes.W(other, true);
        // The chosen crossing loses its other helper edges; a neighbor left with a single edge is
        // forced and handled by RemoveChains.
        for (QK it = other.CA(); it.S; it.U())
        {
          AK edge = it.NA;
          if (edge == chosen)
            continue;
          IH neighbor = edge.I(other);
          helperGraph.CA(edge);
          if (!markedNodes.L(neighbor) && neighbor.OA == 1)
          {
            chain.L(neighbor);
            RemoveChains(chain);
          }
        }
      }

      // For each crossing with a marked edge, the edge's end segment is moved to this crossing's
      // line and position.
      for (nodes.PA(); nodes.S; nodes.U())
      {
        IH current = nodes.BA;
        ZID info = (ZID)nodeInfos.F(current);
        if (!info.btm)
          continue;

        NID crossing = (NID)info.V();
        AZR line = crossing.P;
        double position = crossing.D;
        AK kept = null;
        for (QK it = current.CA(); it.S && kept == null; it.U())
        {
          if (markedEdges.L(it.NA))
            kept = it.NA;
        }
        if (kept == null)
          continue;

        IH other = kept.I(current);
        ZID otherInfo = (ZID)nodeInfos.F(other);
        AK edge = (AK)otherInfo.V();
        HUD edgeInfo = (HUD)edgeInfos.F(edge);
        ZM segments = edgeInfo.Z();
        bool atSource = node == edge.S;
        if (atSource)
          segments.PA();
        else
          segments.AA();

        AZR segmentLine = (AZR)segmentLines.F(segments.DA);
        AZR.IRR entry = segmentLine.P(edge, ascending);
        // On a different line the entry moves from the old line to the new one at the crossing
        // position; on the same line with another position it shifts in place. UpdateEndSegment
        // then rewrites the path.
        if (line != segmentLine && entry != null)
        {
          segmentLine.D(entry);
          line.P(edge, position, entry.R, entry.Z);
          UpdateEndSegment(edge, atSource, position, line);
        }
        else if (entry != null && position != entry.D)
        {
          line.P(entry, position);
          UpdateEndSegment(edge, atSource, position, null);
        }

        // A one-segment edge is finished here and marked with R(true), which makes RouteSide pass
        // over it in the second pass.
        if (segments.RA == 1)
        {
          edgeInfo.R(true);
          continue;
        }

        // UpdateEndSegment changed the path, so the stored segments are re-keyed to fresh ones
        // before the second segment's entry is updated to that segment's new ends.
        CopySegmentLines(edge);
        segments = edgeInfo.Z();
        if (atSource)
        {
          segments.PA();
          segments.U();
        }
        else
        {
          segments.AA();
          segments.I();
        }
        FM segment = (FM)segments.DA;
        AZR secondLine = (AZR)segmentLines.F(segment);
        AZR.IRR secondEntry = secondLine.P(edge);
        secondLine.P(secondEntry, segment.I, segment.PA);
      }
    }

    /// <summary> Transfers the line assignment from the stored segments to the current segments of the edge.</summary>
    private void CopySegmentLines(AK edge)
    {
      // Pairs stored and fresh segments in order; each line moves to the fresh segment and the old
      // key is set to null. Only points moved, so both sequences have the same length.
      HUD info = (HUD)edgeInfos.F(edge);
      RM newSegments = graph.YZ(edge).T();
      ZM oldSegments = info.Z();

      NK updated = new NK();
      while (oldSegments.S)
      {
        FM oldSegment = (FM)oldSegments.DA;
        FM newSegment = (FM)newSegments.DA;
        AZR line = (AZR)segmentLines.F(oldSegment);
        segmentLines.V(oldSegment, null);
        segmentLines.V(newSegment, line);
        updated.L(newSegment);
        oldSegments.U();
        newSegments.U();
      }
      info.P(updated);
    }

    /// <summary> Moves the end segment at the given edge end to the given position.</summary>
    private void UpdateEndSegment(AK edge, bool atSource, double position, AZR newLine)
    {
      // The end point and its neighbor (the nearest bend, or the other end when there are none)
      // both move to position along one axis and keep the other coordinate. Example: at the source
      // of an edge on a line where RA holds, (20, 10) and the first bend (20, 50) with position 35
      // become (35, 10) and (35, 50).
      HUD info = (HUD)edgeInfos.F(edge);
      ZM segments = info.Z();
      if (atSource)
        segments.PA();
      else
        segments.AA();

      FM segment = (FM)segments.DA;
      AZR line = (AZR)segmentLines.F(segment);
      KBA path = graph.TR(edge);
      KM start = null, end = null;
      if (atSource)
      {
        if (line.RA())
        {
          start = new KM(position, graph.HZ(edge).D);
          graph.SZ(edge, start);
          if (path.Z() > 0)
          {
            end = new KM(position, path.V(0).D);
            path.O(0, end.P, end.D);
          }
          else
          {
            end = new KM(position, graph.WZ(edge).D);
            graph.UZ(edge, end);
          }
        }
        else
        {
          start = new KM(graph.HZ(edge).P, position);
          graph.SZ(edge, start);
          if (path.Z() > 0)
          {
            end = new KM(path.V(0).P, position);
            path.O(0, end.P, end.D);
          }
          else
          {
            end = new KM(graph.WZ(edge).P, position);
            graph.UZ(edge, end);
          }
        }
      }
      else
      {
        if (line.RA())
        {
          start = new KM(position, graph.WZ(edge).D);
          graph.UZ(edge, start);
          if (path.Z() > 0)
          {
            end = new KM(position, path.V(path.Z() - 1).D);
            path.O(path.Z() - 1, end.P, end.D);
          }
          else
          {
            end = new KM(position, graph.HZ(edge).D);
            graph.SZ(edge, end);
          }
        }
        else
        {
          start = new KM(graph.WZ(edge).P, position);
          graph.UZ(edge, start);
          if (path.Z() > 0)
          {
            end = new KM(path.V(path.Z() - 1).P, position);
            path.O(path.Z() - 1, end.P, end.D);
          }
          else
          {
            end = new KM(graph.HZ(edge).P, position);
            graph.SZ(edge, end);
          }
        }
      }

      // The new segment replaces the old one in segmentLines and in the HUD, keeping the old line
      // unless newLine is given.
      FM updated = new FM(start, end);
      segmentLines.V(segment, null);
      segmentLines.V(updated, newLine != null ? newLine : line);
      info.P(atSource, updated);
    }

    /// <summary> Returns the lines at the same position that lie between the same nodes as
    /// the line of the first segment of the edge.</summary>
    private NK FindParallelLines(IH node, AK edge, NK lines)
    {
      // A line qualifies when it is not the edge's own line, has exactly the same W() and has the
      // same first nodes on both sides in lineSides; an empty side list gives no result.
      NK result = new NK();
      HUD info = (HUD)edgeInfos.F(edge);
      ZM segments = info.Z();
      segments.PA();
      GRR firstLine = (GRR)segmentLines.F(segments.DA);
      double position = firstLine.W();
      UUD firstInfo = (UUD)lineSides.F(firstLine);
      NK beforeList = firstLine.RA() ? firstInfo.bsk : firstInfo.bso;
      NK afterList = firstLine.RA() ? firstInfo.bsm : firstInfo.bsq;
      if (beforeList.U || afterList.U)
        return result;

      IH before = (IH)beforeList.I;
      IH after = (IH)afterList.I;
      for (ZM it = lines.XA(); it.S; it.U())
      {
        GRR line = (GRR)it.DA;
        if (line == firstLine)
          continue;
        if (line.W() != position)
          continue;

        UUD lineInfo = (UUD)lineSides.F(line);
        IH lineBefore, lineAfter;
        if (firstLine.RA())
        {
          lineBefore = (IH)lineInfo.bsk.I;
          lineAfter = (IH)lineInfo.bsm.I;
        }
        else
        {
          lineBefore = (IH)lineInfo.bso.I;
          lineAfter = (IH)lineInfo.bsq.I;
        }
        if (before == lineBefore && after == lineAfter)
          result.L(line);
      }

      return result;
    }

    /// <summary> Returns the lines that cross the line of the second segment at the given node end.</summary>
    private NK FindAdjacentLines(IH node, AK edge, NK lines)
    {
      // The second segment follows the first at the source or precedes the last at the target.
      // Side lines other than the first segment's line qualify when their line-graph node
      // neighbors the second line's node; a line is added once for each such neighbor.
      NK result = new NK();
      HUD info = (HUD)edgeInfos.F(edge);
      ZM segments = info.Z();
      GRR firstLine;
      FM second;
      if (node == edge.S)
      {
        segments.PA();
        firstLine = (GRR)segmentLines.F(segments.DA);
        segments.U();
        second = (FM)segments.DA;
      }
      else
      {
        segments.AA();
        firstLine = (GRR)segmentLines.F(segments.DA);
        segments.I();
        second = (FM)segments.DA;
      }

      GRR secondLine = (GRR)segmentLines.F(second);
      IH secondNode = (IH)lineNodes.F(secondLine);
      for (ZM it = lines.XA(); it.S; it.U())
      {
        GRR line = (GRR)it.DA;
        if (line == firstLine)
          continue;

        IH lineNode = (IH)lineNodes.F(line);
        for (UK neighbors = lineNode.TA(); neighbors.S; neighbors.U())
        {
          if (neighbors.BA == secondNode)
            result.L(line);
        }
      }

      return result;
    }

    private void PrepareLines(NK lines, bool forward)
    {
      if (lines.U)
        return;

      // Gaps are inserted first, then the crossing entries of neighbor lines are collected.
      for (ZM it = lines.XA(); it.S; it.U())
      {
        AZR line = (AZR)it.DA;
        InsertGaps(line, forward);
        CollectCrossings(line);
      }
    }

    /// <summary> Registers the segments of all crossing lines that intersect the given line.</summary>
    private void CollectCrossings(AZR line)
    {
      // After line.P(), each neighbor entry is added when its span from R to Z overlaps the open
      // interval from I() to PA(); an entry touching only an end is left out.
      line.P();

      IH lineNode = (IH)lineNodes.F(line);
      for (UK neighbors = lineNode.TA(); neighbors.S; neighbors.U())
      {
        AZR neighbor = (AZR)nodeLines.F(neighbors.BA);
        if (neighbor == null)
          continue;

        ZM it = neighbor.V();
        if (it == null)
          continue;

        for (; it.S; it.U())
        {
          AZR.IRR entry = (AZR.IRR)it.DA;
          if (entry.Z <= line.I())
            continue;
          if (entry.R >= line.PA())
            continue;
          line.P(entry);
        }
      }
    }

    /// <summary> Inserts free positions on the line between and around the crossing segments.</summary>
    private void InsertGaps(AZR line, bool forward)
    {
      // The first node on one side of the line, picked by RA() and forward, decides which crossing
      // edges block; without such a node the line gets no gaps.
      UUD info = (UUD)lineSides.F(line);
      NK sideNodes;
      if (line.RA())
        sideNodes = forward ? info.bsk : info.bsm;
      else
        sideNodes = forward ? info.bso : info.bsq;

      IH sideNode = null;
      if (!sideNodes.U)
        sideNode = (IH)sideNodes.I;
      else
        return;

      // Crossings are grouped by D in the order V() returns them: a crossing with D above the
      // current group's position starts a new group.
      ZM crossings = line.V();
      if (crossings != null && crossings.RA > 0)
      {
        line.Z();
        line.V(true);
        double position = ((AZR.IRR)crossings.DA).D;

        // Extra positions before the first crossing, 2 * JD apart counting back from it. Example:
        // JD 5, I() 0, no bounds: start is 5, and a first crossing at 40 gives floor(35 / 10) = 3
        // positions at 30, 20 and 10.
        if (JA)
        {
          if (FA)
          {
            NK gridPositions = GetGridPositions(line.I(), position - 1.0, line.RA());
            if (gridPositions != null)
            {
              for (ZM it = gridPositions.XA(); it.S; it.U())
              {
                line.P(BVR.Q((IConvertible)it.DA), line.W(), forward);
              }
            }
          }
          else
          {
            double lowerBound = line.I() - JD;
            double limit = lowerBound - 1.0;
            for (ZM it = line.cav.XA(); it.S; it.U())
            {
              // A non-NaN bound from a cav line lifts limit to at least lowerBound; start then
              // keeps 2 * JD clear of it.
              double bound = ((AZR)it.DA).R();
              if (!double.IsNaN(bound))
                limit = System.Math.Max(lowerBound, bound);
            }
            double start = limit > lowerBound ? limit + 2.0 * JD : line.I() + JD;
            int gaps = BVR.P(System.Math.Floor((position - start) / (2.0 * JD)));
            for (int i = 1; i <= gaps; i++)
            {
              line.P(position - i * 2 * JD, line.W(), forward);
            }
          }
        }

        AZR.IRR crossing = null;
        // Lowering position by one makes the first crossing start a group.
        position--;
        double minStart = 0.0, maxEnd = 0.0;
        bool blocked = false;
        bool first = true;

        while (crossings.S)
        {
          crossing = (AZR.IRR)crossings.DA;

          // When a new group begins, the previous unblocked group leaves a gap at its position
          // whose width is maxEnd minus minStart; both bounds restart at AA and DA.
          if (crossing.D > position)
          {
            if (!first && !blocked)
            {
              AZR.PZR gap = line.P(position, maxEnd - minStart, forward);
              gap.Z = true;
            }

            position = crossing.D;
            minStart = line.AA();
            maxEnd = line.DA();
            blocked = false;
            first = false;
          }

          if (!blocked)
          {
            if (forward)
            {
              // Forward: a crossing starting at AA blocks when its edge is flagged by Z or O at
              // the side node's end, or reaches DA with R set. A crossing not starting at AA pulls
              // maxEnd to GD or 2 * JD before its start and blocks.
              if (crossing.R == line.AA())
              {
                HUD edgeInfo = (HUD)edgeInfos.F(crossing.cbu);
                bool fromSide = crossing.cbu.S == sideNode;
                blocked = edgeInfo.Z(fromSide) || edgeInfo.O(fromSide);
                blocked |= crossing.Z == line.DA() && edgeInfo.R();
              }
              else
              {
                double end = crossing.R;
                end -= FA ? GD : 2.0 * JD;
                maxEnd = System.Math.Min(maxEnd, end);
                blocked = true;
              }
            }
            else if (crossing.Z == line.DA())
            {
              HUD edgeInfo = (HUD)edgeInfos.F(crossing.cbu);
              bool fromSide = crossing.cbu.S == sideNode;
              blocked = edgeInfo.Z(fromSide) || edgeInfo.O(fromSide);
              blocked |= crossing.R == line.AA() && edgeInfo.R();
            }
            else
            {
              double start = crossing.Z;
              start += FA ? GD : 2.0 * JD;
              minStart = System.Math.Max(minStart, start);
              blocked = true;
            }
          }

          crossings.U();
        }

        // The last group is closed the same way.
        if (!blocked)
        {
          AZR.PZR gap = line.P(position, maxEnd - minStart, forward);
          gap.Z = true;
        }

        // Extra positions after the last crossing, mirroring those before the first.
        if (JA)
        {
          if (FA)
          {
            NK gridPositions = GetGridPositions(crossing.D + 1.0, line.PA(), line.RA());
            if (gridPositions != null)
            {
              for (ZM it = gridPositions.XA(); it.S; it.U())
              {
                line.P(BVR.Q((IConvertible)it.DA), line.W(), forward);
              }
            }
          }
          else
          {
            double upperBound = line.PA() + JD;
            double limit = upperBound + 1.0;
            for (ZM it = line.caw.XA(); it.S; it.U())
            {
              double bound = ((AZR)it.DA).O();
              if (!double.IsNaN(bound))
                limit = System.Math.Min(upperBound, bound);
            }
            double end = limit < upperBound ? limit - 2.0 * JD : line.PA() - JD;
            int gaps = BVR.P(System.Math.Floor((end - crossing.D) / (2.0 * JD)));
            for (int i = 1; i <= gaps; i++)
            {
              line.P(crossing.D + i * 2 * JD, line.W(), forward);
            }
          }
        }
      }
      else if (JA)
      {
        // Without crossings JA fills the whole line. Example: JD 5, I() 0, PA() 50, no bounds:
        // start 5, end 45, floor(40 / 10) = 4 positions at 5, 15, 25 and 35.
        if (FA)
        {
          NK gridPositions = GetGridPositions((GRR)line);
          if (gridPositions != null)
          {
            for (ZM it = gridPositions.XA(); it.S; it.U())
            {
              line.P(BVR.Q((IConvertible)it.DA), line.W(), forward);
            }
          }
        }
        else
        {
          double lowerBound = line.I() - JD;
          double lowerLimit = lowerBound - 1.0;
          for (ZM it = line.cav.XA(); it.S; it.U())
          {
            double bound = ((AZR)it.DA).R();
            if (!double.IsNaN(bound))
              lowerLimit = System.Math.Max(lowerBound, bound);
          }
          double start = lowerLimit > lowerBound ? lowerLimit + 2.0 * JD : line.I() + JD;

          double upperBound = line.PA() + JD;
          double upperLimit = upperBound + 1.0;
          for (ZM it = line.caw.XA(); it.S; it.U())
          {
            double bound = ((AZR)it.DA).O();
            if (!double.IsNaN(bound))
              upperLimit = System.Math.Min(upperBound, bound);
          }
          double end = upperLimit < upperBound ? upperLimit - 2.0 * JD : line.PA() - JD;

          int gaps = BVR.P(System.Math.Floor((end - start) / (2.0 * JD)));
          for (int i = 0; i < gaps; i++)
          {
            line.P(start + i * 2 * JD, line.W(), forward);
          }
        }
      }
    }

    /// <summary> Returns the grid positions strictly inside the given interval or null if there are none.</summary>
    private NK GetGridPositions(double from, double to, bool horizontal)
    {
      // Example: origin 0, YD 10, from 12, to 40: first rounds up to 20, last 40 is not below 40
      // and drops to 30, giving 20 and 30; from is inclusive, to exclusive.
      NK positions = null;
      double origin = horizontal ? CA.P : CA.D;
      int steps = BVR.P(System.Math.Floor((from - origin) / YD));
      double first = steps * YD + origin;
      if (first < from)
        first += YD;

      steps = BVR.P(System.Math.Floor((to - origin) / YD));
      double last = steps * YD + origin;
      if (last >= to)
        last -= YD;

      if (first >= from && last < to)
      {
        positions = new NK();
        for (double position = first; position <= last; position += YD)
        {
          positions.L(position);
        }
      }
      return positions;
    }

    private NK GetGridPositions(GRR line)
    {
      return GetGridPositions(line.I(), line.PA(), line.RA());
    }

    private void ConnectToLine(IH node, AZR line, double extent, bool ascending, double crossPosition)
    {
      // The edge node links to entries at its own position or with an extent D of at least its
      // extent; both nodes must still belong to helperGraph.
      NK entries = line.R(ascending);
      if (entries == null)
        return;

      for (ZM it = entries.XA(); it.S; it.U())
      {
        AZR.PZR entry = (AZR.PZR)it.DA;
        if ((entry.P == crossPosition || entry.D >= extent) && node.H == helperGraph && entry.R.H == helperGraph)
          helperGraph.MA(node, entry.R);
      }
    }

    private void ConnectToCrossings(IH node, AZR line, double extent, bool ascending)
    {
      // Entries with enough extent are linked unless line.P returns true for the entry position,
      // the offset (the line end moved inward by extent) and the edge.
      NK entries = line.R(ascending);
      if (entries == null)
        return;

      for (ZM it = entries.XA(); it.S; it.U())
      {
        AZR.PZR entry = (AZR.PZR)it.DA;
        if (entry.D < extent)
          continue;

        double offset = ascending ? line.AA() + extent : line.DA() - extent;
        ZID info = (ZID)nodeInfos.F(node);
        if (line.P(entry.P, offset, (AK)info.V()))
          continue;

        if (node.H == helperGraph && entry.R.H == helperGraph)
          helperGraph.MA(node, entry.R);
      }
    }

    /// <summary> Adds a use at the given position.</summary>
    internal void D(NK list, double position)
    {
      // Keeps the list sorted by ascending position. Example: entries at 10 and 30; adding 20
      // inserts one with height 0 and one use before 30, adding 30 raises that entry's uses to 2,
      // adding 40 appends.
      bool found = false;
      NH cell = list.VA;
      while (cell != null && !found)
      {
        EID entry = (EID)cell.O;
        if (entry.P < position)
        {
          cell = list.BA(cell);
          continue;
        }

        if (entry.P == position)
        {
          entry.R++;
        }
        else
        {
          entry = new EID(position, 0, 1);
          cell = list.K(entry, cell);
        }
        found = true;
      }
      if (!found)
      {
        list.L(new EID(position, 0, 1));
      }
    }

    /// <summary> Increases the height of all entries up to the given position.</summary>
    internal void R(NK list, double position)
    {
      // Relies on the ascending order: heights rise for entries up to position and the walk stops
      // at the first larger one.
      bool done = false;
      NH cell = list.VA;
      while (cell != null && !done)
      {
        EID entry = (EID)cell.O;
        if (entry.P <= position)
        {
          entry.D++;
          cell = list.BA(cell);
        }
        else
        {
          done = true;
        }
      }
    }

    /// <summary> Removes the activations between the two positions.</summary>
    private void RemoveActivations(NK list, double from, double to)
    {
      // Undoes one pairing: entries up to from lose one height, the entry at to loses one use and
      // is dropped at zero uses; the walk stops after the first entry beyond from.
      bool done = false;
      for (ZM it = list.XA(); it.S && !done; it.U())
      {
        EID entry = (EID)it.DA;
        if (entry.P <= from)
          entry.D--;
        if (entry.P == to)
          entry.R--;
        if (entry.R == 0)
          list.LA(it);
        done = entry.P > from;
      }
    }

    /// <summary> Checks whether the remaining uses still fit if the given pair is taken.</summary>
    private bool CanPlace(NK list, double from, double to)
    {
      // Treats the pair as taken, then walks with AA and I, the moves used to reach an edge's last
      // segment and the one before it, so from the largest position down. Uses add up as demand;
      // it fails where an entry with uses has height below demand or below its own uses. Example:
      // (10: height 2, 1 use) and (20: height 1, 1 use) pass; height 1 at 10 fails.
      bool possible = true;
      int demand = 0;
      ZM it = list.XA();
      it.AA();
      while (it.S && possible)
      {
        EID entry = (EID)it.DA;
        int height = entry.D;
        int uses = entry.R;
        if (entry.P <= from)
          height--;
        if (entry.P == to)
          uses--;

        demand += uses;
        if (uses > 0 && height < demand)
          possible = false;
        if (height < uses)
          possible = false;
        it.I();
      }
      return possible;
    }

    /// <summary> Removes nodes that have only one remaining partner.</summary>
    private void RemoveChains(AW chain)
    {
      // Each queued node has one helper edge left and is paired through it; its partner's other
      // unmarked edges are deleted, and nodes reaching degree one are appended to the chain.
      for (UK it = chain.WD(); it.S; it.U())
      {
        IH node = it.BA;
        ZID info = (ZID)nodeInfos.F(node);
        AK edge = node.CA().NA;
        IH other = edge.I(node);
        ZID otherInfo = (ZID)nodeInfos.F(other);
        RemoveActivations(activations, otherInfo.R(), info.R());
        markedEdges.W(edge, true);
        markedNodes.W(node, true);
        markedNodes.W(other, true);
        chain.LA(it);

        for (QK edges = other.CA(); edges.S; edges.U())
        {
          AK next = edges.NA;
          if (markedEdges.L(next))
            continue;
          IH neighbor = edge.I(other);
          helperGraph.CA(next);
          if (markedNodes.L(neighbor))
            continue;
          if (neighbor.OA != 1)
            continue;
          chain.L(neighbor);
        }
      }
    }

    /// <summary> Subcreator.</summary>
    internal virtual RID P(IH node, YK fixedEdges)
    {
      return new RID(this, node, fixedEdges);
    }

    /// <summary> Subcreator.</summary>
    internal virtual ZID L()
    {
      return new ZID();
    }

    /// <summary> Subcreator.</summary>
    internal virtual NID P(AZR line, double position)
    {
      return new NID(line, position);
    }

    /// <summary> Subcreator.</summary>
    internal virtual VID V()
    {
      return new VID(this);
    }

    /// <summary> Subcreator.</summary>
    internal virtual EID P(double position, int height, int uses)
    {
      return new EID(position, height, uses);
    }

    /// <summary> Stores the edges at the four sides of a node and the order in which the sides are processed.</summary>
    internal class RID
    {
      /// <summary>
      /// containers are indexed like GetSideIndex; sequence lists those indices in processing order
      /// and currentIndex points into sequence.
      /// </summary>
      private GK[] containers;
      private int[] sequence;
      private int currentIndex;
      private IH node;
      private PBA graph;
      private readonly BID owner;

      /// <summary> Constructs an instance of this class.</summary>
      public RID(BID owner, IH node, YK fixedEdges)
      {
        this.owner = owner;
        containers = new GK[4];
        sequence = new int[4];

        for (int i = 0; i < 4; i++)
        {
          containers[i] = new GK();
        }
        this.node = node;
        graph = (PBA)(object)this.node.H;
        // With fixedEdges only sides holding a fixed edge keep their edges; Order then sorts the
        // sides.
        if (fixedEdges != null)
          CollectFixed(fixedEdges);
        else
          Collect();
        Order();
      }

      private void CollectFixed(YK fixedEdges)
      {
        // Skipped edges are left out, and a side is cleared unless one of its edges is in
        // fixedEdges.
        bool[] fixedSides = new bool[4];

        for (QK edges = node.CA(); edges.S; edges.U())
        {
          AK edge = edges.NA;
          if (owner.skippedEdges.L(edge))
            continue;

          // The side comes from the end point at this node and the next point on the path.
          bool atSource = node == edge.S;
          NK points = graph.JZ(edge);
          int size = points.Count;
          KM first, second;
          if (atSource)
          {
            first = (KM)points.NA(0);
            second = (KM)points.NA(1);
          }
          else
          {
            first = (KM)points.NA(size - 1);
            second = (KM)points.NA(size - 2);
          }

          int side = GetSide(first, second);
          if (side == NoSide)
            continue;

          containers[side].L(edge);
          if (fixedEdges.L(edge))
            fixedSides[side] = true;
        }

        for (int i = 0; i < 4; i++)
        {
          if (!fixedSides[i])
            containers[i].Clear();
        }
      }

      private void Collect()
      {
        for (QK edges = node.CA(); edges.S; edges.U())
        {
          AK edge = edges.NA;
          bool atSource = node == edge.S;
          NK points = graph.JZ(edge);
          int size = points.Count;
          KM first, second;
          if (atSource)
          {
            first = (KM)points.NA(0);
            second = (KM)points.NA(1);
          }
          else
          {
            first = (KM)points.NA(size - 1);
            second = (KM)points.NA(size - 2);
          }

          int side = GetSide(first, second);
          if (side == NoSide)
            continue;

          containers[side].L(edge);
        }
      }

      private int GetSide(KM first, KM second)
      {
        // Same rule as GetSideIndex, applied to the end point and its neighbor.
        if (System.Math.Abs(first.P - second.P) < Epsilon)
        {
          double center = graph.PZ(node) + graph.RZ(node) / 2.0;
          return second.D <= center ? 0 : 1;
        }
        else if (System.Math.Abs(first.D - second.D) < Epsilon)
        {
          double center = graph.IR(node) + graph.DZ(node) / 2.0;
          return second.P <= center ? 2 : 3;
        }
        else
          return NoSide;
      }

      private void Order()
      {
        // The fullest side goes first and the emptiest last, the other two follow by descending
        // count, so counts never rise along sequence. Example: counts 3, 0, 5, 1 give sequence 2,
        // 0, 3, 1; equal counts give 0, 1, 2, 3.
        int maxValue = int.MinValue;
        int maxIndex = -1;
        int minValue = int.MaxValue;
        int minIndex = -1;
        for (int i = 0; i < 4; i++)
        {
          if (containers[i].Count > maxValue)
          {
            maxIndex = i;
            maxValue = containers[i].Count;
          }
          if (containers[i].Count <= minValue)
          {
            minIndex = i;
            minValue = containers[i].Count;
          }
        }
        sequence[0] = maxIndex;
        sequence[3] = minIndex;

        int[] middle = new int[2];
        for (int i = 0; i < 4; i++)
        {
          if (i == minIndex)
            continue;
          if (i == maxIndex)
            continue;
          middle[1] = middle[0];
          middle[0] = i;
        }

        if (containers[middle[0]].Count > containers[middle[1]].Count)
        {
          sequence[1] = middle[0];
          sequence[2] = middle[1];
          return;
        }

        sequence[1] = middle[1];
        sequence[2] = middle[0];
      }

      public virtual void O()
      {
        currentIndex = 0;
      }

      public virtual bool Z()
      {
        // Advancing past the fourth side returns false.
        currentIndex++;
        return currentIndex >= 0 && currentIndex < 4;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual GK V()
      {
        return containers[sequence[currentIndex]];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int R()
      {
        return sequence[currentIndex];
      }

      public virtual GK P(sbyte side)
      {
        // Side codes map to container indices as in RouteSide's sides array: 1 to 0, 2 to 1, 8 to
        // 2, 4 to 3; other codes give null.
        GK result = null;
        switch (side)
        {
          case 1:
            result = containers[0];
            break;
          case 2:
            result = containers[1];
            break;
          case 4:
            result = containers[3];
            break;
          case 8:
            result = containers[2];
            break;
        }
        return result;
      }

      public override string ToString()
      {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append("[n: ").Append(node);
        str.Append("; sequence = (");
        for (int i = 0; i < 3; i++)
        {
          str.Append(sequence[i]).Append(", ");
        }
        str.Append(sequence[3]).Append(")");
        str.Append("; currIndex = ").Append(currentIndex).Append("]");
        return str.ToString();
      }
    }

    /// <summary> Data stored for a node of the helper graph.</summary>
    internal class ZID
    {
      /// <summary>
      /// btm is true for crossing nodes; reference holds an NID for crossings and an AK for edges,
      /// successor links to the next node of the same kind, and bts is the extent.
      /// </summary>
      public bool btm;
      private object reference;
      private int count;
      private int side;
      private object successor;
      private GK edges;
      internal double bts;

      public ZID()
      {
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual object V()
      {
        return reference;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void D(object value)
      {
        reference = value;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int Z()
      {
        return count;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void D(int value)
      {
        count = value;
      }

      /// <summary> Decreases the count by one.</summary>
      public virtual void G()
      {
        count--;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual int Q()
      {
        return side;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void P(int value)
      {
        side = value;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual object P()
      {
        return successor;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void P(object value)
      {
        successor = value;
      }

      /// <summary> Adds an edge.</summary>
      public virtual void P(AK edge)
      {
        if (edges == null)
        {
          edges = new GK();
        }
        edges.L(edge);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual QK D()
      {
        if (edges != null)
        {
          return edges.LD();
        }
        return null;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual double R()
      {
        return bts;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void P(double value)
      {
        bts = value;
      }

      /// <summary> Prints the stored edges.</summary>
      public virtual void O()
      {
        if (edges != null)
        {
          for (QK it = edges.LD(); it.S; it.U())
          {
            System.Console.Out.WriteLine("  dec.edge() = " + it.NA);
          }
        }
        else
        {
          System.Console.Out.WriteLine("  no real edges here");
        }
      }
    }

    /// <summary> A crossing with a line at a position.</summary>
    internal class NID
    {
      public readonly AZR P;
      public readonly double D;

      internal NID(AZR P, double D)
      {
        this.P = P;
        this.D = D;
      }
    }

    /// <summary> Checks whether the successors of a node can still be placed.</summary>
    internal class VID
    {
      /// <summary>
      /// Each checker keeps its own activation list, so heights added by D accumulate across calls
      /// on the same checker.
      /// </summary>
      private NK activations;
      private readonly BID owner;

      public VID(BID owner)
      {
        this.owner = owner;
        activations = new NK();
      }

      public virtual void P(IH node)
      {
        // For an edge node, adds one use at the extent of every later unpaired edge node in its
        // chain; a crossing node adds nothing.
        ZID info = (ZID)owner.nodeInfos.F(node);
        if (info.btm)
          return;

        for (IH current = (IH)info.P(); current != null; current = (IH)info.P())
        {
          info = (ZID)owner.nodeInfos.F(current);
          if (!owner.markedNodes.L(current))
            owner.D(activations, info.bts);
        }
      }

      public virtual bool D(IH node)
      {
        // For a crossing node, raises heights for every later unpaired crossing in its chain and
        // then tests capacity; an edge node gives false.
        ZID info = (ZID)owner.nodeInfos.F(node);
        if (!info.btm)
          return false;

        for (IH current = (IH)info.P(); current != null; current = (IH)info.P())
        {
          info = (ZID)owner.nodeInfos.F(current);
          if (!owner.markedNodes.L(current))
            owner.R(activations, info.bts);
        }
        return HasCapacity();
      }

      private bool HasCapacity()
      {
        // Same test as CanPlace, without taking a pair out first.
        bool possible = true;
        int demand = 0;
        ZM it = activations.XA();
        it.AA();
        while (it.S && possible)
        {
          EID entry = (EID)it.DA;
          demand += entry.R;
          if (entry.R > 0 && entry.D < demand)
            possible = false;
          if (entry.D < entry.R)
            possible = false;
          it.I();
        }
        return possible;
      }
    }

    /// <summary>
    /// Height counts crossings whose extent reaches this position, uses count edge nodes that need
    /// it.
    /// </summary>
    internal class EID
    {
      /// <summary> The position of this entry.</summary>
      internal double P;
      /// <summary> The height of this entry.</summary>
      internal int D;
      /// <summary> The number of uses of this entry.</summary>
      internal int R;

      internal EID(double P, int D, int R)
      {
        this.P = P;
        this.D = D;
        this.R = R;
      }
    }
  }
}
