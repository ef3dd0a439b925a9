/*
 * Declares an sbyte enumeration of two members valued 2 and 3; it has no zero member, so the
 * type's default value names no member.
 */
namespace E
{
	public enum AdF : sbyte
	{
		J = 2, 
		o = 3
	}
}
