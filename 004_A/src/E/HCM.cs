/*
 * Holds an axis-aligned box derived from a rectangle and a matrix. The constructor passes the
 * rectangle's size (P, V) and its corner (G, j) through Wo with the matrix. It then folds any
 * negative width or height back into the position, so that x and y always mark the low edge and
 * both extents are non-negative. The accessors and D read only those four cached numbers. D
 * selects an edge by direction vector.
 */
using System;

namespace E
{
	internal sealed class HCM
	{
		private HCy.pKm matrix;

		private oX rectangle;

		private double width;

		private double height;

		private double x;

		private double y;

		internal HCM(HCy.pKm matrix, oX rectangle)
		{
			this.matrix = matrix;
			this.rectangle = rectangle;
			HCy.pKz size = HCy.pKz.G(rectangle.P, rectangle.V);
			HCy.pKz transformedSize = size.Wo(matrix);
			width = transformedSize.Q(0);
			height = transformedSize.Q(1);
			HCy.pKz location = HCy.pKz.G(rectangle.G, rectangle.j);
			HCy.pKz transformedLocation = location.Wo(matrix);
			x = transformedLocation.Q(0);
			y = transformedLocation.Q(1);
			// A negative extent means the box runs the other way, so the low edge moves. For
			// example, x = 10 and width = -4 become x = 6 and width = 4.
			if (width < 0.0)
			{
				x += width;
				width = 0.0 - width;
			}
			if (height < 0.0)
			{
				y += height;
				height = 0.0 - height;
			}
		}

		internal HCy.pKm L()
		{
			return matrix;
		}

		internal oX G()
		{
			return rectangle;
		}

		/// <summary>
		/// Only four directions are accepted. i gives y, X gives y + height, H gives x, and j gives
		/// x + width. Any other vector throws, so callers must pass one of these four values.
		/// </summary>
		public double D(HCy.pKz direction)
		{
			if (direction == HCy.pKz.i)
			{
				return a();
			}
			if (direction == HCy.pKz.X)
			{
				return a() + g();
			}
			if (direction == HCy.pKz.H)
			{
				return c();
			}
			if (direction == HCy.pKz.j)
			{
				return c() + k();
			}
			throw new ArgumentException($"Invalid direction {direction}");
		}

		public double g()
		{
			return height;
		}

		public double k()
		{
			return width;
		}

		public double c()
		{
			return x;
		}

		public double a()
		{
			return y;
		}

		public double i()
		{
			return x;
		}

		public double f()
		{
			return y;
		}

		public double j()
		{
			return x + width;
		}

		public double d()
		{
			return y + height;
		}

		public double e()
		{
			return x + width / 2.0;
		}
	}
}
