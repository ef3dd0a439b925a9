/*
 * Routes JJ to whichever force one of a, Q, i or w last installed. Each setup call configures a
 * reused ratio, rectangle, circle or ellipse force, wraps it in a new DME and makes that the
 * current handler, replacing any earlier one; X removes it.
 */
using System;

namespace B
{
	internal sealed class DDK : DMR
	{
		private DMR current;
		private DDb ratioForce;
		private DDP rectangleForce;
		private DDO ellipseForce;
		private DMw circleForce;
		public DDK()
		{
			ratioForce = new DDb(1.0);
			// Placeholder bounds and margin; Q overwrites both before the rectangle force is
			// installed.
			rectangleForce = new DDP(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipseForce = new DDO();
			circleForce = new DMw();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double ratio)
		{
			ratioForce.a(ratio);
			DME handler = new DME(ratioForce, DME.O, 0.0, 1000.0);
			handler.b(0.1);
			current = handler;
		}
		public void Q(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			// The margin is taken from a third of the size, and the rectangle is grown by it on
			// each side: x=0, width=100 and margin 10 give left -10 and width 120.
			double margin = CE.VCO.e(10.0, xb.A(50.0, xb.A(width, height, 212, 176) / 3.0, 412, 504), 'ɇ', 'ɋ');
			rectangleForce.M(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
			rectangleForce.e(margin);
			DME handler = new DME(rectangleForce, DME.A, 0.0, 1.0);
			handler.b(1.0);
			current = handler;
		}
		public void i(double x, double y, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double margin = CE.VCO.e(10.0, xb.A(50.0, radius / 3.0, 96, 4), 'ã', 'ï');
			circleForce.a(new DMK(x, y, 0.0));
			// The radius is grown by the same margin, as the rectangle is in Q.
			circleForce.a(radius + margin);
			circleForce.b(margin);
			DME handler = new DME(circleForce, DME.A, 0.0, 1.0);
			handler.b(1.0);
			current = handler;
		}
		public void X()
		{
			current = null;
		}
		public DMU JJ(DMV item, DMM context, DMG result)
		{
			// The local copy means a concurrent X between the null check and the call cannot null
			// it out. With no handler, the passed result is returned unchanged.
			DMR handler = this.current;
			if (handler != null)
			{
				return handler.JJ(item, context, result);
			}
			return result;
		}
		public void w(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			double margin = CE.VCO.e(10.0, xb.A(50.0, xb.A(width / 3.0, height / 3.0, 287, 379), 599, 563), '˱', '˽');
			ellipseForce.b(margin);
			// The center is the middle of the box: x=0 and width=200 give center x 100.
			ellipseForce.a(new DMK(x + width * 0.5, y + height * 0.5, 0.0));
			// As in Q and i, the ellipse radii are grown by the margin.
			ellipseForce.c(width * 0.5 + margin);
			ellipseForce.a(height * 0.5 + margin);
			DME handler = new DME(ellipseForce, DME.A, 0.0, 1.0);
			handler.b(1.0);
			current = handler;
		}
	}
}
