using System;

namespace A
{
	[Flags]
	public enum OAM
	{
		M = 0x1,
		L = 0x2,
		O = 0x4,
		T = 0x8,
		S = 0x10,
		U = 0x20,
		J = 0x40,
		Z = 0x80,
		Q = 0x100,
		F = 0x12,
		/// <summary>
		/// K has the same value as Z (0x80), so the two names are interchangeable.
		/// </summary>
		K = 0x80,
		I = 0x3F,
		/// <summary>
		/// D is J|Z|Q (0x1C0).
		/// </summary>
		D = 0x1C0
	}
}
