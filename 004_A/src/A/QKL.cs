using System;
namespace A
{
	/// <summary>
	/// Flags enum whose members W through T are single bits, so they can be combined with bitwise
	/// OR and tested with bitwise AND.
	/// </summary>
	[Flags]
	public enum QKL
	{
		W = 1,
		L = 2,
		M = 4,
		J = 8,
		Z = 16,
		P = 32,
		O = 64,
		K = 128,
		T = 256,
		/// <summary>
		/// Composite value 18 is L | Z (2 + 16), not a bit of its own.
		/// </summary>
		Q = 18,
		/// <summary>
		/// Same value as K (128), so the two names compare equal and ToString may return either.
		/// </summary>
		I = 128,
		/// <summary>
		/// Composite value 63 is W | L | M | J | Z | P (1 + 2 + 4 + 8 + 16 + 32).
		/// </summary>
		H = 63,
		/// <summary>
		/// Composite value 448 is O | K | T (64 + 128 + 256).
		/// </summary>
		V = 448
	}
}
