/*
 * Public contract that exposes one read-only object property, the same shape as SBL.
 */
using System;
namespace A
{
	public interface UBL
	{
		System.Object M
		{
			get;
		}
	}
}
