/*
 * Supplies the force, movement, heat and bounds parts of a generic force-directed layout. Each of
 * the three cXH forces receives a node, the context and a result, writes into that result and
 * returns it. NodeDisplacement turns a node's h7 force into a move scaled by the square root of
 * h6, and HeatUpdater adjusts h6 per node from how the force direction changes, keeping a
 * ForceHistory for each node. EdgeLengthInitializer and EllipseBoundsHandler are cHN callbacks
 * that act on the whole layout data.
 */
using System;

namespace y.layout.organic.generic
{
  internal sealed class EdgeAttractionForce : cXH
  {
    private int exponent = 1;

    public int Exponent
    {
      get { return exponent; }
      set { exponent = value; }
    }

    /// <summary>
    /// Starts from XV, then passes one vector per non-loop edge to KE, pointing toward the edge's
    /// other end. Exponent 1 gives magnitude distance/L and exponent 2 gives (distance/L)², while
    /// other exponents use cFF.C; with L 50 and distance 100 these give 2 and 4.
    /// </summary>
    public cHS KK(cHO node, cHe context, cHr result)
    {
      Hg graphNode = node.h8();
      cHS position = node.h0();
      result.XV();
      for (HK edges = graphNode.j(); edges.j; edges.G())
      {
        Hd edge = edges.Q;
        Hg opposite = edge.C(graphNode);
        if (opposite == graphNode)
        {
          continue;
        }
        cFc layoutData = context.d();
        cHO oppositeInfo = layoutData.GP(opposite);
        double edgeLength = layoutData.GF(edge).am();
        cHS oppositePosition = oppositeInfo.h0();
        double dx = oppositePosition.ex() - position.ex();
        double dy = oppositePosition.ez() - position.ez();
        double dz = oppositePosition.e1() - position.e1();
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        // Nearly coincident ends have no usable direction and are skipped. A zero edge length
        // becomes 0.001 so the factor stays finite.
        if (distance < 0.001)
        {
          continue;
        }
        if (edgeLength == 0d)
        {
          edgeLength = 0.001;
        }
        double factor;
        switch (exponent)
        {
          case 1:
            factor = 1d / edgeLength;
            break;
          case 2:
            factor = distance / (edgeLength * edgeLength);
            break;
          default:
            factor = cFF.C(distance / edgeLength, exponent) / distance;
            break;
        }
        result.KE(dx * factor, dy * factor, dz * factor);
      }
      return result;
    }
  }

  internal sealed class NodeRepulsionForce : cXH
  {
    private int exponent = 2;

    public int Exponent
    {
      get { return exponent; }
      set { exponent = value; }
    }

    /// <summary>
    /// Sums a push away from each other node whose hx() is false. gap is the distance minus both
    /// ia() values, clamped to at least 0.001, so overlapping nodes get a large but finite push.
    /// With p from context.b(), exponent 2 gives magnitude p²/gap² and exponent 1 gives p/gap; p
    /// 100 and gap 50 give 4 and 2.
    /// </summary>
    public cHS KK(cHO node, cHe context, cHr result)
    {
      Hg graphNode = node.h8();
      cHS position = node.h0();
      cFc layoutData = context.d();
      double radius = node.ia();
      for (HN nodes = layoutData.@do().Hg(); nodes.j; nodes.G())
      {
        Hg other = nodes.W;
        if (other == graphNode)
        {
          continue;
        }
        cHO otherInfo = layoutData.GP(other);
        if (otherInfo.hx())
        {
          continue;
        }
        cHS otherPosition = otherInfo.h0();
        double dx = position.ex() - otherPosition.ex();
        double dy = position.ez() - otherPosition.ez();
        double dz = position.e1() - otherPosition.e1();
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        if (distance == 0d)
        {
          continue;
        }
        double otherRadius = otherInfo.ia();
        double gap = Math.Max(distance - (radius + otherRadius), 0.001);
        double preferredDistance = context.b();
        double factor;
        switch (exponent)
        {
          case 1:
            factor = preferredDistance / (gap * distance);
            break;
          case 2:
            factor = preferredDistance * preferredDistance / (gap * gap * distance);
            break;
          default:
            factor = cFF.C(preferredDistance / gap, exponent) / distance;
            break;
        }
        result.KE(dx * factor, dy * factor, dz * factor);
      }
      return result;
    }
  }

