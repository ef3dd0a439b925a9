namespace W {
	/// <summary>
	/// Restriction of the area that is used for the output.
	/// </summary>
	public abstract class KeQ {
		internal abstract void @in(KiY layouter);
		internal virtual void YO(KiY layouter, sv graph) {
		}
		internal virtual void YQ(KiY layouter, sv graph) {
		}
		/// <summary>
		/// Gets the <see cref="KHo"/> instance registered at the given layouter or creates and registers a new one.
		/// </summary>
		/// <param name="layouter">the layouter to search</param>
		/// <returns>the found or newly registered instance</returns>
		internal virtual KHo F(KiY layouter) {
			// Only the first registered KHo is reused, so repeated calls configure one shared
			// instance instead of stacking several.
			sB cursor = ((sr) layouter.ab()).H();
			while (cursor.g) {
				Kir item = (Kir) cursor.Y();
				if (item is KHo) {
					return (KHo) item;
				}
			}
			// When none is registered, the new instance is added to the layouter so that later
			// calls find it.
			KHo created = new KHo();
			layouter.a((Kir) created);
			return created;
		}
		/// <summary>
		/// The private constructor keeps subclasses nested, so the only instances are the ones
		/// built by the factories and B.
		/// </summary>
		private KeQ() {
		}

		/// <summary>
		/// Defines the covered area by a rectangle.
		/// </summary>
		/// <param name="x">left border</param>
		/// <param name="y">top border</param>
		/// <param name="width">width of the rectangle</param>
		/// <param name="height">height of the rectangle</param>
		/// <returns>an output restriction that defines a rectangular cage</returns>
		public static KeQ h(double x, double y, double width, double height) {
			return new KeQ.RectangularCage(x, y, width, height);
		}

		/// <summary>
		/// Defines the covered area by a circle.
		/// </summary>
		/// <param name="centerX">horizontal position of the circle's center</param>
		/// <param name="centerY">vertical position of the circle's center</param>
		/// <param name="radius">circle's radius</param>
		/// <returns>an output restriction that defines a circular cage</returns>
		public static KeQ c(double centerX, double centerY, double radius) {
			// The factory takes center, then radius, but the constructor order is center x,
			// radius, center y; arguments are passed in that order here.
			return new KeQ.CircularCage(centerX, radius, centerY);
		}

		/// <summary>
		/// Defines the covered area by an ellipse.
		/// </summary>
		/// <param name="x">left border of the ellipse's bounds</param>
		/// <param name="y">top border of the ellipse's bounds</param>
		/// <param name="width">width of the ellipse</param>
		/// <param name="height">height of the ellipse</param>
		/// <returns>an output restriction that defines an elliptical cage</returns>
		public static KeQ M(double x, double y, double width, double height) {
			return new KeQ.EllipticalCage(x, y, width, height);
		}

		/// <summary>
		/// Restricts the output to a predefined aspect ratio.
		/// </summary>
		/// <param name="aspectRatio">the aspect ratio to maintain</param>
		/// <returns>an output restriction that maintains an aspect ratio</returns>
		public static KeQ r(double aspectRatio) {
			return new KeQ.AspectRatioRestriction(aspectRatio);
		}
		/// <summary>
		/// Constant for no output restriction.
		/// </summary>
		public static readonly KeQ B = new KeQ.NoRestriction();
		
		private sealed class NoRestriction : KeQ {
			public NoRestriction() {
			}
			
			internal override void @in(KiY layouter) {
				// Calling P on the shared instance is how the no-restriction case takes effect, so
				// it needs an @in override like the cages.
				F(layouter).P();
			}
			
			public override string ToString() {
				return "OutputRestriction.NONE";
			}
		}
		private sealed class RectangularCage : KeQ {
			private KiK cage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public RectangularCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				cage = new Keg(new KM.OX(x, y, width, height));
			}
			
			internal override void @in(KiY layouter) {
				F(layouter).t(x, y, width, height);
			}
			
			/// <summary>
			/// YO and YQ hand the same cage instance to the layouter, so the object built in the
			/// constructor is the one used by both.
			/// </summary>
			internal override void YO(KiY layouter, sv graph) {
				layouter.F(cage);
				layouter.P(cage);
			}
			
			internal override void YQ(KiY layouter, sv graph) {
				layouter.a(cage);
				layouter.VX(cage);
			}
			
			public override string ToString() {
				 return "Rectangular Cage OutputRestriction"
				+ " x:" + x
				+ " y:" + y
				+ " w:" + width
				+ " h:" + height;
			}
		}
		private sealed class CircularCage : KeQ {
			private KiK boundsCage;
			private KiK shapeCage;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;
			public CircularCage(double centerX, double radius, double centerY) {
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounding square spans the diameter, so a circle at (10, 20) with radius 5
				// gives the box x 5, y 15, width 10, height 10.
				boundsCage = new Keg(new KM.OX(centerX - radius, centerY - radius, radius * 2, radius * 2));
				shapeCage = new KeX(centerX, centerY, radius, radius);
			}
			
			internal override void @in(KiY layouter) {
				F(layouter).F(centerX, centerY, radius);
			}
			
			internal override void YO(KiY layouter, sv graph) {
				// The bounds cage is applied through F and the shape cage through P; YQ calls a
				// and VX in the same pairing, so the two methods should stay matched.
				layouter.F(boundsCage);
				layouter.P(shapeCage);
			}
			
			internal override void YQ(KiY layouter, sv graph) {
				layouter.a(boundsCage);
				layouter.VX(shapeCage);
			}
			
			public override string ToString() {
				return "Circular Cage OutputRestriction" + " center x:"
					+ centerX + " center y:" + centerY + " radius:" + radius;
			}
		}
		private sealed class EllipticalCage : KeQ {
			private KiK boundsCage;
			private KiK shapeCage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public EllipticalCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsCage = new Keg(new KM.OX(x, y, width, height));
				// The center and radii are halves of the bounds, so bounds (0, 0, 40, 20) give
				// center (20, 10) with radii 20 and 10.
				shapeCage = new KeX(x + width * 0.5, y + height * 0.5, width * 0.5,
					height * 0.5);
			}
			
			internal override void @in(KiY layouter) {
				F(layouter).A(x, y, width, height);
			}
			
			internal override void YO(KiY layouter, sv graph) {
				layouter.F(boundsCage);
				layouter.P(shapeCage);
			}
			
			internal override void YQ(KiY layouter, sv graph) {
				layouter.a(boundsCage);
				layouter.VX(shapeCage);
			}
			
			public override string ToString() {
				 return "Elliptical Cage OutputRestriction x:" + x + " y:"
				+ y + " width:" + width + " height:" + height;
			}
		}
		private sealed class AspectRatioRestriction : KeQ {
			private readonly double aspectRatio;
			public AspectRatioRestriction(double aspectRatio) {
				this.aspectRatio = aspectRatio;
			}
			
			internal override void @in(KiY layouter) {
				F(layouter).a(aspectRatio);
			}
			
			public override string ToString() {
				return "Aspect Ratio OutputRestriction " + aspectRatio;
			}
		}
	}
}
