/*
 * Rescales layout bounds toward a target aspect ratio that defaults to 0.2. A factor is derived
 * from the target and the context's width-to-height ratio; it grows one value of the bounds and
 * shrinks the other.
 */
namespace O
{
	internal sealed class AspectRatioScaler : oy
	{
		private double aspectRatio;

		internal AspectRatioScaler(double aspectRatio)
		{
			this.aspectRatio = aspectRatio;
		}

		internal AspectRatioScaler()
			: this(0.2)
		{
		}

		public AxA W(hM layouter, oc context, AxD bounds)
		{
			AxA helper = layouter.gp();
			double factor = GetScaleFactor(context);
			// Infinite factors and factors below 1e-07 return the bounds untouched, before
			// helper.hR runs.
			if (AAs.N(factor, 763, 'ˎ') || double.IsInfinity(factor) || factor < 1e-07)
			{
				return bounds;
			}
			helper.hR(context.d().io(), bounds);
			// With gh() 100, gi() 50 and factor 2, the values passed are 100 and -25, the
			// differences to 200 and 25.
			bounds.Ty(bounds.gh() * factor - bounds.gh(), bounds.gi() / factor - bounds.gi(), 0d);
			return bounds;
		}

		public double AspectRatio
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				aspectRatio = value;
			}
		}

		internal double GetScaleFactor(oc context)
		{
			double width = context.d().il();
			double height = context.d().im();
			double ratio = width / height;
			return Ru.c(aspectRatio / ratio, 580, 517);
		}
	}
}
