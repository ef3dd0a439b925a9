/*
 * Public sbyte enum where Q = 1 and G = 2, swapped relative to DqH, so casts between them mismatch
 * names.
 */
namespace S {
	public enum Dqa : sbyte
	{
		E,
		Q,
		G
	}
}
