/*
 * Matches the enumeration in Auk: the same sbyte type, the same member names and the values 0 to
 * 2.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	public enum Aup : sbyte
	{
		J = 0, 
		o = 1, 
		l = 2
	}
}
