/*
 * Computes curvature offsets from a rectangle with rounded corners and can shift a whole graph
 * onto that rectangle's center. The extent fields are set through H or the single-value setters,
 * and each of these recomputes centerX and centerY; yy and Ph read only those cached centers. yy
 * classifies the source location from layoutGraph.h0() as inside, beside or diagonally beyond an
 * inner rectangle that is shrunk by margin on every side, and it hands the diagonal cases to W.
 */
namespace t
{
	/// <summary>
	/// This <see cref="FFG">FFG</see> applies a rectangular geometry with rounded corners to the given points.
	/// </summary>
	internal sealed class FrO : FFG, FFF
	{
		private double width;
		private double height;
		private double left;
		private double top;
		private double centerX;
		private double centerY;
		/// <summary>
		/// W uses cornerRatio times margin as its corner radius, which is 25 with the defaults.
		/// </summary>
		private double cornerRatio = 0.5;
		private double margin = 50.0;
		public FrO()
		{
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}
		public FrO(double ax, double ay, double aw, double ah, double amax)
		{
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
			H(ax, ay, aw, ah);
			margin = amax;
		}
		public void H(double ax, double ay, double aw, double ah)
		{
			left = ax;
			top = ay;
			width = aw;
			height = ah;
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return margin;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(double value)
		{
			margin = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return cornerRatio;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(double value)
		{
			cornerRatio = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			height = value;
			centerY = top + value / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void f(double value)
		{
			width = value;
			centerX = left + value / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return left;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			left = value;
			centerX = value + width / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return top;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			top = value;
			centerY = value + height / 2.0;
		}
		public FFB yy(FFs layoutGraph, FFr edge, FFV defaultPoint)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				return defaultPoint;
			}
			FFB layout = layoutGraph.h0();
			// Gives the inner half-extent: with width 500 and margin 50 it is 200. For example, a
			// center x of 250 and a location x of 480 give dx = −230, and the side branch below
			// then sets x to (−230 + 200)/50 = −0.6.
			double halfWidth = (width - 2.0 * margin) / 2.0;
			double halfHeight = (height - 2.0 * margin) / 2.0;
			double dx = centerX - layout.ex();
			double dy = centerY - layout.ez();
			// dx and dy are the center minus the location, so −dx > halfWidth means the location
			// lies beyond the inner edge on the larger-x side. Each corner branch passes W the
			// non-negative distances past the nearest inner corner, then negates the components
			// that must face the other way for its quadrant.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				W(layout.ex() - (centerX + halfWidth), layout.ez() - (centerY + halfHeight), defaultPoint);
				return defaultPoint;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				W(-layout.ex() + (centerX - halfWidth), layout.ez() - (centerY + halfHeight), defaultPoint);
				defaultPoint.ey(-defaultPoint.ex());
				return defaultPoint;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				W(-layout.ex() + (centerX - halfWidth), -layout.ez() + (centerY - halfHeight), defaultPoint);
				defaultPoint.ey(-defaultPoint.ex());
				defaultPoint.e0(-defaultPoint.ez());
				return defaultPoint;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				W(layout.ex() - (centerX + halfWidth), -layout.ez() + (centerY - halfHeight), defaultPoint);
				defaultPoint.e0(-defaultPoint.ez());
				return defaultPoint;
			}
			// If only x is beyond the inner extent, the x offset is set and the method returns at
			// once. Otherwise x is zeroed and y is set from dy in the same way.
			if (dx > 0.0)
			{
				if (dx > halfWidth)
				{
					defaultPoint.ey((dx - halfWidth) / margin);
					return defaultPoint;
				}
			}
			else if (-dx > halfWidth)
			{
				defaultPoint.ey((dx + halfWidth) / margin);
				return defaultPoint;
			}
			defaultPoint.ey(0.0);
			if (dy > 0.0)
			{
				defaultPoint.e0(dy > halfHeight ? (dy - halfHeight) / margin : 0.0);
			}
			else
			{
				defaultPoint.e0(-dy > halfHeight ? (dy + halfHeight) / margin : 0.0);
			}
			return defaultPoint;
		}
		
		/// <summary>
		/// Splits the corner area by comparing x and y. When one distance exceeds the other by at
		/// least the radius, only that axis gets an offset. Close to the corner, inside the radius,
		/// both axes get one. In between, the point is related to an arc of radius
		/// margin·cornerRatio, and both offsets are scaled by the arc position.
		/// </summary>
		private void W(double x, double y, FFV result)
		{
			double dx = 0.0;
			double dy = 0.0;
			double radius = margin * cornerRatio;
			if (x - radius >= y)
			{
				dx = -x / margin;
			}
			else if (y - radius >= x)
			{
				dy = -y / margin;
			}
			else if (x < radius && y < radius && Ft.b(x * x + y * y, 73, 95) <= radius)
			{
				dx = -x / margin;
				dy = -y / margin;
			}
			else
			{
				double root = Ft.b(radius * radius - (x - y) * (x - y) / 2.0, 969, 991);
				double corner = (x + y) / 2.0 - root * 0.7071067811865476;
				double factor = (corner + radius) / (margin * radius);
				dx = (corner - x) * factor;
				dy = (corner - y) * factor;
			}
			result.ey(dx);
			result.e0(dy);
		}
		
		/// <summary>
		/// Moves every node by the same vector, centerX − graph.dk() and centerY − graph.dl(),
		/// reading each node through h1/h2 and writing it back through g/f.
		/// </summary>
		public void Ph(FFr dataProvider, FFl graph)
		{
			double num = centerX - graph.dk();
			double num2 = centerY - graph.dl();
			rl en = graph.@do().aL();
			while (true)
			{
				if (!en.V)
				{
					break;
				}
				FFl.Gjp layoutNode = graph.ch(en.D);
				layoutNode.g(layoutNode.h1() + num);
				layoutNode.f(layoutNode.h2() + num2);
				en.l();
			}
		}
	}
}
