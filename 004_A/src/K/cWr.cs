/*
 * Defines three sbyte flags J, A and f on separate bits one, two and four, so they can be
 * combined; zero means no flag is set.
 */
using System;

namespace k
{

	[System.Flags]
	public enum cWr : sbyte
	{
		J = 1,
		A = 2,
		f = 4
	}
}
