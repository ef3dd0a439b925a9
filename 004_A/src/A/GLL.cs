using System;

namespace A
{
	
	/// <summary> The GLL class represents a circle in the 2D plane, given by its center and radius. </summary>
	internal class GLL : System.IComparable
	{
		public readonly FC wi;
		public readonly double wj;
	
		/// <summary>
		/// Creates a GLL that represents the set of all points equidistant from the origin
		/// with a distance of radius.
		/// </summary>
		/// <param name="radius">The radius.</param>
		public GLL(double radius)
		{
			this.wi = FC.O;
			this.wj = radius;
		}

		/// <summary> Construct a GLL object of the given radius that passes through
		/// the two given points.
		/// 
		/// </summary>
		/// <param name="p">The first point.
		/// </param>
		/// <param name="seg">The second point.
		/// </param>
		/// <param name="radius">The radius.
		/// 
		/// </param>
		public GLL(FC p, FC seg, double radius)
		{
			AC vector = new AC(seg, p);
			
			vector.Z(0.5);
			FC c = AC.J(p, vector);
			// The center lies on the perpendicular to the chord through its midpoint, on the side
			// chosen by the direction of AC.I.
			AC ncoord = AC.I(vector);
			double d = vector.Q();
          
			// h is the distance from the chord midpoint to the center; a radius shorter than half
			// the chord gives NaN.
			double h = System.Math.Sqrt(radius*radius-d*d);
        
			ncoord.Z(h);
          
			this.wi = AC.J (c, ncoord);
          
			this.wj = radius;
        }
		
		/// <summary>Construct a GLL from 3 points </summary>
		public GLL(FC f1, FC f2, FC f3)
		{
			double x1 = f1.T;
			double y1 = f1.S;
			double x2 = f2.T;
			double y2 = f2.S;
			double x3 = f3.T;
			double y3 = f3.S;
			double a = (x1 * x1 + y1 * y1) * (y2 - y3) + (x2 * x2 + y2 * y2) * (y3 - y1) + (x3 * x3 + y3 * y3) * (y1 - y2);
			double d = -(x1 * x1 + y1 * y1) * (x2 - x3) - (x2 * x2 + y2 * y2) * (x3 - x1) - (x3 * x3 + y3 * y3) * (x1 - x2);
			// b is twice the signed area of the triangle, so zero means the points lie on one line
			// and no circle passes through all three.
			double b = 2d * ((x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1));
			if (b == 0d)
                throw new System.ArgumentException("Points are collinear");
			// Center formula from the determinant form of the circle through three points; the
			// radius is the distance to any one of them.
			wi = new FC(a / b, d / b);
			wj = FC.J(wi, f1);
		}
		
		/// <summary>Construct a GLL from a FC (that serves as a center) and a radius </summary>
		public GLL(FC cen, double radius)
		{
			wi = cen;
			wj = radius;
		}
		
		/// <summary> Return the center of this GLL. </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual FC L()
		{
			return this.wi;
		}
		
		/// <summary> Return the radius of this GLL. </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double M()
		{
			return this.wj;
		}
		
		/// <summary>Return an array of FCs representing the intersection of this circle
		/// and the horizontal of given y.
		/// Return null if there is no intersection, one FC if tangential,
		/// and two if there are two intersection points.
		/// </summary>
		public virtual FC[] M(double a)
		{
			FC[] result;
			
			// (x-hh)^2+(y-gg)^2 = (x-hh)^2+(a-gg)^2 = rr
			// x^2 - 2hh x + hh^2 + a^2 - 2a gg = rr - gg^2
			// x^2 -2hh x  = rr - (a^2 - 2a gg) - gg^2 = t
			// x^2 -2hh x + (hh^2 -t) = 0
			// x = (-2hh + sqrt (4hh^2 - 4(hh^2-t)))/2
			// x = -hh + sqrt (hh^2-hh^2+t) = -hh+sqrt(t) = hh+-sqrt(hh^2-t)
			double X = -2d*wi.T;
			double L = (wi.T * wi.T + a * a - 2d * wi.S * a + wi.S * wi.S - wj * wj);
			// d is the reduced discriminant; an exact zero gives the tangent point, so rounding
			// can turn a tangent into zero or two points.
			double d = X * X / 4d - L;
			
			if (d < 0.0d)
				return null;
			if (d == 0.0d)
			{
				result = new FC[1];
				result[0] = new FC(-X / 2d, a);
				return result;
			}
			result = new FC[2];
			d = System.Math.Sqrt(d);
			result[0] = new FC(-X / 2d - d, a);
			result[1] = new FC(-X / 2d + d, a);
			return result;
		}
		
