/*
 * Boundary force that leaves nodes inside an ellipse untouched and pulls outlying nodes back
 * toward its center. The y offset is rescaled into circle space, so one distance test covers both
 * radii. Inside radius - range nothing changes, and beyond that the pull grows linearly. The force
 * is then rescaled back. Example: radius 100 and range 20 give an inner radius of 80, so a
 * distance of 110 yields strength 1.5.
 */
namespace @l
{
	internal sealed class npD : nnj
	{
		private double range;
		private double radius;
		private double secondRadius;
		private nnT center;

		public npD()
		{
			center = new nDf();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return range;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			range = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return radius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			radius = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return secondRadius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			secondRadius = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nnT d()
		{
			return center;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(nnT value)
		{
			center = value;
		}

		public nnT DD(nna node, nne context, nng force)
		{
			nnT position = node.h0();
			double scale = secondRadius / radius;
			// Offsets point from the node toward the center, so the resulting force pulls inward.
			double dx = center.ex() - position.ex();
			double dy = center.ez() - position.ez();
			// With radius 100 and secondRadius 50 the scale is 0.5, so a y offset of 40 counts as
			// 80.
			dy /= scale;
			double distance = DH.NT.I(dx * dx + dy * dy, 678, 'ʂ');
			double innerRadius = radius - range;
			// A non-positive range or inner radius disables the force, which also avoids dividing
			// by a zero range.
			if (range <= 0d || innerRadius <= 0d || distance < innerRadius)
				return force;
			double strength = (distance - innerRadius) / range;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			// Undoes the y rescaling so the force matches the real ellipse.
			forceY *= scale;
			force.ey(forceX);
			force.e0(forceY);
			force.e2(0d);
			return force;
		}
	}
}
