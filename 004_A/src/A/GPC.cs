/*
 * Holds short constants in four groups that each restart at zero, followed by int constants J to Q
 * valued 0 to 3.
 */
namespace A
{
	internal static class GPC
	{
		public const short K = 0;
		public const short Z = 1;
		public const short I = 2;
		public const short U = 3;
		public const short O = 4;
		/// <summary>
		/// F through H repeat the values 0 to 4 of K through O, so equal numbers appear under
		/// different names.
		/// </summary>
		public const short F = 0;
		public const short S = 1;
		public const short T = 2;
		public const short L = 3;
		public const short H = 4;
		public const short D = 0;
		public const short P = 1;
		public const short W = 2;
		public const short V = 0;
		public const short R = 1;
		public const int J =((int) 0x0);
		public const int M =((int) 0x1);
		public const int G =((int) 0x2);
		public const int Q =((int) 0x3);
	}
}
