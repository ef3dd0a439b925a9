using System;
using B;

namespace B 
{
	/// <summary>
	/// An aggregation criterion whose thresholds are derived from a fading degree.
	/// </summary>
	internal sealed class DDN:DDt
	{
		private double myFadingDegree;

		/// <summary>
		/// Constructs an instance without time limit and with a fading degree of 1.
		/// </summary>
		public DDN()
		{
			// Int64.MaxValue is stored directly, which also means unlimited duration.
			a(Int64.MaxValue);

			b(1.0);
		}

		/// <summary>
		/// Returns the fading degree.
		/// </summary>
		public double a()
		{
			return myFadingDegree;
		}

		/// <summary>
		/// Sets the fading degree and adjusts the attraction and repulsion thresholds.
		/// </summary>
		public void b(double value)
		{
			myFadingDegree=value;
			ApplyFadingDegree(value);
		}

		private void ApplyFadingDegree(double pValue)
		{
			double aMin=.02;
			double aDefault=.5;
			// Attraction runs linearly from 0.5 at degree 0 down to 0.02 at degree 1; degree 0.5
			// gives 0.26.
			double aMax=aDefault-aMin;
			c(aDefault-aMax*pValue);

			double rMin=.02;
			double rDefault=.2;
			double rMax=rDefault-rMin;
			// Repulsion runs from 0.2 at degree 0 down to 0.02 at degree 1.
			d(rDefault-rMax*pValue);
		}
	}
}
