namespace A
{
	/// <summary>
	/// Values are not in declaration order; O is -1 and Z is 0, the default.
	/// </summary>
	public enum ZTK : sbyte
	{
		K = 2,
		Z = 0,
		I = 3,
		U = 1,
		O = -1
	}
}
