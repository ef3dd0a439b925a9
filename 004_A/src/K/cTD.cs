/*
 * Sets result's three components from three context.j().u(-1, 1) calls and returns that same
 * vector.
 */
namespace k
{
	internal sealed class cTD : cNi
	{
		public cNf vv(cNl node, cND context, cNA result)
		{
			result.vT(context.j().u(-1d, 1d), context.j().u(-1d, 1d), context.j().u(-1d, 1d));
			return result;
		}
		public cTD() : base()
		{
		}
	}
}
