namespace A
{
	using System;

	/// <summary>
	/// Angle helpers working in radians.
	/// </summary>
	internal class YBS
	{
		/// <summary>
		/// Returns a radian angle (0 &lt;= angle &lt; 2 * PI) that corresponds
		/// to the sum of radian angle <paramref name="first"/> and radian angle <paramref name="second"/>
		/// for angles within that range.
		/// </summary>
		public static double S(double first, double second)
		{
			double d = first + second;
			// One correction step at most. The result lies in range only when both inputs were
			// within it.
			if (d >= 2 * System.Math.PI)
			{
				d -= 2 * System.Math.PI;
			}
			if (d < 0)
			{
				d += 2 * System.Math.PI;
			}
			return d;
		}

		/// <summary>
		/// Normalize given radian angle such that 0 &lt;= angle &lt; 2 * PI.
		/// </summary>
		public static double S(double angle)
		{
			// Floor division works for any magnitude and any sign, for example -PI/2 maps to
			// 3*PI/2.
			return angle - 2 * System.Math.PI * System.Math.Floor(angle / (2 * System.Math.PI));
		}
	}
}
