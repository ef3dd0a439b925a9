/*
 * Defines sbyte flags 1, 2 and 4.
 */
using System;

namespace A
{
	[Flags]
	public enum XGE : sbyte
	{
		S = 1,
		P = 2,
		L = 4
	}
}
