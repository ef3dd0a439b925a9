/*
 * Represents a circle as a fixed center and radius, built from a radius alone, from two points and
 * a radius, from three points, or from a center and a radius. The intersection methods reduce each
 * case to a normalized quadratic and return null for no hit, one point for a tangent, or two
 * points with the smaller solution first. ClipToRectangle combines IntersectHorizontal and
 * IntersectVertical to find where the circle crosses a rectangle's border. Equality, hashing and
 * ordering all use the center and the radius.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// A circle given by its center and radius.
/// </summary>
internal class Circle : IComparable
	{
		public readonly YPoint center;
		public readonly double radius;
		
		public Circle(double distance)
		{
			this.center = YPoint.Origin;
			this.radius = distance;
		}
		
		/// <summary>
		/// Puts the center on the perpendicular through the midpoint of a and b, at the offset that
		/// places both points on the circle. Example: with a and b 6 apart and distance 5, the
		/// half-length is 3 and the offset is √(25 − 9) = 4. The side depends on the direction
		/// OrthoNormal returns; if distance is below the half-length, the root is NaN and so is the
		/// center.
		/// </summary>
		public Circle(YPoint a, YPoint b, double distance)
		{
			YVector temp2 = new YVector(b, a);
			temp2.Scale(0.5);
			
			YPoint p0 = YVector.Add(a, temp2);
			
			YVector ortho = YVector.OrthoNormal(temp2);
			
			double firdistance = temp2.Length();
			double zweidistance = System.Math.Sqrt(distance * distance - firdistance * firdistance);
			
			ortho.Scale(zweidistance);
			
			center = YVector.Add(p0, ortho);
			
			this.radius = distance;
		}
		
		/// <summary>
		/// Circumcircle by the determinant formula: C is twice the signed triangle area, zero
		/// exactly for collinear points, which throws. Example: (0,0), (2,0), (0,2) give A = B = C
		/// = 8, center (1,1) and radius √2.
		/// </summary>
		public Circle(YPoint a, YPoint b, YPoint c)
		{
			double x1 = a.X;
			double y1 = a.Y;
			double x2 = b.X;
			double y2 = b.Y;
			double x3 = c.X;
			double y3 = c.Y;
			double A = (x1 * x1 + y1 * y1) * (y2 - y3) + (x2 * x2 + y2 * y2) * (y3 - y1) + (x3 * x3 + y3 * y3) * (y1 - y2);
			double B = (-(x1 * x1 + y1 * y1) * (x2 - x3) - (x2 * x2 + y2 * y2) * (x3 - x1) - (x3 * x3 + y3 * y3) * (x1 - x2));
			double C = 2.0 * ((x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1));
			
			if (C == 0.0)
			{
				throw new System.ArgumentException("Points are collinear");
			}
			
			this.center = new YPoint(A / C, B / C);
			this.radius = YPoint.Distance(center, a);
		}
		
		public Circle(YPoint center, double distance)
		{
			this.center = center;
			this.radius = distance;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual YPoint Center()
		{
			return center;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double Radius()
		{
			return radius;
		}
		//With the help of the abc-formula X values on the horizontal line y = yNumber can be computed
		public virtual YPoint[] IntersectHorizontal(double yNumber)
		{
			YPoint[] solution;
			// Putting y = yNumber into (x − cx)² + (y − cy)² = r² gives x² + a·x + b = 0, with
			// roots −a/2 ± √(a²/4 − b). Example: center (0,0), r 5, y 3 give a = 0, b = −16, and
			// roots x = −4 and 4.
			double a = -2.0 * this.center.X;
			double b = (this.center.X * this.center.X + yNumber * yNumber - 2.0 * this.center.Y * yNumber + this.center.Y * this.center.Y - this.radius * this.radius);
			
			// The tangent case needs an exact zero, so a nearly tangent line yields two very close
			// points.
			double indet = a * a / 4.0 - b;
			if (indet < 0.0)
			{
				return null;
			}
			else if (indet == 0.0)
			{
				solution = new YPoint[1];
				solution[0] = new YPoint(-a / 2.0, yNumber);
			}
			else
			{
				solution = new YPoint[2];
				indet = System.Math.Sqrt(indet);
				solution[0] = new YPoint(-a / 2.0 - indet, yNumber);
				solution[1] = new YPoint(-a / 2.0 + indet, yNumber);
			}
			return solution;
		}
		
		//With the help of the abc-formula Y values on the vertical line x = xNumber can be computed
		public virtual YPoint[] IntersectVertical(double xNumber)
		{
			YPoint[] solution;
			
			// The same quadratic as IntersectHorizontal with x and y swapped; the points come back
			// in increasing y.
			double a = -2.0 * this.center.Y;
			double b = (this.center.Y * this.center.Y + xNumber * xNumber - 2.0 * this.center.X * xNumber + this.center.X * this.center.X - this.radius * this.radius);
			
			double indet = a * a / 4.0 - b;
			if (indet < 0.0)
			{
				return null;
			}
			else if (indet == 0.0)
			{
				solution = new YPoint[1];
				solution[0] = new YPoint(xNumber, -a / 2.0);
			}
			else
			{
				solution = new YPoint[2];
				indet = System.Math.Sqrt(indet);
				solution[0] = new YPoint(xNumber, -a / 2.0 - indet);
				solution[1] = new YPoint(xNumber, -a / 2.0 + indet);
			}
			return solution;
		}
		
		public virtual YPoint[] IntersectWithLine(AffineLine line)
		{
			YPoint[] solution;
			
			// The line is read as A·x + B·y + C = 0, which both substitutions below rely on.
			double A = line.CoefficientA;
			double B = line.CoefficientB;
			double C = line.CoefficientC;
			double X = this.center.X;
			double Y = this.center.Y;
			
			// With A zero the line is horizontal at y = −C/B, and the x quadratic of
			// IntersectHorizontal applies; (C/B + Y)² equals (y − Y)² for that y.
			if (line.CoefficientA == 0.0)
			{
				double yValue = - C / B;
				double a = -2.0 * X;
				double b = (C / B + Y) * (C / B + Y) - radius * radius + X * X;

				double indet = a * a / 4.0 - b;
				if (indet < 0.0)
				{
					return null;
				}
				else if (indet == 0.0)
				{
					solution = new YPoint[1];
					double xValue = - a / (2.0);
					solution[0] = new YPoint(xValue, yValue);
				}
				else
				{
					solution = new YPoint[2];
					indet = System.Math.Sqrt(indet);
					double xValue = - a / (2.0) - indet;
					solution[0] = new YPoint(xValue, yValue);
					xValue = - a/(2.0) + indet;
					solution[1] = new YPoint(xValue, yValue);
				}
				return solution;
			}
			
			// Otherwise x = (−B·y − C)/A is substituted and the quadratic in y is divided by 1 +
			// B²/A² to get y² + p·y + q = 0. Each root's x comes back from the line equation, so
			// the points are ordered by y.
			double p = ((2.0 * B * C + 2.0 * B * A * X) / (A * A) - 2.0 * Y) / (1 + B * B / (A * A));
			double q = (C * C / (A * A) + 2.0 * C * X / A + X * X + Y * Y - radius * radius) / (1 + B * B / (A * A));
			
			double indeterminant = p * p / 4.0 - q;

			if (indeterminant < 0.0)
			{
				return null;
			}
			else if (indeterminant == 0.0)
			{
				solution = new YPoint[1];
				double yValue = - p / (2.0);
				double xValue = (- B * yValue - C) / A;
				solution[0] = new YPoint(xValue, yValue);
			}
			else
			{
				solution = new YPoint[2];
				indeterminant = System.Math.Sqrt(indeterminant);

				double yValue = - p / (2.0) - indeterminant;
				double xValue = (- B * yValue - C) / A;
				solution[0] = new YPoint(xValue , yValue);
				yValue = -p / (2.0) + indeterminant;
				xValue = (- B * yValue - C) / A;
				solution[1] = new YPoint(xValue, yValue);
			}
			return solution;
		}
		/// <summary>
		/// Finds where the circle crosses the border of the rectangle with corner left (smallest x
		/// and y) and size dim. Hits on the top and bottom lines count if their x lies in the
		/// rectangle's span, and hits on the left and right lines if their y does, bounds
		/// inclusive. Returns null when there is no crossing.
		/// </summary>
		public virtual YPoint[] ClipToRectangle(YPoint left, YDimension dim)
		{
			YPoint[] res = null;
			ObjectArrayList solutions = new ObjectArrayList(2);
			ObjectArrayList candidates = new ObjectArrayList(4);
			//compute all possible intervalls.
			YPoint[] point;
			point = IntersectHorizontal(left.Y);
			if (point != null)
			{
				for (int i = 0; i < point.Length; i++)
					candidates.Add(point[i]);
			}
			point = IntersectHorizontal(left.Y + dim.Height);
			if (point != null)
			{
				for (int i = 0; i < point.Length; i++)
					candidates.Add(point[i]);
			}

			IToggleable pointIter = candidates.AsObjectCollection();
			while (pointIter.IsEnabled())
			{
				YPoint cand = (YPoint) pointIter.GetValue();
				if (cand.X >= left.X && cand.X <= left.X + dim.Width)
					solutions.Add(cand);
			}
			candidates = new ObjectArrayList(4); // recycle variable

			
			//compute all possible intervalls.
			point = IntersectVertical(left.X);
			if (point != null)
			{
				for (int i = 0; i < point.Length; i++)
					candidates.Add(point[i]);
			}
			point = IntersectVertical(left.X + dim.Width);
			if (point != null)
			{
				for (int i = 0; i < point.Length; i++)
					candidates.Add(point[i]);
			}

			pointIter = candidates.AsObjectCollection();
			while (pointIter.IsEnabled())
			{
				YPoint cand = (YPoint) pointIter.GetValue();
				if (cand.Y >= left.Y && cand.Y <= left.Y + dim.Height)
					solutions.Add(cand);
			}
			
			if (solutions.Count == 0)
			{
				return null;
			}
			res = new YPoint[solutions.Count];

			// change order of points so end result starts where
			// the line could intercept with the node first
			if (solutions.Count == 2)
			{
				// The two hits are compared by their direction from the origin minus the direction
				// of the rectangle center, combined through AddAngle; the smaller value comes
				// first.
				YPoint a = (YPoint) solutions[0];
				YPoint b = (YPoint) solutions[1];
				
				YVector fv = new YVector(1, 0);
				YVector ge = new YVector(left.X + dim.Width / 2.0, left.Y + dim.Height / 2.0);
				YVector e = new YVector(a.X, a.Y);
				YVector f = new YVector(b.X, b.Y);
				
				double phi1 = YVector.Angle(fv, ge);
				double phi2 = YVector.Angle(fv, e);
				double phi3 = YVector.Angle(fv, f);
				if (YVector.AddAngle(phi2, - phi1) < YVector.AddAngle(phi3, - phi1))
				{
					res[0] = a;
					res[1] = b;
				}
				else
				{
					res[0] = b;
					res[1] = a;
				}
			}
			else
			{
				// One hit, or more than two, keeps the order found: top, bottom, left, then right.
				for (int i = 0; i < solutions.Count; i++)
				{
					res[i] = (YPoint) solutions[i];
				}
			}
			return res;
		}
		
		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (!(other is Circle))
			{
				return false;
			}
			Circle seg = (Circle) other;
			return seg.radius == radius && seg.center.Equals(center);
		}

		public override int GetHashCode()
		{
			// The int cast keeps only the low 32 bits of the radius's bit pattern.
			return center.GetHashCode() ^ ((int) LangSupport.DoubleToLongBits(radius));
		}

		/// <summary>
		/// Orders by center x, then center y, then radius. target must be a Circle, since the cast
		/// throws otherwise.
		/// </summary>
		public virtual int CompareTo(System.Object target)
		{
			Circle t = (Circle) target;
			if (center.X < t.center.X)
			{
				return - 1;
			}
			else if (center.X > t.center.X)
			{
				return 1;
			}
			else if (center.Y < t.center.Y)
			{
				return - 1;
			}
			else if (center.Y > t.center.Y)
			{
				return 1;
			}
			else if (radius > t.radius)
			{
				return 1;
			}
			else if (radius < t.radius)
			{
				return - 1;
			}
			else
			{
				return 0;
			}
			
		}
	}
