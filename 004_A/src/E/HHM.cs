/*
 * Computes Euclidean distances between axis-aligned rectangles (Hj), oriented shapes (SP) and
 * points, and also holds one-line wrappers around common library calls. O and E first check
 * whether the shape points along an axis; if so, they turn it into a rectangle and use the cheap
 * rectangle formulas. Otherwise they return 0 when SP reports contact, and else take the minimum
 * segment-to-segment or point-to-segment distance over the shape's edges, with j doing the
 * point-to-segment work. The class has no state, so the order of calls does not matter.
 */
namespace E
{
	#region L1 E.HHM.cs
	internal sealed class HHM
	{
		private HHM() {}
		#region L2 E.HHM
		#region L3 E.HHM.IsAxisParallel
		/// <summary>
		/// Compares exactly with no tolerance, so a direction such as (1e-12, 1) counts as oblique
		/// and takes the slower polygon path.
		/// </summary>
		private static bool IsAxisParallel( SP shape )
		{
			return shape.e == 0d && shape.H == -1d || shape.e == 0d && shape.H == 1d || shape.e == -1d && shape.H == 0d || shape.e == 1d && shape.H == 0d;
		}
		#endregion
		#region L3 E.HHM.ToRectangle
		/// <summary>
		/// Normalises by direction, for example e=0, H=-1, P=10, o=20, d=4, l=6 gives the rectangle
		/// x=10, y=14, width 4, height 6; it returns null for any other direction, so callers check
		/// IsAxisParallel first.
		/// </summary>
		private static Hj ToRectangle( SP shape )
		{
			double x, y, width, height;
			if( shape.e == 0d && shape.H == -1d )
			{
				x = shape.P;
				y = shape.o - shape.l;
				width = shape.d;
				height = shape.l;
			}
			else if( shape.e == 0d && shape.H == 1d )
			{
				x = shape.P - shape.d;
				y = shape.o;
				width = shape.d;
				height = shape.l;
			}
			else if( shape.e == -1d && shape.H == 0d )
			{
				x = shape.P - shape.d;
				y = shape.o - shape.l;
				width = shape.l;
				height = shape.d;
			}
			else if( shape.e == 1d && shape.H == 0d )
			{
				x = shape.P;
				y = shape.o;
				width = shape.l;
				height = shape.d;
			}
			else
			{
				return null;
			}
			return new Hj( x, y, width, height );
		}
		#endregion
		#region L3 E.HHM.O
		internal static double O( Hj rectangle, SP shape )
		{
			if( IsAxisParallel( shape ) )
			{
				return G( rectangle, ToRectangle( shape ) );
			}
			// Contact is tested with a tolerance of 0.001 before the edge distances, because two
			// edge sets can miss each other while one shape encloses the other.
			if( SP.C( shape, rectangle, 0.001d ) )
			{
				return 0d;
			}
			return GetPolygonDistance( rectangle, SP.u( shape ) );
		}
		#endregion

		#region L3 E.HHM.G
		internal static double G( Hj first, Hj second )
		{
			if( Hj.k( first, second ) )
			{
				return 0.0;
			}
			// The sign of a gap does not matter because each gap is squared, so horizontal gaps 3
			// and vertical gaps 4 give 5, and overlap on both axes gives 0.
			double gapY = GetProjectionGap( first, second, false );
			double gapX = GetProjectionGap( first, second, true );
			return n( gapY * gapY + gapX * gapX, 529, 608 );
		}

		private static double GetProjectionGap( Hj first, Hj second, bool horizontal )
		{
			double firstMin = horizontal ? first.M : first.b_;
			double firstMax = horizontal ? first.M + ( (He) first ).B : first.b_ + first.H;
			double secondMin = horizontal ? second.M : second.b_;
			double secondMax = horizontal ? second.M + ( (He) second ).B : second.b_ + second.H;
			return GetIntervalGap( firstMin, firstMax, secondMin, secondMax );
		}

