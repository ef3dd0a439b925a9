namespace t
{
	/// <summary>
	/// This <see cref="FFG">FFG</see> applies an elliptic geometry around a center point to the given points.
	/// </summary>
	internal sealed class Fre : FFG
	{
		private double margin;
		private double radiusX;
		private double radiusY;
		private FFB center;
		public Fre()
		{
			center = new FFi();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return margin;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			margin = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return radiusX;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			radiusX = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return radiusY;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			radiusY = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public FFB d()
		{
			return center;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(FFB value)
		{
			center = value;
		}
		
		/// <summary>
		/// Computes the offset of the given location relative to the inner ellipse.
		/// </summary>
		/// <param name="previous">The point that receives the offset.</param>
		/// <returns>the passed point.</returns>
		public FFB yy(FFs layoutGraph, FFr edge, FFV previous)
		{
			FFB sourceLoc = layoutGraph.h0();
			// y is divided by radiusY / radiusX, so the ellipse is treated as a circle of radius
			// radiusX; the result is scaled back afterwards.
			double num = radiusY / radiusX;
			double num2 = center.ex() - sourceLoc.ex();
			double num3 = center.ez() - sourceLoc.ez();
			num3 /= num;
			double num4 = Ft.b(num2 * num2 + num3 * num3, 57, 47);
			double num5 = radiusX - margin;
			// A non-positive margin, a margin at least as large as radiusX, or a location inside
			// the inner circle leaves the point unchanged.
			if (margin <= 0.0 || num5 <= 0.0 || num4 < num5)
			{
				return previous;
			}
			// 0 at the inner radius and 1 one margin further out. Example: radiusX 100, margin 20
			// and distance 90 give (90 − 80) / 20 = 0.5.
			double num6 = (num4 - num5) / margin;
			double num7 = num2 / num4 * num6;
			double num8 = num3 / num4 * num6;
			num8 *= num;
			previous.ey(num7);
			previous.e0(num8);
			previous.e2(0.0);
			return previous;
		}
	}
}
