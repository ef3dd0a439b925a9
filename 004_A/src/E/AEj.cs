/*
 * Defines an sbyte-backed enumeration whose four members take the values 4 down to 1.
 */
namespace E
{
	public enum AEj : sbyte
	{
		U = 4, 
		p = 3, 
		j = 2, 
		a = 1
	}
	
	
}
