/*
 * Holds a point in homogeneous coordinates as exact OBS values, with double copies cached once for
 * the fast filters in CES.
 */
namespace A
{
	internal class NES
	{
		private readonly OBS x;
		private readonly OBS y;
		private readonly OBS w;
		private readonly double xValue;
		private readonly double yValue;
		private readonly double wValue;

		public NES(OBS px, OBS py, OBS pw)
		{
			// Negating all three keeps x/w and y/w and makes every nonzero w positive, which
			// cross-multiplying comparisons rely on.
			if (pw.Q() > 0)
			{
				x = px;
				y = py;
				w = pw;
			}
			else
			{
				x = px.M();
				y = py.M();
				w = pw.M();
			}
			xValue = x.J();
			yValue = y.J();
			wValue = w.J();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public OBS K()
		{
			return x;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public OBS R()
		{
			return y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public OBS S()
		{
			return w;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double P()
		{
			return xValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double L()
		{
			return yValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double T()
		{
			return wValue;
		}

		public sealed override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			else if (o is NES)
			{
				NES p = (NES) o;

				// Equality by ratio, x1*w2 against x2*w1 and likewise y, so (2,4,2) equals
				// (1,2,1).
				int compP = x.Z(p.S()).D(p.K().Z(w));
				int compQ = y.Z(p.S()).D(p.R().Z(w));
				return (compP == 0 && compQ == 0);
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes only the signs of x and y, which do not depend on the scale since w is
			// positive, so equal points such as (2,4,2) and (1,2,1) hash alike.
			int result = x.Q();
		   result = 31 * result + y.Q();
			return result;
		}

		public override string ToString()
		{
			return "X: " + x + " Y: " + y + " W: " + w;
		}
	}

}
