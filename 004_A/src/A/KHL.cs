/*
 * Holds internal constants in groups that restart at zero: shorts M to S and U to F run to four, K
 * to D run to two, and G to P run to one.
 */
namespace A
{
	internal static class KHL
	{
		public const short M = 0;

		public const short L = 1;

		public const short O = 2;

		public const short T = 3;

		public const short S = 4;

		public const short U = 0;

		public const short J = 1;

		public const short Z = 2;

		public const short Q = 3;

		public const short F = 4;

		public const short K = 0;

		public const short I = 1;

		public const short D = 2;

		public const short G = 0;

		public const short P = 1;

		/// <summary>
		/// These four are int rather than short, unlike every constant above them, and run from
		/// zero to three.
		/// </summary>
		public const int V = 0;

		public const int R = 1;

		public const int H = 2;

		public const int W = 3;
	}
}
