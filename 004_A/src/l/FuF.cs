/*
 * Declares three members each taking and returning FuF, plus eU, eV, jF and en.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface FuF
	{
		FuF jG(FuF other);

		FuF jk(FuF other);

		FuF jq(FuF other);

		int eU();

		FuF eV();

		int jF(object obj);

		double en();
	}
}
