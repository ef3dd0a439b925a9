/*
 * Stores a circle as a center point and a radius and intersects it with lines and with the outline
 * of an axis-aligned rectangle. The center can be given directly, or derived from two points and a
 * radius, or from three points on the circle. Each intersection solves a quadratic and returns
 * null, one point or two points. The rectangle intersection reuses the horizontal and vertical
 * line intersections and keeps only the points that lie on the edges. Equality compares the radius
 * and the center, and ordering compares the center and then the radius.
 */
using System;

namespace A
{
	/// <summary>
	/// A circle given by its center and radius.
	/// </summary>
	internal class KSS : System.IComparable
	{
	    /// <summary>
	    /// The center; the intersection methods treat its T as the x-coordinate and its R as the
	    /// y-coordinate. The radius is stored in wj.
	    /// </summary>
	    public readonly RY wi;
	    public readonly double wj;

	    public KSS(double R)
	    {
	        wi = RY.L;
	        wj = R;
	    }

	    /// <summary>
	    /// Moves from P by half of the vector between the points, then along IY.M of that half
	    /// vector scaled by X. X is the other leg of a right triangle whose hypotenuse is R and
	    /// whose first leg is half the chord; for example, a half chord of 1 and R = √2 give X = 1.
	    /// If R is shorter than half the distance between the points, Math.Sqrt returns NaN.
	    /// </summary>
	    public KSS(RY P, RY Q, double R)
	    {
	        IY PQ = new IY(Q, P);
	        PQ.V(0.5);
	        RY gxy = IY.F(P, PQ);
	        IY w = IY.M(PQ);
	        double PQL = PQ.I();
	        double X = System.Math.Sqrt(R*R - PQL*PQL);
	        w.V(X);
	        wi = IY.F(gxy, w);
	        wj = R;
	    }

	    public KSS(RY A, RY B, RY C)
	    {
	        double a1 = A.T;
	        double a2 = A.R;
	        double b1 = B.T;
	        double b2 = B.R;
	        double c1 = C.T;
	        double c2 = C.R;
	    
	        // Closed-form circumcenter: the center is (t/v, u/v), and v is twice the signed area
	        // of the triangle. For example, A=(0,0), B=(2,0), C=(0,2) give t=8, u=8, v=8, so the
	        // center is (1,1).
	        double t = (a1*a1 + a2*a2)*(b2 - c2) + (b1*b1 + b2*b2)*(c2 - a2) +
	                   (c1*c1 + c2*c2)*(a2 - b2);

	        double u = -(a1*a1 + a2*a2)*(b1 - c1) - (b1*b1 + b2*b2)*(c1 - a1) -
	                   (c1*c1 + c2*c2)*(a1 - b1);
	    
	        double v = 2*((b1 - a1)*(c2 - a2) - (c1 - a1)*(b2 - a2));

	        // The test is exact, so points that are almost collinear pass it, and the small v then
	        // places the center very far away.
	        if (v == 0)
	        {
	            throw new ArgumentException("Points are collinear");
	        }
	        wi = new RY(t/v, u/v);
	        wj = RY.F(wi, A);
	    }

	    public KSS(RY C, double RR)
	    {
	        wi = C;
	        wj = RR;
	    }

	    virtual public RY P()
	    {
	        return wi;
	    }

	    public double S()
	    {
	        return wj;
	    }

	    /// <summary>
	    /// Intersects a line "y = C" with the circle <c>KSS</c>.
	    /// </summary>
	    /// <param name="C">the y-coordinate of the line</param>
	    /// <returns> the intersection points (or <c>null</c> if the line misses the circle)
	    /// </returns>
	    virtual public RY[] S(double C)
	    {
	        RY[] return_val;
	        // Putting y = C into the circle equation gives x² + b·x + c = 0, and D is a quarter of
	        // its discriminant. For example, center (0,0), radius 5 and C=3 give b=0, c=-16 and
	        // D=16, so the points are (-4,3) and (4,3). Because the D == 0 test is exact, a
	        // tangent line usually yields two very close points or none.
	        double b = - 2.0 * wi.T;
	        double c = wi.T * wi.T + C * C - 2.0 * wi.R * C + wi.R * wi.R - wj * wj;
	        double D = b * b / 4 - c;
	        if (D < 0)
            {
	        
	            return null;
	        
	        }
            else
            {
                if (D == 0)
                {

                    return_val = new RY[1];
                    return_val[0] = new RY(-b / 2, C);

                }
                else
                {
                    return_val = new RY[2];
                    D = System.Math.Sqrt(D);
                    return_val[0] = new RY(-b / 2 - D, C);
                    return_val[1] = new RY(-b / 2 + D, C);
                   
                }
            }
	        return return_val;
	    }

