/*
 * Declares an sbyte enumeration with two members, 0 and 1, so h is the type's default value.
 */
namespace E
{
	public enum AEv : sbyte
	{
		h = 0, 
		d = 1
	}
}
