/*
 * Stretches item positions by a factor derived from ratio and the width and height of context.d(),
 * and returns the change as the result.
 */
namespace B
{
	internal sealed class DDb : DMR
	{
		private double ratio;

		internal DDb(double ratio)
		{
			this.ratio = ratio;
		}

		internal DDb() : this(0.2)
		{
		}

		public DMU JJ(DMV item, DMM context, DMG result)
		{
			DMU position = item.h0();
			double factor = a(context);
			if (DDz.VSi.f(factor, '˞', '˵'))
			{
				return result;
			}
			// Factors below 1E-07 leave the result untouched.
			if (!(factor < 1E-07))
			{
				if (yD.k(factor, 'Έ', 'Α'))
				{
					return result;
				}
				position.vv(context.d().dj(), result);
				// The result becomes the change from scaling: factor 2 turns x 10 into 10 and y 10
				// into -5.
				result.JN(result.ex() * factor - result.ex(), result.ez() / factor - result.ez(), 0.0);
				return result;
			}
			return result;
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

		internal double a(DMM context)
		{
			double width = context.d().dg();
			double height = context.d().dh();
			double aspect = width / height;
			return jK.L(ratio / aspect, 649, 'ʛ');
		}
	}
}
