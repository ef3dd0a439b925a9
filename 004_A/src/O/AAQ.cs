/*
 * Sums spring pulls on a node toward each neighbour joined to it by an edge. For every edge the
 * other end is looked up in the context graph, its offset from this node is taken, and that offset
 * is scaled by a factor built from the edge's stored length and the distance. The result is added
 * to res, which is cleared first. This means earlier contents of res are lost.
 */
namespace O {
  using hI = ic.YS;

  internal sealed class AAQ : oy {
    internal static byte[] up;

    private int mode = 1;

    [System.Runtime.CompilerServices.SpecialName]
    public int a() {
      return mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(int mode) {
      this.mode = mode;
    }

    public AxA W(hM edge, oc context, AxD res) {
      ag node = edge.gx();
      AxA position = edge.gp();
      res.MG();
      DF edges = node.DX();
      while(edges.S) {
        DA current = edges.g;
        ag opposite = current.m(node);
        // Self-loops add nothing.
        if(opposite != node) {
          Axt graph = context.d();
          hM other = graph.My(opposite);
          double length = graph.MW(current).by();
          AxA otherPosition = other.gp();
          double dx = otherPosition.gh() - position.gh();
          double dy = otherPosition.gi() - position.gi();
          double dz = otherPosition.gj() - position.gj();
          double distance = Ru.c(dx * dx + dy * dy + dz * dz, 938, 1003);
          // Neighbours closer than 0.001 are skipped, so no division by distance reaches zero.
          if(distance >= 0.001) {
            // A zero stored length is raised to 0.001 so the factors stay finite.
            if(length == 0) {
              length = 0.001;
            }
            double factor;
            // Example, mode 2 with length 10 and distance 20: factor 20/100 = 0.2, so the offset
            // of length 20 adds a pull of 4, that is 20²/10². Mode 1 gives a pull of
            // distance/length.
            switch(mode) {
              case 1:
                factor = 1 / length;
                break;
              case 2:
                factor = distance / (length * length);
                break;
              default:
                factor = AxZ.n(distance / length, mode) / distance;
                break;
            }
            res.TV(dx * factor, dy * factor, dz * factor);
          }
        }
        edges.R();
      }
      return res;
    }
  }
}
