/*
 * Declares an int-backed enumeration of four members covering the values 0 through 3.
 */
namespace E
{
	public enum AEt 
	{
		O = 1, 
		W = 0, 
		s = 3, 
		M = 2
	}
}
