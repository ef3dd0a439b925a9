/*
 * Declares four void members relating Fz items to Fz arrays or FWd arrays.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface FtF
	{
		void eB(Fz source, Fz[] targets);

		void eI(Fz[] sources, Fz target);

		void YM(Fz item, FWd[] first, FWd[] second);

		void YB(Fz item, FWd[] first, FWd[] second);
	}
}
