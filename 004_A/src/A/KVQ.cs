/*
 * Two-valued sbyte enum with implicit values zero and one.
 */
namespace A
{
	public enum KVQ : sbyte
	{
		I,
		Q
	}
}
