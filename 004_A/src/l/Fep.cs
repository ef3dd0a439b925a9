/*
 * Extends Yc with comparer accessor er and two object-returning members, eZ and Mp.
 */
using System.Collections;

namespace l
{
	internal interface Fep : Yc
	{
		IComparer er();

		object eZ();

		object Mp();
	}
}
