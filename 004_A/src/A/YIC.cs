/*
 * Two sbyte codes; default(YIC) is G.
 */
namespace A
{
	public enum YIC : sbyte
	{
		G = 0, M = 1
	}
}