		/// <summary>
		/// The result is negative when the second interval lies wholly before the first, zero when
		/// the intervals overlap or touch, and positive otherwise.
		/// </summary>
		private static double GetIntervalGap( double firstMin, double firstMax, double secondMin, double secondMax )
		{
			if( secondMax < firstMin )
			{
				return secondMax - firstMin;
			}
			if( firstMax < secondMin )
			{
				return secondMin - firstMax;
			}
			return 0.0;
		}
		#endregion

		#region L3 E.HHM.GetSegmentDistance
		private static double GetSegmentDistance( Hv first, Hv second )
		{
			// A non-null result from Hv.G counts as contact; for segments that do not cross, the
			// minimum lies at one of the four endpoints.
			if( Hv.G( first, second ) != null )
			{
				return 0.0;
			}
			double distance = j( first, second.j );
			distance = d( distance, j( first, second.p ), 581, 564 );
			distance = d( distance, j( second, first.j ), 435, 450 );
			distance = System.Math.Min( distance, j( second, first.p ) );
			return distance;
		}
		#endregion

		#region L3 E.HHM.GetPolygonDistance
		private static double GetPolygonDistance( Hj rectangle, Ha[] polygon )
		{
			// Takes V as the minimum corner and walks around the rectangle; the four sides are its
			// left, right, bottom and top edges.
			Ha corner1 = rectangle.V;
			Ha corner2 = new Ha( corner1.O, corner1.l + rectangle.H );
			Ha corner3 = new Ha( corner2.O + ( (He) rectangle ).B, corner2.l );
			Ha corner4 = new Ha( corner3.O, corner1.l );
			Hv[] sides = new Hv[]
			{
				new Hv( corner1, corner2 ), new Hv( corner4, corner3 ), new Hv( corner1, corner4 ), new Hv( corner2, corner3 )
			};
			double distance = double.MaxValue;
			for( int i = 0; i < polygon.Length; i++ )
			{
				// The modulo closes the polygon by joining the last corner back to the first; an
				// empty array skips the loop and returns double.MaxValue.
				Hv edge = new Hv( polygon[ i ], polygon[ ( i + 1 ) % polygon.Length ] );
				for( int k = 0; k < sides.Length; k++ )
				{
					distance = d( distance, GetSegmentDistance( edge, sides[ k ] ), 642, 755 );
				}
			}
			return distance;
		}
		#endregion

		#region L3 E.HHM.E
		internal static double E( SP shape, Ha point )
		{
			if( IsAxisParallel( shape ) )
			{
				return GetPointDistance( ToRectangle( shape ), point );
			}
			// Uses the same 0.001 tolerance as O; the result is 0 when the point counts as inside
			// or on the shape.
			if( SP.l( shape, point, 0.001 ) )
			{
				return 0.0;
			}
			Ha[] corners = SP.u( shape );
			double distance = double.MaxValue;
			for( int i = 0; i < corners.Length; i++ )
			{
				Hv edge = new Hv( corners[ i ], corners[ ( i + 1 ) % corners.Length ] );
				distance = d( distance, j( edge, point ), 688, 705 );
			}
			return distance;
		}
		#endregion

		#region L3 E.HHM.GetPointDistance
		/// <summary>
		/// A point inside the rectangle gives 0; otherwise the distance is the nearest of the four
		/// sides.
		/// </summary>
		private static double GetPointDistance( Hj rectangle, Ha point )
		{
			if( rectangle.a( point ) )
			{
				return 0.0;
			}
			Ha corner1 = rectangle.V;
			Ha corner2 = new Ha( corner1.O, corner1.l + rectangle.H );
			Ha corner3 = new Ha( corner2.O + ( (He) rectangle ).B, corner2.l );
			Ha corner4 = new Ha( corner3.O, corner1.l );
			double distance = double.MaxValue;
			Hv side1 = new Hv( corner1, corner2 );
			distance = d( distance, j( side1, point ), 963, 946 );
			Hv side2 = new Hv( corner4, corner3 );
			distance = d( distance, j( side2, point ), 111, 30 );
			Hv side3 = new Hv( corner1, corner4 );
			distance = d( distance, j( side3, point ), 713, 696 );
			Hv side4 = new Hv( corner2, corner3 );
			distance = System.Math.Min( distance, j( side4, point ) );
			return distance;
		}
		#endregion

