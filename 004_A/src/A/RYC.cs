using System;
using System.Collections;

namespace A
{
	
	/// <summary>
	/// Orders child edges by the value under the NODE_ORDER key. Comparable values sort after
	/// non-comparable ones. Without the key, or when neither value is comparable, every pair
	/// compares equal.
	/// </summary>
	public class RYC:System.Collections.IComparer, TLE.GPE
	{
		
		public RYC()
		{
		}
		
		public static readonly System.Object M = "y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";
		
		public virtual int Compare(System.Object a, System.Object b)
		{
			KSE v1 = ((ABE) a).G;
			KSE v2 = ((ABE) b).G;
			
			OBE orderProvider = v1.H.RE(RYC.M);
			if (orderProvider != null)
			{
				System.Object obj1 = orderProvider.Q(v1);
				System.Object obj2 = orderProvider.Q(v2);
				
				if (obj1 is System.IComparable)
				{
					System.IComparable comparable = (System.IComparable) obj1;
					if (obj2 is System.IComparable)
					{
						// Both values must accept each other's type in CompareTo. Otherwise
						// CompareTo may throw.
						return comparable.CompareTo(obj2);
					}
					return 1;
				}
				if (obj2 is System.IComparable)
				{
					return - 1;
				}
			}
			return 0;
		}
	}
}
