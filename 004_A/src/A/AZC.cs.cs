/*
 * Enumeration stored as sbyte, with three members valued 0 through 2.
 */
namespace A
{
	public enum AZC : sbyte
	{
		S = 0,P = 1,L = 2
	}
}
