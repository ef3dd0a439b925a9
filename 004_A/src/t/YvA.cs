/*
 * Computes a containment force for a rectangle given by left, top, width and height. xx gives zero
 * force inside the rectangle shrunk by margin on every side, and a force that grows with the
 * overshoot once a position enters that band. Where a position is past the inner rectangle on both
 * axes, ApplyCornerForce handles the corner. Every setter that moves a side also recomputes
 * centerX or centerY, so xx always reads a center that matches the bounds. Lb is separate: it adds
 * the offset between this center and the values i.dk() and i.dl() to every node of the graph.
 */
namespace T
{
	internal sealed class YvA : YfN, YYR
	{
		/// <summary>
		/// Sets all four bounds at once and recomputes both center coordinates. The arguments are
		/// left, top, width and height, in that order.
		/// </summary>
		public void h(double g, double i, double j, double l)
		{
			this.left = g;
			this.top = i;
			this.width = j;
			this.height = l;
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
		}
		/// <summary>
		/// Multiplied by margin, this gives the corner radius used in ApplyCornerForce. With the
		/// defaults of 0.5 and 50 the radius is 25.
		/// </summary>
		private double cornerFactor = 0.5;
		private double width;
		private double height;
		private double left;
		private double top;
		private double centerX;
		private double centerY;
		/// <summary>
		/// Width of the band along each side where the force ramps up. Every force component is
		/// divided by it.
		/// </summary>
		private double margin = 50.0;
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return this.margin;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(double g)
		{
			this.margin = g;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return this.cornerFactor;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(double g)
		{
			this.cornerFactor = g;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return this.height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double g)
		{
			this.height = g;
			// Top stays fixed, so the center moves by half the change in height; the width setter
			// below does the same with left.
			this.centerY = this.top + g / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return this.width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void f(double g)
		{
			this.width = g;
			this.centerX = this.left + g / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return this.left;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double g)
		{
			this.left = g;
			this.centerX = g + this.width / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return this.top;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double g)
		{
			this.top = g;
			this.centerY = g + this.height / 2.0;
		}
		public YvA()
		{
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
		}
		public YvA(double g, double i, double j, double l, double m)
		{
			this.centerX = this.left + this.width / 2.0;
			this.centerY = this.top + this.height / 2.0;
			this.h(g, i, j, l);
			this.margin = m;
		}
		/// <summary>
		/// Returns j unchanged when the width or height is not positive.
		/// </summary>
		public YYw xx(YYl g, YYD i, YYZ j)
		{
			if (this.width <= 0.0)
			{
				return j;
			}
			if (this.height <= 0.0)
			{
				return j;
			}
			YYw position = g.h0();
			// Half extents of the inner, force-free rectangle; for example, a width of 500 with a
			// margin of 50 gives 200.
			double halfWidth = (this.width - 2.0 * this.margin) / 2.0;
			double halfHeight = (this.height - 2.0 * this.margin) / 2.0;
			// dx is positive when the position lies at a smaller x than the center.
			double dx = this.centerX - position.ex();
			double dy = this.centerY - position.ez();
			// The four corner cases come first. The distances passed in are measured from the
			// nearest inner corner and mirrored so both are positive; the sign flips after each
			// call map the result back to the real corner.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				this.ApplyCornerForce(position.ex() - (this.centerX + halfWidth), position.ez() - (this.centerY + halfHeight), j);
				return j;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				this.ApplyCornerForce(-position.ex() + (this.centerX - halfWidth), position.ez() - (this.centerY + halfHeight), j);
				j.ey(-j.ex());
				return j;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				this.ApplyCornerForce(-position.ex() + (this.centerX - halfWidth), -position.ez() + (this.centerY - halfHeight), j);
				j.ey(-j.ex());
				j.e0(-j.ez());
				return j;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				this.ApplyCornerForce(position.ex() - (this.centerX + halfWidth), -position.ez() + (this.centerY - halfHeight), j);
				j.e0(-j.ez());
				return j;
			}
			// This is the per-axis case. Example: left 0, width 500 and margin 50 give centerX 250
			// and halfWidth 200; at x 480, dx is -230, so the x component becomes (-230+200)/50 =
			// -0.6, pointing back toward the center.
			if (dx > 0.0)
			{
				if (dx > halfWidth)
				{
					j.ey((dx - halfWidth) / this.margin);
					return j;
				}
				j.ey(0.0);
			}
			else
			{
				if (-dx > halfWidth)
				{
					j.ey((dx + halfWidth) / this.margin);
					return j;
				}
				j.ey(0.0);
			}
			// The y component follows the same rule as x.
			if (dy > 0.0)
			{
				if (dy > halfHeight)
				{
					j.e0((dy - halfHeight) / this.margin);
					return j;
				}
				j.e0(0.0);
				return j;
			}
			if (-dy > halfHeight)
			{
				j.e0((dy + halfHeight) / this.margin);
				return j;
			}
			j.e0(0.0);
			return j;
		}
		/// <summary>
		/// dx and dy are non-negative overshoots past an inner corner, in a mirrored frame where
		/// negative components point back inside. Example: margin 50 and cornerFactor 0.5 give a
		/// radius of 25; dx 40 and dy 10 take the first branch, giving forceX -0.8 and forceY 0.
		/// </summary>
		private void ApplyCornerForce(double dx, double dy, YYZ force)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			double radius = this.margin * this.cornerFactor;
			// When one overshoot exceeds the other by at least the radius, only that axis is
			// pushed, just as beside a straight side.
			if (dx - radius >= dy)
			{
				forceX = -dx / this.margin;
			}
			else if (dy - radius >= dx)
			{
				forceY = -dy / this.margin;
			}
			else if (dx < radius && dy < radius && OJ.V(dx * dx + dy * dy, 772, 828) <= radius)
			{
				forceX = -dx / this.margin;
				forceY = -dy / this.margin;
			}
			else
			{
				// For the remaining positions, each component comes from the gap between its
				// overshoot and the shared value diagonal, scaled by (diagonal + radius) / (margin
				// · radius).
				double offset = OJ.V(radius * radius - (dx - dy) * (dx - dy) / 2.0, 842, 882);
				double diagonal = (dx + dy) / 2.0 - offset * 0.7071067811865476;
				double scale = (diagonal + radius) / (this.margin * radius);
				forceX = (diagonal - dx) * scale;
				forceY = (diagonal - dy) * scale;
			}
			force.ey(forceX);
			force.e0(forceY);
		}
		/// <summary>
		/// Adds shiftX to each node's h1 value and shiftY to its h2 value, writing them back
		/// through g and f.
		/// </summary>
		public void Lb(YYD g, YYJ i)
		{
			double shiftX = this.centerX - i.dk();
			double shiftY = this.centerY - i.dl();
			vt graph = i.@do();
			fN cursor = graph.xG();
			while (cursor.X)
			{
				YYJ.bsn nodeLayout = i.vf(cursor.T);
				nodeLayout.g(nodeLayout.h1() + shiftX);
				nodeLayout.f(nodeLayout.h2() + shiftY);
				cursor.v();
			}
		}
	}
}
