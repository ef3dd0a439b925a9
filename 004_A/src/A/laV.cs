namespace A
{
	/// <summary>
	/// Has a single member, S.
	/// </summary>
	public enum laV : sbyte
	{
		S = 1
	}
} // namespace A