  internal sealed class CenterForce : cXH
  {
    public cHS KK(cHO node, cHe context, cHr result)
    {
      cHS center = context.d().dj();
      center.XS(node.h0(), result);
      return result;
    }
  }

  internal sealed class LayoutInfoAccessor : cXp
  {
    /// <summary>
    /// A cast that does not match throws InvalidCastException: Xq takes only Hg and XT only Hd.
    /// </summary>
    public override cHg.Dey Xq(cHg layoutData, object node)
    {
      return layoutData.Gy((Hg)node);
    }

    public override cHg.Dez XT(cHg layoutData, object edge)
    {
      return layoutData.Gy((Hd)edge);
    }
  }

  internal sealed class NodeDisplacement : cXB
  {
    private double factor;

    internal NodeDisplacement() : this(100d)
    {
    }

    internal NodeDisplacement(double factor)
    {
      this.factor = factor;
    }

    public double Factor
    {
      get { return factor; }
      set { factor = value; }
    }

    /// <summary>
    /// Leaves the node unchanged when h6 is 0, h9 is 1 or the force's eu() is true. Otherwise
    /// result receives the force, then Xr, then DK with (1 - h9)·√h6·factor, and goes to node.b.
    /// With h6 0.25, h9 0 and factor 100 the DK value is 50.
    /// </summary>
    public void Kl(cHg.Dey node, cHe context, cHr result)
    {
      if (node.h6() == 0d)
      {
        return;
      }
      if (node.h9() == 1d)
      {
        return;
      }
      double temperature = Math.Sqrt(node.h6());
      if (temperature == 0d)
      {
        return;
      }
      cHS force = node.h7();
      if (force.eu())
      {
        return;
      }
      result.KA(force.ex(), force.ez(), force.e1());
      result.Xr();
      result.DK((1d - node.h9()) * temperature * factor);
      node.b((cHS)result);
    }
  }

  internal sealed class HeatUpdater : cXQ
  {
    internal double positiveConsistentFactor;
    internal double positiveChangedFactor;
    internal double negativeConsistentFactor;
    internal double negativeChangedFactor;
    private XV histories;

    /// <summary>
    /// The parameter order is positiveChanged 0.009, positiveConsistent 0.039, negativeChanged
    /// 0.01, negativeConsistent 0.04, which differs from the field order.
    /// </summary>
    internal HeatUpdater() : this(0.009000000000000001, 0.039, 0.01, 0.04)
    {
    }

    internal HeatUpdater(double positiveChanged, double positiveConsistent, double negativeChanged, double negativeConsistent)
    {
      histories = new Xj();
      negativeChangedFactor = negativeChanged;
      positiveConsistentFactor = positiveConsistent;
      positiveChangedFactor = positiveChanged;
      negativeConsistentFactor = negativeConsistent;
    }

    /// <summary>
    /// Nodes whose h9 is 1 get 0. Others get h6 plus GetHeatChange, clamped to [0, 1], so 0.99 plus
    /// 0.0195 gives 1.
    /// </summary>
    public double XE(cHO node, cHe context)
    {
      if (node.h9() == 1d)
      {
        return 0d;
      }
      double change = GetHeatChange(node);
      double heat = node.h6() + change;
      return Math.Max(0d, Math.Min(heat, 1d));
    }

    /// <summary>
    /// Records h7 first, because both cosines depend on it. If the new and previous cosines do not
    /// have opposite signs (a zero counts as agreeing), a consistent factor applies, otherwise a
    /// changed one, chosen by the new cosine's sign. Cosine 0.5 after 0.8 gives 0.039·0.5 = 0.0195,
    /// and -0.5 after 0.8 gives 0.01·-0.5 = -0.005.
    /// </summary>
    internal double GetHeatChange(cHO node)
    {
      ForceHistory history = GetHistory(node);
      history.CurrentForce = node.h7();
      double cosine = history.Cosine;
      double previousCosine = history.PreviousCosine;
      if (previousCosine * cosine >= 0d)
      {
        if (cosine > 0d)
        {
          return positiveConsistentFactor * cosine;
        }
        return negativeConsistentFactor * cosine;
      }
      if (cosine > 0d)
      {
        return positiveChangedFactor * cosine;
      }
      return negativeChangedFactor * cosine;
    }

