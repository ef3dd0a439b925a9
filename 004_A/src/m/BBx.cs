/*
 * Holds at most one force and forwards MM to it. a(p) selects the BBL force, N a rounded
 * rectangle, O a circle and V an ellipse, each wrapped in a new Bap. A later call replaces the
 * earlier choice, and x clears it.
 */
using System;

namespace M
{
	internal sealed class BBx : Baj
	{
		private Baj force;

		private BBL aspectForce;

		private BBz rectangleForce;

		private Bra ellipseForce;

		private BaC circleForce;

		/// <summary>
		/// The four forces are built once and reused; each setter reconfigures one of them.
		/// </summary>
		public BBx()
		{
			aspectForce = new BBL(1.0);
			rectangleForce = new BBz(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipseForce = new Bra();
			circleForce = new BaC();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double p)
		{
			aspectForce.a(p);
			// Unlike the shape forces, this Bap uses Bap.D with the range 0 to 1000 and b(0.1).
			Bap bap = new Bap(aspectForce, Bap.D, 0.0, 1000.0);
			bap.b(0.1);
			force = bap;
		}

		public void N(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			// The margin num comes from 10, 50 and a third of a value derived from width and
			// height. The box grows by it on each side and its rounding is set to it, so with num
			// 20 the box (0, 0, 300, 300) becomes (−20, −20, 340, 340).
			double num = rF.ur.ux.M(10.0, BGB.v(50.0, BGB.v(width, height, 332, 331) / 3.0, 622, 617), 186, 'è');
			rectangleForce.O(x - num, y - num, width + 2.0 * num, height + 2.0 * num);
			rectangleForce.e(num);
			Bap bap = new Bap(rectangleForce, Bap.G, 0.0, 1.0);
			bap.b(1.0);
			force = bap;
		}

		public void O(double cx, double cy, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double num = rF.ur.ux.M(10.0, BGB.v(50.0, radius / 3.0, 635, 636), 662, '˄');
			// As with the rectangle, the circle's radius grows by the margin, and b receives the
			// margin.
			circleForce.a(new Bax(cx, cy, 0.0));
			circleForce.a(radius + num);
			circleForce.b(num);
			Bap bap = new Bap(circleForce, Bap.G, 0.0, 1.0);
			bap.b(1.0);
			force = bap;
		}

		public void x()
		{
			force = null;
		}

		/// <summary>
		/// Before any shape or a(p) is chosen, or after x, d is returned unchanged.
		/// </summary>
		public Bad MM(Baq b, BaM c, BaI d)
		{
			if (force != null)
			{
				return force.MM(b, c, d);
			}
			return d;
		}

		public void V(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			double num = rF.ur.ux.M(10.0, BGB.v(50.0, BGB.v(width / 3.0, height / 3.0, 981, 978), 87, 80), 783, '͝');
			// b receives the margin, as e does on the rectangle.
			ellipseForce.b(num);
			ellipseForce.a(new Bax(x + width * 0.5, y + height * 0.5, 0.0));
			// As for the rectangle and circle, the ellipse's half axes are grown by the margin.
			ellipseForce.c(width * 0.5 + num);
			ellipseForce.a(height * 0.5 + num);
			Bap bap = new Bap(ellipseForce, Bap.G, 0.0, 1.0);
			bap.b(1.0);
			force = bap;
		}
	}
}
