/*
 * A cNi force for an elliptical boundary. It squeezes the y offset by radiusY/radiusX so the
 * ellipse behaves like a circle of radius radiusX, then pushes nodes that lie in the margin band
 * back toward center.
 */
namespace k
{
	internal sealed class cTN : cNi
	{
		private double margin;

		private double radiusX;

		private double radiusY;

		private cNf center;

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

		public cNf d()
		{
			return center;
		}

		public void a(cNf value)
		{
			center = value;
		}

		public cTN()
		{
			center = new cMc();
		}

		public cNf vv(cNl graph, cND context, cNA result)
		{
			cNf position = graph.h0();
			double aspect = radiusY / radiusX;
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			dy /= aspect;
			double distance = cHV.g((dx * dx) + (dy * dy), '\u0081', 212);
			double inner = radiusX - margin;
			if (margin <= 0.0 || inner <= 0.0 || distance < inner)
			{
				return result;
			}
			// Strength is 0 at the inner edge and 1 at radiusX. For example, radiusX 100, margin
			// 20 and distance 90 give inner 80 and strength 0.5.
			double strength = (distance - inner) / margin;
			// dx and dy run from the node to center, so the force points inward.
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= aspect;
			result.ey(forceX);
			result.e0(forceY);
			result.e2(0.0);
			return result;
		}
	}
}
