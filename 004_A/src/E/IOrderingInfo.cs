/*
 * Extends hF with a comparer plus primary and secondary key objects.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IOrderingInfo : hF
	{
		System.Collections.IComparer GetComparer();
		object GetPrimaryKey();
		object GetSecondaryKey();
	}
}
