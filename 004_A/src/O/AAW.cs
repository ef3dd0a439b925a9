/*
 * Sums repulsion on one node from every other node in the graph, skipping nodes whose gm() is
 * true. Each push runs along the offset from the other node to this one. Its size comes from the
 * gap left after subtracting both nodes' gz() values from the distance, with context.b() as
 * strength and mode choosing the formula. res is never cleared here, so the pushes add to whatever
 * res already holds.
 */
namespace O {
  using hI = ic.YS;

  internal sealed class AAW : oy {
    private int mode = 2;

    [System.Runtime.CompilerServices.SpecialName]
    public int a() {
      return mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(int mode) {
      this.mode = mode;
    }

    public AxA W(hM edge, oc context, AxD res) {
      ag self = edge.gx();
      AxA position = edge.gp();
      Axt graph = context.d();
      double size = edge.gz();
      Do nodes = graph.it().po();
      while(nodes.S) {
        ag node = nodes.C;
        if(node != self) {
          hM other = graph.My(node);
          if(!other.gm()) {
            AxA otherPosition = other.gp();
            double dx = position.gh() - otherPosition.gh();
            double dy = position.gi() - otherPosition.gi();
            double dz = position.gj() - otherPosition.gj();
            double distance = Ru.c(dx * dx + dy * dy + dz * dz, 240, 177);
            // Coincident nodes are skipped because their offset has no direction.
            if(distance != 0) {
              double otherSize = other.gz();
              double gap = hN.J(distance - (size + otherSize), 0.001, 271, 'Ŝ');
              double strength = context.b();
              double factor;
              // Example, mode 2 with strength 10 and gap 5: factor 100/(25·distance), so the
              // offset of length distance becomes a push of 4. Mode 1 would give 10/5 = 2.
              switch(mode) {
                case 1:
                  factor = strength / (gap * distance);
                  break;
                case 2:
                  factor = strength * strength / (gap * gap * distance);
                  break;
                default:
                  factor = AxZ.n(strength / gap, mode) / distance;
                  break;
              }
              res.TV(dx * factor, dy * factor, dz * factor);
            }
          }
        }
        nodes.R();
      }
      return res;
    }
  }
}
