/*
 * Compares edges by the values that the provider under A gives to their target nodes.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	public class DML : IComparer, Dv.NG
	{
		public static readonly object A = "y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";
		public virtual int Compare(object a, object b)
		{
			eP nodeA = ((Dz)a).J;
			eP nodeB = ((Dz)b).J;
			// Only the provider on nodeA's graph is read, for both nodes; without one, every pair
			// compares equal.
			Db criteriaA = nodeA.E.Od(A);
			if (criteriaA == null)
			{
				return 0;
			}
			Object cA = criteriaA.u(nodeA);
			Object cB = criteriaA.u(nodeB);
			// A comparable value sorts after a non-comparable one, so targets without a comparable
			// value come first.
			if (cA is IComparable)
			{
				IComparable cComp = (IComparable)cA;
				if (!(cB is IComparable))
				{
					return 1;
				}
				else
				{
					return cComp.CompareTo(cB);
				}
			}
			if (cB is IComparable)
			{
				return - 1;
			}
			return 0;
		}
	}
}