	    /// <summary>
	    /// Intersects a line "x=cc" with the circle <c>KSS</c>.
	    /// </summary>
	    /// <param name="C">the x-coordinate of the line</param>
	    /// <returns> the intersection points (or <c>null</c> if the line misses the circle)
	    /// </returns>
	    virtual public RY[] P(double C)
	    {
	        RY[] return_val;
	        // Same quadratic as the horizontal case with the roles of x and y swapped; the solved
	        // roots are y-values.
	        double b = -2.0 * wi.R;
	        double c = wi.R * wi.R + C * C - 2.0 * wi.T * C + wi.T * wi.T - wj * wj;
	        double D = b * b / 4 - c;
	        if (D < 0)
	        {

	            return null;

	        }
	        else
	        {
	            if (D == 0)
	            {

	                return_val = new RY[1];
	                return_val[0] = new RY(C, -b / 2);

	            }
	            else
	            {
	                return_val = new RY[2];
	                D = System.Math.Sqrt(D);
	                return_val[0] = new RY(C, -b / 2 - D);
	                return_val[1] = new RY(C, -b / 2 + D);

	            }
	        }
	        return return_val;
	    }

	    /// <summary>
	    /// Intersects a line with the circle <c>KSS</c>.
	    /// </summary>
	    /// <param name="SS">the line</param>
	    /// <returns> the intersection points with 1 or 2 elements, or <c>null</c> if there are none.
	    /// </returns>
	    virtual public RY[] S(FU SS)
	    {
	        RY[] return_val;

	        // The line is read as a·x + b·y + c = 0 with a = R, b = K and c = F.
	        double a = SS.R;
	        double b = SS.K;
	        double c = SS.F;
	        double h1 = wi.T;
	        double k1 = wi.R;

	        /*Lines without an x term are handled separately*/
	        if (SS.R == 0)
	        {
	            // With a = 0 the line is y = -c/b, and the quadratic is solved in x the same way
	            // as for a horizontal line.
	            double y = -c/b;
	            double B = -2.0*h1;
	            double C = (c/b + k1)*(c/b + k1) - wj*wj + h1*h1;
	            double D = B*B/4 - C;

	            if (D < 0)
	            {

	                return null;

	            }
	            else
	            {
	                if (D == 0)
	                {

	                    return_val = new RY[1];
	                    double xR = -B/2;
	                    return_val[0] = new RY(xR, y);

	                }
	                else
	                {
	                    return_val = new RY[2];
	                    D = System.Math.Sqrt(D);
	                    double xR = -B/2 - D;
	                    return_val[0] = new RY(xR, y);
	                    xR = -B/2 + D;
	                    return_val[1] = new RY(xR, y);

	                }
	            }
	        }
	        else
	        {
	            // Puts x = -(b·y + c)/a into the circle equation and divides by 1 + b²/a², which
	            // makes the quadratic in y monic. For example, the line x - y = 0 and radius √2
	            // about the origin give A=0, B=-1 and D=1, so y = ±1 and the points are (-1,-1)
	            // and (1,1).
	            double A = ((2*b*c + 2*b*a*h1)/ (a*a) - 2*k1)/(1 + b*b/(a*a));
	            double B = (c*c/(a*a) + 2*c*h1/a + h1*h1 + k1*k1 - wj*wj)/
	                       (1 + b*b/(a*a));

	            double D = A*A/4 - B;

	            if (D < 0)
	            {

	                return null;

	            }
	            else
	            {
	                if (D == 0)
	                {

	                    return_val = new RY[1];
	                    double yR = -A / 2;
	                    double xR = -(b * yR + c) / a;

	                    return_val[0] = new RY(xR, yR);

	                }
	                else
	                {
	                    return_val = new RY[2];
	                    D = System.Math.Sqrt(D);
	                    double yR = -A / 2 - D;
	                    double xR = -(b * yR + c) / a;
	                    return_val[0] = new RY(xR, yR);

	                    yR = -A / 2 + D;
	                    xR = -(b * yR + c) / a;
	                    return_val[1] = new RY(xR, yR);
	                }
	            }

	        }
	        
	        return return_val;
	    }

