/*
 * Routes one edge along a chain of segments, then reshapes each segment around the strip the edge
 * uses. RouteEdge fixes a start and an end point and walks the cells after the list head, choosing
 * one coordinate per segment. It collects the resulting bend points into a list that is stored
 * through SE.ZN, and passes each consecutive pair of points to ProcessSegment. ProcessSegment
 * dispatches on CE() to a vertical or horizontal variant. That variant widens the span by a
 * margin, splits head and tail pieces into new patches, relinks the neighbours and finally calls
 * TSE on the segment's patch. MS maps patches to segments and QS maps segments to patches, and the
 * split helpers register each new piece in both.
 */
namespace A
{
 using System;

 public partial class MYE : JG
 {
  /// <summary>
  /// Moves segment's car or P corner past the span start..end widened by T() on each side.
  /// lowSideHit and highSideHit decide whether current keeps the far side alone or whether a new
  /// beforePart takes the low side; head and tail pieces are then split off and linked.
  /// </summary>
  private void ProcessVerticalSegment(JKC segment, RY start, RY end)
  {
   // A vertical segment here has both points sharing S; otherwise the call throws before any state
   // changes.
   if (start.S != end.S)
   {
    throw new System.ArgumentException("Segment is not vertical.");
   }
   // Slots 0 and 3 hold the segment's own bounds from car and P, and slots 1 and 2 hold the
   // widened span; e.g. start.P=20, end.P=10 and T()=3 give ys = car.P, 7, 23, P.P.
   double[] xs = new double[4];
   double[] ys = new double[4];
   double low = System.Math.Min(start.P, end.P);
   double high = System.Math.Max(start.P, end.P);
   double distance = T();
   ys[0] = segment.car.P;
   ys[1] = low - distance;
   bool headEmpty = this.P(ys, true);
   ys[2] = high + distance;
   ys[3] = segment.P.P;
   bool tailEmpty = this.S(ys, true);
   // The side tests use only start.S, since both endpoints share it.
   xs[0] = segment.car.S;
   xs[1] = start.S - distance;
   bool lowSideHit = this.P(xs, false);
   xs[2] = start.S + distance;
   xs[3] = segment.P.S;
   bool highSideHit = this.S(xs, false);
   UKC beforePart = null;
   MBE neighbours = null;
   UKC current = (UKC)segment;
   // Exactly one branch runs. beforePart stays null in the first two, and the later head and tail
   // else-branches that use it are reached only when neither side was hit.
   if (lowSideHit)
   {
    // The cav links are copied into neighbours before L(true, null) clears that side, so the split
    // pieces can be relinked to them.
    neighbours = new MBE((DES)current.cav);
    current.L(true, (UKC)null);
    current.V(true);
    segment.car = new RY(xs[2], ys[0]);
   }
   else if (highSideHit)
   {
    neighbours = new MBE((DES)current.caw);
    current.L(false, (UKC)null);
    current.V(false);
    segment.P = new RY(xs[1], ys[3]);
   }
   else
   {
    // When neither side is hit, the part from car up to xs[1] becomes beforePart and takes over
    // current's cav links, and current's car moves to xs[2].
    beforePart = new UKC(xs[0], ys[0], xs[1], ys[3], true);
    this.S(segment, (JKC)beforePart);
    this.S(segment, (JKC)beforePart, true);
    this.P(segment, (JKC)beforePart);
    current.L(true, beforePart);
    beforePart.S(true, current.cav);
    segment.car = new RY(xs[2], ys[0]);
   }
   UKC piece;
   // The new piece is linked both ways with current on the hit side, or slotted between beforePart
   // and current otherwise.
   if (!headEmpty)
   {
    piece = (UKC)SplitOffHead(segment, xs, ys, true);
    if (lowSideHit)
    {
     current.P(true, piece);
     piece.P(false, current);
     LinkOverlappingNeighbours(piece, neighbours, true);
    }
    else if (highSideHit)
    {
     current.P(false, piece);
     piece.P(true, current);
     LinkOverlappingNeighbours(piece, neighbours, false);
    }
    else
    {
     beforePart.P(false, piece);
     piece.P(true, beforePart);
     piece.P(false, current);
     current.P(true, piece);
    }
   }
   if (!tailEmpty)
   {
    piece = (UKC)SplitOffTail(segment, xs, ys, true);
    if (lowSideHit)
    {
     current.P(true, piece);
     piece.P(false, current);
     LinkOverlappingNeighbours(piece, neighbours, true);
    }
    else if (highSideHit)
    {
     current.P(false, piece);
     piece.P(true, current);
     LinkOverlappingNeighbours(piece, neighbours, false);
    }
    else
    {
     beforePart.P(false, piece);
     piece.P(true, beforePart);
     piece.P(false, current);
     current.P(true, piece);
    }
   }
   // TSE runs last, after all pieces exist, on the patch still mapped to segment.
   this.TSE((KSE)QS.Q(segment));
  }

