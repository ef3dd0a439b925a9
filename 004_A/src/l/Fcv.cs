/*
 * Callback contract: YW receives an FYc.TVd kind, an FYY value and an FYt target.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fcv
	{
		void YW(FYc.TVd kind, FYY value, FYt target);
	}
}
