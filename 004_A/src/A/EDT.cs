using System;

namespace A
{
	/// <summary>Represents a two-dimensional point in Euclidian space.</summary>
	internal class EDT
	{
		private readonly CDT homogeneousX;
        private readonly CDT homogeneousY;
        private readonly CDT weight;
        private readonly double approximateX;
        private readonly double approximateY;
        private readonly double approximateWeight;

		/// <summary>Constructs a new point from homogeneous coordinates whose weight is made positive.</summary>
		public EDT(CDT x, CDT y, CDT w)
		{
			// Weights are made positive so that sign tests and comparisons that cross multiply by
			// weights keep their direction.
			if (w.K() > 0)
			{
				homogeneousX = x;
				homogeneousY = y;
				weight = w;
			}
			else
			{
				homogeneousX = x.F();
				homogeneousY = y.F();
				weight = w.F();
			}
			// Double copies are taken once here for the fast floating-point paths.
			approximateX = homogeneousX.P();
			approximateY = homogeneousY.P();
			approximateWeight = weight.P();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public CDT I()
		{
			return homogeneousX;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public CDT G()
		{
			return homogeneousY;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public CDT S()
		{
			return weight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double T()
		{
			return approximateX;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double Q()
		{
			return approximateY;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double Z()
		{
			return approximateWeight;
		}

		public sealed override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			if (!(o is EDT))
			{
				return false;
			}
			EDT c = (EDT) o;
			// Points are equal when x1*w2 = x2*w1 and y1*w2 = y2*w1, so scaled homogeneous forms
			// of the same point are equal.
			int C1 = homogeneousX.O(c.S()).M(c.I().O(weight));
			int C2 = homogeneousY.O(c.S()).M(c.G().O(weight));
			if (C1 != 0)
			{
				return false;
			}
			return (C2 == 0);
		}

		/// <summary>
		/// The hash uses only the signs of the coordinates, which do not change when the positive
		/// weight is scaled, so equal points hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int h1 = Math.Sign(homogeneousX.K());
			h1 = (31)*h1 + Math.Sign(homogeneousY.K());
			return h1;
		}

		public override System.String ToString()
		{
			return "X: " + homogeneousX + " Y: " + homogeneousY + " W: " + weight;
		}
	}
}
