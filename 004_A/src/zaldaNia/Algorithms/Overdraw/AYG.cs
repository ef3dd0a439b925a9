using zaldaNia.Base;
using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// A cost function that scales the layout vector of a node by a factor
	/// derived from a scale and the aspect ratio of the graph.
	/// </summary>
	internal sealed class AYG : AAk
	{
		/// <summary>
		/// The parameterless constructor sets this to 0.2.
		/// </summary>
		private double scaleFactor;

		internal AYG(double scale)
		{
			scaleFactor = scale;
		}

		internal AYG() : this(0.2)
		{
		}

		public AAo bb(AAI graph, AAh data, AAM layout)
		{
			AAo position = graph.h0();

			// scale by the respective scale of the graph
			double factor = this.ComputeFactor(data);

			// degenerate factors leave the layout unchanged
			if (GY.v(factor, 370, 264) || nG.V(factor, 245, 209) || factor < 0.0000001)
			{
				return layout;
			}

			position.gR(data.d().dj(), layout);

			// The values are added as deltas, so x is multiplied by the factor and y is divided by
			// it. With factor 2, x = 3 and y = 4, the deltas are +3 and -2, giving 6 and 2.
			layout.bN(layout.ex() * factor - layout.ex(), layout.ez() / factor - layout.ez(), 0);
			return layout;
		}

		public double a()
		{
			return scaleFactor;
		}

		public void a(double scale)
		{
			scaleFactor = scale;
		}

		/// <summary>
		/// Determines the scaling factor for the given graph, that is the square
		/// root of the scale divided by the ratio of the graph's extents. </summary>
		/// <param name="data"> the data of the processed graph. </param>
		/// <returns> the scaling factor. </returns>
		internal double ComputeFactor(AAh data)
		{
			double graphWidth = data.d().dg();
			double graphHeight = data.d().dh();
			// A wide graph gives a large ratio and so a small factor. A height of 0 gives an
			// infinite ratio.
			double ratio = graphWidth / graphHeight;
			return Bz.V(scaleFactor / ratio, 808, 871);
		}
	}
}
