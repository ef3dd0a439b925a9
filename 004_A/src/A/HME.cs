/*
 * Defines two sbyte flags, 1 and 2, which combine to 3.
 */
using System;

namespace A
{
	[Flags]
	public enum HME : sbyte
	{
		S = 1,
		P = 2
	}
}