    /// <summary>
    /// Creates a history on first use and stores it under the node, so it persists across calls on
    /// this updater.
    /// </summary>
    internal ForceHistory GetHistory(cHO node)
    {
      ForceHistory history = (ForceHistory)histories.NA(node);
      if (history == null)
      {
        history = new ForceHistory();
        histories.P(node, history);
      }
      return history;
    }

    internal sealed class ForceHistory
    {
      private cHr current;
      private cHr previous;
      private double cosine;
      private double previousCosine;

      public ForceHistory()
      {
        current = new cXi();
        previous = new cXi();
      }

      public double LastCosine
      {
        get { return previousCosine; }
      }

      public cHS PreviousForce
      {
        get { return previous; }
      }

      public cHS CurrentForce
      {
        get { return current; }
        // previous is filled from current before current is overwritten. Reversing these steps
        // would make the two vectors equal, and the cosine 1 whenever both are non-zero.
        set
        {
          previous.ey(current.ex());
          previous.e0(current.ez());
          previous.e2(current.e1());
          current.ey(value.ex());
          current.e0(value.ez());
          current.e2(value.e1());
          UpdateCosine();
        }
      }

      /// <summary>
      /// Shifts the old cosine into previousCosine, then stores the dot product divided by both XI
      /// lengths, or 0 when either length is 0.
      /// </summary>
      private void UpdateCosine()
      {
        previousCosine = cosine;
        double currentLength = current.XI();
        double previousLength = previous.XI();
        if (currentLength == 0d || previousLength == 0d)
        {
          cosine = 0d;
          return;
        }
        cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength);
      }

      public double Cosine
      {
        get { return cosine; }
      }

