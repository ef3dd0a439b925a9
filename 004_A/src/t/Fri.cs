using System;
namespace t
{
	/// <summary>
	/// Implements a geometric curving model based on <see cref="FFG">FFG</see>
	/// implementations which can be set directly.
	/// </summary>
	internal sealed class Fri : FFG
	{
		private FFG model;
		private FrK factorModel;
		private FrO rectangleModel;
		private Fre ellipseModel;
		private FFY circleModel;
		public Fri()
		{
			factorModel = new FrK(1.0);
			rectangleModel = new FrO(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipseModel = new Fre();
			circleModel = new FFY();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			factorModel.a(value);
			FFN curving = new FFN(factorModel, FFN.bui, 0.0, 1000.0);
			curving.b(0.1);
			model = curving;
		}
		
		/// <summary>
		/// Sets a rectangular geometric model for curvature.
		/// </summary>
		/// <param name="x">x coordinate of extent rectangle.</param>
		/// <param name="y">y coordinate of extent rectangle.</param>
		/// <param name="width">Width > 0.</param>
		/// <param name="height">Height > 0.</param>
		public void j(double x, double y, double width, double height)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			// The rectangle is grown by the margin on every side. FrO subtracts 2·margin again, so
			// its inner area matches exactly the extent passed in here.
			double margin = Vh.b(10.0, MV.g(50.0, MV.g(width, height, 449, 497) / 3.0, 31, 47), 801, 858);
			rectangleModel.H(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
			rectangleModel.e(margin);
			FFN curving = new FFN(rectangleModel, FFN.I, 0.0, 1.0);
			curving.b(1.0);
			model = curving;
		}
		
		/// <summary>
		/// Sets a circular geometric model for curvature.
		/// </summary>
		/// <param name="centerX">x coordinate of circle center.</param>
		/// <param name="centerY">y coordinate of circle center.</param>
		/// <param name="radius">Radius > 0.</param>
		public void F(double centerX, double centerY, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			// The circle gets radius + margin, so the margin band lies outside the given radius.
			double margin = Vh.b(10.0, MV.g(50.0, radius / 3.0, 636, 588), 119, 12);
			circleModel.a(new FFi(centerX, centerY, 0.0));
			circleModel.a(radius + margin);
			circleModel.b(margin);
			FFN curving = new FFN(circleModel, FFN.I, 0.0, 1.0);
			curving.b(1.0);
			model = curving;
		}
		
		/// <summary>
		/// Switch off geometric curvature.
		/// </summary>
		public void V()
		{
			// With no model set, yy returns the passed point unchanged.
			model = null;
		}
		
		/// <summary>
		/// Returns the result of the current geometric curving model, if any.
		/// </summary>
		/// <param name="layoutGraph">provides the <see cref="FFs">FFs</see> of the layout graph.</param>
		/// <param name="edge">specifies for which <see cref="FFr">FFr</see> the geometric curving factors are required.</param>
		/// <param name="point">holds the default point <see cref="FFV">FFV</see> after return.</param>
		/// <returns>the result of the model, or the passed point if no model is set.</returns>
		public FFB yy(FFs layoutGraph, FFr edge, FFV point)
		{
			if (model != null)
			{
				return model.yy(layoutGraph, edge, point);
			}
			return point;
		}
		
		/// <summary>
		/// Sets an elliptic geometric model for curvature.
		/// </summary>
		/// <param name="x1">x coordinate of extent rectangle.</param>
		/// <param name="y1">y coordinate of extent rectangle.</param>
		/// <param name="width">Width > 0.</param>
		/// <param name="height">Height > 0.</param>
		public void k(double x1, double y1, double width, double height)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// The radii are half the extent plus the margin, and Fre subtracts the margin, so the
			// band starts at the given extent.
			double margin = Vh.b(10.0, MV.g(50.0, MV.g(width / 3.0, height / 3.0, 255, 207), 238, 222), 860, 807);
			ellipseModel.b(margin);
			ellipseModel.a(new FFi(x1 + width * 0.5, y1 + height * 0.5, 0.0));
			ellipseModel.c(width * 0.5 + margin);
			ellipseModel.a(height * 0.5 + margin);
			FFN curving = new FFN(ellipseModel, FFN.I, 0.0, 1.0);
			curving.b(1.0);
			model = curving;
		}
	}
}
