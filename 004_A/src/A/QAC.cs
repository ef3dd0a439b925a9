/*
 * Extends QVC with an IComparer and two object results.
 */
using System.Collections;

namespace A
{
	internal interface QAC : QVC
	{
		IComparer SC();
		object NC();
		object PC();
	}
}
