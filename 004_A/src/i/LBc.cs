/*
 * Pulls a node toward the center of an ellipse once it is within softness of radiusX. The pull
 * reaches full strength at radiusX.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal sealed class LBc : LNU
	{
		private double softness;
		private double radiusX;
		private double radiusY;
		private LNB center;
		public LBc()
		{
			center = new LNv();
		}
		public double b()
		{
			return softness;
		}
		public void b(double value)
		{
			softness = value;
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
		public LNB d()
		{
			return center;
		}
		public void a(LNB value)
		{
			center = value;
		}
		public LNB kk(LNO node, LNg context, LNM force)
		{
			LNB position = node.h0();
			double ratio = radiusY / radiusX;
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			// Dividing dy by radiusY / radiusX turns the ellipse into a circle of radius radiusX,
			// so one distance test covers both axes.
			dy /= ratio;
			double distance = eT.i(dx * dx + dy * dy, '˔', 649);
			double reach = radiusX - softness;
			if (softness <= 0.0)
			{
				return force;
			}
			if (reach <= 0.0)
			{
				return force;
			}
			if (distance < reach)
			{
				return force;
			}
			// With radiusX 100 and softness 20, reach is 80, so a distance of 90 gives 0.5 and 100
			// gives 1. Distance is at least reach, which is above 0 here, so the divisions below
			// are defined.
			double strength = (distance - reach) / softness;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			forceY *= ratio;
			force.ey(forceX);
			force.e0(forceY);
			force.e2(0.0);
			return force;
		}
	}
}
