/*
 * Internal contract with one int-returning method that takes a Graph and nine further arguments.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	internal interface DGS
	{
		int CE(zaldaNia.jalsaTro.Algorithms.Graph S, KSE P, KSE L, XBE T, XBE R, int K, IES F, IES V, XBE I, XBE Z);
	}
}
