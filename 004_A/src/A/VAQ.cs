using System;
namespace A
{
	[Flags]
	public enum VAQ
	{
		I = 0,
		Q = 1,
		D = 2,
		M = 4,
		T = 8
	}
}
