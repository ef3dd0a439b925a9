/*
 * Computes bend points and routes for edges of an OFC graph, using node and edge data read from a
 * CSC and label extents from a PUB. hideSameLayerEdges and hideEdge take edges whose two endpoints
 * have equal K values out of the graph and record them in hiddenEdges until unhideEdges puts them
 * back. For each cluster, determineRoutingDirections and rerouteBackwardEdges walk the cluster's
 * buckets in order to set edge flags and new ports. registerSegments then hands each edge's ends
 * and limits to an ORB, and applySegments reads that edge's segment back into its bend points; the
 * two passes pick edges by comparing routeUp with needsPortAssignment. routeSameLayerEdges runs
 * the same register-then-read cycle for the edges between one source and one target and returns
 * the rectangle they cover, while collectBusRoutes turns point lists into WT routes through
 * createRoute.
 */
using System;

namespace A
{
  internal class MLB
  {
    /// <summary>
    /// Used by getEndDistance for an edge without a style: the value for one end of the edge, with
    /// DefaultTrunkDistance used for the other end.
    /// </summary>
    private const double DefaultSegmentDistance = 15.0;
    /// <summary>
    /// Also the starting value of edgeSupportDistance.
    /// </summary>
    private const double DefaultTrunkDistance = 10.0;

    /// <summary>
    /// Every edge passed to hideEdge is appended here; unhideEdges empties it again.
    /// </summary>
    private XGC hiddenEdges;

    private CSC arrangement;

    private VHC routingInfo;

    /// <summary>
    /// Thickness given to every segment registered with an ORB; it stays 0 until configure reads a
    /// value for it.
    /// </summary>
    private double defaultThickness;

    /// <summary>
    /// Gap used by getSegmentOffset for edges without a style; configure may replace it.
    /// </summary>
    private double edgeSupportDistance = DefaultTrunkDistance;

    public MLB(CSC arrangement, VHC routingInfo)
    {
      this.hiddenEdges = new XGC();
      this.arrangement = arrangement;
      this.routingInfo = routingInfo;
    }

    /// <summary>
    /// Style V values are divided by this to get the bend size. For example, V = 10 gives a
    /// diagonal corner of about 7.07 in each direction.
    /// </summary>
    private static readonly double Sqrt2 = Math.Sqrt(2.0);

    /// <summary>
    /// Each option is applied only when its value is IConvertible, after conversion by VSM.H; a
    /// missing or other value leaves the current setting. The distance is written through the
    /// EdgeSupportDistance property.
    /// </summary>
    internal virtual void configure(JHM options)
    {
      object d = options.K("SameLayerEdgeSupport.minimumEdgeDistance");
      if (d is System.IConvertible)
      {
        EdgeSupportDistance = VSM.H((System.IConvertible)d);
      }
      d = options.K("SameLayerEdgeSupport.defaultThickness");
      if (d is System.IConvertible)
      {
        defaultThickness = VSM.H((System.IConvertible)d);
      }
    }

    public virtual void hideSameLayerEdges(OFC graph)
    {
      // Walks every edge of the graph and hides those whose two endpoints give the same K from
      // arrangement.P, leaving the others in place.
      VGC edges = graph.KB();
      while (edges.J)
      {
        KGC edge = edges.EC;
        int sourceLayer = arrangement.P(edge.J).K;
        int targetLayer = arrangement.P(edge.Q).K;
        if (sourceLayer == targetLayer)
        {
          hideEdge(graph, edge);
        }
        edges.Q();
      }
    }

    /// <summary>
    /// QC is called only when EB accepts the edge. routingInfo.DB and hiddenEdges.K run on every
    /// call, so hiding the same edge twice calls hiddenEdges.K twice.
    /// </summary>
    public virtual void hideEdge(OFC graph, KGC edge)
    {
      if (graph.EB(edge))
      {
        graph.QC(edge);
      }
      routingInfo.DB(edge);
      hiddenEdges.K(edge);
    }

    /// <summary>
    /// XC runs only when EB rejects the edge, so calling this for an edge the graph already holds
    /// does nothing.
    /// </summary>
    public virtual void unhideEdge(OFC graph, KGC edge)
    {
      if (!graph.EB(edge))
      {
        graph.XC(edge);
      }
    }

    /// <summary>
    /// Starts at the head cell, removes each cell from hiddenEdges with NC and then puts its edge
    /// back into the graph. On an empty list UC is null and nothing happens.
    /// </summary>
    public virtual void unhideEdges(OFC graph)
    {
      WCC cell = hiddenEdges.UC;
      while (cell != null)
      {
        hiddenEdges.NC(cell);
        unhideEdge(graph, (KGC)cell.R);
        cell = cell.P();
      }
    }

    public virtual void labelNodes(OFC graph, CSC arrangement, WT routes, DBC node, OAC layout, QHC info, double distance, bool 
      routeUp)
    {
    }

