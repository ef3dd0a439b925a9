/*
 * Internal int enum that declares K as 1 ahead of Z as 0.
 */
namespace A
{
	internal enum LJC : int
	{
		K = 1, Z = 0
	}
}
