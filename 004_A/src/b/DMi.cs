using System;

namespace B {
  sealed class DMi : DMR {
    /// <summary>
    /// Minimum distance between to nodes without edge between them.
    /// </summary>
    public double a() {
      return y;
    }

    public void a(double distance) {
      this.y = distance;
    }

    private double y = 50.0;

    /// <summary>
    /// Whether only neighbours whose connecting line crosses the area around the node are considered.
    /// </summary>
    public bool b() {
      return L;
    }

    public void a(bool b) {
      this.L = b;
    }

    private bool L;

    public DMi() {
    }

    /// <summary>
    /// Set optimal position for <code>node</code> into <code>estimatedPosition</code>.
    /// </summary>
    public DMU JJ(DMV layout, DMM calculator, DMG estimatedPosition) {
      wG node = layout.h8();
      DDE cg = calculator.d();
      double cx, cy, cz;
      // --- determine node's position --
      DMU nodePos = layout.h0();
      cx = nodePos.ex();
      cy = nodePos.ez();
      cz = nodePos.e1();
      // Despite its name, the square spans ten times the minimum distance on each side of the
      // node.
      double halfNodeSize = y * 5;
      Db.dR nodeBounds = new Db.dR(cx - halfNodeSize, cy - halfNodeSize, 2 * halfNodeSize, 2 * halfNodeSize);
      double resX = 0, resY = 0, resZ = 0;
      wU en = calculator.d().@do().OT();
      while(en.C) {
        wG other = en.f;
        if(other == node || other.n == null) {
          en.T();
          continue;
        }
        double t2x, t2y, t2z; // position of the other node
        DMU otherPos = cg.IW(other).h0();
        double dx = cx - (t2x = otherPos.ex());
        double dy = cy - (t2y = otherPos.ez());
        double dz = cz - (t2z = otherPos.e1());
        // The length is floored at 0.001 so that coincident nodes do not divide by zero.
        double len = System.Math.Max(System.Math.Sqrt(dx * dx + dy * dy + dz * dz), 0.001);
        double inverseLength = 1.0 / len;

        for(Dz edge = other.n; edge != null; edge = edge.w) {
          // Edges leading back to this node are ignored, so only lines between other pairs attract
          // it.
          if(node == edge.H) {
            continue;
          }
          double edgeLength = cg.Iv(edge).al();
          double preferred = y + layout.ia();
          // For example, a preferred distance of 30 and an edge length of 40 give a weight of 50.
          double weight = System.Math.Sqrt(preferred * preferred + edgeLength * edgeLength);
          DMU targetPos = cg.IW(edge.H).h0();
          if(L && !nodeBounds.f(t2x, t2y, targetPos.ex(), targetPos.ez())) {
            continue;
          }
          // direction of the line from the other node to its neighbour
          double sx = targetPos.ex() - t2x, sy = targetPos.ez() - t2y, sz = targetPos.e1() - t2z;
          double sLength = System.Math.Sqrt(sx * sx + sy * sy + sz * sz);
          // Degenerate edges whose ends coincide have no direction and are skipped.
          if(sLength < 0.001) {
            continue;
          }
          double inverseSLength = 1.0 / sLength;
          // projection of the node onto that line
          double t0 = (dx * sx + dy * sy + dz * sz) * inverseSLength;
          // Lambda is the parameter of the foot point along the segment, so q is the offset from
          // that foot point to the node.
          double lambda = -t0 * inverseSLength;
          double qx = dx + lambda * sx, qy = dy + lambda * sy, qz = dz + lambda * sz;
          double qSquared = qx * qx + qy * qy + qz * qz;
          // Floored so that a node lying on the line itself does not divide by zero.
          if(qSquared < 0.001) {
            qSquared = 0.001;
          }
          double negT0 = -t0;
          double rest = negT0 + sLength;
          double inverseRest = 1.0 / System.Math.Sqrt(rest * rest + qSquared);
          // These two terms are the closed-form integrals of an inverse-square pull along the
          // segment, split into the components along the segment and across it.
          double along = (inverseRest - inverseLength) * inverseSLength * weight;
          double across = (rest * inverseRest - negT0 * inverseLength) * weight / qSquared;
          resX += sx * along + qx * across;
          resY += sy * along + qy * across;
          resZ += sz * along + qz * across;
        }
        en.T();
      }// end of while
      // Overwrites the estimate rather than adding to it.
      estimatedPosition.JN(resX, resY, resZ);
      return estimatedPosition;
    }
  }
}
