namespace l
{
	/// <summary>
	/// This class represents a (normalized) projective coordinate.
	/// That is, it is a vector of three coordinates. The first and second
	/// coordinate are numerators for normal Cartesian coordinates and the
	/// third coordinate is the common denominator.
	/// </summary>
	internal sealed class nfQ
	{
		private readonly nfC numeratorX;
		private readonly nfC numeratorY;
		private readonly nfC denominator;
		private readonly double valueX;
		private readonly double valueY;
		private readonly double valueW;

		/// <summary>
		/// Creates a new instance of this class.
		/// The coordinate is created from the numerators
		/// <see cref="f" /> and <see cref="e" />
		/// and the denominator <see cref="a" />.
		/// The coordinate is normalized: if the denominator is not positive,
		/// all three values are negated.
		/// </summary>
		public nfQ(nfC g, nfC h, nfC i)
		{
			// A zero denominator also falls into the negating branch, so only a positive
			// denominator is kept as given.
			if (i.sl() > 0)
			{
				numeratorX = g;
				numeratorY = h;
				denominator = i;
			}
			else
			{
				numeratorX = g.sR();
				numeratorY = h.sR();
				denominator = i.sR();
			}
			// Double copies are taken once so callers can read approximations without converting
			// again.
			valueX = numeratorX.sj();
			valueY = numeratorY.sj();
			valueW = denominator.sj();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nfC f()
		{
			return numeratorX;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nfC e()
		{
			return numeratorY;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nfC a()
		{
			return denominator;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return valueX;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return valueY;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return valueW;
		}

		/// <summary>
		/// Compares this vector for equality with an object.
		/// </summary>
		/// <param name="g">The instance to compare with.</param>
		/// <returns>True iff both objects represent the same vector.</returns>
		public sealed override bool Equals(object g)
		{
			if (g != (object)this)
			{
				if (!(g is nfQ))
					return false;
				nfQ other = (nfQ)g;
				// Cross multiplication compares the fractions without division. Example: (1,2,2)
				// and (2,4,4) give 1*4 = 2*2 and 2*4 = 4*2, so they are equal.
				int h = numeratorX.Hw(other.a()).HX(other.f().Hw(denominator));
				int i = numeratorY.Hw(other.a()).HX(other.e().Hw(denominator));
				return h == 0 && i == 0;
			}
			else
				return true;
		}

		/// <summary>
		/// Calculates the hash code of this instance.
		/// </summary>
		/// <returns>The hash code</returns>
		public override int GetHashCode()
		{
			// The hash uses only the signs of the numerators, which do not depend on scale,
			// so equal vectors with different scale hash the same.
			if (denominator.sl() == 0)
				return 0;
			int hc = numeratorX.sl();
			hc = 31 * hc + numeratorY.sl();
			return hc;
		}

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		/// <returns>A string containing x, y, and w</returns>
		public override string ToString()
		{
			object[] def = {
				"X: ",
				numeratorX,
				" Y: ",
				numeratorY,
				" W: ",
				denominator
			};
			return nfM.b(def, 'ǲ', 452);
		}
	}
}
