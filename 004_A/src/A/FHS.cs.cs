/*
 * Internal contract with one method taking an IHS.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface FHS
	{
		void T(IHS S);
	}


}
