/*
 * Computes an elliptical containment force. xx divides the vertical offset from the center by
 * radiusY/radiusX, putting both axes on the scale of radiusX, and takes OJ.V of the squared offset
 * as distance. It returns h unchanged inside radiusX − border; beyond that, it sets a force along
 * the offset, which runs from the position to the center, and multiplies the vertical part back by
 * the ratio.
 */
namespace T
{
	internal sealed class Yvq : YfN
	{
		private double border;
		private double radiusX;
		private double radiusY;
		private YYw center;
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return this.border;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double e)
		{
			this.border = e;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return this.radiusX;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double e)
		{
			this.radiusX = e;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return this.radiusY;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double e)
		{
			this.radiusY = e;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public YYw d()
		{
			return this.center;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(YYw e)
		{
			this.center = e;
		}
		public Yvq()
		{
			this.center = new Yft();
		}
		public YYw xx(YYl e, YYD g, YYZ h)
		{
			YYw position = e.h0();
			double ratio = this.radiusY / this.radiusX;
			double dx = this.center.ex() - position.ex();
			double dy = this.center.ez() - position.ez();
			dy /= ratio;
			double distance = OJ.V(dx * dx + dy * dy, 715, 755);
			double innerRadius = this.radiusX - this.border;
			// These checks run after distance is computed: a non-positive border, or a radiusX not
			// above border, gives no force.
			if (this.border <= 0.0)
			{
				return h;
			}
			if (innerRadius <= 0.0)
			{
				return h;
			}
			if (distance < innerRadius)
			{
				return h;
			}
			// Example: radiusX 100 and border 20 give innerRadius 80, so a distance of 90 yields a
			// strength of 0.5.
			double strength = (distance - innerRadius) / this.border;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= ratio;
			h.ey(forceX);
			h.e0(forceY);
			// The third component is always set to zero.
			h.e2(0.0);
			return h;
		}
	}
}
