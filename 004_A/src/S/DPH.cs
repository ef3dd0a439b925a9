using System;
using zaldaNia.jalsaTro.Algorithms;
using Kw;
using DLP;
using S;
namespace S{
	/// <summary>
	/// A comparer that sorts the edges around a node by the positions of their draw points.
	/// Edges that consist of bends only go first.
	/// </summary>
	internal sealed class DPH:System.Collections.IComparer {
	    /// <summary>
	    /// The algorithm object. Needed for recalling the bend positions.
	    /// </summary>
	    internal KX E;
	    /// <summary>
	    /// The node we sort around.
	    /// </summary>
	    internal eP p;
	  
	    public DPH(KX a,eP b){
	      E = a;
	      p = b;
	    }
	  
		public int Compare(object a, object b)
		{
			Dz first = (Dz) a;
			Dz second = (Dz) b;
			// Decides which end of the point list touches p: index 0 if p is the source, otherwise
			// the last index.
			bool firstIsSource = p == first.c;
			bool secondIsSource = p == second.c;


			DX firstPoints = E.UQ(first);
			int firstCount = firstPoints.c;
			// A count of 2 means there is no third point, so no turn test is possible; each list
			// needs at least 2 points.
			bool firstAllBend = firstCount == 2;

			int index = firstIsSource ? 0 : (firstCount - 1);

			DR firstP1 = (DR)firstPoints.X(index);
			index += (firstIsSource ? 1 : -1);
			DR firstP2 = (DR)firstPoints.X(index);

			bool firstSteep = IsSteep(firstP1, firstP2);
			bool firstTurn = false;
			DR firstP3;

			if (!firstAllBend){
				index += (firstIsSource ? 1 : -1);
				firstP3 = (DR)firstPoints.X(index);
				firstTurn = TurnsBack(firstP1,firstP2,firstP3);
			}
			
			DX secondPoints = E.UQ(second);
			int secondCount = secondPoints.c;
			bool secondAllBend = secondCount == 2;
			
			index = secondIsSource ? 0:(secondCount - 1);
			
			DR secondP1 = (DR)secondPoints.X(index);
			index += (secondIsSource ? 1 : -1);
			DR secondP2 = (DR)secondPoints.X(index);
			bool secondSteep = IsSteep(secondP1,secondP2);
			bool secondTurn = false;

			if (!secondAllBend){
				index += (secondIsSource ? 1 : -1);
			    DR secondP3 = (DR)secondPoints.X(index);
			    secondTurn = TurnsBack(secondP1,secondP2,secondP3);
			}

			// first case: both are all bends
			if (firstAllBend && secondAllBend){
				// Edges of different steepness count as equal here.
				if (firstSteep != secondSteep)
				    return 0;
				
				// Steep edges are ordered by S at p, others by J.
				Double firstValue = firstSteep ? firstP1.S : firstP1.J;
				Double secondValue =  secondSteep ? secondP1.S : secondP1.J;
				if ( firstValue< secondValue)
				    return -1;
				if ( firstValue > secondValue)
				    return 1;
				return 0;
			}

			// second case: one is all bend
			if (firstAllBend){
				// An all-bend edge goes before a non-turning edge and after a turning one.
				if (!secondTurn)
				    return -1;
				return 1;
			}
			if (secondAllBend){
				if (!firstTurn)
				    return 1;
				return -1;
			}

			// third case: both are not all bends
			if (firstTurn && !secondTurn)
			{
				return -1;
			}
			if (!firstTurn)
			{
				if (secondTurn)
				{
					return 1;
				}
			}

			double firstOffset = Offset(firstP2,firstSteep);
			double secondOffset = Offset(secondP2,secondSteep);
			// Turning edges sort by ascending offset of the second point; non-turning ones use the
			// reverse order.
			if (firstTurn){
				if (firstOffset < secondOffset)
					return -1;
				if (firstOffset > secondOffset)
					return 1;
				return 0;
			} 
				
			else
			{
				if (secondOffset < firstOffset)
					return -1;
				if (secondOffset > firstOffset)
					return 1;
				return 0;
			}
		}
		
		
		/// <summary>
		/// Steep segments measure J against E.Q(p); flat ones measure the absolute S distance to
		/// E.U(p).
		/// </summary>
		private double Offset(DR point, bool steep){
			if (steep) {
				return NXB.b(point.J - E.Q(p),320,335);
			} else {
				return Math.Abs(point.S - E.U(p));
			}
		}
		private bool TurnsBack(DR a,DR b,DR c){
			if (NXB.b(a.S - b.S,385,398) < NXB.b(a.J - b.J,141,130)) {
				return (c.S <= b.S);
			} else {
				return (c.J <= b.J);
			}
		}
		
		private bool IsSteep(DR a,DR b){
			return NXB.b(a.S - b.S, 868, 875) < Math.Abs(a.J - b.J);
		}
	}
}
