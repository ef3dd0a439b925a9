/*
 * Adds random jitter: three values from context.j().v(-1.0, 1.0) go to force.kO.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal sealed class LOg : LNU
	{
		public LNB kk(LNO node, LNg context, LNM force)
		{
			force.kO(context.j().v(-1.0, 1.0), context.j().v(-1.0, 1.0), context.j().v(-1.0, 1.0));
			return force;
		}
	}
}