	    /// <summary>
	    /// Intersects the outline of a non-rotated rectangle with the circle <c>KSS</c>.
	    /// If there are two intersection points, they are ordered by their angle relative
	    /// to the direction of the rectangle's center.
	    /// </summary>
	    /// <param name="SS">the upper left corner of the rectangle</param>
	    /// <param name="XX">the size of the rectangle
	    /// </param>
	    /// <returns> the intersection points, or <c>null</c> if there are none</returns>
	    virtual public RY[] S(RY SS, LY XX)
	    {
	        // The top and bottom edges lie at y = SS.R and SS.R + XX.UE, and the left and right
	        // edges at x = SS.T and SS.T + XX.HE. The range checks include the ends, so a corner
	        // that lies on the circle passes both filters and can be added twice.
	        RY[] return_val = null;
	        IES ll = new IES(2);


	        IES temp = new IES(4);
	       
	        RY[] PP = this.S(SS.R);

	        if (PP != null)
	        {
	            for (int x = 0; x < PP.Length; x++)
	            {
	                temp.M(PP[x]);
	            }
	        }

	        RY[] j = this.S(SS.R + XX.UE);
	        if (j != null)
	        {
	            for (int x = 0; x < j.Length; x++)
	            {
	                temp.M(j[x]);
	            }
	        }

	        //horizontal edges: keep the points within the rectangle's x-range
	        HG t = temp.HE();
	        while (t.I)
	        {

	            RY o = (RY)t.Z();
	            if (o.T >= SS.T && o.T <= SS.T + XX.HE)
	            {
	                ll.M(o);
	            }

	        }


	        IES vertical = new IES(4);
	        RY[] q = this.P(SS.T);
	        if (q != null)
	        {
	            for (int x = 0; x < q.Length; x++)
	            {
	                vertical.M(q[x]);
	            }
	        }

	        q = this.P(SS.T + XX.HE);
	        if (q != null)
	        {
	            for (int x = 0; x < q.Length; x++)
	            {
	                vertical.M(q[x]);
	            }
	        }

	        //vertical edges: keep the points within the rectangle's y-range
	        t = vertical.HE();
	        while (t.I)
	        {

	            RY o = (RY)t.Z();
	            if (o.R >= SS.R && o.R <= SS.R + XX.UE)
	            {
	                ll.M(o);
	            }

	        }




	        // Only a result with exactly two points is sorted. Any other count is copied in the
	        // order the edges were checked: top, bottom, left, right.
	        if (ll.get_Count() != 0)
	        {
	            return_val = new RY[ll.get_Count()];

	            if (ll.get_Count() == 2)
	            {
	                RY pp = (RY)ll.NS(0);
	                RY n = (RY)ll.NS(1);
	                // IY.J measures each position vector against the x-axis (1,0). YBS.S then
	                // combines each point's value with the negated value of the rectangle center,
	                // and the point with the smaller result comes first.
	                IY o = new IY(1, 0);
	                IY ppp = new IY(SS.T + XX.HE / 2, SS.R + XX.UE / 2);
	                IY ppppp = new IY(pp.T, pp.R);
	                IY ppppppp = new IY(n.T, n.R);

	                double un = IY.J(o, ppp);
	                double un2 = IY.J(o, ppppp);
	                double un3 = IY.J(o, ppppppp);


	                if (YBS.S(un2, -un) < YBS.S(un3, -un))
	                {
	                    return_val[0] = pp;
	                    return_val[1] = n;
	                }
	                else
	                {
	                    return_val[0] = n;
	                    return_val[1] = pp;

	                }
	            }
	            else
	            {
	                for (int x = 0; x < ll.get_Count(); x++)
	                {
	                    return_val[x] = (RY)ll.NS(x);
	                }
	            }
	        }
	        return return_val;
	    }


	    public override bool Equals(System.Object o)
	    {
	        if (this == o)
	        {
	            return true;
	        }
	        else if (!(o is KSS))
	        {
	            return false;
	        }
	        else
	        {
	            KSS that = (KSS) o;
	            // The radius is compared with exact double equality, so circles that differ only
	            // by rounding are not equal.
	            return that.wj == wj && that.wi.Equals(wi);
	        }
	    }

	    public override int GetHashCode()
	    {
	        // Equal circles have the same center and radius, so they also get the same hash.
	        return wi.GetHashCode() ^ (System.Int32) MAC.V(wj);
	    }

	    public virtual int CompareTo(System.Object o)
	    {
	        // The cast throws when the other object is not a KSS. Circles are ordered by the
	        // center's S, then its P, then the radius, all in ascending order.
	        KSS that = (KSS) o;
	    
	    
	        if (wi.S < that.wi.S)
	        {
	            return -1;
	        }
	        if (wi.S > that.wi.S)
	        {
	            return 1;
	        }
	        if (wi.P < that.wi.P)
	        {
	            return -1;
	        }
	        if (wi.P > that.wi.P)
	        {
	            return 1;
	        }
	        if (wj > that.wj)
	        {
	            return 1;
	        }
	        if (wj < that.wj)
	        {
	            return -1;
	        }
	        return 0;
	    }


	}
}
