/*
 * Rounded rectangle that yields a force pulling positions back inside it and can recenter a whole
 * graph on itself. MM compares a position with an inner rectangle inset by rounding on each side.
 * Inside it the result is zero, beside an edge it grows linearly, and beyond a corner
 * ApplyCornerForce works on a mirrored offset. The setters keep centerX and centerY in step with
 * left, top, width and height.
 */
namespace M
{
	internal sealed class BBz : Baj, Ban
	{
		private double width;

		private double height;

		private double left;

		private double top;

		private double centerX;

		private double centerY;

		/// <summary>
		/// Each setter of left, top, width or height recomputes the matching centre, so centerX =
		/// left + width/2 and centerY = top + height/2 hold after any such call.
		/// </summary>
		public void O(double x, double y, double width, double height)
		{
			left = x;
			top = y;
			this.width = width;
			this.height = height;
			centerX = left + this.width / 2.0;
			centerY = top + this.height / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return rounding;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(double p)
		{
			rounding = p;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return cornerRatio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(double p)
		{
			cornerRatio = p;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return height;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double p)
		{
			height = p;
			centerY = top + p / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return width;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(double p)
		{
			width = p;
			centerX = left + p / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return left;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double p)
		{
			left = p;
			centerX = p + width / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return top;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(double p)
		{
			top = p;
			centerY = p + height / 2.0;
		}

		private double cornerRatio = 0.5;

		private double rounding = 50.0;

		public BBz()
		{
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}

		/// <summary>
		/// rounding replaces the initializer's 50, while cornerRatio stays 0.5.
		/// </summary>
		public BBz(double x, double y, double width, double height, double rounding)
		{
			centerX = left + this.width / 2.0;
			centerY = top + this.height / 2.0;
			O(x, y, width, height);
			this.rounding = rounding;
		}

		public Bad MM(Baq b, BaM dataAcceptor, BaI result)
		{
			// A rectangle with no area leaves result as it was passed in.
			if (width <= 0.0 || height <= 0.0)
			{
				return result;
			}
			Bad position = b.h0();
			// Rounding must be nonzero, because the edge and corner forces divide by it; if it
			// exceeds half a side, the inner half size is negative.
			double halfInnerWidth = (width - 2.0 * rounding) / 2.0;
			double halfInnerHeight = (height - 2.0 * rounding) / 2.0;
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// Corners are tested first. Each mirrors the offset past its nearest inner corner into
			// positive values, and the sign flips below restore the direction for the mirrored
			// axes.
			if (-dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				return result;
			}
			if (dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				result.ey(-result.ex());
				return result;
			}
			if (dx > halfInnerWidth && dy > halfInnerHeight)
			{
				ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.ey(-result.ex());
				result.e0(-result.ez());
				return result;
			}
			if (-dx > halfInnerWidth && dy > halfInnerHeight)
			{
				ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.e0(-result.ez());
				return result;
			}
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					// Example: width 300, left 0 and rounding 50 give centre 150 and an inner half
					// width of 100; at x 10, dx is 140 and the result is (140−100)/50 = 0.8,
					// reaching 1 at the outer edge x 0.
					result.ey((dx - halfInnerWidth) / rounding);
					return result;
				}
			}
			else if (-dx > halfInnerWidth)
			{
				result.ey((dx + halfInnerWidth) / rounding);
				return result;
			}
			result.ey(0.0);
			if (dy > 0.0)
			{
				if (dy > halfInnerHeight)
				{
					result.e0((dy - halfInnerHeight) / rounding);
					return result;
				}
			}
			else if (-dy > halfInnerHeight)
			{
				result.e0((dy + halfInnerHeight) / rounding);
				return result;
			}
			result.e0(0.0);
			return result;
		}

		/// <summary>
		/// x and y are distances past the inner corner. With rounding 50 and cornerRatio 0.5 the
		/// radius is 25; at (40, 10), 40−25 ≥ 10, so only the x component is set, to −0.8.
		/// </summary>
		private void ApplyCornerForce(double x, double y, BaI result)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			double radius = rounding * cornerRatio;
			if (x - radius >= y)
			{
				forceX = -x / rounding;
			}
			else if (y - radius >= x)
			{
				forceY = -y / rounding;
			}
			else if (x < radius && y < radius && pI.B(x * x + y * y, 'β', 960) <= radius)
			{
				// Close to the inner corner, both components point back in proportion to the
				// offset.
				forceX = -x / rounding;
				forceY = -y / rounding;
			}
			else
			{
				// Otherwise the point lies near the diagonal beyond the radius; the force points
				// from it toward (mid, mid), scaled by (mid + radius)/(rounding·radius).
				double root = pI.B(radius * radius - (x - y) * (x - y) / 2.0, 'ƅ', 503);
				double mid = (x + y) / 2.0 - root * 0.7071067811865476;
				double scale = (mid + radius) / (rounding * radius);
				forceX = (mid - x) * scale;
				forceY = (mid - y) * scale;
			}
			result.ey(forceX);
			result.e0(forceY);
		}

		/// <summary>
		/// Shifts every node so that the point b reports through dk and dl lands on the centre; a
		/// centre at x 250 with dk 100 adds 150 to each node's h1 value through g.
		/// </summary>
		public void Fy(BaM dataAcceptor, Bae b)
		{
			double offsetX = centerX - b.dk();
			double offsetY = centerY - b.dl();
			rG cursor = b.@do().Mg();
			while (cursor.I)
			{
				Bae.WVT nodeData = b.XH(cursor.a);
				nodeData.g(nodeData.h1() + offsetX);
				nodeData.f(nodeData.h2() + offsetY);
				cursor.X();
			}
		}
	}
}
