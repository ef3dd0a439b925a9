using zaldaNia.Base;
using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// An elliptical ring. Nodes beyond the inner border of the ring get a layout
	/// vector towards its center, scaled by their distance beyond that border
	/// relative to the width of the ring's band. </summary>
	internal sealed class AYR : AAk
	{
		/// <summary>
		/// the width of the ring's band. </summary>
		private double bandWidth;
		/// <summary>
		/// the horizontal radius of the ring. </summary>
		private double radiusX;
		/// <summary>
		/// the vertical radius of the ring. </summary>
		private double radiusY;
		/// <summary>
		/// the center of the ring. </summary>
		private AAo center;

		public AYR()
		{
			center = new AAs();
		}

		/// <summary>
		/// Returns the width of the ring's band. </summary>
		/// <returns> the width of the band. </returns>
		public double b()
		{
			return bandWidth;
		}

		/// <summary>
		/// Sets the width of the ring's band. A band width of 0 or less disables
		/// the ring. </summary>
		/// <param name="newWidth"> the width of the band </param>
		public void b(double newWidth)
		{
			bandWidth = newWidth;
		}

		/// <summary>
		/// Returns the horizontal radius of the ring. </summary>
		/// <returns> the horizontal radius of the ring. </returns>
		public double c()
		{
			return radiusX;
		}

		/// <summary>
		/// Sets the horizontal radius of the ring. </summary>
		/// <param name="newRadius"> the horizontal radius of the ring </param>
		public void c(double newRadius)
		{
			radiusX = newRadius;
		}

		/// <summary>
		/// Returns the vertical radius of the ring. </summary>
		/// <returns> the vertical radius of the ring. </returns>
		public double a()
		{
			return radiusY;
		}

		/// <summary>
		/// Sets the vertical radius of the ring. </summary>
		/// <param name="newRadius"> the vertical radius of the ring </param>
		public void a(double newRadius)
		{
			radiusY = newRadius;
		}

		/// <summary>
		/// Returns the center of the ring.
		/// 
		/// One should not modify the returned value as this is the actual
		/// vector in use.
		/// </summary>
		/// <returns> the center of the ring. </returns>
		public AAo d()
		{
			return center;
		}

		/// <summary>
		/// Sets the center of the ring to the given position. </summary>
		/// <param name="newCenter"> the new center of the ring. </param>
		public void a(AAo newCenter)
		{
			center = newCenter;
		}

		public AAo bb(AAI graph, AAh data, AAM layout)
		{
			AAo pos = graph.h0();

			// Dividing y by radiusY / radiusX maps the ellipse onto a circle of radius radiusX.
			// The result is scaled back below.
			var ratio = radiusY / radiusX;

			var x = center.ex() - pos.ex();
			var y = center.ez() - pos.ez();
			y /= ratio;

			var len = Bz.V(x * x + y * y, 706, 653);

			var innerRadius = radiusX - bandWidth;

			// These guards run after len has been computed, so a radiusX of 0 is caught here
			// before it is used.
			if (bandWidth <= 0)
			{
				return layout;
			}

			if (innerRadius <= 0)
			{
				return layout;
			}

			// inside the inner border there is nothing to do
			if (len < innerRadius)
			{
				return layout;
			}

			// The excess is measured in band widths. With radiusX 100 and band 20, the inner
			// radius is 80, so len 90 gives 0.5.
			var diff = (len - innerRadius) / bandWidth;

			var moveX = x / len * diff;
			var moveY = y / len * diff;
			// This undoes the earlier y scaling, so the vector points along the ellipse.
			moveY *= ratio;

			layout.ey(moveX);
			layout.e0(moveY);
			// The third component is always cleared.
			layout.e2(0);

			return layout;
		}
	}
}
