/*
 * Sets edge lengths, but only for edges whose bx() is 0 or 50. The positive value stored for the
 * edge in the map under hA.x wins; otherwise core.o() is used.
 */
namespace O {
  using hI = ic.YS;

  internal sealed class AAh : ox {
    private hA core;

    internal AAh(hA core) {
      this.core = core;
    }

    public void TQ(oc context, oQ graph) {
      Dx lengths = graph.it().DV(hA.x);
      for(DF edges = graph.it().pp(); edges.S; edges.R()) {
        DA edge = edges.g;
        oQ.VL info = (oQ.VL)graph.MW(edge);
        if(info.bx() != 0 && info.bx() != 50)
          continue;
        double length = core.o();
        // The map may be absent, and then every chosen edge gets core.o().
        if(lengths != null) {
          int given = lengths.G(edge);
          if(given > 0)
            length = given;
        }
        info.a(length);
      }
    }
  }
}
