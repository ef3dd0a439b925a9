namespace A
{
	/// <summary>
	/// G is a const, so code using it keeps the value it was built with until it is rebuilt.
	/// </summary>
	internal static class PAB
	{
		public const double G = 0.001;
	}
}
