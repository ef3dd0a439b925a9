/*
 * Four-valued sbyte enum whose members take implicit values zero through three.
 */
namespace A
{
	public enum BKQ : sbyte
	{
		I,
		Q,
		D,
		M
	}
}
