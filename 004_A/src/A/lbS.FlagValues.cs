namespace A
{
	/// <summary>
	/// Values are distinct powers of two, so they can be combined as flags.
	/// </summary>
	public enum lbS : sbyte
	{
		S = 1,
		l = 2,
		a = 4,
		b = 8
	}
} // namespace A
