/*
 * Keeps nodes inside an axis-aligned ellipse by shrinking all positions toward its center with one
 * shared factor. sb collects the nodes whose h9() is 1, hands them to a bh built on the graph,
 * scales, then calls YY on it, so the scaling runs between those two calls.
 */
namespace b
{
	/// <summary>
	/// Ensures that all nodes are inside an ellipse.
	/// </summary>
	internal sealed class YUM : Ybj
	{
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;

		public YUM(double centerX, double centerY, double radiusX, double radiusY)
		{
			this.centerX = centerX;
			this.centerY = centerY;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}

		public void sb(YbG context,Ybk layout)
		{
			RW graph = layout.@do();
                bh cfg = new bh(graph);
			RY nodes = new RY();
			RR nIt = graph.fu();
			while (nIt.h) 
			{
				if (layout.kI(nIt.d).h9() == 1) 
				{
					nodes.Add(nIt.d);
				}
				nIt.G();
			}

			cfg.bD(nodes);
			ScaleIntoEllipse(context,layout);
			cfg.YY();
		}

		private void ScaleIntoEllipse(YbG context,Ybk layout)
		{
			// Starts at 1 so nothing moves unless some corner lies outside; each node contributes
			// the four points h1() and h2() offset by plus or minus half of h5() and h4().
			double lambda = 1;
			RW g = layout.@do();
			RR nIt = g.fu();
			while (nIt.h)
			{
				Ybd ni = layout.fx(nIt.d);
				double W = ni.h5() * 0.5;
				double minX = ni.h1();
				double H = ni.h4() * 0.5;
				double minY = ni.h2();
				lambda = Eq.U(lambda, S(centerX, centerY, radiusX, radiusY, minX, minY,  W,  H), 429, 'ƫ');
				lambda = Eq.U(lambda, S(centerX, centerY, radiusX, radiusY, minX, minY, -W,  H), 913, 'Η');
				lambda = Eq.U(lambda, S(centerX, centerY, radiusX, radiusY, minX, minY,  W, -H), 232, 'î');
				lambda = Eq.U(lambda, S(centerX, centerY, radiusX, radiusY, minX, minY, -W, -H), 18, '\u0014');

				// A lambda of 0 ends the scan early.
				if (lambda == 0)
					break;
				nIt.G();
			}

			// Scaling is about the center: center x 100, position 300 and lambda 0.5 give 100 +
			// 200 * 0.5 = 200.
			if (!(lambda < 1))
				return;

			for (nIt = g.fu(); nIt.h; nIt.G()) 
			{
				Ybk.FxP np = layout.kI(nIt.d);
				double newX = np.h1();
				double newY = np.h2();				
				double nx = centerX + (newX - centerX) * lambda;
				double ny = centerY + (newY - centerY) * lambda;
				np.g(nx);
				np.f(ny);
			}
		}

		/* returns 1 if the corner is inside the ellipse, otherwise the factor by which the positions are scaled or 0 */
		internal static double S(double px, double py, double nx, double ny, double tx, double ty, double sx, double sy)
		{
			// Coordinates are divided by the radii, so the ellipse becomes the unit circle and the
			// test below is a unit-circle check.
			double x2 = tx + sx;
			double y2 = ty + sy;
			double dx = (x2 - px)/nx;
			double dy = (y2 - py)/ny;
      	
			if (dx*dx + dy*dy <= 1) /* is p already inside */
				return 1;

			double ox = (tx - px)/nx;
			double oy = (ty - py)/ny;
			double r = YkR.FDY.h(ox*ox + oy*oy, 304, 291);
			double dxx = dx - ox;
			double dxy = dy - oy;

			double n0x = dx - dxx;
			double n0y = dy - dxy;
			double n1x = dxx + n0x;
			double n1y = dxy + n0y;
			double c = 1;
			double a = n0x*n0x + n0y*n0y;
			double b = dxx*n1y - n1x*dxy;	

			double q = c*c*a - b*b;
			// A negative q means no intersection and gives 0.
			if ( q >= 0 ) 
			{
				q = YkR.FDY.h(q, 202, 217);
				double u = (b * n0y + n0x * q) / a;
				double v = (-b * n0x + n0y * q) / a;
				double rx = u - dx;
				double ry = -1 + c + v - dy;
				double me = YkR.FDY.h(rx*rx + ry*ry, 821, 806);
				if (me < r)
					return (r - me) / r;
				else
					return 0;
			}
			else	/* not intersecting */
				return 0;
		}
	}
}
