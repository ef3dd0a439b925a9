/*
 * Holds internal short constants in groups that restart at zero: M to S, U to J, Z to F, K to I,
 * and D to V.
 */
namespace A
{
	internal static class DWL
	{
		public const short M = 0;

		public const short L = 1;

		public const short O = 2;

		public const short T = 3;

		public const short S = 4;

		/// <summary>
		/// Because the numbering restarts here, M and U hold the same short value.
		/// </summary>
		public const short U = 0;

		public const short J = 1;

		public const short Z = 0;

		public const short Q = 1;

		public const short F = 2;

		public const short K = 0;

		public const short I = 1;

		public const short D = 0;

		public const short G = 1;

		public const short P = 2;

		public const short V = 3;
	}
}
