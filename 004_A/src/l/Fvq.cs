/*
 * Orders Ab segments by their distance from a reference Fc point, which a(point) can replace so
 * one comparer serves several points. Null entries sort first. A segment for which aa() holds is
 * measured by s() against the point's az, any other by r() against its ba, both through FYd.Q.
 * Smaller values come first.
 */
using System.Collections;

namespace l
{
	
	internal sealed class Fvq : IComparer
	{
		
		private Fc reference;
		
		public Fvq(Fc point)
		{
			reference = point;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Fc point)
		{
			reference = point;
		}
		
		public int Compare(object first, object second)
		{
			Ab firstSegment = (Ab) first;
			Ab secondSegment = (Ab) second;
			
			double firstDistance, secondDistance;
			
			if (firstSegment == null)
			{
				if (secondSegment == null)
				{
					return 0;
				}
				
				return -1;
			}
			if (secondSegment == null)
			{
				return 1;
			}
			
			if (firstSegment.aa())
			{
				firstDistance = FYd.Q(firstSegment.s() - reference.az, 280, 'š');
			}
			else
			{
				
				firstDistance = FYd.Q(firstSegment.r() - reference.ba, 571, 'ɂ');
			}
			
			if (secondSegment.aa())
			{
				secondDistance = FYd.Q(secondSegment.s() - reference.az, 383, 'Ć');
			}
			else
			{
				
				secondDistance = FYd.Q(secondSegment.r() - reference.ba, 129, 'ø');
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
