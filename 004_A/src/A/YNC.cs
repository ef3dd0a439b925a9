/*
 * Internal contract with one void method, U, accepting a ZNC.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface YNC
	{
		void U(ZNC K);
	}
}
