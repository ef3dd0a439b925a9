using System;
namespace A
{
	/// <summary>
	/// A convenient implementation of the Criteria interface.
	/// </summary>
	internal class BIS : DAS
	{
		/// <summary>
		/// Defaults are energy 0.03 and average movement 0.02. The time limit is set again here
		/// even though the field initializer already gives 30000.
		/// </summary>
		public BIS() : this(0.03,0.02)
		{
			anj = 30000; // 30 seconds
		}

		protected int ani = System.Int32.MaxValue;

		protected long anj = 30000; // 30 seconds

		protected double ang;

		protected double anh;


		private double smoothedOdds;

		/// <summary>
		/// Constructs a new AbstractCriteria object with the specified
		/// values for stopping and a time limit of 30 seconds.
		/// </summary>
		/// <param name="energy">The maximum kinetic energy.</param>
		/// <param name="avgdist">The maximum average movement per node.</param>
		public BIS(double energy, double avgdist)
		{
			this.ang = energy;
			this.anh = avgdist;
		}

		// Gets the maximum kinetic energy at which the topology generator will stop
		// the calculation. 
		/// <returns> The maximum kinetic energy at which the topology generator will stop
		/// the calculation.
		/// </returns>
		public virtual double T()
		{
			return ang;
		}

		// Sets the maximum kinetic energy at which the topology generator will stop
		// the calculation. 
		/// <param name="d"> The maximum kinetic energy at which the topology generator will stop
		/// the calculation. </param>
		public virtual void S(double d)
		{
			this.ang = d;
		}

		// Gets the maximum average movement per node at which the topology generator
		// will stop the calculation. 
		/// <returns>
		/// The maximum average movement per node at which the topology generator
		/// will stop the calculation.
		/// </returns>
		public virtual double S()
		{
			return anh;
		}

		// Sets the maximum average movement per node at which the topology generator
		// will stop the calculation. 
		/// <param name="d">
		/// The maximum average movement per node at which the topology generator
		/// will stop the calculation.
		/// </param>
		public virtual void P(double d)
		{
			this.anh = d;
		}

		// Gets the maximum number of iterations to wait.
		/// <returns> The maximum number of iterations to wait. </returns>
		public virtual int P()
		{
			return ani;
		}

		// Sets the maximum number of iterations to wait.
		// Use <code>0</code> to disable this criterion.
		/// <param name="i"> The maximum number of iterations to wait. </param>
		public virtual void S(int i)
		{
			if (i == 0)
			{
				ani = System.Int32.MaxValue;
			}
			else
			{
				ani = i;
			}
		}

		// Gets the maximum number of milliseconds to wait.
		/// <returns> The maximum number of milliseconds to wait. </returns>
		public virtual long L()
		{
			return anj;
		}

		// Sets the maximum number of milliseconds to wait.
		// Use <code>0</code> to disable this criterion.
		/// <param name="l"> The maximum number of milliseconds to wait. </param>
		public virtual void S(long l)
		{
			if (l == 0)
			{
				anj = System.Int64.MaxValue;
			}
			else
			{
				anj = l;
			}
		}

		// Computes the odds for stopping.
		/// <param name="vas"> The View Data Object. </param>
		/// <returns> The odds for stopping. </returns>
		public virtual double F(VAS vas)
		{
			if (K(vas))
			{
				return 1.0d;
			}

			// At the first iteration the smoothing state is reset, so the history of an earlier
			// run does not carry over.
			if (vas.H() < 1)
			{
				smoothedOdds = 0.0d;
			}

			double result;
			double energy;

			double range = (1 - ang);
			QIS view = vas.D();
			// range is 1 - ang. Example: ang 0.03 and PE() 0.5 give 0.5/0.97 ≈ 0.515. If ang is 1,
			// or ang + anh is 1, this divides by zero.
			energy = (1 - view.PE()) / range;
			double odds;
			double combinedRange = (1 - (ang + anh));
			double combined = ((1 - (view.PE() + view.LE())) / combinedRange);
			double movementRange = (1 - anh);
			double movement = (1 - view.LE()) / movementRange;
			// Weights are 0.4 for energy, 0.5 for combined and 0.1 for movement, and the sum is
			// then squared. Example: 0.6 gives 0.36.
			odds = energy * (0.4) + combined * 0.5 + movement * 0.1;
			odds *= odds;
			double limitOdds;
			limitOdds = 0;


			if (ani > 0 && ani < System.Int32.MaxValue)
			{
				limitOdds = System.Math.Max(vas.H() / (double) ani, limitOdds);
			}
			if (anj > 0 && anj < System.Int64.MaxValue)
			{
				limitOdds = System.Math.Max(vas.G() / (double) anj, limitOdds);
			}
			result = System.Math.Max(odds, limitOdds);

			// Exponential smoothing with weight 0.4 on the new value. Example: previous 0.5 and
			// new 0.9 give 0.3 + 0.36 = 0.66.
			smoothedOdds = smoothedOdds * 0.6 + result * 0.4;
			result = smoothedOdds;

			if (result < 0.0d)
			{
				result = 0.0d;
			}
			else if (result > 1)
			{
				// A value above 1 is capped just below 1, so that exactly 1.0 means K has decided
				// to stop.
				result = 0.9999999;
			}
			return result;
		}

		// Checks whether the topology generator should stop the calculation.
		/// <param name="vas"> The View Data Object. </param>
		/// <returns> Whether the topology generator should stop the calculation.</returns>

		public virtual bool K(VAS vas)
		{
			if (vas.D().KE().XE < 2)
			{
				return true;
			}
			else if ((vas.G() > anj) || (vas.H() >= ani))
			{
				return true;
			}
			if ((vas.D().PE() < ang) && (vas.D().LE() < anh))
			{
				return true;
			}
			return false;
		}
	}
}
