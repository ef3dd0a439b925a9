/*
 * Places layers of nodes on horizontal channels between groups of nodes that are already placed. i
 * handles the layers in order: ComputeChannel groups the placed set by overlapping extents, picks
 * lines between the groups holding a layer's upper and lower neighbours, and the layer is then
 * shifted to its first line and joins the placed set. e builds a guide rectangle for a layer,
 * either from the edges of a target node or from a vote over candidate positions, and A turns that
 * guide into segments directly or through LSy.
 */
using System;

namespace p
{
  using System.Collections;

  internal sealed class LSg
  {
    private double sizeLimit;
    private double margin;
    private ny groupIndices;
    private nx groupCenters;
    /// <summary>
    /// Clearance used by e unless changed through a(double); also the spacing AddGroup falls back
    /// to when there are fewer than two group centres.
    /// </summary>
    private static double DefaultDistance = 30.0;
    private double distance;
    internal LSy cje;
    private double scale = 1.0;
    private double maxExtent = 1.7976931348623157E+308;
    public LSg()
    {
      distance = LSg.DefaultDistance;
      cje = new LSy();
    }

    public void a(double value)
    {
      distance = value;
    }

    public double a()
    {
      return distance;
    }

    /// <summary>
    /// newNodeSet starts from d and gains each layer once it is handled, so later layers find the
    /// earlier ones among their placed neighbours. The returned map links each layer to its channel
    /// list.
    /// </summary>
    public nc i(aq b,nn[] c, nn d)
    {
      nn newNodeSet= new nn(d);
      nc Channels = new gT();
      for (int i= 0; i < c.Length; i++)
      {
        nn layer = c[i];
        Lr ChannelLayer = this.ComputeChannel(b,layer,newNodeSet);
        Channels.I(layer, ChannelLayer);
        LP firstChannel = (LP)ChannelLayer.u;
        // shift runs from b.i of the layer's o() node to the E coordinate of the first channel
        // line, and yx.W receives it together with the layer's nodes and 0.0 as the other offset.
        double shift = firstChannel.R.E - b.i(layer.o());
        yx.W(b, layer.p(), 0.0, shift);
        newNodeSet.K((nP)layer);
      }
      return Channels;
    }

    /// <summary>
    /// With circle set, the guide from e goes to LSy.X with its f flag true. Otherwise a single
    /// segment with weight 0 is made at the guide point's E coordinate, running from one p-to-P
    /// width left of p to one width right of P, the same span e gives the guide.
    /// </summary>
    public LSn A(aq b,nn currentLayer,nn nextBundle,ny sources, nc channels, Ly center, bool circle, LSL SOL, ny targetPoints, ny outTargets)
    {
      nW Center = b.nZ();
      double xCenter = ((Lj)Center).p;
      double yCenter = ((Lj)Center).P;
      nk layer = (nk) channels.rK((object)currentLayer);
      LSg.TWp wp = this.e(b,currentLayer,sources,layer,center,SOL,targetPoints, outTargets);
      LSn result = null;
      if (circle)
      {
        result = this.cje.X(b,nextBundle,currentLayer, wp,center, true);
      }
      else
      {
        result = new LTh(LST.TLI.K);
        LST.TLI s = new LST.TLI(new Ly(xCenter - (yCenter - xCenter), wp.a().E), new Ly(yCenter + (yCenter - xCenter), wp.a().E), 0);
        result.Add(s);
      }
      return result;
    }

