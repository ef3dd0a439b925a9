/*
 * Two sbyte-backed values, 2 and 3, with no zero member.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	public enum DMK : sbyte
	{
		L = 2,
		D = 3
	}
}