		/// <summary>Return an array of FCs representing the intersection of this circle
        /// and the vertical of given x.
		/// Return null if there is no intersection, one FC if tangential,
		/// and two if there are two intersection points.
        /// </summary>
		public virtual FC[] L(double a)
		{
			FC[] result;
			
			// (x-hh)^2+(y-gg)^2 = (x-hh)^2+(a-gg)^2 = rr
			// x^2 - 2hh x + hh^2 + a^2 - 2a gg = rr - gg^2
			// x^2 -2hh x  = rr - (a^2 - 2a gg) - gg^2 = t
			// x^2 -2hh x + (hh^2 -t) = 0
			// x = (-2hh + sqrt (4hh^2 - 4(hh^2-t)))/2
			// x = -hh + sqrt (hh^2-hh^2+t) = -hh+sqrt(t) = hh+-sqrt(hh^2-t)
			double Y = -2d*wi.S;
			double L = (wi.S * wi.S + a * a - 2d * wi.T * a + wi.T * wi.T - wj * wj);
			double d = Y * Y / 4d - L;
			
			if (d < 0.0d)
				return null;
			if (d == 0.0d)
			{
				result = new FC[1];
				result[0] = new FC(a, -Y / 2d);
				return result;
			}
			result = new FC[2];
			d = System.Math.Sqrt(d);
			result[0] = new FC(a, -Y / 2d - d);
			result[1] = new FC(a, -Y / 2d + d);
			return result;
		}
		
		/// <summary>Return an array of FCs representing the intersection of this circle
		/// and the given KB.  Return null if there is no intersection,
		/// one FC if tangential, and two if there are
		/// two intersection points.
		/// </summary>
		public virtual FC[] M(KB lc)
		{
			FC[] result = null;
			double x;
			
			// (x - h)^2 + (y - g)^2 = r^2 and
			// a*x + b*y + c = 0
			double A = lc.S;
			double B = lc.U;
			double C = lc.J;
			double H = wi.T;
			double G = wi.S;
			double R = wj;
			
			// A zero x coefficient makes the line horizontal at y=-C/B, and the general branch
			// would divide by A, so it is solved apart.
			if (lc.S == 0d)
			{
				double y = -C / B;
				double R_as_quad1 = -2d * H;
				double R_as_quad2 = (C / B + G) * (C / B + G) - R * R + H * H;
				double R_as_disc1 = R_as_quad1 * R_as_quad1 / 4d - R_as_quad2;
				if (R_as_disc1 < 0.0d)
					return null;
				if (R_as_disc1 == 0.0d)
				{
					result = new FC[1];
					x = (-R_as_quad1 / 2d);
					result[0] = new FC(x, y);
					return result;
				}
				result = new FC[2];
				R_as_disc1 = System.Math.Sqrt(R_as_disc1);
				result[0] = new FC(-R_as_quad1 / 2d - R_as_disc1, y);
				result[1] = new FC(-R_as_quad1 / 2d + R_as_disc1, y);
				return result;
			}
			
			// Otherwise x=(-B*y-C)/A is substituted into the circle equation and the quadratic in
			// y is divided through by 1+B²/A² to be monic.
			double R_num_quad1 = ((2d * B * C + 2d * B * A * H)/ (A * A) - 2d * G)/ (1d + B * B / (A * A));
			double R_num_quad2 = (C * C / (A * A) + 2d * C * H / A + H * H + G * G - R * R)/ (1d + B * B / (A * A));

			double R_num_disc1 = R_num_quad1 * R_num_quad1 / 4d - R_num_quad2;
			if (R_num_disc1 < 0.0d)
				return null;
			if (R_num_disc1 == 0.0d)
			{
				result = new FC[1];
				double y = (-R_num_quad1 / 2d);
				result[0] = new FC((-B * y - C)/ A, y);
				return result;
			}
			result = new FC[2];
			R_num_disc1 = System.Math.Sqrt(R_num_disc1);
			double sol1 = (-R_num_quad1 / 2d - R_num_disc1);
			double sol2 = (-R_num_quad1 / 2d + R_num_disc1);
			result[0] = new FC((-B * sol1 - C) / A, sol1);
			result[1] = new FC((-B * sol2 - C) / A, sol2);
			return result;
		}
		
