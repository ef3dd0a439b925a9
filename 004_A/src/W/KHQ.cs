/*
 * Pulls items back inside an ellipse around center. pp divides the y offset by radiusY / radiusX,
 * which turns the ellipse into a circle of radius radiusX, and measures the item against the inner
 * circle radiusX - margin. It then scales the y part of the resulting force back.
 */
namespace W
{
	internal sealed class KHQ : Kir
	{
		private double margin;
		private double radiusX;
		private double radiusY;
		private KiH center;

		public KHQ()
		{
			center = new Kio();
		}

		public double b()
		{
			return margin;
		}

		public void b(double value)
		{
			margin = value;
		}

		public double c()
		{
			return radiusX;
		}

		public void c(double value)
		{
			radiusX = value;
		}

		public double a()
		{
			return radiusY;
		}

		public void a(double value)
		{
			radiusY = value;
		}

		public KiH d()
		{
			return center;
		}

		public void a(KiH value)
		{
			center = value;
		}

		public KiH pp(Kie item, Kis context, Kiw force)
		{
			KiH position = item.h0();
			double aspect = radiusY / radiusX;
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			dy /= aspect;
			double distance = KlY.W(dx * dx + dy * dy, 212, 185);
			double inner = radiusX - margin;
			// There is no force when margin or the inner radius is not positive, or when the item
			// lies inside. With radiusX 100 and margin 20, strength grows from 0 at distance 80 to
			// 1 at distance 100.
			if (margin <= 0d || inner <= 0d || distance < inner)
			{
				return force;
			}
			double strength = (distance - inner) / margin;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= aspect;
			force.ey(forceX);
			force.e0(forceY);
			force.e2(0d);
			return force;
		}
	}
}
