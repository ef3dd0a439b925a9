/*
 * Computes a pull toward center for a node from its x and y offset only, and always writes zero z
 * when it acts. The y offset is divided by range/maximum before the distance is taken and
 * multiplied back afterwards, so nodes the same force away lie on an ellipse. No force is written
 * until the distance passes maximum − minimum.
 */
namespace O {
  using hI = ic.YS;

  internal sealed class AAA : oy {
    private double minimum = 0;

    private double maximum = 0;

    private double range = 0;

    /// <summary>
    /// Point the node is pulled toward; only its x and y are read.
    /// </summary>
    private AxA center;

    public AAA() {
      center = new Axy();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double b() {
      return minimum;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(double minimum) {
      this.minimum = minimum;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double c() {
      return maximum;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void c(double maximum) {
      this.maximum = maximum;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double a() {
      return range;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double range) {
      this.range = range;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public AxA d() {
      return center;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(AxA center) {
      this.center = center;
    }

    public AxA W(hM edge, oc context, AxD res) {
      AxA src = edge.gp();
      double factor = range / maximum;
      double x = center.gh() - src.gh();
      double y = center.gi() - src.gi();
      y /= factor;
      double intens = Ru.c(x * x + y * y, 947, 1010);
      double d = maximum - minimum;
      // Each of these three guards returns res as passed in, with nothing written to it.
      if(minimum <= 0)
        return res;
      if(d <= 0)
        return res;
      if(intens < d)
        return res;
      // Example: minimum 10 and maximum 30 give d 20; if intens is 50, subff is (50 − 20)/10 = 3,
      // so the force has size 3 along the offset toward center.
      double subff = (intens - d) / minimum;
      double xf = x / intens * subff;
      double yf = y / intens * subff;
      yf *= factor;
      res.hv(xf);
      res.hw(yf);
      res.hx(0d);
      return res;
    }
  }
}
