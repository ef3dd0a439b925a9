using System;

namespace H
{
	
	
	/// <summary>Used to sort the intervals for a given lineSegment in ascending order with respect to their coord values.</summary>
	internal sealed class CVz:System.Collections.IComparer
	{
		/// <summary>The lineSegment.</summary>
		private CG lineSegment;

		/// <summary>Constructor.</summary>
		public CVz(CG lineSegment)
		{
			this.lineSegment = lineSegment;
		}
		
		/// <summary> Sets the lineSegment.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(CG lineSegment)
		{
			this.lineSegment = lineSegment;
		}
		
		/// <summary> Compares its two arguments for order. Returns a negative integer, zero, or a positive integer
		/// if the first argument is less than, equal to, or greater than the second.
		/// </summary>
		public int Compare(System.Object object_Renamed, System.Object obj)
		{
			VH pE = (VH) object_Renamed;
			VH oE = (VH) obj;
			
			double dX, dY;
			
			// A null interval sorts before any non-null one.
			if (pE == null)
				return - 1;
			if (oE == null)
				return 1;
			
			// aa() selects the axis: the distance of s() to the segment's ar, or of r() to the
			// segment's at.
			if (pE.aa())
				dX = System.Math.Abs(pE.s() - lineSegment.ar);
			else
				dX = PK.ri.M(pE.r() - lineSegment.at, 891, '̄');
			
			if (oE.aa())
				dY = PK.ri.M(oE.s() - lineSegment.ar, 475, 'Ƥ');
			else
				dY = PK.ri.M(oE.r() - lineSegment.at, 49, 'N');
			
			// Equal distances return 0, so intervals at the same distance keep no defined order.
			if (dX < dY)
				return - 1;
			if (dX > dY)
				return 1;
			return 0;
		}
	}
}
