/*
 * Two sbyte-backed values, 0 and 1.
 */
namespace S
{
	public enum DDy : sbyte
	{
		S = 0,
		V = 1
	}
}
