/*
 * Assigns placed nodes to rows by vertical overlap, derives horizontal lines for each new group
 * from those rows, and works out the band and route line a group may use. PlaceGroups handles
 * groups in array order. For each group, CreateRowLines rebuilds rowByNode and rowCenters through
 * AssignRows from the current placed set, and adds a row with InsertRow when no free row sits
 * beside the group's placed neighbors. The group is then shifted by an offset taken from its lines
 * and joins the placed set, so later groups see it. ComputeArea, used by ComputeRoute, either
 * resizes a node listed in betweenNodes to fill the gap between its edges or picks the position
 * that satisfies the most bounds from edges to placed nodes.
 */
using System;
using System.Collections;

namespace M
{
  /// <summary>
  /// Places groups of nodes on rows between already placed nodes and computes the free band for a group.
  /// </summary>
  internal sealed class RowPlacer
  {
    private double minimumExtent;
    private double extraMargin;
    /// <summary>
    /// Row index of each placed node; it stays valid only until the next AssignRows call replaces
    /// it.
    /// </summary>
    private rS rowByNode;
    /// <summary>
    /// Row centers indexed by row, in the order of the row tops they come from.
    /// </summary>
    private rv rowCenters;
    /// <summary>
    /// Gap kept between the group and placed nodes in ComputeArea's bound and center formulas;
    /// defaults to 30.
    /// </summary>
    private double spacing;
    internal AreaRouter router;
    private double extentFactor = 1d;
    private double maximumExtent = double.MaxValue;

    public RowPlacer()
    {
      spacing = 30d;
      router = new AreaRouter();
    }

    public double Spacing
    {
      get { return spacing; }
      set { spacing = value; }
    }

    public rx PlaceGroups(rH graph, rr[] groups, rr fixedNodes)
    {
      rr placedNodes = new rr(fixedNodes);
      rx linesByGroup = new Ga();
      for (int i = 0; i < groups.Length; i++)
      {
        rr group = groups[i];
        BM lines = CreateRowLines(graph, group, placedNodes);
        linesByGroup.u(group, lines);
        BW line = (BW) lines.Y;
        double offset = line.n.D - graph.S(group.e());
        Sn.h(graph, group.R(), 0d, offset);
        // Joining the placed set here makes the next group's rows and lines account for this
        // group.
        placedNodes.s((rW) group);
      }
      return linesByGroup;
    }

    /// <summary>
    /// Builds the band for the group, then either hands it to the router or, without routing,
    /// returns one horizontal segment at the anchor's height.
    /// </summary>
    public BnL ComputeRoute(rH graph, rr fixedNodes, rr group, rS placedSet, rx edgesByGroup, BS anchor, bool route, GridAreaConstraint constraint, rS betweenNodes, rS nodeSizes)
    {
      rp bounds = graph.gA();
      double minX = ((Bd) bounds).k;
      double maxX = bounds.B;
      rK edges = (rK) edgesByGroup.gn(group);
      AnchoredRect area = ComputeArea(graph, group, placedSet, edges, anchor, constraint, betweenNodes, nodeSizes);
      BnL segments;
      if (route)
      {
        segments = router.f(graph, fixedNodes, group, area, anchor, true);
      }
      else
      {
        segments = new zt(BnU.WDM.B);
        // The segment reaches one graph width past each side, the same horizontal reach as the
        // band: with x from 0 to 100 it runs from -100 to 200.
        BnU.WDM segment = new BnU.WDM(new BS(minX - (maxX - minX), area.Anchor.D), new BS(maxX + (maxX - minX), area.Anchor.D), 0);
        segments.Add(segment);
      }
      return segments;
    }

