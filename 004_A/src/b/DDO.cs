/*
 * Pulls items back toward the center of an ellipse once they pass into a band of width margin just
 * inside its x radius. Y distances are divided by the axis ratio, so the ellipse is handled like a
 * circle of radius radiusX.
 */
namespace B
{
	internal sealed class DDO : DMR
	{
		private double margin;
		private double radiusX;
		private double radiusY;
		private DMU center;
		public DDO()
		{
			center = new DMK();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return margin;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			margin = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return radiusX;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			radiusX = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return radiusY;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			radiusY = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public DMU d()
		{
			return center;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(DMU value)
		{
			center = value;
		}
		public DMU JJ(DMV item, DMM context, DMG result)
		{
			DMU position = item.h0();
			double scale = radiusY / radiusX;
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			// With radiusX 100 and radiusY 50, scale is 0.5, so a y offset of 20 counts as 40.
			dy /= scale;
			double distance = jK.L(dx * dx + dy * dy, 642, 'ʐ');
			double innerRadius = radiusX - margin;
			if (margin <= 0.0)
			{
				return result;
			}
			if (distance < innerRadius)
			{
				return result;
			}
			if (innerRadius <= 0.0)
			{
				return result;
			}
			// With radiusX 60 and margin 10, innerRadius is 50, and a distance of 55 gives
			// strength 0.5. Because dx and dy point from the item to the center, the force pulls
			// inward.
			double strength = (distance - innerRadius) / margin;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= scale;
			result.ey(forceX);
			result.e0(forceY);
			result.e2(0.0);
			return result;
		}
	}
}
