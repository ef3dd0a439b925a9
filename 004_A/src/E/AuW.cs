/*
 * Declares an sbyte enumeration of three consecutive members valued 0, 1 and 2.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	public enum AuW : sbyte 
	{
		F = 0, 
		w = 1, 
		A = 2
	}
}