    /// <summary>
    /// Returns a band three graph widths wide, with one width on each side: x from 0 to 100 gives x
    /// -100 and width 300. Its vertical span and anchor height come from one of the two strategies
    /// below.
    /// </summary>
    public AnchoredRect ComputeArea(rH graph, rr group, rS placedSet, rK edges, BS anchor, GridAreaConstraint constraint, rS betweenNodes, rS nodeSizes)
    {
      rp bounds = graph.gA();
      double minX = ((Bd) bounds).k;
      double maxX = bounds.B;
      double minY = bounds.e;
      double maxY = ((Bd) bounds).l;
      double height = maxY - minY;
      Bd groupBounds = Sn.Z(graph, group.R());
      double groupTop = groupBounds.e;
      // Nodes in betweenNodes take their height and center from the gap between the edges that
      // helper.G and helper.K return, not from bounds.
      if (betweenNodes.z(group.e()))
      {
        FH helper = new FH(graph);
        rF node = group.e();
        rK inEdges = helper.G(node) ?? new rK();
        rK outEdges = helper.K(node) ?? new rK();
        // When the helper yields no edges, the node's own e() and m() edges are used instead.
        if (inEdges.l == 0 && outEdges.l == 0)
        {
          inEdges.s((Bt) node.e());
          outEdges.s((Bt) node.m());
        }
        // upper starts at minY and lower at maxY, so hasUpper and hasLower become true only for an
        // edge value strictly inside that range.
        double upper = minY;
        bool hasUpper = false;
        for (rB cursor = inEdges.m(); cursor.I; cursor.X())
        {
          Bz edge = cursor.x;
          if (graph.S(edge.R) > upper)
          {
            upper = graph.S(edge.R);
            hasUpper = true;
          }
        }
        double lower = maxY;
        bool hasLower = false;
        for (rB cursor = outEdges.m(); cursor.I; cursor.X())
        {
          Bz edge = cursor.x;
          if (graph.S(edge.m) < lower)
          {
            lower = graph.S(edge.m);
            hasLower = true;
          }
        }
        Bp size = (Bp) nodeSizes.I(node);
        double nodeHeight = size.J;
        double available;
        // The gap is used only when both sides exist; otherwise the current node height is passed
        // on.
        if (hasUpper && hasLower)
          available = lower - upper;
        else
          available = nodeHeight;
        double newHeight = rF.ur.ux.M(nodeHeight, available, 68, '\u0016');
        Bp newSize = new Bp(size.Y, newHeight);
        // The new size is written to both nodeSizes and the graph, so readers of either see the
        // same height.
        nodeSizes.E(node, newSize);
        graph.T(node, newSize);
        double center = 0d;
        Bx insetsProvider = graph.gJ(Sv.U);
        rd insets = re.Jr(insetsProvider.I(node));
        // With both sides, the center is the middle of the gap. With one side, the node sits half
        // its height plus spacing plus the matching inset away from that side. With neither, the
        // center stays 0.
        if (hasUpper && hasLower)
          center = upper + (lower - upper) / 2d;
        else if (hasUpper)
          center = upper + newSize.J / 2d + spacing + insets.K;
        else if (hasLower)
          center = lower - newSize.J / 2d - spacing - insets.p;
        return new AnchoredRect(minX - (maxX - minX), center - newHeight / 2d, (maxX - minX) * 3d, newHeight, new BS(anchor.c, center));
      }

      // Offsets record each member's distance from groupTop, so a bound on one edge end is shifted
      // by where the other end sits in the group.
      rS offsets = graph.Mr();
      for (rG nodes = group.R(); nodes.I; nodes.X())
      {
        rF member = nodes.a;
        double offset = graph.i(member).D - groupTop;
        offsets.A(member, offset);
      }
      // Each edge gets one slot. A placed R end gives a lower bound and a placed m end an upper
      // bound, which overwrites the lower one when both ends are placed. Edges with neither end
      // placed leave a null slot that is skipped below.
      Bound[] constraints = new Bound[edges.l];
      int index = 0;
      for (rB cursor = edges.m(); cursor.I; cursor.X())
      {
        Bz edge = cursor.x;
        if (placedSet.z(edge.R))
        {
          double lowerLimit = graph.S(edge.R) + graph.K(edge.R) / 2d + spacing - offsets.v(edge.m);
          constraints[index] = new Bound(lowerLimit, Bound.LowerBound);
        }
        if (placedSet.z(edge.m))
        {
          double sourceHeight = graph.K(edge.R);
          double upperLimit = graph.S(edge.m) - graph.K(edge.m) / 2d - spacing - sourceHeight - offsets.v(edge.R);
          constraints[index] = new Bound(upperLimit, Bound.UpperBound);
        }
        index++;
      }
      graph.NC(offsets);

      // With no bounds, the position stays 0 and both slacks stay the full graph height.
      int bestCount = 0;
      double bestPosition = 0d;
      double bestUpSlack = height;
      double bestDownSlack = height;
      // Each bound value is tried as a candidate. It scores one for every upper bound at or above
      // it and every lower bound at or below it, itself included, and the smallest such distances
      // become its slacks. With lower 10, lower 20 and upper 50, candidate 20 scores 3 with down
      // slack 0 and up slack 30. Candidate 50 also scores 3, but only a strictly higher count
      // replaces the best, so 20 wins.
      for (int i = 0; i < constraints.Length; i++)
      {
        if (constraints[i] == null)
          continue;
        double candidate = constraints[i].Value;
        int count = 0;
        double upSlack = height;
        double downSlack = height;
        for (int j = 0; j < constraints.Length; j++)
        {
          Bound other = constraints[j];
          if (other == null)
            continue;
          if (other.Value >= candidate && other.Kind == Bound.UpperBound)
          {
            double slack = other.Value - candidate;
            if (slack < upSlack)
              upSlack = slack;
            count++;
          }
          if (other.Value <= candidate && other.Kind == Bound.LowerBound)
          {
            double slack = candidate - other.Value;
            if (slack < downSlack)
              downSlack = slack;
            count++;
          }
        }
        if (count > bestCount)
        {
          bestCount = count;
          bestPosition = candidate;
          bestDownSlack = downSlack;
          bestUpSlack = upSlack;
        }
      }
      // The chosen position is shifted by half of groupBounds.Y before the band is built around
      // it.
      bestPosition += groupBounds.Y / 2d;
      // The band runs from downSlack before the position to upSlack after it.
      return new AnchoredRect(minX - (maxX - minX), bestPosition - bestDownSlack, (maxX - minX) * 3d, bestDownSlack + bestUpSlack, new BS(anchor.c, bestPosition));
    }

