using System;
using Algorithms = zaldaNia.Algorithms;
using Geometry = zaldaNia.Algorithms.Geometry;
using Layout = zaldaNia.Layout;

/// <summary>
/// Creates the border lines of oriented rectangles. Rotated rectangles get lines that follow their sloped sides.
/// </summary>
internal class BorderLines 
{
	// just a tolerance value
	private const double EPS = 0.001;

	private BorderLines()
	{
	}

	/// <summary>
	/// Returns the upper border line of the oriented rectangle.
	/// </summary>
	/// <param name="rectangle">The box to calculate the border line for.</param>
	/// <returns>A line denoting the uppermost part of the box.</returns>
	internal static Geometry.BorderLine CreateTopBorder(Geometry.YOrientedRectangle rectangle)
	{
		// Axis-parallel or zero-sized boxes take the plain bounding box; the corner search below
		// needs four distinct extreme corners.
		if (IsBoundingBox(rectangle))
		{
			Geometry.YRectangle box = rectangle.BoundingBox;
			return new Geometry.BorderLine(box.X, box.X + box.Width, box.Y);
		}

		ExtremePoints corners = new ExtremePoints(rectangle);
		Geometry.YPoint leftmost = corners.MinXPoint;
		Geometry.YPoint rightmost = corners.MaxXPoint;
		Geometry.YPoint uppermost = corners.MinYPoint;

		// The flat base is the lower of the two side corners, and the two sloped pieces then lift
		// it up to the top corner.
		Geometry.BorderLine line = new Geometry.BorderLine(leftmost.X, rightmost.X, System.Math.Max(leftmost.Y, rightmost.Y));
		// The two SetSloped calls run from the left corner to the top corner and from the top
		// corner to the right corner, so the whole upper outline is covered.
		line.SetSloped(leftmost.X, uppermost.X, leftmost.Y, CalculateSlope(leftmost, uppermost));
		line.SetSloped(uppermost.X, rightmost.X, uppermost.Y, CalculateSlope(uppermost, rightmost));
		return line;
	}

	/// <summary>
	/// Returns the left border line of the oriented rectangle.
	/// </summary>
	/// <param name="rectangle">The box to calculate the border line for.</param>
	/// <returns>A line denoting the leftmost part of the box.</returns>
	internal static Geometry.BorderLine CreateLeftBorder(Geometry.YOrientedRectangle rectangle)
	{
		if (IsBoundingBox(rectangle))
		{
			Geometry.YRectangle box = rectangle.BoundingBox;
			return new Geometry.BorderLine(box.Y, box.Y + box.Height, box.X);
		}

		ExtremePoints corners = new ExtremePoints(rectangle);
		Geometry.YPoint leftmost = corners.MinXPoint;
		Geometry.YPoint lowermost = corners.MaxYPoint;
		Geometry.YPoint uppermost = corners.MinYPoint;

		// Left and right lines run along y, so the arguments are y-ranges with x-values. The slope
		// is inverted to dx/dy to match.
		Geometry.BorderLine line = new Geometry.BorderLine(uppermost.Y, lowermost.Y, System.Math.Max(uppermost.X, lowermost.X));
		// The inner call gives dy/dx, the outer turns it into dx/dy. For example, a slope of 2
		// becomes 0.5.
		line.SetSloped(uppermost.Y, leftmost.Y, uppermost.X, CalculateSlope(CalculateSlope(uppermost, leftmost)));
		line.SetSloped(leftmost.Y, lowermost.Y, leftmost.X, CalculateSlope(CalculateSlope(leftmost, lowermost)));
		return line;
	}

	/// <summary>
	/// Returns the right border line of the oriented rectangle.
	/// </summary>
	/// <param name="rectangle">The box to calculate the border line for.</param>
	/// <returns>A line denoting the rightmost part of the box.</returns>
	internal static Geometry.BorderLine CreateRightBorder(Geometry.YOrientedRectangle rectangle)
	{
		if (IsBoundingBox(rectangle))
		{
			Geometry.YRectangle box = rectangle.BoundingBox;
			return new Geometry.BorderLine(box.Y, box.Y + box.Height, box.X + box.Width);
		}

		ExtremePoints corners = new ExtremePoints(rectangle);
		Geometry.YPoint rightmost = corners.MaxXPoint;
		Geometry.YPoint lowermost = corners.MaxYPoint;
		Geometry.YPoint uppermost = corners.MinYPoint;

		// The right border takes the smaller x of the top and bottom corners as its base value.
		// The left border takes the larger one.
		Geometry.BorderLine line = new Geometry.BorderLine(uppermost.Y, lowermost.Y, System.Math.Min(uppermost.X, lowermost.X));
		line.SetSloped(uppermost.Y, rightmost.Y, uppermost.X, CalculateSlope(CalculateSlope(uppermost, rightmost)));
		line.SetSloped(rightmost.Y, lowermost.Y, rightmost.X, CalculateSlope(CalculateSlope(rightmost, lowermost)));

		return line;
	}

