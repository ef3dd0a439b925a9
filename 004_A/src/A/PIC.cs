/*
 * Two sbyte codes: G = 0 and M = 1.
 */
namespace A
{
	public enum PIC : sbyte
	{
		G = 0, M = 1
	}
}
