/*
 * Models a spring between two OJS endpoints. L() takes the endpoints' current distance, derives a
 * rest length from it, and sets stiffness to one over that length squared. V() then scores how far
 * the present distance strays from the rest length. Call L() before V(): both fields start at
 * zero, so V() would otherwise return zero energy.
 */
using System;

namespace A
{
	internal class GVS
	{
		private const double MaxStretch = 1.5;

		private OJS source;

		private OJS target;

		private double preferredLength;

		private double stiffness;

		private double energy;

		internal GVS(OJS S, OJS P)
		{
			source = S;
			target = P;
		}

		internal virtual void P(OJS S)
		{
			source = S;
		}

		internal virtual void L(OJS S)
		{
			target = S;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double R()
		{
			return preferredLength;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double T()
		{
			return energy;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double F()
		{
			return stiffness;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual OJS S()
		{
			return source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual OJS P()
		{
			return target;
		}

		public virtual void L()
		{
			double distance = K();
			if (source.V() && target.V())
			{
				preferredLength = distance;
			}
			else if (OJS.S(source, target))
			{
				// Pairs for which OJS.S holds get a longer rest length. For example, distance 10
				// and factor 1.2 give 10 * 1.2 + 1 = 13, so stiffness becomes 1/169.
				double factor = Math.Min(GetSeparationFactor(source, target), MaxStretch);
				preferredLength = distance * factor + 1.0;
			}
			else
			{
				preferredLength = distance;
			}
			stiffness = 1.0 / (preferredLength * preferredLength);
		}

		/// <summary>
		/// Returns the smaller of two factors, raised to at least 1: the J sum over twice |dx| and
		/// the F sum over twice |dy|. A zero offset on an axis counts as the cap 1.5. For example,
		/// J sum 20 with dx 5 gives 2 and F sum 12 with dy 8 gives 0.75, so the result is 1.
		/// </summary>
		private static double GetSeparationFactor(OJS first, OJS second)
		{
			double dx = first.T() - second.T();
			double horizontalFactor;
			if (dx == 0.0)
			{
				horizontalFactor = MaxStretch;
			}
			else
			{
				horizontalFactor = (first.J() + second.J()) / (2.0 * Math.Abs(dx));
			}
			double dy = first.L() - second.L();
			double verticalFactor;
			if (dy == 0.0)
			{
				verticalFactor = MaxStretch;
			}
			else
			{
				verticalFactor = (first.F() + second.F()) / (2.0 * Math.Abs(dy));
			}
			return Math.Max(1.0, Math.Min(horizontalFactor, verticalFactor));
		}

		public virtual double K()
		{
			double dx = source.T() - target.T();
			double dy = source.L() - target.L();
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public virtual double V()
		{
			double delta = K() - preferredLength;
			// Caches the energy so that T() returns the value from the last call.
			energy = stiffness * delta * delta;
			return energy;
		}

		/// <summary>
		/// Compares by reference and returns the endpoint other than S. If S is neither endpoint,
		/// source is returned.
		/// </summary>
		public virtual OJS S(OJS S)
		{
			if ((object)source != (object)S)
			{
				return source;
			}
			return target;
		}
	}
}
