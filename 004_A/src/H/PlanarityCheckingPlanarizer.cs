/*
 * Runs a planarity test on the CCU input first and calls the fallback CCo only when the test
 * fails. state records which branch ran (0 none yet, 1 tester, 2 fallback), so ai returns the
 * result from the same source, and calling ai before gb throws.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class PlanarityCheckingPlanarizer : CCo
	{
		internal CCo fallback;
		private int state;
		private PlanarityTester tester;
		/// <summary>
		/// A null handler is rejected here, which lets gb and ai call the fallback without a null
		/// check.
		/// </summary>
		public PlanarityCheckingPlanarizer(CCo nonPlanarHandler)
		{
			fallback = null;
			if (nonPlanarHandler == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			fallback = nonPlanarHandler;
			tester = new PlanarityTester();
		}
		public void gb(CCU planarization)
		{
			if (tester.IsPlanar(planarization))
			{
				state = 1;
				return;
			}
			fallback.gb(planarization);
			state = 2;
		}
		public YP ai()
		{
			if (state == 0)
			{
				throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (state == 1)
			{
				return tester.Result();
			}
			return fallback.ai();
		}
	}
}
