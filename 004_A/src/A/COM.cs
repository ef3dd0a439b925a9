/*
 * Three-valued sbyte enum with implicit values zero, one and two.
 */
namespace A
{
	public enum COM : sbyte
	{
		I,
		Q,
		D
	}
}
