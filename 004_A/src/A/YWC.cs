namespace A
{
	/// <summary>
	/// Static class of short constants in five groups, each restarting at zero, so equal values
	/// recur under different names.
	/// </summary>
	internal static class YWC
	{
		public const short K = 0;
		public const short Z = 1;
		public const short I = 2;
		public const short U = 3;
		public const short O = 4;
		public const short F = 0;
		public const short S = 1;
		public const short T = 0;
		public const short L = 1;
		public const short H = 2;
		public const short D = 0;
		public const short P = 1;
		/// <summary>
		/// W through J restart at 0 and run up to 3.
		/// </summary>
		public const short W = 0;
		public const short V = 1;
		public const short R = 2;
		public const short J = 3;
	}
}
