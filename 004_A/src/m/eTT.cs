/*
 * Holds one active boundary force at a time and forwards gg to it, returning result untouched when
 * none is set. The scaling, rectangle, ellipse and circle objects are created once and reused.
 * Each setup call reconfigures its shape, wraps it in a new eez and makes that the active force,
 * so a later call replaces an earlier one, and w() clears it.
 */
using System;

namespace m
{
	
	internal sealed class eTT : eWL
	{
		private eWL active;

		private eWG scaling;

		private eTD rectangle;

		private eTx ellipse;

		private ees circle;

		public eTT()
		{
			scaling = new eWG(1.0);
			rectangle = new eTD(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipse = new eTx();
			circle = new ees();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			scaling.a(value);
			eez bounded = new eez(scaling, eez.Y, 0.0, 1000.0);
			bounded.b(0.1);
			// Each call builds a new eez around the shared scaling object, whose ratio is changed
			// in place.
			active = bounded;
		}

		public void w(double x, double y, double width, double height)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			double margin = eWG.L(10.0, eTi.m(50.0, eTi.m(width, height, '\u001C', ' ') / 3.0, 'đ', 'ĭ'), 785, 892);
			// The frame grows by margin on every side. eTD's inner box, width + 2·margin minus two
			// margins, then matches the given rectangle, so the push starts at its edge.
			rectangle.w(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
			rectangle.e(margin);
			eez bounded = new eez(rectangle, eez.G, 0.0, 1.0);
			bounded.b(1.0);
			active = bounded;
		}

		public void q(double x, double y, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double margin = eWG.L(10.0, eTi.m(50.0, radius / 3.0, 'ʱ', 'ʍ'), 234, 135);
			circle.a(new eWT(x, y, 0.0));
			// As with the rectangle and the ellipse, the margin is added outside the given radius.
			circle.a(radius + margin);
			circle.b(margin);
			eez bounded = new eez(circle, eez.G, 0.0, 1.0);
			bounded.b(1.0);
			active = bounded;
		}

		public void w()
		{
			active = null;
		}

		public eea gg(eeJ source, eeR context, eei result)
		{
			if (active != null)
			{
				return active.gg(source, context, result);
			}
			return result;
		}

		public void H(double x, double y, double width, double height)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// The margin is a third of the smaller side, capped at 50. The radii are grown by it.
			double margin = eWG.L(10.0, eTi.m(50.0, eTi.m(width / 3.0, height / 3.0, 'N', 'r'), 'Ô', 'è'), 250, 151);
			ellipse.b(margin);
			ellipse.a(new eWT(x + width * 0.5, y + height * 0.5, 0.0));
			// eTx takes its inner radius as radiusX - margin, which here is width / 2, so the
			// force starts at the given ellipse's edge.
			ellipse.c(width * 0.5 + margin);
			ellipse.a(height * 0.5 + margin);
			eez bounded = new eez(ellipse, eez.G, 0.0, 1.0);
			bounded.b(1.0);
			active = bounded;
		}
	}
}
