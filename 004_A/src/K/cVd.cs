/*
 * Extends zg with a single member hb that accepts a cVX value.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal interface cVd : zg
	{
		[System.Runtime.CompilerServices.SpecialName]
		void hb(cVX value);
	}
}
