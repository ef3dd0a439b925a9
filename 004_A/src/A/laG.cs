namespace A
{
	/// <summary>
	/// Values are unique but not ordered by name.
	/// </summary>
	public enum laG : sbyte
	{
		S = 1,
		l = 4,
		a = 3,
		b = 2
	}
} // namespace A
