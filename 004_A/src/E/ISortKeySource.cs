/*
 * Extends hG with the same comparer and two-key members that IOrderingInfo adds to hF.
 */
using System.Collections;

namespace E
{
	internal interface ISortKeySource : hG
	{
		IComparer GetComparer();
		object GetPrimaryKey();
		object GetSecondaryKey();
	}
}