	/// <summary>
	/// Inverts a slope while keeping the two sentinels: 0 and double.MaxValue stand for horizontal
	/// and vertical and swap with each other.
	/// </summary>
	private static double CalculateSlope(double slope)
	{
		if (slope == 0) return double.MaxValue;
		if (slope == double.MaxValue) return 0;
		return 1 / slope;
	}


	/// <summary>
	/// Returns the lower border line of the oriented rectangle.
	/// </summary>
	/// <param name="rectangle">The box to calculate the border line for.</param>
	/// <returns>A line denoting the lowermost part of the box.</returns>
	internal static Geometry.BorderLine CreateBottomBorder(Geometry.YOrientedRectangle rectangle)
	{
		if (IsBoundingBox(rectangle))
		{
			Geometry.YRectangle box = rectangle.BoundingBox;
			return new Geometry.BorderLine(box.X, box.X + box.Width, box.Y + box.Height);
		}

		ExtremePoints corners = new ExtremePoints(rectangle);
		Geometry.YPoint leftmost = corners.MinXPoint;
		Geometry.YPoint rightmost = corners.MaxXPoint;
		Geometry.YPoint lowermost = corners.MaxYPoint;

		// The bottom line mirrors the top one: its base is the higher of the side corners, and it
		// dips to the lowest corner.
		Geometry.BorderLine line = new Geometry.BorderLine(leftmost.X, rightmost.X, System.Math.Min(leftmost.Y, rightmost.Y));
		line.SetSloped(leftmost.X, lowermost.X, leftmost.Y, CalculateSlope(leftmost, lowermost));
		line.SetSloped(lowermost.X, rightmost.X, lowermost.Y, CalculateSlope(lowermost, rightmost));
		return line;
	}

	private static bool IsBoundingBox(Geometry.YOrientedRectangle rectangle)
	{
		if (IsAxisParallel(rectangle)) return true;
		// A zero width or height collapses the box to a segment, so its bounding box serves as the
		// border.
		return (rectangle.Height == 0.0 || rectangle.Width == 0.0);
	}

	private static double CalculateSlope(Geometry.YPoint srcPoint, Geometry.YPoint tgtPoint)
	{
		// Equal y is tested first, so points that nearly coincide count as horizontal and never as
		// vertical.
		if (EpsilonEquals(srcPoint.Y, tgtPoint.Y)) return 0;
		// double.MaxValue marks a vertical step and avoids a division by a near-zero dx.
		if (EpsilonEquals(srcPoint.X, tgtPoint.X)) return double.MaxValue;

		return (tgtPoint.Y - srcPoint.Y) / (tgtPoint.X - srcPoint.X);
	}

	private static bool EpsilonEquals(double a, double b)
	{
		return System.Math.Abs(a - b) < EPS;
	}

	/// <summary>
	/// Only an up vector within EPS of (0, ±1) or (±1, 0) counts as axis-parallel.
	/// </summary>
	private static bool IsAxisParallel(Geometry.YOrientedRectangle rectangle)
	{
		double upx = rectangle.UpX;
		double upy = rectangle.UpY;
		if (EpsilonEquals(upx, 0))
		{
			if (EpsilonEquals(upy, 1) || EpsilonEquals(upy, -1))
			{
				return true;
			}
		}
		return EpsilonEquals(upy, 0) && (EpsilonEquals(upx, 1) || EpsilonEquals(upx, -1));
	}

	private class ExtremePoints
	{
		private Geometry.YPoint minY;
		private Geometry.YPoint maxY;
		private Geometry.YPoint minX;
		private Geometry.YPoint maxX;

		internal ExtremePoints(Geometry.YOrientedRectangle rect) 
		{
			Geometry.YPoint[] corners = Geometry.YOrientedRectangle.CalcPoints(rect);

			minY = corners[0];
			maxY = corners[0];
			minX = corners[0];
			maxX = corners[0];

			for (int i = 1; i < corners.Length; i++) 
			{
				Geometry.YPoint point = corners[i];
				// The else-if chains only run for corners 1 to 3 and are seeded with corner 0. A
				// corner that ties an extreme keeps the earlier one.
				if (point.Y > maxY.Y) 
				{
					maxY = point;
				}
				else if (point.Y < minY.Y) 
				{
					minY = point;
				}
				if (point.X < minX.X) 
				{
					minX = point;
				}
				else if (point.X > maxX.X) 
				{
					maxX = point;
				}
			}
		}

		public virtual Geometry.YPoint MinYPoint
		{
			get { return minY; }
		}

		public virtual Geometry.YPoint MaxYPoint
		{
			get { return maxY; }
		}

		public virtual Geometry.YPoint MinXPoint
		{
			get { return minX; }
		}

		public virtual Geometry.YPoint MaxXPoint
		{
			get { return maxX; }
		}
	}

}