    /// <summary>
    /// Builds one WT route for each edge of the cluster's W list and adds it to routes. Edges whose
    /// realizer BC is not XUC.U use their own bend points; the others are built from the edge's two
    /// end points with the bend points, which are moved by the anchor offset, between them.
    /// </summary>
    internal virtual void collectBusRoutes(OFC graph,
                                                 WT routes,
                                                 MSC busNodeCluster,
                                                 CSC arrangement,
                                                 double distance,
                                                 JHM anchors)
    {
      // liner may be null. In that case the extent arrays stay at zero and no shift is added.
      PUB liner = PUB.G((zaldaNia.jalsaTro.Algorithms.Graph)graph);
      QQ edges = busNodeCluster.W.ZC();
      while (edges.S)
      {
        KGC edge = (KGC) edges.D();
        XHC realizer = arrangement.I(edge);
        HAC area = graph.AM(edge);
        int aS = area.P();

        if (realizer.BC != XUC.U)
        {
          // A route needs at least two points, so an edge with fewer bend points adds nothing to
          // routes.
          if (aS < 2)
          {
            continue;
          }
          ZCB shifted = new ZCB(aS);
          double firstX = area.U(0).P;
          double lastX = area.U(aS - 1).P;
          double[] extent = new double[2];
          if (liner != null)
          {
            // liner.G fills extent, and extent[1] is added to the U value of every point. The last
            // argument tells it whether the points run in increasing P order.
            liner.G(graph, edge, (sbyte)0, extent, true, firstX < lastX);
          }
          double shift = extent[1];
          // The points are copied so that they run from the smaller P end to the larger one. For
          // example, P values 30, 20, 10 give firstX 30 and lastX 10, so the copy walks backwards
          // and yields 10, 20, 30.
          if (firstX < lastX)
          {
            for (int i = 0; i < aS; i++)
            {
              SZ point = area.U(i);
              shifted.K(new SZ(point.P, point.U + shift));
            }
          }
          else
          {
            for (int i = aS - 1; i >= 0; i--)
            {
              SZ point = area.U(i);
              shifted.K(new SZ(point.P, point.U + shift));
            }
          }
          routes.BC(createRoute(shifted));
        }
        else
        {
          double x = 0d;
          double y = 0d;
          // Without an anchor the offsets stay 0. With one, the offsets are the anchor's OAC U and
          // R minus nl.I and nl.M, and they are added to every bend point but not to the two end
          // points.
          if (anchors.F(edge))
          {
            DBC anchor = (DBC) anchors.K(edge);
            ZHC.VLC nl = (ZHC.VLC)(object)arrangement.P(anchor);
            OAC anc = graph.FM(anchor);
            x = anc.U - nl.I;
            y = anc.R - nl.M;
          }

          // Two more than the bend points, to leave room for the end points ZY and JY placed at
          // the start and end of the list.
          var cands = new ZCB(aS + 2);
          SZ a = graph.ZY(edge);
          SZ b = graph.JY(edge);
          double aYc = a.P;
          double aYd = b.P;
          var swap = new double[2];
          if (liner != null)
          {
            liner.G(graph, edge, (sbyte)0, swap, true, aYc < aYd);
          }
          double shift = swap[1];
          // The same ordering rule as above, but decided by the P values of the two end points.
          // Every point, end points included, is raised by shift plus distance.
          if (aYc < aYd)
          {
            cands.K(new SZ(a.P, a.U + shift + distance));
            for (int i = 0; i < aS; i++)
            {
              SZ sc = area.U(i);
              cands.K(new SZ(x + sc.P, y + sc.U + shift + distance));
            }
            cands.K(new SZ(b.P, b.U + shift + distance));
          }
          else
          {
            cands.K(new SZ(b.P, b.U + shift + distance));
            for (int i = aS - 1; i >= 0; i--)
            {
              SZ sc = area.U(i);
              cands.K(new SZ(x + sc.P, y + sc.U + shift + distance));
            }
            cands.K(new SZ(a.P, a.U + shift + distance));
          }
          routes.BC(createRoute(cands));
        }
      }
    }

    /// <summary>
    /// Turns a point list into a WT made of straight pieces, one for each pair of neighbouring
    /// points whose P values differ. Each piece runs from the smaller P to the larger one, starts
    /// at the U of the point with the smaller P and gets slope (y2 - y1) / (x2 - x1). For example,
    /// (10, 5) then (20, 25) gives a piece from 10 to 20 starting at 5 with slope 2, and the
    /// reverse order gives the same piece. Returns null when candidates.Q is true; a single point
    /// gives an empty route.
    /// </summary>
    private WT createRoute(ZGC candidates)
    {
      if (candidates.Q)
      {
        return null;
      }
      WT route = new WT(double.MinValue);
      WT segment = new WT(double.MinValue);
      SZ lastCandidate = null;
      QQ lit = candidates.ZC();

      while (lit.S)
      {
        SZ newCandidate = (SZ) lit.D();
        if (lastCandidate != null)
        {
          double x1 = Math.Min(lastCandidate.P, newCandidate.P);
          double x2 = Math.Max(lastCandidate.P, newCandidate.P);
          // A pair with equal P would divide by zero, so it adds no piece; lastCandidate still
          // moves on to the newer point.
          if (x1 != x2)
          {
            double y1;
            double y2;
            if (lastCandidate.P < newCandidate.P)
            {
              y1 = lastCandidate.U;
              y2 = newCandidate.U;
            }
            else
            {
              y1 = newCandidate.U;
              y2 = lastCandidate.U;
            }
            // A flat piece gets slope 0 directly rather than by dividing.
            double slope = (y2 == y1) ? 0.0 : (y2 - y1) / (x2 - x1);
            segment.D(x1, x2, y1, slope);
            route.BC(segment);
            // The one segment object is filled, handed to route.BC and then reset with S before
            // the next pair.
            segment.S(double.MinValue, double.MaxValue, double.MinValue);
          }
        }
        lastCandidate = newCandidate;
      }
      return route;
    }

