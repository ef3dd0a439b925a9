/*
 * Orders BB objects by the value FQt.i derives from their offset to a reference FY point, which
 * a() can swap between sorts.
 */
using System;
using System.Collections;

namespace t
{
	internal sealed class FuO : IComparer
	{
		FY reference;

		public FuO(FY point)
		{
			reference = point;
		}

		public void a(FY point)
		{
			reference = point;
		}


		public int Compare(Object x,Object y)
		{
			BB first = (BB) x;
			BB second = (BB) y;
			// A null ranks below any object and two nulls tie, so nulls lead an ascending sort.
			if (first == null && second == null)
			{
				return 0;
			}
			if (first == null)
			{
				return -1;
			}
			if (second == null)
			{
				return 1;
			}
			double firstDistance;
			// When aa() is false, r() is offset from the reference's bi; otherwise s() from its
			// bf.
			if (!first.aa())
			{
				firstDistance = FQt.i(first.r() - reference.bi, 612, 587);
			}
			else
			{
				firstDistance = FQt.i(first.s() - reference.bf, 752, 735);
			}
			double secondDistance;
			if (!second.aa())
			{
				secondDistance = FQt.i(second.r() - reference.bi, 445, 402);
			}
			else
			{
				secondDistance = FQt.i(second.s() - reference.bf, 608, 591);
			}
			if (firstDistance < secondDistance)
			{
				return -1;
			}
			if (firstDistance > secondDistance)
			{
				return 1;
			}
			return 0;
		}
	}
}
