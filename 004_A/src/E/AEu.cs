/*
 * Declares an sbyte enumeration of eight members numbered consecutively from 0 to 7.
 */
namespace E
{
	public enum AEu : sbyte
	{
		w = 0, 
		M = 1, 
		b = 2, 
		J = 3, 
		R = 4, 
		g = 5, 
		f = 6, 
		S = 7
	}
}
