/*
 * Holds a box mapped through a transform, with its size and corner each transformed and then
 * normalised so that width and height are never negative. E picks the coordinate of one side for
 * one of four AES values and throws for any other.
 */
using System;
namespace l
{
	sealed class neQ
	{
		internal neQ(neM.AEX b, pj h)
		{
			transform = b;
			bounds = h;
			neM.AES size = neM.AES.E(h.d, h.A);
			neM.AES transformedSize = size.gK(b);
			width = transformedSize.P(0);
			height = transformedSize.P(1);
			neM.AES position = neM.AES.E(h.E, h.w);
			neM.AES transformedPosition = position.gK(b);
			x = transformedPosition.P(0);
			y = transformedPosition.P(1);
			// A flipping transform can make the size negative. For example, x 100 and width -30
			// become x 70 and width 30, so x is always the smaller edge.
			if (width < 0d)
			{
				x += width;
				width = -width;
			}
			if (height < 0d)
			{
				y += height;
				height = -height;
			}
		}
		internal neM.AEX m()
		{
			return transform;
		}
		internal pj q()
		{
			return bounds;
		}
		/// <summary>
		/// AES.A gives the top y, cjf the bottom y, q the left x and N the right x.
		/// </summary>
		public double E(neM.AES b)
		{
			if (object.Equals(b, neM.AES.A))
			{
				return a();
			}
			if (object.Equals(b, neM.AES.cjf))
			{
				return a() + g();
			}
			if (object.Equals(b, neM.AES.q))
			{
				return c();
			}
			if (object.Equals(b, neM.AES.N))
			{
				return c() + k();
			}
			throw new ArgumentException("Invalid direction " + b);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double g()
		{
			return height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double k()
		{
			return width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return x;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double i()
		{
			return x;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double j()
		{
			return x + width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return y + height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return x + width / 2d;
		}

		private readonly neM.AEX transform;
		private readonly pj bounds;
		private readonly double width;
		private readonly double height;
		private readonly double x;
		private readonly double y;
	}
}
