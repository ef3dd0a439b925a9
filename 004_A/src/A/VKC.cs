/*
 * Sbyte flag bits 1, 2 and 4; all three together make 7.
 */
using System;
namespace A
{
	[Flags]
	public enum VKC : sbyte
	{
		G = 1, M = 2, I = 4
	}
}
