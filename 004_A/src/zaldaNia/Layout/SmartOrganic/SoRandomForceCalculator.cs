using System;
using zaldaNia.Geometry;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Yields a random force with each component between -1 and 1.
	/// </summary>
	internal class SoRandomForceCalculator : ISoForceCalculator
	{
		public SoRandomForceCalculator()
		{
		}

		public virtual IPointD Calculate(ISoNodeInfo node, SoRunContext context, IMutablePointD result)
		{
			// Each component is drawn independently, so the length of the result can reach the
			// square root of 3.
			result.SetLocation(
				context.Random.NextDouble(-1d, 1d),
				context.Random.NextDouble(-1d, 1d),
				context.Random.NextDouble(-1d, 1d));
			return result;
		}
	}
}