  /// <summary>
  /// Links piece on side to each saved neighbour whose EE..SE range overlaps piece's. Both
  /// comparisons are strict, so ranges that only touch stay unlinked. Every caller here reaches
  /// this only after a side hit, so neighbours is set.
  /// </summary>
  private void LinkOverlappingNeighbours(UKC piece, MBE neighbours, bool side)
  {
   for (JU cursor = neighbours.JE(); cursor.O; cursor.G())
   {
    UKC neighbour = (UKC)cursor.SE;
    if (neighbour.EE() < piece.SE() && neighbour.SE() > piece.EE())
    {
     piece.P(side, neighbour);
    }
   }
  }

  /// <summary>
  /// Mirrors ProcessVerticalSegment with S and P swapped: head and tail are measured along S, and
  /// sides along P.
  /// </summary>
  private void ProcessHorizontalSegment(JKC segment, RY start, RY end)
  {
   if (start.P != end.P)
   {
    throw new System.ArgumentException("Segment is not horizontal.");
   }
   double[] xs = new double[4];
   double[] ys = new double[4];
   double low = System.Math.Min(start.S, end.S);
   double high = System.Math.Max(start.S, end.S);
   double distance;
   // The margin is VE unless NE is set, in which case it is half of KE; e.g. KE=6 gives 3.
   if (!NE)
   {
    distance = VE;
   }
   else
   {
    distance = KE / 2d;
   }
   xs[0] = segment.car.S;
   xs[1] = low - distance;
   bool headEmpty = this.P(xs, true);
   xs[2] = high + distance;
   xs[3] = segment.P.S;
   bool tailEmpty = this.S(xs, true);
   ys[0] = segment.car.P;
   ys[1] = start.P - distance;
   bool lowSideHit = this.P(ys, false);
   ys[2] = start.P + distance;
   ys[3] = segment.P.P;
   bool highSideHit = this.S(ys, false);
   UKC beforePart = null;
   MBE neighbours = null;
   UKC current = (UKC)segment;
   if (lowSideHit)
   {
    neighbours = new MBE((DES)current.cav);
    current.L(true, (UKC)null);
    current.V(true);
    segment.car = new RY(xs[0], ys[2]);
   }
   else if (highSideHit)
   {
    neighbours = new MBE((DES)current.caw);
    current.L(false, (UKC)null);
    current.V(false);
    segment.P = new RY(xs[3], ys[1]);
   }
   else
   {
    // beforePart here spans from car to ys[1] across the full S range xs[0]..xs[3].
    beforePart = new UKC(xs[0], ys[0], xs[3], ys[1], false);
    this.S(segment, (JKC)beforePart);
    this.S(segment, (JKC)beforePart, false);
    this.P(segment, (JKC)beforePart);
    current.L(true, beforePart);
    beforePart.S(true, current.cav);
    segment.car = new RY(xs[0], ys[2]);
   }
   UKC piece;
   if (!headEmpty)
   {
    piece = (UKC)SplitOffHead(segment, xs, ys, false);
    if (lowSideHit)
    {
     current.P(true, piece);
     piece.P(false, current);
     LinkOverlappingNeighbours(piece, neighbours, true);
    }
    else if (highSideHit)
    {
     current.P(false, piece);
     piece.P(true, current);
     LinkOverlappingNeighbours(piece, neighbours, false);
    }
    else
    {
     beforePart.P(false, piece);
     piece.P(true, beforePart);
     piece.P(false, current);
     current.P(true, piece);
    }
   }
   if (!tailEmpty)
   {
    piece = (UKC)SplitOffTail(segment, xs, ys, false);
    if (lowSideHit)
    {
     current.P(true, piece);
     piece.P(false, current);
     LinkOverlappingNeighbours(piece, neighbours, true);
    }
    else if (highSideHit)
    {
     current.P(false, piece);
     piece.P(true, current);
     LinkOverlappingNeighbours(piece, neighbours, false);
    }
    else
    {
     beforePart.P(false, piece);
     piece.P(true, beforePart);
     piece.P(false, current);
     current.P(true, piece);
    }
   }
   this.TSE((KSE)QS.Q(segment));
  }