    /// <summary>
    /// Both branches return a rectangle three p-to-P widths of b.nZ() wide, starting one width left
    /// of p, with the guide point at center.u.
    /// </summary>
    public LSg.TWp e(aq b,nn aLayer,ny sources,nk channels,Ly center,LSL SOL,ny targetPoints, ny outTargets)
    {
      nW Center = b.nZ();
      double xCenter = ((Lj)Center).p;
      double yCenter = ((Lj)Center).P;
      double LeftTopY= Center.T;
      double RightBottomY= ((Lj)Center).D;
      double ymin = RightBottomY - LeftTopY;
      Lj layerp = yx.d(b, aLayer.p());
      double layerHeight = layerp.T;
      if (targetPoints.L((object)aLayer.o()))
      {
        kU graphStructure1 = new kU(b);
        nD node = aLayer.o();
        nk listThatContainsAllEdgesOfNode1 = graphStructure1.ss(node);
        nk listThatContainsAllEdgesOfNode2 = graphStructure1.so(node);
        bool noEdges1 = listThatContainsAllEdgesOfNode1 == null || listThatContainsAllEdgesOfNode1.A == 0;
        bool noEdges2 = listThatContainsAllEdgesOfNode2 == null || listThatContainsAllEdgesOfNode2.A == 0;
        if (noEdges1 && noEdges2)
        {
          listThatContainsAllEdgesOfNode1.K((LU)node.sX());
          listThatContainsAllEdgesOfNode2.K((LU)node.ss());
        }
        // ex becomes the largest b.i over the b ends of the first edge list and ey the smallest
        // over the w ends of the second; f and g record whether either moved off its starting
        // value.
        double ex = LeftTopY;
        bool f = false;
        for (nL it = listThatContainsAllEdgesOfNode1.e(); it.u; it.s())
        {
          LZ z1 = it.X;
          if (b.i(z1.b) > ex)
          {
            ex = b.i(z1.b);
            f = true;
          }
        }
        double ey = RightBottomY;
        bool g = false;
        for (nL it = listThatContainsAllEdgesOfNode2.e(); it.u; it.s())
        {
          LZ z1 = it.X;
          if (b.i(z1.w) < ey)
          {
            ey = b.i(z1.w);
            g = true;
          }
        }
        LW si = (LW)outTargets.n((object)node);
        double height = si.n;
        double space;
        if (f && g)
          space = ey - ex;
        else
          space = height;
        // The node keeps its height unless the gap is smaller: ex=100, ey=160 and height 80 give
        // newHeight 60, y=130 and a rectangle from 100 to 160. The clamped size is written to both
        // outTargets and b.
        double newHeight = System.Math.Min(height, space);
        LW t = new LW(si.K, newHeight);
        outTargets.n((object)node, (object)t);
        b.l(node, t);
        double y = 0.0;
        Lc nodeInfoMap = b.nh(yZ.x);
        nj nodeInfo = nS.EK(nodeInfoMap.n(node));
        // With edges on both sides the guide sits at the middle of the free gap; with one side it sits a
        // node half-height plus distance past that side.
        if (f && g)
          y = ex + (ey - ex) / 2.0;
        else if (f)
          y = ex + t.n / 2.0 + this.distance + nodeInfo.W;
        else if (g)
          y = ey - t.n / 2.0 - this.distance - nodeInfo.L;
        // If neither side has edges, y stays 0. The rectangle is centred on y and is newHeight
        // tall.
        return new LSg.TWp(xCenter - (yCenter - xCenter), y - newHeight / 2.0, (yCenter - xCenter) * 3.0, newHeight, new Ly(center.u, y));
      }

      // A node's offset is its b.U E coordinate minus the T of the layer's yx.d box; each
      // candidate subtracts the offset of the edge's other end.
      ny offsets = b.gn();
      for (ng layerNodes = aLayer.p(); ((LU)layerNodes).u; layerNodes.s())
      {
        nD layerNode = layerNodes.u;
        double offset = b.U(layerNode).E - layerHeight;
        offsets.Q((object)layerNode, offset);
      }
      LSg.TLZ[] channelsVector = new LSg.TLZ[channels.A];
      int point = 0;
      // An edge with a source end gives one candidate, kind E for a source at b and kind j for one
      // at w, and the j candidate overwrites when both ends are sources. An edge with no source
      // end leaves its slot null.
      for (nL cursor = channels.e(); cursor.u; cursor.s())
      {
        LZ pt = cursor.X;
        if (sources.L((object)pt.b))
        {
          double y1 = b.i(pt.b) + b.aM(pt.b) / 2.0 + this.distance - offsets.Q((object)pt.w);
          channelsVector[point] = new LSg.TLZ(y1, LSg.TLZ.E);
        }
        if (sources.L((object)pt.w))
        {
          double a1 = b.aM(pt.b);
          double y1 = b.i(pt.w) - b.aM(pt.w) / 2.0 - this.distance - a1 - offsets.Q((object)pt.b);
          channelsVector[point] = new LSg.TLZ(y1, LSg.TLZ.j);
        }
        point++;
      }
      b.RS(offsets);

      // Each candidate counts every j at or above it and every E at or below it, itself included,
      // and keeps the nearest gap on each side, capped at ymin. Ties keep the earlier one: with E
      // at 50 and 70 and then j at 90, both 70 and 90 reach 3, so 70 wins with above 0 and below
      // 20.
      int bestCount = 0;
      double bestY = 0.0;
      double bestBelow = ymin;
      double bestAbove = ymin;
      for (int i = 0; i < channelsVector.Length; ++i)
      {
        if (channelsVector[i] != null)
        {
          double currentC = channelsVector[i].a();
          int ItemsPassed= 0;
          double below = ymin;
          double above = ymin;
          for (int j = 0; j < channelsVector.Length; j++)
          {
            if (channelsVector[j] != null)
            {
              if (channelsVector[j].a() >= currentC && channelsVector[j].b() == LSg.TLZ.j)
              {
                double gap = channelsVector[j].a() - currentC;
                if (gap < below)
                  below = gap;
                ItemsPassed++;
              }
              if (channelsVector[j].a() <= currentC && channelsVector[j].b() == LSg.TLZ.E)
              {
                double gap = currentC - channelsVector[j].a();
                if (gap < above)
                  above = gap;
                ItemsPassed++;
              }
            }
          }
          if (ItemsPassed > bestCount)
          {
            bestCount = ItemsPassed;
            bestY = currentC;
            bestAbove = above;
            bestBelow = below;
          }
        }
      }
      // bestY gains half the r of the layer box. With no candidates it is only that half, and both
      // gaps stay at ymin.
      bestY += layerp.r / 2.0;
      LSg.TWp p2 = new LSg.TWp(xCenter - (yCenter - xCenter), bestY - bestAbove, (yCenter - xCenter) * 3.0, bestAbove + bestBelow, new Ly(center.u, bestY));
      return p2;
    }