    /// <summary>
    /// For each cluster not of kind GRC.M, visits its buckets in order and looks at each edge from
    /// the current node back to an already visited node. The nodes lying between the two ends are
    /// summed into forward and backward. The edge's IC flag is set from that comparison, and a tie
    /// leaves IC unchanged. Returns how many edges got through every filter, ties included.
    /// </summary>
    public virtual int determineRoutingDirections(OFC graph,
                                              BSC busNodeClusterStructure,
                                              CSC ownarrangement,
                                              VHC nodeSpreader)
    {
      int count = 0;
      // Holds the buckets of the current cluster that have already been visited, in visiting
      // order, so an index taken from a node's W value finds its bucket. It is cleared for each
      // cluster.
      ZGC placedCells = new ZCB(120);

      for (int clusterNr = 0;
           clusterNr < busNodeClusterStructure.H();
           clusterNr++)
      {
        MSC busNodeCluster = busNodeClusterStructure.U(clusterNr);
        if (busNodeCluster.K == GRC.M)
        {
          continue;
        }
        placedCells.Clear();
        for (WCC bucket = busNodeCluster.F.UC; bucket != null; bucket = bucket.P())
        {
          DBC node = (DBC) bucket.R;
          QHC info = ownarrangement.P(node);
          if (info.V() > 0)
          {
            for (WCC l = info.Q; l != null; l = l.P())
            {
              KGC e = (KGC) l.R;
              XHC real = ownarrangement.I(e);
              if (real.BC == XUC.U)
              {
                continue;
              }
              DBC opp = e.V(node);
              QHC oppInfo = ownarrangement.P(opp);
              // Only edges whose far node has kind default, O, W or Z take part.
              if (oppInfo.YC != default(CRC) && oppInfo.YC != CRC.O
                && oppInfo.YC != CRC.W && oppInfo.YC != CRC.Z)
              {
                continue;
              }
              int oppPosition = oppInfo.W;
              // The far node must come earlier than the current bucket, which is only true when
              // its W is below the number of buckets placed so far.
              if (oppPosition >= placedCells.Count)
              {
                continue;
              }
              AWC sourcePort = real.W;
              AWC targetPort = real.J;
              // A port that is present but has none of the V, J or Q flags rules the edge out.
              // Either end can do this.
              if (sourcePort != null && !sourcePort.V && !sourcePort.J && !sourcePort.Q)
              {
                continue;
              }
              if (targetPort != null && !targetPort.V && !targetPort.J && !targetPort.Q)
              {
                continue;
              }
              count++;
              WCC first = (WCC) placedCells.PB(oppPosition);
              WCC last = bucket;
              // Picks which port governs each end of the walk. first moves one bucket past the far
              // node unless the port at that end has Q set, and last moves one past the current
              // bucket when the port at the current end has J set.
              if (e.J != opp)
              {
                if (targetPort == null || !targetPort.Q)
                {
                  first = first.P();
                }
                if (sourcePort != null && sourcePort.J)
                {
                  last = last.P();
                }
              }
              else
              {
                if (sourcePort == null || !sourcePort.Q)
                {
                  first = first.P();
                }
                if (targetPort != null && targetPort.J)
                {
                  last = last.P();
                }
              }

              int forward = 0;
              int backward = 0;
              // Every node strictly on the walk adds its SC and DC. Its edges whose other end lies
              // before oppPosition or after placedCells.Count add one more, to forward when that
              // edge's realizer YC is true and to backward otherwise.
              while (first != last)
              {
                DBC between = (DBC) first.R;
                forward += between.SC;
                backward += between.DC;
                QHC betweenInfo = ownarrangement.P(between);
                if (betweenInfo.V() > 0)
                {
                  for (WCC cross = betweenInfo.Q; cross != null; cross = cross.P())
                  {
                    KGC crossing = (KGC) cross.R;
                    int position = ownarrangement.P(crossing.V(between)).W;
                    if (position < oppPosition || position > placedCells.Count)
                    {
                      if (ownarrangement.I(crossing).YC)
                      {
                        forward++;
                      }
                      else
                      {
                        backward++;
                      }
                    }
                  }
                }
                first = first.P();
              }
              if (forward != backward)
              {
                // IC becomes true when backward wins. For example, forward 3 and backward 5 set IC
                // to true, and 5 against 3 set it to false.
                real.IC = forward < backward;
              }
            }
          }
          // The bucket is added only after its own edges are checked, so an edge between two nodes
          // in the same bucket is not seen as pointing back.
          placedCells.K(bucket);
        }
      }
      return count;
    }

