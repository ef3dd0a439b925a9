/*
 * Rectangle constraint: keeps x, y, width and height plus a cached center that every setter
 * recomputes. TT shrinks the rectangle by margin on each side to an inner box; a node inside gets
 * zero for both in-plane components, a node beyond one side gets a component pointing back that
 * rises by one for each margin of overshoot, and a node beyond a corner is handled by
 * ApplyCornerForce in one mirrored quadrant. bT shifts a whole graph so that its dk, dl point
 * lands on the center.
 */
namespace d
{
  internal sealed class mRf : mmU, mmW
  {
    private double width;
    private double height;
    private double x;
    private double y;
    /// <summary>
    /// centerX and centerY are derived values; any setter of x, y, width or height must refresh
    /// them, as U and the single-field setters do.
    /// </summary>
    private double centerX;
    private double centerY;

    public void U(double left, double top, double newWidth, double newHeight)
    {
      x = left;
      y = top;
      width = newWidth;
      height = newHeight;
      centerX = x + width / 2.0;
      centerY = y + height / 2.0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double f() => margin;

    [System.Runtime.CompilerServices.SpecialName]
    public void e(double value) => margin = value;

    [System.Runtime.CompilerServices.SpecialName]
    public double d() => cornerRatio;

    [System.Runtime.CompilerServices.SpecialName]
    public void d(double value) => cornerRatio = value;

    [System.Runtime.CompilerServices.SpecialName]
    public double b() => height;

    [System.Runtime.CompilerServices.SpecialName]
    public void b(double value)
    {
      height = value;
      centerY = y + value / 2.0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double c() => width;

    [System.Runtime.CompilerServices.SpecialName]
    public void f(double value)
    {
      width = value;
      centerX = x + value / 2.0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double a() => x;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value)
    {
      x = value;
      centerX = value + width / 2.0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double e() => y;

    [System.Runtime.CompilerServices.SpecialName]
    public void c(double value)
    {
      y = value;
      centerY = value + height / 2.0;
    }

    /// <summary>
    /// Field initializers run before either constructor body, so margin and cornerRatio hold 50 and
    /// 0.5 until set.
    /// </summary>
    private double cornerRatio = 0.5;
    private double margin = 50.0;

    public mRf()
    {
      centerX = x + width / 2.0;
      centerY = y + height / 2.0;
    }

    public mRf(double left, double top, double newWidth, double newHeight, double newMargin)
    {
      centerX = x + width / 2.0;
      centerY = y + height / 2.0;
      U(left, top, newWidth, newHeight);
      margin = newMargin;
    }

    public mmy TT(mmV node, mmB graph, mmJ force)
    {
      if (width <= 0.0)
        return force;
      if (height <= 0.0)
        return force;
      var position = node.h0();
      var halfInnerWidth = (width - 2.0 * margin) / 2.0;
      var halfInnerHeight = (height - 2.0 * margin) / 2.0;
      // dx and dy run from the node to the center, so a positive dx means the node lies on the
      // low-x side.
      var dx = centerX - position.ex();
      var dy = centerY - position.ez();
      if (-dx > halfInnerWidth && -dy > halfInnerHeight)
      {
        // Offsets are passed as positive distances past the inner corner; the result points inward
        // in that frame, and the branches below flip components for the other three corners.
        ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), force);
        return force;
      }

      if (dx > halfInnerWidth && -dy > halfInnerHeight)
      {
        ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), force);
        force.ey(-force.ex());
        return force;
      }

      if (dx > halfInnerWidth && dy > halfInnerHeight)
      {
        ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), force);
        force.ey(-force.ex());
        force.e0(-force.ez());
        return force;
      }

      if (-dx > halfInnerWidth && dy > halfInnerHeight)
      {
        ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), force);
        force.e0(-force.ez());
        return force;
      }

      // Past a side, only the x component is written before returning, so the y component is left
      // as it was.
      if (dx > 0.0)
      {
        if (dx > halfInnerWidth)
        {
          // Example: width 600, margin 50 and centerX 300 give halfInnerWidth 250; a node at x 20
          // has dx 280 and gets an x component of (280 - 250) / 50 = 0.6.
          force.ey((dx - halfInnerWidth) / margin);
          return force;
        }

        force.ey(0.0);
      }
      else
      {
        if (-dx > halfInnerWidth)
        {
          force.ey((dx + halfInnerWidth) / margin);
          return force;
        }

        force.ey(0.0);
      }

      if (dy > 0.0)
      {
        if (dy > halfInnerHeight)
        {
          force.e0((dy - halfInnerHeight) / margin);
          return force;
        }

        force.e0(0.0);
      }
      else
      {
        if (-dy > halfInnerHeight)
        {
          force.e0((dy + halfInnerHeight) / margin);
          return force;
        }

        force.e0(0.0);
      }

      return force;
    }

    private void ApplyCornerForce(double dx, double dy, mmJ force)
    {
      var forceX = 0.0;
      var forceY = 0.0;
      // The corner radius is margin times cornerRatio, 25 with the defaults.
      var radius = margin * cornerRatio;
      // Example with radius 25: dx 40 and dy 10 give 40 - 25 >= 10, so only an x component of -40
      // / 50 = -0.8 is set.
      if (dx - radius >= dy)
      {
        forceX = -dx / margin;
      }
      else if (dy - radius >= dx)
      {
        forceY = -dy / margin;
      }
      else if (dx < radius && dy < radius && Vg.GL.R(dx * dx + dy * dy, 476, 490) <= radius)
      {
        forceX = -dx / margin;
        forceY = -dy / margin;
      }
      else
      {
        var offset = Vg.GL.R(radius * radius - (dx - dy) * (dx - dy) / 2.0, 455, 497);
        var diagonal = (dx + dy) / 2.0 - offset * 0.7071067811865476;
        var scale = (diagonal + radius) / (margin * radius);
        forceX = (diagonal - dx) * scale;
        forceY = (diagonal - dy) * scale;
      }

      force.ey(forceX);
      force.e0(forceY);
    }

    /// <summary>
    /// Example: center (250, 250) and dk, dl of (100, 40) move every node by (150, 210) through its
    /// g and f setters.
    /// </summary>
    public void bT(mmB layout, mmD graph)
    {
      var offsetX = centerX - graph.dk();
      var offsetY = centerY - graph.dl();
      var cursor = graph.@do().oA();
      while (cursor.D)
      {
        var nodeLayout = graph.RG(cursor.u);
        nodeLayout.g(nodeLayout.h1() + offsetX);
        nodeLayout.f(nodeLayout.h2() + offsetY);
        cursor.k();
      }
    }
  }
}
