/*
 * Orders the edges at node d by how their routed point lists leave it. Compare reads each list
 * from the end touching d, gets the first segment's direction from IsVertical and, for lists of
 * three or more points, whether the third point turns via Turns; Distance breaks the remaining
 * ties.
 */
namespace t 
{
	using System;
	using System.Collections;

	using zaldaNia.jalsaTro.Algorithms;


	internal sealed class FuG : IComparer 
	{
		internal rt K;
		/// <summary>
		/// The node whose edges are compared; an edge is read from its start when d is its o end,
		/// otherwise from its last point.
		/// </summary>
		internal rB d;

		public FuG( rt graph, rB node )
		{
			K = graph;
			d = node;
		}

		public int Compare( object left, object right )
		{
			FZ first = (FZ)left;
			FZ second = (FZ)right;
			bool firstAtNode = d == first.o;
			bool secondAtNode = d == second.o;
			Fw firstPoints = K.YT( first );
			int firstCount = firstPoints.I;
			// Exactly two points form one segment, so there is no third point and no turn.
			bool firstSingle = firstCount == 2;
			// Walk inward from d's end, e.g. with 5 points and d not the o end, indices 4, 3, 2
			// are read.
			int index = (firstAtNode) ? 0 : firstCount - 1;
			FY firstStart = (FY)firstPoints.aE( index );
			index += ( firstAtNode ) ? 1 : -1;
			FY firstNext = (FY)firstPoints.aE( index );
			bool firstVertical = IsVertical( firstStart, firstNext );
			bool firstTurns = false;
			
			FY firstThird;
			if ( !firstSingle )
			{
				index += ( firstAtNode ) ? 1 : -1;
				firstThird = (FY)firstPoints.aE( index );
				firstTurns = Turns( firstStart, firstNext, firstThird );
			}

			Fw secondPoints = K.YT( second );
			int secondCount = secondPoints.I;
			bool secondSingle = secondCount == 2;
			index = ( secondAtNode ) ? 0 : secondCount - 1;
			FY secondStart = (FY)secondPoints.aE( index );
			index += ( secondAtNode ) ? 1 : -1;
			FY secondNext = (FY)secondPoints.aE( index );
			bool secondVertical = IsVertical( secondStart, secondNext );
			bool secondTurns = false;
			
			if ( !secondSingle )
			{
				index += ( secondAtNode ) ? 1 : -1;
				FY secondThird = (FY)secondPoints.aE( index );
				secondTurns = Turns( secondStart, secondNext, secondThird );
			}
			
			if ( firstSingle )
			{
				if ( secondSingle )
				{
					// Single segments of different orientation tie; same orientation sorts by bf
					// if vertical, else bi.
					if ( firstVertical != secondVertical ) 
					{
						return 0;
					}
					
					double firstCoordinate = ( firstVertical ) ? firstStart.bf : firstStart.bi;
					double secondCoordinate = ( secondVertical ) ? secondStart.bf : secondStart.bi;
					
					if ( firstCoordinate < secondCoordinate ) 
					{
						return -1;
					}
					
					if ( firstCoordinate > secondCoordinate ) 
					{
						return 1;
					}

					return 0;
				}
			}
			// Only one side is single here: it precedes a non-turning path and follows a turning
			// one.
			if ( firstSingle )
			{
				if ( !secondTurns )
				{
					return -1;
				}

				return 1;
			}

			if ( secondSingle )
			{
				if ( !firstTurns )
				{
					return 1;
				}
				return -1;
			}
			
			// Both have three or more points; a turning path sorts first.
			if ( firstTurns && !secondTurns )
			{
				return -1;
			}
			
			if ( !firstTurns )
			{
				if ( secondTurns ) 
				{
					return 1;
				}
			}

			// Both turn or neither does: turning paths sort by ascending Distance, non-turning
			// ones by descending.
			double firstDistance = Distance( firstNext, firstVertical ); 
			double secondDistance = Distance( secondNext, secondVertical );

			if ( firstTurns )
			{
				if ( firstDistance < secondDistance )
				{
					return -1;
				}

				if ( firstDistance > secondDistance )
				{
					return 1;
				}

				return 0;
			}

			if ( secondDistance < firstDistance )
			{
				return -1;
			}

			if ( secondDistance > firstDistance )
			{
				return 1;
			}

			return 0;
		}

		private double Distance( FY point, bool vertical )
		{
			if ( vertical )
			{
				return FQt.i( point.bi - K.q( d ), 752, 735);
			}
			return Math.Abs( point.bf - K.G( d ) );
		}
		
		/// <summary>
		/// When the bi change dominates the first segment, checks third's bf against next's, else
		/// bi; equality counts as turning.
		/// </summary>
		private bool Turns( FY start, FY next, FY third )
		{
			if ( FQt.i( start.bf - next.bf, 970, 997 )
				< FQt.i( start.bi - next.bi, 729, 758 ) )
			{
				return third.bf <= next.bf;
			}
			return third.bi <= next.bi;
		}

		private bool IsVertical( FY start, FY next )
		{
			return FQt.i( start.bf - next.bf, 555, 516 ) < Math.Abs( start.bi - next.bi );
		}
	}
}
