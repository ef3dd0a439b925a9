using System;

namespace A
{
	/// <summary>
	/// Members are distinct bits 1, 2 and 4, so all three combined give 7.
	/// </summary>
	[Flags]
	public enum FTK : sbyte
	{
		K = 1,
		Z = 2,
		I = 4
	}
}
