/*
 * Holds a rectangle mapped through a matrix. Its size and corner are transformed by the matrix as
 * separate vectors, then normalised so that width and height are not negative. The accessors
 * return edges and the horizontal centre of the mapped rectangle, and w picks one edge by matching
 * a direction against four bVs constants.
 */
using System;
using Yth;
namespace T
{
	internal sealed class Ytm
	{
		private bVY matrix;
		private pG rectangle;
		private double width;
		private double height;
		private double x;
		private double y;
		
		internal Ytm(bVY matrix, pG rectangle)
		{
			this.matrix = matrix;
			this.rectangle = rectangle;
			bVs size = bVs.r(rectangle.T, rectangle.l);
			bVs transformedSize = size.IT(matrix);
			this.width = transformedSize.k(0);
			this.height = transformedSize.k(1);
			bVs position = bVs.r(rectangle.h, rectangle.y);
			bVs transformedPosition = position.IT(matrix);
			this.x = transformedPosition.k(0);
			this.y = transformedPosition.k(1);
			// A negative extent is turned positive by moving the origin by that extent, so the
			// same span is kept; e.g. x=100, width=-30 becomes x=70, width=30.
			if (this.width < 0)
			{
				this.x += this.width;
				this.width = -this.width;
			}
			if (this.height < 0)
			{
				this.y += this.height;
				this.height = -this.height;
			}
		}
		
		internal bVY X()
		{
			return this.matrix;
		}
		
		internal pG M()
		{
			return this.rectangle;
		}
		
		public double w(bVs direction)
		{
			// bVs.A and bVs.B give edges from y, bVs.x and bVs.cou edges from x; any other
			// direction throws.
			if (OJ.Q<object, object>(direction, bVs.A, 26, 34))
			{
				return this.a();
			}
			if (OJ.Q<object, object>(direction, bVs.B, 169, 145))
			{
				return this.a() + this.g();
			}
			if (OJ.Q<object, object>(direction, bVs.x, 739, 731))
			{
				return this.c();
			}
			if (OJ.Q<object, object>(direction, bVs.cou, 373, 333))
			{
				return this.c() + this.k();
			}
			throw new ArgumentException("Invalid direction " + direction);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double g()
		{
			return this.height;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double k()
		{
			return this.width;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return this.x;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return this.y;
		}
		
		/// <summary>
		/// i and f return the same values as c and a.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double i()
		{
			return this.x;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return this.y;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double j()
		{
			return this.x + this.width;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return this.y + this.height;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			// Horizontal midpoint: x plus half the width.
			return this.x + this.width / 2;
		}
	}
}
