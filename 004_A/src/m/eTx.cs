/*
 * Pushes points that lie in a band just inside an ellipse back toward its center. gg divides the
 * second-axis offset by radiusY / radiusX, so the ellipse becomes a circle of radius radiusX. It
 * measures the point in that stretched space and then scales the second force component back by
 * the same ratio.
 */
namespace m
{
	internal sealed class eTx : eWL
	{
		private double margin;

		private double radiusX;

		private double radiusY;

		private eea center;

		public eTx()
		{
			center = new eWT();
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
		public eea d()
		{
			return center;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(eea value)
		{
			center = value;
		}

		public eea gg(eeJ source, eeR context, eei result)
		{
			eea position = source.h0();
			double ratio = radiusY / radiusX;
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			dy /= ratio;
			double distance = vU.x(dx * dx + dy * dy, 'ˉ', 726);
			// The band runs from radiusX - margin to radiusX in the stretched space. No force is
			// produced inside the band's inner edge, nor when margin or the inner radius is not
			// positive.
			double innerRadius = radiusX - margin;
			if (margin <= 0.0 || innerRadius <= 0.0 || distance < innerRadius)
			{
				return result;
			}
			// Strength grows linearly across the band: radiusX 100 with margin 20 gives an inner
			// radius of 80, so a stretched distance of 90 gives 0.5. The direction follows the
			// center-minus-point offset.
			double strength = (distance - innerRadius) / margin;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= ratio;
			result.ey(forceX);
			result.e0(forceY);
			// The third component is set to 0 whenever a force is written.
			result.e2(0.0);
			return result;
		}
	}
}
