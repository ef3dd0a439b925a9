/*
 * Public contract that exposes a single read-only object property.
 */
using System;
namespace A
{
	public interface SBL
	{
		System.Object M
		{
			get;
		}
	}
}