    /// <summary>
    /// maxRow is the highest row among placed O neighbors, starting at 0. minRow is the lowest row
    /// among placed L neighbors, starting at the last row. Lines go in the rows between them, or
    /// beside one of them when no row fits between.
    /// </summary>
    private BM CreateRowLines(rH graph, rr group, rr placedNodes)
    {
      // All lines share these x end points, from one R before bounds.k to two R after it; only y
      // differs per row.
      double margin = graph.gA().R;
      double left = ((Bd) graph.gA()).k - margin;
      double right = ((Bd) graph.gA()).k + 2d * margin;
      BM lines = new BM();
      int maxRow = 0;
      // Rebuilding the rows here makes rowByNode and rowCenters reflect the nodes placed so far.
      int lastRow = AssignRows(graph, placedNodes);
      int minRow = lastRow;
      int successorCount = 0;
      int predecessorCount = 0;
      for (rG nodes = group.R(); nodes.I; nodes.X())
      {
        rF node = nodes.a;
        for (rG successors = node.O(); successors.I; successors.X())
        {
          rF successor = successors.a;
          if (placedNodes.Contains(successor))
          {
            successorCount++;
            int row = rowByNode.r(successor);
            if (row > maxRow)
              maxRow = row;
          }
        }
        for (rG predecessors = node.L(); predecessors.I; predecessors.X())
        {
          rF predecessor = predecessors.a;
          if (predecessors != null && placedNodes.Contains(predecessor))
          {
            predecessorCount++;
            int row = rowByNode.r(predecessor);
            if (row < minRow)
              minRow = row;
          }
        }
      }
      // No row lies strictly between the two sides, so a single line goes at row minRow - 1 when L
      // neighbors outnumber O neighbors, and at row maxRow + 1 otherwise.
      if (maxRow >= minRow - 1)
      {
        if (successorCount < predecessorCount)
        {
          // Row 0 has no row before it, so one is inserted at the front. Every index then shifts
          // up by one, hence minRow++.
          if (minRow <= 0)
          {
            InsertRow(placedNodes, true, group);
            minRow++;
          }
          double y = re.U((IConvertible) rowCenters.B(minRow - 1));
          lines.Add(new BW(new BS(left, y), new BS(right, y)));
        }
        else
        {
          // When maxRow is already the last row, a row is appended so that row maxRow + 1 exists.
          if (maxRow >= lastRow)
          {
            InsertRow(placedNodes, false, group);
            lastRow++;
          }
          double y = re.U((IConvertible) rowCenters.B(maxRow + 1));
          lines.Add(new BW(new BS(left, y), new BS(right, y)));
        }
      }
      else if (successorCount != 0 || predecessorCount != 0)
      {
        // Each row strictly between gets a line: maxRow 1 and minRow 4 give lines at rows 2 and 3.
        for (int row = maxRow + 1; row < minRow; row++)
        {
          double y = re.U((IConvertible) rowCenters.B(row));
          lines.Add(new BW(new BS(left, y), new BS(right, y)));
        }
        // Without placed successors the first line is dropped, unless it is the only one.
        if (successorCount == 0 && minRow - maxRow > 2)
          lines.P();
      }
      else
      {
        // With no placed neighbors at all, the group gets a line at row 0.
        double y = re.U((IConvertible) rowCenters.B(0));
        lines.Add(new BW(new BS(left, y), new BS(right, y)));
      }
      return lines;
    }

