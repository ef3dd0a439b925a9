/*
 * Defines a four-member sbyte enumeration valued zero through three.
 */
namespace A
{
	public enum EHM : sbyte
	{
		M,
		L,
		O,
		T
	}
}
