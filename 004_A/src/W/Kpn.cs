namespace W
{
	/// <summary>
	/// Layout stage that moves the ends of the edges onto the node outlines computed by the
	/// intersection calculators registered with the graph.
	/// </summary>
  public class Kpn : iY, Hp
  {
    protected double c = 0.2;

    public Kpn() : base((Hc)null) {
    }

    /// <summary>
    /// Instantiates a new instance with the specified layout core.
    /// </summary>
    /// <param name="coreStage"></param>
    public Kpn(Hc coreStage) : base(coreStage) {
    }

    /// <summary>
    /// Checks whether this instance can be applied to the given graph.
    /// </summary>
    /// <param name="graph">the graph to check</param>
    /// <returns>false for no graph, otherwise whether the core stage, if any, accepts the graph</returns>
    public override bool HU(sv graph) {
      if (graph != null) {
        return (M != null) ? M.HU(graph) : true;
      }
      return false;
    }

    /// <summary>
    /// Calculates the layout.
    /// </summary>
    /// <param name="graph">The graph to be laid out</param>
    public override void Hf(sv graph) {
      Hc coreStage = M;
      if (coreStage != null) {
        coreStage.Hf(graph);
      }

      this.F(graph);
    }

    /// <summary>
    /// Moves the source and target ports of all edges without strong port constraints onto the
    /// intersection of the edge with the node outline.
    /// </summary>
    /// <param name="graph">the graph to process</param>
    protected virtual void F(sv graph) {
      double tolerance = 0.001;
      Kg sourceCalculators = graph.Hj(Kpe.G);
      Kg targetCalculators = graph.Hj(Kpe.h);
      Kg sourcePortInfo = graph.Hj(wK.m);
      Kg targetPortInfo = graph.Hj(wK.h);
      sK edges = graph.A();
      while (edges.W) {
        Kz edge = edges.D;
        HX path = graph.Hi(edge);
        KpH calculator = null;
        // Ends with a strong port constraint are left where they are.
        if (sourceCalculators != null && !d(sourcePortInfo, edge)) {
          calculator = (KpH)sourceCalculators.D(edge);
        }
        if (calculator != null) {
          sH source = edge.F;
          // The reference point is the first bend, or the other port when there are no bends.
          Ki next = path.pp() > 0 ? path.ps(0) : graph.ti(edge);
          Ki sourcePort = graph.tD(edge);
          double portX = sourcePort.L;
          double portY = sourcePort.t;
          double dx = portX - next.L;
          double dy = portY - next.t;
          double length = KlY.W(dx * dx + dy * dy, 596, 569);
          // When the port and the reference point coincide, there is no direction to intersect
          // along and the end is left as it is.
          if (length > tolerance) {
            dx /= length;
            dy /= length;
            Ki center = graph.L(source);
            // The calculator works relative to the node center and returns a point relative to it.
            Ki intersection = calculator.l(graph.HV(source), portX - center.L, portY - center.t, dx, dy);
            // Moves shorter than c (0.2) on both axes are skipped.
            if (intersection != null && !F(center.L + intersection.L, center.t + intersection.t, portX, portY)) {
              double side = dy * (center.L + intersection.L - next.L) - dx * (center.t + intersection.t - next.t);
              // When the new point lies off the line through the old port, the old port is kept as
              // a bend so the path does not change shape; the bends shift right to put it first.
              if (KlY.W(side, 238, 128) > tolerance) {
                path.HH(sourcePort.L, sourcePort.t);
                for (int index = path.pp() - 1; index > 0; index--) {
                  Ki before = path.ps(index - 1);
                  path.p(index, before.L, before.t);
                }
                path.p(0, sourcePort.L, sourcePort.t);
              }
              graph.o(edge, intersection);
            }
          }
        }

        calculator = null;
        if (targetCalculators != null && !d(targetPortInfo, edge)) {
          calculator = (KpH)targetCalculators.D(edge);
        }
        if (calculator != null) {
          Ki previous = path.pp() > 0 ? path.ps(path.pp() - 1) : graph.tD(edge);
          Ki targetPort = graph.ti(edge);
          double portX = targetPort.L;
          double portY = targetPort.t;
          double dx = portX - previous.L;
          double dy = portY - previous.t;
          double length = KlY.W(dx * dx + dy * dy, 551, 586);
          if (length > tolerance) {
            dx /= length;
            dy /= length;
            sH target = edge.j;
            Ki center = graph.L(target);
            Ki intersection = calculator.l(graph.HV(target), portX - center.L, portY - center.t, dx, dy);
            if (intersection != null && !F(center.L + intersection.L, center.t + intersection.t, portX, portY)) {
              double side = dy * (center.L + intersection.L - previous.L) - dx * (center.t + intersection.t - previous.t);
              if (KlY.W(side, 313, 343) > tolerance) {
                // At the target end the old port is appended as the last bend.
                path.HH(targetPort.L, targetPort.t);
              }
              graph.v(edge, intersection);
            }
          }
        }
        edges.V();
      }
    }

    /// <summary>
    /// Computes whether an edge is close enough to the newly calculated point.
    /// If so, it's safe to move it directly.
    /// </summary>
    /// <param name="goalX">the x coordinate of the new position</param>
    /// <param name="goalY">the y coordinate of the new position</param>
    /// <param name="refX">the x coordinate of the assumed old position</param>
    /// <param name="refY">the y coordinate of the assumed old position</param>
    /// <returns>true iff the distance is small enough</returns>
    protected virtual bool F(double goalX, double goalY, double refX, double refY) {
      // The absolute difference on each axis must stay below c.
      return KlY.W(goalX - refX, 153, 247) < c && KlY.W(goalY - refY, 795, 885) < c;
    }

    internal virtual bool d(Kg portInfo, Kz edge) {
      if (portInfo != null) {
        // Only an Hv with E set counts as strong; any other value or no provider means not strong.
        return (portInfo.D(edge) is Hv) ? ((Hv)portInfo.D(edge)).E : false;
      }
      return false;
    }
  }
}
