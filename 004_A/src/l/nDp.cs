/*
 * A three-member sbyte enum, where P is 0, l is 1 and m is 2.
 */
namespace l
{
	public enum nDp : sbyte
	{
		P,
		l,
		m
	}
}