  /// <summary>
  /// For each edge of patch whose other end maps to a segment, calls patch.H.ME on that edge when
  /// bounds.H rejects the other segment's rectangle; patches without a segment are skipped.
  /// </summary>
  internal virtual void TSE(KSE patch)
  {
   if (patch == null)
   {
    return;
   }
   JKC segment = (JKC)this.MS.Q(patch);
   if (segment == null)
   {
    return;
   }
   // bounds takes car as its origin and P minus car as its extent, the same form used for each
   // other segment below.
   JY bounds = new JY.DY(segment.car.S, segment.car.P, segment.P.S - segment.car.S, segment.P.P - segment.car.P);
   for (YBE edges = patch.ME(); edges.O; edges.G())
   {
    KSE otherPatch = edges.PE.W(patch);
    JKC other = (JKC)this.MS.Q(otherPatch);
    if (other != null && !bounds.H(other.car.S, other.car.P, other.P.S - other.car.S, other.P.P - other.car.P))
    {
     patch.H.ME(edges.PE);
    }
   }
  }

  /// <summary>
  /// Creates the piece before the span (slots 0 and 1) as a new patch. The piece gets a copy of
  /// each edge of segment's patch whose neighbour overlaps that range. Returns null without changes
  /// when the range is empty.
  /// </summary>
  private JKC SplitOffHead(JKC segment, double[] xs, double[] ys, bool vertical)
  {
   double[] range = new double[4];
   double[] extent = new double[2];
   sbyte direction;
   JKC piece = null;
   if (!vertical)
   {
    range[0] = xs[0];
    range[1] = xs[1];
    // direction is 8 along S and 1 along P; the same value goes to this.S before the edge copying
    // and to this.P after it.
    direction = 8;
   }
   else
   {
    range[0] = ys[0];
    range[1] = ys[1];
    direction = 1;
   }
   KSE patch = (KSE)QS.Q(segment);
   // Example: range 0..10 builds a piece. A neighbour spanning 5..20 is linked since 5<10 and
   // 20>0, while one spanning 10..20 is not.
   if (range[1] > range[0])
   {
    if (!vertical)
    {
     piece = new UKC(xs[0], ys[1], xs[1], ys[2], false);
    }
    else
    {
     piece = new UKC(xs[1], ys[0], xs[2], ys[1], true);
    }
    this.S(segment, piece, direction);
    KSE piecePatch = AE.IE();
    this.MS.H(piecePatch, piece);
    // The piece is registered in both MS and QS, so later lookups in either direction find it.
    QS.R(piece, piecePatch);
    for (YBE edges = patch.ME(); edges.O; edges.G())
    {
     ABE edge = edges.PE;
     KSE neighbourPatch = edge.W(patch);
     JKC neighbour = (JKC)this.MS.Q(neighbourPatch);
     if (neighbour == null)
     {
      continue;
     }
     if (vertical)
     {
      extent[0] = neighbour.car.P;
      extent[1] = neighbour.P.P;
     }
     else
     {
      extent[0] = neighbour.car.S;
      extent[1] = neighbour.P.S;
     }
     if (extent[0] < range[1] && extent[1] > range[0])
     {
      ABE link = AE.ZE(piecePatch, neighbourPatch);
      // The new link copies the ZS value of the edge it was derived from.
      ZS.H(link, ZS.Q(edge));
     }
    }
    this.P(segment, piece, direction);
   }
   return piece;
  }

