/*
 * Flags enum over sbyte with I = 1 and Q implicitly 2, so combining both gives 3.
 */
using System;
namespace A
{
	[Flags]
	public enum IZQ : sbyte
	{
		I = 1,
		Q
	}
}
