namespace A
{
	/// <summary>
	/// Values repeat across groups, so several names equal 0. R through H are int, while the others
	/// are short.
	/// </summary>
	internal static class PHD
	{
		public const short I = 0;

		public const short Q = 1;

		public const short D = 2;

		public const short M = 3;

		public const short T = 4;

		public const short F = 0;

		public const short S = 1;

		public const short K = 2;

		public const short G = 3;

		public const short P = 4;

		public const short O = 0;

		public const short L = 1;

		public const short Z = 2;

		public const short U = 0;

		public const short W = 1;

		public const int R = 0;

		public const int V = 1;

		public const int J = 2;

		public const int H = 3;
	}
}
