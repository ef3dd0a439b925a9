/*
 * Three sbyte codes, 0 to 2; default(MRC) equals G.
 */
namespace A
{
	public enum MRC : sbyte
	{
		G = 0, M = 1, I = 2
	}
}
