using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// A wrapper cost function that enables one of several shapes, currently
	/// AYG, AYB, AAn or AYR, or none. </summary>
	internal sealed class AYs : AAk
	{
		/// <summary>
		/// Delegate for the currently active cost function </summary>
		private AAk current;
		/// <summary>
		/// Shape that scales by the aspect ratio of the graph </summary>
		private AYG scaleShape;
		/// <summary>
		/// Shape of a rounded rectangle </summary>
		private AYB rectangleShape;
		/// <summary>
		/// Shape of an elliptical ring </summary>
		private AYR ringShape;
		/// <summary>
		/// the exclusion zone </summary>
		private AAn exclusionZone;

		public AYs()
		{
			// Only one shape is active at a time. Each configuring method below replaces current,
			// and j() clears it.
			scaleShape = new AYG(1);
			rectangleShape = new AYB(0, 0, 500, 500, 50);
			ringShape = new AYR();
			exclusionZone = new AAn();
		}

		/// <summary>
		/// Configures this cost function to use a AYG shape with the given scale factor. </summary>
		/// <param name="scale"> the scale factor to use with a AYG shape. </param>
		public void a(double scale)
		{
			scaleShape.a(scale);

			AAW ege;

			// The scale shape is wrapped with a different mode, range and weight than the other
			// three shapes.
			ege = new AAW(scaleShape, AAW.E, 0, 1000);

			ege.b(0.1);

			current = ege;
		}

		/// <summary>
		/// Configures this cost function to use a AYB shape with the given bounds. </summary>
		/// <param name="x"> upper left x-coordinate of the rounded rectangle. </param>
		/// <param name="y"> upper left y-coordinate of the rounded rectangle. </param>
		/// <param name="width"> the width of the rounded rectangle. Must be larger than 0! </param>
		/// <param name="height"> the height of the rounded rectangle. Must be larger than 0! </param>
		public void G(double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}

			if (height <= 0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}

			// The rectangle is enlarged by the arc radius on each side, so its straight sides run
			// along the requested bounds.
			double arcRadius = AYj.o(10, Ajd.U(50, Ajd.U(width, height, '˱', 'ʷ') / 3, 'ŕ', 'ē'), 1023, 945);

			rectangleShape.W(x - arcRadius, y - arcRadius, width + 2 * arcRadius, height + 2 * arcRadius);
			rectangleShape.e(arcRadius);

			AAW ege;

			ege = new AAW(rectangleShape, AAW.y, 0, 1);

			ege.b(1);

			current = ege;
		}

		/// <summary>
		/// Configures this cost function to use the exclusion zone around the given center. </summary>
		/// <param name="x"> center x-coordinate of the zone. </param>
		/// <param name="y"> center y-coordinate of the zone. </param>
		/// <param name="outerRad"> the outer radius. Must be larger than 0! </param>
		public void s(double x, double y, double outerRad)
		{
			if (outerRad <= 0)
			{
				throw new System.ArgumentException("Radius must be > 0");
			}

			// The zone's second radius grows by k beyond outerRad, and k is also used as its band.
			double k = AYj.o(10, Ajd.U(50, outerRad / 3, 'ʉ', 'ˏ'), 158, 208);

			exclusionZone.a(new AAs(x, y, 0));
			exclusionZone.a(outerRad + k);
			exclusionZone.b(k);

			AAW ege;

			ege = new AAW(exclusionZone, AAW.y, 0, 1);

			ege.b(1);

			current = ege;
		}

		/// <summary>
		/// Disables the currently active shape. </summary>
		public void j()
		{
			current = null;
		}

		/// <summary>
		/// With no active shape, the layout is returned unchanged.
		/// </summary>
		public AAo bb(AAI graph, AAh data, AAM layout)
		{
			// if there's no delegate, leave node alone
			if (current != null)
			{
				return current.bb(graph, data, layout);
			}

			return layout;
		}

		/// <summary>
		/// Configures this cost function to use a AYR shape inscribed in the given bounds. </summary>
		public void B(double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}

			if (height <= 0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}

			// The thickness is derived from a third of the smaller side.
			double thickness = AYj.o(10, Ajd.U(50, Ajd.U(width / 3, height / 3, '͵', '̳'), 'ϐ', 'Ζ'), 764, 690);

			ringShape.b(thickness);
			ringShape.a(new AAs(x + width * 0.5, y + height * 0.5, 0));
			// The radii grow by the thickness, so the ring's band lies outside the given
			// bounds.
			ringShape.c(width * 0.5 + thickness);
			ringShape.a(height * 0.5 + thickness);

			AAW ege;

			ege = new AAW(ringShape, AAW.y, 0, 1);

			ege.b(1);

			current = ege;
		}
	}


}
