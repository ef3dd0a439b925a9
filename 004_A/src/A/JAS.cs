using System;
namespace A
{
	/// <summary>
	/// A convenient implementation of the Criteria interface.
	/// </summary>
	internal class JAS : DAS
	{

		/// <summary>
		/// The maximum average movement per node.
		/// </summary>
		protected double amu;
		/// <summary>
		/// The maximum maximum movement per node.
		/// </summary>
		protected double amv;

		/// <summary>
		/// Defaults are 0.05 average movement and 0.03 maximum movement, with no iteration or time
		/// limit.
		/// </summary>
		public JAS() : this(0.05,0.03)
		{
		}

		protected int amw = System.Int32.MaxValue;

		protected long amx = System.Int64.MaxValue;

		/// <summary>
		/// Constructs a new AbstractCriteria object with the specified
		/// values for stopping.
		/// </summary>
		/// <param name="avgdist">The maximum average movement per node.</param>
		/// <param name="maxdist">The maximum maximum movement per node.</param>
		public JAS(double avgdist, double maxdist)
		{
			this.amu = avgdist;
			this.amv = maxdist;
		}

		// Gets the maximum average movement per node.
		/// <returns> The maximum average movement per node. </returns>
		public virtual double R()
		{
			return amu;
		}

		// Sets the maximum average movement per node.
		/// <param name="d"> The new maximum average movement per node. </param>
		public virtual void L(double d)
		{
			this.amu = d;
		}

		// Gets the maximum maximum movement per node.
		/// <returns> The maximum maximum movement per node. </returns>
		public virtual double P()
		{
			return amv;
		}

		// Sets the maximum maximum movement per node.
		/// <param name="d"> The new maximum maximum movement per node. </param>
		public virtual void T(double d)
		{
			this.amv = d;
		}

		// Gets the maximum number of iterations to wait.
		/// <returns> The maximum number of iterations to wait. </returns>
		public virtual int L()
		{
			return amw;
		}

		// Sets the maximum number of iterations to wait.
		// Use 0 to disable this criterion. 
		/// <param name="i"> The maximum number of iterations to wait. </param>
		public virtual void S(int i)
		{
			// Zero means no limit and is stored as Int32.MaxValue, which the checks in F treat as
			// disabled.
			if (i == 0)
			{
				amw = System.Int32.MaxValue;
			}
			else
			{
				amw = i;
			}
		}

		// Gets the maximum number of milliseconds to wait.
		/// <returns>The maximum number of milliseconds to wait.</returns>
		public virtual long T()
		{
			return amx;
		}

		// Sets the maximum number of milliseconds to wait.
		// Use 0 to disable this criterion. 
		/// <param name="l">The maximum number of milliseconds to wait.</param>
		public virtual void S(long l)
		{
			if (l == 0)
			{
				amx = System.Int64.MaxValue;
			}
			else
			{
				amx = l;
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

			double result;

			// Example: with amu 0.05 and PE() 0.525, range is 0.95 and result is 1 - 0.475/0.95 =
			// 0.5. If amu equals 1, this divides by zero.
			double range = (1 - amu);
			double odds;
			result = 1-(vas.D().PE()- amu)/range;
			odds = 0;

			if (amw > 0 && amw < System.Int32.MaxValue)
			{
				odds = System.Math.Max(vas.H() / (double) amw, odds);
			}
			if (amx > 0 && amx < System.Int64.MaxValue)
			{
				// Reads elapsed time from the algorithm cast to CQS; the cast throws if the
				// algorithm is of another type.
				odds = System.Math.Max(((CQS) vas.I()).D() / (double) amx, odds);
			}
			result = System.Math.Max(result, odds);

			if (result < 0.0d)
			{
				result = 0.0d;
			}
			else if (result > 1)
			{
				// A value above 1 is capped just below 1, so that exactly 1.0 is returned only
				// when K says to stop.
				result = 0.9999999;
			}
			return result;
		}

		// Checks whether the topology generator should stop the calculation.
		/// <param name="vas"> The View Data Object. </param>
		/// <returns>
		/// Whether the topology generator should stop the calculation.
		/// </returns>
		public virtual bool K(VAS vas)
		{
			// Graphs with fewer than two nodes always stop at once.
			if (vas.D().KE().XE < 2)
			{
				return true;
			}
			else if ((((CQS)vas.I()).D() > amx) || (vas.H() >= amw))
			{
				return true;
			}
			// Both movement measures must be under their limits; one alone does not stop the run.
			if ((vas.D().PE() < amu) && (vas.D().LE() < amv))
			{
				return true;
			}
			return false;
		}
	}
}
