/*
 * Defines flags where T is 0x2 although declared fourth, and Q sets all eight bits.
 */
using System;

namespace A
{
	[Flags]
	public enum XGM
	{
		M = 0x1,
		L = 0x4,
		O = 0x8,
		T = 0x2,
		S = 0x10,
		U = 0x20,
		J = 0x40,
		Z = 0x80,
		Q = 0xFF
	}
}
