/*
 * Ellipse constraint: TT divides the ez offset by radiusY/radiusX so the ellipse behaves as a
 * circle of radius radiusX, leaves the force untouched inside the inner radius radiusX minus
 * margin, and beyond it writes a force toward center whose strength rises by one for each margin
 * of overshoot.
 */
namespace d
{
  internal sealed class mRZ : mmU
  {
    private double margin;
    private double radiusX;
    private double radiusY;
    private mmy center;

    public mRZ() => center = (mmy) new mmS();

    [System.Runtime.CompilerServices.SpecialName]
    public double b() => margin;

    [System.Runtime.CompilerServices.SpecialName]
    public void b(double value) => margin = value;

    [System.Runtime.CompilerServices.SpecialName]
    public double c() => radiusX;

    [System.Runtime.CompilerServices.SpecialName]
    public void c(double value) => radiusX = value;

    [System.Runtime.CompilerServices.SpecialName]
    public double a() => radiusY;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value) => radiusY = value;

    [System.Runtime.CompilerServices.SpecialName]
    public mmy d() => center;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(mmy value) => center = value;

    public mmy TT(mmV node, mmB graph, mmJ force)
    {
      var position = node.h0();
      var ratio = radiusY / radiusX;
      var dx = center.ex() - position.ex();
      var dy = center.ez() - position.ez();
      var scaledDy = dy / ratio;
      var distance = Vg.GL.R(dx * dx + scaledDy * scaledDy, 850, 868);
      var innerRadius = radiusX - margin;
      if (margin <= 0.0)
        return force;
      if (innerRadius <= 0.0)
        return force;
      if (distance < innerRadius)
        return force;
      // Example: radiusX 120 and margin 20 give inner radius 100, so a distance of 110 yields
      // strength 0.5.
      var strength = (distance - innerRadius) / margin;
      var forceX = dx / distance * strength;
      // Multiplying by ratio maps the second component back from the circle frame to the ellipse;
      // the force's third component is set to zero.
      var forceY = scaledDy / distance * strength * ratio;
      force.ey(forceX);
      force.e0(forceY);
      force.e2(0.0);
      return force;
    }
  }
}
