/*
 * Force that scales the result's ex component by a factor from a(c) and divides its ez component
 * by the same factor, with 0.2 as the default reference value.
 */
namespace M
{
	internal sealed class BBL : Baj
	{
		private double referenceSpeed;

		internal static char[] Hr;

		internal BBL(double refSpeed)
		{
			referenceSpeed = refSpeed;
		}

		internal BBL()
			: this(0.2)
		{
		}

		public Bad MM(Baq b, BaM c, BaI d)
		{
			Bad position = b.h0();
			double num = a(c);
			if (double.IsNaN(num) || py.c(num, 989, 906) || num < 1E-07)
			{
				return d;
			}
			position.oF(c.d().dj(), d);
			// The factor 2 turns components (3, 4) into the changes (3, −2), which multiply ex by
			// 2 and halve ez.
			d.Mn(d.ex() * num - d.ex(), d.ez() / num - d.ez(), 0.0);
			return d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return referenceSpeed;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double p)
		{
			referenceSpeed = p;
		}

		internal double a(BaM c)
		{
			double num = c.d().dg();
			double num2 = c.d().dh();
			double num3 = num / num2;
			return pI.B(referenceSpeed / num3, 'Ȣ', 592);
		}
	}
}
