/*
 * Evaluator contract: Mh maps an FYJ item and an FYY value to a double.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fcx
	{
		double Mh(FYJ item, FYY value);
	}
}
