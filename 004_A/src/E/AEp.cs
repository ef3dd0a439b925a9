/*
 * Declares an sbyte enumeration with the values 1, 2, 4 and 8, each a distinct single bit.
 */
namespace E
{
	public enum AEp : sbyte
	{
		R = 4, 
		B = 8, 
		U = 2, 
		n = 1
	}
	
	
}
