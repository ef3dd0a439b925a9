/*
 * Three sbyte codes, numbered 0 to 2.
 */
namespace A
{
	public enum YOC : sbyte
	{
		G = 0, M = 1, I = 2
	}
}