    /// <summary>
    /// Lines run from one E before p of b.nZ() to two E after it. highest is the largest group
    /// index among c's sb neighbours in d; lowest is the smallest among its sM neighbours and
    /// starts at the last group index.
    /// </summary>
    private Lr ComputeChannel(aq b, nn c, nn d)
    {
      double spacing = b.nZ().E;
      double xStart = ((Lj)b.nZ()).p - spacing;
      double xEnd = ((Lj)b.nZ()).p + 2.0 * spacing;
      Lr result = new Lr();
      int highest = 0;
      int groupCount = this.AssignGroups(b,d);
      int lowest = groupCount;
      int upperCount = 0;
      int lowerCount = 0;

      for (ng p0 = c.p(); ((LU)p0).u; p0.s())
      {
        nD v2 = p0.u;
        for (ng upper = v2.sb(); ((LU)upper).u; upper.s())
        {
          nD t = upper.u;
          if (d.Contains(t))
          {
            upperCount++;
            int index = this.groupIndices.J((object)t);
            if (index > highest)
              highest = index;
          }
        }
        for (ng lower = v2.sM(); ((LU)lower).u; lower.s())
        {
          nD t = lower.u;
          if (d.Contains(t))
          {
            lowerCount++;
            int index = this.groupIndices.J((object)t);
            if (index < lowest)
              lowest = index;
          }
        }
      }

      // With no group strictly between the sides, a line is placed on the side with fewer
      // neighbours. It goes at index lowest-1, with a group inserted at the front if lowest is 0,
      // or at highest+1, with a group appended if highest is the last index.
      if (highest >= lowest - 1)
      {
        if (upperCount < lowerCount)
        {
          if (lowest <= 0)
          {
            this.AddGroup(d, true, c);
            lowest++;
          }
          double y1 = System.Convert.ToDouble(this.groupCenters.x(lowest - 1));
          result.Add(new LP(new Ly(xStart, y1), new Ly(xEnd, y1)));
        }
        else
        {
          if (highest >= groupCount)
          {
            this.AddGroup(d, false, c);
          }
          double y1 = System.Convert.ToDouble(this.groupCenters.x(highest + 1));
          result.Add(new LP(new Ly(xStart, y1), new Ly(xEnd, y1)));
        }
      }
      else if (upperCount != 0 || lowerCount != 0)
      {
        // Otherwise every group strictly between the two sides gives a line: highest 1 and lowest
        // 3 give only group 2's centre.
        for (int index = highest + 1; index < lowest; index++)
        {
          double y1 = System.Convert.ToDouble(this.groupCenters.x(index));
          result.Add(new LP(new Ly(xStart, y1), new Ly(xEnd, y1)));
        }
        if (upperCount == 0)
        {
          result.l();
        }
      }
      else
      {
        double y1 = System.Convert.ToDouble(this.groupCenters.x(0));
        result.Add(new LP(new Ly(xStart, y1), new Ly(xEnd, y1)));
      }
      return result;
    }

