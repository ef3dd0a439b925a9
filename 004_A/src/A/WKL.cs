/*
 * Signed-byte flags in which J is W|L|M (7), K is Z|P|O (56), and T is the empty set.
 */
using System;
namespace A
{
	[Flags]
	public enum WKL : sbyte
	{
		W = 1,
		L = 2,
		M = 4,
		J = 7,
		Z = 8,
		P = 16,
		O = 32,
		K = 56,
		T = 0
	}
}
