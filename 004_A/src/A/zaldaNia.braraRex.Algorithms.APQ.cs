namespace A
{
	/// <summary>
	/// Short constant groups whose values restart at zero, so equal values across groups mean
	/// different things.
	/// </summary>
	internal static class APQ
	{
		public const short S = 0;

		public const short T = 1;

		public const short Q = 2;

		public const short Z = 3;

		public const short G = 4;

		public const short I = 0;

		public const short U = 1;

		public const short H = 2;

		public const short W = 3;

		public const short O = 4;

		public const short K = 0;

		public const short F = 1;

		public const short M = 2;

		public const short P = 0;

		public const short R = 1;

		public const int D = 0;

		public const int L = 1;

		public const int J = 2;

		public const int V = 3;
	}
}
