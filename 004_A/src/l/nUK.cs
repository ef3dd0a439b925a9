namespace l
{
	/// <summary>
	/// Each value is a distinct power of two, so the values can be combined as bit flags.
	/// </summary>
	public enum nUK : sbyte
	{
		I = 1,
		o = 2,
		R = 4,
		U = 8
	}
}
