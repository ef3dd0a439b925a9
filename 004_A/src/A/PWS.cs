/*
 * Holds groups of small integer constants whose values restart at zero, so equal numbers appear
 * under different names.
 */
namespace A
{
	internal static class PWS
	{
		public const short S = 0;
		public const short P = 1;
		public const short L = 2;
		public const short T = 3;
		public const short R = 4;
		/// <summary>
		/// K to Z repeat 0 to 4, Q to D take 0 to 2, and J and H take 0 and 1.
		/// </summary>
		public const short K = 0;
		public const short F = 1;
		public const short V = 2;
		public const short I = 3;
		public const short Z = 4;
		public const short Q = 0;
		public const short M = 1;
		public const short D = 2;
		public const short J = 0;
		public const short H = 1;
		/// <summary>
		/// U to W run from 0 to 3 and are int rather than short.
		/// </summary>
		public const int U = 0;
		public const int O = 1;
		public const int G = 2;
		public const int W = 3;
	}
}