    /// <summary>
    /// Registers one segment in segments for each edge leaving a node of the cluster (the node is
    /// v.J) whose needsPortAssignment result equals routeUp. It also sets the segment's lower limit
    /// (Q, when routing up) or upper limit (J) from the ends that attach to plain nodes.
    /// </summary>
    public virtual void registerSegments(OFC graph,
                                              ORB segments,
                                              MSC busNodeCluster,
                                              CSC arrangement,
                                              bool routeUp,
                                              double distance)
    {
      PUB liner = PUB.G((zaldaNia.jalsaTro.Algorithms.Graph)graph);
      for (WCC cell = busNodeCluster.F.UC; cell != null; cell = cell.P())
      {
        DBC node = (DBC) cell.R;
        QHC info = arrangement.P(node);
        if (info.V() <= 0)
        {
          continue;
        }
        for (WCC adj = info.Q; adj != null; adj = adj.P())
        {
          KGC v = (KGC) adj.R;
          if (v.J != node || routeUp != needsPortAssignment(arrangement, v))
          {
            continue;
          }
          // These start as sentinels. If neither end is a plain node reached without a side port,
          // the segment gets double.MaxValue or double.MinValue as its limit.
          double minY = double.MaxValue;
          double maxY = double.MinValue;
          XHC nodeRealizer = arrangement.I(v);
          if (nodeRealizer.BC == XUC.U)
          {
            continue;
          }

          SZ sourcePoint;
          AWC sourcePort = nodeRealizer.W;
          // A source port of kind P or U starts the edge at its first bend point and sets no
          // limit. Otherwise the end is the ZY point, and a plain source node adds a limit.
          if (sourcePort != null && (sourcePort.W == XKC.P || sourcePort.W == XKC.U))
          {
            HAC bendArea = graph.AM(v);
            sourcePoint = bendArea.U(0);
          }
          else
          {
            sourcePoint = graph.ZY(v);
            if (isPlainNode(arrangement.P(v.J)))
            {
              if (routeUp)
              {
                // For example, M = 100, distance = 20, an end distance of 15 and LNC.D(...).I = 5
                // give minY = 100 + 20 - 15 - 5 = 100.
                minY = sourcePoint.M + distance - getEndDistance(arrangement, v, true) - LNC.D(graph, v.J).I;
              }
              else
              {
                maxY = sourcePoint.M + getEndDistance(arrangement, v, true) + LNC.D(graph, v.J).U;
              }
            }
          }

          SZ targetPoint;
          AWC targetPort = nodeRealizer.J;
          if (targetPort != null && (targetPort.W == XKC.P || targetPort.W == XKC.U))
          {
            HAC bendArea = graph.AM(v);
            targetPoint = bendArea.U(bendArea.P() - 1);
          }
          else
          {
            targetPoint = graph.JY(v);
            if (isPlainNode(arrangement.P(v.Q)))
            {
              if (routeUp)
              {
                // When both ends set a limit, the tighter of the two is kept: the smaller minY
                // when routing up, the larger maxY when routing down.
                minY = Math.Min(minY, targetPoint.M + distance - getEndDistance(arrangement, v, false) - LNC.D(graph, v.Q).I);
              }
              else
              {
                maxY = Math.Max(maxY, targetPoint.M + getEndDistance(arrangement, v, false) + LNC.D(graph, v.Q).U);
              }
            }
          }

          double offset = getSegmentOffset(graph, arrangement, v);
          double[] extent = new double[2];
          if (liner != null)
          {
            liner.G(graph, v, (sbyte)0, extent, true, sourcePoint.G < targetPoint.G);
          }
          JUC style = arrangement.I(v).D;
          // The same offset is passed for both sides, the extent from liner (0 when there is no
          // liner) is passed as the two extents, and the bend size is style V, or 0 without a
          // style.
          ORB.KRB segment = segments.G(v, defaultThickness, offset, offset, extent[0], extent[1],
                                       sourcePoint.G, !routeUp, targetPoint.G, !routeUp,
                                       !isStraightRouted(arrangement, v), style != null ? style.V : 0d);
          if (routeUp)
          {
            segment.Q = minY;
          }
          else
          {
            segment.J = maxY;
          }
        }
      }
    }

    /// <summary>
    /// Kinds default and CRC.R count as plain.
    /// </summary>
    private static bool isPlainNode(QHC info)
    {
      return info.YC == default(CRC) || info.YC == CRC.R;
    }

    /// <summary>
    /// Without a style, the source end gets 15 when realizer.MC is true and 10 otherwise, and the
    /// target end gets the other value. With a style, F and D are swapped between the ends in the
    /// same way.
    /// </summary>
    private double getEndDistance(CSC arrangement, KGC edge, bool atSource)
    {
      XHC realizer = arrangement.I(edge);
      JUC style = realizer.D;
      if (style == null)
      {
        if (atSource)
        {
          return realizer.MC ? DefaultSegmentDistance : DefaultTrunkDistance;
        }
        return realizer.MC ? DefaultTrunkDistance : DefaultSegmentDistance;
      }
      if (atSource)
      {
        return realizer.MC ? style.F : style.D;
      }
      return realizer.MC ? style.D : style.F;
    }

    /// <summary>
    /// Returns null when the graph has no provider under ZHC.D; otherwise it casts the provider's
    /// value for this graph to LZ.
    /// </summary>
    private LZ getBusSize(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
      GCC provider = graph.LC(ZHC.D);
      if (provider == null)
      {
        return null;
      }
      return (LZ)provider.F(graph);
    }

    /// <summary>
    /// The offset is the style's O, or edgeSupportDistance when the edge has no style. Half of the
    /// bus size's M is added when either endpoint has kind CRC.Z. For example, M = 8 and no style
    /// give 4 + 10 = 14 with the default distance.
    /// </summary>
    protected virtual double getSegmentOffset(OFC graph, CSC arrangement, KGC edge)
    {
      double busOffset = 0d;
      LZ busSize = getBusSize(graph);
      if (busSize != null)
      {
        CRC sourceKind = arrangement.P(edge.J).YC;
        CRC targetKind = arrangement.P(edge.Q).YC;
        if (sourceKind == CRC.Z || targetKind == CRC.Z)
        {
          busOffset = busSize.M * 0.5;
        }
      }
      JUC style = arrangement.I(edge).D;
      return busOffset + (style != null ? style.O : edgeSupportDistance);
    }

