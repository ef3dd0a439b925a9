/*
 * Int flags enum with K as 0 and four single bits valued 1, 2, 4 and 8.
 */
using System;

namespace A
{
	[Flags]
	public enum XTK
	{
		K = 0,
		Z = (1 << 0),
		I = (1 << 1),
		U = (1 << 2),
		O = (1 << 3)
	}
}
