using System;
using A;

namespace A
{
	/// <summary>
	/// Holds a delta for each of four indices individually, together with further settings.
	/// </summary>
	public class IOR
	{
		private double[] deltas;
		private double weight;
		private double ratio = 0.5;
		private sbyte mode = 2;
		private double distance = 5d;

		/// <summary>
		/// Creates a new instance with uniform deltas for all four indices.
		/// </summary>
		public IOR()
		{
			// Each of the four indices starts at 0.5.
			deltas = new double[] {0.5, 0.5, 0.5, 0.5};
		}

		/// <summary>
		/// Sets the delta for one index.
		/// </summary>
		/// <param name="R">
		/// 	the index, from 0 to 3.
		/// </param>
		public virtual void M(int R, double L)
		{
			// Throws IndexOutOfRangeException outside 0 to 3.
			this.deltas[R] = L;
		}

		/// <summary>
		/// Sets the delta uniformly to all four indices.
		/// </summary>
		/// <seealso cref="M"/>
		/// <seealso cref="V"/>
		public virtual double I
		{
			set
			{
				for (int R = 0; R < 4; R++)
				{
					this.M(R, value);
				}
			}

		}

		/// <summary>
		/// Gets the delta for one index.
		/// </summary>
		/// <param name="R">
		/// 	the index, from 0 to 3.
		/// </param>
		/// <seealso cref="M"/>
		public virtual double V(int R)
		{
			return this.deltas[R];
		}

		/// <summary>
		/// Gets or sets a ratio between 0 and 1.
		/// </summary>
		public virtual double J
		{
			get { return ratio; }
			set
			{
				// The bounds 0 and 1 are inclusive.
				if (value < 0.0 || value > 1.0)
					throw new System.ArgumentException();
				ratio = value;
			}
		}
    
		/// <summary>
		/// Gets or sets the mode, whose value must lie between 0 and 3.
		/// </summary>
		public virtual HIR T
		{
			get { return (HIR) mode; }
			set
			{
				// The range check is made on the sbyte value, so 0 to 3 inclusive is accepted.
				if ((sbyte) value < 0 || (sbyte) value > 3)
					throw new System.ArgumentException();
				mode = (sbyte) value;
			}
		}

		public virtual double O
		{
			get { return weight; }
			set { weight = value; }
		}
		public virtual double K
		{
			get { return distance; }
			set { distance = value; }
		}
	}
}