    /// <summary>
    /// Lays out the edges between source and target. The first loop clears each edge's bend points
    /// and registers a segment for it, and segments.YC() runs only after all of them are in. The
    /// second loop reads each segment's H as the edge's P position and writes the new bend points.
    /// Returns the covered rectangle, or null for an empty list.
    /// </summary>
    public virtual JZ.ZZ routeSameLayerEdges(OFC graph, CSC arrangement, DBC source, DBC target, ZGC edges)
    {
      if (edges.Count > 0)
      {
        OAC sourceLayout = graph.FM(source);
        OAC targetLayout = graph.FM(target);
        ORB segments = new ORB();
        double width = 0d;
        segments.H(0d);
        segments.G(true);
        segments.D(double.NaN);
        double minY = double.MaxValue;
        double maxY = double.MinValue;
        PUB liner = PUB.G((zaldaNia.jalsaTro.Algorithms.Graph)graph);
        for (int i = 0; i < edges.Count; i++)
        {
          KGC edge = (KGC)edges.PB(i);
          HAC points = graph.AM(edge);
          points.H();
          double offset = getSegmentOffset(graph, arrangement, edge);
          double thickness = defaultThickness;
          double[] firstExtent = new double[2];
          LZ firstBox = new LZ(0d, 0d);
          double[] secondExtent = new double[2];
          LZ secondBox = new LZ(0d, 0d);
          if (edge.J == source)
          {
            if (liner != null)
            {
              firstBox = liner.G(graph, edge, (sbyte)0, firstExtent, true, true, (sbyte)2);
              secondBox = liner.G(graph, edge, (sbyte)0, secondExtent, true, true, (sbyte)1);
            }
            // Each end's height is the node's R plus half its H plus the M of the edge's stored
            // end point. An edge pointing from target to source reads its two stored points the
            // other way round.
            double startY = sourceLayout.R + sourceLayout.H * 0.5 + points.S.M;
            double endY = targetLayout.R + targetLayout.H * 0.5 + points.D.M;
            double startShift;
            double endShift;
            if (startY >= endY)
            {
              // Each end moves by at least its own label extent, or by the other label's extent
              // less the gap between the ends, whichever is larger. For example, firstExtent[1] =
              // 6, secondExtent[1] = 12 and ends at 100 and 90 give startShift = max(6, 12 - 10) =
              // 6.
              startShift = Math.Max(firstExtent[1], secondExtent[1] - startY + endY);
              endShift = -Math.Max(secondExtent[0], firstExtent[0] - startY + endY);
            }
            else
            {
              startShift = -Math.Max(firstExtent[0], secondExtent[0] - endY + startY);
              endShift = Math.Max(secondExtent[1], firstExtent[1] - endY + startY);
            }
            minY = Math.Min(minY, Math.Min(startY + startShift, endY + endShift));
            maxY = Math.Max(maxY, Math.Max(startY + startShift, endY + endShift));
            JUC style = arrangement.I(edge).D;
            double bendSize = style != null ? style.V / Sqrt2 : 0d;
            double bendOffset = isStraightRouted(arrangement, edge) ? 0d : bendSize;
            // Both sides keep at least the label box width G, plus the bend size when the edge is
            // not straight routed.
            segments.G(edge, thickness, Math.Max(offset, firstBox.G) + bendOffset, Math.Max(offset, secondBox.G) + bendOffset,
                       startY + startShift, true, endY + endShift, false, false, 0d);
            if (style != null)
            {
              // A style's K sets a width the result must cover: the amount by which K is larger
              // than the vertical distance between the ends.
              width = Math.Max(width, style.K - Math.Abs(startY - endY));
            }
          }
          else
          {
            if (liner != null)
            {
              firstBox = liner.G(graph, edge, (sbyte)0, firstExtent, true, false, (sbyte)2);
              secondBox = liner.G(graph, edge, (sbyte)0, secondExtent, true, false, (sbyte)1);
            }
            double startY = sourceLayout.R + sourceLayout.H * 0.5 + points.D.M;
            double endY = targetLayout.R + targetLayout.H * 0.5 + points.S.M;
            double startShift;
            double endShift;
            if (endY < startY)
            {
              endShift = -Math.Max(firstExtent[0], secondExtent[0] - startY + endY);
              startShift = Math.Max(secondExtent[1], firstExtent[1] - startY + endY);
            }
            else
            {
              endShift = Math.Max(firstExtent[1], secondExtent[1] - endY + startY);
              startShift = -Math.Max(secondExtent[0], firstExtent[0] - endY + startY);
            }
            minY = Math.Min(minY, Math.Min(endY + endShift, startY + startShift));
            maxY = Math.Max(maxY, Math.Max(endY + endShift, startY + startShift));
            JUC style = arrangement.I(edge).D;
            double bendSize = style != null ? style.V / Sqrt2 : 0d;
            double bendOffset = isStraightRouted(arrangement, edge) ? 0d : bendSize;
            segments.G(edge, thickness, Math.Max(offset, secondBox.G) + bendOffset, Math.Max(offset, firstBox.G) + bendOffset,
                       startY + startShift, true, endY + endShift, false, false, 0d);
            if (style != null)
            {
              width = Math.Max(width, style.K - Math.Abs(endY - startY));
            }
          }
        }

        segments.YC();
        double minX = double.MaxValue;
        double maxX = double.MinValue;
        for (int i = 0; i < edges.Count; i++)
        {
          KGC edge = (KGC)edges.PB(i);
          HAC points = graph.AM(edge);
          ORB.KRB segment = segments.L(edge);
          // Edges with no segment, or whose segment H is NaN (the value set with segments.D before
          // registering), get no bend points and do not widen the P range.
          if (segment == null || double.IsNaN(segment.H))
          {
            continue;
          }
          minX = Math.Min(minX, segment.H - segment.D);
          maxX = Math.Max(maxX, segment.H + segment.F);
          double x = segment.H;
          SZ sourceOffset = points.S;
          SZ targetOffset = points.D;
          // A straight-routed edge gets two points at P position x, one at each end height.
          if (isStraightRouted(arrangement, edge))
          {
            if (edge.J == source)
            {
              points.L(x, sourceLayout.R + sourceLayout.H * 0.5 + sourceOffset.M);
              points.L(x, targetLayout.R + targetLayout.H * 0.5 + targetOffset.M);
            }
            else
            {
              points.L(x, targetLayout.R + targetLayout.H * 0.5 + sourceOffset.M);
              points.L(x, sourceLayout.R + sourceLayout.H * 0.5 + targetOffset.M);
            }
          }
          else if (edge.J == source)
          {
            double startY = sourceLayout.R + sourceLayout.H * 0.5 + sourceOffset.M;
            double endY = targetLayout.R + targetLayout.H * 0.5 + targetOffset.M;
            JUC style = arrangement.I(edge).D;
            double bendSize = style != null ? style.V / Sqrt2 : 0d;
            // The segment's G() result chooses which way the corners turn. If the ends are no more
            // than two bend sizes apart, the corners meet in two points set half the gap sideways.
            // For example, ends at 100 and 90 with bend size 7.07 give (x - 5, 100) and (x + 5,
            // 90). Ends at 100 and 50 give four points: (x - 7.07, 100), (x, 92.93), (x, 57.07),
            // (x + 7.07, 50).
            if (segment.G() != 2)
            {
              if (startY - endY <= 2d * bendSize)
              {
                points.L(x - (startY - endY) * 0.5, startY);
                points.L(x + (startY - endY) * 0.5, endY);
              }
              else
              {
                points.L(x - bendSize, startY);
                points.L(x, startY - bendSize);
                points.L(x, endY + bendSize);
                points.L(x + bendSize, endY);
              }
            }
            else
            {
              if (endY - startY <= 2d * bendSize)
              {
                points.L(x - (endY - startY) * 0.5, startY);
                points.L(x + (endY - startY) * 0.5, endY);
              }
              else
              {
                points.L(x - bendSize, startY);
                points.L(x, startY + bendSize);
                points.L(x, endY - bendSize);
                points.L(x + bendSize, endY);
              }
            }
          }
          else
          {
            // Reversed edge: the same shapes are drawn with the sideways offsets mirrored and the
            // G() test inverted.
            double startY = targetLayout.R + targetLayout.H * 0.5 + sourceOffset.M;
            double endY = sourceLayout.R + sourceLayout.H * 0.5 + targetOffset.M;
            JUC style = arrangement.I(edge).D;
            double bendSize = style != null ? style.V / Sqrt2 : 0d;
            if (segment.G() == 2)
            {
              if (startY - endY <= 2d * bendSize)
              {
                points.L(x + (startY - endY) * 0.5, startY);
                points.L(x - (startY - endY) * 0.5, endY);
              }
              else
              {
                points.L(x + bendSize, startY);
                points.L(x, startY - bendSize);
                points.L(x, endY + bendSize);
                points.L(x - bendSize, endY);
              }
            }
            else
            {
              if (endY - startY <= 2d * bendSize)
              {
                points.L(x + (endY - startY) * 0.5, startY);
                points.L(x - (endY - startY) * 0.5, endY);
              }
              else
              {
                points.L(x + bendSize, startY);
                points.L(x, startY + bendSize);
                points.L(x, endY - bendSize);
                points.L(x - bendSize, endY);
              }
            }
          }
        }
        // If every segment was skipped, the rectangle starts at 0 and only the style width gives
        // it size.
        if (minX > maxX)
        {
          return new JZ.ZZ(0d, minY, width, maxY - minY);
        }
        return new JZ.ZZ(minX, minY, Math.Max(width, maxX - minX), maxY - minY);
      }
      return null;
    }

