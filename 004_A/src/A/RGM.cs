/*
 * Defines flags with M as the empty zero value and four single-bit members.
 */
using System;

namespace A
{
	[Flags]
	public enum RGM
	{
		M = 0,
		L = 1,
		O = 2,
		T = 4,
		S = 8
	}
}
