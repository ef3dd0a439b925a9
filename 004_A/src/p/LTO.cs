namespace p
{
	/// 
	/// Represents a point given by exact homogeneous coordinates.
	/// 
	sealed class LTO
	{
		private readonly LTP xCoordinate;
		private readonly LTP yCoordinate;
		private readonly LTP weight;
		private readonly double xValue;
		private readonly double yValue;
		private readonly double weightValue;

		/// <summary>
		/// The weight is kept positive by negating all three coordinates when it is not, so a point
		/// keeps its position while sign tests on coordinates stay meaningful.
		/// </summary>
		public LTO(LTP x, LTP y, LTP w)
		{
			if (w.GD() > 0) 
			{
				this.xCoordinate = x;
				this.yCoordinate = y;
				this.weight = w;
			} else
			{
				this.xCoordinate = x.GL();
				this.yCoordinate = y.GL();
				this.weight = w.GL();
			}
			// Double copies are cached once here so fast filters need no exact arithmetic per
			// query.
			xValue = xCoordinate.Gw();
			yValue = yCoordinate.Gw();
			weightValue = weight.Gw();
		}

		public LTP f()
		{
			return xCoordinate;
		}

		public LTP e()
		{
			return yCoordinate;
		}

		public LTP a()
		{
			return weight;
		}

		public double b()
		{
			return xValue;
		}

		public double c()
		{
			return yValue;
		}

		public double d()
		{
			return weightValue;
		}

		public override bool Equals(object dObj)
		{
			if (dObj == this) 
			{
				return true;
			} else if (dObj is LTO) 
			{
				LTO other = (LTO)dObj;
				// Compares x1*w2 with x2*w1 instead of dividing, so points with different weights
				// but the same position are equal.
				int c1 = xCoordinate.wZ(other.a()).fK(other.f().wZ(weight));
				int c2 = yCoordinate.wZ(other.a()).fK(other.e().wZ(weight));
				if (c1 == 0) 
				{
					return c2 == 0;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Hashes only the signs of the coordinates, which do not depend on the weight since it is
		/// positive, so two points that Equals calls equal hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int result = (xCoordinate == null ? 0 : xCoordinate.GD());
			result = 31 * result + (yCoordinate == null ? 0 : yCoordinate.GD());
			return result;
		}

		public override string ToString()
		{
			return "X: " + xCoordinate + " Y: " + yCoordinate + " W: " + weight; 
		}
	}
}
