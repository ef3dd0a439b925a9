/*
 * Circle with center W and radius S that finds where it meets horizontal and vertical lines, a
 * general line, and the sides of an axis-aligned rectangle. Each line case reduces to t² + p·t + q
 * = 0 with discriminant d = p²/4 − q. The result is null when d is negative, one point when d is
 * exactly zero, and two points otherwise. The class also provides equality, hashing and an
 * ordering of circles.
 */
using System;

namespace i
{
	sealed internal class LLe : IComparable
	{
		public readonly LO W;
        public readonly double S;

		public LLe( LO center, double radius )
		{
			this.W = center;
			this.S = radius;
		}

		public LO b()
		{
			return W;
		}

		/// <summary>
		/// The argument is used as the y coordinate (it is compared with W.R), and the roots give
		/// the x values. Example: center (0,0), radius 5 and argument 3 give p 0, q −16 and d 16,
		/// so the points are (−4,3) and (4,3).
		/// </summary>
		public LO[] na( double x )
		{
			double p = -2 * W.m;
			double q = W.m * W.m + x * x - 2 * W.R * x + W.R * W.R - S * S;

			double d = p * p / 4 - q;

			LO[] xpts;

			if( d < 0 )
			{
				return null;
			}

			if( d == 0 )
			{
				xpts = new LO[1];
				xpts[0] = new LO(- p / 2, x );
			}
			else
			{
				xpts = new LO[2];
				d = Math.Sqrt(d);
				xpts[0] = new LO(- p / 2 - d, x );
				xpts[1] = new LO(- p / 2 + d, x );
			}

			return xpts;
		}

		/// <summary>
		/// Mirrors na(double) for the vertical line whose x is the argument; e.g. center (0,0),
		/// radius 5 and argument 4 give (4,−3) and (4,3).
		/// </summary>
		public LO[] l( double y )
		{
			double p = -2 * W.R;
			double q = W.R * W.R + y * y - 2 * W.m * y + W.m * W.m - S * S;

			double d = p * p / 4 - q;

			LO[] ypts;

			if( d < 0 )
			{
				return null;
			}

			if( d == 0 )
			{
				ypts = new LO[1];
				ypts[0] = new LO( y, - p / 2 );
			}
			else
			{
				ypts = new LO[2];
				d = Math.Sqrt(d);
				ypts[0] = new LO( y, - p / 2 - d );
				ypts[1] = new LO( y, - p / 2 + d );
			}

			return ypts;
		}

		public LO[] na( LB l )
		{
			// Intersect the line and circle at points u, v.
			// First check if the line is horizontal (no x coefficient).

			LO[] uv = null;

			// The line is w·x + s·y + P = 0.
			double xn = l.w;
			double yn = l.s;
			double c = l.P;

			double cx = W.m;
			double cy = W.R;

			if( l.w == 0 )
			{
				// Line y = -c / yn

				double y = -c / yn;
				double p = -2 * cx;
				double q = ( c / yn + cy ) * ( c / yn + cy ) - S * S + cx * cx;

				// Calculate the discriminant.
				double d = p * p / 4 - q;
				if( d < 0 )
				{
					return null;
				}

				if( d == 0 )
				{
					uv = new LO[1];
					double x = - p / 2;
					uv[0] = new LO( x, y );
				}
				else
				{
					uv = new LO[2];
					d = Math.Sqrt(d);
					double x1 = - p / 2 - d;
					uv[0] = new LO( x1, y );
					double x2 = - p / 2 + d;
					uv[1] = new LO( x2, y );
				}
			}
			else
			{
				// Substitutes x = (−s·y − P)/w into the circle equation and divides through by 1 +
				// s²/w², so the y² coefficient becomes 1.
				double p = (( 2 * yn * c + 2 * yn * xn * cx) / ( xn * xn ) - 2 * cy) /
					( 1 + yn * yn / ( xn * xn ) );
				double q = ( c * c / ( xn * xn ) + 2 * c * cx / xn + cx * cx +
					cy * cy - S * S ) / ( 1 + yn * yn / ( xn * xn ) );

				// Calculate the discriminant.
				double d = p * p / 4 - q;
				if( d < 0 )
				{
					return null;
				}

				if( d == 0 )
				{
					uv = new LO[1];
					double y = - p / 2;
					double x = (-yn*y - c) / xn;
					uv[0] = new LO( x, y );
				}
				else
				{
					uv = new LO[2];
					d = Math.Sqrt(d);
					double y1 = - p / 2 - d;
					double x1 = (-yn*y1 - c) / xn;
					uv[0] = new LO( x1, y1 );
					double y2 = - p / 2 + d;
					double x2 = (-yn*y2 - c) / xn;
					uv[1] = new LO( x2, y2 );
				}
			}

			return uv;
		}

