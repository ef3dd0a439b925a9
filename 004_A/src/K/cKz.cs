/*
 * Defines two sbyte values, j as zero and H as one; cKQ keeps its mode in this type and starts at
 * j.
 */
namespace k
{
	public enum cKz : sbyte
	{
		j = 0,
		H = 1
	}
}
