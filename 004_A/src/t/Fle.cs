namespace t
{
	/// <summary>
	/// This class represents a geometric restriction applied to the layout result.
	/// </summary>
	public abstract class Fle
	{
		/// <summary>
		/// The only constructor is private, so the nested restriction kinds are the only subclasses
		/// and the factory methods are the only way to obtain instances.
		/// </summary>
		private Fle()
		{
		}

		/// <summary>
		/// Creates a rectangular cage outout restriction using the specified
		/// coordinates.
		/// </summary>
		/// <param name="minX">the left coordinate of the rectangular cage</param>
		/// <param name="minY">the upper coordinate of the rectangular cage</param>
		/// <param name="width">the width of the rectangular cage</param>
		/// <param name="height">the height of the rectangular cage</param>
		/// <returns>a rectangular cage output restriction with the specified parameters</returns>
		public static Fle T(double minX, double minY, double width, double height)
		{
			return new RectangularCage(minX, minY, width, height);
		}

		/// <summary>
		/// Creates a circular cage out restriction using the specified coordinates.
		/// </summary>
		/// 
		/// <param name="centerX">the x - coordinate of the center of the circle</param>
		/// <param name="centerY">the y - coordinate of the center of the circle</param>
		/// <param name="radius">the radius of the circle</param>
		/// <returns>a circular cage outout restriction with the specified parameters</returns>
		public static Fle H(double centerX, double centerY, double radius)
		{
			// The constructor takes the radius before centerY, so the arguments are reordered here
			// on purpose to match it.
			return new CircularCage(centerX, radius, centerY);
		}

		/// <summary>
		/// Creates a elliptical cage output restriction using the specified coordinates.
		/// </summary>
		/// 
		/// <param name="minX">the left coordinate of the elliptical cage</param>
		/// <param name="minY">the upper coordinate of the elliptical cage</param>
		/// <param name="width">the width of the elliptical cage</param>
		/// <param name="height">the height of the eliiptical cage</param>
		/// <returns>an elliptical cage output restriction with the specified parameters</returns>
		public static Fle o(double minX, double minY, double width, double height)
		{
			return new EllipticalCage(minX, minY, width, height);
		}

		/// <summary>
		/// Creates an aspect rato output restriction using the specified aspect ratio.
		/// </summary>
		/// 
		/// <param name="aspectRatio">
		/// the aspect ration for the output - restriction.
		/// Here, the aspect ration is given by <c>minimalWidth/minimalHeight</c>
		/// </param>
		/// <returns>
		/// an aspect ratio output restriction with the specified aspect ratio
		/// </returns>
		public static Fle W(double aspectRatio)
		{
			return new AspectRatio(aspectRatio);
		}

		/// <summary>
		/// Shared instance that applies no geometric restriction; it still resets the registered
		/// Fri through fl.
		/// </summary>
		public static readonly Fle I = new NoRestriction();

		/// <summary>
		/// Hook that installs shapes on the parameters; the default does nothing, so aspect ratio
		/// and no restriction leave the shapes untouched.
		/// </summary>
		internal virtual void AJ(FFw parameters, rt graph)
		{
			/* do nothing */
		}

		/// <summary>
		/// Second hook, paired with AJ, that installs the same shapes through different setters;
		/// the default is also a no-op.
		/// </summary>
		internal virtual void AU(FFw parameters, rt graph)
		{
			/* do nothing */
		}

		/// <summary> Applies the values of this restriction to the given parameters.
		/// </summary>
		internal abstract void fl(FFw p);

		/// <summary> Returns the <c>Fri</c> already registered with the given
		/// parameters, or creates and registers a new one.
		/// </summary>
		internal virtual Fri N(FFw p)
		{
			// Scans what is already registered so that repeated calls reuse one Fri instead of
			// adding duplicates.
			rN iterator = ((rG)p.ab()).y();
			while (iterator.V)
			{
				FFG item = (FFG)iterator.I();
				if (item is Fri)
				{
					return (Fri)item;
				}
			}
			// Reached only when no Fri is registered yet; the new one is registered before being
			// returned so the next call finds it.
			Fri gi = new Fri();
			p.a(gi);
			return gi;
		}
		private sealed class NoRestriction : Fle
		{
			override public System.String ToString()
			{
				return "OutputRestriction.NONE";
			}
			public NoRestriction()
			{
			}
			internal override void fl(FFw p)
			{
				// Clears any earlier restriction values on the shared Fri so that a previous cage
				// or ratio does not stay in effect.
				N(p).V();
			}
		}
		private sealed class RectangularCage : Fle
		{
			private FFF clusterShape;
			private readonly double minX;
			private readonly double minY;
			private readonly double width;
			private readonly double height;
			public RectangularCage(double minX, double minY, double width, double height)
			{
				this.minX = minX;
				this.minY = minY;
				this.width = width;
				this.height = height;
				// Built once from the constructor values; the cage fields are readonly, so this
				// shape stays in step with them.
				clusterShape = new FlJ(new Fa.sK(minX, minY, width, height));
			}
			internal override void fl(FFw p)
			{
				N(p).j(minX, minY, width, height);
			}
			internal override void AJ(FFw parameters, rt graph)
			{
				parameters.V(clusterShape);
				// A rectangle uses the same box shape for both slots, unlike the circle and
				// ellipse, which pass a separate round shape as the second one.
				parameters.G(clusterShape);
			}
			internal override void AU(FFw parameters, rt graph)
			{
				parameters.a(clusterShape);
				parameters.cl(clusterShape);
			}
			override public System.String ToString()
			{
				return "Rectangular Cage OutputRestriction x:" + minX + " y:" + minY + " w:" + width + " h:" + height;
			}
		}
		private sealed class CircularCage : Fle
		{
			private FFF clusterShape;
			private FFF leafShape;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;
			public CircularCage(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The box around the circle: for center (10, 20) and radius 5 it spans x 5..15 and
				// y 15..25.
				clusterShape = new FlJ(new Fa.sK(centerX - radius, centerY - radius, radius * 2, radius * 2));
				// Both radii are equal, so this shape is a circle with the given center.
				leafShape = new Flh(centerX, centerY, radius, radius);
			}
			internal override void fl(FFw p)
			{
				N(p).F(centerX, centerY, radius);
			}
			internal override void AJ(FFw parameters, rt graph)
			{
				parameters.V(clusterShape);
				parameters.G(leafShape);
			}
			internal override void AU(FFw parameters, rt graph)
			{
				parameters.a(clusterShape);
				parameters.cl(leafShape);
			}
			override public System.String ToString()
			{
				return "Circular Cage OutputRestriction center x:" + centerX + " center y:" + centerY + " radius:" + radius;
			}
		}
		private sealed class EllipticalCage : Fle
		{
			private FFF clusterShape;
			private FFF leafShape;
			private readonly double minX;
			private readonly double minY;
			private readonly double width;
			private readonly double height;
			public EllipticalCage(double minX, double minY, double width, double height)
			{
				this.minX = minX;
				this.minY = minY;
				this.width = width;
				this.height = height;
				clusterShape = new FlJ(new Fa.sK(minX, minY, width, height));
				// Center and half-axes come from the box: minX 0, width 8 give center x 4 and
				// half-axis 4.
				leafShape = new Flh(minX + width * 0.5, minY + height * 0.5, width * 0.5, height * 0.5);
			}
			internal override void fl(FFw p)
			{
				N(p).k(minX, minY, width, height);
			}
			internal override void AJ(FFw parameters, rt graph)
			{
				parameters.V(clusterShape);
				parameters.G(leafShape);
			}
			internal override void AU(FFw parameters, rt graph)
			{
				parameters.a(clusterShape);
				parameters.cl(leafShape);
			}
			override public System.String ToString()
			{
				return "Elliptical Cage OutputRestriction x:" + minX + " y:" + minY + " width:" + width + " height:" + height;
			}
		}
		private sealed class AspectRatio : Fle
		{
			private readonly double ratio;
			public AspectRatio(double aspectRatio)
			{
				ratio = aspectRatio;
			}
			internal override void fl(FFw p)
			{
				N(p).a(ratio);
			}
			override public System.String ToString()
			{
				return "Aspect Ratio OutputRestriction " + ratio;
			}
		}
	}
}
