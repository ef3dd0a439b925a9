using System;

namespace A
{
	/// <summary>
	/// Defines int flags where S is 0, with no bit set, and P, L, T and R are 1, 2, 4 and 8.
	/// </summary>
	[Flags]
	public enum QME : int
	{
		S = 0,
		P = 1,
		L = 2,
		T = 4,
		R = 8
	}
}
