namespace t
{
	/// <summary>
	/// This <see cref="FFG">FFG</see> implementation scales the given point by a factor
	/// derived from the item's aspect ratio.
	/// </summary>
	internal sealed class FrK : FFG
	{
		private double scale;

		/// <summary>
		/// Creates an instance with the given scale value.
		/// </summary>
		internal FrK(double a)
        {
            scale = a;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal FrK() : this(0.2)
        {
        }

		/// <summary>
		/// Scales the given point by the factor computed for the given item.
		/// </summary>
		/// <param name="edge">The item whose factor is used.</param>
		/// <param name="previous">The point that is transformed.</param>
		/// <returns>the transformed point.</returns>
		public FFB yy(FFs layoutGraph, FFr edge, FFV previous)
		{
			FFB sourceLoc = layoutGraph.h0();
			// A factor that fails either YV.D check, or is below 1E-07, leaves the point
			// unchanged; this also keeps the division on the y coordinate away from zero.
			double factor = a(edge);
			if (YV.D(factor, 47, 'b') || YV.D(factor, 858, '\u0314') || factor < 1E-07)
			{
				return previous;
			}
            sourceLoc.AP(edge.d().dj(), previous);
            // The arguments are the amounts that turn x into x·factor and y into y/factor.
            // Example: with factor 2, (3, 4) becomes (6, 2).
            previous.yr(previous.ex() * factor - previous.ex(), previous.ez() / factor - previous.ez(), 0.0);
            return previous;
        }

        /// <summary>
        /// Gets or sets the scale value.
        /// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return scale;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			scale = value;
		}

		/// <summary>
		/// Calculates the factor from the scale value and the aspect ratio of the item.
		/// </summary>
		internal double a(FFr edge)
		{
            double width = edge.d().dg();
            double height = edge.d().dh();
            // Zero height gives an infinite aspect ratio, which makes scale / aspectRatio zero.
            double aspectRatio = width / height;
            return Ft.b(scale / aspectRatio, 602, 588);
		}
	}
}
