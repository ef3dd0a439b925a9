namespace A
{
	/// <summary>
	/// Static class of three sbyte constants valued 0, 1 and 2.
	/// </summary>
	internal static class IKZ
	{
		public const sbyte K = 0;
		public const sbyte Z = 1;
		public const sbyte I = 2;
	}
}
