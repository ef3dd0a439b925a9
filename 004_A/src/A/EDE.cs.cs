/*
 * Sbyte enumeration of three members valued 0 through 2; its default is 0.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{	

	public enum EDE : sbyte
	{
		S = 0,
		P = 1,
		L = 2
	}
}