  /// <summary>
  /// Works like SplitOffHead for slots 2 and 3 after the span, with direction 4 along S and 2 along
  /// P.
  /// </summary>
  private JKC SplitOffTail(JKC segment, double[] xs, double[] ys, bool vertical)
  {
   double[] range = new double[4];
   double[] extent = new double[2];
   sbyte direction;
   JKC piece = null;
   if (!vertical)
   {
    range[2] = xs[2];
    range[3] = xs[3];
    direction = 4;
   }
   else
   {
    range[2] = ys[2];
    range[3] = ys[3];
    direction = 2;
   }
   KSE patch = (KSE)QS.Q(segment);
   if (range[2] < range[3])
   {
    if (!vertical)
    {
     piece = new UKC(xs[2], ys[1], xs[3], ys[2], false);
    }
    else
    {
     piece = new UKC(xs[1], ys[2], xs[2], ys[3], true);
    }
    this.S(segment, piece, direction);
    KSE piecePatch = AE.IE();
    this.MS.H(piecePatch, piece);
    QS.R(piece, piecePatch);
    for (YBE edges = patch.ME(); edges.O; edges.G())
    {
     ABE edge = edges.PE;
     KSE neighbourPatch = edge.W(patch);
     JKC neighbour = (JKC)this.MS.Q(neighbourPatch);
     if (neighbour == null)
     {
      continue;
     }
     if (vertical)
     {
      extent[0] = neighbour.car.P;
      extent[1] = neighbour.P.P;
     }
     else
     {
      extent[0] = neighbour.car.S;
      extent[1] = neighbour.P.S;
     }
     if (extent[0] < range[3] && extent[1] > range[2])
     {
      ABE link = AE.ZE(piecePatch, neighbourPatch);
      ZS.H(link, ZS.Q(edge));
     }
    }
    this.P(segment, piece, direction);
   }
   return piece;
  }

  private void ProcessSegment(JKC segment, RY start, RY end)
  {
   if (segment.CE())
   {
    ProcessVerticalSegment(segment, start, end);
   }
   else
   {
    ProcessHorizontalSegment(segment, start, end);
   }
  }

  /// <summary>
  /// Replaces the list with first, its nearest neighbouring segment, then first again. Nearness
  /// compares G() for CE segments or O() otherwise, and only the first entry of segments is read.
  /// Ties keep the earlier neighbour because the test is strict. Throws if no neighbour patch maps
  /// to a segment.
  /// </summary>
  private MBE CreateSpecialCaseSegments(MBE segments)
  {
   JKC closest = null;
   JKC first = (JKC)segments.W;
   bool vertical = first.CE();
   double position = vertical ? first.G() : first.O();
   KSE patch = (KSE)QS.Q(first);
   double bestDistance = double.MaxValue;
   for (REE neighbours = patch.HE(); neighbours.O; neighbours.G())
   {
    JKC candidate = (JKC)this.MS.Q(neighbours.RE);
    if (candidate == null)
    {
     continue;
    }
    double candidatePosition = vertical ? candidate.G() : candidate.O();
    if (System.Math.Abs(position - candidatePosition) < bestDistance)
    {
     closest = candidate;
     bestDistance = System.Math.Abs(position - candidatePosition);
    }
   }
   if (closest == null)
   {
    throw new System.InvalidOperationException("Sightpatch missing for special case treatment");
   }
   MBE result = new MBE();
   result.M((object)first);
   result.M((object)closest);
   result.M((object)first);
   return result;
  }

  private void RouteEdge(ABE edge, MBE segments)
  {
   this.RouteEdge(edge, segments, true);
  }

