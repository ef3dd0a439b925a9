/*
 * Orders the edges that meet at one node by the shape of their layout paths near that node, and
 * maps nodes to stored values. Knr gets each edge's point list from V and reads it from the end
 * that lies on node L. It then ranks straight edges against bent ones using the direction and turn
 * of the first segments. Knu answers only for sH items and hands back whatever e stored for a
 * node.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro;
using zaldaNia.jalsaTro.Algorithms;
using W;

namespace W
{
	sealed class Knr : IComparer
	{
		internal sv V;
		internal sH L;
		public Knr( sv layout , sH node )
		{
			V = layout; 
			L = node;
		}
		
		public int Compare( object a , object b )
		{
			int firstCount , secondCount , index;
			double firstDistance , secondDistance;
			Kz first = ( Kz ) a;
			Kz second = ( Kz ) b;
			// An edge whose F is L is read from its first point, otherwise from its last, so index
			// moves inward from L in both cases.
			bool firstAtSource = L == first.F;
			bool secondAtSource = L == second.F;
			KY firstPoints = V.tV( first );
			firstCount = firstPoints.W;
			bool firstStraight = firstCount == 2;
			index = firstAtSource ? 0 : firstCount - 1;
			Ki firstStart = ( Ki ) firstPoints.C( index );
			index += firstAtSource ? 1 : -1;
			Ki firstNext = ( Ki ) firstPoints.C( index );
			bool firstLessInL = IsLessInL( firstStart , firstNext );
			bool firstTurnsLower = false;
			if( ! firstStraight )
			{
				index += firstAtSource ? 1 : -1;
				Ki firstAfter = ( Ki ) firstPoints.C( index );
				firstTurnsLower = TurnsToLower( firstStart , firstNext , firstAfter );
			}
			KY secondPoints = V.tV( second );
			secondCount = secondPoints.W;
			bool secondStraight = secondCount == 2;
			index = secondAtSource ? 0 : secondCount - 1;
			Ki secondStart = ( Ki ) secondPoints.C( index );
			index += secondAtSource ? 1 : -1;
			Ki secondNext = ( Ki ) secondPoints.C( index );
			bool secondLessInL = IsLessInL( secondStart , secondNext );
			bool secondTurnsLower = false;
			if( ! secondStraight )
			{
				index += secondAtSource ? 1 : -1;
				Ki secondAfter = ( Ki ) secondPoints.C( index );
				secondTurnsLower = TurnsToLower( secondStart , secondNext , secondAfter );
			}
			// Two straight edges whose first segments differ in direction tie; otherwise the start
			// coordinate decides, e.g. both less in L with start L of 3 and 5 gives -1.
			if( firstStraight )
			{
				if( secondStraight )
				{
					if( firstLessInL != secondLessInL )
					{
						return 0;
					}
					double f = firstLessInL ? firstStart.L : firstStart.t;
					double c = secondLessInL ? secondStart.L : secondStart.t;
					if( f < c )
					{
						return -1; 
					}
					if( f > c )
					{
						return 1;
					}
					return 0;
				}
			}
			// A straight edge precedes a bent one unless the bent one turns lower, and then it
			// follows it.
			if( firstStraight )
			{
				if( ! secondTurnsLower )
				{
					return -1;
				}
				return 1;
			}
			if( secondStraight )
			{
				if( ! firstTurnsLower )
				{
					return 1;
				}
				return -1;
			}
			// Among bent edges, one turning lower precedes one that does not; only when both agree
			// does distance decide.
			if( firstTurnsLower && ! secondTurnsLower )
			{
				return -1;
			}
			if( ! firstTurnsLower )
			{
				if( secondTurnsLower )
				{
					return 1;
				}
			}
			firstDistance = DistanceToNode( firstNext , firstLessInL );
			secondDistance = DistanceToNode( secondNext , secondLessInL );
			// When both turn lower, the nearer next point comes first; when neither does, the
			// comparison below is reversed, so the farther one comes first.
			if( firstTurnsLower )
			{
				if( firstDistance < secondDistance )
				{
					return -1;
				}
				if( firstDistance > secondDistance )
				{
					return 1;
				}
				return 0;
			}
			if( secondDistance < firstDistance )
			{
				return -1;
			}
			if( secondDistance > firstDistance )
			{
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// For a segment less in L this takes a value from the t offset to V.B(L); otherwise it
		/// takes the absolute gap between the point's L and V.t(L).
		/// </summary>
		private double DistanceToNode( Ki point , bool lessInL )
		{
			if( lessInL )
			{
				return KlY.W( point.t - V.B( L ), 278, 376 );
			}
			return Math.Abs( point.L - V.t( L ) );
		}

		/// <summary>
		/// The first segment picks the coordinate to test: L when the L-derived value is smaller,
		/// else t; an equal coordinate counts as turning lower.
		/// </summary>
		private bool TurnsToLower( Ki start , Ki next , Ki after )
		{
			if( KlY.W( start.L - next.L, 308, 346 ) < KlY.W( start.t - next.t, 88, 54 ) )
			{
				return after.L <= next.L;
			}
			return after.t <= next.t;
		}

		/// <summary>
		/// True when the value derived from the L difference is below the absolute t difference.
		/// </summary>
		private bool IsLessInL( Ki start , Ki next )
		{
			return KlY.W( start.L - next.L, 441, 471 ) < Math.Abs( start.t - next.t );
		}
	}

	/// <summary>
	/// Values written with e land in map, and D reads them back through map.HG.
	/// </summary>
	sealed class Knu : cY 
	{
		cK map;
		public Knu()
		{
			map = new cK();
		}
		public override bool HD( object item )
		{
			if( item is sH ) return true;
			else return false;
		}
		public override object D( object item )
		{
			return map.HG( item );
		}
		public void e( sH node , object value )
		{
			map.D( node , value );
		}
	}
}