    /// <summary>
    /// Returns true without a realizer or style. Otherwise one of the style's three settings is
    /// compared with MRC.G. R is used when the edge touches a special node, else S for edges found
    /// by isSameLayer, else H, and the checks run in that order.
    /// </summary>
    private bool isStraightRouted(CSC arrangement, KGC edge)
    {
      if (arrangement == null || arrangement.I(edge) == null || arrangement.I(edge).D == null)
      {
        return true;
      }
      JSC styles = arrangement.I(edge).D.Q;
      if (touchesSpecialNode(edge, arrangement))
      {
        return styles.R == MRC.G;
      }
      if (isSameLayer(edge, arrangement))
      {
        return styles.S == MRC.G;
      }
      return styles.H == MRC.G;
    }

    /// <summary>
    /// Compares the endpoints' K values, using the endpoints of the realizer's F edge when there is
    /// one. Any bus node among the up to four endpoints makes it false.
    /// </summary>
    private static bool isSameLayer(KGC edge, CSC arrangement)
    {
      KGC original = arrangement.I(edge).F;
      QHC sourceInfo = arrangement.P(edge.J);
      QHC targetInfo = arrangement.P(edge.Q);
      if (original == null)
      {
        return sourceInfo.K == targetInfo.K;
      }
      QHC originalSourceInfo = arrangement.P(original.J);
      QHC originalTargetInfo = arrangement.P(original.Q);
      if (isBusNode(sourceInfo) || isBusNode(targetInfo)
        || isBusNode(originalSourceInfo) || isBusNode(originalTargetInfo))
      {
        return false;
      }
      return originalSourceInfo.K == originalTargetInfo.K;
    }

