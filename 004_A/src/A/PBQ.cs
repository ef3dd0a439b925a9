/*
 * Sbyte enum with explicit, non-sequential values 18, 66 and 34.
 */
namespace A
{
	public enum PBQ : sbyte
	{
		I = 18,
		Q = 66,
		D = 34
	}
}
