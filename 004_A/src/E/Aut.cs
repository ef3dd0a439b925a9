/*
 * Declares an sbyte enumeration of three members, listed in descending order from 2 to 0.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	public enum Aut : sbyte
	{
		a = 2, 
		P = 1, 
		r = 0
	}
}
