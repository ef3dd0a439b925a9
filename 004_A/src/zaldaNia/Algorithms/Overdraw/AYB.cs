using zaldaNia.Base;
using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// A rectangle with rounded corners that yields a layout vector for nodes
	/// outside its straight sides. </summary>
	internal sealed class AYB : AAk, AAj
	{
		/// <summary>
		/// the height of the rectangle </summary>
		private double rectHeight;
		/// <summary>
		/// the width of the rectangle </summary>
		private double rectWidth;
		/// <summary>
		/// The x of upper left corner of the rectangle </summary>
		private double left;
		/// <summary>
		/// The y of upper left corner of the rectangle </summary>
		private double top;
		/// <summary>
		/// x position of the center of the rectangle </summary>
		private double centerX;
		/// <summary>
		/// y position of the center of the rectangle </summary>
		private double centerY;
		/// <summary>
		/// the exclusion factor </summary>
		private double exclusionFactor = 0.5;
		/// <summary>
		/// arcRadius of the rounded rect </summary>
		private double cornerRadius = 50;

		/// <summary>
		/// Sets the rectangle to the specified values.
		/// </summary>
		/// <param name="x"> the upper left x position of the rectangle. </param>
		/// <param name="y"> the upper left y position of the rectangle. </param>
		/// <param name="width"> the width of the rectangle. </param>
		/// <param name="height"> the height of the rectangle. </param>
		public void W(double x, double y, double width, double height)
		{
			left = x;
			top = y;
			rectWidth = width;
			rectHeight = height;
			// The center is cached. Every setter below must update it together with its own field.
			centerX = left + rectWidth / 2;
			centerY = top + rectHeight / 2;
		}

		/// <summary>
		/// Returns the corner radius of the rectangle. </summary>
		/// <returns> the corner radius of the rectangle. </returns>
		public double f()
		{
			return cornerRadius;
		}

		/// <summary>
		/// Sets the corner radius of this rounded rectangle.
		/// </summary>
		/// <param name="newRadius"> the corner radius </param>
		public void e(double newRadius)
		{
			cornerRadius = newRadius;
		}

		/// <summary>
		/// Returns the exclusion factor. </summary>
		/// <seealso cref= #d(double) </seealso>
		public double d()
		{
			return exclusionFactor;
		}

		/// <summary>
		/// Sets the exclusion factor. It is multiplied with the corner radius to
		/// get the offset used when computing the corner normals.
		/// </summary>
		/// <param name="factor"> the exclusion factor </param>
		/// <seealso cref= #d() </seealso>
		public void d(double factor)
		{
			exclusionFactor = factor;
		}

		/// <summary>
		/// Returns the height of the rectangle. </summary>
		/// <returns> the height of the rectangle. </returns>
		public double b()
		{
			return rectHeight;
		}

		/// <summary>
		/// Sets the height of the rectangle. Note: this also adjusts the y position </summary>
		/// <param name="height"> the height of the rectangle. </param>
		public void b(double height)
		{
			rectHeight = height;
			// The top edge stays fixed, so the center moves by half the change in height.
			centerY = top + height / 2;
		}

		/// <summary>
		/// Returns the width of the rectangle. </summary>
		/// <returns> the width of the rectangle. </returns>
		public double c()
		{
			return rectWidth;
		}

		/// <summary>
		/// Sets the width of the rectangle. Note: this also adjusts the x position </summary>
		/// <param name="width"> the width of the rectangle. </param>
		public void f(double width)
		{
			rectWidth = width;
			// The left edge stays fixed, so the center moves by half the change in width.
			centerX = left + width / 2;
		}

		/// <summary>
		/// Returns the x position of the rectangle, that is, the upper left point. </summary>
		/// <returns> the x position of the rectangle, that is, the upper left point. </returns>
		public double a()
		{
			return left;
		}

		/// <summary>
		/// Sets the x position of the rectangle to the specified values.
		/// 
		/// This acts on the upper left x coordinate of the rectangle. </summary>
		/// <param name="newX"> the upper left x position to be set for the rectangle. </param>
		public void a(double newX)
		{
			left = newX;
			centerX = newX + rectWidth / 2;
		}

		/// <summary>
		/// Returns the y position of the rectangle, that is, the upper left point. </summary>
		/// <returns> the y position of the rectangle, that is, the upper left point. </returns>
		public double e()
		{
			return top;
		}

		/// <summary>
		/// Sets the y position of the rectangle to the specified values.
		/// 
		/// This acts on the upper left y coordinate of the rectangle. </summary>
		/// <param name="newY"> the upper left y position to be set for the rectangle. </param>
		public void c(double newY)
		{
			top = newY;
			centerY = newY + rectHeight / 2;
		}

		public AYB()
		{
			centerX = left + rectWidth / 2;
			centerY = top + rectHeight / 2;
		}

		public AYB(double x, double y, double width, double height, double arcRadius)
		{
			// These use the default zeros and are overwritten at once by W.
			centerX = left + rectWidth / 2;
			centerY = top + rectHeight / 2;
			W(x, y, width, height);
			cornerRadius = arcRadius;
		}

		/// <summary>
		/// Computes the layout vector for a given node using this shape. </summary>
		/// <param name="graph"> the layout graph. </param>
		/// <param name="data"> layout information for the graph. </param>
		/// <param name="layout"> layout under consideration. </param>
		/// <returns> the updated layout. </returns>
		public AAo bb(AAI graph, AAh data, AAM layout)
		{
			if (rectWidth <= 0)
			{
				return layout; // cannot overlap anything!
			}
			if (rectHeight <= 0)
			{
				return layout; // need non-empty space!
			}

			AAo pos = graph.h0();

			// half extents of the straight sides
			double halfWidth = (rectWidth - 2 * cornerRadius) / 2;
			// A corner radius larger than half a side makes these half extents negative.
			double halfHeight = (rectHeight - 2 * cornerRadius) / 2;

			double dx = centerX - pos.ex();
			double dy = centerY - pos.ez();

			// The four corner regions are where the node lies beyond both half extents. The checks
			// below mirror the top-right case onto the other corners by flipping signs.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				SetCornerNormal(pos.ex() - (centerX + halfWidth), pos.ez() - (centerY + halfHeight), layout);
				return layout;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				SetCornerNormal(-pos.ex() + (centerX - halfWidth), pos.ez() - (centerY + halfHeight), layout);
				layout.ey(-layout.ex());
				return layout;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				SetCornerNormal(-pos.ex() + (centerX - halfWidth), -pos.ez() + (centerY - halfHeight), layout);
				layout.ey(-layout.ex());
				layout.e0(-layout.ez());
				return layout;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				SetCornerNormal(pos.ex() - (centerX + halfWidth), -pos.ez() + (centerY - halfHeight), layout);
				layout.e0(-layout.ez());
				return layout;
			}

			// Along the sides, the push is the distance beyond the straight part measured in
			// corner radii. With halfWidth 200 and radius 50, dx = 250 gives 1.
			if (dx > 0)
			{
				if (dx > halfWidth)
				{
					layout.ey((dx - halfWidth) / cornerRadius);
					return layout;
				}
				// A node inside the horizontal extent gets 0 for x and still goes on to the y
				// test.
				layout.ey(0);
			}
			else
			{
				if (-dx > halfWidth)
				{
					layout.ey((dx + halfWidth) / cornerRadius);
					return layout;
				}
				layout.ey(0);
			}

			if (dy > 0)
			{
				if (dy > halfHeight)
				{
					layout.e0((dy - halfHeight) / cornerRadius);
					return layout;
				}
				layout.e0(0);
			}
			else
			{
				if (-dy > halfHeight)
				{
					layout.e0((dy + halfHeight) / cornerRadius);
					return layout;
				}
				layout.e0(0);
			}

			return layout;
		}

		/// <summary>
		/// Normal of the estimated overlap area at a corner, may not be exactly accurate.
		/// </summary>
		private void SetCornerNormal(double x, double y, AAM layout)
		{
			double r = 0, tmpY = 0;
			double off = cornerRadius * exclusionFactor;
			// Points closer to one axis get a pure axis normal. Points near the diagonal get the
			// blended normal below.
			if (x - off >= y)
			{
				r = -x / cornerRadius;
			}
			else if (y - off >= x)
			{
				tmpY = -y / cornerRadius;
			}
			else if (x < off && y < off && Bz.V(x * x + y * y, 46, 97) <= off)
			{
				r = -x / cornerRadius;
				tmpY = -y / cornerRadius;
			}
			else
			{
				double offset = Bz.V(off * off - (x - y) * (x - y) / 2, 187, 244);
				// 0.7071… is 1/√2; it projects the offset onto the diagonal.
				double relativeProj = (x + y) / 2 - offset * 0.70710678118654757;
				double normFactor = (relativeProj + off) / (cornerRadius * off);
				r = (relativeProj - x) * normFactor;
				tmpY = (relativeProj - y) * normFactor;
			}
			layout.ey(r);
			layout.e0(tmpY);
		}

		/// <summary>
		/// Moves all nodes of the output by the offset between the center of the
		/// rectangle and the reference point of the output.
		/// </summary>
		/// <param name="graph"> the layout graph. </param>
		/// <param name="output"> layout calculated so far. </param>
		public void RJ(AAh graph, AAF output)
		{
			// The shift is the difference between the rectangle center and the output reference
			// point, and every node gets the same shift.
			var cX = centerX - output.dk();
			var cY = centerY - output.dl();
			Yu yCursor = output.@do().SK();
			while (yCursor.r)
			{
				var layout = output.pY(yCursor.y);
				layout.g(layout.h1() + cX);
				layout.f(layout.h2() + cY);
				yCursor.v();
			}
		}
	}
}
