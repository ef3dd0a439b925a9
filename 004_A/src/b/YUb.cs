/*
 * Keeps nodes inside a rectangle. bb returns a force that grows across a margin band inside each
 * side, with rounded handling of the four corners through ApplyCornerForce. sb shifts every node
 * of a layout by the difference between the rectangle's center and layout.dk()/dl(). Every setter
 * of x, y, width or height recomputes centerX and centerY, so they always match the bounds.
 */
namespace b
{
	sealed internal class YUb : Ybz, Ybj
	{
		private double width;
		private double height;
		private double x;
		private double y;
		private double centerX;
		private double centerY;
		public void J(double left, double top, double width, double height)
		{
			this.x = left;
			this.y = top;
			this.width = width;
			this.height = height;
			this.centerX = this.x + this.width / 2.0;
			this.centerY = this.y + this.height / 2.0;
		}
		/// <summary>
		/// Accessor names do not pair up: c() reads width while c(double) sets y, and f() reads
		/// margin while f(double) sets width.
		/// </summary>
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
			return this.cornerFactor;
		}
		public void d(double value)
		{
			this.cornerFactor = value;
		}
		public double b()
		{
			return this.height;
		}
		public void b(double value)
		{
			this.height = value;
			this.centerY = this.y + value / 2.0;
		}
		public double c()
		{
			return this.width;
		}
		public void f(double value)
		{
			this.width = value;
			this.centerX = this.x + value / 2.0;
		}
		public double a()
		{
			return this.x;
		}
		public void a(double value)
		{
			this.x = value;
			this.centerX = value + this.width / 2.0;
		}
		public double e()
		{
			return this.y;
		}
		public void c(double value)
		{
			this.y = value;
			this.centerY = value + this.height / 2.0;
		}
		private double cornerFactor = 0.5;
		private double margin = 50.0;
		public YUb()
		{
			this.centerX = this.x + this.width / 2.0;
			this.centerY = this.y + this.height / 2.0;
		}
		public YUb(double left, double top, double width, double height, double margin)
		{
			this.centerX = this.x + this.width / 2.0;
			this.centerY = this.y + this.height / 2.0;
			this.J(left, top, width, height);
			this.margin = margin;
		}
		public Ybt bb(Ybd node, YbG context, Ybs force)
		{
			if (this.width <= 0.0)
			{
				return force;
			}
			if (this.height <= 0.0)
			{
				return force;
			}
			Ybt position = node.h0();
			// Half-extents of the inner rectangle left after removing margin from each side; width
			// 300 and margin 50 give 100.
			double halfInnerWidth = (this.width - 2.0 * this.margin) / 2.0;
			double halfInnerHeight = (this.height - 2.0 * this.margin) / 2.0;
			double dx = this.centerX - position.ex();
			double dy = this.centerY - position.ez();
			// Each corner test means the position lies beyond the inner rectangle on both axes.
			// The offsets passed to ApplyCornerForce are made positive, and for corners on the
			// negative side the signs are flipped back afterwards.
			if (-dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				this.ApplyCornerForce(position.ex() - (this.centerX + halfInnerWidth), position.ez() - (this.centerY + halfInnerHeight), force);
				return force;
			}
			if (dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				this.ApplyCornerForce(-position.ex() + (this.centerX - halfInnerWidth), position.ez() - (this.centerY + halfInnerHeight), force);
				force.ey(-force.ex());
				return force;
			}
			if (dx > halfInnerWidth && dy > halfInnerHeight)
			{
				this.ApplyCornerForce(-position.ex() + (this.centerX - halfInnerWidth), -position.ez() + (this.centerY - halfInnerHeight), force);
				force.ey(-force.ex());
				force.e0(-force.ez());
				return force;
			}
			if (-dx > halfInnerWidth && dy > halfInnerHeight)
			{
				this.ApplyCornerForce(position.ex() - (this.centerX + halfInnerWidth), -position.ez() + (this.centerY - halfInnerHeight), force);
				force.e0(-force.ez());
				return force;
			}
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					// With halfInnerWidth 100 and margin 50, dx 130 gives 0.6, and dx 150 (the
					// outer edge) gives 1. Returning here leaves e0 unset.
					force.ey((dx - halfInnerWidth) / this.margin);
					return force;
				}
				// Inside the band on this axis, the component is zeroed before the other axis is
				// checked.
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
		private void ApplyCornerForce(double offsetX, double offsetY, Ybs force)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			// radius is the corner rounding: 25 with the default margin 50 and cornerFactor 0.5.
			double radius = this.margin * this.cornerFactor;
			// When one offset exceeds the other by at least radius, only that axis pushes back;
			// radius 25, offsetX 40 and offsetY 10 give forceX -0.8.
			if (offsetX - radius >= offsetY)
			{
				forceX = -offsetX / this.margin;
			}
			else if (offsetY - radius >= offsetX)
			{
				forceY = -offsetY / this.margin;
			}
			else if (offsetX < radius && offsetY < radius && YkR.FDY.h(offsetX * offsetX + offsetY * offsetY, 511, 492) <= radius)
			{
				forceX = -offsetX / this.margin;
				forceY = -offsetY / this.margin;
			}
			else
			{
				// Otherwise the force points from the offsets toward the point (diagonal,
				// diagonal) on the line offsetX = offsetY, scaled by scale; 0.7071067811865476 is
				// 1/√2.
				double root = YkR.FDY.h(radius * radius - (offsetX - offsetY) * (offsetX - offsetY) / 2.0, 735, 716);
				double diagonal = (offsetX + offsetY) / 2.0 - root * 0.7071067811865476;
				double scale = (diagonal + radius) / (this.margin * radius);
				forceX = (diagonal - offsetX) * scale;
				forceY = (diagonal - offsetY) * scale;
			}
			force.ey(forceX);
			force.e0(forceY);
		}
		public void sb(YbG context, Ybk layout)
		{
			// Each node the cursor reaches gets shiftX added to its h1() value through g, and
			// shiftY added to its h2() value through f.
			double shiftX = this.centerX - layout.dk();
			double shiftY = this.centerY - layout.dl();
			RR cursor = layout.@do().fu();
			while (cursor.h)
			{
				Ybk.FxP nodeLayout = layout.kI(cursor.d);
				nodeLayout.g(nodeLayout.h1() + shiftX);
				nodeLayout.f(nodeLayout.h2() + shiftY);
				cursor.G();
			}
		}
	}
}