		/// <summary>
		/// Treats source as the lower-left corner of a rectangle targetLabel.r wide and
		/// targetLabel.d tall, and keeps only the circle points that lie on its sides.
		/// </summary>
		public LO[] r( LO source, LP targetLabel )
		{
			LO[] xpts = null;
		
			BM lo = new BM( 2 );
			BM lpts = new BM( 4 );

			// Find the points on the lower and the upper edge.

			LO[] fpts = na( source.R );
			if( fpts != null )
			{
				for( int i = 0; i < fpts.Length; i ++ )
				    lpts.Add( fpts[i] );
			}

			LO[] spts = na( source.R + targetLabel.d );
			if( spts != null )
			{
				for( int i = 0; i < spts.Length; i ++ )
				    lpts.Add( spts[i] );
			}

			BB lit = lpts.V();
			while( lit.l )
			{
				LO p = (LO)lit.u();

				if( p.m >= source.m && p.m <= source.m + targetLabel.r )
				{
					lo.Add( p );
				}
			}

			// Find the points on the left and the right edge.

			BM rpts = new BM( 4 );
			fpts = l( source.m );
			if( fpts != null )
			{
				for( int i = 0; i < fpts.Length; i ++ )
				    rpts.Add( fpts[i] );
			}

			spts = l( source.m + targetLabel.r );
			if( spts != null )
			{
				for( int i = 0; i < spts.Length; i ++ )
				    rpts.Add( spts[i] );
			}

			lit = rpts.V(); // iterate the side points to find points between the lower edge and the upper edge
			while( lit.l )
			{
				LO p = (LO)lit.u();

				if( p.R >= source.R && p.R <= source.R + targetLabel.d )
				{
					lo.Add( p );
				}
			}
			
			// A corner can be found by both passes and so appear twice in lo.
			if( lo.get_Count() == 0 )
			{
				return null;
			}
			else
			    xpts = new LO[lo.get_Count()];

			// With exactly two points, each is ranked by LgS.A of its LM.H value against the
			// negated LM.H value of the rectangle center, and the smaller comes first.
			if( lo.get_Count() == 2 )
			{
				LO p1 = (LO)lo.O( 0 );
				LO p2 = (LO)lo.O( 1 );
				LM is1Point = new LM( 1, 0 );
				LM isoCenter = new LM( source.m + targetLabel.r / 2, source.R + targetLabel.d / 2 );
				LM cross1Point = new LM( p1.m, p1.R );
				LM cross2Point = new LM( p2.m, p2.R );
				double isoAngle = LM.H( is1Point, isoCenter );
				double cross1Angle = LM.H( is1Point, cross1Point );
				double cross2Angle = LM.H( is1Point, cross2Point );
				double diff1 = LgS.A( cross1Angle, - isoAngle );
				double diff2 = LgS.A( cross2Angle, - isoAngle );
				if( diff1 < diff2 )
				{
					xpts[0] = p1;
					xpts[1] = p2;
				}
				else
				{
					xpts[0] = p2;
					xpts[1] = p1;
				}
			}
			else
			{
				for( int i = 0; i < lo.get_Count(); i ++ )
				    xpts[i] = (LO)lo.O( i );
			}

			return xpts;
		}

		public override bool Equals( Object o )
		{
			if( this == o )
				return true;

			if( o is LLe )
			{
				LLe cir = (LLe) o;
				// Radii must match exactly; centers are compared through OL.wi.O.
				return cir.S == S && OL.wi.O<object, object>( cir.W, W, 889, 809 );
			}

			return false;
		}

		public override int GetHashCode()
		{
			return rL.W<object>(W, ';', 808) ^ (int) NP.l(S);
		}

		public int CompareTo( Object o )
		{
			// Throws InvalidCastException for an argument that is not an LLe. Order is by W.bc,
			// then W.bi, then radius, all ascending.
			LLe cir = (LLe) o;
			
			double x1 = W.bc;
			double y1 = W.bi;
			double r1 = S;

			double x2 = cir.W.bc;
			double y2 = cir.W.bi;
			double r2 = cir.S;

			if( x1 < x2 )
				return -1;
			if( x1 > x2 )
				return 1;
			if( y1 < y2 )
				return -1;
			if( y1 > y2 )
				return 1;
			if( r1 > r2 )
				return 1;
			if( r1 < r2 )
				return -1;
			
			return 0;
		}

		/// <summary>
		/// Returns the assembly's manifest resource names; key and check are not used.
		/// </summary>
		internal static string[] R<T0>( T0 assembly, int key, short check ) where T0 : System.Reflection.Assembly
		{
			return assembly.GetManifestResourceNames();
		}
    }
}
