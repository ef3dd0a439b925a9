/*
 * Holds short constants in groups that restart at zero, so many names share a value.
 */
namespace A
{
	internal static class TXS
	{
		public const short S = 0;
		public const short P = 1;
		public const short L = 2;
		public const short T = 3;
		public const short R = 4;
		/// <summary>
		/// K and F take 0 and 1, V to Z take 0 to 2, Q and M take 0 and 1, and D to U take 0 to 3.
		/// </summary>
		public const short K = 0;
		public const short F = 1;
		public const short V = 0;
		public const short I = 1;
		public const short Z = 2;
		public const short Q = 0;
		public const short M = 1;
		public const short D = 0;
		public const short J = 1;
		public const short H = 2;
		public const short U = 3;
	}
}