    /// <summary>
    /// Returns false for null, so callers may pass endpoint info that does not exist.
    /// </summary>
    private static bool isBusNode(QHC info)
    {
      if (info == null)
      {
        return false;
      }
      return info.YC == CRC.Z;
    }

    /// <summary>
    /// True when either endpoint has kind S or D, or when any endpoint of the edge or of its F edge
    /// is a bus node. Without an F edge the last two are null and count as false.
    /// </summary>
    private static bool touchesSpecialNode(KGC edge, CSC arrangement)
    {
      QHC sourceInfo = arrangement.P(edge.J);
      QHC targetInfo = arrangement.P(edge.Q);
      KGC original = arrangement.I(edge).F;
      QHC originalSourceInfo = original != null ? arrangement.P(original.J) : null;
      QHC originalTargetInfo = original != null ? arrangement.P(original.Q) : null;
      if (sourceInfo.YC == CRC.S || sourceInfo.YC == CRC.D
        || targetInfo.YC == CRC.S || targetInfo.YC == CRC.D)
      {
        return true;
      }
      return isBusNode(sourceInfo) || isBusNode(targetInfo)
        || isBusNode(originalSourceInfo) || isBusNode(originalTargetInfo);
    }

    /// <summary>
    /// For each cluster not of kind GRC.M, finds edges from a node back to one whose W lies in the
    /// range from prevOffset up to but not including the current bucket index. Such edges are
    /// re-routed through nodeSpreader with side ports: P at the current node's end and U at the far
    /// end.
    /// </summary>
    public virtual void rerouteBackwardEdges(OFC graph,
                                              BSC busNodeClusterStructure,
                                              CSC ownarrangement,
                                              VHC nodeSpreader)
    {
      for (int clusterNr = 0;
           clusterNr < busNodeClusterStructure.H();
           clusterNr++)
      {
        MSC busNodeCluster = busNodeClusterStructure.U(clusterNr);
        if (busNodeCluster.K == GRC.M)
        {
          continue;
        }
        // offset counts buckets in this cluster. prevOffset is the last index whose node had kind
        // default or had an edge re-routed; it starts at -1 so that at first every earlier index
        // is in range.
        int offset = 0;
        TGC aY = busNodeCluster.F;
        int prevOffset = -1;
        WCC bucket = aY.UC;
        while (bucket != null)
        {
          DBC aZ = (DBC) bucket.R;
          QHC info = ownarrangement.P(aZ);
          CRC kind = info.YC;
          bool rerouted = false;
          if (kind == default(CRC) || kind == CRC.O || kind == CRC.W || kind == CRC.Z)
          {
            for (WCC l = info.Q; l != null; l = l.P())
            {
              KGC e = (KGC)l.R;
              DBC opp = e.V(aZ);
              QHC oppInfo = ownarrangement.P(opp);
              // For example, offset 4 and prevOffset 2 let far nodes with W of 2 or 3 qualify.
              if (oppInfo.W < offset && prevOffset <= oppInfo.W)
              {
                XHC real = ownarrangement.I(e);
                AWC rel;
                AWC opr;
                bool atSource = e.J == aZ;
                if (atSource)
                {
                  rel = real.W;
                  opr = real.J;
                }
                else
                {
                  rel = real.J;
                  opr = real.W;
                }
                // The port at this node must be missing or have V or Q set, and the far port must
                // be missing or have V or J set; otherwise the edge keeps its ports.
                if (rel == null || rel.V || rel.Q)
                {
                  if (opr == null || opr.V || opr.J)
                  {
                    nodeSpreader.JB(e);
                    if (atSource)
                    {
                      // The bool passed to NB is true for the end that is e.J. Each new port keeps
                      // the O flag of the port it replaces, or false where there was none.
                      nodeSpreader.NB(e, true, AWC.EC(XKC.P, rel != null && rel.O));
                      nodeSpreader.NB(e, false, AWC.EC(XKC.U, opr != null && opr.O));
                    }
                    else
                    {
                      nodeSpreader.NB(e, false, AWC.EC(XKC.P, rel != null && rel.O));
                      nodeSpreader.NB(e, true, AWC.EC(XKC.U, opr != null && opr.O));
                    }
                    rerouted = true;
                  }
                }
              }
            }
          }
          if (kind == default(CRC) || rerouted)
          {
            prevOffset = offset;
          }
          bucket = bucket.P();
          offset++;
        }
      }
    }