    /// <summary>
    /// Adds one row center before the first row or after the last, spaced like the two outer rows.
    /// With fewer than two rows it uses defaultRowDistance, and with none it starts from 0.
    /// </summary>
    private void InsertRow(rr placedNodes, bool atFront, rr group)
    {
      double distance = defaultRowDistance;
      if (atFront)
      {
        // Every placed node's row index grows by one, so it still points at the same center after
        // the insert at index 0.
        for (rG nodes = placedNodes.R(); nodes.I; nodes.X())
        {
          rF node = nodes.a;
          rowByNode.D(node, rowByNode.r(node) + 1);
        }
        double first = 0d;
        if (rowCenters.Count > 0)
          first = re.U((IConvertible) rowCenters.B(0));
        if (rowCenters.Count > 1)
          distance = re.U((IConvertible) rowCenters.B(1)) - first;
        // Centers 100 and 140 give a new first center at 60.
        rowCenters.y(0, first - distance);
      }
      else
      {
        double last = 0d;
        if (rowCenters.Count > 0)
          last = re.U((IConvertible) rowCenters.B(rowCenters.Count - 1));
        if (rowCenters.Count > 1)
          distance = last - re.U((IConvertible) rowCenters.B(rowCenters.Count - 2));
        rowCenters.Add(last + distance);
      }
    }

    /// <summary>
    /// Sorts nodes by GetTop and sweeps them. A node whose top is past the current row's bottom
    /// starts a new row; otherwise it joins the row and may extend its bottom. Each row's center is
    /// the middle of its span, so spans 0–10, 5–20 and 30–40 give centers 10 and 35 for rows 0 and
    /// 1. Returns the last row index.
    /// </summary>
    private int AssignRows(rH graph, rr nodes)
    {
      int row = 0;
      rowByNode = GM.b();
      rowCenters = new rv();
      rF[] sorted = nodes.T();
      Gd.p(sorted, new TopComparer(this, graph));
      if (sorted != null && sorted.Length > 0)
      {
        double top = graph.j(sorted[0]);
        double bottom = graph.K(sorted[0]) + top;
        rowByNode.D(sorted[0], 0);
        for (int i = 1; i < sorted.Length; i++)
        {
          rF node = sorted[i];
          double nodeTop = GetTop(graph, node);
          double nodeBottom = GetBottom(graph, node);
          if (nodeTop > bottom)
          {
            rowCenters.y(row, top + (bottom - top) / 2d);
            row++;
            top = nodeTop;
            bottom = nodeBottom;
          }
          else if (nodeBottom > bottom)
          {
            bottom = nodeBottom;
          }
          rowByNode.D(node, row);
        }
        rowCenters.y(row, top + (bottom - top) / 2d);
      }
      else
      {
        // With no nodes, a single row 0 is still created, so rowCenters has an entry for
        // CreateRowLines to read.
        rowCenters.y(row, rF.uy.uT.J(0, 923, 'ϵ'));
      }
      return row;
    }