		/// <summary>Return an array of FCs representing the intersection of this circle
		/// and the border of the rectangle of size Z whose lower left corner is f.
		/// Return null if there is no intersection.
		/// </summary>
		public virtual FC[] M(FC f, ZC Z)
		{
			FC p;
			BML alf = new BML(2);
			BML als_h = new BML(4);
			FC[] als_near, als_far;
			
			als_near = M(f.S);
			if (als_near != null)
				for (int i = 0; i < als_near.Length; i++)
					als_h.I(als_near[i]);
			als_far = M(f.S+Z.BM);
			if (als_far != null)
				for (int i = 0; i < als_far.Length; i++)
					als_h.I(als_far[i]);
			
			WX it = als_h.VM();
			while (it.Q)
			{
				p = (FC) it.F();
				// Crossings of the top and bottom lines count only within the rectangle's x span;
				// the side crossings are then limited to its y span.
				if (p.T >= f.T && p.T <= f.T+Z.VM)
					alf.I(p);
			}
			
			BML als_v = new BML(4);
			als_near = L(f.T);
			if (als_near != null)
				for (int i = 0; i < als_near.Length; i++)
					als_v.I(als_near[i]);
			als_far = L(f.T+Z.VM);
			if (als_far != null)
				for (int i = 0; i < als_far.Length; i++)
					als_v.I(als_far[i]);
			
			it = als_v.VM();
			while (it.Q)
			{
				p = (FC) it.F();
				// A point at a corner passes both filters and is added twice.
				if (p.S >= f.S && p.S <= f.S+Z.BM)
					alf.I(p);
			}
			
			if (alf.Count == 0)
				return null;
			
			FC [] result = new FC[alf.Count];
			
			// with two points, order them by their angle relative to the rectangle center
			if (alf.Count == 2)
			{
				FC p1 = (FC) alf.EL(0);
				FC p2 = (FC) alf.EL(1);
				AC xAxis = new AC(1.0d, 0.0d);
				AC c = new AC(f.T + Z.VM/2.0d, f.S + Z.BM/2.0d);
				AC v1 = new AC(p1.T, p1.S);
				AC v2 = new AC(p2.T, p2.S);
				double theta = AC.G(xAxis, c);
				double theta1 = AC.G(xAxis, v1);
				double theta2 = AC.G(xAxis, v2);

				if (LML.M(theta1, -theta) < LML.M(theta2, -theta))
				{
					result[0] = p1;
					result[1] = p2;
				}
				else
				{
					result[0] = p2;
					result[1] = p1;
				}
			}
			else
			{
				for (int i = 0; i < alf.Count; i++)
					result[i] = (FC) alf.EL(i);
			}
			return result;
		}
		
		/// <summary>Return true if o is a GLL with the same center and radius. </summary>
		public override bool Equals(System.Object o)
		{
			if (this == o)
				return true;
			if (!(o is GLL))
				return false;
			GLL l = (GLL) o;
			if (l.wj != this.wj)
				return false;
			return l.wi.Equals(this.wi);
		}
		
		public override int GetHashCode()
		{
			return this.wi.GetHashCode() ^ (int) HYO.Z(this.wj);
		}
		
		public virtual int CompareTo(System.Object o)
		{
			GLL l = (GLL) o;
			
			// Ordered by the center's M then L components, then by radius.
			if (this.wi.M < l.wi.M)
				return - 1;
			
			if (this.wi.M > l.wi.M)
				return 1;
			
			if (this.wi.L < l.wi.L)
				return - 1;
			
			if (this.wi.L > l.wi.L)
				return 1;
			
			if (this.wj > l.wj)
				return 1;
			
			if (this.wj < l.wj)
				return - 1;
			
			return 0;
		}
	}
}
