/*
 * Extends IVC with an IComparer and two object results.
 */
using System.Collections;

namespace A
{
	internal interface ZAC : IVC
	{
		IComparer BE();
		object EE();
		object SE();
	}
}
