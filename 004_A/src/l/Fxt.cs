/*
 * Extends us with comparer accessor MA and two object-returning members, Me and MM.
 */
using System.Collections;

namespace l
{
	internal interface Fxt : us
	{
		IComparer MA();

		object Me();

		object MM();
	}
}
