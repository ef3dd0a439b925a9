/*
 * Pulls layout node positions toward the center of an axis-aligned ellipse by one common factor,
 * chosen from the corners of the node rectangles. bT collects nodes whose h9() is 1 and passes
 * them to an aR on the graph through TX. It then scales and afterwards calls g on that aR.
 * ScaleIntoEllipse combines, through Vg.GL.i, the values u returns for each node's four corners.
 * When the result is below 1, it moves every position toward the center by that factor and leaves
 * node sizes as they are.
 */
namespace d
{
	internal sealed class mIh :  mmW
	{
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;
		public mIh(double x, double y, double horizontalRadius, double verticalRadius)
		{
			centerX = x;
			centerY = y;
			radiusX = horizontalRadius;
			radiusY = verticalRadius;
		}
		public void bT(mmB context, mmD layout)
		{
			IV graph = layout.@do();
			aR hider = new aR(graph);
			Rl fixedNodes = new Rl();
			RQ cursor = graph.oA();
			while (cursor.D)
			{
				if (layout.RG(cursor.u).h9() == 1)
				{
					fixedNodes.Add(cursor.u);
				}
				cursor.k();
			}
			hider.TX(fixedNodes);
			ScaleIntoEllipse(context, layout);
			hider.g();
		}
		private void ScaleIntoEllipse(mmB context, mmD layout)
		{
			double factor = 1;
			IV graph = layout.@do();
			RQ nodes = graph.oA();
			while (nodes.D)
			{
				mmV node = layout.RW(nodes.u);
				double halfWidth = node.h5() * 0.5;
				double x = node.h1();
				double halfHeight = node.h4() * 0.5;
				double y = node.h2();
				factor = Vg.GL.i(factor, mIh.u(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight), 653, 699);
				factor = Vg.GL.i(factor, mIh.u(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight), 748, 730);
				factor = Vg.GL.i(factor, mIh.u(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight), 238, 216);
				factor = Vg.GL.i(factor, mIh.u(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight), 152, 174);
				// A factor of 0 ends the scan, and the remaining nodes are not checked.
				if (factor == 0)
				{
					break;
				}
				nodes.k();
			}
			if (factor < 1)
			{
				RQ cursor = graph.oA();
				while (cursor.D)
				{
					mmD.fNE nodeLayout = layout.RG(cursor.u);
					double oldX = nodeLayout.h1();
					double oldY = nodeLayout.h2();
					// Example: with center (0, 0) and factor 0.5, a node at (100, 40) moves to
					// (50, 20).
					double newX = centerX + (oldX - centerX) * factor;
					double newY = centerY + (oldY - centerY) * factor;
					nodeLayout.g(newX);
					nodeLayout.f(newY);
					cursor.k();
				}
			}
		}
		/// <summary>
		/// Works in coordinates where the ellipse becomes the unit circle. A corner inside or on it
		/// returns 1; for example, radii 100 and 50 centered at 0 with corner (60, 30) give 0.36 +
		/// 0.36 = 0.72. Otherwise it meets the line through the node center and the corner with the
		/// circle and compares the corner's gap to that point with centerDistance.
		/// </summary>
		internal static double u(double ellipseX, double ellipseY, double ellipseRadiusX, double ellipseRadiusY, double nodeX, double nodeY, double offsetX, double offsetY)
		{
			double cornerX = nodeX + offsetX;
			double cornerY = nodeY + offsetY;
			double relativeCornerX = (cornerX - ellipseX) / ellipseRadiusX;
			double relativeCornerY = (cornerY - ellipseY) / ellipseRadiusY;
			double cornerDistanceSquared = relativeCornerX * relativeCornerX + relativeCornerY * relativeCornerY;
			if (cornerDistanceSquared <= 1)
			{
				return 1;
			}
			double relativeCenterX = (nodeX - ellipseX) / ellipseRadiusX;
			double relativeCenterY = (nodeY - ellipseY) / ellipseRadiusY;
			double centerDistance = Vg.GL.R(relativeCenterX * relativeCenterX + relativeCenterY * relativeCenterY, 455, 497);
			double deltaX = relativeCornerX - relativeCenterX;
			double deltaY = relativeCornerY - relativeCenterY;
			// baseX and baseY equal the relative node center, endX and endY equal the relative
			// corner, and cross is the 2D cross product of the delta with the corner.
			double baseX = relativeCornerX - deltaX;
			double baseY = relativeCornerY - deltaY;
			double endX = deltaX + baseX;
			double endY = deltaY + baseY;
			double unitRadius = 1;
			double baseLengthSquared = baseX * baseX + baseY * baseY;
			double cross = deltaX * endY - endX * deltaY;
			double discriminant = unitRadius * unitRadius * baseLengthSquared - cross * cross;
			// A negative discriminant means the line misses the circle, and the result is 0.
			if (discriminant < 0)
			{
				return 0;
			}
			double root = Vg.GL.R(discriminant, 832, 886);
			double hitX = (cross * baseY + baseX * root) / baseLengthSquared;
			double hitY = (- cross * baseX + baseY * root) / baseLengthSquared;
			double gapX = hitX - relativeCornerX;
			double gapY = - 1 + unitRadius + hitY - relativeCornerY;
			double gap = Vg.GL.R(gapX * gapX + gapY * gapY, 654, 696);
			// Returns the share of centerDistance left after subtracting the gap, or 0 when the
			// gap is at least as large.
			if (gap < centerDistance)
			{
				return (centerDistance - gap) / centerDistance;
			}
			return 0;
		}
	}
}
