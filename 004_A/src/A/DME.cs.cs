/*
 * Sbyte enumeration of 0 followed by the powers of two 1, 2, 4 and 8.
 */
namespace A
{
	public enum DME : sbyte
	{  
		S = 0,
		P = 1,
		L = 2,
		T = 4,
		R = 8
	}
	
}
