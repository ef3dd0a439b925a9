/*
 * Force that stretches x and shrinks y by the same factor, derived from the wanted ratio against
 * the drawing's current width-to-height ratio.
 */
namespace @l
{
	internal sealed class nDl : nnj
	{
		private double ratio;

		internal nDl(double ratio)
		{
			this.ratio = ratio;
		}

		/// <summary>
		/// The default ratio is 0.2.
		/// </summary>
		internal nDl() : this(0.2)
		{
		}

		public nnT DD(nna node, nne context, nng force)
		{
			nnT position = node.h0();
			double factor = a(context);
			// Factors below 1e-07 return the force untouched, which also keeps the division by
			// factor away from near-zero values.
			if (Tw.d(factor, 'ȓ', 612) || pz.n(factor, 190, 148) || factor < 1e-07)
				return force;
			position.@is(context.d().dj(), force);
			// Stores the change, not the target: with factor 2, x 10 and y 4, the force becomes
			// (10, -2, 0).
			force.DX(force.ex() * factor - force.ex(), force.ez() / factor - force.ez(), 0d);
			return force;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return ratio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			ratio = value;
		}

		internal double a(nne context)
		{
			double width = context.d().dg();
			double height = context.d().dh();
			// A zero height makes this ratio infinite.
			double currentRatio = width / height;
			return DH.NT.I(ratio / currentRatio, 484, 'ǀ');
		}
	}
}
