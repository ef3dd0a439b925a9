/*
 * Pushes layout items back toward a rectangle and can move a whole graph onto it. pp returns a
 * force for an item that strays into the margin band along the rectangle's edges, and h shapes
 * that force in the corners. Xn shifts every node so that the graph's dk and dl point lands on the
 * rectangle's center. The center is cached in centerX and centerY, and every setter of left, top,
 * width or height recomputes it, because pp and Xn read only the cached values.
 */
namespace W
{
	internal sealed class KHJ : Kir, KiK
	{
		private double width;
		private double height;
		private double left;
		private double top;
		private double centerX;
		private double centerY;
		private double ratio = 0.5;
		private double margin = 50d;

		public KHJ() : base()
		{
			centerX = left + width / 2d;
			centerY = top + height / 2d;
		}

		public KHJ(double x, double y, double width, double height, double margin) : base()
		{
			// These two lines read fields that are still zero, so the center is 0,0 until w
			// recomputes it on the next line.
			centerX = left + this.width / 2d;
			centerY = top + this.height / 2d;
			w(x, y, width, height);
			this.margin = margin;
		}

		public void w(double x, double y, double width, double height)
		{
			left = x;
			top = y;
			this.width = width;
			this.height = height;
			centerX = left + this.width / 2d;
			centerY = top + this.height / 2d;
		}

		public KiH pp(Kie item, Kis context, Kiw force)
		{
			if (width <= 0d || height <= 0d)
			{
				return force;
			}
			KiH position = item.h0();
			// This is the half-size of the inner rectangle, which is the area shrunk by margin on
			// every side. For width 500 and margin 50 it is 200, so no x force applies within 200
			// of centerX.
			double halfWidth = (width - 2d * margin) / 2d;
			double halfHeight = (height - 2d * margin) / 2d;
			// A positive dx means the item lies on the low-x side of the center. The x component
			// is written by ey and read by ex, and the y component by e0 and ez.
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// Each corner test passes h the item's overshoot past the inner corner, mirrored so
			// that both values are positive. For corners on the low side, the matching component
			// is negated afterwards so that it points back inward.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				h(position.ex() - (centerX + halfWidth), position.ez() - (centerY + halfHeight), force);
				return force;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				h(-position.ex() + (centerX - halfWidth), position.ez() - (centerY + halfHeight), force);
				force.ey(-force.ex());
				return force;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				h(-position.ex() + (centerX - halfWidth), -position.ez() + (centerY - halfHeight), force);
				force.ey(-force.ex());
				force.e0(-force.ez());
				return force;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				h(position.ex() - (centerX + halfWidth), -position.ez() + (centerY - halfHeight), force);
				force.e0(-force.ez());
				return force;
			}
			// In the edge band, with left 0, width 500 and margin 50, an item at x 20 has dx 230
			// and gets 30/50 = 0.6 toward higher x. An item at x 480 gets -0.6.
			if (dx > 0d)
			{
				if (dx > halfWidth)
				{
					force.ey((dx - halfWidth) / margin);
					return force;
				}
				force.ey(0d);
			}
			else
			{
				if (-dx > halfWidth)
				{
					force.ey((dx + halfWidth) / margin);
					return force;
				}
				force.ey(0d);
			}
			if (dy > 0d)
			{
				force.e0(dy > halfHeight ? (dy - halfHeight) / margin : 0d);
			}
			else
			{
				force.e0(-dy > halfHeight ? (dy + halfHeight) / margin : 0d);
			}
			return force;
		}

		private void h(double dx, double dy, Kiw force)
		{
			double forceX = 0d;
			double forceY = 0d;
			// Reach decides how far one overshoot may exceed the other before the push runs along
			// one axis only. With margin 50 the reach is 25, so dx 40 and dy 10 give 40 - 25 >=
			// 10, and the force is -0.8 in x and 0 in y.
			double reach = margin * ratio;
			if (dx - reach >= dy)
			{
				forceX = -dx / margin;
			}
			else if (dy - reach >= dx)
			{
				forceY = -dy / margin;
			}
			else if (dx < reach && dy < reach && KlY.W(dx * dx + dy * dy, 466, 447) <= reach)
			{
				forceX = -dx / margin;
				forceY = -dy / margin;
			}
			else
			{
				// Otherwise the axes are blended: each component is the gap between a shared
				// diagonal value and that axis's overshoot, scaled by (diagonal + reach) / (margin
				// * reach).
				double offset = KlY.W(reach * reach - (dx - dy) * (dx - dy) / 2d, 9, 100);
				double diagonal = (dx + dy) / 2d - offset * 0.7071067811865476;
				double scale = (diagonal + reach) / (margin * reach);
				forceX = (diagonal - dx) * scale;
				forceY = (diagonal - dy) * scale;
			}
			force.ey(forceX);
			force.e0(forceY);
		}

		public void Xn(Kis context, Kic graph)
		{
			// This shift carries the graph's dk and dl point onto the cached center, and the loop
			// adds it to each node through g and f.
			double shiftX = centerX - graph.dk();
			double shiftY = centerY - graph.dl();
			sc cursor = graph.@do().S();
			while (cursor.W)
			{
				Kic.OnT info = graph.bO(cursor.I);
				info.g(info.h1() + shiftX);
				info.f(info.h2() + shiftY);
				cursor.V();
			}
		}

		public double f()
		{
			return margin;
		}

		public void e(double value)
		{
			margin = value;
		}

		public double d()
		{
			return ratio;
		}

		public void d(double value)
		{
			ratio = value;
		}

		public double b()
		{
			return height;
		}

		public void b(double value)
		{
			height = value;
			centerY = top + value / 2d;
		}

		public double c()
		{
			return width;
		}

		public void f(double value)
		{
			width = value;
			centerX = left + value / 2d;
		}

		public double a()
		{
			return left;
		}

		public void a(double value)
		{
			left = value;
			centerX = value + width / 2d;
		}

		public double e()
		{
			return top;
		}

		public void c(double value)
		{
			top = value;
			centerY = value + height / 2d;
		}
	}
}
