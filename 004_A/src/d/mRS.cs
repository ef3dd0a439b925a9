/*
 * Holds at most one active force constraint for nodes: the aspect-ratio, rectangle, circle and
 * ellipse setters each configure their shape, wrap it in an mmX and make that the active one,
 * replacing any earlier choice. TT hands a node's force to the active constraint, or returns it
 * unchanged when none is set, as after construction or after r().
 */
using System;

namespace d
{
  internal sealed class mRS : mmU
  {
    private mmU activeConstraint;
    private mRT aspectRatioConstraint;
    private mRf rectangleConstraint;
    private mRZ ellipseConstraint;
    private mmE circleConstraint;

    public mRS()
    {
      aspectRatioConstraint = new mRT(1.0);
      rectangleConstraint = new mRf(0.0, 0.0, 500.0, 500.0, 50.0);
      ellipseConstraint = new mRZ();
      circleConstraint = new mmE();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double ratio)
    {
      aspectRatioConstraint.a(ratio);
      // The aspect constraint is wrapped with mmX.W, range 0 to 1000 and b(0.1); the shape
      // constraints below use mmX.K, range 0 to 1 and b(1.0).
      var scaled = new mmX(aspectRatioConstraint, mmX.W, 0.0, 1000.0);
      scaled.b(0.1);
      activeConstraint = (mmU) scaled;
    }

    public void I(double x, double y, double width, double height)
    {
      if (width <= 0.0)
        throw new ArgumentException("Width and height must be > 0");
      if (height <= 0.0)
        throw new ArgumentException("Width and height must be > 0");
      var margin = Vg.GL.i(10.0, Vg.GL.i(50.0, Vg.GL.i(width, height, 989, 1003) / 3.0, 399, 441), 1014, 961);
      // The stored rectangle grows by the margin on every side: x 0, y 0, width 300, height 300
      // with margin 20 becomes (-20, -20, 340, 340).
      rectangleConstraint.U(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
      rectangleConstraint.e(margin);
      var scaled = new mmX(rectangleConstraint, mmX.K, 0.0, 1.0);
      scaled.b(1.0);
      activeConstraint = (mmU) scaled;
    }

    public void x(double centerX, double centerY, double radius)
    {
      if (radius <= 0.0)
        throw new ArgumentException("Radius must be > 0");
      var margin = Vg.GL.i(10.0, Vg.GL.i(50.0, radius / 3.0, 823, 769), 80, 103);
      circleConstraint.a((mmy) new mmS(centerX, centerY, 0.0));
      // The circle's radius includes the margin, and b receives the margin as well.
      circleConstraint.a(radius + margin);
      circleConstraint.b(margin);
      var scaled = new mmX(circleConstraint, mmX.K, 0.0, 1.0);
      scaled.b(1.0);
      activeConstraint = (mmU) scaled;
    }

    public void r() => activeConstraint = (mmU) null;

    public mmy TT(mmV node, mmB graph, mmJ force) =>
      activeConstraint != null ? activeConstraint.TT(node, graph, force) : (mmy) force;

    public void v(double x, double y, double width, double height)
    {
      if (width <= 0.0)
        throw new ArgumentException("width and height must be > 0");
      if (height <= 0.0)
        throw new ArgumentException("width and height must be > 0");
      // Same clamp as the rectangle, and the margin is added to the ellipse radii.
      var margin = Vg.GL.i(10.0, Vg.GL.i(50.0, Vg.GL.i(width / 3.0, height / 3.0, 770, 820), 89, 111), 662, 673);
      ellipseConstraint.b(margin);
      // Example: x 0, y 0, width 200, height 100 with margin 20 give center (100, 50) and radii
      // 120 and 70.
      ellipseConstraint.a((mmy) new mmS(x + width * 0.5, y + height * 0.5, 0.0));
      ellipseConstraint.c(width * 0.5 + margin);
      ellipseConstraint.a(height * 0.5 + margin);
      var scaled = new mmX(ellipseConstraint, mmX.K, 0.0, 1.0);
      scaled.b(1.0);
      activeConstraint = (mmU) scaled;
    }
  }
}
