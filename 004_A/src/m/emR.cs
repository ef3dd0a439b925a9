using System;
using System.Collections;
using WD;


namespace m
{
	/// <remarks>
	/// Compares two edges by the x position of their target nodes.
	/// </remarks>
	public class emR : IComparer, pv
	{
		public virtual int Compare(System.Object o1, System.Object o2)
		{
			WC mn1 = ((Wv) o1).M;
			WC mn2 = ((Wv) o2).M;

			TK relTopDownTree = (TK) mn1.p;

			// Scales the x difference by 100 before converting, so a gap of 0.01 or more still
			// gives a non-zero result; smaller gaps may count as equal.
			return Wi.yE(100d * (relTopDownTree.w(mn1) - relTopDownTree.w(mn2)));
		}
	}
}