    /// <summary>
    /// Adds a centre one gap past the chosen end, using the spacing of the two outermost centres on
    /// that side. When c is true, all indices rise by one first, so centres 100 and 140 get 60
    /// inserted as the new group 0.
    /// </summary>
    private void AddGroup(nn b, bool c, nn d)
    {
      double gap = LSg.DefaultDistance; // default
      if (c)
      {
        ng d2 = b.p();
        while (((LU)d2).u)
        {
          nD v = d2.u;
          int e = this.groupIndices.J((object)v) + 1;
          this.groupIndices.J((object)v, e);
          d2.s();
        } // end of while

        double first = 0.0;
        if (groupCenters.get_Count() > 0)
        {
          first = System.Convert.ToDouble(this.groupCenters.x(0));
        }

        if (groupCenters.get_Count() > 1)
        {
          gap = System.Convert.ToDouble(this.groupCenters.x(1)) - first;
        }
        double? dy = new double?(first - gap);
        this.groupCenters.G(0, dy); // insert dy into list at position 0
        return;
      }

      double last = 0.0;
      if (groupCenters.get_Count() > 0)
      {
        last = System.Convert.ToDouble(this.groupCenters.x(groupCenters.get_Count() - 1));
      }
      if (groupCenters.get_Count() > 1)
      {
        double previous = System.Convert.ToDouble(this.groupCenters.x(groupCenters.get_Count() - 2));
        gap = last - previous;
      }
      double? dY2 = new double?(last + gap);
      this.groupCenters.Add(dY2); // add dy2 to end of list
    }

    /// <summary>
    /// Sorts c by p and then sweeps it: a node whose p is within the running group's upper end
    /// joins that group and may raise the end. Otherwise the group is closed with its midpoint as
    /// centre and a new group begins. The return value is the last group index, not the number of
    /// groups.
    /// </summary>
    private int AssignGroups(aq b,nn c)
    {
      int position = 0;
      this.groupIndices = gU.p();
      this.groupCenters = new nx();
      nD[] orderTest = c.T();
      aq CrossMinGraph = b;
      gF.U((System.Array)orderTest, (IComparer)new LSg.TLU(this, CrossMinGraph));
      nD node;
      double mingraph;
      double maxgraph;
      if (orderTest != null && orderTest.Length > 0)
      {
        mingraph = b.l(orderTest[0]);
        maxgraph = b.aM(orderTest[0]) + mingraph;
        this.groupIndices.J((object)orderTest[0], 0);
        for (int i = 1; i < orderTest.Length; i++)
        {
          node = orderTest[i];
          double node1 = this.p(b, node);
          double node2 = this.l(b, node);
          if (node1 <= maxgraph)
          {
            if (node2 > maxgraph)
            {
              maxgraph = node2;
            }
          }
          else
          {
            double center = mingraph + (maxgraph - mingraph) / 2.0;
            this.groupCenters.G(position, (object)center);
            position++;
            mingraph = node1;
            maxgraph = node2;
          }
          this.groupIndices.J((object)node, position);
        }
        double cen = mingraph + (maxgraph - mingraph) / 2.0;
        this.groupCenters.G(position, (object)cen);
      }
      else
      {
        this.groupCenters.G(position, LAQ.TWb.S(0, 187, 225));
      }
      return position;
    }

