/*
 * Holds at most one active force modifier for particles and forwards SS to it. a selects the
 * aspect-ratio modifier, W the rectangle, E the circle and L the ellipse, and K removes the active
 * one. Each selector reconfigures its one shared modifier instance, wraps it in a new DDf and
 * replaces whatever was active before, so only the last call counts. With nothing selected, SS
 * returns the given force unchanged.
 */
using System;
using System.Runtime.CompilerServices;
namespace S
{
	internal sealed class DeG : DDH
	{
		private DDH modifier;

		private DeO aspectRatioModifier = new DeO(1.0);

		private Dew rectangleModifier = new Dew(0.0, 0.0, 500.0, 500.0, 50.0);

		private Dey ellipseModifier = new Dey();

		private DDR circleModifier = new DDR();

		public void a(double value)
		{
			this.aspectRatioModifier.a(value);
			DDf wrapper = new DDf(this.aspectRatioModifier, DDf.E, 0.0, 1000.0);
			wrapper.b(0.1);
			this.modifier = wrapper;
		}

		public void W(double x, double y, double width, double height)
		{
			// Invalid sizes throw before any modifier is touched, so the active modifier stays as
			// it was.
			if (width <= 0.0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}
			double margin = PR.x(10.0, DXH.S(50.0, DXH.S(width, height, 'ƺ', 447) / 3.0, 't', 113), 749, 651);
			// The rectangle is grown by margin on every side and given that margin, so Dew's inner
			// box, which it shrinks by the margin, matches exactly the x, y, width and height
			// passed in; e.g. x=0, width=100, margin=20 gives left -20, width 140, inner
			// half-width 50 and centre 50.
			this.rectangleModifier.Q(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
			this.rectangleModifier.e(margin);
			DDf wrapper = new DDf(this.rectangleModifier, DDf.P, 0.0, 1.0);
			wrapper.b(1.0);
			this.modifier = wrapper;
		}

		public void E(double x, double y, double radius)
		{
			if (radius <= 0.0)
			{
				throw new System.ArgumentException("Radius must be > 0");
			}
			double margin = PR.x(10.0, DXH.S(50.0, radius / 3.0, 'ʶ', 691), 210, 180);
			this.circleModifier.a((DDu)new DDG(x, y, 0.0));
			this.circleModifier.a(radius + margin);
			this.circleModifier.b(margin);
			DDf wrapper = new DDf(this.circleModifier, DDf.P, 0.0, 1.0);
			wrapper.b(1.0);
			this.modifier = wrapper;
		}

		public void K()
		{
			this.modifier = null;
		}

		public DDu SS(DDj particle, DDe context, DDn force)
		{
			if (this.modifier != null)
			{
				return this.modifier.SS(particle, context, force);
			}
			return force;
		}

		public void L(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}
			// As the rectangle, the ellipse is grown by the margin.
			double margin = PR.x(10.0, DXH.S(50.0, DXH.S(width / 3.0, height / 3.0, '\u02a8', 685), 'è', 237), 33, 71);
			this.ellipseModifier.b(margin);
			this.ellipseModifier.a((DDu)new DDG(x + width * 0.5, y + height * 0.5, 0.0));
			// Dey subtracts the margin from radiusX to get its inner radius, so the inner ellipse
			// keeps the requested half-width; the height half-axis sets the ratio Dey uses to
			// scale y.
			this.ellipseModifier.c(width * 0.5 + margin);
			this.ellipseModifier.a(height * 0.5 + margin);
			DDf wrapper = new DDf(this.ellipseModifier, DDf.P, 0.0, 1.0);
			wrapper.b(1.0);
			this.modifier = wrapper;
		}
	}
}
