/*
 * Models an elliptical ring, and h writes an offset toward its center that grows the further a
 * position lies past the ring's inner edge.
 */
namespace q
{
	
	sealed class bDS : xG
	{
		private double thickness;
		private double radius;
		private double verticalRadius;
		private ZS center;


		public bDS()
		{
			this.center = new Za();
		}
		
		public double b()
		{
			return this.thickness;
		}
		public void  b(double value)
		{
			this.thickness = value;
		}
		public double c()
		{
			return this.radius;
		}
		public void  c(double value)
		{
			this.radius = value;
		}
		public double a()
		{
			return this.verticalRadius;
		}
		public void  a(double value)
		{
			this.verticalRadius = value;
		}
		public ZS d()
		{
			return this.center;
		}
		public void  a(ZS value)
		{
			this.center = value;
		}
		public ZS h(xy graph, xi context, Zu dest)
		{
			ZS pos = graph.gp();
			double sizeRatio = verticalRadius / radius;
			//  flat ellipse
			double rx = center.gh() - pos.gh();
			double ry = center.gi() - pos.gi();
			// Dividing ry by the vertical-to-horizontal ratio turns the ellipse into a circle of
			// the horizontal radius, so one distance test serves both axes; y is scaled back
			// afterwards.
			ry = ry / sizeRatio;
			double distance = iJ.u(rx * rx + ry * ry, '\u03F1', 943);
			double actual_width = radius - thickness;
			
			if ((thickness <= 0) || (actual_width <= 0) || (distance < actual_width))
			{
				return dest;
			}
			else
			{
				// With radius 100, thickness 20 and distance 90, the inner edge is at 80 and scale
				// is (90 - 80) / 20 = 0.5; a position on the outer edge gets scale 1.
				double scale = (distance - actual_width) / thickness;
				double x = rx / distance * scale;
				double y = ry / distance * scale;
				y *= sizeRatio;
				dest.hv(x);
				dest.hw(y);
				dest.hx(0);
				return dest;
			}
		}
	}
}
