/*
 * Two sbyte codes; zero-initialized storage reads as G.
 */
namespace A
{
	public enum UIC : sbyte
	{
		G = 0, M = 1
	}
}