    /// <summary>
    /// Returns the top of a span of length extent centered on the node's bounds: f 0, h 20 and
    /// extent 30 give top -5 and bottom 25. extent comes from h scaled by extentFactor plus twice
    /// extraMargin, combined with minimumExtent and maximumExtent.
    /// </summary>
    protected double GetTop(rH graph, rF node)
    {
      GL bounds = graph.gE(node);
      double extent = rF.ur.ux.M(minimumExtent, BGB.v(maximumExtent, extraMargin * 2d + bounds.h * extentFactor, 745, 750), 505, 'ƫ');
      return bounds.f + 0.5 * (bounds.h - extent);
    }

    protected double GetBottom(rH graph, rF node)
    {
      GL bounds = graph.gE(node);
      double extent = rF.ur.ux.M(minimumExtent, BGB.v(maximumExtent, extraMargin * 2d + bounds.h * extentFactor, 1015, 1008), 373, 'ħ');
      return bounds.f + 0.5 * (bounds.h + extent);
    }

    /// <summary>
    /// Horizontal counterpart of GetTop and GetBottom, built from bounds.c and bounds.B.
    /// </summary>
    protected double GetLeft(rH graph, rF node)
    {
      GL bounds = graph.gE(node);
      double extent = rF.ur.ux.M(minimumExtent, BGB.v(maximumExtent, extraMargin * 2d + bounds.B * extentFactor, 955, 956), 858, '̈');
      return bounds.c + 0.5 * (bounds.B - extent);
    }

    protected double GetRight(rH graph, rF node)
    {
      GL bounds = graph.gE(node);
      double extent = rF.ur.ux.M(minimumExtent, BGB.v(maximumExtent, extraMargin * 2d + bounds.B * extentFactor, 584, 591), 98, '0');
      return bounds.c + 0.5 * (bounds.B + extent);
    }

    /// <summary>
    /// Row gap used by InsertRow when fewer than two rows exist to measure from.
    /// </summary>
    private static double defaultRowDistance = 30d;

    /// <summary>
    /// Orders nodes by their GetTop values, which AssignRows needs for its single sweep.
    /// </summary>
    private sealed class TopComparer : IComparer
    {
      private readonly rH graph;
      private readonly RowPlacer placer;

      public TopComparer(RowPlacer placer, rH graph)
      {
        this.placer = placer;
        this.graph = graph;
      }

      public int Compare(object x, object y)
      {
        return Bj.U(placer.GetTop(graph, (rF) x), placer.GetTop(graph, (rF) y));
      }
    }

    /// <summary>
    /// One limit on a group position. ComputeArea's scoring reads only the LowerBound and
    /// UpperBound kinds.
    /// </summary>
    internal sealed class Bound
    {
      private double value;
      private sbyte kind;

      internal Bound(double value, sbyte kind)
      {
        this.kind = kind;
        this.value = value;
      }

      public sbyte Kind
      {
        get { return kind; }
        set { kind = value; }
      }

      public double Value
      {
        get { return value; }
        set { this.value = value; }
      }

      public static sbyte LowerBound = 0;
      public static sbyte UpperBound = 1;
      public static sbyte Fixed = 2;
      public static sbyte Free = 3;
    }

    /// <summary>
    /// Rectangle that also carries an anchor point, which ComputeArea sets to the chosen position.
    /// </summary>
    public sealed class AnchoredRect : BU
    {
      private BS anchor;

      public AnchoredRect(double x, double y, double width, double height, BS anchor) : base(x, y, width, height)
      {
        this.anchor = anchor;
      }

      public BS Anchor
      {
        get { return anchor; }
        set { anchor = value; }
      }

      /// <summary>
      /// Merges both rectangles through Bd.Ws.E. The result keeps this rectangle's anchor and takes
      /// nothing but bounds from other.
      /// </summary>
      public AnchoredRect Combine(BU other)
      {
        Bd.Ws own = new Bd.Ws(J, F, ((Bp) this).Y, ((Bp) this).J);
        Bd.Ws given = new Bd.Ws(other.J, other.F, ((Bp) other).Y, ((Bp) other).J);
        Bd result = own.E(given);
        return new AnchoredRect(result.x, result.m, result.R, result.Y, Anchor);
      }
    }
  }
}