    /// <summary>
    /// Writes bend points for the edges registerSegments picked with the same routeUp. Each edge is
    /// added to the graph with XC, given its points and removed again with QC. The segment is read
    /// from segments without a null check, so the edge must have been registered there.
    /// </summary>
    public virtual void applySegments(OFC graph,
                                              ORB segments,
                                              MSC busNodeCluster,
                                              CSC arrangement,
                                              bool routeUp,
                                              double distance)
    {
      for (WCC cell = busNodeCluster.F.UC; cell != null; cell = cell.P())
      {
        DBC node = (DBC)cell.R;
        QHC info = arrangement.P(node);
        if (info.V() > 0)
        {
          for (WCC adj = info.Q; adj != null; adj = adj.P())
          {
            KGC v = (KGC)adj.R;
            if (v.J == node && routeUp == needsPortAssignment(arrangement, v))
            {
              graph.XC(v);
              HAC bendArea = graph.AM(v);
              XHC nodeRealizer = arrangement.I(v);
              if (nodeRealizer.BC == XUC.U)
              {
                graph.QC(v);
              }
              else
              {
                AWC sourcePort = nodeRealizer.W;
                bool sourceAtSide = sourcePort != null && (sourcePort.W == XKC.P || sourcePort.W == XKC.U);
                AWC targetPort = nodeRealizer.J;
                bool targetAtSide = targetPort != null && (targetPort.W == XKC.P || targetPort.W == XKC.U);
                // Straight routing reuses the existing bend points. A side source port moves the
                // first point to the height source M + distance. The edge then runs at the height
                // segments.U(v) and, for a side target port, drops to target M + distance at the
                // last point's G.
                if (isStraightRouted(arrangement, v))
                {
                  double x;
                  if (sourceAtSide)
                  {
                    x = bendArea.U(0).G;
                    bendArea.R(0, x, graph.ZY(v).M + distance);
                  }
                  else
                  {
                    x = graph.ZY(v).G;
                  }
                  if (targetAtSide)
                  {
                    double targetX = bendArea.U(bendArea.P() - 1).G;
                    bendArea.R(bendArea.P() - 1, x, segments.U(v));
                    bendArea.L(targetX, segments.U(v));
                    bendArea.L(targetX, graph.JY(v).M + distance);
                  }
                  else
                  {
                    double targetX = graph.JY(v).G;
                    bendArea.L(x, segments.U(v));
                    bendArea.L(targetX, segments.U(v));
                  }
                }
                else
                {
                  double sourceX = sourceAtSide ? bendArea.U(0).G : graph.ZY(v).G;
                  double targetX = targetAtSide ? bendArea.U(bendArea.P() - 1).G : graph.JY(v).G;
                  JUC style = arrangement.I(v).D;
                  double bendSize = style != null ? style.V / Sqrt2 : 0d;
                  ORB.KRB segment = segments.L(v);
                  // G() == 0 means the ends lie above H. Each end height is H moved away by the
                  // difference between its segment's IC/R or L/PC values.
                  bool upward = segment.G() == 0;
                  double startY = upward ? segment.H - (segment.IC - segment.R) : segment.H + (segment.IC - segment.R);
                  double endY = upward ? segment.H - (segment.L - segment.PC) : segment.H + (segment.L - segment.PC);
                  // The bend points are rebuilt from scratch, running in increasing G order from
                  // the source side or the target side.
                  bendArea.H();
                  bool leftToRight = sourceX < targetX;
                  double firstY = leftToRight ? startY : endY;
                  double lastY = leftToRight ? endY : startY;
                  if (sourceAtSide)
                  {
                    double portY = graph.ZY(v).M + distance;
                    bool bendsLeft = sourcePort.W == XKC.P;
                    double gap = Math.Abs(portY - firstY);
                    // With room for a corner, a side port gets a diagonal of the bend size.
                    // Otherwise the port point is set sideways by the gap, and the vertical point
                    // is added only when the port faces away from the run direction. For example,
                    // bend size 7.07 and a gap of 20 give the full three-point corner.
                    if (gap > bendSize)
                    {
                      bendArea.L(bendsLeft ? sourceX - bendSize : sourceX + bendSize, portY);
                      bendArea.L(sourceX, upward ? portY + bendSize : portY - bendSize);
                      bendArea.L(sourceX, firstY);
                    }
                    else
                    {
                      bendArea.L(bendsLeft ? sourceX - gap : sourceX + gap, portY);
                      if (leftToRight != bendsLeft)
                      {
                        bendArea.L(sourceX, firstY);
                      }
                    }
                  }
                  else
                  {
                    bendArea.L(sourceX, firstY);
                  }
                  // The segment's horizontal run at height H, between its IC and PC values.
                  bendArea.L(leftToRight ? segment.IC : segment.PC, segment.H);
                  bendArea.L(leftToRight ? segment.PC : segment.IC, segment.H);
                  if (targetAtSide)
                  {
                    double portY = graph.JY(v).M + distance;
                    bool bendsRight = targetPort.W == XKC.U;
                    double gap = Math.Abs(portY - lastY);
                    if (gap > bendSize)
                    {
                      bendArea.L(targetX, lastY);
                      bendArea.L(targetX, upward ? portY + bendSize : portY - bendSize);
                      bendArea.L(bendsRight ? targetX + bendSize : targetX - bendSize, portY);
                    }
                    else
                    {
                      if (leftToRight != bendsRight)
                      {
                        bendArea.L(targetX, lastY);
                      }
                      bendArea.L(bendsRight ? targetX + gap : targetX - gap, portY);
                    }
                  }
                  else
                  {
                    bendArea.L(targetX, lastY);
                  }
                }
                graph.QC(v);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the realizer's YC flag. registerSegments and applySegments compare it with routeUp
    /// to split edges into two passes.
    /// </summary>
    public virtual bool needsPortAssignment(CSC arrangement, KGC e)
    {
      XHC repE = arrangement.I(e);
      return repE.YC;
    }

    /// <summary>
    /// Returns the field itself, so callers see later hides and unhides.
    /// </summary>
    public virtual XGC HiddenEdges
    {
      get { return hiddenEdges; }
    }

    /// <summary>
    /// configure writes its distance option through this setter; getSegmentOffset reads the field.
    /// </summary>
    public virtual double EdgeSupportDistance
    {
      get { return edgeSupportDistance; }
      set { edgeSupportDistance = value; }
    }
  }
}
