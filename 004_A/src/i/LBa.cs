/*
 * Constraint steering the layout toward targetRatio, which defaults to 0.2. The factor is eT.i of
 * targetRatio divided by the current width/height ratio. kk turns the vector into the offset that
 * scales ex by that factor and ez by its inverse.
 */
namespace i
{
	internal sealed class LBa : LNU
	{
		private double targetRatio;

		internal LBa ()
			: this((0.2))
		{
		}

		internal LBa (double ratio)
		{
			targetRatio = ratio;
		}

		public LNB kk (LNO source, LNg layout, LNM vector)
		{
			LNB transform = source.h0();
			double factor = a(layout);
			if (Lwc.M(factor, 126, 44))
			{
				return vector;
			}
			if (Th.S(factor, '˗', 685))
			{
				return vector;
			}
			// NaN, Th.S and near-zero factors return the vector untouched, which keeps the later
			// division away from 0.
			if (factor < 0.0000001)
			{
				return vector;
			}
			transform.Qk(layout.d().dj(), vector);
			vector.kO(vector.ex() * factor - vector.ex(), vector.ez() / factor - vector.ez(), 0);
			return vector;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a ()
		{
			return targetRatio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a (double ratio)
		{
			targetRatio = ratio;
		}

		internal double a (LNg layout)
		{
			double width = layout.d().dg();
			double height = layout.d().dh();
			double currentRatio = width / height;
			return eT.i(targetRatio / currentRatio, 'ʳ', 750);
		}
	}
}
