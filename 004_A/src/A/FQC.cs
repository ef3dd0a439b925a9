namespace A {
	public abstract class FQC {
		internal abstract void V(ZIS context);
		/// <summary>
		/// Private, so only the nested classes below can derive from FQC.
		/// </summary>
		private FQC() {
		}
		public static readonly FQC S = new FQC.NoRestriction();
		internal virtual void I(ZIS context, FZE graph) {
		}
		internal virtual void Z(ZIS context, FZE graph) {
		}
		/// <summary>
		/// Returns the first constraint from context.AE().HE() that is a KAS. Only when none is
		/// found is a new KAS created, passed to context.S and returned, so V never receives null.
		/// </summary>
		internal virtual KAS Q(ZIS context) {
			HG cursor = context.AE().HE();
			while (cursor.I) {
				GNS constraint = (GNS)cursor.Z();
				if (constraint is KAS) {
					return (KAS)constraint;
				}
			}
			KAS restriction = new KAS();
			context.S(restriction);
			return restriction;
		}
		public static FQC M(double x, double y, double width, double height) {
			return new FQC.RectangularCage(x, y, width, height);
		}
		/// <summary>
		/// Forwards the arguments as centerX, radius, centerY, the order CircularCage's constructor
		/// declares rather than this method's own parameter order.
		/// </summary>
		public static FQC D(double centerX, double centerY, double radius) {
			return new FQC.CircularCage(centerX, radius, centerY);
		}
		public static FQC J(double x, double y, double width, double height) {
			return new FQC.EllipticalCage(x, y, width, height);
		}
		public static FQC H(double ratio) {
			return new FQC.AspectRatioRestriction(ratio);
		}
		private sealed class NoRestriction : FQC {
			public NoRestriction() {
			}
			internal override void V(ZIS context) {
				this.Q(context).S();
			}
			public override string ToString() {
				return "OutputRestriction.NONE";
			}
		}
		private sealed class RectangularCage : FQC {
			private YNS boundary;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public RectangularCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.boundary = new HDS(new JY.DY(x, y, width, height));
			}
			internal override void V(ZIS context) {
				this.Q(context).S(this.x, this.y, this.width, this.height);
			}
			internal override void I(ZIS context, FZE graph) {
				context.F(this.boundary);
				context.I(this.boundary);
			}
			internal override void Z(ZIS context, FZE graph) {
				context.S(this.boundary);
				context.R(this.boundary);
			}
			public override string ToString() {
				object[] parts = new object[8];
				parts[0] = "Rectangular Cage OutputRestriction x:";
				parts[1] = this.x;
				parts[2] = " y:";
				parts[3] = this.y;
				parts[4] = " w:";
				parts[5] = this.width;
				parts[6] = " h:";
				parts[7] = this.height;
				return string.Concat(parts);
			}
		}
		private sealed class CircularCage : FQC {
			private YNS boundary;
			private YNS outline;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;
			public CircularCage(double centerX, double radius, double centerY) {
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The boundary is the square around the circle: center (10, 20) with radius 5
				// gives x 5, y 15, width 10, height 10.
				this.boundary = new HDS(new JY.DY(centerX - radius, centerY - radius, radius * 2d, radius * 2d));
				this.outline = new LIS(centerX, centerY, radius, radius);
			}
			internal override void V(ZIS context) {
				this.Q(context).S(this.centerX, this.centerY, this.radius);
			}
			/// <summary>
			/// Passes the square boundary to context.F but the round outline to context.I. Z passes
			/// the same two instances to context.S and context.R.
			/// </summary>
			internal override void I(ZIS context, FZE graph) {
				context.F(this.boundary);
				context.I(this.outline);
			}
			internal override void Z(ZIS context, FZE graph) {
				context.S(this.boundary);
				context.R(this.outline);
			}
			public override string ToString() {
				object[] parts = new object[6];
				parts[0] = "Circular Cage OutputRestriction center x:";
				parts[1] = this.centerX;
				parts[2] = " center y:";
				parts[3] = this.centerY;
				parts[4] = " radius:";
				parts[5] = this.radius;
				return string.Concat(parts);
			}
		}
		private sealed class EllipticalCage : FQC {
			private YNS boundary;
			private YNS outline;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public EllipticalCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.boundary = new HDS(new JY.DY(x, y, width, height));
				// The outline takes a center and two half-axes derived from the rectangle: x 0, y
				// 0, width 40, height 20 gives center (20, 10) and half-axes 20 and 10.
				this.outline = new LIS(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}
			internal override void V(ZIS context) {
				// Passes the same four numbers as the rectangular cage, but through KAS.P instead
				// of S.
				this.Q(context).P(this.x, this.y, this.width, this.height);
			}
			internal override void I(ZIS context, FZE graph) {
				context.F(this.boundary);
				context.I(this.outline);
			}
			internal override void Z(ZIS context, FZE graph) {
				context.S(this.boundary);
				context.R(this.outline);
			}
			public override string ToString() {
				object[] parts = new object[8];
				parts[0] = "Elliptical Cage OutputRestriction x:";
				parts[1] = this.x;
				parts[2] = " y:";
				parts[3] = this.y;
				parts[4] = " width:";
				parts[5] = this.width;
				parts[6] = " height:";
				parts[7] = this.height;
				return string.Concat(parts);
			}
		}
		private sealed class AspectRatioRestriction : FQC {
			private readonly double ratio;
			public AspectRatioRestriction(double ratio) {
				this.ratio = ratio;
			}
			internal override void V(ZIS context) {
				// The ratio is forwarded unchecked, so zero or negative values reach KAS as given.
				this.Q(context).S(this.ratio);
			}
			public override string ToString() {
				return "Aspect Ratio OutputRestriction " + this.ratio;
			}
		}
	}
}
