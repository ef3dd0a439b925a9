/*
 * Keeps one CVC instance for its whole lifetime, so the IsPlanar overloads, Check and Result all
 * act on the same object.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class PlanarityTester
	{
		internal CVC tester;
		public PlanarityTester()
		{
			tester = new CVC();
		}
		public bool IsPlanar(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return tester.gr(graph);
		}
		public bool IsPlanar(CCU planarization)
		{
			return tester.gm(planarization);
		}
		public YP Result()
		{
			return tester.h();
		}
		public bool Check(CCU planarization)
		{
			return tester.q(planarization);
		}
	}
}
