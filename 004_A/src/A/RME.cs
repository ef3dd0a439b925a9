using System;

namespace A
{
	/// <summary>
	/// G=33 is S|K. W=130816 is the single bits from I (256) up to O (65536). BE=57 is S|T|R|K,
	/// EE=198 is P|L|F|V and SE=255 is S to V.
	/// </summary>
	[Flags]
	public enum RME : int
	{
		S = 1,
		P = 2,
		L = 4,
		T = 8,
		R = 16,
		K = 32,
		F = 64,
		V = 128,
		I = 256,
		Z = 512,
		Q = 1024,
		M = 2048,
		D = 4096,
		J = 8192,
		H = 16384,
		U = 32768,
		O = 65536,
		G = 33,
		W = 130816,
		BE = 57,
		EE = 198,
		SE = 255
	}
}