    /// <summary>
    /// p and l are the low and high ends of an interval of length extent centred on V + R/2 of
    /// b.nv(v), and o and k do the same with u and h. With V=10, R=20 and extent 30, the interval
    /// runs from 5 to 35.
    /// </summary>
    protected double p(aq b, nD v)
    {
      yn dimension = b.nv(v);
      double extent = System.Math.Min(this.sizeLimit, System.Math.Min(this.maxExtent, this.margin * 2.0 + dimension.R * this.scale));
      return dimension.V + 0.5 * (dimension.R - extent);
    }

    protected double l(aq b, nD v)
    {
      yn dimension = b.nv(v);
      double extent = System.Math.Min(this.sizeLimit, System.Math.Min(this.maxExtent, this.margin * 2.0 + dimension.R * this.scale));
      return dimension.V + 0.5 * (dimension.R + extent);
    }

    protected double o(aq b, nD v)
    {
      yn dimension = b.nv(v);
      double extent = System.Math.Min(this.sizeLimit, System.Math.Min(this.maxExtent, this.margin * 2.0 + dimension.h * this.scale));
      return dimension.u + 0.5 * (dimension.h - extent);
    }

    protected double k(aq b, nD v)
    {
      yn dimension = b.nv(v);
      double extent = System.Math.Min(this.sizeLimit, System.Math.Min(this.maxExtent, this.margin * 2.0 + dimension.h * this.scale));
      return dimension.u + 0.5 * (dimension.h + extent);
    }

    /// <summary>
    /// Orders nodes by p through LB.A, which gives the sweep in AssignGroups its order.
    /// </summary>
    private sealed class TLU :IComparer
    {
      private readonly aq graph;

      private readonly LSg owner;

      public TLU(LSg b, aq c)
      {
        this.owner = b;
        this.graph = c;
      }

      public int Compare(object b, object c)
      {
        return LB.A(owner.p(graph, (nD)b), owner.p(graph, (nD)c));
      }
    }

    public sealed class TWp : LM
    {
      private Ly point;

      public TWp(double b, double c, double d, double f,Ly j) : base(b, c, d, f)
      {
        this.point = j;
      }

      public Ly a()
      {
        return this.point;
      }

      public void a(Ly b)  {
        point = b;
      }

      /// <summary>
      /// Combines this rectangle with b through Lj.Ae.t and keeps this guide's point.
      /// </summary>
      public LSg.TWp a(LM b)
      {
        Lj.Ae ae = new Lj.Ae(b_, c_, K, n);
        Lj.Ae ae1 = new Lj.Ae(b.b_, b.c_, b.K, b.n);
        Lj ly2 = ae.t(ae1);
        LSg.TWp yp= new LSg.TWp(ly2.u, ly2.h, ly2.E, ly2.r, a());
        return yp;
      }
    } // end of class TWp

    /// <summary>
    /// One vote candidate from e: a position and a kind, where e reads only the kinds E and j.
    /// </summary>
    internal sealed class TLZ
    {
      private double value;

      private sbyte kind;

      public static sbyte E = 0;

      public static sbyte j = 1;

      public static sbyte Q = 2;

      public static sbyte R = 3;

      internal TLZ(double position,sbyte type)
      {
        kind = type;
        value = position;
      }

      public sbyte b()
      {
        return kind;
      }

      public void a(sbyte type)
      {
        kind = type;
      }

      public double a()
      {
        return value;
      }

      public void a(double position)
      {
        value = position;
      }

    }
  }
}
