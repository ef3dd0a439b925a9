/*
 * Places a node's children around it as close as it can to per-edge preferred angles, extending
 * the base HLU behaviour. Calling T(angles, order) stores the angle table and switches this path
 * on. After that, MQU uses it for nodes that T(node) accepts and leaves the rest to the base
 * class. MQU repeatedly packs the children into a sector and measures their worst deviation from
 * the preferred angles. While that deviation is over tolerance, it grows child weights, widens the
 * sector or loosens the tolerance.
 */
namespace A{
using System;

internal class SLU : HLU {
  private const int MinWeightLimit = 10000;
  internal BB abg;
  internal DB abh;
  internal DB Q;
  internal bool W;
  private bool orderFixed;
  /// <summary>
  /// Largest allowed deviation from a preferred angle, starting at 90; MQU works on a copy, so
  /// loosening it there does not persist.
  /// </summary>
  internal double D;
  public SLU() {
    D = 90;
  }
  public virtual DB O() {
    return Q;
  }
  public virtual void T(DB map) {
    Q = map;
  }
  public virtual bool U() {
    return orderFixed;
  }
  public virtual void T(bool value) {
    orderFixed = value;
  }
  /// <summary>
  /// When ZP is set, children are sorted by their Q values, highest first, instead of by the base
  /// rule.
  /// </summary>
  protected override void IQU(FP node) {
    if (orderFixed) {
      return;
    }
    else if (ZP) {
      System.Collections.IComparer comparer = new NodeValueComparer(this);
      node.TE(comparer);
    }
    else {
      base.IQU(node);
    }
  }
  internal virtual void T(double value) {
    D = value;
  }
  internal virtual double T() {
    return D;
  }
  /// <summary>
  /// Setting W is what lets T(node) accept nodes, so MQU ignores the angle table until this has
  /// run. The order argument is only stored.
  /// </summary>
  internal virtual void T(DB angles, BB order) {
    abg = order;
    abh = angles;
    W = true;
  }
  protected override void MQU(FP node) {
    if (!this.T(node)) {
      base.MQU(node);
      return;
    }
    UB children = new UB(node.XU());
    double growthFactor = QWU;
    // Example: a WWU of 5 gives max(10000, 5000) = 10000. Every child weight is saved first so it
    // can be restored once growth passes this limit.
    int weightLimit = System.Math.Max(MinWeightLimit, WWU * 1000);
    BB initialWeights = YSO.O();
    GB nodes = node.PU();
    while (nodes.M) {
      FP current = nodes.JU;
      initialWeights.M(current, this.VWU(current).W);
      nodes.L();
    }
    double bestDeviation = double.MaxValue;
    double tolerance = D;
    double sectorAngle = this.LQU(node);
    double maxWeight = WWU;
    // Exits only through the return below. Each pass re-runs GWU and packs children from the
    // sector start; for example, a sectorAngle of 180 spans 90 to 270.
    while (true) {
      double endAngle = (360 - sectorAngle) / 2 + sectorAngle;
      this.GWU(node);
      double angle = (360 - sectorAngle) / 2;
      IB shiftCell = null;
      HLU.YLU shiftInfo = null;
      for (IB cell = children.DU; cell != null; cell = cell.Q()) {
        HH edge = (HH) cell.D;
        FP child = edge.L;
        HLU.YLU info = this.VWU(child);
        double preferred = abh.F(edge);
        double offset = preferred - (angle + info.O);
        // A child whose preferred position would carry it past endAngle has its offset recomputed
        // from the room left before endAngle.
        if (offset >= 0 && preferred + info.U >= endAngle) {
          if (angle + info.G <= endAngle) {
            offset = endAngle - angle - info.G;
          }
          else {
            offset = 2 * (endAngle - (preferred + info.U));
          }
        }
        info.Q = 0;
        if (offset >= 0) {
          // enough space: remember how far this child may be moved back
          info.Q = offset;
          shiftCell = cell;
          shiftInfo = info;
        }
        else {
          // With no room to reach the preferred angle, half the overlap is taken back, capped at
          // half of U+O. A child pushed across endAngle is then moved just enough to end there.
          if (-offset > info.U + info.O) {
            offset = (info.U + info.O) / 2;
          }
          else {
            offset /= -2;
          }
          angle -= offset;
          if (angle <= endAngle && angle + info.G > endAngle) {
            angle += offset;
            offset = angle + info.G - endAngle;
            angle -= offset;
          }
          // The shift is drawn from the slack Q of earlier children, walking backwards through the
          // list; whatever they cannot absorb is undone on this child.
          while (shiftCell != null && offset > shiftInfo.Q) {
            offset -= shiftInfo.Q;
            shiftInfo.Q = 0;
            shiftCell = shiftCell.W();
            shiftInfo = shiftCell != null ? this.VWU(((HH) shiftCell.D).L) : null;
          }
          if (shiftCell == null) {
            angle += offset;
          }
          else {
            shiftInfo.Q -= offset;
          }
        }
        angle += info.G;
      }
      if (angle <= endAngle) {
        // measure the largest distance between actual and preferred angle
        double deviation = 0;
        angle = (360 - sectorAngle) / 2;
        EB edges = node.XU();
        while (edges.M) {
          HH edge = edges.WU;
          FP child = edge.L;
          double preferred = abh.F(edge);
          HLU.YLU info = this.VWU(child);
          double actual = angle + info.Q + info.O;
          if (deviation < System.Math.Abs(actual - preferred)) {
            deviation = System.Math.Abs(actual - preferred);
          }
          angle += info.G;
          edges.L();
        }
        if (deviation <= tolerance) {
          return;
        }
        // A pass that does not beat the previous best pushes maxWeight over the limit, which
        // forces the reset below.
        if (deviation >= bestDeviation) {
          maxWeight = weightLimit + 1;
        }
        bestDeviation = deviation;
      }
      if (maxWeight <= weightLimit) {
        GB growNodes = node.PU();
        while (growNodes.M) {
          FP current = growNodes.JU;
          double weight = this.VWU(current).W * (1 + growthFactor);
          maxWeight = System.Math.Max(maxWeight, weight);
          this.VWU(current).W = weight;
          growNodes.L();
        }
      }
      if (maxWeight > weightLimit) {
        maxWeight = WWU;
        GB resetNodes = node.PU();
        while (resetNodes.M) {
          FP current = resetNodes.JU;
          this.VWU(current).W = initialWeights.F(current);
          resetNodes.L();
        }
        // After a reset, a packing that overflowed widens the sector by 10 until it reaches 360;
        // otherwise the tolerance grows by 10.
        if (angle > endAngle && sectorAngle < 360) {
          sectorAngle += 10;
        }
        else {
          tolerance += 10;
        }
        bestDeviation = double.MaxValue;
      }
    }
  }
  protected override double LQU(FP node) {
    if (this.T(node)) {
      // For accepted nodes, the sector is EWU when KU is 0 and UWU otherwise.
      if (node.KU == 0) {
        return EWU;
      }
      else {
        return UWU;
      }
    }
    else {
      return base.LQU(node);
    }
  }
  /// <summary>
  /// True only once W is set, SU is nonzero and abh has an entry for YU; an SU of 0 falls through
  /// to false.
  /// </summary>
  internal virtual bool T(FP node) {
    if (W) {
      if (node.SU == 0) {
      }
      else {
        return !(abh.R(node.YU) == null);
      }
    }
    return false;
  }

  private sealed class NodeValueComparer : System.Collections.IComparer {
    private readonly SLU owner;

    public NodeValueComparer(SLU owner) {
      this.owner = owner;
    }

    /// <summary>
    /// The usual order is reversed so larger values sort first; equal values give 0.
    /// </summary>
    public int Compare(object o1, object o2) {
      double a = owner.Q.F(o1);
      double b = owner.Q.F(o2);
      if (a > b) {
        return -1;
      }
      else if (a < b) {
        return 1;
      }
      return 0;
    }
  }
}

}
