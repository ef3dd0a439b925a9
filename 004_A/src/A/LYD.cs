namespace A
{
	internal static class LYD
	{
		public const short I = 0;

		public const short Q = 1;

		public const short D = 2;

		public const short M = 3;

		public const short T = 4;

		public const short F = 0;

		public const short S = 1;

		public const short K = 0;

		public const short G = 1;

		public const short P = 2;

		public const short O = 0;

		public const short L = 1;

		public const short Z = 0;

		public const short U = 1;

		public const short W = 2;

		public const short R = 3;
	}
}
