/*
 * Corrects forces toward a target aspect ratio, which is 0.2 with the parameterless constructor.
 * a(context) derives a scale from the target and the ratio of context.d()'s dg() to dh(), and SS
 * turns that scale into a force that grows one axis and shrinks the other.
 */
namespace S
{
	internal sealed class DeO : DDH
	{
		private double aspectRatio;

		public double a()
		{
			return this.aspectRatio;
		}

		public void a(double value)
		{
			this.aspectRatio = value;
		}

		internal DeO(double aspectRatio)
		{
			this.aspectRatio = aspectRatio;
		}

		internal DeO()
		{
			this.aspectRatio = 0.2;
		}

		public DDu SS(DDj particle, DDe context, DDn force)
		{
			DDu position = particle.h0();
			double scale = this.a(context);
			if (DuP.F(scale, 585, 'ɼ'))
			{
				return force;
			}
			// Scales that these checks reject, or that are below 1e-7, leave force unchanged,
			// which also keeps the division by scale below away from near-zero values.
			if (Mz.ui.v(scale, '̶', 856) || scale < 1E-07)
			{
				return force;
			}
			position.ee(context.d().dj(), force);
			// After ee has written into force, x becomes x*(scale-1) and z becomes z*(1/scale-1);
			// e.g. scale 2 with both at 10 gives 10 and -5.
			force.Sx(force.ex() * scale - force.ex(), force.ez() / scale - force.ez(), 0.0);
			return force;
		}

		internal double a(DDe context)
		{
			double width = context.d().dg();
			double height = context.d().dh();
			double currentRatio = width / height;
			double scale = aL.S(this.aspectRatio / currentRatio, 359, 259);
			return scale;
		}
	}
}
