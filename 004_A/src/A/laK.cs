namespace A
{
	/// <summary>
	/// Uses zero for member b.
	/// </summary>
	public enum laK : sbyte
	{
		S = 1,
		l = 3,
		a = 2,
		b = 0
	}
} // namespace A
