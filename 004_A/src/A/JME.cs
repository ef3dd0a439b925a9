/*
 * Defines sbyte flags 1, 2 and 4, which together make 7.
 */
using System;

namespace A
{
	[Flags]
	public enum JME : sbyte
	{
		S = 1,
		P = 2,
		L = 4
	}
}
