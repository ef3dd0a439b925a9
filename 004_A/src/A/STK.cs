/*
 * Sbyte flags enum with two bits: K is 1 and Z is 2.
 */
using System;

namespace A
{
	[Flags]
	public enum STK : sbyte
	{
		K = 1,
		Z = 2
	}
}