		#region L3 E.HHM.j
		internal static double j( Hv segment, Ha point )
		{
			double startX = segment.j.O;
			double dirX = segment.p.O;
			double startY = segment.j.l;
			double dirY = segment.p.l;
			double relX = point.m;
			double relY = point.t;
			// Moves the segment to the origin; a zero-length segment gives dot 0, so the distance
			// falls back to the distance to the start point.
			dirX -= startX;
			dirY -= startY;
			relX -= startX;
			relY -= startY;
			double projection = 0.0;
			double dot = relX * dirX + relY * dirY;
			if( dot > 0.0 )
			{
				// Here rel becomes the vector from the point to the end; a non-positive dot means
				// the point lies beyond the end, so the end is nearest.
				relX = dirX - relX;
				relY = dirY - relY;
				dot = relX * dirX + relY * dirY;
				if( dot <= 0.0 )
				{
					projection = 0.0;
				}
				else
				{
					// For segment (0,0)-(4,0) and point (1,3), rel becomes (3,-3) and dot 12, so
					// the projection is 144/16=9 and the squared distance is 18-9=9, giving 3.
					projection = dot * dot / ( dirX * dirX + dirY * dirY );
				}
			}
			double squared = relX * relX + relY * relY - projection;
			// Clamps small negative values caused by rounding, which would otherwise make the
			// square root NaN.
			if( squared < 0.0 )
			{
				return 0.0;
			}
			return n( squared, 585, 568 );
		}
		#endregion

		#region L3 E.HHM.n
		internal static double n( double value, short key1, short key2 )
		{
			return System.Math.Sqrt( value );
		}
		#endregion

		#region L3 E.HHM.X
		internal static bool X<T0, T1>( T1 first, T0 second, short key1, short key2 )
		{
			// Throws NullReferenceException when first is null.
			return ( (object) first ).Equals( second );
		}
		#endregion

		#region L3 E.HHM.d
		internal static double d( double first, double second, short key1, short key2 )
		{
			return System.Math.Min( first, second );
		}
		#endregion

		#region L3 E.HHM.H
		internal static bool H<T0>( T0 value, short key1, short key2 ) where T0: class
		{
			// Throws InvalidCastException for any value that is not a string.
			return string.IsNullOrEmpty( (string) (object) value );
		}
		#endregion

		#region L3 E.HHM.g
		internal static string g<T0, T1, T2>( T2 first, T1 second, T0 third, short key1, short key2 )
		{
			// Null arguments add nothing to the result.
			return string.Concat( first, second, third );
		}
		#endregion

		#region L3 E.HHM.K
		internal static System.ComponentModel.License K<T0, T1>( T1 type, T0 instance, short key1, short key2 ) where T1: System.Type
		{
			// Throws LicenseException when the type has no valid license.
			return System.ComponentModel.LicenseManager.Validate( type, instance );
		}
		#endregion

		#region L3 E.HHM.Y
		internal static int Y<T0>( T0 value, short key1, short key2 )
		{
			string text = (object) value as string;
			if( text != null )
			{
				return text.Length;
			}
			// Values that are neither strings nor arrays throw InvalidCastException, and null
			// throws NullReferenceException.
			return ( (System.Array) (object) value ).Length;
		}
		#endregion

		#region L3 E.HHM.I
		internal static void I( int milliseconds, short key1, short key2 )
		{
			// Blocks the calling thread.
			System.Threading.Thread.Sleep( milliseconds );
		}
		#endregion
		#endregion
	}
	#endregion
}
