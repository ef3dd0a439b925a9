/*
 * Extends the Fp cursor contract with TZ, which takes an Fz array.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface FtO : Fp
	{
		void TZ(Fz[] items);
	}
}
