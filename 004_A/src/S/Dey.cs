/*
 * Pushes particles back inside an ellipse given by a centre, two radii and a margin. The y offset
 * is scaled by radiusY/radiusX so the ellipse can be treated as a circle of radius radiusX, and
 * only particles beyond radiusX minus margin receive a force.
 */
using System.Runtime.CompilerServices;
namespace S
{
	internal sealed class Dey : DDH
	{
		private double margin;

		private double radiusX;

		private double radiusY;

		private DDu center = new DDG();

		public double b()
		{
			return this.margin;
		}

		public void b(double value)
		{
			this.margin = value;
		}

		public double c()
		{
			return this.radiusX;
		}

		public void c(double value)
		{
			this.radiusX = value;
		}

		public double a()
		{
			return this.radiusY;
		}

		public void a(double value)
		{
			this.radiusY = value;
		}

		public DDu d()
		{
			return this.center;
		}

		public void a(DDu value)
		{
			this.center = value;
		}

		public DDu SS(DDj particle, DDe context, DDn force)
		{
			DDu position = particle.h0();
			double ratio = this.radiusY / this.radiusX;
			double dx = this.center.ex() - position.ex();
			double dy = this.center.ez() - position.ez();
			// Dividing by the ratio stretches y into the circle's space; radiusX 100 and radiusY
			// 50 give ratio 0.5, so a y offset of 45 counts as 90.
			dy /= ratio;
			double distance = aL.S(dx * dx + dy * dy, 373, 273);
			double innerRadius = this.radiusX - this.margin;
			if (this.margin <= 0.0 || innerRadius <= 0.0 || distance < innerRadius)
			{
				return force;
			}
			// The force points toward the centre, with strength growing by 1 per margin of
			// distance past the inner radius; y is scaled back by the ratio and the third
			// component is set to zero.
			double strength = (distance - innerRadius) / this.margin;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= ratio;
			force.ey(forceX);
			force.e0(forceY);
			force.e2(0.0);
			return force;
		}
	}
}
