/*
 * A rectangular boundary force with rounded corners. Nodes inside the inner area, which is the
 * rectangle shrunk by margin on each side, get no push. Nodes in the band are pushed toward the
 * center in proportion to their depth divided by margin. gn shifts all nodes so that the graph's
 * dk/dl point moves onto the rectangle's center.
 */
namespace k
{
	internal sealed class cTq : cNi, cNV
	{
		private double width;

		private double height;

		private double left;

		private double top;

		private double centerX;

		private double centerY;

		/// <summary>
		/// The corner rounding radius is margin times this factor; 0.5 with margin 50 gives 25.
		/// </summary>
		private double cornerFactor = 0.5;

		private double margin = 50.0;

		public void X(double x, double y, double newWidth, double newHeight)
		{
			left = x;
			top = y;
			width = newWidth;
			height = newHeight;
			centerX = left + ((width) * 0.5);
			centerY = top + ((height) * 0.5);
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
			return cornerFactor;
		}

		public void d(double value)
		{
			cornerFactor = value;
		}

		public double b()
		{
			return height;
		}

		/// <summary>
		/// Every size or position setter recomputes the matching center coordinate, which vv relies
		/// on.
		/// </summary>
		public void b(double value)
		{
			height = value;
			centerY = top + (value * 0.5);
		}

		public double c()
		{
			return width;
		}

		public void f(double value)
		{
			width = value;
			centerX = left + (value * 0.5);
		}

		public double a()
		{
			return left;
		}

		public void a(double value)
		{
			left = value;
			centerX = value + (width * 0.5);
		}

		public double e()
		{
			return top;
		}

		public void c(double value)
		{
			top = value;
			centerY = value + (height * 0.5);
		}

		public cTq()
		{
			centerX = left + (width * 0.5);
			centerY = top + (height * 0.5);
		}

		public cTq(double x, double y, double newWidth, double newHeight, double newMargin)
		{
			centerX = left + (width * 0.5);
			centerY = top + (height * 0.5);
			X(x, y, newWidth, newHeight);
			margin = newMargin;
		}

		public cNf vv(cNl graph, cND context, cNA result)
		{
			// A zero or negative size leaves result untouched.
			if (width <= 0.0 || height <= 0.0)
			{
				return result;
			}

			cNf position = graph.h0();
			// Half the inner area's size. Past this distance from the center a node is in the
			// margin band.
			double halfInnerWidth = (width - (2.0 * margin)) * 0.5;
			double halfInnerHeight = (height - (2.0 * margin)) * 0.5;
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// The four corner cases measure positive offsets past the inner corner and let X
			// compute an inward force. The sign of each component is then flipped where that
			// corner's axis points the other way.
			if (-dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				X(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				return result;
			}

			if (dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				X(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				result.ey(-result.ex());
				return result;
			}

			if (dx > halfInnerWidth && dy > halfInnerHeight)
			{
				X(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.ey(-result.ex());
				result.e0(-result.ez());
				return result;
			}

			if (-dx > halfInnerWidth && dy > halfInnerHeight)
			{
				X(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.e0(-result.ez());
				return result;
			}

			// Side bands: reaching here with dx beyond the band means dy is inside it, because the
			// corners returned earlier. For example, center 150, half-width 150, margin 50 and x
			// -25 give dx 175 and a force of (175-150)/50 = 0.5.
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					result.ey((dx - halfInnerWidth) / margin);
					return result;
				}

				result.ey(0.0);
			}
			else
			{
				if (-dx > halfInnerWidth)
				{
					result.ey((dx + halfInnerWidth) / margin);
					return result;
				}

				result.ey(0.0);
			}

			if (dy > 0.0)
			{
				if (dy > halfInnerHeight)
				{
					result.e0((dy - halfInnerHeight) / margin);
					return result;
				}

				result.e0(0.0);
				return result;
			}

			if (-dy > halfInnerHeight)
			{
				result.e0((dy + halfInnerHeight) / margin);
				return result;
			}

			result.e0(0.0);
			return result;
		}

		/// <summary>
		/// Offsets are both positive and measured from the inner corner; the returned components
		/// are negative, pointing back toward it. For example, margin 50, radius 25 and offsets
		/// (40, 10) give 40-25 ≥ 10, so forceX is -0.8 and forceY is 0.
		/// </summary>
		private void X(double offsetX, double offsetY, cNA result)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			double radius = margin * cornerFactor;
			if (offsetX - radius >= offsetY)
			{
				forceX = -offsetX / margin;
			}
			else if (offsetY - radius >= offsetX)
			{
				forceY = -offsetY / margin;
			}
			else if (offsetX < radius && offsetY < radius && cHV.g((offsetX * offsetX) + (offsetY * offsetY), '\u030F', 858) <= radius)
			{
				forceX = -offsetX / margin;
				forceY = -offsetY / margin;
			}
			else
			{
				// Offsets too close to each other for either straight branch fall here near the
				// diagonal. 0.7071067811865476 is 1/√2, used to project the cHV.g value onto the
				// diagonal.
				double distance = cHV.g((radius * radius) - (((offsetX - offsetY) * (offsetX - offsetY)) * 0.5), '\u0308', 861);
				double diagonal = ((offsetX + offsetY) * 0.5) - (distance * 0.7071067811865476);
				double scale = (diagonal + radius) / (margin * radius);
				forceX = ((diagonal - offsetX) * scale);
				forceY = ((diagonal - offsetY) * scale);
			}

			result.ey(forceX);
			result.e0(forceY);
		}

		/// <summary>
		/// Adds the same offset, centre minus graph.dk()/dl(), to every node through g and f. This
		/// keeps the nodes' relative positions.
		/// </summary>
		public void gn(cND context, cNk graph)
		{
			double offsetX = centerX - graph.dk();
			double offsetY = centerY - graph.dl();
			Mr cursor = graph.@do().Rs();
			while (cursor.o)
			{
				cNk.LQi layout = graph.Wv(cursor.A);
				layout.g(layout.h1() + offsetX);
				layout.f(layout.h2() + offsetY);
				cursor.s();
			}
		}
	}
}
