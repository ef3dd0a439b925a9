/*
 * Int flags enum in which U is declared as 2 after Z and I, and L unites all eight bits for a
 * value of 255.
 */
using System;

namespace A
{
	[Flags]
	public enum UTK
	{
		K = 1,
		Z = 4,
		I = 8,
		U = 2,
		O = 16,
		F = 32,
		S = 64,
		T = 128,
		L = K | U | Z | I | O | F | S | T,
	}
}
