/*
 * Orders nv objects by their offset from a reference Ah, with nulls first, so one comparer can
 * sort many items relative to a movable point.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMB : IComparer
	{
		private Ah reference;

		public AMB(Ah reference) : base()
		{
			this.reference = reference;
		}

		/// <summary>
		/// Replaces the reference point, so later comparisons measure from the new Ah without
		/// building another comparer.
		/// </summary>
		[SpecialName]
		public void a(Ah ah)
		{
			this.reference = ah;
		}

		public int Compare(object obj, object obj2)
		{
			nv first = (nv)obj;
			nv second = (nv)obj2;
			if (first == null)
			{
				if (second == null)
				{
					return 0;
				}
				return -1;
			}
			if (second == null)
			{
				return 1;
			}
			// For each item, aa() chooses the measure: Bz.V over s() minus reference.n when true,
			// otherwise over r() minus reference.U. The smaller value sorts first.
			double num;
			if (!first.aa())
			{
				num = Bz.V(first.r() - this.reference.U, 251, 171);
			}
			else
			{
				num = Bz.V(first.s() - this.reference.n, 393, 473);
			}
			double num2;
			if (!second.aa())
			{
				num2 = Bz.V(second.r() - this.reference.U, 751, 703);
			}
			else
			{
				num2 = Bz.V(second.s() - this.reference.n, 858, 778);
			}
			if (num < num2)
			{
				return -1;
			}
			if (num > num2)
			{
				return 1;
			}
			return 0;
		}
	}
}
