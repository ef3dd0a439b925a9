/*
 * Layout model that wraps its repulsive calculator in SoDampedForceCalculator and weights it
 * linearly by force length between 0 and 50, scaled over progress by LinearDecreasingHalf. It
 * weights the spring calculator linearly by progress. It also registers SoOverlapForceCalculator
 * after the base calculators.
 */
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Default layout model.
	/// </summary>
	internal class SoDefaultLayoutModel : SoLayoutModel
	{
	    public SoDefaultLayoutModel()
		{
			repulsiveCalculator = new WeightedForceCalculator(
				new SoDampedForceCalculator(new SoRepulsiveForceCalculator()),
				WeightedForceCalculator.Linear, 0d, 50d);
			repulsiveCalculator.TimeModel = WeightedForceCalculator.LinearDecreasingHalf;
			springCalculator.TimeModel = WeightedForceCalculator.Linear;
		}

		internal override ISoForceCalculator CreateRepulsiveCalculator()
		{
			return new SoDampedForceCalculator((SoRepulsiveForceCalculator)base.CreateRepulsiveCalculator());
		}

		protected override void Initialize(SoLayoutEngine engine)
		{
			base.Initialize(engine);
			RegisterCalculator(engine, typeof(SoOverlapForceCalculator));
		}
	}
}
