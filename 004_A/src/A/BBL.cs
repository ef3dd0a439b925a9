/*
 * Read-only public contract that exposes an object, an IBL value and a WG.
 */
using System;
namespace A
{
	public interface BBL
	{
		System.Object P
		{
			get;
		}

		IBL O
		{
			get;
		}

		WG K
		{
			get;
		}
	}
}
