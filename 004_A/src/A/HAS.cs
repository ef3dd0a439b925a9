using System;
namespace A
{
	/// <summary> A stopping criterion for the hierarchic layout whose limits
	/// are derived from a single speed value.
	/// </summary>
	internal class HAS : JAS
	{

		/// <summary>
		/// The speed between running slow or fast
		/// </summary>
		private double speed;

		/// <summary>
		/// Initializes a new <see cref="HAS"/> object with the
		/// default values for stopping.
		/// </summary>
		public HAS()
		{
			// Passes Int64.MaxValue, a nonzero value, so it is stored as is and the time criterion
			// is disabled.
			base.S(System.Int64.MaxValue);
			// The default speed of 1.0 gives the tightest limits: 0.02 for both average and
			// maximum movement.
			P(1.0d);
		}


		/// <summary>
		/// Returns the speed of stopping.
		/// The speed is normalized to the range [0;1].
		/// </summary>
		/// <returns> The speed of stopping.
		/// </returns>
		public virtual double S()
		{
			return speed;
		}

		/// <summary>
		/// The speed between running slow or fast, where a low number means running
		/// slow and a high number means running fast.
		/// </summary>
		/// <param name="d">The new speed of stopping</param>
		public virtual void P(double d)
		{
			this.speed = d;
			S(d);
		}

		/// <summary>
		/// Sets the movement limits for stopping, depending on the given speed.
		/// </summary>
		/// <param name="d">The new speed of stopping.</param>
		private void S(double d)
		{
			// Maps speed linearly: d = 0 gives an average limit of 0.5 and a maximum limit of 0.2,
			// and d = 1 gives 0.02 for both. A speed outside [0;1] goes past these bounds.
			double minAverage = 0.02;
			double maxAverage = 0.5;
			double averageRange = maxAverage - minAverage;
			L(maxAverage - averageRange * d);
			double minMaximum = 0.02;
			double maxMaximum = 0.2;
			double maximumRange = maxMaximum - minMaximum;
			T(maxMaximum - maximumRange * d);
		}
	}
}
