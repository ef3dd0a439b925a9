namespace W
{
	/// <summary>
	/// Layout stage that keeps the ports of edges whose port constraints are strong:
	/// they are remembered before the core layout runs and restored afterwards.
	/// </summary>
  public class Kpl : iY
  {
    public override bool HU(sv graph) {
      return true;
    }

    /// <summary>
    /// Remembers the strong source and target ports, runs the core layout and restores them.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    public override void Hf(sv graph) {
      Kg leftPortsInfo = graph.Hj(wK.m);
      Kg rightPortsInfo = graph.Hj(wK.h);
      sp visualSourcePorts = cJ.g();
      sp visualTargetPorts = cJ.g();
      sK edges = graph.A();
      while (edges.W) {
        Kz edge = edges.D;

        if (leftPortsInfo != null)
        {
          // Only ends marked strong are remembered, with their current port coordinates.
          Hv sourceInfo = (Hv)leftPortsInfo.D(edge);
          if (sourceInfo != null && sourceInfo.E)
          {
            visualSourcePorts.V(edge, graph.tt(edge));
          }
        }
        if (rightPortsInfo != null)
        {
          Hv targetInfo = (Hv)rightPortsInfo.D(edge);
          if (targetInfo != null && targetInfo.E)
          {
            visualTargetPorts.V(edge, graph.ts(edge));
          }
        }
        edges.V();
      }


      // After the core layout, only the remembered ends are written back; all other ports keep
      // what the core produced.
      this.pX(graph);

      edges = graph.A();
      while (edges.W) {
        Kz edge = edges.D;
        Ki point = (Ki)visualSourcePorts.D(edge);
        if (point != null)
        {
          graph.o(edge, point);
        }
        point = (Ki)visualTargetPorts.D(edge);
        if (point != null)
        {
          graph.v(edge, point);
        }
        edges.V();
      }

    }
  }
}
