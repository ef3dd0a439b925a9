using System;

namespace A
{
	/// <summary>
	/// Defines two sbyte flags, 1 and 2.
	/// </summary>
	[Flags]
	public enum UME : sbyte
	{
		S = 1,
		P = 2
	}
}
