/*
 * Defines an sbyte enumeration that declares L as two before O as one.
 */
namespace A
{
	public enum RIO : sbyte
	{
		M,
		L = 2,
		O = 1
	}
}