  /// <summary>
  /// Builds the point list for edge: start, one point per later cell, then end. Unless
  /// processSegments is false, it processes each segment between consecutive points. It then stores
  /// the points through SE.ZN, updates the port records and ends with RSE.
  /// </summary>
  private void RouteEdge(ABE edge, MBE segments, bool processSegments)
  {
   MBE points = new MBE();
   NPC edgeInfo = (NPC)JS.Q(edge);
   RY reference = this.S(edge);
   ME = edge;
   RY sourcePoint = null;
   RY targetPoint = null;
   // A single segment gets both candidates up front, with FS true for the source-side call and
   // false for the target-side one.
   if (segments.Count == 1)
   {
    JKC single = (JKC)segments.W;
    FS = true;
    RY sourceCandidate = this.S(edge.O, single, reference);
    FS = false;
    RY targetCandidate = this.S(edge.G, single, reference);
    // When T fixes only one end, the other end keeps its candidate's coordinate along the segment,
    // takes the fixed point's crossing coordinate, and is then marked through P. Example: CE
    // segment, YN=(4,0) and target candidate (9,30) give target (4,30).
    if (edgeInfo.T(true) && !edgeInfo.T(false))
    {
     sourcePoint = sourceCandidate;
     if (single.CE())
     {
      targetPoint = new RY(SE.YN(edge).S, targetCandidate.P);
     }
     else
     {
      targetPoint = new RY(targetCandidate.S, SE.YN(edge).P);
     }
     edgeInfo.P(false, true);
    }
    else if (!edgeInfo.T(true) && edgeInfo.T(false))
    {
     if (single.CE())
     {
      sourcePoint = new RY(SE.ON(edge).S, sourceCandidate.P);
     }
     else
     {
      sourcePoint = new RY(sourceCandidate.S, SE.ON(edge).P);
     }
     targetPoint = targetCandidate;
     edgeInfo.P(true, true);
    }
    else
    {
     sourcePoint = sourceCandidate;
     targetPoint = targetCandidate;
    }
    // If both ends are fixed but not aligned on the crossing coordinate, the single segment is
    // replaced by the three-entry special-case list.
    if (edgeInfo.T(true) && edgeInfo.T(false))
    {
     bool aligned = single.CE() ? SE.YN(edge).S == SE.ON(edge).S : SE.YN(edge).P == SE.ON(edge).P;
     if (!aligned)
     {
      segments = CreateSpecialCaseSegments(segments);
     }
    }
   }

   JKC current = (JKC)segments.W;
   RY start;
   // Start comes from the fixed point, then from sourcePoint when K(true), and is computed
   // otherwise; sourcePoint is set only in the single-segment case above.
   if (edgeInfo.T(true))
   {
    start = SE.YN(edge);
   }
   else if (edgeInfo.K(true))
   {
    start = sourcePoint;
   }
   else
   {
    FS = true;
    if (segments.Count != 1)
    {
     start = this.S(edge.O, current, reference);
    }
    else
    {
     start = this.S(edge.O, edge.G, current, reference);
    }
   }
   JKC previous = current;
   SE.GN(edge, start);
   points.M((object)start);
   // x and y hold the running coordinates, and each middle cell overwrites one of them.
   double x = start.S;
   double y = start.P;
   JKC last = (JKC)segments.CE;
   RY end;
   if (edgeInfo.T(false))
   {
    end = SE.ON(edge);
   }
   else if (edgeInfo.K(false))
   {
    end = targetPoint;
   }
   else
   {
    FS = false;
    RY lastPoint = this.S(edge.G, last, reference);
    // With one segment and any of these flags, end is aligned to start; e.g. CE segment, start
    // (3,7) and lastPoint (9,20) give end (3,20).
    if (segments.Count == 1 && (GP || (WP && OP) || YP))
    {
     end = last.CE() ? new RY(x, lastPoint.P) : new RY(lastPoint.S, y);
    }
    else
    {
     end = lastPoint;
    }
   }

   RY point = start;
   // Walks from the cell after LE. Each cell except the last gets a chosen coordinate, and the
   // previous segment is processed from its entry point to the new point.
   for (QEE cell = segments.LE.T(); cell != null; cell = cell.T())
   {
    previous = current;
    RY previousPoint = point;
    current = (JKC)cell.K;
    bool sameSide = HasNeighboursOnSameSide(cell, start, end);
    if (cell.T() == null)
    {
     // The last cell takes its coordinate from end, so the final leg meets it.
     point = current.CE() ? new RY(end.S, y) : new RY(x, end.P);
    }
    else
    {
     bool towardsNearestEnd = WP || (YP && sameSide);
     if (current.CE())
     {
      // nearerToStart compares the distances of car and P to reference; e.g. car.S=10, P.S=50 and
      // reference.S=15 give true, so without NE x becomes 10+VE.
      bool nearerToStart = System.Math.Abs(current.car.S - reference.S) <= System.Math.Abs(current.P.S - reference.S);
      if (NE)
      {
       if (towardsNearestEnd)
       {
        x = this.S(current, true, nearerToStart);
       }
       else if (GP || YP)
       {
        x = T(current);
       }
       else
       {
        x = this.S(current, true, true);
       }
      }
      else
      {
       if (towardsNearestEnd)
       {
        x = nearerToStart ? current.car.S + VE : current.P.S - VE;
       }
       else if (GP || YP)
       {
        x = R(current);
       }
       else
       {
        x = current.car.S + VE;
       }
      }
     }
     else
     {
      bool nearerToStart = System.Math.Abs(current.car.P - reference.P) <= System.Math.Abs(current.P.P - reference.P);
      if (NE)
      {
       if (towardsNearestEnd)
       {
        y = this.S(current, false, nearerToStart);
       }
       else if (GP || YP)
       {
        y = T(current);
       }
       else
       {
        y = this.S(current, false, true);
       }
      }
      else
      {
       if (towardsNearestEnd)
       {
        y = nearerToStart ? current.car.P + VE : current.P.P - VE;
       }
       else if (GP || YP)
       {
        y = R(current);
       }
       else
       {
        y = current.car.P + VE;
       }
      }
     }
     point = new RY(x, y);
    }
    points.M((object)point);
    // For a K segment, points keeps the unshifted point. The copy carried on as the next
    // previousPoint and passed to ProcessSegment is moved to 2*T()+1 short of end on
    // previousPoint's side; e.g. T()=2, end.S=100 and previousPoint.S=40 give S=95.
    if (current.K)
    {
     if (current.CE())
     {
      point = previousPoint.S < end.S ? new RY(end.S - 2d * T() - 1d, y) : new RY(end.S + 2d * T() + 1d, y);
     }
     else
     {
      point = previousPoint.P < end.P ? new RY(x, end.P - 2d * T() - 1d) : new RY(x, end.P + 2d * T() + 1d);
     }
    }
    // Segments flagged K are never processed; F() triggers K(previous) before processing.
    if (processSegments && !previous.K)
    {
     if (((UKC)previous).F())
     {
      K(previous);
     }
     ProcessSegment(previous, previousPoint, point);
    }
   }

   SE.WN(edge, end);
   points.M((object)end);
   // previous is now the second-to-last segment. If it was K, point moves 2*T()+1 toward end
   // before the last segment is processed.
   if (previous.K && !last.K)
   {
    if (previous.CE())
    {
     point = point.S > end.S ? new RY(point.S - 2d * T() - 1d, point.P) : new RY(point.S + 2d * T() + 1d, point.P);
    }
    else
    {
     point = point.P > end.P ? new RY(point.S, point.P - 2d * T() - 1d) : new RY(point.S, point.P + 2d * T() + 1d);
    }
   }
   if (processSegments && !last.K)
   {
    if (((UKC)last).F())
    {
     K(last);
    }
    ProcessSegment(last, point, end);
   }
   SE.ZN(edge, points);
   // Ports recorded for a fixed end get that end's S or P, depending on each port's CE().
   if (edgeInfo.T(true))
   {
    RY source = SE.YN(edge);
    for (JU cursor = edgeInfo.P(true).JE(); cursor.O; cursor.G())
    {
     UKC port = (UKC)((NPC.CPC)cursor.SE).S;
     port.P(edge, port.CE() ? source.S : source.P, true);
    }
   }
   if (edgeInfo.T(false))
   {
    RY target = SE.ON(edge);
    for (JU cursor = edgeInfo.P(false).JE(); cursor.O; cursor.G())
    {
     UKC port = (UKC)((NPC.CPC)cursor.SE).S;
     port.P(edge, port.CE() ? target.S : target.P, false);
    }
   }
   RSE(edge, segments);
  }

  /// <summary>
  /// Returns true when the segments two cells before and two cells after lie strictly on the same
  /// side of this segment's position; start or end stand in when those cells are missing. First and
  /// last cells return false. Example: position 10 with before 5 and after 7 gives true, while
  /// before 10 gives false.
  /// </summary>
  private bool HasNeighboursOnSameSide(QEE cell, RY start, RY end)
  {
   JKC segment = (JKC)cell.K;
   bool vertical = segment.CE();
   double position = vertical ? segment.O() : segment.G();
   if (cell.T() == null || cell.R() == null)
   {
    return false;
   }
   double before;
   QEE previousCell = cell.R().R();
   if (previousCell != null)
   {
    JKC previous = (JKC)previousCell.K;
    before = vertical ? previous.O() : previous.G();
   }
   else
   {
    before = vertical ? start.T : start.R;
   }
   double after;
   QEE nextCell = cell.T().T();
   if (nextCell != null)
   {
    JKC next = (JKC)nextCell.K;
    after = vertical ? next.O() : next.G();
   }
   else
   {
    after = vertical ? end.T : end.R;
   }
   return (before > position && after > position) || (before < position && after < position);
  }
 }
}
