/*
 * Models a rectangle with a margin band along its inside edges. As a DDH it pushes particles that
 * reach into or past that band back toward the inner box; as a DDD, wR moves every node so the
 * layout graph's dk/dl point lands on the rectangle centre. Bounds are kept as left, top, width
 * and height, with a cached centre that every setter recomputes. Straight sides give a force
 * proportional to depth into the band, reaching 1 at the outer edge, while the four outer corner
 * regions go through J, which works in corner-relative distances and is mirrored per quadrant.
 */
using System.Runtime.CompilerServices;
namespace S
{
	internal sealed class Dew : DDH, DDD
	{
		private double width;

		private double height;

		private double left;

		private double top;

		private double centerX;

		private double centerY;

		/// <summary>
		/// Fraction of the margin used as the corner radius in J; with the defaults 0.5 and 50 that
		/// radius is 25.
		/// </summary>
		private double cornerRatio = 0.5;

		private double margin = 50.0;

		public Dew()
		{
			// All bounds are still zero here, so the centre starts at (0, 0).
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
		}

		public void Q(double x, double y, double width, double height)
		{
			this.left = x;
			this.top = y;
			this.width = width;
			this.height = height;
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
		}

		public double f()
		{
			return this.margin;
		}

		public void e(double value)
		{
			this.margin = value;
		}

		public double d()
		{
			return this.cornerRatio;
		}

		public void d(double value)
		{
			this.cornerRatio = value;
		}

		public double b()
		{
			return this.height;
		}

		public void b(double value)
		{
			this.height = value;
			// Each single setter keeps left or top in place and recomputes the centre from the new
			// value.
			this.centerY = this.top + value / 2.0;
		}

		public double c()
		{
			return this.width;
		}

		public void f(double value)
		{
			this.width = value;
			this.centerX = this.left + value / 2.0;
		}

		public double a()
		{
			return this.left;
		}

		public void a(double value)
		{
			this.left = value;
			this.centerX = value + this.width / 2.0;
		}

		public double e()
		{
			return this.top;
		}

		public void c(double value)
		{
			this.top = value;
			this.centerY = value + this.height / 2.0;
		}

		public Dew(double x, double y, double width, double height, double margin)
		{
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
			this.Q(x, y, width, height);
			this.margin = margin;
		}

		public DDu SS(DDj particle, DDe context, DDn force)
		{
			// A zero or negative size disables the modifier and returns the force unchanged.
			if (this.width <= 0.0 || this.height <= 0.0)
			{
				return force;
			}
			DDu position = particle.h0();
			// Half-sizes of the inner box, the rectangle shrunk by margin on each side; e.g. width
			// 500 and margin 50 give 200.
			double halfInnerWidth = (this.width - 2.0 * this.margin) / 2.0;
			double halfInnerHeight = (this.height - 2.0 * this.margin) / 2.0;
			double dx = this.centerX - position.ex();
			double dy = this.centerY - position.ez();
			// dx and dy point from the particle to the centre, so -dx past halfInnerWidth means
			// beyond the inner box in positive x, and likewise for y; the four blocks cover the
			// four outer corner regions.
			if (-dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				this.J(position.ex() - (this.centerX + halfInnerWidth), position.ez() - (this.centerY + halfInnerHeight), force);
				return force;
			}
			if (dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				// J gets the positive distances past the nearest inner corner and returns
				// components pointing back toward it; for corners on the negative side of an axis,
				// that component is negated so it still points toward the centre.
				this.J(-position.ex() + (this.centerX - halfInnerWidth), position.ez() - (this.centerY + halfInnerHeight), force);
				force.ey(-force.ex());
				return force;
			}
			if (dx > halfInnerWidth && dy > halfInnerHeight)
			{
				this.J(-position.ex() + (this.centerX - halfInnerWidth), -position.ez() + (this.centerY - halfInnerHeight), force);
				force.ey(-force.ex());
				force.e0(-force.ez());
				return force;
			}
			if (-dx > halfInnerWidth && dy > halfInnerHeight)
			{
				this.J(position.ex() - (this.centerX + halfInnerWidth), -position.ez() + (this.centerY - halfInnerHeight), force);
				force.e0(-force.ez());
				return force;
			}
			// Only reached when at most one axis lies outside the inner box. A positive component
			// pushes toward larger x; e.g. width 500, margin 50 and a particle 225 left of the
			// centre give (225-200)/50 = 0.5.
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					// Returning here leaves the y component untouched; the corner tests above
					// ensure y lies within the inner range in this case.
					force.ey((dx - halfInnerWidth) / this.margin);
					return force;
				}
				force.ey(0.0);
			}
			else
			{
				if (-dx > halfInnerWidth)
				{
					force.ey((dx + halfInnerWidth) / this.margin);
					return force;
				}
				force.ey(0.0);
			}
			if (dy > 0.0)
			{
				if (dy > halfInnerHeight)
				{
					force.e0((dy - halfInnerHeight) / this.margin);
					return force;
				}
				force.e0(0.0);
			}
			else
			{
				if (-dy > halfInnerHeight)
				{
					force.e0((dy + halfInnerHeight) / this.margin);
					return force;
				}
				force.e0(0.0);
			}
			return force;
		}

		private void J(double dx, double dy, DDn force)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			// A point clearly further out along x gets a pure x force, and one clearly further out
			// along y a pure y force. Close to the corner (both distances under radius and aL.S of
			// the squared distance within radius), it is pushed straight back along both axes;
			// anything else blends the two using the radius. E.g. margin 50, radius 25, dx 40, dy
			// 10: 40-25 >= 10, so the force is (-0.8, 0).
			double radius = this.margin * this.cornerRatio;
			if (dx - radius >= dy)
			{
				forceX = -dx / this.margin;
			}
			else if (dy - radius >= dx)
			{
				forceY = -dy / this.margin;
			}
			else if (dx < radius && dy < radius && aL.S(dx * dx + dy * dy, 505, 413) <= radius)
			{
				forceX = -dx / this.margin;
				forceY = -dy / this.margin;
			}
			else
			{
				double root = aL.S(radius * radius - (dx - dy) * (dx - dy) / 2.0, 809, 845);
				double offset = (dx + dy) / 2.0 - root * 0.70710678118654757;
				double factor = (offset + radius) / (this.margin * radius);
				forceX = (offset - dx) * factor;
				forceY = (offset - dy) * factor;
			}
			force.ey(forceX);
			force.e0(forceY);
		}

		public void wR(DDe context, DDK layoutGraph)
		{
			// The same shift is added to every node; e.g. centre x 250 and dk() 100 move each node
			// 150 in x.
			double shiftX = this.centerX - layoutGraph.dk();
			double shiftY = this.centerY - layoutGraph.dl();
			eR cursor = layoutGraph.@do().pL();
			while (cursor.L)
			{
				DDK.NXz nodeData = layoutGraph.Aj(cursor.A);
				nodeData.g(nodeData.h1() + shiftX);
				nodeData.f(nodeData.h2() + shiftY);
				cursor.h();
			}
		}
	}
}
