/*
 * Declares an sbyte enumeration whose names J, o and l map to 0, 1 and 2.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	public enum Auk : sbyte
	{
		J = 0, 
		o = 1, 
		l = 2
	}
}