      public double PreviousCosine
      {
        get { return previousCosine; }
      }
    }
  }

  internal sealed class EdgeLengthInitializer : cHN
  {
    private cHp layouter;

    internal EdgeLengthInitializer(cHp layouter)
    {
      this.layouter = layouter;
    }

    /// <summary>
    /// Only edges whose al() is 0 or 50 change. They get the positive integer the cHp.w provider
    /// gives, or layouter.q() when there is no provider or the value is zero or negative.
    /// </summary>
    public void So(cHe context, cHg layoutData)
    {
      HV edgeLengths = layoutData.@do().Nc(cHp.w);
      for (HK edges = layoutData.@do().Hq(); edges.j; edges.G())
      {
        Hd edge = edges.Q;
        cHg.Dez edgeInfo = (cHg.Dez)layoutData.GF(edge);
        if (edgeInfo.al() == 0d || edgeInfo.al() == 50d)
        {
          double length = layouter.q();
          if (edgeLengths != null)
          {
            int value = edgeLengths.M(edge);
            if (value > 0)
            {
              length = value;
            }
          }
          edgeInfo.a(length);
        }
      }
    }
  }

  internal sealed class EllipseBoundsHandler : cHN
  {
    private double centerX;
    private double centerY;
    private double radiusX;
    private double radiusY;

    public EllipseBoundsHandler(double centerX, double centerY, double radiusX, double radiusY)
    {
      this.centerX = centerX;
      this.centerY = centerY;
      this.radiusX = radiusX;
      this.radiusY = radiusY;
    }

    /// <summary>
    /// Nodes whose h9 is 1 go to hider.KN before ScaleIntoBounds, and hider.d runs after it.
    /// </summary>
    public void So(cHe context, cHg layoutData)
    {
      Xa graph = layoutData.@do();
      XQ hider = new XQ(graph);
      Ht fixedNodes = new Ht();
      for (HN nodes = graph.Hg(); nodes.j; nodes.G())
      {
        Hg node = nodes.W;
        if (layoutData.Gy(node).h9() == 1d)
        {
          fixedNodes.Add(node);
        }
      }
      hider.KN(fixedNodes);
      ScaleIntoBounds(context, layoutData);
      hider.d();
    }

    /// <summary>
    /// Takes the smallest ComputeScale result over all four corners of every node, starting at 1.
    /// If that is below 1, each position is pulled toward the ellipse centre by it: with centre x 0
    /// and scale 0.5, x 200 becomes 100.
    /// </summary>
    private void ScaleIntoBounds(cHe context, cHg layoutData)
    {
      double scale = 1d;
      Xa graph = layoutData.@do();
      for (HN nodes = graph.Hg(); nodes.j; nodes.G())
      {
        cHO nodeInfo = layoutData.GP(nodes.W);
        double halfWidth = nodeInfo.h5() * 0.5;
        double x = nodeInfo.h1();
        double halfHeight = nodeInfo.h4() * 0.5;
        double y = nodeInfo.h2();
        scale = Math.Min(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight));
        scale = Math.Min(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight));
        scale = Math.Min(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight));
        scale = Math.Min(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight));
        // ComputeScale never returns below 0, so once scale reaches 0 no later node can lower it.
        if (scale == 0d)
        {
          break;
        }
      }
      // Written as a negation so that a NaN scale also leaves nodes unmoved.
      if (!(scale < 1d))
      {
        return;
      }
      for (HN nodes = graph.Hg(); nodes.j; nodes.G())
      {
        cHg.Dey nodeInfo = layoutData.Gy(nodes.W);
        double x = nodeInfo.h1();
        double y = nodeInfo.h2();
        nodeInfo.g(centerX + (x - centerX) * scale);
        nodeInfo.f(centerY + (y - centerY) * scale);
      }
    }

    /// <summary>
    /// Divides by the radii so the ellipse becomes the unit circle, and a corner inside it returns
    /// 1. Otherwise the line from the point (x, y) to the corner is tested against the circle, and
    /// a negative or NaN discriminant returns 0. The result is (distance - gap)/distance when the
    /// gap from the corner to the intersection is below the point's own distance from the centre,
    /// and 0 otherwise.
    /// </summary>
    internal static double ComputeScale(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY)
    {
      double cornerX = x + offsetX;
      double cornerY = y + offsetY;
      double relativeCornerX = (cornerX - centerX) / radiusX;
      double relativeCornerY = (cornerY - centerY) / radiusY;
      double squaredCornerDistance = relativeCornerX * relativeCornerX + relativeCornerY * relativeCornerY;
      if (squaredCornerDistance <= 1d)
      {
        return 1d;
      }
      double relativeX = (x - centerX) / radiusX;
      double relativeY = (y - centerY) / radiusY;
      double distance = Math.Sqrt(relativeX * relativeX + relativeY * relativeY);
      double deltaX = relativeCornerX - relativeX;
      double deltaY = relativeCornerY - relativeY;
      double startX = relativeCornerX - deltaX;
      double startY = relativeCornerY - deltaY;
      double endX = deltaX + startX;
      double endY = deltaY + startY;
      double radius = 1d;
      double squaredLength = startX * startX + startY * startY;
      double determinant = deltaX * endY - endX * deltaY;
      double discriminant = radius * radius * squaredLength - determinant * determinant;
      if (!(discriminant >= 0d))
      {
        return 0d;
      }
      double root = Math.Sqrt(discriminant);
      double intersectionX = (determinant * startY + startX * root) / squaredLength;
      double intersectionY = (-determinant * startX + startY * root) / squaredLength;
      double gapX = intersectionX - relativeCornerX;
      // With radius 1, -1 + radius is 0, so gapY is just the y difference.
      double gapY = -1d + radius + intersectionY - relativeCornerY;
      double gap = Math.Sqrt(gapX * gapX + gapY * gapY);
      if (gap < distance)
      {
        return (distance - gap) / distance;
      }
      return 0d;
    }
  }
}
