/*
 * Defines two sbyte-backed members, S as 0 and P as 1.
 */
namespace A
{
	public enum XME : sbyte
	{
		S,
		P
	}
}
